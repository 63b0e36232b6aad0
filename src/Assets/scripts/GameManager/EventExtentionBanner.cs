/*
 * Event extension top banner. On the asset-bundle path it reads the extension data from
 * GameManager and finds the rule and sub buttons among its children. The rule button opens the
 * rule page in a notification view. The sub button first records where the player should return
 * to, based on the guild event quest state, and then changes scene according to the data's
 * subType. SetEnableButtons toggles whichever buttons were found. If there is no data, the banner
 * is not opened and both handlers return without acting.
 */
using UnityEngine;

/// <summary>
/// イベント拡張バナークラス.
/// </summary>
public class EventExtentionBanner : EventTopBannerBase
{
    /// <summary>
    /// ルールボタン
    /// </summary>
    private EX2D_Button m_eventExtentionBanner;

    /// <summary>
    /// サブボタン
    /// </summary>
    private EX2D_Button m_subButton;

    /// <summary>
    /// EventExtentionTopData
    /// </summary>
    private EventExtentionTopData m_eventExtentionTopData;

    /// <summary>
    /// アセットバンドルのトップバナー初期化
    /// </summary>
    protected override void ShowWithAssetBundle()
    {
        m_eventExtentionTopData = EL_Singleton<GameManager>.GetInstance().GetEventExtentionTopData();
        // With no extension data, the banner stays unopened.
        if (m_eventExtentionTopData == null)
        {
            return;
        }
        // Buttons are found by child name. A missing child leaves its field null, and
        // SetEnableButtons skips null fields.
        GameObject Obj1 = gameObject.FindChildWithAll("RuleButton", false);
        if (Obj1 != null)
        {
            m_eventExtentionBanner = Obj1.GetComponent<EX2D_Button>();
        }
        GameObject Obj2 = gameObject.FindChildWithAll("SubButton", false);
        if (Obj2 != null)
        {
            m_subButton = Obj2.GetComponent<EX2D_Button>();
        }
        this.Open();
    }

    /// <summary>
    /// イベントショートバナーボタン押下コールバック
    /// </summary>
    ///  <param name="button">バナーボタン</param>
    private void OnEventBannerButton(EX2D_Button button)
    {
        if (NetworkRequestManager.GetInstance() != null && NetworkRequestManager.GetInstance().isConnecting())
        {
            return;
        }

        // The data can be null when ShowWithAssetBundle found none, so the rule page is not
        // opened.
        if (m_eventExtentionTopData == null)
        {
            return;
        }

        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_eventExtentionTopData.ruleUrl, m_eventExtentionTopData.ruleTitle, true);
    }

    /// <summary>
    /// サブボタン押下コールバック
    /// </summary>
    /// <param name="button">サブボタン</param>
    private void OnSubButton(EX2D_Button button)
    {
        if (NetworkRequestManager.GetInstance() != null && NetworkRequestManager.GetInstance().isConnecting())
        {
            // 通信中の場合は押下を無視
            return;
        }

        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        AreaManager areaManager = EL_Singleton<AreaManager>.GetInstance();

        // コラボのステート
        GuildEventQuest.STATE state = areaManager.GuildEventQuestState;
        // The quest state decides the return point. During PREPARATION, the game returns to deck
        // selection with the main deck chosen. In any other state, the current dungeon index is
        // saved and the talk-quest page is flagged to reopen.
        switch (state)
        {
            case GuildEventQuest.STATE.PREPARATION:
                // コラボ前は、戻る場所指定をショートカットでデッキ編成に変更.
                // イベントタブでデッキ編成選択画面に遷移、存在するなら自動でデッキ設定選択画面へショートカット、
                // 存在しないならデッキ編集へのショートカットは行わないようにする
                gameManager.setIsFromeDeckScene(true);
                gameManager.setIsEvent(true);
                gameManager.setNowSelectedDeckNo(gameManager.GetMainDeckNo());
                break;
            default:
                // ダンジョンページ開き直し指定
                gameManager.reOpenEventDungeonIndex = EL_Singleton<AreaManager>.GetInstance().Dungeon_index;
                PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
                status.isLastOpenTalkQuest = true;
                break;
        }

        // Only the COLLECTION subtype changes scene. Other subtypes keep the return flags set
        // above without any scene change.
        switch (m_eventExtentionTopData.subType)
        {
            case (int)EventExtentionTopData.SubType.COLLECTION:
                gameManager.ChangeScene(GameManager.SceneState.COLLECTION);
                break;

            default:
                // 何も行わない
                break;
        }
    }

    /// <summary>
    /// Releases the extension data fetched in ShowWithAssetBundle, if there was any.
    /// </summary>
    protected override void Release()
    {
        if (m_eventExtentionTopData != null)
        {
            m_eventExtentionTopData.Release();
        }
    }

    /// <summary>
    /// Sets both buttons to the same enabled state.
    /// </summary>
    public void SetEnableButtons(bool isEnabled)
    {
        if (m_eventExtentionBanner != null)
        {
            m_eventExtentionBanner.ButtonEnable = isEnabled;
        }
        if (m_subButton!= null)
        {
            m_subButton.ButtonEnable = isEnabled;
        }
    }
}
