/*
 * Polls every frame until a child Animator exists, then applies _animSpeed to it once;
 * Bu_LineManager reads _delayTime.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 中から子のAnimatorのspeed調整する
/// </summary>
public class Bu_IntervalControl : MonoBehaviour
{
	public float _delayTime; 
	Animator _anim;

	public float _animSpeed = 1.0f;

	IEnumerator Start()
	{
		while (true) {
			_anim = GetComponentInChildren<Animator> ();
			if (_anim != null)
				break;
			yield return 1;
		}
		_anim.speed = _animSpeed;
	}

	void Update()
	{
	}
}
