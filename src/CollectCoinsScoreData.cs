/*
 * Holds the score settings for a coin-collecting stage: per-enemy kill bonuses and tiered
 * attack-bonus tables read from "enemyAttackInfo", plus an asset bundle name and version.
 * GetEnemyKillBonusScore and GetEnemyIdList look up the parsed enemy list. InitScore, CurrentScore
 * and each entry's CurrentAttackCount are not touched by json2Data, so they hold whatever callers
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * 自由に使える小銭稼ぎスコアデータクラス
 */
public class CollectCoinsScoreData : AbstractData
{
    //==============================================
    // 定数定義
    //==============================================
	private const string ENEMY_ATTACK_INFO = "enemyAttackInfo";
	private const string ASSET_NAME = "assetName";
	private const string ASSET_VER = "astVer";
	
	// メンバ変数
	private int 					m_initScore					= 0;		// 開始時の計算用スコア
	public int InitScore
	{
		get { return m_initScore; }
		set { m_initScore = value; }
	}
	
	// 現在のスコア扱い
	private int 					m_currentScore				= 0;
	public int CurrentScore
	{
		get { return m_currentScore; }
		set	{ m_currentScore = value; }
	}
	
	// 敵からの攻撃情報
	private List<EnemyAttackInfo> 	m_enemyAttackInfoList 		= new List<EnemyAttackInfo>();
	public List<EnemyAttackInfo> EnemyAttackInfoList
	{
		get{ return m_enemyAttackInfoList; }
		set { m_enemyAttackInfoList = value; }
	}
	
	// アセットバンドル名
	public string 			assetName		= string.Empty;
	// アセットバンドルVer
	public int				astVer			= 1;
	
	// 敵からの攻撃情報のクラス
	public class EnemyAttackInfo : AbstractData
	{
		private const string ENEMY_ID 				= "enemyId";
		private const string KILL_BONUS 			= "killBonus";
		private const string ATTACK_BONUS			= "attackBonus";
		private const string MAX					= "max";
		private const string POINT					= "point";
	
	    //==============================================
	    // メンバ変数
	    //==============================================
		// 敵キャラ倒した時のスコア
		public int 				enemyId 			= 0;
		public int 				killBonus 			= 0;		
		
		// 現在回数チェック用
		private int				m_currentAttackCount 	= 0;
		
		// 攻撃された回数ごとの条件リスト
		private List<int> 		m_bonusChangeMaxValueList = new List<int>();
		/// <summary>
		/// The two lists are filled in parallel from the "attackBonus" entries, but each is
		/// appended only when its own key exists. An entry missing "max" or "point" therefore
		/// shifts the pairing between the lists.
		/// </summary>
		public List<int> BonusChangeMaxValueList
		{
			get{ return m_bonusChangeMaxValueList;	}
			set	{ m_bonusChangeMaxValueList	= value; }
		}
		private	List<int> 		m_acquirePointValueList = new List<int>();
		public List<int> AcquirePointValueList
		{
			get{ return m_acquirePointValueList; }
			set	{ m_acquirePointValueList = value; }
		}
		
		/// <summary>
		/// This starts at 0 and is not set by json2Data.
		/// </summary>
		public int CurrentAttackCount
		{
			get{ return m_currentAttackCount; }
			set { m_currentAttackCount = value; }
		}
		
		public override bool validateData()
	    {
			return true;	
		}
	
	    // JSONからデータを読み込む
	    public override void json2Data(JSONObject jsonObj)
	    {
			enemyId 	= jsonObj.GetInt(ENEMY_ID, 0);
			killBonus 	= jsonObj.GetInt(KILL_BONUS, 0);
			
			// 攻撃リストプラス
			if( true == jsonObj.HasField(ATTACK_BONUS) )
			{
				// Both lists are replaced only when "attackBonus" is present; otherwise the
				// earlier values stay. For example, [{max:3,point:10},{max:6,point:20}] gives
				// [3,6] and [10,20]. int.Parse throws if a value does not print as a plain
				// integer.
				this.m_bonusChangeMaxValueList	= new List<int>();
				this.m_acquirePointValueList	= new List<int>();
				JSONObject tAttackListJson = jsonObj.GetField(ATTACK_BONUS);
				ArrayList tJsonList =  tAttackListJson.list;
				for ( int t_i = 0; t_i < tJsonList.Count; ++t_i )
				{
					if( true == tAttackListJson[t_i].HasField(MAX) )
					{
						JSONObject tMaxValue = tAttackListJson[t_i].GetField(MAX);
						m_bonusChangeMaxValueList.Add( int.Parse( tMaxValue.print() ) );
					}
					if( true == tAttackListJson[t_i].HasField(POINT) )
					{
						JSONObject tPoint = tAttackListJson[t_i].GetField(POINT);
						m_acquirePointValueList.Add( int.Parse( tPoint.print() ) );
					}
				}
			}
	    }
	}

    //==============================================
    // データ付与
    //==============================================
	// tagから取得した値をこれに移植する
    public override void json2Data(JSONObject jsonObj)
    {
		// 敵の攻撃情報
		if( true == jsonObj.HasField(ENEMY_ATTACK_INFO) )
		{
			// Previous entries are discarded only when "enemyAttackInfo" exists. GetJsonListCount
			// treats a null list as zero entries.
			this.m_enemyAttackInfoList = new List<EnemyAttackInfo>();
			JSONObject tAttackInfo = jsonObj.GetField(ENEMY_ATTACK_INFO);
			for( int t_i = 0; t_i < this.GetJsonListCount(tAttackInfo); ++t_i )
			{
				EnemyAttackInfo tTempAttackInfo = new EnemyAttackInfo();
				tTempAttackInfo.json2Data( tAttackInfo[t_i] );
				this.m_enemyAttackInfoList.Add( tTempAttackInfo );
			}
		}
		
		// AssetBundle名
		if(jsonObj.HasField(ASSET_NAME))
			assetName = jsonObj.GetString(ASSET_NAME, string.Empty);
		// AssetBundle Verの有無を調査する
		if(jsonObj.HasField(ASSET_VER))
			astVer = jsonObj.GetInt(ASSET_VER, 0);
    }
	
	/*
	 * json情報がリストの個数をint型で返還する
	 */
	private int GetJsonListCount(JSONObject json)
	{
		System.Collections.ArrayList jsonList = json.list;
		if ( null == jsonList )
		{
			return 0;
		}
		return jsonList.Count;
	}
	
	public override bool validateData()
    {
		return true;	
	}
	
	/*
	 * 敵を引数とした倒した際のボーナス値情報をそのスコアで返還する
	 */
	public int GetEnemyKillBonusScore( int enemyID )
	{
		// 敵を倒した時のスコアを取得
		int enemyKillBonus = 0;
		// When several entries share enemyID, the last one wins because the loop does not stop at
		// the first match. An unknown ID returns 0.
		foreach ( EnemyAttackInfo tAttackInfo in this.m_enemyAttackInfoList )
		{
			// ボーナスを取得する
			if ( tAttackInfo.enemyId == enemyID )
			{
				enemyKillBonus = tAttackInfo.killBonus;
			}
		}
		return enemyKillBonus;
	}

	/*
	 * 攻撃情報と同じ敵IDを個数分だけ確保する。
	 * @return List<int> : 敵ID
	 */
	public List<int> GetEnemyIdList()
	{
		// IDs are returned in list order, duplicates included. The result is an empty list when no
		// attack info was parsed.
		var enemyIdList = new List<int>();

		// 個数分回す
		for ( int t_i = 0; t_i < this.m_enemyAttackInfoList.Count; t_i++ )
		{
			// 敵ID情報の取得と保存
			int tEnemyId = this.m_enemyAttackInfoList[t_i].enemyId;
			enemyIdList.Add( tEnemyId );
		}
		return enemyIdList;
	}
}
