/*
 * Holds records as public fields with parameterless constructors and no behaviour. The one
 * exception is LSRaidExtraAssetData, whose SetData converts a list of
 * RaidExtraAssetData.ElementsData into a list of LSRaidRaidExtraAssetElementsData.
 */
using System.Collections.Generic;

public class LSRaidExtraAssetData
{
    public List<LSRaidRaidExtraAssetElementsData> elementsDataList;

    public LSRaidExtraAssetData()
    {
    }

    /// <summary>
    /// Each call replaces elementsDataList with a new list, so entries from an earlier call are
    /// dropped. dataList must not be null, because its Count is read directly.
    /// </summary>
    public void SetData(List<RaidExtraAssetData.ElementsData> dataList)
    {
        this.elementsDataList = new List<LSRaidRaidExtraAssetElementsData>();
        for (int i = 0; i < dataList.Count; i++)
        {
            RaidExtraAssetData.ElementsData elementsData = dataList[i];
            // Null entries are skipped, so the result can be shorter than the input; for example,
            // three inputs with one null give two elements.
            if (elementsData != null)
            {
                LSRaidRaidExtraAssetElementsData lSRaidRaidExtraAssetElementsDatum = new LSRaidRaidExtraAssetElementsData();
                lSRaidRaidExtraAssetElementsDatum.type = elementsData.type;
                // The field names differ between the two types: assetName maps to name and
                // assetVer maps to ver, while type is copied as is.
                lSRaidRaidExtraAssetElementsDatum.name = elementsData.assetName;
                lSRaidRaidExtraAssetElementsDatum.ver = elementsData.assetVer;
                this.elementsDataList.Add(lSRaidRaidExtraAssetElementsDatum);
            }
        }
    }
}

public class LSRaidRaidExtraAssetElementsData
{
    public int type;

    public string name;

    public int ver;

    public LSRaidRaidExtraAssetElementsData()
    {
    }
}

public class LSRaidShoutNewLocalData
{
    public int shoutType;

    public List<LSRaidShoutNewElementData> shoutElementList;

    public LSRaidShoutNewLocalData()
    {
    }
}

public class LSRaidShoutNewElementData
{
    public int shoutID;

    public string thumbnailImg;

    public string shoutImg;

    public LSRaidShoutNewElementData()
    {
    }
}

public class LSPvnMusouQuestAppendData
{
    public int clearTurn;

    public int assetVersion;

    public string cameraAsset;

    public Dictionary<string, string> assetDict;

    public LSPvnMusouQuestAppendData()
    {
    }
}

public class LSRaidPartsData
{
    public int id;

    public int partsID;

    public int attr;

    public int maxHp;

    public string partsName;

    public LSRaidPartsData()
    {
    }
}

public class LSLimitConditions
{
    public int type;

    public string value;

    public LSLimitConditions()
    {
    }
}

public class LSSubMissionData
{
    public int clearFlag;

    public int smId;

    public string conditionText;

    public LSSubMissionData()
    {
    }
}

public class LSRaidSubmissionCondition
{
    public string Text;

    public int Value;

    public string Value2;

    public int Category;

    public int ID;

    public LSRaidSubmissionCondition()
    {
    }
}
