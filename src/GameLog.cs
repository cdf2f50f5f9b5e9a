using UnityEngine;

/// <summary>
/// Create a popup in the upper right of the screen to show the game log.
/// </summary>
public class GameLog : MonoBehaviour 
{

	public GameObject textGo;
	
	private void Awake ()
	{
		// Find child GameObject.
		textGo = gameObject.transform.Find ("TextContainer").transform.Find ("Text").gameObject;
	}
	
	public void LogEvent (string newEvent)
	{
		Debug.Log (newEvent);
		// The newline goes before each entry, so the log starts with an empty line.
		textGo.GetComponent<UnityEngine.UI.Text> ().text += System.String.Format("{0}{1}", "\n", newEvent);
		// Value 0 puts the handle at the scrollbar's start; with the default bottom-to-top
		// direction this shows the newest line.
		gameObject.transform.Find ("TextContainer").transform.Find ("Scrollbar").GetComponent<UnityEngine.UI.Scrollbar> ().value = 0;
	}
}
