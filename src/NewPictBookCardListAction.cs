/*
 * Fetches the card collection for the new picture book. It reports the book info, the cards
 * grouped by page and the rewards already received to NetworkRequestManager. Each page entry
 * carries a pgIndex and a crdLst array. Every card in the array is parsed and tagged with that
 * page number, and the page becomes one PictBookPageData. Failure sends null info with empty
 * lists.
 */
using System.Collections.Generic;

/// <summary>
/// カードコレクション(新型図鑑)のカード一覧取得
/// </summary>
public class NewPictBookCardListAction : AbstractNetworkAction
{
    readonly string CARD_LIST = "cardCollection";
    readonly string PAGE_INDEX = "pgIndex";
    readonly string CARD_DATA_ARRAY = "crdLst";
    readonly string REWARD_LIST = "recievedReward";

    /// <summary>
    ///リクエストページのパラメータ
    /// </summary>
    public static readonly string REQUEST_PAGE = "pageIndex";

    /// <summary>
    /// リクエスト作成. カードコレクション(新型図鑑)のカード一覧取得
    /// </summary>
	public void request2Server()
	{
        url = AbstractNetworkAction.HOST + "/cardcollect/usercardcollectlist2";

		//セッションを作る
		openConnection();
	}

    /// <summary>
    /// 通信成功時にレスポンスデータの解析を行う
    /// </summary>
    /// <param name='jsonObject'>
    /// 通信のレスポンスデータ
    /// </param>
	protected override void doAction(JSONObject jsonObject)
	{
		
		int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            // On failure the info is null but both lists are empty, so code that uses the lists
            // needs no null check.
            NetworkRequestManager.GetInstance().receiveNewPictBookCardList(result, null, new List<NewPictBookCardList.PictBookPageData>(), new List<PictBookRewardData>());
        }
        else
        {
            PictBookInfo pictBookInfo = new PictBookInfo();
            List<NewPictBookCardList.PictBookPageData> PictBookPageDataList = new List<NewPictBookCardList.PictBookPageData>();
            List<PictBookRewardData> PictBookRewardDataList = new List<PictBookRewardData>();

            // 図鑑情報データパース
            pictBookInfo.json2PictBookInfo(jsonObject);


            // カード一覧データパース
            if (jsonObject.HasField(CARD_LIST))
            {
                JSONObject cardListJSONO = jsonObject.GetField(CARD_LIST);
                foreach (JSONObject cardListJSON in cardListJSONO.list)
                {
                    //ページ情報を取得
                    int page = cardListJSON.GetInt(PAGE_INDEX, 0);

                    //ページ内カードリスト取得
                    JSONObject cardListJso = cardListJSON.GetField(CARD_DATA_ARRAY);
                    // A new card list is built for each page, so no two pages share a list.
                    List<PictBookCardData> cardListByPage = new List<PictBookCardData>();
                    foreach (JSONObject cardJson in cardListJso.list)
                    {
                        PictBookCardData cardListJsonValue = new PictBookCardData();
                        cardListJsonValue.json2PictBookCardData(cardJson);
                        // The page number is copied onto every card, so a card can be placed
                        // without its page object.
                        cardListJsonValue.page = page;

                        cardListByPage.Add(cardListJsonValue);
                    }

                    NewPictBookCardList.PictBookPageData pictBookPageData = new NewPictBookCardList.PictBookPageData();
                    pictBookPageData.no = page;
                    pictBookPageData.cardList = cardListByPage;


                    // Pages are appended in the server's order and are not sorted by page number.
                    PictBookPageDataList.Add(pictBookPageData);
                }

            }

            // 報酬受け取り済みリスト解析
            if (jsonObject.HasField(REWARD_LIST))
            {
                JSONObject rewardListArrayObj = jsonObject.GetField(REWARD_LIST);
                foreach (JSONObject rewardListJson in rewardListArrayObj.list)
                {
                    PictBookRewardData tempPictBookRewardData = new PictBookRewardData();
                    // Each received-reward entry is parsed into its own PictBookRewardData; if the
                    // recievedReward field is missing, the list stays empty.
                    tempPictBookRewardData.json2Data(rewardListJson);
                    PictBookRewardDataList.Add(tempPictBookRewardData);
                }
            }

            // 読み終えたということ
            NetworkRequestManager.GetInstance().receiveNewPictBookCardList(result, pictBookInfo, PictBookPageDataList, PictBookRewardDataList);
        }
	}
}
