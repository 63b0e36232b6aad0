/*
 * Requests an item use, whose kind the caller sets through the actionId key using the ACTION_
 * constants. On success it reports the code with the first parsed UserStatus entry.
 */
using System.Collections;

public class UsingCrystalAction : AbstractNetworkAction
{
		public const string POSTDATA_CRYSTALUSING_ACTION = "actionId";
		public const int ACTION_CONTINUE = 1;
		public const int ACTION_BOXEXTEND = 2;
		public const int ACTION_HEAL = 3;
		public const int ACTION_RAID_CONTINUE = 4;
		public const int ACTION_WAREHOUSE_BOXEXTEND = 5;
		public const int ACTION_NEW_GAME_PLUS = 6;

		public UsingCrystalAction ()
		{
		}

		public void request2Server ()
		{
				url = HOST + "/item/use";

				openConnection ();
		}

		protected override void doAction (JSONObject jsonObject)
		{
				int result = (int)jsonObject.GetField (RESULTDATA).n;

				// On failure the secondary result, when present, replaces the main code, and no
				// status is passed.
				if (result < 0) {
						if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
								int result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;
								NetworkRequestManager.GetInstance ().recieveUsingCrystal (result2, null);
						} else {
								NetworkRequestManager.GetInstance ().recieveUsingCrystal (result, null);
						}
						return;
				}

				ArrayList userStatusList = JsonManager.parseJson ("UserStatus", jsonObject);
				NetworkRequestManager.GetInstance ().recieveUsingCrystal (result, (UserStatusData)userStatusList [0]);
		}
}
