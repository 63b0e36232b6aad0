/*
 * Lowers the active-skill invoke limit by SSParam for each current quiz number, records the
 * extension length and turn count on the quiz manager, and shows a separate time-gauge effect.
 * Action waits for that gauge to request its end, re-initializes and blinks the quiz's own time
 * gauge, and returns true one call later.
 */
using System;
using UnityEngine;

/// <summary>
/// 特殊スキル：AS出題時間延長
/// </summary>
class SpecialSkill_ExtendASInvokeTime : SpecialSkill_Base
{
	private int m_state = 1;
	private QuizTimeGauge m_timeGauge;
	private QuizManager.State m_saveState;
	private float m_expandTime;
	
	public SpecialSkill_ExtendASInvokeTime(Card card) : base(card) {}
	
	
	protected override void SetupAction()
	{
		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
		
		//出題中の状態を退避
		QuizManager.State saveState = quizManager.GetBackupState();
		
		//出題時間を短縮
		float specialSkillParam = (float)this.SSParam;
		int specialSkillParam2 = this.SSParam2;
		// A limit of 30 with SSParam 2 at quiz number 3 becomes 30 − 2 × 3 = 24.
		quizManager.ApplyInvokeASLimitTime(quizManager.GetInvokeASLimitTime() - specialSkillParam * quizManager.GetCurrentQuizNum());
		quizManager.SetExtendASInvokeTime(specialSkillParam);
		quizManager.SetExtendASInvokeNumTurn(specialSkillParam2);
		
		Vector3 position = new Vector3(0f, 30f, -130f);
		// The effect gauge sits at y 30, or at y −62 when the backed-up state is Quiz.
		if (saveState == QuizManager.State.Quiz)
		{
			position.y = -62f;
		}
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/EffectTimeGauge"));
		EX2D_GUIController instance = EL_Singleton<EX2D_GUIController>.GetInstance();
		GameObject gameObject2 = gameObject;
		GameObject battleUiAnchor = instance.BattleUiAnchor;
		gameObject2.transform.parent = battleUiAnchor.transform;
		gameObject.transform.localPosition = position;
		
		//新しいゲージのエフェクト生成
		this.m_timeGauge = gameObject.GetComponent<QuizTimeGauge>();
		this.m_timeGauge.Initialize(specialSkillParam);
		this.m_timeGauge.RequestAppear();
		this.m_expandTime = specialSkillParam;
		this.m_saveState = saveState;
	}
	
	/// <summary>
	/// State 1 waits for the gauge, state 2 reports completion once and moves to 0, and state 0
	/// returns false from then on.
	/// </summary>
	protected override bool Action()
	{
		bool result = false;
		int state = this.m_state;
		if (state != 1)
		{
			if (state == 2)
			{
				result = true;
				this.m_state = 0;
			}
		}
		else if (this.m_timeGauge.IsRequestEnd)
		{
			QuizManager instance = EL_Singleton<QuizManager>.GetInstance();
			instance.GetTargetQuizTimeGauge().Initialize(this.m_expandTime);
			instance.GetTargetQuizTimeGauge().RequestBlink();
			if (this.m_saveState == QuizManager.State.GenreSelect)
			{
				// The genre panel blinks only when the backed-up state is GenreSelect.
				instance.genrePanelFlash.RequestBlink();
			}
			this.m_state++;
		}
		return result;
	}
}
