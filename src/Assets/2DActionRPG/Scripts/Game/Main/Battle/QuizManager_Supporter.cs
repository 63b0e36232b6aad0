/*
 * Handles the QuizManager side of supporter special skills in battle: confirmation dialogs, target
 * selection (a party member card or enemies), starting the skill, and the ExAwake supporter quiz
 * presentation (effect object, darkened background tint, lowered BGM and alternate UI widgets).
 * The methods share the state_backup field. Each entry point copies the current state into it
 * before switching to SpecialSkillDialog or SpecialSkill, and each cancel, close or error path
 * restores it. m_selectDialog holds the card selector only while it is open, and
 * m_exAwakeSupporterQuizEffect holds the spawned effect until it is reset. Before a skill starts
 * from the Quiz state during an ExAwake quiz, the ExAwake presentation is torn down immediately.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Opens the confirmation dialog for this supporter's special skill, with the skill name as
	/// title and the skill text as body. On yes it starts the skill at once, or first opens the
	/// card selector when the skill targets a single party member. With no skill data or a dead
	/// enemy it returns before touching state or spawning anything.
	/// </summary>
	public void OpenSupporterSkillDialog(Supporter supporter)
	{
		SkillData supporterSkill = supporter.GetSpSkillData();
		// サポーターのスキルの情報がなければ抜ける
		if (supporterSkill == null) return;

		// 敵が死んでいても抜ける
		if (EL_Singleton<EnemyManager>.I.IsDead()) return;

		// The backup must be taken before SetState, because every close path below restores this
		// exact value.
		this.state_backup = this.state;
		this.SetState(State.SpecialSkillDialog);
		GameObject dialog = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/SupporterSkillDialog"));
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = QuizManager.DialogPosition;
		string supporterTitle = supporterSkill.name;
		string supporterBody = supporterSkill.text;
		if (!string.IsNullOrEmpty(supporterBody))
		{
			// "@@" in skill text marks a line break, so "A@@B" is shown as two lines.
			supporterBody = supporterBody.Replace("@@", "\n");
		}
		DialogInfo info = new DialogInfo(1, supporterTitle, supporterBody, false);
		var dialogManager = EL_Singleton<DialogManager>.GetInstance();
		dialogManager.SetDialogInfo(info);
		dialogManager.SetAutoDestroy(true);

		// Deferred so it can run either straight from the dialog or after a target card is chosen.
		// The ExAwake reset uses isImmediate true, so the tint and BGM snap back with no tween.
		Action onStartBattleAction = delegate()
		{
			if (this.state_backup == QuizManager.State.Quiz && this.IsExAwakeSupporterQuiz())
			{
				this.ResetExAwakeSupporterQuizEffect(true);
			}

			this.SetState(State.SpecialSkill);
			supporter.StartBattleAction(0f);
			supporter.DeactiveButtonStarting();
		};

		dialogManager.SetOnCloseCompleteDelegate(delegate(int _result)
		{
			// The enemy may have died while the dialog was open; in that case the skill is dropped
			// and the prior state comes back whatever the result.
			if (EL_Singleton<EnemyManager>.I.IsDead())
			{
				this.SetState(state_backup);
			}
			else if (_result == DialogManager.RESULT_YES)
			{
				if (supporterSkill.target == (int)SkillData.Target.PartyMemberSingle)
				{
					// Selector callbacks: completion starts the skill. Closing restores state and
					// reopens this confirmation dialog so the player steps back one screen. An
					// error only restores state.
					this.OpenSelectSupporterSkillTargetDialog(supporter, onStartBattleAction, delegate()
						{
							this.SetState(state_backup);
							OpenSupporterSkillDialog(supporter);
						}, delegate()
						{
							this.SetState(state_backup);
						});
				}
				else
				{
					onStartBattleAction();
				}
			}
			else
			{
				this.SetState(state_backup);
			}	// endif (_result == DialogManager.RESULT_YES)
		});
	}

	// マイページサポーターのスキル発動用
	public void OpenSupporterSkillDialog_CPC()
	{
		// 敵が死んでいても抜ける
		if (EL_Singleton<EnemyManager>.I.IsDead()) return;

		// Same flow as OpenSupporterSkillDialog, but the supporter is taken from the current quest
		// step's currentUiType. No skill text is shown, and the dialog's enabled flag comes from
		// IsSpSkillActive; when it is false any result only restores the prior state.
		this.state_backup = this.state;
		this.SetState(State.SpecialSkillDialog);
		GameObject dialog = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/SupporterSkillDialogCPC"));
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = QuizManager.DialogPosition;
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		var supporterList = deckManager.GetSupporterList();
		QuestStepData stepData = EL_Singleton<GameManager>.I.GetCurrentQuestStepData();
		int currentUiType = stepData.eventInfo.currentUiType;
		// Out-of-range indexes fall back to the first supporter, e.g. currentUiType 3 with two
		// supporters, or -1, both pick supporterList[0].
		Supporter supporter = (0 > currentUiType || currentUiType >= supporterList.Count) ? supporterList[0] : supporterList[currentUiType];
		bool isEnabled = supporter.IsSpSkillActive();
		DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
		DialogInfo info = new DialogInfo(
			DialogManager.TYPE_YESNO,
			string.Empty,
			string.Empty,
			isEnabled);
		dialogManager.SetDialogInfo(info);
		dialogManager.SetAutoDestroy(true);
		dialogManager.SetOnCloseCompleteDelegate(delegate(int _result)
		{
			if (EL_Singleton<EnemyManager>.I.IsDead())
			{
				this.SetState(this.state_backup);
			}
			else if (isEnabled)
			{
				if (_result == DialogManager.RESULT_YES)
				{
					if (this.state_backup == QuizManager.State.Quiz && this.IsExAwakeSupporterQuiz())
					{
						this.ResetExAwakeSupporterQuizEffect(true);
					}

					this.SetState(State.SpecialSkill);
					// The index is read again when the dialog closes, so the supporter that acts
					// is the one selected at that moment, using the same fallback rule.
					int uiType = stepData.eventInfo.currentUiType;
					supporter = (0 > uiType || uiType >= supporterList.Count) ? supporterList[0] : supporterList[uiType];
					supporter.StartBattleAction(0f);
					supporterList[0].DeactiveButtonStarting();
				}
				else
				{
					this.SetState(state_backup);
				}	// endif (_result == DialogManager.RESULT_YES)
			}
			else
			{
				this.SetState(state_backup);
			}
		});
	}

    /// <summary>
    /// Starts a supporter skill without the confirmation dialog, routing by the skill's target
    /// kind. Skills without data, and any call while the enemy is dead, are ignored.
    /// selectEnemiesViewParam is used only for SelectEnemies skills and is dereferenced there.
    /// </summary>
    public void InvokeSupporterSkillIgnoreSupporterSkillDialog(Supporter supporter, float delay = 0f, SelectEnemiesViewParam selectEnemiesViewParam = null)
    {
		SkillData skilldata = supporter.GetSpSkillData();
		// サポーターのスキルの情報がなければ抜ける
		if (skilldata == null)
		{
			return;
		}

		// In the HAGAN_PANIC play type the skill may only be used during genre selection with at
		// least four genre panels, e.g. m_genrePanelCount 3 returns without effect.
		if (EL_Singleton<GameManager>.I.GetEventDungeonPlayType() == Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC)
		{
			if (state != State.GenreSelect)
			{
				return;
			}
			else if (m_genrePanelCount < 4)
			{
				return;
			}
		}

		// 敵が死んでいたら抜ける
        if (EL_Singleton<EnemyManager>.I.IsDead())
		{
			return;
		}

        switch (skilldata.target)
        {
            case (int)SkillData.Target.PartyMemberSingle:
                OpenSupporterSkillPartyMemberSelectDialog(supporter, delay);
                break;
            case (int)SkillData.Target.SelectEnemies:
                OpenSupporterSkillSelectEnemiesView(supporter, selectEnemiesViewParam, delay);
                break;
            default:
                InvokeSupporterSkill(supporter, delay);
                break;
        }
	}

    /// <summary>
    /// Shared start step: backs up the state, enters SpecialSkill, clears the ExAwake presentation
    /// when coming from an ExAwake quiz, and starts the supporter's action after the given delay.
    /// </summary>
    private void InvokeSupporterSkill(Supporter supporter, float delay)
    {
        // This overwrites state_backup, so callers that were in SpecialSkillDialog must restore
        // the original state first for the Quiz check below to see it.
        state_backup = state;
        
        //パーティメンバーは対象を選択してからスキルを発動する
        //etcは選択箇所がいろいろなので外に投げる

        SetState(State.SpecialSkill);

        if (this.state_backup == QuizManager.State.Quiz && this.IsExAwakeSupporterQuiz())
        {
            this.ResetExAwakeSupporterQuizEffect(true);
        }

        supporter.StartBattleAction(delay);
        supporter.DeactiveButtonStarting();
    }

	/// <summary>
	/// サポーター スキル用 パーティメンバー選択ダイアログを表示
	/// </summary>
	private void OpenSupporterSkillPartyMemberSelectDialog(Supporter supporter, float delay)
	{
        // The backup taken here is restored in every callback, and for completion it is restored
        // before InvokeSupporterSkill takes its own backup.
        state_backup = state;
		SetState(State.SpecialSkillDialog);
		Action onStartBattleAction = delegate()
		{
			SetState(state_backup);

            InvokeSupporterSkill(supporter, delay);
        };

        OpenSelectSupporterSkillTargetDialog(
            supporter,
            onStartBattleAction,
			delegate()
				{
					SetState(state_backup);
					// Closing the selector falls back to the full confirmation dialog rather than
					// just ending.
					OpenSupporterSkillDialog(supporter);
				},
			delegate()
				{
					SetState(state_backup);
				});
    }

    /// <summary>
    /// Wraps the caller's close delegate in param. On yes, the chosen enemies are stored on the
    /// supporter and the skill starts, then the caller's delegate runs with the same arguments. If
    /// the enemy is dead, the wrapper returns before the caller's delegate runs.
    /// </summary>
    private void OpenSupporterSkillSelectEnemiesView(Supporter supporter, SelectEnemiesViewParam param, float delay)
    {
        // Captured before reassignment so the wrapper calls the earlier delegate instead of
        // itself.
        Action<int, Enemy[]> presetDelegate = param.onCloseSelectEnemiesView;
        param.onCloseSelectEnemiesView = delegate(int _result, Enemy[] selectedEnemies) {
            if (EL_Singleton<EnemyManager>.I.IsDead())
            {
                return;
            }

            if (_result == DialogManager.RESULT_YES)
            {
                supporter.SetSelectedEnemies(selectedEnemies);
                InvokeSupporterSkill(supporter, delay);
            }

            if (presetDelegate != null)
            {
                presetDelegate(_result, selectedEnemies);
            }
        };

        OpenSelectEnemiesView(param);
    }


	/// <summary>
	/// Opens the single-target card selector for a party-member skill. Each wrapper runs the
	/// caller's action and then clears m_selectDialog, so the field is non-null only while a
	/// selector is open. A dead enemy is treated as a close rather than an error.
	/// </summary>
	private void OpenSelectSupporterSkillTargetDialog(Supporter supporter, Action _onComplete, Action _onCloseCallback, Action _onErrorAction)
	{
		if (EL_Singleton<EnemyManager>.I.IsDead())
		{
			if (_onCloseCallback != null)
				_onCloseCallback();
			return;
		}

		Action<Card> onCompleted = delegate(Card obj)
		{
			if (_onComplete != null) _onComplete();
			m_selectDialog = null;
		};

		Action onClosedCallback = delegate()
		{
			if (_onCloseCallback != null) _onCloseCallback();
			m_selectDialog = null;
		};

		Action onErrorAction = delegate()
		{
			if (_onErrorAction != null) _onErrorAction();
			m_selectDialog = null;
		};

		var cardList = EL_Singleton<DeckManager>.I.GetCardList();
		// An empty deck has nothing to select, so the error path runs and no selector is created.
		if (cardList.Count < 1)
		{
			onErrorAction();
			return;
		}

		SkillData skillData = supporter.GetSpSkillData();
		int dispIdx = 0;
		bool[] isActive = new bool[cardList.Count];

		// isActive is sized to the deck, one flag per card, and is filled here with which cards
		// the skill may target.
		CheckEnableSupporterSkillTarget(skillData, cardList.ToArray(), ref isActive);

		GameObject onjCardSelector = (GameObject)GameObject.Instantiate(Resources.Load(PATH_PREFAB_CARD_SELECTOR));

		Utils.InitTransform(onjCardSelector.transform);
		onjCardSelector.transform.parent = this.transform;
		onjCardSelector.transform.localPosition = CARD_SELECTOR_LOCAL_POS;

		// A prefab without the selector component is destroyed at once and reported through the
		// error action.
		m_selectDialog = onjCardSelector.GetComponent<SkillSingleTargetSelectorDialog>();
		if (m_selectDialog == null)
		{
			UnityEngine.Object.Destroy(onjCardSelector);
			onErrorAction();
			return;
		}

		// Initial card shown is index 0 if it is valid, otherwise the first valid one, e.g. flags
		// [false, true, true] give dispIdx 1. With no valid card, dispIdx stays 0 and no target is
		// preset.
		if (isActive[dispIdx])
		{
			SetSkillSingleTarget(cardList[dispIdx]);
		}
		else
		{
			for (int i = 0; i < cardList.Count; i++)
			{
				if (isActive[i])
				{
					dispIdx = i;
					SetSkillSingleTarget(cardList[dispIdx]);
					break;
				}
			}
		}

		// カード情報ダイアログを開く
		m_selectDialog.InitWithCardClass(GameString.GetString("SPECIAL_SKILL_SELECT_TARGET"),
			cardList.ToArray(), isActive, dispIdx, SetSkillSingleTarget, onCompleted, onClosedCallback);
		// The object is activated before Open so the dialog opens on an active GameObject.
		m_selectDialog.gameObject.SetActive(true);

		m_selectDialog.Open();
	}

	/// <summary>
	/// Sets one flag per card saying whether the skill may target it. The loop runs to the flag
	/// array's length and indexes the deck with the same i, so both must be the same length. With
	/// an empty deck or null skill the array is left as passed in.
	/// </summary>
	private void CheckEnableSupporterSkillTarget(
		SkillData _skillData,
		Card[] _deckArray,
		ref bool[] _isEnableArray)
	{
		if (_deckArray.Length < 1 || _skillData == null)
			return;

		// すべてfalseに
		for (int j = 0; j < _isEnableArray.Length; j++) _isEnableArray[j] = false;

		// スキルの属性
		int attribute = _skillData.MakeAttributeBit();
		// 復活スキルかどうか
		bool isRes = SkillData.IsResurrectSkill(_skillData.type);
		// スキルチャージスキルかどうか判定
		bool isSkillCharge = SkillData.IsSkillChargeSkill(_skillData.type);

		// 該当モンスターを探す
		for (int i = 0; i < _isEnableArray.Length; i++)
		{
			// Cards are matched by attribute bit, e.g. a card with attr 2 tests bit 4, and a skill
			// mask of 5 (bits 0 and 2) gives 5 & 4 = 4, a match.
			int attr = 1 << _deckArray[i].param.attr;
			if ((attribute & attr) == 0)
			{
				// 属性がマッチしてない
				_isEnableArray[i] = false;
			}
			else
			{
				// 復活スキルが有効でかつ対象がHPが0のモンスター
				if (isRes && _deckArray[i].IsDead())
				{
					// Dead cards are valid only for resurrect skills. A living card with a
					// resurrect skill that is not a charge skill still falls through to the last
					// branch and is valid.
					_isEnableArray[i] = true;
				}
				// スキルチャージスキル
				else if (isSkillCharge)
				{
					// レアリティ(赤)の場合のアイコンチェック
					if (_deckArray[i].param.rarity == (int)Consts.RARITY.L)
					{
						if (_deckArray[i].IsAdsSkillActive())
						{
							_isEnableArray[i] = false;
							continue;
						}
					}
					// 通常レアリティの場合のアイコンチェック
					else if (_deckArray[i].IsSSkillActive())
					{
						// 既にチャージスキルのアイコンが表示されていた場合は、無効なアイコン表示
						_isEnableArray[i] = false;
						continue;
					}

					// スキルチャージスキル済みかチェック
					if (_deckArray[i].param.isSkillCharged)
					{
						// スキルチャージ済みの場合は無効なアイコン表示
						_isEnableArray[i] = false;
						continue;
					}

					_isEnableArray[i] = !_deckArray[i].IsDead();
				}
				// HPが0でないモンスターのみ有効
				else
				{
					_isEnableArray[i] = !_deckArray[i].IsDead();
				}
			}
		}
	}

	/// <summary>
	/// センターサポーターのスキル発動可能かどうか
	/// </summary>
	public bool IsAvailableSupporterSkill()
	{
		// The only blocking condition here is frozen answer time.
		if (this.IsFreezingAnswerTime)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// センターサポーターが使えないかもウィンドウ
	/// </summary>
	public void OpenSupporterSkillNotAvailableDialog()
	{
		// ダイアログを開く
		GameObject dialogObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		// The dialog is parented under the GUI manager first; the state backup is taken only after
		// it exists, and the OK close restores it.
		dialogObj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialogObj.transform.localPosition = QuizManager.DialogPosition;
		state_backup = state;
		SetState(State.SpecialSkillDialog);

		string title = string.Empty;
		string body = string.Empty;
		// Frozen answer time gets its own message; every other case uses the generic not-available
		// text.
		if (this.IsFreezingAnswerTime)
		{
			// クイズ回答不可状態
			title = GameString.GetString("BATTLE_FREEZE_ANSWERTIME_TITLE");
			body = GameString.GetString("BATTLE_FREEZE_ANSWERTIME_BODY");
		}
		else
		{
			// スキル発動出来ない系
			title = GameString.GetString("BATTLE_SUPPORTERSKILL_NOT_AVAILABLE_TITLE");
			body = GameString.GetString("BATTLE_SUPPORTERSKILL_NOT_AVAILABLE_BODY");
		}

		DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
		dialogManager.SetDialogInfo(DialogManager.TYPE_OK, title, body, (Card)null, false);
		dialogManager.SetAutoDestroy(true);
		dialogManager.SetOnCloseCompleteDelegate(delegate(int result)
		{
			SetState(state_backup);
		});
	}

	// サポーターのスキル発動、可能かどうか確認しているのでダイアログは表示されない
	public void UseSupporterSkill(Supporter supporter)
	{
		// Starts immediately with no delay and no ExAwake presentation reset, relying on the
		// caller's earlier availability check.
		this.state_backup = this.state;
		this.SetState(QuizManager.State.SpecialSkill);

		supporter.StartBattleAction(0f);
		supporter.DeactiveButtonStarting();
	}


	/// <summary>
	/// ExAwakeサポーター関連の進捗情報表示状態を確認する
	/// </summary>
	private bool CheckAndShowExAwakeSupporterProgressState()
	{
		// Shows the ExAwake progress toast and returns true only when the toast was shown and the
		// skill became usable, so the caller can skip further presentation. Without an ExAwake
		// supporter it returns false.
		ExAwakeSupporter exAwakeSupporter = EL_Singleton<DeckManager>.I.GetExAwakeSupporter();
		if (exAwakeSupporter == null)
		{
			// 存在していないので関係ない
			return false;
		}

		bool isNotNeedProgress = true;
		// Reads the first four panels; quizInfoList must hold at least four entries.
		// isNotNeedProgress turns false when any non-null panel is plain, meaning it has no
		// override, supporter or ExAwake id.
		for (int i = 0; i < 4; i++)
		{
			QuizData panelInfo = quizInfoList[i].data;
			if (panelInfo != null)
			{
				if (panelInfo.quizOverrideInfoID == 0
				&& panelInfo.supporterId == 0
				&& panelInfo.exAwakeSupporterId == 0)
				{
					isNotNeedProgress = false;
					break;
				}
			}
		}

		// The toast needs three things: the supporter asks for progress, no ExAwake panel is on
		// the board, and at least one plain panel exists.
		if (exAwakeSupporter.IsNeedShowProgress() == true
		&& CheckExistExAwakeSupporterPanel() == false
		&& isNotNeedProgress == false)
		{
			exAwakeSupporter.ShowProgressToast();

			if (exAwakeSupporter.CheckEnableSkillAction() == true)
			{
				// 進捗を進めた時に発動可能になった時も演出を行わないようする
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// ExAwakeサポーターのクイズパネルが存在しているかを確認する
	/// </summary>
	/// <returns></returns>
	private bool CheckExistExAwakeSupporterPanel()
	{
		// A panel counts only when its data exists and has a positive ExAwake supporter id.
		for (int i = 0; i < 4; i++)
		{
			// セットされているExAwakeサポーターのIDをチェックする
			if (quizInfoList[i].data != null && quizInfoList[i].data.exAwakeSupporterId > 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ExAwakeサポーターの発動によりパネル状態を更新する判定
	/// 一番正解率の高いパネルを別ジャンルのパネルに変更する
	/// </summary>
	private int SelectPanelIndexForExAwakeSupporterPanelChange()
	{
		// Picks the panel to swap for another genre. Panels with an override, supporter or ExAwake
		// id are skipped. Among the rest, the highest answerRatio is tracked twice: over all of
		// them, and in selectStickPanelIndex over only those with no GetMultipleQuizStickInfo
		// entry. The second one wins when it exists. Ties keep the lower index because the
		// comparison is strict.
		int selectPanelIndex = -1;
		int selectStickPanelIndex = -1;
		for (int i = 0; i < 4; i++)
		{
			if (quizInfoList[i].data.quizOverrideInfoID > 0)
			{
				continue;
			}

			if (quizInfoList[i].data.supporterId > 0)
			{
				continue;
			}

			if (quizInfoList[i].data.exAwakeSupporterId > 0)
			{
				continue;
			}

			if (selectPanelIndex < 0 || quizInfoList[selectPanelIndex].data.answerRatio < quizInfoList[i].data.answerRatio)
			{
				selectPanelIndex = i;
			}

			// Example: ratios 0.8 (with stick info), 0.6 (no stick info), and 0.9 on a supporter
			// panel. The 0.9 panel is skipped, selectPanelIndex becomes 0 and
			// selectStickPanelIndex becomes 1, so 1 is returned.
			bool isStickEffectPanelIndex = (GetMultipleQuizStickInfo(i) == null) ? false : true;
			if (!isStickEffectPanelIndex)
			{
				// 並びが確定しているクイズじゃなかったらジャンル変更で選択する
				if (selectStickPanelIndex < 0 || quizInfoList[selectStickPanelIndex].data.answerRatio < quizInfoList[i].data.answerRatio)
				{
					selectStickPanelIndex = i;
				}
			}
		}

		// Both stay -1 only when all four panels were skipped.
		if (selectPanelIndex < 0 && selectStickPanelIndex < 0)
		{
			return -1;
		}
		else if (selectStickPanelIndex >= 0)
		{
			return selectStickPanelIndex;
		}

		return selectPanelIndex;
	}

	/// <summary>
	/// ExAwakeサポーターの情報ダイアログを表示する
	/// </summary>
	public void CallExAwakeSupporterInfoDialog(ExAwakeSupporter exAwakeSupporter)
	{
		// The dialog state is set before the null check, so each failure branch below restores it.
		this.state_backup = this.state;
		this.SetState(QuizManager.State.SpecialSkillDialog);

		if (exAwakeSupporter == null)
		{
			SetState(state_backup);
			return;
		}

		GameObject dialog = GameObject.Instantiate(Resources.Load("Prefabs/Battle/ExAwakeSupporter/ExAwakeSupporterSkillDialog")) as GameObject;
		if (dialog != null)
		{
			dialog.transform.parent = this.transform;
			ExAwakeSupporterSkillDialog skillDialog = dialog.GetComponent<ExAwakeSupporterSkillDialog>();
			if (skillDialog != null)
			{
				skillDialog.Setup(exAwakeSupporter);
				skillDialog.Open();
				skillDialog.SetOnCloseCompleteDelegate(delegate(int result)
				{
					SetState(state_backup);
				});
			}
			else
			{
				SetState(state_backup);
			}
		}
		else
		{
			SetState(state_backup);
		}
	}

	/// <summary>
	/// ExAwakeサポーターのクイズ演出エフェクトを生成してセットする
	/// </summary>
	private void SetupExAwakeSupporterQuizEffect()
	{
		// 既存のエフェクトは削除しておく
		if (m_exAwakeSupporterQuizEffect != null)
		{
			Utils.SafeDestroy(ref m_exAwakeSupporterQuizEffect);
		}

		ExAwakeSupporter exAwakeSupporter = null;
		if (EL_Singleton<DeckManager>.IsValid())
		{
			exAwakeSupporter = EL_Singleton<DeckManager>.I.GetExAwakeSupporter();
		}
		if (exAwakeSupporter == null)
		{
			return;
		}

		ResourceHolder effectHolder = exAwakeSupporter.GetQuizEffectResource();
		if (effectHolder != null)
		{
			m_exAwakeSupporterQuizEffect = (GameObject)GameObject.Instantiate(effectHolder.Resource);
			m_exAwakeSupporterQuizEffect.transform.parent = this.transform;
			Vector3 uiPanelScreenRT = EL_Singleton<GameManager>.GetInstance().UICamera.ViewportToWorldPoint(new Vector3(1.0f, 1.0f, 0.0f));
			Vector3 uiPanelScreenLB = EL_Singleton<GameManager>.GetInstance().UICamera.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f));
			foreach (Transform child in m_exAwakeSupporterQuizEffect.transform)
			{
				if (child.name == "ExAwakeSupporter_T")
				{
					Vector3 pos = child.position;
					pos.y = uiPanelScreenRT.y + EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_Y;
					child.position = pos;
				}
				else if (child.name == "ExAwakeSupporter_B")
				{
					Vector3 pos = child.position;
					pos.y = uiPanelScreenLB.y - EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_Y;
					child.position = pos;
				}
				else if (child.name == "ExAwakeSupporter_R")
				{
					Vector3 pos = child.position;
					pos.x = uiPanelScreenRT.x + EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_X;
					child.position = pos;
				}
				else if (child.name == "ExAwakeSupporter_L")
				{
					Vector3 pos = child.position;
					pos.x = uiPanelScreenLB.x - EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_X;
					child.position = pos;
				}
			}
		}

		// 背景カラー/BGMの変更を行う
		ChangeBGColorAndBGMForExAwakeSupporterQuiz();
	}

	/// <summary>
	/// ExAwakeサポーターのクイズ演出エフェクトを解除する
	/// </summary>
	public void ResetExAwakeSupporterQuizEffect(bool isImmediate = false)
	{
		// Destroys the effect if present and always restores the tint and BGM, immediately or
		// tweened.
		if (m_exAwakeSupporterQuizEffect != null)
		{
			Utils.SafeDestroy(ref m_exAwakeSupporterQuizEffect);
		}

		// 背景カラー/BGMの変更を戻す
		ResetBGColorAndBGMForExAwakeSupporterQuiz(isImmediate);
	}

	/// <summary>
	/// ExAwakeサポーターのクイズ演出時(PlayCameraのMul変更時)の背景カラー/BGM変更を行う
	/// </summary>
	private void ChangeBGColorAndBGMForExAwakeSupporterQuiz(bool isImmediate = false)
	{
		// The immediate path sets the grey multiply color and applies the volume with a
		// zero-length fade. Otherwise iTween drives the color from the default to grey over the
		// camera move duration, calling OnUpdateSendMulBGColor on this object, while the BGM fades
		// over the same time.
		if (isImmediate)
		{
			EL_Singleton<GameManager>.I.mulBGColor = new Color(0.5f, 0.5f, 0.5f);
			EL_Singleton<SoundManager>.I.SetBGMSuppressRatio(PANEL_IN_TIME);
			EL_Singleton<SoundManager>.I.ChangeBGMVolumeWithFade(EL_Singleton<SoundManager>.I.GetBGMVolume(), 0.0f);
		}
		else
		{
			Hashtable tweenParam = iTween.Hash("from", EL_Singleton<GameManager>.I.defaultMulBGColor,
				"to", new Color(0.5f, 0.5f, 0.5f),
				"time", PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
				"onupdate", "OnUpdateSendMulBGColor",
				"absoluteapply", true);
			iTween.ValueTo(
				this.gameObject,
				tweenParam);
			EL_Singleton<SoundManager>.I.SetBGMSuppressRatio(PANEL_IN_TIME);
			EL_Singleton<SoundManager>.I.ChangeBGMVolumeWithFade(EL_Singleton<SoundManager>.I.GetBGMVolume(), PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION);
		}
	}

	/// <summary>
	/// ExAwakeサポーターのクイズ演出時(PlayCameraのMul変更時)の背景カラー/BGM変更を戻す
	/// </summary>
	private void ResetBGColorAndBGMForExAwakeSupporterQuiz(bool isImmediate = false)
	{
		// Mirror of the change method: the tint goes back to defaultMulBGColor and the suppress
		// ratio goes back to 1.0, at once or over the same duration.
		if (isImmediate)
		{
			EL_Singleton<GameManager>.I.mulBGColor = EL_Singleton<GameManager>.I.defaultMulBGColor;
			EL_Singleton<SoundManager>.I.SetBGMSuppressRatio(1.0f);
			EL_Singleton<SoundManager>.I.ChangeBGMVolumeWithFade(EL_Singleton<SoundManager>.I.GetBGMVolume(), 0.0f);
		}
		else
		{
			Hashtable tweenParam = iTween.Hash("from", new Color(0.5f, 0.5f, 0.5f),
				"to", EL_Singleton<GameManager>.I.defaultMulBGColor,
				"time", PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
				"onupdate", "OnUpdateSendMulBGColor",
				"absoluteapply", true);
			iTween.ValueTo(
				this.gameObject,
				tweenParam);
			EL_Singleton<SoundManager>.I.SetBGMSuppressRatio(1.0f);
			EL_Singleton<SoundManager>.I.ChangeBGMVolumeWithFade(EL_Singleton<SoundManager>.I.GetBGMVolume(), PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION);
		}
	}


	/// <summary>
	/// Any nonzero exAwakeSupporterId on the current quiz counts, and with no current quiz the
	/// answer is false.
	/// </summary>
	public bool IsExAwakeSupporterQuiz()
	{
		if (currentQuiz == null)
		{
			return false;
		}

		if (currentQuiz.exAwakeSupporterId == 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// ゲーム内で使用する現在使われているクイズ情報表示用のUIパネルを返却する
	/// ※現在はExAwakeサポーターのクイズ用に別途作成したパネルが存在している為の対応
	/// </summary>
	/// <returns></returns>
	public GameObject GetTargetUIPanel()
	{
		// Each GetTarget method returns the default widget. The _ExAwSpt variant is returned only
		// outside defender, coop 2P and single 3D battles, and only when the current quiz is an
		// ExAwake quiz and the variant is assigned.
		GameObject ret = Panel;

		// 3Dバトルの場合は処理をスルーする
		// defenseベースで動くものなので、3dバトルでもdefenderがかかる。
		if (EL_Singleton<GameManager>.I.IsDefender() ||
			EL_Singleton<GameManager>.I.IsCoop2P() ||
            EL_Singleton<GameManager>.I.IsSingle3dBattle())
		{
			return ret;
		}

		if (IsExAwakeSupporterQuiz() && (Panel_ExAwSpt != null))
		{
			ret = Panel_ExAwSpt;
		}

		return ret;
	}

	/// <summary>
	/// ゲーム内で使用する現在使われているクイズ情報表示用のカウントダウン用UITextを返却する
	/// ※現在はExAwakeサポーターのクイズ用に別途作成したパネルが存在している為の対応
	/// </summary>
	/// <returns></returns>
	public SysFontText GetTargetQuizSysFont()
	{
		// Same selection rule as GetTargetUIPanel, applied to the quiz text.
		SysFontText ret = sysFontText;

		// 3Dバトルの場合は処理をスルーする
		// defenseベースで動くものなので、3dバトルでもdefenderがかかる。
		if (EL_Singleton<GameManager>.I.IsDefender() ||
			EL_Singleton<GameManager>.I.IsCoop2P() ||
            EL_Singleton<GameManager>.I.IsSingle3dBattle())
		{
			return ret;
		}

		if (IsExAwakeSupporterQuiz() && (sysFontText_ExAwSpt != null))
		{
			ret = sysFontText_ExAwSpt;
		}

		return ret;
	}
	/// <summary>
	/// ゲーム内で使用する現在使われているクイズ情報表示用のカウントダウン用UITextを返却する
	/// ※現在はExAwakeサポーターのクイズ用に別途作成したパネルが存在している為の対応
	/// </summary>
	/// <returns></returns>
	public SysFontText GetTargetQuizTimeFont()
	{
		// Same selection rule, applied to the countdown text.
		SysFontText ret = timeText;

		// 3Dバトルの場合は処理をスルーする
		// defenseベースで動くものなので、3dバトルでもdefenderがかかる。
		if (EL_Singleton<GameManager>.I.IsDefender() ||
			EL_Singleton<GameManager>.I.IsCoop2P() ||
            EL_Singleton<GameManager>.I.IsSingle3dBattle())
		{
			return ret;
		}

		if (IsExAwakeSupporterQuiz() && (timeText_ExAwSpt != null))
		{
			ret = timeText_ExAwSpt;
		}

		return ret;
	}
	/// <summary>
	/// ゲーム内で使用する現在使われているクイズ情報表示用のジャンル表示用UITextを返却する
	/// ※現在はExAwakeサポーターのクイズ用に別途作成したパネルが存在している為の対応
	/// </summary>
	/// <returns></returns>
	public SysFontText GetTargetQuizGenreFont()
	{
		SysFontText ret = GenreText;

		// 3Dバトルの場合は処理をスルーする
		// defenseベースで動くものなので、3dバトルでもdefenderがかかる。
		if (EL_Singleton<GameManager>.I.IsDefender() ||
			EL_Singleton<GameManager>.I.IsCoop2P() ||
            EL_Singleton<GameManager>.I.IsSingle3dBattle())
		{
			return ret;
		}

		if (IsExAwakeSupporterQuiz() && (GenreText_ExAwSpt != null))
		{
			ret = GenreText_ExAwSpt;
		}

		return ret;
	}
	/// <summary>
	/// ゲーム内で使用する現在使われているクイズ情報表示用の難易度表示用UITextを返却する
	/// ※現在はExAwakeサポーターのクイズ用に別途作成したパネルが存在している為の対応
	/// </summary>
	/// <returns></returns>
	public SysFontText GetTargetQuizDifficultyFont()
	{
		SysFontText ret = DifficultyText;

		// 3Dバトルの場合は処理をスルーする
		// defenseベースで動くものなので、3dバトルでもdefenderがかかる。
		if (EL_Singleton<GameManager>.I.IsDefender() ||
			EL_Singleton<GameManager>.I.IsCoop2P() ||
            EL_Singleton<GameManager>.I.IsSingle3dBattle())
		{
			return ret;
		}

		if (IsExAwakeSupporterQuiz() && (DifficultyText_ExAwSpt != null))
		{
			ret = DifficultyText_ExAwSpt;
		}

		return ret;
	}

	/// <summary>
	/// ゲーム内で使用する現在使われているクイズ情報表示用の残り時間のジャンル表示用UIのパネルを返却する
	/// ※現在はExAwakeサポーターのクイズ用に別途作成したパネルが存在している為の対応
	/// </summary>
	/// <returns></returns>
	public GameObject GetTargetTimeBar()
	{
		// Same selection rule, applied to the time bar object.
		GameObject ret = timeBar;

		// 3Dバトルの場合は処理をスルーする
		// defenseベースで動くものなので、3dバトルでもdefenderがかかる。
		if (EL_Singleton<GameManager>.I.IsDefender() ||
			EL_Singleton<GameManager>.I.IsCoop2P() ||
			EL_Singleton<GameManager>.I.IsSingle3dBattle())
		{
			return ret;
		}

		if (IsExAwakeSupporterQuiz() && (timeBar_ExAwSpt != null))
		{
			ret = timeBar_ExAwSpt;
		}

		return ret;
	}
	/// <summary>
	/// ゲーム内で使用する現在使われているクイズ情報表示用の残り時間のジャンル表示用UIのラストセグパネルを返却する
	/// ※現在はExAwakeサポーターのクイズ用に別途作成したパネルが存在している為の対応
	/// </summary>
	/// <returns></returns>
	public GameObject GetTargetTimeBarHiLight()
	{
		GameObject ret = timeBarHiLight;

		// 3Dバトルの場合は処理をスルーする
		// defenseベースで動くものなので、3dバトルでもdefenderがかかる。
		if (EL_Singleton<GameManager>.I.IsDefender() ||
			EL_Singleton<GameManager>.I.IsCoop2P() ||
			EL_Singleton<GameManager>.I.IsSingle3dBattle())
		{
			return ret;
		}

		if (IsExAwakeSupporterQuiz() && (timeBarHiLight_ExAwSpt != null))
		{
			ret = timeBarHiLight_ExAwSpt;
		}

		return ret;
	}
	/// <summary>
	/// ゲーム内で使用している現在使われているクイズ情報表示用の残り時間の制御オブジェクトを返却する
	/// ※現在はExAwakeサポーターのクイズ用に別途作成したパネルが存在している為の対応
	/// </summary>
	/// <returns></returns>
	public QuizTimeGauge GetTargetQuizTimeGauge()
	{
		// Same selection rule; an unassigned ExAwake gauge falls back to the default one.
		QuizTimeGauge ret = quizTimeGauge;

		// 3Dバトルの場合は処理をスルーする
		// defenseベースで動くものなので、3dバトルでもdefenderがかかる。
		if (EL_Singleton<GameManager>.I.IsDefender() ||
			EL_Singleton<GameManager>.I.IsCoop2P() ||
			EL_Singleton<GameManager>.I.IsSingle3dBattle())
		{
			return ret;
		}

		if (IsExAwakeSupporterQuiz() && (quizTimeGauge_ExAwSpt != null))
		{
			ret = quizTimeGauge_ExAwSpt;
		}

		return ret;
	}
	/// <summary>
	/// ゲーム内で使用する現在使われているクイズ回答数パネルにセットするNumberを返却する
	/// ※現在はExAwakeサポーターのクイズ用に別途作成したパネルが存在している為の対応
	/// </summary>
	/// <returns></returns>
	public Number GetTargetQuizUINumber()
	{
		Number ret = num;

		// 3Dバトルの場合は処理をスルーする
		// defenseベースで動くものなので、3dバトルでもdefenderがかかる。
		if (EL_Singleton<GameManager>.I.IsDefender() ||
			EL_Singleton<GameManager>.I.IsCoop2P() ||
			EL_Singleton<GameManager>.I.IsSingle3dBattle())
		{
			return ret;
		}

		if (IsExAwakeSupporterQuiz() && (num_ExAwSpt != null))
		{
			ret = num_ExAwSpt;
		}

		return ret;
	}


	#region [exSprite]回答ウィンドウ非アクティブ化演出

	/// <summary>
	/// ExAwakeサポーターの回答ウィンドウは`exSprite`で作られてるのでフェードアウトさせて非アクティブ化する
	/// </summary>
	private void ResetExAwakeSupporterAnswerWindow()
	{
		// Only an active window is faded. It is set fully opaque and committed first so the fade
		// starts from alpha 1. Running tweens on it are stopped so two fades do not compete.
		// Update and complete callbacks go to this object, with false passed to the completion
		// handler.
		if (AnswerWindow_ExAwSpt != null && AnswerWindow_ExAwSpt.gameObject.activeSelf == true)
		{
			AnswerWindow_ExAwSpt.color = new Color(1, 1, 1, 1f);
			AnswerWindow_ExAwSpt.Commit();

			iTween.Stop(AnswerWindow_ExAwSpt.gameObject);
			iTween.ValueTo(
				AnswerWindow_ExAwSpt.gameObject,
				iTween.Hash(
					"from", 1f,
					"to", 0f,
					"time", PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
					"onupdate", "OnUpdateAnswerWindowExAwSptColorTween",
					"onupdatetarget", this.gameObject,
					"oncomplete", "OnCompleteAnswerWindowExAwSptColorTween",
					"oncompleteparams", false,
					"oncompletetarget", this.gameObject,
					"absoluteapply", true,
					"absolutecomplete", true
					));
		}
	}

	#endregion // [exSprite]回答ウィンドウ非アクティブ化演出


	/// <summary>
	/// バトル中の会話処理を行う必要があるか確認する
	/// </summary>
	/// <returns></returns>
	private bool IsNeedShowTalkInBattle()
	{
		// Both singletons must exist and the battle must have talk data before QuestManager
		// decides.
		if (!EL_Singleton<QuestManager>.IsValid() || !EL_Singleton<GameManager>.IsValid())
		{
			return false;
		}

		TalkInBattleData speciallData = EL_Singleton<GameManager>.I.GetTalkInBattleData();
		if (speciallData == null)
		{
			return false;
		}

		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();

		return questManager.IsNeedShowTalkInBattle();
	}

	private void ShowTalkInBattle()
	{
		if (EL_Singleton<QuestManager>.IsValid() == true)
		{
			EL_Singleton<QuestManager>.I.ShowTalkInBattle();
		}
	}

	/// <summary>
	/// サポーターUI用 ボタン制御の呼び出し
	/// </summary>
	/// <param name="isEnabled">Whether it is enabled.</param>
	private void SetEnableSupporterUIButton(bool isEnabled)
	{
		// Nothing happens if there is no current event controller or it has no ISupporterUI
		// component.
		GameObject eventControllerObj = EL_Singleton<QuestManager>.I.GetCurrentEventControllerObject();
		if (eventControllerObj != null)
		{
			var ifc = eventControllerObj.GetComponent(typeof(ISupporterUI)) as ISupporterUI;
			if (ifc != null)
			{
				ifc.SetButtonEnabled(isEnabled);
			}
		}
	}

	/// <summary>
	/// スキル制御状態参照
	/// </summary>
	/// <param name="skillData">Skill data.</param>
	/// <param name="skillType">Skill type.</param>
	/// <param name="isSpSkillAvailable">If set to <c>true</c> is sp skill available.</param>
	private bool IsSpSkillAvailableByStateBackupAndSkillType(SkillData skillData, SkillData.Type skillType, bool isSpSkillAvailable = true)
	{
		// The state rules can only raise the incoming flag to true, never lower it. Only the
		// dispel check at the end can force false. Checks use state_backup, the state before the
		// skill dialog opened, and states other than Quiz and GenreSelect leave the flag
		// unchanged.
		bool result = isSpSkillAvailable;
		// 状態チェック
		switch (state_backup)
		{
			case QuizManager.State.Quiz:
				// During a quiz, answer skills need IsValidSpecialSkillAnswer, and panel-changing
				// skill types are never raised, e.g. ShufflePanel with an incoming false stays
				// false.
				if (skillType == SkillData.Type.Answer)
				{
					if (IsValidSpecialSkillAnswer())
					{
						result = true;
					}
				}
				else if (skillType != SkillData.Type.ChangeAttribute 
					&& skillType != SkillData.Type.ShufflePanel
					&& skillType != SkillData.Type.SpecialPanel
					&& skillType != SkillData.Type.AttrShufflePanel
					&& skillType != SkillData.Type.MultipleQuiz
					&& skillType != SkillData.Type.PanelBomber
					&& !SkillData.IsSpecialPanelSkill((int) skillType)
					)
				{
					result = true;
				}
				break;
			case QuizManager.State.GenreSelect:
				// ジャンル選択の際は回答スキル以外使用可能
				if (skillType != SkillData.Type.Answer)
				{
					result = true;
				}
				break;
		}

		// ディスペル関連効果の場合、制約を掛ける
		return IsSpSkillAvailableByStateBackupAndSkillTypeDispel(skillData, result);
	}

	/// <summary>
	/// ディスペル関連効果の場合、制約を掛ける
	/// </summary>
	/// <param name="skillData"></param>
	/// <param name="isSpSkillAvailable"></param>
	/// <returns></returns>
	private bool IsSpSkillAvailableByStateBackupAndSkillTypeDispel(SkillData skillData, bool isSpSkillAvailable)
	{
		// 防衛ミッションでなければ処理終了
		if (!EL_Singleton<GameManager>.I.IsDefender()) return isSpSkillAvailable;

		// ディスペル関連効果が含まれていなければ処理終了
		switch(skillData.type)
		{
			// param is a bit set; Dispel and BreakAttack skills are restricted only when the
			// EFFECT_DISPEL bit is set, and every other type keeps its flag.
			case (int)SkillData.Type.Dispel:
			case (int)SkillData.Type.BreakAttack:
				if ((skillData.param & (1 << (int)SkillData.Param.EFFECT_DISPEL)) == 0)
				{
					return isSpSkillAvailable;
				}
				break;
			default:
				return isSpSkillAvailable;
		}

		// クイズ中のディスペルは禁止
		if (state_backup == QuizManager.State.Quiz)
		{
			// In defender battles a dispel effect is refused while a quiz was in progress, even if
			// the state rules allowed it.
			isSpSkillAvailable = false;
		}

		return isSpSkillAvailable;
	}
}
