using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using HTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The online service's client. Each call is an HTTP request to ApiUrl's root + game name + "/" + endpoint, sent with
/// the session's cookies (PBEMSessionData). The answer is JSON with "error" (ERR_OK or the service's code). The request
/// is polled from a coroutine on the PBEMSessionData object, so every callback runs inside a frame on the main thread.
/// A request that fails on the way (no answer) is ERR_REQUEST_FAILED.
/// </summary>
public class PBEM
{
	public const int ERR_OK = 0;
	public const int ERR_INVALID_VERSION = -1;
	public const int ERR_NONE_SELECTED = -2;
	public const int ERR_NO_TURN = -3;
	const int ERR_REQUEST_FAILED = -4;
	public const int ERR_CHALLENGE_FEEDBACK = -5;

	private ApiUrlBuilder urls;

	public PBEM(string gameName)
	{
		urls = new ApiUrlBuilder(gameName);
	}

	public string CurrentUser
	{
		get
		{
			return PBEMSessionData.Instance.CurrentUser;
		}
	}

	public void CheckClientVersion(Action<int, string> callback)
	{
		Send(urls.NewApiUrl("version"), null, answer =>
		{
			callback(Code(answer), answer == null ? null : (string)answer["version"]);
		});
	}

	public void Login(string username, string password, string serial, Action<int> callback)
	{
		PBEMSessionData.Instance.AuthenticatingUser(username);
		ApiUrl url = urls.NewApiUrl("login")
			.AddParam("username", username ?? string.Empty)
			.AddParam("password", password ?? string.Empty)
			.AddParam("serial", serial ?? string.Empty);
		Send(url, null, answer =>
		{
			int code = Code(answer);
			if (code == ERR_OK)
			{
				PBEMSessionData.Instance.AuthenticationConfirmed();
			}
			callback(code);
		});
	}

	public void Register(string username, string password, string serial, string email, Action<int> callback)
	{
		ApiUrl url = urls.NewApiUrl("register")
			.AddParam("username", username ?? string.Empty)
			.AddParam("password", password ?? string.Empty)
			.AddParam("serial", serial ?? string.Empty)
			.AddParam("email", email ?? string.Empty);
		Send(url, null, answer => callback(Code(answer)));
	}

	public void ListGames(Action<int, List<PBEMGame>> callback)
	{
		Send(urls.NewApiUrl("games"), null, answer =>
		{
			int code = Code(answer);
			callback(code, code == ERR_OK ? answer["games"].ToObject<List<PBEMGame>>() : new List<PBEMGame>());
		});
	}

	/// <summary>
	/// All open challenges, the user's own included; a non-empty mapName keeps only that scenario's.
	/// </summary>
	public void ListChallenges(Action<int, List<PBEMChallenge>> callback, string mapName)
	{
		Send(urls.NewApiUrl("challenges").AddParam("map", mapName ?? string.Empty), null, answer =>
		{
			int code = Code(answer);
			callback(code, code == ERR_OK ? answer["challenges"].ToObject<List<PBEMChallenge>>() : new List<PBEMChallenge>());
		});
	}

	public void IssueChallenge(string scenario, int playerLow, int playerHigh, int side, string password, bool paired, Action<int> callback)
	{
		ApiUrl url = urls.NewApiUrl("issue_challenge")
			.AddParam("scenario", scenario ?? string.Empty)
			.AddParam("low", playerLow)
			.AddParam("high", playerHigh)
			.AddParam("side", side)
			.AddParam("password", password ?? string.Empty)
			.AddParam("paired", paired);
		Send(url, null, answer => callback(Code(answer)));
	}

	public void CancelChallenge(int id, Action<int> callback)
	{
		Send(urls.NewApiUrl("cancel_challenge").AddParam("id", id), null, answer => callback(Code(answer)));
	}

	/// <summary>
	/// True for the right password (any password for a public challenge). A request that fails on the way shows as a
	/// failed request (Multiplayer.FailedRequest) and does not call back.
	/// </summary>
	public void CheckChallengePassword(int id, string password, Action<bool> callback)
	{
		ApiUrl url = urls.NewApiUrl("check_challenge_password").AddParam("id", id).AddParam("password", password ?? string.Empty);
		Send(url, null, answer =>
		{
			if (answer == null)
			{
				if (Multiplayer.Instance != null)
				{
					Multiplayer.Instance.FailedRequest();
				}
				return;
			}
			callback(Code(answer) == ERR_OK && (bool)answer["valid"]);
		});
	}

	/// <summary>
	/// side: the accepter's side; sideOnePlayer: the side 1 player. The service hands the first turn to the player of
	/// the side that starts the scenario (a new game opens on that side's phase), which is not always side 1.
	/// </summary>
	public void AcceptChallenge(PBEMChallenge challenge, string password, int side, string sideOnePlayer, Action<int> callback)
	{
		ApiUrl url = urls.NewApiUrl("accept_challenge")
			.AddParam("id", challenge.id)
			.AddParam("password", password ?? string.Empty)
			.AddParam("side", side)
			.AddParam("name", sideOnePlayer ?? string.Empty);
		Send(url, null, answer => callback(Code(answer)));
	}

	/// <summary>
	/// Calls back null when the request fails on the way, a file with only ErrorCode set when the service refuses.
	/// </summary>
	public void DownloadGame(PBEMGame game, Action<PBEMGameFile> callback)
	{
		Send(urls.NewApiUrl("download_game").AddParam("id", game.InstanceID), null, answer =>
		{
			if (answer == null)
			{
				callback(null);
				return;
			}
			int code = Code(answer);
			if (code != ERR_OK)
			{
				callback(new PBEMGameFile { ErrorCode = code });
				return;
			}
			PBEMGameFile file = answer["game"].ToObject<PBEMGameFile>();
			file.RealTimeSinceStartup = game.RealTimeSinceStartup;
			callback(file);
		});
	}

	public void MarkGameViewed(int id, Action<int> callback, int viewed)
	{
		Send(urls.NewApiUrl("mark_game_viewed").AddParam("id", id).AddParam("viewed", viewed), null, answer => callback(Code(answer)));
	}

	/// <summary>
	/// Sends the turn (Data, ScoreSide, GameOver, WinningSide as a JSON body) and hands the game to nextPlayer.
	/// notify is passed on to the service as is.
	/// </summary>
	public void UploadGame(PBEMGameFile file, bool notify, string nextPlayer, int nextSide, Action<int> callback)
	{
		ApiUrl url = urls.NewApiUrl("upload_game")
			.AddParam("id", file.InstanceID)
			.AddParam("notify", notify)
			.AddParam("next", nextPlayer ?? string.Empty)
			.AddParam("next_side", nextSide);
		JObject body = new JObject();
		body["Data"] = file.Data;
		body["ScoreSide"] = file.ScoreSide == null ? null : new JArray(file.ScoreSide);
		body["GameOver"] = file.GameOver;
		body["WinningSide"] = file.WinningSide;
		Send(url, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)), answer => callback(Code(answer)));
	}

	private static int Code(JObject answer)
	{
		return answer == null ? ERR_REQUEST_FAILED : (int)answer["error"];
	}

	private void Send(ApiUrl url, byte[] body, Action<JObject> done)
	{
		Request request = new Request(body == null ? "GET" : "POST", url.ToString(), body);
		if (body != null)
		{
			request.SetHeader("Content-Type", "application/json; charset=utf-8");
		}
		List<string> cookies = new List<string>();
		foreach (KeyValuePair<string, string> cookie in PBEMSessionData.Instance.cookieJar)
		{
			cookies.Add(cookie.Key + "=" + cookie.Value);
		}
		if (cookies.Count > 0)
		{
			request.SetHeader("Cookie", string.Join("; ", cookies.ToArray()));
		}
		PBEMSessionData.Instance.StartCoroutine(Run(request, done));
	}

	private static IEnumerator Run(Request request, Action<JObject> done)
	{
		request.Send();
		// The answer is handled in a later frame, never inside the call that sent the request.
		do
		{
			yield return null;
		}
		while (!request.isDone);

		JObject answer = null;
		if (request.exception == null && request.response.status == 200)
		{
			foreach (string header in request.response.GetHeaders("Set-Cookie"))
			{
				Cookie cookie = new Cookie(header);
				PBEMSessionData.Instance.SetCookie(cookie.name, cookie.value);
			}
			try
			{
				answer = JObject.Parse(request.response.Text);
			}
			catch (JsonException)
			{
				answer = null;
			}
		}
		else
		{
			Debug.Log("PBEM request failed: " + (request.exception != null ? request.exception.Message : request.response.status.ToString()));
		}
		done(answer);
	}
}
