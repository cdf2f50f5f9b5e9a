/// <summary>
/// One tile of the level grid: its kind, the cost of entering it and the evasion it grants.
/// </summary>
public struct Terrain
{
    public TerrainType terrainType;
    public int distanceCost;
    public int evasionRate;
}
