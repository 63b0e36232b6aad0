/*
 * Fetches the favourite clear-deck data and forwards it with the result code to
 * NetworkRequestManager.
 */
using UnityEngine;

/// <summary>
/// FavoriteClearDeckDataAction.
/// </summary>
public class FavoriteClearDeckDataAction : AbstractNetworkAction
{
	public FavoriteClearDeckDataAction ()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/clear-deck/get-favorite";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		// Created before the result check, so even a negative result delivers a non-null object,
		// just without json2Data applied.
		FavoriteClearDeckData favoriteClearDeckData = new FavoriteClearDeckData();
		
		//resultUの取得
		int resultu = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveFavoriteClearDeckData(resultu, favoriteClearDeckData);
			return;
		}
			
		favoriteClearDeckData.json2Data(jsonObject);
		NetworkRequestManager.GetInstance().recieveFavoriteClearDeckData(resultu, favoriteClearDeckData);
	}
}
