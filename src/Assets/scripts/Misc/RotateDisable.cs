/*
 * Resets local rotation to identity every frame, leaving only the parent's rotation in effect.
 */
using UnityEngine;

public class RotateDisable : MonoBehaviour
{
	private void Update()
	{
		gameObject.transform.localRotation = Quaternion.identity;
	}
}
