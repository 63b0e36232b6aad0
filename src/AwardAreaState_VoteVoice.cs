/*
 * Voice vote state. When the resource manager lacks a valid voice character list, it requests one
 * with AwardVoteCharaAction for the voice ranking id. It then fetches the voice UI asset if needed
 * and initializes CharaVoiceVoteWindowController, opening the base error dialog if that returns
 * false.
 */
using UnityEngine;
using System;

public class AwardAreaState_VoteVoice : AwardAreaState
{
  private CharaVoiceVoteWindowController m_ctrl;

  public override void Enter( AwardManager manager )
  {
    base.Enter( manager );
    Initialize();
  }

  private void Initialize()
  {
    // Skips the server call when a valid voice list is already held.
    if ( !EL_Singleton<AwardResourceDataManager>.I.HasValidVoiceCharaDataList() )
    {
      RequestPriseAction();
    }
    else
    {
      CheckDownloadAsset();
    }
  }

  private void RequestPriseAction()
  {
    var act = new AwardVoteCharaAction();
    act.OnComplete += OnCompleteRequestAction;
    act.PrepareData( EL_Singleton<AwardResourceDataManager>.I.GetVoiceRankingId() );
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
          // Cancel pops the state, as in the character vote state rather than the art and BGM
          // states.
          if ( _result == DialogManager.RESULT_CANCEL )
          {
            EL_Singleton<AwardManager>.I.PopState();
          }
          else
          {
            // 再接続
            RequestPriseAction();
          }
        } );
      return;
    }

    CheckDownloadAsset();
  }


  private void CheckDownloadAsset()
  {
    var assetDataMngr = EL_Singleton<AwardResourceDataManager>.GetInstance();
    // No resource manager or no voice UI asset data means no download is attempted and the UI is
    // built straight away.
    if ( assetDataMngr == null || assetDataMngr.GetVoiceUIAssetData() == null )
    {
      InitializeUI();
      return;
    }
    // With no downloaded asset for that file name, the download runs and the UI is built in its
    // callback.
    if ( assetDataMngr.GetDownloadAsset( assetDataMngr.GetVoiceUIAssetData().FileName ) == null )
    {
      assetDataMngr.DownloadRequest_VoiceUIAsset( () =>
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
    // Either branch ends in Initialize, and a false result opens the error dialog, which pops this
    // state on close.
    if ( uiManager.HasController( typeof( CharaVoiceVoteWindowController ) ) )
    {
      m_ctrl = uiManager.GetController<CharaVoiceVoteWindowController>();
      isSucceeded = m_ctrl.Initialize();
      if ( !isSucceeded )
      {
        OpenErrorDialog();
      }
    }
    else
    {
      var newObject = new GameObject();
      newObject.name = "CharaVoiceVoteWindowController";
      var transform = newObject.transform;
      transform.parent = EL_Singleton<AwardUIManager>.I.UiRootObj.transform;
      Utils.InitTransform( transform );
      m_ctrl = newObject.AddComponent<CharaVoiceVoteWindowController>();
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
