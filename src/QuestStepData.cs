/*
 * Parses a quest's step array into QuestStep objects and also collects optional step event info,
 * SQTE entries and joint-struggle NPC data. json2Step walks each JSON step once. For each step it
 * builds a quiz list and makes a treasure step when any quiz validates, or a battle or plain step
 * otherwise. It then appends that step's SQTE and NPC entries to lists shared across all steps.
 * json2EventInfo runs separately and leaves eventInfo null when evInfo is missing. The remaining
 * methods read questStepList after parsing.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// クエストのステップ情報クラス。
/// [Reference]list.parameter.tableから呼ばれる。
/// </summary>
public class QuestStepData : AbstractData
{

    public const string EVENT_INFO = "evInfo";     /// イベント情報（エンカウントイベント/リクエスト依存）
    private const string ENEMY_REPOP_IDS = "rpEnIds";	/// ループ削除用エネミーIDs

    /// <summary>
    /// This equals the JSON array length, which matches the number of QuestStep objects added,
    /// because each element adds exactly one. validateData accepts the data only when this is above
    /// zero.
    /// </summary>
    public int stepNum;		/// ステップ数
    public ArrayList questStepList = new ArrayList();	//クエストステップ情報のリスト（イベント・バトル情報）

    /// <summary>
    /// This is one flat list over all steps, and its entries do not record which step they came
    /// from.
    /// </summary>
    public List<SingleQteData> singleQteList = new List<SingleQteData>();
    public List<NpcData> npcDataList = new List<NpcData>();

    public QuestStepEventInfo eventInfo;                //ステップイベント情報

    /// <summary>
    /// ステップイベント情報をJsonオブジェクトから生成
    /// </summary>
    /// <param name="jsonObject"></param>
    public void json2EventInfo(JSONObject jsonObject)
    {
        if (jsonObject.HasField(EVENT_INFO))
        {
            this.eventInfo = new QuestStepEventInfo();
            this.eventInfo.json2Data(jsonObject.GetField(EVENT_INFO));
        }
    }


    /// <summary>
    /// stepを変数にセットする
    /// </summary>
    /// <param name="stepObject">Jsonオブジェクト</param>
	public void json2Step(JSONObject jsonObject)
    {
        ArrayList stepArray = jsonObject.list;
        this.stepNum = jsonObject.list.Count;		//パース先で使われている。

        for (int i = 0; i < stepArray.Count; i++)	//step内をパース
        {
            JSONObject step = (JSONObject)stepArray[i];

            int nType           = step.GetInt("type", 0);                   //クエストイベントのタイプ(バトルorイベント)
            int sValue          = step.GetInt("value", 0);              //survivor時のドロップ制限値（取りあえずあpi連携しない）
            int dropEnemyId     = step.GetInt("dropenemyid", 0);
            int boxType         = step.GetInt("boxt", 0);

            ArrayList evObj     = step.GetField("Quiz").list;           //Quizのjsonの内容をevObjに格納

            // Both values stay 0 when boxd is absent, and IsEnemyDropEventTreasure reads 0 as no
            // drop.
            int dropType = 0, dropValue = 0;
            if (step.HasField("boxd"))
            {
                JSONObject boxdropOj = step.GetField("boxd");
                dropType = boxdropOj.GetInt("t", 0);
                dropValue = boxdropOj.GetInt("n", 0);
            }

            //******************************************
            //Quizデータ内容をquizdataにセットしていく
            List<QuizData> qList = new List<QuizData>();
            if (evObj != null)
            {
                for (int j = 0; j < evObj.Count; j++)
                {
                    QuizData qd = new QuizData();
                    qd.json2Quiz((JSONObject)evObj[j]);
                    if (qd.validateData())
                    {
                        qList.Add(qd);
                    }
                }
            }

            //****************************************
            //クエストstepタイプ別にデータを作成する
            if (qList.Count > 0)
            {//イベント報酬（QUIZ正解/スキル欄）

                // A step with no quizzes, or whose quizzes all fail validation, goes to the else
                // branch instead, whatever its type value.
                QuestStep qs = new QuestStep(nType, sValue, dropEnemyId, boxType, qList, dropType, dropValue);
                this.questStepList.Add(qs);
            }
            else
            {//バトル

                QuestStep qs = new QuestStep(nType, sValue, dropEnemyId, boxType, null, dropType, dropValue);
                // Only BATTLE steps get enemy data. Other types without valid quizzes are stored
                // with neither quiz nor enemy data.
                if (nType == (int)QuestStep.ENCOUNT_EVENT_TYPE.BATTLE)
                {
                    ArrayList arr = JsonManager.parseJson("BattleEnemies", step);
                    // Only the first parsed BattleEnemyData is used, and its enemy dictionary is
                    // built here before the step is stored.
                    qs.battleEnemyData = (BattleEnemyData)arr[0];
                    qs.battleEnemyData.CreateEnemyBaseDic();

                    if (step.HasField(ENEMY_REPOP_IDS))
                    {
                        var repopIDList = step.GetField(ENEMY_REPOP_IDS).list;
                        qs.repopEnemyIdList = new List<int>(repopIDList.Count);
                        for (int n = 0; n < repopIDList.Count; n++)
                        {
                            // Each id is read from the JSON number's long value and narrowed to
                            // int.
                            qs.repopEnemyIdList.Add((int)((JSONObject)repopIDList[n]).l);
                        }
                    }

                }
                this.questStepList.Add(qs);
            }

            // SQTE情報
            {
                if (step.HasField("SingleQteInfo"))
                {
                    JSONObject sqteObj = step.GetField("SingleQteInfo");
                    foreach (JSONObject j in sqteObj.list)
                    {
                        SingleQteData qteData = new SingleQteData();
                        qteData.json2Data(j);
                        this.singleQteList.Add(qteData);
                    }
                }
            }

            // Joint struggle情報
            {
                if (step.HasField("JointStruggleInfo"))
                {
                    JSONObject jntStrglObj = step.GetField("JointStruggleInfo");
                    foreach (JSONObject j in jntStrglObj.list)
                    {
                        NpcData npcData = new NpcData();
                        npcData.json2Data(j);
                        // The step-level jntStrglType is applied to every NPC parsed from that
                        // step.
                        if (step.HasField("jntStrglType"))
                        {
                            npcData.dramaType = getJsonIntField(step, "jntStrglType", 0);
                        }
                        this.npcDataList.Add(npcData);
                    }
                }
            }

        }
    }


    /// <summary>
    /// バトルエネミー画像リクエストエラー
    /// </summary>
    /// <param name='status'>
    /// Status.
    /// </param>
    public void RequestImageDataError(int status)
    {
        // This throws regardless of status, so any image request failure ends in an exception.
        throw new Exception("QuestStepData: could not load battle emeny images");
    }


    /// <summary>
    /// クエストstep情報を実際にログへ書き込む処理
    /// </summary>
    public void printQuestStepData()
    {

        for (int i = 0; i < this.questStepList.Count; i++)
        {
            ((QuestStep)this.questStepList[i]).printData();
        }

        return;
    }


    /// <summary>
    /// クエストステップの有効性をチェックする
    /// </summary>
    /// <returns>
    /// 有効性
    /// </returns>
    public override bool validateData()
    {
        if (this.stepNum > 0)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// クエストステップの先頭要素を返す
    /// </summary>
    public QuestStep GetRaidQuestStep()
    {
        // This assumes at least one step. On an empty list, ArrayList indexing throws
        // ArgumentOutOfRangeException.
        return (QuestStep)this.questStepList[0];
    }



    /// <summary>
    /// イベントトレジャードロップ判定
    /// </summary>
    public bool IsEnemyDropEventTreasure()
    {
        for (int i = this.questStepList.Count, j = 0; j < i; j++)
        {
            // Any nonzero dropType counts, not only DROP_EVENT_TREASURE. For example, steps with
            // drop types 0, 0, 1 return true on the third step.
            if (((QuestStep)this.questStepList[j]).dropType != 0)
            {
                return true;
            }
        }
        return false;
    }
}
