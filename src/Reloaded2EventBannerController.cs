/*
 * Drives the Reloaded2 event banner. On Awake it adds a common view component and feeds it the
 * avatar list and point total, both read from the game manager's act-score event top data. On
 * Start it hides the whole object unless at least one avatar is active. Event callbacks switch the
 * view between the main banner and a per-avatar banner, and remember the selected avatar for the
 * skill info dialog. The awake info button builds a scroll dialog on first use, downloads
 * character name textures, caches them by full path and opens the dialog; the cached textures are
 * destroyed with the object.
 */
using UnityEngine;
using System.Collections.Generic;



public class Reloaded2EventBannerController : EventBannerControllerBase
{
	/// <summary>
	/// Added in Awake, so every later method assumes it exists; Start relies on Awake having run
	/// first.
	/// </summary>
	private Reloaded2EventBannerCommonView			m_commonView;
	/// <summary>
	/// Keyed by the full request path from CreateFullCharaNameTexturePath; null until the first
	/// successful download, and treated as uncached while empty.
	/// </summary>
	private Dictionary<string, Texture2D>			m_charaNameTextureDictionary;
	/// <summary>
	/// Set when a dungeon quest maps to an avatar and cleared on return from the deck; the skill
	/// info button does nothing while it is null.
	/// </summary>
	private AvatarData								m_currentAvatarData;
	/// <summary>
	/// Created on the first press and then reused; Unity's null check also reports true after
	/// OpenDialog destroys it, which lets the next press rebuild it.
	/// </summary>
	private AwakeScrollDialog						m_awakeScrollDialog;

	/*-----------------------------------------------------------------------------------*/
	//
	public Reloaded2EventBannerController()
	{	
	}	
//
	/*-----------------------------------------------------------------------------------*/

	/*-----------------------------------------------------------------------------------*/
	//
	private static List<AvatarData> GetAvatarDataList()
	{
		// Both static helpers read whatever top data the game manager holds at call time rather
		// than caching it.
		ActScoreEventTop topData = GameManager.GetInstance().getActScoreEventTop();
		if (topData == null)
		{
			return null;
		}
		return topData.avatarDataList;
	}
//
	/*-----------------------------------------------------------------------------------*/

	/*-----------------------------------------------------------------------------------*/
	//
	private static int GetPoint()
	{
		ActScoreEventTop topData = GameManager.GetInstance().getActScoreEventTop();
		if (topData == null)
		{
			// -1 marks missing top data, which keeps it apart from a real point total of zero.
			return -1;
		}
		return topData.currentPoint;
	}
//
	/*-----------------------------------------------------------------------------------*/
	#region Unity_Events

	/*-----------------------------------------------------------------------------------*/
	//
	private void Awake()
	{
		m_commonView = gameObject.AddComponent<Reloaded2EventBannerCommonView>();
		m_commonView.SetAwakeInfo(GetAvatarDataList());
		m_commonView.SetPoint(GetPoint());
	}
//
	/*-----------------------------------------------------------------------------------*/
	//
	private void Start()
	{
		// With no active avatar, or no data at all, the banner is deactivated and no view is
		// opened.
		if (IsOpenLabolatory() == false)
		{
			gameObject.SetActive(false);
			return;
		}

		// Only the MAIN view type is opened here; other types fall through with no action.
		switch (m_commonView.GetCurrentViewType())
		{
		case Reloaded2EventBannerCommonView.ViewType.MAIN:
			m_commonView.OpenMainBannerImmediately();
			break;
		}
	}
//
	/*-----------------------------------------------------------------------------------*/

//
	/*-----------------------------------------------------------------------------------*/
	//
	private bool IsOpenLabolatory()
	{
		List<AvatarData> avatarDataList = GetAvatarDataList();
		if (avatarDataList == null)
		{
			return false;
		}

		for (int index = 0; index < avatarDataList.Count; ++index)
		{
			// isActive is numeric, and any positive value counts, so one active avatar is enough
			// to return true.
			if(0 < avatarDataList[index].isActive )
			{
				return true;
			}
		}
		
		return false;
	}
	//
	/*-----------------------------------------------------------------------------------*/

	#endregion
	/*-----------------------------------------------------------------------------------*/
	//
	public override void OnReceivedEventDungeonQuestId(int eventDungeonQuestId) 
	{
		// A quest id that belongs to no avatar leaves both the stored avatar and the view
		// unchanged.
		AvatarData avatarData = GetQuestAvatar(eventDungeonQuestId);
		if (avatarData == null)
		{
			return;
		}
		m_currentAvatarData = avatarData;
		m_commonView.OpenAvatarBanner(avatarData);
	}
	//
	private static AvatarData GetQuestAvatar(int questId)
	{
		List<AvatarData> dataList = GetAvatarDataList();
		if (dataList == null)
		{
			return null;
		}

		for (int dataIndex = 0; dataIndex < dataList.Count; ++dataIndex)
		{
			// Null entries and null id arrays are skipped instead of ending the search, and the
			// first avatar listing the id wins; e.g. with id arrays [10,11] and [11,12], questId
			// 11 returns the first avatar.
			if((dataList[dataIndex] == null) || (dataList[dataIndex].eventDungeonQuestIdArray == null))
			{
				continue;
			}
			foreach(int id in dataList[dataIndex].eventDungeonQuestIdArray)
			{
				if (id == questId)
				{
					return dataList[dataIndex];
				}
			}
		}
		
		return null;
	}
	//
	/*-----------------------------------------------------------------------------------*/
	//
	public override void OnReceivedBackFromDeckNotification() 
	{
		// Clearing the avatar first disables the skill info button until another quest id is
		// received.
		m_currentAvatarData = null;
		m_commonView.OpenMainBanner();
	}
	//
	/*-----------------------------------------------------------------------------------*/
	//
	public void OnPressedSkillInfoButton()
	{
		// Presses are ignored while a network request is in progress.
		if (IsConnecting == true)
		{
			return;
		}
		if (m_currentAvatarData == null)
		{
			return;
		}
		// The body is the skill text, then a new line, a fixed label for the required number of
		// correct answers and skillTiming; the empty callback means closing the dialog does
		// nothing more.
		Utils.ShowSimpleOkDialog(
			m_currentAvatarData.skillName, m_currentAvatarData.skillInfo + "\n必要正解数：" + m_currentAvatarData.skillTiming.ToString(), 
			()=>{});
	}
	//
	/*-----------------------------------------------------------------------------------*/
	//
	public void OnPushedAwakeInfoButton()
	{
		if (IsConnecting == true) 
		{
			return;
		}
		List<AvatarData> dataList = GetAvatarDataList();
		if (dataList == null)
		{
			return;
		}
		// The prefab is instantiated under this banner's parent, and its local z is set to 0 while
		// x and y are kept as they are after reparenting.
		if (m_awakeScrollDialog == null)
		{
			m_awakeScrollDialog = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Event/Reloaded2/AwakeScrollDialog")).GetComponent<AwakeScrollDialog>();
			m_awakeScrollDialog.transform.parent = transform.parent;
			var pos = m_awakeScrollDialog.transform.localPosition;
			pos.z = 0f;
			m_awakeScrollDialog.transform.localPosition = pos;
		}

		// A non-empty cache skips the network; a null or empty one starts a fresh download, which
		// ends by opening the dialog.
		if ((m_charaNameTextureDictionary != null) && (m_charaNameTextureDictionary.Count > 0))
		{
			OpenDialog();
		}
		else
		{
			DownloadTextures(dataList);
		}
	}
	//
	private void OpenDialog()
	{
		if (m_awakeScrollDialog == null)
		{
			return;
		}
		// If the avatar data is gone by this point, the dialog object is destroyed instead of
		// being opened empty.
		List<AvatarData> avatarDataList = GetAvatarDataList();
		if (avatarDataList == null)
		{
			Object.Destroy(m_awakeScrollDialog.gameObject);
			return;
		}
		// The active states of the quest list menu and the cameras are captured before anything
		// changes, so the close callback can restore exactly these values.
		var isActiveListMenu			= AreaManager.GetInstance().GetActiveOnlyQuestListMenuObj();
		var isActiveListCamera			= AreaManager.GetInstance().GetActiveQuestListCamera();
		var isActiveHelperListCamera	= AreaManager.GetInstance().GetActiveHelperListCamera();
		var regionDataList = CreateAwakeInfoRegionDataList(avatarDataList, m_charaNameTextureDictionary);
		
		m_awakeScrollDialog.Open(regionDataList, () => {
			AreaManager.GetInstance().SetActiveOnlyQuestListMenuObj(isActiveListMenu); 
			AreaManager.GetInstance().SetActiveQuestListCamera(isActiveListCamera);
			AreaManager.GetInstance().SetActiveHelperListCamera(isActiveHelperListCamera);
		});
		// These objects are switched off after Open so the dialog shows alone; the restoring
		// lambda runs only when the dialog fires its close callback.
		AreaManager.GetInstance().SetActiveOnlyQuestListMenuObj(false);
		AreaManager.GetInstance().SetActiveQuestListCamera(false);
		AreaManager.GetInstance().SetActiveHelperListCamera(false);
	}
	//
	/*-----------------------------------------------------------------------------------*/
	//
	private void DownloadTextures(List<AvatarData> dataList)
	{
		// A null list comes only from a null input; an empty list means no avatar has a name
		// image, so the dialog opens with no title textures.
		List<string> requestPathList = CreateRequestTexturePathList(dataList);
		if (requestPathList == null)
		{
			return;
		}
		if (requestPathList.Count <= 0)
		{
			OpenDialog();
			return;
		}
		// The lambda captures requestPathList so each downloaded texture can be paired with its
		// path by index.
		NetworkRequestManager.GetInstance().requestImagesByPath(requestPathList, (int result, Texture2D[] textureArray) => OnCompleteDownloadLogoImage(result, textureArray, requestPathList), 0, false);
	}
	//
	private void OnCompleteDownloadLogoImage(int result, Texture2D[] textureArray, List<string> requestPathList)
	{
		// A negative result is an error; retrying reruns the whole button handler, including the
		// connecting check and the cache test.
		if (result < 0)
		{
			ShowRetryDialog(result);
			return;
		}

		// The old textures are destroyed before the dictionary is replaced, so each download frees
		// the previous set.
		if (m_charaNameTextureDictionary != null)
		{
			Utils.DestroyTexture(ref m_charaNameTextureDictionary);
		}
		m_charaNameTextureDictionary = new Dictionary<string, Texture2D>();
		// Paths and textures are paired by index up to the shorter length; e.g. 3 paths and 2
		// textures store only the first two.
		for (int index = 0; (index < textureArray.Length) && (index < requestPathList.Count); ++index)
		{
			// For a duplicate path the first texture is kept; the request list is already
			// deduplicated, so this only guards the pairing.
			if (m_charaNameTextureDictionary.ContainsKey(requestPathList[index]) == true)
			{
				continue;
			}
			m_charaNameTextureDictionary.Add(requestPathList[index], textureArray[index]);
		}

		OpenDialog();
	}
	//
	private void ShowRetryDialog(int result)
	{
		DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.DialogNumber.JAVA_HTTP, result, 
															 (int ret) => { 
																// Any answer other than RETRY sends the game to the
																// FATAL scene state.
																if (ret == DialogManager.RETRY) 
																{
																	OnPushedAwakeInfoButton(); 
																}
																else
																{ 
																	GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL); 
																} 
															 },
															 0);
	}
	//
	private static List<string> CreateRequestTexturePathList(List<AvatarData> dataList)
	{
		if (dataList == null)
		{
			return null;
		}

		var requestTexturePathList = new List<string>();

		for (int index = 0; index < dataList.Count; ++index)
		{
			AvatarData data = dataList[index];
			// Avatars without a name image are left out, and each distinct full path is requested
			// only once.
			if ((data == null) || (string.IsNullOrEmpty(data.nameImagePath) == true))
			{
				continue;
			}
			string fullPath = CreateFullCharaNameTexturePath(data.nameImagePath);
			if (requestTexturePathList.Contains(fullPath) == true)
			{
				continue;
			}
			requestTexturePathList.Add(fullPath);
		}

		return requestTexturePathList;
	}
	//
	private static string CreateFullCharaNameTexturePath(string imageName)
	{
		// e.g. nameImagePath "abc" becomes "/event/timeAttack/abc.png"; the request list and the
		// lookup in CreateAwakeInfoRegionDataList both use this method, so their keys match.
		return "/event/timeAttack/" + imageName + ".png";
	}
	//
	private static List<AwakeScrollDialog.RegionData> CreateAwakeInfoRegionDataList(List<AvatarData> avatarDataList, Dictionary<string, Texture2D> charaNameTextureDictionaly)
	{
		var regionDataList  = new List<AwakeScrollDialog.RegionData>();
		// Every region shares the same title prefab, and one region is built per avatar in list
		// order.
		var regionPrefab = Resources.Load<GameObject>("Prefabs/Event/Reloaded2/Reloaded2_AwakeScrollDialogRegionTitle");

		for (int avatarIndex = 0; avatarIndex < avatarDataList.Count; ++avatarIndex)
		{
			AvatarData avatarData = avatarDataList[avatarIndex];
			var regionData = new AwakeScrollDialog.RegionData();
			regionData.title        = avatarData.openRequireTitle;
			regionData.skillInfoList    = GetAvatarSkillDataList(avatarData);
			regionData.titlePrefab  = regionPrefab;
			if (charaNameTextureDictionaly != null)
			{
				// An avatar whose texture was not downloaded gets a null titleTexture, because
				// TryGetValue writes the default value on a miss.
				charaNameTextureDictionaly.TryGetValue(CreateFullCharaNameTexturePath(avatarData.nameImagePath), out regionData.titleTexture);
			}
			regionDataList.Add(regionData);
		}
		return regionDataList;
	}
	//
	private static List<AwakeScrollDialog.RegionData.SkillInfo> GetAvatarSkillDataList(AvatarData avatarData)
	{
		var skillInfoList = new List<AwakeScrollDialog.RegionData.SkillInfo>();
		var growthList = avatarData.growthList;
		for (int index = 0; index < growthList.Count; ++index)
		{
			var growthData = growthList[index];
			// Only AWAKE_SKILL growth entries become rows, and isOn is true when status is
			// positive.
			if (growthData.type != AvatarData.GrowthData.Type.AWAKE_SKILL)
			{
				continue;
			}
			var skillInfo = new AwakeScrollDialog.RegionData.SkillInfo();
			skillInfo.skillData = growthData.growUpNodeData;
			skillInfo.isOn = (growthData.status > 0);
			skillInfoList.Add(skillInfo);
		}
		return skillInfoList;
	}
	//
	/*-----------------------------------------------------------------------------------*/

	#region Release

	/*-----------------------------------------------------------------------------------*/
	//
	private void OnDestroy()
	{
		Release();
	}
	//
	private void Release()
	{
		// Called from OnDestroy, so the downloaded textures are freed together with the banner.
		Utils.DestroyTexture(ref m_charaNameTextureDictionary);
	}
	//
	#endregion
	/*-----------------------------------------------------------------------------------*/
}
