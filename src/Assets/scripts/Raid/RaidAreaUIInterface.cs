/*
 * Raid area UI callbacks: state change with current and previous, touch on/off.
 */
using System;

public interface RaidAreaUIInterface
{
    void OnChangeAreaState( Type currentType, Type prevType );
    void OnEnableTouch();
    void OnDisableTouch();
}
