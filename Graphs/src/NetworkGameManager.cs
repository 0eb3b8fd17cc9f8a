/*
 * Sends the local game state to the play-by-email service at the end of each turn and reacts to
 * the server reply. HandleOnNewTurn fills the shared gameFile with serialized save data, per-side
 * scores and the result, then uploads it addressed to the opponent. PostUploadGame returns to the
 * main menu on success or re-enables the turn indicator's continue button otherwise. Both stages
 * report to any MultiplayerFeedback in the scene, and gameFile must be assigned before a turn
 * ends.
 */
using UnityEngine;

public class NetworkGameManager : MonoBehaviour
{

    private PBEM _pbemWrapper = null;

    public void SetPbem(PBEM pbemWrapper)
    {
        _pbemWrapper = pbemWrapper;
    }

    #region Singleton
    /// <summary>
    /// Holds the first instance to wake, which persists across scene loads.
    /// </summary>
    private static NetworkGameManager instance = null;

    public static NetworkGameManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A later copy only logs; it is not destroyed and does not replace the stored
            // instance.
            Debug.LogError(name + " already initialized");
        }
    }
    #endregion

    public void SaveGame()
    {
        gameFile.Data = SaveGameManager.Instance.GetJson();
        gameFile.ScoreSide = new float[2];
        // Index 0 stores side 1's score and index 1 stores side 2's.
        for (int i = 0; i < 2; ++i)
        {
            gameFile.ScoreSide[i] = TournamentScore.GetScoreForSide(i + 1);
        }

        if (GameManager.Instance.GameOver == true) //If the game has ended...
        {
            gameFile.GameOver = true; //Add this so that the server knows the game has finished
            VictoryManager.VictoryType gameResult = GameManager.Instance.GameResult;
            // A draw leaves WinningSide as it was; an Axis result gives 1 and any other result
            // gives 2.
            if (gameResult != VictoryManager.VictoryType.Draw)
            {
                gameFile.WinningSide = (gameResult == VictoryManager.VictoryType.Axis) ? 1 : 2;
            }
        }

    }

    public void HandleOnNewTurn()
    {
        GameManager.Instance.multiplayerNewTurn = true;
        Debug.Log("DEBUG --- NetworkGameManager.HandleOnNewTurn");
        // Saving first makes the upload carry the state of the turn just finished.
        SaveGame();
        UploadGame(gameFile);
    }

    private void UploadGame(PBEMGameFile gameFile)
    {
        if (_pbemWrapper == null)
        {
            // Created on demand when SetPbem was not called beforehand.
            _pbemWrapper = new PBEM("battle_of_the_bulge_ios");
        }

        //  Upload. Find the index of the player who just played.
        int currentPlayerIndex = -1;
        // If no name matches, the index stays -1 and the formula below picks player 0; with
        // several matches the last one wins.
        for (int i = 0; i < gameFile.players.Length; i++)
        {
            GamePlayer player = gameFile.players[i];
            if (player.Name == gameFile.PlayerNext)
            {
                currentPlayerIndex = i;
            }
        }

        //  Upload the game for the opponent
        int opponentIndex = (currentPlayerIndex + 1) % gameFile.players.Length;
        GamePlayer opponentPlayer = gameFile.players[opponentIndex];
        _pbemWrapper.UploadGame(gameFile, false, opponentPlayer.Name, opponentPlayer.Side, PostUploadGame);

        MultiplayerFeedback mpFeedback = FindObjectOfType<MultiplayerFeedback>();
        if (mpFeedback)
        {
            mpFeedback.RequestSent("upload");
        }
    }

    private void PostUploadGame(int errorCode)
    {
        // Success is remapped to -6, so the branch below treats -6 as success and the feedback
        // shows the message for -6.
        if (errorCode == PBEM.ERR_OK)
        {
            errorCode = -6;
        }
        Debug.Log("PostUploadGame(" + errorCode + ")");
        if (errorCode == -6)
        {
            // Set a pref to indicate that we want to return to the OnlineMenu
            PlayerPrefs.SetInt("ComingFromOnline", 1);

            SceneLoader.LoadScene("mainmenu");
        }
        else
        {
            // Any other code keeps the current scene and re-enables the continue button.
            TurnIndicator turnIndicator = FindObjectOfType<TurnIndicator>();
            if (turnIndicator)
            {
                turnIndicator.ContinueButtonEnabled(true);
            }
        }

        MultiplayerFeedback mpFeedback = FindObjectOfType<MultiplayerFeedback>();
        if (mpFeedback)
        {
            mpFeedback.Response(errorCode);
        }
    }

    public void FailedRequest()
    {
        MultiplayerFeedback mpFeedback = FindObjectOfType<MultiplayerFeedback>();
        if (mpFeedback)
        {
            // The code is fixed at -4 whatever caused the failure.
            mpFeedback.Response(-4); //Always on error case
        }
    }

    public void HandleOnGameEnded(Player winner)
    {
        // Only flags the shared file as finished; WinningSide is filled in by SaveGame.
        gameFile.GameOver = true;
    }

    /// <summary>
    /// Shared by SaveGame, UploadGame and HandleOnGameEnded; it must be set before either of the
    /// first or last runs.
    /// </summary>
    public PBEMGameFile gameFile;
}
