using System;
using System.Diagnostics;
using Android.App;
using Android.Runtime;
using Prinonor.Common.Debugging;

namespace BelviNix.Droid
{
    /// <summary>
    /// The application object; its stopwatch measures the start-up from the moment the process
    /// creates it.
    /// </summary>
    public class BelviNixApplication : Application
    {
        public static Stopwatch Stopwatch { get; } = new Stopwatch();

        public BelviNixApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Stopwatch.Restart();
        }

        public override void OnCreate()
        {
            base.OnCreate();
            Stopwatch.TraceStopwatch("Application - OnCreate");
        }
    }
}
