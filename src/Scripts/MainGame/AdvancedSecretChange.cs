/*
 * Runs a panel for changing the secret question and answer. Open fills a selector with four
 * question strings. The answer is typed through an on-screen keyboard and kept only in its label.
 * OnPressedSend checks that a question is chosen and the answer is not empty, then sends the
 * change. On success it writes the new values into PlayersStatus before closing. ChangeState
 * enables the buttons only in MAIN, so each flow returns to MAIN or ends in Close.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// アドバンスド秘密の質問変更
/// </summary>
public class AdvancedSecretChange : MonoBehaviour {
    /// <summary>
    /// ロード先ステートの定義
    /// </summary>
    public enum RESULT {
        /// <summary>
        /// Reported to the Open callback: BACK from the back button, and COMPLETE after the success
        /// dialog is closed and the local data has been updated.
        /// </summary>
        BACK,
        COMPLETE,
    }

    /// <summary>
    /// ゲームステートの定義
    /// </summary>
    public enum STATE {
        MAIN,
        INPUT,
        REQ,
        DIALOG,
        EXIT,
    }

    //-----------------------------------------------------
    // serialize define.
    //-----------------------------------------------------
    [SerializeField] SysFontText m_TextSecretAnswer = null;
    /// <summary>
    /// The selector reports SelectedIndex -1 when no question is chosen.
    /// </summary>
    [SerializeField] EX2D_Select m_SecretQuestion = null;

    //-----------------------------------------------------
    // private define.
    //-----------------------------------------------------
    System.Action<RESULT> m_OnCompleteHandle = null;
   
	/// <summary>
	/// 開始
	/// </summary>
	public void Open( System.Action<RESULT> onCompleteHandle ) {
        m_OnCompleteHandle = onCompleteHandle;
        
        // 秘密の質問
        List<string> secretList = new List<string>();
        // The order matters: list positions 0 to 3 become question types 1 to 4 when sent and when
        // stored.
        secretList.Add(GameString.GetString("ADVANCED_SECRET_Q1"));
        secretList.Add(GameString.GetString("ADVANCED_SECRET_Q2"));
        secretList.Add(GameString.GetString("ADVANCED_SECRET_Q3"));
        secretList.Add(GameString.GetString("ADVANCED_SECRET_Q4"));

        m_SecretQuestion.Setup(GameString.GetString("ADVANCED_SECRET_Q"), secretList, null, null);

		ChangeState( STATE.MAIN );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close( RESULT result ) {
        ChangeState(STATE.EXIT);

        if (m_OnCompleteHandle != null)
        {
            m_OnCompleteHandle.Invoke(result);
            // Cleared so that a repeated Close cannot call the caller twice.
            m_OnCompleteHandle = null;
        }
        
		Destroy(gameObject);
	}

    void OnPressedSecretAnswer(EX2D_Button button)
    {
        ChangeState(STATE.INPUT);

        GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;

        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        // The label is the only copy of the answer, so it serves as the default text. The answer
        // is not masked and is capped at 50 characters.
        info.default_text = m_TextSecretAnswer.Text;
        info.text_length_max = 50;
        info.type = TouchScreenKeyboardType.ASCIICapable;

        obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string text) => {

            // The text is written directly to the label whatever Keyboard.RESULT is passed.
            m_TextSecretAnswer.Text = text;

            Destroy(obj_keyboard);
            ChangeState(STATE.MAIN);

        }, null);
    }

    void OnPressedSend(EX2D_Button button)
    {
        // The buttons stay disabled until a dialog closes or the reply arrives.
        ChangeState(STATE.REQ);

        // No question is chosen.
        if (m_SecretQuestion.SelectedIndex == -1 ) {

            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_SECRET_Q"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
                ChangeState(STATE.MAIN);
            });

        } else if (m_TextSecretAnswer.Text.Length == 0 ) {

            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_ERROR_SECRET_A"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
                ChangeState(STATE.MAIN);
            });

        } else {

            // 0~
            NetworkRequestManager.GetInstance().changeQuizAccountQuestion(m_SecretQuestion.SelectedIndex+1, m_TextSecretAnswer.Text, this.OnChangeQuizAccountQuestionComplete);
            

        }
    }

    /// <summary>
    /// 秘密の質問変更処理終了コールバック
    /// </summary>
    /// <param name="result">結果  0未満:失敗 0以上:成功</param>
    private void OnChangeQuizAccountQuestionComplete(int result)
    {
        // A negative result means failure. The choice and the answer are kept for a retry.
        if (result < 0) {

            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_SECRET_Q_CHANGE_FAILED"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
                ChangeState(STATE.MAIN);
            });

        } else {

            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("ADVANCED_SECRET_Q_CHANGE_SUCCESS"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {

                // The local record is rebuilt from the stored account email plus the selector and
                // label as they stand when the dialog closes, using the same +1 mapping as the
                // request.
                AdvancedUserData user = new AdvancedUserData();
                user.email = EL_Singleton<PlayersStatus>.GetInstance().GetAdvancedUserAccount(false);
                user.secretQuestionType = m_SecretQuestion.SelectedIndex + 1;
                user.secretQuestionAnswer = m_TextSecretAnswer.Text;
                EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(user);

                // Close comes after the local update, so the caller sees the new values when
                // COMPLETE arrives.
                Close(RESULT.COMPLETE);
            });
            
        }
    }    

    /// <summary>
    /// Backボタン
    /// </summary>
    void OnPressedBack(EX2D_Button button) {
        Close(RESULT.BACK);
    }

    /// <summary>
    /// ステートを変更します
    /// </summary>
    void ChangeState(STATE state) {

        // Every child button is gathered on each call; by Unity's default, buttons on inactive
        // objects are not returned.
        EX2D_Button[] buttons = GetComponentsInChildren<EX2D_Button>();
        if (buttons != null) {
            foreach (EX2D_Button b in buttons) {
                b.ButtonEnable = (state == STATE.MAIN);
            }
        }
    }
}
