using Xunit;

// Tests share the process-wide IoC container.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
