/*
 * Applies incoming damage to a card and starts the card's own attacks. AddDamageCore takes a raw
 * enemy attack and raises it through attribute-weakness and guard-down effects. It then subtracts
 * guards summed through AddDamageCore_Guard and applies HP-block, absolute-guard, damage-up and
 * evasion buffs before lowering param.currentHp, where reraise or guts can keep the card alive and
 * OnDeath runs once HP is below 1. Afterwards it may queue reflections through AddReflectionAttack
 * and shakes the card into a Damage state that OnCompleteDamageShake undoes as the iTween
 * callback. SetupAttack picks targets, computes damage with CalculateFinalDamage while stepping
 * attackSeed, and leaves the card in Lines, Line or Return.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Card : Character
{
	/// <summary>
	/// ダメージ処理本体
	/// </summary>
	/// <param name="enemyAttr">攻撃してきた属性</param>
	/// <param name="enemyAttack">カードに与えるダメージ</param>
	/// <param name="fixedDamage">固定ダメージフラグ</param>
	/// <param name="showDamageFont">ダメージフォント表示フラグ</param>
	/// <param name="attackEnemy">攻撃してきた敵</param>
	/// <param name="isSkill">ダメージがスキルかどうか</param>
	/// <param name="isAttack">ダメージが通常攻撃かどうか</param>
	/// <param name="isCameraShake">カメラを震わせる</param>
	/// <param name="enemyParam">敵オブジェクト情報</param>
	/// <param name="isGuardIgnone">ガード補正を無視するかどうか</param>
	/// <param name="isDamageAccumulation">ダメージ累積値を増やすかどうか</param>
	/// <param name="isSkillReduce">スキルによるダメージ軽減かどうか</param>
	/// <param name="isExAwakeSupporter">EXアウェイクスキル発動サポーターかどうか</param>
	private void	AddDamageCore(
		int enemyAttr,
		int enemyAttack,
		bool fixedDamage,
		bool showDamageFont,
		Enemy attackEnemy,
		bool isSkill,
		bool isAttack,
		bool isCameraShake,
		EnemyData enemyParam,
		bool isGuardIgnone,
		bool isDamageAccumulation,
		bool isSkillReduce,
		bool isExAwakeSupporter = false
		)
	{
		// isResumeAttack later chooses whether resumeGuardDataList or guardDataList supplies the
		// card's guard entries; with no attacking enemy it stays false and the normal list is
		// used.
		bool isResumeAttack = false;
		if(attackEnemy != null)
		{
			isResumeAttack	=	attackEnemy.IsResumeAttack;
		}

		// ダメージ固定値追加
		param.preDamageValue = 0;

		// カメラを震わせるか
		if (isCameraShake) {

            // The battle camera shakes with random x and y amplitudes between
            // GRAYSCALE_ANIMETION_TIME and 1.2 and a random duration of 0.14 to 0.2 seconds, so
            // repeated hits do not shake identically.
            iTween.ShakePosition(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash(
                "x", UnityEngine.Random.Range(GRAYSCALE_ANIMETION_TIME, 1.2f),
                "y", UnityEngine.Random.Range(GRAYSCALE_ANIMETION_TIME, 1.2f),
                "time", UnityEngine.Random.Range(0.14f, 0.2f),
                "absoluteapply", true
            ));
		}

		//ダメージ0以下処理
		if(enemyAttack < 1)
		{
			// Every hit starts as at least 1 damage here, but the guard, block and evasion steps
			// below can still bring it down to 0.
			enemyAttack = 1;
		}
		
		// isDamageShakeEnable is a field read again near the end; it and isPlayDamageSE start true
		// and are switched off only by a full HP-block or a successful evasion.
		isDamageShakeEnable	= true;
		bool			isPlayDamageSE	= ( true );

		// ダメージ計算
		if (fixedDamage == false && m_isCounterDamage == false)
		{
			//敵の属性不一致時のダメージアップ処理
			var buff = GetBuff(BuffType.WeakenAttribute);
			// The weaken-attribute increase applies only to hits that are neither fixed nor
			// counter damage, and it runs before guards, so guard ratios later act on the raised
			// value.
			if (buff != null)
			{
				//属性ビット値
				bool isHit = false;

				if( enemyAttr != -1 )
				{
					//敵の式属性をビット値変換して計算で検証
					int enemyAttrBitValue = Utils.ConvertAttributeBit(enemyAttr);
					// Example: if ConvertAttributeBit returns 4 and buff.attr is 6, then 4 & 6 = 4
					// > 0 and the buff hits; with buff.attr 3 the result is 0 and it misses.
					isHit = (enemyAttrBitValue & buff.attr) > 0;
				}
				else
				{
					//先制攻撃は全属性特効
					isHit = buff.attr == 31;
				}

				if(isHit)
				{
				    int upDamageValue = 0;

				    // valueType 1 adds a truncated percentage of the current attack: 250 damage
				    // with value 20 adds (int)(250*20/100) = 50. valueType 2 adds buff.value flat,
				    // and any other type adds nothing.
				    if (buff.valueType == 1)
				    { upDamageValue = (int)((float)enemyAttack * (float)buff.value / 100); }

				    else if (buff.valueType == 2)
				    { upDamageValue = buff.value; }

				    enemyAttack += upDamageValue;
				}
			}

			// ガードダウン
			if( 0 < reduceGuardParam )
			{
				// reduceGuardParamType 1 treats reduceGuardParam as a percent: 300 damage at 15
				// adds (int)(300*0.15) = 45. Any other type adds the parameter as a flat amount.
				int guardDown = 0;
				if( reduceGuardParamType == 1	)
				{
					guardDown = (int)(enemyAttack * (reduceGuardParam / 100f));
				}
				else
				{
					guardDown = reduceGuardParam;
				}
				enemyAttack += guardDown;
			}
			
			// ガード計算
			float	guardRatio	= 0.0f;
			// Guards accumulate in two totals, guardRatio as a fraction of the attack and
			// guardValue as a flat amount; when isGuardIgnone is set both stay zero and the
			// subtraction below removes nothing.
			int		guardValue	= 0;
			if (isGuardIgnone == false)
			{
                // Each entry of the chosen list goes through AddDamageCore_Guard, which adds to
                // the totals only when its attribute mask matches enemyAttr.
                List<AsGuardData> guardDataListTemp = isResumeAttack ? resumeGuardDataList : guardDataList;
                for(int count = 0; count < guardDataListTemp.Count; count++) {
                    AsGuardData guardData = guardDataListTemp[count];

                    AddDamageCore_Guard(
                        ref guardRatio, ref guardValue, enemyAttr, guardData.attr, guardData.paramType, guardData.param
                    );
                }

				// Guard buffs are summed by the same matching rule; a null list is skipped.
				List<Buff> guardBuffList = GetBuffs(BuffType.Guard);
				if (guardBuffList != null)
				{
					for (int count = 0; count < guardBuffList.Count; count++)
					{
						Buff guardBuff = guardBuffList[count];
						AddDamageCore_Guard(
							ref guardRatio, ref guardValue, enemyAttr, guardBuff.attr, guardBuff.valueType, guardBuff.value
						);
					}
				}

				// Awake-skill guard values are fetched into scratch variables and added, so they
				// stack with list and buff guards instead of replacing them.
				if (HasAwakeSkill(SkillData.AwakeType.Guard))
				{
					float	wkGuardRatio	= 0.0f;
					int		wkGuardValue	= 0;
					GetAwakeSkillGuardInfo(enemyAttr, ref wkGuardRatio, ref wkGuardValue);
					guardRatio	+= wkGuardRatio;
					guardValue	+= wkGuardValue;
				}
				
				
				// ガードUPアビリティ処理
				if (enemyParam != null && HasAwakeSkill(SkillData.AwakeType.BreedGuard))
				{
					float	wkGuardRatio	= 0.0f;
					int		wkGuardValue	= 0;
					// The BreedGuard awake skill reads enemyParam.breedNum, which is why it is
					// only considered when enemyParam is supplied.
					GetAwakeSkillBreedGuardInfo(enemyParam.breedNum, out wkGuardRatio, out wkGuardValue);
					guardRatio	+= wkGuardRatio;
					guardValue	+= wkGuardValue;
				}
				
				
				// 回答スキル発動によるガードアップ計算
				int		wkAdvGuardValue	= 0;
				float	wkAdvGuardRatio	= 0.0f;
				// CalcAdvGuardUp fills its own scratch values, which are then added to the running
				// totals like every other guard source.
				CalcAdvGuardUp( enemyAttr, ref wkAdvGuardValue, ref wkAdvGuardRatio );
				guardValue	+= wkAdvGuardValue;
				guardRatio	+= wkAdvGuardRatio;



				// This breed guard reads the attacker's own param.breedNum, so it needs
				// attackEnemy, whereas the earlier BreedGuard step uses enemyParam.
				if (attackEnemy != null)
				{
					int		wkBreedNum		= attackEnemy.param.breedNum;
					int		wkBreedGuardValue	= 0;
					float	wkBreedGuardRatio	= 0.0f;
					CalcAdvBreedGuardUp( wkBreedNum, out wkBreedGuardValue, out wkBreedGuardRatio );
					guardValue	+= wkBreedGuardValue;
					guardRatio	+= wkBreedGuardRatio;
				}

				
				// ガード属性とガード値
				Buff	provokingBuff	= GetBuff( BuffType.Provoking );
				// A provoking buff adds guard through the same attribute-matching rule as the
				// guard lists.
				if (provokingBuff != null)
				{
					AddDamageCore_Guard(
						ref guardRatio, ref guardValue, enemyAttr, provokingBuff.attr, provokingBuff.valueType, provokingBuff.value
					);
				}

			}
			
			// Ratio and flat guard both act on the raised attack: 400 damage with guardRatio 0.25
			// and guardValue 50 gives 400 - 100 - 50 = 250. Large guards can push the value below
			// zero, which the following Max clamps to 0.
			int	guardVal	= (int)( enemyAttack * guardRatio );
			enemyAttack -= guardVal;
			enemyAttack -= guardValue;
			
			// 0未満にはしない
			enemyAttack = Mathf.Max(enemyAttack, 0);
		}

		// ガード処理
		if (fixedDamage == false)
		{
			////////////////////////////////////////
			// 体力ガード処理 ここから
			
			// 以下３つのバフを走査
			int currentGuardValue = 0;
			// The HP-block step uses only the single largest value among the three block buffs,
			// not their sum; values 80, 120 and an absent third buff give 120.
			var guardBuff = GetBuff(BuffType.PartyATFiled);						// 体力ガード系
			var guardBuff3 = GetBuff(BuffType.AwakeDamageBlock);				// アビリティによる体力ガード
			var guardBuff4 = GetBuff(BuffType.AwakeDamageBlockSuper);			// スーパーアビリティによる体力ガード

			// 最も多く攻撃力をブロックできるガードバフ量が次の変数に入る
			if (guardBuff != null) currentGuardValue = guardBuff.value;
			if (guardBuff3 != null && currentGuardValue < guardBuff3.value) currentGuardValue = guardBuff3.value;
			if (guardBuff4 != null && currentGuardValue < guardBuff4.value) currentGuardValue = guardBuff4.value;

			// 絶対ガードでなければダメージ計算
			if (!IsAbsoluteGuard())
			{
				// 体力ガード系バフが存在していて、且つ、ガード無視でない
				if ((guardBuff != null || guardBuff3 != null || guardBuff4 != null) && !isGuardIgnone)
				{
					// ガード量が攻撃力以上なので、攻撃力全ブロック
					if (currentGuardValue >= enemyAttack)
					{
						// A hit no larger than the best block value is fully absorbed, with shake
						// and damage sound suppressed; a bigger hit passes through untouched and
						// only the effect variant differs.
						enemyAttack = 0;
						// エフェクトを出す
						PartyATFiledEffect(false);

						isDamageShakeEnable = false;
						isPlayDamageSE = false;
					}
					
					else PartyATFiledEffect(true);
				}
			}

			// 体力ガード終了 ここまで
			////////////////////////////////////////
		}

		// 絶対ガードであれば全ブロック
		if (IsAbsoluteGuard() && !isGuardIgnone)
		{
			// Absolute guard zeroes damage even for fixed damage unless guards are ignored; unlike
			// the HP-block it leaves the shake and damage sound flags enabled.
			enemyAttack = 0;
			PlayGuardEffect();
		}
		
		
		// 被ダメージ処理計算
		m_isEvasionActive	= false;
		if (fixedDamage == false)
		{
			// ダメージアップ処理
			float	damageUpRate	= 0.0f;
			// The passive damage-up rate from DeckManager is a percent added after guards: 200
			// damage at rate 10 adds (int)(200*0.1) = 20.
			EL_Singleton<DeckManager>.GetInstance().GetAllPassiveDamageUpRate( param, out damageUpRate );
			if( 0.0f < damageUpRate )
			{
				int	damageUpValue	= (int)(enemyAttack * ( damageUpRate / 100.0f ));
				enemyAttack += damageUpValue;
			}

			// 回避処理
			Buff buff = GetBuff(BuffType.Evasion);
			// Evasion rolls Utils.Roulette with buff.value divided by 100, so 30 becomes 0.3; on
			// success damage becomes 0 and m_isEvasionActive later selects the Miss font and the
			// evasion sound.
			if (buff != null)
			{
				float	ru	= buff.value / 100.0f;
				
				if (Utils.Roulette(ru))
				{
					// カードをブルブルしない
					isDamageShakeEnable	= false;
					m_isEvasionActive	= true;
					
					// ダメージを0に
					enemyAttack			= 0;
					isPlayDamageSE		= false;
				}
			}
		}
		
		// ダメージ前のHPを保持
		int currentHP = (int)param.currentHp;
		
		// HPゲージの表示を現在体力からの計算に差し替え
		var prevBorderChangeRatio = Utils.CalcHpRatioForSpecialSkillWindow(this);
		
		// Example: 50 HP taking 50 damage gives 0, which enters the survival branch; a result of 1
		// or more is stored directly in the else branch.
		int hp = (int)param.currentHp - enemyAttack;
		if (hp < 1)
		{
			//きっと生き残るバフ
			if( GetBuff(BuffType.Reraise) != null )
			{
				// Reraise is checked before guts. The buff is consumed, HP is set to
				// CalcReraiseHP's result and the heal counts toward the recover accumulation.
				// enemyAttack keeps its full value, so later notifications and the font still show
				// the whole hit.
				Buff reraiseBuff = GetBuff(BuffType.Reraise);
				int reraiseHP	= CalcReraiseHP( reraiseBuff );
				DestroyBuff( reraiseBuff.type, true );
				
				// エフェクト再生
				ReraiseInvokeEffect();
				
				// 演出も再生
				AddRecoverFont( reraiseHP );
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
				
				// 蘇生
				param.currentHp	= reraiseHP;
				
				// 回復テンションチャージ
				EL_Singleton<DeckManager>.GetInstance().AddRecoverAccumulatedValue(reraiseHP);
				
				// HPゲージの表示を「Reraise効果発動条件ラインを超えた状態」としてのみ表示
				prevBorderChangeRatio = 0.0f;
			}
			else
			{
				// In two-player co-op, m_SimulatedGutsCount and m_SimulatedReserveGutsCount replay
				// simulated guts results. Each lethal hit uses one simulated count and survives
				// only if a reserved count is also left; once simulated counts run out, the live
				// IsSurviveWithGuts check decides.
				bool	isSurviveWithGuts	= false;
				
				// 協力プレイの時は、ドロップ戦力分もシミュレーションする
				if( EL_Singleton<GameManager>.GetInstance().IsCoop2P() )
				{
					if( 0 < m_SimulatedGutsCount )
					{
						m_SimulatedGutsCount--;
						
						if( 0 < m_SimulatedReserveGutsCount )
						{
							m_SimulatedReserveGutsCount--;
							// 予約時は強制的に生き残る
							isSurviveWithGuts	= true;
						}
						else
						{
							// シミュレーションのみの場合はここで判断する
							isSurviveWithGuts	= false;
						}
					}
					else
					{
						isSurviveWithGuts	= IsSurviveWithGuts();
					}
				}
				else
				{
					isSurviveWithGuts	= IsSurviveWithGuts();
				}
				
				// Guts rewrites enemyAttack to currentHp - 1, so the store below leaves exactly 1
				// HP; 30 HP hit for 80 becomes a 29-damage hit. The observer, accumulation and
				// damage font all see that reduced number.
				if (isSurviveWithGuts)
				{
					// 根性HPを残す
					enemyAttack = (int)param.currentHp - 1;
					
					// 根性SE
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Small);
					
					// エフェクト再生
					GutsEffect();
					
					// クエスト用
					if( EL_Singleton<QuestManager>.IsValid() )
					{
						EL_Singleton<QuestManager>.GetInstance().IncrementSmGutsCount();
					}
				}				

				// Without guts HP drops to zero or below here, and the death check further down
				// handles it.
				param.currentHp = (int)param.currentHp - enemyAttack;
			}
		}
		else
		{
			param.currentHp = (int)param.currentHp - enemyAttack;
		}
		
		// ゲージを動かす処理
		if (enemyAttack > 0 && isSkillReduce == false)
		{
			// Observers hear of the hit only when it is positive and not a skill reduction; the
			// HP-ratio notification below runs every time, comparing with the ratio captured
			// before the hit.
			NotifyObserverDamaged(enemyAttack, enemyAttr);
		}
		
		// HPゲージの表示を現在体力からの計算に差し替え
		var nextBorderChangeRatio = Utils.CalcHpRatioForSpecialSkillWindow(this);
		NotifyObserverHPRatioChanged(prevBorderChangeRatio, nextBorderChangeRatio);

		// ダメージ累積値を増やす処理
		if (isDamageAccumulation)
		{
			// The accumulation receives the final enemyAttack: 0 after a block or evasion, and the
			// reduced amount after guts.
			EL_Singleton<DeckManager>.GetInstance().AddDamageAccumulatedValue(enemyAttack);
		}

        // レイドAIスキルの反撃時は跳ね返しの対象にしない
        GameManager gm = EL_Singleton<GameManager>.I;
        // In defender and single 3D battles, clearing attackEnemy during a raid AI counter stops
        // the reflection block below. It also changes the later damage-sound check, which receives
        // attackEnemy, and skips the damage voice, which needs an attacker.
        if (gm.IsDefender() || gm.IsSingle3dBattle())
        {
            if (EL_Singleton<EnemyManager>.I.IsRaidAISkillCounterAttack())
            {
                attackEnemy = null;
            }
        }

        // 跳ね返し
        if( param.currentHp > 0 && !IsStun() && attackEnemy!=null && !attackEnemy.IsAiCountering()
            && !IsCharge() && !IsDancing() && !IsAbsoluteGuard() && !IsActionReflection() )
		{
			// Reflection needs a living card that is not stunned, charging, dancing, absolutely
			// guarded or action-reflecting, and an attacker that is not AI-countering. The attack
			// buff matches non-skill hits or hits flagged isAttack, the skill buff matches skills,
			// and when both match the skill buff wins because it is checked second.
			bool	isReflection	= false;
			
			Buff	attackBuff		= GetBuff( BuffType.AttackReflection );
			Buff	skillBuff		= GetBuff( BuffType.SkillReflection );
			
			Buff	targetBuff		= null;
			
			if (attackBuff != null)
			{
				if (!isSkill || isAttack)
				{
					targetBuff	= attackBuff;
					isReflection	= true;
				}
			}
			
			if (skillBuff != null)
			{
				if (isSkill)
				{
					targetBuff	= skillBuff;
					isReflection	= true;
				}
			}
			
			if (isReflection)
			{
				AddReflectionAttack( targetBuff, attackEnemy );
			}
		}

        // Death is judged from the stored HP, so reraise and guts survivors skip it; currentHP
        // from before the hit lets OnDeath tell a fresh death from a hit on a card already at 0.
        if ((int)param.currentHp < 1) {
            OnDeath(currentHP);
        }

        // バー表示更新
        CardHP.transform.localScale = new Vector3((int)param.currentHp / (float)((int)param.health), 1.0f, 1.0f);

		// ダメージ時はいったんダメージステートに切り替え、ブルブルのモーション後に元に戻す
		if (isDamageShakeEnable)
		{
			// The Damage state is entered only from states outside this list, and the previous
			// state is backed up for OnCompleteDamageShake; a card already in Damage keeps its
			// earlier backup.
			if (state != State.AnswerSkill && state != State.Mahoujin && state != State.SpecialSkill && state != State.Line && state != State.Return && state != State.Damage)
			{
				SetStateBackup(state);
				SetState(State.Damage);
			}
			
			// Completing any running tween snaps the body to its end first, and the oncomplete
			// target makes iTween call OnCompleteDamageShake on this object when the half-second
			// shake ends.
			iTween.Complete( CardBody.gameObject );
			iTween.ShakePosition( CardBody.gameObject, iTween.Hash(
				"x",				10f,
				"time",				0.5f,
				"islocal",			true,
				"oncomplete",		"OnCompleteDamageShake",
				"oncompletetarget",	gameObject,
				"absoluteapply",	true,
				"absolutecomplete",	true
			));
		}
		else
		{
			// With shaking disabled by a full block or evasion, the card goes straight to Idle
			// whatever its current state.
			SetState(State.Idle);
		}

		
		// ダメージフォント表示処理
		if (showDamageFont)
		{
			if (m_isEvasionActive)
			{
				// Evasion shows the Miss prefab instead of a number; both fonts are parented under
				// CardHPBG and placed at local z -14.
				damageFont = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/DamageFontMiss") );

				damageFont.transform.parent				= CardHPBG.transform;
				damageFont.transform.localPosition		= Vector3.zero;
				damageFont.transform.localPosition		+= Vector3.forward * -14f;

				var	wkComp	= damageFont.GetComponent<DamageFontMiss>();
				wkComp.RunEvasionAnimation();
			}
			else
			{
				damageFont = (GameObject)Instantiate( Resources.Load("Prefabs/Battle/Effect/DamageFont") );

				damageFont.transform.parent				= CardHPBG.transform;
               
				// The shown number is the final enemyAttack, so blocked hits show 0 and guts hits
				// show the reduced amount.
				damageFont.GetComponent<exSpriteFont>().text = "" + enemyAttack;

				DamageFont wk1 = damageFont.GetComponent<DamageFont> ();
				wk1.SetGUI();
				damageFont.transform.localPosition	= Vector3.zero;
				damageFont.transform.localPosition	+= Vector3.forward * -14f;
			}
		}

        // ダメージ音SE
        if (isPlayDamageSE)
        {
            // Play SE if not playing
            if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Damage))
            {
                // Check enemy attack state

                if( ( gm.IsDefender() || gm.IsSingle3dBattle() ) )
                {
                    // In defender and single 3D battles QuizManager decides per attacker whether
                    // the damage sound plays; in other modes it plays unless an absolute guard is
                    // active and not ignored. Either way nothing plays while the same sound is
                    // already playing.
                    if (EL_Singleton<QuizManager>.I.HasToPlayDamageSE(attackEnemy))
                    {
                        if (!IsAbsoluteGuard() || isGuardIgnone)
                        {
                            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Damage);
                        }
                    }
                }
                else
                if (!IsAbsoluteGuard() || isGuardIgnone)
                {
                    EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Damage);
                }
            }
        }

        // The evasion sound plays only when evasion has suppressed the damage sound.
        if (m_isEvasionActive && !isPlayDamageSE)
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Evasion);
        }

        if (!m_isEvasionActive && m_isNeedDamageVoice)
        {
            if (attackEnemy != null)
            {
                // The damage voice plays once: m_isNeedDamageVoice is cleared when it does, and it
                // needs an attacking enemy and no evasion.
                m_isNeedDamageVoice = false;
                Speak(CardVoiceConsts.Kind.DAMAGE, false, -1, null);
            }
        }
	}

	// 跳ね返し攻撃の受付
	/// <summary>
	/// Adds the reflection attack.
	/// </summary>
	/// <param name="reflectionBuff">Reflection buff.</param>
	/// <param name="attackEnemy">Attack enemy.</param>
	public void AddReflectionAttack( Buff reflectionBuff, Enemy attackEnemy )
	{
		int		attackPower		= 0;
		float	percentageUp	= 0f;
		int		valueUp			= 0;

		// Attack-up buffs are read first. A percent reflection (valueType 1) uses the card's final
		// attack and adds value/100 to the percentage, so value 50 adds 0.5; a flat one (valueType
		// 2) uses value as the damage, and other types leave attackPower at 0.
		GetAttackUpBuff( out percentageUp, out valueUp );
		
		if (reflectionBuff.valueType == 1)
		{
			attackPower		= CalcFinalAdvAttack();
			percentageUp	+= reflectionBuff.value / 100f;
		}
		else
		if (reflectionBuff.valueType == 2)
		{
			attackPower	= reflectionBuff.value;
		}
		
		// 跳ね返し
		ReflectionType	refType	= ReflectionType.Attack;
		// Only the action reflection buff gives the ActionReflection type; attack and skill
		// reflection buffs queue ordinary Attack reflections.
		if( reflectionBuff.type == BuffType.ActionReflection )
		{
			refType	= ReflectionType.ActionReflection;
		}
		
		{
			// Each queued entry goes into m_reflectionTargets with no reflection ball yet; the
			// card's main attribute always gets one entry.
			ReflectionAttackParams		rap;
			rap					= new ReflectionAttackParams();
			rap.target			= attackEnemy;
			rap.damage			= attackPower;
			rap.percentageUp	= percentageUp;
			rap.valueUp			= valueUp;
			rap.attr			= this.GetAttr();
			rap.type			= refType;
			
			rap.reflectionBall = null;
			
			rap.buffType		= reflectionBuff.type;

			m_reflectionTargets.Add(rap);
		}

		// サブ属性のダメージ処理を登録する
		if (HasSubAttr() == true)
		{
			// A card with a sub attribute queues a second entry with the same power against the
			// same enemy, so the reflection is made once per attribute.
			ReflectionAttackParams		rap;
			rap					= new ReflectionAttackParams();
			rap.target			= attackEnemy;
			rap.damage			= attackPower;
			rap.percentageUp	= percentageUp;
			rap.valueUp			= valueUp;
			rap.attr			= GetSubAttr();
			rap.type			= refType;

			rap.reflectionBall = null;
			
			rap.buffType		= reflectionBuff.type;

			m_reflectionTargets.Add(rap);
		}

		// バフタイプによりエフェクトを決める
		switch( reflectionBuff.type )
		{
		case Card.BuffType.AttackReflection:
		case Card.BuffType.SkillReflection:
			// The receiving effect starts only if none is running, so several reflections in a row
			// share it; action reflection plays its own effect every time.
			if( m_reflectionReceivingEffect == null )
			{
				// 跳ね返し受付時のエフェクト
				InvokeReflectionReceiveEffect();
			}
			break;
			
		case Card.BuffType.ActionReflection:
			PlayActionReflectionActEffect();
			break;
		}
	}



	// ガード属性が一致すればガード値、ガード割合を加算する
	public static void	AddDamageCore_Guard( ref float guardRatio, ref int guardValue,
											 int enemyAttr, int guardAttr, int valueType, float value  )
	{
		// Works only from its arguments, so every guard source in AddDamageCore shares one
		// matching rule. valueType 2 adds a flat amount and any other type adds value/100 to the
		// ratio, so type 1 with value 20 adds 0.2. With enemyAttr -1 only a guardAttr of 31
		// counts.
		bool	bIsHit	= false;
		if( enemyAttr != -1 )
		{
			//敵の式属性をビット値変換して計算で検証
			int enemyAttrBitValue = Utils.ConvertAttributeBit(enemyAttr);
			// Example: an enemy bit of 2 with guardAttr 3 gives 2 != 0, a hit; with guardAttr 4 it
			// gives 0 and nothing is added.
			bIsHit = ( (enemyAttrBitValue & guardAttr) != 0);
		}
		else
		{
			//先制攻撃は全属性ガードのみ有効
			bIsHit	= ( guardAttr == 31 );
		}
		
		if( bIsHit )
		{
			if( valueType == 2 )
			{
				guardValue	= guardValue + (int)value;
			}
			else
			{
				guardRatio	= guardRatio + (value/100.0f);
			}
		}
	}
	
	/// <summary>
	/// ダメージ軽減値の算出
	/// </summary>
	/// <param name="param2"></param>
	/// <param name="param3"></param>
	/// <returns></returns>
	public int CalcHpReduceDamage( int param2, int param3 )
	{
		int		ret		= 0;
		// param2 1 treats param3 as a percent of max health rounded down: health 1500 at 12 gives
		// floor(180.0) = 180. param2 2 returns param3 unchanged, and any other value returns 0.
		if (param2 == 1)
		{
			float	rate	= param3 / 100f;
			float	tmp		= (int)param.health * rate;
			ret				= Mathf.FloorToInt( tmp );
		}
		else
		if (param2 == 2)
		{
			ret				= ( param3 );
		}
		return( ret );
	}
	
	/// <summary>
	/// バフデータをもとに、リレイズの回復HPを算出
	/// </summary>
	/// <returns>The reraise.</returns>
	/// <param name="reraiseBuff">Reraise buff.</param>
	private int	CalcReraiseHP( Buff reraiseBuff )
	{
		int		reraiseHP	= 0;
		// Percent type 1: health 2000 at 30 gives 600. Flat type 2 is capped at max health, and
		// any other type yields 0 before passing through Utils.AdjustZeroAndLessToOne.
		if (reraiseBuff.valueType == 1)
		{
			reraiseHP	= (int)((int)param.health * (reraiseBuff.value / 100f));
		}
		else
		if (reraiseBuff.valueType == 2)
		{
			reraiseHP	= Mathf.Min( (int)param.health, reraiseBuff.value );
		}
		// 0以下にはならない(＝最低でも現在HPは１)
		return( Utils.AdjustZeroAndLessToOne( reraiseHP ) );
	}

	// アニメ処理やデフォルトポジション復帰を行う
	void	OnCompleteDamageShake( )
	{
		// A card that was Active before the hit and has died returns to its default position and
		// goes Idle unless it is in a special skill; that Idle state then skips the Damage branch
		// below.
		if (state_backup == State.Active && IsDead())
		{
			SetDefaultPos(0.3f,iTween.EaseType.easeInOutBack);
			if(state!=State.SpecialSkill)SetState(State.Idle);
		}
		
		// 生きていれば通常ステートに戻す
		if (state == State.Damage)
		{
			// While still in Damage, the backed-up state decides the return: Active resumes,
			// anything else goes Idle, and a dead card on that path also leaves attack mode.
			if (state_backup == State.Active) {
				SetState(State.Active); //ATK_ACTIVE
			} else {
				SetState(State.Idle);
				if(IsDead()) SetAttackActive(false, true, iTween.EaseType.easeInOutQuart);
			}
		}
		// 回答スキル・魔法陣・アクティブ中は死亡時のみ攻撃状態を解除する
		else if (state == State.AnswerSkill || state == State.Mahoujin || state == State.Active)
		{
			if(IsDead()) SetAttackActive(false, true, iTween.EaseType.easeInOutQuart);
		}
	}
	
	//死亡した際の処理
	
	private void	OnDeath( int prevHp )
	{
		// HPを０にする
		param.currentHp			= 0;
		// HP is forced to 0 even if it went negative. Skill charge, advanced status, effects,
		// buffs, reflections and confusion and gamble targets are cleared before health is
		// recomputed and the gauge refreshed.
		param.isSkillCharged	= false;

		// 死亡したら育成状態を初期化してしまう
		ResetAdvancedStatus();

		m_CharaIcon.StopCharaImgColorTween();
		m_CharaIcon.SetCharaColor(DEAD_COLOR);
		
		// カード演出を削除
		DestroyEffect();

		// 生存状態からの死亡時のみ
		if (0 < prevHp)
		{
			// Counting, the death voice and the quest event run only when prevHp was above 0, so a
			// further lethal hit on a card already at 0 does not count it twice.
			PlayersStatus	playersStatus	= EL_Singleton<PlayersStatus>.GetInstance();
			playersStatus.IncrementTotalDeadCnt();
			Speak(CardVoiceConsts.Kind.DEAD, true, 0, null);
			
			// カード死亡リスナー
			QuestManager	questManager	= EL_Singleton<QuestManager>.GetInstance();
			if( questManager!=null )
			{
				questManager.NotifyObserver(new EventData( EventData.Pattern.DeadCard, this ));
			}
		}

		// バフ消し
		DestroyBuffs( false );
		
		// ステータスアップアビリティをオフ
		m_actionAwakeSkillController.OnDeath();
		
		// SPサポートのループエフェクトを削除
		RemoveEffectSpSupportFaceLoop();

		// ダメージ反射処理を削除
		CleanReflection();

		// 混乱処理を初期化
		ClearConfusedTarget();
        SetConfuseInvoke(false);

		// ギャンブル会心の対象を初期化
		ClearGambleCriticalTarget();

		// 属性反転解除
		ResetInverseAttrView();

		// HP再計算
		ResetCardHealth();
		param.AdjustHp();
		UpdateHpGage();
	}
	
	/// <summary>
	/// Raises the pre deck event.
	/// </summary>
	public void OnPreDeck()
	{
		// 死亡時ターン経過削除系
		
		Buff	wkBuff	= GetBuff(BuffType.DeathSend);
		if (wkBuff != null)
		{
			// During TurnEnd one turn is subtracted before the check, so a DeathSend buff with 1
			// turn left is removed then, while at other times it needs 0. Otherwise
			// UpdateWaitDeathTurn receives the adjusted count.
			int	turn	= wkBuff.turn;
			
			// ターン終了時は1ターン分減らして判定する
			if( EL_Singleton<QuizManager>.GetInstance().GetState() == QuizManager.State.TurnEnd ) turn--;
			
			if( turn <= 0 )
			{
				DestroyBuff( BuffType.DeathSend, true );
			}
			else
			{
				UpdateWaitDeathTurn( wkBuff, turn );
			}
		}
		
		// HP再計算
		ResetCardHealth();
		param.AdjustHp();
		UpdateHpGage();
	}

	/// <summary>
	/// Raises the deck event.
	/// </summary>
	public void OnDeck()
	{
		// テンション加速チャージエフェクト
		if (IsFullDamageAccumulatedValue() && !IsDead() && !IsCopyActionSkill())
		{
			// Each loop effect is created only for a living card that is not a copy-action-skill
			// card and whose accumulation is full.
			CreateDamageAccumulatedLoopEffect();
		}
		
		// テンション回復チャージエフェクト
		if (IsFullRecoverAccumulatedValue() && !IsDead() && !IsCopyActionSkill())
		{
			CreateRecoverAccumulatedLoopEffect();
		}
		
	}

	/// <summary>
	///  逃走時イベント
	/// </summary>
	public void OnEscape()
	{
		DestroyEffect();
	}
	
	/// <summary>
	/// 演出の削除処理
	/// </summary>
	private void DestroyEffect()
	{
		if (m_CharaIcon != null) {
            m_CharaIcon.ForceDeactivateFrameEffect();
        }

		// Each effect reference is nulled after Destroy, so a second call, such as OnEscape after
		// OnDeath, finds nothing left to destroy.
		if( specialSkillValidEffect != null )
		{
			UnityEngine.Object.Destroy( specialSkillValidEffect );
			specialSkillValidEffect		= null;
		}
		
		if( advancedSpecialSkillValidEffect != null )
		{
			UnityEngine.Object.Destroy( advancedSpecialSkillValidEffect );
			advancedSpecialSkillValidEffect		= null;
		}

		DestroyDamageAccumulatedEffect();
		DestroyRecoverAccumulatedEffect();
	}
	
	/// <summary>
	///  攻撃の計算
	/// </summary>
	/// <param name="time">攻撃時間</param>
	/// <param name="attackAttr">攻撃属性</param>
	/// <returns></returns>
	private bool SetupAttack(float time, int attackAttr)
	{
		// Returns true when the card ends in Return, which happens when no target is found. Musou
		// mode halves the attack time, turning 1.0 s into 0.5 s.
		float	attackTime	= time;
		
		// 無双モード時は攻撃時間を半分にする
		if( EL_Singleton<PlayersStatus>.GetInstance().IsPvnMusouMode() )
		{
			attackTime	*= 0.5f;
		}
		
		// Any previous attack ball and its appear and particle effects are removed before new ones
		// are created for this attack.
		if( m_attackBall != null )
		{
			m_attackBall.Cleanup();
			Destroy( m_attackBall.gameObject );
			m_attackBall	= null;
		}
		
		UnityEngine.Object.Destroy(apearEffect);
		UnityEngine.Object.Destroy(m_particleEffect);

		apearEffect	= null;
		m_particleEffect	= null;

		////////////////////////////
		// 全体攻撃開始
		if (_attackType == Card.AttackType.All)
		{
			Enemy[] enemies = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
			targets.Clear();
            if (EL_Singleton<GameManager>.GetInstance().IsCoop2P() || EL_Singleton<GameManager>.GetInstance().IsDefender())
            {
                // In co-op and defender modes the all-attack targets come from the simulated list
                // for this attribute, after which RemoveSimulatedTargetList is called for the same
                // attribute.
                targets = GetSimulatedEnemyList(attackAttr);
                if (targets != null)
                {
                    RemoveSimulatedTargetList(attackAttr);
                }
            }
            else
            {
                // Outside those modes only non-null enemies that accept damage and do not report
                // IsDeathContruct become targets.
                foreach (Enemy enemy in enemies)
                {
                    if (enemy == null)
                    {
                        continue;
                    }
                    if (enemy.IsValidDamage() == false)
                    {
                        continue;
                    }

                    if (enemy.IsDeathContruct()) continue;
                    targets.Add(enemy);
                }
            }

            // 有効な対象がいなかった場合は、全ての敵を対象にする
			if (targets.Count <= 0 && !EL_Singleton<GameManager>.GetInstance().IsCoop2P())
			{
				// Outside co-op an empty filtered list falls back to every enemy, including those
				// skipped above.
				foreach (Enemy enemy in enemies)
				{
					targets.Add(enemy);
				}
			}


            // ターゲット数だけ攻撃位置、ダメージを保存しておく
			if (targets.Count > 0)
			{
				Vector3[] tilTargets				= new Vector3[targets.Count];
				int[] damagesToTargets				= new int[targets.Count];
				// targetCount goes to CalculateFinalDamage: with TargetDamping None it equals the
				// number of targets, otherwise it is 1.
				if (_attackTargetDamping == SkillData.TargetDamping.None)
				{
					targetCount = targets.Count;
				}
				else
				{
					targetCount = 1;
				}

				bool debugCondition = false;
				// 敵に対して攻撃
				for (int count = 0; count < targets.Count; count++)
				{
					Enemy targetEnemy = targets[count];

                    tilTargets[count]	= targetEnemy.transform.position;

					// CalculateFinalDamage advances attackSeed by ref, and the reset to the
					// snapshot plus 1 makes each target move the seed by exactly one. Seed 10
					// becomes 11 after the first target and 12 after the second, however many
					// steps the calculation used.
					int tempAttackSeed = attackSeed;

					if (EL_Singleton<EnemyManager>.I.estimateAllBarrierValue > 0) debugCondition = true;
					else debugCondition = false;

					damagesToTargets[count] = CalculateFinalDamage(targetEnemy, IsValidAnswerSkill, EL_Singleton<DeckManager>.GetInstance().ComboNumForAS, (int)param.currentHp, targetCount, attackUpPercentageAS, attackUpValueAS, ref attackSeed, attackAttr);

					DamageUpParam damageUpParam = new DamageUpParam();
					CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);

                    // FixDamageWithBuff returns the amount added to the target's contractDamage;
                    // while estimateAllBarrierValue is above 0 that amount is set to 0 for every
                    // target.
                    int 	plusValue	= targetEnemy.FixDamageWithBuff(damagesToTargets[count], attackAttr, IsCriticalHit, damageUpParam);

					if(debugCondition) { plusValue = 0; }

                    targetEnemy.contractDamage += plusValue;

                    // 属性ごとの累計ダメージ
                    Enemy.Buff attrIncBuff = targetEnemy.GetBuff(Enemy.BuffType.AttrIncreaseGuard);
                    // The per-attribute total for the AttrIncreaseGuard buff is updated only with
                    // non-zero amounts.
                    if (attrIncBuff != null && plusValue != 0)
                        targetEnemy.UpdateAttrIncreaseAttackCount(plusValue, attackAttr, attrIncBuff, true);

					attackSeed = tempAttackSeed+1;
					
					// 協力プレイ時は事前計算済みのダメージを使う
					if( EL_Singleton<GameManager>.GetInstance().IsCoop2P() )
					{
						// In co-op the computed damage is replaced by the front entry of
						// m_preCalcDamageList, which is consumed; an empty list gives 0.
						if( m_preCalcDamageList.Count == 0 )
						{
							damagesToTargets[count]	= 0;
						}
						else
						{
							damagesToTargets[count]	= m_preCalcDamageList[0];
							m_preCalcDamageList.RemoveAt( 0 );
						}
					}
				}
				
				// 全体攻撃を生成
				SetAllAttackEffect( tilTargets, attackTime, damagesToTargets, attackAttr );
				
				// カードの状態を更新
				SetState(State.Lines);
			}
			else
			{
				// 攻撃対象が存在しない場合は帰還
				if( EL_Singleton<GameManager>.GetInstance().IsCoop2P() )
				{
					// With no targets, co-op drops all remaining precomputed damage before the
					// card returns.
					m_preCalcDamageList.Clear();
				}
				SetState(State.Return);
			}
		}
		////////////////////////////
		// 単体攻撃開始
		else
		{
            // A single attack passes at least 1 as targetCount to the damage calculation.
            if (targetCount == 0)
            {
                targetCount = 1;
            }

            if (EL_Singleton<GameManager>.GetInstance().IsCoop2P() || EL_Singleton<GameManager>.GetInstance().IsDefender())
            {
                target = SelectSimulatedFinalTarget(_currentAttackAttr);
            }
            else
            {
                target = SelectFinalTarget(_currentAttackAttr);
            }

            // When confusion targets a card, the seed still advances by one, but no damage is made
            // and the card goes back to Idle at its default position.
            if(TargetCardByConfuse != null)
            {
                int tempAttackSeed = attackSeed;
                attackSeed = tempAttackSeed + 1;

                SetDefaultPos(0.3f, iTween.EaseType.easeInOutBack);
                SetState(State.Idle);
            }
			else if (target != null || TargetEnemyByConfuse != null || TargetEnemyByGambleCritical != null)
            {
				// With no selected target, the gamble critical enemy is preferred over the
				// confusion enemy.
				if( target == null )
				{
					if( TargetEnemyByGambleCritical != null )
					{
						target	= TargetEnemyByGambleCritical;
					}
					else
					if( TargetEnemyByConfuse != null )
					{
						target	= TargetEnemyByConfuse;
					}
				}

				EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();
				Enemy damageTarget = target;
				// damageTarget receives the calculated damage, and its position sets the attack
				// direction. A confused card redirects it to its confusion enemy unless a
				// provoking enemy exists or gamble critical is active.
				if (IsConfusing() && !enemyManager.IsExistProvocationEnemy() && !HasGambleCritical())
					damageTarget = TargetEnemyByConfuse;

				Vector3		wkDefaultTargetVec		= damageTarget.gameObject.transform.position;

                int tempAttackSeed = attackSeed;
				damageTarget.isSameAttackOk	= true;
				int calculateDamage	= CalculateFinalDamage(damageTarget, IsValidAnswerSkill, EL_Singleton<DeckManager>.GetInstance().ComboNumForAS, (int)param.currentHp, targetCount, attackUpPercentageAS, attackUpValueAS, ref attackSeed, attackAttr);
				
				DamageUpParam damageUpParam = new DamageUpParam();
				CalcDamageUpParam(ref damageUpParam.damageUpRate, ref damageUpParam.damageUpValue);
				
                int 	plusValue	= damageTarget.FixDamageWithBuff(calculateDamage, attackAttr, IsCriticalHit, damageUpParam);
                damageTarget.contractDamage	+= plusValue;

                // 属性ごとの累計ダメージ
                Enemy.Buff attrIncBuff = damageTarget.GetBuff(Enemy.BuffType.AttrIncreaseGuard);
                if (attrIncBuff != null && plusValue != 0)
                    damageTarget.UpdateAttrIncreaseAttackCount(plusValue, attackAttr, attrIncBuff, true);

				attackSeed = tempAttackSeed+1;

				bool	wkIsChangeTargetVec	= false;
				// A gamble critical miss aims the effect at the gamble direction position, and the
				// flag passes that change to SetupAttackEffect.
				if( HasGambleCritical() && IsMissAttack() )
				{
					wkDefaultTargetVec	= GetGambleAttackDirectionPos();
					wkIsChangeTargetVec	= true;
				}
				
				// 協力プレイ時は事前計算済みのダメージを使う
				if( EL_Singleton<GameManager>.GetInstance().IsCoop2P() )
				{
					if( m_preCalcDamageList.Count == 0 )
					{
						calculateDamage	= 0;
					}
					else
					{
						calculateDamage	= m_preCalcDamageList[0];
						m_preCalcDamageList.RemoveAt( 0 );
					}
				}
				
                // レイド敵がスタン中は攻撃時間半減
				if (EL_Singleton<GameManager>.GetInstance().IsDefender() && target.IsRaidEnemyStunning())
				{
					// This checks target rather than damageTarget, and together with musou mode a
					// 1.0 s attack becomes 0.25 s.
					attackTime *= 0.5f;
				}
				SetupAttackEffect(wkDefaultTargetVec, attackTime, calculateDamage, attackAttr, wkIsChangeTargetVec);
				
				// カードの状態を更新
				SetState(State.Line);
			}
			else
			{
				// 攻撃対象が存在しない場合は帰還
				if( EL_Singleton<GameManager>.GetInstance().IsCoop2P() )
				{
					// With no target in co-op one precomputed entry is dropped per call; the card
					// returns only when one or none remain, clearing the last one, and otherwise
					// keeps its current state.
					if( m_preCalcDamageList.Count <= 1 )
					{
						if( m_preCalcDamageList.Count == 1 )
						{
							m_preCalcDamageList.Clear();
						}
						SetState(State.Return);
					}
					else
					{
						m_preCalcDamageList.RemoveAt( 0 );
					}
				}
				else
				{
					SetState(State.Return);
				}
			}
		}

		// キャラ画像を縮小
		if (_currentAttackNum <= 1 || state == State.Return)
		{
			// The character image shrinks on the last or only attack, or when returning, unless
			// the card has a sub attribute.
			if( !param.HasSubAttribute )
			{
				iTween.ScaleTo( CardCharaBig.transform.FindChild("mychara").gameObject, iTween.Hash("scale",new Vector3(0f,0f,0f),"time",0.5f,"absoluteapply",true));
			}
		}

		return state == State.Return;
	}

	/// <summary>
	/// 攻撃対象の敵を選び、選ばれなかった手動ターゲットを解除する
	/// </summary>
	/// <returns>The final target.</returns>
	/// <param name="atkAttr">Atk attr.</param>
	public Enemy SelectFinalTarget(int atkAttr, Dictionary<Enemy, int> simulationStack = null)
	{
        Enemy selectTarget = GetFinalTarget(atkAttr, simulationStack);

		// Manual targets are released only for the attribute attacking now: a main-attribute
		// attack landing elsewhere clears manualTarget, a sub-attribute one clears
		// manualSubTarget, and both apply when both attributes equal atkAttr.
		if (manualTarget != selectTarget && GetAttr() == atkAttr)
		{
			isTargeting = false;
			manualTarget = null;
		}

		if (manualSubTarget != selectTarget && GetSubAttr() == atkAttr)
		{
			isSubTargeting = false;
			manualSubTarget = null;
		}
		
		return selectTarget;
	}

    public Enemy SelectSimulatedFinalTarget(int atkAttr)
    {
        // Returns null when the simulated list is empty or has no entry for atkAttr. A found entry
        // also sets m_isGambleMissAttack from the simulation and is removed, and manual targets
        // are then released by the same rule as SelectFinalTarget.
        if (simulatedTargetList.Count <= 0)
        {
            return null;
        }
        Enemy simulatedTarget = null;
        SimulatedTargetData simulatedTargetData = GetSimulatedTargetList(atkAttr);
        if(simulatedTargetData != null)
        {
            simulatedTarget = simulatedTargetData.enemy;
			m_isGambleMissAttack	= simulatedTargetData.isMiss;
            RemoveSimulatedTargetList(atkAttr);

            if (manualTarget != simulatedTarget && GetAttr() == atkAttr)
            {
                isTargeting = false;
                manualTarget = null;
            }

            if (manualSubTarget != simulatedTarget && GetSubAttr() == atkAttr)
            {
                isSubTargeting = false;
                manualSubTarget = null;
            }
        }

        return simulatedTarget;
    }
}
