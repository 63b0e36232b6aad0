/*
 * Holds the difficulty-panel settings: a list of difficulty values, an overall prob value and a
 * list of per-entry probability records. They are filled either from a JSON object by json2Data or
 * from an LS record by LSToData, and each load builds fresh lists. The getters return the stored
 * lists directly, and MakeEmptyData resets prob and the record list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
public class DifficultyPanelData : AbstractData
{
	public const string PROBRATE = "prob";
	public const string PANELPROBS = "panelProb";
	public const string DIFFICULTY_PANELINFO = "DifficultPanelInfo";
	public const string DIFFICULTY = "difficulty";
	
	private int m_prob;
	private List<DifficultyPanelProbData>	m_difficultyPanelDataList;
	private List<int> m_difficultyList;
	
	public DifficultyPanelData()
	{
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		if(jsonObj == null)
		{
			return;
		}
		

		if(jsonObj.HasField(DIFFICULTY))
		{
			m_difficultyList = new List<int>();
			ArrayList jsonArray = jsonObj.GetField (DIFFICULTY).list;
			
			// A null or empty difficulty array ends parsing here, so prob and the record list are
			// reset and the panel probabilities are not read.
			if(jsonArray == null || jsonArray.Count == 0)
			{
				MakeEmptyData();
				return;
			}
			else
			{
				for (int i = 0; i < jsonArray.Count; i++)
				{
					JSONObject temp = (JSONObject)jsonArray[i];
					m_difficultyList.Add((int)temp.l);
				}
			}
		}
		else
		{
			// The same reset happens when the key is missing, and m_difficultyList keeps whatever
			// it held before.
			MakeEmptyData();
			return;
		}

		m_prob = jsonObj.GetInt(PROBRATE, 0);
		m_difficultyPanelDataList = new List<DifficultyPanelProbData>();
		if(jsonObj.HasField(PANELPROBS))
		{
			ArrayList jsonArray = jsonObj.GetField (PANELPROBS).list;
			foreach (JSONObject info in jsonArray) 
			{
				DifficultyPanelProbData panelProbData = new DifficultyPanelProbData ();
				panelProbData.json2Data(info);
				this.m_difficultyPanelDataList.Add(panelProbData);
			}
		}
	}
	
	public void LSToData(LSDifficultyPanelData lsData)
	{
		if(lsData == null)
		{
			return;
		}
		m_prob = lsData.Prob;
		m_difficultyPanelDataList = new List<DifficultyPanelProbData>();
		m_difficultyList = new List<int>();

		foreach(int type in lsData.difficultyList)
		{
			m_difficultyList.Add(type);
		}
		// Reads exactly probLength records from nDPanelProbDataList, so that list must hold at
		// least that many.
		int probLength = lsData.probLength;
		for (int i = 0; i < probLength; i++)
		{
			DifficultyPanelProbData panelProbData = new DifficultyPanelProbData();
			LSDifficultyProbData data = lsData.nDPanelProbDataList[i];
			panelProbData.Prob = data.Prob;
			panelProbData.Types = data.Types;
			panelProbData.RatioTypeDic = data.RatioTypeDic;
			panelProbData.RatioValueDic = data.RatioValueDic;
			// Records with no type list fall back to the single Type, RatioType and RatioValue
			// fields. For example, Type 3, RatioType 1 and RatioValue 50 give types [3], ratio
			// types {3:1} and ratio values {3:50}, while a Type of 0 gives empty collections.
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
			this.m_difficultyPanelDataList.Add(panelProbData);
		}
	}	
	
	public void MakeEmptyData()
	{
		m_prob = 0;
		m_difficultyPanelDataList = new List<DifficultyPanelProbData>();
	}
	
	public int Prob
	{
		get
		{
			return m_prob;
		}
	}
	
	public List<int> difficultyList
	{
		get
		{
			return m_difficultyList;
		}
	}
	
	public List<DifficultyPanelProbData> PanelProbDataList
	{
		get
		{
			return m_difficultyPanelDataList;
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
}
