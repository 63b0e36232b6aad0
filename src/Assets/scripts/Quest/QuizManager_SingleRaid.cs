/*
 * Runs the single raid flow of the quiz manager: choosing a genre panel, chaining the quizzes of
 * its stick, driving panel effects, reacting to answers, and restoring the battle after a
 * reconnect. SingleRaidDecideGenre makes the chosen panel's quiz currentQuiz and collects the
 * other panels of the same stick in priority order into additionalCurrentQuizList. It then takes
 * all of them off quizStack, compacts stack ids and sets m_totalQuizTime before starting the
 * _ActPanelSelect coroutine. The chain is read as currentQuiz followed by the additional quizzes,
 * indexed by m_currentQuizNum. Effect parts are cloned from m_singleRaidPanelEffectOriginal, and
 * DestroyPanelEffect prunes them from the loop lists by stick group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クイズステートを管理するクラス
/// </summary>
public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// 判定パネルエフェクトの名前を取得
	/// </summary>
	/// <returns>The single raid panel effect name.</returns>
	/// <param name="group">Group.</param>
	private string GetSingleRaidPanelEffectFlameLoopName(int group)
	{
		// Any group other than 0 or 1 gets an empty string, so no loop effect name is found for
		// it.
		string ret = string.Empty;
		switch (group)
		{
			case 0:	// 1P
				ret = UIP_SPE_LOOP_FLAME1P;
				break;
			case 1:	// 2P
				ret = UIP_SPE_LOOP_FLAME2P;
				break;
		}
		return ret;
	}

	/// <summary>
	/// 判定パネルエフェクトの消滅名を取得
	/// </summary>
	private string GetSingleRaidPanelEffectOutName(int group)
	{
		// Same mapping as the loop-name lookup, but for the fade-out part; DestroyPanelEffect
		// checks for the empty result before creating anything.
		string ret = string.Empty;
		switch(group)
		{
			case 0:
				ret = UIP_SPE_OUT_FLAME1P;
				break;
			case 1:
				ret = UIP_SPE_OUT_FLAME2P;
				break;
		}
		return ret;
	}
	
	/// <summary>
	/// 判定エフェクトのパーツ接続部を選択状態にする
	/// 方向は上左右下のBIT
	/// </summary>
	private void SetupPanelEffectDirection(GameObject obj, int directionBit)
	{
		// Each clear bit hides the matching link child, and set bits leave that child as it is, so
		// this only turns links off and never back on. Example: directionBit 5 (0101) keeps top
		// and right and hides left and bottom. A null object is ignored.
		if (obj != null)
		{
			// TOP
			if ((directionBit & (1 << 0)) == 0)
			{
				GameObject linkTop = obj.FindChildWithAll(UIP_SPE_LINK_TOP, true);
				if (linkTop != null)
				{
					linkTop.SetActive(false);
				}
			}
			// LEFT
			if ((directionBit & (1 << 1)) == 0)
			{
				GameObject linkLeft = obj.FindChildWithAll(UIP_SPE_LINK_LEFT, true);
				if (linkLeft != null)
				{
					linkLeft.SetActive(false);
				}
			}
			// RIGHT
			if ((directionBit & (1 << 2)) == 0)
			{
				GameObject linkRight = obj.FindChildWithAll(UIP_SPE_LINK_RIGHT, true);
				if (linkRight != null)
				{
					linkRight.SetActive(false);
				}
			}
			// BOTTOM
			if ((directionBit & (1 << 3)) == 0)
			{
				GameObject linkBottom = obj.FindChildWithAll(UIP_SPE_LINK_BOTTOM, true);
				if (linkBottom != null)
				{
					linkBottom.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// トレイルの方向を取得
	/// </summary>
	/// <returns>トレイルの方向</returns>
	private int GetStickPanelDirection(int panelIndex)
	{
		// Stays 0 when the panel belongs to no stick, so no link bits are set.
		int directionBit = 0;
		
		StickInfo stickInfo = GetStickInfo(panelIndex);
		if (stickInfo != null)
		{
			// The panel itself is left out, so only its neighbours in the stick add direction
			// bits.
			List<int> indexList = new List<int>();
			
			for ( int i = 0; i < stickInfo.panelIndexList.Count; i++ )
			{
				if ( panelIndex != stickInfo.panelIndexList[i] )
				{
					indexList.Add(stickInfo.panelIndexList[i]);
				}
			}
			
			for ( int i = 0; i < indexList.Count; i++ )
			{
				// OR-ing merges the bit returned for each neighbour, so several neighbours in the
				// same direction collapse into one bit.
				directionBit |= GetPanelDirectionBit(panelIndex, indexList[i]);
			}
		}
		
		return directionBit;
	}

	/// <summary>
	/// 証明クイズ追加リストをセットアップする
	/// </summary>
	/// <param name="additionalQuizIndexList">Additional quiz index list.</param>
	public void SetAdditionalQuizList(System.Collections.Generic.List<int> additionalQuizIndexList)
	{
		// The old list is emptied in place rather than replaced, so a null or empty input leaves
		// it empty, or null if it was never created.
		if ( additionalCurrentQuizList != null )
		{
			additionalCurrentQuizList.Clear();
		}
		
		if ( additionalQuizIndexList == null )
		{
			return;
		}
		
		for ( int i = 0;  i < additionalQuizIndexList.Count; i++ )
		{
			int index = additionalQuizIndexList[i];
			// Indices past the end of quizInfoList are skipped, and the list is created lazily on
			// the first valid index.
			if ( index < quizInfoList.Length )
			{
				if ( additionalCurrentQuizList == null )
				{
					additionalCurrentQuizList = new System.Collections.Generic.List<QuizData>();
				}
				additionalCurrentQuizList.Add(quizInfoList[index].@data);
				// Slot 0 of m_selectPanelIndexList holds the base panel, set in
				// SingleRaidDecideGenre, so the additional panels fill the slots from 1 on.
				m_selectPanelIndexList[i + 1] = index;
			}
		}
	}

	/// <summary>
	/// 指定の色列のクイズを優先順で並び替え、取得する
	/// </summary>
	/// <returns>優先順のパネル番号リスト</returns>
	private System.Collections.Generic.List<int> GetSelectPriorityIndexList(int basePanelIndex, bool withoutBasePanelIndex)
	{
		// Returns an empty list when the panel has no stick or its stick holds no panels.
		System.Collections.Generic.List<int> panelIndexList = new System.Collections.Generic.List<int>();

		StickInfo stickInfo = GetStickInfo(basePanelIndex);
		
		if (stickInfo != null && stickInfo.panelIndexList.Count > 0)
		{
			if (!withoutBasePanelIndex)
			{
				panelIndexList.Add(basePanelIndex);
			}

			List<int> orgList = stickInfo.panelIndexList;
			// Sorting works on the stick's own list, so its stored order becomes the priority
			// order for every later reader too.
			orgList.Sort(CompareFunc);
			
			// Position of the base panel in the sorted list, left at 0 when it is not found.
			int basePanelOrder = 0;
			for ( int i = 0; i < orgList.Count; i++ )
			{
				if ( orgList[i] == basePanelIndex )
				{
					basePanelOrder = i;
					break;
				}
			}
			
			// 基準となった判定パネルの次の列を優先
			for ( int i = 0; i < orgList.Count; i++ )
			{
				// Panels after the base come first, then those before it wrap around, giving a
				// circular order that starts just past the base. Example: sorted [3,7,9,12] with
				// base 9 gives [9,12,3,7], or [12,3,7] when withoutBasePanelIndex is true.
				if ( i > basePanelOrder )
				{
					panelIndexList.Add(orgList[i]);
				}
			}
			
			for (int i = 0; i < orgList.Count; i++ )
			{
				if ( i < basePanelOrder )
				{
					panelIndexList.Add(orgList[i]);
				}
			}
		}
		
		return panelIndexList;
	}

	/// <summary>
	/// 単色ジャンルの消しパネルの優先処理の比較メソッド.
	/// パネル番号A、Bが与えられた時、パネルAの優先順位がパネルBに先行する時は-1を、それ以外は1を返す
	/// </summary>
	/// <returns>並べ替え結果の符号.</returns>
	private int CompareFunc(int a, int b)
	{
		// Without a priority list every pair compares as equal.
		if (m_singleRaidPanelSelectPriority == null)
		{
			return 0;
		}
		// check whether panel b comes after panel a in the priority list
		for (int i = 0; i < m_singleRaidPanelSelectPriority.Count; i++)
		{
			// Finds a in the priority list and looks for b anywhere after it. Example: priority
			// [5,2,8] gives -1 for (5,8) and 1 for (8,5); a pair whose a is not in the list also
			// gives 1.
			if (m_singleRaidPanelSelectPriority[i] != a)
			{
				continue;
			}
			for (int j = i + 1; j < m_singleRaidPanelSelectPriority.Count; j++)
			{
				if (m_singleRaidPanelSelectPriority[j] == b)
				{
					return -1;
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// 単色ジャンルのタイム値の取得
	/// </summary>
	/// <returns>時間</returns>
	private static float GetSingleRaidQuizTime()
	{
		// A zero total falls back to kDefaultQuizTime; SingleRaidDecideGenre sets the total when a
		// genre is decided.
		float time = kDefaultQuizTime;
		if (m_totalQuizTime != 0f)
		{
			time = m_totalQuizTime;
		}
		return time;
	}


	/// <summary>
	/// 判定パネル演出オブジェクトを生成する.
	/// </summary>
	/// <returns>演出オブジェクト</returns>
	public GameObject CreateSingleRaidStickPanelEffect()
	{
		GameObject obj = null;
		// Returns null when the game manager or its single raid asset is missing; the caller owns
		// the new instance.
		if (gameMan != null)
		{
			ResourceHolder holder = gameMan.GetSingleRaidPanelAsset();
			if (holder != null)
			{
				obj = UnityEngine.Object.Instantiate(holder.Resource) as GameObject;
			}
		}
		return obj;
	}
	
	/// <summary>
	/// 判定パネルエフェクトのパーツを生成する
	/// </summary>
	/// <returns>パーツオブジェクト</returns>
	public GameObject CreateSingleRaidStickPanelEffectParts(string name, UnityEngine.Transform parent)
	{
		GameObject obj = null;
		if ( m_singleRaidPanelEffectOriginal != null )
		{
			// Parts are cloned from named children of the original effect object, and the method
			// returns null if the original or the named child is missing.
			GameObject src = m_singleRaidPanelEffectOriginal.FindChildWithAll(name, true);
			if ( src != null )
			{
				obj = UnityEngine.Object.Instantiate(src) as GameObject;
				// サウンドをつける
				obj.AddComponent<AEVListenerBase>();
				obj.AddComponent<VoteResultEffAudioCtrl>();
				// The clone is parented to the panel, then its local position is zeroed and its
				// scale reset, so it sits on the panel whatever transform the source child had.
				obj.transform.parent = parent;
				obj.transform.localPosition = UnityEngine.Vector3.zero;
				obj.transform.localScale = UnityEngine.Vector3.one;
				// An EventNotify on the clone is attached to the clone itself before the object is
				// explicitly activated.
				EventNotify notify = obj.GetComponent<EventNotify>();
				if (notify != null)
				{
					notify.AttachNotifyObject(obj, false);
				}
				obj.SetActive(true);
			}
		}
		return obj;
	}

	/// <summary>
	/// レイド再接続リスタート
	/// </summary>
	public void ResumeSingleRaid()
	{
		// Set when any surviving enemy is restored in angry mode; it drives the angry UI refresh
		// after the loop.
		bool isAngry = false;
		Dictionary<int, LSSingleRaidEnemyData> enemyDataDic = EL_Singleton<PlayersStatus>.GetInstance().GetSingleRaidEnemyData();
		int singleRaidMapIndex = EL_Singleton<PlayersStatus>.GetInstance().GetSingleRaidBattleMapIndex();
		EL_Singleton<BattleField>.I.ChangeRaidBattleField(singleRaidMapIndex);
		
		this.SetState(State.Encount);
		Enemy[] enemys = EL_Singleton<EnemyManager>.I.GetRaidEnemys();
		
		if (enemyDataDic != null && enemyDataDic.Count > 0)
		{
			foreach (KeyValuePair<int, LSSingleRaidEnemyData> item in enemyDataDic)
			{
				// Dictionary keys are enemy slot indices, and keys beyond the enemy array are
				// skipped.
				if (item.Key < enemys.Length)
				{
					Enemy enemy = enemys[item.Key];
					if (enemy != null)
					{
						// SingleRaidEnemyを表示する.
						enemy.SetActiveRaidBoss(true);
						RaidReconnectSyncData.RaidSyncEnemyData data = LSSingleRaidEnemyDataManager.ConvertRaidSyncEnemyData(item.Value);
						if (data != null)
						{
							enemy.RaidSetupReconnect(data);
							// Angry mode, state buffs and the loop animation come back only for
							// enemies alive in both the saved data and their current params, and
							// only while the battle is not finished.
							if (data.hp > 0 && !EL_Singleton<EnemyManager>.GetInstance().IsFinish() && enemy.param.currentHp > 0)
							{
								if (data.isAngry)
								{
									isAngry = true;
									m_raidUI.SetAngryMode(item.Key, true, true);
									enemy.RaidEnemyCtrl.AddAngryEffect(data.stateID < 0);
								}

								enemy.RestoreRaidEnemyState(data);
								m_raidUI.GetEnemyUI(item.Key).SetStateBuff(enemy.GetCurStateBuffNameList(), enemy.GetCurStateRestTurn(true), enemy.IsShowCurStateRestTurn());

								List<EnemyStateData.StateData> changeActs = EL_Singleton<EnemyManager>.GetInstance().GetChangeEnemyStateDataList();
								if (changeActs != null
								    && changeActs.Count > item.Key
								    && changeActs[item.Key] != null
								    && changeActs[item.Key].actData != null
								    && changeActs[item.Key].actData.loopAnimation >= 0)
								{
									enemy.PlayRaidAnimation(changeActs[item.Key].actData.loopAnimation, false, null);
								}
							}
						}
					}
				}
			}
		}

		// 怒り状態のUI再表示
		if (isAngry)
		{
			m_raidUI.SetActiveEnemyUI(true);
			m_raidUI.CloseSkillText();
			EL_Singleton<EnemyManager>.GetInstance().SetupAngryMode();
		}
		
		EL_Singleton<DeckManager>.GetInstance().CardApear(0.1f);
		
		// カメラ位置を合わせる
		m_raidCameraController.PlayLastFrame(0, null);
		// The camera jumps to its last frame and the encounter-moved handler runs directly, so the
		// reconnect skips the encounter camera move.
		OnEncountCameraMoved();
		
		// EnemyUI再表示
		m_raidUI.RefreshActiveEnemyUI();
		// If any enemy has an attack turn of 0, passive skills are refreshed and the state moves
		// on to Defense.
		bool isAct = false;
		for (int i = 0; i < enemys.Length; i++)
		{
			isAct |= enemys[i].GetAttackTurn() == 0;
		}
		if (isAct)
		{
			EL_Singleton<EnemyPassiveManager>.I.UpdateSkill(false);		//エネミーの特性状態を更新
			this.SetState(State.Defense);
		}
	}

	/// <summary>
	/// パネルエフェクトを消し、演出を出す
	/// </summary>
	private void DestroyPanelEffect(int targetGroupNo, bool isPlayOut)
	{
		if (m_singleRaidEffInfoLoopAttrList != null)
		{
			// The loop runs backwards because entries are removed while iterating.
			for (int i = m_singleRaidEffInfoLoopAttrList.Count - 1; i >= 0; i--)
			{
				EffectInfo ei = m_singleRaidEffInfoLoopAttrList[i];
				// Effects are matched by the stick group of the panel they sit on, so a whole
				// group is cleared at once.
				int groupNo = GetStickGroup(ei.panelIndex);
				if (targetGroupNo == groupNo)
				{
					UnityEngine.Object.Destroy(ei.obj);
					ei.obj = null;
					m_singleRaidEffInfoLoopAttrList.Remove(ei);
				}
			}
		}
		
		if (m_singleRaidEffInfoLoopFlameList != null)
		{
			for (int i = m_singleRaidEffInfoLoopFlameList.Count - 1; i >= 0; i--)
			{
				EffectInfo ei = m_singleRaidEffInfoLoopFlameList[i];
				int groupNo = GetStickGroup(ei.panelIndex);
				if (targetGroupNo == groupNo)
				{
					UnityEngine.Object.Destroy(ei.obj);
					ei.obj = null;
					m_singleRaidEffInfoLoopFlameList.Remove(ei);
					
					// With isPlayOut, each removed flame loop is replaced by the group's fade-out
					// part on the same panel, and a sound plays for each removed entry.
					if (isPlayOut)
					{
						string name = GetSingleRaidPanelEffectOutName(groupNo);
						UnityEngine.GameObject panelObj = GetPanelObject(ei.panelIndex);
						if ( panelObj != null && !string.IsNullOrEmpty(name) )
						{
							CreateSingleRaidStickPanelEffectParts(name, panelObj.transform);
						}
						
						EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ActionSkill);
					}
				}
			}
		}

	}
	
	/// <summary>
	/// ジャンルパネルを押せるかどうか
	/// </summary>
	/// <returns>押せる場合はtrue</returns>
	private bool EnableGenrePress()
	{
		bool press_enable = true;

		// 必殺クイズの場合は前演出が終わるまでは出さない
		if (gameMan.IsSingleRaid() && !m_isActQuizStickEnd)
		{
			press_enable = false;
		}

		foreach (GameObject obj in m_genrePanelObj)
		{
			if (!obj.GetComponent<EX2D_Button>().ButtonEnable)
			{
				press_enable = false;
				break;
			}
		}
		return press_enable;
	}
	
	// 単色ジャンルの手前側ジャンル表示
	private void SingleRaidPanelBomberGenrePanelRemove(int index)
	{		
		// どのクイズを出しているか
		quizInfoList[index].isNew = false;
		
		// Unlike SingleRaidDecideGenre, only this panel's quiz loses its new flag, the state is
		// not changed and no additional quizzes are queued.
		if (m_singleRaidStickInfoList != null)
		{
			for (int i = 0; i < m_singleRaidStickInfoList.Count; i++)
			{
				StickInfo si = m_singleRaidStickInfoList[i];
				si.isNew = false;
			}
		}

		InitSelectPanelIndexList();

		// Once the enemies are finished, the flags are cleared but no quiz is taken.
		if (EL_Singleton<EnemyManager>.GetInstance().IsFinish())
		{
			return;
		}
		currentQuiz = quizInfoList[index].data;

		// Removing the quiz from quizStack and compacting stack ids keeps the remaining panels'
		// stack ids contiguous.
		quizStack.Remove(currentQuiz);
		
		// 出したジャンルのスタックIDに-1を入れる
		SetupDecideGenreQuizInfo(index);

		Utils.DeactivateChildren(Collect, false);
		Utils.DeactivateChildren(InCollect, false);

		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();

		// ジャンルを決定したので、プラスで出ていたギミックは消す
		RemoveSpecialPanelEffect();
	}

	/// <summary>
	/// ジャンルを決めて、クイズステートに移す
	/// </summary>
	/// <param name="index">Index.</param>
	private void SingleRaidDecideGenre(int index)
	{
		foreach (QuizInfo quizData in quizInfoList)
		{
			quizData.isNew = false;
		}
		
		if (m_singleRaidStickInfoList != null)
		{
			for (int i = 0; i < m_singleRaidStickInfoList.Count; i++)
			{
				StickInfo si = m_singleRaidStickInfoList[i];
				si.isNew = false;
			}
		}
		InitSelectPanelIndexList();

		// Once the enemies are finished, only the new flags and the select list are reset, and no
		// quiz is started.
		if (EL_Singleton<EnemyManager>.GetInstance().IsFinish())
		{
			return;
		}
		SetState(State.GenreMove);
		// どのクイズを出しているか
		currentQuiz = quizInfoList[index].data;
		// Slot 0 is the base panel, and SetAdditionalQuizList fills the later slots from the
		// priority list.
		m_selectPanelIndexList[0] = index;		// 該当のパネルはクイズidx0
		
		QuizNum++;
		
		// The base panel is excluded here because it is already currentQuiz.
		List<int> selectPriorityIndexList = GetSelectPriorityIndexList(index, true);
		SetAdditionalQuizList(selectPriorityIndexList);
		
		quizStack.Remove(currentQuiz);
		
		// 出したジャンルのスタックIDに-1を入れる
		SetupDecideGenreQuizInfo(index);

		// Additional quizzes leave quizStack and their panels get their stack ids compacted, just
		// as the base panel does.
		if (additionalCurrentQuizList != null)
		{
			for (int i = 0; i < additionalCurrentQuizList.Count; i++)
			{
				quizStack.Remove(additionalCurrentQuizList[i]);
			}
		}
		
		for (int i = 0; i < selectPriorityIndexList.Count; i++)
		{
			SetupDecideGenreQuizInfo(selectPriorityIndexList[i]);
		}
		
		// Time scales with the length of the chain. Example: a base panel plus two more panels
		// gives 3 × kDefaultQuizTime.
		m_totalQuizTime = kDefaultQuizTime * (selectPriorityIndexList.Count + 1);
		
		m_selectStickGroup = GetStickGroup(index);
		
		// StartCoroutine runs _ActPanelSelect up to its first wait before returning, so the panel
		// moves and the first flash begin here.
		ActPanelSelect(index);
		Utils.DeactivateChildren(Collect, false);
		Utils.DeactivateChildren(InCollect, false);

		for (int i = 0; i < AnswerMessage.Length; i++)
		{
			Utils.DeactivateChildren(AnswerMessage[i], false);
		}

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Power);
		
		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();

		// ジャンルマッチング成功時のイベントを発行
		QuestManager quest_manager = EL_Singleton<QuestManager>.GetInstance();
		// Observers get currentQuiz as the selected genre, and the log backups are rebuilt at
		// selection time.
		if (quest_manager != null){
			quest_manager.NotifyObserver(new EventData(EventData.Pattern.SelectGenrePanel, currentQuiz));
		}
		// 問題選択時点で報告データ用のログ更新オブジェクトを作り直す
		if (quest_manager != null){
			quest_manager.MakeBackupQuizSubmissionData();
		}
		if (EL_Singleton<PlayersStatus>.IsValid()){
			EL_Singleton<PlayersStatus>.I.MakeBackupUserPvnLogData();
		}

	}

	/// <summary>
	/// クイズを決めたあとに何かする
	/// </summary>
	public void SetupDecideGenreQuizInfo(int index)
	{
		// Example: with stack ids 0, 1, 2 and 3, choosing the panel with id 1 turns 2 and 3 into 1
		// and 2, and the chosen panel becomes -1.
		quizInfoList[index].data.state = QuizData.State.Selected;
		
		foreach (QuizInfo dataInfo in quizInfoList)
		{
			if (dataInfo.stackId > quizInfoList[index].stackId) {
				dataInfo.stackId--;
			}
		}
		quizInfoList[index].stackId = -1;
	}

	/// <summary>
	/// ジャンル選択後のパネル演出
	/// </summary>
	/// <param name="basePanelIndex">Base panel index.</param>
	private void ActPanelSelect(int basePanelIndex)
	{
		StartCoroutine(_ActPanelSelect(basePanelIndex));
	}

	/// <summary>
	/// ジャンル選択後のパネル演出
	/// </summary>
	/// <param name="basePanelIndex">Base panel index.</param>
	private IEnumerator _ActPanelSelect(int basePanelIndex)
	{
		SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();

		// A panel with no stick is a single selection: it alone slides to the origin and
		// OnGenreMoved continues the flow, while stick selections end with OnGenreMoved2 below.
		bool selectSingle = GetStickInfo(basePanelIndex) == null;
		if (selectSingle)
		{
			iTween.Stop(m_genrePanelObj[basePanelIndex].gameObject);
			iTween.MoveTo(m_genrePanelObj[basePanelIndex].gameObject,
			              iTween.Hash( "islocal",true, "position",Vector3.zero, "time",PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
			              "oncomplete","OnGenreMoved", "oncompletetarget",gameObject,
			              "oncompleteparams",m_genrePanelObj[basePanelIndex].gameObject,
			              "easetype", iTween.EaseType.easeInOutQuart,
			              "absoluteapply", true, "absolutecomplete", true));

			// クイズ開始と同時に演出を止めるため
			GenrePanel genrePanel = m_genrePanelObj[basePanelIndex].GetComponent<GenrePanel>();
			if (genrePanel != null)
			{
				genrePanel.RequestStopSpecialPanelEffect();
			}
		}

		// 選ばれたもの以外に対するアクト
		for (int i = 0; i < m_genrePanelObj.Length; i++)
		{
			// Every button, the chosen one included, is disabled so no second selection can start.
			m_genrePanelObj[i].GetComponent<EX2D_Button>().ButtonEnable = false;

			// 基準の演出は別入るので一部スキップ
			if (i == basePanelIndex)
			{
				continue;
			}

			// Panels outside the chosen stick slide off to x -1000 or 1000, on the side they
			// already sit on.
			if (!IsSameStickGroup(i, basePanelIndex))
			{
				float tmpX;
				if (m_genrePanelObj[i].transform.localPosition.x < 0) {
					tmpX = -1000.0f;
				} else {
					tmpX = 1000.0f;
				}
				iTween.Stop(m_genrePanelObj[i].gameObject);
				iTween.MoveTo(m_genrePanelObj[i].gameObject,
				              iTween.Hash("x", tmpX, "time", PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
				              "easetype", iTween.EaseType.easeInOutQuart,
				              "absoluteapply", true));
			}
		}
		
		GameObject magicObj = (AnswerWindow.transform.FindChild("Magic")).GetComponent<Animation>().gameObject;
		magicObj.GetComponent<Animation>().Play (GetMagicCircleAnimName(currentQuiz.attr));

		// Here the base panel is included and comes first, so i == 0 is the base; for a single
		// selection the list is empty and no flash or sound plays.
		List<int> selectPriorityPanelIndexList = GetSelectPriorityIndexList(basePanelIndex, false);

		GameObject basePanelObj = null;

		float pitch = 1.0f;
		for (int i = 0; i < selectPriorityPanelIndexList.Count; i++)
		{
			int index = selectPriorityPanelIndexList[i];

			this.PlaySphereFlash(index);

			// 2枚目以降はピッチを上げる
			if (i == 1)
			{
				// Example: pitch is 1.0 for the first panel and 1.06 for the second, then ×1.12
				// per panel, so the third is 1.1872.
				pitch *= 1.06f;
			}
			else if (i > 1)
			{
				pitch *= 1.12f;
			}
			soundMgr.PlaySE(SoundManager.SE.Evolution, 7);
			soundMgr.PlayPitch(SoundManager.SE.CardDetailSSBig, pitch);
			
			GenrePanel genrePanel = m_genrePanelObj[index].GetComponent<GenrePanel>();
			if (genrePanel != null)
			{
				genrePanel.RequestStopSpecialPanelEffect();

				// 判定パネルエフェクトをつける
				string actName = GetSingleRaidPanelEffectActName(currentQuiz.attr);
				// Each panel in order gets the attribute's act effect, and its order index is
				// passed to SetupPanelEffectAct.
				SetupPanelEffectAct(CreateSingleRaidStickPanelEffectParts(actName, genrePanel.transform), i);
			}
			
			if (i == 0)
			{
				basePanelObj = m_genrePanelObj[index];
			}

			// Panels light up one at a time, PANEL_SELECT_ACT_INTERVAL apart.
			yield return new WaitForSeconds(PANEL_SELECT_ACT_INTERVAL);
		}

		if (!selectSingle)
		{
			if (basePanelObj != null)
			{
				// The genre line is anchored 60 units left of the base panel's world position.
				EL_Singleton<DeckManager>.GetInstance().SetGenreLine(GetCurrentQuizAttr(), basePanelObj.transform.position + new Vector3(-60, 0, 0));
			}

			yield return new WaitForSeconds(0.5f);

			OnGenreMoved2();
		}
	}

	/// <summary>
	/// Returns the quiz at m_currentQuizNum in the chain.
	/// </summary>
	private QuizData GetSingleRaidCurrentQuizData()
	{
		return GetSingleRaidQuizData(m_currentQuizNum);
	}

	/// <summary>
	/// Returns null when quizNum is past the end of the chain.
	/// </summary>
	private QuizData GetSingleRaidQuizData(int quizNum)
	{
		QuizData data = null;
		List<QuizData> dataList = GetSingleRaidQuizDataList();
		if (quizNum < dataList.Count)
		{
			data = dataList[quizNum];
		}
		return data;
	}

	/// <summary>
	/// Builds the chain fresh on each call, with currentQuiz at 0 and then the additional quizzes
	/// in priority order.
	/// </summary>
	private List<QuizData> GetSingleRaidQuizDataList()
	{
		System.Collections.Generic.List<QuizData> ret = new System.Collections.Generic.List<QuizData>();
		ret.Add(currentQuiz);
		if (additionalCurrentQuizList != null)
		{
			for (int i = 0; i < additionalCurrentQuizList.Count; i++)
			{
				ret.Add(additionalCurrentQuizList[i]);
			}
		}
		return ret;
	}

	/// <summary>
	/// パネル表示が全部正解かどうか
	/// </summary>
	/// <returns><c>true</c>, if raid quiz all correct was ised, <c>false</c> otherwise.</returns>
	private bool IsSingleRaidQuizAllCorrect()
	{
		// True only when every quiz in the chain has isCollect set.
		bool isCorrect = true;
		List<QuizData> dataList = GetSingleRaidQuizDataList();
		foreach ( QuizData data in dataList )
		{
			if ( !data.isCollect )
			{
				isCorrect = false;
			}
		}
		return isCorrect;
	}

	/// <summary>
	/// 次の問題が存在するかどうか
	/// </summary>
	/// <returns><c>true</c>, if raid quiz data was existsed, <c>false</c> otherwise.</returns>
	private bool ExistsSingleRaidNextQuizData()
	{
		bool exists = false;
		// True when the chain holds an entry after m_currentQuizNum.
		if (GetSingleRaidQuizData(m_currentQuizNum + 1) != null)
		{
			exists = true;
		}
		return exists;
	}

	/// <summary>
	/// 正解
	/// </summary>
	/// <param name="quizData"></param>
	private void SingleRaidAnswerCollect(QuizData quizData)
	{
		SetState(QuizManager.State.Correct);

		effectTime = Time.time;

		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();
	}

	/// <summary>
	/// 不正解
	/// </summary>
	/// <param name="quizData"></param>
	/// <param name="collect_y"></param>
	/// <param name="maru_delay"></param>
	private void SingleRaidAnswerIncorrect(QuizData quizData, float collect_y, float maru_delay)
	{
		SetState(QuizManager.State.Incorrect);

		// The incorrect path also closes any open dialog and clears the target effect on every
		// enemy, not only on the current target.
		ForceCloseCurrentOpeningDialog();

		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();

		Enemy[] enemyList = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
		foreach (Enemy enemy in enemyList)
		{
			enemy.DeleteTargetEffect();
		}

		effectTime = Time.time;
	}

	/// <summary>
	/// 正解、不正解に関わらず、判定処理まで終わった後の処理
	/// </summary>
	/// <param name="quizData"></param>
	/// <param name="isCorrect"></param>
	private void SingleRaidContinueQuestion(QuizData quizData, bool isCorrect)
	{
		this.m_canInvokeSpPanelEffectWhenCorrected = false;

		// The state waits at SingleRaidNextQuizWaitWait until SingleRaidCommonAnswered calls back,
		// which moves it to SingleRaidNextQuiz.
		SetState(QuizManager.State.SingleRaidNextQuizWaitWait);

		this.SingleRaidCommonAnswered(
			quizData: quizData
			, is_collect: isCorrect
			, onComplete: delegate() {
				SetState(QuizManager.State.SingleRaidNextQuiz);
			});

		// These positions are used for a correct answer, and an incorrect one replaces them with
		// the other pair below.
		float answerWindowTargetY = -450f;
		float panelTargetY = -192f;

		if (isCorrect)
		{
			this.PlayCorrectSound();

			// The answer message is shown only while timeState is below RYOUGAN.
			if (this.timeState < TimeState.RYOUGAN)
			{
				Utils.DeactivateChildren(AnswerMessage[(int)timeState], true);
				AnswerMessage[(int)timeState].animation.Play();
			}

			EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Collect);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);

			EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Incollect);

			answerWindowTargetY = -372f;
			panelTargetY = -128f;
		}

		this.TimeStampAnswerTime();
		this.UpdateQuizLog(quizData, isCorrect, true);
		this.UpdatePvnLog(isCorrect, this.GetQuizAnswerTime(), true);
		
		_counter = 1.0f;

		// Type codes 8, 6, 9 and 12 hand the reaction to their own handlers, and every other type
		// slides AnswerWindow and Panel to the chosen positions over 0.5 seconds.
		if (this.GetCurrentQuizType() == 8)
		{
			OnAnswerReaction_At_LineMatchingQuiz(quizData, isCorrect, true, false);
		}
		else if (this.GetCurrentQuizType() == 6)
		{
			OnAnswerReaction_At_MultiAnswerQuiz(quizData, isCorrect, true, false);
		}
		else if (this.GetCurrentQuizType() == 9)
		{
			OnAnswerReaction_At_JudgeGroupQuiz(quizData, isCorrect, true, false);
		}
		else if (this.GetCurrentQuizType() == 12)
		{
			OnAnswerReaction_At_TraceCharaQuiz(quizData, isCorrect, true, false);
		}
		else
		{
			this.isPlaySpecialPanelEffect = false;

			iTween.MoveTo(this.AnswerWindow,
						  iTween.Hash("isLocal", true, "y", answerWindowTargetY,
									  "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart,
									  "onupdate", "OnUpdateMoveAnswerWindow", "onupdatetarget", gameObject,
									  "oncomplete", "OnCompleteMoveAnswerWindow", "oncompletetarget", gameObject,
									  "absoluteapply", true, "absolutecomplete", true));
			iTween.MoveTo(this.Panel,
						  iTween.Hash("isLocal", true, "y", panelTargetY,
									  "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart,
									  "absoluteapply", true));
		}
	}

	/// <summary>
	/// 回答の時の演出表示
	/// 通常の回答の時の演出
	/// （回答は正誤以外あったりするので、回答のアクションを管理する）
	/// </summary>
	/// <param name="quizData"></param>
	/// <param name="is_collect"></param>
	private void OnSingleRaidFinishAnswerReaction(QuizData quizData, bool is_collect)
	{
		// Unlike SingleRaidContinueQuestion, the logs are written before the common handler, and
		// its completion starts the special panel effect coroutine instead of moving to the next
		// quiz.
		this.m_canInvokeSpPanelEffectWhenCorrected = false;

		m_isCorrectLastQuestion = is_collect;
		SetState(QuizManager.State.SingleRaidNextQuizWaitWait);

		this.TimeStampAnswerTime();
		this.UpdateQuizLog(quizData, is_collect, true);
		this.UpdatePvnLog(is_collect, this.GetQuizAnswerTime(), true);

		this.SingleRaidCommonAnswered(
			quizData: quizData
			, is_collect: is_collect
			, onComplete: delegate() { 
				base.StartCoroutine(this._OnCompleteSpecialPanelEffect(quizData));
			});

		if (is_collect)
		{
			this.PlayCorrectSound();

			if (this.timeState < TimeState.RYOUGAN)
			{
				Utils.DeactivateChildren(AnswerMessage[(int)timeState], true);
				AnswerMessage[(int)timeState].animation.Play();
			}
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
		}

		// isCorrectAll is true whenever the correct list has at least one entry, and this value,
		// not is_collect, is what the type-specific reactions below receive.
		int collectQuizNum = this.GetCorretQuizDataList(true).Count;
		bool isCorrectAll = collectQuizNum > 0;

		float targetY = -450f;
		float panelTargetY = -192f;

		if (!is_collect)
		{
			// On a time-over wrong answer the deck is not hidden here, and further down neither a
			// type reaction nor a window move runs.
			if (!this.isTimeOver)
			{
				EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Incollect);
			}

			targetY = -372f;
			panelTargetY = -128f;
		}
		else
		{
			EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Collect);
		}

		// Both time bars shrink to zero width linearly over GetQuizRestTime() / DefaultQuizTime
		// seconds.
		iTween.ScaleTo(this.GetTargetTimeBar(),
					   iTween.Hash(new object[] { "x", 0, "time", this.GetQuizRestTime() / DefaultQuizTime, "easetype", iTween.EaseType.linear, "absoluteapply", true }));
		iTween.ScaleTo(this.GetTargetTimeBarHiLight(),
					   iTween.Hash(new object[] { "x", 0, "time", this.GetQuizRestTime() / DefaultQuizTime, "easetype", iTween.EaseType.linear, "absoluteapply", true }));

		if (!this.isTimeOver)
		{
			if (this.GetCurrentQuizType() == 8)
			{
				OnAnswerReaction_At_LineMatchingQuiz(quizData, isCorrectAll, true, false);
			}
			else if (this.GetCurrentQuizType() == 6)
			{
				OnAnswerReaction_At_MultiAnswerQuiz(quizData, isCorrectAll, true, false);
			}
			else if (this.GetCurrentQuizType() == 9)
			{
				OnAnswerReaction_At_JudgeGroupQuiz(quizData, isCorrectAll, true, false);
			}
			else if (this.GetCurrentQuizType() == 12)
			{
				OnAnswerReaction_At_TraceCharaQuiz(quizData, isCorrectAll, true, false);
			}
			else
			{
				iTween.MoveTo(AnswerWindow,
							  iTween.Hash("isLocal", true, "y", targetY,
										  "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart,
										  "onupdate", "OnUpdateMoveAnswerWindow", "onupdatetarget", gameObject,
										  "oncomplete", "OnCompleteMoveAnswerWindow", "oncompletetarget", gameObject,
										  "absoluteapply", true, "absolutecomplete", true));

				// The panel moved here comes from GetTargetUIPanel, not from Panel as in
				// SingleRaidContinueQuestion.
				GameObject targetPanel = GetTargetUIPanel();

				iTween.MoveTo(targetPanel,
							  iTween.Hash("isLocal", true, "y", panelTargetY,
										  "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart,
										  "absoluteapply", true));
			}
		}
	}

}
