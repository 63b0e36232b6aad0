/*
 * Provides the change-password window with three fields: current password, a second password entry
 * and the new password. Each field's button opens a secure ASCII keyboard prefab as a child, and
 * the keyboard's result is written both to the backing string and to the displayed text. OK checks
 * the three lengths in a fixed order and shows an error dialog for the first that is too short;
 * otherwise Close destroys the window and passes all three strings to the callback given to Open.
 * Every button is debounced for 1.5 seconds, and Back tears down both this window and
 * SafetyManager without calling the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SafetyPassChange : MonoBehaviour
{
	public enum STATE
	{
		MAIN,
		DIALOG,
	}

	[SerializeField]
	SysFontText text_password;
	[SerializeField]
	SysFontText text_password2;
	[SerializeField]
	SysFontText text_New_password;
	/// <summary>
	/// Backing strings that are validated and returned; the SysFontText fields only display them.
	/// </summary>
	string text_field_password = string.Empty;
	string text_field_password2 = string.Empty;
	string text_field_New_password = string.Empty;
	public EX2D_Button BackButton;
	public EX2D_Button SubmitButton;
	bool IsButtonPress = false;
	STATE state;

	/// <summary>
	/// DIALOG while a length-error dialog is open, set back to MAIN when it closes.
	/// </summary>
	public STATE State { get { return state; } }

    /// <summary>
    /// Arguments arrive in the order current password, second entry, new password.
    /// </summary>
    public delegate void OnCloseCompleteDelegate(string password, string password2, string New_password);
    OnCloseCompleteDelegate onCloseCompleteDelegate;

    /// <summary>
    /// Non-null while a keyboard is open, which blocks any other field from opening a second one.
    /// </summary>
    private GameObject obj_keyboard = null;
	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Seeds both the display and the backing strings, so values typed earlier and passed back in
	/// reappear after the window is reopened.
	/// </summary>
	public void Open(string password, string password2, string New_password, OnCloseCompleteDelegate handle = null)
	{
		text_password.Text = password;
		text_field_password = password;
		text_password2.Text = password2;
		text_field_password2 = password2;
		text_New_password.Text = New_password;
		text_field_New_password = New_password;
		onCloseCompleteDelegate = handle;
	}

	public void Close()
	{
		EL_Singleton<GameManager>.GetInstance().configInstance.ButtonItemChange();
		// Destroy takes effect at the end of the frame, so the callback below still runs on this
		// instance.
		Destroy( this.gameObject );
		if(onCloseCompleteDelegate != null)
            onCloseCompleteDelegate(text_field_password, text_field_password2, text_field_New_password);
	}
	
	//OK
	void OnPressedOK( EX2D_Button button)
	{
		if( IsButtonPress == true){
			return;
		}
		// The debounce starts before validation, so a rejected press also blocks buttons for 1.5
		// seconds.
		StartCoroutine("OnButtonPressTimer");
		// Fails when the text is shorter than USER_PASSWORD_LENGTH; with a length of 4, "123"
		// fails. The checks run current, then new, then the second entry, and only the first
		// failure is reported.
		if (text_field_password.Length <= (Consts.USER_PASSWORD_LENGTH - 1) ){
			state = STATE.DIALOG;
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("SAFETY_ERROR_PASSWORD_0001"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onConfirmCompleteDelegate_Password1Length);
		}else if(text_field_New_password.Length <= (Consts.USER_PASSWORD_LENGTH - 1) ){
			state = STATE.DIALOG;
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("SAFETY_ERROR_PASSWORD_0003"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onConfirmCompleteDelegate_NewPasswordLength);
		}else if(text_field_password2.Length <= (Consts.USER_PASSWORD_LENGTH - 1) ){
			state = STATE.DIALOG;
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo((int)DialogManager.DIALOG_TYPE.OK, null, GameString.GetString("SAFETY_ERROR_PASSWORD_0002"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onConfirmCompleteDelegate_Password2Length);
		}else{
			Close();
		}
	}
	void onConfirmCompleteDelegate_Password1Length(int result){
		state = STATE.MAIN;
	}	
	void onConfirmCompleteDelegate_NewPasswordLength(int result){
		state = STATE.MAIN;
	}	
	void onConfirmCompleteDelegate_Password2Length(int result){
		state = STATE.MAIN;
	}	
	
	//PASSWORD
	void OnPressedPassword( EX2D_Button button)
	{
		if (obj_keyboard != null)
			return;

		if( IsButtonPress == true){
			return;
		}
		StartCoroutine("OnButtonPressTimer");

        obj_keyboard = (GameObject)Instantiate(Resources.Load("Prefabs/System/Keyboard"));
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_password;
		info.text_length_max = Consts.USER_PASSWORD_LENGTH;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		info.secure = true;
        // Whatever result the keyboard reports, the returned text replaces the field's value, and
        // the keyboard is destroyed so another field can open one.
        obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text) =>
            {
				text_field_password = _text;
				text_password.Text = _text;
                Destroy(obj_keyboard);
                obj_keyboard = null;
            }, null);
	}	
	//PASSWORD2
	void OnPressedPassword2(EX2D_Button button)
	{
		if (obj_keyboard != null)
			return;

		if( IsButtonPress == true){
			return;
		}
		StartCoroutine("OnButtonPressTimer");
        obj_keyboard = (GameObject)Instantiate(Resources.Load("Prefabs/System/Keyboard"));
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_password2;
		info.text_length_max = Consts.USER_PASSWORD_LENGTH;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		info.secure = true;
        obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text) =>
            {
				text_field_password2 = _text;
				text_password2.Text = _text;
                Destroy(obj_keyboard);
                obj_keyboard = null;
            }, null);
	}	
	//PASSWORD3
	void OnPressedPassword3(EX2D_Button button)
	{
		if (obj_keyboard != null)
			return;

		if( IsButtonPress == true){
			return;
		}
		StartCoroutine("OnButtonPressTimer");
        obj_keyboard = (GameObject)Instantiate(Resources.Load("Prefabs/System/Keyboard"));
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		info.default_text = text_field_New_password;
		info.text_length_max = Consts.USER_PASSWORD_LENGTH;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		info.secure = true;
        obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text) =>
            {
				text_field_New_password = _text;
				text_New_password.Text = _text;
                Destroy(obj_keyboard);
                obj_keyboard = null;
            }, null);
	}	

	//BackButton
	void OnBackButton( EX2D_Button button)
	{
		if( IsButtonPress == true){
			return;
		}
		StartCoroutine("OnButtonPressTimer");
		SubmitButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		EL_Singleton<GameManager>.GetInstance().configInstance.ButtonItemChange();
		Destroy(this.gameObject);
		// Closes the manager that opened this window, which refreshes the config buttons again and
		// destroys it.
		EL_Singleton<SafetyManager>.GetInstance().Close();

	}

	/// <summary>
	/// Sets IsButtonPress for 1.5 seconds; every handler returns early while it is set.
	/// </summary>
	IEnumerator OnButtonPressTimer()
	{
		IsButtonPress = true;
		yield return new WaitForSeconds(1.5f);
		IsButtonPress = false;
		
	}
}
