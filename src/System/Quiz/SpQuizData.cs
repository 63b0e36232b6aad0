/*
 * Bundles a special quiz type with the quiz data it uses. Each constructor sets the type and the
 * quiz list, and some also set a gauge parameter or QTE data, leaving the other fields at their
 * defaults.
 */
using System.Collections.Generic;
public class SpQuizData
{
	public enum SpQuizType
	{
		SingleQTE = 0,
		YesNoSingleQTE,
		RightBrainPanelQTE,
		CountUpPanelQTE,
		TimingPanelQTE,
		/// <summary>
		/// Follows the last type, so it equals 5 and the real types run from 0 to 4.
		/// </summary>
		Max
	}

	public SpQuizData.SpQuizType SpType;
	public List<QuizData> QuizDataList;
	public SingleQteData.GaugeParam GaugeParam;
	public SingleQteData qteData;

	public SpQuizData(SpQuizData.SpQuizType type , QuizData quizData)
	{
		this.SpType = type;
		this.QuizDataList = new List<QuizData>();
		this.QuizDataList.Add(quizData);
	}
	
	public SpQuizData(SpQuizData.SpQuizType type , List<QuizData> quizDataList)
	{
		this.SpType = type;
		this.QuizDataList = quizDataList;
	}
	
	public SpQuizData(SpQuizData.SpQuizType type , List<QuizData> quizDataList , SingleQteData.GaugeParam gaugeParam)
	{
		this.SpType = type;
		this.QuizDataList = quizDataList;
		this.GaugeParam = gaugeParam;
	}

	public SpQuizData(SpQuizData.SpQuizType type , QuizData quizData , SingleQteData qteData)
	{
		this.SpType = type;
		this.QuizDataList = new List<QuizData>();
		this.QuizDataList.Add(quizData);
		this.qteData = qteData;
	}
}
