using System.Collections.Generic;

/// <summary>
/// 敵のバフのLSデータ.
/// </summary>
public class LSBasisEnemyBuffData
{
    public int enemyIndex;
    public int type;
    public int turn;
    public int initTurn;
    public int attr;
    public int value;
    public int valueType;
    public int value2;
    public int skillId;
    public int value3;
    public int value4;
    public int value5;
    public int value6;
    public bool isAllBarrier;
}

/// <summary>
/// 敵のバフのLSデータ管理クラス(中断から戻った時に敵のバフを戻す).
/// </summary>
public class LSBasisEnemyBuffDataManager
{
    /// <summary>
    /// 敵のバフLSデータの作成
    /// </summary>
    public static string MakeSaveString(Enemy[] enemys)
    {
        if(enemys == null || enemys.Length == 0)
        {
            return string.Empty;
        }

        List<LSBasisEnemyBuffData> lsDataList = new List<LSBasisEnemyBuffData>();

        for(int i = 0; i < enemys.Length; ++i)
        {
            var enemy = enemys[i];
            if(enemy == null || enemy.buffs == null)
            {
                continue;
            }

            foreach(var buff in enemy.buffs)
            {
                var data = new LSBasisEnemyBuffData();
                data.enemyIndex = i;
                data.type = (int)buff.type;
                data.turn = buff.turn;
                data.initTurn = buff.initTurn;
                data.attr = buff.attr;
                data.value = buff.value;
                data.valueType = buff.valueType;
                data.value2 = buff.value2;
                data.skillId = buff.skillId;
                data.value3 = buff.value3;
                data.value4 = buff.value4;
                data.value5 = buff.value5;
                data.value6 = buff.value6;
                data.isAllBarrier = buff.isAllBarrier;
                lsDataList.Add(data);
            }
        }

        if(lsDataList.Count == 0)
        {
            return string.Empty;
        }

        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();
        string ret;
        ret = packer.PackAndStringizing(lsDataList);

        return ret;
    }

    /// <summary>
    /// LSから敵のバフを戻す
    /// </summary>
    public static void Parse(string str, Enemy[] enemys)
    {
        if(string.IsNullOrEmpty(str) || enemys == null)
        {
            return;
        }

        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();

        var lsDataList = packer.Unpack<List<LSBasisEnemyBuffData>>(packer.GetBytes(str));
        if(lsDataList == null)
        {
            return;
        }

        foreach(var data in lsDataList)
        {
            if(data.enemyIndex < 0 || enemys.Length <= data.enemyIndex || enemys[data.enemyIndex] == null)
            {
                continue;
            }

            // バフによる効果は EnemyManager.ApplyBuffParam で反映させる
            enemys[data.enemyIndex].SetupBuff((Enemy.BuffType)data.type, data.value, data.valueType, data.attr, data.turn,
                data.skillId, data.value2, data.value3, data.value4, data.value5, data.value6,
                data.initTurn, data.isAllBarrier);
        }
    }
}
