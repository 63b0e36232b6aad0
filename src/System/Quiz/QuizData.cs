using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クイズ1問のデータ(クエストステップの "Quiz" の要素 1 つ).
/// answer[0] が正解. 出題時に Quiz.Base の各クラスがシャッフルする.
/// </summary>
public class QuizData
{
	//!< ジャンル(GenrePanel の座布団スプライトの添字).
	public enum Genre
	{
		None		= -1,
		Geinou		= 0,
		Anime		= 1,
		Bunkei		= 2,
		Rikei		= 3,
		Seikatu		= 4,
		Sports		= 5,
		Event		= 6,
		English		= 100,
		Calculation	= 101,
		News		= 102,
		RightBrain	= 200,
		CountUp		= 201,
		Timing		= 202,
		AniGame		= Anime,
		GENRE_ANIME	= Anime,
	}

	//!< サブジャンル(ニュースの年代).
	public enum SubGenre
	{
		None = -1,
	}

	//!< パネルとしての出現状態.
	public enum State
	{
		NotAppear,
		Appeared,
		Selected,
		NotYet = NotAppear,
	}

	//!< パネルの属性(ビット).
	public enum Attr
	{
		Fire	= Consts.CARD_ATTR_BIT_F,
		Water	= Consts.CARD_ATTR_BIT_W,
		Thunder	= Consts.CARD_ATTR_BIT_T,
	}

	//!< パネルの色数(属性ビットの数).
	public enum ColorCount
	{
		OneColor = 1,
		TwoColors,
		ThreeColors,
	}

	//!< 出題形式(Quiz.Type と同じ値).
	public enum Type
	{
		Choice = Quiz.Type.Answers4,
	}

	//!< 出題形式の分類.
	public enum Ecategory
	{
		Gacha = 100,
	}

	//!< スペシャルパネルの色(SPPANELTYPE).
	public enum PanelColor
	{
		Gold = SPPANELTYPE.GuardUp,
	}

	public class PanelDetail
	{
		//!< スペシャルパネルの値の種類(SPPANELPARAMTYPE).
		public enum ValueParamType
		{
			Rate	= SPPANELPARAMTYPE.Percent,
			Value	= SPPANELPARAMTYPE.Value,
		}
	}

	//!< 出題形式ごとの付加情報.
	public class TypeData
	{
	}

	//!< 協力プレイで上書きされたパネルの情報.
	public class CoopOverrideQuizInfo
	{
		public int genre;
		public int panelIndex;
		public int answerIndex;
		public int startAnswerIndex;
		public int version;
	}

	public const int ANSWER_MAX = 6;

	public int id;
	public int type;
	public State state = State.NotYet;
	public Genre genre = Genre.None;
	public int genreId = -1;
	public SubGenre subGenre = SubGenre.None;
	public int subGenreId = -1;
	public int difficulty;
	public int answerRatio;
	public float timelimit;
	public float limitASTime;
	public string text = string.Empty;
	public string[] answer = new string[ANSWER_MAX];
	public int correctNo;

	//!< パネルの属性(ビット). -1 は未抽選.
	public int attr = -1;
	public bool isBoostAttr;
	public int boostedColor = -1;

	public List<int> spPanelTypes = new List<int>();
	public Dictionary<int, int> spPanelRatioTypeDic = new Dictionary<int, int>();
	public Dictionary<int, int> spPanelRatioValueDic = new Dictionary<int, int>();

	public int supporterId;
	public int exAwakeSupporterId;
	public int quizOverrideInfoID;
	public int qteNo;
	public CoopOverrideQuizInfo coopOverrideQuizInfo;

	//!< 回答結果.
	public bool isCollect;
	public bool isExcellent;

	//!< 選択肢のシャッフル(再開時に同じ並びにする).
	public bool isDoneShuffle;
	public int shuffleSeed;

	//!< 複数回答クイズ.
	public List<string> maAnswerList = new List<string>();
	public List<int> maCorrectIndexList = new List<int>();

	//!< 右脳・カウントアップ・画像クイズ.
	public int min;
	public int max;
	public int span;
	public float reduceTime;
	public float damageRate;
	public int panelCount;
	public int correctCount;
	public int divisionValue;
	public int countUpPoint;
	public int addItemType;
	public int addItemId;
	public string blankPictureImgName = string.Empty;
	public int blankPictureMin;
	public int blankPictureMax;
	public string spotPictureQuizImgName = string.Empty;
	public string spotPictureAnswerImgName = string.Empty;

	//!< 上書き前のデータ(RecoverQuizData で戻す).
	public int m_orgType = -1;
	public int m_orgQteNo;

	public bool HasSpecailPanel
	{
		get { return spPanelTypes != null && spPanelTypes.Count > 0; }
	}

	public void SetGenre(int genreId, int subGenreId)
	{
		this.genreId = genreId;
		this.genre = (Genre)genreId;
		this.subGenreId = subGenreId;
		this.subGenre = (SubGenre)subGenreId;
	}

	//!< 選択肢の数.
	public int GetChoicesCount()
	{
		int count = 0;
		for (int i = 0; i < answer.Length; i++)
		{
			if (!string.IsNullOrEmpty(answer[i]))
			{
				count++;
			}
		}
		return count;
	}

	//!< パネルの色数.
	public ColorCount GetPanelColorCount()
	{
		int count = 0;
		for (int bit = attr; bit > 0; bit >>= 1)
		{
			count += bit & 1;
		}
		return (ColorCount)Mathf.Max(count, (int)ColorCount.OneColor);
	}

	public bool HasValidCoopOverrideQuizInfo()
	{
		return coopOverrideQuizInfo != null;
	}

	//!< QuizOverrideInfo でシングルQTEのパネルに変える.
	public void ChangeDataFromOverrideInfo(int quizOverrideInfoID, int singleQteNo)
	{
		if (m_orgType < 0)
		{
			m_orgType = type;
			m_orgQteNo = qteNo;
		}
		this.quizOverrideInfoID = quizOverrideInfoID;
		this.qteNo = singleQteNo;
		this.type = (int)Quiz.Type.SingleQTE;
	}

	//!< 覚醒サポーターのパネルに変える.
	public void ChangeDataFromExAwakeSupporter(ExAwakeSupporter exAwakeSupporter)
	{
		this.exAwakeSupporterId = exAwakeSupporter.GetId();
	}

	//!< 上書きしたパネルを元に戻す.
	public void RecoverQuizData()
	{
		quizOverrideInfoID = 0;
		if (m_orgType < 0)
		{
			return;
		}
		type = m_orgType;
		qteNo = m_orgQteNo;
		m_orgType = -1;
	}

	public bool validateData()
	{
		return !string.IsNullOrEmpty(text);
	}

	public void json2Quiz(JSONObject json)
	{
		id = json.GetInt("id", 0);
		type = json.GetInt("type", 0);
		SetGenre(json.GetInt("genre", (int)Genre.None), json.GetInt("subGenre", (int)SubGenre.None));
		difficulty = json.GetInt("difficulty", 0);
		answerRatio = json.GetInt("answerRatio", 0);
		timelimit = json.GetFloat("timelimit", 0f);
		limitASTime = json.GetFloat("limitASTime", 0f);
		text = json.GetString("text", string.Empty).Replace("@@", "\n");
		JSONObject answerJson = json.GetField("answer");
		if (answerJson != null && answerJson.list != null)
		{
			// the answers past the quiz's own are empty, as the co-op sync's packet sends all of them
			for (int i = 0; i < answer.Length; i++)
			{
				answer[i] = i < answerJson.list.Count ? ((JSONObject)answerJson.list[i]).str : string.Empty;
			}
		}
		correctNo = json.GetInt("correctNo", 0);
		attr = json.GetInt("attr", -1);
		isBoostAttr = json.GetBool("isBoostAttr", false);
		boostedColor = json.GetInt("boostedColor", -1);
		state = (State)json.GetInt("state", (int)State.NotYet);
		supporterId = json.GetInt("supporterId", 0);
		exAwakeSupporterId = json.GetInt("exAwakeSupporterId", 0);
		quizOverrideInfoID = json.GetInt("quizOverrideInfoID", 0);
		qteNo = json.GetInt("qteNo", 0);

		JSONObject spJson = json.GetField("spPanel");
		if (spJson != null && spJson.list != null)
		{
			foreach (JSONObject sp in spJson.list)
			{
				int spType = sp.GetInt("type", 0);
				spPanelTypes.Add(spType);
				spPanelRatioTypeDic[spType] = sp.GetInt("ratioType", 0);
				spPanelRatioValueDic[spType] = sp.GetInt("ratioValue", 0);
			}
		}

		JSONObject maJson = json.GetField("maAnswer");
		if (maJson != null && maJson.list != null)
		{
			foreach (JSONObject ma in maJson.list)
			{
				maAnswerList.Add(ma.str);
			}
		}
		JSONObject maCorrectJson = json.GetField("maCorrect");
		if (maCorrectJson != null && maCorrectJson.list != null)
		{
			foreach (JSONObject ma in maCorrectJson.list)
			{
				maCorrectIndexList.Add((int)ma.n);
			}
		}

		min = json.GetInt("min", 0);
		max = json.GetInt("max", 0);
		span = json.GetInt("span", 0);
		reduceTime = json.GetFloat("reduceTime", 0f);
		damageRate = json.GetFloat("damageRate", 0f);
		panelCount = json.GetInt("panelCount", 0);
		correctCount = json.GetInt("correctCount", 0);
		divisionValue = json.GetInt("divisionValue", 0);
		countUpPoint = json.GetInt("countUpPoint", 0);
		addItemType = json.GetInt("addItemType", 0);
		addItemId = json.GetInt("addItemId", 0);
		blankPictureImgName = json.GetString("blankPictureImgName", string.Empty);
		blankPictureMin = json.GetInt("blankPictureMin", 0);
		blankPictureMax = json.GetInt("blankPictureMax", 0);
		spotPictureQuizImgName = json.GetString("spotPictureQuizImgName", string.Empty);
		spotPictureAnswerImgName = json.GetString("spotPictureAnswerImgName", string.Empty);
	}

	//!< 中断データから復元(QuizDataToJson の逆).
	public void JsonToQuizData(JSONObject json)
	{
		json2Quiz(json);
		m_orgType = json.GetInt("orgType", -1);
		m_orgQteNo = json.GetInt("orgQteNo", 0);
	}

	//!< 中断データとして保存する形(json2Quiz で読める形).
	public JSONObject QuizDataToJson()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("id", id);
		json.AddField("type", type);
		json.AddField("genre", genreId);
		json.AddField("subGenre", subGenreId);
		json.AddField("difficulty", difficulty);
		json.AddField("answerRatio", answerRatio);
		json.AddField("timelimit", timelimit);
		json.AddField("limitASTime", limitASTime);
		json.AddField("text", text != null ? text.Replace("\n", "@@") : string.Empty);
		JSONObject answerJson = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < answer.Length; i++)
		{
			answerJson.Add(answer[i] ?? string.Empty);
		}
		json.AddField("answer", answerJson);
		json.AddField("correctNo", correctNo);
		json.AddField("attr", attr);
		json.AddField("isBoostAttr", isBoostAttr);
		json.AddField("boostedColor", boostedColor);
		json.AddField("state", (int)state);
		json.AddField("supporterId", supporterId);
		json.AddField("exAwakeSupporterId", exAwakeSupporterId);
		json.AddField("quizOverrideInfoID", quizOverrideInfoID);
		json.AddField("qteNo", qteNo);
		json.AddField("orgType", m_orgType);
		json.AddField("orgQteNo", m_orgQteNo);
		JSONObject spJson = new JSONObject(JSONObject.Type.ARRAY);
		foreach (int spType in spPanelTypes)
		{
			JSONObject sp = new JSONObject(JSONObject.Type.OBJECT);
			int value;
			sp.AddField("type", spType);
			spPanelRatioTypeDic.TryGetValue(spType, out value);
			sp.AddField("ratioType", value);
			spPanelRatioValueDic.TryGetValue(spType, out value);
			sp.AddField("ratioValue", value);
			spJson.Add(sp);
		}
		json.AddField("spPanel", spJson);
		return json;
	}

	public void printQuizData()
	{
		Debug.Log("QuizData id:" + id + " type:" + type + " genre:" + genreId + " attr:" + attr + " text:" + text);
	}
}
