/*
 * Builds and manages the on-screen list of the logged-in user's current play-by-email games.
 * UpdateGames destroys the old rows and spawns one row prefab per game, using a separate prefab on
 * iPhone. It fills each row's labels from the game and the logged-in user, stacks the rows
 * vertically and records them in the inherited _rows list that SortBy reorders. Each row's button
 * calls HighlightGame, which moves the highlight sprite and stores the game's InstanceID in
 * currentGameID. GetSelectedGame then looks that ID up in the games array kept from the last
 * update.
 */
using System.Linq;
using UnityEngine;

public class CurrentGamesTable : MultiplayerTable
{
    
    /// <summary>
    /// Array from the last UpdateGames call; GetSelectedGame searches it, so it has to match the
    /// rows on screen.
    /// </summary>
    private PBEMGame[] games;

	/// <summary>
	/// InstanceID of the highlighted row. It is not reset when the list is rebuilt, so
	/// GetSelectedGame still returns that game if it is in the new array.
	/// </summary>
	public int currentGameID;

    public void UpdateGames(PBEMGame[] games)
    {
		// _rows is created on first use and emptied before the rebuild, so SortBy never sees rows
		// from an earlier list.
		if (this._rows == null) {
			this._rows = new System.Collections.Generic.List<UnityEngine.GameObject>();
		}
		this._rows.Clear();

        int i = 0;

        // Cleanup
        foreach (Transform child in transform)
        {
            GameObject.Destroy(child.gameObject);
        }

		// Hides the sort arrow and forgets the last sorted column, because the new rows arrive
		// unsorted.
		base.UpdateGames();
        this.games = games;

        foreach (PBEMGame game in games)
        {
            GameObject gameRow = 
				Instantiate(Resources.Load(
					PlatformHelper.Iphone ?
					"Multiplayer/iPhone/CurrentGamesRow" :
					"Multiplayer/CurrentGamesRow")) as GameObject;
            UIButton button = gameRow.transform.FindChild("Sprite").GetComponent<UIButton>();

            // The name carries the ID: HighlightGame parses it back from after the "GameRow"
            // prefix and GetGameRow finds rows by it, so this format must stay in step with both.
            gameRow.name = "GameRow" + game.InstanceID;

            gameRow.transform.parent = this.transform;
            gameRow.transform.FindChild("Scenario").GetComponent<UILabel>().text = game.mapName;
            gameRow.transform.FindChild("My Turn").GetComponent<UILabel>().text = "No";
            if (game.TurnPlayer == Multiplayer.Instance.LoggedUser)
            {
                gameRow.transform.FindChild("My Turn").GetComponent<UILabel>().text = "Yes";
            }

            // With no player named like the logged user, My Side and Time Left keep the prefab's
            // text.
            GamePlayer player = game.players.FirstOrDefault(obj => obj.Name == Multiplayer.Instance.LoggedUser);
            if (player != null)
                gameRow.transform.FindChild("My Side").GetComponent<UILabel>().text = player.Side == 1 ? "Axis" : "Allies";
            // The opponent is the first player whose name differs from the logged user; with none,
            // Opponent keeps the prefab's text.
            GamePlayer opponent = game.players.FirstOrDefault(obj => obj.Name != Multiplayer.Instance.LoggedUser);
            if (opponent != null)
                gameRow.transform.FindChild("Opponent").GetComponent<UILabel>().text = opponent.Name;
            // The Finished marker and the game-over dashes are only set for tournament games;
            // other rows keep the prefab's state for them.
            gameRow.transform.FindChild("Tournament").gameObject.SetActive(game.CreatedBy == PBEMGameCreatedBy.Tournament);
            if (game.CreatedBy == PBEMGameCreatedBy.Tournament)
            {
                if (player != null)
                {
                    if (!game.GameOver)
                        gameRow.transform.FindChild("Time Left").GetComponent<UILabel>().text = ToShortTime(player.TournamentTimeLeft);
                    else
                        gameRow.transform.FindChild("Time Left").GetComponent<UILabel>().text = "-";
                }
                gameRow.transform.FindChild("Finished").gameObject.SetActive(game.GameOver);
                if (game.GameOver) 
                    gameRow.transform.FindChild("My Turn").GetComponent<UILabel>().text = "-";
            }
            else
            {
                gameRow.transform.FindChild("Time Left").GetComponent<UILabel>().text = "-";
            }
            gameRow.transform.FindChild("Last Update").GetComponent<UILabel>().text = game.LastChangeDate;

            gameRow.transform.localScale = new Vector3(1, 1, 1);
            // Rows stack downward at a fixed pitch: on desktop rows 0, 1 and 2 sit at y 107, 62
            // and 17; on iPhone they sit at 141, 81 and 21, 60 apart.
            if (!PlatformHelper.Iphone)
                gameRow.transform.localPosition = new Vector3(25, 107 - i * 45, 0);
            else
                gameRow.transform.localPosition = new Vector3(30, 141 - i * 60, 0);
			
            // The closure captures this iteration's gameRow, so each button highlights its own
            // row.
            EventDelegate.Set(button.onClick, delegate
            {
				this.HighlightGame(gameRow);
            });

            transform.parent.GetComponent<UIScrollView>().InvalidateBounds();

            i++;
            _rows.Add(gameRow);
        }

    }
   

    /// <summary>
    /// Formats seconds as hh:mm:ss with each part zero-padded to two digits. For example, 3725
    /// gives 1 hour with 125 left, then 2 minutes and 5 seconds, so "01:02:05"; 100 or more hours
    /// print every digit.
    /// </summary>
    private string ToShortTime(int time)
    {
        string timeText = string.Empty;
        int hours = 0, mins = 0, secs = 0;

        hours = time/3600;
        time %= 3600;
        mins = time/60;
        time %= 60;
        secs = time;

        if (hours < 10) timeText += "0";
        timeText += hours.ToString() + ":";
        if (mins < 10) timeText += "0";
        timeText += mins.ToString() + ":";
        if (secs < 10) timeText += "0";
        timeText += secs.ToString();
        return timeText;
    }
        
 	/// <summary>
 	/// Returns null when there are no games or when no game matches currentGameID.
 	/// </summary>
 	public PBEMGame GetSelectedGame()
    {
        if (this.games == null || this.games.Length == 0)
        {
            return null;
        }

        foreach (var game in this.games)
        {
            if (game.InstanceID == this.currentGameID)
            {
                return game;
            }
        }

        return null;
    }

	private GameObject GetGameRow( int gameID )
	{
		return GameObject.Find ("GameRow" + gameID);
	}
	
	/// <summary>
	/// Turns off the highlight on the previously selected row if a row with that name is found,
	/// then selects the given row and lights its sprite. Both lookups use GameObject.Find, which
	/// searches the whole scene rather than just this table.
	/// </summary>
	public void HighlightGame(GameObject gameRow)
	{
		GameObject old = GetGameRow (currentGameID);
		if (old != null) 
		{
			old.transform.FindChild("Highlight Sprite").GetComponent<UISprite>().enabled = false;
		}
		
		currentGameID = int.Parse (gameRow.name.Substring ("GameRow".Length));
		old = GetGameRow (currentGameID);

		old.transform.FindChild("Highlight Sprite").GetComponent<UISprite>().enabled =true;
	}

}
