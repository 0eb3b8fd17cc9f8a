/*
 * Fills the big combat preview for one tile, using a CombatHelper built from that tile to supply
 * per-team infantry and armour strength, modifier flags and hit probabilities. SetTile sets the
 * panel sprite and tail target, writes the strength texts, relabels the attacker and defender
 * legends and lays modifier icons into numbered slots for each team. It then replaces the
 * likely-hits bar, destroying the segments made by the previous call before building new ones, so
 * the panel can be refilled for another tile.
 */
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;

[AdvancedInspector]
public class CombatPreviewPanelBig : MonoBehaviour 
{
	Tile _tile;

	[Inspect][SerializeField]
	CombatTail _tail;

	[Inspect][SerializeField]
    GameObject _bonusesLegend;

	[Inspect][SerializeField]
	TMPro.TextMeshPro _axisInfStrength;
	[Inspect][SerializeField]
	TMPro.TextMeshPro _axisArmorStrength;

	[Inspect][SerializeField]
	TMPro.TextMeshPro _alliedInfStrength;
	[Inspect][SerializeField]
	TMPro.TextMeshPro _alliedArmorStrength;

    /// <summary>
    /// Modifier keys checked, in this order, for the plus, defense and minus icon rows. A key's
    /// sprite is "bonus_" + key + "_UP", and the order decides which slot a present modifier lands
    /// in.
    /// </summary>
    string[] plusModifiers = {"surprise", "artillary", "airpower", "clearweather", "isolated", "supply", "clearterrain", "eliteArmour", "river_allies", "river_axis"};
    string[] defenseModifiers = {"town", "city", "woods", "forest"};
    string[] minusModifiers = {"armour_allies", "armour_axis", "eliteInfantry"};

	public void SetTile(Tile tile)
	{
		_tile = tile;
        // The panel skin is chosen by the current attacker's name.
        GetComponent<UISprite>().spriteName = "IF_panel_CP_" + Players.Instance.Attacker.ToString();
		_tail.target = _tile;

		// A fresh helper is made on each call, so every value below reflects this tile's state at
		// call time.
		CombatHelper ch = new CombatHelper(_tile, null, null);
		
		_axisInfStrength.text = ch.GetTeam(Team.Axis).TeamInfantryStrength(false).ToString();
		_axisArmorStrength.text = ch.GetTeam(Team.Axis).TeamArmorStrength(false).ToString();

		_alliedInfStrength.text = ch.GetTeam(Team.Allied).TeamInfantryStrength(false).ToString();
		_alliedArmorStrength.text = ch.GetTeam(Team.Allied).TeamArmorStrength(false).ToString();

        // The legend button is optional; when present, its three sprites follow the attacker.
        if(_bonusesLegend != null)
        {
            _bonusesLegend.GetComponent<UISprite>().spriteName = "IF_CP_icons_button_" + Players.Instance.Attacker.ToString() + "_UP";
            _bonusesLegend.GetComponent<UIButton>().normalSprite = "IF_CP_icons_button_" + Players.Instance.Attacker.ToString() + "_UP";
            _bonusesLegend.GetComponent<UIButton>().pressedSprite = "IF_CP_icons_button_" + Players.Instance.Attacker.ToString() + "_DOWN";
        }


        // The attacker's and defender's Bonuses groups each get their role's symbol legend, so a
        // team's group swaps legends when roles swap.
        transform.FindChild(Players.Instance.Attacker.ToString() + "Bonuses/legend").GetComponent<UISprite>().spriteName = "IF_CP_Attacker_Symbols";
        transform.FindChild(Players.Instance.Defender.ToString() + "Bonuses/legend").GetComponent<UISprite>().spriteName = "IF_CP_Defender_Symbols";

        // Each call clears and refills only its own row of slots for one team.
        ShowPlusModifiers(Team.Allied, ch);
        ShowPlusModifiers(Team.Axis, ch);
        ShowDefenseModifiers(Team.Allied, ch);
        ShowDefenseModifiers(Team.Axis, ch);
        ShowMinusModifiers(Team.Allied, ch);
        ShowMinusModifiers(Team.Axis, ch);

        // Segments from the previous tile are destroyed before new ones are made; on the first
        // call the list is still null.
        if (_likelyHitsSprites != null)
        {
            foreach (GameObject obj in _likelyHitsSprites)
            {
                Destroy(obj);
            }
            _likelyHitsSprites.Clear();
        }
        ShowLikelyHitsTaken(Team.Allied, ch);
        ShowLikelyHitsTaken(Team.Axis, ch);
	}

    void ShowPlusModifiers(Team team, CombatHelper combatHelper)
    {
        // Child group named after the team followed by "Bonuses"; a panel without it shows no plus
        // icons for that team.
        Transform modifiersTransform = transform.FindChild(team + "Bonuses");
        if (modifiersTransform == null)
        {
            return;
        }
        CombatTeam ct = combatHelper.GetTeam(team);

        // Slots plus0 to plus5 are all hidden first, so icons from a previous tile don't linger.
        for (int i = 0; i < 6; i++)
        {
            Transform t = modifiersTransform.FindChild("plus" + i);
            if (t != null)
            {
                t.GetComponent<UISprite>().enabled = false;
            }
        }

        // Present modifiers are packed into consecutive slots in array order: with supply and
        // airpower present, plus0 gets airpower and plus1 gets supply. count advances only when a
        // slot exists, so surplus modifiers find no child and are not shown.
        int count = 0;
        foreach (string modifier in plusModifiers)
        {
            if (ct.HasModifier(modifier))
            {
                Transform t = modifiersTransform.FindChild("plus" + count);
                if (t != null)
                {
                        t.GetComponent<UISprite>().enabled = true;
                    t.GetComponent<UISprite>().spriteName = "bonus_" + modifier + "_UP";
                        count++;
                }
            }
        }
    }
    /// <summary>
    /// Same packing as the plus row, but over the two slots defense0 and defense1, for the terrain
    /// keys.
    /// </summary>
    void ShowDefenseModifiers(Team team, CombatHelper combatHelper)
    {
        Transform modifiersTransform = transform.FindChild(team + "Bonuses");
        if (modifiersTransform == null)
        {
            return;
        }
        CombatTeam ct = combatHelper.GetTeam(team);

        for (int i = 0; i < 2; i++)
        {
                Transform t = modifiersTransform.FindChild("defense" + i);
            if (t != null)
            {
                t.GetComponent<UISprite>().enabled = false;
            }
        }

        int count = 0;
        foreach (string modifier in defenseModifiers)
        {
            if (ct.HasModifier(modifier))
            {
                Transform t = modifiersTransform.FindChild("defense" + count);
                if (t != null)
                {
                        t.GetComponent<UISprite>().enabled = true;
                    t.GetComponent<UISprite>().spriteName = "bonus_" + modifier + "_UP";
                        count++;
                }
            }
        }
    }
    /// <summary>
    /// Same packing for the penalty keys into minus0 and minus1; a third present penalty has no
    /// slot.
    /// </summary>
    void ShowMinusModifiers(Team team, CombatHelper combatHelper)
    {
        Transform modifiersTransform = transform.FindChild(team + "Bonuses");
        if (modifiersTransform == null)
        {
            return;
        }
        CombatTeam ct = combatHelper.GetTeam(team);

        for (int i = 0; i < 2; i++)
        {
            Transform t = modifiersTransform.FindChild("minus" + i);
            if (t != null)
            {
                t.GetComponent<UISprite>().enabled = false;
            }
        }

        int count = 0;
        foreach (string modifier in minusModifiers)
        {
            if (ct.HasModifier(modifier))
            {
                Transform t = modifiersTransform.FindChild("minus" + count);
                if (t != null)
                {
                        t.GetComponent<UISprite>().enabled = true;
                    t.GetComponent<UISprite>().spriteName = "bonus_" + modifier + "_UP";
                        count++;
                }
            }
        }
    }

    /// <summary>
    /// Segments created by the latest ShowLikelyHitsTaken calls for both teams; the list is created
    /// on first use and emptied by SetTile.
    /// </summary>
    List<GameObject> _likelyHitsSprites;
    void ShowLikelyHitsTaken(Team team, CombatHelper combatHelper)
    {
        // Expects a "Likely Hits " + team child whose Left Limit and Right Limit children mark the
        // ends of the bar.
        Transform parent = transform.FindChild("Likely Hits " + team);

        // Entry i is the weight of outcome i; the weights are divided by their sum so the segments
        // exactly span the bar.
        double[] results = combatHelper.HitsTakenProb(team);
        double totalProb = 0;
        foreach (double r in results)
        {
            totalProb += r;
        }

        Transform leftLimit = parent.FindChild("Left Limit");
        Transform rightLimit = parent.FindChild("Right Limit");
        // Worked example: limits at x -100 and 100 give totalSize 200, and weights 0.5, 0.3, 0.2
        // give widths 100, 60, 40 centred at -50, 30 and 80.
        double totalSize = rightLimit.transform.localPosition.x - leftLimit.transform.localPosition.x;
        double currentPos = leftLimit.transform.localPosition.x;
        // Separate level counters for -1 outcomes and positive outcomes, each starting at 1 and
        // stopping at 7, so successive segments of one kind get rising level sprites.
        int currAutoCombatCount = 1;
        int currAllArmorCount = 1;
        for (int i = 0; i < results.Length; i++)
        {
            double width = totalSize * (results[i] / totalProb);

            UISprite sp = ((GameObject)Instantiate(Resources.Load("Combat/HitsTaken"))).GetComponent<UISprite>();
            sp.transform.parent = parent;
            // The segment's x scale is half its width; the label scale below undoes this.
            sp.transform.localScale = new Vector3((float)width / 2f, 1, 1);
            // Centred on its share of the bar, one unit lower in z than the left limit.
            sp.transform.localPosition = new Vector3((float)currentPos + (float)width / 2f, leftLimit.transform.localPosition.y, leftLimit.transform.localPosition.z - 1f);

            // -1 picks the team's levelled sprite, 0 a retreat segment labelled R, and anything
            // else the red levelled sprite with a white label; for example, results -1, -1, 0, 2
            // for Allied give allied Lvl_1, allied Lvl_2, retreat, red Lvl_1.
            int val = combatHelper.GetPreviewResult(team, i);

            if (val == -1)
            {
                if (team == Team.Allied)
                {
                    sp.spriteName = "IF_CP_hits_allied_Lvl_" + currAllArmorCount;
                }
                else
                {
                    sp.spriteName = "IF_CP_hits_axis_Lvl_" + currAllArmorCount;
                }
                currAllArmorCount = Mathf.Min(7, currAllArmorCount + 1);
                if (currAllArmorCount == 8)
                {
                currAllArmorCount = 7;
            }
            }
            else if (val == 0)
            {
                sp.spriteName = "IF_CP_hits_retreat";
            }
            else
            {
                sp.spriteName = "IF_CP_hits_red_Lvl_" + currAutoCombatCount;
                currAutoCombatCount = Mathf.Min(7, currAutoCombatCount + 1);
                if (currAutoCombatCount == 8)
                {
                    currAutoCombatCount = 7;
                }
                sp.transform.FindChild("Label").GetComponent<TMPro.TextMeshPro>().color = Color.white;
            }

            // Advances past this segment so the next one starts at its right edge.
            currentPos += width;
            TMPro.TextMeshPro tmp = sp.transform.FindChild("Label").GetComponent<TMPro.TextMeshPro>();
            if (val == 0)
            {
                tmp.text = "R";
            }
            else
            {
                tmp.text = i.ToString();
            }
            // Labels show only for raw weights above 0.05. Their x scale of 2/width times the
            // segment's width/2 gives a net scale of 1; for width 40 that is 20 × 0.05 = 1.
            if (results[i] > 0.05)
            {
                tmp.transform.localScale = new Vector3((2f / (float)width), 1, 1);
            }
            else
            {
                tmp.transform.localScale = Vector3.zero;
            }
            if (_likelyHitsSprites == null)
            {
                _likelyHitsSprites = new List<GameObject>();
            }
            _likelyHitsSprites.Add(sp.gameObject);
        }
    }
}
