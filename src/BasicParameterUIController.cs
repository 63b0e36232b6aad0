using UnityEngine;
using System.Collections;

/// <summary>
/// カードステータス画面の HP・攻撃力の表示（加算値があれば合計と加算値を交互に出す）
/// </summary>
public class BasicParameterUIController : CardStatusViewUIContollerBase
{
	[SerializeField] private exSpriteFont m_titleLabel;
	[SerializeField] private exSpriteFont m_valueLabel;

	private int m_value;
	private int m_addition;

	public void Initialize(string title, int value, int addition, bool isLegendMode)
	{
		m_value = value;
		m_addition = addition;
		m_titleLabel.text = title;
		m_titleLabel.Commit();
		StopAllCoroutines();
		SetValueText(false);
	}

	public void StartParamTextToggle()
	{
		StopAllCoroutines();
		// With no bonus there is nothing to alternate, so the total written by Initialize stays on
		// screen.
		if (m_addition != 0)
		{
			StartCoroutine(ToggleParamText());
		}
	}

	private IEnumerator ToggleParamText()
	{
		bool isAddition = false;
		while (true)
		{
			yield return new WaitForSeconds(PARAM_TEXT_TOGGLE_TIME);
			isAddition = !isAddition;
			SetValueText(isAddition);
		}
	}

	private void SetValueText(bool isAddition)
	{
		// Total and bonus both use thousands grouping. For example, value 1200 and addition 300
		// show "1,500", then "+300".
		m_valueLabel.text = isAddition ? "+" + m_addition.ToString("#,0") : (m_value + m_addition).ToString("#,0");
		m_valueLabel.Commit();
	}
}
