/*
 * Shows a region header as either a texture or a text label. Awake fills any unset reference from
 * this object or its children. Each Initialize overload first hides both parts and then shows only
 * the one it filled, so a failed setup leaves the header empty instead of showing earlier content.
 * Initialize(RegionData) picks the texture when one is set, else the title string.
 */
using UnityEngine;

/// <summary>
/// 領域ヘッダ用ダイアログ表示クラス
/// （長さの計算の関係上、Transformをずらす形での表示は出来ません）
/// </summary>
public class AwakeScrollDialogRegionTitle : MonoBehaviour
{
    /// <summary>
    /// 表示するテクスチャ
    /// </summary>
    [SerializeField]
    private MeshRenderer m_titleImageRenderer;

    /// <summary>
    /// 表示するテキスト
    /// </summary>
    [SerializeField]
    private SysFontText m_titleText;

    void Awake()
    {
        // Inspector values take priority; only unset references fall back to the first matching
        // component found by GetComponentInChildren.
        if (m_titleImageRenderer == null)
        {
            m_titleImageRenderer = GetComponentInChildren<MeshRenderer>();
        }

        if (m_titleText == null)
        {
            m_titleText = GetComponentInChildren<SysFontText>();
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="data">領域のデータ</param>
    public void Initialize(AwakeScrollDialog.RegionData data)
    {
        // The title is used only when titleTexture is null, even if title is null as well.
        if (data.titleTexture != null)
        {
            Initialize(data.titleTexture);
        }
        else
        {
            Initialize(data.title);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="titleImage">領域ヘッダ画像</param>
    public void Initialize(Texture2D titleImage)
    {
        //とりあえず全て無効化して有効なものだけ有効化
        SetActiveAll(false);
        // On this early return both parts stay hidden, because SetActiveAll(false) has already
        // run.
        if (titleImage == null || m_titleImageRenderer == null)
        {
            //エラーとして、処理中断
            return;
        }
        //領域ヘッダ画像適用
        Utils.SetRendererMainTexture(m_titleImageRenderer, titleImage);
        //画像を有効化
        m_titleImageRenderer.gameObject.SetActive(true);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="facilityName">スキル領域</param>
    public void Initialize(string facilityName)
    {
        //とりあえず全て無効化して有効なものだけ有効化
        SetActiveAll(false);
        // Without a text component the header stays fully hidden.
        if (m_titleText == null)
        {
            //エラーとして、処理中断
            return;
        }
        //テキスト適用
        m_titleText.Text = facilityName;
        m_titleText.UpdateText();
        //テキストを有効化
        m_titleText.gameObject.SetActive(true);
    }

    /// <summary>
    /// 一括表示/非表示
    /// </summary>
    /// <param name="isActive">有効かどうか</param>
    public void SetActiveAll(bool isActive)
    {
        if (m_titleImageRenderer != null)
        {
            m_titleImageRenderer.gameObject.SetActive(isActive);
        }

        if (m_titleText != null)
        {
            m_titleText.gameObject.SetActive(isActive);
        }
    }
}
