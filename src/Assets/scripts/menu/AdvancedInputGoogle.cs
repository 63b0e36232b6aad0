using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Googleアカウント登録.
/// </summary>
public class AdvancedInputGoogle : MonoBehaviour {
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
	/// Googleアカウント選択.
	/// </summary>
	[SerializeField]
	public EX2D_Select m_GoogleAccountSelect;

	/// <summary>
	/// 終了時コールバック.
	/// </summary>
	private System.Action<RESULT> m_OnCompleteHandle;

	/// <summary>
	/// Googleアカウント情報 配列.
	/// </summary>
	private NetworkNative.GoogleAccount[] m_GoogleAccounts;

	/// <summary>
	/// Googleアカウント情報.
	/// </summary>
	private NetworkNative.GoogleAccount m_GoogleAccount;

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="onCompleteHandle">終了時ハンドラ</param>
	public void Open(System.Action<RESULT> onCompleteHandle) {
		m_OnCompleteHandle = onCompleteHandle;

		ChangeState(STATE.MAIN);
		
		m_GoogleAccounts = NetworkNative.getGoogleAccounts();
		List<string> list = new List<string>();
		foreach (NetworkNative.GoogleAccount ga in m_GoogleAccounts) {
			list.Add(ga.name);
		}
		m_GoogleAccountSelect.Setup(GameString.GetString("ADVANCED_GOOGLE_ACCOUNT_DEFAULT"), list, null, null);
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
	/// ボタンコールバック：送信.
	/// </summary>
	/// <param name="button">ボタン</param>
	private void OnPressedSend(EX2D_Button button) {
		ChangeState(STATE.REQ);
		
		if (m_GoogleAccountSelect.SelectedIndex < 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("ADVANCED_ERROR_MAIL"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(result) => {
				ChangeState(STATE.MAIN);
			});
		} else {
			m_GoogleAccount = m_GoogleAccounts[m_GoogleAccountSelect.SelectedIndex];
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK_CANCEL, null, string.Format(GameString.GetString("ADVANCED_GOOGLE_RG_CONFIRM"), m_GoogleAccount.name));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(result) => {
				if (result == DialogManager.RESULT_BUTTON_CANCEL) {
					ChangeState(STATE.MAIN);
				} else {
					NetworkRequestManager.GetInstance().createGoogleAccount(m_GoogleAccount.name, m_GoogleAccount.key, OnCreateGoogleAccountComplete);
				}
			});
		}
	}
	
	/// <summary>
	/// Googleアカウント作成完了.
	/// </summary>
	/// <param name="result">結果</param>
	private void OnCreateGoogleAccountComplete(int result) {
		if (result == 1) {
			AdvancedUserData aud = new AdvancedUserData();
			aud.googleAccount = m_GoogleAccount.name;
			EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(aud);

			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("ADVANCED_GOOGLE_RG_SUCCESS"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(_result) => {
				this.Close(RESULT.COMPLETE);
			});
		} else {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("ADVANCED_GOOGLE_RG_FAILED"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(_result) => {
				ChangeState(STATE.MAIN);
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
