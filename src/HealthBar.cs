using UnityEngine;

/// <summary>
/// Represents the popup in the left of the screen showing the health of the player.
/// </summary>
public class HealthBar : MonoBehaviour 
{

	Vector2 pos;

	void Start () 
	{
		// Caches the on-screen position as 2D; z is dropped.
		pos = gameObject.GetComponent<RectTransform> ().position;
	}

	void Update () 
	{
	}
}
