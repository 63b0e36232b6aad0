/*
 * Creates an account through /register/create. request2Server packs the device id, name, consent
 * flags, invite and card choice, an optional birthday and optional referral attributes into post
 * data before opening the connection. On success the guest token and network hash from the reply
 * are written to PlayerPrefs. The user id goes into the shared static userId and the hash also
 * into sKy, and PlayerPrefs is saved before the manager gets the result.
 */
using UnityEngine;
using System.Collections;


public class CreateUserAction : AbstractNetworkAction
{
    /// <summary>
    /// These public fields are read when request2Server runs, so they must be set before it is
    /// called.
    /// </summary>
    public string name = "hoge";
    public bool agreement;
    public bool above18;
    public int birthYear;
    public int birthMonth;
    public string inviteCode;
    public bool hasKtB;
    public int chosenCardId;
    public UserFromAttributeData userFromAttributeData;

	public const string POSTDATA_DEVICEID = "d";
    public CreateUserAction()
    {
    }

    public void request2Server() {
        string deviceId = NetworkNative.getUniqueDeviceId();

        ArrayList paramList = new ArrayList();
        paramList.Add(new PostData(POSTDATA_DEVICEID, deviceId));
        paramList.Add(new PostData("name", name));
        paramList.Add(new PostData("agreement", agreement));
        paramList.Add(new PostData("above18", above18));
        paramList.Add(new PostData("inviteCode", inviteCode));
        paramList.Add(new PostData("preRegistCode", hasKtB));
        paramList.Add(new PostData("chosenCardId", chosenCardId));
        // A birthday is sent when either part is positive, as a zero-padded year-month string:
        // 1995 and 3 give "1995-03", while 0 and 7 give "0000-07".
        if (birthYear > 0  || birthMonth > 0 ) {
            string birthday = string.Format("{0,0:D4}-{1,0:D2}",birthYear, birthMonth);
            paramList.Add(new PostData("birthday", birthday));
        }
        
        if(userFromAttributeData!=null){
        	paramList.Add(new PostData("fromCode", userFromAttributeData.fromCode));
            paramList.Add(new PostData("fromParam", userFromAttributeData.fromParam));
            paramList.Add(new PostData("fromAffiliate", userFromAttributeData.fromAffiliate));
        }
        // Post data is prepared before the url is set and the connection opened.
        this.preparePostData(paramList, null);
        
        url = HOST + "/register/create";
        openConnection();
    }

    protected override void doAction(JSONObject jsonObject) {
        int resultNum = (int)jsonObject.GetField(RESULTDATA).n;

        if(resultNum < 0) {
            // A secondary code, when present, replaces the negative primary code in the report.
            if(jsonObject.HasField(SECONDARY_RESULTDATA)) {
                int altResultNum = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                resultNum = altResultNum;
            }
			NetworkRequestManager.GetInstance().recieveRegisterUser(resultNum);
            return;
        }

        JSONObject guestUserToken = jsonObject.GetField(GUESTUSERTOKEN);
        // The token is stored and createRegistrationId called only when the reply carries a token.
        if(guestUserToken != null) {
            PlayerPrefs.SetString(GUESTUSERTOKEN, guestUserToken.str);
            NetworkNative.createRegistrationId();
        }

        JSONObject userIdObject = jsonObject.GetField(USERID);
        if(userIdObject != null) {
            AbstractNetworkAction.userId = (int)userIdObject.n;
        }

        JSONObject networkHashObject = jsonObject.GetField(NETWORKHASH);
        if(networkHashObject != null) {
            PlayerPrefs.SetString(NETWORKHASH, networkHashObject.str);
            // The hash is kept both in PlayerPrefs and in sKy for use in the running session.
            sKy = networkHashObject.str;
        }

        // One Save persists both the token and the hash written above.
        PlayerPrefs.Save();

        NetworkRequestManager.GetInstance().recieveRegisterUser(resultNum);
    }
}
