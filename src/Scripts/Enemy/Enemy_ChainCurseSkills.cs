/*
 * Enemy skill coroutines that work on the player's chain counter and cards: breaking, reducing or
 * stunning the chain, confusing and cursing cards, and giving enemies charge-up or damage-block
 * buffs. Each Run sets the enemy to the Skill state, waits on SkillInvokeEffect, applies its buffs
 * and effects with timed waits, then calls SkillFinish, which also ends every early exit. The
 * chain break and chain reduce skills read the ChainProtection and AwakeChainProtection field
 * buffs; either one blocks the chain loss and plays a guard effect, and only the awake kind has
 * its count reduced. The confuse and curse skills filter cards by attribute and trim them to
 * targetNum, except for AIOnly skills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Enemy : Character {
	private partial class EnemySkill_BuffSkip : EnemySKillBase {
		/// <summary>
		/// Spawns the shot effect at the enemy's invoke-effect anchor; a missing manager or failed
		/// instantiate makes it return without doing anything.
		/// </summary>
		private void PlayEnemyEffect() {
			if (m_battleSkillManager == null) {
				return;
			}
			GameObject effectBase = m_battleSkillManager.SearchAndInstantiate("Root_Shot");
			if (effectBase == null) {
				return;
			}
			effectBase.SetActive(true);
			Transform tr2 = effectBase.transform;
			// The parent is set before localPosition, so the zero offset is relative to the anchor
			// and not to world space.
			tr2.SetParent(m_enemy.GetInvokeSkillEffectTransform());
			tr2.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Registers the hit resource's audio once, before the loop. Each target then gets its
		/// reflection parameter set and a hit effect on its card body. An empty list returns before
		/// any lookup.
		/// </summary>
		private void PlayCardEffect(List<Card> targets) {
			int num = targets.Count;
			if (num <= 0) {
				return;
			}
			GameObject resource = m_battleSkillManager.SearchBundleResource("Root_Hit");
			if (resource != null) {
				Utils.RegisterAssetBundleAudio(resource, true);
			}
			for (int j = 0; j < num; j++) {
				// This runs for every target, even when no hit effect can be spawned because the
				// manager is missing.
				targets[j].SetSkillReflectionParamByDebuff(m_enemy);
				if (!(m_battleSkillManager == null)) {
					GameObject effectBase = m_battleSkillManager.SearchAndInstantiate("Root_Hit");
					if (!(effectBase == null)) {
						effectBase.SetActive(true);
						Transform tr2 = effectBase.transform;
						tr2.SetParent(targets[j].CardBody.transform);
						tr2.localPosition = Vector3.zero;
						Utils.AttachNotifyObject(effectBase, m_battleSkillManager.gameObject, false);
					}
				}
			}
		}

		/// <summary>
		/// Applies the skip buff to each target unless a live status guard absorbs it. A null
		/// skillData leaves every card untouched.
		/// </summary>
		private void ApplySkip(List<Card> targetList) {
			EnemySkillData enemySkillData = m_skillArgs.skillData;
			if (enemySkillData == null) {
				return;
			}
			int count = targetList.Count;
			for (int i = 0; i < count; i++) {
				Card.Buff buff = targetList[i].GetBuff(Card.BuffType.StatusGuard);
				// Only a StatusGuard buff with turns left blocks the skip; a guard at 0 turns is
				// ignored and the card is skipped as usual.
				if (buff != null && buff.turn > 0) {
					targetList[i].ActStatusGuard();
					continue;
				}
				// param1 is passed as the SkillSkip turn update; after the update the card checks
				// its inverse-attribute buff.
				targetList[i].UpdateBuffTurn(Card.BuffTurnCount.SkillSkip, enemySkillData.param1);
				targetList[i].CheckAndDestroyInverseAttrBuff();
			}
		}
	}

	private class EnemySkill_ChainBreak : EnemySKillBase {
		public EnemySkill_ChainBreak(Enemy enemy, SkillArgs args)
			: base(enemy, args) {
		}

		public override IEnumerator Run() {
			EnemySkillData skill = m_skillArgs.skillData;
			if (skill == null) {
				m_enemy.SkillFinish();
				yield break;
			}
			m_enemy.SetState(Enemy.State.Skill);
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
			QuizManager quizMan = EL_Singleton<QuizManager>.GetInstance();
			// Combo counter UI updates stay off while the break plays. Both exits below turn them
			// back on before SkillFinish, so a new exit path must do the same.
			quizMan.DisableUpdateComboCounterUI();
			QuestManager questMan = EL_Singleton<QuestManager>.GetInstance();
			FieldBuffManager fieldBuffMan = EL_Singleton<FieldBuffManager>.GetInstance();
			bool hasChainProtection = fieldBuffMan.IsExistsFieldBuff(FieldBuff.BuffType.ChainProtection);
			bool hasAwakeChainProtection = fieldBuffMan.IsExistsFieldBuff(FieldBuff.BuffType.AwakeChainProtection);
			// With no chain to break, the skill ends at once. The combo is reset only when neither
			// protection exists, and no break effects or waits play.
			if (questMan.comboNum < 1) {
				if (!hasChainProtection && !hasAwakeChainProtection) {
					questMan.ResetComboNum(true);
				}
				if (hasAwakeChainProtection && questMan.comboNum > 0) {
					GameObject effBase = fieldBuffMan.PlaySpSkillEffect("EF_ChainProtection_Guard_iwn355sgif");
					if (effBase != null) {
						effBase.transform.position = quizMan.GetChainEffectEmitPosition();
					}
					fieldBuffMan.ReduceAwakeChainProtectionCount(effBase);
				}
				quizMan.EnableUpdateComboCounterUI();
				m_enemy.SkillFinish();
				yield break;
			}
			// Break timing: 0.8s after the break effect, then 0.4s in either branch, then 0.2s
			// after the UI is re-enabled, 1.4s in total after the invoke effect.
			quizMan.RequestEffectChainBreak();
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GachaCircle);
			yield return new WaitForSeconds(0.8f);
			// Without protection, the rest-chain effect plays and the combo is reset. With either
			// protection, the combo is kept and a guard effect appears at the chain emit position.
			if (!hasChainProtection && !hasAwakeChainProtection) {
				quizMan.RequestEffectRestChain();
				yield return new WaitForSeconds(0.4f);
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha, 4);
				questMan.ResetComboNum(true);
			} else {
				yield return new WaitForSeconds(0.4f);
				GameObject effBase = fieldBuffMan.PlaySpSkillEffect("EF_ChainProtection_Guard_iwn355sgif");
				if (effBase != null) {
					effBase.transform.position = quizMan.GetChainEffectEmitPosition();
				}
				// Only awake protection is consumed. The guard effect object, possibly null, is
				// passed with the count reduction.
				if (hasAwakeChainProtection) {
					fieldBuffMan.ReduceAwakeChainProtectionCount(effBase);
				}
			}
			quizMan.EnableUpdateComboCounterUI();
			yield return new WaitForSeconds(0.2f);
			m_enemy.SkillFinish();
		}
	}

	private class EnemySkill_ChainReduce : EnemySKillBase {
		public EnemySkill_ChainReduce(Enemy enemy, SkillArgs args)
			: base(enemy, args) {
		}

		public override IEnumerator Run() {
			EnemySkillData skill = m_skillArgs.skillData;
			if (skill == null) {
				m_enemy.SkillFinish();
				yield break;
			}
			m_enemy.SetState(Enemy.State.Skill);
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
			bool hasChainProtection = false;
			bool hasAwakeChainProtection = false;
			FieldBuffManager fieldBuffMan = EL_Singleton<FieldBuffManager>.GetInstance();
			// When the manager is missing, both flags stay false. The guard branch below runs only
			// when a flag is true, so it only runs with a non-null manager.
			if (fieldBuffMan != null) {
				hasChainProtection = fieldBuffMan.IsExistsFieldBuff(FieldBuff.BuffType.ChainProtection);
				hasAwakeChainProtection = fieldBuffMan.IsExistsFieldBuff(FieldBuff.BuffType.AwakeChainProtection);
			}
			bool hasAnyChainProtection = hasChainProtection || hasAwakeChainProtection;
			// The reduction amount is param1 when unprotected and 0 under any protection. For
			// example, param1 3 gives 3, while protection gives 0 and the reduce effect still
			// plays with 0.
			int numChainReduce = (!hasAnyChainProtection) ? m_skillArgs.skillData.param1 : 0;
			InvokeChainReduceEffect(numChainReduce);
			yield return new WaitForSeconds(0.5f);
			// The guard effect plays only after the 0.5s wait, following the reduce effect. Only
			// awake protection has its count reduced.
			if (hasAnyChainProtection) {
				QuizManager quizMan = EL_Singleton<QuizManager>.GetInstance();
				GameObject effectChainGuard = fieldBuffMan.PlaySpSkillEffect("EF_ChainProtection_Guard_iwn355sgif");
				if (effectChainGuard != null) {
					effectChainGuard.transform.position = quizMan.GetChainEffectEmitPosition();
				}
				if (hasAwakeChainProtection) {
					fieldBuffMan.ReduceAwakeChainProtectionCount(effectChainGuard);
				}
			}
			yield return new WaitForSeconds(1.2f);
			m_enemy.SkillFinish();
		}

		/// <summary>
		/// Plays the enemy-side reduce effect when both managers are available, resetting the
		/// bundle list first. It then asks the battle UI to show a reduction of reduceParam. The UI
		/// request does not depend on the first check.
		/// </summary>
		private void InvokeChainReduceEffect(int reduceParam) {
			EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();
			if (EL_Singleton<BattleSkillManager>.IsValid() && enemyManager != null) {
				enemyManager.ResetESBundleResourceList("EF_EN_ChainReduce_haytzl62hv");
				EL_Singleton<BattleSkillManager>.I.PlayEnemySkillOnEnemyFromBundleList("EF_EN_ChainReduce_Act", m_enemy);
			}
			GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
			if (gameManager != null) {
				BattleUI battleUI = gameManager.battleUI.GetComponent<BattleUI>();
				if (battleUI != null) {
					battleUI.RequestEffectReduceChain(reduceParam, m_enemy);
				}
			}
		}
	}

	private class EnemySkill_ChainStun : EnemySKillBase {
		public EnemySkill_ChainStun(Enemy enemy, SkillArgs args)
			: base(enemy, args) {
		}

		public override IEnumerator Run() {
			EnemySkillData skill = m_skillArgs.skillData;
			if (skill == null) {
				m_enemy.SkillFinish();
				yield break;
			}
			m_enemy.SetState(Enemy.State.Skill);
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
			// Chain protection is not checked here, unlike in the break and reduce skills.
			FieldBuffManager fieldBuffMgr = EL_Singleton<FieldBuffManager>.GetInstance();
			InvokeChainStunEffect();
			yield return new WaitForSeconds(0.53f);
			// The stun field buff is applied 0.53s after the start effect, so it lands after the
			// effect is shown.
			fieldBuffMgr.SetFieldBuffChainStun(skill);
			yield return new WaitForSeconds(0.5f);
			m_enemy.SkillFinish();
		}

		/// <summary>
		/// Places the stun start effect at the chain emit position. It stops quietly when the
		/// battle skill manager, the quiz manager or the instance is missing.
		/// </summary>
		private void InvokeChainStunEffect() {
			if (!EL_Singleton<BattleSkillManager>.IsValid()) {
				return;
			}
			QuizManager quizMan = EL_Singleton<QuizManager>.GetInstance();
			if (quizMan == null) {
				return;
			}
			GameObject gob = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_ChainStun_Start_nzcjp9jjsh");
			if (gob == null) {
				return;
			}
			gob.transform.position = quizMan.GetChainEffectEmitPosition();
		}
	}

	private class EnemySkill_ChargeUp : EnemySKillBase {
		public EnemySkill_ChargeUp(Enemy enemy, SkillArgs args)
			: base(enemy, args) {
		}

		public override IEnumerator Run() {
			EnemySkillData skill = m_skillArgs.skillData;
			// skillData has no null check here, and the charge-up buff is set up before the invoke
			// effect plays.
			m_enemy.SetState(Enemy.State.Skill);
			int chargeUpValue = skill.param1;
			int chargeUpType = skill.paramType;
			// param1 is the value and paramType is the type; the last argument is int.MaxValue.
			m_enemy.SetupBuff(BuffType.ChargeUp, chargeUpValue, chargeUpType, 0, int.MaxValue);
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
			UnityEngine.Object prefabEffect = Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_powerin");
			GameObject gob = (GameObject)Object.Instantiate(prefabEffect);
			Transform tr = gob.transform;
			// Setting parent keeps the world transform, so localPosition is assigned afterwards.
			// The -0.1 z puts the effect in front of the enemy in its local space.
			tr.parent = m_enemy.transform;
			tr.localPosition = new Vector3(0f, 0f, -0.1f);
			GameManager gameMan = EL_Singleton<GameManager>.I;
			// Defender and single 3D battles use twice the scale: 0.06 instead of 0.03.
			if (gameMan.IsDefender() || gameMan.IsSingle3dBattle()) {
				tr.localScale = new Vector3(0.06f, 0.06f, 1f);
			} else {
				tr.localScale = new Vector3(0.03f, 0.03f, 1f);
			}
			tr.rotation = m_enemy.transform.rotation;
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Break);
			yield return new WaitForSeconds(1.6f);
			m_enemy.SkillFinish();
		}
	}

	private class EnemySkill_Confuse : EnemySKillBase {
		/// <summary>
		/// Wait after the confuse effect on the enemy, used only when the battle skill manager
		/// exists.
		/// </summary>
		private readonly float CONFUSE_WAIT_FOR_EFFECT_ON_ENEMY = 0.7f;

		/// <summary>
		/// Wait after the face effects on the cards, followed by a further fixed 0.5s.
		/// </summary>
		private readonly float CONFUSE_WAIT_FOR_EFFECT_ON_CARD = 1f;

		public EnemySkill_Confuse(Enemy enemy, SkillArgs args)
			: base(enemy, args) {
		}

		public override IEnumerator Run() {
			EnemySkillData skill = m_skillArgs.skillData;
			if (skill == null) {
				m_enemy.SkillFinish();
				yield break;
			}
			m_enemy.SetState(Enemy.State.Skill);
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
			// The characters are copied into a new list, so the removals below leave the source
			// untouched.
			List<Card> cardList = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true));
			if (cardList.Count <= 0) {
				m_enemy.SkillFinish();
				yield break;
			}
			// AIOnly skills keep all cards, skipping both the attribute filter and the targetNum
			// trim.
			if (m_skillArgs.option != SkillTargetOption.AIOnly) {
				int i = 0;
				// The index advances only when a card is kept, because Remove shifts later items
				// down. For example, with [A,B,C] and B rejected, i=1 removes B and C is then
				// checked at index 1.
				while (i < cardList.Count) {
					Card target = cardList[i];
					if (!skill.CheckContainAttrByIndex(target.GetAttr())) {
						cardList.Remove(target);
						continue;
					}
					i++;
				}
				// GetTargets is asked to choose targetNum cards only when more than targetNum
				// remain after filtering.
				if (cardList.Count > skill.targetNum) {
					Card[] targetArray = m_enemy.GetTargets(cardList.ToArray(), skill.targetNum);
					cardList.Clear();
					cardList.AddRange(targetArray);
				}
			}
			// param1 is the self-injury value, param2 the random value and param3 the turn count.
			// These are passed to the Confuse buff with paramType and the attribute flag.
			int selfInjuryParam = skill.param1;
			int randomValue = skill.param2;
			int turn = skill.param3;
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			if (battleSkillMgr != null) {
				battleSkillMgr.PlayEnemySkillOnEnemy("EF_Confuse_3D_Enemy_a5exwyoyba", m_enemy);
				yield return new WaitForSeconds(CONFUSE_WAIT_FOR_EFFECT_ON_ENEMY);
			}
			foreach (Card target2 in cardList) {
				battleSkillMgr.PlayEffectOnCard("EF_Confuse_2D_Face_0m40sy9i6i", target2);
				target2.SetSkillReflectionParamByDebuff(m_enemy);
				target2.SetupBuff(Card.BuffType.Confuse, selfInjuryParam, skill.paramType, skill.MakeAttributeFlag(), turn, randomValue);
			}
			yield return new WaitForSeconds(CONFUSE_WAIT_FOR_EFFECT_ON_CARD);
			yield return new WaitForSeconds(0.5f);
			m_enemy.SkillFinish();
		}
	}

	private class EnemySkill_Curse : EnemySKillBase {
		public EnemySkill_Curse(Enemy enemy, SkillArgs args)
			: base(enemy, args) {
		}

		public override IEnumerator Run() {
			EnemySkillData skill = m_skillArgs.skillData;
			if (skill == null) {
				m_enemy.SkillFinish();
				yield break;
			}
			m_enemy.SetState(Enemy.State.Skill);
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
			List<Card> cardList = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true));
			if (cardList.Count <= 0) {
				m_enemy.SkillFinish();
				yield break;
			}
			if (m_skillArgs.option != SkillTargetOption.AIOnly) {
				int i = 0;
				while (i < cardList.Count) {
					Card target = cardList[i];
					if (!skill.CheckContainAttrByIndex(target.GetAttr())) {
						cardList.Remove(target);
						continue;
					}
					i++;
				}
				if (cardList.Count > skill.targetNum) {
					Card[] targetArray = m_enemy.GetTargets(cardList.ToArray(), skill.targetNum);
					cardList.Clear();
					cardList.AddRange(targetArray);
				}
			}
			int curseStatusBitFlag = skill.param2;
			int turn = skill.param3;
			// A zero param2 becomes int.MaxValue, which sets every non-sign bit, so all curse
			// status bits apply.
			if (curseStatusBitFlag == 0) {
				curseStatusBitFlag = int.MaxValue;
			}
			int buffValue = 0;
			int buffValue2 = 0;
			Dictionary<Card, int> buffValueByCard = new Dictionary<Card, int>();
			bool isNeedEffeHp = false;
			bool isNeedEffeAtk = false;
			// These flags decide which follow-up effects play later: the HP-down ones for param1 >
			// 0 and the ATK-down ones for param4 > 0.
			if (skill.param1 > 0) {
				isNeedEffeHp = true;
			}
			if (skill.param4 > 0) {
				isNeedEffeAtk = true;
			}
			foreach (Card target2 in cardList) {
				int value = skill.param1;
				int value2 = skill.param4;
				// The rejection result is stored on the card because every later loop reads it.
				// The final loop clears it only for rejected cards.
				target2.RejectCurseFlag = target2.RejectDebuffByAwake(Card.BuffType.Curse);
				float beforeHpRatio = Utils.CalcHpRatioForSpecialSkillWindow(target2);
				target2.SetSkillReflectionParamByDebuff(m_enemy);
				// Only DoCurseBuff and the later face effects are skipped for a rejected card. The
				// buff setup and HP refresh below still run for it.
				if (!target2.RejectCurseFlag) {
					target2.DoCurseBuff(curseStatusBitFlag);
				}
				// With paramType 1, param1 is a percentage of health with the card's current curse
				// value added back. For example, health 800, curse value -200 and param1 25 give
				// (800+200)*0.25 = 250, stored as -250. The float result is truncated to int.
				if (skill.paramType == 1) {
					int cursedValue = 0;
					Card.Buff curseBuff = target2.GetBuff(Card.BuffType.Curse);
					if (curseBuff != null) {
						cursedValue = curseBuff.value;
						cursedValue = -cursedValue;
					}
					value = (int)((float)((int)target2.param.health + cursedValue) * ((float)value / 100f));
				}
				// Both values are stored as negatives. The dictionary keeps each card's value for
				// the HP effect at the end.
				value = -value;
				buffValue = value;
				buffValueByCard[target2] = value;
				value2 = -value2;
				buffValue2 = value2;
				// The last argument is true only when turn is -1.
				target2.SetupBuff(Card.BuffType.Curse, value, skill.paramType, skill.MakeAttributeFlag(), turn, buffValue2, turn == -1);
				// HP is adjusted and the gauge updated before the after-ratio is read, so
				// observers get the ratio from before and after the curse.
				target2.param.AdjustHp();
				target2.UpdateHpGage();
				float currentHpRatio = Utils.CalcHpRatioForSpecialSkillWindow(target2);
				target2.NotifyObserverHPRatioChanged(beforeHpRatio, currentHpRatio);
			}
			BattleSkillManager btlSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
			if (btlSkillMgr != null) {
				btlSkillMgr.PlayEnemySkillOnEnemy("EF_Curse_3D_Enemy_ab9n1dqntj", m_enemy);
				btlSkillMgr.PlayEffectOnCamera("EF_Curse_3D_Camera_bd6p79nl6j", EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject);
				if (soundMgr != null) {
					if (!soundMgr.IsPlayingSE(SoundManager.SE.SpecialSkill_PercentAttack)) {
						soundMgr.PlaySE(SoundManager.SE.SpecialSkill_PercentAttack);
					}
					if (!soundMgr.IsPlayingSE(SoundManager.SE.Raid_140)) {
						soundMgr.PlaySE(SoundManager.SE.Raid_140);
					}
				}
			}
			// The enemy and camera effects and the sounds play before this wait. Each IsPlayingSE
			// check stops the same sound from stacking.
			yield return new WaitForSeconds(LONG_DIALOG_DESTROY_TIME);
			bool isWaitForSound = false;
			foreach (Card target3 in cardList) {
				if (!target3.RejectCurseFlag) {
					// The break flag is used up here: it is cleared after its effect plays, and it
					// adds the 1.3s wait and Gacha sound below.
					if (target3.IsNeedBuffBreakEffectByCurse) {
						btlSkillMgr.PlayEffectOnCard("EF_Curse_2D_Face_Break_wvomd9d97i", target3);
						target3.IsNeedBuffBreakEffectByCurse = false;
						isWaitForSound = true;
					} else {
						btlSkillMgr.PlayEffectOnCard("EF_Curse_2D_Face_sj1b4mg6zm", target3);
					}
				}
			}
			if (isWaitForSound) {
				yield return new WaitForSeconds(1.3f);
				if (soundMgr != null && !soundMgr.IsPlayingSE(SoundManager.SE.Gacha)) {
					soundMgr.PlaySE(SoundManager.SE.Gacha, 4);
				}
			}
			yield return new WaitForSeconds(LONG_DIALOG_DESTROY_TIME);
			// ATK-down effects come before HP-down effects. Per-card sounds play only if not
			// already playing, so several targets share one sound.
			if (isNeedEffeAtk) {
				foreach (Card target4 in cardList) {
					if (!target4.RejectCurseFlag) {
						btlSkillMgr.PlayEffectOnCard("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4", target4);
						if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.ActionSkill)) {
							EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ActionSkill);
						}
						m_enemy.InvokeAtkDownEffect(target4);
					}
				}
			}
			if (isNeedEffeHp) {
				foreach (Card target5 in cardList) {
					if (!target5.RejectCurseFlag) {
						btlSkillMgr.PlayEffectOnCard("EF_PowerUp_2D_Face_HPDown_9sgychbj9a", target5);
						if (!soundMgr.IsPlayingSE(SoundManager.SE.WeakenAttribute)) {
							soundMgr.PlaySE(SoundManager.SE.WeakenAttribute);
						}
						m_enemy.InvokeHpDownEffect(target5);
					}
				}
			}
			yield return new WaitForSeconds(1f);
			// Each non-rejected card shows its own stored HP change, not the last card's value.
			foreach (Card target6 in cardList) {
				if (!target6.RejectCurseFlag) {
					target6.InvokeSetHpUpDownEffectOnHP(buffValueByCard[target6]);
				} else {
					target6.RejectCurseFlag = false;
				}
			}
			yield return new WaitForSeconds(LONG_DIALOG_DESTROY_TIME);
			m_enemy.SkillFinish();
		}
	}

	private class EnemySkill_DamageBlock : EnemySKillBase {
		public EnemySkill_DamageBlock(Enemy enemy, SkillArgs args)
			: base(enemy, args) {
		}

		public override IEnumerator Run() {
			EnemySkillData skill = m_skillArgs.skillData;
			m_enemy.SetState(Enemy.State.Skill);
			// Defender and single 3D battles use GetAllEnemy instead of the enemys array.
			Enemy[] enemys = EL_Singleton<EnemyManager>.I.enemys;
			GameManager gameMan = EL_Singleton<GameManager>.I;
			if (gameMan.IsDefender() || gameMan.IsSingle3dBattle()) {
				enemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
			}
			int blockValue = skill.param1;
			int blockType = skill.paramType;
			int blockAttr = skill.param2;
			int blockTurn = skill.param3;
			// A targetNum of 1 buffs only the casting enemy. Any other value buffs every living
			// enemy whose attribute matches the skill.
			bool isOnlyOwn = skill.targetNum == 1;
			if (isOnlyOwn) {
				// The enemy must have param data, HP above zero and a matching attribute. The same
				// check decides where effects are spawned after the invoke effect.
				if (m_enemy.param != null && m_enemy.param.currentHp > 0 && skill.CheckContainAttrByIndex(m_enemy.param.attr)) {
					m_enemy.SetupBuff(BuffType.DamageBlock, blockValue, blockType, blockAttr, blockTurn, skill.id);
				}
			} else {
				Enemy[] array = enemys;
				foreach (Enemy enemy in array) {
					if (enemy == null || enemy.param == null || enemy.param.currentHp <= 0 || !skill.CheckContainAttrByIndex(enemy.param.attr)) {
						continue;
					}
					enemy.SetupBuff(BuffType.DamageBlock, blockValue, blockType, blockAttr, blockTurn, skill.id);
				}
			}
			// The buffs are already in place before the invoke effect plays, as in ChargeUp.
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
			UnityEngine.Object prefabEffect = null;
			// Picks one of four prefabs: the large versions for defender and single 3D battles,
			// and the AT-field variant when IsEvaATFieldSkill matches the skill id.
			prefabEffect = ((!gameMan.IsDefender() && !gameMan.IsSingle3dBattle()) ? ((!EnemySkillData.IsEvaATFieldSkill(skill.id)) ? Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_damage_block") : Resources.Load("Prefabs/Battle/Effect/enemy/eff_ev_atfield")) : ((!EnemySkillData.IsEvaATFieldSkill(skill.id)) ? Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_damage_block_large") : Resources.Load("Prefabs/Battle/Effect/enemy/eff_ev_atfield_large")));
			if (isOnlyOwn) {
				// The conditions are checked again after the invoke coroutine, so effects go to
				// enemies that still match at that point.
				if (m_enemy.param != null && m_enemy.param.currentHp > 0 && skill.CheckContainAttrByIndex(m_enemy.param.attr)) {
					GameObject ef = (GameObject)Object.Instantiate(prefabEffect);
					ef.transform.parent = m_enemy.transform;
					ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
					ef.transform.localScale = Vector3.one;
					ef.transform.rotation = m_enemy.transform.rotation;
				}
			} else {
				Enemy[] array = enemys;
				foreach (Enemy enemy2 in array) {
					if (enemy2 == null || enemy2.param == null || enemy2.param.currentHp <= 0 || !skill.CheckContainAttrByIndex(enemy2.param.attr)) {
						continue;
					}
					// Each effect is parented to its enemy with the same -0.1 z offset, unit scale
					// and the enemy's rotation as in the self-only case.
					GameObject ef = (GameObject)Object.Instantiate(prefabEffect);
					ef.transform.parent = enemy2.transform;
					ef.transform.localPosition = new Vector3(0f, 0f, -0.1f);
					ef.transform.localScale = Vector3.one;
					ef.transform.rotation = enemy2.transform.rotation;
				}
			}
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Small);
			yield return new WaitForSeconds(1f);
			m_enemy.SkillFinish();
		}
	}

	private partial class EnemySkill_DeathSend : EnemySKillBase {
		public EnemySkill_DeathSend(Enemy enemy, SkillArgs args)
			: base(enemy, args) {
		}
	}
}
