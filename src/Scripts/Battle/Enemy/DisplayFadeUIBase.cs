using UnityEngine;

/// <summary>
/// 敵の下に出すゲージの基底. 値が変わると表示し、しばらくしたらフェードして消える.
/// </summary>
public abstract class DisplayFadeUIBase : MonoBehaviour
{
	private const float DISPLAY_TIME = 2.0f;	// 表示し続ける時間
	private const float FADE_TIME = 0.5f;		// フェードアウトにかける時間
	private const float UI_POS_Z = 370f;

	protected Transform m_parentTransform;		// ゲージを出す対象(敵)

	private Camera m_battleCamera;
	private Camera m_uiCamera;
	private float m_displayTime;

	//!< 対象を映すカメラと、ゲージを映すカメラ.
	protected void SetupCamera()
	{
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		m_battleCamera = gameManager.BattleCamera;
		m_uiCamera = (DeckManager.I.ExternalUICamera != null) ? DeckManager.I.ExternalUICamera : gameManager.UICamera;
	}

	//!< 対象の下にゲージを置き、表示時間が過ぎたらフェードさせる.
	protected void SetDisplayFadeUIObjPos()
	{
		if (m_parentTransform != null && m_battleCamera != null && m_uiCamera != null)
		{
			Vector3 screenPos = m_battleCamera.WorldToScreenPoint(m_parentTransform.position);
			screenPos.z = 0f;
			Vector3 worldPos = m_uiCamera.ScreenToWorldPoint(screenPos);
			worldPos.y -= GetFadeUIDownPosY();
			worldPos.z = UI_POS_Z;
			transform.position = worldPos;
		}

		if (m_displayTime > 0f)
		{
			m_displayTime -= Time.deltaTime;
			if (m_displayTime < FADE_TIME)
			{
				SetFadeUIAlpha(Mathf.Clamp01(m_displayTime / FADE_TIME));
			}
		}
	}

	//!< ゲージを表示し直す(しばらくしたら消える).
	public void SetAlpha()
	{
		m_displayTime = DISPLAY_TIME + FADE_TIME;
		SetFadeUIAlpha(1f);
	}

	protected abstract void SetFadeUIAlpha(float alpha);
	protected abstract float GetFadeUIAlpha();
	protected abstract float GetFadeUIDownPosY();
}
