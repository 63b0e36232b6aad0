/*
 * Exposes the GameObject that effects are aimed at, read-only.
 */
using UnityEngine;

public interface IEffectTarget
{
    GameObject EffectTarget
    {
        get;
    }
}
