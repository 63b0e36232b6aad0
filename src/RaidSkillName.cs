/*
 * Shows a skill name by writing the given text into a SysFontText label.
 */
using UnityEngine;

public class RaidSkillName : MonoBehaviour {
	[SerializeField] private SysFontText m_skillName;

	public void SetText( string _text ) {
		m_skillName.Text = _text;
	}
}
