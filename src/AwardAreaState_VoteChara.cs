/*
 * Character vote state for the contest in AwardManager's CurrentContestBaseInfo, which is captured
 * at Enter. It calls the server only when no character list is cached for that ranking id,
 * downloads the contest's character asset if needed, and initializes CharacterVoteWindowController
 * with the ranking id and data.
 */
using UnityEngine;
using System;

public class AwardAreaState_VoteChara : AwardAreaState
{
  private CharacterVoteWindowController m_ctrl;
  private ContestBaseInfo m_info;

  public override void Enter( AwardManager manager )
  {
    base.Enter( manager );
    m_info = manager.CurrentContestBaseInfo;

    Initialize();
  }

  private void Initialize()
  {
    // A null or empty list triggers the AwardVoteCharaAction request, while a list with at least
    // one entry goes straight to the asset check.
    var charaList = EL_Singleton<AwardResourceDataManager>.I.GetCharaDataList( m_info.rankingId );
    if ( charaList == null || charaList.Count < 1 )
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
    act.PrepareData( m_info.rankingId );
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
          // Here Cancel pops the state, where the art and BGM states push the previous state type
          // instead.
          if ( _result == DialogManager.RESULT_CANCEL )
          {
            EL_Singleton<AwardManager>.I.PopState();
          }
          else
          {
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
    // With no resource manager instance or no asset data on the contest info, no download is
    // attempted and the UI is built directly.
    if ( assetDataMngr == null || m_info.data == null )
    {
      InitializeUI();
      return;
    }
    if ( assetDataMngr.GetDownloadAsset( m_info.data.FileName ) == null )
    {
      assetDataMngr.DownloadRequest_CharaAsset( m_info.data , () =>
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

    bool isSucceeded = false;
    if ( uiManager.HasController( typeof( CharacterVoteWindowController ) ) )
    {
      m_ctrl = uiManager.GetController<CharacterVoteWindowController>();
      isSucceeded = m_ctrl.Initialize( m_info.rankingId , m_info.data );
      if ( !isSucceeded )
      {
        OpenErrorDialog();
      }
    }
    else
    {
      // This object name differs from the component's type name; the HasController check above
      // takes the type.
      var newObject = new GameObject( "CharVoteWindowController" );
      var transform = newObject.transform;
      transform.parent = EL_Singleton<AwardUIManager>.I.UiRootObj.transform;
      Utils.InitTransform( transform );
      m_ctrl = newObject.AddComponent<CharacterVoteWindowController>();
      uiManager.RegisterWindowController( m_ctrl );

      isSucceeded = m_ctrl.Initialize( m_info.rankingId , m_info.data );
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
