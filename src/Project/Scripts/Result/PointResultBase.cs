/*
 * Serves as the base MonoBehaviour for a score-event result screen. SetupInfo stores the manager
 * and the quest's event data, greys out the retry button when a continue is not allowed, and then
 * calls the Prepare hook. Derived classes use the protected helpers to download images into
 * m_ImgDict, load the opening asset bundle into m_openingEffectDict and build the reward banners.
 * Show then plays the opening animation, and OpenScorePanel scales the panel open; iTween reports
 * back by method name to the virtual hooks such as OnStartComplete and OnCountAnimationUpdate. The
 * reward banners play one at a time through UpdateGetItem and CheckGetItem, which share
 * m_currentItemGetBannerIdx, and the chain ends by setting m_isAllowExit. OnDestroy disposes the
 * loaded bundle resources and the downloaded textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PointResultBase : MonoBehaviour
{
	// ---------------------------------------------------------
	// 定数
	// ---------------------------------------------------------
	private const int TWO_DIGIT_MAX   = 99;
	private const int THREE_DIGIT_MAX = 999;
	private const int FOUR_DIGIT_MAX  = 9999;
	private const int FIVE_DIGIT_MAX  = 99999;
	private const int SIX_DIGIT_MAX   =  999999;
	private const int SEVEN_DIGIT_MAX = 9999999;
	private const int NINE_DIGIT_MAX = 999999999;
	/// <summary>
	/// The float cap applies only to VALUE_TYPE_AVG_TIME, through the float overload of
	/// GetDisplayLimiteValue.
	/// </summary>
	private const float AVG_ANSWER_TIME_MAX = 999.99f;


	// ---------------------------------------------------------
	// 値の種類
	// ---------------------------------------------------------
	protected enum VALUE_TYPE
	{
		/// <summary>
		/// Each member chooses a display cap in GetDisplayLimiteValue, and several members share
		/// one cap: TURN_POINT, AVG_POINT, BATTLE_POINT and TOTAL_POINT all use five digits.
		/// </summary>
		VALUE_TYPE_TURN_COUNT,     // ターン数
		VALUE_TYPE_TURN_POINT,     // ターンポイント
		VALUE_TYPE_AVG_POINT,      // 平均ポイント
		VALUE_TYPE_BATTLE_POINT,   // 戦闘ポイント
		VALUE_TYPE_TOTAL_POINT,    // 合計ポイント
		VALUE_TYPE_COMBO,          // コンボ数
		VALUE_TYPE_DROP_COIN,      // ドロップコイン
		VALUE_TYPE_MULTIPLE,	   // 報酬倍率
		/// <summary>
		/// Only the float overload caps this type; the int overload has no case for it and returns
		/// 0.
		/// </summary>
		VALUE_TYPE_AVG_TIME,	   // 平均解答時間
		VALUE_TYPE_TOTAL_COIN, 	   // 確定ドロップ
		VALUE_TYPE_KILLCOUNT,	   // 撃破数
		/// <summary>
		/// Unlike TOTAL_POINT, which is capped at five digits, this type shares the nine-digit cap
		/// with TOTAL_COIN.
		/// </summary>
		VALUE_TYPE_TOTAL_POINT_BIG,   // 合計ポイント
		VALUE_TYPE_SIX_DIGIT_MAX,   // 六桁超えチェック
	}


	// ---------------------------------------------------------
	// serialize
	// ---------------------------------------------------------

	[SerializeField] protected GameObject m_Bg;
	/// <summary>
	/// OpenScorePanel tweens the y scale of this object to 1 to open the score panel.
	/// </summary>
	[SerializeField] protected GameObject m_root;
	[SerializeField] protected GameObject m_getPoint;
	[SerializeField] protected exSpriteFont m_getPointText;
	[SerializeField] protected GameObject m_getPointArea;
	[SerializeField] protected Renderer m_eventRank;
	[SerializeField] protected Renderer m_eventIconRenderer;
	[SerializeField] protected Renderer m_charaIconRenderer;
	[SerializeField] protected Renderer m_totalScoreBgRenderer;
	/// <summary>
	/// SetupInfo greys this button out whenever a continue is not allowed.
	/// </summary>
	[SerializeField] private   GameObject m_buttomRetry;
	/// <summary>
	/// This overlay is hidden when the banner chain finishes or when an all-skip is confirmed.
	/// </summary>
	[SerializeField] protected GameObject m_black;
	[SerializeField] private   GameObject m_allSkipButton;

	// ---------------------------------------------------------
	// protected変数
	// ---------------------------------------------------------

	protected ResultManager m_manager;
	protected GameObject               m_rewardGetGaugeEffect;

	// クエストの開演イベント情報
	protected ActScoreQuestData					m_actScoreQuestData;
	// 開演演出用アセットバンドル
	protected Dictionary<string, ResourceHolder> m_openingEffectDict;
	// 開演演出で使用するテクスチャリスト
	protected Dictionary<string, Texture2D> m_ImgDict;

	// 報酬表示用パーツのリスト
	protected List<ScoreEventResultItemBase> m_itemGetBannerList = new List<ScoreEventResultItemBase>();

	// カウントアニメーション中か
	protected bool m_isCounting;

	// スキップ中の入力不能を解除するフラグ
	protected bool m_isAllowExit;

	// 開演演出中のスキップを許可するか
	protected bool m_allowSkip;
	// スコアパネルを開いたか
	protected bool m_isOpenedPanel;



	// 報酬演出毎の管理インデックス
	protected int m_currentItemGetBannerIdx;

	// カウント演出前の総ポイント（クラスアップ報酬発生時の判定用）
	protected int m_preTotalPoint;
    // 現在のカウント数
    protected int m_currentCountValue;
    // ランクゲージ
    protected int m_classUpPoint;
    // 現在のクラスのインデックス
    protected int m_classCurrentIdx;
    // ランクゲージの初期の横幅
    protected float m_defaultRankGaugewidth;

	// ---------------------------------------------------------
	// func
	// ---------------------------------------------------------
	protected virtual void Prepare(){}

	//
	public void SetupInfo(ResultManager manager)
	{
		// Must run before any helper that reads m_actScoreQuestData; DownOpeningAssetBundle, Show
		// and CheckDialog dereference it without a null check.
		m_manager = manager;
		m_actScoreQuestData = EL_Singleton<GameManager>.GetInstance().GetActScoreQuestData();

		QuestRetryData retryData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestRetryData();
		bool show = false;
		if(retryData != null)
		{
			// The retry button can stay enabled only if retry data exists, canAgain is true and
			// CanAgainLimitType(8) also passes.
			show = retryData.canAgain && retryData.CanAgainLimitType(8);
		}

		// 合体ミッションではコンティニューできない
		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			show = false;
		}

		// PVNモードならコンティニューをさせない
		// リトライ不可の状態ならコンティニューさせない
		// ステージクリア時会話があればコンティニューさせない
		if (EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN ||
			EL_Singleton<PlayersStatus>.GetInstance().retryStatus != 1 ||
			!string.IsNullOrEmpty( EL_Singleton<GameManager>.GetInstance().GetStageClearTalkText() ) ||
			!show)
		{
			// Any one of the four conditions above is enough to disable the button. When none of
			// them holds, the button is left as it is.
			if (m_buttomRetry != null)
			{
				var ex2Button = m_buttomRetry.GetComponent<EX2D_Button>();
				if (ex2Button != null)
				{
					Utils.SetButtonEnableWithGrayScale(ex2Button);
				}
			}
		}

		// Prepare is called last, so overrides already see m_manager and m_actScoreQuestData set.
		Prepare();
	}


	/*
	 * スプライトアニメーションで使う画像をダウンロード
	 */
	protected void DownloadImg(List<string> imageList, Action onComp)
	{
		// A null or empty list completes at once and leaves m_ImgDict untouched.
		if(imageList == null || imageList.Count <= 0)
		{
			if (onComp != null) onComp();
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath( imageList, (
			int result, Texture2D[] texList) => {
			// On a failed request or a count mismatch, the callback still runs but m_ImgDict is
			// not created. GetTextureByName then returns null, and SetRendererMainTexture hides
			// the target renderer.
			if(result < 0 || texList == null || imageList.Count != texList.Length)
			{
				if (onComp != null) onComp();			
				return;				
			}
			// Textures are keyed by their request path. On duplicate paths the first texture wins:
			// a request for ["a","b","a"] stores two entries and drops the third texture.
			m_ImgDict = new Dictionary<string, Texture2D>();
			int max = imageList.Count;
			for (int count = 0; count < max; count++)
			{
				if(m_ImgDict.ContainsKey(imageList[count]))
				{
					continue;
				}
				m_ImgDict.Add(imageList[count], texList[count]);
			}
			if (onComp != null) onComp();
		}, 0);
	}
	/*
	 * アセットバンドルの取得
	 */
	protected void DownOpeningAssetBundle(Action onComp)
	{
		// With no bundle name, m_openingEffectDict stays null, so Show skips the opening effect
		// and only fades in.
		if(string.IsNullOrEmpty(m_actScoreQuestData.assetBundleName))
		{
			if (onComp != null) onComp();
			return;
		}
		List<LoadCommand> commandList = new List<LoadCommand>();

		// アセットバンドルは "eact_" + 登録した名前 で取得する
		string bundlename = "eact_" + m_actScoreQuestData.assetBundleName;

		commandList.Add(new LoadCommand(bundlename, m_actScoreQuestData.assetBundleVer, ""));
		EL_Singleton<ResourceManager>.GetInstance().Load(commandList,
			(Dictionary<string, ResourceHolder> loadedResourceList) =>
			{
				// A failed load leaves m_openingEffectDict null, and onComp is still called so the
				// caller can go on.
				if((null == loadedResourceList) || (0 >= loadedResourceList.Count))
				{
					// 取得失敗したので何もしない
				}
				else
				{	// 取得したアセットバンドルの内容を登録
					m_openingEffectDict = loadedResourceList;
				}

				if (onComp != null) onComp();
			}
		);
	}


	// 獲得アイテムリスト作成
	protected void SetupItemGetParts(Action onComp,int classUpType = 0)
	{
		// Banners are added in the order clear, class up, quest rank, and UpdateGetItem plays them
		// in that list order.
		if (m_actScoreQuestData != null )
		{
			ScoreEventResultItemBase tmpItemGetBanner = null;

			// 「クエストクリア！」
			if (m_actScoreQuestData.ExistRewardQuestClearItem())
			{
				tmpItemGetBanner = CreateResultItem("Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultItemClearRank");
				if (tmpItemGetBanner != null)
				{
					m_itemGetBannerList.Add(tmpItemGetBanner);
				}
			}

			// 「クラスアップ！」
			if (m_actScoreQuestData.ExistRewardClassUpItem())
			{
				tmpItemGetBanner = CreateResultItem("Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultItemClassUp");

				if (tmpItemGetBanner != null)
				{
					tmpItemGetBanner.SetType(classUpType);
					m_itemGetBannerList.Add(tmpItemGetBanner);
				}
			}

			// 「討伐100体達成！」
			if (m_actScoreQuestData.ExistRewardQuestRankItem())
			{
				// Result event types 21 and 23 take the long variant of the rank prefab.
				if (m_actScoreQuestData.resultEventType == 21 ||
					m_actScoreQuestData.resultEventType == 23)
				{
					tmpItemGetBanner = CreateResultItem(GetRewardQuestRankItemLongPrefabPath());
				}
				else
				{
					tmpItemGetBanner = CreateResultItem(GetRewardQuestRankItemPrefabPath());
				}

				if (tmpItemGetBanner != null)
				{
					m_itemGetBannerList.Add(tmpItemGetBanner);
				}
			}
		}

		// The wait runs even when no banner was added. An empty list passes the check on the
		// coroutine's first step, so onComp runs before StartCoroutine returns.
		StartCoroutine(SetupItemGetPartsWait(onComp));
	}

	/// <summary>
	/// Derived classes can override these paths to use other prefabs for the rank banner.
	/// </summary>
	protected virtual string GetRewardQuestRankItemPrefabPath()
	{
		return "Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultItemTotalPoint";
	}

	protected virtual string GetRewardQuestRankItemLongPrefabPath()
	{
		return "Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultItemTotalPointLong";
	}


	/// <summary>
	/// Polls once per frame until every banner reports IsSetupEnd, then calls onComp exactly once.
	/// </summary>
	private IEnumerator SetupItemGetPartsWait(Action onComp)
	{
		while(true)
		{
			if(m_itemGetBannerList != null)
			{
				bool isEnd = true;
				foreach(var data in m_itemGetBannerList)
				{
					if(!data.IsSetupEnd())
					{
						isEnd = false;
						break;
					}
				}

				if(isEnd)
				{
					break;
				}
			}
			else
			{
				break;
			}
			yield return null;
		}

		if (onComp != null)
		{
			onComp();
		}
		yield break;
	}


	/// <summary>
	/// The banner is parented to this object, placed at local z -400 and left inactive until
	/// UpdateGetItem shows it.
	/// </summary>
	protected ScoreEventResultItemBase CreateResultItem(string prefabPath)
	{
		ScoreEventResultItemBase retResultItem = null;

		GameObject obj = (GameObject)Instantiate(Resources.Load(prefabPath));

		if (obj != null)
		{
			retResultItem = obj.GetComponent<ScoreEventResultItemBase>();
			retResultItem.Setup(m_actScoreQuestData);

			retResultItem.gameObject.transform.parent = transform;
			retResultItem.gameObject.transform.localPosition = new Vector3(0, 0, -400);
			retResultItem.gameObject.SetActive(false);
		}

		return retResultItem;
	}


	/// <summary>
	/// Values for types other than AVG_TIME pass through unchanged; for example, 1234.5 for
	/// AVG_TIME returns 999.99.
	/// </summary>
	protected float GetDisplayLimiteValue(float value, VALUE_TYPE type)
	{
		switch(type)
		{
		case VALUE_TYPE.VALUE_TYPE_AVG_TIME:	// 平均解答時間
			if(value > AVG_ANSWER_TIME_MAX) return AVG_ANSWER_TIME_MAX;
			return value;
		}
		return value;
	}

	// 表示制限を超えた値ならMAXの値を返す
	protected int GetDisplayLimiteValue(int value, VALUE_TYPE type)
	{
		// Only the upper bound is capped, so negative values pass through. A type with no case
		// here, such as AVG_TIME, returns 0.
		switch(type)
		{
			case VALUE_TYPE.VALUE_TYPE_TURN_COUNT:	// ターン数
			case VALUE_TYPE.VALUE_TYPE_COMBO:		// コンボ数
				if(value > THREE_DIGIT_MAX) return THREE_DIGIT_MAX;
				return value;
			case VALUE_TYPE.VALUE_TYPE_TURN_POINT:   // ターンポイント
			case VALUE_TYPE.VALUE_TYPE_AVG_POINT:    // 平均ポイント
			case VALUE_TYPE.VALUE_TYPE_BATTLE_POINT: // 戦闘ポイント
			case VALUE_TYPE.VALUE_TYPE_TOTAL_POINT:  // 合計ポイント
				if(value > FIVE_DIGIT_MAX) return FIVE_DIGIT_MAX;
				return value;
			case VALUE_TYPE.VALUE_TYPE_DROP_COIN:	 // ドロップコイン
				if(value > SEVEN_DIGIT_MAX) return SEVEN_DIGIT_MAX;
				return value;
			case VALUE_TYPE.VALUE_TYPE_TOTAL_COIN:
			case VALUE_TYPE.VALUE_TYPE_TOTAL_POINT_BIG:
				if(value > NINE_DIGIT_MAX) return NINE_DIGIT_MAX;
				return value;
			case VALUE_TYPE.VALUE_TYPE_MULTIPLE:	 // 報酬倍率
				if(value > TWO_DIGIT_MAX) return TWO_DIGIT_MAX;
				return value;
			case VALUE_TYPE.VALUE_TYPE_KILLCOUNT:	 // 撃破数
				if(value > FOUR_DIGIT_MAX) return FOUR_DIGIT_MAX;
				return value;
			case VALUE_TYPE.VALUE_TYPE_SIX_DIGIT_MAX:	 // 六桁表示チェック
				if(value > SIX_DIGIT_MAX) return SIX_DIGIT_MAX;
				return value;
		}
		return 0;
	}

	/// <summary>
	/// There are three outcomes. With no bundle loaded or no matching key, the screen only fades
	/// in. A null resource shows the background, fades in and opens the panel at once. Otherwise
	/// the effect prefab is instantiated and animated.
	/// </summary>
	protected void Show()
	{
		// 開演演出が読み込まれていたら
		if(m_openingEffectDict != null)
		{
			// アセットバンドルから取得
			string bundlename = "eact_" + m_actScoreQuestData.assetBundleName;

			ResourceHolder targetResource = null;
			
			// The key is the prefixed name built the same way in DownOpeningAssetBundle.
			if(m_openingEffectDict.TryGetValue(bundlename, out targetResource))
			{
				// エフェクトなしで演出を行う場合
				if(null == targetResource)
				{
					// 背景を表示
					m_Bg.SetActive(true);
					// 消えたフェーダーを表示
					EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
					OpenScorePanel();
					return;
				}

				// プレハブ取得
				GameObject tmpAnimationGameObject = (GameObject)Instantiate(targetResource.Resource);

				// The true argument includes inactive children. "First" receives the controller,
				// "Second" stays hidden until First ends, and a "BG" child hides m_Bg. Without a
				// "First" child the coroutine is not started, so this path does not open the
				// panel.
				Transform[] childrenTransform = tmpAnimationGameObject.GetComponentsInChildren<Transform>(true);
				GameObject secondAnimationGameObject = null;
				AnimationBundleController animationController = null;
				foreach(Transform trans in childrenTransform)
				{
					string name = trans.name;
					if (name == "First")
					{
						animationController = trans.gameObject.AddComponent<AnimationBundleController>();
					}
					else if(name == "Second")
					{
						secondAnimationGameObject = trans.gameObject;
						trans.gameObject.SetActive(false);
					}
					else if(name == "BG")
					{
						// 背景を非表示
						m_Bg.SetActive(false);
					}
				}

				tmpAnimationGameObject.transform.parent = transform;
				tmpAnimationGameObject.transform.localPosition = new Vector3(0,0,0);
				tmpAnimationGameObject.transform.localScale = Vector3.one;

				// The fade-in after this block runs both on this path and when no effect is
				// loaded; the null-resource branch returns early after doing its own fade-in.
				if(animationController != null)
				{
					StartCoroutine(PlayStartAnimation(animationController, secondAnimationGameObject));
				}
			}
		}
		// 消えたフェーダーを表示
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
	}

	private IEnumerator PlayStartAnimation(AnimationBundleController bundleCtrl, GameObject secondAnimationGameObject)
	{
		// The First animation starts one second after the effect is instantiated.
		yield return new WaitForSeconds(1.0f);

		bool isFirstEnd = false;
	   	bundleCtrl.Play(() => {
			isFirstEnd = true;
		});

		while(!isFirstEnd)
		{
			yield return null;
		}

		if(secondAnimationGameObject == null)
		{
			OpenScorePanel();
			yield break;
		}

		secondAnimationGameObject.SetActive(true);
		Animation secondAnimation = secondAnimationGameObject.GetComponent<Animation>();
		
		// Waits on the Animation's default clip until 90% of its normalized time has passed, then
		// opens the panel without waiting for the clip's tail.
		AnimationState secondAnimationState = secondAnimation[secondAnimation.clip.name];

		// 再生が終わるまで待機
		while(secondAnimationState.normalizedTime < 0.9)
		{
			yield return null;
		}
		OpenScorePanel();
	}

	/// <summary>
	/// パネルを開いて演出開始
	/// </summary>
	protected void OpenScorePanel()
	{
		// The flag is set when the tween starts. iTween calls OnStartComplete by name on this
		// object when the 0.4 s scale ends.
		m_isOpenedPanel = true;
		iTween.ScaleTo(m_root, iTween.Hash("y", 1.0f,
		                                   "time", 0.4f,
		                                   "oncomplete", "OnStartComplete",
		                                   "oncompletetarget", gameObject));
	}


	// オブジェクトを移動させる
	protected void MoveAnimation(GameObject target, float x, string callBackMethod)
	{
		// The move takes 0.5 s after a 0.2 s delay, and callBackMethod is invoked by name on this
		// object. The sound plays immediately, not after the delay.
		iTween.MoveTo(target, iTween.Hash("x", x,
		                                  "time", 0.5f,
		                                  "delay", 0.2,
		                                  "oncomplete",callBackMethod,
		                                  "oncompletetarget", gameObject));
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);
	}

	// オブジェクトを回転させながら縮小させる
	protected void ScaleAndRotateAnimation(GameObject target, float scale, float time, string callBackMethod)
	{
		// The target starts at 3x scale and shrinks to the given scale while spinning 720 degrees.
		// Only the rotation tween fires the callback.
		target.transform.localScale = new Vector3(3.0f,3.0f,1.0f);
		iTween.ScaleTo(target.gameObject, iTween.Hash("x", scale,
		                                              "y", scale,
		                                              "easetype", iTween.EaseType.easeInQuint,
		                                              "time", time));
		iTween.RotateAdd(target.gameObject, iTween.Hash("z", 720f,
		                                                "time", time,
		                                                "easetype", iTween.EaseType.easeOutQuint,
		                                                "oncomplete", callBackMethod,
		                                                "oncompletetarget", gameObject));
	}

	// 数値をカウントさせる
	protected void CountAnimation(int fromValue, int toValue, float thresholdTime, float limitTime = 1f)
	{
		// The duration grows with the target value and is capped at limitTime; fromValue is
		// ignored. With thresholdTime 0.01, a toValue of 50 takes 0.5 s, while a toValue of 500
		// would take 5 s and is cut to 1 s.
		float time = Mathf.Min(toValue * thresholdTime, limitTime);
		iTween.ValueTo(gameObject, iTween.Hash("from", fromValue,
		                                       "to", toValue,
		                                       "time", time,
		                                       "onupdate", "OnCountAnimationUpdate",
		                                       "onupdatetarget", gameObject,
		                                       "oncomplete", "OnCountAnimationFinish",
		                                       "oncompletetarget", gameObject));
	}


	protected void CountAnimationFloat(float fromValue, float toValue, float thresholdTime, float limitTime = 1f)
	{
		// Uses the same duration rule as CountAnimation. Both share OnCountAnimationFinish but
		// report progress through different update hooks.
		float time = Mathf.Min(toValue * thresholdTime, limitTime);
		iTween.ValueTo(gameObject, iTween.Hash("from", fromValue,
		                                       "to", toValue,
		                                       "time", time,
		                                       "onupdate", "OnCountAnimationFloatUpdate",
		                                       "onupdatetarget", gameObject,
		                                       "oncomplete", "OnCountAnimationFinish",
		                                       "oncompletetarget", gameObject));
	}


	/// <summary>
	/// イベント固有の結果文言を表示させる
	/// </summary>	
	protected void CheckDialog(Action onComp)
	{
		// The dialog opens only for a non-empty result message. onComp runs after the dialog
		// closes, whatever button closed it.
		if(!string.IsNullOrEmpty(m_actScoreQuestData.resultMessage))
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, m_actScoreQuestData.resultMessage );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
				if(onComp != null)
				{
					onComp();
				}
			});
		}
		else
		{
			if(onComp != null) onComp();
		}
	}


	// 特定条件が達成されていたアイテム獲得バナーを再生させる
	protected void UpdateGetItem()
	{
		// Each banner's Play callback is CheckGetItem, which advances the shared index and calls
		// back here, so banners play one after another. Once the index reaches the list end, exit
		// is allowed.
		if(m_itemGetBannerList != null && m_currentItemGetBannerIdx < m_itemGetBannerList.Count)
		{
			m_itemGetBannerList[m_currentItemGetBannerIdx].gameObject.SetActive(true);
			m_itemGetBannerList[m_currentItemGetBannerIdx].Play(CheckGetItem);
		}
		else
		{
			// 終了なら遷移できる
			m_isAllowExit = true;
			m_black.SetActive(false);
			ActiveAllSkipButton(false);
		}
	}


	// 獲得アイテムのアニメーション終了時に呼ばれる
	protected void CheckGetItem()
	{
		// Hides the banner that just finished before moving to the next one.
		m_itemGetBannerList[m_currentItemGetBannerIdx].gameObject.SetActive(false);
		m_currentItemGetBannerIdx++;

		// 次の報酬を表示させる
		UpdateGetItem();
	}


	protected void ActiveAllSkipButton(bool active)
	{
		m_allSkipButton.SetActive(active);
	}


	/// <summary>
	/// Forwards the skip to the current banner only; past the last banner it does nothing.
	/// </summary>
	protected void SkipGetItem()
	{
		if(m_itemGetBannerList != null && m_currentItemGetBannerIdx < m_itemGetBannerList.Count)
		{
			m_itemGetBannerList[m_currentItemGetBannerIdx].Skip();
		}
	}


	/// <summary>
	/// iTween invokes this by name when OpenScorePanel's scale tween completes.
	/// </summary>
	protected virtual void OnStartComplete()
	{
	}

	protected virtual void OnOKPressed(EX2D_Button button)
	{
	}

	protected virtual void OnSkipPressed(EX2D_Button button)
	{
	}

	/// <summary>
	/// Called by name each iTween update of CountAnimation with the current int value.
	/// </summary>
	protected virtual void OnCountAnimationUpdate(int _val)
	{
	}

	protected virtual void OnCountAnimationFloatUpdate(float _val)
	{
	}

	/// <summary>
	/// Shared completion hook for both CountAnimation and CountAnimationFloat.
	/// </summary>
	protected virtual void OnCountAnimationFinish()
	{
	}



	/// <summary>
	/// Unity calls this when the object is destroyed. Each non-null bundle resource is disposed and
	/// the downloaded textures are released.
	/// </summary>
	void OnDestroy()
	{
		if(m_openingEffectDict != null)
		{
			foreach(ResourceHolder data in m_openingEffectDict.Values)
			{
				if(data != null)
				{
					data.Dispose();
				}
			}
			
			m_openingEffectDict.Clear();
			m_openingEffectDict = null;
		}

		if(m_ImgDict != null)
		{
			Utils.DestroyTexture(ref m_ImgDict);
		}
	}

	/// <summary>
	/// Adds each class entry's before and after rank icons, then the current class icon, skipping
	/// empty names and names already in the list. For example, entries (A→B) and (B→C) with current
	/// icon C add A, B and C once each.
	/// </summary>
	protected void AddRankIconImgPathToList(List<string> targetList)
	{
		if(m_actScoreQuestData.classDataList != null &&
			m_actScoreQuestData.classDataList.Count > 0)
		{	// 変更後、変更前クラス画像をリストに追加
			string tmpBeforeRankIcon = string.Empty;
			string tmpAfterRankIcon = string.Empty;

			for(int count = 0; count < m_actScoreQuestData.classDataList.Count; count ++)
			{
				tmpBeforeRankIcon = m_actScoreQuestData.classDataList[count].beforeRankIcon;
				tmpAfterRankIcon = m_actScoreQuestData.classDataList[count].nextRankIcon;
				// 変更前
				if(! targetList.Contains(tmpBeforeRankIcon) && ! string.IsNullOrEmpty(tmpBeforeRankIcon))
				{
					targetList.Add(tmpBeforeRankIcon);
				}
				// 変更後
				if(! targetList.Contains(tmpAfterRankIcon) && ! string.IsNullOrEmpty(tmpAfterRankIcon))
				{
					targetList.Add(tmpAfterRankIcon);
				}
			}
		}

		if(! string.IsNullOrEmpty(m_actScoreQuestData.classIcon) && 
			! targetList.Contains(m_actScoreQuestData.classIcon))
		{	// 現在のクラス
			targetList.Add(m_actScoreQuestData.classIcon);
		}
	}

	/// <summary>
	/// Returns null when no textures were downloaded or the name was not among them.
	/// </summary>
	protected Texture2D GetTextureByName(string name)
	{
		if(m_ImgDict == null)
		{
			return null;
		}
		
		if(!m_ImgDict.ContainsKey(name))
		{
			return null;
		}
		
		return m_ImgDict[name];
	}

	/// <summary>
	/// A missing texture hides the renderer's object. With isFixScale, 100 pixels map to one unit,
	/// so a 256x128 texture gives a scale of 2.56 x 1.28.
	/// </summary>
	protected void SetRendererMainTexture(Renderer targetRenderer, string imgName, bool isFixScale = false)
	{
		var texture = GetTextureByName(imgName);
		if(texture != null)
		{
			targetRenderer.material.mainTexture = texture; 
			targetRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

			if(isFixScale)
			{
				
				var width = texture.width / 100f;
				var height = texture.height / 100f;
				targetRenderer.transform.localScale = new Vector3(width, height, 1f);
			}
		}
		else
		{
			targetRenderer.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// An m_classUpPoint of 0 means no further class-up is within reach, so counting runs to the
	/// total point.
	/// </summary>
	protected int GetNextTargetValue()
    {
        if (m_classUpPoint == 0)
        {   // クラスアップ後の累計ポイント
            return m_actScoreQuestData.totalPoint;
        }

        return m_classUpPoint;
    }

    /// <summary>
    /// 現在のクラスのインデックスを覚える
    /// </summary>
    protected void RefreshClassInfo()
    {
        // The index is advanced before the lookup. For example, with totalPoint 800, a next entry
        // whose nextClassPoint is 500 sets 500 as the target, while 900 exceeds the total, gives 0
        // and falls back to 800.
        m_classCurrentIdx += 1;

        if (m_actScoreQuestData.classDataList.Count > m_classCurrentIdx)
        {   // 次のクラスポイント
            m_classUpPoint = m_actScoreQuestData.classDataList[m_classCurrentIdx].nextClassPoint;
            if (m_classUpPoint > m_actScoreQuestData.totalPoint)
            {   // カウント最終値は累計ポイントと同じか、Maxをこえる場合はクラスアップしない。
                m_classUpPoint = 0;
            }
        }
        else
        {   // 次のクラスがない場合は0に。
            m_classUpPoint = 0;
        }
    }


	// 全スキップボタン押下
	protected void OnPressAllSkip(EX2D_Button button)
	{
		// Answering YES (result 1) ends the banner sequence as UpdateGetItem does at its end and
		// hides every banner. Any other answer changes nothing.
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
			DialogManager.TYPE_YESNO, GameString.GetString("SKIP_MENU_HEAD"), GameString.GetString("SKIP_MENU_STR2")
		);

		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
			// YESボタン選択
			if(result == 1)
			{
				m_isAllowExit = true;
				m_black.SetActive(false);
				ActiveAllSkipButton(false);

				// すべての獲得を表示させない
				AllGetItemPrefabOff();
			}
		});		
	}


	/// <summary>
	/// Only deactivates the banners; the list and m_currentItemGetBannerIdx are left as they are.
	/// </summary>
	private void AllGetItemPrefabOff()
	{
		if(m_itemGetBannerList != null)
		{
			for(int i = 0; i < m_itemGetBannerList.Count; i++)
			{
				m_itemGetBannerList[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A hook left empty here so derived classes can handle the retry button.
	/// </summary>
	protected virtual void OnRetryButtonPressed(EX2D_Button button){}
}
