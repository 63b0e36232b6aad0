/*
 * Runs a help form where a player who cannot log in enters nickname, level, and either a contact
 * mail plus a secret question and answer, or chooses a Google account, then passes the values to a
 * mail composer. Open wires three dropdowns whose callbacks move the form between MAIN and a
 * per-dropdown select state. The text buttons open the shared keyboard prefab in INPUT state and
 * write the typed text back to their label when it closes. ChangeState is the one place that
 * enables buttons and sets dropdown depth, and Close reports the result once and then destroys the
 * form.
 */
using UnityEngine;
using System;

/**
 *	電話番号変更解説.
 */
public class PhoneChangeHelp : MonoBehaviour
{
	/// 選択.
	public enum RESULT
	{
		BACK,			///	戻る.
		COMPLETE,		///	完了.
	}

	///	状態.
	public enum STATE
	{
		/// <summary>
		/// Only MAIN enables buttons; each SELECT_ state additionally re-enables the buttons of its
		/// own dropdown in ChangeState.
		/// </summary>
		MAIN,					///< メイン.
		INPUT,					///< 入力.
		DIALOG,					///< ダイアログ中.
		SELECT_ACCOUNT_KIND,	///< アカウント種類選択.
		SELECT_MAIL_DOMAIN,		///< ドメイン選択.
		SELECT_SECRET_QUESTION,	///< 秘密の質問選択.
		EXIT,					///< 終了中.
	};

	/// <summary>
	/// Its default label is the quiz-account text and its only item is Google, so SelectedIndex -1
	/// means quiz account and 0 means Google account; OnPressedSend branches on this.
	/// </summary>
	[SerializeField] private EX2D_Select m_AccountKind;			///< アカウント種別.
	[SerializeField] private SysFontText m_TextNickName;		///< ニックネーム.
	[SerializeField] private SysFontText m_TextLevel;			///< レベル.
	[SerializeField] private SysFontText m_TextMail;			///< アドレス.
	[SerializeField] private EX2D_Select m_MailDomain;			///< メールアドレスドメイン.
	[SerializeField] private EX2D_Select m_SecretQuestion;		///< 秘密の質問.
	[SerializeField] private SysFontText m_TextSecretAnswer;	///< 回答.
	/// <summary>
	/// Shown only while the quiz account kind is in effect; the account-kind pick callback toggles
	/// this group, the secret-answer group and the Google description together.
	/// </summary>
	[SerializeField] private GameObject m_GloupMail;			///< 連絡先とする.
	[SerializeField] private GameObject m_GloupSecretAnswer;	///< メールでの返答.
	[SerializeField] private SysFontText m_TextGmailDescription;	///< GoogleAccountの場合の説明.
	/**
	 *	起動.
	 */
	public void Open(Action<RESULT> onCompleteHandle)
	{
		// Kept until Close, which invokes it once and then clears it.
		this.m_OnCompleteHandle = onCompleteHandle;

		// 表示切替.
		this.m_TextGmailDescription.Text = GameString.GetString( "ADVANCED_LOGIN_PASSWORD_FORGET_GOOGLE_DESC" );
		// Stays hidden until the account-kind callback sees a Google selection (index 0).
		m_TextGmailDescription.gameObject.SetActive( false );


		// アカウント種類.
		System.Collections.Generic.List<string> accountKindProducts = new System.Collections.Generic.List<string>();
		accountKindProducts.Add( GameString.GetString( "ADVANCED_LOGIN_PASSWORD_FORGET_ACCOUNT_KIND_GOOGLE" ) );
		// The first callback returns to MAIN and the second enters SELECT_ACCOUNT_KIND; all three
		// dropdowns use this same pair pattern with their own select state.
		this.m_AccountKind.Setup( GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_ACCOUNT_KIND_QUIZ"), accountKindProducts,
			(_index,_text) => 
			{
				// Index below 0 is the default quiz entry: -1 shows the mail and secret-answer
				// groups and hides the Google note, while 0 (Google) does the reverse.
				this.m_GloupMail.SetActive( _index < 0 );
				this.m_GloupSecretAnswer.SetActive( _index < 0 );
				m_TextGmailDescription.gameObject.SetActive( _index >= 0 );

				this.ChangeState( STATE.MAIN );
			},
			(_index,_text) => 
			{
				this.ChangeState( STATE.SELECT_ACCOUNT_KIND );
			} );

		// ドメイン種類.
		System.Collections.Generic.List<string> mailDomainProducts = new System.Collections.Generic.List<string>();
		// The order here fixes which SelectedString is appended to the typed mail text on send.
		mailDomainProducts.Add( GameString.GetString( "ADVANCED_MAIL_DOMAIN_GMAIL" ) );
		mailDomainProducts.Add( GameString.GetString( "ADVANCED_MAIL_DOMAIN_DOCOMO" ) );
		mailDomainProducts.Add( GameString.GetString( "ADVANCED_MAIL_DOMAIN_EZWEB" ) );
		mailDomainProducts.Add( GameString.GetString( "ADVANCED_MAIL_DOMAIN_SOFTBANK" ) );
		mailDomainProducts.Add( GameString.GetString( "ADVANCED_MAIL_DOMAIN_ISOFTBANK" ) );
		mailDomainProducts.Add( GameString.GetString( "ADVANCED_MAIL_DOMAIN_DISNEY" ) );
		mailDomainProducts.Add( GameString.GetString( "ADVANCED_MAIL_DOMAIN_EMNET" ) );
		this.m_MailDomain.Setup( GameString.GetString("ADVANCED_MAIL_DOMAIN_NONE"), mailDomainProducts,
			(_index,_text) => 
			{
				this.ChangeState( STATE.MAIN );
			},
			(_index,_text) => 
			{
				this.ChangeState( STATE.SELECT_MAIL_DOMAIN );
			} );

		// 秘密の質問.
		System.Collections.Generic.List<string> secretQuestionProducts = new System.Collections.Generic.List<string>();
		secretQuestionProducts.Add( GameString.GetString( "ADVANCED_SECRET_Q1" ) );
		secretQuestionProducts.Add( GameString.GetString( "ADVANCED_SECRET_Q2" ) );
		secretQuestionProducts.Add( GameString.GetString( "ADVANCED_SECRET_Q3" ) );
		secretQuestionProducts.Add( GameString.GetString( "ADVANCED_SECRET_Q4" ) );
		this.m_SecretQuestion.Setup( GameString.GetString("ADVANCED_SECRET_Q"), secretQuestionProducts,
			(_index,_text) => 
			{
				this.ChangeState( STATE.MAIN );
			},
			(_index,_text) => 
			{
				this.ChangeState( STATE.SELECT_SECRET_QUESTION );
			} );

		// Entering MAIN enables every button and sets all three dropdowns to z -1 before any
		// input.
		this.ChangeState( STATE.MAIN );
	}

	/**
	 *	閉じる.
	 */
	public void Close( RESULT result )
	{
		// EXIT disables every button first, so nothing can be pressed during the callback or
		// before Destroy takes effect.
		this.ChangeState( STATE.EXIT );

		if (this.m_OnCompleteHandle != null)
		{
			this.m_OnCompleteHandle(result);
			// Cleared so that a second Close cannot invoke the caller again.
			this.m_OnCompleteHandle = null;
		}

		GameObject.Destroy(this.gameObject);
	}

	/**
	 *	ニックネームボタンコールバック.
	 */
	private void OnPressedNickName( EX2D_Button button )
	{
		// INPUT disables all form buttons while the keyboard is up; the keyboard's close callback
		// restores MAIN.
		this.ChangeState( STATE.INPUT );

		// キーボード表示.
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		// Parented to the form at z -100, further along negative z than the dropdowns at -1 or
		// -10; parenting also means destroying the form removes a keyboard that is still open.
		obj_keyboard.transform.parent		 = this.transform;
		obj_keyboard.transform.localPosition = Vector3.back * 100f;

		Keyboard.OpenInfo openInfo = new Keyboard.OpenInfo();
		// A null label becomes an empty default; the nickname is capped at 10 characters on an
		// ASCII keyboard.
		openInfo.default_text   = this.m_TextNickName.Text ?? string.Empty;
		openInfo.text_length_max = 10;
		openInfo.type = TouchScreenKeyboardType.ASCIICapable;
		obj_keyboard.GetComponent< Keyboard >().Open(
			openInfo,
			(result,text) => 
			{
				// 閉じる.
				this.m_TextNickName.Text = text;
				Destroy(obj_keyboard);

				this.ChangeState(STATE.MAIN);
			},
			null);
	}

	/**
	 *	レベルボタンコールバック.
	 */
	private void OnPressedLevel( EX2D_Button button )
	{
		this.ChangeState( STATE.INPUT );

		// キーボード表示.
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent		 = this.transform;
		obj_keyboard.transform.localPosition = Vector3.back * 100f;

		Keyboard.OpenInfo openInfo = new Keyboard.OpenInfo();
		openInfo.default_text   = this.m_TextLevel.Text ?? string.Empty;
		// The level uses a number pad and a 4-character limit, so at most four digits, e.g. 9999.
		openInfo.text_length_max = 4;
		openInfo.type = TouchScreenKeyboardType.NumberPad;
		obj_keyboard.GetComponent< Keyboard >().Open(
			openInfo,
			(result,text) => 
			{
				// 閉じる.
				this.m_TextLevel.Text = text;
				Destroy(obj_keyboard);

				this.ChangeState(STATE.MAIN);
			},
			null);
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
		obj_keyboard.transform.localPosition = Vector3.back * 100f;

		Keyboard.OpenInfo openInfo = new Keyboard.OpenInfo();
		openInfo.default_text   = this.m_TextMail.Text ?? string.Empty;
		// Only the part before the domain is typed here (at most 50 characters); the chosen domain
		// string is appended on send.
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

	/**
	 *	回答ボタンコールバック.
	 */
	private void OnPressedSecretAnswer( EX2D_Button button )
	{
		this.ChangeState( STATE.INPUT );

		// キーボード表示.
		GameObject obj_keyboard = Instantiate( Resources.Load( "Prefabs/System/Keyboard" ) ) as GameObject;
		obj_keyboard.transform.parent		 = this.transform;
		obj_keyboard.transform.localPosition = Vector3.back * 100f;

		Keyboard.OpenInfo openInfo = new Keyboard.OpenInfo();
		// The answer is limited to 50 characters; on send it is joined after the question text
		// with a space.
		openInfo.default_text   = this.m_TextSecretAnswer.Text ?? string.Empty;
		openInfo.text_length_max = 50;
		openInfo.type = TouchScreenKeyboardType.ASCIICapable;
		obj_keyboard.GetComponent< Keyboard >().Open(
			openInfo,
			(result,text) => 
			{
				// 閉じる.
				this.m_TextSecretAnswer.Text = text;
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
		bool isGoogle = (this.m_AccountKind.SelectedIndex >= 0);
		// The quiz path requires nickname, level, mail, a selected question and an answer; the
		// mail domain is not checked.
		bool isQuiz =
			this.m_TextNickName.Text.Length > 0 &&
			this.m_TextLevel.Text.Length > 0 &&
			this.m_TextMail.Text.Length > 0 &&
			this.m_SecretQuestion.SelectedIndex >= 0 &&
			this.m_TextSecretAnswer.Text.Length > 0;
		// The Google path needs only nickname and level.
		bool isGoogleCheck = m_TextNickName.Text.Length > 0 && m_TextLevel.Text.Length > 0;

		// The check is chosen by account kind: Google selected with an empty level fails
		// isGoogleCheck, and quiz kind with everything filled except the answer fails isQuiz;
		// either case shows the error.
		if ( ( isGoogle ) ? (isGoogleCheck == false) : (isQuiz == false) )
		{
			// エラー　ダイアログ表示.
			this.ChangeState( STATE.DIALOG );
			// DIALOG keeps the buttons off until the auto-destroying dialog closes and its
			// delegate restores MAIN.
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK,
				null,
				GameString.GetString( "ADVANCED_LOGIN_PASSWORD_FORGET_ERROR" ) );
			 EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			 
			 EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			 		(result) =>
			 		{
						this.ChangeState( STATE.MAIN );
			 		});	
		}
		else if( isGoogle == false )
		{
					// Quiz account: the address is the typed text plus the selected domain string,
					// and the secret line is the question text, a space, then the answer; the form
					// stays open and its state is unchanged.
					Utils.OpenMailerLoginPasswordForget(m_TextNickName.Text,
                                            m_TextLevel.Text, 
                                            m_TextMail.Text+m_MailDomain.SelectedString,
                                            m_SecretQuestion.SelectedString+" "+m_TextSecretAnswer.Text);
		}
		else
		{
					// Google account: only nickname and level are passed, and the form stays open
					// in MAIN.
					Utils.OpenMailerLoginPasswordForgetGoogleAccount(m_TextNickName.Text,
                                                        m_TextLevel.Text );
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
		// Every EX2D_Button under the form, including those inside the dropdowns, is enabled only
		// in MAIN.
		if ( buttons != null ) {
			foreach ( EX2D_Button button in buttons ) { button.ButtonEnable = (state == STATE.MAIN); }
		}

		// EX2D_Select専用表示位置移動.
		{
			// All three dropdowns are reset to z -1 first, so only the one being edited ends up at
			// z -10.
			Vector3 work;
			work = m_AccountKind.transform.localPosition;
			work.z = -1f;
			m_AccountKind.transform.localPosition = work;
			work = m_MailDomain.transform.localPosition;
			work.z = -1f;
			m_MailDomain.transform.localPosition = work;
			work = m_SecretQuestion.transform.localPosition;
			work.z = -1f;
			m_SecretQuestion.transform.localPosition = work;
			// The loop above disabled this dropdown's child buttons too; re-enable them so its
			// list can be used while every other button stays off.
			if( state == STATE.SELECT_ACCOUNT_KIND )
			{
				EX2D_Button[] buttonsQuestion = this.m_AccountKind.GetComponentsInChildren<EX2D_Button>();
				if ( buttonsQuestion != null ) { foreach ( EX2D_Button button in buttonsQuestion ) { button.ButtonEnable = (state == STATE.SELECT_ACCOUNT_KIND); } }
				work = m_AccountKind.transform.localPosition;
				// Moves the open dropdown to z -10, in the same negative-z direction used for
				// keyboards, apart from the other two at -1.
				work.z = -10f;
				m_AccountKind.transform.localPosition = work;
			}
			if( state == STATE.SELECT_MAIL_DOMAIN )
			{
				EX2D_Button[] buttonsQuestion = this.m_MailDomain.GetComponentsInChildren<EX2D_Button>();
				if ( buttonsQuestion != null ) { foreach ( EX2D_Button button in buttonsQuestion ) { button.ButtonEnable = (state == STATE.SELECT_MAIL_DOMAIN); } }
				work = m_MailDomain.transform.localPosition;
				work.z = -10f;
				m_MailDomain.transform.localPosition = work;
			}
			if( state == STATE.SELECT_SECRET_QUESTION )
			{
				EX2D_Button[] buttonsQuestion = this.m_SecretQuestion.GetComponentsInChildren<EX2D_Button>();
				if ( buttonsQuestion != null ) { foreach ( EX2D_Button button in buttonsQuestion ) { button.ButtonEnable = (state == STATE.SELECT_SECRET_QUESTION); } }
				work = m_SecretQuestion.transform.localPosition;
				work.z = -10f;
				m_SecretQuestion.transform.localPosition = work;
			}
		}
	}
	//	コールバック.
	private Action<RESULT> m_OnCompleteHandle = null;
}
