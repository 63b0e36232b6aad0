using System.Collections.Generic;

/// <summary>
/// フィールドバフのLSデータ.
/// </summary>
public class LSFieldBuffData
{
    public int type;
    public int turn;
    public int attr;
    public int value1;
    public int value2;
    public int valueType;
    public bool isEndless;
    public int value3;
    public int value4;
    public int count;
    public int value5;
    public int value6;
    public int value7;
    public long userCardID;
    public bool isTurnStartSkipFlagAtOnce;
}

/// <summary>
/// フィールドバフのLSデータ管理クラス(中断から戻った時にフィールドバフを戻す).
/// </summary>
public class LSFieldBuffManager
{
    /// <summary>
    /// フィールドバフLSデータの作成
    /// </summary>
    public static string MakeSaveString(List<FieldBuff> buffList)
    {
        if(buffList == null || buffList.Count == 0)
        {
            return string.Empty;
        }

        List<LSFieldBuffData> lsDataList = new List<LSFieldBuffData>();

        foreach(var buff in buffList)
        {
            if(buff == null)
            {
                continue;
            }

            var data = new LSFieldBuffData();
            data.type = buff.type;
            data.turn = buff.turn;
            data.attr = buff.attr;
            data.value1 = buff.value1;
            data.value2 = buff.value2;
            data.valueType = buff.valueType;
            data.isEndless = buff.isEndless;
            data.value3 = buff.value3;
            data.value4 = buff.value4;
            data.count = buff.count;
            data.value5 = buff.value5;
            data.value6 = buff.value6;
            data.value7 = buff.value7;
            data.userCardID = buff.userCardID;
            data.isTurnStartSkipFlagAtOnce = buff.IsTurnStartSkipFlagAtOnce;
            lsDataList.Add(data);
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
    /// LSからフィールドバフを戻す(FieldBuffManager のバフ一覧へ、演出付きで設定する)
    /// </summary>
    public static void Parse(string str, List<FieldBuff> buffList)
    {
        if(string.IsNullOrEmpty(str) || buffList == null)
        {
            return;
        }

        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();

        var lsDataList = packer.Unpack<List<LSFieldBuffData>>(packer.GetBytes(str));
        if(lsDataList == null)
        {
            return;
        }

        FieldBuffManager manager = EL_Singleton<FieldBuffManager>.GetInstance();
        foreach(var data in lsDataList)
        {
            var buff = new FieldBuff();
            buff.type = data.type;
            buff.turn = data.turn;
            buff.attr = data.attr;
            buff.value1 = data.value1;
            buff.value2 = data.value2;
            buff.valueType = data.valueType;
            buff.isEndless = data.isEndless;
            buff.value3 = data.value3;
            buff.value4 = data.value4;
            buff.count = data.count;
            buff.value5 = data.value5;
            buff.value6 = data.value6;
            buff.value7 = data.value7;
            buff.userCardID = data.userCardID;
            buff.IsTurnStartSkipFlagAtOnce = data.isTurnStartSkipFlagAtOnce;
            manager.SetupBuff(buff);
        }
    }
}
