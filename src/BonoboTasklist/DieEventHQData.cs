/*
 * Parses a server JSON object into an event's headquarters settings: banner and rule strings,
 * background and music choices, the player's team id, a team list and an optional block of
 * personal ranking data. json2Data reads the scalar fields first. It then builds one
 * DieEventTeamData per team entry and one nested PersonalInfo, each by calling its own json2Data
 * on the matching sub-object. The scalars are reassigned on every non-null call. teamList and
 * personalInfo change only when their keys are present.
 */
using System.Collections;

public class DieEventHQData : AbstractData {

    public static string KEY_PERSONAL_INFO = "psnlInfo";
    public static string KEY_TEAM_LIST = "teamList";

    public string bannerImg = string.Empty;
    public int teamId;
    public PersonalInfo personalInfo;
    public DieEventTeamData[] teamList;
    public string ruleUrl = string.Empty;
    public string ruleUrl2 = string.Empty;
    public int bgmId = 1; // バックを変えずにBGMを変えたい時用
    public string bgAssetName = string.Empty;
    public int bgAssetVer = 1;
    public bool isShowMoveButton = true; // チーム変更ボタンを表示するか

    public override void json2Data(JSONObject jsonObject)
    {
        if (jsonObject == null)
        {
            return;
        }

        this.bannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
        this.ruleUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ruleUrl"));
        this.ruleUrl2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "ruleUrl2"));
        this.bgmId = getJsonIntField(jsonObject, "bgmId");
        this.bgAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bgAssetName"));
        this.bgAssetVer = getJsonIntField(jsonObject, "bgAssetVersion");
        // Any non-zero value shows the button, e.g. 2 gives true and 0 gives false.
        this.isShowMoveButton = getJsonIntField(jsonObject, "showMoveBtn") != 0;

        this.teamId = getJsonIntField(jsonObject, "teamId");

        // The array is sized to the JSON list length, so index i in teamList matches entry i from
        // the server. If the key is absent or its value has no list, teamList keeps whatever it
        // held before.
        if (jsonObject.HasField(KEY_TEAM_LIST))
        {
            ArrayList list = jsonObject.GetField(KEY_TEAM_LIST).list;
            if (list != null)
            {
                this.teamList = new DieEventTeamData[list.Count];

                for (int i = 0; i < list.Count; i++)
                {
                    DieEventTeamData ded = new DieEventTeamData();
                    // A null entry yields a team left at its initial values, because
                    // DieEventTeamData.json2Data returns early on null.
                    ded.json2Data((JSONObject)list[i]);
                    this.teamList[i] = ded;
                }
            }
        }

        // A PersonalInfo is created only when the key exists and GetField gives a non-null object;
        // otherwise personalInfo stays as it was, possibly null.
        if (jsonObject.HasField(KEY_PERSONAL_INFO))
        {
            JSONObject psnlInfo = jsonObject.GetField(KEY_PERSONAL_INFO);
            if (psnlInfo != null)
            {
                this.personalInfo = new PersonalInfo();
                this.personalInfo.json2Data(psnlInfo);
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }

    /// <summary>
    /// Nested record filled from the psnlInfo object. The total is read with the long getter, so it
    /// may exceed int range, while the other numbers use int.
    /// </summary>
    public class PersonalInfo : AbstractData
    {
        public int rank;
        public long totalScore;
        public int nextPoint;
        public int rewardType;
        public string rewardText = string.Empty;

        public override void json2Data(JSONObject jsonObj)
        {
            if (jsonObj == null)
            {
                return;
            }

            this.rank = getJsonIntField(jsonObj, "rank");
            this.totalScore = getJsonLongField(jsonObj, "total");
            this.nextPoint = getJsonIntField(jsonObj, "nxtPt");
            this.rewardType = getJsonIntField(jsonObj, "tp");
            this.rewardText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "txt"));
        }

        public override bool validateData()
        {
            return true;
        }
    }
}
