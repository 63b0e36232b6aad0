/*
 * Sizes a number panel to a given cell size and shows its value as text, drawing the digits gray
 * while the shadow is shown and white otherwise.
 */
using UnityEngine;

public class CountUpElementNumber : CountUpElementBase
{
    [SerializeField]
    private exSpriteFont m_NumberFont;

    public void Initialize( System.Action<CountUpElementBase> onClick, Quiz.CountUpQuiz.CountUpData data,Vector3 size)
    {
        base.Initialize( onClick, data);
        m_BgSprite.width = size.x;
        m_BgSprite.height = size.y;
        m_Collider.size = size;

        // Font scale grows in proportion to panel width over 130, so a 131-wide cell multiplies
        // the existing scale by about 1.008.
        float scale = size.x / 130f;
        Vector2 scaleV = m_NumberFont.scale;
        scaleV *= scale;
        m_NumberFont.scale = scaleV;
    }
	
    protected override void RefreshValue()
    {
        m_NumberFont.text = m_Value.ToString();
    }
    protected override void ShowShadow(bool flag)
    {
        base.ShowShadow(flag);
        if (flag)
        {
            m_NumberFont.topColor = Color.gray;
            m_NumberFont.botColor = Color.gray;
        }
        else
        {
            m_NumberFont.topColor = Color.white;
            m_NumberFont.botColor = Color.white;
        }
    }
}
