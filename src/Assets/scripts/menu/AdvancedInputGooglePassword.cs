using UnityEngine;

/// <summary>
/// Advanced Game に登録.
/// </summary>
public class AdvancedInputGooglePassword : MonoBehaviour {
	/// <summary>
	/// 戻り値種別.
	/// </summary>
	public enum RESULT {

		/// <summary>
		/// 戻る.
		/// </summary>
		BACK,

		/// <summary>
		/// 完了.
		/// </summary>
		COMPLETE,
	}

	/// <summary>
	/// 状態.
	/// </summary>
	public enum STATE {

		/// <summary>
		/// 待機.
		/// </summary>
		MAIN,

		/// <summary>
		/// キーボード入力中.
		/// </summary>
		INPUT,

		/// <summary>
		/// 処理中.
		/// </summary>
		REQ,

		/// <summary>
		/// ダイアログ.
		/// </summary>
		DIALOG,

		/// <summary>
		/// 終了.
		/// </summary>
		EXIT,
	}

	/// <summary>
	/// パスワードテキスト.
	/// </summary>
	[SerializeField]
	private SysFontText m_TextPassword;

	/// <summary>
	/// パスワード２テキスト.
	/// </summary>
	[SerializeField]
	private SysFontText m_TextPassword2;

	/// <summary>
	/// 終了時コールバック.
	/// </summary>
	private System.Action<RESULT> m_OnCompleteHandle;

	/// <summary>
	/// パスワード.
	/// </summary>
	private string m_Password = string.Empty;

	/// <summary>
	/// パスワード2.
	/// </summary>
	private string m_Password2 = string.Empty;

	
	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="onCompleteHandle">終了時ハンドラ</param>
	public void Open(System.Action<RESULT> onCompleteHandle) {
		m_OnCompleteHandle = onCompleteHandle;

		ChangeState(STATE.MAIN);
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	/// <param name="result">戻り値 RESULT</param>
	public void Close(RESULT result) {
		ChangeState(STATE.EXIT);
		
		if (m_OnCompleteHandle != null) {
			m_OnCompleteHandle(result);
			m_OnCompleteHandle = null;
		}
		Destroy(this.gameObject);
	}

	/// <summary>
	/// ボタンコールバック：パスワード.
	/// </summary>
	/// <param name="button">ボタン</param>
	private void OnPressedPassword(EX2D_Button button) {
		ChangeState(STATE.INPUT);

		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo oKeyboardOpenInfo = new Keyboard.OpenInfo();
		oKeyboardOpenInfo.default_text = m_Password;
		oKeyboardOpenInfo.text_length_max = 16;
		oKeyboardOpenInfo.type = TouchScreenKeyboardType.ASCIICapable;
		oKeyboardOpenInfo.secure = true;
		obj_keyboard.GetComponent<Keyboard>().Open(oKeyboardOpenInfo, 
		(Keyboard.RESULT result, string text) => {
			m_Password = text;
			m_TextPassword.Text = string.Empty;
			for (int i = 0; i < text.Length; ++i) {
				m_TextPassword.Text += "*";
			}
			Destroy(obj_keyboard);
			ChangeState(STATE.MAIN);
		}, null);
	}
	
	/// <summary>
	/// ボタンコールバック：パスワード2.
	/// </summary>
	/// <param name="button">ボタン</param>
	private void OnPressedPassword2(EX2D_Button button) {
		ChangeState(STATE.INPUT);

		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo oKeyboardOpenInfo = new Keyboard.OpenInfo();
		oKeyboardOpenInfo.default_text = m_Password2;
		oKeyboardOpenInfo.text_length_max = 16;
		oKeyboardOpenInfo.type = TouchScreenKeyboardType.ASCIICapable;
		oKeyboardOpenInfo.secure = true;
		obj_keyboard.GetComponent<Keyboard>().Open(oKeyboardOpenInfo, 
		(Keyboard.RESULT result, string text) => {
			m_Password2 = text;
			m_TextPassword2.Text = string.Empty;
			for (int i = 0; i < text.Length; ++i) {
				m_TextPassword2.Text += "*";
			}
			Destroy(obj_keyboard);
			ChangeState(STATE.MAIN);
		}, null);
	}

	/// <summary>
	/// ボタンコールバック：送信.
	/// </summary>
	/// <param name="button">ボタン</param>
	private void OnPressedSend(EX2D_Button button) {
		ChangeState(STATE.REQ);
		
		if (m_TextPassword.Text.Length < 6) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(result) => {
				ChangeState(STATE.MAIN);
			});
		}
		else if (string.CompareOrdinal(m_Password, m_Password2) != 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(result) => {
				ChangeState(STATE.MAIN);
			});
		} else {
			NetworkRequestManager.GetInstance().setPasswordGoogleAccount(string.Empty, m_Password, m_Password2, OnSetPasswordGoogleAccountComplete);
		}
	}
	
	/// <summary>
	/// パスワード設定完了.
	/// </summary>
	/// <param name="result">結果</param>
	private void OnSetPasswordGoogleAccountComplete(int result) {
		if (result < 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("ADVANCED_PASSWORD_GOOGLE_FAILED"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(_result) => {
				ChangeState(STATE.MAIN);
			});
		} else {
			AdvancedUserData aud = new AdvancedUserData();
			aud.googleAccount = EL_Singleton<PlayersStatus>.GetInstance().GetAdvancedUserAccount(true);
			aud.isPasswordSet = true;
			EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(aud);

			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("ADVANCED_PASSWORD_GOOGLE_SUCCESS"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(_result) => {
				this.Close(RESULT.COMPLETE);
			});
		}
	}

	/// <summary>
	/// ボタンコールバック：戻る.
	/// </summary>
	/// <param name="button">ボタン</param>
	private void OnPressedBack(EX2D_Button button) {
		this.Close(RESULT.BACK);
	}
	
	/// <summary>
	/// 状態を変更する.
	/// </summary>
	/// <param name="state">状態</param>
	private void ChangeState(STATE state) {
		EX2D_Button[] buttons = this.GetComponentsInChildren<EX2D_Button>();
		if (buttons != null) {
			foreach (EX2D_Button button in buttons) {
				button.ButtonEnable = (state == STATE.MAIN);
			}
		}
	}
}
