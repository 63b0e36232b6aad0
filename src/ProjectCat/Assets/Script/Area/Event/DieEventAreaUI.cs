/*
 * Shows a team's emblem and name on a panel and tracks whether the panel is in, out or moving.
 * SetInfo applies the texture and name, then can snap the panel out at once. StartIn and StartOut
 * either finish immediately or set the Moving state that IsMoving reports. Initialize needs
 * m_moveRoot assigned and records its local pose.
 */
using UnityEngine;

public class DieEventAreaUI : MonoBehaviour
{
    public enum State
    {
        None,
        In,
        Moving,
        Out,
    }

    /// <summary>
    /// Value copy of a transform's local position and scale, taken when Set is called.
    /// </summary>
    private struct OriginalTrans
    {
        public Vector3 pos;
        public Vector3 scale;

        public void Set(Transform trans)
        {
            this.pos = trans.localPosition;
            this.scale = trans.localScale;
        }
    }

    // inspector
    [SerializeField] private GameObject m_moveRoot = null;

    // 画像
    [SerializeField] private Renderer m_emblemRenderer = null;

    // text
    [SerializeField] private SysFontText m_teamNameText    = null;

    // state
    private State                   m_state             = State.None;

    // orginal
    private OriginalTrans           m_orgBgTrans;

    public bool IsMoving {
        get { return this.m_state == State.Moving; }
    }

    // 初期化
    public void Initialize()
    {
        this.m_orgBgTrans.Set(this.m_moveRoot.transform);
    }

    // 情報をセット
    public void SetInfo(DieEventTeamData data, Texture2D emblemTex, bool isDefaultOut)
    {
        if (data == null)
        {
            return;
        }

        // エンブレムテクスチャを設定
        if( m_emblemRenderer != null )
        {
            m_emblemRenderer.material.mainTexture = emblemTex;
            // A null texture hides the emblem object, so no blank emblem is shown.
            m_emblemRenderer.gameObject.SetActive( emblemTex != null );
        }

        // 名前表示をセット
        if (this.m_teamNameText != null && data != null)
        {
            this.m_teamNameText.Text = data.name;
        }

        // フレームアウト
        if (isDefaultOut)
        {
            // Immediate, so the state becomes Out without passing through Moving.
            StartOut(true);
        }
    }

    private void OnDestroy()
    {
    }

    public void StartIn(bool isImmediate = false)
    {
        // すぐに終了
        if (isImmediate)
        {
            OnEndIn();
            return;
        }

        // A repeat request while already In is ignored; from None, Out or Moving the state becomes
        // Moving.
        if (this.m_state == State.In)
        {
            return;
        }

        this.m_state = State.Moving;
    }

    private void OnEndIn()
    {
        this.m_state = State.In;
    }

    public void StartOut(bool isImmediate = false)
    {
        // すぐに終了
        if (isImmediate)
        {
            OnEndOut();
            return;
        }

        if (this.m_state == State.Out)
        {
            return;
        }
        this.m_state = State.Moving;
    }

    private void OnEndOut()
    {
        this.m_state = State.Out;
    }

    private void SetSpriteAlpha(exSprite spr, float val)
    {
        if (spr == null)
        {
            return;
        }

        // Keeps RGB and replaces only alpha, so val 0.5 on (1,0,0,1) gives (1,0,0,0.5).
        spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, val);
    }
}
