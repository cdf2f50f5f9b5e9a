/*
 * Grows a LineRenderer beam from its start point, one MovementSpeed step per frame along
 * Orientation, until its end reaches the MaxLength point. It then fades the beam out with iTween
 * and destroys its GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserBeam : MonoBehaviour {

	public Vector2 MaxLength;
	public float MovementSpeed;
	public Orientation Orientation;

	LineRenderer lr;
	bool fadeOutStarted;
	float xLength, yLength;

	/// <summary>
	/// Start overwrites MovementSpeed with 0.75 whatever the inspector holds, so each step is 0.75
	/// units per frame regardless of frame time.
	/// </summary>
	void Start () {
		//Initializations
		MovementSpeed = 0.75f;
		xLength = 0;
		yLength = 0;
		lr = GetComponent<LineRenderer>();

		//Set start position
		lr.SetPosition(0, new Vector3(0, 0));
	}

	public void Update () {
		// Once the fade has begun, Update returns early so the coroutine is not started again each
		// frame.
		if (fadeOutStarted)
			return;

		if (!ReachedMaxLength())
		{
			//Set goal position
			if(Orientation == Orientation.north) {
				yLength += MovementSpeed;
			} else if(Orientation == Orientation.east) {
				xLength += MovementSpeed;
			} else if (Orientation == Orientation.south) {
				yLength -= MovementSpeed;
			} else if (Orientation == Orientation.west) {
				xLength -= MovementSpeed;
			}

			lr.SetPosition(1, new Vector3(xLength, yLength, 0));
		}
		else
		{
			StartCoroutine(DisableLaserCoroutine());
		}
	}

	bool ReachedMaxLength()
	{
		float distanceToMaxLength = Vector2.Distance((Vector2)transform.parent.position + (Vector2)lr.GetPosition(1), MaxLength);
		// The end counts as arrived within half a step, e.g. 0.375 at speed 0.75, since fixed
		// steps may never land exactly on MaxLength.
		float errorMargin = MovementSpeed / 2;
		return (distanceToMaxLength <= errorMargin);
	}


	IEnumerator DisableLaserCoroutine()
	{
		fadeOutStarted = true;
		var time = 0.8f;
		iTween.ValueTo(gameObject, iTween.Hash(
				"from", 1.0f,
				"to", 0.0f,
				"time", time,
				"easetype", "linear",
				"onupdate", "setAlpha"
			));
		yield return new WaitForSeconds(time);
		Destroy(gameObject);
	}

   void setAlpha(float newAlpha){
       foreach (Material material in GetComponent<LineRenderer>().materials)
       {
           material.SetColor("_Color", new Color( material.color.r, material.color.g, material.color.b, newAlpha));
       }
   }
}
