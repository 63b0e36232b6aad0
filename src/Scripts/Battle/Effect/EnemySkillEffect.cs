using System.Collections;
using UnityEngine;

/// <summary>
/// 敵のスキル名の表示(敵の上に出して、敵について動く).
/// </summary>
public class EnemySkillEffect : MonoBehaviour
{
	//!< 2行目に切り替えるまでの時間.
	private const float TEXT_CHANGE_TIME = 0.8f;

	[SerializeField]
	private SysFontText m_text = null;
	[SerializeField]
	private GameObject m_icon = null;

	private Transform m_target;
	private int m_defaultFontSize;

	void Awake()
	{
		if (m_text == null)
		{
			m_text = GetComponentInChildren<SysFontText>();
		}
		if (m_text != null)
		{
			m_defaultFontSize = m_text.FontSize;
		}
	}

	void LateUpdate()
	{
		if (m_target != null)
		{
			transform.position = m_target.position;
		}
	}

	public void SetTarget(Transform target)
	{
		m_target = target;
		if (target != null)
		{
			transform.position = target.position;
		}
	}

	public void SetText(string text)
	{
		SetTextWithFontSize(text, 0);
	}

	//!< fontSize が 0 以下なら元の大きさ.
	public void SetTextWithFontSize(string text, int fontSize)
	{
		if (m_text == null)
		{
			return;
		}
		m_text.FontSize = fontSize > 0 ? fontSize : m_defaultFontSize;
		m_text.Text = text;
	}

	//!< 1行目を出してから2行目に切り替える.
	public void RequestDisplayTextTwice(string first, string second, int firstFontSize = 0, int secondFontSize = 0)
	{
		SetTextWithFontSize(first, firstFontSize);
		StartCoroutine(ChangeText(second, secondFontSize, false));
	}

	//!< 2行目はアイコン付きで出す.
	public void RequestDisplayTextTwiceWithIcon(string first, string second)
	{
		SetText(first);
		StartCoroutine(ChangeText(second, 0, true));
	}

	private IEnumerator ChangeText(string text, int fontSize, bool isShowIcon)
	{
		yield return new WaitForSeconds(TEXT_CHANGE_TIME);
		SetTextWithFontSize(text, fontSize);
		if (m_icon != null)
		{
			m_icon.SetActive(isShowIcon);
		}
	}
}
