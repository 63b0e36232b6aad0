/*
 * Drives the card evolution screen as a singleton. Enter loads card data (and material-box data
 * when enabled), builds the window and adjusts the player's final-evolution filter; Exit or
 * destruction restores that filter. Picking a base runs RequestMaterialCardInfoAndBaseMiddleImage,
 * which resolves each recipe slot to an owned card and loads images before calling back.
 * RequestEvol or RequestBulkEvolve then starts a callback chain: OnFinishEvol updates card lists,
 * OnPullUserStatus refreshes the player, RequestMiddleImage and DownloadRequireImages load
 * textures, and EvolMovInit starts the animation. The window then calls OnCompleteEvolAnimation to
 * free textures; the m_*Buff fields carry state between these steps.
 */
using UnityEngine; 
using System.Collections; 
using System; 
using System.Linq; 
using System.Collections.Generic; 

public class EvolCardScene : EL_Singleton<EvolCardScene>
{
	private EvolCardWindow m_window;
	private Action m_onExit;
	/// <summary>
	/// Filter mode the player had before Enter forced it to 0; Reset writes it back, and OnPauseApp
	/// writes it back too while the app is paused.
	/// </summary>
	private int m_backupEvolFilter;
	/// <summary>
	/// Filter mode in effect at pause time, put back by OnResumeApp.
	/// </summary>
	private int m_backupEvolFilterBeforePause;
	/// <summary>
	/// Set by RequestBulkEvolve and cleared only in OnCompleteEvolAnimation; it selects the bulk
	/// branches in OnFinishEvol and RequestMiddleImage.
	/// </summary>
	private bool m_isBulkEvol;
	private EditCardInfo 	m_baseInfoBuff;
	/// <summary>
	/// One entry per positive recipe ID of the current base, including slots with no owned card;
	/// indices match the image paths requested for them.
	/// </summary>
	private MaterialCardInfo[]	m_materialInfos = new MaterialCardInfo[0];
	/// <summary>
	/// Only the owned cards resolved for the recipe, so it can be shorter than m_materialInfos;
	/// RequestEvol sends this array.
	/// </summary>
	private EditCardInfo[]	m_usableMaterialCardInfo = new EditCardInfo[0];
	private Action<EditCardInfo, MaterialCardInfo[]> m_onCompleteDownloadMaterialData;
	private Action m_onStartAnimation;
	private Action m_onCompleteEvol;
	/// <summary>
	/// Materials of the last evolve request; replaced by the rarity-sorted list for bulk evolves
	/// and set to null after a bulk animation, so GetInfoByIndex and GetTotalCardCount need a
	/// request to have run first.
	/// </summary>
	private EditCardInfo[] 	m_materialInfoBuff;
	private string m_resultBigImagePathBuff;
	private string m_resultMiddleImagePathBuff;
	/// <summary>
	/// Cleared while material data for a base is loading and set again in
	/// OnCompleteRequestMaterial.
	/// </summary>
	public bool  isAllowChangeTab = true;
    EditCardInfo m_resultInfo;
    /// <summary>
    /// Recomputed from the base in OnFinishEvol; it picks the middle image path, turns off the
    /// trans-frame image and is passed to the animation.
    /// </summary>
    private bool isAwakeEvo = true;

	private EditCardManager Manager { get { return EL_Singleton<EditCardManager>.GetInstance(); }}

	protected override void Initialize(){}

	public void Refresh()
	{
		m_window.Refresh();
	}

	public void DisableSubmitButton()
	{
		m_window.SubmitButtonEnable(false);
	}

	public void RestUsableMaterialCardInfo()
	{
		if (m_usableMaterialCardInfo != null)
		{
			m_usableMaterialCardInfo = new EditCardInfo[0];
		}
	}

	private void OnPauseApp()
	{
		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
		if(status != null)
		{
			m_backupEvolFilterBeforePause = status.GetCardKindFinalEvolutionFilterMode();
			status.SetCardKindFinalEvolutionFilterMode(m_backupEvolFilter);
		}
	}

	private void OnResumeApp()
	{
		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
		if(status != null)
		{
			status.SetCardKindFinalEvolutionFilterMode(m_backupEvolFilterBeforePause);
		}
	}

	public void Enter(Action onExit)
	{
		m_onExit = onExit;
		RestUsableMaterialCardInfo();
		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();

		// The filter is only changed when the base filter status is 1, and Reset checks the same
		// status, so the handlers added here are removed there.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetCardBaseFilterStatus() == 1)
		{
			m_backupEvolFilter = status.GetCardKindFinalEvolutionFilterMode();
			status.SetCardKindFinalEvolutionFilterMode(0); 
			status.AddOnPauseHandler(new UnityEngine.Events.UnityAction(OnPauseApp));
			status.AddOnResumeHandler(new UnityEngine.Events.UnityAction(OnResumeApp));
		}

		// Card data is refreshed first; material-box data is loaded only when its status is
		// positive, and both paths end in prepareEnter.
		Manager.RequestCardInfo(() =>
		{
			if (status.getMaterialBoxStatus() > 0)
			{
				Manager.RequestMaterialBoxCardInfoFromCardInventory(false, prepareEnter, true, false);
			}
			else
			{
				prepareEnter();
			}
		}, true);
	}

	/// <summary>
	/// Builds the window before removing the top menu and category window, then fades in and loads
	/// small images for the current inventory page with an empty callback.
	/// </summary>
	private void prepareEnter() {
		SetupWindow();
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
		Manager.DestoryCategoryWindow();
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
		Manager.RequestImageSmallNearCurrentInventoryPage(() =>{}, true);
	}

	private void SetupWindow()
	{
		// Loads and instantiates the window prefab, parents it under the manager at z -100 and
		// gives it Exit as its close callback.
		GameObject prefab = UnityEngine.Resources.Load("Prefabs/EditCard/Evol/EvolCardWindow") as GameObject;
		GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		m_window = obj.GetComponent<EvolCardWindow>();
		m_window.transform.parent = Manager.transform;
		m_window.transform.localPosition = new Vector3(0f, 0f, -100f);
		m_window.Initialize(Exit);
	}

	/// <summary>
	/// Restores the filter and handlers, refreshes the card list and destroys the window before
	/// calling the caller's exit action; m_window stays null until the next Enter.
	/// </summary>
	public void Exit()
	{
		Reset();
        Manager.RefreshCardListData();	//#3176 前のシーンの状態に戻す
        UnityEngine.Object.Destroy(m_window.gameObject);
		m_window = null;
		m_onExit();
	}

	/// <summary>
	/// Destruction also restores the filter, so leaving without Exit still puts back the player's
	/// setting when the status is 1.
	/// </summary>
	void OnDestroy() { Reset(); }

	private void Reset()
	{
		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
		if (status.GetCardBaseFilterStatus() == 1)
		{
			status.SetCardKindFinalEvolutionFilterMode(m_backupEvolFilter);
			status.RemoveOnPauseHandler(new UnityEngine.Events.UnityAction(OnPauseApp));
			status.RemoveOnResumeHandler(new UnityEngine.Events.UnityAction(OnResumeApp));
		}
	}

	public EditCardInfo[] UsableMaterialCardInfos { get { return m_usableMaterialCardInfo; }}

	/// <summary>
	/// A null card costs 0, and IsPayableEvolMoneyCost treats it as payable.
	/// </summary>
	public int GetEvolCost(EditCardInfo info)
	{
		if (info == null)
		{
			return 0;
		}
		return info.evolMoney;
	}

	public bool IsPayableEvolMoneyCost(EditCardInfo info)
	{
		if (info == null)
		{
			return true;
		}
		return GetEvolCost(info) <= EL_Singleton<PlayersStatus>.GetInstance().Money;
	}

	/// <summary>
	/// Compares owned, consumable materials with the non-zero recipe slots. Example: evolSozai
	/// {101, 202, 0} needs 2; if the card for 202 is a favorite or in a deck only 1 is consumable
	/// and the result is false.
	/// </summary>
	public bool HasAllMaterial(EditCardInfo baseInfo)
	{
		return m_materialInfos.Where(mi => mi.IsConsumable).Count() == baseInfo.evolSozai.Where(id => id != 0).Count();
	}

	public bool IsEvolable()
	{
		return m_window.IsEvolable();
	}
	

	public bool IsBaseCard(EditCardInfo cardInfo)
	{
		return m_window.IsBaseCard(cardInfo);
	}

	/// <summary>
	/// Resolves the base's recipe into MaterialCardInfo slots, links each to an owned card when one
	/// is found, marks those cards selected and requests the slot images; onComplete is called from
	/// OnCompleteRequestMaterial once the base middle image has loaded.
	/// </summary>
	public void RequestMaterialCardInfoAndBaseMiddleImage(EditCardInfo baseCardInfo, Action<EditCardInfo, MaterialCardInfo[]> onComplete)
	{
        isAllowChangeTab = false;
		m_onCompleteDownloadMaterialData = onComplete;
		m_baseInfoBuff = baseCardInfo;
		// Only the first length slots are read, so positive IDs are expected at the start of
		// evolSozai and of the parallel name, attribute and rarity arrays.
		int length = baseCardInfo.evolSozai.Where(id => id > 0).Count();
		List<string> paths = new List<string>();
		List<EditCardInfo> result = new List<EditCardInfo>();
		List<MaterialCardInfo> infos = new List<MaterialCardInfo>();
		EditCardInfo basemateInfo = null;
        // For a material-box base, its box entry's selectCount is raised during the lookups below
        // and lowered after the loop when at least one material card was found.
        if (baseCardInfo.isMaterialBoxCard) {
            basemateInfo = EL_Singleton<EditCardManager>.GetInstance().FindInfoByCardIDFromMaterialBox(baseCardInfo.cardID);
            if (basemateInfo != null) {
                ++basemateInfo.selectCount;
            }
        }
		for (int i = 0; i < length; ++i)
		{
			int id = baseCardInfo.evolSozai[i];
			string name   = baseCardInfo.evolSozaiName[i];
			MaterialCardInfo materialInfo = new MaterialCardInfo(
				id,
				name,
				baseCardInfo.evolSozaiAttr[i],
				baseCardInfo.evolSozaiSubAttr[i],
				baseCardInfo.evolSozaiRarity[i]);
			// A path and slot are added for every ID, owned or not, so the returned texture array
			// lines up with m_materialInfos by index.
			paths.Add(Cards.GetImagePath(name));
			infos.Add(materialInfo);
			EditCardInfo info = EL_Singleton<EditCardManager>.GetInstance().FindInfoByCardIDForEvol(id, baseCardInfo.id);
            if (info != null)
            {	//#5947
                // A card in a deck or marked favorite is swapped for the material-box copy of the
                // same card ID when one exists; otherwise it is kept and shows as not consumable.
                if (info.IsInAnyDeck() || info.favorite > 0)
                {
                    EditCardInfo materialBoxInfo = EL_Singleton<EditCardManager>.GetInstance().FindInfoByCardIDFromMaterialBox(id);
                    if (materialBoxInfo != null)
                    {
                        info = materialBoxInfo;
                    }
                }
            }
			// Unowned slots keep RealCardInfo null, so Have and IsConsumable are false for them
			// and they are not sent with the evolve request.
			if (info == null)
			{
				continue;
			}
            // A material-box card gets its selection count raised, and the matching entry from
            // SearchCardInfoFromMaterialBox, or from SearchCardInfoByID while IsMaterialBox is
            // true, is flagged selected as well.
            if (info.isMaterialBoxCard)
            {
                ++info.selectCount;       
				EditCardInfo fBox = null;
				if (!EL_Singleton<EditCardManager>.GetInstance().IsMaterialBox()) {
					fBox = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoFromMaterialBox (0, id);
				} else {
					fBox = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoByID (0, id);
				} 
				if (fBox != null) {
					fBox.IsSelected = true;
				}
            }
            info.IsSelected = true;
			// Chosen materials cannot be made favorites, and HasCount records the manager's count
			// for that card.
			info.IsSettableFavorite = false;
			materialInfo.RealCardInfo = info;
			materialInfo.HasCount = EL_Singleton<EditCardManager>.GetInstance().GetCardCount(info);
			result.Add(info);
		}
        if (baseCardInfo.isMaterialBoxCard && result != null && result.Count > 0 && basemateInfo != null) {
            --basemateInfo.selectCount;
        }
        m_materialInfos = infos.ToArray();
        m_usableMaterialCardInfo = result.ToArray();

		NetworkRequestManager.GetInstance().requestImagesByPath(paths, OnFinishRequestMaterialCardInfo);
	}
	/// <summary>
	/// A result below 1 is a failure: quitting moves to the FATAL scene, any other choice reruns
	/// the whole material request with the buffered base and callback. On success textures go to
	/// the slots by index, then the base middle image is requested.
	/// </summary>
	private void OnFinishRequestMaterialCardInfo(int result, Texture2D[] textures)
	{
		if (result < 1)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NetworkErrorType.INVOLVE_NETWORK_ERROR,
				result,
				(_result)=>
                {
                    if (_result == (int)DialogManager.NetworkErrorResult.QUIT)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        RequestMaterialCardInfoAndBaseMiddleImage(m_baseInfoBuff, m_onCompleteDownloadMaterialData);
                    }
                }
			);
			return;
		}
		for (int i = 0; i < textures.Length; i++)
		{
			Texture2D tex = textures[i];
			m_materialInfos[i].SmallTex = tex;
		}
        EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddle(new EditCardInfo[] { m_baseInfoBuff }, OnCompleteRequestMaterial);
	}

	private void OnCompleteRequestMaterial()
	{
		m_onCompleteDownloadMaterialData(m_baseInfoBuff, m_materialInfos);
        isAllowChangeTab = true;
	}

	public string AfterEvolName { private set; get; }
	public Texture2D EvolResultMiddleTex { private set; get; }
	public Texture2D EvolResultBigTex { private set; get; }

	/// <summary>
	/// Index 0 is the base and 1..n the buffered materials; with two materials, index 2 returns
	/// m_materialInfoBuff[1] and index 3 returns null.
	/// </summary>
	public EditCardInfo GetInfoByIndex(int index)
	{
		if (index == 0)
		{
			return m_baseInfoBuff;
		}
		else if (index <= m_materialInfoBuff.Length)
		{
			return m_materialInfoBuff[index - 1];
		}
		else
		{
			return null;
		}
	}

	public int GetTotalCardCount() { return 1 + m_materialInfoBuff.Length; }

	/// <summary>
	/// Single evolve: stores the callbacks and base and sends the currently usable materials; the
	/// server reply arrives in OnFinishEvol.
	/// </summary>
	public void RequestEvol(EditCardInfo baseInfo, int selectEvolNextCardID,  Action onStartAnimation, Action onComplete)
	{
		m_onStartAnimation   = onStartAnimation;
		m_onCompleteEvol     = onComplete;
		m_baseInfoBuff        = baseInfo;
		m_materialInfoBuff    = m_usableMaterialCardInfo;
		EL_Singleton<EditCardManager>.I.RequestEvolve(baseInfo, m_materialInfoBuff, OnFinishEvol, selectEvolNextCardID);
	}

	/// <summary>
	/// Handles the reply for single and bulk evolves: records the result name and image paths,
	/// removes spent cards from the manager's lists, finds or builds the result card, then
	/// refreshes data along one of three paths that each end by calling OnSuccessEvol.
	/// </summary>
	private void OnFinishEvol(int result, ComposedCardData composed, ArrayList userCardDataList, int addPlace)
	{
		EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
		AfterEvolName = composed.name;
		m_resultBigImagePathBuff    = Cards.GetImagePath(composed.bigImg);
        isAwakeEvo = m_baseInfoBuff.IsAwakeEvol();
        // Awake evolution uses the normal middle image; otherwise rarity 9 or higher uses the
        // extra image path.
        if (isAwakeEvo)
        {
            m_resultMiddleImagePathBuff = Cards.GetImagePath(composed.middleImg);
        }
        else
        {
            if (composed.rarity >= 9)
            {
                m_resultMiddleImagePathBuff = Cards.GetExtraImagePath(composed.middleImg);
            }
            else
            {
                m_resultMiddleImagePathBuff = Cards.GetImagePath(composed.middleImg);
            }
        }
		// Card IDs of the materials and base, handed to the small-image requests below.
		List<int> noReleaseCardIds = new List<int>();

		//materialデータ削除
		if (m_materialInfoBuff != null && m_materialInfoBuff.Length > 0)
		{
            foreach (var materialCard in m_materialInfoBuff) {
                noReleaseCardIds.Add(materialCard.cardID);
            }
            manager.RemoveCardInfosFromInfoArray(m_materialInfoBuff, m_isBulkEvol);
		}

		//baseデータ削除と変換成功の場合はmaterial消費のみ
		if (this.m_baseInfoBuff != null )
		{
			//#4871
            if (this.m_baseInfoBuff.isMaterialBoxCard)
            {
                // Only a material-box base is removed from the lists in this method.
                var tmp = new EditCardInfo[] { m_baseInfoBuff};
                manager.RemoveCardInfosFromInfoArray(tmp, m_isBulkEvol);	// #5542
            }
            noReleaseCardIds.Add(m_baseInfoBuff.cardID);
		}

        //結果のカードをinfoに追加
        if (addPlace == 1)
        {
            // With addPlace 1 the server's card list replaces the card infos before the display
            // list is refreshed.
            manager.ReplaceCardInfos(userCardDataList);
        }
        manager.RefreshNowDisplayCardList();

        EditCardInfo info = null;
        // The result is searched in the list matching the current box mode.
        if (!manager.IsMaterialBox()) {
		    info = manager.SearchCardInfoByID(composed.id, composed.cardId);
        } else {
            info = manager.SearchCardInfoFromMaterialBox(composed.id, composed.cardId);
        }
        if (info == null) {        //カード金庫がオンでない場合、カード情報はnullなので、仮で作る
            info = new EditCardInfo((UserCardData)composed);
            info.isMaterialBoxCard = true;
        }
        m_resultInfo = info;
        long composedID = composed.id;
        // addPlace 2 refreshes material data and images and goes to OnSuccessEvol without the deck
        // update in RefreshCardListData; a bulk evolve first reloads material-box data.
        if(addPlace == 2)
        {
            manager.RefreshMaterialDataAfterEvol(info, ()=>{
                manager.RequestImageSmallNearCurrentInventoryPage(OnSuccessEvol, true, noReleaseCardIds.ToArray());
            });
        }
        else if (m_isBulkEvol) {
            manager.RequestMaterialBoxCardInfoFromCardInventory(false, ()=>{
                RefreshCardListData(composedID, noReleaseCardIds);
            }, false, true);
        }
        else {
            RefreshCardListData(composedID, noReleaseCardIds);
        }
	}

    /// <summary>
    /// Loads small images, then updates deck data for the new card, loads the leader cards' small
    /// textures and releases other deck textures before OnSuccessEvol.
    /// </summary>
    private void RefreshCardListData(long composedID, List<int> noReleaseCardIds) {
        Manager.RequestImageSmallNearCurrentInventoryPage(()=>{
            GameManager.GetInstance().UpdateUserMultiDeckCardData(composedID);
            GameManager.GetInstance().LoadUserDeckSmallTexturesOfLeaderCards(() => {
                GameManager.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
                OnSuccessEvol();
            });
        }, true, noReleaseCardIds.ToArray());
    }

	private void OnSuccessEvol()
	{
		PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnPullUserStatus);
	}

	/// <summary>
	/// Here only a negative result is an error, unlike the image callbacks where 0 also fails;
	/// retrying pulls the status again.
	/// </summary>
	private void OnPullUserStatus(int result)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NetworkErrorType.INVOLVE_NETWORK_ERROR,
				result,
				(_result) =>{
                    if(_result == (int)DialogManager.NetworkErrorResult.QUIT)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        OnSuccessEvol();
                    }
                });
			return;
		}
		RequestMiddleImage();
	}

	private void RequestMiddleImage()
	{
		// In a bulk evolve -1 stops any material-box card from claiming the awake animation, while
		// 0 lets the first qualifying one claim it.
		int awakeCardId = 0; //目覚めアニメを表示するカードID
		if(m_isBulkEvol)
		{
			awakeCardId = -1;
			// Bulk evolves use the window's rarity-sorted materials instead of the list sent to
			// the server.
			m_materialInfoBuff = m_window.bulkEvolveMaterialData.GetMaterialEditCardInfosSortedRarity();
		}
		List<EditCardInfo> infos = new List<EditCardInfo>();
		// The base is appended after the materials; when the buffer is null no images are
		// requested, not even for the base.
		if (m_materialInfoBuff != null)
		{
			infos = m_materialInfoBuff.Concat(new []{m_baseInfoBuff}).ToList();
		}
		EditCardManager.ImageRequestEntry[] entryArr = new EditCardManager.ImageRequestEntry[infos.Count];
		for (int i = 0; i < entryArr.Length; ++i)
		{
			EditCardInfo info = infos[i];
			// The trans-frame image is used for a card the window reports as base with rarity 9 or
			// higher, never in an awake evolution, and among material-box cards only for the first
			// one.
			bool isAwakeTarget = IsBaseCard(info) && info.rarity >= 9;
            if (isAwakeEvo) {
                isAwakeTarget = false;
            }
			if(isAwakeTarget && info.isMaterialBoxCard)
			{
				//目覚め対象カードが複数指定されているので一番最初の目覚め対象カードを目覚めアニメさせる
				if(awakeCardId == 0)
				{
					awakeCardId = info.cardID;
				}
				else
				{
					isAwakeTarget = false;
				}
			}
			entryArr[i] = new EditCardManager.ImageRequestEntry(
				info,
				(isAwakeTarget) ? EditCardTextureManager.Size.MIDDLE_TRANS_FRAME : EditCardTextureManager.Size.MIDDLE_FRAME);
		}
        EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddleDetail(entryArr, DownloadRequireImages);
	}

	private void DownloadRequireImages()
	{
		// Order matters: the first texture becomes EvolResultBigTex and the second
		// EvolResultMiddleTex.
		string[] paths = new string[]{ m_resultBigImagePathBuff, m_resultMiddleImagePathBuff };
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, OnFinishDownloadRequireImages);
	}

	private void OnFinishDownloadRequireImages(int result, Texture2D[] textureArray)
	{
		// A result below 1 offers quitting to the FATAL scene or retrying just these two
		// downloads.
		if (result < 1)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
			DialogManager.NetworkErrorType.INVOLVE_NETWORK_ERROR,
				result,
				(_result)=>
                {
                    if (_result == (int)DialogManager.NetworkErrorResult.QUIT)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        DownloadRequireImages();
                    }
                });
			return;
		}
		for (int i = 0; i < textureArray.Length; i++)
		{
			Texture2D tex = textureArray[i];
			if(i == 0)
			{
				EvolResultBigTex = tex;
			}
			else if(i == 1)
			{
				EvolResultMiddleTex = tex;
			}
		}
		EvolMovInit();
	}

	/// <summary>
	/// Starts the evolution animation on this transform, then calls the start callback stored by
	/// RequestEvol or RequestBulkEvolve.
	/// </summary>
	private void EvolMovInit()
	{
		EL_Singleton<EditCardManager>.I.EvolMovInit(isAwakeEvo, this.transform);
		m_onStartAnimation();
	}

	/// <summary>
	/// For bulk evolves it releases each material's middle texture and clears the buffer; then it
	/// drops the result textures, releases middle card textures and unreferenced atlas textures,
	/// unloads unused assets and finally calls the completion callback.
	/// </summary>
	public void OnCompleteEvolAnimation()
	{
		//一括変換の場合、m_materialInfoBuffは最初に退避したものを使うので
		//metarialのカードテクスチャはここで破棄してよい
		//m_materialInfoBuffにnullが入ることがあるので注意
		if(m_isBulkEvol)
		{
			m_isBulkEvol = false;
			if (m_materialInfoBuff != null)
			{
				int length = m_materialInfoBuff.Length;
				for (int i = 0; i < length; ++i)
				{
					if (m_materialInfoBuff[i] == null)
					{
						continue;
					}
					m_materialInfoBuff[i].ReleaseMiddleTextureCache();
					m_materialInfoBuff[i] = null;
				}
			}

			m_materialInfoBuff = null;
		}
		EvolResultBigTex = null;
		EvolResultMiddleTex = null;
		EL_Singleton<EditCardManager>.GetInstance().ReleaseMiddleCardTexture();

		AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
		if (atlasBundleManager != null)
		{
			atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
		}
		Resources.UnloadUnusedAssets();

		m_onCompleteEvol();
	}

	public EditCardInfo GetBaseInfo() { return m_baseInfoBuff; }

	public EditCardInfo GetResultInfo() { return m_resultInfo; }

	/// <summary>
	/// Null material data returns at once with state unchanged, so neither callback fires.
	/// Otherwise it matches RequestEvol but sends the unsorted material list through the bulk
	/// request.
	/// </summary>
	public void RequestBulkEvolve(EditCardInfo info, CardBulkEvolveRequestMaterialData bulkEvolveMaterialData, Action onStartAnimation, Action onComplete)
	{
		if (bulkEvolveMaterialData == null)
		{
			return;
		}
		m_isBulkEvol = true;
		m_onStartAnimation   = onStartAnimation;
		m_onCompleteEvol     = onComplete;
		m_baseInfoBuff       = info;
		m_materialInfoBuff   = bulkEvolveMaterialData.GetMaterialEditCardInfos();
		EL_Singleton<EditCardManager>.I.RequestBulkEvolve(info, m_materialInfoBuff, OnFinishEvol);
	}

    /// <summary>
    /// A window cost of 0 is read as the base selection step, during which changeCardBox does
    /// nothing.
    /// </summary>
    public bool IsSelectBaseStep() {
        return m_window.GetEvolCost() == 0;
    }

    public void changeCardBox() {
        if (!IsSelectBaseStep())
        {
		    m_window.changeCardBox();
        }
	}
    public int[] GetNoReleaseCardIds() {
        return m_window.GetNoReleaseCardIds();
    }
    public EditCardInfo[] GetSelectdMaterialBoxCardsInfo() {
        return m_window.GetSelectdMaterialBoxCardsInfo();
    }

    /// <summary>
    /// The buffered base is replaced only by an object with the same id; the window is updated in
    /// every case, even with null.
    /// </summary>
    public void UpdateCurrentBaseCard(EditCardInfo info) {
        if (m_baseInfoBuff != null && info != null) {
            if (m_baseInfoBuff.id == info.id) {
                m_baseInfoBuff = info;
            }
        }
        m_window.UpdateCurrentBaseCard(info);
    }
}
