/*
 * Requests the serial list and reports it to NetworkRequestManager as SerialData objects, or null
 * on a negative result.
 */
using System.Collections;
using System.Collections.Generic;

public class ListSerialAction : AbstractNetworkAction
{
    public void request2Server()
    {
        url = AbstractNetworkAction.HOST + "/serial/list";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        if (result < 0)
        {
            NetworkRequestManager.GetInstance().recieveSendSerialList(result, null);
        }
        else
        {
            List<SerialData> list = new List<SerialData>();
            // A successful reply without a "Serial" field gives an empty list, so null is passed
            // only on failure.
            if (jsonObject.HasField("Serial"))
            {
                JSONObject jo = jsonObject.GetField("Serial");
                ArrayList sList = jo.list;
                for (int i = 0; i < sList.Count; i++)
                {
                    JSONObject sJson = (JSONObject)sList[i];
                    SerialData data = new SerialData();
                    // Each array element is copied into a new SerialData, in the server's order.
                    data.json2Data(sJson);
                    list.Add(data);
                }
            }
            NetworkRequestManager.GetInstance().recieveSendSerialList(result, list);
        }
    }
}
