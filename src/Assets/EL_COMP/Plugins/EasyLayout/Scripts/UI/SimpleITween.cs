/*
 * Builds an iTween argument Hashtable from the inspector fields and starts a move, scale or rotate
 * tween on the target object, or on this GameObject when target is unset. Start calls Play when
 * isAutoPlay is set, and Stop halts every iTween on that same object. Only the flagged axes of
 * volume are sent. A positive time is used in preference to speed. Callback method names are sent
 * to callbackTarget when one is given.
 */
using UnityEngine;
using System.Collections;

public class SimpleITween : MonoBehaviour {

    public enum TYPE
    {
        MOVE_TO,
        SCALE_TO,
        ROTATE_TO,
    }

    public GameObject target;
    public TYPE type;

    public bool isX;
	public bool isY;
	public bool isZ;

	public Vector3 volume;

	public float speed;
	public float delay = 0;
	
	public bool isLocal = true;

	public float time = 1f;
    public iTween.EaseType easeType = iTween.EaseType.linear;
    public iTween.LoopType loopType = iTween.LoopType.none;

    public bool isAutoPlay = true;

    public string onStart;
    public string onUpdate;
    public string onComplete;

    public string id = string.Empty;
    public GameObject callbackTarget;

    // Use this for initialization
    void Start()
    {
        if (isAutoPlay)
        {
            Play();
        }
    }

    public void Play() {
		Hashtable h = new Hashtable ();
		
        // Components of volume whose flag is off are never put in the table, so the tween is given
        // no value for those axes.
        if (isX)
        {
            h.Add("x", volume.x);
		}

        if (isY)
        {
            h.Add("y", volume.y);
		}

        if (isZ)
        {
            h.Add("z", volume.z);
		}

        if (isLocal)
        {
            h.Add("islocal", true);
		}

        // If both time and speed are zero or less, neither key is added and the duration is left
        // to iTween.
        if (time > 0)
        {
            h.Add("time", time);
        }
        else if (speed > 0)
        {
            h.Add("speed", speed);
        }

        if (delay > 0)
        {
            h.Add("delay", delay);
        }

        h.Add("easetype", easeType);

        if (loopType != iTween.LoopType.none)
        {
            h.Add("looptype", loopType);
		}

        if (!string.IsNullOrEmpty(onStart))
        {
            h.Add("onstart", onStart);

            // The target key is added only together with its callback name, so a callbackTarget
            // without any callback names has no effect.
            if(callbackTarget != null)
            {
                h.Add("onstarttarget", callbackTarget);
            }
        }
        if (!string.IsNullOrEmpty(onUpdate))
        {
            h.Add("onupdate", onUpdate);

            if(callbackTarget != null)
            {
                h.Add("onupdatetarget", callbackTarget);
            }
        }

        if (!string.IsNullOrEmpty(onComplete))
        {
            h.Add("oncomplete", onComplete);

            if(callbackTarget != null)
            {
                h.Add("oncompletetarget", callbackTarget);
            }
        }

        switch (type)
		{
		case TYPE.MOVE_TO:
            // Each case uses the same fallback to this.gameObject as Stop, so Stop reaches the
            // object being tweened.
            iTween.MoveTo(target != null ? target : this.gameObject, h);
			break;
            case TYPE.SCALE_TO:
                iTween.ScaleTo(target != null ? target : this.gameObject, h);
                break;
            case TYPE.ROTATE_TO:
                iTween.RotateTo(target != null ? target : this.gameObject, h);
			break;
		}
	}
	
	public void Stop() {
		iTween.Stop( target != null ? target : this.gameObject);
	}
}
