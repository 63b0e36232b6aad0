/*
 * Acts as a support character in battle that never dies and keeps fixed HP. Its single summon
 * skill is charged by quiz and battle events. Event handlers mark condition entries in m_data as
 * met, and once every condition is met the success count rises by one, the flags are cleared and
 * the progress toast gauge is redrawn. When the count reaches the required amount,
 * StartSummonSkill builds skill objects from the data, queues their actions on a processor
 * component, optionally plays a cut-in controller and returns to Idle when the queue finishes. A
 * half-dark overlay is driven through iTween callbacks around the panel change trail effect.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ExAwakeSupporter : Character
{
	/// <summary>
	/// Only StartSummonSkill, PrepareStartSummonSkill and Setup change the state, and IsIdle is its
	/// only reader here.
	/// </summary>
	private enum State
	{
		Idle,
		Action,
		ActionWait,
	}
	
	/// <summary>
	/// Overlay timings in seconds: fade in to alpha 0.8 over FADE_IN_FINISH_TIME, hold over
	/// FADE_KEEP_TIME, then fade out over FADE_OUT_FINISH_TIME. FADE_START_DELAY_TIME applies only
	/// to the first step.
	/// </summary>
	private const float FADE_START_DELAY_TIME = 0.0f;
	private const float FADE_IN_FINISH_TIME = 0.2f;
	private const float FADE_KEEP_TIME = 1.0f;
	private const float FADE_OUT_FINISH_TIME = 0.5f;
	
	private State m_state;
	/// <summary>
	/// Most members check this for null and then do nothing or return a default until Setup assigns
	/// it.
	/// </summary>
	private ExAwakeSupporterData m_data = null;
	/// <summary>
	/// The toast is parented under battleUI, not under this object, so OnDestroy has to destroy it
	/// explicitly.
	/// </summary>
	private ExAwakeSupporterProgressToast m_progressToast = null;
	/// <summary>
	/// Created by the first StartSummonSkill and reused after that. Until then, queue requests and
	/// damage notifications do nothing.
	/// </summary>
	private ExAwakeSupporterSkillActionProcessor m_skillProcessor = null;
	
	/// <summary>
	/// The overlay object is reused by CreateFadeEffect and destroyed at the end of the fade chain
	/// by OnCompleteHalfFadeIn.
	/// </summary>
	private GameObject m_effectFader = null;
	
	public bool IsIdle
	{
		get { return m_state == State.Idle; }
	}
	
	public ExAwakeSupporterProgressToast GetProgressToast()
	{
		return m_progressToast;
	}
	
	/// <summary>
	/// Gives the same answer as CheckEnableSkillAction, so progress is reported as needed only once
	/// enough successes are stored.
	/// </summary>
	public bool IsNeedShowProgress()
	{
		// サポートスキルが発動可能かどうか
		if (CheckEnableSkillAction())
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The value is stored in m_data. Setting it does not redraw the toast; callers do that
	/// themselves.
	/// </summary>
	public XorInt CurrentSuccessCount
	{
		get
		{
			return m_data.currentSuccessCount;
		}
		
		private set
		{			
			m_data.currentSuccessCount = value;
		}
	}
	
	public XorInt RequireSuccessCount
	{
		get
		{
			return (XorInt)m_data.RequireSuccessCount;
		}
	}
	
	public string Name
	{
		get { return m_data.Name; }
	}
	
    /// <summary>
    /// These overrides return constants, so the supporter never counts as dead and always reports
    /// 10000 of 10000 HP, whatever happens in battle.
    /// </summary>
    public override bool IsDead()
    {
        return false;
    }

    public override int GetAttr()
    {
        return -1;
    }

    public override int GetHP()
    {
        return 10000;
    }

    public override int GetMaxHP()
    {
        return 10000;
    }

    /// <summary>
    /// Reports the first action skill as the special skill. Returns null when the data, its skill
    /// data or the list is missing or empty.
    /// </summary>
    public override SkillData GetSpSkillData()
    {
        if (m_data != null && m_data.exSkillData != null && m_data.exSkillData.actionSkillDataList != null
            && m_data.exSkillData.actionSkillDataList.Count > 0) 
		{
            return m_data.exSkillData.actionSkillDataList[0];
        }

        return null;
    }
	
	public int GetId()
	{
		if (m_data != null)
		{
			return m_data.Id;
		}
		
		return -1;
	}
	
	public string GetSummonConditionText()
	{
		if (m_data != null)
		{
			return m_data.SummonCondition;
		}
		
		return string.Empty;
	}
	
	// EnemyBase.checkDispel 参照
	public override bool checkDispel(int dispelStatusBitFlag) 
	{
		return false;
	}
	
	public void SetDependQuizId(int quizId)
	{
		if (m_data != null)
		{
			m_data.dependQuizId = quizId;
		}
	}
	
	/// <summary>
	/// -1 is the value CreateExAwakeSupporterProgressToast tests to tell that no quiz is attached.
	/// </summary>
	public void ResetDependQuizId()
	{
		if (m_data != null)
		{
			m_data.dependQuizId = -1;
		}
	}
	
	/// <summary>
	/// The data must be assigned before the toast is built, because toast creation reads
	/// dependQuizId and hands this supporter to the toast.
	/// </summary>
	public void Setup(ExAwakeSupporterData data, bool isResume)
	{
		m_data = data;
		_ChangeState(State.Idle);
		
		// ゲージ表示
		CreateExAwakeSupporterProgressToast(isResume);
	}
	
	private void CreateExAwakeSupporterProgressToast(bool isResume)
	{
		// ゲージ表示
		var toastObj = Instantiate(Resources.Load("Prefabs/Battle/ExAwakeSupporter/ExAwakeSupporterProgressToast")) as GameObject;
		toastObj.transform.parent = EL_Singleton<GameManager>.I.battleUI.transform; // battleUI 傘下にしておく
		m_progressToast = toastObj.GetComponent<ExAwakeSupporterProgressToast>();
				
		// Quiz ID 依存生成時はパネル生成エフェクト時まで非表示にしたいので
		if (isResume && m_data.dependQuizId != -1)
		{
			m_progressToast.SetEnableIconRenderer(false);	
		}
		
		if (m_progressToast != null)
		{
			// Tap callback: the info dialog opens only while the quiz manager is in Quiz or
			// GenreSelect. Any other state ignores the tap.
			m_progressToast.Setup(this, () =>
			{
				switch(EL_Singleton<QuizManager>.GetInstance().GetState())
				{
				case QuizManager.State.Quiz:
				case QuizManager.State.GenreSelect:
					EL_Singleton<QuizManager>.I.CallExAwakeSupporterInfoDialog(this);
					break;
				}
			});
		}
	}
	
	/// <summary>
	/// Leaves Idle before StartSummonSkill runs, so IsIdle already reports false during the wait.
	/// </summary>
	public void PrepareStartSummonSkill()
	{
		_ChangeState(State.ActionWait);
	}
	
	/// <summary>
	/// Returns with the state unchanged when the data or skill data is missing. Otherwise it queues
	/// every skill, resets progress and runs the queue, then goes to Idle and calls onComplete
	/// after the queue finishes.
	/// </summary>
	public void StartSummonSkill(float delay, Action onComplete = null)
	{
		if (m_data == null)
		{
			return;	
		}
		
		if (m_data.exSkillData == null)
		{
			return;	
		}
			
		var resourceManager = EL_Singleton<ExAwakeSupporterResourceManager>.GetInstance();
		ExAwakeSupporterBundleController controller = null;
		ResourceHolder cutInResHolder = null;
		ResourceHolder actionSkillResHolder = null;
		
		// The controller and both resource holders are created only when an action skill asset
		// name is set.
		if (!string.IsNullOrEmpty(m_data.exSkillData.actionSkillAssetName))
		{
			cutInResHolder = resourceManager.GetResourceHolder(m_data.exSkillData.cutInAssetName);
			actionSkillResHolder = resourceManager.GetResourceHolder(m_data.exSkillData.actionSkillAssetName);
			
			var obj = Instantiate(Resources.Load("Prefabs/Battle/ExAwakeSupporter/ExAwakeSupporterBundleController")) as GameObject;
			obj.transform.parent = EL_Singleton<GameManager>.I.battleUI.transform; // battleUI 傘下にしておく
			controller = obj.GetComponent<ExAwakeSupporterBundleController>();
			controller.Setup(this, cutInResHolder, actionSkillResHolder);
		}
		
		// スキル制御クラスの生成
		if (m_skillProcessor == null)
		{
			m_skillProcessor = gameObject.AddComponent<ExAwakeSupporterSkillActionProcessor>();
		}
		// Setup runs on every call, before this call's actions are queued.
		m_skillProcessor.Setup();
		
		// 各スキル発動の制御クラス生成、キューイング
		int max = m_data.exSkillData.actionSkillDataList.Count;	
		for (int i = 0; i < max; i++)
		{
			var skillData = m_data.exSkillData.actionSkillDataList[i];
			
			ExAwakeSupporterSkillBase skillObj = null;
			// Types with no case leave skillObj null and are skipped, so they add nothing to
			// either queue.
			switch(skillData.type)
			{
			case 1:	// 属性違いのダメージ量を加算したダメージ
				skillObj = new ExAwakeSupporterSkill_Attack();
				break;
			case 85:	// 無属性ダメージ
				skillObj = new ExAwakeSupporterSkill_NonAttrAttack();
				break;
			case 112:	// 敵の防御力無視 + 絶対防御部分も無視
				skillObj = new ExAwakeSupporterSkill_AbsoluteDefenseIgnoreAttack();
				break;
			case 105:	// 敵の防御力無視
				skillObj = new ExAwakeSupporterSkill_GuardIgnoreAttack();
				break;
			case 108:	// 敵プレイヤー全体攻撃
				skillObj = new ExAwakeSupporterSkill_AttackAllOfEnemyAndPlayer();
				break;
			case 67:	// 連続攻撃
				skillObj = new ExAwakeSupporterSkill_ChainSlash();
				break;
			}
			
			if (skillObj != null)
			{
				skillObj.Setup(skillData, controller);
				
				// スキルアクション
				var actions = skillObj.CreateSkillActionList();
				m_skillProcessor.EnqueueSkillAction(actions);
				
				// スキルアクション後の制御用
				var postActions = skillObj.CreatePostSkillActionList();
				if (postActions != null)
				{
					m_skillProcessor.EnqueuePostSkillAction(postActions);
				}
			}
		}
		
		// 成功状態をリセット
		_ChangeState(State.Action);
		CurrentSuccessCount = (XorInt)0;
		ResetDependQuizId();
		
		// バトル設定
		// 敵はバトル毎に管理が違うので、スキル発動前に再度判定を取る
		if (cutInResHolder != null || actionSkillResHolder != null)
		{
			var hittingList = new List<Enemy>();
			
			Enemy[] enemyArray = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
			int enemyArrayMax = enemyArray.Length;
			for (int i = 0; i < enemyArrayMax; i++)
			{
				Enemy enemy = enemyArray[i];
				if (enemy.IsDead())
				{
					continue;
				}
				
				enemy.IsHittingSkill = true;
				hittingList.Add(enemy);
			}
			
			// The first callback fires at the skill notify moment and runs the main queue.
			// RequestProcessPostSkillQueue is passed as a separate callback for the controller to
			// call.
			controller.Play(delay, () =>
			{
				// スキル通知の瞬間
				if (EL_Singleton<EnemyManager>.IsValid())
				{
					EL_Singleton<EnemyManager>.I.ClearFlagHittingSkill();
				}
				
				// スキル発動
				RequestProcessSkillQueue(() =>
				{
					_ChangeState(State.Idle);
					
					// The controller is destroyed only after the whole queue has finished.
					Destroy(controller.gameObject);
					controller = null;
					
					if (onComplete != null)
					{
						onComplete();
					}
				});
			}, true, RequestProcessPostSkillQueue);
		}
		else
		{
			// cutIn も actionSkill (ここでは panel) もリソースがなければスキルだけ発動
			RequestProcessSkillQueue(() =>
			{
				_ChangeState(State.Idle);
				
				// A controller can exist here when the asset name was set but neither resource
				// holder was found.
				if (controller != null)
				{
					Destroy(controller.gameObject);
				}
				controller = null;
				
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}
	}
	
	/// <summary>
	/// With no processor, onComplete runs at once. Otherwise the gauge is reset and redrawn when
	/// the queue finishes, and then onComplete runs.
	/// </summary>
	private void RequestProcessSkillQueue(Action onComplete)
	{
		if (m_skillProcessor == null)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		
		m_skillProcessor.ProcessSkillActionQueue(() =>
		{
			// ゲージ減らす
			if (m_progressToast != null)
			{
				m_progressToast.ResetProgressCountGauge();
				m_progressToast.UpdateProgress();
			}

			if (onComplete != null)
			{
				onComplete();
			}
		});
	}
	
	private void RequestProcessPostSkillQueue()
	{		
		if (m_skillProcessor == null)
		{
			return;
		}
		
		m_skillProcessor.ProcessPostSkillActionQueue();
	}
	
	/// <summary>
	/// Compares against exSkillData.requireSuccessCount. With 3 required, counts 0 to 2 give false
	/// and 3 gives true. Every event handler returns early once this is true, so no further
	/// progress is counted.
	/// </summary>
	public bool CheckEnableSkillAction()
	{
		if (m_data == null || m_data.exSkillData == null)
		{
			return false;
		}
		
		// 成功数チェック
		if ((int)CurrentSuccessCount < m_data.exSkillData.requireSuccessCount)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Adds one success only when every condition in the list is flagged. With two conditions, the
	/// first event flags one and the count stays put. The second flags the other, raises the count
	/// by one and clears both flags, so the next success needs both again. With an empty list no
	/// condition is unmet, so the count rises.
	/// </summary>
	private void UpdateCurrentSuccessCount()
	{
		if (m_data == null || m_data.exSkillData == null || m_data.exSkillData.conditionDataList == null)
		{
			return;
		}
		
		// 稀に超えても判定を通してしまうことがあった
		if ((int)CurrentSuccessCount >= (int)RequireSuccessCount)
		{
			return;	
		}
		
		var list = m_data.exSkillData.conditionDataList;
		bool isAllConditionSuccessed = true;
		
		for (int i = 0, max = list.Count; i < max; i++)
		{
			var conditionData = list[i];
			if (!conditionData.isSuccessed)
			{
				isAllConditionSuccessed = false;
				break;	
			}
		}
		
		if (isAllConditionSuccessed && (int)CurrentSuccessCount < (int)RequireSuccessCount)
		{
			// 成功条件に加算(ゲージ表示にも反映)
			CurrentSuccessCount = (XorInt)((int)CurrentSuccessCount + 1);
			RequestToastUpdate();

            // 連続確認対策
            ResetAllConditionSuccessFlag();
		}
	}
		
	// 成功条件のフラグをリセット
	public void ResetAllConditionSuccessFlag()
	{
		if (m_data == null || m_data.exSkillData == null || m_data.exSkillData.conditionDataList == null)
		{
			return;
		}
		
		var list = m_data.exSkillData.conditionDataList;
		
		for (int i = 0, max = list.Count; i < max; i++)
		{
			var conditionData = list[i];
			conditionData.isSuccessed = false;
		}
	}
	
	// ゲージリセット
	public void ResetCurrentSuccessCount()
	{
		ResetAllConditionSuccessFlag();
		
		CurrentSuccessCount = (XorInt)0;
		
		if (m_progressToast != null)
		{
			m_progressToast.ResetProgressCountGauge();
			m_progressToast.UpdateProgress();
		}
		
		ResetDependQuizId();
	}
	
	/// <summary>
	/// Drives condition type 1. It is met when isCollect is set and the panel color count reaches
	/// value 0 of the condition: with value 4, a count of 5 passes and 3 does not.
	/// </summary>
	public void OnAnswered(EventData evData)
	{
		if (m_data == null || m_data.exSkillData == null)
		{
			return;
		}
		
		QuizData quizData = evData.obj as QuizData;
		if (quizData == null)
		{
			return;	
		}
		
		if (CheckEnableSkillAction())
		{
			return;
		}
		
		// 同色パネル消却
		var conditionData = m_data.exSkillData.GetCondationDataByType(1);
		if (conditionData != null && !conditionData.isSuccessed)
		{
			int panelCount = conditionData.GetValueByIndex(0);
			if (quizData.isCollect && (int)quizData.GetPanelColorCount() >= panelCount)
			{
				conditionData.isSuccessed = true;
				UpdateCurrentSuccessCount();
			}
		}
	}
	
	public void OnCardLegendMode(EventData evData)
	{
		if (m_data == null || m_data.exSkillData == null)
		{
			return;
		}
		
		if (CheckEnableSkillAction())
		{
			return;
		}
	}
	
	public void OnUseSkill(EventData evData)
	{
		if (m_data == null || m_data.exSkillData == null)
		{
			return;
		}
		
		if (CheckEnableSkillAction())
		{
			return;
		}
	}
	
	public void OnFinishSkill(EventData evData)
	{
	}
	
	/// <summary>
	/// Condition type 3 is met only when the ratio crosses the threshold upward within one event.
	/// With threshold 50, before 40 and current 60 passes; before 60 and current 70 does not,
	/// because the threshold was already reached.
	/// </summary>
	public void OnCardHpRatioChanged(EventData evData)
	{
		if (m_data == null || m_data.exSkillData == null)
		{
			return;
		}

		if (CheckEnableSkillAction())
		{
			return;
		}

		Hashtable hashtable = evData.obj as Hashtable;
		if (hashtable == null)
		{
			return;	
		}

		float ratioBefore = (float)hashtable[QuestEventControllerBase.KEY_HP_RATIO_BEFORE];
		float ratioCurrent = (float)hashtable[QuestEventControllerBase.KEY_HP_RATIO_CURRENT];

		// hp割合に条件があるなら、ここで処理
		var conditionData = m_data.exSkillData.GetCondationDataByType(3);
		if (conditionData != null && !conditionData.isSuccessed)
		{
			var valueArray = conditionData.valueList;
			if (valueArray != null && valueArray.Count > 0)
			{
				float ratio = valueArray[0];
				
				// 割合に到達したか 
				if (ratioBefore < ratio && ratioCurrent >= ratio)
				{
					conditionData.isSuccessed = true;
					UpdateCurrentSuccessCount();
				}
			}
		}
	}
	
	/// <summary>
	/// Condition type 6 is met when the damage attribute in the event equals value 0 of the
	/// condition.
	/// </summary>
	public void OnCardDamaged(EventData evData)
	{
		if (m_data == null || m_data.exSkillData == null)
		{
			return;
		}

		if (CheckEnableSkillAction())
		{
			return;
		}

		Hashtable hashtable = evData.obj as Hashtable;
		if (hashtable == null)
		{
			return;
		}
		
		int attr = (int)hashtable[QuestEventControllerBase.KEY_ATTR];
		
		// 受けたダメージ属性に条件があるなら、ここで処理
		var conditionData = m_data.exSkillData.GetCondationDataByType(6);
		if (conditionData != null && !conditionData.isSuccessed)
		{			
			var valueArray = conditionData.valueList;
			if (valueArray != null && valueArray.Count > 0)
			{
				int conditionAttr = valueArray[0];
				
				if (conditionAttr == attr)
				{		
					conditionData.isSuccessed = true;
					UpdateCurrentSuccessCount();
				}
			}
		}			
	}
	
	/// <summary>
	/// Condition type 7 is met when a single event reduces the chain by at least value 0. With
	/// value 3, a reduction of 4 passes, but two separate reductions of 2 do not, because
	/// reductions are not summed.
	/// </summary>
	public void OnChainReduced(EventData evData)
	{
		if (m_data == null || m_data.exSkillData == null)
		{
			return;
		}

		if (CheckEnableSkillAction())
		{
			return;
		}

		Hashtable hashtable = evData.obj as Hashtable;
		if (hashtable == null)
		{
			return;
		}
		
		int reduceNum = (int)hashtable[QuestEventControllerBase.KEY_CHAIN_REDUCE_NUM];
		
		// つながり減少数に条件があるなら、ここで処理
		var conditionData = m_data.exSkillData.GetCondationDataByType(7);
		if (conditionData != null && !conditionData.isSuccessed)
		{
			var valueArray = conditionData.valueList;
			if (valueArray != null && valueArray.Count > 0)
			{
				int conditionReduceNum = valueArray[0];
				
				if (reduceNum >= conditionReduceNum)
				{		
					conditionData.isSuccessed = true;
					UpdateCurrentSuccessCount();
				}
			}
		}
	}
	
	private void _ChangeState(State state)
	{
		m_state = state;
	}
	
	/// <summary>
	/// Slides the toast in over 0.3 seconds and then asks it to exit, passing 0.8 and 1.5. The
	/// toast is checked again in the callback because OnDestroy may have removed it in the
	/// meantime.
	/// </summary>
	public void ShowProgressToast()
	{
		if (m_progressToast == null)
		{
			return;	
		}
		
		m_progressToast.StartToastMoving(0.3f, () =>
		{
			if (m_progressToast != null)
			{
				m_progressToast.ExitToast(0.8f, 1.5f, null);
			}
		});
	}

	/// <summary>
	/// Called after a success is added, so the gauge shows the new count along with the plus
	/// effect.
	/// </summary>
	private void RequestToastUpdate()
	{
		if (m_progressToast == null)
		{
			return;
		}
		
		m_progressToast.UpdateProgress();
		m_progressToast.ShowCountPlusEffect();
	}
	
	/// <summary>
	/// The toast lives under battleUI and would otherwise outlive this object.
	/// </summary>
	private void OnDestroy()
	{
		if (m_progressToast != null)
		{
			var obj = m_progressToast.gameObject;
			Utils.SafeDestroy(ref obj);
		}
	}
	
	/// <summary>
	/// Each of the three resource getters returns null when the data or the resource manager is
	/// missing. Otherwise it returns whatever holder the manager gives for the named asset.
	/// </summary>
	public ResourceHolder GetPanelResource()
	{
		ResourceHolder resHolder = null;
		
		var resManager = EL_Singleton<ExAwakeSupporterResourceManager>.I;
		if (m_data == null || resManager == null)
		{
			return resHolder;
		}
		
		resHolder = resManager.GetResourceHolder(m_data.panelAssetName);
		
		return resHolder;
	}
	
	public ResourceHolder GetPanelChangeEffectResource()
	{
		ResourceHolder resHolder = null;
		
		var resManager = EL_Singleton<ExAwakeSupporterResourceManager>.I;
		if (m_data == null || resManager == null)
		{
			return resHolder;
		}
		
		resHolder = resManager.GetResourceHolder(m_data.panelChangeEffectAssetName);
		
		return resHolder;
	}
	
	public ResourceHolder GetQuizEffectResource()
	{
		ResourceHolder resHolder = null;
		
		var resManager = EL_Singleton<ExAwakeSupporterResourceManager>.I;
		if (m_data == null || resManager == null)
		{
			return resHolder;
		}
		
		resHolder = resManager.GetResourceHolder(m_data.quizEffectAssetName);
		
		return resHolder;
	}
	
	/// <summary>
	/// Starts the overlay at once and the trail effect after delay seconds. The overlay fades out
	/// when the trail finishes or is skipped.
	/// </summary>
	public void InvokeEffectPanelChangeTrail(float delay, GameObject targetSphere, GameObject targetPanel, Action onComplete)
	{
		InvokeLegendFadeEffect();
		StartCoroutine(_InvokeEffectPanelChangeTrail(delay, targetSphere, targetPanel, onComplete));
	}
	
	private IEnumerator _InvokeEffectPanelChangeTrail(float delay, GameObject targetSphere, GameObject targetPanel, Action onComplete)
	{
		yield return new WaitForSeconds(delay);
		
		var panelChangeEffectRes = GetPanelChangeEffectResource();
		// Without a toast or an effect resource, the trail is skipped. When a callback was passed,
		// the overlay fades out and the callback runs at once.
		if (m_progressToast == null || panelChangeEffectRes == null)
		{
			if (onComplete != null)
			{
				OnCompleteKeepHalfFade();
				onComplete();
			}
			yield break;
		}
		
		var panelChangeEffectObj = Instantiate(panelChangeEffectRes.Resource) as GameObject;
		panelChangeEffectObj.transform.parent = transform;

		GameObject panelChangeEffectIn = null;
		GameObject panelChangeEffectTrail = null;
		GameObject panelChangeEffectOut = null;
		// Children are matched by the names In, Trail and Out. Trail and Out start inactive, and a
		// child that is not found stays null when passed to the toast.
		foreach (Transform tf in panelChangeEffectObj.transform)
		{
			string tfName = tf.name;
			if (tfName == "In")
			{
				panelChangeEffectIn = tf.gameObject;
				panelChangeEffectIn.AddComponent<VoteResultEffAudioCtrl>();
			}
			else if (tfName == "Trail")
			{
				panelChangeEffectTrail = tf.gameObject;
				panelChangeEffectTrail.AddComponent<VoteResultEffAudioCtrl>();
				panelChangeEffectTrail.SetActive(false);
			}
			else if (tfName == "Out")
			{
				panelChangeEffectOut = tf.gameObject;
				panelChangeEffectOut.AddComponent<VoteResultEffAudioCtrl>();
				panelChangeEffectOut.SetActive(false);
			}			
		}

		m_progressToast.InvokeEffectPanelChangeTrail(targetSphere, targetPanel, 
			panelChangeEffectIn, panelChangeEffectTrail, panelChangeEffectOut, () =>
			{
				// The effect instance is destroyed before the overlay fades out and before
				// onComplete runs.
				Utils.SafeDestroy(ref panelChangeEffectObj);
				OnCompleteKeepHalfFade();
				
				if (onComplete != null)
				{
					onComplete();
				}
		});
	}
	
	public void SetToastSetActive(bool isActive)
	{
		if (m_progressToast == null)
		{
			return;
		}
		
		m_progressToast.gameObject.SetActive(isActive);
	}
	
	/// <summary>
	/// First step of the overlay: from transparent black to alpha 0.8 over FADE_IN_FINISH_TIME.
	/// iTween then calls OnCompleteHalfFadeOut on this object by name, so renaming that method
	/// breaks the chain.
	/// </summary>
	public void InvokeLegendFadeEffect()
	{
		var fader = CreateFadeEffect();

		iTween.FadeTo(fader.gameObject,
			iTween.Hash("delay", FADE_START_DELAY_TIME,
			"alpha", 0.8f,
			"time", FADE_IN_FINISH_TIME,
			"oncompletetarget", gameObject,
            "oncomplete", "OnCompleteHalfFadeOut",
			"absoluteapply", true,
			"absolutecomplete", true));
	}
	
	/// <summary>
	/// Holds alpha 0.8 for FADE_KEEP_TIME with no completion callback, so the overlay stays until
	/// OnCompleteKeepHalfFade runs.
	/// </summary>
	private void OnCompleteHalfFadeOut()
	{
		var fader = m_effectFader.GetComponent<exSprite>();

		iTween.FadeTo(fader.gameObject,
			iTween.Hash("alpha", 0.8f,
			"time", FADE_KEEP_TIME,
			"absoluteapply", true));
	}

	/// <summary>
	/// Reuses the existing overlay if there is one. It is reset to fully transparent black and made
	/// visible, then placed under battleUI 400 units forward.
	/// </summary>
	private exSprite CreateFadeEffect()
	{
		exSprite sprite = null;
		if (m_effectFader == null)
		{
			m_effectFader = Instantiate(
					Resources.Load("Prefabs/Battle/Effect/eff_SS_InvokeLegendEffectFilter")) 
					as GameObject;	
		}

		sprite = m_effectFader.GetComponent<exSprite>();
		sprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		sprite.renderer.enabled = true;

		var targetTransform = m_effectFader.transform;
		targetTransform.parent = EL_Singleton<GameManager>.I.battleUI.transform;
		targetTransform.localRotation = Quaternion.identity;
		targetTransform.localPosition = Vector3.forward * 400f;

		return sprite;
	}
	
	/// <summary>
	/// Fades the overlay to 0 over FADE_OUT_FINISH_TIME. OnCompleteHalfFadeIn then destroys it, so
	/// the next CreateFadeEffect makes a new one.
	/// </summary>
	private void OnCompleteKeepHalfFade()
	{
		if (m_effectFader == null)
		{
			return;
		}

		var fader = m_effectFader.GetComponent<exSprite>();

		iTween.FadeTo(fader.gameObject,
			iTween.Hash("alpha", 0.0f,
			"time", FADE_OUT_FINISH_TIME,
			"absolutecomplete", true,
			"oncompletetarget", gameObject,
            "oncomplete", "OnCompleteHalfFadeIn",
			"absoluteapply", true));
	}
	
	private void OnCompleteHalfFadeIn()
	{
		if (m_effectFader == null)
		{
			return;	
		}
		
		Utils.SafeDestroy(ref m_effectFader);
	}
	
	/// <summary>
	/// Damage timing is forwarded to the processor. Before the first StartSummonSkill creates it,
	/// this call does nothing.
	/// </summary>
	public void NotifyDamageOccur()
	{
		if (m_skillProcessor == null)
		{
			return;
		}
		
		m_skillProcessor.ProcessTopDamageSkillActionFromEventKey();
	}
	
	/// <summary>
	/// 多段ヒットコールバック
	/// </summary>
	/// <param name="damageOccurSpanTime">No.0見えなくなってから No.1が見え始めるまでの時間</param>
	public void NotifyMultiDamageOccur(float damageOccurSpanTime, float damageEffectTime)
	{
		if (m_skillProcessor == null)
		{
			return;
		}
		
		m_skillProcessor.ProcessMultiDamageSkillAction(damageOccurSpanTime, damageEffectTime);
	}
}
