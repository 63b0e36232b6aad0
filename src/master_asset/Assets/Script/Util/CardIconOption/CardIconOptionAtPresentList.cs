/*
 * A serializable CardIconOption subtype that changes none of its behaviour.
 */
using UnityEngine;

[System.Serializable]
public class CardIconOptionAtPresentList : CardIconOption
{
}
