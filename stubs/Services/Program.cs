// Starts the stand-in of the company's online-services server (ServicesServer) on 127.0.0.1.
// Port: the first argument, else 5080 (0 picks a free one).
using System;
using System.Threading;

namespace Services
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new ServicesServer();
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
            Console.WriteLine("Online-services stand-in listening on " + server.BaseUrl);
            Console.WriteLine("Point the game at it with:");
            Console.WriteLine("export VELVETRA_LOCAL_SERVICES=" + server.BaseUrl);
            Console.WriteLine("Ctrl+C to stop.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
