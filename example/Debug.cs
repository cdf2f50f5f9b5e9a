public static class DebugDump {
    public static void Dump() {
        var unit = Dorrilix.Core.Managers.GameManager.Instance.ActiveUnit;
        var map = Pathfinding.CalculateDistanceCostsMap(unit.position, unit);
        for (int y = map.GetLength(1)-1; y >= 0; y--) { var s = ""; for (int x = 0; x < map.GetLength(0); x++) s += (map[x,y] >= 9999 ? "  X" : map[x,y].ToString().PadLeft(3)); System.Console.WriteLine(s); }
        var lvl = Pathfinding.level;
        for (int y = lvl.Height-1; y >= 0; y--) { var s = ""; for (int x = 0; x < lvl.Width; x++) s += lvl.TerrainInfo[x,y].terrainType.ToString().Substring(0,3).PadLeft(4) + (lvl.UnitsInfo[x,y]!=null?"*":" "); System.Console.WriteLine(s); }
    }
}
