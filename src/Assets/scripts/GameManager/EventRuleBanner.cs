/*
 * Event rule top banner. Both show paths read the rule data from GameManager, download the banner
 * and icon images in a single request, and open the banner in the download callback. The
 * asset-bundle path also collapses the banner's Y scale before the download and, once it finishes,
 * fills the text and icon children through InitParts. The rule button opens the rule page in a
 * notification view. The action button opens an external web view, but only for the BIWA design.
 * The shared rule data also holds the downloaded textures and is released in Release or when the
 * banner is hidden mid-download.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントルールバナークラス.
/// </summary>
public class EventRuleBanner : EventTopBannerBase
{
    /// <summary>
    /// ルールバナー
    /// </summary>
    [SerializeField]
    private Renderer m_eventRuleBanner;

    /// <summary>
    /// EventRuleBannerData
    /// </summary>
    private EventRuleBannerData m_eventRuleBannerData;

    /// <summary>
    /// Text
    /// </summary>
    private SysFontText m_text;

    /// <summary>
    /// アイコン画像
    /// </summary>
    private exSprite m_iconImg;

    /// <summary>
    /// Child object names that InitParts searches for.
    /// </summary>
    private static readonly string KEY_TEXT = "Text";
    private static readonly string KEY_ICON_IMAGE = "IconImage";

    /// <summary>
    /// アセットバンドルのトップバナー初期化
    /// </summary>
    protected override void ShowWithAssetBundle()
    {
        m_eventRuleBannerData = EL_Singleton<GameManager>.GetInstance().getEventRuleBannerData();
        if (m_eventRuleBannerData == null)
        {
            return;
        }

        // Download後に完了画像に特定のパーツの表示有無により見栄えが変わるため、
        // 一旦隠して、スケールを1,0,1にする
        gameObject.transform.localScale = new Vector3(1f, 0f, 1f);
        // The Y scale is set to 0 before the download. InitParts runs only after the download
        // because the icon texture comes from that request.
        DownloadTexture(() =>
        {
            InitParts();
            this.Open();
        });
    }

    /// <summary>
    /// EventTopDataのトップバナー初期化
    /// </summary>
    protected override void ShowWithEventTopData()
    {
        m_eventRuleBannerData = EL_Singleton<GameManager>.GetInstance().getEventRuleBannerData();
        if (m_eventRuleBannerData == null)
        {
            return;
        }

        // This path only downloads and opens; the text and icon children are not set up here.
        DownloadTexture(() =>
        {
            this.Open();
        });
    }

    /// <summary>
    /// 各種パーツの表示・非表示.
    /// </summary>
    private void InitParts()
    {
        // テキスト
        GameObject obj1 = gameObject.FindChildWithAll(KEY_TEXT, false);
        if (obj1 != null)
        {
            m_text = obj1.GetComponent<SysFontText>();
            if (m_text != null)
            {
                // Line-break codes in the server text are converted before display.
                m_text.Text = Utils.ReplaceReturnCodeToLocal(m_eventRuleBannerData.text);
            }
            else
            {
                obj1.SetActive(false);
            }
        }

        // アイコン画像
        GameObject obj2 = gameObject.FindChildWithAll(KEY_ICON_IMAGE, false);
        if (obj2 != null)
        {
            m_iconImg = obj2.GetComponent<exSprite>();
            if (m_iconImg != null)
            {
                // An icon with no downloaded texture is hidden rather than shown with its default
                // image.
                if (m_eventRuleBannerData.iconImgTexture != null)
                {
                    m_iconImg.gameObject.renderer.material.mainTexture = m_eventRuleBannerData.iconImgTexture;
                }
                else
                {
                    m_iconImg.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// テクスチャ取得
    /// </summary>
    /// <param name="onComplete">通信完了後コールバック</param>
    private void DownloadTexture(System.Action onComplete)
    {
        // サーバから最新テクスチャを取ってくる
        List<string> pathArray = new List<string>();

        // テクスチャパス
        if (!string.IsNullOrEmpty(m_eventRuleBannerData.bannerImgPath))
        {
            // The order is banner first, then icon, and the callback pairs texture i with path i.
            // For example, with only an icon path the list has one entry, and texList[0] is the
            // icon.
            pathArray.Add(m_eventRuleBannerData.bannerImgPath);
        }
        if (!string.IsNullOrEmpty(m_eventRuleBannerData.iconImgPath))
        {
            pathArray.Add(m_eventRuleBannerData.iconImgPath);
        }

        // 配列が空なら処理を行わない
        if (pathArray.Count == 0)
        {
            // With no image paths, the completion callback runs at once without any request, and
            // no banner texture is set.
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, (result, texList) =>
        {
            if (result < 0)
            {
                // 画像なし
                this.gameObject.SetActive(false);
                return;
            }

            // The show flag is checked after the request because it can change while the download
            // is pending. When it is off, the data is released and the banner is hidden.
            if (!m_isShow)
            {
                if (m_eventRuleBannerData != null)
                {
                    m_eventRuleBannerData.Release();
                }

                this.gameObject.SetActive(false);
                return;
            }

            // 画像あり
            if (texList.Length > 0)
            {
                // The banner and icon paths must differ, because Dictionary.Add throws on a
                // duplicate key.
                Dictionary<string, Texture2D> texDist = new Dictionary<string, Texture2D>();
                for (int i = 0; i < pathArray.Count; i++)
                {
                    texDist.Add(pathArray[i], texList[i]);
                }

                // テクスチャ
                if (!string.IsNullOrEmpty(m_eventRuleBannerData.bannerImgPath) && m_eventRuleBanner != null)
                {
                    m_eventRuleBannerData.topBannerTexture = texDist[m_eventRuleBannerData.bannerImgPath];
                    m_eventRuleBanner.material.mainTexture = m_eventRuleBannerData.topBannerTexture;
                }
                if (!string.IsNullOrEmpty(m_eventRuleBannerData.iconImgPath))
                {
                    m_eventRuleBannerData.iconImgTexture = texDist[m_eventRuleBannerData.iconImgPath];
                }

                // onComplete runs only on this success branch. Every failure branch hides the
                // banner without opening it.
                if (onComplete != null)
                {
                    onComplete();
                }
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }, 0, false);
    }

    /// <summary>
    /// イベントショートバナーボタン押下コールバック
    /// </summary>
    /// <param name="button">バナーボタン</param>
    private void OnEventBannerButton(EX2D_Button button)
    {
        if (NetworkRequestManager.GetInstance() != null && NetworkRequestManager.GetInstance().isConnecting())
        {
            return;
        }
        // Rule data may be absent when neither show path found any.
        if (m_eventRuleBannerData == null)
        {
            return;
        }
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_eventRuleBannerData.ruleUrl, m_eventRuleBannerData.ruleTitle, true);
    }

    /// <summary>
    /// イベントアクションボタン押下コールバック.
    /// </summary>
    /// <param name="sender">アクションボタン</param>
    private void OnEventActionButton(EX2D_Button sender)
    {
        if (m_eventRuleBannerData == null)
        {
            return;
        }
        // Only the BIWA design has an action. Its external URL is relative and is joined to HOST.
        switch (m_eventRuleBannerData.designType)
        {
            case EventRuleBannerData.DESIGN_TYPE.DESIGN_BIWA:
                Utils.ShowWebView(AbstractNetworkAction.HOST + m_eventRuleBannerData.extUrl, m_eventRuleBannerData.extTitle, null);
                break;

            default:
                // 何も処理を行わない
                break;
        }
    }

    /// <summary>
    /// リリース
    /// </summary>
    protected override void Release()
    {
        // Releases the rule data, including any textures stored on it by DownloadTexture.
        if (m_eventRuleBannerData != null)
        {
            m_eventRuleBannerData.Release();
        }
    }
}
