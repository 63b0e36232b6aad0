/*
 * Holds the card lists behind every card-editing screen and switches between those screens,
 * fetching card data, images and unlock notices over the network. Open picks a scene component on
 * a per-category child object and moves the STATE machine, while the scenes read and change the
 * shared lists through the index, search, replace and remove helpers here. The deck inventory, the
 * material box and the selected warehouse share the main list fields by swapping references
 * (ExchangeCardAndMaterialBoxCard, ExchangeCardAndWarehouseCard), and a second call restores the
 * previous layout. After a list rebuild the code re-runs deck ordering, the saved sort and the
 * filter chain, which writes the filtered view that paging and image loading read; the EXCHANGE
 * category uses its own list pair, chosen by CurrentCategory. Network failures offer a retry or a
 * move to the FATAL scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using UnityEngine;
using ex2D;

/// <summary>
/// Lives on a GameObject (it uses transform, Start and StartCoroutine), which Initialize moves to y
/// 2000; it parents the scene object, category window, card background, cached inventory and status
/// view.
/// </summary>
public class EditCardManager : EL_Singleton<EditCardManager>
{
	public const int SKILL_FILTER_COUT = 6;
	
	/// <summary>
	/// Current screen state and the one before it; SetState updates both only on a real change, so
	/// OnFinishStatusView can return to the screen state that was active before the card detail
	/// view opened.
	/// </summary>
	private STATE m_State;
    private STATE m_PrevState;
	/// <summary>
	/// Which inventory box is on show; the deck/material branches throughout use it to decide which
	/// list pair counts as the displayed one. Write it through NowCardBoxType so the value is also
	/// saved to GameManager.
	/// </summary>
	private EditCardInventory.CardBoxType m_nowCardBoxType;

	/// <summary>
	/// Main displayed card list for every category except EXCHANGE. Its contents are swapped with
	/// the material box or the selected warehouse list when those are shown, so it does not always
	/// hold the deck inventory.
	/// </summary>
	private List<EditCardInfo> m_cardInfoList;
	/// <summary>
	/// One entry per owned warehouse number, built by InitWarehouseData; each entry parks the lists
	/// that are not currently in the main fields.
	/// </summary>
	private List<WarehouseCardListData> m_warehouseCardListData;
	/// <summary>
	/// Output of the filter chain for non-exchange categories; paging, page counts and small-image
	/// loading read this list, not m_cardInfoList.
	/// </summary>
	private List<EditCardInfo> m_attrFilteredCardInfoList;
	/// <summary>
	/// UserCardData list paired with m_cardInfoList; every swap moves the two together.
	/// </summary>
	private List<UserCardData> m_cardDataList;
	private EditCardCategoryWindow m_categoryWindow;
	
	/// <summary>
	/// Data list used only while CurrentCategory is EXCHANGE; GetCardDataList and SetCardDataList
	/// route here in that category.
	/// </summary>
	private List<UserCardData> m_cardExchangeDataList;
	/// <summary>
	/// Info list used only while CurrentCategory is EXCHANGE; GetCardInfoList and SetCardInfoList
	/// route here in that category.
	/// </summary>
	private List<EditCardInfo> m_cardExchangeInfoList;
	
	/// <summary>
	/// Exchange counterpart of m_attrFilteredCardInfoList, narrowed by CardExchangeFilter to one
	/// similarityId group.
	/// </summary>
	private List<EditCardInfo> m_filteredCardExchangeInfoList;

	/// <summary>
	/// Holds the list of whichever box is not on show: the material box list while the deck box is
	/// displayed, and the deck list after ExchangeCardAndMaterialBoxCard swaps it with
	/// m_cardInfoList.
	/// </summary>
	public List<EditCardInfo> m_materialBoxCardInfoList;
	private List<UserCardData> m_materialBoxCardDataList;
	/// <summary>
	/// Unfiltered material box contents (category 1, evol type and attribute "-1"), rebuilt by
	/// forced requests and kept in step by the hold-count updates; lookups that must see every
	/// material box card read this list.
	/// </summary>
	private List<EditCardInfo> m_allMaterialBoxCardInfoList;
	private List<UserCardData> m_allMaterialBoxCardDataList;
	
	/// <summary>
	/// Child object holding the active category's scene component; Open replaces it only when the
	/// category changes.
	/// </summary>
	private UnityEngine.GameObject m_scene;
	
	/// <summary>
	/// Inventory prefab instance created once in Start, lent out through GetCachedInventory and
	/// taken back by CacheInventory.
	/// </summary>
	private UnityEngine.GameObject m_cachedInventoryObj;
	private EditCardInventory m_chacheInventory;
	
	/// <summary>
	/// Static, so it outlives this component; isUseCache rebuilds the info list from it when that
	/// list is empty, and the warehouse and material box swaps trade it with their own caches.
	/// </summary>
	private static List<UserCardData> userCardDataListCache;
	
	/// <summary>
	/// Static cache for the material box side of the swap; Initialize resets it to null on each
	/// start.
	/// </summary>
	private static List<UserCardData> userMaterialBoxCardDataListCache = null;
	
	/// <summary>
	/// Number of inventory pages loaded as one small-texture group: page 7 falls in group 7 / 5 =
	/// 1, which covers pages 5 to 9.
	/// </summary>
	private readonly int RELOAD_SMALL_TEX_INVENTORY_PER_PAGE = 5;

	/// <summary>
	/// Set by the status view lookups to tell GetId, GetCardId, IsFavorite, SetFavorite and
	/// cardStatusViewPlay which list the viewed card came from; with both false the current main
	/// list is used.
	/// </summary>
	public bool isFromMaterialBox;
	public bool isFromMaterialAll;
	/// <summary>
	/// Filter values of the last non-forced material box fetch; the defaults equal the unfiltered
	/// request, and isMaterialFilterUpdated compares them with the values held in PlayersStatus.
	/// </summary>
	private int prevMaterialBoxFilterCategoryID = 1;
	
	private string prevMaterialBoxFilterEvolType = (-1).ToString();
	private string prevMaterialBoxFilterAtt = (-1).ToString();
	/// <summary>
	/// Sort type and order of the last material box sort; when both repeat and the order is 1, the
	/// default sort branch skips reordering.
	/// </summary>
	private MaterialBoxDefine.Sort m_PreSortType;
	private int m_PreSortOrder = -1;

	
	/// <summary>
	/// Selected AS skill category ids used by SkillFilter; InitSkillFilterSeletedInfo reloads them
	/// from PlayersStatus.
	/// </summary>
	private List<int> m_SeletedFilterASSkillCategorys = new List<int>();

	/// <summary>
	/// Selected SS skill category ids used by SkillFilter; reloaded the same way as the AS list.
	/// </summary>
	private List<int> m_SeletedFilterSSSkillCategorys = new List<int>();
	
	/// <summary>
	/// Every current-warehouse accessor looks its entry up by this number, so it must stay fixed
	/// between a warehouse swap and the swap back.
	/// </summary>
	private int m_selectedWarehouseNo;

	/// <summary>
	/// Sell reward data from the most recent successful material box response.
	/// </summary>
	private SellRewardData m_sellRewardData;
	
	/// <summary>
	/// Exchange screen data from the most recent successful exchange list request.
	/// </summary>
	private CardExchangeListData m_cardExchangeSceneData;
	/// <summary>
	/// Target of the last similarity filter; list rebuilds in the EXCHANGE category reapply it.
	/// </summary>
	private EditCardInfo m_filterTargetCardExchange = null;

	/// <summary>
	/// Screen state. It parallels Category but adds UNDEFINED and CARD_DETAIL_VIEW, so the numeric
	/// values agree only up to LIMITHOUSEUP (8); a cast would turn Category.MATERIALBOX (9) into
	/// CARD_DETAIL_VIEW.
	/// </summary>
	public enum STATE
	{
		UNDEFINED = -1,
		SELECT_SCENE,
		DECK,
		MIX,
		EVOL,
		SELL,
		PICTBOOK,
		LIMITUP,
		WAREHOUSE,
		LIMITHOUSEUP,		//	置かれていた進化後カードlimittup
		CARD_DETAIL_VIEW,
		MATERIALBOX,
		DECOMPO,
		EXCHANGE,
	}

	/// <summary>
	/// Chosen by Open and stored in CurrentCategory; many list accessors switch to the exchange
	/// pair when it is EXCHANGE.
	/// </summary>
	public enum Category
	{
        SELECT_SCENE,
        DECK,
        MIX,
        EVOL,
		SELL,
		PICTBOOK,
		LIMITUP,
		WAREHOUSE,
		LIMITHOUSEUP,
		MATERIALBOX,
		DECOMPO,
		EXCHANGE,
    }

	/// <summary>
	/// Sound cues mapped to SoundManager clips by PlaySound.
	/// </summary>
	public enum SE
	{
		OK = 0,
		CANCEL,
		CARD_REMOVE,
		CARD_SET,
		CARD_SELL,
		SORT,
	}

	/// <summary>
	/// How the status view was opened; LIST turns on next/previous navigation in
	/// cardStatusViewPlay.
	/// </summary>
	public enum CardViewType
	{
		NONE = 0,
		DECK,
		MIX,
		EVOL,
		SELL,
		LIST,
		EXAWAKE,
		DECOMPO,
		ONLY_VIEW,
		EXCHANGE,
	}

	public STATE PrevState
	{
		get { return m_PrevState; }
	}

	public STATE State
	{
		get { return m_State; }
	}

	/// <summary>
	/// A repeat of the current state is ignored so PrevState is not overwritten; during
	/// next/previous navigation the repeated CARD_DETAIL_VIEW call therefore keeps the screen state
	/// that OnFinishStatusView restores.
	/// </summary>
	private void SetState(STATE _s)
	{
		if (_s == m_State)
		{
			return;
		}
		m_PrevState = m_State;
		m_State = _s;
	}

	/// <summary>
	/// The setter also saves the value to GameManager, where RefreshCardListData reads it back on
	/// the next Initialize.
	/// </summary>
	public EditCardInventory.CardBoxType NowCardBoxType
	{
		get { return m_nowCardBoxType; }
		set
		{
			m_nowCardBoxType = value;
			GameManager.I.SaveNowCardBoxType = m_nowCardBoxType;
		}
	}

	public int MAX_DECK_LIMIT
	{
		// Read from GameManager on each access; deck ordering and the all-deck set loop over decks
		// 0 to this value minus one.
		get { return GameManager.I.GetMaxDeckNum(); }
	}

	public Category CurrentCategory { get; private set; }

	/// <summary>
	/// Page index used by the small-image loaders; RefreshNowDisplayedCardList sets it after
	/// clamping.
	/// </summary>
	public int SelectedInventoryPage { get; set; }

	public EditCardInventory chacheInventory
	{
		get { return m_chacheInventory; }
	}

	public int SelectedWarehouseNo
	{
		get { return m_selectedWarehouseNo; }
	}

	public SellRewardData GetSellRewardData()
	{
		return m_sellRewardData;
	}

	/// <summary>
	/// Saved in PlayersStatus as an int by SetSortType and cast back by GetSortType, so each
	/// value's position matters to saved settings.
	/// </summary>
	public enum SortType
	{
		NONE = 0,
		ATK,
		HP,
		COST,
		LV,
		ATTR,
		FAVORITE,
		RACE,
		RARITY,
		MAX,
	}

	public enum SkillFilterKind
	{
		None = -1,
		AS,
		SS,
	}

	//	--------------------------	EditCard共通の背景オブジェクトとカメラ. -------------------
	public UnityEngine.GameObject CardBackObjectMap { get; private set; }

	public UnityEngine.Camera CardBackObjectCamera { get; private set; }

	public UnityEngine.Vector3 DefaultCameraPos { get; private set; }

	public UnityEngine.Quaternion DefaultCameraRot { get; private set; }
	//	--------------------------	--------------------------------------- -------------------

	public CardExchangeListData GetCardExchangeSceneData()
	{
		if (m_cardExchangeSceneData != null)
		{
			return m_cardExchangeSceneData;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// スキルフィルター選択状態の初期化
	/// </summary>
	public void InitSkillFilterSeletedInfo()
	{	
		if (PlayersStatus.I.getCardSkillFilterStatus()==0)
		{
			PlayersStatus.I.SetCardSkillFilterModeSS(new List<int>());
			PlayersStatus.I.SetCardSkillFilterModeAS(new List<int>());
		}
		else
		{
			m_SeletedFilterASSkillCategorys = PlayersStatus.I.GetCardSkillFilterModeAS();
			m_SeletedFilterSSSkillCategorys = PlayersStatus.I.GetCardSkillFilterModeSS();
		}
	}
	
	/// <summary>
	/// スキルフィルター業態の取得
	/// </summary>
	public List<int> GetSeletedFilterASSkillCategorys()
	{
		return m_SeletedFilterASSkillCategorys;
	}
	
	/// <summary>
	/// スキルフィルター状態の取得
	/// </summary>
	public List<int> GetSeletedFilterSSSkillCategorys()
	{
		return m_SeletedFilterSSSkillCategorys;
	}
	
	private static Dictionary<int, string> m_EvolveHintCache = new Dictionary<int, string>();
	
	// 一括フィルタでの使用リスト [0]は表示名 [1]はスキルIDリスト ユーザ向け絞込みで使用
	private static List<List<string>> m_ASList = new List<List<string>>();
	
	/// <summary>
	/// スペシャルスキル、アドバンスドスペシャルスキルリストの取得
	/// </summary>
	private static List<List<string>> m_SSList = new List<List<string>>();

	/// <summary>
	/// Lists delivered with the last successful card list response; null after
	/// clearUserCardDataCache until the next fetch.
	/// </summary>
	public List<List<string>> GetASList()
	{
		return m_ASList;
	}

	public List<List<string>> GetSSList()
	{
		return m_SSList;
	}

	/// <summary>
	/// 現在の選択状況が「すべて選択」状態かどうかを返す
	/// </summary>
	public bool GetIsAllSelected()
	{
		// AS/SSの両方がなにかが選択されていないと未選択状態
		if (m_SeletedFilterASSkillCategorys.Count <= 0 &&
		    m_SeletedFilterSSSkillCategorys.Count <= 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// リストをセット保存する
	/// </summary>
	public void SaveSeletedInfo(List<int> selectedASList, List<int> selectedSSList)
	{
		if( selectedASList == null || selectedSSList == null )
		{
			return;
		}
		
		m_SeletedFilterASSkillCategorys = selectedASList;
		m_SeletedFilterSSSkillCategorys = selectedSSList;

    	// 保存されているスキルフィルターのリストを上書きする
		PlayersStatus.I.SetCardSkillFilterModeAS(m_SeletedFilterASSkillCategorys);
		PlayersStatus.I.SetCardSkillFilterModeSS(m_SeletedFilterSSSkillCategorys);
	}

	/// <summary>
	/// Clears the static card cache and both skill lists; the next RequestCardInfo with an empty
	/// m_cardInfoList goes to the network, and a successful response sets all three again.
	/// </summary>
	public static void clearUserCardDataCache()
	{
		userCardDataListCache = null;
		m_ASList = null;
		m_SSList = null;
	}
	
	/// <summary>
	/// Clears in place, so every field that refers to the same list object sees the change.
	/// </summary>
	public void ClearCardInfoList(){
        m_cardInfoList.Clear();
    }

	/// <summary>
	/// Sets the screen state and list fields, creates warehouse entries, builds the category
	/// window, puts the deck box back if the material box was saved, spawns the shared card
	/// background and camera, and creates EditCardTextureManager when none exists.
	/// </summary>
	protected override void Initialize()
	{
        CurrentCategory = Category.SELECT_SCENE;
        m_PrevState = STATE.UNDEFINED;
		m_State = STATE.SELECT_SCENE;

        m_cardInfoList = new List<EditCardInfo>();
		// The filtered view starts as the same list object as m_cardInfoList, and
		// m_materialBoxCardInfoList below points to it too; until one is reassigned, in-place
		// changes made through any of these names affect all of them.
		m_attrFilteredCardInfoList = m_cardInfoList;
        
		m_cardExchangeInfoList = new List<EditCardInfo>();
		m_filteredCardExchangeInfoList = m_cardExchangeInfoList;

		// Must run before the warehouse accessors are used, since they search
		// m_warehouseCardListData.
		InitWarehouseData();

		m_materialBoxCardInfoList = m_cardInfoList;
		// The material box cache is reset on each start while the static main cache is kept, so
		// isUseCache can still rebuild the main list from it.
		userMaterialBoxCardDataListCache = null;

		this.transform.position = new UnityEngine.Vector3(0, 2000, 0);
		
		SetupCategoryWindow();
		// Runs after the list fields exist because it may swap and sort them.
		RefreshCardListData();
		

        //	カード背景を生成.
        var cardBackObj = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Card/CardBack"));
        cardBackObj.transform.parent = this.transform;
        cardBackObj.transform.localPosition = UnityEngine.Vector3.zero;
        // Moves the background 400 units along its own z axis after it is placed at the manager's
        // origin.
        cardBackObj.transform.Translate(0, 0, 400);
		//	グローバル参照用にも持っておく.
        CardBackObjectMap = cardBackObj.transform.Find("gacha_haikei").gameObject;
        CardBackObjectCamera = cardBackObj.transform.Find("Main Camera").GetComponent<Camera>();
        // The camera's starting pose is kept so callers can return the camera to it through
        // DefaultCameraPos and DefaultCameraRot.
        DefaultCameraPos = CardBackObjectCamera.transform.localPosition;
        DefaultCameraRot = CardBackObjectCamera.transform.localRotation;
        
		//	カード中サイズ、フレーム、透過フレーム用のシングルトン.
		if (EditCardTextureManager.I == null)
		{
			var newGameObject = new GameObject("EditCardTextureManager");
			newGameObject.AddComponent<EditCardTextureManager>();
			newGameObject.transform.parent = this.transform;
		}
		
		GameManager.I.PlayLastAreaBgm();
    }

	//	シーン開始時に、インベントリ１つをキャッシュして再利用する.
	void Start()
	{
		m_cachedInventoryObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/EditCard/Common/EditCardInventory")) as GameObject;
		m_chacheInventory = m_cachedInventoryObj.GetComponent<EditCardInventory>();
		if (m_chacheInventory != null)
		{
			m_chacheInventory.Initialize();
		}
		CacheInventory();
	}

	/// <summary>
	/// Releases all middle and small card textures held for the current list before the component
	/// goes away.
	/// </summary>
	void OnDestroy()
	{
		ReleaseMiddleCardTextureAll();
		ReleaseSmallCardTextureAll();
		
		//	マスターが更新された可能性もあるので、進化ヒントは破棄する.
		m_EvolveHintCache = new Dictionary<int, string>();
	}

	/// <summary>
	/// Destroys the previous scene object only when the category changes, then adds or reuses that
	/// category's scene component, sets the state and enters the scene, mostly after a 0.25 second
	/// fade.
	/// </summary>
	public void Open(
        EditCardManager.Category category
        , bool isFromGameScene = false
    ) {
		EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();
		
		//	カテゴリが異なる場合は、古いシーンを破棄する.
		if (CurrentCategory != category)
		{
			if (m_scene != null)
				Destroy(m_scene);
			m_scene = null;

			var scene = new GameObject("scene_" + category);
			scene.transform.parent = this.transform;
			scene.transform.localPosition = UnityEngine.Vector3.zero;
			m_scene = scene;
		}
		// Given to most Enter calls as the way out: back to SELECT_SCENE, category window shown
		// again and the shared inventory returned to this object.
		System.Action enterAction = () =>
		{
			SetState(STATE.SELECT_SCENE);
			SetupCategoryWindow();
			EditCardManager.I.CacheInventory();
		};
		
		CurrentCategory = category;
		switch(category)
		{
		case Category.DECK:
		{
            EditDeckScene deck = GetOrAddComponent<EditDeckScene>(m_scene);
			SetState(STATE.DECK);
			// Coming from a game scene, leaving the deck editor goes straight back to the scene
			// recorded by GameManager instead of the category window, and no fade runs first.
			if (isFromGameScene)
			{
				deck.Enter(() =>
				{
					if(GameManager.I.getPreviousScene() == GameManager.PreviousScene.PreviousSceneRaid)
					{
						GameManager.I.ChangeScene(GameManager.SceneState.RAID_BATTLE);
					}
					else if(GameManager.I.getPreviousScene() == GameManager.PreviousScene.PreviousSceneTournament)
					{
						GameManager.I.ChangeScene(GameManager.SceneState.GUILD_MAIN);
					}
					else if(GameManager.I.getPreviousScene() == GameManager.PreviousScene.PreviousSceneEventPortal)
					{
						GameManager.I.ChangeScene(GameManager.SceneState.EVENT_PORTAL);
					}
					else if(GameManager.I.getPreviousScene() == GameManager.PreviousScene.PreviousSceneTowerDungeon)
					{
						GameManager.I.ChangeScene(GameManager.SceneState.TOWER_DUNGEON);
					}
					else
					{
						GameManager.I.ChangeAreaScene(false);
					}
				});
			}
			else
			{
				Blackout(() => 
				{
					deck.Enter(enterAction);
				});
			}
			break;
		}
		case Category.MIX:
		{
			MixCardScene mix = GetOrAddComponent<MixCardScene>(m_scene);
			SetState(STATE.MIX);
			Blackout(() =>
			{
				mix.Enter(enterAction);
			});
			break;
		}
		case Category.EVOL:
		{
			EvolCardScene evol = GetOrAddComponent<EvolCardScene>(m_scene);
			SetState(STATE.EVOL);
			Blackout(() =>
			{
				evol.Enter(enterAction);
			});
			break;
		}
		case Category.SELL:
		{
			SellCardScene sell = GetOrAddComponent<SellCardScene>(m_scene);
			SetState(STATE.SELL);
			Blackout(() =>
			{
				sell.Enter(enterAction);
			});
			break;
		}
		case Category.PICTBOOK:
		{
			PictbookScene pictbook = GetOrAddComponent<PictbookScene>(m_scene);
			SetState(STATE.PICTBOOK);
			Blackout(() =>
			{
				pictbook.Enter();
			});
			break;
		}
		case Category.LIMITUP:
		{
			// Neither limit-up case changes the state or fades; input is turned on directly and
			// leaving only shows the category window again.
			var limitup = GetOrAddComponent<LimitupScene>(m_scene);
            limitup.Enter(() => {
                SetupCategoryWindow();
			});
			EL_Singleton<EX2D_GUIController>.I.enable = true;
			break;
		}
		case Category.WAREHOUSE:
		{
			SetState(STATE.WAREHOUSE);
			// Blackout has no callback here, so Enter runs at once while the fade is still in
			// progress; MATERIALBOX below does the same.
			Blackout();
			var scene = GetOrAddComponent<WarehouseScene>(m_scene);
			scene.Enter(enterAction);
			break;
		}
		case Category.LIMITHOUSEUP:
		{
			var scene = GetOrAddComponent<WarehouseLimitupScene>(m_scene);
			scene.Enter(() =>
            {
				SetupCategoryWindow();
			});
			EL_Singleton<EX2D_GUIController>.I.enable = true;
			break;
		}
		case Category.MATERIALBOX:
		{
			SetState(EditCardManager.STATE.MATERIALBOX);
			Blackout();
			var material = GetOrAddComponent<MaterialBoxScene>(m_scene);
			material.Enter(enterAction);
			break; 
		}
		case Category.DECOMPO:
		{
			DecompoCardScene decompo = GetOrAddComponent<DecompoCardScene>(m_scene);
			SetState(EditCardManager.STATE.DECOMPO);

			Blackout(() =>
			{
				decompo.Enter(enterAction);
			});
			break;
		}
		case Category.EXCHANGE:
		{
			CardExchangeScene c_change = GetOrAddComponent<CardExchangeScene>(m_scene);
			SetState(EditCardManager.STATE.EXCHANGE);
			
			Blackout(() =>
			{
				c_change.Enter(enterAction);
			});
			break;
		}
		}
	}
	
	/// <summary>
	/// Returns the existing component of type T on the object or adds one, so reopening the same
	/// category reuses its scene component.
	/// </summary>
	private T GetOrAddComponent<T>(UnityEngine.GameObject go)
		where T : UnityEngine.Component
	{
		T t;
		t = go.GetComponent<T>();
		if (t != null)
			return t;
		return go.AddComponent<T>();
	}
	
	/// <summary>
	/// Fades out over 0.25 seconds; when the fade ends it turns input back on, destroys atlas
	/// textures with no references, unloads unused assets and only then calls onFinish.
	/// </summary>
	private void Blackout(FaderManager.OnFaderCompleteDelegate onFinish = null)
	{
		EL_Singleton<FaderManager>.GetInstance().FadeOut_MasterWithSec(0.25f, () => 
		{
			EL_Singleton<EX2D_GUIController>.I.enable = true;
			//	余ったアトラステクスチャをDestroyする.
			AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
			if (atlasBundleManager != null)
			{
				atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
			}
			Resources.UnloadUnusedAssets();
			if (onFinish != null)
				onFinish();
		});
	}
	
	/// <summary>
	/// 保有している倉庫のカードを格納するリストの初期化
	/// されているフラグもOFFにする
	/// </summary>
    private void InitWarehouseData()
    {
		PlayersStatus ps = PlayersStatus.I;
        int no;
        int warehouseNum = ps.GetWarehouseNum();
        
		m_selectedWarehouseNo = ps.GetSelectedWarehouseNo();
        
		m_warehouseCardListData = new List<WarehouseCardListData>();
        
		for (int i = 0; i < warehouseNum; i++)
		{
            no = ps.GetWarehouseNo(i);
            AddAllWarehouseCardList(no);
        }
    }
	
	/// <summary>
	/// Stops queued image downloads and frees middle textures before the window is shown. An
	/// existing window is only reactivated and refreshed, so the prefab choice and the unlock
	/// notices below run only when the window is first built.
	/// </summary>
	private void SetupCategoryWindow()
	{
		//	カードナビで読み進めたときに画像が残っているので解放する.
		NetworkRequestManager.GetInstance().cancelCurrentlyImageByPathSuccessively();
		if(EL_Singleton<EditCardTextureManager>.GetInstance() != null)
		{
			ReleaseMiddleCardTexture();
			AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
			if (atlasBundleManager != null)
			{
				atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
			}
			Resources.UnloadUnusedAssets();
		}
		if(EL_Singleton<EditCardTutorialManager>.GetInstance() != null)
		{
			EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();
		}
		GameManager.I.InvokeTopMenu(true);
		
		if (m_categoryWindow != null)
		{
			m_categoryWindow.gameObject.SetActive(true);
			m_categoryWindow.Refresh();
			return;
		}
		
		GameObject go = null;
		// The prefab variant depends on whether the warehouse status is 0 or 1 and whether the
		// card exchange status is 0.
		if (PlayersStatus.I.warehouseStatus == 1 || PlayersStatus.I.warehouseStatus == 0)
		{
			if (PlayersStatus.I.GetCardExchangeStatus() == 0)
			{
				go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/EditCard/Common/EditCardCategoryWindowLv100")) as UnityEngine.GameObject;
			}
			else
			{
				go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/EditCard/Common/EditCardCategoryWindowLv100WithCardExchange")) as UnityEngine.GameObject;
			}
		}
		else
		{
			if (PlayersStatus.I.GetCardExchangeStatus() == 0)
			{
				go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/EditCard/Common/EditCardCategoryWindow")) as UnityEngine.GameObject;
			}
			else
			{
				go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/EditCard/Common/EditCardCategoryWindowWithCardExchange")) as UnityEngine.GameObject;
			}
		}
		
		go.transform.parent = this.transform;
		go.transform.localPosition = new UnityEngine.Vector3(0, 0, 0);
		m_categoryWindow = go.GetComponent<EditCardCategoryWindow>();
		// The window is initialized before the unlock checks, which may open dialogs over it.
		m_categoryWindow.Initialize(this);
		
		// マテリアルボックスを開放した際の、ダイアログを作成
        this.CreateMaterialBoxDialog();
		// 倉庫を開放した際の、ダイアログを作成
        this.CreateWarehouseDiaLog();
		// カード交換を開放した際の、ダイアログを作成
        this.CreateCardExchangeOpenDialog();
		// 一括進化を開放した際の、ダイアログを作成
	    this.CreateBulkEvolveOpenDialog();
	}
	
	/// <summary>
	/// マテリアルボックスを開放した際の、ダイアログを作成
	/// </summary>
	private void CreateMaterialBoxDialog()
	{
		// チェックされてなかったら終了
		if (PlayersStatus.I.getMaterialBoxStatus() != 1) 
		{
			return ;
		}

		// サーバーにチェックされた通知を行う
		NetworkRequestManager.GetInstance().requestSetMaterialBoxStatus(2, this.SetMaterialBoxStatusComplete);
	}

	/// <summary>
	/// マテリアルボックスを開放した際の、ダイアログを作成/コールバック
	/// </summary>
	private void SetMaterialBoxStatusComplete(int status)
	{
		// ステータスで制御
		if (status == 1) 
		{
			// ダイアログ
			var go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
			var message = GameString.GetString("MATERIALBOX_NEW_OPEN");
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);		
			
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
			UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
			// プレイヤーステータスのメンバへ保存
			PlayersStatus.I.setMaterialBoxStatus(2);
		}
		else
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, status, (_result) =>
			{
				NetworkRequestManager.GetInstance().requestSetMaterialBoxStatus(2, this.SetMaterialBoxStatusComplete);
			});			
		}
	}

	/// <summary>
	/// 倉庫を開放した際の、ダイアログを作成
	/// </summary>
	private void CreateWarehouseDiaLog()
	{
		// チェックされてなかったら終了
		if (PlayersStatus.I.warehouseStatus != 0)
		{
			return ;
		}

		// サーバーにチェックされた通知を行う
		NetworkRequestManager.GetInstance().requestUserWarehouseStatus(AbstractNetworkAction.userId, 0, this.OnWarehouseStatus);
	}
	/// <summary>
	/// The result is not checked: the notice is shown and the local status becomes 1 whatever the
	/// server returned.
	/// </summary>
	private void OnWarehouseStatus(int result)
	{
		string message = GameString.GetString("CARD_WAREHOUSE_NEW_OPEN");


		OpenImprovementDialog(message);
		PlayersStatus.I.warehouseStatus = 1;
	}

	/// <summary>
	/// カード交換を開放した際の、ダイアログを作成
	/// </summary>
	private void CreateCardExchangeOpenDialog()
	{
		// チェックされてなかったら終了
		if (PlayersStatus.I.GetCardExchangeStatus() != 1)
		{
			return ;
		}

		// サーバーにチェックされた通知を行う
		NetworkRequestManager.GetInstance().requestCardExchangeState(AbstractNetworkAction.userId, this.OnCardExchangeState);
	}
	/// <summary>
	/// As with the warehouse, the result is not checked before the notice is shown and the local
	/// status set to 2.
	/// </summary>
	private void OnCardExchangeState(int result)
	{
        string message = GameString.GetString("CARD_EXCHANGE_NEW_OPEN");

        OpenImprovementDialog(message);
		PlayersStatus.I.SetCardExchangeStatus(2);
	}
	
	/// <summary>
	/// 一括進化を開放した際の、ダイアログを作成
	/// </summary>
	private void CreateBulkEvolveOpenDialog()
	{
		// チェックされてなかったら終了
		if (PlayersStatus.I.bulkEvolUserOpenStatus != 1)
		{
			return ;
		}

		// サーバーにチェックされた通知を行う
		var action = new BulkEvolveStatusAction();
		action.Connect(AbstractNetworkAction.userId, (result) =>
		{
			if(result < 0)
			{
				return;
			}
			
			PlayersStatus.I.bulkEvolUserOpenStatus = 2;
			string message = GameString.GetString("CARD_BULK_EVOLVE_NEW_OPEN");
			OpenImprovementDialog(message);
		});
	}

	// 機能解放ダイアログ生成
	private void OpenImprovementDialog(string message)
	{	
		StartCoroutine(ShowDialog(message));
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
	}
	
	/// <summary>
	/// Polls every 0.5 seconds until DialogManager has no dialog, then creates the notice and
	/// waits, checking again on each resume, until its close delegate sets onClicked.
	/// </summary>
	private IEnumerator ShowDialog(string iMessage)
	{
		bool onClicked = false;
		
		while (true)
		{
			if(EL_Singleton<DialogManager>.GetInstance().GetDialog() == null)
			{
				//	ダイアログがなくなったらループ終了
				break;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
		
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, iMessage);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);		
		
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
		{
			onClicked = true;
		});
		
		
		while (true)
		{
			if(onClicked == true)
			{
				//	ボタンが押されたらループ終了
				break;
			}
			
			yield return new WaitForSeconds(0f);
		}
		yield return 0;
	}

	/// <summary>
	/// After this the next SetupCategoryWindow builds a fresh window and runs the unlock checks
	/// again.
	/// </summary>
	public void DestoryCategoryWindow()
	{
		if (m_categoryWindow != null)
		{
			UnityEngine.Object.Destroy(m_categoryWindow.gameObject);
			m_categoryWindow = null;
		}
	}

	/// <summary>
	/// The two flags route the index to the list the status view card came from; otherwise
	/// GetCardInfo uses the main or exchange list by category.
	/// </summary>
	public long GetId(int index)
	{
        if (isFromMaterialBox)
		{
			return m_materialBoxCardInfoList[index].id;
		}
		else if (isFromMaterialAll)
		{
			return m_allMaterialBoxCardInfoList[index].id;
		}
		return GetCardInfo(index).id;
	}

    public int GetCardId(int index)
    {
        if (isFromMaterialBox)
        {
            return m_materialBoxCardInfoList[index].cardID;
        }
        else if (isFromMaterialAll)
        {
            return m_allMaterialBoxCardInfoList[index].cardID;
        }
        return GetCardInfo(index).cardID;
	}

	/// <summary>
	/// Reads from the same list GetId would use; a missing entry counts as not favourite, and any
	/// positive value counts as favourite.
	/// </summary>
	public bool IsFavorite(int index)
	{
		EditCardInfo info;
		if (isFromMaterialBox)
		{
			info = GetCardInfoFromMaterialBox(index);
		}
		else if (isFromMaterialAll)
		{
			info = GetCardInfoFromMaterialBoxAll(index);
		}
		else
		{
			info = GetCardInfo(index);
		}
		
		if (info == null)
		{
			return false;
		}
		return info.favorite > 0;
	}

	/// <summary>
	/// Writes only the local info, storing 1 for true and 0 for false.
	/// </summary>
	public void SetFavorite(int index, bool isEnable)
	{
		EditCardInfo info;
		if (isFromMaterialBox)
		{
			info = GetCardInfoFromMaterialBox(index);
		}
		else if (isFromMaterialAll)
		{
			info = GetCardInfoFromMaterialBoxAll(index);
		}
		else
		{
			info = GetCardInfo(index);
		}
		
		info.favorite = (isEnable == false) ? 0 : 1;
	}

    /// <summary>
    /// A serial id of 0 is matched by cardID among entries whose id is also 0; any other id is
    /// matched by id alone. Searches the current main or exchange list and returns null when
    /// nothing matches.
    /// </summary>
    public EditCardInfo SearchCardInfoByID(long id, int cardID = 0) {
        if( id == 0 ) { 
            return GetCardInfoList().Where(i => i.cardID == cardID && i.id == 0L).FirstOrDefault();
        } else {
            return GetCardInfoList().Where(i => i.id == id).FirstOrDefault();
        }
    }
    
	/// <summary>
	/// Same matching rules as SearchCardInfoByID, applied to m_materialBoxCardInfoList; a null or
	/// empty list gives null.
	/// </summary>
	public EditCardInfo SearchCardInfoFromMaterialBox(long id, int cardID)
	{
		if (m_materialBoxCardInfoList == null || m_materialBoxCardInfoList.Count <= 0)
		{
			return null;
		}
        if( id == 0 ) {
            return m_materialBoxCardInfoList.Where(i => i.cardID == cardID && i.id == 0L).FirstOrDefault();
        } else {
            return m_materialBoxCardInfoList.Where(i => i.id == id).FirstOrDefault();
        }
	}
	
	/// <summary>
	/// Matches by cardID alone, since the unfiltered material box list is looked up per card kind.
	/// </summary>
	public EditCardInfo SearchCardInfoFromMaterialBoxAll(int cardID)
	{
		if (m_allMaterialBoxCardInfoList == null || m_allMaterialBoxCardInfoList.Count <= 0)
		{
			return null;
		}
        return m_allMaterialBoxCardInfoList.Where(i => i.cardID == cardID).FirstOrDefault();
	}

	/// <summary>
	/// Returns null when the list is null or the index is at or past its end.
	/// </summary>
	public EditCardInfo GetCardInfo(int index)
	{
		List<EditCardInfo> list = GetCardInfoList();
		if (list == null || list.Count <= index)
		{
			return null;
		}
		return list[index];
	}
	
	/// <summary>
	/// EXCHANGE reads the exchange list; every other category reads m_cardInfoList, whatever box it
	/// currently holds.
	/// </summary>
	public List<EditCardInfo> GetCardInfoList()
	{
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			return m_cardExchangeInfoList;
		}
		
		return m_cardInfoList;
	}
	
	public List<UserCardData> GetCardDataList()
	{
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			return m_cardExchangeDataList;
		}
		
		return m_cardDataList;
	}

	/// <summary>
	/// Replaces the list reference for the current category; the filtered view is not updated here.
	/// </summary>
	public void SetCardInfoList(List<EditCardInfo> list)
	{
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			m_cardExchangeInfoList = list;
		}
		else
		{
			m_cardInfoList = list;
		}
	}
	
	public void SetCardDataList(List<UserCardData> list)
	{
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			m_cardExchangeDataList = list;
		}
		else
		{
			m_cardDataList = list;
		}
	}
	
	/// <summary>
	/// Returns null when the index is at or past the end of m_materialBoxCardInfoList.
	/// </summary>
	public EditCardInfo GetCardInfoFromMaterialBox(int index)
	{
		if (index >= m_materialBoxCardInfoList.Count)
		{
			return null;
		}
		return m_materialBoxCardInfoList[index];
	}

	public EditCardInfo GetCardInfoFromMaterialBoxAll(int index)
	{
		if (m_allMaterialBoxCardInfoList == null || m_allMaterialBoxCardInfoList.Count <= 0 || index >= m_allMaterialBoxCardInfoList.Count)
		{
			return null;
		}
		return m_allMaterialBoxCardInfoList[index];
	}
	
	/// <summary>
	/// Treats offset as a page number: count 20 and offset 2 return entries 40 to 59 of the
	/// unfiltered list, fewer on the last page.
	/// </summary>
	public EditCardInfo[] GetCardInfo(int count, int offset){
        List<EditCardInfo> list = GetCardInfoList();
        return list.Skip(count * offset).Take(count).ToArray();
    }
    
	/// <summary>
	/// Unlike GetCardInfo this also rejects negative indexes.
	/// </summary>
	public EditCardInfo GetCardInfoFiltered(int index)
	{
		List<EditCardInfo> list = GetCardInfoListFiltered();
		if (list == null || list.Count <= index || index < 0)
		{
			return null;
		}
		return list[index];
	}
	
	/// <summary>
	/// Same page slicing as the unfiltered overload, over the filtered view; null when that view is
	/// null.
	/// </summary>
	public EditCardInfo[] GetCardInfoFiltered(int count, int offset){
		List<EditCardInfo> list = GetCardInfoListFiltered();
		if (list == null)
		{
			return null;
		}
		return list.Skip(count * offset).Take(count).ToArray();
	}
    
	/// <summary>
	/// EXCHANGE reads the similarity-filtered exchange list; other categories read the output of
	/// the filter chain.
	/// </summary>
	public List<EditCardInfo> GetCardInfoListFiltered()
	{
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			return m_filteredCardExchangeInfoList;
		}
		
        return m_attrFilteredCardInfoList;
    }
    
	public void SetCardInfoListFiltered(List<EditCardInfo> list)
	{
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			m_filteredCardExchangeInfoList = list;
		}
		else
		{
			m_attrFilteredCardInfoList = list;
		}
	}
	
	/// <summary>
	/// Counts the filtered view, the number of cards the inventory can show.
	/// </summary>
	public int GetCurrentShowCardListCount(){
		List<EditCardInfo> list = GetCardInfoListFiltered();
		if (list != null)
		{
			return list.Count;
		}
		return 0;
	}

	/// <summary>
	/// Counts the unfiltered list for the current category.
	/// </summary>
	public int GetCurrentCardListCount()
	{
		List<EditCardInfo> list = GetCardInfoList();
		if (list != null)
		{
			return list.Count;
		}
		return 0;
	}

	/// <summary>
	/// Returns cards with a positive order for deckNo, sorted by that 1-based slot order; the
	/// material box list is used instead only when isCheck is true and the material box is shown.
	/// </summary>
	public EditCardInfo[] SearchDeckCardInfos(int deckNo, bool isCheck = false)
	{
		List<EditCardInfo> list = GetCardInfoList();
		if (isCheck && m_nowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
		{
			list = m_materialBoxCardInfoList;
		}
		return list.Where(i => i.getDeckOrder(deckNo) > 0).OrderBy(i => i.getDeckOrder(deckNo)).ToArray();
	}

	/// <summary>
	/// 全てのデッキからデッキに入っていカードを取って来て、重複削除
	/// </summary>
	public HashSet<EditCardInfo> GetAllDeckCardInfosAsHashSet()
	{
		var list = GetCardInfoList();
		if (m_nowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
		{
			list = m_materialBoxCardInfoList;
		}
		var retList = new List<EditCardInfo>();
		var deckNum = MAX_DECK_LIMIT;
		for (int i = 0; i < deckNum; i++)
		{
			retList.AddRange(list.Where(x => x.getDeckOrder(i) > 0).OrderBy(x => x.getDeckOrder(i)));
		}
		// 重複削除（フレンズ編成でも使用するため、同一カードの場合も個体で区別する）
		return new HashSet<EditCardInfo>(retList);
	}
	
	//　メインデッキのドラゴンを取るために必要
	public EditCardInfo[] GetDeckCardInfosCheckNowCardBoxType(int deckNo)
	{
		var list = GetCardInfoList();
		if (m_nowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
		{
			list = m_materialBoxCardInfoList;
		}
		
		return list.Where(i => i.getDeckOrder(deckNo) > 0).OrderBy(i => i.getDeckOrder(deckNo)).ToArray();
	}

	/// <summary>
	/// Fills one result slot per requested card ID with distinct cards in list order. Example: IDs
	/// [5, 5] with copies of card 5 at serials 11 then 12 give slot 0 serial 11; serial 11 is then
	/// skipped for slot 1, which takes 12. Slots whose ID is 0 or that find no free copy stay null.
	/// </summary>
	public EditCardInfo[] SearchCardInfosForAutoSet(int [] cardIDArray)
	{
		var retInfos = new EditCardInfo[cardIDArray.Length];
		var isSearchedCard = new bool[cardIDArray.Length];
		List<long> usingIds = new List<long>();

		List<EditCardInfo> cardList = GetCardInfoList();

		for (int listIndex = 0, listCount = cardList.Count; listIndex < listCount; listIndex++)
		{
			EditCardInfo checkedInfo = cardList[listIndex];
			if (checkedInfo == null)
			{
				continue;
			}

			for (int cardIndex = 0; cardIndex < cardIDArray.Length; cardIndex++)
			{
				int nowSearchCount = 0;
				if (isSearchedCard[cardIndex])
				{
					nowSearchCount++;
					continue;
				}
				
				//	初期で入っている最初と2枚目のカードIDが0になっているので、対策.
				if (cardIDArray[cardIndex] == 0)
				{
					nowSearchCount++;
					continue;
				}

				if (checkedInfo.cardID == cardIDArray[cardIndex])
				{
					if (usingIds.Contains(checkedInfo.id))
					{
						continue;
					}
					// 同じカードを取らないよーにしよっと
					retInfos[cardIndex] = checkedInfo;
					isSearchedCard[cardIndex] = true;
					usingIds.Add(checkedInfo.id);
					nowSearchCount++;

					if (nowSearchCount >= cardIDArray.Length)
					{
						return retInfos;
					}
				}
			}
		}
		
		return retInfos;
	}

	/// <summary>
	/// In the deck box, takes a matching unselected card other than the base, ordering favourites
	/// and cards in a deck last, and falls back to the material box when none is found. In the
	/// material box the order of the two sources is reversed.
	/// </summary>
	public EditCardInfo FindInfoByCardIDForEvol( int cardID, long baseID )
	{
		EditCardInfo info;
		if(NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeDECK)
		{
			info = (from i in GetCardInfoList() where i.cardID == cardID && i.id != baseID where !i.IsSelected orderby i.favorite == 1 || i.IsInAnyDeck() select i).FirstOrDefault();
			if(info == null && m_allMaterialBoxCardInfoList != null && m_allMaterialBoxCardInfoList.Count > 0)
			{
				info = FindInfoByCardIDFromMaterialBox(cardID);
			}
		}
		else
		{
			info = FindInfoByCardIDFromMaterialBox(cardID);
			if(info == null)
			{
				info = (from i in m_materialBoxCardInfoList where i.cardID == cardID && i.id != baseID where !i.IsSelected orderby i.favorite == 1 || i.IsInAnyDeck() select i).FirstOrDefault();
			}
		}
		return info;
	}
	
	/// <summary>
	/// Returns the first material box entry for the card that still has unselected copies: hold 3
	/// with selectCount 2 qualifies, hold 3 with selectCount 3 does not.
	/// </summary>
	public EditCardInfo FindInfoByCardIDFromMaterialBox(int cardID)
	{
		if (m_allMaterialBoxCardInfoList == null || m_allMaterialBoxCardInfoList.Count <= 0)
		{
			return null;
		}
		return (from i in m_allMaterialBoxCardInfoList where i.cardID == cardID where i.isMaterialBoxCard && i.selectCount < i.materiaCardHoldCount select i).FirstOrDefault();
	}

	/// <summary>
	/// Material box cards report the hold count from the unfiltered material list; individual cards
	/// are counted as list entries with the same cardID, from the list that holds them for the box
	/// on show.
	/// </summary>
	public int GetCardCount(EditCardInfo cardInfo)
	{
		if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
		{
			if (cardInfo.isMaterialBoxCard)
			{
				return m_allMaterialBoxCardInfoList == null ? 0 : m_allMaterialBoxCardInfoList.Where(i => i.cardID == cardInfo.cardID).FirstOrDefault().materiaCardHoldCount;
			}
			else
			{
				return m_materialBoxCardInfoList.Where(i => i.cardID == cardInfo.cardID).Count();
			}
		}
		else
		{
			if (cardInfo.isMaterialBoxCard)
			{
				return m_allMaterialBoxCardInfoList == null ? 0 : m_allMaterialBoxCardInfoList.Where(i => i.cardID == cardInfo.cardID).FirstOrDefault().materiaCardHoldCount;
			}
			else
			{
				return GetCardInfoList().Where(i => i.cardID == cardInfo.cardID).Count();
			}
		}
	}

	/// <summary>
	/// Counts non-favourite copies of a card in the current list, whether or not they are in a
	/// deck.
	/// </summary>
	public int GetCardCountNotFavorite(int cardID)
	{
		return GetCardInfoList().Where(i => i.cardID == cardID && i.favorite == 0).Count();
	}

	/// <summary>
	/// Index of the last page of the filtered view: 45 cards at 20 per page give ceil(2.25) - 1 =
	/// 2, and an empty view gives -1.
	/// </summary>
	public int GetPageMax(int countPerPage)
	{
		var list = GetCardInfoListFiltered();
		return UnityEngine.Mathf.CeilToInt((float)list.Count / (float)countPerPage) - 1;
	}

	/// <summary>
	/// Serial ids of cards that are neither favourite nor in any deck, boxed in an ArrayList.
	/// </summary>
	public ArrayList GetCardIdsnotFavDeck()
	{
		var tmp = GetCardInfoList().Where(i => i.favorite == 0 && i.IsInAnyDeck() == false).ToArray();

		var ai = new ArrayList();
		for (int i = 0; i < tmp.Length; ++i)
			ai.Add(tmp[i].id);
		return ai;
	}

	/// <summary>
	/// Finds the viewed card in the filtered view (by cardID when the serial is 0) and returns the
	/// entry offset places away; with offset 1 at the last index, or when the card is not found, it
	/// returns null.
	/// </summary>
	private EditCardInfo SearchCardInfo(long id, int offset, int cardID)
	{
		var list = GetCardInfoListFiltered();
        if( id == 0 ){
            for (int i = 0; i < list.Count; i++) {
                if (list[i].cardID == cardID) {
                    if (i + offset >= 0 && i + offset < list.Count) {
                        return list[i + offset];
                    } else {
                        return null;
                    }
                }
            }
        }else{
            for (int i = 0; i < list.Count; i++) {
                if (list[i].id == id) {
                    if (i + offset >= 0 && i + offset < list.Count) {
                        return list[i + offset];
                    } else {
                        return null;
                    }
                }
            }        
        }
        return null;
	}

	/// <summary>
	/// Single completion slot for LetMaterialBoxReflesh; a second call before the first finishes
	/// replaces it.
	/// </summary>
	private System.Action m_onComplete;

	/// <summary>
	/// First forces an unfiltered fetch of all material box cards, then continues in
	/// OnAllMaterialBoxReflesh.
	/// </summary>
	public void LetMaterialBoxReflesh(System.Action onComplete = null)
	{
		m_onComplete = onComplete;
		RequestMaterialBoxCardInfoFromCardInventory(false, OnAllMaterialBoxReflesh, true, false);
	}
	
	private void OnAllMaterialBoxReflesh()
	{
		// With the material box shown, a second network fetch with the current filters refreshes
		// the displayed list; otherwise the material box side lists are cleared and the callback
		// runs.
		if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
		{
			RequestMaterialBoxCardInfoFromCardInventory(false, OnMaterialBoxReflesh, false, true);
		}
		else
		{
			ForceCardCacheClear();
			if (m_onComplete != null)
			{
				m_onComplete();
			}
		}
	}

	/// <summary>
	/// Re-sorts and filters the freshly fetched list, then reloads small images around the current
	/// page and finishes with the stored callback.
	/// </summary>
	private void OnMaterialBoxReflesh()
	{
		RefreshNowDisplayCardList();
		RequestImageSmallNearCurrentInventoryPage(m_onComplete, true);
	}

	private System.Action m_onRequestCardInfoComplete;
	private bool m_isRefreshCardList;
	/// <summary>
	/// EXCHANGE always fetches the exchange list. Other categories call onComplete at once when
	/// isUseCache can serve the data, and otherwise request the full card list and keep the
	/// callback and flag for a retry.
	/// </summary>
	public void RequestCardInfo(System.Action onComplete, bool isRefreshCardList = true)
	{
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			RequestCardExchangeInfo(onComplete);
			return;
		}
		
		m_isRefreshCardList = isRefreshCardList;

		// isUseCache has side effects: it may clear and re-sort the existing infos or rebuild them
		// from the static cache.
		if (isUseCache(m_isRefreshCardList))
		{
			onComplete();
			return;
		}
		m_onRequestCardInfoComplete = onComplete;
		NetworkRequestManager.GetInstance().requestUserCardList(AbstractNetworkAction.userId, 0, OnFinishRequestCardInfo);
	}

	/// <summary>
	/// A negative result asks to retry, and a No answer moves to the FATAL scene. On success the
	/// list is rebuilt and the AS/SS lists from the response replace the stored ones before the
	/// callback runs.
	/// </summary>
	private void OnFinishRequestCardInfo(int result, List<UserCardData> list,
		List<List<string>> asList, List<List<string>> ssList)
	{
		if(result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (_result) =>
			{
				if (_result == DialogManager.RESULT_NO )
				{
					GameManager.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					RequestCardInfo(m_onRequestCardInfoComplete, m_isRefreshCardList);
				}
			});
		}
		else
		{
			UpdateCardInfoGeneric(list);
			m_ASList = asList;
			m_SSList = ssList;
			
			m_onRequestCardInfoComplete();
		}
    }
    
	/// <summary>
	/// 倉庫と現在のカード情報を入れ替える.
	/// </summary>
	public void ExchangeCardAndWarehouseCard()
	{
		List<EditCardInfo> tmpCardInfo = m_cardInfoList;
		m_cardInfoList = GetNowWarehouseCardInfoList();
		SetNowWarehouseCardInfoList(tmpCardInfo);

		List<UserCardData> tmpCardData = m_cardDataList;
		m_cardDataList = GetNowWarehouseCardDataList();
		SetNowWarehouseCardDataList(tmpCardData);

		List<UserCardData> tmpCardDataCache = userCardDataListCache;
		userCardDataListCache = GetNowUserWarehouseCardDataListCache();
		SetNowUserWarehouseCardDataListCache(tmpCardDataCache);
	}
	
	/// <summary>
	/// 通信エラーの際カードと倉庫カードを元に戻す
	/// </summary>
	private void RevertCardAndWarehouseCard()
	{
		if (EL_Singleton<WarehouseScene>.GetInstance().GetState() == WarehouseScene.Warehouse.WAREHOUSE)
		{
			ExchangeCardAndWarehouseCard();
		}
	}

	/// <summary>
	/// マテリアルボックスとカードを入れ替える.
	/// </summary>
	public void ExchangeCardAndMaterialBoxCard()
	{
		List<EditCardInfo> tmpCardInfo = m_cardInfoList;
		m_cardInfoList = m_materialBoxCardInfoList;
		m_materialBoxCardInfoList = tmpCardInfo;

		List<UserCardData> tmpCardData = m_cardDataList;
		m_cardDataList = m_materialBoxCardDataList;
		m_materialBoxCardDataList = tmpCardData;

		List<UserCardData> tmpCardDataCache = userCardDataListCache;
		userCardDataListCache = userMaterialBoxCardDataListCache;
		userMaterialBoxCardDataListCache = tmpCardDataCache;
	}
	
	private System.Action m_onRequestWarehouseCardInfoComplete;

	/// <summary>
	/// 倉庫のカード情報のリクエスト
	/// </summary>
	/// <param name="targetWarehouseNo">閲覧する倉庫の番号.</param>
	/// <param name="isExchange">現在のキャッシュを入れ替えるかどうか.</param>
	public void RequestWarehouseCardInfo(int targetWarehouseNo, bool isExchange, bool isRefreshCardList, System.Action onComplete)
	{
		m_targetWarehouseNo = targetWarehouseNo;
		m_isRefreshCardList = isRefreshCardList;

		if (isExchange)
		{
			ExchangeCardAndWarehouseCard();
		}
		if (EL_Singleton<WarehouseScene>.GetInstance().GetState() == WarehouseScene.Warehouse.DECK)
		{
			RequestCardInfo(onComplete, m_isRefreshCardList);
		}
		else if (EL_Singleton<WarehouseScene>.GetInstance().GetState() == WarehouseScene.Warehouse.WAREHOUSE)
		{
			// After the swap the main fields hold the warehouse lists, so this cache check looks
			// at the warehouse's own data.
			if (isUseCache(true))
			{
				onComplete();
			}
			else
			{
				m_onRequestWarehouseCardInfoComplete = onComplete;
				NetworkRequestManager.GetInstance().requestUserWarehouseCardList(AbstractNetworkAction.userId, 0, m_targetWarehouseNo, OnFinishRequestWarehouseCardInfo);
			}
		}
	}
	
	private int m_targetWarehouseNo;
	/// <summary>
	/// The retry passes isExchange false because the first call already swapped the lists.
	/// </summary>
	private void OnFinishRequestWarehouseCardInfo(int result, ArrayList list)
	{
		if(result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (_result) =>
			{
				if (_result == DialogManager.RESULT_NO)
				{
					GameManager.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					RequestWarehouseCardInfo(m_targetWarehouseNo, false, m_isRefreshCardList, m_onRequestWarehouseCardInfoComplete);
				}
			});
		}
		else
		{
			UpdateWarehouseCardInfo(list);
			m_onRequestWarehouseCardInfoComplete();
		}
	}
	
	/// <summary>
	/// 倉庫の変更
	/// </summary>
	/// <param name="warehouseNo">選択した倉庫の倉庫番号</param> 
	/// <param name="onComplete">倉庫表示完了した際のコールバック</param> 
    public void ChangeWarehouse(int warehouseNo, System.Action onComplete)
	{
		PlayersStatus ps = PlayersStatus.I;
		if (ps.IsOpenWarehouse(warehouseNo) == false)
			return ;

		RevertCardAndWarehouseCard();

		// 選択中の倉庫の更新
		m_selectedWarehouseNo = warehouseNo;

		// カード変更を保存
		ps.SetSelectedWarehouseNo(m_selectedWarehouseNo);

		bool isExcange = false;
		bool isRefreshCardList = false;
		// Only in the warehouse view are the new warehouse's lists swapped in and refreshed; in
		// the deck view the main list is requested as it is.
		if (EL_Singleton<WarehouseScene>.GetInstance().GetState() == WarehouseScene.Warehouse.WAREHOUSE)
		{
			isExcange = true;
			isRefreshCardList = true;
		}
		
		RequestWarehouseCardInfo(m_selectedWarehouseNo, isExcange, isRefreshCardList, onComplete);
	}

	/// <summary>
	/// In the deck box without force, this is RequestCardInfo. Otherwise the material box is
	/// fetched with the filters from PlayersStatus, unless they match the last fetch and the cache
	/// is usable; if neither box type matches, onComplete runs at once.
	/// </summary>
	public void RequestMaterialBoxCardInfoFromCardInventory(bool isExchange, System.Action onComplete, bool isForceRequestAllMaterialBoxCard = false, bool isForceNetworkRequest = false)
	{
		if (isExchange)
		{
			ExchangeCardAndMaterialBoxCard();
		}

		if (!isForceRequestAllMaterialBoxCard && NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeDECK)
		{
			RequestCardInfo(onComplete);
		}
		else if (isForceRequestAllMaterialBoxCard || NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
		{
			m_isForceRequestMaterialBoxCard = isForceRequestAllMaterialBoxCard;
			// Short-circuit order matters: isUseCache, which can change the lists, runs only when
			// the filters are unchanged.
			if (isMaterialFilterUpdated() && isUseCache(true) && !isForceRequestAllMaterialBoxCard && !isForceNetworkRequest)
			{
				RefreshMaterialBoxSelectedInfo();
				onComplete();
			}
			else
			{
				m_onRequestMaterialBoxCardInfoFromCardInventoryComplete = onComplete;
				
				int categoryId = PlayersStatus.I.MaterialBoxFilterCategoryID;
				string filterEvolType = PlayersStatus.I.MaterialBoxFilterEvolType;
				string filterAttr = PlayersStatus.I.MaterialBoxFilterAttr;
				int isEnableAccordingSellLimit = 0;

				// A forced full fetch ignores the stored filters and asks for category 1 with evol
				// type and attribute "-1".
				if (isForceRequestAllMaterialBoxCard)
				{
					categoryId = 1;
					filterEvolType = (-1).ToString();
					filterAttr = (-1).ToString();
				}
				
				// Category 1000 clears the evol and attribute filters and sets the sell-limit flag
				// when PlayersStatus allows standard material, and otherwise falls back to
				// category 1.
				if (categoryId == 1000)
				{
					if (PlayersStatus.I.IsEnableStandardMaterial())
					{
						filterEvolType = (-1).ToString();
						filterAttr = (-1).ToString();
						isEnableAccordingSellLimit = 1;
					}
					else
					{
						categoryId = 1;
					}
				}
				
				// Category 1001 falls back to category 1 with no evol filter when ex-awake
				// evolution is not enabled; the attribute filter is kept.
				if (categoryId == 1001 &&
				    !PlayersStatus.I.isEnableExAwakeEvol)
				{
					categoryId = 1;
					filterEvolType = (-1).ToString();
				}

				// The deck category always sends the sell-limit flag as 1.
				if (CurrentCategory == EditCardManager.Category.DECK)
				{
					isEnableAccordingSellLimit = 1;
				}
				NetworkRequestManager.GetInstance().requestMaterialBoxList(AbstractNetworkAction.userId, categoryId, filterEvolType, isEnableAccordingSellLimit, OnFinishRequestMaterialBoxCardInfoFromCardInventory,filterAttr);
				
			}
		}
		else
		{
			onComplete();
		}
	}

	/// <summary>
	/// マテリアルボックスのカードに選択状態を反映する
	/// </summary>
	public void RefreshDeckBoxSelectedInfo()
	{
		var materialBox = GetCardInfoListFiltered();
		if (materialBox == null || materialBox.Count <= 0)
		{
			return;
		}
		
		EditCardInfo[] selectdCards = new EditCardInfo[]{};
        switch (CurrentCategory)
		{
		case EditCardManager.Category.DECK:
		{
			var deck = EditDeckScene.I;
			selectdCards = deck.GetCurrentDeckContainerCards();
			
			for (int j = 0; j < materialBox.Count; j++)
			{
				for (int i = 0; i < selectdCards.Length; i++)
				{
					if (materialBox[j].cardID == selectdCards[i].cardID)
					{
						deck.UpdateDeckContainer(materialBox[j]);
						deck.ReFocusByDetachExAwake(materialBox[j]);
					}
				}
			}
			break;
		}
		case EditCardManager.Category.EVOL:
		{
			var evol = EL_Singleton<EvolCardScene>.GetInstance();
			evol.changeCardBox();
			break;
		}
		case EditCardManager.Category.WAREHOUSE:
		{
			var warehouse = EL_Singleton<WarehouseScene>.GetInstance();
			selectdCards = warehouse.GetNowSelectedCards();
			
			for (int j = 0; j < materialBox.Count; j++)
			{
				for (int i = 0; i < selectdCards.Length; i++)
				{
					if (materialBox[j].id == selectdCards[i].id)
					{
						materialBox[j].IsSelected = true;
						materialBox[j].IsSettableFavorite = false;
					}
				}
			}
			break;
		}
		case EditCardManager.Category.EXCHANGE:
		{
			var c_scene = CardExchangeScene.I;
			var selectCards = c_scene.GetSettingCardInfoList();
			// Exchange clears every selection first, then marks the selected cards and copies
			// their similarityId so the similarity filter still groups them.
			for (int i = 0; i < materialBox.Count; i++)
			{
				materialBox[i].IsSelected = false;
				materialBox[i].IsSettableFavorite = true;
				
				for (int j = 0; j < selectCards.Count; j++)
				{
					if (materialBox[i].id == selectCards[j].id)
					{
						materialBox[i].IsSelected = true;
						materialBox[i].IsSettableFavorite = false;
						materialBox[i].Original.similarityId = selectCards[j].Original.similarityId;
						break;
					}
				}
			}
			break;
		}
		}
	}

	/// <summary>
	/// マテリアルボックスのカードに選択状態を反映する
	/// </summary>
	public void RefreshMaterialBoxSelectedInfo()
	{
		var materialBox = GetCardInfoListFiltered();
		if (materialBox == null || materialBox.Count <= 0)
		{
			return;
		}
		
		EditCardInfo[] selectdCards = new EditCardInfo[]{};
        switch (CurrentCategory)
		{
            case EditCardManager.Category.DECK:
            {
                var deck = EditDeckScene.I;
                selectdCards = deck.GetSelectdMaterialBoxCardsInfo();
                break;
            }
            case EditCardManager.Category.MIX:
            {
                var mix = EL_Singleton<MixCardScene>.GetInstance();
                if (mix.isMixAfterEvol)
                {
                    selectdCards = mix.materialBuffForEvol;
                }else{
                   selectdCards = mix.GetSelectdMaterialBoxCardsInfo();
                }
                break;
            }
            case EditCardManager.Category.EVOL:
            {
                var evol = EL_Singleton<EvolCardScene>.GetInstance();
                selectdCards = evol.GetSelectdMaterialBoxCardsInfo();
                break;
            }
            case EditCardManager.Category.SELL:
            {
                var sell = EL_Singleton<SellCardScene>.GetInstance();
                selectdCards = sell.GetSelectdMaterialBoxCardsInfo();
                break;
            }
        }
        if (selectdCards != null && selectdCards.Length > 0)
		{
			for (int j = 0; j < materialBox.Count; j++)
			{
				for (int i = 0; i < selectdCards.Length; i++)
				{
					if (materialBox[j].cardID == selectdCards[i].cardID)
					{
						// 素材合成画面でマナを選択している時はマナが選択済みの数を追加
						if (selectdCards[i].IsMateiralBoxManaElement() || selectdCards[i].IsMaterialBoxBreakManaPlusLimitElement())
						{
							// Mana entries take the selected count from the scene entry:
							// manaElementSelectedCount 4 sets both counts on the list entry to 4.
							materialBox[j].selectCount = materialBox[j].manaElementSelectedCount = selectdCards[i].manaElementSelectedCount;
						}
						else
						{
							// Other cards add one per matching selected entry, so two selected
							// copies of the same cardID give selectCount 2 on an entry rebuilt at
							// 0.
							materialBox[j].selectCount += 1;
						}

						materialBox[j].IsSelected = true;
						// The old selected info is given the new data and then replaced by the
						// list entry in the scene's returned array.
						selectdCards[i].SetNewUserCardData(materialBox[j].Original);
                        selectdCards[i] = materialBox[j];
					}
				}
			}
		}
		
		MaterialBoxCardSort();
	}

	/// <summary>
	/// マテリアルボックスのソート方法をリセットする
	/// </summary>
	public void ResetMaterialBoxSortType()
	{
		prevMaterialBoxFilterCategoryID = -1;
		prevMaterialBoxFilterEvolType = string.Empty;
		prevMaterialBoxFilterAtt = string.Empty;
	}

	/// <summary>
	/// マテリアルボックスのソート方法に変化があったかどうか
	/// </summary>
	private bool isMaterialFilterUpdated()
	{
		PlayersStatus ps = PlayersStatus.I;
		
		return (prevMaterialBoxFilterCategoryID == ps.MaterialBoxFilterCategoryID
		        && prevMaterialBoxFilterEvolType == ps.MaterialBoxFilterEvolType
		        && prevMaterialBoxFilterAtt == ps.MaterialBoxFilterAttr);
	}
	
	private System.Action m_onRequestMaterialBoxCardInfoFromCardInventoryComplete;
	
	/// <summary>
	/// Remembered so a retry after a network error repeats the same kind of request; cleared once a
	/// forced fetch succeeds.
	/// </summary>
	private bool m_isForceRequestMaterialBoxCard = false;
	/// <summary>
	/// マテリアルボックスの内容
	/// </summary>
	private void OnFinishRequestMaterialBoxCardInfoFromCardInventory(int result, ArrayList list, SellRewardData sellRewardData, int categoryId, string filterEvolType, string filterAttr)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (_result) =>
			{
				if (_result == DialogManager.RESULT_NO)
				{
					GameManager.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					RequestMaterialBoxCardInfoFromCardInventory(false, m_onRequestMaterialBoxCardInfoFromCardInventoryComplete, m_isForceRequestMaterialBoxCard, true);
				}
			});
		}
		else
		{
			if (!m_isForceRequestMaterialBoxCard)
			{
				prevMaterialBoxFilterCategoryID = categoryId;
				prevMaterialBoxFilterEvolType = filterEvolType;
				prevMaterialBoxFilterAtt = filterAttr;
				if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
				{
					UpdateMaterialBoxCardInfo(list);
					// Only an unfiltered fetch is copied into the unfiltered material box cache;
					// filtered results would miss cards.
					if (prevMaterialBoxFilterCategoryID == 1 && prevMaterialBoxFilterEvolType == (-1).ToString() && prevMaterialBoxFilterAtt == (-1).ToString())
					{
						// カテゴリ指定がないときのデータだけはキャッシュしておく
						m_allMaterialBoxCardInfoList = GetCardInfoList();
						m_allMaterialBoxCardDataList = GetCardDataList();
					}
					RefreshMaterialBoxSelectedInfo();
				}
				else
				{
					// With the deck box shown, the material box result is loaded through the
					// general path, which also sorts and filters it.
					UpdateCardInfo(list);
				}
			}
			else
			{
				m_isForceRequestMaterialBoxCard = false;
				m_allMaterialBoxCardInfoList = new List<EditCardInfo>();
				m_allMaterialBoxCardDataList = new List<UserCardData>();
				for (int i = 0; i < list.Count; i++)
				{
					UserCardData userCardData = (UserCardData)list[i];
					userCardData.ClearLastUserDeckJSONObject();
					m_allMaterialBoxCardDataList.Add(userCardData);
					m_allMaterialBoxCardInfoList.Add(new EditCardInfo(userCardData));
				}
			}

			// The sell reward is stored for both kinds of fetch before the saved callback runs.
			m_sellRewardData = sellRewardData;
			m_onRequestMaterialBoxCardInfoFromCardInventoryComplete();
		}
	}

	/// <summary>
	/// キャッシュしてあるデータを使用するかどうか
	/// </summary>
	private bool isUseCache(bool isRefreshCardList = true){
		if(m_cardInfoList != null && m_cardInfoList.Count > 0){
			if (isRefreshCardList)
			{
				foreach(var x in m_cardInfoList)
					x.Clear();
				
				RefreshNowDisplayCardList();
			}
			return true;
		}
		else if(userCardDataListCache != null && userCardDataListCache.Count > 0){
			UpdateCardInfoFromCache();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds fresh infos from the static cache, skipping any info that Contains reports as already
	/// present, then recomputes deck order and applies the saved sort with its filters.
	/// </summary>
	private void UpdateCardInfoFromCache()
	{
		m_cardInfoList = new List<EditCardInfo>();
		m_cardDataList = userCardDataListCache;
		foreach (UserCardData userCardData in m_cardDataList)
		{
			EditCardInfo cardInfo = new EditCardInfo(userCardData);
			if(m_cardInfoList.Contains(cardInfo)) continue;
			m_cardInfoList.Add(cardInfo);
		}
		RefreshDeckOrder();
		Sort(GetSortType());
	}

	/// <summary>
	/// カード情報の更新
	/// </summary>
	public void UpdateCardInfo(ArrayList rawList)
	{
		SetCardInfoList(new List<EditCardInfo>());
		SetCardDataList(new List<UserCardData>());
		for (int i = 0; i < rawList.Count; i++)
		{
			UserCardData userCardData = (UserCardData)rawList[i];
			userCardData.ClearLastUserDeckJSONObject();
			GetCardDataList().Add(userCardData);
			GetCardInfoList().Add(new EditCardInfo(userCardData));
		}
		if (CurrentCategory != EditCardManager.Category.EXCHANGE)
		{
			userCardDataListCache = m_cardDataList;
			RefreshDeckOrder();
			Sort(GetSortType());
		}
		else
		{
			SetCardInfoListFiltered(GetCardInfoList());
			CardExchangeFilter(m_filterTargetCardExchange);
		}
		System.GC.Collect();
	}

	/// <summary>
	/// Like UpdateCardInfo, but the caller's list object itself becomes the data list, so later
	/// removals from the data list change that object too.
	/// </summary>
	public void UpdateCardInfoGeneric(List<UserCardData> rawList)
	{
		SetCardInfoList(new List<EditCardInfo>());
		SetCardDataList(rawList);
		for (int i = 0; i < rawList.Count; i++)
		{
			UserCardData userCardData = rawList[i];
			userCardData.ClearLastUserDeckJSONObject();
			GetCardInfoList().Add(new EditCardInfo(userCardData));
		}
		if (CurrentCategory != EditCardManager.Category.EXCHANGE)
		{
			userCardDataListCache = m_cardDataList;
			RefreshDeckOrder();
			Sort(GetSortType());
		}
		else
		{
			SetCardInfoListFiltered(GetCardInfoList());
			CardExchangeFilter(m_filterTargetCardExchange);
		}
		System.GC.Collect();
	}

	/// <summary>
	/// マテリアルボックスのカード情報を更新する
	/// </summary>
	public void UpdateMaterialBoxCardInfo(ArrayList rawList)
	{
		m_cardInfoList = new List<EditCardInfo>();
		m_cardDataList = new List<UserCardData>();
		for (int i = 0; i < rawList.Count; i++)
		{
			UserCardData userCardData = (UserCardData)rawList[i];
			userCardData.ClearLastUserDeckJSONObject();
			m_cardDataList.Add(userCardData);
			m_cardInfoList.Add(new EditCardInfo(userCardData));
		}
		userCardDataListCache = m_cardDataList;
		SetCardInfoListFiltered(m_cardInfoList);
		System.GC.Collect();
	}

	/// <summary>
	/// 倉庫カード情報の更新
	/// </summary>
	public void UpdateWarehouseCardInfo(ArrayList rawList)
	{
		m_cardInfoList = new List<EditCardInfo>();

		m_cardDataList = new List<UserCardData>();
		
		for (int i = 0; i < rawList.Count; i++)
		{
			UserCardData userCardData = (UserCardData)rawList[i];
			userCardData.ClearLastUserDeckJSONObject();
			m_cardDataList.Add(userCardData);
			m_cardInfoList.Add(new EditCardInfo(userCardData));
		}
		userCardDataListCache = m_cardDataList;
		RefreshDeckOrder();
		Sort(GetSortType());
		System.GC.Collect();
	}

	/// <summary>
	/// Copies the matching data and info objects from the main lists into the selected warehouse's
	/// lists without removing them; RemoveCardInfos does the removal. Ids not found in the main
	/// lists are skipped.
	/// </summary>
	public void AddWarehouseCardInfos(List<long> ids){
		foreach(var id in ids){
			var index = m_cardDataList.FindIndex(delegate(UserCardData c) 
        	{
           		return c.id == id;
        	});
			if(index >= 0){
				var warehouseDataList = GetNowWarehouseCardDataList();
				if (warehouseDataList != null)
				{
					warehouseDataList.Add(m_cardDataList[index]);
				}
			}
			index = m_cardInfoList.FindIndex(delegate(EditCardInfo c) 
        	{
           		return c.id == id;
        	});
			if(index >= 0){
				if (GetNowWarehouseCardDataList() != null)
				{
					var warehouseInfoList = GetNowWarehouseCardInfoList();
					if (warehouseInfoList != null)
					{
						warehouseInfoList.Add(m_cardInfoList[index]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes by serial id from the current category's data and info lists; the filtered view is
	/// not rebuilt here.
	/// </summary>
	public void RemoveCardInfos(List<long> ids){
		GetCardDataList().RemoveAll(delegate(UserCardData c) 
		{
			return ids.Contains(c.id);
		});
		GetCardInfoList().RemoveAll(delegate(EditCardInfo c) 
		{
			return ids.Contains(c.id);
		});
	}

    /// <summary>
    /// マテリアルカードを消費した時に数を調整する
    /// </summary>
    /// <param name="cardID">Card I.</param>
	private void RefreshCardDataByCardID(int cardID, List<UserCardData> targetList, int value)
	{
		if (targetList == null)
		{
			return ;
		}
		UserCardData findCardData = targetList.Where(c => cardID == c.cardId).FirstOrDefault();
		if (findCardData != null)
		{
			findCardData.materiaCardHoldCount = value;
			if (findCardData.materiaCardHoldCount <= 0  && prevMaterialBoxFilterCategoryID != 1000)
			{
				targetList.Remove(findCardData);
			}
			else
			{
                findCardData.selectCount = 0;
			}
		}
	}
	
	/// <summary>
	/// Info-side version of RefreshCardDataByCardID that also clears the selected flag on entries
	/// it keeps.
	/// </summary>
	private void RefreshCardInfoByCardID(int cardID, List<EditCardInfo> targetList, int value)
	{
		if (targetList == null)
		{
			return ;
		}
		EditCardInfo findCardInfo = targetList.Where(c => cardID == c.cardID).FirstOrDefault();
		if (findCardInfo != null)
		{
			findCardInfo.materiaCardHoldCount = value;
			if (findCardInfo.materiaCardHoldCount <= 0 && prevMaterialBoxFilterCategoryID != 1000)
			{
				targetList.Remove(findCardInfo);
			}else
			{
				findCardInfo.IsSelected = false;
				findCardInfo.selectCount = 0;
			}
		}
	}

	/// <summary>
	/// New hold count after consuming copies, read from the unfiltered data list and otherwise from
	/// the info list: hold 5 with count 2 gives 3; a card found in neither gives 0.
	/// </summary>
	private int GetTargetValue(int cardID, int count = 1)
	{
		int value = 0;
		if (m_allMaterialBoxCardDataList != null)
		{
			UserCardData beforeUserCardData = m_allMaterialBoxCardDataList.Where(c => cardID == c.cardId).FirstOrDefault();
			if (beforeUserCardData != null)
			{
				value = beforeUserCardData.materiaCardHoldCount - count;
			}
		}else if (m_allMaterialBoxCardInfoList != null)
		{
			EditCardInfo beforeEditCardInfo = m_allMaterialBoxCardInfoList.Where(c => cardID == c.cardID).FirstOrDefault();
			if (beforeEditCardInfo != null)
			{
				value = beforeEditCardInfo.materiaCardHoldCount - count;
			}
		}

		return value;
	}

	/// <summary>
	/// Individual cards are removed by serial id; material box cards get a new hold count written
	/// to all four material lists. Two array entries of the same non-mana card with hold 5 give 4
	/// and then 3, because the second one reads the count the first one wrote.
	/// </summary>
	public void RemoveCardInfosFromInfoArray(EditCardInfo[] materialCardsInfo, bool isBulkEvol = false)
	{
		if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeDECK)
		{
			foreach( var nowCardInfo in materialCardsInfo){
				if (!nowCardInfo.isMaterialBoxCard)
				{
					GetCardDataList().RemoveAll(delegate(UserCardData c) 
                    {
                        return nowCardInfo.id == c.id;
					});
					GetCardInfoList().RemoveAll(delegate(EditCardInfo c) 
                    {
                        return nowCardInfo.id == c.id;
					});
				}
				else
				{
					int value = 0;
					// Mana elements and bulk evolution use up selectCount copies at once; other
					// material box cards use up one per array entry.
					if (nowCardInfo.IsMateiralBoxManaElement() || nowCardInfo.IsMaterialBoxBreakManaPlusLimitElement() || isBulkEvol)
					{
						value = GetTargetValue(nowCardInfo.cardID, nowCardInfo.selectCount);
					}
					else
					{
						value = GetTargetValue(nowCardInfo.cardID);
					}
					RefreshCardDataByCardID(nowCardInfo.cardID, m_materialBoxCardDataList, value);
					RefreshCardDataByCardID(nowCardInfo.cardID, m_allMaterialBoxCardDataList, value);
					RefreshCardInfoByCardID(nowCardInfo.cardID, m_materialBoxCardInfoList, value);
					RefreshCardInfoByCardID(nowCardInfo.cardID, m_allMaterialBoxCardInfoList, value);
				}
			}
		}
		else if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
		{
			foreach( var nowCardInfo in materialCardsInfo)
			{
				if (!nowCardInfo.isMaterialBoxCard)
				{
					m_materialBoxCardDataList.RemoveAll(delegate(UserCardData c) 
                    {
                        return nowCardInfo.id == c.id;
					});
					m_materialBoxCardInfoList.RemoveAll(delegate(EditCardInfo c) 
                    {
                        return nowCardInfo.id == c.id;
					});
				}
				else
				{
					int value = 0;
					if (nowCardInfo.IsMateiralBoxManaElement() || nowCardInfo.IsMaterialBoxBreakManaPlusLimitElement() || isBulkEvol)
					{
						value = GetTargetValue(nowCardInfo.cardID, nowCardInfo.selectCount);
					}
					else
					{
						value = GetTargetValue(nowCardInfo.cardID);
					}
					RefreshCardDataByCardID(nowCardInfo.cardID, m_cardDataList, value);
					RefreshCardDataByCardID(nowCardInfo.cardID, m_allMaterialBoxCardDataList, value);
					RefreshCardInfoByCardID(nowCardInfo.cardID, m_cardInfoList, value);
					RefreshCardInfoByCardID(nowCardInfo.cardID, m_allMaterialBoxCardInfoList, value);
				}
			}
		}
	}
	
	/// <summary>
	/// Each entry is a JSONObject turned into UserCardData before it is added.
	/// </summary>
	public void AddCardInfos(ArrayList addList)
	{
		for (int i = 0; i < addList.Count; i++)
		{
			UserCardData userCardData = new UserCardData();
			userCardData.json2UserCard((JSONObject)addList[i]);
			userCardData.ClearLastUserDeckJSONObject();
			AddCardInfo(userCardData);
		}
	}

	//	カードデータを追加するだけ.
	public void AddCardInfo(UserCardData userCardData, bool isInsertToSubList = false)
	{
		if (isInsertToSubList)
		{
			m_materialBoxCardDataList.Add(userCardData);
			m_materialBoxCardInfoList.Add(new EditCardInfo(userCardData));
			
			return ;
		}
		
		if(CurrentCategory == Category.WAREHOUSE)
		{
			WarehouseScene scene = EL_Singleton<WarehouseScene>.GetInstance();
			if (scene != null)
			{
				if (scene.GetState() == WarehouseScene.Warehouse.WAREHOUSE)
				{
					List<UserCardData> cardDataList = GetNowWarehouseCardDataList();
					List<EditCardInfo> cardInfoList = GetNowWarehouseCardInfoList();

					if (cardDataList != null)
					{
						cardDataList.Add(userCardData);
					}
					if (cardInfoList != null)
					{
						cardInfoList.Add(new EditCardInfo(userCardData));
					}
				}
				else
				{
					GetCardDataList().Add(userCardData);
					GetCardInfoList().Add(new EditCardInfo(userCardData));
				}
			}
		}
		else
		{
			GetCardDataList().Add(userCardData);
			GetCardInfoList().Add(new EditCardInfo(userCardData));
		}
	}
	
	/// <summary>
	/// Serial id 0 entries are put at the front. Others replace the entry with the same id in
	/// place, or are put at the front when absent: with [A(10), B(11)], a new B goes back to index
	/// 1 and a new id 12 goes to index 0.
	/// </summary>
	private void ReplaceCardDataAndInfo(ArrayList rawList, List<UserCardData> cardDataList, List<EditCardInfo> cardInfoList)
	{
		for (int i = 0; i < rawList.Count; i++)
		{
			UserCardData replaceUserCardData = (UserCardData)rawList[i];
			if (replaceUserCardData.id == 0L)
			{
				cardDataList.Insert(0, replaceUserCardData);
			}
			else
			{
				int index = cardDataList.FindIndex(delegate(UserCardData c) 
                {
                    return c.id == replaceUserCardData.id;
				});
				if (index >= 0)
				{
					cardDataList.RemoveAt(index);
				}
				else
				{
					index = 0;
				}
				cardDataList.Insert(index, replaceUserCardData);
			}
						
			if (replaceUserCardData.id == 0L)
			{
				cardInfoList.Insert(0, new EditCardInfo(replaceUserCardData));
			}
			else
			{
				int index = cardInfoList.FindIndex(delegate(EditCardInfo c) 
                {
                    return c.id == replaceUserCardData.id;
				});
				if (index >= 0)
				{
					cardInfoList.RemoveAt(index);
				}
				else
				{
					index = 0;
				}
				cardInfoList.Insert(index, new EditCardInfo(replaceUserCardData));
			}
		}
	}

	// if isRefreshCardData is not true, resulting items will be unsorted.
	public void ReplaceCardInfos(ArrayList rawList)
	{
		if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeDECK)
		{
			// The deck box replaces in the current category's lists; the material box replaces in
			// the material box-named lists.
			ReplaceCardDataAndInfo(rawList, GetCardDataList(), GetCardInfoList());
		}
		else
		{
			ReplaceCardDataAndInfo(rawList, m_materialBoxCardDataList, m_materialBoxCardInfoList);
		}
	}
	
	/// <summary>
	/// Same replace-or-insert-at-front rule without the id 0 case; the new info keeps the old
	/// info's similarityId so the exchange grouping survives the replace.
	/// </summary>
	public void ReplaceCardDataAndInfo(UserCardData userCardData, List<UserCardData> cardDataList, List<EditCardInfo> cardInfoList)
	{
		int index = cardDataList.FindIndex(delegate(UserCardData c) 
        {
            return c.id == userCardData.id;
		});
		if (index >= 0)
		{
			cardDataList.RemoveAt(index);
		}
		else
		{
			index = 0;
		}
		cardDataList.Insert(index, userCardData);
		int infoIndex = cardInfoList.FindIndex(delegate(EditCardInfo c) 
        {
            return c.id == userCardData.id;
		});
		EditCardInfo newInfo = new EditCardInfo(userCardData);
		if (infoIndex >= 0)
		{
			newInfo.Original.similarityId = cardInfoList[infoIndex].Original.similarityId;
			cardInfoList.RemoveAt(infoIndex);
		}
		else
		{
			infoIndex = 0;
		}
		cardInfoList.Insert(infoIndex, newInfo);
	}

	public void ReplaceCardInfo(UserCardData userCardData)
	{
		if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeDECK)
		{
			ReplaceCardDataAndInfo(userCardData, GetCardDataList(), GetCardInfoList());
		}
		else
		{
			ReplaceCardDataAndInfo(userCardData, m_materialBoxCardDataList, m_materialBoxCardInfoList);
		}
	}
	
	// 同じカードが複数枚あるのでぶつ切りなReplaceではダメ。エクシードを全てリストから外れダミー1枚以外の情報で更新する
	public void ReplaceCardInfoByDetachExAwake(UserCardData userCardData)
	{
		// Delegates to ReplaceCardInfo, which builds a new info object for the card.
		ReplaceCardInfo(userCardData);
	}
	
	//　デッキ編成のところでエクシードセットが外せないため、
	//　attachやioの時に作られたデッキでもカードを開く時はエクシードが外れなければならない
	public void ReplaceUserDeckData(UserCardData userCardData)
	{
		List<UserCardData> cardDataList = null;
		if (IsMaterialBox())
		{
			cardDataList = m_materialBoxCardDataList;
		}
		else
		{
			cardDataList = GetCardDataList();
		}
		int index = cardDataList.FindIndex(delegate(UserCardData c) 
        {
            return c.id == userCardData.id;
		});
		if (index >= 0)
		{
			cardDataList.RemoveAt(index);
		}
		else
		{
			index = 0;
		}
		cardDataList.Insert(index, userCardData);

		EditCardInfo info = null;
		if (IsMaterialBox())
		{
			info = SearchCardInfoFromMaterialBox(userCardData.id, userCardData.cardId);
		}
		else
		{
			info = SearchCardInfoByID(userCardData.id, userCardData.cardId);
		}
		
		if (info != null)
		{
			info.SetNewUserCardData(userCardData);
		}
	}
	
	/// <summary>
	/// While the material box is shown, the lists are swapped first so the pass runs over the list
	/// held in m_materialBoxCardInfoList, then swapped back. Every order is reset, then each card
	/// found in a deck gets its 1-based slot number.
	/// </summary>
	public void RefreshDeckOrder()
	{
		bool isExchange = NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL;
		if (isExchange)
		{
			ExchangeCardAndMaterialBoxCard();
		}
		List<EditCardInfo> list = GetCardInfoList();
		for (int t = 0; t < list.Count; t++)
		{
			list[t].resetDeckOrder();
		}
		
		int maxDeckCount = MAX_DECK_LIMIT;
		for(int i = 0; i < maxDeckCount; i++)
		{
			UserDeckData[] userDecks = GameManager.I.GetUserDeck(i);
			for(int j = 0; j < userDecks.Length; j++)
			{
				UserDeckData data = userDecks[j];
				
				for (int t = 0; t < list.Count; t++)
				{
					if (data.id == list[t].id)
					{
						// Slot numbers start at 1 so that 0 means not in that deck: the first card
						// of deck 2 gets setDeckOrder(2, 1).
						list[t].setDeckOrder(i, j + 1);
						break;
					}
				}
			}
		}
		
		if (isExchange)
		{
			ExchangeCardAndMaterialBoxCard();
		}
	}

	/// <summary>
	/// Card IDs each scene wants kept loaded; null for categories without a case here.
	/// </summary>
	public int[] GetNoReleaseCardIds()
	{
		switch (CurrentCategory)
		{
			case EditCardManager.Category.DECK:
                return EditDeckScene.I.GetNoReleaseCardIds();

            case EditCardManager.Category.MIX:
                return EL_Singleton<MixCardScene>.GetInstance().GetNoReleaseCardIds();

            case EditCardManager.Category.EVOL:
                return EL_Singleton<EvolCardScene>.GetInstance().GetNoReleaseCardIds();

            case EditCardManager.Category.SELL:
                return EL_Singleton<SellCardScene>.GetInstance().GetNoReleaseCardIds();

            case EditCardManager.Category.MATERIALBOX:
                return EL_Singleton<MaterialBoxScene>.GetInstance().GetNoReleaseCardIds();

            case EditCardManager.Category.DECOMPO:
                return EL_Singleton<DecompoCardScene>.GetInstance().GetNoReleaseCardIds();

			case EditCardManager.Category.WAREHOUSE:
				return EL_Singleton<WarehouseScene>.GetInstance().GetNoReleaseCardIds();
				
			case EditCardManager.Category.EXCHANGE:
				return CardExchangeScene.I.GetNoReleaseCardIds();
		}
		
		return null;
	}

    /// <summary>
    /// Loads the whole five-page group around SelectedInventoryPage, reusing it when the page stays
    /// in the same group.
    /// </summary>
    public void RequestImageSmallNearCurrentInventoryPage(System.Action onComplete, bool force = false, int[] noReleaseCardIds = null) {
        RequestImageSmallNearTargetInventoryPage(SelectedInventoryPage, noReleaseCardIds, onComplete, force, false);
    }

    /// <summary>
    /// Search mode: loads only the current page and always reloads.
    /// </summary>
    public void RequestImageSmallCurrentInventoryPage(System.Action onComplete, bool force = false, int[] noReleaseCardIds = null) {
        RequestImageSmallNearTargetInventoryPage(SelectedInventoryPage, noReleaseCardIds, onComplete, force, true);
    }

    /// <summary>
    /// The cached group is reused only outside search mode, without force and when pageNum / 5
    /// matches m_pageGroup. Search mode stores -1 so the next group request always reloads.
    /// </summary>
    public void RequestImageSmallNearTargetInventoryPage(int pageNum, int[] noReleaseCardIDs, System.Action onComplete, bool force = false, bool isSearch = false)
    {
        var newPageGroup = pageNum / RELOAD_SMALL_TEX_INVENTORY_PER_PAGE;

        if (!isSearch && !force && newPageGroup == m_pageGroup)
        {
            //	キャッシュされているので再利用する.
            ReLoadCurrentPageGroup(onComplete);
        }
        else
        {
            //	ロードが必要.
            if (isSearch)
            {
                m_pageGroup = -1;
            }
            else
            {
                m_pageGroup = newPageGroup;
            }

            LoadNewPageGroup(pageNum, noReleaseCardIDs, onComplete, isSearch);
        }
    }

    /// <summary>
    /// If the last small-image load finished with missing textures, the stored buffer is requested
    /// again; otherwise the callback runs at once.
    /// </summary>
    private void ReLoadCurrentPageGroup(System.Action onComplete)
    {
        if (m_isRequestingSmallImage)
        {
            EditCardManager.I.RequestImageSmall(m_reloadInfoBuff, onComplete);
        }
        else
        {
            onComplete();
        }
    }

    /// <summary>
    /// Page group currently loaded; -1 means none, so any group number forces a load.
    /// </summary>
    private int m_pageGroup = -1;

    private EditCardInfo[] m_reloadInfoBuff = new EditCardInfo[0];

    /// <summary>
    /// Cancels a load still in progress, gathers the cards of the group (or the one page in search
    /// mode), releases small textures outside that set and the extra keep list, frees unused
    /// assets, then requests the new set.
    /// </summary>
    private void LoadNewPageGroup(int nextPage, int[] noReleaseCardIDs, System.Action onComplete, bool isSearch = false)
    {
        //	読込み中なら1回止める.
        if (m_isRequestingSmallImage)
        {
       		NetworkRequestManager.GetInstance().cancelCurrentlyImageByPathSuccessively();
        }

        int pagenate = EditCardInventoryPage.CELL_MAX;
        var infoList = new System.Collections.Generic.List<EditCardInfo[]>();

        if (isSearch)
        {
            infoList.Add(EditCardManager.I.GetCardInfoFiltered(pagenate, nextPage));
        }
        else
        {
            var start = m_pageGroup * RELOAD_SMALL_TEX_INVENTORY_PER_PAGE;
            for (var i = start; i < start + RELOAD_SMALL_TEX_INVENTORY_PER_PAGE; ++i)
            {
                var temp = i;
                // Pages past the last one are skipped: with GetPageMax 6, group 1 gathers pages 5
                // and 6 only.
                if (temp < 0 || GetPageMax(pagenate) < temp)
                {
                    continue; // index out of range防止用
                }

                infoList.Add(EditCardManager.I.GetCardInfoFiltered(pagenate, temp));
            }

            // Pages are loaded in ascending order when the target sits in the first half of its
            // group and in descending order otherwise: page 7 (7 % 5 = 2 < 2.5) keeps pages 5 to 9
            // ascending, page 8 reverses them.
            var reverse = nextPage % RELOAD_SMALL_TEX_INVENTORY_PER_PAGE < RELOAD_SMALL_TEX_INVENTORY_PER_PAGE / 2f;
            if (!reverse)
            {
                infoList.Reverse();
            }
        }

        var resultInfo = new EditCardInfo[]{};
        var noReleaseCardIDList = new List<int>();
        // Joins the page arrays into one load buffer and collects their card IDs so they are not
        // released.
        foreach (var info in infoList)
        {
            resultInfo = resultInfo.Concat(info).ToArray();
            foreach (var i in info)
            {
                noReleaseCardIDList.Add(i.cardID);
            }
        }

        m_reloadInfoBuff = resultInfo;

        //	ロードされているスモールテクスチャをReleaseする.
        if (noReleaseCardIDs != null && noReleaseCardIDs.Length > 0)
        {
            noReleaseCardIDList = noReleaseCardIDList.Concat(noReleaseCardIDs).ToList();
        }

        // Search mode locks the kept IDs and clears the small textures directly; group mode also
        // locks deck and selected cards through ReleaseSmallCardTexture.
        if (isSearch)
        {
            EditCardTextureManager.I.SetReleaseLockCardIDs(noReleaseCardIDList.ToArray());
            EditCardTextureManager.I.Clear(EditCardTextureManager.Size.SMALL, false);
        }
        else
        {
            ReleaseSmallCardTexture(noReleaseCardIDList.ToArray());
        }

        var atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
        if (atlasBundleManager != null)
        {
            atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
        }

        Resources.UnloadUnusedAssets();

        //	指定のカード情報のスモールテクスチャをLoadする
        EditCardManager.I.RequestImageSmall(m_reloadInfoBuff, onComplete);
    }

    public bool GetIsRequestSmallImage()
    {
        return m_isRequestingSmallImage;
    }

    private EditCardInfo[] m_smallImageInfoBuff = new EditCardInfo[0];

    private bool m_isRequestingSmallImage;

    private System.Action m_onRequestImageSmallComplete;

	/// <summary>
	/// Requests small textures for the distinct card IDs not yet loaded. With nothing to fetch it
	/// clears the busy flag and calls back at once; otherwise pending downloads are cancelled and
	/// the images are fetched one after another.
	/// </summary>
	public void RequestImageSmall(EditCardInfo[] infos, System.Action onComplete)
	{
        m_isRequestingSmallImage = true;

		m_onRequestImageSmallComplete = onComplete;

        m_smallImageInfoBuff = HavingImageFilter(infos, EditCardTextureManager.Size.SMALL);

        var textPaths = new string[m_smallImageInfoBuff.Length];
        for (var i = 0; i < textPaths.Length; ++i)
        {
            textPaths[i] = Cards.GetImagePath(m_smallImageInfoBuff[i].imageNameSmall);
        }

		// 連続してリクエストしないと、ヒエラルキー上で並んでいるサムネの順番が狂うため、connectSuccessivelyを使用
        if (textPaths.Length > 0)
		{
			// 通信中の画像のリクエストをキャンセルする
            NetworkRequestManager.GetInstance().cancelCurrentlyImageByPathSuccessively();
            NetworkRequestManager.GetInstance().requestImagesByPathSuccessively(textPaths, OnFinishRequestImageSmallTexture, (index, tex) =>
			{
				// Each arriving texture goes to every info with the same card ID whose small image
				// name equals the texture name without its extension.
				List<EditCardInfo> cardInfoList = GetCardInfoList();
				bool isUpdated = false;
				foreach (var info in cardInfoList.Where(_info => m_smallImageInfoBuff[index].cardID == _info.cardID))
				{
					string fileName = Path.GetFileNameWithoutExtension(tex.name);
					if (fileName == info.imageNameSmall)
					{
						info.smallTex = tex;
						isUpdated = true;
					}
				}
				
				// When no displayed info took the texture, the unfiltered material box list is
				// tried, except in EXCHANGE.
				if (CurrentCategory != EditCardManager.Category.EXCHANGE && !isUpdated &&
				    m_allMaterialBoxCardInfoList != null)
				{
					foreach (var info in m_allMaterialBoxCardInfoList.Where(_info => m_smallImageInfoBuff[index].cardID == _info.cardID))
					{
						string fileName = Path.GetFileNameWithoutExtension(tex.name);
						if (fileName == info.imageNameSmall)
						{
							info.smallTex = tex;
							isUpdated = true;
						}
					}
				}
			});
		}
		else
		{
            m_isRequestingSmallImage = false;
			m_onRequestImageSmallComplete();
		}
	}

    /// <summary>
    /// An error asks to retry with the same buffer or moves to FATAL. Otherwise textures are paired
    /// with buffer entries by position, and the busy flag stays set when any texture came back null
    /// so ReLoadCurrentPageGroup requests the set again.
    /// </summary>
    private void OnFinishRequestImageSmallTexture(int status, UnityEngine.Texture2D[] textures)
	{
		if (status < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, status, (_result) =>
			{
				if (_result == DialogManager.RESULT_NO)
				{
					GameManager.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					RequestImageSmall(m_smallImageInfoBuff, m_onRequestImageSmallComplete);
				}
            });
        }
        else
        {
            for (var i = 0; i < textures.Length; i++)
			{
				if (textures[i] == null)
					continue;
				
				if (i >= m_smallImageInfoBuff.Length)
					break;
				if (m_smallImageInfoBuff[i] == null)
					continue;
				
				List<EditCardInfo> cardInfoList = GetCardInfoList();
				bool isUpdated = false;
				foreach (var info in cardInfoList.Where(_info => m_smallImageInfoBuff[i].cardID == _info.cardID))
				{
					string fileName = Path.GetFileNameWithoutExtension(textures[i].name);
					if (fileName == info.imageNameSmall)
					{
						info.smallTex = textures[i];
						isUpdated = true;
					}
				}
				
				if (CurrentCategory != EditCardManager.Category.EXCHANGE && !isUpdated &&
				    m_allMaterialBoxCardInfoList != null)
				{
					foreach (var info in m_allMaterialBoxCardInfoList.Where(_info => m_smallImageInfoBuff[i].cardID == _info.cardID))
					{
						string fileName = Path.GetFileNameWithoutExtension(textures[i].name);
						if (fileName == info.imageNameSmall)
						{
							info.smallTex = textures[i];
							isUpdated = true;
						}
					}
				}
			}

			if (!textures.Any(t => (t == null)))
			{
                m_isRequestingSmallImage = false;
			}

			m_onRequestImageSmallComplete();
		}
	}

	/// <summary>
	/// Treats two entries as the same download when card ID and size match; the hash is cardID * 10
	/// + (int)size, so card 123 with size value 2 hashes to 1232.
	/// </summary>
	private class CompareMiddleEntry : IEqualityComparer<ImageRequestEntry>
	{
		public bool Equals(ImageRequestEntry x, ImageRequestEntry y)
		{
			return (x.info.cardID == y.info.cardID && x.size == y.size);
		}

		public int GetHashCode(ImageRequestEntry e)
		{
			return e.info.cardID * 10 + ((int)e.size);
		}
	}

	/// <summary>
	/// Requests MIDDLE textures for the given cards.
	/// </summary>
	public void RequestImageMiddle(EditCardInfo[] infos, System.Action onComplete)
	{
		var entryInfos = new ImageRequestEntry[infos.Length];
		for (var i = 0; i < entryInfos.Length; ++i){
			entryInfos[i] = new ImageRequestEntry(infos[i], EditCardTextureManager.Size.MIDDLE);
		}
		RequestImageMiddleDetail(entryInfos, onComplete);
    }

	/// <summary>
	/// Requests MIDDLE_FRAME textures for the given cards.
	/// </summary>
	public void RequestImageMiddleWithFrame(EditCardInfo[] infos, System.Action onComplete)
	{
		var entryInfos = new ImageRequestEntry[infos.Length];
		for (var i = 0; i < entryInfos.Length; ++i){
			entryInfos[i] = new ImageRequestEntry(infos[i], EditCardTextureManager.Size.MIDDLE_FRAME);
		}
		RequestImageMiddleDetail(entryInfos, onComplete);	
	}
	
	/// <summary>
	/// Entries of the last middle request; the retry and the result pairing both read it.
	/// </summary>
	private ImageRequestEntry[] m_imageRequestEntryBuff;

	/// <summary>
	/// Drops duplicate card/size pairs and ones EditCardTextureManager already has, then fetches
	/// the rest in one request; with nothing left onComplete runs at once.
	/// </summary>
	public void RequestImageMiddleDetail(ImageRequestEntry[] entries, System.Action onComplete)
	{
		m_imageRequestEntryBuff = entries.Distinct(new CompareMiddleEntry()).Where(i => !EL_Singleton<EditCardTextureManager>.GetInstance().Have(i.info.cardID, i.size)).ToArray();
		
		var textPaths = new string[m_imageRequestEntryBuff.Length];
        for (var i = 0; i < textPaths.Length; ++i)
        {
			var entry = m_imageRequestEntryBuff[i];
            textPaths[i] = CreateMiddleImagePath(entry.info, entry.size);
        }
        
		if (textPaths.Length > 0)
		{
	        NetworkRequestManager.GetInstance().requestImagesByPath(textPaths, (status, textures) =>
	        {
	            OnFinishRequestImageMiddleDetail(status, textures, onComplete);
	        } );
        }
		else if (onComplete != null)
		{
			onComplete();
		}
    }
	
    /// <summary>
    /// An error asks to retry or moves to FATAL. Otherwise each texture is stored on the info of
    /// the buffer entry at the same position, in the field for that entry's size.
    /// </summary>
    private void OnFinishRequestImageMiddleDetail(int status, UnityEngine.Texture2D[] textures, System.Action onComplete)
	{
        if (status < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, status, (_result) =>
			{
				if (_result == DialogManager.RESULT_NO)
				{
					GameManager.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					RequestImageMiddleDetail(m_imageRequestEntryBuff, onComplete);
				}
			});
			return;
        }

		for (int i = 0; i < textures.Length; i++)
		{	
			UpdateMiddleTexture(m_imageRequestEntryBuff[i].info, textures[i], m_imageRequestEntryBuff[i].size);
        }
        
		if (onComplete != null)
		{
			onComplete();
		}
    }
    
	/// <summary>
	/// Keeps one info per card ID, dropping IDs that already have a texture of the given size.
	/// </summary>
	private EditCardInfo[] HavingImageFilter(EditCardInfo[] infos, EditCardTextureManager.Size size)
	{
		return infos.Distinct(new CompareSameCardID()).Where(i => !EL_Singleton<EditCardTextureManager>.GetInstance().Have(i.cardID, size)).ToArray();
	}
    
	/// <summary>
	/// Rarity 9 and above uses the extra paths for MIDDLE (second middle name) and
	/// MIDDLE_TRANS_FRAME; other cases use the normal path, with the second middle name only for
	/// MIDDLE.
	/// </summary>
	private string CreateMiddleImagePath(EditCardInfo info, EditCardTextureManager.Size size)
	{
        if (info.rarity >= 9) {
            if (size == EditCardTextureManager.Size.MIDDLE) {
				return Cards.GetExtra2ImagePath(info.imageNameMiddle2);
			}
            if (size == EditCardTextureManager.Size.MIDDLE_TRANS_FRAME) {
				return Cards.GetExtraImagePath(info.imageNameMiddle);
            }
        } else if (size == EditCardTextureManager.Size.MIDDLE) {
            return Cards.GetImagePath(info.imageNameMiddle2);
		}
		return Cards.GetImagePath(info.imageNameMiddle);
    }

    private void UpdateMiddleTexture(EditCardInfo info, UnityEngine.Texture2D tex, EditCardTextureManager.Size size)
	{
		switch (size)
		{
		case EditCardTextureManager.Size.MIDDLE:
			info.middleTex = tex;
			break;
		case EditCardTextureManager.Size.MIDDLE_FRAME:
			info.middleTexWithFrame = tex;
			break;
		case EditCardTextureManager.Size.MIDDLE_TRANS_FRAME:
			info.middleTransTexWithFrame = tex;
			break;
		}
	}
	
	/// <summary>
	/// Middle images for every card in any deck.
	/// </summary>
	public void RequestDeckImageMiddle(System.Action onComplete)
	{
		EditCardInfo[] infos = GetCardInfoList().Where(info => info.IsInAnyDeck()).ToArray();
		
		RequestImageMiddle(infos, onComplete);
	}
	
	// メインデッキ表示の際に使用
	public void RequestDeckImageMiddleLight(int page ,System.Action onComplete)
	{
		// page指定してるから全デッキわたる必要はない
		EditCardInfo[] infos = GetCardInfoList().Where(info => info.getDeckOrder(page) > 0).ToArray();
		RequestImageMiddle(infos, onComplete);
	}
	
	/// <summary>
	/// Locks the card IDs of cards in any deck or currently selected, plus any IDs passed in,
	/// through EditCardTextureManager.
	/// </summary>
	private void UpdateReleaseCardTexutreLock(int[] lockCardIDs = null)
	{
		var list = GetCardInfoList();
		int[] ids = list.Where(i => i.IsInAnyDeck() || i.IsSelected).Select(i => i.cardID).ToArray();
		if (lockCardIDs != null)
		{
			ids = ids.Concat(lockCardIDs).ToArray();
		}
		EditCardTextureManager.I.SetReleaseLockCardIDs(ids);
	}
	
	private void SetReleaseCardTexutreLock(int[] lockCardIDs)
	{
		EditCardTextureManager.I.SetReleaseLockCardIDs(lockCardIDs);
	}

	/// <summary>
	/// The lock list is set before the Release calls so it is already in place when they run.
	/// </summary>
	public void ReleaseSmallCardTexture(int[] ignoreCardID)
	{
		UpdateReleaseCardTexutreLock(ignoreCardID);

        var infos = GetCardInfoList();
		for (int i = 0; i < infos.Count; i++)
		{
			EditCardInfo info = infos[i];
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.SMALL);
		}
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.SMALL, false);
	}

	/// <summary>
	/// Clears the lock list before releasing every small texture of the current list.
	/// </summary>
	public void ReleaseSmallCardTextureAll()
	{
		EditCardTextureManager.I.SetReleaseLockCardIDs(new int[]{});

        var infos = GetCardInfoList();
		for (int i = 0; i < infos.Count; i++)
		{
			EditCardInfo info = infos[i];
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.SMALL);
		}
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.SMALL, false);
	}

	/// <summary>
	/// Clears the static card and skill caches while the warehouse category is open with a
	/// warehouse scene instance, so the next request fetches fresh data.
	/// </summary>
	public void SetUsually(){
		if( CurrentCategory == EditCardManager.Category.WAREHOUSE && EL_Singleton<WarehouseScene>.GetInstance() != null ){
			EditCardManager.clearUserCardDataCache();
		}
	}
	
	/// <summary>
	/// Releases all three middle sizes for every card in the current list, keeping deck and
	/// selected cards locked.
	/// </summary>
	public void ReleaseMiddleCardTexture()
	{
		UpdateReleaseCardTexutreLock();

        var infos = GetCardInfoList();
		for (int i = 0; i < infos.Count; i++)
		{
			EditCardInfo info = infos[i];
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.MIDDLE);
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.MIDDLE_FRAME);
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.MIDDLE_TRANS_FRAME);
		}
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.MIDDLE, false);
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.MIDDLE_FRAME, true);
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.MIDDLE_TRANS_FRAME, true);
	}

	/// <summary>
	/// Same as the overload above, also locking the given card IDs.
	/// </summary>
	public void ReleaseMiddleCardTexture(int[] ignoreCardID)
	{
		UpdateReleaseCardTexutreLock(ignoreCardID);

        var infos = GetCardInfoList();
		for (int i = 0; i < infos.Count; i++)
		{
			EditCardInfo info = infos[i];
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.MIDDLE);
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.MIDDLE_FRAME);
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.MIDDLE_TRANS_FRAME);
		}
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.MIDDLE, false);
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.MIDDLE_FRAME, true);
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.MIDDLE_TRANS_FRAME, true);
	}
	
	/// <summary>
	/// Clears the lock list first, then releases all three middle sizes for every card in the
	/// current list.
	/// </summary>
	public void ReleaseMiddleCardTextureAll()
	{
		EditCardTextureManager.I.SetReleaseLockCardIDs(new int[]{});

        var infos = GetCardInfoList();
		for (int i = 0; i < infos.Count; i++)
		{
			EditCardInfo info = infos[i];
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.MIDDLE);
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.MIDDLE_FRAME);
			EditCardTextureManager.I.Release(info.cardID, EditCardTextureManager.Size.MIDDLE_TRANS_FRAME);
		}
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.MIDDLE, false);
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.MIDDLE_FRAME, true);
		EditCardTextureManager.I.Clear(EditCardTextureManager.Size.MIDDLE_TRANS_FRAME, true);
	}

    /// <summary>
    /// EXCHANGE never sorts; other categories read the saved sort mode as a SortType.
    /// </summary>
    public SortType GetSortType() {
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			return SortType.NONE;
		}
		
        return (SortType)PlayersStatus.I.GetCardSortMode();
	}

	private void SetSortType(SortType type) {
        PlayersStatus.I.SetCardSortMode((int)type);
	}
	
	/// <summary>
	/// Category 1000 with standard material enabled only filters. Rarity and Count sort ascending
	/// for order 0 and descending otherwise; other sorts rebuild the server's order from the data
	/// list and reverse it for order 0.
	/// </summary>
	public void MaterialBoxCardSort()
	{
		PlayersStatus playerStatus = PlayersStatus.I;
		if (playerStatus.MaterialBoxFilterCategoryID == 1000 && playerStatus.IsEnableStandardMaterial())
		{
			execFilterForMaterial();
			return ;
		}
		List<EditCardInfo> cells = GetCardInfoList();
		bool isNotSort = false;
		MaterialBoxDefine.Sort sortID = (MaterialBoxDefine.Sort)playerStatus.MaterialBoxSortID;
		int sortOrder = playerStatus.MaterialBoxSortOrder;
		switch (sortID)
		{
		case MaterialBoxDefine.Sort.Rarity:
			if (sortOrder == 0)
			{
				cells.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.rarity, b.rarity, true));
			}
			else
			{
				cells.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, b.rarity, a.rarity));
			}
			break;
		case MaterialBoxDefine.Sort.Count:
			if (sortOrder == 0)
			{
				cells.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.materiaCardHoldCount, b.materiaCardHoldCount, true));
			}
			else
			{
				cells.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, b.materiaCardHoldCount, a.materiaCardHoldCount));
			}
			break;
		default:
			// Reordering is skipped when the type and order equal the last run and the order is 1;
			// the filter below still runs.
			if (m_PreSortType == sortID && m_PreSortOrder == sortOrder && sortOrder == 1)
			{
				isNotSort = true;
			}
			else
			{
				List<UserCardData> cardIds = GetCardDataList();
				for (int i = 0; i < cardIds.Count; i++)
				{
					UserCardData tmpUserCardData = cardIds[i];
					// Moves each card to the position of its card ID in the data list, so the info
					// list follows the data order.
					int index = cells.FindIndex(delegate(EditCardInfo c) 
         			{
                		return c.cardID == tmpUserCardData.cardId;
					});
					if (index != i && index >= 0)
					{
						EditCardInfo tmpCellData = cells[index];
						cells.RemoveAt(index);
						cells.Insert(i, tmpCellData);
					}
				}
				if (sortOrder == 0)
				{
					cells.Reverse();
				}
			}
			break;
		}
		// Filtering always runs, so the filtered view is rebuilt even when sorting was skipped.
		execFilterForMaterial();
		if (isNotSort)
		{
			return ;
		}
		m_PreSortType = sortID;
		m_PreSortOrder = sortOrder;
	}

    /// <summary>
    /// Re-runs only the filter chain for the box on show, without sorting.
    /// </summary>
    public void Filter()
	{
		if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeDECK)
		{
			execFilter();
		}
		else if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
		{
			execFilterForMaterial();
		}
    }
    
	/// <summary>
	/// Sorts the current list in place, applies the filter chain and deck order, and saves the sort
	/// type; EXCHANGE returns immediately.
	/// </summary>
	public void Sort(SortType type) {
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			return;
		}
		
		var list = GetCardInfoList();

        // Up to tutorial 21 the saved sort is ignored: new game plus resets all filters and sorts
        // by level, otherwise cards follow serial id. The sort type is not saved on this path.
        if( (int) PlayersStatus.I.TutorialId <= 21 ){
            if (PlayersStatus.I.hasNewGamePlusCount())
            {
                ShowAllCard();
                list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.nowLv, b.nowLv));
            }
            else
            {
                list.Sort((EditCardInfo a, EditCardInfo b) => TutorialCompare(a, b));
            }
            execFilter();
            RefreshDeckOrder();
            return;
        }
        // Each comparator sorts one way and the Reverse that follows flips the whole order,
        // tie-breaks included. With ascending off, ATK sorts lowest first and the reversal puts
        // the highest attack first.
        if(!GetSortAscending()){
        		
            switch (type) {
                case SortType.NONE:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompareLong(a, b, a.acquiredUnixTime, b.acquiredUnixTime));
                    break;
                case SortType.ATK:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.attack, b.attack));
                    break;
                case SortType.HP:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.nowHp, b.nowHp));
                    break;
                case SortType.COST:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.cost, b.cost));
                    break;
                case SortType.LV:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.nowLv, b.nowLv));
                    break;
                case SortType.ATTR:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, b.type, a.type, true));
                    break;
                case SortType.FAVORITE:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.favorite, b.favorite));
                    break;
				case SortType.RACE:
				    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.race, b.race, true));
				    break;
				case SortType.RARITY:
				    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, a.rarity, b.rarity, true));
				    break;
				default:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare(a, b, 0, 0));
                    break;
            }
            list.Reverse();
        }else{
			switch (type) {
                case SortType.NONE:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompareLong2(a, b, b.acquiredUnixTime, a.acquiredUnixTime));
                    break;
                case SortType.ATK:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, b.attack, a.attack));
                    break;
                case SortType.HP:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, b.nowHp, a.nowHp, true));
                    break;
                case SortType.COST:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, b.cost, a.cost));
                    break;
                case SortType.LV:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, b.nowLv, a.nowLv));
                    break;
                case SortType.ATTR:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, a.type, b.type, true));
                    break;
                case SortType.FAVORITE:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, b.favorite, a.favorite, true));
                    break;
				case SortType.RACE:
				    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, b.race, a.race, true));
				    break;
				case SortType.RARITY:
				    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, b.rarity, a.rarity));
				    break;
				default:
                    list.Sort((EditCardInfo a, EditCardInfo b) => MultiCompare2(a, b, 0, 0));
                    break;
            }
            list.Reverse();
        }
        execFilter();
        RefreshDeckOrder();
		// ここでplayerstatにソート条件を格納している
        SetSortType(type);
    }
    
    /// <summary>
    /// Starts the chain from fromList. With the base filter on in the deck box, decomposition keeps
    /// only cards that can be decomposed and evolution applies the final-evolution filter.
    /// </summary>
    private void BaseFilter(List<EditCardInfo> fromList) {
        SetCardInfoListFiltered(fromList);
		if (PlayersStatus.I.GetCardBaseFilterStatus() == 1 &&
		    NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeDECK) {
            switch (CurrentCategory) {
            case EditCardManager.Category.DECOMPO:
                DecompoFilter(GetCardInfoListFiltered());
                break;
            case EditCardManager.Category.EVOL:
                KindFinalEvolutionFilter(GetCardInfoListFiltered());
                break;
            }
        }
    }
    
    /// <summary>
    /// Keeps cards for which HasDecomposeDstItem is true.
    /// </summary>
    private void DecompoFilter(List<EditCardInfo> fromList) {
        SetCardInfoListFiltered(
            fromList
            .Where(card => card.HasDecomposeDstItem()).ToList()
        );
    }
    
	/// <summary>
	/// Keeps cards whose type Utils.ContainsAttr accepts for the saved attribute mask.
	/// </summary>
	private void AttrFilter(List<EditCardInfo> fromList) {
		int attr = PlayersStatus.I.GetCardFilterMode();
        SetCardInfoListFiltered(
            fromList
            .Where(card => Utils.ContainsAttr(attr, card.type)).ToList()
        );
    }
    
	/// <summary>
	/// With a selection, keeps cards whose sub-attribute is selected, or that have none (-1) and
	/// whose main type is a selected value from 0 to 2. For selection [1, 4], subAttr 4 stays,
	/// subAttr -1 with type 1 stays, and subAttr -1 with type 2 is dropped.
	/// </summary>
	private void SubAttrFilter(List<EditCardInfo> fromList) {
		
		var subAttrList = PlayersStatus.I.GetCardSubAttrFilterMode();
		if(0 < subAttrList.Count)
		{
			var showOneAttrList = new List<int> {};
			for(int i = 0 ; i < subAttrList.Count ; i++)
			{
				if( subAttrList[i] == 0 || subAttrList[i] == 1 || subAttrList[i] == 2)
				{
					showOneAttrList.Add(subAttrList[i]);
				}
			}
			
	        SetCardInfoListFiltered(
	            fromList.Where(card =>
							(subAttrList.FindIndex(x => x == card.subAttr) != -1)
							||
							(
							 card.subAttr == -1
							 && showOneAttrList.Contains(card.type)
							)
				).ToList()
	        );
		}
    }
    
	/// <summary>
	/// Mode 0 drops race 1 cards; any other mode leaves the list unchanged.
	/// </summary>
	private void KindRaceFilter(List<EditCardInfo> fromList) {
		int race = PlayersStatus.I.GetCardKindRaceFilterMode();
		if (race == 0) {
	        SetCardInfoListFiltered(
	            fromList
	            .Where(card => card.race != 1).ToList()
	        );
		}
    }
    
	/// <summary>
	/// Mode 0 keeps cards that have a next evolution or a random evolution group; any other mode
	/// leaves the list unchanged.
	/// </summary>
	private void KindFinalEvolutionFilter(List<EditCardInfo> fromList) {
		int type = PlayersStatus.I.GetCardKindFinalEvolutionFilterMode();

		if (type == 0) {
			// 全て表示 or 最終進化以外
	        SetCardInfoListFiltered(
	            fromList
	            .Where(card => (card.evolNextID != 0 || card.evolCardRandomGroupId > 0)).ToList()
	        );
		}
    }
    
	/// <summary>
	/// An empty selection leaves the list unchanged; otherwise only listed breed numbers stay.
	/// </summary>
	private void BreedFilter(List<EditCardInfo> fromList) {
		var breedList = PlayersStatus.I.GetCardBreedFilterMode();
		if (breedList.Count > 0) {
	        SetCardInfoListFiltered(
	            fromList.Where(card =>
							(breedList.FindIndex(x => x == card.breedNum) != -1)
				).ToList()
	        );
		}
	}

    
	/// <summary>
	/// An empty selection leaves the list unchanged; otherwise only listed ex-awake counts stay.
	/// </summary>
	private void ExAwakeFilter(List<EditCardInfo> fromList) {
		var exAwakeList = PlayersStatus.I.GetCardExAwakeCountFilterMode();
		if (exAwakeList.Count > 0) {
	        SetCardInfoListFiltered(
	            fromList.Where(card =>
							(exAwakeList.FindIndex(x => x == card.exAwakeCount) != -1)
				).ToList()
	        );
		}
	}
    
	/// <summary>
	/// Keeps cards whose AS or advanced AS skills carry any selected AS category; a null skill list
	/// counts as no match. The SS pass below then narrows that result.
	/// </summary>
	private void SkillFilter(List<EditCardInfo> fromList){
		InitSkillFilterSeletedInfo();
		
		//	AS
		if (m_SeletedFilterASSkillCategorys.Count>0)
		{
			SetCardInfoListFiltered(
				fromList.Where(card => 		
				       	((card.Original.GetAnswerSkillList() != null && 
				            card.Original.GetAnswerSkillList()
				            .Any(currentAnswerSkill =>
				            currentAnswerSkill.skillCategory.Any(z => m_SeletedFilterASSkillCategorys.Contains(z))
				            ))
				    	||	(card.Original.GetAdvancedAnswerSkillList() != null &&
				            card.Original.GetAdvancedAnswerSkillList()
				            .Any(currentAdvAnswerSkill =>
				            currentAdvAnswerSkill.skillCategory.Any(z => m_SeletedFilterASSkillCategorys.Contains(z)))))
			).ToList());
		}
		
		//	SS
		if (m_SeletedFilterSSSkillCategorys.Count>0)
		{
			// Reads the AS pass output rather than fromList, so with both selections a card must
			// match one AS category and one SS category.
			SetCardInfoListFiltered(
				GetCardInfoListFiltered().Where(card =>
				((card.Original.spSkillData != null && 
				card.Original.spSkillData.skillCategory.
				Any(z => m_SeletedFilterSSSkillCategorys.Contains(z)))
				||
				(card.Original.m_advancedSpSkillData != null &&
				 card.Original.m_advancedSpSkillData.skillCategory.
				 Any(z => m_SeletedFilterSSSkillCategorys.Contains(z))))
			).ToList());
		}
    }
    
	/// <summary>
	/// Keeps cards whose normalName contains the normalized search text; an empty search leaves the
	/// list unchanged.
	/// </summary>
	private void StringFilter(List<EditCardInfo> fromList) {
		var search = PlayersStatus.I.GetCardStringFilter();
		if (string.IsNullOrEmpty(search)) {
			return;
		}
		
		var normalizeSearchString = Utils.TransrateNormalizeString(search);

        SetCardInfoListFiltered(
            fromList
            .Where(card => card.normalName.IndexOf(normalizeSearchString) >= 0).ToList()
        );
    }
	
	/// <summary>
	/// Applies only while the deck scene is valid and in ex-awake equip mode, keeping or excluding
	/// cards with an ex-awake supporter depending on the deck scene's setting.
	/// </summary>
	private void ExAwakeSupporterFilter(List<EditCardInfo> fromList) {
		if (EditDeckScene.IsValid())
		{
			EditDeckScene deckScene = EditDeckScene.I;
			if (deckScene.IsExAwakeEquipMode() != true)
			{
				return;
			}
			if (deckScene.IsUseExAwakeSupporter())
			{
				ExAwakeSupporterOnlyFilter(fromList);
			} 
			else
			{
				ExAwakeSupporterExcludeFilter(fromList);
			}
	    }
    }
    
	private void ExAwakeSupporterOnlyFilter(List<EditCardInfo> fromList) {
		// この場合フラグは見ない。スキルセットなしを常に保持。
		int length = m_cardInfoList.Count;
		for (int i = 0; i < length; i++)
		{
			if (m_cardInfoList[i].HasExAwakeSupporter() && !m_attrFilteredCardInfoList.Contains(m_cardInfoList[i]))
			{
				m_attrFilteredCardInfoList.Add(m_cardInfoList[i]);
			}
		}
		
        // The final result keeps only fromList cards that have an ex-awake supporter, written
        // directly to the non-exchange filtered field.
        m_attrFilteredCardInfoList = fromList
            .Where(card => card.HasExAwakeSupporter()).ToList();
    }
    
	/// <summary>
	/// Keeps cards with no ex-awake supporter, written directly to the non-exchange filtered field.
	/// </summary>
	private void ExAwakeSupporterExcludeFilter(List<EditCardInfo> fromList) {
		// スキルセットなしは除外する
        m_attrFilteredCardInfoList = fromList
            .Where(card => !card.HasExAwakeSupporter()).ToList();
    }

	/// <summary>
	/// Returns null when the selected warehouse has no entry; the other current-warehouse getters
	/// and setters follow the same rule, and the setters do nothing then.
	/// </summary>
	private List<EditCardInfo> GetNowWarehouseCardInfoList()
	{
		List<EditCardInfo> listData = null;
		WarehouseCardListData warehouseData = GetWarehouseCardListData(m_selectedWarehouseNo);
		if (warehouseData != null)
		{
			listData = warehouseData.cardInfoList;
		}
		return listData;
	}
	
	private void SetNowWarehouseCardInfoList(List<EditCardInfo> data)
	{
		WarehouseCardListData warehouseData = GetWarehouseCardListData(m_selectedWarehouseNo);
		if (warehouseData != null)
		{
			warehouseData.cardInfoList = data;
		}
	}

	private List<UserCardData> GetNowWarehouseCardDataList()
	{
		List<UserCardData> listData = null;
		WarehouseCardListData warehouseData = GetWarehouseCardListData(m_selectedWarehouseNo);
		if (warehouseData != null)
		{
			listData = warehouseData.cardDataList;
		}
		return listData;
	}
	
	private void SetNowWarehouseCardDataList(List<UserCardData> data)
	{
		WarehouseCardListData warehouseData = GetWarehouseCardListData(m_selectedWarehouseNo);
		if (warehouseData != null)
		{
			warehouseData.cardDataList = data;
		}
	}

	private List<UserCardData> GetNowUserWarehouseCardDataListCache()
	{
		List<UserCardData> listData = null;
		WarehouseCardListData warehouseData = GetWarehouseCardListData(m_selectedWarehouseNo);
		if (warehouseData != null)
		{
			listData = warehouseData.userCardDataListCache;
		}
		return listData;
	}
	
	private void SetNowUserWarehouseCardDataListCache(List<UserCardData> data)
	{
		WarehouseCardListData warehouseData = GetWarehouseCardListData(m_selectedWarehouseNo);
		if (warehouseData != null)
		{
			warehouseData.userCardDataListCache = data;
		}
	}
	
	/// <summary>
	/// Ignores a number that already has an entry; a new entry starts with an empty info list and
	/// null data and cache lists.
	/// </summary>
	public void AddAllWarehouseCardList(int warehouseNo)
	{
		foreach (WarehouseCardListData w in m_warehouseCardListData)
		{
			if (w.no == warehouseNo)
			{
				return ;
			}
		}
		WarehouseCardListData data = new WarehouseCardListData();
		data.no = warehouseNo;
		data.cardInfoList = new List<EditCardInfo>();
		data.cardDataList = null;
		data.userCardDataListCache = null;
		m_warehouseCardListData.Add(data);
	}
	
	/// <summary>
	/// Parking place for one warehouse's lists while they are not swapped into the main fields.
	/// </summary>
	private class WarehouseCardListData
	{
		public int no;
		public List<EditCardInfo> cardInfoList;
		public List<UserCardData> cardDataList;
		public List<UserCardData> userCardDataListCache;
	}
	
	/// <summary>
	/// Text search is off up to tutorial 21, in EXCHANGE, and in the material box with category
	/// 1000; otherwise PlayersStatus decides.
	/// </summary>
	public bool IsEnableStringFilter()
	{
		PlayersStatus p = PlayersStatus.I;
		var tut = (int)p.TutorialId > 21;
		
		if (tut == false) {
			return false;
		}
		
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			return false;
		}
		
		if (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL && p.MaterialBoxFilterCategoryID == 1000)
		{
			return false;
		}
		
		return p.IsSearchableCard();
	}

    /// <summary>
    /// Each step reads the previous step's output from the filtered view and writes its own result
    /// back, and steps that do not apply leave it unchanged, so the order below defines the
    /// filtering.
    /// </summary>
    private void execFilter() {
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			return ;
		}
		
        BaseFilter(GetCardInfoList());
		AttrFilter(GetCardInfoListFiltered());
        SubAttrFilter(GetCardInfoListFiltered());

        KindRaceFilter(GetCardInfoListFiltered());
        KindFinalEvolutionFilter(GetCardInfoListFiltered());
		BreedFilter(GetCardInfoListFiltered());
		ExAwakeFilter(GetCardInfoListFiltered());
        SkillFilter(GetCardInfoListFiltered());

        if (IsEnableStringFilter()) {
            StringFilter(GetCardInfoListFiltered());
        }
    }
    
    /// <summary>
    /// The base filter only acts in the deck box, so for the material box this starts from the
    /// whole m_cardInfoList, then applies the ex-awake supporter and text filters.
    /// </summary>
    private void execFilterForMaterial() {
        BaseFilter(m_cardInfoList);
		ExAwakeSupporterFilter(m_attrFilteredCardInfoList);
        if (IsEnableStringFilter()) {
            StringFilter(m_attrFilteredCardInfoList);
        }
    }

	/// <summary>
	/// Orders by serial id ascending.
	/// </summary>
	private int TutorialCompare(EditCardInfo a, EditCardInfo b)
	{
		return a.id.CompareTo(b.id);
	}

	// 同値の場合はキャラ、カードID、個体IDの順で比較する
	private int CompareTieBreak(EditCardInfo a, EditCardInfo b, bool isCardIDDescending, bool reverseIdSort)
	{
		int result = a.baseCharaId.CompareTo(b.baseCharaId);
		if (result == 0)
		{
			result = isCardIDDescending ? b.cardID.CompareTo(a.cardID) : a.cardID.CompareTo(b.cardID);
		}
		if (result != 0)
		{
			return result;
		}
		return reverseIdSort ? b.id.CompareTo(a.id) : a.id.CompareTo(b.id);
	}

	/// <summary>
	/// Compares the given values ascending, then breaks ties with ascending card ID.
	/// </summary>
	private int MultiCompare(EditCardInfo a, EditCardInfo b, int value1, int value2, bool reverseIdSort = false)
	{
		int result = value1.CompareTo(value2);
		if (result != 0)
		{
			return result;
		}
		return CompareTieBreak(a, b, false, reverseIdSort);
	}

	/// <summary>
	/// Same as MultiCompare but breaks ties with descending card ID.
	/// </summary>
	private int MultiCompare2(EditCardInfo a, EditCardInfo b, int value1, int value2, bool reverseIdSort = false)
	{
		int result = value1.CompareTo(value2);
		if (result != 0)
		{
			return result;
		}
		return CompareTieBreak(a, b, true, reverseIdSort);
	}

	/// <summary>
	/// Compares the values descending, then card ID descending, with no base-character or serial
	/// tie-break.
	/// </summary>
	private int MultiCompare3(EditCardInfo a, EditCardInfo b, int value1, int value2)
	{
		int result = value2.CompareTo(value1);
		if (result != 0)
		{
			return result;
		}
		return b.cardID.CompareTo(a.cardID);
	}

	/// <summary>
	/// Long version of MultiCompare, used for acquisition times.
	/// </summary>
	private int MultiCompareLong(EditCardInfo a, EditCardInfo b, long value1, long value2, bool reverseIdSort = false)
	{
		int result = value1.CompareTo(value2);
		if (result != 0)
		{
			return result;
		}
		return CompareTieBreak(a, b, false, reverseIdSort);
	}

	/// <summary>
	/// Long version of MultiCompare2.
	/// </summary>
	private int MultiCompareLong2(EditCardInfo a, EditCardInfo b, long value1, long value2, bool reverseIdSort = false)
	{
		int result = value1.CompareTo(value2);
		if (result != 0)
		{
			return result;
		}
		return CompareTieBreak(a, b, true, reverseIdSort);
	}

	public bool GetSortAscending()
	{
		return PlayersStatus.I.GetCardAscendingMode();
	}

	public void SetSortAscending(bool yes)
	{
		PlayersStatus.I.SetCardAscendingMode(yes);
	}

	/// <summary>
	/// Every SE value has a case; ActionSkill is only the fallback for values outside them.
	/// </summary>
	public void PlaySound(SE se)
	{
		SoundManager.SE sound = SoundManager.SE.ActionSkill;
		switch (se)
		{
		case SE.OK:
			sound = SoundManager.SE.Decide;
			break;
		case SE.CANCEL:
			sound = SoundManager.SE.Cancel;
			break;
		case SE.CARD_REMOVE:
			sound = SoundManager.SE.Cancel;
			break;
		case SE.CARD_SET:
			sound = SoundManager.SE.Set;
			break;
		case SE.CARD_SELL:
			sound = SoundManager.SE.Buy;
			break;
		case SE.SORT:
			sound = SoundManager.SE.Decide;
			break;
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE(sound);
	}

	private System.Action m_onRequestCardExchangeInfoComplete;
	/// <summary>
	/// Keeps the callback so a retry after an error can pass it on.
	/// </summary>
	private void RequestCardExchangeInfo(System.Action onComplete)
	{
		m_onRequestCardExchangeInfoComplete = onComplete;
		NetworkRequestManager.GetInstance().requestCardExchangeList(OnFinishRequestCardExchangeInfo);
	}

	/// <summary>
	/// Only a result of 1 counts as success. The list is built through UpdateCardInfoGeneric, which
	/// fills the exchange pair because CurrentCategory is EXCHANGE.
	/// </summary>
	private void OnFinishRequestCardExchangeInfo(int result, CardExchangeListData data)
	{
		if(result != 1)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (_result) =>
             {
                if (_result == DialogManager.RESULT_NO )
                {
                    GameManager.I.ChangeScene(GameManager.SceneState.FATAL);
                }
                else
                {
                    RequestCardExchangeInfo(m_onRequestCardExchangeInfoComplete);
                }
            });
        }
        else
        {
            UpdateCardInfoGeneric(data.usercardDataList);
            m_cardExchangeSceneData = data;	//カード交換用のシーンデータ
            m_onRequestCardExchangeInfoComplete();
        }		
	}
	
	/// <summary>
	/// A null target changes nothing and is not stored; otherwise only cards sharing the target's
	/// similarityId stay, and the target is kept for later rebuilds.
	/// </summary>
	public void CardExchangeFilter(EditCardInfo target)
	{
		if (target == null)
		{
			return;
		}
		
		m_filterTargetCardExchange = target;
		
        SetCardInfoListFiltered(
            GetCardInfoList()
            .Where(card => target.Original.similarityId == card.Original.similarityId).ToList()
        );
	}
	
	/// <summary>
	/// Forgets the similarity target and shows the whole exchange list.
	/// </summary>
	public void ResetCardExchangeFilter()
	{
		m_filterTargetCardExchange = null;
        SetCardInfoListFiltered(GetCardInfoList());
	}

	/// <summary>
	/// Returns the first ex-awake card in the main list whose card ID equals the skill's
	/// ExAwakeEquipCardId, or null.
	/// </summary>
	public EditCardInfo GetExAwakeCardInfoBySkillData(SkillData exAwakeSkill)
	{
		int length = m_cardInfoList.Count;
		for (int i = 0; i < length; i++)
		{
			EditCardInfo info = m_cardInfoList[i];
			if (info.isExAwakeCard == true)
			{
				if (CheckHasAwake(info, exAwakeSkill) == true)
				{
					return info;
				}
			}
		}
		return null;
	}	
	
	/// <summary>
	/// True when the skill exists and names cardId as its equip card.
	/// </summary>
	private bool CheckHasAwake(int cardId, SkillData exAwakeSkill)
	{
		if (exAwakeSkill == null || exAwakeSkill.ExAwakeEquipCardId != cardId)
		{
			return false;
		}
		return true;
	}
	
	public bool CheckHasAwake(EditCardInfo info, SkillData exAwakeSkill)
	{
		if (info == null)
		{
			return false;
		}
		return CheckHasAwake(info.cardID, exAwakeSkill);
	}
	
	/// <summary>
	/// Returns the last matching index, since the loop does not stop early: skills equipping cards
	/// [7, 9, 7] give 2 for card 7 and -1 for card 8.
	/// </summary>
	public int GetCheckHasAwakeIndex(int cardId, SkillData[] exceedAwakeSkills)
	{
		int retIndex = -1;
		if (exceedAwakeSkills == null)
		{
			return retIndex;
		}

		int length = exceedAwakeSkills.Length;
		for (int i = 0; i < length; i++)
		{
			if (CheckHasAwake(cardId, exceedAwakeSkills[i]) == true)
			{
				retIndex = i;
			}
		}
		return retIndex;
	}
	
	private bool CheckHasAwake(int cardId, SkillData[] exceedAwakeSkills)
	{
		int index = GetCheckHasAwakeIndex(cardId, exceedAwakeSkills);
		return (index != -1);
	}
	
	/// <summary>
	/// Without a target list the box on show is searched; returns cards that have an exceed-awake
	/// skill equipping cardId.
	/// </summary>
	public EditCardInfo[] GetExAwakeEquippedCards(int cardId, List<EditCardInfo> targetList = null)
	{
		if (targetList == null)
		{
			targetList = m_cardInfoList;
			if (m_nowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
			{
				targetList = m_materialBoxCardInfoList;
			}
		}
		List<EditCardInfo> retList = new List<EditCardInfo>();
		int length = targetList.Count;
		for (int i = 0; i < length; i++)
		{
			if (CheckHasAwake(cardId, targetList[i].exceedAwakeSkills) == true)
			{
				retList.Add(targetList[i]);
			}
		}
		return retList.ToArray();
	}
	
	/// <summary>
	/// Clears the contents in place, so every field sharing these list objects is emptied too.
	/// </summary>
	public void ForceCardCacheClear()
	{
		if (m_materialBoxCardInfoList != null)
		{
			m_materialBoxCardInfoList.Clear();
		}
		if (userMaterialBoxCardDataListCache != null)
		{
			userMaterialBoxCardDataListCache.Clear();
		}
	}

	/// <summary>
	/// Individual materials are sent by serial id, and each material box entry once with its card
	/// ID, selected count and hold count. The base card ID is -1 for an individual base. A failure
	/// asks to retry unless the answer is No, which moves to FATAL.
	/// </summary>
	public void RequestEvolve(EditCardInfo baseInfo, EditCardInfo[] materialInfos, NetworkRequestManager.CardEvolveDelegate onComplete, int selectCardId = -1)
	{
		ArrayList materialSerial = new ArrayList();
		ArrayList materialCardId = new ArrayList();
		ArrayList materialSelectCount = new ArrayList();
		ArrayList materialHoldCount = new ArrayList();
		List<EditCardInfo> addedInfoList = new List<EditCardInfo>();
		for (int i = 0, length = materialInfos.Length; i < length; i++)
		{
			EditCardInfo materialInfo = materialInfos[i];
			if (materialInfo.isMaterialBoxCard == false)
			{
				materialSerial.Add(materialInfo.id);
			}
			else
			{
				// Duplicate array entries for the same material box info are sent only once.
				if (!addedInfoList.Contains(materialInfo))
				{
					addedInfoList.Add(materialInfo);
					materialCardId.Add(materialInfo.cardID);
					materialSelectCount.Add(materialInfo.selectCount);
					materialHoldCount.Add(materialInfo.materiaCardHoldCount);
				}
			}
		}
		
		int baseCardId = (baseInfo.isMaterialBoxCard == false) ? -1 : baseInfo.cardID;

		NetworkRequestManager.GetInstance().requestCardEvolve(
			baseInfo.id,
			baseCardId,
			selectCardId,
			materialSerial,
			materialCardId,
			materialSelectCount,
			materialHoldCount,
			onComplete,
	        (state) =>
	        {
	            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, state, (result) =>
	            {
	                if (result != DialogManager.RESULT_NO)
	                {
	                    RequestEvolve(baseInfo, materialInfos, onComplete, selectCardId);
	                }
	                else
	                {
	                    GameManager.I.ChangeScene(GameManager.SceneState.FATAL);
	                }
	            });
		}
		);
	}
	
	/// <summary>
	/// Sends the base serial id, and the card ID only for a material box base (-1 otherwise).
	/// </summary>
	public void RequestBulkEvolveMaterial(EditCardInfo baseInfo, NetworkRequestManager.CardBulkEvolveRequestMaterialDelegate onComplete)
	{
		int baseCardId = (baseInfo.isMaterialBoxCard == false) ? -1 : baseInfo.cardID;
		
		NetworkRequestManager.GetInstance().requestCardBulkEvolveMaterial(baseInfo.id, baseCardId, onComplete);
	}
	
	/// <summary>
	/// Only material box materials are sent, once each. A result of 0 or below counts as failure:
	/// Yes retries with the same arguments and any other answer moves to FATAL.
	/// </summary>
	public void RequestBulkEvolve(EditCardInfo baseInfo, EditCardInfo[] materialInfos, NetworkRequestManager.CardEvolveDelegate onComplete)
	{
		// 素材情報作成
		List<NetworkRequestManager.PostMaterialData> materialDataList = new List<NetworkRequestManager.PostMaterialData>();
		List<EditCardInfo> addedInfoList = new List<EditCardInfo>();
		for (int i = 0, length = materialInfos.Length; i < length; i++)
		{
			var materialInfo = materialInfos[i];
			if (materialInfo.isMaterialBoxCard && !addedInfoList.Contains(materialInfo))
			{
                addedInfoList.Add(materialInfo);
				var materialData = new NetworkRequestManager.PostMaterialData()
				{
					cardId = materialInfo.cardID,
					count = materialInfo.selectCount,
					holdCount = materialInfo.materiaCardHoldCount,
				};
				materialDataList.Add(materialData);
			}
		}
		
		// ベースカードID
		int baseCardId = (baseInfo.isMaterialBoxCard == false) ? -1 : baseInfo.cardID;
		
		NetworkRequestManager.GetInstance().requestCardBulkEvolve(
			baseInfo.id, 
			baseCardId,
			materialDataList,
			(result, data) => 
			{
				if (result <= 0) {
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (r) => 
                    {
                        if (r == DialogManager.RESULT_YES) {
							RequestBulkEvolve(baseInfo, materialInfos, onComplete);
						} else {
							GameManager.I.ChangeScene(GameManager.SceneState.FATAL);
						}
					});
				} else {
					onComplete.Invoke(result, data.composedCardData, data.userCardDataList, data.addPlace);
				}
			}
		);
	}
	
	/// <summary>
	/// Places the dialog 500 units in front of the parent and wires the yes/no buttons to onClick
	/// before initializing it with the data.
	/// </summary>
	public void CreateBulkEvolDialog(CardBulkEvolveRequestMaterialData data, Transform parent, System.Action<int> onClick)
	{
		// 一括進化ダイアログ
		GameObject evolDialogObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/EditCard/Evol/BulkEvolveDialog")) as GameObject;
		Transform evolDialogTransform = evolDialogObj.transform;
		evolDialogTransform.parent = parent;
		evolDialogTransform.localPosition = Vector3.back * 500;
		BulkEvolveDialog dialog = evolDialogObj.GetComponent<BulkEvolveDialog>();
		dialog.SetupButton(ScrollViewDialog.BUTTON_TYPE.YES_NO);
		dialog.SetButtonCallback(onClick);
		dialog.Initialize(data);
	}
	
	/// <summary>
	/// Switches to the gacha BGM, places the evolution or awake evolution movie under the parent
	/// and turns the UI camera off; nothing here turns it back on.
	/// </summary>
	public void EvolMovInit(bool isAwakeEvol, Transform parent)
	{
		// ムービー用BGM流す
    	EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Gacha);
    	// ムービー
		GameObject movieObj;
		if (isAwakeEvol)
		{
			movieObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/AwakeEvol_mov"));
		}
		else
		{
        	movieObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/Evol_mov"));
		}
        Transform movieTransform = movieObj.transform;
        movieTransform.parent = parent;
        movieTransform.localPosition = Vector3.zero;
        movieTransform.localScale = Vector3.one;
        // ムービー時はカメラを切る
        GameManager.I.UICamera.enabled = false;
	}

    /// <summary>
    /// One requested texture: the card info and the texture size to fill.
    /// </summary>
    public class ImageRequestEntry
    {
        public EditCardInfo info;
        public EditCardTextureManager.Size size;

        public ImageRequestEntry(EditCardInfo info, EditCardTextureManager.Size size)
        {
            this.info = info;
            this.size = size;
        }
    }

    /// <summary>
    /// Equality by card ID only, so Distinct keeps one info per card kind.
    /// </summary>
    private class CompareSameCardID : IEqualityComparer<EditCardInfo>
    {
        public bool Equals(EditCardInfo x, EditCardInfo y)
        {
            return x.cardID == y.cardID;
        }

        public int GetHashCode(EditCardInfo info)
        {
            return info.cardID.GetHashCode();
        }
    }

    #region MenuButtonEvent
	
    public UnityEngine.GameObject CardStatusWindow{
		get { return cardStatusWindow; }
	}

	private UnityEngine.GameObject cardStatusWindow = null;
	private UnityEngine.GameObject ref_cardStatusWindow = null;
	private cardStatusView m_csView = null;
	private EditCardInfo m_statusViewInfo = null;
    private bool m_isLoadingCardViewImage = false;
	
	private CardViewType m_statusViewType = CardViewType.NONE;
	
	private bool m_isCalledByEquipCard = false;
	private bool m_isNotHaveCard = false;

	public CardViewType statusViewType { get { return m_statusViewType; } }
	
	/// <summary>
	/// True while the status view images are loading or its window exists.
	/// </summary>
	public bool IsViewing { get { return m_isLoadingCardViewImage || cardStatusWindow != null; } }
	
    private System.Action m_onCloseStatusview = null;

    /// <summary>
    /// Refused while a view is loading or open, or on the select screen. The card is looked up in
    /// the main list, the material box list and the unfiltered material list in turn, setting the
    /// source flags; then the middle and big images are fetched before the window is built.
    /// </summary>
    public void RequestStatusViewImageAndShow(EditCardInfo info, System.Action onClose, CardViewType _type) {
		if (m_isLoadingCardViewImage || cardStatusWindow != null || State == STATE.SELECT_SCENE)
		{
			return;
		}
		
		SetState(STATE.CARD_DETAIL_VIEW);
		switch(CurrentCategory)
		{
		case EditCardManager.Category.MIX:
			MixCardScene mixScene = m_scene.GetComponent<MixCardScene>();
			if (mixScene)
			{
				mixScene.DisableSubmitButton();
			}
			break;
		case EditCardManager.Category.EVOL:
			EvolCardScene evolScene = m_scene.GetComponent<EvolCardScene>();
			if (evolScene)
			{
				evolScene.DisableSubmitButton();
			}
			break;
		case EditCardManager.Category.SELL:
			SellCardScene sellScene = m_scene.GetComponent<SellCardScene>();
			if (sellScene)
			{
				sellScene.DisableSubmitButton();
			}
			break;
		case Category.DECOMPO:
			DecompoCardScene decompoScene = m_scene.GetComponent<DecompoCardScene>();
			if (decompoScene)
			{
				decompoScene.DisableSubmitButton();
			}
			break;
		case Category.EXCHANGE:
			CardExchangeScene c_scene = m_scene.GetComponent<CardExchangeScene>();
			if (c_scene != null)
			{
				c_scene.DisableSubmitButton();
				c_scene.LockWindow();
			}
			break;
		}
        m_statusViewType = _type;
        PlaySound(EditCardManager.SE.OK);
        m_onCloseStatusview = onClose;

        //	余ったアトラステクスチャをDestroyする.
        AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
        if (atlasBundleManager != null) {
        	atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
        }
        Resources.UnloadUnusedAssets();

        m_isLoadingCardViewImage = true;
		
        // The lookup replaces the caller's info with the stored object for the same card, so the
        // view shows and indexes the managed entry.
        m_statusViewInfo = SearchCardInfoByID(info.id, info.cardID);
		isFromMaterialBox = false;
		isFromMaterialAll = false;
		if (m_statusViewInfo == null)
		{
			m_statusViewInfo = SearchCardInfoFromMaterialBox(info.id, info.cardID);
			isFromMaterialBox = true;
			isFromMaterialAll = false;
		}
		if(m_statusViewInfo == null)
		{
			m_statusViewInfo = SearchCardInfoFromMaterialBoxAll(info.cardID);
			isFromMaterialBox = false;
			isFromMaterialAll = true;
		}
        if (m_statusViewInfo == null) {
            m_isLoadingCardViewImage = false;
            return;
        }
        
        EL_Singleton<EX2D_GUIController>.I.enable = false;
				
		var urlArray = new string[1];
		// Rarity 9 and above uses the extra image path for the middle image.
		if(m_statusViewInfo.rarity >= 9) {
			urlArray[0] = Cards.GetExtraImagePath(m_statusViewInfo.imageNameMiddle);
		} else {
			urlArray[0] = Cards.GetImagePath(m_statusViewInfo.imageNameMiddle);
		}

        NetworkRequestManager.GetInstance().requestImagesByPath(
            urlArray,
			(result, texArray) => {
                EL_Singleton<EX2D_GUIController>.I.enable = true;
                OnFinishStatusViewMiddleImage(result, texArray);
            }
        );
    }

    /// <summary>
    /// Uses the given info directly without a list lookup, and sets m_isNotHaveCard so the window
    /// opens as FOLLOWER_DETAIL.
    /// </summary>
    public void RequestStatusViewImageAndShowByClearDeck(EditCardInfo info, System.Action onClose, CardViewType _type = CardViewType.ONLY_VIEW) {
        if (m_isLoadingCardViewImage || cardStatusWindow != null || State == STATE.SELECT_SCENE)
		{
			return;
		}
		
		SetState(STATE.CARD_DETAIL_VIEW);
        m_statusViewType = _type;
        PlaySound(EditCardManager.SE.OK);

        m_onCloseStatusview = onClose;

        //	余ったアトラステクスチャをDestroyする.
        AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
        if (atlasBundleManager != null) {
        	atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
        }
        Resources.UnloadUnusedAssets();

		m_isNotHaveCard = true;
        m_isLoadingCardViewImage = true;
		
        m_statusViewInfo = info;
		isFromMaterialBox = false;
		isFromMaterialAll = false;
		
        if (m_statusViewInfo == null) {
            m_isLoadingCardViewImage = false;
            return;
        }
		
		var urlArray = new string[1];
		if(m_statusViewInfo.rarity >= 9) {
			urlArray[0] = Cards.GetExtraImagePath(m_statusViewInfo.imageNameMiddle);
		} else {
			urlArray[0] = Cards.GetImagePath(m_statusViewInfo.imageNameMiddle);
		}

        NetworkRequestManager.GetInstance().requestImagesByPath(urlArray, OnFinishStatusViewMiddleImage);
    }
    
	/// <summary>
	/// Used only in the decomposition category; sets m_isCalledByEquipCard so the window opens as
	/// PICTBOOK, and OnFinishStatusView clears it.
	/// </summary>
	public void RequestNotHaveCardStatusViewImageAndShow(EditCardInfo cardInfo, System.Action onClose, CardViewType _type) {
		if (m_isLoadingCardViewImage || cardStatusWindow != null || State == STATE.SELECT_SCENE)
		{
			return;
		}
		if (CurrentCategory != Category.DECOMPO)
		{
			return;
		}
		DecompoCardScene scene = m_scene.GetComponent<DecompoCardScene>();
		if (scene)
		{
			scene.DisableSubmitButton();
		}
		m_isCalledByEquipCard = true;
		
		SetState(STATE.CARD_DETAIL_VIEW);
		m_statusViewType = _type;
		PlaySound(EditCardManager.SE.OK);
		
		m_onCloseStatusview = onClose;
		
		//	余ったアトラステクスチャをDestroyする.
		AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
		if (atlasBundleManager != null) {
			atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
		}
		Resources.UnloadUnusedAssets();
		
		m_isLoadingCardViewImage = true;
		
		m_statusViewInfo = cardInfo;
		var urlArray = new string[1];
		if(m_statusViewInfo.rarity >= 9) {
			urlArray[0] = Cards.GetExtraImagePath(m_statusViewInfo.imageNameMiddle);
		} else {
			urlArray[0] = Cards.GetImagePath(m_statusViewInfo.imageNameMiddle);
		}

		NetworkRequestManager.GetInstance().requestImagesByPath(urlArray, 
		                                                    OnFinishStatusViewMiddleImage);
	}
	
    private UnityEngine.Texture2D[] m_statusViewMiddleImages = new UnityEngine.Texture2D[1];
    private UnityEngine.Texture2D[] m_statusViewBigImages = new UnityEngine.Texture2D[2];

	/// <summary>
	/// A result below 1 ends the load through the failure path, which restores the state without
	/// calling the close callback. Otherwise the big image is fetched next with input turned off.
	/// </summary>
	private void OnFinishStatusViewMiddleImage(int result, UnityEngine.Texture2D[] textureArray) {
		if(result < 1) {
            m_isLoadingCardViewImage = false;
			OnFinishStatusView(false);
            return;
        }
        
		m_statusViewMiddleImages = textureArray;
		var urlArray = new System.Collections.Generic.List<string>();
			urlArray.Add(Cards.GetBigImagePath((Consts.RARITY)m_statusViewInfo.rarity, m_statusViewInfo.imageNameBig));

        EL_Singleton<EX2D_GUIController>.I.enable = false;
        
		NetworkRequestManager.GetInstance().requestImagesByPath(
			urlArray.ToArray(),
			OnFinishStatusViewBigImage
		);
	}

    /// <summary>
    /// Turns input back on before checking the result; on success stores the big image (rarity 11
    /// and above keeps the whole returned array) and builds the window.
    /// </summary>
    private void OnFinishStatusViewBigImage(int result, UnityEngine.Texture2D[] textureArray) {
        EL_Singleton<EX2D_GUIController>.I.enable = true;
        
		if(result < 1) {
            m_isLoadingCardViewImage = false;
			OnFinishStatusView(false);
			return;
		}
        
		m_isLoadingCardViewImage = false;
		m_statusViewBigImages[0] = textureArray[0];
		if (m_statusViewInfo != null && m_statusViewInfo.rarity >= 11) {
			m_statusViewBigImages = textureArray;
		}
		cardStatusViewPlay();
	}

	/// <summary>
	/// Builds the status window under this object, 400 units in front, named after the card's
	/// serial id, and sets it up from the loaded images and the card's position in its source list.
	/// </summary>
	public void cardStatusViewPlay()
	{
		var cardId = m_statusViewInfo.id;

        // The window kept during next/previous navigation is destroyed only now, once the new one
        // is about to replace it.
        if (ref_cardStatusWindow != null) {
            UnityEngine.Object.Destroy(ref_cardStatusWindow);
            ref_cardStatusWindow = null;
        }

        var setupInfo = new SetupInfo(m_statusViewInfo);

		cardStatusWindow = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Card/cardstatusview"));
		cardStatusWindow.transform.parent = base.gameObject.transform;
		cardStatusWindow.transform.localPosition = new UnityEngine.Vector3(0, 0, -400);
		cardStatusWindow.transform.localScale = UnityEngine.Vector3.one;
		cardStatusWindow.gameObject.name = cardId.ToString();

		m_csView = cardStatusWindow.GetComponent<cardStatusView>();
		
		// The card number comes from the same list the lookup flags point at.
		var index = -1;
		if (isFromMaterialBox)
		{
			index = m_materialBoxCardInfoList.IndexOf(m_statusViewInfo);
		}
		else if (isFromMaterialAll)
		{
			if (m_allMaterialBoxCardInfoList != null)
			{
				index = m_allMaterialBoxCardInfoList.IndexOf(m_statusViewInfo);
			}
		}
		else
		{
			index = GetCardInfoList().IndexOf(m_statusViewInfo);
		}
		setupInfo.SetCardNo(index);
		setupInfo.SetMiddleCardImage(m_statusViewMiddleImages[0]);
		setupInfo.SetBigCardImage(m_statusViewBigImages[0]);
		setupInfo.SetBigHighCardImage(m_statusViewBigImages[0]);
		
		// LIST mode offers next and previous only when SearchCardInfo finds a neighbour in the
		// filtered view.
		if (m_statusViewType == CardViewType.LIST)
		{
		    setupInfo.onNext = OnListNextView;
		    setupInfo.onPrev = OnListPrevView;
		    if (SearchCardInfo(cardId, 1, m_statusViewInfo.cardID) != null)
		    {
		        setupInfo.isNext = true;
		    }
		    if (SearchCardInfo(cardId, -1, m_statusViewInfo.cardID) != null)
		    {
		        setupInfo.isPrev = true;
		    }
		}
		// 素材情報は持ってない
		if (m_statusViewInfo.isMaterialBoxCard)
		{
			setupInfo.SetMaxParam(m_statusViewInfo.Original);
		}
		
		// マナは表示しない
		if (m_statusViewInfo.IsMateiralBoxManaElement() || m_statusViewInfo.IsMaterialBoxBreakManaPlusLimitElement())
		{
			m_csView.HidePlusInfo();
			setupInfo.hpAddition = 0;
			setupInfo.atkAddition = 0;
		}
		
		// The equip-card flag wins over the not-owned flag; both fall back to the NORMAL window
		// type.
		if (m_isCalledByEquipCard)
		{
			m_csView.Setup(setupInfo, OnCloseStatusView, cardStatusView.TYPE.PICTBOOK, null, true);
		}
		else if (m_isNotHaveCard)
		{
            m_csView.Setup(setupInfo, OnCloseStatusView, cardStatusView.TYPE.FOLLOWER_DETAIL, null, true);
        }
		else
		{
			m_csView.Setup(setupInfo, OnCloseStatusView, cardStatusView.TYPE.NORMAL, null, true);
		}
        m_isNotHaveCard = false;

        // The image buffers are cleared after setup so this manager holds no references to those
        // textures.
        m_statusViewMiddleImages[0] = null;
		for (int i = 0; i < m_statusViewBigImages.Length; i++){ m_statusViewBigImages[i] = null; }
		
		//	余ったアトラステクスチャをDestroyする.
        AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
        if (atlasBundleManager != null)
        {
        	atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
        }
        Resources.UnloadUnusedAssets();
        //	余ったアトラステクスチャをDestroyする(ここまで).
	}

	private void OnCloseStatusView(int result) {
        OnFinishStatusView(true);
	}

	/// <summary>
	/// Returns to the state saved before the view opened; the close callback runs only when the
	/// view closed normally.
	/// </summary>
	private void OnFinishStatusView(bool success) {
		if (m_isCalledByEquipCard)
		{
			m_isCalledByEquipCard = false;
		}
		
		SetState(m_PrevState);
		
        if (success) {
            m_onCloseStatusview();
        }
	}

    /// <summary>
    /// Keeps the current window in ref_cardStatusWindow and clears cardStatusWindow so the open
    /// guard passes; a second press while a swap is pending is ignored.
    /// </summary>
    private void OnListNextView() {
        EditCardInfo info = SearchCardInfo(m_statusViewInfo.id, 1, m_statusViewInfo.cardID);
        if (info != null) {
            if( ref_cardStatusWindow != null ){
                return;
            }
            ref_cardStatusWindow = cardStatusWindow;
            cardStatusWindow = null;
            RequestStatusViewImageAndShow(info, m_onCloseStatusview, m_statusViewType);
        }
    }

    /// <summary>
    /// Same as OnListNextView with the previous neighbour.
    /// </summary>
    private void OnListPrevView() {
        EditCardInfo info = SearchCardInfo(m_statusViewInfo.id, -1, m_statusViewInfo.cardID);
        if (info != null) {
            if( ref_cardStatusWindow != null ){
                return;
            }
            ref_cardStatusWindow = cardStatusWindow;
            cardStatusWindow = null;
            RequestStatusViewImageAndShow(info, m_onCloseStatusview, m_statusViewType);
        }
    }

    #endregion
    
	/// <summary>
	/// With new game plus takes the lowest-level card, otherwise the lowest serial id; null on an
	/// empty list.
	/// </summary>
	public EditCardInfo FindMixTutorialBaseInfo()
	{
		if(PlayersStatus.I.hasNewGamePlusCount())
		{	
			return m_cardInfoList.OrderBy(i => i.nowLv).FirstOrDefault();
		}else{
			return m_cardInfoList.OrderBy(i => i.id).FirstOrDefault();
		}
	}
	
	/// <summary>
	/// First card that is neither in a deck nor selected, or null.
	/// </summary>
	public EditCardInfo FindMixTutorialMaterialInfo()
	{
		return m_cardInfoList.Where(i => !i.IsInAnyDeck() && !i.IsSelected).FirstOrDefault();
	}
	
	/// <summary>
	/// Resets every card filter in PlayersStatus so all cards are shown.
	/// </summary>
	private void ShowAllCard()
	{
		int attr = Utils.ToAttr(true, true, true);
		PlayersStatus.I.SetCardFilterMode( attr );
		PlayersStatus.I.SetCardKindRaceFilterMode(1);
		PlayersStatus.I.SetCardKindFinalEvolutionFilterMode(1);
		PlayersStatus.I.SetCardBreedFilterMode( new List<int>() );
		PlayersStatus.I.SetCardExAwakeCountFilterMode( new List<int>() );
		PlayersStatus.I.SetCardSubAttrFilterMode( new List<int>() );
		PlayersStatus.I.SetCardSkillFilterModeSS( new List<int>() );
		PlayersStatus.I.SetCardSkillFilterModeAS( new List<int>() );
		PlayersStatus.I.SetCardStringFilterMode("");
	}
	
	/// <summary>
	/// Refused while the status view is loading or open. The digit count is taken from maxPage (12
	/// gives 2), and the callback runs only for OK with a page other than curPage.
	/// </summary>
	public void BootPageChangeDialog(int curPage, int minPage, int maxPage, System.Action<int> _onOK)
	{
		if (m_isLoadingCardViewImage || cardStatusWindow != null)
		{
			return;
		}
		
		PageChangeDialog dialog = ((GameObject)Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
		dialog.transform.parent = transform;
		dialog.transform.localPosition = new Vector3(0f, 0f, -430f);
		dialog.transform.localScale = Vector3.one;

		var _init = new PageChangeDialog.InitData();
		_init.curPage = curPage;
		_init.figureMax = maxPage.ToString().Length;
		_init.pageMax = maxPage;
		_init.pageMin = minPage;
		_init.isAutoClose = true;

		dialog.Initialize(_init, (result, num) => 
		{
			if (result == PageChangeDialog.Result.OK && num != curPage)
			{
				_onOK(num);
			}
		});
	}

	//	-----------------------		キャッシュ処理	------------------------------
	//	インベントリを使いまわす.
	public void CacheInventory()
	{
		if (m_cachedInventoryObj == null)
			return;

		m_cachedInventoryObj.transform.parent = gameObject.transform;
		m_cachedInventoryObj.transform.localPosition = Vector3.zero;
		m_cachedInventoryObj.SetActive(false);
	}

	//	使いまわされるインベントリを取得.
	public GameObject GetCachedInventory()
	{
		if (m_cachedInventoryObj == null)
			return null;
		
		if (m_cachedInventoryObj.transform.IsChildOf(gameObject.transform) == false)
			return null;

		m_cachedInventoryObj.SetActive(true);

		return m_cachedInventoryObj;
	}

	//	進化ヒントをキャッシュから取得.
	public string GetEvolveHintFromCache(int cardId)
	{
		if (m_EvolveHintCache == null)
			return null;
		if (m_EvolveHintCache.ContainsKey(cardId) == false)
			return null;

		return m_EvolveHintCache[cardId];
	}

	//	進化ヒントをキャッシュに格納.
	public void PutEvolveHintIntoCache(int cardId, string hint)
	{
		if (m_EvolveHintCache == null)
		{
			m_EvolveHintCache = new Dictionary<int, string>();
		}

		m_EvolveHintCache[cardId] = hint;
	}

	/// <summary>
	/// Counts copies of a card that are neither favourite nor in any deck.
	/// </summary>
	public int GetCardCountNotFavoriteAndNotInDeck(int cardID)
	{
		return GetCardInfoList().Where(i => i.cardID == cardID && i.favorite == 0 && !i.IsInAnyDeck()).Count();
	}
	
	/// <summary>
	/// If the material box was the last saved box, switches back to the deck box, swaps the lists
	/// back and re-sorts.
	/// </summary>
	public void RefreshCardListData()
	{
		if (GameManager.I.SaveNowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
		{
			NowCardBoxType = EditCardInventory.CardBoxType.CardBoxTypeDECK;
			ExchangeCardAndMaterialBoxCard();
			Sort(GetSortType());
		}
	}
	
	/// <summary>
	/// EXCHANGE reapplies the similarity filter, the deck box recomputes deck order and sorts, and
	/// the material box runs its own sort and filter.
	/// </summary>
	public void RefreshNowDisplayCardList()
	{
		if (CurrentCategory == EditCardManager.Category.EXCHANGE)
		{
			CardExchangeFilter(m_filterTargetCardExchange);
		}
		else if (IsMaterialBox() == false)
		{
			RefreshDeckOrder();
			Sort(GetSortType());
		}
		else
		{
			MaterialBoxCardSort();
		}
	}
	
	/// <summary>
	/// Adds one to the card's hold count in the unfiltered material info list, or adds the card as
	/// a new material box entry with hold 1; the data list gains an entry only when the card is
	/// missing there. Then the filter memory is reset and the material box refetched over the
	/// network.
	/// </summary>
	public void RefreshMaterialDataAfterEvol(EditCardInfo cardInfo, System.Action onComplete)
	{	
		if(cardInfo == null)
		{
			//	エクシードカードがマテリアルに追加された場合、cardInfoはNULLとなる
			return ;
		}
		
		if (m_allMaterialBoxCardInfoList != null && m_allMaterialBoxCardDataList != null)
		{
			EditCardInfo info = m_allMaterialBoxCardInfoList.Where(i => i.cardID == cardInfo.cardID).FirstOrDefault();
			if (info != null)
			{
				info.materiaCardHoldCount++;
			}
			else
			{
				cardInfo.isMaterialBoxCard = true;
				cardInfo.materiaCardHoldCount = 1;
				m_allMaterialBoxCardInfoList.Add(cardInfo);
			}
			UserCardData userInfo = m_allMaterialBoxCardDataList.Where(i => i.cardId == cardInfo.cardID).FirstOrDefault();
			if (userInfo == null)
			{
				cardInfo.Original.isMaterialBoxCard = true;
				cardInfo.Original.materiaCardHoldCount = 1;
				m_allMaterialBoxCardDataList.Add(cardInfo.Original);
			}
		}
		ResetMaterialBoxSortType();
		RequestMaterialBoxCardInfoFromCardInventory(false, onComplete, false, true);
	}

	/// <summary>
	/// Appends the new cards to the unfiltered material lists; the filter reset makes the following
	/// material box request skip the cache.
	/// </summary>
	public void RefreshMaterialDataAfterDecompo(ArrayList addList)
	{
		if (m_allMaterialBoxCardInfoList != null && m_allMaterialBoxCardDataList != null)
		{
			for (int i = 0; i < addList.Count; i++)
			{
				UserCardData userCardData = new UserCardData();
				userCardData.json2UserCard((JSONObject)addList[i]);
				userCardData.ClearLastUserDeckJSONObject();
				m_allMaterialBoxCardDataList.Add(userCardData);
				m_allMaterialBoxCardInfoList.Add(new EditCardInfo(userCardData));
			}
		}
		ResetMaterialBoxSortType();
		RequestMaterialBoxCardInfoFromCardInventory(false, () => { }, false, false);
	}

	// カードエクシード外し後マテリアルボックス系をリフレッシュさせる処理
	public void RefreshMaterialDataAfterDetachExAwake(UserCardData userCardData, System.Action OnCompleteExAwake)
	{
		int materihalHoldCount = 0;
		if (m_allMaterialBoxCardDataList != null && m_allMaterialBoxCardInfoList != null)
		{
			UserCardData userInfo = m_allMaterialBoxCardDataList.Where(c => userCardData.cardId == c.cardId).FirstOrDefault();
			EditCardInfo info = m_allMaterialBoxCardInfoList.Where(c => userCardData.cardId == c.cardID).FirstOrDefault();
			if (userInfo != null && info != null)
			{
				materihalHoldCount = userInfo.materiaCardHoldCount + 1;
				RefreshCardDataByCardID(userCardData.cardId, m_materialBoxCardDataList, materihalHoldCount);
				RefreshCardDataByCardID(userCardData.cardId, m_allMaterialBoxCardDataList, materihalHoldCount);
				RefreshCardInfoByCardID(userCardData.cardId, m_allMaterialBoxCardInfoList, materihalHoldCount);
			}
			else
			{
				userCardData.materiaCardHoldCount = 1;
				m_allMaterialBoxCardDataList.Add(userCardData);
				m_allMaterialBoxCardInfoList.Add(new EditCardInfo(userCardData));
			}
		}
		
		ResetMaterialBoxSortType();
		RequestMaterialBoxCardInfoFromCardInventory(false, () =>
		{
			RefreshDeckBoxSelectedInfo();
			RefreshNowDisplayCardList();
			RequestImageSmallNearCurrentInventoryPage(OnCompleteExAwake, true, GetNoReleaseCardIds());
		});
	}
	
	/// <summary>
	/// True while the material box is the box on show.
	/// </summary>
	public bool IsMaterialBox()
	{
		return (NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL);
	}
	
	/// <summary>
	/// After the fetch the page is clamped, small images around it are reloaded, evolve or material
	/// box screens rebuild their box view when the lists were swapped, and the inventory jumps to
	/// the page and leaves its changing state. A null target does nothing.
	/// </summary>
	public void RefreshNowDisplayedCardList(EditCardInventory target, bool isExchangeList, int targetPage = 0, bool isForceNetworkRequest = false)
	{
		if (target == null)
		{
			return ;
		}
		RequestMaterialBoxCardInfoFromCardInventory(isExchangeList, () => {
			SelectedInventoryPage = ClampPageNum(targetPage); 
			int[] tmp = GetNoReleaseCardIds();
			RequestImageSmallNearCurrentInventoryPage(() => { }, true, tmp);
			// 進化画面
			if (isExchangeList && CurrentCategory == Category.EVOL)
			{
				EvolCardScene evolScene = EL_Singleton<EvolCardScene>.GetInstance();
				evolScene.changeCardBox();
			}
			else if (isExchangeList && CurrentCategory == Category.MATERIALBOX)
			{
				MaterialBoxScene materialBoxScene = EL_Singleton<MaterialBoxScene>.GetInstance();
				materialBoxScene.changeCardBox();
			}
			target.JumpToPage(SelectedInventoryPage);
			target.isChanging = false;
		}, false, isForceNetworkRequest);
	}
	
	/// <summary>
	/// Keeps the page between 0 and GetPageMax: with a last page of 2, 5 becomes 2 and -3 becomes
	/// 0.
	/// </summary>
	private int ClampPageNum(int targetPage)
	{
		int pageMax = EditCardManager.I.GetPageMax(EditCardInventoryPage.CELL_MAX);
		if (targetPage > pageMax)
		{
			targetPage = pageMax;
		}
		else if (targetPage < 0)
		{
			targetPage = 0;
		}
		return targetPage;
	}

	/// <summary>
	/// Finds the info for the updated card in the box on show and passes it to the category's
	/// scene. The warehouse case marks it selected when the scene has it selected, and the exchange
	/// case resets the selection before re-marking it.
	/// </summary>
	public void ReplaceSelectedCardInfo(UserCardData baseUserCard)
	{
		switch(CurrentCategory)
		{
		case EditCardManager.Category.MIX:
			MixCardScene mixScene = EL_Singleton<MixCardScene>.GetInstance();
			if (mixScene != null)
			{
				EditCardInfo info = null;
				if (IsMaterialBox())
				{
					info = SearchCardInfoFromMaterialBox(baseUserCard.id, baseUserCard.cardId);
				}
				else
				{
					info = SearchCardInfoByID(baseUserCard.id, baseUserCard.cardId);
				}
				
				if (info != null)
				{
					mixScene.UpdateCurrentBaseCard(info);
					mixScene.UpdateCurrentMaterialCells(info);
				}
			}
			break;
		case EditCardManager.Category.EVOL:
			EvolCardScene evolScene = EL_Singleton<EvolCardScene>.GetInstance();
			if (evolScene != null)
			{
				EditCardInfo info = null;
				if (IsMaterialBox())
				{
					info = SearchCardInfoFromMaterialBox(baseUserCard.id, baseUserCard.cardId);
				}
				else
				{
					info = SearchCardInfoByID(baseUserCard.id, baseUserCard.cardId);
				}
				
				if (info != null)
				{
					evolScene.UpdateCurrentBaseCard(info);
				}
			}
			break;
		case EditCardManager.Category.DECK:
			EditDeckScene deckScene = EditDeckScene.I;
			if (deckScene != null)
			{
				EditCardInfo info = null;
				if (IsMaterialBox())
				{
					info = SearchCardInfoFromMaterialBox(baseUserCard.id, baseUserCard.cardId);
				}
				else
				{
					info = SearchCardInfoByID(baseUserCard.id, baseUserCard.cardId);
				}
				if (info != null)
				{
					deckScene.UpdateDeckContainer(info);
					deckScene.ReFocusByDetachExAwake(info);
				}
			}
			break;
		case EditCardManager.Category.WAREHOUSE:
			{
				EditCardInfo info = SearchCardInfoByID(baseUserCard.id, baseUserCard.cardId);
				if (info == null)
				{
					break;
				}
				WarehouseScene warehouseScene = EL_Singleton<WarehouseScene>.GetInstance();
				var selectedCards = warehouseScene.GetNowSelectedCards ();
				for (int i = 0; i < selectedCards.Length; i++)
				{
					if (info.id == selectedCards[i].id)
					{
						info.IsSelected = true;
						info.IsSettableFavorite = false;
					}
				}
				if (info != null)
				{
					warehouseScene.UpdateCurrentWarehouseCells(info);
				}
			}
			break;
		case EditCardManager.Category.EXCHANGE:
		{
			EditCardInfo info = SearchCardInfoByID(baseUserCard.id, baseUserCard.cardId);
			if (info == null)
			{
				break;
			}
			var c_scene = CardExchangeScene.I;
			var selectedCards = c_scene.GetSettingCardInfoList();
			
			info.IsSelected = false;
			info.IsSettableFavorite = true;
			for (int i = 0; i < selectedCards.Count; i++)
			{
				if (info.id == selectedCards[i].id)
				{
					info.IsSelected = true;
					info.IsSettableFavorite = false;
					info.Original.similarityId = selectedCards[i].Original.similarityId;
					break;
				}
			}
			
			if (info != null)
			{
				c_scene.UpdateCellsInfo(info);
			}
			break;
		}
		}
	}
	
	// デッキのエクシードを外したあとのリフレッシュはSelected系はいらない
	public void ReplaceSelectedCardInfoInSell(UserCardData baseUserCard)
	{
		switch(CurrentCategory)
		{
		case EditCardManager.Category.SELL:
			{
				EditCardInfo info = null;
				if (IsMaterialBox())
				{
					info = SearchCardInfoFromMaterialBox(baseUserCard.id, baseUserCard.cardId);
				}
				else
				{
					info = SearchCardInfoByID(baseUserCard.id, baseUserCard.cardId);
				}
				SellCardScene sellScene = EL_Singleton<SellCardScene>.GetInstance();
				if (sellScene != null)
				{
					sellScene.UpdateCellsInfo(info);
				}
				break;
			}
		case Category.DECOMPO:
			EditCardInfo decompoInfo = null;
			if (IsMaterialBox())
			{
				decompoInfo = SearchCardInfoFromMaterialBox(baseUserCard.id, baseUserCard.cardId);
			}
			else
			{
				decompoInfo = SearchCardInfoByID(baseUserCard.id, baseUserCard.cardId);
			}
			DecompoCardScene decompoScene = EL_Singleton<DecompoCardScene>.GetInstance();
			if (decompoScene != null)
			{
				decompoScene.UpdateCellsInfo(decompoInfo);
			}
			break;
		}
	}
	
	/// <summary>
	/// Taps are refused while the status view is busy, during any network request, or while the
	/// evolve screen blocks tab changes.
	/// </summary>
	public bool isAllowTap()
	{
		if (IsViewing || NetworkRequestManager.GetInstance().isConnecting() == true)
		{
			return false;
		}
		else if (CurrentCategory == Category.EVOL && EvolCardScene.I != null)
		{
			if (EvolCardScene.I.isAllowChangeTab == false)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Builds setup data from the updated card and reopens the ex-awake dialog on the current
	/// status view, if one exists.
	/// </summary>
	public void ReOpenExAwakeInfoDialogByDetach(UserCardData baseUserCard)
	{
		SetupInfo setupInfo = new SetupInfo(baseUserCard);
		if (m_csView != null)
		{
			m_csView.ReOpenExAwakeInfoDialog(setupInfo);
		}
	}
	
	/// <summary>
	/// Linear search by warehouse number; null when the list is missing or has no entry for the
	/// number.
	/// </summary>
	private WarehouseCardListData GetWarehouseCardListData(int warehouseNo)
	{
		WarehouseCardListData listData = null;
		if (m_warehouseCardListData != null)
		{
			foreach (WarehouseCardListData w in m_warehouseCardListData)
			{
				if (w.no == warehouseNo)
				{
					listData = w;
					break;
				}
			}
		}
		return listData;
	}
}
