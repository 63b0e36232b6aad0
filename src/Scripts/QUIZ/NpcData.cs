using UnityEngine;

/// <summary>
/// 共闘NPCのデータ (クエストステップの "JointStruggleInfo")
/// </summary>
public class NpcData : AbstractData
{
	/// <summary>
	/// トークのタイミング
	/// </summary>
	public enum TalkType
	{
		BeforeCutin,
		AfterCutin,
		Max,
	}

	public int turn;						// 行動するターン
	public int loopTurn;					// 繰り返しのターン間隔
	public int revivalNum;					// 行動するコンティニュー回数
	public int actionOrder;
	public QuizManager.State timing;		// 行動するタイミング
	public bool skipTurn;
	public int atk;
	public int attr;
	public int subAttr = -1;
	public SkillData skillData;
	public string assetName = string.Empty;	// カットイン
	public int assetVer;
	public int cutinIndex;
	public float cutinTime;
	public int enemyID;						// 対象の敵
	public int enemySkillID;
	public int bfrHpLockPercent;
	public int aftrHpLockPercent;
	public bool isForceNormalAttack;
	public int dramaType;
	public bool isInAction;
	public QuestData.TalkData[] talkDataArray = new QuestData.TalkData[(int)TalkType.Max];

	public override void json2Data(JSONObject jsonObject)
	{
		turn = getJsonIntField(jsonObject, "turn", 0);
		loopTurn = getJsonIntField(jsonObject, "loopTurn", 0);
		revivalNum = getJsonIntField(jsonObject, "revivalNum", 0);
		actionOrder = getJsonIntField(jsonObject, "actionOrder", 0);
		timing = (QuizManager.State)getJsonIntField(jsonObject, "timing", 0);
		skipTurn = getJsonBoolField(jsonObject, "skipTurn", false);
		atk = getJsonIntField(jsonObject, "atk", 0);
		attr = getJsonIntField(jsonObject, "attr", 0);
		subAttr = getJsonIntField(jsonObject, "subAttr", -1);
		if (jsonObject.HasField("skill"))
		{
			skillData = new SkillData();
			skillData.json2Skill(jsonObject.GetField("skill"));
		}
		assetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "assetName"), false);
		assetVer = getJsonIntField(jsonObject, "assetVer", 0);
		cutinIndex = getJsonIntField(jsonObject, "cutinIndex", 0);
		cutinTime = getJsonFloatField(jsonObject, "cutinTime", 0);
		enemyID = getJsonIntField(jsonObject, "enemyId", 0);
		enemySkillID = getJsonIntField(jsonObject, "enemySkillId", 0);
		bfrHpLockPercent = getJsonIntField(jsonObject, "bfrHpLock", 0);
		aftrHpLockPercent = getJsonIntField(jsonObject, "aftrHpLock", 0);
		isForceNormalAttack = getJsonBoolField(jsonObject, "forceNormalAttack", false);

		// Talk
		for (int i = 0; i < (int)TalkType.Max; i++)
		{
			string num = (i + 1).ToString();
			if (!jsonObject.HasField("talkText" + num))
			{
				continue;
			}
			QuestData.TalkData talkdata = new QuestData.TalkData();
			talkdata.talkId = getJsonIntField(jsonObject, "talkScriptId" + num);
			talkdata.talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkText" + num), false);
			talkdata.talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkImg" + num), false);
			talkdata.talkSound = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkSound" + num), false);
			talkdata.talkSE = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkSE" + num), false);
			talkdata.uiType = getJsonIntField(jsonObject, "uiType" + num);
			talkDataArray[i] = talkdata;
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
