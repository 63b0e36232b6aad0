/*
 * Fetches one page of the present box and reports the present list together with the overall
 * total, the page count and the filtered total.
 */
using System.Collections;

/// <summary>
/// プレゼント一覧
/// </summary>
public class NewPresentListAction : AbstractNetworkAction
{
    public const string POSTDATA_CATEGORYID = "category1";
    public const string POSTDATA_ATTR = "attr";
    public const string POSTDATA_CARDTYPE = "cardType";
    public const string POSTDATA_ZERO = "zero";

    public void request2Server()
    {
        //urlを決める
        url = AbstractNetworkAction.HOST + "/present2/list";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            // Failure sends zeros for both totals and the page count, and null for the list.
            NetworkRequestManager.GetInstance().ReceiveNewPresentBoxList(result, 0, 0, null, 0);
        }
        else
        {
            ArrayList presentDataList = JsonManager.parseJson("Present", jsonObject);

            // Each count defaults to 0 when its field is missing, so a partial reply is still
            // reported.
            int maxPage = 0;
            if (jsonObject.HasField("pagemax"))
            {
                maxPage = (int)jsonObject.GetField("pagemax").n;
            }

            int total = 0;
            if (jsonObject.HasField("total"))
            {
                total = (int)jsonObject.GetField("total").n;
            }

            // fTotal is kept separate from total. The receiver takes total before maxPage, and
            // filteredTotal last, so the argument order matters.
            int filteredTotal = 0;
            if (jsonObject.HasField("fTotal"))
            {
                filteredTotal = (int)jsonObject.GetField("fTotal").n;
            }

            NetworkRequestManager.GetInstance().ReceiveNewPresentBoxList(result,total, maxPage, presentDataList, filteredTotal);
            
        }
    }
}
