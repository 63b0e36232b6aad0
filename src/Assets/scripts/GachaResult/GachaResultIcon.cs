/*
 * Builds and refreshes a card icon for one gacha result. On the first call it instantiates a base
 * icon and an overlay from prefabs under m_CardBody, and later calls reuse both. Each call fills a
 * SetupInfo with element, sub-element and rarity for the base icon, then builds the overlay's
 * stamp and mana-plus options. OnPressed hands the stored hash code to the callback given to
 * setDelegate.
 */
using UnityEngine;

public class GachaResultIcon : MonoBehaviour
{
	[SerializeField]
	private GameObject m_CardBody;

	private CardIconBase m_CharaIcon;
	private CardIconAppend m_CharaIconAppend;

	private System.Action<int> m_onPressed;
	/// <summary>
	/// Value passed to the press callback; it is overwritten on every setIconData call.
	/// </summary>
	private int m_hashCode;

	public void setIconData( int hashCode, Texture2D tex, Consts.RARITY rare, int attr, int subAttr, bool isEvol, bool isAwake, bool isExp, bool isExAwake, int plusStatus, int manaPlusLimit, bool ismanaPlusLimit )
	{
		m_hashCode = hashCode;

		// Each child is created only once, so calling this again updates the existing icons
		// instead of stacking new ones.
		if(m_CharaIcon == null) {
			m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon")))
				.GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = m_CardBody.transform;
			m_CharaIcon.transform.localPosition = new Vector3(0,0,0);
		}

		var setupInfo = new SetupInfo();
		setupInfo.elem = attr;
		setupInfo.subElem = subAttr;
		setupInfo.rarity = (int)rare;

		m_CharaIcon.SetupCardIconParam(setupInfo, tex, null);

		if( m_CharaIconAppend == null )
		{
			m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend")))
				.GetComponent<CardIconAppend>();
			m_CharaIconAppend.transform.parent = m_CardBody.transform;
			// The overlay is offset one unit on z from the base icon, which sits at the local
			// origin.
			m_CharaIconAppend.transform.localPosition = new Vector3(0,0,-1);
		}

		var option = new CardIconAppend.OptionParam();
		option.isRarityIconEnabled = true;
		option.isAwakeStampEnabled = isAwake;
		option.isEvolStampEnabled = isEvol;
		option.isExpStampEnabled = isExp;
		option.isExAwakeStampEnabled = isExAwake;
		option.isManaStampEnabled = ismanaPlusLimit;
		option.isManaPlusEnabled = true;
		option.manaPlus = plusStatus;
		option.manaPlusLimit = manaPlusLimit;

		// For example, an array of length 2 sets isExAwakeEquiped to true and exAwakeEquipedNum to
		// 2. An empty or null array leaves both at their defaults.
		if(setupInfo.exceedAwakeSkills != null) {
			option.isExAwakeEquiped = (setupInfo.exceedAwakeSkills.Length > 0);
			if(option.isExAwakeEquiped) {
				option.exAwakeEquipedNum = setupInfo.exceedAwakeSkills.Length;
			}
		}

		m_CharaIconAppend.SetupOption(option, setupInfo.rarity, setupInfo.elem);
	}

	public void setDelegate( System.Action<int> _onPressed )
	{
		m_onPressed = _onPressed;
	}

	private void OnPressed( EX2D_Button button )
	{
		if( m_onPressed != null ) { m_onPressed( m_hashCode ); }
	}
}
