/*
 * Reuses QuestStepAction for the PvN step deck endpoint. It stores the additional event type
 * before connecting and routes the parsed step result to NetworkRequestManager.recievePvnStep.
 */
using UnityEngine;

public class PvnStepAction : QuestStepAction
{
    public PvnStepAction()
        : base()
    {
    }

    //サーバリクエスト
    public override void request2Server(int currentQuestAdditionalEventType = 0)
    {
        url = HOST + "/quest/getpvnstepdeck";

        // The default argument of 0 is stored whenever the caller passes nothing.
        m_currentQuestAdditionalEventType = currentQuestAdditionalEventType;

        openConnection();
    }

    protected override void recieveQuestStepData(JSONObject obj, int resultu, QuestStepResultData resultData)
    {
        NetworkRequestManager.GetInstance().recievePvnStep(resultu, resultData);
    }
}
