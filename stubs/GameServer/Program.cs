// Stand-in of the game's HTTP server: starts the server on 127.0.0.1 at the port given on the
// command line (0 or none takes a free one) and serves until Ctrl+C or the process is ended.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 0;
			using (var server = new Server())
			{
				server.Start(port);
				Console.WriteLine("Game server stand-in: " + server.BaseUrl);
				Console.WriteLine("Point the game at it: DINOSAUR_API_PATH=" + server.BaseUrl);
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.Wait();
			}
			return 0;
		}
	}
}
