/*
 * Drives the online play-by-email menu: logging in, registering, listing games and challenges,
 * accepting, issuing and cancelling challenges, and loading a chosen game into the play scene.
 * Each public action sends a request through the PBEM wrapper and announces it with
 * _mpFeedback.RequestSent. A matching Post callback then reports the code through
 * _mpFeedback.Response before it acts on success. Fields carry the selected credentials and
 * challenge from each request to its callback. Start creates the wrapper, so LoggedUser and every
 * request need Start to have run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;

[AdvancedInspector]
public class Multiplayer : MonoBehaviour
{	
	/// <summary>
	/// Single live instance; Awake keeps the first one and destroys the game objects of any later
	/// copies.
	/// </summary>
	private static Multiplayer instance;
	public static Multiplayer Instance { get { return instance; } }
	
	[SerializeField, Inspect] private UIInput _usernameInput;
	[SerializeField, Inspect] private UIInput _passwordInput;
	[SerializeField, Inspect] private UIInput _emailInput;
	[SerializeField, Inspect] private UISprite _rememberPassword;
	[SerializeField, Inspect] private MenuButton[] _closeButtons;
	[SerializeField, Inspect] private UIInput _usernameLoginInput;
	[SerializeField, Inspect] private UIInput _passwordLoginInput;
	
	private PBEM pbemWrapper;

	[SerializeField, Inspect] private MultiplayerFeedback _mpFeedback;
	
	private string _selectedUsername;
	private string _selectedPassword;
	private string _selectedSerial;

	[SerializeField, Inspect] private CurrentGamesTable loadGameTable;

	[SerializeField, Inspect] private IssueChallengeTable newGameTable;
	
	[SerializeField, Inspect] private AcceptChallengeTable enterGameTable;
	[SerializeField, Inspect] private UIInput _challengePassword;
	[SerializeField, Inspect] private TMPro.TextMeshPro _wrongPasswordLabel;

	/// <summary>
	/// Set by JoinGame and read in PostCheckChallengePassword when the password check returns.
	/// </summary>
	private PBEMChallenge _selectedChallenge;
	/// <summary>
	/// The wrong-password label appears only from the second failed try onward; ClosePassword
	/// resets this flag.
	/// </summary>
	private bool _triedOnce;

	[SerializeField, Inspect] private NewGameMenu _newGameMenu;
	
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogError(name+" already initialized");
			Destroy(gameObject);
		}
	}
	
	
	private void OnDestroy()
	{
		// A rejected duplicate leaves the live instance in place.
		if (instance == this)
		{
			instance = null;
		}
	}
	
	/// <summary>
	/// Non-Steam builds read both the 64-bit and 32-bit registry views and use the 32-bit value
	/// only when the 64-bit read is null. Steam builds read the "serial" entry from UserPrefs.
	/// </summary>
	public string Serial
	{	
		get
		{
			string serial;
			string serial64 = null;
			string serial32 = null;
			
			if(!SerialChecker.isSteamBuild)
			{
				serial64 = Read64bitRegistryFrom32bitApp.RegistryWOW6432.GetRegKey64( Read64bitRegistryFrom32bitApp.RegHive.HKEY_LOCAL_MACHINE, "SOFTWARE\\Wow6432Node\\Torletro\\Battle of the Bulge", "authorized");
				serial32 = Read64bitRegistryFrom32bitApp.RegistryWOW6432.GetRegKey32(Read64bitRegistryFrom32bitApp.RegHive.HKEY_LOCAL_MACHINE, "SOFTWARE\\Torletro\\Battle of the Bulge", "authorized");
			}
			else
			{
				serial32 = UserPrefs.GetString( "serial", string.Empty );
			}
			
			serial = serial64 != null ? serial64 : serial32;
			
			return serial;
		}
	}
	
	public void CheckmarkClicked( UISprite target )
	{
		target.enabled = !target.enabled;
	}
	
	public string LoggedUser
	{
		get
		{
			return pbemWrapper.CurrentUser;
		}
	}
	
	/// <summary>
	/// Reads only the first button, so _closeButtons must hold at least one. The setter writes to
	/// all buttons only when that first one differs from the new value.
	/// </summary>
	private bool CloseButtonsEnabled
	{
		get
		{
			return _closeButtons[0].isEnabled;
		}
		
		set
		{
			if ( CloseButtonsEnabled != value )
			{
				foreach( MenuButton button in _closeButtons )
				{
					button.isEnabled = value;
				}
			}
		}
	}
	
	private void Update()
	{
		// The close buttons stay disabled while _mpFeedback reports that it is playing, and are
		// enabled again when it stops.
		CloseButtonsEnabled = !_mpFeedback.IsPlaying();
	}
	
	private void Start()
	{
		pbemWrapper = new PBEM("PBEM_GAME_ID_PLACEHOLDER");
		NetworkGameManager.Instance.SetPbem(pbemWrapper);
		_usernameLoginInput.value = UserPrefs.GetString( "username", string.Empty );
		
		// An empty stored password, which PostLogin writes when the remember box is off, starts
		// the remember checkbox unticked.
		if ( UserPrefs.GetString( "password", string.Empty ) == string.Empty )
		{
			_rememberPassword.enabled = false;
		}
		
		_passwordLoginInput.value = UserPrefs.GetString( "password", string.Empty );
		
		// Lists are fetched right away only when the newly created wrapper already reports a user.
		if ( LoggedUser != null && LoggedUser != string.Empty )
		{
			RefreshGames();
			RefreshChallenges();
		}
	}

	/// <summary>
	/// Reports the same code that PostDownloadGame uses when the game file is missing.
	/// </summary>
	public void FailedRequest()
	{
		_mpFeedback.Response(-4);
	}
	
	public void Login( string username, string password )
	{
		var serial = Serial;

		// On non-live builds, a fixed set of usernames swap the computed serial for a preset one;
		// any other name keeps Serial.
		if (SerialChecker.liveBuild == false)
		{
			if (username == "tester_alpha")
			{
				serial = "SERIAL-PLACEHOLDER-01";
			}
			else if (username == "tester_bravo")
			{
				serial = "SERIAL-PLACEHOLDER-02";
			}
			else if (username == "tester_charlie")
			{
				serial = "SERIAL-PLACEHOLDER-03";
			}
			else if (username == "tester_charlie1")
			{
				serial = "SERIAL-PLACEHOLDER-04";
			}
				else if (username == "ttt0")
			{
				serial = "SERIAL-PLACEHOLDER-05";
			}
			else if (username == "ttt1")
			{
				serial = "SERIAL-PLACEHOLDER-06";
			}
			else if (username == "ttt2")
			{
				serial = "SERIAL-PLACEHOLDER-07";
			}
			else if (username == "ttt3")
			{
				serial = "SERIAL-PLACEHOLDER-08";
			}
			else if (username == "t0")
			{
				serial = "SERIAL-PLACEHOLDER-09";
			}
			else if (username == "sss0")
			{
				serial = "SERIAL-PLACEHOLDER-10";
			}
		}

		
		// Kept in fields because the login request is sent only after the version check callback
		// returns.
		_selectedUsername = username;
		_selectedPassword = password;
		_selectedSerial = serial;


		pbemWrapper.CheckClientVersion(PostCheckClientVersion);
		_mpFeedback.RequestSent("versionCheck");
	}

	private void PostCheckClientVersion(int errorCode, string version)
	{
		// The server's code is reported first. A version mismatch then reports ERR_INVALID_VERSION
		// and stops, so login is sent only when the returned version equals
		// SerialChecker.buildVersion.
		_mpFeedback.Response(errorCode);

		if (errorCode == PBEM.ERR_OK)
		{
			if (version != SerialChecker.buildVersion)
				_mpFeedback.Response(PBEM.ERR_INVALID_VERSION);
			else
			{
				pbemWrapper.Login(_selectedUsername, _selectedPassword, _selectedSerial, PostLogin);
				_mpFeedback.RequestSent("login");
			}
		}
	}
	
	/// <summary>
	/// Unlike Login, this sends the register request directly, without a client version check; the
	/// same username-to-serial override applies on non-live builds.
	/// </summary>
	public void Register( string username, string password, string email )
	{

		var serial = Serial;
		
		Debug.Log("register--00");


		if (SerialChecker.liveBuild == false)
		{
			Debug.Log("register--01");

			if (username == "tester_alpha")
			{
				serial = "SERIAL-PLACEHOLDER-01";
			}
			else if (username == "tester_bravo")
			{
				serial = "SERIAL-PLACEHOLDER-02";
			}
			else if (username == "tester_charlie")
			{
				serial = "SERIAL-PLACEHOLDER-03";
			}
			else if (username == "tester_charlie1")
			{
				serial = "SERIAL-PLACEHOLDER-04";
			}
				else if (username == "ttt0")
			{
				serial = "SERIAL-PLACEHOLDER-05";
			}
			else if (username == "ttt1")
			{
				serial = "SERIAL-PLACEHOLDER-06";
			}
			else if (username == "ttt2")
			{
				serial = "SERIAL-PLACEHOLDER-07";
			}
			else if (username == "ttt3")
			{
				serial = "SERIAL-PLACEHOLDER-08";
			}
			else if (username == "t0")
			{
				serial = "SERIAL-PLACEHOLDER-09";
			}
			else if (username == "sss0")
			{
				serial = "SERIAL-PLACEHOLDER-10";
			}
		}

		Debug.Log("register--02");

		pbemWrapper.Register(username, password, serial, email, PostRegister);
		_mpFeedback.RequestSent("register");
	}
	
	private void PostLogin( int errorCode )
	{
		_mpFeedback.Response(errorCode);
		
		if ( errorCode == PBEM.ERR_OK )
		{
			// Saves the username from the login field rather than the argument Login received. The
			// password is saved only when the remember sprite is enabled; otherwise an empty
			// string is saved.
			UserPrefs.SetString("username", _usernameLoginInput.value);
			UserPrefs.SetString("password", _rememberPassword.enabled ? _passwordLoginInput.value : string.Empty);
			RefreshGames();
			RefreshChallenges();
			MainMenu.Instance.LoginSuccess();
		}
	}
	
	private void PostCheckSerialNumber( bool valid )
	{
	}
	
	private void PostRegister( int errorCode )
	{
		_mpFeedback.Response(errorCode);
		
		if ( errorCode == PBEM.ERR_OK )
		{
			// Same remember rule as PostLogin, but read from the registration fields; nothing is
			// refreshed and the menu does not change.
			UserPrefs.SetString("username", _usernameInput.value);
			UserPrefs.SetString("password", _rememberPassword.enabled ? _passwordInput.value : string.Empty);
		}
	}
	
	public void RefreshGames()
	{
		pbemWrapper.ListGames( PostRefreshGames );
		_mpFeedback.RequestSent( "refresh" );
	}
	
	/// <summary>
	/// Keeps only games in which the logged-in user plays and has not yet viewed, stamping each
	/// with the current real time. After a failed request the table is still updated, with an empty
	/// array.
	/// </summary>
	private void PostRefreshGames( int errorCode, List<PBEMGame> games )
	{
		List<PBEMGame> listToUpdate = new List<PBEMGame>();
		
		_mpFeedback.Response( errorCode );
		
		if ( errorCode == PBEM.ERR_OK )
		{
			foreach( PBEMGame game in games )
			{
				var player = game.players.FirstOrDefault(obj => obj.Name == LoggedUser);
				if (player == null || player.Viewed == true)
					continue;
				
				game.RealTimeSinceStartup = Time.realtimeSinceStartup;
				   
				listToUpdate.Add(game);
			}
		}
		
		loadGameTable.UpdateGames( listToUpdate.ToArray() );
	}

	/// <summary>
	/// Needs a challenge selected in the accept table; the wrong-password label is cleared before
	/// the password is checked remotely.
	/// </summary>
	public void JoinGame()
	{
		PBEMChallenge challenge = enterGameTable.GetSelectedChallenge();
		
		if ( challenge == null )
		{
			_mpFeedback.Response( PBEM.ERR_NONE_SELECTED );
			return;
		}
		
		_selectedChallenge = challenge;
		_wrongPasswordLabel.text = string.Empty;
		
		pbemWrapper.CheckChallengePassword(challenge.id, _challengePassword.value, PostCheckChallengePassword );
		_mpFeedback.RequestSent( "accept" );
	}
	
	public void ClosePassword()
	{
		_triedOnce = false;
		_challengePassword.value = string.Empty;
		_wrongPasswordLabel.text = string.Empty;
		
		MainMenu.Instance.ChallengePasswordAccepted();
	}
	
	/// <summary>
	/// If challengerSide is 1, this player is Allied and accepts with side 2, with the challenger
	/// as challengerName. Any other value makes this player Axis, who accepts with side 1 and the
	/// logged-in user as challengerName. On failure the feedback is closed with ERR_OK and the menu
	/// is told the password was wrong.
	/// </summary>
	private void PostCheckChallengePassword( bool success )
	{
		if ( success == true )
		{
			Team playerSide = _selectedChallenge.challengerSide == 1 ? Team.Allied : Team.Axis;
			string challengerName = _selectedChallenge.challengerSide == 1 ? _selectedChallenge.challengerPlayer : LoggedUser;
			pbemWrapper.AcceptChallenge( _selectedChallenge, _challengePassword.value, playerSide == Team.Axis ? 1 : 2, challengerName, PostJoinGame );
			ClosePassword();
		}
		else
		{
			_mpFeedback.Response( PBEM.ERR_OK );
			if ( _triedOnce == true )
			{
				_wrongPasswordLabel.text = LanguageManager.Instance.GetTextForId( "Wrong Password." );
			}
			_triedOnce = true;
			MainMenu.Instance.WrongChallengePassword();
		}
	}
	
	private void PostJoinGame( int errorCode )
	{
		_mpFeedback.Response( errorCode );
		
		if ( errorCode == PBEM.ERR_OK )
		{
			RefreshGames();
			RefreshChallenges();
		}
	}
	
	/// <summary>
	/// The timeout check runs before the turn check, so a timed-out tournament game shows its
	/// winner even when it is not this user's turn.
	/// </summary>
	public void LoadGame()
	{
		PBEMGame game = loadGameTable.GetSelectedGame();
		
		if ( game == null )
		{
			_mpFeedback.Response( PBEM.ERR_NONE_SELECTED );
			return;
		}
		
		if (FinishedByTimeout(game))
		{
			var winnerName = GetWinnerByTimeout(game);
			_mpFeedback.WinnerByTimeout(winnerName);
		}
		else if ( game.TurnPlayer != LoggedUser )
		{
			_mpFeedback.Response( PBEM.ERR_NO_TURN );
		}
		else
		{
			pbemWrapper.DownloadGame(game, PostDownloadGame );
			_mpFeedback.RequestSent( "load" );
		}
	}

	/// <summary>
	/// True only for tournament games in which some player has exactly zero time left.
	/// </summary>
	private bool FinishedByTimeout(PBEMGame game)
	{
		if (game.CreatedBy != PBEMGameCreatedBy.Tournament)
			return false;

		var playerWithZeroSecondsLeft = game.players.FirstOrDefault(obj => obj.TournamentTimeLeft == 0);
		return !(playerWithZeroSecondsLeft == null);
	}

	/// <summary>
	/// Returns the first player who still has time, or an empty string when nobody does.
	/// </summary>
	private string GetWinnerByTimeout(PBEMGame game)
	{
		var winner = game.players.FirstOrDefault(obj => obj.TournamentTimeLeft > 0);
		if (winner != null)
			return winner.Name;

		return string.Empty;
	}

	private bool FinishedByTimeout(PBEMGameFile gameFile)
	{
		if (gameFile.CreatedBy != PBEMGameCreatedBy.Tournament)
			return false;

		var playerWithZeroSecondsLeft = gameFile.players.FirstOrDefault(obj => obj.TournamentTimeLeft == 0);
		return !(playerWithZeroSecondsLeft == null);
	}

	private string GetWinnerByTimeout(PBEMGameFile gameFile)
	{
		var winner = gameFile.players.FirstOrDefault(obj => obj.TournamentTimeLeft > 0);
		if (winner != null)
			return winner.Name;

		return string.Empty;
	}

	/// <summary>
	/// Stores the file on NetworkGameManager and writes the PlayerPrefs the play scene reads,
	/// including the TournamentMode, TournamentTimer and StopTimer keys that IngameClock uses. Data
	/// equal to "{}" loads no saved state and sets GameLoaded to 0. Side, timer and time stamp come
	/// from the player entry whose name matches the logged-in user. A timed-out file only shows the
	/// winner. A finished game is marked viewed and loads the scene from PostMarkGameViewed. Any
	/// other game resets StopTimer and loads the scene at once.
	/// </summary>
	private void PostDownloadGame( PBEMGameFile gameFile )
	{
		if ( gameFile == null )
		{
			_mpFeedback.Response( -4 );
			return;
		}
		
		if ( gameFile.ErrorCode != PBEM.ERR_OK )
		{
			_mpFeedback.Response( gameFile.ErrorCode );
			return;
		}
		
		NetworkGameManager.Instance.gameFile = gameFile;
		
		if ( gameFile.Data == "{}" )
		{
			UnityEngine.PlayerPrefs.SetInt( "GameLoaded", 0 );   
		}
		else
		{
			SaveGameManager.Instance.LoadJson(gameFile.Data, LoggedUser, gameFile.InstanceID );
			UnityEngine.PlayerPrefs.SetInt( "GameLoaded", 1 );
		}
		
		UnityEngine.PlayerPrefs.SetString( "GameMode", "Online" );
		UnityEngine.PlayerPrefs.SetString( "scenario", gameFile.MapName );
		UnityEngine.PlayerPrefs.SetString( "LoggedUser", LoggedUser );
		UnityEngine.PlayerPrefs.SetInt( "OnlineGameID", gameFile.InstanceID );
		UnityEngine.PlayerPrefs.SetInt ("TournamentMode", gameFile.CreatedBy == PBEMGameCreatedBy.Tournament ? 1 : 0);

		foreach( GamePlayer player in gameFile.players )
		{
			if ( player.Name == LoggedUser )
			{
				UnityEngine.PlayerPrefs.SetInt( "TournamentTimer", player.TournamentTimeLeft );
				UnityEngine.PlayerPrefs.SetInt( "PlayerSide", player.Side );
				UnityEngine.PlayerPrefs.SetFloat( "RealTimeSinceStartup", gameFile.RealTimeSinceStartup );
			}
		}


		if (FinishedByTimeout(gameFile))
		{
			var winnerName = GetWinnerByTimeout(gameFile);
			_mpFeedback.WinnerByTimeout(winnerName);
		}
		else if (gameFile.GameOver)
		{
			// StopTimer is written here only for tournament games; other finished games keep its
			// previous value.
			if (gameFile.CreatedBy == PBEMGameCreatedBy.Tournament)
			{
				UnityEngine.PlayerPrefs.SetInt("StopTimer", 1);	
			}
			
			pbemWrapper.MarkGameViewed( gameFile.InstanceID, PostMarkGameViewed, 1 );
		}
		else
		{
			UnityEngine.PlayerPrefs.SetInt("StopTimer", 0);
			SceneLoader.LoadScene("test1");
		}
	}
	
	/// <summary>
	/// The scene loads only if marking the game as viewed succeeded.
	/// </summary>
	private void PostMarkGameViewed( int errorCode )
	{
		_mpFeedback.Response( errorCode );
		
		if ( errorCode == PBEM.ERR_OK )
		{	
			SceneLoader.LoadScene("test1");
		}
	}
	
	public void RefreshChallenges()
	{
		pbemWrapper.ListChallenges( PostRefreshChallenges, string.Empty );
		_mpFeedback.RequestSent( "refresh" );
	}
	
	/// <summary>
	/// Challenges issued by the logged-in user go to the issue table and all others to the accept
	/// table; a failed request empties both.
	/// </summary>
	private void PostRefreshChallenges( int errorCode, List<PBEMChallenge> challenges )
	{
		List<PBEMChallenge> own = new List<PBEMChallenge>();
		List<PBEMChallenge> open = new List<PBEMChallenge>();
		
		_mpFeedback.Response( errorCode );
		
		if ( errorCode == PBEM.ERR_OK )
		{
			foreach( PBEMChallenge challenge in challenges )
			{
				if ( challenge.challengerPlayer == LoggedUser )
				{
					own.Add( challenge );
				}
				else
				{
					open.Add( challenge );
				}
			}
		}
		
		enterGameTable.UpdateChallenges( open.ToArray() );
		newGameTable.UpdateChallenges( own.ToArray() );
	}
	
	public void IssueChallenge()
	{	
		// The player count is fixed at exactly two.
		int playerLow = 2;
		int playerHigh = 2;
		int side = _newGameMenu.Side;
		string scenario = _newGameMenu.SelectedScenario;
		string password = _newGameMenu.Password;
		bool 	paired		= _newGameMenu.Paired;

		pbemWrapper.IssueChallenge(scenario, playerLow, playerHigh, side, password, paired, PostIssueChallenge);
		_mpFeedback.RequestSent( "issue" );
	}
	
	/// <summary>
	/// Success is turned into ERR_CHALLENGE_FEEDBACK before it is reported, so the check below
	/// matches it. Challenges are then refreshed and the menu moves from the new game board to the
	/// online board, both found by object name.
	/// </summary>
	private void PostIssueChallenge( int errorCode )
	{
		if ( errorCode == PBEM.ERR_OK )
		{
			errorCode = PBEM.ERR_CHALLENGE_FEEDBACK;
		}
		
		_mpFeedback.Response( errorCode );
		
		if ( errorCode == PBEM.ERR_CHALLENGE_FEEDBACK )
		{	
			RefreshChallenges();
			GameObject.Find("UI Root").GetComponent<MainMenu>().TransitionDown(GameObject.Find("New Game Board"), GameObject.Find("Online Board"));
		}
	}
	
	/// <summary>
	/// With nothing selected, only ERR_NONE_SELECTED is reported and no request is sent.
	/// </summary>
	public void CancelChallenge()
	{
		PBEMChallenge challenge = newGameTable.GetSelectedChallenge();
		
		if ( challenge == null )
		{
			_mpFeedback.Response( PBEM.ERR_NONE_SELECTED );
		}
		else
		{
			pbemWrapper.CancelChallenge( challenge.id, PostCancelChallenge );
		}
	}
	
	private void PostCancelChallenge( int errorCode )
	{
		_mpFeedback.Response( errorCode );
		
		if ( errorCode == PBEM.ERR_OK )
		{
			RefreshChallenges();
		}
	}
}
