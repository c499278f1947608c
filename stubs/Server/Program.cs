// Stands in for the game's servers, which can't be had: the Valtelor REST backend (Backend.cs) and the Synerex
// peer relay (Relay.cs), both on 127.0.0.1. State is kept in memory (Store.cs).
// Usage: Server [--port 5080] [--relay-port 5081] [--seed file.json] [--secret KEY]
using System;
using System.Threading;

namespace StandIn.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080, relayPort = 5081;
            string seed = null, secret = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--relay-port": relayPort = int.Parse(args[i + 1]); break;
                    case "--seed": seed = args[i + 1]; break;
                    case "--secret": secret = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            var store = new Store();
            if (seed != null) store.Seed(System.IO.File.ReadAllText(seed));
            var backend = new Backend(store, port, secret);
            backend.Start();
            Console.WriteLine("Valtelor backend listening on http://127.0.0.1:" + port + "/");
            var relay = new Relay(relayPort);
            relay.Start();
            Console.WriteLine("Synerex relay listening on 127.0.0.1:" + relay.Port);
            var quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
            quit.WaitOne();
            relay.Stop();
            backend.Stop();
            return 0;
        }
    }
}
