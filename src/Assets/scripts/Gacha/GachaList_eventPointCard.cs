/*
 * Fills the event-point gacha card from display data and the user's gacha status. AddHeightBG
 * makes the background taller and moves the point block down by the same amount, so the block
 * keeps its place at the bottom.
 */
using UnityEngine;

public class GachaList_eventPointCard : MonoBehaviour {

	/* コンポーネントキャッシュ */
	[SerializeField]
	exSpriteBorder	m_bg;				// 背景

	[SerializeField]
	GameObject		m_ribbonObj;		// リボン

	[SerializeField]
	SysFontText		m_eventText;		// イベント文言

	[SerializeField]
	SysFontText		m_eventDateText;	// 期間

	[SerializeField]
	GameObject		m_pointIcon;		// ポイントアイコン

	[SerializeField]
	SysFontText		m_pointName;		// ポイント名

	[SerializeField]
	SysFontText		m_pointText;		// ポイント数

	[SerializeField]
	GameObject		m_point;			// point全体


	//***************************************************************************
	// 関数


	public void Initialize(GachaEventDisplayData evDisplayData, GachaUserStatus gachaUserStatusData) {
		// 説明.
		m_eventText.Text = evDisplayData.data.description;

		// 終了日.
		m_eventDateText.Text = string.Format(GameString.GetString("GACHA_EVENT_END"), evDisplayData.data.toDate);

		// リボン.
		m_ribbonObj.renderer.material.mainTexture = evDisplayData.ribbonTexture;

		// ポイントアイコン.
		m_pointIcon.renderer.material.mainTexture = evDisplayData.ownPtTexture;

		// ポイント名
		m_pointName.Text = evDisplayData.data.ownPtTitle;

		// 所有ポイント数
		m_pointText.Text = gachaUserStatusData.point.ToString() + evDisplayData.data.ptUnit;
	}


	/// <summary>
	/// 背景縦幅（とともに要素）の追加.
	/// </summary>
	/// <param name="height">Height.</param>
	public void AddHeightBG(float height) {
		// 背景
		m_bg.height += height;

		// With height 40, the background grows by 40 and the point block's local y drops by 40.
		// The offsets add up over repeated calls.
		Vector3 localPos = m_point.transform.localPosition;
		localPos.y -= height;
		m_point.transform.localPosition = localPos;
	}
}
