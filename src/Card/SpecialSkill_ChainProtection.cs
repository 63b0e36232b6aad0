/*
 * Chain-protection special skill: after the summon and the chain fade, Action plays a start effect
 * at the chain emit position, then keeps adding frame time. Once 1.8 s has built up, it puts a
 * protection buff on the field, worth SSParam plus the card's param-up bonus, and finishes by
 * returning true.
 */
using UnityEngine;

public partial class Card
{
	private class SpecialSkill_ChainProtection : SpecialSkill_Base
	{
		private const float EFFECT_TIME_START_TO_LOOP = 1.8f;

		private FieldBuffManager m_fieldBuffMgr;

		private float m_effectTime;

		public SpecialSkill_ChainProtection(Card card)
			: base(card)
		{
			m_fieldBuffMgr = EL_Singleton<FieldBuffManager>.GetInstance();
			m_effectTime = 0f;
		}

		protected override void MoveCardStart()
		{
			MoveCardStart(0f, DEFAULT_RETURN_WAIT_TIME, new Vector3(-100f, 2100f, 0f));
		}

		protected override Vector3 GetMahoujinPos()
		{
			return new Vector3(-1.5f, 0.5f, -9f);
		}

		protected override void SetupSummon()
		{
			_card.AppearCharaForFieldBuffSkill();
			SetupCharaBigPos();
			SetState(State.Summon);
			_counter = DEFAULT_RETURN_WAIT_TIME;
		}

		protected override void SetupAction()
		{
			EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().InvokeChainFadeEffect();
		}

		protected override bool Action()
		{
			// This runs only while no time has accumulated, which normally means the first call
			// alone.
			if (m_effectTime <= 0f && (Object)m_fieldBuffMgr != (Object)null)
			{
				GameObject gameObject = m_fieldBuffMgr.PlaySpSkillEffect("EF_ChainProtection_Start_fjeatumii6");
				if ((Object)gameObject != (Object)null)
				{
					gameObject.transform.position = EL_Singleton<QuizManager>.I.GetChainEffectEmitPosition();
				}
			}
			if (m_effectTime >= 1.8f && (Object)m_fieldBuffMgr != (Object)null)
			{
				int param = SSParam;
				SkillData skillData = _card.CalcSpecialSkillParamUp(SkillData.Type.ChainProtection);
				param += skillData.param;
				m_fieldBuffMgr.SetChainProtectionOnField(param, false);
				return true;
			}
			// Time is added after the checks, so the buff lands on the first call where the total
			// has already reached 1.8 s.
			m_effectTime += Time.deltaTime;
			return false;
		}
	}
}
