/*
 * Screen where the player enters a mail address and password, sends them with authQuizAccount, and
 * reports BACK or COMPLETE to the handle given to Open. Each input button spawns a keyboard prefab
 * under this object and writes the keyboard's text back. Send checks the input locally, makes the
 * request, then shows a result dialog. STATE values only matter through ChangeState, which enables
 * the child buttons for MAIN and disables them for every other state, so keyboards, popups and
 * requests lock the screen until their callback returns to MAIN. Close fires the handle once and
 * destroys the object.
 */
using UnityEngine;
using System;

// ===============================================================================
/*!
	@file	PhoneChangeInputQuiz.cs
	@brief	PhoneChangeInputQuiz
	@attention
*/
// ===============================================================================
public class PhoneChangeInputQuiz : MonoBehaviour {
	/** 処理結果 */
	public enum RESULT {
		BACK,								//!< やめる
		COMPLETE,							//!< 完了
	}

	/** シーン状態 */
	public enum STATE {
		MAIN = 0,							//!< メイン
		INPUT,								//!< 入力中
		REQ,								//!< リクエスト中
		DIALOG,								//!< ダイアログ
		HELP,								//!< 説明
		EXIT,								//!< 終了
	}

	// ===============================================================================

	// シーンオブジェクト
	[SerializeField] SysFontText		m_TextMail;					// メールアドレス入力
	[SerializeField] SysFontText		m_TextPassword;				// パスワード入力
	[SerializeField] UnityEngine.Object	m_PrefabHelp;				// ヘルプポップアップ

	// 完了ハンドル
	private Action<RESULT>              m_OnCompleteHandle = null;

	/// <summary>
	/// Plain password as returned by the keyboard. m_TextPassword only ever shows asterisks, so
	/// this field is what gets sent and what seeds the keyboard the next time it opens.
	/// </summary>
	private string                      m_Password = string.Empty;

	// ==============================================
	/*!
		初期化
		
		@param	onCompleteHandle	コールバックハンドル
	*/
	// ==============================================
	public void Open( Action<RESULT> onCompleteHandle ) {
		m_OnCompleteHandle = onCompleteHandle;

		ChangeState( STATE.MAIN );
	}

	// ==============================================
	/*!
		クローズ
		
		@param	result	処理結果
	*/
	// ==============================================
	public void Close( RESULT result ) {
		// Buttons are disabled first so nothing can be pressed between the callback and the
		// deferred Destroy at the end of the frame.
		ChangeState( STATE.EXIT );

		if( m_OnCompleteHandle != null ) {
			m_OnCompleteHandle( result );
			// Clearing the handle means a second Close call still destroys the object but cannot
			// report a result twice.
			m_OnCompleteHandle = null;
		}

		Destroy( gameObject );
	}

	// ==============================================
	/*!
		メールアドレス設定ボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedMail( EX2D_Button button ) {
		// The state changes before the keyboard is instantiated, so the keyboard's own buttons are
		// not among the children that get disabled.
		ChangeState( STATE.INPUT );

		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent        = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text    = m_TextMail.Text ?? string.Empty;
		info.text_length_max = 50;
		info.type            = TouchScreenKeyboardType.EmailAddress;

		// The result argument is not checked: whatever the keyboard reports, its text replaces the
		// shown address.
		obj_keyboard.GetComponent< Keyboard >().Open( info, delegate( Keyboard.RESULT result, string text ) {
			m_TextMail.Text = text;
			Destroy( obj_keyboard );

			ChangeState( STATE.MAIN );
		} );
	}

	// ==============================================
	/*!
		パスワード設定ボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedPassword( EX2D_Button button ) {
		ChangeState( STATE.INPUT );

		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent        = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text    = m_Password;
		// The keyboard allows up to 16 characters, and OnPressedSend separately requires at least
		// 6.
		info.text_length_max = 16;
		info.type            = TouchScreenKeyboardType.ASCIICapable;
		info.secure          = true;

		obj_keyboard.GetComponent< Keyboard >().Open( info, delegate( Keyboard.RESULT result, string text ) {
			m_Password = text;

			m_TextPassword.Text = string.Empty;
			// One asterisk per character, so a 7-character password shows as "*******".
			for( int i = 0; i < text.Length; i++ ) {
				m_TextPassword.Text += "*";
			}

			Destroy( obj_keyboard );

			ChangeState( STATE.MAIN );
		} );
	}

	// ==============================================
	/*!
		送信ボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedSend( EX2D_Button button ) {
		// The check order decides which error is shown: an empty address is reported first even if
		// the password is also too short.
		if( m_TextMail.Text.Length <= 0 ) {
			// ダイアログ：メールアドレスが未入力です
			ChangeState( STATE.DIALOG );

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton< DialogManager >.GetInstance().SetDialogInfo( /* OK */ 1, /* title */ null, GameString.GetString( "ADVANCED_ERROR_MAIL" ) );
			EL_Singleton< DialogManager >.GetInstance().SetAutoDestroy( true );
			EL_Singleton< DialogManager >.GetInstance().SetOnCloseCompleteDelegate( delegate( int result ) {
				ChangeState( STATE.MAIN );
			} );

			return;
		}
		else if( m_Password.Length < 6 ) {
			// ダイアログ：パスワードが未入力
			ChangeState( STATE.DIALOG );

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton< DialogManager >.GetInstance().SetDialogInfo( /* OK */ 1, /* title */ null, GameString.GetString( "ADVANCED_ERROR_PASSWORD" ) );
			EL_Singleton< DialogManager >.GetInstance().SetAutoDestroy( true );
			EL_Singleton< DialogManager >.GetInstance().SetOnCloseCompleteDelegate( delegate( int result ) {
				ChangeState( STATE.MAIN );
			} );

			return;
		}

		// Reached only with a non-empty address and a password of 6 or more characters. REQ keeps
		// every button off until OnAuthQuizAccountComplete reopens them or closes the screen.
		ChangeState( STATE.REQ );
		NetworkRequestManager.GetInstance().authQuizAccount( m_TextMail.Text, m_Password, OnAuthQuizAccountComplete );
	}

	// ==============================================
	/*!
		認証完了
	*/
	// ==============================================
	private void OnAuthQuizAccountComplete( int result, AdvancedUserData advancedUserData ) {
		// Any negative result is treated as failure, and zero or above counts as success.
		if( result < 0 ) {
			// エラー
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton< DialogManager >.GetInstance().SetDialogInfo( /* OK */ 1, /* title */ null, GameString.GetString( "ADVANCED_LOGIN_ERROR" ) );
			EL_Singleton< DialogManager >.GetInstance().SetAutoDestroy( true );
			EL_Singleton< DialogManager >.GetInstance().SetOnCloseCompleteDelegate( delegate( int _result ) {
				// After the error dialog closes the buttons come back, so the player can edit the
				// input and send again.
				ChangeState( STATE.MAIN );
			} );
		}
		else {
			// 正常終了
			NetworkNative.createRegistrationId();

			// The returned data is stored on the player status before the success dialog, so it is
			// in place by the time the handle receives COMPLETE.
			EL_Singleton< PlayersStatus >.GetInstance().SetAdvancedUserInfo( advancedUserData );

			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton< DialogManager >.GetInstance().SetDialogInfo( /* OK */ 1, /* title */ null, GameString.GetString( "ADVANCED_LOGIN_OK" ) );
			EL_Singleton< DialogManager >.GetInstance().SetAutoDestroy( true );
			EL_Singleton< DialogManager >.GetInstance().SetOnCloseCompleteDelegate( delegate( int _result ) {
				// The screen closes only after the player dismisses the success dialog.
				Close( RESULT.COMPLETE );
			} );
		}
	}

	// ==============================================
	/*!
		ヘルプを見るボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedHelp( EX2D_Button button ) {
		// As with the keyboard, the state changes before the help popup exists, so the popup's
		// buttons stay usable.
		ChangeState( STATE.HELP );

		GameObject obj = Instantiate( m_PrefabHelp ) as GameObject;
		obj.transform.parent         = this.transform;
		// Vector3.back times 10 places the popup 10 units along negative local z from this object.
		obj.transform.localPosition  = Vector3.back * 10.0f;

		obj.GetComponent< PhoneChangeHelp >().Open( delegate( PhoneChangeHelp.RESULT result ) {
			ChangeState( STATE.MAIN );
		} );
	}

	// ==============================================
	/*!
		戻るボタン（戻る）
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedBack( EX2D_Button button ) {
		Close( RESULT.BACK );
	}

	// ==============================================
	/*!
		シーン状態の変更
	*/
	// ==============================================
	private void ChangeState( STATE state ) {
		EX2D_Button[] buttons = GetComponentsInChildren< EX2D_Button >();

		if( buttons != null ) {
			foreach( EX2D_Button button in buttons ) {
				// Any state other than MAIN disables every button found. GetComponentsInChildren
				// skips inactive objects by default, so only active buttons are touched.
				button.ButtonEnable = ( state == STATE.MAIN );
			}
		}
	}
}
