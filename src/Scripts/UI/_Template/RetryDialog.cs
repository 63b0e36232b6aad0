/*
 * Runs the "retry this quest" dialog: it starts hidden, takes the current retry data from
 * GameManager, and on Request() refreshes the user status and then fetches the normal quest list
 * or the event dungeon list, depending on the retry data's questType. From that list it picks the
 * quest to replay and asks the player to confirm the cost. On YES it sends a quest-step request
 * flagged as a retry. The success callbacks load the step result into GameManager and
 * PlayersStatus and switch to the RETRY_QUEST scene. Every error re-shows the same window through
 * SetInfo, and m_onCompleteHandle holds the action that the next button press will run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RetryDialog : MonoBehaviour
{

    /// <summary>
    /// Quest step id from before the retry. It is captured in GoRetryQuest/GoRetryDungeon only when
    /// QuestStepAction.stepId is positive, and the success callbacks use it to retire that earlier
    /// step.
    /// </summary>
    private int previousBattlelogStepId;
    /// <summary>
    /// Holds the new step id while QuestStepAction.stepId is briefly swapped back to the old one
    /// for RetireQuest, so the new id can be restored afterwards.
    /// </summary>
    private int currentBattlelogStepId;
    /// <summary>
    /// Set once in Initialize. It is false when the dialog is created in the RESULT scene and true
    /// in any other scene, and it gates the retire of the earlier step in all three success
    /// callbacks.
    /// </summary>
    private bool m_needRetire;
    /// <summary>
    /// Becomes true only in CheckErrorCode after ERRORCODE_RETRYHELPER_DOWNDRADE. From then on,
    /// every retry request from this component sends RETRY_FORCE instead of RETRY, because nothing
    /// shown sets it back to false.
    /// </summary>
    private bool m_isRetryForce;
    
	/// <summary>
	/// Chooses which buttons SetInfo shows: OK alone or the YES/NO pair. NONE hits the default case
	/// and leaves the buttons as they were.
	/// </summary>
	public enum BUTTON_TYPE
	{
		NONE,
		OK,
		YESNO
	}

	/// <summary>
	/// Phase recorded by ChangeState: INIT in Initialize, SETINFO then OPEN while a message is
	/// shown, WAIT once the open tween ends, and CLOSE when the window collapses.
	/// </summary>
	public enum STATE
	{
		NONE,
		INIT,
		SETINFO,
		OPEN,
		CLOSE,
		WAIT,
		CHECK,
		READY_GO,
		CANOT_GO,
		USE_CRYSTAL
	}

	/// <summary>
	/// Value passed to m_onCompleteHandle: OK from the single button, YES or NO from the pair.
	/// </summary>
	public enum RESULT_TYPE
	{
		OK,
		NO,
		YES
	}

	/// <summary>
	/// Its integer value (RETRY = 1, RETRY_FORCE = 2 by declaration order) is sent as the isRetry
	/// argument of the step requests.
	/// </summary>
	public enum RETRY_TYPE
	{
		NONE,
		RETRY,
		RETRY_FORCE
	}

	/// <summary>
	/// Codes compared against server results. ERRORCODE_CANNOT_RETRY is also passed in locally when
	/// no retry data exists, so local and server refusals end in the same message.
	/// </summary>
	private const int ERRORCODE_RETRYDATA_INVALID			= -33;
	private const int ERRORCODE_END_DATE					= -3;
	private const int ERRORCODE_RETRYHELPER_DOWNDRADE		= -5;
	private const int ERRORCODE_CANNOT_RETRY				= -6;

	/// <summary>
	/// Values of m_retryData.questType that pick the normal quest path or the event dungeon path.
	/// In OnCompleteRecieveUserStatus any other value ends in the cannot-retry message.
	/// </summary>
	private const int QUEST_TYPE_MAN						= 1;
	private const int QUEST_TYPE_DUNGEON					= 2;
	/// <summary>
	/// When m_retryData.exMode equals EXMODE_HIGHQUIZSTRUGGLE, GoRetryDungeon takes the high-quiz
	/// request. PVN_EX_MODE_HIGHQUIZ is sent to the server as its string form, "1".
	/// </summary>
	private const int EXMODE_HIGHQUIZSTRUGGLE				= 1;
	private const int PVN_EX_MODE_HIGHQUIZ					= 1;

	/// <summary>
	/// Helper relation stored in retry data. OnQuestStepDataComplete derives it from the two follow
	/// flags, and the next retry sends it back as helperStatus.
	/// </summary>
	private const int HELPER_STATUS_NO_FRIEND				= 0;
	private const int HELPER_STATUS_FRIEND					= 1;
	private const int HELPER_STATUS_FOLLOW_UP				= 2;
	private const int HELPER_STATUS_FOLLOW_DOWN				= 3;
	
	//Dialogのサイズが変わる可能性があるので、ObjectのAnchorは使わない。

	[SerializeField] private GameObject m_window;
	[SerializeField] private exSpriteBorder m_frame;

	/// <summary>
	/// Title background, hidden together with the header text when SetInfo receives a null or empty
	/// header.
	/// </summary>
	[SerializeField] private GameObject m_tittleBG;

	/// <summary>
	/// SetInfo shows and enables either the OK button alone or the YES and NO buttons together.
	/// Initialize hides and disables all three.
	/// </summary>
	[SerializeField] private EX2D_Button m_buttonOk;
	[SerializeField] private EX2D_Button m_buttonNo;
	[SerializeField] private EX2D_Button m_buttonYes;

	/// <summary>
	/// Header and body labels. SetInfo hides each one whose text is null or empty.
	/// </summary>
	[SerializeField] private SysFontText m_headerSysfont;
	[SerializeField] private SysFontText m_bodySysfont;


	private STATE m_state;
	
	/// <summary>
	/// Action for the next button press. The button handlers call it once and then clear it, so
	/// each SetInfo that expects an answer installs a new one after the message is set.
	/// </summary>
	private Action<RESULT_TYPE> m_onCompleteHandle;
	
	/// <summary>
	/// Quest picked for the normal path in OnCompleteRecieveQuestDataList. GoRetryQuest sends it,
	/// and OnQuestStepDataComplete fills it and stores it as the current quest.
	/// </summary>
	private QuestData m_retryQuestData;
	/// <summary>
	/// Quest picked for the event dungeon path. CheckErrorCode also reads it to build the -7 and -9
	/// messages.
	/// </summary>
	private QuestDataForEventDungeon m_retryQuestDataForEvent;
	
    /// <summary>
    /// Retry description read from GameManager when the component wakes. Its questType, stageId or
    /// dungeonId, questIndex, exMode, helperStatus and mrRoomID steer every request in this class.
    /// </summary>
    private QuestRetryData m_retryData;
    /// <summary>
    /// True only when retry data was found in Initialize. Otherwise the list requests are skipped
    /// and the cannot-retry message is shown instead.
    /// </summary>
    private bool m_canRetry;

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------

	void Awake()
	{
		// Awake runs Initialize, so the window is hidden and the retry data is captured before any
		// caller reaches Request.
		Initialize();
	}


	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	
	private void Initialize()
	{
		ChangeState( STATE.INIT );

		// The window and all three buttons start hidden and disabled. The first SetInfo decides
		// which of them appear.
		m_window.SetActive(false);

		m_buttonOk.gameObject.SetActive(false);
		m_buttonOk.ButtonEnable = false;

		m_buttonNo.gameObject.SetActive(false);
		m_buttonNo.ButtonEnable = false;

		m_buttonYes.gameObject.SetActive(false);
		m_buttonYes.ButtonEnable = false;

		// A Y scale of 0 collapses the window vertically, so Open's tween can grow its height from
		// 0 to 1.
		m_window.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
		
		GameManager gm = GameManager.GetInstance();
        // Null retry data leaves m_canRetry false, which later turns the list request into the
        // cannot-retry message.
        m_retryData = gm.GetCurrentQuestRetryData();
        if( m_retryData != null )
        {
            m_canRetry = true;
        }		

		GameManager.SceneState currentScene = gm.GetCurrentScene();
		// Opened from the RESULT scene there is no running quest step to retire, so m_needRetire
		// stays false there.
		if ( currentScene == GameManager.SceneState.RESULT ) {
			m_needRetire = false;
		} else {
			m_needRetire = true;
		}
	}


	private void ChangeState( STATE state )
	{
		m_state = state;
	}


	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	
	private void Open()
	{
		// Stopping any running tween first keeps a pending close from fighting the open animation.
		// The window then grows to full height in 0.3 s, and iTween calls OnOpenComplete by name
		// on this object when it finishes.
		ChangeState( STATE.OPEN );

		iTween.Stop( m_window );
		m_window.SetActive(true);
		iTween.ScaleTo( m_window,
			iTween.Hash(
			"y", 1.0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad,
			"time", 0.3f,
			"oncomplete", "OnOpenComplete",
			"oncompletetarget", gameObject)
		);
	}
	
	private void OnOpenComplete()
	{
		// Reached through iTween's oncomplete message when the open tween ends.
		ChangeState( STATE.WAIT );
	}
	
	
	private void Close( bool needDestroy = false )
	{
		// Shrinks the whole window to zero in 0.2 s. needDestroy travels through oncompleteparams
		// to OnCloseComplete. Close() without an argument collapses the window but keeps this
		// object, so a request that is still pending can reopen it later.
		ChangeState( STATE.CLOSE );

		iTween.ScaleTo( m_window,
			iTween.Hash(
			"scale", Vector3.zero,
			"islocal", true,
			"time", 0.2f,
			"oncomplete", "OnCloseComplete",
			"oncompletetarget", gameObject,
			"oncompleteparams", needDestroy)
		);

	}
	
	private void OnCloseComplete(bool needDestroy)
	{
		// The GameObject is destroyed only when Close was called with true. Otherwise it stays
		// hidden at zero scale, ready for the next SetInfo.
		if( needDestroy )
		{
			Destroy( gameObject );
		}
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------

	private void SetInfo( BUTTON_TYPE type, string header, string body )
	{
		// Every message, from confirmation to network error, goes through here. Resetting the Y
		// scale to 0 makes each new message replay the open animation, even when the window is
		// already showing.
		ChangeState( STATE.SETINFO );

        m_window.transform.localScale = new Vector3 (1.0f, 0.0f, 1.0f);

		switch( type )
		{
		case BUTTON_TYPE.OK:
			m_buttonOk.gameObject.SetActive(true);
			m_buttonOk.ButtonEnable = true;
			
			m_buttonNo.gameObject.SetActive(false);
			m_buttonNo.ButtonEnable = false;

			m_buttonYes.gameObject.SetActive(false);
			m_buttonYes.ButtonEnable = false;
			break;
		case BUTTON_TYPE.YESNO:
			m_buttonNo.gameObject.SetActive(true);
			m_buttonNo.ButtonEnable = true;

			m_buttonYes.gameObject.SetActive(true);
			m_buttonYes.ButtonEnable = true;
			
			m_buttonOk.gameObject.SetActive(false);
			m_buttonOk.ButtonEnable = false;
			break;
		default:
			break;
		}

		// A null header, as used for the -9 error, hides both the header label and the title
		// background.
		if( !string.IsNullOrEmpty(header) )
		{
			m_headerSysfont.gameObject.SetActive(true);
			m_headerSysfont.Text = header;
		}
		else
		{
			m_headerSysfont.gameObject.SetActive(false);
			m_tittleBG.SetActive(false);
		}
		
		if( !string.IsNullOrEmpty(body) )
		{
			m_bodySysfont.gameObject.SetActive(true);
			m_bodySysfont.Text = body;
		}
		else
		{
			m_bodySysfont.gameObject.SetActive(false);
		}
		
		// Open runs last, so the buttons and texts are already in place when the window starts
		// growing.
		Open();
	}

	private void SetOnCompleteDelegate( Action<RESULT_TYPE> _action )
	{
		m_onCompleteHandle = _action;
	}

	//リトライボタン押下時の各長押下前処理を設定
	private void SetOnCompleteDelegateGoRetry()
	{
		// Installs the retry handler that matches questType. The other value of questType leaves
		// m_onCompleteHandle unchanged. CheckErrorCode uses this so that YES after an error
		// resends the step request.
		if( m_retryData.questType == QUEST_TYPE_DUNGEON ) {
			//--イベントダンジョンの場合はここ
			SetOnCompleteDelegate( GoRetryDungeon );
		} else if( m_retryData.questType == QUEST_TYPE_MAN ) {
			//--イベントダンジョンではない場合。つまり、通常のクエストからはここ
			SetOnCompleteDelegate( GoRetryQuest );
		}
	}


	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------

	private void OnPressedButtonOk( EX2D_Button button )
	{
		// With a handler set, OK reports RESULT_TYPE.OK to it. Without one, as after every OK-only
		// message shown with a null handler, OK closes and destroys the dialog.
		if( m_onCompleteHandle != null )
		{
			m_onCompleteHandle( RESULT_TYPE.OK );
			SetOnCompleteDelegate(null);
		}
		else
		{
			Close( true );
		}
	}

	/// <summary>
	/// NO acts only through the handler. Every handler installed in this class closes and destroys
	/// the dialog on NO.
	/// </summary>
	private void OnPressedButtonNo( EX2D_Button button )
	{
		if( m_onCompleteHandle != null )
		{
			m_onCompleteHandle( RESULT_TYPE.NO );
			SetOnCompleteDelegate(null);
		}
	}

	/// <summary>
	/// YES runs the handler, which usually starts a request, and then collapses the window without
	/// destroying it. The request's callback either changes scene or reopens the window through
	/// SetInfo.
	/// </summary>
	private void OnPressedButtonYes( EX2D_Button button )
	{
		if( m_onCompleteHandle != null )
		{
			m_onCompleteHandle( RESULT_TYPE.YES );
			SetOnCompleteDelegate(null);
		}
		
		Close();
	}


	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------

	public void Request()
	{
		// Entry point. It first refreshes the user status from the server; the confirmation built
		// later reads StaminaView and currentEventPoint from PlayersStatus.
		PlayersStatus playerStatus = PlayersStatus.GetInstance();
		playerStatus.NetworkRequest_UserStatusData(OnCompleteRecieveUserStatus);
	}
	
	public void OnCompleteRecieveUserStatus( int result )
	{
		// Only a positive result counts as success, so 0 goes to the timeout message as well.
		if( result > 0 )
		{
		    if( m_retryData.questType == QUEST_TYPE_DUNGEON )
            {
                RequestDungeonList();
            }
            else if( m_retryData.questType == QUEST_TYPE_MAN )
            {
                RequestQuestList();
            }
            else
            {
                OnCompleteRecieveQuestDataList( ERRORCODE_CANNOT_RETRY, null );
            }

		}
		else
		{
			// On failure, YES repeats the whole Request, status refresh included, and NO closes
			// and destroys the dialog.
			SetInfo(BUTTON_TYPE.YESNO, GameString.GetString("QUESTRETRY"), GameString.GetString("NETWORK_ERROR_TIMEOUT_YESNO"));
			SetOnCompleteDelegate(
				(RESULT_TYPE type) => {
				if( type == RESULT_TYPE.YES)
				{
					Request();
				}
				else
				{
					Close(true);
				}
			});
		}
	}

    private void RequestQuestList()
    {
        // Without retry data this skips the network and passes ERRORCODE_CANNOT_RETRY straight to
        // the same callback, giving one path for the message.
        if( m_canRetry )
        {
            NetworkRequestManager.GetInstance().requestQuestDataList( m_retryData.stageId
                                                                    , AbstractNetworkAction.userId
                                                                    , OnCompleteRecieveQuestDataList );
        }
        else
        {
            OnCompleteRecieveQuestDataList( ERRORCODE_CANNOT_RETRY, null );
        }
    }

    
    private void RequestDungeonList()
    {
        if( m_canRetry )
        {
            // m_canRetry is true at this point because of the check above.
            NetworkRequestManager.GetInstance().requestListEventDungeon( m_retryData.dungeonId
                                                                        , OnCompleteRecieveDungeonDataList
                                                                        , 0
                                                                        , m_canRetry
                                                                        );
        }
        else
        {
            OnCompleteRecieveDungeonDataList( ERRORCODE_CANNOT_RETRY, null );
        }
    }
    

	private void OnCompleteRecieveQuestDataList(int requestResult, ArrayList questList)
	{
		// The old handler is cleared first. Branches that show an OK message leave it null, so OK
		// then destroys the dialog.
		SetOnCompleteDelegate(null);
		
		// The two specific codes are tested before the generic negative branch, which would
		// otherwise catch them as network errors.
		if(requestResult == ERRORCODE_CANNOT_RETRY)
		{
			SetInfo(BUTTON_TYPE.OK, GameString.GetString("QUESTRETRY"), GameString.GetString("QUESTRETRY_CANNOT_RETRY"));
		}
		else if(requestResult == ERRORCODE_END_DATE)
		{
			SetInfo(BUTTON_TYPE.OK, GameString.GetString("QUESTRETRY"), GameString.GetString("QUESTRETRY_END_DATE"));
		}
		else if(requestResult < 0)
		{
			// On a network error, YES repeats only the quest list request, not the user status
			// refresh.
			SetInfo(BUTTON_TYPE.YESNO, GameString.GetString("NETWORK_ERROR_H"), DialogManager.GetInstance().GetNetworkErrorMessage(DialogManager.TYPE_QUEST, requestResult));
			SetOnCompleteDelegate(
				(RESULT_TYPE type) => {
				if( type == RESULT_TYPE.YES)
				{
					RequestQuestList();
				}
				else
				{
					Close(true);
				}
			});
		}
		else
		{
			// On success the confirmation shows the quest's requiredAction next to the player's
			// StaminaView, and YES leads to GoRetryQuest.
			m_retryQuestData = GetCurrentDifficultyQuest(questList);

			SetInfo(BUTTON_TYPE.YESNO,
				GameString.GetString("QUESTRETRY"),
				string.Format( GameString.GetString("QUESTRETRY_MP_CHECK"), m_retryQuestData.requiredAction, PlayersStatus.GetInstance().StaminaView ));
			SetOnCompleteDelegate( GoRetryQuest );
		}
	}
	
	private void OnCompleteRecieveDungeonDataList(int requestResult, ArrayList questList)
	{
		SetOnCompleteDelegate(null);
		
		if(requestResult == ERRORCODE_CANNOT_RETRY)
		{
			SetInfo(BUTTON_TYPE.OK, GameString.GetString("QUESTRETRY"), GameString.GetString("QUESTRETRY_CANNOT_RETRY"));
		}
		else if(requestResult == ERRORCODE_END_DATE)
		{
			SetInfo(BUTTON_TYPE.OK, GameString.GetString("QUESTRETRY"), GameString.GetString("QUESTRETRY_END_DATE"));
		}
		else if(requestResult < 0)
		{
			SetInfo(BUTTON_TYPE.YESNO, GameString.GetString("NETWORK_ERROR_H"), DialogManager.GetInstance().GetNetworkErrorMessage(DialogManager.TYPE_QUEST, requestResult));
			SetOnCompleteDelegate(
				(RESULT_TYPE type) => {
				if( type == RESULT_TYPE.YES)
				{
					RequestDungeonList();
				}
				else
				{
					Close(true);
				}
			});
		}
		else
		{
			// The dungeon list entries are cast to the event quest type, so the list must hold
			// QuestDataForEventDungeon objects.
			m_retryQuestDataForEvent = (QuestDataForEventDungeon)GetCurrentDifficultyQuest(questList);
			
			QuestData.RequiredActionPoint actionPoint = m_retryQuestDataForEvent.requiredActionPoint;
			
			// Quests priced in event points get a message with the point unit, the cost and the
			// player's currentEventPoint. All others get the stamina message used by the normal
			// path.
			if( m_retryQuestDataForEvent.requiredActionPoint != null )
			{
				SetInfo(BUTTON_TYPE.YESNO,
					GameString.GetString("QUESTRETRY"),
					string.Format( GameString.GetString("QUESTRETRY_ITEM_CHECK"), 
					              actionPoint.useStrUnit, actionPoint.usePt, actionPoint.ptUnit,
					              actionPoint.useStrHead, PlayersStatus.GetInstance().currentEventPoint, actionPoint.ptUnit
					));

			}
			else
			{

			SetInfo(BUTTON_TYPE.YESNO,
				GameString.GetString("QUESTRETRY"),
				string.Format( GameString.GetString("QUESTRETRY_MP_CHECK"), m_retryQuestDataForEvent.requiredAction, PlayersStatus.GetInstance().StaminaView ));
			}
			
			SetOnCompleteDelegate( GoRetryDungeon );
		}
	}
	
	/// <summary>
	/// Picks the quest to replay. It stores the fetched list in GameManager, groups it by
	/// difficulty, and indexes the player's difficulty group with the saved questIndex.
	/// </summary>
	private QuestData GetCurrentDifficultyQuest(ArrayList questList)
	{
		GameManager gm = GameManager.GetInstance();
		// This replaces GameManager's quest list with the freshly fetched one, which
		// GetQuestDataDictByMode then groups.
		gm.SetQuestDataList( questList );
		
		Dictionary<DifficultyMode,ArrayList> modeDic = gm.GetQuestDataDictByMode();
		DifficultyMode mode =  gm.GetUserDifficultyMode();
		
		// If the player's mode has no entry, Normal is used. For example, with the mode at Hard
		// and a list holding only Normal quests, the result is the Normal entry at questIndex.
		if( modeDic.ContainsKey( mode ) == false ) 
		{
			mode = DifficultyMode.Normal; 
		}
		
		return (QuestData)( modeDic[mode][ m_retryData.questIndex ] ); 

	}

	private void GoRetryQuest( RESULT_TYPE resultType )
	{

		// NO closes and destroys the dialog. Any other result, including YES passed in after a
		// crystal exchange, sends the step request.
		if( resultType == RESULT_TYPE.NO )
		{
			Close(true);
		}
		else
		{
			//リトライ前のバトルログを保持
			if ( QuestStepAction.stepId > 0 ) {
				previousBattlelogStepId = QuestStepAction.stepId;
			}

			GameManager gm = GameManager.GetInstance();
			// Each retry gets a new quest token and the first non-expired helper. helperStatus
			// from the old retry data tells the server the helper relation.
			string questToken = Utils.GenerateQuestToken();
    		HelperData[] helpers = gm.GetHelpersWithoutExpired();
			
			int isRetry;

			if( m_isRetryForce == true ) {
				isRetry = (int)RETRY_TYPE.RETRY_FORCE;
			} else {
				isRetry = (int)RETRY_TYPE.RETRY;
			}

			NetworkRequestManager.GetInstance().requestQuestStepData( m_retryQuestData
			                                                         , AbstractNetworkAction.userId
			                                                         , gm.GetMainDeckNo()
			                                                         , gm.GetHelperVersion()
			                                                         , helpers[0].status.userId
			                                                         , questToken
			                                                         , OnQuestStepDataComplete
			                                                         , false
			                                                         , isRetry
			                                                         , m_retryData.helperStatus
			);
		}
	}
	
	private void GoRetryDungeon( RESULT_TYPE resultType )
	{
		if( resultType == RESULT_TYPE.NO )
		{
			Close(true);
		}
		else
		{
			//リトライ前のバトルログを保持
			if ( QuestStepAction.stepId > 0 ) {
				previousBattlelogStepId = QuestStepAction.stepId;
			}

			GameManager gm = GameManager.GetInstance();
			string questToken = Utils.GenerateQuestToken();

			int isRetry;
			
			if( m_isRetryForce == true ) {
				isRetry = (int)RETRY_TYPE.RETRY_FORCE;
			} else {
				isRetry = (int)RETRY_TYPE.RETRY;
			}

			// The high-quiz mode sends no helper (0), room flag 0 and an empty room id. Its result
			// goes to OnHighQuizQuestStepDataComplete instead of the event dungeon callback.
			if( m_retryData.exMode == EXMODE_HIGHQUIZSTRUGGLE )
			{
                NetworkRequestManager.GetInstance().requestEventDungeonStep( m_retryQuestDataForEvent
				                                                            , gm.GetMainDeckNo()
				                                                            , PVN_EX_MODE_HIGHQUIZ.ToString()
				                                                            , 0
				                                                            , questToken
				                                                            , OnHighQuizQuestStepDataComplete
				                                                            , false
				                                                            , isRetry
				                                                            , 0
				                                                            , 1
				                                                            , string.Empty
				                                                            , PlayersStatus.GetInstance().GetQuestConditionClearState()
				                                                            );
			}
			else
			{
				// Normal event dungeons send the first non-expired helper. The room flag is 1 only
				// when mrRoomID is non-empty: for example, an empty id sends 0 with an empty
				// string, and "abc" sends 1 with "abc".
				HelperData[] helpers = gm.GetHelpersWithoutExpired();

				NetworkRequestManager.GetInstance().requestEventDungeonStep( m_retryQuestDataForEvent
				                                                            , gm.GetMainDeckNo()
				                                                            , gm.GetHelperVersion()
				                                                            , helpers[0].status.userId
				                                                            , questToken
				                                                            , OnEventDungeonStepComplete
				                                                            , false
				                                                            , isRetry
				                                                            , m_retryData.helperStatus
				                                                            , string.IsNullOrEmpty( m_retryData.mrRoomID ) ? 0 : 1
				                                                            , m_retryData.mrRoomID
				                                                            , PlayersStatus.GetInstance().GetQuestConditionClearState()
				                                                            );
			}

		}
	}
	
	/// <summary>
	/// Applies a successful normal-quest step result. When CheckErrorCode returns false it has
	/// already shown its own message and handler, so nothing is loaded.
	/// </summary>
	private void OnQuestStepDataComplete(int resultu, QuestStepResultData resultData)
    {
		GameManager gm = GameManager.GetInstance();
		
		if(CheckErrorCode(resultu, resultData))
        {
			// Intermediate data from the previous attempt is reset before any new step data is
			// stored.
			gm.ResetQuestIntermediateData();

			//今回のリトライ前のバトルログを捨て、リトライ前の情報を開放(Unity3d化した時のマイグレーション対策バージョン)
			if ( previousBattlelogStepId > 0 && m_needRetire == true ) {
				currentBattlelogStepId = QuestStepAction.stepId;
				QuestStepAction.stepId = previousBattlelogStepId;
				QuestManager.GetInstance().RetireQuest();
				gm.isRetry = true;	// Retire出来てしまうと、スカウトのデータの破棄があるが、Retryのデータを残したいので、データ破棄をしないフラグを立てておく。
				QuestStepAction.stepId = currentBattlelogStepId;
			}

			PlayersStatus playerStatus = PlayersStatus.GetInstance();
            
			playerStatus.SetUserStatusData(resultData.userStatusData, true);	// 他で使われた後ならセット処理は不要だが時間およびＨＰの初期セットが必要なのでここで読む	@F0003
			playerStatus.SetupLastExpData();
            
			// Per-quest player state is reset: saver index to -1, quiz log emptied, PvN and
			// continue data cleared, and then OnStartQuest runs.
			playerStatus.saversIndex = -1;
			playerStatus.quizLog.Clear();

			playerStatus.ResetPvnMySaveData();		//// PvNの向上結果データ
			playerStatus.ResetContinueToken();

			playerStatus.OnStartQuest();
            
			gm.SetCurrentQuestStepData(resultData.questStepData);
			gm.CostOverDeckStatusDownType	= resultData.costOverDeckStatusDownType;
			
			// This reads the current step data back from GameManager, so it has to come after
			// SetCurrentQuestStepData above.
			m_retryQuestData.ConvertSupporterListFromQuestStepData( gm.GetCurrentQuestStepData() );

			// ヘルパー関連
			if( gm.IsNeedHelperQuestMode() ) 
			{
		        gm.currentHelper = resultData.helperLeaderCard;
		        gm.currentHelperJSONObject = resultData.helperLeaderCard.LastUserDeckJSONObject ;
		        gm.currentHelpUserStatusData = resultData.helpUserStatusData;
		        gm.currentHelpUserStatusJSONObject = resultData.helpUserStatusData.LastUserStatusJSONObject ;
			}
			
			gm.SetSpecialPanelData( resultData.spPanelData );
			gm.SetCharSpecialPanelDataList( resultData.charSpPanelDataList );
			gm.SetEnemySpPanelDataList( resultData.enemySpPanelDataList );
			gm.SetCharSpSupportDataList( resultData.spSupportDataList );
			
			gm.SetRevivalEffectData(resultData.revivalEffectData);
			gm.SetRevivalEnemyData(resultData.revivalEnemyData);
			gm.SetRepopEnemyData(resultData.repopEnemyData);
			gm.SetEndlessBattleData( resultData.endlessBattleData );
			
			gm.SetNewQuizPanelData(resultData.nQPanelData);
			gm.SetDifficultyPanelData(resultData.dPanelData);
			gm.SetQuizGenrePanelData(resultData.gPanelData);
			gm.SetCurrentMultiAnswerQuizDataList( resultData.multiAnswerQuizDataList );
			gm.SetExGenrePanelData( resultData.exGenrePaneldata );
			gm.SetCardIdGroupData( resultData.cardIdGroupData );
            
			gm.SetScoreAttackData( resultData.scoreAttackData );

            // サポータ撃破報酬.
            if( m_retryQuestData.hasSupporterKillReward() ) {
                KillRewardQuestData killReward = new KillRewardQuestData();
                killReward.CreateAndSetKillRewardTargetArray( m_retryQuestData );
                gm.SetKillRewardQuestData( killReward );
            }

			 gm.SetCollectCoinsScoreData( resultData.collectCoinsScoreData );
			gm.SetCollectPieceOfWishQuestData( resultData.collectPieceOfWishQuestData );
			gm.SetIngameRuleData( resultData.ingameRuleData );
			gm.SetTowerDungeonFloorData( resultData.towerDungeonFloorData );
			gm.SetCollectVariousPieceQuestData( resultData.collectVariousPieceQuestData );
			
			// Runs after the helper block, so on stage 10 it overrides the helper that was just
			// assigned.
			if( PlayersStatus.GetInstance().currentStageId == 10 )
			{
				//リーダーレベルイベントのステージ10では、サポート枠にLvが最大の人が固定でくるため、
				//一応サポート枠は使ってないように扱う
				gm.currentHelper = null;
			}


			gm.SetUserDeckDataList(resultData.userDeckDataList);

			gm.SetCurrentQuizDataList(resultData.quizDataList);
			gm.SetCurrentSSQuizInfosList( resultData.ssQuizInfosList );
			gm.SetLinkingPanelFinalAttackRatioList( resultData.singleRaidAttackFinalRatio );
			gm.SetSingleRaidPercentageAttackBase( resultData.singleRaidPercentageAttackBase );
			
			gm.SetQuizOverrideInfoList( resultData.quizOverrideInfoList );
			gm.SetWholeSingleQteList( resultData.wholeSingleQteList );
			gm.SetQuizOverrideOption( resultData.quizOverrideOption );

			gm.SetMassiveRaidData( resultData.massiveRaidData );
					
			// The follow flags are stored as 1 or 0 integers on PlayersStatus.
			playerStatus.isSaverFollow		= ( resultData.isHelperFollow   == true ) ?  1 : 0;
			playerStatus.isSaverFollower	= ( resultData.isHelperFollower == true ) ?  1 : 0;
        
			playerStatus.SetStageId(m_retryData.stageId);
			// The stage name from the retry data becomes the quest's title before the quest is
			// stored as current.
			m_retryQuestData.stageTitle = m_retryData.stageName;
			gm.SetCurrentQuestData(m_retryQuestData);
			
			gm.defenderTotalDamageNum = 0;
			
			// 獲得アイテム情報セット
			List<TreasureBoxData> boxDataList = new List<TreasureBoxData>();
			// The server list is copied into a typed list, and each entry must be a
			// TreasureBoxData or the cast throws.
			for(int i=0; i<resultData.treasureBoxList.Count; i++) {
				boxDataList.Add((TreasureBoxData)resultData.treasureBoxList[i]);
			}
			gm.TreasureBoxDataList = boxDataList;

			gm.SetTriumphNormalSEOff(resultData.triumphNormalSEOff);
			gm.SetTriumphBossSEOff(resultData.triumphBossSEOff);
			
			gm.SubmissionPostFlag = resultData.smPostFlag;
			
			//カットインデータを取得
			gm.SetCutInEffectData(resultData.cutInEffectData);
			
			//クエスト申請中のプリペイド
			playerStatus.questPrepaidData = resultData.questPrepaidData;

			//ユーザーが選択した最後の属性情報保存（次のガチャ時に初期表示で使用する）
			gm.SetUserExAwakeInfo( resultData.userExAwakeInfo ); 

			gm.SetSingle3dBattleData(resultData.single3dBattleData);
			gm.SetTalkInBattleData(resultData.talkInBattleData);
			gm.IsPlayAfterBossStartTalk = true;

			DataUtils.ResetCoopQuizDataListAndAdditionalReward();

			// Builds the retry data for the next retry of this quest from the saved ids and this
			// result. Outside helper mode, helperId and helperStatus keep QuestRetryData's own
			// defaults.
			QuestRetryData questRetryData = new QuestRetryData();
			questRetryData.stageId = m_retryData.stageId;
			questRetryData.questIndex = m_retryData.questIndex;
	        questRetryData.questType = QUEST_TYPE_MAN;
	        questRetryData.stageName = m_retryData.stageName;
	        if( gm.IsNeedHelperQuestMode() )
	        {
                questRetryData.helperId = resultData.helpUserStatusData.userId;
    
		        // For example, isHelperFollow true and isHelperFollower false gives FOLLOW_UP (2),
		        // while both true gives FRIEND (1).
		        if( resultData.isHelperFollow && resultData.isHelperFollower )
		        {
                    questRetryData.helperStatus = HELPER_STATUS_FRIEND;
                }
		        else if( resultData.isHelperFollow == true && resultData.isHelperFollower == false )
		        {
                    questRetryData.helperStatus = HELPER_STATUS_FOLLOW_UP;
                }
		        else if( resultData.isHelperFollow == false && resultData.isHelperFollower == true )
		        {
                    questRetryData.helperStatus = HELPER_STATUS_FOLLOW_DOWN;
                }
		        else
		        {
                    questRetryData.helperStatus = HELPER_STATUS_NO_FRIEND;
                }
            }

            // The again flag and partial limit type from the server are carried into the new retry
            // data.
            questRetryData.canAgain = resultData.againFlag;
            questRetryData.parcialLimitType = resultData.retryParcialLimitType;
            gm.SetCurrentQuestRetryData( questRetryData );
            
            gm.cheatPattern = GameManager.CheatPattern.None;
            
            if( CheatManager.GetInstance() != null )
            {
 				CheatManager.GetInstance().SendLogListClear();
            }

			//クエスト開始_正常処理(リトライ)
			GameManager.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();

			// Closing sequence shared by all three success paths: mark the move into the game,
			// clear buffs, save deck and player status, then change scene.
			gm.SetGotoInGame(true);
			playerStatus.ClearBuffData();
			playerStatus.SaveMultiDeckData();	//ガチャ進化したデータを記録しておく
			playerStatus.SaveAllPlayerStatus(false);
			ChangeSceneToQuest();

        }
    }
    
    /// <summary>
    /// Event dungeon success path. DataUtils.SetupDataForEventQuest loads the step result in place
    /// of the field-by-field copies used in the normal path, and SetupForEventDungeon builds the
    /// next retry data from the saved ids and the result.
    /// </summary>
    private void OnEventDungeonStepComplete( int resultu, QuestStepResultData resultData )
    {
        GameManager gm = GameManager.GetInstance();
		if( CheckErrorCode(resultu, resultData) )
        {
			//今回のリトライ前のバトルログを捨て、リトライ前の情報を開放(Unity3d化した時のマイグレーション対策バージョン)
			if ( previousBattlelogStepId > 0 && m_needRetire == true ) {
				currentBattlelogStepId = QuestStepAction.stepId;
				QuestStepAction.stepId = previousBattlelogStepId;
				QuestManager.GetInstance().RetireQuest();
				gm.isRetry = true;
				QuestStepAction.stepId = currentBattlelogStepId;
			}

			DataUtils.SetupDataForEventQuest( resultData, m_retryQuestDataForEvent, m_retryData.stageName, GameManager.QUEST_MODE.EVENT );

            QuestRetryData questRetryData = new QuestRetryData();
            
            questRetryData.SetupForEventDungeon( m_retryData.dungeonId
                                               , m_retryData.questIndex
                                               , m_retryData.stageName
                                               , m_retryData.mrRoomID
                                               , resultData
                                               , -1
                                               );

			gm.SetCurrentQuestRetryData( questRetryData );
			
			
			PlayersStatus playerStatus			 = PlayersStatus.GetInstance();
			gm.SetGotoInGame(true);
			playerStatus.ClearBuffData();
			playerStatus.SaveMultiDeckData();	//ガチャ進化したデータを記録しておく
			playerStatus.SaveAllPlayerStatus(false);
			ChangeSceneToQuest();
			
        }
    }
    
    /// <summary>
    /// High-quiz success path. It loads much the same data as the normal path, with no helper and
    /// the PvN high-quiz mode. Its new retry data keeps questType DUNGEON and exMode
    /// EXMODE_HIGHQUIZSTRUGGLE, so the next retry takes the same branch in GoRetryDungeon.
    /// </summary>
    private void OnHighQuizQuestStepDataComplete(int resultu, QuestStepResultData resultData)
    {
		GameManager gm = GameManager.GetInstance();

		if(CheckErrorCode(resultu, resultData))
        {
			//今回のリトライ前のバトルログを捨て、リトライ前の情報を開放(Unity3d化した時のマイグレーション対策バージョン)
			if ( previousBattlelogStepId > 0 && m_needRetire == true ) {
				currentBattlelogStepId = QuestStepAction.stepId;
				QuestStepAction.stepId = previousBattlelogStepId;
				QuestManager.GetInstance().RetireQuest();
				gm.isRetry = true;
				QuestStepAction.stepId = currentBattlelogStepId;
			}
			PlayersStatus playerStatus = PlayersStatus.GetInstance();
            
			playerStatus.SetUserStatusData(resultData.userStatusData, true);	// 他で使われた後ならセット処理は不要だが時間およびＨＰの初期セットが必要なのでここで読む	@F0003
			playerStatus.SetupLastExpData();
            
			playerStatus.saversIndex = -1;
			playerStatus.quizLog.Clear();

			playerStatus.ResetPvnMySaveData();		//// PvNの向上結果データ
			playerStatus.ResetContinueToken();

			playerStatus.OnStartQuest();

        
			// The event quest is stored as current first. It is read back and null-checked before
			// its supporter list is converted from the step data set on the next line.
			gm.SetCurrentQuestData( m_retryQuestDataForEvent );			
			gm.SetCurrentQuestStepData(resultData.questStepData);

			QuestData questData = gm.GetCurrentQuestData();
			if ( questData != null )
			{
				questData.ConvertSupporterListFromQuestStepData( gm.GetCurrentQuestStepData() );
			}
			
			gm.SetUserDeckDataList(resultData.userDeckDataList);
			gm.CostOverDeckStatusDownType	= resultData.costOverDeckStatusDownType;

			gm.SetCurrentQuizDataList(resultData.quizDataList);
			gm.SetCurrentSSQuizInfosList( resultData.ssQuizInfosList );
			gm.SetLinkingPanelFinalAttackRatioList( resultData.singleRaidAttackFinalRatio );
			gm.SetSingleRaidPercentageAttackBase( resultData.singleRaidPercentageAttackBase );
			
			gm.SetQuizOverrideInfoList( resultData.quizOverrideInfoList );
			gm.SetWholeSingleQteList( resultData.wholeSingleQteList );
			gm.SetQuizOverrideOption( resultData.quizOverrideOption );

			gm.SetMassiveRaidData( resultData.massiveRaidData );

			// 獲得アイテム情報セット
			List<TreasureBoxData> boxDataList		= new List<TreasureBoxData>();
			for( int i=0; i<resultData.treasureBoxList.Count; i++ ) {
				boxDataList.Add( (TreasureBoxData)resultData.treasureBoxList[i] );
			}
			gm.TreasureBoxDataList = boxDataList;

			gm.SetTriumphNormalSEOff(resultData.triumphNormalSEOff);
			gm.SetTriumphBossSEOff(resultData.triumphBossSEOff);
			gm.SubmissionPostFlag = resultData.smPostFlag;
			//カットインデータを取得
			gm.SetCutInEffectData(resultData.cutInEffectData);
			//クエスト申請中のプリペイド
			playerStatus.questPrepaidData = resultData.questPrepaidData;
			
			gm.SetSingle3dBattleData(resultData.single3dBattleData);
			gm.SetTalkInBattleData(resultData.talkInBattleData);
			gm.IsPlayAfterBossStartTalk = true;

			m_retryQuestDataForEvent.stageTitle = m_retryData.stageName;
			
			QuestRetryData questRetryData = new QuestRetryData();
			questRetryData.dungeonId = m_retryData.dungeonId;
			questRetryData.questIndex = m_retryData.questIndex;
			questRetryData.questType = QUEST_TYPE_DUNGEON;
			questRetryData.exMode = EXMODE_HIGHQUIZSTRUGGLE;
			questRetryData.stageName = m_retryData.stageName;

			// High-quiz retries carry no helper: helperId 0 and NO_FRIEND.
			questRetryData.helperId = 0;
			questRetryData.helperStatus = HELPER_STATUS_NO_FRIEND;

            questRetryData.canAgain = resultData.againFlag;
            questRetryData.parcialLimitType = resultData.retryParcialLimitType;
            
			gm.SetCurrentQuestRetryData( questRetryData );
			
			// シングルバトルはEXの属性情報を利用する
			gm.SetExGenrePanelData( resultData.exGenrePaneldata );
			gm.SetCardIdGroupData( resultData.cardIdGroupData );
			
			// ヘルパー関連
			gm.currentHelper = null;
			gm.currentHelperJSONObject = null;
			gm.currentHelpUserStatusData = null;
			gm.currentHelpUserStatusJSONObject = null;
			
			gm.defenderTotalDamageNum = 0;			
			
			gm.SetSpecialPanelData( resultData.spPanelData );
			gm.SetNewQuizPanelData(resultData.nQPanelData);
			gm.SetDifficultyPanelData(resultData.dPanelData);
			gm.SetQuizGenrePanelData(resultData.gPanelData);
			gm.SetCharSpecialPanelDataList( resultData.charSpPanelDataList );
			gm.SetEnemySpPanelDataList( resultData.enemySpPanelDataList );
			gm.SetCharSpSupportDataList( resultData.spSupportDataList );
			
			gm.SetRevivalEffectData(resultData.revivalEffectData);
			gm.SetRevivalEnemyData(resultData.revivalEnemyData);
			gm.SetRepopEnemyData(resultData.repopEnemyData);
			gm.SetEndlessBattleData( resultData.endlessBattleData );
			
			gm.SetCurrentMultiAnswerQuizDataList( resultData.multiAnswerQuizDataList );

			// Quest mode, EX mode and PvN EX mode are set together for high quiz.
			gm.SetQuestMode( GameManager.QUEST_MODE.PVN );
			gm.SetQuestExMode( GameManager.QUEST_EX_MODE.NONE );
			gm.SetPvnExMode( GameManager.PVN_EX_MODE.HIGH_QUIZ );
			
			gm.cheatPattern = GameManager.CheatPattern.None;

			gm.SetEventPortalPvnData( resultData.eventPortalPvnData );

			//ユーザーが選択した最後の属性情報保存（次のガチャ時に初期表示で使用する）
			gm.SetUserExAwakeInfo( resultData.userExAwakeInfo ); 

			DataUtils.ResetCoopQuizDataListAndAdditionalReward();
			
			if( CheatManager.GetInstance() != null )
            {
 				CheatManager.GetInstance().SendLogListClear();
            }
            
			// The last PvN rank is cleared before the scene changes.
			gm.SetPvnLastRank(null);
			
			playerStatus.ClearBuffData();
			playerStatus.SaveMultiDeckData();	//ガチャ進化したデータを記録しておく
			playerStatus.SaveAllPlayerStatus(false);
			ChangeSceneToQuest();
			
        }
    }
    
    private void ChangeSceneToQuest()
    {
        // Masks the menu with a fade and removes all dialogs through DialogManager before
        // switching to RETRY_QUEST. BGM is stopped and the start jingle played only when
        // SoundManager is valid.
        FaderManager.GetInstance().FadeIn_MaskingMenu(null);
		DialogManager.GetInstance().DestroyAll();
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.RETRY_QUEST);
		
		if( SoundManager.IsValid() )
		{
			SoundManager soundManager = SoundManager.GetInstance();
			soundManager.StopBGM();
			soundManager.PlayJingle(SoundManager.JINGLE.QuestStart);
		}
    }
    
    /// <summary>
    /// Handler for the stamina-shortage message. YES asks the server to exchange crystals for MP,
    /// and NO closes and destroys the dialog.
    /// </summary>
    private void OnStaminaDialogComplete( RESULT_TYPE result )
    {
    	if( result == RESULT_TYPE.NO )
        {
			Close(true);
        }
        else
        {
			NetworkRequestManager.GetInstance().requestUsingCrystal(UserStatusData.CRYSTAL_EXCHANGE_TO_MP, OnUsingCrystalComplete);
        }
    }
    
	private void OnUsingCrystalComplete( int result, UserStatusData userStatusData )
	{
		// Too few crystals shows an OK message with a null handler, so OK destroys the dialog.
		if( result == StageManager.ERROR_SHORTAGE_CRYSTAL )
		{
			SetInfo(BUTTON_TYPE.OK, GameString.GetString("QUESTRETRY"), GameString.GetString("QUESTRETRY_CANNOT_MP_HEAL"));
			SetOnCompleteDelegate(null);
		}
		else if(result < 0)
		{
			// Any other negative result offers YES/NO. YES reinstalls OnStaminaDialogComplete and
			// so tries the crystal exchange again.
			SetInfo(BUTTON_TYPE.YESNO, GameString.GetString("NETWORK_ERROR_H"), DialogManager.GetInstance().GetNetworkErrorMessage(DialogManager.TYPE_QUEST, result));
			SetOnCompleteDelegate( OnStaminaDialogComplete );
		}
		else
		{
			// After a successful exchange the updated status is stored, and the retry request is
			// sent straight away with YES, skipping the confirmation step.
			PlayersStatus playerStatus = PlayersStatus.GetInstance();
			playerStatus.SetUserStatusData(userStatusData, true);
			
		    if( m_retryData.questType == QUEST_TYPE_DUNGEON )
		    {
				GoRetryDungeon(RESULT_TYPE.YES);
			}
			else if( m_retryData.questType == QUEST_TYPE_MAN )
			{
				GoRetryQuest(RESULT_TYPE.YES);
			}
		}
		
	}

	private void CompleteRetireDelegate()
	{
		// Puts the step id that was saved during the retire swap back into QuestStepAction.stepId.
		QuestStepAction.stepId = currentBattlelogStepId;
	}
	
	/// <summary>
	/// Gate for all three success callbacks. It returns true only when resultu is non-negative,
	/// resultData is non-null, and resultu is none of the codes tested here. Each failing branch
	/// shows a message and installs the handler for the next press before returning false.
	/// </summary>
	private bool CheckErrorCode(int resultu, QuestStepResultData resultData )
	{
		// -1 shows the STAGE_ERROR_MP message with the player's Crystal count, and YES moves on to
		// the crystal exchange.
		if(resultu == -1)
		{
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);
			SetInfo(BUTTON_TYPE.YESNO, GameString.GetString("QUESTRETRY"), string.Format(GameString.GetString("STAGE_ERROR_MP"), PlayersStatus.GetInstance().Crystal));
			SetOnCompleteDelegate( OnStaminaDialogComplete );
			
			return false;
		}
		else if( resultu == ERRORCODE_RETRYHELPER_DOWNDRADE )
		{
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);
			
			// After the helper downgrade warning, the force flag is set and YES resends the same
			// step request, now as RETRY_FORCE.
			SetInfo(BUTTON_TYPE.YESNO, GameString.GetString("QUESTRETRY"), GameString.GetString("QUESTRETRY_HELPER_DOWNGRADE"));
			
			m_isRetryForce = true;
			SetOnCompleteDelegateGoRetry();
			
			return false;
		}
		else if(resultu == ERRORCODE_CANNOT_RETRY)
		{
			SetInfo(BUTTON_TYPE.OK, GameString.GetString("QUESTRETRY"), GameString.GetString("QUESTRETRY_CANNOT_RETRY"));
			SetOnCompleteDelegate(null);

			return false;
		}
		else if(resultu == -7) //ウィルズカップの交換ポイントが0
		{
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);
			
			// This message takes its unit from the event quest's requiredActionPoint, so it relies
			// on the event dungeon path having set m_retryQuestDataForEvent.
			SetInfo(BUTTON_TYPE.OK, GameString.GetString("QUESTRETRY"), string.Format( GameString.GetString("STAGE_ERROR_ITEM"), m_retryQuestDataForEvent.requiredActionPoint.useStrUnit ));
			SetOnCompleteDelegate( null );
			
			return false;
		}
		else if( resultu == StageManager.ERROR_MASSIVERAID_BATTLE_DATA_NULL )
		{
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);
			
			SetInfo(BUTTON_TYPE.OK, GameString.GetString("QUESTRETRY"), GameString.GetString("STAGE_ERROR_MASSIVERAID_BATTLE_DATA_NULL"));
			SetOnCompleteDelegate( null );
			
			return false;
		}
		else if(resultu == -9) // クエスト制限付きルールの制限値超過
		{
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);
			
			// Passing null as the header hides the title, so only the quest's limit text is shown.
			SetInfo(BUTTON_TYPE.OK, null, m_retryQuestDataForEvent.notEntryQuestData.limitDialogText);
			SetOnCompleteDelegate( null );
			
			return false;
		}
		else if(resultu < 0 || resultData == null)
		{
			GameManager gm = GameManager.GetInstance();
			if(gm.IsNeedAreaEventGoToWorld(resultu) == true)
			{
				SetInfo(BUTTON_TYPE.OK, GameString.GetString("QUESTRETRY"), GameString.GetString("QUESTRETRY_END_DATE"));
			}
			else
			{
				SetInfo(BUTTON_TYPE.YESNO, GameString.GetString("NETWORK_ERROR_H"), DialogManager.GetInstance().GetNetworkErrorMessage(DialogManager.TYPE_QUEST, resultu));
				SetOnCompleteDelegateGoRetry();
			}
			
			return false;
		}
		return true;
	}

}
