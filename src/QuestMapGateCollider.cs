/*
 * When a collider enters this trigger, it is switched off so it fires once, and its object's
 * default animation replays from time zero.
 */
using UnityEngine;

public class QuestMapGateCollider : MonoBehaviour {
    public void OnTriggerEnter(Collider collider)
    {
        collider.enabled = false;
        Animation gateAnim = collider.gameObject.GetComponent<Animation>();
        AnimationState animState = gateAnim[gateAnim.clip.name];
        if (animState != null)
        {
            animState.time = 0f;
        }
        gateAnim.Play();
    }
}
