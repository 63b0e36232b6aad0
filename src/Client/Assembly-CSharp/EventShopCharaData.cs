/*
 * Reads the exchange shop character's icon name, spoken words and three voice lists from JSON;
 * SetVoice fills each list from its JSON array through a ref parameter.
 */
using System.Collections.Generic;

/// <summary>
/// イベント交換所キャラクタ情報
/// </summary>
public class EventShopCharaData : AbstractData
{
    private const string ICON_IMG = "img";
    private const string WORDS = "words";
    private const string ENTER_VOICE = "enterVoice";
    private const string OUT_VOICE = "outVoice";
    private const string PURCHASE_VOICE = "purchaseVoice";

    public string iconImg = string.Empty;
    public string words = string.Empty;
    public List<string> enterVoice;
    public List<string> outVoice;
    public List<string> purchaseVoice;

    public override void json2Data(JSONObject jsonObj)
    {
        iconImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, ICON_IMG), false);
        words = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, WORDS), false);
        // The words, once converted, also pass through Utils.ReplaceReturnCodeToLocal.
        words = Utils.ReplaceReturnCodeToLocal(words);

        SetVoice(ref enterVoice, jsonObj.GetField(ENTER_VOICE));
        SetVoice(ref outVoice, jsonObj.GetField(OUT_VOICE));
        SetVoice(ref purchaseVoice, jsonObj.GetField(PURCHASE_VOICE));
    }

    private void SetVoice(ref List<string> targetList, JSONObject targetJson)
    {
        // A missing array leaves the list untouched, which means it stays null if it was never
        // set.
        if (targetJson == null)
        {
            return;
        }

        targetList = new List<string>();

        var voiceList = targetJson.list;

        // Each item's str is added as is, with no conversion and no skipping of empty entries.
        foreach (JSONObject item in voiceList)
        {
            targetList.Add(item.str);
        }
    }

    public override bool validateData()
    {
        return true;
    }
}
