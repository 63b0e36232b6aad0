/*
 * Slides a result panel in, holds it, then slides it out and reports completion through a
 * callback. Setup records the resting X. Play snaps the root back to that X, plays a sound and
 * tweens to x = 0. That tween's completion calls OnWait, which waits 2 seconds, tweens to the
 * mirrored X and then calls OnCompletePlay. Skip acts only during that wait.
 */
using UnityEngine;

using System;

public class ScoreEventResultItemBase : MonoBehaviour {

	[SerializeField] protected Renderer m_bgRenderer;
	[SerializeField] protected GameObject m_root;

	protected bool m_isSetupEnd;
	protected Action m_onEnd;
	protected float m_defaultPosX;
	protected bool m_enableSkip = false;
	protected int m_type;

	public void SetType(int type) {
		m_type = type;
	}

	public virtual void Setup( ActScoreQuestData info ) {
		m_defaultPosX = transform.localPosition.x;

		m_isSetupEnd = true;
	}

	public bool IsSetupEnd() {
		return m_isSetupEnd;
	}

	public virtual void Play( Action onEnd ) {
		m_enableSkip = false;
		m_root.transform.localPosition = new Vector3( m_defaultPosX, m_root.transform.localPosition.y, m_root.transform.localPosition.z );

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
		iTween.MoveTo( m_root, iTween.Hash( "x", 0.0f, "time", 0.3f, "easeType", iTween.EaseType.easeInQuint, "oncomplete", "OnWait", "oncompletetarget", gameObject ) );

		m_onEnd = onEnd;
	}

	public virtual void Skip() {
		if( !m_enableSkip ) {
			return;
		}

		iTween.Stop( m_root );
		// Snapping to the mirrored X reproduces where the exit tween would have ended: a resting X
		// of 5 ends at -5.
		m_root.transform.localPosition = new Vector3( -m_defaultPosX, m_root.transform.localPosition.y, m_root.transform.localPosition.z );
		OnCompletePlay();
	}

	protected virtual void OnWait() {
		m_enableSkip = true;

		iTween.MoveTo( m_root, iTween.Hash( "x", -m_defaultPosX, "time", 0.3f, "easeType", iTween.EaseType.easeInQuint, "oncomplete", "OnCompletePlay", "delay", 2.0f, "oncompletetarget", gameObject ) );
	}

	protected virtual void OnCompletePlay() {
		m_enableSkip = false;

		// The callback is cleared after it runs, so it fires at most once per Play.
		if( m_onEnd != null )
		{
			m_onEnd();
			m_onEnd = null;
		}
	}

}
