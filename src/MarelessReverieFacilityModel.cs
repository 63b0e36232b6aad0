/*
 * Builds lookup structures from the facility data for the screen: release effect prefabs taken
 * from an already loaded asset dictionary, board data per character id, and memo textures fetched
 * over the network. The constructor stores the data and the selected character id first, because
 * the builders and the download callback read them. The memo download is asynchronous; its result
 * reaches the viewer through the callback set with SetOnChangedMemoTexture, and GetMemoTexture
 * serves later lookups. UpdateFacilityData swaps in the data held by GameManager and rebuilds the
 * boards and memos, but keeps the effect prefabs found at construction.
 */
using PandoraTables.Tables;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MarelessReverieFacilityModel
{
    /// <summary>
    /// A reference to the data object, so the setters below write straight into it and into any
    /// other holder of the same instance.
    /// </summary>
    private MarelessReverieFacilityData m_facilityData;
    private int m_currentCharacterId;

    // SubspawnChrImageAssetBundle
    // 日が変わったときは更新がかかるので値チェックが必要
    private Dictionary<int, GrowUpCharacterBoardData> m_boardDataDictionary;

    // Subspawn2DObject
    // 日が変わったときは更新がかかるので値チェックが必要
    private Dictionary<string, GameObject> m_releaseEffectDictionary;

    // Subspawn2DObject
    private GameObject m_completeEffectPrefab;

    // SubspawnMemoImageAssetBundle
    // 日が変わったときは更新がかかるので値チェックが必要
    private Dictionary<string, Texture2D> m_memoDictionary = new Dictionary<string, Texture2D>();

    // 画像更新コールバック
    private Action<Texture2D> m_onChangedMemoTexture;

    //***Constructor & Initializer***
    public MarelessReverieFacilityModel(MarelessReverieFacilityData facilityData, int characterId,
        Dictionary<string, ResourceHolder> assetDictionary)
    {
        m_facilityData = facilityData;
        m_currentCharacterId = characterId;
        // Must run after m_facilityData is assigned, since both builders read characterDataList
        // from it.
        m_releaseEffectDictionary = CreateReleaseEffectDictionary(assetDictionary);
        m_boardDataDictionary = CreateBoardDataDictionary();

        ResourceHolder holder = null;
        // Left null when the complete effect was not loaded; the viewer's PlayCompleteEffect then
        // does nothing.
        if (assetDictionary.TryGetValue(facilityData.CompleteEffectAssetPathWithPrefix(), out holder))
        {
            m_completeEffectPrefab = (GameObject)holder.Resource;
        }

        // Only starts the request; the memo texture arrives later through m_onChangedMemoTexture.
        RequestDownloadMemoTexture();
    }

    /// <summary>
    /// 開放演出のプレハブを辞書化する(同じプレハブは名前が同一なので参照の重複を防ぐためDictionary型)
    /// </summary>
    private Dictionary<string, GameObject> CreateReleaseEffectDictionary(Dictionary<string, ResourceHolder> assetDictionary)
    {
        Dictionary<string, GameObject> dictionary = new Dictionary<string, GameObject>();

        // ゾビ掘り開放演出
        string growUpEffectAssetPathWithPrefix = m_facilityData.GrowUpEffectAssetPathWithPrefix();
        ResourceHolder growUpEffectHolder;
        // The shared growth effect is added first under its prefixed name, when it was loaded.
        assetDictionary.TryGetValue(growUpEffectAssetPathWithPrefix, out growUpEffectHolder);
        if (growUpEffectHolder != null)
        {
            dictionary.Add(growUpEffectAssetPathWithPrefix, (GameObject)growUpEffectHolder.Resource);
        }

        // 装備開放演出
        List<AwakeGrowUpSceneCharacterData> characterDataList = m_facilityData.characterDataList;
        int characterDataListCount = characterDataList.Count;
        for (int i = 0; i < characterDataListCount; ++i)
        {
            List<AwakeGrowUpSceneCharacterData.GrowthData> growthList = characterDataList[i].growthList;
            int growthListCount = growthList.Count;
            for (int j = 0; j < growthListCount; ++j)
            {
                string extraReleaseEffectAssetPath = growthList[j].extraReleaseAssetName;
                if (string.IsNullOrEmpty(extraReleaseEffectAssetPath))
                {
                    continue;
                }

                // Duplicates are skipped because Dictionary.Add throws on a repeated key; e.g. two
                // growth entries both naming "sword" add "eact_sword" once, and an entry matching
                // the growth effect's name is skipped as well.
                extraReleaseEffectAssetPath = "eact_" + extraReleaseEffectAssetPath;
                ResourceHolder equipHolder;
                assetDictionary.TryGetValue(extraReleaseEffectAssetPath, out equipHolder);
                if (dictionary.ContainsKey(extraReleaseEffectAssetPath) || equipHolder == null)
                {
                    continue;
                }

                dictionary.Add(extraReleaseEffectAssetPath, (GameObject)equipHolder.Resource);
            }
        }

        return dictionary;
    }

    /// <summary>
    /// ボードデータを辞書化する
    /// </summary>
    private Dictionary<int, GrowUpCharacterBoardData> CreateBoardDataDictionary()
    {
        Dictionary<int, GrowUpCharacterBoardData> dictionary = new Dictionary<int, GrowUpCharacterBoardData>();
        List<AwakeGrowUpSceneCharacterData> characterDataList = m_facilityData.characterDataList;
        int count = characterDataList.Count;
        for (int i = 0; i < count; i++)
        {
            AwakeGrowUpSceneCharacterData characterData = characterDataList[i];
            GrowUpCharacterBoardData boardData =
                GrowUpCharacterBoardDataParser.Parse(characterData.growthList, m_facilityData.growUpEffectAssetPath);
            // Dictionary.Add throws if two characters share an id, so ids in characterDataList
            // must be distinct.
            dictionary.Add(characterData.id, boardData);
        }

        return dictionary;
    }

    public int GetCurrentCharacterId()
    {
        return m_currentCharacterId;
    }

    public void SetCurrentCharacterId(int characterId)
    {
        m_currentCharacterId = characterId;
    }

    public Dictionary<string, GameObject> GetReleaseEffectDictionary()
    {
        return m_releaseEffectDictionary;
    }

    public int GetCharacterCount()
    {
        return m_facilityData.characterDataList.Count;
    }

    /// <summary>
    /// Re-reads the data from GameManager rather than taking it as an argument; the old board
    /// dictionary is emptied and replaced, and the memo download starts again for the new data.
    /// </summary>
    public void UpdateFacilityData()
    {
        m_facilityData = EL_Singleton<GameManager>.GetInstance().GetEventExpansionSceneData().marelessReverieFacilityData;
        m_boardDataDictionary.Clear();
        m_boardDataDictionary = CreateBoardDataDictionary();
        RequestDownloadMemoTexture();
    }

    /// <summary>
    /// ゾビ掘りキャラクターの更新時に呼ばれる
    /// </summary>
    private void RequestDownloadMemoTexture()
    {
        List<string> imgPathList = new List<string>();
        List<AwakeGrowUpSceneCharacterData> characterDataList = m_facilityData.characterDataList;
        int count = characterDataList.Count;
        for (int i = 0; i < count; ++i)
        {
            string memoImgName = characterDataList[i].memoImgName;
            if (string.IsNullOrEmpty(memoImgName))
            {
                continue;
            }

            // Builds a distinct list of memo paths, e.g. memo names "a", "a" and "" give only
            // "event/timeAttack/a.png"; distinct paths matter because the callback adds each one
            // to a dictionary.
            string memoImgPath = "event/timeAttack/" + memoImgName + ".png";
            if (imgPathList.Contains(memoImgPath))
            {
                continue;
            }

            imgPathList.Add(memoImgPath);
        }

        RequestDownloadMemoTexture(imgPathList);
    }

    private void RequestDownloadMemoTexture(List<string> imgPathList)
    {
        // With no paths no request is sent, so neither the callback nor the memo dictionary
        // changes.
        if (imgPathList.Count == 0)
        {
            return;
        }

        // Networkマネージャからテクスチャの取得
        NetworkRequestManager.GetInstance().requestImagesByPath(imgPathList,
            (result, textureArray) =>
            {
                // A negative result or an empty texture array shows a retry dialog; the memo
                // dictionary is left unchanged.
                if (result < 0 || textureArray.Length == 0)
                {
                    DialogManager dialog_manager = EL_Singleton<DialogManager>.GetInstance();
                    // ネットワークエラーダイアログの表示
                    dialog_manager.InvokeNetworkErrorDialog(
                        DialogManager.ConnectionErrorDialogType.Retry_Title, result,
                        (int ret) =>
                        {
                            // リトライ
                            if (ret == 1)
                            {
                                // Retries with the same path list, so a retry asks for exactly the
                                // same images.
                                RequestDownloadMemoTexture(imgPathList);
                            }
                            else
                            {
                                // メニューに戻る
                                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                            }
                        }, 0);
                    return;
                }

                Texture2D memoTexture = null;

                // エラーハンドリング
                int loopCount = Mathf.Min(imgPathList.Count, textureArray.Length);

                Dictionary<string, Texture2D> tempDictionary = new Dictionary<string, Texture2D>();

                for (int i = 0; i < loopCount; ++i)
                {
                    tempDictionary.Add(imgPathList[i], textureArray[i]);
                }

                // Picks the texture of the character selected when the download finishes, which
                // may differ from the one selected when it started.
                AwakeGrowUpSceneCharacterData data = GetCharacterData(GetCurrentCharacterId());
                if (!string.IsNullOrEmpty(data.memoImgName))
                {
                    tempDictionary.TryGetValue("event/timeAttack/" + data.memoImgName + ".png", out memoTexture);
                }

                // The viewer is notified before the old textures are destroyed below.
                OnCompleteDownload(memoTexture);

                // 前に持っていて今回ダウンロードしなかったメモは消す
                foreach (KeyValuePair<string, Texture2D> keyValuePair in m_memoDictionary)
                {
                    if (!tempDictionary.ContainsKey(keyValuePair.Key))
                    {
                        Utils.DestroyTexture(keyValuePair.Value);
                    }
                }

                m_memoDictionary = tempDictionary;
            },
            0, false);
    }

    private void OnCompleteDownload(Texture2D texture)
    {
        m_onChangedMemoTexture.SafeInvoke(texture);
    }

    public void SetOnChangedMemoTexture(Action<Texture2D> action)
    {
        m_onChangedMemoTexture = action;
    }

    /// <summary>
    /// Returns null until a download has filled the dictionary, and also when the character has no
    /// memo name or its image was not returned.
    /// </summary>
    public Texture2D GetMemoTexture(int characterId)
    {
        if (m_memoDictionary == null || m_memoDictionary.Count == 0)
        {
            return null;
        }

        AwakeGrowUpSceneCharacterData data = GetCharacterData(characterId);
        if (string.IsNullOrEmpty(data.memoImgName))
        {
            return null;
        }

        Texture2D texture = null;
        m_memoDictionary.TryGetValue("event/timeAttack/" + data.memoImgName + ".png", out texture);
        return texture;
    }

    // ***Getter & Setter***
    public int GetStoreId()
    {
        return m_facilityData.storeId;
    }

    public void SetStoreId(int storeId)
    {
        // Writes into the shared data object; after UpdateFacilityData that object is the one held
        // by GameManager.
        m_facilityData.storeId = storeId;
    }

    public int GetCurrentPoint()
    {
        return m_facilityData.currentPoint;
    }

    public void SetCurrentPoint(int currentPoint)
    {
        m_facilityData.currentPoint = currentPoint;
    }

    public string GetRuleURL()
    {
        return m_facilityData.ruleUrl;
    }

    public string GetRuleTitle()
    {
        return m_facilityData.ruleTitle;
    }

    public string GetConfirmDialogTitle()
    {
        return m_facilityData.confirmDialogTitle;
    }

    public string GetLackPointMessage()
    {
        return m_facilityData.lackPointMessage;
    }

    /// <summary>
    /// Linear search returning the first character with a matching id, or null if none matches.
    /// </summary>
    public AwakeGrowUpSceneCharacterData GetCharacterData(int characterId)
    {
        List<AwakeGrowUpSceneCharacterData> characterList = m_facilityData.characterDataList;
        int characterListCount = characterList.Count;
        for (int i = 0; i < characterListCount; ++i)
        {
            AwakeGrowUpSceneCharacterData characterData = characterList[i];
            if (characterData.id == characterId)
            {
                return characterData;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null when the character is missing, has no growth entries, or has none with this
    /// growth id.
    /// </summary>
    public AwakeGrowUpSceneCharacterData.GrowthData GetGrowthData(int characterId, int growthId)
    {
        AwakeGrowUpSceneCharacterData characterData = GetCharacterData(characterId);
        if (characterData == null || characterData.growthList == null || characterData.growthList.Count == 0)
        {
            return null;
        }

        List<AwakeGrowUpSceneCharacterData.GrowthData> growthList = characterData.growthList;
        int growthListCount = growthList.Count;
        for (int i = 0; i < growthListCount; i++)
        {
            if (growthList[i].id == growthId)
            {
                return growthList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Ids in data order, inactive characters included.
    /// </summary>
    public List<int> CreateCharacterIdList()
    {
        List<AwakeGrowUpSceneCharacterData> characterDataList = m_facilityData.characterDataList;
        int characterCount = characterDataList.Count;
        List<int> characterIdList = new List<int>(characterCount);
        for (int i = 0; i < characterCount; i++)
        {
            characterIdList.Add(characterDataList[i].id);
        }

        return characterIdList;
    }

    /// <summary>
    /// Same order as CreateCharacterIdList, keeping only characters whose isActive flag is set.
    /// </summary>
    public List<int> CreateActiveCharacterIdList()
    {
        List<AwakeGrowUpSceneCharacterData> characterDataList = m_facilityData.characterDataList;
        int characterCount = characterDataList.Count;
        List<int> characterIdList = new List<int>(characterCount);
        for (int i = 0; i < characterCount; i++)
        {
            AwakeGrowUpSceneCharacterData characterData = characterDataList[i];
            if (characterData.isActive)
            {
                characterIdList.Add(characterDataList[i].id);
            }
        }

        return characterIdList;
    }

    /// <summary>
    /// Null when no board was built for this id.
    /// </summary>
    public GrowUpCharacterBoardData GetBoardData(int characterId)
    {
        GrowUpCharacterBoardData boardData = null;
        m_boardDataDictionary.TryGetValue(characterId, out boardData);
        return boardData;
    }

    public GameObject GetCompleteEffectPrefab()
    {
        return m_completeEffectPrefab;
    }

    public int GetCompleteSeId()
    {
        return m_facilityData.completeSeId;
    }

    public int GetCompleteSubSeId()
    {
        return m_facilityData.completeSeSub;
    }

    public int GetCompleteJingleId()
    {
        return m_facilityData.completeJingleId;
    }

    public string[] GetEnterVoiceList()
    {
        return m_facilityData.enterVoiceList;
    }
}
