/*
 * Runs a quiz event in which correct answers add pieces to a running total, capped at 9999. Some
 * panels also carry one of three special pieces. Initialize stores the quest data and builds the
 * UI from a bundle resource. When a panel moves, OnSelectGenrePanelMoved records its piece count
 * and special-piece type. A later correct answer updates ownership, adds the count and starts the
 * effects. When the move animation ends, the score-up effect plays. Once all three special pieces
 * are owned, a bonus is added and ownership resets. Panel selection must come before the answer,
 * because it sets m_currentSpecialPieceType, which the answer path reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectVariousPieceQuestController : CollectPieceOfWishController
{
	// ============================================================
	// プロパティ
	// ============================================================

	// UIコントローラ
	private CollectVariousPieceUIController m_uiController = null;

	// ============================================================
	private CollectVariousPieceQuestData m_collectPieceData = null;

	// 特別ピース所持しているかのチェックフラグ
	private bool m_isHavingCurrentSpecialPiece = false;

	// 特別ピースの入手状態
	private int[] m_specialPieceGetStatus = new int[3];

	// 現在の特別ピースタイプ（ピースの色）
	private int m_currentSpecialPieceType = -1;

	// ============================================================
	// メソッド
	// ============================================================

	// 初期化処理
	public void Initialize(CollectVariousPieceQuestData data, bool isResume)
	{
		m_collectPieceData   = data;
		// Arrays are assigned by reference, so marking a piece here also changes
		// data.specialPieceGetStatus.
		m_specialPieceGetStatus    = data.specialPieceGetStatus;

		// リトライ・続きから挑戦時の補正処理
		if (isResume)
		{
			// 現在値＝所持数
			m_collectPieceData.currentCount = Mathf.Clamp(m_collectPieceData.currentCount, 0, 9999);
		}

		BattleBundleManager instance = EL_Singleton<BattleBundleManager>.GetInstance();

		// The UI is built only when the bundle has a uip_ resource for this asset; otherwise
		// m_uiController stays null and the UI calls guarded by null checks do nothing.
		Object obj = instance.GetEventUIResource("uip_", data.assetName);

		// uipリソースがあれば読み込み
		if (obj != null)
		{
			SetupUIController(obj);
		}
	}

	// UIコントローラーセットアップ
	private void SetupUIController(Object uiObj)
	{
		// UIControllerを作成
		GameObject eventObj = Instantiate(uiObj) as GameObject;
		eventObj.transform.parent = gameObject.transform;
		Utils.InitTransform(eventObj.transform);

		Utils.SetUIPPositionByAssetBundleParam(ref eventObj);

		// The volume component is added to the controller's own object, not to the instantiated
		// UI.
		VoteResultEffAudioCtrl voteResInStClass = gameObject.AddComponent<VoteResultEffAudioCtrl>();

		if (voteResInStClass != null)
		{
			voteResInStClass.AdjustVolume();
		}

		m_uiController = eventObj.AddComponent<CollectVariousPieceUIController>();
		if(m_uiController != null)
		{
			// Runs after m_collectPieceData is assigned in Initialize, since the UI reads it.
			m_uiController.Initialize(m_collectPieceData);
		}
	}

	// ============================================================

	// QuestControllerから呼ばれる処理

	/// <summary>
	/// 渡されたイベントデータをもとにイベントの挙動を作る.
	/// </summary>
	protected override void OnGenreEntry(EventData data)
	{
		// 保存ピース数を初期化
		m_savePieceNum = 0;

		// 最初のジャンル立ち上げ時にUI要素を全てOFFにしておき：
		// 実際にイベント用の演出が入る時に必要に応じてONにする
		if (m_uiController == null)
		{
			return;
		}

		m_uiController.ResetObjectSetActive();
	}

	/// <summary>
	/// 戦闘終了時に呼び出されます.
	/// </summary>
	protected override void OnFinishBattle(EventData data)
	{
		if (m_uiController == null)
		{	
			return;
		}

		m_uiController.ResetObjectSetActive();
	}

	// ピース数加算
	protected override void AddPieceCount(int addCount)
	{
		// Clamped to 0..9999; e.g. 9995 plus 10 stores 9999, and a negative add cannot go below 0.
		m_collectPieceData.currentCount = Mathf.Clamp(m_collectPieceData.currentCount + addCount, 0, 9999);

		if (m_uiController != null)
		{
			m_uiController.SetCurrentPieceCount(m_collectPieceData.currentCount);
		}
	}

	/// <summary>
	/// QuizPanelが移動開始する寸前に呼び出されます.
	/// </summary>
	protected override void OnSelectGenrePanelMoved(EventData data)
	{
		QuizData sampleData = data.obj as QuizData;
		if (sampleData == null)
		{
			return;
		}

		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();

		// 複数問クイズの2問目以降はボイスを再生しない
		bool isPlayVoice = true;
		if (quizManager.GetIsMultipleQuiz() && quizManager.GetMultipleQuizCurrentQuizNum() > 0)
		{
			isPlayVoice = false;
		}

		// ピース数保存
		int pieceNum = sampleData.countUpPoint;
		m_savePieceNum = pieceNum;

		// 現在の特別ピースタイプ取得
		int specialPieceType = -1;
		// Only addItemType 1 marks a special piece, and its addItemId becomes the index into the
		// three-slot status array; -1 means none.
		if (sampleData.addItemType == 1)
		{
			specialPieceType = sampleData.addItemId;
		}
		m_currentSpecialPieceType = specialPieceType;

		// UI側処理：
		if (m_uiController != null)
		{
			// The having flag is cleared for each new panel, but only when the UI exists; it is
			// raised again by UpdateSpecialPieceGetStatus.
			m_isHavingCurrentSpecialPiece = false;
			m_uiController.DisplayPieceObject(pieceNum, specialPieceType);
		}

		// 音声再生
		if (isPlayVoice)
		{
			PlayPanelSelectVoice();
		}
	}

	// 正解系処理
	protected override void DoCorrectAnswerAction(int pieceNum)
	{
		// ピース0は何もしない
		if(pieceNum == 0)
		{
			return;
		}

		// 特別ピース所持状態更新
		UpdateSpecialPieceGetStatus();

		// 加算回数：
		int addPieceCount = CalculateAddPieceCount(pieceNum);

		// Ownership is updated before the count is added, because CalculateAddPieceCount reads
		// m_isHavingCurrentSpecialPiece, which is set there.
		AddPieceCount(addPieceCount);

		PlayPieceCorrectEffect(pieceNum);

		PlayCorrectVoice(pieceNum);
	}

	// 特別状態更新
	private void UpdateSpecialPieceGetStatus()
	{
		// A special piece that is already owned only raises the having flag; a new one is recorded
		// in the status array and the flag stays false.
		if(IsExistSpecialPiece() == false)
		{
			return;
		}

		// 所持済みチェック
		if(HaveCurrentSpecialPiece() == true)
		{
			m_isHavingCurrentSpecialPiece = true;
		}
		else
		{
			SetSpecialPieceGetStatus();
		}
	}

	// 現在取得した特別ピース持ってるかチェック
	private bool HaveCurrentSpecialPiece()
	{
		// The type is at least 0 once IsExistSpecialPiece passes, and the length check keeps the
		// index inside the array.
		if(IsExistSpecialPiece() && m_specialPieceGetStatus.Length > m_currentSpecialPieceType)
		{
			int isHavingStatus = m_specialPieceGetStatus[m_currentSpecialPieceType];
			if(isHavingStatus == 1)
			{
				return true;
			}
		}
		return false;
	}

	// 特別ピース状態
	private void SetSpecialPieceGetStatus()
	{
		if(m_specialPieceGetStatus.Length > m_currentSpecialPieceType)
		{
			m_specialPieceGetStatus[m_currentSpecialPieceType] = 1;
		}

		m_collectPieceData.specialPieceGetStatus = m_specialPieceGetStatus;
	}

	// ピース数加算数算出
	private int CalculateAddPieceCount(int pieceNum)
	{
		// The special piece counts as one of the pieces, so it is removed; if it was already
		// owned, the duplicate value is added instead. E.g. pieceNum 4 with duplicate value 2 adds
		// 3 for a new special piece, 5 for an owned one and 4 with no special piece.
		int addPieceCount = pieceNum;

		// 特別ピース所持時
		if(IsExistSpecialPiece())
		{
			addPieceCount--;

			if(m_isHavingCurrentSpecialPiece)
			{
				addPieceCount += m_collectPieceData.specialPieceDuplicateValue;
			}
		}
		return addPieceCount;
	}

	/// <summary>
	/// 正解時のパネル揺れ演出
	/// </summary>
	/// <param name="panelIndex"> アニメ対象のパネルのインデックス </param>
	public override void PlayPanelPieceSwingAnim(int panelIndex)
	{
		if ( m_uiController == null )
		{
			return;
		}

		m_uiController.PlayPanelPieceSwingAnim(panelIndex);
	}

	// ピースの正解エフェクト再生
	protected override void PlayPieceCorrectEffect(int pieceNum)
	{
		if (m_uiController != null)
		{
			m_uiController.PlayPieceEffect(PieceOfWishEffectController.EFFECT_TYPE.CORRECT_TRAIL, pieceNum);
			// OnFinishCorrectMoveAction receives the piece count once the move animation ends.
			m_uiController.PlayPieceCorrectMoveAnim(
				pieceNum, 
				m_currentSpecialPieceType,
				m_isHavingCurrentSpecialPiece,
				OnFinishCorrectMoveAction
			);
		}
	}

	// 正解移動アニメ終了時処理
	private void OnFinishCorrectMoveAction(int pieceNum)
	{
		// 特別ピース未所持時に特別ピース数を加算数から除外する
		if(IsExistSpecialPiece())
		{
			// Matches CalculateAddPieceCount for display: a newly obtained special piece is left
			// out of the shown score-up, while an owned one shows the duplicate-bonus label
			// instead.
			if(m_isHavingCurrentSpecialPiece == true)
			{
				m_uiController.PlayDuplicationBonusLabelScaleAnim();
			}
			else
			{
				// 特別ピース引いた数でアニメ
				pieceNum -= 1;
			}
		}


		if (m_uiController != null)
		{
			m_uiController.PlayPieceScoreUpEffect(pieceNum);
		}

		// 全種類特別ピース集めた演出
		if(IsGetAllSpecialPiece() == true)
		{
			// Checked after the move animation, so the completion bonus is added after the regular
			// count; this happens once every slot in the status array is nonzero.
			DoCompSpecialPieceAction();
		}
	}

	// ピースの不正解エフェクト再生
	protected override void PlayPieceIncorrectEffect(int pieceNum)
	{
		if (m_uiController != null)
		{
			m_uiController.PlayPieceEffect(PieceOfWishEffectController.EFFECT_TYPE.INCORRECT, pieceNum);
			m_uiController.DeactivateUnnecessaryPieceEffect(pieceNum);
			m_uiController.ActivatePieceIncorrectSE();
		}
	}

	// パネルにピースオブジェクトを生成
	public void CreatePanelPieceObject(GameObject pieceRoot, int pieceNum, int panelIndex, int specialPieceType)
	{
		if(m_uiController == null)
		{
			return;
		}

		m_uiController.CreatePanelPieceObject(pieceRoot, pieceNum, panelIndex, specialPieceType);
	}

	// 音声再生
	private void PlayCorrectVoice(int pieceNum)
	{
		// 特別ピースゲットしたかどうかでボイス流す
		if(IsExistSpecialPiece() && m_isHavingCurrentSpecialPiece == false)
		{
			// A newly obtained special piece plays a random rare correct voice. Otherwise, with no
			// special piece or one already owned, the voice is picked by piece count. Both are
			// delayed by CORRECT_VOICE_START_WAIT_TIME.
			List<string> rareCorrectVoiceStrList = GetRareCorrectVoiceStrList();

			StartCoroutine(Utils.WaitForSecondsCallback(CORRECT_VOICE_START_WAIT_TIME, 
				() => PlayRandomVoice(rareCorrectVoiceStrList)
			));
		}
		else
		{
			string voiceName = GetCorrectVoiceName(pieceNum);

			StartCoroutine(Utils.WaitForSecondsCallback(CORRECT_VOICE_START_WAIT_TIME, 
				() => PlayVoice(voiceName)
			));
		}
	}

	// パネル解答時音声再生
	private void PlayPanelSelectVoice()
	{
		if(m_collectPieceData == null || m_collectPieceData.voiceInfo == null)
		{
			return;
		}

		CollectVariousPieceQuestData.VoiceInfo voiceInfo = m_collectPieceData.voiceInfo;

		// Rare select voices are used when the selected panel carries a special piece.
		List<string> voiceStrList = (IsExistSpecialPiece() == false) ? voiceInfo.selectVoiceStrList : voiceInfo.rareSelectVoiceStrList;
		PlayRandomVoice(voiceStrList);
	}

	// 音声受け渡し：
	protected override List<string> GetCorrectVoiceStrList()
	{
		if (m_collectPieceData == null || m_collectPieceData.voiceInfo == null)
		{
			return null;
		}

		return m_collectPieceData.voiceInfo.correctVoiceStrList;
	}
	protected override List<string> GetIncorrectVoiceStrList()
	{
		if (m_collectPieceData == null || m_collectPieceData.voiceInfo == null)
		{
			return null;
		}

		return m_collectPieceData.voiceInfo.incorrectVoiceStrList;
	}
	private List<string> GetRareCorrectVoiceStrList()
	{
		if (m_collectPieceData == null || m_collectPieceData.voiceInfo == null)
		{
			return null;
		}
		return m_collectPieceData.voiceInfo.rareCorrectVoiceStrList;
	}

	// 全種類特別ピースゲットしたかどうか
	private bool IsGetAllSpecialPiece()
	{
		// Returns false on the first 0 slot; any other value counts as obtained.
		for (int i = 0; i < m_specialPieceGetStatus.Length; ++ i)
		{
			int getStstus = m_specialPieceGetStatus[i]; 
			if (getStstus == 0)
			{
				return false;
			}
		}
		return true;
	}

	// 全種類特別ピースゲット時のボーナス加算
	private void DoCompSpecialPieceAction()
	{
		int addCount = m_collectPieceData.specialPieceCompBonusValue;
		AddPieceCount(addCount);

		// フラグ解除
		m_specialPieceGetStatus = m_collectPieceData.specialPieceGetStatus = new int[3];

		if (m_uiController != null)
		{
			m_uiController.DoCompSpecialPieceAction();
		}
	}

	// 特別ピースあるかどうか
	private bool IsExistSpecialPiece()
	{
		return (m_currentSpecialPieceType > -1) ? true : false;
	}
	
	protected override void PlayVoice(string voiceName)
	{
		if (string.IsNullOrEmpty(voiceName))
		{
			return;
		}

		// 口パク用のオブジェクトのセットアクティブをON
		if (m_uiController != null)
		{
			m_uiController.SetCharaMouthAnimObjSetActive(true);
		}

		// The clip name gets the voice_ prefix, and OnFinishPlayVoice turns the mouth animation
		// object back off when playback ends.
		EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + voiceName, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.SYSTEM, OnFinishPlayVoice);
	}

	private void OnFinishPlayVoice()
	{
		// 口パク用のオブジェクトのセットアクティブをOFF
		if (m_uiController == null)
		{
			return;
		}

		m_uiController.SetCharaMouthAnimObjSetActive(false);
	}
}
