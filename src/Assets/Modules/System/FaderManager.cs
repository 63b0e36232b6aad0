using UnityEngine;

/// <summary>
/// 画面のフェードを管理するマネージャです.
/// FadeOut で画面を覆い(暗転), FadeIn で覆いを外します.
/// </summary>
public class FaderManager : EL_Singleton<FaderManager>
{
	/// <summary>フェードの種類.</summary>
	public enum TYPE
	{
		MASTER = 0,		//!< 画面全体(シーン遷移)
		MASKING_MENU,	//!< メニュー表示時のマスキング
		NOTIFICATION,	//!< お知らせ表示時のマスキング
		MAX,
	}

	/// <summary>フェード完了時のハンドル.</summary>
	public delegate void OnFaderCompleteDelegate();

	/// <summary>標準のフェード時間.</summary>
	public const float DEFAULT_FADE_SEC = 0.3f;

	private static readonly Color MASTER_COLOR = Color.black;
	private static readonly Color MASKING_COLOR = new Color(0.0f, 0.0f, 0.0f, 0.5f);

	/// <summary>
	/// フェード1枚分の状態.
	/// </summary>
	private class Fader
	{
		public Color color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		public Color from;
		public Color to;
		public float sec;
		public float time;
		public bool isFading;
		public bool isFade;
		public OnFaderCompleteDelegate onComplete;
	}

	/// <summary>TYPE毎の板(無くてもよい).</summary>
	[SerializeField] private Renderer[] m_FadeBoards;
	/// <summary>Now Loading表示.</summary>
	[SerializeField] private NowLoading m_NowLoading;
	/// <summary>Tips表示.</summary>
	[SerializeField] private GameObject m_Tips;

	private Fader[] m_Faders = null;
	private bool m_IsForceDisableUpdate = false;
	private DownloadProgresss m_DownloadProgress = null;
	private GameObject m_NowloadingExtend = null;
	private ParticleSystem m_KonyLoadingEffect = null;
	private GameObject m_KonyBG = null;
	private GameObject m_EventLoading = null;
	private Consts.EVENT_AREA_TYPE m_SupportEventAreaType = Consts.EVENT_AREA_TYPE.NONE;

	public NowLoading NowLoading
	{
		get { return m_NowLoading; }
	}

	protected override void Initialize()
	{
		if(m_Faders != null)
		{
			return;
		}
		m_Faders = new Fader[(int)TYPE.MAX];
		for(int i = 0; i < m_Faders.Length; i++)
		{
			m_Faders[i] = new Fader();
		}
	}

	private Fader GetFader(TYPE type)
	{
		Initialize();
		return m_Faders[(int)type];
	}

	//--------------------------------------------------------------
	// フェード
	//--------------------------------------------------------------

	/// <summary>
	/// 指定色まで覆う.
	/// </summary>
	public void FadeOut(TYPE type, float sec, Color color, OnFaderCompleteDelegate onComplete = null)
	{
		StartFade(type, sec, color, true, onComplete);
		// 画面全体の暗転中に始まったダウンロードは進捗を出す(EX2D_GUIController が付けたもの)
		if(type == TYPE.MASTER && m_DownloadProgress != null)
		{
			m_DownloadProgress.RequestUpdateProgress();
		}
	}

	/// <summary>
	/// 指定色から覆いを外す.
	/// </summary>
	public void FadeIn(TYPE type, float sec, Color color, OnFaderCompleteDelegate onComplete = null)
	{
		StartFade(type, sec, color, false, onComplete);
	}

	public void FadeOut_Master(OnFaderCompleteDelegate onComplete = null)
	{
		FadeOut(TYPE.MASTER, DEFAULT_FADE_SEC, MASTER_COLOR, onComplete);
	}

	public void FadeIn_Master(OnFaderCompleteDelegate onComplete = null)
	{
		FadeIn(TYPE.MASTER, DEFAULT_FADE_SEC, MASTER_COLOR, onComplete);
	}

	public void FadeOut_MasterWithSec(float sec, OnFaderCompleteDelegate onComplete = null)
	{
		FadeOut(TYPE.MASTER, sec, MASTER_COLOR, onComplete);
	}

	public void FadeIn_MasterWithSec(float sec, OnFaderCompleteDelegate onComplete = null)
	{
		FadeIn(TYPE.MASTER, sec, MASTER_COLOR, onComplete);
	}

	public void FadeOut_MaskingMenu(OnFaderCompleteDelegate onComplete = null)
	{
		FadeOut(TYPE.MASKING_MENU, DEFAULT_FADE_SEC, MASKING_COLOR, onComplete);
	}

	public void FadeIn_MaskingMenu(OnFaderCompleteDelegate onComplete = null)
	{
		FadeIn(TYPE.MASKING_MENU, DEFAULT_FADE_SEC, MASKING_COLOR, onComplete);
	}

	public void FadeOut_Notification(OnFaderCompleteDelegate onComplete = null)
	{
		FadeOut(TYPE.NOTIFICATION, DEFAULT_FADE_SEC, MASKING_COLOR, onComplete);
	}

	public void FadeIn_Notification(OnFaderCompleteDelegate onComplete = null)
	{
		FadeIn(TYPE.NOTIFICATION, DEFAULT_FADE_SEC, MASKING_COLOR, onComplete);
	}

	private void StartFade(TYPE type, float sec, Color color, bool isOut, OnFaderCompleteDelegate onComplete)
	{
		Fader fader = GetFader(type);
		Color to = new Color(color.r, color.g, color.b, isOut ? color.a : 0.0f);
		// another fade asked for while one runs ends that one first, its end kept (a card screen fades in at once from
		// its cached cards under the fade-out that its category started, whose end gives the touch back)
		if(fader.isFading && fader.to != to)
		{
			Finish(type, fader);
		}
		// the same fade asked for again while it runs goes on (a scene that asks for it at each frame until it ends)
		if(!fader.isFading || fader.to != to)
		{
			fader.from = new Color(color.r, color.g, color.b, fader.color.a);
			fader.to = to;
			fader.sec = sec;
			fader.time = 0.0f;
		}
		fader.isFading = true;
		fader.isFade = isOut;
		fader.onComplete = onComplete;
		if(sec <= 0.0f)
		{
			Finish(type, fader);
		}
	}

	private void Finish(TYPE type, Fader fader)
	{
		fader.color = fader.to;
		fader.isFading = false;
		Apply(type, fader);
		OnFaderCompleteDelegate onComplete = fader.onComplete;
		fader.onComplete = null;
		if(onComplete != null)
		{
			onComplete();
		}
	}

	void Update()
	{
		Initialize();
		for(int i = 0; i < m_Faders.Length; i++)
		{
			Fader fader = m_Faders[i];
			if(!fader.isFading)
			{
				continue;
			}
			fader.time += Time.unscaledDeltaTime;
			if(fader.time >= fader.sec)
			{
				Finish((TYPE)i, fader);
				continue;
			}
			fader.color = Color.Lerp(fader.from, fader.to, fader.time / fader.sec);
			Apply((TYPE)i, fader);
		}
	}

	private void Apply(TYPE type, Fader fader)
	{
		if(m_FadeBoards != null && (int)type < m_FadeBoards.Length && m_FadeBoards[(int)type] != null)
		{
			Renderer board = m_FadeBoards[(int)type];
			board.enabled = fader.color.a > 0.0f;
			board.material.color = fader.color;
		}
		if(type == TYPE.MASTER && !m_IsForceDisableUpdate && m_NowLoading != null)
		{
			m_NowLoading.SetAlpha(fader.isFade ? fader.color.a : 0.0f);
		}
	}

	/// <summary>フェード中か.</summary>
	public bool isFading(TYPE type)
	{
		return GetFader(type).isFading;
	}

	/// <summary>覆われている(または覆っている最中)か.</summary>
	public bool isFade(TYPE type)
	{
		return GetFader(type).isFade;
	}

	/// <summary>覆いを即座に外す.</summary>
	public void Clear(TYPE type)
	{
		Fader fader = GetFader(type);
		fader.isFading = false;
		fader.isFade = false;
		fader.onComplete = null;
		fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, 0.0f);
		Apply(type, fader);
	}

	/// <summary>フェードを現在の状態で止める.</summary>
	public void StopFade()
	{
		Initialize();
		for(int i = 0; i < m_Faders.Length; i++)
		{
			m_Faders[i].isFading = false;
			m_Faders[i].onComplete = null;
		}
	}

	//--------------------------------------------------------------
	// Now Loading
	//--------------------------------------------------------------

	/// <summary>Now Loadingの表示をフェードから切り離す.</summary>
	public void SetForceDisableUpdateFlag()
	{
		m_IsForceDisableUpdate = true;
	}

	public void ResetForceDisableUpdateFlag()
	{
		m_IsForceDisableUpdate = false;
	}

	public void SetNowLoadingParam(float alpha, bool isActiveBG)
	{
		if(m_NowLoading != null)
		{
			m_NowLoading.SetAlpha(alpha, isActiveBG);
		}
	}

	public void SetTipsActive(bool isActive)
	{
		if(m_Tips != null)
		{
			m_Tips.SetActive(isActive);
		}
	}

	public void AttachDownloadProgress(DownloadProgresss progress)
	{
		m_DownloadProgress = progress;
	}

	public GameObject GetNowloadingExtend()
	{
		return m_NowloadingExtend;
	}

	public void SetNowloadingExtend(GameObject obj)
	{
		m_NowloadingExtend = obj;
	}

	public void SetKonyLoadingEffect(ParticleSystem particle)
	{
		m_KonyLoadingEffect = particle;
	}

	public void SetKonyBG(GameObject bg)
	{
		m_KonyBG = bg;
	}

	public GameObject GetEventLoading()
	{
		return m_EventLoading;
	}

	public void SetEventLoadingExtensionObj(GameObject obj)
	{
		if(m_EventLoading != null && m_EventLoading != obj)
		{
			Destroy(m_EventLoading);
		}
		m_EventLoading = obj;
		if(obj != null && m_NowLoading != null)
		{
			obj.transform.parent = m_NowLoading.transform;
		}
	}

	/// <summary>
	/// イベント用ローディングを出しているイベントエリアの種類.
	/// </summary>
	public void SetSupportEventAreaType(Consts.EVENT_AREA_TYPE type)
	{
		m_SupportEventAreaType = type;
	}

	public void ClearEventLoadingExtensionObj()
	{
		if(m_EventLoading != null)
		{
			Destroy(m_EventLoading);
		}
		m_EventLoading = null;
		m_SupportEventAreaType = Consts.EVENT_AREA_TYPE.NONE;
	}

	/// <summary>
	/// 通信中の猫を出す.
	/// </summary>
	public void OpenConnectNeco()
	{
		SetNowLoadingParam(1.0f, false);
	}
}
