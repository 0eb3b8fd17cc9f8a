// Stand-in for the game's online (play-by-e-mail) service: the console entry, for tries by hand.
//   dotnet PbemServer.dll [--port N] [--version V]
// The port also comes from PBEM_PORT, the game's build version from PBEM_BUILD_VERSION; no port means a free one.
// It prints the API root to give the game as PBEM_API_ROOT, then serves until Enter (with no input: until stopped).
using System;
using System.Threading;

namespace PbemStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string version = Environment.GetEnvironmentVariable("PBEM_BUILD_VERSION") ?? string.Empty;
			string portText = Environment.GetEnvironmentVariable("PBEM_PORT");
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") portText = args[i + 1];
				if (args[i] == "--version") version = args[i + 1];
			}
			int port = 0;
			if (!string.IsNullOrEmpty(portText) && !int.TryParse(portText, out port))
			{
				Console.Error.WriteLine("bad port: " + portText);
				return 2;
			}
			using (PbemServer server = new PbemServer(version, port))
			{
				server.Start();
				Console.WriteLine("PBEM_API_ROOT=" + server.RootUrl);
				if (Console.ReadLine() == null)
				{
					Thread.Sleep(Timeout.Infinite);
				}
			}
			return 0;
		}
	}
}
