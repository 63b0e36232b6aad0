/*
 * Maintains an enemy's buff list and its attack-turn countdown during battle. SetupBuff builds a
 * Buff, removes an existing one of the same type unless that type may stack, and picks an icon
 * parent by battle mode: raid style (defender or single 3D) or normal. It then creates the icon,
 * hides every existing icon sprite and appends the buff to the shared buffs list; if the raid icon
 * root is not ready yet, the buff goes to m_lateBuffList instead. FirstUpdateByTurn counts buff
 * turns down once per turn, while the Get and Destroy methods query and prune the same list.
 * OnAttackFinished returns the enemy to idle and calls OnPostAction, which resets
 * param.currentTurn; SetupTurn, SetNextTurn and progressAttackTurn count it down again.
 * PoisonDamage and FieldDamage produce damage entries.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Enemy : Character {

    // -----------------------------------------------------
    public void OnAttackFinished()
	{
		// While an AI counter is running, only counter cleanup and idle state are handled, and the
		// method returns early, so the turn reset in OnPostAction and the ChargeUp removal below
		// do not happen.
		if (IsAiCountering())
		{
			// AIが次の反撃を行い、カードをまだ使う可能性がある
			if (param != null && param.ai != null && counterTargets.Count <= 0 && CheckSingleFinishAiCounter())
			{
				CleanCounter();
			}

            //Idleタイプを再生
            if (IsEnableRaidCounterAI())
            {
                SetState(State.Idle);
                RaidEnemyCtrl.CrossFade(RaidBaseCharacter.AnimationType.Idle, DEFAULT_CAMSHAKE_RANGE);
            }
            // 敵AIが次の反撃を行い、カードをまだ使う可能性がある
            else if (m_counterCount <= 0 && counterTargets.Count <= 0 && state != State.Skill)
            {
                // AIによるカウンタースキルはAttack中に呼ばれるので
                // Attackを引き継がない。
                SetState(State.Idle);
            }
			return;
		}

		GameManager gm = EL_Singleton<GameManager>.I;
		// Raid-style battles also crossfade the 3D model. When the state controller reports a
		// non-normal state, that state's loopAnimation picks the clip.
		if (gm.IsDefender() || gm.IsSingle3dBattle())
		{
			if (m_enemyStateCtrl != null && !m_enemyStateCtrl.IsStateNormal()) {
				// The loop value is cast straight to AnimationType, so a non-negative value must
				// be a valid enum value; a negative value means idle.
				int loop = m_enemyStateCtrl.GetCurStateData().actData.loopAnimation;
				if (loop >= 0)
				{
					RaidEnemyCtrl.CrossFade ((RaidBaseCharacter.AnimationType)loop, DEFAULT_CAMSHAKE_RANGE);
				}
				else
				{
					RaidEnemyCtrl.CrossFade(RaidBaseCharacter.AnimationType.Idle, DEFAULT_CAMSHAKE_RANGE);
				}
			}
			else
			{
				RaidEnemyCtrl.CrossFade(RaidBaseCharacter.AnimationType.Idle, DEFAULT_CAMSHAKE_RANGE);
			}
		}

		// Skill state is left untouched so that a skill started during the attack keeps running.
		if (state != State.Skill)
		{
			SetState(State.Idle);
		}

		// Clears slow and resets the attack countdown for the next attack.
		OnPostAction(true);

        // The ChargeUp buff is removed only after an attack finishes, and the flag is cleared so
        // the removal happens once.
        if (m_isDeleteChargeUp)
        {
            DestroyBuff(BuffType.ChargeUp);
            m_isDeleteChargeUp = false;
        }
        
	}

    /// <summary>
    /// スキルを撃ち終え、敵が反撃スキルを連続で発動する可能性がないかどうかをチェック
    /// </summary>
    /// <returns></returns>
    private bool CheckSingleFinishAiCounter()
    {
        GameManager gm = EL_Singleton<GameManager>.I;
        // In raid-style battles this check always allows cleanup.
        if (gm.IsDefender() || gm.IsSingle3dBattle())
        {
            return true;
        }

        // A child named "AttackEffect" under this enemy means an attack effect is still active, so
        // another counter may still follow.
        if (transform.FindChild("AttackEffect") != null)
        {
            // カウンターに大して攻撃をする敵スキルが残っている場合は連続反撃しない
            return false;
        }

        // Counters still pending also block cleanup.
        if (m_counterCount > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 攻撃終了時に呼ばれる
    /// </summary>
    public void OnPostAction(bool isDeactivateSlow = true, bool withoutRefreshSpr = false)
	{
		// While HasAction is true, nothing is done: no count reset, no slow removal and no turn
		// reset.
		if(HasAction())
		{
			return;
		}

        // AI毎アクション回数をクリア
        PostAIActionCount();

       // During an immediate angry attack only the AI action counts are reset; slow and the
       // countdown stay as they are.
       if(EL_Singleton<EnemyManager>.I.IsImmediatelyAngryAttacking())
        {
			return;
        }
		
        // スロー状態を解除
        if(isDeactivateSlow)
		{
			// This runs before currentTurn is reassigned below, so Slow is removed only if the
			// countdown that led to this attack had reached 0. additionalTurn is cleared either
			// way.
			if(param.currentTurn <= 0)
			{
				param.status &= ~Status.Slow;
			}
			param.additionalTurn = 0;
		}

        // 次の攻撃ターンセット
        if(EL_Singleton<EnemyManager>.GetInstance().IsEnableNewAI())
        {
            param.currentTurn = RaidEnemyCtrl.GetAttackTurn();
        }
        else if (IsAngryMode() && ai != null && ai.AngryNumTurn > 0)
        {
            param.currentTurn = ai.AngryNumTurn;
        }
        else
        {
            param.currentTurn = param.turn;
        }

		// withoutRefreshSpr lets a caller update the countdown without redrawing the turn display.
		if (!withoutRefreshSpr)
		{
			RefreshAttackTurnSpr();
		}
	}

    /// <summary>
    /// 攻撃終了直後に呼ばれるコールバックの中から呼ぶ用
    /// </summary>
    public void OnPostRaidAIScriptAction(bool isDeactivateSlow)
    {
        // Forwards with withoutRefreshSpr left false, so the turn display is always refreshed.
        OnPostAction(isDeactivateSlow);
    }

    /// <summary>
    /// AI毎アクション回数のカウントを更新する
    /// </summary>
    private void PostAIActionCount()
    {
        if (ai == null)
        {
            return;
        }

        if (ai.data == null)
        {
            return;
        }

        GambitData[] gambits = ai.data.gambits;
        if(gambits == null || gambits.Length <= 0)
        {
            return;
        }

        // Every non-null gambit whose preemptive-attack parameter is enabled is reset; null
        // entries are skipped.
        for (int i = 0, iz = gambits.Length; i < iz; i++)
        {
            GambitData gambit = gambits[i];
            if(gambit == null)
            {
                continue;
            }

            if(gambit.IsEnablePreemptiveAttackParam())
            {
                gambit.ResetPreemptiveAttackParam();
            }
        }
    }

	public void PoisonDamage()
	{
		// Only the first Poison buff in the list is used, even if several exist.
		Buff poison = GetBuff(BuffType.Poison);
		if (poison == null)
			return;

		Damage damage = new Damage();
		damage.isBuffDamage = true;

		// 定数ダメージ
		if (poison.valueType == 2)
		{
			damage.card = null;
			damage.attr = -1;
			damage.val = Mathf.Max(0, poison.value);
			damage.effectType = Damage.EffectType.Poison;
		}
		// 割合ダメージ
		else if (poison.valueType == 1)
		{
			damage.card = null;
			damage.attr = -1;

			// valueType 1 is a percentage of current hp, rounded up. Example: value 10 and hp 95
			// give 9.5, so 10 damage.
			float rate = (float)poison.value / 100.0f;
			int val = Mathf.CeilToInt(param.hp * rate);
			damage.val = Mathf.Max(0, val);
			damage.effectType = Damage.EffectType.Poison;
		}

        // The damage sound is started only when it is not already playing, so poison ticks in the
        // same frame do not stack sounds.
        if(!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Damage))
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Damage, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
        // Damage is queued in _damageList here, not applied.
        _damageList.Add(damage);
	}

	public Damage FieldDamage(int attr, int damage, int value,
							  float random, int damageUpRate = 0, int damageUpValue = 0,
		                      SkillData.Type skillType = SkillData.Type.FLDAttack)
	{
        // Base damage ignores combo. In raid-style battles it is then scaled by GetDamageRate and
        // rounded up, e.g. 100 × 0.333 = 33.3, giving 34.
        int realDamage = Utils.CalculateSSDamageIgnoreCombo(damage, value, attr, param.attr, random, skillType);
        GameManager gm = EL_Singleton<GameManager>.I;
        if (gm.IsDefender() || gm.IsSingle3dBattle())
        {
            realDamage = Mathf.CeilToInt(realDamage * GetDamageRate());
        }

        // Field damage is sent as a non-skill, card-less hit of attack type All, flagged as buff
        // damage, and AddDamage's result is returned.
        var damageParam = new AddDamageParam();
		damageParam.card = null;
		damageParam.damageVal = realDamage;
		damageParam.damageAttr = attr;
		damageParam.attackType = Card.AttackType.All;
        damageParam.isSkill = false;
		damageParam.damageUpRate = damageUpRate;
        damageParam.damageUpValue = damageUpValue;
        damageParam.skillType = (int)skillType;
        damageParam.isBuffDamage = true;

        return AddDamage(damageParam);
	}

	#region Turn

	public void progressAttackTurn(int num = 1)
	{
		// The countdown is clamped at 0, e.g. 1 − 2 gives 0. It changes before the QuestManager
		// checks, so the early returns below only skip notifying the map object.
		param.currentTurn = Mathf.Max(0, param.currentTurn - num);

		// QuestManagerが使用できない場合は動かさない
		if (!EL_Singleton<QuestManager>.IsValid())
		{
			return;
		}

		if (EL_Singleton<QuestManager>.I.MapManager == null)
		{
			return;
		}

		CPCMapObject cpcMapObj = EL_Singleton<QuestManager>.I.MapManager.CPCMapObj;
		if (cpcMapObj != null)
		{
			cpcMapObj.ProgressAttackTurn(this, num);
		}
	}

	/// <summary>
	/// 各ターン始めに一回だけ呼ぶ(敵キャラ毎先ターンでの処理です)
	/// </summary>
	public void FirstUpdateByTurn()
	{
		// ターン数更新
		foreach (Buff buff in buffs)
		{
			// Endless buffs never count down here.
			if (buff.isEndless)
			{
				continue;
			}

			// DeathWarrant is held back while this flag is set; UpdateByProcessBuff clears the
			// flag.
			if (buff.type == BuffType.DeathWarrant
                && m_isNotCountDeathWarrantByTurnFirst)
            {
                continue;
            }

            // 残存ターンは既に設定されている場合は処理しません
            if (IsEscapeFirstUpdateTurn(buff))
            {
                // The flag is cleared as soon as one buff matches, and that buff keeps its turn
                // count this time.
                m_isEscapeFirstUpdateTurn = false;
                continue;
            }

            // 今回の敵の行動で残りのターンが減らないようにします
            if (m_skipProcessBuffList.Contains(buff))
            {
                continue;
            }

            // Turns can go below zero here; this method removes no buffs.
            buff.turn--;

			switch (buff.type)
			{
				case BuffType.TimeBom:

					// 時限爆弾エフェクトのインジケーターを更新する
					if (buff.icon != null)
					{
						var loopEffect = buff.icon.GetComponent<BattleEffect_SS_TimeBom_Loop>();
						if (loopEffect != null)
						{
							// Indicator fill is remaining turns over initial turns, with initTurn
							// at least 1. Example: turn 2 and initTurn 4 give 0.5.
							float indicatorPct = (float)buff.turn / Mathf.Max(buff.initTurn, 1);
							loopEffect.Refresh(indicatorPct);
						}
					}
					break;
			}
		}
		// Per-turn records are reset so the next turn starts clean.
		counteredCard.Clear();
        m_skipProcessBuffList.Clear();
        m_isNeedDamageVoice = true;
	}

	public void UpdateByProcessBuff()
	{
        ResetNotCountDeathWarrantByTurnFirst();
	}

	public Transform GetBuffIconRoot()
	{
        Transform retRoot = null;

        GameManager gm = EL_Singleton<GameManager>.I;
        // Uses the same root choice as SetupBuff's non-TimeBom path: parts objects use their own
        // RaidBuffRoot, and other raid enemies use the root indexed by enemyIndex.
        if (gm.IsDefender() || gm.IsSingle3dBattle())
        {
            if (IsPartsObject)
            {
                retRoot = RaidBuffRoot;
            }
            else
            {
                retRoot = EL_Singleton<QuizManager>.GetInstance().GetRaidBuffRoot(RaidEnemyCtrl.enemyIndex);
            }
        }
        else
        {
            retRoot = BuffIconRoot.transform;
        }

		return retRoot;
	}

	public void SetupBuff(Buff srcBuff)
	{
		if (srcBuff == null)
		{
			return;
		}

		// Copies the fields but passes skillId 0 and the source's remaining turn; the original
		// initTurn is kept.
		SetupBuff(srcBuff.type, srcBuff.value, srcBuff.valueType,
				  srcBuff.attr, srcBuff.turn, 0, srcBuff.value2,
				  srcBuff.value3, srcBuff.value4, srcBuff.value5, srcBuff.value6,
				  srcBuff.initTurn, srcBuff.isAllBarrier);
	}

	// 敵スキルが名前付き引数で呼ぶ形 (defDown は value2: パワーアップなら攻撃力の上昇率).
	// stack, useMaxSp, aver, dir, revival, seNo, lowRatio はこの版のバフに無い. seNo を最後に置くのは上の形と型の並びを分けるため.
	public void SetupBuff(BuffType type, int param, int paramType, int attrBit, int numTurn,
		int stack, int defDown, int useMaxSp, int aver, int dir, int revival, bool lowRatio, int seNo)
	{
		SetupBuff(type, param, paramType, attrBit, numTurn, 0, defDown);
	}

    // MultiMiscで使っているので修正時には注意
    public void SetupBuff(
        BuffType type, int value, int valueType, int attr, int turn,
        int skillId     = 0, int value2 = 0, int value3 = 0, int value4 = 0, int value5 = 0, int value6 = 0,
		int initTurn    = -1, bool isAllBarrier = false)
	{
		// Only PowerUp and TimeBom may stack. For other types DestroyBuff removes just the first
		// existing buff of that type.
		if (!CanSetBuffMulti(type))
		{
			DestroyBuff(type);
		}
		// attr is an attribute bit mask (AttrAbsorption tests bits 1 to 16); values above 31 fall
		// back to 0.
		if (attr > 31)
		{
			attr = 0;
		}
        
		Buff buff = new Buff();
		buff.type = type;
		buff.value = value;
		buff.valueType = valueType;
		buff.value2 = value2;
		buff.attr = attr;
		buff.turn = turn;
		buff.skillId = skillId;
		buff.value3 = value3;
		buff.value4 = value4;
		buff.value5 = value5;
		buff.value6 = value6;
		buff.isAllBarrier = isAllBarrier;
		// An initTurn of -1 means the initial turn count equals turn.
		if(initTurn != -1)
		{
			buff.initTurn = initTurn;
		}
		else
		{
			buff.initTurn = turn;
		}
        Transform buffIconRoot = null;
        Vector3 effectScale = Vector3.one;
        GameManager gm = EL_Singleton<GameManager>.I;
        bool allowAdd = true;
		// In raid-style battles, if the controller or its icon root is missing, the buff is queued
		// in m_lateBuffList and the method returns. In that case no icon is made, existing icons
		// stay visible and buffs is unchanged.
		if (gm.IsDefender() || gm.IsSingle3dBattle())
		{
            switch (type) {
                case BuffType.TimeBom:
                    if (RaidEnemyCtrl == null
                    || EL_Singleton<QuizManager>.GetInstance().GetRaidBuffRoot(RaidEnemyCtrl.enemyIndex) == null) {
                        m_lateBuffList.Add(buff);
                        return;
                    }
                    // A TimeBom prefers the raid system effect transform. If there is none, it
                    // falls back to BuffIconRoot at the small 0.015 scale used in normal battles.
                    buffIconRoot = RaidEnemyCtrl.GetSystemEffectTrans();
                    if (buffIconRoot == null) {
                        buffIconRoot = BuffIconRoot.transform;
                        effectScale = new Vector3(0.015f, 0.015f, 1f);
                    }
                    break;
                default:
        			if (IsPartsObject)
        			{
                        buffIconRoot = RaidBuffRoot;
        			}
        			else
        			{
        				if (RaidEnemyCtrl == null)
        				{
        					m_lateBuffList.Add(buff);
        					return;
        				}
        				buffIconRoot = EL_Singleton<QuizManager>.GetInstance().GetRaidBuffRoot(RaidEnemyCtrl.enemyIndex);

        				// バフ設置対象のRaidBuffRootが生成されるまで、設置する予定のバフをキューに積んでおく。
        				// このタイミングではRaidBuffRootは生成されていない
        				if (buffIconRoot == null)
        				{
        					m_lateBuffList.Add(buff);
        					return;
        				}
        			}
                    break;
            }
		}
		else
		{
			// Normal battles always use BuffIconRoot with a 0.015 scale on icons.
			buffIconRoot = BuffIconRoot.transform;
            effectScale = new Vector3(0.015f, 0.015f, 1f);
		}

		switch (type)
		{
			case BuffType.Guard:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/ShieldIcon", buffIconRoot, effectScale);
				buff.icon.GetComponent<ShieldIcon>().SetAttribute("up_shield", buff.attr);
				break;
			case BuffType.AttackCounter:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/CounterIcon", buffIconRoot, effectScale);
				break;
			case BuffType.AttackCounterMulti:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/CounterMultiIcon", buffIconRoot, effectScale);
				break;
			case BuffType.SkillCounter:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/CounterSkillIcon", buffIconRoot, effectScale);
				break;
			case BuffType.ChargeUp:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/ChargeUpIcon", buffIconRoot, effectScale);
				break;
			case BuffType.Poison:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/PoisonIcon", buffIconRoot, effectScale, 
                    new Vector3(0.85f, 1.2f, -0.2f));
				break;
			case BuffType.DamageBlock:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/DamageBlockIcon", buffIconRoot, effectScale);
				break;
			case BuffType.AttackCounterToAi:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/CounterIcon", buffIconRoot, effectScale);
				break;
			case BuffType.SkillCounterToAi:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/CounterSkillIcon", buffIconRoot, effectScale);
				break;
			case BuffType.AbsoluteDefense:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/AbsoluteDefenseIcon", buffIconRoot, effectScale);
				break;
			case BuffType.DeathWarrant:
                // The DeathWarrant icon is placed by hand, not through CreateBuffIcon, and gets a
                // red remaining-turn label.
                buff.icon = Instantiate(Resources.Load("Prefabs/Battle/Effect/DeathSendIcon")) as GameObject;
                if (buff.icon != null)
                {
                    buff.icon.transform.parent = buffIconRoot;
                    buff.icon.transform.localPosition = new Vector3(0.85f, 1.2f, -0.2f);
                    buff.icon.transform.localRotation = buffIconRoot.rotation;
                    buff.icon.transform.localScale = effectScale;
                    CreateBuffTurnFont(buff, BUFF_TURN_FONT_POS, BUFF_TURN_FONT_SCALE, Color.red);
                }
                break;

			case BuffType.TimeBom:
				// Read before the new buff is added, so the count covers only existing bombs.
				var sameTimeBombs = GetBuffs(BuffType.TimeBom);
				// With value6 ≥ 0 and five or more bombs, the new bomb competes with the most
				// recently added one. If its value6 is smaller, it takes over that bomb's icon and
				// point number and the old bomb is removed; otherwise it is not added. Example:
				// last value6 3, new 2, so it replaces.
				if ((buff.value6 >= 0) && (sameTimeBombs.Count >= 5))
				{
					Buff addedLastBuff = sameTimeBombs[sameTimeBombs.Count - 1];

					// 時限爆弾バフは表示上限数を越えて増えはしないので
					// Icon以外の情報はこの場で反映させておく
					if (buff.value6 < addedLastBuff.value6)
					{
						buff.icon = addedLastBuff.icon;
						addedLastBuff.icon = null;
						buff.value5 = addedLastBuff.value5;

						// 残ターンの短い方を有効にするので、長い方は表示上限数外にするために削除する
						buffs.Remove(addedLastBuff);

						if (buff.icon != null)
						{
							// 時限爆弾エフェクトのインジケーターを満タンにする
							var loopEffect = buff.icon.GetComponent<BattleEffect_SS_TimeBom_Loop>();
							loopEffect.Refresh(1f);
						}
					}
					else
					{
						// 表示上限の時限爆弾が残ターンも表示上限数以上にあるならば
						// この時限爆弾は追加しない
						allowAdd = false;
					}
				}
				else
				{
					// 起動演出のエフェクトを生成する
					buff.icon = EL_Singleton<BattleSkillManager>.GetInstance().SearchAndInstantiate(
						"EF_CH_TimeBom_3D_Enemy_Loop_Base", "EF_CH_TimeBom_owe7g0bgyr");
	
					if (buff.icon != null)
					{
						// ポイント番号未指定なら生成済みの時限爆弾の番号から逆算して重複しない番号に設定する
						int pointNo = buff.value5;
						// With no point given, the lowest free point from 0 to 4 is used. Example:
						// existing points 0 and 2 give 1. If all five are taken, pointNo keeps its
						// negative value.
						if (pointNo < 0)
						{
							if (sameTimeBombs.Count > 0)
							{
								List<int> pointNos = new List<int>(sameTimeBombs.Count);
								for (int i = 0; i < sameTimeBombs.Count; ++i)
								{
									// Each existing TimeBom is expected to carry an icon with the
									// loop component that holds its point number.
									var existTimeBombEffect = sameTimeBombs[i].icon.GetComponent<BattleEffect_SS_TimeBom_Loop>();
									pointNos.Add(existTimeBombEffect.PointNo);
								}

								for (int i = 0; i < 5; ++i)
								{
									// 逆算した中から未使用の番号を探して採用する
									if (!pointNos.Contains(i))
									{
										pointNo = i;
										break;
									}
								}
							}
							else
							{
								pointNo = 0;
							}
						}
						buff.value5 = pointNo;
	
						Transform effectTrans = buff.icon.transform;
						effectTrans.parent = buffIconRoot;
						// The effect starts at point 0's position; the loop component is given the
						// target position for its own point.
						effectTrans.localPosition = GetTimeBomEffectPos(0);
						effectTrans.localRotation = buffIconRoot.transform.rotation;
	
						// 起動演出終了後に繰り返しループ演出に切り替えるコンポーネントを追加する
						var loopEffect = buff.icon.AddComponent<BattleEffect_SS_TimeBom_Loop>();
						loopEffect.PointNo = pointNo;
						loopEffect.PointPosition = GetTimeBomEffectPos(pointNo);
						// The indicator starts at remaining over initial turns, normally full for
						// a new bomb.
						float indicatorPct = (float)buff.turn / Mathf.Max(buff.initTurn, 1);
						loopEffect.Play(indicatorPct, null);
					}
				}
				break;
			case BuffType.PowerUp:
				// A PowerUp given turn -1 never expires.
				if (turn == -1)
				{
					buff.isEndless = true;
				}
				break;
			case BuffType.AttrAbsorption:
				// AttrAbsorption builds an empty parent with one child icon for each set attribute
				// bit. Example: attr 5 (1|4) gives Fire and Thunder children.
				Dictionary<int, string> suffixAttrPair = new Dictionary<int, string>();
				suffixAttrPair.Add(1, "Fire");
				suffixAttrPair.Add(2, "Water");
				suffixAttrPair.Add(4, "Thunder");
				suffixAttrPair.Add(8, "Dark");
				suffixAttrPair.Add(16, "Light");

				buff.icon = new GameObject("AttrAbsorptionIcon");
				buff.icon.transform.parent = buffIconRoot;
				buff.icon.transform.localPosition = BUFF_ICON_POS;
				buff.icon.transform.localRotation = Quaternion.identity;
                buff.icon.transform.localScale = effectScale;

				foreach (int absorbAttr in suffixAttrPair.Keys)
				{
					if ((attr & absorbAttr) == 0)
						continue;

					string suffix = suffixAttrPair[absorbAttr];
					string path = "Prefabs/Battle/Effect/AttrAbsorptionIcon_" + suffix;
					GameObject icon = (GameObject)Resources.Load(path);
					var child = (GameObject)Instantiate(icon);
					child.transform.parent = buff.icon.transform;
					child.transform.localPosition = Vector3.zero;
					child.transform.localScale = Vector3.one;
					child.transform.localRotation = Quaternion.identity;
				}
				break;
			case BuffType.AttrWeaken:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/DownShieldIcon", buffIconRoot, effectScale);
				buff.icon.GetComponent<DownShieldIcon>().SetAttribute(buff.attr);
				break;

			case BuffType.AccumulateDamageBlock:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/AccumulateDamageBlockIcon", buffIconRoot, effectScale);
				// The starting block value is kept in value5 alongside value.
				buff.value5 = value;
				SetAccumulateDamageBlockEffect(buff.isAllBarrier);
				break;

			case BuffType.AbsoluteLayerBlock:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/AbsoluteLayerBlockIcon", buffIconRoot, effectScale);
				// Same as above: value5 keeps the starting value.
				buff.value5 = value;
				SetAbsoluteLayerBlockEffect();
				break;

			case BuffType.Provocation:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/ProvocationIcon", buffIconRoot, effectScale);
				SetProvocationEffect();
				break;

			case BuffType.AbsoluteGoldDefense:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/AbsoluteGoldDefenseIcon", buffIconRoot, effectScale);
				break;

			case BuffType.Escape:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/EscapeIcon", buffIconRoot, effectScale);
                CreateBuffTurnFont(buff, ESCAPE_BUFF_TURN_FONT_POS, BUFF_TURN_FONT_SCALE, Color.red);
                break;
            case BuffType.Predation:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/PredationIcon", buffIconRoot, effectScale, PREDATION_BUFF_ICON_POS);
                CreateBuffTurnFont(buff, PREDATION_BUFF_FONT_POS, PREDATION_BUFF_FONT_SCALE, Color.red);
                // Predation never expires, whatever turn is passed.
                buff.isEndless = true;
                break;

			case BuffType.AttrIncreaseGuard:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/IncreaseGuardIcon", buffIconRoot, effectScale);
				buff.icon.GetComponent<ShieldIcon>().SetAttribute("ico_increaseGuard", buff.attr);
				SetupAttrIncreaseGuardEffect(buff);
				break;

			case BuffType.Overheat:
                CreateBuffIcon(buff, "Prefabs/Battle/Effect/OverheatIcon", buffIconRoot, effectScale);
				buff.icon.GetComponent<OverheatIcon>().SetAttribute(buff.attr);
				break;

            case BuffType.Panic:
                CreatePanicBuffIconAndEffect(buff, buffIconRoot, effectScale);
                break;
        }

		if (buff.icon != null)
		{
			// Sprites are cached, including inactive ones. In normal battles each material's
			// render queue is raised by one so it draws after same-queue materials.
			buff.iconSprites = buff.icon.GetComponentsInChildren<exSprite>(true);

			// レンダリング順序の設定
			if (!gm.IsDefender() && !gm.IsSingle3dBattle())
			{
				foreach (exSprite sprite in buff.iconSprites)
				{
					sprite.renderer.material.renderQueue += 1;
				}
			}
		}

        // The new buff is not in the list yet, so only older icons are hidden; iconTimer is reset
        // with them.
        foreach (var existBuff in this.buffs)
        {
            if (existBuff.icon == null || existBuff.iconSprites == null)
            {
                continue;
            }

            for (int i = 0; i < existBuff.iconSprites.Length; ++i)
            {
                existBuff.iconSprites[i].gameObject.SetActive(false);
            }
        }

		iconTimer = 0f;

		// When a TimeBom is rejected, the steps above have still run, but the buff is not stored.
		if (allowAdd)
		{
			buffs.Add(buff);
        }

		// The raid buff effect plays even when the buff was not added.
		if (gm.IsDefender() || gm.IsSingle3dBattle())
		{
            if (RaidEnemyCtrl != null) {
                RaidEnemyCtrl.PlayBuffEffect(type);
            }
		}

		// Musou mode sets the icon to the parent's origin, overriding offsets applied above.
		if (EL_Singleton<PlayersStatus>.I.IsPvnMusouMode() && buff.icon != null)
		{
			buff.icon.transform.localPosition = Vector3.zero;
		}
	}

	private void CreateBuffIcon(Buff buff, string path, Transform parent, Vector3 scale, Vector3 pos)
	{
		// The icon takes the parent's world position and rotation before it is parented. Assigning
		// the parent keeps that world placement, so it sits at the parent's origin; pos is then
		// added in local space, and scale replaces the copied scale.
		buff.icon = (GameObject)Instantiate(Resources.Load(path));
		buff.icon.transform.localPosition = parent.position;
		buff.icon.transform.localRotation = parent.rotation;
		buff.icon.transform.localScale = parent.localScale;
		buff.icon.transform.parent = parent;
		buff.icon.transform.localPosition += pos;
        buff.icon.transform.localScale = scale;
	}

	private void CreateBuffIcon(Buff buff, string path, Transform parent, Vector3 scale)
	{
        // The default icon offset is BUFF_ICON_POS.
        CreateBuffIcon(buff, path, parent, scale, BUFF_ICON_POS);
	}

    // 残りターンフォントの設置
    private void CreateBuffTurnFont(Buff buff, Vector3 pos, Vector2 scale, Color fontColor)
	{
		// The label is parented under buff.icon, so the icon must already exist. It shows the turn
		// count at creation time, and its shader skips depth testing so it is not hidden by
		// geometry.
		buff.turnFont = Instantiate(Resources.Load("Prefabs/Battle/Effect/IconTurnTextFont")) as GameObject;

		buff.turnFont.transform.parent = buff.icon.transform;
		buff.turnFont.transform.localScale = Vector3.one;

		buff.turnFontText = buff.turnFont.GetComponent<exSpriteFont>();
		buff.turnFontText.transform.localPosition = pos;
        buff.turnFontText.scale = scale;
		buff.turnFontText.botColor = fontColor;
        buff.turnFontText.renderer.material.shader = Shader.Find("ex2D/Alpha Blended Font (No Z Test)");
        buff.turnFontText.text = buff.turn.ToString();
		buff.turnFontText.Commit();
	}

    private void CreatePanicBuffIconAndEffect(Buff buff, Transform iconParent, Vector3 iconScale)
    {
        // buff.value is read as a PANIC_TYPE. Only HAGAN4 creates an icon; any other value leaves
        // buff.icon unset.
        var type = (PANIC_TYPE)buff.value;
        switch (type)
        {
        case PANIC_TYPE.HAGAN4:
            CreateBuffIcon(buff, "Prefabs/Battle/Effect/HaganPanicIcon", iconParent, iconScale);
            break;
        }
    }

	/// <summary>
	/// Returns the earliest added buff of the type, or null.
	/// </summary>
	public Buff GetBuff(BuffType type)
	{
		foreach (Buff buff in buffs)
		{
			if (buff.type == type)
			{
				return buff;
			}
		}
		return null;
	}

	public void ForceProcessBuff(BuffType type)
	{
		Buff buff = GetBuff(type);
		if (buff == null)
			return;
		
		// Decrements only the first buff of the type, without the skip rules in FirstUpdateByTurn.
		buff.turn--;
	}

	public Buff GetBuffLast(BuffType type)
	{
		// Scans from the end to return the most recently added buff of the type.
		for (int i = buffs.Count - 1; i >= 0; --i)
		{
			var buff = buffs[i];
			if (buff.type == type)
			{
				return buff;
			}
		}
		return null;
	}

	public List<Buff> GetBuffs(BuffType targetType)
	{
		List<Buff> ret = new List<Buff>();
		foreach (Buff buff in buffs)
		{
			if (buff.type == targetType)
			{
				ret.Add(buff);
			}
		}
		return ret;
	}

	public void DestroyBuffs()
	{
		// Destroys every icon and empties the list; PowerUp stats are recalculated only when param
		// exists.
		foreach (Buff buff in buffs)
		{
			Destroy(buff.icon);
			buff.icon = null;
		}

		buffs.Clear();

        if(param != null)
        {
            //パワーアップバフで上昇してるステータスを0に
            UpdatePowerUpSkill(0);
            UpdateHpGauge();
        }
	}

	public void DestroyBuffs(BuffType type)
	{
		List<Buff> instances = new List<Buff>();

		// Matches are collected first so that buffs is not changed while it is being enumerated.
		foreach (Buff buff in buffs)
		{
			if (buff.type == type)
			{
				instances.Add(buff);
			}
		}

		foreach (Buff buff in instances)
		{
			if (buffs.Contains(buff))
			{
				Destroy(buff.icon);
				buff.icon = null;
				buffs.Remove(buff);
			}
		}
	}

	public void DestroyBuff(BuffType type)
	{
		// Removes only the first match and returns at once, so removing inside the loop does not
		// skip entries.
		for (int i = 0; i < buffs.Count; i++)
		{
			Buff buff = buffs[i];
			if (buff.type == type)
			{
				Destroy(buff.icon);
				buff.icon = null;
				buffs.Remove(buff);

                // Removing a PowerUp recalculates the stats it raised and redraws the HP gauge.
                if (buff.type == BuffType.PowerUp)
                {
                    //パワーアップバフで上昇してるステータスを0に
                    UpdatePowerUpSkill(0);
                    UpdateHpGauge();
                }

				return;
			}
		}
	}

    /// <summary>
    /// このBuffを連続で設置可能か
    /// </summary>
	private bool CanSetBuffMulti(BuffType type)
	{
		bool ret = false;
		// Any type not listed here is single: a new one replaces the old one in SetupBuff.
		switch (type)
		{
			case BuffType.PowerUp:
			case BuffType.TimeBom:
				ret = true;
				break;
		}
		return ret;
	}

    /// <summary>
    /// パワーアップバフでHP上昇が有効か
    /// </summary>
	public bool IsEnableHpUpByPowerUp()
	{
		// True when any PowerUp has a positive value (the HP increase).
		var powerUps = GetBuffs(BuffType.PowerUp);
		foreach (var buff in powerUps)
		{
			if (buff.value > 0)
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// パワーアップバフで攻撃力上昇が有効か
    /// </summary>
	public bool IsEnableAtkUpByPowerUp()
	{
		// True when any PowerUp has a positive value2 (the attack increase).
		var powerUps = GetBuffs(BuffType.PowerUp);
		foreach (var buff in powerUps)
		{
			if (buff.value2 > 0)
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// バフによる効果を反映させる
    /// </summary>
    /// <param name="isResume">多重掛けを除去している時はFalse</param>
	public void ApplyBuffParam(bool isResume)
	{
		bool upHp = IsEnableHpUpByPowerUp();
		bool upAtk = IsEnableAtkUpByPowerUp();
		// Stats, gauge and effect are refreshed only when a PowerUp raises HP or attack; isResume
		// is passed on to the effect.
		if(upHp || upAtk)
		{
            UpdatePowerUpSkill(0);
            UpdateHpGauge();
			InvokePowerUpEffect(upHp, upAtk, isResume);
		}
	}

	protected void RefleshEffect()
	{
		// Resets scale and picks the card by rarity: below 11 uses EnemyCard, exactly 11 uses
		// LegendEnemyCard.
		transform.localScale = Vector3.one;

		GameObject card = null;

		if (param.rarity < 11)
		{
            card = EnemyCard;
		}
		else if(param.rarity == 11)
		{
            card = LegendEnemyCard;
		}

        //カードのShaderを戻さないと半透明のままになることがある
        card.renderer.material.shader = m_defaultShader;
        card.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	public int GetAttackTurn()
	{
		return param.currentTurn;
	}

	public void SetupTurn()
	{
		// スタンはターン経過にしないための処理
		if (EL_Singleton<GameManager>.GetInstance().IsDefender() && IsRaidEnemyStun())
		{
			AddStunTime();
		}
		else
		{
			SetNextTurn();
			RefreshAttackTurnSpr();
		}
	}

    /// <summary>
    /// 次のターン数をセットする
    /// </summary>
	private void SetNextTurn()
	{
		// With a state controller present, stunValue is a percent chance to freeze the countdown
		// this turn. Random.Range(0,100) gives 0 to 99, so stunValue 30 freezes on 30 of 100
		// values, and 100 or more always freezes.
		int progressNum = 1;
		if (m_enemyStateCtrl != null && m_enemyStateCtrl.GetCurStateData() != null && 
			m_enemyStateData.stunValue > 0 && 
			m_enemyStateData.stunValue > UnityEngine.Random.Range(0,100))
		{
			//ターン数が経過しない
			progressNum = 0;
		}

		// 敵の攻撃ターン数を1進める
		progressAttackTurn(progressNum);

        // ターンのターン末尾に呼ばれる用の敵ステート遷移ループ
        if (m_enemyStateCtrl != null)
        {
		    // Tells the state controller whether the countdown has just reached 0.
		    m_enemyStateCtrl.NextTurnStep(param.currentTurn == 0);
        }
	}
	#endregion
}
