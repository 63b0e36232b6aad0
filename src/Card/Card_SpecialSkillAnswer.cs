using System;
using System.Collections;
using UnityEngine;

//-------------------------------------------------------------------
// カードのスペシャルスキル(解答消し, SpecialSkill_Answer): 球が届いた解答を消す
//-------------------------------------------------------------------
public partial class Card : Character
{
	//!< 球が届いた解答の退場後に呼ぶ処理(球が到着時に OnSSkilBallHit より先に渡す).
	private Action m_onAnswerAwayCallBack;

	private void SetOnAnswerAwayCallBack(Action callBack)
	{
		m_onAnswerAwayCallBack = callBack;
	}

	//!< 解答消しの球が解答に届いた: 解答はクイズの解答消しの演出で退場し(QuizManager.OnAnswerBallHit)、退場し終えたら渡された処理を呼ぶ.
	private void OnSSkilBallHit(GameObject answer)
	{
		EL_Singleton<QuizManager>.GetInstance().SendMessage("OnAnswerBallHit", answer);
		StartCoroutine(WaitAnswerAway(answer, m_onAnswerAwayCallBack));
		m_onAnswerAwayCallBack = null;
	}

	private IEnumerator WaitAnswerAway(GameObject answer, Action callBack)
	{
		while (answer != null && answer.activeSelf)
		{
			yield return null;
		}
		if (callBack != null)
		{
			callBack();
		}
	}
}
