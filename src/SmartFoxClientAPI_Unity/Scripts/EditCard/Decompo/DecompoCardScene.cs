/*
 * Runs the card-decompose screen: it builds the window, asks the server which cards a chosen card
 * breaks into, and sends the decompose request itself. RequestDecomposeDestination and
 * RequestDecompo each store their card and callback in fields before the network call, so the
 * error dialogs can retry with the same values. A finished decompose removes the base card from
 * the manager and adds the returned cards to the owned list or to the materials. It then reloads
 * small images and refreshes player status before handing the result list to the window. The
 * destination path builds card infos, adds "?" placeholders for random slots, loads images and
 * returns everything through the stored callback.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// m_window exists only from Enter's card-info callback until Exit, so Reflesh,
/// DisableSubmitButton, GetNoReleaseCardIds, UpdateCellsInfo and the decompose handlers need Enter
/// to have completed first.
/// </summary>
public class DecompoCardScene : EL_Singleton<DecompoCardScene>
{
    /*=========================================================================*/
    /* システムメソッド
    /*=========================================================================*/
    #region
    private DecompoCardWindow m_window = null;

    /// <summary>
    /// Set by Enter and run by Exit after the window is destroyed.
    /// </summary>
    private Action m_onExit;
    /// <summary>
    /// Stored so a retry from the error dialog can resend the request with the same callback.
    /// </summary>
    private Action<List<UserDeckData>> m_onCompleteDecompo;
    private Action<EditCardInfo, EditCardInfo[], EditCardInfo[]> m_onCompleteDecompoDst;

    /// <summary>
    /// Destination cards from the last destination request, in the same order as the image paths
    /// requested for them.
    /// </summary>
    private EditCardInfo[] m_equipCardInfos;
    /// <summary>
    /// Placeholder entries for random destinations; null when the server reports a random count of
    /// zero or less.
    /// </summary>
    private EditCardInfo[] m_randomCardInfos;

    /// <summary>
    /// Card sent in the last decompose request; used for retries and removed from the manager once
    /// the decompose succeeds.
    /// </summary>
    private EditCardInfo m_decompoInfoBuffer;
    /// <summary>
    /// Card whose destinations were last requested; passed back to the window and used for its
    /// middle image.
    /// </summary>
    private EditCardInfo m_baseInfoBuff;

    /// <summary>
    /// Rebuilt on each successful decompose, and this same list object is handed to the window's
    /// callback.
    /// </summary>
    private List<UserDeckData> m_decomposedUserDeckDataBuff = new List<UserDeckData>();

    private EditCardManager Manager
    {
        get{return EL_Singleton<EditCardManager>.GetInstance();}
    }

    #endregion

    /*=========================================================================*/
    /* 継承メソッド
    /*=========================================================================*/
    #region
    protected override void Initialize()
    {
    }
    #endregion

    /*=========================================================================*/
    /* パブリックメソッド
    /*=========================================================================*/
    #region
    public void Reflesh()
    {
        // Forwards to the window; needs m_window to be set, see the class comment.
        m_window.Refresh();
    }

    public void DisableSubmitButton()
    {
        m_window.SubmitButtonEnable(false);
    }

    public void Enter(Action onExit)
    {
        m_onExit = onExit;
        // Card info is requested first; the top menu is removed and the window built and faded in
        // only once that data arrives.
        Manager.RequestCardInfo(()=>
        {
            GameManager.GetInstance().DestroyTopMenu();

            SetupEditWindow();
            FaderManager.GetInstance().FadeIn_Master(null);
            Manager.DestoryCategoryWindow();

            // The empty callback means nothing waits for these small images to finish loading.
            EL_Singleton<EditCardManager>.GetInstance().RequestImageSmallNearCurrentInventoryPage(() =>
            {
            }, true, null);
        }, true);
    }

    public void Exit()
    {
        // The window is destroyed before the exit callback runs, and m_onExit must have been set
        // by Enter.
        Destroy(m_window.gameObject);
        m_window = null;

        m_onExit.Invoke();
    }

    /// <summary>
    /// A null card costs 0; otherwise the cost is the card's DecomposeMoney.
    /// </summary>
    public int GetDecomposeCost(EditCardInfo info)
    {
        if(info == null)
        {
            return 0;
        }

        return info.DecomposeMoney;
    }

    /// <summary>
    /// Null counts as payable so an empty base cell never flags the cost. Example: cost 500 with
    /// 300 money gives false; cost 300 with 300 gives true.
    /// </summary>
    public bool IsPayableDecompoMoneyCost(EditCardInfo info)
    {
        if(info == null)
        {
            return true;
        }

        return GetDecomposeCost(info) <= PlayersStatus.GetInstance().Money;
    }
    #endregion

    /*=========================================================================*/
    /* プライベートメソッド
    /*=========================================================================*/
    #region
    private void SetupEditWindow()
    {
        // Loads the window prefab, instantiates it and takes its DecompoCardWindow component.
        m_window = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/EditCard/Decompo/DecompoCardWindow"))).GetComponent<DecompoCardWindow>();

        m_window.transform.parent = Manager.transform;
        m_window.transform.localPosition = new Vector3(0, 0, -100);

        // Exit is passed as the window's back action, so going back tears down the window and runs
        // m_onExit.
        m_window.Initialize(Exit);
    }

    public int[] GetNoReleaseCardIds()
    {
        return m_window.GetNoReleaseCardIds();
    }

    #region 分解
    /// <summary>
    /// Both fields are set before the request so the error retry and OnFinishDecompo can reach the
    /// card and callback.
    /// </summary>
    public void RequestDecompo(EditCardInfo baseInfo, Action<List<UserDeckData>> onComplete)
    {
        m_decompoInfoBuffer = baseInfo;
        m_onCompleteDecompo = onComplete;

        // 分解
        NetworkRequestManager.GetInstance().requestCardDecompo(baseInfo.id,
                                                               OnFinishDecompo,
                                                               OnErrorDecompo);
    }

    /// <summary>
    /// Choosing NO moves to the FATAL scene; any other choice resends the decompose with the stored
    /// card and callback.
    /// </summary>
    private void OnErrorDecompo(int state)
    {
        // ネットワークエラーに関するダイアログを表示
        DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO,
                                                        state,
                                                        (_result) =>
                                                        {
                                                            if (_result == DialogManager.RESULT_NO) // タイトルへ
                                                            {
                                                                GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                                                            }
                                                            else
                                                            {
                                                                RequestDecompo(m_decompoInfoBuffer, m_onCompleteDecompo);
                                                            }
                                                        },
                                                        0
                        );
    }

    /// <summary>
    /// Handles a successful decompose: removes the base card, clears the destination cells, stores
    /// the web URL and title for the completion dialog, and places the returned cards according to
    /// addPlace.
    /// </summary>
    private void OnFinishDecompo(int result, int totalMoney, ArrayList userCardDataList, int addPlace, string url, string title)
    {
        EditCardManager manager = EditCardManager.GetInstance();

        // Removal goes through a list because RemoveCardInfos takes a list of ids.
        if (m_decompoInfoBuffer != null)
        {
            List<long> removeIds = new List<long>();
            removeIds.Add(m_decompoInfoBuffer.id);
            manager.RemoveCardInfos(removeIds);
        }

        m_window.ClearDecomposedItems();
        m_window.SetWebUrlAndTitle(url, title);

        // placeは【1：所持カード 2：素材】のどちらに返すか。
        if (addPlace == 1)
        {
            // addPlace 1 puts the returned cards into the owned-card list; any other value
            // refreshes material data instead.
            manager.AddCardInfos(userCardDataList);
        }
        else
        {
            // 分割で返すカードはリストに帰られないので、
            // リストの素材（cardId）から同名カードを選択する
            manager.RefreshMaterialDataAfterDecompo(userCardDataList);
        }

        // DecomposedUserCardDataを作り直す
        m_decomposedUserDeckDataBuff.Clear();
        // Each returned JSON entry is parsed into a UserCardData and stored as UserDeckData for
        // the completion dialog.
        for (int i = 0; i < userCardDataList.Count; ++i)
        {
            UserCardData userCard = new UserCardData();
            userCard.json2UserCard((JSONObject)userCardDataList[i]);
            m_decomposedUserDeckDataBuff.Add((UserDeckData)userCard);
        }

        manager.RefreshNowDisplayCardList();

        // 手持ちのお金を更新
        manager.RequestImageSmallNearCurrentInventoryPage(() =>
        {
            // Player status is fetched only after the small images load, so the money shown
            // afterwards includes this decompose.
            PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnCompleteDecompo);
        }, true, null);
    }

    /// <summary>
    /// A negative result opens the error dialog. Retrying repeats only the status request, not the
    /// decompose, so the card is never decomposed twice.
    /// </summary>
    private void OnCompleteDecompo(int result)
    {
        if (result < 0)
        {
            DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO,
                                                             result,
                                                             (_result) =>
                                                             {
                                                                 if (_result == DialogManager.RESULT_NO) // タイトルへ
                                                                 {
                                                                     GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                                                                 }
                                                                 else
                                                                 {
                                                                     PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnCompleteDecompo);
                                                                 }
                                                             },
                                                             0
                 );
        }
        else
        {
            // ④ 分解演出再生
            m_onCompleteDecompo.Invoke(m_decomposedUserDeckDataBuff);
        }
    }
    #endregion

    #region 分解先カードリクエスト
    /// <summary>
    /// Stores the card and callback before the request so retries and the later image steps can use
    /// them.
    /// </summary>
    public void RequestDecomposeDestination(EditCardInfo baseInfo, Action<EditCardInfo, EditCardInfo[], EditCardInfo[]> onComplete)
    {
        m_baseInfoBuff = baseInfo;
        m_onCompleteDecompoDst = onComplete;

        // 分解先リスト
        NetworkRequestManager.GetInstance().requestCardDecompoDst(baseInfo.id, OnFinishDecompoDestination, OnErrorDecomposeDestination);
    }

    /// <summary>
    /// NO moves to the FATAL scene; any other choice resends the destination request with the
    /// stored card and callback.
    /// </summary>
    private void OnErrorDecomposeDestination(int state)
    {
        // ネットワークエラーに関するダイアログを表示
        DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO,
                                                        state,
                                                        (_result) =>
                                                        {
                                                            if (_result == DialogManager.RESULT_NO) // タイトルへ
                                                            {
                                                                GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                                                            }
                                                            else
                                                            {
                                                                RequestDecomposeDestination(m_baseInfoBuff, m_onCompleteDecompoDst);
                                                            }
                                                        },
                                                        0
                        );
    }

    /// <summary>
    /// Parses each destination entry into an EditCardInfo and collects its small-image path at the
    /// same index. Because id is forced to 0 below, an entry is skipped when its cardID is also 0.
    /// </summary>
    private void OnFinishDecompoDestination(ArrayList cardDataList, int randomCount)
    {
        List<string> imagePathList = new List<string>();

        List<EditCardInfo> infoList = new List<EditCardInfo>();
        for (int i = 0; i < cardDataList.Count; i++)
        {
            UserCardData userCardData = new UserCardData();
            userCardData.json2UserCard((JSONObject)cardDataList[i]);

            // リストは分解コスト表示用なので、cardがなくても加えていく
            userCardData.json2CardDataWithId((JSONObject)cardDataList[i]);
            // These entries are only for display, so id is cleared and attack and health take the
            // card's minimum values.
            userCardData.id = 0;
            userCardData.attack = userCardData.minAttack;
            userCardData.health = userCardData.minHealth;

            if (userCardData != null)
            {
                EditCardInfo info = new EditCardInfo(userCardData);

                // 取得出来なかったカードはスキップ
                if ((info.id == 0) && (info.cardID == 0))
                {
                    continue;
                }
                infoList.Add(info);
                // This path's index matches the info's index in infoList;
                // OnCompleteRequestEquipCardImg relies on that pairing.
                imagePathList.Add(Cards.GetImagePath(userCardData.smallImg));
            }
        }
        // Holds only the entries that passed the cardID check, which can leave the array empty.
        m_equipCardInfos = infoList.ToArray();
        // ランダム分解枠の初期化
        m_randomCardInfos = null;

        // Example: randomCount 3 gives three "?" entries; 0 or less leaves m_randomCardInfos null.
        if (randomCount > 0)
        {
            // 「?」の画像を個数分表示させる。
            List<EditCardInfo> randomCardInfo = new List<EditCardInfo>();

            // 「？」カード作成用
            UserCardData randomCardData = new UserCardData();
            randomCardData.attack = 0;
            randomCardData.health = 0;
            // スキルリストを表示させないようにするために初期化データでEditCardInfo作成
            EditCardInfo tmpInfo = new EditCardInfo(randomCardData);

            // 個数分「？」カードを作成してリストに格納
            for (int i = 0; i < randomCount; i++ )
            {
                // The list stores the same tmpInfo object each time, so all "?" entries share one
                // EditCardInfo and its smallTex.
                tmpInfo.smallTex = (Texture2D)GameObject.Instantiate(Resources.Load("Textures/ExAwakeSupporter/RandomDecompoCard"));
                randomCardInfo.Add(tmpInfo);
            }

            // m_randomCardInfosに取得した情報を入れる。
            m_randomCardInfos = randomCardInfo.ToArray();
        }

        // 分解リストが見付からない場合は通常画像を取得
        if (m_equipCardInfos == null || m_equipCardInfos.Length <= 0)
        {
            // With no destination cards, the small-image request is skipped and only the base
            // card's middle image is loaded before completing.
            EditCardManager.GetInstance().RequestImageMiddle(new EditCardInfo[] { m_baseInfoBuff }, OnCompleteRequestDecompoDst);
            return;
        }

        // 画像リクエスト
        NetworkRequestManager.GetInstance().requestImagesByPath(imagePathList, OnCompleteRequestEquipCardImg, 0, false);
    }

    /// <summary>
    /// Any result below 1 is treated as a failure, including 0. Retrying restarts the whole
    /// destination request, not just the image download.
    /// </summary>
    private void OnCompleteRequestEquipCardImg(int result, Texture2D[] textures)
    {
        if (result < 1)
        {
            DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO,
                                                            result,
                                                            (_result) =>
                                                            {
                                                                if (_result == DialogManager.RESULT_NO) // タイトルへ
                                                                {
                                                                    GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                                                                }
                                                                else
                                                                {
                                                                    RequestDecomposeDestination(m_baseInfoBuff, m_onCompleteDecompoDst);
                                                                }
                                                            },
                                                            0
                            );
            return;
        }

        // Textures come back in the order of imagePathList, which matches m_equipCardInfos index
        // for index.
        for (int i = 0; i < textures.Length; ++i)
        {
            Texture2D texture = textures[i];
            m_equipCardInfos[i].smallTex = texture;
        }

        // 通常画像取得
        EditCardManager.GetInstance().RequestImageMiddle(new EditCardInfo[] { m_baseInfoBuff }, OnCompleteRequestDecompoDst);
    }

    /// <summary>
    /// m_randomCardInfos may be null here; the window ignores a null array.
    /// </summary>
    private void OnCompleteRequestDecompoDst()
    {
        m_onCompleteDecompoDst.Invoke(m_baseInfoBuff, m_equipCardInfos, m_randomCardInfos);
    }

    public void UpdateCellsInfo(EditCardInfo info)
    {
        // Forwards to the window; needs m_window to be set.
        m_window.UpdateCellsInfo(info);
    }
    #endregion
    #endregion
}
