/*
 * Builds parallel lists of talk lines from the tks object, where each line's fields use keys
 * ending in a 1-based number. Each pass adds exactly one entry to each of the five lists, so the
 * same index in every list describes the same line.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaidTalkData : AbstractData
{
    // ソロ, マルチ, RP 共通
    private const string TALKS = "tks";
    public List<string> talkTextList = new List<string>();
    public List<string> talkImgList = new List<string>();
    public List<string> talkSoundList = new List<string>();
    public List<string> talkSEList = new List<string>();
    public List<int> talkUiTypeList = new List<int>();

    public override void json2Data(JSONObject jsonObject)
    {
        if (jsonObject.HasField(TALKS))
        {
            JSONObject talksObj = jsonObject.GetField(TALKS);
            // The loop has no upper bound and stops at the first number with no talkText key, so
            // numbering must be contiguous. With talkText1, talkText2 and talkText4, only two
            // lines are read.
            for (int count = 1; ; count++)
            {
                if (!talksObj.HasField("talkText" + count))
                {
                    break;
                }

                talkTextList.Add(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(talksObj, "talkText" + count), false));
                talkImgList.Add(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(talksObj, "talkImg" + count), false));
                // soundList takes priority over talkSound, and an empty string is added when
                // neither exists, which keeps talkSoundList aligned with the other lists. The SE
                // keys below follow the same pattern.
                if (talksObj.HasField("soundList" + count))
                {
                    talkSoundList.Add(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(talksObj, "soundList" + count), false));
                }
                else if (talksObj.HasField("talkSound" + count))
                {
                    talkSoundList.Add(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(talksObj, "talkSound" + count), false));
                }
                else
                {
                    talkSoundList.Add(string.Empty);
                }

                if (talksObj.HasField("seList" + count))
                {
                    talkSEList.Add(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(talksObj, "seList" + count), false));
                }
                else if (talksObj.HasField("talkSE" + count))
                {
                    talkSEList.Add(convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(talksObj, "talkSE" + count), false));
                }
                else
                {
                    talkSEList.Add(string.Empty);
                }

                if (talksObj.HasField("uiType" + count))
                {
                    talkUiTypeList.Add(getJsonIntField(talksObj, "uiType" + count, 0));
                }
                else
                {
                    // A line without a uiType key gets type 1.
                    talkUiTypeList.Add(1);
                }
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }

    public virtual void print()
    {
    }
}
