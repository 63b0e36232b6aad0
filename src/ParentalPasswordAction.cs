/// <summary>
/// Sets or checks the parental password, choosing the endpoint from type. TYPE_CHECKPASSWORD (1)
/// selects the check URL; any other value, including the default 0, selects the set URL. On a
/// negative result the secondary code replaces it when present, and null is reported. On success a
/// UserStatusData is built from "UserStatus" if that field exists; otherwise null is sent.
/// </summary>
public class ParentalPasswordAction : AbstractNetworkAction
{
    public const int TYPE_SETORUPDATEPASSWORD = 0;
    public const int TYPE_CHECKPASSWORD = 1;

    public int type;

    public void request2Server()
    {
        if (type == TYPE_CHECKPASSWORD)
        {
            url = AbstractNetworkAction.HOST + "/parentalpassword/checkpassword";
        }
        else
        {
            url = AbstractNetworkAction.HOST + "/parentalpassword/setpassword";
        }

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        if (result < 0)
        {
            if (jsonObject.HasField(SECONDARY_RESULTDATA))
            {
                result = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
            }
            NetworkRequestManager.GetInstance().recieveParentalPassword(result, null);
        }
        else
        {
            UserStatusData userStatusData = null;
            if (jsonObject.HasField("UserStatus"))
            {
                userStatusData = new UserStatusData();
                userStatusData.json2User(jsonObject.GetField("UserStatus"));
            }            

            NetworkRequestManager.GetInstance().recieveParentalPassword(result, userStatusData);
        }
    }
}
