using UnityEngine;

/// <summary>
/// ミッションの入口のアイコン (Prefabs/Mission/MissionIcon).
/// エリア・ワールド・レイド・イベントポータルに置かれ、押すとミッション(旅の手帳)を開く側のデリゲートを呼びます.
/// </summary>
public class MissionIcon : MonoBehaviour
{
	// 旅の手帳が有効な時のアピール表示
	[SerializeField] private GameObject m_appealObj = null;
	// エリアに置かれた時だけ出す台座
	[SerializeField] private GameObject m_areaObj = null;

	private System.Action m_onPressed;

	/// <summary>
	/// アピール表示を更新します.
	/// </summary>
	public void UpdateAppealState()
	{
		if (m_appealObj != null)
		{
			m_appealObj.SetActive(EL_Singleton<PlayersStatus>.GetInstance().GetIsEnableTravelJournal());
		}
	}

	/// <summary>
	/// エリアに置かれたアイコンか.
	/// </summary>
	public void SetAreaFlag(bool isArea)
	{
		if (m_areaObj != null)
		{
			m_areaObj.SetActive(isArea);
		}
	}

	public void SetOnPressed(System.Action onPressed)
	{
		m_onPressed = onPressed;
	}

	private void OnMissionPressed(EX2D_Button button)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);

		if (m_onPressed != null)
		{
			m_onPressed();
		}
	}
}
