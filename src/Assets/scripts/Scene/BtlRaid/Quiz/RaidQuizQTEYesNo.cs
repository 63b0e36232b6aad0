/*
 * Runs a timed co-op yes/no (maru/batu) quiz inside a raid battle as a state machine that
 * Func_Main steps once per frame. RequestMain stores the effect thresholds and score deltas, hooks
 * the web socket handler for other members' answers, and starts the sequence. Play moves from the
 * sync wait and window display into repeated question and answer rounds until time runs out, then
 * through a final-answer sync and the result effects. Each answer changes the player's own score,
 * sends it, and updates the own badge, while incoming packets update the other members' badges.
 * The sum of live scores, measured against per-person thresholds, picks the enemy motion index 0,
 * 1 or 2.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// レイドイベントクイズバトル画面で演出を行うクラス
/// </summary>
[SerializeField]
public class RaidQuizQTEYesNo : RaidQuizQTEBase
{
	/// <summary>
	/// Each value is cast to int and stored in GameState, and Func_Main switches on it; None has no
	/// case and does nothing.
	/// </summary>
	public enum ActionState
	{
		None = 0,		// なにもしていない
		SyncWait,		// クイズ同期待ち
		Init,			// 初期化
		DisplayWindow,	// 演出の表示
		StartQuiz,		// クイズ開始
		Answer,			// 回答待機中
		Correct,		// 正解エフェクト中
		InCorrect,		// 不正解エフェクト中  
		NextQuiz,		// 次のクイズ
		ButtonResetWait,		// ボタン位置初期化演出待ち
		AnswerTimeUp,	// 回答不可時間突入
		SyncFinalAnswer,	// 最終結果同期待ち
		PrepareResult,	// 結果表示中演出の準備中
		Adjust,			//結果に応じた演出の調整中
		Post,			// 演出の終了
		WaitingShowWindow,	// 表示演出待ち
	}

	/// <summary>
	/// These are the values m_selectButtonId takes. They are compared with the integer parsed from
	/// the quiz answer, and 0 means nothing is selected.
	/// </summary>
	private const int MARU_ID = 1;
	private const int BATU_ID = 2;
	private const float CORRECT_TIME = 1.0f/5.0f;
	private const float INCORRECT_TIME = 1.0f/5.0f;
	
	/// <summary>
	/// The effect length is divided by the playback speed, so each correct or incorrect effect
	/// waits 1.0 / 2.0 = 0.5 s of unscaled time.
	/// </summary>
	private const float DEFAULT_CORRECT_ANIMTION_TIME = 1.0f;
	private const float DEFAULT_ANIMTION_TIMESCALE = 2.0f;

	private const float MOVE_BUTTON_TIME = 0.1f;
	private const float COLOR_BUTTON_TIME = 0.1f;
	private const float RESET_BUTTON_TIME = 0.1f;
	
	[SerializeField]
	private GameObject m_MemberListRoot;
	[SerializeField]
	private exSpriteBorder m_maruButtonSprite;
	[SerializeField]
	private exSprite m_maruButtonMarkSprite;
	[SerializeField]
	private exSprite m_maruButtonHighLightSprite;
	[SerializeField]
	private BoxCollider m_maruButtonCollider;
	[SerializeField]
	private exSpriteBorder m_batuButtonSprite;
	[SerializeField]
	private exSprite m_batuButtonMarkSprite;
	[SerializeField]
	private exSprite m_batuButtonHighLightSprite;
	[SerializeField]
	private BoxCollider m_batuButtonCollider;
	private GameObject m_tempCenterButtonObj;

	/// <summary>
	/// Five slots. Index i of RaidManager's member list picks the slot, so a member skipped for
	/// possibleAnswer leaves its slot empty.
	/// </summary>
	private readonly Vector3[] MEMBER_ICON_POSITION = new Vector3[]{
		new Vector3( -206,275,0),
		new Vector3(-136,275,0),
		new Vector3( -66,275,0),
		new Vector3(   4,275,0),
		new Vector3(  74,275,0)};

	/// <summary>
	/// Advanced by SetupNextQuiz and wrapped back to 0 after the last question.
	/// </summary>
	private int m_nowQuizIndex = 0;
	/// <summary>
	/// 0 until OnPressedAnswer records a press, and set back to 0 by Reset.
	/// </summary>
	private int m_selectButtonId = 0;

	private Vector3 m_defaultMaruButtonPos;
	private Vector3 m_defaultBatuButtonPos;
	
	[HideInInspector]
	public int middleThresholdPerPerson = 0;		//中演出閾値(人別)
	[HideInInspector]
	public int bigThresholdPerPerson = 0;			//大演出閾値(人別)
	/// <summary>
	/// Starts at 1, so the first UpdateEnemyMotion sends a request only if the computed index is
	/// not 1.
	/// </summary>
	private int m_prevRequestAnimIndex = MARU_ID;		//前回のリクエストに使ったアニメーション
	/// <summary>
	/// The player's running score, kept at 0 or above by UpdateAnswerResult and sent in every
	/// answer packet.
	/// </summary>
	private int m_currentCorrectParam = 0;			//自分の正解値
	private int m_correctAddParam = 0;				//正解時の加算値
	private int m_incorrectAddParam = 0;			//不正解時の減算値
	
	private List<QuizData> m_quizDataList = new List<QuizData>();
	
	private List<RaidQuizYesNoMemberItem> m_memberItem = new List<RaidQuizYesNoMemberItem>();
	private RaidBattleParty m_raidParty;

	//=====================================================
	public RaidQuizQTEYesNo()
	{
	}

	/// <summary>
	/// Clearing the socket callback stops later quiz packets from reaching this destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		if (m_raidSound != null)
		{
			UnityEngine.Object.Destroy(m_raidSound.gameObject);
			m_raidSound = null;
		}
		RaidWebSocket rws = RaidManager.I.GetWebSocket();
		if (rws != null)
		{
			rws.OnRaidQuizYesNoData = null;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	//=====================================================
	/**
	 * リクエスト登録メイン.
	 */
	public void RequestMain(Enemy enemy, Enemy[] otherEnemys, float slowStartTime, float slowRate, int timeLimit, int quizIndex, bool isChangeBgmPitch, bool isValidPostEffect, bool isEnableIdleMotion,int middlePerPerson,int bigPerPerson, int correctParam, int incorrectParam)
	{
		base.RequestMain(enemy,otherEnemys, slowStartTime, slowRate, timeLimit, quizIndex, isChangeBgmPitch, isValidPostEffect, isEnableIdleMotion);

		// Records the buttons' layout positions before any tween moves them, so they can be
		// restored after each round.
		InitializeDispObject();
		
		middleThresholdPerPerson = middlePerPerson;						//中演出閾値(人別)
		bigThresholdPerPerson = bigPerPerson;							//大演出閾値(人別)
		m_correctAddParam = correctParam;								//正解時の加算値
		m_incorrectAddParam = incorrectParam;							//不正解時の減算値

		// From here on, each yes/no packet from other members goes to OnReceiveYesNoAnswerData.
		RaidWebSocket rws = RaidManager.I.GetWebSocket();
		if (rws != null)
		{
			rws.OnRaidQuizYesNoData = OnReceiveYesNoAnswerData;
		}
		m_raidParty = QuizManager.GetInstance().raidPartyManager;

		RequestFunction(1);
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void Func_Main()
	{
		RaidManager raidManager = RaidManager.I;
		
		QuizManager manager = QuizManager.GetInstance();
		if(manager != null)
		{
			// Runs every frame, so members who lose answer eligibility are marked logged out as
			// soon as the manager reports it.
			manager.CheckLogoutStatusForCoopQuiz();
			UpdateMemberLogOut();
		}
		
		//計算が行われている場合
		if(GameState == (int)ActionState.Answer ||
			GameState == (int)ActionState.Correct ||
			GameState == (int)ActionState.InCorrect ||
			GameState == (int)ActionState.ButtonResetWait ||
			GameState == (int)ActionState.NextQuiz)
		{
			// The quiz clock advances only in these answering states, and it keeps running through
			// the button reset animation between questions.
			UpdateQuizTime();
		}
		/**
		 * ゲーム進行.
		 */
		switch ((ActionState)GameState)
		{
			case ActionState.SyncWait:		// 同期待ち.
				// Unscaled time keeps this countdown independent of the slow motion that
				// SetupDeltaRate applies later. The wait ends either on timeout or once
				// CheckSyncStartQuiz passes, and both paths reset the sync list.
				m_sceneEffectTimer -= Time.unscaledDeltaTime;
				if (m_sceneEffectTimer <= 0.0f)
				{
					RaidManager.I.ResetStartQteSyncList();
					ForwardState();
				}
				else if (CheckSyncStartQuiz())
				{
					RaidManager.I.ResetStartQteSyncList();
					ForwardState();
				}
				break;
			case ActionState.Init:			// 初期化.
			{
				HideDeck();
				InvokeUIEffectSpQuizStartLabel();
				
				m_raidEnemy.RequestActionSpAtkStart(true);
				RequestActionOtherEnemysSpAtkStart();
				m_sceneEffectTimer = m_slowStartTime;
				ForwardState();
				break;
			}
			case ActionState.DisplayWindow:	// クイズ画面の表示中
				m_sceneEffectTimer -= Time.deltaTime;
				if (m_sceneEffectTimer <= 0.0f)
				{
					// Even after the timer expires, the window waits for the enemy's start motion
					// to finish.
					if (m_raidEnemy.IsPlayingSpAtkStartYesNoEnemyMotion())
					{
						break;
					}
					m_raidParty.PrepareAttackMotionForQTE();

					m_seHandleSlow = m_raidSound.PlaySE(SoundManager.SE.RaidQuizSlow,false,0.0f);
					
					//BGMのボリュームを落とす.
					m_raidSound.ChangeBgmVolume(0.2f,3.0f);
					
					if(m_isChangeBgmPitch)
					{
						m_raidSound.ChangeBgmPitch(BGM_CHANGE_PITCH_VALUE, 1.2f);
					}
					SetupDeltaRate(m_slowRate);
					AttachCustomBlur();
					
					//メンバー情報更新
					InitializeMemberArea();
					
					m_uiPanel.SetActive(true);
					m_window.SetActive(true);
					m_MemberListRoot.SetActive(true);
					m_animPanel.Play("In");
					// The time limit is loaded just before the first question, so UpdateQuizTime
					// starts counting from it in the Answer state.
					m_currentTime = m_timeLimit;
					ForwardState();
				}
				break;
			
			case ActionState.StartQuiz:
				// The first question appears only after the "In" panel animation ends. Later
				// rounds come back here from NextQuiz and normally pass straight through.
				if (m_animPanel.IsPlaying("In") == true)
				{
					break;
				}
				TimeScaleController.I.UpdateSetting(false);
				PlayQuestionTextAnimation();
				ForwardState();
				break;
			case ActionState.Answer:
				PlayCountDownSE();
				// Time-up is checked before any press. A press in a frame where time has run out
				// is therefore never judged.
				if (CheckTimeUp())
				{
					SetState((int)ActionState.AnswerTimeUp);
				}
				else
				{
					ValidateScreenGrayOut(1.0f);
					//回答されたらアニメーションを開始.
					if (m_selectButtonId != 0)
					{
						if (CheckCorrectStatus())
						{
							//正解演出
							PlayCollect();
						}
						else
						{
							PlayIncorrect();
						}
					}
					UpdateEnemyMotion();
				}
				break;
			case ActionState.Correct:
				// After the 0.5 s effect, the buttons either reset and wait for the tween callback
				// that leads to NextQuiz, or the quiz moves to time-up.
				m_sceneEffectTimer -= Time.unscaledDeltaTime;
				if (m_sceneEffectTimer < 0.0f)
				{
					if (!CheckTimeUp())
					{
						RequestCorrectButtonResetAnim();
						SetState((int)ActionState.ButtonResetWait);
					}
					else
					{
						SetState((int)ActionState.AnswerTimeUp);
					}
				}
				break;
			case ActionState.InCorrect:
				m_sceneEffectTimer -= Time.unscaledDeltaTime;
				if (m_sceneEffectTimer < 0.0f)
				{
					if (!CheckTimeUp())
					{
						RequestIncorrectButtonResetAnim();
						SetState((int)ActionState.ButtonResetWait);
					}
					else
					{
						
						SetState((int)ActionState.AnswerTimeUp);
					}
				}
				break;
			case ActionState.NextQuiz:
				// Advances the index, clears the buttons, and shows the next question text before
				// answering reopens.
				SetupNextQuiz();
				SetState((int)ActionState.StartQuiz);
				break;
			// OnCompleteResetAnim moves the state on once the buttons have grown back.
			case ActionState.ButtonResetWait:
				//ここでは何もしない
				break;
			case ActionState.AnswerTimeUp:
				m_sceneEffectTimer -= Time.unscaledDeltaTime;
				if (m_sceneEffectTimer < 0.0f)
				{
					//終了時にもう一度プレイヤー行動を更新（WSで降ってきたものでセットされてる可能性があるので）
					UpdateMemberLogOut();
					// Sends this player's final score once and marks the own badge as final, which
					// CheckReceiveMemberFinalAnswer needs.
					UpdateAnswerResultFinal();

					m_raidSound.StopSE(m_seHandleLoopCountDown);
					m_raidSound.StopSE(m_seHandleLoopSlowBass);
					
					SetState((int)ActionState.SyncFinalAnswer);
				}
				break;
			case ActionState.SyncFinalAnswer:
				// The timer is already below zero when arriving from AnswerTimeUp, so this exits
				// on the first frame that every live member's final answer is in.
				if (CheckReceiveMemberFinalAnswer())
				{
					m_sceneEffectTimer -= Time.deltaTime;
					if (m_sceneEffectTimer <= 0.0f)
					{
						TimeScaleController.I.UpdateSetting(true);
						ValidateScreenGrayOut(1.0f);
						
						m_raidSound.ResumeBgmVolume(1.0f);
						m_raidSound.ChangeBgmPitch(1.0f, 0.0f);
						m_animPanel.Play("Out");
						// After 0.5 s, PrepareResult restores normal speed and removes the blur.
						m_sceneEffectTimer = 0.5f;
						ForwardState();
					}
				}
				break;
			case ActionState.PrepareResult:
				m_sceneEffectTimer -= Time.deltaTime;
				if (m_sceneEffectTimer <= 0.0f)
				{
					SetupDeltaRate(1.0f);
					DetachCustomBlur();
					ForwardState();
				}
				break;
			case ActionState.Adjust:
				if (m_raidEnemy.IsPlayingSpAtkStartAnimation())
				{
					break;
				}
				// The result motion uses the team score after all final answers have arrived.
				RequestCorrectMotion();
				
				ForwardState();
				break;
			case ActionState.Post:
				if (m_animPanel.IsPlaying("Out") == true)
				{
					break;
				}
				// Post waits for the "Out" panel, the answer effect, and the enemy's post motion,
				// in that order, before ending the party attack motions.
				if (IsPlayingAnswerEffect())
				{
					break;
				}
				if (m_raidEnemy.IsPlayingPostSpAtkYesNoEnemyMotion())
				{
					break;
				}
				m_raidParty.EndAttackMotionForQTE();

				if (m_isEnableIdleMotion)
				{
					m_raidEnemy.PlayAnimation(RaidBaseCharacter.AnimationType.Idle);
					RequestOtherEnemysPlayAnimation(RaidBaseCharacter.AnimationType.Idle);
				}
				ShowDeck(m_backupDeckPosition.y, 0.2f, "OnCompleteShowDeck");
				m_window.SetActive(false);
				raidManager.ResetStartQteSyncList();
				ForwardState();
				break;
			case ActionState.WaitingShowWindow:
				if (m_isShowAnswerWindow)
				{
					FinishFunction();
				}
				break;

			default:
				break;
		}
	}
	//=====================================================
	//正解・不正解判定.
	protected override bool CheckCorrectStatus()
	{
		return IsCorrect();
	}
	//=====================================================
	protected override void SetupQuizData()
	{
		// Each text has "@@" turned into a line break, and the list is shuffled afterwards.
		// Entries are appended, so calling this again adds the same questions a second time.
		ArrayList coopYesNoQuizDataList = GameManager.I.GetCoopYesNoQuizDataList();

		for (int i = 0; i < coopYesNoQuizDataList.Count; ++i)
		{
			QuizData data = (QuizData)coopYesNoQuizDataList[i];
			// サーバではＯｒ区切りで改行する文字を変換して送信しているので、戻して表示する
			data.text = data.text.Replace("@@", "\n");
			m_quizDataList.Add(data);
		}
		ShuffleQuizList();
	}

	protected override void InitializeDispObject()
	{
		base.InitializeDispObject();
		
		Vector3 maruPos = m_maruButtonSprite.transform.localPosition;
		// Copied so that OnCompleteButtonResetAnim can put the buttons back after MoveTo slides
		// them.
		m_defaultMaruButtonPos = new Vector3(maruPos.x,maruPos.y,maruPos.z);
		Vector3 batuPos = m_batuButtonSprite.transform.localPosition;
		m_defaultBatuButtonPos = new Vector3(batuPos.x,batuPos.y,batuPos.z);
	}

	//=====================================================
	//ボタンリセット用（マルバツ共通）
	private void Reset()
	{
		// Clearing the selection here is what lets the next round accept a new press.
		m_selectButtonId = 0;
		m_questionText.Text = string.Empty;
		
		SetMaruButtonColor(Color.white);
		SetBatuButtonColor(Color.white);
	}
	//=====================================================
	//問題文アニメーション再生.
	protected override void PlayQuestionTextAnimation()
	{
		QuizData data = GetNowQuizData();

		if (data != null)
		{
			m_questionText.Text = data.text.Replace("@@", "\n");
		}
	}

	//正解値に応じて背景演出を更新
	private void UpdateEnemyMotion()
	{
		// A change is requested only when the index differs from the last request, not every
		// frame.
		int target = CalcCurrentCorrectParam();
		if (m_prevRequestAnimIndex != target)
		{
			m_raidEnemy.RequestActionChangeSpAttackLoopYesNoMotion(target, true);
		}
		m_prevRequestAnimIndex = target;
	}

	private void RequestCorrectMotion()
	{
		int target = CalcCurrentCorrectParam();
		m_raidEnemy.RequestActionSpAtkYesNoCorrect(target, true);
	}

	/// <summary>
	/// Logged-out and null badges are skipped. Example: 3 live members with middle 10, big 20 and a
	/// score sum of 35 give 60 &gt; 35 and 30 ≤ 35, so the result is 1. With no live members, 0 ≤ 0
	/// gives 2.
	/// </summary>
	private int CalcCurrentCorrectParam()
	{
		int motionIndex = 0;
		int teamParam = 0;
		int memberNum = 0;
		foreach (RaidQuizYesNoMemberItem member in m_memberItem)
		{
			if (member == null)
			{
				continue;
			}
			if (member.isLogOut)
			{
				continue;
			}
			memberNum++;
			//解答数値の集計
			teamParam += member.internalParam;
		}
		//ゲージの累計値からアニメーションインデックスを決定.
		if (bigThresholdPerPerson * memberNum <= teamParam)
		{
			motionIndex = 2;
		}
		else if (middleThresholdPerPerson * memberNum <= teamParam)
		{
			motionIndex = 1;
		}
		return motionIndex;
	}

	//=====================================================
	//メンバーエリアの初期化
	private void InitializeMemberArea()
	{
		List<RaidManager.RaidMemberCtrlData> memberDataList = RaidManager.I.MemberDataList;
		//プレハブ読み込み
		UnityEngine.Object prefab = Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidQuizYesNoMemberItem");
		
		
		//メンバー分のアイコンを生成
		for (int i=0; i<memberDataList.Count; ++i)
		{
			// Only members with possibleAnswer get a badge, and isMe marks which badge belongs to
			// the player.
			if (memberDataList[i] == null || !memberDataList[i].possibleAnswer)
			{
				continue;
			}
			
			GameObject memberObj = (GameObject)UnityEngine.Object.Instantiate(prefab);
			Transform t = memberObj.transform;
			t.parent = m_MemberListRoot.transform;
			t.localPosition = MEMBER_ICON_POSITION[i];
			RaidQuizYesNoMemberItem memberItem = memberObj.GetComponent<RaidQuizYesNoMemberItem>();
			if (memberItem != null)
			{
				memberItem.Initialize(memberDataList[i].memberID, memberDataList[i].isMe);
				m_memberItem.Add(memberItem);
			}
		}
	}
	//=====================================================
	//他メンバーの表示更新.
	private void UpdateMemberIcon(long memberId ,int param ,bool isCorrect ,bool _isFinalAnswered ,bool isLogOut = false)
	{
		// The own badge is skipped, and only the first badge with a matching id is updated. A
		// correct answer from a member who is not logging out also starts that member's avatar
		// attack.
		foreach (RaidQuizYesNoMemberItem member in m_memberItem)
		{
			if (member.isOwn)
			{
				continue;
			}
			
			if (member.memberId == memberId)
			{
				if(isCorrect && isLogOut == false)
				{
					RequestAvatorAttackMotion(memberId);
				}
				
				member.UpdateParam(param, isCorrect, _isFinalAnswered, isLogOut);
				break;
			}
		}
	}
	//=====================================================
	//自分の表示更新.
	private void UpdateOwnIcon(int param, bool iscorrect, bool isFinalAnswered, bool ignoreCorrect = false)
	{
		foreach (RaidQuizYesNoMemberItem member in m_memberItem)
		{
			if (!member.isOwn)
			{
				continue;
			}
			// ignoreCorrect sends the update through UpdateParam, which records the final flag and
			// writes the exact score. Otherwise UpdateOwnParam only moves the score and plays an
			// effect.
			if(ignoreCorrect)
			{
				member.UpdateParam(param, true, isFinalAnswered, false);
			}
			else
			{
				member.UpdateOwnParam(param, iscorrect);
			}
			break;
		}
	}

	private void RequestAvatorAttackMotion(long memberId)
	{
		int attackIndex = CalcCurrentCorrectParam();
		// The attack target locator is chosen by the current team motion index.
		Transform t = m_raidEnemy.GetQTETargetLocatorPosition(attackIndex);
		if (t != null)
		{
			m_raidParty.RequestAttackMotionForQTE(memberId, t.position);
		}
	}

	protected override void InvokeUIEffectCorrect()
	{
		// Correct is set before the base call runs.
		SetState((int)ActionState.Correct);
		base.InvokeUIEffectCorrect();
	}

	private void RequestCorrectButtonResetAnim()
	{
		// Only the button moved to the centre is shrunk. Its completion calls
		// OnCompleteButtonResetAnim, which puts both buttons back in place.
		if (m_tempCenterButtonObj != null)
		{
			iTween.Stop(m_tempCenterButtonObj);
			iTween.ScaleTo(m_tempCenterButtonObj,
				iTween.Hash("y", 0.0f,
					"time",RESET_BUTTON_TIME,
					"easeType",iTween.EaseType.easeInQuad,
					"oncomplete", "OnCompleteButtonResetAnim",
					"oncompletetarget", gameObject,
					"absoluteapply", true,
					"absolutecomplete", true));
		}
	}
	
	private void RequestIncorrectButtonResetAnim()
	{
		// Both buttons shrink, but only the maru tween carries the completion callback, so the
		// reset runs once.
		iTween.Stop(m_maruButtonSprite.gameObject);
		iTween.ScaleTo(m_maruButtonSprite.gameObject,
		               iTween.Hash(
							"y", 0.0f,
							"time", RESET_BUTTON_TIME,
							"easeType",iTween.EaseType.easeInQuad,
							"oncomplete", "OnCompleteButtonResetAnim",
							"oncompletetarget", gameObject,
							"absoluteapply", true,
							"absolutecomplete", true));
		iTween.Stop(m_batuButtonSprite.gameObject);
		iTween.ScaleTo(m_batuButtonSprite.gameObject,
		               iTween.Hash(
							"y", 0.0f,
							"time", RESET_BUTTON_TIME,
							"easeType",iTween.EaseType.easeInQuad,
							"absoluteapply", true));
	}

	private void OnCompleteButtonResetAnim()
	{
		// Positions are restored and the y scale is set to 0 before both buttons grow back. Only
		// maru's tween then calls OnCompleteResetAnim.
		Reset();
		
		//ボタン位置・スケール戻し
		
		m_maruButtonSprite.transform.localPosition = m_defaultMaruButtonPos;
		m_batuButtonSprite.transform.localPosition = m_defaultBatuButtonPos;
		m_maruButtonSprite.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
		m_batuButtonSprite.transform.localScale = new Vector3(1.0f,0.0f,1.0f);
		//表示演出
		iTween.Stop(m_maruButtonSprite.gameObject);
		iTween.ScaleTo(m_maruButtonSprite.gameObject,
		               iTween.Hash("y",1.0f,
						"time",RESET_BUTTON_TIME,
						"easeType",iTween.EaseType.easeInQuad,
						"oncomplete", "OnCompleteResetAnim",
						"oncompletetarget", gameObject,
						"absoluteapply", true,
						"absolutecomplete", true));
		iTween.Stop(m_batuButtonSprite.gameObject);
		iTween.ScaleTo(m_batuButtonSprite.gameObject,
		               iTween.Hash("y",1.0f,
						"time",RESET_BUTTON_TIME,
						"easeType",iTween.EaseType.easeInQuad,
						"absoluteapply", true));
	}
	private void OnCompleteResetAnim()
	{
		SetState((int)ActionState.NextQuiz);
	}
	
	//回答状況更新
	protected void UpdateAnswerResult(bool isCorrect)
	{
		// The incorrect value is added, not subtracted. Example: a score of 2 with an incorrect
		// value of -3 gives -1, which is clamped to 0. A score of 5 with a correct value of 3
		// gives 8.
		int modifyParam = m_incorrectAddParam;
		if (isCorrect)
		{
			modifyParam = m_correctAddParam;
		}
		
		m_currentCorrectParam += modifyParam;
		if (m_currentCorrectParam < 0)
		{
			m_currentCorrectParam = 0;
		}
		SendAnswerPacket(m_currentCorrectParam, isCorrect);
		UpdateOwnIcon(m_currentCorrectParam, isCorrect, false);
	}

	//回答状況更新（最終）
	protected void UpdateAnswerResultFinal()
	{
		// The final packet carries isCorrect false together with the final flag.
		SendAnswerPacket(m_currentCorrectParam, false, true);
		UpdateOwnIcon(m_currentCorrectParam, true, true, true);
	}

	protected void SendAnswerPacket(int _currentParam, bool isCorrect, bool isFinalAnswer = false)
	{
		RaidWebSocket webSocket = RaidManager.I.GetWebSocket();
		if (webSocket != null)
		{
			long myID = RaidManager.I.GetWebSocket().GetMyID();
			webSocket.SendQuizYesNoAnser(_currentParam, isCorrect, myID, isFinalAnswer);
		}
	}
	//=====================================================
	private void OnReceiveYesNoAnswerData(RaidWebSocket.CommonData common, RaidQuizYesNoData data)
	{
		// The packet flags are integers, and 1 counts as true.
		UpdateMemberIcon(data.memberId, data.correctParam, (data.isCorrect == 1 ), (data.finishFlag == 1));
		
	}


	//ログアウトチェック
	private void UpdateMemberLogOut()
	{
		List<RaidManager.RaidMemberCtrlData> memberDataList = RaidManager.I.MemberDataList;
		foreach(RaidManager.RaidMemberCtrlData memberData in memberDataList)
		{
			if (memberData == null)
			{
				continue;
			}
			// Members who cannot answer have their attack motion ended and are marked logged out
			// with a final score of 0. The true isCorrect together with the final flag makes the
			// badge update without an effect.
			if (!memberData.possibleAnswer)
			{
				//同時解答可能メンバー以外は、強制ログアウト.
				m_raidParty.EndAttackMotionForQTEForMember(memberData.memberID);
				UpdateMemberIcon(memberData.memberID, 0, true, true, true);		//ログアウト中はisCorrectはtrueにしておき、アニメーションを行わない
			}
		}
	}

	protected override bool CheckReceiveMemberFinalAnswer()
	{
		// Null and logged-out badges are ignored. An empty badge list, or one where every member
		// has logged out, returns true.
		foreach (RaidQuizYesNoMemberItem member in m_memberItem)
		{
			if (member == null)
			{
				continue;
			}
			
			if (member.isLogOut)
			{
				continue;
			}
			
			//最終結果を受け取ったか
			if (!member.isFianlAnsered)
			{
				return false;
			}
		}
		
		return true;
	}
	
	
	//=====================================================
	//====== 問題文制御用 ================================
	/// <summary>
	/// クイズリストをシャッフルする
	/// </summary>
	public void ShuffleQuizList()
	{
		if (m_quizDataList == null || m_quizDataList.Count == 0)
		{
			return;
		}

		Utils.ShuffleList<QuizData>(m_quizDataList);
	}

	/// <summary>
	/// 現在の問題データを取得
	/// </summary>
	/// <returns></returns>
	private QuizData GetNowQuizData()
	{
		QuizData retData = null;

		// Returns null when the index is past the end, including when the list is empty.
		if (m_quizDataList != null && m_nowQuizIndex < m_quizDataList.Count)
		{
			retData = m_quizDataList[m_nowQuizIndex];
		}

		return retData;
	}
	/// <summary>
	/// 次の問題の情報をセットアップする
	/// </summary>
	private void SetupNextQuiz()
	{
		// Questions repeat in the same shuffled order once the list is used up.
		m_nowQuizIndex++;
		if (m_nowQuizIndex >= m_quizDataList.Count)
		{
			m_nowQuizIndex = 0;
		}
		Reset();
		PlayQuestionTextAnimation();
	}

	/// <summary>
	/// ボタンが正解か
	/// </summary>
	private bool IsCorrect()
	{
		if (m_selectButtonId == GetCorrectId())
		{
			return true;
		}
		return false;
	}

	private int GetCorrectId()
	{
		// -1 never equals 1 or 2, so a missing question or a non-numeric answer makes every press
		// incorrect.
		int correctId = -1;
		QuizData data = GetNowQuizData();
		
		if (data == null)
		{
			return correctId;
		}
		if (!int.TryParse(data.answer[0], out correctId))
		{
			correctId = -1;
		}
		return correctId;
	}
	//=====================================================
	//=========== ボタン押下時処理 =======================
	private void OnPressedAnswer(EX2D_Button _button)
	{
		// Presses outside the Answer state are ignored, and an unknown button name leaves the
		// selection unchanged.
		if (GameState != (int)ActionState.Answer)
		{
			return;
		}
		switch (_button.name)
		{
			case "ButtonMaru":
				m_selectButtonId = MARU_ID;
				break;
			case "ButtonBatu":
				m_selectButtonId = BATU_ID;
				break;
			default:
				break;
		}
		
	}

	//=====================================================
	//======================= カチカチー ===================
	private void PlayCollect()
	{
		//回答状況更新
		UpdateAnswerResult(true);
		
		// The chosen button starts moving before the effect and sound begin.
		RequestCorrectMoveButtonAnim();
		
		m_effectCorrect.SetActive(true);
		m_effectCorrect.animation.Stop();
		
		float currentAnimSpeed = DEFAULT_ANIMTION_TIMESCALE;
		
		foreach(AnimationState state in m_effectCorrect.animation)
		{
			state.speed = currentAnimSpeed;
		}
		
		m_effectCorrect.animation.Play();
		//正解効果音.
		SoundManager.I.PlaySE(SoundManager.SE.OK_1);
		SetState((int)ActionState.Correct);
		// The result is 1.0 / 2.0 = 0.5 s, counted down in the Correct state.
		m_sceneEffectTimer = (DEFAULT_CORRECT_ANIMTION_TIME / currentAnimSpeed);
	}
	
	//=====================================================
	//======================= ブッブ ==================
	private void PlayIncorrect()
	{
		//回答状況更新
		UpdateAnswerResult(false);
		
		RequestIncorrectButtonAnim();
		
		m_effectIncorrect.SetActive(true);
		m_effectIncorrect.animation.Stop();
		
		float currentAnimSpeed = DEFAULT_ANIMTION_TIMESCALE;
		
		foreach(AnimationState state in m_effectIncorrect.animation)
		{
			state.speed = currentAnimSpeed;
		}
		
		m_effectIncorrect.animation.Play();
		//不正解効果音.
		SoundManager.I.PlaySE(SoundManager.SE.NG);
		
		SetState((int)ActionState.InCorrect);
		m_sceneEffectTimer = (DEFAULT_CORRECT_ANIMTION_TIME / currentAnimSpeed);
	}
	
	//=====================================================
	//演出リクエスト
	private void RequestIncorrectButtonAnim()
	{
		SetColorTween();
	}
	//カラーTween
	private void SetColorTween()
	{
		iTween.Stop(m_maruButtonSprite.gameObject);
		iTween.Stop(m_batuButtonSprite.gameObject);
		
		// Drives a value from 0 to 1 over 0.1 s and calls OnUpdateColorButton by name on this
		// object for each step.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f,
    		"onupdate", "OnUpdateColorButton",
			"time", COLOR_BUTTON_TIME, "easeType", iTween.EaseType.easeInQuad));
	}
	
	private void RequestCorrectMoveButtonAnim()
	{
		// With no selection neither button moves, and m_tempCenterButtonObj keeps its previous
		// value.
		switch(m_selectButtonId)
		{
		case MARU_ID:
			SetMoveTween(m_maruButtonSprite.gameObject, m_batuButtonSprite.gameObject);
			break;
		case BATU_ID:
			SetMoveTween(m_batuButtonSprite.gameObject, m_maruButtonSprite.gameObject);
			break;
		default:
			break;
		}
	}
	
	private void SetMoveTween(GameObject center, GameObject down)
	{
		
		
		// Remembered so that RequestCorrectButtonResetAnim shrinks this button.
		m_tempCenterButtonObj = center;
		
		iTween.Stop(center);
		iTween.MoveTo(center, iTween.Hash("x", 0.0f, "time", MOVE_BUTTON_TIME,  "isLocal",true,
						"easeType", iTween.EaseType.easeInQuad,
						"oncomplete", "OnCompleteMoveButton",
						"oncompletetarget", gameObject));
		iTween.Stop(down);
		// The button that was not chosen drops to local y -400 while the chosen one slides to
		// local x 0.
		iTween.MoveTo(down, iTween.Hash("y", -400.0f, "time", MOVE_BUTTON_TIME,  "isLocal",true,
						"easeType", iTween.EaseType.easeInQuad));
	}

	private void SetButtonEnable(bool enable)
	{
		// Each collider is checked for null on its own, so a missing one does not stop the other
		// from being set.
		if (m_maruButtonCollider != null)
		{
			m_maruButtonCollider.enabled = enable;
		}
		if (m_batuButtonCollider != null)
		{
			m_batuButtonCollider.enabled = enable;
		}
	}

	//=====================================================
	private void SetMaruButtonColor(Color color)
	{
		// The frame, mark and highlight sprites of a button always share one color.
		m_maruButtonSprite.color = color;
		m_maruButtonMarkSprite.color = color;
		m_maruButtonHighLightSprite.color = color;
	}
	
	private void SetBatuButtonColor(Color color)
	{
		m_batuButtonSprite.color = color;
		m_batuButtonMarkSprite.color = color;
		m_batuButtonHighLightSprite.color = color;
	}
}
