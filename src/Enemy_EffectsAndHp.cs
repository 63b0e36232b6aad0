/*
 * Drives one enemy's battle presentation: the turn counter, the target marks on it and on attached
 * cards, the projectile effects for attacks, skills and counters, the HP gauge, and a set of state
 * and HP queries. Most effect methods load a prefab from Resources, parent it under
 * GetInvokeSkillEffectTransform or the enemy's own transform, and move it with iTween. When the
 * move ends, OnComplete_EffectParam destroys the effect and calls the caller's callback with the
 * target and argument. Several methods share the same state: the single targetEffect/targetColored
 * pair, the targetCard slot arrays, the recoverFonts list and param. In defender or single-3D
 * battles, positions and parents are taken from RaidEnemyCtrl instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Enemy : Character
{
	//外部で使用する
	public void RefreshAttackTurnSpr ()
	{
		// Negative turn counts are raised to zero before anything is shown.
		param.currentTurn = Mathf.Max (param.currentTurn, 0);

		// In quest state 17, an enemy with exactly 1 HP has its turn forced to 0.
		if (EL_Singleton<QuestManager>.GetInstance ().state == 17 &&
			param.currentHp == 1) {
			param.currentTurn = 0;
		}

		// The number shown comes from GetAttackTurn, not from param.currentTurn directly.
		int num = GetAttackTurn ();
		SetFontTurnText (num.ToString ());

		// At 0 or 1 turns the bottom colour is red. Slowly moves the cyan to the top at 0 or 1
		// turns and to the bottom otherwise, so 3 turns with Slowly shows a white top and a cyan
		// bottom.
		if (num == 1 || num == 0) {
			if (IsAbnormalStatus (Status.Slowly)) {
				SetFontTurnTopColor (Color.cyan);
				SetFontTurnBotColor (Color.red);
			} else {
				SetFontTurnTopColor (Color.white);
				SetFontTurnBotColor (Color.red);
			}
		} else {
			if (IsAbnormalStatus (Status.Slowly)) {
				SetFontTurnTopColor (Color.white);
				SetFontTurnBotColor (Color.cyan);
			} else {
				SetFontTurnTopColor (Color.white);
				SetFontTurnBotColor (Color.white);
			}
		}
		// Commit runs after the text and both colours are set, so all three changes appear
		// together.
		CommitFontTurn ();

		GameManager gm = EL_Singleton<GameManager>.I;
		// In these modes the same turn value is also pushed to the raid UI, keyed by the
		// controller's enemyIndex.
		if (gm.IsDefender () || gm.IsSingle3dBattle ()) {
			EL_Singleton<QuizManager>.GetInstance ().UpdateRaidEnemyTurn (RaidEnemyCtrl.enemyIndex);
		}
	}

	private void PlayAttackTurnScaleAnimation ()
	{
		// The tween feeds a value from 0 to 180 into OnUpdateNumeric over DEFAULT_CAMSHAKE_RANGE
		// seconds, with linear easing.
		iTween.ValueTo (GetFontTurnObject (), iTween.Hash (
			"from", 0f,
			"to", 180f,
			"time", DEFAULT_CAMSHAKE_RANGE,
			"easetype", iTween.EaseType.linear,
			"onupdate", "OnUpdateNumeric",
			"onupdatetarget", this.gameObject,
			"absoluteapply", true));
	}

	private void OnUpdateNumeric (float value)
	{
		float x = LONG_DIALOG_DESTROY_TIME;
		// The sine over 0..180 degrees rises from 0 to 1 at 90 and falls back to 0. The scale
		// therefore pulses from 1 up to 1 + x and back to 1, with z kept at 1.
		float s = Mathf.Sin (value * Mathf.Deg2Rad) * x + 1f;

		SetFontTurnScale (new Vector3 (s, s, 1f));
	}

	public void AttachTarget (int _index, GameObject _card)
	{
		Transform myTransform = _card.transform;
		// The card is reparented under the enemy first, so the localPosition values set below are
		// relative to the enemy.
		myTransform.parent = transform;

		// The card takes the first free slot. If every slot is taken, it stays parented but is not
		// recorded in any slot.
		for (int i = 0; i < targetCard.Length; ++i) {
			if (targetCard [i] == null) {
				targetCard [i] = _card;
				targetCardIndex [i] = _index;
				// A mark with attribute -1 is made or recoloured, then shrunk to zero over 0.5 s.
				// OnTargetEffectComplete destroys it at the end.
				AddTargetEffect (-1);

				iTween.ScaleTo (targetEffect.gameObject, iTween.Hash (
					"scale", Vector3.zero,
					"time", 0.5f,
					"easetype", iTween.EaseType.linear,
					"oncomplete", "OnTargetEffectComplete",
					"oncompletetarget", this.gameObject,
					"absoluteapply", true,
					"absolutecomplete", true));

				break;
			}
		}

		// Every occupied slot is laid out again at its own targetCardX entry, with a fixed y of
		// 1.8.
		for (int i = 0; i < targetCard.Length; ++i) {
			if (targetCard [i] != null) {
				targetCard [i].transform.localPosition = new Vector3 (targetCardX [i], 1.8f, 0.0f);
			}
		}
	}

	public void DeleteTarget (int _index)
	{
		// The matching slot is destroyed, and the later slots shift down by one so occupied slots
		// stay packed from index 0. For example, slots [A, B, C] with B removed become [A, C, C]
		// after the shift and [A, C, null] after the last slot is cleared.
		int num = 0;
		for (int i = 0; i < targetCardIndex.Length; ++i) {
			if (targetCardIndex [i] == _index) {
				Destroy (targetCard [i]);
				targetCard [i] = null;
				targetCardIndex [i] = -1;
				num = i;
				break;
			}
		}
		for (int i = num; i < targetCardIndex.Length - 1; i++) {
			targetCard [i] = targetCard [i + 1];
			targetCardIndex [i] = targetCardIndex [i + 1];
		}
		// The last slot is cleared because the shift left a copy of its entry one slot earlier.
		targetCard [targetCard.Length - 1] = null;
		targetCardIndex [targetCardIndex.Length - 1] = -1;

		// Positions are reapplied because the shifted cards now sit in lower slots with different
		// x values.
		for (int i = 0; i < targetCard.Length; ++i) {
			if (targetCard [i] != null) {
				targetCard [i].transform.localPosition = new Vector3 (targetCardX [i], 1.8f, 0.0f);
			}
		}
	}

	public virtual void AddTargetEffect (int _attr)
	{
		// 他のエネミーを確認して、すでに生成されているターゲットエフェクトは削除する
		Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance ().GetAllEnemy ();
		
		// Marks on all other enemies are removed first, so only one enemy shows a target mark at a
		// time.
		foreach (Enemy enemy in enemys) {
			if ((enemy != null) && (enemy != this)) {
				enemy.DeleteTargetEffect ();
			}
		}

		// A mark is only created when this enemy has none. An existing mark is reused and only
		// recoloured.
		if (targetEffect == null) {
			GameManager gm = EL_Singleton<GameManager>.I;

			// Targetマーク追加
			targetEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Battle/Effect/TargetColored"));
			var enemyTrans = targetEffect.transform;
			enemyTrans.parent = transform;
			// The enemy's world position is projected to the screen through the battle camera,
			// then back into UI-camera world space. The mark is then placed at a fixed z of -200.
			Vector3 p = gm.BattleCamera.WorldToScreenPoint (transform.position);
			Vector3 pp = gm.UICamera.ScreenToWorldPoint (p);
			enemyTrans.position = new Vector3 (pp.x, pp.y, -200.0f);

			// In these modes the mark is placed over RaidEnemyCtrl's target position and detached
			// from the enemy. After this it no longer follows the enemy's transform, but
			// targetEffect still references it for deletion.
			if (gm.IsDefender () || gm.IsSingle3dBattle ()) {
				Vector3 ep = gm.BattleCamera.WorldToScreenPoint(RaidEnemyCtrl.GetEnemyTargetEffectWorldPosition());
				Vector3 epp = gm.UICamera.ScreenToWorldPoint(ep);
				enemyTrans.position = new Vector3(epp.x, epp.y, -200.0f);
				enemyTrans.parent = null;
			}

			// The TargetColored component is fetched once and cached alongside targetEffect.
			if (targetColored == null) {
				targetColored = targetEffect.GetComponent<TargetColored> ();
			}
		}

		// The colour is applied on every call, including when the mark is reused.
		if (targetColored != null) {
			targetColored.SetColor (_attr);
		}
	}

	/// <summary>
	/// Clears this enemy's mark and its cached component, and also asks the raid controller, if
	/// any, to clear its own target effect.
	/// </summary>
	public void DeleteTargetEffect () {
		if (targetEffect != null) {
			Destroy (targetEffect);
			targetEffect = null;
			targetColored = null;
		}

		if (RaidEnemyCtrl != null) {
			RaidEnemyCtrl.DeleteTargetEffect ();
		}
	}

	/// <summary>
	/// Called by name from the shrink tween in AttachTarget. It clears the same fields as
	/// DeleteTargetEffect but leaves RaidEnemyCtrl alone.
	/// </summary>
	protected void OnTargetEffectComplete()
	{
		if (targetEffect != null) {
			Destroy (targetEffect);
			targetEffect = null;
			targetColored = null;
		}
	}

	public void StartTargetEffectAnim(int _attr, Card _card)
	{
		// AddTargetEffect runs first, so targetEffect exists before it is checked and animated.
		AddTargetEffect (_attr);

		if (targetEffect != null) {
			Enemy actEnemy = this;

			EnemyManager em = EL_Singleton<EnemyManager>.GetInstance ();

			// 挑発エネミーが存在している場合は、挑発エネミーを優先する
			if (em.IsExistProvocationEnemy ()) {
				// Targetアニメーション終了後、挑撥時のActエフェクトを再生している為、そのタイミングだけ更新を行うフラグを確認している
				if(em.GetIsNeedChangeDisplayTargetPosition())
				{
					// The flag is cleared here, so the redirect to the provoking enemy happens
					// once each time the flag is set. If a provoking enemy exists but the flag is
					// false, the common animation below plays on this enemy instead.
					em.SetIsNeedChangeDisplayTargetPosition(false);

					Enemy provocationEnemy = em.GetProvocationEnemy();

					// 攻撃対象が挑発エネミーの場合、Targetエフェクトが居る場所を挑発エネミーに変更する
					if( provocationEnemy != null )
					{
						Transform provocationTransform = provocationEnemy.transform;
						// The mark is moved onto the provoking enemy. actEnemy is switched so the
						// raid UI animation below also runs for that enemy.
						ChangeDisplayTargetPosition( provocationTransform );

						actEnemy = provocationEnemy;
					}

					// ターゲットアニメーションを開始
					if( actEnemy.RaidEnemyCtrl != null ) {
						RaidEnemyUI raidEnemyUi = EL_Singleton<QuizManager>.I.GetRaidBattleUI().GetEnemyUI( actEnemy.RaidEnemyCtrl.enemyIndex );
						raidEnemyUi.StartTargetAnimation();
					}
					
					// This branch plays the animation itself and returns after the provocation act
					// effect, so the shared tail at the end never runs twice.
					targetEffect.animation.Play( "TargetSelected" );

					// Act Effect
					em.InstantiateProvocationActEffect();

					// Targetアニメーションと挑発Actアニメーションが以下の処理をすると干渉するとの事で処理しない
					return;
				}
			} else if (_card != null && _card.HasGambleCritical ()){
				// ギャンブル系、ブレイク系カード持っている場合ダメージなしでレスポンスを返す
				SoundManager s = EL_Singleton<SoundManager>.GetInstance();							
				
				// This branch only runs when no provoking enemy exists. It plays the Dead sound
				// unless it is already playing, then removes the mark without animating it.
				if (!s.IsPlayingSE (SoundManager.SE.Dead)) {
					s.PlaySE (SoundManager.SE.Dead, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
				}
				// Targetエフェクト削除
				DeleteTargetEffect();
				return;
			}

			// ターゲットアニメーションを開始
			if( actEnemy.RaidEnemyCtrl != null ) {
				RaidEnemyUI raidEnemyUi = EL_Singleton<QuizManager>.I.GetRaidBattleUI().GetEnemyUI( actEnemy.RaidEnemyCtrl.enemyIndex );
				raidEnemyUi.StartTargetAnimation();
			}

			// This is the common path when neither early return applies.
			targetEffect.animation.Play ("TargetSelected");
		}
	}

	//外部で使用する
	public Transform GetInvokeSkillEffectTransform()
	{
		GameManager gm = EL_Singleton<GameManager>.I;
		// In raid modes, non-parts enemies anchor their effects on the raid controller's skill
		// transform. Parts objects and all other battles use the enemy's own transform.
		if (gm.IsDefender () || gm.IsSingle3dBattle ()) {
			if (IsPartsObject) {
				return this.transform;
			}
			else {
				return RaidEnemyCtrl.GetRaidSkillTrans();
			}
		}
		else {
			return this.transform;
		}
	}

	//外部で使用する
	public void RecoverHP(int value)
	{
		// value is added as given and only the upper bound param.hp is enforced. For example, 900
		// HP of 1000 plus 300 stays at 1000.
		param.currentHp += value;
		if (param.currentHp > param.hp) param.currentHp = param.hp;
		UpdateHpGauge ();

		// The cure effect is created only while recover is null, so repeated heals reuse one
		// instance. Its parent is the effect anchor chosen above.
		if (recover == null) {
			GameObject p = (GameObject)Resources.Load ("Prefabs/Battle/Effect/enemy/eff_enemy_cure");
			recover = (GameObject)GameObject.Instantiate(p);
			recover.transform.parent = GetInvokeSkillEffectTransform();
			recover.transform.localPosition = new Vector3(0f, 0f, -1f);
			recover.transform.localRotation = Quaternion.identity;
		}

		// A new number font is spawned for every heal, even when the cure effect is reused.
		AddRecoverFont (value);

		// 回復SEの再生
		if (!EL_Singleton<SoundManager>.GetInstance ().IsPlayingSE (SoundManager.SE.Recovery))
			EL_Singleton<SoundManager>.GetInstance ().PlaySE (SoundManager.SE.Recovery, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	protected void AddRecoverFont(int value) {
		// Only destroyed entries are dropped from the list; live fonts are not touched. Unity's ==
		// null is true for destroyed objects.
		CleanRecoverFont();
		
		UnityEngine.GameObject effect = GameObject.Instantiate( Resources.Load( "Prefabs/Battle/Effect/EnemyRecoverFont" ) ) as GameObject;
		effect.transform.parent = GetInvokeSkillEffectTransform();
		effect.GetComponent<exSpriteFont>().text = value.ToString();
		effect.transform.localPosition = new Vector3( 0f, -1f, -1.1f );
		effect.transform.localRotation = Quaternion.identity;
		recoverFonts.Add( effect );
	}

	protected void CleanRecoverFont() {
		int index = 0;
		// index advances only when nothing was removed, because RemoveAt shifts the next entry
		// into the current index.
		while(index < recoverFonts.Count) {
			if( recoverFonts[index] == null ) {
				recoverFonts.RemoveAt( index );
			}
			else {
				index ++;
			}
		}
	}

	protected void SkillAttackEffect(Card target, object callbackArg, System.Action<Card, object> onFinished)
	{
		GameManager gm = EL_Singleton<GameManager>.I;
		// Outside raid modes the projectile ends at the card's x, with y 0 and z -5. In raid modes
		// it goes to the full projected position.
		UnityEngine.Vector3 worldPos = GetCardEffectPos (target);
		UnityEngine.Vector3 endPos = new Vector3 (worldPos.x, 0, -5f);
		if (gm.IsDefender () || gm.IsSingle3dBattle ()) {
			endPos = worldPos;
		}

		string effectPath = "Prefabs/Battle/Effect/";
		// The enemy's attribute picks both the prefab name and the attack sound.
		switch (param.attr)
		{
		case Consts.ATTR_INDEX_F:
			effectPath += "EnemyAttackFire";

			// Each sound is guarded by IsPlayingSE, so several enemies attacking together do not
			// stack the same sound.
			if (!EL_Singleton<SoundManager>.GetInstance ().IsPlayingSE (SoundManager.SE.Em_Atk_F))
				EL_Singleton<SoundManager>.GetInstance ().PlaySE (SoundManager.SE.Em_Atk_F, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			break;
		case Consts.ATTR_INDEX_W:
			effectPath += "EnemyAttackWater";

			if (!EL_Singleton<SoundManager>.GetInstance ().IsPlayingSE (SoundManager.SE.Em_Atk_W))
				EL_Singleton<SoundManager>.GetInstance ().PlaySE (SoundManager.SE.Em_Atk_W, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			break;
		case Consts.ATTR_INDEX_T:
			effectPath += "EnemyAttackThunder";

			if (!EL_Singleton<SoundManager>.GetInstance ().IsPlayingSE (SoundManager.SE.Em_Atk_T))
				EL_Singleton<SoundManager>.GetInstance ().PlaySE (SoundManager.SE.Em_Atk_T, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			break;
		case Consts.ATTR_INDEX_D:
			effectPath += "EnemyAttackDark";

			// 闇エネミー用のSEが存在しない為、シーフ用のSEを流す
			if (!EL_Singleton<SoundManager>.GetInstance ().IsPlayingSE (SoundManager.SE.SpecialSkill_PercentAttack))
				EL_Singleton<SoundManager>.GetInstance ().PlaySE (SoundManager.SE.SpecialSkill_PercentAttack, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

			break;
		case Consts.ATTR_INDEX_L:
			effectPath += "EnemyAttackLight";

			// 光エネミー用のSEが存在しない為、エルフ用のSEを流す
			if (!EL_Singleton<SoundManager>.GetInstance ().IsPlayingSE (SoundManager.SE.Atk_L_Small))
				EL_Singleton<SoundManager>.GetInstance ().PlaySE (SoundManager.SE.Atk_L_Small, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

			break;
		case Consts.ATTR_NONE:
			effectPath += "EnemyAttackNonAttribute";
			
			if (!EL_Singleton<SoundManager>.GetInstance ().IsPlayingSE (SoundManager.SE.Em_Atk_F))
				EL_Singleton<SoundManager>.GetInstance ().PlaySE (SoundManager.SE.Em_Atk_F, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			break;
		}

		// ボスマップのみボスマークアタックマークを使用する
		if (EL_Singleton<QuestManager>.GetInstance().state == 5) {
			// The suffix is appended after the attribute name, so a fire attack in this state
			// loads EnemyAttackFire_boss.
			effectPath += "_boss";
		}

		GameObject effect = (GameObject)GameObject.Instantiate (Resources.Load (effectPath));
		effect.transform.parent = GetInvokeSkillEffectTransform();

		// Raid-mode projectiles are spawned at half size in x and y.
		if (gm.IsDefender () || gm.IsSingle3dBattle ()) {
			effect.transform.localScale = new Vector3(0.5f,
			                                          0.5f,
			                                          1f);
		}

		effect.name = "AttackEffect";
		effect.transform.localPosition = new Vector3 (0.0f, 0.0f, -2f);

		// This bundle travels through iTween's oncompleteparams to OnComplete_EffectParam, which
		// needs all four fields.
		OnCompleteEffectParams effectParams = new OnCompleteEffectParams();
		effectParams.target = target;
		effectParams.callbackArg = callbackArg;
		effectParams.effect = effect;
		effectParams.onFinished = onFinished;

		float time = 0.8f;
		// The move is to an absolute position over 0.8 s with easeInQuad. It accelerates into the
		// target and then triggers the completion handler on this enemy.
		iTween.MoveTo(effect.gameObject, iTween.Hash(
			"position", endPos,
			"time", time,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "OnComplete_EffectParam",
			"oncompleteparams", effectParams,
			"oncompletetarget", gameObject,
			"absoluteapply", true,
			"absolutecomplete", true));
	}

	protected void OnComplete_EffectParam(OnCompleteEffectParams param)
	{
		// The effect is destroyed before the callback runs, so callbacks must not expect it to
		// exist. onFinished is invoked without a null check.
		Destroy (param.effect);
		param.onFinished.Invoke (param.target, param.callbackArg);
	}

	public Vector3 GetCardEffectPos(Character target)
	{
		// The target's world position is projected through the UI camera, then back through the
		// battle camera. The new depth -5 minus the camera's z makes the result land on world z -5
		// for a camera looking along +z. For example, a camera at z -10 gives a depth of 5, and
		// the point lands at -10 + 5 = -5.
		Vector3 worldPos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(target.transform.position);
		worldPos.z = -5f - EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position.z;
		worldPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.ScreenToWorldPoint(worldPos);
		return worldPos;
	}

	protected void HPRatioAttackEffect(Card target, object callbackArg, System.Action<Card, object> onFinished)
	{
		UnityEngine.Vector3 worldPos = GetCardEffectPos (target);
		UnityEngine.Vector3 endPos = new Vector3 (worldPos.x, 0, -5f);

		string effectPath = "Prefabs/Battle/Effect/enemy/eff_enemy_hpratio";
		GameObject effect = (GameObject)GameObject.Instantiate (Resources.Load (effectPath));
		// Unlike SkillAttackEffect, this effect is parented to the enemy's own transform in every
		// mode and is always half size.
		effect.transform.parent = transform;
		effect.name = "HPRatioAttackEffect";
		effect.transform.localPosition = new Vector3 (0.0f, 0.0f, -2f);
		
		effect.transform.localScale = new Vector3(0.5f,
		                                          0.5f,
		                                          1f);

		OnCompleteEffectParams param = new OnCompleteEffectParams();
		param.target = target;
		param.callbackArg = callbackArg;
		param.effect = effect;
		param.onFinished = onFinished;

		const float TIME = 0.8f;
		iTween.MoveTo(effect.gameObject, iTween.Hash(
			"position", endPos,
			"time", TIME,
			"easetype", iTween.EaseType.easeInQuad,
			"absoluteapply", true));

		// The completion handler is fired by a coroutine after the same 0.8 s as the tween, rather
		// than by an iTween callback.
		StartCoroutine(Utils.WaitForSecondsCallback( TIME, () => {
			OnComplete_EffectParam( param );
		} ));
	}

	protected UnityEngine.GameObject SkillBallEffect (Card target, object callbackArg, System.Action<Card, object> onFinished)
	{
		UnityEngine.Vector3 worldPos = GetCardEffectPos (target);
		UnityEngine.Vector3 endPos = new Vector3 (worldPos.x, 0, -5f);

		string effectPath = "Prefabs/Battle/Effect/enemy/eff_enemy_magic";
		GameObject effect = (GameObject)GameObject.Instantiate (Resources.Load (effectPath));

		// The effect is parented to the enemy itself and returned, so the caller gets the spawned
		// object while the completion handler still destroys it.
		effect.transform.parent = transform;
		effect.name = "SkillEffect";
		effect.transform.localPosition = new Vector3 (0.0f, 0.0f, -2f);

		OnCompleteEffectParams param = new OnCompleteEffectParams();
		param.target = target;
		param.callbackArg = callbackArg;
		param.effect = effect;
		param.onFinished = onFinished;

		float time = 0.8f;
		iTween.MoveTo(effect.gameObject, iTween.Hash(
			"position", endPos,
			"time", time,
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "OnComplete_EffectParam",
			"oncompleteparams", param,
			"oncompletetarget", gameObject,
			"absoluteapply", true,
			"absolutecomplete", true));

		return effect;
	}

	protected void CounterBallEffect(Card target, object callbackArg, int counterIndex, System.Action<Card, object> onFinished)
	{
		// The start point is the effect anchor projected through the battle camera to the screen,
		// then into UI-camera world space. The end point is the target card's own world position.
		Vector3 p = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(GetInvokeSkillEffectTransform().position);
		p = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(p);

		Vector3 endPos = target.transform.position;

		// A counterIndex of 0 or more selects staggered mode. The ball starts stopped and scaled
		// to zero, then waits 0.1 + 0.2 × counterIndex seconds, so index 2 waits 0.5 s. Negative
		// indexes show the ball at once and wait 0.5 s.
		bool immediately = (counterIndex >= 0);

		GameObject effect = (GameObject)GameObject.Instantiate(
			Resources.Load("Prefabs/Battle/Effect/enemy/EnemyRefrection"));

		exSpriteAnimation anim = effect.GetComponent<exSpriteAnimation>();
		if (anim != null) {
			if (immediately) {
				anim.Stop();
			}
		}

		effect.transform.position = p;
		effect.transform.localScale = immediately ? Vector3.zero : Vector3.one;

		OnCompleteEffectParams param = new OnCompleteEffectParams();
		param.target = target;
		param.callbackArg = callbackArg;
		param.effect = effect;
		param.onFinished = onFinished;

		float delayTime = 0.5f;
		if (immediately) {
			delayTime = 0.1f + 0.2f * counterIndex;
		}
		iTween.MoveTo(effect.gameObject, iTween.Hash(
			"position", endPos,
			"time", 0.8f,
			"easetype", iTween.EaseType.easeInQuad,
			"delay", delayTime,
			"oncomplete", "OnComplete_EffectParam",
			"oncompleteparams", param,
			"oncompletetarget", gameObject,
			"onstart", "OnStartCounterAttackBallEffect",
			"onstartparams", effect,
			"onstarttarget", gameObject,
			"absoluteapply", true,
			"absolutecomplete", true));
	}

	/// <summary>
	/// Runs when the delayed tween starts. It makes the ball visible and starts its animation,
	/// undoing the hiding done in staggered mode.
	/// </summary>
	protected void OnStartCounterAttackBallEffect(GameObject attackEffect)
	{
		if (attackEffect == null) return;

		attackEffect.transform.localScale = Vector3.one;
		exSpriteAnimation anim = attackEffect.GetComponent<exSpriteAnimation>();
		if (anim == null) return;

		anim.Play ("eff_enemy_refrection_ani");
	}

	protected void CounterAiEffect(Card target, object callbackArg, int counter, System.Action onFinished) {
		// With no AI data the callback runs at once and no counter is queued. callbackArg is not
		// used on either path.
		if (param.ai == null) {
			onFinished();
			return;
		}
		
		StartCoroutine(_CounterAiEffect(target, onFinished, counter));
	}

	protected IEnumerator _CounterAiEffect(Card target, System.Action onFinished, int count) {
		
		while (true) {
			// The loop checks once per frame. It stops when count is 0 or less, when the game is
			// over, or when no counter target is held while counterTargets still has entries.
			if (count <= 0 ||
			    EL_Singleton<DeckManager>.GetInstance().IsGameOver()) {
				break;
			}
			
			if (m_counterTarget == null && counterTargets.Count > 0) {
				break;
			} else {
				yield return new WaitForEndOfFrame();
			}
		}
		// Counter mode and the preemptive flag are set before the target is stored and control
		// passes to EnemyManager.SetupCounterAi with the finish callback.
		param.ai.isCounterMode = true;
		param.preemptiveAttack = true;
		m_counterTarget = target;
		EL_Singleton<EnemyManager>.GetInstance().SetupCounterAi(this, onFinished);
	}

	//外部で使用する
	public void UpdateHPGaugeFromQuizManager()
	{
		UpdateHpGauge ();
	}

	/// <summary>
	/// HPが複数になっているかどうか.
	/// </summary>
	/// <returns><c>true</c> 多段ゲージが有効な場合. 他の場合は <c>false</c>.</returns>
	private bool IsMultiHpGauge ()
	{
		// The four-bar gauge is used only in massive raids.
		return EL_Singleton<GameManager>.I.IsMassiveRaid ();
	}

	//オーバーライドされているので外部で使用可能
	protected virtual void UpdateHpGauge ()
	{
		// サブゲージの表示を一度消す.
		if (SubHpGauge != null) {
			// The sub gauge is hidden up front, so any early return below leaves it hidden.
			SubHpGauge.SetActive (false);
		}

		GameObject gaugeObject = GetHpGaugeObject ();
		if (gaugeObject == null || param == null) {
			return;
		}

		if (IsMultiHpGauge ()) {
			// 仕様通りに一枚を4等分して新たに表示を行う
			float barTotalHp = param.hp / 4.0f;
			float barCurrentFloat = param.currentHp / barTotalHp;
			int barCurrent = Mathf.FloorToInt (barCurrentFloat);
			barCurrentFloat -= Mathf.Floor (barCurrentFloat);

			// Full HP gives exactly 4.0, which is shown as the last bar at full width. Negative HP
			// hides both gauges.
			if (barCurrent >= 4) {
				barCurrent = 3;
				barCurrentFloat = 1.0f;
			}
			else if (barCurrent < 0) {
				gaugeObject.SetActive (false);

				SubHpGauge.SetActive (false);
				return;
			}

			// 余りゲージの表示を更新する
			gaugeObject.SetActive (true);

			// ゲージの大きさを更新する
			exSprite mainGaugeExSprite = gaugeObject.GetComponent<exSprite> ();
			// The bar index picks the colour sprite through the HP_GAUGE_NO cast, so the colour
			// changes as each quarter is used up.
			SetGaugeSprite(mainGaugeExSprite, (HP_GAUGE_NO)barCurrent);

			gaugeObject.transform.localScale = new Vector3 (barCurrentFloat, 1, 1);
			gaugeObject.transform.localRotation = Quaternion.identity;

			// 新たに表示するゲージサイズと見た目PrefabをSubゲージで行う
			if (SubHpGauge != null) {
				// The sub gauge shows the next lower bar's sprite behind the main one. Bar 0 has
				// none below it, so the sub gauge is hidden.
				if (barCurrent > 0) {
					SubHpGauge.SetActive (true);

					exSprite subGaugeExSprite = SubHpGauge.GetComponent<exSprite>();
					SetGaugeSprite(subGaugeExSprite, (HP_GAUGE_NO)(barCurrent - 1));
				}
				else {
					SubHpGauge.SetActive (false);
				}
			}
		} else if (gaugeObject != null && param != null) {
			// The single gauge scales by the current/max HP ratio, so 300 of 1200 gives an x scale
			// of 0.25.
			gaugeObject.transform.localScale = new Vector3 (
				(float)param.currentHp / (float)param.hp, 1, 1);
		}
	}

	/// <summary>
	/// HPゲージのスプライトを切り替える.
	/// </summary>
	/// <param name="sprite">HPゲージのSprite.</param>
	/// <param name="gaugeNo">列挙型で定義したゲージの種類.</param>
	private void SetGaugeSprite(exSprite sprite, HP_GAUGE_NO gaugeNo)
	{
		// Indexes outside 0..MAX-1 fall back to GREEN, so the name lookup below stays inside the
		// array.
		if ((int)gaugeNo < 0 || (int)HP_GAUGE_NO.MAX <= (int)gaugeNo) {
			gaugeNo = HP_GAUGE_NO.GREEN;
		}
		// The sprite is looked up by name in the sprite's own atlas, and the change is committed
		// right away.
		int index = sprite.atlas.GetIndexByName (HP_GAUGE_SPRITE_NAMES [(int)gaugeNo]);
		
		sprite.SetSprite (sprite.atlas, index);
		sprite.Commit ();
	}

	//外部で使用する
	public bool IsValidDamage()
	{
		// Damage only counts while the enemy's GameObject is active in the hierarchy.
		return this.gameObject.activeInHierarchy;
	}

	//外部で使用する
	public bool IsDeathContruct()
	{
		// True when current HP minus the accumulated contractDamage is 0 or less. For example, 50
		// HP with 60 contract damage returns true.
		return param.currentHp - contractDamage <= 0;
	}

	//外部で使用する
	public void ResetContractDamage()
	{
		contractDamage = 0;
	}

	//外部で使用する
	public Damage SimulateSingleAttackDamage (Card attacker_card) {
		return new Damage ();
	}

	//外部で使用する
	public bool IsIdleOrDisable()
	{
		// This set includes RaidStun and RaidStunWait; IsIdleOrDisableWithoutStun below leaves
		// both out.
		return (GetState() == State.Idle) || (GetState() == State.Disable)
		|| (GetState() == State.RaidStateTop) || (GetState() == State.RaidDead)
		|| (GetState() == State.RaidFinish) || (GetState() == State.RaidStun) ||
			(GetState () == State.RaidStunWait);
	}

	//外部で使用する
	public bool IsIdleOrDisableWithoutStun()
	{
		return (GetState() == State.Idle) || (GetState() == State.Disable)
			|| (GetState() == State.RaidStateTop) || (GetState() == State.RaidDead)
			|| (GetState() == State.RaidFinish);
	}

	//外部で使用する
	public bool IsStunWait()
	{
		return (GetState () == State.RaidStunWait);
	}

	//外部で使用する
	public bool IsActionSetup()
	{
		if( _actionList.Count > 0 )
		{
			return true;
		}

		return false;
	}

	//外部で使用する
	public bool IsSkillAction()
	{
		if (_actionList.Count > 0)
		{
			// Only the first queued action is checked, and GetType equality means subclasses of
			// EnemyAction_Skill do not match.
			if (_actionList [0].GetType () == typeof (EnemyAction_Skill))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		return false;
	}

	//外部で使用する
	public bool IsAttackAction()
	{
		if( _actionList.Count > 0)
		{
			// This uses the same exact-type check as IsSkillAction, but for EnemyAction_Attack.
			if( _actionList[0].GetType() == typeof( EnemyAction_Attack ) )
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		return false;
	}

	//外部で使用する
	public bool IsSkillActionNormalAttack()
	{
		if( _currentAction != null )
		{
            // True only while a current action exists and the state is Attack or AttackAll.
            if (this.state == State.Attack || this.state == State.AttackAll)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		return false;
	}

	//オーバーライドされているので外部で使用可能
    public override bool IsDead()
    {
	    // A missing param or HP of 0 or less also counts as dead here, unlike IsDeadOrDisable,
	    // which checks only the state.
	    if (GetState() == State.Dead) {
			return true;
	    }

	    if (GetState() == State.Disable) {
			return true;
	    }

	    if (param == null) {
			return true;
	    }

	    if (param.currentHp <= 0) {
			return true;
	    }

	    return false;
    }

	//外部で使用する
	public bool IsDeadOrDisable()
	{
		if( GetState() == State.Dead )
		{
			return true;
		}

		if( GetState() == State.Disable )
		{
			return true;
		}

		return false;
	}

	//オーバーライドされているので外部で使用可能
    public override int GetAttr()
    {
	    // -1 is returned when no param is loaded.
	    if (param == null) {
			return -1;
	    }

	    return param.attr;
	}
	
	//オーバーライドされているので外部で使用可能
	public override int GetHP()
	{
	    if (param == null) {
			return 0;
	    }
		return param.currentHp;
	}

	//外部で使用する
	public void SetHP( int hp )
	{
		if( param == null )
		{
			return;
		}

		param.currentHp = hp;
	}

	//オーバーライドされているので外部で使用可能
	public override int GetMaxHP()
	{
		if (param == null)
	    {
			return 0;
	    }
		return param.hp;
	}

	//外部で使用する
    public int GetEnemyPreemptiveAttackFlag()
    {
		if (param == null) {
			return 0;
		}

	    // The preemptive flag is converted to 1 or 0, and 0 is also returned when param is
	    // missing.
	    return !param.preemptiveAttack ? 0 : 1;
    }
	
	//オーバーライドされているので外部で使用可能
	public override SkillData GetSpSkillData()
	{
		if (param == null || param.spSkillData == null) {
			return null;
		}
		
		return param.spSkillData;
	}

    private Card[] GetTargets(Card[] source, int num)
    {
		// When num covers the whole array, the source array itself is returned. Otherwise cards
		// with the Provoking buff are chosen first.
		if( num >= source.Length )
	    {
			return source;
	    }

		List<Card> sources = new List<Card> (source);
		List<Card> results = new List<Card> ();

		foreach (Card card in sources) {
			if (card.GetBuff(Card.BuffType.Provoking) != null) {
			    results.Add (card);
		    }
		}

		// If at least num cards provoke, random ones are removed until exactly num remain.
		if (results.Count >= num)
	    {
		    int count = results.Count - num;
			
		    for (int i = 0; i < count; i++)
		    {
				results.RemoveAt( UnityEngine.Random.Range( 0, results.Count ) );
		    }

			return results.ToArray();
	    }

	    foreach (Card result in results) {
			sources.Remove (result);
	    }

	    // The remaining picks are random non-provoking cards without repeats. For example, 5 cards
	    // with 1 provoking and num 3 give the provoker plus 2 of the other 4.
	    int calcnum = num - results.Count;

		for (int i = 0; i < calcnum; i++) {
		    Card target = sources[UnityEngine.Random.Range (0, sources.Count)];
		    results.Add (target);
		    sources.Remove(target);
	    }

		return results.ToArray();
    }

    private Enemy[] GetTargets(Enemy[] source, int num)
    {
		if( num >= source.Length )
	    {
			return source;
	    }

	    List<Enemy> sources = new List<Enemy>( source );
	    List<Enemy> results = new List<Enemy>();
	    // This enemy is always the first result, and the other num - 1 are drawn at random without
	    // repeats.
	    results.Add( this ); sources.Remove( this );

	    for( int i = 0; i < num - 1; i++ )
	    {
		    Enemy target = sources[UnityEngine.Random.Range(0, sources.Count)];
		    results.Add( target );
		    sources.Remove( target );
	    }

	    return results.ToArray();
    }

	//外部で未使用
    private int CalculateFinalDamage( Card target )
    {
	    float rate = 0;
	    int value = 0;
	    
		// A ChargeUp buff adds a percentage rate when valueType is 1 or a flat value when it is 2,
		// and flags the buff for deletion either way.
		Buff buff = GetBuff( BuffType.ChargeUp );
	    if( buff != null )
	    {
		    if( buff.valueType == 1 )
		    {
			    rate += buff.value / 100f;
		    }
		    else if( buff.valueType == 2 )
		    {
			    value += buff.value;
		    }
			
			// 戦力上昇バフ削除
			m_isDeleteChargeUp = true;
	    }

	    // A random multiplier between the two PANNIC constants is passed to the damage formula.
	    float random = UnityEngine.Random.Range( PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX );

        int attackValue = param.attack;
        // A positive aiAttackValue replaces the base attack stat.
        if (aiAttackValue > 0) {
            attackValue = aiAttackValue;
        }

	    return Utils.CalculatePlayerDamage( attackValue, 1, rate, value, param.attr, target.GetAttr(), random, false );
    }

    /// <summary>
    /// 表示しているCardのランクに対応した属性ItemIconのマスク画像のパスを取得する.
    /// ※ ダンジョン・レイドの敵画像で使用する ※
    /// </summary>
    /// <param name="rarity">ランク.</param>
    /// <returns>マスク画像のパス.</returns>
    private string GetElementMaskImagePath ( Consts.RARITY rarity )
    {
        string path = "Textures/Mask/Mask_ElementIcon_";
        // SS and L have their own masks; every other rarity uses the S mask.
        switch( rarity ) {
            default :
                path += "S";
                break;
            case Consts.RARITY.SS :
                path += "SS";
                break;
            case Consts.RARITY.L :
                path += "L";
                break;
        }

        return path;
    }


    /// <summary>
    /// 表示しているCardのランクに対応した属性ItemIconのマスク画像を取得する.
    /// ※ ダンジョン・レイドの敵画像で使用する ※
    /// </summary>
    /// <returns>マスク用のテクスチャ.</returns>
    private Texture2D GetElementMaskImage ()
    {
        // param.rarity is cast to the RARITY enum to pick the mask path.
        return (Texture2D)Resources.Load (GetElementMaskImagePath ((Consts.RARITY)this.param.rarity));
    }

	/// <summary>
	/// 絶対防御中にする演出を行う.
	/// </summary>
	/// <param name="isResume">Resumeで呼ばれた時<c>true</c>. 通常時は<c>false</c>.</param>
	protected void ShowAbsoluteDefenseMode (bool isResume)
    {
	    Shader shader;
	    // Enemies with no attribute use their own shader, whether or not they hold the gold buff.
	    if (param.attr == Consts.ATTR_NONE) {
		    // 無属性だったら無条件で特殊演出用のShaderにする
		    shader = Shader.Find ("Custom/CardCharaNonAttributeAbsoluteDefense");
	    } else {
		    bool isHaveGoldBuff = ( GetBuff (BuffType.AbsoluteGoldDefense) != null );
		    string shaderPath = isHaveGoldBuff ? ABSOLUTE_GOLD_DEFENSE_SHADER_PATH : ABSOLUTE_DEFENSE_SHADER_PATH;
		    shader = Shader.Find (shaderPath);
	    }

        // The shader, colour and mask texture are set on m_currentMaterial first, and the material
        // is then assigned to the enemy card's renderer.
        this.m_currentMaterial.shader = shader;
	    this.m_currentMaterial.color = Color.white;

		// 属性マスクを行うテクスチャをセットする
		this.m_currentMaterial.SetTexture ("_MaskTex", GetElementMaskImage ());
		
		// マテリアルを反映する.
		this.EnemyCard.renderer.material = this.m_currentMaterial;

		// Resume時は演出を行う
	    if (isResume) {
			// レジェンドボスは、素材を明示的に参照して演出を行う
		    if (param.rarity >= 11) {
			    // Rarity 11 and above sets the defense property on LegendEnemyCard's material
			    // instead of EnemyCard's.
			    this.LegendEnemyCard.renderer.material.SetFloat( PROPERTY_ABSOLUTE_DEFENSE, 1f );
		    } else {
			    this.EnemyCard.renderer.material.SetFloat( PROPERTY_ABSOLUTE_DEFENSE, 1.0f );
		    }
		    SetAbsoluteDefenseCardEffect( this );
	    }

		// The angry colour animation is set up again after the shader swap.
		if (this.IsAngryMode ()) {
			SetupAngryColorAnimation();
		}
    }

    /// <summary>
    /// レイドで絶対防御中だったら演出を行う.
    /// </summary>
    public void ResumeAbsoluteDefenseMode ()
    {
        // Nothing happens without a card. Otherwise the flag is restored before the effect is
        // replayed in resume mode.
        if (this.EnemyCard == null) {
            return;
        }
        if (IsAbsoluteDefense ()) {
            this.m_isAbsoluteDefense = true;
            ShowAbsoluteDefenseMode (true);
        }
    }
}
