/*
 * Loads and plays a one-shot world effect: an asset bundle prefab, optional countdown and reward
 * images, and an optional voice, followed by an optional dialog and notification. Initialize
 * starts a download chain in which each step hands off to the next (bundle, then images, then
 * voice). The chain ends by calling onResDLComp with true, or with false after releasing whatever
 * was loaded. Play only proceeds once the bundle has been stored. It instantiates the bundle,
 * swaps downloaded textures onto named child meshes and starts the animation. When the animation
 * ends or the back button is pressed, CloseBundle restores BGM volume and walks through the dialog
 * and notification, and Exit then releases resources, destroys this object and calls onEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldEffectController : MonoBehaviour {
  /// <summary>
  /// Child object names looked up by ReplaceImage; the character image goes to CharaBase, or, when
  /// no such mesh exists, to both the Befor and After objects.
  /// </summary>
  private const string BUNDLE_CHARA_NAME = "CharaBase";
  private const string BUNDLE_CHARA_NAME_BEFORE = "CharaBaseBefor";
  private const string BUNDLE_CHARA_NAME_AFTER = "CharaBaseAfter";
  private const string BUNDLE_REWARD_LOCATOR_NAME = "Present_Icon_Locator";
  private const string BUNDLE_DATE_NAME = "date";
  private const string BUNDLE_DATE_NAME_2 = "date2";
  private const string BUNDLE_BG_NAME = "BG";
  /// <summary>
  /// Animator state name that Update polls to reveal the back button for the back-button effect
  /// type.
  /// </summary>
  private const string BUNDLE_LOOP_STATE_NAME = "Loop";

  /// <summary>
  /// Seconds between Play and the start of the countdown voice.
  /// </summary>
  private const float BUNDLE_VOICE_PLAY_DELAY = 0.3f;

  /// <summary>
  /// Fade duration shared by the BGM ducking in Play and the restore in CloseBundle.
  /// </summary>
  private const float BGM_FADE_TIME = 0.5f;

  /// <summary>
  /// Of these stages, only APPLICATION_QUIT changes behaviour: CloseBundle and Exit read it, and
  /// once it is set Exit no longer calls onEnd.
  /// </summary>
  private enum STATE {
    NONE = 0,
    LOAD,
    PLAY,
    DIALOG,
    NOTIFICATION,
    EXIT,
    APPLICATION_QUIT,
  }

  private WorldEffectData m_data = null;

  /// <summary>
  /// Keyed by "wef_" plus the asset file name; the download result replaces this dictionary
  /// wholesale.
  /// </summary>
  private Dictionary<string, ResourceHolder> m_resHolderDictionary = new Dictionary<string, ResourceHolder>();
  /// <summary>
  /// Keyed by the exact path string that was requested, so Play and CreateRewardIcon must rebuild
  /// the same strings to find a texture.
  /// </summary>
  private Dictionary<string, Texture2D> m_texture2DDictionary = new Dictionary<string, Texture2D>();

  private AnimationBundleController m_animeCtrl = null;

  private Action m_onEnd = null;
  private Action<bool> m_onResDLComp = null;

  private GameObject m_bundleObj = null;

  [SerializeField]
  private EX2D_Button m_backButton = null;

  private STATE m_state = STATE.NONE;

  /// <summary>
  /// Null data reports failure at once without touching any state; otherwise the state becomes LOAD
  /// and the download chain starts.
  /// </summary>
  public void Initialize( WorldEffectData data, Action<bool> onResDLComp, Action onEnd ) {
    if( data == null ) {
      if( onResDLComp != null ) {
        onResDLComp( false );
      }
      return;
    }

    m_data = data;
    m_onResDLComp = onResDLComp;
    m_onEnd = onEnd;
    m_state = STATE.LOAD;

    RequestAsset( data.asset.FileName, data.asset.VersionId, OnCompleteRequestAsset );

    // The back button stays hidden until Update sees the loop state.
    EnableBackButton( false );
  }

  private void RequestAsset( string assetName, int assetVer, Action<Dictionary<string, ResourceHolder>> onDLComp ) {
    List<LoadCommand> load_list = new List<LoadCommand>();
    // For example, FileName "abc" becomes "wef_abc", the same key the callback and Play check.
    string asset_path = "wef_" + assetName;
    load_list.Add( new LoadCommand( asset_path, assetVer ) );
    ResourceManager.GetInstance().Load( load_list, ( Dictionary<string, ResourceHolder> loadedResourceDictionary ) => {
      if( loadedResourceDictionary == null || loadedResourceDictionary.Count <= 0 ) {
        FailedResDL();
        return;
      }

      // The load is asynchronous, so the data is checked again here, and the result must actually
      // contain this bundle's key.
      if( m_data == null || m_data.asset == null || !loadedResourceDictionary.ContainsKey( "wef_" + m_data.asset.FileName ) ) {
        FailedResDL();
        return;
      }

      if( onDLComp != null ) {
        onDLComp( loadedResourceDictionary );
      }
    } );
  }

  private void OnCompleteRequestAsset( Dictionary<string, ResourceHolder> loadedResourceDictionary ) {
    if( m_data == null ) {
      FailedResDL();
      return;
    }

    m_resHolderDictionary = loadedResourceDictionary;

    // Voice download is reached only through OnCompleteRequestImage, so when there are no image
    // paths this branch reports success without requesting the voice.
    List<string> pathList = MakeImagePathList();
    if( pathList != null && pathList.Count > 0 ) {
      RequestImage( pathList, OnCompleteRequestImage );
    } else {
      if( m_onResDLComp != null ) {
        m_onResDLComp( true );
      }
    }
  }

  /// <summary>
  /// Builds paths in this order: character, date, date tens digit, background, reward icon, dialog
  /// reward icon; empty strings are skipped, and null data yields null.
  /// </summary>
  private List<string> MakeImagePathList() {
    if( m_data == null ) {
      return null;
    }

    List<string> pathList = new List<string>();

    if( m_data.countDownData != null ) {
      if( !string.IsNullOrEmpty( m_data.countDownData.charaImgPath ) ) {
        pathList.Add( m_data.countDownData.charaImgPath );
      }
      if( !string.IsNullOrEmpty( m_data.countDownData.dateImgPath ) ) {
        pathList.Add( m_data.countDownData.dateImgPath );
      }
      if( !string.IsNullOrEmpty( m_data.countDownData.dateImgPathTenDigit ) ) {
        pathList.Add( m_data.countDownData.dateImgPathTenDigit );
      }
      if( !string.IsNullOrEmpty( m_data.countDownData.bgImgPath ) ) {
        pathList.Add( m_data.countDownData.bgImgPath );
      }
    }
    if( m_data.reward != null && m_data.reward.cardData != null && !string.IsNullOrEmpty( m_data.reward.cardData.smallImg ) ) {
      // The icon path built here is the same key CreateRewardIcon later looks up.
      pathList.Add( Utils.GetCardIconPath( m_data.reward.cardData.smallImg ) );
    }
    if( m_data.dialogReward != null && m_data.dialogReward.cardData != null && !string.IsNullOrEmpty( m_data.dialogReward.cardData.smallImg ) ) {
      pathList.Add( Utils.GetCardIconPath( m_data.dialogReward.cardData.smallImg ) );
    }

    return pathList;
  }

  private void RequestImage( List<string> pathList, Action onDLComp ) {
    if( pathList == null || pathList.Count == 0 ) {
      if( onDLComp != null ) {
        onDLComp();
      }
    }

    // A negative result opens a retry dialog: retryState 1 repeats the request with the same list
    // and callback, and any other value moves the game to the FATAL scene.
    NetworkRequestManager.GetInstance().requestImagesByPath( pathList, ( int result, Texture2D[] textureList ) => {
      if( result < 0 ) {
        // failed
        DialogManager.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorTypeWithRetry.ASSET_DOWNLOAD_ERROR, result,
          ( retryState ) => {
            if( retryState == 1 ) {
                        // retry
              RequestImage( pathList, onDLComp );
            } else {
              GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
            }
          } );
      } else {
        int count = pathList.Count;
        // Textures are matched to paths by index, so a length mismatch cannot be paired and counts
        // as a failed download.
        if( count != textureList.Length ) {
          FailedResDL();
          return;
        }
        for( int i = 0; i < count; ++i ) {
          // Clamp stops the texture edges from wrapping when shown on the bundle meshes.
          textureList[ i ].wrapMode = TextureWrapMode.Clamp;
          m_texture2DDictionary[ pathList[ i ] ] = textureList[ i ];
        }
        onDLComp();
      }
    } );
  }

  private void OnCompleteRequestImage() {
    if( m_data == null ) {
      FailedResDL();
      return;
    }

    bool isVoiceDl = false;
    // Only the two voice types download audio, and then only when countdown data names a voice
    // file.
    switch( m_data.GetWorldEffectType() ) {
    case WorldEffectData.WorldEffectType.NEED_IMAGE_VOICE_DL:
    case WorldEffectData.WorldEffectType.NEED_IMAGE_VOICE_DL_BACKBUTTON:
      if( m_data.countDownData != null && m_data.countDownData.voice != null && !string.IsNullOrEmpty( m_data.countDownData.voice.FileName ) ) {
        isVoiceDl = true;
      }
      break;
    }
    if( isVoiceDl ) {
      RequestVoice( m_data.countDownData.voice.FileName, OnCompleteRequestVoice );
    } else {
      if( m_onResDLComp != null ) {
        m_onResDLComp( true );
      }
    }
  }

  private void RequestVoice( string voicePath, Action onDLComp ) {
    List<string> pathList = new List<string>();
    pathList.Add( voicePath );
    // Same retry-or-fatal handling as RequestImage; the voice goes into the Talk group that
    // PlayVoiceCoroutine later plays from.
    SoundManager.GetInstance().RequestDownloadVOICE( pathList, SoundManager.VOICE_GROUP.Talk, ( int result ) => {
      if( result < 0 ) {
        // failed
        DialogManager.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorTypeWithRetry.ASSET_DOWNLOAD_ERROR, result, ( retryState ) => {
          if( retryState == 1 ) {
                      // retry
            RequestVoice( voicePath, onDLComp );
          } else {
            GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
          }
        } );
      } else {
        onDLComp();
      }
    },false);
  }

  private void OnCompleteRequestVoice() {
    if( m_onResDLComp != null ) {
      m_onResDLComp( true );
    }
  }

  /// <summary>
  /// Resources are released before reporting false, so the caller is not left holding partly loaded
  /// assets.
  /// </summary>
  private void FailedResDL() {
    Release();
    if( m_onResDLComp != null ) {
      m_onResDLComp( false );
    }
  }

  /// <summary>
  /// Any missing data, bundle entry or resource ends the effect through Exit, which also calls
  /// onEnd.
  /// </summary>
  public void Play() {
    if( m_data == null || m_data.asset == null || m_resHolderDictionary == null || !m_resHolderDictionary.ContainsKey( "wef_" + m_data.asset.FileName ) ) {
      Exit();
      return;
    }

    ResourceHolder resHolder = m_resHolderDictionary[ "wef_" + m_data.asset.FileName ];
    if( resHolder == null || resHolder.Resource == null ) {
      Exit();
      return;
    }

    m_state = STATE.PLAY;

    // A repeated Play replaces the earlier instance instead of stacking a second one.
    if( m_bundleObj != null ) {
      Destroy( m_bundleObj );
      m_bundleObj = null;
    }

    m_bundleObj = Instantiate( resHolder.Resource ) as GameObject;
    if( m_bundleObj == null ) {
      Exit();
      return;
    }
    // Parenting is required because ReplaceImage and the reward lookup search beneath this object.
    m_bundleObj.transform.parent = this.transform;

    Animator anime = m_bundleObj.GetComponentInChildren<Animator>();
    if( anime != null ) {
      m_animeCtrl = anime.gameObject.AddComponent<AnimationBundleController>();
      // The back-button type passes no end callback, so the animation never closes itself; closing
      // then relies on CloseBundle being reached another way, such as OnPressedBackButton.
      switch( m_data.GetWorldEffectType() ) {
      case WorldEffectData.WorldEffectType.NEED_IMAGE_VOICE_DL_BACKBUTTON:
        m_animeCtrl.Play( null );
        break;
      default:
        m_animeCtrl.Play( CloseBundle );
        break;
      }

      PhoneTypeAdjustManager.GetInstance().SetFillInBlankInFrontZPositionForWorldEffect();
    }

    // Ducks BGM to a quarter: a volume of 0.8 fades to 0.2; the Min keeps the target no higher
    // than the current setting.
    float bgmVolume = SoundManager.GetInstance().GetBGMVolume() * 0.25f;
    float limit = SoundManager.GetInstance().GetBGMVolume();
    bgmVolume = Mathf.Min( bgmVolume, limit );
    SoundManager.GetInstance().ChangeBGMVolumeWithFade( bgmVolume, BGM_FADE_TIME );

    if( m_data.countDownData != null ) {
      Texture2D charaTex = null;
      if( m_data.countDownData.charaImgPath != null ) m_texture2DDictionary.TryGetValue( m_data.countDownData.charaImgPath, out charaTex );
      if( charaTex != null ) {
        // CharaBase is tried first; the Befor and After meshes are used only when it is not found.
        if ( !ReplaceImage(charaTex, BUNDLE_CHARA_NAME) ) {
          ReplaceImage(charaTex, BUNDLE_CHARA_NAME_BEFORE);
          ReplaceImage(charaTex, BUNDLE_CHARA_NAME_AFTER);
        }
      }
      Texture2D dateTex = null;
      if( m_data.countDownData.dateImgPath != null ) m_texture2DDictionary.TryGetValue( m_data.countDownData.dateImgPath, out dateTex );
      Texture2D dateTenDigitTex = null;
      if( m_data.countDownData.dateImgPathTenDigit != null ) m_texture2DDictionary.TryGetValue( m_data.countDownData.dateImgPathTenDigit, out dateTenDigitTex );
      // The tens-digit texture is applied only when the main date texture exists.
      if( dateTex != null ) {
        ReplaceImage( dateTex, BUNDLE_DATE_NAME );
        if( dateTenDigitTex != null ) {
          ReplaceImage( dateTenDigitTex, BUNDLE_DATE_NAME_2 );
        }
      }
      Texture2D bgTex = null;
      if( m_data.countDownData.bgImgPath != null ) m_texture2DDictionary.TryGetValue( m_data.countDownData.bgImgPath, out bgTex );
      if( bgTex != null ) {
        ReplaceImage( bgTex, BUNDLE_BG_NAME );
      }
    }
    // The search runs from this object, so it also covers the bundle instance parented above.
    GameObject rewardObj = GameObjectExtension.FindChildWithAll( this.gameObject, BUNDLE_REWARD_LOCATOR_NAME, true );
    if( rewardObj != null && m_data.reward != null ) {
      CreateRewardIcon( m_data.reward, rewardObj );
    }

    switch( m_data.GetWorldEffectType() ) {
    case WorldEffectData.WorldEffectType.NEED_IMAGE_VOICE_DL:
    case WorldEffectData.WorldEffectType.NEED_IMAGE_VOICE_DL_BACKBUTTON:
      // The voice starts after BUNDLE_VOICE_PLAY_DELAY seconds, and only for the two types that
      // downloaded it.
      StartCoroutine( PlayVoiceCoroutine( BUNDLE_VOICE_PLAY_DELAY ) );
      break;
    }
  }

  /// <summary>
  /// Card rewards take their icon from the downloaded textures, and the texture is null if it was
  /// not loaded; the icon is placed at the locator's origin at unit scale.
  /// </summary>
  private void CreateRewardIcon( ItemCommon item, GameObject rewardObj ) {
    EventItemShopData reward_data = new EventItemShopData();

    reward_data.product = item;
    if( item.type == (int)Consts.PRESENT_TYPE.CARD ) {
      Texture2D texture = null;
      m_texture2DDictionary.TryGetValue(Utils.GetCardIconPath( item.cardData.smallImg ), out texture);
      reward_data.iconTexture = texture;
    }

    GameObject eventIconObj = Instantiate( Resources.Load( EventItemShopController.EVENT_ICON_PATH ) ) as GameObject;
    EventItemIcon icon = eventIconObj.GetComponent<EventItemIcon>();

    icon.transform.parent = rewardObj.transform;
    icon.Initialize( reward_data );
    icon.transform.localPosition = Vector3.zero;
    icon.transform.localScale = Vector3.one;
  }

  private IEnumerator PlayVoiceCoroutine( float delay ) {
    yield return new WaitForSeconds( delay );
    // The stored voice file name gets a "voice_" prefix to form the playback key.
    SoundManager.GetInstance().PlayVoice( "voice_" + m_data.countDownData.voice.FileName, SoundManager.VOICE_GROUP.Talk, SoundManager.VOICE_PRIORITY.ENEMY, null );
  }

  /// <summary>
  /// Returns true only when the named child exists and carries a MeshRenderer; reading
  /// renderer.material gives that renderer its own material instance.
  /// </summary>
  private bool ReplaceImage( Texture2D texture, string targetName ) {
    GameObject target = GameObjectExtension.FindChildWithAll( this.gameObject, targetName, true );
    if( target != null ) {
      MeshRenderer renderer = target.GetComponent<MeshRenderer>();
      if( renderer != null ) {
        renderer.material.mainTexture = texture;
        return true;
      }
    }

    return false;
  }

  private void CloseBundle() {
    // Fades back to the unscaled GetBGMVolume value, undoing the quarter-volume ducking from Play.
    float bgmVolume = SoundManager.GetInstance().GetBGMVolume();
    SoundManager.GetInstance().ChangeBGMVolumeWithFade( bgmVolume, BGM_FADE_TIME );

    if( m_bundleObj != null ) {
      m_bundleObj.SetActive( false );
    }

    // When the game is not idle, or the application is quitting, the dialog and notification are
    // skipped.
    if( GameManager.GetInstance().CurrentState != GameManager.State.IDLE ) {
      Exit();
      return;
    }

    if( m_state == STATE.APPLICATION_QUIT ) {
      Exit();
      return;
    }

    if( m_data == null ) {
      Exit();
    } else {
      // A YES result leads to the notification; any other result ends the effect.
      ShowOKDialog( m_data.dialogText, m_data.dialogReward, ( result ) => {
        if( result == DialogManager.RESULT_YES ) {
          ShowNotification( m_data.notificationTitle, m_data.url, OnNotificationCloseComplete );
        } else {
          Exit();
        }
      } );
    }

    // The two early returns above skip this reset, while both remaining branches reach it.
    PhoneTypeAdjustManager.GetInstance().ResetFillInBlankZPosition();
  }

  /// <summary>
  /// An empty dialog text skips the dialog and behaves like YES, so the notification may still
  /// follow.
  /// </summary>
  private void ShowOKDialog( string dialogText, ItemCommon dialogReward, Action<int> closeDelegate ) {
    m_state = STATE.DIALOG;

    if( !string.IsNullOrEmpty( dialogText ) ) {
      GameObject rewardObj = null;

      if( dialogReward != null ) {
        // Temporary container that holds the reward icon passed to the dialog.
        rewardObj = new GameObject( "RewardObj" );
        CreateRewardIcon( dialogReward, rewardObj );
      }

      if( rewardObj != null ) {
        List<GameObject> list = new List<GameObject>();
        list.Add( rewardObj );
        Utils.ShowSimpleDialogWithReward( list, dialogText, closeDelegate );
      } else {
        Utils.ShowSimpleOkDialogBasic( dialogText, closeDelegate );
      }
    } else {
      if( closeDelegate != null ) {
        closeDelegate( DialogManager.RESULT_YES );
      }
    }
  }

  private void ShowNotification( string title, string url, Action<string, bool> closeDelegate ) {
    m_state = STATE.NOTIFICATION;

    // With no URL, the close delegate runs at once with an empty message, which leads straight to
    // Exit.
    if( !string.IsNullOrEmpty( url ) ) {
      Instantiate( Resources.Load( "Prefabs/System/Notification" ) );
      NotificationManager.GetInstance().SetCloseCompleteDelegate( closeDelegate );
      // The URL is appended to the network host; the title is shown only when it is non-empty.
      NotificationManager.GetInstance().Open( AbstractNetworkAction.HOST + url, title, !string.IsNullOrEmpty( title ) );
    } else {
      if( closeDelegate != null ) {
        closeDelegate( string.Empty, false );
      }
    }
  }

  private void OnNotificationCloseComplete( string msg, bool isChangeScene ) {
    // Unity's overloaded comparison makes this true once the object has been destroyed, so a late
    // notification close does nothing.
    if( this == null ) {
      return;
    }

    Exit();
  }

  private void Exit() {
    Release();
    Destroy( gameObject );
    // The state is set to EXIT before onEnd runs; onEnd is skipped while quitting.
    if( m_onEnd != null && m_state != STATE.APPLICATION_QUIT ) {
      m_state = STATE.EXIT;
      m_onEnd();
    }
  }

  private void Release() {
    // Both helpers take the dictionaries by reference.
    ResourceManager.DisposeResourceHolder( ref m_resHolderDictionary );
    Utils.DestroyTexture( ref m_texture2DDictionary );
  }

  /// <summary>
  /// Hides the object and disables input together so a hidden button cannot fire.
  /// </summary>
  private void EnableBackButton( bool isEnable ) {
    if( m_backButton == null ) {
      return;
    }

    m_backButton.gameObject.SetActive( isEnable );
    m_backButton.ButtonEnable = isEnable;
  }

  private void OnPressedBackButton( EX2D_Button button ) {
    CloseBundle();
  }

  private void Update() {
    //anime state
    if( m_data == null ) {
      return;
    }

    // Polled every frame; once the animator reaches Loop, the back button is enabled, and this
    // repeats on each later frame.
    switch( m_data.GetWorldEffectType() ) {
    case WorldEffectData.WorldEffectType.NEED_IMAGE_VOICE_DL_BACKBUTTON:
      if( m_animeCtrl != null && m_animeCtrl.IsStateName( BUNDLE_LOOP_STATE_NAME ) ) {
        EnableBackButton( true );
      }
      break;
    }
  }

  private void OnApplicationQuit() {
    m_state = STATE.APPLICATION_QUIT;
  }
}
