using Xunit;

// The tests share the IoC container, the environment and the backend port range.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
