/*
 * Asks the server to confirm moving presents and reports a move status and a confirmation text to
 * NetworkRequestManager.
 */
using System;

/// <summary>
/// プレゼント移動-確認通信
/// </summary>
public class NewPresentMovingConfirmAction : AbstractNetworkAction
{
    public void request2Server()
    {
        url = AbstractNetworkAction.HOST + "/present2/movingconfirm";
        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {

        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            // Failure reports a status of 0 and an empty string rather than null.
            NetworkRequestManager.GetInstance().ReceiveNewPresentBoxConfirm(result, 0, String.Empty);
        }
        else
        {
            // [Move status] Integer
            int moveStatus = 0;
            // A missing moveStatus stays 0, the same value that failures report.
            if (jsonObject.HasField("moveStatus"))
            {
                moveStatus = (int)jsonObject.GetField("moveStatus").n;
            }
            // [Confirm string] String
            string confirmString = String.Empty;
            if (jsonObject.HasField("confirmStr"))
            {
                confirmString = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("confirmStr", string.Empty), false);
                // Each "@@" in the converted text becomes a newline; for example, "X@@Y" becomes
                // two lines.
                confirmString = confirmString.Replace("@@", "\n");
            }
            NetworkRequestManager.GetInstance().ReceiveNewPresentBoxConfirm(result, moveStatus, confirmString);
        }
    }

}
