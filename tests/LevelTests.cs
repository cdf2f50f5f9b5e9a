/*
 * Checks two things: that loading a level scene fills the terrain, unit and object grids, and that
 * pathfinding over a level gives the right movement costs, paths and ranges. Each pathfinding test
 * first builds a small grid, because Pathfinding.SetLevel must run before any of its calculations.
 */
using System.Collections.Generic;
using System.Linq;
using Tiled2Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : Battle
{
    [Fact]
    public void LevelFileGivesTerrainCostsAndFindsUnitsAndObjects()
    {
        // The callback builds the scene's objects when LoadScene runs, so the map, the markers and
        // the controller all exist before the level is read back.
        SceneManager.RegisterScene("Sample", () =>
        {
            var map = new GameObject("Sample") { tag = "Level" }.AddComponent<TiledMap>();
            map.ReadMapAttributes(Resources.Load<TextAsset>("Levels/Sample").text);
            // A unit marker sits at cell (1,0) and an object marker at (0,0), so cell (0,0) has an
            // object but no unit.
            Marker("Unit", "Units", 1, 0);
            Marker("Object", "Objects", 0, 0);
            new GameObject("Controller").AddComponent<LevelController>();
        });
        SceneManager.LoadScene("Sample");

        ILevel level = Object.FindObjectOfType<LevelController>().Level;
        Terrain[,] terrain = level.TerrainInfo;
        Assert.Equal(new[] { TerrainType.forest, TerrainType.water, TerrainType.noType, TerrainType.shallowWater, TerrainType.grass, TerrainType.obstacle },
            new[] { terrain[0, 1], terrain[1, 1], terrain[2, 1], terrain[0, 0], terrain[1, 0], terrain[2, 0] }.Select(t => t.terrainType));
        // Both cells with 9999 (noType and obstacle) are impassable. Grass costs 1, and forest,
        // water and shallow water each cost 2.
        Assert.Equal(new[] { 2, 2, 9999, 2, 1, 9999 }, new[] { terrain[0, 1], terrain[1, 1], terrain[2, 1], terrain[0, 0], terrain[1, 0], terrain[2, 0] }.Select(t => t.distanceCost));
        Assert.Equal(20, terrain[0, 1].evasionRate);
        Assert.Equal(30, terrain[0, 0].evasionRate);
        Assert.Equal("Unit", level.UnitsInfo[1, 0].name);
        Assert.Equal("Object", level.ObjectsInfo[0, 0].name);
        Assert.Null(level.UnitsInfo[0, 0]);
        // Loading the scene also passes the same level to Pathfinding, so later path queries use
        // it without calling SetLevel again.
        Assert.Same(level, Pathfinding.level);
    }

    static void Marker(string name, string layer, int x, int y)
    {
        var marker = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        // The 0.5 offset puts the collider's centre in the middle of the cell whose lower-left
        // corner is the marker's position.
        marker.AddComponent<BoxCollider2D>().offset = new Vector2(0.5f, 0.5f);
        marker.transform.position = new Vector3(x, y, 0);
    }
}

public class PathfindingTests
{
    /// <summary>
    /// Rows from the top: '.' grass, 'w' water, 's' shallow water, 'm' mountain, '#' obstacle,
    /// 'u' grass with a unit on it.
    /// </summary>
    static ILevel Grid(params string[] rows)
    {
        var level = new LevelData(rows[0].Length, rows.Length, 2);
        level.TerrainInfo = new Terrain[level.Width, level.Height];
        level.UnitsInfo = new GameObject[level.Width, level.Height];
        level.ObjectsInfo = new GameObject[level.Width, level.Height];
        var kinds = new Dictionary<char, Terrain>
        {
            { '.', new Terrain { terrainType = TerrainType.grass, distanceCost = 1 } },
            { 'u', new Terrain { terrainType = TerrainType.grass, distanceCost = 1 } },
            { 'w', new Terrain { terrainType = TerrainType.water, distanceCost = 2 } },
            { 's', new Terrain { terrainType = TerrainType.shallowWater, distanceCost = 2 } },
            { 'm', new Terrain { terrainType = TerrainType.mountain, distanceCost = 2 } },
            { '#', new Terrain { terrainType = TerrainType.obstacle, distanceCost = 9999 } },
        };
        for (int y = 0; y < level.Height; y++)
        {
            for (int x = 0; x < level.Width; x++)
            {
                // Rows are written top first, so the index is flipped. With two rows, rows[1]
                // becomes y=0.
                char c = rows[level.Height - 1 - y][x];
                level.TerrainInfo[x, y] = kinds[c];
                // A 'u' cell has grass terrain, but the occupant placed on it blocks movement
                // through that cell.
                if (c == 'u') level.UnitsInfo[x, y] = new GameObject("Occupant");
            }
        }
        ILevel result = level;
        // Pathfinding keeps this level as the one all its later calculations use.
        Pathfinding.SetLevel(ref result);
        return result;
    }

    [Fact]
    public void DistanceCostsFollowTerrainAndTheUnitsAbilities()
    {
        Grid(".wsm.",
             "..#u.");
        var walker = new UnitStats();
        var swimmer = new UnitStats { canCrossWater = true, canWade = true, canCrossMountains = true };
        var flyer = new UnitStats { canFly = true };

        int[,] walked = Pathfinding.CalculateDistanceCostsMap(new Point(0, 0), walker);
        int[,] swum = Pathfinding.CalculateDistanceCostsMap(new Point(0, 0), swimmer);
        int[,] flown = Pathfinding.CalculateDistanceCostsMap(new Point(0, 0), flyer);

        Assert.Equal(new[] { 1, 9999, 9999, 9999, 9999 }, new[] { walked[1, 0], walked[1, 1], walked[2, 1], walked[3, 1], walked[4, 0] });
        // Entering a cell costs that cell's distanceCost. For the swimmer: (1,0)=1, then (1,1)=3,
        // (2,1)=5, (3,1)=7, (4,1)=8, (4,0)=9. The unit at (3,0) stays at 9999.
        Assert.Equal(new[] { 3, 5, 7, 9999, 9 }, new[] { swum[1, 1], swum[2, 1], swum[3, 1], swum[3, 0], swum[4, 0] });
        // A flyer pays 1 per step on every terrain, even over the obstacle at (2,0), so (4,1)
        // costs 5. The occupied cell (3,0) still blocks it.
        Assert.Equal(new[] { 2, 9999, 5 }, new[] { flown[1, 1], flown[3, 0], flown[4, 1] });
        Assert.Equal(2, flown[2, 0]);
    }

    [Fact]
    public void UnitPathGoesAroundObstaclesAndUnits()
    {
        Grid(".....",
             ".#u..",
             ".....");
        var stats = new UnitStats();

        int[,] costs = Pathfinding.CalculateDistanceCostsMap(new Point(0, 1), stats);
        Queue<Point> path = Pathfinding.CalculateUnitPath(new Point(0, 1), new Point(4, 1), costs);

        // The obstacle and the unit block the middle row, so the route goes through row 0 or row
        // 2. That takes 6 steps, and the path holds 7 points because it includes the start.
        Assert.Equal(6, costs[4, 1]);
        Assert.Equal(7, path.Count);
        Assert.Equal(new Point(0, 1), path.First());
        Assert.Equal(new Point(4, 1), path.Last());
        Assert.DoesNotContain(new Point(1, 1), path);
        Assert.DoesNotContain(new Point(2, 1), path);
        Assert.All(path.Zip(path.Skip(1)), step => Assert.True(Pathfinding.IsAdjacent(step.First, step.Second)));
    }

    [Fact]
    public void AreaMapsAreClippedToTheLevelAndRangeIsManhattan()
    {
        Grid("....",
             "....",
             "....");

        // Range 2 from the corner keeps (0,0),(1,0),(2,0),(0,1),(1,1),(0,2). That is 6 cells,
        // counting the centre.
        Assert.Equal(6, Pathfinding.AreaMapToRangePoints(Pathfinding.CalculateAreaMap(new Point(0, 0), 2)).Count);
        // Range 9 from (3,2) reaches every cell, so the result is clipped to all 12 cells of the
        // 4x3 grid.
        Assert.Equal(12, Pathfinding.AreaMapToRangePoints(Pathfinding.CalculateAreaMap(new Point(3, 2), 9)).Count);
        Assert.True(Pathfinding.IsInRange(new Point(0, 0), new Point(1, 2), 3));
        Assert.False(Pathfinding.IsInRange(new Point(0, 0), new Point(2, 2), 3));
        // Adjacency counts only the four orthogonal neighbours, so diagonal cells are not
        // adjacent.
        Assert.False(Pathfinding.IsAdjacent(new Point(1, 1), new Point(2, 2)));
    }
}
