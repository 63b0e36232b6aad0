/*
 * Parses a battle-ship quest screen's banner, character message, rule link and title, first-time
 * flag, selected skill id and skill list from a server JSON object. It then turns the banner name
 * into a full image path. The two lookup methods search skillDataList, which is only created in
 * json2Data, so they must be called after parsing. jsonObj must be non-null, since HasField is
 * called on it directly.
 */
using System.Collections.Generic;

public class BattleShipData : AbstractData
{
    const string BANNEWR_IMAGE_PATH = "questResultBanner";
    const string CHARA_MESSAGE      = "charaMsg";
    const string ISF_IRST           = "isFirst";
    const string RULE_URL           = "ruleUrl";
    const string RULE_TITLE         = "ruleTitle";
    const string SELECTED_SKILL_ID  = "currentSkillId";
    const string SKILL_LIST         = "skills";
    public string bannerImagePath = string.Empty;
    public string charaMessage = string.Empty;
    public string ruleUrl = string.Empty;
    public string ruleTitle = string.Empty;
    public int isFirst = 0;
    public int selectedSkillId = -1;
    public List<BattleShipSkillData> skillDataList;
    
    public override void json2Data(JSONObject jsonObj)
    {
        bannerImagePath = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, BANNEWR_IMAGE_PATH));
        charaMessage = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, CHARA_MESSAGE));
        ruleUrl = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, RULE_URL));
        ruleTitle = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, RULE_TITLE));
        // isFirst is kept as an int flag instead of a bool.
        isFirst = getJsonIntField(jsonObj, ISF_IRST, 0);
        // The parsed value replaces the -1 initial value. The lookups treat any negative id as no
        // selection.
        selectedSkillId = getJsonIntField(jsonObj, SELECTED_SKILL_ID, 0);

        // The list is rebuilt on each call, so a repeated parse replaces the old skills instead of
        // appending to them.
        skillDataList = new List<BattleShipSkillData>();

        if (jsonObj.HasField(SKILL_LIST))
        {
            JSONObject field = jsonObj.GetField(SKILL_LIST);
            // Each element is cast to JSONObject and parsed by BattleShipSkillData, keeping server
            // order.
            foreach (object obj in field.list)
            {
                BattleShipSkillData skilData = new BattleShipSkillData();
                skilData.json2Data((JSONObject)obj);

                skillDataList.Add(skilData);
            }
        }
        // Runs once per parse because it prefixes the current value, e.g. "bn01" becomes
        // "event/questListTop/bn01.png".
        completeImagePath();
    }

    void completeImagePath()
    {
        bannerImagePath = "event/questListTop/" + bannerImagePath + ".png";
    }

    public BattleShipSkillData GetCurrentSelectSkillData()
    {
        // A negative selection returns null without searching.
        if (selectedSkillId < 0)
            return null;

        // Linear search; if ids repeat, the first matching skill wins.
        foreach (BattleShipSkillData data in this.skillDataList)
        {
            if (data.skillId == selectedSkillId)
                return data;
        }
        return null;
    }

    /// <summary>
    /// Same search as GetCurrentSelectSkillData, but for an explicit id; negative ids return null.
    /// </summary>
    public BattleShipSkillData GetSkillData(int skillId)
    {
        if (skillId < 0)
            return null;

        foreach (BattleShipSkillData data in this.skillDataList)
        {
            if (data.skillId == skillId)
                return data;
        }
        return null;
    }

    public override bool validateData()
    {
        return true;
    }
}
