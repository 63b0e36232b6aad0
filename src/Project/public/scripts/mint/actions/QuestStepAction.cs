/*
 * Sends the quest step request to the server and turns the JSON reply into one
 * QuestStepResultData, which is handed to NetworkRequestManager. request2Server stores the quest's
 * additional event type before it opens the connection, and doAction later uses that stored type
 * to decide how the shared "timeAttack" payload is parsed. doAction checks the result code first,
 * and a negative code is forwarded with an untouched result object. Otherwise it parses each
 * optional section into a local, copies all of them into the result object, and forwards that with
 * the code. Along the way it writes into the PlayersStatus and GameManager singletons and the
 * static stepId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Holds everything parsed from one step response. On the error path it reaches the receiver with
/// only these field initializers, so consumers must expect nulls and zeros here whenever the result
/// code is negative.
/// </summary>
public class QuestStepResultData
{
    public QuestStepData questStepData = null;
    /// <summary>
    /// Starts as an empty list but is replaced whole by the list JsonManager parses, so it is never
    /// added to in place.
    /// </summary>
    public ArrayList userDeckDataList = new ArrayList();
    public ArrayList quizDataList = new ArrayList();
    public UserCardData helperLeaderCard = null;
    public UserStatusData userStatusData = null;
    public UserStatusData helpUserStatusData = null;
    public bool isHelperFollow = false;
    public bool isHelperFollower = false;
    /// <summary>
    /// Null when the response has no "defmember" key, and an empty list when the key is present but
    /// holds no members.
    /// </summary>
    public List<DefenceQuestMemberData> defMember = null;
    /// <summary>
    /// On success doAction never leaves this or the next three panel fields null, because a missing
    /// panel is replaced with data built by MakeEmptyData.
    /// </summary>
    public SpecialPanelData spPanelData = null;
    public NewQuizPanelData nQPanelData = null;
    public DifficultyPanelData dPanelData = null;
    public QuizGenrePanelData gPanelData = null;
    /// <summary>
    /// Null when the key is missing or its list is empty, so it is never a zero-length array; the
    /// same holds for enemySpPanelDataList and spSupportDataList.
    /// </summary>
    public SpecialPanelData[] charSpPanelDataList = null;
    /// <summary>
    /// On success this is never null, because a missing or null list is turned into a zero-length
    /// array.
    /// </summary>
    public MultiAnswerQuizData[] multiAnswerQuizDataList = null;
    public SpecialPanelData[] enemySpPanelDataList = null;
    /// <summary>
    /// On success this and the two enemy fields below are always objects, left in their default
    /// state when their key is absent.
    /// </summary>
    public RevivalEffectData revivalEffectData = null;
    public RevivalEnemyData revivalEnemyData = null;
    public RepopEnemyData repopEnemyData = null;
    public bool againFlag = false;
    /// <summary>
    /// Stays 0 when the "againD" key is absent.
    /// </summary>
    public int retryParcialLimitType = 0;
	public SpSupportData[] spSupportDataList = null;
    public RaidStepData raidData;
    public List<CardData> raidAdditionalRewardCardList = null;

    public ArrayList coopQuizDataList;
    public ArrayList coopMultiQuizDataList;
    public ArrayList coopYesNoQuizDataList;
    public ArrayList coopBrainQuizDataList;
    public ArrayList coopSpotPictureQuizDataList;

    public EventPortalPvnData eventPortalPvnData = null;
    public TimeAttackQuestData timeAttackData = null;
    public OverKillQuestData overKillData = null;
    public ScoreAttackQuestData scoreAttackData = null;
    public CollectCoinsScoreData collectCoinsScoreData = null;

    public EndlessBattleData endlessBattleData = null;
    public CollectPieceOfWishQuestData collectPieceOfWishQuestData = null;
    public IngameRuleData ingameRuleData = null;
    public TowerDungeonFloorData towerDungeonFloorData = null;
    public CollectVariousPieceQuestData collectVariousPieceQuestData = null;

    public ExGenrePanelData exGenrePaneldata = null;
    public CardIdGroupData cardIdGroupData = null;
    public ArrayList treasureBoxList = null;
    public ArrayList ssQuizInfosList = null;

	/// <summary>
	/// Holds four values in the order of the keys "1" to "4", or stays null when "mxPnlInf" or its
	/// "mxPnlAtkRatio" child is missing.
	/// </summary>
	public List<int> singleRaidAttackFinalRatio = null;
    /// <summary>
    /// Set to 2000 when the response lacks the RaidStepData.DIV_BASE key.
    /// </summary>
    public int singleRaidPercentageAttackBase = 0;
    /// <summary>
    /// Set to true when the response carries the key with any value of 0 or more; the boss flag
    /// below follows the same rule.
    /// </summary>
    public bool triumphNormalSEOff = false;
    public bool triumphBossSEOff = false;
    public int costOverDeckStatusDownType = 0;

    public List<QuizOverrideInfo> quizOverrideInfoList = null;
    public List<SingleQteData> wholeSingleQteList = null;
    public QuizOverrideOption quizOverrideOption = null;

    public int ssPercentAtkBase = 0;
    public MassiveRaidData massiveRaidData = null;
    public Dictionary<string, string> nvgAssetList = null;

    public string clearDialogMsg = string.Empty;
    public bool smPostFlag = false;
    public CutInEffectData cutInEffectData = null;

    /// <summary>
    /// Kept as raw JSON; doAction does not parse it.
    /// </summary>
    public JSONObject questPrepaidData = null;
    public UserExAwakeInfo userExAwakeInfo = null;
    public Single3dBattleData single3dBattleData = null;
    public TalkInBattleData talkInBattleData = null;
}

public class QuestStepDialogData
{
    /// <summary>
    /// One shared instance, so writing to its clearDialogMessage changes the value for every user
    /// of DEFAULT.
    /// </summary>
    public static readonly QuestStepDialogData DEFAULT = new QuestStepDialogData();
    public string clearDialogMessage = string.Empty;
}

public class QuestStepAction : AbstractNetworkAction
{
    /// <summary>
    /// Keys read from the step response JSON; changing any value stops that field from being found
    /// in the reply.
    /// </summary>
    public const string JINGLE_OFF = "trpNrSeOff";
    public const string BOSS_JINGLE_OFF = "trpBsSeOff";
    public const string YESNO_QUIZDATA = "ynQuiz";
    public const string MULTIANSWER_QUIZDATA = "maQuiz";
    public const string CHAR_SPPANEL_INFOS = "SSPanelInfos";
    public const string ENEMY_SPPANEL_INFOS = "ESPanelInfos";
    public const string SS_SPSUPPORT_INFOS = "SSDanceInfos";
    public const string REVIVAL_ENEMYDATA = "RevEn";
    public const string REVIVAL_EFFECTDATA = "RevEf";
    public const string REPOP_ENEMY_DATA = "RepopEn";
    public const string QUEST_RETRY_AGAIN = "again";
    public const string QUEST_RETRY_PARCIAL_LIMIT_TYPE = "againD";
    public const string KEY_TIMEATTACK_SYSTEM_DATA = "timeAttack";
    public const string ENDLESS_BATTLE_DATA = "edls";
    public const string EVENT_PORTAL_DATA = "pvnAttack";
    public const string CARD_ID_GROUP_DATA = "SCardGroupInfos";
    public const string HELPERLEADERCARD = "HelpUserCard";
    public const string MXPNLINF = "mxPnlInf";
    public const string MXPNLATKRATIO = "mxPnlAtkRatio";
    public const string STEPID = "stid";
    public const string COST_OVER_STATUS_DOWN = "isDcoStDwn";
    public const string SS_PERCENT_ATTACK_BASE = "ssPercentAtkBase";
    public const string CUT_IN_EFFECT_DATA_KEY = "pnlInEfct";
    private const string USER_EX_AWAKE = "UserExtAwake";
    private const string SINGLE_3D_BATTLE_DATA = "snglCpRdExt";                 // 全員空気撃ち3Dバトル用データ。
    private const string BATTLE_IN_TALK_DATA_KEY = "talkInBattle";

    public int stageId = 0;
    /// <summary>
    /// Static, so one value is shared by all instances. It is overwritten only when a response
    /// carries "stid", and otherwise it keeps the value from the last step that did.
    /// </summary>
    public static int stepId = 0;
    /// <summary>
    /// Set by request2Server and read by the timeAttack switch in doAction; it stays 0 if the
    /// caller passes no event type.
    /// </summary>
    protected int m_currentQuestAdditionalEventType = 0;

    public QuestStepAction() : base()
    {
    }

    /** リクエスト送信 */
    public virtual void request2Server(int currentQuestAdditionalEventType = 0)
    {
        url = AbstractNetworkAction.HOST + "/quest/getstepdeck";
        // Stored before openConnection so that handling the reply sees the event type of this
        // request.
        m_currentQuestAdditionalEventType = currentQuestAdditionalEventType;
        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        QuestStepResultData responseData = new QuestStepResultData();
        // Stays 1 unless the secondary result field is present. For example, with no secondary
        // field and a primary result of 0, the code forwarded at the end is 1, not 0.
        int resultu = 1;
        if (jsonObject.HasField(AbstractNetworkAction.SECONDARY_RESULTDATA))
        {
            // When the secondary field exists it takes precedence and the primary result is never
            // checked. A secondary value of 2 is forwarded as 2, and -3 ends parsing at once.
            resultu = (int)jsonObject.GetField(AbstractNetworkAction.SECONDARY_RESULTDATA).n;
            if (resultu < 0)
            {
                // The result object is still empty here, so the receiver gets only its default
                // field values.
                recieveQuestStepData(jsonObject, resultu, responseData);
                return;
            }
        }
        else
        {
            // This value is only tested for sign; it is never copied into resultu.
            int result = (int)jsonObject.GetField(RESULTDATA).n;
            if (result < 0)
            {
                recieveQuestStepData(jsonObject, result, responseData);
                return;
            }
        }

        //１人用の クイズ情報
        ArrayList quizDataList = JsonManager.parseJson("Quiz", jsonObject);

        //クエストステップ情報
        ArrayList questStepDataList = JsonManager.parseJson("QuestStep", jsonObject);
        if( jsonObject.HasField( "evInfo" ) )
        {
            QuestStepData qs = (QuestStepData)questStepDataList[0];
            qs.json2EventInfo( jsonObject );
        }       

        //クエストステップのサポートキャラカード
        UserCardData helperLeaderCard = null;
        if (jsonObject.HasField(HELPERLEADERCARD))
        {
            // Stays null when the helper card key is absent, so consumers must handle a step
            // without a helper.
            helperLeaderCard = new UserCardData();
            helperLeaderCard.json2UserCard(jsonObject.GetField(HELPERLEADERCARD));
        }

        //デッキ情報
        ArrayList userDeckDataList = JsonManager.parseJson("UserDeck", jsonObject);

        //ユーザーステータス情報
        ArrayList userStatusList = JsonManager.parseJson("UserStatus", jsonObject);

        //がんばレ勇者の ユーザーステータス
        UserStatusData helpUserStatusData = null;
        if (jsonObject.HasField("HelpUserStatus"))
        {
            JSONObject jsonObj = jsonObject.GetField("HelpUserStatus");
            helpUserStatusData = new UserStatusData();
            helpUserStatusData.json2User(jsonObj);
        }

        //フォローしている かどうか
        bool isHelperFollow = false;
        bool isHelperFollower = false;
        // Both follow flags default to false when the option block or either of its keys is
        // missing.
        if (jsonObject.HasField("HelpUserOption"))
        {
            JSONObject jsonObj2 = jsonObject.GetField("HelpUserOption");
            if (jsonObj2.HasField("isFollow"))
            {
                isHelperFollow = jsonObj2.GetField("isFollow").b;
            }

            if (jsonObj2.HasField("isFollower"))
            {
                isHelperFollower = jsonObj2.GetField("isFollower").b;
            }
        }

        // ステップID
        if (jsonObject.HasField(STEPID))
        {
            // Updates the static stepId as a side effect of parsing, before the result is
            // forwarded.
            stepId = (int)jsonObject.GetField(STEPID).n;
        }

        //守る型クエスト メンバーの情報
        List<DefenceQuestMemberData> defenceMemberList = null;
        if (jsonObject.HasField("defmember")) //守る型メンバー情報
        {
            // The list exists only when the key is present, and members keep the server's order.
            defenceMemberList = new List<DefenceQuestMemberData>();
            ArrayList dList = jsonObject.GetField("defmember").list;
            foreach(JSONObject jsonMember in dList)
			{
                DefenceQuestMemberData memberData = new DefenceQuestMemberData();
                memberData.Json2Data(jsonMember);
                defenceMemberList.Add(memberData);
            }
        }

        // コモンパネル情報(nullあり)
        SpecialPanelData spPanelData = null;
        if (jsonObject.HasField("PanelInfo"))
        {
            JSONObject jsonObj = jsonObject.GetField("PanelInfo");
            // A present key holding null falls through to the empty fallback below.
            if (jsonObj != null)
            {
                spPanelData = new SpecialPanelData();
                spPanelData.json2Data(jsonObj);
            }
        }
        // 空のcommonパネル情報(念の為に)
        if (spPanelData == null)
        {
            // Fallback that guarantees the receiver always gets a usable panel object; without it,
            // code reading spPanelData would have to null-check.
            spPanelData = new SpecialPanelData();
            spPanelData.MakeEmptyData();
        }

        // クイズータイプパネル情報
        NewQuizPanelData nQPanelData = null;
        if (jsonObject.HasField("QuizTypePanelInfo"))
        {
            JSONObject jsonObj = jsonObject.GetField("QuizTypePanelInfo");
            if (jsonObj != null)
            {
                nQPanelData = new NewQuizPanelData();
                nQPanelData.json2Data(jsonObj);
            }
        }
        // 空の出題パネル情報(念の為に)
        if (nQPanelData == null)
        {
            nQPanelData = new NewQuizPanelData();
            nQPanelData.MakeEmptyData();
        }

        // 難易度パネル情報
        DifficultyPanelData dPanelData = null;
        if (jsonObject.HasField("DifficultPanelInfo"))
        {
            JSONObject jsonObj = jsonObject.GetField("DifficultPanelInfo");
            if (jsonObj != null)
            {
                dPanelData = new DifficultyPanelData();
                dPanelData.json2Data(jsonObj);
            }
        }
        // 空の難易度パネル情報(念の為に)
        if (dPanelData == null)
        {
            dPanelData = new DifficultyPanelData();
            dPanelData.MakeEmptyData();
        }

        // ジャンルパネル情報
        QuizGenrePanelData gPanelData = null;
        if (jsonObject.HasField("QuizGenrePanelInfo"))
        {
            JSONObject jsonObj = jsonObject.GetField("QuizGenrePanelInfo");
            if (jsonObj != null)
            {
                gPanelData = new QuizGenrePanelData();
                gPanelData.json2Data(jsonObj);
            }
        }
        // 空のジャンルパネル情報(念の為に)
        if (gPanelData == null)
        {
            gPanelData = new QuizGenrePanelData();
            gPanelData.MakeEmptyData();
        }

        SpecialPanelData[] charSpPanelDataList = null;
        if (jsonObject.HasField(CHAR_SPPANEL_INFOS))
        {
            ArrayList csd = jsonObject.GetField(CHAR_SPPANEL_INFOS).list;
            // An empty list is treated like a missing key and leaves the array null rather than
            // zero-length.
            if (csd != null && csd.Count > 0)
            {
                int length = csd.Count;
                // The array is sized to the JSON list and filled by index, so the server's order
                // is kept.
                charSpPanelDataList = new SpecialPanelData[length];
                for (int i = 0; i < length; i++)
                {
                    JSONObject csdo = (JSONObject)csd[i];
                    SpecialPanelData spd = new SpecialPanelData();
                    spd.json2Data(csdo);
                    charSpPanelDataList[i] = spd;
                }
            }
        }

        SpecialPanelData[] enemySpPanelDataList = null;
        if (jsonObject.HasField(ENEMY_SPPANEL_INFOS))
        {
            ArrayList esd = jsonObject.GetField(ENEMY_SPPANEL_INFOS).list;
            if (esd != null && esd.Count > 0)
            {
                int length = esd.Count;
                enemySpPanelDataList = new SpecialPanelData[length];
                for (int i = 0; i < length; i++)
                {
                    JSONObject esdo = (JSONObject)esd[i];
                    SpecialPanelData spd = new SpecialPanelData();
                    spd.json2Data(esdo);
                    enemySpPanelDataList[i] = spd;
                }
            }
        }

        SpSupportData[] spSupportDataList = null;
        if (jsonObject.HasField(SS_SPSUPPORT_INFOS))
        {
            ArrayList ssd = jsonObject.GetField(SS_SPSUPPORT_INFOS).list;
            if (ssd != null && ssd.Count > 0)
            {
                int length = ssd.Count;
				spSupportDataList = new SpSupportData[length];
                for (int i = 0; i < length; i++)
                {
                    JSONObject ssdo = (JSONObject)ssd[i];
                    SpSupportData spd = new SpSupportData();
					spd.json2Data(ssdo);
					spSupportDataList[i] = spd;
                }
            }
        }

        List<MultiAnswerQuizData> multiAnswerQuizDataList = new List<MultiAnswerQuizData>();
        if (jsonObject.HasField(MULTIANSWER_QUIZDATA))
        {
            ArrayList maqList = jsonObject.GetField(MULTIANSWER_QUIZDATA).list;
            multiAnswerQuizDataList = MakeMultiAnswerQuizArray(maqList);
        }

        // Created before the key check, so the field is never null on success and keeps its
        // default state when the key is absent.
        RevivalEnemyData revivalEnemyData = new RevivalEnemyData();
        if (jsonObject.HasField(REVIVAL_ENEMYDATA))
        {
            JSONObject jo = jsonObject.GetField(REVIVAL_ENEMYDATA);
            revivalEnemyData.json2Data(jo);
        }

        RevivalEffectData revivalEffectData = new RevivalEffectData();
        if (jsonObject.HasField(REVIVAL_EFFECTDATA))
        {
            JSONObject jo = jsonObject.GetField(REVIVAL_EFFECTDATA);
            revivalEffectData.json2Data(jo);
        }

        RepopEnemyData repopEnemyData = new RepopEnemyData();
        if (jsonObject.HasField(REPOP_ENEMY_DATA))
        {
            repopEnemyData.json2Data(jsonObject.GetField(REPOP_ENEMY_DATA));
        }

        bool againFlag = false;
        if (jsonObject.HasField(QUEST_RETRY_AGAIN))
        {
                // GetBool with a false default covers a key that is present but not readable as a
                // bool.
                againFlag = jsonObject.GetBool(QUEST_RETRY_AGAIN, false);
        }

        // サーバーからの値を Playersに保存
        EL_Singleton<PlayersStatus>.I.IsEnabledNewSkipMode = (jsonObject.GetInt("qckBtl", 0) > 0);
        // Both skip flags are written to PlayersStatus on every successful response. A missing key
        // reads as 0 and clears the flag left by an earlier step.
        EL_Singleton<PlayersStatus>.I.IsFirstTimeSkipMode = (jsonObject.GetInt("qckBtlFb", 0) > 0);

        // #次から また戦います 関係の 制限かかかるんだって事を 覚えておくような処理。
        int retryParcialLimitType = 0;
        if (jsonObject.HasField(QUEST_RETRY_PARCIAL_LIMIT_TYPE))
        {
            retryParcialLimitType = jsonObject.GetInt(QUEST_RETRY_PARCIAL_LIMIT_TYPE, 0);
        }

        // タイムアタック関係
        TimeAttackQuestData timeAttackData = null;
        // オーバーキルモード関係
        OverKillQuestData overKillData = null;
        // スコアアタック関係
        ScoreAttackQuestData scoreAttackData = null;

        // 制限時間付きクイズ関係
        CollectCoinsScoreData collectCoinsScoreData = null;

        CollectPieceOfWishQuestData collectPieceOfWishQuestData = null;
        IngameRuleData ingameRuleData = null;
        TowerDungeonFloorData towerDungeonFloorData = null;
        CollectVariousPieceQuestData collectVariousPieceQuestData = null;

        // The same "timeAttack" payload is read as a different type depending on the event type
        // stored by request2Server, and at most one of the locals above gets filled.
        if (jsonObject.HasField(KEY_TIMEATTACK_SYSTEM_DATA))
        {
            JSONObject timeAttackDataJsonObj = jsonObject.GetField(KEY_TIMEATTACK_SYSTEM_DATA);
            // For example, ScoreAttackNoRank fills scoreAttackData, while EndlessBattleWithOrb,
            // TurnStartAction, AirPirates and CPC ignore the payload completely.
            switch ((QuestData.AdditionalEventType)m_currentQuestAdditionalEventType)
            {
            case QuestData.AdditionalEventType.Estrella2:
                collectPieceOfWishQuestData = new CollectPieceOfWishQuestData();
                collectPieceOfWishQuestData.json2Data(timeAttackDataJsonObj);
                break;
            case QuestData.AdditionalEventType.EndlessBattleWithOrb:
            case QuestData.AdditionalEventType.TurnStartAction:
            case QuestData.AdditionalEventType.AirPirates:
            case QuestData.AdditionalEventType.CPC:
                break;
            case QuestData.AdditionalEventType.IdolCats2:
                ingameRuleData = new IngameRuleData();
                ingameRuleData.json2Data(timeAttackDataJsonObj);
                break;
            case QuestData.AdditionalEventType.TowerDungeon:
                towerDungeonFloorData = new TowerDungeonFloorData();
                towerDungeonFloorData.json2Data(timeAttackDataJsonObj);
                break;
            case QuestData.AdditionalEventType.CollectVariousPiece:
                collectVariousPieceQuestData = new CollectVariousPieceQuestData();
                collectVariousPieceQuestData.json2Data(timeAttackDataJsonObj);
                break;

            default:
                // Event types that match no outer case are checked again here, so OverKill, the
                // two ScoreAttack types and CollectCoinsScore each get their own parser.
                switch ((QuestData.AdditionalEventType)m_currentQuestAdditionalEventType)
                {
                    case QuestData.AdditionalEventType.OverKill:
                        overKillData = new OverKillQuestData();
                        overKillData.json2Data(timeAttackDataJsonObj);
                        break;
                    case QuestData.AdditionalEventType.ScoreAttack:
                    case QuestData.AdditionalEventType.ScoreAttackNoRank:
                        scoreAttackData = new ScoreAttackQuestData();
                        scoreAttackData.json2Data(timeAttackDataJsonObj);
                        break;
                    case QuestData.AdditionalEventType.QTERightBrainScoreAndTurn:
                        break;
                    case QuestData.AdditionalEventType.CollectTreasureUseSkill:
                        break;

                    case QuestData.AdditionalEventType.CollectCoinsScore:
                        collectCoinsScoreData = new CollectCoinsScoreData();
                        collectCoinsScoreData.json2Data(timeAttackDataJsonObj);
                        break;

                    default:
                        // Only an exact TimeAttack type builds timeAttackData. Any other unmatched
                        // type, including the default 0, leaves every timeAttack-based field null.
                        if (m_currentQuestAdditionalEventType == (int)QuestData.AdditionalEventType.TimeAttack)
                        {
                            timeAttackData = new TimeAttackQuestData();
                            timeAttackData.json2Data(timeAttackDataJsonObj);
                        }

                        break;
                }
                break;
            }
        }

        // Always an object on success, left in its default state when "pvnAttack" is absent.
        EventPortalPvnData eventPortalPvnData = new EventPortalPvnData();
        if (jsonObject.HasField(EVENT_PORTAL_DATA))
        {
            JSONObject jsonObj = jsonObject.GetField(EVENT_PORTAL_DATA);
            eventPortalPvnData.json2Data(jsonObj);
        }

        EndlessBattleData endlessBattleData = new EndlessBattleData();
        if (jsonObject.HasField(ENDLESS_BATTLE_DATA))
        {
            JSONObject jsonObj = jsonObject.GetField(ENDLESS_BATTLE_DATA);
            endlessBattleData.json2Data(jsonObj);
        }
        else
        {
            // Unlike the portal data above, this is reset to null when the key is missing, so its
            // consumers must null-check.
            endlessBattleData = null;
        }

        ExGenrePanelData exGenrePaneldata = new ExGenrePanelData();
        // Receives the whole root object instead of a child field, so it looks up its own keys.
        exGenrePaneldata.json2Data(jsonObject);

        // Always an object, filled only when "SCardGroupInfos" is present.
        CardIdGroupData cardIdGroupData = new CardIdGroupData();
        if (jsonObject.HasField(CARD_ID_GROUP_DATA))
        {
            JSONObject jsonObj = jsonObject.GetField(CARD_ID_GROUP_DATA);
            cardIdGroupData.json2Data(jsonObj);
        }

        List<int> singleRaidAttackFinalRatio = null;
        if (jsonObject.HasField(MXPNLINF))
        {
            JSONObject mxPanel = jsonObject.GetField(MXPNLINF);
            if (mxPanel.HasField(MXPNLATKRATIO))
            {
				// あとから ハードコーディングを避けるため、サーバーからのデータで、作れるようにする。
				JSONObject mxPnlAtkRatio = mxPanel.GetField(MXPNLATKRATIO);
                singleRaidAttackFinalRatio = new List<int>();
                // Each missing child key falls back to its own default, so a ratio object holding
                // only "2" gives 100, the server value, 300 and 400.
                singleRaidAttackFinalRatio.Add(mxPnlAtkRatio.GetInt("1", 100));
                singleRaidAttackFinalRatio.Add(mxPnlAtkRatio.GetInt("2", 200));
                singleRaidAttackFinalRatio.Add(mxPnlAtkRatio.GetInt("3", 300));
                singleRaidAttackFinalRatio.Add(mxPnlAtkRatio.GetInt("4", 400));
            }
        }

        // Read with a fallback of 2000 whether or not the mixed panel block exists.
        int singleRaidPercentageAttackBase = jsonObject.GetInt( RaidStepData.DIV_BASE, 2000 );

        // A value of -1 stands for an absent key. A present value of 0 gives true, and only a
        // missing or negative value gives false.
        bool triumphNormalSEOff = jsonObject.GetInt(JINGLE_OFF, -1) >= 0;
        bool triumphBossSEOff = jsonObject.GetInt(BOSS_JINGLE_OFF, -1) >= 0;
        // Defaults to 0 when the key is absent.
        int costOverDeckStatusDownType = jsonObject.GetInt(COST_OVER_STATUS_DOWN, 0);


        // 問題上書き情報。
        List<QuizOverrideInfo> quizOverrideInfoList = jsonObject.GetDataList<QuizOverrideInfo>("QuizOverrideInfo");

        //  問題上書き情報の 補正値情報。
        QuizOverrideOption quizOverrideOption = jsonObject.GetData<QuizOverrideOption>("QuizOverrideOption");

        // 一人用クイズ情報
        List<SingleQteData> wholeSingleQteList = jsonObject.GetDataList<SingleQteData>("WholeSingleQteInfo");

        // 一人用全員攻撃クイズ情報
        MassiveRaidData massiveRaidData = null;
        if (jsonObject.HasField("EachOneBattleInfo"))
        {
            // Stays null when "EachOneBattleInfo" is absent.
            massiveRaidData = new MassiveRaidData();
            massiveRaidData.json2Data(jsonObject.GetField("EachOneBattleInfo"));
        }
        // NVG 微調整アセットリスト
        Dictionary<string, string> nvgAssetList = null;
        if (jsonObject.HasField("nvgAssetList"))
        {
            // Converts the JSON object into a string-to-string dictionary; it stays null when the
            // key is missing.
            nvgAssetList = jsonObject.GetField("nvgAssetList").ToDictionary();
        }

        // クリア時のダイアログ表示メッセージ。
        string clearDlgMsg = string.Empty;
        if (jsonObject.HasField("clearDlgMsg"))
        {
            // The message is converted from escaped Unicode to text, and then its line breaks are
            // converted by ReplaceReturnCodeToLocal.
            clearDlgMsg = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("clearDlgMsg", string.Empty), false);
            clearDlgMsg = Utils.ReplaceReturnCodeToLocal(clearDlgMsg);
        }

        // ポストフラグは、無いかもしれない。
        bool smPostFlag = jsonObject.GetInt("smPstFlg", 0) == 1;

        // カットイン演出情報。
        CutInEffectData cutInEffectData = null;
        // Stays null when the cut-in key is absent.
        if (jsonObject.HasField(CUT_IN_EFFECT_DATA_KEY))
        {
            JSONObject jo = jsonObject.GetField(CUT_IN_EFFECT_DATA_KEY);
            cutInEffectData = new CutInEffectData();
            cutInEffectData.json2Data(jo);
        }

        // 戦闘画面での会話情報。
        TalkInBattleData talkInBattleData = null;

        {
            // When talk data is present it is parsed fresh; otherwise any data left over from an
            // earlier step is cleared below, so it cannot carry into this step.
            if (jsonObject.HasField(BATTLE_IN_TALK_DATA_KEY))
            {
                JSONObject jo = jsonObject.GetField(BATTLE_IN_TALK_DATA_KEY);

                talkInBattleData = new TalkInBattleData();
                talkInBattleData.json2Data(jo);
            }
            else
            {
                // Releases the GameManager copy before nulling it, so the old object is released
                // before its reference is dropped.
                TalkInBattleData oldTalkInBattleData = EL_Singleton<GameManager>.I.GetTalkInBattleData();

                if (oldTalkInBattleData != null)
                {
                    oldTalkInBattleData.Release();

                    EL_Singleton<GameManager>.I.SetTalkInBattleData(null);
                }

                // playersStatus にも保持しているので、クリア。
                // こっちは このアクションのレスポンスとは 独立したものです。
                if (EL_Singleton<PlayersStatus>.IsValid() == true)
                {
                    // The PlayersStatus copy is cleared only when that singleton is valid,
                    // avoiding a call on one that is not there.
                    EL_Singleton<PlayersStatus>.I.ClearTalkInBattleData();
                }
            }
        }

        // "プリペイド" ライク演出制御用データの受信。
        JSONObject questPrepaidData = null;
        {
            const string PREPAID_DATA_KEY = "ppd";

            if (jsonObject.HasField(PREPAID_DATA_KEY))
            {
                // Holds a reference into the response tree instead of a parsed copy.
                questPrepaidData = jsonObject.GetField(PREPAID_DATA_KEY);
            }
        }

        // EX覚醒用情報。
        UserExAwakeInfo userExAwakeInfo = new UserExAwakeInfo();
        {
            // Always an object, left in its default state when the key is absent.
            if (jsonObject.HasField(USER_EX_AWAKE))
            {
                JSONObject jo = jsonObject.GetField(USER_EX_AWAKE);
                userExAwakeInfo.json2Data(jo);
            }
        }

        // クエスト Cp 連動版。3D空気撃ち版。
        Single3dBattleData single3dBattleData = null;

        if( jsonObject.HasField( SINGLE_3D_BATTLE_DATA ) )
        {
            JSONObject jo = jsonObject.GetField( SINGLE_3D_BATTLE_DATA );

            single3dBattleData = new Single3dBattleData();
            single3dBattleData.json2Data( jo );

            // Switches GameManager to SINGLE_RAID as soon as this data arrives, before the result
            // is forwarded, so the change happens even if the receiver rejects the result.
            EL_Singleton<GameManager>.I.SetQuestMode( GameManager.QUEST_MODE.SINGLE_RAID );
        }

        // ここまででやっと パッキングされるか
        responseData.questStepData = (QuestStepData)questStepDataList[0];
        responseData.helperLeaderCard = helperLeaderCard;
        responseData.userDeckDataList = userDeckDataList;
        responseData.quizDataList = quizDataList;
        // Relies on the UserStatus list holding at least one entry; only the first entry is kept.
        responseData.userStatusData = (UserStatusData)userStatusList[0];
        responseData.helpUserStatusData = helpUserStatusData;
        responseData.isHelperFollow = isHelperFollow;
        responseData.isHelperFollower = isHelperFollower;
        responseData.defMember = defenceMemberList;
        responseData.spPanelData = spPanelData;
        responseData.nQPanelData = nQPanelData;
        responseData.dPanelData = dPanelData;
        responseData.gPanelData = gPanelData;
        responseData.charSpPanelDataList = charSpPanelDataList;
        // Guarantees a non-null array. A null list from MakeMultiAnswerQuizArray becomes a
        // zero-length array.
        responseData.multiAnswerQuizDataList = (multiAnswerQuizDataList != null) ? multiAnswerQuizDataList.ToArray() : new MultiAnswerQuizData[0];
        responseData.enemySpPanelDataList = enemySpPanelDataList;
        responseData.revivalEffectData = revivalEffectData;
        responseData.revivalEnemyData = revivalEnemyData;
        responseData.repopEnemyData = repopEnemyData;
        responseData.againFlag = againFlag;
        responseData.retryParcialLimitType = retryParcialLimitType;
		responseData.spSupportDataList = spSupportDataList;
        responseData.timeAttackData = timeAttackData;
        responseData.overKillData = overKillData;
        responseData.scoreAttackData = scoreAttackData;
        responseData.eventPortalPvnData = eventPortalPvnData;
        responseData.collectCoinsScoreData = collectCoinsScoreData;
        responseData.endlessBattleData = endlessBattleData;
        responseData.collectPieceOfWishQuestData = collectPieceOfWishQuestData;
        responseData.ingameRuleData = ingameRuleData;
        responseData.towerDungeonFloorData = towerDungeonFloorData;
        responseData.collectVariousPieceQuestData = collectVariousPieceQuestData;
        responseData.exGenrePaneldata = exGenrePaneldata;
        responseData.cardIdGroupData = cardIdGroupData;
        // The treasure box and SS quiz lists are parsed directly into the result, not staged in
        // locals like the other fields.
        responseData.treasureBoxList = JsonManager.parseJson("TreasureBox", jsonObject);
        responseData.ssQuizInfosList = JsonManager.parseJson("SSQuizInfos", jsonObject);

        responseData.singleRaidAttackFinalRatio = singleRaidAttackFinalRatio;
        responseData.triumphNormalSEOff = triumphNormalSEOff;
        responseData.triumphBossSEOff = triumphBossSEOff;
        responseData.costOverDeckStatusDownType = costOverDeckStatusDownType;
        responseData.singleRaidPercentageAttackBase = singleRaidPercentageAttackBase;

        // Defaults to 0 when the key is absent.
        responseData.ssPercentAtkBase = jsonObject.GetInt( SS_PERCENT_ATTACK_BASE, 0 );

        responseData.quizOverrideInfoList       = quizOverrideInfoList;
        responseData.wholeSingleQteList = wholeSingleQteList;
        responseData.quizOverrideOption         = quizOverrideOption;

        responseData.massiveRaidData = massiveRaidData;
        responseData.nvgAssetList = nvgAssetList;

        responseData.clearDialogMsg = clearDlgMsg;
        responseData.smPostFlag = smPostFlag;

        responseData.cutInEffectData = cutInEffectData;

        responseData.questPrepaidData = questPrepaidData;
        responseData.userExAwakeInfo = userExAwakeInfo;

        responseData.single3dBattleData = single3dBattleData;
        responseData.talkInBattleData = talkInBattleData;

        // The success path forwards resultu, which is 1 unless the secondary result field supplied
        // another non-negative value.
        recieveQuestStepData(jsonObject, resultu, responseData);
    }

    //Yes/Noクイズのデータ抽出
    public static List<YesNoQuizData> MakeYesNoQuizArray(ArrayList jsonArray)
    {
        // Converts each element to YesNoQuizData in order. An empty list gives an empty result,
        // and every element must be a JSONObject or the cast throws.
        List<YesNoQuizData> quizDataArray = new List<YesNoQuizData>();
        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONObject json = (JSONObject)jsonArray[i];
            YesNoQuizData quizData = new YesNoQuizData();
            quizData.id = json.GetInt("id");
            quizData.text = json.GetString("text");
            quizData.type = json.GetInt("type");
            quizData.ri = json.GetInt("ri");
            quizDataArray.Add(quizData);
        }
        return quizDataArray;
    }

    //1人用クイズのデータ抽出
    public static List<MultiAnswerQuizData> MakeMultiAnswerQuizArray(ArrayList jsonArray)
    {
        List<MultiAnswerQuizData> quizDataArray = new List<MultiAnswerQuizData>();

        if (quizDataArray.Count <= 0)
        {
            return null;
        }

        return quizDataArray;
    }

    /** クエストステップデータ受信 */
    protected virtual void recieveQuestStepData(JSONObject obj, int resultu, QuestStepResultData resultData)
    {
        // Both the error path and the success path end here. Subclasses can override this to send
        // the result somewhere other than NetworkRequestManager.
        NetworkRequestManager.GetInstance().recieveQuestStepData(resultu, resultData);
    }
}
