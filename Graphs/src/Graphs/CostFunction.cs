using UnityEngine;

namespace Graphs
{
    /// <summary>
    /// Base rule for search costs: every step costs 1 and every node is valid. Subclasses return
    /// positive infinity to block an edge.
    /// </summary>
    public class CostFunction
    {
        protected Unit _unit;

        public CostFunction()
        {
        }

        public virtual float GetCost(Node source, Node destination)
        {
            return 1.0f;
        }

        public virtual bool IsValid(Node source)
        {
            return true;
        }
    }

    public class OneCostFunction : CostFunction
    {
        public OneCostFunction()
        {
        }

        public override float GetCost(Node source, Node destination)
        {
            return 1.0f;
        }
    }

    public class BreakthroughCostFunction : CostFunction
    {
        public BreakthroughCostFunction()
        {
        }

        /// <summary>
        /// Cost for a breakthrough step: 1 into a tile that has free space for the unit's team, and
        /// infinite otherwise. A forest tile is also blocked unless the edge is a road or a path.
        /// </summary>
        public override float GetCost(Node source, Node destination)
        {
            if (_unit == null)
            {
                _unit = GameMap.Instance.Selected;
            }

            // This is very hacky, serializing the Function wouldn't leave _unit value.
            if (_unit == null)
            {
                // When no unit is selected on the map, the AI's test unit is used instead.
                _unit = AIManager.Instance.SelectedTestUnit;
            }

            if (_unit == null)
            {
                return float.PositiveInfinity;
            }

            Tile sourceTile = GameMap.Instance.NodeToTile(source);
            Tile destinationTile = GameMap.Instance.NodeToTile(destination);

            // Only breakthrough to tiles that have free space
            if(!GameMap.Instance.HasFreeSpace(destination, _unit.Team))
            {
                return float.PositiveInfinity;
            }

            // Cannot breakthrough to forest unless through a road or a path
            if (destinationTile.HasCombatProperty(Tile.TileProperty.Forest) && sourceTile.GetEdgeType(destinationTile) != EdgeType.Road && sourceTile.GetEdgeType(destinationTile) != EdgeType.Path)
            {
                return float.PositiveInfinity;
            }

            return 1.0f;
        }

        public override bool IsValid(Node source)
        {
            return true;
        }
    }

    public class MoveCostFunction : CostFunction {

        public MoveCostFunction()
        {
        }

        /// <summary>
        /// Cost for one movement step of the selected unit. Rules are checked in order and the
        /// first that applies decides, so moving a rule changes the result.
        /// </summary>
        public override float GetCost(Node source, Node destination)
        {
            if (_unit == null)
            {
                _unit = GameMap.Instance.Selected;
            }

            // This is very hacky, serializing the Function wouldn't leave _unit value.
            if (_unit == null)
            {
                _unit = AIManager.Instance.SelectedTestUnit;
            }

            // No unit to move
            if(_unit == null)
            {
                return float.PositiveInfinity;
            }

            Tile sourceTile = GameMap.Instance.NodeToTile(source);
            Tile destinationTile = GameMap.Instance.NodeToTile(destination);
            EdgeType edgeType = GameMap.Instance.GetEdgeType(source, destination);

            // Only two teams exist here, so the enemy is whichever team the unit is not on.
            Team enemyTeam = _unit.Team == Team.Allied ? Team.Axis : Team.Allied;

            if(_unit.HasBritishRestriction && !destinationTile.CrossMeuse)
            {
                return float.PositiveInfinity;
            }

            // Check if there was movement interdiction between these tiles
            if (GameMap.Instance.HasInterdiction(MapInterdictions.InterdictionType.AlreadyUsedRiver, sourceTile, destinationTile))
            {
                return float.PositiveInfinity;
            }

            // Check if the AI removed this path as bad
            if (GameMap.Instance.HasAIInterdiction(sourceTile, destinationTile))
            {
                return float.PositiveInfinity;
            }

            // A unit that has already entered a contested tile cannot move any further.
            if(_unit.ReachedContestedTile)
            {
                return float.PositiveInfinity;
            }

            // Cannot move from another tile through contested/only-enemy-unit tile
            if((sourceTile.IsContested() || sourceTile.HasOnlyUnits(enemyTeam)) && sourceTile != _unit.Tile)
            {
                return float.PositiveInfinity;
            }

            // But if we are in a contested tile, we can only move to one that is owned by allied and not contested
            if (_unit.Tile.IsContested() && sourceTile == _unit.Tile)
            {
                if (destinationTile.Team != _unit.Team || destinationTile.IsContested())
                {
                    return float.PositiveInfinity;
                }
            }
                
            // Only move through roads and paths
            if (edgeType != EdgeType.Road && edgeType != EdgeType.Path)
            {
                // Except if we are about to move away from this tile
                if (sourceTile == _unit.Tile)
                {
                    // Leaving the current tile over an edge that is not a road or path uses up the
                    // unit's whole base range in one step.
                    return _unit.RangeBase;
                }

                return float.PositiveInfinity;
            }

            // If we have strategical movement, and we are inside a friendly tile, crossing a path costs only a third of the range
            // But only if we move from allied tile to allied tile
            if(_unit.HasStrategicMovement && sourceTile.Team == _unit.Team && destinationTile.Team == _unit.Team && !sourceTile.IsContested() && !destinationTile.IsContested())
            {
                if(edgeType == EdgeType.Path || edgeType == EdgeType.Road)
                {
                    // Strategic movement between friendly, uncontested tiles: with RangeBase 3 a
                    // step costs 1, so three steps cost the same as one normal step.
                    return _unit.RangeBase / 3.0f;
                }
            }

            // Cannot cross a path into a tile held only by enemy units after leaving the initial tile
            if (sourceTile != _unit.TurnInitialTile && edgeType == EdgeType.Path && destinationTile.HasOnlyUnits(enemyTeam))
            {
                // The AI will start to ignore nodes past this interdiction
                GameMap.Instance.AddInterdiction(MapInterdictions.InterdictionType.EnemyRiver, sourceTile, destinationTile);
                return float.PositiveInfinity;
            }

            // Normal movement, one node costs one movespace
            return 1.0f;
        }

        public override bool IsValid(Node source)
        {
            return true;
        }
    }

    public class AttackCostFunction : CostFunction
    {
        public AttackCostFunction()
        {
        }

        public override float GetCost(Node source, Node destination)
        {
            return 1.0f;
        }

        /// <summary>
        /// Valid only for nodes not owned by the selected unit's team, so reachability lists only
        /// targets that can be attacked.
        /// </summary>
        public override bool IsValid(Node source)
        {
            if(_unit == null)
            {
                _unit = GameMap.Instance.Selected;
            }
            if ((GameMap.Instance.Team(source) != _unit.Team))
            {
                return true;
            }

            return false;
        }
    }

    public class SupplyCostFunction : CostFunction
    {
        public SupplyCostFunction()
        {
        }

        /// <summary>
        /// Supply can only pass between nodes that are friendly to each other.
        /// </summary>
        public override float GetCost(Node source, Node destination)
        {
            if (!GameMap.Instance.NodesAreFriendly(source, destination))
                return float.PositiveInfinity;

            return 1.0f;
        }

        public override bool IsValid(Node source)
        {
            return true;
        }
    }
}
