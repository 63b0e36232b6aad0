/*
 * Parses one timed-shot battle entry from a JSON object with single-letter keys into public
 * fields. flagType is read first and decides how key "b" is read (a panel number or a
 * comma-separated triple) and how key "k" is read (gauge parameters for HPRatio, a counter damage
 * cap for SelectPanel). Quiz data can come as a single object under "g" or as a list under "j",
 * which replaces it. Optional blocks add enemy skill data, counter skills, and asset and voice
 * names taken from the sub-object "l". The name dictionaries are filled with Add and never
 * cleared, so a second json2Data call on one instance throws on keys already present.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 制限時間付きショットに必要な情報を持ったクラス
/// </summary>

public class SingleQteData : AbstractData
{

	// JSONのキー情報
	private static readonly string FLAG_TYPE_KEY = "a";
	
	private static readonly string ENEMY_KEY     = "b";
	
	private static readonly string ATTACK_KEY    = "c";
	
	private static readonly string UI_ASSET_NAME_KEY = "d";

	private static readonly string EFFECT_ASSET_NAME_KEY = "e";

	private static readonly string ASSET_VERSION_KEY = "f";

	private static readonly string QUIZ_DATA_KEY = "g";

	private static readonly string ENEMY_SKILL_DATA_KEY = "h";

	private static readonly string COUNTER_ATTACK_KEY = "i";

	private static readonly string QUIZ_DATA_LIST_KEY = "j";

	private static readonly string FLAG_TYPE_UNIQUE_DATA_KEY = "k";

	private static readonly string OTHER_DATA_KEY = "l";

	private static readonly string DAMAGE_ATTR_KEY = "m";

	private static readonly string COUNTER_SKILL_DATA_LIST_KEY = "n";

	/// <summary>
	/// Sub-keys looked up inside the "l" object; each one found is stored under the same letter in
	/// otherAssetNames.
	/// </summary>
	private static readonly string[] OtherAssetNameKeys = 
	{
		"a", // ペラップ
		"b", // ガンダム
		"c", // 汎用
		"d", // 戦闘ブロック対策
		"e", // その他
		"f", // MAX
	};

	/// <summary>
	/// Read from the same "l" object into voiceAssetNames, keyed by these strings.
	/// </summary>
	private static readonly string[] VoiceKeys =
	{
		"cv1", // キャラ固有
		"cv2", // キャラ固有
		"cv3", // キャラ固有
		"cv4", // キャラ固有
		"cv5", // キャラ固有
		"fv1", // 良いリアクション
		"fv2", // 悪いリアクション
		"fv3",
	};

	/// <summary>
	/// QTEバトルの種類
	/// </summary>
	public enum FlagType
	{
		/// <summary>
		/// flagType is compared with these values as ints.
		/// </summary>
		Invalid = 0,
		Turn,		//ターンで倒す
		HPRatio,	//HPの割合で倒す
		SelectPanel,
		MAX,
	}
	
	/// <summary>
	/// Created only for HPRatio entries that carry "k"; stays null otherwise.
	/// </summary>
	public class GaugeParam {
		public float initialVelocity;	//初速度
		public float acceleration;		//加速度
		public float maxVelocity;		//最大速度
		public float addValue;			//増えるゲージの値
		public float subValue;			//減るゲージの値
	}

	//--- Fields ----------------------
	public int flagType;
	public int value;
	public int enemyId;
	public int priority;
	/// <summary>
	/// Defaults to -1 both here and when "m" is missing.
	/// </summary>
	public int damageAttr = -1;
	public int attack;
	public string effectAsset;
	public string uiAsset;
	public int assetVer;
	public int counterDamage;
	public int counterDamageMax;
	public List<SkillData> counterSkillList;
	/// <summary>
	/// Non-null from construction; replaced by the first list element when "j" holds entries.
	/// </summary>
	public QuizData quizData = new QuizData();
	public List<QuizData> quizDataList = new List<QuizData>();
	public Dictionary<string, string> otherAssetNames = new Dictionary<string, string>();
	public Dictionary<string, string> voiceAssetNames = new Dictionary<string, string>();
	// VSデータ
	public GaugeParam gaugeParam;
	public EnemySkillData enemySkillData;
	//計算用
	public int qteNo;


	/// <summary>
	/// JSON変換.
	/// </summary>
	/// <param name="jsonObject">Json object.</param>
	public override void json2Data(JSONObject jsonObject)
	{
		// A missing "a" gives 0 (Invalid), which takes the default branch.
		flagType = getJsonIntField(jsonObject, FLAG_TYPE_KEY, 0);
		switch(flagType)
		{
		case (int)FlagType.SelectPanel:
                // For SelectPanel, "b" is a plain number stored in qteNo; the other types leave
                // qteNo at 0.
                qteNo = getJsonIntField(jsonObject, ENEMY_KEY, 0);
			break;
		default:
			// Needs at least three comma-separated integers, e.g. "3,1001,2" gives value 3,
			// enemyId 1001 and priority 2; fewer parts or non-numeric parts throw.
			string[] dataSplit = getJsonStrField ( jsonObject, ENEMY_KEY ).Split(new char[]{',' });
			value = int.Parse(dataSplit[0]);
			enemyId = int.Parse(dataSplit[1]);
			priority = int.Parse(dataSplit[2]);
			break;
		}
		attack = getJsonIntField(jsonObject, ATTACK_KEY, 0);
		uiAsset = getJsonStrField(jsonObject, UI_ASSET_NAME_KEY);
		effectAsset = getJsonStrField(jsonObject, EFFECT_ASSET_NAME_KEY);
		assetVer = jsonObject.GetInt(ASSET_VERSION_KEY, 0);
		// The parsed quiz goes into the existing quizData object, which is also added to the list,
		// so the field and the list share it.
		if(jsonObject.HasField(QUIZ_DATA_KEY))
		{
			JSONObject quizDataObj = jsonObject.GetField(QUIZ_DATA_KEY);
			quizData.json2Quiz(quizDataObj);
			quizDataList.Add(quizData);
		}
		// A "j" list clears out the "g" entry and rebuilds the list; if "j" is empty, quizData
		// keeps the "g" value even though the list is empty.
		if(jsonObject.HasField(QUIZ_DATA_LIST_KEY))
		{
			JSONObject quizDataObj = jsonObject.GetField(QUIZ_DATA_LIST_KEY);
			if(quizDataObj != null)
			{
				quizDataList.Clear();
				foreach(JSONObject jsonDataObj in quizDataObj.list)
				{
					QuizData tempQuizData = new QuizData();
					tempQuizData.json2Quiz(jsonDataObj);
					quizDataList.Add(tempQuizData);
				}
				if(quizDataList.Count > 0)
				{
					quizData = quizDataList[0];
				}
			}
		}


		if(jsonObject.HasField(ENEMY_SKILL_DATA_KEY))
		{
			enemySkillData = new EnemySkillData();
			JSONObject skillObj = jsonObject.GetField(ENEMY_SKILL_DATA_KEY);
			enemySkillData.json2Data(skillObj);
		}
		counterDamage = getJsonIntField(jsonObject, COUNTER_ATTACK_KEY, 0);
		damageAttr = getJsonIntField(jsonObject, DAMAGE_ATTR_KEY, -1);
		// Runs after the quiz parsing because the SelectPanel branch reads quizData.genre.
		if(jsonObject.HasField(FLAG_TYPE_UNIQUE_DATA_KEY))
		{
			switch(flagType)
			{
			case (int)FlagType.HPRatio:
				// Needs five floats, e.g. "1.5,0.2,4,10,5" gives initialVelocity 1.5, acceleration
				// 0.2, maxVelocity 4, addValue 10 and subValue 5.
				string[] dataSplit = getJsonStrField ( jsonObject, FLAG_TYPE_UNIQUE_DATA_KEY ).Split(new char[]{',' });
				gaugeParam = new GaugeParam();
				gaugeParam.initialVelocity = float.Parse(dataSplit[0]);
				gaugeParam.acceleration    = float.Parse(dataSplit[1]);
				gaugeParam.maxVelocity     = float.Parse(dataSplit[2]);
				gaugeParam.addValue        = float.Parse(dataSplit[3]);
				gaugeParam.subValue        = float.Parse(dataSplit[4]);
				break;
			case (int)FlagType.SelectPanel:
				// Only the RightBrain and CountUp genres set counterDamageMax; any other genre
				// leaves it at 0.
				if(quizData != null)
				{
					if(quizData.genre == QuizData.Genre.RightBrain || quizData.genre == QuizData.Genre.CountUp)
					{
						counterDamageMax = getJsonIntField(jsonObject, FLAG_TYPE_UNIQUE_DATA_KEY, 0);
					}
				}
				break;
			default:
				break;
			}
		}
		if(jsonObject.HasField(COUNTER_SKILL_DATA_LIST_KEY))
		{
			// When "n" is absent, counterSkillList stays null; otherwise each element is cast to
			// JSONObject and parsed as a SkillData.
			ArrayList skillList = jsonObject.GetField(COUNTER_SKILL_DATA_LIST_KEY).list;
			if(skillList != null)
			{
				int listLen = skillList.Count;
				counterSkillList = new List<SkillData>(listLen);
				for(int i = 0; i < listLen; ++i)
				{
					SkillData skillData = new SkillData();
					skillData.json2Skill((JSONObject)skillList[i]);
					counterSkillList.Add(skillData);
				}
			}
		}
		// その他データ
		if(jsonObject.HasField(OTHER_DATA_KEY))
		{
			JSONObject otherObj = jsonObject.GetField(OTHER_DATA_KEY);
			for(int i = 0; i < OtherAssetNameKeys.Length; ++i)
			{
				// Only keys that are present are added, so callers should use ContainsKey or
				// TryGetValue.
				if(otherObj.HasField(OtherAssetNameKeys[i]))
				{
					otherAssetNames.Add(OtherAssetNameKeys[i], getJsonStrField ( otherObj, OtherAssetNameKeys[i]));
				}
			}
			for(int i = 0; i < VoiceKeys.Length; ++i)
			{
				if(otherObj.HasField(VoiceKeys[i]))
				{
					voiceAssetNames.Add(VoiceKeys[i], getJsonStrField ( otherObj, VoiceKeys[i]));
				}
			}
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
}
