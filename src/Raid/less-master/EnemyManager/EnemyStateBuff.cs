/*
 * Turns a state's buff list into icon names. Initialize must set the state data first.
 * GetBuffIconName finds the state by id and adds one icon name for each buff whose effect is not
 * negative. An unknown id gives an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// エネミー状態のバフ定義
/// </summary>
public class EnemyStateBuff
{
    enum EffectID
    {
        NONE = -1,

        GUARD_UP,
        GUARD_DOWN,
        STUN,

        MAX,
    };

    // データ
    EnemyStateData m_stateData;

    // 効果に対応するアイコンを入れる
    readonly string[] m_iconNameList = {
                                        "up_shieldfwt",
                                        "down_shieldfwt",
                                        "gd_icon_stun"
    };


    // 初期化
    public void Initialize(EnemyStateData _data)
    {
        m_stateData = _data;
    }

    // 状態に対するバフアイコンを入手する
    public List<string> GetBuffIconName(int _id)
    {
        List<string>    retList = new List<string>();

        EnemyStateData.StateData stateData = m_stateData.m_stateList.Find(_obj => _obj.id == _id);
        if (stateData != null)
        {
            foreach (EnemyStateData.BuffData buffData in stateData.buffData)
            {
                // Effects of -1 or below are skipped. An effect of 3 or more still adds an entry,
                // but the entry is an empty string.
                if (buffData.effect > (int)EffectID.NONE)
                {
                    retList.Add(GetIconNameFromEffectID(buffData.effect));
                }
            }
        }

        return retList;
    }

    string GetIconNameFromEffectID(int _effID)
    {
        if (_effID <= (int)EffectID.NONE || _effID >= (int)EffectID.MAX) return string.Empty;
        return m_iconNameList[_effID];
    }
}
