/*
 * Unit tests for skill-area shapes and charge rules, each building components on bare GameObjects
 * without loading a scene. Shape tests read the tiles a PassiveSkillArea builds. OrientationProbe
 * hands CalculateOrientation a FixedCursor parked on a chosen tile. ChargeProbe swaps the
 * pathfinding map for one the test sets, so GetChargeTarget works on known costs.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrilix.Areas;
using Dorrilix.IngameElements.Units;
using UnityEngine;
using Xunit;

public class AreaTests
{
    static PassiveSkillArea Area() { return new GameObject("Area").AddComponent<PassiveSkillArea>(); }

    /// <summary>
    /// Tuples compare by value and a set ignores order, so shape checks pass whatever order the
    /// tiles are built in.
    /// </summary>
    static HashSet<(int, int)> Set(List<Point> tiles) { return new HashSet<(int, int)>(tiles.Select(t => (t.x, t.y))); }

    [Fact]
    public void ShapesBuildTheirTilesAndRejectBadSizesOrOrientations()
    {
        PassiveSkillArea area = Area();

        // Size 3 about (5,5) covers x and y from 4 to 6, so 3 × 3 = 9 tiles, corners (4,4) and
        // (6,6) included.
        area.BuildSquareArea(new Point(5, 5), 3);
        Assert.Equal(9, area.Tiles.Count);
        Assert.Contains((4, 4), Set(area.Tiles));
        Assert.Contains((6, 6), Set(area.Tiles));

        // 13 matches the tiles within two steps of the centre (1+3+5+3+1); size 3 gives the centre
        // and its four neighbours.
        Assert.Equal(13, area.GetStarArea(new Point(5, 5), 5).Count);
        Assert.Equal(new HashSet<(int, int)> { (5, 5), (4, 5), (6, 5), (5, 4), (5, 6) }, Set(area.GetStarArea(new Point(5, 5), 3)));

        area.BuildLineArea(new Point(2, 2), 3, Orientation.west);
        Assert.Equal(new[] { (2, 2), (1, 2), (0, 2) }, area.Tiles.Select(t => (t.x, t.y)));
        Assert.Equal(AreaMovement.pivot, area.AreaMovement);

        area.BuildConeArea(new Point(0, 0), 2, Orientation.north);
        // The cone leaves out its origin: one tile one step north, then three tiles across at two
        // steps.
        Assert.Equal(new HashSet<(int, int)> { (0, 1), (0, 2), (-1, 2), (1, 2) }, Set(area.Tiles));

        Assert.Throws<InvalidSizeError>(() => area.BuildSquareArea(new Point(0, 0), 2));
        Assert.Throws<InvalidSizeError>(() => area.GetStarArea(new Point(0, 0), 4));
        Assert.Throws<InvalidParameterError>(() => area.BuildLineArea(new Point(0, 0), 3, Orientation.none));
        Assert.Throws<InvalidParameterError>(() => area.BuildConeArea(new Point(0, 0), 3, Orientation.none));
    }

    class FixedCursor : ICursor
    {
        public Point Position { get; set; }
        public Point PreviousPosition { get { return Position; } }
        public Vector2 WorldPosition { get { return Position; } }
        public void ChangePosition(Point newPosition) { Position = newPosition; }
        public void EnableCursor() { }
        public void DisableCursor() { }
        public void LockPosition() { }
        public void UnlockPosition() { }
        public void SetCursorColorByPlayer(string player) { }
        public void SetCursorUnderPlayerControl(string playerTag, PlayerType playerType) { }
    }

    class OrientationProbe : SkillArea
    {
        public Orientation Towards(Point origin, int x, int y)
        {
            return CalculateOrientation(origin, new FixedCursor { Position = new Point(x, y) });
        }
    }

    [Fact]
    public void SkillAreaFacesTheQuarterTheCursorIsIn()
    {
        var probe = new GameObject("Probe").AddComponent<OrientationProbe>();
        var origin = new Point(5, 5);

        Assert.Equal(Orientation.north, probe.Towards(origin, 5, 8));
        Assert.Equal(Orientation.east, probe.Towards(origin, 7, 5));
        Assert.Equal(Orientation.south, probe.Towards(origin, 5, 2));
        Assert.Equal(Orientation.west, probe.Towards(origin, 3, 5));
        // Diagonals break ties: up-right gives east and down-left gives south.
        Assert.Equal(Orientation.east, probe.Towards(origin, 6, 6));
        Assert.Equal(Orientation.south, probe.Towards(origin, 4, 4));
    }

    static BasicUnit UnitAt(int x, int y)
    {
        var unit = new GameObject("Unit").AddComponent<BasicUnit>();
        unit.transform.position = new Vector3(x, y, 0);
        return unit;
    }

    class ChargeProbe : ChargeArea
    {
        public int[,] Map;
        /// <summary>
        /// Lets GetChargeTarget read the map the test puts in Map.
        /// </summary>
        public override int[,] GetPathFindingMap(BasicUnit unit) { return Map; }
    }

    [Fact]
    public void ChargeFollowsAStraightLineAndPushesOnlyIntoAFreeTile()
    {
        var charge = new GameObject("Charge").AddComponent<ChargeProbe>();
        charge.MovingTowards = Orientation.east;
        BasicUnit caster = UnitAt(1, 1), target = UnitAt(4, 1);
        var map = new int[6, 3];
        // Only (5,1) is blocked, at cost 9999.
        map[5, 1] = 9999;

        // The path holds only the tiles strictly between caster (1,1) and target (4,1).
        Assert.Equal(new[] { new Point(2, 1), new Point(3, 1) }, charge.GetStraightLinePath(caster, target, map));
        Assert.Throws<System.Exception>(() => charge.GetStraightLinePath(caster, UnitAt(4, 2), map));
        // The push goes east: from (4,1) the target would land on the blocked (5,1), from (3,1) on
        // the free (4,1), and from (5,1) on (6,1), past the six-column map.
        Assert.False(charge.CheckTargetCanBeMoved(target, map));
        Assert.True(charge.CheckTargetCanBeMoved(UnitAt(3, 1), map));
        Assert.False(charge.CheckTargetCanBeMoved(UnitAt(5, 1), map));
        Assert.True(charge.CheckTargetCanBeReached(charge.GetStraightLinePath(caster, target, map), map));
        Assert.False(charge.CheckTargetCanBeReached(new Queue<Point>(new[] { new Point(4, 1), new Point(5, 1) }), map));

        charge.Map = new int[6, 3];
        charge.Caster = caster;
        charge.Targets = new List<BasicUnit> { UnitAt(5, 1), target };
        // Both targets lie east on row 1 and the map is free; the unit at (4,1) is picked though
        // listed second, the nearer one to the caster at (1,1).
        Assert.Same(target, charge.GetChargeTarget());
    }
}
