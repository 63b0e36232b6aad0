/*
 * Placeholder state whose GetNextState returns its own type, so only a forced change moves the
 * machine on.
 */
using UnityEngine;
using System;

public class AwardAreaState_WebView : AwardAreaState
{
  public override void Enter( AwardManager manager )
  {
    base.Enter( manager );
    Initialize();
  }

  private void Initialize()
  {
  }

  public override Type GetNextState()
  {
    return GetType();
  }

  public override void Exit()
  {
  }
}
