/*
 * Sets up an enemy for battle, runs its entry animation and tracks its per-turn battle state.
 * SetEnemyData must run first because it assigns param, which nearly every other member reads. It
 * also builds the AI, the EnemyState controller and the orb UI. Init resets per-battle flags and
 * hides the HP frame. SetupEntry then starts a tween chain: OnBossApperUpdate moves the enemy,
 * OnBossApperFinished adds a second rise and a spin, and OnBossApperFinished2 returns the enemy to
 * Idle and shows the HP frame again. Damage is queued in _damageList, and CommitDamage consumes
 * one entry per call. The barrier value is read from and written to a pool shared through
 * EnemyManager whenever the barrier buff is marked all-barrier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class Enemy : Character
{
	/// <summary>
	/// Init sets this back to false, so it only reflects hits made since the last initialization.
	/// </summary>
	public bool IsHittingSkill { get; set; }		// スキルを当てたか

	// フォントの強制更新（初期化後のフォント色を設定して更新するのに使用）
	private void CommitFontTurn()
	{
        // Both turn-count fonts are committed together, so colours set after initialization show
        // on the five-enemy layout and on the normal layout alike.
        m_fiveEnemyFontTurn.Commit();
        fontTurn.Commit();
	}

	/// <summary>
	/// 死亡後残りターン数表示で、初回ターン1上げを行わない
	/// </summary>
	public void SetNotCountDeathWarrantByTurnFirstFlag(bool flag)
	{
		m_isNotCountDeathWarrantByTurnFirst = flag;
	}

	/// <summary>
	/// 死亡後残りターン数表示で、初回ターン1上げを行わない
	/// </summary>
	public void ResetNotCountDeathWarrantByTurnFirst()
	{
		m_isNotCountDeathWarrantByTurnFirst = false;
	}

    /// <summary>
    /// Maps a value to an effect size by checking it against two borders in turn. A value below the
    /// S-to-M border gives S. Otherwise a value below the M-to-L border gives M. Anything else
    /// gives L.
    /// </summary>
    public static Damage.EffectType GetDamageEffectID(int value)
    {
        if (value < kSpecialSkillEffect_S_to_M_BorderValue) {
            return Damage.EffectType.S;
        }
        if (value < kSpecialSkillEffect_M_to_L_BorderValue) {
            return Damage.EffectType.M;
        }
        return Damage.EffectType.L; 
    }

    // ダメージリストを持っているかどうか
    public bool IsExistDamageListCount { get { return _damageList.Count > 0; } }

    // ダメージリストを発動せずにクリアする（演出が伴う場面で発動しない事があるのでその対処）
    public void ClearDamageList()
    {
        // The null check makes this callable before the list exists, and clearing drops queued
        // damage without applying it.
        if (_damageList != null) {
            _damageList.Clear();
        }
    }

    // レイドボスが攻撃される際のエフェクトを破棄
    void DestroyRaidAttackEffect()
    {
        if (RaidEnemyCtrl == null) {
            return;
        }
        Transform damagePoint = RaidEnemyCtrl.GetDamagePoint();
        if (damagePoint == null) {
            return;
        }
        // Unity's Destroy is deferred until after the current frame's update, so childCount and
        // the child indices stay stable while this loop runs.
        for (int i = 0; i < damagePoint.childCount; i++) {
            if (damagePoint.GetChild(i) == null) {
                continue;
            }
            GameObject go = damagePoint.GetChild(i).gameObject;
            Destroy(go);
        }
    }

	/// <summary>
	/// The getter returns 0 when there is no param or no AccumulateDamageBlock buff. If that buff
	/// is all-barrier and an EnemyManager exists, the value is read from the shared pool instead of
	/// this enemy's own param.
	/// </summary>
	public int BarrierValue
	{
		get
		{
			if (param == null) { return 0; }

            Buff currentBuff = GetBuff(BuffType.AccumulateDamageBlock);
            if (currentBuff == null) { return 0; }

            if (currentBuff.isAllBarrier && EL_Singleton<EnemyManager>.IsValid()) {
                return EL_Singleton<EnemyManager>.I.AllBarrierValue;
            }
			return param.barrierValue;
		}
		// Mirrors the getter. A write is ignored when there is no param or no barrier buff, so
		// setting a barrier never creates one.
		set
		{
			if (param == null) { return; }

            Buff currentBuff = GetBuff(BuffType.AccumulateDamageBlock);
            if (currentBuff == null) { return; }

            if (currentBuff.isAllBarrier && EL_Singleton<EnemyManager>.IsValid()) {
                EL_Singleton<EnemyManager>.I.AllBarrierValue = value;
			} else {
                param.barrierValue = value;
			}
		}
	}

    public bool IsPreAllBarrier { get; set; }

	/// <summary>
	/// Without param the getter returns 0 and the setter ignores the write.
	/// </summary>
	public int AbsoluteLayerBlockValue
	{
		get
		{
			if (param == null) { return 0; }
			return param.absoluteLayerBlockValue;
		}
		set
		{
			if (param == null) { return; }
			param.absoluteLayerBlockValue = value;
		}
	}
    public int PreAbsoluteLayerBlockValue
    {
        get { return m_preAbsoluteLayerBlockValue; }
        set { m_preAbsoluteLayerBlockValue = value; }
    }

	public int TempValue
	{
		get { return m_tempValue; }
		set { m_tempValue = value; }
	}

    /// <summary>
    /// 外部ダメージ登録
    /// </summary>
    /// <param name="dmg"></param>
    public void AddExternalConstDamage(Damage dmg, bool isAddContractDamage = false)
    {
        _damageList.Add(dmg);

        if (isAddContractDamage) {
            contractDamage += dmg.val;
        }
    }
    
    // ダメージ終了Check
    public bool IsDamageEnd()
    {
        // Every state other than Damaged counts as finished, including Death and Entry.
        return GetState() != State.Damaged;
    }

    //時間リセット
    public void ResetCounterTime()
    {
        _counter = 0.0f;
    }

    // Access
    public State GetState()
    {
        return (state);
    }
    public void SetState(State _state)
    {
        state = _state;
    }

    /// <summary>
    /// This is a bitwise flag test, so it is true if any bit of check is set. For example, check =
    /// Slowly | another flag returns true when only Slowly is present.
    /// </summary>
    public bool IsAbnormalStatus(Status check)
    {
		if (param == null) { return false; }
		return ((param.status & check) != 0);
    }
    
    /// <summary>
    /// Pushes the next action back and replaces the recorded extra turns. For example, currentTurn
    /// 2 with SetSlowly(1) gives currentTurn 3 and additionalTurn 1.
    /// </summary>
    public void SetSlowly(int additional_turn)
    {
		param.currentTurn += additional_turn;
		param.additionalTurn = additional_turn;
		param.status |= Status.Slowly;
    }
    
    /// <summary>
    /// Unlike SetSlowly, this accumulates the extra turns. Continuing the example above,
    /// AddSlowly(2) gives currentTurn 5 and additionalTurn 3.
    /// </summary>
    public void AddSlowly(int additional_turn)
    {
		param.currentTurn += additional_turn;
		param.additionalTurn += additional_turn;
		param.status |= Status.Slowly;
    }

    public void PlaySlowlyEffect()
    {
        // The delay effect is parented to this enemy and placed slightly in front of it. The enemy
        // shakes 0.25 along x for 0.5 s.
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_delay"));
        obj.transform.parent = transform;
        obj.transform.localPosition = new Vector3(0,0,-0.4f);
        iTween.ShakePosition(gameObject, iTween.Hash("x", 0.25f, "time", 0.5f));
        // The sound is started only when it is not already playing, so repeated calls do not stack
        // the same SE.
        if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.SpecialSkill_Delay)) {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_Delay, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }
    
    public int CounterCount
    {
        get { return m_counterCount; }
    }
    
    /// <summary>
    /// Records the HP at the start of the turn for CalcTurnDamage. It also clears m_isSetupAction
    /// so an action can be set up again this turn.
    /// </summary>
    public void SetTurnStartHP()
    {
        m_turnStartHP = param.currentHp;
        m_isSetupAction = false;
    }
    
    public void CalcTurnDamage()
    {
        // The result is HP lost since SetTurnStartHP. For example, 1000 at the start and 750 now
        // gives 250. If HP rose during the turn, the result is negative.
        m_turnDamage = m_turnStartHP - param.currentHp;
    }
    public int GetTurnDamage()
    {
        return m_turnDamage;
    }
    
    public void AddTurnUsedSkill(int skillType)
    {
        // The list keeps order and duplicates, while the one-shot set collapses repeats of the
        // same skill type.
        m_turnUsedSkillList.Add(skillType);
    }
    
    public void AddTurnUsedSkillOneShot(int skillType)
    {
        m_turnUsedSkillListOneShot.Add(skillType);
    }
    
    public void ClearTurnUsedSkill()
    {
        m_turnUsedSkillList.Clear();
        m_turnUsedSkillListOneShot.Clear();
    }
    
    /// <summary>
    /// Both getters return the live collections, so a caller that changes them changes this enemy's
    /// record. ClearTurnUsedSkill empties both together.
    /// </summary>
    public List<int> GetTurnUsedSkill()
    {
        return m_turnUsedSkillList;
    }
    
    public HashSet<int> GetTurnUsedSkillOneShot()
    {
        return m_turnUsedSkillListOneShot;
    }

    public void SetEffectAccumulateDamageBlock(GameObject obj)
    {
        m_effectAccumulateDamageBlockForAll = obj;
    }
    
    public GameObject GetEffectAccumulateDamageBlock()
    {
        return m_effectAccumulateDamageBlockForAll;
    }

    // 再開BWの攻撃有効中か
    public bool IsResumeAttack { get; protected set; }

    // レジェンドエネミーかどうか
    public bool IsLegend { get { return param != null && param.rarity == 11; } }

    /// <summary>
    /// Resets per-battle flags and prepares the HP frame. The frame is hidden and scaled to zero in
    /// x and y until SetupEntry or OnBossApperFinished2 restores HP_DEFAULT_SCALE.
    /// </summary>
    public virtual void Init(Vector3 hpGaugeOffset = default(Vector3))
    {
		_counter = 0.0f;
        SetState(State.Idle);
		// A random offset between 0 and 2 seconds is drawn once for each Init.
		m_floatingStartTime = UnityEngine.Random.Range (0.0f, 2.0f);

        SetHpBGRenderCamera(EL_Singleton<GameManager>.GetInstance().BattleCamera);

        SetupHpGuagePosition(hpGaugeOffset);
        // HP枠非表示
        SetHpBGActive(false);
        // スケール調整
        SetHpBGScale(new Vector3(0.0f, 0.0f, 1.0f));
        SetHpBGRotation(transform.rotation);

        // シングル、防衛だったら敵バナーを出さない
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        // In defender and single 3D battles, both enemy banners are hidden and the HP frame stays
        // off.
        if (gm.IsDefender() || gm.IsSingle3dBattle()) {
            EnemyCard.renderer.enabled = false;
            LegendEnemyCard.renderer.enabled = false;
            SetHpBGActive(false);
        }

		EnemyManager	manager = EL_Singleton<EnemyManager>.GetInstance();
		SetHpGaugeShader(manager.m_ShaderBg);
        m_fiveEnemyTurnBG.renderer.material.shader = manager.m_ShaderTurnBg;
        // Lowering the turn background's render queue by one makes it draw before the turn font,
        // which uses the queue set through SetFontTurnShader.
        m_fiveEnemyTurnBG.renderer.material.renderQueue -= 1;
        SetFontTurnShader( manager.m_ShaderTurn );

        if (IsMultiHpGauge())
        {
            // With several HP bars, the queues are set in order: background at base, sub gauge at
            // base + 1, and main gauge at base + 2, so the main gauge draws on top.
            int baseQueue = HpBG.renderer.material.renderQueue;
            SubHpGauge.gameObject.renderer.material.renderQueue = baseQueue + 1;
            HpGauge.gameObject.renderer.material.renderQueue = baseQueue + 2;
        }

        UpdateHpGauge();

        // Captured here, before SetupEntry's tween moves the object, so it holds the placed
        // position rather than the lowered one.
        defaultPos = transform.position;

        if (EnemyCard != null)
        {    
            EnemyCard.transform.localPosition = Vector3.zero;
        }

        IsHittingSkill = false;

        m_IsAlreadyChangedCards = false;
        m_isDeadByPredation = false;
        m_isAlreadySetupDeathAI = false;
        if (param != null) {
            param.isEscaped = false;
        }

        SetActiveDeadRecoverBuffIcon(false);
	}

	/// <summary>
	/// The model is built only when m_enemyModel is still null, so repeated calls do nothing. The
	/// model starts inactive.
	/// </summary>
	public void SetupRaidEnemyModel(EnemyData _emData, RaidAnimEventData _evData, int enemyIndex)
	{
		if ((m_enemyModel == null)) {
			m_enemyModel = (GameObject)GameObject.Instantiate(Resources.Load("Models/Enemy/RaidBossBase"));
			RaidEnemyCtrl = m_enemyModel.GetComponent<RaidEnemy>();
			RaidEnemyCtrl.Init(this, _emData, _evData, enemyIndex);
			m_enemyModel.SetActive(false);

			// クエストが開始されていないとBuffの検証に失敗するので、後のタイミングで情報の保存だけしておく
            foreach (Buff buff in m_lateBuffList) { 
                // The deferred buffs are replayed only here. The repop variant below does not
                // replay m_lateBuffList.
                SetupBuff(buff);
            }
		}
	}
	public void SetupRaidRepopEnemyModel(EnemyData _emData, RaidAnimEventData _evData, int enemyIndex)
	{
		if ((m_enemyModel == null)) {
			m_enemyModel = (GameObject)GameObject.Instantiate(Resources.Load("Models/Enemy/RaidBossBase"));
			RaidEnemyCtrl = m_enemyModel.GetComponent<RaidEnemy>();
			RaidEnemyCtrl.InitForRepop(this, _emData, _evData, enemyIndex);
			m_enemyModel.SetActive(false);
		}
	}

    /// <summary>
    /// In the battle state with the tween, the enemy drops 6 units and then rises 4 over 4 s after
    /// the delay, ending 2 below its start. OnBossApperFinished then adds the last 2, so the enemy
    /// finishes at its original height.
    /// </summary>
    public void SetupEntry(float delay)
    {
		SetState (State.Entry);

		if ( EL_Singleton<QuestManager>.GetInstance ().state == (int)QuestManager.State.BATTLE )
        {
            GameManager gm = EL_Singleton<GameManager>.GetInstance();
            if (gm.IsDefender() || gm.IsSingle3dBattle()) {
                // シングル、防衛戦のときは、カードのカウント合わせをしない
            } else {
                // バトル演出待ちか判定 ※待つ場合は他端末通信に依存してしまうので、待たない場合更新を行わない
                bool isWait = true;
                // When a massive-raid helper attack is playing, the tween and particle are skipped
                // and the enemy stays where it is.
                if (gm.IsMassiveRaid() && EL_Singleton<QuizManager>.I.IsPlayMassiveRaidHelperAttack) {
                    isWait = false;
                }
                
                if (isWait) {
                    // 床面から4ｍ上に拘束物を下ろす
                    gameObject.transform.localPosition += new Vector3(0.0f, -6.0f, 0.0f);
                    iTween.ValueTo(gameObject, iTween.Hash("from", gameObject.transform.localPosition,
                                                           "to", gameObject.transform.localPosition + (Vector3.up * 4.0f),
                                                           "time", 4.0f,
                                                           "delay", delay,
                                                           "easetype", iTween.EaseType.easeOutQuad,
                                                           "onupdate", "OnBossApperUpdate",
                                                           "oncomplete", "OnBossApperFinished",
                                                           "absoluteapply", true,
                                                           "absolutecomplete", true));
                    // The particle is created only while none exists. StopEntryParticle nulls it,
                    // which lets a later entry create a new one.
                    if (entryParticle == null) {
                        entryParticle = EffectManager.GetInstance().CreateLowEffect("Prefabs/Battle/Effect/btl_boss");
                        entryParticle.transform.position = new Vector3(this.transform.position.x, -1.3f, this.transform.position.z);
                    }
                }
            }

            // HP枠表示
            SetHpBGActive(true);
            // スケール戻し
            SetHpBGScale(HP_DEFAULT_SCALE);
        }
        else if ((GetState() != State.Attack) &&
        (GetState() != State.AttackAll))
        {
            // Outside the battle state, an attacking enemy keeps its attack state. Otherwise it
            // returns to Idle and its HP gauge is tweened in.
            SetState(State.Idle);
            StartHpGuageTween(1.0f, 1.0f);
        }
        else
        {
            // HP枠表示
            SetHpBGActive(true);
            // スケール戻し
            SetHpBGScale(HP_DEFAULT_SCALE);
        }
	}

    private void CreateEffEnemyAuraStrong()
    {
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        if (gm.IsDefender() || gm.IsSingle3dBattle()) {
            // シングル、防衛戦のときは、特殊サブステートのエフェクトは出さない
        } else {
            // This looping aura stays on the enemy card and is not given a lifetime.
            // ShowResumeStrong uses it alone to restore the look after a resume.
            GameObject eff = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_aura_strong"));
            eff.transform.parent = EnemyCard.transform;
            Utils.InitTransform(eff.transform);
            eff.transform.localPosition = new Vector3(0, -3, 0); // Z軸の位置はエフェクトプレファブの設定に従う
        }
    }

    public void ShowResumeStrong()
    {
        CreateEffEnemyAuraStrong();
    }
    
    // 実際のStrong演出を実行するコールバック
    private void ShowStrongLabelCreate()
    {
        // The flag makes the label, sound and first aura play only once per enemy. Later calls
        // return early and do not even add the looping aura.
        if (m_isAlreadyShowStrongLabel) {
            return;
        }
        m_isAlreadyShowStrongLabel = true;

        EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.SpecialSkill_PercentAttack, 3.0f, -1);

        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemyWarningLabel"));
        EnemySkillEffect effect = obj.GetComponent<EnemySkillEffect>();
        effect.SetText(GameString.GetString("STRONG_ENEMY_LABEL"));

        Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);
        Vector3 uiPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(screenPos);
        // The enemy's world position is turned into a screen point by the main camera and then
        // into a UI-camera world point. The label is raised by 100 minus the enemy's world y.
        obj.transform.position = uiPos + new Vector3(0, 100 - this.transform.position.y, 0);

        // ラベルエフェクト
        Destroy(effect.gameObject, 4.0f);
        
        // Aura
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        if (gm.IsDefender() || gm.IsSingle3dBattle()) {
            // シングル、防衛戦のときは、特殊サブステートのエフェクトは出さない
        } else {
            GameObject auraObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_aura_strong_first"));
            auraObj.transform.parent = EnemyCard.transform;
            Utils.InitTransform(auraObj.transform);
            auraObj.transform.localPosition = new Vector3(0, -3, 0); // Z軸の位置はエフェクトプレファブの設定に従う

            // The intro aura removes itself after 4 s, while CreateEffEnemyAuraStrong below adds
            // the persistent loop.
            Destroy(auraObj, 4.0f);
        }

        CreateEffEnemyAuraStrong();
    }
    
    /// <summary>
    /// delayTime : いくら待ってから表示するか。秒で指定
    /// </summary>
    public void ShowStrongLabel(float delayTime = 0.0f)
    {
        // The coroutine waits delayTime seconds before building the label. A delay of 0 still
        // defers the work to a later frame.
        StartCoroutine( _CounterEnemyStrongEffect(delayTime, ShowStrongLabelCreate));
    }

    private IEnumerator _CounterEnemyStrongEffect(float delayTime, Action callback)
    {
        yield return new WaitForSeconds(delayTime);
        callback();
    }
    
    private void CreateEffEnemyExtraAura(EnemyData.ExtraAuraType extraType)
    {
        GameObject auraObj = null;
        // All three listed types share the same looping prefab. Any other type leaves auraObj
        // null, and nothing is attached.
        switch (extraType) {
            case EnemyData.ExtraAuraType.OverKill:
            case EnemyData.ExtraAuraType.KillReward:
            case EnemyData.ExtraAuraType.CanHaganPanic:
                auraObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_OverKill_EnemyLoop"));
                break;
        }

        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        if (!gm.IsDefender() && !gm.IsSingle3dBattle() && (auraObj != null)) {
            auraObj.transform.parent = EnemyCard.transform;
            Utils.InitTransform(auraObj.transform);
            auraObj.transform.localPosition = Vector3.zero; // Z軸の位置はエフェクトプレファブの設定に従う
        }
    }

    public void ShowResumeExtraAura(EnemyData.ExtraAuraType extraType)
    {
        CreateEffEnemyExtraAura(extraType);
    }

    private void ShowExtraLabelCreate(EnemyData.ExtraAuraType extraType)
    {
        // One flag covers every extra type, so after the first extra label has shown, later calls
        // do nothing even for a different type.
        if (m_isAlreadyShowExtraLabel) {
            return;
        }
        m_isAlreadyShowExtraLabel = true;

        EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.SpecialSkill_PercentAttack, 3.0f, -1);

        // ラベル生成
        GameObject obj = null;
        EnemySkillEffect effect = null;
        // Each case uses the same label prefab with a different text key. An unlisted type creates
        // no label, and the null checks below skip its positioning and timed destroy.
        switch (extraType) {
            case EnemyData.ExtraAuraType.OverKill:
                obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemyOverKillTargetLabel"));
                effect = obj.GetComponent<EnemySkillEffect>();
                effect.SetText(GameString.GetString(OVERKILL_LABEL_TARGET));
                break;
            case EnemyData.ExtraAuraType.KillReward:
                obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemyOverKillTargetLabel"));
                effect = obj.GetComponent<EnemySkillEffect>();
                effect.SetText(GameString.GetString(KILLREWARD_LABEL_TARGET));
                break;
            case EnemyData.ExtraAuraType.CanHaganPanic:
                obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/EnemyOverKillTargetLabel"));
                effect = obj.GetComponent<EnemySkillEffect>();
                effect.SetText(GameString.GetString(EVENT_HAGAN4_HAGAN_PANIC_LABEL_TARGET));
                break;
        }
        Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);
        Vector3 uiPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(screenPos);
        if (obj != null) {
            obj.transform.position = uiPos + new Vector3(0, 100 - this.transform.position.y, 0);
        }

        // ラベルエフェクト
        if (effect != null) {
            Destroy(effect.gameObject, 4.0f);
        }

        CreateEffEnemyExtraAura(extraType);
    }
   
    /// <summary>
    /// delayTime : いくら待ってから表示するか。秒で指定
    /// </summary>
    public void ShowExtraLabel(EnemyData.ExtraAuraType extraType, float delayTime = 0.0f)
    {
        StartCoroutine(_CounterEnemyExtraEffect(extraType, delayTime, ShowExtraLabelCreate));
    }

    private IEnumerator _CounterEnemyExtraEffect(EnemyData.ExtraAuraType extraType, float delayTime, Action<EnemyData.ExtraAuraType> callback)
    {
        yield return new WaitForSeconds(delayTime);
        callback(extraType);
    }
    
	public void StopEntryParticle()
	{
        // 登場アニメーション途中でスキップを押した場合、HPゲージやフォントの座標が崩れたままになるので、座標を戻す
        iTween.Complete(GetHpBGObject(true));

		if (entryParticle != null) {
			Destroy(entryParticle.gameObject);
			entryParticle = null;
		}
	}

    /// <summary>
    /// This is the onupdate target of both entry tweens. It writes each interpolated value straight
    /// into localPosition.
    /// </summary>
    private void OnBossApperUpdate(Vector3 value_)
    {
        gameObject.transform.localPosition = value_;
    }

	/// <summary>
	/// 登場演出終了時処理(１回目の演出)
	/// </summary>
    private void OnBossApperFinished()
    {
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        if (gm.IsDefender() || gm.IsSingle3dBattle()) {
            // シングル、防衛戦のときは２回目の演出を行わないので、２回目の処理に飛ばす
            OnBossApperFinished2();
        } else {
            // This second stage rises another 2 units over 0.5 s while spinning 360 degrees about
            // y, and ends in OnBossApperFinished2.
            iTween.ValueTo(gameObject, iTween.Hash("from", gameObject.transform.localPosition,
                                               "to", gameObject.transform.localPosition + (Vector3.up * 2.0f),
                                               "time", 0.5f,
                                               "easetype", iTween.EaseType.easeOutQuint,
                                               "onupdate", "OnBossApperUpdate",
                                               "oncomplete", "OnBossApperFinished2",
                                               "absoluteapply", true,
                                               "absolutecomplete", true));
            iTween.RotateAdd(gameObject, iTween.Hash("y", 360.0f,
                                                   "time", 0.5f,
                                                   "easetype", iTween.EaseType.easeOutQuint,
                                                   "absoluteapply", true));
        }
    }

	/// <summary>
	/// 登場演出終了時処理(２回目の演出)
	/// </summary>
    private void OnBossApperFinished2()
    {
        // A state of Attack or AttackAll set during the entry is kept. Anything else becomes Idle.
        if ((GetState() != State.Attack) &&
        (GetState() != State.AttackAll))
        {
            SetState(State.Idle);
        }

        // HP枠表示
        SetHpBGActive(true);
        // スケール戻し
        SetHpBGScale(HP_DEFAULT_SCALE);
    }

    // スタン情報初期化
    public void InitStunParam(EnemyData data)
    {
        // スタン値初期化
        m_maxStunValue = data.raidToFaintCount;
        // For example, raidToFaintCount 0 becomes 9999999. A negative faint time becomes 0. A
        // damage multiplier of 0.5 is raised to 1.0, so stun never lowers the damage taken.
        if (m_maxStunValue <= 0) {
            // 表示スタン解除防止で、大きな値にしておく
            m_maxStunValue = 9999999;
        }
        m_stunSpan = data.raidFaintTime;
        if (m_stunSpan <= 0) {
            m_stunSpan = 0;
        }
        // スタン時の倍率
        m_stunDamageRate = data.raidFaintDamage;
        if (m_stunDamageRate < 1.0f) {
            m_stunDamageRate = 1.0f;
        }
    }

	/// <summary>
	/// 敵キャラクター初期化
	/// </summary>
	/// <param name="_data">_data.</param>
    public virtual void SetEnemyData(EnemyData _data, bool isResume)
    {
        // param has to be assigned before the calls below, because each of them reads it.
        param = _data;

        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        if (!gm.IsDefender() && !gm.IsSingle3dBattle()) {
            // Banner renderers are prepared only in battle modes that show enemy cards.
            SetupEnemyCardRenderers(isResume);
        }

        RefreshAttackTurnSpr();
        UpdateHpGauge();
        SetupAI();
        SetupEnemyState();

        if (EL_Singleton<CardVoiceManager>.IsValid()) {
            m_voiceController = EL_Singleton<CardVoiceManager>.GetInstance().GetEnemyVoiceController(_data);
        } else {
            m_voiceController = null;
        }
        
        if (NeedCreateOrbUI()) {
            // Any earlier orb UI is destroyed first, so re-assigning data leaves only one orb
            // under the HP frame.
            if (m_OrbUI != null) {
                Destroy(m_OrbUI.gameObject);
                m_OrbUI = null;
            }

            GameObject obj =  (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/EndlessBattleOrb"));
            if (obj != null) {
                obj.transform.parent = GetHpBGObject(true).transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = Quaternion.identity;

                m_OrbUI = obj.GetComponent<EndlessBattleOrb>();
                if (m_OrbUI != null) {
                    // The HP gauge's shader, if any, is passed to the orb setup. When the prefab
                    // lacks EndlessBattleOrb, the new object is destroyed and m_OrbUI stays null.
                    Shader matExceptionShaderEgg = null;
                    if (HpGauge != null) {
                        matExceptionShaderEgg = HpGauge.gameObject.renderer.material.shader;
                    }
                    m_OrbUI.Setup(param.endlessBattleOrb, matExceptionShaderEgg);
                } else {
                    Destroy(obj);
                }
            }
        }
	}

    private bool NeedCreateOrbUI()
    {
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        if (gm.IsDefender() || gm.IsSingle3dBattle()) {
            return false;
        }

        // For example, endlessBattleOrb 3 in a normal battle needs the UI, while 0 or a defender
        // battle does not.
        if (param != null && param.endlessBattleOrb > 0) {
            return true;
        }

        return false;
    }

    public Transform GetOrbUITransform()
    {
        if (m_OrbUI == null) {
            return null;
        }

        return m_OrbUI.transform;
    }
    
    private void SetupAI()
    {
        // Without AI data, ai is null, and code that touches it here checks for null first.
        if (param.ai != null) {
            ai = new EnemyAI(this);
            ai.Setup(param.ai);
        }
        else {
            ai = null;
        }
    }
    
    #region EnemyState
    private void SetupEnemyState()
    {
        // A controller is created only when state data exists. Every state query below treats a
        // null controller as having no states.
        if (param.enemyStateData != null) {
            m_enemyStateCtrl = new EnemyState();
            m_enemyStateCtrl.Initialize(this, param.enemyStateData);
        }
    }

    /// <summary>
    /// Returns -1 when no state controller exists.
    /// </summary>
    public int GetNextEnemyState(bool isUsedSpSkill = false)
    {
        if (m_enemyStateCtrl != null) {
            return m_enemyStateCtrl.GetNextState(isUsedSpSkill);
        }

        return -1;
    }

    public void ChangeState(int _id, ref bool isChangeAttr, bool isUsedSpSkill)
    {
        if (m_enemyStateCtrl != null) {
            m_enemyStateCtrl.ChangeState(_id);

            EnemyStateData.StateData data = m_enemyStateCtrl.GetCurStateData();
            // The cached state values are cleared before the new state's buff entries are applied.
            // If two entries share a type, the later one wins.
            m_enemyStateData.Reset();

            // データ反映
            foreach (EnemyStateData.BuffData item in data.buffData) {
                switch (item.type) {
                case EnemyStateData.BuffData.Type.ChangeAI:
                    m_enemyStateData.aiNo = item.val;
                    if (ai != null) {
                        ai.stateAINo = m_enemyStateData.aiNo;
                    }
                    break;
                case EnemyStateData.BuffData.Type.ChangeAttr:
                    m_enemyStateData.attr = item.val;
                    // isChangeAttr is written only when a ChangeAttr entry exists. Otherwise the
                    // caller's value passes through unchanged.
                    isChangeAttr = ChangeAttr(m_enemyStateData.attr, 1.0f);
                    break;
                case EnemyStateData.BuffData.Type.Stun:
                    m_enemyStateData.stunValue = item.val;
                    break;
                case EnemyStateData.BuffData.Type.ChangeDef:
                    m_enemyStateData.damageRate = item.val;
                    // The value is a percentage divided as a float. For example, 150 gives a rate
                    // of 1.5 and 75 gives 0.75.
                    ChangeDamageRate(m_enemyStateData.damageRate / 100.0f);
                    break;
                }
            }
        }
    }

    public bool IsEndEnemyState()
    {
        return (m_enemyStateCtrl != null && m_enemyStateCtrl.IsStateTurnEnd());
    }

    public bool IsEnemyStateNormal()
    {
        return (m_enemyStateCtrl == null || m_enemyStateCtrl.IsStateNormal());
    }

    public EnemyStateData.StateData GetChangeStateAnimData()
    {
        if (m_enemyStateCtrl == null) {
            return null;
        }

        return m_enemyStateCtrl.GetCurStateData();
    }

    public void ResetEnemyState(bool isStunIn = false)
    {
        if (m_enemyStateCtrl != null) {
            // scriptが同じだとスタンに入る前のステートが解除されてしまうので、スタンから入る場合は処理を飛ばす
            if (isStunIn && m_enemyStateCtrl.GetCurStateData().turn == -1) {
                return;
            }
            
            // This undoes the state's effects: the AI override goes back to -1 and the damage rate
            // back to 1.0.
            m_enemyStateCtrl.ResetState();
            m_enemyStateData.Reset();
            if (ai != null) {
                ai.stateAINo = -1;
            }
            ChangeDamageRate(1.0f);
        }
    }

    // 現在のステートIDを取得する
    public int GetCurStateID()
    {
        if (m_enemyStateCtrl != null) {
            return m_enemyStateCtrl.GetStateID();
        }
        return -1;
    }
    
    // 現在ステートのバフリストを取得する
    public List<string> GetCurStateBuffNameList()
    {
        if (m_enemyStateCtrl != null) {
            return m_enemyStateCtrl.GetCurBuffNameList();
        }
        return null;
    }

    // 現在ステートの残りターン数を返す
    public int GetCurStateRestTurn( bool _isGetNextTurn = false)
    {
		if ( m_enemyStateCtrl != null )
		{
			// A result of -2 means the state has just switched and has no target turn yet.
			int 		turn = m_enemyStateCtrl.GetRestTurn();

			// 切り替わったばかりでステータスの目標ターン数が設定されていない
			// これから始まるターン数を取得する
			if ( turn == -2 )
			{
				// 人間が読むターン数として取得する場合は、ステートが開始してから
				// 目標ターンに切り替わる前に、ターン数を取得すると１として帰ってくる
				if ( _isGetNextTurn )
				{
					// Only callers that ask for the next turn get the attack turn in place of -2.
					// Other callers receive -2 itself. Without a controller the result is 0.
					return GetAttackTurn();
				}
			}
			return turn;
		}
		return 0;
	}

    // 現在ステートのターン数表示フラグ
    public bool IsShowCurStateRestTurn()
    {
        return m_enemyStateCtrl != null && m_enemyStateCtrl.isShowRestTurn();
    }

    // データから現在のステートをロード（セーブI/F）
    public void LoadStateFromData(int stateID, int restTurn, Dictionary<int, int> _cntList)
    {
        if (m_enemyStateCtrl != null) {		// EnemyStateを使用しているもの場合のみ復活する
            
            // 特殊演出判定用
			bool isDummy = false;

            // ステートの特殊効果（敵ID変更、敵属性変更）を復活させる
            if (stateID >= 0) 
		    {
				bool isUsedSpSkill = false;
				// Replaying ChangeState restores the state's AI, attribute and damage-rate effects
				// before the saved counters are loaded. The attribute-change result is discarded
				// in isDummy, and a negative stateID skips the replay.
				this.ChangeState(stateID, ref isDummy, isUsedSpSkill);
			}

			m_enemyStateCtrl.LoadStateFromData(stateID, restTurn, _cntList);
        }
    }
    
    public EnemyStateData GetEnemyStateData()
    {
        return param.enemyStateData;
    }
    #endregion

    // 各状態変化ごとのダメージ表現
    private void CommitDamage(bool needDamageEffect = true, bool needDamageFont = true)
    {
		// Each call applies at most the first queued damage, so entries are played one per call in
		// order.
		if (_damageList.Count == 0) 
        {
			return;
		}

		// 死亡演出中、またはレイドのステート演出中はダメージを反映しない
		if (((int)GetState() >= (int)State.Death)
			&& ((int)GetState() <= (int)State.RaidDeathDisappear)
			|| (GetState() == State.RaidStateTop))
		{
			return;
		}

        Damage dmg = _damageList[0];
        GameManager gm = EL_Singleton<GameManager>.I;

        bool isSetupDamage = true;
        if (gm.IsDefender() || gm.IsSingle3dBattle()) {
            // シングルバトル、守備戦で、死んでいたらダメージ処理を飛ばす（カウンター、毒ダメージは他処理で行うが、ここでは飛ばす）
            if (IsDead()) {
                // In defender and single 3D battles, damage to a dead enemy is dropped: the entry
                // is removed below without being applied.
                isSetupDamage = false;
            }
        }
        if (isSetupDamage) {
            SetupDamage(dmg, needDamageEffect, needDamageFont);
        }

		_damageList.Remove(dmg);
    }
}
