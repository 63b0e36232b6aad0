/*
 * Exposes a read-only GameObject target for score attack effects.
 */
using UnityEngine;

public interface IScoreAttackController
{

    GameObject EffectTarget
    {
        get;
    }
}
