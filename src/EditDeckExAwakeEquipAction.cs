/*
 * Sends the extra-awake equip request and hands the reply on. Parse2JsonObject turns a RequestData
 * into a JSON body holding the deck number and one entry for each equip change that carries detach
 * or material data. request2Server points the action at the equip endpoint and opens the
 * connection. doAction reads the result codes, money and user cards from the reply and passes them
 * to NetworkRequestManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ex達醒記述：API通信用アクション
/// </summary>
public class EditDeckExAwakeEquipAction : AbstractNetworkAction
{
    public void request2Server()
    {
        this.url = HOST + "/card/equip-multi";
        this.openConnection();
    }
    protected override void doAction(JSONObject jsonObject)
    {
        // Missing fields fall back to defaults: RESULT_DATAERROR for the result, and 0 for both
        // the secondary result and money.
        int resultData = RESULT_DATAERROR;
        int secondaryResultData = 0;
        if (jsonObject.HasField(RESULTDATA))
        {
            resultData = (int)jsonObject.GetField(RESULTDATA).n;
        }
        if(jsonObject.HasField(SECONDARY_RESULTDATA))
        {
            secondaryResultData = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
        }
        int money = 0;
        if (jsonObject.HasField("money"))
        {
            money = (int)jsonObject.GetField("money").n;
        }
        // User cards are parsed from the same reply under the "UserCard" key and passed on with
        // the codes and money.
        ArrayList userDataArray = JsonManager.parseJson("UserCard", jsonObject);
        NetworkRequestManager.GetInstance().RecieveEditDeckExAwakeEquip(resultData, secondaryResultData, userDataArray, money);
    }

    public JSONObject Parse2JsonObject(EditDeckExAwakeEquipContainer.RequestData requestData)
    {
        JSONObject root = new JSONObject(JSONObject.Type.OBJECT);
        root.AddField("deck", requestData.deckNum);

        JSONObject eqInfoList = Parse2JsonObjectEquipInfo(requestData.equipInfoList);
        root.AddField("eqInfoList", eqInfoList);

        return root;
    }

    private JSONObject Parse2JsonObjectEquipInfo(List<EditDeckExAwakeEquipContainer.EquipInfo> equipInfoList)
    {
        JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
        int equippedExAwakeListCount = equipInfoList.Count;
        for(int i = 0; i < equippedExAwakeListCount; i++)
        {
            JSONObject equipJson = new JSONObject(JSONObject.Type.OBJECT);
            var equipInfo = equipInfoList[i];
            // The base user card id is sent as a double JSON number; the pre-equip count goes
            // under the PURCHASE_SHOP_COUNT key and the resulting skill ids under RESULTDATA.
            equipJson.AddField(POSTDATA_BASEUSERCARDID, new JSONObject((double)equipInfo.baseUserCardId));
            equipJson.AddField(PURCHASE_SHOP_COUNT, equipInfo.beforeEquippedCount);
            bool useDetach = false;
            var detachDatasInfo = Parse2JsonObjectDetachData(equipInfo.detachList);
            if (detachDatasInfo != null)
            {
                equipJson.AddField("detach", detachDatasInfo);
                useDetach = true;
            }
            bool useMaterialBox = false;
            string materialBoxCardStr = CreateMaterialBoxDataString(equipInfo.materialBoxDataList);
            if (!string.IsNullOrEmpty(materialBoxCardStr))
            {
                equipJson.AddField(POSTDATA_MTRIALBOXDATA, materialBoxCardStr);
                useMaterialBox = true;
            }
            string resultAwakeSkillIds = CreateAfterEquippedAwakeSkillIdString(equipInfo.afterEquippedAwakeSkillIdlist);
            equipJson.AddField(RESULTDATA, resultAwakeSkillIds);
            // An entry is sent only when it has detach data or material box data; an entry with
            // neither is dropped, even though its skill id string was built.
            if(useDetach || useMaterialBox)
            {
                array.Add(equipJson);
            }
        }
        return array;
    }

    private JSONObject Parse2JsonObjectDetachData(List<EditDeckExAwakeEquipContainer.DetachData> detachList)
    {
        int listCount = detachList.Count;
        if(listCount <= 0)
        {
            // An empty list returns null, which leaves the "detach" field out.
            return null;
        }
        JSONObject detachDatas = new JSONObject(JSONObject.Type.ARRAY);
        for(int i = 0 ; i < listCount; i++)
        {
            JSONObject detachInfo = new JSONObject(JSONObject.Type.OBJECT);
            var detachData = detachList[i];
            detachInfo.AddField("awakeskillid", detachData.awakeSkillId);
            detachInfo.AddField("index", detachData.awakeSlotIndex);
            detachDatas.Add(detachInfo);
        }
        return detachDatas;
    }

    /// <summary>
    /// 素材カードリストからIDと枚数>未取得：未取得数のを送信用文字列の作成処理
    /// </summary>
    private string CreateMaterialBoxDataString(List<EditDeckExAwakeEquipContainer.MaterialBoxData> materialBoxDataList)
    {
        string materialBoxString = string.Empty;

        int materialBoxCardCount = materialBoxDataList.Count;
        for (int i = 0; i < materialBoxCardCount; i++)
        {
            if (i > 0)
            {
                materialBoxString += ",";
            }
            var materialBoxData = materialBoxDataList[i];
            // Each material is written as "id|count|holdCount" and entries are comma-joined, so
            // two entries give "10|2|5,11|1|3". An empty list yields an empty string, so the field
            // is skipped.
            materialBoxString += materialBoxData.materialBoxCardId + "|" + materialBoxData.materialBoxCardCount + "|" + materialBoxData.materialBoxCardHoldCount;
        }
        return materialBoxString;
    }

    /// <summary>
    /// 装備結果を送信用文字列で作る
    /// </summary>
    private string CreateAfterEquippedAwakeSkillIdString(List<int> afterEquippedAwakeSkillIdlist)
    {
        string AfterEquippedAwakeSkillIds = string.Empty;
        int equipCardCount = afterEquippedAwakeSkillIdlist.Count;
        for (int i = 0; i < equipCardCount; i++)
        {
            if (i > 0)
            {
                AfterEquippedAwakeSkillIds += ",";
            }

            // Ids are comma-joined, so [101, 205] becomes "101,205"; an empty list gives an empty
            // string.
            AfterEquippedAwakeSkillIds += afterEquippedAwakeSkillIdlist[i];
        }
        return AfterEquippedAwakeSkillIds;
    }
}
