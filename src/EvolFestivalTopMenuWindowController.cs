/*
 * Builds the top menu screen. On the first call, Initialize instantiates the downloaded top-page
 * window, parses it, wires its buttons and places contest titles under the group buttons. On every
 * call it then registers the back button, shows the end time and token count, and plays the open
 * animation. m_isDuringTransition is set while the window opens or a transition runs, and every
 * press handler returns early while it is set. Group and selection buttons store a list index in
 * AwardManager and push the list state after the close animation. Result and rule buttons open a
 * web view and re-enable input when it reports back.
 */
using System;
using System.Text;

using UnityEngine;

public class EvolFestivalTopMenuWindowController : EvolFestivalWindowControllerBase
{
    // イベント名位置
    private const int POSITION_TITLE_Y         = -38;
    // 複数時のマージン
    private const int POSIRION_MARGIN_TITLE_Y  = -26;
    // イベント名横幅
    private const int MAX_WIDTH_TITLE          = 170;

    /// <summary>
    /// True from the start of Initialize until the open animation completes, and again from any
    /// SetAllButtonDisable until SetAllButtonEnable.
    /// </summary>
    private bool m_isDuringTransition = false; // 遷移中フラグ

    // 中央下部ボタンの当たり判定サイズ
    private static readonly Vector3 SIZE_COLL_MIDDLE_BUTTON = new Vector3(288, 89, 1);
    // ルールボタンの当たり判定サイズ
    private static readonly Vector3 SIZE_COLL_RULE_BUTTON   = new Vector3(92, 68, 1);

    #region widow init
    /// <summary>UIオープン</summary>
    public bool Initialize()
    {
        // 目的のデータコンテナを抽出
        AwardResourceDataManager dataMng = EL_Singleton<AwardResourceDataManager>.GetInstance();
        if (dataMng == null)
        {
            EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
            return false;
        }

        // Set before the window exists, so presses during building and opening are ignored.
        m_isDuringTransition = true;

        // ウィンドウのオープン
        if (Window == null)
        {
            // ウィンドウのインスタンス生成
            GameObject go = (GameObject)Instantiate(dataMng.GetDownloadAsset(dataMng.GetTopPageAssetData().FileName));
            // Every failure return below re-enables the bottom menu so the player is not left
            // locked.
            if (go == null)
            {
                // ダウンロードAssetがない…
                EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
                return false;
            }

            Transform trans = go.transform;
            // ウィンドウの親子付け
            trans.parent = this.transform;
            // ローカルトランスフォーム初期化
            Utils.InitTransform(trans);

            // ウィンドウのスクリプトをアタッチして、初期化処理へ
            m_window = go.AddComponent<EvolFestivalTopMenuWindow>();
            if(Window == null){
                EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
                return false;
            }

            // GYMオブジェクトの解析→各ボタンの設定
            if (!Window.Parse())
            {
                EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
                return false;
            }

            // ボタン初期化
            if (!InitButtons())
            {
                EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
                return false;
            }

            // Titles need the group buttons as parents, so they are laid out after InitButtons.
            if (!InitEventName())
            {
                EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
                return false;
            }
        }

        // 各種共通ボタンの割り当て
        RegisterBasicButtons();
        // 終了時刻
        InitUntilTimeText();
        // 所持トークンカウント更新
        UpdateTicketCount();

        // UIのオープンアニメーション
        OnOpen(() => { 
            // Cleared here, and OnOpenComplete then calls SetAllButtonEnable, which clears it
            // again and enables the buttons.
            m_isDuringTransition = false;
            EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable(); 
        });

        return true;
    }

    /// <summary>終了日時の表示</summary>
    private void InitUntilTimeText()
    {
        if (!(Window is EvolFestivalTopMenuWindow))
        {
            return;
        }
        EvolFestivalTopMenuWindow topWindow = Window as EvolFestivalTopMenuWindow;
        if (topWindow.UntilTimeText == null)
        {
            return;
        }

        // The text comes already formatted from the resource manager.
        topWindow.UntilTimeText.Text = EL_Singleton<AwardResourceDataManager>.I.GetEndTimeString();
    }

    /// <summary>ボタン初期化</summary>
    private bool InitButtons()
    {
        // 正規のウィンドウでない場合
        if (!(Window is EvolFestivalTopMenuWindow))
        {
            return false;
        }
        AwardDataContainer dataContainer = EL_Singleton<GameManager>.I.GetAwardDataContainer();
        EvolFestivalTopMenuWindow topWindow = Window as EvolFestivalTopMenuWindow;

        // 中央下部のイベント結果ボタン
        if (topWindow.ButtonMiddleObj != null)
        {
            AwardUIButton button = topWindow.ButtonMiddleObj.AddComponent<AwardUIButton>();
            // 1101 is the ID OnPressMiddleButton checks for.
            button.Initialize(null, null, OnPressMiddleButton, 1101, false);
            AllUIButtons.Add(button);    // 後片付け用
            BoxCollider col = button.gameObject.GetComponent<BoxCollider>();
            if (col != null)
            {
                col.size = SIZE_COLL_MIDDLE_BUTTON;
            }
            // 結果なければ非表示に
            if (string.IsNullOrEmpty(dataContainer.ResultPageUrl))
            {
                // Without a result URL the button is hidden but stays registered in AllUIButtons.
                topWindow.ButtonMiddleObj.SetActive(false);
            }
        }
        // 右上のルールボタン
        if (topWindow.ButtonRuleObj != null)
        {
            AwardUIButton button = topWindow.ButtonRuleObj.AddComponent<AwardUIButton>();
            button.Initialize(null, null, OnPressRuleButton, 1102, false);
            AllUIButtons.Add(button);    // 後片付け用
            BoxCollider col = button.gameObject.GetComponent<BoxCollider>();
            if (col != null)
            {
                col.size = SIZE_COLL_RULE_BUTTON;
            }
            // ルールなければ非表示に
            if (string.IsNullOrEmpty(dataContainer.RulePageUrl))
            {
                topWindow.ButtonRuleObj.SetActive(false);
            }
        }

        // グループボタン
        if (topWindow.GroupButtons != null && topWindow.GroupButtons.Count > 0)
        {
            // An existing AwardUIButton is reused, otherwise one is added. Group button i gets ID
            // i + 1, so the first is 1; the press handler stores that ID as the list index.
            for (int i = 0; i < topWindow.GroupButtons.Count; ++i)
            {
                GameObject childObj = topWindow.GroupButtons[i];
                AwardUIButton button = childObj.GetComponent<AwardUIButton>();
                if (button == null)
                {
                    button = childObj.AddComponent<AwardUIButton>();
                }
                button.Initialize(null, null, OnPressGroupButton, i + 1, false);
                AllUIButtons.Add(button);    // 後片付け用
            }
        }

        // 選抜投票のボタン
        if (topWindow.SelectionButton != null)
        {
            AwardUIButton button = topWindow.SelectionButton.GetComponent<AwardUIButton>();
            if (button == null)
            {
                button = topWindow.SelectionButton.AddComponent<AwardUIButton>();
            }
            // The selection button uses ID 0, and its handler also stores 0 as the list index.
            button.Initialize(null, null, OnPressSelectionButton, 0, false);
            AllUIButtons.Add(button);    // 後片付け用
        }

        return true;
    }

    /// <summary>イベント名など</summary>
    private bool InitEventName()
    {
        // 正規のウィンドウでない場合
        if (!(Window is EvolFestivalTopMenuWindow))
        {
            return false;
        }
        EvolFestivalTopMenuWindow window = Window as EvolFestivalTopMenuWindow;
        if (window.EventNameBaseObj == null)
        {
            return false;
        }

        AwardDataContainer data = EL_Singleton<GameManager>.I.GetAwardDataContainer();
        // index counts only group contests that have titles, and each one goes under the group
        // button of the same order. Past the last button, Clamp stacks them on it: with 4 such
        // contests and 3 buttons, the fourth also lands on button 2.
        int index = 0;
        for (int i = 0; i < data.AwardList.Count; ++i)
        {
            ContestBaseInfo info = data.AwardList[i];

            // 選抜投票は無視
            if (info.isSelection)
            {
                continue;
            }

            if (info.titleList == null || info.titleList.Count <= 0)
            {
                continue;
            }
            for (int t = 0; t < info.titleList.Count; ++t)
            {
                GameObject title = Instantiate(window.EventNameBaseObj) as GameObject;
                title.transform.parent = window.GroupButtons[Mathf.Clamp(index,0,window.GroupButtons.Count - 1)].transform;
                Utils.InitTransform(title.transform);
                // Titles stack downward: t = 0 sits at y = -38, t = 1 at -38 - 26 = -64.
                title.transform.localPosition = new Vector3(0, POSITION_TITLE_Y + POSIRION_MARGIN_TITLE_Y * t, 0);
                SysFontText fontText = title.GetComponentInChildren<SysFontText>();
                if (fontText != null)
                {
                    string str = info.titleList[t];
                    // 横幅オーバーしたら省略表示
                    int width, height;
                    // Measures the full title first; only titles wider than 170 are shortened.
                    fontText.GetPreBoundsSize(str, out width, out height);
                    if (MAX_WIDTH_TITLE < width)
                    {
                        StringBuilder sb = new StringBuilder();
                        int strIndex = 0;
                        string loopStr = string.Empty;
                        // Grows a prefix one character at a time and keeps in loopStr the longest
                        // prefix that still fits in 170. For example, if the ninth character
                        // pushes it past 170, the first eight characters plus "..." are shown.
                        while (true)
                        {
                            sb.Append(str.Substring(strIndex, 1));
                            fontText.GetPreBoundsSize(sb.ToString(), out width, out height);
                            if (MAX_WIDTH_TITLE < width)
                            {
                                break;
                            }
                            strIndex++;
                            loopStr = sb.ToString();
                        }
                        fontText.Text = string.Format("{0}...", loopStr); // 省略
                    }
                    else
                    {
                        fontText.Text = str;
                    }
                }
            }
            index++;
        }

        // 雛形は非表示に
        window.EventNameBaseObj.SetActive(false);
    
        return true;
    }

    #endregion // widow init
    #region OtherEvent
    // 開催中グループボタンが押されたら
    public void OnPressGroupButton(int _id)
    {
        // 入力失敗
        if (m_isDuringTransition)
        {
            return;
        }

        SetAllButtonDisable();
        EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();

        // The button ID becomes the list index only after the close animation, just before the
        // list state is pushed.
        OnClose(() =>
        {
            EL_Singleton<AwardManager>.I.EvolFestivalCurrentListIndex = _id;
            EL_Singleton<AwardManager>.I.PushNextAreaState(typeof(EvolFestivalState_List));
        });
    }

    /// <summary>ウィンドウ内ボタンの無効化</summary>
    public override void SetAllButtonDisable()
    {
        // Also sets the transition flag, so disabling buttons blocks every press handler.
        SwitchAllButtonEnable(false);

        m_isDuringTransition = true;
    }
    /// <summary>ウィンドウ内ボタンの有効化</summary>
    public override void SetAllButtonEnable()
    {
        SwitchAllButtonEnable(true);

        // Clears the flag, which lets the press handlers run again.
        m_isDuringTransition = false;
    }

    // 選抜投票ボタンが押されたら
    public void OnPressSelectionButton(int _id)
    {
        // 入力失敗
        if (m_isDuringTransition)
        {
            return;
        }

        SetAllButtonDisable();
        EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();

        OnClose(() =>
        {
            // 0 marks the selection list, apart from the group IDs that start at 1.
            EL_Singleton<AwardManager>.I.EvolFestivalCurrentListIndex = 0;
            EL_Singleton<AwardManager>.I.PushNextAreaState(typeof(EvolFestivalState_List));
        });
    }

    // 戻るボタンが押されたら
    public override void OnPressedBackButton(int _id)
    {
        if (_id != 100)
        {
            return;
        }

        // 入力失敗
        if (m_isDuringTransition)
        {
            return;
        }

        // No close animation here: the controller unregisters and AwardManager closes the whole
        // award UI at once.
        SetAllButtonDisable();

        // 後片付け
        EL_Singleton<AwardUIManager>.I.UnRegisterController<EvolFestivalTopMenuWindowController>();
        EL_Singleton<AwardManager>.I.OnClose();
    }

    // イベント結果ボタンが押されたら
    public void OnPressMiddleButton(int _id)
    {
        if (_id != 1101)
        {
            return;
        }

        // 入力失敗
        if (m_isDuringTransition)
        {
            return;
        }

        SetAllButtonDisable();

        AwardDataContainer data = EL_Singleton<GameManager>.I.GetAwardDataContainer();
        // The page address is HOST, a slash and the relative URL. The web view's callback
        // re-enables the buttons whatever event it reports.
        Utils.ShowWebView(AbstractNetworkAction.HOST + "/" + data.ResultPageUrl, string.Empty, (string ev, bool isMove) => {
            SetAllButtonEnable();
        });

    }

    // ルールボタンが押されたら
    public void OnPressRuleButton(int _id)
    {
        if (_id != 1102)
        {
            return;
        }

        // 入力失敗
        if (m_isDuringTransition)
        {
            return;
        }

        SetAllButtonDisable();

        AwardDataContainer data = EL_Singleton<GameManager>.I.GetAwardDataContainer();
        // Same flow as the result button, using the rule page URL.
        Utils.ShowWebView(AbstractNetworkAction.HOST + "/" + data.RulePageUrl, string.Empty, (string ev, bool isMove) => {
            SetAllButtonEnable();
        });
    }
#endregion OtherEvent
}
