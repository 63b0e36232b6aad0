/*
 * Plays an animated result screen for a quest scored by clear turns and average answer time,
 * driven by a STATE field that the animation callbacks advance. Prepare fills the static texts and
 * downloads the images. The images lead to item setup, then to the opening asset bundle, and then
 * to either Show or OpenScorePanel. OnStartComplete starts the chain. Each step is text slide-in,
 * rank pop, point slide-in and point count-up, first for clear turns and then for average time,
 * followed by the gained points and the total. OnSkipPressed jumps the current step to its end
 * pose and calls the same finish callback, so skipped and played runs reach the same state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurnAndAverageTimeNoRankResult : PointResultBase
{
	/// <summary>
	/// Values are declared in the order the screen runs through them, except STATE_INIT, which no
	/// shown code sets.
	/// </summary>
	private enum STATE
	{
		STATE_INIT,
		STATE_MOVE_CLEAR_TURN_TEXT,
		STATE_DISPLAY_CLEAR_TURN_RANK,
		STATE_MOVE_CLEAR_TURN_POINT,
		STATE_COUNT_CLEAR_TURN_POINT,
		STATE_MOVE_AVG_TIME_TEXT,
		STATE_DISPLAY_AVG_TIME_RANK,
		STATE_MOVE_AVG_TIME_POINT,
		STATE_COUNT_AVG_TIME_POINT,
		STATE_DISPLAY_GET_POINT_RANK,
		STATE_COUNT_GET_POINT,
		STATE_COUNT_TOTAL_POINT,
		STATE_MOVE_GETITEM,
	}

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

	/// <summary>
	/// Every callback branches on this field, so it must be set before the animation whose callback
	/// reads it is started.
	/// </summary>
	private STATE m_currentState;

	/// <summary>
	/// Only read by OnIconScaleComplete; nothing shown assigns it, so the icon swap there runs only
	/// if another caller sets it.
	/// </summary>
	private Texture2D m_nextRankIcon;



	protected override void Prepare()
	{
		// The total count starts from the points held before this run, so it can climb by the
		// run's gain; e.g. totalPoint 1500 and getPoint 200 start the count and the label at 1300.
		m_preTotalPoint = m_currentCountValue = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;

		// 所持力を初期化
		m_getPoint.SetActive (false);
		
		m_clearTurnText.text = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnCount, VALUE_TYPE.VALUE_TYPE_TURN_COUNT).ToString();
		m_clearTurnText.Commit();
		m_avgTimeText.text = GetDisplayLimiteValue(m_actScoreQuestData.avgAnswerTimeCount, VALUE_TYPE.VALUE_TYPE_AVG_TIME).ToString();
		m_avgTimeText.Commit();

		m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
		m_totalPoint.text = m_preTotalPoint.ToString();
		m_totalPoint.Commit();

		// These names are later used as texture keys by SetRendererMainTexture and
		// GetTextureByName.
		List<string> downloadImageFileNames = new List<string>()
		{
			m_actScoreQuestData.topIconImg,
			m_actScoreQuestData.clearTurnGrade,
			m_actScoreQuestData.avgAnswerTimeGrade,
			m_actScoreQuestData.clearGrade
		};

		// The rest of setup waits for this callback, so the textures exist before any renderer is
		// given them.
		DownloadImg(downloadImageFileNames, OnDownloadTextureCompleted);

	}

	private void OnDownloadTextureCompleted()
	{
		//イベントアイコン設定
		SetRendererMainTexture(m_eventIconRenderer, m_actScoreQuestData.topIconImg, true);


		SetRendererMainTexture(m_eventRank, m_actScoreQuestData.clearGrade, false);
		SetRendererMainTexture(m_clearTurnRankTexture, m_actScoreQuestData.clearTurnGrade, false);
		SetRendererMainTexture(m_avgTimeRankTexture, m_actScoreQuestData.avgAnswerTimeGrade, false);


		// The second step of the load chain; item setup must finish before the opening bundle is
		// fetched.
		SetupItemGetParts(OnSetupItemCompleted, 0);
	}
	
	private void SetMaxInfo()
	{
	}
	
	private void OnSetupItemCompleted()
	{
		DownOpeningAssetBundle(OnDownloadAssetsCompleted);
	}
	
	private void OnDownloadAssetsCompleted()
	{
		// A non-null effect dictionary means the opening bundle loaded, so the normal Show path
		// runs; otherwise the background is turned on and faded in by hand, and the score panel
		// opens at once.
		if (m_openingEffectDict != null)
		{
			Show();
		}
		else
		{
			// バンドルが無い時ここを通る
			m_Bg.SetActive(true);
			
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);

			OpenScorePanel();
		}
	}
	
	protected override void OnStartComplete()
	{
		// ここからスタート
		m_currentState = STATE.STATE_MOVE_CLEAR_TURN_TEXT;
		// Skip is allowed only from here, once the first animation has been started and the state
		// is set.
		m_allowSkip = true;
		// Callbacks are passed by method name as strings, so renaming OnMoveAnimationFinish or
		// OnScaleAnimationCompleted breaks the chain without a compile error.
		MoveAnimation(m_clearTurn, 0.0f, "OnMoveAnimationFinish");
	}
		
	private void OnMoveAnimationFinish()
	{
		int countValue = 0;

		// Only the four slide-in states are handled; any other state leaves the chain where it is.
		switch(m_currentState)
		{
		case STATE.STATE_MOVE_CLEAR_TURN_TEXT:
			m_currentState = STATE.STATE_DISPLAY_CLEAR_TURN_RANK;
			// The rank sprite pops after its text has slid in. OnSkipPressed resets it to scale
			// 0.4, matching this call.
			ScaleAndRotateAnimation(m_clearTurnRankTexture.gameObject, 0.4f, 0.7f, "OnScaleAnimationCompleted");
			break;

		case STATE.STATE_MOVE_CLEAR_TURN_POINT:
			m_currentState = STATE.STATE_COUNT_CLEAR_TURN_POINT;
			// Clear-turn points are clamped for display before counting, so the label and the skip
			// path show the same number.
			countValue = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_SIX_DIGIT_MAX);
			CountAnimation(0, countValue, 0.3f, 1.0f);
			break;

		case STATE.STATE_MOVE_AVG_TIME_TEXT:
			m_currentState = STATE.STATE_DISPLAY_AVG_TIME_RANK;
			ScaleAndRotateAnimation(m_avgTimeRankTexture.gameObject, 0.4f, 0.7f, "OnScaleAnimationCompleted");
			break;

		case STATE.STATE_MOVE_AVG_TIME_POINT:
			m_currentState = STATE.STATE_COUNT_AVG_TIME_POINT;
			countValue = GetDisplayLimiteValue(m_actScoreQuestData.avgAnswerTimePoint, VALUE_TYPE.VALUE_TYPE_SIX_DIGIT_MAX);
			CountAnimation(0, countValue, 0.3f, 1.0f);
			break;
		}
	}

	private void OnScaleAnimationCompleted()
	{
		int countValue = 0;
		// Plays on every entry, including entries made directly from OnSkipPressed.
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		switch(m_currentState)
		{
		case STATE.STATE_DISPLAY_CLEAR_TURN_RANK:
			m_currentState = STATE.STATE_MOVE_CLEAR_TURN_POINT;
			MoveAnimation(m_clearPoint, 0.0f, "OnMoveAnimationFinish");
			break;
		
		case STATE.STATE_DISPLAY_AVG_TIME_RANK:
			m_currentState = STATE.STATE_MOVE_AVG_TIME_POINT;
			MoveAnimation(m_avgPoint, 0.0f, "OnMoveAnimationFinish");
			break;

		// The event rank sprite leads into the count of the points gained this run.
		case STATE.STATE_DISPLAY_GET_POINT_RANK:
			m_currentState = STATE.STATE_COUNT_GET_POINT;
			countValue = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
			CountAnimation(0, countValue, 0.1f, 1.0f);
			break;
		}
	}

	protected override void OnCountAnimationUpdate(int _val)
	{
		// Set on every tick and cleared in OnCountAnimationFinish.
		m_isCounting = true;

		switch(m_currentState)
		{
		case STATE.STATE_COUNT_CLEAR_TURN_POINT:
			// Appending string.Empty turns the int into text; the label is committed so the change
			// shows.
			m_clearPointText.text =  _val + string.Empty;
			m_clearPointText.Commit();
			break;
		case STATE.STATE_COUNT_AVG_TIME_POINT:
			m_avgPointText.text =  _val + string.Empty;
			m_avgPointText.Commit();
			break;
		case STATE.STATE_COUNT_GET_POINT:
			m_getPointText.text = _val + string.Empty;
			m_getPointText.Commit();
			break;

		case STATE.STATE_COUNT_TOTAL_POINT:
			RefreshTotalPoint(_val);
			break;
		}
	}

	protected override void OnCountAnimationFinish()
	{
		m_isCounting = false;

		switch(m_currentState)
		{
		case STATE.STATE_COUNT_CLEAR_TURN_POINT:

			m_currentState = STATE.STATE_MOVE_AVG_TIME_TEXT;
			MoveAnimation(m_avgTime, 0.0f, "OnMoveAnimationFinish");
			break;
		case STATE.STATE_COUNT_AVG_TIME_POINT:
			m_currentState = STATE.STATE_DISPLAY_GET_POINT_RANK;
			// The gained-points area and the event rank appear only after both per-metric counts
			// are done.
			m_getPointArea.SetActive(true);
			m_eventRank.gameObject.SetActive (true);
			ScaleAndRotateAnimation(m_eventRank.gameObject, 0.9f, 0.7f, "OnScaleAnimationCompleted");
			break;
		case STATE.STATE_COUNT_GET_POINT:
			m_currentState = STATE.STATE_COUNT_TOTAL_POINT;
			// The total count starts from m_currentCountValue, which Prepare set to the pre-run
			// total and RefreshTotalPoint updates on each tick.
			m_getPoint.SetActive(true);

			CountAnimation(m_currentCountValue, GetNextTargetValue(), 0.3f, 1.0f);
			break;
			
		case STATE.STATE_COUNT_TOTAL_POINT:
			// Reached when the total count ends; the result dialog's close then moves the screen
			// to the item step.
			CheckDialog(OnResultMesaageDialogClosed);
			break;
		}
	}
	
	private void RefreshTotalPoint(int value)
	{
		// Keeps the last shown total so a later count, such as the one in FinishShowClassUpDialog,
		// resumes from where the label stopped.
		m_currentCountValue = value;
		m_totalPoint.text = m_currentCountValue + string.Empty;
	}
	
	private void FinishShowClassUpDialog()
	{
		// Skip is enabled again before the count restarts.
		m_allowSkip = true;
		// 必ずここでクラス情報を更新する
		RefreshClassInfo();
		// MAXで止める必要がある
		if (m_actScoreQuestData.nextPoint == 0 && m_classUpPoint == 0)
		{
			SetMaxInfo();
		}
		
		// The gauge effect is destroyed and its reference cleared, so it is not destroyed a second
		// time.
		if (m_rewardGetGaugeEffect != null)
		{
			// もう使わない
			GameObject.Destroy(m_rewardGetGaugeEffect);
			m_rewardGetGaugeEffect = null;
		}
		
		// Resumes the total count from the stored value toward the next target.
		CountAnimation(m_currentCountValue, GetNextTargetValue(), 0.3f, 1.0f);
	}
	
	private void OnIconScaleComplete()
	{
		// Swaps in the next rank's icon only if one was set; clamp wrap keeps the texture edges
		// from repeating. The stretch to y 1.3 runs either way.
		if (m_nextRankIcon != null)
		{
			m_charaIconRenderer.material.mainTexture = m_nextRankIcon;
			m_charaIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}
		iTween.ScaleTo(m_charaIconRenderer.gameObject, iTween.Hash("y", 1.3f, "time", 0.3f));
	}	
	private void OnResultMesaageDialogClosed()
	{
		// アイテムもらえるよーアニメ
		m_currentState = STATE.STATE_MOVE_GETITEM;
		// The dark overlay and all skip buttons come on for the item animation that UpdateGetItem
		// starts.
		m_black.SetActive(true);

		ActiveAllSkipButton(true);
		UpdateGetItem();
	}
	
	protected override void OnRetryButtonPressed(EX2D_Button button)
	{
		// Taps are ignored until m_isAllowExit is set.
		if (!m_isAllowExit)
		{
			return;
		}

		// ここで広告
		CheckADDialog(()=>
		              {
						// The retry dialog opens only after any ad dialog closes. It is parented
						// to this object at z -200, in front of the result.
						var rObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
						RetryDialog retryDialog = rObject.GetComponent<RetryDialog>();
						
						rObject.transform.parent = gameObject.transform;
						rObject.transform.localPosition = new Vector3(0, 0, -200f);
						
						retryDialog.Request();
					});
	}



	/// <summary>
	/// Same exit gate and ad check as retry; it then reports to the manager, if one is set, that
	/// the score dialog has been shown.
	/// </summary>
	protected override void OnOKPressed(EX2D_Button button)
	{
		if (!m_isAllowExit)
		{
			return;
		}

		// ここで広告
		CheckADDialog(()=>
		              {
						// 直接閉じ通知
						if(m_manager != null) m_manager.shownScoreDialog();
					});
	}

	/// <summary>
	/// With ad data, the callback runs only when the ad dialog calls its close delegate. Without ad
	/// data it runs at once. Either way a null callback is skipped.
	/// </summary>
	private void CheckADDialog(System.Action callback)
	{
		if(m_actScoreQuestData.actAdData != null)
		{
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog"));
			obj.transform.parent = transform;
			// z -300 places the ad dialog in front of the retry dialog, which sits at z -200.
			obj.transform.localPosition = new Vector3(0f, 0f, -300f);
			ResultAdDialog adDialog = obj.GetComponent<ResultAdDialog>();
			adDialog.Initialize(
				GetTextureByName(m_actScoreQuestData.actAdData.popupImg),
				GetTextureByName(m_actScoreQuestData.actAdData.buttonImg),
				GetTextureByName(m_actScoreQuestData.actAdData.closeImg),
				m_actScoreQuestData.actAdData.storeUrl,
				m_actScoreQuestData.actAdData.isSendGA,
				m_actScoreQuestData.actAdData.ID,
				()=>{
					if(callback != null) callback();
				});
		}
		else
		{
			if(callback != null) callback();
		}
	}

	protected override void OnSkipPressed(EX2D_Button button)
	{
		if (!m_allowSkip)
		{
			return;
		}

		int countValue = 0;
		Vector3 tmpLocalPos;

		// Each case stops the running tween, writes its final pose or value, then calls the
		// callback a finished animation would call, so the state moves forward exactly one step
		// per press.
		switch(m_currentState)
		{
		case STATE.STATE_MOVE_CLEAR_TURN_TEXT:
			iTween.Stop(m_clearTurn);
			tmpLocalPos = m_clearTurn.transform.localPosition;
			// Slide-ins end at x 0, so x is snapped there while y and z are kept.
			m_clearTurn.transform.localPosition = new Vector3(0f, tmpLocalPos.y, tmpLocalPos.z);
			OnMoveAnimationFinish();
			break;
		
		case STATE.STATE_DISPLAY_CLEAR_TURN_RANK:
			iTween.Stop(m_clearTurnRankTexture.gameObject);
			m_clearTurnRankTexture.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
			m_clearTurnRankTexture.transform.localRotation = Quaternion.Euler(Vector3.zero);
			OnScaleAnimationCompleted();
			break;

		case STATE.STATE_MOVE_CLEAR_TURN_POINT:
			iTween.Stop(m_clearPoint);
			tmpLocalPos = m_clearPoint.transform.localPosition;
			m_clearPoint.transform.localPosition = new Vector3(0f,	tmpLocalPos.y, tmpLocalPos.z);
			OnMoveAnimationFinish();
			break;
			
		case STATE.STATE_COUNT_CLEAR_TURN_POINT:
			// Count tweens are stopped on this object itself, and the full clamped value is
			// written at once.
			iTween.Stop(gameObject);
			countValue = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_SIX_DIGIT_MAX);
			m_clearPointText.text = countValue.ToString();
			m_clearPointText.Commit();
			OnCountAnimationFinish();
			break;
		
		case STATE.STATE_MOVE_AVG_TIME_TEXT:
			iTween.Stop(m_avgTime);
			tmpLocalPos = m_avgTime.transform.localPosition;
			m_avgTime.transform.localPosition = new Vector3(0f, tmpLocalPos.y, tmpLocalPos.z);
			OnMoveAnimationFinish();
			break;
		
		case STATE.STATE_DISPLAY_AVG_TIME_RANK:
			iTween.Stop(m_avgTimeRankTexture.gameObject);
			m_avgTimeRankTexture.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
			m_avgTimeRankTexture.transform.localRotation = Quaternion.Euler(Vector3.zero);
			OnScaleAnimationCompleted();
			break;

		case STATE.STATE_MOVE_AVG_TIME_POINT:
			iTween.Stop(m_avgPoint);
			tmpLocalPos = m_avgPoint.transform.localPosition;
			m_avgPoint.transform.localPosition = new Vector3(0f,	tmpLocalPos.y, tmpLocalPos.z);
			OnMoveAnimationFinish();
			break;
		
		case STATE.STATE_COUNT_AVG_TIME_POINT:
			iTween.Stop(gameObject);
			countValue = GetDisplayLimiteValue(m_actScoreQuestData.avgAnswerTimePoint, VALUE_TYPE.VALUE_TYPE_SIX_DIGIT_MAX);
			m_avgPointText.text = countValue.ToString();
			m_avgPointText.Commit();
			OnCountAnimationFinish();
			break;
		case STATE.STATE_DISPLAY_GET_POINT_RANK:
			iTween.Stop(m_eventRank.gameObject);
			m_eventRank.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
			m_eventRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
			OnScaleAnimationCompleted();
			break;
		case STATE.STATE_COUNT_GET_POINT:
			iTween.Stop(gameObject);
			m_getPoint.SetActive(true);
			countValue = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
			m_getPointText.text = countValue.ToString();
			m_getPointText.Commit();
			OnCountAnimationFinish();
			break;
		
		case STATE.STATE_COUNT_TOTAL_POINT:
			iTween.Stop(gameObject);
			// Jumps the total straight to the next target value before running the usual finish
			// step.
			countValue = GetNextTargetValue();
			RefreshTotalPoint(countValue);
			OnCountAnimationFinish();
			break;
			
		case STATE.STATE_MOVE_GETITEM:
			// Once exit is allowed the item step is over, so the press does nothing; before that
			// it cuts the item animation short.
			if (m_isAllowExit)
			{
				return;
			}
			SkipGetItem();
			break;
		}
	}
}
