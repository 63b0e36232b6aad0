/*
 * Parses a cooperative defence battle result from JSON: the player ranking, team accuracy, point
 * breakdown, overall order, banner names, point-reward tiers and MVP medal data. json2Data is the
 * entry point. It fills the public fields, passes the rematch and MVP flags to the GameManager
 * singleton, and fills iconResData's icon-file and name tables keyed by reward bit.
 * LoadMVPTextureASync can then run as a coroutine to download those icons, after which
 * GetMvpTexture and GetMvpName look them up by bit index. The static helpers decode a reward bit
 * field.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/**
 * 共闘防衛ランキングデータ
 * 追加情報のあるレイドデータ.
 */
public class DefenceDamageRankingData : AbstractData
{
	/*
	* ランキングのリストを返却する
	*/
	private const string RANKING = "ranking";
	
	/*
	* ポイント
	*/
	private const string POINT = "pt";
	
	/*
	* メンバーID
	*/
	private const string MEMBER_ID = "mi";
	
	/*
	* 順位
	*/
	private const string RANK = "rank";
	
	/*
	* チームとしての正答率
	*/
	private const string TEAM_ACCURACY_RATE = "cr";
	
	/*
	* 報酬ビット
	*/
	private const string REWARD = "evBtRwd";

	/*
	 * MVPの獲得バナーファイル名
	 */
	private const string MVP_ICON = "mvpIcon";

	/*
	 * MVPの獲得バナーファイル名
	 */
	private const string MVP_REWARD_ICON = "rewardIcon";

	/*
	 * MVPのタイトル
	 */
	private const string MVP_NAME = "rewardName";

	/*
	 * 獲得ポイント
	 */
	private const string GET_POINT = "getPt";

	/*
	 * 総獲得ポイント
	 */
	private const string TOTAL_POINT = "totalPt";

	/*
	 * 順位
	 */
	private const string ORDER = "order";

	/*
	 * 順位状態
	 */
	private const string ORDER_STATUS = "orderSt";

	/*
	 * 上位順位
	 */
	private const string UP_ORDER = "upOrder";

	/*
	 * 現在時刻
	 */
	private const string NOW_TIME = "nowTime";

	/*
	 * 締切時刻
	 */
	private const string END_DATE = "endDate";

	/*
	 * ランキング用バナー
	 */
	private const string RANKING_BANNER_IMG = "rankbannerImg";

	/*
	 * 報酬用バナー
	 */
	private const string REWARD_BANNER_IMG = "rewardBannerImg";

	/*
	 * 基本ポイント
	 */
	private const string BASE_POINT = "dbpt";
	
	/*
	 * チームポイント
	 */
	private const string TEAM_POINT = "tcrpt";
	
	/*
	 * クイックポイント
	 */
	private const string QUICK_ANSWER_POINT = "qarpt";
	
	/*
	 * MVPポイント
	 */
	private const string MVP_POINT = "mvppt";
	
	/*
	 * 再戦ボタン用フラグ
	 */
	private const string IS_AGAIN = "isAgn";
	
	/*
	 * 生死フラグ.
	 */
	private readonly string IS_ALIVE = "ial";
	
	/*
	 * チームとしての正答率
	 */
	public int teamAccuracyRate = 0;

	/*
	 * 今回の貢献度
	 */
	public int getPoint;

	/*
	 * 総合貢献度
	 */
	public int totalPoint;

	/*
	 * 総合順位
	 */
	public int order;

	/*
	 * 総合順位状態
	 */
	public int orderStatus;


	/*
	 * 上位順位
	 */
	public int upOrder;

	/*
	 * 現在時刻
	 */
	public DateTime nowTime;

	/*
	 * 締切時刻文字列
	 */
	public string endDate;

	/*
	 * ランキング用バナー
	 */
	public string rankingBannerImg = string.Empty;

	/*
	 * 報酬用バナー
	 */
	public string rewardBannerImg = string.Empty;

	/*
	 * 基本ポイント
	 */
	public int basePoint = 0;
	
	/*
	 * チームポイント
	 */
	public int teamPoint = 0;
	
	/*
	 * クイックポイント
	 */
	public int quickAnswerPoint = 0;
	
	/*
	 * MVPポイント
	 */
	public int mvpPoint = 0;

	/*
	 * ボーナスポイント
	 */
	public int bonusPoint = 0;
	
	/*
	 * 報酬ビット
	 */
	public int reward = 0;
	
	/*
	 * 各プレイヤーごとの情報が格納されたリスト格納
	 */
	public List<RankingData> rankingList = new List<RankingData>();

	/// <summary>
	/// Point-reward tiers from "psnlRwd", sorted by ascending nextPoint once parsing finishes.
	/// </summary>
	public List<RewardData> rewardList = new List<RewardData>();

	/*
	 * MVPの獲得メダル用アイコン
	 */
	public List<MedalRewardIconData> rewardIconList = new List<MedalRewardIconData>();

	/*
	* MVP関連の画像保持データ
	*/
	public MvpIconResourceData iconResData = new MvpIconResourceData();

	//------------------------------
	// コンストラクタ
	//------------------------------
	public DefenceDamageRankingData()
	{
	}

	//------------------------------
	// データ設定処理
	//------------------------------

	//------------------------------
	public override void json2Data( JSONObject jsonObject )
	{

		// When "ranking" exists, each array element becomes one RankingData, and missing fields
		// default to 0, so an entry without "ial" is not alive. Entries are appended to
		// rankingList, which this method does not clear first.
		JSONObject ranking_list = jsonObject.GetField(RANKING);
		if (ranking_list != null) {
			ArrayList ranking_jsonList = ranking_list.list;
			for (int index = 0; index < ranking_jsonList.Count; index ++) {
				JSONObject field_json = (JSONObject)ranking_jsonList [index];
				RankingData field_data = new RankingData ();
				field_data.point = getJsonFloatField (field_json, POINT, 0);
				field_data.memberID = getJsonLongField (field_json, MEMBER_ID, 0);
				field_data.ranking = getJsonIntField (field_json, RANK, 0);
				field_data.rewardBits = getJsonIntField (field_json, REWARD, 0);
				int is_alive = getJsonIntField (field_json, IS_ALIVE, 0);
				field_data.isAlive = (is_alive == 0 ? false : true);
				rankingList.Add (field_data);

			}
		} else {
			// Without a "ranking" field the list gets one all-zero entry, so it never ends up
			// empty after parsing.
			RankingData field_data = new RankingData ();
			field_data.point = 0;
			field_data.memberID = 0;
			field_data.ranking = 0;
			field_data.rewardBits = 0;
			field_data.isAlive = false;
			rankingList.Add(field_data);

		}

		//ランキング順
		rankingList.Sort( delegate(RankingData x, RankingData y) {
			// Ascending by rank: entries ranked 3, 1, 2 become 1, 2, 3, and the placeholder's rank
			// 0 sorts first.
			return x.ranking - y.ranking;
		});


		teamAccuracyRate = getJsonIntField(jsonObject, TEAM_ACCURACY_RATE, 0);
		// The "evBtRwd" key read inside each ranking entry above is read here again from the
		// top-level object.
		reward = getJsonIntField(jsonObject, REWARD, 0);

		{//ゲームマネージャーに再戦フラグセット
			// Only exactly 1 enables the rematch flag; a missing key or any other number sends
			// false to the GameManager singleton.
			bool is_again = (getJsonIntField(jsonObject, IS_AGAIN, 0) == 1);
			EL_Singleton<GameManager>.GetInstance().SetRaidAgainFlag(is_again);
		}

		// Without "mvpOn", SetRaidMvpFlag is not called at all.
		if ( jsonObject.HasField("mvpOn") ) {
			int is_mvp_on = getJsonIntField(jsonObject, "mvpOn", 0);
			EL_Singleton<GameManager>.GetInstance().SetRaidMvpFlag(is_mvp_on);
		}

		// Clearing first makes the icon and name tables reflect only this JSON; without "mvpIcon"
		// they stay empty, and LoadMVPTextureASync then completes at once.
		iconResData.Cleanup();
		if(jsonObject.HasField(MVP_ICON))
		{
			JSONObject icon_list = jsonObject.GetField(MVP_ICON);
			
			// Keys of "rewardIcon" and "rewardName" are parsed with UInt64.Parse, so a non-numeric
			// key throws and stops parsing. ".png" is appended to each icon name, and the first
			// value stored for a key is kept.
			JSONObject icon_res_list = icon_list.GetField(MVP_REWARD_ICON);
			foreach (string key in icon_res_list.keys)
			{
				string _iconname = icon_res_list.GetString(key,string.Empty);
				if (!iconResData.mvpIconDic.ContainsKey(UInt64.Parse(key))) {
					iconResData.mvpIconDic.Add (UInt64.Parse(key),_iconname + ".png");
				}
			}
			JSONObject name_list = icon_list.GetField (MVP_NAME);
			foreach (string key in name_list.keys)
			{
				string text = convertJSONUnicode2UTF8WithoutEncoding(name_list.GetString(key,string.Empty),false);
				if(!iconResData.mvpNameDic.ContainsKey(UInt64.Parse(key)))
				{
					iconResData.mvpNameDic.Add (UInt64.Parse(key),text);
				}
			}
		}
		
		getPoint = getJsonIntField(jsonObject, GET_POINT, 0);
		totalPoint = getJsonIntField(jsonObject, TOTAL_POINT, 0);
		order = getJsonIntField(jsonObject, ORDER, 0);
		orderStatus = getJsonIntField(jsonObject, ORDER_STATUS, 0);
		upOrder = getJsonIntField(jsonObject, UP_ORDER, 0);
		{
			// nowTime changes only when the field parses to a date; otherwise it keeps its
			// previous value, initially DateTime's default.
			DateTime? now_time = getJsonDateTime(jsonObject, NOW_TIME);
			if (now_time.HasValue)
			{
				this.nowTime = now_time.Value;
			}
		}
		endDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, END_DATE),false);
		rankingBannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, RANKING_BANNER_IMG),false);
		rewardBannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, REWARD_BANNER_IMG),false);
		basePoint = getJsonIntField(jsonObject, BASE_POINT, 0);
		teamPoint = getJsonIntField(jsonObject, TEAM_POINT, 0);
		quickAnswerPoint = getJsonIntField(jsonObject, QUICK_ANSWER_POINT, 0);
		mvpPoint = getJsonIntField(jsonObject, MVP_POINT, 0);
		// bonusPoint is derived rather than read: a quick point of 30 plus an MVP point of 50
		// gives 80. basePoint and teamPoint are not included.
		bonusPoint = quickAnswerPoint + mvpPoint;

		// Each tier parses itself through RewardData.json2Data. Sorting by nextPoint turns tiers
		// at 500, 100, 300 into 100, 300, 500.
		if(jsonObject.HasField("psnlRwd")) {
			var reward_obj = jsonObject.GetField("psnlRwd");
			foreach (JSONObject json in reward_obj.list) {
				RewardData field_data = new RewardData ();
				field_data.json2Data (json);
				rewardList.Add (field_data);
			}
			//次報酬ポイント順
			rewardList.Sort( delegate(RewardData a, RewardData b) {
				return a.nextPoint - b.nextPoint;
			});
		}

		if (jsonObject.HasField("icnRwd")) {//MVP対象に対して渡される情報
			var reward_obj = jsonObject.GetField("icnRwd");
			foreach (JSONObject json in reward_obj.list)
			{
				MedalRewardIconData field_data = new MedalRewardIconData();
				field_data.json2Data(json);
				rewardIconList.Add(field_data);
			}
		}
	}

	/// <summary>
	/// 行動結果のプリントデバック
	/// </summary>
	public void PrintData()
	{
	}

	/*
	 * データの妥当性チェック
	 */
	public override bool validateData(){
		return true;
	}

	/// <summary>
	/// Tests nine mask bits in ascending order and adds the index-valued member for each bit that
	/// is set. The team-accuracy and answer-time bits (1 &lt;&lt; 4, 1 &lt;&lt; 5) are ignored.
	/// Example: bits 9 (binary 1001) yields RWD_FAST_MVP and RWD_DAMAGE_MVP.
	/// </summary>
	public static List<RewardBit> GetRewardBitsList(int bits)
	{
		List<RewardBit> rewardbit_list_ = new List<RewardBit>();
		if ((bits & (int)RewardBit.RWD_BIT_FAST_MVP) != 0) rewardbit_list_.Add(RewardBit.RWD_FAST_MVP);
		if ((bits & (int)RewardBit.RWD_BIT_SINGLE_MVP) != 0) rewardbit_list_.Add(RewardBit.RWD_SINGLE_MVP);
		if ((bits & (int)RewardBit.RWD_BIT_HEAL_MVP) != 0) rewardbit_list_.Add(RewardBit.RWD_HEAL_MVP);
		if ((bits & (int)RewardBit.RWD_BIT_DAMAGE_MVP) != 0) rewardbit_list_.Add(RewardBit.RWD_DAMAGE_MVP);
		if ((bits & (int)RewardBit.RWD_BIT_SUPPORT_MVP) != 0) rewardbit_list_.Add(RewardBit.RWD_SUPPORT_MVP);
		if ((bits & (int)RewardBit.RWD_BIT_ASSIST_MVP) != 0) rewardbit_list_.Add(RewardBit.RWD_ASSIST_MVP);
		if ((bits & (int)RewardBit.RWD_BIT_FAST2_MVP) != 0) rewardbit_list_.Add(RewardBit.RWD_FAST2_MVP);
		if ((bits & (int)RewardBit.RWD_BIT_QUIZ_MASTER) != 0) rewardbit_list_.Add(RewardBit.RWD_QUIZ_MASTER);
		if ((bits & (int)RewardBit.RWD_BIT_PERFECT_MVP) != 0) rewardbit_list_.Add(RewardBit.RWD_PERFECT_MVP);
		return rewardbit_list_;
	}

	/// <summary>
	/// Checks the same nine bits as GetRewardBitsList, so the result equals that list's length.
	/// 0x30 (team accuracy and answer time only) counts 0, and 0x209 counts 3.
	/// </summary>
	public static int GetRewardBitsCount(int bits)
	{
		int cnt = 0;
		if ((bits & (int)RewardBit.RWD_BIT_FAST_MVP) != 0) cnt ++;
		if ((bits & (int)RewardBit.RWD_BIT_SINGLE_MVP) != 0) cnt ++;
		if ((bits & (int)RewardBit.RWD_BIT_HEAL_MVP) != 0) cnt ++;
		if ((bits & (int)RewardBit.RWD_BIT_DAMAGE_MVP) != 0) cnt ++;
		if ((bits & (int)RewardBit.RWD_BIT_SUPPORT_MVP) != 0) cnt ++;
		if ((bits & (int)RewardBit.RWD_BIT_ASSIST_MVP) != 0) cnt ++;
		if ((bits & (int)RewardBit.RWD_BIT_FAST2_MVP) != 0) cnt ++;
		if ((bits & (int)RewardBit.RWD_BIT_QUIZ_MASTER) != 0) cnt ++;
		if ((bits & (int)RewardBit.RWD_BIT_PERFECT_MVP) != 0) cnt ++;
		return cnt;
	}

	/// <summary>
	/// PT報酬情報
	/// </summary>
	public class RewardData : AbstractData {
		//報酬ポイント下限
		public int beforePoint;
		//次報酬ポイント
		public int nextPoint;
		//報酬タイプ
		public int rewardType;
		//報酬テキスト
		public string rewardText;
		//カードデータ
		public CardData cardData;

		// フィールドをパースする
		public override void json2Data (JSONObject jsonObject)
		{
			// Missing point bounds and type code default to 0; the text is unescaped.
			beforePoint = getJsonIntField(jsonObject, "bfrPt", 0);
			nextPoint = getJsonIntField(jsonObject, "nxtPt", 0);
			rewardType = getJsonIntField(jsonObject, "tp", 0);
			rewardText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "txt"), false);
			
			// A card is parsed only for type 3 with a "card" field. isCard still returns true for
			// type 3 without one, and cardData then stays null.
			if (rewardType == 3 && jsonObject.HasField ("card")) {
				cardData = new CardData();
				cardData.json2CardData(jsonObject.GetField("card"), false);
			}
		}

		public bool isCard() {
			return (rewardType == 3);
		}

		public override bool validateData() {
			return true;
		}
	}

	/*
	 * プレイヤー1人ごとのデータ格納
	 */
	public class RankingData
	{
		/// <summary>
		/// Points arrive as a float, unlike the outer class's int point fields; ranking is the key
		/// the list is sorted by.
		/// </summary>
		public float point;
		public long memberID;
		public int ranking;
		public int rewardBits;
		public bool isAlive;
	}
	
	/*
	 * MVP演出用のアイコン情報
	 */
	public class MvpIconResourceData
	{
		public string baseTexName;
		/// <summary>
		/// The icon and name tables share reward-bit keys. GetMvpTexture and GetMvpName match a key
		/// only when it equals 1 &lt;&lt; type, so only single-bit keys are ever returned.
		/// </summary>
		public Dictionary<ulong,string> mvpIconDic = new Dictionary<ulong, string>();
		public Dictionary<ulong,string> mvpNameDic = new Dictionary<ulong, string>();
		/// <summary>
		/// Filled only by LoadMVPTextureASync, which clears it at the start of each load.
		/// </summary>
		public Dictionary<ulong,Texture2D> mvpTextureDic = new Dictionary<ulong, Texture2D>();

		public MvpIconResourceData()
		{

		}


		/// <summary>
		/// json2Data calls this before refilling the icon and name tables.
		/// </summary>
		public void Cleanup() {
			baseTexName = string.Empty;
			mvpIconDic.Clear();
			mvpNameDic.Clear();
			mvpTextureDic.Clear();
		}

		/// <summary>
		/// Coroutine. With no icons it invokes onComplete at once and ends. Otherwise it builds
		/// "coopraid/mvpIcon/&lt;name&gt;" paths for non-empty names, requests them in one batch,
		/// and yields each frame until the callback sets isFinish. onComplete runs after both
		/// success and failure.
		/// </summary>
		public IEnumerator LoadMVPTextureASync(Action onComplete) {
			if (mvpIconDic == null || mvpIconDic.Count <= 0) 
			{// 対象が無ければ終了
				if (onComplete != null) onComplete.Invoke();
				yield break;
			}
			
			bool isFinish = false;
			
			string[] path_array = new string[mvpIconDic.Count];
			int count = 0;
			foreach (ulong key in mvpIconDic.Keys) {

				string icon_name;
				mvpIconDic.TryGetValue(key, out icon_name);
				if (icon_name != null && icon_name.Length > 0) {
					path_array[count] = "coopraid/mvpIcon/" + icon_name;
					count++;
				}
			}
			mvpTextureDic.Clear();

			NetworkRequestManager.GetInstance().requestImagesByPath(path_array,
				delegate(int result, Texture2D[] textureArray)
				{
					// A negative result ends the wait and leaves mvpTextureDic empty.
					if (result < 0)
					{
						// failed to download icon data
						isFinish = true;
						return;
					}
					
					// Each texture goes to the first key whose stored name, including ".png",
					// appears in the texture's name; a key that already holds a texture keeps its
					// first one.
					foreach (Texture2D texture in textureArray) 
					{
						foreach (ulong key in mvpIconDic.Keys) {
							string icon_name;
							mvpIconDic.TryGetValue(key, out icon_name);

							if (texture.name.Contains(icon_name)) {
								if (!mvpTextureDic.ContainsKey (key)) {
									mvpTextureDic.Add (key, texture);
								}
								break;
							}
						}
					}
					
					isFinish = true;
				}, 0, false
			);

			while (!isFinish) yield return 0;
		
			if (onComplete != null) onComplete.Invoke();

		}
	
		/// <summary>
		/// Returns the texture under key 1 &lt;&lt; type, or null when none exists; for example,
		/// type 3 looks up key 8.
		/// </summary>
		public Texture2D GetMvpTexture( int type )
		{
			Texture2D iconImage = null;
			var mask = (1 << type);
			
			foreach( ulong key in mvpTextureDic.Keys )
			{
				if (key == (ulong)mask) {
					mvpTextureDic.TryGetValue( key, out iconImage );
					break;
				}
			}
			
			return iconImage;
		}
		
		/// <summary>
		/// Same lookup as GetMvpTexture over the name table, returning string.Empty when no key
		/// matches.
		/// </summary>
		public string GetMvpName( int type )
		{
			string text = string.Empty;
			var mask = (1 << type);
			
			foreach( ulong key in mvpNameDic.Keys )
			{
				if (key == (ulong)mask) {
					mvpNameDic.TryGetValue( key, out text );
					break;
				}
			}
			
			return text;
		}
	}
	
	/*
	 * MVP演出用の獲得メダルアイコンのタイプ
	 */
	public class MedalRewardIconData : AbstractData
	{
		// パース済み情報
		
		public MVP_TYPE mvpType = MVP_TYPE.NONE;
		public Consts.REWARD_DISP_TYPE rewardType;
		public string texName = string.Empty;	// テクスチャの名前
		public int mainAttr = -1;	// 主属性: enum Attr
		public int subAttr = -1;	// 副属性: enum Attr
		public int rarity = -1;	// レアリティ
		
		/// <summary>
		/// フィールドをパースする
		/// </summary>
		public override void json2Data(JSONObject jsonObject)
		{
			// A missing "bit" gives -1, which is MVP_TYPE.NONE. rewardType reads the outer POINT
			// key, "pt".
			mvpType = (MVP_TYPE)jsonObject.GetInt("bit", -1);
			rewardType = (Consts.REWARD_DISP_TYPE)jsonObject.GetInt(POINT, 0);
			// Card display fields come from the nested "card" object. Without it they are reset,
			// with rarity set to 0 rather than its initial -1.
			if (jsonObject.HasField("card") ) {
				JSONObject cardJson = jsonObject.GetField("card");
				texName = cardJson.GetString("ab", string.Empty);
				mainAttr = cardJson.GetInt ("d", -1);
				subAttr = cardJson.GetInt ("bd", -1);
				rarity = cardJson.GetInt ("c", 0);
			} else {
				texName = string.Empty;
				mainAttr = -1;
				subAttr = -1;
				rarity = 0;
			}
		}
		
		/// <summary>
		/// データの妥当性チェック
		/// </summary>
		public override bool validateData()
		{
			return true;
		}
	}

	/// <summary>
	/// リボン獲得条件enum
	/// </summary>
	public enum MVP_TYPE
	{	
		// 何もとっていない
		NONE = -1,	

		/// <summary>
		/// Later members count up from 1, so HEALER is 2 and PERFECT is 9.
		/// </summary>
		ATTACKER = 1,
		HEALER,
		INTELLIGENT,
		SPEED,
		SUPPORT,
		ASSIST,
		SPEED2,
		QUIZMASTER,
		PERFECT,
		MAX = 6,
	}

	/// <summary>
	/// 報酬bitリスト enum
	/// </summary>
	public enum RewardBit
	{
		/// <summary>
		/// The first block holds bit indexes 0 to 10, and the second holds the matching masks, 1
		/// &lt;&lt; index. RWD_MAX follows index 10, so it equals 11.
		/// </summary>
		RWD_FAST_MVP		= 0,
		RWD_SINGLE_MVP		= 1,
		RWD_HEAL_MVP		= 2,
		RWD_DAMAGE_MVP		= 3,
		RWD_TEAM_ACC		= 4,
		RWD_ANSWER_TIME		= 5,
		RWD_SUPPORT_MVP		= 6,
		RWD_ASSIST_MVP		= 7,
		RWD_FAST2_MVP		= 8,
		RWD_QUIZ_MASTER		= 9,
		RWD_PERFECT_MVP		= 10,
		RWD_MAX,
		RWD_BIT_FAST_MVP	= (1 << 0),
		RWD_BIT_SINGLE_MVP	= (1 << 1),
		RWD_BIT_HEAL_MVP	= (1 << 2),
		RWD_BIT_DAMAGE_MVP	= (1 << 3),
		RWD_BIT_TEAM_ACC	= (1 << 4),
		RWD_BIT_ANSWER_TIME = (1 << 5),
		RWD_BIT_SUPPORT_MVP = (1 << 6),
		RWD_BIT_ASSIST_MVP	= (1 << 7),
		RWD_BIT_FAST2_MVP	= (1 << 8),
		RWD_BIT_QUIZ_MASTER = (1 << 9),
		RWD_BIT_PERFECT_MVP	= (1 << 10),
	}
}
