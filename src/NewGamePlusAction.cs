/*
 * Registers a new user. request2Server posts the device id and the sign-up fields to the register
 * endpoint, and doAction stores the identity the server returns before reporting the result code.
 * On success the guest token and network hash are written to PlayerPrefs and saved, the user id
 * goes into the static AbstractNetworkAction.userId, and sKy takes the new hash. The public fields
 * below must be set before request2Server is called.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// New Game という名のユーザー作成リクエスト
/// New Game の意味が 順調に Game을 始め되도록 という意味のため使用している
/// </summary>
public class NewGamePlusAction : AbstractNetworkAction
{
	public const string POSTDATA_DEVICEID = "d";

    public bool agreement;
    public bool above18;
    public string name = "hoge";
    public int birthYear;
    public int birthMonth;
    public string inviteCode;
    public bool hasKtB;
    public int chosenCardId;
	public UserFromAttributeData userFromAttributeData;

    public void request2Server()
    {
        string deviceid = NetworkNative.getUniqueDeviceId();

		ArrayList datas = new ArrayList();
		datas.Add (new PostData(POSTDATA_DEVICEID,deviceid));
        datas.Add(new PostData("name", name));
        datas.Add(new PostData("agreement", agreement));
        datas.Add(new PostData("above18",above18));
        datas.Add(new PostData("inviteCode", inviteCode));
        datas.Add(new PostData("preRegistCode", hasKtB));
        datas.Add(new PostData("chosenCardId", chosenCardId));
        // A birthday is sent only if the year or the month is positive. The format pads the year
        // to four digits and the month to two: 2001 and 7 give "2001-07", and year 0 with month 5
        // gives "0000-05".
        if (birthYear > 0 || birthMonth > 0)
        {
            string birthday = string.Format("{0,0:D4}-{1,0:D2}", birthYear, birthMonth);
            datas.Add(new PostData("birthday", birthday));
        }

		// 成果測定情報
		if (this.userFromAttributeData != null) {
			datas.Add(new PostData("fromCode", this.userFromAttributeData.fromCode));
			datas.Add(new PostData("fromParam", this.userFromAttributeData.fromParam));
			datas.Add(new PostData("fromAffiliate", this.userFromAttributeData.fromAffiliate));
		}

		preparePostData(datas, null);
		url = AbstractNetworkAction.HOST + "/register/new-game-plus";

		openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        if (result < 0)
        {
			// When a secondary code is present, it replaces the negative primary code, so the
			// caller receives the secondary code instead.
			if( jsonObject.HasField( SECONDARY_RESULTDATA) ) {
				int _result = (int)jsonObject.GetField( SECONDARY_RESULTDATA ).n;
				result = _result;
				
			}
			NetworkRequestManager.GetInstance().recieveNewGamePlus(result);
            return;
        }

        JSONObject uTokenJson = jsonObject.GetField(GUESTUSERTOKEN);
        if (uTokenJson != null)
        {
            // 新規取得
            PlayerPrefs.SetString(AbstractNetworkAction.GUESTUSERTOKEN, uTokenJson.str);
            // A registration id is created only when the reply contains a new guest token.
            NetworkNative.createRegistrationId();
        }
        JSONObject uIDJson = jsonObject.GetField(USERID);
        if (uIDJson != null)
        {
            // 新規取得
            AbstractNetworkAction.userId = (int)uIDJson.n;
        }
        JSONObject nHJson = jsonObject.GetField(NETWORKHASH);
        if (nHJson != null)
        {
            // 新規取得
            PlayerPrefs.SetString(AbstractNetworkAction.NETWORKHASH, nHJson.str);

            //全局变量重新赋值
            sKy = nHJson.str;
        }
        PlayerPrefs.Save();
        NetworkRequestManager.GetInstance().recieveNewGamePlus(result);
    }
}
