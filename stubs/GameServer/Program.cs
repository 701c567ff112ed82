// Stand-in for the War Spirit game server: a console program that answers the client on 127.0.0.1.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: GameServer <port>");
                return 2;
            }
            using (var server = new Server(port))
            {
                server.Start();
                Console.WriteLine("game server stand-in on " + server.Url);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
