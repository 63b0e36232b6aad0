/*
 * Collects the group switch buttons, the selection button and the event name base under the root,
 * then the middle and rule buttons and the period text under the top info area. ParseUIObject runs
 * inside the base Parse, and ParseTopInfo runs after the back button is generated, so both can
 * rely on TopInfoObjRoot.
 */
using UnityEngine;
using System.Collections.Generic;

// 進化フェスターキケン
public class EvolFestivalTopMenuWindow : EvolFestivalWindowBase
{
	#region ▽ Declaration

	private List<GameObject> m_groupButtons;
	private GameObject m_selectionButton;
	private SysFontText m_untilTimeText;
	private GameObject m_eventNameBaseObj;
	private GameObject m_btnMiddleObj;
	private GameObject m_btnRuleObj;

	// グループ切り替えボタン
	public List<GameObject> GroupButtons{ get{ return m_groupButtons; } }

	// ガチャ画面への切り替え
	public GameObject SelectionButton{ get{ return m_selectionButton; } }

	private static readonly string UI_GROUP_BUTTONS			= "UI_GROUP_{0}_BUTTON";
	private static readonly string UI_SELECTION_BUTTON		= "UI_SELECTION_BUTTON";

	// イベント終了までの期間.
	public SysFontText UntilTimeText{ get{ return m_untilTimeText; } }

	// イベント名ベース.
	public GameObject EventNameBaseObj{ get{ return m_eventNameBaseObj; } }

	// イベント終了までの期間.
	private static readonly string UI_INFO_TEXT_PERIOD		= "UI_INFO_TEXT_PERIOD";

	// イベント名ベース.
	private static readonly string UI_EVENT_NAME_BASE		= "UI_EVENT_NAME_BASE";

	// 中央の期間などを囲っているTEXTのサイズ調整Object.
	public GameObject ButtonMiddleObj{ get{ return m_btnMiddleObj; } }

	// イベントルール表示.
	public GameObject ButtonRuleObj{ get{ return m_btnRuleObj; } }

	// 中央の期間などを囲っているTEXTのサイズ調整Object
	private static readonly string UI_BTN_MIDDLE			= "UI_INFO_BTN_MIDDLE";

	// イベントルール表示
	private static readonly string UI_BTN_RULE				= "UI_INFO_BTN_RULE";

	#endregion ▲ Declaration

	#region ▽ Function

	protected override bool ParseUIObject()
	{
		if (m_rootObject == null)
		{
			return false;
		}

		if (!base.ParseUIObject())
		{
			return false;
		}

		// The expected name starts at UI_GROUP_A_BUTTON and advances only after a match, so
		// buttons are collected only if they appear in hierarchy order. For example, children in
		// the order A, C, B give a list of [A, B], because C is skipped while B is still expected.
		char groupChar = 'A';

		foreach (Transform child in m_rootObject.transform)
		{
			string groupButtonsName = string.Format(UI_GROUP_BUTTONS, groupChar);
			if (child.name.Contains(groupButtonsName))
			{
				if (m_groupButtons == null)
				{
					m_groupButtons = new List<GameObject>();
				}
				m_groupButtons.Add(child.gameObject);

				++groupChar;
			}
			else if (child.name.Contains(UI_SELECTION_BUTTON))
			{
				m_selectionButton = child.gameObject;
			}
			else if (child.name.Contains(UI_EVENT_NAME_BASE))
			{
				m_eventNameBaseObj = child.gameObject;
			}
		}

		// m_infoObj 以下にボタンが存在するため、 m_infoObj 解析後に処理する
		if (TopInfoObjRoot != null)
		{
			foreach (Transform child in TopInfoObjRoot.transform)
			{
				if (child.name.Contains(UI_BTN_MIDDLE))
				{
					m_btnMiddleObj = child.gameObject;
				}
				else if (child.name.Contains(UI_BTN_RULE))
				{
					m_btnRuleObj = child.gameObject;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// The base call fills TicketCounter first, and then the period text is read. GetComponent
	/// leaves UntilTimeText null if the matched child has no SysFontText.
	/// </summary>
	protected override void ParseTopInfo()
	{
		if (TopInfoObjRoot == null)
		{
			return;
		}
		base.ParseTopInfo();

		foreach (Transform child in TopInfoObjRoot.transform)
		{
			// イベント終了までの期間.
			if (child.name.Contains(UI_INFO_TEXT_PERIOD))
			{
				m_untilTimeText = child.gameObject.GetComponent<SysFontText>();
			}
		}
	}

	#endregion ▲ Function
}
