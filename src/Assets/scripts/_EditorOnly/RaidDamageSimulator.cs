/*
 * Predicts the damage entries that raid attacks would produce. It covers normal attacks of the
 * active deck (including answer-skill and support effects), attacks of a tutorial deck, and
 * special skills, plus two helpers that return base numbers for specific skill types.
 * SimulateAttack builds one CardStatus per card, folds answer-skill and support effects into those
 * statuses, then passes each card and attribute pair to MakeFinalDamageInfoList, which picks
 * targets and asks Card for the final number. SimulateSSAttack gets targets from MakeSSTargetList
 * and branches on skill type, reseeding UnityEngine.Random per target from the card's
 * special-attack seed so rolls repeat. Results are arrays of Damage records tagged with attribute,
 * part and enemy index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class RaidDamageSimulator
{
	public RaidDamageSimulator()
	{
		// do nothing.
	}

	/// <summary>
	/// Returns one Damage per target per attack. When isValidAS is false, both skill passes are
	/// skipped and every card attacks once, single-target, with its current HP. Otherwise, cards
	/// whose answer skill fires can change their attack shape, raise attack, heal or guard before
	/// any damage is computed.
	/// </summary>
	public Damage[] SimulateAttack(bool isValidAS, int comboNum, int panelAttr)
	{
		List<Card> cards = EL_Singleton<DeckManager>.GetInstance().GetActiveCardList(panelAttr);
		CardStatus[] statuses = new CardStatus[cards.Count];
		List<Damage> damageList = new List<Damage>();
		List<bool> isValidASList = new List<bool>();

		for (int i = 0; i < cards.Count; i++) {
			Card card = cards[i];
			// Defaults describe a plain single-target attack; the answer-skill pass below may
			// overwrite them for cards whose skill fires.
			var status = new CardStatus();
			status.hp = (int)card.param.currentHp;
			status.seed = card.attackSeed;
			status.attackType = Card.AttackType.Single;
			status.attackNum = 1;
			status.targetCount = 1;
			status.attackTargetDamping = SkillData.TargetDamping.TargetCount;
			// Filled with isValidAS so later index lookups work even when the skill block is
			// skipped.
			isValidASList.Add(isValidAS);
			statuses[i] = status;
		}

		// Two passes: the first resolves each card's own answer skill and records whether it
		// fired; the second spreads support effects across the deck, which needs the whole
		// isValidASList settled first.
		if (isValidAS) {
			// Passed by ref to every card in turn, so whatever CanInvokeAnswerSkill writes into it
			// carries over to the next card, while comboNum itself stays unchanged.
			int comboNumCopyForReferenceArgument = comboNum;
			for (int i = 0; i < cards.Count; i++) {
				Card card = cards[i];
				CardStatus status = statuses[i];

				// Overwrites the default entry; a card that cannot invoke keeps the single-attack
				// defaults and is also skipped in the support pass and in its final damage call.
				isValidASList[i] = card.CanInvokeAnswerSkill(comboNum, ref comboNumCopyForReferenceArgument);
				if (!isValidASList[i]) {
					continue;
				}

				int tmpAtkUpValueAS;
				float tmpAtkUpPercentageAS;
				Card.AttackType tmpAttackType;
				int tmpAttackNum;
				int tmpTargetCount;
				SkillData.TargetDamping tmpTargetDamping;
				card.CalculateAnswerSkillParams(out tmpAtkUpPercentageAS, out tmpAtkUpValueAS,
				                                      out tmpAttackType, out tmpAttackNum, out tmpTargetCount, out tmpTargetDamping);
				// Attack bonuses are added so support effects from the next pass can stack on
				// them, while attack type, count, target count and damping are replaced outright.
				status.atkUpValueAS += tmpAtkUpValueAS;
				status.atkUpPercentageAS += tmpAtkUpPercentageAS;
				status.attackType = tmpAttackType;
				status.attackNum = tmpAttackNum;
				status.targetCount = tmpTargetCount;
				status.attackTargetDamping = tmpTargetDamping;
			}

			for (int i = 0; i < cards.Count; i++) {
				Card card = cards[i];
				CardStatus status = statuses[i];
				if (!isValidASList[i]) {
					continue;
				}
				float atkUpPercentageAS;
				int atkUpValueAS;
				int healPercent;
				int healValue;
				int healSubAttrValue;
				int healTarget;
				int attribute;
				int[] breedList;
				int breedAtkUpValue;
				float breedAtkUpPercentage;
				int healBreedValue;
				int healAttr;
				int healSubAttr;
				int guardAttr;
				int guardParamType;
				int guardParam;
				int increaseDamageAttr;
				float increaseDamagePercentageUp;
				int increaseDamageValue;
				int increaseDamageSubAttr;
				float increaseDamagePercentageSubUp;
				int increaseDamageSubValue;
				// Only some of these outputs are read below; CardStatus is a class, so changes
				// made through targetStatus land directly in the statuses array.
				card.CalculateSupportAnswerSkillParam(comboNum, out atkUpPercentageAS, out atkUpValueAS,
				                                      out healPercent, out healValue, out healSubAttrValue, out healTarget,
				                                      out attribute, out breedList, out breedAtkUpValue, out breedAtkUpPercentage,
				                                      out healBreedValue, out healAttr, out healSubAttr,
				                                      out guardAttr, out guardParamType, out guardParam,
				                                      out increaseDamageAttr, out increaseDamagePercentageUp, out increaseDamageValue,
				                                      out increaseDamageSubAttr, out increaseDamagePercentageSubUp, out increaseDamageSubValue);

				// The attack-up buff is applied only when healTarget is 1. It reaches every card,
				// the caster included, whose attribute bit is in attribute. The breed bonus is
				// added at most once per card because of the break.
				if (atkUpPercentageAS > 0.0f || atkUpValueAS > 0 || breedAtkUpValue > 0 || breedAtkUpPercentage > 0.0f) {
					if (healTarget == 1) {
						for (int j = 0; j < cards.Count; j++) {
							Card targetCard = cards[j];
							CardStatus targetStatus = statuses[j];
							if (Utils.IsContainAttrBit(attribute, 1 << targetCard.GetAttr())) {
								targetStatus.atkUpPercentageAS += atkUpPercentageAS;
								targetStatus.atkUpValueAS += atkUpValueAS;
								if (breedList != null && breedList.Length > 0) {
									foreach (var breed in breedList) {
										if (breed == targetCard.param.breedNum) {
											targetStatus.atkUpPercentageAS += breedAtkUpPercentage;
											targetStatus.atkUpValueAS += breedAtkUpValue;
											break;
										}
									}
								}
							}
						}
					}
				}

				// Skipped entirely when the casting card is DEAD. The sub-attribute bonus is only
				// checked for cards that already matched the main attribute mask.
				if (increaseDamageAttr != 0) {
					for (int j = 0; j < cards.Count; j++) {
						var targetCard = cards[j];
						CardStatus targetStatus = statuses[j];
						if (card.state != Card.State.DEAD && (increaseDamageAttr & (1 << targetCard.GetAttr())) != 0) {
							targetStatus.atkUpPercentageAS += increaseDamagePercentageUp;
							targetStatus.atkUpValueAS += increaseDamageValue;
							// サブ属性でボーナス判定
							if ((increaseDamageSubAttr & (1 << targetCard.GetSubAttr())) != 0) {
								targetStatus.atkUpPercentageAS += increaseDamagePercentageSubUp;
								targetStatus.atkUpValueAS += increaseDamageSubValue;
							}
						}
					}
				}

				// Three heal branches are tried in order, and only the first whose conditions hold
				// runs. The breed branch adds flat values with no percent conversion, even when
				// healPercent is 1.
				if (healValue > 0 && healBreedValue > 0 && breedList != null) {
					if (healTarget == 1) {
						for (int j = 0; j < cards.Count; j++) {
							Card target = cards[j];
							CardStatus targetStatus = statuses[j];
							if (Utils.ContainsAttr(healAttr, target.GetAttr())) {
								var addHp = healValue;
								if (DeckManager.I.CheckBreedContains(breedList, target.param.breedNum)) {
									addHp += healBreedValue;
								}
								targetStatus.hp += addHp;
							}
						}
					}
				} else if (healValue > 0 && healSubAttrValue > 0 && healSubAttr != -1) {
					if (healTarget == 1) {
						for (int j = 0; j < cards.Count; j++) {
							Card target = cards[j];
							CardStatus targetStatus = statuses[j];
							if (Utils.ContainsAttr(healAttr, target.GetAttr())) {
								var healPoint = healValue;
								// Example: healValue 10, healSubAttrValue 5 and a matching sub
								// attribute give 15; with healPercent 1 and health 2000, that
								// becomes 2000 * 15 / 100 = 300.
								if (target.param.HasSubAttribute && (1 << target.GetSubAttr() & healSubAttr) > 0) {
									healPoint += healSubAttrValue;
								}
								if (healPercent == 1) {
									// Integer math multiplies before dividing, so the result is
									// truncated toward zero; health 333 at 10% gives 33.
									healPoint = (int)target.param.health * healPoint / 100;
								}
								targetStatus.hp += healPoint;
							}
						}
					}
				} else if(healValue > 0){
					// healTarget 0 heals only the casting card; healTarget 1 heals every card
					// whose attribute is in healAttr.
					if (healTarget == 0) {
						var healPoint = healValue;
						if (healPercent == 1) {
							healPoint = (int)card.param.health * healPoint / 100;
						}
						status.hp += healPoint;
					} else if (healTarget == 1) {
						for (int j = 0; j < cards.Count; j++) {
							Card targetCard = cards[j];
							CardStatus targetStatus = statuses[j];
							if (Utils.ContainsAttr(healAttr, targetCard.GetAttr())) {
								var healPoint = healValue;
								if (healPercent == 1) {
									healPoint = (int)targetCard.param.health * healPoint / 100;
								}
								targetStatus.hp += healPoint;
							}
						}
					}
				}

				// With healTarget 1, the guard is written to every card regardless of attribute,
				// so a later support card in the list overwrites guard values set by an earlier
				// one.
				if (guardAttr != 0) {
					if (healTarget == 0) {
						status.guardAttr = guardAttr;
						status.guardParamType = guardParamType;
						status.guardParam = guardParam;
					} else if (healTarget == 1) {
						for (int j = 0; j < cards.Count; j++) {
							CardStatus targetStatus = statuses[j];
							targetStatus.guardAttr = guardAttr;
							targetStatus.guardParamType = guardParamType;
							targetStatus.guardParam = guardParam;
						}
					}
				}
			}
		}

		// Each card emits up to two groups of attacks, each repeated attackNum times. When
		// IsPanelTypeSubOnly is set, the main group uses the sub attribute and the sub group uses
		// the main attribute.
		for (int i = 0; i < cards.Count; i++) {
			Card card = cards[i];
			CardStatus status = statuses[i];
			if (card.IsMainAttrAttack) {
				// 属性の絞り込み
				for (int j = 0; j < status.attackNum; j++) {
					int finalAttr = card.GetAttr();
					if (card.HasSubAttr() && card.IsPanelTypeSubOnly) {
						finalAttr = card.GetSubAttr();
					}
					Damage[] damages = MakeFinalDamageInfoList(card, status, isValidASList[i], comboNum, finalAttr);
					damageList.AddRange(damages);
				}
			}

			if (card.IsSubAttrAttack && card.HasSubAttr()) {
				for (int j = 0; j < status.attackNum; j++) {
					int finalAttr = card.GetSubAttr();
					if(card.IsPanelTypeSubOnly) {
						finalAttr = card.GetAttr();
					}
					Damage[] damages = MakeFinalDamageInfoList(card, status, isValidASList[i], comboNum, finalAttr);
					damageList.AddRange(damages);
				}
			}

			// Clears any simulated attribute left on the card, so later real targeting is not
			// affected.
			card.ResetDamageSimulateAttr();
		}

		return damageList.ToArray();
	}

	/// <summary>
	/// Builds the Damage entries for one attack of one card in one attribute. All-target attacks
	/// hit every live enemy; others hit the card's chosen target, falling back to raid enemy 0.
	/// </summary>
	Damage[] MakeFinalDamageInfoList(Card card, CardStatus status, bool isValidAS, int comboNum, int finalAttr)
	{
		// 最終的なターゲット
		int targetCount = status.targetCount;
		List<Enemy> enemyInfoList = new List<Enemy>();

		// Null enemies, dead enemies and dead part objects are skipped.
		if (status.attackType == Card.AttackType.All) {
			// 全体攻撃
			Enemy[] enemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
			foreach (Enemy enemy in enemys) {
				if (enemy == null) {
					continue;
				}
				if (enemy.IsPartsObject && enemy.IsDeathContruct()) {
					continue;
				}
				if (enemy.IsDead()) {
					continue;
				}
				enemyInfoList.Add(enemy);
			}

			// targetCount feeds the damping in CalculateFinalDamage. With None, it stays 1 however
			// many enemies are hit; otherwise, 3 live enemies give 3.
			if(status.attackTargetDamping == SkillData.TargetDamping.None) {
				targetCount = 1;
			} else {
				targetCount = enemyInfoList.Count;
			}
		} else {
			// 単体攻撃
			card.SetDamageSimulateAttr(finalAttr);
			Enemy target = card.SelectFinalTarget(finalAttr, null);
			if (target == null) {
				target = EL_Singleton<EnemyManager>.I.GetRaidEnemyByIndex(0);
			}
			card.ResetDamageSimulateAttr();
			enemyInfoList.Add(target);
		}

		// Called once per call, before any damage is computed, and only when at least one target
		// was found.
		if (enemyInfoList.Count > 0) {
			card.ApplyAttackUpBuff();
		}

		List<Damage> damageList = new List<Damage>();
		foreach (Enemy enemy in enemyInfoList) {
			// seed keeps the value from before the call. After CalculateFinalDamage has used
			// status.seed by ref, status.seed is set to that old value plus one, so with seed 100
			// the first target uses 100 and the next uses 101. Because status is shared, the
			// advance also carries into later attacks of the same card.
			int seed = status.seed;
			Damage damage = new Damage();
			var damageValue = card.CalculateFinalDamage(enemy, isValidAS, comboNum,
			                                            status.hp, targetCount, status.atkUpPercentageAS, status.atkUpValueAS, ref status.seed, finalAttr);
			status.seed = ++seed;
			Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
			// The damage-up rate and value are recorded on the entry whichever buff-timing branch
			// is taken below.
			card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
			damage.attr = finalAttr;
			if (PlayersStatus.I.IsEnableRaidPostCalcDamageEnemyBuff) {
				// 属性の補正がかかりきった後にバフを適用される時 はバフ乗算処理はこの後に行う。
				damage.damage = damageValue;
			} else {
				damage.damage = enemy.FixDamageWithBuff(damageValue, damage.attr, card.IsCriticalHit, damageUpParam, false);
			}
			damage.card_id = card.param.id;
			damage.partsId = enemy.PartsID;
			damage.enemyId = enemy.RaidEnemyCtrl.enemyIndex;
			damage.isCritical = card.IsCriticalHit;

			damage.damageUpRate = damageUpParam.damageUpRate;
			damage.damageUpValue = damageUpParam.damageUpValue;
			damageList.Add(damage);

			// シミュレート用にターゲットを保存
			card.AddSimulatedTargetList(finalAttr, enemy, card.IsGambleMissAttack);
		}

		return damageList.ToArray();
	}

	/// <summary>
	/// One predicted hit. card_id and isCritical are set only by SimulateAttack and the tutorial
	/// path; special-skill entries leave them at their defaults.
	/// </summary>
	public class Damage
	{
		public int attr;
		public int damage;
		public long card_id;
		public int partsId;
		public int enemyId;
		public int damageUpRate;
		public int damageUpValue;
		public bool isCritical;
	}

	/// <summary>
	/// Per-card scratch state for one SimulateAttack call. It is a reference type, so support
	/// effects from one card accumulate directly into another card's entry.
	/// </summary>
	class CardStatus
	{
		public int hp;
		public int seed;
		public int atkUpValueAS;
		public float atkUpPercentageAS;
		public Card.AttackType attackType;
		public int attackNum;
		public int targetCount;
		public int guardAttr;
		public int guardParamType;
		public int guardParam;
		public SkillData.TargetDamping attackTargetDamping;
	}

	/// <summary>
	/// Simulates the tutorial deck against enemys[0]. Only cards whose attr bit is set in panelAttr
	/// attack. No answer skills apply, and damage-up fields stay at zero.
	/// </summary>
	public Damage[] SimulateTutorialNaviAttack(int comboNum, int panelAttr)
	{
		Enemy target	= EnemyManager.GetInstance().enemys[0];
		ArrayList deck	= RaidManager.GetInstance().tutorialNaviDeck;

		List<UserDeckData> cards	= new List<UserDeckData>();
		int deckCount	= deck.Count;
		for (int idx = 0; idx < deckCount; idx++) {
			UserDeckData card	= (UserDeckData)deck[idx];
			if ((panelAttr & (1 << card.attr)) != 0) {
				cards.Add(card);
			}
		}

		List<Damage> damageList	= new List<Damage>();
		// The global Random seed is saved, fixed to 12345 so the variance rolls repeat on every
		// call, and restored before returning.
		int oldSeed				= UnityEngine.Random.seed;
		UnityEngine.Random.seed	= 12345;
		int cardCount			= cards.Count;
		for (int idx = 0; idx < cardCount; idx++) {
			UserDeckData card	= cards[idx];
			CardStatus status	= new CardStatus();
			status.hp			= (int)card.currentHp;
			status.seed			= 12345;
			status.attackType	= Card.AttackType.Single;
			status.attackNum	= 1;
			status.targetCount	= 1;
			status.attackTargetDamping = SkillData.TargetDamping.TargetCount;

			Damage damage	= new Damage();
			damage.attr		= card.attr;

			int iSumaDamage	= 0;
			// Each card draws its own 0.9 to 1.1 variance in list order from the fixed sequence,
			// so the Nth card always gets the same roll.
			int damageValue	= Utils.CalculateDamage((int)card.attack, 1, 0f, 0f, 0, 0, card.attr, target.GetAttr(),
				comboNum, UnityEngine.Random.Range(0.9f, 1.1f), 0f, 0);
			// In defender mode, the damage rate of enemys[0] scales the value, rounded up.
			if (GameManager.GetInstance().IsDefender()) {
				iSumaDamage	= UnityEngine.Mathf.CeilToInt(damageValue * EnemyManager.GetInstance().enemys[0].GetDamageRate());
			} else {
				iSumaDamage	= damageValue;
			}
			damage.damage	= target.FixDamageWithBuff(iSumaDamage, damage.attr, false, null, false);
			damage.card_id	= card.id;
			damage.partsId = target.PartsID;
			damage.enemyId = target.RaidEnemyCtrl.enemyIndex;
			damageList.Add(damage);
		}
		UnityEngine.Random.seed	= oldSeed;
		return damageList.ToArray();
	}

	/// <summary>
	/// スペシャルスキル対象情報生成
	/// </summary>
	public static List<Enemy> MakeSSTargetList(Card card, int attackAttr, bool isAttackAll)
	{
		// Uses the same filters as the all-target branch of MakeFinalDamageInfoList; a
		// single-target lookup falls back to raid enemy 0 when SelectFinalTarget finds none.
		List<Enemy> targetInfoList = new List<Enemy>();

		// 全体攻撃でなければ、誰が狙われるか調べとく
		if (isAttackAll) {
			// 全敵対象
			Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetAllEnemy();
			foreach (Enemy enemy in enemies) {
				if (enemy == null) {
					continue;
				}
				if (enemy.IsDead()) {
					continue;
				}
				if (enemy.IsPartsObject && enemy.IsDeathContruct()) {
					continue;
				}

				targetInfoList.Add(enemy);
			}
		} else {
			// 単体のターゲットを探す
			Enemy target = card.SelectFinalTarget(attackAttr, null);
			if (target == null) {
				target = EL_Singleton<EnemyManager>.I.GetRaidEnemyByIndex(0);
			}
			targetInfoList.Add(target);
		}

		return targetInfoList;
	}

	/// <summary>
	/// スペシャルスキルによるダメージ演算処理
	/// </summary>
	public Damage[] SimulateSSAttack(Card card, int comboNum, SkillData skillData)
	{
		List<Damage> damageInfoList = new List<Damage>();

		// 攻撃情報を作成
		bool isAttackAll = skillData.target == 3;

		// Targets are always chosen by the card's main attribute, even when the skill's attack
		// attribute differs.
		List<Enemy> targetInfoList = MakeSSTargetList(card, card.GetAttr(), isAttackAll);

		// Skill types not listed here produce an empty array.
		switch ((SkillData.Type)skillData.type) {
		case SkillData.Type.Attack:
		case SkillData.Type.HPReduceAttack:
		case SkillData.Type.NonAttrAttack:
		case SkillData.Type.ChainSlashAll: {
			// Each target reseeds UnityEngine.Random from spAtkSeed plus its index, so the first
			// target uses spAtkSeed and the second spAtkSeed + 1, and the comboRand draws are
			// reproducible.
			int seed = card.spAtkSeed;
			foreach (Enemy target in targetInfoList) {
				UnityEngine.Random.seed = seed;

				SkillData.ContructParam param = new SkillData.ContructParam();
				card.GetAttackUpBuff(out param.percentageUp, out param.valueUp);

				// Percent skills scale the card's attack, with 100 meaning no extra; param 250
				// adds (250 - 100) / 100 = 1.5 to percentageUp. Value skills use param as the raw
				// damage.
				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					param.damage = card.CalcFinalAdvAttack();
					param.percentageUp = param.percentageUp + (skillData.param - 100) / (1.0f * 100);
				} else if(skillData.paramType == SkillData.PARAM_VALUE) {
					param.damage = skillData.param;
				}

				param.SetupAttributeBySkillData(skillData);

				float comboRand = UnityEngine.Random.Range(0.9f, 1.1f);

				// 演算処理を行って、ダメージ値を算出する
				Damage info = new Damage();
				info.damage = Utils.CalculateSSDamage(param.damage, param.percentageUp, param.valueUp,
				                                      param.attr, target.param.attr, comboNum, comboRand, param.type);
				// The enemy's damage rate is applied before the buff step, and the result is
				// rounded up.
				info.damage = Mathf.CeilToInt(info.damage * target.GetDamageRate());
				info.attr = param.attr;
				info.partsId = target.PartsID;
				info.enemyId = target.RaidEnemyCtrl.enemyIndex;

				Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
				card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
				// Only this group passes true for the fifth argument, and only when the skill type
				// equals 85.
				info.damage = Utils.CalculateEnemyDamageAppliedBuff(target, info.damage, info.attr, damageUpParam, skillData.type == 85, 0);
				damageInfoList.Add(info);

				// 次のためにseedをカウントアップ
				++seed;
			}

			break;
		}
		case SkillData.Type.ReduceReboundAttack:
		case SkillData.Type.PartyHPReduceAttack: {
				int seed = card.spAtkSeed;
				foreach (Enemy target in targetInfoList) {
					UnityEngine.Random.seed = seed;

					SkillData.ContructParam param = new SkillData.ContructParam();
					card.GetAttackUpBuff(out param.percentageUp, out param.valueUp);

					// The number of alive characters scales the skill. Percent: param 50 with 4
					// alive adds 0.5 * 4 = 2.0. Value: param 300 with 4 alive gives 1200 damage
					// and adds 1 to percentageUp.
					int deckCount = DeckManager.GetInstance().CalcNumAliveCharacter();

					if (skillData.paramType == SkillData.PARAM_PERCENT) {
						param.damage = card.CalcFinalAdvAttack();
						float percent = skillData.param;
						float fPercent = percent / (1.0f * 100);
						fPercent *= deckCount;
						param.percentageUp += fPercent;
					} else if (skillData.paramType == SkillData.PARAM_VALUE) {
						param.damage = skillData.param * deckCount;
						param.percentageUp += 1;
					}

					param.SetupAttributeBySkillData(skillData);

					float comboRand = UnityEngine.Random.Range(0.9f, 1.1f);

					// 演算処理を行って、ダメージ値を算出する
					Damage info = new Damage();
					// This group passes the skill's own type instead of param.type.
					info.damage = Utils.CalculateSSDamage(param.damage, param.percentageUp, param.valueUp,
					                                      param.attr, target.param.attr, comboNum, comboRand, (SkillData.Type)skillData.type);
					info.damage = Mathf.CeilToInt(info.damage * target.GetDamageRate());
					info.attr = param.attr;
					info.partsId = target.PartsID;
					info.enemyId = target.RaidEnemyCtrl.enemyIndex;

					Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
					card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
					info.damage = Utils.CalculateEnemyDamageAppliedBuff(target, info.damage, info.attr, damageUpParam, false, 0);
					damageInfoList.Add(info);

					// 次のためにseedをカウントアップ
					++seed;
				}
			}
			break;
		case SkillData.Type.BreakAttack:
		case SkillData.Type.DelayAttack: {
			int seed = card.spAtkSeed;
			foreach (Enemy target in targetInfoList) {
				UnityEngine.Random.seed = seed;

				SkillData.ContructParam param = new SkillData.ContructParam();
				card.GetAttackUpBuff(out param.percentageUp, out param.valueUp);

				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					param.damage = card.CalcFinalAdvAttack();
					// These two types read their strength from param2, not param, with the same
					// 100 offset: param2 180 adds 0.8.
					param.percentageUp += ((float)skillData.param2 - 100) / (1.0f * 100);
				} else if (skillData.paramType == SkillData.PARAM_VALUE) {
					param.damage = skillData.param2;
				}

				param.SetupAttributeBySkillData(skillData);

				float comboRand = UnityEngine.Random.Range(0.9f, 1.1f);

				// 演算処理を行って、ダメージ値を算出する
				Damage info = new Damage();
				info.damage = Utils.CalculateSSDamage(
					param.damage, param.percentageUp, param.valueUp, param.attr,
					target.param.attr, comboNum, comboRand, param.type);
				info.damage = Mathf.CeilToInt(info.damage * target.GetDamageRate());
				info.attr = param.attr;
				info.partsId = target.PartsID;
				info.enemyId = target.RaidEnemyCtrl.enemyIndex;

				Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
				card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
				int dispelBitFlag = 0;
				if (skillData.type == (int)SkillData.Type.BreakAttack) {
					// Only BreakAttack passes a dispel flag to the buff step; DelayAttack passes
					// 0.
					dispelBitFlag = SpecialSkill_Dispel.GetDispelBitFlagAddConditionAndAwakeParam(skillData, card);
				}
				info.damage = Utils.CalculateEnemyDamageAppliedBuff(target, info.damage, info.attr, damageUpParam, false, dispelBitFlag);
				damageInfoList.Add(info);

				// 次のためにseedをカウントアップ
				++seed;
			}
		} break;
		case SkillData.Type.PercentageAttack: {
				int seed = card.spAtkSeed;
				foreach (Enemy target in targetInfoList) {
					UnityEngine.Random.seed = seed;
					// Damage is a share of the target's current HP, capped when the base value is
					// positive. With HP 1,000,000 and param 10, it gives 100,000; with base 5000,
					// the cap is 50,000, so 50,000 is used.
					float percentageDamage = (float)target.param.currentHp * (float)skillData.param / 100f;
					int percentageAttackBaseValue = EL_Singleton<QuizManager>.GetInstance().GetPercentageAttackBaseValue();
					
					if (percentageAttackBaseValue > 0) {
						float limitDamage = percentageAttackBaseValue * skillData.param;
						percentageDamage = Mathf.Min(percentageDamage, limitDamage);
					}

					// 演算処理を行って、ダメージ値を算出する
					Damage info = new Damage();
					info.damage = (int)percentageDamage;
					// Entries from this skill carry attr -1 and skip both the damage-rate step and
					// the buff step.
					info.attr = -1;
					info.partsId = target.PartsID;
					info.enemyId = target.RaidEnemyCtrl.enemyIndex;
					damageInfoList.Add(info);

					// 次のためにseedをカウントアップ
					++seed;
				}
			}
			break;
		case SkillData.Type.EffectiveAttack: {
				int seed = card.spAtkSeed;
				// Targets whose attribute bit is in the skill's attribute mask use param; the
				// others use param2.
				int orgAttrBit = skillData.MakeAttributeBit();
				foreach (Enemy target in targetInfoList) {
					UnityEngine.Random.seed = seed;

					SkillData.ContructParam param = new SkillData.ContructParam();
					card.GetAttackUpBuff(out param.percentageUp, out param.valueUp);
					param.SetupAttributeBySkillData(skillData);

					bool isEffective	= (orgAttrBit & (1 << target.param.attr)) != 0;
					int maxDamage		= (isEffective) ? skillData.param : skillData.param2;

					if (skillData.paramType == SkillData.PARAM_PERCENT) {
						param.damage = card.CalcFinalAdvAttack();
						// Unlike the Attack group, there is no 100 offset here; maxDamage 150 adds
						// 1.5 to percentageUp.
						param.percentageUp = param.percentageUp + maxDamage / 100f;
					} else if (skillData.paramType == SkillData.PARAM_VALUE) {
						param.damage = maxDamage;
					}

					float comboRand = UnityEngine.Random.Range(0.9f, 1.1f);

					// 演算処理を行って、ダメージ値を算出する
					Damage info = new Damage();

					int _attr = card.param.attr;

					// The card's attribute is used unless fire, water and thunder are all zero;
					// then dark takes priority over light.
					if (skillData.fire == 0 && skillData.water == 0 && skillData.thunder == 0) {
						if (skillData.dark != 0) {
							_attr = (int)Consts.ATTRIBUTE.DARK;
						} else if (skillData.light != 0) {
							_attr = (int)Consts.ATTRIBUTE.LIGHT;
						}
					}

					info.damage = Utils.CalculateSSDamage(
						param.damage, param.percentageUp, param.valueUp, _attr,
						target.param.attr, comboNum, comboRand, param.type);
					info.damage = Mathf.CeilToInt(info.damage * target.GetDamageRate());
					info.attr = _attr;
					info.partsId = target.PartsID;
					info.enemyId = target.RaidEnemyCtrl.enemyIndex;

					Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
					card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
					info.damage = Utils.CalculateEnemyDamageAppliedBuff(target, info.damage, info.attr, damageUpParam, false, 0);
					damageInfoList.Add(info);

					// 次のためにseedをカウントアップ
					++seed;
				}

			}
			break;
		case SkillData.Type.WeakenAttack:
		case SkillData.Type.ReboundAttack: {
			int seed = card.spAtkSeed;
			foreach (Enemy target in targetInfoList) {
				UnityEngine.Random.seed = seed;

				SkillData.ContructParam param = new SkillData.ContructParam();
				card.GetAttackUpBuff(out param.percentageUp, out param.valueUp);

				param.SetupAttributeBySkillData(skillData);
				int spread = skillData.param;

				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					param.damage = card.CalcFinalAdvAttack();
					param.percentageUp += (spread - 100) / (1.0f * 100);
				} else if (skillData.paramType == SkillData.PARAM_VALUE) {
					param.damage = spread;
				}

				float comboRand = UnityEngine.Random.Range(0.9f, 1.1f);

				// 演算処理を行って、ダメージ値を算出する
				Damage info = new Damage();
				// This group uses the card's own attribute for both the calculation and the entry,
				// not the attribute set up from the skill.
				info.damage = Utils.CalculateSSDamage(
					param.damage, param.percentageUp, param.valueUp, card.param.attr,
					target.param.attr, comboNum, comboRand, param.type);
				info.damage = Mathf.CeilToInt(info.damage * target.GetDamageRate());
				info.attr = card.param.attr;
				info.partsId = target.PartsID;
				info.enemyId = target.RaidEnemyCtrl.enemyIndex;

				Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
				card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
				info.damage = Utils.CalculateEnemyDamageAppliedBuff(target, info.damage, info.attr, damageUpParam, false, 0);
				damageInfoList.Add(info);

				// 次のためにseedをカウントアップ
				++seed;
			}
		} break;
		case SkillData.Type.FLDAttack: {
			int seed = card.spAtkSeed;
			foreach (Enemy target in targetInfoList) {
				UnityEngine.Random.seed = seed;

				SkillData.ContructParam param = new SkillData.ContructParam();
				card.GetAttackUpBuff(out param.percentageUp, out param.valueUp);

				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					param.damage = card.CalcFinalAdvAttack();
					// There is no 100 offset; param 120 adds 1.2.
					param.percentageUp += skillData.param / (1.0f * 100);
				} else if(skillData.paramType == SkillData.PARAM_VALUE) {
					param.damage = skillData.param;
				}

				param.SetupAttributeBySkillData(skillData);

				float comboRand = UnityEngine.Random.Range(0.9f, 1.1f);

				// 演算処理を行って、ダメージ値を算出する
				Damage info = new Damage();
				info.damage = Utils.CalculateSSDamage(
					param.damage, param.percentageUp, param.valueUp,
					param.attr, target.param.attr, comboNum, comboRand, param.type);
				info.damage = Mathf.CeilToInt(info.damage * target.GetDamageRate());
				info.attr = param.attr;
				info.partsId = target.PartsID;
				info.enemyId = target.RaidEnemyCtrl.enemyIndex;

				Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
				card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
				info.damage = Utils.CalculateEnemyDamageAppliedBuff(target, info.damage, info.attr, damageUpParam, false, 0);
				damageInfoList.Add(info);

				// 次のためにseedをカウントアップ
				++seed;
			}

		} break;
		}

		return damageInfoList.ToArray();
	}

	/// <summary>
	/// Returns a two-element array: index 0 is the scaled attack and index 1 is the flat attack-up
	/// value from buffs.
	/// </summary>
	public int[] SimulateFLDAttackDamageValue(Card _card, SkillData skillData)
	{
		int[]	re = new int[2];
		re[0] = 0;
		re[1] = 0;

		int fixDamagePower = 0;
		float damagePower = 0f;
		_card.GetAttackUpBuff(out damagePower, out fixDamagePower);

		int damage = _card.CalcFinalAdvAttack();

		int docanate2AttackResult = damage;
		damagePower = skillData.param2 / (1.0f * 100) + damagePower;
		// Example: attack 1000, param2 150 and a 0.2 buff give damagePower 1.7, so 1000 + 1700 =
		// 2700; with combo 10, that is 2700 + 270 = 2970. Each step truncates to int.
		docanate2AttackResult = damage + (int)(damage * damagePower);
		docanate2AttackResult = docanate2AttackResult
										+ (int)((docanate2AttackResult) * (EL_Singleton<QuestManager>.GetInstance().comboNum * 0.01f));

		re[0] = docanate2AttackResult;
		re[1] = fixDamagePower;

		return re;
	}

	/// <summary>
	/// Writes the base damage, a flat additive amount, and the damage-up rate and value through the
	/// ref parameters; it returns nothing.
	/// </summary>
	public void SimulateTimeBomDamageValue(
		Card card, SkillData skillData,
		ref int baseDamage, ref int fixAdditiveDamage,
		ref int buffDamageUpRate, ref int buffDamageUpValue)
	{
		fixAdditiveDamage = 0;
		float damagePower = 0f;
		int damagePowerInt = 0;
		card.GetAttackUpBuff(out damagePower, out fixAdditiveDamage);
		// paramType 2 adds param to the flat amount and paramType 1 adds it as a percent; any
		// other value contributes nothing from the skill.
		switch (skillData.paramType) {
		case 2:
			fixAdditiveDamage = fixAdditiveDamage + skillData.param;
			break;
		case 1:
			damagePowerInt += skillData.param;
			break;
		}

		damagePower += damagePowerInt * 0.01f; // スペシャルは、0～xxx
		damagePower += (EL_Singleton<QuestManager>.GetInstance().comboNum * 0.01f);
		int advAttackResult = card.CalcFinalAdvAttack();
		// Example: attack 2000, buff 0, paramType 1 with param 50 and combo 5 give damagePower
		// 0.55, so 2000 + 1100 = 3100.
		baseDamage = advAttackResult +
			(int)((advAttackResult) * (damagePower));

		// Zeroed first, so values the caller passed in do not reach CalcDamageUpParam through the
		// ref arguments.
		buffDamageUpRate = 0;
		buffDamageUpValue = 0;
		card.CalcDamageUpParam(ref buffDamageUpRate, ref buffDamageUpValue);
	}
}
