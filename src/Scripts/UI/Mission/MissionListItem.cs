/*
 * Lays out one row of the mission list from a reward data object: date, progress text and bar,
 * status icon, get and detail buttons, and the reward name text. SetData reads one of two data
 * shapes, chosen by whether the mission manager reports the travel journal as enabled. It copies
 * that shape's fields into locals, then drives each UI part from those locals. Awake captures the
 * original bar width, main font size and progress text X scale, and later sizing is computed
 * against these. The private press handlers forward the stored MissionRewardData to callbacks
 * registered through the public setters.
 */
using UnityEngine;

public class MissionListItem : AbstractRewardListItem
{
    //日付表示Root
    [SerializeField] private GameObject m_dateTextRoot = null;
    //日付テキスト
    [SerializeField] private SysFontText m_dateText = null;
    //Progress表示Root
    [SerializeField] private GameObject m_progressRoot = null;
    //progress表示ラベル
    [SerializeField] private exSpriteFont m_progressLabel = null;
    //progress表示テキスト
    [SerializeField] private exSpriteFont m_progressText = null;
    //progress表示バー
    [SerializeField] private exSpriteBorder m_progressBorder = null;
    //ステータスアイコン
    [SerializeField] private MissionStateIcon m_stateIcon = null;
    //取得ボタン
    [SerializeField] protected GameObject m_getButton = null;
    //詳細ボタン
    [SerializeField] protected EX2D_Button m_detailButton = null;
    //詳細アイコン
    [SerializeField] protected GameObject m_detailIcon = null;
    //カードのプレゼントの時の名前テキスト
    [SerializeField] protected SysFontText m_rewardNameText = null;
    //カードのプレゼントの時の名前テキストの位置（日付が無いとき、下より）
    [SerializeField] private GameObject m_locRewardNameBottom = null;
    //カードのプレゼントの時の名前テキストの位置（日付が無いとき、真ん中）
    [SerializeField] private GameObject m_locRewardNameCenter = null;

    //報酬データ（旧.報酬メッセージ一覧用）
    private MissionWindow.MissionRewardData m_rewardData = null;
    //取得ボタンが押された時のアクション
    private System.Action<MissionWindow.MissionRewardData> m_onPressedGetButtonAct = null;
    //詳細ボタンが押された時のアクション
    private System.Action<MissionWindow.MissionRewardData> m_onPressedDetailButtonAct = null;

    //報酬データ
    protected TravelJournalMissionBase.JournalMissionData m_missionRewardData = null;
    
    /// <summary>
    /// Fallback originals, kept when Awake finds the matching component unassigned.
    /// </summary>
    private float m_barWidthOrg = 256f;
    private int m_orgMainFontSize = 16;
    private float m_orgProgFontScaleX = 0.3f;

    /// <summary>
    /// Progress text longer than 22 characters is squeezed horizontally, and the squeeze stops
    /// growing past 26 characters.
    /// </summary>
    public readonly int NEED_ADJUST_PROGRESS_TEXT_SIZE = 22;
    public readonly int MAX_PROGRESS_TEXT_SIZE = 26;

    /// <summary>
    /// Recording the originals once means each SetData call rescales from the same base, so reusing
    /// a row never compounds the shrinking.
    /// </summary>
    void Awake()
    {
        if(m_progressBorder != null)
        {
            m_barWidthOrg = m_progressBorder.width;
        }
        if(m_rewardMainText != null)
        {
            m_orgMainFontSize = m_rewardMainText.FontSize;
        }
        if(m_progressText != null)
        {
            m_orgProgFontScaleX = m_progressText.scale.x;
        }
    }

    /// <summary>
    /// Calls the base SetData first, then fills this row's own widgets, each one guarded against
    /// being unassigned.
    /// </summary>
    public override void SetData(AbstractRewardWindow.RewardData data, Texture2D cardIcon)
    {
        base.SetData(data, cardIcon);
        string dateText = string.Empty;
        string detailText = string.Empty;
        string texName = string.Empty;
        long value0 = 0;
        long value1 = 0;
        int rewardCount = 0;
        string rewardValUnit = string.Empty;
        bool isAchieve = false;
        bool isGetReward = false;
        bool isNew = false;
        string shoutName = string.Empty;
        Consts.PRESENT_TYPE presentType = Consts.PRESENT_TYPE.NONE;
        MissionManager missionMgr = EL_Singleton<MissionManager>.GetInstance();
        Consts.MISSION_TYPE missionType = missionMgr.GetMissionType();
        // The travel journal flag decides which concrete data type the incoming data is cast to.
        bool isTravelJournal = EL_Singleton<MissionManager>.GetInstance().GetIsEnableTravelJournal();

        //data→UIに直接反映するパラメータに分解
        if (isTravelJournal)
        {
            // An explicit cast, so data of any other type throws InvalidCastException here.
            m_missionRewardData = (TravelJournalMissionBase.JournalMissionData)data;
            dateText = m_missionRewardData.dateText;
            detailText = m_missionRewardData.detailText;
            value0 = m_missionRewardData.progressCurrent;
            value1 = m_missionRewardData.progressMax;
            rewardCount = m_missionRewardData.rewardCount;
            rewardValUnit = m_missionRewardData.rewardValUnit;
            isAchieve = m_missionRewardData.m_isAchieve;
            isGetReward = m_missionRewardData.isGotReward;
            isNew = m_missionRewardData.isNew;
            presentType = m_missionRewardData.m_type;
            if (m_missionRewardData.m_cardData != null)
            {
                texName = m_missionRewardData.m_cardData.name;
                if (m_CharaIcon != null)
                {
                    // For weekly missions, the card icon's children move to the Dialog layer and
                    // its scale is reset to one; otherwise they go to the CustomUI layer.
                    if (missionType == Consts.MISSION_TYPE.WEEKLY)
                    {
                        Utils.SetLayerChildren(m_CharaIcon.gameObject, "Dialog");
                        m_CharaIcon.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        Utils.SetLayerChildren(m_CharaIcon.gameObject, "CustomUI");
                    }
                }
            }
            shoutName = m_missionRewardData.shoutName;
        }
        else
        {
            // In this branch rewardValUnit and shoutName keep their empty defaults, so the unit
            // override and the stamp name come out empty.
            m_rewardData = (MissionWindow.MissionRewardData)data;
            dateText = m_rewardData.m_dateText;
            detailText = m_rewardData.m_detailText;
            value0 = m_rewardData.m_progressCurrent;
            value1 = m_rewardData.m_progressMax;
            rewardCount = m_rewardData.m_rewardCount;
            isAchieve = m_rewardData.m_isAchieve;
            isGetReward = m_rewardData.m_isGetReward;
            isNew = m_rewardData.m_isNew;
            presentType = m_rewardData.m_type;
            if (m_rewardData.m_cardData != null)
            {
                texName = m_rewardData.m_cardData.name;
            }
        }
        bool isEnableDateText = !string.IsNullOrEmpty(dateText);

        // Weekly missions skip the length-based font shrink, so the main text keeps whatever size
        // it already has.
        if (missionType != Consts.MISSION_TYPE.WEEKLY)
        {
            AdjustMainTextSize();
        }

        //表示用UIオブジェクトに反映
        if (m_dateTextRoot != null && m_dateText != null)
        {
            m_dateTextRoot.SetActive(isEnableDateText);
            m_dateText.Text = dateText;
        }

        if (m_progressRoot != null)
        {
            // Hidden first and shown again only for missions not yet achieved, so an achieved
            // mission never shows a stale gauge from an earlier use of the row.
            m_progressRoot.SetActive(false);
            if (!isAchieve)
            {
                //達成済みでなければ表示
                m_progressRoot.SetActive(true);
                //gauge計算
                long val0 = System.Math.Min(value0, value1);
                //val0/val1 を表示
                //label
                if (m_progressLabel != null)
                {
                    string label = GameString.GetString("MISSION_ACHIEVEMENT_LABEL");
                    m_progressLabel.text = (!string.IsNullOrEmpty(label)) ? label : string.Empty;
                }

                //text
                if (m_progressText != null)
                {
                    // val0 clamps the current value to the max, so a current of 12 with a max of
                    // 10 shows "10/10" and a full bar.
                    if (value1 > 0)
                    {
                        m_progressText.text = string.Format("{0}/{1}", val0.ToString(), value1.ToString());
                        if (m_progressText.text.Length > NEED_ADJUST_PROGRESS_TEXT_SIZE)
                        {
                            // Example: a 25-character text gives adjust 3 and a scale of
                            // 0.3*(1-3/22) ≈ 0.259, using the default base. At 30 characters the
                            // length is capped to 26, giving adjust 4 and about 0.245.
                            int adjust = Mathf.Min(m_progressText.text.Length, MAX_PROGRESS_TEXT_SIZE) - NEED_ADJUST_PROGRESS_TEXT_SIZE;
                            var scale = m_progressText.scale;
                            scale.x = m_orgProgFontScaleX * (1 - (float)adjust / NEED_ADJUST_PROGRESS_TEXT_SIZE);
                            m_progressText.scale = scale;
                        }
                        else if(m_progressText.scale.x < m_orgProgFontScaleX)
                        {
                            // Restores the original scale when a shorter text follows a squeezed
                            // one on the same row.
                            var scale = m_progressText.scale;
                            scale.x = m_orgProgFontScaleX;
                            m_progressText.scale = scale;
                        }
                    }
                    else
                    {
                        // A max of zero or less has no meaningful ratio, so the text is cleared
                        // and the bar below is hidden.
                        m_progressText.text = string.Empty;
                    }
                    m_progressText.Commit();
                }
                //bar
                if (m_progressBorder != null)
                {
                    if(value1 > 0)
                    {
                        // Example: 3 of 10 gives 0.3, and with a 256 base the width is 76.8. Zero
                        // progress hides the bar instead of drawing a zero-width border.
                        float val = (float)val0 / (float)value1;
                        m_progressBorder.gameObject.SetActive(val > 0.0f);
                        m_progressBorder.width = m_barWidthOrg * val;
                        m_progressBorder.Commit();
                    }
                    else
                    {
                        m_progressBorder.gameObject.SetActive(false);
                    }
                }
            }
        }

        //ステータスアイコン生成
        if(m_stateIcon != null)
        {
            //表示
            m_stateIcon.gameObject.SetActive(true);

            // Complete takes priority over New: a row that is achieved or already collected shows
            // Complete even if it is unread. A row with neither state nor the unread flag hides
            // the icon.
            if(isAchieve || isGetReward)
            {
                //達成したら完了マーク
                //報酬受け取り済み→もう表示しないので、達成マークにしておく
                m_stateIcon.SetMode(MissionStateIcon.Mode.Complete);

            }
            else if(isNew)
            {
                //未達成中かつ未読なら新規マーク
                m_stateIcon.SetMode(MissionStateIcon.Mode.New);
            }
            else
            {
                //それ以外は非表示
                m_stateIcon.gameObject.SetActive(false);
            }
        }
        
        //生成前にボタンイベントを登録
        bool isEnableGetButton = false;
        if (m_getButton != null)
        {
            // The get button shows only when the mission is achieved and its reward has not yet
            // been collected.
            isEnableGetButton = isGetReward ? false : isAchieve;

            //取得ボタンの表示を変更
            m_getButton.SetActive(isEnableGetButton);
        }

        //詳細ボタンと詳細アイコンの表示を切り替え
        bool isEnableDetail = !string.IsNullOrEmpty(detailText);
        if(m_detailIcon != null)
        {
            m_detailIcon.SetActive(isEnableDetail);
        }
        if(m_detailButton != null)
        {
            // With no detail text, the detail button is disabled and its icon is hidden.
            m_detailButton.ButtonEnable = isEnableDetail;
        }

        //プレゼントコメント（日付がない場合、左詰が多いので必要に応じて位置調整）
        if (m_rewardNameText != null)
        {
            //プレゼント名のテキスト反映
            m_rewardNameText.Text = GetRewardNameText(presentType, rewardCount, texName, shoutName);

            //プレゼントにx表記以外の単位の文字があれば、数字を含めて表示する。
            if(!string.IsNullOrEmpty(rewardValUnit))
            {
                // A unit replaces the whole name text with the count followed by the unit, for
                // example 5 and "pt" giving "5pt".
                m_rewardNameText.Text = string.Format("{0}{1}", rewardCount, rewardValUnit);
            }

            //日付が無ければ、元の下詰（左詰）から、位置調整
            if (isEnableDateText)
            {
                // When a date is shown, the name always sits at the bottom anchor.
                if(m_locRewardNameBottom != null)
                {
                    m_rewardNameText.gameObject.transform.localPosition = m_locRewardNameBottom.transform.localPosition;
                }
            }
            else
            {
                if (m_locRewardNameCenter != null)
                {
                    // With no date, the name is centred only when the get button is visible;
                    // otherwise it falls back to the bottom anchor. If the centre anchor is
                    // unassigned, the position is left unchanged.
                    if (isEnableGetButton)
                    {
                        m_rewardNameText.gameObject.transform.localPosition = m_locRewardNameCenter.transform.localPosition;
                    }
                    else if(m_locRewardNameBottom != null)
                    {
                        m_rewardNameText.gameObject.transform.localPosition = m_locRewardNameBottom.transform.localPosition;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Most reward types format a localized string with rewardCount as its first argument. CARD
    /// returns the card name and STAMP returns the shout name. Any other type gives an empty
    /// string.
    /// </summary>
    protected string GetRewardNameText(Consts.PRESENT_TYPE rewardType, int rewardCount, string rewardCardName, string rewardShoutName = "")
    {
        switch (rewardType)
        {
            case Consts.PRESENT_TYPE.MONEY:
                return string.Format(GameString.GetString("SYS_MONEY_UNION"), rewardCount);
            case Consts.PRESENT_TYPE.FP:
                return string.Format(GameString.GetString("SYS_FP_UNION"), rewardCount);
            case Consts.PRESENT_TYPE.CRYSTAL:
                return string.Format(GameString.GetString("SYS_CRYSTAL_UNION"), rewardCount);
            case Consts.PRESENT_TYPE.EXP:
                return string.Format(GameString.GetString("SYS_EXP_UNION"), rewardCount);
            case Consts.PRESENT_TYPE.CARD:
                return rewardCardName;
            case Consts.PRESENT_TYPE.COSTUP:
                return string.Format(GameString.GetString("SYS_COSTUP_UNION"), rewardCount);
            case Consts.PRESENT_TYPE.CARDLIMITUP:
                return string.Format(GameString.GetString("SYS_CARDLIMITUP_UNION"), rewardCount);
            case Consts.PRESENT_TYPE.EVENT_POINT:
                return string.Format(GameString.GetString("SYS_RANK_POINT_UNION"), rewardCount);
            case Consts.PRESENT_TYPE.STAMP:
                return rewardShoutName;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Runs only the base SetData, skipping this class's layout, for derived rows that lay
    /// themselves out differently.
    /// </summary>
    protected void SetDataBase(AbstractRewardWindow.RewardData data, Texture2D cardIcon)
    {
        base.SetData(data, cardIcon);
    }
    /// <summary>
    /// 取得ボタンが押された時のアクションを設定
    /// </summary>
    /// <param name="_onPressed">取得ボタンが押された時のアクションを設定</param>
    public void SetPressedGetButtonAction(System.Action<MissionWindow.MissionRewardData> _onPressed)
    {
        m_onPressedGetButtonAct = _onPressed;
    }

    /// <summary>
    /// 取得ボタンが押された時の処理
    /// </summary>
    private void OnPressedGetButton()
    {
        //通信中は個別のアイテムでの操作は禁止
        if (NetworkRequestManager.GetInstance().isConnecting())
        {
            // While a network request is in progress, the press is ignored so a row cannot start
            // an action mid-communication.
            return;
        }

        //設定されていれば、呼ぶ
        if (m_onPressedGetButtonAct != null)
        {
            // Passes the MissionRewardData that SetData stored, not the travel journal data.
            m_onPressedGetButtonAct(m_rewardData);
        }
    }

    /// <summary>
    /// 詳細ボタンが押された時のアクションを設定
    /// </summary>
    /// <param name="_onPressed">詳細ボタンが押された時のアクションを設定</param>
    public void SetPressedDetailButtonAction(System.Action<MissionWindow.MissionRewardData> _onPressed)
    {
        m_onPressedDetailButtonAct = _onPressed;
    }

    /// <summary>
    /// 詳細ボタンが押された時の処理
    /// </summary>
    private void OnPressedDetailButton()
    {
        //設定されていれば、呼ぶ
        if (m_onPressedDetailButtonAct != null)
        {
            // Same forwarding as the get button, but with no connection check.
            m_onPressedDetailButtonAct(m_rewardData);
        }
    }

    /// <summary>
    /// 文字数に合わせて、テキスト自動縮小
    /// </summary>
    private void AdjustMainTextSize()
    {
        if (m_rewardMainText == null)
        {
            return;
        }

        //改行入りなどがあるので、注意！
        int textLen = Mathf.Min(m_rewardMainText.Text.Length, 34);

        if (textLen <= 21)
        {
            //21文字を超えない限りは処理しない
            m_rewardMainText.FontSize = m_orgMainFontSize;
            // Short texts reset to the original size, which undoes a shrink left over from a
            // longer text on a reused row.
            m_rewardMainText.UpdateText();
        }
        else
        {
            textLen += 1;   //改行文字分1文字プラス

            // One is added for a line break before the ratio is taken. Example with a 16 base: 22
            // characters becomes 23, giving 2/13 ≈ 0.154 and size 10+(int)(6*0.846) = 15. 30
            // characters becomes 31, giving ≈0.769 and size 11.
            float scale = (float)(textLen - 21) / 13f;

            // At the 34-character cap, textLen becomes 35 and the ratio exceeds one. The product
            // then goes slightly negative and truncates to zero, so the size bottoms out at 10.
            m_rewardMainText.FontSize = 10 + (int)((m_orgMainFontSize - 10) * (1.0f - scale));

            m_rewardMainText.UpdateText();
        }
    }
}
