/*
 * Parses one contest entry: button image, vote count, id, title, header image, comment,
 * detail-page asset, optional BGM settings and an optional card list. json2Data reads every field
 * first and then calls SetupPath. SetupPath turns the bare names into resource paths and prefixes
 * the asset name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvolFestivalData : AbstractData
{
    private static readonly string KEY_IMG = "img";
    private static readonly string KEY_COUNT = "vCnt";
    private static readonly string FORMAT_IMG_PATH = "gacha/button/{0}.png";

    private static readonly string KEY_ID = "id";
    private static readonly string KEY_TITLE = "title";
    private static readonly string KEY_COMMENT = "comment";
    private static readonly string KEY_ASSET_NAME = "detailPgAsst";
    private static readonly string KEY_ASSET_VER = "detailPgAsstVer";
    
    private static readonly string KEY_CARDS = "cards";

    // BGMID
    private static readonly string KEY_BG_ID = "bgmId";

    // BGMイントロ
    private static readonly string KEY_BGM_INTR = "bgmIntr";
     
    // ID
    private static readonly string KEY_BGM_INTR_ID = "id";
     
    // LENGTH
    private static readonly string KEY_BGM_INTR_LENGTH = "length";

    // ヘッダー画像
    private static readonly string KEY_HEADER_IMG = "headerImg";

    private static readonly string FORMAT_HEADERIMG_PATH = "contest/{0}.png";

    public string imgPath = string.Empty;

    public int voteCount;

    public int id;

    public string title;

    public string comment = string.Empty;

    public string assetName = string.Empty;

    public int assetVer = 1;

    public List<CardData> cardList;

    // BGM情報を格納するクラス
    private SoundManager.BgmParam m_bgmParam;

    // ヘッダー画像のパス
    public string headerPath = string.Empty; 

    /// <summary>
    /// Returns null until a parse sees "bgmId", so callers must handle a missing BGM.
    /// </summary>
    public SoundManager.BgmParam BGMParam
    {
        get
        {
            return m_bgmParam;
        }
    }


    public override void json2Data(JSONObject jsonObj)
    {
        // A null object leaves all fields as they were.
        if (jsonObj == null)
        {
            return;
        }

        imgPath = convertJSONUnicode2UTF8WithoutEncoding(jsonObj.GetString(KEY_IMG, string.Empty), false);
        voteCount = jsonObj.GetInt(KEY_COUNT, 0);

        id = jsonObj.GetInt(KEY_ID, 0);
        title = convertJSONUnicode2UTF8WithoutEncoding(jsonObj.GetString(KEY_TITLE, string.Empty), false);
        headerPath = convertJSONUnicode2UTF8WithoutEncoding(jsonObj.GetString(KEY_HEADER_IMG, string.Empty), false);
        comment = convertJSONUnicode2UTF8WithoutEncoding(jsonObj.GetString(KEY_COMMENT, string.Empty), false);
        assetName = jsonObj.GetString(KEY_ASSET_NAME, string.Empty);
        // A missing asset version gives 1, matching the field's initializer.
        assetVer = jsonObj.GetInt(KEY_ASSET_VER, 1);

        // BGMID
        if (jsonObj.HasField(KEY_BG_ID))
        {
            // BGM settings exist only when "bgmId" is present, so a "bgmIntr" block without it is
            // ignored. When "bgmIntr" is absent, the intro values keep whatever a new BgmParam
            // holds.
            m_bgmParam = new SoundManager.BgmParam();

            m_bgmParam.bgmId = jsonObj.GetInt(KEY_BG_ID, -1);

            if (jsonObj.HasField(KEY_BGM_INTR))
            {
                JSONObject xObj = jsonObj.GetField(KEY_BGM_INTR);
                m_bgmParam.introBgmId = xObj.GetInt(KEY_BGM_INTR_ID, -1);
                m_bgmParam.introSecLength = xObj.GetFloat(KEY_BGM_INTR_LENGTH, 0f);
            }
        }

        // cardList is created only when "cards" exists, so it can be null; if that field holds no
        // array, the list stays empty.
        if (jsonObj.HasField(KEY_CARDS))
        {
            cardList = new List<CardData>();

            ArrayList jsonArray = jsonObj.GetField(KEY_CARDS).list;
            if (jsonArray != null)
            {
                for (int i = 0, length = jsonArray.Count; i < length; i++)
                {
                    CardData card = new CardData();
                    card.json2CardData((JSONObject)jsonArray[i], false);
                    cardList.Add(card);
                }
            }
        }

        // Must follow the reads above, since SetupPath rewrites imgPath, assetName and headerPath
        // in place.
        SetupPath();
    }
    
    /// <summary>
    /// パス構築.
    /// パスの文字列を取得しそのままファイルネーム文字列として扱っていたものに対する接頭辞付加.
    /// 相対パスの更新もここで行う.
    /// </summary>
    private void SetupPath()
    {
        // Each step rewrites its field, so SetupPath must run exactly once per parse. For example,
        // img "b1" becomes "gacha/button/b1.png", asset "x" becomes "voevm_x" and header "h"
        // becomes "contest/h.png". Empty values stay empty.
        if (!string.IsNullOrEmpty(imgPath))
        {
            imgPath = string.Format(FORMAT_IMG_PATH, imgPath);
        }

        if (!string.IsNullOrEmpty(assetName))
        {
            assetName = "voevm_" + assetName;
        }

        if (!string.IsNullOrEmpty(headerPath))
        {
            headerPath = string.Format(FORMAT_HEADERIMG_PATH, headerPath);
        }
    }
    
    public override bool validateData()
    {
        return true;
    }
}
