using UnityEngine;

/// <summary>
/// カードのHPゲージ (Prefabs/Battle/HpGauge): 属性の色と残りHPの割合.
/// </summary>
public class Card_HpGauge : MonoBehaviour
{
	[SerializeField] private GameObject m_gauge = null;

	//!< ゲージを属性の色にする.
	public void Initialize(int attr)
	{
		exSprite sprite = (m_gauge != null) ? m_gauge.GetComponent<exSprite>() : null;
		if (sprite == null) {
			return;
		}
		sprite.color = (attr >= 0 && attr < DamageFont.ATTR_COLORS.Length) ? DamageFont.ATTR_COLORS[attr] : Color.white;
	}

	//!< 残りHPの割合(0～1)でゲージを縮める.
	public void UpdateHpGauge(float ratio)
	{
		if (m_gauge == null) {
			return;
		}
		m_gauge.transform.localScale = new Vector3(Mathf.Clamp01(ratio), 1f, 1f);
	}
}
