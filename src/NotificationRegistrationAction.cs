/// <summary>
/// Registers the device for notifications and reports a single result code to
/// NetworkRequestManager. A negative RESULTDATA is reported as it is. A positive result can still
/// be overridden: if SECONDARY_RESULTDATA is present and negative, that code is reported instead. A
/// result of exactly 0 skips the secondary check. Each reply leads to exactly one report.
/// </summary>
public class NotificationRegistrationAction : AbstractNetworkAction
{
    public const string POSTDATA_MAINTOKEN = "mainToken";
    public const string POSTDATA_REGISTRATIONID = "registerId";
    public const string POSTDATA_CLIENTVER = "clientVer";

    public void request2Server()
    {
        //urlを決める
        url = AbstractNetworkAction.HOST + "/notification/register";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        if (result < 0)
        {
            NetworkRequestManager.GetInstance().recieveNotificationRegistration(result);
        }
        else
        {
            //成功の場合は２次で判定することもあるので
            if ((result > 0) && jsonObject.HasField(SECONDARY_RESULTDATA))
            {
                int secondResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                if (secondResult < 0)
                {
                    NetworkRequestManager.GetInstance().recieveNotificationRegistration(secondResult);
                    return;
                }
            }
            NetworkRequestManager.GetInstance().recieveNotificationRegistration(result);
        }
    }
}
