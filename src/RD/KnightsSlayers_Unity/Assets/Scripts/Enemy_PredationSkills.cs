/*
 * Runs enemy skills that eat allies, spend what was eaten, revive fallen slots, draw provocation
 * and heal. Predation kills the other living enemies and stores their next actions and gambit
 * targets in the caster's m_predationActionList and m_predationGambitTargetList, sized into a
 * Predation buff. FullBurst clears that buff and both lists once the caster has no pending or
 * unfinished action. PredationRePop fills dead slots with data looked up from the quest step's
 * repop id list, and the raid variants do the same through RaidEnemyCtrl by recording ids and
 * reviving from them. The passive skills are checked through IsUse before Run, and their Update
 * clears m_isEnd so they can fire again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Enemy : Character
{

	public partial class EnemySkill_Predation : EnemySkill_PredationBase
	{
		/// <summary>
		/// Once m_isEnd is set this returns false, and once m_isUse is set it stays true until Run
		/// resets it. Otherwise it needs at least param2 actions taken and a TurnEnd or
		/// ResumeAttackAfter timing. For example, with param2 = 3 and two actions taken it returns
		/// false.
		/// </summary>
		public override bool IsUse(EnemyPassiveManager.ActionTiming actionTiming, bool isResume)
		{
			if (m_isEnd)
			{
				return false;
			}

			if (m_isUse)
			{
				return true;
			}

			if (m_actionCount < m_skillData.param2)
			{
				return false;
			}

			EnemyManager mng = EnemyManager.I;
			switch (actionTiming)
			{
				case EnemyPassiveManager.ActionTiming.TurnEnd:
				case EnemyPassiveManager.ActionTiming.ResumeAttackAfter:
					break;
				default:
					return false;
			}

			// Counts enemies that are alive and are not the caster; these are the possible prey.
			int cnt = 0;

			for (int i = 0; i < mng.EnemyNum; ++i)
			{
				Enemy target = mng.enemys[i];
				if (target.IsDead() || target == m_enemy)
				{
					continue;
				}
				cnt++;
			}

			// With no prey the skill is marked ended, so later calls return false until Update
			// clears m_isEnd.
			m_isUse = 0 < cnt;

			if (m_isUse == false)
			{
				m_isEnd = true;
			}

			return m_isUse;
		}

		/// <summary>
		/// Chooses the victims, plays the cutin and effect, tweens each victim into the caster,
		/// then collects their actions, kills them and sizes the Predation buff from the collected
		/// list.
		/// </summary>
		public override IEnumerator Run()
		{
			if (m_isEnd)
			{
				yield break;
			}

			EnemyManager enemyManager = EnemyManager.I;

			List<Enemy> tempEnemyList = new List<Enemy>();
			for (int i = 0; i < enemyManager.EnemyNum; ++i)
			{
				Enemy enemy = enemyManager.enemys[i];
				if (enemy == m_enemy || enemy.IsDead())
				{
					continue;
				}
				tempEnemyList.Add(enemy);
			}

			List<Enemy> enemyList = null;

			// 捕食対象指定
			if (0 < m_skillData.targetNum && m_skillData.targetNum < tempEnemyList.Count)
			{
				// When targetNum is positive and smaller than the candidate count, that many
				// distinct victims are drawn at random, with each pick removed from the pool. With
				// 4 candidates and targetNum 2, the first draw is from 4 and the second from 3. A
				// targetNum of zero or one at or above the count eats every candidate.
				enemyList = new List<Enemy>(m_skillData.targetNum);
				for (int i = 0; i < m_skillData.targetNum; ++i)
				{
					// The int overload of Random.Range excludes its upper bound, so the index
					// always falls inside the shrinking list.
					int index = UnityEngine.Random.Range(0, tempEnemyList.Count);
					enemyList.Add(tempEnemyList[index]);
					tempEnemyList.RemoveAt(index);
				}
			}
			else
			{
				enemyList = tempEnemyList;
			}

			// エフェクトロード
			BattleSkillManager bsMng = BattleSkillManager.I;
			// The effect bundle is loaded only when it is not already present, and clearing the
			// list first leaves only this effect queued for loading.
			if (bsMng.HasBundleObject("EF_Predation_uut2xe4u")==false)
			{
				bsMng.ClearBundleResourceList();
				bsMng.MakeESBundleResourceList("EF_Predation_uut2xe4u");
			}

			// エフェクト発動前にCutin再生を待機
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillData));

			// An x and y scale of zero hides each victim's HP gauge while it is being eaten.
			Vector3 hpGaugeScale = new Vector3(0.0f, 0.0f, 1.0f);
			Vector3 pos = m_enemy.transform.position;
			// These ABPUtils defaults stay in force if no effect instance is created; otherwise
			// the values read from the ABPController below replace them.
			Vector3 posOffset = ABPUtils.ES_PREDATION_MOVE_POS_OFFSET;
			Vector3 scale = ABPUtils.ES_PREDATION_MOVE_SCALE;
			float time = ABPUtils.ES_PREDATION_MOVE_TIME;
			float damageTime = ABPUtils.ES_PREDATION_DAMAGE_TIME;
			float delay = ABPUtils.ES_PREDATION_NEXT_DELEY;
			float totalDelay = 0.0f;
			iTween.EaseType easeType = ABPUtils.ES_PREDATION_MOVE_EASETYPE;
			float endWaitTime = ABPUtils.ES_PREDATION_END_WAIT_TIME;

			// 捕食対象が画面内に移動
			GameObject effectGo = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_Predation_uut2xe4u");

			if (effectGo != null)
			{
				this.m_enemy.AttachEnemySkillAnimationEventListenr(effectGo);
				Transform effect = effectGo.transform;
				effect.parent = m_enemy.transform.parent;
				// The outer index of ENEMY_POS picks the layout for the current enemy count, one
				// less than EnemyNum, and the inner index picks the caster's slot in that layout.
				effect.localPosition = EnemyManager.I.ENEMY_POS[EnemyManager.I.EnemyNum - 1][m_enemyIndex];
				effect.localRotation = Quaternion.identity;
				effect.localScale = Vector3.one;

				ABPController abpController = effectGo.AddComponent<ABPController>();

				posOffset = abpController.GetVector3<ABPUtils.ES_PREDATION>(ABPUtils.ES_PREDATION.MOVE_POS_OFFSET, ABPUtils.ES_PREDATION_MOVE_POS_OFFSET);
				scale = abpController.GetVector3<ABPUtils.ES_PREDATION>(ABPUtils.ES_PREDATION.MOVE_SCALE, ABPUtils.ES_PREDATION_MOVE_SCALE);
				time = abpController.GetFloat<ABPUtils.ES_PREDATION>(ABPUtils.ES_PREDATION.MOVE_TIME, ABPUtils.ES_PREDATION_MOVE_TIME);
				damageTime = abpController.GetFloat<ABPUtils.ES_PREDATION>(ABPUtils.ES_PREDATION.DAMAGE_TIME, ABPUtils.ES_PREDATION_DAMAGE_TIME);
				delay = abpController.GetFloat<ABPUtils.ES_PREDATION>(ABPUtils.ES_PREDATION.NEXT_DELEY, ABPUtils.ES_PREDATION_NEXT_DELEY);
				// An ease name that Enum.Parse rejects throws here, and the empty catch keeps the
				// default ease type.
				try
				{
					string easeTypeString = abpController.GetString<ABPUtils.ES_PREDATION>(ABPUtils.ES_PREDATION.MOVE_EASETYPE, ABPUtils.ES_PREDATION_MOVE_EASETYPE.ToString());
					easeType = (iTween.EaseType)Enum.Parse(typeof(iTween.EaseType), easeTypeString);
				}
				catch { }
				endWaitTime = abpController.GetFloat<ABPUtils.ES_PREDATION>(ABPUtils.ES_PREDATION.END_WAIT_TIME, ABPUtils.ES_PREDATION_END_WAIT_TIME);
			}

			for (int i = 0; i < enemyList.Count; ++i)
			{
				Enemy enemy = enemyList[i];
				enemy.SetHpGuageScale(hpGaugeScale);
				// Start delays grow by one step per victim, and totalDelay sums them. With delay
				// 0.2 and three victims the delays are 0, 0.2 and 0.4, giving totalDelay 0.6,
				// which is never less than the last victim's start delay.
				float tmpDelay = delay * i;
				totalDelay += tmpDelay;
				enemy.PlayEaten(pos + posOffset, scale, time, damageTime, tmpDelay, easeType);
			}

			// Waits for the move time plus the summed delays plus the end wait, so the last
			// victim's move has had time to play out before its actions are taken.
			yield return new WaitForSeconds(time + totalDelay + endWaitTime);

			for (int i = 0; i < enemyList.Count; ++i)
			{
				Enemy target = enemyList[i];
				// Victims with an AI build their next actions without advancing their action
				// counter. When IsSetupAction is true, ResumeProcess and RevertResumeProcess
				// bracket that step.
				if (target.ai != null)
				{
					if (target.IsSetupAction)
					{
						target.ai.ResumeProcess();
					}

					List<GambitData> gambitDataList = new List<GambitData>();
					// gambitDataList is filled alongside the action list, and each entry becomes a
					// target kind below, with null mapped to Other.
					List<EnemyAction> actionList = target.ai.CreateActionListWithoutIncrementActionCount(gambitDataList);
					// セットアップ処理を持つ行動からArg生成
					for (int idx=0; idx<actionList.Count; ++idx)
					{
						// Skill actions get their skill data set here, before the victim is killed
						// further down.
						if (actionList[idx] is EnemyAction_Skill)
						{
							((EnemyAction_Skill)actionList[idx]).SetEnemySkillData();
						}
					}
					// Actions are appended, so the actions of several victims pile up in victim
					// order on the caster.
					m_enemy.m_predationActionList.AddRange(actionList);

					for (int j = 0; j < gambitDataList.Count; j++)
					{
						GambitData gambitData = gambitDataList[j];
						m_enemy.m_predationGambitTargetList.Add(gambitData == null ? GambitData.Target.Other : gambitData.target);
					}

					if (target.IsSetupAction)
					{
						target.ai.RevertResumeProcess();
					}
				}
				else
				{
					// A victim without an AI contributes exactly one plain attack attributed to
					// itself, targeting Other.
					m_enemy.m_predationActionList.Add(new EnemyAction_Attack(target));
					m_enemy.m_predationGambitTargetList.Add(GambitData.Target.Other);
				}
				// The victim is killed only after its actions have been captured.
				target.ForceDie(false);

			}

			// The Predation buff's count argument is the current length of the caster's predation
			// action list. For example, two AI victims yielding two actions each add 4.
			m_enemy.SetupBuff(BuffType.Predation, 0, 0, 0, m_enemy.m_predationActionList.Count, 0, 0, 0, 0, 0, 0, -1, false);

			// Ending and clearing use makes IsUse return false until the next Update re-arms it.
			m_isEnd = true;
			m_isUse = false;

		}

		public override void Update()
		{

			// 捕食は不発パターンあり
			// 不発しなかったら次の行動に行くと継続して捕食可能
			base.Update();
			// Clearing m_isEnd after the base update re-arms the skill, whether it last ran or was
			// skipped for lack of prey.
			m_isEnd = false;

		}

	}


	/// <summary>
	/// Spends what Predation stored: it plays the full-burst effect, hands control back, and clears
	/// the Predation state only once the caster is idle.
	/// </summary>
	class EnemySkill_PredationFullBurst : EnemySKillBase
	{
		public EnemySkill_PredationFullBurst(Enemy enemy, SkillArgs args)
			: base(enemy, args)
		{
		}

		public override IEnumerator Run()
		{

			m_enemy.SetState(State.Skill);


			BattleSkillManager bsMng = BattleSkillManager.I;
			if (bsMng.HasBundleObject("EF_PredationFullBurst_n1j811e4") == false)
			{
				bsMng.ClearBundleResourceList();
				bsMng.MakeESBundleResourceList("EF_PredationFullBurst_n1j811e4");
			}

			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

			GameObject effectGo = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_PredationFullBurst_n1j811e4");
			if (effectGo != null)
			{
				this.m_enemy.AttachEnemySkillAnimationEventListenr(effectGo);
				Transform effect = effectGo.transform;
				// The effect is parented to the caster and its transform reset through
				// Utils.InitTransform, so it follows the caster.
				effect.parent = m_enemy.transform;
				Utils.InitTransform(effect);
			}

			yield return new WaitForSeconds(1.0f);

			m_enemy.SkillFinish();


			// The Predation buff and both lists are cleared only after the caster has no pending
			// action and its current action is finished, so they stay intact while the caster
			// still has actions to run.
			while (m_enemy.HasAction() || m_enemy.IsCurrentActionFinished()==false)
			{
				yield return null;
			}

			m_enemy.DestroyBuff(BuffType.Predation);
			m_enemy.m_predationActionList.Clear();
			m_enemy.m_predationGambitTargetList.Clear();

		}

	}


	public class EnemySkill_PredationRePop : EnemySkill_PredationBase
	{

		/// <summary>
		/// The values are read from the skill's param3.
		/// </summary>
		public enum PredationRepopOrder
		{
			Random = 0,	//ランダム
			Ascending,	//昇順
			Descending,	//降順
		}
		/// <summary>
		/// Cursor into m_repopEnemyIdList used by Ascending and Descending. It starts at 0, the
		/// head of the list, unless the constructor sets it to the tail for Descending; Random
		/// ignores it.
		/// </summary>
		private int m_rePopIndex;

		List<int> m_repopEnemyIdList;

		/// <summary>
		/// Keeps a reference to the current quest step's repop id list. If that list is null, IsUse
		/// never fires.
		/// </summary>
		public EnemySkill_PredationRePop(Enemy enemy, EnemySkillData skillData, int skillIndex):base(enemy, skillData, skillIndex)
		{
			QuestStep step = QuestManager.I.currentQuestStep;

			m_repopEnemyIdList = step.repopEnemyIdList;

			if(m_repopEnemyIdList != null)
			{
				PredationRepopOrder repopOrder = (PredationRepopOrder)m_skillData.param3;

				switch (repopOrder)
				{
					//リストの最後から開始する
					case PredationRepopOrder.Descending:
						m_rePopIndex = m_repopEnemyIdList.Count - 1;
						break;
				}
			}
		}

		/// <summary>
		/// Lets outside code read or move the cursor that GetEnemyData advances.
		/// </summary>
		public int RePopIndex { get { return m_rePopIndex; } set { m_rePopIndex = value; } }

		public override EnemyPassiveManager.PassiveType Type
		{
			get { return EnemyPassiveManager.PassiveType.PredationRePop; }
		}

		/// <summary>
		/// Gating matches Predation, but a failed check here returns false without setting m_isEnd.
		/// It also needs valid repop data, at least one listed id present in that data, and at
		/// least one dead enemy other than the caster.
		/// </summary>
		public override bool IsUse(EnemyPassiveManager.ActionTiming actionTiming, bool isResume)
		{
			if (m_isEnd)
			{
				return false;
			}

			if (m_isUse)
			{
				return true;
			}

			switch (actionTiming)
			{
				case EnemyPassiveManager.ActionTiming.TurnEnd:
				case EnemyPassiveManager.ActionTiming.ResumeAttackAfter:
					break;
				default:
					return false;
			}

			if (m_actionCount < m_skillData.param2)
			{
				return false;
			}

			RepopEnemyData repopEnemyData = GameManager.I.GetRepopEnemyData();
			if (m_repopEnemyIdList == null || repopEnemyData == null || !repopEnemyData.validateData())
			{
				return false;
			}

			bool isNextWave = false;

			for (int i = 0; i < m_repopEnemyIdList.Count; i++)
			{
				if (repopEnemyData.enemyDatas.ContainsKey(m_repopEnemyIdList[i]))
				{
					isNextWave = true;
					break;
				}
			}

			if (!isNextWave)
			{
				return false;
			}

			int cnt = 0;

			EnemyManager mng = EL_Singleton<EnemyManager>.GetInstance();
			for (int i = 0; i < mng.EnemyNum; ++i)
			{
				Enemy target = mng.enemys[i];
				if (target != m_enemy && target.IsDead())
				{
					cnt++;
				}
			}

			m_isUse = 0 < cnt;

			return m_isUse;
		}

		/// <summary>
		/// Revives every dead slot except the caster's with fresh data, hides the revived enemies
		/// below their slots, then shows the cutin and animates them into place.
		/// </summary>
		public override IEnumerator Run()
		{
			if (m_isEnd)
			{
				yield break;
			}

			// エフェクトロード
			BattleSkillManager bsMng = BattleSkillManager.I;
			if (bsMng.HasBundleObject("EF_PredationRePop_kueee30b") == false)
			{
				bsMng.ClearBundleResourceList();
				bsMng.MakeESBundleResourceList("EF_PredationRePop_kueee30b");
			}

			EnemyManager enemyManager = EnemyManager.I;
			QuestStep stepData = QuestManager.I.currentQuestStep;

			Dictionary<int, EnemyData> divisionDic = stepData.battleEnemyData.divisionEnemyData;
			// The position table is chosen by the current enemy count, as in Predation.
			Vector3[] posTbl = enemyManager.ENEMY_POS[enemyManager.EnemyNum - 1];

			List<Work> workList = new List<Work>();


			//メッシュのシェーダー情報をすげ替える
			var cardCharaShader = Shader.Find("Custom/CardChara");
			// Materials not already using the card character shader are switched to this
			// alpha-blended shader so the enemy can fade in, and the original shaders are kept in
			// Work for restoring.
			var changeShader = Shader.Find("brarovik/Alpha Blended * Color + CullBack");


			for (int i = 0; i < enemyManager.EnemyNum; ++i)
			{
				Enemy enemy = enemyManager.enemys[i];
				if (enemy != m_enemy && enemy.IsDead())
				{
					Work work = new Work();
					work.enemy = enemy;
					work.pos = posTbl[i];
					// Each revived enemy draws its own entry from GetEnemyData, which advances the
					// cursor in ordered modes. The result is then copied again before use.
					EnemyData baseEnemyData = GetEnemyData();
					EnemyData enemyData = EnemyData.CopyEnemyData(baseEnemyData);
					
					if (!enemy.gameObject.activeSelf)
					{
						enemy.gameObject.SetActive(true);
					}
					iTween.Stop(enemy.gameObject);
					enemy.Repop();
					enemy.SetEnemyData(enemyData, true);
					enemy.SetOrbPosition(i);
					enemy.Init(new Vector3());

					enemy.SetState(State.Idle);
					enemy.SetHP(enemy.GetMaxHP());

					// show before new position.
					enemy.SetupPosition(posTbl[i]);

					Transform trans = enemy.transform;
					// The enemy sits 2 units below its slot, so the MoveTo tween later raises it
					// into place.
					trans.localPosition = posTbl[i] + new Vector3(0, -2, 0); // HPゲージが位置調整時に見えないようにしておき、＋
					trans.localRotation = Quaternion.identity;
					trans.localScale = Vector3.one;
					// divisionDic is keyed by slot. An existing entry for the slot bumps
					// divisionDeathNum and is replaced by the revived enemy's param.
					if (divisionDic.ContainsKey(i))
					{
						stepData.battleEnemyData.divisionDeathNum++;
						divisionDic.Remove(i);
					}
					divisionDic.Add(i, enemy.param);

					// show after new position.
					var meshs = enemy.EnemyCard.GetComponentsInChildren<MeshRenderer>();
					work.meshs = meshs;
					work.shaders = new List<Shader[]>(meshs.Length);
					// One entry is added per mesh renderer, null when it has no materials, so
					// shaders[i] always lines up with meshs[i] when the tween restores them.
					for (int j = 0; j < meshs.Length; ++j)
					{
						var meshRenderer = meshs[j];
						if (meshRenderer.materials.Length > 0)
						{
							var shaders = new Shader[meshRenderer.materials.Length];

							for (int k = 0; k < shaders.Length; ++k)
							{
								shaders[k] = meshRenderer.materials[k].shader;
								if (shaders[k].name != cardCharaShader.name)
								{
									meshRenderer.materials[k].shader = changeShader;
								}
							}
							work.shaders.Add(shaders);
						}
						else
						{
							work.shaders.Add(null);
						}
					}
					// Alpha 0 makes the revived enemy invisible until the fade starts.
					Utils.ChangeShaderColor(meshs, "_Color", new Color(1f, 1f, 1f, 0f));

					workList.Add(work);
				}
			}

			// Flags are reset before the first yield, so the skill is already marked ended while
			// the waits below run.
			m_isEnd = true;
			m_isUse = false;

			PlayersStatus.I.SaveAllPlayerStatus(false);

			yield return new WaitForSeconds(0.5f);

			// エフェクト発動前にCutin再生を待機
			yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillData));

			float apperTime = 0.5f;

			// 行動不能者を出撃させる
			for (var i = 0; i < workList.Count; ++i)
			{
				// Each revived enemy rises from below to its slot, spins 360 degrees and fades in
				// over apperTime, while the effect spawns at the slot and the HP gauge tween
				// starts.
				var work = workList[i];

				iTween.MoveTo(work.enemy.gameObject, iTween.Hash("position", work.pos, "islocal", true, "time", apperTime, "easetype", iTween.EaseType.easeOutQuint, "absoluteapply", true));
				iTween.RotateAdd(work.enemy.gameObject, iTween.Hash("y", 360.0f, "time", apperTime, "easetype", iTween.EaseType.easeOutQuint, "absoluteapply", true));
				PlayTweenAlpha(work.enemy, work.meshs, work.shaders, apperTime);

				GameObject effectGo = BattleSkillManager.I.SearchESResourceAndInstantiate("EF_PredationRePop_kueee30b");

				if (effectGo != null)
				{
					this.m_enemy.AttachEnemySkillAnimationEventListenr(effectGo);
					Transform effect = effectGo.transform;
					effect.parent = m_enemy.transform.parent;
					effect.localPosition = work.pos;
					effect.localRotation = Quaternion.identity;
					effect.localScale = Vector3.one;
				}
				
				work.enemy.StartHpGuageTween(apperTime, 0.5f);
			}

			// Holds the coroutine until the appear tweens have run their course.
			yield return new WaitForSeconds(apperTime);
		}

		/// <summary>
		/// Per-enemy record carried from the setup pass to the animation pass.
		/// </summary>
		private class Work
		{
			public Enemy enemy;
			public Vector3 pos;
			public MeshRenderer[] meshs;
			public List<Shader[]> shaders;
		}

		/// <summary>
		/// 出現時のTween
		/// </summary>
		void PlayTweenAlpha(Enemy enemy, MeshRenderer[] meshs, List<Shader[]> shaderList, float time)
		{
			// Tweens alpha from 0 to 1 on every update. On completion it puts back each material's
			// saved shader, skipping meshes that are gone and entries recorded as null.
			iTween.ValueTo(enemy.gameObject, iTween.Hash("from", 0f, "to", 1f,
				"time", time, "easetype", iTween.EaseType.easeOutQuint,
				"absoluteapply", true, "absolutecomplete", true,
				"onupdate", new Action<float>((val) =>
				{
					Utils.ChangeShaderColor(meshs, "_Color", val);
				}),
				"oncomplete", new Action(() =>
				{
					for (var i = 0; i < meshs.Length; ++i)
					{
						var mesh = meshs[i];
						if(mesh == null)
						{
							continue;
						}

						var shaders = shaderList[i];
						if (shaders == null)
						{
							continue;
						}

						for (var j = 0; j < shaders.Length; ++j)
						{
							var mat = mesh.materials[j];
							if(mat == null)
							{
								continue;
							}

							mat.shader = shaders[j];
						}
					}
				})
			));
		}

		/// <summary>
		/// Picks a listed id according to param3 and returns a copy of its repop data, or null if
		/// no tried id has data.
		/// </summary>
		private EnemyData GetEnemyData()
		{
			RepopEnemyData repopEnemyData = GameManager.I.GetRepopEnemyData();
			EnemyData enemyData = null;

			//IDが正しく入って無い時の為にループを抜ける為のカウント
			int loopCnt = 0;
			// Each miss counts toward loopCnt. With 3 listed ids and none of them present, the
			// loop stops after 3 tries and returns null.
			while (true)
			{
				int ret = 0;

				PredationRepopOrder repopOrder = (PredationRepopOrder)m_skillData.param3;
				switch (repopOrder)
				{
					//ランダム
					case PredationRepopOrder.Random:
						{
							List<int> validIndexList = new List<int>();
							for (int i = 0; i < m_repopEnemyIdList.Count; i++)
							{
								if (repopEnemyData.enemyDatas.ContainsKey(m_repopEnemyIdList[i]))
								{
									validIndexList.Add(i);
								}
							}
							// Random prefers indices whose ids have data; if none do, any index is
							// drawn and will miss.
							ret = validIndexList.Count > 0 ? validIndexList[UnityEngine.Random.Range(0, validIndexList.Count)] : UnityEngine.Random.Range(0, m_repopEnemyIdList.Count);
						}
						break;

					//先頭から取得
					case PredationRepopOrder.Ascending:
						ret = m_rePopIndex;
						// Ascending wraps around: with 3 ids, a cursor at 2 returns 2 and moves to
						// 0.
						m_rePopIndex = (m_rePopIndex + 1) % m_repopEnemyIdList.Count;
						break;

					//最後から取得
					case PredationRepopOrder.Descending:
						ret = m_rePopIndex;
						// Descending wraps the other way: a cursor at 0 returns 0 and moves to
						// Count - 1.
						m_rePopIndex = m_rePopIndex - 1 < 0 ? m_repopEnemyIdList.Count - 1 : m_rePopIndex - 1;
						break;
				}


				int id = m_repopEnemyIdList[ret];

				if (repopEnemyData.enemyDatas.ContainsKey(id))
				{
					enemyData = EnemyData.CopyEnemyData(repopEnemyData.enemyDatas[id]);
					break;
				}
				else
				{
					loopCnt++;
					if (loopCnt >= m_repopEnemyIdList.Count)
					{
						break;
					}
				}
			}
			return enemyData;
		}

		public override void Update()
		{

			base.Update();
			// As in Predation, this re-arms the skill on every update.
			m_isEnd = false;

		}
	}

	/// <summary>
	/// Removes every Provocation buff, then may put one on the caster for param1 turns.
	/// </summary>
	class EnemySkill_Provocation : EnemySKillBase
	{
        public EnemySkill_Provocation(Enemy enemy, SkillArgs args)
            : base(enemy, args)
        {
        }

        public override IEnumerator Run()
        {

            EnemySkillData skill = m_skillArgs.skillData;

            // Without skill data the skill finishes at once, with no buff or effect.
            if (skill == null)
            {
                m_enemy.SkillFinish();

                yield break;
            }

            m_enemy.SetState(State.Skill);

            // 既に引き付け中の敵がいれば、全員の引き付けバフを解除
            if (EnemyManager.I.IsExistProvocationEnemy())
            {
                // Every enemy's Provocation buff is removed first, so at most the caster holds one
                // afterwards.
                Enemy[] enemys = EnemyManager.I.GetAllEnemy();
                if (enemys != null && enemys.Length > 0)
                {
                    foreach (Enemy enemy in enemys)
                    {
                        enemy.DestroyBuff(BuffType.Provocation);
                    }
                }
            }

            // 味方引き付けのバフ付与
            int provocationType = skill.paramType;
            int provocationTurn = skill.param1;

            // The buff goes on only if the caster is counted as alive and its attribute is in the
            // skill's attribute list. paramType is the provocation type, param1 the turn count,
            // and the skill id is stored with the buff.
            if (m_enemy.IsCheckAlivingEnemy(m_enemy.param) && skill.CheckContainAttrByIndex(m_enemy.param.attr))
            {
                m_enemy.SetupBuff(BuffType.Provocation, 0, provocationType, 0, provocationTurn, skill.id, 0, 0, 0, 0, 0, -1, false);
            }


            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            SoundManager.I.PlaySE(SoundManager.SE.Atk_F_Sp_Small);

            yield return new WaitForSeconds(1.0f);

            m_enemy.SkillFinish();

        }
	}

	/// <summary>
	/// Acts only in defender or single 3D battles. It records the ids of every living enemy other
	/// than the caster in the caster's RaidEnemyCtrl, with no animation and no kill here.
	/// </summary>
	class EnemySkill_RaidPredation : EnemySKillBase
	{
		public EnemySkill_RaidPredation(Enemy enemy, SkillArgs args)
			: base(enemy, args)
		{
		}

		public override IEnumerator Run()
		{
			if ((!GameManager.I.IsDefender()) && (!GameManager.I.IsSingle3dBattle()))
			{
                m_enemy.SkillFinish();
				yield break;
			}

			m_enemy.SetState(State.Skill);

			EnemyManager enemyManager = EnemyManager.I;

            // 捕食対象一覧を取得
            List<Enemy> targets = new List<Enemy>();
			for (int i = 0; i < enemyManager.EnemyNum; ++i)
			{
				Enemy enemy = enemyManager.enemys[i];
                if (enemy == m_enemy || enemy.IsRaidEnemyDead())
				{
					continue;
				}
                targets.Add(enemy);
			}

            for (int i = 0; i < targets.Count; ++ i)
            {
                m_enemy.RaidEnemyCtrl.AddPredationEnemyID(targets[i].param.id);
            }

			m_enemy.SkillFinish();
        }
	}

	class EnemySkill_RaidPredationRePop : EnemySKillBase
	{
        public EnemySkill_RaidPredationRePop(Enemy enemy, SkillArgs args)
            : base(enemy, args)
        {
        }

        public override IEnumerator Run()
		{
			if ((!GameManager.I.IsDefender()) && (!GameManager.I.IsSingle3dBattle()))
			{
                m_enemy.SkillFinish();
				yield break;
			}

			// The skill ends early when there is no controller, no recorded ids or no quest repop
			// data.
			if (m_enemy.RaidEnemyCtrl == null || m_enemy.RaidEnemyCtrl.RepopEnemyIDList == null || m_enemy.RaidEnemyCtrl.RepopEnemyIDList.Count == 0)
			{
                m_enemy.SkillFinish();
                yield break;
			}

			RepopEnemyData questRepopEnemyData = GameManager.I.GetRepopEnemyData();
            if (questRepopEnemyData == null)
			{
				m_enemy.SkillFinish();
				yield break;
			}

			m_enemy.SetState(State.Skill);

            List<EnemyData> repopEnemyDataList = new List<EnemyData>();
            // Recorded ids that have no quest repop data are skipped.
            for (int i = 0; i < m_enemy.RaidEnemyCtrl.RepopEnemyIDList.Count; ++ i)
            {
                EnemyData repopEnemyData = null;
                questRepopEnemyData.enemyDatas.TryGetValue(m_enemy.RaidEnemyCtrl.RepopEnemyIDList[i], out repopEnemyData);
                if (repopEnemyData != null)
                {
                    repopEnemyDataList.Add(repopEnemyData);
                }
            }
            if (repopEnemyDataList.Count <= 0)
            {
                m_enemy.SkillFinish();
                m_enemy.SkillFinish();
                yield break;
            }

            EnemyManager enemyManager = EnemyManager.I;

            // 捕食復活
            List<Enemy> targets = new List<Enemy>();

            // Repop data is used in order, one entry per dead enemy in enemy order. With 2 entries
            // and 3 dead enemies, only the first two dead are revived.
            int repopEnemyDataIndex = 0;
            for (int i = 0; i < enemyManager.EnemyNum; i++)
            {
                Enemy enemy = enemyManager.enemys[i];
                if (enemy == m_enemy || !enemy.IsRaidEnemyDead())
                {
                    continue;
                }
                // 再出現させる敵がいない
                if (repopEnemyDataIndex >= repopEnemyDataList.Count)
                {
                    break;
                }
                
                EnemyData enemyData = EnemyData.CopyEnemyData(repopEnemyDataList[repopEnemyDataIndex]);
                // 敵データは順番に使う
                ++repopEnemyDataIndex;

                // 再出現対象の敵はゲームオブジェクトがDisableされている可能性あり
                if (!enemy.gameObject.activeSelf)
                {
                    enemy.gameObject.SetActive (true);
                }

                iTween.Stop(enemy.gameObject);

                enemy.RaidEnemyRepop(enemyData, i);

                targets.Add(enemy);
            }

            int targetCount = targets.Count;
            for (int i = 0; i < targetCount; ++ i)
            {
                Enemy e = targets[i];

                e.RaidEnemyCtrl.gameObject.SetActive(true);
                e.RaidEnemyCtrl.PlayAnimation(RaidBaseCharacter.AnimationType.Repop);

                e.RefreshAttackTurnSpr();
            }

            // Polls every frame until no revived enemy is still playing its Repop animation, and
            // always yields at least one frame.
            bool isPlayingRepopAnimation = true;
            while (isPlayingRepopAnimation)
            {
                isPlayingRepopAnimation = false;
                for (int i = 0; i < targets.Count; ++ i)
                {
                    if (targets[i].RaidEnemyCtrl.IsPlaying(RaidBaseCharacter.AnimationType.Repop))
                    {
                        isPlayingRepopAnimation = true;
                        break;
                    }
                }

                yield return null;
            }

			// Every living raid enemy returns to the Idle animation once the revivals have
			// finished.
			Enemy[] allEnemy = EnemyManager.I.GetRaidEnemys();
			for (int i = 0, enemyLength = allEnemy.Length; i < enemyLength; ++i)
			{
				Enemy enemy = allEnemy[i];
				if (enemy == null || enemy.RaidEnemyCtrl == null)
				{
					continue;
				}
				if (enemy.IsRaidEnemyDead())
				{
					continue;
				}
				enemy.RaidEnemyCtrl.PlayAnimation(RaidBaseCharacter.AnimationType.Idle);
			}

            // The recorded ids are cleared, so another revival needs a fresh RaidPredation.
            m_enemy.RaidEnemyCtrl.ClearRepopEnemyID();
			m_enemy.SkillFinish();
        }
	}

    class EnemySkill_Recover : EnemySKillBase
    {
        public EnemySkill_Recover(Enemy enemy, SkillArgs args)
            : base(enemy, args)
        {
        }

        /// <summary>
        /// Heals the chosen enemies after the cutin, by a percentage of max HP or a flat amount.
        /// </summary>
        public override IEnumerator Run()
        {
            EnemySkillData skill = m_skillArgs.skillData;

            m_enemy.SetState(State.Skill);

            yield return m_enemy.StartCoroutine(m_enemy.SkillInvokeEffect(m_skillArgs));

            int targetNum = skill.targetNum;
            // With AIOnly, the target count equals the number of characters passed in, and the
            // alive and attribute filter below is skipped. Otherwise a zero target or a
            // non-positive targetNum ends the skill without healing.
            if (m_skillArgs.option == SkillTargetOption.AIOnly)
            {
                targetNum = m_skillArgs.characters.Length;
            }
            else if (skill.target == 0 || skill.targetNum <= 0)
            {
                m_enemy.SkillFinish();
                yield break;
            }

            Enemy[] targets = m_enemy.GetTargets(m_enemy.CharactersToEnemys(m_skillArgs.characters, true), targetNum);

            GameManager gameMan = GameManager.I;
            // In defender or single 3D battles, any multi-target heal covers all enemies instead
            // of the chosen ones.
            if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
            {
                if (targetNum > 1)
                {
                    targets = EnemyManager.I.GetAllEnemy();
                }

            }

            foreach (var enemy in targets)
            {
                if (enemy == null)
                {
                    continue;
                }

                if (m_skillArgs.option != SkillTargetOption.AIOnly && (enemy.param.currentHp <= 0 || !skill.CheckContainAttrByIndex(enemy.GetAttr())))
                {
                    continue;
                }

                // paramType 1 heals param1 percent of hp, truncated toward zero by the cast; with
                // hp 1234 and param1 10 that gives 123. Any other type heals param1 flat.
                if (skill.paramType == 1)
                {
                    float recover = enemy.param.hp * (skill.param1 / 100.0f);
                    enemy.RecoverHP((Int32)recover);
                }
                else
                {
                    enemy.RecoverHP(skill.param1);
                }
                
            }

            m_enemy.SkillFinish();

        }
    }

    partial class EnemySkill_Resurrection : EnemySKillBase
    {
        /// <summary>
        /// Passes the enemy and arguments straight to the base constructor.
        /// </summary>
        public EnemySkill_Resurrection(Enemy enemy, SkillArgs args)
            : base(enemy, args)
        {
        }
    }

}
