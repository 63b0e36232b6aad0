/*
 * Runs a gacha draw on the server and converts the reply into the cards and status values passed
 * to recieveGachaExe. The locals start at defaults: result 1, nextCost -1, both flags false and
 * empty lists. Only the fields present in the reply overwrite them. A negative secondary or main
 * result ends early with an empty card list and null status and gacha lists.
 */
using System.Collections;

// ガチャ実施処理に応じて、
// 登録カードリストのやり取りをするActionクラス
public class GachaExeAction : AbstractNetworkAction
{
	public GachaExeAction()
	{
	}
	
	/************************************************************
	 * 実行関数
	 ************************************************************/
	
	/// <summary>
	/// ガチャ実行リクエスト
	/// </summary>
	public void request2Server()
	{
		this.url = HOST + "/gacha/exe";
		this.openConnection();
	}
	
	/// <summary>
	/// 実行結果から、ガチャ排出内容を取るクラス
	/// </summary>
	/// <param name='jsonObject'>
	/// Json object.
	/// </param>
	protected override void doAction (JSONObject jsonObject)
	{
		ArrayList gachaCardList = new ArrayList();
		UserStatusData nextUserStatus = null;
		// Stays 1 when there is no secondary result. The main result is only tested for being
		// negative and is not what is reported on success.
		int result = 1;
		int nextCost = -1;
		bool reload = false;
		bool noAgain = false;
		ArrayList uStGachaList = new ArrayList();
		
		// When a non-negative secondary result is present, none of the card, status or cost fields
		// below are read. That value is reported with the defaults.
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			result = (int) jsonObject.GetField(SECONDARY_RESULTDATA).n;
			if (result < 0)	// リザルトが0未満はエラー　成功をまとめて
			{
				NetworkRequestManager.GetInstance().recieveGachaExe(result, new ArrayList(), null, nextCost, reload, null, noAgain);
				return;
			}
		}
		else
		{
			int resultu = (int) jsonObject.GetField(RESULTDATA).n;
			if (resultu < 0)	// リザルトが0未満はエラー　成功をまとめて
			{
				NetworkRequestManager.GetInstance().recieveGachaExe(resultu, new ArrayList(), null, nextCost, reload, null, noAgain);
				return;
			}
			
			// parseJson reads the GachaUserCard entries, and its list replaces the empty one
			// created above.
			gachaCardList = JsonManager.parseJson("GachaUserCard",jsonObject);
			if(jsonObject.HasField("UserStatus"))
			{
				nextUserStatus = new UserStatusData();
				nextUserStatus.json2User(jsonObject.GetField("UserStatus"));
			}
			if(jsonObject.HasField("nextCost"))
			{
				nextCost = (int)jsonObject.GetField("nextCost").n;
			}
			if(jsonObject.HasField("reload"))
			{
				reload = jsonObject.GetField("reload").b;
			}
			
			// Each uStGacha entry becomes a GachaUserStatus, kept in reply order.
			if(jsonObject.HasField("uStGacha"))
			{
				ArrayList gachaUstData = jsonObject.GetField("uStGacha").list;
				int count = gachaUstData.Count;
				for(int i = 0; i < count; i++)
				{
					GachaUserStatus curInfo = new GachaUserStatus();
					curInfo.json2Gacha( (JSONObject) gachaUstData[i] );
					uStGachaList.Add(curInfo);
				}
			}

			if(jsonObject.HasField("noAgain"))
			{
				noAgain = jsonObject.GetField("noAgain").b;
			}
		}

		NetworkRequestManager.GetInstance().recieveGachaExe(result, gachaCardList, nextUserStatus, nextCost, reload, uStGachaList, noAgain);
	}
}
