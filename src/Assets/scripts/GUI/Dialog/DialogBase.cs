/*
 * Base behaviour for animated modal windows. On Awake it parents itself under the GUI manager and
 * registers as DialogManager's current dialog. Open grows the window vertically with iTween and
 * turns swiping off. Close, or CloseImmediately, ends in OnCloseComplete, which may destroy the
 * object, fires the close handler once with the stored result, turns swiping back on and notifies
 * the manager. The state field only records the phase through ChangeState, and the frame helpers
 * resize the exSpriteBorder, returning early when it is absent.
 */
using UnityEngine;



public class DialogBase : MonoBehaviour {
    public const int	DEFAULT_TEXT_WIDTH		= 400;
	public const int	DEFAULT_TEXT_FONT_SIZE	= 22;

	/// <summary>ウィンドウが開くときのアニメーション時間</summary>
	public const float	OPEN_TIME	= 0.3f;
	/// <summary>ウィンドウが閉じるときのアニメーション時間</summary>
	public const float	CLOSE_TIME	= 0.2f;
	
	/// <summary>アニメーション中</summary>
	public const int	STATE_INIT			= 0;
	public const int	STATE_OPEN			= 1;
	public const int	STATE_CLOSE			= 2;
	public const int	STATE_WAIT			= 3;

	public const int	STATE_SHOWDETIAL	= 4;

	/// <summary>
	/// ウィンドウを参照する用.
	/// </summary>
	[SerializeField] protected GameObject window = null; 
	
	/// <summary>
	/// フレームを参照する用.
	/// </summary>
	[SerializeField] protected exSpriteBorder Frame = null;
	
	/// <summary>
	/// ウィンドウが閉じ終わったタイミングで送られてくるコールバックです。
	/// </summary>
	protected System.Action<int> m_OnCloseCompleteHandle;


	protected System.Action m_OnOpenCompleteHandle;

	/// <summary>
	/// 0:実行前<br />
	/// 1:開いてる最中.<br />
	/// 2:閉じている最中<br />
	/// 3:情報が書き換わっても良いタイミング
	/// </summary>
	protected int state;

	/// <summary>
	/// 0 = No<br />
	/// 1 = Yes
	/// </summary>
	protected int result;

	/// <summary>
	/// 画面自体は切り替えたいけど、フレームは切り替えない時などに使います.
	/// 閉じて目がするタイミングを自分で渡せるようになります。
	/// </summary>
	protected virtual bool IsCloseSelfDestroy { get {return true;} }

    /// <summary>
    /// Awake runs Initialize as soon as the prefab is instantiated, so a new dialog replaces the
    /// manager's current one before any SetDialogInfo call reaches it.
    /// </summary>
    public void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// ダイアログ情報を入れるためのメソッド.
    /// </summary>
    /// <param name="dialogInfo">Dialog info.</param>
	public virtual void SetDialogInfo(DialogInfo dialogInfo) 
    {
    }

    /// <summary>
    /// ダイアログ自体を開くメソッドです.
    /// </summary>
	public virtual void Open()
	{
		// The state goes through the virtual ChangeState, so subclass overrides see every
		// transition.
		ChangeState(STATE_OPEN);
        window.SetActive(true);
        
		// The window starts collapsed to zero height and grows back to y scale 1; ignoretimescale
		// keeps the tween running even when Time.timeScale is 0.
		window.transform.localScale = new Vector3(1.0f,0,1.0f);
		
		// iTween calls OnOpenComplete by name on this object when the tween ends, which moves the
		// state to STATE_WAIT.
		iTween.ScaleTo(window,
						iTween.Hash("y",			1.0f,
									"islocal",		true,
									"easetype",		iTween.EaseType.easeInOutQuad,	
									"time",			OPEN_TIME,
									"oncomplete",	"OnOpenComplete",
									"oncompletetarget",
									gameObject,
									"ignoretimescale",true)
		);
		
		// Swiping stays off for this object until OnCloseComplete turns it back on.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false,gameObject);
	}

    /// <summary>
    /// ダイアログを閉じるメソッド.
    /// </summary>
    /// <param name="_result">ダイアログを閉じる仕方. ダイアログに付属するResultクラスの定数を使ってください.</param>
	public virtual void Close(int _result)
	{
		ChangeState(STATE_CLOSE);
        // The result is stored before the tween starts so that OnCloseComplete can pass it to the
        // handler, e.g. DialogManager.RESULT_NO (0) or RESULT_YES (1).
        result = _result;

		// Unlike Open, all three axes shrink to zero, and no easetype is given.
		iTween.ScaleTo(window,
						iTween.Hash("scale",	   Vector3.zero,
									"islocal",    true,
									"time",       CLOSE_TIME,
									"oncomplete",		"OnCloseComplete",
									"oncompletetarget",	gameObject,
									"ignoretimescale",true)
						);
	}

	/// <summary>
	/// ダイアログが瞬時に消えるタイプが欲しい時に使いましょう.
	/// これで閉じると確認した後に、ほかの場所で警告文を出す などの芸当ができます.
	/// </summary>
	public virtual void CloseImmediately(int _result)
	{
		result = _result;
		// Skips the tween but runs the same completion path, so the handler, swipe re-enable and
		// manager notification all still happen.
		OnCloseComplete();
	}

	/// <summary>
	/// ダイアログを閉じ終わった後に呼ばれるハンドルを設定する用.
	/// </summary>
	public virtual void SetOnCloseCompleteDelegate(System.Action<int> handle)
	{
		m_OnCloseCompleteHandle = handle;
	}

	/// <summary>
	/// ダイアログを強制的に破棄します.
	/// </summary>
	public virtual void ForceClose()
	{
		// Destroys the object at once without calling OnCloseComplete, so no close handler runs
		// and swiping is not turned back on here.
		Destroy(gameObject);
	}

    /// <summary>
    /// Open完了時に呼ばれるメソッドです.
    /// </summary>
	private void OnOpenComplete()
	{
		ChangeState(STATE_WAIT);
		if (m_OnOpenCompleteHandle != null) {
			m_OnOpenCompleteHandle();
		}
	}
	
    /// <summary>
    /// Close完了時に呼ばれるメソッド.
    /// </summary>
	private void OnCloseComplete()
	{
		// Subclasses that return false from IsCloseSelfDestroy keep the object alive after
		// closing. Unity defers Destroy to the end of the frame, so the lines below still run.
		if ( IsCloseSelfDestroy )
		{
			Destroy(gameObject);
		}

		if(m_OnCloseCompleteHandle != null)
		{
			m_OnCloseCompleteHandle(result);
			// The handler is cleared after the call, so it runs at most once for each
			// registration.
			m_OnCloseCompleteHandle = null;
		}

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true,gameObject);
        // The manager then raises its OnCloseDialogEvent to its listeners.
        EL_Singleton<DialogManager>.GetInstance().OnDialogClosed();
	}

    /// <summary>
    /// ダイアログの最初の初期化を行うメソッドです.
    /// </summary>
    protected virtual void Initialize()
	{
        // Puts the dialog under the GUI root at its centre, with a fixed local z of -570.
        gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
        gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -570.0f);
        // Attach closes any dialog the manager already holds before storing this one.
        EL_Singleton<DialogManager>.GetInstance().Attach(this);
	}

	/// <summary>
	/// 状態遷移を記憶しておくためのメソッド.
	/// </summary>
	protected virtual void ChangeState(int _state)
	{
		state = _state;
	}

    /// <summary>
    /// フレームを上書きするメソッド
    /// </summary>
    /// <param name="newFrame">new frame.</param>
    public void SetFrame(exSpriteBorder newFrame) {
        Frame = newFrame;
    }

	/// <summary>
    /// Y座標をずらす.
    /// </summary>
    /// <param name="offset">Y軸移動量.</param>
	public void AddYPos(float offset)
	{
		gameObject.transform.Translate(new Vector3(0.0f, offset, 0.0f));
	}
	
    /// <summary>
    /// Z座標をずらす.
    /// </summary>
    /// <param name="offset">Z軸移動量.</param>
	public void AddZPos(float offset)
	{
		gameObject.transform.Translate(new Vector3(0.0f, 0.0f, offset));
	}

    /// <summary>
    /// システムフォント用  テキスト処理
    /// </summary>
    /// <param name="text">Text.</param>
    protected void SetSystemFontTextToList(SysFontText[] textList, int index, string text) {
        if (textList == null)
        {
            return;
        }

        int max = textList.Length;

        // A null list or an index outside 0..Length-1 is ignored silently.
        if (0 <= index && index < max)
        {
            textList[index].Text = text;
        }
    }

	public virtual void AddHeight(float diff)
	{
		if(Frame == null)
		{
			return;
		}
		
		// Virtual, so subclasses can also move content when the frame grows; SetHeight goes
		// through here.
		Frame.height += diff;
		
	}

    /// <summary>
    /// ウィンドウの高さを設定するメソッド.
    /// </summary>
    /// <param name="height">Height.</param>
    public void SetHeight(float height) {
		if(Frame == null)
		{
			return;
		}

        // Converts an absolute height into a delta, e.g. a frame of 200 with a target of 350 gives
        // AddHeight(150).
        float diff = height - Frame.height;
        AddHeight(diff);
    }

	/// <summary>
	/// フレームの横幅を設定する.
	/// </summary>
	public void SetWidth(float _width)
	{
		// Negative widths are ignored, but zero is accepted.
		if(Frame == null || _width < 0)
		{
			return;
		}

		Frame.width		= _width;
	}

    /// <summary>
    /// ウィンドウに付属している枠のパターンを変更するメソッド.
    /// </summary>
    /// <param name="_b"></param>
    /// <param name="_textureName"></param>
	public void SetGUIBorder(exGUIBorder _b, string _textureName)
	{
		if(Frame == null || _b == null || string.IsNullOrEmpty(_textureName))
		{
			return;
		}

		// The texture is looked up by name in the frame's current atlas, so the name must exist in
		// that atlas.
		exAtlas atlas	= Frame.atlas;
		Frame.SetBorder(_b, atlas, atlas.GetIndexByName(_textureName));
	}

}
