/*
 * Parses a damage result: the target's current HP and the damage each member added. It overrides
 * json2Data, so a call through the base type reaches it. Each "memberResult" element becomes one
 * DamageInfo, in array order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 防衛所戦 送信ダメージ情報
/// </summary>
public class DefenceRecvDamageData : AbstractData {
    public class DamageInfo {
        public int userID = 0;
        public int damage = 0;
    }

    public int currentHP = 0;
    public List<DamageInfo> damageList = new List<DamageInfo>();

    public override void json2Data(JSONObject obj)
    {
        this.currentHP = getJsonIntField(obj, "currentHp");
        if (obj.HasField("memberResult"))
        {
            ArrayList targetArray = obj.GetField("memberResult").list;
            // Each element is cast to JSONObject, so an element of another type throws
            // InvalidCastException. Entries are appended without clearing, so a second parse
            // duplicates them.
            foreach (JSONObject item in targetArray)
            {
                DamageInfo info = new DamageInfo();
                info.userID = getJsonIntField(item, "userId");
                info.damage = getJsonIntField(item, "addDamage");
                damageList.Add(info);
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }
}
