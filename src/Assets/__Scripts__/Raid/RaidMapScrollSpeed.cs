/*
 * Temporarily speeds up an AnimationState and then restores it, using two iTween value tweens that
 * run on this component's GameObject. EffectStart saves the current speed and ramps it to speed
 * times data.speed over inFrame. It holds that speed for keepFrame, then ramps back over outFrame.
 * Both tweens write through OnUpdateMapScrollSpeed. When the second tween completes, it puts back
 * the saved speed and destroys this GameObject, so each instance runs one effect.
 */
using System.Collections;
using UnityEngine;

public class RaidMapScrollSpeedData
{
	public float speed;
	public float inFrame;
	public float keepFrame;
	public float outFrame;

	public RaidMapScrollSpeedData( float _speed, float _inFrame, float _keepFrame, float _outFrame )
	{
		speed     = _speed;
		inFrame   = _inFrame;
		keepFrame = _keepFrame;
		outFrame  = _outFrame;
	}
}

public class RaidMapScrollSpeed : MonoBehaviour {
	private AnimationState m_animState;

	public void EffectStart(AnimationState animState , RaidMapScrollSpeedData data )
	{
		if( animState == null || data == null )
		{
			return;
		}

		m_animState = animState;

		float defaultSpeed = m_animState.speed;
		// Example: a current speed of 1 with data.speed 2 ramps to 2, and later back down to 1.
		float multiplySpeed = m_animState.speed * data.speed;

		//加速
		Hashtable ht = iTween.Hash( "from" , defaultSpeed , "to" , multiplySpeed , "time" , data.inFrame , "onupdate" , "OnUpdateMapScrollSpeed"
		                          , "absoluteapply" , true );
		iTween.ValueTo( gameObject , ht );

		//元に戻す
		ht = iTween.Hash( "from" , multiplySpeed , "to" , defaultSpeed , "delay" , data.keepFrame + data.inFrame , "time" , data.outFrame , "onupdate" , "OnUpdateMapScrollSpeed"
		                , "oncomplete" , "OnCompleteMapScrollSpeed" , "oncompletetarget" , gameObject , "oncompleteparams" , defaultSpeed 
		                , "absoluteapply" , true , "absolutecomplete" , true  );
		iTween.ValueTo( gameObject , ht );
	}

	void OnUpdateMapScrollSpeed( float animSpeed )
	{
		m_animState.speed = animSpeed;
	}

	void OnCompleteMapScrollSpeed( float animSpeed )
	{
		m_animState.speed = animSpeed;

		// Destroying here ends the effect object. A new effect needs a new instance.
		Object.Destroy( gameObject );
	}
}
