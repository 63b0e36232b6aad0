// 正解数/消滅確認
public class RaidMemberAnswerModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidMemberAnswerData data = new RaidMemberAnswerData();
    /// <summary>
    /// Attack damage sent along with the answer; it is written only when its list has entries.
    /// </summary>
    public RaidMemberAttackData atkData = new RaidMemberAttackData();


    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //クイズ正解
        obj.AddField(PKT_K_ANSWER_NO, data.answerNo);

        //イントロ系クイズの場合、回答したクイズの番号を伝える
        obj.AddField(RaidMemberAnswerData.PACKET_ANSWER_QUIZ_NO, data.quizNo);

        //回答時間も連続正解判定に利用するために伝える
        obj.AddField(RaidMemberAnswerData.PACKET_ANSWER_TIME, data.answerTime);

        //現在ポイントも伝える
        obj.AddField(RaidMemberAnswerData.PACKET_ANSWER_CUR_PT, data.curPt);

        //スポットロケーションクイズの場合、回答したポイントを伝える
        bool isSpotLocation = (data.GetType() == typeof(RaidMemberAnswerData_SpotPictureQuiz));
        // The check compares exact runtime types, so only data whose type is exactly
        // RaidMemberAnswerData_SpotPictureQuiz adds the X and Y answer point; a further subclass
        // of it would not match.
        if (isSpotLocation)
        {
            RaidMemberAnswerData_SpotPictureQuiz spotData = (RaidMemberAnswerData_SpotPictureQuiz)data;
            obj.AddField(RaidMemberAnswerData_SpotPictureQuiz.PACKET_ANSWER_POINT_X, spotData.answerPosX);
            obj.AddField(RaidMemberAnswerData_SpotPictureQuiz.PACKET_ANSWER_POINT_Y, spotData.answerPosY);
        }

		// An empty damage list omits PKT_K_ATK_DMG entirely, unlike RaidAttackModel, which always
		// writes that key.
		if (atkData.damageList.Count > 0)
		{
            //ダメージ
            JSONObject damageObj = new JSONObject(JSONObject.Type.OBJECT);
            foreach (var m_damageInfo in atkData.damageList)
            {
                damageObj.Add(m_damageInfo.Serialize());
            }
            obj.AddField(PKT_K_ATK_DMG, damageObj);
		}

        // Answer number, quiz number, answer time and current points are always present; the base
        // call adds the header and returns the text.
        return base.Serialize(obj);
    }
}
