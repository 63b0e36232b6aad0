/*
 * Runs the parent-password flow as a single self-destroying component. On Start it checks whether
 * the player already has a parent password and instantiates either the set-password window or the
 * change-password window beside this object. The window's close callback hands back the typed
 * strings, which are stored in fields so that a network-error retry can resend them. They are
 * checked locally, then sent with requestSetParentPassword, and the reply handler shows result
 * dialogs, updates PlayersStatus and destroys this object or reopens the window.
 */
using UnityEngine;

public class SafetyManager : EL_Singleton<SafetyManager> {
	/// <summary>
	/// A reply status of -1 gets the mismatch message and reopens the input window instead of
	/// offering a retry.
	/// </summary>
	private const int PASSWORD_ERROR = -1;
	
	private enum InputType{
		INPUT_TWO = 0,
		INPUT_THREE,
	}
	private enum SafetyStatus{
		NONE = 0,
		SET_INFO,
		INFO_CONFIRM,
		SET_DIALOG,
		DIALOG_CONFIRM,
	}

	/// <summary>
	/// Records which window was opened so the retry path resends through the matching request
	/// method.
	/// </summary>
	private InputType m_inputType;
	private string m_pass = string.Empty;
	private string m_newPass = string.Empty;
	private string m_confirmPass = string.Empty;
	private int SafetyState;
	
	protected override void Initialize()
	{
	}

	public void Close()
	{
		// Refreshes the config buttons before this object is removed.
		EL_Singleton<GameManager>.GetInstance().configInstance.ButtonItemChange();
		Destroy(gameObject);
	}

	void Start()
	{
		Open();
	}
	
	//-----------------------------------------------------------------
	void Open()
	{
		if(EL_Singleton<PlayersStatus>.GetInstance().HasParentPass == false)
		{
			//KC0086:暗証番号入力
			m_inputType = InputType.INPUT_TWO;
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/SafetyWindow"));
			obj.transform.parent = gameObject.transform.parent.gameObject.transform;
			obj.transform.localPosition = new Vector3(0f, 0f, -30f);
			obj.GetComponent<Safety>().Open(m_pass, m_confirmPass, OnSafetyInputNameCloseComplete);
			SafetyState = (int)SafetyStatus.DIALOG_CONFIRM;
		}
		else
		{
			//KC0087:暗証番号変更
			m_inputType = InputType.INPUT_THREE;
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Advanced/SafetyPassChangeWindow"));
			obj.transform.parent = gameObject.transform.parent.gameObject.transform;
			obj.transform.localPosition = new Vector3(0f, 0f, -30f);
			obj.GetComponent<SafetyPassChange>().Open(m_pass, m_confirmPass, m_newPass, OnSafetyChangePassCloseComplete);
			SafetyState = (int)SafetyStatus.DIALOG_CONFIRM;
		}
	}
	
	void Update() {
		SafetyStateCheck();
	}
	
	public void setStateDialog(){
		SafetyState = (int)SafetyStatus.SET_DIALOG;
	}
	
	void SafetyStateCheck(){				
		if (SafetyState == (int)SafetyStatus.DIALOG_CONFIRM){
		}
	}

	//-----------------------------------------------------------------
	void OnSafetyChangePassCloseComplete(string _password, string _password2, string _new_password)
	{
		m_pass = _password;
		m_newPass = _new_password;
		m_confirmPass = _password2;
		ChangeParentPassword(_password, _password2, _new_password);
	}
	
	void ChangeParentPassword(string pass_text, string pass_text_2, string _new_password)
	{
		// For a change, the current password must be non-empty and both it and the new one must
		// have exactly USER_PASSWORD_LENGTH characters; the second field is sent without being
		// compared here.
		if(pass_text != string.Empty && pass_text.Length == Consts.USER_PASSWORD_LENGTH && _new_password.Length == Consts.USER_PASSWORD_LENGTH)
		{
			NetworkRequestManager.GetInstance().requestSetParentPassword(pass_text, pass_text_2, _new_password, 
			1, SetParentPassword_CompleteDelegate);
		}
		else
		{
			string title = GameString.GetString("SAFETY_TITLE");
			string text = GameString.GetString("SAFETY_ERROR_PASSWORD");
			
			// The dialog prefab is created first, then configured through the DialogManager
			// singleton. Closing it destroys this manager.
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( (int)DialogManager.DIALOG_TYPE.OK, title, text);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result => {
				onConfirmCompleteDelegate_PassLengthError(result);
			});
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}
	}

	void OnSafetyInputNameCloseComplete(string _password, string _password2)
	{
		m_pass = _password;
		m_confirmPass = _password2;
		SetParentPassword(_password, _password2);
	}
	void SetParentPassword(string pass_text, string pass_text_2)
	{
		// A new password must be non-empty, match its confirmation and have exactly
		// USER_PASSWORD_LENGTH characters.
		if(pass_text != string.Empty && pass_text == pass_text_2 && pass_text.Length == Consts.USER_PASSWORD_LENGTH)
		{
			// Sends null in the new-password slot, which is where this request differs from the
			// change path.
			NetworkRequestManager.GetInstance().requestSetParentPassword(pass_text, pass_text_2, null, 1,
				SetParentPassword_CompleteDelegate);
		}
		else
		{
			string title = GameString.GetString("SAFETY_TITLE");
			string text = GameString.GetString("SAFETY_ERROR_PASSWORD");
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( (int)DialogManager.DIALOG_TYPE.OK, title, text);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result => {
				onConfirmCompleteDelegate_PassLengthError(result);
			});
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}
	}
	void onConfirmCompleteDelegate_PassLengthError(int result){
		SafetyState = (int)SafetyStatus.NONE;
		Destroy(gameObject);
	}
	
	void SetParentPassword_CompleteDelegate(int status, UserStatusData userStatusData)
	{
		// A success shows a confirmation and marks the parent status on. With no return here,
		// execution continues below to apply userStatusData and destroy this object.
		if(status == AbstractNetworkAction.RESULT_OK)
		{
			string title = GameString.GetString("SAFETY_TITLE");
			string text = GameString.GetString("SAFETY_ON");
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( (int)DialogManager.DIALOG_TYPE.OK, title, text);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result => {
				onConfirmCompleteDelegate_OK(result);
			});
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			
			EL_Singleton<PlayersStatus>.GetInstance().UserParentStatus = true;
			EL_Singleton<GameManager>.GetInstance().configInstance.ButtonItemChange();
		}
		else if (status < 0)
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			if (status == PASSWORD_ERROR)
			{
				string title = GameString.GetString("SAFETY_TITLE");
				string text = GameString.GetString("SAFETY_ERROR_PASSWORD_COMPARE");
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( (int)DialogManager.DIALOG_TYPE.OK, title, text);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( result => {
					Open();
				});
			}
			else
			{
				// Yes resends the stored strings through the path chosen by m_inputType; No ends
				// the flow and destroys this object.
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( (int)DialogManager.DIALOG_TYPE.YES_NO, status, result => {
					if (result == DialogManager.RESULT_YES)
					{
						if (m_inputType == InputType.INPUT_THREE)
							ChangeParentPassword(m_pass, m_confirmPass, m_newPass);
						else
							SetParentPassword(m_pass, m_confirmPass);
					}
					else
					{
						SafetyState = (int)SafetyStatus.NONE;
						Destroy(gameObject);
					}
		
				});
			}
			
			return;
		}

		// Reached on success and on positive non-OK statuses, which skip both branches above.
		if(userStatusData != null)
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
		}
		SafetyState = (int)SafetyStatus.NONE;
		Destroy(gameObject);
	}
	/// <summary>
	/// Only resets the state; the completion handler has already requested destruction.
	/// </summary>
	void onConfirmCompleteDelegate_OK(int result){
		SafetyState = (int)SafetyStatus.NONE;
	}
}
