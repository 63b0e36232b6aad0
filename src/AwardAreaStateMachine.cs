/*
 * Runs one AwardAreaState at a time. Each Update ticks the state and asks it for the next type; on
 * a change it exits the old state, builds a new instance by reflection, enters it, and tells
 * listeners the new and previous types.
 */
using System;

public class AwardAreaStateMachine<T> where T : AwardAreaState
{
  public delegate void OnChangeStateType( Type currentType , Type prevType );

  private AwardManager m_Manager;

  private T m_CurrentState;

  private Type m_PrevStateType;

  public Type CurrentStateType
  {
    get
    {
      return m_CurrentState == null ? null : m_CurrentState.GetType();
    }
  }

  public Type PrevStateType
  {
    get
    {
      return m_PrevStateType;
    }
  }

  private OnChangeStateType m_OnChangeStateType = delegate ( Type a , Type b ) { };

  public void Initialize( AwardManager manager )
  {
    this.m_Manager = manager;
  }

  public void AddListener( OnChangeStateType onChangeStateType = null )
  {
    m_OnChangeStateType += onChangeStateType;
  }
  public void RemoveListener( OnChangeStateType onChangeStateType = null )
  {
    m_OnChangeStateType -= onChangeStateType;
  }

  /// <summary>
  /// Start does not exit a running state, fire listeners or set PrevStateType.
  /// </summary>
  public void Start( Type stateType )
  {
    this.m_CurrentState = this.CreateState( stateType );
    this.m_CurrentState.Enter( this.m_Manager );
  }


  public bool IsRun()
  {
    return m_CurrentState != null;
  }


  public void Update( float deltaTime )
  {
    if ( !IsRun() ) { return; }
    m_CurrentState.Update( deltaTime );


    var state = m_CurrentState.GetNextState();

    // A forced change swaps states even when the type is unchanged: if AwardAreaState_TopMenu
    // returns its own type while IsForceChangeState is set, a fresh TopMenu instance replaces the
    // old one.
    if ( m_CurrentState.GetType() != state || m_Manager.IsForceChangeState )
    {
      m_Manager.IsForceChangeState = false;

      m_PrevStateType = m_CurrentState.GetType();
      m_CurrentState.Exit();

      // A null next type stops the machine: IsRun turns false and no listener is told.
      if ( state == null )
      {
        m_CurrentState = null;
        return;
      }

      m_CurrentState = CreateState( state );


      m_CurrentState.Enter( m_Manager );

      if ( m_OnChangeStateType != null )
      {
        m_OnChangeStateType( state , m_PrevStateType );
      }
    }
  }

  /// <summary>
  /// The type needs a public parameterless constructor for Activator, and must derive from T or the
  /// as cast yields null.
  /// </summary>
  private T CreateState( Type type )
  {
    return Activator.CreateInstance( type ) as T;
  }
}
