using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 施設解放結果・覚醒情報の表示ダイアログ
/// (Prefabs/Area/Event/UHG/AreaAwakeFacilityImproveResultDialog)
/// </summary>
public class AreaAwakeFacilityImproveResultDialog : DialogBase
{
	/// <summary>
	/// ボタン2つ(はい/いいえ)のダイアログ
	/// </summary>
	public const int DIALOG_TYPE_YESNO	= 2;

	/// <summary>
	/// 覚醒能力の行の高さ
	/// </summary>
	private const float AWAKE_ITEM_HEIGHT = 65.12f;

	[SerializeField] private SysFontText	m_titleText		= null;		// タイトル
	[SerializeField] private SysFontText	m_messageText	= null;		// 本文
	[SerializeField] private GameObject		m_skillRoot		= null;		// 覚醒能力の親
	[SerializeField] private GameObject		m_okButton		= null;		// OKボタン
	[SerializeField] private GameObject		m_yesButton		= null;		// はいボタン
	[SerializeField] private GameObject		m_noButton		= null;		// いいえボタン

	/// <summary>
	/// 背景タップで閉じられるか
	/// </summary>
	private bool m_enableTap = false;

	/// <summary>
	/// ダイアログのセッティング
	/// </summary>
	/// <param name="skillList">表示する覚醒能力</param>
	/// <param name="message">本文</param>
	/// <param name="title">タイトル</param>
	/// <param name="enableTap">背景タップで閉じられるか</param>
	/// <param name="dialogType">1:OK 2:はい/いいえ</param>
	public void SetupAreaAwakeFacilityImproveDialog( List<SkillData> skillList, string message, string title, bool enableTap, int dialogType )
	{
		m_titleText.Text	= title;
		m_messageText.Text	= message;
		m_enableTap			= enableTap;

		// Any type other than 2 shows only OK, so exactly one of OK or the yes/no pair is visible.
		m_okButton.SetActive( dialogType != DIALOG_TYPE_YESNO );
		m_yesButton.SetActive( dialogType == DIALOG_TYPE_YESNO );
		m_noButton.SetActive( dialogType == DIALOG_TYPE_YESNO );

		// 覚醒能力を並べる
		Object awakeItemPrefab = Resources.Load( "Prefabs/Card/AwakeItem" );
		// skillList must not be null; an empty list adds no rows.
		for( int i = 0; i < skillList.Count; ++i )
		{
			GameObject awakeItemObj = (GameObject)Instantiate( awakeItemPrefab );
			CardAwakeItem awake = awakeItemObj.GetComponent<CardAwakeItem>();
			awake.SetItem( skillList[i], true );
			// Reparenting keeps the world transform, so the local scale is reset to one after the
			// parent is set, not before.
			awake.transform.parent			= m_skillRoot.transform;
			// Rows stack downward one row height apart, so with i = 2 the row sits at y = -130.24.
			awake.transform.localPosition	= new Vector3( 0f, -AWAKE_ITEM_HEIGHT * i, -5f );
			awake.transform.localScale		= Vector3.one;
		}
	}

	private void OnOKButtonPressed( EX2D_Button button )
	{
		// Only the waiting state closes the dialog, so repeated taps during the close animation do
		// nothing.
		if( state == STATE_WAIT )
		{
			Close( DialogManager.RESULT_YES );
		}
	}

	private void OnYesButtonPressed( EX2D_Button button )
	{
		if( state == STATE_WAIT )
		{
			Close( DialogManager.RESULT_YES );
		}
	}

	private void OnNoButtonPressed( EX2D_Button button )
	{
		if( state == STATE_WAIT )
		{
			Close( DialogManager.RESULT_NO );
		}
	}

	/// <summary>
	/// 背景タップ
	/// </summary>
	private void OnPressedBG( EX2D_Button button )
	{
		// A background tap counts as "No", and only when tapping was enabled in setup.
		if( m_enableTap && state == STATE_WAIT )
		{
			Close( DialogManager.RESULT_NO );
		}
	}
}
