/*
 * Top banner for an event with a condition. It shows the condition text, a background, and two
 * stacked icons for the cleared and not-cleared states. Initialize applies the textures and keeps
 * references to them so that OnDestroy can destroy them. SetConditionClear drives the cleared
 * icon's alpha through iTween: a cleared state starts an endless 0-to-1 ping-pong pulse, and a
 * not-cleared state fades the icon out over 0.3 seconds and then deactivates it. iTween sends
 * alpha updates and completion back to this object by method name, so OnUpdateAlpha and
 * OnCompleteAlphaOff must keep the names used in the hash tables.
 */
using UnityEngine;

/// <summary>
/// 制限つきイベント用トップバナークラス.
/// </summary>
public class ConditionalEventBanner : EventTopBannerBase
{
    private const float TIME_GLOW_ANIMATION = 1.5f;     // バナーGlow演出時間

    /// <summary>
    /// 条件文
    /// </summary>
    [SerializeField] 
    private SysFontText m_conditionText;

    /// <summary>
    /// バナーBG
    /// </summary>
    [SerializeField] 
    private Renderer m_bannerBG;

    /// <summary>
    /// 条件成立アイコン
    /// </summary>
    [SerializeField]
    private exSprite m_conditionClearIcon;

    /// <summary>
    /// 条件不成立アイコン
    /// </summary>
    [SerializeField]
    private exSprite m_conditionNotCleardIcon;

    /// <summary>
    /// 条件成立アイコンテクスチャ.
    /// </summary>
    private Texture2D m_texClearIcon;

    /// <summary>
    /// 条件不成立アイコンテクスチャ.
    /// </summary>
    private Texture2D m_texNotClearIcon;

    /// <summary>
    /// バナーBgテクスチャ.
    /// </summary>
    private Texture2D m_texBG;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(string _text, Texture2D _bgTexture, Texture2D _offTexture, Texture2D _onTexture)
    {
        // Every argument is optional: a null texture leaves that part's material unchanged.
        if (m_conditionText != null)
        {
            m_conditionText.Text = _text;
        }

        // A texture is stored only when it was actually applied, so OnDestroy destroys only
        // textures that this banner took over.
        if (m_bannerBG != null && _bgTexture != null)
        {
            m_bannerBG.material.mainTexture = _bgTexture;
            m_texBG = _bgTexture;
        }

        if (m_conditionNotCleardIcon != null && _offTexture != null)
        {
            m_conditionNotCleardIcon.gameObject.renderer.material.mainTexture = _offTexture;
            m_texNotClearIcon = _offTexture;
        }

        if (m_conditionClearIcon != null && _onTexture != null)
        {
            m_conditionClearIcon.gameObject.renderer.material.mainTexture = _onTexture;
            m_texClearIcon = _onTexture;

            // The alpha-blended shader lets the alpha that OnUpdateAlpha writes show as
            // transparency. The cleared icon starts hidden until SetConditionClear(true) is
            // called.
            Shader shader = Shader.Find("ex2D/Alpha Blended");
            m_conditionClearIcon.gameObject.renderer.material.shader = shader;
            m_conditionClearIcon.gameObject.SetActive(false);
        }

        // Marks the banner as shown for the base class.
        this.m_isShow = true;
    }

    /// <summary>
    /// ConditonText更新
    /// </summary>
    /// <param name="text">text</param>
    public void SetConditionText(string text)
    {
        // A null text keeps the previous text but still sets the show flag.
        if (text != null)
        {
            m_conditionText.Text = text;
        }
        this.m_isShow = true;
    }

    /// <summary>
    /// 条件成立フラグ設定
    /// </summary>
    /// <param name="isClear">条件成立フラグ</param>
    public void SetConditionClear(bool isClear)
    {
        // An iTween component on the icon means a pulse or fade is currently running.
        iTween iTweenComponent = m_conditionClearIcon.gameObject.GetComponent<iTween>();
        // Not cleared: any running tween is removed, and a visible icon then fades from its
        // current alpha to 0. For example, an icon mid-pulse at alpha 0.6 fades from 0.6 to 0 over
        // 0.3 seconds, and OnCompleteAlphaOff then hides it.
        if (isClear == false)
        {
            if (iTweenComponent != null)
            {
                Destroy(iTweenComponent);
            }

            // An icon that is already hidden has nothing to fade, so the call ends here.
            if (m_conditionClearIcon.gameObject.activeSelf == false)
            {
                return;
            }

            iTween.ValueTo(m_conditionClearIcon.gameObject,
                iTween.Hash(
                    "from", m_conditionClearIcon.color.a,
                    "to", 0f,
                    "time", 0.3f,
                    "onupdate", "OnUpdateAlpha",
                    "onupdatetarget", this.gameObject,
                    "oncomplete", "OnCompleteAlphaOff",
                    "oncompletetarget", this.gameObject
                    )
                );
            return;
        }

        m_conditionClearIcon.gameObject.SetActive(true);
        // A new pulse starts only when no tween is attached. A repeated call with true while a
        // tween is attached leaves that tween running.
        if (iTweenComponent == null)
        {
            // Alpha is reset to 0 so the pulse begins fully transparent and rises to 1.
            m_conditionClearIcon.color = new Color(m_conditionClearIcon.color.r, m_conditionClearIcon.color.g, m_conditionClearIcon.color.b, 0f);
            iTween.ValueTo(m_conditionClearIcon.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.easeInOutQuart,
                                                                 "onupdate", "OnUpdateAlpha", "onupdatetarget", this.gameObject, "looptype", iTween.LoopType.pingPong));
        }
        return;
    }

    /// <summary>
    /// Called by iTween on each tween step through the "onupdate" name. It keeps the RGB values and
    /// replaces only the alpha.
    /// </summary>
    private void OnUpdateAlpha(float value)
    {
        if (m_conditionClearIcon != null)
        {
            m_conditionClearIcon.color = new Color(m_conditionClearIcon.color.r, m_conditionClearIcon.color.g, m_conditionClearIcon.color.b, value);
            m_conditionClearIcon.Commit();
        }
    }

    /// <summary>
    /// Runs when the fade-out finishes. Removing the tween component here lets the next
    /// SetConditionClear(true) start a fresh pulse.
    /// </summary>
    private void OnCompleteAlphaOff()
    {
        if (m_conditionClearIcon != null)
        {
            m_conditionClearIcon.gameObject.SetActive(false);
            iTween iTweenComponent = m_conditionClearIcon.gameObject.GetComponent<iTween>();
            if (iTweenComponent != null)
            {
                Destroy(iTweenComponent);
            }
        }
    }

    /// <summary>Destroy() 関数が呼ばれたときにUnityから呼ばれます.</summary>
    private void OnDestroy()
    {
        // Destroys the textures passed in through Initialize and clears each reference, so none of
        // them is destroyed twice.
        if (m_texBG != null)
        {
            Utils.DestroyTexture(m_texBG);
            m_texBG = null;
        }

        if (m_texClearIcon != null)
        {
            Utils.DestroyTexture(m_texClearIcon);
            m_texClearIcon = null;
        }

        if (m_texNotClearIcon != null)
        {
            Utils.DestroyTexture(m_texNotClearIcon);
            m_texNotClearIcon = null;
        }
    }
}
