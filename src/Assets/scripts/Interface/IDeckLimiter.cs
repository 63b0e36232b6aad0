/*
 * Declares a check of whether a numbered deck meets its limit.
 */
using UnityEngine;

public interface IDeckLimiter {

    bool CheckDeckLimit( int deckNo );
}
