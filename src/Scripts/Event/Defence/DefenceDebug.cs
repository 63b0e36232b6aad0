/*
 * Two debug screens for picking server URLs. ChooseServerURL shows a list and can return the
 * chosen index through one callback. Its direct-input path instead prefills an InputServerURL
 * screen and returns three strings through a second callback: the app URL, the graphic URL and the
 * URL parameter. The prefill comes from the same index in three parallel tables. InputServerURL
 * edits each string through an on-screen keyboard and refuses OK while the app or graphic URL is
 * empty. It reports OK or BACK through its completion callback and then destroys itself.
 * Throughout, its buttons are enabled only in the MAIN state.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リストアップ表示
/// </summary>
public class ChooseServerURL : MonoBehaviour
{
    [SerializeField]
    public EX2D_Select m_Select;

    /// <summary>
    /// Receives the chosen index. Open sets it, and it is cleared after the first OK that has a
    /// selection.
    /// </summary>
    System.Action<int> m_OnCloseHandle;
    /// <summary>
    /// Receives the app URL, graphic URL and URL parameter confirmed on the direct-input screen.
    /// </summary>
    System.Action<string,string,string> m_onCloseHandleStr;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Open(string defaultString ,List<string> selectList, System.Action<int> onCloseHandle, System.Action<string, string, string> onCloseHandleStr)
    {
        // Open has to run before either button handler, because both handlers call the stored
        // callbacks.
        m_Select.Setup(defaultString ,selectList, null, null);
        m_OnCloseHandle = onCloseHandle;
        m_onCloseHandleStr = onCloseHandleStr;
    }

    /// <summary>
    /// Okボタンが押された
    /// </summary>
    /// <param name="button"></param>
    void OnPressedOK(EX2D_Button button)
    {
        // A negative index means nothing is selected, so the press is ignored and the callback is
        // kept for a later press.
        if (m_Select.SelectedIndex < 0)
        {
            return;
        }
        //　リストの結果を返す
        m_OnCloseHandle(m_Select.SelectedIndex);
        m_OnCloseHandle = null;
    }

    /// <summary>
    /// 直打ちが押された
    /// </summary>
    /// <param name="button"></param>
    void OnPressedDirect(EX2D_Button button)
    {
        // Hides the list while the input screen is up; the list is shown again only when that
        // screen returns BACK.
        gameObject.SetActive(false);

        string appUrl;
        string graphUrl;
        string urlParam;
        // Only indexes 0 to 11 prefill the fields. For example, index 3 takes entry 3 of HostURL,
        // ImageHostURL and RequestParamList. Index 12 or higher, or no selection, starts with
        // three empty strings.
        if (m_Select.SelectedIndex >= 12 || m_Select.SelectedIndex < 0)
        {
            appUrl = string.Empty;
            graphUrl = string.Empty;
            urlParam = string.Empty;
        }
        else
        {
            //指定のURLを取得する
            appUrl = AbstractNetworkAction.HostURL[m_Select.SelectedIndex];
            graphUrl = AbstractNetworkAction.ImageHostURL[m_Select.SelectedIndex];
            urlParam = AbstractNetworkAction.RequestParamList[m_Select.SelectedIndex];
        }

        GameObject inputServerURL = Instantiate(Resources.Load("Prefabs/Debug/InputServerURL")) as GameObject;
        // Made a sibling of the list, not a child, so it stays visible while the list object is
        // inactive.
        inputServerURL.transform.parent = gameObject.transform.parent;
        inputServerURL.transform.localPosition = new Vector3(0f, 0f, -20f);

        var sub = inputServerURL.GetComponent<InputServerURL>();
        sub.Open(
            appUrl,
            graphUrl,
            urlParam,
            (result) =>
            {
                // On OK the three strings are forwarded before the screen is destroyed, so the
                // getters still read live values. On BACK the list is reactivated, and
                // InputServerURL has already cleared its own callback.
                if (result == InputServerURL.RESULT.OK)
                {
                    m_onCloseHandleStr(sub.GetAppURL(),sub.GetGraphURL(),sub.GetURLParam());

                    Utils.SafeDestroy(ref inputServerURL);
                }
                else
                {
                    gameObject.SetActive(true);
                }
            }
            );
    }
}
/// <summary>
/// 予定URL入力画面
/// </summary>
public class InputServerURL : MonoBehaviour
{
    /// <summary>
    /// 処理結果
    /// </summary>
    public enum RESULT
    {
        OK,     // OK終了
        BACK,   // 戻る
    }

    /// <summary>
    /// 状態
    /// </summary>
    public enum STATE
    {
        MAIN,   // 通常
        INPUT,  // 文字入力中
        REQ,    // サーバ通信中
        DIALOG, // ダイアログ表示中
        HELP,   // ヘルプ
        EXIT,
    }

    /// <summary>
    /// These labels show the three strings. Open and every keyboard callback update them together
    /// with the matching fields.
    /// </summary>
    [SerializeField]
    SysFontText m_textAppURL;
    [SerializeField]
    SysFontText m_textGraphURL;
    [SerializeField]
    SysFontText m_textURLParam;

    // app URL
    string m_appUrl = string.Empty;
    // graphic server URL
    string m_graphUrl = string.Empty;
    // URL parameter
    string m_urlParam = string.Empty;

    /// <summary>
    /// 完了コールバックハンドラ
    /// </summary>
    System.Action<RESULT> m_OnCompleteHandle;

    /// <summary>
    /// 入力完了コールバックハンドラ
    /// </summary>
    System.Action<string> m_onInputComplete;

    // テキスト最大
    readonly int TEXT_MAX = 512;

    public string GetAppURL()
    {
        return m_appUrl;
    }
    public string GetGraphURL()
    {
        return m_graphUrl;
    }
    public string GetURLParam()
    {
        return m_urlParam;
    }

    /// <summary>
    /// 開く
    /// </summary>
    public void Open(string _app, string _graph, string _param, System.Action<RESULT> onCompleteHandle)
    {
        // Copies and shows the strings, then enters MAIN, which enables the buttons.
        m_appUrl = _app;
        m_graphUrl = _graph;
        m_urlParam = _param;
        m_OnCompleteHandle = onCompleteHandle;
        m_textAppURL.Text = m_appUrl;
        m_textGraphURL.Text = m_graphUrl;
        m_textURLParam.Text = m_urlParam;

        ChangeState(STATE.MAIN);
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close(RESULT result)
    {
        // Entering EXIT disables all buttons before the callback runs. The callback is cleared so
        // it fires at most once per Open, and the object is then destroyed.
        ChangeState(STATE.EXIT);
        if(m_OnCompleteHandle != null)
        {
            m_OnCompleteHandle(result);
            m_OnCompleteHandle = null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// テキスト入力ボックスを開く
    /// </summary>
    void BootInputText(string defaultText, System.Action<string> onInputComplete)
    {
        // INPUT disables this screen's buttons, so no second keyboard can be opened until the
        // first one finishes.
        ChangeState(STATE.INPUT);

        GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
        // The keyboard is parented under this screen, so it is destroyed if the screen is.
        obj_keyboard.transform.parent = this.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;

        Keyboard.OpenInfo info = new Keyboard.OpenInfo();
        info.default_text = defaultText;
        info.text_length_max = TEXT_MAX;
        info.type = TouchScreenKeyboardType.URL;

        // The Keyboard.RESULT value is not checked. The returned text is always passed to
        // onInputComplete, then the keyboard is destroyed and MAIN restores the buttons.
        obj_keyboard.GetComponent<Keyboard>().Open(info, (Keyboard.RESULT result, string _text) =>
        {
            onInputComplete(_text);

            Destroy(obj_keyboard);

            ChangeState(STATE.MAIN);
        });
    }

    /// <summary>
    /// ボタン：APPURL押下
    /// </summary>
    void OnPressedApp(EX2D_Button button)
    {
        // Editing starts from the current value, and the callback updates both the stored string
        // and its label.
        BootInputText(m_appUrl,
                          (string _text) =>
                          {
                              m_appUrl = _text;
                              m_textAppURL.Text = _text;
                          });
    }

    /// <summary>
    /// ボタン：GRAPHURL押下
    /// </summary>
    /// <param name="button"></param>
    void OnPressedGraph(EX2D_Button button)
    {
        BootInputText(m_graphUrl,
                          (string _text) =>
                          {
                              m_graphUrl = _text;
                              m_textGraphURL.Text = _text;
                          });
    }
    
    /// <summary>
    /// ボタン：URLPARAM押下
    /// </summary>
    /// <param name="button"></param>
    void OnPressedParam(EX2D_Button button)
    {
        BootInputText(m_urlParam,
                          (string _text) =>
                          {
                              m_urlParam = _text;
                              m_textURLParam.Text = _text;
                          });
    }
    /// <summary>
    /// ボタン：決定
    /// </summary>
    /// <param name="button"></param>
    void OnPressedOK(EX2D_Button button)
    {
        // The app URL is checked first, so if both URLs are empty, only the app message appears.
        // Whichever answer the YES/NO dialog returns, closing it just goes back to MAIN.
        if(string.IsNullOrEmpty(m_appUrl))
        {
            //　ダイアログを表示する
            ChangeState(STATE.DIALOG);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.YESNO, null, "app server string is null or empty");
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
            {
                ChangeState(STATE.MAIN);
            });

        }
        else if(string.IsNullOrEmpty(m_graphUrl))
        {
            //　ダイアログを表示する
            ChangeState(STATE.DIALOG);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.YESNO, null, "graphic server string is null or empty");
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
            {
                ChangeState(STATE.MAIN);
            });
        }
        else
        {
            // Both URLs are non-empty here; an empty URL parameter is still accepted.
            Close(RESULT.OK);
        }
    }
    /// <summary>
    /// ボタン：戻る
    /// </summary>
    /// <param name="button"></param>
    void OnPressedBack(EX2D_Button button)
    {
        // BACK discards the edits; ChooseServerURL then shows its list again.
        Close(RESULT.BACK);
    }

    void ChangeState(STATE state)
    {
        // Every active child button is enabled in MAIN and disabled in all other states, so a
        // single call switches the whole screen.
        var btn_array = GetComponentsInChildren<EX2D_Button>();
        if (btn_array != null)
        {
            foreach (var btn in btn_array)
            {
                btn.ButtonEnable = (state == STATE.MAIN);
            }
        }
    }
}
