using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 戦闘中の会話データ (クエストステップの "talkInBattle")
/// </summary>
public class TalkInBattleData : AbstractData
{
	private const string IMAGE_PATH_FORMAT = "event/talkInBattle/{0}.png";

	/// <summary>
	/// 会話を出す条件
	/// </summary>
	public enum ConditionType
	{
		NONE = 0,
		START_BOSS_BATTLE,			// ボス戦開始
		START_TARGET_BATTLE,		// 指定バトル開始 (value:バトル番号)
		USE_ENEMY_SKILL,			// 敵スキル使用 (value:スキルタイプ)
		DAMAGED,					// ダメージを受けた
		COMPLETE_SHOW_GENRE_PANEL,	// ジャンルパネル表示後
		DECK_HP_LESS_THAN,			// デッキHPが下回った (value:割合)
		CARD_REMOVE_BUFF,			// カードのバフが解除された (value:バフ)
		CPC_USE_CARD,				// CPCのカード使用 (value:カード)
	}

	/// <summary>
	/// 追加の条件
	/// </summary>
	public enum ConditionSubType
	{
		NONE = 0,
		DECK_HAS_BUFF,				// デッキにバフがある (value:バフ)
		DECK_HAS_NO_BUFF,			// デッキにバフがない (value:バフ)
		IS_READ_TARGET_TALK,		// 指定の会話を読んだ (value:会話ID)
		IS_BOSS_BATTLE,				// ボス戦
		IS_TARGET_BATTLE,			// 指定バトル (value:バトル番号)
	}

	public string uiAssetName = string.Empty;
	public int uiAssetVer;
	public List<TalkInBattleInfoData> InfoList = new List<TalkInBattleInfoData>();

	private Dictionary<string, Texture2D> m_textureDict = new Dictionary<string, Texture2D>();

	public override void json2Data(JSONObject jsonObject)
	{
		uiAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "uiAstName"));
		uiAssetVer = getJsonIntField(jsonObject, "uiAstVer", 0);
		InfoList = getJsonListField<TalkInBattleInfoData>(jsonObject, "talkList");
	}

	/// <summary>
	/// ローカル保存から戻す
	/// </summary>
	public void ConvertToInfoData(LSTalkInBattleInfoData[] infoList)
	{
		InfoList = new List<TalkInBattleInfoData>();
		if (infoList == null)
		{
			return;
		}
		foreach (LSTalkInBattleInfoData lsInfo in infoList)
		{
			TalkInBattleInfoData info = new TalkInBattleInfoData();
			info.id = lsInfo.id;
			info.ignoreIds = lsInfo.ignoreIds;
			info.isRead = lsInfo.isRead;
			info.spFlg = lsInfo.spFlg;
			info.delay = lsInfo.delay;
			info.mainConditionData = ConvertToConditionData(lsInfo.mainConditionData);
			if (lsInfo.subConditionList != null)
			{
				foreach (LSTalkInBattleConditionData lsCondition in lsInfo.subConditionList)
				{
					info.SubConditionList.Add(ConvertToConditionData(lsCondition));
				}
			}
			if (lsInfo.contentsList != null)
			{
				foreach (LSTalkInBattleContentsData lsContents in lsInfo.contentsList)
				{
					TalkInBattleContentsData contents = new TalkInBattleContentsData();
					contents.text = lsContents.text;
					contents.voiceFileName = lsContents.voiceFileName;
					contents.imgFileName = lsContents.imgFileName;
					contents.imgFilePath = lsContents.imgFilePath;
					contents.infoImgFileName = lsContents.infoImgFileName;
					contents.infoImgFilePath = lsContents.infoImgFilePath;
					contents.infoText = lsContents.infoText;
					contents.infoTitle = lsContents.infoTitle;
					info.ContentsList.Add(contents);
				}
			}
			InfoList.Add(info);
		}
	}

	TalkInBattleConditionData ConvertToConditionData(LSTalkInBattleConditionData lsCondition)
	{
		if (lsCondition == null)
		{
			return null;
		}
		TalkInBattleConditionData condition = new TalkInBattleConditionData();
		condition.type = lsCondition.type;
		condition.value = lsCondition.value;
		return condition;
	}

	public static string GetImagePath(string fileName)
	{
		return string.IsNullOrEmpty(fileName) ? string.Empty : string.Format(IMAGE_PATH_FORMAT, fileName);
	}

	/// <summary>
	/// ダウンロードした画像 (ファイル名で引く)
	/// </summary>
	public void AddTexture(Texture2D texture)
	{
		if (texture != null)
		{
			m_textureDict[texture.name] = texture;
		}
	}

	public Texture2D GetTexture(string fileName)
	{
		Texture2D texture = null;
		if (fileName != null)
		{
			m_textureDict.TryGetValue(fileName, out texture);
		}
		return texture;
	}

	public void Release()
	{
		foreach (Texture2D texture in m_textureDict.Values)
		{
			Object.Destroy(texture);
		}
		m_textureDict.Clear();
	}

	public override bool validateData()
	{
		return true;
	}
}

/// <summary>
/// 戦闘中の会話1つ分
/// </summary>
public class TalkInBattleInfoData : AbstractData
{
	public int id;
	public int[] ignoreIds;						// 読んだら既読にする会話ID
	public bool isRead;
	public string spFlg = string.Empty;
	public float delay;
	public TalkInBattleConditionData mainConditionData;
	public List<TalkInBattleConditionData> SubConditionList = new List<TalkInBattleConditionData>();
	public List<TalkInBattleContentsData> ContentsList = new List<TalkInBattleContentsData>();

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id", 0);
		ignoreIds = jsonObject.HasField("ignoreIds") ? jsonObject.GetIntArray("ignoreIds") : null;
		isRead = false;
		spFlg = getJsonStrField(jsonObject, "spFlg");
		delay = getJsonFloatField(jsonObject, "delay", 0f);
		if (jsonObject.HasField("cond"))
		{
			mainConditionData = new TalkInBattleConditionData();
			mainConditionData.json2Data(jsonObject.GetField("cond"));
		}
		SubConditionList = getJsonListField<TalkInBattleConditionData>(jsonObject, "subCond");
		ContentsList = getJsonListField<TalkInBattleContentsData>(jsonObject, "contents");
	}

	public override bool validateData()
	{
		return id > 0;
	}
}

/// <summary>
/// 会話の条件 (type と value)
/// </summary>
public class TalkInBattleConditionData : AbstractData
{
	public int type;
	public string value = string.Empty;

	public override void json2Data(JSONObject jsonObject)
	{
		type = getJsonIntField(jsonObject, "type", 0);
		value = getJsonStrField(jsonObject, "value");
	}

	public override bool validateData()
	{
		return true;
	}
}

/// <summary>
/// 会話の中身
/// </summary>
public class TalkInBattleContentsData : AbstractData
{
	public string text = string.Empty;
	public string voiceFileName = string.Empty;
	public string imgFileName = string.Empty;
	public string imgFilePath = string.Empty;
	public string infoImgFileName = string.Empty;
	public string infoImgFilePath = string.Empty;
	public string infoText = string.Empty;
	public string infoTitle = string.Empty;

	public override void json2Data(JSONObject jsonObject)
	{
		text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"), true);
		voiceFileName = getJsonStrField(jsonObject, "voice");
		imgFileName = getJsonStrField(jsonObject, "img");
		imgFilePath = TalkInBattleData.GetImagePath(imgFileName);
		infoImgFileName = getJsonStrField(jsonObject, "infoImg");
		infoImgFilePath = TalkInBattleData.GetImagePath(infoImgFileName);
		infoText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "infoText"), true);
		infoTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "infoTitle"));
	}

	public override bool validateData()
	{
		return true;
	}
}
