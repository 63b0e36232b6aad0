/*
 * Keeps an enemy's status window in UI space each frame. The window sits under the enemy's feet
 * and a separate icon sits over its head. Both are projected from the view camera's screen
 * position into the UI camera's world. Initialize must run first to supply the enemy and the
 * camera. The setters fill in difficulty text, remaining time and a gauge whose color runs from
 * red to green.
 */
using UnityEngine;

public class DefenceEnemyWindow : MonoBehaviour
{
	private Camera m_viewCamera;
	[SerializeField] private exSprite m_headIcon;	// 頭にくっつくやつ

	private static string[] m_difficultStringTable =
	{
		"EV_DEFENCE_DIFFICULT_EASY",
		"EV_DEFENCE_DIFFICULT_NORMAL",
		"EV_DEFENCE_DIFFICULT_HARD",
		"EV_DEFENCE_DIFFICULT_VERY_HARD",
		"EV_DEFENCE_DIFFICULT_HELL",
	};

	[SerializeField] private SysFontText m_difficulty;
	[SerializeField] private SysFontText m_restTime;
	[SerializeField] private GameObject m_gauge;
	[SerializeField] private exSprite m_gaugeColor;

	private GameObject m_parent;
	private CapsuleCollider m_parentColl;
	private Vector3 m_worldPos;


	private float m_depth;


	public void Initialize(GameObject parent, Camera viewCamera)
	{
		m_parent = parent;
		m_parentColl = m_parent.GetComponent<CapsuleCollider>();
		m_viewCamera = viewCamera;

		// Places the window at once so it is positioned before the first frame. The icon is then
		// hidden, and the next Update turns it back on if the enemy has a CapsuleCollider.
		Update();

		m_headIcon.enabled = false;
	}


	public void setDifficult(DefenceEnemyData.DifficultType difficult)
	{
		// The enum value is offset by one, so value 1 selects the first entry, the easy string.
		m_difficulty.Text = GameString.GetString(m_difficultStringTable[(int)difficult - 1]);
	}

	public void setRestTime(double min)
	{
		int hour = (int)(min / 60);
		int minute = (int)min - hour * 60;
		// Input is minutes: for example, 125.5 gives hour 2, minute 5 and second 30, shown as
		// 02:05:30.
		int sec = (int)((float)(min - Mathf.Floor((float)min)) * 60f);

		m_restTime.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, sec);
	}

	public void setGauge(float div)
	{
		m_gauge.transform.localScale = new Vector3(div, 1f, 1f);
		// Hue is div times 120, so 1 gives green, 0.5 gives yellow and 0 gives red.
		m_gaugeColor.color = getColorHSV(div * 120f, 1f, 1f);
	}

	public void SetDepth(float z)
	{
		// Stored as 10 minus z and later subtracted from the parent's z, so a larger z gives a
		// larger window z.
		m_depth = 10f - z;
	}


	public void RequestDestroy()
	{
		Destroy(gameObject);
	}


	void Start()
	{

	}


	void Update()
	{
		if (m_parent != null)
		{
			setWindowPosition();
		}
	}


	// 子ウィンドウの位置決め
	void setWindowPosition()
	{
		// 敵の足元の座標からUIの座標に変換
		Vector3 bottomPos = m_parent.transform.position + new Vector3(0, -2f, 0);
		Vector3 screenPos = m_viewCamera.WorldToScreenPoint(bottomPos);
		screenPos.z = 0;
		gameObject.transform.position = GameManager.GetInstance().UICamera.ScreenToWorldPoint(screenPos);
		// The z from the conversion is replaced with the parent's z minus the depth from SetDepth.
		gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, transform.parent.transform.position.z - m_depth);


		// アイコンの位置決め
		if (m_parentColl != null)
		{
			// Direction 1 is a capsule along the Y axis; any other axis uses center.y plus radius
			// as the top.
			if (m_parentColl.direction == 1)
			{
				if (m_parentColl.radius > m_parentColl.height)
				{
					// Used when the radius exceeds the height: with radius 1 and height 0.5, the
					// top is center.y + 2 + min(0, -0.75) = center.y + 1.25.
					bottomPos = m_parent.transform.position + new Vector3(0, m_parentColl.center.y + m_parentColl.radius * 2f + Mathf.Min(0, (m_parentColl.height - m_parentColl.radius * 2f) / 2f), 0);
				}
				else
				{
					bottomPos = m_parent.transform.position + new Vector3(0, m_parentColl.center.y + m_parentColl.height / 2f, 0);
				}
			}
			else
			{
				bottomPos = m_parent.transform.position + new Vector3(0, m_parentColl.center.y + m_parentColl.radius, 0);
			}
			screenPos = m_viewCamera.WorldToScreenPoint(bottomPos);
			screenPos.z = 0;
			m_headIcon.transform.position = GameManager.GetInstance().UICamera.ScreenToWorldPoint(screenPos);
			m_headIcon.transform.position = new Vector3(m_headIcon.transform.position.x, m_headIcon.transform.position.y, gameObject.transform.parent.transform.position.z - 10f);
			m_headIcon.enabled = true;
		}
	}


	private Color getColorHSV(float h, float s, float v)
	{
		Color color = Color.black;
		int hi = (int)(Mathf.Floor(h / 60.0f) % 6);
		float f = h / 60.0f - Mathf.Floor(h / 60.0f);
		float p = v * (1.0f - s);
		float q = v * (1.0f - f * s);
		float t = v * (1.0f - (1.0f - f) * s);

		if (hi == 0)
		{
			color.r = v;
			color.g = t;
			color.b = p;
		}
		else if (hi == 1)
		{
			color.r = q;
			color.g = v;
			color.b = p;
		}
		else if (hi == 2)
		{
			color.r = p;
			color.g = v;
			color.b = t;
		}
		else if (hi == 3)
		{
			color.r = p;
			color.g = q;
			color.b = v;
		}
		else if (hi == 4)
		{
			color.r = t;
			color.g = p;
			color.b = v;
		}
		else if (hi == 5)
		{
			color.r = v;
			color.g = p;
			color.b = q;
		}

		return color;
	}
}
