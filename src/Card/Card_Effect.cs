using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// カードの演出(顔アイコン上の演出・状態の演出)とスキル発動の可否
//-------------------------------------------------------------------
public partial class Card : Character
{
	//!< 混乱で味方へ飛ぶ攻撃の時間.
	private float ballTimeToCard = ATTACK_TIME;
	//!< 挑発している敵への線.
	private Enemy m_provocationTarget;

	#region 顔アイコン上の演出
	//!< 顔アイコン上の演出として登録する(表示の切り替えをまとめて行う).
	public void RegisterFaceEffect(GameObject effect)
	{
		if (effect != null && !m_faceEffectList.Contains(effect))
		{
			m_faceEffectList.Add(effect);
		}
	}

	public void UnRegisterFaceEffect(GameObject effect)
	{
		if (effect != null)
		{
			m_faceEffectList.Remove(effect);
		}
	}

	//!< 名前で顔アイコン上の演出を探す.
	public GameObject GetFaceEffect(string name)
	{
		m_faceEffectList.RemoveAll(effect => effect == null);
		foreach (GameObject effect in m_faceEffectList)
		{
			if (effect.name.StartsWith(name))
			{
				return effect;
			}
		}
		return null;
	}

	public void SetActiveFaceEffect(bool isActive)
	{
		m_faceEffectList.RemoveAll(effect => effect == null);
		foreach (GameObject effect in m_faceEffectList)
		{
			effect.SetActive(isActive);
		}
	}

	//!< カード上に演出を出す.
	private GameObject PlayCardEffect(string assetName, GameObject parent, float z)
	{
		GameObject effect = Instantiate(Resources.Load("Prefabs/Battle/Effect/" + assetName)) as GameObject;
		if (effect == null)
		{
			return null;
		}
		effect.transform.parent = parent.transform;
		effect.transform.localPosition = new Vector3(0f, 0f, z);
		effect.transform.localRotation = Quaternion.identity;
		effect.transform.localScale = Vector3.one;
		return effect;
	}
	#endregion

	#region 状態の演出
	//!< 攻撃力アップ(パネル).
	public void AttackUpEffect()
	{
		PlayCardEffect("AttackUp", CardBody, EFFECT_ROOT_POS);
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Power);
	}

	//!< 攻撃力アップ(スキル): キャラの上に出す.
	public void AttackUpEffectOnCardChara()
	{
		PlayCardEffect("AttackUp", CardCharaBigTex != null ? CardCharaBigTex : CardBody, 0f);
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Power);
	}

	//!< 攻撃力アップ(解答スキル).
	public void AnswerAttackUpEffect()
	{
		PlayCardEffect("AttackUp", CardBody, EFFECT_ROOT_POS);
	}

	//!< 体力ガード(ダメージを防いだ・防ぎきれなかった).
	public void PartyATFiledEffect(bool isBreak)
	{
		PlayCardEffect(isBreak ? "PartyATFiledBreak" : "PartyATFiled", CardBody, EFFECT_ROOT_POS);
	}

	//!< 体力ガードを受けた.
	public void PartyATFiledEffect(int guardValue)
	{
		PlayCardEffect("PartyATFiled", CardBody, EFFECT_ROOT_POS);
	}

	//!< 絶対ガードで防いだ.
	public void PlayGuardEffect()
	{
		PlayCardEffect("GuardEffect", CardBody, EFFECT_ROOT_POS);
	}

	//!< ガッツで耐えた.
	public void GutsEffect()
	{
		PlayCardEffect("GutsEffect", CardBody, EFFECT_ROOT_POS);
	}

	//!< リレイズが発動した.
	public void ReraiseInvokeEffect()
	{
		PlayCardEffect("ReraiseInvoke", CardBody, EFFECT_ROOT_POS);
	}

	//!< リレイズが掛かった.
	public void ReraiseEffectOnCardChara()
	{
		PlayCardEffect("Reraise", CardCharaBigTex != null ? CardCharaBigTex : CardBody, 0f);
	}

	//!< リジェネレーションが掛かった.
	public void RegenerationEffectOnCardChara()
	{
		PlayCardEffect("Regeneration", CardCharaBigTex != null ? CardCharaBigTex : CardBody, 0f);
	}

	//!< 跳ね返しを受け付けた.
	private void InvokeReflectionReceiveEffect()
	{
		m_reflectionReceivingEffect = PlayCardEffect("ReflectionReceive", CardBody, EFFECT_ROOT_POS);
	}

	//!< 絶対ガードの終了演出が終わったら消す.
	private IEnumerator WaitAbsoluteGuardEndEffect()
	{
		yield return new WaitForSeconds(1.0f);
		ClearAbsoluteGuardBuffEffect();
	}

	//!< スキルブーストのパネルでゲージが溜まった.
	public void PlaySSHaste()
	{
		AddSSTurn(GetNeedTurnForMaxSSTurn());
		SetSpecialSkillEffect();
		PlayCardEffect("eff_dmg_haste", CardBody, EFFECT_ROOT_POS);
	}

	//!< 連鎖を使ったスキルのアイコン演出.
	public GameObject InvokeUseChainIconEffect()
	{
		return PlayCardEffect("UseChainIcon", CardBody, EFFECT_ROOT_POS);
	}

	//!< 連鎖を増やしたスキルのアイコン演出.
	public void InvokeAddChainIconEffect()
	{
		PlayCardEffect("AddChainIcon", CardBody, EFFECT_ROOT_POS);
	}

	//!< カードの縁の色を変える.
	public void ChangeThumbnailColor(Color fromColor, Color toColor, float time)
	{
		if (m_CharaIcon == null)
		{
			return;
		}
		m_CharaIcon.SetCharaColor(fromColor);
		iTween.ValueTo(gameObject, iTween.Hash("from", fromColor, "to", toColor, "time", time, "onupdate", "SetCharaColor", "absoluteapply", true));
	}

	//!< 属性反転の解除演出を行う印.
	public void SetInvokeFlag_ResetInverseAttrEffect()
	{
		m_isInvokeResetInverseAttrEffect = true;
	}

	public void ResetInvokeFlag_ResetInverseAttrEffect()
	{
		m_isInvokeResetInverseAttrEffect = false;
	}
	#endregion

	#region キャラ画像の差し替え
	//!< カード・キャラの画像を差し替える(カットイン・ぬいぐるみ).
	public void SetChangeCardImg(Texture2D cardTexture, Texture2D charaTexture)
	{
		if (charaTexture == null)
		{
			return;
		}
		isChangeCardTexture = true;
		if (param != null)
		{
			param.bigTexture = charaTexture;
		}
		if (CardCharaBigTex != null && CardCharaBigTex.renderer != null)
		{
			CardCharaBigTex.renderer.material.mainTexture = charaTexture;
		}
		if (cardTexture != null && CardBody != null && CardBody.renderer != null)
		{
			CardBody.renderer.material.mainTexture = cardTexture;
		}
	}
	#endregion

	#region 混乱で味方を攻撃
	private void SetupAttackToCardEffect(Vector3 targetPos, float time, int damage, int attr)
	{
		Card targetCard = TargetCardByConfuse;
		Ball attackBall = CreateAttackBall(targetPos, time, damage, attr);
		if (attackBall == null || targetCard == null)
		{
			return;
		}
		// 届いたら味方へダメージ
		StartCoroutine(Utils.DelayMethod(time, () =>
		{
			m_attackBallTargets.Remove(attackBall);
			m_attackBallList.Remove(attackBall);
			if (attackBall != null)
			{
				Destroy(attackBall.gameObject);
			}
			if (!targetCard.IsDead())
			{
				targetCard.AddDamage(attr, damage, true, true, null, false, true, true, false, true, false);
			}
		}));
	}
	#endregion

	#region 挑発
	public void SetProvocationTargetLine(Enemy enemy)
	{
		m_provocationTarget = enemy;
	}

	public Enemy GetProvocationTargetLine()
	{
		return m_provocationTarget;
	}
	#endregion

	#region レイド・協力
	//!< 攻撃のダメージを外へ渡す(レイドの記録用).
	public void SetDamageAction(Action<RaidDamageInfo> action)
	{
		m_damageAction = action;
	}
	#endregion

	#region クイズ系スキル
	//!< 残り時間からクイズスキルの評価(0〜評価数+1)を決める.
	public int GetSSQuizAnswerTimeEvaluateNum(float remainTime, SkillData quizSkillData)
	{
		int evaluateNum = quizSkillData.param7;
		float quizTime = Mathf.Max(quizSkillData.param3, 1);
		float ratio = Mathf.Clamp01(remainTime / quizTime);
		return Mathf.Clamp(Mathf.CeilToInt(ratio * (evaluateNum + 1)), 0, evaluateNum + 1);
	}

	//!< 自分の属性でパネルを変える(通信しない).
	public void LocalRequestPanelChange()
	{
		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
		if (quizManager != null)
		{
			quizManager.RequestInvokeCharSpecialPanel();
		}
	}
	#endregion

	#region スペシャルスキルを使えるか
	//!< 復活させられるカードがいるか.
	public bool IsValidReraise()
	{
		return IsValidSkillToDeck();
	}

	//!< 復活させられるカードを持つ他のメンバーがいるか(レイド/協力).
	public bool IsValidReraiseRaidMember()
	{
		return IsValidSkillToRaidMember();
	}

	public bool IsValidReraiseCoop2PMember()
	{
		return IsValidSkillToCoop2PMember();
	}

	//!< 蘇生できるカード(死んだカード)がいるか.
	public bool IsValidResurrection()
	{
		int attrBit = GetSpSkillAttrBit();
		foreach (Card card in EL_Singleton<DeckManager>.GetInstance().GetCardList())
		{
			if (card.IsDead() && (attrBit & (1 << card.GetAttr())) != 0)
			{
				return true;
			}
		}
		return false;
	}

	//!< 蘇生できるカード(死んだカード)を持つ他のメンバーがいるか(レイド).
	public bool IsValidResurrectionRaidMember()
	{
		int attrBit = GetSpSkillAttrBit();
		foreach (RaidManager.RaidMemberCtrlData member in EL_Singleton<RaidManager>.GetInstance().MemberDataList)
		{
			if (!member.isMe && !member.isLogout && (member.isDeadAttr & attrBit) != 0)
			{
				return true;
			}
		}
		return false;
	}

	//!< 協力の相手に蘇生できるカード(死んだカード)があるか.
	public bool IsValidResurrectionCoop2PMember()
	{
		Coop2PMemberData friend = EL_Singleton<Coop2PManager>.GetInstance().GetFriendMemberData();
		return friend != null && (friend.isDeadAttr & GetSpSkillAttrBit()) != 0;
	}

	//!< スキルを受けられる(生きている)カードがいるか.
	public bool IsValidSkillToDeck()
	{
		int attrBit = GetSpSkillAttrBit();
		foreach (Card card in EL_Singleton<DeckManager>.GetInstance().GetCardList())
		{
			if (!card.IsDead() && (attrBit & (1 << card.GetAttr())) != 0)
			{
				return true;
			}
		}
		return false;
	}

	//!< スキルを受けられる(生きている)他のメンバーのデッキに対象属性のカードがあるか(レイド).
	public bool IsValidSkillToRaidMember()
	{
		int attrBit = GetSpSkillAttrBit();
		foreach (RaidManager.RaidMemberCtrlData member in EL_Singleton<RaidManager>.GetInstance().MemberDataList)
		{
			if (!member.isMe && member.possibleAnswer && member.ContainsDeckAttr(attrBit))
			{
				return true;
			}
		}
		return false;
	}

	//!< 協力の相手が生きていて、デッキに対象属性のカードがあるか.
	public bool IsValidSkillToCoop2PMember()
	{
		Coop2PMemberData friend = EL_Singleton<Coop2PManager>.GetInstance().GetFriendMemberData();
		return friend != null && !friend.syncData.isDied && friend.ContainsDeckAttr(GetSpSkillAttrBit());
	}

	//!< 自分と左右のカードにスキルを受けられるカードがいるか.
	public bool IsValidSkillToLeftRight(Card card, bool isResurrection)
	{
		List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardListLeftRight(card);
		if (cardList == null)
		{
			return false;
		}
		int attrBit = GetSpSkillAttrBit();
		foreach (Card target in cardList)
		{
			if ((attrBit & (1 << target.GetAttr())) == 0)
			{
				continue;
			}
			if (isResurrection ? target.IsDead() : !target.IsDead())
			{
				return true;
			}
		}
		return false;
	}

	//!< 手動で選んだ敵を足止めできるか.
	public bool IsValidSlowlyTargetingEnemy()
	{
		Enemy enemy = manualTarget;
		return enemy != null && !enemy.IsDead() && enemy.IsValidDamage();
	}

	//!< スペシャルスキルの対象属性(ビット). 指定がなければ全属性.
	private int GetSpSkillAttrBit()
	{
		SkillData spSkillData = GetSpSkillData();
		if (spSkillData == null || spSkillData.MakeAttributeBit() == 0)
		{
			return Consts.CARD_ATTR_BIT_FWTDL;
		}
		return spSkillData.MakeAttributeBit();
	}
	#endregion

	//-------------------------------------------------------------------
	// 絶対ガード: 効果を受けるカードを集め、発動演出と一緒に付ける
	//-------------------------------------------------------------------
	private partial class SpeciaSkill_AbsoluteGuard : SpecialSkill_Recover
	{
		private void GetAvailabilityCards()
		{
			m_availabilityCardsList.Clear();
			if (m_skillData.target == (int)SkillData.Target.Own)
			{
				m_availabilityCardsList.Add(_card);
				return;
			}
			int attribute = MakeAttributeBit();
			foreach (Card card in EL_Singleton<DeckManager>.GetInstance().GetCardList())
			{
				if (card != null && !card.IsDead() && (attribute == 0 || (attribute & (1 << card.GetAttr())) != 0))
				{
					m_availabilityCardsList.Add(card);
				}
			}
		}

		private void PlayInvokeEffect()
		{
			foreach (Card card in m_availabilityCardsList)
			{
				if (card == null || card.IsDead())
				{
					continue;
				}
				card.SetupBuff(Card.BuffType.AbsoluteGuard, 0, m_skillData.paramType, SSParam2, SSParam);
			}
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Composition);
		}
	}
}
