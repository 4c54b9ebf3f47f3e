// STAND-IN for the FendeTra server (a Windows service with its own database, not rebuilt here): see Server.cs.
using System;
using System.Threading;

namespace FendeTraService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 9999);
            server.Start();
            Console.WriteLine("FendeTraService stand-in listening on port " + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
