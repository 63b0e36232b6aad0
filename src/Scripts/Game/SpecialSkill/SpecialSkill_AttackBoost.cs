/*
 * Runs an attack boost special skill as a per-frame state machine. SetupHealLine picks the visual
 * target and the mode, then Action is polled each frame until it returns true. In the basic mode
 * the boost is applied through OnAction, with party-wide cases left to the inherited recover flow.
 * In the guard-down mode the party effect plays first, the boost is applied after 0.5 seconds, and
 * the skill finishes 1 second later. m_time and m_state are shared between these steps.
 */
using UnityEngine;

/// <summary>
/// 攻撃ブーストスキル
/// </summary>
class SpecialSkill_AttackBoost : SpecialSkill_Recover {

    /// <summary>行動</summary>
    public enum Function {
        None				= 0,
        Basis				= 1,
		AttackUpWithGuardDown = 2,
    }

    /// <summary>
    /// Stays None until SetupHealLine runs, and Action returns false while it is None.
    /// </summary>
    protected Function m_func = Function.None;
    /// <summary>
    /// Step counter for the Func_ methods. SetupHealLine sets it to 1, and only the guard-down mode
    /// moves it on to 2 and 3.
    /// </summary>
    protected int m_state;

    /// <summary>カード経過時間</summary>
    float m_time;

    public SpecialSkill_AttackBoost(Card card) : base(card) {

    }

    /// <summary>
    /// 回復先設定
    /// </summary>
    protected override void SetupHealLine()
    {
        SkillData skillData = _card.param.spSkillData;
        if (skillData.target == (int)SkillData.Target.Own) {
            // 自分のキャラに効果
            _card.AttackUpEffectOnCardChara();
        } else {
            // 味方全体に効果
            base.SetupHealLine();
        }

		// A positive fourth skill parameter means a guard-down rate is present, so the guard-down
		// flow is used. Zero or a negative value gives the basic flow.
		if (this.SSParam4 > 0)
		{
			m_func = Function.AttackUpWithGuardDown;
		}
		else
		{
			m_func = Function.Basis;
		}

        m_state = 1;
    }
	
    /// <summary>
    /// 発動となる条件
    /// </summary>
	protected override bool Action()
	{
		// Returning true tells the caller the skill has finished, so the caller keeps calling this
		// every frame until then.
		switch (m_func)
		{
			case Function.Basis:				return Func_Basis();
		case Function.AttackUpWithGuardDown:return Func_AttackUpWithGuardDown();
		}
		return false;
	}

    /// <summary>
    /// 効果
    /// </summary>
    protected bool Func_Basis()
    {
        switch (m_state)
        {
            case 1:
                 // For non-Own targets, finishing is left to the inherited recover Action.
                 if (_card.param.spSkillData.target != (int)SkillData.Target.Own)
                 {
                     if (base.Action())
                     {
                         return true;
                     }
                 }
                 else
                 {
                     // m_time is not reset here, so it counts from whatever value it already
                     // holds.
                     m_time += Time.deltaTime;
                     if (m_time >= 1.0f)
                     {
                         OnAction();

                         return true;
                     }
                 }

                break;
        }
        return false;
    }
    
    /// <summary>
    /// 発動
    /// </summary>
    protected override void OnAction()
    {
        // The boost below runs only in Basis mode, so in guard-down mode this call only ends the
        // action.
        EndAction();
        if (m_func == Function.Basis)
        {
            DeckManager manager = DeckManager.GetInstance();
            SkillData skillData = _card.param.spSkillData;
            int attribute = MakeAttributeBit();

            int param = SSParam;            // 攻撃係数
            int param2 = skillData.paramType;   //クリア条件
            int param5 = SSParam3;          // ブースト確率

            // Card-side bonuses are added to the base values, e.g. an SSParam of 30 plus a bonus
            // param of 5 gives an attack coefficient of 35.
            SkillData skill_rate = _card.CalcSpecialSkillParamUp(SkillData.Type.AttackBoost);
            param += skill_rate.param;
            param5 += skill_rate.param3;

            if (skillData.target == (int)SkillData.Target.Own)
            {
                manager.SetupSpecialAttackBoost(_card, param, param2, attribute, param5);
            }
            else if (SkillData.IsTargetPartyMemberSingle(skillData.target) && QuizManager.GetInstance() != null)
            {
                manager.SetupSpecialAttackBoost(QuizManager.I.GetSkillSingleTarget(), param, param2, attribute, param5);
            }
            else
            {
                // For party-wide targets, the attribute bit mask is passed as the first argument
                // instead of a card.
                manager.SetupSpecialAttackBoost(attribute, param, param2, attribute, param5, false);
            }
        }
    }

	/// <summary>
	/// 発動
	/// </summary>
	bool Func_AttackUpWithGuardDown()
	{
		switch (m_state)
		{
		case 1:
			// Waits until the ball effect has finished, then triggers the guard-down effect and
			// deletes the ball.
			if (IsFinishBallEffect())
			{
				int attribute = MakeAttributeBit();

				// 味方全員に対してへん～しん
				DeckManager manager = DeckManager.GetInstance();
				manager.PartyInvokeEffectGuardDown(attribute);

				// 湧いたエフェクトで魔法球破棄
				this.DeleteBallEffect();

				// The timer is reset at each step so that every wait is measured from its own
				// step.
				m_time = 0;
				m_state++;
			}
			break;

		case 2:		// エフェクト終了待ち
			m_time += Time.deltaTime;
			if (m_time >= 0.5f)
			{
				DeckManager manager = DeckManager.GetInstance();
				SkillData skillData = _card.param.spSkillData;
				int attribute = MakeAttributeBit();

				int param = SSParam;           // 攻撃係数
				int param2 = skillData.paramType;   // クリア条件
				int param3 = SSParam2;          // 対象（敵・味方）
				int param5 = SSParam3;          // ブースト確率
				int param6 = SSParam4;          // ガードダウン率

				SkillData skill_rate = _card.CalcSpecialSkillParamUp(SkillData.Type.AttackBoost);
				param += skill_rate.param;
				param5 += skill_rate.param3;

				// Applies the boost and the guard-down rate together, after the 0.5-second effect
				// wait.
				manager.SetupSpecialAttackBoostWithGuardDown(attribute, param, param2, param3, param5, param6);

				m_time = 0;
				m_state++;
			}
			break;

		case 3:		// クリアともに演出終了
			m_time += Time.deltaTime;
			if (m_time >= 1.0f)
			{
				// The skill ends 1 second after the boost is applied.
				return true;
			}
			break;
		}
		return false;
	}
}
