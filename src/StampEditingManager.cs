using System;
using UnityEngine;

/// <summary>
/// スタンプ加工画面（討伐ポータルのスタンプ加工ボタンから開く）
/// </summary>
public class StampEditingManager : EL_Singleton<StampEditingManager>
{
	private Action m_onClose;

	/// <summary>
	/// 画面を開く
	/// </summary>
	/// <param name="onClose">閉じた後の処理</param>
	public void Open(Action onClose)
	{
		m_onClose = onClose;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnPressedBackButton(EX2D_Button button)
	{
		// The callback is copied and cleared before Destroy and invoking it, so a second press
		// cannot run it twice.
		Action onClose = m_onClose;
		m_onClose = null;
		Destroy(gameObject);
		if (onClose != null)
		{
			onClose();
		}
	}

	/// <summary>
	/// ソフトウェアリセット時は何も呼ばずに破棄する
	/// </summary>
	public void SoftwareReset()
	{
		m_onClose = null;
		Destroy(gameObject);
	}
}
