/*
 * Holds a party list's name label and sets its text through SetName.
 */
using UnityEngine;

public class RaidPartyList : MonoBehaviour
{
	#region Serialize

	[SerializeField]
	private SysFontText m_name;

	#endregion

	#region Public Method

	public void SetName(string name)
	{
		m_name.Text = name;
	}


	#endregion

}
