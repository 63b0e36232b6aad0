/*
 * Builds and animates a one-off result window that shows quest statistics: answers, max combo,
 * average answer time, excellent count and, for some modes, a clear count. Awake parents the
 * object under the GUI manager, fills every text from the quest, game, result and player
 * singletons, and flattens the window's y scale to zero. Start then calls Open, which grows it
 * back and disables swiping. The OK button or forceClose shrinks it, and the tween callback
 * destroys the object and restores swiping, so Open and the close path must stay paired.
 */
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ResultClearInfo : MonoBehaviour
{
	//---------------------------------------------------------------------
	// メンバ変数
	//---------------------------------------------------------------------
	
	// Text系.
	[SerializeField]	private SysFontText	m_TotalCorrectCntText       = null;
	[SerializeField]	private SysFontText	m_ComboNumMaxText 			= null;
	[SerializeField]	private SysFontText	m_AvgAnswerTimeText 		= null;
	[SerializeField]	private SysFontText	m_TotalExcellentCntText 	= null;
	[SerializeField]	private SysFontText	m_ClearCountText 			= null;
	[SerializeField]	private GameObject	m_window		    	= null;
	
	[SerializeField]	private GameObject	m_ClearCountTitle5Text		= null;
	
	//-------------------------------------------------
	//初期化.
	//-------------------------------------------------
	void Awake()
	{
		// このシーンでしか使わないのでHIERARCHYにぶら下げておく
		gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		// A z of -560 in the GUI manager's local space places the window relative to other GUI
		// elements.
		gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, -560.0f) ;
		
		//ストーリークエストの情報.
		SetQuestCurrentStates();

		//ウインドウを表示.
		m_window.SetActive(true);

		//最初はスケールを小さくしておく.
		m_window.transform.localScale = new Vector3( 1,0,1 );
		
	}

	void Start()
	{
		Open();
	}

	//-------------------------------------------------
	//Quest開く.
	//-------------------------------------------------
	public void Open()
	{
		//開く処理.
		iTween.ScaleTo(m_window, iTween.Hash( "y" , 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "time", 0.3f));

		// スワイプを無効化
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
	}

	//-------------------------------------------------
	//Quest閉じる.
	//-------------------------------------------------
	private void Close()
	{
		// oncompletetarget makes iTween send OnCloseComplete to this object; without it the
		// destroy and the swipe re-enable would never run.
		iTween.ScaleTo(m_window, iTween.Hash( "scale", Vector3.zero, "islocal", true, "time", 0.2f, "oncomplete", "OnCloseComplete", "oncompletetarget", gameObject));
	}

	private void OnCloseComplete()
	{
		//閉じた時.
		GameObject.Destroy(this.gameObject);
		
		// Destroy only takes effect at the end of the frame, so this call still runs after it.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
	}
	//-------------------------------------------------
	//決定ボタンを押した.
	//-------------------------------------------------
	void OnOKPressed(EX2D_Button button)
	{
		Close();
	}

	//-------------------------------------------------
	// クエスト戦情報の反映.
	//-------------------------------------------------
	void SetQuestCurrentStates()
	{
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		GameManager gameManager   = EL_Singleton<GameManager>.GetInstance();
		ResultManager resultManager = EL_Singleton<ResultManager>.GetInstance();
		
		//	総正解数
        if( gameManager.IsTournament() ){   // 対人戦の場合.
            // In tournaments the total comes from the player's turn count rather than the quest's
            // answer count, e.g. "7 of 10".
            m_TotalCorrectCntText.Text = questManager.totalCorrectCnt.ToString() + GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM") + "(" + GameString.GetString("QUEST_STATUS_UNIT_TOTAL") + EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTurn.ToString() + GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM") + ")";
        }else{
            m_TotalCorrectCntText.Text = questManager.totalCorrectCnt.ToString() + GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM") + "(" + GameString.GetString("QUEST_STATUS_UNIT_TOTAL") + questManager.totalAnswerCnt.ToString()+ GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM") + ")";
        }
        
		
		
		//最大コンボ数
		m_ComboNumMaxText.Text = questManager.smComboNumMax.ToString() + GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM");
		
		
		//平均回答時間.
		float avgAnswerTime;
		
         if( gameManager.IsTournament() ){   // 対人戦の場合.
            // Both zero checks keep the division below from running with a zero turn count; either
            // zero shows 0.00.
            if( (EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTurn == 0) ||  (EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTime == 0) ){
                avgAnswerTime = 0;
            }else{
                avgAnswerTime = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTime / EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTurn;
            }
        }else{
		    // This rounds up to two decimals, e.g. a sum of 10 over 3 gives 3.333…, then 333.33,
		    // ceil 334, and so 3.34.
		    avgAnswerTime = (questManager.totalCorrectNum != 0) ? Mathf.Ceil((questManager.GetSmSumAnswerTime() / questManager.totalCorrectNum) * 100) / 100 : 0;  // 小数2桁で切り上げ.
        }
        
		// "f2" always prints two decimals, including 0.00 for the zero cases.
		m_AvgAnswerTimeText.Text = avgAnswerTime.ToString("f2") + GameString.GetString("QUEST_STATUS_UNIT_SEC");

		//総絶回数
		m_TotalExcellentCntText.Text = questManager.GetSmTotalExcellentCnt() + GameString.GetString("QUEST_STATUS_UNIT_TURN");
		
		
		// 回答数.
		// 対天魔専用hi-quizの場合は、「条件、報酬情報」として10ターンが設定されているため、
		// コンボ表示機能上のでは、参照データのタイプが異なります。
		// 表示を10ターンで固定にします
		GameManager.PVN_EX_MODE mode = gameManager.GetPvnExMode();
		// Only HIGH_QUIZ mode sets this flag, and it matters only when the game is also a
		// tournament.
		bool isHi_quiz_in_10turn = false;
		ActScoreQuestData data;
		switch( mode )
		{
		case GameManager.PVN_EX_MODE.HIGH_QUIZ:
			// 対天魔専属のhi-quizモード 10ターン終了後表示のため、フラグ設定
			isHi_quiz_in_10turn = true;
			break;
		default :
			// 処理なし
			break;
		}
		// The clear count row appears only for event quests, 2-player co-op, tournament HIGH_QUIZ
		// or single 3D battles; otherwise just its title is hidden.
		if( gameManager.IsEventQuest()
		    || gameManager.IsCoop2P()
		    || ( (gameManager.IsTournament()==true) && isHi_quiz_in_10turn==true )
		    || gameManager.IsSingle3dBattle()
		  ){
			m_ClearCountTitle5Text.SetActive( true );
			m_ClearCountText.Text = resultManager.GetClearNumForPresent() + GameString.GetString("QUEST_STATUS_UNIT_TURN");
		}else {
			m_ClearCountTitle5Text.SetActive( false );
		}
		
		// TVCM連動専用ダウンロードの行を非表示にする
		data = gameManager.GetActScoreQuestData();
		// The score quest data may be null, and then the row keeps the state chosen above.
		if( data != null )
		{
			// A match hides both the title and the count text, overriding the mode check above.
			if( data.resultEventType == 22 )
			{
				m_ClearCountTitle5Text.SetActive( false );
				m_ClearCountText.gameObject.SetActive( false );
			}
		}
	}
	
	public void forceClose()
	{
		// This closes only once the open tween has reached full scale, so a call mid-animation or
		// during closing does nothing.
		if (m_window.transform.localScale == Vector3.one)
		{
			Close();
		}
	}
}
