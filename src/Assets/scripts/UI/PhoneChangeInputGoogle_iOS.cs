/*
 * Google login form for iOS, where the player types an address and a password that are sent with
 * the device id to an iOS-specific auth request. The input buttons open the shared keyboard prefab
 * in INPUT state and write the result back when it closes. The password is kept only in
 * m_Password, while its label shows one asterisk per character. Send checks the address and then
 * the password length, enters REQ, and waits for OnGoogleAuthForIosComplete, which either stores
 * user data and closes with COMPLETE or returns to MAIN after an error dialog. A help button opens
 * PhoneChangeHelp as a child form in HELP state.
 */
using UnityEngine;
using System;

/**
 *	電話番号変更入力ダイアログ.
 */
public class PhoneChangeInputGoogle_iOS : MonoBehaviour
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
		HELP,					///< 解説ダイアログ中.
		EXIT,					///< 終了中.
	};

	[SerializeField] private SysFontText		m_TextMail;			///< アドレス.
	[SerializeField] private SysFontText		m_TextPassword;		///< Password.
	/// <summary>
	/// Instantiated by OnPressedHelp, which expects a PhoneChangeHelp component on the created
	/// object.
	/// </summary>
	[SerializeField] UnityEngine.Object		m_PrefabHelp;		///< 解説ダイアログ.

	/**
	 *	起動.
	 */
	public void Open(Action<RESULT> onCompleteHandle)
	{
		this.m_OnCompleteHandle = onCompleteHandle;

		this.ChangeState( STATE.MAIN );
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
			// Cleared so the caller is notified at most once.
			this.m_OnCompleteHandle = null;
		}

		GameObject.Destroy(this.gameObject);
	}

	/**
	 *	アドレスボタンコールバック.
	 */
	private void OnPressedMail( EX2D_Button button )
	{
		this.ChangeState( STATE.INPUT );

		// キーボード表示.
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent		 = this.transform;
		// The keyboard sits at local zero here; parenting still removes it if this form is
		// destroyed.
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo openInfo = new Keyboard.OpenInfo();
		openInfo.default_text   = this.m_TextMail.Text ?? string.Empty;
		openInfo.text_length_max = 50;
		openInfo.type = TouchScreenKeyboardType.EmailAddress;
		obj_keyboard.GetComponent< Keyboard >().Open(
			openInfo,
			(result,text) => 
			{
				// 閉じる.
				this.m_TextMail.Text = text;
				Destroy(obj_keyboard);

				this.ChangeState(STATE.MAIN);
			},
			null);
	}

	/// <summary>
	/// Holds the real password text; the label only ever receives asterisks, so this field supplies
	/// both the keyboard default and the value sent.
	/// </summary>
	private string	m_Password = string.Empty;
	/**
	 *	Passwordボタンコールバック.
	 */
	private void OnPressedPassword( EX2D_Button button )
	{
		this.ChangeState( STATE.INPUT );

		// キーボード表示.
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent		 = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		Keyboard.OpenInfo openInfo = new Keyboard.OpenInfo();
		openInfo.default_text   = this.m_Password;
		// At most 16 characters with secure input; send rejects fewer than 6, so accepted lengths
		// are 6 to 16.
		openInfo.text_length_max = 16;
		openInfo.type = TouchScreenKeyboardType.ASCIICapable;
		openInfo.secure = true;
		obj_keyboard.GetComponent< Keyboard >().Open(
			openInfo,
			(result,text) => 
			{
				// 閉じる.
				this.m_Password = text;
				// The mask is rebuilt from empty, so a 7-character password shows "*******".
				this.m_TextPassword.Text = string.Empty;
				for(int loop=0; loop < text.Length; ++loop )
				{
					this.m_TextPassword.Text += "*";
				}

				Destroy(obj_keyboard);

				this.ChangeState(STATE.MAIN);
			},
			null);
	}

	/**
	 *	送信ボタンコールバック.
	 */
	private void OnPressedSend( EX2D_Button button )
	{
		// 各項目取得.
		if( this.m_TextMail.Text.Length <= 0 )
		{
			// The empty address is checked first, so it is the error reported even when the
			// password is also too short.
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
		else if( this.m_Password.Length < 6 )
		{
			// A password of 5 characters gets its own error, while 6 passes.
			this.ChangeState( STATE.DIALOG );
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
																DialogManager.TYPE_OK,
																null,
																GameString.GetString( "ADVANCED_ERROR_PASSWORD" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
					delegate(int result)
					{
						this.ChangeState( STATE.MAIN );
					});
		}
		else
		{
			// REQ disables every button until the auth callback runs.
			this.ChangeState( STATE.REQ );
			
			NetworkRequestManager.GetInstance().googleAuthForIos(
				m_TextMail.Text,
				m_Password,
				NetworkNative.getUniqueDeviceId(),
				new NetworkRequestManager.GoogleAuthForIosDelegate(this.OnGoogleAuthForIosComplete));
		}
	}

	private void OnGoogleAuthForIosComplete( int result , AdvancedUserData advancedUserData)
	{
		// On failure the buttons stay disabled until the error dialog closes and MAIN is restored.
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
			// User data is stored before the success dialog, and Close(COMPLETE) runs only when
			// that dialog is dismissed.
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
					this.Close(RESULT.COMPLETE);
				});	
		}
	}

	/**
	 *	解説コールバック.
	 */
	private void OnPressedHelp( EX2D_Button button )
	{
		// 解説起動.
		this.ChangeState( STATE.HELP );
		// The help form is parented here at z -10 and destroys itself on Close; its callback
		// returns this form to MAIN whatever result it reports.
		GameObject obj = Instantiate( m_PrefabHelp ) as GameObject;
		obj.transform.parent		 = this.transform;
		obj.transform.localPosition = Vector3.back * 10f;
		obj.GetComponent< PhoneChangeHelp >().Open(
			(result) => 
			{
				this.ChangeState( STATE.MAIN );
			});	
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
				// HELP is set before the help prefab is created, so only this form's own buttons
				// are switched off; the help form enables and disables its buttons itself.
				button.ButtonEnable = (state == STATE.MAIN);
			}
		}
	}
	//	コールバック.
	private Action<RESULT> m_OnCompleteHandle = null;
}
