/*
 * Runs an in-battle conversation window. Battle events reported through the overridden handlers
 * are matched against unread entries of the TalkInBattleData passed to Initialize, and each match
 * is queued once by id. PlayTalk takes the head of the queue and drives a state machine: DELAY
 * preloads the window, APPEAR slides the frame in, TEXT_ANIMATION types each page with its
 * portrait, info panel and voice, WAIT waits for a tap, and DISAPPEAR slides the frame out to
 * HIDDEN. Tween and coroutine callbacks advance the states. Finishing the last page marks the
 * entry, and any entries in its ignoreIds, as read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TalkInBattleController : QuestEventControllerBase
{
	private static readonly string NAME_PARTS_FRAME					= "Frame";
	private static readonly string NAME_PARTS_TEXT					= "Text";
	private static readonly string NAME_PARTS_IMAGE					= "Image";
	private static readonly string NAME_PARTS_COLLISION				= "Collision";
	private static readonly string NAME_PARTS_SHADOW				= "Shadow";
	private static readonly string NAME_PARTS_IMG_FRAME				= "ImgFrame";
	private static readonly string NAME_PARTS_INFO_IMAGE			= "InfoImage";
	private static readonly string NAME_PARTS_INFO_TEXT				= "InfoText";
	private static readonly string NAME_PARTS_INFO_TITLE			= "InfoTitle";
	private static readonly string NAME_PARTS_INFO_TITLE_TEXT		= "TitleText";

	/// <summary>
	/// Passed to Utils.PlayTextAnimation as its speed argument; TIME_APPEAR_FRAME is the length in
	/// seconds of both the slide-in and slide-out tweens.
	/// </summary>
	private const float SPEED_TEXT_ANIMATION						= 1.0f;
	private const float TIME_APPEAR_FRAME							= 0.5f;
	private const float TIME_APPEAR_INFO_IMAGE						= 0.2f;

	/// <summary>
	/// Layout margins for the info panel that SetInfoData sizes around the inserted image and its
	/// caption text.
	/// </summary>
	private const float MARGIN_INFO_TEXT_UP							= 60.0f;
	private const float MARGIN_INFO_IMG_FRAME						= 50.0f;
	private const float WIDTH_INFO_FRAME_MIN						= 350.0f;

	private const float TIME_BGM_FADE								= 0.3f;

	/// <summary>
	/// Local offsets. The window root also gets the per-device vector from PhoneTypeAdjustManager
	/// added, both when it is built and again when it is reparented in DELAY.
	/// </summary>
	private readonly Vector3 POSITION_DEFAULT						= new Vector3(0.0f, 0.0f, -20.0f);
	private readonly Vector3 POSITION_DEFAULT_WINDOW				= new Vector3(0.0f, 0.0f, -560.0f);
	/// <summary>
	/// The frame slides along x only, from 700 to 0, keeping y at 57. APPEAR tweens from START to
	/// END and DISAPPEAR tweens back.
	/// </summary>
	private readonly Vector3 POSITION_FRAME_ANIMATION_START		= new Vector3(700.0f, 57.0f, -1.0f);
	private readonly Vector3 POSITION_FRAME_ANIMATION_END			= new Vector3(0.0f, 57.0f, -1.0f);

	/// <summary>
	/// A y scale of zero collapses the info panel vertically. The panel opens from this scale and
	/// closes back to it.
	/// </summary>
	private readonly Vector3 SCALE_INFO_IMAGE_HIDDEN				= new Vector3(1.0f, 0.0f, 1.0f);

	/// <summary>
	/// Starts at CREATE rather than INIT, so the first SetState(INIT) from Initialize is not
	/// dropped as a repeat of the current state.
	/// </summary>
	private STATE m_currentState									= STATE.CREATE;

	/// <summary>
	/// Instantiated once by InitWindow and not parented to this object, which is why OnDestroy
	/// destroys it explicitly.
	/// </summary>
	private GameObject m_talkBaseRoot								= null;

	private TalkInBattleData m_data									= null;
	private exSprite m_img											= null;
	private SysFontText m_text										= null;
	private Transform m_frame										= null;
	private EX2D_Button m_collision									= null;
	private GameObject m_collisionShadow							= null;

	private exSpriteBorder m_infoImgFrame							= null;
	private exSprite m_infoImg										= null;
	private SysFontText m_infoText									= null;
	private SysFontText m_infoTitle									= null;

	/// <summary>
	/// Index into m_nowInfoData.ContentsList for the page being shown. It is reset to 0 in DELAY
	/// and advanced by taps in WAIT.
	/// </summary>
	private int m_nowPage											= 0;
	private TalkInBattleInfoData m_nowInfoData						= null;

	/// <summary>
	/// Created lazily by AddQueue and holds at most one entry per id. PlayTalk consumes it from the
	/// front.
	/// </summary>
	private List<TalkInBattleInfoData> m_talkInBattleDataQueueList	= null;
	/// <summary>
	/// Set true by AnimationState and cleared by every SetState. While it is true, a tap calls
	/// SkipState instead of turning the page.
	/// </summary>
	private bool m_isAnimation = false;

	/// <summary>
	/// The object returned by Utils.PlayTextAnimation. SkipState stops it and destroys it so that
	/// full text can be shown at once.
	/// </summary>
	private GameObject m_textAnimtionObj							= null;

	/// <summary>
	/// Holds the spFlg text of the supporter that SpFlagAction last highlighted.
	/// OnEventSpecialAction compares it with the event index to clear the highlight.
	/// </summary>
	private string m_tmpSpFlg										= string.Empty;

	/// <summary>
	/// m_isExistSupporterUI records that HideSupporterUI hid the supporter UI, so DISAPPEAR knows
	/// to show it again. m_isWaitSupporterUI is true while APPEAR is postponed.
	/// </summary>
	private bool m_isExistSupporterUI								= false;
	private bool m_isWaitSupporterUI								= false;

	#region initialize関係
	/// <summary>
	/// A null argument is ignored and leaves the controller in CREATE. Otherwise INIT builds the
	/// window and falls straight through to HIDDEN, where triggers can queue talks.
	/// </summary>
	public void Initialize( TalkInBattleData data )
	{
		if( data == null )
		{
			return;
		}

		m_data = data;
		SetState( STATE.INIT );
	}
	#endregion

	#region ステート関係
	/// <summary>
	/// Entering the same state twice does nothing. The new state is stored before InitState runs,
	/// so a SetState nested inside InitState chains correctly, for example INIT to HIDDEN, or DELAY
	/// to APPEAR when there is no delay.
	/// </summary>
	private void SetState( STATE state )
	{
		if( state == m_currentState )
		{
			return;
		}

		m_currentState = state;
		m_isAnimation = false;

		InitState( state );
	}
	private void InitState( STATE state )
	{
		switch( state )
		{
		// INIT only builds the hidden window; HIDDEN then clears the quiz flag and shows the toast
		// again.
		case STATE.INIT:		{
			InitWindow();
			SetState( STATE.HIDDEN );
			break;
								}

		// Prepares the window before it is shown. The window is attached under the battle UI when
		// one exists, and the frame is parked off-screen at x 700. The text is cleared, and the
		// portrait and info panel for page 0 are loaded ahead of the slide-in.
		case STATE.DELAY:		{
			if( m_talkBaseRoot == null )
			{
				InitWindow();
			}
			if( EL_Singleton<QuizManager>.IsValid() == true )
			{
				EL_Singleton<QuizManager>.GetInstance().IsShowTalkInBattle = true;
			}

			if (EL_Singleton<GameManager>.IsValid() && EL_Singleton<GameManager>.I.battleUI != null) {
				m_talkBaseRoot.transform.parent = EL_Singleton<GameManager>.I.battleUI.transform;
				m_talkBaseRoot.transform.localPosition = POSITION_DEFAULT_WINDOW + EL_Singleton<PhoneTypeAdjustManager>.GetInstance().GetReverseBattleUiPosVector();
			}

			m_frame.localPosition = POSITION_FRAME_ANIMATION_START;
			m_talkBaseRoot.SetActive( true );
			m_collisionShadow.SetActive( false );

			m_nowPage = 0;
			m_text.Text = string.Empty;
			SetIconTexture( 0 );
			SetInfoData( 0 );

			// A positive delay waits in a coroutine before APPEAR. A delay of zero, a negative
			// delay or a missing entry skips straight to APPEAR.
			if( m_nowInfoData != null && m_nowInfoData.delay > 0.0f )
			{
				AnimationState(state);
			}
			else
			{
				SetState( STATE.APPEAR );
			}

			break;
								}

		// If the supporter UI is still busy, HideSupporterUI sets the wait flag and re-runs this
		// case later. The break leaves the shadow, BGM and tween untouched until then.
		case STATE.APPEAR:		{
			HideSupporterUI();
			if( m_isWaitSupporterUI == true )
			{
				break;
			}
			m_collisionShadow.SetActive( true );

			FadeBGM(true);
			SetShowExAwakeSupporterUI(false);
			AnimationState(state);
			break;
								}

		// Each page, including later pages reached by tapping, reloads its own portrait, info
		// panel and voice. The frame is snapped to its end position in case it is still moving.
		case STATE.TEXT_ANIMATION:	{
			SetIconTexture( m_nowPage );
			SetInfoData( m_nowPage );
			PlayVoice( m_nowPage );
			m_frame.localPosition = POSITION_FRAME_ANIMATION_END;
			m_text.Text = string.Empty;
			AnimationState(state);
			break;
									}

		// The player voice is stopped and BGM is faded back in. The supporter UI is shown again
		// only if HideSupporterUI was the one that hid it.
		case STATE.DISAPPEAR:	{
			SoundManager.I.StopVoice(SoundManager.VOICE_PRIORITY.PLAYER);
			AnimationState(state);

			if( EL_Singleton<DeckManager>.IsValid() == true && m_isExistSupporterUI == true )
			{
				MonoBehaviour ui = EL_Singleton<DeckManager>.I.GetSupporterUI();
				if( ui != null )
				{
					ui.gameObject.SetActive( true );
				}
			}
			FadeBGM(false);
			break;
								}

		case STATE.HIDDEN:		{
			if( EL_Singleton<QuizManager>.IsValid() == true )
			{
				EL_Singleton<QuizManager>.GetInstance().IsShowTalkInBattle = false;
			}
			SetShowExAwakeSupporterUI(true);
			break;
								}
		}
	}
	/// <summary>
	/// Starts the asynchronous part of a state and marks it as animating. The tween's
	/// oncompleteparams passes the state back to OnCompleteAnimation, which chooses the next state.
	/// Text typing ends in OnCompleteTextAnimation.
	/// </summary>
	private void AnimationState( STATE state )
	{
		m_isAnimation = true;

		switch( state )		{
		case STATE.DELAY:		{
			StartCoroutine(WaitAppearForDelay());
			break;
								}
		case STATE.APPEAR:		{
			SoundManager.I.PlaySE( SoundManager.SE.UI_Move );
			iTween.MoveTo( m_frame.gameObject, iTween.Hash( "position", POSITION_FRAME_ANIMATION_END, "time", TIME_APPEAR_FRAME, "islocal", true
														,	"looptype", iTween.LoopType.none, "oncomplete", "OnCompleteAnimation"
														,	"oncompleteparams", state, "oncompletetarget", gameObject ) );
			ChangeInfoImageVisible();
			break;
								}

		case STATE.TEXT_ANIMATION:	{
			if(m_nowInfoData != null)
			{
				// The page text goes through Utils.ReplaceReturnCodeToLocal before it is typed,
				// and SkipState applies the same conversion when it shows the text in full.
				string text = Utils.ReplaceReturnCodeToLocal(m_nowInfoData.ContentsList[m_nowPage].text);
				m_textAnimtionObj = Utils.PlayTextAnimation( m_text, text, OnCompleteTextAnimation, SPEED_TEXT_ANIMATION );
			}
			ChangeInfoImageVisible();
			break;
									}

		case STATE.DISAPPEAR:	{
			SoundManager.I.PlaySE( SoundManager.SE.UI_Move );
			iTween.MoveTo( m_frame.gameObject, iTween.Hash( "position", POSITION_FRAME_ANIMATION_START, "time", TIME_APPEAR_FRAME, "islocal", true
														,	"looptype", iTween.LoopType.none, "oncomplete", "OnCompleteAnimation"
														,	"oncompleteparams", state, "oncompletetarget", gameObject ) );
			CloseInfoImage();
			break;
								}
		}
	}
	/// <summary>
	/// Reads the delay from the entry PlayTalk selected, so m_nowInfoData must still be set when
	/// the wait ends.
	/// </summary>
	private IEnumerator WaitAppearForDelay()
	{
		yield return new WaitForSeconds( m_nowInfoData.delay );
		SetState( STATE.APPEAR );
	}

	private void OnCompleteTextAnimation()
	{
		SetState( STATE.WAIT );
	}

	/// <summary>
	/// APPEAR moves on to typing the first page. DISAPPEAR deactivates the root and goes to HIDDEN.
	/// DELAY has nothing to do here, because its wait ends in WaitAppearForDelay.
	/// </summary>
	private void OnCompleteAnimation( STATE state )
	{
		switch( state )
		{
		case STATE.APPEAR:	{
			SetState( STATE.TEXT_ANIMATION );
			break;
							}
		case STATE.DISAPPEAR:	{
			m_talkBaseRoot.SetActive( false );
			SetState( STATE.HIDDEN );
			break;
								}
		case STATE.DELAY:		{
			break;
								}
		}
	}

	/// <summary>
	/// Only typing can be skipped. Taps during DELAY, APPEAR or DISAPPEAR fall to the default case
	/// and are ignored. A skip stops both the text tween and the helper object, writes the whole
	/// page text, then enters WAIT just as a normal finish would.
	/// </summary>
	private void SkipState( STATE state )
	{
		switch( state )
		{
		case STATE.TEXT_ANIMATION:	{
			iTween tween = m_text.gameObject.GetComponent<iTween>();
			if(tween != null)
			{
				iTween.Stop( m_text.gameObject );
			}

			if( m_textAnimtionObj != null )
			{
				tween = m_textAnimtionObj.GetComponent<iTween>();
				if(tween != null)
				{
					iTween.Stop( m_textAnimtionObj );
				}
				Destroy( m_textAnimtionObj );
			}

			if( m_text != null )
			{
				m_text.Text = Utils.ReplaceReturnCodeToLocal(m_nowInfoData.ContentsList[m_nowPage].text);
			}
			OnCompleteTextAnimation();
			break;
									}

		default:	{
			break;
					}
		}
	}

	/// <summary>
	/// Opens or closes the info panel for the current page. A page with no info image file name
	/// closes it, and an out-of-range page leaves it as it is.
	/// </summary>
	private void ChangeInfoImageVisible()
	{
		if(IsValidNowInfoDataContentsIndex(m_nowPage) == false)
		{
			return;
		}

		TalkInBattleContentsData data = m_nowInfoData.ContentsList[ m_nowPage ];
		if( string.IsNullOrEmpty( data.infoImgFileName ) == true )
		{
			CloseInfoImage();
		}
		else
		{
			OpenInfoImage();
		}
	}

	/// <summary>
	/// Acts only when the panel is inactive, so consecutive pages with images keep it open without
	/// playing the pop-up again.
	/// </summary>
	private void OpenInfoImage()
	{
		if( m_infoImgFrame != null && m_infoImgFrame.gameObject.activeSelf == false )
		{
			m_infoImgFrame.gameObject.SetActive( true );
			iTween.ScaleTo( m_infoImgFrame.gameObject, iTween.Hash( "scale", Vector3.one
																,	"time", TIME_APPEAR_INFO_IMAGE
																, "easetype", iTween.EaseType.easeOutQuad ) );
		}
	}

	/// <summary>
	/// Stops any running tween and snaps the scale to one, so the closing shrink always starts from
	/// full size. Deactivation is left to OnCompleteCloseInfoImage.
	/// </summary>
	private void CloseInfoImage()
	{
		if( m_infoImgFrame == null || m_infoImgFrame.gameObject.activeSelf == false )
		{
			return;
		}

		iTween tween = m_infoImgFrame.GetComponent<iTween>();
		if(tween != null)
		{
			iTween.Stop( m_infoImgFrame.gameObject );
		}
		m_infoImgFrame.gameObject.transform.localScale = Vector3.one;
		iTween.ScaleTo( m_infoImgFrame.gameObject, iTween.Hash( "scale", SCALE_INFO_IMAGE_HIDDEN
																,	"time", TIME_APPEAR_INFO_IMAGE
																, "easetype", iTween.EaseType.easeOutQuad
																, "oncomplete", "OnCompleteCloseInfoImage"
																, "oncompletetarget", base.gameObject	) );
	}

	private void OnCompleteCloseInfoImage()
	{
		if( m_infoImgFrame != null )
		{
			m_infoImgFrame.gameObject.transform.localScale = SCALE_INFO_IMAGE_HIDDEN;
			m_infoImgFrame.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Handles a tap on the collision button. In WAIT, stepping past the last page marks the talk
	/// read and closes the window; otherwise the next page starts typing. For example, with 3
	/// pages, the tap on page index 2 makes m_nowPage 3, which is at least the count, so the window
	/// closes.
	/// </summary>
	private void OnClickCollision( EX2D_Button sender )
	{
		if(m_isAnimation == true)
		{
			SkipState(m_currentState);
			return;
		}

		switch( m_currentState )
		{
		case STATE.WAIT:		{
			if(m_nowInfoData == null || m_nowInfoData.ContentsList == null)
			{
				return;
			}
			m_nowPage++;
			if(m_nowPage >= m_nowInfoData.ContentsList.Count)
			{
				QuitTalkData();
				SetState( STATE.DISAPPEAR );
			}
			else
			{
				SetState( STATE.TEXT_ANIMATION );
			}
			break;
								}

		default:	{
			break;
					}
		}
	}
	#endregion

	#region 内部処理関係
	/// <summary>
	/// The position reset runs on every call, but the UI is built only once. If the bundle resource
	/// is missing, this controller's own GameObject is destroyed. Every part lookup is optional,
	/// and a missing part is left null.
	/// </summary>
	private void InitWindow()
	{
		transform.localPosition = POSITION_DEFAULT;

		if( m_talkBaseRoot != null )
		{
			return;
		}

		Object resource = EL_Singleton<BattleBundleManager>.I.GetEventUIResource( "uip_", m_data.uiAssetName );
		if( resource == null )
		{
			Destroy( gameObject );
			return;
		}

		m_talkBaseRoot = Instantiate( resource ) as GameObject;
		m_talkBaseRoot.transform.localPosition = POSITION_DEFAULT_WINDOW + EL_Singleton<PhoneTypeAdjustManager>.GetInstance().GetReverseBattleUiPosVector();

		GameObject frameObj = m_talkBaseRoot.FindChildWithAll( NAME_PARTS_FRAME );
		if( frameObj != null )
		{
			m_frame = frameObj.transform;
		}

		GameObject textObj = m_talkBaseRoot.FindChildWithAll( NAME_PARTS_TEXT );
		if( textObj != null )
		{
			m_text = textObj.GetComponent<SysFontText>();
		}

		GameObject imgObj = m_talkBaseRoot.FindChildWithAll( NAME_PARTS_IMAGE );
		if( imgObj != null )
		{
			m_img = imgObj.GetComponent<exSprite>();
		}

		GameObject collisionObj = m_talkBaseRoot.FindChildWithAll( NAME_PARTS_COLLISION );
		if( collisionObj != null && collisionObj.GetComponent<EX2D_Button>() != null )
		{
			m_collision = collisionObj.GetComponent<EX2D_Button>();
			// Sets this object as the button's callback target.
			m_collision.CallBackClass = gameObject;

			GameObject shadowObj = collisionObj.FindChildWithAll( NAME_PARTS_SHADOW );
			if( shadowObj != null )
			{
				m_collisionShadow = shadowObj;
			}
		}

		GameObject imgFrameObj = m_talkBaseRoot.FindChildWithAll( NAME_PARTS_IMG_FRAME );
		if( imgFrameObj != null )
		{
			GameObject iObj = imgFrameObj.FindChildWithAll( NAME_PARTS_INFO_IMAGE );
			if( iObj != null )
			{
				m_infoImg = iObj.GetComponent<exSprite>();
			}

			GameObject tObj = imgFrameObj.FindChildWithAll( NAME_PARTS_INFO_TEXT );
			if( tObj != null )
			{
				m_infoText = tObj.GetComponent<SysFontText>();
			}

			GameObject iTitleObj = imgFrameObj.FindChildWithAll( NAME_PARTS_INFO_TITLE );
			if( iTitleObj != null )
			{
				GameObject iTitleTextObj = iTitleObj.FindChildWithAll( NAME_PARTS_INFO_TITLE_TEXT );
				if( iTitleTextObj != null )
				{
					m_infoTitle = iTitleTextObj.GetComponent<SysFontText>();
				}
			}

			m_infoImgFrame = imgFrameObj.GetComponent<exSpriteBorder>();
			if(m_infoImgFrame != null)
			{
				// The panel starts inactive and collapsed, which is the state OpenInfoImage checks
				// for and grows from.
				m_infoImgFrame.gameObject.SetActive( false );
				m_infoImgFrame.gameObject.transform.localScale = SCALE_INFO_IMAGE_HIDDEN;
			}
		}

		m_talkBaseRoot.SetActive( false );
	}

	/// <summary>
	/// True only when there is a current entry with a non-empty ContentsList and index is below its
	/// count. For example, index 2 with 2 contents returns false.
	/// </summary>
	private bool IsValidNowInfoDataContentsIndex(int index)
	{
		if(m_nowInfoData == null)
		{
			return false;
		}

		if(m_nowInfoData.ContentsList == null || m_nowInfoData.ContentsList.Count == 0)
		{
			return false;
		}

		if(m_nowInfoData.ContentsList.Count <= index)
		{
			return false;
		}

		return  true;
	}

	// サポーターUIを非表示
	private void HideSupporterUI()
	{
		if( EL_Singleton<DeckManager>.IsValid() == true )
		{
			MonoBehaviour ui = EL_Singleton<DeckManager>.I.GetSupporterUI();
			if( ui != null )
			{
				// While the ButtonStartingCPC control reports IsReady, showing the talk is
				// postponed. Utils.WaitForUpdateFunction polls until IsReady is false, then calls
				// InitState(APPEAR) directly, because SetState would ignore APPEAR while the state
				// is still APPEAR.
				if (ui is ButtonStartingCPC) {
					ButtonStartingCPC ctrl = (ButtonStartingCPC)ui;
					if (ctrl.IsReady) {
						// CPC発動中の場合、終了までwaitしてから再度実行.
						m_isWaitSupporterUI = true;
						StartCoroutine(Utils.WaitForUpdateFunction(
						() => {
							return !ctrl.IsReady;
						},
						() => {
							m_isWaitSupporterUI = false;
							InitState( STATE.APPEAR );
						}));
						return;
					}
				}

				// Records that the UI was visible so DISAPPEAR restores it. If the getter returns
				// null, the flag is cleared and nothing is restored.
				m_isExistSupporterUI = true;
				ui.gameObject.SetActive( false );
			}
			else
			{
				m_isExistSupporterUI = false;
			}
		}
	}

	// イラストテクスチャをセット
	private void SetIconTexture( int index )
	{
		if(IsValidNowInfoDataContentsIndex(index) == false)
		{
			return;
		}

		if( m_img == null || m_data == null )
		{
			return;
		}

		// A missing texture hides the portrait instead of keeping the previous page's image.
		Texture2D texture = m_data.GetTexture( m_nowInfoData.ContentsList[ index ].imgFileName );
		if( texture != null )
		{
			m_img.gameObject.SetActive( true );
			m_img.renderer.material.mainTexture = texture;
		}
		else
		{
			m_img.gameObject.SetActive( false );
		}
	}

	// 挿入情報の初期化
	private void SetInfoData( int index )
	{
		if(IsValidNowInfoDataContentsIndex(index) == false)
		{
			return;
		}

		// Pages without an info image leave the panel contents unchanged; ChangeInfoImageVisible
		// closes the panel for those pages.
		if( string.IsNullOrEmpty( m_nowInfoData.ContentsList[ index ].infoImgFileName ) == true )
		{
			return;
		}

		if(m_infoImg == null || m_infoImgFrame == null || m_infoTitle == null || m_infoText == null)
		{
			return;
		}

		Texture2D texture = m_data.GetTexture( m_nowInfoData.ContentsList[ index ].infoImgFileName );
		if( texture != null )
		{
			m_infoTitle.Text = m_nowInfoData.ContentsList[ index ].infoTitle;
			m_infoImg.renderer.material.mainTexture = texture;
			m_infoImg.width = (float)texture.width;
			m_infoImg.height = (float)texture.height;
			m_infoImg.Commit();

			string infoText = Utils.ReplaceReturnCodeToLocal(m_nowInfoData.ContentsList[ index ].infoText);
			m_infoText.Text = infoText;
			int textWidth = 0;
			int textHeight = 0;
			// The text is measured before it is laid out, so the frame can wrap both the image and
			// the text.
			m_infoText.GetPreBoundsSize( infoText, out textWidth, out textHeight );

			// The caption is placed below the image. For a 200×100 texture with text measuring
			// 150×40, y is −(100 + 25 + 60) = −185, the width is max(350, max(200, 150)) + 50 =
			// 400, and the height is 100 + 50 + 40 + 60 = 250.
			m_infoText.transform.localPosition = new Vector3( 0.0f, -( texture.height + MARGIN_INFO_IMG_FRAME / 2.0f + MARGIN_INFO_TEXT_UP ), m_infoText.transform.localPosition.z );
			// 挿入画像枠の幅最低 350
			m_infoImgFrame.width = Mathf.Max(WIDTH_INFO_FRAME_MIN, Mathf.Max(texture.width, textWidth) ) + MARGIN_INFO_IMG_FRAME;
			m_infoImgFrame.height = texture.height + MARGIN_INFO_IMG_FRAME + textHeight + MARGIN_INFO_TEXT_UP;
			m_infoImgFrame.Commit();
		}
	}

	/// <summary>
	/// Applies only when the current quest's additionalEventType is 24. A reset clears isHighlight
	/// on every supporter with Data. Otherwise the supporter whose list index is spFlg is
	/// highlighted, and that flag is stored. spFlg must be numeric, because int.Parse throws on
	/// other text.
	/// </summary>
	private void SpFlagAction( bool isReset )
	{
		QuestData data = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData ();
		int eventType = data.additionalEventType;
		if( eventType != 24 )
		{
			return;
		}

		if( isReset == true )
		{
			// フラグのリセット(ON表示を全て解除)
			if(EL_Singleton<DeckManager>.IsValid())
			{
				List<Supporter> supportList = EL_Singleton<DeckManager>.I.GetSupporterList();
				for(int i = 0; i < supportList.Count; ++i)
				{
					if(supportList[i].Data != null)
					{
						supportList[ i ].Data.isHighlight = false;
					}
				}
				m_tmpSpFlg = string.Empty;
			}
		}
		else
		{
			// SP表示
			if( !string.IsNullOrEmpty( m_nowInfoData.spFlg ) )
			{
				int spindex = int.Parse( m_nowInfoData.spFlg );
				if(EL_Singleton<DeckManager>.IsValid())
				{
					List<Supporter> supportList = EL_Singleton<DeckManager>.I.GetSupporterList();
					if( supportList.Count > spindex )
					{
						Supporter sup = supportList[ spindex ];
						if(sup.Data != null)
						{
							sup.Data.isHighlight = true;
							m_tmpSpFlg = m_nowInfoData.spFlg;
						}
					}
				}
			}
		}
	}
	#endregion

	#region API
	/// <summary>
	/// Returns 0 before anything has been queued, since the list is created on the first AddQueue.
	/// </summary>
	public int GetQueueCount()
	{
		if(m_talkInBattleDataQueueList == null)
		{
			return 0;
		}

		return m_talkInBattleDataQueueList.Count;
	}
	/// <summary>
	/// Takes the oldest queued entry, highlights its supporter, and removes from the queue the
	/// first queued entry for each id in ignoreIds. The talk starts only while at least one enemy
	/// is alive. Otherwise every remaining queued talk is dropped, and the entry is not shown or
	/// marked read.
	/// </summary>
	public void PlayTalk()
	{
		if(m_talkInBattleDataQueueList == null || m_talkInBattleDataQueueList.Count == 0)
		{
			return;
		}

		// 再生
		m_nowInfoData = m_talkInBattleDataQueueList[ 0 ];
		m_talkInBattleDataQueueList.RemoveAt( 0 );
		SpFlagAction( false );

		// 以下セリフの削除処理
		if(m_nowInfoData.ignoreIds != null && m_nowInfoData.ignoreIds.Length > 0)
		{
			for(int i = 0; i < m_nowInfoData.ignoreIds.Length; ++i)
			{
				// 今再生したセリフがListに含まれている場合Dataから削除
				int ignoreId = m_nowInfoData.ignoreIds[i];
				for(int j = 0; j < m_talkInBattleDataQueueList.Count; ++j)
				{
					TalkInBattleInfoData data = m_talkInBattleDataQueueList[j];
					if(data.id == ignoreId)
					{
						m_talkInBattleDataQueueList.RemoveAt(j);
						break;
					}
				}
			}
		}

		if(EL_Singleton<EnemyManager>.IsValid() == true && EL_Singleton<EnemyManager>.I.GetAliveEnemyNum() > 0)
		{
			SetState( STATE.DELAY );
		}
		else
		{
			// 以降のセリフをクリア
			ClearTalkQueue();
		}
	}
	#endregion

	#region ミッション用
	// 条件を満たしているメインセリフが登録されているか
	private TalkInBattleInfoData GetExistConditionType( TalkInBattleData.ConditionType type, List<string> value = null )
	{
		// Scans InfoList in order and returns the first unread entry whose main condition type
		// matches and whose value and sub-conditions pass. Returns null when nothing matches.
		if( m_data == null || m_data.InfoList == null || m_data.InfoList.Count == 0 )
		{
			return null;
		}

		for( int i = 0; i < m_data.InfoList.Count; ++i )
		{
			TalkInBattleInfoData infoData = m_data.InfoList[ i ];

			// 既に表示済みであったら早々に抜ける
			if( infoData.isRead == true )
			{
				continue;
			}

			// 条件が登録されていないものはスキップ
			if( infoData.mainConditionData == null )
			{
				continue;
			}

			// 引数の条件登録であり、追加条件が満たされているかチェック
			if( infoData.mainConditionData.type == (int)type )
			{
				// 条件タイプによって予め受け取った引数が一致しているかチェック
				bool isCheck = false;

				switch( type )
				{
				case TalkInBattleData.ConditionType.START_TARGET_BATTLE:
				case TalkInBattleData.ConditionType.USE_ENEMY_SKILL:
				case TalkInBattleData.ConditionType.CARD_REMOVE_BUFF:
				case TalkInBattleData.ConditionType.CPC_USE_CARD:		{
					// 要素:0が条件特定のID
					if( value != null && value.Count > 0 && int.Parse( infoData.mainConditionData.value ) == int.Parse( value[ 0 ] ) )
					{
						isCheck = true;
					}
					break;
																		}

				case TalkInBattleData.ConditionType.DECK_HP_LESS_THAN:	{
					// 要素:0が直前の割合、要素:1が現在の割合
					if( value == null || value.Count <= 1 )
					{
						// In C# this continue applies to the for loop, so an HP event with fewer
						// than two values skips this entry rather than matching it.
						continue;
					}
					float beforeHp = float.Parse( value[ 0 ] );
					float afterHp = float.Parse( value[ 1 ] );
					
					float threshold = float.Parse( infoData.mainConditionData.value );

					// 直前は超えていて現在が超えていない場合のみ
					if( beforeHp > threshold && afterHp <= threshold )
					{
						isCheck = true;
					}
					break;
																		}

				// Condition types not listed above, such as DAMAGED, COMPLETE_SHOW_GENRE_PANEL and
				// START_BOSS_BATTLE, match on type alone.
				default:	{
					isCheck = true;
					break;
							}
				}

				// サブ条件があったらチェックする
				if( isCheck == true && CheckSubCondition( infoData ) == true )
				{
					return infoData;
				}
			}
		}
		return null;
	}

	// セリフ再生追加が必要かチェックしてから追加
	private void IfNeededAddQueueTalk( TalkInBattleData.ConditionType type, List<string> value = null )
	{
		// 再生中は行わない
		if( m_currentState != STATE.HIDDEN )
		{
			return;
		}

		TalkInBattleInfoData data = GetExistConditionType( type, value );
		if( data != null && data.ContentsList != null && data.ContentsList.Count > 0 )
		{
			AddQueue( data );
		}
	}

	// 再生セリフキューに追加
	private void AddQueue( TalkInBattleInfoData infoData )
	{
		if( m_talkInBattleDataQueueList == null )
		{
			m_talkInBattleDataQueueList = new List<TalkInBattleInfoData>();
		}

		for( int i = 0; i < m_talkInBattleDataQueueList.Count; ++i )
		{
			TalkInBattleInfoData t = m_talkInBattleDataQueueList[ i ];
			if( infoData.id == t.id )
			{
				return;
			}
		}

		m_talkInBattleDataQueueList.Add( infoData );
	}

	// サブ条件がある場合はチェックする
	private bool CheckSubCondition( TalkInBattleInfoData data )
	{
		if(data.SubConditionList == null || data.SubConditionList.Count == 0)
		{
			return true;
		}

		for(int i = 0; i < data.SubConditionList.Count; ++i)
		{
			TalkInBattleConditionData condition = data.SubConditionList[ i ];
			switch((TalkInBattleData.ConditionSubType)condition.type)
			{
			case TalkInBattleData.ConditionSubType.DECK_HAS_BUFF:	{
				if(EL_Singleton<DeckManager>.IsValid() == true)
				{
					DeckManager manager = EL_Singleton<DeckManager>.GetInstance();
					int cardBuffEnm = int.Parse( condition.value );
					// 指定したタイプの状態異常持ちが居ない場合はいらない
					bool isExistBuffCard = manager.ExistsCardHasBuff( (Card.BuffType)cardBuffEnm );
					if( isExistBuffCard == false )
					{
						return false;
					}
				}
				else
				{
					return false;
				}
				break;
													}

			case TalkInBattleData.ConditionSubType.DECK_HAS_NO_BUFF:	{
																		if(EL_Singleton<DeckManager>.IsValid() == true)
																		{
																			DeckManager manager = EL_Singleton<DeckManager>.GetInstance();
																			int cardBuffEnm = int.Parse( condition.value );
																			// 指定したタイプの状態異常持ちが居る場合はいらない
																			bool isExistBuffCard = manager.ExistsCardHasBuff( (Card.BuffType)cardBuffEnm );
																			if( isExistBuffCard == true )
																			{
																				return false;
																			}
																		}
																		else
																		{
																			return false;
																		}
																		break;
																		}

			// Passes only when at least one InfoList entry has the target id and every entry with
			// that id is already read. A negative id fails at once.
			case TalkInBattleData.ConditionSubType.IS_READ_TARGET_TALK:
				{
					// 既読判定
					// value以外に入っている場合はfalseで返す
					int id = int.Parse( condition.value );
					if( id < 0 )
					{
						return false;
					}

					bool isExist = false;
					for(int j = 0;j < m_data.InfoList.Count; ++j)
					{
						TalkInBattleInfoData checkData = m_data.InfoList[ j ];
						if(checkData.id == id)
						{
							isExist = true;
							if(checkData.isRead == false)
							{
								return false;
							}
						}
					}

					if(isExist == false)
					{
						return false;
					}
				}
				break;

			case TalkInBattleData.ConditionSubType.IS_BOSS_BATTLE:	{
				if(EL_Singleton<QuestManager>.IsValid() == false || EL_Singleton<QuestManager>.GetInstance().IsBossBattle() == false)
				{
					return false;
				}
				break;
																	}

			// The condition value must equal the round number reported by
			// QuestManager.GetBattleRound.
			case TalkInBattleData.ConditionSubType.IS_TARGET_BATTLE:	{
																		if(EL_Singleton<QuestManager>.IsValid())
																		{
																			int roundCondition = int.Parse( condition.value );
																			int round = EL_Singleton<QuestManager>.GetInstance().GetBattleRound();
																			if( roundCondition != round )
																			{
																				return false;
																			}
																		}
																		else
																		{
																			return false;
																		}
																		break;
																		}

			default:	{
				break;
						}
			}
		}

		return true;
	}

	/// <summary>
	/// Marks the shown entry as read, along with every entry listed in its ignoreIds, so none of
	/// them can match again in GetExistConditionType. It then clears m_nowInfoData.
	/// </summary>
	private void QuitTalkData()
	{
		if(m_nowInfoData == null)
		{
			return;
		}

		for(int i = 0; i < m_data.InfoList.Count; ++i)
		{
			int id = m_data.InfoList[i].id;
			// リストから選択したIDと現在表示しているものを比較
			if(id == m_nowInfoData.id)
			{
				m_data.InfoList[i].isRead = true;
			}

			// ※一つのセリフタイミングで複数表示するが同じバトル中で繰り返したくない場合は巻き込みで既読フラグを立てる
			//   id:0 と id:1のセリフタイミングが同じで オールクリアしたら2回表示されると困る場合など
			if(m_nowInfoData.ignoreIds != null && m_nowInfoData.ignoreIds.Length > 0)
			{
				for(int j = 0; j < m_nowInfoData.ignoreIds.Length; ++j )
				{
					if(m_nowInfoData.ignoreIds[j] == id)
					{
						m_data.InfoList[i].isRead = true;
					}
				}
			}
		}

		m_nowInfoData = null;
	}

	// 再生セリフキューをクリア
	private void ClearTalkQueue()
	{
		if(m_talkInBattleDataQueueList != null)
		{
			m_talkInBattleDataQueueList.Clear();
		}
	}

	#endregion

	#region CPCアウェイク用
	// CPCアウェイク吹き出しの表示切り替え
	private void SetShowExAwakeSupporterUI( bool isShow )
	{
		if( EL_Singleton<DeckManager>.IsValid() == true )
		{
			ExAwakeSupporter ctrl = EL_Singleton<DeckManager>.GetInstance().GetExAwakeSupporter();
			if( ctrl != null )
			{
				ctrl.SetToastSetActive( isShow );
			}
		}
	}
	#endregion

	#region 音声
	/// <summary>
	/// Plays the page's voice with the file name prefixed by "voice_". DISAPPEAR stops voices of
	/// the PLAYER priority used here. Pages without a voice file play nothing.
	/// </summary>
	void PlayVoice( int index )
	{
		if( m_nowInfoData == null )
		{
			return;
		}
		if( m_nowInfoData.ContentsList == null || m_nowInfoData.ContentsList.Count == 0 )
		{
			return;
		}
		if( m_nowInfoData.ContentsList.Count <= index )
		{
			return;
		}

		TalkInBattleContentsData data = m_nowInfoData.ContentsList[index];
		if( string.IsNullOrEmpty( data.voiceFileName ) == true )
		{
			return;
		}
		SoundManager.I.PlayVoice ("voice_" + data.voiceFileName, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.PLAYER, null);
	}
	#endregion

	#region BGM
	/// <summary>
	/// Called with true on APPEAR and with false on DISAPPEAR, so the BGM volume is lowered for
	/// exactly the time the window is open.
	/// </summary>
	void FadeBGM( bool isOut )
	{
		if(isOut == true)
		{
			SoundManager.GetInstance().FadeOutBGMVolumeForVoice(TIME_BGM_FADE);
		}
		else
		{
			SoundManager.GetInstance().FadeInBGMVolumeForVoice(TIME_BGM_FADE);
		}
	}
	#endregion

	#region タイミング取得処理
	protected override void OnUseEnemySkill( EventData data )
	{
		if(data == null || data.obj == null || !(data.obj is EnemySkillData))
		{
			return;
		}

		// The skill type is passed as text, and GetExistConditionType parses it back to compare
		// with the entry's integer value.
		EnemySkillData skillData = (EnemySkillData)data.obj;
		List<string> values = new List<string>();
		values.Add( skillData.type.ToString() );
		IfNeededAddQueueTalk( TalkInBattleData.ConditionType.USE_ENEMY_SKILL, values );
	}

	protected override void OnCardDamaged( EventData data )
	{
		IfNeededAddQueueTalk( TalkInBattleData.ConditionType.DAMAGED );
	}

	protected override void OnCompleteGenreEntry( EventData data )
	{
		IfNeededAddQueueTalk( TalkInBattleData.ConditionType.COMPLETE_SHOW_GENRE_PANEL );
	}

	protected override void OnStartBattle( EventData data )
	{
		if ( data == null || data.obj == null || !(data.obj is Hashtable) )
		{
			return;
		}

		Hashtable eventData = data.obj as Hashtable;
		// A boss start matches on type alone. Any other start passes its round number for
		// START_TARGET_BATTLE to compare.
		bool isBoss = (bool)eventData[ KEY_IS_BOSS ];

		if ( isBoss )
		{
			IfNeededAddQueueTalk( TalkInBattleData.ConditionType.START_BOSS_BATTLE );
		}
		else
		{
			int battleRound = (int)eventData[ KEY_ROUND ];
			List<string> values = new List<string>();
			values.Add( battleRound.ToString() );
			IfNeededAddQueueTalk( TalkInBattleData.ConditionType.START_TARGET_BATTLE, values );
		}
	}

	protected override void OnCardHpRatioChanged( EventData data )
	{
		if(data == null || data.obj == null || !(data.obj is Hashtable))
		{
			return;
		}

		Hashtable ht = data.obj as Hashtable;
		if( ht == null)
		{
			return;
		}

		// Both ratios are sent as strings and parsed back to floats in GetExistConditionType for
		// the crossing test.
		float beforedHp = (float)ht[ KEY_HP_RATIO_BEFORE ];
		float afterHp = (float)ht[ KEY_HP_RATIO_CURRENT ];

		List<string> values = new List<string>();
		values.Add( beforedHp.ToString() );
		values.Add( afterHp.ToString() );
		IfNeededAddQueueTalk( TalkInBattleData.ConditionType.DECK_HP_LESS_THAN, values );
	}

	protected override void OnCardRemoveBuff( EventData data )
	{
		if(data == null || data.obj == null || !(data.obj is Hashtable))
		{
			return;
		}

		Hashtable ht = data.obj as Hashtable;
		if(ht == null)
		{
			return;
		}

		int buffType = (int)ht[ KEY_BUFF_TYPE ];
		List<string> values = new List<string>();
		values.Add( buffType.ToString() );
		IfNeededAddQueueTalk( TalkInBattleData.ConditionType.CARD_REMOVE_BUFF, values );
	}

	protected override void OnEventSpecialAction( EventData data )
	{
		if(data == null || data.obj == null || !(data.obj is Hashtable))
		{
			return;
		}

		Hashtable ht = data.obj as Hashtable;
		if(ht == null)
		{
			return;
		}

		// Reacts only in CPC-type event dungeons. The used card id may queue a CPC_USE_CARD talk,
		// and when the event index equals the stored highlight index, the highlights are cleared.
		QuestStepData stepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
		if(stepData != null && stepData.eventInfo != null)
		{
			Consts.EVENT_DUNGEON_PLAY_TYPE playType = stepData.eventInfo.eventDungeonPlayType;
			switch(playType)
			{
			case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:	{
				int cardId = (int)ht[ KEY_CPC_CARDID ];
				int index = (int)ht[ KEY_INDEX ];

				List<string> values = new List<string>();
				values.Add( cardId.ToString() );
				IfNeededAddQueueTalk( TalkInBattleData.ConditionType.CPC_USE_CARD, values );

				// SpFlgの挙動
				if(string.IsNullOrEmpty(m_tmpSpFlg) == false)
				{
					int tempIndex;
					if( int.TryParse( m_tmpSpFlg, out tempIndex ) == true)
					{
						int spIndex = int.Parse( m_tmpSpFlg );
						if( spIndex == index )
						{
							SpFlagAction( true );
						}
					}
				}

				break;
															}

			default:	{
				break;
						}
			}
		}
	}

	/// <summary>
	/// At the end of a battle, highlights are cleared and any talks still waiting are dropped, so
	/// they cannot play in a later battle.
	/// </summary>
	protected override void OnFinishBattle( EventData data )
	{
		SpFlagAction( true );
		ClearTalkQueue();
	}

	protected override void OnFinishAnswer( EventData data )
	{
		SpFlagAction( true );
	}
	#endregion

	#region 終了時に破棄する
	void OnDestroy()
	{
		// The window root is a separate instantiated object, possibly reparented under the battle
		// UI, so it has to be destroyed here along with this controller.
		Utils.SafeDestroy( ref m_talkBaseRoot );
	}
	#endregion
	/// <summary>
	/// WAIT has no setup in InitState and no animation; it is the idle state in which a tap turns
	/// the page.
	/// </summary>
	private enum STATE
	{
		CREATE,
		INIT,
		HIDDEN,
		DELAY,
		APPEAR,
		TEXT_ANIMATION,
		WAIT,
		DISAPPEAR,

		ALL
	}
}
