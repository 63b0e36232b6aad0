/*
 * Singleton that drives a navigator panel with a character, a message text and optional voice
 * playback. The character is shown either as a texture on a renderer or as an instantiated prefab
 * under a bundle root. Voice lines are looked up in the quest data set by SetQuestData. SetChara
 * and SetBundleChara each hide the other display, so at most one character form is visible. Every
 * serialized reference is null-checked before use.
 */
using UnityEngine;

public class NavigatorManager : EL_Singleton<NavigatorManager>
{
    [SerializeField]
    private Renderer m_charaRender;
    [SerializeField]
    private SysFontText m_text;
	[SerializeField]
	private exSpriteBorder m_window;
    [SerializeField]
    private GameObject m_bundleRoot;
    private GameObject m_bundleInst;

    private QuestData m_questData = null;
    /// <summary>
    /// 初期化前にコールされる
    /// </summary>
    protected override void Initialize() { }

    /// <summary>
    /// Both character displays start hidden until SetChara or SetBundleChara enables one.
    /// </summary>
    void Awake() {
        if (m_charaRender != null) {
            m_charaRender.gameObject.SetActive(false);
        }
        if (m_bundleRoot != null) {
            m_bundleRoot.SetActive(false);
        }
    }

    /// <summary>
    /// 開始時一回だけコールされる。
    /// </summary>
    void Start()
    {
        // On 16:9 Android screens, the window, character and bundle root all move down 30 units
        // together, keeping their relative layout.
        if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
        {
			if (m_window != null) {
				m_window.gameObject.transform.Translate(Vector3.down * 30f);
			}

			if( m_charaRender != null ){
				m_charaRender.gameObject.transform.Translate(Vector3.down * 30f);
			}


			if (m_bundleRoot != null) {
                m_bundleRoot.transform.Translate(Vector3.down * 30f);
            }
        }
    }

	/// <summary>
	/// 更新時毎回コールされる
	/// </summary>
	void Update()
	{
	}

    /// <summary>
    /// 負荷軽減のため、都度使用したいクエストデータパックを見つけて保持しておく
    /// </summary>
    public void SetQuestData(QuestData data)
    {
		m_questData = data;
    }


	/// <summary>
	/// Sets the chara.
	/// </summary>
	/// <param name="tex">Tex.</param>
	public void SetChara(Texture2D tex)
	{
        if (m_charaRender == null) {
            return;
        }

        m_charaRender.material.mainTexture = tex;
        // A null texture hides the renderer, and the bundle root is hidden below as well, so no
        // character is shown.
        m_charaRender.gameObject.SetActive(tex != null);

        //バンドルのキャラの代わりに画像を使用する場合
		if( m_bundleRoot != null ){
			m_bundleRoot.SetActive(false);
		}
    }

    public GameObject SetBundleChara(Object bundle)
    {
        if (m_bundleRoot == null) {
            return null;
        }

        m_bundleRoot.SetActive(true);

        // The root is activated first and then deactivated for a null bundle. The net effect hides
        // the root but keeps any earlier instance and leaves the renderer untouched.
        if (bundle == null) {
            m_bundleRoot.SetActive(false);
            return null;
        }

        // The previous instance is destroyed before the new one is created, so at most one
        // instance sits under the root.
        _DestroyBundleInstance();

        m_bundleInst = Instantiate(bundle) as GameObject;
        Transform tf = m_bundleInst.transform;

        tf.parent = m_bundleRoot.transform;
        // Reparenting keeps the world transform, so local position and scale are reset to place
        // the instance at the root's origin at unit size.
        tf.localPosition = Vector3.zero;
        tf.localScale = Vector3.one;

        if ( m_charaRender != null) {
            m_charaRender.gameObject.SetActive(false);
        }

        return m_bundleInst;
    }

	/// <summary>
	/// Sets the message.
	/// </summary>
	/// <param name="message">Message.</param>
	public void SetMessage(string message, int voiceId = 0)
	{
        if (m_text != null) {
            string replaced = Utils.ReplaceReturnCodeToLocal(message);

            // Returning on identical text also skips the voice, so repeating a message does not
            // replay its voice.
            if (replaced == m_text.Text) {
                return;
            }

            m_text.Text = replaced;
        }

		if (voiceId > 0 && m_questData != null && m_questData.nvgAssetList != null) {
			// Example: voiceId 3 looks up "msg3"; a found asset name X plays "voice_X" after the
			// current voice is stopped.
			string msgKey = "msg"+voiceId;
			string assetName = string.Empty;
			if (m_questData.nvgAssetList.TryGetValue(msgKey, out assetName))
			{
				//音声を優先、再生
				SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
				soundManager.StopVoice(SoundManager.VOICE_PRIORITY.UNKNOWN);
				soundManager.PlayVoice("voice_"+assetName, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.PLAYER);
            }
        }
	}

    void _DestroyBundleInstance()
    {
        if (m_bundleInst != null) {
            Destroy(m_bundleInst);
            m_bundleInst = null;
        }
    }

}
