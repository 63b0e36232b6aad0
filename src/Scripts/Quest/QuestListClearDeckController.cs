/*
 * Shows a quest-list button that opens a dialog of decks that cleared a quest, and lets the player
 * open a card's status view from that dialog. Initialize stores three host callbacks, and
 * RefreshButton uses the state delegate to lay out the check icon. RequestClearDeck fetches deck
 * data, loads any missing small card textures and then creates or reuses the dialog. A card tap
 * either fetches an evolution map first or goes straight to RequestOpenCardStatus, which loads the
 * card images and opens the status view. The flags m_isOpenDialog and m_isOpenCardStatusView block
 * repeat requests while earlier ones are still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クエストリスト用デッキ一言表示管理クラス.
/// </summary>
public class QuestListClearDeckController : MonoBehaviour
{

    // ボタンセット
    [SerializeField]
    GameObject m_showButton;
    /// <summary>
    /// Read-only access to the serialized button object; the reference itself is set only in the
    /// inspector.
    /// </summary>
    public GameObject showButton { get { return m_showButton; } }

    // 完了時に表示用イメージオブジェクト
    [SerializeField]
    GameObject m_textImageObject;

    // チェックマーク画像オブジェクト
    [SerializeField]
    GameObject m_checkIconImageObject;

    // 表示ボタンコールバック
    System.Action m_onSwitchCallBack = null;

    // 表示ボタンのプレス時コールバック.
    System.Action<bool> m_onPressButton = null;

    // 表示ボタンが現在タップ後の状態かどうか.
    public delegate bool CheckCurrentButtonStateDelegate();
    /// <summary>
    /// Asked by RefreshButton to decide whether the button shows its check icon; when it is null,
    /// RefreshButton leaves the layout unchanged.
    /// </summary>
    CheckCurrentButtonStateDelegate m_checkCurrentButtonStateDelegate = null;

    // デッキ一言ダイアログ
    ClearDeckDialog m_clearDeckDialog = null;

    // デッキ一言データ
    ClearDeckData m_clearDeckData = null;

    // 前回リクエスト時のクエストデータをキープしておく.
    QuestData m_prevRequestQuestData = null;

    // カードステータス画面
    cardStatusView m_cardStatausView = null;

    // カードステータス時の表示対象データ
    UserDeckData m_currentShowUserDeckData = null;

    /// <summary>
    /// Local position given to the evolution map dialog under the GUI controller.
    /// </summary>
    readonly Vector3 DEFAULT_POSITION_DETAIL_DIALOG = new Vector3(0f, 0f, -500f);

    // 表示ボタン
    readonly Vector3 DEFAULT_TEXTIMAGE_OBJECT_POSITION = new Vector3(0f, 0f, -1f);
    /// <summary>
    /// When the check icon is shown, it sits left of centre and the text image moves right, so the
    /// two do not overlap.
    /// </summary>
    readonly Vector3 SHOW_CHECKICONIMAGE_OBJECT_POSITION = new Vector3(-40.6f, 0f, -1f);
    readonly Vector3 SHOW_CHECKICON_TEXTIMAGE_OBJECT_POSITION = new Vector3(10.8f, 0f, -1f);

    // ダイアログの座標調整用
    readonly Vector3 AREA_CLEARDECK_DIALOG_POSITION = new Vector3(0f, 328f, 144f);
    /// <summary>
    /// The dialog's local position depends on whether the request came from an area; the two
    /// positions differ only in z, 144 versus -10.
    /// </summary>
    readonly Vector3 CLEARDECK_DIALOG_POSITION = new Vector3(0f, 328f, -10f);

    // 進化可能マップ表示時のフラグ
    bool m_isOpenedEvolMapDialog = false;

    /// <summary>
    /// カードステータス表示状態かどうか.
    /// </summary>
    public bool IsOpenCardStatusView
    {
        // Also true while images are still loading, before the view exists, because
        // m_isOpenCardStatusView is set as soon as a tap is accepted.
        get
        {
            // Guards OnCardTapAction so that a second tap during loading or display does not open
            // another view.
            return (m_cardStatausView != null || m_isOpenCardStatusView);
        }
    }

    /// <summary>
    /// Set on an accepted card tap and cleared when the status view or evolution map dialog closes,
    /// or when the error dialog returns.
    /// </summary>
    bool m_isOpenCardStatusView = false;

    /// <summary>
    /// Counts nested dialogs opened over the status view; OnCloseDialog never lets it drop below
    /// zero.
    /// </summary>
    int dialogReferCount = 0;

    /// <summary>
    /// The callbacks must be supplied here before a press or request is handled; each later use is
    /// null-checked, so null arguments simply disable that feature.
    /// </summary>
    public void Initialize(System.Action onSwitch, System.Action<bool> onPress, CheckCurrentButtonStateDelegate checkDelegate)
    {
        m_onSwitchCallBack = onSwitch;
        m_onPressButton = onPress;
        m_checkCurrentButtonStateDelegate = checkDelegate;

        // Lays out the button at once so that it matches the current clear state before any press.
        RefreshButton();
    }

    /// <summary>
    /// 表示切り替えボタン押下時の処理
    /// </summary>
    /// <param name="button"></param>
    private void OnPressShow(EX2D_Button button)
    {
        // ちゃんとクリアすれば元に戻るので、ここで非表示状態に巻き戻す処理はしない
        if (m_onSwitchCallBack != null)
            m_onSwitchCallBack();

        // Re-reads the state after the switch callback runs, so the icon reflects any change that
        // callback made.
        RefreshButton();
    }

    /// <summary>
    /// ボタンの状態を更新する.
    /// </summary>
    public void RefreshButton()
    {
        // With no delegate there is no clear state to show, so the layout is left as it is.
        if (m_checkCurrentButtonStateDelegate != null)
        {
            bool isClear = m_checkCurrentButtonStateDelegate();

            if (isClear)
            {
                // Clear state: the text shifts to x 10.8 and the check icon appears at x -40.6.
                m_textImageObject.transform.localPosition = SHOW_CHECKICON_TEXTIMAGE_OBJECT_POSITION;

                m_checkIconImageObject.SetActive(true);
                m_checkIconImageObject.transform.localPosition = SHOW_CHECKICONIMAGE_OBJECT_POSITION;
            }
            else
            {
                // Not clear: the icon is hidden and the text returns to the centre.
                m_textImageObject.transform.localPosition = DEFAULT_TEXTIMAGE_OBJECT_POSITION;

                m_checkIconImageObject.SetActive(false);
            }
        }
    }

    #region デッキ一言リクエスト処理

    /// <summary>
    /// True from the moment a request starts until the dialog closes or a request fails; while it
    /// is set, RequestClearDeck ignores calls.
    /// </summary>
    bool m_isOpenDialog = false;

    /// <summary>
    /// デッキ一言リクエスト.
    /// </summary>
    /// <param name="questData"></param>
    /// <param name="isArea"></param>
    public void RequestClearDeck(QuestData questData, bool isArea)
    {
        // Drops duplicate requests, for example from repeated taps, while one is already loading
        // or its dialog is open.
        if (m_isOpenDialog)
            return;

        m_isArea = isArea;

        m_isOpenDialog = true;

        // Kept so the retry path in the error dialog and the dialog's Initialize can reuse the
        // same quest.
        m_prevRequestQuestData = questData;

        // The first argument is 0 for an area request and 2 otherwise.
        NetworkRequestManager.GetInstance().requestClearDeckDataByQuest(!m_isArea ? 2 : 0, questData.id4StepGen, OnCompleteRequestClearDeck);
    }

    /// <summary>
    /// デッキ一言リクエスト時コールバック.
    /// </summary>
    /// <param name="result"></param>
    /// <param name="data"></param>
    private void OnCompleteRequestClearDeck(int result, ClearDeckData data)
    {
        // A negative result is a failure; the flag is cleared first so that a retry through
        // RequestClearDeck is not blocked.
        if (result < 0)
        {
            m_isOpenDialog = false;

            // エラー表示
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ErrorConnectType.RETRY, result, (int _result) =>
            {
                // A returned value of 0 gives up: the host button is re-enabled through
                // m_onPressButton(true) and no retry is made. Any other value repeats the request
                // with the saved quest and area flag.
                if (_result == 0)
                {
                    if (m_onPressButton != null)
                        m_onPressButton(true);
                    return;
                }

                RequestClearDeck(m_prevRequestQuestData, m_isArea);

            }, 0);
            return;
        }

        // Stored before the textures load, because GetAllSmallTexture reads the deck list from
        // this field.
        m_clearDeckData = data;

        // ユーザーのデッキカードの小画像をリクエストしてからダイアログを表示.
        GetAllSmallTexture(CreateClearDeckDialog);
    }

    /// <summary>
    /// デッキ一言ダイアログの生成
    /// </summary>
    private void CreateClearDeckDialog()
    {
        // The dialog is instantiated once and then reused, so its position comes from m_isArea at
        // the time of the first creation.
        if (m_clearDeckDialog == null)
        {
            Object loadObj = Resources.Load("Prefabs/ClearDeck/ClearDeckDialog");
            GameObject dialogObj = Instantiate(loadObj) as GameObject;
            // Parented to this object's parent, which places the dialog alongside the button and
            // not under it.
            dialogObj.transform.parent = base.gameObject.transform.parent.transform;


            if (m_isArea)
            {
                dialogObj.transform.localPosition = AREA_CLEARDECK_DIALOG_POSITION;
            }
            else
            {
                dialogObj.transform.localPosition = CLEARDECK_DIALOG_POSITION;
            }

            m_clearDeckDialog = dialogObj.GetComponent<ClearDeckDialog>();
        }

        // Passes false to the host while the dialog is open; the close delegate passes true again.
        if (m_onPressButton != null)
            m_onPressButton(false);

        m_clearDeckDialog.Initialize(
            m_prevRequestQuestData,
            m_isArea,
            m_clearDeckData,
            OnCardTapAction);
        // The close handler clears m_isOpenDialog so new requests are accepted again, and frees
        // the card textures that GetAllSmallTexture loaded.
        m_clearDeckDialog.SetOnCloseDelegate(() =>
        {
            if (m_onPressButton != null)
                m_onPressButton(true);
            m_isOpenDialog = false;

            // 画像の解放.
            m_clearDeckData.ReleaseCardTexture();
        });
    }

    /// <summary>
    /// 重複しないデッキカードの小画像を全て取得する
    /// </summary>
    /// <param name="onComp"></param>
	private void GetAllSmallTexture(System.Action onComp)
    {
        // Collects every card in every deck whose small texture is still null; cards are not
        // deduplicated here.
        ArrayList noGetSmallCardList = new ArrayList();

        if (m_clearDeckData != null && m_clearDeckData.clearDeckUserDataList != null)
        {
            foreach (var deckData in m_clearDeckData.clearDeckUserDataList)
            {
                foreach (var cardData in deckData.deckCardDataList)
                {
                    if (cardData.smallTexture == null)
                        noGetSmallCardList.Add(cardData);
                }
            }
        }

        // onComp runs after the request whatever its result. With nothing to fetch it runs at
        // once, on the same call.
        if (noGetSmallCardList.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestUserDeckImageSmall(noGetSmallCardList , (int _result_s) =>
                {
                    if (onComp != null)
                        onComp();
                }
            );
        }
        else
        {
            if (onComp != null)
                onComp();
        }
    }
    #endregion

    #region カードステータスビュー用処理

    bool m_isArea = false;

    /// <summary>
    /// カードステータス表示処理.
    /// </summary>
    /// <param name="_deckData"></param>
    void OnCardTapAction(UserDeckData _deckData)
    {
        // Stored before the checks, so a null tap still clears the current card.
        m_currentShowUserDeckData = _deckData;
        if (m_currentShowUserDeckData == null)
            return;

        if (IsOpenCardStatusView)
            return;

        // Set before any network request so that taps arriving during loading are rejected through
        // IsOpenCardStatusView.
        m_isOpenCardStatusView = true;

        if (m_currentShowUserDeckData.evoHaveType == 2)
        {
            // 進化可能で、進化後カードを所持しているパターン
            NetworkRequestManager antRequestMan = NetworkRequestManager.GetInstance();
            // The evolution map is fetched first, and the status view opens only from the map
            // dialog's callback.
            antRequestMan.requestEvolMapData(m_currentShowUserDeckData.cardId, OnRecieveEvolMapData);
        }
        else
        {
            // false marks that no evolution map dialog was involved, so the stored card is cleared
            // when the view closes.
            RequestOpenCardStatus(false, m_currentShowUserDeckData, null);
        }
    }

    /// <summary>
    /// 進化マップ画面のレスポンス後の処理を行う
    /// </summary>
    /// <param name="result"></param>
    /// <param name="data"></param>
	private void OnRecieveEvolMapData(int result, EvolMapData data)
    {
        // A null map counts as a failure just like a negative result.
        if (result < 0 || data == null)
        {
            m_isOpenDialog = false;

            // エラー表示
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ErrorConnectType.RETRY, result, (int _result) =>
            {
                // Either choice clears the flag. A value of 0 stops there; any other value replays
                // the tap with the stored card, which passes the IsOpenCardStatusView check only
                // because the flag was cleared first.
                if (_result == 0)
                {
                    m_isOpenCardStatusView = false;
                    return;
                }

                m_isOpenCardStatusView = false;
                OnCardTapAction(m_currentShowUserDeckData);

            }, 0);
            return;
        }

        RequestEvolMapCardIconTexture(data, OnCompleteEvolMapSmallImage);
    }

    /// <summary>
    /// 進化マップ表示用のリクエストを行う
    /// </summary>
    /// <param name="data"></param>
    /// <param name="onComp"></param>
	private void RequestEvolMapCardIconTexture(EvolMapData data, System.Action<EvolMapData> onComp)
    {
        // Only the owned card's small texture is requested; the list holds one item or none.
        ArrayList noGetSmallCardList = new ArrayList();
        if (data.haveCardData != null)
        {
            noGetSmallCardList.Add(data.haveCardData);
        }

        if (noGetSmallCardList.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestUserDeckImageSmall(noGetSmallCardList , (int _result_s) =>
                {
                    if (onComp != null)
                    {
                        onComp(data);
                        // Clears the local reference so that onComp runs at most once within this
                        // call.
                        onComp = null;
                    }
                }
            );
        }
        else
        {
            if (onComp != null)
            {
                onComp(data);
                onComp = null;
            }
        }
    }

    /// <summary>
    /// 進化画面の後処理
    /// </summary>
	private void OnCompleteEvolMapSmallImage(EvolMapData data)
    {
        // Parented to the GUI controller and not to this object's parent, unlike the clear-deck
        // dialog.
        GameObject evoHaveDialog = Instantiate(Resources.Load("Prefabs/ClearDeck/EvoHaveMapDialog")) as GameObject;

        Transform dialogTransform = evoHaveDialog.transform;
        dialogTransform.parent = EL_Singleton<EX2D_GUIController>.I.transform;

        dialogTransform.localPosition = DEFAULT_POSITION_DETAIL_DIALOG;

        EvoHaveMapDialog dialog = evoHaveDialog.GetComponent<EvoHaveMapDialog>();

        // RequestOpenCardStatus is handed to the dialog so it can open the status view with its
        // own flag and close callback.
        dialog.Initialize(data, m_currentShowUserDeckData, RequestOpenCardStatus);

        // Closing the map dialog is what allows card taps again on this path.
        dialog.Open(() =>
        {
            // 閉じた時の処理.
            m_isOpenCardStatusView = false;
        });
    }

    /// <summary>
    /// カードステータスビュー表示リクエスト.
    /// </summary>
    /// <param name="deckData"></param>
	private void RequestOpenCardStatus(bool isOpenedEvolMapDialog, UserDeckData deckData, System.Action onClose = null)
    {
        // Read back in OnCardStatusViewCloseComplete to decide whether the stored card survives
        // the close.
        m_isOpenedEvolMapDialog = isOpenedEvolMapDialog;

        List<string> _pathList = new List<string>() ;

        // At rarity 9 and above the middle image comes from the extra image path; the big image
        // path always depends on the rarity.
        if (deckData.rarity >= 9)
        {
            _pathList.Add(Cards.GetExtraImagePath(deckData.middleImg));
        }
        else
        {
            _pathList.Add(Cards.GetImagePath(deckData.middleImg));
        }
        _pathList.Add(Cards.GetBigImagePath((Consts.RARITY)deckData.rarity, deckData.bigImg));

        NetworkRequestManager.GetInstance().requestImagesByPath(_pathList.ToArray(),
            (int result, Texture2D[] textureArray) =>
            {
                // Index 0 is the middle image and index 1 is the big image, in the order they were
                // added. With fewer than two textures, 1x1 placeholders are used and the array is
                // passed as null.
                if (textureArray.Length >= 2)
                {
                    CompCardShow(deckData, textureArray[0], textureArray[1], textureArray , onClose);
                }
                else
                {
                    CompCardShow(deckData, new Texture2D(1, 1), new Texture2D(1, 1), null , onClose);
                }
            }, 0, false);
    }

    /// <summary>
    /// カードインフォ表示用の処理.
    /// </summary>
    /// <param name="deckData"></param>
    /// <param name="midTexture"></param>
    /// <param name="bigTexture"></param>
	private void CompCardShow(UserDeckData deckData, Texture2D midTexture, Texture2D bigTexture, Texture2D[] texArray, System.Action onClose)
    {
        //カードインフォ用の設定を作成
        SetupInfo setupInfo = new SetupInfo(deckData);
        // The big texture is used for both the big and the big-high image.
        setupInfo.SetImages(texArray, deckData.rarity);
        setupInfo.SetMiddleCardImage(midTexture);
        setupInfo.SetBigCardImage(bigTexture);
        setupInfo.SetBigHighCardImage(bigTexture);

        if (m_clearDeckDialog != null)
        {
            m_clearDeckDialog.scrollCamera.SetActive(false);
        }
        // Hides the menus and the world or area, so only the status view stays visible; the close
        // callback reverses this.
        ActiveOff(false);

        GameObject cardStatusWindow = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
        cardStatusWindow.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
        // z -461 places the status window in front of the dialogs.
        cardStatusWindow.transform.localPosition = new UnityEngine.Vector3(0, 0, -461.0f);
        cardStatusWindow.transform.localScale = Vector3.one;

        m_cardStatausView = cardStatusWindow.GetComponent<cardStatusView>();

        //オープンカードをセットして画面表示
        m_cardStatausView.Setup(setupInfo, (int statusResult) =>
        {
            // The close callback undoes each step in reverse: it restores the cameras and menus,
            // destroys the window and removes listeners, then calls the caller's onClose.
            if (m_clearDeckDialog != null)
            {
                m_clearDeckDialog.scrollCamera.SetActive(true);
            }
            ActiveOff(true);

            Destroy(cardStatusWindow);

            OnCardStatusViewCloseComplete();

            if (onClose != null)
            {
                onClose();
            }
        }, cardStatusView.TYPE.EVENTREWARD, null, false, false);

        // Subscriptions here are matched by removals in OnCardStatusViewCloseComplete; if that
        // close step is skipped, the handlers stay attached to the singleton DialogManager.
        m_cardStatausView.OnLegendActive += OnTapLegendButton;

        EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent += OnOpenDialog;
        EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent += OnCloseDialog;

        // Info dialogs from the status view feed the same open and close counter as DialogManager
        // events.
        m_cardStatausView.SetAwakeInfoDialogDelegate(()=>
            {
                OnOpenDialog();
            }
            , () =>
            {
                OnCloseDialog();
            });
        // Same counting hookup for the extra info dialogs.
        m_cardStatausView.SetExAwakeInfoDialogDelegate(() => { OnOpenDialog(); }, () => { OnCloseDialog(); });
    }

    /// <summary>
    /// 他の場所を表示OFFにする
    /// </summary>
    /// <param name="flag"></param>
	private void ActiveOff(bool flag)
    {
        // true shows and false hides both menus.
        EL_Singleton<GameManager>.GetInstance().ActiveBottomMenu(flag);
        EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(flag);

        // スクロールから行った時はワールドかエリアのどちらかにしか、インスタンスは無い
        if (EL_Singleton<WorldManager>.GetInstance() != null)
        {
            // The world manager takes priority; the area manager is toggled only when no world
            // manager exists.
            EL_Singleton<WorldManager>.GetInstance().gameObject.SetActive(flag);
        }
        else if (EL_Singleton<AreaManager>.GetInstance() != null)
        {
            EL_Singleton<AreaManager>.GetInstance().gameObject.SetActive(flag);
        }
    }

    /// <summary>
    /// カードステータスCLOSE後の処理(Callback)
    /// </summary>
    private void OnCardStatusViewCloseComplete()
    {
        // Resets the GUI camera after the status window is destroyed.
        EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();

        // Must remove exactly the handlers added in CompCardShow, so that a later view does not
        // subscribe them twice.
        EL_Singleton<DialogManager>.GetInstance().OnOpenDialogEvent -= OnOpenDialog;
        EL_Singleton<DialogManager>.GetInstance().OnCloseDialogEvent -= OnCloseDialog;

        // 通知リスナーを解除する

        if (m_cardStatausView != null)
        {
            // Unsubscribes before dropping the reference, while the view is still reachable.
            m_cardStatausView.OnLegendActive -= OnTapLegendButton;
            m_cardStatausView = null;
        }


        // Clearing this flag, together with the null view, makes IsOpenCardStatusView false so
        // taps are accepted again.
        m_isOpenCardStatusView = false;

        // When the view came from the evolution map dialog, the card stays stored, since that
        // dialog is still open over it.
        if (!m_isOpenedEvolMapDialog)
        {
            m_currentShowUserDeckData = null;
        }

        m_isOpenedEvolMapDialog = false;
    }

    /// <summary>
    /// ダイアログ開いた時の処理
    /// </summary>
    private void OnOpenDialog()
    {
        // Resets the GUI camera each time a dialog opens over the status view.
        EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
        ++dialogReferCount;
    }

    /// <summary>
    /// ダイアログ閉じた時の処理
    /// </summary>
    private void OnCloseDialog()
    {
        // Clamped at zero, so an extra close event cannot make the count negative.
        --dialogReferCount;
        if (dialogReferCount <= 0)
        {
            dialogReferCount = 0;
        }
    }

    /// <summary>
    /// 伝説ボタン押下時処理
    /// </summary>
    /// <param name="_isLegend"></param>
    private void OnTapLegendButton(bool _isLegend)
    {
        // 伝説の発動状態をダンジョン管理に通知する
        var goldDungeonManager = EL_Singleton<GoldDungeonManager>.GetInstance();
        // Forwards the legend state only when a gold dungeon manager exists; otherwise the tap is
        // ignored.
        if (goldDungeonManager != null)
        {
            goldDungeonManager.OnLegendActive(_isLegend);
        }
    }

    #endregion

}
