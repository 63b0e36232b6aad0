/*
 * Builds and drives an event area on top of AssetBundleAreaManager. Init downloads two area
 * images, creates the event button and fetches an optional loading effect, while SetStageData can
 * play an opening effect before laying out stages and then fetches an unlock effect. Pressing the
 * event button requests list data from the server, and CheckResource then loops through image and
 * asset downloads until everything is cached before it opens the HoldLIConfirm popup. Stage taps
 * go through InvokeStage, which either opens the locked dialog or makes sure per-item images are
 * cached before handing over to the base class. The isInProgress flag and m_coverObj are shared by
 * these asynchronous chains to block re-entry, and downloaded ResourceHolders are kept in three
 * dictionaries that OnDestroy disposes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// EVEイベントエリアの管理クラス.
/// </summary>
public class EVEEventAreaManager : AssetBundleAreaManager
{
    /// <summary>
    /// Parent under which the event button, the locked-stage dialog and the list popup are
    /// instantiated.
    /// </summary>
    [SerializeField]
    private GameObject m_uiRoot;
    /// <summary>
    /// Cover shown while a chain is busy; every place that clears isInProgress also hides it, but
    /// DisplayLCLAndItemList hides it while leaving isInProgress set.
    /// </summary>
    [SerializeField]
    private GameObject m_coverObj;
    /// <summary>
    /// Taken from AreaData in Init and left null when the area carries no event data; the effect
    /// download methods check for that null.
    /// </summary>
    private EVEEventAreaData m_eveEventAreaData;
    /// <summary>
    /// Server response stored by OnGetItemList; checkLCLListResource reads it, so the list check
    /// can only run after a successful request.
    /// </summary>
    private EVEListData m_eveListData;
    /// <summary>
    /// Busy guard read by InvokeStage, OnPressedEVEEventButton and OnBackButton so a second tap or
    /// a back press is ignored while a download or popup chain is running.
    /// </summary>
    private bool isInProgress;
    private Camera m_UICamera;
    /// <summary>
    /// Remembers the tapped stage, because CheckLCLShortImgAction is a parameterless callback and
    /// reads the index from here.
    /// </summary>
    private int m_stageIndex;
    /// <summary>
    /// Local position of the event button under m_uiRoot.
    /// </summary>
    private readonly Vector3 UI_BUTTON_LCL_INFO = new Vector3(-194f, -201f, 110f);
    /// <summary>
    /// Unlock effect holders keyed by "eact_" plus the asset name; the whole dictionary is replaced
    /// by the loader result and disposed in OnDestroy.
    /// </summary>
    private Dictionary<string, ResourceHolder> m_UnlockEffHolderDict = new Dictionary<string, ResourceHolder>();
    private Dictionary<string, ResourceHolder> m_LoadingEffectDict = new Dictionary<string, ResourceHolder>();
    /// <summary>
    /// Holders from DownLoadLCLAsset; isLCLAssetDownloaded and GetAssetFromCache treat a key
    /// present here as already downloaded.
    /// </summary>
    private Dictionary<string, ResourceHolder> m_EVEAssetDict = new Dictionary<string, ResourceHolder>();
    /// <summary>
    /// Init assigns the eveList reference itself, so this and m_eveEventAreaData.eveList are the
    /// same list object.
    /// </summary>
    private List<EVELCLItemData> m_EveItemDataList = new List<EVELCLItemData>();
    /// <summary>
    /// UI camera local position captured in Init; DisplayLCLAndItemList moves the camera away, and
    /// OnHoldDialogClosed and OnDestroy put it back.
    /// </summary>
    private Vector3 m_CurrentPos = Vector3.zero;

    public EVEListData GetEVEListData()
    {
        return m_eveListData;
    }

    public List<EVELCLItemData> GetEveDataList()
    {
        return m_EveItemDataList;
    }

    public EVEEventAreaData GetEVEEventData()
    {
        return m_eveEventAreaData;
    }

    #region MonoBehavior methods

    /// <summary>
    /// 배경 이미지 위치 초기화.
    /// </summary>
    protected override void OnEndAreaFirstViewAnimtion()
    {
        base.OnEndAreaFirstViewAnimtion();

        if(m_bundleCtrl != null)
        {
            // The initial background position is divided by the controller's lossy scale so that,
            // once the parent scale is applied, it lands back on the intended spot; for example,
            // with a scale of (2,2,1) a position of (100,50,0) becomes (50,25,0).
            Vector3 backgroundPostion = m_bundleCtrl.InitialBGPosition;
            
            // 에어리어 UI루트 스케일 얻음.
            Vector3 recovScale = m_bundleCtrl.transform.lossyScale;
            
            // 해당 스케일 나누어 지움을 통해 영향을 회피.
            Vector3 elementDiv = new Vector3(1.0f / recovScale.x, 1.0f / recovScale.y, 1.0f / recovScale.z);
            
            backgroundPostion.Scale(elementDiv);
            m_bundleCtrl.SetBgLocalPos(backgroundPostion);
        }
    }

    /// <summary>
    /// 에어리어 스크롤 값 클램프.
    /// </summary>
    protected override Vector3 ClampMapScrollPos(Vector3 pos)
    {
        // Without a bundle controller the position is returned unclamped.
        if(m_bundleCtrl == null)
        {
            return pos;
        }

        return m_bundleCtrl.ClampBackgroundRect(pos, isHorizontalArrowsMode);
    }

    // 기본 배경 이미지 설정.

    public override void SetDefaultBackground()
    {
        base.SetDefaultBackground();
        
        // 번들 초기 배치.
        if(m_bundleCtrl != null)
        {
            // Lays the bundle out for a vertical, top-to-bottom swipe, matching AdjustSwipe.
            m_bundleCtrl.AdjustVerticalMapScale(AreaBundleController.SwipeType.SwipeTypeTopToBottom);
        }
    }

    /// <summary>
    /// 스크롤 재설정 작업 진행.
    /// </summary>
    protected override void AdjustSwipe()
    {
        if(m_bundleCtrl == null)
        {
            return;
        }

        m_bundleCtrl.AdjustVerticalSwipe(AreaBundleController.SwipeType.SwipeTypeTopToBottom);
    }

    /// <summary>
    /// 에어리어 방향 지시 버튼 활성화/비활성화. (하위 번들에 맡김)
    /// </summary>
    protected override void SetArrowActive(GameObject arrow1, GameObject arrow2)
    {
        if(m_bundleCtrl == null)
        {
            return;
        }

        // Arrow visibility is decided by the bundle controller from the BG object.
        m_bundleCtrl.SetArrowActive(BG, arrow1, arrow2);
    }

    #endregion
    #region privateFunc

    /// <summary>
    /// ダウンロード済みのLCLアセットか確認.
    /// </summary>
    private bool isLCLAssetDownloaded(string _key)
    {
        // A null or empty key counts as not downloaded; otherwise the result depends only on
        // whether DownLoadLCLAsset stored that key.
        if (string.IsNullOrEmpty(_key))
        {
            return false;
        }
        if (m_EVEAssetDict.ContainsKey(_key))
        {
            return true;
        }
        return false;
    }
    #endregion
    #region public func
    /// <summary>
    /// Returns the cached holder for a downloaded asset, or null for a null or empty key or a key
    /// that is not cached.
    /// </summary>
    public ResourceHolder GetAssetFromCache(string _key)
    {
        if (string.IsNullOrEmpty(_key))
        {
            return null;
        }
        if (m_EVEAssetDict.ContainsKey(_key))
        {
            return m_EVEAssetDict[_key];
        }
        return null;
    }
    #endregion

    #region FirstStarting

    // 初期化とアイコン画像のダウンロード.
    public override void Init(AreaData areaData, Action onEndInit)
    {
        // The base class gets no callback, so onEndInit is called only by this class, either right
        // away when there is no event data or at the end of the download chain.
        base.Init(areaData, null);

        // The camera position is captured before the data check so that OnDestroy can restore it
        // in both cases.
        m_UICamera = EL_Singleton<GameManager>.GetInstance().UICamera;
        m_CurrentPos = m_UICamera.transform.localPosition;

        if (areaData == null || areaData.eveEventData == null)
        {
            if (onEndInit != null)
                onEndInit();
            return;
        }
        m_eveEventAreaData = areaData.eveEventData;
        m_EveItemDataList = m_eveEventAreaData.eveList;
        // Chain: area images, then the event button, then the loading effect, then onEndInit.
        DownLoadAreaIconTexture(onEndInit);
    }

    // エリアアイコン画像のダウンロード.
    private void DownLoadAreaIconTexture(Action onEnd)
    {
        List<string> imageList = new List<string>();
        imageList.Add(m_eveEventAreaData.editBtnImg);
        imageList.Add(m_eveEventAreaData.questNoSupportImg);
        // The callback creates the event button before checking the cache, and only the edit
        // button image is looked up to decide between success and the error dialog.
        ImageDownloadRequest(imageList, () =>
        {
            // 選出ボタン生成
            UnityEngine.Object obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Area/Event/EVE/EVEEventButton"));
            GameObject buttonObj = obj as GameObject;
            buttonObj.transform.parent = m_uiRoot.transform;
            buttonObj.transform.localPosition = UI_BUTTON_LCL_INFO;
            // Points the button's callbacks at this object.
            buttonObj.GetComponent<EX2D_Button>().CallBackClass = this.gameObject;
            var eveButton = buttonObj.GetComponent<EVEEventButton>();
            Texture2D iconTexture = null;
            if (GetTextureFromCache(m_eveEventAreaData.editBtnImg, ref iconTexture))
            {
                eveButton.SetIconTexture(iconTexture);

                DownloadLoadingEffect(onEnd);
            }
            else
            {
                // リトライかアプリ終了
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                    DialogManager.DialogMode.RETRY_OR_FINISH,
                    -20000,
                    (int _result) => {
                        // Result 0 switches to the FATAL scene; any other result starts again from
                        // the image request.
                        if (_result == 0)
                        {
                            // main title シーン復旧
                            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                        }
                        else
                        {
                            // ダウンロードのはじめまで戻る
                            DownLoadAreaIconTexture(onEnd);
                            return;
                        }
                    }, 0);
            }
        });
    }

    // EVEイベント部分構築.
    public override void SetStageData(AreaData areaData, StageData[] stageData, string catsTalk, Action onEnd)
    {
        // With an opening asset, the opening effect plays first and the whole stage layout runs
        // inside its completion callback; without one, the layout runs at once.
        if (m_eveEventAreaData != null && !string.IsNullOrEmpty(m_eveEventAreaData.openingAssetName))
        {
            DownloadingOpeningEffectAct(() =>
            {
                base.SetStageData(areaData, stageData, catsTalk, onEnd);
                for (int i = 0; i < StageObj.Length; ++i)
                {
                    if (StageObj[i] != null)
                    {
                        // Routes locked-stage presses to this class's InvokeStage instead of the
                        // base handling.
                        StageObj[i].GetComponent<AreaStage>().SetShowLockedPressedMethod(InvokeStage);

                        // Stages whose event state is 1 have their object destroyed and replaced
                        // by a fresh AreaStage prefab with the "quest_off" icon, parented to BG,
                        // with the press handler and stage info (using the current difficulty)
                        // applied again.
                        if (StageDataArray[i].eveEventStageData.state == 1)
                        {
                            GameObject.Destroy(StageObj[i]);
                            StageObj[i] = null;
                            UnityEngine.Object obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Area/AreaStage"));
                            GameObject buttonObj = obj as GameObject;
                            Utils.ReplaceSpriteByName(buttonObj.transform.FindChild("Icon").GetComponent<exSprite>(), "quest_off");
                            StageObj[i] = buttonObj;
                            StageObj[i].transform.parent = BG.transform;
                            StageObj[i].GetComponent<AreaStage>().SetShowLockedPressedMethod(InvokeStage);
                            StageObj[i].GetComponent<AreaStage>().SetInfo(i, StageDataArray[i], EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode());
                        }
                    }
                }
                // The unlock effect is requested after the layout and not awaited;
                // OpenLockedDialog only uses it if it has finished loading by then.
                DownloadUnlockEffect();
            });
        }
        else
        {
            // In this branch onEnd goes to the base layout and is also called directly below.
            base.SetStageData(areaData, stageData, catsTalk, onEnd);

            for (int i = 0; i < StageObj.Length; ++i)
            {
                if (StageObj[i] != null)
                {
                    StageObj[i].GetComponent<AreaStage>().SetShowLockedPressedMethod(InvokeStage);

                    if (StageDataArray[i].eveEventStageData.state == 1)
                    {
                        GameObject.Destroy(StageObj[i]);
                        StageObj[i] = null;
                        UnityEngine.Object obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Area/AreaStage"));
                        GameObject buttonObj = obj as GameObject;
                        Utils.ReplaceSpriteByName(buttonObj.transform.FindChild("Icon").GetComponent<exSprite>(), "quest_off");
                        StageObj[i] = buttonObj;
                        StageObj[i].transform.parent = BG.transform;
                        StageObj[i].GetComponent<AreaStage>().SetShowLockedPressedMethod(InvokeStage);;
                        StageObj[i].GetComponent<AreaStage>().SetInfo(i, StageDataArray[i], EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode());
                    }
                }
            }
            // Same fire-and-forget unlock effect request as in the opening-effect branch.
            DownloadUnlockEffect();

            if (onEnd != null)
                onEnd();
        }
    }

    /// <summary>
    /// 필요에 따라 새로운 퀘스트 해방됨 연출 에셋 받음.
    /// </summary>
    private void DownloadUnlockEffect()
    {
        // Returns without loading when the area has no event data or no unlock asset name.
        if (m_eveEventAreaData == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(m_eveEventAreaData.unlockAssetName))
        {
            return;
        }

        List<LoadCommand> commandList = new List<LoadCommand>();
        commandList.Add(new LoadCommand("eact_" + m_eveEventAreaData.unlockAssetName, m_eveEventAreaData.unlockAssetVer));

        if (commandList.Count <= 0)
        {
            return;
        }

        EL_Singleton<ResourceManager>.GetInstance().Load(commandList,
           (Dictionary<string, ResourceHolder> loadedResourceList) => {
               // Stores the whole loader result; OpenLockedDialog looks it up under "eact_" plus
               // the unlock asset name.
               m_UnlockEffHolderDict = loadedResourceList;
           });
    }

    /// <summary>
    /// 開幕のエフェクトのダウンロードと実行.
    /// </summary>
    private void DownloadingOpeningEffectAct(Action onEnd)
    {
        // No event data or no opening asset name means there is nothing to play, so onEnd runs at
        // once.
        if (m_eveEventAreaData == null ||
            string.IsNullOrEmpty(m_eveEventAreaData.openingAssetName))
        {
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        List<LoadCommand> commandList = new List<LoadCommand>();
        commandList.Add(new LoadCommand("eact_" + m_eveEventAreaData.openingAssetName, m_eveEventAreaData.openingAssetVer));

        if (commandList.Count <= 0)
        {
            if (onEnd != null)
                onEnd();
            return;
        }

        EL_Singleton<ResourceManager>.GetInstance().Load(commandList,
           (Dictionary<string, ResourceHolder> loadedResourceList) => {
               // Playback runs as a coroutine because it has to wait across frames for fades and
               // the animation.
               StartCoroutine(PlayOpeningEffect(loadedResourceList, onEnd));
           });
    }

    private IEnumerator PlayOpeningEffect(Dictionary<string, ResourceHolder> loadedResourceList, Action onEnd)
    {
        // Same key as the one requested, so the loaded resource can be found in the result.
        string assetName = "eact_" + m_eveEventAreaData.openingAssetName;

        // When the load returned nothing usable, onEnd runs without any fade or animation.
        if (loadedResourceList == null ||
            loadedResourceList.Count <= 0 ||
            !loadedResourceList.ContainsKey(assetName))
        {
            if (onEnd != null)
            {
                onEnd();
            }
            yield break;
        }
	
	// Single flag reused for each wait below; each completion callback sets it to false, and the
	// loop yields one frame at a time until that happens.
	bool isWait = true;

        // Fades out only when the master fader is not already faded, waiting first for any fade in
        // progress so that two fades do not overlap.
        if(!EL_Singleton<FaderManager>.I.isFade(FaderManager.TYPE.MASTER))
        {
	    while (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
	    {
		yield return null;
	    }

	    isWait = true;
	    EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASTER, 1.0f, Color.black, () =>
	    {
		isWait = false;
	    });

	    while (isWait)
	    {
		yield return null;
	    }
	}

	// The BGM index is saved before stopping so that the same track can be restarted once the
	// effect ends.
	int lastBgmIndex = EL_Singleton<SoundManager>.GetInstance().LastBgmIndex;

	EL_Singleton<SoundManager>.GetInstance().StopBGM();

	GameObject bundleObj = (GameObject)UnityEngine.Object.Instantiate(loadedResourceList[assetName].Resource);
        Transform trans = bundleObj.transform;
        // The effect instance is placed at z -4000.
        trans.position = new Vector3(0, 0, -4000f);
        AnimationBundleController bundleCtrl = null;
        // Searches inactive children too; only the first Animator found gets an
        // AnimationBundleController, and with no Animator the code goes straight to cleanup.
        Animator[] animatorList = bundleObj.GetComponentsInChildren<Animator>(true);
        if (animatorList != null && animatorList.Length > 0)
        {
            var anim = animatorList[0];
            bundleCtrl = anim.gameObject.AddComponent<AnimationBundleController>();
        }
        if (bundleCtrl != null)
        {
            bundleCtrl.gameObject.SetActive(true);

	    isWait = true;
	    bundleCtrl.Play(() =>
	    {
		isWait = false;
	    });
	    
	    while (isWait)
	    {
		yield return null;
	    }
	}

        // アセットのリソースを解放
	if (loadedResourceList != null)
	{
	    // Holders are disposed after playback but before the instance is destroyed.
	    foreach (var holder in loadedResourceList.Values)
	    {
		if (holder != null)
		{
		    holder.Dispose();
		}
	    }
	    loadedResourceList.Clear();
	    loadedResourceList = null;
	}

	GameObject.Destroy(bundleObj);

        EL_Singleton<SoundManager>.GetInstance().PlayBgm((SoundManager.BGM)lastBgmIndex);

	isWait = true;

        // The fade-in runs in every path that reaches here, including when no fade-out was started
        // above.
        EL_Singleton<FaderManager>.GetInstance().FadeIn(FaderManager.TYPE.MASTER, 1.0f, Color.black, () =>
        {
	    isWait = false;
        });

	while (isWait)
        {
	    yield return null;
	}
	
	if (onEnd != null)
        {
            // Clears the opening asset name on the GameManager's current area data, so a later
            // SetStageData reading that data finds no opening asset; this happens only when onEnd
            // is not null.
            AreaData tmpAreaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();
            if (tmpAreaData != null &&
                    tmpAreaData.eveEventData != null)
            {
                tmpAreaData.eveEventData.openingAssetName = string.Empty;
            }
            onEnd();
        }
    }

    public override void InvokeStage(int index)
    {
      // Stored before the busy check so that CheckLCLShortImgAction can use it later.
      m_stageIndex = index;

      //通信が起こる可能性がある処理中は帰る
      if (isInProgress)
	return;
      
      // Locks input and shows the cover until the image check or the dialog decision is finished.
      isInProgress = true;
      m_coverObj.SetActive(true);

      //未開放のEveステージは開放ダイアログを表示
      if (StageDataArray[index].eveEventStageData != null && StageDataArray[index].questNew)
      {
	// New stages with event state 1 or 2 open the locked dialog and release the lock at once;
	// anything after that is driven by the dialog.
	if (StageDataArray[index].eveEventStageData.state == 1 ||
	    StageDataArray[index].eveEventStageData.state == 2)
	{
	  OpenLockedDialog(m_stageIndex);
	  
	  isInProgress = false;
	  m_coverObj.SetActive(false);
	  return;
	}
      }

      // Any other stage first makes sure every item's quest image is cached;
      // CheckLCLShortImgAction then unlocks and enters the stage through the base class.
      checkLCLShortImg(CheckLCLShortImgAction);
    }

    /// <summary>
    /// checkLCLShortImg完了時の処理.
    /// ロックを解除して基底のInvokeStageを呼ぶ.
    /// </summary>
    private void CheckLCLShortImgAction()
    {
      isInProgress = false;
      m_coverObj.SetActive(false);
      base.InvokeStage (m_stageIndex);
    }
    
    private void OpenLockedDialog(int index)
    {
        // Creates an EVENecessities dialog for the stage; the unlock effect and the unlocked
        // callback are attached only when every item is collected, the state is 2 and the unlock
        // effect has already loaded, otherwise the dialog opens without them.
        if (StageDataArray[index].eveEventStageData.state == 1 ||
            StageDataArray[index].eveEventStageData.state == 2)
        {
            UnityEngine.Object obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/EVE/EVENecessities"));
            GameObject confirmObj = obj as GameObject;
            confirmObj.transform.parent = m_uiRoot.transform;
            confirmObj.transform.localPosition = new Vector3(0f, 0f, -100f);
            var comp = confirmObj.GetComponent<EVENecessities>();
            comp.Initialize(StageDataArray[index]);
            if (comp.IsCollectedAllItems() &&
                StageDataArray[index].eveEventStageData.state == 2)
            {
                string tmpEffectKey = "eact_" + m_eveEventAreaData.unlockAssetName;
                if (m_UnlockEffHolderDict.ContainsKey(tmpEffectKey))
                {
                    comp.SetUnlockEffectRes(m_UnlockEffHolderDict[tmpEffectKey].Resource);
                    comp.SetOnUnlocked(() =>
                    {
                        // After unlocking, the same image check runs and then the base InvokeStage
                        // is called with m_stageIndex.
                        checkLCLShortImg(CheckLCLShortImgAction);
                    });
                }
            }
            comp.Open();
        }
    }

    /// <summary>
    /// LCLの素材のリソースのダウンロード.
    /// </summary>
    private void DownLoadLCLAsset(Action onEnd)
    {
        // An empty item list returns without calling onEnd.
        if (m_eveEventAreaData.eveList == null || m_eveEventAreaData.eveList.Count <= 0)
        {
            return;
        }

        List<LoadCommand> commandList = new List<LoadCommand>();
        foreach (EVELCLItemData item in m_eveEventAreaData.eveList)
        {
            // Every item needs a non-empty asset name and a positive version; the first item that
            // fails stops the method before anything is loaded and releases the lock without
            // calling onEnd. For example, with three items where the second has version 0, no load
            // is started.
            if (string.IsNullOrEmpty(item.eveAssets))
            {
                isInProgress = false;
                m_coverObj.SetActive(false);
                return;
            }

            string assetName = item.eveAssets;
            int assetVer = item.eveAssetsVer;
            if (assetVer <= 0)
            {
                isInProgress = false;
                m_coverObj.SetActive(false);
                return;
            }
            commandList.Add(new LoadCommand(assetName, assetVer));
        }

        if (commandList.Count <= 0)
        {
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        EL_Singleton<ResourceManager>.GetInstance().Load(commandList,
            (Dictionary<string, ResourceHolder> loadedResourceList) =>
            {
                // A partial result counts as a failure: for example, 3 commands with 2 holders
                // returned opens the retry-or-finish dialog, and a retry downloads all items
                // again.
                if (loadedResourceList.Count < commandList.Count)
                {
                    EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                        DialogManager.DialogMode.RETRY_OR_FINISH,
                        -20000,
                        (int _result) =>
                        {
                            if (_result == 0)
                            {
                                // main title シーン復旧
                                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                            }
                            else
                            {
                                // ダウンロードのはじめまで戻る
                                DownLoadLCLAsset(onEnd);
                                return;
                            }
                        }, 0);

                    return;
                }

                // The cache is replaced as a whole, so isLCLAssetDownloaded afterwards sees
                // exactly the assets from this load.
                m_EVEAssetDict = loadedResourceList;

                if (onEnd != null)
                {
                    onEnd();
                }
            });
    }

    /// <summary>
    /// 충전 타이밍때 적용되는 로딩 이펙트 프리팹을 다운받아 관리.
    /// </summary>
    private void DownloadLoadingEffect(Action onEnd)
    {
        if (m_eveEventAreaData == null)
        {
            return;
        }

        // With no loading asset name or a non-positive version, nothing is downloaded and the
        // chain moves on right away.
        if (string.IsNullOrEmpty(m_eveEventAreaData.loadingAsset) || m_eveEventAreaData.loadingAssetVer <= 0)
        {
            // 다운로드가 필요없다고 판단하여 즉시 진행.
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        List<LoadCommand> commandList = new List<LoadCommand>();
        commandList.Add(new LoadCommand("eact_" + m_eveEventAreaData.loadingAsset, m_eveEventAreaData.loadingAssetVer));

        if (commandList.Count <= 0)
        {
            // 다운로드 항목이 없다고 판단하여 즉시 진행.
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        EL_Singleton<ResourceManager>.GetInstance().Load(commandList,
           (Dictionary<string, ResourceHolder> loadedResourceList) =>
           {
               // onEnd runs before the effect object is created, so Init finishes without waiting
               // for it.
               m_LoadingEffectDict = loadedResourceList;
               if (onEnd != null)
               {
                   // 리소스 다운로드가 끝나는 타이밍과 무관하게 진행.
                   onEnd();
               }

               string tmpEffectKey = "eact_" + m_eveEventAreaData.loadingAsset;
               if (m_LoadingEffectDict.ContainsKey(tmpEffectKey))
               {
                   // The effect is instantiated only when a FaderManager exists and has no event
                   // loading object yet; it marks the event area type as EVE and hands over the
                   // instance.
                   if (EL_Singleton<FaderManager>.IsValid())
                   {
                       FaderManager faderManager = EL_Singleton<FaderManager>.GetInstance();
                       // EVE Event用ローディングエフェクト生成
                       if (faderManager.GetEventLoading() == null)
                       {
                           GameObject eventLoadingObj = UnityEngine.Object.Instantiate(m_LoadingEffectDict[tmpEffectKey].Resource) as GameObject;
                           faderManager.SetSupportEventAreaType(Consts.EVENT_AREA_TYPE.EVE);
                           faderManager.SetEventLoadingExtensionObj(eventLoadingObj);
                       }
                   }

                   // アセットのリソースを解放
                   if (loadedResourceList != null)
                   {
                       // The holders are disposed and the dictionary cleared; setting the local to
                       // null does not affect m_LoadingEffectDict, which still refers to the same,
                       // now empty, dictionary.
                       foreach (var holder in loadedResourceList.Values)
                       {
                           if (holder != null)
                           {
                               holder.Dispose();
                           }
                       }
                       loadedResourceList.Clear();
                       loadedResourceList = null;
                   }
               }
           });
    }
    #endregion

    protected override void OnImagesByPathComplete(int result, Texture2D[] textureArray)
    {
        base.OnImagesByPathComplete(result, textureArray);
    }

    private void OnPressedEVEEventButton(EX2D_Button button)
    {
        // Ignored while any network request is running or another chain holds the lock.
        if (NetworkRequestManager.GetInstance().isConnecting() || isInProgress)
        {
            return;
        }

        isInProgress = true;
        m_coverObj.SetActive(true);

        // Requests the list for the current user; OnGetItemList continues the chain.
        NetworkRequestManager.GetInstance().RequestEVEInfoList(
            AbstractNetworkAction.userId,
            OnGetItemList);
    }

    private void OnGetItemList(int result, EVEListData data)
    {
        // リクエストで問題がでた場合、ダイアログ表示
        if (result < 0)
        {
            // A negative result shows the retry-or-finish dialog; the lock is released before the
            // choice is acted on, and a retry sends the same request with the same callback.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.DialogMode.RETRY_OR_FINISH,
                result,
                (int _result) => {
                    isInProgress = false;
                    m_coverObj.SetActive(false);
                    if (_result == 0)
                    {
                        // main title シーン復旧
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        // リトライ（初めから）
                        NetworkRequestManager.GetInstance().RequestEVEInfoList(AbstractNetworkAction.userId, OnGetItemList);
                    }
                }, 0);

            return;
        }

        // Stores the list, because checkLCLListResource reads its cards and other images.
        m_eveListData = data;

        CheckResource();
    }

    /// <summary>
    /// LCL用小サイズイメージをチェック.
    /// </summary>
    private void checkLCLShortImg(Action onEnd)
    {
        // Locks input while the per-item quest images are checked.
        isInProgress = true;
        m_coverObj.SetActive(true);

        // With no items there is nothing to check, so onEnd runs at once.
        if(m_EveItemDataList == null ||
                m_EveItemDataList.Count <= 0)
        {
            isInProgress = false;
            m_coverObj.SetActive(false);
            if(onEnd != null)
            {
                onEnd();
            }
            return;
        }

        List<string> imageList = new List<string>();

        foreach(EVELCLItemData lclItemData in m_EveItemDataList)
        {
            // One quest image path per item.
            imageList.Add(lclItemData.GetQuestLCLImagePath());
        }

        if(imageList == null ||
                imageList.Count <= 0)
        {
            return;
        }

        // キャッシュに保存されている画像であるか確認
        foreach(string textureUrl in imageList)
        {
            // A single missing image triggers a request for the whole list; onEnd becomes the
            // download callback and the lock is released right away instead of when the download
            // finishes.
            if(!TextureIsDownloaded(textureUrl))
            {
                // ダウンロードされていないイメージがあったら、ダウンロード開始。
                // ダウンロード完了時にonEndを実行。
                ImageDownloadRequest(imageList, onEnd);
                isInProgress = false;
                m_coverObj.SetActive(false);
                return;
            }
        }

        // イメージ準備完了。
        if(onEnd != null)
        {
            isInProgress = false;
            m_coverObj.SetActive(false);
            onEnd();
        }
    }
    // チェック開始
    private void CheckResource()
    {
        // checkLCLListResource returns false after starting a download whose completion calls
        // CheckResource again, so this repeats until every image and asset is cached; it also
        // returns false for an empty item list, in which case nothing further happens.
        if (!checkLCLListResource())
        {
            return;
        }

        // 使用リソースはすべてダウンロード完了。
        // LCL一覧表示ポップアップ表示開始
        DisplayLCLAndItemList();
    }

    // ルート一覧表示
    private void DisplayLCLAndItemList()
    {
        // Only the cover is hidden here; isInProgress stays set until OnHoldDialogClosed, so stage
        // taps and the back button stay blocked while the popup is open.
        m_coverObj.SetActive(false);

        // スキップボタンの非表示
        TalkUiActive(false);

        // Hold表示のため、カメラを移動
        m_UICamera.transform.localPosition = new Vector3(m_CurrentPos.x, m_CurrentPos.y, -1000);
        //表示
        UnityEngine.Object obj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/EVE/HoldLIConfirm"));
        GameObject confirmObj = obj as GameObject;
        confirmObj.transform.parent = m_uiRoot.transform;
        confirmObj.transform.localPosition = new Vector3(0f, 0f, 100f);
        var comp = confirmObj.GetComponent<HoldLIConfirm>();
        comp.Initialize(OnHoldDialogClosed);
    }

    /// <summary>
    /// Passed to HoldLIConfirm as its close callback; it undoes the UI, camera and lock changes
    /// made by DisplayLCLAndItemList and OnPressedEVEEventButton.
    /// </summary>
    public void OnHoldDialogClosed()
    {
        // バックボタンの活性化
        TalkUiActive(true);
        // 編集ボタンの活性化
        SetAreaModeButtonActive(true);
        // カメラを戻す
        m_UICamera.transform.localPosition = m_CurrentPos;
        
        isInProgress = false;
        m_coverObj.SetActive(false);
    }

    /// <summary>
    /// イメージのチェック.
    /// ダウンロードがされていないならダウンロードを行う.
    /// </summary>
    /// <returns>ダウンロードしていたらtrue</returns>
    private bool checkLCLListResource()
    {
        // Returns false without any download when there are no items.
        if (m_EveItemDataList == null ||
                m_EveItemDataList.Count <= 0)
        {
            return false;
        }

        List<string> imageList = new List<string>();
        List<string> assetList = new List<string>();
        foreach (EVELCLItemData lclItemData in m_EveItemDataList)
        {
            // Collects the list images and one asset path per item, then the small images of the
            // server's cards and its other images.
            imageList.AddRange(lclItemData.GetLCLListImagePathList());
            assetList.Add(lclItemData.GetAssetPathList());
        }

        if (imageList == null ||
                imageList.Count <= 0)
        {
            return false;
        }
        // Dereferences m_eveListData, so this relies on OnGetItemList having stored a response.
        foreach (EVEEventConditionCardData cardData in m_eveListData.eveItem)
        {
            imageList.Add(cardData.smallImg);
        }
        imageList.AddRange(m_eveListData.GetListOtherImg());

        // キャッシュに保存されている画像であるか確認
        foreach (string textureUrl in imageList)
        {
            // Images are checked first; assets are only checked once every image is cached. For
            // example, with all images cached but one asset missing, DownLoadLCLAsset runs, and on
            // success CheckResource reruns and this returns true.
            if (!TextureIsDownloaded(textureUrl))
            {
                // ダウンロードされていないイメージがあったら、ダウンロード開始。
                // ダウンロード完了時はチェック最初からまた開始。
                ImageDownloadRequest(imageList, CheckResource);

                return false;
            }
        }

        foreach(string asset in assetList)
        {
            if(!isLCLAssetDownloaded(asset))
            {
                DownLoadLCLAsset(CheckResource);
                return false;
            }
        }

        // イメージ準備完了。
        return true;
    }

    protected override void OnDestroy()
    {
        // The camera is restored before the base teardown, then each holder dictionary is
        // disposed, cleared and set to null.
        if(m_UICamera != null)
        {
            m_UICamera.transform.localPosition = m_CurrentPos;
        }
        base.OnDestroy();

        if(m_UnlockEffHolderDict != null)
        {
            foreach(ResourceHolder holder in m_UnlockEffHolderDict.Values)
            {
                if(holder != null)
                {
                    holder.Dispose();
                }
            }
            m_UnlockEffHolderDict.Clear();
            m_UnlockEffHolderDict = null;
        }

        if(m_LoadingEffectDict != null)
        {
            foreach(ResourceHolder holder in m_LoadingEffectDict.Values)
            {
                if(holder != null)
                {
                    holder.Dispose();
                }
            }
            m_LoadingEffectDict.Clear();
            m_LoadingEffectDict = null;
        }

        if(m_EVEAssetDict != null)
        {
            foreach(ResourceHolder holder in m_EVEAssetDict.Values)
            {
                if(holder != null)
                {
                    holder.Dispose();
                }
            }
            m_EVEAssetDict.Clear();
            m_EVEAssetDict = null;
        }
    }

    #region NetworkAction

    public void OnSetEveSkill(int result, List<EVELCLItemData> eveLCLItemData)
    {
    }

    /// <summary>
    /// Scans items in list order and returns the first one whose supportLeaderCardIDs contains
    /// cardID, or null when none does.
    /// </summary>
    public EVELCLItemData GetSupportEVELCLItemData(int cardID)
    {
        foreach(EVELCLItemData itemData in m_EveItemDataList)
        {
            foreach(int supportID in itemData.supportLeaderCardIDs)
            {
                if(supportID == cardID)
                {
                    return itemData;
                }
            }
        }
        return null;
    }

    #endregion

    protected override void OnBackButton(EX2D_Button button)
    {
        // Back is ignored while a request is running or a chain holds the lock, so the area cannot
        // be left in the middle of a download or while the popup is open.
        if (NetworkRequestManager.GetInstance().isConnecting())
        {
            return;
        }
        // 작업 중이라면 작업 끝난 후 나가기.
        if (isInProgress)
        {
            return;
        }
        base.OnBackButton(button);
    }
}
