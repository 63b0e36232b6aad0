/*
 * Requests the talk-quest script list and reports a ListTalkQuestData to NetworkRequestManager
 * together with the server's result code.
 */
using UnityEngine;

/// <summary>
/// トーククエストのリスト要求アクション.
/// </summary>
public class ListTalkQuestAction : AbstractNetworkAction
{

	public const string STAGE_QUEST_ID = "sqi";

	// リクエスト
	public virtual void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/quest/talkscript";
		openConnection ();
	}

	protected override void doAction (JSONObject jsonObject)
	{
		//データ解析
		ListTalkQuestData listTalkQuestData;
		int result = ( int )jsonObject.GetField (RESULTDATA).n;
		if (result < 0) {
			listTalkQuestData = new ListTalkQuestData ();	//要素なしにしておく

			//エラー
			NetworkRequestManager.GetInstance ().recieveListTalkQuestData (result, listTalkQuestData);
			return;
		}

		// Parsing goes into a temporary object, which is used only if validateData passes.
		// Otherwise the empty instance is sent with the non-negative result, so a malformed
		// payload still reports success.
		listTalkQuestData = new ListTalkQuestData();
		ListTalkQuestData templistTalkQuestData = new ListTalkQuestData();
		templistTalkQuestData.json2Data(jsonObject);
		if(templistTalkQuestData.validateData()){
			templistTalkQuestData.printData();
			listTalkQuestData = templistTalkQuestData;	//成功ならセットする
		}

		// 正常
		NetworkRequestManager.GetInstance ().recieveListTalkQuestData (result, listTalkQuestData);
	}
}
