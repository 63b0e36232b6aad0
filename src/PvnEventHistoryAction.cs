/*
 * Requests one page of PvN event history, building the query string from the PageNo and NumPerPage
 * properties, so callers set those before request2Server. The reply becomes a complete flag, a
 * total record count and a list of PvnEventHistoryData for receivePvnEventHistory. A negative
 * result code sends true, 0 and null instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PvnEventHistoryAction : AbstractNetworkAction
{
	public const string PARAM_PAGE_NUM      = "pageNo=";
	public const string PARAM_NUM_PER_PAGE      = "numPerPage=";
	
	private int pageNo 		= 1;
	public int PageNo
	{
		get{ return this.pageNo;}
		set{ this.pageNo=value;}
	}
	private int numPerPage 	= 10;
	public int NumPerPage
	{
		get{ return this.numPerPage ;}
		set{ this.numPerPage =value;}
	}

	public PvnEventHistoryAction () : base()
	{

	}

	//サーバリクエスト
	public void request2Server()
	{
		url = HOST + "/pvneventranking/gethistory";
		// With the defaults this appends ?pageNo=1&numPerPage=10 to the URL.
		String request = "?"+PARAM_PAGE_NUM+pageNo+"&"+PARAM_NUM_PER_PAGE+numPerPage;
		
		url = url + request;
		
		openConnection();
	}

	//アクションの処理
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0)
		{
			NetworkRequestManager.GetInstance().receivePvnEventHistory(result,true,0, null);
			return;
		}
		
		//コンプリート
		bool comSt = (int)jsonObject.GetField("comSt").n == 0;
		
		//総レコード数
		int totalRecords = 0;
		if(jsonObject.HasField("totalRecords"))
		{
			// Stays 0 when the server omits the count.
			totalRecords = (int)jsonObject.GetField("totalRecords").n;	
		}
		
		List<PvnEventHistoryData> data = new List<PvnEventHistoryData>();
		if(jsonObject.HasField("history"))
		{
			JSONObject histories = jsonObject.GetField("history");
			ArrayList historyList = histories.list;
			
			for (int j = 0; j < historyList.Count; j++)
			{
				JSONObject hisObj = (JSONObject)historyList[j];
				PvnEventHistoryData d = new PvnEventHistoryData();
				d.json2Data( hisObj);
				data.Add(d);
			}
			
			// An empty history array also becomes null, so receivers see null both when the field
			// is missing and when it has no entries.
			if(data.Count == 0)
			{
				data = null;
			}
		}
		else
		{
			data = null;
		}
		
		NetworkRequestManager.GetInstance().receivePvnEventHistory(result,comSt,totalRecords,data);
		return;
	}
	
	
}
