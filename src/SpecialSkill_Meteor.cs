/*
 * Runs a multi-hit attack skill that reuses the parent's camera, card and character placement. It
 * declares its own state enum and timer fields, which hide the parent's, and drives its own state
 * machine with them. SetupAction caches the skill data and resets the hit count; because it does
 * not call the parent's SetupAction, no smoke is created. Action then loops through PreAttack and
 * Attack once per hit: PreAttack works out damage, attribute and targets and spawns effects, and
 * Attack queues the hit. After the last hit Action destroys the accumulated effects, clears enemy
 * hitting flags and returns true.
 */
using UnityEngine;
using System.Collections.Generic;


class SpecialSkill_Meteor : SpecialSkill_HPReduceAttack{
	private enum AttackState {
		None = 0,
		PreAttack,			//攻撃前
		PreAttackWait,
		Attack,				//攻撃
		AttackWait,			//攻撃後
		Finished,			//終了
	}
	/// <summary>
	/// Starting at PreAttack skips the None state on the first run.
	/// </summary>
	AttackState attackState = AttackState.PreAttack;

	float attackCounter = 0.5f;

	private List<GameObject> m_effectList = new List<GameObject>();

	int attackCount; // 攻撃カウンタ
	private List<Enemy> m_targetList = new List<Enemy>();

	Enemy preTarget;
	Enemy target;

	int tmpDamage;
	float tmpPercentage;
	int tmpValue;
	int tmpAttr;

	private SkillData	m_spSkillData;
	public SpecialSkill_Meteor(Card card) : base(card)
	{
	}

	protected override void MoveCameraStart()
	{
		base.MoveCameraStart();

		// After the parent's camera move, the background tint darkens to dark gray after 0.4 s,
		// over 0.5 s.
		iTween.ValueTo(_card.gameObject, iTween.Hash("from",GameManager.GetInstance().defaultMulBGColor,"to",new Color(0.15f,0.15f,0.15f), "delay",0.4f, "time", 0.5f, "onupdate", "OnUpdateSendMulBGColor"));
	}

	/// <summary>
	/// Set false after the first all-target hit so enemy damage lists are reset only once per
	/// instance.
	/// </summary>
	bool isFirstAttack = true;


	private bool IsAttackAll()
	{
		// m_spSkillData is assigned in SetupAction, so that must run before PreAttack or Attack.
		return (m_spSkillData.target == 3);
	}

	protected override void SetupAction()
	{
		_counter = 0.01f;
		attackCounter = 0.01f;
		attackCount = 0;		//演出毎初期化している

		m_spSkillData = _card.param.spSkillData;
	}

	private void PreAttack()
	{
		//スキルのパラメータアップを加算
		int finalAdvAttack = 0;
		// tmpPercentage first receives the buff percent, which is folded into the per-hit
		// percentage at the end of this method.
		_card.GetAttackUpBuff(out tmpPercentage, out tmpValue);

		//総攻撃力アップ系を取得
		SkillData spSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.Meteor);

		//攻撃力取得方法****************************
		//攻撃力の取得方法によって計算を変える
		if(_card.param.spSkillData.paramType == SkillData.PARAM_PERCENT){	//last		最終攻撃力
			finalAdvAttack = _card.CalcFinalAdvAttack();
		}else if(_card.param.spSkillData.paramType == SkillData.PARAM_VALUE){	//default	固定値
			finalAdvAttack = SSParam + spSkill.param;
		}

		tmpDamage = finalAdvAttack;

		//属性追加スキルだった場合
		if(_card.param.spSkillData.fire != 0){
			tmpAttr = 0;
		}else if(_card.param.spSkillData.water != 0){
			tmpAttr = 1;
		}else if(_card.param.spSkillData.thunder != 0){
			tmpAttr = 2;
		}else if(_card.param.spSkillData.dark != 0){
			tmpAttr = 3;
		}else if(_card.param.spSkillData.light != 0){
			tmpAttr = 4;
		}else{
			tmpAttr = -1;
		}
		
		bool isAttackAll = IsAttackAll();
		

		// All-target mode rebuilds the list from living enemies on each hit and flags them; single
		// mode keeps the previous target so Attack can detect a change.
		if (isAttackAll) {		// 全体
			m_targetList.Clear ();
			foreach (Enemy enemy in EnemyManager.GetInstance().GetAllEnemy()) {
				if (enemy.IsDead ()) {
					continue;
				}
				enemy.IsHittingSkill = true;
				m_targetList.Add (enemy);
			}
		} else {		// 単体
			_card.targetCount = 1;
			preTarget = target;
			target = _card.GetFinalTarget ();
		}

		// 属性ごとのエフェクト
		string path = "Prefabs/Battle/Effect/";
		switch (tmpAttr) {
		case 0:
		// Water and thunder have their own effects; every other attr, including dark, light and
		// -1, uses fire.
		default:	path += "eff_atk_flare_fire2";		break;
		case 1:		path += "eff_atk_flare_water2";		break;
		case 2:		path += "eff_atk_flare_thunder2";	break;
		}

		// エフェクトターゲットターゲットリスト作成
		List<Enemy> effectTargets = new List<Enemy>();
		if (isAttackAll) {
			// 全体
			effectTargets.AddRange (m_targetList);
		} else {
			// 単体
			effectTargets.Add (target);
		}
		
		// エフェクトの発射と残し
		foreach (Enemy enemy in effectTargets) {
			GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load(path));
			// With no target, the effect is parented to the enemy manager instead.
			if (enemy != null) {
				effect.transform.parent = enemy.transform;
			} else {
				effect.transform.parent = EnemyManager.GetInstance ().transform;
			}
			effect.transform.localPosition = new Vector3 (0f, 0f, -1f);
			// Effects accumulate over all hits and are destroyed only in the Finished state.
			m_effectList.Add (effect);
		}

		int totalAttackCount = SSParam2 + spSkill.param2;

		// 攻撃回数が０以下の場合は１にしてしまう
		if (totalAttackCount <= 0) totalAttackCount = 1;
		// The total percent is spread over the hits: SSParam 150, SSParam2 3, no param-up and buff
		// 0.2 give (4.5 + 0.2) / 3 ≈ 1.57 per hit.
		tmpPercentage = (SSParam / 100.0f * SSParam2 + spSkill.param / 100.0f + tmpPercentage) / totalAttackCount;
	}

	private void Attack()
	{
		if (IsAttackAll ()) {
			if (isFirstAttack) {
				isFirstAttack = false;
				foreach (Enemy enemy in m_targetList) {
					enemy.ResetSSDamageList ();
				}
			}
		} else {
			// In single mode, damage lists reset on the first hit or when the target differs from
			// a previous non-null target.
			if (attackCount == 0 || (preTarget != null && target != preTarget)) {
				if (target != null) {
					target.ResetSSDamageList ();
				}
			}
		}

		// setup
		// 総攻撃力アップ系を取得
		SkillData spSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.Meteor);
		int tmpParam = SSParam;
		int tmpParam2 = SSParam2;
		tmpParam += spSkill.param;
		tmpParam2 += spSkill.param2;

		// 攻撃回数がターゲット判定？
		bool isFinishAttackCount = ((attackCount + 1) >= tmpParam2);

		if (IsAttackAll()) {
			EnemyManager.GetInstance().SetupSpecialSkillAttackAllSameTime(_card, tmpAttr, tmpDamage, tmpPercentage, tmpValue, tmpParam, tmpParam2
				,(SkillData.Type)_card.param.spSkillData.type
				,Enemy.Damage.EffectType.Meteor
		               , isFinishAttackCount
			);
		} else {
			EnemyManager.GetInstance().SetupSpecialSkillAttackSingle(_card, target, tmpAttr, tmpDamage, tmpPercentage, tmpValue, tmpParam, tmpParam2
				,(SkillData.Type)_card.param.spSkillData.type
				,Enemy.Damage.EffectType.Meteor
			     , isFinishAttackCount
			);
		}
	}

	protected override bool Action()
	{
		bool execEvent = false;
		bool finish = false;
		// Same frame timer as the parent: while the counter is at zero, each frame runs one state.
		if (attackCounter <= 0f) {
			execEvent = true;
			attackCounter = 0f;
		}else{
			attackCounter -= Time.deltaTime;
		}

		if (execEvent) {
			switch(attackState){
			case AttackState.None:
				attackState = AttackState.PreAttack;
				attackCounter = 0.0f;
				break;
			case AttackState.PreAttack:
				PreAttack();
				attackState = AttackState.Attack;
				attackCounter = 0.35f;
				iTween.ValueTo(_card.gameObject, iTween.Hash("from",new Color(0.25f,0.25f,0.25f),"to",GetAttrBGColor(tmpAttr), "time", DEFAULT_RETURN_WAIT_TIME, "onupdate", "OnUpdateSendMulBGColor"));
				iTween.ShakePosition(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash("x", DEFAULT_RETURN_WAIT_TIME, "y", DEFAULT_RETURN_WAIT_TIME, "islocal", true, "delay", 0.15f, "time", 0.25f));
				break;
			case AttackState.Attack:
				//execute
				Attack();
				attackState = AttackState.AttackWait;
				attackCounter = 0.01f;

				//サウンド
				switch(tmpAttr){
				case 0:
				default: SoundManager.GetInstance().PlaySE(SoundManager.SE.RaidLand); break;
				case 1:
					SoundManager.GetInstance().PlaySE(SoundManager.SE.Gacha
					                                  , 5);
					SoundManager.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Energy);
					break;
				case 2: SoundManager.GetInstance().PlaySE(SoundManager.SE.RaidStorage); break;
				}
				break;
			case AttackState.AttackWait:
				SkillData spSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.Meteor);
				int tmpParam2 = SSParam2 + spSkill.param2;
				attackCount++;
				// Below the total, the state returns to PreAttack with the counter still 0, so the
				// next hit starts on the next frame; a total of 1 or less ends after one hit.
				if(tmpParam2 > attackCount){
					//前の状態に移行
					attackState = AttackState.PreAttack;
				}else{
					//終了
					attackState = AttackState.Finished;
					attackCounter = 0.2f;
					// The tint returns to the default color after a delay, which overlaps the
					// short Finished wait.
					iTween.ValueTo(_card.gameObject, iTween.Hash("from",new Color(0.25f,0.25f,0.25f),"to",GameManager.GetInstance().defaultMulBGColor,"delay",SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, "time", SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, "onupdate", "OnUpdateSendMulBGColor"));
				}
				break;
			case AttackState.Finished:
				finish = true;

				// Destroying the effects here removes every effect left on enemies over all hits.
				if(m_effectList != null){
					for(int i=0;i<m_effectList.Count;i++){
						GameObject.Destroy(m_effectList[i]);
					}
					m_effectList.Clear();
				}

				EnemyManager.I.ClearFlagHittingSkill();
				break;
			}
		}
		return finish;
	}

	private Color GetAttrBGColor( int attr){
		// Fire, water and thunder get tinted colors; any other attr gives black.
		Color col = new Color(0.0f,0.0f,0.0f);
		switch(attr){
		case 0:	col = new Color(0.5f,0.25f,0.25f);	break;
		case 1:	col = new Color(0.25f,0.25f,0.5f);	break;
		case 2:	col = new Color(0.5f,0.5f,0.25f);	break;
		}

		return col;
	}
}
