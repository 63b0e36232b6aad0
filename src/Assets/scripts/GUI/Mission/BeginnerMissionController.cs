/*
 * Runs a beginner-mission panel. Initialize blocks input and then chains three asynchronous loads
 * on the BeginnerMissionManager on the same GameObject: mission data, then textures, then assets.
 * The window opens only after all three succeed, and a failed step shows a yes/no network error
 * dialog where yes retries that step and no closes. Reward requests go through
 * NetworkRequestManager and show a result dialog, and closing that dialog reloads the mission
 * data, which runs the whole chain again. Close and OnDestroy share m_closeAction and clear it
 * after calling it, so the caller's callback runs at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeginnerMissionController : MonoBehaviour
{
	/// <summary>
	/// Caller's end callback from Initialize. It is nulled right after it is invoked, so Close and
	/// OnDestroy cannot both fire it.
	/// </summary>
	private Action m_closeAction;
	private BeginnerMissionManager m_beginnerMissionManager;
	private BeginnerMissionWindow m_beginnerMissionWindow;
	/// <summary>
	/// Its active state is the input block that SetInputBlock toggles.
	/// </summary>
	[SerializeField]
	private GameObject m_shadow;
	[SerializeField]
	private GameObject m_windowObj;
	[SerializeField]
	private Renderer m_headerImage;
	[SerializeField]
	private Renderer m_compRewardTitleImage;
	[SerializeField]
	private Renderer m_pageFooterImage;
	/// <summary>
	/// Object passed to Initialize and destroyed by Close.
	/// </summary>
	private GameObject m_missionRootObj;
	/// <summary>
	/// m_jumpAreaId, m_jumpWorldId and m_SceneState hold a pending scene jump between
	/// OnPressedDestinationButton and DelegateAreaDataList, and they are reused when the area-data
	/// request is retried.
	/// </summary>
	private int m_jumpAreaId;
	private int m_jumpWorldId;
	private GameManager.SceneState m_SceneState = GameManager.SceneState.WORLD;
	/// <summary>
	/// -1 until a per-mission reward succeeds; after that it holds that mission's list index.
	/// </summary>
	private int m_stampEffectPlayIndex = -1;

	public int GetStampEffectPlayIndex()
	{
		return m_stampEffectPlayIndex;
	}

	public void SetStampEffectPlayIndex(int index)
	{
		m_stampEffectPlayIndex = index;
	}

	public void Initialize(Action OnEnd, GameObject missionMngObj)
	{
		// Registers this panel with DialogManager. Close removes the registration again.
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(base.gameObject);
		}
		m_closeAction = OnEnd;
		m_beginnerMissionManager = base.gameObject.GetComponent<BeginnerMissionManager>();
		m_beginnerMissionWindow = m_windowObj.GetComponent<BeginnerMissionWindow>();
		m_missionRootObj = missionMngObj;
		// If either component is missing, Close runs before Initialize returns, so OnEnd fires
		// synchronously.
		if (m_beginnerMissionManager == null || m_beginnerMissionWindow == null)
		{
			Close();
		}
		else
		{
			// Input stays blocked through all three load steps and is released only in Open.
			SetInputBlock(true);
			m_beginnerMissionManager.RequestBeginnerMissionData(OnFinishedGetMissionData);
		}
	}

	private void OnFinishedGetMissionData(BeginnerMissionManager.GET_DATA_RESULT result)
	{
		// In this load chain, only RESULT_NO closes. Any other dialog result retries the same
		// request with the same callback.
		if (result == BeginnerMissionManager.GET_DATA_RESULT.FAILED)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, -50002, delegate(int _result)
			{
				if (_result == DialogManager.RESULT_NO)
				{
					Close();
				}
				else
				{
					m_beginnerMissionManager.RequestBeginnerMissionData(OnFinishedGetMissionData);
				}
			});
			return;
		}
		BeginnerMissionData missionData = m_beginnerMissionManager.GetMissionData();
		List<BeginnerMissionItemData> missionDataList = m_beginnerMissionManager.GetMissionDataList();
		// Missing data or an empty item list closes the panel silently, with no error dialog.
		if (missionData == null || missionDataList == null || missionDataList.Count <= 0)
		{
			Close();
		}
		else
		{
			m_beginnerMissionManager.SetMissionItemDataList(missionDataList);
			// Step two of the chain. Its callback starts the asset download, and that callback
			// opens the window.
			m_beginnerMissionManager.DownloadBeginnerMissionTexture(OnFinishedDownloadMissionTexture);
		}
	}

	private void OnFinishedDownloadMissionTexture(BeginnerMissionManager.DOWNLOAD_RESULT result)
	{
		if (result == BeginnerMissionManager.DOWNLOAD_RESULT.FAILED)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, -50002, delegate(int _result)
			{
				if (_result == DialogManager.RESULT_NO)
				{
					Close();
				}
				else
				{
					m_beginnerMissionManager.DownloadBeginnerMissionTexture(OnFinishedDownloadMissionTexture);
				}
			});
		}
		else
		{
			m_beginnerMissionManager.DownloadBeginnerMissionAsset(OnFinishedDownloadBeginnerMissionAsset);
		}
	}

	private void OnFinishedDownloadBeginnerMissionAsset(BeginnerMissionManager.DOWNLOAD_RESULT result)
	{
		if (result == BeginnerMissionManager.DOWNLOAD_RESULT.FAILED)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, -50002, delegate(int _result)
			{
				if (_result == DialogManager.RESULT_NO)
				{
					Close();
				}
				else
				{
					m_beginnerMissionManager.DownloadBeginnerMissionAsset(OnFinishedDownloadBeginnerMissionAsset);
				}
			});
		}
		else
		{
			Open();
		}
	}

	private void Open()
	{
		// Reached only after data, textures and assets have all loaded, so the texture lookups
		// below read what the manager downloaded.
		BeginnerMissionData missionData = m_beginnerMissionManager.GetMissionData();
		m_beginnerMissionWindow.Init(missionData, base.gameObject);
		// SetImageRenderer hides a renderer whose image name is null or empty instead of leaving a
		// stale texture on it.
		SetImageRenderer(m_headerImage, missionData.GetHeaderImageName());
		SetImageRenderer(m_compRewardTitleImage, missionData.GetCompRewardTitleImgName());
		SetImageRenderer(m_pageFooterImage, missionData.GetPageFooterImageName());
		SetInputBlock(false);
		EX2D_GUIController instance = EL_Singleton<EX2D_GUIController>.GetInstance();
		if (instance != null)
		{
			instance.SetEnableBackButton(true);
		}
	}

	private void Close()
	{
		// Called first so the caller is notified even if later cleanup throws. The null reset
		// stops OnDestroy from calling it again.
		if (m_closeAction != null)
		{
			m_closeAction();
			m_closeAction = null;
		}
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().RemoveExtensionDialog(base.gameObject);
		}
		// Cancels pending path-based image requests, such as the tips image requested for a detail
		// dialog.
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		if (m_missionRootObj != null)
		{
			UnityEngine.Object.Destroy(m_missionRootObj);
			m_missionRootObj = null;
		}
	}

	private void SetImageRenderer(Renderer targetRenderer, string imageName, bool isSacle = true)
	{
		// A null renderer is ignored. An empty name deactivates the renderer's GameObject;
		// otherwise the texture comes from the manager's cache and isSacle is passed on unchanged.
		if (!(targetRenderer == null))
		{
			if (string.IsNullOrEmpty(imageName))
			{
				targetRenderer.gameObject.SetActive(false);
				return;
			}
			Texture2D textureByImageName = GetTextureByImageName(imageName);
			Utils.SetRendererMainTexture(targetRenderer, textureByImageName, isSacle);
		}
	}

	public Texture2D GetTextureByImageName(string imageName)
	{
		return m_beginnerMissionManager.GetTextureByImageName(imageName);
	}

	public List<BeginnerMissionRewardData> GetMissionRewardDataList()
	{
		return m_beginnerMissionManager.GetMissionRewardDataList();
	}

	public List<BeginnerMissionItemData> GetMissionDataList()
	{
		return m_beginnerMissionManager.GetMissionDataList();
	}

	/// <summary>
	/// Button handler. It goes through the same Close path as a declined retry.
	/// </summary>
	private void OnPressedCloseButton(EX2D_Button button)
	{
		Close();
	}

	public void StartRequestGetReward(BeginnerMissionRewardData missionData, int listIndex)
	{
		SetInputBlock(true);
		// The third callback argument is not used.
		NetworkRequestManager.GetInstance().requestMissionGetReward(missionData.missionID, delegate(int result, int resultStatus, bool hoge)
		{
			SetInputBlock(false);
			if (result < 0)
			{
				// In the reward flows the test is reversed compared with the load chain: only
				// RESULT_YES retries, and every other result closes the panel.
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
				{
					if (_result == DialogManager.RESULT_YES)
					{
						StartRequestGetReward(missionData, listIndex);
					}
					else
					{
						Close();
					}
				});
			}
			else
			{
				string header = null;
				string message = string.Empty;
				// Fills the header and message. The header stays null for failure statuses.
				SetGetRewardDialogText((MissionManager.RewardResultStatus)resultStatus, out header, out message);
				bool flag = false;
				// Only SUCCESS_BOX and SUCCESS_DIRECTLY record listIndex for the stamp effect and
				// request the reward effect. For example, FAILED_FULLOFCARDS shows the full-cards
				// message with no header and no effect.
				switch ((MissionManager.RewardResultStatus)resultStatus)
				{
				case MissionManager.RewardResultStatus.SUCCESS_BOX:
				case MissionManager.RewardResultStatus.SUCCESS_DIRECTLY:
					flag = true;
					m_stampEffectPlayIndex = listIndex;
					break;
				default:
					flag = false;
					break;
				}
				StartCoroutine(ShowGetRewardResultDialog(header, message, flag));
			}
		});
	}

	private void SetGetRewardDialogText(MissionManager.RewardResultStatus resultStatus, out string header, out string message)
	{
		header = null;
		MissionManager.RewardResultStatus rewardResultStatus = resultStatus;
		switch (rewardResultStatus)
		{
		case MissionManager.RewardResultStatus.FAILED_OVERDUE:
			message = GameString.GetString("MISSION_GET_FAILED_EXPIRE");
			break;
		case MissionManager.RewardResultStatus.FAILED_FULLOFCARDS:
			message = GameString.GetString("MISSION_GET_FAILED_FULL_CARDS");
			break;
		case MissionManager.RewardResultStatus.SUCCESS_DIRECTLY:
			header = GameString.GetString("MISSION_CLEAR_DIALOG_TITLE");
			message = GameString.GetString("MISSION_CLEAR_DIALOG_MESSAGE_DIRECT");
			break;
		case MissionManager.RewardResultStatus.SUCCESS_BOX:
			header = GameString.GetString("MISSION_CLEAR_DIALOG_TITLE");
			message = GameString.GetString("MISSION_CLEAR_DIALOG_MESSAGE");
			break;
		// Any status not listed above falls back to the expiry message.
		default:
			message = GameString.GetString("MISSION_GET_FAILED_EXPIRE");
			break;
		}
	}

	public void StartRequestGetCompleteReward()
	{
		SetInputBlock(true);
		// Here the server supplies the header and message, and every successful response plays the
		// reward effect.
		NetworkRequestManager.GetInstance().RequestBeginnerMissionCompRewardData(delegate(int result, string header, string message)
		{
			SetInputBlock(false);
			if (result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
				{
					if (_result == DialogManager.RESULT_YES)
					{
						StartRequestGetCompleteReward();
					}
					else
					{
						Close();
					}
				});
			}
			else
			{
				StartCoroutine(ShowGetRewardResultDialog(header, message, true));
			}
		});
	}

	private IEnumerator ShowGetRewardResultDialog(string header, string message, bool isNeedRewardEffect)
	{
		// Polls once per frame until DialogManager reports no current dialog, so the result dialog
		// waits for any other dialog to go away first.
		while (true)
		{
			DialogBase dialog = EL_Singleton<DialogManager>.GetInstance().GetDialog();
			if (dialog == null)
			{
				break;
			}
			yield return null;
		}
		if (isNeedRewardEffect)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll, -1);
			// The sound and particle start before the result dialog is created.
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
		}
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		// The prefab is instantiated first, and then its contents are set through DialogManager.
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.YESNO, header, message);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		// Whatever button closes the dialog, mission data is reloaded with input blocked. This
		// reruns data, textures and assets and ends in Open re-initialising the window with the
		// updated rewards.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			SetInputBlock(true);
			m_beginnerMissionManager.RequestBeginnerMissionData(OnFinishedGetMissionData);
		});
	}

	public void OnPressedMissionDetailButton(int selectIndex)
	{
		List<BeginnerMissionItemData> missionDataList = GetMissionDataList();
		// Out-of-range indices do nothing. For example, selectIndex 3 on a three-item list is
		// ignored.
		if (missionDataList != null && missionDataList.Count > 0 && selectIndex >= 0 && missionDataList.Count > selectIndex)
		{
			GameObject gameObject = null;
			// dialogType 1 picks the Evo prefab. Every other value uses the standard detail
			// dialog.
			switch (missionDataList[selectIndex].dialogType)
			{
			case 1:
				gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Mission/BeginnerMissionDetailDialogEvo"));
				break;
			default:
				gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Mission/BeginnerMissionDetailDialog"));
				break;
			}
			BeginnerMissionDetailDialog component = gameObject.GetComponent<BeginnerMissionDetailDialog>();
			if (!(component == null))
			{
				Texture2D detailTitleTexture = null;
				BeginnerMissionData missionData = m_beginnerMissionManager.GetMissionData();
				// If there is no mission data, the detail title texture stays null.
				if (missionData != null)
				{
					string detailHeaderImageName = missionData.GetDetailHeaderImageName();
					detailTitleTexture = GetTextureByImageName(detailHeaderImageName);
				}
				BeginnerMissionItemData missionItemData = missionDataList[selectIndex];
				if (missionItemData != null)
				{
					string tipsImageName = missionItemData.tipsImageName;
					if (!string.IsNullOrEmpty(tipsImageName))
					{
						string[] paths = new string[1]
						{
							m_beginnerMissionManager.CompleteBeginnerMissionImagePath(tipsImageName)
						};
						// The dialog is initialised only when the tips image download returns at
						// least one texture. If the tips name is empty or the download fails, the
						// spawned dialog is left uninitialised.
						NetworkRequestManager.GetInstance().requestImagesByPath(paths, delegate(int result, Texture2D[] texArray)
						{
							if (result >= 0 && texArray != null && texArray.Length > 0)
							{
								component.Initialize(missionItemData, detailTitleTexture, texArray[0]);
								component.SetPressedDestinationButtonAction(OnPressedDestinationButton);
							}
						}, 0);
					}
				}
			}
			else
			{
				// A prefab without the detail component is destroyed immediately.
				UnityEngine.Object.Destroy(gameObject);
			}
		}
	}

	private void OnPressedDestinationButton(int jumpSceneType, int jumpSubSceneType, int jumpSubSceneType2)
	{
		GameManager.SceneState sceneState;
		// Jump types not listed here fall back to the world scene.
		switch ((MissionManager.JumpSceneType)jumpSceneType)
		{
		case MissionManager.JumpSceneType.EVENT_QUEST_AREA:
			sceneState = GameManager.SceneState.EVENT_QUEST_AREA;
			break;
		case MissionManager.JumpSceneType.GUILD_MAIN:
			sceneState = GameManager.SceneState.GUILD_MAIN;
			break;
		case MissionManager.JumpSceneType.RAID_BATTLE:
			sceneState = GameManager.SceneState.RAID_BATTLE;
			break;
		case MissionManager.JumpSceneType.CARD_MAIN:
			sceneState = GameManager.SceneState.CARD_MAIN;
			break;
		case MissionManager.JumpSceneType.GACHA_MAIN:
			sceneState = GameManager.SceneState.GACHA_MAIN;
			break;
		case MissionManager.JumpSceneType.FRIEND_MAIN:
			sceneState = GameManager.SceneState.FRIEND_MAIN;
			break;
		case MissionManager.JumpSceneType.GOLD_DUNGEON:
			sceneState = GameManager.SceneState.GOLD_DUNGEON;
			break;
		case MissionManager.JumpSceneType.AREA:
			sceneState = GameManager.SceneState.AREA;
			break;
		default:
			sceneState = GameManager.SceneState.WORLD;
			break;
		}
		// A zero sub-scene means a direct scene change. Otherwise the sub-scene is an area id and
		// the area list must be fetched first.
		if (jumpSubSceneType == 0)
		{
			GameManager instance = EL_Singleton<GameManager>.GetInstance();
			instance.ChangeScene(sceneState);
		}
		else
		{
			m_SceneState = sceneState;
			m_jumpAreaId = jumpSubSceneType;
			// A zero second sub-scene defaults the world to 1. For example, (AREA, 12, 0) requests
			// world 1 and looks for area 12.
			m_jumpWorldId = ((jumpSubSceneType2 != 0) ? jumpSubSceneType2 : 1);
			NetworkRequestManager.GetInstance().requestAreaDataList(m_jumpWorldId, AbstractNetworkAction.userId, DelegateAreaDataList);
			// The user status is refreshed in parallel with the area request; its result is not
			// awaited here.
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData();
		}
	}

	private void DelegateAreaDataList(int result, NetworkRequestManager.ResponseAreaData data)
	{
		if (result < 0 || data.areaDataList == null || data.areaDataList.Count <= 0)
		{
			// A failed or empty response offers a retry. Declining moves to the FATAL scene, not
			// back to the panel.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == DialogManager.RESULT_NO)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					NetworkRequestManager.GetInstance().requestAreaDataList(m_jumpWorldId, AbstractNetworkAction.userId, DelegateAreaDataList);
				}
			});
			return;
		}
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		// All the area-related lists are stored before the target scene is checked, so the world
		// scene has them even on the fallback below.
		instance.SetAreaDataList(data.areaDataList);
		instance.SetEventQuestAreaList(data.eventQuestAreaList);
		instance.SetWorldObjectBannerList(data.worldObjectBannerDataList);
		instance.SetWorldWebViewIconDataList(data.worldWebViewIconDataList);
		instance.SetWorldItemShopDataList(data.worldItemShopDataList);
		ArrayList arrayList = null;
		// Only AREA and EVENT_QUEST_AREA choose a list. Any other stored state leaves arrayList
		// null and ends in the world scene.
		switch (m_SceneState)
		{
		case GameManager.SceneState.AREA:
			arrayList = data.areaDataList;
			break;
		case GameManager.SceneState.EVENT_QUEST_AREA:
			arrayList = data.eventQuestAreaList;
			break;
		}
		if (arrayList == null || arrayList.Count <= 0)
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
		}
		else
		{
			for (int i = 0; i < arrayList.Count; i++)
			{
				AreaData areaData = (AreaData)arrayList[i];
				// Each area whose id matches sets the next area and changes scene. If no id
				// matches, no scene change happens.
				if (areaData.id == m_jumpAreaId)
				{
					EL_Singleton<GameManager>.GetInstance().SetNextAreaData(areaData);
					EL_Singleton<GameManager>.GetInstance().ChangeScene(m_SceneState);
				}
			}
		}
	}

	public bool IsCompleteCurrentPageMission()
	{
		// Returns true only when every item's reward has been collected, so an empty list also
		// counts as complete.
		List<BeginnerMissionItemData> missionDataList = GetMissionDataList();
		int count = missionDataList.Count;
		for (int i = 0; i < count; i++)
		{
			if (!missionDataList[i].IsGotReward())
			{
				return false;
			}
		}
		return true;
	}

	public ResourceHolder GetStampAsset()
	{
		return m_beginnerMissionManager.GetStampAsset();
	}

	public ResourceHolder GetCompEffectAsset()
	{
		return m_beginnerMissionManager.GetCompEffectAsset();
	}

	public void SetInputBlock(bool isBlock)
	{
		// There is a single flag with no nesting count, so the most recent call decides whether
		// input is blocked.
		if (m_shadow != null)
		{
			m_shadow.SetActive(isBlock);
		}
	}

	private void OnDestroy()
	{
		// Covers destruction without Close, so the caller's callback still runs exactly once.
		if (m_closeAction != null)
		{
			m_closeAction();
			m_closeAction = null;
		}
	}
}
