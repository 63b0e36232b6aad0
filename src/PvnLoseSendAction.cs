/*
 * Sends the log of a lost PvN battle and reads back the result. preparePostData puts the
 * quest-finished flag, quiz logs, lose type, step ID and correct-answer count into JSON and
 * encrypts it with the key stored in PlayerPrefs, so it must run before request2Server. The reply
 * path reads the same BattleResult fields as the PvN win log except opponent results. Any
 * non-negative result, including zero, is delivered to recievePvnLoseResult.
 */
using System.Collections;
using UnityEngine;
using System;

public class PvnLoseSendAction : BattleLogSendAction
{
    public const string PVNRESULT_DATA = "Pvn";
    public const string USERRESULT_DATA = "user";

    public PvnLoseSendAction()
        : base()
    { }

    //サーバリクエスト
    public override void request2Server()
    {
        url = HOST + "/battlelog/pvnlose";

        openConnection();
    }

    /// <summary>
    /// Virtual so a subclass can replace the payload. The quiz logs are sent only when the list is
    /// non-empty.
    /// </summary>
    public virtual void preparePostData(bool questFinished, QuestManager.LoseType loseType, ArrayList quizLogDataList)
    {
        //QuizLogDataからリストへ変換します
        JSONObject quizResultJson = new JSONObject(JSONObject.Type.ARRAY);
        for (int i = 0; i < quizLogDataList.Count; ++i)
        {
            JSONObject o = createQuizLogDataJson((QuizLogData)quizLogDataList[i]);
            quizResultJson.Add(o);
        }


        JSONObject jsObj = new JSONObject(JSONObject.Type.OBJECT);
        jsObj.AddField(POSTDATA_QUESTFINISHED, questFinished);
        if (quizLogDataList.Count > 0)
        {
            jsObj.AddField(POSTDATA_QUIZRESULT, quizResultJson);
        }
        // The lose type goes over the wire as its integer value.
        jsObj.AddField(POSTDATA_LOSETYPE, (int)loseType);
        setStepId(jsObj);
        jsObj.AddField(PUSTDATA_QUIZANSWEREDNUM, QuestManager.GetInstance().totalCorrectNum);

        sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
        // Encryption happens last, after every field is added, with the PlayerPrefs key or
        // DEFAULTNHASH when it is unset.
        encryptedPostData = SimpleHash.EncryptRJ128(sKy, sIV128, jsObj.print());
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // エラーの場合
        if (result < 0)
        {
            // Error replies pass null for every data part, including the level-up list.
            NetworkRequestManager.GetInstance().recievePvnLoseResult(result, null, null, null, null);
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
            // User status is filled only when a user ID is present. Otherwise an empty
            // UserStatusData is still passed on.
            if (states.HasField(USERID))
            {
                userStatusData.json2User(states);
            }
        }

        PvnUserResultData pvnUserResultData = null;
        PvnEvResultData pvnEvResultData = null;
        if (battleResult.HasField(PVNRESULT_DATA))
        {
            JSONObject pvnResult = battleResult.GetField(PVNRESULT_DATA);

            // PvNのユーザー結果取得
            if (pvnResult.GetField(USERRESULT_DATA))
            {
                pvnUserResultData = new PvnUserResultData();
                pvnUserResultData.json2Data(pvnResult.GetField(USERRESULT_DATA));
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

        // The result is re-read from the top-level object and passed on without a sign check, so a
        // result of 0 reaches the receiver as well.
        NetworkRequestManager.GetInstance().recievePvnLoseResult((int)jsonObject.GetField(RESULTDATA).n, userStatusData, pvnUserResultData, levelUpDataList, pvnEvResultData);
    }
}
