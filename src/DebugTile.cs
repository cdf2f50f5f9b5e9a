/*
 * Labels a tile with its world position, minus any offset Projection reports, in the TextMesh of
 * its child named Text.
 */
using UnityEngine;

/// <summary>
/// Displays debugging information on each tile.
/// </summary>
class DebugTile : MonoBehaviour
{
	public string Text;

	public void Start ()
	{
		float x = this.gameObject.transform.position.x;
		float y = this.gameObject.transform.position.y;
		
		// Example: position 5,3 with offset 1,1 shows "4,2".
		if (Projection.HasOffset ())
		{
			float[] offset = Projection.GetOffset ();
			x -= offset[0];
			y -= offset[1];
		}
		
		Text = string.Format("{0},{1}", x, y);
		this.gameObject.transform.Find ("Text").GetComponent<TextMesh>().text = Text;
		this.gameObject.transform.Find ("Text").GetComponent<Renderer> ().sortingLayerName = "BattleUI";
	}
}
