/*
 * Deck information for one 2P user: the deck number, unset at -1, up to five card entries, and the
 * key names used for these fields in JSON.
 */
using UnityEngine;
using System;

/// <summary>
/// 2P. 
/// </summary>
[Serializable]
public class Coop2PUserInfoData : Coop2PSocketDataBase
{
	public int deckNo = -1;									// dn
    /// <summary>
    /// Five slots, matching CARD_INFO_MAX, each null until filled.
    /// </summary>
    public Coop2PUserCardInfoData[] Cards = new Coop2PUserCardInfoData[5];
	public const string DECK_NO = "dn";	// dn
    public const string DECK_CARD_LIST = "dcl";				// dcl


    public const string CARD_NAME_BASE = "cn";				// cn
    public const string CARD_RARE_BASE = "cr";				// cr
    public const string DECK_ATTR_BASE = "da";				// da
    public const string DECK_SUBATTR_BASE = "dsa";			// dsa
    public const string CARD_FLASH_ICON_BASE = "cf";		// cf
    public const string CARD_SKILL_LIST = "skl";			// skl
    public const string SKILL_TYPE_KEY = "skltk";			// skltk
    public const string SKILL_ASSET_VER = "sklvr";			// sklvr

	public const int CARD_INFO_MAX = 5;
}
