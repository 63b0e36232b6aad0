/*
 * Scales the object's x and y back and forth between fromScale and toScale forever, taking time
 * seconds per leg, through an iTween ValueTo that calls UpdateScale with each value. z is left
 * unchanged.
 */
using UnityEngine;

public class GachaArrowAnimation : MonoBehaviour
{
	// スケーリングの設定.
	[SerializeField]
	private float fromScale;

	[SerializeField]
	private float toScale;
	
	[SerializeField]
	private float time;

	// スケーリングを実行中かどうか.
	private bool isRunningScaleAnimation;

	void Start()
	{
		// The flag keeps a second tween from being started.
		if(!isRunningScaleAnimation)
		{
			iTween.ValueTo(gameObject, iTween.Hash("from", fromScale, "to", toScale, "time", time, "onupdate", "UpdateScale", "looptype", iTween.LoopType.pingPong));
			isRunningScaleAnimation = true;
		}
	}

	void UpdateScale(float param)
	{
		Vector3 tmp = gameObject.transform.localScale;
		tmp.x = tmp.y = param;
		gameObject.transform.localScale = tmp;
	}
}
