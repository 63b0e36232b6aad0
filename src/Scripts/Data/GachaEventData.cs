/*
 * Holds an event gacha's card lineup and display settings. json2Gacha rebuilds cardList from the
 * "AdsEventCard" array, keeping only cards whose validateData passes. It also reads dates, a
 * ribbon image, a description with "@@" turned into newlines, and optional strings that keep their
 * empty default when their keys are missing. AddGachaDataFromAdditionData then copies BGM ids, the
 * intro length and the title background from a GachaEventAdditionData, and attaches per-card
 * addition data looked up by card id. It must therefore run after json2Gacha has filled cardList.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using UnityEngine;

/**
 *   EventガシャCARD情報
 **/
public class GachaEventData : AbstractData
{
    public ArrayList cardList;
    public string fromDate = string.Empty;
    public string toDate = string.Empty;
    public string imageName = string.Empty;
    public string description = string.Empty;
    public int gachaBgmId;
    public int gachaIntroBgmId;
    public float gachaIntroBgmLength;
    public string evGachaMultiInfoId = string.Empty;
    public string evGachaTitle = string.Empty;
    public string ownPtImg = string.Empty;
    public string ownPtTitle = string.Empty;
    public string ptUnit = string.Empty;
    public string resultCostImg = string.Empty;

    public int gachaBGMAssetVer = 1;

    public string titleBgImg = string.Empty;

    public void json2Gacha(JSONObject jsonObject)
    {
        // cardList is replaced with a new list on each call, so parsing again drops the earlier
        // cards. Without the key it stays empty rather than null.
        cardList = new ArrayList();
        if (jsonObject.HasField("AdsEventCard"))
        {
            ArrayList ary = jsonObject.GetField("AdsEventCard").list;
            for (int i = 0; i < ary.Count; i++)
            {
                CardData card = new CardData();
                // Each array element is cast to JSONObject and parsed with json2CardDataWithId.
                // Cards that fail validateData are silently skipped.
                card.json2CardDataWithId((JSONObject)ary[i]);
                if (card.validateData()) cardList.Add(card);
            }
        }
        imageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ribbonImg"));
        fromDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "stDtFmt"));
        toDate = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "enDtFmt"));
        // For example, "Line1@@Line2" becomes two lines.
        description = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "description")).Replace("@@", "\n");
        if (jsonObject.HasField("evGachaMultiInfoId"))
        {
            evGachaMultiInfoId = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "evGachaMultiInfoId"));
        }
        if (jsonObject.HasField("evGachaTitle"))
        {
            evGachaTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "evGachaTitle"));
        }
        if (jsonObject.HasField("ownPtImg"))
        {
            ownPtImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ownPtImg"));
        }
        if (jsonObject.HasField("ownPtTitle"))
        {
            ownPtTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ownPtTitle"));
        }
        if (jsonObject.HasField("ptUnit"))
        {
            ptUnit = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ptUnit"));
        }
        if (jsonObject.HasField("rsltCostImg"))
        {
            resultCostImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rsltCostImg"));
        }
    }

    public void printGachaEventData()
    {
    }

    public override bool validateData()
    {
        return true;
    }

    public void AddGachaDataFromAdditionData(GachaEventAdditionData data) 
    {
        // Null input leaves every field unchanged.
        if (data == null)
        {
            return;
        }

        gachaBgmId = data.bgmID;
        gachaIntroBgmId = data.introBgmID;
        gachaIntroBgmLength = data.introBgmLength;
        titleBgImg = data.titleBG;

        // Cards are updated only when both lists are non-empty. Otherwise the cards keep whatever
        // addition data they already had.
        if (data.cardAdditionDataList != null && data.cardAdditionDataList.Count > 0 &&
            this.cardList != null && this.cardList.Count > 0) 
        {
            for (int i=0; i<this.cardList.Count; ++i)
            {
                CardData cardData = (CardData)this.cardList[i];
                // Each card gets whatever the lookup returns for its cardId, replacing any earlier
                // value.
                cardData.gachaCardAdditionData = data.GetEventGachaCardAdditionDataByID(cardData.cardId);
            }
        
        }
    }
}
