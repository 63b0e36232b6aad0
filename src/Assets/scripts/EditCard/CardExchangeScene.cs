/*
 * Runs a card exchange screen. Enter loads card info, builds the exchange window and resets the
 * exchange filter. A confirmed exchange chains these steps, each started from the callback of the
 * one before: send the selected card ids, reload the user status, download the effect asset
 * bundle, download two images of the first returned card, play the effect, then show a result
 * panel whose close tears everything down and calls Enter again. Two other paths, started from
 * outside, fetch exchange targets and their small images to open a dialog, and load two images to
 * open a card status view. On failure, every callback in this class shows a yes/no network error
 * dialog: No moves to the FATAL scene and Yes repeats the failed step, using the values it kept in
 * fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UserCardDataCls = UserCardData;

/// <summary>
/// <see cref="CardExchangeScene"/>
/// カード交換画面
/// </summary>
public class CardExchangeScene : EL_Singleton<CardExchangeScene>
{
    /// <summary>カード交換ダイアログのポジションZ</summary>
    private const float EXCHANGE_DIALOG_POSZ = 160.0f;

    /// <summary>
    /// テクスチャタイプ
    /// </summary>
    private enum TEXTURE_TYPE
    {
        /// <summary>
        /// Index of the middle-size image in the path array and the downloaded texture array of the
        /// result card.
        /// </summary>
        MIDDLE = 0,
        /// <summary>
        /// Index of the large image in those same two arrays.
        /// </summary>
        LARGE = 1,

        /// <summary>
        /// Number of entries (2), used as the array length, so the indexes above must stay 0 and 1.
        /// </summary>
        MAX
    }

    //***************************************
    // Member
    //***************************************
    /// <summary>カード交換ウィンドウ</summary>
    private CardExchangeWindow m_window;
    /// <summary>交換シーンを抜けた時の切り替え先のシーンに戻る時に呼び出されるコールバック</summary>
    private System.Action m_onExit;
    /// <summary>交換ボタンを押した時にとっておく交換対象のカード</summary>
    private EditCardInfo[] m_exchangeInfoBuff;
    /// <summary>交換シーンに必要な情報</summary>
    private CardExchangeListData m_cardExchangeListData;
    /// <summary>交換シーンで必要な情報</summary>
    private List<UserCardDataCls> m_resultCardDataList;
    /// <summary>カード交換演出のアセット</summary>
    private ResourceHolder m_exchangeActAsset;
    /// <summary>カード交換画面で必要な画像</summary>
    private Texture2D[] m_resultCardImageTextureList;
    /// <summary>カード交換で使用する演出のオブジェクト</summary>
    private GameObject m_exchangeActObj;
    /// <summary>カード交換演出を実行</summary>
    private CardExchangeAct m_exchangeAct;
    /// <summary>交換結果のオブジェクト</summary>
    private GameObject m_exchangeResultObj;
    /// <summary>交換対象のカードを取っておくバッファ</summary>
    private EditCardInfo[] m_exchangeTargetInfoBuff;
    /// <summary>交換ダイアログのユーザーカードグループ名</summary>
    private string m_dialogGroupName;
    /// <summary>交換ダイアログに表示するユーザーカードリスト</summary>
    private List<UserCardDataCls> m_dialogCardDataList;
    /// <summary>交換ダイアログの元となるリクエスト</summary>
    private bool m_isConfirmDialog;
    /// <summary>交換対象ダイアログ</summary>
    private GameObject m_exchangeDialogObj;
    /// <summary>カード詳細を表示する基本データ</summary>
    private CardData m_cardDetailCardDataBuff;
    /// <summary>カード詳細を表示するカードデータ(加工済み)</summary>
    private EditCardInfo m_cardDetailCardInfoBuff;
    /// <summary>カードステータス画面のオブジェクト情報</summary>
    private GameObject m_StatusObj;

    //カード詳細最終タイプ
    private cardStatusView.TYPE m_cardStatusViewType;

    /// <summary>交換対象ダイアログの参照</summary>
    private CardExchangeDialog m_dialog;

    //***************************************
    // Function
    //***************************************
    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Initialize() { }

    /// <summary>
    /// 交換所シーンに移動する前の事前準備決済には、NW通信を行う
    /// </summary>
    public void Enter(System.Action onExit)
    {
        // Kept in a field because OnEndResult calls Enter again with it, so the same exit target
        // survives any number of exchanges in a row.
        m_onExit = onExit;

        //カード情報を取得する
        EL_Singleton<EditCardManager>.I.RequestCardInfo(() => PrepareEnter(), true);
    }

    /// <summary>
    /// 事前準備を行うと、Sceneに移動する
    /// </summary>
    private void PrepareEnter()
    {
        // Runs only after RequestCardInfo has answered, so GetCardExchangeSceneData reads the data
        // that request just loaded.
        EditCardManager edtCardMng = EL_Singleton<EditCardManager>.I;

        //交換リストのデータを取得する
        m_cardExchangeListData = edtCardMng.GetCardExchangeSceneData();

        //交換所ウィンドウを立てる
        SetupWindow();

        //シーン移動中はメニューを隠す
        EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
        // The top menu and category window are removed while the exchange window is shown;
        // OnEndResult brings back only the bottom menu, so the rest are left to the code that runs
        // after m_onExit.
        edtCardMng.DestoryCategoryWindow();

        //暗転解除
        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);

        //eCardの使いまわしをせず、インゲームから情報を持ってこないためにエディットカードのインゲーム用のキャッシュデータを無効にする。
        EditCardManager.clearUserCardDataCache();
        // The cached card info list is cleared before the forced small image request, so images
        // are loaded fresh for the current inventory page and nothing is reused from in-game data.
        edtCardMng.ClearCardInfoList();
        // The callback does nothing, so nothing here waits for these images; the second argument
        // true forces the request.
        edtCardMng.RequestImageSmallNearCurrentInventoryPage(
            // コールバック無し
            () => { return; }, 
            // 強制リクエスト
            true);

        //カード交換シーンのフィルター状態をリセットする
        edtCardMng.ResetCardExchangeFilter();
    }

    /// <summary>
    /// 交換所ウィンドウを立てる
    /// </summary>
    private void SetupWindow()
    {
        //アセット読み込み
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/CardExchange/CardExchangeWindow"));
        // The prefab must carry a CardExchangeWindow component; every later window call goes
        // through this reference until DestroySceneResource clears it.
        m_window = obj.GetComponent<CardExchangeWindow>();

        //ウィンドウの設定
        m_window.transform.parent = EL_Singleton<EditCardManager>.I.transform;
        m_window.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);

        // The back button is wired to Exit, and the help button depends on the help URL from the
        // exchange list data loaded in PrepareEnter.
        CardExchangeWindow.SetupData setupData = new CardExchangeWindow.SetupData();
        setupData.onBack = Exit;
        setupData.helpUrl = m_cardExchangeListData.helpUrl;
        // The help button is shown only when helpUrl is neither null nor empty.
        setupData.isShowHelpButton = !string.IsNullOrEmpty(setupData.helpUrl);

        //ウィンドウの立ち上げ
        m_window.Initialize(setupData);
    }

    /// <summary>
    /// ウィンドウの更新
    /// </summary>
    public void Refresh()
    {
        // Refresh, DisableSubmitButton, GetNoReleaseCardIds and the other forwarders below need a
        // live window, so they are only valid between Enter and DestroySceneResource.
        this.m_window.Refresh();
    }

    public void DisableSubmitButton()
    {
        m_window.SubmitButtonEnable(false);
    }

    public int[] GetNoReleaseCardIds()
    {
        return this.m_window.GetNoReleaseCardIds();
    }

    /// <summary>
    /// 交換所シーンを抜けて前のシーンに戻る
    /// </summary>
    public void Exit()
    {
        // Resources are torn down before m_onExit runs, so the next scene starts with the window,
        // effect, result panel and textures already gone.
        DestroySceneResource();

        //カード交換シーンのフィルター状態をリセットする
        EL_Singleton<EditCardManager>.I.ResetCardExchangeFilter();

        //シーンを抜けたコールバックを
        m_onExit();
    }

    //***************************************
    // 交換リクエスト処理
    //***************************************
    /// <summary>
    /// 交換リクエスト
    /// </summary>
    public void RequestExchange(EditCardInfo[] infos)
    {
        // A null array is ignored with no lock change and no request.
        if (infos == null)
        {
            return;
        }

        //レスポンスまでに交換対象のカードを変更出来ないようにしておく
        m_exchangeInfoBuff = infos;

        // Builds one id per selected card; three selected cards give a list of three ids in the
        // same order.
        List<long> reqCardIDList = new List<long>();
        for (int i = 0, infoLength = m_exchangeInfoBuff.Length; i < infoLength; ++i)
        {
            reqCardIDList.Add(infos[i].id);
        }

        // The answer goes to OnExchange, which retries this method with m_exchangeInfoBuff, so the
        // same card set is sent again on Yes.
        NetworkRequestManager.GetInstance().requestCardExchangeExec(AbstractNetworkAction.userId, reqCardIDList, OnExchange);
    }

    /// <summary>
    /// 交換レスポンス
    /// </summary>
    private void OnExchange(int result, List<UserCardData> userCardDataList)
    {
        // An empty or null card list counts as failure even when result is not negative, because
        // later steps read element 0 of this list.
        if (result < 0 || userCardDataList == null || userCardDataList.Count <= 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_YESNO,
                result,
                (_result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        // A retry resends the cards kept in m_exchangeInfoBuff. The window stays
                        // locked, because only the success path below unlocks it.
                        RequestExchange(m_exchangeInfoBuff);
                    }
                }
                );
        }
        else
        {
            //取得したカード情報を保持しておく
            m_resultCardDataList = userCardDataList;

            //暗転を挟んでページャを閉じる
            EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(
                delegate()
                {
                    //交換が終了したのでUnlockしておく
                    m_window.Unlock();

                    //ユーザーステータスを取ってくるパッチ
                    PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnCompleteUserStatusData);
                }
                );
        }
    }

    /// <summary>
    /// ユーザステータス情報を取得して、交換処理に戻る
    /// </summary>
    private void OnCompleteUserStatusData(int result)
    {
        // Reached from the fade-out callback of a successful exchange, so the screen is dark
        // during this request and its retries.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_YESNO,
                result,
                (_result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        //再度ユーサのステータス情報を取得する
                        PlayersStatus.GetInstance().NetworkRequest_UserStatusData(OnCompleteUserStatusData);
                    }
                }
                );
        }
        else
        {
            //演出のアセットを読み込む
            RequestAssetbundleDownload(result, m_resultCardDataList);
        }
    }

    /// <summary>
    /// アセットバンドルのダウンロードリクエスト
    /// </summary>
    private void RequestAssetbundleDownload(int result, List<UserCardData> userCardDataList)
    {
        //ダウンロードリストの作成
        List<LoadCommand> commandList = new List<LoadCommand>();

        //カード交換演出のアセット
        string exchange_asset_path = "eact_" + m_cardExchangeListData.exchangeEffectAsset;
        // The key "eact_" plus the effect asset name is used both to load and to look up the
        // bundle; a name abc loads and looks up eact_abc. The empty string is the transaction
        // argument of LoadCommand.
        commandList.Add(new LoadCommand(
            exchange_asset_path,
            m_cardExchangeListData.exchangeEffectAssetVer,
            string.Empty //トランザクションは何もしない
            ));

        //ダウンロード処理
        EL_Singleton<ResourceManager>.GetInstance().Load(commandList, delegate(Dictionary<string, ResourceHolder> loadedResourceList)
        {
            // Three cases lead to the same error dialog: no result dictionary, no entry under the
            // expected key, or a null holder under that key.
            if (loadedResourceList == null || loadedResourceList.Count <= 0)
            {
                OnErrorDownloadAssetBundle(result, userCardDataList);
            }
            else
            {
                if (!loadedResourceList.ContainsKey(exchange_asset_path))
                {
                    OnErrorDownloadAssetBundle(result, userCardDataList);
                }
                else
                {
                    // カード交換演出のアセットを取得
                    loadedResourceList.TryGetValue(exchange_asset_path, out m_exchangeActAsset);

                    if (m_exchangeActAsset == null)
                    {
                        OnErrorDownloadAssetBundle(result, userCardDataList);
                    }
                    else
                    {
                        //画像のダウンロード処理
                        RequestResultCardImage();
                    }
                }
            }
        },
        null,null);
    }

    /// <summary>
    /// 結果カードの画像取得リクエスト
    /// </summary>
    private void RequestResultCardImage()
    {
        //ダウンロード対象のパスを取得
        string[] targetPathList = new string[(int)TEXTURE_TYPE.MAX];
        // Only the first card returned by the exchange is shown, in both the effect and the result
        // panel.
        targetPathList[(int)TEXTURE_TYPE.MIDDLE] = Cards.GetImagePath(m_resultCardDataList[0].middleImg);
        targetPathList[(int)TEXTURE_TYPE.LARGE] = Cards.GetImagePath(m_resultCardDataList[0].bigImg);

        //画像の非同期取得
        NetworkRequestManager.GetInstance().requestImagesByPath(targetPathList, OnCompleteResultCardImage);
    }

    /// <summary>
    /// 画像DL完了
    /// </summary>
    private void OnCompleteResultCardImage(int result, Texture2D[] textureList)
    {
        // A negative result shows the error dialog; Yes requests both images again.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_YESNO,
                result,
                (_result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        //もう一度ダウン
                        RequestResultCardImage();
                    }
                }
                );
        }
        else
        {
            //このタイミングで初めてテクスチャは有効になる
            if (textureList == null || textureList.Length <= 1)
            {
                //もう一度ダウン
                RequestResultCardImage();
            }
            else
            {
                //カード交換演出の途中でインベントリ画面に入った場合カードがカテゴリウインドウを乗り越えているのをなんとか出来ないかんがえた結果BottomMenuを消すのが手っ取り早かった。
                EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();

                // Texture 0 is the middle image and texture 1 the large one, in the same order as
                // the paths built in RequestResultCardImage.
                m_resultCardImageTextureList = textureList;

                //演出のオブジェクトを作成
                m_exchangeActObj = (GameObject)Instantiate(m_exchangeActAsset.Resource);
                // The effect is parented to this singleton's object and moved one unit toward the
                // camera along local z.
                m_exchangeActObj.transform.parent = base.gameObject.transform;
                m_exchangeActObj.transform.localPosition = Vector3.back;
                // CardExchangeAct is added at run time, not read from the prefab.
                m_exchangeAct = m_exchangeActObj.AddComponent<CardExchangeAct>();

                //アセットを読み終わったので暗転解除
                EL_Singleton<FaderManager>.I.FadeIn_Master();

                if (m_exchangeAct != null)
                {
                    // The window is hidden during the effect and is not shown again here; the
                    // window is destroyed in OnEndResult and a new one is built by Enter.
                    m_window.gameObject.SetActive(false);

                    //カード交換演出の再生
                    m_exchangeAct.StartAct(m_resultCardDataList[0], m_resultCardImageTextureList[0], m_resultCardImageTextureList[1],
                    () =>
                    {
                        //もどすところ
                        EL_Singleton<FaderManager>.I.FadeOut_Master(
                        () =>
                        {
                            // CreateResult disposes the effect object and asset bundle first, so
                            // only the result panel and textures remain.
                            CreateResult();

                            EL_Singleton<FaderManager>.I.FadeIn_Master();
                        });
                    }
                    );
                }
            }
        }
    }

    /// <summary>
    /// 結果オブジェクト作成
    /// </summary>
    private void CreateResult()
    {
        //いったん演出のアセットを削除
        DestroyActResource();

        //プレハブ生成
        m_exchangeResultObj = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/CardExchange/CardExchangeResult"));

        //親子関係を結んでポジションを初期化
        m_exchangeResultObj.transform.parent = base.gameObject.transform;
        // Placed like the effect object: under this object, one unit back, at unit scale.
        m_exchangeResultObj.transform.localPosition = Vector3.back;
        m_exchangeResultObj.transform.localScale = Vector3.one;

        CardExchangeResult result = m_exchangeResultObj.GetComponent<CardExchangeResult>();

        // If the prefab lacks CardExchangeResult, no back callback is set, so OnEndResult never
        // runs from here.
        if(result != null)
        {
            //パラメータをセットして戻るボタンが押された時にシーン移動のコールバックを作ってセットする。
            result.Setup(m_resultCardDataList[0], m_resultCardImageTextureList[0], OnEndResult);
        }
    }

    /// <summary>
    /// エフェクトと交換結果リソースを削除して元に戻す
    /// </summary>
    private void OnEndResult()
    {
        //暗転を挟んでページャを閉じる
        EL_Singleton<FaderManager>.I.FadeOut_Master(
        delegate()
        {
            //一番下のメニューを表示するようにする。
            EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu( BottomMenuManager.ID.CARD, false);

            //開始時に戻して返却
            DestroySceneResource();

            //カード交換シーンのフィルター状態をリセットする
            EL_Singleton<EditCardManager>.I.ResetCardExchangeFilter();

            //交換所Scene
            Enter(m_onExit);
        });
    }

    /// <summary>
    /// アセットバンドルのダウンロードに失敗した時の処理
    /// </summary>
    private void OnErrorDownloadAssetBundle(int result, List<UserCardData> userCardDataList)
    {
        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
            DialogManager.TYPE_YESNO,
            result,
            (_result) =>
            {
                if (_result == DialogManager.RESULT_NO)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
                else
                {
                    // Yes runs the whole asset load again with the same result and card list,
                    // including the key lookups.
                    RequestAssetbundleDownload(result, userCardDataList);
                }
            }
            );
    }
    //***************************************
    // 交換ダイアログ処理
    //***************************************
    /// <summary>
    /// ダイアログの作成処理
    /// </summary>
    public void RequestExchangeDialog(EditCardInfo[] targetInfos, bool isConfirm)
    {
        // A null or empty target array is ignored before the window is locked, so nothing needs
        // undoing.
        if (targetInfos == null || targetInfos.Length <= 0)
        {
            return;
        }

        //交換ダイアログに表示するカードタイプを保持しておく
        m_window.Lock();
        // Both values are kept for the retry in OnCompleteExchangeTarget and for
        // OnExchangeDialogClose, which decides whether to exchange.
        m_exchangeTargetInfoBuff = targetInfos;
        m_isConfirmDialog = isConfirm;

        //DL対象のカード情報を取得
        NetworkRequestManager.GetInstance().requestCardExchangeTarget
        (AbstractNetworkAction.userId,
        targetInfos[0].id,
        OnCompleteExchangeTarget
        );
    }

    private void OnCompleteExchangeTarget(int result, string groupName, List<UserCardData> resultList)
    {
        // An empty candidate list counts as failure, so RequestDialogImage always gets at least
        // one card from this path.
        if (result < 0 || resultList == null || resultList.Count <= 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_YESNO,
                result,
                (_result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        // A retry calls the whole request again, which locks the window again; it
                        // was already locked, so nothing changes there.
                        RequestExchangeDialog(m_exchangeTargetInfoBuff, m_isConfirmDialog);
                    }
                }
            );
        }
        else
        {
            //グループ名は固定
            m_dialogGroupName = groupName;
            RequestDialogImage(resultList);
        }
    }

    //ダイアログの画像を取得するリクエスト
    private void RequestDialogImage(List<UserCardData> userCardDataList)
    {
        // Kept so that a failed image download can call this method again with the same list.
        m_dialogCardDataList = userCardDataList;

        //ダウンロード対象のパスを取得
        string[] targetPathList = new string[m_dialogCardDataList.Count];

        for (int i = 0; i < targetPathList.Length; ++i)
        {
            // One path per card, built from its small image name, so path i belongs to card i.
            targetPathList[i] = Cards.GetImagePath(m_dialogCardDataList[i].getSmallImageName());
        }

        // No request is made for an empty list, so no callback follows and no dialog is created.
        if (targetPathList.Length > 0)
        {
            //画像の非同期取得
            NetworkRequestManager.GetInstance().requestImagesByPath(targetPathList, OnCompleteRequestDialogImage);
        }
    }

    /// <summary>
    /// ダイアログの画像を取得した時の処理
    /// </summary>
    private void OnCompleteRequestDialogImage(int result, Texture2D[] textureList)
    {
        if (result < 0 || textureList == null || textureList.Length <= 0)
        {
            //ネットワークに失敗したのでダイアログを出す
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
            DialogManager.TYPE_YESNO,
            result,
            (_result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        RequestDialogImage(m_dialogCardDataList);
                    }
                }
            );
        }
        else
        {
            //テクスチャをセットする
            for (int i = 0; i < textureList.Length; ++i)
            {
                // Textures are matched to cards by index; extra textures beyond the card count are
                // ignored.
                if (i < m_dialogCardDataList.Count)
                {
                    m_dialogCardDataList[i].smallTexture = textureList[i];
                }
            }

            //ダイアログのオブジェクトを作成
            CreateDialog();
        }
    }

    /// <summary>
    /// ダイアログオブジェクト作成
    /// </summary>
    private void CreateDialog()
    {
        //プレハブ生成
        m_exchangeDialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/CardExchange/CardExchangeDialog"));

        //親子関係を結んでポジションを初期化
        m_exchangeDialogObj.transform.parent = base.gameObject.transform;
        // Placed at local z EXCHANGE_DIALOG_POSZ (160) under this object, at unit scale.
        m_exchangeDialogObj.transform.localPosition = new Vector3(0.0f, 0.0f, EXCHANGE_DIALOG_POSZ);
        m_exchangeDialogObj.transform.localScale = Vector3.one;

        //ダイアログクラス取得
        m_dialog = m_exchangeDialogObj.GetComponent<CardExchangeDialog>();

        //ダイアログのセットアップ値
        CardExchangeDialog.SetupParam param = new CardExchangeDialog.SetupParam();

        //行使カードの取得
        if (m_isConfirmDialog)
        {
            // Only a confirm dialog gets the window's current setting cards as the source;
            // otherwise sourceCardInfo keeps its default.
            param.sourceCardInfo = m_window.GetSettingCardInfoList();
        }

        //交換後のカードを取得
        param.destCardData = new List<CardData>();
        // Copies each candidate into a new CardData list in server order; these are the same
        // objects that got their small textures set earlier.
        for (int i = 0; i < m_dialogCardDataList.Count; ++i)
        {
            param.destCardData.Add(m_dialogCardDataList[i]);
        }

        //グループ名
        param.groupName = m_dialogGroupName;


        //値をセットして開く
        m_dialog.Initialize(this, param);
        m_dialog.Open();
        // The close handler is set after Open, and it decides whether an exchange follows.
        m_dialog.SetOnCloseCompleteDelegate(OnExchangeDialogClose);
    }

    /// <summary>
    /// ダイアログが閉じ切った時
    /// </summary>
    private void OnExchangeDialogClose(int result)
    {
        // Only a confirm dialog closed with result 1 starts the exchange. Any other close unlocks
        // the window at once.
        if (m_isConfirmDialog && result == 1)
        {
            //一旦カード交換を行うのでLockはしておかない
            RequestExchange(m_exchangeTargetInfoBuff);
        }
        else
        {
            //ネットワークの通信を行わない場合はここでアンロックする
            m_window.Unlock();
        }

        // Clearing the reference makes RequestCardDetail and SetDialogLock skip the dialog until a
        // new one is created.
        m_dialog = null;
    }

    //***************************************
    // ウィンドウコール処理
    //***************************************
    //外側からセルの表示情報を変更する
    public void UpdateCellsInfo(EditCardInfo info)
    {
        m_window.UpdateCellsInfo(info);
    }

    /// <summary>
    /// 演出関連のリソースの解放
    /// </summary>
    private void DestroyActResource()
    {
        // The effect object is destroyed and the field cleared before the bundle holder is
        // disposed, and the holder is nulled so a second call does nothing.
        Utils.SafeDestroy(ref m_exchangeActObj);

        if (m_exchangeActAsset != null)
        {
            m_exchangeActAsset.Dispose();
            m_exchangeActAsset = null;
        }
    }

    /// <summary>
    /// リザルトリソースを破棄
    /// </summary>
    private void DestroyResultResource()
    {
        Utils.SafeDestroy(ref m_exchangeResultObj);
    }

    /// <summary>
    /// テクスチャ情報を削除する
    /// </summary>
    private void DestroyTexture()
    {
        // Each result texture is destroyed and its slot nulled, then the array itself is dropped,
        // so a second call does nothing.
        if (m_resultCardImageTextureList != null)
        {
            for (int i = 0; i < m_resultCardImageTextureList.Length; ++i)
            {
                Utils.DestroyTexture(m_resultCardImageTextureList[i]);
                m_resultCardImageTextureList[i] = null;
            }
            m_resultCardImageTextureList = null;
        }
    }

    /// <summary>
    /// すべてのリソース破棄
    /// </summary>
    private void DestroySceneResource()
    {
        // Result panel, effect and textures are freed first, and the window last.
        DestroyResultResource();
        DestroyActResource();
        DestroyTexture();
        // m_window must be set here, since its gameObject is read without a null check; Enter must
        // build a new window before this runs again.
        Destroy(m_window.gameObject);
        m_window = null;
    }

    //カード詳細情報を取得	
    public void RequestCardDetail(EditCardInfo data, cardStatusView.TYPE type)
    {
        if (data == null)
        {
            return;
        }

        //ダイアログが, もし出ていたら無視する。
        if (m_dialog != null && m_dialog.IsLock())
        {
            return;
        }

        //ダイアログをロック
        SetDialogLock(true);

        // Exactly one of the two buffers is set. GetCardDetailCardData and the retry path test
        // them in the same order, CardData first.
        m_cardDetailCardDataBuff = null;
        m_cardDetailCardInfoBuff = data;

        //リクエスト
        RequestCardDetailCommon(type);
    }

    //カード詳細情報を取得
    public void RequestCardDetail(CardData data, cardStatusView.TYPE type)
    {
        if (data == null)
        {
            return;
        }

        //ダイアログが, もし出ていたら無視する。
        if (m_dialog != null && m_dialog.IsLock())
        {
            // Same guard as the EditCardInfo overload.
            return;
        }

        //ダイアログをロック
        SetDialogLock(true);

        // The CardData buffer takes priority everywhere, so the EditCardInfo buffer is cleared to
        // keep an older request from being used.
        m_cardDetailCardDataBuff = data;
        m_cardDetailCardInfoBuff = null;

        //リクエスト
        RequestCardDetailCommon(type);

    }

    //カード詳細情報を取得する処理
    private CardData GetCardDetailCardData()
    {
        // Returns the directly given CardData if there is one, otherwise the Original of the
        // EditCardInfo, otherwise null.
        CardData adaptor = null;

        if (m_cardDetailCardDataBuff != null)
        {
            adaptor = m_cardDetailCardDataBuff;
        }
        else if (m_cardDetailCardInfoBuff != null)
        {
            adaptor = m_cardDetailCardInfoBuff.Original;
        }
        return adaptor;
    }

    private void RequestCardDetailCommon(cardStatusView.TYPE type)
    {
        //引数記憶
        m_cardStatusViewType = type;

        // Path 0 is the middle image and path 1 the big image, in the same order SetImages reads
        // the textures.
        List<string> targetPathList = new List<string>();

        CardData data = GetCardDetailCardData();

        //middleImgは, ExtraCard の場合は Extra に飛ばす。
        if (data.rarity >= (int)Consts.RARITY.SS)
        {
            targetPathList.Add(Cards.GetExtraImagePath(data.middleImg));
        }
        else
        {
            targetPathList.Add(Utils.GetBigCardImagePath(data.middleImg));
        }

        //lImgはrarityをみて、ExtraCard の画像なら ExtraBig を相対パスを補完して NW 関連の処理に貼付ける
        targetPathList.Add(Cards.GetBigImagePath((Consts.RARITY)data.rarity, data.bigImg));

        //画像の非同期ダウンロード
        NetworkRequestManager.GetInstance().requestImagesByPath(targetPathList, OnDownloadCardImageComplete);
    }

    //画像ダウンロード完了
    private void OnDownloadCardImageComplete(
        int result,
        Texture2D[] texList
        )
    {
        //失敗処理
        if (result < 0 || texList == null || texList.Length < 2)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_YESNO,
                result,
                (_result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        //ロックを外す。
                        SetDialogLock(false);

                        //再度リクエスト
                        if (m_cardDetailCardDataBuff != null)
                        {
                            RequestCardDetail(m_cardDetailCardDataBuff, m_cardStatusViewType);
                        }
                        else if (m_cardDetailCardInfoBuff != null)
                        {
                            RequestCardDetail(m_cardDetailCardInfoBuff, m_cardStatusViewType);
                        }
                    }
                }
                );
            // Returns so the success path below does not run with missing textures.
            return;
        }

        //////成功時記述
        SetupInfo buff = null;
        // Gives the rarity for SetImages. It is the same card the SetupInfo below is built from,
        // since both use the same buffer order.
        CardData data = GetCardDetailCardData();

        if (m_cardDetailCardDataBuff != null)
        {
            buff = new SetupInfo(m_cardDetailCardDataBuff);
        }
        else if (m_cardDetailCardInfoBuff != null)
        {
            buff = new SetupInfo(m_cardDetailCardInfoBuff);
        }

        // In FOLLOWER_DETAIL mode the shown level is forced to one.
        if (m_cardStatusViewType == cardStatusView.TYPE.FOLLOWER_DETAIL)
        {
            buff.SetLvAsOne();
        }

        //テクスチャをセットする
        buff.SetImages(texList, data.rarity);

        m_StatusObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
        m_StatusObj.transform.parent = base.gameObject.transform;
        // Placed at local z -400 under this object, at unit scale.
        m_StatusObj.transform.localPosition = new Vector3(0.0f, 0.0f, -400.0f);
        m_StatusObj.transform.localScale = Vector3.one;

        cardStatusView status = m_StatusObj.GetComponent<cardStatusView>();
        status.Setup(
            buff,
            OnCardStatusViewCloseComplete,
            m_cardStatusViewType
            );
        
        // The legend handler is removed in OnCardStatusViewCloseComplete before the view is
        // destroyed.
        status.OnLegendActive += OnTapLegendButton;
        // The dialog lock set by RequestCardDetail is released only here or on a retry.
        SetDialogLock(false);
    }

    //レジェンドの画面を透明化する場合はダイアログが消え る
    public void OnTapLegendButton(bool _isLegend)
    {
        // When legend mode is on, the window and any open exchange dialog are hidden; when it is
        // off, they are shown again.
        if (this.m_window != null)
        {
            this.m_window.gameObject.SetActive(!_isLegend);
        }

        if (this.m_exchangeDialogObj != null)
        {
            this.m_exchangeDialogObj.SetActive(!_isLegend);
        }
    }

    //カードステータス画面が完全に閉じた時にDestoryするための処理
    private void OnCardStatusViewCloseComplete(int result)
    {
        // Unsubscribes the legend handler, then destroys the view and clears the field, so a
        // repeated close does nothing.
        if (m_StatusObj != null)
        {
            cardStatusView status = m_StatusObj.GetComponent<cardStatusView>();
            if (status != null)
            {
                status.OnLegendActive -= OnTapLegendButton;
            }
            Destroy(m_StatusObj);
            m_StatusObj = null;
        }
    }

    public List<EditCardInfo> GetSettingCardInfoList()
    {
        return m_window.GetSettingCardInfoList();
    }

    public void LockWindow()
    {
        m_window.Lock();
    }

    /// <summary>
    /// ダイアログのロックを行う。Viewはロックをしないと, ドラッグとかで個数が増えるので注意。
    /// </summary>
    private void SetDialogLock(bool flag)
    {
        // Without an open dialog the lock request is ignored, so detail views opened from the
        // window alone are not guarded.
        if (this.m_dialog != null)
        {
            m_dialog.SetLock(flag);
        }
    }
}
