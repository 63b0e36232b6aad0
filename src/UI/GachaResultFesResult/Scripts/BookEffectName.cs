/*
 * Pops the object from zero up to a scale of 0.01 over 0.5 s after a 0.2 s delay, then shrinks it
 * back to zero the same way.
 */
using UnityEngine;

public class BookEffectName : MonoBehaviour
{
    void Start()
    {
        // z stays at 1 while x and y start at zero.
        gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
        iTween.ScaleTo(gameObject,
          iTween.Hash(
            "x", 0.01f, "y", 0.01f,
            "time", 0.5f, "delay", 0.2f,
            "oncomplete", "OnCompleteScaleTo", "oncompletetarget", this.gameObject));
    }

    void OnCompleteScaleTo()
    {
        iTween.ScaleTo(gameObject,
          iTween.Hash(
            "x", 0, "y", 0,
            "time", 0.5f, "delay", 0.2f));
    }
}
