using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 金箱迷宮のクエストダイアログ (マップのアイコン1つ分のグループの商品一覧と、その詳細).
/// </summary>
public class GoldDungeonQuestDialog : EL_Singleton<GoldDungeonQuestDialog>
{
    /// <summary>
    /// 開閉の時間.
    /// </summary>
    private const float OPEN_TIME = 0.2f;

    /// <summary>
    /// 商品バナーの間隔.
    /// </summary>
    private const float PRODUCT_INTERVAL = 110f;

    /// <summary>
    /// 詳細ウィンドウ位置.
    /// </summary>
    private static readonly Vector3 DETAIL_WINDOW_POSITION = new Vector3(0, 60, -10);

    /// <summary>
    /// トップバナー.
    /// </summary>
    [SerializeField]
    private MeshRenderer m_topBanner;

    /// <summary>
    /// 背景アセットの親.
    /// </summary>
    [SerializeField]
    private GameObject m_bgParent;

    /// <summary>
    /// 商品バナーの親.
    /// </summary>
    [SerializeField]
    private GameObject m_productParent;

    /// <summary>
    /// 戻るボタン.
    /// </summary>
    [SerializeField]
    private EX2D_Button m_backButton;

    /// <summary>
    /// 戻るボタンの文字.
    /// </summary>
    [SerializeField]
    private exSpriteFont m_backFont;

    /// <summary>
    /// 表示中のグループ.
    /// </summary>
    private GoldDungeonGroupList.Group m_group;

    /// <summary>
    /// グループの情報.
    /// </summary>
    private GoldDungeonGroupInfo m_groupInfo;

    /// <summary>
    /// ダウンロードした画像.
    /// </summary>
    private Dictionary<string, Texture2D> m_textures = new Dictionary<string, Texture2D>();

    /// <summary>
    /// グループのトップバナー.
    /// </summary>
    private Texture2D m_groupBanner;

    /// <summary>
    /// 商品詳細のキャッシュ.
    /// </summary>
    private Dictionary<int, GoldDungeonProductInfo> m_productInfoCache = new Dictionary<int, GoldDungeonProductInfo>();

    /// <summary>
    /// 表示中の詳細ウィンドウ.
    /// </summary>
    private GoldDungeonQuestDetailWindow m_detailWindow;

    /// <summary>
    /// 図鑑ウィンドウ.
    /// </summary>
    private GuildEventPictBookWindow m_pictBookWindow;

    /// <summary>
    /// Stays false while the dialog or a child window is opening, closing or waiting on a request;
    /// OnPressed ignores every button until it is set back to true.
    /// </summary>
    private bool m_inputEnable;

    /// <summary>
    /// Starts as an empty delegate that the event accessors never remove, so Close can invoke it
    /// without a null check.
    /// </summary>
    private Action m_onClosed = delegate
    {
    };

    /// <summary>
    /// 閉じた時.
    /// </summary>
    public event Action OnClosed
    {
        add
        {
            this.m_onClosed = (Action)Delegate.Combine(this.m_onClosed, value);
        }
        remove
        {
            this.m_onClosed = (Action)Delegate.Remove(this.m_onClosed, value);
        }
    }

    /// <summary>
    /// グループのダイアログを開く.
    /// </summary>
    /// <param name="group">マップのアイコンのグループ.</param>
    public void Open(GoldDungeonGroupList.Group group)
    {
        this.m_group = group;
        this.m_inputEnable = false;
        this.m_backFont.text = GameString.GetString("SYS_BACK");
        this.m_backFont.Commit();
        // Collapsed to zero height so the dialog stays hidden while group info and assets load;
        // OpenProcess scales it back to 1.
        this.transform.localScale = new Vector3(1f, 0f, 1f);
        // Swipe is disabled and the back button pushed here; Close undoes both, so the two must
        // stay paired.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
        EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(this.m_backButton);
        this.RequestGroupInfo();
    }

    private void RequestGroupInfo()
    {
        var postDataList = new ArrayList();
        postDataList.Add(new PostData("ggid", this.m_group.groupID));

        var action = new GoldDungeonQuestAction();
        action.preparePostData(postDataList, null);
        action.OnComplete += this.OnGroupInfoComplete;
        action.Connect();
    }

    /// <summary>
    /// A negative result is a failed request. In the retry dialog, NO moves to the FATAL scene and
    /// any other answer resends the same request, with no retry limit.
    /// </summary>
    private void OnGroupInfoComplete(int result)
    {
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.RETRY, result, (int _result) =>
            {
                if (_result == DialogManager.RESULT_NO)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    return;
                }
                this.RequestGroupInfo();
            }, 0);
            return;
        }

        // The parsed group info is read from GameManager after a successful request, not from the
        // callback.
        this.m_groupInfo = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonGroupInfo();
        this.StartCoroutine(this.OpenProcess());
    }

    /// <summary>
    /// 素材をダウンロードして開く.
    /// </summary>
    /// <returns>コルーチン.</returns>
    private IEnumerator OpenProcess()
    {
        var manager = EL_Singleton<GoldDungeonManager>.GetInstance();
        // Downloads run one after another. Textures are stored in m_textures by image name, and
        // the banners look them up by that key later.
        yield return this.StartCoroutine(manager.DownloadBGM(this.m_groupInfo.GetBGMList()));
        yield return this.StartCoroutine(manager.DownloadVoice(this.m_groupInfo.GetVoiceList()));
        yield return this.StartCoroutine(NetworkRequestManager.GetInstance().DownloadTexture(this.m_groupInfo.GetTextureList(), this.m_textures));

        var group = this.m_groupInfo.gldGrDt;
        // A background is created only when the group names a banner asset; CreateBackground
        // receives whatever was loaded.
        if (group != null && !string.IsNullOrEmpty(group.bBnrAstNm))
        {
            var commandList = new List<LoadCommand>();
            commandList.Add(new LoadCommand(group.bBnrAstNm, group.bBnrAstVer, string.Empty));
            yield return this.StartCoroutine(manager.DownloadResource(commandList, this.CreateBackground));
        }

        if (group != null)
        {
            // A null image name becomes an empty key because Dictionary throws on a null key. If
            // nothing matches, m_groupBanner stays null and the top banner is hidden.
            this.m_textures.TryGetValue(group.bigBannerImg ?? string.Empty, out this.m_groupBanner);
            this.PlayGroupBGM(group);
        }

        // Time 0 so the group banner appears at full height as soon as the dialog opens.
        this.SetupTopBanner(this.m_groupBanner, true, 0f);
        this.CreateProductList();

        iTween.ScaleTo(this.gameObject, iTween.Hash("y", 1.0f, "time", OPEN_TIME, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
        // Input is enabled only after the scale-in time has passed, so taps during the animation
        // are ignored.
        yield return new WaitForSeconds(OPEN_TIME);

        this.m_inputEnable = true;
    }

    private void CreateBackground(Dictionary<string, ResourceHolder> loadedResourceDictionary)
    {
        foreach (var holder in loadedResourceDictionary.Values)
        {
            // Every loaded resource is placed under m_bgParent at the origin with unit scale.
            var bg = (GameObject)Instantiate(holder.Resource);
            bg.transform.parent = this.m_bgParent.transform;
            bg.transform.localPosition = Vector3.zero;
            bg.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// グループのBGMを再生.
    /// </summary>
    /// <param name="group">グループ全体の情報.</param>
    private void PlayGroupBGM(GoldDungeonGroupInfo.Group group)
    {
        // With no BGM entry, the current BGM keeps playing. Only the first entry is ever used.
        if (group.bgm == null || group.bgm.Length == 0)
        {
            return;
        }

        var bgm = group.bgm[0];
        var bgmParam = new SoundManager.BgmParam();
        bgmParam.bgmId = (int)bgm.asset;
        bgmParam.bundleVersionID = bgm.ver;
        if (bgm.HasIntro)
        {
            bgmParam.introBgmId = (int)bgm.introAsset;
            bgmParam.introSecLength = bgm.introBgmLength;
        }
        EL_Singleton<SoundManager>.GetInstance().PlayBgmWithParam(bgmParam, null);
    }

    /// <summary>
    /// 商品のバナーを並べる.
    /// </summary>
    private void CreateProductList()
    {
        // A null product list leaves the dialog with no product banners.
        if (this.m_groupInfo.gldPd == null)
        {
            return;
        }

        for (int i = 0; i < this.m_groupInfo.gldPd.Length; i++)
        {
            var product = this.m_groupInfo.gldPd[i];
            // Banners stack downward 110 apart; for example, i = 2 is placed at y = -220.
            var banner = (GameObject)Instantiate(Resources.Load("Prefabs/GoldDungeon/GoldDungeonProductBanner"));
            // OnPressed switches on this name and uses ButtonID as the index into gldPd, so both
            // must stay in step with it.
            banner.name = "ProductButton";
            banner.transform.parent = this.m_productParent.transform;
            banner.transform.localPosition = new Vector3(0, -PRODUCT_INTERVAL * i, 0);
            banner.transform.localScale = Vector3.one;

            var button = banner.GetComponent<EX2D_Button>();
            button.ButtonID = i;
            button.CallBackClass = this.gameObject;
            button.MethodToInvoke = "OnPressed";

            Texture2D bannerTex;
            // The banner keeps its prefab texture when there is no event dungeon or its image was
            // not downloaded.
            if (product.eventDungeon != null && this.m_textures.TryGetValue(product.eventDungeon.bannerImg ?? string.Empty, out bannerTex))
            {
                banner.GetComponent<MeshRenderer>().material.mainTexture = bannerTex;
            }
        }
    }

    /// <summary>
    /// トップバナーの表示.
    /// </summary>
    /// <param name="bannerTex">バナー画像.</param>
    /// <param name="isGroupBanner">グループのバナーか (商品のバナーでないか).</param>
    /// <param name="time">切り替えの時間.</param>
    public void SetupTopBanner(Texture2D bannerTex, bool isGroupBanner, float time)
    {
        // A null texture hides the top banner and leaves the product list's visibility unchanged.
        this.m_topBanner.gameObject.SetActive(bannerTex != null);
        if (bannerTex == null)
        {
            return;
        }

        this.m_topBanner.material.mainTexture = bannerTex;
        // The product list is shown only under the group banner; a product banner hides it.
        this.m_productParent.SetActive(isGroupBanner);

        // Height is reset to zero first so the banner grows in again on every switch.
        this.m_topBanner.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        iTween.ScaleTo(this.m_topBanner.gameObject, iTween.Hash("y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
    }

    /// <summary>
    /// ボタン押下 (このダイアログと詳細ウィンドウのボタン).
    /// </summary>
    /// <param name="button">押されたボタン.</param>
    public void OnPressed(EX2D_Button button)
    {
        if (!this.m_inputEnable)
        {
            return;
        }

        // Dispatch is by GameObject name, and the detail window's buttons are routed here too, so
        // these names must match the prefab object names.
        switch (button.name)
        {
            case "ProductButton":
                this.StartCoroutine(this.OpenQuestDetail(this.m_groupInfo.gldPd[button.ButtonID]));
                break;
            case "BuyButton":
                this.OpenBuyDialog();
                break;
            case "PictBookButton":
            case "SmallPictBookButton":
                this.StartCoroutine(this.OpenPictBook());
                break;
            case "WebViewButton":
                this.OpenWebView();
                break;
            case "BackButton":
                // Back closes an open detail window first; only a later back closes the dialog.
                if (this.m_detailWindow != null)
                {
                    this.ExitQuestDetail();
                }
                else
                {
                    this.StartCoroutine(this.Close());
                }
                break;
        }
    }

    /// <summary>
    /// 商品の詳細を開く.
    /// </summary>
    /// <param name="product">商品.</param>
    /// <returns>コルーチン.</returns>
    private IEnumerator OpenQuestDetail(GoldDungeonProduct product)
    {
        // Input stays off until the detail window has initialized and finished opening.
        this.m_inputEnable = false;

        var obj = (GameObject)Instantiate(Resources.Load("Prefabs/GoldDungeon/GoldDungeonQuestDetailWindow"));
        obj.transform.parent = this.transform;
        obj.transform.localPosition = DETAIL_WINDOW_POSITION;
        this.m_detailWindow = obj.GetComponent<GoldDungeonQuestDetailWindow>();

        var description = new GoldDungeonQuestDetailWindow.Description();
        description.product = product;
        description.textures = this.m_textures;
        // productInfo stays null when the product has not been cached yet.
        this.m_productInfoCache.TryGetValue(product.id, out description.productInfo);

        yield return this.StartCoroutine(this.m_detailWindow.Initialize(description));
        // The voice starts after Initialize and before the open animation.
        this.PlayProductVoice(product);
        yield return this.StartCoroutine(this.m_detailWindow.Open(OPEN_TIME));

        this.m_inputEnable = true;
    }

    private void PlayProductVoice(GoldDungeonProduct product)
    {
        if (product.voice == null || product.voice.Length == 0)
        {
            return;
        }

        EL_Singleton<SoundManager>.GetInstance().PlayVoice(product.voice[0].asset, SoundManager.VOICE_GROUP.GoldDungeon, SoundManager.VOICE_PRIORITY.SYSTEM, null);
    }

    /// <summary>
    /// 商品の詳細を閉じる.
    /// </summary>
    public void ExitQuestDetail()
    {
        if (this.m_detailWindow == null)
        {
            return;
        }

        // The field is cleared at once so later presses treat the detail as closed; the coroutine
        // keeps its own reference to destroy the window.
        this.StartCoroutine(this.CloseQuestDetail(this.m_detailWindow));
        this.m_detailWindow = null;
    }

    private IEnumerator CloseQuestDetail(GoldDungeonQuestDetailWindow window)
    {
        this.m_inputEnable = false;
        yield return this.StartCoroutine(window.Close(OPEN_TIME));
        Destroy(window.gameObject);

        // Puts back the group banner, which also shows the product list again.
        this.SetupTopBanner(this.m_groupBanner, true, OPEN_TIME);
        this.m_inputEnable = true;
    }

    /// <summary>
    /// 商品詳細をキャッシュする. 受け取っていない報酬があれば受け取る.
    /// </summary>
    /// <param name="productId">商品ID.</param>
    /// <param name="productInfo">商品詳細.</param>
    public void SetProductInfoCache(int productId, GoldDungeonProductInfo productInfo)
    {
        // Overwrites any earlier entry for this id. It is stored before the reward check so a
        // later OpenQuestDetail finds it.
        this.m_productInfoCache[productId] = productInfo;

        if (productInfo.userGldPdClr == null)
        {
            return;
        }

        // At most one reward request is sent per call, however many entries qualify, because the
        // request carries only the product id.
        foreach (var reward in productInfo.userGldPdClr)
        {
            if (reward.d != null && !reward.r)
            {
                this.RequestAcceptReward(productId);
                return;
            }
        }
    }

    /// <summary>
    /// Uses the same retry and FATAL handling as the group info request.
    /// </summary>
    private void RequestAcceptReward(int productId)
    {
        var postDataList = new ArrayList();
        postDataList.Add(new PostData("gpid", productId));

        var action = new GoldDungeonRewardAction();
        action.preparePostData(postDataList, null);
        action.OnComplete += (int result) =>
        {
            if (result < 0)
            {
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.RETRY, result, (int _result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                        return;
                    }
                    this.RequestAcceptReward(productId);
                }, 0);
                return;
            }

            this.OnAcceptReward(productId, EL_Singleton<GameManager>.GetInstance().GetGoldDungeonAcceptReward());
        };
        action.Connect();
    }

    /// <summary>
    /// 報酬を受け取った後、商品とマップの表示状態を更新する.
    /// </summary>
    /// <param name="productId">商品ID.</param>
    /// <param name="reward">受け取り結果.</param>
    private void OnAcceptReward(int productId, GoldDungeonAcceptReward reward)
    {
        // Every product with a matching id is updated, duplicates included.
        foreach (var product in this.m_groupInfo.gldPd)
        {
            if (product.id == productId)
            {
                product.viewState = reward.productViewState;
            }
        }

        EL_Singleton<GoldDungeonManager>.GetInstance().ChangeMapViewState(reward.groupViewStates);

        // A dialog is shown only when the reward was sent as a present.
        if (reward.present)
        {
            this.OpenOKDialog(string.Empty, GameString.GetString("GD_REWARD_PRESENT"), null);
        }
    }

    /// <summary>
    /// 購入の確認.
    /// </summary>
    private void OpenBuyDialog()
    {
        // Reached only from the detail window's BuyButton, so m_detailWindow must be set.
        var product = this.m_detailWindow.Product;
        var productInfo = this.m_detailWindow.ProductInfo;
        // Uses the detailed price once it is loaded, else the list price; for example, 12345 is
        // shown as "12,345" by "#,0".
        int price = (productInfo != null && productInfo.gldPd != null) ? productInfo.gldPd.price : product.price;

        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.YESNO, null, string.Format(GameString.GetString("GD_QUEST_BUY"), price.ToString("#,0")));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) =>
        {
            if (result == DialogManager.RESULT_YES)
            {
                // product is captured when the dialog opens, so YES buys that product even if the
                // detail window changes.
                this.RequestBuy(product.id);
            }
        });
    }

    private void RequestBuy(int productId)
    {
        this.m_inputEnable = false;

        var postDataList = new ArrayList();
        postDataList.Add(new PostData("gpid", productId));

        var action = new GoldDungeonBuyAction();
        action.preparePostData(postDataList, null);
        action.OnComplete += (int result) =>
        {
            // Input is restored before the result check so an error does not leave the dialog
            // locked.
            this.m_inputEnable = true;

            // 所持金不足などはresultuで返る.
            int resultu = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonBuyProduct().resultu;
            // A request that succeeds at the transport level but has a negative resultu is treated
            // as an error with resultu's code.
            if (result >= 0 && resultu < 0)
            {
                result = resultu;
            }

            if (result < 0)
            {
                // OK-only dialog: a failed purchase is not resent.
                EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_TYPE.OK, result, null, 0);
                return;
            }

            // 開放されたクエストをイベントの一覧で開く.
            this.m_detailWindow.OpenButtonEnable(false, OPEN_TIME);
            EL_Singleton<AreaManager>.GetInstance().InvokeGuild();
        };
        action.Connect();
    }

    /// <summary>
    /// 商品の図鑑を開く.
    /// </summary>
    /// <returns>コルーチン.</returns>
    private IEnumerator OpenPictBook()
    {
        var productInfo = this.m_detailWindow.ProductInfo;
        // Without a card list nothing opens and input stays enabled.
        if (productInfo == null || productInfo.gldPdCc == null)
        {
            yield break;
        }

        this.m_inputEnable = false;
        // The window is created once and reused on later opens.
        if (this.m_pictBookWindow == null)
        {
            var obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventPictBookWindow"));
            this.m_pictBookWindow = obj.GetComponent<GuildEventPictBookWindow>();
            this.m_pictBookWindow.transform.parent = this.transform;
            this.m_pictBookWindow.transform.localPosition = new Vector3(0, 0, -70);
        }

        var description = new GoldDungeonPictBookWindow.Description();
        description.cardList = productInfo.gldPdCc;
        // The picture book shows whichever texture the top banner holds at this moment.
        description.topBanner = this.m_topBanner.material.mainTexture;

        // Input comes back through the callback handed to Initialize, not when Open finishes.
        yield return this.StartCoroutine(this.m_pictBookWindow.Initialize(description, null, null, null, null, null, () =>
        {
            this.m_inputEnable = true;
        }));
        yield return this.StartCoroutine(this.m_pictBookWindow.Open(OPEN_TIME));
    }

    /// <summary>
    /// 商品の説明 (Webビュー) を開く.
    /// </summary>
    private void OpenWebView()
    {
        var productInfo = this.m_detailWindow.ProductInfo;
        if (productInfo == null || productInfo.gldPd == null)
        {
            return;
        }

        var detail = productInfo.gldPd;
        string url = detail.eventHelpUrl;
        // eventHelpUrl is preferred and help.url is the fallback; with neither, nothing opens.
        if (string.IsNullOrEmpty(url) && detail.help != null)
        {
            url = detail.help.url;
        }
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        string title = (detail.help != null && !string.IsNullOrEmpty(detail.help.title)) ? detail.help.title : GameString.GetString("GD_WEB_VIEW");
        Instantiate(Resources.Load("Prefabs/System/Notification"));
        // The URL is a path appended to HOST.
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + url, title, true);
    }

    /// <summary>
    /// OKダイアログを開く.
    /// </summary>
    /// <param name="title">タイトル.</param>
    /// <param name="text">本文.</param>
    /// <param name="onClose">閉じた時.</param>
    public void OpenOKDialog(string title, string text, Action<int> onClose)
    {
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_TYPE.OK, title, text);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onClose);
    }

    /// <summary>
    /// 伝説の扉の発動中はダイアログを隠す.
    /// </summary>
    /// <param name="isLegend">伝説の扉が発動中か.</param>
    public void OnLegenButtonPressed(bool isLegend)
    {
        // Deactivating the object also stops any coroutine running on it.
        this.gameObject.SetActive(!isLegend);
    }

    /// <summary>
    /// ダイアログを閉じる.
    /// </summary>
    /// <returns>コルーチン.</returns>
    private IEnumerator Close()
    {
        this.m_inputEnable = false;
        iTween.ScaleTo(this.gameObject, iTween.Hash("y", 0.0f, "time", OPEN_TIME, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true));
        yield return new WaitForSeconds(OPEN_TIME);

        // Undoes what Open pushed and disabled, after the close animation finishes.
        EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(this.m_backButton);
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
        EL_Singleton<GoldDungeonManager>.GetInstance().PlayDefaultBGM();

        // Handlers run before the object is destroyed.
        this.m_onClosed();
        Destroy(this.gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Downloaded textures belong to this dialog and are destroyed with it, including any the
        // child windows were given.
        foreach (var tex in this.m_textures.Values)
        {
            Utils.DestroyTexture(tex);
        }
        this.m_textures.Clear();
    }
}
