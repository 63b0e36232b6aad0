/*
 * Runs a sign-up form that collects an email, a password typed twice, one of four secret questions
 * and an answer, then asks NetworkRequestManager to create the account. Open must be called first:
 * it stores the caller's completion callback, fills the question selector and enables the buttons.
 * Each field button opens an on-screen Keyboard child and writes the typed text back when it
 * returns. OnPressedSend checks the fields in a fixed order and shows a dialog for the first one
 * that fails. Otherwise it sends the request, and OnCreateQuizAccountComplete turns the server's
 * code into an error dialog or a success dialog that ends in Close(COMPLETE).
 */
using UnityEngine;
using System.Collections.Generic;

public class AdvancedInputQuiz : MonoBehaviour {
	public enum RESULT {
		BACK,
		COMPLETE,
	};

	/// <summary>
	/// ChangeState only compares against MAIN and never stores the value, so INPUT, REQ, DIALOG and
	/// EXIT differ only as names: each of them disables every button.
	/// </summary>
	public enum STATE {
		MAIN,
		INPUT,
		REQ,
		DIALOG,
		EXIT,
	};

	[SerializeField]
	private SysFontText m_TextMail = null;
	[SerializeField]
	private SysFontText m_TextPassword = null;
	[SerializeField]
	private SysFontText m_TextPassword2 = null;
	[SerializeField]
	private SysFontText m_TextSecretAnswer = null;
	[SerializeField]
	private EX2D_Select m_SecretQuestion = null;

	/// <summary>
	/// Set by Open and cleared by Close, so the caller is told at most once even if Close runs
	/// twice.
	/// </summary>
	private System.Action<RESULT> m_OnCompleteHandle = null;
	
	/// <summary>
	/// The real password text lives in these fields, because the labels only ever show one asterisk
	/// per character.
	/// </summary>
	private string m_Password = string.Empty;
	private string m_Password2 = string.Empty;
	
	/// <summary>
	/// The selector's list order sets SelectedIndex, so Q1 to Q4 map to indices 0 to 3; reordering
	/// these lines changes what OnPressedSend sends.
	/// </summary>
	public void Open (System.Action<RESULT> onCompleteHandle) {
		m_OnCompleteHandle = onCompleteHandle;

		List<string> items = new List<string>();
		items.Add(GameString.GetString("ADVANCED_SECRET_Q1"));
		items.Add(GameString.GetString("ADVANCED_SECRET_Q2"));
		items.Add(GameString.GetString("ADVANCED_SECRET_Q3"));
		items.Add(GameString.GetString("ADVANCED_SECRET_Q4"));

		m_SecretQuestion.Setup(GameString.GetString("ADVANCED_SECRET_Q"), items);
		
		ChangeState(STATE.MAIN);
	}
	
	/// <summary>
	/// Buttons are disabled first so nothing can be pressed while the callback runs; Destroy is
	/// deferred to the end of the frame, so the callback can still touch this object.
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
	/// All four field handlers share this pattern: disable the buttons, load a keyboard under this
	/// object, open it, and undo both in its callback.
	/// </summary>
	private void OnPressedMail (EX2D_Button button) {
		// The buttons are swept before the keyboard becomes a child here, so any EX2D_Button on
		// the keyboard prefab is not disabled with the form.
		ChangeState(STATE.INPUT);
		
		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		
		// The label may hold no text yet, so it falls back to an empty string for the default.
		info.default_text = m_TextMail.Text ?? string.Empty;
		info.text_length_max = 50;
		info.type = TouchScreenKeyboardType.EmailAddress;
		
		// The returned text replaces the label whatever RESULT the keyboard reports. The keyboard
		// is destroyed and MAIN re-enables the form's buttons.
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string text) => {
			m_TextMail.Text = text;
			
			Destroy(obj_keyboard);
			
			ChangeState(STATE.MAIN);
		});
	}

	/// <summary>
	/// Prefills from the stored plain password rather than the masked label, so the user edits the
	/// real text in a secure field limited to 16 characters.
	/// </summary>
	private void OnPressedPassword (EX2D_Button button) {
		ChangeState(STATE.INPUT);
		
		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		
		info.default_text = m_Password;
		info.text_length_max = 16;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		info.secure = true;
		
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string text) => {
			m_Password = text;
			m_TextPassword.Text = string.Empty;
			// Builds one asterisk per character, so the label's length always equals the stored
			// password's length; for example "abc123" shows "******".
			for (int i = 0; i < text.Length; ++i) {
				m_TextPassword.Text += "*";
			}
			
			Destroy(obj_keyboard);
			
			ChangeState(STATE.MAIN);
		});
	}

	/// <summary>
	/// Same as the first password field, but writes to the confirmation copy that OnPressedSend
	/// compares against.
	/// </summary>
	private void OnPressedPassword2 (EX2D_Button button) {
		ChangeState(STATE.INPUT);
		
		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		
		info.default_text = m_Password2;
		info.text_length_max = 16;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		info.secure = true;
		
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string text) => {
			m_Password2 = text;
			m_TextPassword2.Text = string.Empty;
			for (int i = 0; i < text.Length; ++i) {
				m_TextPassword2.Text += "*";
			}
			
			Destroy(obj_keyboard);
			
			ChangeState(STATE.MAIN);
		});
	}

	/// <summary>
	/// The answer is neither masked nor stored separately, so the label text itself is both the
	/// default and the value sent.
	/// </summary>
	private void OnPressedSecretAnswer (EX2D_Button button) {
		ChangeState(STATE.INPUT);
		
		GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
		obj_keyboard.transform.parent = this.transform;
		obj_keyboard.transform.localPosition = Vector3.zero;
		
		Keyboard.OpenInfo info = new Keyboard.OpenInfo();
		
		info.default_text = m_TextSecretAnswer.Text;
		info.text_length_max = 50;
		info.type = TouchScreenKeyboardType.ASCIICapable;
		
		obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string text) => {
			m_TextSecretAnswer.Text = text;
			
			Destroy(obj_keyboard);
			
			ChangeState(STATE.MAIN);
		});
	}

	/// <summary>
	/// Buttons stay disabled in REQ until a dialog closes or the request completes; each failed
	/// check's dialog puts the form back into MAIN.
	/// </summary>
	private void OnPressedSend (EX2D_Button button) {
		ChangeState(STATE.REQ);
		
		if (m_TextMail.Text.Length <= 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_MAIL"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (m_TextPassword.Text.Length < 6) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
		
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (string.CompareOrdinal(m_Password, m_Password2) != 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (m_SecretQuestion.SelectedIndex == -1) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_SECRET_Q"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (m_TextSecretAnswer.Text.Length == 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_SECRET_A"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int result) => {
				ChangeState(STATE.MAIN);
			});
		} else {

			// The index is sent one-based: the third question, SelectedIndex 2, is sent as 3. Both
			// password copies are sent even though they were just checked as equal.
			NetworkRequestManager.GetInstance().createQuizAccount(m_TextMail.Text, m_Password, m_Password2, m_SecretQuestion.SelectedIndex+1, m_TextSecretAnswer.Text, OnCreateQuizAccountComplete);
		}
	}

	/// <summary>
	/// Codes 2, -4, -5 and -7 each get their own message; any other negative code gets the generic
	/// error. Every error dialog returns the form to MAIN.
	/// </summary>
	private void OnCreateQuizAccountComplete (int result) {
		// 2 is tested before the non-negative success branch, so without this check it would count
		// as success.
		if (result == 2) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_ALREADY"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int _result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (result == -4) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_INVALID_MAIL"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int _result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (result == -5) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_INVALID_PASSWORD"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int _result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (result == -7) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_ALREADY_MAIL"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int _result) => {
				ChangeState(STATE.MAIN);
			});
		} else if (result < 0) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int _result) => {
				ChangeState(STATE.MAIN);
			});
		} else {
			// Any zero or positive code except 2 reaches here; only the email is recorded locally,
			// and the password is not stored.
			AdvancedUserData advanced_user_data = new AdvancedUserData();
			
			advanced_user_data.email = m_TextMail.Text;
			
			PlayersStatus.GetInstance().SetAdvancedUserInfo(advanced_user_data);
			
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_OK"));
			DialogManager.GetInstance().SetAutoDestroy(true);
			// Only this path closes the form with COMPLETE, and only after the user dismisses the
			// success dialog.
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( (int _result) => {
				Close(RESULT.COMPLETE);
			});
		}
	}

	private void OnPressedBack (EX2D_Button button) {
		Close(RESULT.BACK);
	}
	
	/// <summary>
	/// Sweeps all active child buttons on each call, so buttons added after Open are covered too.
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
