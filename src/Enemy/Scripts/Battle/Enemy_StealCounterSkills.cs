/*
 * Enemy skill coroutines, each nested in Enemy, cover six effects: reviving defeated enemies,
 * stealing player cards' special skills, charging special-skill turns on cards, setting counter
 * buffs, stunning card skills and snatching score in score-attack quests. Each Run shown puts the
 * enemy into the Skill state, plays SkillInvokeEffect, then applies its effect. Completion is
 * tracked by counters or flags that callbacks change and that loops poll once per frame, or by
 * fixed WaitForSeconds pauses. SkillFinish is called on every exit path, so early returns call it
 * themselves before yield break.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ex2D;

public partial class Enemy : Character {
	private partial class EnemySkill_Resurrection : EnemySKillBase {
		/// <summary>
		/// In defender mode, the arguments are only queued on m_enemySkillTurnEndActionList and the
		/// skill finishes at once. Otherwise, after the invoke effect, up to targetNum defeated
		/// enemies are chosen and revived, and the coroutine waits until every revival callback has
		/// fired.
		/// </summary>
		public override IEnumerator Run ()
		{
			GameManager gameMgr = EL_Singleton<GameManager>.GetInstance ();
			var skill = m_skillArgs.skillData;
			// skill発動中は操作できないようにする
			m_enemy.SetState (Enemy.State.Skill);
			
			if (gameMgr.IsDefender ()) {
				//defender
				m_enemy.m_enemySkillTurnEndActionList.Add (m_skillArgs);
			} else {
				//playeratk
				//スキル演出
				yield return m_enemy.StartCoroutine (m_enemy.SkillInvokeEffect (m_skillArgs));
				
				var num = skill.targetNum;

				// 敵の全滅
				var deathNum = EnemyManager.GetInstance ().GetDeathNum (false);
				// Nothing is defeated, so there is nothing to revive; SkillFinish must be called
				// here because yield break skips the call at the end.
				if (deathNum <= 0) {
					m_enemy.SkillFinish ();
					yield break;
				}
				
				// 撃破済みエネミーの情報をセットする
				var charas = EnemyManager.GetInstance ().GetDeathEnemy ();
				// The skill's characters are replaced with the defeated enemies, so GetTargets
				// below selects among dead enemies only.
				m_skillArgs.characters = charas.ToArray ();
				var ens = m_enemy.CharactersToEnemys (m_skillArgs.characters, false); // 死亡中
				// 死亡中のターゲットを抽出する
				var targets = m_enemy.GetTargets (ens, num);
				
				var effectCount = 0;
				// skill内の蘇生HP値を計算する
				int resurrectHpValue;				// skill内のパラメータ
				
				foreach (var e in targets) {
					if (e != null && e.param != null) {
						// AIのみ指定以外は、死亡中かつ対象属性のみ蘇生する
						if (m_skillArgs.option != SkillTargetOption.AIOnly && (0 < e.param.currentHp || 
						    ! skill.CheckContainAttrByIndex (e.GetAttr ()))) {
							// Unless the option is AIOnly, a target is skipped if it is still
							// alive (currentHp above 0) or its attribute is not listed in the
							// skill; with AIOnly every target from GetTargets is revived.
							continue;
						}
						
						resurrectHpValue = 1; // Minimum HP
						// With paramType 1, param1 is a percentage of max HP, truncated: hp 1234
						// and param1 30 give 370.2, so 370; any other paramType uses param1 as a
						// flat HP value.
						if (skill.paramType == 1) {
							// 回復量が割合(%)の場合
							var recover = e.param.hp * (skill.param1 / 100f);
							resurrectHpValue = (int)recover;
						} else {
							resurrectHpValue = skill.param1;
						}
						// The count is raised before Resurrection is called, so its completion
						// callback can lower it again even if that callback runs immediately.
						effectCount++;

						// 蘇生エフェクト
						e.Resurrection (resurrectHpValue, () => { effectCount--; });
					}
				}
				// The manager's resurrection count rises once per use, not once per revived enemy,
				// and only if some revival is still pending.
				if (effectCount > 0) {
					EnemyManager.I.IncrementResurrectionCount ();
				}
				// The loop polls once per frame until every Resurrection callback has lowered the
				// counter back to zero.
				while (effectCount > 0) {
					yield return null;
				}
			}
			m_enemy.SkillFinish ();

		}
	}
	
	/// <summary>
	/// スキル[ギルドウォーズ]
	/// </summary>
	private class EnemySkill_SSSteal : EnemySKillBase
	{
		/// <summary>
		/// Filled in Run from EnemyManager.FindEnemyIndex before any attack is scheduled, and
		/// passed to every SSSteal buff this skill sets.
		/// </summary>
		int m_enemyIndex = 0;
		
		/// <summary>
		/// Set by Attack when a hit lands on a card without active evasion. PlayMainEffect with a
		/// delay and OpenDialog read it only when their timers fire, so the relative timings decide
		/// what they see; with the defaults, the dialog at 1.8s comes after the attacks at 1.0s.
		/// </summary>
		private bool m_isSteal = false;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public EnemySkill_SSSteal(Enemy enemy, SkillArgs args) : base(enemy, args) {}
		
		/// <summary>
		/// スキル発動
		/// </summary>
		/// <returns></returns>
		public override IEnumerator Run()
		{
			// Picks living cards that have a special skill and no SSSteal buff, orders them by
			// priority, and loads the effect bundle and its timings. It then schedules a trail, a
			// hit and a steal for each of the first targetNum cards, plus the main effect and a
			// dialog, and waits for all of them.
			var skill = m_skillArgs.skillData;
			if (skill == null) {
				m_enemy.SkillFinish ();
				yield break;
			}
			
			m_enemy.SetState(State.Skill);
			
			///< ターゲット
			var targets = new List<Card>();
			var length = m_skillArgs.characters.Length;
			for (var i = 0; i < length; ++i)
			{
				var card = m_skillArgs.characters[i] as Card;
				// A character is skipped unless it is a Card that is alive, has special-skill data
				// and does not already carry an SSSteal buff.
				if (card == null || card.IsDead() == true || card.GetBuff(Card.BuffType.SSSteal) != null || card.GetSpSkillData() == null) { continue; }
				targets.Add(card);
			}
			///< ひとりもいないなら通常攻撃
			if (targets.Count <= 0)
			{
				// With no valid card, this skill finishes and a normal attack runs in its place;
				// the normal attack coroutine is started but not awaited.
				m_enemy.SkillFinish ();
				var normalAttack = new EnemySkill_NormalAttack(m_enemy, m_skillArgs);
				m_enemy.StartCoroutine(normalAttack.Run());
				yield break;
			}
			///< ターゲットは最大
			var targetNum = Mathf.Min(skill.targetNum, targets.Count);
			///< ソートである程度の優先度を決める
			var backupList = new List<Card>(targets);
			// Cards with Provoking come first. Then come cards whose special-skill type equals
			// param2, then param3, then param4. Example: param2 = 5, left type 3, right type 5
			// gives 1, so the right card is placed first.
			targets.Sort(delegate(Card leftCard, Card rightCard) {
				var leftBuff = leftCard.GetBuff(Card.BuffType.Provoking);
				var rightBuff = rightCard.GetBuff(Card.BuffType.Provoking);
				if (leftBuff != null && rightBuff != null) { return 0; }
				if (leftBuff != null) { return -1; }
				if (rightBuff != null) { return 1; }
				var result = 0;
				var leftData = leftCard.GetSpSkillData();
				var rightData = rightCard.GetSpSkillData();
				if (leftData == null)
				{
					if (rightData.type == skill.param2 || rightData.type == skill.param3 || 
					    rightData.type == skill.param4) { result = 1; }
				}
				else if (rightData == null)
				{
					if (leftData.type == skill.param2 || leftData.type == skill.param3 || 
					    leftData.type == skill.param4) { result = -1; }
				}
				else
				{
					result = CompareSKillType(skill.param2, leftData.type, rightData.type);
					if (result == 0)
					{
						result = CompareSKillType(skill.param3, leftData.type, rightData.type);
						if (result == 0)
						{
							result = CompareSKillType(skill.param4, leftData.type, rightData.type);
						}
					}
				}
				if (result == 0)
				{
					// When no rule decides, the position in the unsorted copy breaks the tie, so
					// otherwise-equal cards keep their filtered order despite List.Sort not being
					// stable.
					var leftIndex = backupList.FindIndex((it) => {return it == leftCard;});
					var rightIndex = backupList.FindIndex((it) => {return it == rightCard;});
					if (leftIndex < rightIndex) { result = -1; }
					else                        { result = 1; }
				}
				return result;
			});
			
			/*
			 * バンドルリソースのリスト更新.
			 * ここでやっても再生前に間に合わないため、外部からリスト更新されてない場合は再読み込みを行い、
			 * バンドルリソースを取得する
			 */
			var battleSkillManager = BattleSkillManager.I;
			// The bundle list is rebuilt for the steal effect so that SkillHolderList and
			// SearchAndInstantiate below can find its parts.
			battleSkillManager.ClearBundleResourceList();
			battleSkillManager.MakeESBundleResourceList("EF_steal_joj74p6v");
			
			/// <summary>
			/// 各タイミング(ABPControllerで設定してあります)
			/// メインエフェクト発動までの時間
			/// </summary>
			const float DEFAULT_MAIN_EFFECT_TIMING = 0.0f;
			
			/// <summary>
			/// スキルを盗む三日月エフェクト発動までの時間
			/// </summary>
			const float DEFAULT_CARD_STEAL_EFFECT_TIMING = 0.5f;
			
			/// <summary>
			/// ダメージ発動までの時間
			/// </summary>
			const float DEFAULT_ATTACK_TIMING = 1.0f;
			
			/// <summary>
			/// メッセージウィンドウが表示されるまでの時間
			/// </summary>
			const float DEFAULT_DIALOG_TIMING = 1.8f;
			
			/// <summary>
			/// 三日月エフェクトがスキルを盗むまで飛んでいく時間
			/// </summary>
			const float DEFAULT_ENEMY_STEAL_EFFECT_MOVE_TIME = 0.8f;
			
			// These defaults stay in force unless the bundle holder supplies its own values
			// through an ABPController.
			var mainTiming = DEFAULT_MAIN_EFFECT_TIMING;
			var effectTiming = DEFAULT_CARD_STEAL_EFFECT_TIMING;
			var attackTiming = DEFAULT_ATTACK_TIMING;
			var dialogTiming = DEFAULT_DIALOG_TIMING;
			var moveTime = DEFAULT_ENEMY_STEAL_EFFECT_MOVE_TIME;
			
			var key = Utils.MakeEnemySkillString("EF_steal_joj74p6v");
			if (battleSkillManager.SkillHolderList != null &&
			    battleSkillManager.SkillHolderList.ContainsKey(key))
			{
				var holder = battleSkillManager.SkillHolderList[key].Resource as GameObject;
				if (holder != null)
				{
					// A missing ABPController is added and initialised, and each GetFloat falls
					// back to the matching default.
					var apbController = holder.GetComponent<ABPController>();
					if (apbController == null)
					{
						apbController = holder.AddComponent<ABPController>();
						apbController.Initialize();
					}
					mainTiming = apbController.GetFloat<ABPUtils.ES_SSSTEAL>(ABPUtils.ES_SSSTEAL.ENEMY_IN_EFFECT_TIMING, DEFAULT_MAIN_EFFECT_TIMING);
					effectTiming = apbController.GetFloat<ABPUtils.ES_SSSTEAL>(ABPUtils.ES_SSSTEAL.CARD_STEAL_EFFECT_TIMING, DEFAULT_CARD_STEAL_EFFECT_TIMING);
					attackTiming = apbController.GetFloat<ABPUtils.ES_SSSTEAL>(ABPUtils.ES_SSSTEAL.ATTACK_TIMING, DEFAULT_ATTACK_TIMING);
					dialogTiming = apbController.GetFloat<ABPUtils.ES_SSSTEAL>(ABPUtils.ES_SSSTEAL.DIALOG_TIMING, DEFAULT_DIALOG_TIMING);
					moveTime = apbController.GetFloat<ABPUtils.ES_SSSTEAL>(ABPUtils.ES_SSSTEAL.ENEMY_STEAL_EFFECT_MOVE_TIME, DEFAULT_ENEMY_STEAL_EFFECT_MOVE_TIME);
				}
			}
			
			// The main effect is parented to the enemy at its origin and stays hidden until
			// PlayMainEffect activates it.
			var mainEffect = battleSkillManager.SearchAndInstantiate("in");
			if (mainEffect != null)
			{
				var t = mainEffect.transform;
				t.SetParent(m_enemy.transform, false);
				t.localPosition = Vector3.zero;
				mainEffect.SetActive(false);
			}
			
			///< 軌跡
			List<Transform> trailEffectList = null;
			// One trail is made per target: the found instance plus targetNum - 1 copies, all
			// under the enemy at z -0.5 and hidden until PlayTrailEffect shows them.
			var trailEffect = battleSkillManager.SearchAndInstantiate("Trail");
			if (trailEffect != null)
			{
				var trans = trailEffect.transform;
				trans.SetParent(m_enemy.transform, false);
				trans.localPosition = new Vector3(0, 0, -0.5f); // z値を多少下げてトラブルを回避
				trailEffectList = new List<Transform>(targetNum);
				trailEffectList.Add(trailEffect.transform);
				for (var i = 1; i < targetNum; i++)
				{
					var copy = Object.Instantiate(trailEffect) as GameObject;
					trans = copy.transform;
					trans.SetParent(m_enemy.transform, false);
					trans.localPosition = new Vector3(0, 0, -0.5f);
					copy.SetActive(false);
					trailEffectList.Add(trans);
				}
				trailEffect.SetActive(false);
			}
			
			///< 手
			List<Transform> handEffectList = null;
			// Hand effects are not parented here; PlayTrailEffect moves each one under its card's
			// body when the trail arrives.
			var handEffect = battleSkillManager.SearchAndInstantiate("steal");
			if (handEffect != null)
			{
				handEffect.SetActive(false);
				handEffectList = new List<Transform>(targetNum);
				handEffectList.Add(handEffect.transform);
				for (var i = 1; i < targetNum; i++)
				{
					var copy = Object.Instantiate(handEffect) as GameObject;
					handEffectList.Add(copy.transform);
				}
			}
			
			///< メッセージウィンドウ
			var messageWindow = Object.Instantiate(Resources.Load("Prefabs/Battle/BattleMessageWindow")) as GameObject;
			if (messageWindow != null)
			{
				var messageWindowTransform = messageWindow.transform;
				messageWindowTransform.SetParent(GameManager.I.battleUI.transform, false);
				messageWindowTransform.localPosition = new Vector3(0, 280, 0f);
				messageWindow.SetActive(false);
			}
			
			// スキル発動演出
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
			
			///< メイン演出を再生
			var isMainEnd = false;
			if (mainEffect != null)
			{
				PlayMainEffect(mainEffect, mainTiming,() => {
					isMainEnd = true;
				});
			}
			else
			{
				isMainEnd = true;
			}
			
			// A param1 of 0 or less is raised to 1, so every hit deals at least that base value.
			var param = Mathf.Max(m_skillArgs.skillData.param1, 1);
			///< 「ギルドウォーズ」は自分のインデックスがいるので先に探しておく。とりあえず
			m_enemyIndex = EnemyManager.I.FindEnemyIndex(m_enemy);
			
			///< 演出、盗む、ダメージを入れていく		
			var handEffectEndCount = 0;
			var attackEndCount = 0;
			// Trails and hits for all targets are scheduled on timers in the same frame, so they
			// play in parallel; the loop itself does not wait.
			for (var i = 0; i < targetNum; i++)
			{
				var card = targets[i];
				var handEffectTrans = (handEffectList == null) ? null : handEffectList[i];
				var trailEffectTrans = (trailEffectList == null) ? null : trailEffectList[i];
				if (trailEffectTrans != null)
				{
					PlayTrailEffect(card, trailEffectTrans, handEffectTrans, effectTiming, moveTime, () => { ++handEffectEndCount; });
				}
				else
				{
					// Without a trail there is no hand effect to wait for, so the target is
					// counted as finished at once.
					++handEffectEndCount;
				}
				Attack(card, param, attackTiming, () => { ++attackEndCount; });
			}
			
			///< ダイアログ
			var isDialogEnd = false;
			OpenDialog(messageWindow, dialogTiming, () => { isDialogEnd = true; });
			
			// The skill ends only after the main effect, every hand effect, every hit and the
			// dialog have all reported completion.
			while (isMainEnd == false || handEffectEndCount < targetNum || attackEndCount < targetNum || isDialogEnd == false)
			{
				yield return null;
			}
			m_enemy.SkillFinish();
		}
		
		/// <summary>
		/// 盗めるSSタイプなら優先度をあげる
		/// </summary>
		/// <param name="type">SSタイプ</param>
		/// <param name="leftType">左辺</param>
		/// <param name="rightType">右辺</param>
		/// <returns>どちらが優先度が高いか</returns>
		private int CompareSKillType(int type, int leftType, int rightType)
		{
			// A negative type disables that priority slot. Otherwise the result is -1 when only
			// the left type matches, 1 when only the right type matches, and 0 when both or
			// neither match.
			if (0 <= type)
			{
				if (leftType == type)
				{
					if (rightType != type) { return -1; }
				}
				else if (rightType == type) { return 1; }
			}
			return 0;
		}
		
		/// <summary>
		/// 「ギルドウォーズ」のメインエフェクトを再生する
		/// </summary>
		/// <param name="mainEffect">メインエフェクト</param>
		/// <param name="delay">遅延</param>
		/// <param name="onComplete">終了ハンドラ</param>
		private void PlayMainEffect(GameObject mainEffect, float delay, System.Action onComplete)
		{
			
			///< 再生
			System.Action onWait = delegate() { 
				// Completion is reported only once the effect object reads as null, that is, once
				// it has been destroyed.
				m_enemy.StartCoroutine(Utils.WaitForUpdateFunction(() => { return mainEffect == null; }, onComplete));
			};
			
			if (0 < delay)
			{
				m_enemy.StartCoroutine(Utils.WaitForSecondsCallback(delay, () => {
					// After a delay, the effect is shown only if a steal has already happened;
					// otherwise completion is reported without showing it.
					if (m_isSteal == true)
					{
						mainEffect.SetActive(true);
						onWait();
					}
					else
					{
						onComplete();
					}
				}));
			}
			else
			{
				// With no delay, the effect is shown at once, whatever m_isSteal holds.
				mainEffect.SetActive(true);
				onWait();
			}
		}
		
		/// <summary>
		/// 盗む三日月エフェクトを飛ばす
		/// </summary>
		/// <param name="card">目標</param>
		/// <param name="trailEffect">三日月</param>
		/// <param name="handEffect">盗む</param>
		/// <param name="delay">遅延</param>
		/// <param name="moveTime">三日月がスキルを盗むまでかかる時間</param>
		/// <param name="onComplete">完了ハンドラ</param>
		private void PlayTrailEffect(Card card, Transform trailEffect, Transform handEffect, float delay, float moveTime, System.Action onComplete)
		{
			// The trail is activated and tweened with ease-in to the card's effect x at y 0 and z
			// -5 over moveTime. On arrival it is destroyed and the hand effect appears on the card
			// body.
			System.Action a = delegate() {
				trailEffect.gameObject.SetActive(true);
				var pos = m_enemy.GetCardEffectPos(card);
				var targetPos = new Vector3(pos.x, 0, -5); // z=-5
				iTween.MoveTo(trailEffect.gameObject, iTween.Hash("position", targetPos,
				                                                  "time", moveTime,
				                                                  "easetype", iTween.EaseType.easeInQuad,
				                                                  "oncomplete", (System.Action)(() =>
				                                                                                {
					Object.Destroy(trailEffect.gameObject);
					if (handEffect != null)
					{
						handEffect.gameObject.SetActive(true);
						handEffect.SetParent(card.CardBody.transform, false);
						handEffect.localPosition = Vector3.zero;
						// onComplete runs only after the hand effect is destroyed; until then
						// Run's handEffectEndCount cannot reach targetNum.
						m_enemy.StartCoroutine(Utils.WaitForUpdateFunction(() => { return handEffect == null; }, onComplete));
					}
					else
					{
						onComplete();
					}
				}), "absoluteapply", true, "absolutecomplete", true));
			};
			if (0 < delay)
			{
				m_enemy.StartCoroutine(Utils.WaitForSecondsCallback(delay, a));
			}
			else
			{
				a();
			}
		}
		
		/// <summary>
		/// カードを盗むバフを設定する
		/// </summary>
		/// <param name="card">対象</param>
		private void SetStealBuff(Card card)
		{
			// The buff carries m_enemyIndex, the index of this enemy in EnemyManager found in Run.
			card.SetupBuff(Card.BuffType.SSSteal, 0, 0, 0, -1, 0, true, m_enemyIndex);
		}
		
		/// <summary>
		/// 攻撃する (盾無視)
		/// </summary>
		/// <param name="card">対象</param>
		/// <param name="param">ダメージ値</param>
		/// <param name="delay">遅延</param>
		/// <param name="onComplete">終了</param>
		private void Attack(Card card, int param, float delay, System.Action onComplete)
		{
			System.Action a = delegate() {
				var damage = param;
				// With paramType 1, param is an attack level in percent (150 gives 1.5), fed with
				// a random rate between the PANNIC constants into CalculatePlayerDamage and then
				// the power-up adjustment; otherwise param is used directly as the damage.
				if (m_skillArgs.skillData.paramType == 1)
				{
					var atkLv = param / 100f;
					var randomDmg = UnityEngine.Random.Range(PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN, PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX);
					damage = Utils.CalculatePlayerDamage(m_enemy.param.attack, damage, atkLv, 0, m_enemy.param.attr, card.GetAttr(), randomDmg);
					damage = m_enemy.CalcDamageValueByPowerUpSkill(damage);
				}
				card.AddDamage(m_enemy.param.attr, damage, false, true, m_enemy, false, true, true, false, true);
				// The skill is stolen only if evasion is not active on the card after the hit;
				// this also sets m_isSteal for the effects and dialog.
				if (card.IsEvasionActive == false) {
					SetStealBuff(card);
					m_isSteal = true;
				}
				onComplete();
			};
			if (0 < delay)
			{
				m_enemy.StartCoroutine(Utils.WaitForSecondsCallback(delay, a));
			}
			else
			{
				a();
			}
		}
		
		/// <summary>
		/// セリフの吹き出しを出す
		/// </summary>
		/// <param name="messageWindow">吹き出し</param>
		/// <param name="delay">遅延</param>
		/// <param name="onComplete">終了ハンドラ</param>
		private void OpenDialog(GameObject messageWindow, float delay, System.Action onComplete)
		{
			System.Action action = delegate() {
				// The message is shown only if at least one steal happened. The window is
				// destroyed on every path, right after onComplete, or after Open's close callback
				// when it is shown.
				if (m_isSteal == true)
				{
					messageWindow.SetActive(true);
					var battleMessage = messageWindow.GetComponent<BattleMessageWindow>();
					if (battleMessage != null)
					{
						var text = GameString.GetString("BATTLE_SSSTEAL_SPSKILL");
						var durationTime = LONG_DIALOG_DESTROY_TIME;
						battleMessage.Open(text, () =>
						{
							onComplete();
							Object.Destroy(messageWindow);
						}, openTime: 0.1f, waitTime: durationTime, closeTime: 0.5f);
					}
					else
					{
						onComplete();
						Object.Destroy(messageWindow);
					}
				}
				else
				{
					onComplete();
					Object.Destroy(messageWindow);
				}
			};
			if (0 < delay)
			{
				m_enemy.StartCoroutine(Utils.WaitForSecondsCallback(delay, action));
			}
			else
			{
				action();
			}
		}
	}
	

	// スキルを直接カードに固定で溜める
	private class EnemySkill_SkillChargeToDeckCard : EnemySKillBase
	{
		// 対象へ飛ぶ弾が到着するまでの時間
		static readonly float CARD_CHARGE_EFFECT_TIME	= 1.5f;

		public EnemySkill_SkillChargeToDeckCard(Enemy enemy, SkillArgs args) : base(enemy, args) { }


		/// <summary>
		/// After the invoke effect, a ball flies to each target card. The charge effect plays, and
		/// after CARD_CHARGE_EFFECT_TIME the charge is applied at most once per use. Legend mode is
		/// then set up and the coroutine waits for its effect before finishing.
		/// </summary>
		public override IEnumerator Run()
		{
			var skill = m_skillArgs.skillData;
			if (skill == null) {
				m_enemy.SkillFinish();
				yield break;
			}
			m_enemy.SetState(State.Skill);

			// スキル発動演出
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

			var cardList = GetTargetCardList(skill);
			// With no card left after filtering, the skill ends without firing any balls.
			if (cardList.Count <= 0) {
				m_enemy.SkillFinish();
				yield break;
			}

			// 対象の元へ飛ぶ弾
			int effectCount = 0;
			var listCount = cardList.Count;
			for (int i=0; i<listCount; i++) {
				var target = cardList[i];
				effectCount++;
				// Each ball callback lowers the counter raised just before, and the loop below
				// waits until all balls have arrived.
				m_enemy.SkillBallEffect(target, null, delegate(Card _target, object foo) {
					effectCount--;
				});
			}

			while (effectCount > 0) {
				yield return null;
			}

			// 弾が当たった後の演出
			PlayChargeEffectToDeckCard(cardList);

			// エフェクトまちwait
			yield return new WaitForSeconds(CARD_CHARGE_EFFECT_TIME);
			{
				// The flag on the skill data stops the charge from being applied twice; it is
				// cleared after SkillFinish so the next use applies again.
				if (skill.isFinishedSkillApply == false) {
					// SkillChargeを設定したカードに溜める
					ExecuteSkillCharge(cardList, skill);

					// Finishedフラグを立てる
					skill.isFinishedSkillApply = true;
				}

				// レジェンドモードの設定
				var deckMng = DeckManager.GetInstance();
				// If legend mode starts, the coroutine waits one second, then polls until its
				// invoke effect reports finished, then waits a further 0.2 seconds.
				var isInvoked = deckMng.SetupLegendMode(null);
				if(isInvoked){
					yield return new WaitForSeconds(1.0f);
				}
				while (deckMng.IsEnableEffectInvokeLegendMode() && !deckMng.IsFinishEffectInvokeLegendMode()) {
					yield return null;
				}
				yield return new WaitForSeconds(0.2f);
			}

			m_enemy.SkillFinish();
			skill.isFinishedSkillApply = false;
		}

		/// <summary>
		/// Takes the living cards and, unless the option is AIOnly, drops cards whose attribute is
		/// not listed in the skill and trims the rest to targetNum through GetTargets.
		/// </summary>
		private List<Card> GetTargetCardList(EnemySkillData skill) {
			// キャラクターサイズはカードなので無問題
			var cardList = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true)); // 生存中
			if(cardList.Count <= 0){
				return cardList;
			}

			// ターゲット(AIOnlyの場合は無視)
			if(m_skillArgs.option != SkillTargetOption.AIOnly) {
				var index = 0;
				// The index advances only when a card is kept, because Remove shifts the following
				// cards down into the current slot.
				while (index < cardList.Count) {
					var target = cardList[index];
					if (skill.CheckContainAttrByIndex(target.GetAttr()) == false) {
						cardList.Remove(target);
						continue;
					} else {
						index += 1;
					}
				}

				// GetTargets is used only when there are more cards than targetNum; otherwise
				// every matching card stays a target.
				if (cardList.Count > skill.targetNum) {
					// 上限を超えている分カット
					var targetArray = m_enemy.GetTargets(cardList.ToArray(), skill.targetNum);
					cardList.Clear();
					cardList.AddRange(targetArray);
				}
			}

			return cardList;
		}

		private void PlayChargeEffectToDeckCard(List<Card> cardList) {
			var listCount = cardList.Count;
			for (int i=0; i<listCount; i++) {
				var card = cardList[i];
				CreateChargeEffectToCard(card);
			}
		}

		private void ExecuteSkillCharge(List<Card> cardList, EnemySkillData skill) {
			var listCount = cardList.Count;
			for (int i=0; i<listCount; i++) {
				var card = cardList[i];

				// スキルターン満タンならスキップ
				if (card.IsFullSpSkillTurn()) {
					continue;
				}

				// スキルチャージ
				var value = skill.param1;
				// Each remaining card gains param1 turns, and its special-skill effect is then
				// refreshed.
				card.AddSSTurn(value, true);
				card.SetSpecialSkillEffect();
			}
		}

		private void CreateChargeEffectToCard(Card card) {
			// The recovery sound is played once per card that gets the effect.
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);

			var prefab = UnityEngine.Resources.Load("Prefabs/Battle/Effect/eff_dmg_haste") as GameObject;
			var effect = (GameObject)Object.Instantiate(prefab);
			effect.transform.parent = card.transform;
			effect.transform.localPosition = new Vector3(0f, 0f, TARGET_BUFF_POS_Z);
			effect.transform.localScale = Vector3.one;
			effect.transform.rotation = m_enemy.transform.rotation;
		}
	}


	// スキルカウンター
	private class EnemySkill_SkillCounter : EnemySKillBase
	{
		public EnemySkill_SkillCounter(Enemy enemy, SkillArgs args) : base(enemy, args) { }


		/// <summary>
		/// The SkillCounter buff is set from param1 (value), paramType (type), param2 (turns) and
		/// param3 (target count) before any effect plays. The counter effect then shows and the
		/// skill ends after 0.5 seconds.
		/// </summary>
		public override IEnumerator Run()
		{
			var skill = m_skillArgs.skillData;
			m_enemy.SetState(State.Skill);

			var counterValue = skill.param1;
			var counterType = skill.paramType;
			var turn = skill.param2;
			var numTarget = skill.param3;
			// スキルカウンターをセットアップ
			m_enemy.SetupBuff(Enemy.BuffType.SkillCounter, counterValue, counterType, 0, turn, 0, numTarget, 0, 0, 0, 0);
			// トレジャー干渉時にカウンタータイプを使用するので先に取得しておく
			if (m_enemy.ai != null) {
				// The AI's counter type is cached on the enemy only when an AI exists; otherwise
				// the field is left as it was.
				m_enemy.m_analyzeEnemyCounterText = m_enemy.ai.GetAnalyzeEnemyCounterType();
			}

			// スキル発動演出
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

			// カウンター発動演出
			var prefab = UnityEngine.Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_counter_skill") as GameObject;
			var ef = (GameObject)Object.Instantiate(prefab);
			var effectTrans = ef.transform;
			var gameMan = GameManager.I;
			// In defender or single 3D battles, the effect is parented to the raid skill
			// transform; otherwise it is parented to the enemy itself.
			if (gameMan.IsDefender() || gameMan.IsSingle3dBattle()) {
				// 防衛戦かシングルレイドの場合
				effectTrans.parent = m_enemy.RaidEnemyCtrl.GetRaidSkillTrans();	// 回転している親オブジェクトのひとつ上の階層
			} else {
				effectTrans.parent = m_enemy.transform;
			}
			effectTrans.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
			effectTrans.localScale = Vector3.one;
			effectTrans.rotation = m_enemy.transform.rotation;

			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Shield);

			// エフェクトまち
			yield return new WaitForSeconds(0.5f);

			m_enemy.SkillFinish();
		}
	}


	// スキルカウンターに合わせてスキルを回転
	private class EnemySkill_SkillCounterToAi : EnemySKillBase
	{
		public EnemySkill_SkillCounterToAi(Enemy enemy, SkillArgs args) : base(enemy, args) { }


		/// <summary>
		/// Sets the SkillCounterToAi buff from param1 (skill id), paramType and param2 (turns),
		/// then plays the same counter effect and sound as the counter skill.
		/// </summary>
		public override IEnumerator Run()
		{
			var skill = m_skillArgs.skillData;
			m_enemy.SetState(State.Skill);

			var skillId = skill.param1;
			var counterType = skill.paramType;
			var turn = skill.param2;
			// スキルカウンターに合わせてスキルを回転
			m_enemy.SetupBuff(Enemy.BuffType.SkillCounterToAi, skillId, counterType, 0, turn, 0, 0, 0, 0, 0, 0);
			// トレジャー干渉時にカウンタータイプを使用するので先に取得しておく
			if (m_enemy.ai != null) {
				m_enemy.m_analyzeEnemyCounterText = m_enemy.ai.GetAnalyzeEnemyCounterType();
			}

			// スキル発動演出
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

			// カウンター発動演出
			var prefab = UnityEngine.Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_counter_skill") as GameObject;
			var ef = (GameObject)Object.Instantiate(prefab);
			var effectTrans = ef.transform;
			var gameMan = GameManager.I;
			if (gameMan.IsDefender() || gameMan.IsSingle3dBattle()) {
				// 防衛戦かシングルレイドの場合
				effectTrans.parent = m_enemy.RaidEnemyCtrl.GetRaidSkillTrans();
			} else {
				effectTrans.parent = m_enemy.transform; // 回転している親オブジェクトのひとつ上の階層
			}
			effectTrans.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
			effectTrans.localScale = Vector3.one;
			effectTrans.rotation = m_enemy.transform.rotation;
			// SE再生
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Shield);

			// エフェクトまち
			yield return new WaitForSeconds(0.35f); // findあるとき結構かかる / 回転抑止エフェクトは200ms後発生
			// Together with the wait above, the skill ends 0.85 seconds after the counter effect
			// appears.
			yield return new WaitForSeconds(0.5f);

			m_enemy.SkillFinish();
		}
	}


	// プレイヤースタン
	private class EnemySkill_SkillStunPlayer : EnemySKillBase
	{
		public EnemySkill_SkillStunPlayer(Enemy enemy, SkillArgs args) : base(enemy, args) { }


		/// <summary>
		/// Living cards are filtered like the charge skill's targets, by attribute and targetNum
		/// unless the option is AIOnly. Each target gets a ball whose arrival applies the stun
		/// buff, and the skill finishes 0.5 seconds after the last arrival.
		/// </summary>
		public override IEnumerator Run()
		{
			var skill = m_skillArgs.skillData;
			m_enemy.SetState(State.Skill);
			
			// スキル発動演出
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));
			
			// ターゲット
			var targets = new List<Card>(m_enemy.CharactersToCards(m_skillArgs.characters, true)); // 生存中
			if(targets.Count <= 0){
				m_enemy.SkillFinish();
				yield break;
			}
			
			// ターゲット
			if(m_skillArgs.option != SkillTargetOption.AIOnly){
				var index = 0;
				while(index < targets.Count){
					var target = targets[index];
					if(skill.CheckContainAttrByIndex(target.GetAttr()) == false){
						targets.Remove(target);
						continue;
					} else {
						index += 1;
					}
				}

				if (targets.Count > skill.targetNum) {
					// 上限を超えている分カット
					var targetArray = m_enemy.GetTargets(targets.ToArray(), skill.targetNum);
					targets.Clear();
					targets.AddRange(targetArray);
				}
			}

			// ターゲットへ飛ぶ弾
			int effectCount = 0;
			foreach (var target in targets) {
				effectCount++;
				m_enemy.SkillBallEffect(target, null, delegate(Card _target, object foo) {
					// The weaken sound starts only when it is not already playing, so several
					// arrivals at once play it a single time.
					if(EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.WeakenAttribute) == false){
						EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.WeakenAttribute);
					}
					// Each card hit gets a SkillStun buff lasting param1, and the enemy is
					// recorded for skill reflection.
					_target.SetupBuff(Card.BuffType.SkillStun, 0, 0, 0, skill.param1, 0, false, -1);
					_target.SetSkillReflectionParamByDebuff(m_enemy);
					effectCount--;
				});
			}
			// The zoom sound plays once after all balls are launched, not once per target.
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
			while (effectCount > 0) {
				yield return null;
			}

			// エフェクトまち
			yield return new WaitForSeconds(0.5f);
			
			m_enemy.SkillFinish();
		}
	}
	/// <summary>
	/// Works only in ScoreAttack or ScoreAttackNoRank quests. It shows a score-loss effect when
	/// both the manager and the effect root exist, then passes the skill to the quest manager's
	/// observers as an EnemySkill event.
	/// </summary>
	private class EnemySkill_SnatchScore : EnemySKillBase
	{
		private const float SNATCHSCORE_WAIT_SHOW_TIME = 1.0f; // 膿ゲージ表示処理が入るまでの時間

		public EnemySkill_SnatchScore(Enemy enemy, SkillArgs args) : base(enemy, args) {}

		public override IEnumerator Run()
		{
			var skill = m_skillArgs.skillData;
			if (skill == null) {
				m_enemy.SkillFinish();
				yield break;
			}

			m_enemy.SetState(State.Skill);

			// スコアアタック判定
			var questMan = QuestManager.GetInstance();
			// Without a quest manager, or outside both score-attack event types, the skill ends
			// before any effect plays.
			if (questMan == null || !questMan.IsEventType(QuestData.AdditionalEventType.ScoreAttack) && !questMan.IsEventType(QuestData.AdditionalEventType.ScoreAttackNoRank)) {
				m_enemy.SkillFinish();
				yield break;
			}

			// スキル発動演出
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

			// 「あなたのスコアが消失しました」エフェクト表示
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			GameObject effectRoot = questMan.GetScoreAttackControllerObject();
			if (battleSkillMgr != null && effectRoot != null) {
			var effectBundleName = "EF_EN_SnatchScore_6ng8dpiwky";
				// The bundle list is rebuilt only when the snatch bundle is not already loaded.
				if (!battleSkillMgr.HasBundleObject(effectBundleName)) {
					battleSkillMgr.ClearBundleResourceList();
					battleSkillMgr.MakeESBundleResourceList(effectBundleName);
				}
				GameObject effect = battleSkillMgr.SearchAndInstantiate("EF_EN_ScoreAttackSnatchScore_2D_UI");
				m_enemy.AttachEnemySkillAnimationEventListenr(effect);

				// カメラに近いと表示されないことがあるので、適当に後ろに出す
				Transform effectTrans = effect.transform;
				effectTrans.parent = effectRoot.transform;
				// The effect is placed 50 units along -z under the score-attack controller, with
				// no local rotation.
				effectTrans.localPosition = -Vector3.forward * 50f;
				effectTrans.localRotation = Quaternion.identity;


				yield return new WaitForSeconds(SNATCHSCORE_WAIT_SHOW_TIME);
			}

			// スコア消失通知
			var eData = new EventData(EventData.Pattern.EnemySkill, skill);
			// The skill data goes to every observer of the quest manager as an EnemySkill event,
			// and this class changes no score itself.
			questMan.NotifyObserver(eData);

			// 終わり少し伸ばす
			yield return new WaitForSeconds(1.2f);

			m_enemy.SkillFinish();
		}
	}
	private partial class EnemySkill_StandGuard : EnemySKillBase
	{
		/// <summary>
		/// The constructor only passes the enemy and arguments to the base class.
		/// </summary>
		public EnemySkill_StandGuard(Enemy enemy, SkillArgs args) : base(enemy, args) {}
	}
}
