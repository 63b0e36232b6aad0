/*
 * Plays the animated result screen for a score-event quest. It reads the quest's score data once,
 * then runs a chain of iTween animations: each tween's completion callback is named by string and
 * sent to this object, and it advances m_currentState and starts the next step. SetupInfo must run
 * first; it fills the static labels, requests five textures, builds reward banners and waits for
 * them, then loads an opening asset bundle whose animation (or a direct fallback) opens the panel.
 * The phases reveal score point, average answer time point, total rank, gained points, the count
 * toward each class-up with its dialogs, and finally reward banners one at a time. onSkipPressed
 * jumps the current phase to its end state, and exit and retry are accepted only after the banners
 * finish or are skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScoreEventResult : MonoBehaviour
{
	/// <summary>
	/// Target x of the average-answer root and area; the same value appears as the literal -130 in
	/// the move calls and in the skip handler.
	/// </summary>
	private const int AVGANSWERROOT_POS_X = -130;

	/// <summary>
	/// Upper limit applied by GetDisplayLimiteValue to every counted number, so at most five digits
	/// are shown.
	/// </summary>
	private const int DISPLAYPOINT = 99999;

	/// <summary>
	/// Phases in the order the screen passes through them; the tween callbacks and onSkipPressed
	/// all switch on the current value.
	/// </summary>
	private enum STATE
	{
		STATE_INIT,
		STATE_START,
		STATE_MOVE_SCORE,
		STATE_COUNT_SCORE,
		STATE_MOVE_ANSWERTIME_POINT,
		STATE_COUNT_ANSWERTIME_POINT,
		STATE_DISPLAY_TOTAL_RANK,
		STATE_COUNT_TOTAL_POINT,
		STATE_COUNT_RANK_POINT,
		STATE_MOVE_GETITEM
	}

	private enum VALUE_TYPE
	{
		VALUE_TYPE_SCORE_COUNT,
		VALUE_TYPE_SCORE_POINT,
		VALUE_TYPE_AVG_POINT,
		VALUE_TYPE_TOTAL_POINT
	}

	/// <summary>
	/// Kind of rank-point count in progress: NORMAL ends with the result dialog and banners,
	/// CLASS_UP ends with a class-up dialog and another count.
	/// </summary>
	private enum COUNT_STATE
	{
		COUNT_STATE_NONE,
		COUNT_STATE_NORMAL,
		COUNT_STATE_CLASS_UP
	}

	[SerializeField]
	private GameObject m_bg;

	[SerializeField]
	private GameObject m_root;

	[SerializeField]
	private GameObject m_avgAnswerRoot;

	[SerializeField]
	private GameObject m_scoreRoot;

	[SerializeField]
	private GameObject m_totalPointArea;

	[SerializeField]
	private exSpriteFont m_scoreCount;

	[SerializeField]
	private exSpriteFont m_scorePoint;

	[SerializeField]
	private Renderer m_scoreRank;

	[SerializeField]
	private exSpriteFont m_avgAnswerTime;

	[SerializeField]
	private exSpriteFont m_avgAnswerPoint;

	[SerializeField]
	private Renderer m_avgAnswerRank;

	[SerializeField]
	private exSpriteFont m_totalRankPoint;

	[SerializeField]
	private exSpriteFont m_nextPoint;

	[SerializeField]
	private exSpriteFont m_nextPointLabel;

	[SerializeField]
	private Renderer m_totalRank;

	[SerializeField]
	private exSpriteBorder m_rankGauge;

	[SerializeField]
	private Renderer m_eventIconRenderer;

	[SerializeField]
	private Renderer m_charaIconRenderer;

	[SerializeField]
	private GameObject m_avgAnswerArea;

	[SerializeField]
	private GameObject m_scoreArea;

	[SerializeField]
	private GameObject m_totalPoint;

	[SerializeField]
	private exSpriteFont m_totalPointFont;

	[SerializeField]
	private GameObject m_buttomRetry;

	[SerializeField]
	private GameObject m_black;

	[SerializeField]
	private GameObject m_allSkipButton;

	/// <summary>
	/// Index of the banner currently playing in m_itemGetBannerList.
	/// </summary>
	private int m_itemGetBannerCnt;

	/// <summary>
	/// Icon effect shown during a class-up; FinishShowClassUpDialog destroys it.
	/// </summary>
	private GameObject m_rewardGetGaugeEffect;

	/// <summary>
	/// True while a count tween is delivering updates, so a skip in the rank-point phase acts only
	/// while counting.
	/// </summary>
	private bool m_isCounting;

	private ResultManager m_manager;

	private float m_defaultRankGaugewidth;

	/// <summary>
	/// Total points before this play (total minus gained points); the rank-point count starts here.
	/// </summary>
	private int m_preTotalPoint;

	private ScoreEventResult.STATE m_currentState = ScoreEventResult.STATE.STATE_INIT;

	/// <summary>
	/// Set when the banner phase ends or is skipped; the OK and retry handlers ignore presses until
	/// then.
	/// </summary>
	private bool m_isAllowExit;

	private Dictionary<string, ResourceHolder> m_openingEffectDict;

	private ActScoreQuestData m_actScoreQuestData;

	/// <summary>
	/// Number of digit sprites, equal to the character length of the gained points.
	/// </summary>
	private int m_digit;

	/// <summary>
	/// Point threshold of the class segment being counted toward; 0 once no further threshold
	/// remains.
	/// </summary>
	private int m_classUpPoint;

	/// <summary>
	/// Next index into classDataList from which m_classUpPoint is read.
	/// </summary>
	private int m_classCurrentIdx;

	/// <summary>
	/// Points last shown by the rank-point count, written by RefreshTotalPoint.
	/// </summary>
	private int m_currentCountValue;

	/// <summary>
	/// End of the current rank-point count segment; a skip jumps the display straight to it.
	/// </summary>
	private int m_targetValue;

	/// <summary>
	/// Index into classDataList of the next class-up dialog to show.
	/// </summary>
	private int m_showClassUpDialogCount;

	/// <summary>
	/// Point value at which the current gauge segment began; the gauge fills from here to the next
	/// threshold.
	/// </summary>
	private int m_preCountClassPoint;

	private ScoreEventResult.COUNT_STATE m_currentCountState;

	/// <summary>
	/// Reward banners in play order, filled by SetupItemGetParts.
	/// </summary>
	private List<ScoreEventResultItemBase> m_itemGetBannerList = new List<ScoreEventResultItemBase>();

	private Texture2D m_nextRankIcon;

	/// <summary>
	/// Digit sprites for gained points; index 0 holds the ones digit.
	/// </summary>
	private List<exSpriteAnimation> m_totalNumber = new List<exSpriteAnimation>();

	/// <summary>
	/// Set when the score panel opens and cleared while a class-up dialog is open; it gates both
	/// skipping and the next count step.
	/// </summary>
	private bool m_allowSkip;

	/// <summary>
	/// Entry point: fills every static label and the gauge from the quest data, decides whether
	/// retry is grayed out, then requests the five display textures. The rest of the setup chain
	/// continues only from the texture callback.
	/// </summary>
	public void SetupInfo(ResultManager manager)
	{
		this.m_manager = manager;
		this.m_actScoreQuestData = EL_Singleton<GameManager>.GetInstance().GetActScoreQuestData();
		// Points held before this play; e.g. a total of 1300 with 500 gained gives 800.
		this.m_preTotalPoint = this.m_actScoreQuestData.totalPoint - this.m_actScoreQuestData.getPoint;
		// The full width is saved before scaling so later gauge updates can treat it as 100%.
		this.m_defaultRankGaugewidth = this.m_rankGauge.width;
		// One digit sprite per character of the gained points, e.g. 500 gives three.
		this.m_digit = this.m_actScoreQuestData.getPoint.ToString().Length;
		this.SetupTotalPoint(this.m_digit);
		int num = this.GetDisplayLimiteValue(this.m_actScoreQuestData.scoreAttackScore, ScoreEventResult.VALUE_TYPE.VALUE_TYPE_SCORE_COUNT);
		this.m_scoreCount.text = num.ToString();
		this.m_scoreCount.Commit();
		// The average time is capped at 999.99 and shown with two decimals, e.g. 12.5 becomes
		// 12.50.
		float num2 = this.m_actScoreQuestData.avgAnswerTimeCount;
		if (num2 > 999.99f)
		{
			num2 = 999.99f;
		}
		string text = string.Format("{0:f2}", num2);
		this.m_avgAnswerTime.text = text;
		this.m_avgAnswerTime.Commit();
		int num3 = this.m_actScoreQuestData.totalPoint - this.m_actScoreQuestData.getPoint;
		this.m_totalRankPoint.text = num3.ToString();
		this.m_totalRankPoint.Commit();
		// With class data, the icon shown first is the rank before the first class-up;
		// ShowClassUpDialog later swaps it.
		string classIcon = this.m_actScoreQuestData.classIcon;
		if (this.m_actScoreQuestData.classDataList.Count > 0)
		{
			classIcon = this.m_actScoreQuestData.classDataList[0].beforeRankIcon;
		}
		// The order here fixes the indexes read in the texture callback: 0 event icon, 1 score
		// grade, 2 answer-time grade, 3 class icon, 4 clear grade.
		List<string> pathList = new List<string>
		{
			this.m_actScoreQuestData.topIconImg,
			this.m_actScoreQuestData.scoreAttackScoreGrade,
			this.m_actScoreQuestData.avgAnswerTimeGrade,
			classIcon,
			this.m_actScoreQuestData.clearGrade
		};
		if (this.m_actScoreQuestData.classDataList.Count > 0)
		{
			// m_classCurrentIdx is still 0 here, so this reads the first class threshold.
			this.m_classUpPoint = this.m_actScoreQuestData.classDataList[this.m_classCurrentIdx].nextClassPoint;
		}
		// Gauge fraction of the pre-play points toward the current goal. For example, 800 against
		// a 1000 class threshold gives 0.8 of the default width; with no goal at all the gauge
		// stays full.
		float num4 = 1f;
		if (this.m_actScoreQuestData.nextPoint != 0 || this.m_actScoreQuestData.classDataList.Count > 0)
		{
			if (this.m_classUpPoint == 0)
			{
				num4 = (float)this.m_preTotalPoint / (float)this.m_actScoreQuestData.nextPoint;
			}
			else
			{
				num4 = (float)this.m_preTotalPoint / (float)this.m_classUpPoint;
			}
		}
		this.m_rankGauge.width = this.m_rankGauge.width * num4;
		this.m_rankGauge.Commit();
		// Points still needed, e.g. 1000 − 800 = 200; 0 when neither a next point nor class data
		// exists.
		int num5 = 0;
		if (this.m_actScoreQuestData.nextPoint != 0 || this.m_actScoreQuestData.classDataList.Count > 0)
		{
			if (this.m_classUpPoint != 0)
			{
				num5 = this.m_classUpPoint - this.m_preTotalPoint;
			}
			else
			{
				num5 = this.m_actScoreQuestData.nextPoint - this.m_preTotalPoint;
			}
		}
		this.m_nextPoint.text = num5.ToString();
		this.m_nextPoint.Commit();
		// No further rank and no class-up, so the remaining-points number is replaced by MAX.
		if (this.m_actScoreQuestData.nextPoint == 0 && this.m_actScoreQuestData.classDataList.Count == 0)
		{
			this.SetMaxInfo();
		}
		QuestRetryData currentQuestRetryData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestRetryData();
		// Retry stays available only when all of these hold: retry data allows another attempt,
		// the play is outside co-op 2P and PVN mode, retry status is YES, and there is no
		// stage-clear talk text. Otherwise the retry button is grayed.
		bool flag = false;
		if (currentQuestRetryData != null)
		{
			flag = (currentQuestRetryData.canAgain && currentQuestRetryData.CanAgainLimitType(8, -1));
		}
		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			flag = false;
		}
		if (EL_Singleton<GameManager>.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN || EL_Singleton<PlayersStatus>.GetInstance().retryStatus != (int)PlayersStatus.RETRY_STATUS.YES || !string.IsNullOrEmpty(EL_Singleton<GameManager>.GetInstance().GetStageClearTalkText()) || !flag)
		{
			EX2D_Button component = this.m_buttomRetry.GetComponent<EX2D_Button>();
			if (component != null)
			{
				Utils.SetButtonEnableWithGrayScale(component);
			}
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(), delegate(int result, Texture2D[] texList)
		{
			// On a failed request the setup chain stops here, so no banners, bundle or panel
			// follow from this call.
			if (result < 0)
			{
				return;
			}
			if (texList.Length > 0)
			{
				// Each texture is stored on the quest data as well as shown; the event icon is
				// scaled to its pixel size divided by 100.
				this.m_eventIconRenderer.material.mainTexture = (this.m_actScoreQuestData.topIconTexture = texList[0]);
				this.m_eventIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
				float x = (float)this.m_actScoreQuestData.topIconTexture.width / 100f;
				float y = (float)this.m_actScoreQuestData.topIconTexture.height / 100f;
				this.m_eventIconRenderer.transform.localScale = new Vector3(x, y, 1f);
				this.m_scoreRank.material.mainTexture = (this.m_actScoreQuestData.clearTurnGradeTexture = texList[1]);
				this.m_scoreRank.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
				this.m_avgAnswerRank.material.mainTexture = (this.m_actScoreQuestData.avgAnswerTimeGradeTexture = texList[2]);
				this.m_avgAnswerRank.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
				this.m_charaIconRenderer.material.mainTexture = (this.m_actScoreQuestData.classIconTexture = texList[3]);
				this.m_charaIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
				this.m_totalRank.material.mainTexture = (this.m_actScoreQuestData.clearGradeTexture = texList[4]);
				this.m_totalRank.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			}
			// Banners are built only after the textures have arrived.
			this.SetupItemGetParts();
		}, 0, false);
	}

	/// <summary>
	/// Creates a hidden banner for each reward kind present, in the fixed order clear rank, class
	/// up, total point, which is also their play order. It then waits for all banners before
	/// loading the opening bundle.
	/// </summary>
	private void SetupItemGetParts()
	{
		if (this.m_actScoreQuestData != null)
		{
			ScoreEventResultItemBase scoreEventResultItemBase = null;
			if (this.m_actScoreQuestData.ExistRewardQuestClearItem())
			{
				scoreEventResultItemBase = this.CreateResultItem("Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultItemClearRank");
				if (scoreEventResultItemBase != null)
				{
					this.m_itemGetBannerList.Add(scoreEventResultItemBase);
				}
			}
			if (this.m_actScoreQuestData.ExistRewardClassUpItem())
			{
				scoreEventResultItemBase = this.CreateResultItem("Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultItemClassUp");
				if (scoreEventResultItemBase != null)
				{
					this.m_itemGetBannerList.Add(scoreEventResultItemBase);
				}
			}
			if (this.m_actScoreQuestData.ExistRewardQuestRankItem())
			{
				scoreEventResultItemBase = this.CreateResultItem("Prefabs/Result/ScoreEventResultItemParts/ScoreEventResultItemTotalPoint");
				if (scoreEventResultItemBase != null)
				{
					this.m_itemGetBannerList.Add(scoreEventResultItemBase);
				}
			}
		}
		// The bundle load waits until every banner reports that its setup has ended.
		base.StartCoroutine(this.SetupItemGetPartsWait(new Action(this.DownOpeningAssetBundle)));
	}

	private ScoreEventResultItemBase CreateResultItem(string prefabPath)
	{
		ScoreEventResultItemBase result = null;
		// Each banner is parented to this object, placed at z -400 in front of the panel, and kept
		// inactive until UpdateGetItem shows it.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabPath));
		if (gameObject != null)
		{
			result = gameObject.GetComponent<ScoreEventResultItemBase>();
			result.Setup(this.m_actScoreQuestData);
			result.gameObject.transform.parent = base.transform;
			result.gameObject.transform.localPosition = new Vector3(0f, 0f, -400f);
			result.gameObject.SetActive(false);
		}
		return result;
	}

	/// <summary>
	/// Polls once per frame until every banner reports that setup has ended, then runs onComp; an
	/// empty list finishes at once.
	/// </summary>
	private IEnumerator SetupItemGetPartsWait(Action onComp)
	{
		while (this.m_itemGetBannerList != null)
		{
			bool isEnd = true;
			foreach (ScoreEventResultItemBase current in this.m_itemGetBannerList)
			{
				if (!current.IsSetupEnd())
				{
					isEnd = false;
					break;
				}
			}
			if (isEnd)
			{
				break;
			}
			yield return null;
		}
		if (onComp != null)
		{
			onComp();
		}
	}

	/// <summary>
	/// Creates one hidden digit sprite per place, from right to left: x = 36 − 50·i, so place 0
	/// (ones) sits at 36, place 1 at −14 and place 2 at −64.
	/// </summary>
	private void SetupTotalPoint(int digit)
	{
		for (int i = 0; i < digit; i++)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));
			exSpriteAnimation component = gameObject.GetComponent<exSpriteAnimation>();
			component.SetFrame("GuildEventNumber", 0);
			this.m_totalNumber.Add(component);
			gameObject.transform.parent = this.m_totalPointArea.transform;
			float x = 36f - (float)(i * 50);
			gameObject.transform.localPosition = new Vector3(x, -6f, -1f);
			gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Loads the opening effect bundle named from the quest data. With a result it plays the effect
	/// through Show; otherwise it shows the plain background, fades in and opens the panel at once.
	/// </summary>
	private void DownOpeningAssetBundle()
	{
		List<LoadCommand> list = new List<LoadCommand>();
		string name = "eact_" + this.m_actScoreQuestData.assetBundleName;
		list.Add(new LoadCommand(name, this.m_actScoreQuestData.assetBundleVer, string.Empty));
		// The loaded dictionary is kept so OnDestroy can dispose its resources.
		EL_Singleton<ResourceManager>.GetInstance().Load(list, delegate(Dictionary<string, ResourceHolder> loadedResourceList)
		{
			if (loadedResourceList != null && loadedResourceList.Count > 0)
			{
				this.m_openingEffectDict = loadedResourceList;
				this.Show();
			}
			else
			{
				this.m_bg.SetActive(true);
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
				this.openScorePanel();
			}
		}, null, null);
	}

	/// <summary>
	/// Sets STATE_START and scales the root's y to 1 in 0.4 s; OnStartComplete then begins the
	/// score phase.
	/// </summary>
	private void openScorePanel()
	{
		this.m_currentState = ScoreEventResult.STATE.STATE_START;
		iTween.ScaleTo(this.m_root, iTween.Hash(new object[]
		{
			"y",
			1f,
			"time",
			0.4f,
			"oncomplete",
			"OnStartComplete",
			"oncompletetarget",
			base.gameObject
		}));
	}

	/// <summary>
	/// Instantiates the opening effect under this object and wires its named children before fading
	/// in; a null holder falls back to the plain panel opening.
	/// </summary>
	private void Show()
	{
		if (this.m_openingEffectDict != null)
		{
			string key = "eact_" + this.m_actScoreQuestData.assetBundleName;
			ResourceHolder resourceHolder;
			if (this.m_openingEffectDict.TryGetValue(key, out resourceHolder))
			{
				if (resourceHolder == null)
				{
					this.m_bg.SetActive(true);
					EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
					this.openScorePanel();
					return;
				}
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(resourceHolder.Resource);
				// Includes inactive children, so nodes disabled in the prefab are still found by
				// name.
				Transform[] componentsInChildren = gameObject.GetComponentsInChildren<Transform>(true);
				GameObject secondAnimationGameObject = null;
				AnimationBundleController animationBundleController = null;
				Transform[] array = componentsInChildren;
				for (int i = 0; i < array.Length; i++)
				{
					Transform transform = array[i];
					string name = transform.name;
					// 'First' gets a controller that plays it, 'Second' is hidden until the first
					// part ends, and a 'BG' node replaces m_bg.
					if (name == "First")
					{
						animationBundleController = transform.gameObject.AddComponent<AnimationBundleController>();
					}
					else if (name == "Second")
					{
						secondAnimationGameObject = transform.gameObject;
						transform.gameObject.SetActive(false);
					}
					else if (name == "BG")
					{
						this.m_bg.SetActive(false);
					}
				}
				gameObject.transform.parent = base.transform;
				gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				gameObject.transform.localScale = Vector3.one;
				if (animationBundleController != null)
				{
					base.StartCoroutine(this.PlayStartAnimation(animationBundleController, secondAnimationGameObject));
				}
			}
		}
		// This fade-in serves the effect path; the null-holder path returns after its own fade-in.
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
	}

	/// <summary>
	/// Waits 1 s, plays the first part and waits for its callback, then shows the second part. The
	/// score panel opens once the second clip passes 90% of its length, so the panel starts opening
	/// before the effect ends; without a second part it opens right after the first.
	/// </summary>
	private IEnumerator PlayStartAnimation(AnimationBundleController bundleCtrl, GameObject secondAnimationGameObject)
	{
		yield return new WaitForSeconds(1f);
		bool isFirstEnd = false;
		bundleCtrl.Play(delegate
		{
			isFirstEnd = true;
		});
		while (!isFirstEnd)
		{
			yield return 0;
		}
		if (secondAnimationGameObject == null)
		{
			this.openScorePanel();
			yield break;
		}
		secondAnimationGameObject.SetActive(true);
		Animation secondAnimation = secondAnimationGameObject.GetComponent<Animation>();
		AnimationState secondAnimationState = secondAnimation[secondAnimation.clip.name];
		while ((double)secondAnimationState.normalizedTime < 0.9)
		{
			yield return 0;
		}
		this.openScorePanel();
		if (this.m_currentState != ScoreEventResult.STATE.STATE_START)
		{
			this.openScorePanel();
		}
		yield break;
	}

	/// <summary>
	/// Skipping is enabled from here on, and the score root slides to x 0.
	/// </summary>
	private void OnStartComplete()
	{
		this.m_currentState = ScoreEventResult.STATE.STATE_MOVE_SCORE;
		this.m_allowSkip = true;
		this.MoveAnimation(this.m_scoreRoot, 0f, "OnMoveAnimationFinish");
	}

	/// <summary>
	/// Moves target's x to the given value over 0.5 s after a 0.2 s delay and plays a move sound;
	/// iTween calls callBackMethod by name on this object.
	/// </summary>
	private void MoveAnimation(GameObject target, float x, string callBackMethod = "OnMoveAnimationFinish")
	{
		iTween.MoveTo(target, iTween.Hash(new object[]
		{
			"x",
			x,
			"time",
			0.5f,
			"delay",
			0.2,
			"oncomplete",
			callBackMethod,
			"oncompletetarget",
			base.gameObject
		}));
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	/// <summary>
	/// Drops a grade icon from scale 3 to 0.4 while spinning it two full turns, both in 0.4 s; only
	/// the rotation tween reports completion, to FinishedRankScaleAnimation.
	/// </summary>
	private void StartRankScaleAnimation(Renderer rank)
	{
		rank.transform.localScale = new Vector3(3f, 3f, 1f);
		iTween.ScaleTo(rank.gameObject, iTween.Hash(new object[]
		{
			"x",
			0.4f,
			"y",
			0.4f,
			"easetype",
			iTween.EaseType.easeInQuint,
			"time",
			0.4f
		}));
		iTween.RotateAdd(rank.gameObject, iTween.Hash(new object[]
		{
			"z",
			720f,
			"time",
			0.4f,
			"easetype",
			iTween.EaseType.easeOutQuint,
			"oncomplete",
			"FinishedRankScaleAnimation",
			"oncompletetarget",
			base.gameObject
		}));
	}

	/// <summary>
	/// After a grade icon lands, advances the move state to its count state and slides in the
	/// matching point area; FinishedAreaMoveAnimation then starts the count.
	/// </summary>
	private void FinishedRankScaleAnimation()
	{
		switch (this.m_currentState)
		{
		case ScoreEventResult.STATE.STATE_MOVE_SCORE:
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			this.m_currentState = ScoreEventResult.STATE.STATE_COUNT_SCORE;
			this.MoveAnimation(this.m_scoreArea, 0f, "FinishedAreaMoveAnimation");
			return;
		}
		case ScoreEventResult.STATE.STATE_MOVE_ANSWERTIME_POINT:
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			this.m_currentState = ScoreEventResult.STATE.STATE_COUNT_ANSWERTIME_POINT;
			this.MoveAnimation(this.m_avgAnswerArea, -130f, "FinishedAreaMoveAnimation");
			return;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Starts the count from 0 to the capped point value of the area just shown.
	/// </summary>
	private void FinishedAreaMoveAnimation()
	{
		int num = 0;
		switch (this.m_currentState)
		{
		case ScoreEventResult.STATE.STATE_COUNT_SCORE:
			num = this.GetDisplayLimiteValue(this.m_actScoreQuestData.scoreAttackScorePoint, ScoreEventResult.VALUE_TYPE.VALUE_TYPE_SCORE_POINT);
			this.CountAnimation(0, num, false);
			return;
		case ScoreEventResult.STATE.STATE_COUNT_ANSWERTIME_POINT:
			num = this.GetDisplayLimiteValue(this.m_actScoreQuestData.avgAnswerTimePoint, ScoreEventResult.VALUE_TYPE.VALUE_TYPE_AVG_POINT);
			this.CountAnimation(0, num, false);
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// After a root slides in, animates the grade icon of the current phase.
	/// </summary>
	private void OnMoveAnimationFinish()
	{
		switch (this.m_currentState)
		{
		case ScoreEventResult.STATE.STATE_MOVE_SCORE:
		{
			this.StartRankScaleAnimation(this.m_scoreRank);
			return;
		}
		case ScoreEventResult.STATE.STATE_MOVE_ANSWERTIME_POINT:
		{
			this.StartRankScaleAnimation(this.m_avgAnswerRank);
			return;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// After the total rank icon lands, counts gained points from 0 into the digit sprites using
	/// the slower total-point timing.
	/// </summary>
	private void onFinishedScaleTo()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		this.m_currentState = ScoreEventResult.STATE.STATE_COUNT_TOTAL_POINT;
		int num = this.GetDisplayLimiteValue(this.m_actScoreQuestData.getPoint, ScoreEventResult.VALUE_TYPE.VALUE_TYPE_TOTAL_POINT);
		this.CountAnimation(0, num, true);
	}

	/// <summary>
	/// Chooses the next rank-point count segment. With no class threshold it counts straight to the
	/// total (NORMAL). Otherwise it counts to the lower of threshold and total, and reaching the
	/// threshold makes it CLASS_UP and reads the next threshold, or 0 once the list is used up. For
	/// example, with thresholds 1000 and 2000 and points going 800 → 2500, it counts 800→1000 and
	/// 1000→2000, with a dialog after each, then 2000→2500.
	/// </summary>
	private void setNextCountValue()
	{
		// Returns while a class-up dialog holds m_allowSkip false; FinishShowClassUpDialog calls
		// this again once the dialog closes.
		if (!this.m_allowSkip)
		{
			return;
		}
		this.m_currentCountState = ScoreEventResult.COUNT_STATE.COUNT_STATE_NONE;
		if (this.m_classUpPoint == 0)
		{
			this.m_currentCountState = ScoreEventResult.COUNT_STATE.COUNT_STATE_NORMAL;
			this.m_targetValue = this.m_actScoreQuestData.totalPoint;
			this.CountAnimation(this.m_currentCountValue, this.m_actScoreQuestData.totalPoint, false);
			return;
		}
		// If the total is below the threshold, e.g. 900 against 1000, the count stops at 900 and
		// the NORMAL branch ends the sequence.
		this.m_targetValue = Math.Min(this.m_classUpPoint, this.m_actScoreQuestData.totalPoint);
		if (this.m_targetValue == this.m_classUpPoint)
		{
			this.m_currentCountState = ScoreEventResult.COUNT_STATE.COUNT_STATE_CLASS_UP;
			if (this.m_actScoreQuestData.classDataList.Count > this.m_classCurrentIdx)
			{
				this.m_classUpPoint = this.m_actScoreQuestData.classDataList[this.m_classCurrentIdx].nextClassPoint;
				this.m_classCurrentIdx++;
			}
			else
			{
				this.m_classUpPoint = 0;
			}
		}
		else if (this.m_targetValue == this.m_actScoreQuestData.totalPoint)
		{
			this.m_currentCountState = ScoreEventResult.COUNT_STATE.COUNT_STATE_NORMAL;
		}
		this.CountAnimation(this.m_currentCountValue, this.m_targetValue, false);
	}

	/// <summary>
	/// Runs a value tween on this object whose duration depends only on toValue: 0.001 s per point
	/// up to 1 s, or 0.002 s per point up to 1.8 s for the total. For example, 500 takes 0.5 s (or
	/// 1 s for the total), and a rank count from 1900 to 2000 still takes 1 s.
	/// </summary>
	private void CountAnimation(int fromValue, int toValue, bool isTotalScore = false)
	{
		float time;
		if (isTotalScore)
		{
			time = Mathf.Min((float)toValue * 0.002f, 1.8f);
		}
		else
		{
			time = Mathf.Min((float)toValue * 0.001f, 1f);
		}
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			fromValue,
			"to",
			toValue,
			"time",
			time,
			"onupdate",
			"OnCountAnimationUpdate",
			"onupdatetarget",
			base.gameObject,
			"oncomplete",
			"OnCountAnimationFinish",
			"oncompletetarget",
			base.gameObject
		}));
	}

	/// <summary>
	/// Receives each tween value and writes it to the display of the current state; the rank-point
	/// case also moves the gauge through RefreshTotalPoint.
	/// </summary>
	private void OnCountAnimationUpdate(int _val)
	{
		this.m_isCounting = true;
		switch (this.m_currentState)
		{
		case ScoreEventResult.STATE.STATE_COUNT_SCORE:
		{
			this.m_scorePoint.text = _val + string.Empty;
			this.m_scorePoint.Commit();
			return;
		}
		case ScoreEventResult.STATE.STATE_COUNT_ANSWERTIME_POINT:
		{
			this.m_avgAnswerPoint.text = _val + string.Empty;
			this.m_avgAnswerPoint.Commit();
			return;
		}
		case ScoreEventResult.STATE.STATE_COUNT_RANK_POINT:
		{
			this.RefreshTotalPoint(_val);
			return;
		}
		case ScoreEventResult.STATE.STATE_COUNT_TOTAL_POINT:
		{
			// Reversing puts the ones digit at index 0 to match the sprite order. For 57 with
			// three sprites, sprite 0 shows 7, sprite 1 shows 5 and sprite 2 is hidden, so no
			// leading zeros appear.
			char[] array = _val.ToString().ToCharArray();
			Array.Reverse(array);
			string text = new string(array);
			int length = text.Length;
			for (int i = 0; i < this.m_digit; i++)
			{
				exSpriteAnimation exSpriteAnimation = this.m_totalNumber[i];
				if (i <= length - 1)
				{
					string value = text[i].ToString();
					if (exSpriteAnimation)
					{
						exSpriteAnimation.gameObject.SetActive(true);
						exSpriteAnimation.SetFrame("GuildEventNumber", int.Parse(value));
					}
				}
				else if (exSpriteAnimation)
				{
					exSpriteAnimation.gameObject.SetActive(false);
				}
			}
			return;
		}
		default:
		{
			return;
		}
		}
	}

	/// <summary>
	/// Runs when any count tween completes, and onSkipPressed also calls it directly; it advances
	/// to the next phase by state.
	/// </summary>
	private void OnCountAnimationFinish()
	{
		this.m_isCounting = false;
		switch (this.m_currentState)
		{
		case ScoreEventResult.STATE.STATE_COUNT_SCORE:
			this.m_currentState = ScoreEventResult.STATE.STATE_MOVE_ANSWERTIME_POINT;
			this.MoveAnimation(this.m_avgAnswerRoot, -130f, "OnMoveAnimationFinish");
			return;
		case ScoreEventResult.STATE.STATE_COUNT_ANSWERTIME_POINT:
		{
			// Shows the total area with the total rank icon dropping from scale 3 to 0.9 and
			// spinning two turns over 0.7 s; the rotation's completion calls onFinishedScaleTo.
			this.m_currentState = ScoreEventResult.STATE.STATE_DISPLAY_TOTAL_RANK;
			this.m_totalPointArea.SetActive(true);
			this.m_totalPoint.SetActive(false);
			this.m_totalRank.gameObject.transform.localScale = new Vector3(3f, 3f, 1f);
			this.m_totalRank.gameObject.SetActive(true);
			iTween.ScaleTo(this.m_totalRank.gameObject, iTween.Hash(new object[]
			{
				"scale",
				new Vector3(0.9f, 0.9f, 1f),
				"easetype",
				iTween.EaseType.easeInQuint,
				"time",
				0.7f
			}));
			iTween.RotateAdd(this.m_totalRank.gameObject, iTween.Hash(new object[]
			{
				"z",
				720f,
				"time",
				0.7f,
				"easetype",
				iTween.EaseType.easeOutQuint,
				"oncomplete",
				"onFinishedScaleTo",
				"oncompletetarget",
				base.gameObject
			}));
			return;
		}
		case ScoreEventResult.STATE.STATE_COUNT_TOTAL_POINT:
			// The first entry into the rank count starts from the pre-play total; a nonzero value
			// means counting has already progressed.
			if (this.m_currentCountValue == 0)
			{
				this.m_currentCountValue = this.m_preTotalPoint;
			}
			this.m_currentState = ScoreEventResult.STATE.STATE_COUNT_RANK_POINT;
			this.setNextCountValue();
			return;
		case ScoreEventResult.STATE.STATE_COUNT_RANK_POINT:
		{
			switch (this.m_currentCountState)
			{
			case ScoreEventResult.COUNT_STATE.COUNT_STATE_NORMAL:
				this.checkDialog();
				break;
			case ScoreEventResult.COUNT_STATE.COUNT_STATE_CLASS_UP:
				// Once a threshold is reached, this moves on to the next one before the dialog, so
				// the following segment counts toward it.
				if (this.m_classUpPoint != 0 && this.m_currentCountValue == this.m_classUpPoint)
				{
					if (this.m_actScoreQuestData.classDataList.Count > this.m_classCurrentIdx)
					{
						this.m_classUpPoint = this.m_actScoreQuestData.classDataList[this.m_classCurrentIdx].nextClassPoint;
						this.m_classCurrentIdx++;
					}
					else
					{
						this.m_classUpPoint = 0;
					}
				}
				this.ShowClassUpDialog();
				break;
			}
			return;
		}
		default:
			return;
		}
	}

	/// <summary>
	/// Fetches the next rank icon for the dialog at m_showClassUpDialogCount. On success it fills
	/// the gauge, shows the class message if there is one, plays the icon effect, and swaps the
	/// icon through a squash tween that ends in OnIconSmall. Counting resumes from
	/// FinishShowClassUpDialog.
	/// </summary>
	private void ShowClassUpDialog()
	{
		this.m_allowSkip = false;
		string[] pathArray = new string[]
		{
			this.m_actScoreQuestData.classDataList[this.m_showClassUpDialogCount].nextRankIcon
		};
		NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, delegate(int result, Texture2D[] texList)
		{
			if (result < 0)
			{
				return;
			}
			if (texList.Length > 0)
			{
				this.m_nextRankIcon = texList[0];
				this.m_actScoreQuestData.rankIconTextureList.Add(texList[0]);
				string message = this.m_actScoreQuestData.classDataList[this.m_showClassUpDialogCount].message;
				// The next gauge segment begins at the current points.
				this.m_preCountClassPoint = this.m_currentCountValue;
				this.m_rankGauge.width = this.m_defaultRankGaugewidth;
				this.m_nextPoint.text = "0";
				if (!string.IsNullOrEmpty(message))
				{
					UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, message);
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int dialogResult)
					{
						this.FinishShowClassUpDialog();
					});
				}
				else
				{
					this.FinishShowClassUpDialog();
				}
				this.m_rewardGetGaugeEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_DF_GetItem_ico"));
				this.m_rewardGetGaugeEffect.transform.localScale = new Vector3(2f, 2f, 1f);
				this.m_rewardGetGaugeEffect.transform.parent = this.m_charaIconRenderer.transform.parent;
				this.m_rewardGetGaugeEffect.transform.localPosition = this.m_charaIconRenderer.transform.localPosition;
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
				iTween.ScaleTo(this.m_charaIconRenderer.gameObject, iTween.Hash(new object[]
				{
					"y",
					0f,
					"time",
					0.3f,
					"oncomplete",
					"OnIconSmall",
					"oncompletetarget",
					base.gameObject
				}));
			}
		}, 0, false);
	}

	/// <summary>
	/// Re-enables skipping and shows MAX after the last class entry when no next point exists;
	/// otherwise it empties the gauge for the next segment. It then removes the effect and
	/// continues counting.
	/// </summary>
	private void FinishShowClassUpDialog()
	{
		this.m_allowSkip = true;
		// For example, with two class entries MAX appears when dialog index 1 finishes.
		if (this.m_actScoreQuestData.nextPoint == 0 && this.m_actScoreQuestData.classDataList.Count == this.m_showClassUpDialogCount + 1)
		{
			this.SetMaxInfo();
		}
		else
		{
			this.m_rankGauge.width = 0f;
		}
		if (this.m_rewardGetGaugeEffect != null)
		{
			UnityEngine.Object.Destroy(this.m_rewardGetGaugeEffect);
			this.m_rewardGetGaugeEffect = null;
		}
		this.m_showClassUpDialogCount++;
		this.setNextCountValue();
	}

	/// <summary>
	/// Shows the banner at m_itemGetBannerCnt and plays it; CheckGetItem hides it and moves on.
	/// With no banners left, exit is allowed and the overlay and all-skip button are hidden.
	/// </summary>
	private void UpdateGetItem()
	{
		if (this.m_itemGetBannerList != null && this.m_itemGetBannerCnt < this.m_itemGetBannerList.Count)
		{
			this.m_itemGetBannerList[this.m_itemGetBannerCnt].gameObject.SetActive(true);
			this.m_itemGetBannerList[this.m_itemGetBannerCnt].Play(new Action(this.CheckGetItem));
		}
		else
		{
			this.m_isAllowExit = true;
			this.m_black.SetActive(false);
			this.ActiveAllSkipButton(false);
		}
	}

	private void CheckGetItem()
	{
		this.m_itemGetBannerList[this.m_itemGetBannerCnt].gameObject.SetActive(false);
		this.m_itemGetBannerCnt++;
		this.UpdateGetItem();
	}

	/// <summary>
	/// Midpoint of the icon swap: while the icon is squashed flat the texture changes, then it
	/// grows back to y 1.3.
	/// </summary>
	private void OnIconSmall()
	{
		this.m_charaIconRenderer.material.mainTexture = this.m_nextRankIcon;
		this.m_charaIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		iTween.ScaleTo(this.m_charaIconRenderer.gameObject, iTween.Hash(new object[]
		{
			"y",
			1.3f,
			"time",
			0.3f
		}));
	}

	/// <summary>
	/// End of the rank count: shows the result message if there is one, then enters the banner
	/// phase with the dark overlay and the all-skip button.
	/// </summary>
	private void checkDialog()
	{
		if (!string.IsNullOrEmpty(this.m_actScoreQuestData.resultMessage))
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, this.m_actScoreQuestData.resultMessage);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
			{
				this.m_currentState = ScoreEventResult.STATE.STATE_MOVE_GETITEM;
				this.m_black.SetActive(true);
				this.ActiveAllSkipButton(true);
				this.UpdateGetItem();
			});
		}
		else
		{
			this.m_currentState = ScoreEventResult.STATE.STATE_MOVE_GETITEM;
			this.m_black.SetActive(true);
			this.ActiveAllSkipButton(true);
			this.UpdateGetItem();
		}
	}

	private void ActiveAllSkipButton(bool active)
	{
		this.m_allSkipButton.SetActive(active);
	}

	/// <summary>
	/// Asks for confirmation; a result of 1 ends the banner phase at once, hiding every banner and
	/// allowing exit.
	/// </summary>
	private void OnPressAllSkip()
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, GameString.GetString("SKIP_MENU_HEAD"), GameString.GetString("SKIP_MENU_STR2"));
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			if (result == 1)
			{
				this.m_isAllowExit = true;
				this.m_black.SetActive(false);
				this.ActiveAllSkipButton(false);
				this.AllGetItemPrefabOff();
			}
		});
	}

	/// <summary>
	/// Ignored until the banners finish or are skipped; then hands control back to the result
	/// manager.
	/// </summary>
	private void OnOKPressed(EX2D_Button button)
	{
		if (!this.m_isAllowExit)
		{
			return;
		}
		if (this.m_manager != null)
		{
			this.m_manager.shownScoreDialog();
		}
	}

	/// <summary>
	/// Disposes each loaded opening resource, since this object keeps the dictionary from the
	/// resource load.
	/// </summary>
	private void OnDestroy()
	{
		if (this.m_openingEffectDict != null)
		{
			foreach (ResourceHolder current in this.m_openingEffectDict.Values)
			{
				if (current != null)
				{
					current.Dispose();
				}
			}
			this.m_openingEffectDict.Clear();
			this.m_openingEffectDict = null;
		}
	}

	/// <summary>
	/// Ends the current phase at once: stops its tweens, sets the final position, scale, rotation
	/// or value, and calls the handler the tween would have called, so the state chain continues as
	/// usual. Ignored while m_allowSkip is false.
	/// </summary>
	private void onSkipPressed(EX2D_Button button)
	{
		Vector3 localPosition;
		if (!this.m_allowSkip)
		{
			return;
		}
		switch (this.m_currentState)
		{
		case ScoreEventResult.STATE.STATE_MOVE_SCORE:
			iTween.Stop(this.m_scoreRoot);
			localPosition = this.m_scoreRoot.transform.localPosition;
			this.m_scoreRoot.transform.localPosition = new Vector3(0f, localPosition.y, localPosition.z);
			iTween.Stop(this.m_scoreRank.gameObject);
			this.m_scoreRank.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
			this.m_scoreRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.FinishedRankScaleAnimation();
			break;
		// The area may still be sliding, so the count may not have started; setting the final text
		// and calling OnCountAnimationFinish covers both cases.
		case ScoreEventResult.STATE.STATE_COUNT_SCORE:
			iTween.Stop(this.m_scoreArea);
			this.m_scoreArea.transform.localPosition = Vector3.zero;
			iTween.Stop(base.gameObject);
			{
				int num = this.GetDisplayLimiteValue(this.m_actScoreQuestData.scoreAttackScorePoint, ScoreEventResult.VALUE_TYPE.VALUE_TYPE_SCORE_POINT);
				this.m_scorePoint.text = num.ToString();
				this.m_scorePoint.Commit();
				this.OnCountAnimationFinish();
			}
			break;
		case ScoreEventResult.STATE.STATE_MOVE_ANSWERTIME_POINT:
			iTween.Stop(this.m_avgAnswerRoot);
			localPosition = this.m_avgAnswerRoot.transform.localPosition;
			this.m_avgAnswerRoot.transform.localPosition = new Vector3(-130f, localPosition.y, localPosition.z);
			iTween.Stop(this.m_avgAnswerRank.gameObject);
			this.m_avgAnswerRank.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
			this.m_avgAnswerRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.FinishedRankScaleAnimation();
			break;
		case ScoreEventResult.STATE.STATE_COUNT_ANSWERTIME_POINT:
			iTween.Stop(this.m_avgAnswerArea);
			this.m_avgAnswerArea.transform.localPosition = Vector3.zero;
			iTween.Stop(base.gameObject);
			{
				int num2 = this.GetDisplayLimiteValue(this.m_actScoreQuestData.avgAnswerTimePoint, ScoreEventResult.VALUE_TYPE.VALUE_TYPE_SCORE_POINT);
				this.m_avgAnswerPoint.text = num2.ToString();
				this.m_avgAnswerPoint.Commit();
				this.OnCountAnimationFinish();
			}
			break;
		case ScoreEventResult.STATE.STATE_DISPLAY_TOTAL_RANK:
			iTween.Stop(this.m_totalRank.gameObject);
			this.m_totalRank.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
			this.m_totalRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
			this.onFinishedScaleTo();
			break;
		case ScoreEventResult.STATE.STATE_COUNT_TOTAL_POINT:
			// Writes the capped gained points into the digit sprites the same way
			// OnCountAnimationUpdate does.
			iTween.Stop(base.gameObject);
			{
				int num3 = this.GetDisplayLimiteValue(this.m_actScoreQuestData.getPoint, ScoreEventResult.VALUE_TYPE.VALUE_TYPE_TOTAL_POINT);
				char[] array = num3.ToString().ToCharArray();
				Array.Reverse(array);
				string text = new string(array);
				int length = text.Length;
				for (int i = 0; i < this.m_digit; i++)
				{
					exSpriteAnimation exSpriteAnimation = this.m_totalNumber[i];
					if (i <= length - 1)
					{
						string value = text[i].ToString();
						if (exSpriteAnimation)
						{
							exSpriteAnimation.gameObject.SetActive(true);
							exSpriteAnimation.SetFrame("GuildEventNumber", int.Parse(value));
						}
					}
					else if (exSpriteAnimation)
					{
						exSpriteAnimation.gameObject.SetActive(false);
					}
				}
				this.OnCountAnimationFinish();
			}
			break;
		// Acts only while a count tween runs; the label and gauge jump to the segment target.
		case ScoreEventResult.STATE.STATE_COUNT_RANK_POINT:
			if (this.m_isCounting)
			{
				iTween.Stop(base.gameObject);
				this.RefreshTotalPoint(this.m_targetValue);
				this.OnCountAnimationFinish();
			}
			break;
		// In the banner phase only the current banner receives Skip.
		case ScoreEventResult.STATE.STATE_MOVE_GETITEM:
			this.SkipGetItem();
			break;
		}
	}

	private void SkipGetItem()
	{
		if (this.m_itemGetBannerList != null && this.m_itemGetBannerCnt < this.m_itemGetBannerList.Count)
		{
			this.m_itemGetBannerList[this.m_itemGetBannerCnt].Skip();
		}
	}

	private void AllGetItemPrefabOff()
	{
		if (this.m_itemGetBannerList != null)
		{
			for (int i = 0; i < this.m_itemGetBannerList.Count; i++)
			{
				this.m_itemGetBannerList[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Only after exit is allowed: opens the retry dialog under this object at z -200 and sends its
	/// request.
	/// </summary>
	private void OnRetryButtonPressed(EX2D_Button button)
	{
		if (!this.m_isAllowExit)
		{
			return;
		}
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
		RetryDialog component = gameObject.GetComponent<RetryDialog>();
		gameObject.transform.parent = base.gameObject.transform;
		gameObject.transform.localPosition = new Vector3(0f, 0f, -200f);
		component.Request();
	}

	/// <summary>
	/// Sets the rank-point label and, while a goal exists, the gauge and remaining points. The
	/// gauge shows the share of the current segment reached: segment 1000→2000 at 1500 gives
	/// (1500−1000)/(2000−1000), half the default width. With no next point and no threshold, only
	/// the label changes.
	/// </summary>
	private void RefreshTotalPoint(int value)
	{
		this.m_currentCountValue = value;
		this.m_totalRankPoint.text = this.m_currentCountValue + string.Empty;
		if (this.m_actScoreQuestData.nextPoint != 0)
		{
			int num;
			if (this.m_classUpPoint != 0)
			{
				num = this.m_classUpPoint - this.m_currentCountValue;
				this.m_rankGauge.width = this.m_defaultRankGaugewidth * ((value - this.m_preCountClassPoint) / ((float)this.m_classUpPoint - (float)this.m_preCountClassPoint));
			}
			else
			{
				num = this.m_actScoreQuestData.nextPoint - this.m_currentCountValue;
				this.m_rankGauge.width = this.m_defaultRankGaugewidth * ((value - this.m_preCountClassPoint) / ((float)this.m_actScoreQuestData.nextPoint - (float)this.m_preCountClassPoint));
			}
			this.m_nextPoint.text = num.ToString();
		}
		else if (this.m_actScoreQuestData.nextPoint == 0 && this.m_classUpPoint != 0)
		{
			this.m_rankGauge.width = this.m_defaultRankGaugewidth * ((value - this.m_preCountClassPoint) / ((float)this.m_classUpPoint - (float)this.m_preCountClassPoint));
			this.m_nextPoint.text = (this.m_classUpPoint - this.m_currentCountValue).ToString();
		}
	}

	/// <summary>
	/// Hides the remaining-points number and labels the row MAX.
	/// </summary>
	private void SetMaxInfo()
	{
		this.m_nextPoint.gameObject.SetActive(false);
		this.m_nextPointLabel.text = "MAX";
		this.m_nextPoint.Commit();
	}

	/// <summary>
	/// Caps every listed value type at DISPLAYPOINT, e.g. 123456 shows as 99999; any other type
	/// gives 0.
	/// </summary>
	private int GetDisplayLimiteValue(int value, ScoreEventResult.VALUE_TYPE type)
	{
		switch (type)
		{
		case ScoreEventResult.VALUE_TYPE.VALUE_TYPE_SCORE_COUNT:
		case ScoreEventResult.VALUE_TYPE.VALUE_TYPE_SCORE_POINT:
		case ScoreEventResult.VALUE_TYPE.VALUE_TYPE_AVG_POINT:
		case ScoreEventResult.VALUE_TYPE.VALUE_TYPE_TOTAL_POINT:
			if (value > ScoreEventResult.DISPLAYPOINT)
			{
				return ScoreEventResult.DISPLAYPOINT;
			}
			return value;
		default:
			return 0;
		}
	}
}
