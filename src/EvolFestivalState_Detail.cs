/*
 * Festival detail state for AwardManager's current festival data. It downloads the data's BGM
 * resources first, then starts the card icon textures and the detail asset side by side, and
 * builds EvolFestivalDetailWindowController only after both report done. Exit saves page-view data
 * and disposes the card icon images.
 */
using UnityEngine;
using System;

public class EvolFestivalState_Detail : AwardAreaState
{
  private EvolFestivalDetailWindowController m_ctrl;

  private bool m_isCompleteDownloadTexture;
  private bool m_isCompleteDownloadAssets;

  private EvolFestivalData m_data;

  public override void Enter( AwardManager _manager )
  {
    base.Enter( _manager );
    Initialize();
  }


  private void Initialize()
  {
    // Both flags must be true before InitializeUI runs, and they start false on each Enter.
    m_isCompleteDownloadTexture = false;
    m_isCompleteDownloadAssets = false;


    var data = EL_Singleton<AwardManager>.I.GetEvolFestivalCurrentData();
    // Without current data nothing is downloaded and no UI is built; the state just defers to
    // GetTopState.
    if ( data == null ) { return; }
    m_data = data;

    EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_BGMResoureces( m_data.BGMParam, ( result ) =>
    {
      DownloadImageResources();
    } );
  }

  private void DownloadImageResources()
  {
    RequestTextureDownload( () =>
    {
      m_isCompleteDownloadTexture = true;
      OnCompleteResourceDownload();
    } );

    // An empty asset name or an asset already held counts as done at once. Example: if the
    // textures finish first, their call returns without building, and the asset callback then
    // builds the UI; the reverse order works the same.
    if ( !string.IsNullOrEmpty( m_data.assetName ) && EL_Singleton<AwardResourceDataManager>.I.GetDownloadAsset( m_data.assetName ) == null )
    {
      EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_EvolFestivalDetailAsset( m_data.assetName, m_data.assetVer , () =>
      {
        m_isCompleteDownloadAssets = true;
        OnCompleteResourceDownload();
      } );
    }
    else
    {
      m_isCompleteDownloadAssets = true;
      OnCompleteResourceDownload();
    }
  }

  private void RequestTextureDownload( Action _onComplete )
  {
    if ( m_data == null && _onComplete != null)
    {
      _onComplete();
      return;
    }

    // Collects one small-icon path per card and skips cards whose path is null or empty; the
    // request is still made when the list is empty.
    var list = new System.Collections.Generic.List<string>();
    if ( m_data.cardList != null && m_data.cardList.Count > 0 )
    {
      for ( int i = 0; i < m_data.cardList.Count; i++ )
      {
        var card = m_data.cardList[i];
        var path = Utils.GetCardIconPath( card.smallImg );
        if ( !string.IsNullOrEmpty( path ) )
        {
          list.Add( path );
        }
      }
    }
    EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_ImageResoureces( list, _onComplete );
  }

  private void OnCompleteResourceDownload()
  {
    if ( m_isCompleteDownloadAssets && m_isCompleteDownloadTexture )
    {
      InitializeUI();
    }
  }

  private void InitializeUI()
  {
    var uiManager = AwardUIManager.GetInstance();

    bool isSucceeded = false;
    // Reusing a registered controller skips the BGM below, so only a newly created controller
    // starts music.
    if ( uiManager.HasController( typeof( EvolFestivalDetailWindowController ) ) )
    {
      m_ctrl = uiManager.GetController<EvolFestivalDetailWindowController>();
      isSucceeded = m_ctrl.Initialize();
      if ( !isSucceeded )
      {
        OpenErrorDialog();
      }
    }
    else
    {
      var newObject = new GameObject();
      newObject.name = "EvolFestivalDetailWindowController";
      var transform = newObject.transform;
      transform.parent = EL_Singleton<AwardUIManager>.I.UiRootObj.transform;
      Utils.InitTransform( transform );
      // BGM
      if ( m_data.BGMParam != null && m_data.BGMParam.IsValid() )
      {
        EL_Singleton<SoundManager>.I.PlayBgmWithParam( m_data.BGMParam );
      }
      else
      {
        var contestContainer = EL_Singleton<GameManager>.I.GetAwardDataContainer();
        EL_Singleton<SoundManager>.I.PlayBgmWithParam( contestContainer.BGMParam );
      }


      m_ctrl = newObject.AddComponent<EvolFestivalDetailWindowController>();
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

  /// <summary>
  /// Replaces the base Exit, so it repeats SavePageViewData before releasing images.
  /// </summary>
  public override void Exit()
  {
    if ( EL_Singleton<AwardManager>.IsValid() )
    {
      EL_Singleton<AwardManager>.I.SavePageViewData();
    }


    if ( m_data == null ) { return; }


    // 画像リソースの破棄
    if ( m_data.cardList != null && m_data.cardList.Count > 0 )
    {
      // Rebuilds each card's icon path the same way RequestTextureDownload did and disposes that
      // resource.
      for ( int i = 0; i < m_data.cardList.Count; i++ )
      {
        var card = m_data.cardList[i];
        string path = Utils.GetCardIconPath( card.smallImg );

        EL_Singleton<AwardResourceDataManager>.I.DisposeImageResource( path );
      }
    }
  }
}
