// Stand-in for the game's server: the console program. `GameServer [PORT]` listens on 127.0.0.1:PORT
// (default: the port of the address the client ships with, src/Resources/config/server.txt) until
// Ctrl+C or SIGTERM.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length > 0)
			{
				if (!int.TryParse(args[args.Length - 1], out port) || port < 0 || port > 65535)
				{
					Console.Error.WriteLine("usage: GameServer [PORT]");
					return 2;
				}
			}
			else
			{
				port = DefaultPort();
			}

			Server server = new Server();
			server.Start(port);
			Console.WriteLine("GameServer (stand-in) listening on http://127.0.0.1:" + server.Port + "/");

			ManualResetEventSlim stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.Wait();
			server.Stop();
			return 0;
		}

		/// <summary>The port of the shipped client setting (server.txt beside the program).</summary>
		public static int DefaultPort()
		{
			string path = Path.Combine(AppContext.BaseDirectory, "server.txt");
			return new Uri(File.ReadAllText(path).Trim()).Port;
		}
	}
}
