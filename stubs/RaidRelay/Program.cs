// Stand-in for the game's WebSocket relay: the console entry. Usage: RaidRelay [--port N]
using System;
using System.Threading;

namespace RaidRelay
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8081;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
			}
			Relay relay = new Relay(port).Start();
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.WaitOne();
			relay.Stop();
		}
	}
}
