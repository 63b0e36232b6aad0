/*
 * Runs a password-change form that collects the current password and a new one typed twice, then
 * asks NetworkRequestManager to apply it. Open stores the caller's completion callback and enables
 * the buttons. Each password button opens an on-screen Keyboard child in secure mode, keeps the
 * typed text in a private field and shows asterisks in the label. OnPressedSend checks lengths and
 * that the two new copies match before sending. OnSetPasswordGoogleAccountComplete shows a failure
 * dialog that returns to the form, or a success dialog that ends in Close(COMPLETE).
 */
using UnityEngine;

public class AdvancedPasswordChangeGoogle : MonoBehaviour {
	public enum RESULT {
		BACK,
		COMPLETE,
	};

	public enum STATE {
		MAIN,
		INPUT,
		REQ,
		DIALOG,
		EXIT,
	};

	[SerializeField]
	private SysFontText m_TextPasswordNow = null;
	[SerializeField]
	private SysFontText m_TextPasswordNew = null;
	[SerializeField]
	private SysFontText m_TextPasswordNew2 = null;

	private System.Action<RESULT> m_OnCompleteHandle = null;
	
	/// <summary>
	/// Plain text is kept here because the labels only show asterisks; these values, not the
	/// labels, are sent.
	/// </summary>
	private string m_PasswordNow = string.Empty;
	private string m_PasswordNew = string.Empty;
	private string m_PasswordNew2 = string.Empty;
	
	/// <summary>
	/// Unlike the quiz form there is nothing to populate, so opening only records the callback and
	/// enables the buttons.
	/// </summary>
	public void Open (System.Action<RESULT> onCompleteHandle) {
		m_OnCompleteHandle = onCompleteHandle;
		ChangeState(STATE.MAIN);
	}
	
	/// <summary>
	/// Buttons are disabled before the callback runs, and the handle is cleared so a second Close
	/// does not call it again; Destroy takes effect at the end of the frame.
	/// </summary>
	public void Close (RESULT result) {
		ChangeState(STATE.EXIT);
		
		if (m_OnCompleteHandle != null) {
			m_OnCompleteHandle(result);
			m_OnCompleteHandle = null;
		}
		
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Prefills from the stored plain value so re-editing keeps the previous text; input is limited
	/// to 16 ASCII characters.
	/// </summary>
	private void OnPressedPasswordNow (EX2D_Button button) {
		ChangeState(STATE.INPUT);
		
		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		
		info.default_text = m_PasswordNow;
		info.text_length_max = 16;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		info.secure = true;
		
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string text) => {
			m_PasswordNow = text;
			m_TextPasswordNow.Text = string.Empty;
			// One asterisk per character keeps the label length equal to the stored password's
			// length, which OnPressedSend relies on.
			for (int i = 0; i < text.Length; ++i) {
				m_TextPasswordNow.Text += "*";
			}
			
			Destroy(obj_keyboard);
			
			ChangeState(STATE.MAIN);
		});
	}

	private void OnPressedPasswordNew (EX2D_Button button) {
		ChangeState(STATE.INPUT);
		
		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		
		info.default_text = m_PasswordNew;
		info.text_length_max = 16;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		info.secure = true;
		
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string text) => {
			m_PasswordNew = text;
			m_TextPasswordNew.Text = string.Empty;
			for (int i = 0; i < text.Length; ++i) {
				m_TextPasswordNew.Text += "*";
			}
			
			Destroy(obj_keyboard);
			
			ChangeState(STATE.MAIN);
		});
	}

	private void OnPressedPasswordNew2 (EX2D_Button button) {
		ChangeState(STATE.INPUT);
		
		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		
		info.default_text = m_PasswordNew2;
		info.text_length_max = 16;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		info.secure = true;
		
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string text) => {
			m_PasswordNew2 = text;
			m_TextPasswordNew2.Text = string.Empty;
			for (int i = 0; i < text.Length; ++i) {
				m_TextPasswordNew2.Text += "*";
			}
			
			Destroy(obj_keyboard);
			
			ChangeState(STATE.MAIN);
		});
	}

	/// <summary>
	/// The first failing check shows its dialog, and closing it re-enables the buttons; buttons
	/// stay disabled while a request is pending.
	/// </summary>
	private void OnPressedSend (EX2D_Button button) {
		ChangeState(STATE.REQ);
		
		// Length is read from the masked label, for example "*****" for a five-character password,
		// which is rejected; the confirmation copy has no length check of its own.
		if (m_TextPasswordNow.Text.Length < 6) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (m_TextPasswordNew.Text.Length < 6) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
		
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (string.CompareOrdinal(m_PasswordNew, m_PasswordNew2) != 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
				ChangeState(STATE.MAIN);
			});
		} else {
			NetworkRequestManager.GetInstance().setPasswordGoogleAccount(m_PasswordNow, m_PasswordNew, m_PasswordNew2, OnSetPasswordGoogleAccountComplete);
		}
	}

	/// <summary>
	/// Any negative code means failure and returns to the form; zero or positive counts as success
	/// and closes the form once the dialog is dismissed.
	/// </summary>
	private void OnSetPasswordGoogleAccountComplete (int result) {
		if (result < 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_PASSWORD_CHANGE_FAILED"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int _result) => {
				ChangeState(STATE.MAIN);
			});
		} else {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
		
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_PASSWORD_CHANGE_SUCCESS"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int _result) => {
				Close(RESULT.COMPLETE);
			});
		}
	}
	
	private void OnPressedBack (EX2D_Button button) {
		Close(RESULT.BACK);
	}
	
	/// <summary>
	/// Only MAIN enables buttons; the requested state is not stored, and all active child buttons
	/// are swept on each call.
	/// </summary>
	private void ChangeState (STATE state) {
		EX2D_Button[] buttons = this.GetComponentsInChildren<EX2D_Button>();
		if (buttons != null) {
			foreach (EX2D_Button item in buttons) {
				item.ButtonEnable = (state == STATE.MAIN);
			} 
		}
	}
}
