/*
 * Shows open challenges as a list of rows the user can select. UpdateChallenges stores the array,
 * clears the selection and destroys the old rows. It then spawns one prefab per challenge, filling
 * its labels and lock and chain icons and adding it to the inherited _rows for sorting. Clicking a
 * row runs HighlightChallenge, which records the challenge id parsed from the row name.
 * GetSelectedChallenge maps that id back to the stored array.
 */
using UnityEngine;

public class IssueChallengeTable : MultiplayerTable  {
    
    private PBEMChallenge[] challenges;
    /// <summary>
    /// -1 means nothing is selected. It is reset on every update so an id from an older list is not
    /// reported.
    /// </summary>
    private int currentChallengeID;
	
    public void UpdateChallenges(PBEMChallenge[] challenges)
    {
		if (this._rows == null) {
			this._rows = new System.Collections.Generic.List<UnityEngine.GameObject>();
		}
		this._rows.Clear();

        this.challenges = challenges;
        currentChallengeID = -1;

        // Cleanup
        foreach (Transform child in transform)
        {
            GameObject.Destroy(child.gameObject);
        }

		// Inherited reset that hides the sort arrow and clears the remembered sort column.
		UpdateGames();
        int i = 0;
        foreach (PBEMChallenge challenge in challenges)
        {
            GameObject challengeRow =
                Instantiate(Resources.Load(
					PlatformHelper.Iphone ?
					"Multiplayer/iPhone/IssueChallengeRow" :
					"Multiplayer/IssueChallengeRow")) as GameObject;
            UIButton button = challengeRow.transform.FindChild("Sprite").GetComponent<UIButton>();
            // HighlightChallenge parses the id back from the text after "ChallengeRow", so this
            // naming cannot change on its own.
            challengeRow.name = "ChallengeRow" + challenge.id;


            challengeRow.transform.parent = this.transform;
            challengeRow.transform.FindChild("Scenario").GetComponent<UILabel>().text = challenge.mapName;
            // Side 1 shows Axis; every other value shows Allied.
            challengeRow.transform.FindChild("Your Side").GetComponent<UILabel>().text = challenge.challengerSide == 1?"Axis":"Allied";
            challengeRow.transform.FindChild("Issue Date").GetComponent<UILabel>().text = challenge.issueDate;
            challengeRow.transform.FindChild("Lock").gameObject.SetActive(challenge.privateGame);
            challengeRow.transform.FindChild("Chain").gameObject.SetActive(challenge.paired);

            challengeRow.transform.localScale = new Vector3(1, 1, 1);
            // Desktop rows step 45 units down from y 43.5 (43.5, -1.5, -46.5 and so on); iPhone
            // rows step 60 units down from 82.
            if (!PlatformHelper.Iphone)
                challengeRow.transform.localPosition = new Vector3(-5, 43.5f - i * 45, 0);
            else
                challengeRow.transform.localPosition = new Vector3(-23, 82 - i * 60, 0);
            i++;


            EventDelegate.Set(button.onClick, delegate
            {
				this.HighlightChallenge(challengeRow);
            });
            _rows.Add(challengeRow);
        }
        // The scroll view's bounds are recalculated once, after all rows exist.
        transform.parent.GetComponent<UIScrollView>().InvalidateBounds();

    	
    }
    
    
	
	
	
	
   
    private GameObject GetChallengeRow( int challengeID )
	{
		return GameObject.Find ("ChallengeRow" + challengeID);
	}
	
	public void HighlightChallenge(GameObject challengeObject)
	{
		GameObject old = GetChallengeRow (currentChallengeID);
		if (old != null) 
		{
			old.transform.FindChild("Highlight Sprite").GetComponent<UISprite>().enabled = false;
		}
		
		currentChallengeID = int.Parse (challengeObject.name.Substring ("ChallengeRow".Length));
		old = GetChallengeRow (currentChallengeID);

		old.transform.FindChild("Highlight Sprite").GetComponent<UISprite>().enabled =true;
	}

	/// <summary>
	/// Asks the Multiplayer component on the scene object named "Online" to reload the challenges.
	/// </summary>
	public void Refresh()
	{
		GameObject.Find ("Online").GetComponent<Multiplayer>().RefreshChallenges();
	}

    public PBEMChallenge GetSelectedChallenge()
    {
        if (this.challenges == null || this.challenges.Length == 0)
        {
            return null;
        }

        foreach (var challenge in this.challenges)
        {
            if (challenge.id == this.currentChallengeID)
            {
                return challenge;
            }
        }

        return null;
    }
}
