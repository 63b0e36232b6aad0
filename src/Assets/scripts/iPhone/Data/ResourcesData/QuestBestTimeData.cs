/*
 * Reads a quest best-time entry from JSON: an icon name, a header string and a score string, each
 * passed through convertJSONUnicode2UTF8. A non-empty icon name is turned into an asset path.
 * RankIconTexture is not set by this code; Release destroys it and clears the reference.
 */
using System;

/// <summary>
/// クエストベストタイムデータ
/// </summary>
public class QuestBestTimeData : AbstractData
{
    /// <summary>ランクアイコンイメージ</summary>
    public string rankIconImg = string.Empty;
    /// <summary>ヘッダ文字列</summary>
    public string headerString = string.Empty;
    /// <summary>スコア文字列</summary>
    public string scoreString = string.Empty;

    /// <summary>ランクアイコンイメージキー</summary>
    private const string RANK_ICON_IMG = "hicn";
    /// <summary>スコア文字列キー</summary>
    private const string SCORE_STRING = "scrstr";
    /// <summary>ヘッダ文字列キー</summary>
    private const string HEADER_STRING = "hstr";
    /// <summary>ランクアイコンテクスチャ</summary>
    public UnityEngine.Texture2D RankIconTexture = null;

    public override void json2Data(JSONObject jsonObj)
    {
        rankIconImg = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, RANK_ICON_IMG));
        if (!String.IsNullOrEmpty(rankIconImg))
        {
            // Example: an icon name "gold" becomes "event/grade/gold.png"; an empty name stays
            // empty, so no path is built.
            rankIconImg = "event/grade/" + rankIconImg + ".png";
        }
        headerString = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, HEADER_STRING));
        scoreString = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, SCORE_STRING));
    }

    public void Release()
    {
        Utils.DestroyTexture(ref RankIconTexture);
        // Makes sure the field reads null afterwards, whatever DestroyTexture leaves in the
        // reference.
        RankIconTexture = null;
    }

    public override bool validateData()
    {
        return true;
    }
}
