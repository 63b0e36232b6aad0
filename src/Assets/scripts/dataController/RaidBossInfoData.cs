using System.Collections.Generic;
using System.Collections;

// RAIDエリア
public class RaidBossInfo : AbstractData
{
	private const string KEY_BOSS_GROUP = "BossGroup";
	
	public List<BossGroup> groups = new List<BossGroup>();

	public RaidBossInfo()
	{

	}

	// 再定義
	public override void json2Data(JSONObject jsonObj)
	{

		// Read with no presence check, so the BossGroup key must exist in the object.
		ArrayList bosses = jsonObj.GetField(KEY_BOSS_GROUP).list;
		foreach (JSONObject node in bosses)
		{
			BossGroup group = new BossGroup();
			group.json2Data(node);
			groups.Add(group);
		}
	}

	public override bool validateData()
	{
		return true;	}


	// ボスの情報
	public class BossGroup : AbstractData
	{
		private const string KEY_SUBTEXT = "subTxt";
		private const string KEY_TITLE = "title";
		private const string KEY_BOSS_TYPE = "bossType"; //追加
		private const string KEY_BANNER_IMG = "bnrImg"; // バナー画像名
		private const string KEY_TOP_BANNER_IMG = "bnrImg"; // トップページバナーの画像ファイル名
		private const string KEY_ID = "grId";
		private const string KEY_ICON_NAME = "grIcon";
		private const string KEY_ICON_X = "grX";
		private const string KEY_ICON_Y = "grY";
		private const string KEY_VALID_APK_VER = "grApkVer";

		/// <summary>
		/// APK最低バージョン
		/// </summary>
		private const string KEY_APK_MIN_VER = "apkMinVer";
		/// <summary>
		/// The   クエスト.
		/// </summary>
		private const string KEY_QUEST = "Quest";
		/// <summary>
		/// The key effect version.
		/// </summary>
		public const string KEY_EFFECT_VERSION = "efctVer";
		/// <summary>
		/// The speed mode enable.
		/// </summary>
		public const string KEY_SPEED_MODE_ENABLE = "spdUp";
		/// <summary>
		/// The sub text.
		/// </summary>
		// サブtext
		public string subText = string.Empty;
		/// <summary>
		/// The title.
		/// </summary>
		// タイトル
		public string title = string.Empty;
		public int bossType;// 追加


		/// <summary>
		/// バナー画像ファイル名
		/// </summary>
		public string bannerImage = string.Empty;

		/// <summary>
		/// The top banner image.
		/// </summary>
		public string topBannerImage = string.Empty;

		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;

		/// <summary>
		/// The   アイコン名.
		/// </summary>
		public string iconName = string.Empty;

		/// <summary>
		/// The icon x.
		/// </summary>
		public float iconX;

		/// <summary>
		/// The icon y.
		/// </summary>
		public float iconY;

		/// <summary>
		/// The is invalid apk ver.
		/// </summary>
		public bool isInvalidApkVer;

		/// <summary>
		/// The apk minimum version.
		/// </summary>
		public int apkMinVer;

		/// <summary>
		/// スピードモード有効
		/// </summary>
		public bool enableSpeedMode;

		/// <summary>
		/// クエスト
		/// </summary>
		public List<QuestData> quests = new List<QuestData>();


		/// <summary>
		/// ボスグループの初期化
		/// </summary>
		public BossGroup()
		{

		}

		/// <summary>
		/// json2 data.
		/// </summary>
		/// <param name="jsonObject">Json object.</param>
		public override void json2Data(JSONObject jsonObj)
		{

			if (jsonObj.HasField(KEY_SUBTEXT))
			{
				subText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_SUBTEXT));
			}

			if (jsonObj.HasField(KEY_TITLE))
			{
				title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_TITLE));
			}
			if (jsonObj.HasField(KEY_BOSS_TYPE))
			{
				bossType = jsonObj.GetInt(KEY_BOSS_TYPE);
			}

			if (jsonObj.HasField(KEY_BANNER_IMG))
			{
				bannerImage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_BANNER_IMG));
			}

			if (jsonObj.HasField(KEY_TOP_BANNER_IMG))
			{
				topBannerImage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_TOP_BANNER_IMG));
			}

			if (jsonObj.HasField(KEY_ID))
			{
				id = jsonObj.GetInt(KEY_ID);
			}

			if (jsonObj.HasField(KEY_ICON_NAME))
			{
				iconName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_ICON_NAME));
			}

			if (jsonObj.HasField(KEY_ICON_X))
			{
				iconX = jsonObj.GetFloat(KEY_ICON_X);
			}

			if (jsonObj.HasField(KEY_ICON_Y))
			{
				iconY = jsonObj.GetFloat(KEY_ICON_Y);
			}

			if (jsonObj.HasField(KEY_VALID_APK_VER))
			{
				isInvalidApkVer = jsonObj.GetBool(KEY_VALID_APK_VER);
			}

			// 既存のクエストにも互換性が必要なので、JSONにパラがない場合はVerCheckを必ず通るようにする
			int tempApkMinVer = 0;
			if (jsonObj.HasField(KEY_APK_MIN_VER))
			{
				tempApkMinVer = getJsonIntField(jsonObj, KEY_APK_MIN_VER, 0);
			}
			else
			{
				// 常にプレイできるようにする為、レイドではAPKのバージョンを入れとく
				tempApkMinVer = NetworkNative.convertNativeVersionNameToInt();
			}
			//　レイド演出バージョン
			int raidEffectVersion;
			if (jsonObj.HasField(KEY_EFFECT_VERSION))
			{
				raidEffectVersion = getJsonIntField(jsonObj, KEY_EFFECT_VERSION, 0);
			}
			else
			{
				// 常にプレイできるようにする為、レイドではAPKのバージョンを入れとく
				raidEffectVersion = NetworkNative.convertNativeVersionNameToInt();
			}

			// ボスの速度の上限を元に戻すモードか
			enableSpeedMode = jsonObj.GetInt(KEY_SPEED_MODE_ENABLE) != 0;

			// 1bossに複数通常クエストを作れる
			if (jsonObj.HasField(KEY_QUEST))
			{
				// foreach casts each element to QuestData. Every quest of this group gets the same
				// version values and boss id.
				ArrayList questlist = JsonManager.parseJson(KEY_QUEST, jsonObj);
				foreach (QuestData quest in questlist)
				{
					quest.raidApkMinVer = tempApkMinVer;
					quest.raidEffectVersion = raidEffectVersion;
					// Uses the id parsed earlier in this method, so the grId read must stay before
					// this loop.
					quest.raidBossId = id;

					quests.Add(quest);
				}
			}
		}

		/// <summary>
		/// Validates the data.
		/// </summary>
		/// <returns><c>true</c>, if data was validated,valid<c>false</c> otherwise invalid.</returns>
		public override bool validateData()
		{
			return true;
		}
	}
}
