/*
 * Keeps one raid's records in a singleton and turns them into a compact text log: own, room and db
 * IDs, the member list, close results, finish results, login/logout history and the IDs of broken
 * enemy parts. Parse joins the sections in a fixed order (common, members, close, finish,
 * history), with line breaks between them. Reset clears every section but leaves backupHistory
 * alone, so history text saved through SaveHistory or LoadHistory outlives a reset.
 * ParseHistoryData puts that backup in front of the current history block, so each save adds to
 * the history text.
 */
using System.Collections.Generic;

/// <summary>
/// レイド回の記録情報
/// </summary>
public class RaidLogManager : EL_Singleton<RaidLogManager> {
	/// <summary>
	/// メンバ情報
	/// </summary>
	public class MemberData {
		public int	plNo;			// プレイヤーNo
		public long	mid;			// ユーザーのmid

		public MemberData() {
		}
	}
	public List<MemberData>		m_memberList = new List<MemberData>();

	public class CloseData {
		public bool	isClear;
		public bool	isError;
		public int	teamAcc;	// チーム正解率
		public class CloseMember {
			public bool	isNone;
			public int	dmg;			// 総ダメージ
			public long	mid;			// ユーザーのmid
			public int	pt;				// 取得ポイント
			public int	heal;			// 味方回復量
			public int	time;			// クイズ正解時間
			public int	single;			// 削り正解数
			public int	fast;			// 最速撃破回数
			public int	alive;			// 生存回数
			public int	totalQuiz;		// 総クイズ数
			public int	totalCorrect;	// 総クイズ正解数

			public CloseMember() {
			}
		}
		public List<CloseMember>	member = new List<CloseMember>();

		public CloseData() {
		}
	}
	public CloseData		m_closeData = new CloseData();

	public class FinishData {
		public int	sendPt;
		public int	teamAcc;
		public class RecvData {
			public float	pt;
			public long		mid;
			public int		rank;
			public int		reward;
			public bool		alive;

			public RecvData() {
			}
		}
		public List<RecvData>	recvData = new List<RecvData>();

		public FinishData() {
		}
	}
	public FinishData		m_finishData = new FinishData();

	public class HistoryData {
		public bool	isLogin;
		public int	plNo;
		public int	leaderNo;

		public HistoryData() {
		}
	}
	public List<HistoryData>	m_historyData = new List<HistoryData>();

	///--------------------------------------------------

	public long		m_myID = 0;
	public int		m_roomID = 0;
	public int		m_dbID = 0;

	public string		backupHistory = "";

	//破壊したパーツ一覧が入るよ
	private string m_brokePartsUniqueIDList = string.Empty;

	public string BrokePartsIDList
	{
		get { return m_brokePartsUniqueIDList; }
	}

	protected override void Initialize() {
	}

	/// <summary>
	/// backupHistory is deliberately not touched here, so history saved before the reset is still
	/// written by the next ParseHistoryData.
	/// </summary>
	public void Reset() {
		ResetCommonData();
		ResetMemberData();
		ResetCloseData();
		ResetFinishData();
		ResetHistoryData();
		m_brokePartsUniqueIDList = string.Empty;
	}

	/// <summary>
	/// The backup is only replaced when there are current history entries; otherwise the earlier
	/// backup, possibly "", is returned unchanged.
	/// </summary>
	public string SaveHistory() {
		// 履歴のみ保存
		if( m_historyData.Count > 0 ) {
			backupHistory = ParseHistoryData();
		}
		return backupHistory;
	}

	/// <summary>
	/// Only the text is stored; m_historyData is not rebuilt, and the string reappears in output
	/// only once new history entries exist.
	/// </summary>
	public void LoadHistory( string str ) {
		// 履歴のみ復元
		backupHistory = str;
	}

	public string Parse() {
		string ret = "";

		ret += ParseCommon();
		ret += ParseMemberData();
		ret += System.Environment.NewLine;
		ret += ParseCloseData();
		ret += System.Environment.NewLine;
		ret += ParseFinishData();
		ret += System.Environment.NewLine;
		ret += ParseHistoryData();
		ret += System.Environment.NewLine;
		ret += System.Environment.NewLine;

		return ret;
	}

	private string ParseCommon() {
		string ret = "";

		// After Reset this gives "mid:0,room:0,db:0" followed by a newline.
		ret = ret + "mid:" + m_myID;
		ret = ret + ",room:" + m_roomID;
		ret = ret + ",db:" + m_dbID;
		ret += System.Environment.NewLine;

		return ret;
	}

	private string ParseMemberData() {
		string ret = "";

		ret = ret + "m{" + System.Environment.NewLine;
		// Sorts the shared list in place by plNo ascending, so calling Parse also reorders
		// m_memberList; players 3,1,2 are written as "1P:…,2P:…,3P:…," with a trailing comma.
		m_memberList.Sort(( MemberData x, MemberData y ) => ( x.plNo - y.plNo ) );
		foreach( MemberData p in m_memberList ) {
		ret = ret + p.plNo + "P:";
		ret = ret + p.mid + ",";
		}
		ret += System.Environment.NewLine;
		ret += "}";
		ret += System.Environment.NewLine;

		return ret;
	}

	private string ParseCloseData() {
		// With no close members the whole section is left out, even when isError is set; the error
		// text is only written once members exist.
		if( m_closeData.member.Count <= 0 ) {
			return "";
		}
		else if( m_closeData.isError ) {
			return "c{Manager Error}" + System.Environment.NewLine;
		}
		string ret = "";

		ret = ret + "c{" + System.Environment.NewLine;
		foreach( CloseData.CloseMember d in m_closeData.member ) {
		ret += "{";
		// A member flagged isNone is written as "{none}", so each line keeps its place in the
		// list.
		if( d.isNone ) {
		ret += "none";
		}
		else {
		ret = ret + "dmg:" + d.dmg;
		ret = ret + ",id:" + d.mid;
		ret = ret + ",pt:" + d.pt;
		ret = ret + ",heal:" + d.heal;
		ret = ret + ",time:" + d.time;
		ret = ret + ",single:" + d.single;
		ret = ret + ",fast:" + d.fast;
		ret = ret + ",alive:" + d.alive;
		ret = ret + ",ttl:" + d.totalQuiz;
		ret = ret + ",correct:" + d.totalCorrect;
		}
		ret = ret + "}" + System.Environment.NewLine;
		}
		ret = ret + "isClear:" + m_closeData.isClear + System.Environment.NewLine;
		ret = ret + "acc:" + m_closeData.teamAcc + System.Environment.NewLine;
		ret += "}";
		ret += System.Environment.NewLine;

		return ret;
	}

	private string ParseFinishData() {
		string ret = "";

		ret = ret + "f{" + System.Environment.NewLine;
		ret += "s{";
		ret = ret + "pt:" + m_finishData.sendPt;
		ret = ret + "}" + System.Environment.NewLine;
		// Entries are labelled r0, r1, … in list order, not by rank.
		for( int i = 0; i < m_finishData.recvData.Count; i++ ) {
		ret = ret + "r" + i + ":{";
		// F2 always writes two decimals, so 3.5 becomes "3.50"; the decimal separator follows the
		// current culture.
		ret = ret + "pt:" + string.Format( "{0:F2}", m_finishData.recvData[i].pt );
		ret = ret + ",id:" + m_finishData.recvData[i].mid;
		ret = ret + ",rank:" + m_finishData.recvData[i].rank;
		ret = ret + ",reward:" + m_finishData.recvData[i].reward;
		// The flag is written as 1 or 0 rather than True or False.
		ret = ret + ",alive:" + (m_finishData.recvData[i].alive ? "1" : "0");
		ret = ret + "}" + System.Environment.NewLine;
		}
		ret = ret + "acc:" + m_finishData.teamAcc;
		ret += System.Environment.NewLine;
		ret += "}";
		ret += System.Environment.NewLine;

		return ret;
	}

	private string ParseHistoryData() {
		if( m_historyData.Count <= 0 ) {
			return "";
		}
		// Starting from the backup means history that SaveHistory stored earlier comes before this
		// block, and saving this result again grows the text further.
		string ret = backupHistory;

		ret = ret + "h{" + System.Environment.NewLine;
		foreach( HistoryData h in m_historyData ) {
		ret = ret + (h.isLogin ? "in" : "out") + ":";
		// A login of player 2 under leader 1 is written "in:2P-L:1P,".
		ret = ret + h.plNo + "P" + "-L:" + h.leaderNo + "P" + ",";
		}
		ret += System.Environment.NewLine;
		ret += "}";
		ret += System.Environment.NewLine;

		return ret;
	}

	private void ResetCommonData() {
		m_myID = 0;
		m_roomID = 0;
		m_dbID = 0;
	}

	private void ResetMemberData() {
		m_memberList.Clear();
	}

	private void ResetCloseData() {
		m_closeData.isError = false;
		m_closeData.member.Clear();
		m_closeData.teamAcc = 0;
	}

	private void ResetFinishData() {
		m_finishData.sendPt = 0;
		m_finishData.recvData.Clear();
		m_finishData.teamAcc = 0;
	}

	private void ResetHistoryData() {
		m_historyData.Clear();
	}

	public void MakeBrokePartsInfo( RaidEnemy raidEnemy )
	{
		// A null enemy, or one without part objects, keeps the earlier broken-parts string.
		if( raidEnemy == null )
		{
			return;
		}

		//パーツがない敵だったら処理終了
		if( !raidEnemy.IsExistPartsObject )
		{
			return;
		}

		//無かった時の為、初期化する
		List<string> brokePartsIDList = new List<string>();

		//敵に属しているパーツを取得
		List<RaidEnemyPartsObject> partsList = raidEnemy.PartsObjectList;

		//1つずつIDを取得していく
		foreach( var parts in partsList )
		{
			//死亡フラグが真だったら
			if( parts.IsDead() )
			{
				//リストに追加
				brokePartsIDList.Add( parts.UniqueID.ToString() );
			}
		}

		// If no part is dead the earlier list is kept rather than cleared; only Reset empties it.
		// Otherwise the IDs are joined as "id1,id2".
		if( brokePartsIDList.Count > 0 )
		{
			//リストが1件以上あった時、保存する
			m_brokePartsUniqueIDList = string.Join( "," , brokePartsIDList.ToArray() );
		}
	}
}
