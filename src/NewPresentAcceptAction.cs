/*
 * Accepts presents and reports the resulting present states, any level-ups and a display message
 * to NetworkRequestManager.
 */
using System;
using System.Collections;

/// <summary>
/// プレゼント受領
/// </summary>
public class NewPresentAcceptAction : AbstractNetworkAction
{
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/present2/accept";
        openConnection();
    }

	protected override void doAction(JSONObject jsonObject)
	{
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        // [Present] List
        ArrayList presentDataList = new ArrayList();
        ArrayList levelDataList = new ArrayList();
        string resultMessage = string.Empty;
        // The payload is parsed only when the result is positive. A result of zero or below keeps
        // the empty lists and message, and if SECONDARY_RESULTDATA exists, that code is reported
        // instead.
        if (result > 0) 
        {
			presentDataList = JsonManager.parseJson("State", jsonObject);
            
            if (jsonObject.HasField("levelUpListToPresent"))
            {
                ArrayList list = jsonObject.GetField("levelUpListToPresent").list;
                foreach (JSONObject jso in list)
                {
                    LevelData data = new LevelData();
                    data.json2Data(jso);
                    // Level-up parsing stops at the first entry with lv 0, so that entry and every
                    // later one are left out.
                    if (data.lv == 0)
                    {
                        break;
                    }
                    levelDataList.Add(data);
                }
            }
            // [Result message] string
            if (jsonObject.HasField("rsltMsg"))
            {
                resultMessage = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("rsltMsg", string.Empty), false);
                // After the Unicode conversion, each "@@" becomes a newline, so "A@@B" is shown as
                // two lines.
                resultMessage = resultMessage.Replace("@@", "\n");
            }
        } 
        else if( jsonObject.HasField(SECONDARY_RESULTDATA) ) 
		{
			int _result = (int)jsonObject.GetField( SECONDARY_RESULTDATA ).n;
			result = _result;			
		}

        NetworkRequestManager.GetInstance().ReceiveNewPresentBoxAccept(result, presentDataList, levelDataList, resultMessage);
	}

}
