/*
 * A per-frame GUI input controller, built as a singleton. Each Update is gated by
 * ControllerEnabled, keeps Unity's multi-touch flag in step with double-touch mode, reads the
 * hardware back and menu keys, and then routes touch or mouse input. A raycast through GUICamera
 * finds the EX2D_Button under the initial press, and that button and the swipe controller receive
 * the press, move and release events. Holding still for three seconds opens a software-reset
 * dialog. Open and Close step through State and toggle ControllerEnabled, and subclasses plug in
 * through the empty virtual hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EX2D_GUIController : EL_Singleton<EX2D_GUIController> {

    /// <summary>
    /// In the shown code, State starts at Closed and moves through Opening to Opened, then through
    /// Closing back to Closed; the intermediate steps are skipped when the animation name is
    /// "None".
    /// </summary>
    public enum State {
        Idle,
        Opening,
        Opened,
        Closing,
        Closed
    }

    public Camera GUICamera;
    public LayerMask GUILayerMask;
    /// <summary>
    /// Captured in Start; ResetGUICamera swaps back to it after SetGUICamera has installed another
    /// camera.
    /// </summary>
    Camera originalGUICamera;    // 元となる GUICamera
    /// <summary>
    /// Compares references, so it turns false as soon as SetGUICamera assigns any other camera.
    /// </summary>
    public bool IsOriginalGUICamera {
        get { return ( GUICamera == originalGUICamera ); }
    }

    State currentState = State.Closed;
    protected UnityEngine.Object payloadObject;

    /// <summary>
    /// ControllerEnabled stops all of Update, hardware keys included, while enable only stops touch
    /// routing and the back and menu keys.
    /// </summary>
    public bool ControllerEnabled = true;
    public bool enable = true;

    /// <summary>
    /// When true, Update turns multi-touch on and CheckDooubleTouch drives the second finger for an
    /// EX2D_DoubleTouchButton.
    /// </summary>
    private bool m_isEnabledDoubleTouchMode = false;
    /// <summary>
    /// Slot 1 is the first finger or left mouse button and slot 2 the second finger or right mouse
    /// button; all positions are world points from GUICamera.ScreenToWorldPoint.
    /// </summary>
    private Vector3 m_pressedPos1;
    private Vector3 m_pressedPos2;
    private Vector3 m_movedPos1;
    private Vector3 m_oldMovedPos1;
    private Vector3 m_movedPos2;
    private Vector3 m_oldMovedPos2;
    private Vector3 m_releasePos1;
    private Vector3 m_releasePos2;

    protected Vector3 mBeginInputPosition;
    protected Vector3 mPrevInputPosition;
    protected string mBeginInputButton;
    /// <summary>
    /// Holds the phase computed by the latest CheckTouchDefault; CheckTouch and CheckDooubleTouch
    /// read it after it has been updated for the current frame.
    /// </summary>
    private TouchPhase mInputPhaseOld = TouchPhase.Stationary;
    /// <summary>
    /// The button hit when the press began; it keeps receiving move and release events even after
    /// the pointer leaves it, and it is cleared on release or when the reset dialog opens.
    /// </summary>
    private EX2D_Button button_bk;
    [SerializeField]
    private EX2D_SwipeController swipe_controller = null;

    private GameObject m_battleUiAnchor = null;

    /// <summary>
    /// バトルUI用のアンカー
    /// </summary>
    public GameObject BattleUiAnchor {
        get { return m_battleUiAnchor; }
    }

    /// <summary>
    /// ソフトウェアリセットを受け入れるかどうか
    /// </summary>
    private bool m_isValidSoftwareReset = true;

    // ソフトウェアリセットを受け入れるようにする
    public void EnableSoftwareReset() {
        m_isValidSoftwareReset = true;
    }

    // ソフトウェアリセットを受け入れないようにする
    public void DisableSoftwareReset() {
        m_isValidSoftwareReset = false;
    }

    public State GetState() {
        return currentState;
    }
    protected override void Initialize() {}

    /// <summary>
    /// GUICamera must already be assigned here, because its orthographic size is read below;
    /// ResetGUICamera and GetDefaultOrthographicSize depend on the values captured in this method.
    /// </summary>
    void Start() {
        // ディスプレイスワイプコントローラー設置
        GameObject obj = new GameObject( "SwipeController" );
        obj.transform.parent = transform;
        swipe_controller = obj.AddComponent<EX2D_SwipeController>();
        
        {
            // ダウンロード中表示用ウィジェットを追加
            UnityEngine.Object dlProgressPrefab = Resources.Load( "Prefabs/System/DownloadProgress" );
            GameObject dlHandle = (GameObject)UnityEngine.Object.Instantiate( dlProgressPrefab );
            dlHandle.name = "DownloadProgress";
            dlHandle.transform.parent = transform;
            // Parented before the local position is set, so these coordinates are relative to this
            // controller.
            dlHandle.transform.localPosition = new Vector3( 185.2318f, -405.9791f, -510f );

            // The progress widget is handed to FaderManager only if that singleton already exists
            // at Start.
            if ( EL_Singleton<FaderManager>.IsValid() ) {
                DownloadProgresss progressDisp = dlHandle.GetComponent<DownloadProgresss>();
                FaderManager.GetInstance().AttachDownloadProgress( progressDisp );
            }
        }

        // マルチタッチを無効化
        Input.multiTouchEnabled = false;

        // GUICamera 設定
        originalGUICamera = GUICamera;
        guiOrthoGraphSize = originalGUICamera.orthographicSize;

        // バトルUI用のアンカー初期化
        m_battleUiAnchor = new GameObject( "BattleUiAnchor" );
        m_battleUiAnchor.transform.parent = transform;
        m_battleUiAnchor.transform.localPosition = PhoneTypeAdjustManager.GetInstance().GetBattleUiAnchorPos();
    }

    void Update() {
        if ( !ControllerEnabled ) {
            return;
        }

        // Multi-touch is turned on at once, but turned off only once no finger is down, so touches
        // still in progress stay tracked.
        if ( m_isEnabledDoubleTouchMode != Input.multiTouchEnabled ) {
            if ( m_isEnabledDoubleTouchMode ) {
                Input.multiTouchEnabled = true;
            }
            else if ( Input.touchCount == 0 ) {
                Input.multiTouchEnabled = false;
            }
        }

        // ハードウェアーのボタンタッチチェック
        CheckHardwareButtonTouch();

        CheckTouch();
        OnUpdateSub();
    }

    /// <summary>
    /// Double-touch handling runs first; if it did not claim the frame, single-touch runs. If
    /// single-touch has just begun a press on a double-touch button, the double-touch check runs
    /// again, so a second finger that lands in the same frame is still seen.
    /// </summary>
    protected void CheckTouch() {
        if ( enable == false ) {
            return;
        }

        if ( GUICamera == null ) {
            return;
        }

        bool result = CheckDooubleTouch();
        if ( result == false ) {
            CheckTouchDefault();
            if ( mInputPhaseOld == TouchPhase.Began && m_isEnabledDoubleTouchMode && button_bk is EX2D_DoubleTouchButton ) {
                CheckDooubleTouch();
            }
        }
    }

    /// <summary>
    /// Returns true when the frame was handled as a two-finger or right-mouse gesture, which makes
    /// CheckTouch skip single-touch. Only the first two touches are read.
    /// </summary>
    private bool CheckDooubleTouch() {
        bool result = false;

        int touchCount = Input.touchCount;
        EX2D_DoubleTouchButton doubleTouchButton = button_bk as EX2D_DoubleTouchButton;

        if ( m_isEnabledDoubleTouchMode && doubleTouchButton != null ) {
            if ( touchCount > 0 ) {
                if ( touchCount >= 2 ) {
                    result = true;

                    Touch touch1 = Input.touches[0];
                    Touch touch2 = Input.touches[1];

                    // A Began on either finger counts as the second press; a first finger that
                    // only moved in that frame still has its slot-1 positions updated.
                    if ( touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began ) {
                        switch ( touch1.phase ) {
                            case TouchPhase.Began: {
                                    m_pressedPos1 = m_movedPos1 = m_oldMovedPos1 = this.GUICamera.ScreenToWorldPoint( touch1.position );
                                } break;
                            case TouchPhase.Moved: {
                                    m_oldMovedPos1 = m_movedPos1;
                                    m_movedPos1 = this.GUICamera.ScreenToWorldPoint( touch1.position );
                                } break;
                        }

                        switch ( touch2.phase ) {
                            case TouchPhase.Began: {
                                    m_pressedPos2 = m_movedPos2 = m_oldMovedPos2 = this.GUICamera.ScreenToWorldPoint( touch2.position );
                                } break;
                        }

                        // 2本目タッチ開始イベント呼び出し
                        doubleTouchButton.OnPressedSecond();
                    }
                    else if ( touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled ||
                              touch2.phase == TouchPhase.Ended || touch2.phase == TouchPhase.Canceled ) {
                        // ReleasePos2 takes the position of whichever finger ended, even when that
                        // is touch1.
                        if ( touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled ) {
                            m_releasePos2 = this.GUICamera.ScreenToWorldPoint( touch1.position );
                        }
                        else {
                            m_releasePos2 = this.GUICamera.ScreenToWorldPoint( touch2.position );
                        }

                        // 2本目タッチ終了イベント呼び出し
                        doubleTouchButton.OnReleasedSecond();

                        // If touch1 lifted but touch2 stays down, touch2's positions move into
                        // slot 1 so the remaining finger carries on as the first. If both lifted,
                        // result returns to false so single-touch processes the end in this frame.
                        switch ( touch1.phase ) {
                            case TouchPhase.Ended:
                            case TouchPhase.Canceled: {
                                    switch ( touch2.phase ) {
                                        case TouchPhase.Ended:
                                        case TouchPhase.Canceled: {
                                                result = false;
                                            } break;
                                        default: {
                                                m_movedPos1 = m_movedPos2;
                                                m_oldMovedPos1 = m_oldMovedPos2;
                                                m_pressedPos1 = m_pressedPos2;
                                            } break;
                                    }
                                } break;
                        }
                    }
                    else if ( touch1.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved ) {
                        switch ( touch1.phase ) {
                            case TouchPhase.Moved: {
                                    m_oldMovedPos1 = m_movedPos1;
                                    m_movedPos1 = this.GUICamera.ScreenToWorldPoint( touch1.position );
                                } break;
                        }

                        switch ( touch2.phase ) {
                            case TouchPhase.Moved: {
                                    m_oldMovedPos2 = m_movedPos2;
                                    m_movedPos2 = this.GUICamera.ScreenToWorldPoint( touch2.position );
                                } break;
                        }

                        // 両方のタッチ情報が指定されている時にイベント発行
                        doubleTouchButton.OnMultiMoved();
                    }
                }
            }
            else {
                // シングルタッチで、かつ一回終了している場合はシングルタッチとして取り扱わない
                if ( mInputPhaseOld != TouchPhase.Ended ) {
                    if ( Input.GetMouseButtonDown( 1 ) ) {
                        result = true;
                        m_pressedPos2 = m_movedPos2 = m_oldMovedPos2 = this.GUICamera.ScreenToWorldPoint( Input.mousePosition );

                        // 2本目タッチ開始イベント呼び出し
                        doubleTouchButton.OnPressedSecond();
                    }
                    else if ( Input.GetMouseButtonUp( 1 ) ) {
                        result = true;

                        // 2本目タッチ終了イベント呼び出し
                        doubleTouchButton.OnReleasedSecond();
                    }
                    else if ( Input.GetMouseButton( 1 ) ) {
                        result = true;

                        Vector3 currentMousePos = GUICamera.ScreenToWorldPoint( Input.mousePosition );
                        // A move event fires only when the world position actually changed, so
                        // holding the right button still sends nothing.
                        if ( currentMousePos != m_movedPos2 ) {
                            m_oldMovedPos2 = m_movedPos2;
                            m_movedPos2 = currentMousePos;

                            // 両方のタッチ情報が指定されている時にイベント発行
                            doubleTouchButton.OnMultiMoved();
                        }
                    }
                }
            }
        }

        return result;
    }

    // デフォルトのタッチ判断
    private void CheckTouchDefault() {
        // A frame longer than 0.1 s cancels long-press tracking until the next Began.
        if ( Time.unscaledDeltaTime > 0.1f ) {
            isProceedLongPress = false;
        }

        // 入力座標、入力状態を初期化
        Vector3 point = Input.mousePosition;
        TouchPhase phase = TouchPhase.Stationary;

        bool flag	= false;

        // A touch takes precedence; otherwise a phase is derived from the left mouse button.
        // Button down gives Began, button up gives Ended, and a change from mPrevInputPosition
        // gives Moved.
        if ( Input.touchCount > 0 ) {
            point = Input.touches[0].position;
            phase = Input.touches[0].phase;
            flag = true;
        }
        else {
            point = Input.mousePosition;

            if (  Input.GetMouseButtonDown( 0 )    ) {
                phase = TouchPhase.Began;
                mPrevInputPosition = point;
            }
            else if ( Input.GetMouseButtonUp( 0 ) ) {
                phase = TouchPhase.Ended;
            }
            else if ( mPrevInputPosition != point ) {
                phase = TouchPhase.Moved;
            }

            flag = Input.GetMouseButton( 0 );

            // If the button was held last frame and is now up without a GetMouseButtonUp, a Began
            // or Moved press is still closed with Ended.
            if (  !flag && isTouchOld == true   ) {
                if (  mInputPhaseOld == TouchPhase.Began || mInputPhaseOld == TouchPhase.Moved  ) {
                    phase = TouchPhase.Ended;
                }
            }
        }

        if ( phase == TouchPhase.Began ) {
            isProceedLongPress = true;
        }
        else if ( phase == TouchPhase.Ended || phase == TouchPhase.Canceled ) {
            isProceedLongPress = false;
        }

        // flag2 means held and still or moving; flag3 also requires that no NotificationManager
        // instance exists and that software reset is allowed.
        bool flag2 = flag == true && ( phase == TouchPhase.Stationary || phase == TouchPhase.Moved );
        bool flag3 = flag2 == true && NotificationManager.GetInstance() == null && m_isValidSoftwareReset;

        // 長押しを検知
        if ( flag3 == true && isProceedLongPress ) {
            // Each frame adds at most 0.033 s, so 3 s takes at least 91 frames; at 60 fps each
            // frame adds about 0.0167 s, about 180 frames. An accepted move resets the timer.
            float t1 = Mathf.Clamp( Time.unscaledDeltaTime, 0f, 0.033f );
            m_ForceResetTimer += t1;
            if ( m_ForceResetTimer >= 3f ) {
                isProceedLongPress	= false;
                m_ForceResetTimer	= 0f;
                
                InvokeForceResetDialog();
                // Clearing the recorded button name means the later release can no longer match
                // it, so the held button's callback does not fire.
                mBeginInputButton	= string.Empty;
            }
        }
        else {
            m_ForceResetTimer = 0f;
        }

        // デバイスからレイを飛ばして
        // 当たったオブジェクトからボタンを取得する
        Ray ray2	= GUICamera.ScreenPointToRay( point );
        RaycastHit	raycast;
        // Only colliders on GUILayerMask layers within 1000 units are considered.
        bool flag4 = Physics.Raycast( ray2, out raycast, 1000f, GUILayerMask.value );

        // A new press resets the free-play and begin tracking and selects the button under the
        // pointer, even in frames where the raycast missed.
        if ( phase == TouchPhase.Began ) {
            mBeginInputPosition		= point;
            mBeginInputButton		= string.Empty;
            isFreePlayEnable		= true;

            button_bk = null;

            if ( flag4 ) {
                button_bk = raycast.collider.gameObject.GetComponent<EX2D_Button>();
                if ( button_bk != null ) {
                    mBeginInputButton = button_bk.name;
                    
                    m_pressedPos1 = m_movedPos1 = m_oldMovedPos1 = GUICamera.ScreenToWorldPoint( point );
                    button_bk.OnPressed( m_pressedPos1 );
                }
            }

            swipe_controller.OnPressed( point );

            // タッチスタートフック
			OnTouchBegan();
        }
        else if ( phase == TouchPhase.Moved ) {
            bool isEnbaleTouch = true;
            // Example with FreePlayRange 2: while the world distance from the begin point is at
            // most 2, moves are ignored. There is no swipe, no OnTouchMoved and no button OnMoved,
            // and the long-press timer keeps running. The first move beyond 2 clears
            // isFreePlayEnable, and every later move passes.
            if ( isFreePlayEnable ) {
                Vector2 begPos	= GUICamera.ScreenToWorldPoint( mBeginInputPosition );
                Vector2 currPos	= GUICamera.ScreenToWorldPoint( point );
                float dist		= Vector2.Distance( begPos, currPos );
                isEnbaleTouch	= dist > FreePlayRange;

                if ( isEnbaleTouch ) {
                    isFreePlayEnable = false;
                }
            }

            if ( isEnbaleTouch == true ) {
                isProceedLongPress	= false;
                m_ForceResetTimer	= 0f;

                mPrevInputPosition = point;
                swipe_controller.OnMoved( point );

                // タッチ移動フック
                OnTouchMoved();

                if ( button_bk != null ) {
                    m_oldMovedPos1 = m_movedPos1;
                    m_movedPos1 = GUICamera.ScreenToWorldPoint( point );

                    button_bk.OnMoved( m_movedPos1 );
                }
            }

            // This hover check runs on every Moved frame, even inside FreePlayRange. Missing every
            // collider always sends OnRemoved; hitting a different button sends OnRemoved only
            // while the held button reports isPressing.
            if ( button_bk != null ) {
                if ( flag4 ) {
                    if ( button_bk.isPressing ) {
                        if ( button_bk != raycast.collider.gameObject.GetComponent<EX2D_Button>() ) {
                            button_bk.OnRemoved( point );
                        }
                        else {
                            button_bk.OnOvered( point );
                        }
                    }
                }
                else {
                    button_bk.OnRemoved( point );
                }
            }
        }
        else if ( phase == TouchPhase.Ended ) {
            // タッチエンディングフック
			bool retEnded = OnTouchEnded();
			if ( retEnded == true ) {
				swipe_controller.OnReleased( point );

                if ( button_bk != null ) {
                    m_releasePos1 = GUICamera.ScreenToWorldPoint( point );
                    button_bk.OnReleased( m_releasePos1 );
                }

                button_bk = null;

                if ( flag4 ) {
                    EX2D_Button iButton = raycast.collider.gameObject.GetComponent<EX2D_Button>();
                    if ( iButton != null ) {
                        // The callback fires only when the release lands on a button with the same
                        // name as the pressed one and the swipe controller reports no movement.
                        // Matching is by name, so two buttons that share a name count as the same.
                        if ( iButton.name == mBeginInputButton ) {
                            if ( swipe_controller.isMoved() == false ) {
                                iButton.InvokeCallBack();
                            }
                        }
                    }
                }
			}
		}

        // 各タッチ情報を更新
        isTouchOld = flag;

        // 入力状態を保存
        mInputPhaseOld = phase;
    }

    void CheckTransition() {
        switch(currentState) {
        case State.Opening:
            break;

        case State.Closing:
            break;
        }
    }

    /// <summary>
    /// このUninityオブジェクトをオープン状態へ、
    /// アニメーションで遷移させます。
    /// </summary>
    /// <param name="animationName"></param>
    public virtual void Open( string animationName ) {
        // With "None", the controller opens at once at local origin and re-enables input;
        // otherwise the base PlayOpenAnimation only sets Opening, and reaching Opened is left to
        // OnOpened.
        Utils.DeactivateChildren( gameObject, true );

        this.AssignLocalizedStrings();

        if ( animationName.Equals( "None" ) ) {
            gameObject.transform.localPosition = Vector3.zero;
            currentState = State.Opened;
            ControllerEnabled = true;
            OnOpened();
        } else {
            PlayOpenAnimation( animationName );
        }
    }

    /// <summary>
    /// このUninityオブジェクトをオープン状態へ、
    /// アニメーションで遷移させます。
    /// payload を payloadObject メンバへ保存する。
    /// </summary>
    /// <param name="animationName"></param>
	public virtual void Open( string animationName, UnityEngine.Object payload ) {
        // Stored before opening and destroyed by the next Close.
        payloadObject = payload;
		Open( animationName );
	}

    /// <summary>
    /// このUninityオブジェクトをクローズ状態へ、
    /// アニメーションで遷移させます。
    /// </summary>
    /// <param name="animationName"></param>
    public virtual void Close( string animationName ) {
        // The payload is destroyed before either close path, even when a close animation will
        // still play.
        if ( payloadObject != null ) {
            UnityEngine.Object.Destroy( payloadObject );
            payloadObject = null;
        }

        if ( animationName.Equals( "None" ) ) {
            currentState = State.Closed;
            ControllerEnabled = false;
            OnClosed();

            // アニメを再生しない時はこの時点で非アクティブにする。
            Utils.DeactivateChildren( gameObject, false );
        } else {
            PlayCloseAnimation( animationName );
        }
    }

    /// <summary>
    /// Runs on every Open, before either the immediate or the animated path.
    /// </summary>
    protected virtual void AssignLocalizedStrings() {}

    /// <summary>
    /// Subclasses override these to play the animation; the base versions change only the state.
    /// </summary>
    protected virtual void PlayOpenAnimation( string animationName ) {
        currentState = State.Opening;
    }
    protected virtual void PlayCloseAnimation( string animationName ) {
        currentState = State.Closing;
    }

    public virtual void OnOpened() {
        currentState = State.Opened;
        gameObject.transform.localPosition = Vector3.zero;
        ControllerEnabled = true;
    }

    public virtual void OnClosed() {
        currentState = State.Closed;
        ControllerEnabled = false;

        // このUnityオブジェクトのすべての子オブジェクトを非表示にします。
        Utils.DeactivateChildren( gameObject, false );
    }

    public virtual void OnButtonPressed( EX2D_Button iButton ) {}

    protected virtual void OnUpdateSub() {}
    /// <summary>
    /// Only OnTouchEnded's return value is checked; it gates the release handling.
    /// </summary>
    protected virtual bool OnTouchBegan() { return true; }
    protected virtual bool OnTouchMoved() { return true; }
    protected virtual bool OnTouchEnded() { return true; }

    /// <summary>
    /// Null entries are removed before the append, and the newest entry is the one Escape invokes.
    /// The same button can be pushed more than once.
    /// </summary>
    public void PushBackButton( EX2D_Button back_button ) {
        while ( back_button_list.Remove( (EX2D_Button)null ) ) ;
        back_button_list.Add( back_button );
    }

    /// <summary>
    /// Removes every occurrence, so duplicate pushes are all removed.
    /// </summary>
    public void RemoveBackButton( EX2D_Button back_button ) {
        while ( back_button_list.Remove( back_button ) ) ;
    }

    public void SetEnableBackButton( bool isEnable ) {
        is_enable_backbutton = isEnable;
    }

    /// <summary>
    /// Input is ignored during a master fade, while the back button is disabled, or while enable is
    /// false. Escape invokes the most recently pushed back button; Menu saves all player status and
    /// then quits.
    /// </summary>
    protected virtual void CheckHardwareButtonTouch() {
        if ( FaderManager.GetInstance() != null && FaderManager.GetInstance().isFade( FaderManager.TYPE.MASTER ) ) {
            return;
        }

        if ( is_enable_backbutton == false ) {
            return;
        }

        if ( !enable ) {
            return;
        }

        if ( Input.GetKeyDown( KeyCode.Escape ) ) {
            while ( back_button_list.Remove( null ) ) ;
            if ( back_button_list.Count > 0 ) {
                EX2D_Button back_button = back_button_list[back_button_list.Count - 1];
                back_button.InvokeCallBack();
            }
        }
        else if ( Input.GetKeyDown( KeyCode.Menu ) ) {
            EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus( false );

            // アプリ終了
            Native.applicationQuit();
        }
    }

    public void CallInvokeForceResetDialog() {
    }

    /// <summary>
    /// The press is dropped first so no button receives the rest of the current touch. Choosing Yes
    /// restores the GUI camera, closes the system window and changes the scene to SOFTWARE_RESET.
    /// </summary>
    private void InvokeForceResetDialog() {
		button_bk = null;

        UnityEngine.Object prefabItemList = Resources.Load( "Prefabs/System/Dialog/DialogBasic" );
        UnityEngine.Object.Instantiate( prefabItemList );

		DialogManager.GetInstance().SetDialogInfo( DialogManager.DialogKind.Yes_No, GameString.GetString( "SYS_SOFTWARE_RESET_TITLE" ), GameString.GetString( "SYS_SOFTWARE_RESET" ) );
		DialogManager.GetInstance().SetAutoDestroy( true );

        DialogManager.GetInstance().SetOnCloseCompleteDelegate( delegate( int result ) {
			if ( result == (int)DialogManager.ResultDetail.YES ) {
                ResetGUICamera();
                GameManager.GetInstance().CloseSystemWindow();
                GameManager.GetInstance().ChangeScene( GameManager.SceneState.SOFTWARE_RESET );
			}
		} );
	}

    public void SetGUICamera( Camera camera ) {
        this.GUICamera = camera;
    }

    /// <summary>
    /// The camera's GameObject is reactivated before the swap, so a camera that was switched off is
    /// turned back on before the original is restored along with the orthographic size saved in
    /// Start.
    /// </summary>
    public void ResetGUICamera() {
        this.GUICamera.gameObject.SetActive( true );
        this.GUICamera = originalGUICamera;
        this.GUICamera.orthographicSize = guiOrthoGraphSize;
    }


    public float GetDefaultOrthographicSize() {
        return guiOrthoGraphSize;
    }

    public bool IsEnabledDoubleTouchMode {
        get { return m_isEnabledDoubleTouchMode; }
        set { m_isEnabledDoubleTouchMode = value; }
    }
    public Vector3 PressedPos1 { get { return m_pressedPos1; } }
    public Vector3 PressedPos2 { get { return m_pressedPos2; } }
    public Vector3 MovedPos1 { get { return m_movedPos1; } }
    public Vector3 OldMovedPos1 { get { return m_oldMovedPos1; } }
    public Vector3 MovedPos2 { get { return m_movedPos2; } }
    public Vector3 OldMovedPos2 { get { return m_oldMovedPos2; } }
    public Vector3 ReleasePos1 { get { return m_releasePos1; } }
    public Vector3 ReleasePos2 { get { return m_releasePos2; } }


    // ボタンの移動距離(ワールド単位)
    // 一定距離移動したら、タッチキャンセル扱い
    public float FreePlayRange = 2f;

    /// <summary>
    /// Overwritten in Start with the original camera's orthographic size.
    /// </summary>
    private float guiOrthoGraphSize = 1.0f;
    
    /// <summary>
    /// Used as a stack: the last element is the target of Escape.
    /// </summary>
    private List< EX2D_Button > back_button_list = new List< EX2D_Button >();
    private bool is_enable_backbutton = true;
    
    bool isFreePlayEnable;

    private bool isTouchOld;

    /// <summary>
    /// Set on Began; cleared on release, on an accepted move, after a frame over 0.1 s, and when
    /// the dialog fires.
    /// </summary>
    private bool isProceedLongPress;

    /// <summary>
    /// Accumulates held-still time toward the 3 s software-reset threshold.
    /// </summary>
    [SerializeField]
    private float m_ForceResetTimer;
}
