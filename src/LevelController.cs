/*
 * Builds the battle grid for the scene's level. The name of the object tagged "Level" selects an
 * XML map under Resources/Levels, which is parsed into a LevelData holding per-tile terrain and,
 * for multi-layer maps, the objects and units found by physics probes at each tile centre. Awake
 * starts the chain LoadLevel → DeserialiseLevel → InitialiseLevelObject, and
 * SetBackgroundTerrainType and SetForegroundTerrainType resolve each tile. The level is cached in
 * Level and handed to Pathfinding, while the scene's TiledMap is cached in TiledLevel and handed
 * to Projection.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Tiled2Unity;
using UnityEngine;
using Dorrilix.Core.Managers;

public class LevelController : GameManagerComponent, ILevelController
{
    /// <summary>
    /// Cached by LoadTiledLevel; once set, later calls return it without searching the scene.
    /// </summary>
    public TiledMap TiledLevel { get; private set; }
    /// <summary>
    /// Assigned only at the very end of DeserialiseLevel, so it stays null if parsing throws;
    /// LoadLevel returns it directly once set.
    /// </summary>
    public ILevel Level { get; private set; }
    public const int INFINITY = 9999; //its an acceptable value as tiles cost cant be 0 or negative

    private void Awake()
    {
        LoadLevel(GetLevelName());
    }

	public string GetLevelName()
	{
		// Returns null when no object carries the tag, which LoadLevel then treats as an invalid
		// name.
		return GameObject.FindGameObjectWithTag("Level")?.name;
	}

    public ILevel LoadLevel(string levelName)
    {
        // Null or empty names end loading early with null, leaving Level, Projection and
        // Pathfinding untouched.
        if (string.IsNullOrEmpty(levelName))
        {
            Debug.Log("Level name is not valid.");
            return null;
        }
        if (Level != null)
        {
            return Level;
        }
        // Any exception from parsing is only logged here, and loading goes on to the tiled map
        // setup.
        try {
            DeserialiseLevel(levelName);
        } catch (Exception e) {
            Debug.Log(e.Message);
        }

        TiledMap tiledLevel = LoadTiledLevel();
        if(tiledLevel)
            Projection.SetTiledLevel(tiledLevel);
        else
            Debug.Log("Couldn't find tiled level: offsets have not been set up");

        ILevel level = DeserialiseLevel(levelName);
        Pathfinding.SetLevel(ref level);
        return level;
    }
    
    public TiledMap LoadTiledLevel()
    {
        if (TiledLevel != null)
            return TiledLevel;

        try
        {
            // FindGameObjectWithTag returns null when nothing is tagged, so the GetComponent call
            // throws and lands in the catch below.
            TiledLevel = GameObject.FindGameObjectWithTag("Level").GetComponent<TiledMap>();
            return TiledLevel;
        }
        catch (NullReferenceException e)
        {
            Debug.LogError(string.Format("Couldn't load tiled level: {0}", e.Message));
            return null;
        }
    }

    private LevelData DeserialiseLevel(string levelName)
    {
        string levelPath = "Levels/" + levelName;
        XmlDocument doc = new XmlDocument();
        // A null XmlResolver stops the parser from fetching external DTDs or entities that the map
        // file references.
        doc.XmlResolver = null;
        TextAsset levelInfo = Resources.Load<TextAsset>(levelPath);

        try
        {
            // Resources.Load gives null for a missing asset, so reading .text throws; the catch
            // rethrows it unchanged for the caller to handle.
            doc.LoadXml(levelInfo.text);
        }
        catch (NullReferenceException)
        {
            throw;
        }

        // The three grids are indexed [x, y] and sized Width by Height, so every later write must
        // stay inside those bounds.
        LevelData gameLevel = InitialiseLevelObject(levelName, doc);
        gameLevel.TerrainInfo = new Terrain[gameLevel.Width, gameLevel.Height];
        gameLevel.ObjectsInfo = new GameObject[gameLevel.Width, gameLevel.Height];
        gameLevel.UnitsInfo = new GameObject[gameLevel.Width, gameLevel.Height];

        // With a single layer only terrain is read; the object and unit grids keep their default
        // null entries.
        if (gameLevel.LayerCount == 1)
        {
            int coordX, coordY;
            coordX = 0;
            // Tiled lists tiles row by row from the top, while y grows upward here, so filling
            // starts at the top row. With Width 3 and Height 2, tiles 1–3 go to (0,1),(1,1),(2,1)
            // and tiles 4–6 to (0,0),(1,0),(2,0).
            coordY = gameLevel.Height - 1;

            XmlNodeList backgroundAttributes = doc.SelectNodes("/map/layer[@name='background']/data/tile");

            foreach (XmlNode backgroundTerrainType in backgroundAttributes)
            {
                string tileGID = backgroundTerrainType.Attributes["gid"].Value;
                gameLevel.TerrainInfo[coordX, coordY] = SetBackgroundTerrainType(tileGID, doc);
                if (coordX < gameLevel.Width - 1)
                {
                    coordX++;
                }
                else
                {
                    // After the bottom-right cell both counters stop moving, so any extra tile
                    // entries keep overwriting cell (Width-1, 0).
                    if (coordY > 0)
                    {
                        coordY--;
                        coordX = 0;
                    }
                }
            }
        }   
        else
        {
            int coordX, coordY;
            coordX = 0;
            coordY = gameLevel.Height - 1;

            XmlNodeList backgroundAttributes = doc.SelectNodes("/map/layer[@name='background']/data/tile");

            foreach (XmlNode backgroundTerrainType in backgroundAttributes)
            {
                string tileGID = backgroundTerrainType.Attributes["gid"].Value;
                gameLevel.TerrainInfo[coordX, coordY] = SetBackgroundTerrainType(tileGID, doc);
                if (coordX < gameLevel.Width - 1)
                {
                    coordX++;
                }
                else
                {
                    if (coordY > 0)
                    {
                        coordY--;
                        coordX = 0;
                    }
                }
            }

            // The foreground is walked in the same top-down order, so each entry lines up with the
            // background cell it sits on.
            XmlNodeList foregroundAttributes = doc.SelectNodes("/map/layer[@name='foreground']/data/tile");

            coordX = 0;
            coordY = gameLevel.Height - 1;

            foreach (XmlNode foregroundTerrainType in foregroundAttributes)
            {
                string tileGID;
                // Empty foreground cells have no gid; "0" becomes tile id -1, which normally
                // matches no tileset entry and so keeps the background terrain.
                if (foregroundTerrainType.Attributes["gid"] != null)
                    tileGID = foregroundTerrainType.Attributes["gid"].Value;
                else
                    tileGID = "0";

                // The result replaces the cell, so a foreground terrain fully overrides the
                // background values rather than adding to them.
                gameLevel.TerrainInfo[coordX, coordY] = SetForegroundTerrainType(tileGID, gameLevel.TerrainInfo[coordX, coordY], doc);

                if (coordX < gameLevel.Width - 1)
                {
                    coordX++;
                }
                else
                {
                    if (coordY > 0)
                    {
                        coordY--;
                        coordX = 0;
                    }
                }
            }

            // Objects and units are found by probing the physics scene at each tile centre, column
            // by column.
            coordX = 0;

            while (coordX < gameLevel.Width)
            {
                coordY = 0;
                while (coordY < gameLevel.Height)
                {
                    int layermaskObjects = 1 << LayerMask.NameToLayer("Objects");
                    // A ray with zero direction reports only a collider overlapping its origin, so
                    // this tests the centre of a one-unit tile with the grid at the world origin;
                    // depths -1 to 10 limit which colliders count.
                    RaycastHit2D objectHit = Physics2D.Raycast(new Vector2(coordX + 0.5f, coordY + 0.5f), Vector2.zero, Mathf.Infinity, layermaskObjects, -1, 10);
                    // bit shifft layermask
                    if (objectHit.collider == null)
                    {
                        gameLevel.ObjectsInfo[coordX, coordY] = null;
                    }
                    else
                    {
                        gameLevel.ObjectsInfo[coordX, coordY] = objectHit.collider.gameObject;
                    }

                    int layermaskUnits = 1 << LayerMask.NameToLayer("Units");
                    RaycastHit2D unitHit = Physics2D.Raycast(new Vector2(coordX + 0.5f, coordY + 0.5f), Vector2.zero, Mathf.Infinity, layermaskUnits, -1, 10);
                    // bit shifft layermask
                    if (unitHit.collider == null)
                    {
                        gameLevel.UnitsInfo[coordX, coordY] = null;
                    }
                    else
                    {
                        gameLevel.UnitsInfo[coordX, coordY] = unitHit.collider.gameObject;
                    }
                    coordY++;
                }
                coordX++;
            }
        }

        // explicitly overrides the instance of the xmldocument to make it eliglible for garbage collection
        doc = null;
        
        // calls the garbage collector directly to try to make some space in the memory and improves performance 
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        Level = gameLevel;
        return gameLevel;
    }

    /// <summary>
    /// Starts from an impassable noType tile with INFINITY cost and 0 evasion, which is returned
    /// whenever the tileset gives the tile no Terrain property.
    /// </summary>
    private Terrain SetBackgroundTerrainType(string tileGID, XmlDocument levelXMLFile)
    {
        Terrain newTerrain = new Terrain();

        newTerrain.terrainType = TerrainType.noType;
        newTerrain.distanceCost = INFINITY;
        newTerrain.evasionRate = 0;

        // Map gids are one higher than tileset ids here, e.g. gid 5 looks up tile id 4; a
        // non-numeric gid makes int.Parse throw FormatException.
        int tileId = int.Parse(tileGID) - 1;
        string type = "";

        // selects terrain type for layer below
        string xPathExpression = "/map/tileset/tile[@id='" + tileId + "']/properties/property[@name='Terrain']/@value";
        try
        {
            type = levelXMLFile.SelectSingleNode(xPathExpression).Value;
        }
        catch (NullReferenceException)
        {
            return newTerrain;
        }

        // Names match case-sensitively; any other value, including a foreground-only one such as
        // "Forest", falls to default and keeps the impassable noType values. Distance cost is per
        // tile and evasion a percentage, e.g. Water costs 2 with 20% evasion.
        switch (type)
        {
            case "Grass":
                newTerrain.terrainType = TerrainType.grass;
                newTerrain.distanceCost = 1;
                newTerrain.evasionRate = 0;
                break;
            case "Water":
                newTerrain.terrainType = TerrainType.water;
                newTerrain.distanceCost = 2;
                newTerrain.evasionRate = 20;
                break;
            case "ShallowWater":
                newTerrain.terrainType = TerrainType.shallowWater;
                newTerrain.distanceCost = 2;
                newTerrain.evasionRate = 30;
                break;
            case "Mud":
                newTerrain.terrainType = TerrainType.mud;
                newTerrain.distanceCost = 2;
                newTerrain.evasionRate = 10;
                break;
            case "Dirt":
                newTerrain.terrainType = TerrainType.dirt;
                newTerrain.distanceCost = 1;
                newTerrain.evasionRate = 5;
                break;
            case "Sand":
                newTerrain.terrainType = TerrainType.sand;
                newTerrain.distanceCost = 1;
                newTerrain.evasionRate = 10;
                break;
            case "Rock":
                newTerrain.terrainType = TerrainType.rock;
                newTerrain.distanceCost = 1;
                newTerrain.evasionRate = 5;
                break;
            case "Road":
                newTerrain.terrainType = TerrainType.road;
                newTerrain.distanceCost = 1;
                newTerrain.evasionRate = 0;
                break;
            default:
                break;
        }

        return newTerrain;
    }

    /// <summary>
    /// Unlike the background version, a tile without a Terrain property returns the current terrain
    /// unchanged, so empty foreground cells don't alter the map.
    /// </summary>
    private Terrain SetForegroundTerrainType(string tileGID, Terrain currentTileTerrainType, XmlDocument levelXMLFile)
    {
        Terrain newTerrain = new Terrain();

        newTerrain.terrainType = TerrainType.noType;
        newTerrain.distanceCost = INFINITY;
        newTerrain.evasionRate = 0;

        int tileId = int.Parse(tileGID) - 1;
        string type = "";

        // selects terrain type for the layer above
        string xPathExpression = "/map/tileset/tile[@id='" + tileId + "']/properties/property[@name='Terrain']/@value";
        try
        {
            type = levelXMLFile.SelectSingleNode(xPathExpression).Value;
        }
        catch (NullReferenceException)
        {
            return currentTileTerrainType;
        }

        // A foreground tile whose Terrain value isn't listed here, such as "Grass", falls to
        // default and replaces the background with impassable noType.
        switch (type)
        {
            case "Forest":
                newTerrain.terrainType = TerrainType.forest;
                newTerrain.distanceCost = 2;
                newTerrain.evasionRate = 20;
                break;
            case "Mountain":
                newTerrain.terrainType = TerrainType.mountain;
                newTerrain.distanceCost = 2;
                newTerrain.evasionRate = 30;
                break;
            case "Bridge":
                newTerrain.terrainType = TerrainType.bridge;
                newTerrain.distanceCost = 1;
                newTerrain.evasionRate = 0;
                break;
            case "Obstacle":
                newTerrain.terrainType = TerrainType.obstacle;
                newTerrain.distanceCost = INFINITY;
                newTerrain.evasionRate = 0;
                break;
            default:
                break;
        }
        return newTerrain;
    }

    private LevelData InitialiseLevelObject(string levelName, XmlDocument levelXml)
    {
        try
        {
            // Width and height come from the root map attributes; the layer count is the number of
            // layer elements and picks the branch taken in DeserialiseLevel.
            int width = int.Parse(levelXml.SelectSingleNode("/map/@width").Value);
            int height = int.Parse(levelXml.SelectSingleNode("/map/@height").Value);
            int layerCount = levelXml.SelectNodes("/map/layer").Count;

            return new LevelData(width, height, layerCount);
        }
        catch (NullReferenceException)
        {
            // A missing attribute makes Value throw; the error is logged and rethrown, so
            // DeserialiseLevel stops before sizing any grid.
            Debug.LogError("Level" + levelName + "is empty or doesn't exist");
            throw;
        }
    }
    public void ShowVirtualGrid() {
    }
}
