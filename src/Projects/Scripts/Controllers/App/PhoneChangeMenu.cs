/*
 * Menu screen that turns button presses into a single RESULT for the handle passed to Open: quiz
 * setup, Google setup or back. Its help button opens a PhoneChangeHelp popup as a child, and the
 * menu's buttons stay disabled until the popup's callback returns to MAIN. Each exit goes through
 * Close, which disables the buttons, calls the handle once and destroys the menu.
 */
using UnityEngine;
using System;

// ===============================================================================
/*!
	@file	PhoneChangeMenu.cs
	@brief	PhoneChangeMenu
*/
// ===============================================================================
public class PhoneChangeMenu : MonoBehaviour {
	/** 処理結果 */
	public enum RESULT {
		BACK,								//!< やめる
		QUIZ,								//!< クイズ設定へ
		GOOGLE,								//!< Google設定へ
	}

	/** シーン状態 */
	public enum STATE {
		MAIN = 0,							//!< メイン
		HELP,								//!< アドバンスクラブについて
		EXIT,								//!< 終了
	}

	// ===============================================================================

	// シーンオブジェクト
	[SerializeField] UnityEngine.Object	m_PrefabHelp;				// ヘルプポップアップ

	// 完了ハンドル
	private Action<RESULT>				m_OnCompleteHandle = null;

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
		// Disabling first keeps a second press from reaching Close again before the deferred
		// Destroy.
		ChangeState( STATE.EXIT );

		if( m_OnCompleteHandle != null ) {
			m_OnCompleteHandle( result );
			m_OnCompleteHandle = null;
		}

		Destroy( gameObject );
	}

	// ==============================================
	/*!
		クイズ認証ボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedQuiz( EX2D_Button button ) {
		// Choosing a method closes the menu, and the handle's owner decides which screen comes
		// next.
		Close( RESULT.QUIZ );
	}

	// ==============================================
	/*!
		Google認証ボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedGoogle( EX2D_Button button ) {
		Close( RESULT.GOOGLE );
	}

	// ==============================================
	/*!
		ヘルプを見るボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedHelp( EX2D_Button button ) {
		// Done before the popup is created, so only the menu's existing buttons are switched off.
		ChangeState( STATE.HELP );

		GameObject obj = Instantiate( m_PrefabHelp ) as GameObject;
		obj.transform.parent         = transform;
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
				// Only MAIN leaves buttons pressable; HELP and EXIT both disable them.
				button.ButtonEnable = ( state == STATE.MAIN );
			}
		}
	}
}
