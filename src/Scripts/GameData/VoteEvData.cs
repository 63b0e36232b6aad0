/*
 * Turns one JSON object about a vote contest into a tree of objects. VoteEvData.json2Data reads
 * its own scalar fields, then builds a ContestInfo from 'contestInfo' and one VoteInfo per element
 * of 'rankingArray'. ContestInfo builds a TalkData from 'tks', and each VoteInfo builds EntryInfo
 * items from 'charaDataArray' and RankingInfo items from 'voteArray', so parsing flows top-down
 * through nested json2Data calls. Optional child objects stay null when their key is absent, and
 * lists stay empty. Every validateData here returns true without checking any field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 投票～結果報告ｲﾍﾞﾝﾄﾃﾞｰﾀ.
/// </summary>
public class VoteEvData : AbstractData
{
    /// <summary>
    /// コンテスト情報.
    /// </summary>
    public ContestInfo contestInfo;

    /// <summary>
    /// 結果ジャッジポイント数.
    /// </summary>
    public int eventPoint;

    /// <summary>
    /// 結果ジャッジポイントアイコン画像.
    /// </summary>
    public string eventPointIconImg;

    /// <summary>
    /// 結果ジャッジポイント単位画像.
    /// </summary>
    public string eventPointUnit;

    /// <summary>
    /// コンテスト状態.
    /// </summary>
    public int contestStatus;

    /// <summary>
    /// 初見フラグ.
    /// </summary>
    public bool firstViewFlg;

    /// <summary>
    /// 投票キャラＩＤ.
    /// </summary>
    public int voteCharaId;

    /// <summary>
    /// 正解キャラＩＤ.
    /// </summary>
    public int ansCharaId;

    /// <summary>
    /// 正解フラグ.
    /// </summary>
    public bool correctFlg;

    /// <summary>
    /// 報酬受け取りフラグ.
    /// </summary>
    public bool presentGetFlg;

    /// <summary>
    /// 結果ファーストビュー.
    /// </summary>
    public string rsltFirstAsset;

    /// <summary>
    /// 結果ファーストビュー - バージョン.
    /// </summary>
    public int rsltFirstAssetVer;

    /// <summary>
    /// 結果正解発表画像.
    /// </summary>
    public string rsltAnsImg;

    /// <summary>
    /// 部門エントリー情報.
    /// </summary>
    public List<VoteInfo> voteInfoList = new List<VoteInfo>();

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public VoteEvData()
    {
    }

    /// <summary>
    /// JSON→データ変換(基本).
    /// </summary>
    /// <param name="jsonObject">JSONObject.</param>
    public override void json2Data(JSONObject jsonObject)
    {
        // Integer and boolean scalars fall back to the given default (0 or false) when a key is
        // missing, so absent data looks the same as a real zero or false.
        this.eventPoint = getJsonIntField(jsonObject, "eventPoint", 0);
        this.eventPointIconImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "eventPointIconImg"));
        this.eventPointUnit = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "eventPointUnit"));
        this.contestStatus = getJsonIntField(jsonObject, "contestStatus", 0);
        this.firstViewFlg = getJsonBoolField(jsonObject, "firstViewFlg", false);
        // These fields use JSONObject's own getters with explicit defaults and cast the result to
        // int or bool. The string getters default to string.Empty before the Unicode conversion.
        this.voteCharaId = (int)jsonObject.GetInt("voteCharaId", 0);
        this.ansCharaId = (int)jsonObject.GetInt("ansCharaId", 0);
        this.correctFlg = (bool)jsonObject.GetBool("correctFlg", false);
        this.presentGetFlg = (bool)jsonObject.GetBool("presentGetFlg", false);
        this.rsltFirstAsset = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("rsltFirstAsset", string.Empty));
        this.rsltFirstAssetVer = (int)jsonObject.GetInt("rsltFirstAssetVer", 0);
        this.rsltAnsImg = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("rsltAnsImg", string.Empty));

        // ｺﾝﾃｽﾄ情報.
        if (jsonObject.HasField("contestInfo") == true)
        {
            // Created only when the key is present. Otherwise contestInfo keeps its previous
            // value, which is null on a fresh instance, so readers must null-check it.
            contestInfo = new ContestInfo();
            contestInfo.json2Data(jsonObject.GetField("contestInfo"));
        }

        // エントリー一覧情報
        if (jsonObject.HasField("rankingArray") == true)
        {
            // Each array element is cast to JSONObject and parsed into a new VoteInfo, so a
            // non-object element throws InvalidCastException. Items are appended to voteInfoList,
            // which is never cleared here. Parsing the same JSON twice into one instance therefore
            // leaves each department in the list twice.
            ArrayList list = jsonObject.GetField("rankingArray").list;
            for (int i = 0; i < list.Count; i++)
            {
                var item = new VoteInfo();
                item.json2Data((JSONObject)list[i]);
                this.voteInfoList.Add(item);
            }
        }
    }

    /// <summary>
    /// 情報をﾊﾟｰｽ.
    /// </summary>
    /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
    public override bool validateData()
    {
        // Always accepts the data. The nested classes below do the same, so no parsed value is
        // range-checked anywhere in this class.
        return true;
    }

    /// <summary>
    /// コンテスト情報.
    /// </summary>
    public class ContestInfo : AbstractData
    {
        /// <summary>
        /// コンテストＩＤ.
        /// </summary>
        public int id;

        /// <summary>
        /// コンテスト名称.
        /// </summary>
        public string title;

        /// <summary>
        /// コンテスト名画像.
        /// </summary>
        public string titleImg;

        /// <summary>
        /// MC画像.
        /// </summary>
        public string mcImg;

        /// <summary>
        /// MCコメント.
        /// </summary>
        public string mcComment;

        /// <summary>
        /// 終了時間.
        /// </summary>
        public string endTimeStr;

        /// <summary>
        /// 応募期限(data型).
        /// </summary>
        public string limitTimeStr;

        /// <summary>
        /// 報酬表示用URL.
        /// </summary>
        public string rewardAndRuleUrl;
        
        /// <summary>
        /// Background music id from 'bgmId', or 0 when the key is missing.
        /// </summary>
        public int bgmId;
        /// <summary>
        /// Name and version come from the 'bgAsset' and 'bgAssetVersion' keys, not from keys
        /// matching these field names.
        /// </summary>
        public string portalMapAssetName;
        public int portalMapAssetVer;
        /// <summary>
        /// Set only when the 'tks' key exists, and null on a fresh instance otherwise.
        /// </summary>
        public TalkData talkData;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public ContestInfo()
        {
        }

        /// <summary>
        /// JSON→データ変換(基本).
        /// </summary>
        /// <param name="jsonObject">JSONObject.</param>
        public override void json2Data(JSONObject jsonObject)
        {
            this.id = getJsonIntField(jsonObject, "id", 0);
            this.title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
            this.titleImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "titleImg"));
            // The JSON keys differ from the field names here: mcImg reads 'commentatorImg' and
            // mcComment reads 'text'. Keep the keys unchanged when renaming the fields.
            this.mcImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "commentatorImg"));
            this.mcComment = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"));
            this.endTimeStr = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "endTimeStr"));
            // limitTimeStr is read from 'limitTimeInfo' and kept as a string. No date parsing
            // happens here.
            this.limitTimeStr = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "limitTimeInfo"));
            this.rewardAndRuleUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rewardAndRuleUrl"));
            this.bgmId = getJsonIntField(jsonObject, "bgmId", 0);

            // ポータルアセット
            this.portalMapAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bgAsset"));
            this.portalMapAssetVer = getJsonIntField(jsonObject, "bgAssetVersion", 0);

            // TKS情報
            if (jsonObject.HasField("tks") == true)
            {
                // Each parse that has 'tks' replaces talkData with a fresh object. A parse without
                // 'tks' leaves any earlier talkData in place.
                this.talkData = new TalkData();
                this.talkData.json2Data(jsonObject.GetField("tks"));
            }
        }

        /// <summary>
        /// 情報をﾊﾟｰｽ.
        /// </summary>
        /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
        public override bool validateData()
        {
            return true;
        }
    }

    /// <summary>
    /// エントリー情報.
    /// </summary>
    public class EntryInfo : AbstractData
    {
        /// <summary>エントリーキャラＩＤ.</summary>
        public int id;

        /// <summary>エントリー番号.</summary>
        public int entryNo;

        /// <summary>キャラ名称.</summary>
        public string name;

        /// <summary>キャラ略名.</summary>
        public string shortName;

        /// <summary>詳細キャラ画像.</summary>
        public string mainImg;

        /// <summary>詳細背景画像</summary>
        public string mainBgImg;

        /// <summary>投票/結果画面/演出キャラ名画像.</summary>
        public string mainCmImg;

        /// <summary>エントリーキャラ画像.</summary>
        public string entryImg;

        /// <summary>顔アイコン.</summary>
        public string faceIcon;

        /// <summary>名前画像.</summary>
        public string nameImg;

        /// <summary>投票ボタン画像.</summary>
        public string voteImg;

        /// <summary>
        /// ボイスswf
        /// </summary>
        public Dictionary<string, string> voiceDict;

        /// <summary>ボイスアセットバージョン.</summary>
        public int voiceVersiton;
        
        /// <summary>
        /// json2Data never assigns these textures, so they are null right after parsing.
        /// </summary>
        public Texture2D texMainBg;
        public Texture2D texMainChara;
        public Texture2D texMainComment;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public EntryInfo()
        {
        }

        /// <summary>
        /// JSON→データ変換(基本).
        /// </summary>
        /// <param name="jsonObject">JSONObject.</param>
        public override void json2Data(JSONObject jsonObject)
        {
            this.id = getJsonIntField(jsonObject, "id", 0);
            this.entryNo = getJsonIntField(jsonObject, "entryNo", 0);
            this.name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
            this.shortName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "shortName"));
            // Image keys are renamed on the way in: mainImg comes from 'detailImg', mainBgImg from
            // 'detailBgImg', mainCmImg from 'detailNameImg', and faceIcon from 'entrySImg'.
            this.mainImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "detailImg"));
            this.mainBgImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "detailBgImg"));
            this.mainCmImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "detailNameImg"));
            this.entryImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "entryImg"));
            this.faceIcon = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "entrySImg"));
            this.nameImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "nameImg"));
            this.voteImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "voteImg"));

            // Reset to null first, so a reparse without 'voiceList' does not keep an earlier
            // dictionary. When the key exists, ToDictionary builds the string-to-string map from
            // that object.
            this.voiceDict = null;
            if (jsonObject.HasField("voiceList") == true)
            {
                this.voiceDict = jsonObject.GetField("voiceList").ToDictionary();
            }

            // Read from the 'voiceVersion' key into the field spelled voiceVersiton. The value is
            // 0 when the key is missing.
            this.voiceVersiton = getJsonIntField(jsonObject, "voiceVersion", 0);
        }

        /// <summary>
        /// 情報をﾊﾟｰｽ.
        /// </summary>
        /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
        public override bool validateData()
        {
            return true;
        }
   
    }

    /// <summary>
    /// ランキング情報.
    /// </summary>
    public class RankingInfo : AbstractData
    {
        /// <summary>
        /// ランキングＩＤ.
        /// </summary>
        public int rankingId;

        /// <summary>
        /// キャラＩＤ.
        /// </summary>
        public int charaId;

        /// <summary>
        /// 順位.
        /// </summary>
        public int rank;

        /// <summary>
        /// ユーザー投票数.
        /// </summary>
        public int userVoteCount;

        /// <summary>
        /// 上位投票者数.
        /// </summary>
        public int totalVoteCount;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public RankingInfo()
        {
        }

        /// <summary>
        /// JSON→データ変換(基本).
        /// </summary>
        /// <param name="jsonObject">JSONObject.</param>
        public override void json2Data(JSONObject jsonObject)
        {
            // All five counters default to 0 when their key is missing, so a rank of 0 may mean
            // the rank was absent.
            this.rankingId = getJsonIntField(jsonObject, "rankingId", 0);
            this.charaId = getJsonIntField(jsonObject, "charaId", 0);
            this.rank = getJsonIntField(jsonObject, "rank", 0);
            this.userVoteCount = getJsonIntField(jsonObject, "userVoteCount", 0);
            this.totalVoteCount = getJsonIntField(jsonObject, "totalVoteCount", 0);
        }

        /// <summary>
        /// 情報をﾊﾟｰｽ.
        /// </summary>
        /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
        public override bool validateData()
        {
            return true;
        }
    }

    /// <summary>
    /// One element of 'rankingArray': a department with its title strings, its entries from
    /// 'charaDataArray' and its vote rankings from 'voteArray'. Both lists are created with the
    /// object and json2Data only appends to them.
    /// </summary>
    public class VoteInfo : AbstractData
    {
        /// <summary>ランキングID.</summary>
        public int rankingId;
        /// <summary>部門タイトル.</summary>
        public string title;
        /// <summary>部門タイトル画像.</summary>
        public string titleImg;
        /// <summary>部門タイトルボタン画像.</summary>
        public string titleBtnImg;

        /// <summary>エントリー一覧情報</summary>
        public List<EntryInfo> entryInfoList = new List<EntryInfo>();

        /// <summary>ランキング一覧情報</summary>
        public List<RankingInfo> rankingInfoList = new List<RankingInfo>();
        
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public VoteInfo()
        {
        }
        
        /// <summary>
        /// JSON→データ変換(基本).
        /// </summary>
        /// <param name="jsonObject">JSONObject.</param>
        public override void json2Data(JSONObject jsonObject)
        {
            this.rankingId = getJsonIntField(jsonObject, "rankingId", 0);
            this.title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
            this.titleImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "titleImg"));
            this.titleBtnImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "titleBtnImg"));

            // エントリー一覧情報
            if (jsonObject.HasField("charaDataArray") == true)
            {
                // Each element becomes an EntryInfo, added in array order. A missing
                // 'charaDataArray' leaves the list as it was, which is empty on a fresh object.
                ArrayList list = jsonObject.GetField("charaDataArray").list;
                for (int i = 0; i < list.Count; i++)
                {
                    EntryInfo item = new EntryInfo();
                    item.json2Data((JSONObject)list[i]);
                    this.entryInfoList.Add(item);
                }
            }

            // ランキング一覧情報
            if (jsonObject.HasField("voteArray") == true)
            {
                // Rankings are added in array order. No sorting happens here, and they are not
                // matched to entryInfoList.
                ArrayList list = jsonObject.GetField("voteArray").list;
                for (int i = 0; i < list.Count; i++)
                {
                    RankingInfo item = new RankingInfo();
                    item.json2Data((JSONObject)list[i]);
                    this.rankingInfoList.Add(item);
                }
            }
        }

        /// <summary>
        /// Linear search of entryInfoList that returns the first entry with a matching id, or null.
        /// Example: for entries with ids 3, 7, 7, id 7 gives the second entry and id 5 gives null.
        /// </summary>
        public EntryInfo GetEntryInfoById(int id)
        {
            EntryInfo result = null;
            foreach (EntryInfo info in this.entryInfoList)
            {
                if (info.id == id)
                {
                    result = info;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 情報をﾊﾟｰｽ.
        /// </summary>
        /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
        public override bool validateData()
        {
            return true;
        }
    }

    /// <summary>
    /// Two talk slots, each holding text, character image, voice and sound-effect strings. They are
    /// read from keys ending in 1 and 2, for example talkText1, talkImg1, talkSound1 and talkSE1.
    /// </summary>
    public class TalkData : AbstractData
    {
        /// <summary>会話文　情報1</summary>
        public string script_1;
        /// <summary>キャラ会話画像　情報1</summary>
        public string images_1;
        /// <summary>ボイス　情報1</summary>
        public string sounds_1;
        /// <summary>効果音　情報1</summary>
        public string ses_1;
        /// <summary>会話文　情報2</summary>
        public string script_2;
        /// <summary>キャラ会話画像　情報2</summary>
        public string images_2;
        /// <summary>ボイス　情報2</summary>
        public string sounds_2;
        /// <summary>効果音　情報2</summary>
        public string ses_2;

        /// <summary>
        /// JSON→データ変換(基本).
        /// </summary>
        /// <param name="jsonObj">JSONObject.</param>
        public override void json2Data(JSONObject jsonObj)
        {
            this.script_1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkText1"));
            this.images_1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkImg1"));
            this.sounds_1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSound1"));
            this.ses_1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSE1"));
            this.script_2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkText2"));
            this.images_2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkImg2"));
            this.sounds_2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSound2"));
            this.ses_2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "talkSE2"));
        }

        /// <summary>
        /// 情報をﾊﾟｰｽ.
        /// </summary>
        /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
        public override bool validateData()
        {
            return true;
        }
    }
}
