using UnityEngine;

/// <summary>
/// うぃーくりーミッションのマス (Prefabs/Mission/WeeklyMissionIcon).
/// 受け取り前はミッションのアイコン画像、受け取った後は当たり(魔女バッジ)かハズレの背景を出します.
/// </summary>
public class WeeklyMissionIcon : MonoBehaviour
{
	// マスの背景
	public Renderer iconBgImage;
	// ミッションのアイコンのルート
	public GameObject iconRoot;
	// ミッションのアイコン画像
	public Renderer missionIconImage;

	// 受け取った後の当たり・ハズレ
	[SerializeField] private GameObject m_winMark = null;
	[SerializeField] private GameObject m_loseMark = null;
	// ミッション達成済みの印
	[SerializeField] private GameObject m_achievedMark = null;

	private System.Action<int> m_onPressed = null;
	private int m_index = -1;

	public void SetPressedAction(System.Action<int> onPressed, int index)
	{
		m_onPressed = onPressed;
		m_index = index;
	}

	/// <summary>
	/// 報酬を受け取ったマスの背景 (ガチャマークがあれば当たり).
	/// </summary>
	public void SetIconBgImage(bool hasGachaMark)
	{
		iconRoot.SetActive(false);
		SetActive(m_winMark, hasGachaMark);
		SetActive(m_loseMark, !hasGachaMark);
	}

	/// <summary>
	/// 受け取り前のミッションのアイコン.
	/// </summary>
	public void SetMissionIconImage(Texture2D texture, bool isAchieved)
	{
		iconRoot.SetActive(true);
		missionIconImage.material.mainTexture = texture;
		SetActive(m_achievedMark, isAchieved);
		SetActive(m_winMark, false);
		SetActive(m_loseMark, false);
	}

	private void SetActive(GameObject obj, bool isActive)
	{
		if (obj != null)
		{
			obj.SetActive(isActive);
		}
	}

	private void OnPressedIcon(EX2D_Button button)
	{
		if (m_onPressed != null)
		{
			m_onPressed(m_index);
		}
	}
}
