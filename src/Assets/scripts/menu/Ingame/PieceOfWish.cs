/*
 * Drives one piece: Initialize finds its four effect children and hides everything,
 * PlayPieceEffect switches on one effect or starts a looping shake, and the correct-move animation
 * tweens the piece to a goal, fades it out, then after the trail time hides it and restores full
 * alpha. Both animations call back by method name through iTween, so those private handlers must
 * keep their names.
 */
using UnityEngine;

/// <summary>
/// 1ピース分のオブジェクトを制御するクラス
/// </summary>
public class	PieceOfWish : MonoBehaviour
{
	// 生成エフェクト
	private	GameObject						m_bornEffectObj;

	// 望み持続エフェクト
	private	GameObject						m_keepEffectObj;

	// 不正解エフェクト
	private	GameObject						m_incorrectEffectObj;

	// 取得軌道エフェクト
	private	GameObject						m_trailEffectObj;


	/// <summary>
	/// 初期設定
	/// </summary>
	public	void Initialize()
	{
		// エフェクトを取得
		m_bornEffectObj = gameObject.FindChildWithAll(PieceOfWishEffectController.BORN, true);
		m_keepEffectObj = gameObject.FindChildWithAll(PieceOfWishEffectController.KEEP, true);
		m_trailEffectObj = gameObject.FindChildWithAll(PieceOfWishEffectController.CORRECT_TRAIL, true);
		m_incorrectEffectObj = gameObject.FindChildWithAll(PieceOfWishEffectController.INCORRECT, true);

		// Leaves the piece and every found effect inactive, so nothing shows until the controller
		// positions and activates it.
		SetInactivatePieceObjectIncludeChildren();
	}


	/// <summary>
	/// ピース及びエフェクト全て非アクティブにする
	/// </summary>
	public	void	SetInactivatePieceObjectIncludeChildren()
	{
		// Each effect is checked because a child missing from the prefab leaves its field null.
		if (m_bornEffectObj != null)
		{
			m_bornEffectObj.SetActive(false);
		}

		if (m_keepEffectObj != null)
		{
			m_keepEffectObj.SetActive(false);
		}

		if (m_trailEffectObj != null)
		{
			m_trailEffectObj.SetActive(false);
		}

		if (m_incorrectEffectObj != null)
		{
			m_incorrectEffectObj.SetActive(false);
		}

		gameObject.SetActive(false);
	}


	/// <summary>
	/// 指定したエフェクトを再生
	/// </summary>
	public	void	PlayPieceEffect(PieceOfWishEffectController.EFFECT_TYPE effectType)
	{
		// 待機エフェクトの場合
		if (effectType == PieceOfWishEffectController.EFFECT_TYPE.WAIT_SHAKE)
		{
			// WAIT_SHAKE has no child object; it is a tween on the piece itself, so it never
			// reaches GetEffectObject.
			PlayPieceWaitShakeEffect();
			return;
		}
			

		// エフェクト取得
		GameObject effect = GetEffectObject(effectType);
		// Unknown types and missing children both end here as a no-op.
		if (effect == null)
		{
			return;
		}

		effect.SetActive(true);
	}


	/// <summary>
	/// エフェクトを取得
	/// </summary>
	public	GameObject	GetEffectObject(PieceOfWishEffectController.EFFECT_TYPE effectType)
	{
		switch (effectType)
		{
		case PieceOfWishEffectController.EFFECT_TYPE.BORN: return m_bornEffectObj;
		case PieceOfWishEffectController.EFFECT_TYPE.KEEP: return m_keepEffectObj;
		case PieceOfWishEffectController.EFFECT_TYPE.CORRECT_TRAIL: return m_trailEffectObj;
		case PieceOfWishEffectController.EFFECT_TYPE.INCORRECT: return m_incorrectEffectObj;
		default: break;
		}
		return null;
	}


	/// <summary>
	/// ピースが待機している際のエフェクト
	/// </summary>
	private	void	PlayPieceWaitShakeEffect()
	{
		// Stops any running tween on this piece first so the shake does not stack on a previous
		// shake or move.
		iTween.Stop(gameObject);

		iTween.ShakeRotation(gameObject, 
							 iTween.Hash("z", 5, 
										 "delay", 1.8f,
										 "time", 1.0f,
										 "loopType", "loop",
                             			 "oncomplete", "FinishPlayPieceWaitShakeEffect",
                             			 "oncompletetarget", gameObject));
	}


	private	void	FinishPlayPieceWaitShakeEffect()
	{
		// Reached through iTween's oncomplete message; clears the z tilt left by the shake.
		gameObject.transform.localRotation = Quaternion.identity;
	}


	/// <summary>
	/// ピースの取得時アニメーション
	/// </summary>
	public void PlayPieceCorrectMoveAnim(Vector3 goalPos, float moveTime)
	{
		iTween.Stop(gameObject);

		// easeInBack pulls the piece slightly backward before accelerating into goalPos;
		// completion calls FinishPieceCorrectMoveAnim by name.
		iTween.MoveTo(
            gameObject, 
			iTween.Hash( "position", goalPos, 
				         "time", moveTime,
                         "oncomplete", "FinishPieceCorrectMoveAnim",
                         "oncompletetarget", gameObject,
                         "oncompleteparams", gameObject,
			             "easeType", "easeInBack"));
	}


	/// <summary>
	/// ピースが取得された際の移動アニメーション終了時
	/// </summary>
	private	void	FinishPieceCorrectMoveAnim()
	{
		// Hides the sprite at once while the trail effect plays out for TRAIL_EFFECT_WAIT_TIME
		// (0.3s) before the piece is reset.
		SetPieceAlpha(0.0f);

		// 軌道エフェクトの時間分待機してからリセット
		StartCoroutine(Utils.WaitForSecondsCallback(PieceOfWishEffectController.TRAIL_EFFECT_WAIT_TIME, OnCompEffectAction));
	}
	

	/// <summary>
	/// 透明度変更
	/// </summary>
	public virtual void SetPieceAlpha(float alpha)
	{
		// Only exSprite pieces change; without that component the call does nothing.
		exSprite sprite = gameObject.GetComponent<exSprite>();
		if (sprite != null)
		{
			var	color = sprite.color;
			sprite.color = new Color(color.r, color.g, color.b, alpha);
		}
	}
	
	/// <summary>
	/// Shared end step for the correct and incorrect paths: deactivation first, then alpha back to
	/// 1 so the piece looks right when shown again.
	/// </summary>
	public void OnCompEffectAction()
	{
		// ピースを非アクティブに
		SetInactivatePieceObjectIncludeChildren();

		// ピースのアルファ値を戻す
		SetPieceAlpha(1.0f);
	}
}
