/*
 * Runs the wish-piece rules of a quiz quest. It keeps the collected count in the shared
 * CollectPieceOfWishQuestData, clamped to 0 to 999, and drives a CollectPieceOfWishUIController
 * that is created in Initialize when the UI asset loads. Choosing a genre panel remembers and
 * shows that panel's piece count. A correct answer adds those pieces, plays the trail and
 * fly-to-counter animation and, after a delay, a voice line chosen by piece count. A wrong answer
 * plays the incorrect effect and a random voice line. Many steps are virtual for derived quests,
 * and every UI call is skipped when no UI controller exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectPieceOfWishController : QuestEventControllerBase
{
	private CollectPieceOfWishUIController m_uiController = null;
	private CollectPieceOfWishQuestData m_collectPieceData = null;
	/// <summary>
	/// Piece count of the panel chosen last, used when answer data carries no count; cleared on
	/// each genre entry.
	/// </summary>
	protected int m_savePieceNum = 0;

	/// <summary>
	/// Seconds between a correct answer and its voice line.
	/// </summary>
	protected static readonly float CORRECT_VOICE_START_WAIT_TIME = 1.8f;
	
	/// <summary>
    /// 初期化処理
    /// </summary>
    public void Initialize(CollectPieceOfWishQuestData data, bool isResume)
    {
        this.m_collectPieceData = data;

		// Only a resumed count is clamped; a fresh start uses the data's count unchanged.
		if (isResume) {
			this.m_collectPieceData.currentCount = Mathf.Clamp(this.m_collectPieceData.currentCount, 0, 999);
		}

        BattleBundleManager manager = EL_Singleton<BattleBundleManager>.GetInstance();
        Object uiObj = manager.GetEventUIResource("uip_", data.assetName);
        if (uiObj != null) {
            SetupUIController( uiObj );
		}
       }

	private void SetupUIController( Object uiObj )
	{
		GameObject uiGameObj = Instantiate( uiObj ) as GameObject;
		uiGameObj.transform.parent = base.gameObject.transform;
		Utils.InitTransform( uiGameObj.transform );

		Utils.SetUIPPositionByAssetBundleParam( ref uiGameObj );

		// The audio helper is added to this controller's object, not to the UI instance.
		VoteResultEffAudioCtrl audioCtrl = base.gameObject.AddComponent<VoteResultEffAudioCtrl>();
		if( audioCtrl != null ) {
			audioCtrl.AdjustVolume();
		}

		this.m_uiController = uiGameObj.AddComponent<CollectPieceOfWishUIController>();
		if( this.m_uiController != null ) {
			// Passes the starting count to the UI so its counter shows it straight away.
			this.m_uiController.Initialize( this.m_collectPieceData.currentCount );
		}
	}

	/// <summary>
    /// ピース加算
    /// </summary>
	protected virtual void AddPieceCount( int addCount )
    {
        // Stores the clamped total in the data object; for example, 998 plus 3 becomes 999. The UI
        // only records the number here, and its counter text changes when the fly animation calls
        // back.
        this.m_collectPieceData.currentCount = Mathf.Clamp(this.m_collectPieceData.currentCount + addCount, 0, 999);

		if (this.m_uiController != null) {
			this.m_uiController.SetCurrentPieceCount(this.m_collectPieceData.currentCount);
		}
    }
    
	public void CreatePanelPieceObject( GameObject pieceRoot, int pieceNum, int panelIndex )
	{
        if( this.m_uiController == null ) {
            return;
        }

		this.m_uiController.CreatePanelPieceObject( pieceRoot, pieceNum, panelIndex );
	}

	public virtual void PlayPanelPieceSwingAnim( int panelIndex )
	{
        if( this.m_uiController == null ) {
            return;
        }

		this.m_uiController.PlayPanelPieceSwingAnim( panelIndex );
    }

	#region Events
	protected override void OnGenreEntry( EventData data )
	{
		this.m_savePieceNum = 0;

        if( this.m_uiController == null ) {
            return;
        }

		this.m_uiController.ResetObjectSetActive();
    }

    protected override void OnSelectGenrePanelMoved( EventData data )
	{
        QuizData aData = data.obj as QuizData;
        if( aData == null ) {
            return;
        }
        
		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
		bool isMultiple = quizManager.GetIsMultipleQuiz();
        bool isPlayVoice = true;
        // In a multiple-quiz run, only the first question (current number 0) plays the selection
        // voice.
        if( isMultiple && quizManager.GetMultipleQuizCurrentQuizNum() > 0 ) {
            isPlayVoice = false;
        }

        // 音声コメント再生
        if( isPlayVoice && this.m_collectPieceData.voiceInfo != null ) {
            PlayRandomVoice( this.m_collectPieceData.voiceInfo.selectVoiceStrList );
        }
        
		int setPieceNum = aData.countUpPoint;
		this.m_savePieceNum = setPieceNum;

        if( m_uiController != null ) {
			this.m_uiController.DisplayPieceObject( setPieceNum );
		}
     }

	protected override void OnAnswered( EventData data )
	{
		bool isCorrect = false;
		int setPieceNum = 0;

		// Data that is not QuizData counts as a wrong answer with zero pieces, which then falls
		// back to the remembered panel count.
		QuizData aData = data.obj as QuizData;
		if( aData != null ) {
			setPieceNum = aData.countUpPoint;
			isCorrect	= aData.isCollect;
		}	

		if( isCorrect ) {
			DoCorrectAnswerAction( setPieceNum );
		}
		else {
			DoIncorrectAnswerAction( setPieceNum );
		}
	}

	#endregion Events

	/// <summary>
    /// バトル終了
    /// </summary>
	protected override void OnFinishBattle( EventData data )
    {
        if( this.m_uiController == null ) {
            return;
        }

		this.m_uiController.ResetObjectSetActive();
    }


	# region CorrectActon
	protected virtual void DoCorrectAnswerAction( int pieceNum )
	{
		// A correct answer worth zero pieces changes nothing: no count, effect or voice.
		if( pieceNum == 0 ) {
			return;
		}

		AddPieceCount( pieceNum );
		PlayPieceCorrectEffect( pieceNum );

		// The name is chosen now and captured by the callback, so the delayed voice matches this
		// answer.
		string voiceName = GetCorrectVoiceName( pieceNum );
		StartCoroutine( Utils.WaitForSecondsCallback( CORRECT_VOICE_START_WAIT_TIME, () => {
	    																			PlayVoice( voiceName ); } ) );
	}


	protected virtual void PlayPieceCorrectEffect( int pieceNum )
	{
		if (this.m_uiController != null) {
			this.m_uiController.PlayPieceEffect( PieceOfWishEffectController.EFFECT_TYPE.CORRECT_TRAIL, pieceNum );

			this.m_uiController.PlayPieceCorrectMoveAnim( pieceNum );
		}
	}

	# endregion CorrectActon


	# region IncorrectAction
	private void DoIncorrectAnswerAction( int pieceNum )
	{
		// Zero means the answer carried no count, so the count saved when the panel was chosen is
		// used instead.
		pieceNum = ( pieceNum != 0 ) ? pieceNum : m_savePieceNum;
		PlayPieceIncorrectEffect( pieceNum );

		List<string> incorrectVoiceStrList = GetIncorrectVoiceStrList();
		PlayRandomVoice( incorrectVoiceStrList );
	}

	/// <summary>
	/// Returns null when there is no data or no voice info; PlayRandomVoice treats null as nothing
	/// to play.
	/// </summary>
	protected virtual List<string> GetIncorrectVoiceStrList()
	{
		if( m_collectPieceData == null ) {
			return null;
		}

		if( m_collectPieceData.voiceInfo == null ) {
			return null;
		}

		return m_collectPieceData.voiceInfo.incorrectVoiceStrList;
	}


	protected virtual void PlayPieceIncorrectEffect( int pieceNum )
	{
		if (this.m_uiController != null) {
			this.m_uiController.PlayPieceEffect( PieceOfWishEffectController.EFFECT_TYPE.INCORRECT, pieceNum );
			this.m_uiController.DeactivateUnnecessaryPieceEffect( pieceNum );
			
			this.m_uiController.ActivatePieceIncorrectSE();
		}
	}

	# endregion IncorrectAction


	/// <summary>
	/// Picks one voice per piece count starting at 1, so 3 pieces reads index 2. Counts of zero or
	/// less read index 0, and a count past the end of the list gives an empty name, which PlayVoice
	/// ignores.
	/// </summary>
	protected string GetCorrectVoiceName( int pieceNum )
	{
		List<string> correctVoiceStrList = GetCorrectVoiceStrList();
		if( correctVoiceStrList == null || correctVoiceStrList.Count == 0 ) {
			return string.Empty;
		}

		string correctVoiceName = string.Empty;
		int index = Mathf.Max( 0, ( pieceNum - 1 ) );
		if( correctVoiceStrList.Count > index ) {
			correctVoiceName = correctVoiceStrList[index];
		}

		return correctVoiceName;
	}

	protected virtual List<string> GetCorrectVoiceStrList()
	{
		if( m_collectPieceData == null ) {
			return null;
		}

		if( m_collectPieceData.voiceInfo == null ) {
			return null;
		}

		return m_collectPieceData.voiceInfo.correctVoiceStrList;
	}

    protected virtual void PlayVoice( string voiceName )
    {
        if( string.IsNullOrEmpty( voiceName ) ) {
            return;
        }

        // Names in the data lack the prefix added here.
        EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + voiceName,
                                                           SoundManager.VOICE_GROUP.UI,
                                                           SoundManager.VOICE_PRIORITY.SYSTEM);
    }

	protected void PlayRandomVoice( List<string> voiceList )
    {
        if( voiceList == null || voiceList.Count == 0 ) {
            return;
        }

        // The integer Range excludes its upper bound, so any index from 0 to Count - 1 can be
        // picked.
        int randomIndex = UnityEngine.Random.Range( 0, voiceList.Count );
        string voiceName = voiceList[randomIndex];

        PlayVoice( voiceName );
    }
}
