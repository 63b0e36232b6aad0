using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エリアデータ.
/// </summary>
public class AreaData : AbstractData
{
    /// <summary>
    /// エリア背景画像のパス.
    /// </summary>
    public const string BG_AREA_PATH = "area";

    /// <summary>
    /// イベントエリアタイプ (Consts.EVENT_AREA_TYPE と同じ並び).
    /// </summary>
    public enum AREA_EVENT_TYPE
    {
        NONE,
        CMG,
        DIE,
        KONY,
        EVE,
        SACRED_WOLRD,
        KILL_REWARD,
        UHG,
        ESTERELLA,
        QUIZ_POINT,
        MARELESS_REVERIE,
    }

    /// <summary>
    /// ステージタイプ.
    /// </summary>
    public enum STAGE_TYPE
    {
        NORMAL = 0,
        EX,
    }

    /// <summary>
    /// BGM.
    /// </summary>
    public class BGM
    {
        public int bgmId = 1;
        public int bgmIntroId = -1;
        public float bgmIntroLength = 0;
    }

    public int id;
    public int worldId;
    public string name = string.Empty;
    /// <summary>引継ぎもとのエリアID.</summary>
    public int prevArea;
    /// <summary>報酬カードID.</summary>
    public int cardId;
    /// <summary>報酬クリスタル個数.</summary>
    public int crystal;
    /// <summary>ステータス (Consts.PROGRESS).</summary>
    public int state;
    /// <summary>画像名.</summary>
    public string imgName = string.Empty;
    public string iconImg = string.Empty;
    public string iconAssetName = string.Empty;
    public int iconAssetVer;

    public float x;
    public float y;
    //ギルド終点座標.
    public float guildX;
    public float guildY;
    //調査ミッション座標
    public float missionX;
    public float missionY;
    /// <summary>ホームで表示するカード用の座標.</summary>
    public float recollectionX = 100f;
    public float recollectionY = 100f;

    public BGM bgm = new BGM();
    public int bgmVer = 1;
    public bool effEnable;

    public bool hasEasyMode;
    public bool hasHardMode;
    public bool hasExtraMode;

    /// <summary>イベントエリアタイプ.</summary>
    public int eventAreaType;
    public string bgAssetName = string.Empty;
    public int bgAssetVer;

    // エリアに入った時のトーク
    public bool playTalkScriptFlg;
    public string talkText = string.Empty;
    public string talkImg = string.Empty;
    public string talkSE = string.Empty;
    public string talkSound = string.Empty;
    public int talkUiType;

    /// <summary>ギルドマスターの画像.</summary>
    public string guildMasterImg = string.Empty;
    public string guildMasterBgImg = string.Empty;
    /// <summary>クエストクリア時の追加報酬表示文.</summary>
    public string clearRewardMsg1 = string.Empty;
    public string clearRewardMsg2 = string.Empty;

    /// <summary>報酬のカードデータ.</summary>
    public CardData rewardCard;
    public CardData rewardCardEasy;
    public CardData rewardCardHard;

    public DieEventAreaData dieEventData;
    public KonyEventAreaData konyEventData;
    public EVEEventAreaData eveEventData;
    public SacredWorldEventAreaData sacredWorldEventData;
    public UHGEventAreaData uhgEventData;
    public EsterellaEventAreaData esterellaEventData;
    public MarelessReverieEventAreaData marelessReverieEventData;

    private Texture2D m_texture;
    private string m_talkBackImgName = string.Empty;
    private Texture2D m_talkBackTexture;

    public override void json2Data(JSONObject jsonObject)
    {
        id = getJsonIntField(jsonObject, "id", 0);
        worldId = getJsonIntField(jsonObject, "worldId", 0);
        name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
        prevArea = getJsonIntField(jsonObject, "prevArea", 0);
        cardId = getJsonIntField(jsonObject, "cardId", 0);
        crystal = getJsonIntField(jsonObject, "crystal", 0);
        state = getJsonIntField(jsonObject, "state", 0);
        imgName = getJsonStrField(jsonObject, "imgName");
        iconImg = getJsonStrField(jsonObject, "iconImg");
        iconAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "iconAssetName"));
        iconAssetVer = getJsonIntField(jsonObject, "iconAssetVer", 0);
        x = getJsonFloatField(jsonObject, "x", 0);
        y = getJsonFloatField(jsonObject, "y", 0);
        guildX = getJsonFloatField(jsonObject, "guildX", 0);
        guildY = getJsonFloatField(jsonObject, "guildY", 0);
        missionX = getJsonFloatField(jsonObject, "missionX", 0);
        missionY = getJsonFloatField(jsonObject, "missionY", 0);
        recollectionX = getJsonFloatField(jsonObject, "recollectionX", 100f);
        recollectionY = getJsonFloatField(jsonObject, "recollectionY", 100f);

        bgm.bgmId = getJsonIntField(jsonObject, "bgmId", 1);
        if (jsonObject.HasField("bgmIntr"))
        {
            JSONObject bgmIntrJson = jsonObject.GetField("bgmIntr");
            bgm.bgmIntroId = getJsonIntField(bgmIntrJson, "id", -1);
            bgm.bgmIntroLength = getJsonFloatField(bgmIntrJson, "lngth", 0);
        }
        bgmVer = getJsonIntField(jsonObject, "bgmVer", 1);
        effEnable = getJsonBoolField(jsonObject, "effEnable", false);

        hasEasyMode = getJsonBoolField(jsonObject, "hasEasyMode", false);
        hasHardMode = getJsonBoolField(jsonObject, "hasHardMode", false);
        hasExtraMode = getJsonBoolField(jsonObject, "hasExtraMode", false);

        eventAreaType = getJsonIntField(jsonObject, "evArType", 0);
        bgAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bgAssetName"));
        bgAssetVer = getJsonIntField(jsonObject, "bgAssetVer", 0);

        playTalkScriptFlg = getJsonBoolField(jsonObject, "playTalkScriptFlg", false);
        talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkText"), true);
        talkImg = getJsonStrField(jsonObject, "talkImg");
        talkSE = getJsonStrField(jsonObject, "talkSE");
        talkSound = getJsonStrField(jsonObject, "talkSound");
        talkUiType = getJsonIntField(jsonObject, "talkUiType", 0);

        guildMasterImg = getJsonStrField(jsonObject, "guildMasterImg");
        guildMasterBgImg = getJsonStrField(jsonObject, "guildMasterBgImg");
        clearRewardMsg1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "clearRewardMsg1"));
        clearRewardMsg2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "clearRewardMsg2"));

        rewardCard = json2Card(jsonObject, "rewardCard");
        rewardCardEasy = json2Card(jsonObject, "rewardCardEasy");
        rewardCardHard = json2Card(jsonObject, "rewardCardHard");

        json2EventData(jsonObject);
    }

    /// <summary>
    /// 上書き情報 (来たものだけを上書きする)
    /// </summary>
    public void json2DataOverride(JSONObject jsonObject)
    {
        if (jsonObject == null)
        {
            return;
        }
        if (jsonObject.HasField("state"))
        {
            state = getJsonIntField(jsonObject, "state", 0);
        }
        if (jsonObject.HasField("playTalkScriptFlg"))
        {
            playTalkScriptFlg = getJsonBoolField(jsonObject, "playTalkScriptFlg", false);
        }
        json2EventData(jsonObject);
    }

    void json2EventData(JSONObject jsonObject)
    {
        if (jsonObject.HasField("dieEvent"))
        {
            dieEventData = new DieEventAreaData();
            dieEventData.json2Data(jsonObject.GetField("dieEvent"));
        }
        if (jsonObject.HasField("konyEvent"))
        {
            konyEventData = new KonyEventAreaData();
            konyEventData.json2Data(jsonObject.GetField("konyEvent"));
        }
        if (jsonObject.HasField("eveEvent"))
        {
            eveEventData = new EVEEventAreaData();
            eveEventData.json2Data(jsonObject.GetField("eveEvent"));
        }
        if (jsonObject.HasField("sacredWorldEvent"))
        {
            sacredWorldEventData = new SacredWorldEventAreaData();
            sacredWorldEventData.json2Data(jsonObject.GetField("sacredWorldEvent"));
        }
        if (jsonObject.HasField("uhgEvent"))
        {
            uhgEventData = new UHGEventAreaData();
            uhgEventData.json2Data(jsonObject.GetField("uhgEvent"));
        }
        if (jsonObject.HasField("esterellaEvent"))
        {
            esterellaEventData = new EsterellaEventAreaData();
            esterellaEventData.json2Data(jsonObject.GetField("esterellaEvent"));
        }
        if (jsonObject.HasField("marelessReverieEvent"))
        {
            marelessReverieEventData = new MarelessReverieEventAreaData();
            marelessReverieEventData.json2Data(jsonObject.GetField("marelessReverieEvent"));
        }
    }

    CardData json2Card(JSONObject jsonObject, string name)
    {
        if (!jsonObject.HasField(name))
        {
            return null;
        }
        CardData card = new CardData();
        card.json2CardDataWithId(jsonObject.GetField(name));
        return card;
    }

    public bool IsEventArea()
    {
        return eventAreaType != (int)AREA_EVENT_TYPE.NONE;
    }

    /// <summary>
    /// 遊べる難易度 (通常は常にある).
    /// </summary>
    public List<DifficultyMode> GetAvailableModes()
    {
        List<DifficultyMode> modes = new List<DifficultyMode>();
        modes.Add(DifficultyMode.Normal);
        if (hasEasyMode)
        {
            modes.Add(DifficultyMode.Easy);
        }
        if (hasHardMode)
        {
            modes.Add(DifficultyMode.Hard);
        }
        if (hasExtraMode)
        {
            modes.Add(DifficultyMode.Extra);
        }
        return modes;
    }

    public CardData GetRewardCard(DifficultyMode mode)
    {
        switch (mode)
        {
        case DifficultyMode.Easy:
            return rewardCardEasy;
        case DifficultyMode.Hard:
        case DifficultyMode.Extra:
            return rewardCardHard;
        }
        return rewardCard;
    }

    public AreaData Clone()
    {
        return (AreaData)MemberwiseClone();
    }

    public Texture2D getTexture()
    {
        return m_texture;
    }

    public void setTexture(Texture2D texture)
    {
        m_texture = texture;
    }

    public void DestroyTexture(bool isTalkBack)
    {
        if (m_texture != null)
        {
            Object.Destroy(m_texture);
            m_texture = null;
        }
        if (isTalkBack)
        {
            DestroyTalkBackTexture();
        }
    }

    /// <summary>
    /// トーク背景の画像名 (無い場合はエリア画像).
    /// </summary>
    public string GetTalkBackImgName(bool isFullPath)
    {
        string imgName = string.IsNullOrEmpty(m_talkBackImgName) ? this.imgName : m_talkBackImgName;
        return isFullPath ? BG_AREA_PATH + "/" + imgName : imgName;
    }

    public void SetTalkBackImgName(string imgName)
    {
        m_talkBackImgName = imgName;
    }

    public Texture2D GetTalkBackTexture()
    {
        return m_talkBackTexture;
    }

    public void SetTalkBackTexture(Texture2D texture)
    {
        m_talkBackTexture = texture;
    }

    public void DestroyTalkBackTexture()
    {
        if (m_talkBackTexture != null)
        {
            Object.Destroy(m_talkBackTexture);
            m_talkBackTexture = null;
        }
    }

    public override bool validateData()
    {
        return id > 0;
    }
}
