// Plain stand-in for the game's server, not a game: the console program around Server.
// Usage: dotnet run --project stubs/GameServer [port]   (127.0.0.1, port 4296 by default)
// Each line typed on standard input is sent to every client (see Server.Send); the server stops when input ends.
using System;
using System.Globalization;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 4296;
            if (args.Length > 0 && (!int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535))
            {
                Console.Error.WriteLine("usage: GameServer [port]   (port 0..65535, default 4296)");
                return 2;
            }
            using (Server server = new Server(port, Console.Out))
            {
                server.Start();
                string line;
                while ((line = Console.In.ReadLine()) != null) server.Send(line);
            }
            return 0;
        }
    }
}
