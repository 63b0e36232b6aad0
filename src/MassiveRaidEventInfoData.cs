/*
 * Parses the massive raid event's room list from JSON and matches each room to quest data by quest
 * ID. json2Data creates one MassiveRaidRoomListData per array element, and each room parses its
 * own fields and, when present, a nested BossCardData whose image name is turned into a full path.
 * Matching runs through the private IsMatchID, which compares a quest's id4StepGen with the room's
 * questId; the per-room lookups find one quest, and the event-level GetMatchRoomListData filters
 * rooms against a whole quest list. roomList stays null until a payload with the room list key is
 * parsed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MassiveRaidEventInfoData : AbstractData {
    #region define
    public const string EVENT_TYPE = "raidEventType";
    public const string ROOM_LIST = "roomList";
    #endregion define

    public int raidEventType;

    /// <summary>
    /// Null until json2Data sees the room list key; GetRoomListData and GetMatchRoomListData check
    /// for that before reading it.
    /// </summary>
    public List<MassiveRaidRoomListData> roomList;

    #region class
    public class MassiveRaidRoomListData : AbstractData {
        #region define
        public const string EPID = "epId"; // 全滅用インスタンスID
        public const string QUEST_ID = "tid"; // クエストID
        public const string LV = "lv"; // 推奨レベル
        public const string CURRENT_HP = "currentHp"; // 現在HP
        public const string MAX_HP = "maxHp"; // 最大HP
        public const string LIMITTIMEINFO = "limitTimeInfo"; // 制限時間情報
        public const string IN_ROOM = "inRoom"; // ルーム入場中
        public const string MY_ROOM = "myRoom"; // 自分が入場したルームか否か
        public const string LASTTIMEINFO = "lastTimeInfo"; // 終了時間
        public const string DAMAGE_VALUE = "damageValue"; // プレイヤーが過去のボスに与えたダメージ
        public const string BOSSCARD_DATA = "bossCardData"; // ボスカード情報
        #endregion define

        public string epid = string.Empty;
        public int questId;
        public int lv;
        public int currentHp;
        public int maxHp;
        public string limitTimeInfo = string.Empty;
        public int inRoom;
        public int myRoom;
        public string lastTimeInfo = string.Empty;
        public int damageValue;
        public BossCardData bossCardData;

        /// <summary>
        /// ルーム入場中か
        /// </summary>
        public bool isInRoom(){
            // Only the exact value 1 counts; 0, 2 or any other number reads as not in the room.
            return this.inRoom == 1;
        }

        /// <summary>
        /// 自分が入場しているか
        /// </summary>
        public bool isMyRoom(){
            return this.myRoom == 1;
        }

        /// <summary>
        /// Boss情報
        /// </summary>
        public class BossCardData : AbstractData {
            #region define
            public const string ID = "a"; // ボスカードID
            public const string IMG = "ab"; // ボスカード画像
            public const string RARITY = "c"; // レアリティ
            public const string ATTR = "d"; // 属性
            public const string SUBATTR = "bd"; // サブ属性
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
                    // Runs after img is read, so the stored value is the path returned by
                    // Cards.GetImagePath rather than the raw name from the payload.
                    this.completeImagePath();
                }
            }

            public override bool validateData() {
                return true;
            }

            public virtual void Release() {
                Utils.DestroyTexture(ref this.iconTexture);
                this.iconTexture = null;
            }

            public void completeImagePath() {
                // Public and overwrites img in place; json2Data already calls it once per parse.
                this.img = Cards.GetImagePath(this.img);
            }
        }

        public override void json2Data(JSONObject jsonObj) {
            if (jsonObj != null) {
                this.epid = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EPID));
                this.questId = jsonObj.GetInt(QUEST_ID, 0);
                this.lv = jsonObj.GetInt(LV, 0);
                this.currentHp = jsonObj.GetInt(CURRENT_HP, 0);
                this.maxHp = jsonObj.GetInt(MAX_HP, 0);
                this.limitTimeInfo = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, LIMITTIMEINFO));
                this.inRoom = jsonObj.GetInt(IN_ROOM, 0);
                this.myRoom = jsonObj.GetInt(MY_ROOM, 0);
                this.lastTimeInfo = AbstractData.convertJSONUnicode2UTF8(getJsonStrField(jsonObj, LASTTIMEINFO));
                this.damageValue = jsonObj.GetInt(DAMAGE_VALUE, 0);
                // Without this key bossCardData keeps its previous value, null on a new room.
                if (jsonObj.HasField(BOSSCARD_DATA)) {
                    this.bossCardData = new BossCardData();
                    this.bossCardData.json2Data(jsonObj.GetField(BOSSCARD_DATA));
                }
            }
        }

        public override bool validateData() {
            return true;
        }

        /// <summary>
        /// Returns the first quest in list order whose id4StepGen equals questId, or null for a
        /// null list or no match; each element is assigned to QuestData, so
        /// QuestDataForEventDungeon must be usable as one.
        /// </summary>
        public QuestData GetMatchQuestData(List<QuestDataForEventDungeon> questDataList)
        {
            if (questDataList == null)
            {
                return null;
            }

            for (int i = 0; i < questDataList.Count; i++)
            {
                QuestData data = questDataList[i];
                if (this.IsMatchID(data))
                {
                    return data;
                }
            }

            return null;
        }

        public QuestData GetMatchQuestData(ArrayList questDataList)
        {
            if (questDataList == null)
            {
                return null;
            }

            for (int i = 0; i < questDataList.Count; i++)
            {
                // The cast throws InvalidCastException if an element is not a QuestData; a null
                // element casts to null and IsMatchID rejects it.
                QuestData data = (QuestData)questDataList[i];
                if (this.IsMatchID(data))
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as the ArrayList GetMatchQuestData but yields the position: for quests with
        /// id4StepGen 5, 7, 9 and questId 7 it returns 1, and -1 when nothing matches or the list
        /// is null.
        /// </summary>
        public int GetMatchQuestDataIndex(ArrayList questDataList)
        {
            if (questDataList == null)
            {
                return -1;
            }

            for (int i = 0; i < questDataList.Count; i++)
            {
                QuestData data = (QuestData)questDataList[i];
                if (this.IsMatchID(data))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// A null quest never matches, so the lists may hold null entries.
        /// </summary>
        private bool IsMatchID(QuestData data)
        {
            if (data == null)
            {
                return false;
            }
            if (data.id4StepGen == this.questId)
            {
                return true;
            }

            return false;
        }
    }
    #endregion class

    #region methods

    public override void json2Data(JSONObject jsonObj) {
        // Parses as (jsonObj == null) == false, the same test as jsonObj != null.
        if (jsonObj == null == false) {
            this.raidEventType = jsonObj.GetInt(EVENT_TYPE, 0);
            if (jsonObj.HasField(ROOM_LIST)) {
                // A fresh list replaces any earlier one on every parse that has the key, so rooms
                // from a previous payload do not accumulate.
                this.roomList = new List<MassiveRaidRoomListData>();
                ArrayList list = jsonObj.GetField(ROOM_LIST).list;
                for (int i = 0; i < list.Count; i++) {
                    MassiveRaidRoomListData data = new MassiveRaidRoomListData();
                    // Each element is cast to JSONObject; a null element makes the room's
                    // json2Data return early, so a room with default values is still added.
                    data.json2Data((JSONObject)list[i]);
                    this.roomList.Add(data);
                }
            }
        }
    }

    public override bool validateData() {
        return true;
    }

    /// <summary>
    /// Returns null for a null list or an index outside 0..Count-1 instead of throwing.
    /// </summary>
    public MassiveRaidRoomListData GetRoomListData(int index){
        MassiveRaidRoomListData ret = null;
        if(this.roomList != null){
            if(index >= 0 && index < this.roomList.Count){
                ret = this.roomList[index];
            }
        }
        return ret;
    }

    /// <summary>
    /// Counts the matching rooms by building the whole filtered list and taking its size.
    /// </summary>
    public int GetListNum(List<QuestDataForEventDungeon> questDataList){
        return this.GetMatchRoomListData(questDataList).Count;
    }

    /// <summary>
    /// Keeps room order and never returns null: with rooms for quest IDs 10, 20, 30 and quests
    /// whose id4StepGen are 20 and 30, the result holds the second and third rooms, and a null
    /// argument or null roomList gives an empty list.
    /// </summary>
    public List<MassiveRaidRoomListData> GetMatchRoomListData(List<QuestDataForEventDungeon> questDataList){
        List<MassiveRaidRoomListData> retList = new List<MassiveRaidRoomListData>();
        if(questDataList != null && this.roomList != null){
            for (int roomListIndex = 0; roomListIndex < this.roomList.Count; roomListIndex++) {
                MassiveRaidRoomListData data = this.roomList[roomListIndex];
                if (data == null) {
                    continue;
                }
                if (data.GetMatchQuestData(questDataList) != null) {
                    retList.Add(data);
                }
            }
        }
        return retList;
    }

    /// <summary>
    /// Same filter as the List overload but through the ArrayList GetMatchQuestData, so its element
    /// cast rules apply.
    /// </summary>
    public List<MassiveRaidRoomListData> GetMatchRoomListData(ArrayList questDataList){
        List<MassiveRaidRoomListData> retList = new List<MassiveRaidRoomListData>();
        if(questDataList != null && this.roomList != null){
            for (int roomListIndex = 0; roomListIndex < this.roomList.Count; roomListIndex++) {
                MassiveRaidRoomListData data = this.roomList[roomListIndex];
                if (data == null) {
                    continue;
                }
                if (data.GetMatchQuestData(questDataList) != null) {
                    retList.Add(data);
                }
            }
        }
        return retList;
    }
    #endregion methods
}
