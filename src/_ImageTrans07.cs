using UnityEngine;

/// <summary>
/// Blinks the sprite's alpha between 1.0 and 0.0, each way taking 1.4 seconds, only between play
/// and stop. play restarts existing tweens and creates one only if none exists.
/// </summary>
public class _ImageTrans07 : MonoBehaviour {

	exSprite	sprite;
	bool		isActive;

	//-----------------------------------------------
	// 初期化.
	
	void Awake () {
		sprite = gameObject.GetComponent<exSprite>();
	}

	void Start () {
	}

	//-----------------------------------------------
	// ステータスPingPong.

	// ボタンのステータスアイコンのアルファをPingPong.	
	void SetAlphaPingPong(){
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1.0f, 
			"to", 0.0f,
			"time", 1.4f, 
			"onupdate", "UpdateFader",
			"looptype", iTween.LoopType.pingPong
		));
	}	
		
	void UpdateFader(float param) {
		// Once stop clears isActive, values from the tween are ignored.
		if(isActive){
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, param);
			sprite.Commit();
		}
	}
	
	// 再生.
	
	public void play(){
		// 点滅開始.
		isActive = true;

		var tweens = GetComponents<iTween>();
		foreach (var r in tweens) {
			r.Restart();
		}

		if (tweens.Length == 0) {
			SetAlphaPingPong ();
		}
	}
	
	public void stop(){
		
		// オブジェクトが無かったら止める.
		if(sprite == null){
			return ;
		}

		// Leaves the sprite fully transparent white.
		sprite.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		iTween.Stop( gameObject );
		isActive = false;	// 点滅停止.
	}	

	//-----------------------------------------------

}
