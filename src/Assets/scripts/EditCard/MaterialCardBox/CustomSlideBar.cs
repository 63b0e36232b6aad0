using UnityEngine;

/// <summary>
/// 数を選ぶスライドバー（＋／－ボタンで1つずつ変える）
/// </summary>
public class CustomSlideBar : MonoBehaviour
{
	[SerializeField]
	private Transform m_knob;					// つまみ
	[SerializeField]
	private float m_barLength = 300f;			// つまみの動く長さ（中心から左右に半分ずつ）

	private float m_value;
	private float m_min;
	private float m_max;
	private System.Action<float> m_onUpdateValue;

	public void Instantiate(float value, float min, float max)
	{
		m_min = min;
		m_max = Mathf.Max(min, max);
		SetValue(value);
	}

	public void SetUpdateValueCallback(System.Action<float> onUpdateValue)
	{
		m_onUpdateValue = onUpdateValue;
	}

	public float GetValue()
	{
		return m_value;
	}

	private void SetValue(float value)
	{
		m_value = Mathf.Round(Mathf.Clamp(value, m_min, m_max));
		float rate = (m_max > m_min) ? (m_value - m_min) / (m_max - m_min) : 0f;
		Vector3 pos = m_knob.localPosition;
		pos.x = (rate - 0.5f) * m_barLength;
		m_knob.localPosition = pos;
		if (m_onUpdateValue != null)
		{
			m_onUpdateValue(m_value);
		}
	}

	private void OnPressPlus(EX2D_Button button)
	{
		SetValue(m_value + 1f);
	}

	private void OnPressMinus(EX2D_Button button)
	{
		SetValue(m_value - 1f);
	}
}
