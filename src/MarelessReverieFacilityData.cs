/*
 * Holds one facility's settings as parsed from a JSON object. json2Data reads every field through
 * the key constants below; missing numbers and flags fall back to defaults, and display text is
 * passed through convertJSONUnicode2UTF8WithoutEncoding. The BGM settings are built by
 * json2BgmParam from a top-level id and an optional nested intro object. The three prefix methods
 * turn the stored asset names into the keys under which loaded resources are looked up.
 * validateData accepts every parsed instance.
 */
using PandoraTables.Tables;
using System.Collections.Generic;

/// <summary>
/// ゾビ掘り設備データクラス
/// </summary>
public class MarelessReverieFacilityData : AbstractData
{
#pragma warning disable 414
    /// <summary>
    /// Key names inside the facility JSON object; each one is read once in json2Data.
    /// </summary>
    public static readonly string KEY_ASSET_NAME = "mainAstName";
    // Ver.8
    public static readonly string KEY_ASSET_VERSION = "mainAstVer";
    public static readonly string KEY_AVATAR = "avatar";
    public static readonly string KEY_BGM = "bgmId";
    public static readonly string KEY_BGM_INTRO = "bgmIntr";
    public static readonly string KEY_BGM_INTRO_ID = "id";
    public static readonly string KEY_BGM_INTRO_LENGTH = "lngth";
    // 確認ダイアログのタイトル
    public static readonly string KEY_CONFIRM_DIALOG_TITLE = "cfmDlgTitle";
    public static readonly string KEY_COMPLETE = "comp";
    public static readonly string KEY_CURRENT_POINT = "crrntPt";
    // 妖精の呟き配列
    public static readonly string KEY_ENTER_VOICE_LIST = "labVoiceList";
    // 入れ替えメッセージ[0]が赤色で[1]以降が黒文字
    public static readonly string KEY_LACK_POINT_DIALOG_MESSAGE = "lackPtDlgMsg";
    // ルール画面のタイトル
    public static readonly string KEY_RULE_TITLE = "ruleTitle";
    // ルール画面URL
    public static readonly string KEY_RULE_URL = "ruleUrl";
    // GMで決められたバージョン[Ver.2, 1.1]等
    public static readonly string KEY_VIRSION = "Version";
    public static readonly string KEY_COMPLETE_EFFECT_ASSET_NAME = "compEffAstName";
    // Ver.8
    public static readonly string KEY_COMPLETE_EFFECT_ASSET_VERSION = "compEffAstVer";
    public static readonly string KEY_COMPLETE_JINGLE_ID = "compJingleId";
    public static readonly string KEY_COMPLETE_SE_ID = "compSeId";
    public static readonly string KEY_COMPLETE_SE_SUB_ID = "compSeSubId";
    public static readonly string KEY_GROWTH_EFFECT_ASSET_NAME = "grwthEffAstName";
    // Ver.8
    public static readonly string KEY_GROWTH_EFFECT_ASSET_VERSION = "grwthEffAstVer";
    // 会話メッセージ表示先のストア
    public static readonly string KEY_STORE_ID = "storeId";

    // ゾビ掘り観覧
    public List<AwakeGrowUpSceneCharacterData> characterDataList = null;
    // バンドルに含まれるassetBundleKey
    public string mainAssetPath = null;
    // Ver.8
    public int mainAssetVersion = 1;
    /// <summary>
    /// Stays null when the JSON has no bgm id key, because json2BgmParam returns null in that case.
    /// </summary>
    public SoundManager.BgmParam bgmParam = null;
    // 確認ダイアログのタイトル
    public string confirmDialogTitle = null;
    // ゾビ掘りが完了しているか
    public bool isComplete = false;
    // 現在のポイント
    public int currentPoint = 0;
    // バンドルに含まれるassetBundleKey
    public string completeEffectAssetPath = null;
    // Ver.8
    public int completeEffectAssetVersion = 0;
    public int completeJingleId = 0;
    public int completeSeId = 0;
    public int completeSeSub = 0;
    // 妖精の呟き配列
    public string[] enterVoiceList = null;
    // バンドルに含まれるassetBundleKey
    public string growUpEffectAssetPath = null;
    // Ver.8
    public int growUpEffectAssetVersion = 0;
    // 入れ替えメッセージ[0]は赤色で[1]以降は黒文字
    public string lackPointMessage = null;
    // ルール画面のタイトル
    public string ruleTitle = null;
    // ルール画面URL
    public string ruleUrl = null;
    // GMで決められたバージョン[Ver.2, 1.1]等
    public string virsion = null;
    // 会話メッセージ表示先のストア
    public int storeId = 0;
#pragma warning restore 414
    /// <summary>
    /// Builds the asset lookup key by concatenation, e.g. a mainAssetPath of "foo" gives "uip_foo";
    /// a null path gives just "uip_", since C# treats a null string operand as empty.
    /// </summary>
    public string MainAssetPrefabPathWithPrefix()
    {
        return "uip_" + mainAssetPath;
    }

    /// <summary>
    /// Effect assets use the "eact_" prefix, the same prefix the model adds to each growth entry's
    /// extra release asset name.
    /// </summary>
    public string CompleteEffectAssetPathWithPrefix()
    {
        return  "eact_" + completeEffectAssetPath;
    }

    public string GrowUpEffectAssetPathWithPrefix()
    {
        return "eact_" + growUpEffectAssetPath;
    }

    /// <summary>
    /// Overwrites every field on each call, so a reused instance keeps no values from an earlier
    /// parse.
    /// </summary>
    public override void json2Data(JSONObject jsonObj)
    {
        mainAssetPath = getJsonStrField(jsonObj, KEY_ASSET_NAME);
        // An absent key yields 0 here, which replaces the field's initial value of 1.
        mainAssetVersion = getJsonIntField(jsonObj, KEY_ASSET_VERSION, 0);

        characterDataList = AwakeGrowUpSceneCharacterData.jsonList2AvatarList(jsonObj, KEY_AVATAR);

        bgmParam = json2BgmParam(
            jsonObj,
            KEY_BGM,
            KEY_BGM_INTRO,
            KEY_BGM_INTRO_ID,
            KEY_BGM_INTRO_LENGTH);

        // Titles and messages shown to the player are decoded; the URL, version and asset names
        // are stored as they come.
        confirmDialogTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_CONFIRM_DIALOG_TITLE));

        isComplete = getJsonBoolField(jsonObj, KEY_COMPLETE, false);

        currentPoint = getJsonIntField(jsonObj, KEY_CURRENT_POINT, 0);

        enterVoiceList = jsonObj.GetStringArray(KEY_ENTER_VOICE_LIST);

        // After decoding, line-break codes in this message are converted by
        // Utils.ReplaceReturnCodeToLocal.
        lackPointMessage = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_LACK_POINT_DIALOG_MESSAGE)));

        ruleTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_RULE_TITLE));

        ruleUrl = getJsonStrField(jsonObj, KEY_RULE_URL);

        virsion = getJsonStrField(jsonObj, KEY_VIRSION);

        completeEffectAssetPath = getJsonStrField(jsonObj, KEY_COMPLETE_EFFECT_ASSET_NAME);
        completeEffectAssetVersion = jsonObj.GetInt(KEY_COMPLETE_EFFECT_ASSET_VERSION, 0);
        completeJingleId = jsonObj.GetInt(KEY_COMPLETE_JINGLE_ID, 0);
        completeSeId = jsonObj.GetInt(KEY_COMPLETE_SE_ID, 0);
        completeSeSub = jsonObj.GetInt(KEY_COMPLETE_SE_SUB_ID, 0);

        growUpEffectAssetPath = getJsonStrField(jsonObj, KEY_GROWTH_EFFECT_ASSET_NAME);
        growUpEffectAssetVersion = jsonObj.GetInt(KEY_GROWTH_EFFECT_ASSET_VERSION, 0);    

        storeId = jsonObj.GetInt(KEY_STORE_ID, 0);
    }

    /// <summary>
    /// Example: {"bgmId":5,"bgmIntr":{"id":7,"lngth":2.5}} gives bgmId 5, introBgmId 7 and
    /// introSecLength 2.5; with no "bgmIntr" only bgmId is set, and with no "bgmId" the result is
    /// null.
    /// </summary>
    private static SoundManager.BgmParam json2BgmParam(
        JSONObject jsonObj,
        string keyBgm,
        string keyBgmIntro,
        string keyBgmIntroId,
        string keyBgmIntroLength)
    {
        if (!jsonObj.HasField(keyBgm))
        {
            return null;
        }

        var param = new SoundManager.BgmParam();

        // -1 is used when the key exists but GetInt cannot read a number from it.
        param.bgmId = jsonObj.GetInt(keyBgm, -1);

        // The intro id and length are read from the nested object, not from the top level.
        if (jsonObj.HasField(keyBgmIntro))
        {
            JSONObject bgmIntroObj = jsonObj.GetField(keyBgmIntro);
            param.introBgmId = bgmIntroObj.GetInt(keyBgmIntroId, -1);
            param.introSecLength = bgmIntroObj.GetFloat(keyBgmIntroLength, 0.0f);
        }

        return param;
    }

    /// <summary>
    /// Returns true without checking anything, so no parsed data is rejected here.
    /// </summary>
    public override bool validateData()
    {
        return true;
    }
}
