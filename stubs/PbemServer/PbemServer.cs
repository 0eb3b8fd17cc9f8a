// Stand-in for the game's online (play-by-e-mail) service: a minimal HTTP server on 127.0.0.1 (HttpListener).
//
// Start in-process (tests):   var server = new PbemServer(buildVersion);  server.Start();   // a free loopback port
//                             Environment.SetEnvironmentVariable("PBEM_API_ROOT", server.RootUrl);  // before ApiUrl is first used
//                             string cookie = server.Service.OpenSession("alice");     // the only way to a session
//                             ...  server.Dispose();
// URLs: <root><game name>/<endpoint>?<query>; the game name segment is not checked (one game's service).
// Every answer is JSON with "error" (0 = OK). Endpoints (a session cookie PBEMSESSION is needed except where noted):
//   version                                                   (no session)  {"error":0,"version":"<build version>"}
//   login?username=&password=&serial=                         (no session)  {"error":2}   always refused (licence check)
//   register?username=&password=&serial=&email=               (no session)  {"error":2}   always refused (licence check)
//   games                                                      {"error":0,"games":[game...]}   the caller's games
//   challenges?map=                                            {"error":0,"challenges":[challenge...]}   all open ones
//   issue_challenge?scenario=&low=&high=&side=&password=&paired=   {"error":0,"id":n}
//   cancel_challenge?id=                                       {"error":0}
//   check_challenge_password?id=&password=                     {"error":0,"valid":true|false}
//   accept_challenge?id=&password=&side=&name=                 {"error":0,"games":[id...]}   first turn: the scenario's first side
//   download_game?id=                                          {"error":0,"game":{game..., "ErrorCode","MapName","Data","PlayerNext","ScoreSide","WinningSide"}}
//   mark_game_viewed?id=&viewed=                               {"error":0}
//   upload_game?id=&notify=&next=&next_side=   POST body {"Data","ScoreSide","GameOver","WinningSide"}   {"error":0}
// Stand-in only (a test's or a try's own call, never the game's):
//   _standin/session?user=                      {"error":0,"user":..,"cookieName":"PBEMSESSION","cookieValue":..} and Set-Cookie
//   _standin/tournament_game?map=&axis=&allied=&seconds=       {"error":0,"id":n}
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PbemStandIn
{
	public class PbemServer : IDisposable
	{
		public readonly PbemService Service;
		readonly int requestedPort;
		HttpListener listener;
		Thread thread;

		public int Port { get; private set; }

		// The API root to give the game (PBEM_API_ROOT): http://127.0.0.1:<port>/
		public string RootUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		public PbemServer(string buildVersion, int port = 0)
		{
			Service = new PbemService(buildVersion);
			requestedPort = port;
		}

		public void Start()
		{
			Port = requestedPort != 0 ? requestedPort : FreePort();
			listener = new HttpListener();
			listener.Prefixes.Add(RootUrl);
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true, Name = "PbemServer" };
			thread.Start();
		}

		public void Dispose()
		{
			if (listener != null)
			{
				listener.Close();
				listener = null;
			}
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Loop()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = l.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			JObject answer;
			try
			{
				answer = Answer(context.Request, context.Response);
			}
			catch (Exception)
			{
				answer = new JObject { ["error"] = PbemService.ERR_BAD_REQUEST };
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
			try
			{
				context.Response.ContentType = "application/json; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		JObject Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
			string endpoint = path[path.Length - 1];
			var q = request.QueryString;

			if (path.Length >= 2 && path[path.Length - 2] == "_standin")
			{
				switch (endpoint)
				{
					case "session":
						if (string.IsNullOrEmpty(q["user"]))
						{
							return new JObject { ["error"] = PbemService.ERR_BAD_REQUEST };
						}
						string token = Service.OpenSession(q["user"]);
						response.Headers.Add("Set-Cookie", PbemService.SessionCookie + "=" + token + "; Path=/");
						return new JObject { ["error"] = 0, ["user"] = q["user"], ["cookieName"] = PbemService.SessionCookie, ["cookieValue"] = token };
					case "tournament_game":
						int id = Service.CreateTournamentGame(q["map"], q["axis"], q["allied"], Int(q["seconds"]));
						return new JObject { ["error"] = 0, ["id"] = id };
				}
				return new JObject { ["error"] = PbemService.ERR_BAD_REQUEST };
			}

			switch (endpoint)
			{
				case "version":
					return Service.Version();
				case "login":
					return Service.Login(q["username"], q["password"], q["serial"]);
				case "register":
					return Service.Register(q["username"], q["password"], q["serial"], q["email"]);
			}

			Cookie cookie = request.Cookies[PbemService.SessionCookie];
			string user = Service.UserOf(cookie == null ? null : cookie.Value);
			if (user == null)
			{
				return new JObject { ["error"] = PbemService.ERR_NOT_LOGGED_IN };
			}

			switch (endpoint)
			{
				case "games":
					return Service.ListGames(user);
				case "challenges":
					return Service.ListChallenges(user, q["map"]);
				case "issue_challenge":
					return Service.IssueChallenge(user, q["scenario"], Int(q["side"]), q["password"], q["paired"] == "1");
				case "cancel_challenge":
					return Service.CancelChallenge(user, Int(q["id"]));
				case "check_challenge_password":
					return Service.CheckChallengePassword(user, Int(q["id"]), q["password"]);
				case "accept_challenge":
					return Service.AcceptChallenge(user, Int(q["id"]), q["password"], Int(q["side"]), q["name"]);
				case "download_game":
					return Service.DownloadGame(user, Int(q["id"]));
				case "mark_game_viewed":
					return Service.MarkGameViewed(user, Int(q["id"]), Int(q["viewed"]));
				case "upload_game":
					string body;
					using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
					{
						body = reader.ReadToEnd();
					}
					return Service.UploadGame(user, Int(q["id"]), q["next"], Int(q["next_side"]), JObject.Parse(body));
			}
			return new JObject { ["error"] = PbemService.ERR_BAD_REQUEST };
		}

		static int Int(string value)
		{
			int n;
			return int.TryParse(value, out n) ? n : 0;
		}
	}
}
