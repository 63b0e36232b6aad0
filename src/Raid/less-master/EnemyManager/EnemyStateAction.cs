/*
 * Maps an enemy state's effect type to an effect prefab path. Initialize must supply the state
 * data before GetEffectPrefabName is called. The lookup returns the path for effect types 0 to 2,
 * and an empty string for an unknown id or an out-of-range type.
 */
using UnityEngine;


/// <summary>
/// エネミー状態の行動定義
/// </summary>
public class EnemyStateAction
{
    enum EffectID
    {
        NONE = -1,

        UPPER,
        DOWNER,
        GENERIC,

        MAX,
    };

    // 行動データ
    EnemyStateData m_stateData;

    // 状態に対応するエフェクトのプレハブ名
    readonly string[] m_prefabNameList = {
        "Battle/RaidBattle/eff_enemy_status_up",
        "Battle/RaidBattle/eff_enemy_status_down",
        "Battle/RaidBattle/eff_enemy_status_normal"
    };


    // 初期化
    public void Initialize(EnemyStateData _data)
    {
        m_stateData = _data;
    }

    // 変化エフェクトのプレハブを入手する
    public string GetEffectPrefabName(int _id)
    {
        // Takes the first state with this id; no match gives null.
        EnemyStateData.StateData stateData = m_stateData.m_stateList.Find(_obj => _obj.id == _id);
        if (stateData != null)
        {
            int effID = stateData.actData.effectType;
            if (effID > (int)EffectID.NONE && effID < (int)EffectID.MAX)
            {
                return m_prefabNameList[effID];
            }
        }
        return string.Empty;
    }
}
