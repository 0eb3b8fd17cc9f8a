/*
 * Drives a row of combat preview widgets in which slot i pairs a preview, a CombatTail and a
 * button with the i-th tile in _tilesWithCombat. Show rebuilds the slots from a tile list, keeping
 * surviving tiles in their previous relative order and flying new ones in. A button press then
 * either opens the big details view (preview stage) or hides the slot and hands its tile to the
 * callback given to Show (solve stage). Awake must run first, because Show and the hide path
 * restore slots to the rest positions it captures, and Show must run before any button handling
 * that reads _tilesWithCombat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;

[AdvancedInspector]
public class CombatPreview : MonoBehaviour 
{
	[SerializeField][Inspect]
	GameObject _legend;

	[Inspect][SerializeField]
	UIWidget[] _combatPreviews;
	[Inspect][SerializeField]
	CombatTail[] _combatTails;
	[Inspect][SerializeField]
	UIButton[] _combatButtons;

	/// <summary>
	/// Tiles currently on screen in slot order: index i here is the tile shown by preview, tail,
	/// button and _combatPos entry i.
	/// </summary>
	List<Tile> _tilesWithCombat;

	/// <summary>
	/// Callback stored by Show and invoked by SolveCombat with the chosen tile.
	/// </summary>
	System.Action<Tile> solveCombatForTile;

	/// <summary>
	/// Rest local positions of each preview, captured in Awake and used as tween targets when
	/// previews slide back.
	/// </summary>
	Vector3[] _positions;

	void Update()
	{
        // Outside tutorial mode, every frame the combat buttons are disabled while the game
        // manager reports a replay; in tutorial mode the buttons keep whatever state they already
        // have.
        if (PlayerPrefs.GetString("GameMode") == "Tutorial")
        {
            return;
        }
        
        foreach (UIButton button in _combatButtons)
        {
            button.isEnabled = !GameManager.Instance.HasReplay;
        }
	}

	void Awake()
	{
		// The rest positions are read from the widgets' editor-set local positions before any
		// tween has moved them.
		_positions = new Vector3[_combatPreviews.Length];
		for (int i = 0; i < _combatPreviews.Length; i++)
		{
			_positions[i] = _combatPreviews[i].transform.localPosition;
		}

        // Both lists start empty, so the first Show copies an empty previous order and treats
        // every tile as new.
        _prevTilesWithCombat = new List<Tile>();
		_tilesWithCombat = new List<Tile>();
	}

    bool _previewStage = true;
    /// <summary>
    /// Stage 0 is the preview stage, where a button opens details; any other value makes buttons
    /// resolve the combat. Show with no tiles resets to the preview stage.
    /// </summary>
    public void SetStage (int stage)
    {
        _previewStage = (stage == 0 ? true : false);
    }

    /// <summary>
    /// Snapshot of the previous slot order, taken at the start of each Show to decide which tiles
    /// keep their place and which animate in.
    /// </summary>
    List<Tile> _prevTilesWithCombat;
	public void Show(Tile[] tiles, System.Action<Tile> solveCombatForTile)
	{
        // The copy must be taken before the clear below, because _tilesWithCombat is reused as the
        // new list.
        _prevTilesWithCombat = new List<Tile>(_tilesWithCombat);
		_tilesWithCombat.Clear();
        // Any open details view is forgotten, since the slots are rebuilt with the small panel
        // showing.
        shownDetailsIndex = -1;
        HideLegend();
		this.solveCombatForTile = solveCombatForTile;
        // With no tiles: stop the preview sound, return to the preview stage and hide every
        // preview and tail.
        if (tiles == null || tiles.Length == 0)
		{
            SoundManager.Instance.StopSound(SoundManager.SoundType.CombatPreview);
            _previewStage = true;
			foreach (UIWidget combatPreview in _combatPreviews)
			{
				combatPreview.gameObject.SetActive(false);
			}
			foreach (CombatTail combatTail in _combatTails)
			{
				combatTail.gameObject.SetActive(false);
			}
		}
		else
		{
            // The preview sound starts only if it is not already playing, so consecutive calls to
            // Show don't restart it.
            if (!SoundManager.Instance.SoundIsPlaying(SoundManager.SoundType.CombatPreview))
            {
                SoundManager.Instance.PlayMusic(SoundManager.SoundType.CombatPreview);
            }
			// Every slot is reset to its rest position and hidden; only slots that receive a tile
			// are reactivated below.
			for (int i = 0; i < _combatPreviews.Length; i++)
			{
				_combatPreviews[i].transform.localPosition = _positions[i];
				_combatPreviews[i].gameObject.SetActive(false);
			}
			foreach (CombatTail combatTail in _combatTails)
			{
				combatTail.gameObject.SetActive(false);
			}

            List<Tile> finalList = new List<Tile>(tiles);
            for (int i = 0; i < _prevTilesWithCombat.Count; i++) //retain the same order as the one existing
            {
                if (finalList.Contains(_prevTilesWithCombat[i]))
                {
                    _tilesWithCombat.Add(_prevTilesWithCombat[i]);
                }
            }

            // New tiles are appended after the survivors in the order given. For example, previous
            // A,B,C with tiles C,D,A yields A,C,D.
            for (int i = 0; i < tiles.Length; i++)
			{
				if (!_tilesWithCombat.Contains(tiles[i]))
				{
					_tilesWithCombat.Add(tiles[i]);
				}
			}


            // Assumes no more tiles than preview, tail and button slots, because slot i is indexed
            // directly by the tile's position in _tilesWithCombat.
            for (int i = 0; i < _tilesWithCombat.Count; i++)
			{
                _combatPreviews[i].transform.FindChild("AxisDefends/small_preview").gameObject.SetActive(true);
                _combatPreviews[i].transform.FindChild("AxisDefends/big_preview").gameObject.SetActive(false);
				_combatPreviews[i].gameObject.SetActive(true);
				_combatTails[i].gameObject.SetActive(true);
                // Only tiles absent from the previous order animate: they start at the local
                // origin and transparent, then slide to their rest position over 0.4 s while
                // fading in over 0.2 s. Survivors appear at once, even if they shift slot (in the
                // A,B,C to A,C,D example, C jumps from slot 2 to slot 1).
                if (!_prevTilesWithCombat.Contains(_tilesWithCombat[i]))
                {
                    _combatPreviews[i].transform.localPosition = Vector3.zero;
                    _combatPreviews[i].alpha = 0f;
                    TweenPosition tp = NGUITools.AddMissingComponent<TweenPosition>(_combatPreviews[i].gameObject);
                    tp.duration = 0.4f;
                    tp.from = _combatPreviews[i].transform.localPosition;
                    tp.to = _positions[i];
                    tp.method = UITweener.Method.EaseOut;
                    tp.ResetToBeginning();
                    tp.PlayForward();
                    TweenAlpha.Begin(_combatPreviews[i].gameObject, 0.2f, 1f);
                    TweenTextAlpha.Begin(_combatPreviews[i].gameObject, 0.2f, 1f, 0f);
                }
                // The button look follows the stage: the plain sprite set in preview stage, the
                // red set when a press will resolve the combat. The child name ends in the slot
                // index, which ButtonPressed reads back.
                if (_previewStage)
                {
                    _combatPreviews[i].transform.FindChild("AxisDefends/small_preview/buttonDetails" + i).GetComponent<UISprite>().spriteName = "IF_CPM_Button_UP";
                    _combatPreviews[i].transform.FindChild("AxisDefends/small_preview/buttonDetails" + i).GetComponent<UIButton>().hoverSprite = "IF_CPM_Button_UP";
                    _combatPreviews[i].transform.FindChild("AxisDefends/small_preview/buttonDetails" + i).GetComponent<UIButton>().mNormalSprite = "IF_CPM_Button_UP";
                    _combatPreviews[i].transform.FindChild("AxisDefends/small_preview/buttonDetails" + i).GetComponent<UIButton>().pressedSprite = "IF_CPM_Button_DOWN";
                }
                else
                {
                    _combatPreviews[i].transform.FindChild("AxisDefends/small_preview/buttonDetails" + i).GetComponent<UISprite>().spriteName = "IF_CPM_RedButton_UP";
                    _combatPreviews[i].transform.FindChild("AxisDefends/small_preview/buttonDetails" + i).GetComponent<UIButton>().hoverSprite = "IF_CPM_RedButton_UP";
                    _combatPreviews[i].transform.FindChild("AxisDefends/small_preview/buttonDetails" + i).GetComponent<UIButton>().mNormalSprite = "IF_CPM_RedButton_UP";
                    _combatPreviews[i].transform.FindChild("AxisDefends/small_preview/buttonDetails" + i).GetComponent<UIButton>().pressedSprite = "IF_CPM_RedButton_DOWN";
                }
                // Both panels are filled here; ShowDetails refills the big one when it is opened.
                _combatPreviews[i].transform.FindChild("AxisDefends/small_preview").GetComponent<CombatPreviewPanelSmall>().SetTile(_tilesWithCombat[i]);
                _combatPreviews[i].transform.FindChild("AxisDefends/big_preview").GetComponent<CombatPreviewPanelBig>().SetTile(_tilesWithCombat[i]);
            }
		}
	}

    //For when its a replay
    public void ReplayCombatClicked(Tile tile)
    {
        // Finds the tile's slot; a tile that is not currently shown is ignored.
        int index = _tilesWithCombat.IndexOf(tile);
        if (index < 0 || index >= _tilesWithCombat.Count)
        {
            return;
        }
        StartCoroutine(CombatButtonClicked(index));
    }

    /// <summary>
    /// Shows the button's pressed sprite for 0.25 s, restores it, then hides the slot and resolves
    /// it just like a solve-stage button press.
    /// </summary>
    IEnumerator CombatButtonClicked(int index)
    {
        string normalSprite = _combatButtons[index].normalSprite;
        _combatButtons[index].normalSprite = _combatButtons[index].pressedSprite;
        yield return new WaitForSeconds(0.25f);
        _combatButtons[index].normalSprite = normalSprite;
        _combatPreviews[index].gameObject.SetActive(false);
        _combatTails[index].gameObject.SetActive(false);
        SolveCombat(index);
    }

	public void ButtonPressed(string buttonName)
	{
        // Reads the single character after "buttonDetails" (13 characters), so "buttonDetails2"
        // gives slot 2; only slots 0 to 9 can be addressed this way.
        int index = int.Parse(buttonName[13].ToString());
        if (_previewStage)
        {
            ShowDetails(index);
        }
        else
        {
            _combatPreviews[index].gameObject.SetActive(false);
            _combatTails[index].gameObject.SetActive(false);
            SolveCombat(index);
        }
	}

    /// <summary>
    /// Slot whose big details view is open, or -1 for none.
    /// </summary>
    int shownDetailsIndex = -1;
    void ShowDetails(int index)
    {
        // Only one details view is open at a time, so the previous one is closed first.
        if (shownDetailsIndex != -1)
        {
            HideDetailsAt(shownDetailsIndex);
        }
        shownDetailsIndex = index;
        for (int i = 0; i < _combatPreviews.Length; i++)
        {
            if (i == index)
            {
                _combatPreviews[i].transform.FindChild("AxisDefends/small_preview").gameObject.SetActive(false);
                _combatPreviews[i].transform.FindChild("AxisDefends/big_preview").gameObject.SetActive(true);
                //here we can put the data
                _combatPreviews[i].transform.FindChild("AxisDefends/big_preview").GetComponent<CombatPreviewPanelBig>().SetTile(_tilesWithCombat[i]);
                _combatPreviews[i].alpha = 0f;
                TweenAlpha.Begin(_combatPreviews[i].gameObject, 0.2f, 1f);
                TweenTextAlpha.Begin(_combatPreviews[i].gameObject, 0.2f, 1f, 0f);
            }
            // Opening slot 0's details also slides preview 2 to _combatPrev2Pos; HideDetailsAt
            // moves it back when slot 0 closes.
            if (index == 0 && i == 2)
            {
                TweenPosition tp = NGUITools.AddMissingComponent<TweenPosition>(_combatPreviews[i].gameObject);
                tp.duration = 0.4f;
                tp.from = _combatPreviews[i].transform.localPosition;
                tp.to = _combatPrev2Pos.localPosition;
                tp.method = UITweener.Method.EaseOut;
                tp.ResetToBeginning();
                tp.PlayForward();
            }
        }
    }

    /// <summary>
    /// The chosen slot stays where it is and its tile is passed to the callback; every other shown
    /// slot slides to its _combatPos entry, which must exist for each shown index.
    /// </summary>
    void SolveCombat(int index)
    {
        for (int i = 0; i < _tilesWithCombat.Count; i++)
        {
            if (i == index)
            {
                //leave the current preview and show the combat on it
                solveCombatForTile(_tilesWithCombat[i]);
            }
            else
            {
                TweenPosition tp = NGUITools.AddMissingComponent<TweenPosition>(_combatPreviews[i].gameObject);
                tp.duration = 0.4f;
                tp.from = _combatPreviews[i].transform.localPosition;
                tp.to = _combatPos[i].localPosition;
                tp.method = UITweener.Method.EaseOut;
                tp.ResetToBeginning();
                tp.PlayForward();
            }
        }
    }

    [Inspect][SerializeField]
    Transform _combatPrev2Pos;
    [Inspect][SerializeField]
    Transform[] _combatPos;
    public void HideDetails(string buttonName)
    {
        // Uses the same slot-digit naming as ButtonPressed.
        int index = int.Parse(buttonName[13].ToString());
        HideDetailsAt(index);
    }

    void HideDetailsAt(int index)
    {
        shownDetailsIndex = -1;
        HideLegend();
        // Reactivates every other shown slot and swaps the closed slot back from the big panel to
        // the small panel, refreshed from its tile and faded in.
        for (int i = 0; i < _tilesWithCombat.Count; i++)
        {
            if (i != index)
            {
                _combatPreviews[i].gameObject.SetActive(true);
            }
            else
            {
                _combatPreviews[i].transform.FindChild("AxisDefends/small_preview").gameObject.SetActive(true);
                //here we can put the data
                _combatPreviews[i].transform.FindChild("AxisDefends/small_preview").GetComponent<CombatPreviewPanelSmall>().SetTile(_tilesWithCombat[i]);
                _combatPreviews[i].alpha = 0f;
                TweenAlpha.Begin(_combatPreviews[i].gameObject, 0.2f, 1f);
                TweenTextAlpha.Begin(_combatPreviews[i].gameObject, 0.2f, 1f, 0f);
                _combatPreviews[i].transform.FindChild("AxisDefends/big_preview").gameObject.SetActive(false);
            }
            if (index == 0 && i == 2)
            {
                TweenPosition tp = NGUITools.AddMissingComponent<TweenPosition>(_combatPreviews[i].gameObject);
                tp.duration = 0.4f;
                tp.from = _combatPrev2Pos.localPosition;
                tp.to = _positions[i];
                tp.method = UITweener.Method.EaseOut;
                tp.ResetToBeginning();
                tp.PlayForward();
            }
        }
    }

    /// <summary>
    /// Toggles rather than only showing: a fully transparent legend fades in over 0.2 s, and any
    /// other alpha fades out.
    /// </summary>
    public void ShowLegend()
    {
        if (_legend.GetComponent<UIWidget>().alpha == 0f)
        {
            TweenAlpha.Begin(_legend, 0.2f, 1f);
            TweenTextAlpha.Begin(_legend, 0.2f, 1f, -1f);
        }
        else
        {
            TweenAlpha.Begin(_legend, 0.2f, 0f);
            TweenTextAlpha.Begin(_legend, 0.2f, 0f, -1f);
        }
    }

    void HideLegend()
    {
        // Only a fully opaque legend is faded out; one at alpha 0 or in the middle of a fade is
        // left as it is.
        if (_legend.GetComponent<UIWidget>().alpha == 1f)
        {
            ShowLegend();
        }
    }
}
