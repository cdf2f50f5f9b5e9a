/*
 * Finds the scene's "Cursor" object on Awake and uses its isometric or orthogonal component to
 * match Mode. Exposes the cursor's grid position, the active player's tag and the level's maximum
 * indices.
 */
using UnityEngine;
using UnityEngine.UI;

using Dorrilix.Core.Dependencies;

public class CursorController : GameManagerLoader, ICursorController {

    public GameObject CursorGO { get; set; }
    public ICursor Cursor { get; set; }
    public GameMode Mode;
    /// <summary>
    /// The setter ignores its value; the position is always read live from Cursor.
    /// </summary>
    public Point CursorPosition { get { return Cursor.Position; } private set { } }
    
    void Awake () {
        ReferenceGameManager();
        CursorGO = GameObject.Find("Cursor");       

        if (Mode == GameMode.Isometric) {
            Cursor = CursorGO.GetComponent<IsometricCursor>();
        } else {
            Cursor = CursorGO.GetComponent<OrthogonalCursor>();
        }
    }
    
    public string GetActivePlayer() {
        return gameManager.TurnController.ActivePlayerTag;
    }

    //Returns a int[2], corresponds to [xMax, yMax]
    public int[] GetLevelLimits() {
        int xMax = gameManager.Level.Width - 1;
        int yMax = gameManager.Level.Height - 1;
        return new int[] { xMax, yMax };
    }
}
