/*
 * Holds one entry of a massive raid history: instance ID, room name, recommended level, finish
 * date and optionally the defeated boss's card. json2Data fills the nested BossCardData only when
 * its key is present, and Release passes through to that card so its icon texture is destroyed.
 */
using UnityEngine;

public class MassiveRaidHistoryData : AbstractData
{
    #region define
	public const string EPID = "epId"; // 全滅用インスタンスID
    public const string NAME = "name"; // ルーム名
    public const string LEVEL = "lv"; // 推奨レベル
    public const string DATE = "finishedAt"; // 討伐した日
    public const string BOSSCARDDATA = "bossCardData"; // ボスカード情報
    #endregion define

    public string epid = string.Empty;
	public string name = string.Empty;
	public int level;
    public string date = string.Empty;
    public BossCardData bossCardData;

	public override void json2Data (JSONObject jsonObj) {
		if (jsonObj != null) {
            this.epid = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EPID));
            name = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, NAME));
            level = jsonObj.GetInt(LEVEL, 0);
            date = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, DATE));
            // When the key is missing, bossCardData keeps its previous value, null on a new
            // instance, which Release checks for.
            if (jsonObj.HasField(BOSSCARDDATA))
            {
                this.bossCardData = new BossCardData();
                this.bossCardData.json2Data(jsonObj.GetField(BOSSCARDDATA));
            }
		}
	}

	public override bool validateData () {
		return true;
	}

    public virtual void Release() {
        if (this.bossCardData != null) {
            this.bossCardData.Release();
        }
    }

    #region class
    /// <summary>
    /// Uses the same short wire keys as the room list's BossCardData but keeps img as read, without
    /// resolving it into an image path.
    /// </summary>
    public class BossCardData : AbstractData {
        #region define
        public const string ID = "a";
        public const string IMG = "ab";
        public const string RARITY = "c";
        public const string ATTR = "d";
        public const string SUBATTR = "bd";
        #endregion define

        public int id;
        public string img = string.Empty;
        public int rarity;
        public int attr;
        public int subAttr;
        public Texture2D iconTexture;

        public override void json2Data(JSONObject jsonObj) {
            if (jsonObj != null) {
                this.id = jsonObj.GetInt(ID, 0);
                this.img = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, IMG));
                this.rarity = jsonObj.GetInt(RARITY, 0);
                this.attr = jsonObj.GetInt(ATTR, 0);
                this.subAttr = jsonObj.GetInt(SUBATTR, 0);
            }
        }

        public override bool validateData() {
            return true;
        }
        /// <summary>
        /// The texture is destroyed through Utils.DestroyTexture and the field cleared afterwards.
        /// </summary>
        public virtual void Release() {
            Utils.DestroyTexture(ref this.iconTexture);
            this.iconTexture = null;
        }
    }
    #endregion class
}
