/*
 * Fades the alpha of an exSprite on this GameObject from AlphaBegin to AlphaEnd through
 * iTween.ValueTo. Each tweened value comes back through the OnUpdateExSpriteAlpha message sent to
 * this object. Start calls Play when isAutoPlay is set, and Stop halts every iTween on this
 * object.
 */
using UnityEngine;
using System.Collections;

public class SimpleExSpriteAlpha : MonoBehaviour {
    public float AlphaBegin = 1;
    public float AlphaEnd = 1;

    public float time = 1f;
    public float speed;
    public float delay = 0;

    public iTween.EaseType easeType = iTween.EaseType.linear;
    public iTween.LoopType loopType = iTween.LoopType.none;

    public bool isAutoPlay = true;

    public string onComplete;
    public GameObject callbackTarget;

    void Start() {
        if (isAutoPlay) {
            Play();
        }
    }

    void Update() {

    }

    public void Play() {
        var arg = new System.Collections.Hashtable();
        arg.Add("from", AlphaBegin);
        arg.Add("to", AlphaEnd);
        // A positive time takes precedence over speed. If neither is positive, the duration is
        // left to iTween.
        if (time > 0) {
            arg.Add("time", time);
        }else if (speed > 0){
            arg.Add("speed", speed);
        }
        if (delay > 0) {
            arg.Add("delay", delay);
        }
        arg.Add("easetype", easeType);
        if (loopType != iTween.LoopType.none) {
            arg.Add("looptype", loopType);
        }
        arg.Add("onupdate", "OnUpdateExSpriteAlpha");
        arg.Add("onupdatetarget", this.gameObject);

        // The completion callback is added only for a non-empty name, and its target only when one
        // is set.
        if (onComplete != null && onComplete.Length > 0) {
            arg.Add("oncomplete", onComplete);

            if(callbackTarget != null)
            {
                arg.Add("oncompletetarget", callbackTarget);
            }
        }

        iTween.ValueTo(this.gameObject, arg);
    }

    void OnUpdateExSpriteAlpha(float param) {
        exSprite sprite = this.gameObject.GetComponent<exSprite>();
        // Without an exSprite the tween still runs but changes nothing visible.
        if (sprite == null) return;

        Color c = sprite.color;
        c.a = param;
        sprite.color = c;
    }

    public void Stop() {
        iTween.Stop(this.gameObject);
    }

}
