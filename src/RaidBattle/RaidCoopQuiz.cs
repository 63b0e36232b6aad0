/*
 * Component whose Initialize does nothing, and it has no fields or other behaviour.
 */
using UnityEngine;

public class RaidCoopQuiz : MonoBehaviour
{
    public void Initialize()
    {
    }
}
