/*
 * Parses an enemy's layered HP-lock settings from a JSONObject: an id, a lock flag and a list of
 * entries, each with a lock ratio and optional talk data handed to TalkInfoData.json2Data. Fields
 * whose keys are absent keep their previous values, and validateData accepts any result.
 */
using System.Collections.Generic;

public class EnemyLayerHpInfoData : AbstractData
{
	private static readonly string ENEMY_ID = "enmyId";
	private static readonly string IS_LOCK_HP = "hpLock";
	private static readonly string ENEMY_HP_INFO = "hpInfo";
	private static readonly string HP_LOCK_RATIO = "hpPer";	
	private static readonly string TALK_DATA = "tlk";	
	
	public int	enemyId;
	public bool isLockHp;
	public List<EnemyHpLockInfo> enemyHpLockInfoList;
		
	
	public override void json2Data( JSONObject jsonObj )
	{
		if( jsonObj.HasField( ENEMY_ID ) ) {
			enemyId = jsonObj.GetInt( ENEMY_ID, 0);
		}
		
		if( jsonObj.HasField( IS_LOCK_HP ) ) {
			// Only the integer 1 counts as locked; 0, 2 or any other value gives false.
			isLockHp = ( jsonObj.GetInt( IS_LOCK_HP, 0 ) == 1 ) ? true : false;
		}
		
		if( jsonObj.HasField( ENEMY_HP_INFO ) ) {
			// The list is replaced only when the key is present; otherwise it keeps its earlier
			// value, which is null on a fresh object.
			enemyHpLockInfoList = new List<EnemyHpLockInfo>();
			
			System.Collections.ArrayList hpInfoList = jsonObj.GetField(ENEMY_HP_INFO).list;
			for( int i = 0; i < hpInfoList.Count; ++i ) {
				EnemyHpLockInfo enemyHpLockInfo = new EnemyHpLockInfo();
				JSONObject hpInfoJSON = (JSONObject)hpInfoList[i];
				
				if( hpInfoJSON.HasField( HP_LOCK_RATIO ) ) {
					enemyHpLockInfo.hpLockRatio = hpInfoJSON.GetInt( HP_LOCK_RATIO, 0 );
				}
				
				if( hpInfoJSON.HasField( TALK_DATA ) ) {
					JSONObject talkJSON = hpInfoJSON.GetField( TALK_DATA );
					// Entries without the "tlk" key keep talkData null.
					enemyHpLockInfo.talkData = new TalkInfoData();
					enemyHpLockInfo.talkData.json2Data( talkJSON );
				}
				
				enemyHpLockInfoList.Add( enemyHpLockInfo );
			}
		}
	}
	
	public override bool validateData(){
		return true;
	}	
	
    public class EnemyHpLockInfo
    {
        public int hpLockRatio;
        public TalkInfoData talkData;
    }
}
