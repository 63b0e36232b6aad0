/*
 * Adds clear decks to favorites or removes them via /clear-deck/favorite. CreatePostData joins
 * each id list into a comma-separated string under "add" or "rm", leaves out a list that is null
 * or empty, and prepares the post data. request2Server only sets the url and opens the connection,
 * so the post data comes from whatever CreatePostData last prepared.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ClearDeckPostFavoriteAction : AbstractNetworkAction
{
    private const string KEY_ADD = "add";
    private const string KEY_REMOVE = "rm";

    public void request2Server()
    {
        url = HOST + "/clear-deck/favorite";
        openConnection();
    }

    public void CreatePostData(List<long> addList, List<long> rmList)
    {
        ArrayList paramList = new ArrayList();

        // With both lists null or empty, preparePostData still runs, with an empty list.
        if (addList != null && addList.Count > 0)
        {
            StringBuilder addBuilder = new StringBuilder();
            // The loop stops one short so the last id is appended without a trailing comma: [5, 9,
            // 12] becomes "5,9,12" and [7] becomes "7".
            for (int i = 0; i < addList.Count - 1; i++)
            {
                addBuilder.Append(addList[i].ToString() + ",");
            }
            addBuilder.Append(addList[addList.Count - 1]);

            paramList.Add(new PostData(KEY_ADD, addBuilder.ToString()));
        }

        // Removal ids are joined the same way as the add list.
        if (rmList != null && rmList.Count > 0)
        {
            StringBuilder rmBuilder = new StringBuilder();
            for (int i = 0; i < rmList.Count - 1; i++)
            {
                rmBuilder.Append(rmList[i].ToString() + ",");
            }
            rmBuilder.Append(rmList[rmList.Count - 1]);

            paramList.Add(new PostData(KEY_REMOVE, rmBuilder.ToString()));
        }
        this.preparePostData(paramList, null);
    }

    protected override void doAction(JSONObject jsonObject)
    {
        // The result code reaches the manager unchanged on both branches.
        int resultNum = (int)jsonObject.GetField(RESULTDATA).n;
        if (resultNum < 0)
        {
            NetworkRequestManager.GetInstance().recieveClearDeckPostFavorite(resultNum);
            return;
        }
        NetworkRequestManager.GetInstance().recieveClearDeckPostFavorite(resultNum);
    }
}
