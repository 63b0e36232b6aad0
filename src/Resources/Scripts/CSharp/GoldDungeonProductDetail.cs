/*
 * Parses the detail view of one gold dungeon product. This covers header fields such as id, logo,
 * sale flag, price and time texts, plus optional child ids, BGM entries, voice entries, event
 * areas, help info and an event help URL. Each optional array stays null when its JSON is missing
 * or empty, so callers must check for null before iterating. BGM entries are sorted by order after
 * parsing, while voices and event areas keep their JSON order. validateData accepts every record.
 */
using System;

public class GoldDungeonProductDetail : AbstractData
{
	/// <summary>
	/// BGM情報
	/// </summary>
	public class BGM
	{
		// 番号
		public int order;
		// 種類
		public SoundManager.BGM asset;
		// バージョン
		public int ver;
	}

	/// <summary>
	/// ボイス情報
	/// </summary>
	public class Voice
	{
		// 番号
		public int order;
		// アセット名
		public string asset;
		// バージョン
		public int ver;
	}

	/// <summary>
	/// 開放先エリア情報
	/// </summary>
	public class Dungeon
	{
		// ID
		public int id;
		// 名前
		public string title;
		// 説明
		public string text;
		// 表示順序
		public int orderNo;
		// ドロアー画像
		public string bannerImg;
		// トップバナー画像
		public string bigBannerImg;
		// イベントタイプ
		public int eventType;
		// 移動先エリアID
		public int eventAreaId;
		// 有効になっているユーザーのリスト（,区切り）
		public string arrayUserId;
		// 最低限必要なバージョン
		public int minVersion;
        // ボタン押下で情報取得するか
        public int isShowButtonFlag;

    }

	/// <summary>
	/// ヘルプ情報
	/// </summary>
	public class Help
	{
		// タイトル
		public string title;
		// URL
		public string url;
	}

	public int id;
	// 有効?
	public bool onsale;
	// 購入に必要な金額
	public int price;
	// いつからいつまで売るかのテキスト
	public string timeInfo;
	// ロゴ名
	public string logo;
	// イベント用、0なら通常
	public int ev;
	// 子供が居る場合のみ
	public int[] child;
	// BGM情報
	public BGM[] bgm;
	// ボイス情報
	public Voice[] voice;
	// キャラクター
	public Dungeon[] eventDungeons;
	// 表示期間のテキスト
	public string limitTimeInfo;
	// ヘルプ情報
	public Help help;
	// 説明文URL
	public string eventHelpUrl;
    //購入ボタン種別(0=リッチのままの旧ボタン,1=ビビットにしたいボタン)(入ってこない場合がある。その場合は 0=旧ボタン 扱いとする)
    public int buyButtonType;

    public GoldDungeonProductDetail ()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		this.id = getJsonIntField(jsonObject, "id", 0);									// ID
		this.logo = getJsonStrField(jsonObject, "logo");								// ロゴ名
		this.onsale = getJsonBoolField(jsonObject, "onsale", false);					// 有効・無効（機能しない)
		this.price = getJsonIntField(jsonObject, "price", 0);							// 価格（イベントの場合は金額表示しない)
		// timeInfo and limitTimeInfo go through the Unicode conversion, while logo is stored as
		// raw text.
		this.timeInfo = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "timeInfo"));				// 販売期間のテキスト
		this.ev = getJsonIntField(jsonObject, "ev", 0);									// イベント用、0なら通常
		this.limitTimeInfo = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "limitTimeInfo"));		// 表示期間

        //購入ボタン種別(0=リッチのままの旧ボタン,1=ビビットにしたいボタン)
        //(入ってこない場合がある。その場合は 0=旧ボタン 扱いとする)
        this.buyButtonType = getJsonIntField(jsonObject, "buybtnType", 0);

        // A missing or empty child array leaves child null rather than an empty array.
        JSONObject childObj = jsonObject.GetField("child");
		if (childObj != null && childObj.list != null && childObj.list.Count > 0)
		{
			this.child = new int[childObj.list.Count];
			for (int i = 0; i < childObj.list.Count; i++)
			{
				// Each entry's numeric value n is cast to int, which drops any fraction, so 12.9
				// becomes 12.
				this.child[i] = (int)((JSONObject)childObj.list[i]).n;
			}
		}

		// BGM
		JSONObject bgmArray = jsonObject.GetField("bgm");
		if (bgmArray != null && bgmArray.list != null && bgmArray.list.Count > 0)
		{
			this.bgm = new BGM[bgmArray.list.Count];
			for (int i = 0; i < bgmArray.list.Count; i++)
			{
				JSONObject bgmObj = (JSONObject)bgmArray.list[i];
				BGM bgm = new BGM();
				bgm.order = getJsonIntField(bgmObj, "order", 0);						// BGM番号
				bgm.asset = (SoundManager.BGM)getJsonIntField(bgmObj, "asset", 0);		// アセット名
				bgm.ver = getJsonIntField(bgmObj, "ver", 0);							// バージョン
				this.bgm[i] = bgm;
			}

			// Sorts ascending by order, so orders 2, 0, 1 become 0, 1, 2; voices below are not
			// sorted.
			Array.Sort(this.bgm, (BGM a, BGM b) =>
			{
				return a.order - b.order;
			});
		}

		// ボイス
		JSONObject voiceArray = jsonObject.GetField("voice");
		if (voiceArray != null && voiceArray.list != null && voiceArray.list.Count > 0)
		{
			this.voice = new Voice[voiceArray.list.Count];
			for (int i = 0; i < voiceArray.list.Count; i++)
			{
				JSONObject voiceObj = (JSONObject)voiceArray.list[i];
				Voice voice = new Voice();
				voice.order = getJsonIntField(voiceObj, "order", 0);					// ボイス番号
				voice.asset = getJsonStrField(voiceObj, "asset");						// アセット名
				voice.ver = getJsonIntField(voiceObj, "ver", 0);						// バージョン
				this.voice[i] = voice;
			}
		}

		// キャラクター
		JSONObject characterObj = jsonObject.GetField("eventDungeons");
		// eventDungeons is a keyed object. Only its values are used, by position, and the keys are
		// ignored, so the array follows the JSON key order.
		if (characterObj != null && characterObj.keys != null)
		{
			int itemNum = characterObj.keys.Count;
			if (itemNum > 0)
			{
				this.eventDungeons = new Dungeon[itemNum];
				for (int i = 0; i < itemNum; i++)
				{
					JSONObject item = (JSONObject)characterObj.list[i];

					Dungeon data = new Dungeon();
					data.id = getJsonIntField(item, "id", 0);							// ID
					data.title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(item, "title"));		// 名前
					data.text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(item, "text"));			// 説明
					data.orderNo = getJsonIntField(item, "orderNo", 0);							// 表示順序
					data.bannerImg = getJsonStrField(item, "bannerImg");						// ドロアー画像
					data.bigBannerImg = getJsonStrField(item, "bigBannerImg");					// トップバナー画像
					data.eventType = getJsonIntField(item, "eventType", 0);						// イベントタイプ
					data.arrayUserId = getJsonStrField(item, "arrayUserId");					// 有効になっているユーザーのリスト（,区切り）
					data.minVersion = getJsonIntField(item, "minVersion", 0);					// 最低限必要なバージョン

                    data.isShowButtonFlag = getJsonIntField(item, "isShowButtonFlag" , 0);		// ボタン押下で情報取得するか

                    this.eventDungeons[i] = data;
				}

			}
		}

        // ヘルプ情報
        JSONObject helpObj = jsonObject.GetField("help");
		// help is built whenever the field has a key list, even an empty one. Otherwise it stays
		// null.
		if (helpObj != null && helpObj.keys != null)
		{
			this.help = new Help();
			this.help.title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(helpObj, "title"));			// タイトル
			// The url is kept raw, unlike the title, which goes through the Unicode conversion.
			this.help.url = getJsonStrField(helpObj, "url");														// URL
		}

		// 説明文URL
		this.eventHelpUrl = getJsonStrField(jsonObject, "eventHelpUrl");
	}

	/// <summary>
	/// 検証
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
