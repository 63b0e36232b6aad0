/*
 * Sets up and presents enemy skills in battle and answers the HP and state queries that drive
 * them. A caller first asks HasSkillValidTarget whether a skill has anything to act on, then calls
 * SetupSkill. SetupSkill builds the same target pool, plays the skill voice, tells the NPC manager
 * and starts the matching EnemySkill_* object's Run as a coroutine on this enemy. A second group
 * clamps incoming damage so HP stops at a locked value and reports when HP rests there. Other
 * members snapshot this enemy's state for two-player reconnect sync, and the SkillInvokeEffect
 * coroutines show the skill flash and name banner.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class Enemy : Character{
	//
	// HP減らし確定の時になる、コインUIの作成
	//
	public void CreateGoldCoinsActEffect(CollectCoinsScoreController.AcquirePointType effectType) {
		// With no skill manager instance the whole effect is skipped.
		BattleSkillManager battleSkillMng = EL_Singleton<BattleSkillManager>.GetInstance();
		if (battleSkillMng == null) {
			return;
		}

		string bundleName = string.Empty;
		// Values outside SMALL, MIDDLE, LARGE and BONUS fall back to "Damage_L", the same effect
		// as LARGE.
		switch (effectType) {
		case CollectCoinsScoreController.AcquirePointType.SMALL:
			bundleName = "Damage_S";
			break;
		case CollectCoinsScoreController.AcquirePointType.MIDDLE:
			bundleName = "Damage_M";
			break;
		case CollectCoinsScoreController.AcquirePointType.LARGE:
			bundleName = "Damage_L";
			break;
		case CollectCoinsScoreController.AcquirePointType.BONUS:
			bundleName = "Bonus";
			break;
		default:
			bundleName = "Damage_L";
			break;
		}

		// The named skill bundle is released and its resource list rebuilt before
		// SearchAndInstantiate runs, so the lookup by bundleName happens after that list is
		// rebuilt.
		battleSkillMng.ReleaseEnemySkillBundleObject("EF_AbsoluteGoldDefense_5zmgfpey");
		battleSkillMng.MakeESBundleResourceList("EF_AbsoluteGoldDefense_5zmgfpey");

		GameObject goldcoinEffObj = battleSkillMng.SearchAndInstantiate(bundleName);

		if (goldcoinEffObj != null) {
			// The effect is parented to this enemy so it follows it, then reset to the local
			// origin with a -0.1 local z offset and no rotation.
			goldcoinEffObj.transform.parent = transform;
			goldcoinEffObj.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			goldcoinEffObj.transform.localRotation = Quaternion.Euler(0, 0, 0);

			Utils.AttachNotifyObject(goldcoinEffObj, battleSkillMng.gameObject, false);
		}
	}

	// AIで死ぬ行動（自殺）があるかをチェック
	private bool IsExistDeathAfterAI() {
		// Without an AI there is no scripted self-destruct, so false.
		if (ai == null) {
			return false;
		}

		// 行動の結果が自殺モード
		if (ai.IsDeathAfterActionMode) {
			return true;
		}

		// 自殺モードに突入する条件が合致しているか
		if (ai.IsEnableInvokeDeathAfterAI(true)) {
			return true;
		}

		return false;
	}

	// 攻撃で敵が倒されたかをチェック
	public bool IsDeathAfterAttacking() {
		// Delegates to the AI; an enemy without AI never reports death from attacking, which also
		// means Escape's early exit in HasSkillValidTarget is never taken for it.
		if (ai == null) {
			return false;
		}
		return ai.IsDeathAfterAttacking();
	}

	public void SetOrbPosition(int idx) {
		if (m_OrbUI == null) {
			return;
		}

		// Valid slots are 0 to 4. An index outside that range, or a battle that needs no orb UI,
		// destroys the orb UI and clears endlessBattleOrb. Unity's overloaded equality then makes
		// m_OrbUI compare equal to null once the destroy has taken effect, so later calls return
		// at the first check.
		if (idx < 0 || idx > 4 || !NeedCreateOrbUI()) {
			param.endlessBattleOrb = 0;
			UnityEngine.Object.Destroy(m_OrbUI.gameObject);
			return;
		}

		// 拡張バトル時、idxが3以上なら特殊な位置にする
		bool isFlag = false;
		bool isSpecial = EL_Singleton<EnemyManager>.I.IsExtensionEnemy();
		// In an extension battle, slots 3 and 4 get the second layout flag; slots 0 to 2 only get
		// the extension flag.
		if (isSpecial && idx >= 3) {
			isFlag = true;
		}
		m_OrbUI.SetPosition(isSpecial, isFlag);
	}

	public void ResetStrongLabelFlag() {
		m_isAlreadyShowStrongLabel = false;
	}

	/// <summary>
	/// Builds a snapshot of this enemy for two-player reconnect sync: HP, turn, stun, attribute, AI
	/// data, state and buffs.
	/// </summary>
	public Coop2PReconnectSyncData.Coop2PSyncEnemyData MakeCoop2PSyncEnemyData() {
		Coop2PReconnectSyncData.Coop2PSyncEnemyData ret = new Coop2PReconnectSyncData.Coop2PSyncEnemyData();
		ret.hp = param.currentHp;
		ret.curTurn = param.currentTurn;
		ret.stun = GetStun();
		// StunTurn is cast to int for the sync payload.
		ret.restStun = (int)StunTurn;
		ret.attr = GetAttr();

		// With no AI the ai field is left at its default and isAngry is sent as false.
		if (ai != null) {
			ret.ai = ai.data.ToJsonCompKey();
			ret.isAngry = ai.isAngryMode;
		} else {
			ret.isAngry = false;
		}

		ret.stateID = GetCurStateID();
		ret.stateTurn = GetCurStateRestTurn(false);
		// stateCount is cleared before filling, so only ids from the current state list are sent.
		ret.stateCount.Clear();
		EnemyStateData stateData = GetEnemyStateData();
		if (stateData != null) {
			foreach(EnemyStateData.StateData state in stateData.m_stateList) {
				ret.stateCount.Add(state.id, state.count);
			}
		}

		// buffList is only assigned when at least one buff exists, so with no buffs it keeps
		// whatever default the sync data has.
		if (buffs.Count > 0) {
			JSONObject buffList = new JSONObject(JSONObject.Type.ARRAY);
			foreach (Buff buff in buffs) {
				buffList.Add(buff.Serialize());
			}
			ret.buffList = buffList;
		}

		return ret;
	}

	//--------------------
	// メソッド
	//--------------------
	public bool IsStopHpForLockingHp() {
		// Reports whether HP sits exactly on the locked value. With no param or a zero lock
		// percent nothing is locked.
		if (null == param) {
			return false;
		}

		if (LockHpPersent == 0) {
			return false;
		}

		// Integer division runs before the multiply. With initMaxHp 10050, a divisor of 100 and
		// LockHpPersent 30, the lock value is (10050 / 100) * 30 = 100 * 30 = 3000, and the
		// remainder 50 is dropped.
		int lockHpVal = (this.param.initMaxHp / kSpecialSkillEffect_M_to_L_BorderValue) * LockHpPersent;
		// Only an exact match counts. CheckAndResetDamageVal produces that match when it clamps
		// damage, so a clamped hit leaves this true.
		if (param.currentHp == lockHpVal) {
			return true;
		}
		return false;
	}

	public int GetEnemyID() {
		// Returns 0 when no param is set, so callers cannot tell that case from an enemy whose id
		// is 0.
		if (null == param) {
			return 0;
		}
		return param.id;
	}

	/// <summary>
	/// Shrinks a pending hit in place so HP stops at the locked value instead of going below it.
	/// The Damage object is changed, not copied.
	/// </summary>
	public void CheckAndResetDamageVal(Damage targetDamage) {
		if (null == param) {
			return;
		}

		if (LockHpPersent == 0) {
			return;
		}

		int val = targetDamage.val;
		// Uses the same formula as IsStopHpForLockingHp, so the two agree on the lock value.
		int lockHpVal = (this.param.initMaxHp / kSpecialSkillEffect_M_to_L_BorderValue) * LockHpPersent;

		// Damage that leaves HP at or above the lock passes unchanged. With currentHp 5000 and a
		// lock of 3000, a hit of 2000 gives 3000 and is kept as is.
		if (param.currentHp - val >= lockHpVal) {
			return;
		}

		// 保護値以下まで落ちる場合はダメージを補正する
		int resetVal = param.currentHp - lockHpVal;
		targetDamage.val = resetVal;
	}

	public void ForceChangeActionToAttack() {
		// Drops every queued action and leaves a single plain attack, whatever the AI had planned.
		_actionList.Clear();

		EnemyAction_Attack attackAction = new EnemyAction_Attack(this);
		_actionList.Add(attackAction);
	}

	public bool IsAlive(int damageVal) {
		if (null == param) {
			return false;
		}
		// Any nonzero param.lockHpPersent counts as alive whatever the damage, because the lock
		// keeps HP from reaching zero.
		if (param.lockHpPersent != 0) {
			return true;
		}
		// Strictly greater, so damage equal to current HP counts as lethal: currentHp 100 with
		// damageVal 100 gives false.
		return param.currentHp > damageVal;
	}

	public virtual Texture2D GetMainTexture() {
		// Both card objects must exist even though only one is read; if either is missing the
		// result is null.
		if (null == EnemyCard || null == LegendEnemyCard || null == param) {
			return null;
		}

		// A rarity of 11 or above reads the legend card's material; anything lower reads the
		// normal card's.
		bool isLegendCard = param.rarity >= 11;
		if (isLegendCard) {
			if (null == LegendEnemyCard.renderer || null == LegendEnemyCard.renderer.material) {
				return null;
			}
			// The as-cast returns null when the main texture is not a Texture2D.
			return LegendEnemyCard.renderer.material.mainTexture as Texture2D;
		}
		else {
			if (null == EnemyCard.renderer || null == EnemyCard.renderer.material) {
				return null;
			}
			return EnemyCard.renderer.material.mainTexture as Texture2D;
		}
	}

	public bool HasSkillValidTarget(Character[] characters, SkillTargetOption option, int skillNo, bool isPlayerAliveOnly) {
		if (null == param.skill) {
			return false;
		}

		// A negative index or one past the end of the skill list means there is no skill to use,
		// so false.
		if (skillNo >= param.skill.Count || skillNo < 0) {
			return false;
		}

		return HasSkillValidTarget(characters, option, param.skill[skillNo], isPlayerAliveOnly);
	}

	public bool HasSkillValidTarget(Character[] characters, SkillTargetOption option, EnemySkillData targetSkill, bool isPlayerAliveOnly) {
		// The pool here must match the one SetupSkill builds for the same option, so the check and
		// the execution see the same candidates.
		Character[] searchTarget = null;
		switch (option) {
		case SkillTargetOption.SkillAndAI:
		case SkillTargetOption.AIOnly:
			searchTarget = characters;
			break;
		// SkillOnly ignores the characters passed in and searches every deck card and every enemy
		// from the managers.
		case SkillTargetOption.SkillOnly:
			List<Character> tmpList = new List<Character>();
			tmpList.AddRange(EL_Singleton<DeckManager>.GetInstance().GetCardList().ToArray());
			tmpList.AddRange(EL_Singleton<EnemyManager>.GetInstance().enemys);
			searchTarget = tmpList.ToArray();
			break;
		}
		EnemySkillData.Type skillType = (EnemySkillData.Type)targetSkill.type;
		// Enemies are filtered with true, while cards use isPlayerAliveOnly, so whether dead cards
		// count is up to the caller.
		Enemy[] enemyList = CharactersToEnemys(searchTarget, true);
		Card[] cardList = CharactersToCards(searchTarget, isPlayerAliveOnly);

		// 条件なしで発動可能なスキル
		if (EnemySkillData.IsNeedlessCheckTarget(skillType) == true) {
			return true;
		}

		switch (skillType) {
			//--------------------
			// 敵単体に影響する系統
			//--------------------
		case EnemySkillData.Type.Recover:
		case EnemySkillData.Type.Guard:
		case EnemySkillData.Type.DamageBlock:
		case EnemySkillData.Type.StandGuard:
		case EnemySkillData.Type.Resurrection:
		case EnemySkillData.Type.AbsoluteDefense:
		case EnemySkillData.Type.AbsoluteGoldDefense:
			// Enemy-side support skills need at least one enemy in the pool.
			if (enemyList.Length <= 0) {
				return false;
			}

			// Aiのみが対象だったら誰かしらいるし判定不要
			if (option == SkillTargetOption.AIOnly) {
				return true;
			}

			foreach (Enemy enemy in enemyList) {
				if (targetSkill.CheckContainAttrByIndex(enemy.GetAttr())) {
					return true;
				}
			}
			break;
		//--------------------
		// プレイヤー単体に影響する系統（タイプ別はいらないのでここでまとめる）
		//--------------------
		case EnemySkillData.Type.MultipleAttack:
		case EnemySkillData.Type.HPRatioAttack:
		case EnemySkillData.Type.Poison:
		case EnemySkillData.Type.AttributeCritical:
		case EnemySkillData.Type.DispelPlayer:
		case EnemySkillData.Type.DeathSend:
		case EnemySkillData.Type.Zombi:
		case EnemySkillData.Type.HPRatioAbsorbAttack:
		case EnemySkillData.Type.NormalAttack:
		case EnemySkillData.Type.GuardIgnoreAttack:
		case EnemySkillData.Type.InverseAttr:
		case EnemySkillData.Type.Fear:
		case EnemySkillData.Type.Overheat:
		case EnemySkillData.Type.BuffSkip:
			// Every skill in this group hits a card without any attribute filter, so any card in
			// the pool is enough.
			if (cardList.Length <= 0) {
				return false;
			}
			return true;	// カード単体を選択する条件はないので、いればOK
		//--------------------
		// プレイヤー単体に影響する系統
		//--------------------
		case EnemySkillData.Type.WeakenAttribute:
		case EnemySkillData.Type.StunPlayer:
		case EnemySkillData.Type.SkillStunPlayer:
		case EnemySkillData.Type.LoseAttack:
		case EnemySkillData.Type.AnswerSkillStun:
		case EnemySkillData.Type.Discharge:
		case EnemySkillData.Type.Curse:
		case EnemySkillData.Type.Confuse:
		case EnemySkillData.Type.Hatred:
		case EnemySkillData.Type.SkillChargeToDeckCard:
		case EnemySkillData.Type.SSSteal:
			if (cardList.Length <= 0) {
				return false;
			}

			// This group matches the enemy group above but filters on card attributes; for AIOnly,
			// any card is enough.
			if (option == SkillTargetOption.AIOnly) {
				return true;
			}

			foreach (Card card in cardList) {
				if (targetSkill.CheckContainAttrByIndex(card.GetAttr())) {
					return true;
				}
			}
			break;
		//--------------------
		// 自分が対象となる系統
		//--------------------
		case EnemySkillData.Type.AttrAbsorption:
		case EnemySkillData.Type.AbsoluteLayerBlock:
		case EnemySkillData.Type.AttrIncreaseGuard:
			// A single-target self skill needs this enemy itself in the pool; a multi-target one
			// needs only some enemy.
			if (targetSkill.targetNum == 1) {
				for (int i = 0; i < enemyList.Length; i++) {
					if (enemyList[i] == this) {
						return true;
					}
				}
			}
			else {
				if (enemyList.Length > 0) {
					return true;
				}
			}
			break;
		//--------------------
		// 自分が対象、で直ターゲットチェックの系統
		//--------------------
		case EnemySkillData.Type.AttackCounter:
		case EnemySkillData.Type.SkillCounter:
		case EnemySkillData.Type.ChargeUp:
		case EnemySkillData.Type.AttackCounterToAi:
		case EnemySkillData.Type.SkillCounterToAi:
		case EnemySkillData.Type.AttackCounterMulti:
		case EnemySkillData.Type.Provocation:
			// Counter and charge skills act on this enemy, so it must be in the filtered pool;
			// other enemies do not count.
			if (enemyList.Length <= 0) {
				return false;
			}

			foreach (Enemy enemy in enemyList) {
				if (enemy == this) {
					return true;
				}
			}
			return false;
		//--------------------
		// 対象の対象が異なる系統
		//--------------------
		case EnemySkillData.Type.AccumulateDamageBlock:
			if (enemyList.Length <= 0) {
				return false;
			}

			// This check changes state. A multi-target use sets IsPreAllBarrier on every enemy in
			// the pool, and a later single-target check then sees that flag and returns false.
			bool isTargetOne = (targetSkill.targetNum == 1) ? true : false;

			foreach (Enemy enemy in enemyList) {
				Buff buff = enemy.GetBuff(BuffType.AccumulateDamageBlock);
				// 単体対象の場合、すでにオールバリアが張られていれば重複スキルとなり利用できない
				if (isTargetOne) {
					// Example: enemies A and B. A multi-target check marks both. A single-target
					// check afterwards returns false at the first enemy, even before either has
					// the actual buff.
					if ((buff != null && buff.isAllBarrier) || enemy.IsPreAllBarrier) {
						return false;
					}
				}

				// スキル使用時の判定にこちらのフラグを使用
				if (!isTargetOne) {
					enemy.IsPreAllBarrier = true;
				}
			}

			return true;
		//--------------------
		// そのほかの系統
		//--------------------
		case EnemySkillData.Type.PredationFullBurst: {
			// Full burst needs the Predation buff and a stored action list. It is usable if any
			// stored action is an attack, or a skill that passes this same check against its own
			// stored targets, option and skill data.
			Buff buff = GetBuff(BuffType.Predation);
			if (buff != null && m_predationActionList != null) {
				for (int i = 0; i < m_predationActionList.Count; i++) {
					EnemyAction action = m_predationActionList[i];
					if (action is EnemyAction_Attack) {
						return true;
					}
					if (action is EnemyAction_Skill) {
						EnemyAction_Skill actionSkill = (EnemyAction_Skill)action;
						if (HasSkillValidTarget(actionSkill.targets, actionSkill.option, actionSkill.skillData, isPlayerAliveOnly)) {
							return true;
						}
					}
				}
			}
		}
			// No usable stored action, a missing buff or a missing list leads to the final false.
			break;
		case EnemySkillData.Type.Escape: {
			// 攻撃で倒される場合
			if (IsDeathAfterAttacking()) {
				if (targetSkill.param1 == 0) {
					return true;
				}
			}

			// 通常時、生存チェックのみ
			if (enemyList.Length <= 0) {
				return false;
			}

			foreach (Enemy enemy in enemyList) {
				if (enemy == this) {
					return true;
				}
			}

			return false;
		}

		// These types are never usable here; they go straight to the final false.
		case EnemySkillData.Type.PredationRePop:
		case EnemySkillData.Type.Division:
		case EnemySkillData.Type.Predation:
			break;
		}

		// Any type without a case that IsNeedlessCheckTarget did not pass also ends here with
		// false.
		return false;
	}

	public void SetupSkill(Character[] characters, SkillTargetOption option, int skillNo) {
		// Uses the same bounds rule as the index overload of HasSkillValidTarget; an index out of
		// range does nothing at all.
		if (null == param.skill) {
			return;
		}

		if (skillNo >= param.skill.Count || skillNo < 0) {
			return;
		}

		SetupSkill(characters, option, param.skill[skillNo]);
	}

	public void SetupSkill(Character[] characters, SkillTargetOption option, EnemySkillData skillData) {
        // In defender or single 3D battles, type 18 with the resurrection count disabled calls
        // ExitSKill and returns, so no voice, NPC notice or skill object follows. Other skills
        // first go through the deck's action-reflection check.
        if (EL_Singleton<GameManager>.I.IsDefender() || EL_Singleton<GameManager>.I.IsSingle3dBattle()){
            if(!EL_Singleton<EnemyManager>.I.IsEnabledResurrectionCount &&  skillData.type == 18) {
                ExitSKill();
                return;
            }
            EL_Singleton<DeckManager>.I.CheckActionReflection(this);
        }

		SkillArgs skillArgs = new SkillArgs();
		skillArgs.option = option;
		skillArgs.skillData = skillData;

		// Same pool rule as HasSkillValidTarget; SkillOnly replaces the characters argument with
		// all deck cards and enemies.
		switch (option) {
		case SkillTargetOption.SkillAndAI:
		case SkillTargetOption.AIOnly:
			skillArgs.characters = characters;
			break;
		case SkillTargetOption.SkillOnly:
			List<Character> tmpList = new List<Character>();
			tmpList.AddRange(EL_Singleton<DeckManager>.GetInstance().GetCardList().ToArray());
			tmpList.AddRange(EL_Singleton<EnemyManager>.GetInstance().enemys);
			skillArgs.characters = tmpList.ToArray();
			break;
		}

		// 敵スキルボイスの再生
		EnemySkillData.VoiceType voiceType = (EnemySkillData.VoiceType)skillData.voiceType;
		// Only the attack and support voice types speak; any other value plays no voice.
		switch (voiceType) {
		case EnemySkillData.VoiceType.AttackSkill:
			SpeakSkillVoice(CardVoiceConsts.Kind.E_ATTACK_SKILL);
			break;
		case EnemySkillData.VoiceType.SupportSkill:
			SpeakSkillVoice(CardVoiceConsts.Kind.E_SUPPORT_SKILL);
			break;
		default:
			break;
		}

		NpcManager npcManager = EL_Singleton<NpcManager>.GetInstance();
		if (npcManager != null) {
			// The NPC manager is told the enemy id and skill id before the skill object is built.
			npcManager.CheckAndStartCurrentAction(GetEnemyID(), skillData.id);
		}

		EnemySKillBase enemySkill = null;

		switch ((EnemySkillData.Type)skillData.type) {
		case EnemySkillData.Type.Recover:
			enemySkill = new EnemySkill_Recover(this, skillArgs);
			break;
		case EnemySkillData.Type.MultipleAttack:
			enemySkill = new EnemySkill_MultipleAttack(this, skillArgs);
			break;
		case EnemySkillData.Type.HPRatioAttack:
			enemySkill = new EnemySkill_HPRatioAttack(this, skillArgs);
			break;
		case EnemySkillData.Type.WeakenAttribute:
			enemySkill = new EnemySkill_WeakenAttribute(this, skillArgs);
			break;
		case EnemySkillData.Type.StunPlayer:
			enemySkill = new EnemySkill_StunPlayer(this, skillArgs);
			break;
		case EnemySkillData.Type.SkillStunPlayer:
			enemySkill = new EnemySkill_SkillStunPlayer(this, skillArgs);
			break;
		case EnemySkillData.Type.Guard:
			enemySkill = new EnemySkill_Guard(this, skillArgs);
			break;
		case EnemySkillData.Type.AttackCounter:
			enemySkill = new EnemySkill_AttackCounter(this, skillArgs);
			break;
		case EnemySkillData.Type.SkillCounter:
			enemySkill = new EnemySkill_SkillCounter(this, skillArgs);
			break;
		case EnemySkillData.Type.ChargeUp:
			enemySkill = new EnemySkill_ChargeUp(this, skillArgs);
			break;
		case EnemySkillData.Type.Poison:
			enemySkill = new EnemySkill_Poison(this, skillArgs);
			break;
		case EnemySkillData.Type.AttributeCritical:
			enemySkill = new EnemySkill_AttributeCritical(this, skillArgs);
			break;
		case EnemySkillData.Type.DamageBlock:
			enemySkill = new EnemySkill_DamageBlock(this, skillArgs);
			break;
		case EnemySkillData.Type.DispelPlayer:
			enemySkill = new EnemySkill_DispelPlayer(this, skillArgs);
			break;
		case EnemySkillData.Type.StandGuard:
			enemySkill = new EnemySkill_StandGuard(this, skillArgs);
			break;
		case EnemySkillData.Type.AttackCounterToAi:
			enemySkill = new EnemySkill_AttackCounterToAi(this, skillArgs);
			break;
		case EnemySkillData.Type.SkillCounterToAi:
			enemySkill = new EnemySkill_SkillCounterToAi(this, skillArgs);
			break;
		case EnemySkillData.Type.LoseAttack:
			enemySkill = new EnemySkill_LoseAttack(this, skillArgs);
			break;
		case EnemySkillData.Type.Resurrection:
			enemySkill = new EnemySkill_Resurrection(this, skillArgs);
			break;
		case EnemySkillData.Type.DeathSend:
			enemySkill = new EnemySkill_DeathSend(this, skillArgs);
			break;
		case EnemySkillData.Type.AbsoluteDefense:
			enemySkill = new EnemySkill_AbsoluteDefense(this, skillArgs);
			break;
		case EnemySkillData.Type.ChainBreak:
			enemySkill = new EnemySkill_ChainBreak(this, skillArgs);
			break;
		case EnemySkillData.Type.AnswerSkillStun:
			enemySkill = new EnemySkill_AnswerSkillStun(this, skillArgs);
			break;
		case EnemySkillData.Type.Discharge:
			enemySkill = new EnemySkill_Discharge(this, skillArgs);
			break;
		case EnemySkillData.Type.PanelChange:
			enemySkill = new EnemySkill_PanelChange(this, skillArgs);
			break;
		case EnemySkillData.Type.AttackCounterMulti:
			enemySkill = new EnemySkill_AttackCounterMulti(this, skillArgs);
			break;
		case EnemySkillData.Type.ChainStun:
			enemySkill = new EnemySkill_ChainStun(this, skillArgs);
			break;
		case EnemySkillData.Type.Curse:
			enemySkill = new EnemySkill_Curse(this, skillArgs);
			break;
		case EnemySkillData.Type.Zombi:
			enemySkill = new EnemySkill_Zombi(this, skillArgs);
			break;
		case EnemySkillData.Type.Confuse:
			enemySkill = new EnemySkill_Confuse(this, skillArgs);
			break;
		case EnemySkillData.Type.PowerUp:
			enemySkill = new EnemySkill_PowerUp(this, skillArgs);
			break;
		case EnemySkillData.Type.FLDAttack:
			enemySkill = new EnemySkill_FLDAttack(this, skillArgs);
			break;
		case EnemySkillData.Type.HPRatioAbsorbAttack:
			enemySkill = new EnemySkill_HPRatioAbsorbAttack(this, skillArgs);
			break;
		case EnemySkillData.Type.AttrAbsorption:
			enemySkill = new EnemySkill_AttrAbsorption(this, skillArgs);
			break;
		case EnemySkillData.Type.TimeAttackSnatchScore:
			enemySkill = new EnemySkill_TimeAttackSnatchScore(this, skillArgs);
			break;
		case EnemySkillData.Type.NormalAttack:
			enemySkill = new EnemySkill_NormalAttack(this, skillArgs);
			break;
		case EnemySkillData.Type.SnatchScore:
			enemySkill = new EnemySkill_SnatchScore(this, skillArgs);
			break;
		case EnemySkillData.Type.AccumulateDamageBlock:
			enemySkill = new EnemySkill_AccumulateDamageBlock(this, skillArgs);
			break;
		case EnemySkillData.Type.ChainReduce:
			enemySkill = new EnemySkill_ChainReduce(this, skillArgs);
			break;
		case EnemySkillData.Type.AbsoluteLayerBlock:
			enemySkill = new EnemySkill_AbsoluteLayerBlock(this, skillArgs);
			break;
		case EnemySkillData.Type.Provocation:
			enemySkill = new EnemySkill_Provocation(this, skillArgs);
			break;
		case EnemySkillData.Type.GuardIgnoreAttack:
			enemySkill = new EnemySkill_GuardIgnoreAttack(this, skillArgs);
			break;
		case EnemySkillData.Type.InverseAttr:
			enemySkill = new EnemySkill_InverseAttr(this, skillArgs);
			break;
		// AbsoluteGoldDefense reuses the AbsoluteDefense skill class; only the type in skillData
		// differs.
		case EnemySkillData.Type.AbsoluteGoldDefense:
			enemySkill = new EnemySkill_AbsoluteDefense(this, skillArgs);
			break;
		case EnemySkillData.Type.Escape:
			enemySkill = new EnemySkill_Escape(this, skillArgs);
			break;
		case EnemySkillData.Type.PredationFullBurst:
			enemySkill = new EnemySkill_PredationFullBurst(this, skillArgs);
			break;
		case EnemySkillData.Type.Hatred:
			enemySkill = new EnemySkill_Hatred(this, skillArgs);
			break;
		case EnemySkillData.Type.AttrIncreaseGuard:
			enemySkill = new EnemySkill_AttrIncreaseGuard(this, skillArgs);
			break;
		case EnemySkillData.Type.RaidPredation:
			enemySkill = new EnemySkill_RaidPredation(this, skillArgs);
			break;
		case EnemySkillData.Type.RaidPredationRePop:
			enemySkill = new EnemySkill_RaidPredationRePop(this, skillArgs);
			break;
		case EnemySkillData.Type.Fear:
			enemySkill = new EnemySkill_Fear(this, skillArgs);
			break;
		case EnemySkillData.Type.Overheat:
			enemySkill = new EnemySkill_Overheat(this, skillArgs);
			break;
		case EnemySkillData.Type.SkillChargeToDeckCard:
			enemySkill = new EnemySkill_SkillChargeToDeckCard(this, skillArgs);
			break;
		case EnemySkillData.Type.SSSteal:
			enemySkill = new EnemySkill_SSSteal(this, skillArgs);
			break;
		case EnemySkillData.Type.GoForward:
			enemySkill = new EnemySkill_GoForward(this, skillArgs);
			break;
		case EnemySkillData.Type.BuffSkip:
			enemySkill = new EnemySkill_BuffSkip(this, skillArgs);
			break;
		// These types, and any type without a case, leave enemySkill null. The voice and NPC
		// notice have already run, but no skill coroutine starts.
		case EnemySkillData.Type.Division:
		case EnemySkillData.Type.Predation:
		case EnemySkillData.Type.PredationRePop:
			break;
		}

		if(enemySkill != null){
		    // Run is started on this enemy's MonoBehaviour, so Unity stops it if this GameObject
		    // is deactivated or destroyed.
		    StartCoroutine(enemySkill.Run());
		}
	}

	private IEnumerator SkillInvokeEffect(SkillArgs args) {
		// Waits for the full inner coroutine, so a caller yielding on this waits the same 0.5
		// seconds.
		yield return StartCoroutine(SkillInvokeEffect(args.skillData));
	}

    private IEnumerator SkillInvokeEffect(EnemySkillData skillData) {
        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_skill"));
        GameManager gameMng = EL_Singleton<GameManager>.GetInstance();
        // Defender and single 3D battles attach the flash to the raid skill transform at scale
        // 0.012; other battles attach it to this enemy at 0.015. The local position is set after
        // parenting.
        if(gameMng.IsDefender() || gameMng.IsSingle3dBattle()){
	        ef.transform.parent = RaidEnemyCtrl.GetRaidSkillTrans();
	        ef.transform.localScale = new Vector3(0.012f, 0.012f, 1f);
        }else{
	        ef.transform.parent = transform;
	        ef.transform.localScale = new Vector3(0.015f, 0.015f, 1f);
        }
        ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        ef.transform.rotation = transform.rotation;
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill);

        var nameObject = Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName")) as GameObject;
        EnemySkillEffect name = nameObject.GetComponent<EnemySkillEffect>();
        if(gameMng.IsDefender() || gameMng.IsSingle3dBattle()){
	        name.SetTarget(RaidEnemyCtrl.GetRaidSkillTrans());
        }else{
	        name.SetTarget(transform);
        }

        // The lookup key is "ENEMY_SKILL_" plus the enum member name, e.g. "ENEMY_SKILL_Recover"
        // for the Recover type.
        string skillNameText = GameString.GetString("ENEMY_SKILL_" + (EnemySkillData.Type)skillData.type);
        EnemySkillData.Type skillType = (EnemySkillData.Type)skillData.type;
		if (skillType == EnemySkillData.Type.DamageBlock) {	// ダメージブロックの場合、効果テキストを2行で出す
			// For skill ids that IsEvaATFieldSkill picks out, the banner shows the skill's own
			// name instead of the shared type text. The second line is param1 with thousands
			// separators.
			if (EnemySkillData.IsEvaATFieldSkill(skillData.id)) {
				skillNameText = skillData.name;
			}
			name.RequestDisplayTextTwice(skillNameText, Utils.ValueAddComma(skillData.param1));
		}
        else if (skillType == EnemySkillData.Type.AccumulateDamageBlock || skillType == EnemySkillData.Type.AbsoluteLayerBlock) {
			// Unlike the final else branch, this branch and the Escape, Discharge and BuffSkip
			// branches schedule no Destroy for the name object here.
			name.RequestDisplayTextTwice(skillNameText, Utils.ValueAddComma(skillData.param1));
        }
        else if (skillType == EnemySkillData.Type.Escape) {
            string mpCountText = string.Format(GameString.GetString("SKILL_DETAIL_ESCAPE"), skillData.param1);
            name.RequestDisplayTextTwice(skillNameText, mpCountText, 0, 11);
        }
		else if (skillType == EnemySkillData.Type.SkillCounter || skillType == EnemySkillData.Type.SkillCounterToAi)
		{	//敵分析ケース

            DeckManager deckMng = EL_Singleton<DeckManager>.GetInstance();
            // The analysis text is shown only when the deck has the Analyze2 awake skill and the
            // battle is neither defender nor single 3D. An empty analysis text falls back to the
            // plain name.
            if (deckMng.DeckHasAwakeSkill(SkillData.AwakeType.Analyze2) && !gameMng.IsDefender() && !gameMng.IsSingle3dBattle()) {
                if(string.IsNullOrEmpty(m_analyzeEnemyCounterText)){
                    name.SetText(skillNameText);
                }else{
                    name.RequestDisplayTextTwiceWithIcon(skillNameText, m_analyzeEnemyCounterText);
                }
            }
			else {
				name.SetText(skillNameText);
			}

			Destroy(name.gameObject, LONG_DIALOG_DESTROY_TIME);	// 通常より長く表示し続ける
		}
        else if (skillType == EnemySkillData.Type.Hatred) {
			string removeBuffText = GameString.GetString("ENEMY_SKILL_HATRED_REMOVE_BUFF");
			string statusDownText = GameString.GetString("ENEMY_SKILL_HATRED_STATUS_DOWN");

            // param1 above 0 selects buff removal text, and param2 or param3 above 0 selects
            // status-down text. With 5, 0, 3 both show on two lines, 5, 0, 0 shows only removal,
            // and all zeros show the status-down text.
            if(skillData.param1 > 0 && (skillData.param2 > 0 || skillData.param3 > 0)) {
                name.RequestDisplayTextTwice(removeBuffText, statusDownText, 11, 11);
            }
            else if (skillData.param1 > 0) { 
				name.SetTextWithFontSize(removeBuffText, 11);
            }
            else {
				name.SetTextWithFontSize(statusDownText, 11);
			}

			Destroy(name.gameObject, LONG_DIALOG_DESTROY_TIME);	// 通常より長く表示し続ける
		}
        else if (skillType == EnemySkillData.Type.Discharge)
        {            
            // The second line formats param1 into the remaining-turn text at font size 11.
            string disChargeTurnText = string.Format(GameString.GetString("ANGRY_REMAIN_TURN"), skillData.param1);
            name.RequestDisplayTextTwice(skillNameText, disChargeTurnText, 11, 0);
        }
        else if (skillType == EnemySkillData.Type.BuffSkip)
        {
            string turnText = string.Format(GameString.GetString("ANGRY_REMAIN_TURN"), skillData.param1);
            name.RequestDisplayTextTwice(skillNameText, turnText);
		}
		else {
			// Other skills show one line, with smaller fonts for two types, and the banner is
			// destroyed after 1 second.
			if(skillType == EnemySkillData.Type.AnswerSkillStun) {
				name.SetTextWithFontSize(skillNameText, 12);
			}
			else if (skillType == EnemySkillData.Type.AttackCounterMulti) {
				name.SetTextWithFontSize(skillNameText, 11);
			}
			else {
				name.SetText(skillNameText);
			}

			Destroy(name.gameObject, 1f);
		}
        // The flash is removed after 0.5 seconds, while the name banner follows its own timer.
        yield return new WaitForSeconds(0.5f);

        Destroy(ef);
    }

    /// <summary>
    /// Shows the same flash and banner for a plain name string and removes the banner after 1
    /// second and the flash after 0.5.
    /// </summary>
    private IEnumerator SkillInvokeEffect_str(string skillname) {
        GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_skill"));
        GameManager gameMan = EL_Singleton<GameManager>.GetInstance();
	        
		    if(gameMan.IsDefender() || gameMan.IsSingle3dBattle()){
		        ef.transform.parent = RaidEnemyCtrl.GetRaidSkillTrans();
		    }else{
		        ef.transform.parent = transform;
		    }
		ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		// Unlike the data-driven version, the scale is 0.015 even when parented to the raid skill
		// transform.
		ef.transform.localScale = new Vector3(0.015f, 0.015f, 1f);
		ef.transform.rotation = transform.rotation;
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill);

		var nameObject = Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemySkillName")) as GameObject;
		EnemySkillEffect name = nameObject.GetComponent<EnemySkillEffect>();
	        if(gameMan.IsDefender() || gameMan.IsSingle3dBattle()){
		        name.SetTarget(RaidEnemyCtrl.GetRaidSkillTrans());
	        }else{
		        name.SetTarget(transform);
	        }
		name.SetText(skillname);

		Destroy(name.gameObject, 1f);
		yield return new WaitForSeconds(0.5f);

		Destroy(ef);
	}
}
