/*
 * Reads a list of open raid rooms from the wrl array. Each entry becomes a RoomListInfo with room
 * ids, member counts, boss and enemy ids, tags and cost, plus optional host details. The host's
 * status fields are read directly. The host's card object is handed to UserDeckData.json2UserDeck.
 * Entries are appended to roomList, so parsing a second response adds to the rooms already there.
 */
using UnityEngine;
using System.Collections;

public class RaidRoomListData : AbstractData
{
	public class RoomListInfo
	{
		public int dbID;
		public int roomID;
		public int roomMemberNum;
		public int roomMemberMax;
		public int bossId;
		public int enemyId;
		public int userID, level;
		public string name = string.Empty;
		public string apealComment = string.Empty;
		public int tags;
		public int cost;
		public UserDeckData cardData;
	}
	
	/// <summary>
	/// Grows with every json2Data call and is never cleared by this class.
	/// </summary>
	public System.Collections.Generic.List<RoomListInfo> roomList = new System.Collections.Generic.List<RoomListInfo>();

    readonly string DB_ID = "edn";
    readonly string ROOM_ID = "ri";
    readonly string ROOM_MEMBER_NUM = "rmc";
	readonly string ROOM_MEMBER_MAX = "rmmc";
	readonly string ROOM_BOSS_ID = "grId";
	readonly string ROOM_ENEMY_ID = "enemyId";
	readonly string TAGS = "tags";
	readonly string COST = "rmra";

    readonly string ROOM_LIST = "wrl";

    readonly string HOST_USER_INFO = "rhu";                   // この中に下記の２つが入っている
    readonly string USER_STATUS = "status";
    readonly string CARD_STATUS = "card";

	//User Element
	readonly string USER_ID = "userId";
	readonly string LEVEL = "level";
    readonly string NAME = "name";
    readonly string COMMENT = "appealComment";

	//	-== Json To Data ==-
	public override void json2Data(JSONObject jsonObject)
	{
        // Without the room-list key, nothing is added and roomList is left as it was.
        if (jsonObject.HasField(ROOM_LIST))
        {
            ArrayList roomListArray = jsonObject.GetField(ROOM_LIST).list;
            foreach (JSONObject obj in roomListArray)
            {
                RoomListInfo data = new RoomListInfo();
                
				// Each missing numeric key becomes 0 for that room.
				data.dbID = this.getJsonIntField(obj, DB_ID, 0);
				data.roomID = this.getJsonIntField(obj, ROOM_ID, 0);
				data.roomMemberNum = this.getJsonIntField(obj, ROOM_MEMBER_NUM, 0);
				data.roomMemberMax = this.getJsonIntField(obj, ROOM_MEMBER_MAX, 0);
				data.bossId = this.getJsonIntField(obj, ROOM_BOSS_ID, 0);
				data.enemyId = this.getJsonIntField(obj, ROOM_ENEMY_ID, 0);
				data.tags = this.getJsonIntField(obj, TAGS, 0);
				data.cost = this.getJsonIntField(obj, COST, 0);

                // Without host info, the user fields keep their defaults (0 and empty strings).
                // cardData stays null unless the card object is present.
                if (obj.HasField(HOST_USER_INFO))
                {
                    JSONObject userInfo = obj.GetField(HOST_USER_INFO);
                    if (userInfo.HasField(USER_STATUS))
                    {
                        JSONObject userObj = userInfo.GetField(USER_STATUS);
                        data.userID = this.getJsonIntField(userObj, USER_ID, 0);
                        data.level = this.getJsonIntField(userObj, LEVEL, 0);
                        data.name = AbstractData.convertJSONUnicode2UTF8(this.getJsonStrField(userObj, NAME));
                        data.apealComment = AbstractData.convertJSONUnicode2UTF8(this.getJsonStrField(userObj, COMMENT));
                    }

                    if (userInfo.HasField(CARD_STATUS))
                    {
                        JSONObject cardObj = userInfo.GetField(CARD_STATUS);

						data.cardData = new UserDeckData();
						// The card object is parsed by UserDeckData, not by this class.
						data.cardData.json2UserDeck( cardObj );
                    }

                }
				
				this.roomList.Add( data );
            }
        }
	}
	
	//	-== Check Data is valid? ==-
	public override bool validateData(){ return true; }
	
	//=-=-=-=-=-=-=-=-=-=- Local Method -=-=-=-=-=-=-=-=-=-=-
	public virtual void print()
	{
	}
}
