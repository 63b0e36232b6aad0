using UnityEngine;

/// <summary>
/// 押して引っ張るボタン.
/// MinPosition と MaxPosition の間を縦に引っ張れます. 押した時と離した時に
/// 自分のオブジェクトの Pressed / Released のメソッドを SendMessage で呼びます (引数はタッチ位置).
/// CallBackClass が別のオブジェクトならそちらのも呼びます.
/// </summary>
public class EX2D_Swipe : EX2D_Button {

    public enum SwipeDirection {
        NONE,
        UP,
        DOWN,
    }

    /// <summary>タップとみなす移動量</summary>
    private const float TAP_THRESHOLD = 10.0f;

    /// <summary>押した時に呼ぶメソッド名</summary>
    public string Pressed = string.Empty;
    /// <summary>離した時に呼ぶメソッド名</summary>
    public string Released = string.Empty;
    /// <summary>引っ張れる範囲</summary>
    public Vector3 MinPosition = Vector3.zero;
    public Vector3 MaxPosition = Vector3.zero;

    private Vector3 m_pressedPos = Vector3.zero;
    private Vector3 m_startLocalPos = Vector3.zero;
    private Vector3 m_positionDiff = Vector3.zero;
    private bool m_isDragging = false;

    /// <summary>押した位置からの移動量</summary>
    public Vector3 PositionDiff {
        get { return m_positionDiff; }
    }

    public override void OnPressed( Vector3 pos ) {
        base.OnPressed( pos );
        if ( !ButtonEnable ) {
            return;
        }
        m_pressedPos = pos;
        m_startLocalPos = transform.localPosition;
        m_positionDiff = Vector3.zero;
        m_isDragging = true;
        if ( !string.IsNullOrEmpty( Pressed ) ) {
            SendMessage( Pressed, pos, SendMessageOptions.DontRequireReceiver );
            if ( CallBackClass != null && CallBackClass != gameObject ) {
                CallBackClass.SendMessage( Pressed, pos, SendMessageOptions.DontRequireReceiver );
            }
        }
    }

    public override void OnMoved( Vector3 pos ) {
        if ( !m_isDragging ) {
            return;
        }
        m_positionDiff = pos - m_pressedPos;
        Vector3 local = m_startLocalPos;
        local.y = Mathf.Clamp( m_startLocalPos.y + m_positionDiff.y, Mathf.Min( MinPosition.y, MaxPosition.y ), Mathf.Max( MinPosition.y, MaxPosition.y ) );
        transform.localPosition = local;
    }

    public override void OnRemoved( Vector3 pos ) {
        OnMoved( pos );
    }

    public override void OnReleased( Vector3 pos ) {
        base.OnReleased( pos );
        if ( !m_isDragging ) {
            return;
        }
        m_isDragging = false;
        m_positionDiff = pos - m_pressedPos;
        if ( !string.IsNullOrEmpty( Released ) ) {
            SendMessage( Released, pos, SendMessageOptions.DontRequireReceiver );
            if ( CallBackClass != null && CallBackClass != gameObject ) {
                CallBackClass.SendMessage( Released, pos, SendMessageOptions.DontRequireReceiver );
            }
        }
    }

    /// <summary>動かさずに離したか</summary>
    public bool IsTap() {
        return m_positionDiff.magnitude < TAP_THRESHOLD;
    }

    public SwipeDirection GetSwipeDirection() {
        if ( IsTap() ) {
            return SwipeDirection.NONE;
        }
        return m_positionDiff.y > 0.0f ? SwipeDirection.UP : SwipeDirection.DOWN;
    }

    /// <summary>引っ張りの動きを止める (位置はそのまま)</summary>
    public void StopReverb() {
        m_isDragging = false;
    }
}
