/*
 * Sub-attribute filter dialog that edits a list of button IDs to show. Initialize loads the list
 * from PlayersStatus. OnClickCloseButton normalizes it, saves it and reports one of three states
 * back to EditCardSortDialog. In storage, an empty list means no filter and a list holding -1
 * means nothing selected. In memory, "all" is every ButtonID and -1 is stripped. m_isBtnOn records
 * what the next press of the all-on/off button will do. The dialog is hidden rather than destroyed
 * on close, and ReOpenInit prepares it for reuse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EditCardSubAttrFilter : MonoBehaviour {

	/// <summary>
	/// These values are passed as ints to EditCardSortDialog.SetSubAttrButtonSprite to pick the
	/// parent button's look.
	/// </summary>
	public enum SUB_ATTR_ON_OFF_STATE{
		ALL_OFF = 0,
		ALL_ON,
		PARTIALLY_ON
	}

	//----------------------------------------
	// 定数
	//----------------------------------------
	const string SPRITE_NAME_BUTTON_RED = "4_btn_card_ok";
	const string SPRITE_NAME_BUTTON_BLUE = "4_btn_card_ng";
	const string SPRITE_NAME_BUTTON_GREEN = "2_btn_sort";
	const string SPRITE_NAME_LABEL_ON = "sort_family_on";
	const string SPRITE_NAME_LABEL_OFF = "sort_family_off";

	const float SPRITE_HEIGHT_RED = 56f;
	const float SPRITE_HEIGHT_GREEN = 48f;

	//----------------------------------------
	// フィールド（インスペクタ設定）
	//----------------------------------------
	[SerializeField]EX2D_Button[] m_subAttrButtons;
	[SerializeField]exSprite m_btnOnOffBG;
	[SerializeField]exSprite m_btnOnOffLabel;
	[SerializeField]EX2D_Button m_backButton;

	//----------------------------------------
	// フィールド（インスペクタ外部設定）
	//----------------------------------------
	//親ダイアログ
	EditCardSortDialog m_parentCardSortDialog;

	//保持情報
	List<int> m_showSubAttrList = new List<int>();
	
	//最後に押下したボタンのON/OFF状態
	bool m_isBtnOn = true;

	//----------------------------------------
	// 初期化
	//----------------------------------------
	public void Initialize( EditCardSortDialog parent ) {
		// Worked example with four buttons: a stored [-1] has Count 1, so the else branch runs. No
		// ButtonID matches -1, so nothing is highlighted, and the toggle is set to select all.
		// Remove(-1) then leaves an empty list.
		m_parentCardSortDialog = parent;
		// フィルタリングのリストを取得する
		m_showSubAttrList = EL_Singleton<PlayersStatus>.GetInstance().GetCardSubAttrFilterMode();
		// フィルタリングのリストが無し（省略指定）か、全部入る数と同じなら、すべて表示状態
		int subAttrCount = m_subAttrButtons.Length;
		if(m_showSubAttrList.Count == 0 || m_showSubAttrList.Count == subAttrCount){
			SetAllSubAttrOn();
		}else{
			//　フィルタリングのリストの状態を回して、リストの状態からボタンの状態を表示する。
			for(int i = 0; i < subAttrCount; i++){
				if(m_showSubAttrList.FindIndex(x => x == m_subAttrButtons[i].ButtonID) != -1){
					SetButtonSprite(m_subAttrButtons[i].gameObject, true);
				}
			}
			SetButtonOnOffSprite( true );
		}
		//共通化のため保存先は-1でとっていたので取り除く
		m_showSubAttrList.Remove(-1);
	}

	public void ReOpenInit() {
		// フィルタリングのリストが無し（省略指定）か、全部入る数と同じなら、すべて表示状態
		int subAttrCount = m_subAttrButtons.Length;
		// After a close, the list is either empty (meaning all) or holds -1. An empty list is
		// rebuilt to every ID while leaving the sprites as they were drawn. -1 is removed so that
		// nothing stays selected.
		if(m_showSubAttrList.Count == 0 || m_showSubAttrList.Count == subAttrCount){
			SetAllSubAttrOn(false);
		}
		//共通化のため保存先は-1でとっていたので取り除く
		m_showSubAttrList.Remove(-1);

		// Re-enables the back-button link that OnClickCloseButton disables.
		Utils.SetBackButtonLink( true, m_backButton );
	}

	/// <summary>
	/// Afterwards the toggle is set so that its next press clears everything.
	/// </summary>
	private void SetAllSubAttrOn(bool isUpdateBtnSprite = true){
		//フィルタリングリストを全件にし、ボタンをON状態にして、ON/OFFボタンをOFF状態にする。
		m_showSubAttrList.Clear();
		int subAttrCount = m_subAttrButtons.Length;
		for(int i = 0; i < subAttrCount; i++){
			m_showSubAttrList.Add(m_subAttrButtons[i].ButtonID);
			//外部から表示のための初期化を行う場合はボタン状態を変えない
			if(isUpdateBtnSprite){
				SetButtonSprite(m_subAttrButtons[i].gameObject, true);
			}
		}
		SetButtonOnOffSprite(false);
	}

	private void SetAllSubAttrOff(){
		//フィルタリングリストを空にし、ボタンをOFF状態にして、ON/OFFボタンをON状態にする。
		m_showSubAttrList.Clear();
		int subAttrCount = m_subAttrButtons.Length;
		for(int i = 0; i < subAttrCount; i++){
			SetButtonSprite(m_subAttrButtons[i].gameObject, false);
		}
		SetButtonOnOffSprite(true);
	}

	/// <summary>
	/// When true, the next press of the toggle selects every sub-attribute. When false, the next
	/// press clears them all.
	/// </summary>
	private void SetButtonOnOffSprite(bool isBtnOn){
		if(isBtnOn){
			Utils.ReplaceSpriteByName( m_btnOnOffBG, SPRITE_NAME_BUTTON_RED, false, true );
			Utils.ReplaceSpriteByName( m_btnOnOffLabel, SPRITE_NAME_LABEL_ON, false, true );
			m_isBtnOn = true;
		}else{
			Utils.ReplaceSpriteByName( m_btnOnOffBG, SPRITE_NAME_BUTTON_BLUE, false, true );
			Utils.ReplaceSpriteByName( m_btnOnOffLabel, SPRITE_NAME_LABEL_OFF, false, true );
			m_isBtnOn = false;
		}
	}

	//----------------------------------------
	// ボタンのイベント
	//----------------------------------------
	public void OnClickOnOffButton(){
		// Acts on the state stored by the last SetButtonOnOffSprite call, not on the current list
		// contents.
		if(this.m_isBtnOn){
			SetAllSubAttrOn();
		}else{
			SetAllSubAttrOff();
		}
	}

	// ボタンのスプライト貼替
	private void SetButtonSprite( GameObject obj, bool isEnable){
		exSprite comp = (exSprite)obj.GetComponent(typeof(exSprite));
		if( isEnable ){
			Utils.ReplaceSpriteByName( comp, SPRITE_NAME_BUTTON_RED, false, true );
			comp.height = SPRITE_HEIGHT_RED;
		}else{
			Utils.ReplaceSpriteByName( comp, SPRITE_NAME_BUTTON_GREEN, false, true );
			comp.height = SPRITE_HEIGHT_GREEN;
		}
	}

	//副属性フィルタのOnClick
	private void OnClickSubAttrFilterButton(EX2D_Button btn){
		// Toggles one ID. With five buttons and four selected, adding the fifth makes Count reach
		// Length, so the toggle switches to clear all. Removing any ID always switches it back to
		// select all.
		int btn_index = m_showSubAttrList.FindIndex(x => x == btn.ButtonID);
		if( btn_index == -1 ){
			m_showSubAttrList.Add( btn.ButtonID );
			SetButtonSprite( btn.gameObject, true );
			if(m_showSubAttrList.Count == m_subAttrButtons.Length){
				SetButtonOnOffSprite( false );
			}else{
				SetButtonOnOffSprite( true );
			}
		}else{
			m_showSubAttrList.RemoveAt( btn_index );
			SetButtonSprite( btn.gameObject, false );
			SetButtonOnOffSprite( true );
		}
	}

	//閉じるボタン
	private void OnClickCloseButton() {
		//何も選ばれていないとき-1で保存して、非表示判定に使う為、特殊な追加を行う。
		if(m_showSubAttrList.Count == 0){
			m_showSubAttrList.Add(-1);
		}else{
			//共通化のため-1が含まれるケース（リストが空でないケース）なので取り除く
			m_showSubAttrList.Remove(-1);

		}
		//非表示に
		gameObject.SetActive(false);

		//フィルタなしのケースは空リストで格納
		if(m_showSubAttrList.Count == m_subAttrButtons.Length){
			// Runs after the -1 marker is added, so with more than one button, an all-selected
			// list is saved as empty, meaning no filter.
			m_showSubAttrList.Clear();
		}
		//ステータスを保存
		EL_Singleton<PlayersStatus>.GetInstance().SetCardSubAttrFilterMode( m_showSubAttrList );

		// 親ダイアログ（カードソートダイアログ）に、現在OnOff状態を送信
		if (m_parentCardSortDialog != null) {
			// This mapping mirrors EditCardSortDialog.RefreshKindButton, so the parent shows the
			// same state as after reopening.
			if(m_showSubAttrList.Count == 0){
				m_parentCardSortDialog.SetSubAttrButtonSprite((int)EditCardSubAttrFilter.SUB_ATTR_ON_OFF_STATE.ALL_ON);
			}else if(m_showSubAttrList.Contains(-1)){
				m_parentCardSortDialog.SetSubAttrButtonSprite((int)EditCardSubAttrFilter.SUB_ATTR_ON_OFF_STATE.ALL_OFF);
			}else{
				m_parentCardSortDialog.SetSubAttrButtonSprite((int)EditCardSubAttrFilter.SUB_ATTR_ON_OFF_STATE.PARTIALLY_ON);
			}
		}

		// The back-button link is switched off while the dialog is hidden, and ReOpenInit turns it
		// on again.
		Utils.SetBackButtonLink( false, m_backButton );
	}
}
