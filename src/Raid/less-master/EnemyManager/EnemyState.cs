/*
 * Tracks which scripted state an enemy is in, plus that state's priority and remaining turns, from
 * the state list in its EnemyStateData. EnemyStateCondition picks the next state ID from the
 * current priority. EnemyStateAction and EnemyStateBuff map the current ID to an effect name and
 * buff icons. Initialize must run before any state change or load, since those read m_stateData.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// エネミーのState
/// </summary>
public class EnemyState
{
    
    // 親
    Enemy m_enemy;

    // ステートデータ
    EnemyStateData m_stateData;
    // 現在の残りターン
    int m_turn; 

    // 現在値のステートデータ
    EnemyStateData.StateData m_curStateData;

    // 条件
    EnemyStateCondition m_stateCondition = new EnemyStateCondition();
    // 行動
    EnemyStateAction m_stateAction = new EnemyStateAction();
    // バフ
    EnemyStateBuff m_stateBuff = new EnemyStateBuff();

    // ステートID
    readonly static int STATE_NORMAL = -1;
    /// <summary>
    /// -1 marks "no special state"; the stored priority goes back to 1000 alongside it.
    /// </summary>
    int m_stateID = STATE_NORMAL;

    // ステートの優先度
    int m_prio = 1000;

    public int GetStateID() { return m_stateID; }

    // 現在の残りターンを返す
    public int GetRestTurn() { return m_turn; }
    #region Member
    /// <summary>
    /// アニメーションの種類
    /// </summary>
    public enum AnimationType
    {
        IN,
        LOOP,
        OUT,
    }
    #endregion

    // 初期化
    public void Initialize(Enemy _enemy,EnemyStateData _stateData)
    {
        m_enemy = _enemy;
        m_stateData = _stateData;

        m_stateCondition.Initialize(m_enemy);
        m_stateAction.Initialize(_stateData);
        // The action and buff helpers get the same data object, so state IDs mean the same thing
        // across all three helpers.
        m_stateBuff.Initialize(_stateData);
    }

    // ステートリセット
    public void ResetState()
    {
        // Does not reset each state's use count, so those counts persist across resets.
        m_stateID = STATE_NORMAL;
        m_prio = 1000;
        m_turn = 0;
        m_curStateData = null;

    }

    // 次の行動をステートから求める
    public int GetNextState(bool isUsedSpSkill)
    {
        if(m_stateData==null)return -1;

        return m_stateCondition.GetNextStateID(m_prio, m_stateData, isUsedSpSkill);
    }

    // ステートを次のに変更する
    public void ChangeNextState(bool isUsedSpSkill)
    {
        if (m_stateData == null) return;

        // The current priority is passed in, so the condition helper can weigh candidate states
        // against the active one.
        int nextStateId = m_stateCondition.GetNextStateID(m_prio, m_stateData,isUsedSpSkill);

        ChangeState(nextStateId);
    }

    // ステートの変更
    public void ChangeState(int stateID)
    {
        // A negative ID, such as GetNextState's -1, leaves the current state untouched.
        if (stateID >= 0)
        {
            EnemyStateData.StateData stateData = m_stateData.m_stateList.Find(_obj => _obj.id == stateID);

            m_stateID = stateData.id;

            m_prio = stateData.priority;
            m_turn = stateData.turn;

            // Counts how many times this state has been entered, on the shared data object.
            stateData.count++;

            m_curStateData = stateData;
        }
    }

    public void LoadStateFromData(int _stateID, int _restTurn, Dictionary<int, int> _cntList)
    {
        if (_stateID >= 0)
        {
            EnemyStateData.StateData stateData = m_stateData.m_stateList.Find(_obj => _obj.id == _stateID);
            // An unknown saved ID is ignored, leaving the current state as it was.
            if (stateData != null)
            {
                m_stateID = _stateID;
                m_turn = _restTurn;
                m_prio = stateData.priority;
                m_curStateData = stateData;
            }
        }

        // Use counts are restored for every listed state whose ID appears in the saved dictionary;
        // other counts keep their values.
        foreach (EnemyStateData.StateData stateData in m_stateData.m_stateList)
        {
            foreach (KeyValuePair<int, int> pair in _cntList)
            {
                if (stateData.id == pair.Key)
                {
                    stateData.count = pair.Value;
                    break;
                }
            }
        }
    }

    // 状態のデータを入手
    public EnemyStateData.StateData GetCurStateData()
    {
        return m_curStateData;
    }

    // 現在の行動に対する状態の変化時エフェクトを返す
    public string GetCurChangeEffectName()
    {
        return m_stateAction.GetEffectPrefabName(m_stateID);
    }

    // 現在の状態に対するバフを返す
    public List<string> GetCurBuffNameList()
    {
        return m_stateBuff.GetBuffIconName(m_stateID);
    }


    // 残りターンを表示するかどうかのフラグを返す
    public bool isShowRestTurn()
    {
        return (m_curStateData != null && m_curStateData.isShowTurn) ? true : false;
    }

    // ターンチェック
    public void NextTurnStep(bool isActionTurn, int stepNum = 1)
    {
        // Example: m_turn 1 with stepNum 3 gives -2, which is clamped to 0.
        if (m_turn > 0)
        {
            m_turn -= stepNum;
            if (m_turn < 0) m_turn = 0;
        }

        // -2 is only reached when it was the stored value, since the decrement above clamps at 0;
        // it then waits for an action turn and becomes 0.
        if (m_turn == -2)
        {
            if (isActionTurn)
            {
                m_turn = 0;
            }
        }
    }

    // ステートチェックで終了判定
    public bool IsStateTurnEnd()
    {
        // Ends only at exactly 0, so a state holding -2 or another negative count never ends here.
        return (m_stateID != STATE_NORMAL) && (m_turn == 0);
    }

    // ステートチェックで通常判定
    public bool IsStateNormal()
    {
        return (m_stateID == STATE_NORMAL);
    }

}
