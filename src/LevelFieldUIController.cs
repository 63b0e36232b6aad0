using UnityEngine;
using System.Collections;

/// <summary>
/// カードステータス画面のレベル欄（レベルと次のレベルまでの経験値を交互に出す。押すと詳細、横スワイプでカード送り）
/// </summary>
public class LevelFieldUIController : CardStatusViewUIContollerBase
{
	[SerializeField] private exSpriteFont m_levelLabel;

	private SetupInfo m_info;
	private System.Action m_onPressed;
	private System.Action<Vector3> m_onSwipe;
	private Vector3 m_pressPos;

	public void Initialize(SetupInfo info, cardStatusView.TYPE type, System.Action onPressed, System.Action<Vector3> onSwipe)
	{
		m_info = info;
		m_onPressed = onPressed;
		m_onSwipe = onSwipe;
		// Stops any running toggle, so re-initialising never leaves an old coroutine writing to
		// the label.
		StopAllCoroutines();
		SetLevelText(false);
	}

	public void StartParamTextToggle()
	{
		StopAllCoroutines();
		// At or above max level there is no next-level experience to alternate with. The label
		// stays on the max-level text.
		if (m_info.lv_now < m_info.lv_max)
		{
			StartCoroutine(ToggleParamText());
		}
	}

	private IEnumerator ToggleParamText()
	{
		bool isExp = false;
		while (true)
		{
			// The label alternates between the level and "NEXT" experience, and the first switch
			// happens one interval after start.
			yield return new WaitForSeconds(PARAM_TEXT_TOGGLE_TIME);
			isExp = !isExp;
			SetLevelText(isExp);
		}
	}

	private void SetLevelText(bool isExp)
	{
		if (isExp)
		{
			m_levelLabel.text = "NEXT " + m_info.exp_next.ToString("#,0");
		}
		else if (m_info.lv_now >= m_info.lv_max)
		{
			m_levelLabel.text = GameString.GetString("CARD_PARAM_MAXLV");
		}
		else
		{
			m_levelLabel.text = GameString.GetString("CARD_LV") + m_info.lv_now + "/" + m_info.lv_max;
		}
		m_levelLabel.Commit();
	}

	private void OnPressed(Vector3 pos)
	{
		m_pressPos = pos;
	}

	private void OnReleased(Vector3 pos)
	{
		Vector3 move = pos - m_pressPos;
		// Only horizontal travel counts. More than 40 units on x is a swipe, and anything less is
		// a press, however far the vertical move.
		if (Mathf.Abs(move.x) > 40f)
		{
			if (m_onSwipe != null)
			{
				m_onSwipe(move);
			}
		}
		else if (m_onPressed != null)
		{
			m_onPressed();
		}
	}
}
