/*
 * Plays a staged result sequence: the combo count, then the clear-turn count and its bonus, then
 * the event rank and earned points, then the cumulative total filling a rank gauge, and finally
 * the item rewards. Prepare fills the labels and gauge with the pre-quest total. It then chains
 * texture download, item setup and asset download before the screen opens. From there
 * m_currentState drives everything: OnMoveAnimationFinish, OnCountAnimationFinish and
 * OnScaleAnimationCompleted each read it and start the next step. OnSkipPressed forces the current
 * step to its end values and calls the same handlers. A total count that stops at a class-up
 * threshold detours through ShowClassUpDialog and FinishShowClassUpDialog before counting resumes.
 */
using System.Collections.Generic;
using UnityEngine;

public class PointAndTurnEventResult : PointResultBase
{
	#region Inspector Settings
	/// <summary>
	/// The gauge width is always a fraction of its full width, which Prepare stores in
	/// m_defaultRankGaugewidth before scaling it.
	/// </summary>
	[SerializeField] exSpriteBorder m_rankGauge;			// 星ランクゲージ
	
	[SerializeField] GameObject m_comboArea;				// コンボ数エリア
	[SerializeField] exSpriteFont m_comboCount;				// コンボ数
	
	[SerializeField] GameObject m_clearTurnRoot;			// 終了ターン関連エリア全体
	[SerializeField] exSpriteFont m_clearTurnCount;			// ターン経過数
	[SerializeField] exSpriteFont m_clearTurnPoint;			// ターン加算報酬
	[SerializeField] GameObject m_clearTurnArea; 			// ターン経過数ー加算報酬エリア
	
	[SerializeField] exSpriteFont m_totalPoint;				// 累計報酬
	[SerializeField] exSpriteFont m_nextRankDiffPoint;		// 次ランクまであと…
	[SerializeField] exSpriteFont m_nextRankDiffPointLabel;	// 次ランクまであと…のラベル
	#endregion
	
	/// <summary>
	/// ステート管理用
	/// </summary>
	private enum STATE
	{
		STATE_INIT,
		STATE_START,						// 開始
		STATE_MOVE_COMBO,					// 連撃数移動
		STATE_COUNT_COMBO,					// 連撃数カウント
		STATE_MOVE_TURN_COUNT,				// 終了ターン欄移動
		STATE_MOVE_TURN_POINT,				// 加算報酬移動
		STATE_COUNT_TURN_POINT,				// 加算報酬カウント
		STATE_DISPLAY_EVENT_RANK,			// ランク表示
		STATE_COUNT_EVENT_POINT,			// 報酬カウント
		STATE_COUNT_TOTAL_POINT,			// 累計報酬カウント
		STATE_MOVE_GETITEM					// 報酬獲得移動
	}
	
	private STATE m_currentState;			// 現在のステート
	/// <summary>
	/// Start of the current gauge segment, 0 until a class-up. RefreshTotalPoint fills the gauge
	/// from this value to the next threshold. With baseline 100 and threshold 300, a count of 200
	/// gives half the width.
	/// </summary>
	private int m_preCountClassPoint;		// クラスアップ演出前のPOINT値
	/// <summary>
	/// Loaded when a class-up starts and put on the icon while the icon is squashed flat.
	/// </summary>
	private Texture2D m_nextRankIcon;
	
	/// <summary>
	/// 準備
	/// </summary>
	protected override void Prepare()
	{
		// 変数初期化
		m_preTotalPoint = m_currentCountValue = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
		// Must be read before the width is scaled below, because later gauge math needs the
		// unscaled width.
		m_defaultRankGaugewidth = m_rankGauge.width;
		
		// 獲得報酬を非表示
		m_getPoint.SetActive(false);
		
		// ターン数		
		m_clearTurnCount.text = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnCount, VALUE_TYPE.VALUE_TYPE_TURN_COUNT).ToString(); // ターン数
		m_clearTurnCount.Commit();

		// 累計値
		m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
		m_totalPoint.text = m_preTotalPoint.ToString();
		m_totalPoint.Commit();
	
		// 次ランクアップ値
		if(m_actScoreQuestData.classDataList.Count > 0)
		{
			// Uses the threshold of the class entry at m_classCurrentIdx; when m_classUpPoint is
			// nonzero it takes priority over nextPoint in the gauge and remaining-point math.
			m_classUpPoint = m_actScoreQuestData.classDataList[m_classCurrentIdx].nextClassPoint;
		}
		
		// ランク率
		float gaugeRate = 1;
		// With a previous total of 150, nextPoint 600 and no class-up threshold, the rate is
		// 150/600 = 0.25, a quarter-full gauge. With nextPoint 0 and no class entries, the rate
		// stays 1 and the gauge is full.
		if(m_actScoreQuestData.nextPoint != 0 || m_actScoreQuestData.classDataList.Count > 0)
		{
			if(m_classUpPoint == 0)
				gaugeRate = (float)m_preTotalPoint / m_actScoreQuestData.nextPoint;
			else
				gaugeRate = (float)m_preTotalPoint / m_classUpPoint;
		}
		m_rankGauge.width = m_rankGauge.width * gaugeRate;
		m_rankGauge.Commit();
		
		// クラスアップ済み
		if(m_actScoreQuestData.nextPoint == 0 && m_actScoreQuestData.classDataList.Count == 0)
		{
			SetMaxInfo();
		}
		// これからクラスアップ
		else
		{
			// With a class-up threshold of 500 and a previous total of 320, the label shows 180.
			int nextValue = 0;
			if(m_classUpPoint != 0)
				nextValue = m_classUpPoint - m_preTotalPoint;
			else
				nextValue = m_actScoreQuestData.nextPoint - m_preTotalPoint;
			
			m_nextRankDiffPoint.text = nextValue.ToString();
			m_nextRankDiffPoint.Commit();
		}
		
		// ダウンロードするテクスチャパス一覧
		List<string> texList = new List<string>
		{
			m_actScoreQuestData.topIconImg,
			m_actScoreQuestData.clearGrade
		};
		// This refers to the same list object as texList, so the additions below also appear in
		// texList.
		List<string> downloadTexList = texList;
		
		if(m_actScoreQuestData.actAdData != null)
		{
			downloadTexList.Add(m_actScoreQuestData.actAdData.popupImg);
			downloadTexList.Add(m_actScoreQuestData.actAdData.closeImg);
			// The popup and close images are added unconditionally, but the button image only when
			// non-empty.
			if(!string.IsNullOrEmpty(m_actScoreQuestData.actAdData.buttonImg))
				downloadTexList.Add(m_actScoreQuestData.actAdData.buttonImg);
		}
		AddRankIconImgPathToList(downloadTexList);
		
		// 現在使われてる画像のアセットパス一覧取得
		DownloadImg(downloadTexList, OnDownloadTextureCompleted);
	}
	
	/// <summary>
	/// 必要なテクスチャのダウンロード完了時の処理
	/// </summary>
	void OnDownloadTextureCompleted()
	{
		// テクスチャ反映
		SetRendererMainTexture(m_eventIconRenderer, m_actScoreQuestData.topIconImg ,true);
		SetRendererMainTexture(m_eventRank, m_actScoreQuestData.clearGrade);
		
		// When class-ups are pending, the icon from before the first class-up is shown, so the
		// swap during the class-up animation changes what the player sees.
		string rankIcon = m_actScoreQuestData.classIcon;
		if(m_actScoreQuestData.classDataList.Count > 0)
		{
			// 最初に必要なクラスアップ分のRankIconを状態変更前参照する
			rankIcon = m_actScoreQuestData.classDataList[0].beforeRankIcon;
		}
		SetRendererMainTexture(m_charaIconRenderer, rankIcon);
		
		// 獲得報酬セットアップ
		SetupItemGetParts(OnSetupItemCompleted);
	}
	
	/// <summary>
	/// セットアップ完了時の処理
	/// </summary>
	void OnSetupItemCompleted()
	{
		// 必要なアセットをダウンロード
		DownOpeningAssetBundle(OnDownloadAssetsCompleted);
	}

	/// <summary>
	/// アセットのダウンロード完了
	/// </summary>
	private void OnDownloadAssetsCompleted()
	{
		// 演出エフェクトなしの場合は直接UI表示
		if(m_openingEffectDict != null)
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
	/// 開始演出終了時の処理
	/// </summary>
	protected override void OnStartComplete()
	{
		// The state has to be set before the move starts, because the completion handler branches
		// on it.
		m_currentState = STATE.STATE_MOVE_COMBO;
		
		m_allowSkip = true;
		// 連撃数をx:0の位置に移動
		MoveAnimation(m_comboArea, 0, "OnMoveAnimationFinish");
	}
	/// <summary>
	/// 移動アニメーション完了時の処理
	/// </summary>
	private void OnMoveAnimationFinish()
	{
		int value = 0;
		// Only the move states are handled here. The other states reach their next step through
		// the count or scale callbacks.
		switch (m_currentState)
		{
			case STATE.STATE_MOVE_COMBO:
				// 連撃数をカウント開始する
				m_currentState = STATE.STATE_COUNT_COMBO;
				value = GetDisplayLimiteValue(m_actScoreQuestData.scoreAttackScore, VALUE_TYPE.VALUE_TYPE_COMBO);
				// The state was changed just before this call, so the count updates write to the
				// combo label and not to the previous step's label.
				CountAnimation(0, value, 0.3f, 1f); 
				break;	
			case STATE.STATE_MOVE_TURN_COUNT:
				// 加算報酬をx:0の位置に移動開始する
				m_currentState = STATE.STATE_MOVE_TURN_POINT;
				MoveAnimation(m_clearTurnArea, 0, "OnMoveAnimationFinish");
				break;	
			case STATE.STATE_MOVE_TURN_POINT:
				// 加算報酬カウント開始する
				m_currentState = STATE.STATE_COUNT_TURN_POINT;
				value = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
				CountAnimation(0, value, 0.3f, 1f); 
				break;	
		}
	
	}

	/// <summary>
	/// カウントアニメーション更新
	/// </summary>
	/// <param name='_val'>
	/// _val.
	/// </param>
	protected override void OnCountAnimationUpdate(int _val) 
	{
		// Set on every tick and cleared in OnCountAnimationFinish.
		m_isCounting = true;
		switch (m_currentState)
		{
			case STATE.STATE_COUNT_COMBO:
				// 連撃数
				m_comboCount.text = _val + string.Empty;
				m_comboCount.Commit();
				break;
			case STATE.STATE_COUNT_TURN_POINT:	
				// 加算報酬
				m_clearTurnPoint.text = _val + string.Empty;
				m_clearTurnPoint.Commit();
				break;
			case STATE.STATE_COUNT_EVENT_POINT:
				// 報酬
				m_getPointText.text = _val + string.Empty;
				m_getPointText.Commit();
				break;
			case STATE.STATE_COUNT_TOTAL_POINT:
				// 累計報酬値の更新
				RefreshTotalPoint(_val);
				break;
		}
	}
	
	/// <summary>
	/// カウントアニメーション終了
	/// </summary>
	protected override void OnCountAnimationFinish()
	{
		m_isCounting = false;
		switch (m_currentState)	
		{
			// Each finished count starts the next step. Skip calls this method directly after
			// writing the final value.
			case STATE.STATE_COUNT_COMBO: 
				// ターン経過数を移動する
				m_currentState = STATE.STATE_MOVE_TURN_COUNT;
				MoveAnimation(m_clearTurnRoot, 0, "OnMoveAnimationFinish");
				break;
			case STATE.STATE_COUNT_TURN_POINT:
				// セッション報酬ランクを表示開始
				m_currentState = STATE.STATE_DISPLAY_EVENT_RANK;
				m_getPointArea.SetActive(true);
				m_eventRank.gameObject.SetActive(true);
				ScaleAndRotateAnimation(m_eventRank.gameObject, 0.9f, 0.7f, "OnScaleAnimationCompleted");
				break;
			case STATE.STATE_COUNT_EVENT_POINT: 
				// セッション報酬分、累計報酬をカウントする
				m_currentState = STATE.STATE_COUNT_TOTAL_POINT;
				// Counts from the currently shown total up to the next target. The target is taken
				// from GetNextTargetValue rather than the final total.
				CountAnimation(m_currentCountValue, GetNextTargetValue(), 0.3f, 1f); 
				break;
			case STATE.STATE_COUNT_TOTAL_POINT:
				// クラスアップの場合
				if(m_classUpPoint != 0)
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
	/// 結果メッセージダイアログを閉じた後の処理
	/// </summary>
	private void OnResultMesaageDialogClosed()
	{
		// Final state; from here skip hands over to SkipGetItem.
		m_currentState = STATE.STATE_MOVE_GETITEM;
		m_black.SetActive(true);
		ActiveAllSkipButton(true);
		UpdateGetItem();
	}
	
	
	/// <summary>
	/// クラスアップ演出表示
	/// </summary>
	private void ShowClassUpDialog()
	{
		// Skip is disabled for the whole class-up and turned back on in FinishShowClassUpDialog.
		m_allowSkip = false;
		
		// テクスチャ読み込み
		m_nextRankIcon = GetTextureByName(m_actScoreQuestData.classDataList[m_classCurrentIdx].nextRankIcon);
		
		// メッセージがあればダイアログ表示
		string message = m_actScoreQuestData.classDataList[m_classCurrentIdx].message;
		// When there is a message, finishing waits until the dialog closes. When there is none, it
		// happens synchronously further down.
		if(!string.IsNullOrEmpty(message))
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				delegate(int dialogResult)
				{
					FinishShowClassUpDialog();
				}
			);
		}
		
		// カウント合わせ
		m_preCountClassPoint = m_currentCountValue;
		
		// ゲージ調整
		m_rankGauge.width = m_defaultRankGaugewidth;
		m_nextRankDiffPoint.text = "0";
		
		// メッセージがなければそのまま完了
		if(string.IsNullOrEmpty(message))
		{
			FinishShowClassUpDialog();
		}
		
		// エフェクト追加
		m_rewardGetGaugeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_DF_GetItem_ico"));
		m_rewardGetGaugeEffect.transform.localScale = new Vector3(2,2,1);
		m_rewardGetGaugeEffect.transform.parent = m_charaIconRenderer.transform.parent;
		m_rewardGetGaugeEffect.transform.localPosition = m_charaIconRenderer.transform.localPosition;
		
		// アイコンを回転させる
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);
		// Squashes the icon vertically to 0 over 0.3 seconds. OnIconScaleComplete then swaps the
		// texture and stretches it back out.
		iTween.ScaleTo(m_charaIconRenderer.gameObject,iTween.Hash("y", 0f,"time",0.3f,"oncomplete","OnIconScaleComplete","oncompletetarget",gameObject));
	}
	
	/// <summary>
	/// クラスアップ演出表示完了
	/// </summary>
	private void FinishShowClassUpDialog()
	{
		m_allowSkip = true;
		// ランク情報調整
		RefreshClassInfo();
		// CheckClassUp見たいになります
		if(m_actScoreQuestData.nextPoint == 0 && m_classUpPoint == 0)
		{
			SetMaxInfo();
		}
		else
		{
			m_rankGauge.width = 0;
		}
		
		// 累計報酬の加算
		if(m_rewardGetGaugeEffect != null)
		{
			// Removes the icon effect if one is alive at this point.
			Destroy(m_rewardGetGaugeEffect);
			m_rewardGetGaugeEffect = null;
		}

		// Resumes the total count from the threshold. Its finish lands in STATE_COUNT_TOTAL_POINT
		// again, so several class-ups can run one after another.
		CountAnimation(m_currentCountValue, GetNextTargetValue(), 0.3f, 1f);
	}
	
	/// <summary>
	/// MAX表示用
	/// </summary>
	private void SetMaxInfo()
	{
		// Hides the numeric remaining count and replaces its label with MAX.
		m_nextRankDiffPoint.gameObject.SetActive(false);
		m_nextRankDiffPointLabel.text = "MAX";
		m_nextRankDiffPointLabel.Commit();
	}
	/// <summary>
	/// クラスアップ時のInfo更新
	/// </summary>
	void OnIconScaleComplete()
	{
		// If no texture was loaded, the old icon stays but is still stretched back.
		if(m_nextRankIcon != null)
		{
			m_charaIconRenderer.material.mainTexture = m_nextRankIcon;
			m_charaIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		}
		
		iTween.ScaleTo(m_charaIconRenderer.gameObject,iTween.Hash("y", 1.3f,"time",0.3f));
	}
	
	/// <summary>
	/// スケールアニメーション終了
	/// </summary>
	private void OnScaleAnimationCompleted()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
		
		switch (m_currentState)
		{
			// The sound plays on every call, but only the rank-display state moves on, here to the
			// earned-point count.
			case STATE.STATE_DISPLAY_EVENT_RANK:
				m_currentState = STATE.STATE_COUNT_EVENT_POINT;
				m_getPoint.SetActive(true);
				int value = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_POINT);
				// This count uses 0.1f where the other counts use 0.3f.
				CountAnimation(0,  value, 0.1f, 1f); 
				break;
		}
	}

	/// <summary>
	/// クラスアップ
	/// </summary>
	void ClassUp()
	{
		// Sets the gauge baseline to the current count, the same as ShowClassUpDialog does.
		m_preCountClassPoint = m_currentCountValue;
	}
	
	/// <summary>
	///　累計報酬値の更新
	/// </summary>
	/// <param name='value'>
	/// Value.
	/// </param>
	private void RefreshTotalPoint(int value)
	{
		// Holds the shown total, which later counts start from and class-ups copy into the
		// baseline.
		m_currentCountValue = value;
		m_totalPoint.text = m_currentCountValue + string.Empty;
		
		// 次報酬ランクゲージ加算
		if(m_actScoreQuestData.nextPoint != 0)
		{
			int nextValue = 0;
			// 次クラスランクゲージ加算
			if(m_classUpPoint != 0)
			{
				nextValue = m_classUpPoint - m_currentCountValue;
				m_rankGauge.width = m_defaultRankGaugewidth * (((float)value- m_preCountClassPoint) / ((float)m_classUpPoint - (float)m_preCountClassPoint));
			}
			else
			{
				nextValue = m_actScoreQuestData.nextPoint - m_currentCountValue;
				m_rankGauge.width = m_defaultRankGaugewidth * (((float)value - m_preCountClassPoint) / ((float)m_actScoreQuestData.nextPoint  - (float)m_preCountClassPoint));
			}
			
			m_nextRankDiffPoint.text = nextValue.ToString();
		}
		else if(m_actScoreQuestData.nextPoint == 0 && m_classUpPoint != 0)
		{
			// 次クラスランクゲージ加算 
			m_rankGauge.width = m_defaultRankGaugewidth * (((float)value - m_preCountClassPoint) / ((float)m_classUpPoint - (float)m_preCountClassPoint));
			m_nextRankDiffPoint.text = (m_classUpPoint - m_currentCountValue).ToString();
		}
	}

	/// <summary>
	/// Retryボタンが押された時の処理
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	protected override void OnRetryButtonPressed(EX2D_Button button)
	{
		// Presses are ignored until exit is allowed.
		if(!m_isAllowExit)
			return;

		// ADプロモーション考慮
		CheckADDialog(delegate()
		{		
			GameObject dialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
			RetryDialog dialog = dialogObject.GetComponent<RetryDialog>();
			dialogObject.transform.parent = gameObject.gameObject.transform; 
			dialogObject.transform.localPosition = new Vector3(0, 0, -200);
			dialog.Request();							
		});
	}
	
	
	/// <summary>
	/// OKボタン押下時処理
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	protected override void OnOKPressed(EX2D_Button button)
	{
		if(!m_isAllowExit)
			return;
		
		// ADプロモーション考慮
		CheckADDialog(delegate()
		{		
			// Without a manager the OK press only shows the ad dialog, if any.
			if(m_manager != null)
			{
				m_manager.shownScoreDialog();
			}	
		});
	}
	
	/// <summary>
	/// ADダイアログの有無を確認
	/// </summary>
	/// <param name='callback'>
	/// OK選択後のコールバック
	/// </param>
	private void CheckADDialog(System.Action callback)
	{
		// With ad data the callback runs only from the ad dialog's delegate; otherwise it runs at
		// once. A null callback is tolerated in both paths.
		if(m_actScoreQuestData.actAdData != null)
		{
			GameObject adDialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog"));
			adDialogObject.transform.parent = transform;
			adDialogObject.transform.localPosition = new Vector3(0,0,-300);
			ResultAdDialog adDialog = adDialogObject.GetComponent<ResultAdDialog>();
			adDialog.Initialize(
				GetTextureByName(m_actScoreQuestData.actAdData.popupImg), 
				GetTextureByName(m_actScoreQuestData.actAdData.buttonImg), 
				GetTextureByName(m_actScoreQuestData.actAdData.closeImg), 
				m_actScoreQuestData.actAdData.storeUrl, m_actScoreQuestData.actAdData.isSendGA, m_actScoreQuestData.actAdData.ID, 
				delegate()
				{
					if(callback != null)
						callback();		
				}
			);
		}
		else
		{
			if(callback != null)
				callback();		
		}
	}
	
	/// <summary>
	/// SKIPボタン押下時処理
	/// </summary>
	/// <param name='button'>
	/// Button.
	/// </param>
	protected override void OnSkipPressed(EX2D_Button button)
	{
		// Skip does nothing before the opening finishes and during a class-up.
		if(!m_allowSkip)
			return;
		
		switch(m_currentState)
		{
		// Each move case stops the tween, puts x at 0 where the tween would end, and calls the
		// completion handler by hand.
		case STATE.STATE_MOVE_COMBO: 
			// 連撃数
			iTween.Stop(m_comboArea);
			Vector3 tempVector = m_comboArea.transform.localPosition;
			m_comboArea.transform.localPosition = new Vector3(0, tempVector.y, tempVector.z);
			OnMoveAnimationFinish();
			break;
		case STATE.STATE_COUNT_COMBO: 
			// Count cases stop tweens on this object and write the final value, so the finish
			// handler continues from a finished label.
			iTween.Stop(gameObject);
			int comboScore = GetDisplayLimiteValue(m_actScoreQuestData.scoreAttackScore, VALUE_TYPE.VALUE_TYPE_COMBO);
			m_comboCount.text = comboScore.ToString();
			m_comboCount.Commit();
			OnCountAnimationFinish();
			break;
		case STATE.STATE_MOVE_TURN_COUNT: 
			// 終了ターン欄
			iTween.Stop(m_clearTurnRoot);
			tempVector = m_clearTurnRoot.transform.localPosition;
			m_clearTurnRoot.transform.localPosition = new Vector3(0, tempVector.y, tempVector.z);
			OnMoveAnimationFinish();
			break;
		case STATE.STATE_MOVE_TURN_POINT: 
			// 加算報酬
			iTween.Stop(m_clearTurnArea);
			tempVector = m_clearTurnArea.transform.localPosition;
			m_clearTurnArea.transform.localPosition = new Vector3(0, tempVector.y, tempVector.z);
			OnMoveAnimationFinish();
			break;
		case STATE.STATE_COUNT_TURN_POINT: 
			iTween.Stop(gameObject);
			int turnScore = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
			m_clearTurnPoint.text = turnScore.ToString();
			m_clearTurnPoint.Commit();
			OnCountAnimationFinish();
			break;	
		case STATE.STATE_DISPLAY_EVENT_RANK: 
			iTween.Stop(m_eventRank.gameObject);
			// Scale 0.9 matches the 0.9f passed to ScaleAndRotateAnimation, with the rotation
			// reset to zero.
			m_eventRank.transform.localScale = new Vector3(0.9f, 0.9f, 1);
			m_eventRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
			OnScaleAnimationCompleted(); 
			break;
		case STATE.STATE_COUNT_EVENT_POINT: 		
			iTween.Stop(gameObject);
			int getPoint = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_POINT);
			m_getPointText.text = getPoint.ToString();
			m_getPointText.Commit();
			OnCountAnimationFinish();
			break;	
		case STATE.STATE_COUNT_TOTAL_POINT: 
			iTween.Stop(gameObject);
			// The total jumps straight to the next target. If that is a class-up threshold, the
			// finish handler then starts the class-up.
			int total = GetNextTargetValue();
			RefreshTotalPoint(total);
			OnCountAnimationFinish(); 
			break;	
		case STATE.STATE_MOVE_GETITEM: 
			// 報酬獲得アニメーション
			SkipGetItem();
			break;		
		}
	}
}
