/*
 * Loops the sprite's alpha from 0.8 to 0.6 and back, each way taking 0.5 seconds, from Start
 * onward. Awake caches the exSprite before the iTween value tween begins.
 */
using UnityEngine;

public class _ImageTrans01 : MonoBehaviour {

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
			"from", 0.8f, 
			"to", 0.6f,
			"time", 0.5f, 
			"onupdate", "UpdateFader",
			"looptype", iTween.LoopType.pingPong
		));
	}	
		
	void UpdateFader(float param) {
		// iTween calls this by name with each value. Red, green and blue stay unchanged, and
		// Commit applies the new color.
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, param);
		sprite.Commit();
	}	

	//-----------------------------------------------

}
