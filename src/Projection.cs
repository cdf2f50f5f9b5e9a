/*
 * Converts grid Points to world positions for a Tiled map rendered as a staggered grid.
 * SetTiledLevel must run first: it stores the map that PointToStaggeredCoordinate reads tile sizes
 * from and sets the shared offset state that HasOffset and GetOffset report.
 */
using System.Collections.Generic;
using Priority_Queue;
using Tiled2Unity;
using UnityEngine;

public static class Projection {

    private static bool offsetsActive;
    private static float offSetX = 0;
    private static float offSetY = 0;

    private static TiledMap tiledLevel;

    /// <summary>
    /// A staggered-odd map sets both offsets to 1; any other map clears them.
    /// </summary>
    public static void SetTiledLevel(TiledMap map) {
        tiledLevel = map;

        if (tiledLevel.Orientation == TiledMap.MapOrientation.Staggered &&
            tiledLevel.StaggerIndex == TiledMap.StaggerIndexEnum.StaggerOdd)
        {
            offsetsActive = true;
            offSetX = 1;
            offSetY = 1;
		} else {
            offsetsActive = false;
            offSetX = 0;
            offSetY = 0;
        }
    }

    public static bool HasOffset() {
        return offsetsActive;
    }

    /// <summary>
    /// Returns a new two-element array, x then y, so callers cannot change the stored offsets
    /// through it.
    /// </summary>
    public static float[] GetOffset() {
        return new float[] { offSetX, offSetY };
    }

    public static List<Vector2> PointListToStaggeredCoordinates(List<Point> points) {

        var worldPositions = new List<Vector2>();

        foreach (var point in points) {
            var worldPoint = PointToStaggeredCoordinate(point);
            worldPositions.Add(worldPoint);
        }

        return worldPositions;
    }

    public static Vector2 PointToStaggeredCoordinate(Point point) {

               // world pos     +   offset (if there is one)    
        float xCoord = (point.x * tiledLevel.TileWidth) + ((point.y % 2) * (tiledLevel.TileWidth / 2));

        //tileworld position/ (32) + (1/2 because is staggered)
        float yCoord = (point.y * (tiledLevel.TileHeight / 2));


        // Converts pixels to units at 32 pixels each, then adds the map offset. E.g. 64 by 32
        // tiles, point (2,3), no offset: x = (128 + 32) / 32 = 5, y = 48 / 32 = 1.5; odd rows
        // shift half a tile right.
        xCoord = xCoord / 32 + offSetX;
        yCoord = yCoord / 32 + offSetY;

        return new Vector2(xCoord, yCoord);
    }

    public static Vector2 SnapVectorToStaggeredCoordinate(Vector2 worldPosition) {

        float xCoord;
        float yCoord;
            yCoord = worldPosition.y;

            xCoord = worldPosition.x;

        return new Vector2(xCoord, yCoord);

    }
}
