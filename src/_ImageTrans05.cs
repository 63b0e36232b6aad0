/*
 * Pulses the sprite's brightness between 0.5 and 0.1, each way taking 0.5 seconds, while the
 * material uses the additive ex2D/Add shader. play turns on the color updates, and stop switches
 * back to ex2D/Alpha Blended with opaque white.
 */
using UnityEngine;

public class _ImageTrans05 : MonoBehaviour {

	exSprite	sprite;
	Shader shader;
	bool		isActive;

	//-----------------------------------------------
	// 初期化.
	
	void Awake () {
		sprite = gameObject.GetComponent<exSprite>();
	}

	void Start () {
		//-------------------
		// アルファをPingPong.
		shader = Shader.Find("ex2D/Add");
		// The tween starts here, but isActive stays false until play, so the color does not change
		// before then.
		renderer.material.shader = shader;
		SetAlphaPingPong();
	}

	//-----------------------------------------------
	// ステータスPingPong.

	// ボタンのステータスアイコンのアルファをPingPong.	
	void SetAlphaPingPong(){
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0.5f, 
			"to", 0.1f,
			"time", 0.5f, 
			"onupdate", "UpdateFader",
			"looptype", iTween.LoopType.pingPong
		));
	}	
		
	void UpdateFader(float param) {
		if(isActive){
			// The tween value sets red, green and blue together with alpha fixed at 1, so under
			// the additive shader it changes brightness.
			sprite.color = new Color(param, param, param, 1.0f);
			sprite.Commit();
		}
	}

	// 再生.
	
	public void play(){
		// 点滅開始.
		shader = Shader.Find("ex2D/Add");
		renderer.material.shader = shader;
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
		// 点滅停止.
		shader = Shader.Find("ex2D/Alpha Blended");
		// The tween is not stopped here; it keeps running and its values are ignored while
		// isActive is false.
		renderer.material.shader = shader;

		sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		isActive = false;	
	}


	//-----------------------------------------------

}
