/// <summary>
/// Holds one gold dungeon product: its id, a sale flag, a price, time text, an optional voice list,
/// an optional unlocked event area and a client-side view state. json2Data takes the id as a
/// separate argument, because GoldDungeonGroupInfo supplies it from the product's JSON key. It then
/// reads the remaining fields and converts the text fields with
/// convertJSONUnicode2UTF8WithoutEncoding. voice stays null when the voice array is missing or
/// empty, and eventDungeon stays null when absent. viewState falls back to UNDEFINED (-1) when
/// missing. validateData accepts every product.
/// </summary>
public class GoldDungeonProduct : AbstractData
{
	// 表示状態
	public enum VIEW_STATE
	{
		UNDEFINED	= -1,
		NEW			= 0,
		PROGRESS,
		CLEAR,
		COMPLETE,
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
		//イベント最下部のボタンリンク先イベント情報取得フラグ(-1は遷移しない)
		public int isShowButtonFlag;
	}

	public int id;
	// 永続・期間限定のイベントか
	public bool onsale;
	// 期間限定の場合の価格(永続はonsaleがfalse)
	public int price;
	// 期間限定の場合、価格販売期間以下の文言を表示(永続はonsaleがfalse)
	public string timeInfo;
	// 配布したボイスの情報(あれば)
	public Voice[] voice;
	// 開放エリア情報（イベントのみ）
	public Dungeon eventDungeon;
	// クライアント準備、GSにて利用しない
	public int viewState = (int)VIEW_STATE.UNDEFINED;

	public GoldDungeonProduct ()
	{

	}

	public void json2Data(int id, JSONObject jsonObject)
	{
		this.id = id;
		this.onsale = getJsonBoolField(jsonObject, "onsale", false);
		this.price = getJsonIntField(jsonObject, "price", 0);
		this.timeInfo = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "timeInfo"));

		// ボイス
		JSONObject voiceArray = jsonObject.GetField("voice");
		if (voiceArray != null && voiceArray.list != null && voiceArray.list.Count > 0)
		{
			this.voice = new Voice[voiceArray.list.Count];
			for (int i = 0; i < voiceArray.list.Count; i++)
			{
				JSONObject voiceObj = (JSONObject)voiceArray.list[i];
				Voice voice = new Voice();
				voice.order = getJsonIntField(voiceObj, "order", 0);		// 番号
				voice.asset = getJsonStrField(voiceObj, "asset");			// アセット名
				voice.ver = getJsonIntField(voiceObj, "ver", 0);			// バージョン
				this.voice[i] = voice;
			}
		}

		// 開放エリア
		JSONObject eventDungeon = jsonObject.GetField("eventDungeon");
		if (eventDungeon != null)
		{
			this.eventDungeon = new Dungeon();
			this.eventDungeon.id = getJsonIntField(eventDungeon, "id", 0);			// ID
			this.eventDungeon.title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(eventDungeon, "title"));		// 名前
			this.eventDungeon.text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(eventDungeon, "text"));			// 説明
			this.eventDungeon.orderNo = getJsonIntField(eventDungeon, "orderNo", 0);							// 表示順序
			this.eventDungeon.bannerImg = getJsonStrField(eventDungeon, "bannerImg");							// ドロアー画像
			this.eventDungeon.bigBannerImg = getJsonStrField(eventDungeon, "bigBannerImg");						// トップバナー画像
			this.eventDungeon.eventType = getJsonIntField(eventDungeon, "eventType", 0);						// イベントタイプ
			this.eventDungeon.arrayUserId = getJsonStrField(eventDungeon, "arrayUserId");						// 有効になっているユーザーのリスト（,区切り）
			this.eventDungeon.minVersion = getJsonIntField(eventDungeon, "minVersion", 0);						// 最低限必要なバージョン

			this.eventDungeon.isShowButtonFlag = getJsonIntField(eventDungeon, "isShowButtonFlag", 0);			// ボタン押下で情報取得するか
		}

		// クライアント用
		this.viewState = getJsonIntField(jsonObject, "viewState", (int)VIEW_STATE.UNDEFINED);	// 表示状態
	}

	/// <summary>
	/// 検証
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
