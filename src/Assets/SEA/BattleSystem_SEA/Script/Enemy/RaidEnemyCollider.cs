/*
 * Remembers which Enemy this component belongs to and disables every BoxCollider under that
 * enemy's object, including inactive children; the serialized m_BoxCollider field is not used
 * here.
 */
using UnityEngine;

public class RaidEnemyCollider : MonoBehaviour 
{
    [SerializeField] private BoxCollider m_BoxCollider;

    public Enemy Enemy { get; private set; }

    public void Initialize(Enemy enemy)
    {
        Enemy = enemy;

        BoxCollider[] colliders = enemy.gameObject.GetComponentsInChildren<BoxCollider>(true);
        if (colliders != null)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
        }
    }
}
