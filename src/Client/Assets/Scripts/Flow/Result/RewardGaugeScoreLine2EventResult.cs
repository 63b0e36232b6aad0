/*
 * Plays the score result sequence for an event whose points fill a gauge toward rank rewards. It
 * first shows the total from before this play and downloads the event, ad and reward card images.
 * It then animates the sent points, the earned points and finally the running total.
 * m_currentState decides what each shared move and count callback does, in the order
 * MOVE_SEND_PIECE_POINT, COUNT_SEND_PIECE_POINT, MOVE_CLEAR_BONUS, COUNT_GET_POINT,
 * COUNT_TOTAL_POINT, MOVE_GETITEM. During the total count, each filled gauge flips the card to the
 * next rankDataList entry and starts a new count; past the list, nextRankData is shown as the last
 * reward and the message dialog follows. Skip presses jump the current state to its end value.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リワードゲージを使用するスコアライン２イベント系リザルト。
/// </summary>
public class RewardGaugeScoreLine2EventResult : PointResultBase
{
	/** 数え上げアニメーション遅延時間 */
	private const float COUNT_ANIM_THRESHOLD_TIME = 0.3f;
	/** 数え上げアニメーションにかける時間 */
	private const float COUNT_ANIM_LIMIT_TIME = 1.0f;
	/** 次のリワードの差分の初期ポイント */
	private static readonly string NEXT_REWARD_DIFF_INIT_POINT = "0";

    /** 状態. */
    enum STATE {
        /** 初期状態. */
        INIT,
        /** 討伐ポイントを移動 */
        MOVE_SEND_PIECE_POINT,
        /** 討伐ポイントを数え上げ */
        COUNT_SEND_PIECE_POINT,
        /** クリアボーナスを移動 */
        MOVE_CLEAR_BONUS,
        /** クリアボーナスを数え上げ */
        COUNT_GET_POINT,
        /** ポイント計を数え上げ */
        COUNT_TOTAL_POINT,
        /** 獲得報酬の移動 */
        MOVE_GETITEM
    };

    /** 現在の状態 */
    private STATE m_currentState;

	/** リワードゲージのEXスプライト */
	[SerializeField] private exSpriteBorder m_rewardGauge;
	
	/** ゲージの最大幅 */
	private float m_maxRewardGaugeWidth;
	
	/** 送ったチケットによるポイントエリア */
	[SerializeField] private GameObject m_sendPiecePointArea;
	
	/** 送ったチケットによるポイントフォント */
	[SerializeField] private exSpriteFont m_sendPiecePointText;

	/** クリアボーナスポイントエリア */
	[SerializeField] private GameObject m_clearBonusArea;

	/** クリアボーナスポイントフォント */	
	[SerializeField] private exSpriteFont m_clearBonusPoint;
	
	/** 現在のポイント */
	[SerializeField] private exSpriteFont m_totalPoint;
	
	/** 次の報酬までのポイント */
	[SerializeField] private exSpriteFont m_nextRewardDiffPoint;

	/** 獲得報酬である旨の文章フォント */
	[SerializeField] private exSpriteFont m_nextRewardDiffPointLabel;

	/** リワードカード */
	[SerializeField] private RewardCard m_rewardCard;
	
	/** アイテム報酬の画像 */
	[SerializeField] private exSprite m_rewardItem;

	/** 報酬を全て入手した場合のラベル */
	[SerializeField] private GameObject m_completeLabel;

	/** 現在表示する報酬のインデックス */
	private int m_nowRewardDataIndex;
	
	/** 最終報酬であるかのフラグ */
	private bool m_isLastReward;
	
	/** 現在のゲージが持つ下限ポイント */
	private int m_gaugeMinPoint;
	
	/** 現在のゲージが持つ上限ポイント */
	private int m_gaugeMaxPoint;

	/** 報酬カードのベースとなるスケールY */
	private float m_baseRewardCardScaleY;

	/** 報酬がない場合のフラグ */
	private bool m_isEmptyReward;
	
    /// <summary>
    /// データの準備
    /// </summary>
    protected override void Prepare()
    {
    	// Restarts the reward walk at the first rankDataList entry; m_isLastReward turns true only
    	// when GetNowReward runs past that list.
    	m_nowRewardDataIndex = 0;
    	m_isLastReward = false;
		m_isEmptyReward = false;
		// Remembered so OnIconScaleComplete can grow the card back to its laid-out height after
		// ChangeRewardIcon shrinks it to 0.
		m_baseRewardCardScaleY = m_rewardCard.transform.localScale.y;
		//送出ポイント分だけ減らさなければ、リワードゲージの再現不可。
    	m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
    	// Example: totalPoint 1500 and getPoint 200 show 1300 here, and the total count later
    	// climbs from 1300 toward the gauge cap.
    	m_totalPoint.text = m_preTotalPoint.ToString();
    	m_totalPoint.Commit();
    	
    	// m_currentCountValue is the start of every later total count and skip, so it must begin
    	// at the pre-play total.
    	m_currentCountValue = m_preTotalPoint;
    	// The gauge's width as laid out counts as a full gauge; RefreshRewardPointGauge scales
    	// from it and ChangeRewardIcon restores it.
    	m_maxRewardGaugeWidth = m_rewardGauge.width;
    	
    	// Kept hidden until the clear bonus area finishes moving, where OnMoveAnimationFinish
    	// shows it before counting.
    	m_getPoint.SetActive(false);
    	
    	// upRatio is a string and is shown as given, with no conversion.
    	m_clearBonusPoint.text = m_actScoreQuestData.upRatio;
        m_clearBonusPoint.Commit();

		// 報酬ゲージをセット
		SetGaugeData(false);

    	// ゲージの値を反映する
    	RefreshRewardPointGauge(m_currentCountValue);

    	// SetGaugeData(false) above loaded the first reward's bounds without advancing
    	// m_nowRewardDataIndex, so the COUNT_GET_POINT finish loads that same reward again and
    	// only then advances.
    	m_nextRewardDiffPoint.Commit();
  
		//String型の配列に要素を格納
		List<string> urlList = new List<string>();
		// ダウンロード対象の画像のパスをセットする処理
		AddDownloadImagePathList(ref urlList);
		// リワードのカード画像のパスを追加する
		AddRewardCardImagePathList(ref urlList);
		//指定のurl(配列で指定)をローカルに保存する
		DownloadImg (urlList, OnDownloadTextureCompleted);
    }

	/// <summary>
	/// ダウンロード対象の画像の参照のリストのセット
	/// </summary>
	/// <param name="targetList">格納対象のリスト</param>
	private void AddDownloadImagePathList(ref List<string> targetList)
	{
		// イベントアイコン画像
		if (!string.IsNullOrEmpty(m_actScoreQuestData.topIconImg))
		{
			// Only non-empty paths are queued, here and for the ad images below.
			targetList.Add(m_actScoreQuestData.topIconImg);
		}
		
		// 総合得点の背景画像
		if (!string.IsNullOrEmpty(m_actScoreQuestData.totalScoreBgImage))
		{
			targetList.Add(m_actScoreQuestData.totalScoreBgImage);
		}
		
		// Ad images are queued only when ad data exists; CheckADDialog later looks up these same
		// three paths for the ad dialog.
		var adData = m_actScoreQuestData.actAdData;
		if (adData != null)
		{
			// 広告アイコン
			if (!string.IsNullOrEmpty(adData.popupImg))
			{
				targetList.Add(adData.popupImg);
			}
			
			// 閉じるボタン画像
			if (!string.IsNullOrEmpty(adData.closeImg))
			{
				targetList.Add(adData.closeImg);
			}
			
			// 広告表示ボタン
			if (!string.IsNullOrEmpty(adData.buttonImg))
			{
				targetList.Add(adData.buttonImg);
			}
		}
	}

	/// <summary>
	/// 報酬カードの画像の参照のリストのセット
	/// </summary>
	/// <param name="targetList">格納対象のリスト</param>
	private void AddRewardCardImagePathList(ref List<string> targetList)
	{
		// リワードの参照パスを追加する処理
		if (HasRewardData())
		{
			// Every rank reward that has a card is queued; null entries and non-card rewards are
			// skipped because only cards need a downloaded image.
			int cnt = m_actScoreQuestData.rankDataList.Count;
			for (int i = 0; i < cnt; i++)
			{
				var rewardData = m_actScoreQuestData.rankDataList[i];
				if (rewardData == null || rewardData.cardData == null)
				{
					continue;
				}
				
				targetList.Add(GetCardImagePath(rewardData.cardData));
			}
		}
		
		// 次の報酬の画像パスを追加する
		var nextRewardCard = GetNextRewardCardData();
		// nextRankData's card is queued as well, since GetNowReward shows it as the final reward.
		if (nextRewardCard != null)
		{
			targetList.Add(GetCardImagePath(nextRewardCard));
		}
	}
    
    /// <summary>
    /// 画像ダウンロード完了時コールバック
    /// </summary>
    private void OnDownloadTextureCompleted()
    {
		//イベントアイコン画像をセットする
		SetRendererMainTexture(m_eventIconRenderer, m_actScoreQuestData.topIconImg, true);

		// 報酬を展開する
		ActScroreQuestRankData rewardData = GetNowReward(m_nowRewardDataIndex);
		// Shows reward 0 on the card before any animation; with no reward data the card stays
		// hidden.
		SetRewardImage(rewardData);
		// ItemGetのパーツをセット
		SetupItemGetParts(OnSetupItemCompleted);
	}
	
	/// <summary>
	/// 最大報酬時情報のセット
	/// </summary>
	private void SetMaxInfo() {
		m_nextRewardDiffPoint.gameObject.SetActive(false);
		m_nextRewardDiffPointLabel.text = GameString.GetString("CARD_PARAM_MAXLV");
		m_nextRewardDiffPointLabel.Commit();
		m_completeLabel.SetActive(true);
	}
	
    /// <summary>
    /// ItemGetキャラ画像等準備完了時コールバック
    /// </summary>
    private void OnSetupItemCompleted()
    {
        // Next step of the preparation chain: textures, then ItemGet parts, then the opening asset
        // bundle.
        DownOpeningAssetBundle(OnDownloadAssetsCompleted);
    }

	/// <summary>
	/// アセットバンドルのダウンロード完了時コールバック
	/// </summary>
	private void OnDownloadAssetsCompleted()
    {
        // With opening effects loaded Show() plays them; otherwise the background is faded in and
        // the score panel is opened directly.
        if (m_openingEffectDict != null)
        {
            Show();
        }
        else
		{
			m_Bg.SetActive(true);
			EL_Singleton<FaderManager>.GetInstance ().FadeIn_Master();
			OpenScorePanel();
		}
    }

    /// <summary>
    /// カウントアニメーション開始時コールバック
    /// </summary>
    protected override void OnStartComplete()
    {
    	m_currentState = STATE.MOVE_SEND_PIECE_POINT;
    	m_allowSkip = true;
    	// The callback is passed by method name, so renaming OnMoveAnimationFinish would break the
    	// sequence.
    	MoveAnimation(m_sendPiecePointArea, 0.0f, "OnMoveAnimationFinish");
    }

	/// <summary>
	/// 移動アニメーション終了時
	/// </summary>
    private void OnMoveAnimationFinish()
    {
    	switch (m_currentState) {
    		case STATE.MOVE_SEND_PIECE_POINT:
				m_currentState = STATE.COUNT_SEND_PIECE_POINT;
		    	// Counts from 0 to the sent points after GetDisplayLimiteValue caps them as
		    	// VALUE_TYPE_KILLCOUNT.
		    	int send = GetDisplayLimiteValue(m_actScoreQuestData.scoreAttackScore, VALUE_TYPE.VALUE_TYPE_KILLCOUNT);
				CountAnimation(0, send, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
	    		break;
    		case STATE.MOVE_CLEAR_BONUS:
				m_currentState = STATE.COUNT_GET_POINT;
		    	// The earned-point display appears only now, hidden since Prepare.
		    	m_getPoint.SetActive(true);
		    	int get = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
		    	CountAnimation(0, get, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
    			break;
    	}
    }
    
    /// <summary>
    /// Called for each tweened count value; m_currentState routes it to the sent-point text, the
    /// earned-point text, or the total and its gauge.
    /// </summary>
    protected override void OnCountAnimationUpdate(int _val)
	{
		m_isCounting = true;

		switch (m_currentState) {
			case STATE.COUNT_SEND_PIECE_POINT:
				SetScoreText(m_sendPiecePointText, _val);
				break;
			case STATE.COUNT_GET_POINT:
				SetScoreText(m_getPointText, _val);
				break;
			case STATE.COUNT_TOTAL_POINT:
				// リワードゲージを更新する
				RefreshRewardPointGauge(_val);
				break;
		}
	}

	/// <summary>
	/// Advances the sequence when a count tween ends, and is also called directly by the skip
	/// paths.
	/// </summary>
	protected override void OnCountAnimationFinish()
	{
		m_isCounting = false;

		switch (m_currentState) {
			case STATE.COUNT_SEND_PIECE_POINT:
		    	m_currentState = STATE.MOVE_CLEAR_BONUS;
				MoveAnimation(m_clearBonusArea, 0.0f, "OnMoveAnimationFinish");
				break;
			case STATE.COUNT_GET_POINT:
		    	m_currentState = STATE.COUNT_TOTAL_POINT;
				// Loads the gauge of the reward at m_nowRewardDataIndex (0 on first entry) and
				// advances the index, then counts from the pre-play total to that gauge's target.
				SetGaugeData();
				CountAnimation(m_currentCountValue, GetTargetGaugePoint(), COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
				break;
			case STATE.COUNT_TOTAL_POINT:
				// While rewards remain, the card is flipped and the next gauge counted; that chain
				// ends in another count and comes back here.
				if (!m_isLastReward) {
			    	ChangeRewardIcon();
				} else {
					CheckDialog(OnResultMesaageDialogClosed);
				}
				break;
		}
	}

	/// <summary>
	/// スコアフォント表示反映
	/// </summary>
	/// <param name="font">フォント.</param>
	/// <param name="val">数値.</param>
	private void SetScoreText(exSpriteFont font, int val)
	{
		font.text = val.ToString();
		font.Commit();
	}

	/// <summary>
	/// リワードポイントのゲージを更新する処理
	/// </summary>
	/// <param name="value">現在の累計ポイント</param>
	private void RefreshRewardPointGauge(int value)
	{
		// Also stores the value so the next count or a skip starts from it.
		m_currentCountValue = value;
		SetScoreText(m_totalPoint, value);
		
		// ゲージを更新する
		// 次のポイントまでの差分
		int diff = (m_gaugeMaxPoint - m_currentCountValue);
		// Clamped so a value at or past the gauge cap shows 0 remaining.
		diff = Mathf.Max(diff, 0);
		SetScoreText(m_nextRewardDiffPoint, diff);
		
		// ゲージの参照値を変化させる
		int totalPoint = m_gaugeMaxPoint - m_gaugeMinPoint;
		// Example: min 100, max 300 and value 200 give 100 of 200 points, so the gauge is drawn at
		// half its full width.
		int currentPoint = m_currentCountValue - m_gaugeMinPoint;
		m_rewardGauge.width = m_maxRewardGaugeWidth;
		// When min equals max, as for an empty reward, the division is skipped and the gauge stays
		// full.
		if(totalPoint != 0) {
			m_rewardGauge.width = m_maxRewardGaugeWidth * ((float)currentPoint / (float)totalPoint);
		}

		// 最終報酬でゲージが残りポイント０になったらラベルとカードを入れ替える
		if ((m_isLastReward && diff == 0) || m_isEmptyReward) {
			// Checked on every update, so the max label appears as soon as the last gauge fills or
			// at once when there is no reward.
			SetMaxInfo();
		}
		
		m_rewardGauge.Commit();
	}
	
	/// <summary>
	/// ゲージカウントアニメーションの終了時
	/// リワードアイコンの切り替え処理へ移行
	/// </summary>
	private void ChangeRewardIcon()
	{
		// Skip stays off until FinishChangeRewardIcon, so the total-count skip cannot run while
		// the card swap tweens play.
		m_allowSkip = false;
		// ゲージ、現在値をリセットする
		m_rewardGauge.width = m_maxRewardGaugeWidth;
		// The remaining-point text is set to 0 for the reward just reached; the next SetScoreText
		// commits the font.
		m_nextRewardDiffPoint.text = NEXT_REWARD_DIFF_INIT_POINT;
		
		// エフェクト生成
		m_rewardGetGaugeEffect = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_DF_GetItem_ico")));	
		// Parented to the card so it follows the card's scaling; FinishChangeRewardIcon destroys
		// it.
		m_rewardGetGaugeEffect.transform.parent = m_rewardCard.transform;
		m_rewardGetGaugeEffect.transform.localScale = new Vector3(2,2,1);
		m_rewardGetGaugeEffect.transform.localPosition = new Vector3(0,0,-3);
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2, -1);

		// アニメーション
		iTween.ScaleTo(m_rewardCard.gameObject, 
			iTween.Hash(
				"y", 0.0f, "time", COUNT_ANIM_THRESHOLD_TIME,
				"oncomplete", "OnIconScaleComplete", "oncompletetarget", this.gameObject));
	}

	/// <summary>
	/// 報酬アイコンの拡大縮小
	/// 報酬アイコンの切り替え
	/// </summary>
	private void OnIconScaleComplete()
	{
		// 報酬定義内容を切り替える
    	var rewardData = GetNowReward(m_nowRewardDataIndex);
		// m_nowRewardDataIndex already points past the gauge just counted, so this shows the
		// following reward; past the list it shows nextRankData and sets m_isLastReward.
		SetRewardImage(rewardData);
		
		// XスケールとYスケールのアニメーション調整
		iTween.ScaleTo(m_rewardCard.gameObject, 
			iTween.Hash(
				"y", m_baseRewardCardScaleY, "time", COUNT_ANIM_THRESHOLD_TIME,
				"oncomplete", "FinishChangeRewardIcon", "oncompletetarget", this.gameObject));
	}

	/// <summary>
	/// リワードアイコン切り替え終了時
	/// </summary>
	private void FinishChangeRewardIcon()
	{
		// Skip comes back on for the new count.
		m_allowSkip = true;
		// エフェクト破棄
		Utils.SafeDestroy(ref m_rewardGetGaugeEffect);
		
		// 次の報酬ゲージへ
		SetGaugeData();
		
		// カウントアニメーションを再開させる
		CountAnimation(m_currentCountValue, GetTargetGaugePoint(), COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
	}
	
	/// <summary>
	/// 報酬表示が終了したタイミングで呼ばれる
	/// </summary>
	private void OnResultMesaageDialogClosed()
    {
        // From here, skip presses go to SkipGetItem instead of the count states.
        m_currentState = STATE.MOVE_GETITEM;

        m_black.SetActive(true);

        ActiveAllSkipButton(true);

        // ゲットアイテム報酬を表示させる.
        UpdateGetItem();
    }

	protected override void OnRetryButtonPressed(EX2D_Button button)
	{
		// Exit buttons do nothing until m_isAllowExit is set.
		if (!m_isAllowExit)
			return;

		CheckADDialog (() => {
			// The retry dialog is created only after any ad dialog has run its callback, and is
			// placed at z -200, in front of the result.
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
        	RetryDialog retryDialog = obj.GetComponent<RetryDialog>();
			obj.transform.parent = gameObject.transform;
			obj.transform.localPosition = new Vector3 (0.0f, 0.0f, -200.0f);
        	retryDialog.Request();
		});
	}

	protected override void OnOKPressed(EX2D_Button button)
	{
		if(!m_isAllowExit) {
			return;
		}

		CheckADDialog (() => {
			//スコア情報掲示ダイアログを表示
			if(m_manager != null)
			{
				// Shows the score info dialog only when a manager is set.
				m_manager.shownScoreDialog();
			}
		});
	}

	/// <summary>
	/// 広告表示のチェック
	/// </summary>
	/// <param name="callback">Callback.</param>
	private void CheckADDialog(System.Action callback)
	{
		var adData = m_actScoreQuestData.actAdData;
		if (adData != null)
		{
			// Placed at z -300, in front of the retry dialog's -200.
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog"));
			obj.transform.parent = gameObject.transform;
			obj.transform.localPosition = new Vector3 (0.0f, 0.0f, -300.0f);
			var dialog = obj.GetComponent<ResultAdDialog>();
			// Textures are looked up by the same paths queued in AddDownloadImagePathList; the
			// callback is null-checked before it runs.
			dialog.Initialize(GetTextureByName(adData.popupImg), GetTextureByName(adData.buttonImg), GetTextureByName(adData.closeImg), adData.storeUrl, adData.isSendGA, adData.ID,
				() => {
					if (callback != null)
					{
						callback();
					}
				});
		}
		// 広告が設定されていない場合はそのまま画面を遷移させる
		else
		{
			// Without ad data the callback runs immediately.
			if (callback != null)
			{
				callback();
			}
		}
	}

	/// <summary>
    /// スキップボタン押下イベント
    /// </summary>
    protected override void OnSkipPressed(EX2D_Button button)
    {
    	// Skip is off during card swaps and before OnStartComplete.
    	if (!m_allowSkip)
    		return;
    		
		switch (m_currentState) {
			case STATE.MOVE_SEND_PIECE_POINT:
		    	SkipMoveAnimation(m_sendPiecePointArea);
				break;
			case STATE.COUNT_SEND_PIECE_POINT:
				SkipCountAnimation(m_actScoreQuestData.scoreAttackScore, m_sendPiecePointText, VALUE_TYPE.VALUE_TYPE_KILLCOUNT);
				break;
			case STATE.MOVE_CLEAR_BONUS:
		    	SkipMoveAnimation(m_clearBonusArea);
				break;
			case STATE.COUNT_GET_POINT:
				SkipCountAnimation(m_actScoreQuestData.getPoint, m_getPointText, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
				break;
			case STATE.COUNT_TOTAL_POINT:
				// Stops the running count tween before jumping to the end.
				iTween.Stop(gameObject);

				// 最終カードのインデックスにしておいて一番最後にスキップしたと見せかける
				SetLastIndex();

				// SetLastIndex set the index to rankDataList.Count, so GetNowReward falls back to
				// nextRankData and sets m_isLastReward; OnCountAnimationFinish then checks the
				// dialog instead of flipping the card.
				SetGaugeData();
				RefreshRewardPointGauge(GetTargetGaugePoint());
		    	var rewardData = GetNowReward(m_nowRewardDataIndex);
				SetRewardImage(rewardData);
				
				OnCountAnimationFinish();
				break;
			case STATE.MOVE_GETITEM:
				// リザルト終了可能ならここでスキップ出来ないように
				if (m_isAllowExit) {
					return;
				}
		        SkipGetItem();
				break;
		}
    }

	/// <summary>
	/// 移動のスキップ
	/// </summary>
	/// <param name="targetObj">対象のゲームオブジェクト</param>
	private void SkipMoveAnimation(GameObject targetObj)
	{
		// Stops the move tween and sets x to 0 while keeping y and z, then advances the state as
		// the tween's callback would have.
		iTween.Stop(targetObj);
    	var localPos = targetObj.transform.localPosition;
    	targetObj.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
		OnMoveAnimationFinish();
	}
	
	/// <summary>
	/// ポイント加算のスキップ
	/// </summary>
	/// <param name="point">参照するポイント数</param>
	/// <param name="font">スコアを書き換えるフォント</param>
	/// <param name="limitValueType">スキップ時の数値制限</param>
	private void SkipCountAnimation(int point, exSpriteFont font, VALUE_TYPE limitValueType)
	{
		iTween.Stop(gameObject);
    	// Writes the same capped value the count would have reached, then advances as if the count
    	// had ended.
    	int limitCount = GetDisplayLimiteValue(point, limitValueType);
    	SetScoreText(font, limitCount);
    	OnCountAnimationFinish();
	}

	/// <summary>
	/// リワード画像のセット
	/// </summary>
	/// <param name="rewardData">リワードデータ</param>
	private void SetRewardImage(ActScroreQuestRankData rewardData)
	{
		// Hides both the card and the back first, so a null reward or a missing texture leaves
		// nothing shown.
		m_rewardCard.SetCardActive(false, false);
		
		if (rewardData == null) {
			return;
		}
		
		CardData cardData = rewardData.cardData;
		if (cardData != null) {
			var highlightTexture = GetTextureByName(GetCardImagePath(cardData));
			if (highlightTexture != null) {
				m_rewardCard.SetCardActive(true, false);
				// The downloaded texture is written into the rank data's CardData so RewardCard
				// draws it.
				cardData.smallTexture = highlightTexture;
				m_rewardCard.SetCardData(cardData);
				m_rewardCard.SetFix();
			}
		} else {
			// A non-card reward maps its type to a PRESENT_TYPE icon name; the back object is
			// shown and m_rewardItem gets that sprite from its atlas.
			string iconName = Utils.GetPresentIconName((Consts.PRESENT_TYPE)rewardData.type);
			if (!string.IsNullOrEmpty(iconName)) {
				m_rewardCard.SetCardActive(false, true);
				m_rewardItem.SetSprite(m_rewardItem.atlas, m_rewardItem.atlas.GetIndexByName(iconName));
			}
		}
	}
		
	/// <summary>
	/// 報酬データの取得
	/// </summary>
	/// <param name="index">リワードのインデックス</param>
	private ActScroreQuestRankData GetNowReward(int index)
	{
		// Past the end of rankDataList, or with no list, this falls back to nextRankData and marks
		// it as the last reward, even when that is null.
		var rewardData = GetRewardData(index);
		if (rewardData == null) {
			rewardData = GetNextReward();
			m_isLastReward = true;
		}
		
		return rewardData;
	}

	/// <summary>
	/// ゲージデータのセット
	/// </summary>
	private void SetGaugeData(bool isIncrementIndex = true) {
		var rewardData = GetNowReward(m_nowRewardDataIndex);
		if (rewardData != null) {
			m_gaugeMinPoint = rewardData.beforePoint;
			m_gaugeMaxPoint = rewardData.nextRankPoint;
			m_isEmptyReward = false;
		} else {
			// With no reward at all the gauge collapses to the final total, and m_isEmptyReward
			// makes RefreshRewardPointGauge show the max info.
			m_gaugeMinPoint = m_actScoreQuestData.totalPoint;
			m_gaugeMaxPoint = m_actScoreQuestData.totalPoint;
			m_isEmptyReward = true;
		}

		// Prepare passes false, so the first reward is loaded again when the total count starts.
		if(isIncrementIndex)
			m_nowRewardDataIndex++;
	}

	/// <summary>
	/// ゲージポイントターゲットの取得
	/// </summary>
	private int GetTargetGaugePoint()
	{
		// Example: gauge max 300 with totalPoint 1500 stops the count at 300; gauge max 2000 stops
		// it at 1500.
		return (Mathf.Min(m_gaugeMaxPoint, m_actScoreQuestData.totalPoint));
	}
	
	/// <summary>
	/// リワードカード画像のパスの取得
	/// </summary>
	/// <param name="cardData">カードデータ</param>
	private string GetCardImagePath(CardData cardData)
	{
		// A null card gives an empty path.
		return cardData == null ? string.Empty : Utils.GetCardIconPath(cardData.smallImg);
	}

	/// <summary>
	/// 現在のデータ件数から+1まで増加させる。
	/// 次回GetNowReward()が呼ばれた際に最後のデータがでる、という事
	/// </summary>
	private void SetLastIndex()
	{
		if (!HasRewardData()) {
			return;
		}
		
		// An index equal to Count is out of range for GetRewardData, so the next GetNowReward
		// returns nextRankData.
		m_nowRewardDataIndex = m_actScoreQuestData.rankDataList.Count;
	}

	/// <summary>
	/// 報酬データの存在確認
	/// </summary>
	private bool HasRewardData()
	{
		// 断片数が0だと見せる報酬データがない場合がある。
		if (m_actScoreQuestData.rankDataList == null || m_actScoreQuestData.rankDataList.Count <= 0) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// 指定インデックスの報酬データを取得
	/// </summary>
	/// <param name="index">リワードのインデックス</param>
	private ActScroreQuestRankData GetRewardData(int index)
	{
		// An index at or past Count returns null, which GetNowReward treats as the end of the
		// list.
		if (!HasRewardData() || m_actScoreQuestData.rankDataList.Count <= index) {
			return null;
		}
		
		return m_actScoreQuestData.rankDataList[index];
	}

	/// <summary>
	/// 次報酬データの存在確認
	/// </summary>
	private bool HasNextRewardData()
	{
		return (m_actScoreQuestData.nextRankData != null);
	}

	/// <summary>
	/// 次報酬データの取得
	/// </summary>
	private ActScroreQuestRankData GetNextReward()
	{
		return m_actScoreQuestData.nextRankData;
	}

	/// <summary>
	/// 次リワードのカードデータを取得する
	/// </summary>
	private CardData GetNextRewardCardData()
	{
		if (!HasNextRewardData()) {
			return null;
		}
		
		return m_actScoreQuestData.nextRankData.cardData;
	}
}
