// Stand-in for Android's Context and Application: only the members this project calls.
// The phone host (stubs/Device) creates the app's Application subclass and calls OnCreate.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }
}

namespace Android.Content
{
    /// <summary>
    /// The app's environment; here only a type to pass around.
    /// </summary>
    public abstract class Context
    {
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Runtime;

    /// <summary>
    /// The application object, created once per process before anything else.
    /// </summary>
    public class Application : Context
    {
        /// <summary>
        /// The constructor an app's subclass passes on; the handle means nothing here. As on a
        /// phone, the app's private folder (SpecialFolder.Personal) exists once the app runs.
        /// </summary>
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
        }

        /// <summary>
        /// Called once when the process starts, before any screen.
        /// </summary>
        public virtual void OnCreate()
        {
        }
    }
}
