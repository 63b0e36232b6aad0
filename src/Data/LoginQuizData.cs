/*
 * Holds a login quiz parsed from JSON and builds the request sent after answering. The JSON
 * constructor reads the state and, unless it is After, the quiz id, image, answer count, quiz text
 * with each "@@" turned into a newline, the answers in random order with the first JSON entry
 * marked correct, and the correct, count and miss rewards in that order. IsExecutable and IsHold
 * test the state, and CreateResultRequest pairs the stored quiz id with a selected id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginQuizData : AbstractData {
	public class ResultRequestParam
	{
		public ResultRequestParam(bool correct,int quizId, int selectId)
		{
			IsCorrect = correct;
			QuizId = quizId;
			SelectID = selectId;
		}
		public bool IsCorrect { get; private set; }

		/// <summary>クイズID</summary>
		public int QuizId { get; private set; }

		/// <summary>選択したID</summary>
		public int SelectID { get; private set; }
	}

	/// <summary>
	/// 回答内容
	/// </summary>
	public class AnswerInfo
	{
		public bool isCorrect;
		public int order;
		public int id = -1;
		public string text = string.Empty;
		public int index = -1;
		public string ratio = string.Empty;
	}

	public enum State
	{
		None	= 0,
		Before	= 1,
		After	= 2,
		Max		= 3,
	}

	public State state;
	public int quizId;
	public string imgName = string.Empty;
	/// <summary>
	/// クイズ文（実際の改行に置き換わった文章入れておく！）
	/// </summary>
	public string quizText = string.Empty;

	public int answerCount; // 答えられる回数
	public int CountNext { get; private set; }	//次に回答できる残り回数

	/// <summary>
	/// 回答リスト
	/// </summary>
	public List<AnswerInfo> answerInfoList = new List<AnswerInfo>();

	public Texture2D image;

	private List<LoginQuizRewardInfo.Reward> m_rewards = null;			//報酬リスト
	public bool HasCountReward { get; private set; }					// カウント報酬持っているか


	/// <summary>
	/// Unity's integer Random.Range excludes the upper bound, so each comparison returns -1, 0 or 1
	/// at random and Sort leaves an arbitrary order.
	/// </summary>
	private static System.Comparison<AnswerInfo> shuffleComparison = (a,b)=>{
		return Random.Range(-1,2);
	};

	public LoginQuizData()
	{

	}

	public LoginQuizData(JSONObject src)
	{
		state = (State)src.GetInt("state", 0);
		// An answered quiz stops here: text, answers and rewards keep their defaults and m_rewards
		// stays null, so GetRewards needs a quiz parsed in another state.
		if (state == State.After) return;	//回答後は解析せず終了

		quizId = src.GetInt("quizid", 0);
		imgName = src.GetString("img", string.Empty);

		//回答可能回数
		answerCount = src.GetInt("count", 0);

		//クイズ文
		quizText = convertJSONUnicode2UTF8WithoutEncoding(src.GetString("quizText", string.Empty)).Replace("@@","\n");

		//回答文
		ArrayList json = src.GetField("answerArray").list;
		for (int i = 0; i < json.Count; i++)
		{
			AnswerInfo info = new AnswerInfo();
			string tmp = convertJSONUnicode2UTF8WithoutEncoding(json[i].ToString());
			// The serialized element keeps its surrounding quotes; two or more characters lose the
			// first and last, e.g. the 7-character "apple" gives apple, and shorter values become
			// empty.
			if (tmp.Length < 2) {
				tmp = string.Empty;
			}
			else {
				tmp = tmp.Substring(1, tmp.Length - 2);	//先頭と末尾の"を削る
			}

			// id keeps the index in the JSON array, so after shuffling id 0 is always the correct
			// answer.
			info.id = i;	//idは元配列と同じ
			info.text = tmp;
			info.isCorrect = (i == 0); //先頭が正解

			answerInfoList.Add(info);
		}
		//回答順をランダム入替
		answerInfoList.Sort(shuffleComparison);

		//報酬情報作成
		m_rewards = new List<LoginQuizRewardInfo.Reward>();

		//正解報酬
		var r = LoginQuizRewardInfo.ParseReward("correctReward", src,  LoginQuizRewardInfo.Reward.Kind.CORRECT);
		if (r != null) {
			m_rewards.Add(r);
		}

		//カウント報酬
		r = LoginQuizRewardInfo.ParseReward("countReward", src, LoginQuizRewardInfo.Reward.Kind.COUNT);
		if (r != null) {
			// Set only when ParseReward returns a reward for the count key.
			HasCountReward = true;
			m_rewards.Add(r);
		}
		
		//カウント報酬までの残り回数
		CountNext = src.GetInt("countNext", 0);

		//外れ報酬
		r = LoginQuizRewardInfo.ParseReward("missReward", src, LoginQuizRewardInfo.Reward.Kind.MISS);
		if (r != null) {
			m_rewards.Add(r);
		}
	}

	/// <summary>
	/// 挑戦結果リクエスト情報生成
	/// </summary>
	/// <param name="correct"></param>
	/// <param name="selectId"></param>
	/// <returns></returns>
	public ResultRequestParam CreateResultRequest(bool correct,int selectId)
	{
		return new ResultRequestParam(correct, quizId, selectId);
	}

	/// <summary>
	/// 回答できるかどうか
	/// </summary>
	/// <returns>真なら回答可能</returns>
	public bool IsExecutable()
	{
		return state == State.Before;
	}

	/// <summary>
	/// このクイズ情報を保持する必要があるかどうか
	/// </summary>
	/// <returns>真なら保持する必要がある</returns>
	public bool IsHold()
	{
		// Before and After both need keeping; None and Max do not.
		return state == State.Before || state == State.After;
	}

	/// <summary>報酬一覧を取得</summary>
	public LoginQuizRewardInfo.Reward[] GetRewards()
	{
		return m_rewards.ToArray();
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
