/*
 * Runs a quest's per-frame flow as an integer state machine: DefaultQuestUpdate reads the shared
 * state field each frame, plays the opening talk, moves a progress value toward the next
 * encounter, and handles clear, retire and co-op sync states. Progress moves by an iTween value
 * tween started in UpdateProgress, whose named callbacks update the gauge and, on completion, fire
 * the step's battle or treasure, the boss sequence or the stage clear. m_BeginProgress marks a
 * tween in flight, so only one leg runs at a time. The boss sequence spawns an encounter effect,
 * switches music and starts the battle after a delay, while UpdateQuestMove scrolls the background
 * and UpdateNekoMessage feeds navigator lines by progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ゲーム側　作成予定クエストマネージャーの実装メモです。
// 🏣クエストマネージャーのステートとは🏣
// クエストで起こりうることを連結したものが state に入ります。
// 例）　宿屋クエストに入る  →　戦闘 →　休憩 →　帰る　みたいな感じです。（こんな単純ではないですが）
// ステート処理がなげぇよー　というときは派生クラスにしてもかまいません。
public partial class QuestManager : EL_Singleton<QuestManager>
{
    /// <summary>
    /// Called once per frame, and each case reads or moves the shared state. Quest data and step
    /// data are fetched fresh on every call, and case 2 indexes the step list, so it needs at least
    /// one entry.
    /// </summary>
    void DefaultQuestUpdate()
    {
        GameManager gm = EL_Singleton<GameManager>.GetInstance();
        QuestData quest = gm.GetCurrentQuestData();
        QuestStepData stepData = gm.GetCurrentQuestStepData();

        switch (state)
        {
			// State 0 only moves to 1, so the opening runs on the next frame; the co-op start sync
			// sets 0 to enter this path.
			case 0:
			    state = 1;
                break;

			// co-op: the quest goes on once every member has started it (InitCoop2P)
			case STATE_COOP2P_SYNC:
			    // Polled every frame until the check passes; only then does the quest go to state
			    // 0 and its opening.
			    if (EL_Singleton<Coop2PManager>.GetInstance().CheckWithSendNoticeCurrentSync(Coop2PManager.State.SyncStartQuest))
			    {
			        state = 0;
			    }
			    break;

			// co-op: the boss's battle starts once every member has come to it (OnBossEncount)
			case STATE_COOP2P_WAIT:
			    if (EL_Singleton<Coop2PManager>.GetInstance().CheckWithSendNoticeCurrentSync(Coop2PManager.State.SyncStartBattle))
			    {
			        // Restores the state saved when the wait began, then calls OnBossEncount
			        // again, whose co-op check runs anew and decides whether the battle sequence
			        // goes ahead.
			        state = state_bk_coop2p;
			        OnBossEncount();
			    }
			    break;
		    #region ステージ開始時演出
            case 1:
		
		        progressTime = progressPace;
			    // The opening talk plays only when progress is exactly 0; a quest at any later
			    // progress goes straight to the fade-in.
			    if ((int)progress == 0) 
			    {
                    // Set before the talk lookup; if no talk exists, it is overwritten with 2
                    // below.
                    state = 9;

			        Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
			        QuestData.TalkData talkData = quest.GetTalkData(QuestData.TalkType.StartQuest);

			        if (!QuestData.TalkData.IsNullOrEmpty(talkData))
			        {
                        if(EL_Singleton<GameManager>.GetInstance().IsCheckTalkSctiptUiType() == false)
                        {
                            // 進捗を TUTORIAL_ID + 1 にする
                            EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(tutorialId + 1, 0,
                              () =>
                              {
                                  // バッチ結果アクションを挿入しない
                              }, true);
                        }

                        // ナビを消す（プロローグ専門でちょうど便利）
                        HideNavigator();

                        // State 9 does nothing in the switch, so the quest idles while the talk
                        // plays, and the completion callback sets state 2.
                        state = 9;

				        SwitchTalkUI(false);

				        // Marks the map manager as playing a talk; the callback clears the mark
				        // when the story ends.
				        NotifyMapManagerPlayingTalkStory(true);

				        var sound = new QuestManager.TalkScriptSoundParam(-1, -1, 0f, talkData.talkSound, talkData.talkSE);

				        StartCoroutine(ShowStoryPrologueSync(talkData.uiType, talkData.talkText, talkData.talkId, talkData.talkImg,
					        () => {

						        NotifyMapManagerPlayingTalkStory(false);

                                ShowNavigator();

						        SwitchTalkUI(true);

                                //　お話の最後に、ナビ発言もついてるので

                                state = 2;

                                playCurrentBGM();
					        },
					        sound));
				        // Leaving here skips both the fade-in and the state 2 set below, which the
				        // talk callback handles instead.
				        break;
			        }
			    }
			    // Reached when there is no opening talk or progress is above 0.
			    EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
			    state = 2;
			    break;
		    #endregion

		    case 2:
			
			    // Clear is checked before any movement. Progress is forced to 100 and the clear
			    // setup and clear talk run, with no tween or scrolling this frame.
			    if (this.IsStageClear()) {
				    setProgressNum(100);// クリア
				    SetupStageClear();
				    SetStageClearTalk(quest);
				    break;
			    }

                //ナビゲータ発言
                UpdateNekoMessage();


                progressTime -= Time.deltaTime;
                // A false m_BeginProgress means no progress tween is running, so a new leg starts;
                // while it is true both branches are skipped and only the map moves.
                if (this.m_BeginProgress == false && gm.IsEventTalkScript()) {
				    UpdateProgress((int)progress, 100); // 会話のみ: ステップ無しでクリアまで
                } else if (this.m_BeginProgress == false) {
				    // Moves past steps of type 0, so the next leg targets a step with an event.
				    CheckCurrentStep();

				    int progTo;

				    // From the boss mark, the final leg runs to 100, which clears the stage in
				    // OnCompleteUpdateProgress.
				    if ((int)progress == STATE_DEBUG_BOSS) { // 以前がボス（＝クリアのフラグが上がった場合）
					    progTo = 100;
				    } else if (currentStep == stepData.questStepList.Count - 1 || EncountNum == GetEncountNum(stepData)) {
					    progTo = STATE_DEBUG_BOSS; // ボスを表示させる
				    } else if (IsSkipMode() && !IsEventType(QuestData.AdditionalEventType.TowerDungeon)) {
					    // In skip mode (tower dungeons excepted) the target follows the encounter
					    // count; an interval of 20 with EncountNum 2 gives 60.
					    progTo = GetEncountInterval * (EncountNum + 1);
				    } else {
					    // Otherwise the target follows the step index: an interval of 20 with
					    // currentStep 1 gives 40.
					    progTo = GetEncountInterval * (currentStep + 1);
				    }

				    // The leg starts from the whole-number progress, so any fractional part is
				    // dropped.
				    UpdateProgress((int)progress, progTo);
			    }

			    //このステート以外はマップを動かない
			    UpdateQuestMove(quest);
			    break;

		    case 3:
			    break;

		    case 13:
			    break;

		    case 10:
		    #region クリアダイアログ
		    // timeSpawn counts down in scaled time before the clear dialog or the result is
		    // requested.
		    timeSpawn -= Time.deltaTime;
			if (timeSpawn < 0f) {
				if(string.IsNullOrEmpty(ClearDialogMessage)){
					// With no clear message, the result is requested at once with state 8.
					RequestResultWithChangeState(8);
				}else{
					Utils.ShowSimpleOkDialogBasic(ClearDialogMessage, delegate(int result) {
						RequestResultWithChangeState(8);
					});
					// Parks the machine in STATE_CLEAR_DIALOG so the dialog is opened only once;
					// its OK callback requests the result with state 8.
					state = STATE_CLEAR_DIALOG;
				}

			}
			break;
		    #endregion


		    case 23:
			break;

		    case 8:
			break;

		    case 5: // バトル開始中/宝箱を開けなどモード
			    // Destroys the navigator once on entering this state; clearing the flag stops
			    // later frames from repeating this and also stops UpdateNekoMessage.
			    if (m_isActiveNavigator) {
				    m_isActiveNavigator = false;
				    DestroyNavigator();
			    }
			    break;

		    case 9:
			break;

		    case 4:
			// While in state 4, treasure handling runs every frame with the current move type.
			tresureBoxMan.TreasureUpdate(m_moveType);
			break;

            case 11:
                // The retire menu is polled only while it exists, checking retire first and then
                // cancel on each frame.
                if (m_QuestMenu != null)
                {
                    if (m_QuestMenu.CheckRetired())
                    {
                        // リタイアメッセージを出してリタイア
                        RetireQuest();
                        state = STATE_RETIRE;
                    }
                    else if (m_QuestMenu.CheckCancelRetired())
                    {
                        // リタイア前のステートに戻して治ったー
                        state = state_bk;
                        // On cancel, the menu object is destroyed and both references are cleared.
                        // Then the value tweens on this object, such as the progress tween, resume
                        // so progress carries on where it stopped.
                        UnityEngine.Object.Destroy(m_QuestMenuObj);
                        m_QuestMenuObj   = null;
                        m_QuestMenu = null;
                        iTween.Resume(this.gameObject, "value", false);
                    }
                }
                break;

        }
    }

	/// <summary>
	/// Starts one progress leg as an iTween value tween on this object. Duration is the distance
	/// times progressPace: going from 20 to 40 at 0.1 takes 2 seconds. Each update calls
	/// OnUpdateProgress by name, and completion calls OnCompleteUpdateProgress with progTo, which
	/// clears m_BeginProgress again.
	/// </summary>
	private void UpdateProgress(int progFrom, int progTo)
	{
		this.m_BeginProgress = true;
		float length = (float)(progTo - progFrom) * this.progressPace;
		iTween.ValueTo(
			base.gameObject,
			iTween.Hash(new object[]
			{
				"from",
				(float)progFrom,
				"to",
				(float)progTo,
				"time",
				length,
                "onupdate",
				"OnUpdateProgress",
				"oncomplete",
				"OnCompleteUpdateProgress",
				"oncompletetarget",
				base.gameObject,
				"oncompleteparams",
				progTo
			}));
	}

	/// <summary>
	/// Receives the tweened value each frame, truncates it to an int for the progress number, then
	/// passes the stored progress on to SetProgressEffect.
	/// </summary>
	private void OnUpdateProgress(float _prog)
	{
		this.setProgressNum((int)_prog);
		this.SetProgressEffect((int)this.progress);
	}

	/// <summary>
	/// Ends a leg according to its target. A target of 100 clears the stage, STATE_DEBUG_BOSS
	/// starts the boss sequence with an optional pre-boss talk, and any other value fires the
	/// current step's event and moves on to the next step.
	/// </summary>
	private void OnCompleteUpdateProgress(int _prog)
	{
        GameManager gm = EL_Singleton<GameManager>.I;
        QuestData quest = gm.GetCurrentQuestData();
        QuestStepData stepData = gm.GetCurrentQuestStepData();
		this.setProgressNum(_prog);
		if (_prog == 100)
		{
			this.SetupStageClear();
			this.SetStageClearTalk(quest);
		}
        else if (_prog == STATE_DEBUG_BOSS)
		{
			// Set before the talk or the encounter, so case 2 stops starting legs.
			state = STATE_BOSS_ENCOUNT;

			Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
			QuestData.TalkData talkData = quest.GetTalkData(QuestData.TalkType.BeforBoss);

			// With no pre-boss talk, the encounter starts at once; otherwise it starts from the
			// talk's completion callback.
			if (QuestData.TalkData.IsNullOrEmpty(talkData))
			{
				OnBossEncount();
			}
			else
			{
                if(EL_Singleton<GameManager>.GetInstance().IsCheckTalkSctiptUiType() == false)
                {
                    // 進捗を TUTORIAL_ID + 1 にする
                    EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(tutorialId + 1, 0,
                      () =>
                      {
                          // バッチ結果アクションを挿入しない
                      }, true);
                }

				HideNavigator();

                // In co-op, the turn list switches to talk mode for the story and back to quest
                // mode after the encounter has been started.
                if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
                {
                    EL_Singleton<Coop2PManager>.GetInstance().GetCoop2PTurnList().SetupMode(Coop2PTurnList.Mode.Talk);
                }


                SwitchTalkUI(false);
            
                HideNavigator();

                NotifyMapManagerPlayingTalkStory(true);

                var sound = new TalkScriptSoundParam(-1, -1, 0f, talkData.talkSound, talkData.talkSE);

                StartCoroutine(ShowStoryPrologueSync(talkData.uiType, talkData.talkText, talkData.talkId, talkData.talkImg,
                    () => {
                            
                        NotifyMapManagerPlayingTalkStory(false);

                        ShowNavigator();

                        SwitchTalkUI(true);

				        OnBossEncount();

                        if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
                        {
                            EL_Singleton<Coop2PManager>.GetInstance().GetCoop2PTurnList().SetupMode(Coop2PTurnList.Mode.Quest);
                        }
                    },
                    sound));
            }
		}
		else
		{
        	// The step is read at currentStep, which CheckCurrentStep moved past empty steps
        	// before this leg began.
        	this.currentQuestStep = (QuestStep)stepData.questStepList[this.currentStep];
			switch (currentQuestStep.type) {
				// Type NONE fires nothing, yet the step index and the encounter count still
				// advance below.
				case (int)QuestStep.ENCOUNT_EVENT_TYPE.NONE:
					break;
				case (int)QuestStep.ENCOUNT_EVENT_TYPE.BATTLE:
					this.SetBattle();
					break;
				case (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_CARD:
				case (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_CRYSTAL:
				case (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_MONEY:
				case (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_HEAL:
				case (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_SKILL_BOOST:
				case (int)QuestStep.ENCOUNT_EVENT_TYPE.EVENT_TREASURE:
				case (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_COLLECT_EVENT:
					this.SetTresure();
					break;
			}

			// Advancing here makes the next leg target the following step; EncountNum counts every
			// finished leg that is neither boss nor clear.
			currentStep++;

			SetEncountNum(EncountNum + 1);
		}

		// Cleared for every target, so case 2 can start the next leg as soon as the state is 2
		// again.
		this.m_BeginProgress = false;
	}

	/// <summary>
	/// Moves currentStep past steps of type 0 but never beyond the last index. For types [0, 0, 1]
	/// starting at index 0, it stops at 2; a list of all zeros stops at the last entry. currentStep
	/// must be a valid index on entry.
	/// </summary>
	private void CheckCurrentStep()
	{
		QuestStepData stepData = EL_Singleton<GameManager>.I.GetCurrentQuestStepData();
		for(QuestStep quest = (QuestStep)stepData.questStepList[currentStep]; currentStep < stepData.questStepList.Count - 1 && quest.type == 0; quest = (QuestStep)stepData.questStepList[currentStep])
		{
			currentStep++;
		}
	}

	/// <summary>
	/// Scrolls the quest background each frame. When the time scale is above 1, it uses unscaled
	/// delta, so fast-forward does not speed up the scroll; all movement is multiplied by
	/// m_ScrollSpeedRate.
	/// </summary>
	void UpdateQuestMove(QuestData _questData)
	{
		float moveTime = (Time.timeScale > 1.0f)?
							Time.unscaledDeltaTime : Time.deltaTime;

		// A map manager takes precedence and is driven by an accumulated scroll time instead of
		// per-model movement.
		if (this.HasMapManager) {
			// 共通マネージャー使用型
			m_ScrollTime += moveTime * m_ScrollSpeedRate;
			this.m_mapManager.UpdateScrollObjects(m_ScrollTime);
        } else if (this.HasFieldModel) { // フィールド回すよー
			// Straight tracks: the jog move type, long maps and sky maps slide the field models
			// along negative z.
			if (m_moveType == MoveType.JOG || m_mapType == MapType.LONG || m_mapType == MapType.SKY) {
				//Field
				float moveSpeed = 20.0f;
				// The base of 20 becomes 60 for run and 40 for jog; other move types keep 20.
				switch(m_moveType){
					case MoveType.RUN:
						moveSpeed *= 3.0f;
						break;
					case MoveType.JOG:
						moveSpeed *= 2.0f;
						break;
				}

				// The first entry of fieldSpeedList replaces the move-type speed outright.
				if(_questData.fieldSpeedList != null) {
					moveSpeed = _questData.fieldSpeedList[0];
				}

				//移動
				var fieldModelList = m_fieldModel.Length;
				for (int i = 0; i < fieldModelList; i++) {
					m_fieldModel[i].transform.localPosition -=
						(Vector3.forward) * moveTime * moveSpeed * m_ScrollSpeedRate;
				}

				// Recycles models: one that has passed MODEL_POS_RESET_DISTANCE is placed behind
				// the model before it in the array, with index 0 wrapping to the last. With three
				// models, model 0 goes to model 2's z plus the offset.
				for (int i = 0; i < fieldModelList; i++) {
					var localPos = m_fieldModel [i].transform.localPosition;
					if (localPos.z < MODEL_POS_RESET_DISTANCE) {
						int prevIdx = i - 1;
						if (prevIdx < 0) {
							prevIdx = fieldModelList - 1;
						}
						var prevModel = m_fieldModel [prevIdx].transform.localPosition;
						var dist = prevModel.z;

						var modelT = m_fieldModel [i].transform;
						
						// Long, bridge and sky maps space a recycled model by MODEL_OFFSETZ_LONG;
						// all others space it by 60.
						if (m_mapType == MapType.LONG || m_mapType == MapType.ORLANDI_BRIDGE || m_mapType == MapType.SKY) {
							modelT.localPosition = new Vector3 (0, 0, dist + MODEL_OFFSETZ_LONG);
						}else{
							modelT.localPosition = new Vector3 (0, 0, dist + 60); // WARNING：背景の奥サイズに引きずられてます
						}
					}
				}

				//MG
				float moveSpeedMG = 2f;
				// The middle-ground speed uses the second speed entry only when the list has one;
				// otherwise it stays 2.
				if (_questData.fieldSpeedList != null && _questData.fieldSpeedList.Length > 1) {
					moveSpeedMG = 1f * _questData.fieldSpeedList[1];
				}
				if (m_mapType == MapType.SKY && m_middleGround != null) {
					m_middleGround.transform.localPosition -=
						(Vector3.forward) * moveTime * moveSpeedMG * m_ScrollSpeedRate;
				}

				if (m_mapType == MapType.ORLANDI_BRIDGE) {
					m_middleGround.transform.localPosition -=
						(Vector3.forward) * moveTime * moveSpeedMG * m_ScrollSpeedRate;
				}
				
			}else if(m_mapType == MapType.ROLLING){

				// ROLLER
				for (int i = 0; i < 2; i++) {
					// Rolling maps turn the first two field models about x at 6 degrees per second
					// times the rate.
					m_fieldModel[i].transform.Rotate(-Vector3.right * moveTime * 6.0f * m_ScrollSpeedRate);
				}
				
				for(int i=0; i < 2; i++){
					// 位置補正
					Transform modelT = m_fieldModel[i].transform;
					
					// A model whose x angle lies above 61 and below 300 degrees is snapped to the
					// other model's angle plus 60, which keeps the pair 60 degrees apart.
					if ( (60f + 1f) < modelT.eulerAngles.x ) {
						Vector3 rot = modelT.eulerAngles;
						if( rot.x < (360-60.0f)) {
							int prevIdx = i - 1;
							if (prevIdx < 0) {
								prevIdx = 1;
							}
							Vector3 prevModel = m_fieldModel[prevIdx].transform.localEulerAngles;
							prevModel.x += 60.0f;
							modelT.localRotation = Quaternion.Euler(prevModel);
						}
					}
				}
				
			} else {

				// EXE HARD STAIR
				float baseSpeed = STAIR_MOVE_SPEED;
				// Unlike on the straight track, the first speed entry multiplies the stair speed
				// instead of replacing it.
				if(_questData.fieldSpeedList != null){
					baseSpeed *= _questData.fieldSpeedList[0];
				}
				
				//回転＆移動
				for (int i = 0; i < m_fieldModel.Length; i++) {
					// Each stair piece sinks and turns about y every frame; the middle ground
					// turns at its own rate.
					Transform modelT = m_fieldModel[i].transform;
					modelT.localPosition += (Vector3.down) * moveTime * baseSpeed * m_ScrollSpeedRate;
					Vector3 angle = modelT.localRotation.eulerAngles;
					modelT.localRotation = Quaternion.Euler(angle + new Vector3(0, STAIR_MOVE_ROT * moveTime * m_ScrollSpeedRate, 0));
				}
				
				{
					// MG
					Vector3 angle = m_middleGround.transform.localRotation.eulerAngles;
					m_middleGround.transform.localRotation = Quaternion.Euler(
						angle +
						new Vector3(0, STAIR_MG_MOVE_ROT * moveTime * m_ScrollSpeedRate, 0));
				}
				
				for(int i=0; i < m_fieldModel.Length; i++){
					// 位置補正
					Transform modelT = m_fieldModel[i].transform;
					
					// A piece that drops below minus twice STAIR_HEIGHT is moved to one
					// STAIR_HEIGHT above the previous piece, with index 0 wrapping to the last.
					if ( modelT.localPosition.y < -(STAIR_HEIGHT * 2) ) {
						int prevIdx = i - 1;
						if (prevIdx < 0) {
							prevIdx = m_fieldModel.Length - 1;
						}
						m_fieldModel[i].transform.localPosition = new Vector3(0,
						                                    m_fieldModel[prevIdx].transform.localPosition.y + STAIR_HEIGHT,
						                                    0);
					}
				}
				
				
				
			}    
			
			// Except for upward movement, the battle camera's position gets WALK_RATE_Y times
			// sin(walkTimeNow) added each frame, with walkTimeNow read as radians.
			if (m_moveType != MoveType.UPPER && m_isCameraWalk) {
				walkTimeNow += Time.deltaTime * walkTimeRate;
				if (walkTimeNow >= 360f) {
					walkTimeNow = 360f - walkTimeNow;
				}
				EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform.position += Vector3.up*(WALK_RATE_Y* Mathf.Sin(walkTimeNow));
			}

		}
	}

	/// <summary>
	/// Forwards progress to the map manager only when it rises above the last value seen, so values
	/// are never repeated and decreases are ignored; prevProgress is updated even without a map
	/// manager.
	/// </summary>
	protected void SetProgressEffect(int progressNum)
	{
		if (this.prevProgress >= progressNum)
		{
			return;
		}
		this.prevProgress = progressNum;
		
		if (this.m_mapManager == null)
		{
			return;
		}
		this.m_mapManager.SearchAndSetObject(progressNum);
	}

	// ボス演出　テスト実装
	private void OnBossEncountTalkScript()
	{
		// Plays the boss presentation (twirl reset, vortex, effect and boss music) behind the same
		// co-op wait as OnBossEncount. Its delayed callback is empty, so no battle starts and
		// currentQuestStep stays as it was.
		if(EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			// 2P時　通信中なら戦闘に行かない
		    if ( !EL_Singleton<Coop2PManager>.GetInstance().CheckWithSendNoticeCurrentSync( Coop2PManager.State.SyncStartBattle ) )
            {
                EL_Singleton<Coop2PManager>.GetInstance().SetStateWithSendMember(Coop2PManager.State.SyncStartBattle);
				this.state_bk_coop2p = this.state;
				this.SetState(STATE_COOP2P_WAIT);
                return;
            }
		}


		isChanged = false;

		if (m_twirlFlag) {
			foreach(var twirl in m_twirlList){
				twirl.RequestResetAngle(2.0f);
			}
		}
		this.SetVortex(3.0f);
		this.SetBossEffect();

		StartCoroutine(WaitTimeSpawn(3.0f, () => {
		}));

		var soundManeger = EL_Singleton<SoundManager>.GetInstance();
		m_bgmPauseTime = soundManeger.GetCurrentBgmTime();
		m_IsPlayingIntro = soundManeger.IsIntroPlaying;


		//ボスBGM演出
		if (m_bossIntroBGM != SoundManager.BGM.Silent) {
			soundManeger.PlayBGMwithIntro(m_bossIntroBGM, m_bossBGM, m_bossIntroBGMLength);
		} else {
			soundManeger.PlayBgm(m_bossBGM);
		}


	}

	/// <summary>
	/// Starts the boss battle. In co-op, if not all members have reached the battle sync, it
	/// announces the sync, parks in STATE_COOP2P_WAIT and returns, and the wait case calls it again
	/// later; otherwise it closes the emote window. It then points currentQuestStep at the last
	/// step, shows the effect and the boss music, and after 3 seconds sets state 5 and starts the
	/// battle.
	/// </summary>
	private void OnBossEncount()
	{
		if(EL_Singleton<GameManager>.GetInstance().IsCoop2P())
        {
			//2P時　通信中なら戦闘に行かない
		    if ( !EL_Singleton<Coop2PManager>.GetInstance().CheckWithSendNoticeCurrentSync( Coop2PManager.State.SyncStartBattle ) )
            {
                EL_Singleton<Coop2PManager>.GetInstance().SetStateWithSendMember(Coop2PManager.State.SyncStartBattle);
				// The current state is saved so the wait case can restore it once every member is
				// synced.
				this.state_bk_coop2p = this.state;
				this.SetState(STATE_COOP2P_WAIT);
                return;
            }else{
				Coop2PUI coop2pUI = EL_Singleton<Coop2PManager>.GetInstance().GetCoop2PUI();
				coop2pUI.ForceCloseEmo(); // エモフキダメー
				coop2pUI.EnableEmoWindow(false);
			}		  
		}

		isChanged = false;

        QuestStepData stepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
        // The boss is taken to be the last entry of the step list.
        currentQuestStep = (QuestStep) stepData.questStepList[stepData.questStepList.Count - 1];


        if(m_twirlFlag){
            foreach(var twirl in m_twirlList){
                twirl.RequestResetAngle(2.0f);
            }
        }
		this.SetVortex(3.0f);
		this.SetBossEffect();

		// WaitForSeconds runs on scaled time, so this 3-second delay stretches or shrinks with
		// Time.timeScale.
		StartCoroutine(WaitTimeSpawn(3.0f, () => {
			state = 5;
			this.SetBattle();
		}));

		var soundManeger = EL_Singleton<SoundManager>.GetInstance();
		// The running BGM time and the intro flag are stored in fields before the boss music
		// replaces that BGM.
		m_bgmPauseTime = soundManeger.GetCurrentBgmTime();
		m_IsPlayingIntro = soundManeger.IsIntroPlaying;
		
		//ボスBGM演出
		if (m_bossIntroBGM != SoundManager.BGM.Silent) {
			// Any boss intro other than Silent plays before the loop; with Silent, only the loop
			// plays.
			soundManeger.PlayBGMwithIntro(m_bossIntroBGM, m_bossBGM, m_bossIntroBGMLength);
		} else {
			soundManeger.PlayBgm(m_bossBGM);
		}
	}

	/// <summary>
	/// Creates the boss encounter effect, draws it in the Field layer at render queue 4000
	/// including its children, and parents it to this object. It is then placed by one of three
	/// rules: at a map locator relative to the camera, in front of the camera, or at a fixed
	/// position.
	/// </summary>
	private void SetBossEffect(bool isDebug = false)
	{
		BOSS_EFFECT_TYPE type = BOSS_EFFECT_TYPE.UNDEFINED;
		bossEncountEffect = GenerateBossEffect(out type);

		//QueueとレイヤーをFIELD手前に設定
		var overrideRenderQueue = bossEncountEffect.AddComponent<OverrideRenderQueue>();
		overrideRenderQueue.IsRecursive = true;
		overrideRenderQueue.RenderQueue = 4000;
		Utils.SetLayerChildren(bossEncountEffect, "Field");

		Transform tf = bossEncountEffect.transform;
		tf.parent = this.transform;


		// Upward movement, or having a map manager, selects the camera-relative placement.
		if(m_moveType == MoveType.UPPER || HasMapManager) { // 亀登りだけは別計算　ただのカメラ依存といえます・・・

			//----------------------------------------------------------------------------------------------
			// カメラに気合を追従させるステージ用
			//----------------------------------------------------------------------------------------------
			var mapManager = this.MapManager;
			// The locator's local position is read as offsets along the camera's right, up and
			// forward axes; (1, 0, 10) puts the effect 1 unit to the right and 10 ahead of the
			// camera.
			if(mapManager != null && mapManager.HasBossLocater){

				// ロケータ数値を取得する
				var locater = mapManager.GetBossLocaterTransform();

				var camera = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform;

				var cameraRight = camera.TransformDirection(Vector3.right);
				var dirLeftRight = cameraRight.normalized;

				var cameraUp = camera.TransformDirection(Vector3.up);
				var dirTopBottom = cameraUp.normalized;

				var cameraForward = camera.TransformDirection(Vector3.forward);
				var dirFrontBack = cameraForward.normalized;
				// m_cameraOriginPos, one unit ahead of the camera, is where the 1-second eased
				// look tween below begins. OnBossLookCameraMoveUpdate then turns the camera from
				// there toward the effect.
				m_cameraOriginPos = camera.position + dirFrontBack;

				dirLeftRight *= locater.localPosition.x;
				dirTopBottom *= locater.localPosition.y;
				dirFrontBack *= locater.localPosition.z;

				// 気合出現ポイント XYは流用　Zは登場ポイントオフセットを考慮
				m_bossAppearPos = camera.position
					+ dirLeftRight
					+ dirTopBottom
					+ dirFrontBack;

				// 気合の発生位置をロケータに書かれているものに強制変更
				tf.position = m_bossAppearPos;
				tf.localRotation = camera.localRotation; // カメラを向いていく

				if (mapManager.IsOverWriteBossScale) {
					tf.localScale = locater.localScale;

					
					// The particle factor is the mean of the locator's x and y scale relative to
					// 0.5: a scale of (1, 1) gives r = 2, which doubles every particle's start
					// speed and size.
					float r  = (locater.localScale.x / 0.5f) + (locater.localScale.y / 0.5f);
					r /= 2;
					var array = bossEncountEffect.GetComponentsInChildren<ParticleSystem>(true);
					for (int i=0;i<array.Length;i++) {
						array[i].startSpeed *= r; 
						array[i].startSize  *= r; 
					}
				} else {
					tf.localScale = new Vector3(0.5f, 0.5f, 1.0f);
				}

				// 気合をカメラの横移動とシンクロ (but 軌道は手打ち)
				iTween.ValueTo(
					this.gameObject, iTween.Hash( 
					                             "from", 0.0f, 
					                             "to", 1.0f, 
					                             "time", 1.0f, 
					                             "onupdate", "OnBossLookCameraMoveUpdate",
					                             "oncomplete", "OnBossLookCameraMoveComplete",
												 "easetype", iTween.EaseType.easeInOutQuad
												 ) );


            }else{
				var camera = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform;

				// レース用
				var pos = new Vector3(0, -3, 5);
				// Without a locator, the effect sits 3 below and 5 ahead of the camera, or 13.5
				// ahead for non-old effects. The offset is rotated into camera space and raised by
				// 3.
				if (type != BOSS_EFFECT_TYPE.OLD_DEFAULT) {
					pos.z += 8.5f;
				}
				
				// 常にカメラの方向を向いて進む
				pos = camera.localRotation * pos;
				tf.position      = camera.position + pos + new Vector3(0, 3, 0);
				tf.localRotation = camera.localRotation; // これでよろし(°▽°)
				tf.localScale    = (type == BOSS_EFFECT_TYPE.OLD_DEFAULT) ? new Vector3(0.5f, 0.5f, 1.0f) : new Vector3(0.5f, 0.5f, 0.5f);
			}
		} else {
			// Without camera placement, the effect gets a fixed world position that depends only
			// on its type.
			if (type != BOSS_EFFECT_TYPE.OLD_DEFAULT) {
				bossEncountEffect.transform.position = new Vector3(0, -2f, 18.5f);	
			} else {
            	bossEncountEffect.transform.position = new Vector3(0, -2f, WALK_TIME_RATE);
			}
        }
	}

	/// <summary>
	/// Picks the effect source in this order. With no quest data or no asset name, it uses the new
	/// default resource if a map manager reports BossEffectVer 1, and the old one otherwise. With
	/// no bundle manager, or an asset that comes back null, it uses the new default; otherwise it
	/// uses the bundle asset. effectType reports which was chosen.
	/// </summary>
	private GameObject GenerateBossEffect(out BOSS_EFFECT_TYPE effectType)
	{
		QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		if (questData == null || questData.HasBossEffectAsset == false) {
			// アセット名がデータに記述ない時　旧式温存・バンドル
            if (this.HasMapManager && MapManager.BossEffectVer == 1) {
                effectType = BOSS_EFFECT_TYPE.NEW_DEFAULT;
				return (GameObject) GameObject.Instantiate(Resources.Load(PATH_BOSS_EFFECT_NEW));
            } else {
                effectType = BOSS_EFFECT_TYPE.OLD_DEFAULT;
				return (GameObject) GameObject.Instantiate(Resources.Load(PATH_BOSS_EFFECT_OLD));
            }
		}

		if (EL_Singleton<BattleBundleManager>.GetInstance() == null) {
            effectType = BOSS_EFFECT_TYPE.NEW_DEFAULT;
			return (GameObject) GameObject.Instantiate(Resources.Load(PATH_BOSS_EFFECT_NEW));
		}
		var navigatorModel = EL_Singleton<BattleBundleManager>.I.SearchAndInstantiateNaviFromResourceHolder(questData.GetBossEffectAssetName());

		// アセット名がデータに記述あるけど読めてない
		if(navigatorModel == null){
            effectType = BOSS_EFFECT_TYPE.NEW_DEFAULT;
			return (GameObject) GameObject.Instantiate(Resources.Load(PATH_BOSS_EFFECT_NEW));
		}

		// 正常に読めたのでアセット利用
        effectType = BOSS_EFFECT_TYPE.ASSET_BUNDLE;
		return navigatorModel;
	}

	/// <summary>
	/// Aims the battle camera at a point lerped from the origin toward the effect by ratio (0.5
	/// looks halfway), then turns the effect to match the camera's rotation.
	/// </summary>
	private void OnBossLookCameraMoveUpdate(float ratio)
	{
		// カメラLookAt移動もしちゃうよ
		var cameraTransform = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform;
		var lookTarget = Vector3.Lerp(m_cameraOriginPos, m_bossAppearPos, ratio);
		
		cameraTransform.LookAt(lookTarget, cameraTransform.TransformDirection(Vector3.up));

		if (bossEncountEffect != null) {
			bossEncountEffect.transform.localRotation = cameraTransform.localRotation;
		}
	}

	/// <summary>
	/// Applying ratio 1 at completion lands the camera exactly on the effect, whatever the last
	/// eased update was.
	/// </summary>
	private void OnBossLookCameraMoveComplete()
	{
		//ラスト動作
		OnBossLookCameraMoveUpdate(1);
	}

	/// <summary>
	/// Waits sec seconds, then invokes the handler if it is not null.
	/// </summary>
	System.Collections.IEnumerator WaitTimeSpawn(float sec,Action onCompleteHandle)
	{
		yield return new WaitForSeconds ( sec );
		if (onCompleteHandle != null) {
			onCompleteHandle();
		}
	}

	/*
	 * ナビ発言制御ルーチン
	 */
	public void UpdateNekoMessage()
	{
		// Runs every frame in state 2 and returns at once while the navigator is inactive.
		if (!m_isActiveNavigator) {
			return;
		}

		var questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();


		// dataコンテナ作成
		if (m_NaviInfoList == null) {
			// The four progress and message pairs are built once from the quest data and cached.
			m_NaviInfoList = new NaviInfo[] {
				new NaviInfo(questData.progressMsg1,questData.msg1),
				new NaviInfo(questData.progressMsg2,questData.msg2),
				new NaviInfo(questData.progressMsg3,questData.msg3),
				new NaviInfo(questData.progressMsg4,questData.msg4)
			};
		}

		// After the tutorial, picks the highest entry above m_lastUpdateNaviIndex whose progress
		// threshold has been reached and whose message is not empty. With m_lastUpdateNaviIndex 0,
		// progress 50 and thresholds 10, 30, 60, 90, entry 1 wins; entries skipped over are never
		// shown.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= Consts.TUTORIAL_ID.COMPLETE) {
            var idx = -1;
            for (var i=0;i<m_NaviInfoList.Length;i++) {
                if (i <= m_lastUpdateNaviIndex) { // 最終更新より古いものは見ない。
                    continue;
                }

				// 先の情報をコンテナ格納
				var info = m_NaviInfoList[i];
                if ((int)progress >= info.progress) {
					// もしconteinerのメッセージに有効なものがあったら…
					if (!string.IsNullOrEmpty(info.msg)) {
						idx = i;
					}
				}
			}

            if (idx >= 0) {
				// The shown message is stored so ResumeNekoMessage can show it again; the voice id
				// is the entry number counted from 1.
				EL_Singleton<PlayersStatus>.GetInstance().SetWizMessageDump(m_NaviInfoList[idx].msg);
				SetNekoMessageCore(m_NaviInfoList[idx].msg, idx+1);
				m_lastUpdateNaviIndex = idx;
            }
		} else { // クエストにより常に
        	// Before the tutorial is complete, every frame sends an empty message with the
        	// progress and quest id. This lets SetNekoMessageCore hide the navigator at the boss
        	// mark.
        	QuestData Q = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
			SetNekoMessageCore(string.Empty, 0, (int) progress, Q.id);
		}
	}

	/// <summary>
	/// Builds the navigator holder. An image key in the navigator asset list wins over an asset
	/// key, and either one is used only if the resource dictionary holds its nvg_ key; otherwise
	/// the Wiz prefab is used. It returns null when the navigator prefab lacks a NavigatorManager,
	/// and every kind is parented to this object at (0, -320, -10).
	/// </summary>
	private QuestManager.Navigator CreateNavigator()
	{
		QuestManager.Navigator Q = new QuestManager.Navigator();
		var nvgAssetList = m_questData.nvgAssetList;

		string jumpKey = string.Empty;
		string championKey = string.Empty;

		if (nvgAssetList != null && nvgAssetList.ContainsKey("image")) {
			jumpKey = "nvg_" + nvgAssetList["image"];
		} else if (nvgAssetList != null && nvgAssetList.ContainsKey("asset")) {
			championKey = "nvg_" + nvgAssetList["asset"];
		}

		var resHolderDict = EL_Singleton<GameManager>.GetInstance().GetResHolderDictNavigator();
		if (!string.IsNullOrEmpty(jumpKey) && resHolderDict != null && resHolderDict.ContainsKey(jumpKey) ) {

			// ジャンプ式ナビ
            Q.type = Navigator.Type.Special;
            Q.obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Neko/Navigator"));
            Q.obj.transform.parent = this.transform;
			Q.obj.transform.localPosition = new Vector3(0, -320, -10);

			// バンドル読み込み式
			var navigatorMgr = Q.obj.GetComponent<NavigatorManager>();
			if (navigatorMgr == null) {
				return null;
			}

			ResourceHolder resHolder = resHolderDict[jumpKey];

			navigatorMgr.SetBundleChara(resHolder.Resource);
			navigatorMgr.SetQuestData(m_questData);

       	} else if (!string.IsNullOrEmpty(championKey) && resHolderDict != null && resHolderDict.ContainsKey(championKey) ) {

			// 方向固定式ナビ
            Q.type = Navigator.Type.Special;
            Q.obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Neko/Navigator"));

			Q.obj.transform.parent = this.transform;
			Q.obj.transform.localPosition = new Vector3(0, -320, -10);

			var navigatorMgr = Q.obj.GetComponent<NavigatorManager>();
			if (navigatorMgr == null) {
				return null;
			}

			ResourceHolder resHolder = resHolderDict[championKey];

			// モデル読み込め 
			GameObject gameObject = navigatorMgr.SetBundleChara(resHolder.Resource);
			navigatorMgr.SetQuestData(m_questData);

			if (gameObject != null) {
				// モデルからアニメーターリアルタイム取得してアップデートに合わせます。
				// - 本体
				GameObject catObject = gameObject.FindChildWithAll("cat_fix", true);
				if (catObject != null) {
					catObject.AddComponent<NekoAnimationController>();
				}

				// - しっぽ
				GameObject tailObject = gameObject.FindChildWithAll("tail", true);
				if (tailObject != null) {
					tailObject.AddComponent<NekoTailAnimationController>();
				}

				// - 当たり判定
				tailObject = gameObject.FindChildWithAll("NekoHit", true);
				if (tailObject != null) {
					var btn = tailObject.AddComponent<EX2D_Button>();
					btn.CallBackClass   = catObject;
					btn.MethodToInvoke  = "OnNekoHit";
				}
			}

        } else {
            Q.type = Navigator.Type.Wiz;
            Q.obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Neko/Neko"));
			Q.obj.transform.parent = this.transform;
			Q.obj.transform.localPosition = new Vector3(0, -320, -10);
		}


        return Q;
	}

	/// <summary>
	/// Special navigators are destroyed directly and their reference is cleared; the Wiz kind is
	/// destroyed through NekoManager and keeps its obj reference.
	/// </summary>
	private void DestroyNavigator()
	{
		if (m_navigator == null || m_navigator.obj == null) {
            return;
        }

        switch (m_navigator.type) {
            case Navigator.Type.Special:
                UnityEngine.Object.Destroy(m_navigator.obj);
                m_navigator.obj = null;
                break;
            case Navigator.Type.Wiz:
                EL_Singleton<NekoManager>.GetInstance().NekoDestroy();
                break;
        }
	}

    /// <summary>
    /// Sends a message to whichever navigator kind is active. A questProgress at or above
    /// STATE_DEBUG_BOSS hides the navigator instead; the tutorial-complete path passes the default
    /// 0, so only the other path can trigger the hide.
    /// </summary>
    private void SetNekoMessageCore(string msg, int voiceId, int questProgress = 0, int id = 0)
    {

		if (questProgress >= STATE_DEBUG_BOSS) {
			HideNavigator();
			return;
		}

        if (m_navigator == null || m_navigator.obj == null) {
            return;
        }

        switch (m_navigator.type) {
            case Navigator.Type.Special:
                var navigatorMgr = m_navigator.obj.GetComponent<NavigatorManager>();
                if (navigatorMgr != null) {
                    navigatorMgr.SetMessage(msg, voiceId);
                }
                break;
            case Navigator.Type.Wiz:
                // ナビメッセージの表示
                EL_Singleton<NekoManager>.GetInstance().setNekoMessage(msg, questProgress, id);
                break;
        }
    }

    // 逃げるが押されたとき
    public void ResumeNekoMessage()
    {
        if (m_navigator == null || m_navigator.obj == null) {
            return;
        }
		// Shows the message stored by UpdateNekoMessage again, after passing it through
		// Utils.ReplaceReturnCodeToLocal, with voice id -1.
		string msg = Utils.ReplaceReturnCodeToLocal(EL_Singleton<PlayersStatus>.GetInstance().GetWizMessageDump());
        SetNekoMessageCore(msg, -1);
    }
}
