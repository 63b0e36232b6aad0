/*
 * Parses the event info attached to a quest step: the event area and dungeon play type, battle UI
 * and cut-in asset names, supporters, unsupporters and data specific to each play type. json2Data
 * reads the two type fields first, because supporter setup and ParseEventData both branch on them.
 * Supporters are sorted by id, and a zeroed use-count list of the same length is pushed to
 * PlayersStatus.I, which is state held outside this object. Each play type fills at most one of
 * currentUiType, rulePageUrl, ctusData, srdata, tnStActData or eventData, and the rest keep their
 * defaults.
 */
using System.Collections.Generic;

/// <summary>
/// クエストステップ時イベント情報
/// 
/// [Reference]QusetStepData.cs
/// </summary>
public class QuestStepEventInfo : AbstractData
{
    /// <summary>
    /// This is left at the enum's default value when evArType is absent.
    /// </summary>
    public Consts.EVENT_AREA_TYPE eventAreaType;      /// イベント発生エリアタイプ
    public Consts.EVENT_DUNGEON_PLAY_TYPE eventDungeonPlayType;        /// イベントダンジョンのタイプ

    public List<SupporterData> supporterList = null;    							/// 表示・獲得するサポーターのリスト
    public List<UnSupporterData> unSupporterList = null;							/// 表示・獲得するアンサポーターのリスト
    public string rulePageUrl = string.Empty;                                       /// ルールページの遷移先情報

    public CollectTreasureUseSkillData ctusData = null;                            /// トレジャー集めてスキルの溢れ回避データ

    public SynchroRateDate srdata = null;                                           /// シンクロ率パネルの情報

    public TurnStartActionData tnStActData = null;									/// ターン開始時アクション用のデータ
    /// <summary>
    /// This is set only for CPC, to EventData_CPC, and for HAGAN_PANIC, to EventData_Hagan4.
    /// </summary>
    public AbstractData eventData = null;                                                   /// イベント用のデータ
    public int eveId = 0;

    public int currentUiType = 0;                                                             /// バトル演出のUIタイプ  0 通常タイプ 1 ディートリヒタイプ
    public string battleUIAssetName = string.Empty;                                         /// バトル演出のUIに使用するアセット名
    public int battleUIAssetVer = 0;                                                          /// バトル演出のUIに使用するアセットver

    public int itemType = 0;                                                                  /// 収集アイテムタイプ

    public string cutInAssetName = string.Empty;                        /// カットインアセットファイル名
    public int cutInAssetVer = 0;                                /// カットインアセットVersion

    public string cutInVoiceAssetName = string.Empty;                        /// カットインボイスアセットファイル名
    public int cutInVoiceAssetVer = 0;                                /// カットインボイスアセットVersion


    /// <summary>
    /// This is a plain cast. It returns null when eventData is null and throws InvalidCastException
    /// when eventData holds another type, for example when asking for EventData_CPC after a
    /// HAGAN_PANIC parse.
    /// </summary>
    public T GetEventData<T>() where T : AbstractData
    {
        return (T)this.eventData;
    }

    #region Load

    public override void json2Data(JSONObject jsonObj)
    {
        // The type fields must be read before supporters are parsed, because SetEventSupporterData
        // and SetEventUnSupporterData branch on them.
        if (jsonObj.HasField("evArType"))
        {
            this.eventAreaType = (Consts.EVENT_AREA_TYPE)jsonObj.GetInt("evArType", 0);
        }

        if (jsonObj.HasField("evntDngnPlayType"))
        {
            this.eventDungeonPlayType = (Consts.EVENT_DUNGEON_PLAY_TYPE)jsonObj.GetInt("evntDngnPlayType", 0);
        }

        this.battleUIAssetName = jsonObj.GetString("uiAstName", string.Empty);
        this.battleUIAssetVer = jsonObj.GetInt("uiAstVer", 0);

        this.itemType = jsonObj.GetInt("cllctItemType", 0);

        this.cutInAssetName = jsonObj.GetString("cutInAstName", string.Empty);
        this.cutInAssetVer = jsonObj.GetInt("cutInAstVer", 0);

        this.cutInVoiceAssetName = jsonObj.GetString("cutInVoice", string.Empty);

        // Without a supporters field, the shared count list is reset to null, so counts from an
        // earlier parse are not carried over.
        if (jsonObj.HasField("supporters"))
        {
            System.Collections.ArrayList jsonObjectArray = jsonObj.GetField("supporters").list;

            // When list is null, neither supporterList nor the PlayersStatus count list is
            // touched, so the previous count list remains.
            if (jsonObjectArray != null)
            {
                this.supporterList = new List<SupporterData>(jsonObjectArray.Count);

                foreach (JSONObject json in jsonObjectArray)
                {
                    SupporterData data = new SupporterData();
                    data.json2Data(json);

                    // サポーターデータにクエストイベントタイプ別の情報を格納する
                    this.SetEventSupporterData(ref data);

                    this.supporterList.Add(data);
                }
                // Supporters are sorted by ascending id, so ids 7, 3, 5 become 3, 5, 7. Equal ids
                // compare as 0, and List.Sort does not keep their input order.
                this.supporterList.Sort(
                    delegate(SupporterData left, SupporterData right)
                    {
                        if (left.id < right.id) return -1;
                        else if (left.id > right.id) return 1;
                        else return 0;
                    }
                );


                // クエストサポーター表示用。初期化
                List<int> supCountList = new List<int>();
                // This creates one zero counter per supporter, the same length as supporterList,
                // so three supporters give [0, 0, 0].
                for (int i = 0; i < this.supporterList.Count; ++i)
                {
                    supCountList.Add(0);
                }
                PlayersStatus.I.SetSupporterUseCountList(supCountList);

            }
        }
        else
        {
            // クエストサポーター表示用。クリア
            PlayersStatus.I.SetSupporterUseCountList(null);
        }

        // Unsupporters are kept in JSON order and, unlike supporters, do not change PlayersStatus.
        if (jsonObj.HasField("unSupporters"))
        {
            System.Collections.ArrayList jsonObjectArray = jsonObj.GetField("unSupporters").list;

            if (jsonObjectArray != null)
            {
                this.unSupporterList = new List<UnSupporterData>(jsonObjectArray.Count);

                foreach (JSONObject json in jsonObjectArray)
                {
                    UnSupporterData data = new UnSupporterData();
                    data.json2Data(json);

                    // アンサポーターデータにクエストイベントタイプ別の情報を格納する
                    this.SetEventUnSupporterData(ref data);

                    this.unSupporterList.Add(data);
                }
            }
        }

        //	それぞれのEventDataへ格納
        this.ParseEventData(jsonObj);
    }
    #endregion

    #region ParseEventData

    // 各イベントデータ固有のパラメータのパース
    private void ParseEventData(JSONObject jsonObj)
    {
        // The area switch and the play-type switch are independent, so an EVE area can also fill a
        // play-type field.
        switch (this.eventAreaType)
        {
            case Consts.EVENT_AREA_TYPE.EVE:
                if (jsonObj.HasField("eveId"))
                {
                    this.eveId = jsonObj.GetInt("eveId", 0);
                }
                break;
            default:
                // NOP
                break;
        }

        switch (this.eventDungeonPlayType)
        {
            // Both play types share currentUiType, which stays 0 when crrntUiType is missing.
            case Consts.EVENT_DUNGEON_PLAY_TYPE.DIETRICH2:
            case Consts.EVENT_DUNGEON_PLAY_TYPE.CORRECT_QUIZ_FOR_USE_SKILL:
                if (jsonObj.HasField("crrntUiType"))
                {
                    this.currentUiType = jsonObj.GetInt("crrntUiType", 0);
                }
                break;

            case Consts.EVENT_DUNGEON_PLAY_TYPE.AI:
            case Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN: // ガトリン
                if (jsonObj.HasField("rulePgUrl"))
                {
                    this.rulePageUrl = jsonObj.GetString("rulePgUrl", string.Empty);
                }
                break;
            case Consts.EVENT_DUNGEON_PLAY_TYPE.COLLECT_TREASURE_USE_SKILL:   // トレジャー集めてスキル
                if (jsonObj.HasField("crrntPrm"))
                {
                    // ctusData is created only when crrntPrm exists, and prmLmtCnt then defaults
                    // to 30. For example, crrntPrm 5 with no prmLmtCnt gives currentParam 5 and
                    // paramLimitCount 30.
                    this.ctusData = new CollectTreasureUseSkillData();
                    this.ctusData.currentParam = jsonObj.GetInt("crrntPrm", 0);
                    this.ctusData.paramLimitCount = jsonObj.GetInt("prmLmtCnt", 30);
                }
                break;
            case Consts.EVENT_DUNGEON_PLAY_TYPE.SYNCHRO_RATE_PANEL:        // シンクロ率パネル

                if (jsonObj.HasField("countUpPtInfo"))
                {
                    JSONObject jsonSRInfo = jsonObj.GetField("countUpPtInfo");

                    this.srdata = new SynchroRateDate();
                    this.srdata.json2Data(jsonSRInfo);
                }
                break;

            case Consts.EVENT_DUNGEON_PLAY_TYPE.TURNSTART_ACTION:          // ターン開始時のアクション
                if (jsonObj.HasField("startAction"))
                {
                    JSONObject jsonStartActionInfo = jsonObj.GetField("startAction");

                    this.tnStActData = new TurnStartActionData();
                    this.tnStActData.json2Data(jsonStartActionInfo);
                }
                break;

            case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:                // クイズ正解ジェムクエ」「攻撃を当てるジェムクエ
                // Unlike HAGAN_PANIC, which parses the whole info object, CPC data is taken from
                // the evData field.
                this.eventData = jsonObj.GetData<EventData_CPC>("evData");
                break;

            // ************* Hagan4 Start *************
            case Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC:
                // EventData_Hagan4 receives the entire event info JSON, so it reads its fields at
                // the same level as evArType.
                var eventData = new EventData_Hagan4();
                eventData.json2Data(jsonObj);
                this.eventData = eventData;
                break;
            // ************* Hagan4 End *************
        }
    }

    #endregion

    #region Validate

    /// <summary>
    /// 有効性チェック
    /// </summary>
    /// <returns></returns>
    public override bool validateData()
    {
        // This always returns true, and fields missing from the JSON simply keep their defaults.
        return true;
    }

    #endregion

    #region Supporter/UnSupporter

    /// <summary>
    /// サポーターデータにイベント設定サポーターとしての情報を格納する
    /// </summary>
    /// <param name="data">サポーターデータ</param>
    private void SetEventSupporterData(ref SupporterData data)
    {
        // 各エリアの判定
        switch (this.eventAreaType)
        {
            // Area rules run first, and the play-type switch below may overwrite them. With
            // KILL_REWARD and DIETRICH2, the type ends as SpSkill instead of KillRewardSpSkill,
            // and the supporter gets the single -1 quiz type condition.
            case Consts.EVENT_AREA_TYPE.EVE:                    // EVEイベント
                data.supporterType = Supporter.SupporterType.SpSkill;
                data.battleAction.condition = new SupportActionCondition();
                data.battleAction.condition.quizTypes = new int[] { -1 };
                break;
            case Consts.EVENT_AREA_TYPE.KILL_REWARD:
                data.supporterType = Supporter.SupporterType.KillRewardSpSkill;
                break;
        }

        switch (this.eventDungeonPlayType)
        {
            // ディートリッヒ・フリューゲル2 干渉値スキル、非常時干渉値 
            case Consts.EVENT_DUNGEON_PLAY_TYPE.DIETRICH2:
            // These cases replace any existing condition with a new one whose quizTypes holds a
            // single -1. The next group changes only supporterType and keeps whatever condition
            // the area switch set.
            case Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN:
            case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:
                data.supporterType = Supporter.SupporterType.SpSkill;

                data.battleAction.condition = new SupportActionCondition();
                data.battleAction.condition.quizTypes = new int[] { -1 };
                break;
            case Consts.EVENT_DUNGEON_PLAY_TYPE.COLLECT_TREASURE_USE_SKILL:     // トレジャー集めてスキル
            case Consts.EVENT_DUNGEON_PLAY_TYPE.CORRECT_QUIZ_FOR_USE_SKILL:     // クイズ正解時発動スキル（干渉値スキル）
            case Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC:                    // ハガン4 パニック変数演出用
                data.supporterType = Supporter.SupporterType.SpSkill;
                break;
        }
    }

    /// <summary>
    /// アンサポーターデータにイベント設定アンサポーターとしての情報を格納する
    /// </summary>
    /// <param name="data">サポーターデータ</param>
    private void SetEventUnSupporterData(ref UnSupporterData data)
    {
        // 各エリアの判定
        switch (this.eventDungeonPlayType)
        {
            // Only the AI play type changes unsupporters, and eventAreaType is not checked here.
            // For every other type, the data stays as json2Data produced it.
            case Consts.EVENT_DUNGEON_PLAY_TYPE.AI:     // AI開発コンテナ
                data.unSupporterType = UnSupporter.UnSupporterType.EnemySkill;

                data.battleAction.condition = new UnSupportActionCondition();
                data.battleAction.condition.quizTypes = new int[] { -1 };
                break;
        }
    }
    #endregion
}
