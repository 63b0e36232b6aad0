// Stand-in for the game's server: the console entry. Usage: GameServer [--port N] [--data FOLDER] [--version X.Y.Z] [--relay-port N]
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8080;
			string data = null;
			string version = null;
			int relayPort = 8081;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--data") data = args[i + 1];
				else if (args[i] == "--version") version = args[i + 1];
				else if (args[i] == "--relay-port") relayPort = int.Parse(args[i + 1]);
			}
			GameServer server = new GameServer(data, port);
			if (version != null) server.ClientVersion = version;
			server.RelayPort = relayPort;
			server.Start();
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
		}
	}
}
