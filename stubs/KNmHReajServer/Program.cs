// Stand-in application server as a program: serves net.tcp://localhost:{port}/... until stopped,
// printing a line for each call it serves.
using System;
using System.Threading;

namespace KNmHReajServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			using (var server = new StandInServer(args.Length > 0 ? int.Parse(args[0]) : 8523, Console.Out))
			{
				Console.WriteLine("Stand-in application server on port " + server.Port);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
