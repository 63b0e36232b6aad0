/*
 * Holds a special panel's prob value, group id and list of SpPanelProbData entries, and moves them
 * between three forms. Server JSON is read by json2Data. A flat player-status JSON is written by
 * MakeJsonDataForPlayerStatus and read back by playersStatusJsonToData. LS records are read by
 * LSToData and written by GetConvertedSpecialPanelDataToLS. The player-status form stores each
 * entry's fields under keys suffixed with the entry's index, so the writer and the reader must
 * build keys the same way. Sub and Ext ratio values travel only through the JSON read by json2Data
 * and through the LS forms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
public class SpecialPanelData : AbstractData
{
	public const string PANELINFO = "PanelInfo";
	public const string PROBRATE = "prob";
	public const string GROUPID = "groupId";
	public const string PANELPROBS = "panelProb";
	
	/// <summary>
	/// These are the keys of the flat player-status JSON; entry and type indices are appended to
	/// them.
	/// </summary>
	public const string SP_PANEL_PROB = "SP_PANEL_PROB";
	public const string SP_PANEL_GROUPID = "SP_PANEL_GROUPID";
	public const string SP_PANEL_NUM_PROBDATA = "SP_PANEL_NUM_PROBDATA";
	public const string SP_PANEL_DATA_PROB = "SP_PANEL_DATA_PROB";
	public const string SP_PANEL_DATA_TYPE = "SP_PANEL_DATA_TYPE";
	public const string SP_PANEL_DATA_RATIOTYPE = "SP_PANEL_DATA_RATIOTYPE";
	public const string SP_PANEL_DATA_RATIOVALUE = "SP_PANEL_DATA_RATIOVALUE";
	
	private int m_prob;
	private int m_groupId;
	private List<SpPanelProbData>	m_panelProbDataList;
	
	public SpecialPanelData()
	{
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		if(jsonObj == null)
		{
			return;
		}
		m_prob = jsonObj.GetInt(PROBRATE, 0);
		// groupId is only overwritten when present, so an absent key keeps the previous value.
		if(jsonObj.HasField(GROUPID))
		{
			m_groupId = jsonObj.GetInt(GROUPID, 0);
		}
		m_panelProbDataList = new List<SpPanelProbData>();
		if(jsonObj.HasField(PANELPROBS) == true)
		{
			ArrayList jsonArray = jsonObj.GetField (PANELPROBS).list;
			foreach (JSONObject info in jsonArray) 
			{
				SpPanelProbData panelProbData = new SpPanelProbData ();
				panelProbData.json2Data(info);
				this.m_panelProbDataList.Add(panelProbData);
			}
		}
	}

	public JSONObject MakeJsonDataForPlayerStatus()
	{
		JSONObject jsonObj = new JSONObject (JSONObject.Type.OBJECT);
		jsonObj.AddField (SP_PANEL_PROB,Prob);
		jsonObj.AddField (SP_PANEL_GROUPID,GroupId);
		List<SpPanelProbData> panelProbDataList = PanelProbDataList;
		// The count written here includes null entries, which are skipped below, so the reader
		// rebuilds each skipped slot as an entry with prob 0 and no types.
		int categoryNum = panelProbDataList.Count;
		jsonObj.AddField (SP_PANEL_NUM_PROBDATA,categoryNum);
		
		for(int i = 0; i < categoryNum; i++)
		{
			SpPanelProbData probData = panelProbDataList[i];
			if(probData == null)
			{
				continue;
			}
			jsonObj.AddField ((SP_PANEL_DATA_PROB + i),probData.Prob);
			for(int j=0; j<probData.Types.Count; j++)
			{
				string type = SP_PANEL_DATA_TYPE;
				string ratioType = SP_PANEL_DATA_RATIOTYPE;
				string ratioValue = SP_PANEL_DATA_RATIOVALUE;
				// The first type of entry i uses the bare key plus i, and later types add _n
				// first, so entry 1's second type is written as SP_PANEL_DATA_TYPE_21.
				if(j > 0 )
				{
					type = type + "_" + (j + 1);
					ratioType = ratioType + "_" + (j + 1);
					ratioValue = ratioValue + "_" + (j + 1);
				}
				int key = probData.Types[j];
				jsonObj.AddField ((type + i),key);
				int attribute = 0;
				// TryGetValue leaves 0 when a type has no ratio entry, so a missing value is
				// written as 0.
				probData.RatioTypeDic.TryGetValue(key,out attribute);
				jsonObj.AddField ((ratioType + i),attribute);
				int ratio = 0;
				probData.RatioValueDic.TryGetValue(key,out ratio);
				jsonObj.AddField ((ratioValue + i),ratio);
			}

		}
		return jsonObj;
	}	
	
	public void playersStatusJsonToData(JSONObject jsonObj)
	{
		if(jsonObj == null)
		{
			return;
		}
		m_prob = jsonObj.GetInt(SP_PANEL_PROB, 0);
		m_groupId = jsonObj.GetInt(SP_PANEL_GROUPID, 0);
		m_panelProbDataList = new List<SpPanelProbData>();
		int categoryNum = jsonObj.GetInt(SP_PANEL_NUM_PROBDATA,0);
		// Rebuilds categoryNum entries; a missing count gives none.
		for(int i = 0; i < categoryNum; i++)
		{
			SpPanelProbData panelProbData = new SpPanelProbData ();
			panelProbData.Prob = jsonObj.GetInt (SP_PANEL_DATA_PROB + i,0);
			panelProbData.Types = new List<int>();
			panelProbData.RatioTypeDic = new Dictionary<int,int>();
			panelProbData.RatioValueDic = new Dictionary<int,int>();
			int j = 0;
			while(true)
			{
				string type = SP_PANEL_DATA_TYPE;
				string ratioType = SP_PANEL_DATA_RATIOTYPE;
				string ratioValue = SP_PANEL_DATA_RATIOVALUE;
				if(j > 0 )
				{
					type = type + "_" + (j + 1);
					ratioType = ratioType + "_" + (j + 1);
					ratioValue = ratioValue + "_" + (j + 1);
				}
				// The type lookup uses the same key scheme as the writer and stops at the first
				// missing or negative type. The Sub and Ext maps are left unset here.
				int key = jsonObj.GetInt(type + i,-1);
				if(key < 0)
				{
					break;
				}
				panelProbData.Types.Add(key);
				int attribute = jsonObj.GetInt (ratioType + i,0);
				// Add throws if a type repeats within one entry.
				panelProbData.RatioTypeDic.Add(key,attribute);
				int ratio = jsonObj.GetInt (ratioValue + i,0);
				panelProbData.RatioValueDic.Add(key,ratio);
				j++;
			}
			this.m_panelProbDataList.Add(panelProbData);
		}
	}	
	
	public void LSToData(LSSpecialPanelData lsData)
	{
		if(lsData == null)
		{
			return;
		}
		m_prob = lsData.Prob;
		m_groupId = lsData.GroupId;
		m_panelProbDataList = new List<SpPanelProbData>();
		
		// Reads exactly probLength records from spPanelProbDataList.
		int probLength = lsData.probLength;
		for (int i = 0; i < probLength; i++)
		{
			SpPanelProbData panelProbData = new SpPanelProbData();
			LSSpPanelProbData data = lsData.spPanelProbDataList[i];
			panelProbData.Prob = data.Prob;
			panelProbData.Types = data.Types;
			panelProbData.RatioTypeDic = data.RatioTypeDic;
			panelProbData.RatioValueDic = data.RatioValueDic;
			// The Sub and Ext maps are taken over only when the LS record has them; otherwise the
			// new entry's maps stay at their default.
			if (data.RatioValueSubDic != null)
			{
				panelProbData.RatioValueSubDic = data.RatioValueSubDic;
			}
			if (data.RatioValueExtDic != null)
			{
				panelProbData.RatioValueExtDic = data.RatioValueExtDic;
			}
			// Records without a type list are rebuilt from the single Type, RatioType and
			// RatioValue fields, and Type 0 gives empty collections.
			if( data.Types == null || data.Types.Count == 0)
			{
				if( data.Type != 0 )
				{
					panelProbData.Types = new List<int>();
					panelProbData.Types.Add(data.Type);
					panelProbData.RatioTypeDic = new Dictionary<int,int>();
					panelProbData.RatioTypeDic.Add(data.Type,data.RatioType);
					panelProbData.RatioValueDic = new Dictionary<int,int>();
					panelProbData.RatioValueDic.Add(data.Type,data.RatioValue);
				}
				else
				{
					panelProbData.Types = new List<int>();
					panelProbData.RatioTypeDic = new Dictionary<int,int>();
					panelProbData.RatioValueDic = new Dictionary<int,int>();
				}
			}
			this.m_panelProbDataList.Add(panelProbData);
		}
	}	
	
	public LSSpecialPanelData GetConvertedSpecialPanelDataToLS()
	{
		LSSpecialPanelData lsData = new LSSpecialPanelData();
		lsData.Prob = m_prob;
		lsData.GroupId = m_groupId;
		lsData.spPanelProbDataList = new List<LSSpPanelProbData>();
		
		List<SpPanelProbData> probDataList = m_panelProbDataList;
		// With a null entry list, probLength keeps whatever value the new LSSpecialPanelData
		// starts with, and the LS list stays empty.
		if(probDataList != null)
		{
			int probLength = probDataList.Count;
			lsData.probLength = probLength;
			
			for(int i = 0; i < probLength; i++)
			{
				SpPanelProbData probData = probDataList[i];
				// Null entries are skipped, so the LS list can be shorter than probLength.
				if(probData == null)
				{
					continue;
				}
				LSSpPanelProbData item = new LSSpPanelProbData();
				item.Prob = probData.Prob;
				// The LS item is given the entry's own list and maps, not new ones.
				item.Types = probData.Types;
				item.RatioTypeDic = probData.RatioTypeDic;
				item.RatioValueDic = probData.RatioValueDic;
				if (probData.RatioValueSubDic != null)
				{
					item.RatioValueSubDic = probData.RatioValueSubDic;
				}
				if (probData.RatioValueExtDic != null)
				{
					item.RatioValueExtDic = probData.RatioValueExtDic;
				}
				
				lsData.spPanelProbDataList.Add(item);
			}
		}
		
		return lsData;
	}
	
	public void MakeEmptyData()
	{
		// The group id is left unchanged.
		m_prob = 0;
		m_panelProbDataList = new List<SpPanelProbData>();
		m_panelProbDataList.Clear();
	}
	
	public int GroupId
	{
		get
		{
			return m_groupId;
		}
		set
		{
			m_groupId = value;
		}
	}
	
	public int Prob
	{
		get
		{
			return m_prob;
		}
		set
		{
			m_prob = value;
		}
	}

	public List<SpPanelProbData> PanelProbDataList
	{
		get
		{
			return m_panelProbDataList;
		}
		set
		{
			m_panelProbDataList = value;
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
}
