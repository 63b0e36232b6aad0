/*
 * Asks the server to update card new-tags and forwards the result with the returned UserCard list;
 * a negative result sends an empty ArrayList instead of null.
 */
using System.Collections;

public class CardNewTagUpdateAction : AbstractNetworkAction
{
	public	int	stageId;

	public CardNewTagUpdateAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card/newupdate";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		// データを取得
		int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
		if(resultData<0){
			NetworkRequestManager.GetInstance().recieveCardNewTagUpdate(resultData, new ArrayList());
			return;
		}//end if

		// ユーザーカード一覧の取得
		ArrayList		userCardArray = JsonManager.parseJson ("UserCard", jsonObject);

		// ネットワーク通信管理に通知
		NetworkRequestManager.GetInstance().recieveCardNewTagUpdate(resultData,userCardArray);
	}
}
