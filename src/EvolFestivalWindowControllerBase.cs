/*
 * Shared base for the contest window controllers. It holds the instantiated window, adds and
 * registers the back button, shows the token count, and runs the iTween scale animations. OnOpen
 * disables buttons, flattens the object's y-scale to 0 and tweens it to 1, then OnOpenComplete
 * runs the caller's action and enables all buttons. OnClose tweens the y-scale back to 0 and runs
 * the action at the end. The default back handler unregisters the detail controller, pops the
 * state and destroys the object.
 */
using System;

using UnityEngine;

public class EvolFestivalWindowControllerBase : AbstractAwardWindowController
{
    protected const float TIME_WINDOW_OPEN    = 0.3f;               // ウィンドウのオープン時間＆クローズ時間

    protected EvolFestivalWindowBase     m_window;                // ウィンドウ
    protected AwardUIButton              m_statusButton;          // ステータスボタン

    protected Type             m_windowType;            // Window種別

    // Windowはコンテストごとにインスタンスを使い分ける可能性あるためプロパティで
    protected EvolFestivalWindowBase Window
    {
        get
        {
            return m_window;
        }
    }

    public AwardUIButton StatusButton
    {
        get
        {
            return m_statusButton;
        }
    }

    #region 各型共通処理
    protected void RegisterBasicButtons()
    {
        if(Window.BackButtonObj != null) {
            // The back button component is added only once and reused on later calls, but it is
            // added to AllUIButtons on every call.
            if(m_backButton == null)
            // もし戻るボタン変数が更新されてなければインスタンス生成
            {
                // GameObjectに戻るボタンを割り当て
                m_backButton = Window.BackButtonObj.AddComponent<AwardUIButton>();
                // BackButton変数の初期化
                BackButton.InitializeAsBackButton(OnPressedBackButton, 100);
            }
            // ボタンリストへ格納
            AllUIButtons.Add(BackButton);
        }
    }

    /// <summary>トークン更新</summary>
    protected void UpdateTicketCount()
    {
        if (Window == null || Window.TicketCounter == null)
        {
            return;
        }
        int count = EL_Singleton<AwardResourceDataManager>.I.GetTicketCount();
        // D5 pads to five digits: 42 shows as "00042", and counts above 99999 print in full.
        Window.TicketCounter.text = string.Format("{0:D5}", count);
        Window.TicketCounter.Commit();
    }
    #endregion // 各型共通処理

    #region Event Handler内共通処理

    /// <summary>
    /// 各型ごとのウィンドウオープン
    /// </summary>
    public override void OnOpen(Action _callback)
    {
        SetAllButtonDisable();
        if (_callback == null)
        {
            _callback = () => { };
        }
        // The y-scale starts at 0 so the window grows vertically from flat to full height.
        gameObject.transform.localScale = new Vector3(1, 0, 1);
        // iTween calls OnOpenComplete on this GameObject with the callback as its parameter after
        // 0.3 seconds.
        iTween.ScaleTo(gameObject, iTween.Hash("y", 1f, "time", TIME_WINDOW_OPEN, "oncomplete",
                                               "OnOpenComplete", "oncompletetarget", gameObject,
                                               "oncompleteparams", _callback, "absoluteapply", true, "absolutecomplete", true));
    }

    /// <summary>
    /// 各型ごとのウィンドウオープン完了（アニメーションからの実行）
    /// </summary>
    protected override void OnOpenComplete(Action _callback)
    {
        if (_callback != null)
        {
            _callback();
        }
        // The caller's callback runs first, then every window button is enabled.
        SetAllButtonEnable();
    }

    /// <summary>
    /// 各型ごとのウィンドウ破棄（ボタンから直接実行）
    /// </summary>
    protected override void OnClose(Action _callback)
    {
        if (_callback == null)
        {
            _callback = () => { };
        }
        // Unlike OnOpen, this does not disable buttons; callers do that before closing.
        iTween.ScaleTo(gameObject, iTween.Hash("y", 0, "time", TIME_WINDOW_OPEN, "oncomplete",
                                               "OnCloseComplete", "oncompletetarget", gameObject,
                                               "oncompleteparams", _callback, "absoluteapply", true, "absolutecomplete", true));
    }

    /// <summary>
    /// 各型ごとのウィンドウ破棄（アニメーションからの実行）
    /// </summary>
    /// <param name="_onCloseCompleteAct"></param>
    protected override void OnCloseComplete(Action _onCloseCompleteAct)
    {
        // コールバック実行
        if (_onCloseCompleteAct != null)
        {
            _onCloseCompleteAct();
        }
    }
    #endregion // Event Handler内共通処理
    #region ボタンクリック共通処理

    /// <summary>戻るボタンが押された時、共通処理</summary>
    public override void OnPressedBackButton(int _id)
    {
        // Only ID 100, the back button's ID, is handled.
        if (_id != 100)
        {
            return;
        }

        SetAllButtonDisable();
        UpdateSaveData();

        OnClose(() =>
        {
            // This default unregisters the detail controller type; the list and top controllers
            // override it with their own cleanup.
            EL_Singleton<AwardUIManager>.I.UnRegisterController<EvolFestivalDetailWindowController>();
            EL_Singleton<AwardManager>.I.PopState();
            UnityEngine.Object.Destroy(gameObject); // ウィンドウごと削除
        });
    }

    public override void OnPressedCurrentInfoButton(int _id)
    {
    }

    public override void OnPressedButton(int _id)
    {
    }

    public override void SetAllCameraEnable()
    {
    }

    public override void SetAllCameraDisable()
    {
    }

    protected override void UpdateSaveData()
    {
    }

    #endregion  // ボタンクリック共通処理
}
