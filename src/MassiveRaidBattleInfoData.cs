/*
 * Holds one participant's entry in a massive raid battle, filled from a server JSON object. The
 * outer json2Data reads the scalar fields and, when the leader card key exists, builds a nested
 * LeaderCardData and hands it that sub-object. Release cascades to the nested object to destroy
 * its icon texture, which nothing in this class assigns.
 */
using UnityEngine;

public class MassiveRaidBattleInfoData : AbstractData {
    #region define
    public const string USER_ID = "userId";
    public const string USER_LEVEL = "level";
    public const string USER_NAME = "name";
    public const string DAMAGE_VALUE = "damage";
    public const string LASTATTACK_DATE = "lastBattleAt";
    public const string ENTRY_COUNT = "battleNum";
    public const string LEADERCARDDATA = "leaderCardData";
    public const string ORDER = "order";
    #endregion define

    public int userId;
    public string userName = string.Empty;
    public int userLevel;
    public int damageValue;
    public string lastAttackDate = string.Empty;
    public int entryCount;
    public LeaderCardData leaderCardData;
    public int order;

    #region class
    public class LeaderCardData : AbstractData {

        #region define
        /// <summary>
        /// These short keys are the wire names and must match the server payload exactly;
        /// FLASH_ICON_TYPE is a static field rather than a const, so other code could reassign it.
        /// </summary>
        public const string ID = "a";
        public const string LEADERCARD_IMG = "ab";
        public const string LEADERCARD_ATTR = "d";
        public const string LEADERCARD_SUBATTR = "bd";
        public const string LEADERCARD_RARITY = "c";
        public static string FLASH_ICON_TYPE = "fIcn";
        #endregion define

        public int id;
        public string leaderCardImg = string.Empty;
        public int leaderCardAttr;
        public int leaderCardSubAttr;
        public int leaderCardRarity;
        public int flashIconType;

        public Texture2D iconTexture;

        /// <summary>
        /// A null object leaves every field as it was; integer keys get 0 as the default, and the
        /// image name goes through the same string conversion as the outer name field.
        /// </summary>
        public override void json2Data(JSONObject jsonObj) {
            if (jsonObj != null) {
                this.id = jsonObj.GetInt(ID, 0);
                this.leaderCardImg = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, LEADERCARD_IMG));
                this.leaderCardAttr = jsonObj.GetInt(LEADERCARD_ATTR, 0);
                this.leaderCardSubAttr = jsonObj.GetInt(LEADERCARD_SUBATTR, 0);
                this.leaderCardRarity = jsonObj.GetInt(LEADERCARD_RARITY, 0);
                this.flashIconType = jsonObj.GetInt(FLASH_ICON_TYPE, 0);
            }
        }

        public override bool validateData() {
            return true;
        }

        /// <summary>
        /// The texture is passed by reference to Utils.DestroyTexture and the field is then
        /// cleared, so this object no longer points at it.
        /// </summary>
        public virtual void Release() {
            Utils.DestroyTexture(ref this.iconTexture);
            this.iconTexture = null;
        }
    }
    #endregion class

    #region methods

    public override void json2Data(JSONObject jsonObj) {
        // Parses as (jsonObj == null) == false, the same test as jsonObj != null.
        if (jsonObj == null == false) {
            this.userId = jsonObj.GetInt(USER_ID, 0);
            this.userLevel = jsonObj.GetInt(USER_LEVEL, 0);
            this.userName = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, USER_NAME));
            this.damageValue = jsonObj.GetInt(DAMAGE_VALUE, 0);
            this.lastAttackDate = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, LASTATTACK_DATE));
            this.entryCount = jsonObj.GetInt(ENTRY_COUNT, 0);
            // When the key is absent, leaderCardData keeps its previous value, which is null on a
            // fresh instance, so callers must null-check it.
            if (jsonObj.HasField(LEADERCARDDATA)) {
                this.leaderCardData = new LeaderCardData();
                this.leaderCardData.json2Data(jsonObj.GetField(LEADERCARDDATA));
            }
            this.order = jsonObj.GetInt(ORDER, 0);
        }
    }

    public override bool validateData() {
        return true;
    }
    public virtual void Release() {
        if (this.leaderCardData != null) {
            this.leaderCardData.Release();
        }

    }
    #endregion methods
}
