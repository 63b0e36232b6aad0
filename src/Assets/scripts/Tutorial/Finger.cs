/*
 * Points a tutorial finger sprite in one of four directions by flipping and rotating it, and can
 * stop its child tween animation.
 */
using UnityEngine;

public class Finger : MonoBehaviour
{
	[SerializeField] private exSprite obj_finger = null;

	// 指の向き.
	public enum TYPE
	{
		DOWN = 0,
		UP,
		RIGHT,
		LEFT,
	}

	/// <summary>
	/// 設定.
	/// </summary>
	/// <param name="_type">Finger種類.</param>
	/// <param name="isPlayAnimation">再生するかしないか.</param>
	public void Setup( TYPE _type, bool isPlayAnimation = true )
	{
		// イメージの反転と角度を設定.
		switch( _type )
		{
		// Every case sets both scale.y and the z rotation, so reusing the object for another
		// direction keeps nothing from an earlier call. DOWN is the upward image mirrored
		// vertically, not rotated.
		case TYPE.DOWN:
		{
			var scale = obj_finger.scale;
			scale.y = -1;
			obj_finger.scale = scale;
			var rotation = obj_finger.gameObject.transform.localEulerAngles;
			rotation.z = 0;
			obj_finger.gameObject.transform.localEulerAngles = rotation;
		}
		break;

		case TYPE.UP:
		{
			var scale = obj_finger.scale;
			scale.y = 1;
			obj_finger.scale = scale;
			var rotation = obj_finger.gameObject.transform.localEulerAngles;
			rotation.z = 0;
			obj_finger.gameObject.transform.localEulerAngles = rotation;
		}
		break;

		case TYPE.RIGHT:
		{
			var scale = obj_finger.scale;
			scale.y = 1;
			obj_finger.scale = scale;
			var rotation = obj_finger.gameObject.transform.localEulerAngles;
			// RIGHT turns the upward image -90 degrees about z and LEFT turns it +90.
			rotation.z = -90;
			obj_finger.gameObject.transform.localEulerAngles = rotation;
		}
		break;

		case TYPE.LEFT:
		{
			var scale = obj_finger.scale;
			scale.y = 1;
			obj_finger.scale = scale;
			var rotation = obj_finger.gameObject.transform.localEulerAngles;
			rotation.z = 90;
			obj_finger.gameObject.transform.localEulerAngles = rotation;
		}
		break;
		}

		if( !isPlayAnimation )
		{
			// Clears auto play as well as stopping the running tween.
			var anime = GetComponentInChildren<SimpleITween>();
			anime.isAutoPlay = false;
			anime.Stop();
		}
	}
}
