/*
 * Grid pathfinding over the current level's tiles, all static. CalculateDistanceCostsMap floods
 * outward from an origin with a priority queue, giving every tile its cheapest movement cost for a
 * unit's terrain abilities. CalculateUnitPath then takes that map and walks back a predecessor
 * chain to build the step-by-step route to a destination. CalculateAreaMap and its helpers answer
 * range questions by plain Manhattan distance, ignoring terrain. All of them read the shared
 * level, taken lazily from GameManager unless SetLevel replaced it, and Point supplies value
 * equality so tiles compare by coordinates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Priority_Queue;
using UnityEngine;
using Dorrilix.Core.Managers;
using Dorrilix.IngameElements.Units;

public static class Pathfinding {


    /// <summary>
    /// Sentinel for an unreachable or blocked tile; SumCosts keeps it from growing when added to.
    /// </summary>
    public const int INFINITY = 9999;

    #region Level
    private static ILevel _level;
    /// <summary>
    /// Fetched from GameManager on first read and cached; later changes to GameManager's level are
    /// not seen unless SetLevel replaces it.
    /// </summary>
    public static ILevel level {
        get
        {
            if (_level == null)
            {
                _level = GameManager.Instance.Level;
            }
            return _level;
        }
        private set { _level = value; }
    }

    public static void SetLevel(ref ILevel newLevel) {
        level = newLevel;
    }
    #endregion
    #region Path Calculation


    /// <summary>
    /// Expects distanceCostsMap from CalculateDistanceCostsMap for the same origin. Tiles are
    /// expanded in the order of their own cost, so each tile is first entered from its cheapest
    /// neighbour, which stays its predecessor.
    /// </summary>
    public static Queue<Point> CalculateUnitPath(Point origin, Point destiny, int[,] distanceCostsMap, int unitTileMovement = -1) {
        var path = new List<Point>();

        // Predecessor of each tile, the tile from which it was first discovered; only the origin
        // points to itself.
        var pathTiles = new Point[level.Width, level.Height];
        var tilesMap = InitializeVisitedTiledMap(level.Width, level.Height);
        var queue = new SimplePriorityQueue<Point>();

        // Writes into the caller's array, so the origin reads 0 there after this call.
        distanceCostsMap[origin.x, origin.y] = 0;
        pathTiles[origin.x, origin.y] = origin;
        tilesMap[origin.x, origin.y] = true;
        queue.Enqueue(origin, 0);

        Point activePoint;
        // Every in-bounds tile is discovered, even those at INFINITY cost; blocked tiles are
        // simply enqueued with priority 9999 and come out after all cheaper ones.
        while (queue.Count != 0) {

            //Retrieve next point with less cost
            activePoint = queue.Dequeue();

            // Stopping here is enough because destiny already has its predecessor recorded from
            // when it was discovered.
            if (activePoint == destiny) {
                break;
            }

            //Analyze neighbors
            var neighbors = GetNeighbors(activePoint);
            for (int i = 0; i < neighbors.Count; i++) {
                var point = neighbors[i];
                var cost = distanceCostsMap[point.x, point.y];

                // A tile's predecessor is fixed at first discovery and never revised later.
                if (!tilesMap[point.x, point.y]) {
                    tilesMap[point.x, point.y] = true;
                    queue.Enqueue(point, cost);
                    pathTiles[point.x, point.y] = activePoint;
                }
            }
        }
        activePoint = destiny;
        path.Add(activePoint);

        // With the default -1 the chain is followed back to origin; any other value skips it and
        // the queue holds only destiny.
        if (unitTileMovement == -1)
        {
            while (activePoint != origin)
            {
                activePoint = pathTiles[activePoint.x, activePoint.y];
                path.Add(activePoint);
            }
        }

        // The list was built destiny-first; reversing yields origin first, e.g. origin (0,0) to
        // (2,0) gives (0,0), (1,0), (2,0).
        path.Reverse();

        Queue<Point> newPath = new Queue<Point>(path);
        
        if (newPath == null)
            Debug.Log("path is null");

        return newPath;
    }

    /// <summary>
    /// Returns, for every tile, the cheapest summed entry cost from origin, where each step costs
    /// what CalculateCost gives for entering the next tile; the origin itself is 0.
    /// </summary>
    public static int[,] CalculateDistanceCostsMap(Point origin, UnitStats stats) {

        var costMap = InitializeDistanceCostsMap(level.Width, level.Height);

        var tilesMap = InitializeVisitedTiledMap(level.Width, level.Height);
        var queue = new SimplePriorityQueue<Point>();
        costMap[origin.x, origin.y] = 0;
        tilesMap[origin.x, origin.y] = true;
        queue.Enqueue(origin, 0);

        while (queue.Count != 0) {
            var current = queue.Dequeue();

            var neighbors = GetNeighbors(current);
            for (int i = 0; i < neighbors.Count; i++) {
                var next = neighbors[i];
                // Cost of reaching next through current, e.g. current at 2 plus an entry cost of 3
                // gives 5.
                var cost = SumCosts(costMap[current.x, current.y], CalculateCost(current, next, stats));

                // A tile is taken on first sight even at INFINITY, and re-enqueued whenever a
                // cheaper route appears, so costs keep improving until no tile can be lowered and
                // the queue drains.
                if (!tilesMap[next.x, next.y] ||
                    cost < costMap[next.x, next.y]) {

                    tilesMap[next.x, next.y] = true;
                    costMap[next.x, next.y] = cost;
                    queue.Enqueue(next, cost);
                }
            }
        }

        // Tiles never reached at a finite cost keep INFINITY.
        return costMap;
    }

    public static int[,] CalculateDistanceCostsMap(BasicUnit unit) {
        return CalculateDistanceCostsMap(unit.position, unit.Stats);
    }

    public static int[,] CalculateDistanceCostsMap(Point origin, BasicUnit unit) {
        return CalculateDistanceCostsMap(origin, unit.Stats);
    }

    /// <summary>
    /// Marks every tile within radius steps of origin by Manhattan distance, e.g. radius 1 at (0,0)
    /// marks (0,0), (1,0) and (0,1) only, since (1,1) is 2 away.
    /// </summary>
    public static bool[,] CalculateAreaMap(Point origin, int radius) {

        bool[,] areaMap = InitializeVisitedTiledMap(level.Width, level.Height);

        int limitX = level.Width - 1;
        int limitY = level.Height - 1;

        int rightLimit = origin.x + radius;
        int leftLimit = origin.x - radius;
        int topLimit = origin.y + radius;
        int bottomLimit = origin.y - radius;

        // Clamps the scanned square to the level bounds so indexing stays in range near edges.
        if (rightLimit >= limitX){
            rightLimit = limitX;
        }
        if (leftLimit <= 0){
            leftLimit = 0;
        }
        if (topLimit >= limitY){
            topLimit = limitY;
        }
        if (bottomLimit <= 0){
            bottomLimit = 0;
        }


        for (int i = leftLimit; i <= rightLimit; i++) {
            for (int j = bottomLimit; j <= topLimit; j++) {
                if (CalculateSimpleDistanceFromTwoPoints(origin, new Point(i, j)) <= radius)
                {
                    areaMap[i, j] = true;
                }
            }
        }
        return areaMap;
    }

    public static bool[,] CalculateAreaMap(int originX, int originY, int radius) {
        return CalculateAreaMap(new Point(originX, originY), radius);
    }

    /// <summary>
    /// Collects marked tiles column by column, x outer and y inner.
    /// </summary>
    public static List<Point> AreaMapToRangePoints(bool[,] areaMap)
    {
        var points = new List<Point>();

        for (int i = 0; i < areaMap.GetLength(0); i++)
        {
            for (int j = 0; j < areaMap.GetLength(1); j++)
            {
                if (areaMap[i, j])
                {
                    points.Add(new Point(i, j));
                }
            }
        }

        return points;
    }

    /// <summary>
    /// Builds the whole area map for active and scans it, so the answer matches CalculateAreaMap:
    /// Manhattan distance up to range, within level bounds.
    /// </summary>
    public static bool IsInRange(Point active, Point passive, int range)
    {
        return AreaMapToRangePoints(CalculateAreaMap(active, range)).Any((u) => u.x == passive.x && u.y == passive.y);
    }

    /// <summary>
    /// True only for the four orthogonal neighbours; a diagonal tile or active itself is not
    /// adjacent.
    /// </summary>
    public static bool IsAdjacent(Point active, Point passive)
    {
        return GetNeighbors(active).Any((u) => u.x == passive.x && u.y == passive.y);
    }
    #endregion

    #region Helpers
    //makeshift initializer for type arrays
    private static int[,] InitializeDistanceCostsMap(int width, int height) {

        // All cells start as INFINITY, the unreached value.
        var result = new int[width, height];

        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                result[i, j] = INFINITY;
            }
        }
        return result;
    }

    private static bool[,] InitializeVisitedTiledMap(int width, int height) {

        var result = new bool[width, height];

        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                result[i, j] = false;
            }
        }
        return result;
    }

    //AI Calculation functions
    private static int CalculateCost(Point current, Point next, UnitStats unitStats) {

            /*  Características
             * canCrossWater
             * canCrossMountains
             * canWade
             * canFly
             */


            bool canCrossWater = unitStats.canCrossWater;
            bool canCrossMountains = unitStats.canCrossMountains;
            bool canWade = unitStats.canWade;
            bool canFly = unitStats.canFly;

            // Cost of entering next, not of leaving current; INFINITY means the move is forbidden.
            var cost = INFINITY;

            // Any unit on the target tile blocks it, whatever the mover can do.
            if (level.UnitsInfo[next.x, next.y] != null)
            {
                return INFINITY;
            }

          var terrain = level.TerrainInfo[next.x, next.y];
          // Flying always costs 1. Otherwise water needs canCrossWater, shallow water canWade and
          // mountain canCrossMountains, each then paying the terrain's distanceCost; without the
          // ability the cost stays INFINITY. Other terrain charges distanceCost to all.
          switch (terrain.terrainType)
          {
              case TerrainType.water:
                  if (canFly)
                      cost = 1;
                  else if(canCrossWater) 
                      cost = terrain.distanceCost;
                  break;
              case TerrainType.shallowWater:
                  if (canFly)
                      cost = 1;
                  else if(canWade) 
                      cost = terrain.distanceCost;
                  break;
              case TerrainType.mountain:
                  if (canFly)
                      cost = 1;
                  else if(canCrossMountains) 
                      cost = terrain.distanceCost;
                  break;
              default:
                  if (canFly)
                      cost = 1;
                  else
                      cost = terrain.distanceCost;
                  break;
          }

            return cost;
		}

        //Only used for Area check
        private static int CalculateSimpleDistanceFromTwoPoints(Point origin, Point destiny) {

            // Manhattan distance, e.g. (1,1) to (3,4) is 2 + 3 = 5.
            var travelingHorizontally = Mathf.Abs(destiny.x - origin.x);
            var travelingVertically = Mathf.Abs(destiny.y - origin.y);

            return travelingHorizontally + travelingVertically;
        }


        /// <summary>
        /// Any INFINITY operand yields INFINITY, e.g. 2 plus INFINITY stays 9999 rather than 10001;
        /// otherwise plain addition.
        /// </summary>
        private static int SumCosts(int a, int b) {
            int result;
            if (a == INFINITY || b == INFINITY) {
                result = INFINITY;
            } else {
                result = a + b;
            }
            return result;
        }


        /// <summary>
        /// Returns the in-bounds orthogonal neighbours in the order x+1, y-1, x-1, y+1; a tile on
        /// an edge gets three, a corner two.
        /// </summary>
        public static List<Point> GetNeighbors(Point origin) {

            var neighbors = new List<Point>();

            var left = (origin.x - 1);
            var right = (origin.x + 1);
            var bot = (origin.y + 1);
            var top = (origin.y - 1);

            int limitX, limitY;

            // If the level resolves to null, only the lower bound of 0 limits neighbours.
            if (level != null) {
                limitX = (level.Width - 1);
                limitY = (level.Height - 1);
            } else {
                limitX = INFINITY;
                limitY = INFINITY;
            }

            //Neighbor evaluation
            //North
            if (right <= limitX)
                neighbors.Add(new Point(right, origin.y));

            //South 
            if (top >= 0)
                neighbors.Add(new Point(origin.x, top));

            //West
            if (left >= 0)
                neighbors.Add(new Point(left, origin.y));

            //East
            if (bot <= limitY)
                neighbors.Add(new Point(origin.x, bot));

            return neighbors;
        }

        /// <summary>
        /// Same four neighbours in the same order, additionally kept within the given inclusive
        /// window; upperLimit caps y+1 and bottomLimit caps y-1.
        /// </summary>
        private static List<Point> GetNeighbors(Point origin, LevelData level, int leftLimit, int rightLimit, int upperLimit, int bottomLimit) {

            var neighbors = new List<Point>();

            var left = (origin.x - 1);
            var right = (origin.x + 1);
            var bot = (origin.y + 1);
            var top = (origin.y - 1);

            var limitX = (level.Width - 1);
            var limitY = (level.Height - 1);

            //Neighbor evaluation
            //North
            if (right <= limitX &&
                right <= rightLimit) {
                neighbors.Add(new Point(right, origin.y));
            }

            //South 
            if (top >= 0 &&
                top >= bottomLimit) {
                neighbors.Add(new Point(origin.x, top));
            }

            //West
            if (left >= 0 &&
                left >= leftLimit) {
                neighbors.Add(new Point(left, origin.y));
            }

            //East
            if (bot <= limitY &&
                bot <= upperLimit) {
                neighbors.Add(new Point(origin.x, bot));
            }

            return neighbors;
        }
    #endregion
    }

    /// <summary>
    /// Mutable grid coordinate with value equality, so tiles found separately compare and hash as
    /// equal when x and y match.
    /// </summary>
    public class Point {
        public int x;
        public int y;

        /// <summary>
        /// Lets a Point be passed where a Vector2 is expected, using raw grid coordinates.
        /// </summary>
        public static implicit operator Vector2(Point p) {
            return (new Vector2(p.x, p.y));
        }

    public Point() {
    }

    public Point(Point p) {
        x = p.x;
        y = p.y;
    }

    public Point(int posX, int posY) {
            x = posX;
            y = posY;
        }

        public override bool Equals(System.Object obj) {
            // If parameter is null return false.
            if (obj == null) {
                return false;
            }

            // If parameter cannot be cast to Point return false.
            Point p = obj as Point;
            if ((object)p == null) {
                return false;
            }

            // Return true if the fields match:
            return (x == p.x) && (y == p.y);
        }

        public bool Equals(Point p) {
            // If parameter is null return false:
            if ((object)p == null) {
                return false;
            }

            // Return true if the fields match:
            return (x == p.x) && (y == p.y);
        }

        /// <summary>
        /// Equal points always hash alike; different ones can collide, e.g. (1,2) and (2,1) both
        /// give 3.
        /// </summary>
        public override int GetHashCode() {
            return x ^ y;
        }

        /// <summary>
        /// Compares coordinates, not references, so activePoint == destiny in CalculateUnitPath
        /// holds for separately built Points; two nulls are equal.
        /// </summary>
        public static bool operator ==(Point a, Point b) {
            if (System.Object.ReferenceEquals(a, b)) {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null)) {
                return false;
            }

            // Return true if the fields match:
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Point a, Point b) {
            return !(a == b);
        }

        public override string ToString() {
            return ("(X:" + x + ", Y:" + y + ")");
        }

    }
