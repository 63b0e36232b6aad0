using UnityEngine;

/// <summary>
/// 敵スキルのエフェクトのアニメーションイベントの受け口(EventNotify から転送される).
/// </summary>
public class EnSkillAEVListener : MonoBehaviour
{
	private GameObject m_effectObj;
	private int m_attr;

	//!< 受けるエフェクトと敵の属性.
	public void Attach(GameObject effectObj, int attr)
	{
		m_effectObj = effectObj;
		m_attr = attr;
	}

}
