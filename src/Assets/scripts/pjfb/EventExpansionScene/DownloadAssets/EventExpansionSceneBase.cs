/*
 * Prepares an expansion scene by loading its resources in a fixed order, from a coroutine started
 * by Setup. BGM comes first, then voice, then assets and textures together, then
 * OnCompleteDownloads, then a wait for the master fade to end before the completion callback.
 * Subclasses choose what to load through abstract methods that return the BGM parameters, voice
 * names and load commands. Loaded assets are kept in a dictionary keyed by string, which
 * SafeCreateAsset and GetPrefab read so subclasses can instantiate or fetch prefabs once loading
 * is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class EventExpansionSceneBase : MonoBehaviour
{
    /// <summary>
    /// Values start at 1, so Voice through All are 2 to 5.
    /// </summary>
    enum DOWNLOAD_TARGET_TYPE
    {
        BGM = 1,
        Voice,
        Asset,
        Texture,
        All,
    }

    System.Action m_onCompleteSetupAction;
    System.Action m_onExitAction;
    /// <summary>
    /// Retry counts per target; the asset load callback removes the Asset entry when it finishes.
    /// </summary>
    Dictionary<DOWNLOAD_TARGET_TYPE, int> m_retryCount;


    public void Setup(System.Action _onComp = null, System.Action _onExit = null)
    {
        m_onExitAction = _onExit;
        m_onCompleteSetupAction = _onComp;
        StartCoroutine(DownloadData());
    }

    IEnumerator DownloadData()
    {
        // The scene data is fetched once and passed to every step.
        EventExpansionSceneData data = GameManager.GetInstance().GetEventExpansionSceneData();

        bool isFinishDownloadBGM = false;
        // Each step reports back through a callback that sets a local flag. The loop yields one
        // frame per check, so the coroutine moves on only after that callback has run.
        DownloadAndPlayBGM(data, () => { isFinishDownloadBGM = true; });
        while (!isFinishDownloadBGM)
        {
            yield return null;
        }

        bool isFinishDownloadVoice = false;
        DownloadVoice(data, () => { isFinishDownloadVoice = true; });
        while (!isFinishDownloadVoice)
        {
            yield return null;
        }

        bool isFinishDownloadAsset = false;
        // Asset and texture loading start together, and the loop waits until both flags are set.
        DownloadAsset(data, () => { isFinishDownloadAsset = true; });
        bool isFinishDownloadTexture = false;
        DownloadTexture(data, () => { isFinishDownloadTexture = true; });

        while (!isFinishDownloadAsset || !isFinishDownloadTexture)
        {
            yield return null;
        }

        // This runs after the asset callback has stored the dictionary, so subclasses can use
        // DownloadAssetDictionary here.
        OnCompleteDownloads(data);

        // The completion callback waits until the master fade has ended.
        while (FaderManager.I.isFading(FaderManager.TYPE.MASTER))
        {
            yield return null;
        }

        if (m_onCompleteSetupAction != null)
        {
            m_onCompleteSetupAction();
        }
    }

    abstract protected void OnCompleteDownloads(EventExpansionSceneData data);

    abstract protected SoundManager.BgmParam GetBgmParam(EventExpansionSceneData data);
    void DownloadAndPlayBGM(EventExpansionSceneData data, System.Action onCompleteAction)
    {
        //BGM再生
        SoundManager.BgmParam param = GetBgmParam(data);
        // An invalid parameter skips playback and completes at once. Otherwise the step completes
        // when PlayBgmWithParam calls back.
        if (param.IsValid())
        {
            SoundManager.GetInstance().PlayBgmWithParam(param, () =>
            {
                onCompleteAction();
            });
        }
        else
        {
            onCompleteAction();
        }
    }

    abstract protected List<string> GetVoiceList(EventExpansionSceneData data);
    void DownloadVoice(EventExpansionSceneData data, System.Action onCompleteAction)
    {
        List<string> voiceList = GetVoiceList(data);
        // An empty voice list completes at once. The int result of the request is ignored, so the
        // step finishes whatever that result is.
        if (voiceList.Count > 0)
        {
            SoundManager.GetInstance().RequestDownloadVOICE(voiceList, SoundManager.VOICE_GROUP.UI, (int result) =>
            {
                onCompleteAction();
            }, false);
        }
        else
        {
            onCompleteAction();
        }
    }

    /// <summary>
    /// Completes synchronously without loading anything, which satisfies the coroutine's wait on
    /// textures.
    /// </summary>
    void DownloadTexture(EventExpansionSceneData data, System.Action onCompleteAction)
    {
        onCompleteAction();
    }

    abstract protected List<LoadCommand> GetDownloadAssetList(EventExpansionSceneData data);
    void DownloadAsset(EventExpansionSceneData data, System.Action onCompleteAction)
    {
        var loadCommandList = GetDownloadAssetList(data);
        // A null or empty command list completes at once. The dictionary then stays as it was,
        // null on a first load, so SafeCreateAsset and GetPrefab return null.
        if (loadCommandList != null && loadCommandList.Count > 0)
        {
            ResourceManager.GetInstance().Load(loadCommandList, (Dictionary<string, ResourceHolder> loadResourceList) =>
            {
                // A null result keeps any earlier dictionary instead of clearing it.
                if (loadResourceList != null)
                {
                    m_downloadAssetDictionary = loadResourceList;
                }

                // Setting the flag here lets the coroutine continue on its next frame, after the
                // Asset retry entry below has been removed.
                onCompleteAction();
                if (m_retryCount != null && m_retryCount.ContainsKey(DOWNLOAD_TARGET_TYPE.Asset))
                {
                    m_retryCount.Remove(DOWNLOAD_TARGET_TYPE.Asset);
                }

            });
        }
        else
        {
            onCompleteAction();
        }
    }

    void OnErrorExit()
    {
    }

    public void Release()
    {

    }

    void OnDestroy()
    {
        // Release is also called when the component is destroyed.
        Release();
    }

    /// <summary>
    /// Set by the asset load callback; null until a load returns a non-null result.
    /// </summary>
    Dictionary<string, ResourceHolder> m_downloadAssetDictionary;
    protected Dictionary<string, ResourceHolder> DownloadAssetDictionary { get { return m_downloadAssetDictionary; } }

    /**
     * Prefabのインスタンスを返す
     */
    protected GameObject SafeCreateAsset(string path, bool isIncludeSound = false)
    {
        // Returns null when there is no dictionary, the path is missing or the holder is null.
        // Otherwise each call creates a new instance. With isIncludeSound, a
        // VoteResultEffAudioCtrl is added and AdjustVolume is called on it.
        ResourceHolder holder;
        if (m_downloadAssetDictionary != null)
        {
            if (m_downloadAssetDictionary.TryGetValue(path, out holder))
            {
                if (holder != null)
                {
                    GameObject asset = (GameObject)Instantiate(holder.Resource);
                    if (isIncludeSound)
                    {
                        var audioCtrl = asset.AddComponent<VoteResultEffAudioCtrl>();
                        if (audioCtrl != null) audioCtrl.AdjustVolume();
                    }
                    return asset;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The same lookup as SafeCreateAsset, but it returns the loaded resource itself, cast to
    /// GameObject, without creating an instance.
    /// </summary>
    protected GameObject GetPrefab(string path)
    {
        if (m_downloadAssetDictionary == null)
        {
            return null;
        }

        ResourceHolder holder;
        bool exist = m_downloadAssetDictionary.TryGetValue(path, out holder);
        if (!exist)
        {
            return null;
        }

        if (holder == null)
        {
            return null;
        }

        return (GameObject)holder.Resource;
    }
}
