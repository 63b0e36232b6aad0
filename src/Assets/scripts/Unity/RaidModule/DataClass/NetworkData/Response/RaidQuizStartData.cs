using System.Collections.Generic;

// レイドクイズ開始
public class RaidQuizStartData : ReceiveDataBase
{
	public int raidQuizID;
	public List<int> memberList = new List<int>();

	public RaidQuizStartData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		raidQuizID = jsonObj.GetInt( WebSocketBase.PKT_K_RAID_QUIZ_NO, 0 );
		memberList.Clear();
		JSONObject listObj = jsonObj.GetField( WebSocketBase.PKT_K_RAID_QUIZ_MEMBER_LIST );
		if( listObj != null && listObj.list != null )
		{
			foreach( JSONObject item in listObj.list )
			{
				memberList.Add( (int)item.n );
			}
		}
	}
}
