/*
 * Shows a card's name and HP as "current / max (N.D%)", then moves an offset transform according
 * to the measured text width and the HP sprite width.
 */
using UnityEngine;

public class ShowOwnHpPercent : MonoBehaviour
{
    [SerializeField]
    private SysFontText m_header;

    [SerializeField]
    private SysFontText m_text;

    [SerializeField]
    private exSprite m_hpSprite;

    [SerializeField]
    private Transform m_hpOffset;

    public void SetUpOwnHp(Card card)
    {
		// A missing card or missing param clears both texts; an empty name leaves the previous
		// header in place.
		if (card == null || card.param==null) {
            m_header.Text = string.Empty;
            m_text.Text = string.Empty;
            return;
        }

        if (!string.IsNullOrEmpty(card.param.name)) {
            m_header.Text = card.param.name;
        }

        string str = string.Empty;
        float hp = card.GetHP();
        float max = card.GetMaxHP();

        float percent = Utils.CalcHpRatioForSpecialSkillWindow(card);
        int percentFloor = Mathf.FloorToInt(percent);
        // Truncates to one decimal without rounding; 45.67 gives 45 and 6, shown as "45.6%".
        int digit = (int)((percent - percentFloor) * 10f);

        str = string.Format("{0} / {1} ({2}.{3}%)",hp,max,percentFloor,digit);

        m_text.Text = str;
		// The text is updated before its width is read below, so the offset uses the new string.
		m_text.UpdateText();

        // Example: text width 200 and sprite width 40 give -100 + 20 = -80.
        float offset = -m_text.TextWidthPixels * 0.5f + m_hpSprite.width * 0.5f;

        offset = Mathf.FloorToInt(offset);
        m_hpOffset.localPosition = new Vector3(offset, 0f, m_hpOffset.localPosition.z);
    }

    /// <summary>
    /// Only HPUpper and HPUpperEx can fail; every other condition passes. Example: hpMax 1000 and
    /// conditionParam 30 need hp of at least 300, and because both sides are truncated to int, an
    /// hp of 299.9 fails.
    /// </summary>
    private bool CheckSkillCondition(SkillData skillData, float hp, float hpMax)
    {
        if (skillData == null)
        {
            return false;
        }

        switch ((SkillData.Condition)skillData.condition)
        {
            case SkillData.Condition.HPUpper:
            case SkillData.Condition.HPUpperEx:

                float hpParam = hpMax * skillData.conditionParam / 100f;

                if ((int)hp < (int)hpParam)
                {
                    return false;
                }

                break;
        }

        return true;
    }
}
