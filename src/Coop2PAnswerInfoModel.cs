/*
 * Carries a player's total answer count and correct-answer count as a 2P packet. The two-argument
 * constructor tags the packet as answer data. Serialize adds both counts to the given JSON object,
 * or to a new one, and then passes it to the base serializer. Deserialize builds a fresh model
 * from the same two keys.
 */
using UnityEngine;
using System;

/// <summary>
/// 2P. 
/// </summary>
[Serializable]   
public class Coop2PAnswerInfoModel : Coop2PModelBase 
{
	public static readonly string TOTAL_ANSWER_COUNT = "totalAcnt";
	public static readonly string CORRECT_ANSWER_COUNT = "totalCcnt";

	public const int DATA_UNSET = -1;

	public int totalAnswerCnt = DATA_UNSET;
	public int totalCorrectCnt = DATA_UNSET;

	
	public Coop2PAnswerInfoModel() {}
	public Coop2PAnswerInfoModel(int answerCnt, int correctCnt)
	{
		this.PacketDetail = PACKET_TYPE_DETAIL.ANSWER_DATA;
		
		this.totalAnswerCnt = answerCnt;
		this.totalCorrectCnt = correctCnt;
	}

	public override string Serialize (JSONObject obj)
	{
		if(obj == null)
			obj = new JSONObject(JSONObject.Type.OBJECT);

		obj.AddField(TOTAL_ANSWER_COUNT, this.totalAnswerCnt);
		obj.AddField(CORRECT_ANSWER_COUNT, this.totalCorrectCnt);

		return base.Serialize (obj);
	}

	public static Coop2PAnswerInfoModel Deserialize(JSONObject jsonObj)
	{
		Coop2PAnswerInfoModel model = new Coop2PAnswerInfoModel();
		
		// Absent keys read as 0, not DATA_UNSET.
		model.totalAnswerCnt = jsonObj.GetInt(TOTAL_ANSWER_COUNT, 0);
		model.totalCorrectCnt = jsonObj.GetInt (CORRECT_ANSWER_COUNT, 0);

		return model;
	}
}
