/*
 * Drives a dialog's text and character sprite through the Animator integer parameter "State".
 * Initialize must run first: it finds the "Text" and "Chara" children and records the text's
 * default colour. SetText picks and stores the highlight or wait state, Show reactivates the
 * object and replays that stored state in unscaled time, Hidden switches to the hidden state, and
 * Update fades the character sprite while that state is set.
 */
using UnityEngine;

public class CPCOnDialogObj : MonoBehaviour {

    private const float POSITION_X_CHARA_START = 100f;

    private static readonly string KEY_ANIMATOR_STATE = "State";

    private enum AnimationState {
        SHOW,
        WAIT,
        HIDDEN,
        HIGHLITED,
    }

    // 共通コンポーネント
    private SysFontText m_text = null;
    private exSprite m_chara = null;

    // カードごとのコンポーネント
    private Animator m_animator = null;

    private Color m_defaultFontColor;

    /// <summary>
    /// Stays -1 until SetText runs, so a Show call before SetText writes -1, which matches none of
    /// the enum states.
    /// </summary>
    private int m_currentAnimationState = -1;

    public bool IsActive {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public void Show() {
        // オブジェクトを追加
        this.gameObject.SetActive(true);

        if (m_animator != null) {
            // OnDialogは常にアップデートしてほしいので、Animatorの設定をUnscaledTimeにしておく
            m_animator.updateMode = AnimatorUpdateMode.UnscaledTime;

            m_animator.SetInteger(KEY_ANIMATOR_STATE, m_currentAnimationState);
        }
    }

    public void Hidden(bool isUnscaleTime) {
        if (m_animator != null) {
            m_animator.SetInteger(KEY_ANIMATOR_STATE, (int)AnimationState.HIDDEN);

            // isUnscaleTime のときはInvokeしておきたいので、Animatorの設定を戻さない
            if (!isUnscaleTime) {
                m_animator.updateMode = AnimatorUpdateMode.Normal;
            }
        }
    }

    void Update() {
        if (m_animator != null) {
            if (m_animator.GetInteger(KEY_ANIMATOR_STATE) == (int)AnimationState.HIDDEN) {
                if (m_chara != null) {
                    // 徐々に消す
                    m_chara.color = new Color(1f, 1f, 1f, m_chara.color.a - 0.2f);

                    m_chara.Commit();
                }
            }
        }
    }

    public void Initialize() {
        var textObj = this.gameObject.FindChildWithAll("Text");
        if (textObj != null) {
            m_text = textObj.GetComponent<SysFontText>();
            if (m_text != null) {
                m_defaultFontColor = m_text.FontColor;
            }
        }

        m_animator = gameObject.GetComponent<Animator>();

        var charaObj = this.gameObject.FindChildWithAll("Chara");
        if (charaObj != null) {
            m_chara = charaObj.GetComponent<exSprite>();
        }
    }

    public void SetText(string text, bool isHighlight) {
        if (m_text != null) {
            m_text.Text = text;

            // Highlighted text turns red, and otherwise the colour captured in Initialize comes
            // back.
            m_text.FontColor = (isHighlight == true ? Color.red : m_defaultFontColor);

            if (m_animator != null) {
                // The state is stored only when an animator exists, so Show can replay it later.
                m_currentAnimationState = (isHighlight == true ? (int)AnimationState.HIGHLITED : (int)AnimationState.WAIT);
                m_animator.SetInteger(KEY_ANIMATOR_STATE, m_currentAnimationState);
            }
        }
    }
}
