/*
 * Runs the result screen for a point-reward event quest. SetupInfo downloads the reward card
 * images and spawns the cards. It then loads the event icon and grade textures, may instantiate a
 * background from an asset bundle, and fades in to prepareShowPanel. From there, each iTween
 * completion callback moves currentState forward and starts the next step: the panel opens, the
 * point value slides in, the rank spins in, the cards appear and an optional message dialog shows.
 * OnSkipPressed ends the running step, OK and Retry act only once isAllowExit is set, and
 * OnDestroy frees the downloaded textures and disposes the loaded resources.
 */
using System.Collections.Generic;
using ExtensionMethods;
using ExTables;
using UnityEngine;

public class PointRewardEventResult : MonoBehaviour
{
	/// <summary>
	/// Records which animation step is running so OnSkipPressed can finish it; only MOVE_CLEAR_TURN
	/// through SHOW_REWARD_CARD have skip handling.
	/// </summary>
	private enum STATE
	{
		INIT,
		PREPARE,
		START,
		ANIMATIION,
		MOVE_CLEAR_TURN,
		DISPLAY_CLEAR_TURN,
		DISPLAY_RANK,
		SHOW_REWARD_CARD,
		SHOW_RESULT_DIALOG
	}

	[SerializeField]
	private GameObject m_bg;

	[SerializeField]
	private GameObject m_root;

	[SerializeField]
	private Renderer m_battleRank;

	[SerializeField]
	private Renderer m_mahoujin;

	[SerializeField]
	private Renderer m_eventIconRenderer;

	[SerializeField]
	private GameObject m_rewardCardRoot;

	[SerializeField]
	private GameObject m_overKillPointParent;

	[SerializeField]
	private GameObject m_overKillPoint;

	[SerializeField]
	private exSpriteFont m_overKillPointFont;

	[SerializeField]
	private exSprite m_windowBottom;

	[SerializeField]
	private GameObject m_buttomOK;

	[SerializeField]
	private GameObject m_buttomRetry;

	[SerializeField]
	private GameObject m_animationRoot;

	private const string REWARD_CARD = "Prefabs/Result/RewardCard";

	private const string PREFIX_LOC = "LOC_";

	/// <summary>
	/// Upper limit for the displayed over-kill point, so 12345678 is shown as 9999999.
	/// </summary>
	private const float MAX_SCORE = 9999999f;

	private const string BACKGROUND = "Background";

	private Dictionary<string, ResourceHolder> m_OpeningEffectDict;

	private STATE currentState;

	private ResultManager m_manager;

	private Texture2D[] m_rewardTexList;

	private Texture2D[] m_uiTexList;

	private ActScoreQuestData m_actScoreQuestData;

	private RewardCard[] m_rewardCardArray;

	/// <summary>
	/// Set only by CheckDialog, directly or when its message dialog closes; OK and Retry do nothing
	/// until then.
	/// </summary>
	private bool isAllowExit;

	/// <summary>
	/// Becomes true in onShownResultPanel, so skip presses during the opening scale-in are ignored.
	/// </summary>
	private bool m_allowSkip;

	private GameObject m_codeInstantiatedPrefab;

	/// <summary>
	/// Reparents targetObj and resets it to the parent's origin at depth zOrder with unit scale.
	/// </summary>
	private void AddChild(GameObject targetObj, float zOrder, GameObject parentObj)
	{
		Transform transform = targetObj.transform;
		transform.parent = parentObj.transform;
		transform.localPosition = new Vector3(0f, 0f, zOrder);
		transform.localScale = Vector3.one;
	}

	public void SetupInfo(ResultManager manager)
	{
		m_manager = manager;
		m_actScoreQuestData = GameManager.GetInstance().GetActScoreQuestData();
		m_rewardCardRoot.SetActive(true);
		QuestRetryData currentQuestRetryData = GameManager.GetInstance().GetCurrentQuestRetryData();
		// Retry is allowed only when retry data exists, canAgain is set, CanAgainLimitType(8)
		// passes and the quest is not coop 2P.
		bool flag = false;
		if (currentQuestRetryData != null)
		{
			flag = currentQuestRetryData.canAgain && currentQuestRetryData.CanAgainLimitType(8);
		}
		if (GameManager.GetInstance().IsCoop2P())
		{
			flag = false;
		}
		// The retry button is grayed out in PVN mode, when retryStatus is not 1, when a
		// stage-clear talk text exists, or when retry is not allowed.
		if (GameManager.GetInstance().GetQuestMode() == GameManager.QUEST_MODE.PVN || PlayersStatus.GetInstance().retryStatus != 1 || !string.IsNullOrEmpty(GameManager.GetInstance().GetStageClearTalkText()) || !flag)
		{
			EX2D_Button component = m_buttomRetry.GetComponent<EX2D_Button>();
			if (component != null)
			{
				Utils.SetButtonEnableWithGrayScale(component);
			}
		}
		List<ActScoreQuestItemData> itemDataList = m_actScoreQuestData.itemDataList;
		// Holds paths only for items with a small image, in item order, so downloaded textures
		// match the items that have one.
		List<string> list = new List<string>();
		if (itemDataList.Count > 0)
		{
			using (List<ActScoreQuestItemData>.Enumerator enumerator = itemDataList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ActScoreQuestItemData current = enumerator.Current;
					if (!string.IsNullOrEmpty(current.cardData.smallImg))
					{
						list.Add(Cards.GetImagePath(current.cardData.smallImg));
					}
				}
			}
		}
		if (list != null && list.Count > 0)
		{
			// The cards are built and the chain continues only on a non-negative result.
			NetworkRequestManager.GetInstance().requestImagesByPath(list, delegate(int result1, Texture2D[] rewardTex)
			{
				if (result1 >= 0)
				{
					Object original = Resources.Load(REWARD_CARD);
					// x starts at -50 and gains 85 per card, so card 0 sits at 35 and card 4 at
					// 375. At i == 5, x is reset to 35 and y drops by 65, which starts a second
					// row.
					Vector3 localPosition = new Vector3(-50f, 0f, -10f);
					m_rewardCardArray = new RewardCard[itemDataList.Count];
					int texIndex = 0;
					for (int i = 0; i < itemDataList.Count; i++)
					{
						CardData cardData = itemDataList[i].cardData;
						// Stops at the first item with no card data.
						if (cardData == null)
						{
							break;
						}
						localPosition.x += 85f;
						if (i == 5)
						{
							localPosition.x = 35f;
							localPosition.y -= 65f;
						}
						m_rewardCardArray[i] = ((GameObject)Object.Instantiate(original)).GetComponent<RewardCard>();
						m_rewardCardArray[i].IsTreasure = false;
						// texIndex advances only for items with a small image, so with items [img,
						// none, img] the third card gets rewardTex[1].
						cardData.smallTexture = string.IsNullOrEmpty(cardData.smallImg) ? null : rewardTex[texIndex++];
						m_rewardCardArray[i].SetCardData(cardData);
						m_rewardCardArray[i].transform.parent = m_rewardCardRoot.transform;
						m_rewardCardArray[i].transform.localPosition = localPosition;
						m_rewardCardArray[i].transform.localScale = Vector3.one;
						m_rewardTexList = rewardTex;
					}
					OnCompleteRequestItemImage();
				}
			});
		}
		else
		{
			OnCompleteRequestItemImage();
		}
		// Fades in at once, before any image callback has returned; the later fades pass
		// prepareShowPanel as the completion callback.
		FaderManager.GetInstance().FadeIn_Master();
	}

	private void OnCompleteRequestItemImage()
	{
		// Fixed order: index 0 is the event icon and index 1 is the clear grade, as read below.
		List<string> file_names = new List<string>
		{
			m_actScoreQuestData.topIconImg,
			m_actScoreQuestData.clearTurnGrade
		};
		NetworkRequestManager.GetInstance().requestImagesByPath(file_names, delegate(int result, Texture2D[] texList)
		{
			if (result < 0)
			{
				// A failed download shows a network error dialog whose OK moves to the FATAL
				// scene.
				DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate
				{
					GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				});
			}
			else
			{
				// With an empty result the textures are left unset, but the flow still goes on.
				if (texList.Length > 0)
				{
					m_eventIconRenderer.material.mainTexture = (m_actScoreQuestData.topIconTexture = texList[0]);
					m_eventIconRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
					// Sizes the icon quad from its texture at 100 pixels per unit, so a 256x128
					// icon gives a 2.56 x 1.28 scale.
					float x = (float)m_actScoreQuestData.topIconTexture.width / 100f;
					float y = (float)m_actScoreQuestData.topIconTexture.height / 100f;
					m_eventIconRenderer.transform.localScale = new Vector3(x, y, 1f);
					m_battleRank.material.mainTexture = (m_actScoreQuestData.clearGradeTexture = texList[1]);
					m_battleRank.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
					m_uiTexList = texList;
				}
				DownOpeningAssetBundle();
			}
		});
	}

	private void DownOpeningAssetBundle()
	{
		// Without valid bundle data, the default background m_bg is shown and the panel sequence
		// starts after the fade.
		if (!m_actScoreQuestData.isHighQuizBundleValidateData())
		{
			m_bg.SetActive(true);
			FaderManager.GetInstance().FadeIn_Master(prepareShowPanel);
			return;
		}
		List<LoadCommand> list = new List<LoadCommand>();
		if (!string.IsNullOrEmpty(m_actScoreQuestData.iconAssetBundleName))
		{
			// The "uip_" prefix must match the key SetBackGround looks up in the loaded
			// dictionary.
			string filename = "uip_" + m_actScoreQuestData.iconAssetBundleName;
			list.Add(new LoadCommand(filename, m_actScoreQuestData.iconAssetBundleVer));
		}
		ResourceManager.GetInstance().Load(list, delegate(Dictionary<string, ResourceHolder> loadedResourceList)
		{
			// Every branch ends in FadeIn_Master(prepareShowPanel). Only a non-empty result tries
			// the bundle background, and SetBackGround turns m_bg back on if it fails.
			if (loadedResourceList != null)
			{
				m_OpeningEffectDict = loadedResourceList;
				m_bg.SetActive(false);
				if (loadedResourceList.Count > 0)
				{
					SetBackGround();
					FaderManager.GetInstance().FadeIn_Master(prepareShowPanel);
				}
				else
				{
					m_bg.SetActive(true);
					FaderManager.GetInstance().FadeIn_Master(prepareShowPanel);
				}
			}
			else
			{
				m_bg.SetActive(true);
				FaderManager.GetInstance().FadeIn_Master(prepareShowPanel);
			}
		});
	}

	private void SetBackGround()
	{
		string key = "uip_" + m_actScoreQuestData.iconAssetBundleName;
		ResourceHolder value;
		// If the key is missing, m_codeInstantiatedPrefab stays as it was and the null check below
		// falls back to m_bg.
		if (m_OpeningEffectDict.TryGetValue(key, out value))
		{
			if (value == null)
			{
				m_bg.SetActive(true);
				return;
			}
			m_codeInstantiatedPrefab = (GameObject)Object.Instantiate(value.Resource);
		}
		if (m_codeInstantiatedPrefab != null)
		{
			// Only the "Background" child is moved under this object; the rest of the instantiated
			// prefab stays where it was created.
			GameObject gameObject = m_codeInstantiatedPrefab.transform.FindChild(BACKGROUND).gameObject;
			AddChild(gameObject, 0f, base.gameObject);
			gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 0f);
		}
		else
		{
			m_bg.SetActive(true);
		}
	}

	private void prepareShowPanel()
	{
		currentState = STATE.PREPARE;
		// F0 rounds to a whole number, so 1234.6 is displayed as "1235".
		float num = (m_actScoreQuestData.overKillPoint > MAX_SCORE) ? MAX_SCORE : m_actScoreQuestData.overKillPoint;
		m_overKillPointFont.text = num.ToString("F0");
		m_overKillPointFont.Commit();
		// Sets the start pose: the point group is off to the right at x 500, and the rank and
		// point are at 3x so later tweens shrink them into place.
		m_overKillPointParent.transform.localPosition = new Vector3(500f, 0f, 0f);
		m_battleRank.transform.localScale = new Vector3(3f, 3f, 1f);
		m_overKillPoint.transform.localScale = new Vector3(3f, 3f, 1f);
		// iTween calls oncomplete methods by name on oncompletetarget, so renaming any callback
		// method here or below breaks the chain.
		iTween.ScaleTo(m_animationRoot, iTween.Hash("y", 0f, "time", 0.4f, "oncomplete", "onFinishedAnimationRootScaleTo", "oncompletetarget", base.gameObject));
	}

	private void onFinishedAnimationRootScaleTo()
	{
		m_animationRoot.SetActive(false);
		showResultPanel();
	}

	private void showResultPanel()
	{
		currentState = STATE.START;
		iTween.ScaleTo(m_root, iTween.Hash("y", 1f, "time", 0.4f, "oncomplete", "onShownResultPanel", "oncompletetarget", base.gameObject));
	}

	private void onShownResultPanel()
	{
		m_allowSkip = true;
		currentState = STATE.MOVE_CLEAR_TURN;
		// Slides the point group from x 500 to 0 after a 0.2 s delay.
		iTween.MoveTo(m_overKillPointParent, iTween.Hash("x", 0f, "time", 0.5f, "delay", 0.2, "oncomplete", "onMovedTurnRoot", "oncompletetarget", base.gameObject));
		SoundManager.GetInstance().PlaySE(SoundManager.SE.UI_Move);
	}

	/// <summary>
	/// The Finish methods stop the tween, snap to its end values and call the same callback the
	/// tween would have called, so the chain continues from there.
	/// </summary>
	private void FinishMoveTurnRoot()
	{
		iTween.Stop(m_overKillPointParent);
		m_overKillPointParent.transform.localPosition = Vector3.zero;
		onMovedTurnRoot();
	}

	private void onMovedTurnRoot()
	{
		currentState = STATE.DISPLAY_CLEAR_TURN;
		m_overKillPoint.SetActive(true);
		iTween.ScaleTo(m_overKillPoint.gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1.1f), "easetype", iTween.EaseType.easeInQuint, "time", (float)0.3, "oncomplete", "onFinishedTurnScaleTo", "oncompletetarget", base.gameObject));
	}

	private void FinishClearTurnScale()
	{
		iTween.Stop(m_overKillPoint);
		m_overKillPoint.transform.localScale = Vector3.one;
		m_overKillPoint.transform.localRotation = Quaternion.Euler(Vector3.zero);
		onFinishedTurnScaleTo();
	}

	private void onFinishedTurnScaleTo()
	{
		SoundManager.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
		currentState = STATE.DISPLAY_RANK;
		m_battleRank.gameObject.SetActive(true);
		// The rank shrinks from 3x to 1x while spinning.
		RunScaleAnimation(m_battleRank.gameObject, "onFinishedRankScaleTo");
	}

	private void FinishRankScale()
	{
		iTween.Stop(m_battleRank.gameObject);
		m_battleRank.gameObject.transform.localScale = Vector3.one;
		m_battleRank.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		onFinishedRankScaleTo();
	}

	private void RunScaleAnimation(GameObject target, string callback)
	{
		// Scale and rotation run in parallel for 0.7 s; only the rotation carries the callback, so
		// the next step starts when both end.
		iTween.ScaleTo(target, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "easetype", iTween.EaseType.easeInQuint, "time", (float)0.7));
		iTween.RotateAdd(target, iTween.Hash("z", 720f, "time", (float)0.7, "easetype", iTween.EaseType.easeOutQuint, "oncomplete", callback, "oncompletetarget", base.gameObject));
	}

	private void onFinishedRankScaleTo()
	{
		SoundManager.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
		currentState = STATE.SHOW_REWARD_CARD;
		StartShowRewordCard();
	}

	private void StartShowRewordCard()
	{
		if (m_rewardCardArray != null)
		{
			for (int i = 0; i < m_rewardCardArray.Length; i++)
			{
				// Staggers the card animations by 0.2 s per index, so card 3 starts after 0.6 s.
				m_rewardCardArray[i].SetAnim((float)((double)i * 0.2));
			}
		}
		// CheckDialog runs right after the card animations are started, not after they end.
		CheckDialog();
	}

	private void FinishShowRewordCard()
	{
		if (m_rewardCardArray != null)
		{
			for (int i = 0; i < m_rewardCardArray.Length; i++)
			{
				m_rewardCardArray[i].SetFix();
			}
		}
		CheckDialog();
	}

	private void CheckDialog()
	{
		currentState = STATE.SHOW_RESULT_DIALOG;
		if (!string.IsNullOrEmpty(m_actScoreQuestData.resultMessage))
		{
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, m_actScoreQuestData.resultMessage);
			DialogManager.GetInstance().SetAutoDestroy(true);
			// Exit is allowed only after the message dialog has finished closing.
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
			{
				isAllowExit = true;
			});
			SoundManager.GetInstance().PlaySE(SoundManager.SE.ItemGet2);
		}
		else
		{
			isAllowExit = true;
		}
	}

	private void OnOKPressed(EX2D_Button button)
	{
		if (!isAllowExit)
		{
			return;
		}
		if (m_manager != null)
		{
			m_manager.shownScoreDialog();
		}
	}

	private void OnRetryButtonPressed(EX2D_Button button)
	{
		if (isAllowExit)
		{
			// Places the retry dialog under this object at z -200, in front of the result panel.
			GameObject gameObject = (GameObject)Object.Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
			RetryDialog component = gameObject.GetComponent<RetryDialog>();
			gameObject.transform.parent = base.gameObject.transform;
			gameObject.transform.localPosition = new Vector3(0f, 0f, -200f);
			component.Request();
		}
	}

	private void OnSkipPressed(EX2D_Button button)
	{
		if (m_allowSkip)
		{
			// Any state outside these four ignores the skip.
			switch (currentState)
			{
			case STATE.MOVE_CLEAR_TURN:
				FinishMoveTurnRoot();
				break;
			case STATE.DISPLAY_CLEAR_TURN:
				FinishClearTurnScale();
				break;
			case STATE.DISPLAY_RANK:
				FinishRankScale();
				break;
			case STATE.SHOW_REWARD_CARD:
				FinishShowRewordCard();
				break;
			}
		}
	}

	private void OnDestroy()
	{
		// The texture arrays stay null if no images were downloaded.
		Utils.DestroyTexture(ref m_rewardTexList);
		Utils.DestroyTexture(ref m_uiTexList);
		if (m_OpeningEffectDict != null)
		{
			// Disposes each loaded resource holder, then drops the dictionary.
			foreach (ResourceHolder value in m_OpeningEffectDict.Values)
			{
				if (value != null)
				{
					value.Dispose();
				}
			}
			m_OpeningEffectDict.Clear();
			m_OpeningEffectDict = null;
		}
	}
}
