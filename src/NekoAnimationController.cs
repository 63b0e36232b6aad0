/*
 * Plays the cat's animation clips in a randomly chosen chain. Each clip started by NekoAnimation
 * also starts a coroutine that waits out the clip. The coroutine then picks the next idle loop, or
 * a reaction clip if the cat was tapped, and calls NekoAnimation again. OnNekoHit sets the tap
 * flag only in cat mode, and StopAnimeLoop halts the chain.
 */
using UnityEngine;
using System.Collections;

public class NekoAnimationController : MonoBehaviour
{
	private enum NEKO_ANIM_TYPE
	{
		LOOP_1 = 0,
		LOOP_2,
		LOOP_3,
		JITOME,
		BIKURI,
		NYAO,
		NYAO2,
		ANIM_MAX,
	};

	/// <summary>
	/// Order must match NEKO_ANIM_TYPE, because the enum value indexes this array; ANIM_MAX has no
	/// entry.
	/// </summary>
	private string[] m_animNameTable = {
		"loop01",
		"loop02",
		"loop03",
		"tapac_jito",
		"tapact_bikuri",
		"tapact_nyao",
		"tapact_nyao02",
	};

	float m_waitCtr;
	bool m_onTap;

	// Use this for initialization
	void Start()
	{
		// OnEnable runs before Start and has already started a chain. That chain is stopped here,
		// and a new one starts only in cat mode, so two chains never run together.
		StopAnimeLoop();
		NekoManager manager = EL_Singleton<NekoManager>.GetInstance();
		if( manager == null || manager.IsModeNeko() == true ){
			NekoAnimation(NEKO_ANIM_TYPE.LOOP_1);
		}

	}
	
	// Update is called once per frame
	void Update()
	{
	}

	private void NekoAnimation(NEKO_ANIM_TYPE play_anim)
	{
		if( play_anim == NEKO_ANIM_TYPE.NYAO || play_anim == NEKO_ANIM_TYPE.NYAO2 ){
			EL_Singleton<SoundManager>.GetInstance().PitchChangePlay(SoundManager.SE.CatVoice1);
		}

        animation.CrossFade(m_animNameTable[(int)play_anim]);

		float time = animation.GetClip(m_animNameTable[(int)play_anim]).length;
		//アニメーション再生は決まったスケジュールで追わせていても、クリップが若干長いようで、最終フレームで瞬きをしてしまうので、0.05秒分を引いてタイミングをとる
		time -=0.05f;
		// Started by name so that StopCoroutine("selectNextAnim") can stop it.
		StartCoroutine("selectNextAnim", time);

	}

	//止めるときのみ明示的に呼び出し
	public void StopAnimeLoop( ){
		StopCoroutine("selectNextAnim");
	}

	private IEnumerator selectNextAnim(float time)
	{
		//アニメーター内の遷移
		NEKO_ANIM_TYPE nextAnim = NEKO_ANIM_TYPE.LOOP_1;
		m_waitCtr = 0;

		// Polls every 0.05 s and leaves early on a tap or when the animation stops playing.
		while (	m_waitCtr < time &&
				m_onTap == false &&
				animation.isPlaying == true	){
			yield return new WaitForSeconds(0.05f);
			m_waitCtr+=0.05f;
		}

		if (m_onTap == true){
			// Range(0,100) on ints gives 0–99: 30% NYAO, 30% NYAO2, 30% BIKURI, 10% JITOME.
			int rand_data = UnityEngine.Random.Range(0, 100);

			if (rand_data < 30 ){
				nextAnim = NEKO_ANIM_TYPE.NYAO;
			}else if(rand_data < 60 ){
				nextAnim = NEKO_ANIM_TYPE.NYAO2;
			}else if(rand_data < 90 ){
				nextAnim = NEKO_ANIM_TYPE.BIKURI;
			}else{
				nextAnim = NEKO_ANIM_TYPE.JITOME;
			}
			m_onTap = false;
		}else{
			// Without a tap: 40% LOOP_1, 40% LOOP_3, 20% LOOP_2.
			int rand_data = UnityEngine.Random.Range(0, 100);
			
			if (rand_data < 40 ){
				nextAnim = NEKO_ANIM_TYPE.LOOP_1;
			}else if(rand_data < 80 ){
				nextAnim = NEKO_ANIM_TYPE.LOOP_3;
			}else{
				nextAnim = NEKO_ANIM_TYPE.LOOP_2;
			}
		}
		
		NekoAnimation(nextAnim);
	}


	private void OnNekoHit(EX2D_Button button)
	{
        NekoManager manager = EL_Singleton<NekoManager>.GetInstance();
        if (manager == null || manager.IsModeNeko() == true) {
            m_onTap = true;
        }
	}

	protected void OnEnable()
	{
		NekoAnimation(NEKO_ANIM_TYPE.LOOP_1);
	}
}
