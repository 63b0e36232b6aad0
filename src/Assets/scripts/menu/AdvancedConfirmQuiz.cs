using UnityEngine;


/// <summary>
/// クイズアカウントでのAdvanced ログイン確認.
/// </summary>
public class AdvancedConfirmQuiz : MonoBehaviour {
	/// <summary>
	/// 戻り値種別.
	/// </summary>
	public enum RESULT {

		/// <summary>
		/// 戻る.
		/// </summary>
		BACK,

		/// <summary>
		/// パスワード変更.
		/// </summary>
		PASSWORD,

		/// <summary>
		/// 秘密の質問変更.
		/// </summary>
		SECRET,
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
		/// 終了.
		/// </summary>
		EXIT,
	}

	/// <summary>
	/// アカウント名テキスト.
	/// </summary>
	[SerializeField]
	private SysFontText m_TextAccount;
	
	/// <summary>
	/// パスワードフレーム.
	/// </summary>
	[SerializeField]
	private exSpriteBorder m_frame;

	/// <summary>
	/// ニューゲームプラスボタン.
	/// </summary>
	[SerializeField]
	private GameObject m_newGamePlusBtn;
	
	/// <summary>
	/// 終了時コールバック.
	/// </summary>
	private System.Action<RESULT> m_OnCompleteHandle;
	
	/// <summary>
	/// New Game+ 確認ロード中フラグ.
	/// </summary>
	private bool m_isLoadingNewGamePlusConfirm = false;

	
	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="account">ユーザ名</param>
	/// <param name="isViewNewGamePlus">new game+ボタン表示</param>
	/// <param name="onCompleteHandle">終了時ハンドラ</param>
	public void Open(string account, bool isViewNewGamePlus, System.Action<RESULT> onCompleteHandle) {
		m_OnCompleteHandle = onCompleteHandle;
		m_TextAccount.Text = account;

		ChangeState(STATE.MAIN);
		if (isViewNewGamePlus) {
			m_frame.height = 500;
			m_frame.offset = new Vector2(0, -60);
			m_newGamePlusBtn.SetActive(true);
		} else {
			m_newGamePlusBtn.SetActive(false);
		}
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
	/// ボタンコールバック：パスワード変更.
	/// </summary>
	/// <param name="button">ボタン</param>
	private void OnPressedPasswordChange(EX2D_Button button) {
		this.Close(RESULT.PASSWORD);
	}
	
	/// <summary>
	/// ボタンコールバック：秘密の質問変更.
	/// </summary>
	/// <param name="button">ボタン</param>
	private void OnPressedSecretChange(EX2D_Button button) {
		this.Close(RESULT.SECRET);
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
	
	/// <summary>
	/// ニューゲームプラスボタンが押されたとき.
	/// </summary>
	private void OnPressedNewGamePlus() {
		if (m_isLoadingNewGamePlusConfirm) return;
		
		m_isLoadingNewGamePlusConfirm = true;
		NetworkRequestManager.GetInstance().getNewGamePlusConfirm(GetNewGamePlusConfirmResult);
	}
	
	/// <summary>
	/// ニューゲームプラス確認情報取得結果.
	/// </summary>
	/// <param name="result">結果</param>
	/// <param name="newGamePlusConfirmData">ニューゲームプラス確認情報</param>
	private void GetNewGamePlusConfirmResult(int result, GetNewGamePlusConfirmData newGamePlusConfirmData) {
		m_isLoadingNewGamePlusConfirm = false;
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.RETRY, result,
				(int _result) => {
					if (_result == DialogManager.NETWORK_ERROR_RETRY) {
						NetworkRequestManager.GetInstance().getNewGamePlusConfirm(GetNewGamePlusConfirmResult);
					}
				});
			return;
		}
		GameObject obj = Instantiate(Resources.Load("Prefabs/Advanced/ConfirmNewGamePlus")) as GameObject;	
		obj.transform.parent = this.transform.parent;
		Utils.InitTransform(obj.transform);
		obj.transform.localPosition = new Vector3(0, 0, -40);
		
		ConfirmNewGamePlus confirmNewGamePlus = obj.GetComponent<ConfirmNewGamePlus>();
		confirmNewGamePlus.Init(newGamePlusConfirmData);
	}
}
