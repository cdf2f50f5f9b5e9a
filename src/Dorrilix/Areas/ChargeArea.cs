/*
 * Works out a charge along a straight line from the caster. Each frame it takes the direction from
 * origin to cursor, picks the target closest to the caster, and checks that every tile between
 * them is reachable for the caster. It then checks that the tile just beyond the target is free
 * for a push. Reachability comes from per-unit distance cost maps in which Pathfinding.INFINITY
 * marks an unreachable tile. The direction must be set before the target is chosen, since both the
 * reach check and the straight path step along MovingTowards.
 */
namespace Dorrilix.Areas
{
    using Dorrilix.IngameElements.Units;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class ChargeArea : SkillArea, IChargeArea
    {
        public int Distance { get; set; } = 1;
        public Orientation MovingTowards { get; set; }
        public bool TargetCanBeMoved { get; private set; }
        public bool TargetCanBeReached { get; private set; }
        public BasicUnit ChargeTarget { get; private set; }

        protected override void Update()
        {
            base.Update();

            // Computed first because GetChargeTarget, GetStraightLinePath and
            // CheckTargetCanBeMoved all step along this direction.
            this.MovingTowards = base.CalculateOrientation(this.Origin, this.Cursor);
            this.ChargeTarget = GetChargeTarget();
            if (ChargeTarget != null && this.MovingTowards != Orientation.none)
            {
                // The push check uses the target's own cost map, since the tile behind the target
                // must be reachable for the target, not for the caster.
                this.TargetCanBeMoved = CheckTargetCanBeMoved(ChargeTarget, GetPathFindingMap(ChargeTarget));
            }
        }

        /// <summary>
        /// Picks the target nearest the caster, the first one along the line; empty Targets gives
        /// null.
        /// </summary>
        public BasicUnit GetChargeTarget()
        {
            int[,] chargerPathFinding = this.GetPathFindingMap(Caster);
            BasicUnit chargeTarget = this.Targets
                .OrderBy(t => Vector2.Distance(t.position, this.Caster.position))
                .FirstOrDefault();

            if (chargeTarget != null && this.MovingTowards != Orientation.none)
            {
                Queue<Point> chargePath = this.GetStraightLinePath(this.Caster, chargeTarget, chargerPathFinding);
                // TargetCanBeReached is set here as a side effect, so it always describes the
                // target this call returns.
                this.TargetCanBeReached = this.CheckTargetCanBeReached(chargePath, chargerPathFinding);
                return chargeTarget;
            }

            return null;
        }

        public bool CheckTargetCanBeReached(Queue<Point> chargePath, int[,] chargerPathFinding)
        {
            // A cost of INFINITY in the path map marks a tile the unit cannot reach; one such tile
            // blocks the whole charge.
            return !chargePath.Any(p => chargerPathFinding[p.x, p.y] == Pathfinding.INFINITY);
        }

        public bool CheckTargetCanBeMoved(BasicUnit target, int[,] targetPathMap)
        {
            // The push is possible when the tile one step beyond the target, in the charge
            // direction, lies inside the level and is reachable for the target.
            Point nextPointAfterTarget = base.NextPointByOrientation(target.position, this.MovingTowards);
            // The bounds test comes first so that && stops before the map is indexed with a point
            // off the level.
            bool insideLevel = nextPointAfterTarget.x >= 0 && nextPointAfterTarget.y >= 0
                && nextPointAfterTarget.x < targetPathMap.GetLength(0) && nextPointAfterTarget.y < targetPathMap.GetLength(1);
            return insideLevel && !(targetPathMap[nextPointAfterTarget.x, nextPointAfterTarget.y] == Pathfinding.INFINITY);
        }

        public virtual int[,] GetPathFindingMap(BasicUnit unit)
        {
            return Pathfinding.CalculateDistanceCostsMap(unit.position, unit);
        }

        public Queue<Point> GetStraightLinePath(BasicUnit unit, BasicUnit target, int[,] pathMap)
        {
            // Units that share neither x nor y cannot be joined by one orthogonal line.
            if (unit.position.x != target.position.x && unit.position.y != target.position.y)
            {
                throw new Exception("Unit and Target are not in a line: can not retrieve path.");
            }

            List<Point> tmpPath = new List<Point>();
            Point currentPathPoint = new Point
            {
                x = unit.position.x,
                y = unit.position.y
            };
            List<int> offsets = new List<int>();
            offsets.Add(Math.Max(unit.position.x, target.position.x));
            offsets.Add(Math.Max(unit.position.y, target.position.y));
            // The loop bound is the largest coordinate of either unit, not their gap: unit (2,5)
            // and target (2,8) give max(2,2)=2 and max(5,8)=8, so at most 8 steps.
            var distance = offsets.Max();

            for (var step = 0; step < distance; step++)
            {
                Point point = base.NextPointByOrientation(currentPathPoint, this.MovingTowards);
                // The returned queue holds only the tiles strictly between unit and target: for
                // (2,5) to (2,8) it holds (2,6) and (2,7), and an adjacent target yields an empty
                // queue.
                if (point.Equals(target.position))
                {
                    return new Queue<Point>(tmpPath);
                }
                currentPathPoint = point;
                tmpPath.Add(point);
            }

            // Reached when stepping along MovingTowards never lands on the target within the
            // bound, for example when the direction points away from it.
            throw new Exception($"Tried to build a line in {distance.ToString()} steps towards {this.MovingTowards.ToString()}: impossible to find target");
        }
    }
}
