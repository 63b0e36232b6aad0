/*
 * BGM vote state. It runs the same sequence as the art vote state with the BGM ranking id, the BGM
 * window asset and BGMVoteWindowController: server request, optional asset download, controller
 * setup, and the base error dialog when Initialize returns false.
 */
using UnityEngine;
using System;

public class AwardAreaState_VoteBGM : AwardAreaState
{
  private BGMVoteWindowController m_ctrl;

  public override void Enter( AwardManager manager )
  {
    base.Enter( manager );
    Initialize();
  }

  private void Initialize()
  {
    RequestPriseAction();
  }


  private void RequestPriseAction()
  {
    var act = new AwardVoteEventAction();
    act.OnComplete += OnCompleteRequestAction;
    act.PrepareData( EL_Singleton<AwardResourceDataManager>.I.GetBGMRankingId() );
    act.Connect();
  }


  private void OnCompleteRequestAction( int result )
  {
    // On failure, Cancel sends AwardManager back to the previous state type, and any other choice
    // issues a new request.
    if ( result < 0 )
    {
      EL_Singleton<DialogManager>.GetInstance()
        .InvokeNetworkErrorDialog( DialogManager.DialogType.OKCancel_LowServer
        , result
        , ( _result ) =>
        {
          if ( _result == DialogManager.RESULT_CANCEL )
          {
            EL_Singleton<AwardManager>.I.PushNextAreaState( EL_Singleton<AwardManager>.I.GetPrevStateType() );
          }
          else
          {
            RequestPriseAction();
          }
        } );
      return;
    }

    // Already downloaded means GetDownloadAsset returns non-null for the BGM asset's file name;
    // then InitializeUI runs without waiting.
    if ( EL_Singleton<AwardResourceDataManager>.I.GetDownloadAsset( EL_Singleton<AwardResourceDataManager>.I.GetBGMAssetData().FileName ) == null )
    {
      EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_BGMWindowAsset( () =>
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
    var uiManager = EL_Singleton<AwardUIManager>.GetInstance();

    bool isSucceeded = false;
    // In both branches a false result from Initialize opens the error dialog, which pops this
    // state when closed.
    if ( uiManager.HasController( typeof( BGMVoteWindowController ) ) )
    {
      m_ctrl = uiManager.GetController<BGMVoteWindowController>();
      isSucceeded = m_ctrl.Initialize();
      if ( !isSucceeded )
      {
        OpenErrorDialog();
      }
    }
    else
    {
      var newObject = new GameObject();
      newObject.name = "BGMVoteWindowController";
      var transform = newObject.transform;
      transform.parent = EL_Singleton<AwardUIManager>.I.UiRootObj.transform;
      Utils.InitTransform( transform );
      m_ctrl = newObject.AddComponent<BGMVoteWindowController>();
      uiManager.RegisterWindowController( m_ctrl );

      isSucceeded = m_ctrl.Initialize();
      if ( !isSucceeded )
      {
        OpenErrorDialog();
      }
    }
  }

  public override Type GetNextState()
  {
    return EL_Singleton<AwardManager>.I.GetTopState();
  }
}
