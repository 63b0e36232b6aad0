/*
 * Drives the character-voice vote screen. Initialize builds the window once from a downloaded
 * prefab, adds card icons, restores the last page and filters from the page log, and then shows
 * the list. Buttons are enabled only after the open transition completes. A first press on a
 * character button selects it and, if it has a voice asset, downloads and plays that voice; a
 * second press on the same button records the vote target and moves to the vote dialog state.
 * m_currentSelectIndex links the two presses and is reset to -1 whenever the list or page changes,
 * and closing stops any voice and resets the BGM volume before the base close runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharaVoiceVoteWindowController : AwardVoteCharaWindowControllerBase
{
    /// <summary>
    /// Used only for the first voice played after Initialize, because later plays skip the ducking
    /// call.
    /// </summary>
    private const float BGM_DUCKING_FADE_TIME = 0.2f;       // ボイス再生時のBGMダッキング時のフェード秒数

    private CharaVoiceVoteWindow m_window = null;
    /// <summary>
    /// Reset in Initialize and set in the download callback, so BGM ducking happens at most once
    /// per opening of the window.
    /// </summary>
    private bool m_isPlayVoiceAtLeastOnce = false;          // このウィンドウを開いてから1度でもキャラボイスを再生した（再生できた）か？
    private readonly string CARD_ICON_PREFAB = "Prefabs/Card/Common/CardIcon";

    protected CharaVoiceVoteWindow Window { get { return m_window; } }
    private bool IsPlayVoiceAtLeastOnce { get { return m_isPlayVoiceAtLeastOnce; } }

    /// <summary>
    /// Returns false when the resource manager or the window object cannot be obtained. When
    /// m_window already exists, the prefab step is skipped and only the counts, hidden root and
    /// character data are refreshed.
    /// </summary>
    public bool Initialize()
    {
        AwardResourceDataManager assetManager = EL_Singleton<AwardResourceDataManager>.GetInstance();
        if (assetManager == null) { return false; }

        // Reset here so the first voice played after reopening ducks the BGM again.
        m_isPlayVoiceAtLeastOnce = false;

        // voice再生で大きくしたBGMのボリュームを元に戻す
        EL_Singleton<AwardManager>.I.ResetBGMVolume();

        m_myRankingId = assetManager.GetVoiceRankingId();

        if (m_window == null)
        {
            // ダウンロードしたアセットから生成する
            UnityEngine.Object window_prefab = assetManager.GetDownloadAsset(assetManager.GetVoiceUIAssetData().FileName);
            GameObject obj = (GameObject)Instantiate(window_prefab);
            if (obj == null) { return false; }

            Transform trans = obj.transform;
            // Parented under this controller, so Destroy(gameObject) on exit also removes the
            // window.
            trans.parent = this.transform;
            Utils.InitTransform(trans);

            m_window = obj.AddComponent<CharaVoiceVoteWindow>();
            if (Window == null) { return false; }

            if (!Window.Parse())
            {
            }
            // Registers the parsed window with the base controller before any icon or list setup
            // uses it.
            Initialize(Window);
        }

        // Windowの表示、更新
        UpdateTicketCount();
        // Kept hidden until ShowCurrentList finishes; its callback in InitializeCharaData shows
        // the root and starts the open transition.
        Window.RootObject.SetActive(false);
        InitializeCharaData();

        return true;
    }

    /// <summary>
    /// Restores from the log only when PageNum is above 0. In that case the filters are forced from
    /// the log with an empty search string, because this screen saves none, and the logged page
    /// replaces m_currentPage. Both branches rebuild the filtered list before ShowCurrentList.
    /// </summary>
    private void InitializeCharaData()
    {
        InitializeCharaIcon();

        // ページログによる復元
        AwardViewLogData.CharaPageData pageData = EL_Singleton<AwardResourceDataManager>.I.PageViewLogData.GetCharaPageLogData(MyRankingId);
        if (0 < pageData.PageNum)
        {
            // CharaButtonObject のスケールを 0 にしたので、元の1に戻しておく
            Vector3 scale_val = new Vector3(1f, 0, 1f);
            for (int i=0; i<WindowBase.CharaButtonObject.Count; ++i)
            {
                CharacterVoteWindowBase.CharaButton btn_obj = WindowBase.CharaButtonObject[i];
                btn_obj.RootObject.transform.localScale = scale_val;
            }

            // 検索条件に適合する Charaidリストを作る
            ForceUpdateFilterInfo(pageData.AttrFilterBit, pageData.EventFilterID, string.Empty);

            // 検索条件に適合するキャラリストを作る
            UpdateCurrentFilteredCharaList();

            // Assigned after the list is rebuilt, so ShowCurrentList below opens the logged page;
            // for example, a PageNum of 3 reopens page 3.
            m_currentPage = pageData.PageNum;
        }
        else
        {
            // デフォルト動作
            // 検索条件に適合するキャラリストを作る
            UpdateCurrentFilteredCharaList();
        }

        // 表示中のElementの初期化
        ShowCurrentList(m_currentPage, () =>
        {
            Window.RootObject.SetActive(true);
            OnOpen(() =>
            {
                // Buttons become usable only after both the list display and the open transition
                // have completed.
                SetAllButtonEnable();
            });
        });
    }

    /// <summary>
    /// Creates one card icon per character button under the button's icon anchor. Icons already in
    /// CharaIconList are kept, so repeated Initialize calls do not duplicate them.
    /// </summary>
    private void InitializeCharaIcon()
    {
        if (Window == null || Window.CharaButtonObject == null)
        {
            Debug.LogAssertion("Window関連のセットアップに失敗しています.");
            return;
        }
        UnityEngine.Object prefab_res = UnityEngine.Resources.Load(CARD_ICON_PREFAB);
        for (int i = 0, NUM = Window.CharaButtonObject.Count; i < NUM; ++i)
        {
            // 取得済みならスルー
            if (i < CharaIconList.Count) { continue; }

            CharacterVoteWindowBase.CharaButton btn_obj = Window.CharaButtonObject[i];
            if (btn_obj == null) { continue; }

            // アイコン生成
            CardIconBase icon = ((GameObject)Instantiate(prefab_res)).GetComponent<CardIconBase>();
            icon.transform.parent = btn_obj.CharaIconAnchor.transform;
            icon.transform.localPosition = new Vector3(0f, 0f, -1f);
            CharaIconList.Add(icon);
        }
    }

    /// <summary>
    /// Two-step press. Pressing a button other than the selected one selects it, and pressing the
    /// selected one confirms the vote. For example, pressing 2 then 2 selects on the first press
    /// and votes on the second; pressing 2 then 4 only moves the selection.
    /// </summary>
    public override void OnPressedCharaButton(int _id)
    {
        base.OnPressedCharaButton(_id);
        // m_currentSelectIndex is -1 after list or page updates, so the first press after them
        // always takes the select branch.
        if (0 <= m_currentSelectIndex && m_currentSelectIndex == _id)
        {
            if (_id < 0 || CurrentViewCharaList.Count <= _id)
            {
                Debug.LogAssertion("押したボタンの情報を取得出来ませんでした");
                SetAllButtonEnable();
                return;
            }

            EL_Singleton<AwardResourceDataManager>.I.SetVoteTarget(MyRankingId, CurrentViewCharaList[_id].VoteCharaId);
            // Bottom menu buttons are disabled before the close transition, and the dialog state
            // is pushed only after that transition completes.
            EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();

            // 決めるウィンドウへ遷移
            OnClose(() =>
            {
                EL_Singleton<AwardManager>.I.PushNextAreaState(typeof(AwardAreaState_VoteDialog));
            });
        }
        else
        {
            List<CharacterVoteWindowBase.CharaButton> buttons = WindowBase.CharaButtonObject;
            // Out-of-range ids return here and leave m_currentSelectIndex unchanged.
            if (_id < 0 || buttons == null || _id >= buttons.Count) { return; }

            for (int i=0, NUM = buttons.Count; i < NUM; ++i)
            {
                if (i == _id)
                {
                    buttons[i].SetSelect();
                }
                else
                {
                    buttons[i].SetUnSelect();
                }
            }
            // SetAllButtonEnable is called only from the download callback, so a character without
            // a voice asset changes the selection without reaching it.
            if (_id < CurrentViewCharaList.Count && CurrentViewCharaList[_id].VoiceAsset != null)
            {
                DownloadRequestCharaVoice(_id, (int result) =>
                {
                    // result is 1 after a successful download and -1 from the guards in
                    // DownloadRequestCharaVoice; both reach SetAllButtonEnable, but only 1 plays
                    // the voice.
                    if (result > 0)
                    {
                        // ボイス再生 初回押下時のみ BGMダッキングを行ってから再生する（こうしないと頭切れしてイベントに相応しくないため）
                        if (!IsPlayVoiceAtLeastOnce)
                        {
                            EL_Singleton<SoundManager>.I.DuckingBGMForVoicePlay(BGM_DUCKING_FADE_TIME);
                            m_isPlayVoiceAtLeastOnce = true;
                        }

                        // The sound name is the voice asset's file name prefixed with "voice_",
                        // the same file just requested for the UI voice group.
                        EL_Singleton<SoundManager>.I.PlayVoice(
                            "voice_" + CurrentViewCharaList[_id].VoiceAsset.FileName,
                            SoundManager.VOICE_GROUP.UI,
                            SoundManager.VOICE_PRIORITY.PLAYER,
                            null);
                    }
                    SetAllButtonEnable();
                });
            }
            // Set at press time, not in the download callback.
            m_currentSelectIndex = _id;
        }
    }

    /// <summary>
    /// Only id 100 acts as the exit button. The page and filters are saved before the close
    /// transition starts.
    /// </summary>
    public override void OnPressedBackButton(int _id)
    {
        if (_id != 100) { return; }

        SetAllButtonDisable();

        UpdateSaveData();

        // 終了ボタンで終了
        OnClose(() =>
        {
            // UI用Controllerの削除申請
            EL_Singleton<AwardUIManager>.I.UnRegisterController<CharaVoiceVoteWindowController>();
            // Destroying the controller also destroys the window parented under it in Initialize.
            EL_Singleton<AwardManager>.I.PopState();
            // Controllerの削除
            Destroy(gameObject);
        });
    }

    // キャラィスのダウンロード要求
    public void DownloadRequestCharaVoice(int _id, Action<int> _callback)
    {
        // The callback gets -1 for an invalid index or a missing voice asset, and 1 after a
        // successful download. On a download error a network dialog is shown: choosing 1 retries
        // with the same arguments, and any other choice changes to the FATAL scene without calling
        // the callback.
        if (_id < 0 || CurrentViewCharaList == null || _id >= CurrentViewCharaList.Count)
        {
            if (_callback != null) { _callback(-1); }
            return;
        }
        if (CurrentViewCharaList[_id].VoiceAsset == null)
        {
            if (_callback != null) { _callback(-1); }
            return;
        }

        List<string> fileList = new List<string>();
        fileList.Add(CurrentViewCharaList[_id].VoiceAsset.FileName);
        EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(fileList, SoundManager.VOICE_GROUP.UI, delegate (int result)
        {
            if (result < 0)
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ErrorKind.Conncet, result, delegate (int ret)
                {
                    if (ret == 1)
                    {
                        DownloadRequestCharaVoice(_id, _callback);
                    }
                    else
                    {
                        // ゲーム強制終了
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                });
            }
            else
            {
                if (_callback != null) { _callback(1); }
            }
        });

    }
    // キャラの一覧を更新
    protected override void UpdateCharaList()
    {
        // 選択状態をすべて解除
        if (WindowBase != null && Window.CharaButtonObject != null)
        {
            // Clears every highlight and the selection, so a press after the list changes starts a
            // new selection instead of confirming a stale index.
            foreach(var btn in WindowBase.CharaButtonObject)
            {
                btn.SetUnSelect();
            }
        }
        m_currentSelectIndex = -1;

        // 基底クラスの処理を行う
        base.UpdateCharaList();
    }

    // キャラリストの表示をページ送り
    /// <param name="nextPage">ページ番号：+1→次ページ　-1→前ページ</param>
    protected override void UpdateCharaPage(int nextPage)
    {
        // 選択状態をすべて解除
        if (WindowBase != null && Window.CharaButtonObject != null)
        {
            // Same reset for page changes; otherwise index 2 on the new page would confirm a
            // different character than the one selected.
            foreach (var btn in WindowBase.CharaButtonObject)
            {
                btn.SetUnSelect();
            }
        }
        m_currentSelectIndex = -1;
        // 基底クラスの処理を行う
        base.UpdateCharaPage(nextPage);
    }
    /// <summary>
    /// ウィンドウ、コントローラ削除時に呼ばれる処理を登録する
    /// </summary>
    /// <param name="_onCloseCompleteAct">ウィンドウ、コントローラ削除時に呼ばれる処理</param>
    protected override void OnClose(Action _onCloseCompleteAct)
    {
        // ボイス再生中かもしれないので、ここでStopしておく
        EL_Singleton<SoundManager>.I.StopVoice(SoundManager.VOICE_PRIORITY.PLAYER);

        // voice再生で大きくしたBGMのボリュームを元に戻す
        EL_Singleton<AwardManager>.I.ResetBGMVolume();

        // 基底クラスの処理へ
        base.OnClose(_onCloseCompleteAct);
    }

    /// <summary>
    /// Saves only the page and filters. No search string is stored, which matches the empty string
    /// used when restoring.
    /// </summary>
    protected override void UpdateSaveData()
    {
        // ページと検索条件の保持
        EL_Singleton<AwardResourceDataManager>.I.UpdateVoiceSaveData(m_currentPage, FilterAttrBit, FilterEventId);
    }

}
