// Stand-in for the game's server: console entry; starts the loopback server on the port given (default 5080) and waits.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer [PORT]");
                return 2;
            }
            var server = new Server();
            int bound = server.Start(port);
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + bound + "/ (Ctrl+C stops)");
            var done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
