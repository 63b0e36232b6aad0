using System.Collections;
using System.Collections.Generic;

// ジャンル選択の順番
public class RaidInitData : ReceiveDataBase
{
	public class Selector
	{
		private const string MEMBER_ID = "mid";
		private const string TURN_NO = "tno";
		private const string IS_LOGOUT = "lo";

		public long memberID;		// メンバーID
		public int turnNo;			// 選択する順番
		public bool isLogout;		// ログアウトしているか

		public JSONObject Serialize()
		{
			JSONObject obj = new JSONObject( JSONObject.Type.OBJECT );
			obj.AddField( MEMBER_ID, memberID.ToString() );
			obj.AddField( TURN_NO, turnNo );
			obj.AddField( IS_LOGOUT, isLogout );
			return obj;
		}

		public void Deserialize( JSONObject obj )
		{
			memberID = obj.GetLong( MEMBER_ID, 0 );
			turnNo = obj.GetInt( TURN_NO, 0 );
			isLogout = obj.GetBool( IS_LOGOUT, false );
		}
	}

	public List<Selector> genreSelectList = new List<Selector>();

	public RaidInitData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		genreSelectList.Clear();
		JSONObject listObj = jsonObj.GetField( WebSocketBase.PKT_K_USER_LIST );
		if( listObj == null || listObj.list == null )
		{
			return;
		}
		foreach( JSONObject item in listObj.list )
		{
			Selector selector = new Selector();
			selector.Deserialize( item );
			genreSelectList.Add( selector );
		}
	}
}
