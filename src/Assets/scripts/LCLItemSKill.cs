/*
 * Fills a full-size skill panel: the truncated name and directions, the needed turn count
 * formatted from a localised string, a background matching the colour type and a name colour for
 * that type. SetIndexAndCallback points the panel's button at OnSkillSelectd on a given object.
 * SetHasBeenSelected recolours the name red or white, replacing the type colour, so whichever of
 * it and Setup runs last decides the name's colour.
 */
using UnityEngine;

public class LCLItemSKill : MonoBehaviour {

    /// <summary>
    /// Each channel is a hex byte divided by 255 to give Unity's 0–1 range.
    /// </summary>
    public readonly Color FONT_YELLOW   = new Color(0xe6 / 255f, 0x92 / 255f, 0x00 / 255f);
    public readonly Color FONT_RED      = new Color(0xff / 255f, 0x46 / 255f, 0x46 / 255f);
    public readonly Color FONT_PINK     = new Color(0xff / 255f, 0x6f / 255f, 0xca / 255f);
  
	[SerializeField]
	private SysFontText m_SKillName;
	[SerializeField]
	private SysFontText m_SKillDirctions;
	[SerializeField]
	private SysFontText m_SKillTurn;
	[SerializeField]
	private EX2D_Button m_SelectedButton;
	
	[SerializeField]
	private GameObject[] m_Bg; // 0 yellow、1 red、2 pink 。以下 object進來前inspector で合わせて下さい
	
	/// <summary>
	/// Longer text is cut to the limit and "..." is appended, so a 20-character name shows its
	/// first 13 characters plus "...". Directions are cut at 28 the same way.
	/// </summary>
	public const int SKILL_NAME_LIMIT = 13;
    public const int SKILL_DICT_LIMIT = 28;

	void Start ()
	{
	
	}
	
	public void Setup(EVELCLItemSkillData currentSkill, EVELCLItemData.EVEColorType type)
	{
		// A null skill leaves the previous text, backgrounds and colours in place.
		if (currentSkill == null)
		{
			return ;
		}
		
		string skillName = currentSkill.eveSkillName;
		if (skillName.Length > SKILL_NAME_LIMIT)
		{
			skillName = skillName.Substring(0, SKILL_NAME_LIMIT) + "...";
		}
		m_SKillName.Text = skillName;

		string skillDict = currentSkill.eveSkillDirctions;
		if (skillDict.Length > SKILL_DICT_LIMIT)
		{
			skillDict = skillDict.Substring(0, SKILL_DICT_LIMIT) + "...";
		}
		m_SKillDirctions.Text = skillDict;

		m_SKillTurn.Text       = string.Format(GameString.GetString("CARD_SKILL_NEED_CORRENCT_NUM"), currentSkill.eveSkillTurn);
		
		for (int i = 0; i < m_Bg.Length; i++)
		{
			// Uses the same one-off mapping as LCLItem: colour value 1 enables m_Bg[0].
			if (i == (int)type - 1)
			{
				m_Bg[i].SetActive(true);
			}
			else
			{
				m_Bg[i].SetActive(false);
			}
		}

        // Any other colour type leaves the font colour unchanged.
        switch (type)
        {
            case EVELCLItemData.EVEColorType.EveColorTypeYellow:
                {
                    m_SKillName.FontColor = FONT_YELLOW;
                    break;
                }
            case EVELCLItemData.EVEColorType.EveColorTypeRed:
                {
                    m_SKillName.FontColor = FONT_RED;
                    break;
                }
            case EVELCLItemData.EVEColorType.EveColorTypePink:
                {
                    m_SKillName.FontColor = FONT_PINK;
                    break;
                }
        }
	}

	public void SetIndexAndCallback(int idx, GameObject callbackGameObject)
	{
		m_SelectedButton.ButtonID = idx;
		m_SelectedButton.CallBackClass = callbackGameObject;
		m_SelectedButton.MethodToInvoke = "OnSkillSelectd";
	}
	
	private void OnSkillSelectd(EX2D_Button button)
	{

	}

	public void SetHasBeenSelected(bool flag) {
		if(flag) {
			m_SKillName.FontColor = Color.red;
		}  else {
			m_SKillName.FontColor = Color.white;
		}
	}


}
