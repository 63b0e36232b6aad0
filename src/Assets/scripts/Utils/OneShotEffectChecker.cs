using UnityEngine;

/// <summary>
/// 一度だけ再生するエフェクトが終わったかを調べる
/// ( 子のパーティクルとアニメーションが全て止まったら終了 )
/// </summary>
public class OneShotEffectChecker : MonoBehaviour
{
	public bool IsEnd
	{
		get
		{
			foreach(ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
			{
				if(particle.IsAlive())
				{
					return false;
				}
			}
			foreach(Animation anim in GetComponentsInChildren<Animation>())
			{
				if(anim.isPlaying)
				{
					return false;
				}
			}
			return true;
		}
	}
}
