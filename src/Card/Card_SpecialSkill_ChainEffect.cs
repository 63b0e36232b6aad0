/*
 * Chain-enhance special skill: it moves the card to a fixed spot, draws a 0.3 s trail from that
 * spot to the chain effect emitter, then spawns the "In" effect there, and after a countdown
 * places a chain-enhance buff on the field. The constructor caches the field buff manager, the
 * skill manager and the battle UI that the later steps rely on. SetupSummon and SetupAction each
 * load _counter, and Action counts that value down every frame before OnAction applies the buff.
 */
using System.Collections;
using UnityEngine;

public partial class Card
{
	public class SpecialSkill_ChainEnhance : SpecialSkill_Base
	{
		public const string EF_IN = "In";

		public const string EF_LOOP = "Loop";

		public const string EF_OUT = "Out";

		private const float EFFECT_TIME_TRAIL = 0.3f;

		private const float EFFECT_TIME_START_TO_LOOP = 0.6f;

		private FieldBuffManager m_fieldBuffManager;

		private BattleSkillManager m_battleSkillManager;

		private BattleUI m_battleUI;

		public SpecialSkill_ChainEnhance(Card card)
			: base(card)
		{
			m_fieldBuffManager = EL_Singleton<FieldBuffManager>.GetInstance();
			m_battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();
			m_battleUI = EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>();
		}

		/// <summary>
		/// Shared by MoveCardStart as the card's destination and by OnYieldAction as the trail's
		/// start, so the trail begins where the card ends up.
		/// </summary>
		private static readonly Vector3 CARD_POS = new Vector3(-100f, 2100f, 0f);

		protected override void MoveCardStart()
		{
			MoveCardStart(0f, 0.3f, CARD_POS);
		}

		protected override Vector3 GetMahoujinPos()
		{
			return new Vector3(-1.5f, 0.5f, -9f);
		}

		protected override void SetupSummon()
		{
			_card.AppearCharaForFieldBuffSkill();
			_card.OnYieldActionInCard();
			SetupCharaBigPos();
			SetState(State.Summon);
			_counter = 0.3f;
		}

		protected override void SetupAction()
		{
			m_battleUI.InvokeChainFadeEffect();
			// Delay before Action fires OnAction; it matches EFFECT_TIME_START_TO_LOOP.
			_counter = 0.6f;
		}

		public void MakeChainEnhanceEffectResourceList()
		{
			if (!((Object)m_battleSkillManager == (Object)null))
			{
				// The list is cleared first so that it holds only the chain-enhance bundle when
				// the "In" effect is looked up.
				m_battleSkillManager.ClearBundleResourceList();
				m_battleSkillManager.MakeBundleResourceList("EF_CH_ChainEnhance_jub57utloj", false);
			}
		}

		public override IEnumerator OnYieldAction()
		{
			m_battleUI.InvokeEffectTrailSingle(CARD_POS, EL_Singleton<QuizManager>.I.GetChainEffectEmitPosition(), 0.3f);
			// The wait equals the trail duration, so the "In" effect appears as the trail reaches
			// the emitter.
			yield return new WaitForSeconds(0.3f);
			PlayChainEnhanceInEffect();
		}

		protected override bool Action()
		{
			_counter -= Time.deltaTime;
			// Returns false while time remains. For example, with 0.6 s and a steady 0.016 s per
			// frame, the counter first drops below zero on frame 38, and OnAction runs exactly
			// once.
			if (_counter >= 0f)
			{
				return false;
			}
			OnAction();
			return true;
		}

		private void OnAction()
		{
			if ((Object)m_fieldBuffManager == (Object)null)
			{
				return;
			}
			int param1 = SSParam;
			int param2 = SSParam2;
			int param3 = SSParam3;
			// Each param-up bonus is added to its matching base value; for example, an SSParam of
			// 10 plus a bonus param of 5 sends 15.
			SkillData skillData = _card.CalcSpecialSkillParamUp(SkillData.Type.ChainEnhance);
			param1 += skillData.param;
			param2 += skillData.param2;
			param3 += skillData.param3;
			m_fieldBuffManager.SetChainEnhanceOnField(param1, param2, param3, _card.param.spSkillData.paramType, MakeAttributeBit());
		}

		public void PlayChainEnhanceInEffect()
		{
			if (!((Object)m_battleSkillManager == (Object)null))
			{
				MakeChainEnhanceEffectResourceList();
				// The effect is positioned only if an instance came back.
				GameObject gameObject = m_battleSkillManager.SearchAndInstantiate("In");
				if ((Object)gameObject != (Object)null)
				{
					gameObject.transform.position = EL_Singleton<QuizManager>.I.GetChainEffectEmitPosition();
				}
			}
		}
	}
}
