/*
 * Shows a voting dialog for one entry, or a questionnaire-result dialog with a prize-claim button,
 * and sends the vote or the prize request to the server. Initialize or InitializeAcceptDialog is
 * called first; both collapse the root to zero height, and an iTween grows it to full height once
 * the needed images are ready. The slider and the plus/minus buttons share m_votePercent and
 * m_UsePoint, which the vote button sends after a yes/no confirmation. Every network reply opens a
 * system dialog, the close and vote buttons stay disabled while a request or dialog is pending,
 * and Close shrinks the root before destroying the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VoteDialog : MonoBehaviour
{
	const float DELTA_PERCENT = 0.01f;
	const string ENTRY_NO = "エントリーNo.";

	const int BAR_MAX_SIZE_X = 200;

	[SerializeField]
	private GameObject m_ObjectRoot;
	
	[SerializeField]
	private GameObject m_CharaObj;
	[SerializeField]
	private GameObject m_NameObj;
	
	//アンケート結果表示
	[SerializeField]
	private GameObject m_CharaResultObj;
	
	[SerializeField]
	private GameObject m_voteBarMaster;
	[SerializeField]
	private GameObject m_voteColider;
	[SerializeField]
	private GameObject m_voteSlider;
	[SerializeField]
	private exSpriteBorder m_voteBar;
	[SerializeField]
	private BoxCollider m_Collider;
	
	[SerializeField]
	private EX2D_Button m_VoteButton;
	[SerializeField]
	private EX2D_Button m_CloseButton;
	[SerializeField]
	private EX2D_Button m_AcceptButton;

	[SerializeField]
	private exSpriteFont m_EntryNoText;
	[SerializeField]
	private exSpriteFont m_EventPointCounter;

	//獲得pt
	[SerializeField]
	private exSpriteFont m_EventMaxPointCounter;

	//アンケート結果
	[SerializeField]
	private SysFontText m_resultText;
	
	//投票語
	[SerializeField]
	private SysFontText m_voteText;


	/// <summary>
	/// Paths of images that were not yet in the entry list's cache and were requested together; the
	/// completion callback relies on this order matching the returned texture array.
	/// </summary>
	List<string>	m_pathList = new List<string>( 2 );

	/// <summary>
	/// Share of the available points chosen, from 0 to 1; both the slider and the plus/minus
	/// buttons write it, which keeps the two controls in step.
	/// </summary>
	float		m_votePercent	= 0.0f;
	int			m_CurrentEventPoint;

	/// <summary>
	/// Button that started the current drag; OnMovedSlider reuses it instead of the button it
	/// receives.
	/// </summary>
	EX2D_Button	m_currentMovingTarget;

	/// <summary>
	/// Width read from m_Collider at setup; MoveTarget uses it to place the slider knob around a
	/// centre of zero.
	/// </summary>
	float		m_ColliderWidth;
	
	Texture2D m_NameIconTexture;
	Texture2D	m_CharaIconTexture;

	int	m_CharaId;
	int m_RankingId;
	int m_UsePoint;

	/// <summary>
	/// Called with -1 on cancel, or with the entry's total voted points after a successful vote; it
	/// is cleared after the success call.
	/// </summary>
	Action<int> onCloseAct;

	VoteEvData.RankingInfo	m_MyRank;
	VoteEvData.EntryInfo		m_MyEntry;

	public void Initialize( VoteEvData.RankingInfo _rank, VoteEvData.EntryInfo _entry, VoteEvData.VoteInfo voteInfo, Action<int> _OnCloseAct )
	{
		// Scale (1, 0, 1) keeps the dialog flat until the textures arrive and a tween grows y to
		// 1.
		m_ObjectRoot.transform.localScale = Vector3.right + Vector3.forward;

		{
			m_votePercent = 0f;
			// The points owned now are the upper bound for the slider; because the start percent
			// is 0, the counter first shows 0.
			m_CurrentEventPoint = EL_Singleton<GameManager>.GetInstance().VoteEvData.eventPoint;
			m_EventMaxPointCounter.text = ( m_CurrentEventPoint ).ToString();

			UpdatePointText( m_votePercent );

			m_ColliderWidth = m_Collider.size.x;
		}

		{
			m_MyRank	= _rank;
			m_MyEntry	= _entry;
			onCloseAct = _OnCloseAct;

			m_CharaId = m_MyEntry.id;
			m_RankingId = voteInfo.rankingId;

			int num = m_MyEntry.entryNo;
			// D2 pads to two digits, so entry 7 shows as 07 after the prefix.
			m_EntryNoText.text = ENTRY_NO + string.Format( "{0:D2}", num );

			//投票メッセージ
			if( m_voteText != null )
			{
				m_voteText.Text = GameString.GetString( "AREA_EV_VOTE_JUST_ONCE" );
				m_voteText.gameObject.SetActive( true );
			}

			// Must be emptied before requesting, because the completion callback walks this list
			// against the returned textures.
			m_pathList.Clear();
			RequestTexture( m_MyEntry.nameImg, m_MyEntry.voteImg );
		}
		m_VoteButton.gameObject.SetActive( true );
	}


	public void InitializeAcceptDialog( VoteEvData voteEvData, Action<int> OnCloseAct )
	{
		onCloseAct = OnCloseAct;

		// Same collapsed start as Initialize, but here the grow tween runs at once instead of
		// waiting for the image.
		m_ObjectRoot.transform.localScale = new Vector3( 1f, 0f, 1f );

		//アンケート結果画像取得
		List<string> path_2	= new List<string>() ;
		string strPath_2 = VoteUtils.GetAnsImgPath( voteEvData.rsltAnsImg );
		path_2.Add( strPath_2 );

		// The image is fetched only for a non-empty name; a negative result leaves
		// m_CharaResultObj hidden while the rest of the dialog still opens.
		if ( !string.IsNullOrEmpty( voteEvData.rsltAnsImg ) ) {
			
			NetworkRequestManager.GetInstance().requestImagesByPath( path_2.ToArray(), delegate( int result, Texture2D[] texList )
			{
				if ( result < 0 ) {
					return;
				}
				
				m_CharaResultObj.renderer.material.mainTexture	= texList[0];
				m_CharaResultObj.SetActive( true );
			}, 0, false );
		}

		//アンケート結果、購入ボタンの有無
		m_resultText.Text = ( !voteEvData.correctFlg ? GameString.GetString( "AREA_EV_VOTE_INCORRECT" ) : GameString.GetString( "AREA_EV_VOTE_CORRECT" ) );
		m_resultText.gameObject.SetActive( true );
		
		iTween.ScaleTo (this.m_ObjectRoot, iTween.Hash (new object[]
		                                                {
		                        	"y",
		                        	1f,
		                        	"time",
		                        	0.2f,
		                        	"easetype",
		                        	iTween.EaseType.easeOutQuad
		                }));

		//景品を貰っていなければ出現
		if ( voteEvData.presentGetFlg ) {
			// The claim button appears only when presentGetFlg is true; OnCompleteAcceptPresent
			// hides it again after a successful claim.
			m_AcceptButton.gameObject.SetActive( true );
		}
	}
	
	
	
	// 画像のリクエスト
	void RequestTexture( string _bgIconPath, string _charaImgPath )
	{
		// Only paths missing from the shared cache are queued in m_pathList, and isAlreadyCache
		// records whether any path was cached. Example: the character image is cached and the name
		// image is not, so one path is requested; the callback caches it, and SetTexture then
		// reads both from the cache. If both names are empty, nothing is requested and the root
		// stays at zero height.
		var entryList = EL_Singleton<VoteManager>.GetInstance().VoteEnrtyList;
		bool isAlreadyCache = false;

		if ( !string.IsNullOrEmpty( _charaImgPath ) )
		{
			string path = VoteUtils.GetVoteImgPath( _charaImgPath );
			if ( !entryList.IsContainCacheDir( path ) )
				m_pathList.Add( path );
			else
				isAlreadyCache = true;
		}

		if ( !string.IsNullOrEmpty( _bgIconPath ) )
		{
			string path = VoteUtils.GetNameImgPath( _bgIconPath );
			if ( !entryList.IsContainCacheDir( path ) )
				m_pathList.Add( path );
			else
				isAlreadyCache = true;
		}


		if ( 0 < m_pathList.Count )
		{
			NetworkRequestManager.GetInstance().requestImagesByPath( m_pathList.ToArray(), loadStatusTextureComplete, 0, false );
		}
		else if ( isAlreadyCache ) {
			SetTexture();
			m_CharaObj.SetActive( true );
			
			iTween.ScaleTo (this.m_ObjectRoot, iTween.Hash (new object[]
			                                                {
			                        	"y",
			                        	1f,
			                        	"time",
			                        	0.2f,
			                        	"easetype",
			                        	iTween.EaseType.easeOutQuad
			                }));
		}
	}
	
	
	// 画像リクエスト完了
	void loadStatusTextureComplete( int result, Texture2D[] texList )
	{
		// On failure nothing is cached and the dialog never grows, so it stays collapsed.
		if ( result < 0 )
			return;

		var entryList = EL_Singleton<VoteManager>.GetInstance().VoteEnrtyList;

		// texList[i] is stored under m_pathList[i], so the textures must come back in request
		// order.
		for ( int i=0; i < m_pathList.Count; ++i ) {
			entryList.SetTexCache( m_pathList[i], texList[i] );
		}

		SetTexture();
		m_CharaObj.gameObject.SetActive( true );
		
		iTween.ScaleTo (this.m_ObjectRoot, iTween.Hash (new object[]
		                                                {
		                        	"y",
		                        	1f,
		                        	"time",
		                        	0.2f,
		                        	"easetype",
		                        	iTween.EaseType.easeOutQuad
		                }));
	}

	void SetTexture()
	{
		var entryList = EL_Singleton<VoteManager>.GetInstance().VoteEnrtyList;

		// Both textures are read from the shared cache by recomputed path, so this runs only after
		// every path is cached or has just been fetched.
		m_NameObj.renderer.material.mainTexture = entryList.GetTexFromCache( VoteUtils.GetNameImgPath( m_MyEntry.nameImg ) );
		m_CharaObj.renderer.material.mainTexture = entryList.GetTexFromCache( VoteUtils.GetVoteImgPath( m_MyEntry.voteImg ) );
	}

	private void RequestSound()
	{
		List<VoteEvData.EntryInfo> entryList = new List<VoteEvData.EntryInfo>();
		entryList.Add( m_MyEntry );

		List<string> keyList = new List<string>();
		keyList.Add(VoteConsts.VOICE_KEYS.VOTED);
		
		VoteUtils.StartDownloadVoice( entryList, keyList, res => {
		});
	}

	// 画像のリクエスト
	void RequestTexture( string charaImgPath )
	{
		List<string>	pathList	= new List<string>();

		if ( !string.IsNullOrEmpty( charaImgPath ) )
		{
			pathList.Add( VoteUtils.GetVoteImgPath( charaImgPath ) );
		}

		if ( 0 < pathList.Count )
		{
			NetworkRequestManager.GetInstance().requestImagesByPath(
				pathList.ToArray(),
				OnCompleteLoadCharaTexture,
				0,
				false
			);
		}
	}
	
	// 画像リクエスト完了
	void OnCompleteLoadCharaTexture( int result, Texture2D[] texList )
	{
		if ( result < 0 )
			return;

		m_CharaIconTexture = texList[0];
		m_CharaObj.renderer.material.mainTexture = m_CharaIconTexture;

		iTween.ScaleTo (this.m_ObjectRoot, iTween.Hash (new object[]
		                                                {
		                        	"y",
		                        	1f,
		                        	"time",
		                        	0.2f,
		                        	"easetype",
		                        	iTween.EaseType.easeOutQuad
		                }));
	}

	/// <summary>
	/// Buttons are disabled first so nothing can be pressed during the 0.3 s shrink; when the tween
	/// ends, OnCloseComplete is called by name on this object.
	/// </summary>
	void Close()
	{
		SwitchAllButtonAct( false );

		iTween.ScaleTo(
			m_ObjectRoot,
			iTween.Hash(
				"y", 0f,
				"time", 0.3f,
				"easetype", iTween.EaseType.easeOutQuad,
				"oncomplete", "OnCloseComplete",
				"oncompletetarget", gameObject
			)
		);
	}

	void OnCloseComplete()
	{
		// Releases the two textures held in fields before the dialog object is destroyed.
		Utils.DestroyTexture( ref m_NameIconTexture );
		Utils.DestroyTexture( ref m_CharaIconTexture );
		Destroy( gameObject );
	}

	public void OnPressedSlider( EX2D_Button target )
	{
		m_currentMovingTarget = target;

		// The pointer is projected onto the bar to get a value from 0 to 1, which then moves the
		// knob and recomputes the points to spend.
		m_votePercent = OnDragForeground( target, m_voteBarMaster );
		MoveTarget( m_votePercent, m_voteSlider );
		UpdatePointText( m_votePercent );
	}

	public void OnMovedSlider( EX2D_Button button )
	{
		if ( m_currentMovingTarget == null )
			return;
		OnPressedSlider( m_currentMovingTarget );
	}

	void UpdatePointText( float _percent )
	{
		// Truncates toward zero: 37 points at 0.5 gives 18, so the slider reaches all points only
		// at exactly 1.
		m_UsePoint = (int)(m_CurrentEventPoint * _percent);
		m_EventPointCounter.text = m_UsePoint.ToString();
	}

	void UpdatePointText( int point )
	{
		m_EventPointCounter.text = point.ToString();
	}

	void MoveTarget( float parcent, GameObject bar )
	{
		// Maps 0..1 to a position centred on zero: with a width of 200 and a value of 0.25, posX
		// is -50 and the bar fill is 0.25*200 = 50 wide.
		float posX = m_ColliderWidth*( parcent - 0.5f );

		bar.transform.localPosition = new Vector3(
			posX,
			bar.transform.localPosition.y,
			bar.transform.localPosition.z
		);

		m_voteBar.width = parcent*BAR_MAX_SIZE_X;
	}

	float OnDragForeground( EX2D_Button button, GameObject bar )
	{
		return ScreenToValue( Input.mousePosition, button, bar );
	}

	float ScreenToValue( Vector2 screenPos, EX2D_Button button, GameObject bar )
	{
		Transform t = bar.transform;

		// Plane through the bar facing along its back direction; the ray from the UI camera hits
		// it under the pointer.
		Plane plane = new Plane(t.rotation * Vector3.back, t.position);
		float dist;

		Ray ray = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenPointToRay(screenPos);
		// A ray parallel to or pointing away from the plane gets no hit, so the current value is
		// kept.
		if( !plane.Raycast(ray, out dist) )
			return m_votePercent;

		return LocalToValue( t.InverseTransformPoint( ray.GetPoint(dist) ), button );
	}

	float LocalToValue( Vector2 localPos, EX2D_Button button )
	{
		BoxCollider collider = button.collider as BoxCollider;

		float min, max, length;

		// Worked case: size.x 200 and center.x 0 give min 0 and length 200; a local x of -50 gives
		// -0.25, and adding 0.5 makes 0.25.
		min = -collider.center.x * collider.size.x;
		max = min + collider.size.x;
		length = max - min;

		var value = (localPos.x - min) / length;
		value += 0.5f;

		// Snaps the last 2 percent at each end, so every result lies in 0..1 and the full and
		// empty positions are easy to reach.
		if ( 0.98f <= value )
			value = 1.0f;
		else if ( value <= 0.02f )
			value = 0.0f;

		return value;
	}

	void OnPressedCloseButton(EX2D_Button button)
	{
		// -1 tells the caller that no vote was made.
		if ( onCloseAct != null )
			onCloseAct( -1 );
		Close();
	}

	void OnPressedMinusButton(EX2D_Button button)
	{
		// With no points, both step buttons do nothing, which also keeps the division below from
		// using zero.
		if ( 0 == m_CurrentEventPoint )
			return;

		int currentUsePoint = m_UsePoint - 1;

		if ( currentUsePoint < 0 )
			return;

		--m_UsePoint;

		// Keeps the percent consistent with the step: 4 of 10 points gives 0.4, and the knob moves
		// to match.
		m_votePercent = (float)m_UsePoint / (float)m_CurrentEventPoint;

		MoveTarget( m_votePercent, m_voteSlider );
		UpdatePointText( m_UsePoint );
	}

	void OnPressedPlusButton(EX2D_Button button)
	{
		if ( 0 == m_CurrentEventPoint )
			return;

		int currentUsePoint = m_UsePoint + 1;

      // The upper bound is all points owned.
      if ( m_CurrentEventPoint < currentUsePoint )
			return;

		++m_UsePoint;

		m_votePercent = (float)m_UsePoint / (float)m_CurrentEventPoint;

		MoveTarget( m_votePercent, m_voteSlider );
		UpdatePointText( m_UsePoint );
	}

	void OnPressedVoteButton(EX2D_Button button)
	{
		// Buttons stay disabled until the confirm dialog closes with a no, or until the vote
		// result dialog closes.
		SwitchAllButtonAct( false );

		//ダイアログ取得
		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();

		//はい、いいえ
		string message = string.Format( GameString.GetString( "AREA_EV_VOTE_CONFIRM" ), m_MyEntry.name );
		dialogManager.SetDialogInfo( DialogManager.TYPE_YESNO, null, message );
		dialogManager.SetAutoDestroy( true );
		dialogManager.SetOnCloseCompleteDelegate( delegate( int result )
		{
			// 1 is the yes answer; any other result re-enables the buttons.
			if ( result == 1 )
			{
				VoteSendData sendData = new VoteSendData();
				sendData.charaId = m_CharaId;
				sendData.rankingId = m_RankingId;
				sendData.usePoint = m_UsePoint;

				// コンテストIDが2なら、ポイント加算数が1なので、ここで上書きする
				if (EL_Singleton<GameManager>.GetInstance().VoteEvData.contestInfo.id == 2) {
					sendData.usePoint = 1;
				}

				//ゼロ選択だった場合の処理を削除
				if( 0 < sendData.usePoint )
				{
					NetworkRequestManager.GetInstance().SendVoteData( EL_Singleton<PlayersStatus>.GetInstance().UserId, sendData, OnCompleteVote );
				}
				else
				{
					OnCompleteVote( -4, null );
				}
			}
			else
			{
				SwitchAllButtonAct( true );
			}
		} );
	}
	
	void OnCompleteVote( int result, VoteResponseData data )
	{
		//ダイアログ取得
		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();

		//エラーがあった場合
		if( result < 0 )
		{
			//メッセージ
			string str = string.Empty;
			// -2, -3 and -4 each get their own message; any other negative code shows the generic
			// network error.
			switch (result) {
				//エリアイベントが取得出来ない。
				case -2:
					str = GameString.GetString( "ERROR_EVENT_VOTE_TERM_EXPIRED" );
					break;
				//投票に必要なポイント値が足りない場合
				case -3:
					str = GameString.GetString( "ERROR_EVENT_VOTE_INSUFFICIENT_POINT" );
					break;
				//投票値が0以下の場合
				case -4:
					str = GameString.GetString( "ERROR_EVENT_VOTE_NO_VOTE" );
					break;
				default:
					str = GameString.GetString( "NETWORK_ERROR_OK" );
					break;
			}
			
			//表示
			dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, str );
			dialogManager.SetAutoDestroy( true );
			// After an error the dialog stays open and usable.
			dialogManager.SetOnCloseCompleteDelegate( delegate(int res) {
				SwitchAllButtonAct( true );
			} );

		} else {

			// The default message includes the amount spent; ONCE contests replace it with one
			// that names only the entry.
			string postMessage = string.Format( GameString.GetString( "EVENT_VOTE_SUCCEED" ), m_MyEntry.name, m_UsePoint );
			var voteEvData = EL_Singleton<GameManager>.GetInstance().VoteEvData;

			int contestType = VoteUtils.GetContestTypeByContestId( voteEvData.contestInfo.id );
			if ( contestType == (int)VoteConsts.CONTEST_TYPE.ONCE ) {
				postMessage = string.Format( GameString.GetString( "AREA_EV_VOTE_SUCCEED" ), m_MyEntry.name );
			}

			//表示
			dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, postMessage );
			dialogManager.SetAutoDestroy( true );
			dialogManager.SetOnCloseCompleteDelegate( delegate(int res) {
				SwitchAllButtonAct( true );

				// Points are updated from the response only when the success dialog closes, and
				// then the shared point text is refreshed.
				voteEvData.eventPoint = data.currentUserEventPoint;
				EL_Singleton<VoteManager>.GetInstance().UpdateCurrentEventPointText();

				//投票が終わったら、投票ボタンをオフにする + 投票先の顔写真にマスクをかける。
				if ( contestType == (int)VoteConsts.CONTEST_TYPE.ONCE ) {
					// For one-vote contests, every entry's vote button is turned off, and entries
					// whose IsVoted holds for this id get the stamp as a child.
					var entryList = EL_Singleton<VoteManager>.GetInstance().VoteEnrtyList.konyEvVoteInfoListMgr.GetVoteEntryItemList();
					for ( int i=0; i < entryList.Count; ++i ) {

						//投票先の判断
						if ( entryList[i].IsVoted( m_MyEntry.id ) ) {

							//投票ATARIのほうに対して、スタンプマークを出す
							GameObject targetMark = Instantiate( Resources.Load( "Prefabs/Event/Kony/KonyEventVoteTarget") ) as GameObject;
							targetMark.transform.parent = entryList[i].gameObject.transform;
							targetMark.transform.localPosition = VoteConsts.TARGET_STAMP_POS;
							targetMark.transform.localScale = VoteConsts.TARGET_STAMP_SCALE;
						}
						entryList[i].SwitchActivateVoteButton( false );
					}

				}

				if ( onCloseAct != null ) {
					onCloseAct( data.charaTotalVotedPoint );
					// Cleared so the caller hears about this vote only once, before Close destroys
					// the dialog.
					onCloseAct = null;
				}
				Close();
			} );

			// The voice plays while the success dialog is shown, and only when the entry's voice
			// dictionary exists.
			if ( m_MyEntry.voiceDict != null ) {
				VoteUtils.PlayEntryVoice( m_MyEntry, VoteConsts.VOICE_KEYS.VOTED );
			}
		}
	}

	void OnPressedAcceptButton(EX2D_Button button)
	{
		SwitchAllButtonAct( false );

		// Buttons come back only after the result dialog closes.
		NetworkRequestManager.GetInstance().SendVoteAcceptPresent( EL_Singleton<PlayersStatus>.GetInstance().UserId, OnCompleteAcceptPresent );
	}

	void OnCompleteAcceptPresent( int result )
	{
		//ダイアログ取得
		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
		
		//メッセージ
		string str = GameString.GetString( "MISSION_CLEAR_DIALOG_MESSAGE" );
		
		//エラーの表示
		if( result < 0 )
		{
			//それ以外( -1 とか )
			str = GameString.GetString( "NETWORK_ERROR_OK" );
		}
		
		//表示
		dialogManager.SetDialogInfo( DialogManager.TYPE_OK, null, str );
		dialogManager.SetAutoDestroy( true );
		
		//SE と エフェクト出現
		if ( result >= 0 ) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.GreetingAll, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );
			Instantiate( Resources.Load( "Prefabs/Quest/QuestClearPresentParticle" ) );
		}

		dialogManager.SetOnCloseCompleteDelegate( delegate(int res) {
			SwitchAllButtonAct( true );
			// The claim button is hidden only after a success dialog closes, so a failed claim can
			// be tried again.
			if ( result >= 0 )
				m_AcceptButton.gameObject.SetActive( false );
		} );
	}

	/// <summary>
	/// Only the close and vote buttons are switched; the accept button is not part of this switch.
	/// </summary>
	void SwitchAllButtonAct( bool _active )
	{
		SwitchCloseButtonActivation( _active );
		SwitchVoteButtonActivation( _active );
	}

	void SwitchVoteButtonActivation( bool _active )
	{
		m_VoteButton.ButtonEnable = _active;
	}

	void SwitchCloseButtonActivation( bool _active )
	{
		m_CloseButton.ButtonEnable = _active;
	}
}
