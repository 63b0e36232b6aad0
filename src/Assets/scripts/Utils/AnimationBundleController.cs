using UnityEngine;
using System.Collections;

/// <summary>
/// アセットバンドルの演出 ( Animator / Animation ) を再生し、終わったら通知する
/// 演出の Animator ( なければ Animation ) と同じオブジェクトに付ける
/// </summary>
public class AnimationBundleController : MonoBehaviour
{
	// 退場アニメーションのトリガー
	private const string TRIGGER_OUT = "Out";

	private Animator m_animator;
	private Animation m_animation;
	private bool m_isInitialized = false;
	private Coroutine m_playCoroutine;

	/// <summary>
	/// 演出のアニメーションを集める
	/// </summary>
	public void Initialize()
	{
		m_animator = GetComponent<Animator>();
		if(m_animator == null)
		{
			m_animator = GetComponentInChildren<Animator>(true);
		}
		m_animation = GetComponent<Animation>();
		if(m_animation == null)
		{
			m_animation = GetComponentInChildren<Animation>(true);
		}
		m_isInitialized = true;
	}

	/// <summary>
	/// 再生し、終わったら onEnd を呼ぶ ( ループする演出は終わらない )
	/// </summary>
	public void Play(System.Action onEnd)
	{
		if(!m_isInitialized)
		{
			Initialize();
		}

		if(m_playCoroutine != null)
		{
			StopCoroutine(m_playCoroutine);
		}

		// Animator は有効になった時に最初のステートから再生される
		if(m_animator != null)
		{
			m_animator.enabled = true;
		}
		else if(m_animation != null && !m_animation.isPlaying)
		{
			m_animation.Play();
		}
		m_playCoroutine = StartCoroutine(WaitForEnd(onEnd));
	}

	/// <summary>
	/// 退場アニメーションへ移る
	/// </summary>
	public void Out()
	{
		if(!m_isInitialized)
		{
			Initialize();
		}

		if(m_animator != null)
		{
			m_animator.SetTrigger(TRIGGER_OUT);
		}
	}

	/// <summary>
	/// 再生中のステート名が name か
	/// </summary>
	public bool IsStateName(string name)
	{
		if(!m_isInitialized)
		{
			Initialize();
		}

		if(m_animator == null)
		{
			return false;
		}
		return m_animator.GetCurrentAnimatorStateInfo(0).IsName(name);
	}

	/// <summary>
	/// 演出の長さ ( 秒 )
	/// </summary>
	public float GetLength()
	{
		if(!m_isInitialized)
		{
			Initialize();
		}

		if(m_animator != null)
		{
			return m_animator.GetCurrentAnimatorStateInfo(0).length;
		}
		if(m_animation != null && m_animation.clip != null)
		{
			return m_animation.clip.length;
		}
		return 0.0f;
	}

	private IEnumerator WaitForEnd(System.Action onEnd)
	{
		// 再生開始を反映させる
		yield return null;

		while(!IsEnd())
		{
			yield return null;
		}

		m_playCoroutine = null;
		if(onEnd != null)
		{
			onEnd();
		}
	}

	private bool IsEnd()
	{
		if(m_animator != null)
		{
			AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
			if(info.length <= 0.0f)
			{
				return true;
			}
			return !info.loop && info.normalizedTime >= 1.0f && !m_animator.IsInTransition(0);
		}

		if(m_animation != null)
		{
			return !m_animation.isPlaying;
		}

		// アニメーションのない演出
		return true;
	}
}
