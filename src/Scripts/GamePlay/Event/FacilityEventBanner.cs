/*
 * Fills an event banner from the game manager's area-awake facility event data: one row of awake
 * balls per facility, the facility point text and a complete marker. The awake-list and map
 * buttons each open an overlay, and while one is open both buttons are disabled through
 * SetEnableButton and the matching show delegate gets true, then false when the overlay closes.
 * Opening the awake list first downloads each facility's logo, stores the textures by logo path,
 * and then builds a scrolling list of title bars and awake items. Closing the map can re-run
 * ShowWithAssetBundle so the banner shows fresh data.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacilityEventBanner : EventTopBannerBase
{
	public delegate bool JudgeEnableActionFacilityEventBannerRuleButton();

	/// <summary>
	/// Scale applied to each awake item in the scrolling list; AWAKE_ITEM_HEIGHT is the vertical
	/// step between items and also their scroll hit height.
	/// </summary>
	private const float AWAKE_LIST_ITEM_SHRINK_RATIO = 0.88f;
	private const float AWAKE_ITEM_HEIGHT = 65.12f;

	private CardAwakeDialog m_awakeDialog;
	private ScrollViewDialog m_scrollViewDialog;

	private System.Action<bool> m_awakeListShowDelegate;
	private System.Action<bool> m_facilityMapShowDelegate;

	private JudgeEnableActionFacilityEventBannerRuleButton m_judgeActionFacilityEventBannerButton;

	private AreaAwakeFacilityController m_areaAwakeFacilityController;

	/// <summary>
	/// Keyed by the short logoImgPath, not the full download path, so CreateSwipeAwakeListObject
	/// can look textures up from facility data; owned here and destroyed when replaced or on
	/// Release.
	/// </summary>
	private Dictionary<string/*path*/, Texture2D/*logo image*/> m_facilityLogoDictionary;

	private readonly string AWAKE_LIST_ROOT = "AwakeListRoot";
	private readonly string AWAKE_LIST = "AwakeList";
	private readonly string AWAKE = "Awake";

	private readonly string FACILITY_POINT_TEXT = "FacilityPointText";

	private readonly string FACILITY_MAP_BUTTON = "FacilityMapButton";

	private readonly string COMPLETE_OBJECT = "Complete";

	private EX2D_Button m_awakeListShowButton;
	private EX2D_Button m_mapShowButton;

	/// <summary>
	/// Short logo paths in request order, so textureArray[i] in OnCompleteDownloadLogoImage belongs
	/// to entry i; also reused to rebuild the request on retry.
	/// </summary>
	private List<string> m_requestFacilityLogoImageList;

	protected override void ShowWithAssetBundle()
	{
		AreaAwakeFacilityEventData _eventData = EL_Singleton<GameManager>.GetInstance().GetAreaAwakeFacilityEventData();
		if (_eventData == null)
		{
			return;
		}

		//	awake list
		Transform awakeListRoot = transform.Find(AWAKE_LIST_ROOT);
		// Child names are built by appending numbers, e.g. facility 3 looks for "AwakeList3", and
		// its balls for "Awake1", "Awake2" and so on.
		if (awakeListRoot != null && _eventData.facilityList != null)
		{
			for (int i = 0; i < _eventData.facilityList.Count; ++i)
			{
				int facilityID = _eventData.facilityList[i].facilityID;
				Transform awakeList = awakeListRoot.Find(AWAKE_LIST + facilityID.ToString());
				if (awakeList == null)
				{
					continue;
				}

				List<SkillData> awakeSkillList = _eventData.facilityList[i].awakeList;
				if (awakeSkillList == null)
				{
					continue;
				}

				//	find awake object
				int awakeIndex = 1;
				Transform awake = awakeList.transform.Find(AWAKE + awakeIndex.ToString());
				// Walks numbered children until one is missing or the skill list runs out. With 3
				// skills, currentLevel 2 and children Awake1..Awake4, Awake1 and Awake2 are lit,
				// Awake3 is unlit, and Awake4 stops the loop because 3 < 4.
				while (awake != null)
				{
					if (awakeSkillList.Count < awakeIndex)
					{
						break;
					}

					// A negative level only advances the index, so no ball is created or updated
					// for that facility.
					if (_eventData.facilityList[i].currentLevel < 0)
					{
						awakeIndex++;
						awake = awakeList.transform.Find(AWAKE + awakeIndex.ToString());
					}
					else
					{
						CardAwakeBall awakeBall = awake.GetComponentInChildren<CardAwakeBall>();
						//	get awake ball from asset
						if (awakeBall == null)
						{
							GameObject awakeBallObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/CardAwakeBall"));
							awakeBallObject.transform.parent = awake;
							awakeBallObject.transform.localScale = Vector3.one;
							awakeBallObject.transform.localPosition = Vector3.zero;
							awakeBall = awakeBallObject.GetComponent<CardAwakeBall>();
						}

						//	set state image
						awakeBall.SetBall(awakeSkillList[awakeIndex - 1], (_eventData.facilityList[i].currentLevel >= awakeIndex));
						awakeIndex++;
						awake = awakeList.transform.Find(AWAKE + awakeIndex.ToString());
					}
				}
			}

			m_awakeListShowButton = awakeListRoot.gameObject.GetComponent<EX2D_Button>();
		}

		//	point
		Transform pointTextTransform = transform.Find(FACILITY_POINT_TEXT);
		if (pointTextTransform != null)
		{
			SysFontText sysFontText = pointTextTransform.gameObject.GetComponent<SysFontText>();
			if (sysFontText != null)
			{
				sysFontText.Text = _eventData.currentFacilityPoint.ToString();
				sysFontText.UpdateText();
			}
		}

		//	show map button
		Transform mapShowButtonTransform = transform.Find(FACILITY_MAP_BUTTON);
		if (mapShowButtonTransform != null)
		{
			m_mapShowButton = mapShowButtonTransform.gameObject.GetComponent<EX2D_Button>();
		}

		Transform completeTransform = transform.Find(COMPLETE_OBJECT);
		if (completeTransform != null)
		{
			completeTransform.gameObject.SetActive(_eventData.isComp);
		}
	}

	public void SetAwakeListShowDelegate(System.Action<bool> _delegate)
	{
		m_awakeListShowDelegate = _delegate;
	}

	public void SetFacilityMapShowDelegate(System.Action<bool> _delegate)
	{
		m_facilityMapShowDelegate = _delegate;
	}

	public void SetActionJudgeFacilityEventBannerButton(JudgeEnableActionFacilityEventBannerRuleButton _delegate)
	{
		m_judgeActionFacilityEventBannerButton = _delegate;
	}

	private void OnPressedMapButton(EX2D_Button button)
	{
		AreaAwakeFacilityEventData eventData = EL_Singleton<GameManager>.GetInstance().GetAreaAwakeFacilityEventData();
		if (eventData == null)
		{
			return;
		}

		// The optional judge delegate can veto the press; with no delegate set the press always
		// proceeds.
		if (m_judgeActionFacilityEventBannerButton != null)
		{
			if (!m_judgeActionFacilityEventBannerButton())
			{
				return;
			}
		}

		//	インスタンスしてなかったらインスタンス
		if (m_areaAwakeFacilityController == null)
		{
			GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Area/Event/UHG/AreaAwakeFacility"));
			o.transform.parent = transform;
			m_areaAwakeFacilityController = o.GetComponent<AreaAwakeFacilityController>();
		}
		if (m_areaAwakeFacilityController == null)
		{
			return;
		}

		AreaData areaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();
		if (areaData == null)
		{
			return;
		}

		// -1 is passed when there is no current stage.
		int stageId = -1;
		if (EL_Singleton<GameManager>.GetInstance().GetCurrentStageData() != null)
		{
			stageId = EL_Singleton<GameManager>.GetInstance().GetCurrentStageData().id;
		}
		// The callback runs when the map closes: it reloads the banner only if asked, then reports
		// the map hidden and re-enables both buttons.
		m_areaAwakeFacilityController.Init(areaData.id, (bool isNeedRefresh) =>
		{
			//	需要再次读取数据则刷新
			if (isNeedRefresh)
			{
				ShowWithAssetBundle();
			}

			if (m_facilityMapShowDelegate != null)
			{
				m_facilityMapShowDelegate(false);
			}
			SetEnableButton(true);
		}, stageId);

		// Runs after Init, so the show notice and button lock apply while the map is open.
		if (m_facilityMapShowDelegate != null)
		{
			m_facilityMapShowDelegate(true);
		}
		SetEnableButton(false);
	}

	private void OnPressedAwakeList(EX2D_Button button)
	{
		if (m_judgeActionFacilityEventBannerButton != null)
		{
			if (!m_judgeActionFacilityEventBannerButton())
			{
				return;
			}
		}

		AreaAwakeFacilityEventData eventData = EL_Singleton<GameManager>.GetInstance().GetAreaAwakeFacilityEventData();
		if (eventData == null || eventData.facilityList == null)
		{
			return;
		}

		//	create asset
		if (m_scrollViewDialog != null)
		{
			GameObject.Destroy(m_scrollViewDialog.gameObject);
			m_scrollViewDialog = null;
		}
		GameObject dialogObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Area/Event/UHG/AreaAwakeInfoScrollDialog"));
		m_scrollViewDialog = dialogObject.GetComponent<ScrollViewDialog>();
		if (m_scrollViewDialog != null)
		{
			Transform trans = m_scrollViewDialog.transform;
			trans.parent = transform;
			// Only z is changed; x and y keep the prefab's local position.
			Vector3 p = trans.localPosition;
			p.z = -40f;
			trans.localPosition = p;
		}

		//	create list object
		m_requestFacilityLogoImageList = new List<string>();		
		// Facilities with no logo path are left out, so the later count check compares only real
		// requests.
		for (int i = 0; i < eventData.facilityList.Count; ++i)
		{
			if (!string.IsNullOrEmpty(eventData.facilityList[i].logoImgPath))
			{
				m_requestFacilityLogoImageList.Add(eventData.facilityList[i].logoImgPath);
			}
		}

		//	ロゴ画像読み込み
		if (m_requestFacilityLogoImageList.Count > 0)
		{
			List<string> paths = new List<string>();
			for (int i = 0; i < m_requestFacilityLogoImageList.Count; ++i)
			{
				paths.Add(CreateFullLogoImagePath(m_requestFacilityLogoImageList[i]));
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(paths, OnCompleteDownloadLogoImage, 0, false);
		}
		else
		{
			//	ロゴ画像がなかったらそのまま表示
			ShowAwakeListDialog();
		}

		// Both buttons stay locked while the download is pending and until the dialog's close
		// callback re-enables them.
		SetEnableButton(false);

		if (m_awakeListShowDelegate != null)
		{
			m_awakeListShowDelegate(true);
		}
	}

	private void OnCompleteDownloadLogoImage(int result, Texture2D[] textureArray)
	{
		// A negative result shows the network error dialog; answer 1 re-sends the same paths to
		// this same handler, and any other answer moves to the fatal scene.
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NetworkErrorType.RECEIVE_ERROR,
				result,
				(int ret) =>
			{
				if (ret == 1)
				{
					if (m_requestFacilityLogoImageList.Count > 0)
					{
						List<string> paths = new List<string>();
						for (int i = 0; i < m_requestFacilityLogoImageList.Count; ++i)
						{
							paths.Add(CreateFullLogoImagePath(m_requestFacilityLogoImageList[i]));
						}
						NetworkRequestManager.GetInstance().requestImagesByPath(paths, OnCompleteDownloadLogoImage, 0, false);
					}
				}
				else
				{
					//	通信エラー後に致命的なエラー表示してゲーム終了
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					return;
				}
			},
			0);
		}
		else
		{
			// A texture count that differs from the request count ends in the fatal scene, since
			// textures are matched to paths by index.
			if (m_requestFacilityLogoImageList == null ||
				textureArray == null ||
				m_requestFacilityLogoImageList.Count != textureArray.Length)
			{
				//	致命的なエラー表示してゲーム終了
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				return;
			}

			// Textures from an earlier download are destroyed before the new set replaces them.
			if (m_facilityLogoDictionary != null)
			{
				Utils.DestroyTexture(ref m_facilityLogoDictionary);
			}
			m_facilityLogoDictionary = new Dictionary<string, Texture2D>();
			for (int i = 0; i < m_requestFacilityLogoImageList.Count; ++i)
			{
				// When two facilities share a logo path, only the first texture is stored under
				// that key.
				if (!m_facilityLogoDictionary.ContainsKey(m_requestFacilityLogoImageList[i]))
				{
					m_facilityLogoDictionary.Add(m_requestFacilityLogoImageList[i], textureArray[i]);
				}
			}

			ShowAwakeListDialog();
		}
	}

	/// <summary>
	/// For example "logo01" becomes "/event/areaEvent/logo01.png".
	/// </summary>
	private string CreateFullLogoImagePath(string imageName)
	{
		return "/event/areaEvent/" + imageName + ".png";		
	}

	private void ShowAwakeListDialog()
	{
		if (m_scrollViewDialog != null)
		{
			GameObject swipeObject = CreateSwipeAwakeListObject();
			m_scrollViewDialog.SetWindowLocalScale(Vector3.one);
			// The close callback reports the list hidden and re-enables both buttons.
			m_scrollViewDialog.Initialize(string.Empty, string.Empty, swipeObject, () =>
			{
				if (m_awakeListShowDelegate != null)
				{
					m_awakeListShowDelegate(false);
				}

				SetEnableButton(true);
			}, null, true);
			m_scrollViewDialog.Open();
		}
	}

	private GameObject CreateSwipeAwakeListObject()
	{
		AreaAwakeFacilityEventData eventData = EL_Singleton<GameManager>.GetInstance().GetAreaAwakeFacilityEventData();
		if (eventData == null || eventData.facilityList == null)
		{
			return null;
		}

		GameObject swipeObject = new GameObject("SwipeAwakeList");
		// The y offset grows downward: each title takes 60 and each item AWAKE_ITEM_HEIGHT. With
		// two facilities of two items each, the title rows sit at 0 and -190.24, and the items at
		// -60, -125.12, -250.24 and -315.36.
		float interval = 0f;
		for (int i = 0; i < eventData.facilityList.Count; ++i)
		{
			AreaAwakeFacilityData data = eventData.facilityList[i];
			//	instant title bar
			GameObject titleObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Area/Event/UHG/FacilityAwakeInfoTitleBG"));
			if (titleObject != null)
			{
				titleObject.transform.parent = swipeObject.transform;
				titleObject.transform.localPosition = new Vector3(0f, interval, -5f);
				titleObject.transform.localScale = Vector3.one;
				Utils.SetLayerChildren(titleObject.gameObject, "CustomUI");

				FacilityAwakeInfoTitle facilityAwakeInfoTitle = titleObject.GetComponent<FacilityAwakeInfoTitle>();
				if (facilityAwakeInfoTitle != null)
				{
					//	set logo image
					if (m_facilityLogoDictionary != null && data.logoImgPath != null)
					{
						Texture2D logoTexture = null;
						m_facilityLogoDictionary.TryGetValue(data.logoImgPath, out logoTexture);
						if (logoTexture != null)
						{
							facilityAwakeInfoTitle.Setup(logoTexture, string.Empty);
						}
						else
						{
							facilityAwakeInfoTitle.Setup(null, data.name);
						}
					}
					else
					{
						facilityAwakeInfoTitle.Setup(null, data.name);
					}
				}

				//	タイトル追従用のコンポーネント
				interval -= 60f;
				UIScrollListItem titleListItem = titleObject.AddComponent<UIScrollListItem>();
				// Offset is half the size (-150, 30), so the scroll hit area is centred on the
				// title.
				titleListItem.Size = new Vector2(300f, 60f);
				titleListItem.Offset = new Vector2(-150f, 30f);
			}
			
			//	awake info object
			for (int j = 0; j < data.awakeList.Count; ++j)
			{
				//	get ability awaked or not
				bool hasAwaked = j < data.currentLevel;

				//	instant awake item
				CardAwakeItem awakeItem = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/AwakeItem"))).GetComponent<CardAwakeItem>();
				// An unknown level shows a placeholder skill, never awakened, in place of the real
				// one.
				if (data.currentLevel < 0)
				{
					awakeItem.SetItem(MakeUnknownSkillData(), false);
				}
				else
				{
					awakeItem.SetItem(data.awakeList[j], hasAwaked);
				}
				awakeItem.transform.parent = swipeObject.transform;
				awakeItem.transform.localPosition = new Vector3(-10f, interval, -5f);
				awakeItem.transform.localScale = Vector3.one * AWAKE_LIST_ITEM_SHRINK_RATIO;
				interval -= AWAKE_ITEM_HEIGHT;
				{
					//	レイヤー名を変更
					Utils.SetLayerChildren(awakeItem.gameObject, "CustomUI");

					//	スワイプリストスワイプ用のコンポーネントを追加.	物理サイズ(overlay camera座標)
					UIScrollListItem overlayUIscrollListItem = awakeItem.gameObject.AddComponent<UIScrollListItem>();
					// Width 347.6 with x offset -173.8 (half of it), and y offset half the item
					// height, centre the hit area on the item.
					overlayUIscrollListItem.Size = new Vector2(347.6f, AWAKE_ITEM_HEIGHT);
					//	アイテム中央位置を指定. 上-下, 左-右で決める
					overlayUIscrollListItem.Offset = new Vector2(-173.8f, (AWAKE_ITEM_HEIGHT / 2f));
				}
			}
		}

		return swipeObject;
	}

	private SkillData MakeUnknownSkillData()
	{
		// Placeholder skill whose text comes from the game string table; it is used only for
		// facilities with a negative level.
		SkillData skillData = new SkillData();
		skillData.text = GameString.GetString("UNKNOWN_AWAKE_SKILL_DUMMY_TEXT");
		skillData.type = 71;
		return skillData;
	}

	/// <summary>
	/// Locks or unlocks both overlay buttons together, skipping any that ShowWithAssetBundle did
	/// not find.
	/// </summary>
	private void SetEnableButton(bool isEnable)
	{
		if (m_awakeListShowButton != null)
		{
			m_awakeListShowButton.ButtonEnable = isEnable;
		}

		if (m_mapShowButton != null)
		{
			m_mapShowButton.ButtonEnable = isEnable;
		}
	}

	/// <summary>
	/// Frees the downloaded logo textures when the banner is released.
	/// </summary>
	protected override void Release()
	{
		Utils.DestroyTexture(ref m_facilityLogoDictionary);
	}
}
