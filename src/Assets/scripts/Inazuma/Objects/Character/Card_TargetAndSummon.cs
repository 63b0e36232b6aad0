/*
 * Works out this card's attack damage, chooses which enemy it hits, and stages the summon, cut-in
 * and skill-gauge effects on the card's 3D body. GetFinalTarget starts from the forced or manual
 * target. When that cannot be used, it builds a candidate list and narrows it through a chain of
 * Check steps that begins at GetKillList. GetKillList runs CalculateFinalDamage for each candidate
 * and restores attackSeed afterwards, so simulating the hits does not use up the real attack's
 * random sequence. CalculateFinalDamage swaps Unity's global random seed for the caller's seed
 * while it rolls, and hands the advanced seed back through its ref parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Quiz;

public partial class Card : Character {
	/// <summary>
	/// 最終的なダメージ計算
	/// </summary>
	/// <returns></returns>
	public int CalculateFinalDamage( Enemy target, bool isValidAS, int comboNum, int currentHp, int targetCount, float atkUpPercentageAS, int atkUpValueAS, ref int seed, int attackAttr ) {
		// ギャンブルクリティカルかつ、攻撃がミスだったらダメージ0
		if ( HasGambleCritical() && IsMissAttack() ) {
			// A gamble-critical miss returns here, before the seed swap, so the ref seed comes
			// back unchanged and the global seed is never touched.
			return 0;
		}

		// この中でのみ、乱数のseedを固定する。終わったらシステムのseedに戻す。
		int tmpSeed = UnityEngine.Random.seed;
		// From here to the write-back after the rolls, every UnityEngine.Random draw comes from
		// the caller's seed. Two calls with the same seed therefore roll the same numbers. No
		// return statement sits between the swap and the restore, which keeps the global seed from
		// being left replaced.
		UnityEngine.Random.seed = seed;

		int max;
		int c;
		SkillData skillData, asParam;

		// 戦士の覚醒
		if ( isValidAS && param.answerSkillData != null ) {
			// Runs once per entry in m_execAnswerSkillList and moves m_execAnswerSkillIndex
			// forward together with c. ActiveAnswerSkillData is read once on each pass, and the
			// index is reset after the loop.
			max = m_execAnswerSkillList.Count;
			for ( c = 0; c < max; c++, m_execAnswerSkillIndex++ ) {
				skillData = ActiveAnswerSkillData;
				// asParam holds an extra amount that several cases below add to the card's own
				// ASParam values.
				asParam = CalcAnswerSkillParamUp( (SkillData.Type)skillData.type, SkillData.Target.Own, SkillData.TargetDamping.TargetCount );

				switch ( (SkillData.Type)skillData.type ) {
					case SkillData.Type.AttributeCritical: {
						// 相性必殺技
						int attribute = skillData.MakeAttributeBit();
						int atkVal = ASParam + asParam.param;
						// Tests the target's attribute bit in the skill's attribute mask. For
						// example, a target attribute of 2 tests bit value 4.
						if ( ( attribute & ( 1 << target.GetAttr() ) ) != 0 ) {
							if ( skillData.paramType == SkillData.PARAM_PERCENT ) {
								// Percent-type skills add a fraction and flat-type skills add a
								// raw value. With atkVal 30, the percent branch adds 0.3 and the
								// flat branch adds 30.
								atkUpPercentageAS += atkVal / 100.0f;
							} else {
								atkUpValueAS += atkVal;
							}
						}
					}
					break;
					case SkillData.Type.DyingPowerUp: {
						// 火事場覚醒
						if ( skillData.paramType == SkillData.PARAM_PERCENT ) {
							// DyingPowerUp adds ASParam2 here without checking any further
							// condition in this method.
							atkUpPercentageAS += ( ASParam2 / 100.0f );
						} else {
							atkUpValueAS += ASParam2;
						}
					}
					break;
					case SkillData.Type.ComboPowerUp: {
						// コンボ数に応じて攻撃力アップ
						int comboUpThreshold = Mathf.Max( ASParam + asParam.param, 0 );
						// The threshold is clamped at 0, so a negative sum makes the bonus apply
						// at any combo count. With a threshold of 5, a comboNum of 5 already
						// qualifies.
						int comboUpValue = ASParam2 + asParam.param2;

						// ComboNumはAS開始時の値。プレイヤの攻撃でこの値は変わらない（敵からの攻撃、攻撃再で変わる）
						if ( comboNum >= comboUpThreshold ) {
							if ( skillData.paramType == SkillData.PARAM_PERCENT ) {
								atkUpPercentageAS += ( comboUpValue / 100.0f );
							} else {
								atkUpValueAS += comboUpValue;
							}
						}
					}
					break;
					case SkillData.Type.GanbleAttack: {
						int startRatio = ASParam + asParam.param;
						int endRatio = ASParam2 + asParam.param2;
						if ( skillData.paramType == SkillData.PARAM_PERCENT ) {
							// The int overload of Random.Range excludes its upper bound, so start
							// 10 and end 50 roll 10 to 49, which adds 0.10 to 0.49 as a
							// percentage. This draw uses the seeded sequence, so it also shifts
							// the variance roll made after the loop.
							atkUpPercentageAS += UnityEngine.Random.Range( startRatio, endRatio ) / 100.0f;
						} else {
							atkUpValueAS += UnityEngine.Random.Range( startRatio, endRatio );
						}
					}
					break;
					case SkillData.Type.BreedCritical: {
						// 対象種族にのみ有効
						if ( ASParam2 == target.param.breedNum ||
							 ASParam3 == target.param.breedNum || 
							 ASParam4 == target.param.breedNum ) {

							// Any one of the three breed values matching the target's breedNum is
							// enough. Only ASParam plus the bonus is added.
							int atkVal = ASParam + asParam.param;
							if ( skillData.paramType == SkillData.PARAM_PERCENT ) {
								atkUpPercentageAS += atkVal / 100.0f;
							} else {
								atkUpValueAS += atkVal;
							}
						}
					}
					break;
					case SkillData.Type.BreedCriticalExt: {
						// 対象種族が入っていれば有効
						int damageRatio = 0;
						// A breed match adds the first pair of values. Any other breed adds the
						// second pair instead, so this skill always contributes something.
						if ( Array.Exists( skillData.breeds, n => n == target.param.breedNum ) ) {
							damageRatio = ASParam + asParam.param;
						} else {
							damageRatio = ASParam2 + asParam.param2;
						}

						if ( skillData.paramType == SkillData.PARAM_PERCENT ) {
							atkUpPercentageAS += damageRatio / 100.0f;
						} else {
							atkUpValueAS += damageRatio;
						}
					}
					break;
					case SkillData.Type.AttributeAttackUp: {
						int damageRatio = 0;
						bool isSelfAttrExist = false;
						bool isSubAttrExist = false;

						// 自身の属性判定
						int selfAttrBit = skillData.MakeAttributeBit();
						// Worked case with ASParam2 20, ASParam3 30 and ASParam4 50. A
						// main-attribute match alone gives 20 and a sub-attribute match alone
						// gives 30. When both match, the total is 20 + (30 − 20) + (50 − 20) = 50.
						// The higher rates replace ASParam2 rather than stacking on top of it.
						if ( ( selfAttrBit & ( 1 << target.GetAttr() ) ) != 0 ) {
							isSelfAttrExist = true;
							// 基本倍率はareaParamに
							// Param2が自身の属性一致ダメージUP率
							damageRatio += ASParam2;
						}
						// 副属性判定
						int subAttrBit = ASParam;
						// The sub-attribute mask comes from ASParam. It is only tested when the
						// target actually has a sub-attribute.
						if ( target.param.HasSubAttribute && ( subAttrBit & ( 1 << target.param.GetSubAttribute() ) ) != 0 ) {
							isSubAttrExist = true;

							// Param3が副属性ダメージUP率（自身の属性一致時はParam2分を差し引く）
							if ( ASParam3 != 0 ) {
								int addVal = isSelfAttrExist ? ASParam3 - ASParam2 : ASParam3;
								damageRatio += addVal;
							}
						}

						// 自身の属性と副属性が一致するか
						if ( isSelfAttrExist ) {
							// Param4が両属性一致時のダメージUP率（Param2分を差し引く）
							if ( isSubAttrExist ) {
								// When both attributes match but ASParam3 is 0, the sub step adds
								// nothing. The total then becomes 20 + (50 − 20) = 50, the same as
								// when ASParam3 is set.
								if ( ASParam4 != 0 ) {
									int addVal = ASParam4 - ASParam2;
									damageRatio += addVal;
								}
							}
						}

						// ダメージUP加算
						if ( skillData.paramType == SkillData.PARAM_PERCENT ) {
							atkUpPercentageAS += damageRatio / 100.0f;
						} else {
							atkUpValueAS += damageRatio;
						}
					}
					break;
				}
			}

			// Puts the answer-skill index back at the start so the next damage call walks the list
			// from the beginning again.
			ResetAnswerSkillIndex();
		}

		// 攻撃力変動値（殴るたびに変わる）
		float posiNegaValue = UnityEngine.Random.Range( 0.9f, 1.1f );
		// Just before this, a roll of 0.9 to 1.1 was drawn from the seeded sequence as the
		// variance multiplier. The advanced seed is then passed back to the caller and the system
		// seed is restored.
		seed = UnityEngine.Random.seed;
		UnityEngine.Random.seed = tmpSeed;

		// 属性耐性関連
		int fixedVal = 0;
		float fixedPercentage = 0;
		QuizManager quizMng = EL_Singleton<QuizManager>.GetInstance();
		// Attack-up panel values are stored as percentages, so a value of 25 becomes a 0.25 rate.
		fixedPercentage = quizMng.GetCurrentPanelValueMax( (int)SPPANELTYPE.AtkUp, (int)SPPANELPARAMTYPE.Percent ) / 100.0f;
		fixedVal = quizMng.GetCurrentPanelValueMax( (int)SPPANELTYPE.AtkUp, (int)SPPANELPARAMTYPE.Value );

		// 副属性攻撃には副属性ステータスを。
		int attack = baseAttack;
		// An attack using the sub-attribute uses the sub-attribute's base attack in place of the
		// main one.
		if ( param.HasSubAttribute && GetSubAttr() == attackAttr ) {
			attack = subBaseAttack;
		}

		// 計算
		int dmg = Utils.CalculateDamage( attack, targetCount, atkUpPercentageAS, attackUpPercentageSS, atkUpValueAS, attackUpValueSS, attackAttr, target.GetAttr(), comboNum, posiNegaValue, fixedPercentage, fixedVal );

		// クイズの結果です
		var quizMananger = EL_Singleton<QuizManager>.GetInstance();
		bool isMultipleQuiz = quizMananger.GetIsMultipleQuiz();
		if(isMultipleQuiz){
			// The multiple-quiz ratio is applied with floor rounding before the critical
			// multiplier.
			dmg = Mathf.FloorToInt(dmg * quizMananger.GetMultipleQuizFinalAttackRatio() );
		}

		if ( IsCriticalHit ) {
			// criticalDamageRatio is a percentage. A value of 150 turns 1000 damage into 1500.
			float RATIO = EL_Singleton<PlayersStatus>.GetInstance().criticalDamageRatio / 100.0f;
			dmg = Mathf.FloorToInt( dmg * RATIO );
		}

		// 神速の新呼吸の攻撃力倍率が適用されていれば、それも掛ける。
		float asDamageEnhance = GetASDamegeEnhanceEffect();
		// The enhance value adds on top of the damage rather than replacing it. With an enhance of
		// 0.2, 1000 damage becomes 1200.
		if ( asDamageEnhance > 0 ) {
			dmg += Mathf.FloorToInt( dmg * asDamageEnhance );
		}

		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		// 神速のシングルレイドボーナス
		if ( gm.IsSingleRaid() ) {
			// The single-raid ratio is skipped when no QuizManager instance is valid.
			if (EL_Singleton<QuizManager>.IsValid()) {
				dmg = Mathf.FloorToInt( dmg * QuizManager.I.GetSingleRaidCurrentFinalAttackRatio() );
			}
		}

		// 迎撃時はダメージ軽減率百分率を乗算
		if ( EL_Singleton<GameManager>.I.IsDefender() || gm.IsSingle3dBattle() ) {
			// Defender and single 3D battles return here, rounded up by the target's damage rate.
			// They never reach the quest-step event multiplier below.
			return Mathf.CeilToInt( dmg * target.GetDamageRate() );
		}

		// ヘスの天窓
		QuestStepData data = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
		// The quest step's data is read without a null check, while its eventInfo and turn-start
		// data are both null-checked.
		QuestStepEventInfo eventInfo = data.eventInfo;
		if ( eventInfo != null ) {
			TurnStartActionData taData = eventInfo.tnStActData;
			if ( taData != null ) {
				if ( taData.asDamageRate != 0 ) {
					// asDamageRate is an integer multiplier. It is skipped when it is 0, so an
					// unset value does not wipe the damage out.
					dmg *= taData.asDamageRate;
				}
			}
		}

		return dmg;
	}


	/// <summary>
	/// 攻撃対象の取得
	/// </summary>
	/// <returns></returns>
	public Enemy GetFinalTarget( int attackAttr = -1, Dictionary<Enemy, int> stackDic = null, Enemy[] targetList = null ) {
		// 攻撃対象を選択。強制ターゲットするバフを優先し、特になければターゲット選択中のカードを。
		Enemy enemy = manualTarget;
		// isTarget true means automatic selection is still needed. It starts out true whenever the
		// card is not manually targeting.
		bool isTarget = !isTargeting;
		// A sub-attribute attack uses the separate sub-target and its own targeting flag.
		if ( attackAttr != -1 && attackAttr == GetSubAttr() ) {
			enemy = manualSubTarget;
			isTarget = !isSubTargeting;
		}

		EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();

		// EX回転時はギャンブルクリティカルさせない
		bool isEx = state == Card.State.SpecialSkill;

		// ギャンブルクリティカル
		if ( HasGambleCritical() && !isEx && !enemyManager.IsExistProvocationEnemy() ) {
			// The gamble-critical lottery is only drawn outside EX rotation and only when no
			// provoking enemy exists. When it wins, it locks onto a random living enemy and
			// records that enemy in TargetEnemyByGambleCritical.
			bool isPhaseUpCrictical = LotteryEnebleGambleAttack();
			if ( isPhaseUpCrictical ) {
				// 特定の種類の攻撃力が増える
				TargetEnemyByGambleCritical = enemyManager.GetRandomAliveEnemy();
				enemy = TargetEnemyByGambleCritical;
				isTarget = false;
			}
		}

		// A provoking enemy overrides both the manual target and the gamble target chosen above.
		if ( enemyManager.IsExistProvocationEnemy() ) {
			Enemy provocationEnemy = enemyManager.GetProvocationEnemy();
			if ( provocationEnemy != null ) {
				enemy = provocationEnemy;
				isTarget = false;
			}
		}

		// 倒す予定の敵であればそのままパス
		if ( enemy != null && stackDic != null ) {
			// stackDic maps each enemy to damage already planned against it. With HP 500 and 600
			// planned damage, 500 − 600 ≤ 0, so the enemy is dropped and automatic selection takes
			// over.
			if ( stackDic.ContainsKey( enemy ) ) {
				if ( enemy.GetHP() - stackDic[enemy] <= 0 ) {
					enemy = null;
					isTarget = true;
				}
			}
		}

		// 死亡中はターゲットしない
		if ( ( enemy == null ) || ( enemy.param == null ) || enemy.IsDeathContruct() || !enemy.IsValidDamage() || isTarget ) {
			// Automatic selection starts from the given targetList when there is one, or from
			// every enemy otherwise.
			enemy = null;
			Enemy[] enemysRef = targetList != null ? targetList : EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
			List<Enemy> list = new List<Enemy>( enemysRef );

			if ( stackDic != null ) {
				// Enemies that planned damage will already kill are removed before the damage
				// simulation runs.
				list = GetEnemyListSimulationStack( list, stackDic );
			}

			// Each Check step receives the list by ref, narrows it, and returns the next step, or
			// null to stop. The possible order is: killable enemies, then attribute rate 1.5, then
			// rate 1.0, then nearest turn, then lowest HP.
			Check c = new Check( GetKillList );
			while ( c != null ) {
				c = c( ref list );
			}

			if ( list.Count > 0 ) {
				if ( list.Count <= 1 ) {
					enemy = list[0];
				} else {
					// Any ties left after the chain are broken with the global, unseeded random
					// generator.
					enemy = list[UnityEngine.Random.Range( 0, list.Count )];
				}
			} else {
				// enemy is always null at this point, so an empty list falls back to a random pick
				// from targetList or from all enemies. That pick may be an enemy the filters
				// removed.
				if ( enemy == null ) {
					if ( targetList != null && targetList.Length > 0 ) {
						enemy = targetList[UnityEngine.Random.Range( 0, targetList.Length )];
					} else {
						enemy = EL_Singleton<EnemyManager>.GetInstance().GetRandomEnemy();
					}
				}
			}
		}

		return enemy;
	}

	/// <summary>
	/// シミュレーションが決定しているものを除外
	/// </summary>
	/// <returns>The enemy list simulation stack.</returns>
	/// <param name="enemies">Enemies.</param>
	/// <param name="stack">Stack.</param>
	List<Enemy> GetEnemyListSimulationStack( List<Enemy> enemies, Dictionary<Enemy, int> stack ) {
		// Changes the given list in place and also returns it.
		if ( stack == null ) {
			return enemies;
		}

		List<Enemy> removeList = new List<Enemy>();

		foreach ( Enemy e in enemies ) {
			if ( stack.ContainsKey( e ) ) {
				if ( ( e.GetHP() - stack[e] ) <= 0 ) {
					removeList.Add( e );
				}
			}
		}

		// Removal is done in a second pass because removing from a List while a foreach walks it
		// would throw.
		foreach ( Enemy e in removeList ) {
			enemies.Remove( e );
		}

		return enemies;
	}

	/// <summary>
	/// 倒せる敵を判定
	/// </summary>
	/// <returns>The enemy list.</returns>
	/// <param name="enemys">Enemys.</param>
	Check GetKillList( ref List<Enemy> enemys ) {
		// Null enemies, enemies that cannot take damage, and dying enemies go into neither list,
		// so they drop out of the candidates entirely.
		List<Enemy> damegeList = new List<Enemy>();
		List<Enemy> killList = new List<Enemy>();

		foreach ( Enemy enemy in enemys ) {
			if ( enemy == null ) {
				continue;
			}

			if ( !enemy.IsValidDamage() ) {
				continue;
			}

			if ( enemy.IsDeathContruct() ) {
				continue; // 死亡中
			}

			// A simulation attribute, when enabled, replaces the current attack attribute for this
			// preview.
			int attackAttr = _currentAttackAttr;
			if ( this.IsEnableDamageSimulateAttr ) {
				attackAttr = m_damageSimulateAttr;
			}

			// CalculateFinalDamage advances attackSeed through its ref parameter. The saved value
			// is put back after the preview, so the real attack later rolls from the same starting
			// seed.
			int curSeed = attackSeed;
			int calc = CalculateFinalDamage( enemy, IsValidAnswerSkill, EL_Singleton<DeckManager>.GetInstance().ComboNumForAS, (int)param.currentHp, targetCount, attackUpPercentageAS, attackUpValueAS, ref attackSeed, attackAttr );

			// ダメージUP率と、その値の取得
			DamageUpParam damageUpParam = new DamageUpParam();
			CalcDamageUpParam( ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue ); 

			int fixDmg = enemy.FixDamageWithBuff( calc, attackAttr, IsCriticalHit, damageUpParam, true ); // ダメージUP計算

			// 天下統一契約
			fixDmg += enemy.contractDamage;

			attackSeed = curSeed;

			// A hit counts as a kill when the final damage is at least the enemy's current HP. For
			// example, 800 damage against 800 HP is a kill.
			if ( fixDmg >= enemy.param.currentHp ) {
				killList.Add( enemy ); //HP以上の攻撃が入る
			} else {
				damegeList.Add( enemy );
			}
		}

		// With no kills, the candidates become the damageable enemies. If that list is empty, the
		// chain stops and GetFinalTarget falls back to a random target.
		if ( killList.Count == 0 ) {
			enemys = damegeList;

			// 相性が良好な敵にアタックする
			if ( damegeList.Count > 1 ) {
				return new Check( GetGoodAishouList );
			}

			return null;
		}

		// A single killable enemy ends the chain. Two or more go on to the attribute-rate filter.
		if ( killList.Count == 1 ) {
			enemys = killList;
			return null;
		}

		enemys = killList;

		// 倒せる敵が複数場合
		return new Check( GetGoodAishouList );
	}


	// 相性が良好な敵にアタックする
	Check GetGoodAishouList( ref List<Enemy> enemys ) {
		// First tries enemies this attack hits at rate 1.5. If none qualify, the list is left as
		// it was and the rate 1.0 check runs next.
		List<Enemy> list = GetAishoEnemyList( ref enemys, 1.5f );
		if ( list.Count == 0 ) {
			return new Check( GetNormalAishouList );
		} else if ( list.Count == 1 ) {
			enemys = list;
		} else {
			enemys = list;
			return new Check( GetMinTurnList );
		}

		return null;
	}

	// 相性が通常の敵にアタックする
	Check GetNormalAishouList( ref List<Enemy> enemys ) {
		// If one enemy matches rate 1.0, the chain ends on it. If several match, the list narrows
		// to them. If none match, the list stays unchanged. Every case except a single match
		// continues to the nearest-turn filter.
		List<Enemy> list = GetAishoEnemyList( ref enemys, 1.0f );
		if ( list.Count == 1 ) {
			enemys = list;
			return null;
		} else if ( list.Count > 1 ) {
			enemys = list;
		}

		return new Check( GetMinTurnList );
	}

	// 指定の相性の敵リストを取得
	List<Enemy> GetAishoEnemyList( ref List<Enemy> enemys, float aishou ) {
		// Only reads the list and returns a new one. The ref parameter is never reassigned here.
		int attackAttr = _currentAttackAttr;
		if ( this.IsEnableDamageSimulateAttr ) {
			attackAttr = m_damageSimulateAttr;
		}

		bool isUseMainAttr = attackAttr == GetAttr();
		bool isUseSubAttr = param.HasSubAttribute && attackAttr == GetSubAttr();

		// During a special skill, only the main attribute is checked, even when a sub-attribute
		// attack was selected.
		if ( state == Card.State.SpecialSkill ) {
			isUseMainAttr = true;
			isUseSubAttr = false;
		}

		List<Enemy> list = new List<Enemy>();
		foreach ( Enemy enemy in enemys ) {
			// Enemies with no attribute (−1) are counted only in the rate 1.0 pass. When the
			// attack attribute matches neither the main nor the sub attribute, these are the only
			// enemies that can ever be picked here.
			if ( enemy.param.attr == -1 ) {
				//x2なので、敵属性が無ければ基本的に半分、相性が等倍の時もスルー。
				if ( aishou == 1.0f ) {
					list.Add( enemy );
				}
			} else {
				//属性
				if ( isUseMainAttr ) {
					// The comparison is exact float equality against the Consts.AISHOU table value
					// for the attacker's attribute and the enemy's attribute.
					if ( Consts.AISHOU[GetAttr(), enemy.param.attr] == aishou ) {
						list.Add( enemy );
					}
				} else if ( isUseSubAttr ) {
					if ( Consts.AISHOU[GetSubAttr(), enemy.param.attr] == aishou ) {
						list.Add( enemy );
					}
				}
			}
		}

		return list;
	}

	/// <summary>
	/// 最も討伐ターンの近いリストのみ残す。
	/// </summary>
	/// <param name="enemys">Enemys.</param>
	public Check GetMinTurnList( ref List<Enemy> enemys ) {
		// Zero or one candidate needs no further narrowing.
		if ( enemys.Count <= 1 ) {
			return null;
		}

		//ターン数でソート
		enemys.Sort( new TurnComparer() );

		// Keeps only entries whose currentTurn does not exceed that of enemys[0] after sorting.
		// Sorted turns 1, 1, 3 leave 1, 1. RemoveAt does not advance c, so the entry that shifts
		// into slot c is checked next.
		int turn = enemys[0].param.currentTurn;
		int c = 1;
		while ( c < enemys.Count ) {
			if ( turn < enemys[c].param.currentTurn ) {
				enemys.RemoveAt( c );
			} else {
				++c;
			}
		}

		//ターン終了のみの敵まできた場合必ず選ばれるので
		if ( enemys.Count == 1 ) {
			return null;
		}

		return new Check( GetMinCurrentHPList );
	}

	/// <summary>
	/// 最も現在HPが低い敵を取得
	/// </summary>
	/// <param name="enemys">Enemys.</param>
	Check GetMinCurrentHPList( ref List<Enemy> enemys ) {
		// The last step in the chain. It always returns null, so ties on HP are left for the
		// random pick.
		if ( enemys.Count <= 1 ) {
			return null;
		}

		//HPでソート
		enemys.Sort( new CurrentHPComparer() );

		// Keeps only entries whose currentHp does not exceed that of enemys[0] after the HP sort.
		// Sorted HP values 200, 200, 350 leave 200, 200.
		int hp = enemys[0].param.currentHp;

		int c = 1;
		while ( c < enemys.Count ) {
			if ( hp < enemys[c].param.currentHp ) {
				enemys.RemoveAt( c );
			} else {
				++c;
			}
		}

		return null;
	}

	public GameObject MahoujinEffect {
		get {
			return mahoujinEffect;
		}
		set {
			mahoujinEffect = value;
		}
	}

	/// <summary>
	/// 召喚
	/// </summary>
	public void Summon( Vector3 apper_pos ) {
		// Summon() resets _apperPos and _isApperPos, so it has to run before the position is set.
		// Reversing the order would lose the appear position. The card then tweens to that
		// position, raised by the correction offset, over one second.
		Summon();
		_apperPos = apper_pos;
		_isApperPos = true;
		iTween.MoveTo( cardObject, iTween.Hash( "position", _apperPos + Vector3.up * CARD_ACTION_ADD_POS_CORRECT, "time", 1.0f, "absoluteapply", true ) );
	}

	/// <summary>
	/// 召喚
	/// </summary>
	void Summon() {
		//バトル合狩りのカットインキャラ召喚で結構時間使うので飛ばしておく
		this.timeSpawn = 1.0f;

		// Destroys any previous magic circle so only one stays attached to the card.
		if ( mahoujinEffect != null ) {
			MonoBehaviour.Destroy( mahoujinEffect.gameObject );
			mahoujinEffect = null;
		}

		int attr = -1;
		if ( param != null ) {
			// Selecting the sub-attribute only draws the circle in the sub-attribute's colour.
			// Without param, the card's own attribute getters are used instead.
			attr = IsPanelTypeSubOnly ? param.GetSubAttribute() : param.attr;
		} else {
			attr = IsPanelTypeSubOnly ? this.GetSubAttr() : this.GetAttr();
		}

		MakeMagicCircleEffect( attr, 1.0f );
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ActionSkill);
		_apperPos = Vector3.zero;
		_isApperPos = false;

		// The card only enters Mahoujin state after the circle and the sound have been set up.
		SetState( State.Mahoujin );
	}

	/// <summary>
	/// 限定カードの召喚
	/// </summary>
	public void LimitedSummon() {
		// A limited summon skips the magic circle and the spawn delay and goes straight to Summon
		// state.
		this.timeSpawn = 0.0f;
		this.SetState( State.Summon );
	}

	/// <summary>
	/// Attributes 0 to 4 each load their own circle prefab. The circle is attached to CardBody at
	/// EFFECT_ROOT_POS depth and scaled by appearScaleRate, and it is also stored in
	/// mahoujinEffect.
	/// </summary>
	private GameObject MakeMagicCircleEffect( int targetAttr, float appearScaleRate ) {
		switch ( targetAttr ) {
			case 0: {
					this.mahoujinEffect = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/MahoujinFire" ) );
				}
				break;
			case 1: {
					this.mahoujinEffect = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/MahoujinWater" ) );
				}
				break;
			case 2: {
					this.mahoujinEffect = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/MahoujinThunder" ) );
				}
				break;
			case 3: {
					this.mahoujinEffect = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/MahoujinDark" ) );
				}
				break;
			case 4: {
					this.mahoujinEffect = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/MahoujinLight" ) );
				}
				break;
		}

		this.mahoujinEffect.transform.parent = CardBody.transform;
		this.mahoujinEffect.transform.localPosition = new Vector3( 0, 0, EFFECT_ROOT_POS );
		this.mahoujinEffect.transform.localScale = Vector3.one * appearScaleRate;

		return mahoujinEffect;
	}

	/// <summary>
	/// Hides the small icon and the line children so that only the large character is shown during
	/// the appearance.
	/// </summary>
	private void AppearChara( string _file ) {
		this.timeSpawn = ( 0.5f );

		Utils.DeactivateChildren( CardCharaBig, true );

		this.m_CharaIcon.ActivateCharaImg( false );

		// カードの型紙（放物線？）出なくする
		Utils.DeactivateChildren( ball.ball, false );

		// スクリーン座標取得
		Vector3 charaScreenPos = CardBody.transform.position;

		if ( _isApperPos == true ) {
			charaScreenPos = _apperPos;
		}

		// A world point, either the card body or the summon position, is turned into UI-camera
		// screen space. Its z is set to 2, and it is then turned back into battle-camera world
		// space so the character appears under the same screen spot.
		charaScreenPos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint( charaScreenPos );

		// ねじれないように少し奥の位置にする
		charaScreenPos.z = 2;


		// 特殊演出(ex魔人カリン)以外はBattleCameraの座標に変換
		if ( EL_Singleton<PlayersStatus>.GetInstance().IsPvnMusouMode() == false )
		 {
			charaScreenPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenToWorldPoint( charaScreenPos );
		} else {
			// In musou mode, SubBattleCamera does the conversion back to world space instead of
			// the main battle camera.
			var subCamera = GameObjectExtension.FindChildWithAll(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, "SubBattleCamera", true);
			Camera cmr = subCamera.GetComponent<Camera>();
			charaScreenPos = cmr.ScreenToWorldPoint( charaScreenPos );
		}

		// After the conversion, the character is raised 0.5 units, turned to face the battle
		// camera, and scaled to 0.3 before its clip plays.
		CardCharaBig.transform.position = charaScreenPos;
		CardCharaBig.transform.position += Vector3.up * 0.5f;

		// カメラの向きに
		CardCharaBig.transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;

		CardCharaBig.transform.localScale = new Vector3( 0.3f, 0.3f, 0.3f );

		// // アニメーションを再生
		CardCharaBig.animation.Play( _file );

		// エフェクト
		apearEffect = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/Apear" ) );
		// The appear effect and the particle effect are kept in fields so that
		// DeleteAppearCharaEffect can destroy them later.
		apearEffect.transform.parent = CardBody.transform;
		apearEffect.transform.localPosition = new Vector3( 0, 100, EFFECT_ROOT_POS );

		m_particleEffect = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/particle" ) );
		m_particleEffect.transform.parent = CardCharaBig.transform;
		m_particleEffect.transform.localPosition = new Vector3( 0, 0, -0.5f );
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Summon);
	}

	/// <summary>
	/// Each field is cleared once its object is destroyed, so calling this again does nothing.
	/// </summary>
	private void DeleteAppearCharaEffect() {
		if ( apearEffect != null ) {
			GameObject.Destroy( apearEffect );
			apearEffect = null;
		}

		if ( m_particleEffect != null ) {
			GameObject.Destroy( m_particleEffect );
			m_particleEffect = null;
		}
	}

	/// <summary>
	/// Clears the skill-gauge effect without forcing it, then places the large character at a fixed
	/// spot at z −8 with a scale of 2, facing the battle camera.
	/// </summary>
	public void AppearCharaSSkill( string _file ) {
		this.DisappearCharaSSValidEffect( false );

		Utils.DeactivateChildren( CardCharaBig, true );
		Utils.DeactivateChildren( CardBody.gameObject, false );

		// カードの型紙（放物線？）出なくする
		Utils.DeactivateChildren( ball.ball, false );

		CardCharaBig.transform.position = new Vector3( 0.0f, 0.0f, -8.0f );

		// カメラの向きに
		CardCharaBig.transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;
		CardCharaBig.transform.localScale = new Vector3( 2.0f, 2.0f, 2.0f );

		// // アニメーションを再生
		CardCharaBig.animation.Play( _file );
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ActionSkill);
		// When the card texture is swapped, the card's own texture is hidden. An NPC cut-in
		// object, if one exists, is put into its place on the MyChara layer.
		if ( isChangeCardTexture ) {
			CardCharaBigTex.renderer.enabled = false;

			// カットインキャラが実在しなかったら表示しない
			NpcManager npcMng = EL_Singleton<NpcManager>.GetInstance();
			if ( npcMng != null ) {
				GameObject cutinObject = npcMng.CutinCharaGameObject;
				if ( cutinObject != null ) {
					cutinObject.transform.parent = CardCharaBigTex.transform;
					cutinObject.transform.localScale = CHANGE_CARD_LOCAL;
					cutinObject.transform.localPosition = Vector3.zero;
					cutinObject.transform.localRotation = Quaternion.identity;
					cutinObject.layer = LayerMask.NameToLayer( "MyChara" );
				}
			}
		}
	}

	//強制カードイベント用
	void AppearCharaForFieldBuffSkill() {
		// Uses the same staging as the special-skill cut-in, but placed to the left at z −9 and at
		// scale 1.5. It always plays the "in2" clip and never swaps in an NPC cut-in.
		this.DisappearCharaSSValidEffect( false );

		Utils.DeactivateChildren( CardCharaBig, true );
		Utils.DeactivateChildren( CardBody.gameObject, false );

		// カードの型紙（放物線？）出なくする
		Utils.DeactivateChildren( ball.ball, false );

		CardCharaBig.transform.position = new Vector3( -1.5f, 0.0f, -9.0f );

		// カメラの向きに
		CardCharaBig.transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;
		CardCharaBig.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );

		// // アニメーションを再生
		CardCharaBig.animation.Play( "in2" );
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ActionSkill);
	}

	/// <summary>
	/// カードのキャラにクリティカル用の演出をつける（キラキラ）。少しケレンミを出すため、カメラフラッシュっぽく
	/// </summary>
	void PlayCriticalEffect() {
		// The flash is attached to the character texture. A notify object that links it to this
		// card is attached, and an OverrideLayer component gives it and its children the MyChara
		// layer.
		GameObject effect = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/CriticalAttackCardEffect" ) );
		if ( effect != null ) {
			effect.transform.parent = CardCharaBigTex.transform;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localScale = Vector3.one;
			effect.transform.rotation = CardCharaBigTex.transform.rotation;
			Utils.AttachNotifyObject( effect, this.gameObject, false ); // 自身のcardを保持するため
			OverrideLayer o = effect.AddComponent<OverrideLayer>();
			o.Layer = LayerMask.GetMask( "MyChara" );
			o.IsRecursive = true;
		}
	}


	/// <summary>
	/// 奥義ゲージを消す
	/// 【攻略支援による自動攻撃は止める】
	/// </summary>
	public void DisappearCharaSSValidEffect( bool isForce = false ) {
		// チャージ完了済みなら抜ける
		if ( !isForce && param != null && param.isChargeComplete ) {
			// A fully charged gauge returns here without even resetting timeSpawn, unless the call
			// is forced.
			return;
		}

		//消す場合はふよふよ動くのをやめる
		this.timeSpawn = ( 0.5f );

		//今回の攻撃で減算した奥義ゲージの増加処理停止
		if ( param.isUsedStock && !isForce ) {
			// isUsedStock is set when a stock buff was consumed on an earlier call, so later
			// unforced calls stop here and the gauge effects stay in place.
			return;
		}

		// スキルストック中なら演唱モードを解除するだけ
		Buff buff = GetBuff( BuffType.SkillStock );
		// When a skill stock is active, an unforced call only removes the stock buff and marks the
		// stock as used. isForce skips all three of these early exits.
		if ( buff != null && !isForce ) {
			DestroyBuffDirect( buff, false, false );
			param.isUsedStock = true;
			return;
		}

		// Destroying either gauge effect also zeroes the SP turn counts, which this card's own
		// comment says also clears the child cards' effects.
		if ( specialSkillValidEffect != null ) {
			MonoBehaviour.Destroy( specialSkillValidEffect );
			specialSkillValidEffect = null;
			// 親カードのSP値を0とすることで、子カードのエフェクトも消滅させる
			SetCurrentSPTurn( 0 );
			SetOriginalSSTurnCount( 0 );
		}

		if ( advancedSpecialSkillValidEffect != null ) {
			MonoBehaviour.Destroy( advancedSpecialSkillValidEffect );
			advancedSpecialSkillValidEffect = null;
			// 親カードのSP値を0とすることで、子カードのエフェクトも消滅させる
			SetCurrentSPTurn( 0 );
			SetOriginalSSTurnCount( 0 );
		}
	}

	/// <summary>
	/// 捕食攻撃の強制奥義速度変更で元に戻されていた場合の奥義解除処理
	/// </summary>
	public void ResetCurrentSPTurnByPredationAttack() {
		// Without param there is no gauge to reset, so nothing changes.
		if ( this.param == null ) {
			return;
		}

		//消す場合はふよふよ動くのをやめる
		this.timeSpawn = ( 0.5f );

		//スキルストック中なら演唱モードを解除するだけ
		Buff buff = GetBuff( BuffType.SkillStock );
		// During a skill stock, only the buff is removed and the stock-out animation is played.
		// The gauge counts are left as they are.
		if ( buff != null ) {
			DestroyBuffDirect( buff, false, false );

			//捕食攻撃後の奥義発動後の消滅演出を調整
			PlayStockOutAnimation( 0.5f );
			return;
		}

		//ゲージ0
		SetCurrentSPTurn( 0 );
		// Otherwise the gauge is emptied and the charged flag is cleared before the effects are
		// cleaned up.
		SetOriginalSSTurnCount( 0 );

		//奥義ゲージ発動フラグをfalse
		this.param.isSkillCharged = false;

		//上位HPゲージスキルで奥義ゲージ回っている演出以外はキャンセルする
		if ( !this.IsAdvSpSkillCharged( false ) ) {
			//エフェクトが残っていたら削除する（凹みエフェクトはAdvなので含んでいない）
			DestroyLegendModeEffect();

			// Legend mode and its effects are cancelled only when the advanced HP-gauge skill is
			// not charged.
			CancelLegendMode();
		}

		//サブ奥義エフェクト再生処理：サブ奥義を削除する
		if ( !this.IsSpSkillCharged( false ) && this.ExistsSpSkillChargedEffect() ) {
			// The sub charged effect is removed only when the special skill is no longer charged
			// and the effect actually exists.
			this.DestroySpSkillChargedEffect();
		}
	}

	/// <summary>
	/// 攻撃のアクティブ状態を切り替える
	/// </summary>
	public void SetAttackActive( bool _flg, bool isTween = true, iTween.EaseType easeType = iTween.EaseType.easeInOutQuart ) {
		// Activating the card moves its local y to LINE_WIDTH over 0.3 seconds, unless isTween is
		// false. Deactivating it returns the card to its default position and Idle state. Either
		// way, the line children are hidden.
		if ( _flg == true ) {
			SetState( State.Active );

			if ( isTween == true ) {
				iTween.MoveTo( cardObject, iTween.Hash( "y", LINE_WIDTH, "time", 0.3f, "islocal", true, "absoluteapply", true ) );
			}
		} else {
			SetDefaultPos( 0.3f, easeType );
			SetState( State.Idle );
		}

		// カードの型紙（放物線？）出なくする
		Utils.DeactivateChildren( ball.line.gameObject, false );
	}

	// アクティブにしているかどうか
	public bool isAttackActive() {
		return state == State.Active;
	}

	/// <summary>
	/// この攻撃での属性エフェクトを生成する
	/// </summary>
	/// <param name="ratioType">ダメージ率計算時の対象</param>
	public void SetSpPanelEffectLine( SPPANELTYPE panelType, int ratioType, int ratioValue, Vector3 emissionPos ) {
		// The panel ball travels from the emission point to this card, offset by
		// TARGET_BUFF_POS_Z. If no panel ball exists, nothing is set up.
		Vector3[] wayPoints = new Vector3[]{
			emissionPos,
			this.transform.position + new Vector3( 0, 0, TARGET_BUFF_POS_Z )
		};
		// type,waypoints の配列,timeはいらん　waypoints配列のPATH数分の移動時間
		SpPanelBall ball = m_spPanelBall;
		if ( ball != null ) {
			ball.Setup( 4, wayPoints, 0.4f, panelType, ratioType, ratioValue, false, false );
		}
	}

	/// <summary>
	/// メイン属性攻撃のフラグを下ろす
	/// </summary>
	void ResetMainAttrAttackFlag() {
		m_isMainAttrAttack = false;
	}

	/// <summary>
	/// メイン属性攻撃の線が出せるかどうか
	/// </summary>
	public bool IsMainAttrAttack {
		get {
			return m_isMainAttrAttack;
		}
	}

	/// <summary>
	/// 副属性攻撃のフラグを下ろす
	/// </summary>
	void ResetSubAttrAttackFlag() {
		m_isSubAttrAttack = false;
	}

	/// <summary>
	/// 副属性攻撃の線が出せるかどうか
	/// </summary>
	public bool IsSubAttrAttack {
		get {
			return m_isSubAttrAttack;
		}
	}

	/// <summary>
	/// 副属性攻撃の線が引けるようになったのでフラグを立てる
	/// </summary>
	public void SubAttrAttackActive() {
		m_isSubAttrAttack = true;
	}

	/// <summary>
	/// 自身の属性と一致しているパネルを選択したか？
	/// </summary>
	/// <returns></returns>
	public bool IsContainMainAttr( int panelAttrBitFlag ) {
		// Shifts 1 by the attribute number to get its bit. Attribute 3 tests mask value 8.
		return ( ( panelAttrBitFlag & ( 1 << GetAttr() ) ) == 0 ) ? false : true;
	}
	
	/// <summary>
	/// 自身の副属性と一致しているパネルを選択したか？
	/// </summary>
	/// <returns></returns>
	public bool IsContainSubAttr( int panelAttrBitFlag ) {
		return ( ( panelAttrBitFlag & ( 1 << GetSubAttr() ) ) == 0 ) ? false : true;
	}

	/// <summary>
	/// 自身の元々の属性と一致しているパネルを選択したか？
	/// </summary>
	public bool IsContainBasisMainAttr( int panelAttrBitFlag ) {
		// The Basis checks use the card's original attributes from param and return false when
		// param is null.
		if ( param == null ) {
			return false;
		}
		return ( ( panelAttrBitFlag & ( 1 << param.BasisAttr ) ) == 0 ) ? false : true;
	}
	
	/// <summary>
	/// 自身の元々の副属性と一致しているパネルを選択したか？
	/// </summary>
	public bool IsContainBasisSubAttr( int panelAttrBitFlag ) {
		if ( param == null ) {
			return false;
		}
		return ( ( panelAttrBitFlag & ( 1 << param.BasisSubAttr ) ) == 0 ) ? false : true;
	}

	/// <summary>
	/// 副属性のみ選択しているかどうか
	/// </summary>
	public bool IsPanelTypeSubOnly {
		get {
			return m_selectPanelType == SelectPanelType.Sub;
		}
	}

	/// <summary>
	/// メイン・サブどちらも攻撃線を使用しないシーンで使用する
	/// </summary>
	public void ResetMainAndSubAttrAttackFlag() {
		ResetMainAttrAttackFlag();
		ResetSubAttrAttackFlag();
	}

	/// <summary>
	/// 属性ビットフラグから、属性一致種類（メインのみ・サブのみ・両属性一致）をセットする
	/// </summary>
	/// <param name="panelAttrBitFlag"></param>
	public void PrepareAttackFlag( int panelAttrBitFlag ) {
		// メイン属性と一致したら、メイン属性選択
		// サブ属性だけ一致していたら、サブ属性選択
		m_selectPanelType = SelectPanelType.Main;
		// A card without a sub-attribute always selects Main. Otherwise, a main match together
		// with a sub match gives MainAndSub, a sub match alone gives Sub, and a main match alone
		// or no match at all stays Main.
		if ( HasSubAttr() ) {
			bool existMainAttr = IsContainBasisMainAttr( panelAttrBitFlag );
			bool existSubAttr = IsContainBasisSubAttr( panelAttrBitFlag );
			if ( existMainAttr ) {
				if ( existSubAttr ) {
					m_selectPanelType = SelectPanelType.MainAndSub;
				}
			} else if ( existSubAttr ) {
				m_selectPanelType = SelectPanelType.Sub;
			}
		}
	}

	/// <summary>
	/// Enables the main attack line, and the sub line when the card has a sub-attribute. The ball
	/// then travels to a point 25 units behind the card in z over 0.2 seconds, with its sphere and
	/// line scaled to the line constants.
	/// </summary>
	public void SetGenreLine(Vector3 initPos) {
		SetState(State.GenreLine);

		m_isMainAttrAttack = true;
		if ( HasSubAttr() ) {
			m_isSubAttrAttack = true;
		}

		this.timeSpawn = ( 0.3f );

		Vector3[] wayPoints = new Vector3[]{
			initPos,
			this.transform.position + new Vector3( 0, 0, 25 )
		};

		ball.Setup( 4, wayPoints, 0.2f, string.Empty, null, this.gameObject, true, -1 );
		// 型紙（球）もスケーリング
		ball.ball.transform.localScale = Vector3.one * LINE_SCALE_RATE;
		ball.line.SetWidth( LINE_WIDTH, LINE_WIDTH );
	}

	/// <summary>
	/// Has the same body as SetGenreLine, so both set the same flags and the same path.
	/// </summary>
	public void SetSubGenreLine(Vector3 initPos) {
		SetState(State.GenreLine);

		m_isMainAttrAttack = true;
		if ( HasSubAttr() ) {
			m_isSubAttrAttack = true;
		}

		this.timeSpawn = ( 0.3f );

		Vector3[] wayPoints = new Vector3[]{
			initPos,
			this.transform.position + new Vector3( 0, 0, 25 )
		};

		ball.Setup( 4, wayPoints, 0.2f, string.Empty, null, this.gameObject, true, -1 );
		// 型紙（球）もスケーリング
		ball.ball.transform.localScale = Vector3.one * LINE_SCALE_RATE;
		ball.line.SetWidth( LINE_WIDTH, LINE_WIDTH );
	}

	/// <summary>
	/// 属性固有ガード
	/// </summary>
	public void AddGuard( int attr, int type, int param ) {
		// Adds an attribute guard to the live guard list. Duplicate entries are not merged.
		var add = new AsGuardData();
		add.attr = attr;
		add.paramType = type;
		add.param = param;
		guardDataList.Add( add );
	}

	/// <summary>
	/// 属性固有ガード(resume)
	/// </summary>
	public void AddGuardFromResume( int attr, int type, int param ) {
		// Resumed guards go into resumeGuardDataList, kept apart from the live list, and
		// ClearGuard does not empty them.
		var add = new AsGuardData();
		add.attr = attr;
		add.paramType = type;
		add.param = param;
		resumeGuardDataList.Add( add );
	}

	/// <summary>
	/// Empties only the live guard list. The resume list is left as it is.
	/// </summary>
	public void ClearGuard() {
		this.guardDataList.Clear();
	}



	/// <summary>
	/// 奥義ゲージ回転時に回す追加エフェクト
	/// </summary>
	public bool CheckAdvancedSpecialSkillValidEffect() {
		// True while the advanced special-skill gauge effect object still exists.
		return advancedSpecialSkillValidEffect != null;
	}

	/// <summary>
	/// Forwards the count to AddSSTurn with its flag set to true.
	/// </summary>
	public void AddCollect(int num) {
		AddSSTurn(num, true);
	}

}
