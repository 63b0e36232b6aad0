/// <summary>
/// LocalSave用カードデータ.
/// </summary>
public class LSCardData
{
    public int cardId;
    public string name;
    public int rarity;
    public int attr;
    public int subAttr = -1;
    public int race;
    public int cost;
    public int maxAttack;
    public int maxHealth;
    public int plusStatus;
    public int manaPlusLimit;
    public string smallImg;
    public string middleImg;
    public string middleImg2;
    public string bigImg;
}

/// <summary>
/// LocalSave用エリアデータの変換.
/// </summary>
public class LSAreaDataManager
{
    /// <summary>
    /// カードデータをLocalSave用にする.
    /// </summary>
    public static LSCardData CardData2LSCardData(CardData data)
    {
        if (data == null)
        {
            return null;
        }

        LSCardData ls = new LSCardData();
        ls.cardId = data.cardId;
        ls.name = data.name;
        ls.rarity = data.rarity;
        ls.attr = data.attr;
        ls.subAttr = data.GetSubAttribute();
        ls.race = data.race;
        ls.cost = data.cost;
        ls.maxAttack = data.maxAttack;
        ls.maxHealth = data.maxHealth;
        ls.plusStatus = data.plusStatus;
        ls.manaPlusLimit = data.manaPlusLimit;
        ls.smallImg = data.smallImg;
        ls.middleImg = data.middleImg;
        ls.middleImg2 = data.middleImg2;
        ls.bigImg = data.bigImg;
        return ls;
    }

    /// <summary>
    /// LocalSave用からカードデータに戻す.
    /// </summary>
    public static CardData LSCardData2CardData(LSCardData ls)
    {
        if (ls == null)
        {
            return null;
        }

        CardData data = new CardData();
        data.cardId = ls.cardId;
        data.name = ls.name;
        data.rarity = ls.rarity;
        data.attr = ls.attr;
        data.SetSubAttribute(ls.subAttr);
        data.race = ls.race;
        data.cost = ls.cost;
        data.maxAttack = ls.maxAttack;
        data.maxHealth = ls.maxHealth;
        data.plusStatus = ls.plusStatus;
        data.manaPlusLimit = ls.manaPlusLimit;
        data.smallImg = ls.smallImg;
        data.middleImg = ls.middleImg;
        data.middleImg2 = ls.middleImg2;
        data.bigImg = ls.bigImg;
        return data;
    }
}
