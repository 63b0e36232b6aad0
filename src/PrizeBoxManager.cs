/*
 * Runs the prize box feature: a small state machine switches among menu, event, result and exit
 * scenes, and a separate play flow opens boxes. Play checks cost and card space, asks for
 * confirmation, sends the open request, downloads a small and a middle image for each opened card,
 * loads effect assets, then reports back through the stored completion handler. The single state
 * field gates both flows, so a scene change or a play starts only while it is NONE. Scene changes
 * are only recorded by ChangeScene and carried out by Update on a later frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrizeBoxManager : EL_Singleton<PrizeBoxManager>
{
	public enum SCENE
	{
		NONE = 0,
		MENU = 1,
		EVENT = 2,
		RESULT = 3,
		EXIT = 4
	}

	/// <summary>
	/// NONE is the idle state; ChangeScene, Play and canPressButton all test for it.
	/// </summary>
	public enum STATE
	{
		NONE = 0,
		PLAY = 1,
		CHANGE_SCENE_FADE_OUT = 2,
		CHANGE_SCENE_EXEC = 3
	}

	/// <summary>
	/// GetResultTexture adds this value to index * 2, so SMALL and MIDDLE pick the two images
	/// stored for each card.
	/// </summary>
	public enum IMG_KIND
	{
		SMALL = 0,
		MIDDLE = 1,
		MAX = 2
	}

	public delegate void OnPlayCompleteDelegate(int result);

	/// <summary>
	/// These codes match the literals used by CheckPlayErrorCode and ShowErrorDialog;
	/// CheckPlayErrorCode yields only -1 or -5, while negative results of the open request reach
	/// the same switch.
	/// </summary>
	private const int ERROR_NO_COST = -1;

	private const int ERROR_NO_EVENT = -3;

	private const int ERROR_NO_UPADATED = -4;

	private const int ERROR_NO_SPACE = -5;

	/// <summary>
	/// Same values as the literals in CreatePrizeBoxUI: the fallback Y and the offset below the top
	/// menu.
	/// </summary>
	private const float DEFAULT_GACHA_CONTIAINER_POS_Y = 2000f;

	private const float GACHA_CONTIAINER_POS_Y_ADJUST = 300f;

	private PrizeBoxManager.SCENE current_scene;

	private PrizeBoxManager.SCENE next_scene;

	private GameObject sceneObj;

	private PrizeBoxManager.STATE state;

	private PrizeBoxManager.OnPlayCompleteDelegate onPlayCompleteDelegate;

	/// <summary>
	/// Play stores the request arguments here because PlayExec runs later, from the confirmation
	/// dialog callback.
	/// </summary>
	private string execPrizeBoxToken = string.Empty;

	private int execPrizeBoxId;

	private int execPrizeBoxNum;

	public PrizeBoxData prizeBoxData;

	private SoundManager.BgmParam m_lastPlayBgmParam;

	/// <summary>
	/// Enabled by Play and disabled by OnPlayComplete, so it stays active for the whole play flow.
	/// </summary>
	[SerializeField]
	private GameObject objCollider;

	/// <summary>
	/// Local position used for every background object, placing it at z 100 under the manager.
	/// </summary>
	private static readonly Vector3 m_bgPos = new Vector3(0f, 0f, 100f);

	private GameObject obj_BG;

	/// <summary>
	/// Holds two textures per opened card, small then middle, in the order requested by
	/// OnPrizeBoxExeComplete.
	/// </summary>
	private Texture2D[] resultTexture;

	/// <summary>
	/// The previous result set is kept for one more round and destroyed when the next download
	/// finishes.
	/// </summary>
	private Texture2D[] oldResultTexture;

	/// <summary>
	/// Replaced only when an asset load returns at least one entry; keys carry the "uip_" prefix.
	/// </summary>
	private Dictionary<string, ResourceHolder> m_gachaAssetDictionary;

	public bool canPressButton
	{
		get
		{
			return this.state == PrizeBoxManager.STATE.NONE;
		}
	}

	public void SetLastPlayBgmParam(SoundManager.BgmParam param)
	{
		this.m_lastPlayBgmParam = param;
	}

	public SoundManager.BgmParam GetLastPlayBgmParam()
	{
		return this.m_lastPlayBgmParam;
	}

	public void ClearLastPlayBgmParam()
	{
		this.m_lastPlayBgmParam = null;
	}

	/// <summary>
	/// For example, index 3 with MIDDLE reads slot 3 * 2 + 1 = 7; index must be below the card
	/// count from the last download.
	/// </summary>
	public Texture2D GetResultTexture(int index, PrizeBoxManager.IMG_KIND kind)
	{
		int num = index * 2 + (int)kind;
		return this.resultTexture[num];
	}

	/// <summary>
	/// Returns null when no effect assets have been loaded yet or the name is absent.
	/// </summary>
	public ResourceHolder GetGachaAsset(string name)
	{
		if (this.m_gachaAssetDictionary != null && this.m_gachaAssetDictionary.ContainsKey(name))
		{
			return this.m_gachaAssetDictionary[name];
		}
		return null;
	}

	protected override void Initialize()
	{
	}

	public void Init()
	{
		this.GotoDefaultScene();
	}

	/// <summary>
	/// Without prize box data no scene change is queued and the manager stays idle; with data the
	/// MENU change is immediate and runs on the next Update.
	/// </summary>
	private void GotoDefaultScene()
	{
		PrizeBoxData prizeBoxData = EL_Singleton<GameManager>.GetInstance().GetPrizeBoxData();
		if (prizeBoxData != null)
		{
			this.prizeBoxData = prizeBoxData;
			this.ChangeScene(PrizeBoxManager.SCENE.MENU, true);
		}
		this.objCollider.SetActive(false);
	}

	/// <summary>
	/// Falls back to the CardBack prefab when there is no data, no background name, no background
	/// asset dictionary, or no entry for the "uip_" key.
	/// </summary>
	private GameObject CreatePrizeBoxBackground()
	{
		GameObject gameObject = null;
		Dictionary<string, ResourceHolder> newGachaBgAsset = EL_Singleton<GameManager>.GetInstance().GetNewGachaBgAsset();
		if (this.prizeBoxData != null && !string.IsNullOrEmpty(this.prizeBoxData.bgAssetName) && newGachaBgAsset != null)
		{
			string key = "uip_" + this.prizeBoxData.bgAssetName;
			if (newGachaBgAsset.ContainsKey(key))
			{
				ResourceHolder resourceHolder = newGachaBgAsset[key];
				gameObject = (UnityEngine.Object.Instantiate(resourceHolder.Resource) as GameObject);
			}
			else
			{
				gameObject = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/CardBack")) as GameObject);
			}
		}
		else
		{
			gameObject = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/CardBack")) as GameObject);
		}
		return gameObject;
	}

	private void CreatePrizeBoxUI()
	{
		this.sceneObj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/PrizeBox/PrizeBoxMenu")) as GameObject);
		this.sceneObj.transform.parent = base.gameObject.transform;
		// The menu sits 300 units below the top menu's world Y, or at Y 2000 when there is no
		// TopMenuManager.
		float num = 2000f;
		if (EL_Singleton<TopMenuManager>.GetInstance() != null)
		{
			num = EL_Singleton<TopMenuManager>.GetInstance().GetTopMenuWorldPosY() - 300f;
		}
		this.sceneObj.transform.position = new Vector3(0f, num, -1f);
		PrizeBoxData d = this.prizeBoxData;
		this.sceneObj.GetComponent<PrizeBoxMenu>().Initialize(d);
		// A background is built only when none exists, so an existing one is reused.
		if (this.obj_BG == null)
		{
			this.obj_BG = this.CreatePrizeBoxBackground();
			this.obj_BG.transform.parent = base.gameObject.transform;
			this.obj_BG.transform.transform.localPosition = PrizeBoxManager.m_bgPos;
			this.obj_BG.transform.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Releases both texture sets, the loaded effect assets and the objects of the current scene.
	/// </summary>
	public void PrepareDestroy()
	{
		Utils.DestroyTexture(ref this.resultTexture);
		Utils.DestroyTexture(ref this.oldResultTexture);
		ResourceManager.DisposeResourceHolder(ref this.m_gachaAssetDictionary);
		this.DestroyScene(this.current_scene);
	}

	/// <summary>
	/// Only CHANGE_SCENE_EXEC is acted on; FADE_OUT just waits for the fader callback in
	/// ChangeScene to advance the state.
	/// </summary>
	public void Update()
	{
		switch (this.state)
		{
		case PrizeBoxManager.STATE.CHANGE_SCENE_EXEC:
			this.state = PrizeBoxManager.STATE.NONE;
			this.ChangeScene_Impl();
			// current_scene is updated only after ChangeScene_Impl, so DestroyScene inside it
			// still sees the scene being left.
			this.current_scene = this.next_scene;
			// The master fader is faded back in for every scene except EXIT.
			if (EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER) && this.current_scene != PrizeBoxManager.SCENE.EXIT)
			{
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
			}
			break;
		}
	}

	/// <summary>
	/// Ignored unless idle. Immediate requests go straight to EXEC; otherwise the state stays
	/// FADE_OUT until the fade-out callback sets EXEC and the target scene.
	/// </summary>
	public void ChangeScene(PrizeBoxManager.SCENE scene, bool is_immediate = false)
	{
		if (this.state != PrizeBoxManager.STATE.NONE)
		{
			return;
		}
		if (is_immediate)
		{
			this.state = PrizeBoxManager.STATE.CHANGE_SCENE_EXEC;
			this.next_scene = scene;
		}
		else
		{
			this.state = PrizeBoxManager.STATE.CHANGE_SCENE_FADE_OUT;
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(delegate
			{
				this.state = PrizeBoxManager.STATE.CHANGE_SCENE_EXEC;
				this.next_scene = scene;
			});
		}
	}

	/// <summary>
	/// Tears down the old scene objects and background, then builds the target; values outside the
	/// listed cases are handled as MENU.
	/// </summary>
	private void ChangeScene_Impl()
	{
		this.DestroyScene(this.current_scene);
		switch (this.next_scene)
		{
		default:
		case PrizeBoxManager.SCENE.MENU:
			EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
			EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
			this.CreatePrizeBoxUI();
			// The forced-reset notice is shown once, since the flag is cleared before the dialog
			// opens.
			if (this.prizeBoxData.isLast)
			{
				this.prizeBoxData.isLast = false;
				Utils.ShowSimpleOkDialog(GameString.GetString("PRIZE_BOX_FORCE_RESET"), null);
			}
			break;
		case PrizeBoxManager.SCENE.EVENT:
			this.sceneObj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/PrizeBox/PrizeBoxEvent")) as GameObject);
			this.sceneObj.transform.parent = base.gameObject.transform;
			this.sceneObj.transform.localPosition = Vector3.back;
			this.sceneObj.transform.localScale = Vector3.one;
			// The event scene receives the opened cards and the texture array that
			// GetResultTexture indexes.
			this.sceneObj.GetComponent<PrizeBoxEvent>().Initialize(this.prizeBoxData.openUserCardList, this.resultTexture);
			EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
			EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
			break;
		case PrizeBoxManager.SCENE.RESULT:
			EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
			EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.GACHA, false);
			this.sceneObj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/PrizeBox/PrizeBoxResult")) as GameObject);
			this.sceneObj.GetComponent<PrizeBoxResult>().Initialize(this.prizeBoxData, this.resultTexture);
			this.sceneObj.transform.parent = base.gameObject.transform;
			this.sceneObj.transform.localPosition = Vector3.back;
			this.sceneObj.transform.localScale = Vector3.one;
			// DestroyScene at the top of this method has already cleared obj_BG, so a new
			// background is created here.
			if (this.obj_BG == null)
			{
				this.obj_BG = this.CreatePrizeBoxBackground();
				this.obj_BG.transform.parent = base.gameObject.transform;
				this.obj_BG.transform.transform.localPosition = PrizeBoxManager.m_bgPos;
				this.obj_BG.transform.transform.localScale = Vector3.one;
			}
			break;
		case PrizeBoxManager.SCENE.EXIT:
			EL_Singleton<GameManager>.GetInstance().ChangeAreaScene(true);
			break;
		}
		// After every switch, atlas textures with no references and unused assets are released.
		AtlasBundleManager instance = EL_Singleton<AtlasBundleManager>.GetInstance();
		if (instance != null)
		{
			instance.DestroyAtlasTextureHavingNoReferenceCount();
		}
		Resources.UnloadUnusedAssets();
	}

	public void Play(int boxId, int num, string token, PrizeBoxManager.OnPlayCompleteDelegate handler)
	{
		// When not idle, play ends at once through OnPlayComplete(0) without storing the new
		// handler or arguments.
		if (this.state != PrizeBoxManager.STATE.NONE)
		{
			this.OnPlayComplete(0);
			return;
		}
		this.state = PrizeBoxManager.STATE.PLAY;
		this.objCollider.SetActive(true);
		this.execPrizeBoxId = boxId;
		this.execPrizeBoxNum = num;
		this.execPrizeBoxToken = token;
		this.onPlayCompleteDelegate = handler;
		// On a failed check the state stays PLAY and the collider stays on until a dialog path
		// calls OnPlayComplete or changes the game scene.
		int num2 = this.CheckPlayErrorCode();
		if (num2 < 0)
		{
			this.ShowErrorDialog(num2);
			return;
		}
		string text = string.Empty;
		string text2 = string.Empty;
		string pointName = this.prizeBoxData.pointName;
		// Total cost for the requested count; for example, cost 50 and num 3 give 150, shown with
		// the unit and the current point balance.
		int i = this.prizeBoxData.cost * num;
		string pointUnit = this.prizeBoxData.pointUnit;
		int num3 = this.prizeBoxData.point;
		text2 = string.Format(GameString.GetString("PRIZE_BOX_CONF"), new object[]
		{
			pointName,
			i,
			pointUnit,
			num3
		});
		// A dialog result of 1 sends the open request; any other answer ends the play with result
		// 0.
		Utils.ShowYesNoDialog(text, text2, delegate(int _result)
		{
			if (_result == 1)
			{
				this.PlayExec();
			}
			else
			{
				this.OnPlayComplete(0);
			}
		});
	}

	private void PlayExec()
	{
		NetworkRequestManager.GetInstance().RequestOpenPrizeBox(new NetworkRequestManager.OpenPrizeBoxDelegate(this.OnPrizeBoxExeComplete), this.execPrizeBoxId, this.execPrizeBoxNum, this.execPrizeBoxToken);
	}

	private int CheckPlayErrorCode()
	{
		// Cost is checked before card space. For example, cost 50, count 3 and 120 points give 150
		// > 120, so the result is -1.
		int num = this.prizeBoxData.cost * this.execPrizeBoxNum;
		if (num > this.prizeBoxData.point)
		{
			return -1;
		}
		if (this.execPrizeBoxNum > this.prizeBoxData.cardSpace)
		{
			return -5;
		}
		// Any non-negative value counts as a pass in Play.
		return 1;
	}

	/// <summary>
	/// Codes -5 and -1 can end the play with 0, while -4 and -3 leave for the world scene; any
	/// other code opens the network error dialog and then switches to the FATAL scene.
	/// </summary>
	private void ShowErrorDialog(int errorCode)
	{
		switch (errorCode)
		{
		case -5:
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			string message = string.Empty;
			// A single card uses a message without a count, and larger counts format the count
			// into the text.
			if (this.execPrizeBoxNum == 1)
			{
				message = GameString.GetString("GACHA_ERROR_CARD_NUM");
			}
			else
			{
				message = string.Format(GameString.GetString("PRIZE_BOX_ERROR_CARD_NUM"), this.execPrizeBoxNum);
			}
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				// Yes leaves for the card main scene instead of completing the play.
				if (_result == DialogManager.RESULT_YES)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
				else
				{
					this.OnPlayComplete(0);
				}
			});
			break;
		}
		case -4:
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("GACHA_ERROR_GACHA_UPDATED"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			});
			break;
		case -3:
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("GACHA_ERROR_EVENT_DATE"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			});
			break;
		case -1:
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, string.Format(GameString.GetString("GACHA_ERROR_EVENT_POINT"), this.prizeBoxData.pointName));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				this.OnPlayComplete(0);
			});
			break;
		default:
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, errorCode, delegate(int _result)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}, 0);
			break;
		}
	}

	private void OnPrizeBoxExeComplete(int result, PrizeBoxData resultData)
	{
		// Negative results from the open request reuse the same error dialogs as the local checks.
		if (result < 0)
		{
			this.ShowErrorDialog(result);
			return;
		}
		this.prizeBoxData = resultData;
		List<GachaUserCardData> openUserCardList = this.prizeBoxData.openUserCardList;
		// Paths are laid out in pairs, so two cards give [small0, middle0, small1, middle1],
		// matching GetResultTexture's index * 2 + kind.
		string[] array = new string[openUserCardList.Count * 2];
		for (int i = 0; i < openUserCardList.Count; i++)
		{
			GachaUserCardData gachaUserCardData = openUserCardList[i];
			array[i * 2] = Cards.GetImagePath(gachaUserCardData.cardData.smallImg);
			array[i * 2 + 1] = Cards.GetImagePath(gachaUserCardData.cardData.middleImg);
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(array, new NetworkRequestManager.RecievedAllTextures(this.OnImagesByPathComplete), 0, false);
	}

	private void OnImagesByPathComplete(int result, Texture2D[] textureArray)
	{
		// Rotates the sets: the oldest is destroyed, the current becomes old, and the new download
		// becomes current, then asset loading starts.
		Utils.DestroyTexture(ref this.oldResultTexture);
		this.oldResultTexture = this.resultTexture;
		this.resultTexture = textureArray;
		this.DownloadPrizeBoxAsset();
	}

	private void DownloadPrizeBoxAsset()
	{
		List<LoadCommand> list = new List<LoadCommand>();
		// Only non-empty effect asset names are requested, each with the "uip_" prefix and its own
		// version.
		if (!string.IsNullOrEmpty(this.prizeBoxData.efBgAssetName))
		{
			string name = "uip_" + this.prizeBoxData.efBgAssetName;
			list.Add(new LoadCommand(name, this.prizeBoxData.efBgAssetVersion, string.Empty));
		}
		if (!string.IsNullOrEmpty(this.prizeBoxData.efDoorAssetName))
		{
			string name2 = "uip_" + this.prizeBoxData.efDoorAssetName;
			list.Add(new LoadCommand(name2, this.prizeBoxData.efDoorAssetVersion, string.Empty));
		}
		if (!string.IsNullOrEmpty(this.prizeBoxData.efLightAssetName))
		{
			string name3 = "uip_" + this.prizeBoxData.efLightAssetName;
			list.Add(new LoadCommand(name3, this.prizeBoxData.efLightAssetVersion, string.Empty));
		}
		if (!string.IsNullOrEmpty(this.prizeBoxData.efNormalLightAssetName))
		{
			string name4 = "uip_" + this.prizeBoxData.efNormalLightAssetName;
			list.Add(new LoadCommand(name4, this.prizeBoxData.efNormalLightAssetVersion, string.Empty));
		}
		EL_Singleton<ResourceManager>.GetInstance().Load(list, new ResourceManager.DelegateComplete(this.OnFinishDownloadPrizeBoxAsset), null, null);
	}

	private void OnFinishDownloadPrizeBoxAsset(Dictionary<string, ResourceHolder> loadedResourceList)
	{
		// A null or empty load keeps the previous dictionary, and the play still completes with
		// result 1.
		if (loadedResourceList != null && loadedResourceList.Count > 0)
		{
			this.m_gachaAssetDictionary = loadedResourceList;
		}
		this.OnPlayComplete(1);
	}

	/// <summary>
	/// Returns the manager to idle before the handler runs; the handler is called at most once
	/// because it is cleared afterwards.
	/// </summary>
	private void OnPlayComplete(int result)
	{
		this.state = PrizeBoxManager.STATE.NONE;
		this.objCollider.SetActive(false);
		if (this.onPlayCompleteDelegate != null)
		{
			this.onPlayCompleteDelegate(result);
			this.onPlayCompleteDelegate = null;
		}
	}

	private void DestroyScene(PrizeBoxManager.SCENE scene)
	{
		// Only the menu scene gets PrepareDestroy on its component; the scene object and the
		// background are destroyed for any scene.
		if (scene == PrizeBoxManager.SCENE.MENU && this.sceneObj != null)
		{
			PrizeBoxMenu component = this.sceneObj.GetComponent<PrizeBoxMenu>();
			if (component != null)
			{
				component.PrepareDestroy();
			}
		}
		if (this.sceneObj != null)
		{
			UnityEngine.Object.Destroy(this.sceneObj);
			this.sceneObj = null;
		}
		if (this.obj_BG != null)
		{
			UnityEngine.Object.Destroy(this.obj_BG);
			this.obj_BG = null;
		}
	}

	/// <summary>
	/// The first item with a matching card id decides: effectType 2 means rare. Missing data, a
	/// missing list or no match give false.
	/// </summary>
	public bool IsRareCard(int cardId)
	{
		if (this.prizeBoxData == null)
		{
			return false;
		}
		List<PrizeBoxData.ItemInfo> itemInfoList = this.prizeBoxData.itemInfoList;
		if (itemInfoList == null)
		{
			return false;
		}
		int count = itemInfoList.Count;
		for (int i = 0; i < count; i++)
		{
			if (itemInfoList[i].cardData.cardId == cardId)
			{
				return itemInfoList[i].effectType == 2;
			}
		}
		return false;
	}
}
