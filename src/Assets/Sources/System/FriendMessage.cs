/*
 * Lists the friends that can be messaged, one page at a time, and lets the user open one friend's
 * messages, move between pages, or send one typed message to every friend on the current page.
 * BuildPage reads the current page from FriendManager's shared FriendInfo and rebuilds the rows
 * and scroll range. Page changes request new data and call BuildPage again from the callback. The
 * private state gates the list, arrow, page-number and broadcast handlers, and ChangeState also
 * sets which of five buttons respond. A broadcast runs in order: open the text field, type on the
 * keyboard, send, confirm yes/no, network request, result dialog, then reset to MAIN.
 */
using UnityEngine;
using System.Collections.Generic;

//##################################################
//Message
//##################################################
public class FriendMessage : MonoBehaviour {
	//**********************************************************************
	//Seirialize
	//**********************************************************************
	[SerializeField]
	private SysFontText							text_field;
	
	/// <summary>
	/// Page indicator group, shown only when the current page has entries.
	/// </summary>
	[SerializeField]
	private GameObject							obj_page;
	[SerializeField]
	private SysFontText							text_page;
	
	[SerializeField]
	private GameObject							obj_arrow_l;
	[SerializeField]
	private GameObject							obj_arrow_r;
	
	[SerializeField]
	private GameObject							swipe_target;
	
	[SerializeField]
	private GameObject							obj_text_field;
	
	[SerializeField]
	private GameObject							obj_collective_message;
	
	[SerializeField]
	private exSpriteFont						text_not_found;
	
	[SerializeField]
	private GameObject							obj_back_button;
	/// <summary>
	/// Not serialized; it holds a keyboard instance only while input is open. OnPressedTextField
	/// creates it and the keyboard callback destroys it and sets it to null.
	/// </summary>
	private GameObject							obj_keyboard;
	
	[SerializeField]
	private EX2D_Button							button_back;
	[SerializeField]
	private EX2D_Button							button_collective_message;
	[SerializeField]
	private EX2D_Button							button_text_field;
	[SerializeField]
	private EX2D_Button							button_text_field_send;
	[SerializeField]
	private EX2D_Button							button_text_field_close;
	
	//**********************************************************************
	//Local
	//**********************************************************************
	private enum STATE {
		  MAIN
		, TEXT_FIELD
		, TEXT_FIELD_INPUT
		, SEND
		, REQ
	}
	/// <summary>
	/// Handlers for rows, arrows, page number and broadcast do nothing unless this is MAIN, so a
	/// pending request or open dialog blocks them.
	/// </summary>
	private STATE								state					= STATE.MAIN;
	
	/// <summary>
	/// One row instance per entry on the current page; BuildPage destroys and replaces all of them
	/// on every rebuild.
	/// </summary>
	private GameObject[]						obj_list				= null;
	
	/// <summary>
	/// Survives closing the text field with the × button; it is cleared only in
	/// OnCollectiveMessageEndComplete after a send attempt.
	/// </summary>
	private string								text_message			= string.Empty;
	
	/// <summary>
	/// Local y of the first row; each later row sits lower by the earlier rows' heights plus
	/// list_line_height.
	/// </summary>
	public float								list_default_y			= 120;
	public float								list_line_height		= 5;
	
	/// <summary>
	/// Added to the total list height to get the scroll range, clamped at 0: e.g. 600 of rows gives
	/// 200, while 300 gives 0 (no scrolling).
	/// </summary>
	public float								swipe_max_y_offset		= -400;
	
	/// <summary>
	/// Row ii starts at x = dbg_list_default_pos and slides to x = 0 over dbg_list_time after
	/// dbg_list_delay * ii + dbg_list_delay_offset seconds: e.g. the third row (ii = 2) waits 0.075
	/// * 2 + 0.25 = 0.4 s.
	/// </summary>
	public float								dbg_list_time			= 0.5f;
	public float								dbg_list_delay			= 0.075f;
	public float								dbg_list_delay_offset	= 0.25f;
	public float								dbg_list_default_pos	= 600;
	
	//**********************************************************************
	//Start,Update
	//**********************************************************************
	void Start() {
		BuildPage();
		
		//メッセージ入力
		obj_text_field.SetActive(false);
		
		// The text field starts hidden, so its close button is taken off the GUI controller's
		// back-button stack; it is pushed again only when the field opens.
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(button_text_field_close);
	}
	
	void Update() {
		
	}
	
	//**********************************************************************
	//Build
	//**********************************************************************
	private void BuildPage() {
		//ページ構築
		int _LOOP_MAX;
		
		//フレンドリスト
		for(_LOOP_MAX = 0; obj_list != null && _LOOP_MAX < obj_list.Length; _LOOP_MAX++) {
			// obj_list is null on the first build, so this loop is skipped then.
			GameObject.Destroy(obj_list[_LOOP_MAX]);
			obj_list[_LOOP_MAX] = null;
		}
		
		// FriendInfo holds the current page: data_list and texture_array indexed in parallel, plus
		// page_now and page_max.
		FriendManager.FriendInfo _info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		
		//結果なし
		text_not_found.gameObject.SetActive(_info.data_list.Count <= 0);
		
		_LOOP_MAX = _info.data_list.Count;
		// The broadcast button needs at least one entry and the age flag that FriendMenu sets from
		// its community age check before this screen opens.
		if(_LOOP_MAX > 0 && EL_Singleton<FriendManager>.GetInstance().IsCommunityAllowedAge()) {
			//一括配信ボタン表示
			obj_collective_message.SetActive(true);
		}
		else {
			//一括配信ボタン非表示
			obj_collective_message.SetActive(false);
		}

		//ページ
		obj_page.SetActive(_info.data_list.Count > 0);
		// Shows e.g. "2/5"; on page 1 of 5 only the right arrow shows, on 5 of 5 only the left.
		text_page.Text			= _info.page_now.ToString() + "/" + _info.page_max.ToString();
		obj_arrow_l.SetActive(_info.page_now > 1);
		obj_arrow_r.SetActive(_info.page_now < _info.page_max);
		
		obj_list = new GameObject[_info.data_list.Count];
		
		//リスト生成
		float _height = 0.0f;
		for(int ii = 0; ii < _info.data_list.Count; ii++) {
			// Rows are parented to swipe_target, so scrolling that object moves all rows together.
			obj_list[ii]							= GameObject.Instantiate(Resources.Load("Prefabs/Friend/FriendList")) as GameObject;
			obj_list[ii].transform.parent			= swipe_target.transform;
			// Row ii is placed using the height summed over rows 0..ii-1: with heights of 100 and
			// a gap of 5, rows land at y = 120, 15, -90.
			obj_list[ii].transform.localPosition	= new Vector3(dbg_list_default_pos, list_default_y - _height, -1.0f);
			
			//x = 0にアニメーション
			iTween.MoveTo(obj_list[ii], iTween.Hash(
									"x"				, 0
									, "islocal"		, true
									, "time"		, dbg_list_time
									, "delay"		, dbg_list_delay * ii + dbg_list_delay_offset
									, "easetype"	, iTween.EaseType.easeOutQuart
			));
			
			FriendList _list	= obj_list[ii].GetComponent<FriendList>();
			// The height is added after placing this row, so it only shifts the rows that follow.
			_height				+= _list.GetHeight();
			_height += list_line_height;
			FriendData _data	= (FriendData)_info.data_list[ii];

			// Assumes texture_array has an entry for every data_list index.
			_list.Setup(_data, _info.texture_array[ii], true, true, false);
			_list.SetButtonType(FriendList.BUTTON_TYPE.NONE, FriendList.BUTTON_STATE.NONE);
			_list.SetOnPressedBGDelegate(OnPressedList);
		}
		
		//SwipeController再設定
		Vector3 _swipe_pos				= swipe_target.transform.localPosition;
		// Scroll goes back to the top on every rebuild, since the new page's rows start again at
		// list_default_y.
		_swipe_pos.y					= 0;
		swipe_target.transform.localPosition = _swipe_pos;
		
		EX2D_SwipeController.SwipeInfo _info_swipe	= new EX2D_SwipeController.SwipeInfo();
		_info_swipe.target							= swipe_target;
		// Only vertical scrolling is allowed; the range comes from the summed row heights and
		// swipe_max_y_offset.
		_info_swipe.pos_max							= new Vector2(0, Mathf.Max(0, _height + swipe_max_y_offset));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(_info_swipe);
	}
	
	//**********************************************************************
	//OnClick
	//**********************************************************************
	//--------------------------------------------------
	//Back
	//--------------------------------------------------
	private void OnBackButton(EX2D_Button button) {
		// While a profile is shown the back press is ignored and the screen stays.
		if(ProfileManager.isEnable()) {
			//プロフィール表示中
			return;
		}
		
		//メニュー遷移
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MENU, false);
	}
	
	//--------------------------------------------------
	//一括配信
	//--------------------------------------------------
	private void OnPressedCollectiveMessage() {
		//特定条件下でボタン反応しない
		if(state != STATE.MAIN) { return; }
		
		//メッセージ入力
		ChangeState(STATE.TEXT_FIELD);
		// Opens the text field, registers its close button as the back target and stops list
		// scrolling; OnPressedCollectiveMessageClose and OnCollectiveMessageEndComplete undo all
		// three.
		obj_text_field.SetActive(true);
		EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(button_text_field_close);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
	}
	
	/// <summary>
	/// An empty message or an empty page plays the cancel sound and leaves the state at TEXT_FIELD,
	/// so the user can keep editing.
	/// </summary>
	private void OnPressedCollectiveMessageSend(EX2D_Button button) {
		//送信ボタン
		
		if(text_message.Length <= 0) {
			//入力無しで送信しようとしたのでキャンセル
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			return;
		}
		
		FriendManager.FriendInfo _info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		if(_info.data_list.Count <= 0) {
			//空で送信しようとしたのでキャンセル
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			return;
		}
		
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		
		//送信確認
		ChangeState(STATE.SEND);
		
		// Each dialog here is created by instantiating the prefab first and then configuring it
		// through the DialogManager singleton, in that order.
		GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE.YES_NO, null, GameString.GetString("FRIEND_MESSAGE_CONF"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnCollectiveMessageConfirmComplete);
	}
	
	/// <summary>
	/// Result 1 is YES; any other choice goes back to TEXT_FIELD and keeps the typed text.
	/// </summary>
	private void OnCollectiveMessageConfirmComplete(int result) {
		if(result != 1) {
			//Dialog, キャンセル (OK=0, YES=1, NO=2, CANCEL=3)
			ChangeState(STATE.TEXT_FIELD);
			return;
		}
		
		//breezeUserIdリストの生成
		FriendManager.FriendInfo _info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();
		List<int> _breeze_list = new List<int>();
		for(int ii=0; ii<_info.data_list.Count; ii++) {
			FriendData _data = (FriendData)_info.data_list[ii];
			// Entries without a positive userId are left out of the recipient list.
			if(_data.userId <= 0) continue;
			
			_breeze_list.Add(_data.userId);
		}
		if(_breeze_list.Count <= 0) {
			//一括配信対象者なしなので、成功ダイアログと終了
			OnSendMessageComplete(-1000);
			return;
		}
		
		int[] _breeze_ary = _breeze_list.ToArray();
		// The whole page's ids and the text go in one request; OnSendMessageComplete receives the
		// result.
		NetworkRequestManager.GetInstance().requestSendMessage(_breeze_ary, text_message, OnSendMessageComplete);
	}
	
	/// <summary>
	/// A negative result shows the error text, any other shows the success text and sound; both
	/// dialogs close into OnCollectiveMessageEndComplete.
	/// </summary>
	private void OnSendMessageComplete(int result) {
		//処理後ダイアログ
		
		if(result < 0) {
			//ERROR
			GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE.OK, null, GameString.GetString("FRIEND_MESSAGE_ERROR"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnCollectiveMessageEndComplete);
		}
		else {
			//OK
			GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE.OK, null, GameString.GetString("FRIEND_MESSAGE_SUCCESS"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnCollectiveMessageEndComplete);
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SendMessage, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		}
	}
	
	/// <summary>
	/// Runs after either outcome, so the message is cleared and the text field closed even when
	/// sending failed.
	/// </summary>
	private void OnCollectiveMessageEndComplete(int result) {
		ChangeState(STATE.MAIN);
		
		//メッセージクリア
		text_message		= string.Empty;
		text_field.Text		= string.Empty;
		
		obj_text_field.SetActive(false);
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(button_text_field_close);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
	}
	
	/// <summary>
	/// Empty on purpose: it takes presses on the background collider so they do not reach controls
	/// underneath.
	/// </summary>
	private void OnPressedBGCollider(EX2D_Button button) {
		//操作ブロック
	}
	
	/// <summary>
	/// Closes the field without clearing text_message, so reopening shows the earlier draft.
	/// </summary>
	private void OnPressedCollectiveMessageClose(EX2D_Button button) {
		//×ボタン
		ChangeState(STATE.MAIN);
		obj_text_field.SetActive(false);
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(button_text_field_close);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
	}
	
	//--------------------------------------------------
	//List
	//--------------------------------------------------
	private void OnPressedList(FriendData friend_data, Texture2D leader_chara_texture) {
		//特定条件下でボタン反応しない
		if(state != STATE.MAIN) { return; }
		
		// REQ blocks further presses until the callback. On error it returns to MAIN; on success
		// the scene changes and the state stays REQ.
		ChangeState(STATE.REQ);
		EL_Singleton<FriendManager>.GetInstance().SetDetailFriendData(friend_data);
		EL_Singleton<FriendManager>.GetInstance().SetDetailFriendTexture(leader_chara_texture);

		// Loads the first page of this friend's messages after the detail friend data and texture
		// are stored.
		EL_Singleton<FriendManager>.GetInstance().RequestListMessage(1, (int result) => {
			//通信エラー
			if(result < 0) {
				ChangeState(STATE.MAIN);
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.OK, result, null, 0);
				return;
			}
			
			EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MESSAGE_VIEW, false);
		});
	}
	
	//--------------------------------------------------
	//ページ
	//--------------------------------------------------
	//<ボタン
	private void OnPressedArrowL(EX2D_Button button) {
		//特定条件下でボタン反応しない
		if(state != STATE.MAIN) { return; }
		
		ChangeState(STATE.REQ);
		// The request uses page_now - 1. The state returns to MAIN before the error check, so the
		// screen is usable again whether or not the page loaded.
		EL_Singleton<FriendManager>.GetInstance().SearchMessageSendFriend(EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now - 1, (int result) => {
			ChangeState(STATE.MAIN);
			//通信エラー
			if(result < 0) {
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.OK, result, null, 0);
				return;
			}
			
			BuildPage();
		});
	}
	
	//>ボタン
	private void OnPressedArrowR(EX2D_Button button) {
		//特定条件下でボタン反応しない
		if(state != STATE.MAIN) { return; }
		
		ChangeState(STATE.REQ);
		// Same as the left arrow but with page_now + 1; the arrow is only visible while page_now <
		// page_max.
		EL_Singleton<FriendManager>.GetInstance().SearchMessageSendFriend(EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now + 1, (int result) => {
			ChangeState(STATE.MAIN);

			//通信エラー
			if(result < 0) {
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.OK, result, null, 0);
				return;
			}
			
			BuildPage();
		});
	}
	
	//PB
	private void OnPressedChange() {
		//特定条件下でボタン反応しない
		if(state != STATE.MAIN) { return; }
		// Pages range from 1 to page_max. Here state is assigned directly, not through
		// ChangeState, so the five buttons keep their enable flags and only the handlers' state
		// checks see REQ.
		BootChangePage(EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now, 1, EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_max, (int _no) => {
			state = STATE.REQ;
			EL_Singleton<FriendManager>.GetInstance().SearchMessageSendFriend(_no, (int result) => {
				state = STATE.MAIN;
				//通信エラー
				if(result < 0) {
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.OK, result, null, 0);
					return;
				}
				
				BuildPage();
			});
		});
	}
	
	//--------------------------------------------------
	//ページ移動ダイアログ
	//--------------------------------------------------
	private void BootChangePage(int now, int min, int max, System.Action<int> _onOK) {
		// The dialog is parented to this screen at z = -430 with unit scale.
		PageChangeDialog _dialog = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
		_dialog.transform.parent		= this.transform;
		_dialog.transform.localPosition	= new Vector3(0, 0, -430);
		_dialog.transform.localScale	= Vector3.one;
		
		PageChangeDialog.InitData _init_data	= new PageChangeDialog.InitData();
		_init_data.curPage						= now;
		// Digit count of the last page, e.g. page_max 120 gives 3.
		_init_data.figureMax					= max.ToString().Length;
		_init_data.pageMax						= max;
		_init_data.pageMin						= min;
		_init_data.isAutoClose					= true;
		
		// Scrolling is off while the dialog is open and comes back on with any result.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
		_dialog.Initialize(_init_data, (PageChangeDialog.Result _result, int _num) => {
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
			// _onOK runs only for OK with a page other than the current one, and it is set to null
			// after the first call, so it runs at most once.
			if(_result == PageChangeDialog.Result.OK && _num != now) { if(_onOK != null) { _onOK(_num); _onOK = null; } }
		});
	}
	
	//--------------------------------------------------
	//メッセージ入力
	//--------------------------------------------------
	private void OnPressedTextField(EX2D_Button button) {
		// This handler has no state check. The keyboard is parented to the text field and starts
		// with the current draft, allowing up to 512 characters on several lines.
		ChangeState(STATE.TEXT_FIELD_INPUT);
		obj_keyboard = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Keyboard"));
		obj_keyboard.transform.parent			= obj_text_field.transform;
		obj_keyboard.transform.localPosition	= Vector3.zero;
		
		Keyboard.OpenInfo _open_info	= new Keyboard.OpenInfo();
		_open_info.default_text			= text_message;
		_open_info.text_length_max		= 512;
		_open_info.multiline			= true; // キーボードを複数行に

		// The callback does not look at the RESULT value: whatever text comes back replaces the
		// draft, and the keyboard is destroyed.
		obj_keyboard.GetComponent<Keyboard>().Open(_open_info, (Keyboard.RESULT result, string _text) => {
			ChangeState(STATE.TEXT_FIELD);
			text_message		= _text;
			text_field.Text		= _text;
			
			GameObject.Destroy(obj_keyboard);
			obj_keyboard		= null;
		}, null);
	}
	
	//**********************************************************************
	//State
	//**********************************************************************
	private void ChangeState(STATE _state) {
		// MAIN enables only back and broadcast; TEXT_FIELD enables only the three text-field
		// buttons; SEND, REQ and TEXT_FIELD_INPUT disable all five.
		state = _state;
		switch(state) {
		case STATE.MAIN:
			button_back.ButtonEnable					= true;
			button_collective_message.ButtonEnable		= true;
			button_text_field.ButtonEnable				= false;
			button_text_field_send.ButtonEnable			= false;
			button_text_field_close.ButtonEnable		= false;
			break;
		case STATE.TEXT_FIELD:
			button_back.ButtonEnable					= false;
			button_collective_message.ButtonEnable		= false;
			button_text_field.ButtonEnable				= true;
			button_text_field_send.ButtonEnable			= true;
			button_text_field_close.ButtonEnable		= true;
			break;
		default:
			button_back.ButtonEnable					= false;
			button_collective_message.ButtonEnable		= false;
			button_text_field.ButtonEnable				= false;
			button_text_field_send.ButtonEnable			= false;
			button_text_field_close.ButtonEnable		= false;
			break;
		}
	}
}
