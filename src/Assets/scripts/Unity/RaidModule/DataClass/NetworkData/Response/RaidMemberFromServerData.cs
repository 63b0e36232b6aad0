using System.Collections;
using System.Collections.Generic;

// サーバーから送られるノードの参加人数
public class RaidMemberFromServerData : ReceiveDataBase
{
	public static readonly string MEMBER_LIST = "ml";		// 参加メンバー
	public static readonly string MEMBER_ID = "m";			// メンバーID
	public static readonly string LOGIN_TIME = "lt";		// ログイン時刻

	public class MemberData
	{
		public long memberID;
		public long lt;
	}

	public int memberNum;
	public List<MemberData> memberList = new List<MemberData>();

	public RaidMemberFromServerData()
	{
	}

	/// <summary>リーダーのID(最も早くログインしたメンバー)</summary>
	public long GetLeaderID()
	{
		MemberData leader = null;
		foreach( MemberData member in memberList )
		{
			if( leader == null || leader.lt > member.lt )
			{
				leader = member;
			}
		}
		return ( leader != null ) ? leader.memberID : 0;
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		memberNum = jsonObj.GetInt( WebSocketBase.PKT_K_NODE_MEMBER_NUM, 0 );
		memberList.Clear();
		JSONObject listObj = jsonObj.GetField( MEMBER_LIST );
		if( listObj == null || listObj.list == null )
		{
			return;
		}
		foreach( JSONObject item in listObj.list )
		{
			MemberData member = new MemberData();
			member.memberID = item.GetLong( MEMBER_ID, 0 );
			member.lt = item.GetLong( LOGIN_TIME, 0 );
			memberList.Add( member );
		}
	}
}
