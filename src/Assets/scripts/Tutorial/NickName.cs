/*
 * A name-entry panel: Open seeds the name and invite fields and the close callback. Each field
 * button spawns a child keyboard prefab whose result callback writes the text back. OK closes only
 * when the name is non-empty. ChangeState turns the four buttons off while a keyboard or dialog is
 * up and back on when it closes. Start hides the invite row and picks a banner from a native
 * check.
 */
using UnityEngine;

public class NickName : MonoBehaviour
{
	public enum STATE
	{
		MAIN = 0,
		INPUT,
		DIALOG,
	}

	public delegate void OnCloseCompleteDelegate( string name, string invite );
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

	private const string PATH_KEYBOARD = "Prefabs/System/Keyboard";

	[SerializeField] private SysFontText text_name = null;
	[SerializeField] private SysFontText text_invite = null;
	[SerializeField] private EX2D_Button button_name = null;
	[SerializeField] private EX2D_Button button_invite = null;
	[SerializeField] private EX2D_Button button_banner = null;
	[SerializeField] private EX2D_Button button_ok = null;
	[SerializeField] private GameObject m_objName = null;

	[SerializeField] private GameObject obj_banner_enable;
	[SerializeField] private GameObject obj_banner_disable;
	[SerializeField] private GameObject obj_banner_ios;

	/// <summary>
	/// Only ChangeState sets this, and only its own switch reads it.
	/// </summary>
	private STATE state = STATE.MAIN;

	/// <summary>
	/// These strings are what Close reports; the SysFontText fields only display them.
	/// </summary>
	private string text_field_name = string.Empty;
	private string text_field_invite = string.Empty;

	private GameObject obj_keyboard = null;

    /// <summary>
    /// アプリの有無でバナーの表示を切り替え、招待コード入力を非表示にする.
    /// </summary>
	void Start()
	{
        bool isOpenBGHome = Native.hasValneTixHome();
        obj_banner_enable.SetActive(isOpenBGHome);
        obj_banner_disable.SetActive(!isOpenBGHome);
        obj_banner_ios.SetActive(false);

		// Hiding the invite row leaves the name block alone, so it is moved to y = 110 in local
		// space.
		button_invite.transform.parent.gameObject.SetActive( false );
		var pos = m_objName.transform.localPosition;
		pos.y = 110f;
		m_objName.transform.localPosition = pos; // BG招待コードがないので、名前が入力ウィンドウの中央に
	}

	void Update()
	{		
	}

	public void Open( string name, string invite, OnCloseCompleteDelegate handle = null )
	{
		text_name.Text = name;
		text_field_name = name;

		text_invite.Text = invite;
		text_field_invite = invite;

		onCloseCompleteDelegate = handle;
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close()
	{
		// Destroy is deferred to the end of the frame, so the callback still runs. It receives the
		// invite exactly as given to Open when it was never edited.
		Destroy( gameObject );

		if( onCloseCompleteDelegate != null )
			onCloseCompleteDelegate( text_field_name, text_field_invite );
	}

	/// <summary>
	/// OKボタン.
	/// </summary>
	private void OnPressedOK( EX2D_Button button )
	{
		// 未入力チェック.
		if( text_field_name.Length <= 0 )
		{
			// An empty name (Length 0) opens an OK dialog instead of closing. The buttons stay off
			// until the dialog's close callback returns the state to MAIN.
			ChangeState( STATE.DIALOG );

			var obj = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, GameString.GetString( "TUTORIAL_NAME_ERROR" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( ( result ) => {
				ChangeState( STATE.MAIN );
			});
		}
		else
		{
			// OK!.
			Close();
		}
	}

	/// <summary>
	/// 名前ボタン.
	/// </summary>
	private void OnPressedName( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );

		var obj = Resources.Load( "Prefabs/System/Keyboard" );
		obj_keyboard = Instantiate( obj ) as GameObject;
		// Parenting the keyboard to this panel places it at the panel's origin and ties its
		// lifetime to the panel.
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		// キーボードの情報を設定.
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_name;
		// The name is capped at 10 characters.
		info.text_length_max = 10;

		// キーボードを開く.
		obj_keyboard.GetComponent<Keyboard>().Open( info, ( Keyboard.RESULT result, string _text ) => {
			// The result code is not checked; any returned text overwrites the stored name and its
			// label.
			text_field_name = _text;

			// 反映する.
			text_name.Text = _text;

			// 削除する.
			Destroy( obj_keyboard );
			// Clearing the reference leaves obj_keyboard null whenever no keyboard is open.
			obj_keyboard = null;

			// 復帰しておく.
			ChangeState( STATE.MAIN );
		});
	}

	/// <summary>
	/// 招待コードボタン.
	/// </summary>
	private void OnPressedInvite( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );

		var obj = Resources.Load( "Prefabs/System/Keyboard" );
		obj_keyboard = Instantiate( obj ) as GameObject;
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		// キーボードの情報を設定.
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_invite;
		// The invite code is capped at 8 characters and uses an ASCII-capable keyboard type.
		info.text_length_max = 8;
		info.type = TouchScreenKeyboardType.ASCIICapable;

		obj_keyboard.GetComponent<Keyboard>().Open( info, ( Keyboard.RESULT result, string _text ) => {
			text_field_invite = _text;

			// 反映する.
			text_invite.Text = _text;

			// 削除する.
			Destroy( obj_keyboard );
			obj_keyboard = null;

			// 復帰しておく.
			ChangeState( STATE.MAIN );
		} );
	}

	/// <summary>
	/// バナーボタン.
	/// </summary>
	private void OnPressedBanner( EX2D_Button button )
	{
        Native.launchBrinonoHomeMarket();
	}

	/// <summary>
	/// INPUT and DIALOG both fall into the default branch, so any state other than MAIN turns off
	/// ButtonEnable on all four buttons.
	/// </summary>
	private void ChangeState( STATE _state )
	{
		state = _state;

		switch( state )
		{
		case STATE.MAIN:
		{
			button_name.ButtonEnable = true;
			button_invite.ButtonEnable = true;
			button_banner.ButtonEnable = true;
			button_ok.ButtonEnable = true;
		}
		break;
		default:
		{
			button_name.ButtonEnable = false;
			button_invite.ButtonEnable = false;
			button_banner.ButtonEnable = false;
			button_ok.ButtonEnable = false;
		}
		break;
		}
	}
}
