/*
 * Reads one event-only exchange item's name, type and count, using -1 for a missing type or count
 * so that absence can be told apart from zero.
 */
using UnityEngine;

/// <summary>
/// イベント交換所イベント専用アイテム
/// </summary>
public class EventShopEventItemData : AbstractData
{
    private const string EVENT_ITEM_NAME = "eventItemName";
    private const string EVENT_ITEM_TYPE = "eventItemType";
    private const string EVENT_ITEM_NUM = "eventItemNum";

    public string eventItemName = string.Empty;
    /// <summary>
    /// -1 is both the initial value and the parse default, so in either case it means no value was
    /// given.
    /// </summary>
    public int eventItemType = -1;
    public int eventItemNum = -1;

    public override void json2Data(JSONObject jsonObj)
    {
        eventItemName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, EVENT_ITEM_NAME), false);
        eventItemType = getJsonIntField(jsonObj, EVENT_ITEM_TYPE, -1);
        eventItemNum = getJsonIntField(jsonObj, EVENT_ITEM_NUM, -1);
    }

    public override bool validateData()
    {
        return true;
    }
}
