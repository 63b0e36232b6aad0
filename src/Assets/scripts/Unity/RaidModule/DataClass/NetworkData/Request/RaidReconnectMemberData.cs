using System.Collections.Generic;

// 最初にホストに保存するメンバー情報
public class RaidReconnectMemberData
{
	private const string MEMBER_DATA = "g";

	public class MemberData
	{
		private const string USER_ID = "a";
		private const string MEMBER_ID = "b";
		private const string LEADER_IMAGE = "d";
		private const string LEADER_ATTR = "e";
		private const string LEADER_SUBATTR = "bd";
		private const string PL_NO = "f";
		private const string PL_NAME = "g";
		private const string PL_LEVEL = "h";

		public int userID = 0;
		public long memberID = 0;
		public string leaderImageName;
		public int leaderAttr = 0;
		public int leaderSubAttr = -1;
		public int playerNo = 0;
		public string playerName;
		public int level = 0;

		public JSONObject Serialize()
		{
			JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
			json.AddField(USER_ID, userID);
			json.AddField(MEMBER_ID, memberID.ToString());
			json.AddField(LEADER_IMAGE, leaderImageName);
			json.AddField(LEADER_ATTR, leaderAttr);
			json.AddField(LEADER_SUBATTR, leaderSubAttr);
			json.AddField(PL_NO, playerNo);
			json.AddField(PL_NAME, UnityEngine.WWW.EscapeURL(playerName));
			json.AddField(PL_LEVEL, level);
			return json;
		}
	}

	public List<MemberData> m_memberList = new List<MemberData>();

	public void Serialize(JSONObject obj)
	{
		JSONObject memberArray = new JSONObject(JSONObject.Type.ARRAY);
		foreach(MemberData member in m_memberList)
		{
			memberArray.Add(member.Serialize());
		}
		obj.AddField(MEMBER_DATA, memberArray);
	}
}
