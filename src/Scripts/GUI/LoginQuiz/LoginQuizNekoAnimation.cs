/*
 * Plays idle and touch-reaction clips on a character and loops its tail clip. Play cross-fades to
 * a clip, with a cat voice for the NYAO kinds, then starts selectNextAnim timed to just before the
 * clip ends. selectNextAnim waits in 0.05 s steps until that time passes, a touch arrives or the
 * animation stops. It then picks the next clip at random and calls Play again, so clips keep
 * chaining.
 */
using UnityEngine;
using System.Collections;
//ちょくちょくアニメーション
public class LoginQuizNekoAnimation : MonoBehaviour 
{
	/// <summary>
	/// Values index m_animNameTable in order; ANIM_MAX has no entry.
	/// </summary>
	public enum NEKO_ANIM_TYPE
	{
		LOOP_1,        
		LOOP_2,        
		LOOP_3,        
		JITOME,
		BIKURI,
		NYAO,
		NYAO2,
		ANIM_MAX
	}

	bool m_onTouch = false;

	[SerializeField]private Animation m_tail;

	private readonly string[] m_animNameTable = {
		"loop01",
		"loop02",
		"loop03",
		"tapac_jito",
		"tapact_bikuri",
		"tapact_nyao",
		"tapact_nyao02",
	};

	void Start()
	{
		StartCoroutine("AnimateTail");
	}

	public void Play(NEKO_ANIM_TYPE type)
	{
		StopCoroutine("SelectNextAnim");

		if(type == NEKO_ANIM_TYPE.NYAO || type == NEKO_ANIM_TYPE.NYAO2)
		{
			EL_Singleton<SoundManager>.GetInstance().PitchChangePlay(SoundManager.SE.CatVoice1);
		}
		animation.CrossFade(m_animNameTable[(int)type]);
		// For a 2.0 s clip the wait is 1.95 s, so the next pick lands just before the clip ends.
		float time = animation.GetClip(m_animNameTable[(int)type]).length-0.05f;
		StartCoroutine("selectNextAnim",time);
	}

	/// <summary>
	/// Waits until the tail stops and then starts a fresh copy of itself to loop.
	/// </summary>
	IEnumerator AnimateTail()
	{
		m_tail.CrossFade("loop01");
		while(m_tail.isPlaying)
		{
			yield return null;
		}
		StartCoroutine("AnimateTail");
	}

	IEnumerator selectNextAnim(float time)
	{
		NEKO_ANIM_TYPE nextAnim = NEKO_ANIM_TYPE.LOOP_1;

		const float STEP = 0.05f;
		for(float margin=0;margin<time && !m_onTouch && animation.isPlaying;margin+=STEP)
		{
			yield return new WaitForSeconds(STEP);
		} 
		
		if (m_onTouch) {

			// Seed 0–99: 0–29 NYAO, 30–59 NYAO2, 60–89 BIKURI, 90–99 JITOME.
			int seed = Random.Range(0, 100);
			
			if (seed < 30) {
				
				nextAnim = NEKO_ANIM_TYPE.NYAO;
				
			} else if (seed < 60) {
				
				nextAnim = NEKO_ANIM_TYPE.NYAO2;
				
			} else if (seed < 90) {
				
				nextAnim = NEKO_ANIM_TYPE.BIKURI;
				
			} else {
				
				nextAnim = NEKO_ANIM_TYPE.JITOME;
				
			}
			
			// Cleared so one touch brings only one reaction.
			m_onTouch = false;
			
		} else {

			// 40% LOOP_1, 40% LOOP_3, 20% LOOP_2.
			int seed = Random.Range(0, 100);
			
			if (seed < 40) {
				
				nextAnim = NEKO_ANIM_TYPE.LOOP_1;
				
			} else if (seed < 80) {
				
				nextAnim = NEKO_ANIM_TYPE.LOOP_3;
				
			} else {
				
				nextAnim = NEKO_ANIM_TYPE.LOOP_2;
				
			}
			
		}
		Play(nextAnim);
	}

	/// <summary>
	/// Sets the flag that the waiting loop checks, ending its wait at the next step.
	/// </summary>
	void OnTouch(EX2D_Button btn)
	{
		m_onTouch = true;
	}
}
