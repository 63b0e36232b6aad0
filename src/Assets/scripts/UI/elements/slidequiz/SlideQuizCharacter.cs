/*
 * Holds one quiz letter and whether it is the correct pick; when revealed, a correct letter plays
 * a sweep animation and a wrong one greys its background.
 */
using UnityEngine;

public class SlideQuizCharacter : MonoBehaviour
{
    [SerializeField] private SysFontText m_Text;
    [SerializeField] private exSprite bg;
    [SerializeField] private exSpriteAnimation sweep;

    public bool IsCorrect
    {
        get;
        private set;
    }

    public string GetText()
    {
        return this.m_Text.Text;
    }

    public void SetChara(char chara, bool isCorrect)
    {
        this.IsCorrect = isCorrect;
        this.m_Text.Text = chara.ToString();
    }

    public void PlayCorrect()
    {
        // The sweep renderer is switched on first so the animation is visible.
        this.sweep.renderer.enabled = true;
        this.sweep.PlayDefault();
    }

    public void PlayIncorrect()
    {
        // The grey is 0.5 on each channel, with alpha left at 1.
        this.bg.color = new Color(0.5f, 0.5f, 0.5f);
        this.bg.Commit();
    }
}
