/*
 * Collects a birth year and month through two number-pad keyboards and checks them when OK is
 * pressed. Each field button spawns a keyboard child and disables every button through
 * ChangeState. The keyboard's callback stores the typed text, shows it, destroys the keyboard and
 * re-enables the buttons. OK parses both strings and rejects anything unparsable, any month that
 * does not exist, or any date later than now, showing an error dialog in that case; otherwise
 * Close(1) reports the values. Open registers the object with DialogManager and Close removes it
 * before destroying it.
 */
using UnityEngine;
using System;

public class Age : MonoBehaviour
{
	public enum STATE
	{
		MAIN = 0,
		INPUT,
		DIALOG,
	}

	public delegate void OnCloseCompleteDelegate( int result, int _year, int _month );
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

	private const string PATH_KEYBOARD = "Prefabs/System/Keyboard";

	[SerializeField] private SysFontText text_year = null;
	[SerializeField] private SysFontText text_month = null;
	[SerializeField] private EX2D_Button button_back = null;
	[SerializeField] private EX2D_Button button_year = null;
	[SerializeField] private EX2D_Button button_month = null;
	[SerializeField] private EX2D_Button button_ok = null;

	private STATE state = STATE.MAIN;

	private string text_field_year = string.Empty;
	private string text_field_month = string.Empty;
	private int year = 0;
	private int month = 1;

	private GameObject obj_keyboard = null;

	void Start()
	{
	}

	void Update()
	{
	}

	public void Open( OnCloseCompleteDelegate handle = null )
	{
		if( EL_Singleton<DialogManager>.GetInstance() != null )
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog( gameObject );

		onCloseCompleteDelegate = handle;
	}

	/// <summary>
	/// Unity defers Destroy to the end of the frame, so the callback below still runs and receives
	/// the current year and month. The result is 1 for OK and -1 for back.
	/// </summary>
	public void Close( int result )
	{
		if( EL_Singleton<DialogManager>.GetInstance() != null )
			EL_Singleton<DialogManager>.GetInstance().RemoveExtensionDialog( gameObject );

		Destroy( gameObject );

		if( onCloseCompleteDelegate != null )
			onCloseCompleteDelegate( result, year, month );
	}

	/// <summary>
	/// OKボタン.
	/// </summary>
	private void OnPressedOK( EX2D_Button button )
	{
		// 未入力チェック.
		bool isOk = true;

		// 生年月日.
		try
		{
			// TryParse writes 0 on failure, so a bad year leaves year at 0, and the DateTime below
			// rejects that too.
			if( !int.TryParse( text_field_year, out year ) )
				isOk = false;

			if( !int.TryParse( text_field_month, out month ) )
				isOk = false;
		}
		catch( Exception )
		{
			isOk = false;
		}

		try
		{
			// Compares day 1 of the entered month with now. A year below 1 or a month outside 1 to
			// 12 throws and is rejected. The current month passes, while next month fails.
			var date_parse = new DateTime( year, month, 1 );
			var date_now = DateTime.Now;
			if( date_parse > date_now )
				isOk = false;
		}
		catch( Exception )
		{
			isOk = false;
		}

		if( !isOk )
		{
			// The buttons stay disabled until the error dialog's close callback returns to MAIN.
			ChangeState( STATE.DIALOG );

			var obj = Instantiate( Resources.Load( "Prefabs/System/Dialog" ) ) as GameObject;
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 1, null, GameString.GetString( "TUTORIAL_AGE_ERROR" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( ( result ) => {
				ChangeState( STATE.MAIN );
			});
		}
		else
		{
			// OK!.
			Close( 1 );
		}
	}

	/// <summary>
	/// 戻るボタン.
	/// </summary>
	private void OnBackButton( EX2D_Button button )
	{
		Close( -1 );
	}

	/// <summary>
	/// 生年月日. 年ボタン.
	/// </summary>
	private void OnPressedYear( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );

		var obj = Resources.Load( PATH_KEYBOARD );
		obj_keyboard = Instantiate( obj ) as GameObject;
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		// キーボードの情報を設定.
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_year;
		// The year field is capped at 4 digits and the month field at 2 below.
		info.text_length_max = 4;
		info.type = TouchScreenKeyboardType.NumberPad;

		// The result value is not checked: whatever text the keyboard returns replaces the stored
		// field.
		obj_keyboard.GetComponent<Keyboard>().Open( info, ( Keyboard.RESULT result, string _text) => {
			// 復帰しておく.
			ChangeState( STATE.MAIN );

			text_field_year = _text;

			// 反映する.
			text_year.Text = _text;

			// 削除する.
			Destroy( obj_keyboard );
			obj_keyboard = null;
		});
	}

	/// <summary>
	/// 生年月日. 月ボタン.
	/// </summary>
	private void OnPressedMonth( EX2D_Button button )
	{
		ChangeState( STATE.INPUT );

		var obj = Resources.Load( PATH_KEYBOARD );
		obj_keyboard = Instantiate( obj ) as GameObject;
		obj_keyboard.transform.parent = transform;
		obj_keyboard.transform.localPosition = Vector3.zero;

		// キーボードの情報を設定.
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_month;
		info.text_length_max = 2;
		info.type = TouchScreenKeyboardType.NumberPad;

		obj_keyboard.GetComponent<Keyboard>().Open( info, ( Keyboard.RESULT result, string _text) => {
			// 復帰しておく.
			ChangeState( STATE.MAIN );

			text_field_month = _text;

			// 反映する.
			text_month.Text = _text;

			// 削除する.
			Destroy( obj_keyboard );
			obj_keyboard = null;
		});
	}

	private void ChangeState( STATE _state )
	{
		state = _state;

		switch( state )
		{
		case STATE.MAIN:
		{
			button_back.ButtonEnable = true;
			button_year.ButtonEnable = true;
			button_month.ButtonEnable = true;
			button_ok.ButtonEnable = true;
		}
		break;
		default:
		{
			button_back.ButtonEnable = false;
			button_year.ButtonEnable = false;
			button_month.ButtonEnable = false;
			button_ok.ButtonEnable = false;
		}
		break;
		}
	}
}
