/*
 * Saves and restores over-kill quest progress through a MsgPack string. MakeSaveString copies the
 * two scores, the rank-info and score-target lists, the two effect-level thresholds and the rule
 * page link from an OverKillQuestData into an LSOverKillQuestData, then packs it. Parse unpacks
 * that type and copies the same members back into a new OverKillQuestData. A null quest saves as
 * an empty string, and a null or empty string parses to null.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each field starts with a value, so a fresh instance holds zero scores, empty lists and an empty
/// link rather than nulls.
/// </summary>
public class LSOverKillQuestData
{
	private float m_initScore  = 0f;      // 初期の状態
	private float m_currentScore  = 0f;   // 今回のスコアをプラスした状態
	private List<OverKillQuestData.OverKillRankInfo> m_rankInfoList = new List<OverKillQuestData.OverKillRankInfo>();
	private List<int> m_scoreTargetList = new List<int>();
	private int m_effectLevelThrsM  = 0;
	private int m_effectLevelThrsL  = 0;
	private string m_rulePageUrl  = string.Empty;
	// ゲッタ/セッタ ------------------------------------------------------------
	public float InitScore
	{
		get { return this.m_initScore; }
		set	{this.m_initScore = value; }
	}

	public float CurrentScore
	{
		get { return this.m_currentScore; }
		set	{this.m_currentScore = value; }
	}
	
	public List<OverKillQuestData.OverKillRankInfo> RankInfoList
	{
		get { return this.m_rankInfoList; }
		set	{this.m_rankInfoList = value; }
	}
	
	public List<int> ScoreTargetList
	{
		get { return this.m_scoreTargetList; }
		set	{this.m_scoreTargetList = value; }
	}
	
	public int EffectLevelThrsM
	{
		get { return this.m_effectLevelThrsM; }
		set	{this.m_effectLevelThrsM = value; }
	}
	
	public int EffectLevelThrsL
	{
		get { return this.m_effectLevelThrsL; }
		set	{this.m_effectLevelThrsL = value; }
	}
	
	public string RulePageUrl
	{
		get { return this.m_rulePageUrl; }
		set	{this.m_rulePageUrl = value; }
	}
}

public class LSOverKillQuestDataManager
{
	public static string MakeSaveString( OverKillQuestData tmp )
	{
		// 非表示
		if ( tmp == null ) {
			return string.Empty;
		}		

		LSOverKillQuestData resultData = new LSOverKillQuestData();
		
		resultData.CurrentScore = tmp.CurrentScore;
		resultData.InitScore    = tmp.InitScore;
		resultData.RankInfoList = new List<OverKillQuestData.OverKillRankInfo>( );
		// Both lists are rebuilt as new List instances, so later adds or removes on the quest's
		// own lists do not change this record. The rank-info elements themselves are added as they
		// are.
		foreach( OverKillQuestData.OverKillRankInfo info in tmp.RankInfoList ) {
			resultData.RankInfoList.Add( info );
		}

		resultData.ScoreTargetList = new List<int>( );
		foreach( int scoreTarget in tmp.ScoreTargetList ) {
			resultData.ScoreTargetList.Add( scoreTarget );
		}
		
		resultData.EffectLevelThrsM = tmp.EffectLevelThrsM;
		resultData.EffectLevelThrsL = tmp.EffectLevelThrsL;
		resultData.RulePageUrl      = tmp.RulePageUrl;
		
		// 出力にmsgpackを使用(4bitずつにばらばらにして返ってくる)
		MsgPack.ObjectPacker opTree = new MsgPack.ObjectPacker();
		return opTree.PackAndStringizing(resultData);
	}
	
	public static OverKillQuestData Parse( string str )
	{
		if( string.IsNullOrEmpty( str ) )
		{
			return null;
		}
		MsgPack.ObjectPacker opTree = new MsgPack.ObjectPacker();
		// The foreach loops below throw if the unpacked record comes back with a null RankInfoList
		// or ScoreTargetList.
		LSOverKillQuestData tmp = opTree.Unpack<LSOverKillQuestData> (opTree.GetBytes( str ));
		
		OverKillQuestData resultData = new OverKillQuestData();
		
		resultData.CurrentScore = tmp.CurrentScore;
		resultData.InitScore    = tmp.InitScore;
		resultData.RankInfoList = new List<OverKillQuestData.OverKillRankInfo>( );
		// Parse gives the returned quest its own new lists as well, so the unpacked record and the
		// result never share a List instance.
		foreach( OverKillQuestData.OverKillRankInfo info in tmp.RankInfoList ) {
			resultData.RankInfoList.Add( info );
		}

		resultData.ScoreTargetList = new List<int>( );
		foreach( int scoreTarget in tmp.ScoreTargetList ) {
			resultData.ScoreTargetList.Add( scoreTarget );
		}
		
		resultData.EffectLevelThrsM = tmp.EffectLevelThrsM;
		resultData.EffectLevelThrsL = tmp.EffectLevelThrsL;
		resultData.RulePageUrl      = tmp.RulePageUrl;
		
		return resultData;
	}
}
