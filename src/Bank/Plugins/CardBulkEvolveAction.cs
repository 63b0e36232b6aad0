/*
 * Runs a bulk card evolve on the server and passes the result code and parsed evolve data to
 * NetworkRequestManager. On an error result the data is null.
 */
using System.Collections;
using UnityEngine;

/// <summary> 進化させる </summary>
public class CardBulkEvolveAction : AbstractNetworkAction
{
	/// <summary>
	/// 一括進化を実行する。
	/// </summary>
	public void request2Server()
	{
		this.url = HOST + "/card/bulk-evolve";
		this.openConnection();
	}

	/// <summary>レスポンス時に実行される</summary>
	/// <param name="jsonObject"> 応答json</param>
	protected override void doAction(JSONObject jsonObject)
	{
		NetworkRequestManager networkManager = NetworkRequestManager.GetInstance();
		int result = (int)(jsonObject.GetField(RESULTDATA).n);
		if (result < 0)
		{
			networkManager.recieveCardBulkEvolve(result, null);
		}
		else
		{
			NetworkRequestManager.RecieveCardEvolveData evolveData = new NetworkRequestManager.RecieveCardEvolveData();
			// money is read without a check, so a successful reply must contain it.
			evolveData.totalMoney = (int)jsonObject.GetField("money").n;
			// addPlace defaults to 1 when the field is absent. When the field is present, GetInt
			// returns its value, or 0 as the fallback.
			evolveData.addPlace = 1;
			if(jsonObject.HasField("addPlace"))
			{
				evolveData.addPlace = jsonObject.GetInt("addPlace", 0);
			}
			ArrayList jsonList = jsonObject.GetField("CardEvolve").list;
			// Only the first CardEvolve element is parsed, so the list must be non-empty.
			JSONObject firstEvolveJson = (JSONObject)jsonList[0];
			evolveData.composedCardData = new ComposedCardData();
			evolveData.composedCardData.json2UserDeck(firstEvolveJson);
			
			// The updated user cards are parsed from the UserCard field of the whole reply.
			evolveData.userCardDataList = JsonManager.parseJson("UserCard", jsonObject);
			networkManager.recieveCardBulkEvolve(result, evolveData);
		}
	}
}
