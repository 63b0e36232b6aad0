/*
 * Loads and caches everything an event item shop screen needs, and forwards purchase requests to
 * the server. RequestItemDataList must succeed first, because the download methods,
 * GetPriceLabelTexture and RequestPurchaseItem read the shop data and item list that its response
 * stores. DownloadVoiceAndShopTexture chains a voice download into a shop image download.
 * DownloadIconTexture loads item icons one page at a time into a texture cache keyed by bare image
 * name. ReleaseResourceFromChangePage frees icons that only the previous page used, and
 * ReleaseResource frees everything when the object is destroyed. Each result is reported through
 * the callback stored by the most recent call of its kind.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventItemShopManager : MonoBehaviour
{
    /// <summary>
    /// SKIP is reported only by DownloadIconTexture, when every icon the page needs is already in
    /// the texture cache and no request is sent.
    /// </summary>
    public enum DOWNLOAD_RESULT
    {
		FAILED = -1,
        SKIP = 0,
		SUCCEEDED,
	}

	public enum GETLIST_RESULT
	{
		FAILED = -1,
		SUCCEEDED = 1,
	}

	public enum PURCHASE_RESULT
	{
		FAILED = -1,
		SUCCEEDED = 1,
	}

	/// <summary>
	/// The negative values are the server's purchase result codes: onFinishedPurchaseItem casts a
	/// negative result straight to this type, so a result of -3 becomes NOT_ENOUGH_POINT.
	/// </summary>
	public enum PURCHASE_ERROR_TYPE
	{
		NONE					= 0,
		CLIENT_ERROR			= 1,
		SERVICE					= -1,
		LIMIT_DATE				= -2,
		NOT_ENOUGH_POINT		= -3,
		POINT_DATA				= -4,
		LIMIT_PURCHASE_COUNT	= -5,
		VER_ERROR				= -6,
		PRODUCT_TIME_LIMIT		= -7,
	}

	private const string SHOP_LOGO_PREFIX = "pointStore/logo/";
	private const string PRICE_ICON_PREFIX = "gacha/button/";
	private const string SHOP_CHARA_ICON_PREFIX = "npc/";
	private const string ITEM_ICON_IMAGE_PREFIX = "pointStore/icon/";
	private const string IMAGE_EXT = ".png";
	private const int CARD_DETAIL_TEXTURE_COUNT = 2;
	private static readonly string HELP_BUTTON_IMAGE_PREFIX = "pointStore/btn/";
	private static readonly string TITLE_IMAGE_PREFIX = "pointStore/title/";
	
	/// <summary>
	/// Set while a shop texture or icon request is in flight. DownloadIconTexture answers FAILED
	/// instead of starting a second image request while this is set.
	/// </summary>
	private bool m_isDownloading = false;
	private EventShopData m_EventShopData = null;
	private List<EventItemShopData> m_itemList = new List<EventItemShopData>();
	private System.Action<GETLIST_RESULT> m_OnFinishedGetListCallback = null;
	private System.Action<DOWNLOAD_RESULT> m_OnFinishedDownloadCallback = null;
	private System.Action<PURCHASE_RESULT, PURCHASE_ERROR_TYPE, PurchaseEventItemData> m_OnFinishedPurchasedCallback = null;
	private System.Action<Texture2D[]> m_OnDownloadCardDetailTexture = null;
	
	/// <summary>
	/// These two lists are index-aligned: entry i of imageNameList is the cache key for the texture
	/// fetched from imageFullPath[i], and the response array is matched to them by index.
	/// </summary>
	private List<string> imageNameList = new List<string>();
	private List<string> imageFullPath = new List<string>();
    private Dictionary<string, Texture2D> m_textureDict = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Keys of icons shown on the current page and on the page before it.
	/// ReleaseResourceFromChangePage compares the two lists to decide which textures to destroy.
	/// </summary>
	private List<string> m_CurentPageUsingTextureKey = new List<string>();
	private List<string> m_PrePageUsingTextureKey = new List<string>();
	/// <summary>
	/// Range of m_itemList covered by the latest DownloadIconTexture call, kept so SetItemIcon can
	/// walk the same items after the download.
	/// </summary>
	private int m_DownLoadStartIdx = 0;
	private int m_DownLoadTargetCount = 0;

	// リソースDLリスト
	Dictionary<string,ResourceHolder> m_downloadAssetDictionary = new Dictionary<string, ResourceHolder>();

	/// <summary>
	/// The callback is stored before the request is sent, so a later call replaces the callback for
	/// any response still pending.
	/// </summary>
	public void RequestItemDataList(int shopID, System.Action<GETLIST_RESULT> onFinishedGetListCallback)
	{
		m_OnFinishedGetListCallback = onFinishedGetListCallback;
		NetworkRequestManager.GetInstance().requestEventShopInfo(
			shopID,
			OnReceivedItemList
		);
	}
	
	public void OnReceivedItemList(int result, EventShopData shopData, List<EventItemShopData> itemList)
	{
		// An empty item list counts as failure, so a shop with no items never replaces previously
		// stored data.
		if (result < 0 || shopData == null || itemList == null || itemList.Count <= 0) 
		{
			ExecuteGetListCallback(GETLIST_RESULT.FAILED);
			return;
		}
		
		m_EventShopData = shopData;
		m_itemList = itemList;
		ExecuteGetListCallback( GETLIST_RESULT.SUCCEEDED );
	}

	/// <summary>
	/// Disposes the holders from any previous call before loading again. Each optional asset with a
	/// non-empty name is requested with its version.
	/// </summary>
	public void DownloadAsset( System.Action<DOWNLOAD_RESULT> onFinishedPrepareCallback)
	{
		if ( m_downloadAssetDictionary != null && m_downloadAssetDictionary.Count > 0 )
		{
			foreach ( KeyValuePair<string,ResourceHolder> entry in m_downloadAssetDictionary)
			{
				entry.Value.Dispose();
			}

			m_downloadAssetDictionary.Clear();
		}

		List<LoadCommand> loadCommandList = new List<LoadCommand>();

		// 報酬済みアイコン
		if ( !string.IsNullOrEmpty( m_EventShopData.purchasedIconAssetName ) )
		{
			loadCommandList.Add( new LoadCommand( m_EventShopData.GetPurchasedIconAssetNameWithPrefix(), m_EventShopData.purchasedIconAssetVersion, string.Empty ) );
		}

		if ( !string.IsNullOrEmpty( m_EventShopData.trailAssetName ) )
		{
			loadCommandList.Add( new LoadCommand( m_EventShopData.GetTrailAssetNameWithPrefix(), m_EventShopData.trailAssetVersion, string.Empty ) );
		}

		if ( !string.IsNullOrEmpty( m_EventShopData.scoreUpAssetName ) )
		{
			loadCommandList.Add( new LoadCommand( m_EventShopData.GetScoreUpAssetNameWithPrefix(), m_EventShopData.scoreUpAssetVersion, string.Empty ) );
		}

		// Nothing to load: the caller is told SUCCEEDED at once, and GetAssetByAssetName will
		// return null for every name.
		if ( loadCommandList.Count == 0 )
		{
			onFinishedPrepareCallback(DOWNLOAD_RESULT.SUCCEEDED);
			return;
		}
		EL_Singleton<ResourceManager>.GetInstance().Load(
			loadCommandList,
			delegate( Dictionary<string, ResourceHolder> loadResourceList )
			{
				// A null result keeps the dictionary that was cleared above, yet the callback
				// still receives SUCCEEDED.
				if (loadResourceList != null)
				{
					m_downloadAssetDictionary = loadResourceList;
				}
				onFinishedPrepareCallback(DOWNLOAD_RESULT.SUCCEEDED);
			},
			null,
			null
		);
	}
	
    /// <summary>
    /// The first step of a two-stage chain. The voice download runs first, and only if it succeeds
    /// does DownloadShopTexture start. Both stages report through the same stored download
    /// callback.
    /// </summary>
    public void DownloadVoiceAndShopTexture(System.Action<DOWNLOAD_RESULT> onFinishedPrepareCallback)
	{
		m_OnFinishedDownloadCallback = onFinishedPrepareCallback;
		if (m_EventShopData == null)
		{
			ExecuteDownloadCallback(DOWNLOAD_RESULT.FAILED);
			return;
		}
		
		List<string> voiceNameList = new List<string>();
		AddVoiceToList(voiceNameList, m_EventShopData.eventShopCharaData.enterVoice);
		AddVoiceToList(voiceNameList, m_EventShopData.eventShopCharaData.purchaseVoice);
		AddVoiceToList(voiceNameList, m_EventShopData.eventShopCharaData.outVoice);
		
        // The voices are registered under the EventShop group so that ReleaseResource can free
        // them together by group.
        EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(voiceNameList, SoundManager.VOICE_GROUP.EventShop,OnFinishedDownloadVoice, false);
	}
	
	private void AddVoiceToList(List<string> targetList, List<string> voiceList)
	{
		if (voiceList == null || voiceList.Count < 0) 
		{
			return;
		}
		targetList.AddRange(voiceList);
	}

	/// <summary>
	/// A negative result stops the chain here, and no shop textures are requested.
	/// </summary>
	private void OnFinishedDownloadVoice(int result)
    {
		if (result < 0)
		{
			ExecuteDownloadCallback(DOWNLOAD_RESULT.FAILED);
			return;
		}
		DownloadShopTexture();
    }
	
	/// <summary>
	/// Only non-empty image names are queued. For example, an empty chara icon with logoImg "a"
	/// makes index 0 the logo, fetched from "pointStore/logo/a.png".
	/// </summary>
	private void DownloadShopTexture()
	{
		if (m_textureDict == null) m_textureDict = new Dictionary<string, Texture2D>();
		
		imageNameList.Clear();
		imageFullPath.Clear();
		CheckAndAddImagePath( m_EventShopData.eventShopCharaData.iconImg, SHOP_CHARA_ICON_PREFIX );
		CheckAndAddImagePath( m_EventShopData.logoImg, SHOP_LOGO_PREFIX );
		CheckAndAddImagePath( m_EventShopData.eventShopPointData.iconImg, PRICE_ICON_PREFIX );
		CheckAndAddImagePath( m_EventShopData.helpButtonImg, HELP_BUTTON_IMAGE_PREFIX );
		CheckAndAddImagePath( m_EventShopData.titleImg, TITLE_IMAGE_PREFIX );

		m_isDownloading = true;
		// Unlike DownloadIconTexture, this does not check m_isDownloading before sending.
		NetworkRequestManager.GetInstance().requestImagesByPath( imageFullPath, DelegateDownloadedShopTexture, 0, false );
	}

	private void CheckAndAddImagePath( string targetImg, string prefix )
	{
		if ( !string.IsNullOrEmpty( targetImg ) )
		{
			imageNameList.Add(targetImg);
			imageFullPath.Add(completeImagePath(targetImg, prefix));
		}
	}

	/// <summary>
	/// Pairs texArray[i] with imageNameList[i], so the server must return textures in request
	/// order. A name that is already cached keeps its old texture.
	/// </summary>
	private void DelegateDownloadedShopTexture(int result, Texture2D[] texArray)
	{
		m_isDownloading = false;
		if (result < 0 || texArray == null || texArray.Length <= 0) 
		{
			ExecuteDownloadCallback( DOWNLOAD_RESULT.FAILED );
			return;
		}
		
		for(int i=0; i < texArray.Length; ++i)
		{
			if (!m_textureDict.ContainsKey(imageNameList[i])) 
			{
				m_textureDict.Add(imageNameList[i], texArray[i]);
			}
		}
		
		ExecuteDownloadCallback(DOWNLOAD_RESULT.SUCCEEDED);
	}

	/// <summary>
	/// Gathers the icon keys needed by items startIdx to startIdx+count-1, queues only those
	/// missing from the cache, and fills in each item's textures once the download finishes. Every
	/// index in that range must exist in m_itemList.
	/// </summary>
	public void DownloadIconTexture(System.Action<DOWNLOAD_RESULT> onFinishedPrepareCallback, int startIdx, int count)
	{
		m_OnFinishedDownloadCallback = onFinishedPrepareCallback;
		if (m_itemList == null || m_itemList.Count <= 0)
		{
			ExecuteDownloadCallback(DOWNLOAD_RESULT.FAILED);
			return;
		}
		
		if (m_textureDict == null) m_textureDict = new Dictionary<string, Texture2D>();
		
		imageNameList.Clear();
		imageFullPath.Clear();

		m_CurentPageUsingTextureKey.Clear();

		string keyStr = string.Empty;
		string imgNameStr = string.Empty;

		// These values are stored before any early return, so SetItemIcon, on both the SKIP path
		// and the download path, works on this call's range.
		m_DownLoadStartIdx = startIdx;
		m_DownLoadTargetCount = count;

		int endIdx = m_DownLoadStartIdx + m_DownLoadTargetCount;
		
		for (int i = m_DownLoadStartIdx; i < endIdx; ++i)
		{
			// プレゼントのアイコン
			if ( m_itemList[i] != null )
			{
				// The reward icon comes from the card's small image when the product is a card;
				// otherwise it comes from the item's own icon image under the pointStore/icon/
				// prefix.
				if ( m_itemList[i].product != null )
				{
					if ( m_itemList[i].product.cardData != null )
					{
						keyStr = m_itemList[i].product.cardData.smallImg;
						imgNameStr = Utils.GetCardIconPath(m_itemList[i].product.cardData.smallImg);
					}
					else if ( m_itemList[i].HasImage() )
					{
						keyStr = m_itemList[i].iconImage;
						imgNameStr = completeImagePath(m_itemList[i].iconImage, ITEM_ICON_IMAGE_PREFIX);
					}

					// Each key is recorded as in use by this page even when its texture is already
					// cached. That keeps the page-change release from destroying it.
					if ( !string.IsNullOrEmpty( keyStr ) )
					{
						// 現在表示で使用しているアトラスに含まれているテクスチャ名を登録（スワイプ時の切り替えで破綻しないように）
						if ( !m_CurentPageUsingTextureKey.Contains( keyStr ) )
						{
							m_CurentPageUsingTextureKey.Add( keyStr );
						}

						// ダウンロードリストに追加
						if (!m_textureDict.ContainsKey(keyStr)) 
						{
							imageNameList.Add( keyStr );
							imageFullPath.Add( imgNameStr );
						}
					}

					keyStr = string.Empty;
					imgNameStr = string.Empty;
				}

				// 交換するカードのアイコン
				if ( m_itemList[i].requestProduct != null )
				{
					if ( m_itemList[i].requestProduct.cardData != null )
					{
						keyStr = m_itemList[i].requestProduct.cardData.smallImg;
						imgNameStr = Utils.GetCardIconPath(m_itemList[i].requestProduct.cardData.smallImg);
					}

					if ( !string.IsNullOrEmpty( keyStr ) )
					{
						// 現在表示で使用しているアトラスに含まれているテクスチャ名を登録（スワイプ時の切り替えで破綻しないように）
						if ( !m_CurentPageUsingTextureKey.Contains( keyStr ) )
						{
							m_CurentPageUsingTextureKey.Add( keyStr );
						}

						// ダウンロードリストに追加
						if (!m_textureDict.ContainsKey(keyStr)) 
						{
							imageNameList.Add( keyStr );
							imageFullPath.Add( imgNameStr );
						}
					}

					keyStr = string.Empty;
					imgNameStr = string.Empty;
				}
			}
		}

		// Only on the first page load does the previous-page list start out equal to the current
		// one, so the first ReleaseResourceFromChangePage call frees nothing.
		if ( m_PrePageUsingTextureKey.Count <= 0 && m_CurentPageUsingTextureKey.Count > 0 )
		{
			m_PrePageUsingTextureKey.Clear();
			m_PrePageUsingTextureKey.AddRange( m_CurentPageUsingTextureKey );
		}

		// DL対象なし（メモリ上に保持されている）
		if ( imageNameList.Count <= 0 )
		{
			// All textures are already in memory, so the items are filled from the cache and SKIP
			// is returned.
			SetItemIcon();
			ExecuteDownloadCallback(DOWNLOAD_RESULT.SKIP);
			return;
		}
		
		// DL中のため新しいDLは開始しない
		if ( m_isDownloading ) 
		{
			// This rejection comes after the name and path lists have been rebuilt for this page.
			ExecuteDownloadCallback( DOWNLOAD_RESULT.FAILED );
			return;
		}

		m_isDownloading = true;
		// The callback gets a snapshot of the names because a later call may clear and refill
		// imageNameList before this response arrives. The snapshot keeps the names aligned with
		// this request's texture array.
		List<string> requestNameList = new List<string>( imageNameList );
		NetworkRequestManager.GetInstance().requestImagesByPath( imageFullPath, delegate( int result, Texture2D[] texArray )
		{
			imageNameList = requestNameList;
			DelegateDownloadedIconTexture( result, texArray );
		}, 0, false );
	}
	
	/// <summary>
	/// Caches the new textures by index against the request's names. It then assigns icons to the
	/// page's items before reporting SUCCEEDED.
	/// </summary>
	private void DelegateDownloadedIconTexture(int result, Texture2D[] texArray)
	{
		m_isDownloading = false;
		if (result < 0 || texArray == null || texArray.Length <= 0) 
		{
			ExecuteDownloadCallback( DOWNLOAD_RESULT.FAILED );
			return;
		}
		
		for(int i=0; i < texArray.Length; ++i)
		{
			if (!m_textureDict.ContainsKey(imageNameList[i])) 
			{
				m_textureDict.Add(imageNameList[i], texArray[i]);
			}
		}
		
		SetItemIcon();
		
		ExecuteDownloadCallback(DOWNLOAD_RESULT.SUCCEEDED);
	}

	/// <summary>
	/// Looks up cached textures by bare image name for each item in the stored page range. An item
	/// whose icon type is neither CARD nor OTHER keeps its current iconTexture.
	/// </summary>
	private void SetItemIcon()
	{
		int endIdx = m_DownLoadStartIdx + m_DownLoadTargetCount;
		
		// アイコン画像を上書き
		for (int i = m_DownLoadStartIdx; i < endIdx; ++i) 
		{
			EventItemShopData.ITEM_ICON_TYPE targetType = m_itemList[i].GetIconType();
			if ( targetType == EventItemShopData.ITEM_ICON_TYPE.CARD )
			{
				m_itemList[i].iconTexture = GetTextureByImageName( m_itemList[i].product.cardData.smallImg );
			}
			else if ( targetType == EventItemShopData.ITEM_ICON_TYPE.OTHER )
			{
				m_itemList[i].iconTexture = GetTextureByImageName( m_itemList[i].iconImage );
			}
			if ( m_itemList[i].requestProduct != null )
			{
				m_itemList[i].requestProductTexture = GetTextureByImageName( m_itemList[i].requestProduct.cardData.smallImg );
			}
		}
	}

	public List<EventItemShopData> GetDataList()
	{
		return m_itemList;
	}
	
	public EventShopData GetEventShopData()
	{
		return m_EventShopData;
	}

	/// <summary>
	/// This is a linear scan that returns the first item with a matching id, or null.
	/// </summary>
	public EventItemShopData GetItemDataByID(int id)
	{
		if (m_itemList == null || m_itemList.Count <= 0) 
		{
			return null;
		}
		for (int i = 0; i < m_itemList.Count; ++i) 
		{
			if (m_itemList[i].id == id) 
			{
				return m_itemList[i];
			}
		}
		return null;
	}

	public ResourceHolder GetAssetByAssetName( string assetName )
	{
		if ( m_downloadAssetDictionary == null || string.IsNullOrEmpty( assetName ) )
		{
			return null;
		}

		ResourceHolder resourceHolder = null;
		m_downloadAssetDictionary.TryGetValue( assetName, out resourceHolder );

		return resourceHolder;
	}
	
	/// <summary>
	/// The key is the bare image name, such as a card's smallImg, and not the full download path.
	/// </summary>
	public Texture2D GetTextureByImageName(string imageName)
	{
		if (m_textureDict == null || string.IsNullOrEmpty(imageName))
		{
			return null;
		}
		
		if (m_textureDict.ContainsKey(imageName))
		{
			return m_textureDict[imageName];
		}
		return null;
	}
	
	/// <summary>
	/// For example, ("x", "npc/") gives "npc/x.png". An empty name gives an empty string instead of
	/// a path made of only the prefix and extension.
	/// </summary>
	private string completeImagePath(string imageName, string prefix)
	{
		if (string.IsNullOrEmpty(imageName)) 
		{
			return string.Empty; 
		}
		return string.Format("{0}{1}{2}", prefix, imageName, IMAGE_EXT);
	}
	
	private void ExecuteGetListCallback(GETLIST_RESULT result)
	{
		if (m_OnFinishedGetListCallback == null) return;
		m_OnFinishedGetListCallback(result);
	}
	
	private void ExecuteDownloadCallback(DOWNLOAD_RESULT result)
	{
		if (m_OnFinishedDownloadCallback == null) return;
		m_OnFinishedDownloadCallback(result);
	}

    /// <summary>
    /// Frees every resource this manager loaded: asset holders, all cached textures, and the
    /// EventShop voice group. It then asks the atlas manager and Unity to drop assets that no
    /// longer have references.
    /// </summary>
    public void ReleaseResource()
    {
		if ( m_downloadAssetDictionary != null && m_downloadAssetDictionary.Count > 0 )
		{
			foreach ( KeyValuePair<string,ResourceHolder> entry in m_downloadAssetDictionary)
			{
				entry.Value.Dispose();
			}

			m_downloadAssetDictionary.Clear();
		}

        if ( m_textureDict != null )
		{
            Utils.DestroyTexture( ref m_textureDict );
		}

		EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup( SoundManager.VOICE_GROUP.EventShop );

		AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
		if ( atlasBundleManager != null )
		{
			atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
		}

		Resources.UnloadUnusedAssets();
    }

	/// <summary>
	/// Call this after DownloadIconTexture for the new page has refreshed
	/// m_CurentPageUsingTextureKey. A texture is destroyed only when the previous page used it and
	/// the current page does not.
	/// </summary>
	public void ReleaseResourceFromChangePage()
	{
		if ( m_PrePageUsingTextureKey.Count <= 0 ) { return; }

		for ( int i = 0 ; i < m_PrePageUsingTextureKey.Count; ++i )
		{
			string keyStr = m_PrePageUsingTextureKey[i];

			// Shared keys survive. For example, with previous keys {A,B} and current keys {B,C},
			// only A is removed and destroyed.
			if ( m_CurentPageUsingTextureKey.Contains( keyStr ) ) { continue; }

			if ( !m_textureDict.ContainsKey( keyStr ) ) { continue; }

			Texture2D releaseTex = m_textureDict[keyStr];

			m_textureDict.Remove( keyStr );

			if ( releaseTex != null )
			{
				Utils.DestroyTexture( ref releaseTex );
			}
		}

		// The current page becomes the baseline for the next page change.
		m_PrePageUsingTextureKey.Clear();
		m_PrePageUsingTextureKey.AddRange( m_CurentPageUsingTextureKey );

		AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
		if ( atlasBundleManager != null )
		{
			atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
		}
		Resources.UnloadUnusedAssets();
	}

	void OnDestory()
	{
		ReleaseResource();
	}

	/// <summary>
	/// Unity calls OnDestroy when the component is destroyed, and that routes into ReleaseResource.
	/// </summary>
	void OnDestroy()
	{
		OnDestory();
	}
	
	/// <summary>
	/// Requests two images for a card, the middle image first and then the big image. The stored
	/// callback receives them in that order, or null on failure.
	/// </summary>
	public void DownloadCardDetailTexture( CardData cardData, System.Action<Texture2D[]> OnCompleteDownload )
	{
		m_OnDownloadCardDetailTexture = OnCompleteDownload;
		if (cardData == null)
		{
			ExecuteCardDetailCallback( null );
			return;
		}
		
		List<string> paths = new List<string>();

		// Rarity 9 and above takes its middle image from the extra image path instead of the big
		// card image path.
		if (cardData.rarity >= 9)
		{
			paths.Add(Cards.GetExtraImagePath(cardData.middleImg));
		}
		else
		{
			paths.Add(Utils.GetBigCardImagePath(cardData.middleImg));
		}
		paths.Add( Cards.GetBigImagePath((Consts.RARITY)cardData.rarity, cardData.bigImg) );
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, OnDownloadCardImageComplete, 0, false);
	}
	
	private void OnDownloadCardImageComplete( int result, Texture2D[] texList ) 
	{
		// Fewer than CARD_DETAIL_TEXTURE_COUNT textures is treated as failure, so the callback
		// never receives a partial array.
		if (result < 0 || texList == null || texList.Length < CARD_DETAIL_TEXTURE_COUNT)
		{
			ExecuteCardDetailCallback( null );
			return;
		}
		
		ExecuteCardDetailCallback( texList );
	}
	
	public void ExecuteCardDetailCallback( Texture2D[] targetTexture )
	{
		if ( m_OnDownloadCardDetailTexture != null ) 
		{
			m_OnDownloadCardDetailTexture( targetTexture );
		}
	}

	public void RequestPurchaseItem(int shopID, int purchasedID, int purchasedCount, int userHasCount, System.Action<PURCHASE_RESULT, PURCHASE_ERROR_TYPE, PurchaseEventItemData> onPurchasedItemCallback)
	{
		if (shopID == 0 || purchasedID == 0 || purchasedCount == 0) 
		{
			ExecuteFinishedPurchasedCallback(PURCHASE_RESULT.FAILED, PURCHASE_ERROR_TYPE.CLIENT_ERROR, null);
			return;
		}
		
		m_OnFinishedPurchasedCallback = onPurchasedItemCallback;
		
		// The point total sent to the server is the userPt cached from the last shop info
		// response.
		NetworkRequestManager.GetInstance().requestPurchaseEventItem(
			shopID, 
			purchasedID, 
			purchasedCount,
			m_EventShopData.eventShopPointData.userPt,
			userHasCount,
			onFinishedPurchaseItem
		);
	}
	
	private void onFinishedPurchaseItem(int result, PurchaseEventItemData data)
	{		
		if (result < 0)
		{
			// The negative result code is passed through as the error type, so callers can tell,
			// for example, LIMIT_DATE apart from NOT_ENOUGH_POINT.
			ExecuteFinishedPurchasedCallback(PURCHASE_RESULT.FAILED, (PURCHASE_ERROR_TYPE)result, null);
			return;
		}
		
		ExecuteFinishedPurchasedCallback(PURCHASE_RESULT.SUCCEEDED, PURCHASE_ERROR_TYPE.NONE, data);
	}
	
	public void ExecuteFinishedPurchasedCallback( PURCHASE_RESULT result, PURCHASE_ERROR_TYPE errorType, PurchaseEventItemData data )
	{
		if (m_OnFinishedPurchasedCallback != null)
		{
			m_OnFinishedPurchasedCallback(result, errorType, data);
		}
	}
	
	/// <summary>
	/// This returns null until DownloadVoiceAndShopTexture has cached the point icon, because the
	/// icon is looked up by its bare name.
	/// </summary>
	public Texture2D GetPriceLabelTexture()
	{
		return GetTextureByImageName(m_EventShopData.eventShopPointData.iconImg);
	}

	/// <summary>
	/// Reports only the shop texture and icon image requests. Voice, asset and card detail
	/// downloads do not set this flag.
	/// </summary>
	public bool IsDownloading()
	{
		return m_isDownloading;
	}
}
