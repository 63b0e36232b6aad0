/**
 *   ガシャ情報
 **/
public class GachaData : AbstractData
{
    /// <summary>
    /// Key of the nested object that json2Gacha hands to GrabBagGachaData.json2Data.
    /// </summary>
    private const string KEY_PURCHASE_GACHA = "purchaseGacha";

    public int id;
    public string name;
    public string description;
    public int costFriendPoint;
    public int costCrystal;
    public int costMoney;
    public int refGachaId;
    // ガシャの種類 (1)単発 (10)10連
    public int num;
    // (1) true (2) false
    public bool isDiscount;
    // ガシャボタン画像名
    public string imageName;
    // ガシャボタン-割引画像名
    public string discountImageName;

    /// <summary>
    /// Filled only when the JSON has "freeRare10Cp". Otherwise gachaFree10ShotData stays null, so
    /// readers must check it first.
    /// </summary>
    public class GachaFree10ShotData
    {
        public int costCrystal;
        public string gachaButtonImageName;

        public string gachaButtonCoverImageName;

        public int firstPlayAssetId;
        public string firstPlayAssetName;
        public int firstPlayAssetVer;
        /// <summary>
        /// Stays null when the message list is missing or empty, rather than becoming an empty
        /// array.
        /// </summary>
        public string[] afterAssetDialogMsg;

        public string token = string.Empty;
    }

    public GachaFree10ShotData gachaFree10ShotData;

    // グラバ
    public GrabBagGachaData grabBagGachaData;

    /// <summary>
    /// ガシャ実行のリクエストパラメータに含めるゴールド消費量(existCrystalTiket = false の場合、割引を適用後、消費ゴールドがこの値になる)
    /// </summary>
    public int costCrystalIgnoreDiscount;

    // PT(ガチャ特有の仕様)
    public int costEventPoint;
    public int ptGachaEventId;

    public int	orderNo;

    public string token = string.Empty;

    public string evGachaMultiInfoId = string.Empty;

    public string gachaButtonCoverImageName = string.Empty;

    /// <summary>
    /// Parsing entry point for this type, named json2Gacha rather than json2Data. Optional keys
    /// such as evTok and evGachaMultiInfoId overwrite their fields only when present, so otherwise
    /// those fields keep their empty defaults or earlier values.
    /// </summary>
    public void json2Gacha(JSONObject jsonObject)
    {
        id = getJsonIntField(jsonObject, "id", 0);
        name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
        description = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "description"));
        costFriendPoint = getJsonIntField(jsonObject, "costFriendPoint", 0);
        costCrystal = getJsonIntField(jsonObject, "costCrystal", 0);
        costMoney = getJsonIntField(jsonObject, "costMoney", 0);
        refGachaId = getJsonIntField(jsonObject, "refGachaId", 0);
        num = getJsonIntField(jsonObject, "num", 0);
        isDiscount = getJsonBoolField(jsonObject, "isDiscount", false);
        imageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "buttonImg"));
        discountImageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "discountImg"));
        gachaButtonCoverImageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "exeBtnCoverImg"));
        
        if(jsonObject.HasField("evTok"))
            token = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "evTok"));

        if (jsonObject.HasField("evGachaMultiInfoId"))
        {
            evGachaMultiInfoId = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "evGachaMultiInfoId"));
        }
            
        // Reset to 0 on every parse and never read from the JSON.
        costCrystalIgnoreDiscount = 0;
        costEventPoint = getJsonIntField(jsonObject, "costEventPoint", 0);
        ptGachaEventId = getJsonIntField(jsonObject, "ptGachaEventId", 0);
        orderNo = getJsonIntField(jsonObject, "orderNo",0);

        if (jsonObject.HasField("freeRare10Cp"))
        {
            gachaFree10ShotData = new GachaFree10ShotData();
            JSONObject free10ShotJsonObject = jsonObject.GetField("freeRare10Cp");
            // The nested object is read with GetInt directly, while its strings use
            // getJsonStrField on the nested object.
            gachaFree10ShotData.costCrystal = free10ShotJsonObject.GetInt("costCrystal", 0);
            gachaFree10ShotData.gachaButtonImageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(free10ShotJsonObject, "gachaExeBtnImg"));
            gachaFree10ShotData.gachaButtonCoverImageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(free10ShotJsonObject, "exeBtnCoverImg"));
            gachaFree10ShotData.firstPlayAssetId = free10ShotJsonObject.GetInt("cpFirstLoadAstId", 0);
            gachaFree10ShotData.firstPlayAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(free10ShotJsonObject, "cpFirstLoadAst"));
            gachaFree10ShotData.firstPlayAssetVer = free10ShotJsonObject.GetInt("cpFirstLoadAstVer", 0);

            JSONObject afterAssetDialogMsgJsonObject = free10ShotJsonObject.GetField("cpFirstLoadDialogMsg");
            // The array is built only when the field exists and has at least one entry.
            if (afterAssetDialogMsgJsonObject != null && afterAssetDialogMsgJsonObject.list.Count > 0)
            {
                gachaFree10ShotData.afterAssetDialogMsg = new string[afterAssetDialogMsgJsonObject.list.Count];
                for (int i = 0; i < afterAssetDialogMsgJsonObject.list.Count; i++)
                {
                    // Each entry is cast to JSONObject and its raw str is converted. The next line
                    // then swaps in local newline codes.
                    gachaFree10ShotData.afterAssetDialogMsg[i] = convertJSONUnicode2UTF8WithoutEncoding(((JSONObject)
                     afterAssetDialogMsgJsonObject.list[i]).str);
                    gachaFree10ShotData.afterAssetDialogMsg[i] = Utils.ReplaceReturnCodeToLocal(gachaFree10ShotData.afterAssetDialogMsg[i]);
                }
            }

            // Unlike the top-level evTok, this token is read without a HasField check.
            gachaFree10ShotData.token = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(free10ShotJsonObject, "evTok"));
        }

        // The grab bag data is created only when its key exists. The grab accessors below cover
        // the null case.
        if (jsonObject.HasField(KEY_PURCHASE_GACHA))
        {
            JSONObject grabJsonObject = jsonObject.GetField(KEY_PURCHASE_GACHA);
            grabBagGachaData = new GrabBagGachaData();
            grabBagGachaData.json2Data(grabJsonObject);
        }
    }

    public void printGachaData()
    {
    }

    public override bool validateData()
    {
        // Valid only when id is positive.
        if (id > 0) return true;
        return false;
    }

    public bool isSingle
    {
        // isSingle and is10Len test num for exactly 1 and 10. Any other num, such as 5, makes both
        // false.
        get { return num == 1; }
    }

    public bool is10Len
    {
        get { return num == 10; }
    }

    /* Grab Bag Gacha -------------------------------------- */
    public int grabGachaAssetId
    {
        // Each grab accessor returns 0 or an empty string when grabBagGachaData is null, so
        // callers need no null check.
        get
        {
            if (grabBagGachaData == null) return 0;
            return grabBagGachaData.firstPlayAssetId;
        }
    }

    public string grabGachaAssetName
    {
        get
        {
            if (grabBagGachaData == null) return string.Empty;
            return grabBagGachaData.firstPlayAssetName;
        }
    }

    public int grabGachaAssetVer
    {
        get
        {
            if (grabBagGachaData == null) return 0;
            return grabBagGachaData.firstPlayAssetVer;
        }
    }

    public string grabGachaButtonImageName
    {
        get
        {
            if (grabBagGachaData == null) return string.Empty;
            return grabBagGachaData.gachaButtonImageName;
        }
    }

    public string gachaDialogImg
    {
        get
        {
            if (grabBagGachaData == null) return string.Empty;
            return grabBagGachaData.gachaDialogImg;
        }
    }
    
    public string grabGachaButtonCoverImageName
    {
        get 
        { 
            if (grabBagGachaData == null) return string.Empty;
            return grabBagGachaData.gachaButtonCoverImageName;
        }
    }
    
    /// <summary>
    /// The grab bag counts as existing only when it is non-null and its own validateData passes.
    /// The IsExist checks below all build on this one.
    /// </summary>
    public bool IsExistGrabBagGachaData()
    {
        if (grabBagGachaData == null) return false;
        return grabBagGachaData.validateData();
    }

    public bool IsExistGrabBagGachaAsset()
    {
        if (!IsExistGrabBagGachaData()) return false;
        return grabBagGachaData.IsExistAsset();
    }

    public bool IsExistGrabBagGachaButtonImage()
    {
        if (!IsExistGrabBagGachaData()) return false;

        // A null or empty button image name fails even when the grab bag data is valid.
        if (string.IsNullOrEmpty(grabGachaButtonImageName)) return false;

        return true;
    }

    public bool IsExistGrabBagGachaButtonCoverImage()
    {
        if (!IsExistGrabBagGachaData()) return false;
        if (string.IsNullOrEmpty(grabGachaButtonCoverImageName)) return false;
        return true;
    }

    public bool IsExistGrabBagGachDialogImage()
    {
        // Same pattern for the dialog image: valid grab bag data and a non-empty name are both
        // required.
        if(!IsExistGrabBagGachaData()) return false;
        if(string.IsNullOrEmpty(gachaDialogImg)) return false;
        return true;
    }
}
