/*
 * A Unity component that displays one vote entry. SetupInfo assigns the entry's textures and takes
 * a snapshot of the resting local pose of the background root and the character icon; the in
 * animations and the tap bounce return to that pose. StartIn and StartOut animate the background
 * and the character with iTween, either instantly or over fractions of m_inSec and m_outSec, and
 * use State to ignore repeated animated calls. OnPressedButton adds a random amount to a tap
 * count, plays a voice and bounces the icon, switching to a special voice and a 2-second cooldown
 * once the count reaches the threshold. SetupInfo must run before any animation, since until then
 * the stored poses are zero.
 */
using UnityEngine;

public class VoteEntryInfo : MonoBehaviour
{
    public enum State
    {
        None,
        In,
        Moving,
        Out
    }

    /// <summary>
    /// Holds a transform's local position and scale, taken in SetupInfo and used as the rest pose.
    /// </summary>
    struct OriginalTrans
    {
        public Vector3 pos;
        public Vector3 scale;
        
        public void Set(Transform trans)
        {
            this.pos = trans.localPosition;
            this.scale = trans.localScale;
        }
    }

    /// <summary>
    /// OnPressedButton adds 1 to 3 per accepted tap, so this total is reached after 7 to 20 taps.
    /// </summary>
    private const int TAP_SPECIAL_THREASHOLD = 20;
    [SerializeField] private GameObject m_moveRoot;
    [SerializeField] private Renderer m_charaRenderer;
    [SerializeField] private exSpriteFont m_moreData;
    [SerializeField] private exSpriteFont m_comment;
    [SerializeField] private Renderer m_iconMain;
    [SerializeField] private Renderer m_iconBg;
    [SerializeField] private Renderer m_iconMsg;
    [SerializeField] private float m_inSec = 0.5f;
    [SerializeField] private float m_outSec = 0.5f;
    private int id;
    private VoteEvData.EntryInfo m_entryInfo;
    private State m_state;
    private OriginalTrans m_orgBgTrans;
    private OriginalTrans m_orgCharaTrans;

    /// <summary>
    /// Running tap total, set back to 0 whenever it reaches TAP_SPECIAL_THREASHOLD.
    /// </summary>
    private int gmTapCount;
    /// <summary>
    /// Unscaled realtime before which taps are ignored; it is set 2 seconds ahead after the special
    /// voice.
    /// </summary>
    private float nextTapEnableTime;
    /// <summary>
    /// Set by StartCharaIn and invoked when its fade-in completes; each call replaces the previous
    /// callback.
    /// </summary>
    private System.Action m_onFinish;

    public bool IsMoving { get { return m_state == State.Moving; } }
    public VoteEvData.EntryInfo entryInfo { get { return m_entryInfo; } }

    /// <summary>
    /// The snapshot reads whatever pose the objects currently have, so calling this during an
    /// animation would record a moved pose as the rest pose.
    /// </summary>
    public void SetupInfo(VoteEvData.EntryInfo entryInfo)
    {
        m_iconMain.materials[0].mainTexture = entryInfo.texMainChara;
        m_iconBg.materials[0].mainTexture = entryInfo.texMainBg;
        m_iconMsg.materials[0].mainTexture = entryInfo.texMainComment;
        SetEntryInfo(entryInfo);
        m_orgCharaTrans.Set(m_iconMain.transform);
        m_orgBgTrans.Set(m_moveRoot.transform);
    }

    /// <summary>
    /// A null entry keeps the previous entry.
    /// </summary>
    private void SetEntryInfo(VoteEvData.EntryInfo entryInfo)
    {
        if (entryInfo == null) { return; }
        m_entryInfo = entryInfo;
    }

    private void OnPressedButton(EX2D_Button button)
    {
        // Runs before the cooldown check, so even an ignored tap snaps a partial bounce back to
        // rest scale.
        m_iconMain.transform.localScale = m_orgCharaTrans.scale;

        if (this.nextTapEnableTime > Time.realtimeSinceStartup)
        {
            return;
        }

        iTween.Stop(m_iconMain.gameObject);
        // The integer Random.Range excludes its maximum, so addCount is 0, 1 or 2.
        int addCount = Random.Range(0,3);
        gmTapCount += (1 + addCount);
        bool isSpecialVoice = (gmTapCount >= TAP_SPECIAL_THREASHOLD);
        string voiceKey = isSpecialVoice ? VoteConsts.VOICE_KEYS.ANGRY : VoteConsts.VOICE_KEYS.TAP_01;
        // Stops the current voice first so that rapid taps do not overlap voices.
        EL_Singleton<SoundManager>.GetInstance().StopVoice(SoundManager.VOICE_PRIORITY.UNKNOWN);
        if (m_entryInfo != null)
        {
            VoteUtils.PlayEntryVoice(m_entryInfo, voiceKey);
        }
        // The special voice gets no bounce, only the cooldown. Otherwise the icon scales up 5%
        // over 0.1s and then back after a 0.1s delay; for example, a rest scale of (1,1,1) peaks
        // at (1.05,1.05,1.05).
        if (isSpecialVoice){
            this.nextTapEnableTime = Time.realtimeSinceStartup + 2f;
        }else{
            iTween.ScaleTo (
                m_iconMain.gameObject,
                iTween.Hash (
                    "scale", m_orgCharaTrans.scale + m_orgCharaTrans.scale * 0.05f,
                    "islocal", true,
                    "time", 0.1f,
                    "easetype", iTween.EaseType.easeOutCirc));
            iTween.ScaleTo (
                m_iconMain.gameObject,
                iTween.Hash (
                    "scale", m_orgCharaTrans.scale,
                    "islocal", true,
                    "time", 0.1f,
                    "delay", 0.1f,
                    "easetype", iTween.EaseType.easeInCirc));
        }

        // The reset comes after the voice choice, so the special voice plays once per cycle.
        if (gmTapCount >= TAP_SPECIAL_THREASHOLD)
        {
            gmTapCount = 0;
        }
    }

    /// <summary>
    /// With m_inSec 0.5, the background runs for 0.15s, and the character slides for 0.2s starting
    /// at 0.15s.
    /// </summary>
    public void StartIn(bool isImmediate = false)
    {
        if(isImmediate){
            this.StartBgIn(0f, 0f);
            this.StartCharaIn(0f, 0f, null);
            this.OnEndIn();
        }else{
            // Only the animated path checks the state; the immediate path always snaps.
            if (this.m_state == State.In) { return; }
            this.StartBgIn(m_inSec * 0.3f, 0f);
            this.StartCharaIn(m_inSec * 0.4f, m_inSec * 0.3f, null);
            this.m_state = State.Moving;
        }
    }

    void OnEndIn()
    {
        this.m_state = State.In;
    }

    void StartBgIn(float time, float delay = 0f)
    {
        iTween.MoveTo(
            this.m_moveRoot,
            iTween.Hash (
                "position", m_orgBgTrans.pos,
                "islocal", true,
                "time", time,
                "delay", delay,
                "easetype", iTween.EaseType.easeOutCubic));
        iTween.ScaleTo(
            this.m_moveRoot,
            iTween.Hash (
                "scale", m_orgBgTrans.scale,
                "isLocal", true,
                "time", time,
                "delay", delay,
                "easetype", iTween.EaseType.easeOutCubic
                ));
    }

    /// <summary>
    /// A non-positive time snaps the icon to rest, fully opaque, and never calls onFinish.
    /// Otherwise the icon starts 32 units left of its rest x and slides back while its alpha goes
    /// from 0 to 1.
    /// </summary>
    public void StartCharaIn(float time, float delay, System.Action onFinish)
    {
        this.m_onFinish = onFinish;
        if (time <= 0f)
        {
            this.m_iconMain.gameObject.transform.localPosition = m_orgCharaTrans.pos;
            this.m_iconMain.gameObject.transform.localScale = m_orgCharaTrans.scale;
            this.SetCharaAlpha(1f);
            return;
        }

        this.m_iconMain.gameObject.transform.localPosition = new Vector3(m_orgCharaTrans.pos.x - 32f, m_orgCharaTrans.pos.y, m_orgCharaTrans.pos.z);
        iTween.MoveTo(
            this.m_iconMain.gameObject,
            iTween.Hash (
                "x", m_orgCharaTrans.pos.x,
                "islocal", true,
                "time", time,
                "delay", delay,
                "easetype", iTween.EaseType.easeOutCubic));

        this.SetCharaAlpha(0f);
        // iTween calls SetCharaAlpha and OnCompleteCharaIn by name on this object, so renaming
        // those methods would silently break the fade and the callback.
        iTween.ValueTo (
            this.gameObject,
            iTween.Hash (
                "from", 0f,
                "to", 1f,
                "time", time,
                "delay", delay,
                "onupdate", "SetCharaAlpha",
                "onupdatetarget", this.gameObject,
                "oncomplete", "OnCompleteCharaIn",
                "oncompletetarget", this.gameObject,
                "easetype", iTween.EaseType.easeOutCubic));
    }
    void OnCompleteCharaIn()
    {
        if (this.m_onFinish != null) { this.m_onFinish(); }
    }

    /// <summary>
    /// With m_outSec 0.5, the character fades from 0 to 0.2s and the background flattens from 0.15
    /// to 0.35s, so they overlap for 0.05s. In this animated path, OnEndOut is reached through the
    /// background tween's completion.
    /// </summary>
    public void StartOut(bool isImmediate = false)
    {
        if(isImmediate){
            this.StartCharaOut(0f, 0f);
            this.StartBgOut(0f, 0f);
            this.OnEndOut();
        }else{
            if (this.m_state == State.Out) { return; }
            this.StartCharaOut(m_outSec * 0.4f, 0f);
            this.StartBgOut(m_outSec * 0.4f, m_outSec * 0.3f);
            this.m_state = State.Moving;
        }
    }

    void OnEndOut()
    {
        this.m_state = State.Out;
    }

    void StartBgOut(float time, float delay = 0f)
    {
        // Flattens to zero height; x and z end at 1, not at the stored scale.
        Vector3 endScale = new Vector3(1f, 0f, 1f);
        if (time <= 0f)
        {
            this.m_moveRoot.transform.localScale = endScale;
            return;
        }
        iTween.ScaleTo(
            this.m_moveRoot,
            iTween.Hash (
                "scale", endScale,
                "isLocal", true,
                "time", time,
                "delay", delay,
                "easetype", iTween.EaseType.linear,
                "oncomplete", "OnEndOut",
                "oncompletetarget", this.gameObject));
    }

    void StartCharaOut(float time, float delay = 0f)
    {
        if (time <= 0f)
        {
            this.SetCharaAlpha(0f);
            return;
        }
        iTween.ValueTo (
            this.gameObject,
            iTween.Hash (
                "from", 1f,
                "to", 0f,
                "time", time,
                "delay", delay,
                "onupdate", "SetCharaAlpha",
                "onupdatetarget", this.gameObject,
                "easetype", iTween.EaseType.easeOutCubic));
    }

    /// <summary>
    /// Renderer.material is this renderer's own material instance, so only this icon's alpha
    /// changes while RGB is kept.
    /// </summary>
    void SetCharaAlpha(float val)
    {
        Material mat = m_iconMain.material;
        if(mat != null)
        {
            mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, val);
        }
    }
}
