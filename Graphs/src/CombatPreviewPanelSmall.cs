/*
 * Fills the small combat preview for one tile: attacker-based panel skin, tail target, each team's
 * total strength from a CombatHelper, and a fixed set of modifier icons per team. Unlike the big
 * panel, each icon sits in a child named after its modifier rather than in packed slots.
 */
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector]
public class CombatPreviewPanelSmall : MonoBehaviour 
{
	Tile _tile;

	[Inspect][SerializeField]
	CombatTail _tail;

	[Inspect][SerializeField]
	TMPro.TextMeshPro _axisStrength;
	[Inspect][SerializeField]
	TMPro.TextMeshPro _alliedStrength;

    string[] allModifiers = {"airpower", "forest", "woods", "town", "city", "forest", "artillary", "surprise"};
	
	public void SetTile(Tile tile)
	{
		_tile = tile;
		GetComponent<UISprite>().spriteName = "IF_panel_MiniCP_" + Players.Instance.Attacker.ToString();
		_tail.target = _tile;

		CombatHelper ch = new CombatHelper(_tile, null, null);
		
		_axisStrength.text = ch.GetTeam(Team.Axis).TeamStrength(false).ToString();
		_alliedStrength.text = ch.GetTeam(Team.Allied).TeamStrength(false).ToString();

        ShowModifiers(Team.Allied, ch);
        ShowModifiers(Team.Axis, ch);
	}

    /// <summary>
    /// Each named icon is shown lit (_UP) when the team has the modifier and dimmed (_DOWN) when it
    /// does not, except terrain icons, which are hidden when absent. Keys without a matching child
    /// are skipped.
    /// </summary>
    void ShowModifiers(Team team, CombatHelper combatHelper)
    {
        Transform modifiersTransform = transform.FindChild(team + "Bonuses");
        CombatTeam ct = combatHelper.GetTeam(team);
        foreach (string modifier in allModifiers)
        {
            Transform t = modifiersTransform.FindChild(modifier);
            if (t == null)
            {
                continue;
            }
            t.GetComponent<UISprite>().enabled = true;
            if (ct.HasModifier(modifier))
            {
                t.GetComponent<UISprite>().spriteName = "bonus_" + modifier + "_UP";
            }
            else if (!ct.HasModifier(modifier))
            {
                if (modifier == "woods" || modifier == "town" || modifier == "city" || modifier == "forest")
                {
                    t.GetComponent<UISprite>().enabled = false;
                }
                else
                {
                    t.GetComponent<UISprite>().spriteName = "bonus_" + modifier + "_DOWN";
                }
            }
        }
    }
}
