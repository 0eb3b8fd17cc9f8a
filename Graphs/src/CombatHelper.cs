/*
 * Resolves a battle on one tile. The constructor splits the units into an attacker and a defender
 * CombatTeam, then adjusts each side's hit chances. SolveCombat rolls the shots, decides whether
 * the defenders retreat and spreads hits over both sides. The same team data also feeds previews:
 * the chance distribution and average of hits a side takes, and result codes for a given hit
 * count. Retreat rules come from a RetreatTable asset plus one hard-coded case, and TileToRetreat
 * picks the destination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatHelper
{
	Tile tile;
	CombatTeam attackers;
	CombatTeam defenders;
	AxisArtillery axisArtilleryInfo;
	RetreatTable retreatInfo;

	/// <summary>
	/// Order matters: the teams must be filled before modifiers run, since AddHitChance only
	/// changes units already added, and attacker modifiers read the defenders' supply, isolation,
	/// armour and elite status.
	/// </summary>
	public CombatHelper(Tile tile, Unit[] otherUnits = null, Unit[] excludedUnits = null)
	{
		axisArtilleryInfo = Resources.Load("Combat/Axis Artillery Tiles") as AxisArtillery;
		retreatInfo = Resources.Load("Combat/Retreat Table") as RetreatTable;
		this.tile = tile;
		GetUnitsForCombat(otherUnits, excludedUnits);
		AddAttackerModifiers();
		AddDefenderModifiers();
	}

	public Tile CombatTile
	{
		get { return tile; }
	}

	public Tile GetRetreatTile()
	{
		return defenders.Retreat;
	}

	/// <summary>
	/// Sorting before shooting puts the strongest units first, armour first on ties, so hits are
	/// spread starting from them. Retreat is cleared so a value from an earlier call cannot carry
	/// over.
	/// </summary>
	public void SolveCombat()
	{
		attackers.Sort();
		defenders.Sort();
		attackers.Shoot();
		defenders.Shoot();
		attackers.Retreat = null;
		defenders.Retreat = null;
		// Attackers take every defender hit; the tile absorbs nothing for them.
		attackers.AssignHitsTaken(defenders.HitsScored);

		// Hits the defenders will take: the attackers' score minus what the tile absorbs, never
		// below zero.
		int attackerHitsTaken = Math.Max(0, attackers.HitsScored - tile.HitsAbsorbed);
		var retreatTile = TileToRetreat();

		// A defending stack of strength 2 hit once retreats, with no table roll, if any of its
		// units once had strength 3 or more. retreatTile may be null, which leaves Retreat null.
		if (defenders.TeamStrength() == 2 && attackerHitsTaken == 1 && defenders.HadUnitAboveStrength(3))
		{
			defenders.Retreat = retreatTile;
		}
		else if (retreatInfo.HasRetreat(defenders.TeamStrength(), attackerHitsTaken, tile.IsObjective))
		{
			defenders.Retreat = retreatTile;
		}

		// A retreat costs one hit. Example: attackers score 3 and the tile absorbs 1, giving 2; a
		// retreat cuts this to 1.
		if (defenders.Retreat != null)
		{
			attackerHitsTaken--;
		}

		defenders.AssignHitsTaken(attackerHitsTaken);
		
		// The retreat is cancelled when the defenders' own hits reach the attackers' strength,
		// which leaves out isolated attacking units.
		if (attackers.TeamStrength() <= defenders.HitsScored && defenders.Retreat != null)
		{
			defenders.Retreat = null;
		}
	}

	/// <summary>
	/// Scripted tutorial combat with no dice: the given counts are split among unit shots, and the
	/// defenders always retreat to retreatTile. Only the defenders' incoming hits are reduced by
	/// the tile; a result of zero or less assigns nothing.
	/// </summary>
	public void SolveTutorialCombat(int axisDamageDealt, int alliesDamageDealt, Tile retreatTile)
	{
		attackers.Sort();
		defenders.Sort();
		attackers.Retreat = null;

		defenders.Retreat = retreatTile;

		if (attackers.Team == Team.Allied)
		{
			attackers.TutorialShoot(axisDamageDealt);
			attackers.AssignHitsTaken(alliesDamageDealt);
			defenders.TutorialShoot(alliesDamageDealt);
			defenders.AssignHitsTaken(axisDamageDealt - tile.HitsAbsorbed);
		}
		else
		{
			attackers.TutorialShoot(alliesDamageDealt);
			attackers.AssignHitsTaken(axisDamageDealt);
			defenders.TutorialShoot(axisDamageDealt);
			defenders.AssignHitsTaken(alliesDamageDealt - tile.HitsAbsorbed);
		}
	}

	/// <summary>
	/// Any team that is not the attackers' gets the defenders.
	/// </summary>
	public CombatTeam GetTeam(Team team)
	{
		return attackers.Team == team ? attackers : defenders;
	}

	/// <summary>
	/// Returns the distribution of hits the given team takes from the other team's shots, indexed
	/// from 0, after the defender's tile absorbs hits when this team is the defender. Each shot is an
	/// independent trial with its own chance.
	/// </summary>
	public double[] HitsTakenProb(Team team)
	{
		Team foeTeam = team == Team.Allied ? Team.Axis : Team.Allied;
		double[] bullets = GetTeam(foeTeam).GetBullets().ToArray();

		int absorbedHits = team == Players.Instance.Defender ? tile.HitsAbsorbed : 0;
		// When the tile can absorb every shot, taking zero hits is certain.
		if (absorbedHits >= bullets.Length)
		{
			return new double[] {1};
		}

		// probtable[i, j] is the chance that the first i shots score exactly j hits, built up one
		// shot at a time.
		double[,] probtable = new double[bullets.Length + 1, bullets.Length + 1];

		probtable[0, 0] = 1;
		for (int i = 1; i <= bullets.Length; i++)
		{
			// j = 0
			probtable[i, 0] = probtable[i - 1, 0] * (1 - bullets[i - 1]);
			for (int j = 1; j <= i; j++)
			{
				probtable[i, j] = probtable[i - 1, j - 1] * bullets[i - 1] + probtable[i - 1, j] * (1 - bullets[i - 1]);
			} 
		}

		// Absorbed hits shift the result down: prob[0] is the chance of scoring at most
		// absorbedHits raw hits.
		double[] prob = new double[bullets.Length - absorbedHits + 1];

		// Worked example: chances 0.3 and 0.4 give raw odds 0.42, 0.46 and 0.12 for 0, 1 and 2
		// hits; with one absorbed hit the result is 0.88, 0.12.
		for (int i = 0; i <= bullets.Length - absorbedHits; i++)
		{
			prob[i] = probtable[bullets.Length, i + absorbedHits];
		}
		for (int i = 0; i < absorbedHits; i++)
		{
			prob[0] += probtable[bullets.Length, i];
		}

		return prob;
	}

	/// <summary>
	/// Expected hits the given team takes equal the sum of the other team's per-shot chances, by
	/// linearity of expectation.
	/// </summary>
	public double AverageHitsTaken(Team team)
	{
		Team foeTeam = team == Team.Allied ? Team.Axis : Team.Allied;
		double result = 0;
		var bullets = GetTeam(foeTeam).GetBullets();
		foreach (var bullet in bullets)					
		{
			result += bullet;
		}

		return result;
	}

	/// <summary>
	/// Result code for a given hit count: 0 when this is the defending team, it would retreat and a
	/// retreat tile exists; -1 when its strength still exceeds the hits; otherwise 1. HasRetreat
	/// rolls dice, so repeated calls with the same input can differ.
	/// </summary>
	public int GetCombatResult(Team team, int hitsTaken)
	{
		CombatTeam t = GetTeam(team);
		
		if (team == Players.Instance.Defender)
		{
			if (t.TeamStrength() == 2 && hitsTaken == 1 && t.HadUnitAboveStrength(3) && TileToRetreat() != null)
			{
				return 0;
			}

			else if (retreatInfo.HasRetreat(t.TeamStrength(), hitsTaken, tile.IsObjective) && TileToRetreat() != null)
			{
				return 0;
			}
		}

		if (t.TeamStrength() > hitsTaken)
		{
			return -1;
		}

		return 1;
	}

	/// <summary>
	/// Same codes as GetCombatResult(team, hitsTaken), but it checks HasPreviewRetreat, which has
	/// no random roll.
	/// </summary>
	public int GetPreviewResult(Team team, int hitsTaken)
	{
		CombatTeam t = GetTeam(team);

		if (team == Players.Instance.Defender)
		{
			if (t.TeamStrength() == 2 && hitsTaken == 1 && t.HadUnitAboveStrength(3) && TileToRetreat() != null)
			{
				return 0;
			}

			else if (retreatInfo.HasPreviewRetreat(t.TeamStrength(), hitsTaken, tile.IsObjective) && TileToRetreat() != null)
			{
				return 0;
			}
		}

		if (t.TeamStrength() > hitsTaken)
		{
			return -1;
		}

		return 1;
	}


	/// <summary>
	/// Reads the outcome after combat: -1 when this team's hits taken reach its strength, 1 when
	/// the foe's do, otherwise 0. When both hold, the first check wins.
	/// </summary>
	public int GetCombatResult(Team team)
	{
		CombatTeam t = GetTeam(team);
		Team foeTeam = team == Team.Allied ? Team.Axis : Team.Allied;
		CombatTeam fT = GetTeam(foeTeam);

		if (t.HitsTaken() >= t.TeamStrength())
		{
			return -1;
		}

		if (fT.HitsTaken() >= fT.TeamStrength())
		{
			return 1;
		}

		return 0;
	}

	public List<CombatUnit> GetCombatUnits()
	{
		// GetCombatUnits returns a new list, so adding the defenders does not change the attacking
		// team.
		var result = attackers.GetCombatUnits();
		result.AddRange(defenders.GetCombatUnits());
		return result;
	}

	public List<string> GetTileModifiers()
	{
		List<string> modifiers = new List<string>();
		// Only these four defender modifiers are reported, in this order.
		string[] modifierNames = new[] {"city", "town", "woods", "forest"};

		foreach (var name in modifierNames)
		{
			if (GetTeam(Players.Instance.Defender).HasModifier(name))
			{
				modifiers.Add(name);
			}
		}
		
		return modifiers;
	}

	#region private methods

	/// <summary>
	/// A unit on the attacking team joins only if it has not finished activation; such finished
	/// attacker units join neither team. Excluded units are skipped in both passes.
	/// </summary>
	private void GetUnitsForCombat(Unit[] otherUnits, Unit[] excludedUnits)
	{
		attackers = new CombatTeam();
		attackers.Team = Players.Instance.Attacker;
		defenders = new CombatTeam();
		defenders.Team = Players.Instance.Defender;
		
		var tileUnits = tile.AllUnits();
		foreach (var unit in tileUnits)
		{
			if (excludedUnits != null && excludedUnits.Contains(unit))
			{
				continue;
			}
			else if (IsAttacker(unit) && !unit.HasFinishedActivation)
			{
				attackers.AddUnit(unit);
			}
			else if (!IsAttacker(unit))
			{
				defenders.AddUnit(unit);
			}
		}

		if (otherUnits != null && otherUnits.Length > 0)
		{
			// Units on the tile were already handled above, so they are filtered out to avoid
			// adding them twice.
			var otherCombatUnits = otherUnits.Where<Unit>(unit => { return !tile.AllUnits().Contains(unit); });
			
			foreach (var unit in otherCombatUnits)
			{
				if (excludedUnits != null && excludedUnits.Contains(unit))
				{
					continue;
				}
				else if (IsAttacker(unit) && !unit.HasFinishedActivation)
				{
					attackers.AddUnit(unit);
				}
				else if (!IsAttacker(unit))
				{
					defenders.AddUnit(unit);
				}
			}
			
		}
	}

	private bool IsAttacker(Unit unit)
	{
		return unit.Team == Players.Instance.Attacker;
	}

	/// <summary>
	/// Each modifier name is paired with a change to every attacking unit's hit chance, except
	/// eliteArmour, which raises only elite armour units. Example: an Allied attack on clear
	/// terrain in clear weather outside the tutorial adds 2.
	/// </summary>
	private void AddAttackerModifiers()
	{
		if (PlayerPrefs.GetString("GameMode") == "Tutorial")
		{
			attackers.AddModifier("surprise");
			attackers.AddHitChance(1);
		}
		else if (Timeline.Instance.CurrentDay == 16 && attackers.Team == Team.Allied)
		{
			attackers.AddModifier("surprise");
			attackers.AddHitChance(1);
		}
		if (axisArtilleryInfo.HasTile(tile.name) && Players.Instance.Attacker == Team.Allied)
		{
			attackers.AddModifier("artillary");
			attackers.AddHitChance(1);
		}

		if (PlayerPrefs.GetString("GameMode") != "Tutorial")
		{
			if (Timeline.Instance.HasClearWeather() && attackers.Team == Team.Allied)
			{
				attackers.AddModifier("clearweather");
				attackers.AddHitChance(1);
			}
		}

		// Isolation (+2) and lack of supply (+1) never both apply; isolation is checked first.
		if (defenders.TeamIsIsolated())
		{
			attackers.AddModifier("isolated");
			attackers.AddHitChance(2);
		}
		else if (defenders.TeamOutOfSupplies())
		{
			attackers.AddModifier("supply");
			attackers.AddHitChance(1);
		}

		if (tile.ClearTerrain())
		{
			attackers.AddModifier("clearterrain");
			attackers.AddHitChance(1);
		}

		if (defenders.TeamHasArmor())
		{
			attackers.AddModifier(attackers.Team == Team.Allied ? "armour_allies" : "armour_axis");
			attackers.AddHitChance(-1);
		}

		if (defenders.IsHalfInfantryElite())
		{
			attackers.AddModifier("eliteInfantry");
			attackers.AddHitChance(-1);
		}

		if (attackers.AddEliteHitChance(UnitType.Armour, 1))
		{
			attackers.AddModifier("eliteArmour");
		}
	}

	/// <summary>
	/// City, town, forest and woods add no hit chance here; they are only recorded as names, which
	/// GetTileModifiers reports.
	/// </summary>
	private void AddDefenderModifiers()
	{
		if (attackers.TeamHasArmor())
		{
			defenders.AddModifier(defenders.Team == Team.Allied ? "armour_allies" : "armour_axis");
			defenders.AddHitChance(-1);
		}

		if (tile.ClearTerrain())
		{
			defenders.AddModifier("clearterrain");
			defenders.AddHitChance(1);
		}

		// The river bonus applies only when the count of units that entered by river equals the
		// attacker count.
		if (tile.UnitsEnteredRiver == attackers.GetCombatUnits().Count)
		{
			defenders.AddModifier(defenders.Team == Team.Allied ? "river_axis" : "river_allies");
			defenders.AddHitChance(1);
		}

		// City or town counts only when the defender owns the tile; forest takes precedence over
		// woods.
		if (tile.HasCombatProperty(Tile.TileProperty.City) && tile.Team == Players.Instance.Defender)
		{
			defenders.AddModifier("city");
		}
		else if (tile.HasCombatProperty(Tile.TileProperty.Town) && tile.Team == Players.Instance.Defender)
		{
			defenders.AddModifier("town");
		}

		if (tile.HasCombatProperty(Tile.TileProperty.Forest))
		{
			defenders.AddModifier("forest");
		}
		else if (tile.HasCombatProperty(Tile.TileProperty.Woods))
		{
			defenders.AddModifier("woods");
		}
	}

	/// <summary>
	/// Picks the retreat destination, or returns null when no neighbour qualifies.
	/// </summary>
	private Tile TileToRetreat()
	{
		var candidates = tile.GetNeighbours().Where(obj => { return obj.Tile.Team == defenders.Team && !obj.Tile.IsContested(); }).ToList();
		
		// Stack limit: a neighbour is dropped if its defending units plus every defending combat
		// unit exceed 3. For example, 2 there plus 2 retreating makes 4.
		candidates.RemoveAll((obj) => { return obj.Tile.Units(defenders.Team).Count + defenders.GetCombatUnits().Count > 3; });
		
		if (candidates == null || candidates.Count == 0)
		{
			return null;
		}
		// Tiles across a river edge are used only when no other candidate remains.
		var validRetreats = candidates.Where<TileNeighbour>(obj => { return obj.edgeType != EdgeType.River; }).ToList();
		
		if (validRetreats != null && validRetreats.Count > 0)
		{
			candidates = validRetreats;
		}

		// Nearest to the friendly map edge comes first; on equal distance, the larger Properties
		// value wins.
		candidates.Sort((a1, a2) =>
		{
			float dist1 = GameMap.Instance.DistanceToFriendlyEdge(a1.Tile);
			float dist2 = GameMap.Instance.DistanceToFriendlyEdge(a2.Tile);

			if (dist1 < dist2) return -1;
			else if (dist1 > dist2) return 1;
			else return a1.Tile.Properties > a2.Tile.Properties ? -1 : a1.Tile.Properties < a2.Tile.Properties ? 1 : 0;
		});

		return candidates[0].Tile;
	}

	#endregion
}
