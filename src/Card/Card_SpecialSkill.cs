/*
 * Builds a special-skill object from the card's skill data, runs it until it ends, and then hands
 * control back to the quiz. SetupSpecialSkill picks the object (a charge step first when a charge
 * turn is set and not yet complete). It saves the card's current state, stores the object in
 * _specialSkill and switches to State.SpecialSkill. With isUseSkill it also consumes the charge
 * and records the use for missions and copy actions. UpdateSpecialSkill advances the object on
 * each call until it ends, restores the saved state and reports to QuizManager. Other helpers
 * choose the Default, Sub or Ext parameter set by condition, route the skill dialog by active
 * buffs, and start skill coroutines on the card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// カードのスペシャルスキル: スキルの種類から実行するスキルを選び、終わるまで動かす
//-------------------------------------------------------------------
public partial class Card : Character
{
	//!< スペシャルスキルのパラメータの種類(発動条件で切り替わる).
	public enum ParamCategory
	{
		/// <summary>
		/// Base parameter set, used when the skill has no condition or its condition is not met.
		/// </summary>
		Default,
		/// <summary>
		/// Chosen when one of the plain conditions (HPUpper, HPLower, PanelColor, IsLeader,
		/// UseChain) is met.
		/// </summary>
		Sub,
		/// <summary>
		/// Chosen when one of the Ex conditions is met.
		/// </summary>
		Ext,
	}

	//!< スペシャルスキル発動前のカードの状態.
	private State m_stateBeforeSpecialSkill = State.None;

	//!< スペシャルスキルを発動する. isUseSkill: 発動としてゲージと使用回数を消費する.
	public void SetupSpecialSkill(bool isUseSkill)
	{
		// A card without skill data returns here with its state and counters untouched.
		SkillData spSkillData = GetSpSkillData();
		if (spSkillData == null)
		{
			return;
		}

		// Null means the skill type is not in CreateSpecialSkill's switch; nothing is set up or
		// consumed then.
		SpecialSkill_Base specialSkill = CreateSpecialSkill(spSkillData);
		if (specialSkill == null)
		{
			return;
		}

		// The state is saved only on first entry; saving while already in SpecialSkill would make
		// UpdateSpecialSkill restore SpecialSkill instead of the state the card had before.
		if (state != State.SpecialSkill)
		{
			m_stateBeforeSpecialSkill = state;
		}
		// UpdateSpecialSkill drives this object; if it is null there, the card simply returns to
		// the saved state.
		_specialSkill = specialSkill;
		SetState(State.SpecialSkill);

		// With false the skill runs without clearing the charge flag, raising the usage count,
		// resetting the kill count or recording the last-used skill.
		if (isUseSkill)
		{
			UseSpecialSkill(spSkillData);
		}
	}

	//!< スキルの種類から、実行するスペシャルスキルを作る.
	private SpecialSkill_Base CreateSpecialSkill(SkillData spSkillData)
	{
		// チャージが必要なスキルは、まずチャージする
		SpSkillParam spSkillParam = GetSpSkillParamByCondition();
		// While a charge turn is set and the charge is not complete, a charge step is returned
		// instead; the type switch below is reached only once param.isChargeComplete is true.
		if (spSkillParam.chargeTurn > 0 && !param.isChargeComplete)
		{
			return new SpecialSkill_ChargeSkill(this, spSkillData);
		}

		// The stored int type is cast to the enum, and each case builds the matching skill object
		// bound to this card.
		switch ((SkillData.Type)spSkillData.type)
		{
			case SkillData.Type.Recover:					return new SpecialSkill_Recover(this);
			case SkillData.Type.Attack:						return new SpecialSkill_Attack(this);
			case SkillData.Type.Guard:						return new SpecialSkill_Guard(this);
			case SkillData.Type.Answer:						return new SpecialSkill_Answer(this);
			case SkillData.Type.ChangeAttribute:			return new SpecialSkill_ChangeAttr(this);
			case SkillData.Type.ShufflePanel:				return new SpecialSkill_Shuffle(this);
			case SkillData.Type.PercentageAttack:			return new SpecialSkill_PercentageAttack(this);
			case SkillData.Type.Slowly:						return new SpecialSkill_Slowly(this);
			case SkillData.Type.Resurrection:				return new SpecialSkill_Resurrection(this);
			case SkillData.Type.AttackBoost:				return new SpecialSkill_AttackBoost(this);
			case SkillData.Type.Kerplunk:					return new SpecialSkill_Kerplunk(this);
			case SkillData.Type.Provocation:				return new SpecialSkill_Provocation(this);
			case SkillData.Type.Poison:						return new SpecialSkill_Poison(this);
			case SkillData.Type.GoodGenre:					return new SpecialSkill_GoodGenre(this);
			case SkillData.Type.HPReduceAttack:				return new SpecialSkill_HPReduceAttack(this);
			case SkillData.Type.Regeneration:				return new SpecialSkill_Regeneration(this);
			case SkillData.Type.Meteor:						return new SpecialSkill_Meteor(this);
			case SkillData.Type.RecoverStatus:				return new SpecialSkill_RecoverStatus(this);
			case SkillData.Type.Haste:						return new SpecialSkill_Haste(this);
			case SkillData.Type.Quick:						return new SpecialSkill_Quick(this);
			case SkillData.Type.PartyHPReduceAttack:		return new SpecialSkill_PartyHPReduceAttack(this);
			case SkillData.Type.PartyATFiled:				return new SpecialSkill_PartyATFiled(this);
			case SkillData.Type.Dispel:						return new SpecialSkill_Dispel(this);
			case SkillData.Type.ExtendASInvokeTime:			return new SpecialSkill_ExtendASInvokeTime(this);
			case SkillData.Type.SpecialPanel:				return new SpecialSkill_SpPanel(this);
			case SkillData.Type.FullRecover:				return new SpecialSkill_FullRecover(this);
			case SkillData.Type.Reraise:					return new SpecialSkill_Reraise(this);
			case SkillData.Type.TwoAttrAttack:				return new SpecialSkill_TwoAttrAttack(this);
			case SkillData.Type.TwoAttrMeteor:				return new SpecialSkill_TwoAttrMeteor(this);
			case SkillData.Type.DelayAttack:				return new SpecialSkill_DelayAttack(this);
			case SkillData.Type.CopyAction:					return new SpecialSkill_CopyAction(this);
			case SkillData.Type.BreakAttack:				return new SpecialSkill_BreakAttack(this);
			case SkillData.Type.Reflection:					return new SpecialSkill_Reflection(this);
			case SkillData.Type.ChargeAndDelay:				return new SpecialSkill_ChargeAndDelay(this);
			case SkillData.Type.PowerUp:					return new SpecialSkill_PowerUp(this);
			case SkillData.Type.StatusGuard:				return new SpecialSkill_StatusGuard(this);
			case SkillData.Type.ChainProtection:			return new SpecialSkill_ChainProtection(this);
			case SkillData.Type.EffectiveAttack:			return new SpecialSkill_EffectiveAttack(this);
			case SkillData.Type.AttrShufflePanel:			return new SpecialSkill_AttrShuffle(this);
			case SkillData.Type.ReboundAttack:				return new SpecialSkill_ReboundAttack(this);
			case SkillData.Type.DeathWarrant:				return new SpecialSkill_DeathWarrant(this);
			case SkillData.Type.ChainSlash:					return new SpecialSkill_ChainSlash(this);
			case SkillData.Type.FLDAttack:					return new SpecialSkill_FLDAttack(this);
			case SkillData.Type.Berserk:					return new SpecialSkill_Berserk(this);
			case SkillData.Type.SpSupport:					return new SpecialSkill_SpSupport(this);
			case SkillData.Type.Ultimate:					return new SpecialSkill_Ultimate(this);
			case SkillData.Type.WeakenAttack:				return new SpecialSkill_WeakenAttack(this);
			case SkillData.Type.ReduceReboundAttack:		return new SpecialSkill_ReduceReboundAttack(this);
			case SkillData.Type.AbsoluteGuard:				return new SpeciaSkill_AbsoluteGuard(this);
			case SkillData.Type.TimeBom:					return new SpecialSkill_TimeBom(this);
			case SkillData.Type.SubAttrAttackBoost:			return new SpecialSkill_SubAttrAttackBoost(this);
			case SkillData.Type.BreedAttackBoost:			return new SpecialSkill_BreedAttackBoost(this);
			case SkillData.Type.GrowAttack:					return new SpecialSkill_GrowAttack(this);
			case SkillData.Type.QuizAttack:					return new SpecialSkill_QuizAttack(this);
			case SkillData.Type.SubAttrRecover:				return new SpecialSkill_SubAttrRecover(this);
			case SkillData.Type.DeckAttrAttack:				return new SpecialSkill_DeckAttrAttack(this);
			case SkillData.Type.NonAttrAttack:				return new SpecialSkill_NonAttrAttack(this);
			case SkillData.Type.GambleCritical:				return new SpecialSkill_GambleCritical(this);
			case SkillData.Type.SingleAttrPowerUp:			return new SpecialSkill_SingleAttrPowerUp(this);
			case SkillData.Type.SplitAttack:				return new SpecialSkill_SplitAttack(this);
			case SkillData.Type.Stock:						return new SpecialSkill_Stock(this);
			case SkillData.Type.ChainEnhance:				return new SpecialSkill_ChainEnhance(this);
			case SkillData.Type.BurstAttack:				return new SpecialSkill_BurstAttack(this);
			case SkillData.Type.ChainSlashAll:				return new SpecialSkill_ChainSlashAll(this);
			case SkillData.Type.ActionReflection:			return new SpecialSkill_ActionReflection(this);
			case SkillData.Type.QuizMeteor:					return new SpecialSkill_QuizMeteor(this);
			case SkillData.Type.MultipleQuiz:				return new SpecialSkill_MultipleQuiz(this);
			case SkillData.Type.DeckSubAttrAttack:			return new SpecialSkill_DeckSubAttrAttack(this);
			case SkillData.Type.MultiAttrPowerUp:			return new SpecialSkill_MultiAttrPowerUp(this);
			case SkillData.Type.ASDamageEnhance:			return new SpecialSkill_ASDamageEnhance(this);
			case SkillData.Type.UnifiedAttack:				return new SpecialSkill_UnifiedAttack(this);
			case SkillData.Type.DamageAccumulationAttack:	return new SpecialSkill_DamageAccumulationAttack(this);
			case SkillData.Type.RecoverAccumulationAttack:	return new SpecialSkill_RecoverAccumulationAttack(this);
			// These three panel types share one class.
			case SkillData.Type.UnifiedSpecialPanel:
			case SkillData.Type.SingleAttrSpecialPanel:
			case SkillData.Type.MultiAttrSpecialPanel:		return new SpecialSkill_ReferAttrSpecialPanel(this);
			case SkillData.Type.SingleAttrBerserk:			return new SpecialSkill_SingleAttrBerserk(this);
			case SkillData.Type.PanelBomber:				return new SpecialSkill_PanelBomber(this);
		}
		// Types not listed, including None, give null, so SetupSpecialSkill leaves the card as it
		// was.
		return null;
	}

	//!< 発動したスキルのゲージと使用回数を消費する.
	private void UseSpecialSkill(SkillData spSkillData)
	{
		DisappearCharaSSValidEffect(false);
		// Clearing the charged flag means OpenSSDialog no longer treats the card as ready, unless
		// a gauge check says so.
		param.isSkillCharged = false;
		// XorInt is unwrapped to int, incremented and wrapped again; for example, 2 becomes 3.
		param.specialSkillUsageCount = (XorInt)((int)param.specialSkillUsageCount + 1);
		// The kills gathered since the last use are saved, and the running count restarts at zero
		// for this activation.
		m_lastKillCountBySS = m_killCountBySS;
		m_killCountBySS = 0;
		// Mission counters are updated only while a QuestManager instance is valid.
		if (EL_Singleton<QuestManager>.IsValid())
		{
			EL_Singleton<QuestManager>.GetInstance().SubMissionParams.IncrementSkillCount((SkillData.Type)spSkillData.type, spSkillData.id);
		}

		// コピーアクションのために最後に発動したスキルを覚えておく
		if (!IsCopyActionSkill())
		{
			// The last-used skill is recorded only for non-copy skills, so a copy action never
			// records itself as the skill to copy.
			PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
			if (playersStatus != null)
			{
				// IsCopySameSkillTypeAtTheSameTurn later reads back the type stored here.
				playersStatus.SetLastExecSpSkillID(spSkillData.id);
				playersStatus.SetLastExecSpSkillUserCardID(param.id);
				playersStatus.SetLastExecSpSkillType(spSkillData.type);
				playersStatus.SetLastExecSpSkillRarity(param.rarity);
				playersStatus.SetLastExecSpSkillMainAttr(param.attr);
			}
		}
	}

	//!< 発動中のスペシャルスキルを進める. 終わったらクイズへ戻す.
	private void UpdateSpecialSkill()
	{
		// With no skill object the card goes straight back to its saved state.
		if (_specialSkill == null)
		{
			SetState(m_stateBeforeSpecialSkill);
			return;
		}

		// Update runs first, then IsEnd is checked; while the skill is still running, nothing else
		// happens.
		_specialSkill.Update();
		if (!_specialSkill.IsEnd())
		{
			return;
		}

		// The reference is kept because the finish report needs the object's camera flag and its
		// class after _specialSkill is cleared.
		SpecialSkill_Base finishedSkill = _specialSkill;
		SkillData spSkillData = GetSpSkillData();
		// The field is cleared and the state restored before QuizManager is notified, so the card
		// is already out of SpecialSkill when FinishSSkill runs.
		_specialSkill = null;
		SetState(m_stateBeforeSpecialSkill);

		// Missing skill data is reported as type None.
		SkillData.Type skillType = spSkillData != null ? (SkillData.Type)spSkillData.type : SkillData.Type.None;
		// Tells the quiz whether the finished object was the charge step rather than the skill
		// itself.
		bool isChargeSkill = finishedSkill is SpecialSkill_ChargeSkill;
		bool isThrough = GetSpSkillThroughType() != 0;
		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
		// The quiz is notified only while it is in its own SpecialSkill state; the last argument
		// is always false here.
		if (quizManager != null && quizManager.GetState() == QuizManager.State.SpecialSkill)
		{
			quizManager.FinishSSkill(finishedSkill.IsNeedFixCameraPosition(), skillType, isThrough, isChargeSkill, false);
		}
	}

	//!< 直接スペシャルスキルを発動させる(敵の行動などで強制発動).
	public bool ForceActiveSpecialSkill()
	{
		// Refused when the card is dead, has no skill or is already running one.
		if (IsDead() || GetSpSkillData() == null || state == State.SpecialSkill)
		{
			return false;
		}
		// Forced activation always consumes the use through isUseSkill = true.
		SetupSpecialSkill(true);
		// True only if setup reached SpecialSkill; a type with no skill class leaves the state
		// unchanged and gives false.
		return state == State.SpecialSkill;
	}

	//!< The card's button (CardBody) pressed: the skill's dialog opens. The quiz turns the button off where it takes no press.
	private void OnCardPressed(EX2D_Button button)
	{
		// A press always opens the dialog with its sound effect.
		OpenSSDialog(true);
	}

	//!< スキル確認ダイアログを開く.
	public void OpenSSDialog(bool playSE)
	{
		// Without a quiz manager or card parameters, no dialog opens.
		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
		if (quizManager == null || param == null)
		{
			return;
		}

		Buff buff = null;
		// Buffs are checked in a fixed order, and the first one found picks the dialog; for
		// example, a card with both Charge and Confuse gets the charge dialog. The assignment
		// inside the condition keeps the found buff so its turn count can be passed.
		if ((buff = GetBuff(BuffType.Stun)) != null || (buff = GetBuff(BuffType.SkillStun)) != null)
		{
			quizManager.CallStunSSDialog(this, buff.turn, playSE);
			return;
		}
		if (GetBuff(BuffType.FearSkillStun) != null)
		{
			quizManager.CallFearStunSSDialog(this, playSE);
			return;
		}
		if (GetBuff(BuffType.SSSteal) != null)
		{
			quizManager.CallStealSSDialog(this, playSE);
			return;
		}
		if ((buff = GetBuff(BuffType.Charge)) != null)
		{
			quizManager.CallChargeSSDialog(this, buff.turn, playSE);
			return;
		}
		// A SpSupport buff leads to its dialog only when IsSpSupportBuff returns false; otherwise
		// the checks continue.
		if ((buff = GetBuff(BuffType.SpSupport)) != null && !buff.IsSpSupportBuff())
		{
			quizManager.CallSpSupportSSDialog(this, buff.turn, playSE);
			return;
		}
		if ((buff = GetBuff(BuffType.AbsoluteGuard)) != null)
		{
			quizManager.CallAbsoluteGuardSSDialog(this, buff.turn, playSE);
			return;
		}
		if ((buff = GetBuff(BuffType.ActionReflection)) != null)
		{
			quizManager.CallActionReflectionSSDialog(this, buff.turn, playSE);
			return;
		}
		if ((buff = GetBuff(BuffType.MultipleQuiz)) != null)
		{
			quizManager.CallMultipleQuizSSDialog(this, buff.turn, playSE);
			return;
		}
		if ((buff = GetBuff(BuffType.CountStop)) != null)
		{
			quizManager.CallCountStopSSDialog(this, buff.turn, playSE);
			return;
		}
		if ((buff = GetBuff(BuffType.Confuse)) != null)
		{
			quizManager.CallConfuseSSDialog(this, buff.turn, playSE);
			return;
		}

		// 充填済みなら発動の確認、まだなら説明
		if (IsSSkillActive() || IsAdsSkillActive() || param.isSkillCharged)
		{
			quizManager.OpenSpecialSkillDialog(this, param.rarity, playSE);
		}
		else
		{
			quizManager.CallSSInfoDialog(this, param.rarity, playSE);
		}
	}

	#region スペシャルスキルの状態
	//!< スペシャルスキルが使える(ゲージが溜まっている).
	public bool IsSSkillActive()
	{
		// A dead card or one without parameters never counts as ready, whatever the gauge says.
		return param != null && !IsDead() && param.IsSSkillActive();
	}

	//!< 奥義が使える.
	public bool IsAdsSkillActive()
	{
		return param != null && !IsDead() && param.IsAdsSkillActive();
	}

	/// <summary>
	/// Returns None when the card has no skill data.
	/// </summary>
	public SkillData.Type GetSpecialSkillType()
	{
		SkillData spSkillData = GetSpSkillData();
		if (spSkillData == null)
		{
			return SkillData.Type.None;
		}
		return (SkillData.Type)spSkillData.type;
	}

	public bool HasSpSkill(SkillData.Type skillType)
	{
		return GetSpecialSkillType() == skillType;
	}

	//!< スペシャルスキルに属性の指定があるか.
	public bool HasSSAttribute()
	{
		// A zero attribute bit means the skill names no attribute of its own.
		SkillData spSkillData = GetSpSkillData();
		return spSkillData != null && spSkillData.MakeAttributeBit() != 0;
	}

	//!< スペシャルスキルの属性(ビット). 指定がなければカードの属性.
	public int GetSpecialSkillAttr()
	{
		if (HasSSAttribute())
		{
			return GetSpSkillData().MakeAttributeBit();
		}
		// Falls back to the card's own attribute as a single bit; for example, attribute 2 gives 1
		// << 2 = 4.
		return 1 << GetAttr();
	}

	//!< パネル変化スキルで変える属性(ビット).
	public int GetPanelChangeAttrBit()
	{
		// Uses the same bit as GetSpecialSkillAttr, including its fallback to the card's
		// attribute.
		return GetSpecialSkillAttr();
	}

	//!< パネルシャッフルで使う属性.
	public int GetShuffleSkillAttr(SkillData skillData)
	{
		// Reads the skill data passed in rather than the card's own, with the same fallback.
		if (skillData != null && skillData.MakeAttributeBit() != 0)
		{
			return skillData.MakeAttributeBit();
		}
		return 1 << GetAttr();
	}

	//!< チャージ中か.
	public bool IsSpecialSkillCharge()
	{
		// Charging is detected from the Charge buff, not from param.isChargeComplete.
		return GetBuff(BuffType.Charge) != null;
	}

	public bool IsCopyActionSkill()
	{
		return param != null && param.IsCopyActionSkill();
	}

	//!< コピーアクションが同じターンに同じ種類のスキルをコピーしたか.
	public bool IsCopySameSkillTypeAtTheSameTurn()
	{
		PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		// If any needed object is missing, this reports that no same-type copy happened.
		if (param == null || playersStatus == null || questManager == null)
		{
			return false;
		}
		// Compares against the last recorded skill type within the current battle round and turn.
		return param.IsCopySameSkillTypeAtTheSameTurn(playersStatus.GetLastExecSpSkillType(), questManager.GetBattleRound(), questManager.currentBattleTurn);
	}

	//!< 発動条件で選ばれるスペシャルスキルのパラメータ.
	public SpSkillParam GetSpSkillParamByCondition()
	{
		// With no skill data the freshly created result is returned without any parameters copied
		// in.
		SpSkillParam result = new SpSkillParam();
		SkillData sd = GetSpSkillData();
		if (sd == null)
		{
			return result;
		}

		// Default stays unless a listed condition is met; conditions not named in the switch
		// always use Default.
		result.paramCategory = ParamCategory.Default;
		switch ((SkillData.Condition)sd.condition)
		{
			case SkillData.Condition.HPUpper:
			case SkillData.Condition.HPLower:
			case SkillData.Condition.PanelColor:
			case SkillData.Condition.IsLeader:
			case SkillData.Condition.UseChain:
				if (IsMatchSpSkillCondition(sd))
				{
					result.paramCategory = ParamCategory.Sub;
				}
				break;
			case SkillData.Condition.HPUpperEx:
			case SkillData.Condition.HPLowerEx:
			case SkillData.Condition.PanelColorEx:
			case SkillData.Condition.NumChainEx:
			case SkillData.Condition.IsLeaderEx:
				if (IsMatchSpSkillCondition(sd))
				{
					result.paramCategory = ParamCategory.Ext;
				}
				break;
		}

		// The chosen category decides which set supplies all seven params, throughType and
		// chargeTurn.
		switch (result.paramCategory)
		{
			case ParamCategory.Sub:
				result.param = sd.paramSub; result.param2 = sd.paramSub2; result.param3 = sd.paramSub3; result.param4 = sd.paramSub4;
				result.param5 = sd.paramSub5; result.param6 = sd.paramSub6; result.param7 = sd.paramSub7;
				result.throughType = sd.throughTypeSub;
				result.chargeTurn = sd.chargeTurnSub;
				break;
			case ParamCategory.Ext:
				result.param = sd.paramExt; result.param2 = sd.paramExt2; result.param3 = sd.paramExt3; result.param4 = sd.paramExt4;
				result.param5 = sd.paramExt5; result.param6 = sd.paramExt6; result.param7 = sd.paramExt7;
				result.throughType = sd.throughTypeExt;
				result.chargeTurn = sd.chargeTurnExt;
				break;
			default:
				result.param = sd.param; result.param2 = sd.param2; result.param3 = sd.param3; result.param4 = sd.param4;
				result.param5 = sd.param5; result.param6 = sd.param6; result.param7 = sd.param7;
				result.throughType = sd.throughType;
				result.chargeTurn = sd.chargeTurn;
				break;
		}
		return result;
	}

	//!< スペシャルスキルの発動条件を満たしているか.
	private bool IsMatchSpSkillCondition(SkillData sd)
	{
		switch ((SkillData.Condition)sd.condition)
		{
			case SkillData.Condition.HPUpper:
			case SkillData.Condition.HPUpperEx:
				// The percentage is compared by multiplying instead of dividing; for example, HP
				// 300 of 1000 with conditionParam 30 gives 30000 >= 30000, which is true.
				return GetHP() * 100 >= GetMaxHP() * sd.conditionParam;
			case SkillData.Condition.HPLower:
			case SkillData.Condition.HPLowerEx:
				// Same scaling as above; with HP 250 of 1000 and conditionParam 30, 25000 <= 30000
				// holds.
				return GetHP() * 100 <= GetMaxHP() * sd.conditionParam;
			case SkillData.Condition.PanelColor:
			case SkillData.Condition.PanelColorEx:
				// conditionParam is an attribute bit mask; any shared bit with the current quiz
				// attribute meets the condition.
				return (EL_Singleton<QuizManager>.GetInstance().GetCurrentQuizAttr() & sd.conditionParam) != 0;
			case SkillData.Condition.IsLeader:
			case SkillData.Condition.IsLeaderEx:
				// The leader is the card at index 0 in the deck.
				return EL_Singleton<DeckManager>.GetInstance().GetCardIndex(this) == 0;
			case SkillData.Condition.UseChain:
			case SkillData.Condition.NumChainEx:
				// Met once the quest's current combo count reaches conditionParam.
				return EL_Singleton<QuestManager>.GetInstance().comboNum >= sd.conditionParam;
		}
		// Any other condition is never met.
		return false;
	}

	//!< スペシャルスキルの貫通の種類.
	public int GetSpSkillThroughType()
	{
		SkillData sd = GetSpSkillData();
		if (sd == null)
		{
			return 0;
		}
		// After a completed charge, the through type saved in chargeParam takes priority over the
		// condition-based one.
		if (param.isChargeComplete && param.chargeParam != null)
		{
			return param.chargeParam.throughType;
		}
		return GetSpSkillParamByCondition().throughType;
	}

	//!< スペシャルスキルで倒した敵の数.
	public void AddKillCountBySS()
	{
		// Counts kills for the current activation; UseSpecialSkill resets it on each consuming
		// use.
		m_killCountBySS++;
	}

	/// <summary>
	/// Returns the running count added by AddKillCountBySS since the last reset.
	/// </summary>
	public int GetLastKillCountBySS()
	{
		return m_killCountBySS;
	}
	#endregion

	#region スペシャルスキルの演出の待ち
	//!< 発動条件(連鎖数)に当たった演出.
	public void InvokeConditionEffect(SpecialSkill_Base skill)
	{
		// Skill coroutines run on this card's MonoBehaviour, so Unity stops them if the card's
		// GameObject is disabled or destroyed.
		StartCoroutine(skill.ConditionEffectProc());
	}

	//!< 後処理(連鎖追加)の演出.
	public void InvokePostActionEffect(SpecialSkill_Base skill)
	{
		StartCoroutine(skill.PostActionEffectProc());
	}

	//!< 挑発している敵の演出.
	public void InvokeProvocationActEffect(SpecialSkill_Base skill)
	{
		StartCoroutine(skill.ProvocationActEffectProc());
	}

	//!< スキルカウンター貫通の演出(開始).
	public void InvokeThroughEffectIN(SpecialSkill_Base skill)
	{
		StartCoroutine(skill.ThroughEffectINProc());
	}

	//!< スキルカウンター貫通の演出(終了).
	public void InvokeThroughEffectOUT(SpecialSkill_Base skill)
	{
		StartCoroutine(skill.ThroughEffectOUTProc());
	}

	//!< 貫通演出で作ったアイコンの後始末.
	public void InvokeCleanUpThroughEffectBuffIcon(SpecialSkill_Base skill)
	{
		// Runs at once rather than as a coroutine: the buff icon root is made visible again, then
		// the copied icons are cleaned up.
		skill.SetVisibleEnemyBuffIconRoot();
		skill.CleanUpCopyBuffIcon();
	}

	//!< スキルの処理をカードのコルーチンで行う.
	public void OnYieldActionDirect(SpecialSkill_Base skill)
	{
		// The skill's main yield-based action runs as a coroutine owned by this card.
		StartCoroutine(skill.OnYieldAction());
	}

	//!< スペシャルスキルの声.
	public void PlaySpecialSkillVoice()
	{
		// The second skill voice is used when IsAdSSActiveFlag is set, the first otherwise.
		Speak(param.IsAdSSActiveFlag ? CardVoiceConsts.Kind.SS_2 : CardVoiceConsts.Kind.SS_1, false, -1, null);
	}
	#endregion
}
