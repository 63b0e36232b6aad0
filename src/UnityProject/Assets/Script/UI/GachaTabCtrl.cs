using UnityEngine;

/// <summary>
/// ガチャ一覧のタブ（選択中／非選択の表示切り替え）
/// </summary>
public class GachaTabCtrl : MonoBehaviour
{
	[SerializeField] private GameObject m_onObj;
	[SerializeField] private GameObject m_offObj;

	public void SetOnOff(bool isOn)
	{
		m_onObj.SetActive(isOn);
		m_offObj.SetActive(!isOn);
	}
}
