using System.Collections.Generic;

//---------------------------------------
// クイズ保存用 (LSQuizDataManager)
//---------------------------------------
public class LSQuizDataItem
{
	/// <summary>
	/// 仲間が回答したクイズパネルの上書き情報の保存用
	/// </summary>
	public class LSCoopOverrideQuizInfo
	{
		public int genre;
		public int panelIndex;
		public int answerIndex;
		public int startAnswerIndex;
		public int version;

		public static LSCoopOverrideQuizInfo ConvertCoopOverrideQuizInfo2LS(QuizData.CoopOverrideQuizInfo info)
		{
			if (info == null)
			{
				return null;
			}
			LSCoopOverrideQuizInfo ls = new LSCoopOverrideQuizInfo();
			ls.genre = info.genre;
			ls.panelIndex = info.panelIndex;
			ls.answerIndex = info.answerIndex;
			ls.startAnswerIndex = info.startAnswerIndex;
			ls.version = info.version;
			return ls;
		}

		public static QuizData.CoopOverrideQuizInfo ConvertLS2CoopOverrideQuizInfo(LSCoopOverrideQuizInfo ls)
		{
			if (ls == null)
			{
				return null;
			}
			QuizData.CoopOverrideQuizInfo info = new QuizData.CoopOverrideQuizInfo();
			info.genre = ls.genre;
			info.panelIndex = ls.panelIndex;
			info.answerIndex = ls.answerIndex;
			info.startAnswerIndex = ls.startAnswerIndex;
			info.version = ls.version;
			return info;
		}
	}

	public int state;
	public int genre;
	public int subGenre;
	public int id;
	public int type;
	public int genreId;
	public int subGenreId;
	public int difficulty;
	public int answerRatio;
	public float timelimit;
	public float limitASTime;
	public string text;
	public int correctNo;
	public int attr;
	public bool isBoostAttr;
	public int boostedColor;
	public int supporterId;
	public int exAwakeSupporterId;
	public int quizOverrideInfoID;
	public int qteNo;
	public bool isCollect;
	public bool isExcellent;
	public bool isDoneShuffle;
	public int shuffleSeed;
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
	public string blankPictureImgName;
	public int blankPictureMin;
	public int blankPictureMax;
	public string spotPictureQuizImgName;
	public string spotPictureAnswerImgName;
	public string[] answer;
	public List<int> spPanelTypes;
	public Dictionary<int, int> spPanelRatioTypeDic;
	public Dictionary<int, int> spPanelRatioValueDic;
	public List<string> maAnswerList;
	public List<int> maCorrectIndexList;
	public LSCoopOverrideQuizInfo coopOverrideQuizInfo;
}

public class LSQuizDataManager
{
	public static LSQuizDataItem ConvertQuizDataToLSQuizData(QuizData data)
	{
		if (data == null)
		{
			return null;
		}

		LSQuizDataItem ls = new LSQuizDataItem();
		ls.state = (int)data.state;
		ls.genre = (int)data.genre;
		ls.subGenre = (int)data.subGenre;
		ls.id = data.id;
		ls.type = data.type;
		ls.genreId = data.genreId;
		ls.subGenreId = data.subGenreId;
		ls.difficulty = data.difficulty;
		ls.answerRatio = data.answerRatio;
		ls.timelimit = data.timelimit;
		ls.limitASTime = data.limitASTime;
		ls.text = data.text;
		ls.correctNo = data.correctNo;
		ls.attr = data.attr;
		ls.isBoostAttr = data.isBoostAttr;
		ls.boostedColor = data.boostedColor;
		ls.supporterId = data.supporterId;
		ls.exAwakeSupporterId = data.exAwakeSupporterId;
		ls.quizOverrideInfoID = data.quizOverrideInfoID;
		ls.qteNo = data.qteNo;
		ls.isCollect = data.isCollect;
		ls.isExcellent = data.isExcellent;
		ls.isDoneShuffle = data.isDoneShuffle;
		ls.shuffleSeed = data.shuffleSeed;
		ls.min = data.min;
		ls.max = data.max;
		ls.span = data.span;
		ls.reduceTime = data.reduceTime;
		ls.damageRate = data.damageRate;
		ls.panelCount = data.panelCount;
		ls.correctCount = data.correctCount;
		ls.divisionValue = data.divisionValue;
		ls.countUpPoint = data.countUpPoint;
		ls.addItemType = data.addItemType;
		ls.addItemId = data.addItemId;
		ls.blankPictureImgName = data.blankPictureImgName;
		ls.blankPictureMin = data.blankPictureMin;
		ls.blankPictureMax = data.blankPictureMax;
		ls.spotPictureQuizImgName = data.spotPictureQuizImgName;
		ls.spotPictureAnswerImgName = data.spotPictureAnswerImgName;
		ls.answer = data.answer;
		ls.spPanelTypes = data.spPanelTypes;
		ls.spPanelRatioTypeDic = data.spPanelRatioTypeDic;
		ls.spPanelRatioValueDic = data.spPanelRatioValueDic;
		ls.maAnswerList = data.maAnswerList;
		ls.maCorrectIndexList = data.maCorrectIndexList;
		ls.coopOverrideQuizInfo = LSQuizDataItem.LSCoopOverrideQuizInfo.ConvertCoopOverrideQuizInfo2LS(data.coopOverrideQuizInfo);
		return ls;
	}

	public static List<LSQuizDataItem> ConvertQuizDataListToLSQuizDataList(List<QuizData> dataList)
	{
		if (dataList == null)
		{
			return null;
		}

		List<LSQuizDataItem> lsList = new List<LSQuizDataItem>();
		foreach (QuizData data in dataList)
		{
			lsList.Add(ConvertQuizDataToLSQuizData(data));
		}
		return lsList;
	}

	public static QuizData GetQuizDataByLS(LSQuizDataItem ls)
	{
		if (ls == null)
		{
			return null;
		}

		QuizData data = new QuizData();
		data.state = (QuizData.State)ls.state;
		data.genre = (QuizData.Genre)ls.genre;
		data.subGenre = (QuizData.SubGenre)ls.subGenre;
		data.id = ls.id;
		data.type = ls.type;
		data.genreId = ls.genreId;
		data.subGenreId = ls.subGenreId;
		data.difficulty = ls.difficulty;
		data.answerRatio = ls.answerRatio;
		data.timelimit = ls.timelimit;
		data.limitASTime = ls.limitASTime;
		data.text = ls.text;
		data.correctNo = ls.correctNo;
		data.attr = ls.attr;
		data.isBoostAttr = ls.isBoostAttr;
		data.boostedColor = ls.boostedColor;
		data.supporterId = ls.supporterId;
		data.exAwakeSupporterId = ls.exAwakeSupporterId;
		data.quizOverrideInfoID = ls.quizOverrideInfoID;
		data.qteNo = ls.qteNo;
		data.isCollect = ls.isCollect;
		data.isExcellent = ls.isExcellent;
		data.isDoneShuffle = ls.isDoneShuffle;
		data.shuffleSeed = ls.shuffleSeed;
		data.min = ls.min;
		data.max = ls.max;
		data.span = ls.span;
		data.reduceTime = ls.reduceTime;
		data.damageRate = ls.damageRate;
		data.panelCount = ls.panelCount;
		data.correctCount = ls.correctCount;
		data.divisionValue = ls.divisionValue;
		data.countUpPoint = ls.countUpPoint;
		data.addItemType = ls.addItemType;
		data.addItemId = ls.addItemId;
		data.blankPictureImgName = ls.blankPictureImgName;
		data.blankPictureMin = ls.blankPictureMin;
		data.blankPictureMax = ls.blankPictureMax;
		data.spotPictureQuizImgName = ls.spotPictureQuizImgName;
		data.spotPictureAnswerImgName = ls.spotPictureAnswerImgName;
		if (ls.answer != null)
		{
			for (int i = 0; i < ls.answer.Length && i < data.answer.Length; i++)
			{
				data.answer[i] = ls.answer[i];
			}
		}
		if (ls.spPanelTypes != null)
		{
			data.spPanelTypes = ls.spPanelTypes;
		}
		if (ls.spPanelRatioTypeDic != null)
		{
			data.spPanelRatioTypeDic = ls.spPanelRatioTypeDic;
		}
		if (ls.spPanelRatioValueDic != null)
		{
			data.spPanelRatioValueDic = ls.spPanelRatioValueDic;
		}
		if (ls.maAnswerList != null)
		{
			data.maAnswerList = ls.maAnswerList;
		}
		if (ls.maCorrectIndexList != null)
		{
			data.maCorrectIndexList = ls.maCorrectIndexList;
		}
		data.coopOverrideQuizInfo = LSQuizDataItem.LSCoopOverrideQuizInfo.ConvertLS2CoopOverrideQuizInfo(ls.coopOverrideQuizInfo);
		return data;
	}

	public static List<QuizData> GetQuizDataListByLS(List<LSQuizDataItem> lsList)
	{
		List<QuizData> dataList = new List<QuizData>();
		if (lsList == null)
		{
			return dataList;
		}

		foreach (LSQuizDataItem ls in lsList)
		{
			dataList.Add(GetQuizDataByLS(ls));
		}
		return dataList;
	}
}
