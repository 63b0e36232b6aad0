/*
 * Runs the card mix screen and the evolve flow that follows it, as chains of asynchronous
 * callbacks. Enter loads card data and then builds the window. RequestMixData sends the base and
 * material cards to the server; on success the card lists are updated, user status is refreshed,
 * middle images are loaded and a mix animation is spawned, and OnCompleteMixAnimation hands
 * control back to the caller. RequestEvolve and RequestBulkEvolve store their inputs in public
 * fields, then run OnFinishEvolve, OnSuccessEvol, OnPullUserStatus, DownloadRequireImages and
 * OnCompleteBulkEvolImageDL in that order, and ReleaseMixAfetrEvolData clears that state. When a
 * network step fails, the error dialog either retries that step or switches to the FATAL scene,
 * and many public members forward to m_window, so they need Enter to have built the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class MixCardScene : EL_Singleton<MixCardScene>
{
    /// <summary>
    /// Stored by Enter and run by Exit, then set to null so a second Exit does not call the caller
    /// again.
    /// </summary>
    System.Action m_onExit;
    /// <summary>
    /// Carries the awake skill level change reported by the last mix; OnMixDataComplete builds it
    /// from the server reply and GetAwakeLevelUpInfo returns it.
    /// </summary>
    public class AwakeLevelUpInfo
    {
        public bool isAwakeSkillUp;
        public int oldAwakeSkillLevel;
        public int newAwakeSkillLevel;

        public AwakeLevelUpInfo(bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel)
        {
            this.isAwakeSkillUp = isAwakeSkillUp;
            this.oldAwakeSkillLevel = oldAwakeSkillLevel;
            this.newAwakeSkillLevel = newAwakeSkillLevel;
        }
    }

    /// <summary>
    /// Holds the plus status and plus limit values from before and after the last mix, as reported
    /// by the server in OnMixDataComplete.
    /// </summary>
    public class PlusStatusResultInfo
    {
        public int oldPlusStatus;
        public int newPlusStatus;
        public int oldPlusLimit;
        public int newPlusLimit;

        public PlusStatusResultInfo(int oldPlusStatus, int newPlusStatus, int oldPlusLimit, int newPlusLimit)
        {
            this.oldPlusStatus = oldPlusStatus;
            this.newPlusStatus = newPlusStatus;
            this.oldPlusLimit = oldPlusLimit;
            this.newPlusLimit = newPlusLimit;
        }

        /// <summary>
        /// Strictly greater only: old 3 and new 5 gives true, while old 5 and new 5 gives false.
        /// </summary>
        public bool IsPlusStatusUp()
        {
            return newPlusStatus > oldPlusStatus;
        }

        public bool IsPlusLimitUp()
        {
            return newPlusLimit > oldPlusLimit;
        }
    }


    /// <summary>
    /// Looks up the EditCardManager singleton on every access instead of caching it.
    /// </summary>
    private EditCardManager Manager
    {
        get
        {
            return EL_Singleton<EditCardManager>.GetInstance();
        }
    }
    /// <summary>
    /// Created in SetupEditWindow and destroyed and set to null in Exit; every method here that
    /// forwards to it throws if it is called outside that span.
    /// </summary>
    MixCardWindow m_window;

    protected override void Initialize()
    {
    }

    public void Refresh()
    {
        m_window.Refresh();
    }

    public void DisableSubmitButton()
    {
        m_window.SubmitButtonEnable(false);
    }
    #region 遷移

    /// <summary>
    /// Card info is always requested first. When the material box status is above zero, the
    /// material box cards are loaded too before prepareEnter runs, so the window is never built
    /// before its data exists.
    /// </summary>
    public void Enter(System.Action onExit)
    {
        m_onExit = onExit;

        Manager.RequestCardInfo(
            () =>
            {
                if (EL_Singleton<PlayersStatus>.GetInstance().getMaterialBoxStatus() > 0)
                {
                    EL_Singleton<EditCardManager>.GetInstance().RequestMaterialBoxCardInfoFromCardInventory(false,
                        prepareEnter
                        ,true
                        ,false
                        );
                }
                else
                {
                    prepareEnter();

                }
            },
            true
        );
    }

    /// <summary>
    /// The window is set up before the top menu and the category window are destroyed, then the
    /// screen fades in and small images near the current inventory page are requested with an empty
    /// callback.
    /// </summary>
    private void prepareEnter()
    {
        SetupEditWindow();

        EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
        Manager.DestoryCategoryWindow();

        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
        EL_Singleton<EditCardManager>.GetInstance().
            RequestImageSmallNearCurrentInventoryPage(
                () => { }, true, null);
    }




    private void SetupEditWindow()
    {
        // Loads the window prefab from Resources; if the asset is not a GameObject, the cast
        // yields null and GetComponent throws.
        m_window = (Instantiate(Resources.Load("Prefabs/EditCard/Mix/MixCardWindow")) as GameObject).GetComponent<MixCardWindow>();
        m_window.transform.parent = Manager.transform;
        m_window.transform.localPosition = new Vector3(0, 0, -100);
        // Passing Exit lets the window close the screen through the same teardown path that
        // callers use.
        m_window.Initialize(Exit);
    }

    public void Exit()
    {
        // The card list data is refreshed before the window is destroyed and before the caller's
        // exit callback runs.
        EL_Singleton<EditCardManager>.GetInstance().RefreshCardListData();

        Destroy(m_window.gameObject);
        m_window = null;

        if (m_onExit != null)
        {
            m_onExit();
            m_onExit = null;
        }

    }
    #endregion

    #region 処理系

    /// <summary>
    /// A cost equal to the player's money counts as payable: a cost of 500 with 500 money gives
    /// true.
    /// </summary>
    public bool IsPayableCostMoney(int totalCost)
    {
        return totalCost <= EL_Singleton<PlayersStatus>.GetInstance().Money;
    }

    public int CalcTotalCost(EditCardInfo baseInfo,int materialCount)
    {
        return Utils.MixCardCalcRequireMoney(baseInfo, materialCount);
    }

    /// <summary>
    /// Each material adds finalAttrCompoExp when its type matches the base type and finalCompoExp
    /// otherwise. The float sum is rounded up: 10.2 plus 5.5 is 15.7, which returns 16. A null base
    /// returns 0, but a null materials array throws.
    /// </summary>
    public int CalcExp(EditCardInfo baseInfo, EditCardInfo[] materials)
    {
        if (baseInfo == null) return 0;

        float result = 0;
        foreach(EditCardInfo info in materials)
        {
            if (info.type == baseInfo.type)
                result += info.finalAttrCompoExp;
            else
                result += info.finalCompoExp;

        }

        return Mathf.CeilToInt(result);
    }

    public bool IsSelectBaseStep()
    {
        return m_window.IsSelectBaseStep();
    }

    public bool CanMixBreakMana(EditCardInfo _info)
    {
        return m_window.CanMixBreakMana(_info);
    }

    /// <summary>
    /// Only one leader image request is held at a time; a second call before completion overwrites
    /// both the info and the callback.
    /// </summary>
    EditCardInfo m_leaderInfo;
    System.Action<EditCardInfo> m_onCompleteLeaderMiddleImage;

    public void RequestLeaderMiddleImage(EditCardInfo info, System.Action<EditCardInfo> onComplete)
    {
        m_leaderInfo = info;
        m_onCompleteLeaderMiddleImage = onComplete;
        EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddle(new EditCardInfo[] { m_leaderInfo }, OnCompleteLeaderMiddleImage);
    }

    /// <summary>
    /// Frees atlases with no references and unloads unused assets before the caller gets the leader
    /// info back.
    /// </summary>
    private void OnCompleteLeaderMiddleImage()
    {
        AtlasBundleManager atlasMgr = EL_Singleton<AtlasBundleManager>.GetInstance();


        if (atlasMgr != null)
        {
            atlasMgr.DestroyAtlasTextureHavingNoReferenceCount();
        }

        Resources.UnloadUnusedAssets();

        m_onCompleteLeaderMiddleImage(m_leaderInfo);
    }

    /// <summary>
    /// Index 0 is the base card and the rest are materials. RequestMixData sets it, and
    /// RequestBulkEvolve sets it to null.
    /// </summary>
    EditCardInfo[] m_infosBuff = null;

    /// <summary>
    /// While the buffer is null (for example after RequestBulkEvolve) every index returns
    /// baseCardInfo. Otherwise an index past the end returns null and a negative index throws.
    /// </summary>
    public EditCardInfo GetInfoByIndex(int num)
    {
        if (m_infosBuff == null)
        {
            return baseCardInfo;
        }
        else
        {
            if (num >= m_infosBuff.Length)
                return null;

            return m_infosBuff[num];
        }
    }

    /// <summary>
    /// Throws while m_infosBuff is null, so it must only be called after RequestMixData.
    /// </summary>
    public int GetMixCount()
    {
        return m_infosBuff.Length;
    }

    public EditCardInfo GetBeforeMixBase()
    {
        return m_infosBuff[0];
    }

    public EditCardInfo[] GetMixInfo()
    {
        return m_infosBuff;
    }

    EditCardInfo m_mixedInfo;
    ArrayList m_afterLevelData;
    AwakeLevelUpInfo m_awakeLevelUpInfo;
    public PlusStatusResultInfo PlusStatusResult { get; private set; }
    public CardCompoAction.ComposedExAwakeData ExAwakeData { get; private set; }

    public EditCardInfo GetAfterMixBase()
    {
        return m_mixedInfo;
    }

    public ArrayList GetAfterLevelData()
    {
        return m_afterLevelData;
    }

    public AwakeLevelUpInfo GetAwakeLevelUpInfo()
    {
        return m_awakeLevelUpInfo;
    }

    System.Action m_onCompleteRequestMixData;
    System.Action m_onErrorByVersion;

    /// <summary>
    /// The arguments are kept in fields because OnMixDataError retries with them and
    /// OnRequestMixImage passes them on to the image step.
    /// </summary>
    public void RequestMixData(EditCardInfo[] infos, System.Action onComplete, System.Action onErrorByVersion = null)
    {
        m_infosBuff = infos;
        m_onCompleteRequestMixData = onComplete;
        m_onErrorByVersion = onErrorByVersion;

        ArrayList simpleCardIds = new ArrayList();
        ArrayList cardIds = new ArrayList();
        ArrayList counts = new ArrayList();
        ArrayList holdCounts = new ArrayList();
        List<EditCardInfo> tempList = new List<EditCardInfo>();

        // Skip(1) leaves out the base card, whose id is sent separately as the first argument of
        // the request.
        foreach (EditCardInfo ec in m_infosBuff.Skip(1))
        {
            // Material box entries are sent once per distinct entry (tested with Contains on
            // tempList) along with their card ID, selected count and held count. Ordinary cards
            // send only their id, so repeats of them are all sent.
            if (ec.isMaterialBoxCard)
            {
                if (!tempList.Contains(ec))
                {
                    tempList.Add(ec);
                    cardIds.Add(ec.cardID);
                    counts.Add(ec.selectCount);
                    holdCounts.Add(ec.materiaCardHoldCount);
                }
            }
            else
            {
                simpleCardIds.Add(ec.id);
            }
        }

        NetworkRequestManager.GetInstance().
            requestCardCompo(m_infosBuff[0].id,
                simpleCardIds, cardIds, counts, holdCounts,
                OnMixDataComplete, OnMixDataError);
    }

    /// <summary>
    /// Result -9 opens a yes/no update dialog. OK launches the app's market page, and either answer
    /// then runs the version-error callback once. Any other result opens a network error dialog
    /// where cancel goes to the FATAL scene and the other answer retries.
    /// </summary>
    void OnMixDataError(int result)
    {
        if (result == -9)
        {
            // The dialog prefab is instantiated before the DialogManager calls that configure it.
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("RECOMMEND_UPDATE_VERSION"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) =>
            {
                //google pay版ダウンロード誘導ダイアログバグ対応
                if (_result == DialogManager.RESULT_OK)
                {
                    Native.launchMyselfMarket();
                }
                if (m_onErrorByVersion != null)
                {
                    m_onErrorByVersion();
                    m_onErrorByVersion = null;
                }
            });

        }
        else
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result,
                (int r) =>
                {
                    if (r == DialogManager.RESULT_CANCEL)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        // The retry passes null for the version-error callback, so after a retry
                        // m_onErrorByVersion is null and a later -9 result runs no callback.
                        RequestMixData(m_infosBuff, m_onCompleteRequestMixData, null);
                    }
                }
                );
        }
    }

    /// <summary>
    /// Goes to the error path on a negative result, and also on a non-negative result with missing
    /// card data.
    /// </summary>
    void OnMixDataComplete(int result, ComposedCardData mixed, ArrayList userCardDataList, ArrayList levelUpInfoDataArray, bool isAwakeSkillUp, int oldAwakeSkillLevel, int newAwakeSkillLevel, int oldPlusLimit, int newPlusLimit, int oldPlusStatus, int newPlusStatus,
        CardCompoAction.ComposedExAwakeData exAwakeData)
    {
        if (result < 0 || mixed == null || userCardDataList == null)
        {
            OnMixDataError(result);
        }
        else
        {
            // The card IDs of the base and all materials are collected here and passed as the ID
            // array of the small image request at the end of this chain.
            List<int> noReleaseCardIds = new List<int>();

            if (m_infosBuff != null && m_infosBuff.Length > 0)
            {
                foreach (EditCardInfo ec in m_infosBuff)
                {
                    noReleaseCardIds.Add(ec.cardID);
                }
            }

            ArrayList _userCardDataList = userCardDataList;

            // None of the card list updates happen until the tutorial step request calls back.
            EL_Singleton<EditCardTutorialManager>.GetInstance().TryRequestDoneMixTutorialStep(() =>
            {
                m_mixedInfo = new EditCardInfo(mixed);

                if (m_infosBuff != null && m_infosBuff.Count() > 0)
                {
                    // The materials are removed first, then the server's user card list replaces
                    // the matching infos, and only then is the displayed list refreshed, so the
                    // display shows the state after the mix.
                    EditCardInfo[] materials = m_infosBuff.Skip(1).ToArray();

                    EL_Singleton<EditCardManager>.GetInstance().
                        RemoveCardInfosFromInfoArray(materials);

                    EL_Singleton<EditCardManager>.GetInstance().ReplaceCardInfos(_userCardDataList);
                    EL_Singleton<EditCardManager>.GetInstance().RefreshNowDisplayCardList();
                }

                // The results are stored before the image and status requests, so the getters
                // already hold them when the mix animation runs.
                m_afterLevelData = levelUpInfoDataArray;
                m_awakeLevelUpInfo = new AwakeLevelUpInfo(isAwakeSkillUp, oldAwakeSkillLevel, newAwakeSkillLevel);
                PlusStatusResult = new PlusStatusResultInfo(oldPlusStatus, newPlusStatus, oldPlusLimit, newPlusLimit);
                ExAwakeData = exAwakeData;

                EL_Singleton<EditCardManager>.GetInstance().
                    RequestImageSmallNearCurrentInventoryPage(
                    () =>
                    {
                        PlayersStatus plStatus = EL_Singleton<PlayersStatus>.GetInstance();
                        // The user status request continues the chain through OnRequestMixImage.
                        // The deck card update is started right after it and does not wait for it.
                        plStatus.NetworkRequest_UserStatusData(OnRequestMixImage);
                        EL_Singleton<GameManager>.GetInstance().UpdateUserMultiDeckCardData(mixed.id);
                    },
                    true,
                    noReleaseCardIds.ToArray());
            });

        }

    }

    /// <summary>
    /// On failure, retry asks for user status again with this same handler. On success, the middle
    /// images of the mixed cards are loaded with the callback given to RequestMixData.
    /// </summary>
    void OnRequestMixImage(int result)
    {
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result,
                (int _result) =>
                {
                    if (_result == DialogManager.RESULT_CANCEL)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        PlayersStatus plStatus = EL_Singleton<PlayersStatus>.GetInstance();
                        plStatus.NetworkRequest_UserStatusData(OnRequestMixImage);
                    }
                }
                );
        }
        else
        {
            RequestMixImage(m_infosBuff, m_onCompleteRequestMixData);
        }
    }

    System.Action m_onCompleteRequestMixImage;

    /// <summary>
    /// A null or empty array calls onComplete at once, which skips the images and the animation.
    /// </summary>
    void RequestMixImage(EditCardInfo[] infos, System.Action onComplete)
    {
        m_onCompleteRequestMixImage = onComplete;
        m_infosBuff = infos;

        if (infos == null || infos.Length == 0)
        {
            onComplete();
            return;
        }


        EditCardManager.ImageRequestEntry[] entrys = new EditCardManager.ImageRequestEntry[m_infosBuff.Length];

        for (int i = 0; i < entrys.Length; i++)
        {
            EditCardInfo info = m_infosBuff[i];

            // Only the base card with rarity 9 or more gets MIDDLE_TRANS_FRAME. A rarity 9
            // material still gets MIDDLE_FRAME, and so does a rarity 8 base.
            bool isHighSize = IsBaseCard(info) && info.rarity >= 9;
            entrys[i] = new EditCardManager.ImageRequestEntry(info,
                isHighSize ? EditCardTextureManager.Size.MIDDLE_TRANS_FRAME : EditCardTextureManager.Size.MIDDLE_FRAME);
        }

        EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddleDetail(entrys, OnCompleteRequestMixImage);
    }

    void OnCompleteRequestMixImage()
    {
        EvolMovInit();
    }

    /// <summary>
    /// Starts the mix presentation: gacha BGM, the animation prefab parented under this object at
    /// zero position and unit scale, the UI camera disabled, and a fade in.
    /// </summary>
    void EvolMovInit()
    {
        EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Gacha, 0, null, 0, false);

        GameObject mix = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/Gousei_mov"));
        mix.transform.parent = transform;
        mix.transform.localPosition = Vector3.zero;
        mix.transform.localScale = Vector3.one;

        EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;

        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
    }

    /// <summary>
    /// Runs the completion callback that RequestMixImage stored, which is the one RequestMixData
    /// received; that callback is not cleared here.
    /// </summary>
    public void OnCompleteMixAnimation()
    {
        m_onCompleteRequestMixImage();
    }

    public bool IsBaseCard(EditCardInfo cardInfo)
    {
        return m_window.IsBaseCard(cardInfo);
    }

    public bool IsBaseCard(UserDeckData userDeckData)
    {
        return m_window.IsBaseCard(userDeckData);
    }

    public bool IsMaterialCard(EditCardInfo cardInfo)
    {
        return m_window.IsMaterialCard(cardInfo);
    }

    public bool IsMaterialCard(UserDeckData userDeckData)
    {
        return m_window.IsMaterialCard(userDeckData);
    }

    public int[] GetNoReleaseCardIds()
    {
        return m_window.GetNoReleaseCardIds();
    }

    public EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
    {
        return m_window.GetSelectdMaterialBoxCardsInfo();
    }

    public EditCardInfo[] GetSelectdCardsInfo()
    {
        return m_window.GetSelectdCardsInfo();
    }

    /// <summary>
    /// Checks the card against the window's current leader cell and candidate awake list, passing
    /// true as the last flag.
    /// </summary>
    public bool CanMixTargetExAwakeCard(EditCardInfo info)
    {
        return m_window.CanMixTargetExAwakeCard(m_window.LeaderCell, info, m_window.GetCandidateAwakeList(), true);
    }

    public void UpdateCurrentBaseCard(EditCardInfo info)
    {
        m_window.UpdateCurrentBaseCard(info);
    }

    public void UpdateCurrentMaterialCells(EditCardInfo info)
    {
        m_window.UpdateCurrentMaterialCells(info);
    }

    #endregion

    #region for進化演出

    /// <summary>
    /// Set to true by both evolve requests and back to false by ReleaseMixAfetrEvolData.
    /// </summary>
    [System.NonSerialized]
    public bool isMixAfterEvol = false;

    [System.NonSerialized]
    public EditCardInfo baseCardInfo;

    /// <summary>
    /// Index 0 gives the base and index n gives materialBuffForEvol[n - 1]. With 3 materials, index
    /// 3 gives element 2 and index 4 gives null. Any index above 0 throws while the material buffer
    /// is null.
    /// </summary>
    public EditCardInfo GetInfoByIndexMixAfter(int index)
    {
        if (index == 0)
        {
            return baseCardInfo;
        }
        else if(index <= materialBuffForEvol.Length)
        {
            return materialBuffForEvol[index - 1];
        }

        return null;
    }

    [System.NonSerialized]
    public EditCardInfo evolCardInfo;

    [System.NonSerialized]
    public Texture2D evolBigTexture;
    [System.NonSerialized]
    public Texture2D evolMiddleTexture;

    [System.NonSerialized]
    public EditCardInfo[] materialBuffForEvol;

    /// <summary>
    /// Both paths are set in OnFinishEvolve and downloaded together in DownloadRequireImages.
    /// </summary>
    private string m_resultBigImagePathBuff;
    private string m_resultMiddleImagePathBuff;

    /// <summary>
    /// Clears both middle frame caches, unlocks and releases the base card's MIDDLE texture,
    /// releases each material's middle cache (skipping null slots), drops the evolve textures and
    /// unloads unused assets so the memory can be reclaimed.
    /// </summary>
    public void ReleaseMixAfetrEvolData()
    {
        isMixAfterEvol = false;

        var textureMan = EL_Singleton<EditCardTextureManager>.GetInstance();
        textureMan.Clear(EditCardTextureManager.Size.MIDDLE_FRAME, true);
        textureMan.Clear(EditCardTextureManager.Size.MIDDLE_TRANS_FRAME, true);

        if (baseCardInfo != null)
        {
            textureMan.ResetReleaseLockCardID(baseCardInfo.cardID);
            textureMan.Release(baseCardInfo.cardID, EditCardTextureManager.Size.MIDDLE);
        }

        baseCardInfo = null;

        evolCardInfo = null;

        evolBigTexture = null;
        evolMiddleTexture = null;

        if (materialBuffForEvol != null)
        {
            var length = materialBuffForEvol.Length;
            for (var i = 0; i < length; i++)
            {
                if (materialBuffForEvol[i] == null)
                {
                    continue;
                }
                materialBuffForEvol[i].ReleaseMiddleTextureCache();
                materialBuffForEvol[i] = null;
            }
            materialBuffForEvol = null;
        }
        Resources.UnloadUnusedAssets();

        m_isBulkEvol = false;
    }

    /// <summary>
    /// Recomputed from the base card in OnFinishEvolve. It chooses the middle image path, which
    /// cards get middle images, whether the high size frame can be used, and which animation
    /// EvolMovInit plays.
    /// </summary>
    private bool m_isAwakeEvo = true;

    NetworkRequestManager.CardEvolveDelegate m_onCompleteEvolveRequest;
    System.Action m_onCompleteImageDL;

    /// <summary>
    /// The fields are set before the request is sent because OnFinishEvolve reads baseCardInfo,
    /// materialBuffForEvol and both callbacks. m_infosBuff is left as it is.
    /// </summary>
    public void RequestEvolve(EditCardInfo baseInfo, EditCardInfo[] materialInfoBuff, int selectCardId, NetworkRequestManager.CardEvolveDelegate onCompleteEvolveRequest, System.Action onCompleteImageDL)
    {
        isMixAfterEvol = true;

        materialBuffForEvol = materialInfoBuff;
        baseCardInfo = baseInfo;
        m_onCompleteEvolveRequest = onCompleteEvolveRequest;
        m_onCompleteImageDL = onCompleteImageDL;

        EL_Singleton<EditCardManager>.I.RequestEvolve(baseInfo, materialBuffForEvol, OnFinishEvolve, selectCardId);
    }

    private bool m_isBulkEvol = false;

    /// <summary>
    /// 一括進化による進化リクエスト
    /// </summary>
    public void RequestBulkEvolve(EditCardInfo baseInfo, CardBulkEvolveRequestMaterialData data
        , NetworkRequestManager.CardEvolveDelegate onCompleteEvolveRequest, System.Action onCompleteImageDL)
    {
        // Clearing the mix buffer makes GetInfoByIndex return baseCardInfo for every index during
        // bulk evolve.
        m_infosBuff = null;

        baseCardInfo = baseInfo;
        isMixAfterEvol = true;

        materialBuffForEvol = data.GetMaterialEditCardInfos();

        m_onCompleteEvolveRequest = onCompleteEvolveRequest;
        m_onCompleteImageDL = onCompleteImageDL;

        m_isBulkEvol = true;

        EL_Singleton<EditCardManager>.I.RequestBulkEvolve(baseCardInfo, materialBuffForEvol, OnFinishEvolve);
    }

    /// <summary>
    /// The caller's evolve callback runs first and only once, whatever the result. Everything after
    /// it reads composed and baseCardInfo, so both must be non-null here.
    /// </summary>
    void OnFinishEvolve(int result, ComposedCardData composed, ArrayList userCardDataList, int addPlace)
    {
        if (m_onCompleteEvolveRequest != null)
        {
            m_onCompleteEvolveRequest(result, composed, userCardDataList, addPlace);
            m_onCompleteEvolveRequest = null;
        }

        m_resultBigImagePathBuff = Cards.GetImagePath(composed.bigImg);

        m_isAwakeEvo = baseCardInfo.IsAwakeEvol();
        EditCardManager editMgr = EL_Singleton<EditCardManager>.GetInstance();

        // An awake evolve always uses the normal middle path. Otherwise a result of rarity 9 or
        // more uses the extra image path, and rarity 8 or less uses the normal one.
        if (m_isAwakeEvo)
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

        List<int> idList = new List<int>();

        if (materialBuffForEvol != null)
        {
            if (materialBuffForEvol.Length != 0)
            {
                foreach (var info in materialBuffForEvol)
                {
                    idList.Add(info.cardID);
                }

                // The material box selection is refreshed only in a single evolve while the
                // material box is the open box type.
                if (editMgr.NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL && m_isBulkEvol == false)
                {
                    editMgr.RefreshMaterialBoxSelectedInfo();
                }

                editMgr.RemoveCardInfosFromInfoArray(materialBuffForEvol, m_isBulkEvol);
            }
        }

        if (baseCardInfo != null)
        {
            idList.Add(baseCardInfo.cardID);
        }

        // With addPlace 1 the server's card list replaces the stored infos. The non-bulk path then
        // also updates deck data and leader textures, while other values go through
        // RefreshMaterialDataAfterEvol instead.
        if (addPlace == 1)
        {
            editMgr.ReplaceCardInfos(userCardDataList);
        }

        editMgr.RefreshNowDisplayCardList();

        EditCardInfo composedInfo;

        // The result card is looked up in whichever list is open, by its id and card ID; the found
        // info (or null) becomes evolCardInfo.
        if (editMgr.IsMaterialBox() == false)
        {
            composedInfo = editMgr.SearchCardInfoByID(composed.id, composed.cardId);
        }
        else
        {
            composedInfo = editMgr.SearchCardInfoFromMaterialBox(composed.id, composed.cardId);
        }

        evolCardInfo = composedInfo;
        // The id is copied into a local before the closures capture it.
        Int64 composedID = composed.id;

        if (m_isBulkEvol == false)
        {
            editMgr.RequestImageSmallNearCurrentInventoryPage(
                () =>
                {
                    if (addPlace == 1)
                    {
                        EL_Singleton<GameManager>.GetInstance().UpdateUserMultiDeckCardData(composedID);
                        EL_Singleton<GameManager>.GetInstance().LoadUserDeckSmallTexturesOfLeaderCards
                            (() =>
                            {
                                EL_Singleton<GameManager>.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
                                OnSuccessEvol();
                            });
                    }
                    else
                    {
                        editMgr.RefreshMaterialDataAfterEvol(composedInfo, OnSuccessEvol);
                    }
                },
                true,
                idList.ToArray());
        }
        else
        {
            // In bulk evolve, the card IDs of the window's currently selected cards are added to
            // the ID list as well.
            EditCardInfo[] materialInfoBuff = GetSelectdCardsInfo();

            for (int i = 0, l = materialInfoBuff.Length; i < l; i++)
            {
                idList.Add(materialInfoBuff[i].cardID);
            }

            editMgr.RequestImageSmallNearCurrentInventoryPage(
                () =>
                {

                    EL_Singleton<GameManager>.GetInstance().UpdateUserMultiDeckCardData(composedID);
                    EL_Singleton<GameManager>.GetInstance().LoadUserDeckSmallTexturesOfLeaderCards
                        (() =>
                        {
                            EL_Singleton<GameManager>.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
                            OnSuccessEvol();
                        });
                },
                true,
                idList.ToArray());
        }
    }

    /// <summary>
    /// 進化リクエストが成功してカードデータも入手して
    /// 全てのカードが揃っている時に呼ばれる
    /// </summary>
    void OnSuccessEvol()
    {
        // Also the retry entry point when the status request fails in OnPullUserStatus.
        EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnPullUserStatus);
    }

    /// <summary>
    /// On failure the dialog offers a retry through OnSuccessEvol or a switch to the FATAL scene.
    /// On success, middle images are requested for the cards shown in the evolve animation, and the
    /// chain then moves on to DownloadRequireImages.
    /// </summary>
    void OnPullUserStatus(int result)
    {
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                                               DialogManager.TYPE_YESNO, result,
                                               (int _result) =>
                                               {
                                                   if (_result == DialogManager.RESULT_CANCEL)
                                                   {
                                                       EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                                                   }
                                                   else
                                                   {
                                                       OnSuccessEvol();
                                                   }
                                               }
                                               );
        }
        else
        {
            EditCardInfo[] infoBuff;

            if (m_isAwakeEvo == false)
            {
                // For a normal evolve the materials come first and the base last: 2 materials give
                // 3 entries with the base at index 2.
                infoBuff = materialBuffForEvol.Concat(new EditCardInfo[] { baseCardInfo }).ToArray();
            }
            else
            {
                infoBuff = new EditCardInfo[] { baseCardInfo };
            }

            EditCardManager.ImageRequestEntry[] entries = new EditCardManager.ImageRequestEntry[infoBuff.Length];

            for (int i = 0; i < entries.Length; i++)
            {
                EditCardInfo info = infoBuff[i];

                bool isHighSize = IsBaseCard(info) && info.rarity >= 9;
                // In an awake evolve the high size frame is never used, even for a base card of
                // rarity 9 or more.
                if (m_isAwakeEvo)
                {
                    isHighSize = false;
                }

                entries[i] = new EditCardManager.ImageRequestEntry(info,
                    isHighSize ? EditCardTextureManager.Size.MIDDLE_TRANS_FRAME : EditCardTextureManager.Size.MIDDLE_FRAME);
            }


            EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddleDetail(entries, DownloadRequireImages);

        }
    }

    /// <summary>
    /// The order sets the index of each texture: the big image at 0 and the middle image at 1, as
    /// OnFinishDownloadRequireImages expects.
    /// </summary>
    void DownloadRequireImages()
    {
        string[] allPath = new string[] { m_resultBigImagePathBuff, m_resultMiddleImagePathBuff };
        NetworkRequestManager.GetInstance().requestImagesByPath(allPath, OnFinishDownloadRequireImages);
    }

    void OnFinishDownloadRequireImages(int result, UnityEngine.Texture2D[] textureArray)
    {
        // Any result below 1 counts as a failure, including 0, while the other handlers here fail
        // only on negative results.
        if (result < 1)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                                                DialogManager.TYPE_YESNO, result,
                                                (int _result) =>
                                                {
                                                    if (_result == DialogManager.RESULT_CANCEL)
                                                    {
                                                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                                                    }
                                                    else
                                                    {
                                                        DownloadRequireImages();
                                                    }
                                                }
                                                );
        }
        else
        {
            // Only the first two textures are kept. If fewer come back, a texture that is missing
            // keeps its earlier value.
            for (int i = 0; i < textureArray.Length; i++)
            {
                Texture2D tex = textureArray[i];
                if (i == 0)
                {
                    evolBigTexture = tex;
                }
                else if (i == 1)
                {
                    evolMiddleTexture = tex;
                }
            }

            OnCompleteBulkEvolRequestMixImage();
        }
    }

    /// <summary>
    /// Only forwards to OnCompleteBulkEvolImageDL; both single and bulk evolve reach it.
    /// </summary>
    void OnCompleteBulkEvolRequestMixImage()
    {
        OnCompleteBulkEvolImageDL();
    }

    /// <summary>
    /// 進化での一括処理＋全ての処理の後で更新する処理を呼ぶ
    /// </summary>
    void OnCompleteBulkEvolImageDL()
    {
        // The caller's image callback runs once, then the leader cell is set up. The evolve
        // animation starts right away with the awake flag under this transform, without waiting
        // for the leader middle image.
        if (m_onCompleteImageDL != null)
        {
            m_onCompleteImageDL();
            m_onCompleteImageDL = null;
        }

        EditCardInfo info = evolCardInfo;

        // A card that can still be mixed stays as the leader once its middle image loads;
        // otherwise the leader cell is emptied. In both cases the material cells are cleared and
        // the window is refreshed.
        if (IsMixableLeaderCard(info))
        {
            RequestLeaderMiddleImage(info, (editCardInfo) =>
            {
                m_window.UpdateCurrentLeaderCell(editCardInfo);
                m_window.ClearMaterialCells();

                Refresh();

            });
        }
        else
        {
            m_window.UpdateCurrentLeaderCell(null);
            m_window.ClearMaterialCells();

            Refresh();
        }

        EL_Singleton<EditCardManager>.I.EvolMovInit(m_isAwakeEvo, this.transform);
    }


    /// <summary>
    /// 現在の状況で合成可能なカードかどうか
    /// </summary>
    bool IsMixableLeaderCard(EditCardInfo info)
    {
        // Returns false only when the card is at max level, its plus status has reached the limit,
        // and it has no awake skills or its awake skill level is at least the skill count. For
        // example, level 50 of 50, plus 99 of 99 and 3 skills at level 3 gives false, but at level
        // 2 it gives true.
        if (info.nowLv == info.maxLv && info.plusStatus >= info.plusStatusLimit)
        {
            if (info.awakeSkills == null || info.awakeSkills.Length <= 0)
            {
                return false;
            }
            else
            {
                if (info.awakeSkills != null && info.awakeSkillLevel >= info.awakeSkills.Length)
                {
                    return false;
                }
            }
        }

        return true;
    }


    #endregion

}
