/*
 * Result animation contract: initialize, play with completion callback, skip, check end.
 */
using UnityEngine;
using System;

public interface IEventResultAnimation {

    bool IsEnd { get; }

    void Initialize();
    void Play( Action onComplete );
    void Skip();
}
