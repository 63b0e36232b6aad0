/*
 * Shows a text window as a timed sequence driven by Update. After a delay it scales open
 * vertically, reveals the text one character at a time, waits, scales shut and then destroys
 * itself. StartAnimation must be called to leave IDLE. The *_WAIT states do nothing in Update and
 * are left only through the iTween completion callbacks, each of which resets the shared m_timer.
 */
using UnityEngine;

/// <summary>
/// クエスト進行用NPCのウインドウ
/// </summary>
public class RaidBattleNpcWindow : MonoBehaviour
{
	public const float POSITION_Y = 280f;
	public const float SCALE_TIME = 0.1f;

	private enum STATE : int
	{
		IDLE = 0,
		DELAY,
		OPEN,
		OPEN_WAIT,
		TEXTANIM,
		TEXTANIM_WAIT,
		WAIT,
		CLOSE,
		CLOSE_WAIT,
		DESTROY,
	}

	public class SetupParam
	{
		public float delayTime;
		public float waitTime;
		public string text;
		public int fontSize;
		public float offsetX;
		public float offsetY;
	}

	[SerializeField]
	private SysFontText m_Text;
	[SerializeField]
	private GameObject m_Chara;

	private STATE m_state;

	/// <summary>
	/// Base local position of the window. Init moves it right by offsetX and down by offsetY, so a
	/// positive offsetY lowers the window.
	/// </summary>
	private Vector3 POSITION = new Vector3(0.0f, POSITION_Y, 0.0f);
	private float m_timer;
	private SetupParam m_SetupParam;
	private static readonly string TEXT_OBJ_NAME = "Text";

	public void Setup()
	{
		if (m_Text == null)
		{
			var obj = Utils.TransformFind(this.gameObject.transform, TEXT_OBJ_NAME);
			if (obj != null)
			{
				m_Text = obj.GetComponent<SysFontText>();
			}
		}
	}

	public void SetActiveChara(bool active)
	{
		if (m_Chara != null)
		{
			m_Chara.SetActive(active);
		}
	}

	/// <summary>
	/// アニメーション処理開始
	/// </summary>
	public void StartAnimation(SetupParam param)
	{
		if (param == null)
		{
			return;
		}

		m_SetupParam = param;
		// "@@" becomes a line break before the text length is used to time the reveal, so each
		// inserted break counts as one character.
		m_SetupParam.text = m_SetupParam.text.Replace("@@", "\n");

		Init();

		m_state = STATE.DELAY;
	}

	private void Update()
	{
		switch (m_state)
		{
			case STATE.IDLE:
				break;
			case STATE.DELAY:
				DelayState();
				break;
			case STATE.OPEN:
				OpenState();
				break;
			case STATE.TEXTANIM:
				TextAnimState();
				break;
			case STATE.WAIT:
				WaitState();
				break;
			case STATE.CLOSE:
				CloseState();
				break;
		}

		// The timer advances after the state handler runs, so every wait is measured from the
		// frame in which the timer was reset to 0.
		m_timer += Time.deltaTime;
	}

	private void Init()
	{
		var scale = this.transform.localScale;
		// The Y scale starts at 0 so the open tween grows the window from flat to full height.
		this.transform.localScale = new Vector3(scale.x, 0f, scale.z);
		this.transform.localPosition = POSITION;
		this.transform.localPosition += Vector3.right * m_SetupParam.offsetX;
		this.transform.localPosition += Vector3.down * m_SetupParam.offsetY;

		if (m_Text != null)
		{
			m_Text.Text = string.Empty;
			m_Text.FontSize = m_SetupParam.fontSize;
		}
	}

	private void DelayState()
	{
		if (m_timer > m_SetupParam.delayTime)
		{
			m_state = STATE.OPEN;
			m_timer = 0f;
		}
	}

	private void OpenState()
	{
		// The state moves to OPEN_WAIT before the tween starts, so the tween is started only once.
		// iTween calls OnCompleteOpen by name when the tween ends.
		m_state = STATE.OPEN_WAIT;

		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"y", 1f,
			"time", SCALE_TIME,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnCompleteOpen",
			"absoluteapply", true,
			"absolutecomplete", true
		));
	}

	private void OnCompleteOpen()
	{
		m_state = STATE.TEXTANIM;
		m_timer = 0f;
	}

	private void TextAnimState()
	{
		m_state = STATE.TEXTANIM_WAIT;

		int endTextLen = m_SetupParam.text.Length;

		// The reveal lasts 0.02 s per character; for example, 50 characters take 1 s. On each
		// update, OnUpdateTextAnim shows the first (int)val characters.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0,
			"to", endTextLen,
			"time", endTextLen * 0.02f,
			"easetype", iTween.EaseType.linear,
			"onupdate", "OnUpdateTextAnim",
			"oncomplete", "OnCompleteTextAnim",
			"absoluteapply", true,
			"absolutecomplete", true
		));
	}

	private void OnUpdateTextAnim(float val)
	{
		if (m_Text != null)
		{
			m_Text.Text = m_SetupParam.text.Substring(0, (int)val);
		}
	}

	private void OnCompleteTextAnim()
	{
		m_state = STATE.WAIT;
		m_timer = 0f;
	}

	private void WaitState()
	{
		if (m_timer > m_SetupParam.waitTime)
		{
			m_state = STATE.CLOSE;
			m_timer = 0f;
		}
	}

	private void CloseState()
	{
		m_state = STATE.CLOSE_WAIT;

		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"y", 0f,
			"time", SCALE_TIME,
			"easetype", iTween.EaseType.linear,
			"oncomplete", "OnCompleteClose",
			"absoluteapply", true,
			"absolutecomplete", true
		));
	}

	private void OnCompleteClose()
	{
		m_state = STATE.DESTROY;
		m_timer = 0f;

		// The window is detached from its parent before Destroy, which takes effect at the end of
		// the frame, so the parent stops listing it as a child at once.
		this.transform.parent = null;
		Destroy(this.gameObject);
	}
}
