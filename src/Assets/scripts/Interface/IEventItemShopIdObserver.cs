/*
 * Implementers receive the new shop id when an event item shop id changes.
 */
using UnityEngine;

public interface IEventItemShopIdObserver {
    void OnChangeEventItemShopId( int shopId );
}
