/*
 * Shows a collection result screen: it reads the current collection data, builds an item rack,
 * downloads item images, effect, background and voice assets, then fades in and plays the
 * acquisition and completion effects. Prepare starts the texture and asset-bundle downloads side
 * by side and launches the OnFadeIn coroutine. OnFadeIn polls the completion flags those downloads
 * set, then downloads the voice, then creates the background and plays BGM before fading in. After
 * the fade, the new item's effect runs in PlayGetEffect, and the OK button hands control back
 * through EndResult.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectionResult : PointResultBase
{
    #region Const
    private const float
        TIME_EFFECT_GET = 2.0f;

    private const float
        EFF_POS_Z = -11;
    #endregion
    #region 変数
    /// <summary>
    /// Item cells sit on a three-column grid: the first cell is at LEFTTOP, and each further column
    /// or row is offset by MARGIN, with rows going downward.
    /// </summary>
    readonly Vector2
        POS_ITEM_LEFTTOP = new Vector2(-120, 200),
        POS_ITEM_MARGIN = new Vector2(120, 120);

    [SerializeField]
    Transform m_windowRoot;
    #endregion
    #region SerializeField
    [SerializeField]
    GameObject m_itemRoot;
    [SerializeField]
    EX2D_Button m_okButton;
    #endregion

    #region プロパティ
    public Transform windowRoot
    {
        get { return m_windowRoot; }
    }
    #endregion

    #region 通常メソッド
    GameObject m_bg;

    GameObject m_EffCompleteLoop;

    CollectionItemRack m_itemRack;

    /// <summary>
    /// These four flags are set by the download and BGM callbacks and polled each frame by
    /// OnFadeIn, so any callback that never fires leaves the screen waiting forever.
    /// </summary>
    bool m_isFinishDownloadAssets = false;

    bool m_isFinishDownloadTextures = false;

    bool m_isFinishDownloadVoice = false;

    bool m_isFinishDownloadBGM = false;

    CollectionData m_collectionData;

    /// <summary>
    /// Stays null until the asset-bundle load returns a non-null dictionary; SafeCreateEffect
    /// treats null as "no assets".
    /// </summary>
    Dictionary<string, ResourceHolder> m_DownloadAssetDict;
    /// <summary>
    /// Without collection data or a rack there is nothing to show, so the result is ended at once
    /// and no download or fade starts.
    /// </summary>
    protected override void Prepare()
    {
        m_collectionData = GameManager.GetInstance().GetCollectionData();
        if (m_collectionData == null)
        {
            EndResult();
            return;
        }
        m_openNum = m_collectionData.GetOpenItemCount();               // 図鑑のオープン済みアイテム数を取得

        GameObject rackObj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Collection/CollectionItemRack"));

        // ラックが生成できない場合は、リザルトを終了する
        if (rackObj == null)
        {
            EndResult();
            return;
        }

        rackObj.transform.parent = transform;
        rackObj.transform.localPosition = Vector3.zero;

        m_itemRack = rackObj.GetComponent<CollectionItemRack>();

        // Both downloads start here and run concurrently; OnFadeIn only continues once both
        // completion flags are true.
        DownloadItemTexture();          // 図鑑アイテムの画像ダウンロードを開始
        DownloadAssetBundle();          // アセットバンドルのダウンロードを開始

        StartCoroutine(OnFadeIn());  // フェードイン開始
    }

    /// <summary>
    /// Builds one image path per item that has a file name. The choice of image depends on the
    /// item's state, and OnCompleteDownloadItemTexture repeats the same choice so that its lookup
    /// keys match these paths.
    /// </summary>
    void DownloadItemTexture()
    {
        m_isFinishDownloadTextures = false;             // 画像ダウンロードが未完了の状態にする

        List<string> imgList = new List<string>();      // ダウンロードする画像のパスリストを作成

        List<CollectionItemData> items = m_collectionData.GetItems();

        for (int i = 0; i < items.Count; ++i)
        {
            CollectionItemData item = items[i];

            // State 0 uses the undisclosed image; any other state uses the normal image. An item
            // whose chosen file name is empty is left out.
            if (item.state == 0) // 図鑑アイテムのステータスが未露出だった場合
            {
                if (!string.IsNullOrEmpty(item.imageDisFileName))
                {
                    imgList.Add(item.GetImgDisPath()); // 未露出用画像をリストに追加
                }
            }
            else // それ以外(露出済stateが1,未開放stateが2)だった場合
            {
                if (!string.IsNullOrEmpty(item.imageFileName))
                {
                    imgList.Add(item.GetImgPath()); // 露出用画像をリストに追加
                }
            }
           
        }

        // OnCompleteDownloadItemTextureを完了時に呼ぶように設定して、ダウンロードを開始
        DownloadImg(imgList, OnCompleteDownloadItemTexture);
    }

    /// <summary>
    /// Hands each downloaded texture to the collection data by list index i, then gives the whole
    /// item list to the rack and marks textures as done.
    /// </summary>
    void OnCompleteDownloadItemTexture()
    {
        // 図鑑アイテムの取得済みテクスチャを設定する
        List<CollectionItemData> items = m_collectionData.GetItems();

        for (int i = 0; i < items.Count; ++i)
        {
            // The key stays empty when the chosen file name is empty; such items, and paths
            // missing from m_ImgDict, keep no texture but do not stop the loop.
            string key = string.Empty;

            CollectionItemData item = items[i];

            if (item.state == 0 && !string.IsNullOrEmpty(item.imageDisFileName)) // state:1,2のときはステート分の処理をするが、state:0(未露出)のときは、dischだけ処理をする
            {
                key = items[i].GetImgDisPath(); // データベースから取得した図鑑アイテムのパスから未露出時の画像を指定
            }
            else if (item.state != 0 && !string.IsNullOrEmpty(item.imageFileName))
            {
                key = items[i].GetImgPath(); // 露出
            }

            if (!string.IsNullOrEmpty(key) && m_ImgDict.ContainsKey(key))
            {
                m_collectionData.SetImageTexture(i, m_ImgDict[key]); // 図鑑アイテムのリソースに画像を渡す
            }     
        }

        // 図鑑アイテムの台座を設定する
        m_itemRack.SetItemList(m_collectionData.GetItems());

        // 画像のダウンロードが完了した
        m_isFinishDownloadTextures = true;
    }

    /// <summary>
    /// With no voice path, the flag is set straight away so the waiting loop in OnFadeIn can
    /// proceed.
    /// </summary>
    void DownloadVoice()
    {
        m_isFinishDownloadVoice = false;
        var voice_list = new List<string>();

        if (!string.IsNullOrEmpty(m_collectionData.voicePath))
        {
            voice_list.Add(m_collectionData.voicePath);
        }

        if (voice_list.Count > 0)
        {
            SoundManager.GetInstance().RequestDownloadVOICE(
                voice_list,
                SoundManager.VOICE_GROUP.UI,
                OnCompleteDownloadVoice,
                false
                );
        }
        else
        {
            m_isFinishDownloadVoice = true;
        }

    }

    /// <summary>
    /// The result code is ignored; the flag is set whatever the outcome, so a failed download does
    /// not block the fade.
    /// </summary>
    void OnCompleteDownloadVoice(int result)
    {
        m_isFinishDownloadVoice = true;
    }



    /// <summary>
    /// Waits in order: assets and textures, then the voice download, then optional BGM start. Only
    /// then does it fade in. The background is created after the assets arrive because
    /// SafeCreateEffect needs m_DownloadAssetDict.
    /// </summary>
    IEnumerator OnFadeIn()
    {
        // ダウンロード完了を待つ
        while (!m_isFinishDownloadAssets || !m_isFinishDownloadTextures)
        {
            yield return null;
        }

        DownloadVoice();

        while (!m_isFinishDownloadVoice)
        {
            yield return null;
        }

        // 背景を生成
        m_bg = SafeCreateEffect(m_collectionData.GetBGAssetPath());

        // The background is null when its asset was not loaded; the fade still proceeds without
        // it.
        if (m_bg != null)
        {
            m_bg.transform.parent = transform;
            m_bg.transform.localPosition = Vector3.zero;
        }

        // BGM指定がある場合は、ここで再生する
        if (m_collectionData.BGMParam != null && m_collectionData.BGMParam.IsValid())
        {
            // Waits for the BGM callback before fading in, so the screen appears with its music
            // already playing.
            m_isFinishDownloadBGM = false;

            SoundManager.I.PlayBgmWithParam(m_collectionData.BGMParam, () =>
            {
                m_isFinishDownloadBGM = true;
            });

            while (!m_isFinishDownloadBGM)
            {
                yield return null;
            }
        }

        // フェード開始
        FaderManager.GetInstance().FadeIn_Master(OnCompleteFadeIn);
    }

    /// <summary>
    /// When there is no new item, no animation runs and the buttons stay as they were.
    /// </summary>
    void OnCompleteFadeIn()
    {
        // 新規で獲得した図鑑アイテムがある場合は、そのアイテムの演出を開始する
        if (m_collectionData.GetNewItemData() != null)
        {
            StartGetAnimation(m_collectionData.GetNewItemData().id);
        }
    }

    /// <summary>
    /// The new item's id is used as its grid cell index. Item buttons and the OK button are hidden
    /// until PlayGetEffect enables them again.
    /// </summary>
    void StartGetAnimation(int index)
    {
        // とりあえず図鑑アイテムのタッチを無効にする
        m_itemRack.ChangeEnableItemButtons(false);

        m_okButton.gameObject.SetActive(false);

        // 図鑑アイテムの演出を実行
        m_itemRack.PlayGetAnimation(index);

        // 獲得演出コールチン
        StartCoroutine(PlayGetEffect(index));
    }

    /// <summary>
    /// With fewer than 12 open items, it plays the get effect and voice, then re-enables input
    /// after 1 second and removes the effect 2 seconds later. With 12 or more, input stays disabled
    /// while the complete effect and its loop play, and it is re-enabled only after about 6 more
    /// seconds.
    /// </summary>
    IEnumerator PlayGetEffect(int index)
    {
        yield return new WaitForSeconds(0.7f); // 少し待ってからエフェクトを開始
        
        GameObject eff = SafeCreateEffect(m_collectionData.GetEffGetItemPath(), true);

        if (eff != null)
        {
            eff.transform.parent = m_itemRack.transform; // エフェクトは図鑑アイテムの子にする

            // 指定されたインデックス番号でエフェクトを再生
            Vector2 pos = new Vector2(index % 3, index / 3);
            // Example: index 4 gives column 4 % 3 = 1 and row 4 / 3 = 1, so the position is (-120
            // + 120, 200 - 120) = (0, 80).
            eff.transform.localPosition = new Vector3(
                POS_ITEM_LEFTTOP.x + POS_ITEM_MARGIN.x * pos.x,
                POS_ITEM_LEFTTOP.y - POS_ITEM_MARGIN.y * pos.y,
                EFF_POS_Z);

            // In the complete case the get effect is kept alive here and destroyed only at the end
            // of the completion sequence below.
            bool isNeedComplete = ((m_openNum) >= 12);
            if (!isNeedComplete)
            {
                if (!string.IsNullOrEmpty(m_collectionData.voicePath))
                {
                    SoundManager.GetInstance().PlayVoice("voice_" + m_collectionData.voicePath, SoundManager.VOICE_PRIORITY.PLAYER, null);
                }

                yield return new WaitForSeconds(1f);

                m_itemRack.ChangeEnableItemButtons(true);

                m_okButton.gameObject.SetActive(true);

                yield return new WaitForSeconds(2.0f); // エフェクト再生中は操作出来ないように

                Destroy(eff); // エフェクトを消す
            }
        }
        else if (m_openNum < 12)
        {
            // No get effect could be created; below 12 items, input is restored immediately so the
            // screen is not locked.
            m_itemRack.ChangeEnableItemButtons(true);

            m_okButton.gameObject.SetActive(true);
        }

        // 全て取得済みの場合は、取得アニメの後にコンプリートを再生
        if (m_openNum >= 12)
        {
            // Runs whether or not the get effect was created, after a one-second pause.
            yield return new WaitForSeconds(1.0f);

            GameObject compEff = SafeCreateEffect(m_collectionData.GetEffCompletePath(), true);

            if (compEff != null)
            {
                compEff.transform.parent = m_itemRack.transform; // エフェクトは図鑑アイテムの子にする

                // 中央でエフェクトを再生
                compEff.transform.localPosition = new Vector3(0, 0, EFF_POS_Z);
            }

            // ボイス再生
            if (!string.IsNullOrEmpty(m_collectionData.voicePath))
            {
                SoundManager.GetInstance().PlayVoice("voice_" + m_collectionData.voicePath, SoundManager.VOICE_PRIORITY.PLAYER, null);
            }

            yield return new WaitForSeconds(2.0f);

            // The loop effect is created only once; on a later run the existing object is just
            // reactivated.
            if (m_EffCompleteLoop == null)
            {
                m_EffCompleteLoop = SafeCreateEffect(m_collectionData.GetEffCompleteLoopPath(), true);

                if (m_EffCompleteLoop != null)
                {
                    m_EffCompleteLoop.transform.parent = m_itemRack.transform; // エフェクトは図鑑アイテムの子にする

                    // 中央でエフェクトを再生
                    m_EffCompleteLoop.transform.localPosition = new Vector3(0, 0, EFF_POS_Z);
                }
            }
            else
            {
                m_EffCompleteLoop.SetActive(true);
            }

            // Item buttons and OK stay disabled for these 3 seconds while the completion effects
            // play.
            yield return new WaitForSeconds(3.0f);

            m_itemRack.ChangeEnableItemButtons(true);

            m_okButton.gameObject.SetActive(true);

            yield return new WaitForSeconds(2.0f); // エフェクト再生中は操作出来ないように

            // The loop effect is not destroyed here and remains under the rack.
            if (compEff != null)
            {
                Destroy(compEff); // エフェクトを消す
            }

            if (eff != null)
            {
                Destroy(eff); // エフェクトを消す
            }
        }
        
    }

    /// <summary>
    /// Queues only the effect, background and loop assets whose names are non-empty. Each is keyed
    /// by the same path getter that SafeCreateEffect later uses for lookup.
    /// </summary>
    void DownloadAssetBundle()
    {
        m_isFinishDownloadAssets = false;

        List<LoadCommand> load_list = new List<LoadCommand>();

        // コンプリート演出アセットのパス
        if (!string.IsNullOrEmpty(m_collectionData.effCompleteAsset))
        {
            load_list.Add(
                new LoadCommand(
                    m_collectionData.GetEffCompletePath(),
                    m_collectionData.effCompleteAssetVer,
                    string.Empty)
                );
        }

        // アイテム獲得時の演出アセットのパス
        if (!string.IsNullOrEmpty(m_collectionData.effGetItemAsset))
        {
            load_list.Add(
                new LoadCommand(
                    m_collectionData.GetEffGetItemPath(),
                    m_collectionData.effGetItemAssetVer,
                    string.Empty)
                );
        }

        // 背景アセットのパス
        if (!string.IsNullOrEmpty(m_collectionData.bgAsset))
        {
            load_list.Add(
                new LoadCommand(
                    m_collectionData.GetBGAssetPath(),
                    m_collectionData.bgAssetVer,
                    string.Empty)
                );
        }

        if (!string.IsNullOrEmpty(m_collectionData.effCompleteLoopAsset))
        {
            load_list.Add(
                new LoadCommand(
                    m_collectionData.GetEffCompleteLoopPath(),
                    m_collectionData.effCompleteLoopAssetVer,
                    string.Empty)
                );
        }

        // アセットバンドルのダウンロードを開始
        ResourceManager.GetInstance().Load(
            load_list,
            (Dictionary<string, ResourceHolder> loadResourceList) => {
                // A null result leaves the dictionary null, so every SafeCreateEffect call returns
                // null. The flag is still set so the fade is not blocked.
                if (loadResourceList != null)
                {
                    m_DownloadAssetDict = loadResourceList;
                }
                m_isFinishDownloadAssets = true;
            },
            null,
            null);
    }

    /// <summary>
    /// Does nothing if m_manager is null.
    /// </summary>
    void EndResult()
    {
        if (m_manager != null)
        {
            m_manager.showItemCollectResult();
        }
    }
    #endregion
    #region プロパティ
    /// <summary>
    /// Set in Prepare from the collection data; 12 or more selects the completion branch in
    /// PlayGetEffect.
    /// </summary>
    int m_openNum;              // 取得済みアイテム個数
    #endregion

    /// <summary>
    /// OK always ends the result, whether or not effects are still playing.
    /// </summary>
    protected override void OnOKPressed(EX2D_Button sender)
    {
        EndResult();
    }

    #region ヘルパー関数
    /// <summary>
    /// Returns null when the assets were not loaded, the path is absent, or the holder is null.
    /// With isIncludeSound, an audio control component is added and its volume adjusted.
    /// </summary>
    private GameObject SafeCreateEffect(string path, bool isIncludeSound = false)
    {
        ResourceHolder holder = null;
        if (m_DownloadAssetDict != null && m_DownloadAssetDict.TryGetValue(path, out holder) && holder != null)
        {
            var eff = (GameObject)Instantiate(holder.Resource);

            if (isIncludeSound)
            {
                VoteResultEffAudioCtrl sound = eff.AddComponent<VoteResultEffAudioCtrl>();

                if (sound != null)
                {
                    sound.AdjustVolume();
                }
            }
           
            return eff;
        }

        return null;
    }
    #endregion
    /// <summary>
    /// Destroys the background, releases UI-group voices and disposes every loaded resource holder;
    /// created effects are not destroyed here.
    /// </summary>
    void onDestroy()
    {
        if (m_bg != null)
        {
            GameObject.Destroy(m_bg);
            m_bg = null;
        }
        SoundManager.GetInstance().ReleaseVoiceHolderByGroup(SoundManager.VOICE_GROUP.UI);

        if (m_DownloadAssetDict != null)
        {
            foreach (var it in m_DownloadAssetDict.Values)
            {
                if (it != null)
                {
                    it.Dispose();
                }
            }
        }
    }
}
