/*
 * Holds the quiz-type panel settings: a list of quiz type values, an overall prob value and
 * per-entry probability records, loaded from JSON by json2Data or from an LS record by LSToData.
 * The getters hand out the stored lists directly, and MakeEmptyData resets prob and the record
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
public class NewQuizPanelData : AbstractData
{
	public const string PROBRATE = "prob";
	public const string PANELPROBS = "panelProb";
	public const string QUIZTYPE_PANELINFO = "QuizTypePanelInfo";
	public const string QUIZTYPE = "quizType";
	
	private int m_prob;
	private List<newQuizPanelProbData>	m_newQuizPanelDataList;
	private List<int> m_quizTypeList;
	
	public NewQuizPanelData()
	{
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		if(jsonObj == null)
		{
			return;
		}

		// An absent quizType key does not stop parsing: m_quizTypeList keeps its previous value,
		// and prob and the panel records are still read.
		if(jsonObj.HasField(QUIZTYPE) == true)
		{
			m_quizTypeList = new List<int>();
			ArrayList jsonArray = jsonObj.GetField (QUIZTYPE).list;
			for (int i = 0; i < jsonArray.Count; i++)
			{
				JSONObject temp = (JSONObject)jsonArray[i];
				m_quizTypeList.Add((int)temp.l);
			}
		}

		// A missing prob key yields 0, and a missing panelProb key leaves the record list empty
		// rather than null.
		m_prob = jsonObj.GetInt(PROBRATE, 0);
		m_newQuizPanelDataList = new List<newQuizPanelProbData>();
		if(jsonObj.HasField(PANELPROBS) == true)
		{
			ArrayList jsonArray = jsonObj.GetField (PANELPROBS).list;
			foreach (JSONObject info in jsonArray) 
			{
				newQuizPanelProbData panelProbData = new newQuizPanelProbData ();
				panelProbData.json2Data(info);
				this.m_newQuizPanelDataList.Add(panelProbData);
			}
		}
	}

	public void LSToData(LSNewQuizPanelData lsData)
	{
		if(lsData == null)
		{
			return;
		}
		m_prob = lsData.Prob;
		m_newQuizPanelDataList = new List<newQuizPanelProbData>();
		m_quizTypeList = new List<int>();
		foreach(int type in lsData.quizTypeList)
		{
			m_quizTypeList.Add(type);
		}

		// Only the first probLength entries of nQPanelProbDataList are read.
		int probLength = lsData.probLength;
		for (int i = 0; i < probLength; i++)
		{
			newQuizPanelProbData panelProbData = new newQuizPanelProbData();
			LSNewQuizProbData data = lsData.nQPanelProbDataList[i];
			panelProbData.Prob = data.Prob;
			panelProbData.Types = data.Types;
			panelProbData.RatioTypeDic = data.RatioTypeDic;
			panelProbData.RatioValueDic = data.RatioValueDic;
			// With no type list, a nonzero single Type becomes a one-entry list and one-entry
			// ratio maps keyed by that type. Type 0 yields empty collections, so later lookups
			// find nothing instead of meeting null.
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
			this.m_newQuizPanelDataList.Add(panelProbData);
		}
	}	
	
	public void MakeEmptyData()
	{
		m_prob = 0;
		m_newQuizPanelDataList = new List<newQuizPanelProbData>();
	}
	
	public int Prob
	{
		get
		{
			return m_prob;
		}
	}

	public List<int> quizTypeList
	{
		get
		{
			return m_quizTypeList;
		}
	}

	public List<newQuizPanelProbData> PanelProbDataList
	{
		get
		{
			return m_newQuizPanelDataList;
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
}
