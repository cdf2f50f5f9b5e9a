using UnityEngine;

/// <summary>
/// Updates the skill point meter.
/// </summary>
public class SkillPointMeter : MonoBehaviour 
{
	/// <summary>
	/// Updates the skill point bar.
	/// </summary>
	/// <param name="currentSP">The current skill points.</param>
	/// <param name="totalSP">The total skill points pool.</param>
	public void UpdateMeter (int currentSP, int totalSP)
	{
		// Shows current over total, e.g. 3 and 10 give "3/10". Needs a child named "Text".
		transform.Find ("Text").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}/{1}", currentSP, totalSP);
	}
}
