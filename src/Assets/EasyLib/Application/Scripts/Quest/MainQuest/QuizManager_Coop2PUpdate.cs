/*
 * Runs the two-player cooperative battle for QuizManager: a per-frame state dispatcher, the local
 * player's special skills turned into websocket messages, and the animated panel-change sequence.
 * UpdateCoop2P runs every frame. It first handles a pending enemy-die sync request, then calls one
 * handler for the current State, and finally refreshes the coop UI unless that handler cleared
 * m_isUpdateAfterState. Coop2PSkillDelegate sends most skill types at once, but stores percentage
 * and meteor-style skill data in fields for later use. Coop2PPanelChangeCtrl is a coroutine that
 * fades the screen and shows the skill name. It then starts the panel animation, whose callback
 * OnPanelChangeComplete_Coop2P applies the new attributes, and raises m_isCoop2PPanelChangeEnd
 * when everything is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Coroutine that waits, in order, PANEL_SELECT_ACT_INTERVAL, 0.9 s, 1 s, and the interval
	/// twice more, so it runs for 3 × interval + 1.9 s in total. For example, an interval of 0.5 s
	/// gives 3.4 s.
	/// </summary>
	private IEnumerator Coop2PPanelChangeCtrl()
	{
		// Reset at the start of every panel-change sequence, before SendEffectiveMemberSS runs
		// further down.
		m_isSentEffectiveMemberSS = false;
		// Read again by OnPanelChangeComplete_Coop2P through GetCurrentPanelChangeData, so the
		// current panel-change data must stay the same until the animation callback fires.
		Coop2PSkillManager.PanelChangeData panelChangeData = m_coop2PSkillManager.GetCurrentPanelChangeData();
		EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASKING_MENU, PANEL_SELECT_ACT_INTERVAL, Color.black, null);
		yield return new WaitForSeconds(PANEL_SELECT_ACT_INTERVAL);
		// Fade-in starts right after the first wait and is not awaited, so the skill-name popup
		// below opens while the screen is still fading back in.
		EL_Singleton<FaderManager>.GetInstance().FadeIn(FaderManager.TYPE.MASKING_MENU, PANEL_SELECT_ACT_INTERVAL, Color.black, null);
		Coop2PSkillSpecialPanelData spPanelData = panelChangeData.spPanelData;
		string skillName = string.Empty;
		// Null special-panel data means a plain panel change. Otherwise the label follows the
		// skill type, and any type other than the three named ones gets the generic special-panel
		// name.
		if (spPanelData != null)
		{
			switch (spPanelData.skillDataType)
			{
			case SkillData.Type.UnifiedSpecialPanel:
				skillName = GameString.GetString("RAID_SS_NAME_UNIFIED_SPECIAL_PANEL");
				break;
			case SkillData.Type.SingleAttrSpecialPanel:
				skillName = GameString.GetString("RAID_SS_NAME_SINGLE_ATTR_SPECIAL_PANEL");
				break;
			case SkillData.Type.MultiAttrSpecialPanel:
				skillName = GameString.GetString("RAID_SS_NAME_MULTI_ATTR_SPECIAL_PANEL");
				break;
			default:
				skillName = GameString.GetString("RAID_SS_NAME_SPECIAL_PANEL");
				break;
			}
		}
		else
		{
			skillName = GameString.GetString("RAID_SS_NAME_PANEL_CHANGE");
		}
		m_coop2PUI.OpenMemberSkill(skillName, 0f);
		// Leaves the skill name on screen for 0.9 s before the panels start moving.
		yield return new WaitForSeconds(0.9f);
		// The completion callback is named by a string, so renaming OnPanelChangeComplete_Coop2P
		// requires updating this literal too.
		ChangePanelAnimation("OnPanelChangeComplete_Coop2P");
		// Called right after the animation is started, not after its completion callback has run.
		SendEffectiveMemberSS();
		yield return new WaitForSeconds(1f);
		m_coop2PUI.CloseMemberSkill();
		EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASKING_MENU, PANEL_SELECT_ACT_INTERVAL, Color.black, null);
		yield return new WaitForSeconds(PANEL_SELECT_ACT_INTERVAL);
		EL_Singleton<FaderManager>.GetInstance().FadeIn(FaderManager.TYPE.MASKING_MENU, PANEL_SELECT_ACT_INTERVAL, Color.black, null);
		yield return new WaitForSeconds(PANEL_SELECT_ACT_INTERVAL);
		// Set only after every wait has elapsed, marking the end of the whole sequence. This
		// coroutine never clears it.
		m_isCoop2PPanelChangeEnd = true;
	}

	/// <summary>
	/// Applies the result of the current panel change once the animation completes. Special-panel
	/// data stores its result list, may prepare the special-panel process, and then either changes
	/// the quiz attributes or invokes the character special panel. A plain change clears the
	/// special-panel lists and applies its four attributes.
	/// </summary>
	private void OnPanelChangeComplete_Coop2P()
	{
		Coop2PSkillManager.PanelChangeData currentPanelChangeData = m_coop2PSkillManager.GetCurrentPanelChangeData();
		Coop2PSkillSpecialPanelData spPanelData = currentPanelChangeData.spPanelData;
		if (spPanelData != null)
		{
			// Shared with Coop2PSkillDelegate, which sends m_spPanelResultList for the
			// SpecialPanel skill types.
			m_spPanelResultList = spPanelData.panelResultList;
			switch (spPanelData.skillDataType)
			{
			case SkillData.Type.UnifiedSpecialPanel:
			case SkillData.Type.SingleAttrSpecialPanel:
			case SkillData.Type.MultiAttrSpecialPanel:
				// The three attribute-based variants use their own rate. Plain SpecialPanel uses a
				// fixed 1, and any other type skips preparation entirely.
				PrepareSpecialPanelProcess(spPanelData.rate);
				break;
			case SkillData.Type.SpecialPanel:
				PrepareSpecialPanelProcess(1f);
				break;
			}
			// The two paths are exclusive: data with a panel-change attribute rewrites the
			// attributes and does not invoke the character special panel.
			if (spPanelData.HasPanelChangeAttribute)
			{
				RaidChangeQuizAttr(spPanelData.attr1, spPanelData.attr2, spPanelData.attr3, spPanelData.attr4);
			}
			else
			{
				RequestInvokeCharSpecialPanel();
			}
		}
		else
		{
			// Clears leftover special-panel data so a plain change does not carry over an earlier
			// special-panel result list.
			ResetSpecialPanelDataList();
			Coop2PPanelChangeData data = currentPanelChangeData.data;
			RaidChangeQuizAttr(data.attr1, data.attr2, data.attr3, data.attr4);
		}
		// Expects m_raidPanelChangeBall to be set on entry. It is destroyed and nulled here, so
		// each panel change consumes exactly one ball.
		UnityEngine.Object.Destroy(m_raidPanelChangeBall.gameObject);
		m_raidPanelChangeBall = null;
	}

	/// <summary>
	/// Turns the local player's special skill into network messages. It first builds the effective
	/// SkillData: the active special skill's condition-based data if one exists, otherwise the
	/// card's base data, plus any parameter boosts. After the shared steps, the switch on
	/// skill_type picks which message to send; types with no case send nothing here.
	/// </summary>
	private void Coop2PSkillDelegate(SkillData.Type skill_type)
	{
		SpecialSkill_Base activeSpecialSkill = sSkillCard.ActiveSpecialSkill;
		SkillData skillData = sSkillCard.param.spSkillData;
		if (activeSpecialSkill != null)
		{
			skillData = activeSpecialSkill.MakeSpSkillDataByCondition();
		}
		// The boost is looked up by the data's own type field, which can differ from skill_type
		// when the active skill supplies its own data.
		SkillData data = sSkillCard.CalcSpecialSkillParamUp((SkillData.Type)skillData.type);
		skillData.AddParam(data);
		// param5 carries a post-action code. The two party-HP-recover codes send an extra recover
		// message unless the skill is conditioned on the final attack.
		Card.PostActionType param = (Card.PostActionType)skillData.param5;
		if (param == Card.PostActionType.HpRecoverPartyValue || param == Card.PostActionType.HpRecoverPartyPercentage)
		{
			SkillData.Condition condition = (SkillData.Condition)skillData.condition;
			if (condition != SkillData.Condition.IsFinalAttack)
			{
				// Percentage recovery is sent as type 1 and fixed-value recovery as type 2.
				int recoverType = (param != Card.PostActionType.HpRecoverPartyValue) ? 1 : 2;
				m_coop2PWebSocket.SendRecover(recoverType, 7, skillData.param6);
			}
		}
		// Stops the genre-select timer only when this player is the one selecting.
		if (CheckSelectorMyself_Coop2P())
		{
			m_coop2PUI.SetActiveGenreSelectTimer(false);
		}
		// Records the skill on the enemy manager for this turn before any message goes out.
		EL_Singleton<EnemyManager>.GetInstance().AddTurnUsedSkill((int)skill_type);
		switch (skill_type)
		{
		case SkillData.Type.ChangeAttribute:
		case SkillData.Type.ShufflePanel:
		{
			int i;
			int j;
			int k;
			int l;
			// ChangeAttribute fills all four panel slots with the same attribute bit. ShufflePanel
			// takes four values from GetShuffleAttrs, built from the skill params and the card's
			// attack seed.
			if (skill_type == SkillData.Type.ChangeAttribute)
			{
				i = (j = (k = (l = sSkillCard.GetPanelChangeAttrBit())));
			}
			else
			{
				int[] shuffleAttrs2 = GetShuffleAttrs(skillData.param, skillData.param2, sSkillCard.attackSeed);
				i = shuffleAttrs2[0];
				j = shuffleAttrs2[1];
				k = shuffleAttrs2[2];
				l = shuffleAttrs2[3];
			}
			m_coop2PWebSocket.SendPanelChange(i, j, k, l, Coop2PPanelChangeData.Type.Default);
			break;
		}
		case SkillData.Type.AttrShufflePanel:
		{
			// Like ShufflePanel, but it also passes the skill's shuffle attribute and tags the
			// message as AttrShuffle.
			int[] shuffleAttrs = GetShuffleAttrs(sSkillCard.GetShuffleSkillAttr(skillData), skillData.param, skillData.param2, sSkillCard.attackSeed);
			m_coop2PWebSocket.SendPanelChange(shuffleAttrs[0], shuffleAttrs[1], shuffleAttrs[2], shuffleAttrs[3], Coop2PPanelChangeData.Type.AttrShuffle);
			break;
		}
		case SkillData.Type.Recover:
		{
			// The recover family sends the skill's attribute bit, its raid skill type, its target
			// and its amounts taken from param onward.
			int skillAttrBit3 = GetSkillAttrBit(skillData);
			int recoveryParam = skillData.param;
			RaidSkillData.SkillType skillType = GetSkillParamTypeToRaid(skillData);
			SkillData.Target skillTarget = (SkillData.Target)skillData.target;
			m_coop2PWebSocket.SendSkillRecover(skillType, skillAttrBit3, recoveryParam, skillTarget);
			break;
		}
		case SkillData.Type.RecoverStatus:
		{
			int skillAttrBit2 = GetSkillAttrBit(skillData);
			int param2 = skillData.param;
			int param3 = skillData.param2;
			RaidSkillData.SkillType skillType4 = GetSkillParamTypeToRaid(skillData);
			SkillData.Target skillTarget4 = (SkillData.Target)skillData.target;
			m_coop2PWebSocket.SendSkillRecoverStatus(skillType4, skillAttrBit2, param2, param3, skillTarget4);
			break;
		}
		case SkillData.Type.FullRecover:
		{
			int skillAttrBit4 = GetSkillAttrBit(skillData);
			int param4 = skillData.param;
			int param5 = skillData.param2;
			RaidSkillData.SkillType skillType5 = GetSkillParamTypeToRaid(skillData);
			SkillData.Target skillTarget5 = (SkillData.Target)skillData.target;
			int param6 = skillData.param3;
			int param7 = skillData.param4;
			m_coop2PWebSocket.SendSkillFullRecover(skillType5, skillAttrBit4, param4, param5, param6, param7, skillTarget5);
			// Full recovery also updates the partner's dead-attribute state with the same
			// attribute bit.
			EL_Singleton<Coop2PManager>.GetInstance().UpdateMemberDeadAttr(GetSkillAttrBit(skillData));
			break;
		}
		case SkillData.Type.PartyATFiled:
			m_coop2PWebSocket.SendSkillPartyATFiled(skillData);
			break;
		case SkillData.Type.ExtendASInvokeTime:
		{
			float param8 = skillData.param;
			int param9 = skillData.param2;
			m_coop2PWebSocket.SendSkillExtendASInvokeTimeData(param8, param9);
			break;
		}
		case SkillData.Type.SpecialPanel:
		{
			int attr;
			int attr2;
			int attr3;
			int attr4;
			// Without an SS attribute, all four slots are sent as -1.
			if (sSkillCard.HasSSAttribute())
			{
				attr = (attr2 = (attr3 = (attr4 = sSkillCard.GetPanelChangeAttrBit())));
			}
			else
			{
				attr = (attr2 = (attr3 = (attr4 = -1)));
			}
			m_coop2PWebSocket.SendSkillSpecialPanelData(m_spPanelResultList, attr4, attr3, attr2, attr);
			break;
		}
		case SkillData.Type.UnifiedSpecialPanel:
		case SkillData.Type.SingleAttrSpecialPanel:
		case SkillData.Type.MultiAttrSpecialPanel:
		{
			int attr5;
			int attr6;
			int attr7;
			int attr8;
			if (sSkillCard.HasSSAttribute())
			{
				attr5 = (attr6 = (attr7 = (attr8 = sSkillCard.GetPanelChangeAttrBit())));
			}
			else
			{
				attr5 = (attr6 = (attr7 = (attr8 = -1)));
			}
			// The rate comes from param2 and param3 together with the concrete panel type, and is
			// sent along with the shared result list.
			int param10 = skillData.param2;
			int param11 = skillData.param3;
			float num4 = Utils.CalcSpecialSkillRateByAttrBit(param10, param11, skill_type);
			m_coop2PWebSocket.SendSkillReferAttrSpecialPanelData(m_spPanelResultList, attr8, attr7, attr6, attr5, num4, skill_type);
			break;
		}
		case SkillData.Type.Guard:
		case SkillData.Type.Resurrection:
		case SkillData.Type.AttackBoost:
		case SkillData.Type.Kerplunk:
		case SkillData.Type.Regeneration:
		case SkillData.Type.Haste:
		case SkillData.Type.Reraise:
		case SkillData.Type.Reflection:
		case SkillData.Type.PowerUp:
		case SkillData.Type.StatusGuard:
		case SkillData.Type.Berserk:
		case SkillData.Type.SubAttrAttackBoost:
		case SkillData.Type.BreedAttackBoost:
		case SkillData.Type.SubAttrRecover:
		case SkillData.Type.MoraleEnhance:
		case SkillData.Type.MultiAttrPowerUp:
		{
			// Reflection clamps its params in place before sending. For example, param -5 and
			// param2 0 become 0 and 1.
			if (skill_type == SkillData.Type.Reflection)
			{
				skillData.param = Mathf.Max(0, skillData.param);
				skillData.param2 = Mathf.Max(1, skillData.param2);
			}
			m_coop2PWebSocket.SendSkillSupport(skillData);
			// Kerplunk re-initialises the partner's dead-attribute state, while Resurrection
			// updates it with the card's special-skill attribute.
			if (skill_type == SkillData.Type.Kerplunk)
			{
				EL_Singleton<Coop2PManager>.GetInstance().InitMemberDeadAttr();
			}
			else if (skill_type == SkillData.Type.Resurrection)
			{
				EL_Singleton<Coop2PManager>.GetInstance().UpdateMemberDeadAttr(sSkillCard.GetSpecialSkillAttr());
			}
			break;
		}
		case SkillData.Type.SingleAttrPowerUp:
		{
			// Counts living cards whose basis attribute lies in the skill's attribute bit and that
			// have no sub-attribute.
			int num = 0;
			int skillAttrBit = GetSkillAttrBit(skillData);
			DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
			List<Card> cardList = instance.GetCardList();
			for (int m = 0; m < cardList.Count; m++)
			{
				// The shift binds before &, so this tests skillAttrBit & (1 << BasisAttr). With
				// bit 6 (attributes 1 and 2), a card with BasisAttr 2 gives 6 & 4 = 4 and is
				// counted.
				if (!cardList[m].IsDead() && (skillAttrBit & 1 << cardList[m].param.BasisAttr) != 0 && !cardList[m].param.HasSubAttribute)
				{
					num++;
				}
			}
			// All four params are scaled by that card count before the support message is sent.
			skillData.param = Card.CalcSingleAttrPowerUpValue(skillData.param, num);
			skillData.param2 = Card.CalcSingleAttrPowerUpValue(skillData.param2, num);
			skillData.param3 = Card.CalcSingleAttrPowerUpValue(skillData.param3, num);
			skillData.param4 = Card.CalcSingleAttrPowerUpValue(skillData.param4, num);
			m_coop2PWebSocket.SendSkillSupport(skillData);
			break;
		}
		case SkillData.Type.Attack:
		case SkillData.Type.HPReduceAttack:
		case SkillData.Type.PartyHPReduceAttack:
		case SkillData.Type.ReduceReboundAttack:
		case SkillData.Type.NonAttrAttack:
		{
			int num2 = 0;
			Coop2PDamageSimulator coop2PDamageSimulator = new Coop2PDamageSimulator();
			// Damage is simulated locally with the current combo count, and each result is copied
			// into a Coop2PAttackData with its attribute, amount, index and enemy id.
			Coop2PDamageSimulator.Damage[] array = coop2PDamageSimulator.SimulateSSAttack(sSkillCard, EL_Singleton<QuestManager>.I.comboNum, skillData);
			List<Coop2PAttackData> list = new List<Coop2PAttackData>();
			foreach (Coop2PDamageSimulator.Damage damage in array)
			{
				Coop2PAttackData coop2PAttackData = new Coop2PAttackData();
				coop2PAttackData.attr = damage.attr;
				coop2PAttackData.damage = damage.damage;
				coop2PAttackData.index = damage.index;
				coop2PAttackData.enemy_id = damage.enemyId;
				list.Add(coop2PAttackData);
				num2 += damage.damage;
			}
			m_coop2PWebSocket.SendSkillAttack(skillData, list);
			break;
		}
		case SkillData.Type.PercentageAttack:
			// Not sent here; the data is kept in m_percentDamageSkillData for later processing.
			m_percentDamageSkillData = skillData;
			break;
		case SkillData.Type.Meteor:
		case SkillData.Type.TwoAttrAttack:
		case SkillData.Type.TwoAttrMeteor:
		case SkillData.Type.ChainSlash:
		case SkillData.Type.GrowAttack:
		case SkillData.Type.QuizAttack:
		case SkillData.Type.DeckAttrAttack:
		case SkillData.Type.SplitAttack:
		case SkillData.Type.ChainSlashAll:
		case SkillData.Type.QuizMeteor:
		case SkillData.Type.DeckSubAttrAttack:
		case SkillData.Type.UnifiedAttack:
		case SkillData.Type.DamageAccumulationAttack:
		case SkillData.Type.RecoverAccumulationAttack:
		case SkillData.Type.PredationAttack:
		case SkillData.Type.PanelBomber:
			// Not sent here either; all of these types store their data in m_meteorSkillData for
			// later processing.
			m_meteorSkillData = skillData;
			break;
		case SkillData.Type.Slowly:
		case SkillData.Type.Poison:
		case SkillData.Type.Dispel:
		case SkillData.Type.ChargeAndDelay:
		case SkillData.Type.DeathWarrant:
			// The enemy target list comes from the active special skill.
			m_coop2PWebSocket.SendSkillEnemyStatus(skillData, activeSpecialSkill.GetEnemyStatusTargetList());
			break;
		case SkillData.Type.Answer:
		{
			// Answer choices to remove are chosen from the card's attack seed and the count in
			// param.
			int[] deleteAnswers = GetDeleteAnswers(sSkillCard.attackSeed, skillData.param);
			m_coop2PWebSocket.SendSkillAnswer(deleteAnswers, sSkillCard.GetAttr());
			break;
		}
		case SkillData.Type.DelayAttack:
		case SkillData.Type.BreakAttack:
		case SkillData.Type.EffectiveAttack:
		case SkillData.Type.ReboundAttack:
		case SkillData.Type.WeakenAttack:
		{
			int num3 = 0;
			Coop2PDamageSimulator coop2PDamageSimulator2 = new Coop2PDamageSimulator();
			// Same simulation as the plain attack types, but the result goes out as a support
			// attack.
			Coop2PDamageSimulator.Damage[] array = coop2PDamageSimulator2.SimulateSSAttack(sSkillCard, EL_Singleton<QuestManager>.I.comboNum, skillData);
			List<Coop2PAttackData> list2 = new List<Coop2PAttackData>();
			foreach (Coop2PDamageSimulator.Damage damage2 in array)
			{
				Coop2PAttackData coop2PAttackData2 = new Coop2PAttackData();
				coop2PAttackData2.attr = damage2.attr;
				coop2PAttackData2.damage = damage2.damage;
				coop2PAttackData2.index = damage2.index;
				coop2PAttackData2.enemy_id = damage2.enemyId;
				list2.Add(coop2PAttackData2);
				num3 += damage2.damage;
			}
			m_coop2PWebSocket.SendSkillSupportAttack(skillData, list2);
			break;
		}
		case SkillData.Type.ChainProtection:
		case SkillData.Type.ChainEnhance:
			// These chain buffs send a field buff with zero values and an id of -1.
			m_coop2PWebSocket.SendSkillFieldBuff(skillData, 0, 0, 0, 0, -1L);
			break;
		case SkillData.Type.FLDAttack:
		{
			int val = 0;
			Coop2PDamageSimulator coop2PDamageSimulator3 = new Coop2PDamageSimulator();
			Coop2PDamageSimulator.Damage[] array = coop2PDamageSimulator3.SimulateSSAttack(sSkillCard, EL_Singleton<QuestManager>.I.comboNum, skillData);
			List<Coop2PAttackData> list3 = new List<Coop2PAttackData>();
			foreach (Coop2PDamageSimulator.Damage damage3 in array)
			{
				Coop2PAttackData coop2PAttackData3 = new Coop2PAttackData();
				coop2PAttackData3.attr = damage3.attr;
				coop2PAttackData3.damage = damage3.damage;
				coop2PAttackData3.index = damage3.index;
				coop2PAttackData3.enemy_id = damage3.enemyId;
				list3.Add(coop2PAttackData3);
				val += damage3.damage;
			}
			// FLD attack sends two messages in order: the simulated support attack, then a field
			// buff that carries four simulated values and the card's param id.
			m_coop2PWebSocket.SendSkillSupportAttack(skillData, list3);
			int[] array2 = coop2PDamageSimulator3.SimulateFLDAttackDamageValue(sSkillCard, skillData);
			m_coop2PWebSocket.SendSkillFieldBuff(skillData, array2[0], array2[1], array2[2], array2[3], sSkillCard.param.id);
			break;
		}
		case SkillData.Type.TimeBom:
		{
			List<int> enemyStatusTargetList2 = activeSpecialSkill.GetEnemyStatusTargetList();
			RaidDamageSimulator raidDamageSimulator = new RaidDamageSimulator();
			int value = 0;
			int value2 = 0;
			int value3 = 0;
			int value4 = 0;
			// The four time-bomb values are filled through ref parameters by the raid simulator,
			// not the coop one.
			raidDamageSimulator.SimulateTimeBomDamageValue(sSkillCard, skillData, ref value, ref value2, ref value3, ref value4);
			m_coop2PWebSocket.SendSkillTimeBom(skillData, enemyStatusTargetList2, value, value2, value3, value4);
			break;
		}
		case SkillData.Type.SingleAttrBerserk:
		{
			int attrBit = skillData.MakeAttributeBit();
			float num4 = Utils.CalcSpecialSkillRateByAttrBit(attrBit, 0, SkillData.Type.SingleAttrBerserk);
			// The rate scales param and rounds down. For example, param 7 at rate 1.25 gives 8.75,
			// which is floored to 8.
			skillData.param = Mathf.FloorToInt((float)skillData.param * num4);
			m_coop2PWebSocket.SendSkillSupport(skillData);
			break;
		}
		}
	}

	/// <summary>
	/// Per-frame driver. The flag set on the first line lets a state handler turn off this frame's
	/// UI refresh by clearing it. States with no case below do nothing except the UI refresh.
	/// </summary>
	private void UpdateCoop2P()
	{
		m_isUpdateAfterState = true;
		if (Input.GetKeyDown("d"))
		{
			Coop2PAttackData coop2PAttackData = new Coop2PAttackData();
			coop2PAttackData.damage = 1;
			coop2PAttackData.index = 0;
			coop2PAttackData.attr = 1;
			Coop2PAttackData data = coop2PAttackData;
			m_coop2PAtkEffectCtrl.SetupAttackEffect(data);
		}
		// A die-sync request is held back while a special skill or its dialog is open. Otherwise
		// it is consumed once and the state switches to the sync wait before dispatch.
		if (state != State.SpecialSkill && state != State.SpecialSkillDialog && m_Coop2PDieSyncCache.isDieSyncReq)
		{
			m_Coop2PDieSyncCache.isDieSyncReq = false;
			SetState(State.Coop2PEnemyDieSyncWait);
		}
		switch (state)
		{
		case State.Awake:
			UpdateState_Coop2P_Awake();
			break;
		case State.Coop2PInitDataSync:
			UpdateState_Coop2P_Coop2PInitDataSync();
			break;
		case State.Coop2PWaitMemberReady:
			UpdateState_Coop2P_Coop2PWaitMemberReady();
			break;
		case State.Encount:
			UpdateState_Coop2P_Encount();
			break;
		case State.Init:
			UpdateState_Coop2P_Init();
			break;
		case State.TurnStart:
			UpdateState_Coop2P_TurnStart();
			break;
		case State.GenreEntry:
			UpdateState_Coop2P_GenreEntry();
			break;
		case State.GenreSelect:
			UpdateState_Coop2P_GenreSelect();
			break;
		case State.GenreMove:
			UpdateState_Coop2P_GenreMove();
			break;
		case State.Pre:
			UpdateState_Coop2P_Pre();
			break;
		case State.Quiz:
			UpdateState_Coop2P_Quiz();
			break;
		case QuizManager.State.Correct:
			UpdateState_Coop2P_Correct();
			break;
		case QuizManager.State.Incorrect:
			UpdateState_Coop2P_Incorrect();
			break;
		case QuizManager.State.AnswerSkill:
			UpdateState_Coop2P_AnswerSkill();
			break;
		case QuizManager.State.CameraIn:
			UpdateState_Coop2P_CameraIn();
			break;
		case QuizManager.State.Attack:
			UpdateState_Coop2P_Attack();
			break;
		case QuizManager.State.EnemyDamage:
			UpdateState_Coop2P_EnemyDamage();
			break;
		case QuizManager.State.Coop2PPlayerAtkWait:
			UpdateState_Coop2P_Coop2PPlayerAtkWait();
			break;
		case QuizManager.State.Coop2PMemberAtkWait:
			UpdateState_Coop2P_Coop2PMemberAtkWait();
			break;
		case QuizManager.State.Coop2PAllAttackFinishWait:
			UpdateState_Coop2P_AllAttackWait();
			break;
		case QuizManager.State.Defense:
			UpdateState_Coop2P_Defense();
			break;
		case QuizManager.State.Reflection:
			UpdateState_Coop2P_Reflection();
			break;
		case QuizManager.State.AfterFight:
			UpdateState_Coop2P_AfterFight();
			break;
		case QuizManager.State.ProcessBuffs:
			UpdateState_Coop2P_ProcessBuffs();
			break;
		case QuizManager.State.FinishProcessBuffs:
			UpdateState_Coop2P_FinishProcessBuffs();
			break;
		case QuizManager.State.ProcessMemberBuffs:
			UpdateState_Coop2P_ProcessMemberBuffs();
			break;
		case QuizManager.State.EnemyChangeState:
			UpdateState_Coop2P_EnemyChangeState();
			break;
		case QuizManager.State.EnemyChangeStateWait:
			UpdateState_Coop2P_EnemyChangeStateWait();
			break;
		case QuizManager.State.Win:
			UpdateState_Coop2P_Win();
			break;
		case QuizManager.State.Wait:
			UpdateState_Coop2P_Wait();
			break;
		case QuizManager.State.SpecialSkill:
			UpdateState_Coop2P_SpecialSkill();
			break;
		case QuizManager.State.SpecialSkillDialog:
			UpdateState_Coop2P_SpecialSkillDialog();
			break;
		case QuizManager.State.EnemyInfoDialog:
			UpdateState_Coop2P_EnemyInfoDialog();
			break;
		case QuizManager.State.Shuffle:
			UpdateState_Coop2P_Shuffle();
			break;
		case QuizManager.State.GameOver:
			UpdateState_Coop2P_GameOver();
			break;
		case QuizManager.State.GameOverWait:
			UpdateState_Coop2P_GameOverWait();
			break;
		case QuizManager.State.Resurrection:
			UpdateState_Coop2P_Resurrection();
			break;
		case QuizManager.State.EnemyTreasure:
			UpdateState_Coop2P_EnemyTreasure();
			break;
		case QuizManager.State.Angry:
			UpdateState_Coop2P_Angry();
			break;
		case QuizManager.State.AngryUIAnim:
			UpdateState_Coop2P_AngryUIAnim();
			break;
		case QuizManager.State.StunIn:
			UpdateState_Coop2P_StunIn();
			break;
		case QuizManager.State.Menu:
			UpdateState_Coop2P_Menu();
			break;
		case QuizManager.State.Coop2PSyncEnemyInfoInit:
			UpdateState_Coop2P_Coop2PSyncEnemyInfoInit();
			break;
		case QuizManager.State.Coop2PSyncEnemyInfo:
			UpdateState_Coop2P_Coop2PSyncEnemyInfo();
			break;
		case QuizManager.State.TurnEndInit:
			UpdateState_Coop2P_TurnEndInit();
			break;
		case QuizManager.State.TurnEnd:
			UpdateState_Coop2P_TurnEnd();
			break;
		case QuizManager.State.Coop2PTurnEndWait:
			UpdateState_Coop2P_Coop2PTurnEndWait();
			break;
		case QuizManager.State.PrePreemptiveAttack:
			UpdateState_Coop2P_PrePreemptiveAttack();
			break;
		case QuizManager.State.PreemptiveAttack:
			UpdateState_Coop2P_PreemptiveAttack();
			break;
		case QuizManager.State.Coop2PSyncPreemptiveWait:
			UpdateState_Coop2P_Coop2PSyncPreemptiveWait();
			break;
		case QuizManager.State.Coop2PEnemyDieSyncWait:
			Update_Coop2PEnemyDieSyncWait();
			break;
		case QuizManager.State.Coop2PEnemyDieSync:
			Update_Coop2PEnemyDieSync();
			break;
		case QuizManager.State.Coop2PFinishWait:
			UpdateState_Coop2P_Coop2PFinishWait();
			break;
		case QuizManager.State.Coop2PPanelChange:
			UpdateState_Coop2P_Coop2PPanelChange();
			break;
		case QuizManager.State.Coop2PPanelChangeWait:
			UpdateState_Coop2P_Coop2PPanelChangeWait();
			break;
		case QuizManager.State.Coop2PMemberSkill:
			UpdateState_Coop2P_Coop2PMemberSkill();
			break;
		case QuizManager.State.Coop2PMemberSkillWait:
			UpdateState_Coop2P_Coop2PMemberSkillWait();
			break;
		case QuizManager.State.Coop2PClear:
			UpdateState_Coop2P_Coop2PClear();
			break;
		case QuizManager.State.Coop2PWaitMemberAnswer:
			UpdateState_Coop2P_Coop2PWaitMemberAnswer();
			break;
		case QuizManager.State.Coop2PSyncAttackData:
			UpdateState_Coop2P_Coop2PSyncAttackData();
			break;
		case QuizManager.State.AwakeSkillRecoverHp:
			UpdateState_Coop2P_AwakeSkillRecoverHp();
			break;
		case QuizManager.State.RevivalInit:
			UpdateState_Coop2P_RevivalInit();
			break;
		case QuizManager.State.RevivalCameraWait:
			UpdateState_Coop2P_RevivalCameraWait();
			break;
		case QuizManager.State.RevivalEffectWait:
			UpdateState_Coop2P_RevivalEffectWait();
			break;
		case QuizManager.State.RevivalFinish:
			UpdateState_Coop2P_RevivalFinish();
			break;
		case QuizManager.State.Passive:
			UpdateState_Coop2P_Passive();
			break;
		case QuizManager.State.Coop2PWaitMemberReflection:
			UpdateState_Coop2P_Coop2PWaitMemberReflection();
			break;
		case QuizManager.State.Coop2PWaitMemberReflectionFinish:
			UpdateState_Coop2P_Coop2PWaitMemberReflectionFinish();
			break;
		case QuizManager.State.Coop2PSelectContinueWait:
			UpdateState_Coop2P_Coop2PSelectContinueWait();
			break;
		case QuizManager.State.Coop2PSyncQuizDataWait:
			UpdateState_Coop2P_Coop2PSyncQuizDataWait();
			break;
		case QuizManager.State.Coop2PSyncQuizDataComp:
			UpdateState_Coop2P_Coop2PSyncQuizDataComp();
			break;
		case QuizManager.State.GetQuiz:
			UpdateState_Coop2P_GetQuiz();
			break;
		case QuizManager.State.Coop2PWaitResurrection:
			UpdateState_Coop2P_Coop2PWaitResurrection();
			break;
		case QuizManager.State.Coop2PSyncContinueWait:
			UpdateState_Coop2P_Coop2PSyncContinueWait();
			break;
		case QuizManager.State.Coop2PHostAtkWait:
			UpdateState_Coop2P_Coop2PHostAtkWait();
			break;
		case QuizManager.State.Coop2PAfterMemberAttack:
			UpdateState_Coop2P_AfterMemberAttack();
			break;
		case QuizManager.State.AfterEncountEffect:
			UpdateState_Coop2P_AfterEncountEffect();
			break;
		}
		// Skipped when a handler cleared the flag. For example, Pre clears it after FinishBattle,
		// and Quiz clears it whenever OnUpdateCoop2PQuizState returns false.
		if (m_isUpdateAfterState)
		{
			UpdateCoop2PUI();
		}
	}

	private void UpdateState_Coop2P_Init()
	{
		// The Init state only schedules the next question with a 1.5 s delay.
		NextQuestion(1.5f);
	}

	/// <summary>
	/// Before the quiz opens, this ends the battle if the enemies are finished. Otherwise it counts
	/// pretime down and enters Quiz once pretime drops below zero. The enemy tap check runs on
	/// every frame that does not end the battle.
	/// </summary>
	private void UpdateState_Coop2P_Pre()
	{
		if (EL_Singleton<EnemyManager>.GetInstance().IsFinish())
		{
			FinishBattle();
			m_isUpdateAfterState = false;
			return;
		}
		// Decremented by frame time. For example, a pretime of 1.5 at 60 fps needs about 90 frames
		// to go negative.
		pretime -= Time.deltaTime;
		if (pretime < 0f)
		{
			ResetReflectionInfo();
			Utils.DeactivateChildren(GetTargetQuizUINumber().gameObject, false);
			RequestDisplayQuestionText(string.Empty);
			SetState(State.Quiz);
			m_localTurnDamage.Clear();
			EL_Singleton<DeckManager>.GetInstance().InitAttack();
			// Re-arms the one-shot random attack calculation that the Quiz state triggers through
			// CalculateRandomAttackParamOnce.
			ResetCalcRandomAttackParamFlag();
			m_question.OnEntry();
		}
		EnemyTapCheck(false);
	}

	private void UpdateState_Coop2P_Quiz()
	{
		// Each frame, pending async commands are checked before the party attack step runs.
		CheckCoop2PAsyncCommand(true);
		Coop2PBattlePartyAttack();
		if (!EL_Singleton<DeckManager>.GetInstance().IsGameOver())
		{
			timeControl(currentQuiz);
		}
		else
		{
			// Returns without clearing m_isUpdateAfterState, so the UI still refreshes on the
			// frame the game-over hand-off happens.
			SetState(State.Coop2PWaitMemberAnswer);
			return;
		}
		if (m_question != null)
		{
			Quiz.CorrectState correctState = m_question.GetCorrectState();
			// Any non-zero correct state triggers the random attack calculation, which the Pre
			// state re-arms for each question.
			if (correctState != 0)
			{
				CalculateRandomAttackParamOnce(correctState);
			}
		}
		// A true result keeps this frame's UI refresh, and a false result suppresses it.
		bool flag = OnUpdateCoop2PQuizState();
		if (flag)
		{
			return;
		}
		m_isUpdateAfterState = false;
	}
}
