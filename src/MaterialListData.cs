/*
 * Reads a material card list and its column count from JSON.
 */
using System.Collections.Generic;

public class MaterialListData : AbstractData
{
    #region Constant parameter

    public const string KEY_COLUMNUMN = "columnNum";

    private const string KEY_CARDDATA = "cardData";

    #endregion

    #region Parameters

    public int columnNum;

    /// <summary>
    /// Starts empty, but json2Data replaces it with whatever GetDataList returns for the card data
    /// key.
    /// </summary>
    public List<MaterialCardData> materialDataList = new List<MaterialCardData>();

    #endregion

    #region Abstract methods

    public override void json2Data(JSONObject jsonObject)
    {
        // A null object returns early, keeping the previous column count and list.
        if (jsonObject == null)
        {
            return;
        }

        // IDカラム数取得
        columnNum = jsonObject.GetInt(KEY_COLUMNUMN, 0);

        // 素材カードデータ取得
        materialDataList = jsonObject.GetDataList<MaterialCardData>(KEY_CARDDATA);
    }

    public override bool validateData()
    {
        return true;
    }

    #endregion
}
