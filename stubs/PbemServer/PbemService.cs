// Stand-in for the game's online (play-by-e-mail) service: the in-memory state and the answers to each call.
//
// Login and registration carry the product serial (a licence check): this stand-in always refuses them
// (ERR_LICENCE). The only way to get a session here is the stand-in's own call, made by a test or a try:
//   - in-process:  string cookieValue = server.Service.OpenSession("alice");
//                  then send the cookie  PbemService.SessionCookie + "=" + cookieValue  with each call;
//   - over HTTP:   GET /_standin/session?user=alice  (answers the cookie, and sets it).
// Tournament games are made by the service, never by the client: CreateTournamentGame (or
// GET /_standin/tournament_game?map=..&axis=..&allied=..&seconds=..) stands in for that.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PbemStandIn
{
	public class PbemService
	{
		public const string SessionCookie = "PBEMSESSION";

		// Codes the service answers (the client's own codes are negative).
		public const int ERR_OK = 0;
		public const int ERR_NOT_LOGGED_IN = 1;
		public const int ERR_LICENCE = 2;
		public const int ERR_NOT_FOUND = 3;
		public const int ERR_NOT_YOUR_TURN = 4;
		public const int ERR_WRONG_PASSWORD = 5;
		public const int ERR_BAD_REQUEST = 6;
		public const int ERR_OWN_CHALLENGE = 7;
		public const int ERR_GAME_OVER = 8;

		class Player
		{
			public string Name;
			public int Side;
			public bool Viewed;
			public int TimeLeft;
		}

		class Challenge
		{
			public int Id;
			public string MapName;
			public string Challenger;
			public int Side;
			public string Password;
			public bool Paired;
			public DateTime Issued;
		}

		class Game
		{
			public int Id;
			public string MapName;
			public bool Tournament;
			public List<Player> Players = new List<Player>();
			public string TurnPlayer;
			public DateTime TurnStarted;
			public string Data = "{}";
			public bool GameOver;
			public int WinningSide;
			public float[] ScoreSide = new float[2];
			public DateTime LastChange;
		}

		readonly object sync = new object();
		readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
		readonly Dictionary<string, int> awards = new Dictionary<string, int>();
		readonly List<Challenge> challenges = new List<Challenge>();
		readonly List<Game> games = new List<Game>();
		int nextId = 1;

		public string BuildVersion;

		public Func<DateTime> Clock = () => DateTime.UtcNow;

		public PbemService(string buildVersion)
		{
			BuildVersion = buildVersion ?? string.Empty;
		}

		// The stand-in's own way to open a session for a user; answers the session cookie's value.
		public string OpenSession(string user)
		{
			lock (sync)
			{
				string token = Guid.NewGuid().ToString("N");
				sessions[token] = user;
				return token;
			}
		}

		public string UserOf(string token)
		{
			lock (sync)
			{
				string user;
				return token != null && sessions.TryGetValue(token, out user) ? user : null;
			}
		}

		// The side that moves first in each scenario: the starting team of its starting day in the game's data
		// (Resources/Scenarios/<name>). The game opens a new game on that side's phase, so its player gets the first turn.
		static readonly Dictionary<string, int> FirstSides = new Dictionary<string, int>
		{
			{ "Race to the Meuse", 1 }, { "Luck of the Draw", 1 }, { "Bitter End", 1 }, { "The Endgame", 2 }
		};

		static int FirstSide(string mapName)
		{
			int side;
			return mapName != null && FirstSides.TryGetValue(mapName, out side) ? side : 1;
		}

		// A tournament game, as the service's tournament organiser would make it; the scenario's first side moves first.
		public int CreateTournamentGame(string mapName, string axisPlayer, string alliedPlayer, int seconds)
		{
			lock (sync)
			{
				Game game = NewGame(mapName, axisPlayer, 1, alliedPlayer, 2, FirstSide(mapName) == 1 ? axisPlayer : alliedPlayer);
				game.Tournament = true;
				foreach (Player p in game.Players)
				{
					p.TimeLeft = seconds;
				}
				return game.Id;
			}
		}

		static JObject Error(int code)
		{
			return new JObject { ["error"] = code };
		}

		static string Date(DateTime t)
		{
			return t.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
		}

		public JObject Version()
		{
			JObject o = Error(ERR_OK);
			o["version"] = BuildVersion;
			return o;
		}

		// The serial is a licence check that the stand-in cannot make: always refused.
		public JObject Login(string user, string password, string serial)
		{
			return Error(ERR_LICENCE);
		}

		public JObject Register(string user, string password, string serial, string email)
		{
			return Error(ERR_LICENCE);
		}

		public JObject ListGames(string user)
		{
			lock (sync)
			{
				JArray list = new JArray();
				foreach (Game game in games)
				{
					if (game.Players.Any(p => p.Name == user))
					{
						CheckClock(game);
						list.Add(GameJson(game));
					}
				}
				JObject o = Error(ERR_OK);
				o["games"] = list;
				return o;
			}
		}

		public JObject ListChallenges(string user, string mapName)
		{
			lock (sync)
			{
				JArray list = new JArray();
				foreach (Challenge c in challenges)
				{
					if (!string.IsNullOrEmpty(mapName) && c.MapName != mapName)
					{
						continue;
					}
					list.Add(new JObject
					{
						["id"] = c.Id,
						["mapName"] = c.MapName,
						["challengerPlayer"] = c.Challenger,
						["challengerSide"] = c.Side,
						["issueDate"] = Date(c.Issued),
						["privateGame"] = !string.IsNullOrEmpty(c.Password),
						["paired"] = c.Paired
					});
				}
				JObject o = Error(ERR_OK);
				o["challenges"] = list;
				return o;
			}
		}

		public JObject IssueChallenge(string user, string mapName, int side, string password, bool paired)
		{
			if (string.IsNullOrEmpty(mapName) || (side != 1 && side != 2))
			{
				return Error(ERR_BAD_REQUEST);
			}
			lock (sync)
			{
				Challenge c = new Challenge
				{
					Id = nextId++, MapName = mapName, Challenger = user, Side = side,
					Password = password ?? string.Empty, Paired = paired, Issued = Clock()
				};
				challenges.Add(c);
				JObject o = Error(ERR_OK);
				o["id"] = c.Id;
				return o;
			}
		}

		public JObject CancelChallenge(string user, int id)
		{
			lock (sync)
			{
				Challenge c = challenges.FirstOrDefault(x => x.Id == id);
				if (c == null || c.Challenger != user)
				{
					return Error(ERR_NOT_FOUND);
				}
				challenges.Remove(c);
				return Error(ERR_OK);
			}
		}

		public JObject CheckChallengePassword(string user, int id, string password)
		{
			lock (sync)
			{
				Challenge c = challenges.FirstOrDefault(x => x.Id == id);
				if (c == null)
				{
					return Error(ERR_NOT_FOUND);
				}
				JObject o = Error(ERR_OK);
				o["valid"] = c.Password == string.Empty || c.Password == (password ?? string.Empty);
				return o;
			}
		}

		// The accepter takes the side the challenger left (the client also sends it as side); sideOnePlayer: the side 1
		// player, as the client names him. The scenario's first side moves first (FirstSide), not always side 1.
		// A paired challenge makes a second game with the sides swapped.
		public JObject AcceptChallenge(string user, int id, string password, int side, string sideOnePlayer)
		{
			lock (sync)
			{
				Challenge c = challenges.FirstOrDefault(x => x.Id == id);
				if (c == null)
				{
					return Error(ERR_NOT_FOUND);
				}
				if (c.Challenger == user)
				{
					return Error(ERR_OWN_CHALLENGE);
				}
				if (c.Password != string.Empty && c.Password != (password ?? string.Empty))
				{
					return Error(ERR_WRONG_PASSWORD);
				}
				challenges.Remove(c);
				string sideOne = c.Side == 1 ? c.Challenger : user;
				string sideTwo = c.Side == 1 ? user : c.Challenger;
				bool sideOneFirst = FirstSide(c.MapName) == 1;
				JArray ids = new JArray();
				ids.Add(NewGame(c.MapName, sideOne, 1, sideTwo, 2, sideOneFirst ? sideOne : sideTwo).Id);
				if (c.Paired)
				{
					ids.Add(NewGame(c.MapName, sideTwo, 1, sideOne, 2, sideOneFirst ? sideTwo : sideOne).Id);
				}
				JObject o = Error(ERR_OK);
				o["games"] = ids;
				return o;
			}
		}

		public JObject DownloadGame(string user, int id)
		{
			lock (sync)
			{
				Game game = games.FirstOrDefault(g => g.Id == id);
				if (game == null || !game.Players.Any(p => p.Name == user))
				{
					return Error(ERR_NOT_FOUND);
				}
				CheckClock(game);
				if (game.TurnPlayer != user)
				{
					return Error(ERR_NOT_YOUR_TURN);
				}
				JObject file = GameJson(game);
				file["ErrorCode"] = ERR_OK;
				file.Remove("mapName");
				file["MapName"] = game.MapName;
				file["Data"] = game.Data;
				file["PlayerNext"] = game.TurnPlayer;
				file["ScoreSide"] = new JArray(game.ScoreSide[0], game.ScoreSide[1]);
				file["WinningSide"] = game.WinningSide;
				JObject o = Error(ERR_OK);
				o["game"] = file;
				return o;
			}
		}

		public JObject MarkGameViewed(string user, int id, int viewed)
		{
			lock (sync)
			{
				Game game = games.FirstOrDefault(g => g.Id == id);
				Player player = game == null ? null : game.Players.FirstOrDefault(p => p.Name == user);
				if (player == null)
				{
					return Error(ERR_NOT_FOUND);
				}
				player.Viewed = viewed != 0;
				return Error(ERR_OK);
			}
		}

		// body: {"Data": string, "ScoreSide": [float, float], "GameOver": bool, "WinningSide": int}
		public JObject UploadGame(string user, int id, string nextPlayer, int nextSide, JObject body)
		{
			lock (sync)
			{
				Game game = games.FirstOrDefault(g => g.Id == id);
				if (game == null || !game.Players.Any(p => p.Name == user))
				{
					return Error(ERR_NOT_FOUND);
				}
				CheckClock(game);
				bool over = body != null && body["GameOver"] != null && (bool)body["GameOver"];
				if (game.GameOver)
				{
					// A viewer's upload that says the game is over changes nothing; one that plays on is refused.
					return Error(over ? ERR_OK : ERR_GAME_OVER);
				}
				if (game.TurnPlayer != user)
				{
					return Error(ERR_NOT_YOUR_TURN);
				}
				Player next = game.Players.FirstOrDefault(p => p.Name == nextPlayer);
				if (body == null || body["Data"] == null || next == null)
				{
					return Error(ERR_BAD_REQUEST);
				}
				DateTime now = Clock();
				Player mover = game.Players.First(p => p.Name == user);
				if (game.Tournament)
				{
					mover.TimeLeft = Math.Max(1, mover.TimeLeft - (int)(now - game.TurnStarted).TotalSeconds);
				}
				game.Data = (string)body["Data"];
				JArray score = body["ScoreSide"] as JArray;
				if (score != null && score.Count == 2)
				{
					game.ScoreSide = new float[] { (float)score[0], (float)score[1] };
				}
				game.TurnPlayer = next.Name;
				game.TurnStarted = now;
				game.LastChange = now;
				if (over)
				{
					int winningSide = body["WinningSide"] == null ? 0 : (int)body["WinningSide"];
					Finish(game, winningSide);
					// The mover has seen the end; the opponent gets the game to view it.
					mover.Viewed = true;
				}
				return Error(ERR_OK);
			}
		}

		Game NewGame(string mapName, string sideOne, int sideOneNumber, string sideTwo, int sideTwoNumber, string first)
		{
			DateTime now = Clock();
			Game game = new Game { Id = nextId++, MapName = mapName, TurnPlayer = first, TurnStarted = now, LastChange = now };
			game.Players.Add(new Player { Name = sideOne, Side = sideOneNumber });
			game.Players.Add(new Player { Name = sideTwo, Side = sideTwoNumber });
			games.Add(game);
			return game;
		}

		void Finish(Game game, int winningSide)
		{
			game.GameOver = true;
			game.WinningSide = winningSide;
			if (game.Tournament && winningSide != 0)
			{
				Player winner = game.Players.FirstOrDefault(p => p.Side == winningSide);
				if (winner != null)
				{
					awards[winner.Name] = Awards(winner.Name) + 1;
				}
			}
		}

		// The tournament clock is the service's: the player to move loses at 0.
		void CheckClock(Game game)
		{
			if (!game.Tournament || game.GameOver)
			{
				return;
			}
			Player mover = game.Players.FirstOrDefault(p => p.Name == game.TurnPlayer);
			if (mover != null && (Clock() - game.TurnStarted).TotalSeconds >= mover.TimeLeft)
			{
				mover.TimeLeft = 0;
				game.LastChange = Clock();
				game.ScoreSide = mover.Side == 1 ? new float[] { 0, 1 } : new float[] { 1, 0 };
				Finish(game, 3 - mover.Side);
			}
		}

		int Awards(string user)
		{
			int n;
			return awards.TryGetValue(user, out n) ? n : 0;
		}

		JObject GameJson(Game game)
		{
			JArray players = new JArray();
			foreach (Player p in game.Players)
			{
				int timeLeft = p.TimeLeft;
				if (game.Tournament && !game.GameOver && p.Name == game.TurnPlayer)
				{
					timeLeft = Math.Max(0, timeLeft - (int)(Clock() - game.TurnStarted).TotalSeconds);
				}
				players.Add(new JObject
				{
					["Name"] = p.Name,
					["Side"] = p.Side,
					["Active"] = !game.GameOver,
					["Viewed"] = p.Viewed,
					["Awards"] = Awards(p.Name),
					["TournamentTimeLeft"] = timeLeft
				});
			}
			return new JObject
			{
				["InstanceID"] = game.Id,
				["mapName"] = game.MapName,
				["TurnPlayer"] = game.TurnPlayer,
				["players"] = players,
				["CreatedBy"] = game.Tournament ? "Tournament" : "Player",
				["GameOver"] = game.GameOver,
				["LastChangeDate"] = Date(game.LastChange)
			};
		}
	}
}
