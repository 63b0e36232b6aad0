/*
 * Password entry window. Open seeds the stored and shown password, the password button opens a
 * secure keyboard limited to 4 characters, and OK hands the entered password to the delegate from
 * Open. Back reports null instead and also closes the SafetyCheckManager singleton. All three
 * handlers share a 1.5 second press lock started through OnButtonPressTimer. STATE only tracks
 * whether the empty-password error dialog is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ===============================================================================
/*!
	@file	SafetyCheck.cs
	@brief	SafetyCheck
	@attention	SceneManagerからResultを受け取るためにActionを渡している
*/
// ===============================================================================
public class SafetyCheck : MonoBehaviour {
	public delegate void OnCloseCompleteDelegate(string password);

	/// <summary>
	/// Non-null while a keyboard is open, and used to refuse opening a second one.
	/// </summary>
	private GameObject obj_keyboard;
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

	[SerializeField] SysFontText text_password;		//パスワード確認部分

	public EX2D_Button BackButton;					//戻るボタン
	public EX2D_Button SubmitButton;				//決定ボタン

	/// <summary>
	/// Set and cleared only by OnButtonPressTimer.
	/// </summary>
	private bool IsButtonPress = false;				// ボタン連打防止用

	// ===============================================================================

	/** シーン状態 */
	public enum STATE {
		MAIN = 0,
		DIALOG
	}

	private STATE state = STATE.MAIN;

	/// <summary>
	/// The value Close passes on after OK; text_password shows the same string.
	/// </summary>
	private string text_field_password = string.Empty;

	public STATE State {
		get{ return state; }
	}

	// ==============================================
	/*!
		初期化
		
	*/
	// ==============================================
	void Start () {
	}

	// ==============================================
	/*!
		更新
		
	*/
	// ==============================================
	void Update () {
	}

	// ==============================================
	/*!
		初期化
		
		@param	password_str	現在の設定パスワード
   		@param	handle	コールバックハンドル
	*/
	// ==============================================
	public void Open(string password, OnCloseCompleteDelegate handle = null) {
		text_password.Text = password;
		text_field_password = password;

		onCloseCompleteDelegate = handle;
	}

	// ==============================================
	/*!
		クローズ
		
		@param	result	結果
	*/
	// ==============================================
	public void Close(string result) {

		// Destroy takes effect at the end of the frame, so the delegate below still runs on a live
		// object.
		Destroy(gameObject);

		if( onCloseCompleteDelegate != null ) {
			onCloseCompleteDelegate( result );
			onCloseCompleteDelegate = null;
		}
	}

	// ==============================================
	/*!
		戻るボタンの設定
	
		@param	_param	boolean
	*/
	// ==============================================
	private void BackButtonStatus(bool _param) {
		BackButton.GetComponent<EX2D_Button>().ButtonEnable   = _param;
		BackButton.GetComponent<EX2D_Button>().ButtonScaleAction = _param;
		BackButton.GetComponent<EX2D_Button>().UseClickSound = _param;
	}

	// ==============================================
	/*!
		OKボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedOK(EX2D_Button button) {

		// ボタン連打防止
		if (IsButtonPress) return;
		// StartCoroutine runs the coroutine up to its first yield immediately, so IsButtonPress is
		// already true before the checks below.
		StartCoroutine("OnButtonPressTimer");

		// Only an empty password is rejected here. The keyboard caps the length at 4, but nothing
		// sets a minimum.
		if (text_field_password.Length <= 0) {
			// ダイアログ：パスワードが不正です
			state = STATE.DIALOG;

			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(/* OK */ 1, /* title */ null, GameString.GetString("SAFETY_ERROR_PASSWORD_0001"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result){ 
				// The state returns to MAIN when the dialog closes, whichever button closed it.
				state = STATE.MAIN;
			});
		} else {
			// 終了
			Close( text_field_password );
		}
	}

	// ==============================================
	/*!
		パスワード設定ボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedPassword(EX2D_Button button) {

		// Checked before the press lock, so a press while a keyboard is open does not start a new
		// lock.
		if (obj_keyboard != null)  return;

		// ボタン連打防止
		if (IsButtonPress) return;
		StartCoroutine("OnButtonPressTimer");

		obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent        = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text    = text_field_password;
		info.text_length_max = 4;
		info.type            = TouchScreenKeyboardType.ASCIICapable;
		info.secure          = true;

		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text) => {
			// The result is not checked: the keyboard's text replaces both the stored and the
			// displayed value.
			text_field_password = _text;
			text_password.Text 	= _text;

			Destroy(obj_keyboard);
			// Cleared so the next press can open a new keyboard.
			obj_keyboard = null;
		});
	}

	// ==============================================
	/*!
		戻るボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnBackButton(EX2D_Button button) {

		// ボタン連打防止
		if (IsButtonPress) return;
		StartCoroutine("OnButtonPressTimer");

		// ボタンを無効
		SubmitButton.GetComponent<EX2D_Button>().ButtonEnable = false;

		// Null reaches the delegate, and SafetyCheckManager treats it as no input.
		Close(null);

		// The local variable shares the type's name. The GetInstance result is null-checked before
		// the manager is closed.
		SafetyCheckManager SafetyCheckManager = EL_Singleton<SafetyCheckManager>.GetInstance();
		if (SafetyCheckManager != null) {
			SafetyCheckManager.Close();
		}
	}

	// ==============================================
	/*!
		ボタンを連打で２回呼ばれないように時間で制限をかけるメソッド
	*/
	// ==============================================
	IEnumerator OnButtonPressTimer() {
		// ボタン連打防止
		IsButtonPress = true;
		// Presses on any of the three buttons during these 1.5 seconds are ignored.
		yield return new WaitForSeconds(1.5f);
		IsButtonPress = false;
	}

}
