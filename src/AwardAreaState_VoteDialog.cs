/*
 * Vote dialog state with no server request. It downloads the vote dialog asset when
 * GetDownloadAsset has none for its file name, then reuses or creates VoteWindowController,
 * initializes it and enables all bottom-menu buttons.
 */
using UnityEngine;
using System;

public class AwardAreaState_VoteDialog : AwardAreaState
{
  private VoteWindowController m_ctrl;

  public override void Enter( AwardManager manager )
  {
    base.Enter( manager );
    Initialize();
  }

  private void Initialize()
  {
    CheckDownloadAsset();
  }


  private void CheckDownloadAsset()
  {
    if ( EL_Singleton<AwardResourceDataManager>.I.GetDownloadAsset( EL_Singleton<AwardResourceDataManager>.I.GetVoteDialogAssetData().FileName ) == null )
    {
      EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_VoteDialogAsset( () =>
      {
        InitializeUI();
      } );
    }
    else
    {
      InitializeUI();
    }
  }


  private void InitializeUI()
  {
    var uiManager = AwardUIManager.GetInstance();

    if ( uiManager.HasController( typeof( VoteWindowController ) ) )
    {
      m_ctrl = uiManager.GetController<VoteWindowController>();
      m_ctrl.Initialize();
      // Buttons are enabled in both branches, only after the controller's Initialize call returns.
      EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
    }
    else
    {
      var newObject = new GameObject();
      newObject.name = "VoteDialogController";
      var transform = newObject.transform;
      transform.parent = uiManager.UiRootObj.transform;
      Utils.InitTransform( transform );
      m_ctrl = newObject.AddComponent<VoteWindowController>();
      uiManager.RegisterWindowController( m_ctrl );
      m_ctrl.Initialize();

      EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
    }
  }

  /// <summary>
  /// Transitions come from AwardManager's top state, not from this state.
  /// </summary>
  public override Type GetNextState()
  {
    return EL_Singleton<AwardManager>.I.GetTopState();
  }

  /// <summary>
  /// Empty override, so leaving this state does not call SavePageViewData.
  /// </summary>
  public override void Exit()
  {
  }
}
