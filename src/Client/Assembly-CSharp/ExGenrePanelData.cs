/*
 * Parses the list of generic genre panels from the "evGnrQzInf" array, turning each element into
 * an ExGenrePanel with an id, a texture path and display text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 汎用ジャンルパネルデータクラス
/// </summary>
public class ExGenrePanelData : AbstractData
{
    private static readonly string KEY_EX_GENRE_PANEL_LIST = "evGnrQzInf";
    private static readonly string KEY_EX_GENRE_PANEL_ID = "gId";
    private static readonly string KEY_EX_GENRE_PANEL_PATH = "gImg";
    private static readonly string KEY_EX_GENRE_PANEL_TEXT = "gStr";
    /// <summary>
    /// 汎用ジャンルパネル情報
    /// </summary>
    public List<ExGenrePanel> exGenrePanelInfoList;

    /// <summary>
    /// 汎用ジャンルパネル情報
    /// </summary>
    [System.Serializable]
    public class ExGenrePanel
    {
        /// <summary>
        /// These fields are set only by the constructor and exposed through getters, so a panel
        /// never changes after it is created.
        /// </summary>
        private int m_genreId;
        private string m_dlTexturePath;
        private string m_dispGenretext;

        public ExGenrePanel(int _id, string _path, string _text)
        {
            this.m_genreId = _id;
            this.m_dlTexturePath = _path;
            this.m_dispGenretext = _text;
        }

        public int GenreId
        {
            get
            {
                return this.m_genreId;
            }
        }

        public string TexturePath
        {
            get
            {
                return this.m_dlTexturePath;
            }
        }

        public string GenreText
        {
            get
            {
                return this.m_dispGenretext;
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }

    public override void json2Data(JSONObject jsonObject)
    {
        // Without the array key the list is left untouched, which means it is null on a new
        // object.
        if (!jsonObject.HasField(KEY_EX_GENRE_PANEL_LIST))
        {
            return;
        }
        // A fresh list replaces any earlier one, so panels do not accumulate across calls.
        this.exGenrePanelInfoList = new List<ExGenrePanel>();
        var array = jsonObject.GetField(KEY_EX_GENRE_PANEL_LIST).list;
        foreach (JSONObject _obj in array)
        {
            // A missing gId falls back to 6. A missing gStr falls back to the text GameString
            // returns for "GENRE_EVENT", which then goes through the same conversion. The image
            // name is kept without a path prefix.
            int _genreId = _obj.GetInt(KEY_EX_GENRE_PANEL_ID, 6);
            string _genrePath = convertJSONUnicode2UTF8WithoutEncoding(_obj.GetString(KEY_EX_GENRE_PANEL_PATH, string.Empty), false);
            string _genreText = convertJSONUnicode2UTF8WithoutEncoding(_obj.GetString(KEY_EX_GENRE_PANEL_TEXT, GameString.GetString("GENRE_EVENT")), false);
            this.exGenrePanelInfoList.Add(new ExGenrePanel(_genreId, _genrePath, _genreText));
        }
    }
}
