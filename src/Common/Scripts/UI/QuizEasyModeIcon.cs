/*
 * Shows the on or off easy-mode sprite, chosen by the flag.
 */
using UnityEngine;

public class QuizEasyModeIcon : MonoBehaviour
{

	[SerializeField]
	exSprite m_icon = null;

	public void Setup( bool isEnabled ) {
		string filename = isEnabled ? "icn_eazy_on" : "icn_eazy_off";
		Utils.ReplaceSpriteByName( m_icon, filename, false, true );
	}
}
