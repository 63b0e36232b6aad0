using UnityEngine;

/// <summary>
/// ex2D用のボタン.
/// EX2D_GUIController からタッチを受け取り、押された時に CallBackClass の MethodToInvoke を
/// SendMessage で呼びます (引数はこのボタン).
/// </summary>
public class EX2D_Button : MonoBehaviour {

    /// <summary>押下中のスケール</summary>
    private const float PRESSED_SCALE = 0.9f;
    /// <summary>フラッシュの時間</summary>
    private const float FLASH_TIME = 0.1f;

    /// <summary>コールバックを受け取るオブジェクト</summary>
    public GameObject CallBackClass = null;
    /// <summary>呼び出すメソッド名</summary>
    public string MethodToInvoke = string.Empty;
    /// <summary>ボタンの識別ID</summary>
    public int ButtonID = 0;
    /// <summary>押された時にクリック音を鳴らすか</summary>
    public bool UseClickSound = true;
    /// <summary>クリック音</summary>
    public SoundManager.SE ClickSoundIndex = SoundManager.SE.Decide;
    /// <summary>押下中に縮めるか</summary>
    public bool ButtonScaleAction = true;
    /// <summary>押された時に光らせるか</summary>
    public bool ButtonFlashAction = false;

    [SerializeField]
    private bool m_ButtonEnable = true;

    private bool m_isPressing = false;
    private bool m_isLinkedInBackButton = false;
    private Vector3 m_defaultScale = Vector3.one;
    private float m_flashTime = 0.0f;

    /// <summary>ボタンが押せるか</summary>
    public bool ButtonEnable {
        get { return m_ButtonEnable; }
        set {
            m_ButtonEnable = value;
            if ( !value ) {
                ResetState();
            }
        }
    }

    /// <summary>押されている最中か</summary>
    public bool isPressing {
        get { return m_isPressing; }
    }

    /// <summary>
    /// バックボタン(ハードウェアの戻る)に結びつけるか.
    /// 結びつけるとバックボタンで押されたことになります.
    /// </summary>
    public bool IsLinkedInBackButton {
        get { return m_isLinkedInBackButton; }
        set {
            if ( m_isLinkedInBackButton == value ) {
                return;
            }
            m_isLinkedInBackButton = value;
            if ( !EL_Singleton<EX2D_GUIController>.IsValid() ) {
                return;
            }
            if ( value ) {
                EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton( this );
            }
            else {
                EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( this );
            }
        }
    }

    public virtual void Start() {
        m_defaultScale = transform.localScale;
    }

    void Update() {
        if ( m_flashTime > 0.0f ) {
            m_flashTime -= Time.unscaledDeltaTime;
            if ( m_flashTime <= 0.0f ) {
                SetFlash( false );
            }
        }
    }

    void OnDestroy() {
        if ( m_isLinkedInBackButton && EL_Singleton<EX2D_GUIController>.IsValid() ) {
            EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( this );
        }
    }

    //--------------------------------------------------------------
    // EX2D_GUIController からの入力
    //--------------------------------------------------------------

    public virtual void OnPressed( Vector3 pos ) {
        if ( !m_ButtonEnable ) {
            return;
        }
        m_isPressing = true;
        if ( ButtonScaleAction ) {
            transform.localScale = m_defaultScale * PRESSED_SCALE;
        }
    }

    public virtual void OnMoved( Vector3 pos ) {
    }

    /// <summary>押したまま、ボタンの外に出た</summary>
    public virtual void OnRemoved( Vector3 pos ) {
        ResetState();
    }

    /// <summary>押したまま、ボタンの上にいる</summary>
    public virtual void OnOvered( Vector3 pos ) {
    }

    public virtual void OnReleased( Vector3 pos ) {
        ResetState();
    }

    //--------------------------------------------------------------
    // コールバック
    //--------------------------------------------------------------

    /// <summary>
    /// 押されたことにしてコールバックを呼ぶ.
    /// </summary>
    public void InvokeCallBack() {
        ResetState();
        InvokeCallBackWithOutResetState();
    }

    /// <summary>
    /// 押下状態を変えずにコールバックを呼ぶ.
    /// </summary>
    public void InvokeCallBackWithOutResetState() {
        if ( !m_ButtonEnable ) {
            return;
        }
        if ( UseClickSound && EL_Singleton<SoundManager>.IsValid() ) {
            EL_Singleton<SoundManager>.GetInstance().PlaySE( ClickSoundIndex );
        }
        if ( ButtonFlashAction ) {
            SetFlash( true );
            m_flashTime = FLASH_TIME;
        }
        if ( CallBackClass != null && !string.IsNullOrEmpty( MethodToInvoke ) ) {
            CallBackClass.SendMessage( MethodToInvoke, this, SendMessageOptions.DontRequireReceiver );
        }
    }

    private void ResetState() {
        if ( m_isPressing && ButtonScaleAction ) {
            transform.localScale = m_defaultScale;
        }
        m_isPressing = false;
    }

    private void SetFlash( bool isFlash ) {
        exSprite sprite = GetComponent<exSprite>();
        if ( sprite == null ) {
            return;
        }
        sprite.color = isFlash ? new Color( 1.5f, 1.5f, 1.5f, sprite.color.a ) : new Color( 1.0f, 1.0f, 1.0f, sprite.color.a );
        sprite.Commit();
    }
}
