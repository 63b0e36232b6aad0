using UnityEngine;

/// <summary>
/// 会話の吹き出し 1 つ分.
/// 話し終わった吹き出しは履歴 ( TalkStoryManager.SwipeParent ) に移り、ボイスを再生し直せる.
/// </summary>
public class SpeakWindow : MonoBehaviour
{
    /// <summary>テキスト</summary>
    [SerializeField]
    private SysFontText m_text = null;

    /// <summary>文字送り用のテキスト ( あればこちらを使う )</summary>
    [SerializeField]
    private TokenizedSysFont_MultiLine m_tokenizedFont = null;

    /// <summary>名前欄</summary>
    [SerializeField]
    private GameObject m_nameObject = null;
    [SerializeField]
    private SysFontText m_nameText = null;

    /// <summary>話し終わった時に出す送りアイコン</summary>
    [SerializeField]
    private GameObject m_speakObject = null;

    /// <summary>ボイスのスピーカーアイコン</summary>
    [SerializeField]
    private Animation m_speakIconAnimation = null;

    /// <summary>履歴でのボイス再生ボタン</summary>
    [SerializeField]
    private EX2D_Button m_backLogButton = null;

    /// <summary>吹き出しの鼻 ( 左・中央・右 )</summary>
    [SerializeField]
    private GameObject m_nozzleL = null;
    [SerializeField]
    private GameObject m_nozzleC = null;
    [SerializeField]
    private GameObject m_nozzleR = null;

    /// <summary>この吹き出しのボイス</summary>
    private string m_soundPath = string.Empty;

    public bool IsTokenizedMode { get { return m_tokenizedFont != null; } }

    public TokenizedSysFont_MultiLine TokenizedFont { get { return m_tokenizedFont; } }

    /// <summary>ボイス付きの台詞か</summary>
    public bool SpeakFlag { get { return !string.IsNullOrEmpty(m_soundPath); } }

    /// <summary>
    /// 話者の名前と台詞を設定する ( 台詞は何も表示していない状態から )
    /// </summary>
    public void Initialize(string name, bool isNameDisplay, string text)
    {
        m_nameObject.SetActive(isNameDisplay && !string.IsNullOrEmpty(name));
        m_nameText.Text = name;

        if (IsTokenizedMode)
        {
            m_tokenizedFont.SetText(text);
        }
        else
        {
            SetText(string.Empty);
        }

        SetSpeakObject(false);
        SetBackLogButtonEnable(false);
    }

    public SysFontText GetText()
    {
        return m_text;
    }

    public void SetText(string text)
    {
        m_text.Text = text;
    }

    public void SetSpeakObject(bool isActive)
    {
        m_speakObject.SetActive(isActive);
    }

    public void SetSoundPath(string path)
    {
        m_soundPath = (path == null) ? string.Empty : path;
        if (SpeakFlag)
        {
            m_speakIconAnimation.Play();
        }
    }

    public void StopSpeakIconAnimation()
    {
        m_speakIconAnimation.Stop();
    }

    /// <summary>履歴のスクロール範囲に出ているか</summary>
    public bool IsActiveScroll()
    {
        return gameObject.activeInHierarchy;
    }

    /// <summary>ボイス再生ボタン ( ボイス付きの台詞だけ )</summary>
    public void SetBackLogButtonEnable(bool enable)
    {
        m_backLogButton.ButtonEnable = enable && SpeakFlag;
    }

    /// <summary>
    /// 吹き出しの鼻を話者に向ける.
    /// 強制非凝視の対象 ( manager.forceNozzleTarget ) には force でない限り向けない.
    /// </summary>
    public void SetNozzle(TalkTarget.TARGET target, TalkStoryManager manager, bool allDeleteFlag, bool force)
    {
        if (allDeleteFlag)
        {
            target = TalkTarget.TARGET.NONE;
        }
        else if (manager.forceNozzleFlag && !force)
        {
            target &= ~manager.forceNozzleTarget;
        }

        m_nozzleL.SetActive((target & TalkTarget.TARGET.L) != 0);
        m_nozzleC.SetActive((target & TalkTarget.TARGET.C) != 0);
        m_nozzleR.SetActive((target & TalkTarget.TARGET.R) != 0);
    }

    /// <summary>履歴に移った時</summary>
    public void SetTalkStart()
    {
        SetSpeakObject(false);
    }

    private void OnPressedBackLogVoice(EX2D_Button button)
    {
        if (!SpeakFlag)
        {
            return;
        }

        SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
        soundManager.StopVoice(SoundManager.VOICE_PRIORITY.PLAYER);
        soundManager.PlayVoice(m_soundPath, SoundManager.VOICE_GROUP.Talk, SoundManager.VOICE_PRIORITY.PLAYER, StopSpeakIconAnimation);
        m_speakIconAnimation.Play();
    }
}
