/*
 * Implementers receive the current point total when event item shop points change.
 */
using UnityEngine;

public interface IEventItemShopPointObserver {
    void OnChangeEventItemShopPoint( int currentPoint );
}
