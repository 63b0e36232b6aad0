/*
 * Shows the label of one shout button: it takes the text for the given shout type from
 * Coop2PShoutData.ShoutText, sets both font gradient colors to one dark tone and commits the
 * change.
 */
using UnityEngine;
using System;

public class Coop2PEmo : MonoBehaviour
{
	[SerializeField] exSprite m_balloon;
	[SerializeField] exSpriteFont m_text;
	private readonly Color BaseColor = new Color(15.0f / 255.0f, 9.0f / 255.0f, 3.0f / 255.0f);

	public void Initialize( Coop2PShoutData.Type _type ) {
		m_text.text = Coop2PShoutData.ShoutText[(int)_type];
		m_text.topColor = BaseColor;
		m_text.botColor = BaseColor;
		m_text.Commit();
	}
}
