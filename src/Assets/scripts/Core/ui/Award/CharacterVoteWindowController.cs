/*
 * Drives the general character vote screen for one ranking. Initialize takes the ranking id and
 * window asset, builds the window once from the downloaded prefab, adds card icons, and restores
 * page, filters and search string from the page log before showing the list. A single press on a
 * valid character button records the vote target and moves to the vote dialog state after the
 * close transition. The exit button saves page, filters and search string, then unregisters this
 * controller, pops the state and destroys it.
 */
using System;
using UnityEngine;

public class CharacterVoteWindowController : AwardVoteCharaWindowControllerBase
{
    private CharacterVoteWindow m_window = null;
    private readonly string CARD_ICON_PREFAB = "Prefabs/Card/Common/CardIcon";


    protected CharacterVoteWindow Window { get { return m_window; } }

    /// <summary>
    /// The id and asset are stored first, so on reuse they are updated even though the window is
    /// not rebuilt. A null assetData fails only when the window still has to be created.
    /// </summary>
    public bool Initialize(int rankingId, AssetFileData assetData)
    {
        m_myRankingId = rankingId;
        m_myAssetFileData = assetData;

        AwardResourceDataManager assetManager = EL_Singleton<AwardResourceDataManager>.GetInstance();
        if(assetManager == null) { return false; }

        if(m_window == null)
        {
            if(assetData == null) { return false; }

            // ダウンロードしたアセットから生成する
            UnityEngine.Object window_prefab = assetManager.GetDownloadAsset(MyAssetFileData.FileName);
            GameObject obj = (GameObject)Instantiate(window_prefab);
            if(obj == null) { return false; }

            Transform trans = obj.transform;
            trans.parent = this.transform;
            Utils.InitTransform(trans);

            m_window = obj.AddComponent<CharacterVoteWindow>();
            if (Window == null) { return false; }

            // Window.Parse runs before the window is registered with the base controller through
            // Initialize(Window).
            if (!Window.Parse())
            {
            }
            Initialize(Window);

        }

        // Windowの表示、更新
        UpdateTicketCount();
        Window.RootObject.SetActive(false);
        InitializeCharaData();

        return true;
    }

    private void InitializeCharaData()
    {
        InitializeCharaIcon();

        // ページログによる復元
        AwardViewLogData.CharaPageData pageData = EL_Singleton<AwardResourceDataManager>.I.PageViewLogData.GetCharaPageLogData(MyRankingId);
        // Restores whenever a log entry exists, even with a page of 0, and includes the saved
        // search string.
        if (pageData != null)
        {
            // CharaButtonObject のスケールを 0 にしたので、元の1に戻しておく
            Vector3 scale_val = new Vector3(1f, 0, 1f);
            for (int i = 0; i < WindowBase.CharaButtonObject.Count; ++i)
            {
                CharacterVoteWindowBase.CharaButton btn_obj = WindowBase.CharaButtonObject[i];
                if(btn_obj == null) { continue; }

                btn_obj.RootObject.transform.localScale = scale_val;
            }

            // 検索条件に適合する Charaidリストを作る
            ForceUpdateFilterInfo(pageData.AttrFilterBit, pageData.EventFilterID, pageData.SearchString);

            // 検索
            UpdateSearchForm();

            // The logged page is applied before the filtered list is rebuilt below and is then
            // used by ShowCurrentList.
            m_currentPage = pageData.PageNum;
        }

        // 検索条件に適合するキャラリストを作る
        UpdateCurrentFilteredCharaList();

        // 表示中のElementの初期化
        ShowCurrentList(m_currentPage, () =>
        {
            // The root is shown and the open transition started only if the window root still
            // exists; otherwise SetAllButtonEnable is not reached here.
            if (Window.RootObject != null)
            {
                Window.RootObject.SetActive(true);
                OnOpen(() =>
                {
                    SetAllButtonEnable();
                });
            }
        });
    }

    /// <summary>
    /// Only buttons at indices at or beyond CharaIconList's count get a new icon, so reinitializing
    /// does not duplicate icons.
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
    /// There is no selection step here: any valid id goes straight to recording the vote target and
    /// closing toward the vote dialog.
    /// </summary>
    public override void OnPressedCharaButton(int _id)
    {
        base.OnPressedCharaButton(_id);
        // Invalid ids re-enable the buttons and stay on this screen.
        if (_id < 0 || CurrentViewCharaList.Count <= _id)
        {
            Debug.LogAssertion("押したボタンの情報を取得出来ませんでした");
            SetAllButtonEnable();
            return;
        }

        EL_Singleton<AwardResourceDataManager>.I.SetVoteTarget(MyRankingId, CurrentViewCharaList[_id].VoteCharaId);
        EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();

        // 決めるウィンドウへ遷移
        OnClose(() =>
        {
            EL_Singleton<AwardManager>.I.PushNextAreaState(typeof(AwardAreaState_VoteDialog));
        });
    }

    /// <summary>
    /// Only id 100 closes the screen. Buttons are disabled and save data is written before the
    /// close transition starts.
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
            EL_Singleton<AwardUIManager>.I.UnRegisterController<CharacterVoteWindowController>();
            EL_Singleton<AwardManager>.I.PopState();
            // Controllerの削除
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// The save is keyed by ranking id and keeps the search string, which InitializeCharaData
    /// restores through ForceUpdateFilterInfo.
    /// </summary>
    protected override void UpdateSaveData()
    {
        // ページと検索条件の保持
        EL_Singleton<AwardResourceDataManager>.I.UpdateCharaSaveData(MyRankingId, m_currentPage, FilterAttrBit, FilterEventId, FilterString);
    }
}
