/*
 * Drives the art-board vote window: it builds the window from a downloaded asset on the first
 * call, restores the last viewed page and series, and loads images before showing them. Image
 * loading has two paths. UpdateSeriesEvent downloads all of a page's images and then the selected
 * series' art, ending in OnCompleteDownloadAllImage. Picking a logo reloads only the art, ending
 * in OnCompleteDownloadArtImage. Cameras and buttons are disabled while loading and re-enabled in
 * those callbacks, and each callback writes the page and selection to save data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// アートボード投票　UIWindow制御
/// </summary>
public class ArtVoteWindowController : AwardVoteEventWindowControllerBase {
    #region MemberVariable
    /// <summary>
    /// Set once in Initialize; a non-null value makes later Initialize calls skip rebuilding the
    /// window and re-adding components.
    /// </summary>
    private ArtVoteWindow     m_window;

    private AwardUIButton     m_artDisplayButton;
    /// <summary>
    /// Sub camera on the window's art root; its DisplayObjects receive the art textures, and it
    /// drives swipe and auto scrolling.
    /// </summary>
    private AwardUISubCamera  m_artCamCtrl;
    /// <summary>
    /// Built on the first SetArtTexture call from the sub camera's display objects and reused
    /// afterwards; renderer i receives texture i.
    /// </summary>
    private List<Renderer>    m_artRendererList;
    #endregion

    #region Accessor
    protected ArtVoteWindow Window {
        get { return m_window; }
    }
    protected AwardUIButton ArtDisplayButton {
        get { return m_artDisplayButton; }
    }
    public AwardUISubCamera ArtCamCtrl {
        get { return m_artCamCtrl; }
    }
    #endregion

    #region MechanismMethod
    /// <summary>
    /// ウィンドウ初期化メソッド
    /// </summary>
    public bool Initialize() {
        AwardResourceDataManager dataMng = EL_Singleton<AwardResourceDataManager>.GetInstance();
        if (dataMng == null) {
            return false;
        }

        if (m_window == null) {
            // Instantiates the window from the downloaded asset named by the art asset data; if
            // nothing is created, initialization reports failure.
            GameObject windowObj = (GameObject)Instantiate(dataMng.GetDownloadAsset(dataMng.GetArtAssetData().FileName));
            if (windowObj == null) {
                return false;
            }
            Transform windowTrans = windowObj.transform;
            windowTrans.parent = this.transform;
            Utils.InitTransform(windowTrans);
            m_window = windowObj.AddComponent<ArtVoteWindow>();
            if (Window == null) {
                return false;
            }
            //親子構造の状態で取得した方が、構築しやすいかと思われるので
            Window.Parse();

            // Base setup, camera and display button registration run only on first build, so
            // repeated Initialize calls add no duplicate components or duplicate AllUIButtons
            // entries.
            Initialize(Window);
            RegisterCamera();
            RegisterArtDisplayButton();

        }

        // Cameras stay off until the OnOpen callback below re-enables them together with the
        // buttons.
        SetAllCameraDisable();

        //ランキングIDを取る
        m_myRankingId = EL_Singleton<AwardResourceDataManager>.I.GetArtRankingId();
        //画像更新処理
        AwardViewLogData.EventPageData data = EL_Singleton<AwardResourceDataManager>.I.PageViewLogData.GetEventPageLogData(MyRankingId);
        // A negative SelectSeriesIndex means no saved selection, so the window starts at page 0
        // with series 0. Otherwise the saved page and series are restored.
        if (data.SelectSeriesIndex < 0) {
            m_currentPage = 0;  //最初っからにする
            UpdateSeriesEvent(m_currentPage);   //ページ起動処理
        }
        else {
            m_currentPage       = data.PageNum;             //ページ上書きする
            UpdateSeriesEvent(m_currentPage, data.SelectSeriesIndex);   //ページ起動処理
        }
        //投票券更新処理
        UpdateTicketCount();

        //開放処理を行う
        OnOpen(() => {
            SetAllButtonEnable();
            SetAllCameraEnable();
        });
        return true;
    }

    /// <summary>
    /// カメラ登録処理
    /// </summary>
    void RegisterCamera() {
        if(Window.EventArtRoot != null) {
            m_artCamCtrl = Window.EventArtRoot.AddComponent<AwardUISubCamera>();
            ArtCamCtrl.Parse();
        }
    }

    /// <summary>
    /// 画像表示用ボタン登録処理
    /// </summary>
    void RegisterArtDisplayButton() {
        m_artDisplayButton = m_window.EventArtRoot.AddComponent<AwardUIButton>();
        if (ArtDisplayButton == null) {
            return;
        }
        // Id 300 is the only id OnSwipedDisplay accepts; click scaling and click sound are turned
        // off for this swipe surface.
        ArtDisplayButton.Initialize(OnSwipedDisplay, null, null, 300, false);
        EX2D_Button exButton = ArtDisplayButton.GetComponent<EX2D_Button>();
        if (exButton != null) {
            exButton.ButtonScaleAction  = false;
            exButton.UseClickSound      = false;
        }
        // Adding the button to AllUIButtons lets the base enable and disable calls cover it too.
        AllUIButtons.Add(ArtDisplayButton);
    }

    /// <summary>
    /// アート用テクスチャ登録メソッド
    /// </summary>
    /// <param name="_textures"></param>
    void SetArtTexture(Texture2D[] _textures) {
        // A null or empty array leaves the current renderers and their visibility unchanged.
        if(_textures == null || _textures.Length < 1) {
            return;
        }
        //取得したテクスチャを当てる
        if (m_artRendererList != null) {
            // Renderers beyond the texture count are cleared and hidden. For example, with 5
            // renderers and 3 textures, renderers 0–2 are shown and 3–4 are hidden. Textures
            // beyond the renderer count are ignored.
            for (int i=0, loop=m_artRendererList.Count; i<loop; i++) {
                if (i < _textures.Length) {
                    m_artRendererList[i].material.mainTexture = _textures[i];
                    m_artRendererList[i].gameObject.SetActive(true);
                }
                else {
                    m_artRendererList[i].material.mainTexture = null;
                    m_artRendererList[i].gameObject.SetActive(false);
                }
            }
        }
        else {
            if (ArtCamCtrl == null) {
                return;
            }
            // First-call path: the renderer list is collected once from the camera's display
            // objects, and then textures are applied as in the branch above.
            List<GameObject> objList = ArtCamCtrl.DisplayObjects;
            if (objList == null || objList.Count < 1) {
                return;
            }
            //回転表示用のテクスチャを生成する
            m_artRendererList = new List<Renderer>();
            for (int i=0; i<objList.Count; i++) {
                m_artRendererList.Add(objList[i].GetComponent<Renderer>());
            }
            //取得したテクスチャを当てる
            for (int i=0, loop=m_artRendererList.Count; i<loop; i++) {
                if (i < _textures.Length) {
                    m_artRendererList[i].material.mainTexture = _textures[i];
                    m_artRendererList[i].gameObject.SetActive(true);
                }
                else {
                    m_artRendererList[i].material.mainTexture = null;
                    m_artRendererList[i].gameObject.SetActive(false);
                }
            }
        }
    }
    #endregion

    #region Override Supporter Method
    /// <summary>
    /// 全てのカメラ無効メソッド
    /// </summary>
    public override void SetAllCameraDisable() {
        base.SetAllCameraDisable();
        // The art sub camera is switched along with the base cameras, so every caller of this
        // method also stops the art view.
        ArtCamCtrl.DisableCamera();
    }
    /// <summary>
    /// 全てのカメラ有効メソッド
    /// </summary>
    public override void SetAllCameraEnable() {
        base.SetAllCameraEnable();
        ArtCamCtrl.EnableCamera();
    }

    #endregion
    
    #region Override Method
    /// <summary>
    /// ボタン押下時処理メソッド
    /// </summary>
    /// <param name="_id"></param>
    public override void OnPressedButton(int _id) {
        base.OnPressedButton(_id);
        //ページ切り替え操作か?
        if (_id == 102 || _id == 104) {
            OnPressedArrowButton(_id);
        }
        //ロゴ押下イベントか?
        else {
            OnPressedLogoButton(_id);
        }
    }
    /// <summary>
    /// 画像表示用ボタンスワイプイベント
    /// </summary>
    /// <param name="_id"></param>
    /// <param name="_moveVector"></param>
    public void OnSwipedDisplay(int _id, Vector3 _moveVector) {
        if (_id != 300) {
            return;
        }
        // A rightward or zero horizontal move sets the flag; a leftward move clears it.
        bool  flag = false;
        if (_moveVector.x >= 0) {
            flag       = true;
        }
        // Dividing the move by touch time gives a speed; for example, (120,0,0) over 0.4 s becomes
        // (300,0,0). A touch time of zero or less divides by 1 instead.
        Vector3 vec = _moveVector / (ArtDisplayButton.TouchTime > 0f ? ArtDisplayButton.TouchTime : 1f);
        ArtCamCtrl.SwipeScroll(flag, vec);
    }

    /// <summary>
    /// 次ボタンイベント生成処理メソッド
    /// </summary>
    /// <param name="_id"></param>
    public override void OnPressedCurrentInfoButton(int _id) {
        // Only id 107 is handled; the cameras are turned off before the base class acts.
        if (_id != 107) {
            return;
        }
        SetAllCameraDisable();
        base.OnPressedCurrentInfoButton(_id);
    }

    /// <summary>
    /// 矢印ボタン押下時処理メソッド
    /// </summary>
    /// <param name="_id"></param>
    void OnPressedArrowButton(int _id) {
        // Pages wrap around. With m_maxPage 4, pressing 102 on page 0 gives -1, which becomes 3;
        // pressing 104 on page 3 gives 4 % 4 = 0.
        int nextPage    = 0;
        if (_id == 102) {
            nextPage    = m_currentPage - 1;
        }
        else {
            nextPage    = (m_currentPage + 1) % m_maxPage;
        }
        if (nextPage < 0) {
            nextPage    += m_maxPage;
        }
        UpdateSeriesEvent(nextPage);
    }

    /// <summary>
    /// ロゴ押下時処理メソッド
    /// </summary>
    /// <param name="_id"></param>
    void OnPressedLogoButton(int _id) {
        // Re-selecting the current series only re-enables the buttons and skips the art reload.
        if (m_currentSelectIndex == _id) {
            SetAllButtonEnable();
            return;
        }
        UpdateArtImage(_id);
        //枠の位置を切り替える
        m_window.SetSelectedFramePosition(_id);
    }

    /// <summary>
    /// 戻るボタン押下時処理メソッド
    /// </summary>
    /// <param name="_id"></param>
    public override void OnPressedBackButton(int _id) {
        if (_id != 100) {
            return;
        }
        // Buttons are disabled and the selection is saved before the close animation. The callback
        // then unregisters this controller, pops the award state and destroys this object.
        SetAllButtonDisable();
        UpdateSaveData();
        //クローズ処理
        OnClose(() => {
            EL_Singleton<AwardUIManager>.I.UnRegisterController<ArtVoteWindowController>();
            EL_Singleton<AwardManager>.I.PopState();
            Destroy(base.gameObject);
        });
    }

    /// <summary>
    /// シリーズ分のイベント更新処理メソッド
    /// </summary>
    /// <param name="nextPage"></param>
    /// <param name="_currentSelectIndex"></param>
    void UpdateSeriesEvent(int nextPage, int _currentSelectIndex = 0) {
        // Old page resources are disposed before m_currentEventData is replaced, so disposal
        // targets the page being left.
        SetAllCameraDisable();

        SetDisableLogo();

        //現状ページの解放処理を行う
        DisposeEventResources(m_currentEventData);

        m_currentEventData      = EL_Singleton<AwardResourceDataManager>.I.GetVoteEventData(nextPage);
        m_currentSelectIndex    = _currentSelectIndex;

        //画像ダウンロードリクエスト
        DownloadRequestAllImage(m_currentEventData, m_currentSelectIndex, () => {
            DownloadRequestArtImage(m_currentEventData, m_currentSelectIndex, OnCompleteDownloadAllImage);
        });

        //シリーズ更新
        m_currentPage           = nextPage;
    }

    /// <summary>
    /// 全画像のダウンロードが完了した時の処理メソッド
    /// </summary>
    void OnCompleteDownloadAllImage() {
        AwardResourceDataManager dataMng = EL_Singleton<AwardResourceDataManager>.I;

        //登録処理
        //バナーに登録する
        string bannerPath = AwardResourceDataManager.GetBannerPath(m_currentEventData.BannerImagePath);
        SetBannerTexture(dataMng.GetTexture(bannerPath));

        //ロゴに登録する
        List<string> logoPath = new List<string>();
        // Series with an empty logo path are skipped, so the array holds textures only for series
        // that have a logo.
        for (int i = 0; i < m_currentEventData.SeriesInfo.Count; i++) {
            if (string.IsNullOrEmpty(m_currentEventData.SeriesInfo[i].LogoImagePath)) {
                continue;
            }
            logoPath.Add(AwardResourceDataManager.GetLogoPath(m_currentEventData.SeriesInfo[i].LogoImagePath));
        }
        Window.SetTextureAndActivation(dataMng.GetTextures(logoPath.ToArray()));

        //画像更新処理
        logoPath = new List<string>();
        // Art paths come from the selected series; empty entries are skipped.
        List<string> artImagePath = m_currentEventData.SeriesInfo[m_currentSelectIndex].ArtImages;
        for (int i = 0; i < artImagePath.Count; i++) {
            if (string.IsNullOrEmpty(artImagePath[i])) {
                continue;
            }
            logoPath.Add(AwardResourceDataManager.GetArtPath(artImagePath[i]));
        }

        // Auto scroll is sized to the number of textures returned, or 0 when GetTextures returns
        // null.
        Texture2D[] texture = dataMng.GetTextures(logoPath.ToArray());
        SetArtTexture(texture);
        //自動スクロール初期化
        ArtCamCtrl.InitializeAutoScroll((texture == null) ? 0 : texture.Length);
        //枠の位置を切り替える
        m_window.SetSelectedFramePosition(m_currentSelectIndex);
        //セーブデータ更新処理
        UpdateSaveData();

        // Buttons, cameras and logos are re-enabled only here, after every image on the page has
        // been applied.
        SetAllButtonEnable();

        //カメラ有効化
        SetAllCameraEnable();
        SetEnableLogo();
    }

    /// <summary>
    /// 画像更新処理メソッド
    /// </summary>
    /// <param name="_logoId"></param>
    void UpdateArtImage(int _logoId) {
        // Only the art camera is turned off; the banner and logos stay visible while the new art
        // loads.
        ArtCamCtrl.DisableCamera();

        //現在利用中の画像を解放する
        DisposeEventSeriesArts(m_currentEventData, m_currentSelectIndex);

        // The index changes after disposal, so the previous series' art is the set that gets
        // released.
        m_currentSelectIndex = _logoId;

        DownloadRequestArtImage(m_currentEventData, m_currentSelectIndex, OnCompleteDownloadArtImage);
    }

    /// <summary>
    /// アート画像ダウンロード完了時処理メソッド
    /// </summary>
    void OnCompleteDownloadArtImage() {
        // Repeats the art half of OnCompleteDownloadAllImage; the banner, logos and frame position
        // stay as they are.
        AwardResourceDataManager dataMng = EL_Singleton<AwardResourceDataManager>.GetInstance();

        List<string> artImagePath        = new List<string>();
        List<string> logoPath            = m_currentEventData.SeriesInfo[m_currentSelectIndex].ArtImages;
        for (int i = 0; i < logoPath.Count; i++) {
            if (string.IsNullOrEmpty(logoPath[i])) {
                continue;
            }
            artImagePath.Add(AwardResourceDataManager.GetArtPath(logoPath[i]));
        }

        Texture2D[] texture = dataMng.GetTextures(artImagePath.ToArray());
        SetArtTexture(texture);
        //自動スクロール初期化
        ArtCamCtrl.InitializeAutoScroll((texture == null) ? 0 : texture.Length);
        //セーブデータ更新処理
        UpdateSaveData();
        ArtCamCtrl.EnableCamera();
        SetAllButtonEnable();
    }

    /// <summary>
    /// セーブデータ更新メソッド
    /// </summary>
    protected override void UpdateSaveData() {
        // Called after each load and before closing, so the stored page and series match what is
        // on screen.
        EL_Singleton<AwardResourceDataManager>.I.UpdateArtSaveData(m_currentPage, m_currentSelectIndex);
    }
    #endregion
}
