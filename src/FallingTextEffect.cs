/*
 * Shows text at a point, sends it drifting up and sideways, and returns it to PoolManager after
 * 0.6 seconds.
 */
using UnityEngine;
using Dorrilix.Core.Managers;

/// <summary>
/// Displays falling text.
/// </summary>
public class FallingTextEffect : MonoBehaviour 
{
	public UnityEngine.UI.Text Text;

	[SerializeField]
	private Rigidbody2D rb;
		
	public void DoAnimation (Vector3 origin, string text)
	{
		Text.text = text;
		this.transform.position = origin;
		this.gameObject.SetActive(true);

		rb.velocity = Vector2.up;
		// Integer Random.Range excludes its maximum, so the sideways speed is -2, -1, 0 or 1.
		rb.velocity += Vector2.right * Random.Range(-2, 2);

        Invoke("Stop", 0.6f);
	}
		
	void Stop ()
	{
        PoolManager.ReleaseObject(this.gameObject);
	}
}
