/*
 * Quiz data shared between 2P players. Setup copies the fields of a QuizData. ShuffleData then
 * reorders the answers at random while keeping correctNo on the same answer.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Coop2PSyncQuizData : Coop2PSocketDataBase
{
	public int quizID;
	public string quizText;
	public int genreId;
	public int genre;
	public int subGenreId;
	public int subGenre;
	public int difficult;
	public string[] answer = new string[6];
	public int type;				 		//	:For multiplay	
	public int answerRatio;
	
	public int attr;						//	:For multiplay
	public int correctNo;
	public int state;						//	:For multiplay
	public float limitASTime;
	
	public List<int> spPanelTypes;
	public Dictionary<int, int> spRatioTypeDic;
	public Dictionary<int, int> spRatioValueDic;
	
	public bool isBoost;
	public int boostedColor;

	public void Setup(QuizData qData)
	{
		quizID = qData.id;
		quizText = qData.text;
		genreId = qData.genreId;
		genre = (int)qData.genre;
		subGenreId = qData.subGenreId;
		subGenre = (int)qData.subGenre;
		difficult = qData.difficulty;
		// qData.answer may hold at most six entries; any unfilled slots keep their earlier values.
		for(int i=0; i < qData.answer.Length; i++)
		{
			answer[i] = qData.answer[i];
		}
		type = qData.type;
		answerRatio = qData.answerRatio;
		attr = qData.attr;
		correctNo = qData.correctNo;
		state = (int)qData.state;
		// These are the same list and dictionary objects as in qData, not copies, so later changes
		// on either side show in both.
		spPanelTypes = qData.spPanelTypes;
		spRatioTypeDic = qData.spPanelRatioTypeDic;
		spRatioValueDic = qData.spPanelRatioValueDic;
		isBoost = qData.isBoostAttr;
		boostedColor = qData.boostedColor;
		limitASTime = qData.limitASTime;
	}

	public void ShuffleData(int answerNum)
	{
		string temp;
		
		for(int i = 0; i < 5; i++)	// :Number of shuffles.
		{
			// Swaps each adjacent pair with even odds (Range gives 0–99). correctNo follows its
			// answer: for answerNum 3 and correctNo 0, swapping pair 0–1 and then pair 1–2 leaves
			// correctNo at 2.
			for(int index = 0; index < answerNum-1; index++)	// :Targetting number of answers for shuffle.
			{
				if(UnityEngine.Random.Range(0, 100) < 50)	//50%
				{
					temp = answer[index];
					answer[index] = answer[index + 1];
					answer[index + 1] = temp;
					if(this.correctNo == index)
					{
						this.correctNo = index + 1;
					}
					else if(this.correctNo == (index+1))
					{
						this.correctNo = index;
					}
				}
			}
		}
	}
}
