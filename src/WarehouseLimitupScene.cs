/*
 * Runs the card-limit increase as a chain of dialog callbacks. Enter stores the exit callback and
 * shows a confirmation; choosing 1 sends a crystal-use request and disables GUI input until the
 * reply comes. The reply shows a success, not-enough-crystal or limit-reached dialog, or switches
 * to the fatal scene. Every path other than the fatal one ends by calling the stored exit
 * callback.
 */
using System;
using UnityEngine;

public class WarehouseLimitupScene : EL_Singleton<WarehouseLimitupScene>
{
    GameObject                  m_pictbookObj = null;
    System.Action               m_onExit;

    EditCardManager Manager
    {
        get
        {
            return EL_Singleton<EditCardManager>.GetInstance();
        }
    }

    /// <summary>
    /// Crystal count shown in the not-enough-crystal message; set to 1 each time the flow opens.
    /// </summary>
    int m_reqCrystalNum; 

    protected override void Initialize()
    {
    }

    public void Enter( System.Action onExit)
    {
	    // Must be set before any dialog closes, since every path except the fatal one invokes it
	    // without a null check.
	    m_onExit = onExit;

	    OpenUpdateCardLimit();
    }

	//カード所持数上限UP
	private void OpenUpdateCardLimit() {
		m_reqCrystalNum = 1;
		string title = GameString.GetString( "CARD_WAREHOUSE_LIMIT_UP_DIALOG_TITLE" );
		string body = string.Format(GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_DIALOG_BODY"), EL_Singleton<PlayersStatus>.GetInstance().Crystal);

		ShowDialog( title , body , 2 , OnSelected );
	}

	/**
	* @brief	ダイアログが選択された際のコールバックメソッド
	*/
	private void OnSelected(int result)
	{
		// Only result 1 is treated as accept; any other value cancels.
		if( result == 1 ) {
			NetworkRequestManager.GetInstance().requestUsingCrystal( 5 , OnUsingCrystalComplete, 0);
			// Input stays off until OnUsingCrystalComplete turns it back on, so no further presses
			// register while the request is pending.
			EL_Singleton<EX2D_GUIController>.I.enable = false;
		} else {
			OnCancel();
		}
	}

	/**
	* @brief	カード所持数拡張SEND後に呼ばれる通信コールバック
	*/
	private void OnUsingCrystalComplete( int result , UserStatusData userStatusData )
	{
	    // Input is turned back on before any branch, so every outcome, the fatal scene change
	    // included, leaves input enabled.
	    EL_Singleton<EX2D_GUIController>.I.enable = true;
		//カード所持数上限UP
		if( result > 0 ) {
			// Any positive result counts as success; the player status is refreshed only when the
			// reply carries data.
			if (userStatusData != null)   // ステータス更新（もし更新データが入っていたら）
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData , true);
			}
			string title = GameString.GetString( "CARD_WAREHOUSE_LIMIT_UP_DIALOG_TITLE" );
			string body = GameString.GetString( "CARD_WAREHOUSE_LIMIT_UP_SUCCESS" );
			ShowDialog( title , body , 1 , OnFinishLimitup );
		} else if ( result == -1 ) {
			//クリスタル足りなかったらショップ開く
			string title = GameString.GetString( "CARD_WAREHOUSE_LIMIT_UP_DIALOG_TITLE" );
			string body = string.Format(GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_EX_CRYSTAL_ERROR"), m_reqCrystalNum);

			ShowDialog( title , body , 2 , OnConfirmBuyCrystal );
		} else if (result == -4) {
			//所持数上限に達していたらエラー表示
			string title = GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_DIALOG_TITLE");
			string body = GameString.GetString("CARD_WAREHOUSE_LIMIT_UP_CARDLIMIT_ERROR");
			ShowDialog(title, body, 1, OnFinishLimitup);
		} else {
			// Any result other than positive, -1 or -4, including 0, switches to the fatal scene
			// without calling the exit callback.
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
		}
	}

	/**
	* @brief	クリスタル保持数UP失敗時のコールバック
	*/
	private void OnConfirmBuyCrystal( int result )
	{
		if( result == 1 ) {
			// OnCancel runs right after the shop opens, so the flow ends whether or not the player
			// buys.
			Utils.OpenShop( new Vector3(0,0,- 450) , null, null);
		} 
		OnCancel();
	}

	private void ShowDialog( string title , string body , int type , Action<int> onCloseComplete ) {
		// Spawns the dialog prefab, then configures it through DialogManager; type 2 is used where
		// the callback checks for result 1, and type 1 where the result is ignored.
		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( type , title , body );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( onCloseComplete );
	}

	/**
	* @brief	編集処理完了時のコールバック
	*/
	private void OnFinishLimitup( int result )
	{
		m_onExit();
	}

	private void OnCancel()
	{
		m_onExit();
	}

}
