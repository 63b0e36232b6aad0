/*
 * Runs an enemy's attacks, raid skills, counter effects and panic attacks, and applies the damage
 * they deal. SetupAttack picks a target and a mode. In defender or single-3D battles it hands off
 * to RaidEnemyCtrl animations, whose callbacks run OnRaidAttackDamage. Otherwise iTween moves an
 * effect prefab or the enemy body, and its "oncomplete" calls OnHitAttackEffect or OnTackleHit by
 * method name on this object; those apply damage and lead to OnAttackFinished. m_counterCount is
 * raised when counter effects start and lowered as they resolve. The panic routine waits until the
 * effect objects it launched have been destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Enemy : Character {

	/// <summary>
	/// The first element of targets is used only when its runtime type is exactly Card. A positive
	/// targetTypeValue replaces param.target and stores _atkValueAI in aiAttackValue. Otherwise
	/// aiAttackValue is reset to 0, so a value from an earlier AI attack does not carry over.
	/// </summary>
	public virtual void SetupAttack(bool is_resume, Character[] targets, int targetTypeValue = -1, int _atkValueAI = 0) {
		//ディフェンス・ボスレイド・日替わりの場合ユーザのスキル発動チェック
		if (EL_Singleton<GameManager>.I.IsDefender() || EL_Singleton<GameManager>.I.IsSingle3dBattle()) {
			EL_Singleton<DeckManager>.I.CheckActionReflection(this);
		}

		SetState(State.Attack);
		IsResumeAttack = is_resume;
		Character target = null;

		if (targets != null && targets.Length >= 1)
		{
			Character ct = targets[0];
			// This compares the exact type, so an instance of a Card subclass is not taken here
			// and the DeckManager fallback picks the target instead.
			if (ct.GetType() == typeof(Card))
				target = ct;
		}

		int IntTarget = param.target;
		// AI攻撃がlv.2以上に登場するとき
		if (targetTypeValue > 0) {
			IntTarget = targetTypeValue;
			aiAttackValue = _atkValueAI;
		} else {
			aiAttackValue = 0;
		}
		// When the quest state is 17 and HP is exactly 1, this branch overrides every other
		// targeting choice. It also calls SetAttackAll with false even when is_resume is true.
		if (EL_Singleton<QuestManager>.GetInstance().state == 17) {
			// 恐怖状態、HPが1の場合は必ず全体攻撃
			if (param.currentHp == 1) {
				SetAttackAll(false);
				return;
			}
		}

		// Value 3 goes to SetAttackAll and value 4 passes the raw targets array to
		// SetAttackAISelected. Both return before the single-target fallback, so a null target is
		// acceptable on these paths.
		if (IntTarget == 3) {
			SetAttackAll(is_resume);
			return;
		} else if (IntTarget == 4) {
			SetAttackAISelected(is_resume, targets);
			return;
		}

		// 攻撃対象が決まってないとき
		if (target == null) {
			// When DeckManager also gives no target, the method returns after the state has
			// already been set to Attack, and no motion starts.
			target = EL_Singleton<DeckManager>.GetInstance().GetTarget();
			if (target == null) {
				return;
			}
		}

		GameManager gm = EL_Singleton<GameManager>.I;
		if (gm.IsDefender() || gm.IsSingle3dBattle()) {
			Character[] pickedTargetList = null;
			// Only when the new AI is enabled is the whole targets array forwarded, so
			// SetAttackEffect damages every listed card instead of just target.
			if (EL_Singleton<EnemyManager>.GetInstance().IsEnableNewAI()) {
				pickedTargetList = targets;
			}
			SetAttackEffect(target, 0, pickedTargetList);
		}else if (_attackType != AttackType.Normal)
		{
			// For a non-Normal attack the enemy body charges itself. It moves to the target's x at
			// y 0, z -5 over 0.5s with easeInBack. iTween then calls OnTackleHit on this object,
			// with target as the argument.
			Vector3 attackPos = GetCardEffectPos(target);
			iTween.MoveTo(gameObject ,iTween.Hash("position", new Vector3(attackPos.x, 0, -5), "time", .5f, "easetype", iTween.EaseType.easeInBack,
				"oncomplete", "OnTackleHit",
				"oncompleteparams",target,
				"oncompletetarget", gameObject,
				"absoluteapply", true, "absolutecomplete", true
				) );
			// Rotating to x -90 while charging is undone by the 450-degree RotateAdd in
			// OnTackleHit: -90 + 450 = 360.
			iTween.RotateTo(gameObject ,iTween.Hash("x", -90, "time", .5f, "easetype", iTween.EaseType.easeOutQuad) );
		}else{
			// enemy entryが終わっていない場合、待つ意義がないので（クライアント的にはidleしているように見える）
			if (!is_resume)
			{
				// The step forward to z -1 is skipped on resume, and the effect starts with no
				// delay.
				iTween.MoveTo(gameObject ,iTween.Hash("z", -1.0f, "time", .5f) );
			}
			SetAttackEffect(target, 0 );
		}
	}

	/// <summary>
	/// レイドスキル
	/// </summary>
	/// <param name="_skillNo"></param>
	/// <param name="_skillAct"></param>
	/// <param name="_isReturnIdleMotion"></param>
	public void SetupRaidSkill(int _skillNo, Action _skillAct, bool _isReturnIdleMotion = true)
	{
		// Skills play only in defender or single-3D battles. The method returns quietly when the
		// skill list is null or _skillNo is past its end.
		GameManager gm = EL_Singleton<GameManager>.I;
		if (!gm.IsDefender() && !gm.IsSingle3dBattle())
		{
			return;
		}
		
		// スキル使用ステート
		SetState(State.Skill);
		
		List<EnemySkillData> skill = param.skill;
		if (skill == null)
			return;
		if (_skillNo >= skill.Count)
			return;
		RaidEnemyCtrl.PlaySkillAnimation(
			param.skill[_skillNo].type, _skillAct,
			() => {
				// After the skill animation, the idle crossfade runs only when requested and when
				// the counter-attack-with-stun case is not active.
				if (_isReturnIdleMotion && !RaidEnemyCtrl.IsSkillCounterAttackWithStun())
				{
					// 攻撃以外は終わったら待機モーションを再度
					RaidEnemyCtrl.CrossFade(
						RaidBaseCharacter.AnimationType.Idle,
						Enemy.DEFAULT_CAMSHAKE_RANGE);
				}
				
			}
		);
	}

	/// <summary>
	/// 攻撃終了時処理
	/// </summary>
	protected void OnHitAttackEffect (GameObject[] param_list) {
		// iTween's oncomplete from SetAttackEffect calls this with {target card object, effect
		// object}.
		GameManager gm = EL_Singleton<GameManager>.I;

		// The counter count drops only outside defender/single-3D battles, and only while it is
		// positive, so it cannot go below zero here.
		if (IsAiCountering() && !gm.IsDefender() && !gm.IsSingle3dBattle() && m_counterCount > 0) {
			m_counterCount--;
		}

		// param_list[0] must carry a Card component; later lines dereference card directly.
		Card card = param_list[0].GetComponent<Card>();
		if (EL_Singleton<QuestManager>.GetInstance ().state == 17 && param.currentHp == 1) {
			// 恐怖状態、ダメージ量は99999、防御0の場合ダメージ量に0.9～1.1のランダム性を与える
			float f = UnityEngine.Random.Range( PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN ,  PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
			// In this branch the base attack is fixed at 99999 with defense 0, scaled by f from
			// the min/max constants. AddDamage gets a null attacker here, while the normal branch
			// passes this.
			int damage = Utils.CalculatePlayerDamage(99999, 1, 0, 0, param.attr, card.GetAttr(), f);
			damage = CalcDamageValueByPowerUpSkill(damage);
			card.AddDamage(param.attr, damage, false, true, null);
		} else {
			// The power-up scaling is applied after the base damage, the same order used in
			// OnRaidAttackDamage and OnTackleHit.
			int damage = CalculateFinalDamage(card);
			damage = CalcDamageValueByPowerUpSkill(damage);
			card.AddDamage(param.attr, damage, false, true, this);
		}
		
		// 敵全体攻撃の場合帰ってくる挙動行わない
		if (GetState() != State.AttackAll) {
			// Completing any running tween first means the return MoveTo starts from the finished
			// attack position rather than mid-motion.
			iTween.Complete(gameObject);
			
			if (gm.IsDefender() || gm.IsSingle3dBattle()) {
				// Raid-style battles finish at once. Other battles move back to defaultPos and
				// rotate to x 0 over 0.5s before iTween calls OnAttackFinished.
				OnAttackFinished ();
			} else {
				iTween.MoveTo(gameObject, iTween.Hash("position", defaultPos, "time", .5f, "oncomplete", "OnAttackFinished",
					 "absoluteapply", true, "absolutecomplete", true
				 ));
				iTween.RotateTo(gameObject ,iTween.Hash("x", 0, "time", .5f) );
			}
		}
		
		// SetAttackEffect passes the effect object second, and it is destroyed here. The length
		// check lets a caller pass only the card.
		if (param_list.Length > 1)
			Destroy(param_list[1]);
	}
	
	/// <summary>
	/// レイド敵の攻撃
	/// </summary>
	private void OnRaidAttack(List<Card> _userCardList) {
		// Damage and the member damage effect wait for the All attack animation to reach its
		// callback.
		RaidEnemyCtrl.PlayAttackAnimation(RaidEnemy.AttackType.All, null,
			() => {
				OnRaidAttackDamage(_userCardList);
				EL_Singleton<QuizManager>.GetInstance().ShowMemberDamageEffect(0);
			}
		);
	}
	
	/// <summary>
	/// レイド敵の攻撃ダメージ処理
	/// </summary>
	private void OnRaidAttackDamage(List<Card> _userCardList) {
		// 攻撃対象
		foreach (Card card in _userCardList) {
			// An empty list deals no damage, but the wait coroutine below still starts.
			int damage = CalculateFinalDamage(card);
			damage = CalcDamageValueByPowerUpSkill(damage);
			card.AddDamage(param.attr, damage, false, true, this);
		}

		// Stopping by name first keeps only one waiter running. This works because the string
		// overload of StopCoroutine stops coroutines started with the string overload.
		StopCoroutine("WaitRaidAttackAnimation");
		StartCoroutine("WaitRaidAttackAnimation");
	}
	
	/// <summary>
	/// レイド攻撃時に、ダメージ以外の演出時間待機する
	/// </summary>
	private IEnumerator WaitRaidAttackAnimation() {
		
		// 実行中の攻撃モーションがあれば終了を待つ
		string attackAnimationName = RaidEnemyCtrl.NowAttackAnimationName;
		// With a named attack animation, m_isAttackEnd is set once that animation stops. The loop
		// below then also waits for both the Attack and AttackAll types to stop.
		if (!string.IsNullOrEmpty(attackAnimationName))
		{
			while (RaidEnemyCtrl.IsPlayingAnimation(attackAnimationName))
			{
				yield return new WaitForEndOfFrame();
			}
			m_isAttackEnd = true;
		}
		
		// 攻撃モーションも終了するのを待つ
		while (true)
		{
			// When neither type is playing, the flag is set and the loop exits without yielding on
			// that pass.
			if (!RaidEnemyCtrl.IsPlaying(RaidBaseCharacter.AnimationType.Attack) && !RaidEnemyCtrl.IsPlaying(RaidBaseCharacter.AnimationType.AttackAll))
			{
				m_isAttackEnd = true;
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// 近接攻撃突進の後のAttackEffect代わり
	/// </summary>
	private void OnTackleHit (Card target) {
		// Damage lands at the moment of contact, and the return arc follows.
		int damage = CalculateFinalDamage(target);
		damage = CalcDamageValueByPowerUpSkill(damage);
		target.AddDamage(param.attr, damage, false, true, this);
		// 下がるように見えるように曲線を与える
		Vector3 _myPos = transform.position;
		// Example with defaultPos (0,0,0) and current position (4,0,-5): _lowPos is (3,2,-3.75)
		// and _topPos is (1,4,-1.25). The enemy rises as it moves back toward its start.
		Vector3 _lowPos = defaultPos + ( _myPos - defaultPos ) * 0.75f + Vector3.up * 2f;
		Vector3 _topPos = defaultPos + ( _myPos - defaultPos ) * 0.25f + Vector3.up * 4.0f;
		Vector3[] path = {_myPos, _lowPos , _topPos , defaultPos };
		// The path is current, low, top, then default over 0.8s, ending in OnAttackFinished.
		iTween.MoveTo(gameObject ,iTween.Hash("path", path, "movetopath", true, "time",.8f, "easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "OnAttackFinished",
			"absoluteapply", true,
			"absolutecomplete", true
			) );
		iTween.RotateAdd(gameObject ,iTween.Hash("x", 450, "time",.8f, "easetype", iTween.EaseType.easeOutQuad) );
	}

	private void CounterMirrorEffect(System.Action callback) {
		StartCoroutine(_CounterMirrorEffect(callback));
	}
	/// <summary>
	/// callback must not be null, because it is invoked directly after a total of 1.0s.
	/// </summary>
	private IEnumerator _CounterMirrorEffect(System.Action callback) {
		yield return new WaitForSeconds(0.5f);
		GameObject ef = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_mirror"));

		ef.transform.parent = EnemyCard.transform;
		ef.transform.localPosition = new Vector3(0, 0, -0.1f);
		// The negative y scale flips the mirror prefab vertically under EnemyCard.
		ef.transform.localScale = new Vector3(0.023f , -0.032f , 1f);
		ef.transform.localRotation = Quaternion.identity;

		exSprite sprite = ef.GetComponent<exSprite>();
		if (sprite != null)
			sprite.renderCamera = EL_Singleton<GameManager>.I.BattleCamera;

		yield return new WaitForSeconds(0.5f);
		callback.Invoke();
	}

	private void SetCounterAttackEffect(CounterAttackParams counterParam) {
		Card target = counterParam.target;
		// AttackMulti passes the current m_counterCount as the effect's index; the other types
		// pass -1.
		CounterBallEffect(
			target,
			counterParam,
			counterParam.type != CounterType.AttackMulti ? -1 : m_counterCount,
			(Card _target, object _counterParam) => {
				CounterAttackParams _counter = (CounterAttackParams)_counterParam;
				switch (_counter.type) {
					case CounterType.Attack:
					case CounterType.AttackMulti:
					case CounterType.Skill:
						// Attack, AttackMulti and Skill apply the power-up-scaled damage and lower
						// the count in this callback. Poison lowers it later, in
						// _CounterPoisonEffect, after 1s.
						int damage = CalcDamageValueByPowerUpSkill(_counter.damage);
						_counter.target.AddCounterDamage(-1, damage, false);
						m_counterCount--;
						RemoveCounterTarget(_counter);
						break;
					case CounterType.Poison:
						CounterPoisonEffect(_counter);
						break;
				}
			}
		);
		// The count is raised after the ball effect is started, and lowered again when the
		// callback above resolves.
		m_counterCount++;
	}

	private void SetCounterAiEffect(CounterAttackParams counterParam, int counter) {
		Card target = counterParam.target;
		CounterAiEffect(
			target,
			counterParam,
			counter,
			() => {
				// Resolving a counter clears preemptiveAttack and m_counterTarget.
				// m_waitingCounterMirror is cleared only once counterTargets is empty.
				CounterAttackParams _counter = counterParam;
				RemoveCounterTarget(_counter);
				param.preemptiveAttack = false;
				m_counterTarget = null;
				if (counterTargets.Count <= 0) {
					m_waitingCounterMirror = false;
				}
			}
		);
		m_counterCount++;
	}

	private void CounterPoisonEffect(CounterAttackParams counterParam) {
		StartCoroutine(_CounterPoisonEffect(counterParam));
	}
	private IEnumerator _CounterPoisonEffect(CounterAttackParams counterParam) {
		GameObject ef = (GameObject) Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_poison"));

		ef.transform.parent = counterParam.target.transform;
		ef.transform.localPosition = new Vector3(0, 0, -3);
		ef.transform.localScale = Vector3.one;
		ef.transform.rotation = transform.rotation;

		// The sound check stops the poison sound from stacking when several counters fire
		// together.
		if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Poison)) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Poison);
		}

		yield return new WaitForSeconds(1.0f);
		// The poison buff is set only when the target's sp skill data has type 21. Its value,
		// value type and turn count are copied from that data.
		if (counterParam.target.param.spSkillData != null && counterParam.target.param.spSkillData.type == 21) {
			Card card = counterParam.target;
			int valueType = card.param.spSkillData.paramType;
			int value = card.param.spSkillData.param;
			int turn = card.param.spSkillData.param3;
			card.SetupBuff(Card.BuffType.Poison, value, valueType, 31, turn);
		}
		m_counterCount--;
		RemoveCounterTarget(counterParam);
	}

	public void SetupPoisonEffect() {
		GameObject ef = (GameObject) Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_poizon"));

		ef.transform.parent = EnemyCard.transform;
		ef.transform.localScale = Vector3.one;
		// The poison effect is placed below and in front of EnemyCard.
		ef.transform.localPosition = new Vector3(0, -1.5f, -0.5f);
	}

	private void SkillLoseAttackEffect(Enemy deathEnemy, object callbackArg, System.Action onFinished) {
		StartCoroutine(_SkillLoseAttackEffect(deathEnemy, callbackArg, onFinished));
	}

	/// <summary>
	/// The defeated enemy is shown again and parented under the effect's "card" child. It stays
	/// there until other code moves it, and then this enemy plays the release effect and calls
	/// onFinished.
	/// </summary>
	private IEnumerator _SkillLoseAttackEffect(Enemy deathEnemy, object callbackArg, System.Action onFinished) {
		Vector3 target_pos = transform.position;
		GameObject attackEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_UndeadPowerIN"));
		attackEffect.transform.parent = EL_Singleton<EnemyManager>.GetInstance().transform;
		attackEffect.transform.localPosition = new Vector3(deathEnemy.transform.position.x, deathEnemy.transform.position.y, attackEffect.transform.localPosition.z);

		if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_F)) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_F);
		}

		deathEnemy.SetState(State.LoseAttackEntry);

		var color = new UnityEngine.Color(0.75f, 0.75f, 0.75f , 0.64f );
		// Attribute -1 uses an inverted tint instead: (0.75,0.75,0.75,0.64) becomes
		// (0.25,0.25,0.25,0.64) on _TintColor and on the attribute icon.
		if ( deathEnemy.param.attr != -1 ) {
		
			// Rarity below 11 tints the normal card and hides the legend card. Rarity 11 or above
			// does the reverse.
			if ( deathEnemy.param.rarity < 11 && deathEnemy.EnemyCard.renderer.material != null ) {
				deathEnemy.EnemyCard.renderer.material.shader = UnityEngine.Shader.Find("Custom/CardChara");
				deathEnemy.EnemyCard.renderer.material.color = color;
			
				deathEnemy.LegendEnemyCard.renderer.enabled = false;
			} else if ( deathEnemy.param.rarity >= 11 && deathEnemy.LegendEnemyCard.renderer.material != null ) {
				deathEnemy.EnemyCard.renderer.enabled = false;

				deathEnemy.LegendEnemyCard.renderer.material.shader = UnityEngine.Shader.Find("Custom/CardChara");
				deathEnemy.LegendEnemyCard.renderer.material.color = color;
				deathEnemy.LegendEnemyCard.SetActive(true);
			}
		} else {
			deathEnemy.SetupEnemyCardRenderers(true);

			var invColor = new Color(1.0f - color.r ,1.0f - color.g ,1.0f - color.b , color.a );
			deathEnemy.CurrentMaterial.SetColor("_TintColor" , invColor );
			deathEnemy.ChangeAttrIconTrans.renderer.material.color = invColor;
		}

		yield return new WaitForSeconds(0.5f);
		// 敵描画 -> エフェクトの子
		deathEnemy.gameObject.SetActive(true);
		deathEnemy.EnemyCard.SetActive(true);
		deathEnemy.SetHpBGActive(false);

		Transform cardTrans = attackEffect.transform.Find("card");
		deathEnemy.transform.parent = cardTrans;

		bool isEffectDestroy = false;
		GameObject attackEffectLoop = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_UndeadPowerLoop"));
		attackEffectLoop.transform.parent = EL_Singleton<EnemyManager>.GetInstance().transform;
		attackEffectLoop.transform.localPosition = new Vector3(deathEnemy.transform.position.x, deathEnemy.transform.position.y, attackEffectLoop.transform.localPosition.z);

		// After LONG_DIALOG_DESTROY_TIME the loop effect is destroyed and flagged. The later
		// MoveTo checks that flag so it does not act on it.
		StartCoroutine( Utils.WaitForSecondsCallback( LONG_DIALOG_DESTROY_TIME , ()=>{
			isEffectDestroy = true;
			Destroy( attackEffectLoop );
		}));

		yield return new WaitForSeconds(0.5f);

		// The state is reasserted every frame, and the loop ends only when something else
		// reparents deathEnemy away from cardTrans.
		while (true) {
			if (deathEnemy.transform.parent == cardTrans) {
				deathEnemy.SetState(State.LoseAttackDead);
			} else {
				break;
			}
			yield return null;
		}
		// ここで演出を戻す
		if ( attackEffectLoop != null && !isEffectDestroy ) {
			// The loop effect is sent toward this enemy's position, which was recorded when the
			// coroutine started.
			iTween.MoveTo(
				attackEffectLoop,
				iTween.Hash(
					"x", target_pos.x,
					"y", target_pos.y,
					"z", -0.1f,
					"islocal", true,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeInOutQuad,
					"absoluteapply", true )
			);
		}

		yield return new WaitForSeconds(0.2f);
		Destroy(attackEffect);
		GameObject attackEffectOut = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_UndeadPowerOut"));
		attackEffectOut.transform.parent = transform;
		attackEffectOut.transform.localPosition = new Vector3(0, 0, -0.1f);

		if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Atk_F_Sp_Big)) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Big);
		}

		Destroy( attackEffectOut , LONG_DIALOG_DESTROY_TIME );

		yield return new WaitForSeconds(0.7f);

		// Only legend-rarity cards get the EnemyLegendCard shader back, and their normal card
		// renderer is re-enabled.
		if (deathEnemy.param.rarity >= 11 && deathEnemy.LegendEnemyCard.renderer.material != null ) {
			deathEnemy.EnemyCard.renderer.enabled = true;

			deathEnemy.LegendEnemyCard.renderer.material.shader = UnityEngine.Shader.Find("Custom/EnemyLegendCard");
			deathEnemy.LegendEnemyCard.renderer.material.color = UnityEngine.Color.black;	
		}
		
		// onFinished must not be null, because it is invoked directly.
		onFinished.Invoke();
	}

	public void SetAttackEffect(Character target, float delay, Character[] pickedTargetList = null) {
		GameManager gm = EL_Singleton<GameManager>.I;
		if (gm.IsDefender() || gm.IsSingle3dBattle())
		{
			// RaidEnemyCtrl
			List<Card> cardList = new List<Card>();
			if (pickedTargetList != null && pickedTargetList.Length > 0)
			{
				foreach (Character c in pickedTargetList)
				{
					// Every picked element must be a Card or this cast throws. target is still
					// passed to the animation when the list is used.
					cardList.Add((Card)c);
				}
			}
			else
			{
				cardList.Add((Card)target);
			}
			
			RaidEnemyCtrl.PlayAttackAnimation(
				RaidEnemy.AttackType.Single,
				target,
				() => {
					OnRaidAttackDamage(cardList);
				}
			);
		}else{
			Vector3 targetPos = GetCardEffectPos(target);
			// Only x follows the target; the effect always lands at y 0, z -5.
			Vector3 attackPos = new Vector3(targetPos.x , 0 , -5);
			string attackEffectPath = "Prefabs/Battle/Effect/";

			// GetAttackEffectPath repeats this attribute-to-prefab and sound mapping.
			switch( param.attr ) {
				// 火
				case 0:
				attackEffectPath += "EnemyAttackFire";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_F)) {
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_F);
				}
				break;

				case 1:
				attackEffectPath += "EnemyAttackWater";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_W)) {
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_W);
				}
				break;

				// 雷
				case 2:
				attackEffectPath += "EnemyAttackThunder";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_T)) {
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_T);
				}
				break;

				// 闇 
				case 3:
				attackEffectPath += "EnemyAttackDark";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.SpecialSkill_PercentAttack)) {
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_PercentAttack);
				}
				break;

				case 4:
				attackEffectPath += "EnemyAttackLight";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Atk_L_Small)) {
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_L_Small);
				}
				break;

				case -1:
				attackEffectPath += "EnemyAttackNonAttribute";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.SpecialSkill_PercentAttack)) {
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_PercentAttack);
				}
				break;
			}
		
			// ボスの場合
			if( EL_Singleton<QuestManager>.GetInstance().state == 5 ) {
				attackEffectPath += "_boss";
			}
		
			// 指定場所へ移動
			GameObject attackEffect = (GameObject) Instantiate(Resources.Load(attackEffectPath));
			// The effect starts at local z -2 under this enemy. After delay it flies for 0.8s, and
			// then OnHitAttackEffect receives {target, effect}.
			attackEffect.transform.parent = transform;
			attackEffect.name = "AttackEffect";
			attackEffect.transform.localPosition = new Vector3(0, 0, -2);

			GameObject[] card_list = new GameObject[2] { target.gameObject , attackEffect.gameObject };
		
			iTween.MoveTo(attackEffect.gameObject,
				iTween.Hash(
					"position", attackPos,
					"delay", delay,
					"time", .8f,
					"easetype", iTween.EaseType.easeInQuad,
					"oncomplete", "OnHitAttackEffect",
					"oncompleteparams", card_list,
					"oncompletetarget", gameObject,
					"absoluteapply", true, "absolutecomplete", true )
			);
		}
		
	}
	
	
	/// <summary>
	/// 恐怖状態で敵全体へ体当たり演出を行い、全て終了したらコールバックを呼ぶ。
	/// </summary>
	/// <param name="onComplete">全周完了コールバック</param>
	public void DoPanicAttackAllEnemy(
		System.Action onComplete
		)
	{
		// いったん現状の敵全員を取得
		Character[] targets = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();

		// The targets array is read once here, so enemies added later are not attacked.
		StartCoroutine(SetPanicAttackRoutine(targets, onComplete));
	}

	private IEnumerator SetPanicAttackRoutine(Character[] targets, System.Action onComplete)
	{
		// 攻撃演出終了検知オブジェクトのリスト
		List<GameObject> attackEffectList = new List<GameObject>();

		//1体ずつ演出を生成
		for(int i = 0, length = targets.Length; i < length; ++i)
		{	
			Character target = targets[i];
			// Null and dead targets are skipped, and only Enemy targets get an effect; Card
			// targets get none.
			if( target == null || target.IsDead() ) continue;

			// エフェクト発動
			if (target is Enemy)
			{
				attackEffectList.Add(InvokePanicAttackEffectToEnemy((Enemy)target));
			}
			else if (target is Card)
			{
			}
		}

		// 全てのエフェクト終了を待つ
		while (!IsCompleteAttackEffects(attackEffectList))
		{
			// When no effect was launched, the condition already holds, so onComplete runs in the
			// first step. That happens before DoPanicAttackAllEnemy returns.
			yield return null;
		}

		// すべて終了
		if(onComplete != null)
		{
			onComplete();
		}
	}

	#region 恐怖状態で誘惑AI攻撃時の体当たり演出

	private static bool IsCompleteAttackEffects(List<GameObject> attackEffectList)
	{
		// A null or empty list counts as complete.
		if (attackEffectList == null || attackEffectList.Count <= 0) return true;

		for(int i = 0, length = attackEffectList.Count; i < length; ++i)
		{
			// Unity's overloaded != treats a destroyed GameObject as null, so each entry counts as
			// done once its effect has been destroyed.
			if(attackEffectList[i] != null)
			{
				return false;
			}
		}
		return true;
	}

	private GameObject InvokePanicAttackEffectToEnemy(Enemy target, System.Action onComplete = null )
	{
		// エフェクト生成
		GameObject attackEffect = CreateAttackEffect(param.attr, EL_Singleton<QuestManager>.GetInstance().state, transform);

		// ターゲットへ到達したらエフェクトのパーティクルを削除する
		m_onCompleteAttackEffectDelegate = onComplete;
		OnCompletePanicAttackEffectParam attackEffectParam = new OnCompletePanicAttackEffectParam {
			target = target,
			attackEffect = attackEffect
		};
		iTween.MoveTo(attackEffect.gameObject, iTween.Hash(
			"path", GetPanicAttackEffectPathArray(transform.position, target.transform.position),
			"movetopath", true,
			"time", 0.8f,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "OnCompletePanicAttackEffect",
			"oncompleteparams", attackEffectParam,
			"oncompletetarget", gameObject,
			"absoluteapply", true, "absolutecomplete", true )
		);

		return attackEffect;
	}

	/// <summary>
	/// 誘惑による体当たり移動経路を取得
	/// </summary>
	/// <param name="startPos"></param>
	/// <param name="targetPos"></param>
	/// <returns></returns>
	private static Vector3[] GetPanicAttackEffectPathArray(Vector3 startPos, Vector3 targetPos)
	{
		// 始点と終点の中間地点に弧を作る
		Vector3 forwardOffsetPoint = startPos + new Vector3(0, -2.0f, -3);
		// Example with start (0,2,0) and target (4,-2,0): the forward point is (0,0,-3) and the
		// center is (2, 0 plus a random value in -0.5 to 0.5, -3).
		Vector3 centerPoint = (startPos + targetPos) / 2;
		float yOffset = centerPoint.y + UnityEngine.Random.Range(-0.5f, 0.5f);
		centerPoint = new Vector3(centerPoint.x, yOffset, -3);

		Vector3[] path = { startPos, forwardOffsetPoint, centerPoint, targetPos };
		return path;
	}

	/// <summary>
	/// 体当たり演出の終了時処理
	/// </summary>
	/// <param name="panicAttackParam"></param>
	private void OnCompletePanicAttackEffect(OnCompletePanicAttackEffectParam panicAttackParam)
	{
		// ダメージ
		OnHitPannicAttackEffect(panicAttackParam);

		// 終了コールバック
		if (m_onCompleteAttackEffectDelegate != null)
		{
			// The delegate is cleared after it runs, so it fires at most once.
			m_onCompleteAttackEffectDelegate();
			m_onCompleteAttackEffectDelegate = null;
		}
	}

	/// <summary>
	/// 体当たり演出のプレハブを生成する
	/// </summary>
	/// <param name="attr"></param>
	/// <param name="questState"></param>
	/// <param name="parent"></param>
	/// <returns></returns>
	private static GameObject CreateAttackEffect(int attr, int questState, Transform parent)
	{
		string attackEffectPath = GetAttackEffectPath(attr, questState);

		GameObject attackEffect = (GameObject)Instantiate(Resources.Load(attackEffectPath));
		attackEffect.transform.parent = parent;
		attackEffect.name = "AttackEffect";
		attackEffect.transform.localPosition = new Vector3(0, 0, -2);

		return attackEffect;
	}

	/// <summary>
	/// 体当たり演出のプレハブパスを取得
	/// </summary>
	/// <param name="attr"></param>
	/// <param name="questState"></param>
	/// <returns></returns>
	private static string GetAttackEffectPath(int attr, int questState)
	{
		string attackEffectPath = "Prefabs/Battle/Effect/";

		switch (attr)
		{
			// 火
			case 0:
				attackEffectPath += "EnemyAttackFire";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_F))
				{
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_F);
				}
				break;

			// 水
			case 1:
				attackEffectPath += "EnemyAttackWater";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_W))
				{
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_W);
				}
				break;

			// 雷
			case 2:
				attackEffectPath += "EnemyAttackThunder";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_T))
				{
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_T);
				}
				break;

			// 闇 
			case 3:
				attackEffectPath += "EnemyAttackDark";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.SpecialSkill_PercentAttack))
				{
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_PercentAttack);
				}
				break;

			// 光
			case 4:
				attackEffectPath += "EnemyAttackLight";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Atk_L_Small))
				{
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_L_Small);
				}
				break;

			case -1:
				attackEffectPath += "EnemyAttackNonAttribute";
				if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.SpecialSkill_PercentAttack))
				{
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_PercentAttack);
				}
				break;
		}

		// ボスの場合
		if (questState == 5)
		{
			// The _boss suffix is added after the attribute name, for example
			// "EnemyAttackFire_boss".
			attackEffectPath += "_boss";
		}

		return attackEffectPath;
	}

	/// <summary>
	/// 体当たり演出終了し対象へ到達したのでダメージ処理などを行う
	/// </summary>
	private void OnHitPannicAttackEffect(OnCompletePanicAttackEffectParam panicAttackParam)
	{
		if (panicAttackParam.target == null) return;
		if(panicAttackParam.target is Enemy)
		{
			Enemy enemy = (Enemy)panicAttackParam.target;
			// Damage comes from param.attack and a random rate between the panic min and max
			// constants. Unlike the other damage paths here, the power-up scaling is not applied.
			int damage = Utils.CalculateDamage(param.attack, 1, 0, 0, 1, 1, param.attr, enemy.param.attr, 0, UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX), 0f, 0);

			enemy.AddDamage(null, damage, param.attr, Card.AttackType.Confuse, false);
		}
		else if(panicAttackParam.target is Card)
		{
		}

		// Destroying the effect here is what lets IsCompleteAttackEffects see that this effect has
		// finished.
		Utils.SafeDestroy(ref panicAttackParam.attackEffect);
	}

	#endregion
}
