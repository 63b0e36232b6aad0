/*
 * Runs an all-clear effect. StartEffect fades a blocker sprite to half alpha and then activates
 * the effect object. Update then steps a small state machine: it plays timed sounds while the
 * animation runs, holds the result for DISPLAY_TIME, and calls the stored delegate.
 */
using UnityEngine;

public class AreaEffectAllComp : MonoBehaviour
{
	public const float PLAY_INTO_FRAME_SE_TIMER = 2.1f;

	public const float BLOCKER_ALPHA_RATE = 0.5f;
	public const float BLOCKER_FADE_TIME = 0.2f;
	public const float DISPLAY_TIME = 1.5f;

	[SerializeField]
	private exSprite blocker;
	[SerializeField]
	private GameObject	effectAllComp;

	private CompleteAreaEffectDelegate m_onComplete;

	private Animation m_animationEffect;

	private float m_seTimer1;
	private float m_seTimer2;
	private float m_seTimer3;
	
	private float m_displayTime;

	/// <summary>
	/// 0 means idle until the fade finishes, 1 animating, 2 holding and 3 done. Update does nothing
	/// in states 0 and 3.
	/// </summary>
	private int m_state;

	private bool m_isFinishEffect = false;

	private void Start()
	{
	}

	private void Update()
	{
		switch( m_state )
		{
		case 1: //emmisive
			m_seTimer1 -= Time.deltaTime;
			if( m_seTimer1 <= 0 && m_seTimer1 != float.MaxValue ) {
				EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.StageClear);
				// float.MaxValue marks a sound as already played. Subtracting a frame's deltaTime
				// leaves it unchanged, so the check stays false.
				m_seTimer1 = float.MaxValue;	//1回のみ
			}
			m_seTimer2 -= Time.deltaTime;
			if( m_seTimer2 <= 0 && m_seTimer2 != float.MaxValue ) {
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha);// ガチャのSE流用
				m_seTimer2 = float.MaxValue;	//1回のみ
			}
			
			m_seTimer3 -= Time.deltaTime;
			if( m_seTimer3 <= 0 && m_seTimer3 != float.MaxValue ) {
				// 演出に合わせて鳴らす
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Evolution);
				m_seTimer3 = float.MaxValue;	//1回のみ
			}

			// The timers only advance in state 1, so any sound not yet due when the animation
			// stops is never played.
			if( m_animationEffect.isPlaying == false )
			{
				m_displayTime = 0;
				m_state++;
			}
			break;
		case 2: // wait
			m_displayTime += Time.deltaTime;

			if( m_displayTime < DISPLAY_TIME )
				break;
			
			m_isFinishEffect = true;
			m_animationEffect = null;
			m_onComplete();
			m_state++;
			break;
		}
	}

	public delegate void CompleteAreaEffectDelegate();

	public void StartEffect(CompleteAreaEffectDelegate onComplete)
	{
		blocker.color = new Color(1.0f,1.0f,1.0f, 0.0f);
		blocker.renderer.enabled = true;
		iTween.FadeTo(blocker.gameObject,
		              iTween.Hash("alpha", BLOCKER_ALPHA_RATE, "time", BLOCKER_FADE_TIME
				, "oncompletetarget", gameObject, "oncomplete", "OnCompleteHalfFade"));

		m_onComplete = onComplete;
	}

	private void OnCompleteHalfFade()
	{
		effectAllComp.SetActive(true);
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Summon);
		m_animationEffect = effectAllComp.GetComponent<Animation>();
		// Offsets from the end of the half fade: the jingle plays at 0.4 s, the gacha sound at 1 s
		// and the evolution sound at 2 s.
		m_seTimer1 = 0.4f;
		m_seTimer2 = 1f;
		m_seTimer3 = 2f;
		m_state = 1;
	}
	
	public bool isFinishEffect
	{
		get { return m_isFinishEffect; }
	}
}
