/*
 * Plays the animated score screen for a ranked event result as a chain of callbacks, with
 * m_currentState deciding what each callback does next. Prepare derives the pre-quest total, sizes
 * the rank gauge and starts downloads, and the download, item-setup and asset-bundle callbacks
 * then lead to the opening. OnStartComplete begins the sequence: slide a panel, scale its grade
 * icon, slide its point panel, count the points, first for clear turns, then average time, then
 * the event rank, gained points and total. The total count-up can stop at a class-up dialog and
 * resume. OnSkipPressed stops the current tween, sets its end pose and calls the same finish
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankEventResultNew : PointResultBase
{
	[SerializeField] private exSpriteBorder m_rankGauge;

	[SerializeField] private GameObject m_clearTurn;
	[SerializeField] private exSpriteFont m_clearTurnText;
	[SerializeField] private Renderer m_clearTurnRankTexture;
	[SerializeField] private GameObject m_clearPoint;
	[SerializeField] private exSpriteFont m_clearPointText;


	[SerializeField] private GameObject m_avgTime;
	[SerializeField] private exSpriteFont m_avgTimeText;
	[SerializeField] private Renderer m_avgTimeRankTexture;
	[SerializeField] private GameObject m_avgPoint;
	[SerializeField] private exSpriteFont m_avgPointText;

	[SerializeField] private exSpriteFont m_totalPoint;
	[SerializeField] private exSpriteFont m_nextRankDiffPoint;

	[SerializeField] private exSpriteFont m_nextRankDiffPointLabel;

	/// <summary>
	/// Steps of the result sequence in the order they run; each callback moves to the next one and
	/// starts its animation.
	/// </summary>
	private enum STATE
	{
		STATE_INIT,
		STATE_MOVE_CLEAR_TURN_TEXT		   ,
		STATE_DISPLAY_CLEAR_TURN_RANK	   ,
		STATE_MOVE_CLEAR_TURN_POINT		   ,
		STATE_COUNT_CLEAR_TURN_POINT	   ,

		STATE_MOVE_AVG_TIME_TEXT		   ,
		STATE_DISPLAY_AVG_TIME_RANK		   ,
		STATE_MOVE_AVG_TIME_POINT		   ,
		STATE_COUNT_AVG_TIME_POINT		   ,

		STATE_DISPLAY_GET_POINT_RANK	   ,
		STATE_COUNT_GET_POINT			   ,

		STATE_COUNT_TOTAL_POINT			   ,// Total Point

		STATE_MOVE_GETITEM,
	};

	private STATE m_currentState;
	/// <summary>
	/// Total point at the most recent class-up, used as the gauge's lower bound in
	/// RefreshTotalPoint; it stays 0 until ShowClassUpDialog sets it.
	/// </summary>
	private int m_preCountClassPoint;
	/// <summary>
	/// Set in ShowClassUpDialog and applied in OnIconScaleComplete, while the icon is squashed
	/// flat.
	/// </summary>
	private Texture2D m_nextRankIcon;
	
    protected override void Prepare()
    {
		// The count-up starts from the total before this quest: for example, totalPoint 1200 with
		// getPoint 200 gives 1000.
		m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
		m_currentCountValue = m_preTotalPoint;
		// The full width is saved before the gauge is scaled, so later updates always scale from
		// the full width rather than the current one.
		m_defaultRankGaugewidth = m_rankGauge.width;

		m_getPoint.SetActive(false);

		m_clearTurnText.text = GetDisplayLimiteValue( m_actScoreQuestData.clearTurnCount , VALUE_TYPE.VALUE_TYPE_TURN_COUNT ).ToString();
		m_clearTurnText.Commit();

		m_avgTimeText.text = GetDisplayLimiteValue( m_actScoreQuestData.avgAnswerTimeCount , VALUE_TYPE.VALUE_TYPE_AVG_TIME ).ToString();
		m_avgTimeText.Commit();

		m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
		m_totalPoint.text = m_preTotalPoint.ToString();
		m_totalPoint.Commit();

		// m_classUpPoint is only read from the class list when it has entries; otherwise it keeps
		// whatever value it already had.
		if( 0 < m_actScoreQuestData.classDataList.Count )
		{
			m_classUpPoint = m_actScoreQuestData.classDataList[ m_classCurrentIdx ].nextClassPoint;
		}

		// The gauge stays full when there is neither a next point nor class data; otherwise it is
		// the starting total over the class-up threshold, or over nextPoint when that threshold is
		// 0. For example, 1000 of 2000 gives 0.5, so the gauge is half width.
		float GaugeData = 1f;

		if( 0 != m_actScoreQuestData.nextPoint ||
		    0 < m_actScoreQuestData.classDataList.Count )
		{
			if( 0 == m_classUpPoint )
			{
				GaugeData = (float)m_preTotalPoint / (float)m_actScoreQuestData.nextPoint;
			}
			else
			{
				GaugeData = (float)m_preTotalPoint / (float)m_classUpPoint;
			}
		}
		m_rankGauge.width *= GaugeData;
		m_rankGauge.Commit();

		// With nothing left to reach, the remaining-points label shows MAX instead of a number.
		if( 0 == m_actScoreQuestData.nextPoint &&
		    0 == m_actScoreQuestData.classDataList.Count )
		{
			SetMaxInfo();
		}
		else
		{
			// Points still needed, measured against the class-up threshold first: 1500 - 1000
			// shows 500.
			int diff_val = 0;

			if( 0 != m_classUpPoint )
			{
				diff_val = m_classUpPoint - m_preTotalPoint;
			}
			else
			{
				diff_val = m_actScoreQuestData.nextPoint - m_preTotalPoint;
			}

			m_nextRankDiffPoint.text = diff_val.ToString();
			m_nextRankDiffPoint.Commit();
		}

		// Every texture the screen uses is fetched in one batch. Ad images are added only when ad
		// data exists, and the button image only when it is set.
		List<string> downloadList = new List<string>()
		{
			m_actScoreQuestData.topIconImg,
			m_actScoreQuestData.clearTurnGrade,
			m_actScoreQuestData.avgAnswerTimeGrade,
			m_actScoreQuestData.clearGrade
		};

		if (m_actScoreQuestData.actAdData != null)
		{
			downloadList.Add(m_actScoreQuestData.actAdData.popupImg);
			downloadList.Add(m_actScoreQuestData.actAdData.closeImg);
			if (!string.IsNullOrEmpty(m_actScoreQuestData.actAdData.buttonImg))
			{
				downloadList.Add(m_actScoreQuestData.actAdData.buttonImg);
			}
		}
		
		AddRankIconImgPathToList( downloadList );
		
		// OnDownloadTextureCompleted runs once the batch has been downloaded.
		DownloadImg( downloadList , OnDownloadTextureCompleted );
    }

	// 画像ダウンロード完了コールバック
	private void OnDownloadTextureCompleted()
	{
		SetRendererMainTexture( m_eventIconRenderer , m_actScoreQuestData.topIconImg );
		SetRendererMainTexture( m_eventRank , m_actScoreQuestData.clearGrade , false );

		SetRendererMainTexture( m_clearTurnRankTexture , m_actScoreQuestData.clearTurnGrade , false );


		SetRendererMainTexture( m_avgTimeRankTexture , m_actScoreQuestData.avgAnswerTimeGrade , false );

		// The character icon first shows the rank from before any class-up. That is the first
		// class entry's beforeRankIcon, or classIcon when the list is empty.
		string beforeRank = m_actScoreQuestData.classIcon;
		if ( 0 < m_actScoreQuestData.classDataList.Count )
		{
			beforeRank = m_actScoreQuestData.classDataList[0].beforeRankIcon;
		}
		SetRendererMainTexture( m_charaIconRenderer , beforeRank , false );


		// Item setup continues to OnSetupItemCompleted, then the asset-bundle download, then
		// OnDownloadAssetsCompleted.
		SetupItemGetParts(OnSetupItemCompleted ,0);
    }

	private void SetMaxInfo()
	{
		m_nextRankDiffPoint.gameObject.SetActive(false);
		m_nextRankDiffPointLabel.text = "MAX";
		m_nextRankDiffPointLabel.Commit();
	}

	private void OnSetupItemCompleted()
	{
		DownOpeningAssetBundle( OnDownloadAssetsCompleted );
	}

	private void OnDownloadAssetsCompleted()
	{
		// When opening effects were loaded they are shown; otherwise the background is shown, the
		// screen fades in and the score panel opens directly.
		if (null != m_openingEffectDict)
		{
			Show();
		}
		else
		{
			m_Bg.SetActive(true);

			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();

			OpenScorePanel();
		}
	}

	/// <summary>
	/// Entry point of the sequence; skipping is allowed from the first slide.
	/// </summary>
	protected override void OnStartComplete()
	{
		m_currentState = STATE.STATE_MOVE_CLEAR_TURN_TEXT;
		m_allowSkip = true;
		MoveAnimation( m_clearTurn, 0f, "OnMoveAnimationFinish");
	}

	/// <summary>
	/// Handles the end of slide animations only: a text slide leads to its grade icon scaling, and
	/// a point slide leads to a count-up from 0. Other states are ignored.
	/// </summary>
	private void OnMoveAnimationFinish()
	{
		int newCount = 0;
		switch(m_currentState)
		{
		case STATE.STATE_MOVE_CLEAR_TURN_TEXT	   :m_currentState = STATE.STATE_DISPLAY_CLEAR_TURN_RANK   ; ScaleAndRotateAnimation(m_clearTurnRankTexture.gameObject,0.4f,0.7f,"OnScaleAnimationCompleted");  break;
		// The clear-turn point passes through GetDisplayLimiteValue before counting, and the skip
		// path writes the same value.
		case STATE.STATE_MOVE_CLEAR_TURN_POINT	   :m_currentState = STATE.STATE_COUNT_CLEAR_TURN_POINT    ; newCount = GetDisplayLimiteValue( m_actScoreQuestData.clearTurnPoint , VALUE_TYPE.VALUE_TYPE_TURN_POINT );  CountAnimation( 0 , newCount , 0.3f , 1f ); break;

		case STATE.STATE_MOVE_AVG_TIME_TEXT	   :m_currentState = STATE.STATE_DISPLAY_AVG_TIME_RANK   ; ScaleAndRotateAnimation(m_avgTimeRankTexture.gameObject,0.4f,0.7f,"OnScaleAnimationCompleted");  break;
		case STATE.STATE_MOVE_AVG_TIME_POINT	   :m_currentState = STATE.STATE_COUNT_AVG_TIME_POINT    ; newCount = GetDisplayLimiteValue( m_actScoreQuestData.avgAnswerTimePoint , VALUE_TYPE.VALUE_TYPE_TURN_POINT );  CountAnimation( 0 , newCount , 0.3f , 1f ); break;
		}
	}

	/// <summary>
	/// Plays the zoom sound on every call, including calls made by the skip handler, then moves
	/// from a grade icon to its point slide, or from the event rank to the gained-points count.
	/// </summary>
	private void OnScaleAnimationCompleted()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
		int newCount = 0;

		switch(m_currentState)
		{
		case STATE.STATE_DISPLAY_CLEAR_TURN_RANK   :m_currentState = STATE.STATE_MOVE_CLEAR_TURN_POINT		   ; MoveAnimation( m_clearPoint, 0f, "OnMoveAnimationFinish");  break;

		case STATE.STATE_DISPLAY_AVG_TIME_RANK	   :m_currentState = STATE.STATE_MOVE_AVG_TIME_POINT		   ; MoveAnimation( m_avgPoint, 0f, "OnMoveAnimationFinish");  break;

		case STATE.STATE_DISPLAY_GET_POINT_RANK	   :m_currentState = STATE.STATE_COUNT_GET_POINT; newCount = GetDisplayLimiteValue( m_actScoreQuestData.getPoint , VALUE_TYPE.VALUE_TYPE_TOTAL_POINT );  CountAnimation( 0 , newCount , 0.1f , 1f ); break;
		}
	}

    /// <summary>
    /// Each count tick writes the current value to whichever label the state selects.
    /// </summary>
    protected override void OnCountAnimationUpdate(int _val)
    {
        m_isCounting = true;
    	switch(m_currentState)
        {
        case STATE.STATE_COUNT_CLEAR_TURN_POINT	   :m_clearPointText.text       = _val.ToString(); m_clearPointText.Commit();       break;
        case STATE.STATE_COUNT_AVG_TIME_POINT	   :m_avgPointText.text         = _val.ToString(); m_avgPointText.Commit();         break;
        case STATE.STATE_COUNT_GET_POINT		   :m_getPointText.text         = _val.ToString(); m_getPointText.Commit();         break;

			
        // The total goes through RefreshTotalPoint so the gauge and the remaining points move
        // together with the number.
        case STATE.STATE_COUNT_TOTAL_POINT		   :RefreshTotalPoint( _val ); break;
		}
	}

	/// <summary>
	/// Ends each count-up and starts the next step. After average time, the gained-points area and
	/// the event rank appear and the rank is scaled in.
	/// </summary>
	protected override void OnCountAnimationFinish()
	{
		m_isCounting = false;
		switch(m_currentState)
		{
		case STATE.STATE_COUNT_CLEAR_TURN_POINT	   :m_currentState = STATE.STATE_MOVE_AVG_TIME_TEXT		   ; MoveAnimation( m_avgTime , 0f , "OnMoveAnimationFinish" );    break;

		case STATE.STATE_COUNT_AVG_TIME_POINT	   :m_currentState = STATE.STATE_DISPLAY_GET_POINT_RANK		   ;
			m_getPointArea.SetActive(true);
			m_eventRank.gameObject.SetActive(true);
			ScaleAndRotateAnimation(m_eventRank.gameObject,0.9f,0.7f,"OnScaleAnimationCompleted");   break;
		// The total counts from the value now shown to GetNextTargetValue().
		// FinishShowClassUpDialog restarts this same count, so this state can finish more than
		// once.
		case STATE.STATE_COUNT_GET_POINT		   :m_currentState = STATE.STATE_COUNT_TOTAL_POINT			   ; m_getPoint.SetActive(true);  CountAnimation( m_currentCountValue , GetNextTargetValue() , 0.3f , 1f );     break;
		// A nonzero class-up threshold means a class-up happened at this point; otherwise the
		// result messages run and then the item stage.
		case STATE.STATE_COUNT_TOTAL_POINT		   :
			// クラスアップがあれば ダイアログ表示
			if( 0 != m_classUpPoint )
			{
				ShowClassUpDialog();
			}
			else
			{
				CheckDialog(OnResultMesaageDialogClosed);
			}
			break;
		}
	}

	/// <summary>
	/// Gauge width is default × (value − m_preCountClassPoint) / (threshold −
	/// m_preCountClassPoint), so each class segment fills from empty to full. For example, with a
	/// base of 1500, a threshold of 3000 and a value of 2250, the gauge is at half width. The float
	/// cast on the divisor makes this a float division.
	/// </summary>
	private void RefreshTotalPoint( int value )
	{
		m_currentCountValue = value;

		m_totalPoint.text = m_currentCountValue.ToString();

		if( 0 != m_actScoreQuestData.nextPoint )
		{
			int diff_val = 0;

			if( 0 != m_classUpPoint )
			{
				diff_val = m_classUpPoint - m_currentCountValue;
				m_rankGauge.width = m_defaultRankGaugewidth * ( ( value - m_preCountClassPoint ) / ( (float)m_classUpPoint - (float)m_preCountClassPoint ) );
			}
			else
			{
				diff_val = m_actScoreQuestData.nextPoint - m_currentCountValue;
				m_rankGauge.width = m_defaultRankGaugewidth * ( ( value - m_preCountClassPoint ) / ( (float)m_actScoreQuestData.nextPoint - (float)m_preCountClassPoint ) );
			}

			m_nextRankDiffPoint.text = diff_val.ToString();
		}
		else
		{
			// With no nextPoint the gauge and remaining points follow only the class-up threshold;
			// with neither, only the total text changes.
			if( 0 == m_actScoreQuestData.nextPoint &&
			    0 != m_classUpPoint )
			{
				m_rankGauge.width = m_defaultRankGaugewidth * ( ( value - m_preCountClassPoint ) / ( (float)m_classUpPoint - (float)m_preCountClassPoint ) );

				m_nextRankDiffPoint.text = ( m_classUpPoint - m_currentCountValue ).ToString();
			}
		}
	}

	/// <summary>
	/// Skipping is blocked until FinishShowClassUpDialog. The current total becomes the new gauge
	/// base, and the gauge is shown full with 0 remaining.
	/// </summary>
	private void ShowClassUpDialog()
	{
		//! クラスアップ演出開始中はスキップ禁止
		m_allowSkip = false;

		m_nextRankIcon = GetTextureByName(m_actScoreQuestData.classDataList[ m_classCurrentIdx ].nextRankIcon);

		string msg = m_actScoreQuestData.classDataList[ m_classCurrentIdx ].message;

		m_preCountClassPoint = m_currentCountValue;

		m_rankGauge.width = m_defaultRankGaugewidth;
		
		m_nextRankDiffPoint.text = "0";

		// A nonempty class message shows an OK dialog whose close calls FinishShowClassUpDialog;
		// without a message it is called at once.
		if( !string.IsNullOrEmpty( msg ) )
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
				DialogManager.TYPE_OK ,
				null,
				msg );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				( dialogResult ) => 
				{
					FinishShowClassUpDialog();
				}
				);
		}
		else
		{
			FinishShowClassUpDialog();
		}

		// The reward effect is placed on the character icon, and the icon is squashed to zero
		// height; its texture is swapped in OnIconScaleComplete.
		m_rewardGetGaugeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_DF_GetItem_ico"));
		m_rewardGetGaugeEffect.transform.localScale = new Vector3( 2.0f , 2.0f , 1.0f );
		m_rewardGetGaugeEffect.transform.parent = m_charaIconRenderer.transform.parent;
		m_rewardGetGaugeEffect.transform.localPosition = m_charaIconRenderer.transform.localPosition;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);
		iTween.ScaleTo( m_charaIconRenderer.gameObject , iTween.Hash(
			"y", 0f,
			"time", 0.3f,
			"oncomplete", "OnIconScaleComplete",
		    "oncompletetarget", this.gameObject ));
	}

	/// <summary>
	/// Restores skipping and refreshes the class info. The gauge then either shows MAX, when no
	/// next point or class-up threshold is left, or empties for the next segment before the total
	/// count resumes.
	/// </summary>
	private void FinishShowClassUpDialog()
	{
		m_allowSkip = true;

		RefreshClassInfo();

		if( 0 == m_actScoreQuestData.nextPoint &&
		    0 == m_classUpPoint)
		{
			SetMaxInfo();
		}
		else
		{
			m_rankGauge.width = 0f;
		}
		
		// Removes the class-up effect if it still exists so it doesn't stay over the next count.
		if( m_rewardGetGaugeEffect != null )
		{
			GameObject.Destroy( m_rewardGetGaugeEffect );
			m_rewardGetGaugeEffect = null;
		}
		
		CountAnimation( m_currentCountValue , GetNextTargetValue() , 0.3f , 1f );
	}

	/// <summary>
	/// Puts the next-rank texture in while the icon has zero height, then scales it back up to 1.3.
	/// </summary>
	private void OnIconScaleComplete()
	{
		if( null != m_nextRankIcon )
		{
			m_charaIconRenderer.material.mainTexture = m_nextRankIcon;
			m_charaIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}

		iTween.ScaleTo( m_charaIconRenderer.gameObject , iTween.Hash(
			"y", 1.3f,
			"time", 0.3f));
	}

	/// <summary>
	/// Last stage: the black overlay, skip buttons and item reveal; skipping then goes to
	/// SkipGetItem.
	/// </summary>
	private void OnResultMesaageDialogClosed()
	{
		m_currentState = STATE.STATE_MOVE_GETITEM;
		m_black.SetActive(true);
		ActiveAllSkipButton(true);
		UpdateGetItem();
	}

	/// <summary>
	/// Ignored until exit is allowed. The ad dialog, if there is one, comes first, and then a retry
	/// dialog is placed under this object at z −200.
	/// </summary>
	protected override void OnRetryButtonPressed( EX2D_Button button)
	{
		if(m_isAllowExit == false)
		{
			return;
		}
		
		CheckADDialog(() =>
	    {
			GameObject dialog = Instantiate(Resources.Load("Prefabs/System/RetryDialog")) as GameObject;
            RetryDialog dialog_component = dialog.GetComponent<RetryDialog>();
			dialog.transform.parent = this.gameObject.transform;
			dialog.transform.localPosition = new Vector3(0,0,-200);
			dialog_component.Request();
	    });
	}

	/// <summary>
	/// Also waits for exit to be allowed and for the ad dialog before telling the manager that the
	/// score dialog has been shown.
	/// </summary>
	protected override void OnOKPressed( EX2D_Button button)
	{
		if(m_isAllowExit == false)
		{
			return;
		}
		CheckADDialog(() =>
	    {
			if( null != m_manager )
			{
				m_manager.shownScoreDialog();
			}
	    });
	}

	/// <summary>
	/// With ad data, the ad popup is placed at z −300 and the callback runs when it closes; without
	/// ad data the callback runs at once. A null callback is tolerated on both paths.
	/// </summary>
	private void CheckADDialog(Action callback)
	{
		if (m_actScoreQuestData.actAdData != null)
		{
			GameObject adObject = Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog")) as GameObject;
			adObject.transform.parent = this.transform;
			adObject.transform.localPosition = new Vector3(0,0,-300);
			adObject.GetComponent<ResultAdDialog>().Initialize(GetTextureByName(m_actScoreQuestData.actAdData.popupImg),
			                                                   GetTextureByName(m_actScoreQuestData.actAdData.buttonImg),
			                                                   GetTextureByName(m_actScoreQuestData.actAdData.closeImg),
			                                                   m_actScoreQuestData.actAdData.storeUrl,
			                                                   m_actScoreQuestData.actAdData.isSendGA,
			                                                   m_actScoreQuestData.actAdData.ID,
			                                                   () =>
                                                       {
			                                                       	if(callback != null)
			                                                       	{
			                                                       		callback();
			                                                       	}
                                                       });
		}
		else
		{
			if(callback != null)
			{
				callback();
			}
		}
	}

    /// <summary>
    /// Each case stops the running tween and puts the object in its end pose: x at 0 for slides,
    /// scale 0.4 or 0.9 with no rotation for grade icons, and the final number for counts. It then
    /// calls the same finish callback, so the state moves on as if the animation had ended.
    /// </summary>
    protected override void OnSkipPressed(EX2D_Button button)
    {
		if( false == m_allowSkip )
		{
			return;
		}
	
		switch(m_currentState)
		{
		case STATE.STATE_MOVE_CLEAR_TURN_TEXT	   :
			iTween.Stop(m_clearTurn);
			Vector3 localpos = m_clearTurn.transform.localPosition;
			m_clearTurn.transform.localPosition = new Vector3( 0f , localpos.y , localpos.z ); 
			OnMoveAnimationFinish();
			break;
		case STATE.STATE_DISPLAY_CLEAR_TURN_RANK   :
			iTween.Stop(m_clearTurnRankTexture.gameObject);
			m_clearTurnRankTexture.transform.localScale		= new Vector3( 0.4f , 0.4f , 1f );
			m_clearTurnRankTexture.transform.localRotation	= Quaternion.Euler( Vector3.zero );
			OnScaleAnimationCompleted(); 
			break;

		case STATE.STATE_MOVE_CLEAR_TURN_POINT	   :
			iTween.Stop(m_clearPoint);
			localpos = m_clearPoint.transform.localPosition;
			m_clearPoint.transform.localPosition = new Vector3( 0f , localpos.y , localpos.z ); 
			OnMoveAnimationFinish();
			break;
		case STATE.STATE_COUNT_CLEAR_TURN_POINT	   :
			// Count-ups are stopped through this object, and the final label value is written
			// before the finish callback.
			iTween.Stop(this.gameObject);
			int newCount = GetDisplayLimiteValue( m_actScoreQuestData.clearTurnPoint , VALUE_TYPE.VALUE_TYPE_TURN_POINT );
			m_clearPointText.text = newCount.ToString(); m_clearPointText.Commit();
			OnCountAnimationFinish();
			break;

		case STATE.STATE_MOVE_AVG_TIME_TEXT	   :
			iTween.Stop(m_avgTime);
			localpos = m_avgTime.transform.localPosition;
			m_avgTime.transform.localPosition = new Vector3( 0f , localpos.y , localpos.z ); 
			OnMoveAnimationFinish();
			break;
		case STATE.STATE_DISPLAY_AVG_TIME_RANK	   :
			iTween.Stop(m_avgTimeRankTexture.gameObject);
			m_avgTimeRankTexture.transform.localScale		= new Vector3( 0.4f , 0.4f , 1f );
			m_avgTimeRankTexture.transform.localRotation	= Quaternion.Euler( Vector3.zero );
			OnScaleAnimationCompleted();
			break;
		case STATE.STATE_MOVE_AVG_TIME_POINT	   :
			iTween.Stop(m_avgPoint);
			localpos = m_avgPoint.transform.localPosition;
			m_avgPoint.transform.localPosition = new Vector3( 0f , localpos.y , localpos.z );
			OnMoveAnimationFinish();
			break;
		case STATE.STATE_COUNT_AVG_TIME_POINT	   :
			iTween.Stop(this.gameObject);
			newCount = GetDisplayLimiteValue( m_actScoreQuestData.avgAnswerTimePoint , VALUE_TYPE.VALUE_TYPE_TURN_POINT );
			m_avgPointText.text = newCount.ToString(); m_avgPointText.Commit();
			OnCountAnimationFinish();
			break;

		case STATE.STATE_DISPLAY_GET_POINT_RANK	   :
			iTween.Stop(m_eventRank.gameObject);
			m_eventRank.transform.localScale		= new Vector3( 0.9f , 0.9f , 1f );
			m_eventRank.transform.localRotation		= Quaternion.Euler( Vector3.zero );
			OnScaleAnimationCompleted();
			break;
		case STATE.STATE_COUNT_GET_POINT		   :
			iTween.Stop(this.gameObject);
			m_getPoint.SetActive(true); 
			newCount = GetDisplayLimiteValue( m_actScoreQuestData.getPoint , VALUE_TYPE.VALUE_TYPE_TOTAL_POINT );
			m_getPointText.text			= newCount.ToString(); m_getPointText.Commit();
			OnCountAnimationFinish();
			break;
		// Jumps the total to the next target and updates the gauge before finishing, which may
		// start the class-up dialog.
		case STATE.STATE_COUNT_TOTAL_POINT		   :
			iTween.Stop(this.gameObject);
			newCount = GetNextTargetValue();
			RefreshTotalPoint( newCount );
			OnCountAnimationFinish();
			break;
		case STATE.STATE_MOVE_GETITEM:
			// In the item stage, skipping works only while exit is not yet allowed.
			if(m_isAllowExit == true)
			{
				return;
			}
			SkipGetItem();
			break;
		}
    }
}
