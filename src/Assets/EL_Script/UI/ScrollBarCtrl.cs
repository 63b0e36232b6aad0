using UnityEngine;

/// <summary>
/// スクロールバー（つまみをスクロール量の割合の位置に置く）
/// </summary>
public class ScrollBarCtrl : MonoBehaviour
{
	[SerializeField]
	private Transform m_knob;			// つまみ
	[SerializeField]
	private float m_length;				// つまみの移動できる長さ（プレハブの値）

	private Vector3 m_topPos;			// 割合 0 の位置
	private Vector3 m_bottomPos;		// 割合 1 の位置
	private bool m_isEnable = true;

	/// <summary>
	/// つまみの上端・下端の位置で初期化
	/// </summary>
	public void Initialize(Vector3 top, Vector3 bottom)
	{
		m_topPos = top;
		m_bottomPos = bottom;
		m_isEnable = true;
		SetKnob(0f);
	}

	/// <summary>
	/// プレハブの長さで初期化（posZ はつまみの奥行）
	/// </summary>
	public void Initialize(float posZ)
	{
		Initialize(m_length, posZ);
	}

	/// <summary>
	/// 長さを指定して初期化
	/// </summary>
	public void Initialize(float length, float posZ)
	{
		Initialize(new Vector3(0f, length * 0.5f, posZ), new Vector3(0f, -length * 0.5f, posZ));
	}

	/// <summary>
	/// 長さとスクロールの有無を設定
	/// </summary>
	public void InitializeSettings(float length, bool isEnable)
	{
		Initialize(length, m_knob.localPosition.z);
		m_isEnable = isEnable;
		m_knob.gameObject.SetActive(isEnable);
	}

	/// <summary>
	/// つまみの位置を設定（0:上端 ～ 1:下端）
	/// </summary>
	public void SetKnob(float rate)
	{
		if (!m_isEnable)
		{
			return;
		}
		m_knob.localPosition = Vector3.Lerp(m_topPos, m_bottomPos, Mathf.Clamp01(rate));
	}
}
