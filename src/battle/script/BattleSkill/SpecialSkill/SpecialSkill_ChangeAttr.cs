/*
 * Sends a ball from the caster's large character image to the answer window and ends the skill
 * once the ball reports IsEnd. The constructor sets the hit callback name that Ball.Setup
 * receives.
 */
using UnityEngine;

/// <summary>
/// 特殊スキル：ジャンル変更
/// </summary>
class SpecialSkill_ChangeAttr : SpecialSkill_Base
{
	private Ball _ball;
	protected string ballHitCallBack = string.Empty;
	
	public SpecialSkill_ChangeAttr(Card card) : base(card)
	{
		this.ballHitCallBack = "OnSSkilBallHitGenre";
	}
	
	
	protected override void SetupAction()
	{
		GameObject answerWindow = EL_Singleton<QuizManager>.GetInstance().AnswerWindow;
		//初期化
		this._ball = (Ball)Object.Instantiate(this._card.ball);
		// The battle camera's screen position is flattened to z 0 and mapped back through the UI
		// camera, so both path ends are in UI space; the end point sits 1 unit in front of the
		// answer window.
		Vector3 position = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(this._card.CardCharaBig.transform.position);
		position = new Vector3(position.x, position.y, 0f);
		position = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(position);
		Vector3[] points = new Vector3[] { position, answerWindow.transform.position + new Vector3(0f, 0f, -1f) };
		this._ball.Setup(4, points, DEFAULT_RETURN_WAIT_TIME, this.ballHitCallBack, this._card.gameObject, this._card.gameObject, false, -1);
	}
	
	protected override bool Action()
	{
		if (this._ball.IsEnd)
		{
			Object.Destroy(this._ball.gameObject);
			this._ball = null;
			return true;
		}
		return false;
	}
	
	protected bool IsEndBall()
	{
		return this._ball.IsEnd;
	}
}
