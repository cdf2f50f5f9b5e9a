/*
 * Builds the battle scene when it is loaded. Register stores a builder under the scene name. The
 * builder reads the level XML from Resources and copies its map attributes into a TiledMap
 * component. Each Tiled object becomes an instance of the prefab named by its group and type,
 * placed on its grid tile, and units also get a root object and a side taken from their name. The
 * fixed battle prefabs come last, with the AI flag and cursor mode given to Register passed on to
 * the game manager and HUD.
 */
using System.Xml.Linq;
using Tiled2Unity;
using UnityEngine;
using Dorrilix.IngameElements.Units;

/// <summary>
/// Builds the battle scene as a Unity scene would hold it: the level, the units and objects the
/// level file places, and the scene parts from Resources/Prefabs/Battle.
/// </summary>
public static class BattleScene
{
    public const string SceneName = "Battle";
    public const string LevelName = "Level01";

    public static void Register(bool aiPlayer, bool isometric)
    {
        UnityEngine.SceneManagement.SceneManager.RegisterScene(SceneName, () => Build(aiPlayer, isometric));
    }

    static void Build(bool aiPlayer, bool isometric)
    {
        string levelXml = Resources.Load<TextAsset>("Levels/" + LevelName).text;
        var level = new GameObject(LevelName) { tag = "Level" };
        TiledMap map = level.AddComponent<TiledMap>();
        map.ReadMapAttributes(levelXml);

        // Tiled places objects in pixels from the top-left corner; the grid counts rows from the
        // bottom.
        foreach (XElement group in XElement.Parse(levelXml).Elements("objectgroup"))
        {
            foreach (XElement placed in group.Elements("object"))
            {
                string name = (string)placed.Attribute("name");
                // Integer division snaps pixels to a tile and the row is flipped: with 32-pixel
                // tiles on a map 10 tiles high, an object at x 64, y 96 lands on tile (2, 6).
                var tile = new Vector3((int)placed.Attribute("x") / map.TileWidth, map.NumTilesHigh - 1 - (int)placed.Attribute("y") / map.TileHeight, 0);
                GameObject item = Place(string.Format("Prefabs/{0}/{1}", group.Attribute("name").Value, placed.Attribute("type").Value));
                item.name = name;
                BasicUnit unit = item.GetComponent<BasicUnit>();
                if (unit != null)
                {
                    // A unit goes under a new root placed on its tile; setting the unit's world
                    // position to the same tile below leaves it at zero offset from that root.
                    var parent = new GameObject(name + "_Root");
                    parent.transform.position = tile;
                    item.transform.SetParent(parent.transform, false);
                    // Any name that does not start with player1 makes the unit player 2.
                    unit.PlayerType = name.StartsWith("player1") ? PlayerType.player1 : PlayerType.player2;
                    item.tag = unit.PlayerType == PlayerType.player1 ? "P1" : "P2";
                }
                item.transform.position = tile;
            }
        }

        Place("Prefabs/Battle/GameManager").GetComponent<TurnController>().EnableAIPlayers = aiPlayer;
        Place("Prefabs/Battle/HudManager").GetComponent<CursorController>().Mode = isometric ? GameMode.Isometric : GameMode.Orthogonal;
        Place(isometric ? "Prefabs/Battle/IsometricCursor" : "Prefabs/Battle/OrthogonalCursor");
        Place("Prefabs/Battle/MainCamera").transform.position = new Vector3(map.NumTilesWide / 2f, map.NumTilesHigh / 2f, -1);
        Place("Prefabs/Battle/CameraManager");
        Place("Prefabs/Battle/GameLog");
        Place("Prefabs/Battle/BattleOverlayCanvas");
        Place("Prefabs/Battle/BattleMenuCanvas");
    }

    static GameObject Place(string prefabPath)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject placed = Object.Instantiate(prefab);
        // Instantiate names the copy with (Clone) appended; this resets it to the prefab's plain
        // name.
        placed.name = prefab.name;
        return placed;
    }
}
