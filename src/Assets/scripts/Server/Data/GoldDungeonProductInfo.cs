/*
 * Turns the server's gold dungeon product JSON into three parts: the detail object in gldPd, the
 * recent clear-reward records in userGldPdClr, and the complete card list in gldPdCc. json2Data
 * fills each part only when its key is present and non-empty. A part whose key is absent keeps
 * whatever value it already had. GetTextureList then reads gldPd and userGldPdClr to build the
 * image paths to load, so it returns entries only after json2Data has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoldDungeonProductInfo : AbstractData {

	// 放置ゲームのゴールド還元地下情報
	public GoldDungeonProductDetail gldPd;
	// ユーザーの放置ゲームのゴールドでミッションクリア報酬情報(最新１０件)
	public Reward[] userGldPdClr;
	// コンプリート カード
	public ProductCompleteCard gldPdCc;

	public override void json2Data(JSONObject jsonObject) {
		JSONObject gldPdObj = jsonObject.GetField("gldPd");
		if(gldPdObj != null) {
			gldPd = new GoldDungeonProductDetail();
			gldPd.json2Data(gldPdObj);
		}

		// The reward records arrive as a JSON object, not an array: each key is the record id as a
		// string, and list[i] is the value paired with keys[i], so both are walked by the same
		// index.
		JSONObject userGldPdClrObj = jsonObject.GetField("userGldPdClr");
		if(userGldPdClrObj != null &&
		   userGldPdClrObj.keys != null &&
		   0 < userGldPdClrObj.keys.Count) {

			userGldPdClr = new Reward[userGldPdClrObj.keys.Count];
			for(int i = 0; i < userGldPdClrObj.keys.Count; i++) {
				string key = (string)userGldPdClrObj.keys[i];
				JSONObject valueObj = (JSONObject)userGldPdClrObj.list[i];
				var reward = new Reward();
				// A key that is not an integer leaves id at 0; a key such as "12" gives id 12.
				int.TryParse(key, out reward.id);
				reward.a = getJsonIntField (valueObj, "a", 0);
				reward.u = getJsonIntField (valueObj, "u", 0);
				reward.r = getJsonBoolField (valueObj, "r", false);
				reward.i = getJsonIntField (valueObj, "i", 0);
				// 報酬
				JSONObject missionRewardObj = valueObj.GetField ("d");
				if(missionRewardObj != null) {
					var missionReward = new MissionReward ();
					missionReward.type = getJsonIntField (missionRewardObj, "type", 0);
					missionReward.plus = getJsonIntField (missionRewardObj, "plus", 0);
					missionReward.typeValue = getJsonStrField (missionRewardObj, "typeValue");
					// typeValue may come as a JSON number rather than a string; then the number is
					// truncated to int and turned into text, so 150 becomes "150".
					if(string.IsNullOrEmpty(missionReward.typeValue)) {
						JSONObject typeValueObj = missionRewardObj.GetField("typeValue");
						if(typeValueObj != null && typeValueObj.type == JSONObject.Type.NUMBER) {
							missionReward.typeValue = ((int)typeValueObj.n).ToString();
						}
					}
					JSONObject cardObj = missionRewardObj.GetField ("card");
					if(cardObj != null) {
						var cardData = new CardData ();
						cardData.json2CardData (cardObj, false);
						missionReward.card = cardData;
						// The reward's plus value replaces whatever plusStatus json2CardData set
						// on the card.
						missionReward.card.plusStatus = missionReward.plus;
					}

					reward.d = missionReward;
				}

				userGldPdClr [i] = reward;
			}
		}

		JSONObject gldPdCcObj = jsonObject.GetField("gldPdCc");
		if(gldPdCcObj != null &&
		   gldPdCcObj.list != null &&
		   0 < gldPdCcObj.list.Count) {
			// Only the first element is checked for a JSON null; if it is null, no
			// ProductCompleteCard is created and gldPdCc is left as it was.
			JSONObject cardO = gldPdCcObj.list[0] as JSONObject;
			if(cardO.type != JSONObject.Type.NULL) {
				gldPdCc = new ProductCompleteCard();
				// No id is read from this JSON, so the complete card set is marked with -1.
				gldPdCc.id = -1;
				// Every list element, including the first, becomes one PictBookCardData at the
				// same index.
				gldPdCc.complete = new PictBookCardData[gldPdCcObj.list.Count];
				for(int i = 0, max = gldPdCcObj.list.Count; i < max; i++) {
					JSONObject cardObj = (JSONObject)gldPdCcObj.list[i];
					// コンプリートカード
					var pcData = new PictBookCardData();
					pcData.json2PictBookCardData(cardObj);
					gldPdCc.complete[i] = pcData;
				}
			}
		}
	}
	
	public override bool validateData() {
		return true;
	}

	/// <summary>
	/// Paths come out in a fixed order: the logo, then for each event dungeon its big banner before
	/// its small banner, then one card icon per reward that has a card. Empty names are skipped.
	/// For example, a logo, one dungeon with both banners and two card rewards give five paths.
	/// </summary>
	public List<string> GetTextureList()
	{
		var retList = new List<string>();

		// ゴールド還元地下の情報
		if(gldPd != null) {
			// ロゴ画像
			if(!string.IsNullOrEmpty(gldPd.logo)) {
				string logPath = EL_Singleton<PathManager>.GetInstance().GetImagePath(gldPd.logo, PathManager.ImageHeader.GOLD_DUNGEON_LOGO);
				retList.Add (logPath);
			}
			// イベントのスケジュールのダンジョン
			if(gldPd.eventDungeons != null) {
				foreach(GoldDungeonProductDetail.Dungeon dungeon in gldPd.eventDungeons) {
					// オリジナルバナー画像
					if(!string.IsNullOrEmpty(dungeon.bigBannerImg)) {
						string bigPath = EL_Singleton<PathManager>.GetInstance().GetImagePath(dungeon.bigBannerImg, PathManager.ImageHeader.EVENT_BIGBANNER);
						retList.Add (bigPath);
					}
					// バナー画像
					if(!string.IsNullOrEmpty(dungeon.bannerImg)) {
						string smallPath = EL_Singleton<PathManager>.GetInstance().GetImagePath(dungeon.bannerImg, PathManager.ImageHeader.EVENT_BANNER);
						retList.Add (smallPath);
					}
				}
			}
		}

		// カードアイコン
		if(userGldPdClr != null) {
			foreach(var rd in userGldPdClr) {
				string cardIconName = rd.GetCardIconName();
				if(!string.IsNullOrEmpty(cardIconName)) {
					string path = Cards.GetImagePath (cardIconName);
					retList.Add (path);
				}
			}
		}

		return retList;
	}

	public class MissionReward {

        #region サーバー変数
		// おそらくユーザーid
		public long id;
		// 1=プリズム, 2=カード
		public int type;
		/* *
		 * プリズム数またはカードのcid
		 * */
		public string typeValue;
		//プラス値
		public int plus;
		// カード typeがカードのときのカード情報
		public CardData card;
        #endregion
    }

	// userGldPdCdrの構造に合わせた構造
	public class Reward
	{
        #region サーバー変数
        // おそらくユーザーの報酬id
        public int id;
		// 履歴？
		public int a;
		// ゴールド還元クエストのid？
		public int u;
		// 報酬を受け取ったかどうか
		public bool r;
		// 表示範囲？
		public int i;
		// 報酬情報
		public MissionReward d;
        #endregion

        #region パブリックメソッド
        // カード報酬があった時、アイコンのパスを取得
        public string GetCardIconName()
		{
			// Rewards without d or without a card yield an empty string, which GetTextureList
			// skips.
			if(d == null || d.card == null) {
				return string.Empty;
			}
			return d.card.smallImg;
		}
        #endregion

        #region enum
        // userGldPdCdrのd.type用enum
        public enum Type {
			Quest	 = 10,	// ゴールド還元クエスト
			SubQuest = 20,	// 放置ゲームのゴールドサブクエスト
		};
        #endregion
    }
	
	// COMPLETE CARD
	public class ProductCompleteCard {
        #region サーバー変数
        /*---------------
		* server変数
		----------------*/
		// 特別地下ID
		public int id;
		// コンプリートカード情報
		public PictBookCardData[] complete;
        #endregion
    }
}
