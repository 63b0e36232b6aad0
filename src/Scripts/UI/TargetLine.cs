/*
 * Flies this object from a start point along a two-point iTween path near an end point, then
 * destroys it 0.2 seconds after the path completes.
 */
using UnityEngine;
using System.Collections;

public class TargetLine : MonoBehaviour
{
	void Start ()
	{
	}

	public virtual void Setup (Vector3 start, Vector3 end)
	{
		Vector3[] path = DecideTargetLinePath (start, end);
		iTween.MoveTo (this.gameObject, iTween.Hash ("path", path, "movetopath", true, "oncomplete", "OnComplete"));
	}

	protected Vector3[] DecideTargetLinePath (Vector3 start, Vector3 end)
	{
		transform.position = start;
		end += Vector3.up * -1f + Vector3.forward * 0.25f;
		// The middle path point sits 80% of the way from start to the shifted end, then drops 0.5
		// units below that.
		Vector3 goal = ((end - start) * 0.8f) + start;
		return new Vector3[] {goal + Vector3.up * -0.5f, end};
	}

	protected void OnComplete ()
	{
		StartCoroutine ("OnLineArrived", 0.2f);
	}

	protected IEnumerator OnLineArrived (float wait_time)
	{
		yield return new WaitForSeconds (wait_time);
		Object.Destroy (gameObject);
	}

	void Update ()
	{
	}
}
