/*
 * Polls mouse button 0 each frame and turns it into press, move, remove, release and tap messages,
 * sent by name to this GameObject's components. A press starts only when m_isForceHit is set or a
 * raycast from m_camera first hits m_collider. While the button is held, each frame sends move if
 * the pointer is still over the collider, or remove if it is not. On button up it sends release,
 * then tap if the last held position still hits. Empty message names are skipped.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{
    [SerializeField]
    private Camera m_camera;

    [SerializeField]
    private Collider m_collider;

    [SerializeField]
    private string m_onTap;

    [SerializeField]
    private string m_onPress;

    [SerializeField]
    private string m_onMove;

    [SerializeField]
    private string m_onRemove;

    [SerializeField]
    private string m_onRelease;

    [SerializeField]
    private bool m_isForceHit;

    private bool m_isPress;

    private Vector3 m_lastPosition;

    public Camera Camera
    {
        get{ return m_camera; }
        set{ m_camera = value; }
    }

    public Collider Collider
    {
        get{ return m_collider; }
        set{ m_collider = value; }
    }

    public string OnTap
    {
        get{ return m_onTap; }
        set{ m_onTap = value; }
    }

    public string OnPress
    {
        get{ return m_onPress; }
        set{ m_onPress = value; }
    }

    public string OnMove
    {
        get{ return m_onMove; }
        set{ m_onMove = value; }
    }

    public string OnRemove
    {
        get { return m_onRemove; }
        set { m_onRemove = value; }
    }

    public string OnRelease
    {
        get{ return m_onRelease; }
        set{ m_onRelease = value; }
    }

    public bool IsForceHit
    {
        get{ return m_isForceHit; }
        set{ m_isForceHit = value; }
    }

    public bool IsPress
    {
        get{ return m_isPress; }
    }

    public Vector3 LastPosition
    {
        get{ return m_lastPosition; }
    }

    private void Update()
    {
        if( Input.GetMouseButton( 0 ) )
        {
            // Updated only while the button is held, so the release check uses the last held
            // position.
            m_lastPosition = Input.mousePosition;

            if( !m_isPress )
            {
                if( IsHit( m_lastPosition ) )
                {
                    OnTouchAction( m_onPress );
                    m_isPress = true;
                }
            }
            else
            {
                if( IsHit( m_lastPosition ) )
                {
                    OnTouchAction( m_onMove );
                }
                else
                {
                    // Sent every frame the pointer stays off the collider, not once.
                    OnTouchAction( m_onRemove );
                }
            }
        }
        else
        {
            if( m_isPress )
            {
                // Release is always sent before tap.
                OnTouchAction( m_onRelease );

                if( IsHit( m_lastPosition ) )
                {
                    OnTouchAction( m_onTap );
                }
                
                m_isPress = false;
            }
        }
    }

    private bool IsHit( Vector3 position )
    {
        // Forcing skips the camera and collider entirely, so every press, move and release counts
        // as a hit.
        if( m_isForceHit )
        {
            return true;
        }

        if( m_camera == null || m_collider == null )
        {
            // With no camera or collider, nothing can hit unless forced.
            return false;
        }
        
        Ray ray = m_camera.ScreenPointToRay( position );
        RaycastHit hit;
        // Physics.Raycast reports only the nearest hit, so another collider in front of m_collider
        // blocks it.
        if( Physics.Raycast( ray, out hit ) )
        {
            if( hit.collider == m_collider )
            {
                return true;
            }
        }

        return false;
    }

    private void OnTouchAction( string name )
    {
        if( string.IsNullOrEmpty( name ) )
        {
            return;
        }

        // Sent with no argument. DontRequireReceiver lets it pass silently when no component has
        // the method.
        SendMessage( name, SendMessageOptions.DontRequireReceiver );
    }
}
