using System;
using UnityEngine;

/// <summary>
/// ギャラリーのキービジュアルのタイトル (Prefabs/Gallery/GalleryKeyVisualTitleWindow).
/// イベント名を表示し、押すとイベント一覧を開くデリゲートを呼びます.
/// </summary>
public class GalleryKeyVisualTitleWindow : MonoBehaviour
{
	[SerializeField] private SysFontText m_titleText = null;
	[SerializeField] private EX2D_Button m_button = null;

	/// <summary>
	/// 押された時のデリゲート
	/// </summary>
	public Action onClick = null;

	private Transform m_cachedTransform = null;

	public Transform CachedTransform
	{
		get
		{
			if (m_cachedTransform == null)
			{
				m_cachedTransform = transform;
			}
			return m_cachedTransform;
		}
	}

	public string Text
	{
		get { return m_titleText.Text; }
		set { m_titleText.Text = value; }
	}

	public bool IsEnabledTouch
	{
		get { return m_button.ButtonEnable; }
		set { m_button.ButtonEnable = value; }
	}

	private void OnPressedTitle(EX2D_Button button)
	{
		if (onClick != null)
		{
			onClick();
		}
	}
}
