/*
 * Switches a ball between a black sprite and an element sprite, chosen from a card attribute.
 */
using UnityEngine;

public class CardEvolBall : MonoBehaviour {

	[SerializeField] private exSprite m_ballBlack;
	[SerializeField] private exSprite m_ballElem;

	private const string ICON_FIRE = "icon_attribute3_l";
	private const string ICON_WATER = "icon_attribute1_l";
	private const string ICON_THUNDER = "icon_attribute2_l";
	private const string ICON_DARK = "";
	private const string ICON_LIGHT = "";

	public void setBlack(){
		// 黒玉
		m_ballBlack.enabled = true;
		m_ballElem.enabled = false;
	}
	public void setElement(int attr){
		m_ballBlack.enabled = false;
		m_ballElem.enabled = true;

		string ballname = "";
		switch (attr){
		case (int)Consts.ATTRIBUTE.FIRE:
			ballname = ICON_FIRE;
			break;
		case (int)Consts.ATTRIBUTE.WATER:
			ballname = ICON_WATER;
			break;
		case (int)Consts.ATTRIBUTE.THUNDER:
			ballname = ICON_THUNDER;
			break;
		// Light and dark show the black ball: setBlack turns off the element sprite that was
		// enabled above.
		case (int)Consts.ATTRIBUTE.LIGHT:
			ballname = ICON_LIGHT;
			setBlack();
			break;
		case (int)Consts.ATTRIBUTE.DARK:
			ballname = ICON_DARK;
			setBlack();
			break;
		}

		// The sprite is replaced only when a case chose a name. An unmatched attribute keeps the
		// element sprite's current image.
		if (!string.IsNullOrEmpty(ballname)){
			Utils.ReplaceSpriteByName(m_ballElem , ballname , false , true);
		}
	}
}
