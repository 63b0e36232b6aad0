/*
 * Parses one area-event entry from a server JSON object into several groups of data. Icon, plug
 * and pilot image names become paths under event/areaEvent. It also reads a UI asset name and
 * version, a pilot message, a color type, level and experience numbers, a comma-separated list of
 * leader card ids, a skill list and a selected skill id. The skill getters search eveSkillDatas by
 * eveCurrentSelectdSKillID, and RefreshCurrentSkill changes that id before searching. Release
 * frees textureImage, which json2Data does not touch. EVEEventAreaData builds one instance per
 * element of its eve list.
 */
using System.Collections.Generic;
using UnityEngine;

public class EVELCLItemData : AbstractData
{
    public enum EVEColorType
    {
        //strings will not be saved to the client locally, only int values will be saved
        EveColorTypeRed = 1,
        EveColorTypePink = 2,
        EveColorTypeYellow = 3,
    }

    public const string EVE_KEY = "eve";
    public const string EVELCLITEM_ICON_L_PATH = "lImg";
    public const string EVELCLITEM_ICON_M_PATH = "mImg";
    public const string EVELCLITEM_ICON_S_PATH = "sImg";
    public const string EVELCLITEM_UI_ASSET_NAME = "dtlAst";
    public const string EVELCLITEM_UI_ASSET_VER = "dtlAstVer";
    public const string EVELCLITEM_PLUG_IMG = "plugImg";
    public const string EVELCLITEM_PILOT_IMG = "pilotImg";
    public const string EVELCLITEM_PILOT_MSG = "pilotMsg";
    public const string EVELCLITEM_COLOR = "bgClrType";
    public const string EVELCLITEM_LEADER_CARD_IDS = "leaderCardIds";

    public const string EVELCLITEM_ID = "id";
    public const string EVELCLITEM_LV = "lv";
    public const string EVELCLITEM_CURRENT_EXP = "exp";
    public const string EVELCLITEM_NEXT_LV_EXP = "nextLvExp";
    public const string EVELCLITEM_CURRENT_SKILL = "currentSkillId";
    public const string EVELCLITEM_SKILL = "skills";

    public int eveAssetsVer = 0;
    public string eveIconPathL = string.Empty;
    public string eveIconPathM = string.Empty;
    public string eveIconPathS = string.Empty;
    public string eveAssets = string.Empty;
    public string plugImg = string.Empty;
    public string pilotImg = string.Empty;
    public string pilotMsg = string.Empty;
    public EVEColorType eveColor = EVEColorType.EveColorTypeYellow;
    public List<int> supportLeaderCardIDs = new List<int>();
    public List<EVELCLItemSkillData> eveSkillDatas = new List<EVELCLItemSkillData>();

    public int eveID = 0;
    public int eveLV = 0;
    public int eveCurrentExp = 0; //現在の経験値
    public int eveNextLvExp = 0; //次のレベルに必要な経験値
    public int eveCurrentSelectdSKillID = 0; //現在のスキルID
    public Texture2D textureImage = null;

    /// <summary>
    /// Frees the texture through Utils.DestroyTexture, then clears the reference so later code sees
    /// null.
    /// </summary>
    public void Release()
    {
        Utils.DestroyTexture(ref textureImage);
        textureImage = null;
    }
        
    public override void json2Data(JSONObject jsonObj)
    {
        // Each image name passes through AutoCompleteFilePrefix, so a missing name stays empty
        // instead of becoming a bare folder path.
        this.eveIconPathL = AutoCompleteFilePrefix(convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_ICON_L_PATH)));
        this.eveIconPathM = AutoCompleteFilePrefix(convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_ICON_M_PATH)));
        this.eveIconPathS = AutoCompleteFilePrefix(convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_ICON_S_PATH)));
        this.eveAssets = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_UI_ASSET_NAME));
        this.eveAssetsVer = getJsonIntField(jsonObj, EVELCLITEM_UI_ASSET_VER);
        this.plugImg = AutoCompleteFilePrefix(convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_PLUG_IMG)));
        this.pilotImg = AutoCompleteFilePrefix(convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_PILOT_IMG)));
        this.pilotMsg = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_PILOT_MSG));
        // The cast does no range check, so a value outside 1–3 is stored as an unnamed
        // EVEColorType value.
        this.eveColor = (EVEColorType)getJsonIntField(jsonObj, EVELCLITEM_COLOR);
        this.eveCurrentExp = getJsonIntField(jsonObj, EVELCLITEM_CURRENT_EXP);
        this.eveNextLvExp = getJsonIntField(jsonObj, EVELCLITEM_NEXT_LV_EXP);

        string leaderCardIDStr = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_LEADER_CARD_IDS)) ;
        // Pieces are parsed in order and empty ones are skipped, e.g. "1001,,1002" adds 1001 and
        // 1002. A non-numeric piece makes int.Parse throw FormatException.
        string[] outputStrings = leaderCardIDStr.Split(new[] { ',' });
        if (outputStrings != null && outputStrings.Length > 0)
        {
            foreach (string leaderCardID in outputStrings)
            {
                if (string.IsNullOrEmpty(leaderCardID))
                {
                    continue;
                }
                // IDs are appended to the existing list, so a second json2Data call adds to the
                // ids from the first.
                this.supportLeaderCardIDs.Add(int.Parse(leaderCardID));
            }
        }

        this.eveID = getJsonIntField(jsonObj, EVELCLITEM_ID);
        this.eveLV = getJsonIntField(jsonObj, EVELCLITEM_LV);
        this.eveCurrentSelectdSKillID = getJsonIntField(jsonObj, EVELCLITEM_CURRENT_SKILL);

        // The skill list is read without HasField. When GetField gives null, nothing is added;
        // otherwise each element is cast to JSONObject and appended to eveSkillDatas.
        JSONObject skillObj = jsonObj.GetField(EVELCLITEM_SKILL);
        if (skillObj != null)
        {
            foreach (JSONObject dataObj in skillObj.list)
            {
                EVELCLItemSkillData skillData = new EVELCLItemSkillData();
                skillData.json2Data(dataObj);
                eveSkillDatas.Add(skillData);
            }
        }
    }

    //現在選択してるスキル情報を取得
    public EVELCLItemSkillData GetCurrentSkill()
    {
        // Returns the first skill whose id equals the stored selection, or null when none matches,
        // as with an empty list.
        foreach(EVELCLItemSkillData skillData in this.eveSkillDatas)
        {
            if (this.eveCurrentSelectdSKillID == skillData.skillId)
            {
                return skillData;
            } 
        }
        return null;
    }

    //現在選択してるスキル情報を更新
    public EVELCLItemSkillData RefreshCurrentSkill(int skillID)
    {
        // The new id is stored even when no skill matches. The method then returns null, and later
        // GetCurrentSkill calls use the new id.
        this.eveCurrentSelectdSKillID = skillID;
        return GetCurrentSkill();
    }

    //現在選択してるスキルを取得
    public int GetCurrentSelectedSkillId()
    {
        return this.eveCurrentSelectdSKillID;
    }

    //アセット名から画像へのパスを推測する
    public string AutoCompleteFilePrefix(string fileName)
    {
        // A null or empty name gives an empty string; otherwise, e.g., "ic01" becomes
        // "event/areaEvent/ic01.png".
        string outputPath = string.Empty;
        if (!string.IsNullOrEmpty(fileName))
        {
            outputPath = "event/areaEvent/" + fileName + ".png";
        }
        return outputPath;
    }

    //EVE LEDER CARD用の画像へのパス
    public string GetQuestLCLImagePath()
    {
        // Returns the medium icon path, already prefixed during json2Data.
        return eveIconPathM;
    }

    //LEDER CARD LIST用
    public List<string> GetLCLListImagePathList()
    {
        // Always three entries in fixed order: large icon, plug image, pilot image. Any of them
        // may be an empty string.
        List<string> outputList = new List<string>();
        outputList.Add(eveIconPathL);
        outputList.Add(plugImg);
        outputList.Add(pilotImg);
        return outputList;
    }

    public string GetAssetPathList()
    {
        // Returns the single UI asset name as parsed, without any path prefix.
        return eveAssets;
    }

    public override bool validateData()
    {
        return true;
    }
}
