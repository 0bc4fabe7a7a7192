// Starts the stand-in game server: dotnet run --project stubs/server -- PORT
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		using (var server = new GameServer(port))
		{
			Console.WriteLine("Block Jam server on " + server.Address);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
