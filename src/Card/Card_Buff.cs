using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// カードのバフ・デバフの付与・削除・ターン経過・状態の参照
//-------------------------------------------------------------------
public partial class Card : Character
{
	//!< バフアイコンの並び.
	private static readonly Vector3 BUFF_ICON_ROOT_POS = new Vector3(-30f, -40f, EFFECT_ROOT_POS);
	private const float BUFF_ICON_INTERVAL = 16f;

	//!< バフを付与する. 付与できなかった(弾いた)ときは null.
	public Buff SetupBuff(BuffType type, int value, int valueType, int attr, int turn,
		int value2 = 0, bool isEndless = false, int enemyDeadRecoverIndex = -1, bool isOnCardFace = true, bool isResume = false,
		int value3 = 0, long spSupportUserCardId = -1, bool isSpSupportChild = false, bool isTurnStartSkipJustOnce = false, bool isNotCountByTurnStart = false)
	{
		if (param == null)
		{
			return null;
		}

		// 状態異常ガード・絶対ガード、覚醒スキルで弾く
		if (!isResume && (RejectDebuff(type) || RejectDebuffByAwake(type)))
		{
			ActStatusGuard();
			return null;
		}

		// 同じ種類のバフは上書き(属性別のガードは属性ごと)
		for (int i = buffs.Count - 1; i >= 0; i--)
		{
			Buff old = buffs[i];
			if (old.type != type || old.isSpSupportChild != isSpSupportChild)
			{
				continue;
			}
			if ((type == BuffType.Guard || type == BuffType.WeakenAttribute) && old.attr != attr)
			{
				continue;
			}
			if (isSpSupportChild && old.spSupportUserCardId != spSupportUserCardId)
			{
				continue;
			}
			DestroyBuffDirect(old, false, isResume);
		}

		Buff buff = new Buff();
		buff.type = type;
		buff.value = value;
		buff.valueType = valueType;
		buff.attr = attr;
		buff.turn = turn;
		buff.value2 = value2;
		buff.value3 = value3;
		buff.isEndless = isEndless || turn == SkillData.ENDLESS_TURN;
		buff.isEnemyDeadRecover = enemyDeadRecoverIndex >= 0;
		buff.enemyDeadRecoverIndex = enemyDeadRecoverIndex;
		buff.spSupportUserCardId = spSupportUserCardId;
		buff.isSpSupportChild = isSpSupportChild;
		buff.IsTurnStartSkipJustOnce = isTurnStartSkipJustOnce;
		buff.SetIsNotCountByTurnStartFlag(isNotCountByTurnStart);
		buff.CreateBuffState(type, this);
		buffs.Add(buff);

		buff.CreateIcon(Buff.InitType.Default, CardBody, GetBuffIconPos(buffs.Count - 1), Quaternion.identity, Vector3.one, isOnCardFace, this, isResume);

		switch (type)
		{
			case BuffType.PowerUp:
				ResetPowerUpBuffEffect();
				break;
			case BuffType.Berserk:
				ResetBerserkBuffEffect();
				break;
			case BuffType.ActionReflection:
				CreateActionReflectionBuffEffect();
				break;
			case BuffType.InverseAttr:
				SetInverseAttrView();
				break;
		}
		return buff;
	}

	private Vector3 GetBuffIconPos(int index)
	{
		return BUFF_ICON_ROOT_POS + new Vector3(BUFF_ICON_INTERVAL * (index % 5), 0f, 0f);
	}

	//!< 指定の種類のバフを全て消す.
	public void DestroyBuff(BuffType type, bool isPlayEffect = true)
	{
		foreach (Buff buff in GetBuffs(type))
		{
			DestroyBuffDirect(buff, isPlayEffect, false);
		}
	}

	//!< バフを消す.
	public void DestroyBuffDirect(Buff buff, bool isPlayEffect, bool isResume)
	{
		if (buff == null || !buffs.Remove(buff))
		{
			return;
		}

		buff.CleanUpBuffState();
		if (buff.icon != null)
		{
			Destroy(buff.icon);
			buff.icon = null;
		}
		if (buff.iconSupport != null)
		{
			Destroy(buff.iconSupport);
			buff.iconSupport = null;
		}
		if (buff.effect != null)
		{
			UnRegisterFaceEffect(buff.effect);
			Destroy(buff.effect);
			buff.effect = null;
		}
		if (buff.turnFont != null)
		{
			Destroy(buff.turnFont);
			buff.turnFont = null;
		}

		switch (buff.type)
		{
			case BuffType.Stun:
				SetCharaColor(Color.white);
				break;
			case BuffType.GambleCritical:
				ClearGambleCriticalLoopEffect();
				ClearGambleCriticalTarget();
				break;
			case BuffType.SkillStock:
				RemoveStockLoopAnimation();
				break;
			case BuffType.PowerUp:
				ResetPowerUpBuffEffect();
				break;
			case BuffType.Berserk:
				ClearBerserkBuffEffect();
				break;
			case BuffType.ActionReflection:
				DestroyActionReflectionBuffEffect();
				break;
			case BuffType.AbsoluteGuard:
				PlayAbsoluteGuardEndEffect(isPlayEffect);
				break;
			case BuffType.MultipleQuiz:
				FinishMultipleQuiz();
				break;
			case BuffType.CountStop:
				CleanUpCountStop();
				break;
			case BuffType.SpSupport:
				if (!HasSpBuff())
				{
					RemoveEffectSpSupportFaceLoop();
				}
				break;
			case BuffType.Confuse:
				ClearConfusedTarget();
				SetConfuseInvoke(false);
				break;
		}
	}

	//!< 全てのバフを消す.
	public void DestroyBuffs(bool isPlayEffect)
	{
		foreach (Buff buff in buffs.ToArray())
		{
			DestroyBuffDirect(buff, isPlayEffect, false);
		}
	}

	//!< 指定のカードが付けたバフを消す.
	public void DestroyBuffsByUserCardID(long userCardId, BuffType type = BuffType.Invalid)
	{
		foreach (Buff buff in buffs.ToArray())
		{
			if (buff.spSupportUserCardId != userCardId)
			{
				continue;
			}
			if (type != BuffType.Invalid && buff.type != type)
			{
				continue;
			}
			DestroyBuffDirect(buff, true, false);
		}
	}

	//!< バフのターンを進め、切れたバフを消す.
	public void UpdateBuffTurn(BuffTurnCount countType, int count = 1)
	{
		foreach (Buff buff in buffs.ToArray())
		{
			if (buff.isEndless || buff.type == m_skipTurnCountBuffType)
			{
				continue;
			}
			if (countType != BuffTurnCount.SkillSkip)
			{
				if (countType == BuffTurnCount.TurnStart && (buff.isNotCountByTurnStartFlag || buff.IsTurnStartSkipJustOnce))
				{
					buff.IsTurnStartSkipJustOnce = false;
					continue;
				}
				if (GetBuffTurnCountType(buff.type) != countType)
				{
					continue;
				}
			}

			buff.turn = Mathf.Max(buff.turn - count, 0);
			if (buff.turnFontText != null)
			{
				buff.turnFontText.text = buff.turn.ToString();
				buff.turnFontText.Commit();
			}

			// 属性反転は解除演出と一緒に消す(CheckAndDestroyInverseAttrBuff)
			if (buff.turn <= 0 && buff.type != BuffType.InverseAttr)
			{
				DestroyBuffDirect(buff, true, false);
			}
		}
	}

	//!< ターンを数えるタイミング(敵から受けた状態異常は敵のターンの終わりに数える).
	private static BuffTurnCount GetBuffTurnCountType(BuffType type)
	{
		switch (type)
		{
			case BuffType.DeathSend:
			case BuffType.Poison:
			case BuffType.Stun:
			case BuffType.SkillStun:
			case BuffType.AnswerSkillStun:
			case BuffType.WeakenAttribute:
			case BuffType.Curse:
			case BuffType.Confuse:
			case BuffType.Zombi:
			case BuffType.InverseAttr:
			case BuffType.Fear:
			case BuffType.FearSkillStun:
			case BuffType.FearAnswerSkillStun:
			case BuffType.SSSteal:
				return BuffTurnCount.TurnEnd;
		}
		return BuffTurnCount.TurnStart;
	}

	//!< 指定のバフのターンを数えない(フィールドバフで延長中など).
	public void SetSkipTurnCountBuffType(BuffType type)
	{
		m_skipTurnCountBuffType = type;
	}

	public void ResetSkipTurnCountBuffType()
	{
		m_skipTurnCountBuffType = BuffType.Invalid;
	}

	//!< 状態異常ガードが働いた.
	public void ActStatusGuard()
	{
		Buff buff = GetBuff(BuffType.StatusGuard);
		if (buff == null)
		{
			buff = GetBuff(BuffType.AbsoluteGuard);
		}
		if (buff == null)
		{
			return;
		}
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager != null)
		{
			skillManager.PlayEffectOnCard("EF_StatusGuard_2D_Face_Act", this);
		}
	}

	//!< 状態異常を示す演出(入り・ループ)をバフに付ける.
	public void SetBuffEffect(string inEffectPath, string loopEffectPath, Buff buff)
	{
		GameObject inEffect = Instantiate(Resources.Load("Prefabs/Battle/Effect/" + inEffectPath)) as GameObject;
		if (inEffect != null)
		{
			inEffect.transform.parent = CardBody.transform;
			inEffect.transform.localPosition = BUFF_EFFECT_POS_VECTOR3;
			inEffect.transform.localScale = Vector3.one;
		}
		buff.CreateEffect(Buff.InitType.Default, CardBody, BUFF_EFFECT_POS_VECTOR3, Quaternion.identity, Vector3.one, null, this, new string[] { "Prefabs/Battle/Effect/" + loopEffectPath });
	}

	#region バフの状態
	public bool IsAbsoluteGuard()
	{
		return GetBuff(BuffType.AbsoluteGuard) != null;
	}

	public bool IsCharge()
	{
		return GetBuff(BuffType.Charge) != null;
	}

	//!< 愛情(スペシャルサポート)で踊っている(自分が付けた親バフ).
	public bool IsDancing()
	{
		foreach (Buff buff in GetBuffs(BuffType.SpSupport))
		{
			if (!buff.IsSpSupportBuff())
			{
				return true;
			}
		}
		return false;
	}

	public bool IsActionReflection()
	{
		return GetBuff(BuffType.ActionReflection) != null;
	}

	public bool IsZombie()
	{
		return GetBuff(BuffType.Zombi) != null;
	}

	public bool IsInverseAttr()
	{
		return GetBuff(BuffType.InverseAttr) != null;
	}

	public bool HasGambleCritical()
	{
		return GetBuff(BuffType.GambleCritical) != null;
	}

	public bool HasStatusGuard()
	{
		return GetBuff(BuffType.StatusGuard) != null;
	}

	//!< 能力アップの最大値(HP).
	public int GetPowerUpMaxFromBuff()
	{
		Buff buff = GetBuff(BuffType.PowerUp);
		return buff != null ? buff.value3 : 0;
	}

	//!< バフによるHPの増減.
	public int GetHealthUpParamFromBuff()
	{
		return GetPowerUpHpParam() + GetCurseHpParam() + GetInverseAttrHpParam();
	}

	//!< 呪いからバフを守る覚醒スキル(GuardBuffFromCurse): param = 守るバフの種類(BuffType),
	//!< 能力アップのときは param2 = 1: HPだけ守る, 2: 攻撃力だけ守る, それ以外: 両方守る.
	private const int GUARD_CURSE_POWERUP_ONLY_HP = 1;
	private const int GUARD_CURSE_POWERUP_ONLY_ATK = 2;

	private SkillData SearchGuardBuffFromCurseAwake(BuffType type)
	{
		List<SkillData> skills = SearchAwakeSkillWithAdvAwakeSkill(SkillData.AwakeType.GuardBuffFromCurse);
		if (skills == null)
		{
			return null;
		}
		for (int i = 0; i < skills.Count; i++)
		{
			if (skills[i] != null && skills[i].param == (int)type)
			{
				return skills[i];
			}
		}
		return null;
	}

	//!< 呪い中でもガードできるバフか(呪いで消されない).
	public bool IsEnableGuardBuffFromCurse(BuffType type)
	{
		return SearchGuardBuffFromCurseAwake(type) != null;
	}

	//!< 能力アップのHP・攻撃力のどちらかが守られている.
	public bool IsGuardPowerUpBuffOnlyHPorATK()
	{
		return GetPowerUpBuffGuardTypeFromCurse() != GuardPowerUpBuffType.NONE;
	}

	//!< 能力アップの片側(HPか攻撃力)だけを呪いから守る覚醒スキルを持つ.
	public bool HasAwakeGuardPowerUpBuffOnlyHPorATK()
	{
		SkillData skill = SearchGuardBuffFromCurseAwake(BuffType.PowerUp);
		if (skill == null)
		{
			return false;
		}
		return skill.param2 == GUARD_CURSE_POWERUP_ONLY_HP || skill.param2 == GUARD_CURSE_POWERUP_ONLY_ATK;
	}

	//!< 呪いから守られる能力アップの側.
	public GuardPowerUpBuffType GetPowerUpBuffGuardTypeFromCurse()
	{
		SkillData skill = SearchGuardBuffFromCurseAwake(BuffType.PowerUp);
		if (skill == null)
		{
			return GuardPowerUpBuffType.NONE;
		}
		switch (skill.param2)
		{
			case GUARD_CURSE_POWERUP_ONLY_HP: return GuardPowerUpBuffType.GUARD_ONLY_HP;
			case GUARD_CURSE_POWERUP_ONLY_ATK: return GuardPowerUpBuffType.GUARD_ONLY_ATK;
		}
		return GuardPowerUpBuffType.NONE;
	}

	//!< 呪い(isGuard=true)・奪取(isGuard=false)で, 守られていない側の能力アップを消す.
	//!< 能力アップの value は攻撃力, value2 はHP.
	public void SetPowerUpStatusByGuardBuffFromCurse(bool isGuard)
	{
		Buff buff = GetBuff(BuffType.PowerUp);
		if (buff == null)
		{
			return;
		}
		switch (GetPowerUpBuffGuardTypeFromCurse())
		{
			case GuardPowerUpBuffType.GUARD_ONLY_HP:
				buff.value = 0;		// 攻撃力の側を消す
				break;
			case GuardPowerUpBuffType.GUARD_ONLY_ATK:
				buff.value2 = 0;	// HPの側を消す
				break;
			default:
				return;
		}
		if (buff.value == 0 && buff.value2 == 0)
		{
			DestroyBuffDirect(buff, true, false);
			return;
		}
		ResetPowerUpBuffEffect();
		UpdateHpGage();
	}

	//!< スキル反射: 弱体を受けたときに、弱体をかけた敵を跳ね返しの対象にする.
	public void SetSkillReflectionParamByDebuff(Enemy enemy)
	{
		Buff skillBuff = GetBuff(BuffType.SkillReflection);
		if (skillBuff == null || enemy == null || IsDead())
		{
			return;
		}
		AddReflectionAttack(skillBuff, enemy);
	}

	//!< 跳ね返しの予定を消す.
	public void CleanReflection()
	{
		m_reflectionTargets.Clear();
		Utils.SafeDestroy(ref m_reflectionReceivingEffect);
	}

	//!< 攻撃前の演出(混乱など)があるか.
	public bool HasEffectBeforeATK()
	{
		return m_effectBeforeATKParamList.Count > 0;
	}

	//!< 死の宣告の残りターンを表示し直す.
	private void UpdateWaitDeathTurn(Buff buff, int turn)
	{
		buff.turn = turn;
		if (buff.turnFontText != null)
		{
			buff.turnFontText.text = turn.ToString();
			buff.turnFontText.Commit();
		}
	}

	//!< 死の宣告を受けたカードのうち、次で死ぬものがあるか.
	public bool CheckDeathSendRemainOne(Buff buff)
	{
		Buff target = buff ?? GetBuff(BuffType.DeathSend);
		return target != null && target.turn <= 1;
	}
	#endregion
}
