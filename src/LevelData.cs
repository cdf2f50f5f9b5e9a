/*
 * Holds one level's grid: its size and layer count plus per-tile terrain, object and unit arrays
 * indexed [x, y], which the level loader fills after construction. InspectTile reads one cell of
 * each grid and writes a multi-line description to the scene's GameLog.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelData : ILevel
{
    public int Width { get; private set; }
    public int Height { get; private set; }
    public int LayerCount { get; private set; }
    /// <summary>
    /// These are set after construction, so the arrays are null until the loader assigns them.
    /// </summary>
    public Terrain[,] TerrainInfo { get; set; }
    public GameObject[,] UnitsInfo { get; set; }
    public GameObject[,] ObjectsInfo { get; set; }

    public LevelData(int width, int height, int layerCount)
    {
        Width = width;
        Height = height;
        LayerCount = layerCount;
    }

    /// <summary>
    /// The position must lie inside Width and Height, or the array reads throw
    /// IndexOutOfRangeException.
    /// </summary>
    public void InspectTile(Point position)
    {
        List<string> log = new List<string>();
        string log_prefix = "    ";
        log.Add($"Inspecting tile[{position.x},{position.y}]: ");

        Terrain terrainType = this.TerrainInfo[position.x, position.y];
        log.Add(string.Format("Type => {0} with evasion rate {1}% and distance cost {2}",
            terrainType.terrainType.ToString(), terrainType.evasionRate.ToString(), terrainType.distanceCost.ToString()));

        if(this.ObjectsInfo[position.x, position.y] != null)
        {
            // Any GameObject stored in this grid is expected to carry a BasicObject component.
            BasicObject basicObject = this.ObjectsInfo[position.x, position.y].GetComponent<BasicObject>();
            log.Add($"Has object => {basicObject.gameObject.name} of type {basicObject.objectType}");
        } 
        else log.Add($"No object");

        bool hasUnit = this.UnitsInfo[position.x, position.y] != null;
        if (hasUnit)
        {
            Dorrilix.IngameElements.Units.BasicUnit unit = this.UnitsInfo[position.x, position.y].GetComponent<Dorrilix.IngameElements.Units.BasicUnit>();
            string unitAttributes = string.Format("HP: {0} SP: {1} Mov: {2} Att: {3} Def: {4} Speed: {5}",
                unit.Stats.HP.ToString(), unit.Stats.SP.ToString(), unit.Stats.tileMovement.ToString(),
                unit.Stats.physicalAttack.ToString(), unit.Stats.physicalDefense.ToString(), unit.Stats.speed.ToString());

            log.Add($"Has unit => {unit.gameObject.name} of type {unit.unitType}");
            log.Add($"Unit attributes => {unitAttributes}");
        }
        else log.Add($"No unit");

        // noType tiles with no unit are also reported as obstacles.
        if(terrainType.distanceCost == LevelController.INFINITY && !hasUnit) {
            log.Add("This is some kind of obstacle.");
        }

        // The first entry is the header; every later one goes on its own line after four spaces of
        // indent, e.g. "Inspecting tile[2,3]: " followed by a new line with "    Type => grass
        // with evasion rate 0% and distance cost 1".
        string str = string.Empty;
        for(int i = 0; i<log.Count; i++)
        {
            if(i == 0)
            {
                str += log[i];
            } else { 
                string temp = log[i] = $"{System.Environment.NewLine}{log_prefix}{log[i]}";
                str += temp;
            }
        }
        // Find looks up the log object by name on each call, so a scene without an object named
        // "GameLog" makes this line throw.
        GameObject.Find("GameLog").GetComponent<GameLog>().LogEvent(str);
    }
}
