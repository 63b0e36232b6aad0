/*
 * Declares a MonoBehaviour base whose OnHit receives the touched world point.
 */
using UnityEngine;

public abstract class DefenceHitCollider : MonoBehaviour {

	public abstract void OnHit( Vector3 pos );

}
