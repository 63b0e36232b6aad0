/*
 * Shows a point-event result screen in two pages. Prepare works out the total from before this
 * play, sizes the rank gauge from it and starts a chain: image download, item setup, opening-asset
 * download, then either the opening performance or the score panel. After OnStartComplete,
 * m_currentState steps through combo, clear turns, bonus rate, event rank, earned points and total
 * points. OnMoveAnimationFinish and OnCountAnimationFinish each switch on that state to start the
 * next animation, and OnSkipPressed jumps to the end value and calls the same callback. The OK
 * button, after an optional ad dialog, opens the second page, where an IdolCats2Base built from
 * GameManager's data plays a level-up performance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class IdolCats2Result : PointResultBase
{
	/// <summary>
	/// Declaration order matters: OnOKPressed treats every value below STATE_PRODUCTION_INIT as a
	/// first-page state, so new first-page states must be declared before it.
	/// </summary>
	private enum STATE
	{
		STATE_INIT,
		STATE_START,
		STATE_MOVE_COMBO,
		STATE_COUNT_COMBO,
		STATE_MOVE_TURN_COUNT,
		STATE_MOVE_TURN_POINT,
		STATE_COUNT_TURN_POINT,
		STATE_MOVE_BONUS,
		STATE_COUNT_BONUS,
		STATE_DISPLAY_EVENT_RANK,
		STATE_COUNT_EVENT_POINT,
		STATE_COUNT_TOTAL_POINT,
		STATE_MOVE_GETITEM,
		STATE_PRODUCTION_INIT,
	}

	// ps
	[SerializeField]
	private Transform	m_1stPage;

	[SerializeField]
	private exSpriteBorder m_rankGauge;

	// Combo
	[SerializeField]
	private GameObject m_comboArea;
	[SerializeField]
	private exSpriteFont m_comboCount;

	// スコア加算
	[SerializeField]
	private GameObject m_clearTurnRoot;

	// ターンクリア
	[SerializeField]
	private exSpriteFont m_clearTurnCount;
	[SerializeField]
	private exSpriteFont m_clearTurnPoint;
	[SerializeField]
	private GameObject m_clearTurnArea;

	// ボーナス
	[SerializeField]
	private GameObject m_bonusRateRoot;
	[SerializeField]
	private exSpriteFont m_bonusRate;

	// TotalPoint
	[SerializeField]
	private exSpriteFont m_totalPoint;

	// 次ランクまで
	[SerializeField]
	private exSpriteFont m_nextRankDiffPoint;
	[SerializeField]
	private exSpriteFont m_nextRankDiffPointLabel;

	[SerializeField]
	private Transform	m_2ndPage;

	[SerializeField]
	private GameObject m_okButton;
	[SerializeField]
	private GameObject m_retryButton;

	private IdolCats2Base m_catsBase;

	//////////////////////////////////
	// local
	private STATE m_currentState;
	/// <summary>
	/// Total at which the current class segment of the gauge began, used by RefreshTotalPoint as
	/// the gauge's zero point; it starts at 0 and moves up at each class-up.
	/// </summary>
	private int m_preCountClassPoint = 0;

	/// <summary>
	/// Icon for the class reached at class-up, looked up in ShowClassUpDialog, applied in
	/// OnIconScaleComplete and destroyed in ReleaseFirstPage.
	/// </summary>
	private Texture2D m_nextRankIcon = null;

	//2ndPage
	private IdolCats2Data m_catsData = null;

	protected Dictionary<string, ResourceHolder> m_resultDialogHolder;

	protected override void Prepare()
	{
		m_2ndPage.gameObject.SetActive(false);

		// 初期値取得
		m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
		m_currentCountValue = m_preTotalPoint;

		// トータルポイント加算前のランクゲージ設定
		m_defaultRankGaugewidth = m_rankGauge.width;

		m_getPoint.SetActive(false);

		// ターンクリア数でカウントを初期化
		m_clearTurnCount.text = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnCount, VALUE_TYPE.VALUE_TYPE_TURN_COUNT).ToString();
		m_clearTurnCount.Commit();

		// 変更前トータルポイントでカウントを初期化
		m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
		m_totalPoint.text = m_preTotalPoint.ToString();
		m_totalPoint.Commit();

		if ( m_actScoreQuestData.classDataList.Count > 0 )
		{
			// The first threshold comes from the class entry at m_classCurrentIdx; with an empty
			// list m_classUpPoint keeps its current value.
			m_classUpPoint = m_actScoreQuestData.classDataList[ m_classCurrentIdx ].nextClassPoint;
		}
		// Gauge fill before the count. For example, a previous total of 1200 and a class threshold
		// of 2000 give 0.6 of the full width. The class threshold wins over nextPoint when set,
		// and the ratio stays 1.0 (a full gauge) when there is neither a next point nor class
		// data.
		float ratio = 1.0f;
		if ( m_actScoreQuestData.nextPoint != 0 || m_actScoreQuestData.classDataList.Count > 0 )
		{
			if ( m_classUpPoint == 0 )
			{
				ratio = m_preTotalPoint / (float)m_actScoreQuestData.nextPoint;
			}
			else
			{
				ratio = m_preTotalPoint / (float)m_classUpPoint;
			}
		}

		m_rankGauge.width = m_rankGauge.width * ratio;
		m_rankGauge.Commit();

		// With no next point and no class data the label reads MAX; otherwise it shows the points
		// left to the target, e.g. 2000 - 1200 = 800.
		if (m_actScoreQuestData.nextPoint == 0 && m_actScoreQuestData.classDataList.Count == 0)
		{
			SetMaxInfo();
		}
		else
		{
			var nextRankPoint = 0;
			if (m_classUpPoint != 0)
			{
				nextRankPoint = m_classUpPoint - m_preTotalPoint;
			}
			else
			{
				nextRankPoint = m_actScoreQuestData.nextPoint - m_preTotalPoint;
			}
			m_nextRankDiffPoint.text = nextRankPoint.ToString();
			m_nextRankDiffPoint.Commit();
		}

		// Every image needed later is downloaded in one batch; the callbacks fetch them back by
		// these same path names. The ad button image is only added when it is non-empty.
		List<string> downloadPathList = new List<string>();
		downloadPathList.Add(m_actScoreQuestData.topIconImg);
		downloadPathList.Add(m_actScoreQuestData.clearGrade);

		if (m_actScoreQuestData.actAdData != null)
		{
			downloadPathList.Add(m_actScoreQuestData.actAdData.popupImg);
			downloadPathList.Add(m_actScoreQuestData.actAdData.closeImg);
			if (!String.IsNullOrEmpty(m_actScoreQuestData.actAdData.buttonImg))
			{
				downloadPathList.Add(m_actScoreQuestData.actAdData.buttonImg);
			}
		}

		// ランクアイコン
		AddRankIconImgPathToList(downloadPathList);

		DownloadImg(downloadPathList, OnDownloadTextureCompleted);
	}

	//=========================================================
	/*!
	 *  @brief 初期テクスチャダウンロード完了コールバック
	 */
	//=========================================================
	private void OnDownloadTextureCompleted()
	{
		SetRendererMainTexture(m_eventIconRenderer, m_actScoreQuestData.topIconImg, true);
		SetRendererMainTexture(m_eventRank, m_actScoreQuestData.clearGrade);

		// The character icon starts as the first class entry's before-rank icon when class data
		// exists, otherwise the plain class icon.
		string charaCatName = m_actScoreQuestData.classIcon;

		if ( m_actScoreQuestData.classDataList.Count > 0 )
		{
			charaCatName = m_actScoreQuestData.classDataList[ 0 ].beforeRankIcon;
		}
		SetRendererMainTexture( m_charaIconRenderer, charaCatName );

		// アイテムセットアップ
		SetupItemGetParts(OnSetupItemCompleted);
	}

	//=========================================================
	/*!
	 *  @brief アイテムセットアップ
	 */
	//=========================================================
	private void OnSetupItemCompleted()
	{
		DownOpeningAssetBundle(OnDownloadAssetsCompleted);
	}

	//=========================================================
	/*!
	 *  @brief 開封アセットダウンロード完了コールバック
	 */
	//=========================================================
	private void OnDownloadAssetsCompleted()
	{
		// A non-null effect dictionary means opening-performance assets were loaded, so Show plays
		// them; otherwise the background is shown, the screen fades in and the score panel opens
		// directly.
		if (m_openingEffectDict != null)
		{
			Show();
		}
		else
		{
			m_Bg.SetActive(true);

			// fade-in
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();

			// 開封演出を介さない場合はスコア画面展開
			OpenScorePanel();
		}
	}

	/// <summary>
	/// スター表示開始
	/// </summary>
	protected override void OnStartComplete()
	{
		// The combo area slides in first, and skipping is allowed from this point.
		m_currentState = STATE.STATE_MOVE_COMBO;
		m_allowSkip = true;

		MoveAnimation(m_comboArea, 0.0f, "OnMoveAnimationFinish");
	}

	/// <summary>
	/// 移動アニメーション完了
	/// </summary>
	private void OnMoveAnimationFinish()
	{
		// Each move state leads either to another move or to a count from 0. The clear-turn root
		// and then its area both slide in before the turn points are counted.
		int targetValue = 0;

		switch (m_currentState)
		{
			case STATE.STATE_MOVE_COMBO:
				m_currentState = STATE.STATE_COUNT_COMBO;
				targetValue = GetDisplayLimiteValue(m_actScoreQuestData.scoreAttackScore, VALUE_TYPE.VALUE_TYPE_COMBO);
				CountAnimation(0, targetValue, 0.3f);
				break;

			case STATE.STATE_MOVE_TURN_COUNT:
				m_currentState = STATE.STATE_MOVE_TURN_POINT;
				MoveAnimation(m_clearTurnArea, 0.0f, "OnMoveAnimationFinish");
				break;

			case STATE.STATE_MOVE_TURN_POINT:
				m_currentState = STATE.STATE_COUNT_TURN_POINT;
				targetValue = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
				CountAnimation(0, targetValue, 0.3f);
				break;

			case STATE.STATE_MOVE_BONUS:
				m_currentState = STATE.STATE_COUNT_BONUS;
				// ptRatio
				CountAnimationFloat(0, m_actScoreQuestData.ptRatio, 0.3f);
				break;
		}
	}

	/// <summary>
	/// カウントアニメーション更新
	/// </summary>
	protected override void OnCountAnimationUpdate(int _val)
	{
		// Writes each animated value into the label for the current state, and stays flagged as
		// counting until the finish callback.
		m_isCounting = true;

		switch (m_currentState)
		{
			case STATE.STATE_COUNT_COMBO:
				m_comboCount.text = _val.ToString();
				m_comboCount.Commit();
				break;

			case STATE.STATE_COUNT_TURN_POINT:
				m_clearTurnPoint.text = _val.ToString();
				m_clearTurnPoint.Commit();
				break;

			case STATE.STATE_COUNT_EVENT_POINT:
				m_getPointText.text = _val.ToString();
				m_getPointText.Commit();
				break;

			case STATE.STATE_COUNT_TOTAL_POINT:
				// Counting the total also moves the gauge and the points-left label through
				// RefreshTotalPoint.
				RefreshTotalPoint(_val);
				break;
		}
	}

	/// <summary>
	/// カウントアニメーション更新（フロート）
	/// </summary>
	protected override void OnCountAnimationFloatUpdate(float _val)
	{
		m_isCounting = true;

		switch (m_currentState)
		{
			case STATE.STATE_COUNT_BONUS:
				// One decimal place, so a ratio of 2 reads "2.0".
				m_bonusRate.text = string.Format("{0:f1}", _val);
				m_bonusRate.Commit();
				break;
		}
	}

	/// <summary>
	/// カウントアニメーション完了
	/// </summary>
	protected override void OnCountAnimationFinish()
	{
		m_isCounting = false;

		switch (m_currentState)
		{
			// Chains each finished count to the next slide-in or display step; the total-point
			// count may loop through class-ups before the result dialogs.
			case STATE.STATE_COUNT_COMBO:
				m_currentState = STATE.STATE_MOVE_TURN_COUNT;
				MoveAnimation(m_clearTurnRoot, 0.0f, "OnMoveAnimationFinish");
				break;

			case STATE.STATE_COUNT_TURN_POINT:
				m_currentState = STATE.STATE_MOVE_BONUS;
				MoveAnimation(m_bonusRateRoot, 0.0f, "OnMoveAnimationFinish");
				break;

			case STATE.STATE_COUNT_BONUS:
				m_currentState = STATE.STATE_DISPLAY_EVENT_RANK;

				// After the bonus, the earned-point area and the event rank appear;
				// OnScaleAnimationCompleted continues once the rank's scale-and-rotate ends.
				m_getPointArea.SetActive(true);
				m_eventRank.gameObject.SetActive(true);
				ScaleAndRotateAnimation(m_eventRank.gameObject, 0.9f, 0.7f, "OnScaleAnimationCompleted");
				break;

			case STATE.STATE_COUNT_EVENT_POINT:
				// Earned points are set to their final value, then the total counts from its
				// current value up to the next target.
				float value = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_POINT_BIG);
				m_getPointText.text = value.ToString();
				m_getPointText.Commit();
				m_currentState = STATE.STATE_COUNT_TOTAL_POINT;
				CountAnimation(m_currentCountValue, GetNextTargetValue(), 0.3f);
				break;

			case STATE.STATE_COUNT_TOTAL_POINT:
				// With a class threshold still set, the class-up sequence runs and
				// FinishShowClassUpDialog counts again. Because the state stays
				// STATE_COUNT_TOTAL_POINT, control returns here after each count, until
				// m_classUpPoint is 0 and the result dialogs run.
				RefreshTotalPoint(GetNextTargetValue());
				if( m_classUpPoint != 0 )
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

	//=========================================================
	/*!
	 *  @brief リザルトMesaageDialogが閉じた
	 */
	//=========================================================
	private void OnResultMesaageDialogClosed()
	{
		// Moves on to the item-acquisition step with the black overlay and all skip buttons
		// enabled.
		m_currentState = STATE.STATE_MOVE_GETITEM;
		m_black.SetActive(true);
		ActiveAllSkipButton(true);
		UpdateGetItem();
	}

	//=========================================================
	/*!
	 *	@brief	 くりすたるクラス更新
	 */
	//=========================================================
	private void ShowClassUpDialog()
	{
		// Skipping is blocked while the class-up dialog is open, since OnSkipPressed returns
		// early; FinishShowClassUpDialog turns it back on.
		m_allowSkip = false;
		m_nextRankIcon = GetTextureByName( m_actScoreQuestData.classDataList[ m_classCurrentIdx ].nextRankIcon );

		string message  = m_actScoreQuestData.classDataList[ m_classCurrentIdx ].message;

		// The next gauge segment is measured from the total reached now.
		m_preCountClassPoint = m_currentCountValue;

		// A full gauge and "0" points left show that the threshold was reached.
		m_rankGauge.width = m_defaultRankGaugewidth;

		m_nextRankDiffPoint.text = "0";

		// With no message, the class-up finishes at once with no dialog.
		if ( !string.IsNullOrEmpty( message ) )
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int dialogResult) =>
				{
					FinishShowClassUpDialog();
				});
		}
		else
		{
			FinishShowClassUpDialog();
		}

		// くりすたるエフェクト
		m_rewardGetGaugeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_DF_GetItem_ico"));
		m_rewardGetGaugeEffect.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
		m_rewardGetGaugeEffect.transform.parent = m_charaIconRenderer.transform.parent;
		m_rewardGetGaugeEffect.transform.localPosition = m_charaIconRenderer.transform.localPosition;
		// iconを切り替えるのでクリスタエフェクトを表示するタイミングは切り替わる前に
		// SE
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);
		// スケールアニメーション
		iTween.ScaleTo(m_charaIconRenderer.gameObject, iTween.Hash("y", 0.0f, "time", 0.3f, "oncomplete", "OnIconScaleComplete", "oncompletetarget", gameObject));
	}

	//=========================================================
	/*!
	 *	@brief	 はいかい終了
	 */
	//=========================================================
	private void FinishShowClassUpDialog()
	{
		m_allowSkip = true;

		RefreshClassInfo();

		// With no next point and no remaining class threshold the rank is at its maximum;
		// otherwise the gauge empties for the new segment.
		if (m_actScoreQuestData.nextPoint == 0 && m_classUpPoint == 0)
		{
			SetMaxInfo();
		} 
		else
		{
			m_rankGauge.width = 0f;
		}

		if( m_rewardGetGaugeEffect != null )
		{
			Destroy ( m_rewardGetGaugeEffect );

			m_rewardGetGaugeEffect = null;
		}

		// Resumes counting from the current total toward the next target, which lands back in
		// OnCountAnimationFinish.
		CountAnimation(m_currentCountValue, GetNextTargetValue(), 0.3f);
	}

	//=========================================================
	/*!
	 *  @brief 現在(最大)ランク表示更新
	 */
	//=========================================================
	private void SetMaxInfo()
	{
		// Hides the number of points left and changes its label to MAX.
		m_nextRankDiffPoint.gameObject.SetActive(false);

		m_nextRankDiffPointLabel.text = "MAX";
		m_nextRankDiffPointLabel.Commit();
	}

	/// <summary>
	/// スケールアニメーション終了（ジェムアイコン）
	/// </summary>
	private void OnIconScaleComplete()
	{
		// icon
		if (m_nextRankIcon != null)
		{
			m_charaIconRenderer.material.mainTexture = m_nextRankIcon;
			m_charaIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}

		// スケールアニメーション
		iTween.ScaleTo(m_charaIconRenderer.gameObject, iTween.Hash("y", 1.3f, "time", 0.3f));
	}

	/// <summary>
	/// スケールアニメーション終了（ジェム）
	/// </summary>
	private void OnScaleAnimationCompleted()
	{
		// SE
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);

		int targetValue = 0;
		// Acts only in the event-rank state, then counts earned points from 0 in 0.1 seconds.
		switch (m_currentState)
		{
			case STATE.STATE_DISPLAY_EVENT_RANK:
				m_currentState = STATE.STATE_COUNT_EVENT_POINT;
				m_getPoint.SetActive(true);
                targetValue = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_POINT_BIG);
				CountAnimation(0, targetValue, 0.1f);
				break;
		}
	}

	//=========================================================
	/*!
	 *  @brief くりすたるクラスアップ更新
	 */
	//=========================================================
	private void ClassUp()
	{
		m_preCountClassPoint = m_currentCountValue;
	}

	//=========================================================
	/*!
	 *  @brief トータルポイント(メインポイント)更新
	 */
	//=========================================================
	private void RefreshTotalPoint(int value)
	{
		// Gauge fill is (value - segment start) / (target - segment start). For example, a start
		// of 1200, a target of 2000 and a value of 1600 give 400 / 800 = 0.5 of the full width.
		// The target is the class threshold when set, otherwise nextPoint.
		m_currentCountValue = value;

		m_totalPoint.text = m_currentCountValue.ToString();

		if (m_actScoreQuestData.nextPoint != 0)
		{
			var point = 0;
			if (m_classUpPoint != 0)
			{
				point = m_classUpPoint - m_currentCountValue;

				m_rankGauge.width = m_defaultRankGaugewidth *  ((value - m_preCountClassPoint) / ((float)m_classUpPoint - (float)m_preCountClassPoint));
			}
			else
			{
				point = m_actScoreQuestData.nextPoint - m_currentCountValue;

				m_rankGauge.width = m_defaultRankGaugewidth *  ((value - m_preCountClassPoint) / ((float)m_actScoreQuestData.nextPoint - (float)m_preCountClassPoint));
			}
			m_nextRankDiffPoint.text = point.ToString();

		} 
		else if (m_actScoreQuestData.nextPoint == 0 && m_classUpPoint != 0)
		{
			m_rankGauge.width = m_defaultRankGaugewidth *  ((value - m_preCountClassPoint) / ((float)m_classUpPoint - (float)m_preCountClassPoint));
			m_nextRankDiffPoint.text = (m_classUpPoint - m_currentCountValue).ToString();
		}
	}

	//=========================================================
	/*!
	 *  @brief リトライボタンが押された
	 */
	//=========================================================
	protected override void OnRetryButtonPressed(EX2D_Button button)
	{
		// Retry only works once exit is allowed, and only after any ad dialog has closed.
		if (!m_isAllowExit)
			return;

		CheckADDialog(() =>
			{
				// The retry dialog is parented under this screen at z -200.
				GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
				RetryDialog dialog = go.GetComponent<RetryDialog>();

				go.transform.parent = gameObject.transform;
				go.transform.localPosition = (new Vector3(0, 0, -200));

				dialog.Request();	// UI表示用のDialogではないのでClose時の料タップ抑制なし
			});
	}

	/// <summary>
	/// OKボタン（スキップも含む）押下
	/// </summary>
	protected override void OnOKPressed(EX2D_Button button)
	{
		if (!m_isAllowExit)
		{
			return;
		}

		// On the first page, OK fades out and builds the second page; once there, it hands over to
		// m_manager.
		if (m_currentState < STATE.STATE_PRODUCTION_INIT)
		{
			CheckADDialog(() =>
			{
				EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(InitFactoryView);
			});
		}
		else if (m_manager != null)
		{
			m_manager.shownScoreDialog();
		}
	}

	/// <summary>
	/// With ad data, shows the ad dialog at z -300 and runs the callback when the dialog reports
	/// back; without ad data, runs the callback at once. A null callback is ignored.
	/// </summary>
	private void CheckADDialog(Action callback)
	{
		if (m_actScoreQuestData.actAdData != null)
		{
			GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog"));
			ResultAdDialog dialog = go.GetComponent<ResultAdDialog>();

			go.transform.parent = transform;
			go.transform.localPosition = (new Vector3(0, 0, -300));

			dialog.Initialize(GetTextureByName(m_actScoreQuestData.actAdData.popupImg), GetTextureByName(m_actScoreQuestData.actAdData.buttonImg), GetTextureByName(m_actScoreQuestData.actAdData.closeImg), m_actScoreQuestData.actAdData.storeUrl, m_actScoreQuestData.actAdData.isSendGA, m_actScoreQuestData.actAdData.ID, () =>
				{
					if (callback != null)
					{
						callback();
					}
				});
		}
		else
		{
			if (callback != null)
			{
				callback();
			}
		}
	}

	/// <summary>
	/// スキップボタン押下
	/// </summary>
	protected override void OnSkipPressed(EX2D_Button button)
	{
		// Each case stops the running tween, puts the element in its end state and calls the
		// callback the animation would have called. Moves snap x to 0, the same value passed to
		// MoveAnimation, and counts stop the tween on this object.
		if (!m_allowSkip)
		{
			return;
		}

		Vector3 pos;
		int targetValue = 0;
		switch (m_currentState)
		{
			case STATE.STATE_MOVE_COMBO:
				iTween.Stop(m_comboArea);
                pos = m_comboArea.transform.localPosition;
				m_comboArea.transform.localPosition = new Vector3(0.0f, pos.y, pos.z);
				OnMoveAnimationFinish();
				break;

			case STATE.STATE_COUNT_COMBO:
				iTween.Stop(gameObject);
				targetValue = GetDisplayLimiteValue(m_actScoreQuestData.scoreAttackScore, VALUE_TYPE.VALUE_TYPE_COMBO);
				m_comboCount.text = targetValue.ToString();
				m_comboCount.Commit();
				OnCountAnimationFinish();
				break;

			case STATE.STATE_MOVE_TURN_COUNT:
				iTween.Stop(m_clearTurnRoot);
				pos = m_clearTurnRoot.transform.localPosition;
				m_clearTurnRoot.transform.localPosition = new Vector3(0.0f, pos.y, pos.z);
				OnMoveAnimationFinish();
				break;

			case STATE.STATE_MOVE_TURN_POINT:
				iTween.Stop(m_clearTurnArea);
				pos = m_clearTurnArea.transform.localPosition;
				m_clearTurnArea.transform.localPosition = new Vector3(0.0f, pos.y, pos.z);
				OnMoveAnimationFinish();
				break;

			case STATE.STATE_COUNT_TURN_POINT:
				iTween.Stop(gameObject);
				targetValue = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
				m_clearTurnPoint.text = targetValue.ToString();
				m_clearTurnPoint.Commit();
				OnCountAnimationFinish();
				break;

			case STATE.STATE_MOVE_BONUS:
				iTween.Stop(m_bonusRateRoot);
				pos = m_bonusRateRoot.transform.localPosition;
				m_bonusRateRoot.transform.localPosition = new Vector3(0.0f, pos.y, pos.z);
				OnMoveAnimationFinish();
				break;

			case STATE.STATE_COUNT_BONUS:
				iTween.Stop(gameObject);
				m_bonusRate.text = string.Format("{0:f1}", m_actScoreQuestData.ptRatio);
				m_bonusRate.Commit();
				OnCountAnimationFinish();
				break;

			case STATE.STATE_DISPLAY_EVENT_RANK:
				iTween.Stop(m_eventRank.gameObject);
				// A scale of 0.9 with no rotation matches the values passed to
				// ScaleAndRotateAnimation.
				m_eventRank.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
				m_eventRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
				OnScaleAnimationCompleted();
				break;

			case STATE.STATE_COUNT_EVENT_POINT:
				iTween.Stop(gameObject);
                targetValue = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_POINT_BIG);
				m_getPointText.text = targetValue.ToString();
				m_getPointText.Commit();
				OnCountAnimationFinish();
				break;

			case STATE.STATE_COUNT_TOTAL_POINT:
				iTween.Stop(gameObject);
				targetValue = GetNextTargetValue();
				RefreshTotalPoint(targetValue);
				OnCountAnimationFinish();
				break;

			case STATE.STATE_MOVE_GETITEM:
				SkipGetItem();
				break;
		}
	}

	//=========================================================
	/*!
	 *  @brief 1st releaser
	 */
	//=========================================================
	private void ReleaseFirstPage()
	{
		// Destroys the class-up icon texture and the first page's object; the null check lets
		// Release call this again.
		Utils.DestroyTexture(m_nextRankIcon);

		if (m_1stPage != null)
		{
			Destroy(m_1stPage.gameObject);
		}
	}

	//=========================================================
	/*!
	 * production factory
	 */
	//=========================================================
	private void InitFactoryView()
	{
		// The state is set first so that later OK presses go to m_manager.
		m_currentState = STATE.STATE_PRODUCTION_INIT;

		ReleaseFirstPage();

		m_2ndPage.gameObject.SetActive(true);

		EL_Singleton<GameManager>.I.ActiveTopMenu(false);

		// Takes the data from GameManager and clears it there, leaving this screen as its holder.
		m_catsData = EL_Singleton<GameManager>.I.GetIdolCats2Data();
		EL_Singleton<GameManager>.I.SetIdolCats2Data(null);

		GameObject result = new GameObject("IdolCatsBase");
		result.transform.parent = m_2ndPage;
		result.transform.localPosition = Vector3.zero;
		m_catsBase = result.AddComponent<IdolCats2Base>();
		// The state delegate is hooked before Setup, so button visibility follows the base from
		// its first state change.
		m_catsBase.SetChangeStateDelegate(OnChangeStateIdolCats2Base);
		m_catsBase.Setup(m_catsData, true, OnCompleteBaseSetup, OnErrorExit);
	}

	//=========================================================
	/*!
	 *  @brief base setup completed
	 */
	//=========================================================
	private void OnCompleteBaseSetup()
	{
		Open2ndPage();
	}

	//=========================================================
	/*!
	 *  @brief 2nd open
	 */
	//=========================================================
	private void Open2ndPage()
	{
		// Prepares the level-up, fades in, and starts the performance only once the fade is done.
		m_catsBase.SetupLvup();
		EL_Singleton<FaderManager>.I.FadeIn_Master(() =>
			{
				m_catsBase.ShowLvupPerformance(false);
			});
	}

	//=========================================================
	/*!
	 *  @brief change base state
	 */
	//=========================================================
	private void OnChangeStateIdolCats2Base(IdolCats2Base.STATE state)
	{
		switch (state)
		{
			// Buttons are hidden in RESULT_INIT and shown in STAY; other states leave them as they
			// are.
			case IdolCats2Base.STATE.RESULT_INIT:
				m_retryButton.SetActive(false);
				m_okButton.SetActive(false);
				break;
			case IdolCats2Base.STATE.STAY:
				m_retryButton.SetActive(true);
				m_okButton.SetActive(true);
				break;
		}
	}

	//=========================================================
	/*!
	 *  error exit
	 */
	//=========================================================
	private void OnErrorExit()
	{
		// Shows the common error dialog; when it closes, the game changes to the FATAL scene and
		// both pages are released.
		DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
		manager.InvokeCommonErrorDialog(DialogManager.TYPE_OK, -1, (int _result) =>
			{
				// 強制抜け
				EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.FATAL);
				Release();
			});
	}

	//=========================================================
	/*!
	 *  release section
	 */
	//=========================================================
	private void Release()
	{
		ReleaseFirstPage();
		ReleaseSecondPage();
	}

	//=========================================================
	/*!
	 *  @brief 2nd releaser
	 */
	//=========================================================
	private void ReleaseSecondPage()
	{
		if (m_catsBase != null)
		{
			// Releases the base before destroying its object, then clears the field so a second
			// call does nothing.
			m_catsBase.Release();
			Destroy(m_catsBase.gameObject);
			m_catsBase = null;
		}
	}
}
