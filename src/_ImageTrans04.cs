/*
 * Loops the sprite's alpha from 1.0 to 0.2 and back, each way taking 0.5 seconds, from Start
 * onward. Awake caches the exSprite, and UpdateFader changes only the alpha.
 */
using UnityEngine;

public class _ImageTrans04 : MonoBehaviour {

	exSprite	sprite;


	//-----------------------------------------------
	// 初期化.
	
	void Awake () {
		sprite = gameObject.GetComponent<exSprite>();
	}

	void Start () {
		//-------------------
		// アルファをPingPong.
		SetAlphaPingPong();
	}

	//-----------------------------------------------
	// ステータスPingPong.

	// ボタンのステータスアイコンのアルファをPingPong.	
	void SetAlphaPingPong(){
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1.0f, 
			"to", 0.2f,
			"time", 0.5f, 
			"onupdate", "UpdateFader",
			"looptype", iTween.LoopType.pingPong
		));
	}	
		
	void UpdateFader(float param) {
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, param);
		sprite.Commit();
	}	

	//-----------------------------------------------

}
