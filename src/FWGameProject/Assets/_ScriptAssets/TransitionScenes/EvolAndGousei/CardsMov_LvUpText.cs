/*
 * Pops up a level-up text: it plays a sound, scales from zero to 1.3 times its original scale in
 * 0.4 s, then fades out while rising 50 units, and it destroys itself 0.8 s after starting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardsMov_LvUpText : MonoBehaviour
{
	/****************************************
	   初期化 : 合成チュートリアル、エンハンス画面で適応
	*****************************************/
	private Vector3 defaultscale;
	public exSprite lvuptext;

	void Start()
	{
		FirstAction();
		// The 0.8 s wait equals the 0.4 s pop plus the 0.4 s rise, so the object is destroyed when
		// the move ends.
		StartCoroutine("AutoDestroy");
	}

	void Update()
	{
	}

	IEnumerator AutoDestroy()
	{
		yield return new WaitForSeconds(0.8f);
		Destroy(gameObject);
	}

	/****************************************
	   フォントアクション
	*****************************************/
	void FirstAction()
	{
		//------SE再生(アイテム獲得) 
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);	//------SE再生(アイテム獲得) 
		//---------演出
		defaultscale = gameObject.transform.localScale;
		// Starting from zero gives the pop-in, and defaultscale keeps the size that the 1.3 factor
		// is applied to.
		gameObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(this.gameObject, iTween.Hash("x", defaultscale.x * 1.3f, "y", defaultscale.y * 1.3f, "time", 0.4f, "easeType", iTween.EaseType.easeOutCirc, "oncomplete", "SecondAction", "oncompletetarget", this.gameObject));
	}

	void SecondAction()
	{
		AlphaChangeFadeOut();
		iTween.MoveTo(this.gameObject, iTween.Hash("y", gameObject.transform.position.y + 50, "time", 0.4f, "easeType", iTween.EaseType.linear));
	}

	void AlphaChangeFadeOut()
	{
		// The 0.3 s fade finishes before the 0.4 s rise does, so the text is already invisible for
		// the last 0.1 s.
		iTween.ValueTo(this.gameObject,
			iTween.Hash(
				"from", 1.0F,
				"to", 0.0F,
				"time", 0.3f,
				"onupdate", "UpdateFontColor",
				"oncompletetarget", this.gameObject
			)
		);
	}

	void UpdateFontColor(float param)
	{
		// Only the alpha changes; the colour stays white.
		lvuptext.GetComponentInChildren<exSprite>().color = new Color(1.0f, 1.0f, 1.0f, param);
		lvuptext.GetComponentInChildren<exSprite>().Commit();
	}
}
