/*
 * Downloads and holds the resources of one event portal in a fixed chain: asset bundles, then
 * character images, then banner images, then voices, and finally the completion callback.
 * StartDownloadProess stores the portal data and callback, which every later step reads. Each
 * step's completion handler starts the next one, and a step with nothing to request falls straight
 * through. Once loaded, bundle prefabs are instantiated on demand and cached by name, with copies
 * handed out to callers. ClearBundleObjectList destroys the cached objects, and ReleaseHolder
 * frees the bundles and textures.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * @brief イベントポータルに必要なリソース管理
 */
public class EventPortalResourceManager : MonoBehaviour
{
    // ダウンロードやリソース制御のステート
    public const int DOWNLOAD_FAILED = -1;
    public const int DOWNLOAD_SKIP = 0;
    public const int DOWNLOAD_SUCCEEDED = 1;

    /// <summary>
    /// Bundle holders returned by ResourceManager.Load, keyed by the converted name that
    /// MakeEventPortalCommonString produces; stays null until a non-empty load result arrives.
    /// </summary>
    private Dictionary<string, ResourceHolder> m_bundleHolderList = null;
    /// <summary>
    /// Inactive instances parented under EventPortalManager, keyed by asset name or by child object
    /// name; they serve as templates for SearchAndInstantiate.
    /// </summary>
    private Dictionary<string, GameObject> m_bundleObjectList = new Dictionary<string, GameObject>();
    private Texture2D[] m_bannerTexture = null;
    private Texture2D[] m_charaTexture = null;
    private System.Action<int> m_onCompleteDownload = null;
    public bool IsDownloading { get { return m_isDownloading; } }

    private EventPortalData m_portalData = null;			// 使用ポータルのデータ
    private bool m_isDownloading = false;								// ダウンロード中のFLAG


    /**
     * リソース取得
     */
    public Texture2D GetCharaTexture(int index)
    {
        if (m_charaTexture == null)
        {
            return null;
        }
        // Indices count only portals whose charaImage was non-empty, since empty paths were left
        // out of the request.
        if (index < 0 || m_charaTexture.Length <= index)
        {
            return null;
        }

        return m_charaTexture[index];
    }
    public Texture2D GetBannerTexture(int index)
    {
        if (m_bannerTexture == null)
        {
            return null;
        }
        if (index < 0 || m_bannerTexture.Length <= index)
        {
            return null;
        }
        return m_bannerTexture[index];
    }


    /***********************
     * ダウンロード制御     *
     ***********************/
    // ダウンロード開始
    public void StartDownloadProess(EventPortalData data, System.Action<int> onEnd)
    {
        // Overwrites any previous portal data and callback, so a second start before completion
        // replaces the first caller's callback.
        this.m_portalData = data;
        m_onCompleteDownload = onEnd;
        Download();
    }

    // リソースダウンロード要求
    private void Download()
    {

        List<LoadCommand> downloadCommandList = new List<LoadCommand>();

        // portal用のモデルデータ
        if (this.m_portalData.portalInfoList != null && this.m_portalData.portalInfoList.Count > 0)
        {
            foreach (EventPortalData.PortalInfo info in this.m_portalData.portalInfoList)
            {
                if (info.bundleData == null) { continue; }
                if (string.IsNullOrEmpty(info.bundleData.FileName)) { continue; }
                // The same name conversion is applied in SearchBundleObject, so lookups there
                // match the keys of the loaded holders.
                string realName = Utils.MakeEventPortalCommonString(info.bundleData.FileName);
                downloadCommandList.Add(new LoadCommand(realName, info.bundleData.VersionId, string.Empty));
            }
        }

        // リストが一件もない場合は終了
        if (downloadCommandList.Count == 0)
        {
            RequestCharaImage();//次の工程へ
            return;
        }

        ResourceManager manager = ResourceManager.GetInstance();

        if (manager.IsDownloadingAll)
        {
            // BgmやSE、Voiceのダウンロードを行う可能性がある
            // 衣装ダウンロード中はポータルが表示されないので無理に連打対策しなくてもよいのでスキップ
            return;
        }
        // The flag is set only when a bundle load actually starts; CallbackDownloadComplete clears
        // it on every path.
        this.m_isDownloading = true;
        manager.Load(downloadCommandList, OnCompleteDownloadBundle, null, null);
    }



    // 終了 Bundle
    private void OnCompleteDownloadBundle(Dictionary<string, ResourceHolder> resourceHolderList)
    {
        // An empty result still continues the chain, and any holders from an earlier load stay in
        // place unless ReleaseHolder has run.
        if (resourceHolderList == null || resourceHolderList.Count <= 0)
        {
            RequestCharaImage();//次の工程へ
            return;
        }

        this.m_bundleHolderList = resourceHolderList;
        RequestCharaImage();//次の工程へ
    }


    /// <summary>
    /// キャラ画像のリクエスト
    /// </summary>
    private void RequestCharaImage()
    {
        // This null check also protects RequestBannerImage and RequestVoice, which are reached
        // only after it passes.
        if (m_portalData.portalInfoList == null)
        {
            CallbackDownloadComplete(EventPortalResourceManager.DOWNLOAD_SUCCEEDED);
            return;
        }
        List<string> requestList = new List<string>();

        foreach (EventPortalData.PortalInfo info in m_portalData.portalInfoList)
        {
            string path = info.charaImage;
            if (string.IsNullOrEmpty(path))
            {
                continue;
            }
            requestList.Add(path);
        }

        if (requestList.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(requestList, OnCompleteCharaImage, 0, false);
        }
        else
        {
            RequestBannerImage();
        }
    }



    /// <summary>
    /// キャラ画像ダウンロード
    /// </summary>
    private void OnCompleteCharaImage(int result, Texture2D[] texArray)
    {
        if (result < 0)
        {
            DialogManager manager = DialogManager.GetInstance();
            // On a network error, closing the dialog reissues the same request, so this step
            // repeats until it succeeds, and IsDownloading stays true throughout.
            manager.InvokeNetworkErrorDialog(
            DialogManager.TYPE_OK,
            result, (_result) =>
            {
                RequestCharaImage();
            },
            0);
        }
        else
        {
            this.m_charaTexture = texArray;
            RequestBannerImage();//次の工程へ
        }
    }



    /// <summary>
    /// バナー画像のリクエスト
    /// </summary>
    private void RequestBannerImage()
    {
        List<string> requestList = new List<string>();

        foreach (EventPortalData.PortalInfo info in m_portalData.portalInfoList)
        {
            string path = info.bannerImage;
            if (string.IsNullOrEmpty(path))
            {
                continue;
            }
            requestList.Add(path);
        }

        if (requestList.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(requestList, OnCompleteBannerImage, 0, false);
        }
        else
        {
            RequestVoice();
        }
    }


    /// <summary>
    /// バナー画像ダウンロード
    /// </summary>
    private void OnCompleteBannerImage(int result, Texture2D[] texArray)
    {
        if (result < 0)
        {
            // Same retry loop as the character images, restarting only the banner request.
            DialogManager manager = DialogManager.GetInstance();
            manager.InvokeNetworkErrorDialog(
            DialogManager.TYPE_OK,
            result, (_result) =>
            {
                RequestBannerImage();
            },
            0);
        }
        else
        {
            this.m_bannerTexture = texArray;
            RequestVoice();
        }
    }


    /// <summary>
    /// リソースコントロールに依存しないボイスのダウンロード
    /// </summary>
    private void RequestVoice()
    {
        List<AssetFileData> dataList = new List<AssetFileData>();
        foreach (EventPortalData.PortalInfo portalInfo in this.m_portalData.portalInfoList)
        {
            foreach (string voice in portalInfo.voiceList)
            {
                if (string.IsNullOrEmpty(voice))
                {
                    continue;
                }
                // Every voice uses the portal-wide mapAssetVer rather than a per-entry version.
                dataList.Add(new AssetFileData(voice, this.m_portalData.mapAssetVer));
            }
        }
        if (dataList == null || dataList.Count <= 0)
        {
            CallbackDownloadComplete(EventPortalResourceManager.DOWNLOAD_SUCCEEDED);
            return;
        }

        // The result passed to this callback is ignored, and DOWNLOAD_SUCCEEDED is reported once
        // the voice request finishes.
        SoundManager.GetInstance().RequestDownloadVOICE(dataList, SoundManager.VOICE_GROUP.UI, (result) =>
        {
            CallbackDownloadComplete(EventPortalResourceManager.DOWNLOAD_SUCCEEDED);
        }, false);
    }




    /**
    * コールバック関数
    */
    private void CallbackDownloadComplete(int state)
    {
        if (m_onCompleteDownload != null)
        {
            m_onCompleteDownload(state);
            // Clearing the callback after calling it makes it fire at most once per
            // StartDownloadProess.
            m_onCompleteDownload = null;
        }
        // ダウンロード終了
        this.m_isDownloading = false;
        return;
    }




    // Bundle登録
    public void MakeBundleResourceList(string assetName)
    {
        // Instantiates, or fetches from the cache, the bundle root for assetName, then registers
        // each direct child under its own name so SearchBundleResource can find it. When two
        // children share a name, the first one is kept.
        GameObject orgObj = SearchBundleObject(assetName);
        if (orgObj == null)
        {
            return;
        }
        Transform orgTran = orgObj.transform;
        int childCount = orgTran.childCount;

        for (int i = 0; i < childCount; i++)
        {
            GameObject childObj = orgTran.GetChild(i).gameObject;
            if (!m_bundleObjectList.ContainsKey(childObj.name))
            {
                m_bundleObjectList.Add(childObj.name, childObj);
            }
        }
    }


    // Bundle探索
    // ポータルなら、Bundleのオブジェクトを返す
    public GameObject SearchBundleObject(string assetName)
    {
        // Cache hit first: a second call for the same asset returns the instance created by the
        // first call instead of instantiating again.
        if (m_bundleObjectList != null &&
            m_bundleObjectList.ContainsKey(assetName))
        {
            return (m_bundleObjectList[assetName]);
        }

        string realName = Utils.MakeEventPortalCommonString(assetName);
        if (m_bundleHolderList == null || !m_bundleHolderList.ContainsKey(realName))
        {
            return null;
        }

        // The holder's Resource is cast to GameObject when instantiated, so the bundle's main
        // asset is expected to be a prefab.
        Object obj = m_bundleHolderList[realName].Resource;
        if (obj == null)
        {
            return null;
        }

        GameObject searchedObj = (GameObject)Instantiate(obj);
        if (searchedObj == null)
        {
            return null;
        }
        searchedObj.name = assetName;
        // The instance is kept inactive because it acts only as a template; copies made from it
        // also start inactive.
        searchedObj.SetActive(false);
        searchedObj.transform.parent = EventPortalManager.GetInstance().transform;
        // The ContainsKey check at the top ensures this key is absent, so Add does not throw here.
        m_bundleObjectList.Add(assetName, searchedObj);

        return searchedObj;
    }

    // Bundle探索
    public GameObject SearchBundleResource(string resName)
    {
        // Looks only in the cache. Unlike SearchBundleObject, it never instantiates from the
        // holders, so it finds only assets and children already registered.
        if (m_bundleObjectList == null ||
            m_bundleObjectList.Count <= 0)
        {
            return null;
        }

        // キーがあったら返す
        if (m_bundleObjectList.ContainsKey(resName))
        {
            return (m_bundleObjectList[resName]);
        }

        return null;    // リソースが見つからなかったらnull
    }



    // Bundle探索と生成
    public GameObject SearchAndInstantiate(string resName)
    {
        GameObject resouceObj = null;
        GameObject instObj = null;

        // Bundle内のリソース検索
        resouceObj = this.SearchBundleResource(resName);
        if (resouceObj == null)
        {
            return null;
        }

        // 生成
        instObj = Instantiate(resouceObj) as GameObject;
        if (instObj == null)
        {
            return null;
        }
        return instObj;
    }

    public void ClearBundleObjectList()
    {
        if (m_bundleObjectList != null)
        {
            // Destroy runs while iterating over the keys; this is fine because the dictionary
            // itself is only cleared after the loop.
            foreach (string key in m_bundleObjectList.Keys)
            {
                if (m_bundleObjectList[key] != null)
                {
                    Destroy(m_bundleObjectList[key]);
                }
            }
            m_bundleObjectList.Clear();
        }
    }

    // Holder解放
    public void ReleaseHolder()
    {
        // Disposes every bundle holder. Objects already instantiated in m_bundleObjectList are
        // untouched, so ClearBundleObjectList must be called separately to remove them.
        if (m_bundleHolderList != null)
        {
            // 前のポータルのリソースを解放
            foreach (var holder in m_bundleHolderList)
            {
                if (holder.Value != null)
                {
                    holder.Value.Dispose();
                }
            }
            m_bundleHolderList = null;
        }
        if (m_bannerTexture != null)
        {
            Utils.DestroyTexture(ref m_bannerTexture);
            m_bannerTexture = null;
        }
        // A zero-length character array is skipped here but still stays referenced, whereas the
        // banner array is destroyed whenever it is non-null.
        if (m_charaTexture != null && m_charaTexture.Length > 0)
        {
            Utils.DestroyTexture(ref m_charaTexture);
            m_charaTexture = null;
        }
    }
}
