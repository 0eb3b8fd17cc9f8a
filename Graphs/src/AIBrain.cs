using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Utils;

public class AIBrain {
	// Values to handle special cases (0 - Crossing Meuse, 1 - Adjacent to Meuse).
	private bool specialCaseCrossMeuse = false;
	private bool specialCaseAdjacentToMeuse = false;
	
	private Team _aiTeam;
	private AIAgent _aiAgent; // Agent that holds AI data.

	// AI description values.
	private float offensive;
	private float defensive;
	private float defendSupply;
	private float attackSupply;
	private Dictionary<Tile, float> tileValues;

	// Exclusions
	private HashSet<Tile> activationExclusions;
	private HashSet<Tile> travelExclusions;

	// Best move info.
	private List<AITileInfo> _aiTiles;
	private Dictionary<Tile, AITileInfo> _tileDictionary;
	private Dictionary<AITileInfo, float> _tileImportance;

	// Units that must stay.
	private List<Unit> _restrictions;

	public AIBrain(string aiTeam, string aiAgent) {
		if (aiTeam == "Allied") {
			this._aiTeam = Team.Allied;
		} else {
			this._aiTeam = Team.Axis;
		}

		// Load Agent
		this._aiAgent = Resources.Load("AI/" + aiAgent) as AIAgent;
		if (this._aiAgent == null) {
			Debug.Log("Loading default AI");
			this._aiAgent = Resources.Load("AI/DefaultAI") as AIAgent;
		}
		this.tileValues = new Dictionary<Tile, float>();
		this.activationExclusions = new HashSet<Tile>();
		this.travelExclusions = new HashSet<Tile>();
		this.LoadAgentData("default");

		// Load tile scores.
		this._aiTiles = new List<AITileInfo>();
		this._tileDictionary = new Dictionary<Tile, AITileInfo>();
		this._tileImportance = new Dictionary<AITileInfo, float>();
		foreach (Tile tile in GameMap.Instance.Tiles) {
			// Supply and exit tiles get no AITileInfo, so TileToAITile returns null for them.
			if (!tile.IsSupplyTile && !tile.IsExitTile) {
				var info = new AITileInfo(tile);
				this._aiTiles.Add(info);
				this._tileDictionary.Add(tile, info);
			}
		}
	}
	
	/* Handles special cases such as desperate moves of the Allies or moves coming from the Axis, right at the start of the game. */
	private Tuple<Unit[], Tile, float> SpecialCases(List<Unit> usedUnits = null) {
		var move = new Tuple<Unit[], Tile, float>(null, null, 0);

		// New turn, reset special cases of this turn.
		if (usedUnits == null || usedUnits.Count == 0){
			specialCaseCrossMeuse = false;
			specialCaseAdjacentToMeuse = false;
		}

		// Restrictions are rebuilt on every call, so units held back by an earlier decision can be
		// picked again unless the special cases add them once more.
		if (_restrictions == null)
			_restrictions = new List<Unit>();
		else
			_restrictions.Clear();

		// First move Axis units to be able to track Allied turns. Hard-coded for now.
		if (AITeam == Team.Axis) {
			move = AxisSpecialCases();

			if (move.Item1 != null)
				return move;
		}

		// Up to day 19 both sides use the race-to-the-Meuse logic. After that only the Allies keep
		// it, with every unit tried from strongest to weakest.
		if (Timeline.Instance.CurrentDay <= 19) {
			move = RaceToTheMeuse();
		} else {
			if (AITeam == Team.Allied) {
				var alliedUnits = new List<Unit>(GameMap.Instance.Units(this.AITeam));
				if (alliedUnits == null || alliedUnits.Count <= 0)
					return move;
				// Strongest first; the sort is not stable, so units of equal strength keep no set order.
				alliedUnits.Sort((a, b) => b.TotalStrength.CompareTo(a.TotalStrength));

				string[] selected = new string[alliedUnits.Count];
				for (int i = 0; i < alliedUnits.Count; i++) {
					selected[i] = alliedUnits[i].name;
				}
				
				move = RaceToTheMeuseAllies(selected);
			}
		}

		return move;
	}

	/* Organizes units in north and south to race to the Meuse. */
	private Tuple<Unit[], Tile, float> RaceToTheMeuse() {
		if (AITeam == Team.Allied)
			return RaceToTheMeuseAllies();
		else
			return RaceToTheMeuseAxis();
	}

	private Tuple<Unit[], Tile, float> RaceToTheMeuseAxis() {
		var move = new Tuple<Unit[], Tile, float>(null, null, 0);
		Debug.Log("Decide best move Axis Meuse");

		return move;
	}

	private Tuple<Unit[], Tile, float> AxisSpecialCases() {
		var move = new Tuple<Unit[], Tile, float>();

		var huy = GameMap.Instance.NameToTile("Huy");
		var ouffet = GameMap.Instance.NameToTile("Ouffet");
		var werbomont = GameMap.Instance.NameToTile("Werbomont");
		var stoumont = GameMap.Instance.NameToTile("Stoumont");
		var herve = GameMap.Instance.NameToTile("Herve");
		var verviers = GameMap.Instance.NameToTile("Verviers");
		var huyInfo = TileToAITile(huy);
		var ouffetInfo = TileToAITile(ouffet);
		var werbomontInfo = TileToAITile(werbomont);
		var stoumontInfo = TileToAITile(stoumont);
		var herveInfo = TileToAITile(herve);
		var verviersInfo = TileToAITile(verviers);
		var gm = GameMap.Instance;

		// Check stacks at Huy, Ouffet or Werbomont and move down.
		if (huy.HasUnits(AITeam)) {
			foreach (var unit in GameMap.Instance.Units(AITeam)) {
				if (!CanMoveUnit(unit))
					continue;

				if (unit.Tile == ouffet || unit.Tile == werbomont) {
					_restrictions.Add(unit);
					// As soon as a movable unit is found already at Ouffet or Werbomont, it is
					// held there, the loop stops, and no move is made in this branch.
					return move;
				}

				var reachable = GameMap.Instance.GetReachableTiles(unit, "Move");

				if (werbomont.TeamStrength(AITeam) <= 4 && reachable.Contains(werbomont) && werbomontInfo.CanCombatResist(unit))
					return GetMove(unit, werbomont);

				if (ouffet.TeamStrength(AITeam) <= 4 && reachable.Contains(ouffet) && ouffetInfo.CanCombatResist(unit))
					return GetMove(unit, ouffet);
			}
		} else if (ouffet.HasUnits(AITeam)) {
			foreach (var unit in GameMap.Instance.Units(AITeam)) {
				if (!CanMoveUnit(unit))
					continue;

				if (unit.Tile == werbomont || unit.Tile == stoumont) {
					_restrictions.Add(unit);
					return move;
				}

				var reachable = GameMap.Instance.GetReachableTiles(unit, "Move");

				if (werbomont.TeamStrength(AITeam) <= 4 && reachable.Contains(werbomont) && werbomontInfo.CanCombatResist(unit))
					return GetMove(unit, werbomont);

				if (stoumont.TeamStrength(AITeam) <= 4 && reachable.Contains(stoumont) && stoumontInfo.CanCombatResist(unit))
					return GetMove(unit, stoumont);
			}
		} else if(herve.HasUnits(AITeam)) {
			// The Herve branch only acts when Herve has lost its supply trace, or when neither
			// Werbomont nor Verviers holds AI strength.
			if (!herve.TracesSupplies(AITeam) || (werbomont.TeamStrength(AITeam) == 0 && verviers.TeamStrength(AITeam) == 0)) {
				foreach (var unit in GameMap.Instance.Units(AITeam)) {
					if (!CanMoveUnit(unit))
						continue;

					if (unit.Tile == stoumont || unit.Tile == verviers) {
						_restrictions.Add(unit);
						return move;
					}

					var reachable = GameMap.Instance.GetReachableTiles(unit, "Move");

					if (stoumont.TeamStrength(AITeam) <= 4 && reachable.Contains(stoumont) && stoumontInfo.CanCombatResist(unit)) {
						return GetMove(unit, stoumont);
					}
					if (verviers.TeamStrength(AITeam) <= 4 && reachable.Contains(verviers) && verviersInfo.CanCombatResist(unit) && Timeline.Instance.CurrentDay < 18) {
						return GetMove(unit, verviers);
					}

					// Attack Werbomont without retreat.
					if (werbomont.TeamStrength(AITeam) <= 4 && reachable.Contains(werbomont) && werbomontInfo.CanCombatDestroy(unit) && unit.Tile.Units(AITeam).Count > 1) {
						return GetMove(unit, werbomont);
					}
				}
			}
		}

		var gmCO = GameMap.Instance;
		var fj5 = gmCO.NameToUnit("5 FJ Division");
		var dasburg = gmCO.NameToTile("Dasburg");
		var clervaux = gmCO.NameToTile("Clervaux");
		var lullange = gmCO.NameToTile("Lullange");
		var longvilly = gmCO.NameToTile("Longvilly");

		if (fj5 != null && fj5.Tile == dasburg && CanMoveUnit(fj5) && gmCO.UnitCanReach(fj5, clervaux, "Move"))
			return GetMove(fj5, clervaux);

		if (fj5 != null && fj5.Tile == clervaux && CanMoveUnit(fj5) && gmCO.UnitCanReach(fj5, lullange, "Move"))
			return GetMove(fj5, lullange);

		var vg26 = GameMap.Instance.NameToUnit("26 VG Division");
		if (vg26 != null && vg26.Tile == clervaux && CanMoveUnit(vg26) && gmCO.UnitCanReach(vg26, longvilly, "Move"))
			return GetMove(vg26, longvilly);

		var sp1 = GameMap.Instance.NameToUnit("1 SS Panzer Division");
		var stadtkyll = GameMap.Instance.NameToTile("Stadtkyll");
		var malmedy = GameMap.Instance.NameToTile("Malmedy");
		var spa = GameMap.Instance.NameToTile("Spa");
		if (sp1 != null && sp1.Tile == stadtkyll && CanMoveUnit(sp1) && gmCO.UnitCanReach(sp1, malmedy, "Move"))
			return GetMove(sp1, malmedy);
		if (sp1 != null && sp1.Tile == malmedy && CanMoveUnit(sp1)) {
			// 80% chance to move to Spa.
			var possiblePaths = new string[] { "Verviers", "Werbomont", "Trois Ponts", "Eupen" };
			// Range(0, 5) gives 0 to 4, so a result below 4 has an 80% chance. If that fails, or
			// Spa is out of reach, the first reachable tile in the list is used.
			if (UnityEngine.Random.Range(0, 5) < 4 && gm.UnitCanReach(sp1, spa, "Move")) {
				return GetMove(sp1, spa);
			} else {
				foreach (var possiblePath in possiblePaths) {
					var path = GameMap.Instance.NameToTile(possiblePath);

					if (gm.UnitCanReach(sp1, path, "Move"))
						return GetMove(sp1, path);
				}
			}
		}

		if (sp1 != null && (sp1.Tile == spa || sp1.Tile == werbomont)) {
			var pz = gmCO.NameToUnit("116 Panzer Division");
			if (pz != null && CanMoveUnit(pz) && pz.Tile != spa && pz.Tile != sp1.Tile && gmCO.UnitCanReach(pz, sp1.Tile, "Move")) {
				return GetMove(pz, sp1.Tile);
			}

			var manhay = gmCO.NameToTile("Manhay");
			if (sp1.Tile == werbomont && pz != null && CanMoveUnit(pz) && gmCO.UnitCanReach(pz, manhay, "Move")) {
				return GetMove(pz, manhay);
			}
		}

		if (sp1 != null && sp1.Tile == spa) {
			foreach (var unit in malmedy.Units(AITeam)) {
				_restrictions.Add(unit);
			}
		}

		// Restore 3 FJ to Losheim and 12 VG to Malmedy.
		if (sp1 != null && sp1.Tile == malmedy) {
			var fj3 = gmCO.NameToUnit("3 FJ Division");
			var vg12 = gmCO.NameToUnit("12 VG Division");
			var losheim = gmCO.NameToTile("Losheim");

			if (fj3 != null && fj3.Tile == losheim && CanMoveUnit(fj3) && gmCO.UnitCanReach(fj3, malmedy, "Move"))
				return GetMove(fj3, malmedy);

			if (vg12 != null && vg12.Tile == losheim && CanMoveUnit(vg12) && gmCO.UnitCanReach(vg12, malmedy, "Move"))
				return GetMove(vg12, malmedy);			
		}
		
		// Get cross Meuse and others.
		var moveExit = new Pair<Unit, float>();
		var moveCrossMeuse = new Pair<Unit, float>();
		var moveAdjacentToMeuse = new Pair<Unit, float>();
		var moveBastogne = new Pair<Unit, float>();

		var bastogne = gmCO.NameToTile("Bastogne");
		var units = bastogne.Units(AITeam);
		// An enemy threat of 0.7 or more at Bastogne holds up to two of the AI units there.
		if (TileToAITile(bastogne).EnemyThreat() >= 0.7f) {
			for (int i = 0; i < 2 && i < units.Count; i++) {
				_restrictions.Add(units[i]);
			}
		}

		var activatedTile = GameMap.Instance.ActivatedTile;

		// Cycle through units to find units that are eligible to reach cross Meuse and Adjacent to Meuse.
		foreach (var unit in GameMap.Instance.Units(AITeam)) {
			if (!CanMoveUnit(unit))
				continue;

			var reachable = GameMap.Instance.GetReachableTiles(unit, "Move");
			// Taking out the unit's own tile means "reachable" only lists real moves.
			reachable.RemoveAll(obj => unit.Tile == obj);

			var getExit = reachable.FirstOrDefault(obj => obj.IsExitTile);
			if (getExit != null) {
				// Exit moves come first: the strongest unit that can reach any exit tile is chosen
				// ahead of every Meuse move.
				if (moveExit.second < unit.TotalStrength) {
					moveExit.second = unit.TotalStrength;
					moveExit.first = unit;
				}
			}

			if (!unit.name.StartsWith("1 SS Panzer Division") && reachable.Contains(bastogne) && TileToAITile(bastogne).CanCombatResist(unit)) {
				// Candidates are ranked by their own strength plus half of what is usable on their
				// tile. The division is by the int 2, so if UsableStrength is an int the result is
				// truncated, e.g. 4 + 5/2 = 6.
				if (moveBastogne.second < (unit.TotalStrength + (unit.Tile.UsableStrength(this.AITeam)/2))) {
					moveBastogne.second = unit.TotalStrength + (unit.Tile.UsableStrength(this.AITeam)/2);
					moveBastogne.first = unit;
				}
			}

			var getCM = reachable.FirstOrDefault(obj => obj.CrossMeuse);
			if (getCM != null && TileToAITile(getCM).CanCombatResist(unit)) {
				if (moveCrossMeuse.second < (unit.TotalStrength + (unit.Tile.UsableStrength(this.AITeam)/2))) {
					moveCrossMeuse.second = unit.TotalStrength + (unit.Tile.UsableStrength(this.AITeam)/2);
					moveCrossMeuse.first = unit;
				}
			}

			var getAM = reachable.FirstOrDefault(obj => obj.AdjacentToMeuse);
			if (getAM != null && TileToAITile(getAM).CanCombatResist(unit)) {
				if (moveAdjacentToMeuse.second < (unit.TotalStrength + (unit.Tile.UsableStrength(this.AITeam)/2))) {
					moveAdjacentToMeuse.second = unit.TotalStrength + (unit.Tile.UsableStrength(this.AITeam)/2);
					moveAdjacentToMeuse.first = unit;
				}
			}
		}

		if (moveExit.first != null) {
			var reachable = GameMap.Instance.GetReachableTiles(moveExit.first, "Move");
			var exit = reachable.FirstOrDefault(obj => obj.IsExitTile);

			if (CanMoveUnit(moveExit.first))
				return GetMove(moveExit.first, exit);
		} else if (!specialCaseCrossMeuse && moveCrossMeuse.first != null) {
			var reachable = GameMap.Instance.GetReachableTiles(moveCrossMeuse.first, "Move");
			var cm = reachable.FirstOrDefault(obj => obj.CrossMeuse);

			// The flag is set even when the unit then cannot move, so only one Meuse-crossing try
			// is made per turn.
			specialCaseCrossMeuse = true;
			if (CanMoveUnit(moveCrossMeuse.first))
				return GetMove(moveCrossMeuse.first, cm);
		} else if (!specialCaseAdjacentToMeuse && moveAdjacentToMeuse.first != null) {
			var reachable = GameMap.Instance.GetReachableTiles(moveAdjacentToMeuse.first, "Move");
			var am = reachable.FirstOrDefault(obj => obj.AdjacentToMeuse);

			specialCaseAdjacentToMeuse = true;
			if (CanMoveUnit(moveAdjacentToMeuse.first))
				return GetMove(moveAdjacentToMeuse.first, am);
		} else if (bastogne.Units(AITeam).Count < 2 || bastogne.TeamStrength(AITeam) < 5 || bastogne.Team != AITeam) {
			if (moveBastogne.first != null && CanMoveUnit(moveBastogne.first))
				return GetMove(moveBastogne.first, bastogne);
		}

		return move;
	}

	/* Organizes units in north and south to race to the Meuse. */
	private Tuple<Unit[], Tile, float> RaceToTheMeuseAllies(string[] givenUnits = null) {
		var move = new Tuple<Unit[], Tile, float>(null, null, 0);
		var gm = GameMap.Instance;

		// Get preferred order of units that are least valuable.
		string[] orderArray = {
			"7 Armored Division", "1 Infantry Division", "9 Infantry Division", "30 Infantry Division", "2 Infantry Division",
			"99 Infantry Division", "A9 Armored Division", "B9 Armored Division", "R9 Armored Division"
		};
		// A given order replaces the default list of least valuable units.
		if (givenUnits != null)
			orderArray = givenUnits;

		var order = new List<Unit>();
		foreach (string s in orderArray) {
			var unit = gm.NameToUnit(s);
			if (unit != null) {
				order.Add(unit);
			}
		}

		// Towns to cut supplies to.
		string[] cutSupplyOrder = { "Huy", "Ouffet", "Herve" };
		for (int i = 0; i < cutSupplyOrder.Length; i++) {
			var tile = gm.NameToTile(cutSupplyOrder[i]);
			if (tile.HasUnits(PlayerTeam) && gm.TracesSupplies(tile, PlayerTeam)) {
				// These units will attack if they can trace cut supplies and continue movement.
				foreach (var unit in order) {
					if (!CanMoveUnit(unit))
						continue;

					// Tries to trace supply cut passing by the target supply tile.
					Tile getTile = CanCutSupply(unit, tile);

					if (getTile != null)
						return GetMove(unit, getTile);
				}
			}
		}

		// Don't move Stoumont units to Herve.
		var sps = new string[] { "1 SS Panzer Division", "12 SS Panzer Division", "116 Panzer Division" };
		var stoumontUnits = new List<Unit>();

		foreach (string s in sps) {
            var unit = gm.NameToUnit(s);
            if (unit != null) {
                stoumontUnits.Add(unit);
            }
        }

		var tmpOrder = new List<Unit>(order);
		// Loops over a copy, because order is changed inside the loop.
		foreach (Unit unit in tmpOrder) {
			bool isStoumont = false;
			foreach (Unit comp in stoumontUnits) {
				if (unit.Tile == comp.Tile)
					isStoumont = true;
			}

			if (isStoumont) {
				_restrictions.Add(unit);
				order.Remove(unit);
			}
		}

		// Logic to determine units that should stay at Beaufort.
		var a9d = gm.NameToUnit("A9 Armored Division");
		var beaufortTile = gm.NameToTile("Beaufort");
		if (a9d != null && a9d.Tile == beaufortTile) {
			var clervaux = gm.NameToTile("Clervaux");
			if (CanMoveUnits(beaufortTile.Units(Team.Allied).ToArray())) {
				move.Item1 = beaufortTile.Units(Team.Allied).ToArray();
				// Move picks Longvilly on a coin flip, or whenever Clervaux holds anything other
				// than only player units. Otherwise it picks Bastogne. Later matches below can
				// still replace this move.
				move.Item2 = UnityEngine.Random.Range(0, 2) == 0 || !clervaux.HasOnlyUnits(PlayerTeam) ? gm.NameToTile("Longvilly") : gm.NameToTile("Bastogne");
			}
		}

		// Go after Werbomont or Stoumont.
		string[] orderStrengthArray = { "Werbomont", "Stoumont", "Verviers" };
		for (int i = 0; i < orderStrengthArray.Length; i++) {
			var targetTile = gm.NameToTile(orderStrengthArray[i]);
			var targetInfo = TileToAITile(targetTile);
			if (targetTile.HasUnits(PlayerTeam) && gm.TracesSupplies(targetTile, PlayerTeam)) {
				foreach (var unit in order) {
					// Try moving directly to units.
					if (!CanMoveUnit(unit))
						continue;

					// Tries to move directly to the tile without combat and only if chance of success is equal or higher than 90%.
					if (gm.UnitCanReach(unit, targetTile, "Move") && targetInfo.CombatSuccess(unit) >= 0.9f) {
						move = GetMove(unit, targetTile);
						// Setting i past the end, together with the break, leaves both loops at
						// the first match.
						i = orderStrengthArray.Length;
						break;
					}

					// Tries to trace supply cut passing by the target supply tile.
					Tile getTile = CanCutSupply(unit, targetTile);
					if (getTile != null) {
						move = GetMove(unit, getTile);
						i = orderStrengthArray.Length;
						break;
					}
				}
			}
		}

		// Threat handling.
		var threats = RaceToTheMeuseThreats.GetThreat();
		// Every threat is looked at, and a later solution replaces any move found earlier. A tile
		// that already holds AI units has those units held back instead.
		foreach (var tc in threats) {
			if (tc.importantTile.HasUnits(PlayerTeam)) {
				for (int i = 0; i < tc.solutions.Length; i++) {
					// Move more units to defend if we were already compromised.
					var solution = tc.solutions[i];
					if (solution.Units(AITeam).Count > 0) {
						foreach (var unit in solution.Units(AITeam)) {
							_restrictions.Add(unit);
						}
					} else {
						var info = TileToAITile(solution);

						foreach (var unit in order) {
							if (CanMoveUnit(unit) && gm.UnitCanReach(unit, solution, "Move") && info.CanCombatDestroy(unit)) {
								move = GetMove(unit, solution);
								i = tc.solutions.Length;
								break;
							}
						}
					}
				}
			}
		}

		var inf30 = gm.NameToUnit("30 Infantry Division");
		var tileLiege = gm.NameToTile("Liege");
		if (inf30 != null && inf30.Tile == tileLiege) {
			var tileOuffet = gm.NameToTile("Ouffet");
			var tileOuffetInfo = TileToAITile(tileOuffet);

			if (CanMoveUnit(inf30)) {
				if (gm.UnitCanReach(inf30, tileOuffet, "Move")) {
					if (!tileOuffet.HasUnits(PlayerTeam) || tileOuffetInfo.CanCombatDestroy(inf30))
						return GetMove(inf30, tileOuffet);
				}
			}
		}

		var armored10th = gm.NameToUnit("10 Armored Division");
		var bastogneTile = gm.NameToTile("Bastogne");
		var bastogneInfo = this.TileToAITile(bastogneTile);
		if (bastogneTile.IsContested() && bastogneTile.UsableUnits(AITeam).Count > 0) {
			// Units are kept in a contested Bastogne when the AI holds it, or when the chance of
			// winning there is 1.5 or lower.
			if (bastogneTile.Team == AITeam || bastogneInfo.CombatSuccess() <= 1.5f) {
				foreach (var unit in bastogneTile.Units(AITeam)) {
					_restrictions.Add(unit);
				}
			}
		} else if (armored10th != null && armored10th.Tile == bastogneTile && this.TileToAITile(bastogneTile).enemyThreat > 0) {
			_restrictions.Add(armored10th);
		} else if (armored10th != null && CanMoveUnit(armored10th) && armored10th.Tile != bastogneTile && gm.UnitCanReach(armored10th, bastogneTile, "Move") && bastogneInfo.CanCombatDestroy(armored10th)) {
			move = GetMove(armored10th, bastogneTile);
		}

		var lullangeTile = gm.NameToTile("Lullange");
		var lullangeInfo = this.TileToAITile(lullangeTile);
		// Usable Allied units at a contested Lullange pull back to Bastogne, all together, when
		// the combat result there is 1 or lower.
		if (lullangeTile.IsContested() && lullangeInfo.combatResult <= 1f) {
			Unit[] lullangeUnits = new List<Unit>(lullangeTile.UsableUnits(AITeam)).ToArray();
			if (CanMoveUnits(lullangeUnits) && gm.UnitsCanReach(lullangeUnits, bastogneTile)) {
				return GetMove(lullangeUnits, bastogneTile);
			}
		}

		return move;
	}

	/* Returns a move structure. */
	private Tuple<Unit[], Tile, float> GetMove(Unit unit, Tile tile, float cost = 0) {
		// Handles movement restrictions.
		List<Unit> l = new List<Unit>();
		l.Add(unit);

		return new Tuple<Unit[], Tile, float>(l.ToArray(), tile, cost);
	}

	/* Returns a move structure. */
	private Tuple<Unit[], Tile, float> GetMove(Unit[] units, Tile tile, float cost = 0) {
		return new Tuple<Unit[], Tile, float>(units, tile, cost);
	}
	
	/* Returns if an unit can move. */
	private bool CanMoveUnit(Unit unit) {
		// While a tile is activated, only units on that tile can move.
		return !unit.HasFinishedActivation
				&& unit.CanMove
				&& (GameMap.Instance.ActivatedTile == null
					|| GameMap.Instance.ActivatedTile == unit.Tile );
	}

	/* Returns if a group of unit can move. */
	private bool CanMoveUnits(Unit[] units) {
		foreach (var u in units) {
			if (!CanMoveUnit(u))
				return false;
		}

		return true;
	}

	/* Returns the tile in order to cut supplies to a target tile, if possible. */
	private Tile CanCutSupply(Unit unit, Tile target) {
		// Callers only call this when the target already traces supply for the player, so this
		// branch should not run.
		if (!GameMap.Instance.TracesSupplies(target, PlayerTeam)) {
			Debug.LogError("Shouldn't reach here.");
			return null;
		}

		// A side effect: the unit under test is stored on AIManager, presumably for the
		// reachability and path queries below.
		AIManager.Instance.SelectedTestUnit = unit;

		// Calculate all tiles within reach of the unit.
		var reachable = GameMap.Instance.GetReachableTiles(unit, "Move");

		// Checks if the tile should be highlighted.
		Func<Tile, bool> shouldAttack = obj => {
			Tile[] path = GameMap.Instance.GetPath(unit.Tile, obj);

			Team[] teams = new Team[path.Length];
			for (int i = 0; i < path.Length; i++) {
				var tile = path[i];
				teams[i] = tile.Team;
				tile.SetTeam(AITeam);
			}

			// Check for supply trace passing by the tile we want to move.
			bool traces = GameMap.Instance.TracesSupplies(target, PlayerTeam);

			for (int i = 0; i < path.Length; i++) {
				var tile = path[i];
				tile.SetTeam(teams[i]);
			}

			return !traces;
		};

		// Calculates if tile has just cut supply.
		Tile tileJustCut = null;
		// Stops at the first reachable tile where the unit can win the fight and, once taken,
		// leaves the target without supply. Tiles come in the order GetReachableTiles returns
		// them.
		for (int i = 0; tileJustCut == null && i < reachable.Count; i++) {

			Tile tileInReach = reachable[i];
			AITileInfo info = this.TileToAITile(tileInReach);
			if (info == null || !info.CanCombatDestroy(unit))
				continue;

			if (shouldAttack(tileInReach))
				tileJustCut = reachable[i];
		}

		return tileJustCut;
	}

	public void AIEvent(string eventName) {
		this.LoadAgentData(eventName);
	}

	public Team AITeam {
		get { return this._aiTeam; }
	}

	public Team PlayerTeam {
		get {
			return (AITeam == Team.Allied ? Team.Axis : Team.Allied);
		}
	}

	~AIBrain() {
		this.tileValues = null;
		this.activationExclusions = null;
		this.travelExclusions = null;
		this._aiAgent = null;
		if (this._aiTiles != null) {
			for (int i = 0; i < this._aiTiles.Count; i++) {
				this._aiTiles[i] = null;
			}
			this._aiTiles = null;
		}
	}

	// AI Action.
	public void LoadAgentData(string eventName = "default") {
		var props = this._aiAgent.LoadAgentData(eventName);
		// When the agent has no data for the event, the current weights and exclusions are kept.
		if (props == null)
            return;
		this.offensive = props.offensive;
		this.defensive = props.defensive;
		this.defendSupply = props.defendSupply;
		this.attackSupply = props.attackSupply;

		this.tileValues.Clear();
		if (props.tilesValue != null) {
			foreach (var tv in props.tilesValue) {
				Tile tile = GameMap.Instance.NameToTile(tv.tile);
				if (tile != null)
					this.tileValues.Add(tile, tv.value);
			}
        }

		this.activationExclusions.Clear();
		if (props.activationExclusions != null) {
			foreach (var t in props.activationExclusions) {
				var tile = GameMap.Instance.NameToTile(t);
				if (tile != null)
					this.activationExclusions.Add(tile);
			}
		}

		this.travelExclusions.Clear();
		if (props.travelExclusions != null) {
			foreach (var t in props.travelExclusions) {
				var tile = GameMap.Instance.NameToTile(t);
				if (tile != null)
					this.travelExclusions.Add(tile);
			}
		}
	}

	public List<AITileInfo> AITiles {
		get { return this._aiTiles; }
	}

	/* Decides the best move for the AI. */
	public Pair<Unit[], Tile> DecideBestMove(List<Unit> usedUnits = null) {
		this.CalculateTileScores();

		var move = new Tuple<Unit[], Tile, float>(null, null, 0);
		Debug.Log("Decide best move 01");
		// Special cases such as race to Meuse or opening moves by the Axis.
		move = this.SpecialCases(usedUnits);
		if (move.Item1 != null)
			return new Pair<Unit[], Tile>(move.Item1, move.Item2);

		if (usedUnits == null) {
			// Sort tile info with more units but priority to defend tiles with contention.
			this._aiTiles.Sort((a1, a2) => {
				if (a1.UsableStrength > a2.UsableStrength)
					return -1;
				else if (a1.UsableStrength < a2.UsableStrength)
					return 1;
				return a2.TotalScore.CompareTo(a1.TotalScore);
			});

			// Only the first five tiles that hold AI units are scored, in the order sorted above,
			// which bounds the cost of the combination search.
			int goalCount = 0;
			int maxCount = 5;
			foreach (var tileInfo in this._aiTiles) {
				var tileUnits = tileInfo.tile.Units(AITeam);

				if (tileUnits == null || tileUnits.Count == 0)
					continue;

				goalCount++;
				var decideTile = DecideTileBestMove(tileInfo);
				if (decideTile.Item3 > move.Item3) {
					move = decideTile;
				}

				if (goalCount >= maxCount)
					break;
			}
		} else {
			// Subsequent calculation for extra combat tiles.
			move = DecideTileBestMove(TileToAITile(usedUnits[0].TurnInitialTile), usedUnits);
		}

		// A best score of 0 or less returns null, and the caller takes that to mean there is no
		// move.
		return move.Item3 > 0f ? new Pair<Unit[], Tile>(move.Item1, move.Item2) : null;
	}

	private Tuple<Unit[], Tile, float> DecideTileBestMove(AITileInfo sourceTile, List<Unit> usedUnits = null) {
		var move = new Tuple<Unit[], Tile, float>(null, null, 0f);

		if (this.activationExclusions.Contains(sourceTile.tile))
			return move;

		// Temporary tiles that we change the score in order to calculate further moves.
		var tilesToTest = new List<Tile>();

		// If this is an overrun move, then avoid other combat tiles.
		if (usedUnits != null && usedUnits.Count > 0 && AITeam == Team.Axis) {
			foreach (var u in usedUnits) {
				// A distance of 1.95 or more from the turn's start tile, with no combat there, is
				// treated as an overrun move, so that tile is held down. So is the tile of a lone
				// unit whose start tile had negative supply.
				if (GameMap.Instance.GetDistance(u.Tile, u.TurnInitialTile) >= 1.95f && !u.Tile.HasCombat()) {
					tilesToTest.Add(u.Tile);
				} else if (TileToAITile(u.TurnInitialTile) != null && TileToAITile(u.TurnInitialTile).supply < 0f && u.TurnInitialTile.Units(AITeam).Count == 1) {
					tilesToTest.Add(u.Tile);
				}
			}
		}

		// Reduce importance of the other tiles for this calculation.
		this.ChangeTiles(tilesToTest, 0.5f);

		// Source Tile.
		var sourceUnits = sourceTile.tile.Units(AITeam);
		
		// Get all combinations.
		int[][] combinations = Backtracking.Combinations(sourceUnits.Count);

		foreach (var combination in combinations) {
			if (combination == null || combination.Length == 0)
				continue;

			// Convert indexes to units.
			// Can't pass empty arrays to move units.
			// Move algorithm: 1-Best individual score; 2-Combinations;
			Unit[] units = new Unit[combination.Length];
			for (int i = 0; i < combination.Length; i++) {
				units[i] = sourceUnits[combination[i]];
			}

			// Ignore if units were already chosen.
			if (usedUnits != null) {
				bool hasRepeat = false;
				foreach (Unit u in units) {
					if (usedUnits.Contains(u)) {
						hasRepeat = true;
						break;
					}
				}
				if (hasRepeat)
					continue;
			}

			// Ignore if units should defend a position.
			if (units.FirstOrDefault(obj => _restrictions.Contains(obj)) != null)
				continue;

			// For each tile, calculate the score, and use the move with the highest score.
			foreach (AITileInfo destTile in _aiTiles) {
				if (this.travelExclusions.Contains(destTile.tile))
					continue;

				// Ignore same tile and does not have combat.
				if (sourceTile == destTile && !sourceTile.HasCombat(null))
					continue;
				// Ignore supply tiles.
				else if (destTile.tile.IsSupplyTile)
					continue;

				// Calculate if destination tile can be reach by the given group of units.
				if (!GameMap.Instance.UnitsCanReach(units, destTile.tile))
					continue;

				// Calculate score of moving a group of units to a given tile.
				float moveScore = destTile.TotalScore;
				string debug = "Source tile: " + sourceTile.tile.name + " Destination tile: " + destTile.tile.name + "\n";

				// List units that will attack.
				debug += "Units: ";
				foreach (var unit in units)
					debug += unit.name + " ";
				debug += "\n";
				debug += "Initial move score: " + moveScore + "\n";

				if (sourceTile == destTile) { // Combat in the same tile (retreat).
					if (sourceTile.HasCombat(null)) {
						var result = sourceTile.CombatSuccess();

						// Clamp to a range that will never choose an option with less than three units (6/3=2).
						result *= (0.5f + GetTileImportance(sourceTile));
						moveScore *= result;
						debug += "Source tile is destination tile.\n Combat Success: " + sourceTile.CombatSuccess() + "\n";
					} else {
						continue;
					}
				} else { // Two-step combat.
					// Source -> Destination Combat
					if (destTile.HasCombat(units)) {
						var success = destTile.CombatSuccess(units);

						// Clamp to a range that will never choose an option with less than three units (6/3=2).
						// And a live will never chose even better value with other units (less attackers).
						success *= (0.5f + GetTileImportance(destTile));
						moveScore *= success;
						debug += "Source tile is not destination tile.\n Combat Success: " + destTile.CombatSuccess(units) + "\n";
					}

					// Depending on the units left how likely will the source tile be invaded?
					if (sourceTile.HasCombatWithoutUnits(units)) {
						var successSource = sourceTile.CombatSuccessWithoutUnits(units);
						
						// Clamp to a range that will never choose an option with less than three units (6/3=2).
						// And a live will never chose even better value with other units (less attackers).
						successSource *= (0.5f + GetTileImportance(sourceTile));

						moveScore *= successSource;
						debug += "Source tile has combat without units.\n Combat Success Without Units: " + sourceTile.CombatSuccessWithoutUnits(units) + "\n";
					} else if (AITeam == Team.Allied) {
						// If no units are anymore at source tile, now what's the defensive value of sourceTile
						moveScore -= sourceTile.TotalScore * sourceTile.EnemyThreat(destTile.tile);
						debug += "Source tile doesn't have combat without units.\n Move Score -= " + (sourceTile.TotalScore * sourceTile.EnemyThreat(destTile.tile)) + "\n";
					} else {
						// Divide by eight for Axis because have more movement and (retreat?) capabilities.
						moveScore -= sourceTile.TotalScore * sourceTile.EnemyThreat(destTile.tile) / 8f;
						// The score subtracts threat / 8, but the debug text prints threat / 6, so
						// the logged value does not match the one used.
						debug += "Source tile doesn't have combat without units.\n Move Score -= " + (sourceTile.TotalScore * sourceTile.EnemyThreat(destTile.tile)/6f) + "\n";
					}

					// Depending on the combat to be made at the source tile, be more cautious before losing main side control.
					if (sourceTile.HasCombat(null) && !sourceTile.HasCombatWithoutUnits(units) && sourceTile.tile.Team == AITeam) {
						moveScore /= 1.5f;

						// By default, supply is negative value.
						if (sourceTile.supply < 0f)
							moveScore /= 2f;
					}

					// Increase a lot the score for supply tiles.
					if (destTile.supply > 0f) {
						moveScore *= 2f;
					}
				}
				
				// The comparison is strict, so a group only wins with a positive score. A move
				// that scores 0 or less is never chosen and the move tuple stays empty.
				if (moveScore > move.Item3) {
					move = new Tuple<Unit[], Tile, float>(units, destTile.tile, moveScore);
				}
			}
		}

		// Adjust back the changes for unwanted tiles to defend.
		this.ChangeTiles(tilesToTest, 2f);

		return move;
	}

	/* Decide on a replacement unit in case we're playing as the Allies. */
	public Unit DecideCommandoUnit() {
		var notBypassed = GameMap.Instance.Units(Team.Allied).Where(unit => !unit.HasFinishedActivation).ToArray();
		// Scores start at -100, so a unit far from the enemy can still be picked. If no unit has
		// activations left, null is returned.
		Pair<Unit, float> unitScore = new Pair<Unit, float>(null, -100f);
		
		var gm = GameMap.Instance;

		// Attack below so that 10 AD takes the bridge in Bastogne.
		if (Timeline.Instance.CurrentDay <= 19) {
			string[] replacements = {"7 Armored Division", "1 Infantry Division", "9 Infantry Division", "30 Infantry Division", "2 Infantry Division", "10 Armored Division"};

			foreach (string s in replacements)
			{
				var rep = gm.NameToUnit(s);
				if (rep != null && !rep.HasFinishedActivation && !rep.Tile.HasUnits(AITeam)) {
					return rep;
				}
			}
		}

		if (notBypassed != null && notBypassed.Length > 0) {
			foreach (var u in notBypassed) {
				float value = 0f;

				// Bonus for stronger units.
				value += u.TotalStrength;	

				// Bonus for armored units.
				if (u.UnitType == UnitType.Armour)
					value += 1f;

				// Bonus for elite units.
				if (u.IsElite)
					value += 1f;

				// Unit's distance to the enemy.
				// The farther away, the lower the score.
				value -= gm.DistanceFromEnemy(u.Tile);

				if (value > unitScore.second) {
					unitScore = new Pair<Unit, float>(u, value);
				}
			}
		}

		return unitScore.first;
	}

	/* Decides on the best units to replace from reserves. */
	public Unit[] DecideReplacements() {
		if (GameManager.Instance.UnitsForReplacement == null || GameManager.Instance.UnitsForReplacement.Count == 0) {
			return null;
		}

		var unitTypes = GameManager.Instance.Replacements;
		var units = new List<Unit>(GameManager.Instance.UnitsForReplacement.ToArray());
		// The most wanted replacements come first: units farthest from the enemy, and not armored
		// or elite. Ties fall in no set order.
		units.Sort((a1, a2) => UnitReplacementValue(a1).CompareTo(UnitReplacementValue(a2)));

		var returner = new List<Unit>();
		for (int i = 0; i < unitTypes.Count; i++) {
			// One unit is taken for each requested type. The same unit is taken again only while the
			// replacements already chosen for it leave it below its original strength, and a type
			// with no matching unit is left out.
			var rep = units.FirstOrDefault(obj => obj.UnitType == unitTypes[i] && obj.TotalStrength + returner.Count(r => r == obj) < obj.OriginalStrength);
            if (rep != null)
			{
				returner.Add(rep);
			}
		}

		return returner.ToArray();
	}

	/* Decides on a breakthrough position for an unit */
	public Tile DecideBreakthrough(Unit unit) {
		Pair<float, Tile> breakthrough = new Pair<float, Tile>(0, null);
		string debug = "DecideBreakthrough(" + unit.name + ")\n";

		// No point for the Axis breakthrough at Bastogne unless overwhelming forces there:
		if (AITeam == Team.Axis && unit.Tile.name == "Bastogne" && unit.Tile.TeamStrength(AITeam) - unit.TotalStrength <= 5) {
			debug += "null";
			return null;
		}

		// Also avoid breakthrough at Spa if lame defense at it.
		if (AITeam == Team.Axis && unit.Tile.name == "Spa" && TileToAITile(unit.Tile).EnemyThreat() >= 0.5f && unit.Tile.TeamStrength(AITeam) - unit.TotalStrength <= 3) {
			debug += "null";
			return null;
		}

		// For each tile, calculate the score, and use the move with the highest score.
		foreach (AITileInfo tileInfo in this._aiTiles) {

			// Ignore supply tiles.
			if (tileInfo.tile.IsSupplyTile || tileInfo.tile.IsExitTile)
				continue;

			// Will this unit help the architypes in the current targeted tile?
			if (TileToAITile(unit.Tile).TotalScore > tileInfo.TotalScore)
				continue;

			// Ignore same tile.
			// Calculate move breakthrough from one tile do another
			// Get moving tile with best breakthrough.
			if (tileInfo.tile != unit.Tile && GameMap.Instance.UnitCanReach(unit, tileInfo.tile, "Breakthrough") && tileInfo.TotalScore > breakthrough.first) {
				breakthrough.first = tileInfo.TotalScore;
				breakthrough.second = tileInfo.tile;
			}
		}

		if (breakthrough.second == null) {
			debug += "null";
		} else {
			debug += breakthrough.second.name;
		}

		return breakthrough.second;
	}

	/* Calculates replacement value for a given unit. */
	private float UnitReplacementValue(Unit unit) {
		// Get value of unit replacements.
		float value = 0f;

		// Score by movement.
		// Avoid armored units as they're more valuable in the assault.
		if (unit.UnitType == UnitType.Armour)
			value += 1f;

		// Score by elite.
		// Avoid elite units about to be replaced due to combat loss.
		if (unit.IsElite)
			value += 1f;

		// Score by how fast they'll reach the conflict zone.
		value -= GameMap.Instance.DistanceFromEnemy(unit.Tile);

		return value;
	}

	/* Give a score to each tile in terms of what the AI wants */
	private void CalculateTileScores() {
		// First pass, calculate raw score for each tile and neighbors.
		foreach (var tileInfo in this._aiTiles) {
			tileInfo.UpdateScore();

			// Tile scores.
			tileInfo.tileScore = tileInfo.fallOffScore = 0f;
			tileInfo.tileScore += tileInfo.defendability * defensive;
			tileInfo.tileScore += tileInfo.enemyThreat * offensive;
			tileInfo.tileScore += tileInfo.friendlySupply * defendSupply;
			tileInfo.tileScore += -tileInfo.enemySupply * attackSupply;

			var enemyThreat = tileInfo.EnemyThreat();
			var friendlyForces = tileInfo.FriendlyForces();

			if (AITeam == Team.Allied) {
				if (enemyThreat > 0f) {
					// Allied tiles get their agent value only when enemy threat is more than twice
					// the friendly forces.
					if (friendlyForces * 2 < enemyThreat)
						tileInfo.tileScore += GetTileScore(tileInfo.tile);

					// Bonus score if it's cross Meuse or adjacent to Meuse.
					if (tileInfo.tile.CrossMeuse || tileInfo.tile.AdjacentToMeuse)
						tileInfo.tileScore *= 1.5f;
				}
			} else {
				tileInfo.tileScore += GetTileScore(tileInfo.tile);

				// Bonus score if it's cross Meuse or adjacent to Meuse.
				if (tileInfo.tile.AdjacentToMeuse)
					tileInfo.tileScore *= 1.5f;
				// Both Meuse bonuses apply together, e.g. a tile that is both crossing and
				// adjacent gets 1.5 * 2 = 3 times its score.
				if (tileInfo.tile.CrossMeuse)
					tileInfo.tileScore *= 2f;
			}

		}

		// Second pass, calculate the fall off score based on nearby tiles.
		foreach (var tileInfo in this._aiTiles) {
			foreach (var neighborInfo in this._aiTiles) {
				if (neighborInfo == tileInfo || neighborInfo.tile.IsSupplyTile)
					continue;
				var distance = GameMap.Instance.GetDistance(tileInfo.tile, neighborInfo.tile);
				// Every other scored tile adds tileScore / (1.5 * distance) to this neighbour's
				// fallOffScore, e.g. a score of 6 at distance 2 adds 2. A distance of zero between
				// two different tiles would give an infinite or NaN share. Supply tiles get no
				// share as neighbours, though they can still give one.
				neighborInfo.fallOffScore += tileInfo.tileScore / (1.5f * distance);
			}
		}

		// Last pass, calculate ordered tile importance.
		this._aiTiles.Sort((a1, a2) => a2.TotalScore.CompareTo(a1.TotalScore));
		float increment = 0f;
		foreach (var info in this._aiTiles) {
			// Importance falls in equal steps from 1 by rank of TotalScore, e.g. with 4 tiles it
			// is 1, 0.75, 0.5 and 0.25. It is read through GetTileImportance, so a tile missing
			// from this dictionary counts as 0.
			this._tileImportance[info] = 1f - increment;
			increment += 1f / this._aiTiles.Count;
		}
	}

	private AITileInfo TileToAITile(Tile tile) {
		AITileInfo info = null;
		this._tileDictionary.TryGetValue(tile, out info);
		return info;
	}

	private float GetTileScore(Tile tile) {
		float score = 0;
		this.tileValues.TryGetValue(tile, out score);
		return score;
	}

	private float GetTileImportance(AITileInfo tile) {
		float score = 0;
		this._tileImportance.TryGetValue(tile, out score);
		return score;
	}

	private void ChangeTiles(List<Tile> tiles, float multiply) {
		foreach (var tile in tiles) {
			AITileInfo info = TileToAITile(tile);
			if (info == null)
				continue;
			info.tileScore *= multiply;
			info.fallOffScore *= multiply;
		}
	}
}
