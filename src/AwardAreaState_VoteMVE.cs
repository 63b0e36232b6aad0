/*
 * MVE vote state: it sends an AwardVoteEventAction for the MVE ranking id, downloads the MVE UI
 * asset if it is missing, then reuses or creates MVEVoteWindowController. Initialize returns no
 * result here, so unlike the art and BGM states there is no error dialog after UI setup.
 */
using UnityEngine;
using System;

public class AwardAreaState_VoteMVE : AwardAreaState
{
  private MVEVoteWindowController m_ctrl;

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
    act.PrepareData( EL_Singleton<AwardResourceDataManager>.I.GetMVERankingId() );
    act.Connect();
  }


  private void OnCompleteRequestAction( int result )
  {
    if ( result < 0 )
    {
      EL_Singleton<DialogManager>.GetInstance()
        .InvokeNetworkErrorDialog( DialogManager.DialogType.OKCancel_LowServer
        , result
        , ( _result ) =>
        {
          // On a network error, Cancel pushes the previous state type to AwardManager and any
          // other button retries.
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


    // InitializeUI runs either in the download callback or right away when the asset is already
    // held.
    if ( EL_Singleton<AwardResourceDataManager>.I.GetDownloadAsset( EL_Singleton<AwardResourceDataManager>.I.GetMVEUIAssetData().FileName ) == null )
    {
      EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_MVEUIAsset( () =>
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

    if ( uiManager.HasController( typeof( MVEVoteWindowController ) ) )
    {
      m_ctrl = uiManager.GetController<MVEVoteWindowController>();
      m_ctrl.Initialize();
    }
    else
    {
      var newObject = new GameObject();
      newObject.name = "MVEVoteWindowController";
      var transform = newObject.transform;
      // Parents the object under the UI root through AwardUIManager.I rather than the EL_Singleton
      // accessor.
      transform.parent = AwardUIManager.I.UiRootObj.transform;
      Utils.InitTransform( transform );
      m_ctrl = newObject.AddComponent<MVEVoteWindowController>();
      uiManager.RegisterWindowController( m_ctrl );

      m_ctrl.Initialize();
    }

  }

  public override Type GetNextState()
  {
    return EL_Singleton<AwardManager>.I.GetTopState();
  }
}
