/// <summary>
/// Builds an area descriptor and an array of icon groups from one JSON object. json2Data fills gldD
/// from the "gldD" object and gldGr from the keys and values of the "gldGr" object, and
/// validateData accepts every result.
/// </summary>
public class GoldDungeonGroupList : AbstractData
{
	// キャラエリアの情報
	public Area gldD;
	// 各アイコンの情報
	public Group[] gldGr;

	// 表示状態
	public enum VIEW_STATE
	{
		/// <summary>
		/// UNDEFINED is -1 and NEW is 0, so the implicit values continue as PROGRESS = 1, CLEAR = 2
		/// and COMPLETE = 3; these integers are what Group.viewState holds.
		/// </summary>
		UNDEFINED	= -1,
		NEW			= 0,
		PROGRESS,
		CLEAR,
		COMPLETE,
	}

	/// <summary>
	/// キャラエリアの情報
	/// </summary>
	public class Area
	{
		// 起動アニメ演出有効フラグ
		public bool opAnm;
		// 背景画像
		public string ic;
		public int icv;

		// 初回表示時アニメ有効フラグ
		public bool fstAnm;

		// 背景画像
		public string bg;
		public int bgv;

		// BGM
		public int bgm;
		public int bgmv;

		// 表示サイズ
		public float w;
		public float h;

		// 開放演出アニメーションの画像
		public string opAnmAst;
		public int opAnmAstV;
		// 晶子の新開放演出テキスト
		public string talkText;
		// 晶子の新開放演出画像
		public string talkImg;
        // 晶子の新開放演出サウンド
        public string talkSound;
        // 晶子の新開放演出SE
        public string talkSE;
		// 晶子の新開放UIのタイプ情報
		public int talkUiType;
    }

	/// <summary>
	/// 各アイコンの情報
	/// </summary>
	public class Group
	{
		// グループID
		public int groupID;
		// 座標
		public float x;
		public float y;
		// 画像名
		public string ic;
		// アニメーションID
		public int av;
		// 飛べないときの演出有効
		public bool disable;
		// 表示状態
		public int viewState = (int)VIEW_STATE.UNDEFINED;
	}

	public GoldDungeonGroupList()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		// キャラエリア
		this.gldD = new Area();
		// gldD is replaced by a new Area on every call, so when "gldD" is absent the numeric
		// fields stay 0 and the flags stay false.
		JSONObject objD = jsonObject.GetField("gldD");
		if (objD != null)
		{
			this.gldD.opAnm = getJsonBoolField(objD, "opAnm", false);			// 起動アニメ演出有効フラグ
			this.gldD.ic = getJsonStrField(objD, "ic");							// 背景画像
			this.gldD.icv = getJsonIntField(objD, "icv", 0);					
			this.gldD.fstAnm = getJsonBoolField(objD, "fstAnm", false);			// 初回表示時アニメ有効フラグ
			this.gldD.bg = getJsonStrField(objD, "bg");							// 背景画像（ボード画像）
			this.gldD.bgv = getJsonIntField(objD, "bgv", 0);
			this.gldD.bgm = getJsonIntField(objD, "bgm", 0);					// BGM
			this.gldD.bgmv = getJsonIntField(objD, "bgmv", 0);
			this.gldD.w = getJsonFloatField(objD, "w", 0f);						// 幅
			this.gldD.h = getJsonFloatField(objD, "h", 0f);						// 高さ
			this.gldD.opAnmAst = getJsonStrField(objD, "opAnmAst");				// 開放演出アニメーションの画像
			this.gldD.opAnmAstV = getJsonIntField(objD, "opAnmAstV", 0);
			// Only the four talk fields pass through convertJSONUnicode2UTF8WithoutEncoding; the
			// other string fields are stored as getJsonStrField returns them.
			this.gldD.talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(objD, "talkText"));
			this.gldD.talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(objD, "talkImg"));		// 晶子の新開放演出テキスト画像名
			this.gldD.talkSound = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(objD, "talkSound"));		// 晶子の新開放演出サウンド名
			this.gldD.talkSE = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(objD, "talkSE"));		// 晶子の新開放演出SE名
			this.gldD.talkUiType = getJsonIntField(objD, "talkUiType", 0);	// 晶子の新開放UIのタイプ情報
		}

		// 各アイコン群
		JSONObject objGlr = jsonObject.GetField("gldGr");
		// When "gldGr" is missing or has no keys, gldGr is not reassigned, so on a fresh instance
		// it stays null rather than becoming an empty array.
		if (objGlr != null && objGlr.keys != null && objGlr.keys.Count > 0)
		{
			this.gldGr = new Group[objGlr.keys.Count];
			for (int i = 0; i < objGlr.keys.Count; i++)
			{
				// keys[i] and list[i] are read as a pair, and each key is the text of that group's
				// ID.
				string id = (string)objGlr.keys[i];
				JSONObject element = (JSONObject)objGlr.list[i];

				Group group = new Group();
				// If a key does not parse, TryParse sets groupID to 0; for example, key "12" gives
				// 12 and key "a" gives 0.
				int.TryParse(id, out group.groupID);
				group.x = getJsonFloatField(element, "x", 0f);				// 座標
				group.y = getJsonFloatField(element, "y", 0f);
				group.ic = getJsonStrField(element, "ic");					// 画像名
				group.av = getJsonIntField(element, "av", 0);				// アニメーションID
				group.disable = getJsonBoolField(element, "disable", false);		// 飛べないときの演出有効
				// When viewState is absent the group gets -1, which is VIEW_STATE.UNDEFINED.
				group.viewState = getJsonIntField(element, "viewState", (int)VIEW_STATE.UNDEFINED);		// 表示状態
				this.gldGr[i] = group;
			}
		}
	}


	/// <summary>
	/// 検証
	/// </summary>
	public override bool validateData()
	{
		// No field is checked, so any parsed content passes.
		return true;
	}
}
