using UnityEngine;

/// <summary>
/// Updates the turn order indicator to show who is acting.
/// </summary>
public class TurnOrder : MonoBehaviour 
{
	/// <summary>
	/// Updates the turn order bar.
	/// </summary>
	/// <param name="order">The turn order (0 is acting).</param>
	/// <param name="turnType">The type of order.</param>
	public void UpdateMeter (int order, TurnType turnType)
	{
		// -1 means unknown and shows "?", and 0 means acting and shows "!!!". Every other value is
		// printed as is, so -2 shows "-2".
		if (order == -1)
			transform.Find ("Text").GetComponent<UnityEngine.UI.Text>().text = "?";
		else if (order == 0)
			transform.Find ("Text").GetComponent<UnityEngine.UI.Text>().text = "!!!";
		else
			transform.Find ("Text").GetComponent<UnityEngine.UI.Text>().text = order.ToString();
		
		// Only CurrentTurn is red; every other value is grey.
		if (turnType == TurnType.CurrentTurn)
			transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().color = Color.red;
		else
			transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ().color = Color.grey;
	}

	/// <summary>
	/// Specify if the time bar should be red for current turn or grey for the next turn.
	/// </summary>
	public enum TurnType
	{
		CurrentTurn,
		NextTurn
	}
}
