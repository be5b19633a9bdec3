// Starts the stand-in of the company's online-services server (ServicesServer) on 127.0.0.1.
// Port: first argument, else VELVETRA_SERVICES_PORT, else 5080 (0 picks a free one).
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Services
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("VELVETRA_SERVICES_PORT");
            var server = new ServicesServer();
            server.Start(string.IsNullOrEmpty(port) ? 5080 : int.Parse(port));
            Console.WriteLine("Online-services stand-in listening on " + server.BaseUrl);
            Console.WriteLine("Point the game at it with:");
            Console.WriteLine("VELVETRA_LOCAL_SERVICES=" + server.BaseUrl);
            Console.WriteLine(Console.IsInputRedirected ? "Ctrl+C to stop." : "Ctrl+C or Ctrl+D to stop.");

            var stop = new ManualResetEventSlim();
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); }))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
            {
                // Closing an interactive stdin also stops it (redirected input, e.g. from a
                // background start, is not watched so it does not stop at once).
                if (!Console.IsInputRedirected)
                    new Thread(() => { while (Console.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
                stop.Wait();
            }
            server.Stop();
        }
    }
}
