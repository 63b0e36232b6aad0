/*
 * Drives one tappable answer tile in a raid character-selection puzzle. Init sets the displayed
 * character, the correct flag, the original slot index, the id and a tap handler, records the
 * starting position, and then calls Reset. A tap runs the handlers and, if tapping was allowed,
 * locks the tile and switches its background. m_canTap is the single state flag: SwitchBG reads it
 * to choose between the on and off backgrounds and the text height, and EnableTap, DisableTap,
 * Restart and Reset set it.
 */
using UnityEngine;

public class RaidSelectionChara : MonoBehaviour {
    /// <summary>
    /// Local text heights: 1 over the "on" background once tapped, 15 over the "off" background
    /// while tappable.
    /// </summary>
    private const float TEXT_POS_Y_ON = 1.0f;
    private const float TEXT_POS_Y_OFF = 15.0f;

    [SerializeField]
    SysFontText m_Text = null;

    [SerializeField]
    private exSprite m_bgOff = null;
    [SerializeField]
    private exSprite m_bgOn = null;
    [SerializeField]
    private GameObject m_dummyBox = null;
    [SerializeField]
    private SysFontText m_dummyText = null;

    /// <summary>
    /// Init resets this to null; when set, it is called only on a tap that is accepted.
    /// </summary>
    private System.Action<RaidSelectionChara> m_onCharaTapComp;    // 選択肢のタップ完了デリゲート
    /// <summary>
    /// Called on every tap, whether or not the tile currently accepts taps.
    /// </summary>
    private System.Action<RaidSelectionChara> m_onCharaTapComplete;

    private Vector3 m_initPosition;
    private int     m_originPosition = 0;
    private int m_id = 0;

    private bool m_isCorrectSelection = false;
    private bool m_canTap = false;

    public void SetCorrect(bool flag) { m_isCorrectSelection = flag; }
    public bool GetCorrect() { return m_isCorrectSelection; }

    public GameObject GetDummyBox() { return m_dummyBox; }

    public Vector3 GetInitPosition() { return m_initPosition; }

    public int GetOriginPosition() { return m_originPosition; }
    public int GetId() { return m_id; }

    public bool CanTap() { return m_canTap; }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="ch">登録するキャラ</param>
    /// <param name="isCorrect">正解かどうか</param>
    /// <param name="oriPos">初期配置インデックス</param>
    /// <param name="id">id</param>
    /// <param name="handler">タップ反応後に呼ばれる関数</param>
    public void Init(char ch, bool isCorrect, int oriPos, int id, System.Action<RaidSelectionChara> handler)
    {
        SetText(ch);
        m_isCorrectSelection = isCorrect;
        m_originPosition = oriPos;
        m_id = id;

        m_onCharaTapComplete = handler;
        m_onCharaTapComp = null;
        // World position at Init time, kept so a caller can return the tile to where it started.
        m_initPosition = transform.position;

        Reset();
    }

    public void SetText(char ch) 
    {
        m_Text.Text = ch.ToString();
        m_dummyText.Text = ch.ToString();
    }

    public void SetText(string tex) 
    {
        m_Text.Text = tex;
        m_dummyText.Text = tex;
    }

    public string GetText()
    {
        return m_Text.Text;
    }

    /// <summary>
    /// タップ反応
    /// </summary>
    private void OnCharaTaped( EX2D_Button button)
    {
        // The press scale feedback is enabled before the tap is handled, so it plays even when the
        // tap is refused.
        button.ButtonScaleAction = true;

        if (m_canTap) {
            if (m_onCharaTapComplete != null) {
                m_onCharaTapComplete(this);
            }
            if (m_onCharaTapComp != null) {
                m_onCharaTapComp(this);
            }

            // Cleared before SwitchBG so the tile switches to its tapped look and ignores further
            // accepted taps.
            m_canTap = false;
            // タップされたら反応を無効にしてBGを切り替える
            SwitchBG();

            return;
        }
        else {
            // タップできない状態でもコールバックには飛ばす
            if (m_onCharaTapComplete != null) {
                m_onCharaTapComplete(this);
            }
        }
    }

    public void SwitchBG()
    {
        // The visual state follows m_canTap, so callers must set the flag first; DisableTap
        // deliberately leaves the look unchanged.
        if (!m_canTap) {
            // 非アクティブ
            m_bgOn.gameObject.SetActive(true);
            m_bgOff.gameObject.SetActive(false);

            m_Text.transform.localPosition = new Vector3(0.0f, TEXT_POS_Y_ON, -1.0f);
        }
        else {
            // アクティブ
            m_bgOn.gameObject.SetActive(false);
            m_bgOff.gameObject.SetActive(true);
            m_Text.gameObject.SetActive(true);

            m_Text.transform.localPosition = new Vector3(0.0f, TEXT_POS_Y_OFF, -1.0f);
        }
    }

    /// <summary>
    /// 選択肢のタップを使用可にする
    /// </summary>
    public void EnableTap()
    {
        m_canTap = true;
    }

    /// <summary>
    /// イベント前などに選択肢のタップを一時的に使用不可にする
    /// </summary>
    public void DisableTap()
    {
        m_canTap = false;
        // BGは切り替えない
    }

    public void Restart()
    {
        m_canTap = true;

        SwitchBG();
    }

    /// <summary>
    /// 設定を元に戻す
    /// </summary>
    public void Reset()
    {
        // m_canTap is raised only so SwitchBG draws the untapped look, then lowered, leaving a
        // tile that looks selectable but refuses taps until EnableTap or Restart.
        m_canTap = true;

        SwitchBG();

        m_canTap = false;
    }

}
