/*
 * Holds the quiz-genre panel settings: genre values, an overall prob value and per-entry
 * probability records, filled from JSON by json2Data or from an LS record by LSToData. Each load
 * builds fresh lists for the data it reads, and the getters return them directly.
 */
using System.Collections;
using System.Collections.Generic;
public class QuizGenrePanelData : AbstractData
{
	public const string QUIZGENRE_PANELINFO = "QuizGenrePanelInfo";
	public const string QUIZGENRE = "quizGenre";
	public const string PROBRATE = "prob";
	public const string PANELPROBS = "panelProb";

	private int m_prob;
	private List<QuizGenrePanelProbData> m_genrePanelDataList;
	private List<int> m_quizGenreList;
	
	public QuizGenrePanelData()
	{
	}

	public override void json2Data(JSONObject jsonObj)
	{
		if(jsonObj == null)
		{
			return;
		}
		
		// Without a quizGenre key the genre list is left as it was, while prob and the records are
		// still parsed.
		if(jsonObj.HasField(QUIZGENRE))
		{
			m_quizGenreList = new List<int>();
			ArrayList jsonArray = jsonObj.GetField(QUIZGENRE).list;
			for (int i = 0; i < jsonArray.Count; i++)
			{
				JSONObject temp = (JSONObject)jsonArray[i];
				m_quizGenreList.Add((int)temp.l);
			}
		}
		
		m_prob = jsonObj.GetInt(PROBRATE, 0);
		m_genrePanelDataList = new List<QuizGenrePanelProbData>();
		if(jsonObj.HasField(PANELPROBS))
		{
			ArrayList jsonArray = jsonObj.GetField(PANELPROBS).list;
			foreach (JSONObject info in jsonArray) 
			{
				QuizGenrePanelProbData panelProbData = new QuizGenrePanelProbData ();
				panelProbData.json2Data(info);
				this.m_genrePanelDataList.Add(panelProbData);
			}
		}
	}
	
	public void LSToData(LSQuizGenrePanelData lsData)
	{
		if(lsData == null)
		{
			return;
		}
		m_prob = lsData.prob;
		m_genrePanelDataList = new List<QuizGenrePanelProbData>();
		m_quizGenreList = new List<int>();
		
		foreach(int type in lsData.quizGenreList)
		{
			m_quizGenreList.Add(type);
		}
		
		int probLength = lsData.probLength;
		// Each of the first probLength LS records is copied field by field. Unlike the other panel
		// loaders there is no fallback to a single Type field, so an LS record with null Types
		// gives a record with null Types.
		for (int i = 0; i < probLength; i++)
		{
			QuizGenrePanelProbData panelProbData = new QuizGenrePanelProbData();
			LSQuizGenreProbData data = lsData.quizGenreProbDataList[i];
			panelProbData.Prob = data.Prob;
			panelProbData.Types = data.Types;
			panelProbData.RatioTypeDic = data.RatioTypeDic;
			panelProbData.RatioValueDic = data.RatioValueDic;
			this.m_genrePanelDataList.Add(panelProbData);
		}
	}
	
	public void MakeEmptyData()
	{
		m_prob = 0;
		m_genrePanelDataList = new List<QuizGenrePanelProbData>();
	}
	
	public int Prob
	{
		get
		{
			return m_prob;
		}
	}
	
	public List<int> QuizGenreList
	{
		get
		{
			return m_quizGenreList;
		}
	}
	
	public List<QuizGenrePanelProbData> PanelProbDataList
	{
		get
		{
			return m_genrePanelDataList;
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
}
