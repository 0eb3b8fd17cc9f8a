/*
 * Builds one UI row per open challenge under this transform, tracks which row the user clicked,
 * and returns the matching challenge. UpdateChallenges replaces every row and clears the
 * selection. A row's click calls HighlightChallenge, which recovers the challenge id from the
 * row's name, and GetSelectedChallenge looks that id up in the array last passed to
 * UpdateChallenges. The row name "OpenChallengeRow" plus the id is the only link between a row and
 * its challenge.
 */
using UnityEngine;

/// <summary>
/// Lists the other players' open challenges as rows and tracks the selected row by challenge id, as
/// IssueChallengeTable does for the user's own. Your Side is the side the user gets by accepting.
/// </summary>
public class AcceptChallengeTable : MultiplayerTable  {

    private PBEMChallenge[] challenges;
    /// <summary>
    /// -1 means nothing is selected, so GetSelectedChallenge returns null unless some challenge has
    /// id -1.
    /// </summary>
    private int currentChallengeID = -1;

    public void UpdateChallenges(PBEMChallenge[] challenges)
    {
		if (this._rows == null) {
			this._rows = new System.Collections.Generic.List<UnityEngine.GameObject>();
		}
		this._rows.Clear();

        this.challenges = challenges;
        currentChallengeID = -1;

        // Destroy takes effect at the end of the frame, so the old rows are still children while
        // the new ones are being added.
        foreach (Transform child in transform)
        {
            GameObject.Destroy(child.gameObject);
        }

		UpdateGames();
        int i = 0;
        foreach (PBEMChallenge challenge in challenges)
        {
            GameObject challengeRow =
                Instantiate(Resources.Load(
					PlatformHelper.Iphone ?
					"Multiplayer/iPhone/AcceptChallengeRow" :
					"Multiplayer/AcceptChallengeRow")) as GameObject;
            UIButton button = challengeRow.transform.FindChild("Sprite").GetComponent<UIButton>();
            challengeRow.name = "OpenChallengeRow" + challenge.id;

            challengeRow.transform.parent = this.transform;
            challengeRow.transform.FindChild("Scenario").GetComponent<UILabel>().text = challenge.mapName;
            challengeRow.transform.FindChild("Opponent").GetComponent<UILabel>().text = challenge.challengerPlayer;
            // A challengerSide of 1 shows "Allied" and any other value shows "Axis".
            challengeRow.transform.FindChild("Your Side").GetComponent<UILabel>().text = challenge.challengerSide == 1?"Allied":"Axis";
            challengeRow.transform.FindChild("Issue Date").GetComponent<UILabel>().text = challenge.issueDate;
            challengeRow.transform.FindChild("Lock").gameObject.SetActive(challenge.privateGame);
            challengeRow.transform.FindChild("Chain").gameObject.SetActive(challenge.paired);

            challengeRow.transform.localScale = new Vector3(1, 1, 1);
            // Rows stack downward from a fixed top. Off iPhone they are 45 apart, so row 0 sits at
            // y 43.5 and row 2 at 43.5 - 90 = -46.5. On iPhone they are 60 apart, starting at y
            // 82.
            if (!PlatformHelper.Iphone)
                challengeRow.transform.localPosition = new Vector3(-5, 43.5f - i * 45, 0);
            else
                challengeRow.transform.localPosition = new Vector3(-23, 82 - i * 60, 0);
            i++;

            // Set replaces any handler already on the button. challengeRow is declared inside the
            // loop, so each closure highlights its own row.
            EventDelegate.Set(button.onClick, delegate
            {
				this.HighlightChallenge(challengeRow);
            });
            _rows.Add(challengeRow);
        }
        transform.parent.GetComponent<UIScrollView>().InvalidateBounds();
    }

    private GameObject GetChallengeRow( int challengeID )
	{
		// Searches active scene objects by name and returns null when no row matches, as it does
		// for the initial id -1.
		return GameObject.Find ("OpenChallengeRow" + challengeID);
	}

	public void HighlightChallenge(GameObject challengeObject)
	{
		GameObject old = GetChallengeRow (currentChallengeID);
		if (old != null)
		{
			old.transform.FindChild("Highlight Sprite").GetComponent<UISprite>().enabled = false;
		}

		// The id is the part of the name after the prefix, so "OpenChallengeRow42" gives 42.
		currentChallengeID = int.Parse (challengeObject.name.Substring ("OpenChallengeRow".Length));
		old = GetChallengeRow (currentChallengeID);

		old.transform.FindChild("Highlight Sprite").GetComponent<UISprite>().enabled = true;
	}

    public PBEMChallenge GetSelectedChallenge()
    {
        if (this.challenges == null)
        {
            return null;
        }

        // This is a linear search, and if ids repeat the first match is returned.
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
