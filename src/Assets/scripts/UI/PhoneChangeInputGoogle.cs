/*
 * Lets the player pick one of the device's Google accounts and authenticate with it through the
 * network layer. Open fetches the accounts into m_GoogleAccounts and fills the dropdown with their
 * names in the same order, so the dropdown index maps straight back into that array on send. Send
 * either shows an error dialog or enters REQ and waits for OnAuthGoogleAccount. That callback
 * stores the returned user data and closes with COMPLETE, or shows a login error and returns to
 * MAIN.
 */
using UnityEngine;
using System;


/**
 *	電話番号変更入力ダイアログ.
 */
public class PhoneChangeInputGoogle : MonoBehaviour
{
	//	選択.
	public enum RESULT
	{
		BACK,			//	戻る.
		COMPLETE,		//	完了.
	}
	
	///	状態.
	public enum STATE
	{
		MAIN,					///< メイン.
		INPUT,					///< 入力.
		REQ,					///< Req.
		DIALOG,					///< ダイアログ中.
		EXIT,					///< 終了中.
	};

	/// <summary>
	/// Its items are the account names; Open passes null callbacks, so picking an item changes no
	/// state here.
	/// </summary>
	[SerializeField] public EX2D_Select		m_GoogleAccountSelect;				///< 電話帳の為のGoogleアカウント.

	/**
	 *	起動.
	 */
	public void Open(Action<RESULT> onCompleteHandle)
	{
		this.m_OnCompleteHandle = onCompleteHandle;

		this.ChangeState( STATE.MAIN );


		// Googleアカウント情報取得.
		m_GoogleAccounts = NetworkNative.getGoogleAccounts();

		System.Collections.Generic.List<string> googleAccountProduct = new System.Collections.Generic.List<string>();
		// Names are added in array order, which keeps SelectedIndex valid as an index into
		// m_GoogleAccounts.
		foreach( NetworkNative.GoogleAccount ga in this.m_GoogleAccounts )
		{
			googleAccountProduct.Add( ga.name );
		}
			
		this.m_GoogleAccountSelect.Setup(
			GameString.GetString( "ADVANCED_GOOGLE_ACCOUNT_DEFAULT" ),
			googleAccountProduct, null, null );

	}

	/**
	 *	閉じる.
	 */
	public void Close( RESULT result )
	{
		this.ChangeState( STATE.EXIT );

		if (this.m_OnCompleteHandle != null)
		{
			this.m_OnCompleteHandle(result);
			this.m_OnCompleteHandle = null;
		}

		GameObject.Destroy(this.gameObject);
	}

	/**
	 *	送信ボタンコールバック.
	 */
	private void OnPressedSend( EX2D_Button button )
	{
		//GoogleAccount
		if( this.m_GoogleAccountSelect.SelectedIndex < 0 )
		{
			// A negative index means no account was picked; DIALOG keeps the buttons off until the
			// dialog closes.
			this.ChangeState( STATE.DIALOG );
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
																DialogManager.TYPE_OK,
																null,
																GameString.GetString( "ADVANCED_ERROR_MAIL" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
					delegate(int result)
					{
						this.ChangeState( STATE.MAIN );
					});
		}
		else
		{
			// REQ keeps every button disabled until OnAuthGoogleAccount runs, so send cannot be
			// pressed again meanwhile.
			this.ChangeState( STATE.REQ );

			// キー取得.
			string str = NetworkNative.getUniqueDeviceId();
			
			// Name and key come from the same array entry, and the device id from NetworkNative is
			// sent with them.
			NetworkRequestManager.GetInstance().authGoogleAccount(
				this.m_GoogleAccounts[this.m_GoogleAccountSelect.SelectedIndex].name,
				this.m_GoogleAccounts[this.m_GoogleAccountSelect.SelectedIndex].key,
				str,
				new NetworkRequestManager.AuthQuizAccountDelegate(this.OnAuthGoogleAccount));
		}
	}

	//	認証結果.
	private void OnAuthGoogleAccount(int result , AdvancedUserData advancedUserData)
	{
		// On failure the buttons stay disabled from REQ until the error dialog closes, then MAIN
		// allows a retry.
		if (result < 0)
		{				
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString( "ADVANCED_LOGIN_ERROR" ) );

			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					this.ChangeState( STATE.MAIN);
				});	
		}
		else
		{
			// Player status is updated before the success dialog appears.
			EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo( advancedUserData );
			
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString( "ADVANCED_LOGIN_OK" ) );

			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int _result)
				{
					// Close runs only when the dialog is dismissed, so the caller's COMPLETE
					// handler follows the success message.
					this.Close(RESULT.COMPLETE);
				});	
		}
	}


	/**
	 *	戻るボタンコールバック.
	 */
	private void OnPressedBack( EX2D_Button button )
	{
		this.Close( RESULT.BACK );
	}

	/**
	 *	状態切替.
	 */
	private void ChangeState( STATE state )
	{
		// ボタン制御.
		EX2D_Button[] buttons = this.GetComponentsInChildren<EX2D_Button>();
		if ( buttons != null )
		{
			foreach ( EX2D_Button button in buttons )
			{
				button.ButtonEnable = (state == STATE.MAIN);
			}
		}
	}
	//	コールバック.
	private Action<RESULT> m_OnCompleteHandle = null;
	/// <summary>
	/// Filled in Open and indexed by the dropdown's SelectedIndex on send.
	/// </summary>
	private NetworkNative.GoogleAccount[] m_GoogleAccounts;
}
