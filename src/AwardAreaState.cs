/*
 * Base class for the award area's states: Enter stores the manager, Update does nothing,
 * GetNextState returns the state's own type so the machine stays put, and Exit saves page-view
 * data when the AwardManager singleton is valid.
 */
using UnityEngine;
using System;

public class AwardAreaState
{
  protected AwardManager m_manager;

  public virtual void Enter( AwardManager _manager )
  {
    this.m_manager = _manager;
  }

  public virtual void Update( float _deltaTime )
  {
  }

  public virtual Type GetNextState()
  {
    return GetType();
  }


  public virtual void Exit()
  {
    if ( EL_Singleton<AwardManager>.IsValid() )
    {
      EL_Singleton<AwardManager>.I.SavePageViewData();
    }
  }
  /// <summary>
  /// Shows an OK dialog with the init-failure text and pops the manager's state once it closes;
  /// with no DialogManager instance it pops at once.
  /// </summary>
  protected void OpenErrorDialog() 
  {
    Action callback = () => {
      EL_Singleton<AwardManager>.I.PopState();
    };
    var dm = DialogManager.GetInstance();
    if( dm == null)
    {
      callback();
      return;
    }

    UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
    string errorText = GameString.GetString( "AWARD_ERROR_FAILED_INIT" );
    dm.SetDialogInfo( DialogManager.DialogType.OK , null , errorText );
    dm.SetAutoDestroy( true );
    dm.SetOnCloseCompleteDelegate( ( result ) =>
    {
      callback();
    } );
  }
}
