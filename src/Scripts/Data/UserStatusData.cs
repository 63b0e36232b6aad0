using System;
using UnityEngine;

/**
 *  ユーザーステータス (レスポンスの "UserStatus")
 **/
public class UserStatusData : AbstractData
{
	/** クイズジャンル選択(ビット) */
	[Flags]
	public enum SELECT_GENRE_BIT
	{
		OFF			= 0,
		Geinou		= 1 << 0,	// 芸能
		Anime		= 1 << 1,	// アニメ
		Bunkei		= 1 << 2,	// 文系
		Rikei		= 1 << 3,	// 理系
		Seikatu		= 1 << 4,	// 生活
		Sports		= 1 << 5,	// スポーツ
		English		= 1 << 6,	// 英語
		Calculation	= 1 << 7,	// 計算
		News		= 1 << 8,	// ニュース
	}

	/** 素材ボックス振り分け */
	public enum MATERIALBOX_STATUS
	{
		DISABLE = 0,
		CARDBOXHAVEPRIORITY,		// カードボックス優先
		MATERIALBOXHAVEPRIORITY,	// 素材ボックス優先
	}

	/** フォローブロック */
	public enum FOLLOW_BLOCK_STATUS
	{
		DISABLE = -1,
		NOTBLOCK = 0,
		BLOCK = 1,
	}

	/** 全エリア開放 */
	public enum RELEASE_ALLAREA_STATUS
	{
		DISABLE = -1,
		OFF = 0,
		ON = 1,
	}

	/** 同名進化素材の振り分け */
	public enum SAME_EVOL_MATERIAL_ALLOCATION_STATUS
	{
		DISABLE = -1,
		OFF = 0,
		ON = 1,
	}

	/** ワールド2の表示 */
	public enum VISIABLE_WORLD_STATUS
	{
		OFF = 0,
		ON = 1,
	}

	/** プレゼントボックスの移行状況 */
	public enum PresentBoxMigrateStatus
	{
		NotStart = 0,
		Start,
		Moving,
		Complete,
	}

	/** 初期のジャンル選択(計算、英語、ニュース以外) */
	public const SELECT_GENRE_BIT DEFAULT_SELECT_GENRE = SELECT_GENRE_BIT.Bunkei | SELECT_GENRE_BIT.Rikei | SELECT_GENRE_BIT.Seikatu | SELECT_GENRE_BIT.Sports | SELECT_GENRE_BIT.Geinou | SELECT_GENRE_BIT.Anime;

	/** クリスタル使用：行動力(MP)回復 */
	public const int CRYSTAL_EXCHANGE_TO_MP = 3;

	public const string USER_ID = "userId";
	public const string NAME = "name";
	public const string LEVEL = "level";
	public const string EXP = "exp";
	public const string MAX_EXP = "maxExp";
	public const string NOW_LEVEL_START_EXP = "lvStartExp";
	public const string MONEY = "money";
	public const string CRYSTAL = "crystal";
	public const string POINT = "point";
	public const string ACTION = "action";
	public const string ACTION_MAX = "actionMax";
	public const string ACTION_RECOVER_TIME = "actionTime";
	public const string REFRESH_TIME = "refreshTime";
	public const string NOW_TIME = "nowTime";
	public const string MAX_CARD = "maxCard";
	public const string NOW_CARD = "nowCard";
	public const string PRESENT_NUM = "presentNum";
	public const string MESSAGE_NUM = "messageNum";
	public const string TUTORIAL_ID = "tutorialId";
	public const string COMMENT = "appealComment";
	public const string MATERIALBOX_STATUS_KEY = "mtralBoxStatus";
	public const string FOLLOW_BLOCK_STATUS_KEY = "fwblkStatus";
	public const string RELEASE_ALLAREA_STATUS_KEY = "alAraOpn";
	public const string SELECT_GENRE = "choiceQuizGenre";
	public const string SAME_EVOL_MATERIAL_ALLOCATION = "smEvlMtrlBox";
	public const string VISIABLE_WORLD2 = "vsblWorld2";
	public const string GUILD_RANK = "guildRank";
	public const string RANK_NAME = "rankName";
	public const string AGE_LIMIT_OVER = "ageLimitOver";
	public const string PARENT_STATUS = "parentStatus";

	/** ユーザーID */
	public int userId;
	/** プレイヤー名 */
	public string name = string.Empty;
	/** アピールコメント */
	public string appealComment = string.Empty;
	/** レベル */
	public int level;
	/** 経験値 */
	public int exp;
	/** 次のレベルまでの経験値 */
	public int maxExp;
	/** 現在のレベルの開始経験値 */
	public int nowLevelStartExp;
	/** ゴールド */
	public int money;
	/** クリスタル */
	public int crystal;
	/** フレンドポイント */
	public int point;
	/** 行動力(MP) */
	public int action;
	/** 最大行動力 */
	public int actionMax;
	/** 行動力が1回復する秒数 */
	public int actionRecoverTime;
	/** 行動力を計算した時刻 */
	public DateTime refreshTime = DateTime.Now;
	/** サーバー時刻 */
	public DateTime nowTime = DateTime.Now;
	/** カード所持上限 */
	public int maxCard;
	/** カード所持数 */
	public int nowCard;
	/** プレゼント数 */
	public int presentNum;
	/** メッセージ数 */
	public int messageNum;
	/** チュートリアル進行 */
	public int tutorialId;
	public MATERIALBOX_STATUS materialBoxStatus = MATERIALBOX_STATUS.DISABLE;
	public FOLLOW_BLOCK_STATUS followBlockStatus = FOLLOW_BLOCK_STATUS.DISABLE;
	public RELEASE_ALLAREA_STATUS releaseAllAreaStatus = RELEASE_ALLAREA_STATUS.DISABLE;
	public SAME_EVOL_MATERIAL_ALLOCATION_STATUS sameEvolMaterialAllocationStatus = SAME_EVOL_MATERIAL_ALLOCATION_STATUS.DISABLE;
	public SELECT_GENRE_BIT selectGenre = DEFAULT_SELECT_GENRE;
	public VISIABLE_WORLD_STATUS visiableWorld2 = VISIABLE_WORLD_STATUS.OFF;
	/** 団体戦の階級 */
	public int guildRank;
	public string rankName = string.Empty;
	/** 年齢制限 (0:未成年 1:成年 -1:未入力) */
	public int ageLimitOver = -1;
	/** 保護者パスワードを設定しているか */
	public bool parentStatus;

	/** 最後に読んだユーザーステータスのJSON */
	public JSONObject LastUserStatusJSONObject { get; private set; }

	public override void json2Data(JSONObject jsonObject)
	{
		json2User(jsonObject);
	}

	public void json2User(JSONObject jsonObject)
	{
		LastUserStatusJSONObject = jsonObject;

		userId = getJsonIntField(jsonObject, USER_ID, 0);
		name = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, NAME));
		appealComment = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, COMMENT));
		level = getJsonIntField(jsonObject, LEVEL, 0);
		exp = getJsonIntField(jsonObject, EXP, 0);
		maxExp = getJsonIntField(jsonObject, MAX_EXP, 0);
		nowLevelStartExp = getJsonIntField(jsonObject, NOW_LEVEL_START_EXP, 0);
		money = getJsonIntField(jsonObject, MONEY, 0);
		crystal = getJsonIntField(jsonObject, CRYSTAL, 0);
		point = getJsonIntField(jsonObject, POINT, 0);
		action = getJsonIntField(jsonObject, ACTION, 0);
		actionMax = getJsonIntField(jsonObject, ACTION_MAX, 0);
		actionRecoverTime = getJsonIntField(jsonObject, ACTION_RECOVER_TIME, 0);
		maxCard = getJsonIntField(jsonObject, MAX_CARD, 0);
		nowCard = getJsonIntField(jsonObject, NOW_CARD, 0);
		presentNum = getJsonIntField(jsonObject, PRESENT_NUM, 0);
		messageNum = getJsonIntField(jsonObject, MESSAGE_NUM, 0);
		tutorialId = getJsonIntField(jsonObject, TUTORIAL_ID, 0);

		DateTime? now_time = getJsonDateTime(jsonObject, NOW_TIME);
		nowTime = now_time.HasValue ? now_time.Value : DateTime.Now;
		DateTime? refresh_time = getJsonDateTime(jsonObject, REFRESH_TIME);
		refreshTime = refresh_time.HasValue ? refresh_time.Value : nowTime;

		materialBoxStatus = (MATERIALBOX_STATUS)getJsonIntField(jsonObject, MATERIALBOX_STATUS_KEY, (int)MATERIALBOX_STATUS.DISABLE);
		followBlockStatus = (FOLLOW_BLOCK_STATUS)getJsonIntField(jsonObject, FOLLOW_BLOCK_STATUS_KEY, (int)FOLLOW_BLOCK_STATUS.DISABLE);
		releaseAllAreaStatus = (RELEASE_ALLAREA_STATUS)getJsonIntField(jsonObject, RELEASE_ALLAREA_STATUS_KEY, (int)RELEASE_ALLAREA_STATUS.DISABLE);
		sameEvolMaterialAllocationStatus = (SAME_EVOL_MATERIAL_ALLOCATION_STATUS)getJsonIntField(jsonObject, SAME_EVOL_MATERIAL_ALLOCATION, (int)SAME_EVOL_MATERIAL_ALLOCATION_STATUS.DISABLE);
		visiableWorld2 = (VISIABLE_WORLD_STATUS)getJsonIntField(jsonObject, VISIABLE_WORLD2, 0);
		guildRank = getJsonIntField(jsonObject, GUILD_RANK, 0);
		rankName = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, RANK_NAME));
		ageLimitOver = getJsonIntField(jsonObject, AGE_LIMIT_OVER, -1);
		parentStatus = getJsonBoolField(jsonObject, PARENT_STATUS, false);

		// ジャンルはクイズジャンルIDのカンマ区切り
		if (jsonObject != null && jsonObject.HasField(SELECT_GENRE))
		{
			selectGenre = SELECT_GENRE_BIT.OFF;
			foreach (string genre in getJsonStrField(jsonObject, SELECT_GENRE).Split(','))
			{
				int genreNo;
				if (int.TryParse(genre, out genreNo) && Utils.QuizGenre2GenreBit((QuizData.Genre)genreNo) > 0)
				{
					selectGenre |= (SELECT_GENRE_BIT)Utils.QuizGenre2GenreBit((QuizData.Genre)genreNo);
				}
			}
		}
	}

	public override bool validateData()
	{
		return userId > 0;
	}
}
