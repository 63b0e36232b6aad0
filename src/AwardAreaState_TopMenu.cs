/*
 * Top-menu state: builds the background asset, then reuses the registered
 * AwardTopMenuWindowController or creates one under the UI root. Its next state is whatever
 * AwardManager reports as the top state.
 */
using UnityEngine;
using System;

public class AwardAreaState_TopMenu : AwardAreaState
{
  private AwardTopMenuWindowController m_ctrl;

  public override void Enter( AwardManager manager )
  {
    base.Enter( manager );
    Initialize();
  }

  private void Initialize()
  {
    AwardUIManager manager = AwardUIManager.GetInstance();

    manager.GenerateBGAsset();

    if ( manager.HasController( typeof( AwardTopMenuWindowController ) ) )
    {
      m_ctrl = manager.GetController<AwardTopMenuWindowController>();
      m_ctrl.Initialize();
      return;
    }
    else
    {
      var newObject = new GameObject();
      newObject.name = "AwardTopMenuWindowController";
      var transform = newObject.transform;
      transform.parent = EL_Singleton<AwardUIManager>.I.UiRootObj.transform;
      Utils.InitTransform( transform );
      m_ctrl = newObject.AddComponent<AwardTopMenuWindowController>();
      manager.RegisterWindowController( m_ctrl );
      m_ctrl.Initialize();
    }


    // Reached only when the controller was newly created, because the reuse branch returns early;
    // the fade-in callback is empty.
    FaderManager.I.FadeIn_Master( () =>
    {

    } );
  }

  public override Type GetNextState()
  {
    return EL_Singleton<AwardManager>.I.GetTopState();
  }

  public override void Exit()
  {
  }
}
