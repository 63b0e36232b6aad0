/*
 * Blinks a sprite border by fading its alpha between 0 and 0.5 with additive blending, and sizes
 * it to the quiz answer window while the state is 1. RequestBlink resets the color and starts an
 * iTween value tween. Each tween's completion callback starts the next leg, so the fade-in and
 * fade-out callbacks alternate until a stop condition ends the loop and sets m_isFinishBlink.
 */
using UnityEngine;

public class QuizGenrePanelFlash : CustomBehaviour
{
	public const float BLINK_SPEED = 2.0f;

	//外枠
	private exSpriteBorder m_spriteBorder;

	//アニメーションが終わったかどうか(1周待つ処理で変になるので)
	private bool m_isFinishBlink = false;

	//初期処理
	protected override void Awake() {
		base.Awake();

		//加算合成にする
		Shader addictiveShader = Shader.Find("Mobile/Particles/Additive");
		base.gameObject.GetComponent<MeshRenderer>().materials[0].shader = addictiveShader;
		
		//exSpriteBorderを取得
		m_spriteBorder = base.gameObject.GetComponent<exSpriteBorder>();
		// Starts fully transparent so nothing shows before the first blink.
		m_spriteBorder.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	}


	//点滅処理を呼ぶ
	public void RequestBlink() {
		// Ignores the request while GameFunction is positive and a loop is still running, so a
		// second tween chain is not stacked on the first.
		if (GameFunction > 0 && ! m_isFinishBlink) { return; }

		//色を初期化する
		m_spriteBorder = base.gameObject.GetComponent<exSpriteBorder>();
		m_spriteBorder.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		m_isFinishBlink = false;

		// Fades up from 0 to 0.5 over one second, so a full blink takes two seconds.
		ChangeEffectBarAlpha(0.0f, 0.5f, 1.0f, 0.0f, "OnComplteEffectAlphaMax");

		RequestFunctionWithWakeup(1);
	}
	
	public void RequestRemoveEffect() {
		FinishFunctionWithSleep();
	}
	
	//更新
	private void Update() {
		switch (GameState)
		{
			// Copies the answer window sprite's scale every frame so the border keeps its size.
			case 1:
				//サイズを調整する
				QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
				exSprite resultPlate = quizManager.AnswerWindow.GetComponent<exSprite>();
				Vector2 size = resultPlate.scale;
				m_spriteBorder.scale = size;
			
				break;
			
			default: break;
		}
	}
	
	//最大まで透明にする
	private void OnComplteEffectAlphaMax() {
		ChangeEffectBarAlpha(0.5f, 0.0f, 1.0f, 0.0f, "OnComplteEffectAlphaMin");
	}
	
	//最小まで透明にする
	private void OnComplteEffectAlphaMin() {
		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();

		if (quizManager == null) {
			m_isFinishBlink = true;
			return;
		}

		//Quizシーンだった場合は処理をやめる
		if (quizManager.GetState() == QuizManager.State.Quiz) {
			m_isFinishBlink = true;
			return;
		}

		// Stops once GameFunction is zero or below, and marks the loop finished so RequestBlink
		// can start again.
		if (GameFunction <= 0) { m_isFinishBlink = true; return; }

		ChangeEffectBarAlpha(0.0f, 0.5f, 1.0f, 0.0f, "OnComplteEffectAlphaMax");
	}

	//実際処理の部分
	private void ChangeEffectBarAlpha(float srcValue, float dstValue, float finishTime, float delayTime, string callbackName) {
		// The callbacks are passed by name, so each string must match its method exactly.
		iTween.ValueTo(
			base.gameObject,
			iTween.Hash(
			"from", srcValue,
			"to", dstValue,
			"time", finishTime,
			"delay", delayTime,
			"islocal", true,
			"easetype", iTween.EaseType.linear,
			"onupdate", "OnUpdateGenrePanelAlpha",
			"onupdatetarget", base.gameObject,
			"oncomplete", callbackName,
			"oncompletetarget", base.gameObject
			));
	}
	
	//実際変動させる部分
	private void OnUpdateGenrePanelAlpha(float alpha) {
		//外枠を変動させる
		m_spriteBorder.color = new Color(1.0f, 1.0f, 1.0f, alpha);
	}
}
