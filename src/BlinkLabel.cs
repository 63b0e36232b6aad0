/*
 * Makes an exSpriteFont label blink by having iTween ping-pong a value between 0 and 1 forever and
 * applying it as the alpha of the top, bottom and, when enabled, outline colours. play and
 * playEaseExpo set isActive and start or restart the tween. LabelUpdate is the callback named by
 * the tween's onupdate string and only changes colours while isActive is set. stop restores opaque
 * white text with an opaque black outline, stops the object's tweens and clears isActive.
 */
using UnityEngine;

/// <summary>
/// 文字点滅用のスクリプト
/// </summary>
[RequireComponent(typeof(exSpriteFont))]
public class BlinkLabel : MonoBehaviour
{
    private exSpriteFont font;
    [SerializeField]
    private float time = 0.5f;
    /// <summary>
    /// Gates LabelUpdate and stays false until play or playEaseExpo is called.
    /// </summary>
    private bool isActive;

    // Use this for initialization
    void Awake()
    {
        font = GetComponent<exSpriteFont>();
        isActive = false;
    }

    void Start()
    {
    }

    void SetAlphaPingPong()
    {
		// time is the length of one sweep, so 0.5 fades in over 0.5 s and back out over the next
		// 0.5 s.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f,
			"to", 1f,
			"time", this.time,
            "looptype", iTween.LoopType.pingPong,
            "easetype", iTween.EaseType.easeInOutCubic,
            "onupdate", "LabelUpdate"));
    }

    void SetAlphaPingPongEaseExpo()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", this.time,
            "looptype", iTween.LoopType.pingPong,
            "easetype", iTween.EaseType.easeInOutExpo,
            "onupdate", "LabelUpdate"));
    }

    void LabelUpdate(float alpha)
    {
        if(isActive) {
            // Only alpha is replaced, so the font's existing RGB values are kept.
            Color topColor = font.topColor;
            Color botColor = font.botColor;

            topColor.a = alpha;
            botColor.a = alpha;

            font.topColor = topColor;
            font.botColor = botColor;

            if (font.useOutline)
            {
                Color outlineColor = font.outlineColor;

                outlineColor.a = alpha;
                font.outlineColor = outlineColor;
            }

            // Commit pushes the colour changes to the rendered font.
            font.Commit();
        }
    }

    public void play()
    {
        this.isActive = true;
        SetAlphaPingPong();
    }

    public void playEaseExpo() {
        this.isActive = true;

        // Existing tweens on this object are restarted instead of stacking another. A new expo
        // tween is created only when none exists, and an existing tween keeps its own ease type.
        iTween[] com = GetComponents<iTween>();
        foreach (iTween d in com)
        {
            d.Restart();
        }

        if (com.Length == 0)
        {
            SetAlphaPingPongEaseExpo();
        }
    }

    public void stop()
    {
        font.topColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        font.botColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        if (font.useOutline)
        {
            font.outlineColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        }

        font.Commit();
        iTween.Stop(gameObject);
        this.isActive = false;
    }
}
