// Stand-in for a Battle.net server: console entry point.
using System;
using System.Threading;

namespace ChatServer
{
    public static class Program
    {
        /// <summary>Options: --port N (default 6112), --full N, --restricted NAME, --missing NAME (both may repeat).</summary>
        public static int Main(string[] args)
        {
            ServerOptions options = new ServerOptions();
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (value != null && args[i] == "--port")
                {
                    options.Port = int.Parse(value);
                }
                else if (value != null && args[i] == "--full")
                {
                    options.FullSize = int.Parse(value);
                }
                else if (value != null && args[i] == "--restricted")
                {
                    options.Restricted.Add(value);
                }
                else if (value != null && args[i] == "--missing")
                {
                    options.Missing.Add(value);
                }
                else
                {
                    Console.WriteLine("Usage: ChatServer [--port N] [--full N] [--restricted NAME]... [--missing NAME]...");
                    return 1;
                }
            }
            new Server(options).Start();
            if (options.FullSize > 0)
            {
                Console.WriteLine("Channels hold {0} members", options.FullSize);
            }
            foreach (string name in options.Restricted)
            {
                Console.WriteLine("Restricted channel: {0}", name);
            }
            foreach (string name in options.Missing)
            {
                Console.WriteLine("Missing channel: {0}", name);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
