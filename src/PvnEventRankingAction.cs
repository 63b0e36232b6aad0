/*
 * Requests a page of PvN event rankings. The query string is built from the start order, page
 * number, page size and rank target. It adds ruleType and teamId only when they are zero or more,
 * and both default to -1, so they are left out until a caller sets them. The reply is split into
 * event info, the user's own rank and a sorted ranking list, each null when its field is absent.
 * All of it goes to receivePvnEventRanking with the complete flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PvnEventRankingAction : AbstractNetworkAction
{
	public const string PARAM_START_ORDER 		= "startOrder=";
	public const string PARAM_PAGE_NUM      	= "pageNo=";
	public const string PARAM_NUM_PER_PAGE      = "numPerPage=";
	public const string PARAM_RANKING_TARGET    = "rankType=";
	public const string PARAM_RULE_TYPE    		= "ruleType=";
	public const string PARAM_TEAM_ID           = "teamId=";
	
	
	public enum RankingTarget :int
	{
		DAILY 		= 0,
		TOTAL 		= 1,
		TOTAL_KILL 	= 2,
		ONE_TURN_KILL = 3,	// ワンターンキル加算型ギルド戦ポイント情報取得する(チーム参加用)
		MAX
	}
	
	
	// 開始オーダー数
	private int startOrder 		= 1;
	public int StartOrder
	{
		get{ return this.startOrder;}
		set{ this.startOrder=value;}
	}
	
	// ページ数
	private int pageNo 		= 1;
	public int PageNo
	{
		get{ return this.pageNo;}
		set{ this.pageNo=value;}
	}
	
	// 1ページ当たりの表示数
	private int numPerPage 	= 10;
	public int NumPerPage
	{
		get{ return this.numPerPage ;}
		set{ this.numPerPage =value;}
	}
	
	// ランキングターゲット
	private int m_rankTarget;
	public void setRankTarget(RankingTarget target)
	{
		m_rankTarget = (int)target;
	}
	public RankingTarget getRankTarget()
	{
		return (RankingTarget)m_rankTarget;
	}
	
	private int m_ruleType = -1;
	public int RuleType
	{
		get{ return this.m_ruleType ;}
		set{ this.m_ruleType = value;}
	}
	
	private int m_teamId = -1;
	public int TeamId
	{
		get{ return this.m_teamId ;}
		set{ this.m_teamId = value;}
	}
	
	
	
	public PvnEventRankingAction () : base()
	{

	}

	//サーバリクエスト
	public void request2Server()
	{
		url = HOST + "/pvneventranking/getranking";
		// The defaults give ?startOrder=1&pageNo=1&numPerPage=10&rankType=0. Setting RuleType to 2
		// and TeamId to 5 then appends &ruleType=2&teamId=5, in that order.
		String request = "?"+PARAM_START_ORDER+startOrder+"&"+PARAM_PAGE_NUM+pageNo+"&"+PARAM_NUM_PER_PAGE+numPerPage+"&"+PARAM_RANKING_TARGET+m_rankTarget;
		if(m_ruleType >= 0)
		{
			request += "&"+PARAM_RULE_TYPE+m_ruleType;
		}
		if(m_teamId >= 0)
		{
			request += "&"+PARAM_TEAM_ID+m_teamId;
		}
		url = url + request;
		
		openConnection();
	}

	//アクションの処理
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0)
		{
			// Error replies report complete as true and null for every data part.
			NetworkRequestManager.GetInstance().receivePvnEventRanking(result,true,null, null, null);
			return;
		}
		
		//コンプリート
		bool comSt = (int)jsonObject.GetField("comSt").n == 0;
				
		// イベント情報
		PvnEventRankInfoData eventInfo = new PvnEventRankInfoData();
		if(jsonObject.HasField("eventInfo"))
		{
			JSONObject eInfo  = jsonObject.GetField("eventInfo");
			eventInfo.json2Data(eInfo );
		}
		else
		{
			eventInfo = null;
		}
		
		// ユーザーのランキング
		PvnEventRankData userRank = new PvnEventRankData();
		if(jsonObject.HasField("userRank"))
		{
			JSONObject userObj = jsonObject.GetField("userRank");
			userRank.json2Data(userObj);
		}
		else
		{
			userRank = null;
		}
		
		//ランキング一覧
		List<PvnEventRankData> rankList = new List<PvnEventRankData>();
		string key = "rankings";
		if(jsonObject.HasField(key))
		{
			JSONObject rankings = jsonObject.GetField(key);
			ArrayList rankingList = rankings.list;
			
			for (int j = 0; j < rankingList.Count; j++)
			{
				JSONObject hisObj = (JSONObject)rankingList[j];
				PvnEventRankData d = new PvnEventRankData();
				d.json2Data( hisObj);
				rankList.Add(d);
			}
			
			if(rankList.Count>0)
			{
				// Sorted with the default comparer of PvnEventRankData, so the list order follows
				// that type's own comparison rather than server order.
				rankList.Sort();
			}
		}
		else
		{
			// A missing rankings field gives null, while a present but empty array gives an empty
			// list.
			rankList = null;
		}
		
		
		NetworkRequestManager.GetInstance().receivePvnEventRanking(result,comSt,eventInfo,userRank,rankList);
		return;
	}
}
