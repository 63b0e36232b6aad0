/*
 * Holds a quiz result as public fields: quiz id, retire value, and normal and climax answer
 * selections.
 */
using UnityEngine;

public class WizQuizResultPost
{
	public int QuizId;
	public int Retire;
	public NormalResult[] NormalQuizResult;
	public ClimaxResult[] ClimaxQuizResult;

	public class NormalResult
	{
		public int quizId;
		public int select;
	}

	public class ClimaxResult
	{
		public int quizId;
		public int select;
	}
}
