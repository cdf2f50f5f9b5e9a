using UnityEngine;

/// <summary>
/// Represents the score popup on screen.
/// </summary>
public class ScoreBar : MonoBehaviour 
{

	Vector2 pos;

	// Use this for initialization
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
	}
}
