/*
 * Loading state for the award area. On Enter it hides the header and footer and runs a coroutine
 * on AwardManager that downloads the background asset, then the top-menu asset, then starts the
 * default award BGM. GetNextState leaves only after the sound manager's completion callback sets
 * the finish flag, and picks the top-menu state by world contest id.
 */
using UnityEngine;
using System.Collections;
using System;

public class AwardAreaState_Init : AwardAreaState
{
  private bool m_isFinishInitialize;

  public override void Enter( AwardManager manager )
  {
    base.Enter( manager );
    m_isFinishInitialize = false;
    Initialize();
  }

  private void Initialize()
  {
    EL_Singleton<AwardManager>.I.SetInvisibleHeaderAndFooter();
    EL_Singleton<AwardManager>.I.InvokeCoroutine( LoadCoroutine() );
  }


  private IEnumerator LoadCoroutine()
  {
    var isLoading = true;
    EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_BGAsset( () =>
    {
      isLoading = false;
    } );
    // Yields one frame at a time until the download callback clears the flag, so the top-menu
    // download starts only after the background one finishes.
    while ( isLoading ) { yield return null; }

    isLoading = true;
    EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_TopMenuAsset( () =>
    {
      isLoading = false;
    } );
    while ( isLoading ) { yield return null; }


    var bgmParam = EL_Singleton<AwardResourceDataManager>.I.GetDefaultAwardBGM();
    System.Action _callback = () =>
    {
      m_isFinishInitialize = true;
    };
    // Both BGM calls end initialization through the same callback.
    if ( bgmParam.IsIntroValid() )
    {
      EL_Singleton<SoundManager>.I.PlayBGMwithIntro( (SoundManager.BGM)bgmParam.introBgmId , (SoundManager.BGM)bgmParam.bgmId , bgmParam.introSecLength , 0f , 1f , _callback );
    }
    else
    {
      EL_Singleton<SoundManager>.I.PlayBgm( (SoundManager.BGM)bgmParam.bgmId , 0f , _callback );
    }
  }


  public override Type GetNextState()
  {
    if ( m_isFinishInitialize )
    {
      int worldContestId = EL_Singleton<GameManager>.I.WorldContestId;
      // Id 8 goes to EvolFestivalState_TopMenu and any other id to AwardAreaState_TopMenu; the
      // chosen type is pushed to AwardManager and also returned.
      switch( worldContestId ) 
      {
        case 8:
          EL_Singleton<AwardManager>.I.PushNextAreaState( typeof( EvolFestivalState_TopMenu ) );
          return typeof( EvolFestivalState_TopMenu );
        default:
          EL_Singleton<AwardManager>.I.PushNextAreaState( typeof( AwardAreaState_TopMenu ) );
          return typeof( AwardAreaState_TopMenu );
      }    
    }
    return GetType();
  }

  /// <summary>
  /// Empty override, so leaving this state skips the base SavePageViewData call.
  /// </summary>
  public override void Exit()
  {
  }
}
