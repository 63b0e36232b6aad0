using System;
using UnityEngine;

/// <summary>
/// 	投票TOPメニューウインドウの制御クラス.
/// </summary>
public class AwardTopMenuWindowController : AbstractAwardWindowController
{
	/// <summary>
	/// 	ウィンドウのオープン時間＆クローズ時間.
	/// </summary>
	private const float TIME_WINDOW_OPEN = 0.3f;

	/// <summary>
	/// 	ウィンドウ.
	/// </summary>
	private AwardTopMenuWindow m_window = null;

	/// <summary>
	/// 	遷移中フラグ.
	/// </summary>
	private bool m_isDuringTransition = false;

	/// <summary>
	/// 	UIオープン.
	/// </summary>
	public bool Initialize()
	{
		AwardResourceDataManager dataMng = EL_Singleton<AwardResourceDataManager>.GetInstance();
		if( dataMng == null )
		{
			EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
			return false;
		}

		m_isDuringTransition = true;

		if( m_window == null )
		{
			GameObject go = (GameObject)Instantiate( dataMng.GetDownloadAsset( dataMng.GetTopPageAssetData().FileName ) );
			if( go == null )
			{
				return false;
			}

			Transform trans = go.transform;
			trans.parent = this.transform;
			Utils.InitTransform( trans );

			m_window = go.AddComponent<AwardTopMenuWindow>();
			if( !m_window.Parse() )
			{
				return false;
			}

			InitButtons();
		}

		InitInfoText();
		UpdateTicketCount();

		OnOpen( () =>
		{
			m_isDuringTransition = false;
			EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
		} );

		return true;
	}

	/// <summary>
	/// 	ボタン初期化.
	/// </summary>
	private void InitButtons()
	{
		m_backButton = m_window.BackButtonObj.AddComponent<AwardUIButton>();
		m_backButton.InitializeAsBackButton( OnPressedBackButton, (int)AwardUIManager.BUTTON_ID.BACKBUTTON );
		AllUIButtons.Add( m_backButton );

		RegisterButton( m_window.MVEButtonObject,			AwardUIManager.BUTTON_ID.MVE );
		RegisterButton( m_window.FemaleButtonObject,		AwardUIManager.BUTTON_ID.FEMALE );
		RegisterButton( m_window.MaleButtonObject,			AwardUIManager.BUTTON_ID.MALE );
		RegisterButton( m_window.CharaVoiceButtonObject,	AwardUIManager.BUTTON_ID.VOICE );
		RegisterButton( m_window.BGMButtonObject,			AwardUIManager.BUTTON_ID.BGM );
		RegisterButton( m_window.ArtButtonObject,			AwardUIManager.BUTTON_ID.ART );
		RegisterButton( m_window.Female1314ButtonObject,	AwardUIManager.BUTTON_ID.FEMALE1314 );
		RegisterButton( m_window.Male1314ButtonObject,		AwardUIManager.BUTTON_ID.MALE1314 );
		RegisterButton( m_window.Female1516ButtonObject,	AwardUIManager.BUTTON_ID.FEMALE1516 );
		RegisterButton( m_window.Male1516ButtonObject,		AwardUIManager.BUTTON_ID.MALE1516 );
		RegisterButton( m_window.Female1718ButtonObject,	AwardUIManager.BUTTON_ID.FEMALE1718 );
		RegisterButton( m_window.Male1718ButtonObject,		AwardUIManager.BUTTON_ID.MALE1718 );
		RegisterButton( m_window.MVESButtonObject,			AwardUIManager.BUTTON_ID.MVES );

		// 集計表・ルールはURLがなければ非表示に
		AwardResourceDataManager dataMng = EL_Singleton<AwardResourceDataManager>.I;
		if( RegisterButton( m_window.IntermidiateResultButtonObject, AwardUIManager.BUTTON_ID.RESULT ) )
		{
			m_window.IntermidiateResultButtonObject.SetActive( dataMng.HasResultUrl() );
		}
		if( RegisterButton( m_window.RuleButtonObject, AwardUIManager.BUTTON_ID.RULE ) )
		{
			m_window.RuleButtonObject.SetActive( dataMng.HasRuleUrl() );
		}
	}

	private bool RegisterButton( GameObject _obj, AwardUIManager.BUTTON_ID _id )
	{
		if( _obj == null )
		{
			return false;
		}

		AwardUIButton button = _obj.GetComponent<AwardUIButton>();
		if( button == null )
		{
			button = _obj.AddComponent<AwardUIButton>();
		}
		button.Initialize( null, null, OnPressedButton, (int)_id, false );
		AllUIButtons.Add( button );
		return true;
	}

	/// <summary>
	/// 	受付終了期限と脚注.
	/// </summary>
	private void InitInfoText()
	{
		AwardResourceDataManager dataMng = EL_Singleton<AwardResourceDataManager>.I;
		if( m_window.UntilTimeText != null )
		{
			m_window.UntilTimeText.Text = dataMng.GetEndTimeString();
		}

		string notice = dataMng.GetNoticeText();
		if( m_window.NoticeText != null )
		{
			m_window.NoticeText.Text = notice;
		}
		if( m_window.NoticeBG != null )
		{
			m_window.NoticeBG.SetActive( !string.IsNullOrEmpty( notice ) );
		}
	}

	/// <summary>
	/// 	所持投票券の更新.
	/// </summary>
	private void UpdateTicketCount()
	{
		int count = EL_Singleton<AwardResourceDataManager>.I.GetTicketCount();
		if( m_window.TicketCounter != null )
		{
			m_window.TicketCounter.text = string.Format( "{0:D5}", count );
			m_window.TicketCounter.Commit();
		}
		if( m_window.TicketCounterText != null )
		{
			m_window.TicketCounterText.Text = count.ToString();
		}
	}

	/// <summary>
	/// 	各投票ボタン、集計表・ルールボタンが押された時.
	/// </summary>
	public override void OnPressedButton( int _id )
	{
		if( m_isDuringTransition )
		{
			return;
		}

		AwardResourceDataManager dataMng = EL_Singleton<AwardResourceDataManager>.I;
		switch( (AwardUIManager.BUTTON_ID)_id )
		{
		case AwardUIManager.BUTTON_ID.MVE:			ChangeVoteState( typeof( AwardAreaState_VoteMVE ), null );								break;
		case AwardUIManager.BUTTON_ID.VOICE:		ChangeVoteState( typeof( AwardAreaState_VoteVoice ), null );							break;
		case AwardUIManager.BUTTON_ID.BGM:			ChangeVoteState( typeof( AwardAreaState_VoteBGM ), null );								break;
		case AwardUIManager.BUTTON_ID.ART:			ChangeVoteState( typeof( AwardAreaState_VoteArt ), null );								break;
		case AwardUIManager.BUTTON_ID.FEMALE:		ChangeVoteState( typeof( AwardAreaState_VoteChara ), dataMng.GetFemaleCharaAward() );			break;
		case AwardUIManager.BUTTON_ID.MALE:			ChangeVoteState( typeof( AwardAreaState_VoteChara ), dataMng.GetMaleCharaAward() );				break;
		case AwardUIManager.BUTTON_ID.FEMALE1314:	ChangeVoteState( typeof( AwardAreaState_VoteChara ), dataMng.GetFemaleCharaAwardFrom13To14() );	break;
		case AwardUIManager.BUTTON_ID.MALE1314:		ChangeVoteState( typeof( AwardAreaState_VoteChara ), dataMng.GetMaleCharaAwardFrom13To14() );	break;
		case AwardUIManager.BUTTON_ID.FEMALE1516:	ChangeVoteState( typeof( AwardAreaState_VoteChara ), dataMng.GetFemaleCharaAwardFrom15To16() );	break;
		case AwardUIManager.BUTTON_ID.MALE1516:		ChangeVoteState( typeof( AwardAreaState_VoteChara ), dataMng.GetMaleCharaAwardFrom15To16() );	break;
		case AwardUIManager.BUTTON_ID.FEMALE1718:	ChangeVoteState( typeof( AwardAreaState_VoteChara ), dataMng.GetFemaleCharaAwardFrom17To18() );	break;
		case AwardUIManager.BUTTON_ID.MALE1718:		ChangeVoteState( typeof( AwardAreaState_VoteChara ), dataMng.GetMaleCharaAwardFrom17To18() );	break;
		case AwardUIManager.BUTTON_ID.MVES:			ChangeVoteState( typeof( AwardAreaState_VoteChara ), dataMng.GetEventCharaAward() );			break;
		case AwardUIManager.BUTTON_ID.RESULT:		OpenWebView( dataMng.GetResultUrl() );	break;
		case AwardUIManager.BUTTON_ID.RULE:			OpenWebView( dataMng.GetRuleUrl() );	break;
		}
	}

	/// <summary>
	/// 	ウィンドウを閉じて投票のステートへ.
	/// </summary>
	private void ChangeVoteState( Type _state, ContestBaseInfo _info )
	{
		SetAllButtonDisable();
		EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();

		OnClose( () =>
		{
			EL_Singleton<AwardManager>.I.CurrentContestBaseInfo = _info;
			EL_Singleton<AwardManager>.I.PushNextAreaState( _state );
		} );
	}

	private void OpenWebView( string _url )
	{
		SetAllButtonDisable();
		Utils.ShowWebView( AbstractNetworkAction.HOST + "/" + _url, string.Empty, ( string ev, bool isMove ) =>
		{
			SetAllButtonEnable();
		} );
	}

	/// <summary>
	/// 	戻るボタンが押されたら投票を終える.
	/// </summary>
	public override void OnPressedBackButton( int _id )
	{
		if( _id != (int)AwardUIManager.BUTTON_ID.BACKBUTTON || m_isDuringTransition )
		{
			return;
		}

		SetAllButtonDisable();

		EL_Singleton<AwardUIManager>.I.UnRegisterController<AwardTopMenuWindowController>();
		EL_Singleton<AwardManager>.I.OnClose();
	}

	public override void OnPressedCurrentInfoButton( int _id )
	{
	}

	public override void SetAllButtonEnable()
	{
		SwitchAllButtonEnable( true );
		m_isDuringTransition = false;
	}

	public override void SetAllButtonDisable()
	{
		SwitchAllButtonEnable( false );
		m_isDuringTransition = true;
	}

	public override void OnOpen( Action _callback )
	{
		SetAllButtonDisable();
		gameObject.transform.localScale = new Vector3( 1, 0, 1 );
		iTween.ScaleTo( gameObject, iTween.Hash( "y", 1f, "time", TIME_WINDOW_OPEN, "oncomplete", "OnOpenComplete", "oncompletetarget", gameObject,
												 "oncompleteparams", _callback, "absoluteapply", true, "absolutecomplete", true ) );
	}

	protected override void OnOpenComplete( Action _callback )
	{
		SetAllButtonEnable();
		if( _callback != null )
		{
			_callback();
		}
	}

	protected override void OnClose( Action _callback )
	{
		iTween.ScaleTo( gameObject, iTween.Hash( "y", 0, "time", TIME_WINDOW_OPEN, "oncomplete", "OnCloseComplete", "oncompletetarget", gameObject,
												 "oncompleteparams", _callback, "absoluteapply", true, "absolutecomplete", true ) );
	}

	protected override void OnCloseComplete( Action _callback )
	{
		if( _callback != null )
		{
			_callback();
		}
	}

	protected override void UpdateSaveData()
	{
	}

	public override void SetAllCameraEnable()
	{
	}

	public override void SetAllCameraDisable()
	{
	}
}
