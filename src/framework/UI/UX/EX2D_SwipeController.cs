using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 画面のスワイプ(ドラッグでのスクロール)を管理するコントローラー.
/// EX2D_GUIController がタッチを渡します. SwipeInfo.target を pos_min から pos_max の間で動かします.
/// </summary>
public class EX2D_SwipeController : EL_Singleton<EX2D_SwipeController> {

    /// <summary>
    /// スワイプ対象の情報.
    /// </summary>
    public class SwipeInfo {
        public enum TYPE {
            X,
            Y,
        }

        /// <summary>動かすオブジェクト</summary>
        public GameObject target = null;
        /// <summary>動かす方向</summary>
        public TYPE type = TYPE.Y;
        /// <summary>止まる範囲 (localPosition)</summary>
        public Vector2 pos_min = Vector2.zero;
        public Vector2 pos_max = Vector2.zero;
        /// <summary>引っ張れる範囲 (離すと pos_min～pos_max に戻る)</summary>
        public Vector2 pos_min_limit = Vector2.zero;
        public Vector2 pos_max_limit = Vector2.zero;
    }

    /// <summary>スワイプとみなす移動量</summary>
    private const float MOVE_THRESHOLD = 10.0f;

    private SwipeInfo m_info = null;
    private List<GameObject> m_disableOwners = new List<GameObject>();
    private bool m_isEnable = true;
    private Stack<SwipeInfo> m_configStack = new Stack<SwipeInfo>();

    private bool m_isPressed = false;
    private bool m_isMoved = false;
    private Vector3 m_pressedPos = Vector3.zero;
    private Vector3 m_prevPos = Vector3.zero;

    protected override void Initialize() {}

    //--------------------------------------------------------------
    // 設定
    //--------------------------------------------------------------

    public void SetSwipeInfo( SwipeInfo info ) {
        m_info = info;
    }

    public SwipeInfo GetSwipeInfo() {
        return m_info;
    }

    /// <summary>今の設定を退避する</summary>
    public void PushConfig() {
        m_configStack.Push( m_info );
    }

    /// <summary>退避した設定に戻す</summary>
    public void PopConfig() {
        if ( m_configStack.Count > 0 ) {
            m_info = m_configStack.Pop();
        }
    }

    /// <summary>
    /// 有効/無効を設定する. 無効にしたオブジェクトが全て有効に戻すまで無効のまま.
    /// </summary>
    public void SetEnable( bool enable, GameObject owner = null ) {
        if ( owner == null ) {
            m_isEnable = enable;
            return;
        }
        m_disableOwners.RemoveAll( o => o == null || o == owner );
        if ( !enable ) {
            m_disableOwners.Add( owner );
        }
    }

    /// <summary>無効にしていたものを全て解除する</summary>
    public void ResetEnable() {
        m_disableOwners.Clear();
        m_isEnable = true;
    }

    private bool IsEnable() {
        m_disableOwners.RemoveAll( o => o == null );
        return m_isEnable && m_disableOwners.Count == 0;
    }

    /// <summary>押してからスワイプとみなす量だけ動いたか</summary>
    public bool isMoved() {
        return m_isMoved;
    }

    //--------------------------------------------------------------
    // EX2D_GUIController からの入力
    //--------------------------------------------------------------

    public void OnPressed( Vector3 pos ) {
        m_isPressed = true;
        m_isMoved = false;
        m_pressedPos = pos;
        m_prevPos = pos;
    }

    public void OnMoved( Vector3 pos ) {
        if ( !m_isPressed ) {
            return;
        }
        if ( !m_isMoved && ( pos - m_pressedPos ).magnitude >= MOVE_THRESHOLD ) {
            m_isMoved = true;
        }
        Vector3 delta = pos - m_prevPos;
        m_prevPos = pos;
        if ( !m_isMoved || !IsEnable() || m_info == null || m_info.target == null ) {
            return;
        }
        Vector3 local = m_info.target.transform.localPosition;
        if ( m_info.type == SwipeInfo.TYPE.X ) {
            local.x = Mathf.Clamp( local.x + delta.x, Mathf.Min( m_info.pos_min.x, m_info.pos_min_limit.x ), Mathf.Max( m_info.pos_max.x, m_info.pos_max_limit.x ) );
        }
        else {
            local.y = Mathf.Clamp( local.y + delta.y, Mathf.Min( m_info.pos_min.y, m_info.pos_min_limit.y ), Mathf.Max( m_info.pos_max.y, m_info.pos_max_limit.y ) );
        }
        m_info.target.transform.localPosition = local;
    }

    public void OnReleased( Vector3 pos ) {
        m_isPressed = false;
        if ( m_info == null || m_info.target == null ) {
            return;
        }
        // 引っ張った分を範囲内に戻す
        Vector3 local = m_info.target.transform.localPosition;
        local.x = ( m_info.type == SwipeInfo.TYPE.X ) ? Mathf.Clamp( local.x, m_info.pos_min.x, m_info.pos_max.x ) : local.x;
        local.y = ( m_info.type == SwipeInfo.TYPE.Y ) ? Mathf.Clamp( local.y, m_info.pos_min.y, m_info.pos_max.y ) : local.y;
        m_info.target.transform.localPosition = local;
    }
}
