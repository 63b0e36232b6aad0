/*
 * Makes the shared follower work in parent space by reading and writing Transform.localPosition.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ConstraintLocalPosition : ConstraintPositionBase {

	protected override Vector3 GetPosition( Transform targetTransform )
	{
		return targetTransform.localPosition ;
	}
	protected override void SetPosition( Transform targetTransform, Vector3 pos )
	{
		targetTransform.localPosition = pos ;
	}
}
