/*
 * Extends the parameter card icon with a read-only, inspector-set root transform for an EX awake
 * icon.
 */
using UnityEngine;

public class CardIconAppendWithParamAndAwake : CardIconAppendWithParam {
    [SerializeField] private Transform m_exAwakeIconRoot = null;  //EX覚醒アイコン用

    public Transform ExAwakeIconRoot { get { return m_exAwakeIconRoot; } }
}
