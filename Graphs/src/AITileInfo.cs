/*
 * Scores one map tile for the AI. The constructor stores the tile and its victory points.
 * UpdateScore then fills defendability, enemyThreat and the three supply fields, while tileScore
 * and fallOffScore are assigned by callers and summed by TotalScore. Combat queries build a
 * CombatHelper for the tile, with extra or excluded AI units if given, and compare the expected
 * hits for each side. Supply evaluation briefly gives the tile to the other side and then restores
 * its owner.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;

public class AITileInfo {
    public Tile tile;
    public int victoryPoints;
    public float defendability;
    public float combatResult;
    public float friendlySupply;
    public float enemySupply;
    public float supply;
    public float enemyThreat;
    public float tileScore;
    public float fallOffScore;

    public AITileInfo(Tile tile) {
        this.tile = tile;
        // The larger of the two VP values, not their sum; defendability adds both.
        victoryPoints = Mathf.Max(this.tile.DayVP, this.tile.StrengthDayVP);
    }

    // Returns the total strength of all non-activated units in this tile
    public int UsableStrength {
        get {
            int retVal = 0;

            foreach(Unit unit in tile.Units(AITeam)) {
                if(!unit.HasFinishedActivation) {
                    retVal += unit.TotalStrength;
                }
            }

            return retVal;
        }
    }

    private Team AITeam {
        get { return AIManager.Instance.AITeam; }
    }

    private Team PlayerTeam {
        get { return AIManager.Instance.PlayerTeam; }
    }

    /// <summary>
    /// This class never writes either term; both are assigned by callers.
    /// </summary>
    public float TotalScore {
        get { return tileScore + fallOffScore; }
    }

    public void UpdateScore() {
        // Refreshes defendability, enemyThreat and the supply fields; victoryPoints is not
        // recomputed.
        EvaluateDefendability();
        EvaluateEnemyThreat();
        EvaluateSupplyWithOwnershipChange();
    }

    public bool IsImportant() {

        // In the "Race to the Meuse" scenario, objectives are ignored and Bastogne counts instead,
        // along with the Meuse tiles.
        if (Scenario.Instance.ScenarioName == "Race to the Meuse")
        {
            return tile.name == "Bastogne" || tile.CrossMeuse || tile.AdjacentToMeuse;
        }

        return tile.CrossMeuse || tile.AdjacentToMeuse || tile.IsObjective;
    }

    private void EvaluateDefendability() {
        defendability = 0f;

        // Tiles not owned by the AI score 0.
        if(tile.Team != AITeam) {
            return;
        }

        float hitsAbsorbedValue = tile.HitsAbsorbed;
        // Hits absorbed is mapped with input range 0..3 and output range 0..10.
        hitsAbsorbedValue = Utils.Normalize(hitsAbsorbedValue, 0f, 3f, 0f, 10f);
        defendability += hitsAbsorbedValue;

        float neighPointsVal = 0;

        foreach(TileNeighbour neigh in tile.GetNeighbours()) {
            // River and open (None) edges add 0.25 for the neighbour, 0.25 more if it has another
            // owner and 0.25 more if it holds player units; any other edge type adds 0.5 for each.
            // Example: a non-river edge to an enemy-owned tile holding player units adds 1.5.
            if(neigh.edgeType == EdgeType.River || neigh.edgeType == EdgeType.None) {
                neighPointsVal += 0.25f;

                if(neigh.Tile.Team != tile.Team) {
                    neighPointsVal += 0.25f;
                }

                if(neigh.Tile.HasUnits(PlayerTeam)) {
                    neighPointsVal += 0.25f;
                }
            }
            else {
                neighPointsVal += 0.5f;

                if(neigh.Tile.Team != tile.Team) {
                    neighPointsVal += 0.5f;
                }

                if(neigh.Tile.HasUnits(PlayerTeam)) {
                    neighPointsVal += 0.5f;
                }
            }
        }

        defendability += neighPointsVal;
        // Both VP values are summed and weighted by 6.
        float vpValue = (tile.DayVP + tile.StrengthDayVP) * 6f;
        defendability += vpValue;

        // Meuse tiles count double up to day 19.
        if(Timeline.Instance.CurrentDay <= 19 && (tile.CrossMeuse || tile.AdjacentToMeuse)) {
            defendability *= 2f;
        }

        float friendlyForces = FriendlyForces();
        float enemyThreat = EnemyThreat();

        // Both values are normalised to 0..1. If the threat is more than twice the friendly force,
        // the score rises in proportion. Example: friendly 0.2 and threat 0.6 gives ×1.5. No
        // friendly force at all counts as one strength point (1/12), so the ratio stays finite.
        if(friendlyForces * 2f < enemyThreat) {
            defendability *= enemyThreat / Mathf.Max(friendlyForces, 1f / 12f) / 2f;
        }

        float distanceToEnemy = GameMap.Instance.DistanceFromEnemy(tile);

        // Beyond one hex the score is divided by the distance, so a tile three hexes from the
        // enemy keeps a third of it.
        if(distanceToEnemy > 1) {
            defendability /= distanceToEnemy;
        }

        // 88 is the input upper bound that maps to 1.
        defendability = Utils.Normalize(defendability, 0f, 88f, 0, 1f);
    }

    private void EvaluateSupplyWithOwnershipChange() {
        // The tile is given to the opposite side to measure how much strength in supply each team
        // gains or loses from that change.
        Team tmpTeam = tile.Team;
        Team ownershipTeam = tmpTeam == Team.Axis ? Team.Allied : Team.Axis;

        friendlySupply = GameMap.Instance.StrengthInSupply(AITeam, true);
        enemySupply = GameMap.Instance.StrengthInSupply(PlayerTeam, true);

        tile.SetTeam(ownershipTeam);

        // Each value becomes its after value minus its before value. Example: AI in-supply
        // strength drops from 20 to 16 and the player's rises from 15 to 18, so friendlySupply is
        // -4, enemySupply 3 and supply -7.
        friendlySupply = GameMap.Instance.StrengthInSupply(AITeam, true) - friendlySupply;
        enemySupply = GameMap.Instance.StrengthInSupply(PlayerTeam, true) - enemySupply;

        supply = friendlySupply - enemySupply;

        // Each difference is mapped with input range -10..10 and output range -2..2.
        friendlySupply = Utils.Normalize(friendlySupply, -10, 10, -2, 2);
        enemySupply = Utils.Normalize(enemySupply, -10, 10, -2, 2);
        supply = Utils.Normalize(supply, -10, 10, -2, 2);

        // Restores the real owner, which other scores such as defendability read from tile.Team.
        tile.SetTeam(tmpTeam);
    }

    /// <summary>
    /// Makes the same ownership-flip measurement as EvaluateSupplyWithOwnershipChange, but returns
    /// only the combined value and changes no fields.
    /// </summary>
    public float EvaluateSupply() {
        Team tmpTeam = tile.Team;
        Team ownershipTeam = tmpTeam == Team.Axis ? Team.Allied : Team.Axis;

        float friendlySupplyT = GameMap.Instance.StrengthInSupply(AITeam, true);
        float enemySupplyT = GameMap.Instance.StrengthInSupply(PlayerTeam, true);

        tile.SetTeam(ownershipTeam);

        friendlySupplyT = GameMap.Instance.StrengthInSupply(AITeam, true) - friendlySupplyT;
        enemySupplyT = GameMap.Instance.StrengthInSupply(PlayerTeam, true) - enemySupplyT;

        float supplyT = friendlySupplyT - enemySupplyT;
        friendlySupplyT = Utils.Normalize(friendlySupplyT, -10, 10, -2, 2);
        enemySupplyT = Utils.Normalize(enemySupplyT, -10, 10, -2, 2);
        supplyT = Utils.Normalize(supplyT, -10, 10, -2, 2);
        tile.SetTeam(tmpTeam);

        return supplyT;
    }

    private void EvaluateEnemyThreat() {
        enemyThreat = EnemyThreat();
    }

    public float EnemyThreat(Tile excludedTile = null) {
        List<Unit> units = GameMap.Instance.UnitsThreatening(tile, PlayerTeam);

        // Player units standing on excludedTile are left out of the threat.
        units.RemoveAll(obj => obj.Tile == excludedTile);

        // Sorted strongest first so the loop below sums at most the three strongest. Example:
        // strengths 4, 3, 3 and 2 give 10.
        units.Sort((x, y) => {
            if(x.TotalStrength == y.TotalStrength) {
                return 0;
            }
            else if(x.TotalStrength > y.TotalStrength) {
                return -1;
            }
            else {
                return 1;
            }
        });
            
        float totalEnemyStrength = 0f;

        for(int i = 0; i < 3 && i < units.Count; i++) {
            totalEnemyStrength += units[i].TotalStrength;
        }

        // Mapped with input range 0..12 and output range 0..1.
        totalEnemyStrength = Utils.Normalize(totalEnemyStrength, 0, 12, 0, 1);

        return totalEnemyStrength;
    }

    public float FriendlyForces() {
        // Full strength of the AI units on this tile, counting those that have finished
        // activation, unlike the neighbours below.
        float tileFriendlyStrength = tile.TeamStrength(AITeam);
        int candidates = tile.Units(AITeam).Count;

        foreach(TileNeighbour neigh in tile.GetNeighbours()) {
            // At most three contributors are counted: each unit on the tile is one, and each
            // neighbour tile is one however many units it holds. Example: two units here let
            // exactly one neighbour add its usable strength, and three or more let none.
            if(candidates >= 3) {
                break;
            }

            tileFriendlyStrength += neigh.Tile.UsableStrength(AITeam);
            candidates++;
        }

        tileFriendlyStrength = Utils.Normalize(tileFriendlyStrength, 0, 12, 0, 1);

        return tileFriendlyStrength;
    }

    public bool HasCombat(Unit[] otherUnits = null) {
        List<Unit> myUnits = new List<Unit>(tile.Units(AITeam));

        if(otherUnits != null && otherUnits.Length > 0) {
            myUnits.AddRange(otherUnits.ToList());
        }

        // Only AI units that have not finished activation can fight, including the extra units
        // passed in.
        int friendlyCount = myUnits.Where(obj => !obj.HasFinishedActivation).ToList().Count;
        int enemyCount = tile.Units(PlayerTeam).Count;

        // Combat needs at least one such AI unit and at least one player unit on the tile.
        return friendlyCount > 0 && enemyCount > 0;
    }

    public bool HasCombatWithoutUnits(Unit[] excludedUnits = null) {
        List<Unit> myUnits = new List<Unit>(tile.Units(AITeam));

        if(excludedUnits != null && excludedUnits.Length > 0) {
            // Same test as HasCombat, but the given units are removed from the tile's AI units
            // instead of added.
            myUnits = myUnits.Where(obj => !excludedUnits.Contains(obj)).ToList();
        }

        int friendlyCount = myUnits.Where(obj => !obj.HasFinishedActivation).ToList().Count;
        int enemyCount = tile.Units(PlayerTeam).Count;

        return friendlyCount > 0 && enemyCount > 0;
    }

    public float CombatSuccess(Unit[] otherUnits = null) {
        // Callers are expected to check HasCombat first; without combat this logs an error and
        // returns 0.
        if(!HasCombat(otherUnits)) {
            Debug.LogError("Shouldn't reach here!");
            return 0f;
        }

        CombatHelper combatHelper = new CombatHelper(tile, otherUnits, null);
        return GetCombatResult(combatHelper);
    }

    public bool CanCombatDestroy(Unit unit) {
        return CanCombatDestroy(new Unit[] { unit });
    }

    public bool CanCombatDestroy(Unit[] otherUnits) {
        if(!HasCombat(otherUnits)) {
            // With no combat there is nothing to destroy, so this reports true.
            return true;
        }

        CombatHelper combatHelper = new CombatHelper(tile, otherUnits, null);

        double averageHitsTaken = combatHelper.AverageHitsTaken(PlayerTeam);

        // True when the player's expected hits taken reach its whole strength on the tile.
        return averageHitsTaken >= tile.TeamStrength(PlayerTeam);
    }

    public bool CanCombatResist(Unit otherUnit) {
        return CanCombatResist(new Unit[] { otherUnit });
    }

    public bool CanCombatResist(Unit[] otherUnits) {
        if(!HasCombat(otherUnits)) {
            return true;
        }

        CombatHelper combatHelper = new CombatHelper(tile, otherUnits, null);

        // Resisting means the AI side's strength stays at least 2 above its expected hits taken.
        return combatHelper.GetTeam(AITeam).TeamStrength(true) >= combatHelper.AverageHitsTaken(AITeam) + 2;
    }

    public float CombatSuccess(Unit unit) {
        return CombatSuccess(new Unit[] { unit });
    }

    public float CombatSuccessWithoutUnits(Unit[] excludedUnits = null) {
        if(!HasCombatWithoutUnits(excludedUnits)) {
            Debug.LogError("Shouldn't reach here!");
            return 0f;
        }

        if(excludedUnits == null || excludedUnits.Length == 0) {
            // With nothing excluded, this is the plain combat on the tile.
            return CombatSuccess();
        }

        CombatHelper combatHelper = new CombatHelper(tile, null, excludedUnits);
        return GetCombatResult(combatHelper);
    }

    private float GetCombatResult(CombatHelper combatHelper) {
        int aiTeamInitialStrength = combatHelper.GetTeam(AITeam).SumStrength();
        double aiTeamStrengthLostValue = combatHelper.AverageHitsTaken(AITeam);
        // aiResult and playerResult are the expected strength left after combat; the player's loss
        // is reduced by the tile's hits absorbed.
        double aiResult = aiTeamInitialStrength - aiTeamStrengthLostValue;

        int playerTeamInitialStrength = tile.TeamStrength(PlayerTeam);
        double playerTeamStrengthLostValue = combatHelper.AverageHitsTaken(PlayerTeam) - tile.HitsAbsorbed;
        double playerResult = playerTeamInitialStrength - playerTeamStrengthLostValue;
        // The player's loss is floored at 0 only for the ratio, after playerResult has used the
        // raw value.
        playerTeamStrengthLostValue = Mathf.Max(0, (float)playerTeamStrengthLostValue);
        // Ratio of player loss to AI loss. Example: AI strength 6 taking 2 hits keeps 4, and
        // player strength 4 taking 3 hits with 1 absorbed loses 2 and keeps 2, so the result is 1.
        double result = playerTeamStrengthLostValue / aiTeamStrengthLostValue;

        if(aiResult <= 0) {
            // If the AI side would be wiped out, the ratio is divided by 1 plus the overshoot, so
            // an aiResult of -1 halves it; a wiped-out player side multiplies it in the same way.
            result /= (1 - aiResult);
        }

        if(playerResult <= 0) {
            result *= (1 - playerResult);
        }

        // Clamped to 0..2.
        result = Mathf.Clamp((float)result, 0f, 2f);

        return (float)result;
    }
}
