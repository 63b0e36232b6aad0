/*
 * A world-map button loads its icon and an optional bonus-tag texture over the network, then
 * fades, scales and slides in and out using iTween. SetInfoAsync must run first: it records the
 * current local position and scale as the rest pose that In, Out and ResetTrans return to. In and
 * Out each stop running tweens and start an alpha tween whose completion message (OnEndIn or
 * OnEndOut) advances a small state machine. Input stays disabled while either animation runs, and
 * only OnEndIn turns it back on. The loaded textures are kept so OnDestroy can release them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PvnOlyWorldButton : MonoBehaviour
{
	/// <summary>
	/// Out passes this as the local x offset to MoveBy, so the button slides 50 units toward
	/// negative x while fading out.
	/// </summary>
	public const float AREA_ICON_Z = -50f;

    [SerializeField] private EX2D_Button button_icon;
    [SerializeField] private Renderer icon_renderer;
    [SerializeField] private Renderer bonus_tag_renderer;

    public PvnOlyConsts.WorldButtonKind Kind { get; private set; }
    public int QuestGroupId { get; private set; }
    /// <summary>
    /// Stays false until SetInfoAsync runs; OnEndIn restores the button's input to this value after
    /// the In animation.
    /// </summary>
    public bool IsEnable { get; private set; }
	public Texture2D IconTex { get { return m_iconTex; } }

    /// <summary>
    /// None -&gt; In -&gt; Main on the way in, then Out -&gt; None on the way out; In and Out
    /// refuse to restart only when already in their own state.
    /// </summary>
    private enum State
    {
        None,
        In,
        Main,
        Out,
    }
    private State m_state;
    private System.Action<PvnOlyWorldButton> m_onPressHandle;
    private System.Action<PvnOlyWorldButton> m_onEndIn;
    private System.Action<PvnOlyWorldButton> m_onEndOut;

    /// <summary>
    /// Rest pose captured by SetInfoAsync and restored at the end of every In and Out.
    /// </summary>
    private Vector3 m_orgPos = Vector3.zero;
    private Vector3 m_orgScale = Vector3.one;
	
	/// <summary>
	/// Held so IconTex can expose it and OnDestroy can destroy both downloaded textures.
	/// </summary>
	private Texture2D m_iconTex = null;
	private Texture2D m_bonusTagTex = null;

	private void Awake()
    {
        Kind = PvnOlyConsts.WorldButtonKind.Normal;
        IsEnable = false;
    }

    public void SetInfoAsync(PvnOlyConsts.WorldButtonKind kind, int questGroupId, string iconName, string bonusTagName, System.Action<PvnOlyWorldButton> onPressHandle, System.Action onEndSetup, bool isHide = false)
    {
        m_state = State.None;
        m_onPressHandle = onPressHandle;

        Kind = kind;
        QuestGroupId = questGroupId;
        IsEnable = true;

        // Captured before isHide zeroes the scale, so a later In grows back to the real size
        // rather than to zero.
        m_orgPos = this.transform.localPosition;
        m_orgScale = this.transform.localScale;
        if (isHide)
        {
            this.transform.localScale = Vector3.zero;
        }

        SetButtonEnable(IsEnable);
        
        List<string> texPathList = new List<string>();
        // The icon path always comes first and the tag path second, so texList[0] is the icon and
        // texList[1] the tag.
        texPathList.Add(PvnOlyUtils.GetQuestButtonImgPath(iconName));
        if (!string.IsNullOrEmpty(bonusTagName))
        {
            texPathList.Add(PvnOlyUtils.GetQuestBonusTagImgPath(bonusTagName));
        }

        // Both renderers stay hidden until their texture arrives.
        icon_renderer.gameObject.SetActive(false);
        bonus_tag_renderer.gameObject.SetActive(false);

        NetworkRequestManager.GetInstance().requestImagesByPath(
            texPathList.ToArray(),
            new NetworkRequestManager.RecievedAllTextures((int result, Texture2D[] texList) =>
            {
                // On a failed request the renderers stay hidden and onEndSetup is never called.
                if (result < 0) { return; }
                if (texList.Length > 0)
                {
                    icon_renderer.gameObject.SetActive(true);
                    icon_renderer.material.mainTexture = texList[0];
					m_iconTex = texList[0];
                }
				if (texList.Length > 1)
                {
                    bonus_tag_renderer.gameObject.SetActive(true);
                    bonus_tag_renderer.material.mainTexture = texList[1];
					m_bonusTagTex = texList[1];
                }
                if (onEndSetup != null) { onEndSetup(); }
            }),
            0
        , false );        
    }

    /// <summary>
    /// Forwards a press to the handler given to SetInfoAsync, passing this button so one handler
    /// can serve many buttons.
    /// </summary>
    private void OnPressedButton(EX2D_Button button)
    {
        if (m_onPressHandle != null) { m_onPressHandle(this); }
    }

    public void SetButtonEnable(bool isEnable)
    {
        if (button_icon != null) { button_icon.ButtonEnable = isEnable; }
    }

	void OnDestroy()
	{
		Utils.DestroyTexture(ref m_iconTex);
		Utils.DestroyTexture(ref m_bonusTagTex);
	}


    #region In・Out

    public void In(float sec, float delay = 0f, System.Action<PvnOlyWorldButton> onEnd = null)
    {
        // Already animating in: report completion at once and leave the running tween and its
        // stored callback untouched.
        if (m_state == State.In)
        {
            if (onEnd != null) { onEnd(this); }
            return;
        }

        // Start invisible at 90% scale; the tweens below then bring alpha to 1 and scale to 100%
        // together.
        SetIconAlpha(0f);
        gameObject.transform.localPosition = m_orgPos;
        gameObject.transform.localScale = m_orgScale * 0.9f;
        var easeType = iTween.EaseType.easeOutSine;

        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", sec, "delay", delay, "onupdate", "SetIconAlpha", "onupdatetarget", gameObject, "oncomplete", "OnEndIn", "oncompletetarget", gameObject, "easetype", easeType));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", m_orgScale, "islocal", true, "delay", delay, "time", sec, "easetype", easeType));
        // MoveFrom starts 50 units to +x of the rest position and slides back; with m_orgPos
        // (100,0,0) the button starts at (150,0,0).
        iTween.MoveFrom(gameObject, iTween.Hash("position", m_orgPos + new Vector3(50f, 0f, 0f), "islocal", true, "delay", delay, "time", sec, "easetype", easeType));

        SetButtonEnable(false);

        m_onEndIn = onEnd;
        m_state = State.In;
    }
   
    /// <summary>
    /// Called by iTween when the alpha tween in In completes; the caller's callback runs before the
    /// transform is snapped to the rest pose.
    /// </summary>
    private void OnEndIn()
    {
        if (m_onEndIn != null) { m_onEndIn(this); }

        ResetTrans();
        SetButtonEnable(IsEnable);

		m_state = State.Main;
    }

    public void Out(float sec, float delay = 0f, System.Action<PvnOlyWorldButton> onEnd = null)
    {
        if (m_state == State.Out)
        {
            if (onEnd != null) { onEnd(this); }
            return;
        }

        var easeType = iTween.EaseType.easeOutSine;

        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", sec, "delay", delay, "onupdate", "SetIconAlpha", "onupdatetarget", gameObject, "oncomplete", "OnEndOut", "oncompletetarget", gameObject, "easetype", easeType));
        // Shrinks to 90% and slides 50 units toward -x; with m_orgPos (100,0,0) the button ends at
        // (50,0,0), and OnEndOut then snaps it back while it is invisible.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", m_orgScale * 0.9f, "islocal", true, "delay", delay, "time", sec, "easetype", easeType));
        iTween.MoveBy(gameObject, iTween.Hash("x", AREA_ICON_Z, "islocal", true, "delay", delay, "time", sec, "easetype", easeType));

        SetButtonEnable(false);

        m_onEndOut = onEnd;
        m_state = State.Out;
    }

    /// <summary>
    /// Returns to None so a later In can run; button input stays disabled.
    /// </summary>
    private void OnEndOut()
    {
        if (m_onEndOut != null) { m_onEndOut(this); }

        ResetTrans();

		m_state = State.None;
    }

    private void ResetTrans()
    {
        gameObject.transform.localPosition = m_orgPos;
        gameObject.transform.localScale = m_orgScale;
    }

    /// <summary>
    /// Receives the 0..1 value from the ValueTo tweens each frame and changes only the alpha of
    /// _Color, keeping each material's RGB.
    /// </summary>
    private void SetIconAlpha(float value)
    {
        if (icon_renderer != null)
        {
            var col = icon_renderer.material.GetColor("_Color");
            col = new Color(col.r, col.g, col.b, value);
            icon_renderer.material.SetColor("_Color", col);
        }
        if (bonus_tag_renderer != null)
        {
            var tagCol = bonus_tag_renderer.material.GetColor("_Color");
            tagCol = new Color(tagCol.r, tagCol.g, tagCol.b, value);
            bonus_tag_renderer.material.SetColor("_Color", tagCol);
        }
    }
    #endregion

}
