/*
 * Holds the result of an event quest, filled from one JSON object by json2Data. json2Data reads
 * "rsltEventType" and hands the object to one of five private parsers, each filling a different
 * subset of fields. Fields a parser skips keep their initial values, usually empty strings, 0 or
 * empty lists. Image names become relative png paths either inline (the turn-reward and
 * point-reward parsers) or through completeImagePath at the end of the default parser. The
 * IdolCats2 parser also replaces shared state held by the GameManager singleton. Textures are
 * assigned elsewhere and freed by Release, and the Exist/is helpers report on what was parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActScoreQuestData : AbstractData
{
	public const string RESULT_EVENT_TYPE = "rsltEventType";

	public const string ASSET_BUNDLE_NAME = "rsltAsset";

	public const string ASSET_BUNDLE_VER = "rsltAssetVer";

	public const string TOP_ICON_IMG = "topIcnImg";

	public const string CLEAR_TURN_COUNT = "cTurn";

	public const string CLEAR_TURN_POINT = "cTurnPt";

	public const string CLEAR_TURN_GRADE = "cTurnGrd";

	public const string AVG_ANSWER_TIME = "cAvgAnswerTime";

	public const string AVG_ANSWER_TIME_POINT = "cAvgAnswerPt";

	public const string AVG_ANSWER_TIME_GRADE = "cAvgAnswerTimeGrd";

	public const string GET_POINT = "getPt";

	public const string TOTAL_POINT = "totalPt";

	public const string NEXT_POINT = "nextClassPt";

	public const string GRADE_ICON = "gradeIcn";

	public const string CLASS_ICON = "classIcn";

	public const string RANK_INFO = "rankInfo";

	public const string CLASS_INFO = "classRankUpInfo";

	public const string RESULT_MESSAGE = "rsltMsg";

	public const string ITEM_BG_BANNER = "itemBgBanner";

	public const string TOTAL_SCORE_BG_IMAGE = "scrBg";

	public const string TOTAL_TIME = "totalTime";

	public const string CLEAR_TURN_ADDITIVE_TIME = "cTurnTime";

	public const string CLEAR_TIME = "cTime";

	public const string REWARD_ITEM = "rewardItem";

	public const string CLEAR_TURN = "cTurn";

	public const string ANIMATION_TYPE = "animationType";

	public const string EX_EFFECT = "exEffect";

	public const string TR_ANIM = "trAnim";

	public const string COMMONASSET = "cmAst";

	public const string COMMONASSETVER = "cmAstVer";

	public const string ANIMASSET = "animAst";

	public const string ANIMASSETVER = "animAstVer";

	public const string ANIMNAME = "animName";

	private const string ROULETTE_WININDEX = "winIndex";

	private const string ROULETTE_VIEW_ITEM_LIST = "rouletteArray";

	private const string ROULETTE_REWARD_ITEM_LIST = "rewardDataArray";

	private const string ROULETTE_REWARD_BG_IMG = "rewardBgImg";

	public const string OVERKILL_POINT = "ovrKllPt";

	public const string SCOREATTACK_SCORE = "clientScr";

	public const string SCOREATTACK_SCORE_POINT = "clientScrPt";

	public const string SCOREATTACK_SCORE_GRADE = "clientScrGrd";

	public const string BONUS_POINT_LIST = "bonusScrs";

	public const string NEXT_REWARD = "nextReward";

	public const string CHARA_BIG_IMAGE = "chrBgImg";

	public const string SECOND_CHARA_BIG_IMAGE = "chrBgImg2";

	public const string AD_KEY = "rsltClb";

	public const string UP_RATIO = "scrUpRatio";

	public const string CLEAR_POINT = "clearPt";

	public const string PIECE_POINT = "piecePt";

	public const string AFT_CLEAR_POINT = "aftClearPt";

	public const string PT_RATIO_ICON = "clearPtRatioIcn";

	public const string EVENT_IDOL2_DATA = "idlCtsEvnt2";

	public const string EVENT_PT_RATIO = "ptRatio";

	public const string ACE_KILL_POINT = "rEnemyPt";

	public Texture2D topIconTexture;

	public Texture2D clearTurnGradeTexture;

	public Texture2D scoreAttackScoreGradeTexture;

	public Texture2D avgAnswerTimeGradeTexture;

	public Texture2D classIconTexture;

	public Texture2D clearGradeTexture;

	public Texture2D itemBgBannerTexture;

	public int resultEventType;

	public int assetBundleVer;

	public int clearTurnCount;

	public int clearTurnPoint;

	public float avgAnswerTimeCount;

	public int avgAnswerTimePoint;

	public int getPoint;

	public int totalPoint;

	public int nextPoint;

	public ActScroreQuestRankData nextRankData;

	public float totalTime;

	public float clearTurnAddTime;

	public float clearTime;

	public int clearTurn;

	public int iconAssetBundleVer;

	public int rouletteWinIndex;

	public List<PresentData> rouletteViewItemList;

	public List<PresentData> rouletteRewardItemList;

	public int rouletteBundleVer;

	public float overKillPoint;

	public int scoreAttackScore;

	public int scoreAttackScorePoint;

	public List<int> bonusPointList;

	public ActScoreADData actAdData;

	public int clearPoint;

	public int piecePoint;

	public int pointUpEventScore;

	public int aceKillPoint;

	public List<Texture2D> rankIconTextureList = new List<Texture2D>();

	public string assetBundleName = string.Empty;

	public string topIconImg = string.Empty;

	public string clearTurnGrade = string.Empty;

	public string avgAnswerTimeGrade = string.Empty;

	public string clearGrade = string.Empty;

	public string classIcon = string.Empty;

	public string resultMessage = string.Empty;

	public List<ActScroreQuestRankData> rankDataList = new List<ActScroreQuestRankData>();

	public List<ActScroreQuestClassData> classDataList = new List<ActScroreQuestClassData>();

	public string itemBgBanner = string.Empty;

	public string totalScoreBgImage = string.Empty;

	public List<ActScoreQuestItemData> itemDataList = new List<ActScoreQuestItemData>();

	public string animationName = string.Empty;

	public string iconAssetBundleName = string.Empty;

	public string rouletteBundleName = string.Empty;

	public string rouletteRewardBgName = string.Empty;

	public string scoreAttackScoreGrade = string.Empty;

	public string charBigImage = string.Empty;

	public string secondCharBigImage = string.Empty;

	public string upRatio = string.Empty;

	public string ptUpRatioImg = string.Empty;

	public float ptRatio = 1f;

	/// <summary>
	/// Compares the raw integer with 3 rather than going through QuestData.AdditionalEventType.
	/// </summary>
	public bool IsRouletteEvent()
	{
		return this.resultEventType == 3;
	}

	public override void json2Data(JSONObject jsonObj)
	{
		this.resultEventType = AbstractData.getJsonIntField(jsonObj, "rsltEventType", 0);
		// The int is cast straight to the enum, so any value that matches none of the branches
		// below, including a missing key (0), falls through to ParseDefaultEventData.
		QuestData.AdditionalEventType additionalEventType = (QuestData.AdditionalEventType)this.resultEventType;
		// HighQuiz and TurnReward share one parser, so both fill the same fields.
		if (additionalEventType == QuestData.AdditionalEventType.HighQuiz || additionalEventType == QuestData.AdditionalEventType.TurnReward)
		{
			this.ParseTurnRewardEventData(jsonObj);
		}
		else if (additionalEventType == QuestData.AdditionalEventType.Rouret)
		{
			this.ParseRouletteEventData(jsonObj);
		}
		else if (additionalEventType == QuestData.AdditionalEventType.OverKill)
		{
			this.ParsePointRewardEventData(jsonObj);
		}
		else if (additionalEventType == QuestData.AdditionalEventType.IdolCats2)
		{
			this.ParseIdolCats2EventData(jsonObj);
		}
		else
		{
			this.ParseDefaultEventData(jsonObj);
		}
	}

	/// <summary>
	/// Stores "cTurn" in clearTurn, not clearTurnCount, and the "gradeIcn" name in clearTurnGrade,
	/// not clearGrade. completeImagePath is not called on this path, so the prefixes added here are
	/// applied exactly once.
	/// </summary>
	private void ParseTurnRewardEventData(JSONObject jsonObj)
	{
		this.clearTurn = AbstractData.getJsonIntField(jsonObj, "cTurn", 0);
		this.topIconImg = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "topIcnImg"));
		if (!string.IsNullOrEmpty(this.topIconImg))
		{
			this.topIconImg = "event/icon/" + this.topIconImg + ".png";
		}
		this.clearTurnGrade = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "gradeIcn"));
		if (!string.IsNullOrEmpty(this.clearTurnGrade))
		{
			this.clearTurnGrade = "event/grade/" + this.clearTurnGrade + ".png";
		}
		// The version is read only alongside the name. isHighQuizBundleValidateData needs both a
		// non-empty name and a non-zero version.
		if (jsonObj.HasField("cmAst"))
		{
			this.iconAssetBundleName = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "cmAst"));
			this.iconAssetBundleVer = AbstractData.getJsonIntField(jsonObj, "cmAstVer", 0);
		}
		if (jsonObj.HasField("rewardItem"))
		{
			// Only entries that carry a "card" key are kept; other entries are dropped even if
			// they have a type and count. ActScoreQuestItemData then parses the card only when its
			// type is 4.
			ArrayList list = jsonObj.GetField("rewardItem").list;
			for (int i = 0; i < list.Count; i++)
			{
				if (((JSONObject)list[i]).HasField("card"))
				{
					ActScoreQuestItemData item = new ActScoreQuestItemData();
					item.json2Data((JSONObject)list[i]);
					this.itemDataList.Add(item);
				}
			}
		}
		// The animation bundle comes from the nested exEffect.trAnim object. isHaveAnimationBundle
		// checks the name and version stored here.
		if (jsonObj.HasField("exEffect"))
		{
			JSONObject field = jsonObj.GetField("exEffect");
			if (field.HasField("trAnim"))
			{
				JSONObject field2 = field.GetField("trAnim");
				this.assetBundleName = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(field2, "animAst"));
				this.assetBundleVer = AbstractData.getJsonIntField(field2, "animAstVer", 0);
				this.animationName = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(field2, "animName"));
			}
		}
		this.resultMessage = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "rsltMsg"));
		if (!string.IsNullOrEmpty(this.resultMessage))
		{
			this.resultMessage = Utils.ReplaceReturnCodeToLocal(this.resultMessage);
		}
	}

	/// <summary>
	/// Stores the bundle in the roulette fields rather than iconAssetBundleName/Ver, so
	/// isHighQuizBundleValidateData stays false for this path. The reward background name is kept
	/// without any folder or extension.
	/// </summary>
	private void ParseRouletteEventData(JSONObject jsonObj)
	{
		// A missing "winIndex" gives 0, which selects the first entry of the view list.
		this.rouletteWinIndex = AbstractData.getJsonIntField(jsonObj, "winIndex", 0);
		this.rouletteViewItemList = base.getJsonListField<PresentData>(jsonObj, "rouletteArray");
		this.rouletteRewardItemList = base.getJsonListField<PresentData>(jsonObj, "rewardDataArray");
		this.rouletteBundleName = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "cmAst"));
		this.rouletteBundleVer = AbstractData.getJsonIntField(jsonObj, "cmAstVer", 0);
		this.rouletteRewardBgName = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "rewardBgImg"));
	}

	/// <summary>
	/// Mirrors ParseTurnRewardEventData except for its first read: "ovrKllPt" is read as a float
	/// into overKillPoint, and no turn count is read. Keep the two parsers in step when changing
	/// either.
	/// </summary>
	private void ParsePointRewardEventData(JSONObject jsonObj)
	{
		this.overKillPoint = AbstractData.getJsonFloatField(jsonObj, "ovrKllPt", 0f);
		this.topIconImg = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "topIcnImg"));
		if (!string.IsNullOrEmpty(this.topIconImg))
		{
			this.topIconImg = "event/icon/" + this.topIconImg + ".png";
		}
		this.clearTurnGrade = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "gradeIcn"));
		if (!string.IsNullOrEmpty(this.clearTurnGrade))
		{
			this.clearTurnGrade = "event/grade/" + this.clearTurnGrade + ".png";
		}
		if (jsonObj.HasField("cmAst"))
		{
			this.iconAssetBundleName = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "cmAst"));
			this.iconAssetBundleVer = AbstractData.getJsonIntField(jsonObj, "cmAstVer", 0);
		}
		if (jsonObj.HasField("rewardItem"))
		{
			ArrayList list = jsonObj.GetField("rewardItem").list;
			for (int i = 0; i < list.Count; i++)
			{
				if (((JSONObject)list[i]).HasField("card"))
				{
					ActScoreQuestItemData item = new ActScoreQuestItemData();
					item.json2Data((JSONObject)list[i]);
					this.itemDataList.Add(item);
				}
			}
		}
		if (jsonObj.HasField("exEffect"))
		{
			JSONObject field = jsonObj.GetField("exEffect");
			if (field.HasField("trAnim"))
			{
				JSONObject field2 = field.GetField("trAnim");
				this.assetBundleName = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(field2, "animAst"));
				this.assetBundleVer = AbstractData.getJsonIntField(field2, "animAstVer", 0);
				this.animationName = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(field2, "animName"));
			}
		}
		this.resultMessage = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "rsltMsg"));
		if (!string.IsNullOrEmpty(this.resultMessage))
		{
			this.resultMessage = Utils.ReplaceReturnCodeToLocal(this.resultMessage);
		}
	}

	/// <summary>
	/// Runs the full default parse first, so every default field is filled, and then re-reads
	/// ptRatio, which gives the same value the default parser already stored.
	/// </summary>
	private void ParseIdolCats2EventData(JSONObject jsonObj)
	{
		this.ParseDefaultEventData(jsonObj);
		this.ptRatio = jsonObj.GetFloat("ptRatio", 1f);
		// The GameManager singleton keeps one IdolCats2Data across results. A result with the key
		// replaces it. A result without the key releases the stored one and sets it to null, so
		// stale data does not carry into later screens.
		if (jsonObj.HasField("idlCtsEvnt2"))
		{
			JSONObject field = jsonObj.GetField("idlCtsEvnt2");
			IdolCats2Data idolCats2Data = new IdolCats2Data();
			idolCats2Data.json2Data(field);
			EL_Singleton<GameManager>.GetInstance().SetIdolCats2Data(idolCats2Data);
		}
		else if (EL_Singleton<GameManager>.GetInstance().GetIdolCats2Data() != null)
		{
			EL_Singleton<GameManager>.GetInstance().GetIdolCats2Data().Release();
			EL_Singleton<GameManager>.GetInstance().SetIdolCats2Data(null);
		}
	}

	/// <summary>
	/// Reads the widest set of fields, filters the rank and class rows against the points held
	/// before this result, and ends by turning the image names into paths through
	/// completeImagePath.
	/// </summary>
	private void ParseDefaultEventData(JSONObject jsonObj)
	{
		this.assetBundleName = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "rsltAsset"));
		this.assetBundleVer = AbstractData.getJsonIntField(jsonObj, "rsltAssetVer", 0);
		this.topIconImg = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "topIcnImg"));
		this.clearTurnCount = AbstractData.getJsonIntField(jsonObj, "cTurn", 0);
		this.clearTurnPoint = AbstractData.getJsonIntField(jsonObj, "cTurnPt", 0);
		this.clearTurnGrade = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "cTurnGrd"));
		this.avgAnswerTimeCount = AbstractData.getJsonFloatField(jsonObj, "cAvgAnswerTime", 0f);
		this.avgAnswerTimePoint = AbstractData.getJsonIntField(jsonObj, "cAvgAnswerPt", 0);
		this.avgAnswerTimeGrade = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "cAvgAnswerTimeGrd"));
		this.getPoint = AbstractData.getJsonIntField(jsonObj, "getPt", 0);
		// The total is read as a long and then cast to int without a range check, so a value
		// outside the int range keeps only its low 32 bits.
		this.totalPoint = (int)AbstractData.getJsonLongField(jsonObj, "totalPt", 0L);
		this.nextPoint = AbstractData.getJsonIntField(jsonObj, "nextClassPt", 0);
		this.clearGrade = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "gradeIcn"));
		this.classIcon = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "classIcn"));
		this.resultMessage = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "rsltMsg"));
		this.itemBgBanner = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "itemBgBanner"));
		this.totalScoreBgImage = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "scrBg"));
		if (!string.IsNullOrEmpty(this.resultMessage))
		{
			this.resultMessage = Utils.ReplaceReturnCodeToLocal(this.resultMessage);
		}
		// Points held before this result. For example, totalPoint 1200 and getPoint 300 give 900.
		int num = this.totalPoint - this.getPoint;
		if (jsonObj.HasField("rankInfo"))
		{
			ArrayList list = jsonObj.GetField("rankInfo").list;
			for (int i = 0; i < list.Count; i++)
			{
				ActScroreQuestRankData actScroreQuestRankData = new ActScroreQuestRankData();
				actScroreQuestRankData.json2Data((JSONObject)list[i]);
				// Keeps only thresholds not yet passed before this result. With num 900, a row
				// with nxtPt 800 is dropped and one with 1000 is kept. This keeps
				// ExistRewardQuestRankItem meaningful.
				if (num < actScroreQuestRankData.nextRankPoint)
				{
					this.rankDataList.Add(actScroreQuestRankData);
				}
			}
		}
		// A single rank row, not filtered against num and not added to rankDataList.
		if (jsonObj.HasField("nextReward"))
		{
			JSONObject field = jsonObj.GetField("nextReward");
			ActScroreQuestRankData nextRankData = new ActScroreQuestRankData();
			nextRankData.json2Data(field);
			this.nextRankData = nextRankData;
		}
		if (jsonObj.HasField("classRankUpInfo"))
		{
			ArrayList list2 = jsonObj.GetField("classRankUpInfo").list;
			for (int j = 0; j < list2.Count; j++)
			{
				ActScroreQuestClassData actScroreQuestClassData = new ActScroreQuestClassData();
				actScroreQuestClassData.json2Data((JSONObject)list2[j]);
				// Same filter as the rank rows, applied to each class row's nextClassPoint.
				if (num < actScroreQuestClassData.nextClassPoint)
				{
					this.classDataList.Add(actScroreQuestClassData);
				}
			}
		}
		this.clearTurnAddTime = AbstractData.getJsonFloatField(jsonObj, "cTurnTime", 0f);
		this.clearTime = AbstractData.getJsonFloatField(jsonObj, "cTime", 0f);
		this.totalTime = AbstractData.getJsonFloatField(jsonObj, "totalTime", 0f);
		if (jsonObj.HasField("rewardItem"))
		{
			ArrayList list3 = jsonObj.GetField("rewardItem").list;
			for (int k = 0; k < list3.Count; k++)
			{
				if (((JSONObject)list3[k]).HasField("card"))
				{
					ActScoreQuestItemData item = new ActScoreQuestItemData();
					item.json2Data((JSONObject)list3[k]);
					this.itemDataList.Add(item);
				}
			}
		}
		this.scoreAttackScore = AbstractData.getJsonIntField(jsonObj, "clientScr", 0);
		this.scoreAttackScorePoint = AbstractData.getJsonIntField(jsonObj, "clientScrPt", 0);
		this.scoreAttackScoreGrade = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "clientScrGrd"));
		// bonusPointList stays null when the key is absent. Each element's long value l is cast to
		// int.
		if (jsonObj.HasField("bonusScrs"))
		{
			ArrayList list4 = jsonObj.GetField("bonusScrs").list;
			this.bonusPointList = new List<int>(list4.Count);
			for (int l = 0; l < list4.Count; l++)
			{
				this.bonusPointList.Add((int)((JSONObject)list4[l]).l);
			}
		}
		// actAdData stays null unless "rsltClb" is present.
		if (jsonObj.HasField("rsltClb"))
		{
			JSONObject field2 = jsonObj.GetField("rsltClb");
			this.actAdData = new ActScoreADData();
			this.actAdData.json2Data(field2);
		}
		this.upRatio = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "scrUpRatio"));
		this.clearPoint = AbstractData.getJsonIntField(jsonObj, "clearPt", 0);
		this.charBigImage = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "chrBgImg"));
		this.secondCharBigImage = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "chrBgImg2"));
		this.piecePoint = AbstractData.getJsonIntField(jsonObj, "piecePt", 0);
		this.pointUpEventScore = AbstractData.getJsonIntField(jsonObj, "aftClearPt", 0);
		this.ptUpRatioImg = AbstractData.convertJSONUnicode2UTF8(AbstractData.getJsonStrField(jsonObj, "clearPtRatioIcn"));
		// Falls back to 1 when "ptRatio" is missing, matching the field's initial value.
		this.ptRatio = jsonObj.GetFloat("ptRatio", 1f);
		this.aceKillPoint = AbstractData.getJsonIntField(jsonObj, "rEnemyPt", 0);
		// Must come after every image name above has been read. Only this parser calls it, so the
		// turn-reward, point-reward and roulette paths never get its prefixes.
		this.completeImagePath();
	}

	/// <summary>
	/// Each Utils.DestroyTexture call is followed by an explicit null on the field.
	/// </summary>
	public void Release()
	{
		Utils.DestroyTexture(ref this.topIconTexture);
		this.topIconTexture = null;
		Utils.DestroyTexture(ref this.clearTurnGradeTexture);
		this.clearTurnGradeTexture = null;
		Utils.DestroyTexture(ref this.avgAnswerTimeGradeTexture);
		this.avgAnswerTimeGradeTexture = null;
		Utils.DestroyTexture(ref this.classIconTexture);
		this.classIconTexture = null;
		Utils.DestroyTexture(ref this.clearGradeTexture);
		this.clearGradeTexture = null;
		if (this.rankIconTextureList != null && this.rankIconTextureList.Count > 0)
		{
			for (int i = 0; i < this.rankIconTextureList.Count; i++)
			{
				Texture2D texture = this.rankIconTextureList[i];
				// List elements cannot be passed by ref, so a local copy is destroyed and the list
				// is cleared afterwards rather than each slot being nulled.
				Utils.DestroyTexture(ref texture);
			}
			this.rankIconTextureList.Clear();
		}
		Utils.DestroyTexture(ref this.scoreAttackScoreGradeTexture);
		this.scoreAttackScoreGradeTexture = null;
	}

	public override bool validateData()
	{
		return true;
	}

	/// <summary>
	/// Adds folder prefixes and ".png" to the image names read by ParseDefaultEventData.
	/// </summary>
	private void completeImagePath()
	{
		if (!string.IsNullOrEmpty(this.topIconImg))
		{
			this.topIconImg = "event/icon/" + this.topIconImg + ".png";
		}
		if (!string.IsNullOrEmpty(this.charBigImage))
		{
			this.charBigImage = "event/resultCharaIcon/" + this.charBigImage + ".png";
		}
		if (!string.IsNullOrEmpty(this.secondCharBigImage))
		{
			this.secondCharBigImage = "event/resultCharaIcon/" + this.secondCharBigImage + ".png";
		}
		// The four grade paths are prefixed even when empty: "A" becomes "event/grade/A.png", but
		// an empty name becomes "event/grade/.png", so an emptiness check on these fields after
		// parsing no longer detects a missing grade.
		this.clearTurnGrade = "event/grade/" + this.clearTurnGrade + ".png";
		this.avgAnswerTimeGrade = "event/grade/" + this.avgAnswerTimeGrade + ".png";
		this.clearGrade = "event/grade/" + this.clearGrade + ".png";
		if (!string.IsNullOrEmpty(this.classIcon))
		{
			this.classIcon = "event/class/" + this.classIcon + ".png";
		}
		if (!string.IsNullOrEmpty(this.itemBgBanner))
		{
			this.itemBgBanner = "event/point/" + this.itemBgBanner + ".png";
		}
		this.scoreAttackScoreGrade = "event/grade/" + this.scoreAttackScoreGrade + ".png";
		if (!string.IsNullOrEmpty(this.ptUpRatioImg))
		{
			this.ptUpRatioImg = "event/ratio/" + this.ptUpRatioImg + ".png";
		}
		if (!string.IsNullOrEmpty(this.totalScoreBgImage))
		{
			this.totalScoreBgImage = "event/resultBg/" + this.totalScoreBgImage + ".png";
		}
	}

	/// <summary>
	/// True only for a non-empty icon bundle name with a non-zero version. Only the turn-reward and
	/// point-reward parsers set these fields.
	/// </summary>
	public bool isHighQuizBundleValidateData()
	{
		bool result = false;
		if (!string.IsNullOrEmpty(this.iconAssetBundleName) && this.iconAssetBundleVer != 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// assetBundleName comes from "rsltAsset" in the default parser or from exEffect.trAnim in the
	/// turn-reward and point-reward parsers. Either way, a version of 0 counts as no bundle.
	/// </summary>
	public bool isHaveAnimationBundle()
	{
		bool result = false;
		if (!string.IsNullOrEmpty(this.assetBundleName) && this.assetBundleVer != 0)
		{
			result = true;
		}
		return result;
	}

	public bool ExistRewardQuestClearItem()
	{
		bool result = false;
		if (this.itemDataList != null && this.itemDataList.Count > 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// rankDataList already excludes thresholds passed before this result, so this reports
	/// unreached rank rewards only.
	/// </summary>
	public bool ExistRewardQuestRankItem()
	{
		bool result = false;
		if (this.rankDataList != null && this.rankDataList.Count > 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Class rows with an empty reward list do not count; the loop stops at the first row that has
	/// at least one reward.
	/// </summary>
	public bool ExistRewardClassUpItem()
	{
		bool result = false;
		if (this.classDataList != null && this.classDataList.Count > 0)
		{
			for (int i = 0; i < this.classDataList.Count; i++)
			{
				if (this.classDataList[i].classRewardList != null && this.classDataList[i].classRewardList.Count > 0)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}
}
