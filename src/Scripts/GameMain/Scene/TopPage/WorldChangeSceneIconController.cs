/*
 * Shows a touchable world icon whose face is a downloaded image and which, when touched, changes
 * to a scene chosen by index. Initialize validates the index, wires the touch handler and keeps
 * the button hidden until the image arrives. It then registers the move target with WorldManager,
 * which UnregisterObject removes again.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldChangeSceneIconController : WorldUIIconMoveTargetBase {
  [SerializeField] private SimpleColliderController m_buttonCtrl = null;
  protected SimpleColliderController ButtonCtrl{ get { return m_buttonCtrl; } }

  /// <summary>
  /// Remains FATAL when Initialize receives an index outside the SceneState range.
  /// </summary>
  private GameManager.SceneState m_nextScene = GameManager.SceneState.FATAL;
  protected GameManager.SceneState NextScene { get { return m_nextScene; } }
  
  [SerializeField] private Renderer m_buttonImageRenderer = null;
  protected Renderer ButtonImageRenderer { get { return m_buttonImageRenderer; } }

  [SerializeField] private Transform m_moveTarget = null;

  public void Initialize( int _nextSceneIndex, string _imageName ) {
    // Accepts only 0 up to NUM minus one, so invalid indices keep the default.
    if ( 0 <= _nextSceneIndex && _nextSceneIndex < (int)GameManager.SceneState.NUM ) {
      m_nextScene = (GameManager.SceneState)_nextSceneIndex;
    }

    if ( ButtonCtrl != null ) {
      ButtonCtrl.Initialize( null, OnButtonPressed );
    }
    ButtonCtrl.SetInvisible();

    // ポスターセット
    List<string> path_list = new List<string>();
    path_list.Add( _imageName );
    // On failure or an empty result, the warning is logged and the button stays invisible.
    NetworkRequestManager.GetInstance().requestImagesByPath( path_list, ( int result, Texture2D[] textureArray ) => {
      if ( result < 0 ) {
        Debug.LogWarning( "Image request failed: " + _imageName );
        return;
      }
      if ( textureArray == null || textureArray.Length < 1 ) {
        Debug.LogWarning( "Image request returned no texture: " + _imageName );
        return;
      }

      SetTexture( textureArray[ 0 ] );
      ButtonCtrl.SetVisible();
    } );

    RegisterObject();
  }

  protected virtual void OnButtonPressed() {
    if ( ButtonCtrl == null ) {
      return;
    }
    // Touch is disabled before the scene change, so a second press is rejected by the check above.
    if ( ButtonCtrl.IsForceDisableTouch || !ButtonCtrl.IsEnableTouchAction ) {
      return;
    }
    ButtonCtrl.DisableTouch();

    GameManager.GetInstance().ChangeScene( NextScene );
  }

  private void SetTexture( Texture2D _tex ) {
    if ( _tex == null || ButtonImageRenderer == null ) {
      return;
    }

    ButtonImageRenderer.material.mainTexture = _tex;

    // Uses 100 pixels per world unit: a 256×128 texture scales the renderer to 2.56 × 1.28.
    Vector3 ui_size = new Vector3( _tex.width / 100f, _tex.height / 100f, 1f );
    ButtonImageRenderer.transform.localScale = ui_size;
  }

  protected override void RegisterObject() {
    // Does nothing when no valid WorldManager exists.
    if ( !WorldManager.IsValid() ) {
      return;
    }

    WorldManager.GetInstance().RegisterMoveIcon( m_moveTarget );
  }

  protected override void UnregisterObject() {
    if ( !WorldManager.IsValid() ) {
      return;
    }

    WorldManager.GetInstance().UnregisterMoveIcon( m_moveTarget );
  }
}
