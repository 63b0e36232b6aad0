/*
 * Reads one raid step's tuning values from JSON: a divisor, slow and absorb amounts, a save-turn
 * count, HP and attack power-up values, five point values, a resurrection count and two flags.
 * Every value is assigned directly in json2Data, with no logic beyond the fallbacks chosen there.
 * The no-continue flag is true only when its value is exactly 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidStepData : AbstractData
{
    // Const.
    private readonly string SLOW_BASE     = "sTmSlwly";
    private readonly string ABSORB_BASE   = "sAbsoMax";
    private readonly string SAVE_TURN     = "svTrn";
    private readonly string FST_BASE1     = "cprPtEm1";
    private readonly string FST_BASE2     = "cprPtEm2";
    private readonly string FST_BASE3     = "cprPtEm3";
    private readonly string FST_BASE4     = "cprPtEm4";
    private readonly string FST_BASE5     = "cprPtEm5";
    public static readonly string DIV_BASE = "sPrAtkBs";

    public const int MVP_ENABLE = 1;
    public const int MVP_DISABLE = 2;

    // JSON FIELD.
    public static readonly string RAID_RESURRECTION_COUNT = "cprDpRvTrn";
    public static readonly string RAID_NO_CONTINUE = "noCnt";

    /// <summary>
    /// These initial values only last until json2Data runs. It assigns each of these fields, and
    /// the two power-up values, from the JSON with 0 as the fallback, so a missing key gives 0
    /// rather than the value shown here.
    /// </summary>
    public int divide = 1000;
    public float slow = 0.1f;
    public int absorb = 10;
    public int saveTurn = 1;
    public int mvpFlag = MVP_DISABLE;
    public List<int> fastPoint = new List<int>();
    public int resurrectionCount = 0;
    public bool isRaidNoContinue = false;

    #region パワーアップ設定.

    public const string POWUP_HP = "sStrHp";
    public const string POWUP_ATK = "sStrAtk";
    public const string MVP_FLAG = "mvpOn";

    public const int DEFAULT_POWUP_VALUE = 1000;

    public int powUpHp = DEFAULT_POWUP_VALUE;
    public int powUpAtk = DEFAULT_POWUP_VALUE;

    #endregion .////////////////////////////////////////////////

    public override void json2Data(JSONObject jsonObj)
    {
        divide = getJsonIntField(jsonObj, DIV_BASE, 0);
        slow = getJsonFloatField(jsonObj, SLOW_BASE, 0);
        absorb = getJsonIntField(jsonObj, ABSORB_BASE, 0);
        saveTurn = getJsonIntField(jsonObj, SAVE_TURN, 0);

        // A missing key gives MVP_DISABLE (2), while a present key is taken as read, with 0 as the
        // fallback, which matches neither constant.
        if (jsonObj.HasField(MVP_FLAG)) {
            mvpFlag = getJsonIntField(jsonObj, MVP_FLAG, 0);
        } else {
            mvpFlag = MVP_DISABLE;
        }

        // パワーアップの飛躍値.
        powUpHp = getJsonIntField(jsonObj, POWUP_HP, 0);
        powUpAtk = getJsonIntField(jsonObj, POWUP_ATK, 0);

        // FAST設定ポイント.
        fastPoint.Add(getJsonIntField(jsonObj, FST_BASE1, 0));
        // Entries are appended in key order 1 to 5, so index i of fastPoint holds the value of the
        // key ending in i+1.
        fastPoint.Add(getJsonIntField(jsonObj, FST_BASE2, 0));
        fastPoint.Add(getJsonIntField(jsonObj, FST_BASE3, 0));
        fastPoint.Add(getJsonIntField(jsonObj, FST_BASE4, 0));
        fastPoint.Add(getJsonIntField(jsonObj, FST_BASE5, 0));

        // 死亡復活値の取得
        resurrectionCount = getJsonIntField(jsonObj, RAID_RESURRECTION_COUNT, 0);

        // コンティニュー不可フラグの取得
        isRaidNoContinue = (getJsonIntField(jsonObj, RAID_NO_CONTINUE, 0) == 1);
    }
    
    public override bool validateData()
    {
        return true;
    }
}
