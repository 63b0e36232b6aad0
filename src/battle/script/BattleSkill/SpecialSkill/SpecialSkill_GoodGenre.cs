/*
 * Requests good-genre quiz data from the quiz manager and, once the request's callback fires,
 * sends a ball from the caster's large character image to the answer window. Action returns false
 * while the data loads and while the ball flies, then destroys the ball and returns true.
 */
using System;
using UnityEngine;

/// <summary>
/// 特殊スキル：得意ジャンル連続出題
/// </summary>
class SpecialSkill_GoodGenre : SpecialSkill_Base
{
	private enum State
	{
		FetchQuizData,
		FetchFinish,
		WaitBall,
		Finish
	}
	
	private Ball _ball;
	private SpecialSkill_GoodGenre.State state;
	protected string ballHitCallBack = string.Empty;
	
	public SpecialSkill_GoodGenre(Card card) : base(card)
	{
		this.ballHitCallBack = "OnGoodGenreBallHit";
	}
	
	
	protected override void SetupAction()
	{
		this.state = SpecialSkill_GoodGenre.State.FetchQuizData;
		// The callback only switches the state to FetchFinish; the next Action call creates the
		// ball.
		EL_Singleton<QuizManager>.GetInstance().RequestGoodGenreQuizData(delegate
		{
			this.state = SpecialSkill_GoodGenre.State.FetchFinish;
		});
	}
	
	protected override bool Action()
	{
		if (this.state == SpecialSkill_GoodGenre.State.FetchFinish)
		{
			GameObject answerWindow = EL_Singleton<QuizManager>.GetInstance().AnswerWindow;
			this._ball = (Ball)UnityEngine.Object.Instantiate(this._card.ball);
			Vector3 position = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(this._card.CardCharaBig.transform.position);
			position = new Vector3(position.x, position.y, 0f);
			position = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(position);
			Vector3[] points = new Vector3[] { position, answerWindow.transform.position + new Vector3(0f, 0f, -1f) };
			this._ball.Setup(4, points, DEFAULT_RETURN_WAIT_TIME, this.ballHitCallBack, this._card.gameObject, this._card.gameObject, false, -1);
			// Moving to WaitBall stops this branch from creating a second ball.
			this.state = SpecialSkill_GoodGenre.State.WaitBall;
			return false;
		}
		if (this._ball != null && this._ball.IsEnd)
		{
			UnityEngine.Object.Destroy(this._ball.gameObject);
			this._ball = null;
			return true;
		}
		return false;
	}
}
