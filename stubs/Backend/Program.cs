// Stand-in for the company portal and the company backend, which cannot be had here.
// Starts BackendServer on 127.0.0.1 and runs until Ctrl+C or SIGTERM.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace BelviNix.Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 5080;
            var dataFile = Path.Combine(AppContext.BaseDirectory, "data.json");
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                {
                    i++;
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataFile = Path.GetFullPath(args[++i]);
                }
                else
                {
                    Console.Error.WriteLine("usage: BelviNix.Backend [--port N] [--data PATH]");
                    return 2;
                }
            }

            var server = new BackendServer(dataFile, port);
            server.Start();
            Console.WriteLine($"Backend stand-in listening on http://127.0.0.1:{port}/ (portal: http://localhost:{port}/portal, data: {dataFile})");

            // Waits on an event rather than on stdin, so it also runs in the background without one.
            using (var stop = new ManualResetEvent(false))
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
                {
                    context.Cancel = true;
                    stop.Set();
                }))
                {
                    stop.WaitOne();
                }
            }

            server.Stop();
            return 0;
        }
    }
}
