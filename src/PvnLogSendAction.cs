/*
 * Sends a PvN battle log and reads back the battle result. preparePostData must run before
 * request2Server: it puts quiz, treasure and mission results and the normalized quiz result and
 * time strings into JSON, then encrypts it into encryptedPostData with the stored network key.
 * doAction sends negative codes straight to recievePvnLogResult with nulls and empty lists. Other
 * replies go through parseAndRecieveResult, which collects reward, user status, PvN user and
 * opponent results, event result and level-ups from the BattleResult object.
 */
using System.Collections;
using UnityEngine;
using System;

public class PvnLogSendAction : BattleLogSendAction
{
    public const string PVNRESULT_DATA = "Pvn";
    public const string USERRESULT_DATA = "user";
    public const string RIVALUSERRESULT_DATA = "matchUsers";
    /// <summary>
    /// The new modifier hides the base class constant of the same name for code that reaches it
    /// through this type.
    /// </summary>
    public new const int DEFAULT_BATTLE_COUNT = 5;
    /// <summary>
    /// Cap on the turns kept per battle by CheckAndRepairSendData; turns past it are dropped from
    /// both strings.
    /// </summary>
    public const int SEND_LOG_MAX_BATTLE_TURN = 64;

    public PvnLogSendAction()
        : base()
    { }

    //サーバリクエスト
    public override void request2Server()
    {
        url = HOST + "/battlelog/pvn";

        openConnection();
    }

    // battlelog/pvn用の送信データ準備
    public void preparePostData(bool questFinished
                                , ArrayList quizLogDataList
                                , string quizResultListStr
                                , string quizTimeListStr
                                , ArrayList treasureResultDataList
                                , MissionStatusResultData missionStatusResultData)
    {
        //QuizLogDataからリストへ変換します
        JSONObject quizResultJson = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < quizLogDataList.Count; ++i)
        {
            JSONObject o = createQuizLogDataJson((QuizLogData)quizLogDataList[i]);
            quizResultJson.Add(o);
        }

        JSONObject treasureResultJson = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < treasureResultDataList.Count; ++i)
        {
            JSONObject o = createTreasureResultDataJson((TreasureResultData)treasureResultDataList[i]);
            treasureResultJson.Add(o);
        }

        JSONObject jsObj = new JSONObject(JSONObject.Type.OBJECT);
        jsObj.AddField(POSTDATA_QUESTFINISHED, questFinished);
        // An empty quiz or treasure list leaves its key out entirely instead of sending an empty
        // array.
        if (quizLogDataList.Count > 0)
        {
            jsObj.AddField(POSTDATA_QUIZRESULT, quizResultJson);
        }
        //送られてきた戦闘のバトル回数だけ、リストを展開しなければならない
        //せめて送信データだけは、問題なく送れる範囲である事を保証する
        CheckAndRepairSendData(ref quizResultListStr, ref quizTimeListStr);
        jsObj.AddField(POSTDATA_QUIZRESULTLIST, quizResultListStr);
        // The normalized time string goes under the literal key qt, next to the result string.
        jsObj.AddField("qt", quizTimeListStr);
        if (treasureResultDataList.Count > 0)
        {
            jsObj.AddField(POSTDATA_TREASURERESULT, treasureResultJson);
        }
        if (missionStatusResultData != null)
        {
            JSONObject jsonObj = createMissionStatusResultDataJson(missionStatusResultData);
            jsObj.AddField(POSTDATA_M_STATUS_RESULT, jsonObj);
        }
        setStepId(jsObj);
        jsObj.AddField(PUSTDATA_QUIZANSWEREDNUM, QuestManager.GetInstance().totalCorrectNum);

        // The key comes from PlayerPrefs under NETWORKHASH, or DEFAULTNHASH when unset. The
        // printed JSON is encrypted with it and sIV128, so every field must be added before this
        // point.
        sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
        encryptedPostData = SimpleHash.EncryptRJ128(sKy, sIV128, jsObj.print());
    }

    /// <summary>
    /// Rewrites the pipe-separated battle lists and comma-separated turn lists in place so both
    /// strings end up with the same shape. A missing or empty battle becomes one turn with result 1
    /// and time 0.01. Each battle is cut to SEND_LOG_MAX_BATTLE_TURN turns. A result other than 0
    /// or 1 becomes 1 on the last kept turn and 0 elsewhere, and an unparsable time becomes 0.00.
    /// </summary>
    public void CheckAndRepairSendData(ref string result, ref string time)
    {
        string[] results = result.Split( '|');
        string[] times = time.Split( '|');
        if( results.Length == 0 && times.Length == 0)
        {
            Array.Resize<string>( ref results, 5);
            Array.Resize<string>( ref times, 5);
        }
        // The shorter array is padded with nulls to the longer length, and the empty check below
        // catches those nulls. For example, result "1|0" with time "2.5" gives times {"2.5",
        // null}.
        if( results.Length > times.Length)
        {
            Array.Resize<string>( ref times, results.Length);
        }
        else if( results.Length < times.Length)
        {
            Array.Resize<string>( ref results, times.Length);
        }
        int count = results.Length;

        // Both strings are rebuilt from scratch, and the caller sees the rebuilt values through
        // ref.
        result = string.Empty;
        time = string.Empty;
        for( int i=0; i<count; ++i)
        {
            // If either side of a battle is missing, both sides are replaced and any value the
            // other side had is discarded. Example: result "1,0" with time "" becomes "1" and
            // "0.01".
            if( string.IsNullOrEmpty(results[i]) || string.IsNullOrEmpty(times[i]))
            {
                results[i] = "1";
                times[i] = "0.01";
            }

            string[] battleResults = results[i].Split( ',');
            string[] battleTimes = times[i].Split( ',');
            if( battleResults.Length == 0 && battleTimes.Length == 0)
            {
                Array.Resize<string>( ref battleResults, 64);
                Array.Resize<string>( ref battleTimes, 64);
            }
            // The same null padding happens per battle, so a short time list gets null times that
            // turn into 0.00 below.
            if( battleResults.Length > battleTimes.Length)
            {
                Array.Resize<string>( ref battleTimes, battleResults.Length);
            }
            else if( battleResults.Length < battleTimes.Length)
            {
                Array.Resize<string>( ref battleResults, battleTimes.Length);
            }
            // Example: a battle with 70 turns keeps only the first 64, and the rest vanish from
            // both strings.
            int battleCount = Mathf.Min( battleResults.Length, SEND_LOG_MAX_BATTLE_TURN);
            for( int j=0; j<battleCount; ++j)
            {
                double resultValue = 0;
                // A value must be exactly "0" or "1"; anything else, including null padding, is
                // replaced. Example: "1,x,2" becomes "1,0,1", because only the last kept turn
                // takes 1.
                if( (battleResults[j] != "0" && battleResults[j] != "1") || !double.TryParse( battleResults[j], out resultValue))
                {
                    battleResults[j] = j >= battleCount - 1 ? "1" : "0";
                }

                double timeValue = 0;
                // A time only has to parse as a double, so any numeric text is kept as written.
                // Null padding fails the parse and becomes 0.00.
                if( !double.TryParse( battleTimes[j], out timeValue))
                {
                    battleTimes[j] = "0.00";
                }

                result += battleResults[j];
                time += battleTimes[j];

                // Separators go only between items, so no trailing comma or pipe is written.
                if( j < battleCount - 1)
                {
                    result += ",";
                    time += ",";
                }
            }

            if( i < count - 1)
            {
                result += "|";
                time += "|";
            }
        }
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // エラーの場合
        if (result < 0)
        {
            // Errors send empty lists rather than null for opponent results and level-ups.
            NetworkRequestManager.GetInstance().recievePvnLogResult(result, null, null, null, new ArrayList(), new ArrayList(), null);
        }
        else
        {
            // BattleResult
            parseAndRecieveResult(jsonObject);
        }
    }

    protected override void parseAndRecieveResult(JSONObject jsonObject)
    {
        JSONObject battleResult = jsonObject.GetField("BattleResult");

        RewardData qRewardData = null;
        // A reward object without exp still yields a default RewardData rather than null.
        if (battleResult.HasField(REWARDDATA_QUEST))
        {
            qRewardData = new RewardData();
            JSONObject qrData = battleResult.GetField(REWARDDATA_QUEST);
            if (qrData.HasField("exp"))
            {
                qRewardData.jsonToReward(qrData);
            }
        }

        UserStatusData userStatusData = null;
        if (battleResult.HasField(USERSTATUS_DATA))
        {
            // ユーザ情報(ID取得できたらパースする)
            userStatusData = new UserStatusData();
            JSONObject states = battleResult.GetField(USERSTATUS_DATA);
            // User status is filled only when it carries a user ID. Otherwise an unfilled
            // UserStatusData is still passed on, not null.
            if (states.HasField(USERID))
            {
                userStatusData.json2User(states);
            }
        }

        PvnUserResultData pvnUserResultData = null;
        PvnEvResultData pvnEvResultData = null;
        ArrayList pvnMatchUserResultData = new ArrayList();
        if (battleResult.HasField(PVNRESULT_DATA))
        {
            JSONObject pvnResult = battleResult.GetField(PVNRESULT_DATA);

            // PvNのユーザー結果取得
            if (pvnResult.GetField(USERRESULT_DATA))
            {
                pvnUserResultData = new PvnUserResultData();
                pvnUserResultData.json2Data(pvnResult.GetField(USERRESULT_DATA));
            }

            // 対戦相手情報
            ArrayList matchUserResultArr = pvnResult.GetField(RIVALUSERRESULT_DATA).list;
            for (int i = 0; i < matchUserResultArr.Count; ++i)
            {
                PvnMatchUserResultData newMatchUserResultData = new PvnMatchUserResultData();
                newMatchUserResultData.json2Data((JSONObject)matchUserResultArr[i]);
                // Opponents whose data fails validateData are left out, so the list can be shorter
                // than the server array.
                if (newMatchUserResultData.validateData())
                {
                    pvnMatchUserResultData.Add(newMatchUserResultData);
                }
            }

            // イベント結果
            if (pvnResult.HasField("evResult"))
            {
                pvnEvResultData = new PvnEvResultData();
                pvnEvResultData.json2Data(pvnResult.GetField("evResult"));
            }
        }

        ArrayList levelUpDataList = new ArrayList();
        if (battleResult.HasField(RECIEVEDDATA_LEVELUP))
        {
            ArrayList list = battleResult.GetField(RECIEVEDDATA_LEVELUP).list;
            for (int j = 0; j < list.Count; ++j)
            {
                LevelData levelUpData = new LevelData();
                levelUpData.json2Data((JSONObject)list[j]);
                levelUpDataList.Add(levelUpData);
            }
        }

        // The result is read again from the top-level object, and only a positive code is
        // delivered. A result of 0 passes doAction's check but ends here in an exception, so the
        // receiver is not called for it.
        if (jsonObject.HasField(RESULTDATA) && (int)jsonObject.GetField(RESULTDATA).n > 0)
        {
            NetworkRequestManager.GetInstance().recievePvnLogResult((int)jsonObject.GetField(RESULTDATA).n, qRewardData, userStatusData, pvnUserResultData, pvnMatchUserResultData, levelUpDataList, pvnEvResultData);
        }
        else
        {
            throw new Exception("No result returned!");
        }
    }
}
