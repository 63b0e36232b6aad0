/*
 * Reads a user's deck and skill info from received JSON: five deck attributes fill a five-slot
 * array from keys de0 to de4, with 0 given as the default, and an optional skill-type object
 * replaces the string dictionary.
 */
using System.Collections.Generic;

public class RaidUserInfoData : ReceiveDataBase
{
    public int[] m_DeckElem = new int[5];

    public Dictionary<string, string> m_SkillTypeDic = new Dictionary<string,string>();

    public static readonly string DECK_ELEM_0 = "de0";	// デッキ属性　1elem
    public static readonly string DECK_ELEM_1 = "de1";	// デッキ属性　2elem
    public static readonly string DECK_ELEM_2 = "de2";	// デッキ属性　3elem
    public static readonly string DECK_ELEM_3 = "de3";	// デッキ属性　4elem
    public static readonly string DECK_ELEM_4 = "de4";	// デッキ属性　5elem

    public static readonly string SKILL_TYPE_KEY = "skltk";	// スキルタイプ情報

    public override void Deserialize(JSONObject jsonObj)
    {
        m_DeckElem[0] = jsonObj.GetInt(DECK_ELEM_0, 0);
        m_DeckElem[1] = jsonObj.GetInt(DECK_ELEM_1, 0);
        m_DeckElem[2] = jsonObj.GetInt(DECK_ELEM_2, 0);
        m_DeckElem[3] = jsonObj.GetInt(DECK_ELEM_3, 0);
        m_DeckElem[4] = jsonObj.GetInt(DECK_ELEM_4, 0);

        if (jsonObj.HasField(SKILL_TYPE_KEY))
        {
			// Without the skill type key the dictionary keeps its previous contents, empty on a
			// new instance; with it, the old dictionary is replaced, not merged.
			m_SkillTypeDic = jsonObj.GetField(SKILL_TYPE_KEY).ToDictionary();
        }
    }
}
