/*
 * AreaState is the base raid-area state, and AreaStateMachine<T> runs one state at a time. Each
 * Update calls the state's Update, then asks GetNextState for a type. A different type exits the
 * old state and, unless the type is null, creates the new one by reflection, enters it with the
 * manager and notifies listeners. A null type stops the machine.
 */
using System;


/// <summary>
/// 討伐エリア用ステート
/// </summary>
public class AreaState
{
    protected RaidAreaManager m_Manager;

    /// <summary>
    /// 開始
    /// </summary>
    public virtual void Enter(RaidAreaManager manager)
    {
        // Derived states call base.Enter first so m_Manager is set before they use it.
        m_Manager = manager;
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="deltaTime"></param>
    public virtual void Update(float deltaTime)
    {

    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public virtual Type GetNextState()
    {
        // Returning its own type keeps the state running; the machine changes state only when a
        // different type comes back.
        return this.GetType();
    }

    /// <summary>
    /// 終了
    /// </summary>
    public virtual void Exit()
    {
    }
}

/// <summary>
/// 討伐エリア用ステートマシン
/// </summary>
public class AreaStateMachine<T> where T : AreaState
{
    private RaidAreaManager m_Manager;

    private T m_CurrentState;
    private Type m_PrevStateType;
    /// <summary>
    /// Starts as an empty delegate so listeners can be added, and the call in Update works with
    /// none registered.
    /// </summary>
    private OnChangeStateType m_OnChangeStateType = (Type a, Type b) => {return;};

    public Type CurrentStateType
    {
        get
        {
            // Throws when no state is running, such as after a null next state; check IsRun first.
            return m_CurrentState.GetType();
        }
    }

    public Type PrevStateType
    {
        get
        {
            return m_PrevStateType;
        }
    }

    public delegate void OnChangeStateType(Type currentType, Type prevType);

    public void Initialize(RaidAreaManager manager)
    {
        m_Manager = manager;
    }

    public void AddListener(OnChangeStateType onChangeStateType = null)
    {
        m_OnChangeStateType += onChangeStateType;
    }

    public void RemoveListener(OnChangeStateType onChangeStateType = null)
    {
        m_OnChangeStateType -= onChangeStateType;
    }

    /// <summary>
    /// 開始
    /// </summary>
    public void Start(Type stateType)
    {
        // Start enters the first state without setting PrevStateType or notifying listeners.
        m_CurrentState = CreateState(stateType);
        m_CurrentState.Enter(m_Manager);
    }

    /// <summary>
    /// 実行中か
    /// </summary>
    /// <returns></returns>
    public bool IsRun()
    {
        return m_CurrentState != null;
    }

    /// <summary>
    /// ステートの更新
    /// </summary>
    public void Update(float deltaTime)
    {
        if (!this.IsRun())
        {
            return;
        }

        m_CurrentState.Update(deltaTime);

        Type nextStateType = m_CurrentState.GetNextState();

        //現在のステートと前のステートが一致していない場合はステートの更新が有るので、
        //前のステートを破棄、現在のステートを新規に生成
        if (m_CurrentState.GetType() != nextStateType)
        {
            m_PrevStateType = m_CurrentState.GetType();
            m_CurrentState.Exit();

           
            string prevType = ( m_PrevStateType == null) ? "null" : m_PrevStateType.ToString();
            string nextType = (nextStateType == null) ? "null" : nextStateType.ToString();

           

            // PrevStateType still records the exited state, but listeners are not told about the
            // stop.
            if(nextStateType == null) {
                m_CurrentState = null;
                return;
            }


            m_CurrentState = CreateState(nextStateType);
            m_CurrentState.Enter(m_Manager);

            if(m_OnChangeStateType != null) {
                m_OnChangeStateType(nextStateType, m_PrevStateType);
            }
        }
    }

    private T CreateState(Type type)
    {
       // The type needs a public parameterless constructor; a type that does not derive from T
       // yields null here.
       return Activator.CreateInstance(type) as T;
    }
}
