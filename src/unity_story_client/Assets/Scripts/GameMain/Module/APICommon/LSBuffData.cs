using System.Collections.Generic;

/// <summary>
/// カードのバフのLSデータ.
/// </summary>
public class LSBuffData
{
    public int cardIndex;
    public int type;
    public int turn;
    public int attr;
    public int value;
    public int value2;
    public int value3;
    public int valueType;
    public bool isEndless;
    public int enemyDeadRecoverIndex;
    public long spSupportUserCardId;
    public bool isSpSupportChild;
    public bool isTurnStartSkipJustOnce;
    public bool isNotCountByTurnStart;
}

/// <summary>
/// カードのバフのLSデータ管理クラス(中断から戻った時にバフを戻す).
/// </summary>
public class LSBuffDataManager
{
    /// <summary>
    /// カードのバフLSデータの作成
    /// </summary>
    public static string MakeSaveString(List<Card> cardList)
    {
        if(cardList == null || cardList.Count == 0)
        {
            return string.Empty;
        }

        List<LSBuffData> lsDataList = new List<LSBuffData>();

        for(int i = 0; i < cardList.Count; ++i)
        {
            var card = cardList[i];
            if(card == null || card.buffs == null)
            {
                continue;
            }

            foreach(var buff in card.buffs)
            {
                var data = new LSBuffData();
                data.cardIndex = i;
                data.type = (int)buff.type;
                data.turn = buff.turn;
                data.attr = buff.attr;
                data.value = buff.value;
                data.value2 = buff.value2;
                data.value3 = buff.value3;
                data.valueType = buff.valueType;
                data.isEndless = buff.isEndless;
                data.enemyDeadRecoverIndex = buff.enemyDeadRecoverIndex;
                data.spSupportUserCardId = buff.spSupportUserCardId;
                data.isSpSupportChild = buff.isSpSupportChild;
                data.isTurnStartSkipJustOnce = buff.IsTurnStartSkipJustOnce;
                data.isNotCountByTurnStart = buff.isNotCountByTurnStartFlag;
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
    /// LSからカードのバフを戻す
    /// </summary>
    public static void Parse(string str, List<Card> cardList)
    {
        if(string.IsNullOrEmpty(str) || cardList == null)
        {
            return;
        }

        MsgPack.ObjectPacker packer;
        packer = new MsgPack.ObjectPacker();

        var lsDataList = packer.Unpack<List<LSBuffData>>(packer.GetBytes(str));
        if(lsDataList == null)
        {
            return;
        }

        foreach(var data in lsDataList)
        {
            if(data.cardIndex < 0 || cardList.Count <= data.cardIndex || cardList[data.cardIndex] == null)
            {
                continue;
            }

            cardList[data.cardIndex].SetupBuff((Card.BuffType)data.type, data.value, data.valueType, data.attr, data.turn,
                data.value2, data.isEndless, data.enemyDeadRecoverIndex, true, true,
                data.value3, data.spSupportUserCardId, data.isSpSupportChild, data.isTurnStartSkipJustOnce, data.isNotCountByTurnStart);
        }
    }
}
