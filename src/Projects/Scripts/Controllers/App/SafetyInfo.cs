/*
 * Info window whose OK button hands over to SafetyManager.setStateDialog. Its back button
 * refreshes the config button's item count and closes the SafetyManager singleton.
 */
using UnityEngine;

// ===============================================================================
/*!
	@file	SafetyInfo.cs
	@brief	SafetyInfo
	@attention	SceneManagerからResultを受け取るためにActionを渡している
*/
// ===============================================================================
public class SafetyInfo : MonoBehaviour {
	public delegate void OnCloseCompleteDelegate();

	/** シーン状態 */
	public enum STATE {
		MAIN = 0,
		DIALOG
	}

	private STATE state = STATE.MAIN;

	private GameObject option_obj;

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
		
   		@param	handle	コールバックハンドル
	*/
	// ==============================================
	public void Open(OnCloseCompleteDelegate handle = null) {
	}

	// ==============================================
	/*!
		クローズ
		
	*/
	// ==============================================
	public void Close() {
		// 設定ボタンのアイテム数を更新
		EL_Singleton< GameManager >.GetInstance().configInstance.ButtonItemChange();
		// The item count is refreshed first, then the window is destroyed.
		Destroy(gameObject);
	}

	// ==============================================
	/*!
		OKボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnPressedOK(EX2D_Button button) {
		// The window stays open here, and what follows is up to SafetyManager.
		EL_Singleton<SafetyManager>.GetInstance().setStateDialog();
	}

	// ==============================================
	/*!
		戻るボタン
	
		@param	button	ボタン
	*/
	// ==============================================
	private void OnBackButton(EX2D_Button button) {

		// 設定ボタンのアイテム数を更新
		EL_Singleton< GameManager >.GetInstance().configInstance.ButtonItemChange();
		
		// On this path the window leaves its own closing to SafetyManager.Close.
		EL_Singleton<SafetyManager>.GetInstance().Close();
	}
}
