/*
 * Shows a shout balloon whose text comes from RaidShoutData.ShoutText by shout type, with top and
 * bottom in one fixed dark color.
 */
using UnityEngine;

public class RaidEmo : MonoBehaviour
{
	[SerializeField]
	private exSprite m_balloon;
	[SerializeField]
	private exSpriteFont m_text;

	private readonly Color BaseColor = new Color(15f/255f,9f/255f,3f/255f);



	public void Initialize(RaidShoutData.Type _type)
	{
		m_text.text = RaidShoutData.ShoutText[(int)_type];
		m_text.topColor = BaseColor;
		m_text.botColor = BaseColor;
		m_text.Commit();
	}
}
