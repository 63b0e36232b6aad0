/*
 * Starts moving presents and reports the server's move status and confirmation text. Parsing
 * matches the moving-confirm action, and the result goes to ReceiveNewPresentBoxMovingStart.
 */
using System;

/// <summary>
/// プレゼント移動開始
/// </summary>
public class NewPresentMovingStartAction : AbstractNetworkAction
{
    public void request2Server()
    {
        this.url = AbstractNetworkAction.HOST + "/present2/movingstart";
        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {

        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            // On failure a status of 0 and an empty string are sent, never null.
            NetworkRequestManager.GetInstance().ReceiveNewPresentBoxMovingStart(result, 0, String.Empty);
        }
        else
        {
            // [Move status] Integer
            int moveStatus = 0;
            if (jsonObject.HasField("moveStatus"))
            {
                moveStatus = (int)jsonObject.GetField("moveStatus").n;
            }
            // [Confirm string] String
            string confirmString = String.Empty;
            if (jsonObject.HasField("confirmStr"))
            {
                // The text is converted from its JSON Unicode form, then each "@@" is replaced
                // with a newline for display.
                confirmString = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("confirmStr", string.Empty), false);
                confirmString = confirmString.Replace("@@", "\n");
            }
            NetworkRequestManager.GetInstance().ReceiveNewPresentBoxMovingStart(result, moveStatus, confirmString);
        }
    }
}
