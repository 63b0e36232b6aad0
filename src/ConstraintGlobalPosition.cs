/*
 * Makes the shared follower work in world space by reading and writing Transform.position.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ConstraintGlobalPosition : ConstraintPositionBase {

	protected override Vector3 GetPosition( Transform targetTransform )
	{
		return targetTransform.position ;
	}
	protected override void SetPosition( Transform targetTransform, Vector3 pos )
	{
		targetTransform.position = pos ;
	}
}
