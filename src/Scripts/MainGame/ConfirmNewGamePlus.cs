/*
 * Drives a confirmation panel for starting "new game plus". Init fills the texts and hides the
 * choice buttons when the data disallows the restart. Yes first checks the card limit, then asks
 * again in a YES/NO dialog, and then sends a crystal request with argument 6.
 * OnUsingCrystalComplete maps the reply's code to a dialog, a retry or a full reset that returns
 * to the title scene. isLoadingNewGamePlus stops a second request from the confirm dialog while
 * one is outstanding.
 */
using UnityEngine;

public class ConfirmNewGamePlus : MonoBehaviour
{
	/// <summary>
	/// Result codes that OnUsingCrystalComplete handles by name; any other negative code goes to
	/// the generic network error dialog.
	/// </summary>
	private const int ERROR_INSUFFICIENT_CRYSTAL = -1;
	private const int ERROR_OVER_LIMIT_CARD_NUM = -5;
	private const int ERROR_OVER_LIMIT_NEW_GAME_PLUS = -6;
	
	[SerializeField]	private SysFontText m_desc;
	[SerializeField]	private SysFontText m_crystalInfo;
	[SerializeField]	private GameObject m_buttonYes;
	[SerializeField]	private GameObject m_buttonNo;
	
	/// <summary>
	/// True while a crystal request is outstanding.
	/// </summary>
	private bool isLoadingNewGamePlus = false;
	
	public void Awake()
	{
	}
	
	public void Init(GetNewGamePlusConfirmData data)
	{
		m_desc.Text = data.GetConfirmString();
		m_crystalInfo.Text = data.GetCrystalInfoString();
		// When new game plus is not allowed, only the description is left visible.
		if (!data.CanNewGamePlus())
		{
			DisableNewGamePlusButton();
		}
	}
	
	private void DisableNewGamePlusButton()
	{
		m_buttonYes.gameObject.SetActive(false);
		m_buttonNo.gameObject.SetActive(false);
		m_crystalInfo.gameObject.SetActive(false);
		m_desc.MaxHeightPixels = 463;
	}
    
    /// <summary>
    /// はいボタン
    /// </summary>
	private void OnPressedYes()
    {
        // Over the card limit, the card-limit dialog replaces the confirmation, and no request is
        // sent.
        if ( EL_Singleton<PlayersStatus>.GetInstance().IsOverCardLimit ) {

            Utils.OpenCardLimitErrorDialog(OnCardLimitConfirmComplete);

        } else {

            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString("START_NEW_GAME_PLUS"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result)=>{
				// The flag is checked inside the callback, so a second Yes sends nothing while a
				// request is pending.
				if ( result == DialogManager.RESULT_YES && !isLoadingNewGamePlus )
				{
					isLoadingNewGamePlus = true;
					NetworkRequestManager.GetInstance().requestUsingCrystal(6, OnUsingCrystalComplete, 0);
				}
			});

        }
	}
    
    /// <summary>
    /// カード枚数オーバー確認ダイアログコールバック
    /// </summary>
    private void OnCardLimitConfirmComplete(int result)
    {
        // OKだったらそのまま終了
        if (result == 1)
        {
            // Only result 1 closes this panel, together with any open config screen; other results
            // leave it open.
            CleanUpConfig();
        }
    }

	private void OnUsingCrystalComplete( int result, UserStatusData userStatusData )
	{
		// The flag is cleared and the returned status is stored before branching, whatever the
		// result code.
		isLoadingNewGamePlus = false;
        EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData( userStatusData, true );
        
		// On YES, the panel is closed and the shop scene opens.
		if ( result == ERROR_INSUFFICIENT_CRYSTAL )
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_YESNO, null, GameString.GetString("ERROR_INSUFFICIENT_CRYSTAL"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result)=>{
				if ( _result == DialogManager.RESULT_YES )
				{
                    CleanUpConfig();
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.SHOP_MAIN);
				}
			});
		}
        else if ( result == ERROR_OVER_LIMIT_CARD_NUM ) {

            Utils.OpenCardLimitErrorDialog(OnCardLimitConfirmComplete);

        }
        else if ( result == ERROR_OVER_LIMIT_NEW_GAME_PLUS ) {
            
			// This dialog has only OK and no close callback, so the panel stays open.
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString("ERROR_OVER_LIMIT_NEW_GAME_PLUS") );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        }
		else if ( result < 0 )
		{
			// On YES, the same request is repeated with the same argument, and the flag is set
			// again.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result )=> {
				if ( _result == DialogManager.RESULT_YES )
				{
					isLoadingNewGamePlus = true;
					NetworkRequestManager.GetInstance().requestUsingCrystal(6, OnUsingCrystalComplete, 0);
				}
			}, 0);
		}
		else
		{
			// Success: the tutorial and world flags go back to 0, notifications are cancelled and
			// the menus are removed. CleanUpConfig's Destroy is deferred by Unity, so the lines
			// after it still run.
			var playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
			playersStatus.SetCardTutorialStatus_Deck(0);
			playersStatus.SetCardTutorialStatus_Evol(0);
			playersStatus.SetCardTutorialStatus_PowerUp(0);
			playersStatus.SetCardTutorialStatus_Sell(0);
			playersStatus.cancelAllLocalNotification();
            
			var gameManager = EL_Singleton<GameManager>.GetInstance();
            gameManager.ResetQuestButtonScene();
                
			playersStatus.SetHasVisitedWorld2(0);
			playersStatus.SetHasShowedAllAreaRelease(0);
			playersStatus.SetHasShowedWorld2Button(0);
            CleanUpConfig();
			gameManager.DestroyTopMenu();
			gameManager.DestroyBottomMenu();
			gameManager.ChangeScene(GameManager.SceneState.TITLE_MAIN);
		}
	}

	/// <summary>
	/// 戻る
	/// </summary>
	private void OnPressedBack()
	{
        // Back destroys only this panel and leaves any config screen open.
        Destroy(this.gameObject);
	}
    
    /// <summary>
    /// 画面を閉じる処理
    /// </summary>
    private void CleanUpConfig()
    {
        // The IsValid check guards the access to I, so closing works whether or not a config
        // screen exists.
        if (EL_Singleton<ConfigBase>.IsValid()) {

            // ConfigBaseが開いてたら強制的に閉じる
            EL_Singleton<ConfigBase>.I.OnButtonPressed_Close(null);
            
        }

        Destroy(this.gameObject);
    }
}
