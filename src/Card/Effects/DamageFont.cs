using UnityEngine;
using System.Collections;

/// <summary>
/// ダメージ・回復の数字 (Prefabs/Battle/Effect/DamageFont, exSpriteFont つき).
/// 出たときに scale まで拡大し, 少し上がって消える.
/// </summary>
public class DamageFont : MonoBehaviour
{
	//!< 表示の時間.
	private const float LIFE_TIME = 1.2f;
	//!< 拡大の時間.
	private const float POP_TIME = 0.15f;
	//!< 上がる量(ローカル).
	private const float RISE = 10.0f;

	//!< 属性ごとの色(火・水・雷・闇・光).
	public static readonly Color[] ATTR_COLORS = {
		new Color(1.0f, 0.35f, 0.2f),
		new Color(0.3f, 0.6f, 1.0f),
		new Color(1.0f, 0.9f, 0.2f),
		new Color(0.7f, 0.35f, 1.0f),
		new Color(1.0f, 1.0f, 0.85f),
	};
	public static readonly Color RECOVER_COLOR = new Color(0.4f, 1.0f, 0.4f);
	public static readonly Color NON_ATTR_COLOR = Color.white;
	public static readonly Color MISS_COLOR = new Color(0.6f, 0.6f, 0.6f);

	//!< 拡大後の大きさ.
	public Vector3 scale = Vector3.one;

	private exSpriteFont m_font = null;
	private bool m_isStarted = false;

	public exSpriteFont Font {
		get {
			if (m_font == null) {
				m_font = GetComponent<exSpriteFont>();
			}
			return m_font;
		}
	}

	private void Awake()
	{
		scale = transform.localScale;
	}

	private void Start()
	{
		if (m_isStarted) {
			return;
		}
		m_isStarted = true;
		StartCoroutine(_Animate());
	}

	//!< 数字を出す.
	public void SetNumber(int value)
	{
		if (Font != null) {
			Font.text = value.ToString();
		}
	}

	//!< 属性の色にする(回復は緑).
	public void SetupColor(int attr, bool isRecover)
	{
		Color c = NON_ATTR_COLOR;
		if (isRecover) {
			c = RECOVER_COLOR;
		} else if (attr >= 0 && attr < ATTR_COLORS.Length) {
			c = ATTR_COLORS[attr];
		}
		SetColor(c);
	}

	//!< 攻撃しなかった(ミス)の色.
	public void SetupMissAttackColor()
	{
		SetColor(MISS_COLOR);
	}

	//!< 攻撃しなかった(ミス)の表示.
	public void SetMissAttackText()
	{
		if (Font != null) {
			Font.text = "MISS";
		}
	}

	//!< カードの上(GUI)に出すとき: 大きさはそのまま.
	public void SetGUI()
	{
		scale = transform.localScale == Vector3.zero ? Vector3.one : transform.localScale;
	}

	//!< 画面の外にはみ出さないように位置を寄せる.
	public void FitScreen(Camera camera)
	{
		if (camera == null) {
			return;
		}
		Vector3 vp = camera.WorldToViewportPoint(transform.position);
		const float MARGIN = 0.05f;
		float x = Mathf.Clamp(vp.x, MARGIN, 1.0f - MARGIN);
		float y = Mathf.Clamp(vp.y, MARGIN, 1.0f - MARGIN);
		if (x != vp.x || y != vp.y) {
			transform.position = camera.ViewportToWorldPoint(new Vector3(x, y, vp.z));
		}
	}

	private void SetColor(Color c)
	{
		if (Font == null) {
			return;
		}
		Font.topColor = c;
		Font.botColor = c;
	}

	private IEnumerator _Animate()
	{
		Vector3 from = transform.localScale;
		float t = 0f;
		while (t < POP_TIME) {
			t += Time.deltaTime;
			transform.localScale = Vector3.Lerp(from, scale, Mathf.Clamp01(t / POP_TIME));
			yield return null;
		}
		transform.localScale = scale;

		Vector3 start = transform.localPosition;
		float rest = LIFE_TIME - POP_TIME;
		t = 0f;
		while (t < rest) {
			t += Time.deltaTime;
			float r = Mathf.Clamp01(t / rest);
			transform.localPosition = start + new Vector3(0f, RISE * r, 0f);
			yield return null;
		}
		Destroy(gameObject);
	}
}
