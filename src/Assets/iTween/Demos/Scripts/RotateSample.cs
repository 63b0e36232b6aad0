/*
 * On start, rocks this object a quarter turn about x, ping-ponging forever.
 */
using UnityEngine;

public class RotateSample : MonoBehaviour {
	void Start () {
		iTween.RotateBy(gameObject, iTween.Hash("x", 0.25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));	
	}
}
