/*
 * Fetches one warehouse's card list and reports UserCardData objects with their last-deck JSON
 * cleared. A negative result reports an empty ArrayList rather than null.
 */
using System.Collections;

public class UserWarehouseCardListAction : AbstractNetworkAction
{
	public const string POSTDATA_WAREHOUSENO = "warehouseNo";
	
	public UserWarehouseCardListAction ()
	{
	}
	
	public void request2Server ()
	{
        url = HOST + "/cardwarehouse/list";

        openConnection ();
    }
	
	protected override void doAction (JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;
		
		if (result < 0) {
			NetworkRequestManager.GetInstance ().recieveUserWarehouseCardList (result, new ArrayList ());

			return;
		}
		
		ArrayList jsonListUserCard = jsonObject.GetField ("UserCard").list;
		ArrayList listUserCard = new ArrayList ();
		
		foreach (JSONObject jsonUserCard in jsonListUserCard) {
			// Entries without the USERID field are skipped and not parsed.
			if (jsonUserCard.GetField (USERID) == null)
				continue;

			UserCardData userCardData = new UserCardData ();
			userCardData.json2UserCard (jsonUserCard);
			
			//最終編成時使用されていたデッキのJsonObjectを削除
			userCardData.ClearLastUserDeckJSONObject ();
			
			listUserCard.Add (userCardData);
		}
		
		NetworkRequestManager.GetInstance ().recieveUserWarehouseCardList (result, listUserCard);
	}
}
