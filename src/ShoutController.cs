using UnityEngine;

// スタンプシャウトを選ぶパレット
public class ShoutController : MonoBehaviour {

	[SerializeField]
	private EX2D_Button[] m_stampButtons;		// スタンプのボタン（登録番号の順）

	private RaidShoutNewLocalData m_shoutData;
	private System.Action<int, int> m_onStamp;	// (スタンプID, スタンプの種類)

	public void Setup(RaidShoutNewLocalData shoutData, System.Action<int, int> onStamp)
	{
		m_shoutData = shoutData;
		m_onStamp = onStamp;

		for (int i = 0; i < m_stampButtons.Length; i++)
		{
			RaidShoutNewElementData element = GetElement(i);
			m_stampButtons[i].gameObject.SetActive(element != null);
			if (element == null)
			{
				continue;
			}

			Texture2D texture = EL_Singleton<GameManager>.I.GetShoutTextureByID(element.shoutID);
			MeshRenderer stampRenderer = m_stampButtons[i].GetComponent<MeshRenderer>();
			if (texture != null && stampRenderer != null)
			{
				stampRenderer.material.mainTexture = texture;
			}
		}
	}

	// スタンプのボタンが押された
	public void OnPressedStamp(EX2D_Button button)
	{
		RaidShoutNewElementData element = GetElement(System.Array.IndexOf(m_stampButtons, button));
		if (element == null || m_onStamp == null)
		{
			return;
		}
		m_onStamp(element.shoutID, m_shoutData.shoutType);
	}

	private RaidShoutNewElementData GetElement(int index)
	{
		if (m_shoutData == null || m_shoutData.shoutElementList == null || index < 0 || index >= m_shoutData.shoutElementList.Count)
		{
			return null;
		}
		return m_shoutData.shoutElementList[index];
	}
}
