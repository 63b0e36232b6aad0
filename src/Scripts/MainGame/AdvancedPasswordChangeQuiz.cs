/*
 * Runs a password-change panel that takes the current password, a new one and its confirmation
 * through an on-screen keyboard. Each entry is stored in plain form in a field, and its label
 * shows one asterisk per character. OnPressedSend validates the entries, shows an error dialog or
 * sends the change request, and OnChangeQuizAccountPasswordComplete shows the outcome. ChangeState
 * leaves the buttons enabled only in MAIN, so every flow that leaves MAIN must end in a dialog
 * close or in Close. Open must be called first, because it stores the handle that Close invokes.
 */
using UnityEngine;
using System;

/// <summary>
/// アドバンスドパスワード認証変更クイズ
/// </summary>
public class AdvancedPasswordChangeQuiz : MonoBehaviour {
    /// <summary>
    /// ロード先ステートの定義
    /// </summary>
    public enum RESULT {
        /// <summary>
        /// Passed to the Open callback: BACK comes from the back button, and COMPLETE comes after
        /// the success dialog is closed.
        /// </summary>
        BACK,
        COMPLETE,
    }

    /// <summary>
    /// ゲームステートの定義
    /// </summary>
    public enum STATE {
        /// <summary>
        /// ChangeState only tells MAIN apart from every other value, so INPUT, REQ, DIALOG and EXIT
        /// all have the same effect on the buttons.
        /// </summary>
        MAIN,
        INPUT,
        REQ,
        DIALOG,
        EXIT,
    }

    //-----------------------------------------------------
    // serialize define.
    //-----------------------------------------------------
    [SerializeField] SysFontText m_TextPasswordNow = null;
    [SerializeField] SysFontText m_TextPasswordNew = null;
    [SerializeField] SysFontText m_TextPasswordNew2 = null;

    //-----------------------------------------------------
    // private define.
    //-----------------------------------------------------
    System.Action<RESULT>	m_OnCompleteHandle = null;
    /// <summary>
    /// Holds the typed text unmasked; the matching SysFontText labels only ever receive asterisks.
    /// </summary>
    string m_PasswordNow = string.Empty;
    string m_PasswordNew = string.Empty;
    string m_PasswordNew2 = string.Empty;

	/// <summary>
	/// 開始
	/// </summary>
	public void Open( System.Action<RESULT> onCompleteHandle ) {
        // Kept until Close, which invokes it once.
        m_OnCompleteHandle = onCompleteHandle;
		ChangeState( STATE.MAIN );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close( RESULT result ) {
        // Disables the buttons before the callback runs, so the panel takes no more presses while
        // it is being torn down.
        ChangeState(STATE.EXIT);

        if (m_OnCompleteHandle != null)
        {
            m_OnCompleteHandle.Invoke(result);
            // Cleared after the call so that a later Close cannot invoke the caller a second time.
            m_OnCompleteHandle = null;
        }
        
		Destroy(gameObject);
	}

    void OnPressedPasswordNow(EX2D_Button button)
    {
        ChangeState(STATE.INPUT);
        
        // The keyboard is parented to this panel at its local origin, so destroying the panel also
        // removes a keyboard that is still open.
        GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;

        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        // Preloads the previous entry, so reopening the field edits the earlier text instead of
        // starting empty.
        info.default_text = m_PasswordNow;
        // Input is capped at 16 characters and opened in secure mode.
        info.text_length_max = 16;
        info.type = TouchScreenKeyboardType.ASCIICapable;
        info.secure = true;

        // The typed text is stored whatever Keyboard.RESULT is passed.
        obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string text) => {

            m_PasswordNow = text;
            m_TextPasswordNow.Text = string.Empty;
            // Builds the mask one character at a time, so "abc123" becomes "******". OnPressedSend
            // later relies on the mask having this same length.
            for (int i = 0; i < text.Length; ++i)
                m_TextPasswordNow.Text += "*";
            
            // The keyboard is removed before the buttons are re-enabled through MAIN.
            Destroy(obj_keyboard);
            ChangeState(STATE.MAIN);

        }, null);
    }

    /// <summary>
    /// Same flow as the current-password field, but it fills m_PasswordNew and its label.
    /// </summary>
    void OnPressedPasswordNew(EX2D_Button button)
    {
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
            for (int i = 0; i < text.Length; ++i)
                m_TextPasswordNew.Text += "*";

            Destroy(obj_keyboard);
            ChangeState(STATE.MAIN);

        }, null);
    }

    /// <summary>
    /// Same flow again, for the confirmation entry that OnPressedSend compares against the new
    /// password.
    /// </summary>
    void OnPressedPasswordNew2(EX2D_Button button)
    {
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
            for (int i = 0; i < text.Length; ++i)
                m_TextPasswordNew2.Text += "*";

            Destroy(obj_keyboard);
            ChangeState(STATE.MAIN);

        }, null);
    }
    
    void OnPressedSend(EX2D_Button button)
    {
        // Disables the buttons for the whole check. Every branch below re-enables them through a
        // dialog close callback or through Close.
        ChangeState(STATE.REQ);

        // Checks the masked label, whose length equals the typed length. Five characters give
        // "*****", which is shorter than 6 and shows the error.
        if (m_TextPasswordNow.Text.Length < 6) {

            // Each dialog here is created the same way: instantiate the prefab, configure it
            // through the DialogManager singleton, let it destroy itself, and return to MAIN when
            // it closes.
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
                ChangeState(STATE.MAIN);
            });

        } else if(m_TextPasswordNew.Text.Length < 6) {

            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
                ChangeState(STATE.MAIN);
            });

        } else if (m_PasswordNew.CompareTo(m_PasswordNew2) != 0) {
            
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
                ChangeState(STATE.MAIN);
            });

        } else { 

            // Sends all three plain values. The reply arrives in
            // OnChangeQuizAccountPasswordComplete, and the buttons stay disabled until then.
            NetworkRequestManager.GetInstance().changeQuizAccountPassword(m_PasswordNow, m_PasswordNew, m_PasswordNew2, this.OnChangeQuizAccountPasswordComplete);

        }

    }

    /// <summary>
    /// パスワード変更処理終了コールバック
    /// </summary>
    /// <param name="result">結果  0未満:失敗 0以上:成功</param>
    private void OnChangeQuizAccountPasswordComplete(int result)
    {
        // A negative result means failure. The entries are kept and the buttons come back, so the
        // user can retry.
        if (result < 0) {

            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_PASSWORD_CHANGE_FAILED"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
                ChangeState(STATE.MAIN);
            });

        } else {

            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_PASSWORD_CHANGE_SUCCESS"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
                // Close runs only after the success dialog is dismissed, so the caller's handler
                // fires after the user has acknowledged the change.
                Close(RESULT.COMPLETE);
            });
            
        }

    }    

    /// <summary>
    /// Backボタン
    /// </summary>
    void OnPressedBack(EX2D_Button button) {
        // Back closes immediately, without validating or sending anything.
        Close(RESULT.BACK);
    }

    /// <summary>
    /// ステートを変更します
    /// </summary>
    void ChangeState(STATE state) {

        // The buttons are looked up on every call, so any child present at that moment is
        // included; by Unity's default, buttons on inactive objects are skipped.
        EX2D_Button[] buttons = GetComponentsInChildren<EX2D_Button>();
        if (buttons != null) {
            foreach (EX2D_Button b in buttons) {
                b.ButtonEnable = (state == STATE.MAIN);
            }
        }
    }
}
