using UnityEngine;

/// <summary>
/// Displays debug information on each cell.
/// </summary>
class DebugCursor : MonoBehaviour
{
	public string GridPosition;
	public string WorldPosition;

    private ICursor cursor;

    private GameObject debugObject;

    /// <summary>
    /// Recovers some cursor information from the main game object, and instantiates the game objects used to display the tile information.
    /// </summary>
    public void Start()
    {
        // Needs an ICursor on the same GameObject; Update reads it every frame.
        cursor = this.gameObject.GetComponent<ICursor>();
        // The text object is parented to the cursor so it follows it.
        debugObject = new GameObject();
        debugObject.name = "DebugText";
        debugObject.transform.SetParent(this.gameObject.transform);
        debugObject.AddComponent<MeshRenderer>();
        debugObject.AddComponent<TextMesh>();
        TextMesh tm = debugObject.GetComponent<TextMesh>();
        tm.characterSize = 0.4f;
        tm.color = Color.red;
        debugObject.GetComponent<Renderer>().sortingLayerName = "BattleUI";
    }

    /// <summary>
    /// Updates the information to display, and updates the game object.
    /// </summary>
    public void Update()
    {
        GridPosition = cursor.Position.ToString();
        // Two decimals, e.g. 3.456 becomes "3.46". ToString uses the current culture, so the
        // separator may be a comma.
        WorldPosition = string.Format("{0},{1}", cursor.WorldPosition.x.ToString("0.00"), cursor.WorldPosition.y.ToString("0.00"));
        debugObject.GetComponent<TextMesh>().text = string.Format("Grid: {0}{1}World: {2}", GridPosition, System.Environment.NewLine, WorldPosition);
    }
}
