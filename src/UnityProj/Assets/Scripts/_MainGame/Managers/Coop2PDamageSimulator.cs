/*
 * Predicts the damage a deck's normal attacks and special skills would deal, as one Damage record
 * per hit. ResetDamageStack fills a per-enemy table of accumulated simulated damage with zeros.
 * SimulateAttack builds a CardStatus per active card, applies special-panel recovery, legend
 * recovery skills, answer skills and their party support effects, and then calls
 * MakeFinalDamageInfoList for each attack. Each hit is added to the table through SetDamageStack,
 * so later all-target attacks skip enemies whose projected HP is gone, and single-target selection
 * sees the totals. SimulateSSAttack and SimulateFLDAttackDamageValue compute special-skill damage
 * and do not touch the table.
 */
using UnityEngine;
using System.Collections.Generic;

public class Coop2PDamageSimulator
{
	/// <summary>
	/// Working copy of one card for a single SimulateAttack call: hp starts at the card's current
	/// HP and is moved by simulated recovery and damage, the attack-up fields are summed from
	/// answer and support skills, and the attack shape fields are replaced by the card's own answer
	/// skill.
	/// </summary>
	private class CardStatus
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
	/// One predicted hit. card_id is only filled by normal attacks, so special-skill records keep
	/// 0, and enemyId stays 0 when the target has no param.
	/// </summary>
	public class Damage
	{
		public int attr;
		public int damage;
		public long card_id;
		public int index;
		public int enemyId;
	}

	/// <summary>
	/// Used both as an entry looked up in quizData.spPanelTypes and as the key into the panel ratio
	/// dictionaries.
	/// </summary>
	private const int SPECIAL_PANEL_RECOVER = 1;
	/// <summary>
	/// A ratio type equal to this turns the value into a percentage of the card's health; any other
	/// type uses it as a flat amount.
	/// </summary>
	private const int RATIO_TYPE_RATE = 1;
	/// <summary>
	/// Compared against supportRangeHealRangeType, which decides the range of support attack, heal
	/// and guard effects alike.
	/// </summary>
	private const int RANGE_SELF = 0;
	private const int RANGE_PARTY = 1;
	/// <summary>
	/// Compared with skillData.target to choose all enemies instead of one selected target for
	/// special skills.
	/// </summary>
	private const int TARGET_ALL = 3;
	/// <summary>
	/// With PARAM_ADV_ATTACK the card's own attack is the base and the skill param becomes a
	/// percentage bonus; with PARAM_PLAIN the param itself is the base damage.
	/// </summary>
	private const int PARAM_ADV_ATTACK = 1;
	private const int PARAM_PLAIN = 2;
	/// <summary>
	/// Attribute indices used by EffectiveAttack when the skill has neither fire, water nor thunder
	/// flags.
	/// </summary>
	private const int ATTR_LIGHT = 3;
	private const int ATTR_DARK = 4;

	/// <summary>
	/// Accumulated simulated damage per enemy. Keys come only from ResetDamageStack, so damage on
	/// an enemy that was not present at the last reset is never counted.
	/// </summary>
	private Dictionary<Enemy, int> m_SimTargetDic = new Dictionary<Enemy, int>();
	/// <summary>
	/// Cards whose simulated damage has already triggered a revive in the current SimulateAttack
	/// call; cleared at the start of each call.
	/// </summary>
	private List<Card> m_ReraiseList = new List<Card>();

	public Coop2PDamageSimulator(){}

	/// <summary>
	/// Clears first so totals from an earlier simulation do not carry over, then gives every enemy
	/// from EnemyManager a zero entry.
	/// </summary>
	public void ResetDamageStack()
	{
		m_SimTargetDic.Clear();
		
		Enemy[] enemies = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
		foreach (Enemy enemy in enemies)
		{
			m_SimTargetDic.Add(enemy, 0);
		}
	}

	/// <summary>
	/// Resolves the index through EnemyManager and adds to that enemy's total, e.g. hits of 300 and
	/// 500 on the same index give 800; an unknown index or an unregistered enemy is ignored.
	/// </summary>
	public void SetDamageStack(int index, int damage)
	{
		Enemy target = EL_Singleton<EnemyManager>.GetInstance().GetEnemy(index);
		if(target != null && m_SimTargetDic.ContainsKey(target))
		{
			m_SimTargetDic[target] += damage;
		}
	}

	public void PutDamageStackLog()
	{
		foreach (Enemy target in m_SimTargetDic.Keys)
		{
		}
	}
	
	/// <summary>
	/// Dead cards (hp 0 or less) take no further damage. The third argument is whether the card is
	/// absent from m_ReraiseList, and a reported revive adds it, so later calls in the same
	/// simulation pass false.
	/// </summary>
	private void SimulateDamage(Card card, CardStatus status, int damage)
	{
		bool isReraise = false;
		if (status.hp > 0)
		{
			status.hp = card.SimulateDamagedValue(status.hp, damage, !m_ReraiseList.Contains(card), out isReraise);
			if (isReraise)
			{
				m_ReraiseList.Add(card);
			}
		}
	}
	
	/// <summary>
	/// Dead cards are not healed, zero does nothing, and a negative value is routed to
	/// SimulateDamage by magnitude. Positive recovery is capped at max HP, e.g. hp 900, max 1000,
	/// recover 250 gives 1000.
	/// </summary>
	private void SimulateRecover(Card card, CardStatus status, int recover)
	{
		if (status.hp <= 0)
		{
			return;
		}
		if (recover == 0)
		{
			return;
		}
		if (recover < 0)
		{
			// ダメージ扱い
			SimulateDamage(card, status, Mathf.Abs(recover));
			return;
		}
		status.hp += recover;
		if (status.hp > card.GetMaxHP())
		{
			status.hp = card.GetMaxHP();
		}
	}

	/// <summary>
	/// Runs its stages in a fixed order because attacks read the hp and attack-up values the
	/// earlier stages produce: status setup with panel recovery, legend recovery, answer skills,
	/// support effects, then attacks. It does not call ResetDamageStack itself.
	/// </summary>
	public Damage[] SimulateAttack(bool isValidAS, int comboNum, QuizData quizData)
	{
		List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetActiveCardList(quizData.attr);
		CardStatus[] statuses = new CardStatus[cardList.Count];
		List<Damage> damageInfo = new List<Damage>();
		// One flag per card, seeded with isValidAS and replaced by CanInvokeAnswerSkill only when
		// isValidAS is true; otherwise every card stays false.
		List<bool> isValidASs = new List<bool>();

		// Revives recorded by a previous simulation must not block revives in this one.
		m_ReraiseList.Clear();

		// ステータス初期化
		for (int i = 0; i < cardList.Count; i++)
		{
			Card card = cardList[i];
			CardStatus status = new CardStatus();
			status.hp = (int)card.param.currentHp;

			// Copied so MakeFinalDamageInfoList can advance the seed per hit without writing back
			// to the card.
			status.seed= card.attackSeed;
			// Defaults for a card without a valid answer skill: one attack against one target.
			status.attackType = Card.AttackType.Single;
			status.attackNum = 1;
			status.targetCount = 1;
			status.attackTargetDamping = SkillData.TargetDamping.TargetCount;

			isValidASs.Add(isValidAS);

			card.ResetSimulatedGutsCount();
			
			// スペシャルパネル(回復だけ)
			if (quizData.spPanelTypes.Contains(SPECIAL_PANEL_RECOVER))
			{
				int spPanelRecover = 0;
				// TryGetValue leaves 0 when the key is missing, which skips recovery below.
				quizData.spPanelRatioValueDic.TryGetValue(SPECIAL_PANEL_RECOVER, out spPanelRecover);
				if (spPanelRecover > 0)
				{
					int ratioType = 0;
					quizData.spPanelRatioTypeDic.TryGetValue(SPECIAL_PANEL_RECOVER, out ratioType);
					if (ratioType == RATIO_TYPE_RATE)
					{
						// 割合回復
						spPanelRecover = (int)card.param.health * spPanelRecover / 100;
					}
					spPanelRecover = card.GetRecoverValueWithBuff(spPanelRecover, true);
					SimulateRecover(card, status, spPanelRecover);
				}
			}
			statuses[i] = status;
		}
		
		
			// 全体回復効果含む攻撃後スキル
		List<SkillData> aliveAdvancedAwakeSkillList = EL_Singleton<DeckManager>.GetInstance().GetReservedLegendSkillDataList();
			foreach(SkillData advancedAwakeSkillData in aliveAdvancedAwakeSkillList)
			{
				if((SkillData.AwakeType)advancedAwakeSkillData.type != SkillData.AwakeType.LegendAttackUpRecover)
				{
					continue;
				}

				int attr = 0;
				int value = 0;
				int rate = 0;
				int percentage = 0;

				EL_Singleton<DeckManager>.GetInstance().CalculateRecoverAdvancedAwakeSkill(
					advancedAwakeSkillData, out attr, out value, out rate, out percentage);
				for (int i = 0; i < cardList.Count; i++)
				{
					Card card = cardList[i];
					CardStatus status = statuses[i];
				
					if (Utils.IsContainAttrBit(attr, Utils.ConvertAttrIndexToBit(card.param.attr)))
					{
						int recover = value;
						if (rate == RATIO_TYPE_RATE)
						{
							// 割合回復
							recover = (int)card.param.health * recover / 100;
						}
						// BufManager効果を適用
						recover = card.GetRecoverValueWithBuff(recover, true);

						SimulateRecover(card, status, recover);
					}
				}
			}


			if (isValidAS)
			{
				// Passed by ref through every card, so one card's CanInvokeAnswerSkill can change
				// the value the next card receives, while comboNum itself is passed unchanged.
				int calcComboNum = comboNum;
				for (int i = 0; i < cardList.Count; i++)
				{
					Card card = cardList[i];
					CardStatus status = statuses[i];

					isValidASs[i] = card.CanInvokeAnswerSkill(comboNum, ref calcComboNum);
					if (isValidASs[i])
					{
						float atkUpPercentage = 0;
						int atkUpValue = 0;
						Card.AttackType attackType = Card.AttackType.Single;
						int attackNum = 1;
						int targetCount = 1;
						SkillData.TargetDamping attackTargetDamping = SkillData.TargetDamping.None;
						
						card.CalculateAnswerSkillParams(out atkUpPercentage, out atkUpValue, out attackType, out attackNum,
			                                            out targetCount, out attackTargetDamping);
						
						// Attack-up values are added onto the zeros of the fresh status, while the
						// attack shape is replaced outright by this card's answer skill.
						status.atkUpValueAS += atkUpValue;
						status.atkUpPercentageAS += atkUpPercentage;
						status.attackType = attackType;
						status.attackNum = attackNum;
						status.targetCount = targetCount;
						status.attackTargetDamping = attackTargetDamping;
					}
				}

				// Separate pass so every card's own answer skill is set before support effects add
				// onto any card's status, whichever list position the support card has.
				for (int i = 0; i < cardList.Count; i++)
				{
					Card card = cardList[i];
					CardStatus status = statuses[i];
					
					if(!isValidASs[i])
					{
						continue;
					}
					
					float supportRangeAttackUp;
					int supportRangeAttackValue;
					int supportRangeHealRate;
					int supportRangeHealValue;
					int supportRangeHealSubAttrValue;
					int supportRangeHealRangeType;
					int supportRangeAttackAttr;
					int[] supportRangeBreed;
					int supportRangeBreedAttackValue;
					float supportRangeBreedAttackPercent;
					int supportRangeBreedHealValue;
					int supportRangeHealAttr;
					int supportRangeHealSubAttr;
					int supportGuardAttr;
					int supportGuardParamType;
					int supportGuardParam;
					int supportGutsUpAttr;
					float supportGutsUpPercentage;
					int supportGutsUpValue;
					int supportGutsUpSubAttr;
					float partSupportGutsUpPercentage;
					int partSupportGutsUpValue;
					
					// One call returns every support value of this card for the given combo count;
					// the branches below apply them to the party.
					card.CalculateSupportAnswerSkillParam(comboNum, out supportRangeAttackUp, out supportRangeAttackValue,
					                                      out supportRangeHealRate, out supportRangeHealValue, 
					                                      out supportRangeHealSubAttrValue, out supportRangeHealRangeType, out supportRangeAttackAttr,
					                                      out supportRangeBreed, out supportRangeBreedAttackValue, out supportRangeBreedAttackPercent,
					                                      out supportRangeBreedHealValue, out supportRangeHealAttr, out supportRangeHealSubAttr, out supportGuardAttr,
					                                      out supportGuardParamType, out supportGuardParam, out supportGutsUpAttr,
					                                      out supportGutsUpPercentage, out supportGutsUpValue, out supportGutsUpSubAttr, 
					                                      out partSupportGutsUpPercentage, out partSupportGutsUpValue);

					// パーティ攻撃レンジUP
					if (supportRangeAttackUp > 0 || supportRangeAttackValue > 0 ||
						supportRangeBreedAttackValue > 0 || supportRangeBreedAttackPercent > 0)
					{
						// Attack bonuses are applied only for party range; other range types add
						// nothing here.
						if (supportRangeHealRangeType == RANGE_PARTY)
						{
							for (int j = 0; j < cardList.Count; j++)
							{
								Card supportCard = cardList[j];
								CardStatus supportStatus = statuses[j];
								// A card matching the attribute mask gets the base bonus and, at
								// most once because of the break, the breed bonus when its breed
								// number is in the list.
								if (Utils.IsContainAttrBit(supportRangeAttackAttr, 1 << supportCard.param.attr))
								{
									supportStatus.atkUpPercentageAS += supportRangeAttackUp;
									supportStatus.atkUpValueAS += supportRangeAttackValue;
									
									if(supportRangeBreed != null && supportRangeBreed.Length > 0)
									{
										foreach(int targetBreed in supportRangeBreed)
										{
											if(targetBreed == supportCard.param.breedNum)
											{
												supportStatus.atkUpPercentageAS += supportRangeBreedAttackPercent;
												supportStatus.atkUpValueAS += supportRangeBreedAttackValue;
												break;
											}
										}
							 		}
								}
							}
						}
					}

					// 属性指定で攻撃UP
					if(supportGutsUpAttr != 0)
					{
						for (int j = 0; j < cardList.Count; j++)
						{
							Card supportCard = cardList[j];
							CardStatus supportStatus = statuses[j];
							if(card.state != Card.State.DEAD && (supportGutsUpAttr & (1 << supportCard.param.attr)) != 0)
							{
								supportStatus.atkUpPercentageAS += supportGutsUpPercentage;
								supportStatus.atkUpValueAS += supportGutsUpValue;
								
								if((supportGutsUpSubAttr & (1 << supportCard.param.GetSubAttribute())) != 0)
								{
									supportStatus.atkUpPercentageAS += partSupportGutsUpPercentage;
									supportStatus.atkUpValueAS += partSupportGutsUpValue;
								}
							}
						}
					}
					
					// HP回復
					if(supportRangeHealValue > 0 && supportRangeBreedHealValue > 0 && supportRangeBreed != null)
					{
						if (supportRangeHealRangeType == RANGE_PARTY)
						{
							for (int j = 0; j < cardList.Count; j++)
							{
								Card healCard = cardList[j];
								CardStatus healStatus = statuses[j];
								if (Utils.IsContainAttrBit(supportRangeHealAttr, Utils.ConvertAttrIndexToBit(healCard.param.attr)))
								{
									int recover = supportRangeHealValue;
									// The breed bonus is added before the rate conversion, e.g.
									// value 10, breed bonus 5, health 3000 gives 3000 * 15 / 100 =
									// 450.
									if(EL_Singleton<DeckManager>.I.CheckBreedContains(supportRangeBreed, healCard.param.breedNum))
									{
										recover += supportRangeBreedHealValue;
									}
									if (supportRangeHealRate == RATIO_TYPE_RATE)
									{
										// 割合回復
										recover = (int)healCard.param.health * recover / 100;
									}
									// BufManager効果を適用
									recover = card.GetRecoverValueWithBuff(recover, true);

									SimulateRecover(healCard, healStatus, recover);
								}
							}
						}
					}
					else if (supportRangeHealValue > 0 && supportRangeHealSubAttrValue > 0 && supportRangeHealSubAttr != -1)
					{
						if (supportRangeHealRangeType == RANGE_PARTY)
						{
							// サブ属性が一致したら追加回復
							for (int j = 0; j < cardList.Count; j++)
							{
								Card healCard = cardList[j];
								CardStatus healStatus = statuses[j];
								
								if (Utils.ContainsAttr(supportRangeHealAttr, healCard.param.attr))
								{
									int recover = supportRangeHealValue;
									// The bonus needs the healed card to have a sub-attribute
									// whose bit is in the mask.
									if (healCard.param.HasSubAttribute && ((1 << healCard.param.GetSubAttribute()) & supportRangeHealSubAttr) > 0)
									{
										recover += supportRangeHealSubAttrValue;
									}
									if (supportRangeHealRate == RATIO_TYPE_RATE)
									{
										// 割合回復
										recover = (int)healCard.param.health * recover / 100;
									}
									SimulateRecover(healCard, healStatus, recover);
								}
							}
						}
					}
					else if (supportRangeHealValue > 0)
					{
						// Self range heals only the skill owner; party range heals each card whose
						// main attribute is in the heal mask, using that card's own buff
						// adjustment.
						if (supportRangeHealRangeType == RANGE_SELF)
						{
							// 回復対象が自分
							int recover = supportRangeHealValue;
							if (supportRangeHealRate == RATIO_TYPE_RATE)
							{
								// 割合回復
								recover = (int)card.param.health * recover / 100;
							}
							// BufManager効果を適用
							recover = card.GetRecoverValueWithBuff(recover, true);

							SimulateRecover(card, status, recover);
						}
						else if (supportRangeHealRangeType == RANGE_PARTY)
						{
							// 回復対象が属性指定
							for (int j = 0; j < cardList.Count; j++)
							{
								Card healCard = cardList[j];
								CardStatus healStatus = statuses[j];
								if (Utils.IsContainAttrBit(supportRangeHealAttr, Utils.ConvertAttrIndexToBit(healCard.param.attr)))
								{
									int recover = supportRangeHealValue;
									if (supportRangeHealRate == RATIO_TYPE_RATE)
									{
										// 割合回復
										recover = (int)healCard.param.health * recover / 100;
									}
									// BufManager効果を適用
									recover = healCard.GetRecoverValueWithBuff(recover, true);

									SimulateRecover(healCard, healStatus, recover);
								}
							}
						}
					}
					
					// パーティ無敵
					if(supportGuardAttr != 0)
					{
						if (supportRangeHealRangeType == RANGE_SELF)
						{
							// 自分対象
							status.guardAttr = supportGuardAttr;
							status.guardParamType = supportGuardParamType;
							status.guardParam = supportGuardParam;
						}
						else if (supportRangeHealRangeType == RANGE_PARTY)
						{
							// パーティに付与
							for (int j = 0; j < cardList.Count; j++)
							{
								CardStatus supportStatus = statuses[j];
								supportStatus.guardAttr = supportGuardAttr;
								supportStatus.guardParamType = supportGuardParamType;
								supportStatus.guardParam = supportGuardParam;
							}
						}
					}
				}
			}

			// Each card attacks attackNum times with its main attribute, or its sub-attribute when
			// the panel type is sub-only, then attackNum more times with the other attribute if it
			// has one; e.g. attackNum 2 with a sub-attribute makes 4 calls.
			for (int i = 0; i < cardList.Count; i++)
			{
				Card card = cardList[i];
				CardStatus status = statuses[i];
				
				for (int j = 0; j < status.attackNum; j++)
				{
					int attackAttr = card.GetAttr();
					if (card.HasSubAttr() && card.IsPanelTypeSubOnly)
					{
						attackAttr = card.GetSubAttr();
					}

					Damage[] damages = MakeFinalDamageInfoList(card, status, isValidASs[i], comboNum, attackAttr);
					damageInfo.AddRange(damages);
				}

				// メインとサブに属性が入っている場合は、サブ属性も攻撃する
				if (card.HasSubAttr())
				{
					for (int j = 0; j < status.attackNum; j++)
					{
						int attackAttr = card.GetSubAttr();
						if (card.IsPanelTypeSubOnly)
						{
							attackAttr = card.GetAttr();
						}
					
						Damage[] damages =  MakeFinalDamageInfoList(card, status, isValidASs[i], comboNum, attackAttr);
						damageInfo.AddRange(damages);
					}
				}
				// シミュの時だけ呼んでおく
				card.ResetDamageSimulateAttr();
			}

		return damageInfo.ToArray();
	}

	/// <summary>
	/// Chooses this attack's targets, then computes one Damage per target, advancing the status
	/// seed and the damage table for each hit.
	/// </summary>
	private Damage[] MakeFinalDamageInfoList(Card card, CardStatus status, bool isValidAS, int comboNum, int finalAttr)
	{
		int attackCount = status.targetCount;
		List<Enemy> targetList = new List<Enemy>();

		// 最終的な攻撃属性で攻撃タイプを調べなければならないので、状態を保持しておく
		if(status.attackType == Card.AttackType.All)
		{
			// すでに必殺している敵は検索対象外にする
			Enemy[] aliveEnemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
			foreach (Enemy enemy in aliveEnemys)
			{
				if(enemy == null || enemy.param == null)
				{
					continue;
				}
				if(m_SimTargetDic.ContainsKey(enemy) && ( enemy.param.currentHp - m_SimTargetDic[enemy]) <= 0 )
				{
					continue;
				}
				
				targetList.Add(enemy);
			}

			// attackCount is passed to CalculateFinalDamage: 1 when damping is None, otherwise the
			// number of remaining targets.
			if(status.attackTargetDamping == SkillData.TargetDamping.None)
			{
				attackCount = 1;
			}
			else
			{
				attackCount = targetList.Count;
			}
		}
		else
		{
			// Single target: the attribute is set so SelectFinalTarget can use it together with
			// the damage table; with no result, the first enemy slot is used.
			card.SetDamageSimulateAttr(finalAttr);
			Enemy target = card.SelectFinalTarget(finalAttr, m_SimTargetDic);

			if (target == null)
			{
				target = EL_Singleton<EnemyManager>.I.enemys[0];
			}

			// 本当は攻撃処理の最後で呼んだ方がいいが…
			card.ResetDamageSimulateAttr();
			
			targetList.Add(target);
		}

		// 攻撃する敵がいたら攻撃UPを反映
		if (targetList.Count > 0)
		{
			// シミュレーション用の攻撃UPを適用
			card.ApplyAttackUpBuff();
		}

		List<Damage> damageInfo = new List<Damage>();
		// A dead card returns before any seed change or stacking.
		if (status.hp <= 0)
		{
			// 死んでたら攻撃しないので、空のまま返す
			return damageInfo.ToArray();
		}
		
		foreach(Enemy target in targetList)
		{
			// CalculateFinalDamage may move the seed by ref, but afterwards it is set to the old
			// value plus one, so each hit advances it by exactly one, e.g. 40 becomes 41.
			int tmpSeed = status.seed;
			Damage damage = new Damage();
			int tmpDamage = card.CalculateFinalDamage(target, isValidAS, comboNum, status.hp, attackCount, 
			                                          status.atkUpPercentageAS,
			                                          status.atkUpValueAS,
			                                          ref status.seed,
			                                          finalAttr);
			// シミュレーションで取得したシードと揃えるために…
			status.seed = ++tmpSeed;

			Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
			card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
			damage.attr		= finalAttr;				// 属性
			// The critical flag is read after CalculateFinalDamage has run for this hit.
			damage.damage	= target.FixDamageWithBuff(tmpDamage, damage.attr, card.IsCriticalHit, damageUpParam, false);	// ダメージ
		
			damage.card_id	= card.param.id;			// カードID
			damage.index	= EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(target);	// ターゲット
			if (target.param != null)
			{
				damage.enemyId	= target.param.id;		// 敵ID
			}
			damageInfo.Add(damage);
			// Stacked right away so the remaining hits and cards see this enemy's projected HP.
			SetDamageStack(damage.index, damage.damage);
			card.AddSimulatedTargetList(finalAttr, target, card.IsGambleMissAttack);
		}
        return damageInfo.ToArray();
	}

	/// <summary>
	/// All-target lists every non-null enemy except part objects whose IsDeathContruct is true,
	/// without consulting the damage table; single target asks SelectFinalTarget with no table and
	/// falls back to the first enemy slot.
	/// </summary>
	private List<Enemy> MakeSSTargetList(Card card, int attackAttr, bool isAttackAll)
	{
		List<Enemy> targets = new List<Enemy>();

		if (isAttackAll)
		{
			Enemy[] enemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
			foreach (Enemy enemy in enemys)
			{
				if (enemy == null)
				{
					continue;
				}
				if (enemy.IsPartsObject && enemy.IsDeathContruct())
				{
					continue;
				}
				
				targets.Add(enemy);
			}
		}
		else
		{
			Enemy target =  card.SelectFinalTarget(attackAttr, null);
			
			if (target == null)
			{
				target = EL_Singleton<EnemyManager>.I.enemys[0];
			}
			targets.Add(target);
		}

		return targets;
	}

	/// <summary>
	/// Each target gets Random.seed set to spAtkSeed plus its position in the list, so a card's
	/// rolls repeat for the same seed; this changes Unity's global random state. Results are not
	/// added to the damage table, and skill types without a case return an empty array.
	/// </summary>
	public Damage[] SimulateSSAttack(Card card, int comboNum, SkillData skillData)
	{
		List<Damage> damageInfo = new List<Damage>();

		bool isAttackAll = skillData.target == TARGET_ALL;

		// 攻撃対象一覧取得
		List<Enemy> targets = MakeSSTargetList(card, card.GetAttr(), isAttackAll);

		switch((SkillData.Type)skillData.type)
		{
		case SkillData.Type.Attack:
		case SkillData.Type.HPReduceAttack:
		case SkillData.Type.NonAttrAttack:
		case SkillData.Type.ChainSlashAll:
			{
				/// 属性ダメージ
				int tmpSeed = card.spAtkSeed;
				foreach(Enemy target in targets)
				{
					Random.seed = tmpSeed;
					SkillData.ContructParam ssparam= new SkillData.ContructParam();
					ssparam.type = (SkillData.Type)skillData.type;
					card.GetAttackUpBuff(out ssparam.percentageUp, out ssparam.valueUp);

					if(skillData.paramType == PARAM_ADV_ATTACK)
					{
						ssparam.damage = card.CalcFinalAdvAttack();
						// param is a percentage of attack, e.g. 250 adds (250 - 100) / 100 = 1.5
						// to percentageUp.
						ssparam.percentageUp += (skillData.param - 100) / 100.0f;
					}
					else if(skillData.paramType == PARAM_PLAIN)
					{
						ssparam.damage = skillData.param;
					}

					ssparam.SetupAttributeBySkillData(skillData);

					float rnd = Random.Range(0.9f, 1.1f);
					int tmpdmg = Utils.CalculateSSDamage(ssparam.damage, ssparam.percentageUp, ssparam.valueUp,
					                                            ssparam.attr, target.param.attr, comboNum, rnd, ssparam.type);

					Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
					card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);

					Damage damage = new Damage();
					// NonAttrAttack uses its own enemy-side fix method; every other type in this
					// case uses FixDamageWithBuff.
					if (skillData.type == (int) SkillData.Type.NonAttrAttack)
					{
						damage.damage	= target.FixDamageWithBuffForNonAttrAttack(tmpdmg, ssparam.attr, false, damageUpParam, false);	// ダメージ
					}
					else
					{
						damage.damage	= target.FixDamageWithBuff(tmpdmg, ssparam.attr, false, damageUpParam, false);	// ダメージ
					}
					damage.attr		= ssparam.attr;				// 属性
					
					damage.index	= EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(target);	// ターゲット
					if (target.param != null)
					{
						damage.enemyId	= target.param.id;		// 敵ID
					}
					damageInfo.Add(damage);
					tmpSeed++;
				}
			}
			break;
		case SkillData.Type.DelayAttack:
		case SkillData.Type.BreakAttack:
			{
				int tmpSeed = card.spAtkSeed;
				foreach(Enemy target in targets)
				{
					Random.seed = tmpSeed;
					SkillData.ContructParam ssparam= new SkillData.ContructParam();
					ssparam.type = (SkillData.Type)skillData.type;
					card.GetAttackUpBuff(out ssparam.percentageUp, out ssparam.valueUp);

					if(skillData.paramType == PARAM_ADV_ATTACK)
					{
						ssparam.damage = card.CalcFinalAdvAttack();
						// Delay and break attacks take their damage from param2; the base
						// calculation uses the card's attribute while the enemy fix uses the skill
						// attribute.
						ssparam.percentageUp += (skillData.param2 - 100) / 100.0f;
					}
					else if(skillData.paramType == PARAM_PLAIN)
					{
						ssparam.damage = skillData.param2;
					}
					
					ssparam.SetupAttributeBySkillData(skillData);
					
					float rnd = Random.Range(0.9f, 1.1f);

					int tmpdmg = Utils.CalculateSSDamage(ssparam.damage, ssparam.percentageUp, ssparam.valueUp,
					                                            card.param.attr, target.param.attr, comboNum, rnd, ssparam.type);

					Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
					card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);

					Damage damage = new Damage();
					damage.damage	= target.FixDamageWithBuff(tmpdmg, ssparam.attr, false, damageUpParam, false);	// ダメージ
					damage.attr		= ssparam.attr;				// 属性

					damage.index	= EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(target);	// ターゲット
					if (target.param != null)
					{
						damage.enemyId	= target.param.id;		// 敵ID
					}
					damageInfo.Add(damage);
					tmpSeed++;
				}
			}
			break;
		case SkillData.Type.ReduceReboundAttack :
		case SkillData.Type.PartyHPReduceAttack:
			{
				/// 全員攻撃
				/// 全員の属性ダメージ
				/// [属性threshold, 任意ダメージ*人数]
				int tmpSeed = card.spAtkSeed;
				// Counted once before the loop; both param types multiply by it, e.g. param 80
				// with 4 alive gives 0.8 * 4 = 3.2 added to percentageUp.
				int count = EL_Singleton<DeckManager>.GetInstance().CalcNumAliveCharacter();
				foreach(Enemy target in targets)
				{
					Random.seed = tmpSeed;
					SkillData.ContructParam ssparam = new SkillData.ContructParam();
					ssparam.type = (SkillData.Type)skillData.type;
					card.GetAttackUpBuff(out ssparam.percentageUp, out ssparam.valueUp);

					if(skillData.paramType == PARAM_ADV_ATTACK)
					{
						ssparam.damage = card.CalcFinalAdvAttack();
						int param = skillData.param;
						
						// damage = param1 * param2 (人数) 最初から人数分乗算する
						float param_f = param / 100.0f;
						param_f *= count;
						ssparam.percentageUp += param_f;
					}
					else if(skillData.paramType == PARAM_PLAIN)
					{
						// Plain damage is param times the count, with 1 added to percentageUp.
						ssparam.damage = skillData.param * count;
						ssparam.percentageUp += 1;
					}

					ssparam.SetupAttributeBySkillData(skillData);
					
					float rnd = Random.Range(0.9f, 1.1f);
					// Sets the field on the card object itself before the damage calculation.
					card.targetCount = 1;		// 一時的に全体攻撃フラグを外す
					int tmpdmg = Utils.CalculateSSDamage(ssparam.damage, ssparam.percentageUp, ssparam.valueUp,
					                                            card.param.attr, target.param.attr, comboNum, rnd, ssparam.type);

					Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
					card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);

					Damage damage = new Damage();
					damage.damage	= target.FixDamageWithBuff(tmpdmg, ssparam.attr, false, damageUpParam, false);	// ダメージ
					damage.attr		= ssparam.attr;				// 属性
					damage.index	= EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(target);	// ターゲット
					if (target.param != null)
					{
						damage.enemyId	= target.param.id;		// 敵ID
					}
					damageInfo.Add(damage);
					tmpSeed++;
				}
			}
			break;
		case SkillData.Type.PercentageAttack:
			{
				int tmpSeed = card.spAtkSeed;
				// 現在のHPxパラメータ%のダメージ
				foreach(Enemy target in targets)
				{
					Random.seed = tmpSeed;
					// Damage is a share of the enemy's current HP, capped when a base exists, e.g.
					// HP 50000 and param 10 give 5000, and a base of 300 caps it at 3000. The
					// result is truncated, has attribute -1, and uses no random roll or buffs.
					float damage = (float)target.param.currentHp * (float)skillData.param / 100.0f;
					
					int dmgBase = EL_Singleton<QuizManager>.GetInstance().GetPercentageAttackBaseValue();
					if (dmgBase > 0)
					{
						float maxDamage = dmgBase * skillData.param;
						damage = Mathf.Min(damage, maxDamage);
					}

					Damage dmgData = new Damage();
					
					dmgData.damage	= (int) damage;					// ダメージ
					dmgData.attr	= -1;							// 属性
					dmgData.index	= EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(target);	// ターゲット
					if (target.param != null)
					{
						dmgData.enemyId	= target.param.id;			// 敵ID
					}
					
					damageInfo.Add(dmgData);
					tmpSeed++;
				}
			}
			break;
		case SkillData.Type.EffectiveAttack:
			{
				int tmpSeed = card.spAtkSeed;
				int attributeBits = skillData.MakeAttributeBit();
				foreach(Enemy target in targets)
				{
					Random.seed = tmpSeed;
					SkillData.ContructParam ssparam = new SkillData.ContructParam();
					ssparam.type = (SkillData.Type)skillData.type;
					card.GetAttackUpBuff(out ssparam.percentageUp, out ssparam.valueUp);
					ssparam.SetupAttributeBySkillData(skillData);
					// The target is effective when its attribute bit is in the skill's attribute
					// bits; that picks param, otherwise param2, and ADV_ATTACK adds the full value
					// / 100 with no 100 subtracted.
					bool isEffective = ((attributeBits & (1 << target.param.attr)) > 0);
					int param = isEffective ?  skillData.param : skillData.param2;		// 有利属性だったらparam1, それ以外はparam2
					if(skillData.paramType == PARAM_ADV_ATTACK)
					{
						ssparam.damage = card.CalcFinalAdvAttack();
						ssparam.percentageUp += param / 100.0f;
					}
					else if(skillData.paramType == PARAM_PLAIN)
					{
						ssparam.damage = param;
					}
					
					
					float rnd = Random.Range(0.9f, 1.1f);
					// 属性はスキル発動者に依存なので先にここでやっとく
					int skill_attr = card.param.attr;
					// Uses the card's attribute unless fire, water and thunder are all unset, then
					// dark takes priority over light, e.g. a skill with only dark and light flags
					// attacks as dark.
					if(skillData.fire == 0 && skillData.water == 0 && skillData.thunder == 0)
					{
						if(skillData.dark != 0)
						{
							// スキル属性は闇
							skill_attr = ATTR_DARK;
						}
						else if(skillData.light != 0)
						{
							// スキル属性は光
							skill_attr = ATTR_LIGHT;
						}
					}
					
					int tmpdmg = Utils.CalculateSSDamage(ssparam.damage, ssparam.percentageUp,
					                                     ssparam.valueUp, skill_attr, target.param.attr, comboNum, rnd, ssparam.type);

					Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
					card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);

					Damage damage = new Damage();
					damage.damage	= target.FixDamageWithBuff(tmpdmg, skill_attr, false, damageUpParam,  false);	// ダメージ
					damage.attr		= skill_attr;				// 属性
					
					damage.index	= EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(target);	// ターゲット
					if (target.param != null)
					{
						damage.enemyId	= target.param.id;		// 敵ID
					}
					damageInfo.Add(damage);
					tmpSeed++;
				}
			}
			break;
		case SkillData.Type.ReboundAttack :
		case SkillData.Type.WeakenAttack :
		{
			int tmpSeed = card.spAtkSeed;
			// カードの属性でダメージ
			foreach(Enemy target in targets)
			{
				Random.seed = tmpSeed;
				SkillData.ContructParam ssparam = new SkillData.ContructParam();
				ssparam.type = (SkillData.Type)skillData.type;
				card.GetAttackUpBuff(out ssparam.percentageUp, out ssparam.valueUp);
				ssparam.SetupAttributeBySkillData(skillData);

				if(skillData.paramType == PARAM_ADV_ATTACK)
				{
					ssparam.damage = card.CalcFinalAdvAttack();
					ssparam.percentageUp += (skillData.param - 100) / 100.0f;
				}
				else if(skillData.paramType == PARAM_PLAIN)
				{
					ssparam.damage = skillData.param;
				}

				float rnd = Random.Range(0.9f, 1.1f);
				int tmpdmg = Utils.CalculateSSDamage(ssparam.damage, ssparam.percentageUp, ssparam.valueUp,
				                                     card.param.attr, target.param.attr, comboNum, rnd, ssparam.type);

				Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
				card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);

				Damage damage = new Damage();
				// Both the base calculation and the enemy fix use the card's own attribute.
				damage.damage	= target.FixDamageWithBuff(tmpdmg, card.param.attr, false, damageUpParam, false);	// ダメージ
				damage.attr		= card.param.attr;				// 属性

				damage.index	= EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(target);	// ターゲット
				if (target.param != null)
				{
					damage.enemyId	= target.param.id;		// 敵ID
				}
				damageInfo.Add(damage);
				tmpSeed++;
			}
		}
			break;
		case SkillData.Type.FLDAttack :
			{
				int tmpSeed = card.spAtkSeed;
				foreach(Enemy target in targets)
				{
					Random.seed = tmpSeed;
					SkillData.ContructParam param = new SkillData.ContructParam();
					param.type = (SkillData.Type)skillData.type;
					card.GetAttackUpBuff(out param.percentageUp, out param.valueUp);
					if(skillData.paramType == PARAM_ADV_ATTACK)
					{
						param.damage = card.CalcFinalAdvAttack();
						// The full param / 100 is added here, with no 100 subtracted.
						param.percentageUp += (skillData.param / 100.0f);
					}
					else if(skillData.paramType == PARAM_PLAIN)
					{
						param.damage = skillData.param;
					}
					
					param.SetupAttributeBySkillData(skillData);
					
					
					float rnd = Random.Range(0.9f, 1.1f);
					int tmpdmg = Utils.CalculateSSDamage(param.damage, param.percentageUp, param.valueUp,
					                                            param.attr, target.param.attr, comboNum, rnd, param.type);

					Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
					card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);

					Damage damage = new Damage();
					damage.damage	= target.FixDamageWithBuff(tmpdmg, param.attr, false, damageUpParam,  false);	// ダメージ
					damage.attr		= param.attr;		// 属性
					damage.index	= EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(target);	// ターゲット
					if (target.param != null)
					{
						damage.enemyId	= target.param.id;		// 敵ID
					}
					damageInfo.Add(damage);

					tmpSeed++;
				}
			}
			break;
		}
		return damageInfo.ToArray();
	}
	
	// シミュレートのみ、攻撃は行わない
	// 戻り値 0: ダメージ 1: バフ加算値 2: ダメージアップ率 3: ダメージアップ値
	public int[] SimulateFLDAttackDamageValue(Card _card, SkillData skillData)
	{
		int[] ret = new int[4];
		int buffAddVal = 0;
		float buffAddRate = 0;
		_card.GetAttackUpBuff(out buffAddRate, out buffAddVal);
		int basepow = _card.CalcFinalAdvAttack();
        int attack = basepow;
		buffAddRate = skillData.param2 / 100.0f + buffAddRate;
		// Truncated growth from param2 and the buff rate, e.g. base 1000, param2 150, rate 0.2
		// gives 1000 + 1700 = 2700; combo 10 then adds 270 for 2970.
		attack = basepow + (int)(basepow * buffAddRate);
		attack += (int)(attack * (EL_Singleton<QuestManager>.GetInstance().comboNum * 0.01f));

		Card.DamageUpParam damageUpParam = new Card.DamageUpParam();
		_card.CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
		
		ret[0] = attack;
		ret[1] = buffAddVal;
		ret[2] = damageUpParam.damageUpRate;
		ret[3] = damageUpParam.damageUpValue;
		return ret;
	}
}
