/*
 * Singleton that runs the parental-password check. On Start it flags SET_DIALOG, and the next
 * Update spawns a SafetyCheck window beside itself and waits. A non-empty password from the window
 * is sent to requestCheckParentPassword. On success it asks the server to set the parental pass
 * flag to 0, then clears UserParentStatus locally. The wrong-password, flag-update and
 * declined-retry paths all set SafetyState to NONE and destroy the manager, leaving dialogs to
 * show the outcome.
 */
using UnityEngine;

public class SafetyCheckManager : EL_Singleton<SafetyCheckManager> {
	private string m_pass;

	private enum SafetyStatus {
	    NONE = 0,
	    SET_DIALOG,
	    DIALOG_CONFIRM,
	}

	/// <summary>
	/// Held as an int and compared through casts of SafetyStatus.
	/// </summary>
	private int SafetyState = (int)SafetyStatus.NONE;

	protected override void Initialize() {
	}

	/**
	 * スタート
	 */
	void Start() {
		Open();
	}

	private void Open() {
		SafetyState = (int)SafetyStatus.SET_DIALOG;
	}

	/**
	 * アップデート
	 */
	void Update() {

		SafetyStateCheck();
	}

    /// <summary>
    /// SafetyStateの状態をチェック
    /// </summary>
    private void SafetyStateCheck() {
    	if (SafetyState == (int)SafetyStatus.SET_DIALOG) {
			GameObject obj_keyboard = Instantiate( Resources.Load("Prefabs/Advanced/SafetyCheckWindow" )) as GameObject;
			// Parented to this object's parent, so the window is a sibling and remains if the
			// manager is destroyed. A z of -30 sets its depth.
			obj_keyboard.transform.parent = gameObject.transform.parent.gameObject.transform;
			obj_keyboard.transform.localPosition = new Vector3( 0f, 0f, -30f );

  			obj_keyboard.GetComponent< SafetyCheck >().Open( string.Empty,
															delegate( string _password ) {
																OnSafetyInputNameCloseComplete( _password );
															} );
			// Moving on at once means Update spawns exactly one window per SET_DIALOG.
			SafetyState = (int)SafetyStatus.DIALOG_CONFIRM;
    	}

    	// 後でSafetyState == Noneにセット
    }

	// ==============================================
	/*!
		セーフティダイアログクローズ
		
		@param	_password	入力されたパスワード
	*/
	// ==============================================
	private void OnSafetyInputNameCloseComplete( string _password ) {
		// Null (sent by the window's back button) or empty input ends here and sends no request.
		if( string.IsNullOrEmpty( _password ) ) {
			return;
		}

		// Kept so a network-error retry can resend the same password.
		m_pass = _password;

		SetParentPassword( _password );
	}

	/**
	 * 保護者用設定パスワードを確認して、保護者設定をオフにする
	 */
	private void SetParentPassword(string pass_text) {
		NetworkRequestManager.GetInstance().requestCheckParentPassword(
			pass_text,
			SetParentPassword_CompleteDelegate
		);
	}

	private void SetParentPassword_CompleteDelegate(int status, UserStatusData userStatusData) {
		// Status 1 goes on to the flag update, -1 shows a password error, and other negatives go
		// to the network error dialog. Zero, or a positive value other than 1, matches no branch,
		// so nothing further happens.
		if (status == 1) { // OK
			NetworkRequestManager.GetInstance().requestSetParentalPassFlag(
				0,
				SetOptionSettingsComplete
			);
		} else if (status == -1) { // NG
			string title = GameString.GetString("SAFETY_TITLE");
			string message = GameString.GetString("SAFETY_ERROR_PASSWORD");

			Instantiate( Resources.Load("Prefabs/System/Dialog" ));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, title, message );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				onConfirmCompleteDelegate_OK(result);
			});
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			/* 元の処理 */
			SafetyState = (int)SafetyStatus.NONE;

			Destroy( gameObject );
		} else if (status < 0) { // オフライン系
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, status, delegate(int result) {
				if (result == 1) { // yesの場合
					// Yes retries the whole check with the stored password.
					SetParentPassword(m_pass);
				} else { // noの場合
					/* 元の処理 */
					SafetyState = (int)SafetyStatus.NONE;

					Destroy( gameObject );
				}
			});
		}
	}

	/**
	 * 保護者用設定をオフにするサーバ側を更新する
	 */
	private void SetOptionSettingsComplete(int status) {
		if (status == 1) { // OK
			string title = GameString.GetString("SAFETY_TITLE");
			string message = GameString.GetString("SAFETY_OFF");
			
			Instantiate( Resources.Load("Prefabs/System/Dialog" ));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, title, message );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result) {
				onConfirmCompleteDelegate_OK(result);
			});
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

			// Set only after the server reports status 1.
			EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus = false;
		} else { // オフライン系
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, status, delegate(int result) {
				onConfirmCompleteDelegate_OK(result);
			});
		}

		// Runs after either branch has created its dialog, so the manager is gone before the
		// player dismisses that dialog.
		SafetyState = (int)SafetyStatus.NONE;

		Destroy( gameObject );
	}

	/**
	 * DialogManagerの結果を捌く
	 */
	private void onConfirmCompleteDelegate_OK(int result) {
		// Only resets the state; the dialog's result value is not looked at.
		SafetyState = (int)SafetyStatus.NONE;
	}

	/**
	 * クローズ
	 */
	public void Close() {
		Destroy(gameObject);
	}
}
