// Stand-in for the web portal: starts the loopback server on the port given as the only argument.
using System;
using System.Threading;

namespace Portal
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Portal <port>");
                Environment.Exit(2);
            }

            var server = new PortalServer(int.Parse(args[0]));
            server.Start();
            Console.WriteLine("Portal stand-in listening on " + server.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
