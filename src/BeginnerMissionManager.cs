/*
 * Fetches and caches everything the beginner mission screen needs and hands it out through
 * getters. RequestBeginnerMissionData stores the server's outer data and item list.
 * SetMissionItemDataList turns items into display records. DownloadBeginnerMissionTexture gathers
 * image names from those records and the outer data, then fills m_textureDict.
 * DownloadBeginnerMissionAsset loads the stamp and completion effect prefabs. Both downloads read
 * the outer data, so the data request must succeed first. The two downloads share one callback
 * field, so starting one replaces the other's callback. ReleaseResource, also run from OnDestroy,
 * frees the textures, assets and unreferenced atlases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BeginnerMissionManager : MonoBehaviour
{
    /// <summary>
    /// Suffix and folder that CompleteImagePath joins: an image named x becomes
    /// mission/beginners/x.png.
    /// </summary>
    private static readonly string IMAGE_EXTENSION = ".png";
    private static readonly string BEGINNER_MISSION_PATH = "mission/beginners/";

    private BeginnerMissionData m_beginnerMissionData;
    /// <summary>
    /// Each callback field keeps only the most recent caller; results are delivered through
    /// ExecuteGetMissionDataCallback and ExecuteDownloadCallback, which do nothing when the field
    /// is null.
    /// </summary>
    private Action<GET_DATA_RESULT> m_onFinishedGetDataCallback;
    private Action<DOWNLOAD_RESULT> m_onFinishedDownloadCallback;

    private List<BeginnerMissionItemData> m_missionList = new List<BeginnerMissionItemData>();
    /// <summary>
    /// Parallel lists: the name at index i matches the download path at index i.
    /// FinishedDownloadMissionTexture pairs returned textures with names by that same index.
    /// </summary>
    private List<string> m_imageNameList = new List<string>();
    private List<string> m_imageFullPath = new List<string>();
    /// <summary>
    /// Keyed by bare image name. Entries persist across downloads until ReleaseResource.
    /// </summary>
    private Dictionary<string, Texture2D> m_textureDict = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Display records from SetMissionItemDataList. They are also the source of reward icon names
    /// for the texture download.
    /// </summary>
    private List<BeginnerMissionRewardData> m_missionDataList = new List<BeginnerMissionRewardData>();

    private ResourceHolder m_stampAsset;
    private ResourceHolder m_compEffectAsset;

    /// <summary>
    /// ミッション進行時のスタンプ演出用リソースを取得する
    /// </summary>
    /// <returns></returns>
    public ResourceHolder GetStampAsset()
    {
        return m_stampAsset;
    }

    /// <summary>
    /// ミッション達成時のエフェクト用リソースを取得する
    /// </summary>
    /// <returns></returns>
    public ResourceHolder GetCompEffectAsset()
    {
        return m_compEffectAsset;
    }

    /// <summary>
    /// ビギナーズミッションのデータを取得する
    /// </summary>
    /// <param name="m_onFinishedGetDataAction"></param>
    public void RequestBeginnerMissionData(Action<GET_DATA_RESULT> m_onFinishedGetDataAction)
    {
        this.m_onFinishedGetDataCallback = m_onFinishedGetDataAction;

        NetworkRequestManager.GetInstance().RequestBeginnerMissionData(
            (NetworkRequestManager.GetBeginnerMissionDelegate)this.OnReceivedBeginnerMissionData);
    }

    /// <summary>
    /// ビギナーズミッションの取得結果が返ってきたときのコールバック
    /// </summary>
    /// <param name="result"></param>
    /// <param name="missionData"></param>
    /// <param name="missionList"></param>
    public void OnReceivedBeginnerMissionData(int result, BeginnerMissionData missionData, List<BeginnerMissionItemData> missionList)
    {
        // A negative result, missing data or an empty list counts as failure, and the previously
        // stored data is kept.
        if (result < 0 ||
            missionData == null ||
            missionList == null || missionList.Count <= 0)
        {
            this.ExecuteGetMissionDataCallback(GET_DATA_RESULT.FAILED);
            return;
        }

        this.m_beginnerMissionData = missionData;
        this.m_missionList = missionList;

        this.ExecuteGetMissionDataCallback(GET_DATA_RESULT.SUCCEEDED);
    }

    /// <summary>
    /// すべてのビギナーズミッション画像をダウンロードする
    /// </summary>
    /// <param name="onFinishedCallback"></param>
    public void DownloadBeginnerMissionTexture(Action<DOWNLOAD_RESULT> onFinishedCallback)
    {
        // The callback is stored before any early exit so a FAILED result still reaches it.
        m_onFinishedDownloadCallback = onFinishedCallback;

        if (m_beginnerMissionData == null)
        {
            ExecuteDownloadCallback(DOWNLOAD_RESULT.FAILED);
            return;
        }

        // A null cache is replaced with an empty one before results are stored into it.
        if (this.m_textureDict == null)
        {
            this.m_textureDict = new Dictionary<string, Texture2D>();
        }

        // Both lists are cleared together to keep them index-aligned. Reward icons are queued
        // first, then mission images.
        this.m_imageNameList.Clear();
        this.m_imageFullPath.Clear();

        AddRewardIconImagePath();
        AddBeginnerMissionImagePath();

        NetworkRequestManager.GetInstance().requestImagesByPath(
            this.m_imageFullPath,
            new NetworkRequestManager.RecievedAllTextures((NetworkRequestManager.RecievedAllTextures)this.FinishedDownloadMissionTexture),
            0, false);
    }

    /// <summary>
    /// ビギナーズミッション画像のダウンロードが完了したときのコールバック
    /// </summary>
    /// <param name="result"></param>
    /// <param name="texArray"></param>
    private void FinishedDownloadMissionTexture(int result, Texture2D[] texArray)
    {
        if (result < 0 ||
            texArray == null ||
            texArray.Length <= 0)
        {
            ExecuteDownloadCallback(DOWNLOAD_RESULT.FAILED);
            return;
        }

        // Names already cached are skipped, and the first texture stored for a name wins. For
        // names [a, b, a], only texArray[0] and texArray[1] are kept.
        for (int i = 0; i < texArray.Length; i++)
        {
            if (this.m_textureDict.ContainsKey(this.m_imageNameList[i]) == false)
            {
                this.m_textureDict.Add(this.m_imageNameList[i], texArray[i]);
            }
        }
        ExecuteDownloadCallback(DOWNLOAD_RESULT.SUCCEEDED);
    }

    /// <summary>
    /// ビギナーズミッションで利用するアセットをダウンロードする
    /// </summary>
    /// <param name="onFinishedCallback"></param>
    public void DownloadBeginnerMissionAsset(Action<DOWNLOAD_RESULT> onFinishedCallback)
    {
        m_onFinishedDownloadCallback = onFinishedCallback;

        // Skips loading when both prefabs are already held; otherwise only the missing ones are
        // queued.
        if (m_stampAsset != null && m_compEffectAsset != null)
        {
            ExecuteDownloadCallback(DOWNLOAD_RESULT.SUCCEEDED);
            return;
        }

        List<LoadCommand> listLoadCommand = new List<LoadCommand>();

        if (m_stampAsset == null)
        {
            // The key built with Utils.MakeUIPartsString must equal the one rebuilt in
            // OnFinishedDownloadBeginnerMissionAsset for the result to be found.
            string stampAssetName = Utils.MakeUIPartsString(this.m_beginnerMissionData.GetStampAssetName());
            int stampAssetVer = m_beginnerMissionData.GetStampAssetVer();

            listLoadCommand.Add(new LoadCommand(stampAssetName, stampAssetVer, string.Empty));
        }

        if (m_compEffectAsset == null)
        {
            string beginnerAssetName = Utils.MakeUIPartsString(this.m_beginnerMissionData.GetCompleteAssetName());
            int beginnerAssetVer = this.m_beginnerMissionData.GetCompleteAssetVer();

            listLoadCommand.Add(new LoadCommand(beginnerAssetName, beginnerAssetVer, string.Empty));
        }

        EL_Singleton<ResourceManager>.GetInstance().Load(
            listLoadCommand,
            new ResourceManager.DelegateComplete(OnFinishedDownloadBeginnerMissionAsset),
            null, null);
    }

    private void OnFinishedDownloadBeginnerMissionAsset(Dictionary<string, ResourceHolder> loadedResourceList)
    {
        // SUCCEEDED is reported even when nothing loaded; GetStampAsset or GetCompEffectAsset then
        // return null, which the window treats as no effect.
        if (loadedResourceList != null && loadedResourceList.Count > 0)
        {
            string stampAssetName = Utils.MakeUIPartsString(this.m_beginnerMissionData.GetStampAssetName());
            if (loadedResourceList.ContainsKey(stampAssetName))
            {
                this.m_stampAsset = loadedResourceList[stampAssetName];
            }

            string beginnerAssetName = Utils.MakeUIPartsString(this.m_beginnerMissionData.GetCompleteAssetName());
            if (loadedResourceList.ContainsKey(beginnerAssetName))
            {
                this.m_compEffectAsset = loadedResourceList[beginnerAssetName];
            }
        }

        ExecuteDownloadCallback(DOWNLOAD_RESULT.SUCCEEDED);
    }

    /// <summary>
    /// ビギナーズミッションのダウンロードが完了した際に、
    /// プレゼント系から自前のデータ表示用クラスに変換する
    /// </summary>
    /// <param name="missionList"></param>
    public void SetMissionItemDataList(List<BeginnerMissionItemData> missionList)
    {
        // Records are rebuilt from scratch in missionList order, and the window uses that position
        // as the cell index.
        m_missionDataList.Clear();

        for (int i = 0, n = missionList.Count; i < n; i++)
        {
            BeginnerMissionItemData item = missionList[i];
            m_missionDataList.Add(new BeginnerMissionRewardData(item));
        }
    }

    private void AddRewardIconImagePath()
    {
        if (m_missionDataList == null)
        {
            return;
        }

        for (int i = 0; i < m_missionDataList.Count; i++)
        {
            BeginnerMissionRewardData item = m_missionDataList[i];

            // Only one image is queued per item, by priority: card small image, then reward image,
            // then shout image. The window uses the same order to look the texture up. Names
            // already queued are skipped.
            if (item.m_cardData != null)
            {
                if (m_imageNameList.Contains(item.m_cardData.smallImg) == false)
                {
                    this.m_imageNameList.Add(item.m_cardData.smallImg);
                    this.m_imageFullPath.Add(Utils.GetCardIconPath(item.m_cardData.smallImg));
                }
            }
            else if (item.HasImage())
            {
                if (m_imageNameList.Contains(item.m_rewardImage) == false)
                {
                    this.m_imageNameList.Add(item.m_rewardImage);
                    this.m_imageFullPath.Add(Utils.GetMissionRewardIconPath(item.m_rewardImage));
                }
            }
            else if (item.HasShoutImage())
            {
                if (m_imageNameList.Contains(item.shoutImage) == false)
                {
                    this.m_imageNameList.Add(item.shoutImage);
                    this.m_imageFullPath.Add(Utils.GetStampShoutImagePath(item.shoutImage));
                }
            }
        }
    }

    private void AddBeginnerMissionImagePath()
    {
        // Mission images are queued without a duplicate check. A repeated name is downloaded
        // again, and its texture is dropped by the ContainsKey check.
        List<string> missionImageNameList = this.m_beginnerMissionData.GetBeginnerMissionImageNameList();
        if (missionImageNameList == null || missionImageNameList.Count <= 0)
        {
            return;
        }

        for (int i = 0, length = missionImageNameList.Count; i < length; i++)
        {
            string targetImg = missionImageNameList[i];
            CheckAndAddImagePath(targetImg, BEGINNER_MISSION_PATH);
        }
    }

    /// <summary>
    /// 対象の画像名が空でない場合、画像名とパスをリストに追加する
    /// </summary>
    /// <param name="targetImg"></param>
    /// <param name="prefix"></param>
    private void CheckAndAddImagePath(string targetImg, string prefix)
    {
        // Empty names are skipped, so no path made of only the prefix and extension is requested.
        if (string.IsNullOrEmpty(targetImg))
        {
            return;
        }

        this.m_imageNameList.Add(targetImg);
        this.m_imageFullPath.Add(this.CompleteImagePath(targetImg, prefix));
    }

    /// <summary>
    /// 引数に指定された画像名からダウンロード済みのテクスチャを取得する
    /// </summary>
    /// <param name="imageName"></param>
    /// <returns></returns>
    public Texture2D GetTextureByImageName(string imageName)
    {
        // Unknown or empty names give null instead of throwing; list items treat a null texture by
        // hiding the renderer.
        if (this.m_textureDict == null || string.IsNullOrEmpty(imageName))
        {
            return null;
        }

        if (!this.m_textureDict.ContainsKey(imageName))
        {
            return null;
        }

        return this.m_textureDict[imageName];
    }

    /// <summary>
    /// ビギナーズミッション画像のURIを作成する
    /// </summary>
    /// <param name="imageName"></param>
    /// <returns></returns>
    public string CompleteBeginnerMissionImagePath(string imageName)
    {
        return CompleteImagePath(imageName, BEGINNER_MISSION_PATH);
    }

    /// <summary>
    /// 引数で指定された画像名とパスからイメージのURIを作成する
    /// </summary>
    /// <param name="imageName"></param>
    /// <param name="prefix"></param>
    /// <returns></returns>
    private string CompleteImagePath(string imageName, string prefix)
    {
        // Empty input yields an empty string rather than a path like mission/beginners/.png.
        if (string.IsNullOrEmpty(imageName))
        {
            return string.Empty;
        }

        return string.Format("{0}{1}{2}", prefix, imageName, IMAGE_EXTENSION);
    }

    private void ExecuteGetMissionDataCallback(GET_DATA_RESULT result)
    {
        if (this.m_onFinishedGetDataCallback == null)
        {
            return;
        }

        this.m_onFinishedGetDataCallback(result);
    }

    private void ExecuteDownloadCallback(DOWNLOAD_RESULT result)
    {
        if (this.m_onFinishedDownloadCallback == null)
        {
            return;
        }

        this.m_onFinishedDownloadCallback(result);
    }

    /// <summary>
    /// ビギナーズミッションの外枠データを取得する
    /// </summary>
    /// <returns></returns>
    public BeginnerMissionData GetMissionData()
    {
        return m_beginnerMissionData;
    }

    /// <summary>
    /// 現在表示しているページのミッションリストを取得する
    /// </summary>
    /// <returns></returns>
    public List<BeginnerMissionItemData> GetMissionDataList()
    {
        return m_missionList;
    }

    /// <summary>
    /// 必要な文言情報のある配列を取得する
    /// </summary>
    /// <returns></returns>
    public List<BeginnerMissionRewardData> GetMissionRewardDataList()
    {
        return m_missionDataList;
    }

    /// <summary>
    /// ビギナーズミッション期間中にダウンロードしていた画像情報を削除する
    /// </summary>
    public void ReleaseResource()
    {
        // Textures are destroyed first. The asset holders are disposed and set to null so
        // DownloadBeginnerMissionAsset loads them again next time. Finally, atlases with no
        // references and unused assets are unloaded.
        if (this.m_textureDict != null)
        {
            Utils.DestroyTexture(ref this.m_textureDict);
        }

        if (this.m_stampAsset != null)
        {
            this.m_stampAsset.Dispose();
            this.m_stampAsset = null;
        }

        if (this.m_compEffectAsset != null)
        {
            this.m_compEffectAsset.Dispose();
            this.m_compEffectAsset = null;
        }

        var atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();

        if (atlasBundleManager != null)
        {
            atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
        }

        Resources.UnloadUnusedAssets();
    }

    private void OnDestroy()
    {
        ReleaseResource();
    }

    public enum GET_REWARD_RESULT
    {
        FAILED = -1,
        SUCCEEDED = 1,
    }

    public enum GET_DATA_RESULT
    {
        FAILED = -1,
        SUCCEEDED = 1,
    }

    /// <summary>
    /// Implicit numbering after -1 makes SKIP 0 and SUCCEEDED 1.
    /// </summary>
    public enum DOWNLOAD_RESULT
    {
        FAILED = -1,
        SKIP,
        SUCCEEDED,
    }

    /// <summary>
    /// BeginnerMissionListItem compares rewardData.dialogType with these values; EvoDialog changes
    /// its detail icon handling for received rewards.
    /// </summary>
    public enum DialogType
    {
        Failed = -1,
        /// <summary>
        /// 通常のリワードボタン(ミッションのみ)
        /// </summary>
        Default = 0,
        /// <summary>
        /// 進化演出分岐用
        /// </summary>
        EvoDialog = 1, // 進化
    }
}
