/*
 * Loops the cat's tail animation in cat mode. Start crossfades to "loop01" and starts a 0.5 second
 * iTween value tween. The tween's completion callback, PlayTailAnimationSelecter, starts the same
 * clip and tween again, so the cycle repeats every half second.
 */
using UnityEngine;

public class NekoTailAnimationController : MonoBehaviour
{
	private enum NEKO_ANIM_TYPE
	{
		NONE = 0,
		LOOP_1,
		LOOP_2,
	};

	int NekoTailAnimationType;

	// Use this for initialization
	void Start()
	{
		NekoManager manager = EL_Singleton<NekoManager>.GetInstance();
		if( manager == null || manager.IsModeNeko() == true ){
			NekoTailAnimationType = (int)NEKO_ANIM_TYPE.LOOP_1;
			NekoTailAnimation(NekoTailAnimationType);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	private void NekoTailAnimation(int play_anim)
	{
		// The switch reads the field rather than the play_anim argument, so callers set the field
		// first. LOOP_2 plays no clip.
		switch(NekoTailAnimationType) {
		case (int)NEKO_ANIM_TYPE.LOOP_1:
			animation.CrossFade("loop01");
			break;
		case (int)NEKO_ANIM_TYPE.LOOP_2:
			break;
		}
		
		// The onupdate target has an empty body, so the tween only serves as a 0.5 s timer that
		// fires oncomplete.
		iTween.ValueTo(this.gameObject,                        // 値の設定を行うゲームオブジェクト
		               iTween.Hash(
			"from", 0f,
			"to", 1.0f,
			"time", 0.5f,
			"onupdate", "NekoTailParamUpdate",
			"easeType", iTween.EaseType.easeOutCirc,
			"oncomplete", "PlayTailAnimationSelecter",
			"oncompletetarget", this.gameObject
			)  // Hashを作成してiTweenへ設定 
		               );
		
	}

    /// <summary>
    /// 値が更新されたとき
    /// </summary>
    /// <param name="param"> 値</param>
    void NekoTailParamUpdate(float param)
    {
    }

	private void PlayTailAnimationSelecter( )
	{
		//アニメーター内の遷移
		NekoTailAnimationType = (int)NEKO_ANIM_TYPE.LOOP_1;
		NekoTailAnimation(NekoTailAnimationType);
	}
	
}
