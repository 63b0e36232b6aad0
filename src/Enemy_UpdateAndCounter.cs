/*
 * Runs an enemy's per-frame behaviour, its counterattack queue and its reaction to a hit. Update
 * adds a floating bob, expires buffs whose turns have run out and rotates their icons one at a
 * time. It then removes loop effects whose buffs are gone and runs the Enemy.State machine, which
 * finishes attacks and handles death cleanup, raid death sequences and stun. Counter methods work
 * on counterTargets from the front: DoCounter passes the head to BasisCounter or
 * RaidBattleCounter, and raid counters end in RaidCommonCounterPostAction, which removes the head
 * again. SetupDamage chooses guard effects, the card shake and the damage text, then updates HP
 * and enters Damaged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class Enemy : Character
{
	protected virtual void Update()
	{
		this.CommitDamage(true, true);
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (!instance.IsDefender() && !instance.IsSingle3dBattle())
		{
			// Each frame adds FLOATING_DELTA_MOVE times sin((time + m_floatingStartTime) * 3) to
			// the local position. The position therefore oscillates with a period of about 2π/3 ≈
			// 2.1 s, and enemies with different start times move out of phase.
			base.transform.localPosition += UnityEngine.Vector3.up * (Enemy.FLOATING_DELTA_MOVE * UnityEngine.Mathf.Sin((Time.time + this.m_floatingStartTime) * 3f));
		}
		if (this.m_loopAbsoluteDefenseEffectTimer > 5f && this.IsAbsoluteDefense())
		{
			// Stopping by name before starting keeps a single running copy, because the string
			// form of StopCoroutine only reaches coroutines started by name.
			base.StopCoroutine("_ContinueAbsoluteDefenseEffect");
			base.StartCoroutine("_ContinueAbsoluteDefenseEffect");
		}
		this.m_loopAbsoluteDefenseEffectTimer += Time.deltaTime;
		if (this.buffs.Count > 0)
		{
			// The index advances only when a buff is kept, because Remove shifts the next buff
			// into slot i. With turns [0, 2, 0], the first buff is removed, i stays 0 and keeps
			// the former second buff, and then the last buff is removed.
			for (int i = 0; i < this.buffs.Count;)
			{
				Enemy.Buff buff = this.buffs[i];
				if (buff.turn <= 0 && !buff.isEndless)
				{
					// Each guard type first releases its own effect and zeroes its stored value,
					// so that no stale barrier or layer count survives the buff.
					if (buff.type == Enemy.BuffType.AccumulateDamageBlock)
					{
						this.SetReleaseEffectForBarrier(buff);
						this.BarrierValue = 0;
					}
					else if (buff.type == Enemy.BuffType.AbsoluteLayerBlock)
					{
						this.SetReleaseEffectForAbsoluteLayerBlock();
						this.AbsoluteLayerBlockValue = 0;
						this.PreAbsoluteLayerBlockValue = 0;
					}
					else if (buff.type == Enemy.BuffType.Provocation)
					{
						this.ReleaseProvocationEffect();
					}
					else if (buff.type == Enemy.BuffType.AttrIncreaseGuard)
					{
						this.ReleaseAttrIncreaseGuard(buff.attr);
					}
					UnityEngine.Object.Destroy(buff.icon);
					buff.icon = null;
					this.buffs.Remove(buff);
					// The icon rotation restarts from the first icon, since the flattened
					// positions have shifted after a removal.
					this.iconIndex = 0;
					this.iconTimer = 0f;
					if (buff.type == Enemy.BuffType.PowerUp)
					{
						// PowerUp is handled after the removal, so UpdatePowerUpSkill(0) and the
						// HP gauge refresh run with the buff already gone.
						this.UpdatePowerUpSkill(0);
						this.UpdateHpGauge();
					}
				}
				else
				{
					i++;
				}
			}
			// Only buffs with at least one icon sprite take part in the rotation, and PowerUp and
			// TimeBom are kept out of it.
			List<Enemy.Buff> list = new List<Enemy.Buff>();
			foreach (Enemy.Buff current in this.buffs)
			{
				if (current != null && current.iconSprites != null && current.iconSprites.Length >= 1)
				{
					Enemy.BuffType type = current.type;
					if (type != Enemy.BuffType.PowerUp)
					{
						if (type != Enemy.BuffType.TimeBom)
						{
							list.Add(current);
						}
					}
				}
			}
			if (0 < list.Count)
			{
				// num counts every sprite slot across the list as one flattened sequence, null
				// slots included. This pass hides all the sprites and recovers iconIndex as the
				// flattened position of the sprite left active on the previous frame; if several
				// are active, the last one wins.
				int num = 0;
				int j = 0;
				int count = list.Count;
				while (j < count)
				{
					Enemy.Buff buff2 = list[j];
					int k = 0;
					int num2 = buff2.iconSprites.Length;
					while (k < num2)
					{
						exSprite exSprite = buff2.iconSprites[k];
						if (exSprite != null)
						{
							if (exSprite.gameObject.activeSelf)
							{
								this.iconIndex = num;
							}
							exSprite.gameObject.SetActive(false);
						}
						num++;
						k++;
					}
					j++;
				}
				// If a removal or a changed sprite count leaves the index out of range, it is
				// clamped back to the first slot.
				if (this.iconIndex >= num || this.iconIndex < 0)
				{
					this.iconIndex = 0;
				}
				if (this.iconTimer > 1.5f)
				{
					// Every 1.5 s the rotation moves to the next slot and wraps. With num = 3 and
					// iconIndex = 2, the result is 0.
					this.iconIndex = (this.iconIndex + 1) % num;
					this.iconTimer = 0f;
				}
				// The alpha is sin(t / 1.5 · π) · 1.5, capped at 1. It fades in over about the
				// first 0.35 s, where sin = 2/3, holds at 1, and fades to 0 as t reaches 1.5 s. At
				// t = 0.75 the raw value is 1.5, which is capped to 1.
				float num3 = Mathf.Min(Mathf.Sin(this.iconTimer / 1.5f * 3.1415927f) * 1.5f, 1f);
				int num4 = 0;
				// num5 starts at −1 and is pre-incremented, so it follows the same flattened
				// numbering as the first pass. After a match, num5 never equals iconIndex again,
				// so only one sprite is shown.
				int num5 = -1;
				int count2 = list.Count;
				while (num4 < count2)
				{
					Enemy.Buff buff3 = list[num4];
					for (int l = 0; l < buff3.iconSprites.Length; l++)
					{
						num5++;
						if (this.iconIndex == num5)
						{
							buff3.iconSprites[l].gameObject.SetActive(true);
							buff3.iconSprites[l].color = new UnityEngine.Color(1f, 1f, 1f, num3);
							if (buff3.turnFontText != null)
							{
								// The turn counter text fades together with its icon.
								Utils.SetSpriteFontAlphaValue(buff3.turnFontText, num3);
							}
							break;
						}
					}
					num4++;
				}
				// The timer advances only while there are icons to rotate.
				this.iconTimer += Time.deltaTime;
			}
		}
		if (this.m_isAbsoluteDefense && !this.IsAbsoluteDefense())
		{
			// The flag still says absolute defense is on, but the check no longer does, so the
			// effect is cancelled.
			this.CancelAbsoluteDefense();
		}
		Enemy.Buff buff4 = this.GetBuff(Enemy.BuffType.AccumulateDamageBlock);
		// The barrier is torn down when its loop effect outlives the buff, or when the buff
		// remains but its value has been used up.
		if ((this.HasBarrierLoopEffect() && buff4 == null) || (buff4 != null && this.BarrierValue <= 0))
		{
			this.DeleteBarrierLoopEffect(0f);
			this.DestroyBuff(Enemy.BuffType.AccumulateDamageBlock);
			this.BarrierValue = 0;
			if (this.param != null)
			{
				this.param.estimateBarrierValue = 0;
			}
			// The manager-wide estimate is zeroed as well as this enemy's own estimate.
			EL_Singleton<EnemyManager>.I.estimateAllBarrierValue = 0;
		}
		Enemy.Buff buff5 = this.GetBuff(Enemy.BuffType.AbsoluteLayerBlock);
		// The absolute layer block uses the same rule: an orphaned loop effect or a depleted value
		// clears the effect, its text, the buff and both stored values.
		if ((this.HasAbsoluteLayerBlockLoopEffect() && buff5 == null) || (buff5 != null && this.AbsoluteLayerBlockValue <= 0))
		{
			this.DeleteAbsoluteLayerBlockLoopEffect(0f);
			this.DeleteAbsoluteLayerBlockText();
			this.DestroyBuff(Enemy.BuffType.AbsoluteLayerBlock);
			this.AbsoluteLayerBlockValue = 0;
			this.PreAbsoluteLayerBlockValue = 0;
			if (this.param != null)
			{
				this.param.estimateAbsoluteLayerBlockValue = 0;
			}
		}
		if (this.m_loopProvocationEffect != null && this.GetBuff(Enemy.BuffType.Provocation) == null)
		{
			UnityEngine.Object.Destroy(this.m_loopProvocationEffect);
			this.m_loopProvocationEffect = null;
		}
		Enemy.Buff buff6 = this.GetBuff(Enemy.BuffType.AttrIncreaseGuard);
		// The guard effect is removed once the AttrIncreaseGuard buff no longer exists.
		if (this.IsExistIncreaseGuardEffect() && buff6 == null)
		{
			this.DestroyIncreaseGuardEffect();
		}
		switch (this.GetState())
		{
		case Enemy.State.Entry:
			break;
		case Enemy.State.LoseAttackEntry:
			break;
		case Enemy.State.Idle:
			// HP at or below zero is clamped to 0, and then one death route is chosen:
			// RaidStateTop in defender and single-3D battles, Coop2PDeadWait in co-op 2P, and
			// OnDie otherwise.
			if (this.param != null && this.param.currentHp <= 0)
			{
				this.param.currentHp = 0;
				if (instance.IsDefender() || instance.IsSingle3dBattle())
				{
					this.SetState(Enemy.State.RaidStateTop);
				}
				else if (EL_Singleton<GameManager>.I.IsCoop2P())
				{
					this.SetState(Enemy.State.Coop2PDeadWait);
				}
				else
				{
					this.OnDie();
				}
			}
			else if (instance.IsDefender() && this.GetStunRatio() >= 1f && this.m_isStun)
			{
				this.SetState(Enemy.State.RaidStun);
			}
			break;
		case Enemy.State.Attack:
		{
			if (EL_Singleton<GameManager>.GetInstance().IsDefender() || instance.IsSingle3dBattle())
			{
				// In raid modes, m_isAttackEnd is consumed once and OnAttackFinished runs a single
				// time per attack.
				if (this.m_isAttackEnd)
				{
					this.m_isAttackEnd = false;
					this.OnAttackFinished();
				}
			}
			else
			{
				if (this._currentAction == null)
				{
					this.SetState(Enemy.State.Idle);
					break;
				}
				// Otherwise the current action is ticked each frame until it reports that it has
				// ended. In co-op 2P the enemy then waits in Coop2PAttackWait instead of returning
				// to Idle.
				this._currentAction.Update();
				if (this._currentAction.IsEnd())
				{
					this._currentAction = null;
					if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
					{
						this.SetState(Enemy.State.Coop2PAttackWait);
					}
					else
					{
						this.SetState(Enemy.State.Idle);
					}
				}
			}
			break;
		}
		case Enemy.State.AttackAll:
			if (this._attackType == Enemy.AttackType.Normal)
			{
				if (instance.IsDefender() || instance.IsSingle3dBattle())
				{
					if (this.m_isAttackEnd)
					{
						this.m_isAttackEnd = false;
						iTween.Complete(base.gameObject);
						this.OnAttackFinished();
					}
				}
				else if (base.transform.FindChild("AttackEffect") == null)
				{
					iTween.Complete(base.gameObject);
					// During an AI counter, OnAttackFinished runs at once rather than at the end
					// of the 0.5 s tween.
					if (this.IsAiCountering())
					{
						iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
						{
							"position",
							this.defaultPos,
							"time",
							0.5f,
							"absoluteapply",
							true
						}));
						this.OnAttackFinished();
					}
					else
					{
						iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
						{
							"position",
							this.defaultPos,
							"time",
							0.5f,
							"oncomplete",
							"OnAttackFinished",
							"absoluteapply",
							true,
							"absolutecomplete",
							true
						}));
					}
					// The x rotation is reset to 0 over the same 0.5 s as the move back.
					iTween.RotateTo(base.gameObject, iTween.Hash(new object[]
					{
						"x",
						0f,
						"time",
						0.5f,
						"absoluteapply",
						true
					}));
				}
			}
			break;
		case Enemy.State.Damaged:
			this.UpdateDamage();
			break;
		case Enemy.State.Dead:
			// _counter is a delay set elsewhere. The cleanup below runs once when it reaches zero.
			this._counter -= Time.deltaTime;
			if (this._counter <= 0f)
			{
				if (this.HasCounter() || this.IsCountering())
				{
					this.CleanCounter();
				}
				if (this.ai != null && this.ai.HasDeathAfterAI())
				{
					this.ai.IsDeathAfterActionMode = false;
					if (this.ai.data != null)
					{
						this.ai.data.isDeathAfterAttacking = false;
					}
				}
				// Counters, death-after AI flags and buffs are cleared before the card is hidden,
				// so no counter or buff logic acts on a dead enemy.
				this.DestroyBuffs();
				if (this.EnemyCard.activeInHierarchy)
				{
					if (!this.IsEscaped())
					{
						this.Speak(CardVoiceConsts.Kind.E_DEAD, true, 0, null);
					}
					// Removing the card's iTween component stops a running shake or move before
					// the card is deactivated.
					iTween component = this.EnemyCard.GetComponent<iTween>();
				    if (component != null)
				    {
				        UnityEngine.Object.Destroy(component);
				    }
				    this.SetActiveEnemyCard(false);
					this.SetHpBGActive(false);
					if (this.IsPlayDeathEffect())
					{
						this.PlayDeathEffect();
					}
					// The death-warrant flag is reset only after IsPlayDeathEffect has read it.
					this.m_isDeadByDeathWarrant = false;
					this.RefleshEffect();
					if (!this.IsEscaped())
					{
						EL_Singleton<EnemyManager>.GetInstance().StateObserver.Update(this, Enemy.State.Dead, false);
					}
					if (EL_Singleton<DeckManager>.IsValid())
					{
						EL_Singleton<DeckManager>.GetInstance().OnEnemyDead(this);
					}
				}
				// Disable restarts _counter at 1 s, so the children are deactivated one second
				// after this cleanup.
				this.SetState(Enemy.State.Disable);
				this._counter = 1f;
				EL_Singleton<EnemyManager>.GetInstance().AttachTreasure(this);
				this.m_isStun = false;
				// The enemy is unregistered from the map's CPC object when a quest map exists.
				if (EL_Singleton<QuestManager>.IsValid() && EL_Singleton<QuestManager>.I.MapManager != null)
				{
					CPCMapObject cPCMapObj = EL_Singleton<QuestManager>.I.MapManager.CPCMapObj;
					if (cPCMapObj != null)
					{
						cPCMapObj.Unregister(this, true);
					}
				}
			}
			break;
		case Enemy.State.Disable:
			this._counter -= Time.deltaTime;
			// After the delay, the dead-recover icon and the children are hidden on every frame
			// while the object is still active in the hierarchy.
			if (this._counter < 0f && base.gameObject.activeInHierarchy)
			{
				this.SetActiveDeadRecoverBuffIcon(false);
				Utils.DeactivateChildren(base.gameObject, false);
			}
			break;
		case Enemy.State.Skill:
			break;
		case Enemy.State.Coop2PDeadWait:
			break;
		case Enemy.State.RaidStateTop:
			// The damage list is cleared on every frame in this state.
			this.ClearDamageList();
			// The dead action runs before the die sequence. Its flag is cleared before starting so
			// the action runs once, and its callback re-enters RaidStateTop so the die branch is
			// checked next.
			if (this.m_isRaidEnemyDeadAction && !RaidEnemyCtrl.IsExecEnemyDeadAction)
			{
				this.m_isRaidEnemyDeadAction = false;
				this.PlayEnemyDeadActionAI(delegate
				{
					this.SetState(Enemy.State.RaidStateTop);
				    if (this.m_raidEnemyDeadActionEnd != null)
				    {
				        this.m_raidEnemyDeadActionEnd();
				    }
				}
				);
				break;
			}
			// The die branch needs m_isRaidEnemyDie and a false IsExecEnemyDead. The die flag is
			// not cleared here.
			if (this.m_isRaidEnemyDie && !RaidEnemyCtrl.IsExecEnemyDead)
			{
				this.PlayEnemyDieAI(delegate
				{
				    if (this.m_raidEnemyDieAIComplete != null)
				    {
				        this.m_raidEnemyDieAIComplete();
				    }
				    // When the die AI completes, the callback notifies the listener and plays the
				    // death animation. The inner callback moves to RaidFinish, fires
				    // m_raidEnemyEnd once and then nulls it, loops DeathLoop if the animation
				    // exists, and reports Dead to the observer.
				    RaidBaseCharacter.AnimationType deathLoopAnim = RaidBaseCharacter.AnimationType.DeathLoop;
					RaidEnemyCtrl.PlayDeathAnimation(this, delegate
					{
						this.SetState(Enemy.State.RaidFinish);
					    if (this.m_raidEnemyEnd != null)
					    {
					        this.m_raidEnemyEnd(this);
					        this.m_raidEnemyEnd = null;
					    }
					    if (RaidEnemyCtrl.HasAnimation(deathLoopAnim))
						{
							RaidEnemyCtrl.PlayAnimation(deathLoopAnim);
						}
						if (EL_Singleton<EnemyManager>.IsValid() && EL_Singleton<EnemyManager>.GetInstance().StateObserver != null)
						{
							EnemyStateObserver stateObserver = EL_Singleton<EnemyManager>.GetInstance().StateObserver;
							stateObserver.Update(this, Enemy.State.Dead, false);
						}
					}
					, !RaidEnemyCtrl.HasAnimation(deathLoopAnim));
			        // RaidDead is set right after the animation starts, before its callback runs.
			        // RaidDead does nothing, so the enemy waits there.
			        this.SetState(Enemy.State.RaidDead);
				}
				);
				break;
			}
			break;
		case Enemy.State.RaidDead:
			break;
		case Enemy.State.RaidFinish:
		{
			RaidBaseCharacter.AnimationType animationType2 = RaidBaseCharacter.AnimationType.DeathLoop;
			// Without a DeathLoop animation, both the controller and this object are deactivated.
			// With one, they stay visible and keep looping.
			if (!RaidEnemyCtrl.HasAnimation(animationType2))
			{
				if (RaidEnemyCtrl.gameObject.activeSelf)
				{
					RaidEnemyCtrl.gameObject.SetActive(false);
				}
				if (base.gameObject.activeSelf)
				{
					base.gameObject.SetActive(false);
				}
			}
			break;
		}
		case Enemy.State.RaidStunWait:
			// A defender enemy already at 0 HP skips the stun and takes the death route.
			if (EL_Singleton<GameManager>.GetInstance().IsDefender() && this.param.currentHp <= 0)
			{
				this.param.currentHp = 0;
				this.SetState(Enemy.State.RaidStateTop);
			}
			else
			{
				// The enemy state is reset unless the current state data reverts from stun by
				// itself. The enemy then plays the stun animation, enters RaidStun and takes the
				// stun damage rate.
				if (this.m_enemyStateCtrl != null && this.m_enemyStateCtrl.GetCurStateData() != null && !this.m_enemyStateCtrl.GetCurStateData().isRevertFromStun)
				{
					this.ResetEnemyState(true);
				}
				this.RaidEnemyCtrl.PlayStunAnimation();
				this.SetState(Enemy.State.RaidStun);
				this.ChangeDamageRate(this.m_stunDamageRate);
				this.m_isStun = true;
			}
			break;
		case Enemy.State.RaidStun:
			if (EL_Singleton<GameManager>.GetInstance().IsDefender() && this.param.currentHp <= 0)
			{
				this.param.currentHp = 0;
				this.SetState(Enemy.State.RaidStateTop);
			}
			break;
		case Enemy.State.RaidStunFinish:
			break;
		case Enemy.State.Coop2PAttackWait:
			break;
		case Enemy.State.LoseAttackDead:
			// This follows the Dead countdown, but it plays no voice, death effect or treasure
			// step. It also reparents the enemy under EnemyManager with unit scale.
			this._counter -= Time.deltaTime;
			if (this._counter <= 0f)
			{
				this.DestroyBuffs();
				if (this.EnemyCard.activeInHierarchy)
				{
					this.SetActiveEnemyCard(false);
					this.SetHpBGActive(false);
					base.transform.parent = EL_Singleton<EnemyManager>.GetInstance().transform;
					base.transform.localScale = UnityEngine.Vector3.one;
				}
				this.SetState(Enemy.State.Disable);
				this._counter = 1f;
				this.m_isStun = false;
			}
			break;
		}
		if (instance.IsDefender() || instance.IsSingle3dBattle())
		{
			if (this.RaidEnemyCtrl != null)
			{
				// In raid modes, after the state step, the transform follows the controller's
				// damage point every frame.
				base.transform.position = this.RaidEnemyCtrl.GetDamagePoint().position;
			}
		}
	}

	/// <summary>
	/// A death-warrant kill shows the effect only after the AI's death-after action has finished.
	/// An escaped enemy never shows it, and any other death shows it.
	/// </summary>
	private bool IsPlayDeathEffect()
	{
		if (this.m_isDeadByDeathWarrant)
		{
			if (this.ai != null && this.ai.IsFinishedDeathAfterAction())
			{
				return true;
			}
			return false;
		}
		if (this.IsEscaped())
		{
			return false;
		}
		return true;
	}

	private void PlayDeathEffect()
	{
		EffectController effectController = EffectManager.GetInstance().CreateLowEffect("Prefabs/Battle/Effect/Death");
		effectController.transform.parent = base.transform;
		effectController.transform.localPosition = UnityEngine.Vector3.zero;
		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			// In co-op 2P, every exSprite in the effect is redrawn through the battle camera.
			exSprite[] componentsInChildren = effectController.GetComponentsInChildren<exSprite>();
			foreach (exSprite exSprite in componentsInChildren)
			{
				exSprite.renderCamera = EL_Singleton<GameManager>.I.BattleCamera;
			}
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Kill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	public void SetupStun()
	{
		this.SetState(Enemy.State.RaidStunWait);
		// Stun is entered on the next Update through RaidStunWait, and the ready flag is cleared
		// at once.
		this.m_isReadyToStun = false;
	}

	/// <summary>
	/// The setter is public but the getter is private, so only Enemy can read the callback.
	/// </summary>
	public System.Action OnFinishedSkillAiCounter
	{
		private get;
		set;
	}

	public bool HasCounter()
	{
		return this.counterTargets.Count > 0;
	}

	public List<Enemy.CounterAttackParams> GetCounterTarges()
	{
		return this.counterTargets;
	}

	public bool IsCountering()
	{
		// Any of three signals counts: pending raid counters, a mirror effect still playing, or
		// the AI's counter mode.
		return this.m_counterCount > 0 || this.m_waitingCounterMirror || this.IsAiCountering();
	}

	public bool IsAiCountering()
	{
		return this.param != null && (this.param.ai != null && this.param.ai.isCounterMode);
	}

	public bool IsCounterFinish()
	{
		return this.counterTargets.Count <= 0;
	}

	public bool IsAlwaysCounterFinish()
	{
		return !this.m_IsAlwaysSSCounting;
	}

	/// <summary>
	/// Resets every piece of counter state, including the AI counter mode and the controller's
	/// skill counter loop.
	/// </summary>
	public void CleanCounter()
	{
		this.m_counterCount = 0;
		this.counterTargets.Clear();
		this.counteredCard.Clear();
		this.m_waitingCounterMirror = false;
		if (this.param != null && this.param.ai != null)
		{
			this.param.ai.isCounterMode = false;
		}
		if (this.RaidEnemyCtrl != null)
		{
			this.RaidEnemyCtrl.DeleteSkillCounterLoop();
		}
	}

	/// <summary>
	/// A null argument removes the head of the queue, which is how the finished raid counters
	/// consume it in order. Once the queue is empty, counteredCard is cleared too.
	/// </summary>
	protected void RemoveCounterTarget(Enemy.CounterAttackParams counterAttackParam)
	{
		if (counterAttackParam == null)
		{
			if (this.counterTargets.Count > 0)
			{
				this.counterTargets.RemoveAt(0);
			}
		}
		else
		{
			this.counterTargets.Remove(counterAttackParam);
		}
		if (this.IsCounterFinish())
		{
			this.counteredCard.Clear();
		}
	}

	private void ResetShowMultiAttackCounterLabelFlag()
	{
		this.m_isFinishShowMultiAttackCounterLabel = false;
	}

	public bool IsFinishShowMultiAttackCounterLabel
	{
		get
		{
			return this.m_isFinishShowMultiAttackCounterLabel;
		}
	}

	public void PrepareCounterParam()
	{
		// Clearing the flag lets the next AttackMulti counter show its label once more.
		this.ResetShowMultiAttackCounterLabelFlag();
	}

	public void DoCounter()
	{
		// Only the head of the queue is dispatched. Even with raid counter AI enabled, Attack and
		// AttackMulti still go through BasisCounter.
		if (this.counterTargets.Count > 0)
		{
			Enemy.CounterAttackParams counterAttackParams = this.counterTargets[0];
			if (this.IsEnableRaidCounterAI())
			{
				if (counterAttackParams.type == Enemy.CounterType.AttackMulti || counterAttackParams.type == Enemy.CounterType.Attack)
				{
					this.BasisCounter(counterAttackParams);
				}
				else
				{
					this.RaidBattleCounter(counterAttackParams);
				}
			}
			else
			{
				this.BasisCounter(counterAttackParams);
			}
		}
	}

	public void DoAlwaysSSCounter()
	{
		GameManager instance = EL_Singleton<GameManager>.I;
		if (!instance.IsDefender() && !instance.IsSingle3dBattle())
		{
			return;
		}
		if (!EL_Singleton<EnemyManager>.I.IsEnableNewAI())
		{
			return;
		}
		// A null target marks the always-on skill counter, which RaidBattleCounter treats
		// separately from the queued counters.
		this.RaidBattleCounter(null);
	}

	private bool IsEnableRaidCounterAI()
	{
		GameManager instance = EL_Singleton<GameManager>.I;
		// Needs a defender or single-3D battle, the new AI, and either the SkillCounterToAi or the
		// AttackCounterToAi buff.
		return (instance.IsDefender() || instance.IsSingle3dBattle()) && (EL_Singleton<EnemyManager>.I.IsEnableNewAI() && (this.GetBuff(Enemy.BuffType.SkillCounterToAi) != null || this.GetBuff(Enemy.BuffType.AttackCounterToAi) != null));
	}

	private void RaidBattleCounter(Enemy.CounterAttackParams targetParam)
	{
		// At game over or after death, all counter state is dropped instead of running a counter.
		if (EL_Singleton<DeckManager>.I.IsGameOver())
		{
			this.CleanCounter();
			return;
		}
		if (this.IsDead())
		{
			this.CleanCounter();
			return;
		}
		if (targetParam == null && this.IsRaidEnemyStun())
		{
			return;
		}
		if (targetParam != null)
		{
			// Each queued counter raises m_counterCount, and RaidCommonCounterPostAction lowers it
			// when the coroutine reports completion.
			this.m_counterCount++;
			this.ShowCounterSkillEffectUI(targetParam.type);
			if (this.RaidEnemyCtrl != null)
			{
				this.RaidEnemyCtrl.OnInvokeSkillCounter();
			}
		}
		if (targetParam == null)
		{
			// m_IsAlwaysSSCounting stays true until OnRaidFinishAlwaysSkillCounter clears it, and
			// IsAlwaysCounterFinish reads this flag.
			this.m_IsAlwaysSSCounting = true;
			base.StartCoroutine(this.RaidEnemyCtrl.ExecAlwaysSkillCounterAI(new System.Action(this.OnRaidFinishAlwaysSkillCounter)));
		}
		else if (targetParam.type == Enemy.CounterType.SkillToAi)
		{
			base.StartCoroutine(this.RaidEnemyCtrl.ExecSkillCounterAI(new System.Action(this.OnRaidFinishSkillCounter)));
		}
		else if (targetParam.type == Enemy.CounterType.AttackToAi)
		{
			base.StartCoroutine(this.RaidEnemyCtrl.ExecAttackCounterAI(new System.Action(this.OnRaidFinishAttackCounter)));
		}
	}

	private void OnRaidFinishAlwaysSkillCounter()
	{
		this.m_IsAlwaysSSCounting = false;
	}

	private void OnRaidFinishSkillCounter()
	{
		this.RaidCommonCounterPostAction();
	}

	private void OnRaidFinishAttackCounter()
	{
		this.RaidCommonCounterPostAction();
	}

	private void RaidCommonCounterPostAction()
	{
		// The head is removed before the count drops, so IsCountering turns false only after the
		// queue is updated.
		this.RemoveCounterTarget(null);
		this.m_counterCount--;
	}

	private void PlayEnemyDieAI(System.Action onCompleted)
	{
		// Without a controller, the callback runs at once so that the raid death flow can still
		// advance.
		if (this.RaidEnemyCtrl == null)
		{
			if (onCompleted != null)
			{
				onCompleted();
			}
			return;
		}
		base.StartCoroutine(this.RaidEnemyCtrl.ExecEnemyDead(onCompleted));
	}

	private void PlayEnemyDeadActionAI(System.Action onCompleted)
	{
		if (this.RaidEnemyCtrl == null)
		{
			if (onCompleted != null)
			{
				onCompleted();
			}
			return;
		}
		base.StartCoroutine(this.RaidEnemyCtrl.ExecEnemyDeadAction(onCompleted));
	}

	private void BasisCounter(Enemy.CounterAttackParams targetParam)
	{
		bool flag = true;
		// An AttackMulti label is shown only once between PrepareCounterParam calls, and
		// ShowCounterSkillEffectUI sets the flag that suppresses repeats.
		if (targetParam.type == Enemy.CounterType.AttackMulti && this.IsFinishShowMultiAttackCounterLabel)
		{
			flag = false;
		}
		if (flag)
		{
			this.ShowCounterSkillEffectUI(targetParam.type);
		}
		// The flag keeps IsCountering true while the mirror effect plays.
		this.m_waitingCounterMirror = true;
		this.CounterMirrorEffect(delegate
		{
			if (targetParam.type == Enemy.CounterType.AttackMulti || targetParam.type == Enemy.CounterType.Attack || targetParam.type == Enemy.CounterType.Skill || targetParam.type == Enemy.CounterType.Poison)
			{
				// Direct counter types apply their effect to every queued target at once, and then
				// the wait ends.
				foreach (Enemy.CounterAttackParams current in this.counterTargets)
				{
					this.SetCounterAttackEffect(current);
				}
				this.m_waitingCounterMirror = false;
			}
			else
			{
				if (targetParam.type == Enemy.CounterType.AttackToAi || targetParam.type == Enemy.CounterType.SkillToAi)
				{
					int num = 0;
					if (EL_Singleton<DeckManager>.GetInstance().IsGameOver())
					{
						this.CleanCounter();
					}
					else
					{
						// AI counter types get a running sequence index, and the loop stops as
						// soon as the queue becomes empty.
						foreach (Enemy.CounterAttackParams current2 in this.counterTargets)
						{
							this.SetCounterAiEffect(current2, num++);
						    if (this.counterTargets.Count <= 0)
						    {
						        break;
						    }
						}
					}
				}
			}
		});
	}

	private void ShowCounterSkillEffectUI(Enemy.CounterType counterType)
	{
		// The flag is set even when the enemy is dead, so a later AttackMulti label stays
		// suppressed.
		this.m_isFinishShowMultiAttackCounterLabel = true;
		if (this.IsDead())
		{
			return;
		}
		if (counterType == Enemy.CounterType.Attack || counterType == Enemy.CounterType.AttackToAi)
		{
			string counteredEffectText = GameString.GetString(Enemy.LABEL_INVOKE_COUNTER_ATTACK);
			base.StartCoroutine(this.RaidSkillInvokeEffect(counteredEffectText));
		}
		else if (counterType == Enemy.CounterType.Skill || counterType == Enemy.CounterType.Poison || counterType == Enemy.CounterType.SkillToAi)
		{
			string counteredEffectText2 = GameString.GetString(Enemy.LABEL_INVOKE_COUNTER_SKILL);
			base.StartCoroutine(this.RaidSkillInvokeEffect(counteredEffectText2));
		}
		else if (counterType == Enemy.CounterType.AttackMulti)
		{
			string counteredEffectText3 = GameString.GetString(Enemy.LABEL_INVOKE_COUNTER_ATTACK_MULTI);
			base.StartCoroutine(this.RaidSkillInvokeEffect(counteredEffectText3));
		}
	}

	protected virtual void SetupDamage(Enemy.Damage damage, bool needDamageEffect = true, bool needShowDamageFont = true)
	{
		// The listed effect types skip the generic hit effect.
		if (needDamageEffect && damage.effectType != Enemy.Damage.EffectType.MultiAttrATK && damage.effectType != Enemy.Damage.EffectType.MultiAttrMeteor && damage.effectType != Enemy.Damage.EffectType.DelayAttack && damage.effectType != Enemy.Damage.EffectType.BreakAttack && damage.effectType != Enemy.Damage.EffectType.Reflection && damage.effectType != Enemy.Damage.EffectType.Invalid)
		{
			this.SetupDamageEffect(damage);
		}
		// The flag decides whether the card shake plays, and each guard that fully absorbs the hit
		// clears it.
		bool flag = true;
		Enemy.Buff buff = this.GetBuff(Enemy.BuffType.DamageBlock);
		if (buff != null)
		{
			bool flag2 = true;
			// Damage of zero or less under DamageBlock counts as blocked. That selects the blocked
			// effect variant and cancels the shake.
			if (damage.val <= 0)
			{
				flag2 = false;
				flag = false;
			}
			if (!damage.isMissAttack)
			{
				this.CreateDamageBlockEffect(flag2, buff.skillId);
			}
		}
		Enemy.Buff buff2 = this.GetBuff(Enemy.BuffType.AccumulateDamageBlock);
		if (buff2 != null)
		{
			bool addLateUpdateEffect = true;
			bool flag3 = false;
			// A remaining barrier always suppresses the shake. The hit variant is chosen when the
			// damage is positive or an attribute absorb buff matches.
			if (this.BarrierValue > 0)
			{
				addLateUpdateEffect = false;
				flag = false;
				if (damage.val > 0)
				{
					flag3 = true;
				}
				if (this.HasAttrAbsorbBuff(damage.attr))
				{
					flag3 = true;
				}
			}
			if (!damage.isMissAttack)
			{
				this.CreateAccumulateDamageBlockEffect(buff2, addLateUpdateEffect, flag3);
			}
		}
		Enemy.Buff buff3 = this.GetBuff(Enemy.BuffType.AbsoluteLayerBlock);
		if (buff3 != null)
		{
			// The effect plays only when the layer count dropped since the last hit, and Pre is
			// updated on each call. From 3 to 2 the effect plays without the break and without a
			// shake; from 1 to 0 the break variant plays and the shake is allowed.
			if (this.PreAbsoluteLayerBlockValue > this.AbsoluteLayerBlockValue)
			{
				bool flag4 = true;
				if (this.AbsoluteLayerBlockValue > 0)
				{
					flag4 = false;
					flag = false;
				}
				this.CreateAbsoluteLayerBlockEffect(flag4);
			}
			this.PreAbsoluteLayerBlockValue = this.AbsoluteLayerBlockValue;
		}
		Enemy.Buff buff4 = this.GetBuff(Enemy.BuffType.AttrIncreaseGuard);
		// The guard effect plays only if no earlier guard has already suppressed the hit.
		if (buff4 != null && flag && this.IsValidAttrIncreaseGuard(damage.val, damage.attr) && !damage.isMissAttack)
		{
			this.CreateIncreaseGuardActEffect(buff4);
		}
		Enemy.Buff buff5 = this.GetBuff(Enemy.BuffType.AttrAbsorption);
		if (buff5 != null && damage.val <= 0)
		{
			flag = false;
			string text = string.Empty;
			// Attribute indexes are checked in order 0 to 4, and the first match names the effect.
			// An attribute holding indexes 1 and 3 gives "Water".
			if (Utils.IsContainAttrIndex(damage.attr, 0))
			{
				text = "Fire";
			}
			else if (Utils.IsContainAttrIndex(damage.attr, 1))
			{
				text = "Water";
			}
			else if (Utils.IsContainAttrIndex(damage.attr, 2))
			{
				text = "Thunder";
			}
			else if (Utils.IsContainAttrIndex(damage.attr, 3))
			{
				text = "Dark";
			}
			else if (Utils.IsContainAttrIndex(damage.attr, 4))
			{
				text = "Light";
			}
			if (text.Length > 0 && !damage.isMissAttack)
			{
				this.CreateAttrAbsorptionEffect(base.transform, text, "Absorb");
			}
		}
		Card card = damage.card;
		// A gamble-critical card that misses cancels the shake.
		if (card != null && card.HasGambleCritical() && damage.isMissAttack)
		{
			flag = false;
		}
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance.IsDefender() || instance.IsSingle3dBattle())
		{
			if (damage.canPlayDamageAnimation && !damage.isMissAttack)
			{
				this.PlayDamageAnimation();
			}
		}
		else if (flag && !this.IsDead())
		{
			iTween.Complete(this.EnemyCard.gameObject);
			iTween.ShakePosition(this.EnemyCard.gameObject, iTween.Hash(new object[]
			{
				"x",
				0.2f,
				"y",
				0.05f,
				"time",
				0.5f,
				"oncomplete",
				"OnCompleteDamageShake",
				"oncompletetarget",
				base.gameObject,
				"absoluteapply",
				true,
				"absolutecomplete",
				true
			}));
		}
		this.CheckAndResetDamageVal(damage);
		if (!this.IsDead())
		{
			if (needShowDamageFont)
			{
				// The large font is used only for special skill types 1 or 85 from a card of
				// rarity 9 or higher. A defender enemy also gains 1 stun point for each positive
				// hit.
				if (instance.IsDefender() || instance.IsCoop2P() || instance.IsSingle3dBattle())
				{
					if (damage.isSpecialSkill && (damage.specialSkillType == 1 || damage.specialSkillType == 85))
					{
						if (damage.card != null && damage.card.param.rarity >= 9)
						{
							this.SetupDamageFont(damage, true);
						}
						else
						{
							this.SetupDamageFont(damage, false);
						}
					}
					else
					{
						this.SetupDamageFont(damage, false);
					}
					if (instance.IsDefender() && damage.val > 0)
					{
						this.AddStunValue(1);
					}
				}
				else if (damage.isSpecialSkill && (damage.specialSkillType == 1 || damage.specialSkillType == 85) && damage.card.param.rarity >= 9)
				{
					this.SetupDamageFont(damage, true);
				}
				else
				{
					this.SetupDamageFont(damage, false);
				}
			}
		}
		QuestManager instance2 = EL_Singleton<QuestManager>.GetInstance();
		if (instance2 != null)
		{
			if (damage.val > 0)
			{
				instance2.NotifyObserver(new EventData(EventData.Pattern.EnemyReceivedDamage, this));
			}
			// The running total adds every value, including zero or negative ones, while the event
			// fires only for positive damage.
			instance2.SubMissionParams.AddTotalDamage(damage.val);
		}
		this._leastDamageAttr = damage.attr;
		// HP is captured before UpdateHP, so the answer skill receives the value from before the
		// hit.
		int num = this.param.currentHp;
		this.UpdateHP(damage);
		Card card2 = damage.card;
		if (card2 != null && card2.IsValidAnswerSkill && EL_Singleton<QuizManager>.I.GetState() == QuizManager.State.Attack)
		{
			card2.AnswerSkillAbsorptionProcess(damage.val, num);
		}
		if (instance.IsDefender() || instance.IsSingle3dBattle())
		{
			// In raid modes, Damaged is entered only when the state check allows it and the damage
			// permits it.
			if (this.RaidCheckMoveNextState(Enemy.State.Damaged) && damage.canMoveDamageState)
			{
				this.SetState(Enemy.State.Damaged);
			}
		}
		else if (this.state != Enemy.State.Disable || EL_Singleton<QuizManager>.GetInstance().GetBackupState() != QuizManager.State.NpcSkill)
		{
			this.SetState(Enemy.State.Damaged);
		}
	}
}
