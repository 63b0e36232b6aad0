/*
 * Fills and animates the four genre panels a player chooses a quiz from at the start of each turn.
 * SetupGenreEntry resets per-turn state and slides the panels in. It then binds each panel slot in
 * quizInfoList to an entry of the saved quiz list, either restoring already shown quizzes or
 * pulling the next unshown one through SetNextQuizFromQuizStack. New quizzes get an attribute,
 * special panel and supporter rolls, with per-type caps tracked in the m_Current*QuizCnt counters.
 * When each slide-in tween finishes, iTween calls OnCompleteGenreEntry, which enables the panel,
 * plays its appearance effects and notifies QuestManager observers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * クイズ全体を管理するクラス.
 */
public partial class QuizManager : EL_Singleton<QuizManager> {
	/**
	 * ジャンルパネルのスタートアップアニメーションを行なう
	 */
	private void SetupGenreEntry(bool notUpdateBuff = false) {
		// 攻撃エフェクトが何回目だったか判定する為の情報がここにあるのはよくないが
		// 一旦リセットしてみるケース.
		EL_Singleton<EnemyManager>.GetInstance().ResetSameAttack();

		// もらったダメージ量を保持しているので、次のターンで使う前にリセット
		EL_Singleton<EnemyManager>.GetInstance().ResetContractDamage();

		// Runs once per genre entry: enemy counters are cleared first, then panels are animated
		// in, slots are filled from the quiz list, and per-turn deck, enemy and field-buff updates
		// run last.
		GameManager gameMan = EL_Singleton<GameManager>.GetInstance();
		SetState(State.GenreEntry);
		// データの更新が必要であるかどうか?
		if (CheckNeedDownloadQuizData(false)) {
			// When quiz data must be refreshed, the state switches to GetQuiz and nothing below
			// runs, so panels, slots and buffs are left untouched until a later entry.
			SetState(State.GetQuiz);
			return;
		}

		// クイズ情報を削除
		if (m_question != null) {
			// The previous question object is destroyed so a new one can be built after the next
			// genre pick.
			UnityEngine.Object.Destroy(m_question.gameObject);
			m_question = null;
		}

		// 大会時はクリアプレイヤーをチェック
		if (gameMan.IsTournament()) {
			// Only HIGH_QUIZ mode uses the event battle manager; every other mode checks clear
			// players through PvnBattleManager, if it exists.
			switch (EL_Singleton<GameManager>.GetInstance().GetPvnExMode()) {
				case GameManager.PVN_EX_MODE.HIGH_QUIZ: {
					if (EL_Singleton<EventPvnBattleManager>.GetInstance() != null) {
						EL_Singleton<EventPvnBattleManager>.GetInstance().CheckClearPlayer();
					}
					break;
				}

				default: {
					if (EL_Singleton<PvnBattleManager>.IsValid()) {
						EL_Singleton<PvnBattleManager>.GetInstance().CheckClearPlayer();
					}
					break;
				}
			}
		}

		// ジャンルパネルの親オブジェクトの子を非アクティブ化
		Utils.DeactivateChildren(m_genreSelect, true);

		// ジャンルパネルとジャンル画像の更新
		SetupGenrePanelActive();

		CheckQuizTypeActive();

		// ジャンル背景色、ブーストエフェクトの初期化
		for (int i = 0; i < m_genrePanelObj.Length; ++i) {
			FixGenreColor(i);
			RemoveBoostEffect(i);
		}

		// パネル位置のオフセット
		Vector3 offset = GetGenrePanelOffset();
		// The same value drives the tween length and, doubled, the strong-enemy label duration.
		float tweenTime = PANEL_IN_TIME;

		// Panels are indexed 0 to 3 here, so m_genrePanel, m_genrePanelObj and GENRE_*_POS_ARRAY
		// must each hold at least four entries.
		for (int i = 0; i < 4; ++i) {
			m_genrePanel[i].RefreshSupportPanel();

			var panelObj = m_genrePanelObj[i];

			// Stop側をオフにしておかないと、前の位置まで戻ろうとしてしまう。
			iTween.Stop(panelObj.gameObject, true);

			// インチキ用frontに来るときは元の位置を動かさない.
			if (!m_afterPanelBomber) {
				// When m_afterPanelBomber is set the panel tweens from wherever it already is;
				// otherwise it is snapped to its start point before moving.
				panelObj.transform.position = GENRE_START_POS_ARRAY[i] + offset;
			}

			// Each tween passes its index i through oncompleteparams, so OnCompleteGenreEntry(i)
			// runs once per panel when that panel arrives.
			iTween.MoveTo(panelObj.gameObject, iTween.Hash(
					"islocal", false,
					"delay", 0.0f,
					"position", GENRE_END_POS_ARRAY[i] + offset,
					"time", tweenTime,
					"easetype", iTween.EaseType.easeInOutQuart,
					"oncompletetarget", this.gameObject,
					"oncompleteparams", i,
					"oncomplete", "OnCompleteGenreEntry",
					"absoluteapply", true,
					"absolutecomplete", true
				));

			PlayLoopRotationGenreCircle(i);

			// The button stays disabled until OnCompleteGenreEntry re-enables it, so a panel
			// cannot be picked while it is still moving.
			panelObj.GetComponent<EX2D_Button>().ButtonEnable = false;

			// ディフェンダーまたは3Dバトルの場合はここでパネルを更新
			if (gameMan.IsDefender() || gameMan.IsSingle3dBattle()) {
				if (m_genrePanel[i] != null) {
					m_genrePanel[i].RefreshPanel();
				}
			}
		}

		// 復帰時以外は強敵ラベルを表示
		if (m_isResume == false) {
			// 表示時間はパネルイン時間の2倍
			float duration = tweenTime * 2.0f;

			// 強敵の場合はラベルを表示
			EL_Singleton<EnemyManager>.GetInstance().ShowStrongEnemyLabel(duration);
		}

		// True when no slot holds quiz data yet, i.e. the first entry of a battle or the first
		// entry after a resume; later turns keep their slot data and skip the restore pass.
		bool quiz_queue_initialized = !IsQuizInfoListInitialized();
		QuizData data = null;

		QuestData currentQuest = gameMan.GetCurrentQuestData();
		// Each per-type cap defaults to 2 when there is no current quest.
		int slidePanelMaxCnt = 2;
		int changeCharaPanelMaxCnt = 2;
		int lineMatchPanelMaxCnt = 2;
		int multiAnswerPanelMaxCnt = 2;
		int judgeGroupPanelMaxCnt = 2;
		int traceCharaPanelMaxCnt = 2;
		if (currentQuest != null) {
			slidePanelMaxCnt = currentQuest.MaxPanelCount_Slide;
			changeCharaPanelMaxCnt = currentQuest.MaxPanelCount_ChangeChara;
			lineMatchPanelMaxCnt = currentQuest.MaxPanelCount_LineMatch;
			multiAnswerPanelMaxCnt = currentQuest.MAxPanelCount_MultiAnswer;
			judgeGroupPanelMaxCnt = currentQuest.MaxPanelCount_JudgeGroup;
			traceCharaPanelMaxCnt = currentQuest.MaxPanelCount_TraceChara;
		}

		// 保存データ上の数値リスト
		ArrayList list = GetQuizData();

		// 初回は出題済みのクイズを各パネルに割り当てる
		if (quiz_queue_initialized) {
			m_CurrentSlideQuizCnt = 0;
			m_CurrentChangeCharaQuizCnt = 0;
			m_CurrentLineMatchQuizCnt = 0;
			m_CurrentMultiAnswerQuizCnt = 0;
			m_CurrentJudgeGroupQuizCnt = 0;
			m_CurrentTraceCharaQuizCnt = 0;

			int listCount = list.Count;
			// Restore pass: each slot takes an already Appeared quiz, preferring the list index
			// saved in its stackId.
			for (int i = 0; i < quizInfoList.Length; ++i) {
				// A stackId of -1 means the slot has no saved quiz and takes the first suitable
				// entry.
				int stackCount = quizInfoList[i].stackId;
				// 復帰時に表示中の問題は上限チェックを行わない
				var isResume = (m_isResume && stackCount != -1);
				for (int j = 0; j < listCount; ++j) {
					int k = j;
					// With a valid saved index every j iteration retries that same index; with no
					// saved index k walks the list from 0.
					if (stackCount != -1 && stackCount < listCount) {
						k = stackCount;
					}
					// 重複チェック
					for (int l = 0; l < quizInfoList.Length; ++l) {
						// Duplicate check, for example: slot 0 has stackId -1 and slot 1 has
						// stackId 0, so for slot 0 index 0 becomes -1 and is skipped, and index 1
						// is tried next.
						if (i == l) {
							continue;
						}

						if (quizInfoList[l].stackId == k) {
							k = -1;
							break;
						}
					}

					if (k < 0 || k >= listCount) {
						continue;
					}
					// A quiz whose type has reached its cap is skipped, e.g. with a Slide cap of 2
					// and two Slide panels already counted, a third Slide quiz is passed over; a
					// resumed slot with a saved index ignores caps.
					data = (QuizData)list[k];
					// Cappedチェック
					if (!isResume && (
							((data.type == (int)Quiz.Type.Slide) && m_CurrentSlideQuizCnt >= slidePanelMaxCnt) ||
							((data.type == (int)Quiz.Type.ChangeChara) && m_CurrentChangeCharaQuizCnt >= changeCharaPanelMaxCnt) ||
							((data.type == (int)Quiz.Type.LineMatching) && m_CurrentLineMatchQuizCnt >= lineMatchPanelMaxCnt) ||
							((data.type == (int)Quiz.Type.QSMultiAnswers) && m_CurrentMultiAnswerQuizCnt >= multiAnswerPanelMaxCnt) ||
							((data.type == (int)Quiz.Type.JudgeGroup) && m_CurrentJudgeGroupQuizCnt >= judgeGroupPanelMaxCnt) ||
							((data.type == (int)Quiz.Type.TraceChara) && m_CurrentTraceCharaQuizCnt >= traceCharaPanelMaxCnt)
					)) {
						continue;
					}
					// Only Appeared quizzes are restored here; NotYet quizzes are left for
					// SetNextQuizFromQuizStack.
					if (data.state == QuizData.State.Appeared) {
						quizInfoList[i].data = data;
						quizInfoList[i].stackId = k;

						// 属性が未設定なら抽選
						if (data.attr == -1)
						{
							bool isBoostAttr;
							int boostedColor;
							// The attribute, special panel and supporter rolls run only while attr
							// is -1, so a restored quiz keeps the results it was given earlier.
							data.attr = GetQuizAttribute(data, out isBoostAttr, out boostedColor);
							data.isBoostAttr = isBoostAttr;
							data.boostedColor = boostedColor;
	
							// スペシャルパネル情報を抽選して適応
							List<int> spPanelTypes;
							Dictionary<int, int> spPanelRatioTypeDic;
							Dictionary<int, int> spPanelRatioValueDic;
							ApplySpecialPanelParameter(out spPanelTypes, out spPanelRatioTypeDic, out spPanelRatioValueDic);
							data.spPanelTypes = spPanelTypes;
							data.spPanelRatioTypeDic = spPanelRatioTypeDic;
							data.spPanelRatioValueDic = spPanelRatioValueDic;
							
							//応援パネル情報を抽選して適応
							int supporterId;
							ApplySupporterPanelParameter(data, out supporterId);
							data.supporterId = supporterId;
	
	
							OverrideQuizData(data);
						}
						// The type counter is raised right after binding so later slots in this
						// pass see the updated cap usage.
						SetupGenrePanel(i, data);
						SetupQuizOverrideInfoPanel(i, data.quizOverrideInfoID);

						//dataのtypeによってパネル数記録を+1.
						CheckCurrentQuizCount(data.type, true);

						// 見つかったので抜ける
						break;
					}
				}
			}

			// プレイヤーステータスを保存
			if (!gameMan.IsDefender()) {
				// Player status is saved once after the restore pass, except in defender mode.
				EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
			}
		}

		int genrePanelObjMax = m_genrePanelObj.Length;
		for (int i = 0; i < genrePanelObjMax; ++i) {
			m_genrePanelObj[i].transform.localScale = Vector3.one;
			// Any slot still at -1 is refilled; the old data's type is counted down first so its
			// cap slot is released before a new quiz is chosen.
			if (quizInfoList[i].stackId == -1) {
				if(quizInfoList[i].data != null) {
					CheckCurrentQuizCount(quizInfoList[i].data.type, false);
				}
				quizInfoList[i].data = null;
				// If every unshown quiz is over its type cap the first call fails, and the retry
				// with ForceSet takes the next NotYet quiz regardless of caps.
				bool result = SetNextQuizFromQuizStack(i, quiz_queue_initialized);
				if (!result) {
					SetNextQuizFromQuizStack(i, quiz_queue_initialized, true);
				}
			}

			PlayRotationGenreSphere(i);
		}
		EL_Singleton<DeckManager>.GetInstance().DestroyASLabelAnimation();

		// 前のターンで実施された能力は外しておく
		EL_Singleton<DeckManager>.GetInstance().ClearParameter();

		// ディフェンダーで2問目以降か
		bool turn_started_first = (gameMan.IsDefender() && (QuizNum >= 0));

		// 初回パネルインのタイミングで初期更新
		if (quiz_queue_initialized) {
			// First-update hooks run only on the initial entry; later turns go through
			// FirstUpdateByTurn below.
			EL_Singleton<DeckManager>.GetInstance().FirstUpdate();
			EL_Singleton<FieldBuffManager>.GetInstance().FirstUpdate();
		}

		// The revival flag suppresses buff updates for this one entry and is cleared, so the next
		// turn updates normally.
		if (m_isRevivalEnemyKilledBySpSkill) {
			notUpdateBuff = true;
			m_isRevivalEnemyKilledBySpSkill = false;
		}

		// 初回以外、またはディフェンダーの2問目以降はターン毎の更新
		if (!quiz_queue_initialized || turn_started_first) {
			// Per-turn updates run on every entry after the first, and also in defender mode once
			// QuizNum is 0 or more.
			if (!notUpdateBuff) {
				EL_Singleton<DeckManager>.GetInstance().FirstUpdateByTurn();
				EL_Singleton<EnemyManager>.GetInstance().FirstUpdateByTurn();
				EL_Singleton<FieldBuffManager>.GetInstance().FirstUpdateByTurn();

				// Counts the extended answer-skill window down once per updated turn, e.g. from 2:
				// the first turn leaves 1 and blinks the gauge, the next reaches 0, restores
				// m_invokeASLimitTime and removes the effects.
				if (m_extendASInvokeNumTurn > 0) {
					m_extendASInvokeNumTurn--;
					if (m_extendASInvokeNumTurn <= 0) {
						ApplyInvokeASLimitTime(m_invokeASLimitTime);
                        SetExtendASInvokeTime(0f);

                        GetTargetQuizTimeGauge().RequestRemoveEffect();
                        genrePanelFlash.RequestRemoveEffect();
					}
					else {
						GetTargetQuizTimeGauge().RequestBlink();
                        genrePanelFlash.RequestBlink();
					}
				}
			}
		}

        // On the first turn no turn-start action voice plays, so the skip flag is raised here.
        if(IsFirstTurn())
        {
            //初回ターンはTurnStartActionの音が居ないのでフラグを立てる.
            m_isSkipTurnStartVoice = true;
        }

		// ジャンル円軌道をアクティベート
		CheckGenreSphereAndCircleAddActive();

		// サポーターパネルのスキル発動
		UnSupporterPanelChangeSkill();
		// Supporter panel skills run after every slot is filled, since they read the bound quiz
		// data.
		SupporterSpecialPanelSkill();
		SetGenreSellectSupporter();

		// 大脳人格マスター用の問題発生チェック
		CheckOverrideQuiz();

		// The turn-start voice is not played when the panels keep their positions after a panel
		// bomber.
		if (!m_afterPanelBomber) {
			PlayTurnStartVoice();
		}

		// クエスト開始演出
		if (EL_Singleton<QuestManager>.GetInstance().IsFirstBattleAndFirstTurn()
			&& !m_isResume) {
			// The quest start effect plays only on the first turn of the first battle, and never
			// on resume.
			StartCoroutine(_PlayQuestStartEffect());
		}
	}

	/**
	 * クイズの情報が初期化されたかどうかを表現する
	 */
	private bool IsQuizInfoListInitialized() {
		// A null list counts as not initialized; a single slot with data is enough to return true.
		if (quizInfoList == null) {
			return false;
		}
		int max = quizInfoList.Length;

		for (int i = 0; i < max; ++i) {
			QuizInfo quizInfo = quizInfoList[i];

			if (quizInfo == null || quizInfo.data == null) {
				continue;
			}

			// データがあれば初期化済み
			return true;
		}
		return false;
	}

	private bool IsFirstTurn() {
		// True only when no question has been counted yet (QuizNum below 0) and the battle is not
		// being resumed.
		return (this.QuizNum < 0 && (this.m_isResume == false));
	}

	private void SetupGenrePanelActive() {
		// Two passes over the bound slots: the first sets supporter sprites and the accuracy-rate
		// object, the second switches genre text by genreId; slots without data are skipped.
		if (quizInfoList == null) {
			return;
		}

		for (int i = 0; i < quizInfoList.Length; ++i) {
			if (quizInfoList[i] == null) {
				continue;
			}

			if (quizInfoList[i].data == null) {
				continue;
			}
            
			SetSupporterPanelSpriteSetActive(i);

			if (m_canDisplayQuizAccuracyRate == false) {
				m_AccurancyRateObj[i].SetActive(false);
			}
			else {
				m_AccurancyRateObj[i].GetComponent<QuizGenrePanelAccurancyRate>().SetupAnalyzeIcon();
			}
		}

		for (int i = 0; i < quizInfoList.Length; ++i) {
			if (quizInfoList[i] == null) {
				continue;
			}

			if (quizInfoList[i].data == null) {
				continue;
			}

			if (m_genrePanel[i] != null) {
				m_genrePanel[i].CheckAndSwitchGenreTextActivation(quizInfoList[i].data.genreId);
			}
		}
	}

    private void SetSupporterPanelSpriteSetActive(int index) {
        // Later steps override earlier ones: sprites follow supporterId, then an override ID
        // forces both on, then a collect-piece quest forces the panel sprite on again.
        if (quizInfoList == null)
        {
			return;
		}

        if(quizInfoList[index] == null)
        {
			return;
		}
        if(quizInfoList[index].data == null)
        {
			return;
		}

        // A supporterId of 0 means no supporter was drawn for this quiz.
        bool isSupporter = (quizInfoList[index].data.supporterId > 0);
        m_SupporterSphereSprite[index].gameObject.SetActive(isSupporter);
        m_SupporterPanelSprite[index].gameObject.SetActive(isSupporter);

        if (quizInfoList[index].data.quizOverrideInfoID > 0)
        {
            m_SupporterSphereSprite[index].gameObject.SetActive(true);
            m_SupporterPanelSprite[index].gameObject.SetActive(true);
        }
        
        // With neither an ex-awake supporter nor a valid coop override, the bundle panel is
        // destroyed and the genre text reset.
        if (quizInfoList[index].data.exAwakeSupporterId == 0 && !quizInfoList[index].data.HasValidCoopOverrideQuizInfo())
        {
            // 大脳人格,共答パネルでないならここで表示回避
            Utils.SafeDestroy(ref m_bundlePanel[index]);

            GenrePanel panel = m_genrePanel[index];
            if(panel != null)
            {
                panel.ResetBundlePanelGenreTextObj();
            }
        }

        if(IsCollectPieceEventQuest())
        {
            m_SupporterPanelSprite[index].gameObject.SetActive(true);
        }
	}

    /// <summary>
    ///  パネルが特殊状態かどうか
    /// </summary>
    /// <param name="index">パネルのインデックス</param>
    /// <returns>特殊状態であるならtrue</returns>
    public bool CheckGenrePanelAbnormal(int index)
    {
        // Indexes outside 0 to 3 return false; otherwise a slot is special if it has an ex-awake
        // supporter, an override ID, a supporter or a coop override.
        bool isAbnormal = false;
        if (index < 0 || index >= 4) {}
        else {
            isAbnormal = ((quizInfoList[index].data.exAwakeSupporterId != 0)
                || (quizInfoList[index].data.quizOverrideInfoID != 0)
                || (quizInfoList[index].data.supporterId != 0)
                || (quizInfoList[index].data.coopOverrideQuizInfo != null)
            );
        }
        return isAbnormal;
    }
    
    /// <summary>
    /// 通常パネルが全パネルに対して一枚以上存在しているかをチェック
    /// </summary>
    /// <returns>存在しているならtrue</returns>
    public bool CheckExistNormalPanel()
    {
        // Walks all slots and counts the special ones through CheckGenrePanelAbnormal.
        int countAbnormalPanel = 0;
        for(int i = 0; i < quizInfoList.Length; i++)
        {
            if (CheckGenrePanelAbnormal(i)) { countAbnormalPanel++; }
        }

        // True when fewer than four slots are special, e.g. three special slots leave one normal
        // panel and return true.
        return (countAbnormalPanel < 4);
    }

	private bool SetNextQuizFromQuizStack(int index, bool isFirst, bool ForceSet = false) {
		// ここで回していく
		var list = GetQuizData();
		bool result = false;
		
		
		QuestData currentQuest = gameMan.GetCurrentQuestData();
		int slidePanelMaxCnt = 2;
		int changeCharaPanelMaxCnt = 2;
		int lineMatchPanelMaxCnt = 2;
		int multiAnswerPanelMaxCnt = 2;
		int judgeGroupPanelMaxCnt = 2;
		int traceCharaPanelMaxCnt = 2;
		if (currentQuest != null) {
			slidePanelMaxCnt = currentQuest.MaxPanelCount_Slide;
			changeCharaPanelMaxCnt = currentQuest.MaxPanelCount_ChangeChara;
			lineMatchPanelMaxCnt = currentQuest.MaxPanelCount_LineMatch;
			multiAnswerPanelMaxCnt = currentQuest.MAxPanelCount_MultiAnswer;
			judgeGroupPanelMaxCnt = currentQuest.MaxPanelCount_JudgeGroup;
			traceCharaPanelMaxCnt = currentQuest.MaxPanelCount_TraceChara;
		}
		
		var data = (QuizData)null;
		for (int i = 0; i < list.Count; ++i) {
			data = (QuizData)list[i];
			
			// パネル種別ごとの上限チェック
			if (!ForceSet && (
					((data.type == (int)Quiz.Type.Slide) && m_CurrentSlideQuizCnt >= slidePanelMaxCnt) ||
					((data.type == (int)Quiz.Type.ChangeChara) && m_CurrentChangeCharaQuizCnt >= changeCharaPanelMaxCnt) ||
					((data.type == (int)Quiz.Type.LineMatching) && m_CurrentLineMatchQuizCnt >= lineMatchPanelMaxCnt) ||
					((data.type == (int)Quiz.Type.QSMultiAnswers) && m_CurrentMultiAnswerQuizCnt >= multiAnswerPanelMaxCnt) ||
					((data.type == (int)Quiz.Type.JudgeGroup) && m_CurrentJudgeGroupQuizCnt >= judgeGroupPanelMaxCnt) ||
					((data.type == (int)Quiz.Type.TraceChara) && m_CurrentTraceCharaQuizCnt >= traceCharaPanelMaxCnt)
			)) {
				continue;
			}

			// Only NotYet entries qualify, so quizzes already shown are never drawn again here.
			if (data.state == QuizData.State.NotYet) {
				data.state = QuizData.State.Appeared;
				if (data.attr == -1)
				{
					bool isBoostAttr;
					int boostedColor;
					data.attr = GetQuizAttribute(data, out isBoostAttr, out boostedColor);
					data.isBoostAttr = isBoostAttr;
					data.boostedColor = boostedColor;

					// スペシャルパネル情報を抽選して適応
					List<int>		spPanelTypes;
					Dictionary<int, int>	spPanelRatioTypeDic;
					Dictionary<int, int>	spPanelRatioValueDic;
					ApplySpecialPanelParameter(out spPanelTypes, out spPanelRatioTypeDic, out spPanelRatioValueDic);
					data.spPanelTypes			= spPanelTypes;
					data.spPanelRatioTypeDic	= spPanelRatioTypeDic;
					data.spPanelRatioValueDic	= spPanelRatioValueDic;

					//応援パネル情報を抽選して適応
					int supporterId;
					ApplySupporterPanelParameter(data, out supporterId);
					data.supporterId = supporterId;


					OverrideQuizData(data);
				}
				//スペシャルパネル生成
				CheckQuizTypeAddSpeacialParam(data);
				// The type, difficulty and genre rolls run in that order after the basic special
				// panel roll, and each success overwrites the spPanel fields, so the last
				// successful roll decides the special panel.
				CheckQuizDifficultyAddSpeacialParam(data);
				CheckQuizGenreAddSpecialParam(data);

				if (EL_Singleton<GameManager>.GetInstance().GetEndlessBattleData() != null) {
					CheckQuizDifficultyAddSpeacialParamForEB(data);
				}

				// stackId records the list index so a later restore pass can find this quiz again,
				// and isNew makes OnCompleteGenreEntry play the new-panel effects.
				quizInfoList[index].data = data;
				quizInfoList[index].stackId = i;
				quizInfoList[index].isNew = true;
				SetupGenrePanel(index, data);
				SetupQuizOverrideInfoPanel(index, data.quizOverrideInfoID);
				SetSupporterPanelSpriteSetActive(index);


				result = true;

				//パネル数記録を+1
				CheckCurrentQuizCount(data.type, true);



				iTween ptwn = m_genrePanelObj[index].GetComponent<iTween>();
				if (ptwn != null) {
					// Staggers the refill by adding to the running tween's delay: slot 0 gets 0.6
					// seconds, slot 3 gets 0.3.
					ptwn.delay += 0.6f - (float)index * 0.1f;
				}
				break;
			}
		}
		return result;
	}
	
	private void CheckCurrentQuizCount(int _type, bool isIncrease) {
		
		// Adjusts the counter of one capped type by one; types without a cap leave every counter
		// unchanged.
		Quiz.Type type = (Quiz.Type)_type;
		if (type == Quiz.Type.Slide) {// slide
			m_CurrentSlideQuizCnt = (isIncrease) ? m_CurrentSlideQuizCnt + 1 : m_CurrentSlideQuizCnt - 1;
		}
		else if (type == Quiz.Type.ChangeChara) {// change
			m_CurrentChangeCharaQuizCnt = (isIncrease) ? m_CurrentChangeCharaQuizCnt + 1 : m_CurrentChangeCharaQuizCnt - 1;
		}
		else if (type == Quiz.Type.LineMatching) {// line
			m_CurrentLineMatchQuizCnt = (isIncrease) ? m_CurrentLineMatchQuizCnt + 1 : m_CurrentLineMatchQuizCnt - 1;
		}
		else if (type == Quiz.Type.QSMultiAnswers) {// multiAnswer
			m_CurrentMultiAnswerQuizCnt = (isIncrease) ? m_CurrentMultiAnswerQuizCnt + 1 : m_CurrentMultiAnswerQuizCnt - 1;
		}
		else if (type == Quiz.Type.JudgeGroup) {// judgeGroup
			m_CurrentJudgeGroupQuizCnt = (isIncrease) ? m_CurrentJudgeGroupQuizCnt + 1 : m_CurrentJudgeGroupQuizCnt - 1;
		}
		else if (type == Quiz.Type.TraceChara) {// TraceChara
			m_CurrentTraceCharaQuizCnt = (isIncrease) ? m_CurrentTraceCharaQuizCnt + 1 : m_CurrentTraceCharaQuizCnt - 1;
		}
	}
	
	/**
	 * クイズデータ生成時に設問にスペシャルパネルデータ設定を行う
	 */
	private QuizData CheckQuizDifficultyAddSpeacialParam(QuizData tempQuiz) {
		// Skipped in defender mode, when there is no difficulty table, or when its probability is
		// 0 or less.
		GameManager gameMan = EL_Singleton<GameManager>.GetInstance();
		if (gameMan.IsDefender()) {
			return tempQuiz;
		}

		DifficultyPanelData data = gameMan.GetDifficultyPanelData();
		
		if (data == null) {
			return tempQuiz;
		}
		
		int prob = data.Prob;
		if (prob <= 0) {
			return tempQuiz;
		}
		
		//難易度テーブル抽選処理
		float theprob = ((float)prob / 100);
		// Prob is a percentage, so 25 becomes a 0.25 chance passed to Utils.Roulette.
		bool result = Utils.Roulette(theprob);
		if (!result) {
			return tempQuiz;
		}
		
		bool isMatchGenre = false;
		int selectDifficulty = 0;
		// The quiz qualifies only if its difficulty is one of the table's difficulties.
		foreach (int i in data.difficultyList) {
			int ds = i;
			if (ds == tempQuiz.difficulty) {
				isMatchGenre = true;
				selectDifficulty = ds;
				break;
			}
		}
		
		if (!isMatchGenre) {
			return tempQuiz;
		}
		
		if (selectDifficulty != tempQuiz.difficulty) {
			return tempQuiz;
		}

		//スペシャルパネル如何
		List<DifficultyPanelProbData> list = data.PanelProbDataList;
		int total = 0;
		foreach (DifficultyPanelProbData prob2Data in list) {
			total += prob2Data.Prob;
		}
		// Weighted draw: with weights 30 and 70, total is 100 and Random.Range(1, 100) returns 1
		// to 99; 1 to 30 picks the first entry and 31 to 99 the second.
		int rand = UnityEngine.Random.Range(1, total);
		int count = 0;
		// Running sum of the weights; the first entry whose sum reaches rand supplies the types
		// and ratio tables.
		foreach (DifficultyPanelProbData prob2Data in list) {
			count += prob2Data.Prob;
			bool isChosen = (rand <= count);
			if (isChosen) {
				tempQuiz.spPanelTypes = prob2Data.Types;
				tempQuiz.spPanelRatioTypeDic	= prob2Data.RatioTypeDic;
				tempQuiz.spPanelRatioValueDic	= prob2Data.RatioValueDic;
				break;
			}
		}

		return tempQuiz;
	}
	

	private QuizData CheckQuizTypeAddSpeacialParam(QuizData tempQuiz) {
		// Same flow as the difficulty roll, but matches the quiz type against the table's
		// quizTypeList.
		if (gameMan.IsDefender()) {
			return tempQuiz;
		}

		NewQuizPanelData data = gameMan.GetNewQuizPanelData();
		if (data == null) {
			return tempQuiz;
		}
		
		int prob = data.Prob;
		if (prob <= 0) {
			return tempQuiz;
		}
		
		//クイズタイプテーブル抽選処理
		float theprob = ((float)prob / 100);
		bool result = Utils.Roulette(theprob);
		if (!result) {
			return tempQuiz;
		}
		
		bool isMatchGenre = false;
		int selectDifficulty = 0;
		// The quiz qualifies only if its type is listed; otherwise it returns unchanged.
		foreach (int i in data.quizTypeList) {
			int q = i;
			if (q == tempQuiz.type) {
				isMatchGenre = true;
				selectDifficulty = q;
				break;
			}
		}
		
		if (!isMatchGenre) {
			return tempQuiz;
		}
		
		if (selectDifficulty != tempQuiz.type) {
			return tempQuiz;
		}

		//スペシャルパネル如何
		List<newQuizPanelProbData> list = data.PanelProbDataList;
		int total = 0;
		foreach (newQuizPanelProbData prob2Data in list) {
			total += prob2Data.Prob;
		}
		int rand = UnityEngine.Random.Range(1, total);
		int count = 0;
		foreach (newQuizPanelProbData prob2Data in list) {
			count += prob2Data.Prob;
			bool isChosen = (rand <= count);
			if (isChosen) {
				tempQuiz.spPanelTypes = prob2Data.Types;
				tempQuiz.spPanelRatioTypeDic	= prob2Data.RatioTypeDic;
				tempQuiz.spPanelRatioValueDic	= prob2Data.RatioValueDic;
				break;
			}
		}

		return tempQuiz;
	}
	
	//スペシャルパネル取得
	private void ApplySpecialPanelParameter(out List<int> spPanelTypes, out Dictionary<int, int> spPanelRatioTypeDic, out Dictionary<int, int> spPanelRatioValueDic) {
		// All three outputs start as new empty containers, so every early return leaves a quiz
		// with no special panel.
		spPanelTypes			= new List<int>();
		spPanelRatioTypeDic		= new Dictionary<int, int>();
		spPanelRatioValueDic	= new Dictionary<int, int>();

		if (gameMan.IsDefender()) {
			return;
		}

		SpecialPanelData data = gameMan.GetSpecialPanelData();
		if (data == null) {
			return;
		}

		int prob = data.Prob;
		if (prob <= 0) {
			return;
		}

		/* 抽選 */
		float theprob = ((float)prob / 100);
		bool result = Utils.Roulette(theprob);
		if (!result) {
			return;
		}

		List<SpPanelProbData> list = data.PanelProbDataList;
		int total = 0;
		foreach (SpPanelProbData prob2Data in list) {
			total += prob2Data.Prob;
		}
		
		// Weighted draw over the special panel table, with the same running-sum selection as the
		// difficulty roll.
		int rand = UnityEngine.Random.Range(1, total);
		int count = 0;
		foreach (SpPanelProbData prob2Data in list) {
			count += prob2Data.Prob;
			bool isChosen = (rand <= count);
			if (isChosen) {
				spPanelTypes		= prob2Data.Types;
				spPanelRatioTypeDic	= prob2Data.RatioTypeDic;
				spPanelRatioValueDic	= prob2Data.RatioValueDic;
				break;
			}
		}
	}

	//応援パネル取得
	private void ApplySupporterPanelParameter(QuizData quiz, out int supporterId) {
		// Stays 0 when the deck has no supporter; otherwise DeckManager draws one for this quiz.
		supporterId = 0;

        DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		
		if (!deckManager.HasSupporter()) {
            return;
        }

		supporterId = deckManager.LotterySupporter(quiz);
    }

	//クイズジャンル抽選
	private void CheckQuizGenreAddSpecialParam(QuizData tempQuiz) {

		// Not skipped in defender mode, unlike the type and difficulty rolls; it needs a genre
		// table and a positive probability.
		QuizGenrePanelData data = gameMan.GetQuizGenrePanelData();
		if (data == null) {
			return;
		}
		
		int prob = data.Prob;
		if (prob <= 0) {
			return;
		}
		
		//ジャンルテーブル抽選処理
		float theprob = ((float)prob / 100);
		bool result = Utils.Roulette(theprob);
		if (!result) {
			return;
		}
		
		bool isMatchGenre = false;
		// The quiz qualifies only if its genreId is in the table's genre list.
		foreach (int i in data.QuizGenreList) {
			int q = i;
			if (q == tempQuiz.genreId) {
				isMatchGenre = true;
				break;
			}
		}
		
		if (!isMatchGenre) {
			return;
		}

		//スペシャルパネル如何
		List<QuizGenrePanelProbData> list = data.PanelProbDataList;
		int total = 0;
		foreach (QuizGenrePanelProbData prob2Data in list) {
			total += prob2Data.Prob;
		}
		int rand = UnityEngine.Random.Range(1, total);
		int count = 0;
		foreach (QuizGenrePanelProbData prob2Data in list) {
			count += prob2Data.Prob;
			bool isChosen = (rand <= count);
			if (isChosen) {
				tempQuiz.spPanelTypes = prob2Data.Types;
				tempQuiz.spPanelRatioTypeDic	= prob2Data.RatioTypeDic;
				tempQuiz.spPanelRatioValueDic	= prob2Data.RatioValueDic;
				break;
			}
		}
	}
	
	private void OnCompleteGenreEntry(int index) {

		// Called by iTween when panel index finishes sliding in; it re-enables the button that
		// SetupGenreEntry disabled.
		var genrePanelObj = m_genrePanelObj[index];
		genrePanelObj.GetComponent<EX2D_Button>().ButtonEnable = true;

		var quizInfo = this.quizInfoList[index];
		var quizData = quizInfo.data;

		// isSet records whether the quiz type is one of the new panel types and is passed to the
		// special panel effect.
		bool isSet = IsNewQuizPanelType((Quiz.Type)quizData.type);

		bool isAllAttrMode = EL_Singleton<GameManager>.I.GetCurrentQuestData().isPanelAllAttrMode;
		if (quizInfo.isNew) {
			// For a new panel only one appearance effect plays, in priority order: override, coop,
			// attribute boost, special panel, then the analyze sound.
			if (quizData.quizOverrideInfoID > 0) {
				//大脳人格専用エフェクト作成
				var CapturedEffet = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Quiz_RightBrain_PanelEff"));
				CapturedEffet.transform.parent = genrePanelObj.transform;
				CapturedEffet.transform.localPosition = new Vector3(0, 0, -30);
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.AnswerSpPanel, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			}else if(quizData.HasValidCoopOverrideQuizInfo()) {
                //共答専用エフェクト作成
                var CapturedEffet = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_analyze_genreanswer_ratio"));
                Transform coopEfftrans = CapturedEffet.transform;
                coopEfftrans.parent = genrePanelObj.transform;
                coopEfftrans.localPosition = new Vector3(0f, 0f, -30f);
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.AnswerSpPanel, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			} else if(quizData.isBoostAttr) {
				// 属性ブーストエフェクト
				var CapturedEffet = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_txt_panel_boost"));
				CapturedEffet.transform.parent = genrePanelObj.transform;
				Utils.InitTransform(CapturedEffet.transform);
				CapturedEffet.transform.localPosition = new Vector3(0, 0, -20f);
				var genreBtn = genrePanelObj.GetComponent<EX2D_Button>();
				if (genreBtn != null) {
					genreBtn.ButtonFlashAction = false;
				}
				var genreMaterial = genrePanelObj.renderer.material;
				genreMaterial.shader = Shader.Find("Custom/Alpha Blended + Color");
				exSprite genreSprite = genrePanelObj.GetComponent<exSprite>();
				if (genreSprite != null)
				{
					genreSprite.color = new Color(0f, 0f, 0f);
					genreSprite.Commit();
				}
				Color tweenColor = GetPanelBoostTweenColor(quizData.boostedColor);
				SetPanelBoostColorTween(index, tweenColor);
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OtherSkill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			}
			else if(quizData.HasSpecailPanel) {
				// スペシャルパネル出現演出
				InvokeSpPanelAppearEffect(quizData, genrePanelObj, isSet, false);
			}
			else if (m_deckAnalyzeState.analyze || m_deckAnalyzeState.analyzeAccuracy) {
				// アナライズ効果音を再生
				if (!isAllAttrMode) {
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OtherSkill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
				}
			}
			// The analyze effect is separate from the chain above, so it can play alongside any of
			// those effects unless the quest uses all-attribute mode.
			if (m_deckAnalyzeState.analyze || m_deckAnalyzeState.analyzeAccuracy) {
				if (!isAllAttrMode) {
					// 属性エフェクト開始
					m_AccurancyRateObj[index].GetComponent<QuizGenrePanelAccurancyRate>().CreateAnalyzeEffect();
				}
			}
		}
		else {
			// 新規でないパネル
			if (quizData.HasSpecailPanel) {
				// A panel kept from the previous turn replays only its special panel effect.
				InvokeSpPanelAppearEffect(quizData, genrePanelObj, isSet, false);
			}
		}

		// The supporter animation plays for new and kept panels alike.
		if (quizData.supporterId > 0)
        {
			// 応援パネルアニメーション
			InvokeSupporterPanelAppearEffect(genrePanelObj);
		}

		// クイズ正答率アニメーション再生
		if (m_canDisplayQuizAccuracyRate) {
			m_AccurancyRateObj[index].GetComponent<QuizGenrePanelAccurancyRate>().PlayAnswerRatioAnimation();
		}
		
		// ピース収集イベントの場合
		if(IsCollectPieceEventQuest()) {
			PlayPanelPieceSwingAnim(index);
		}

		// ターン開始演出
		// 最初のジャンルパネルのエントリー完了時に再生
		QuestData currentQuest = gameMan.GetCurrentQuestData();
		QuestManager questMan = EL_Singleton<QuestManager>.GetInstance();
		// The turn-start action effect is tied to panel 0 and plays at most once per quest,
		// guarded by isAlreadyPlayedTurnStartEffect.
		if (IsEventType(QuestData.AdditionalEventType.TurnStartAction)
			&& (index == 0)
			&& (currentQuest.isAlreadyPlayedTurnStartEffect == false)) {
			QuestStepData currentStep = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
			TurnStartActionData turnStartActionData;
			if (currentStep.eventInfo != null) {
				turnStartActionData = currentStep.eventInfo.tnStActData;
				string effectAssetName = Utils.MakeEffectActString(turnStartActionData.panelEffectAssetName);
				BattleBundleManager bundleMgr = EL_Singleton<BattleBundleManager>.I;
				if (bundleMgr.ResourceHolderList != null) {
					if (bundleMgr.ResourceHolderList.ContainsKey(effectAssetName)) {
						questMan.SetActiveTurnStartController(true);
						// Instantiation is deferred by 0.1 seconds; the effect asset may still be
						// missing, so the result is null-checked.
						StartCoroutine(Utils.DelayMethod(0.1f, () => {
							GameObject effectResource = bundleMgr.SearchAndInstantiateFromResourceHolder(effectAssetName);
							// 入ってない可能性もある.
							if (effectResource != null) {
								// controllerのポーズ追加.
								effectResource.AddComponent<VoteResultEffAudioCtrl>();
								var AnsweWindow = transform.FindChild("AnswerWindow");
								if (AnsweWindow != null) {
									effectResource.transform.parent = AnsweWindow.transform;
									Utils.InitTransform(effectResource.transform);
									effectResource.transform.localPosition = new Vector3(0, 0, -100);
									// The played flag is set and written back to GameManager only
									// if the AnswerWindow child was found.
									currentQuest.isAlreadyPlayedTurnStartEffect = true;
									gameMan.SetCurrentQuestData(currentQuest);
								}
							}
						}));
					}
				}
			}
		}

		if (questMan != null) {
			// Observers hear one OnCompleteGenreEntry event per panel, so four per entry.
			questMan.NotifyObserver(new EventData(EventData.Pattern.OnCompleteGenreEntry, null));
		}

		// Incremented once per finished panel tween.
		m_genrePanelCount++;
	}
}
