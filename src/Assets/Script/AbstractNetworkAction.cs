/*
 * Sends encrypted requests to a game server through Unity's WWW and turns the encrypted reply into
 * a JSONObject for subclasses. preparePostData and preparePostBinary encrypt the payload with the
 * key stored in PlayerPrefs, openConnection builds the form in setSendData and starts wwwData, and
 * WaitForNetworkConnection waits on it while WaitForDoneProcessEx runs alongside as a stall and
 * error watchdog. The two coroutines share bDone so that only one of them reports a result: the
 * watchdog feeds a made-up result to doAction, and the main path decrypts, checks response headers
 * and common fields, then calls doAction. Static tables indexed by URLIndex choose the server
 * endpoints.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public abstract class AbstractNetworkAction
{
    /// <summary>
    /// Each value is an index into HostURL, ImageHostURL, RequestParamList, ServerInfo and
    /// ServerDomain; MAX is 31, which matches the 31 entries in each of those tables, so adding an
    /// endpoint means adding an entry to every table.
    /// </summary>
    public enum URLIndex
    {
        PROD,
        PROD_https,
        STG,
        STG2,
        STG3,
        STG4,
        STG4_W1,
        STG5,
        STG6,
        RC,
        RC_W1,
        RC_https,
        LOCAL,
        VAGRANT,
        DEV,
        DEV2,
        STG7,
        STG8,
        STG9,
        STG10,
        STG20_http,
        STG20_https,
        STG_W1,
        STG2_W1,
        STG3_W1,
        STG5_W1,
        StG6_W1,
        STG7_W1,
        STG8_W1,
        STG9_W1,
        STG10_W1,
        MAX,
    };

    /// <summary>
    /// Thresholds are compared with getVersionName2Int, the native version string with its dots
    /// removed; decryptWWW uses NO_BASE64_VERSION, REVISED_COMPRESS and REVISED_CRYPT to pick the
    /// reply format, so "1.5.5" gives 155 and uses the newest path.
    /// </summary>
    public const int NO_BASE64_VERSION = 111;
    public const int REVISED_COMPRESS = 116;
    public const int NEWSKILL_REQ_VERSION = 126;
	public const int NEWSKILL2_REQ_VERSION = 145;
	public const int REVISED_CRYPT = 155;
    public const int NEWSKILL3_REQ_VERSION = 155;
    public const int NEWSKILL4_REQ_VERSION = 164;
    public const int NEWSKILL5_REQ_VERSION = 168;
	public const int NEWSKILL6_REQ_VERSION = 317;


    /// <summary>
    /// These are values of the "result" field in a reply; checkCommonParameters turns
    /// RESULT_MAINTENANCE into a MaintenanceException.
    /// </summary>
    public const int RESULT_DATAERROR = -20000;
    public const int RESULT_SERVERERROR = -10000;
    public const int RESULT_OK = 1;
    public const int RESULT_MAINTENANCE = -999;

    public const string RESULTDATA = "result";
    public const string SECONDARY_RESULTDATA = "resultu";
    public const string SERVER_VERSION = "Version";

    /// <summary>
    /// These are short field names used in request JSON bodies and form fields; setSendData itself
    /// writes "t", "uni", "ver", "purchasetype" and "data".
    /// </summary>
    public const string POSTDATA_USERID = "i";
    public const string POSTDATA_GUESTUSERTOKEN = "t";
    public const string POSTDATA_QUESTID = "q";
    public const string POSTDATA_QUEST_MODE = "qt";
    public const string POSTDATA_CLEARDECK_QUESTID = "qi";
    public const string POSRDATA_EVENTQUESTID = "qdi";
    public const string POSTDATA_ENEMYGROUPID = "egi";
    public const string POSTDATA_STAGEQUESTID = "qsi";

    public const string POSTDATA_DEFENCEQUESTID = "esid";
    public const string POSTDATA_DEFENCEROOMID = "rmid";
    public const string POSTDATA_UNIQUE_KEY = "unikey";
    public const string POSTDATA_TIMESTAMP = "tms";
    public const string POSTDATA_RETRYCOUNT = "rcnt";

    public const string POSTDATA_DECK = "deck";

    public const string POSTDATA_HELPERUSERID = "huid";
    public const string POSTDATA_HELPERVERSION = "huver";

    public const string POSTDATA_QUEST_TRYAGAIN_INFOS = "againfs";
    public const string POSTDATA_QUEST_TRYAGAIN = "again";

    public const string POSTDATA_WORLDID = "w";
    
    public const string POSTDATA_EFFECT_REQUEST = "ew";

    public const string POSTDATA_AREAID = "a";
    public const string POSTDATA_STAGEID = "s";

    public const string POSTDATA_GACHAID = "gachaid";
    public const string POSTDATA_GACHA_KEY = "gachakey";
    public const string POSTDATA_GACHA_CRYSTAL = "crystal";
    public const string POSTDATA_GACHA_TOKEN = "evTok";

    public const string POSTDATA_PAGEID = "pg";

    public const string POSTDATA_PRESENTID = "presentid";

    public const string POSTDATA_USERCARDID = "usercardid";

    public const string POSTDATA_MATERIALBOXPUTINUSERCARDID = "userCardId";

    public const string POSTDATA_BASEUSERCARDID = "baseusercardid";
    public const string POSTDATA_BASEMATERIALCARDID = "basematcardid";

    public const string POSTDATA_SELECTCARDID = "cardId";

    public const string POSTDATA_MTRIALBOXDATA = "mtrialBoxData";

    public const string POSTDATA_FRIENDID = "friendId";
    public const string POSTDATA_CARDID = "cardId";

    public const string POSTDATA_GACHA_JOURNAL_DATA = "journal";
    public const string POSTDATA_GACHA_LOGINBONUS_DATA = "lbonus";
    public const string POSTDATA_ENCRIPTDATA = "data";
    public const string POSTDATA_REQUESTFROMUNITY = "uni";
    public const string POSTDATA_PURCHASETYPE = "purchasetype";
    public const string POSTDATA_VERSION = "ver";
    public const string POSTDATA_USERAGENT = "user-agent";
    public const string POSTDATA_CONDITION_FLG = "evcf";

    public const string COOKIE_NAME = "quiztoken";

    /// <summary>
    /// These are PlayerPrefs keys and reply field names; NETWORKHASH holds the encryption key, and
    /// DEFAULTNHASH is returned when that key has never been stored, which is how hasNHash detects
    /// that case.
    /// </summary>
    public const string USERID = "userId";
    public const string GUESTUSERTOKEN = "token";
    public const string NETWORKHASH = "nHash";
    public const string GGID = "ggid";
    public const string GPID = "gpid";
    public const string DEFAULTNHASH = "YOUR_DEFAULT_NETWORK_KEY_32CHARS";
    public const string GP_REWARD_TYPE = "type";
    public const string CLEAR_DECK_NO = "deck";
    public const string CLEAR_DECK_COMMENT = "comment";
    public const string CLEAR_DECK_QUEST_ID = "stid";

    public const string EVOL_MAP_AIM_CARD_ID = "aimCardId";

    public const string PURCHASE_SHOP_ID = "id";
    public const string PURCHASE_SHOP_PRODUCT_ID = "pid";
    public const string PURCHASE_SHOP_COUNT = "num";
    public const string PURCHASE_NOW_POINT = "nowPt";
    public const string PURCHASE_USER_HAS_COUNT = "usrHasCnt";

    /// <summary>
    /// HOST returns entry 0 whenever m_HostURL is empty, so an endpoint left as string.Empty here
    /// is only reached by assigning HOST directly.
    /// </summary>
    public static string[] HostURL = new string[]
    {
        "http://api.example" ,
        "https://api.example" ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
    };

    /// <summary>
    /// IMGHOST falls back to entry 0 of this table in the same way that HOST uses HostURL.
    /// </summary>
    public static string[] ImageHostURL = new string[]
    {
        "http://img.example" ,
        "https://img.example" ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
    };

    public static string[] RequestParamList = new string[]
    {
        string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
    };


    /// <summary>
    /// GetHostInfoName and GetImageHostInfoName return these labels in upper case for the matched
    /// index, so an empty entry yields an empty label.
    /// </summary>
    public static string[] ServerInfo = new string[]
    {
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
    };

    /// <summary>
    /// The DOMAIN getter reads entry 0 of this table, and GetHostInfoName finds that value again by
    /// searching the table.
    /// </summary>
    public static string[] ServerDomain = new string[]
    {
		"api.example" ,
		"api.example" ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
		string.Empty ,
		string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
        string.Empty ,
    };

    /// <summary>
    /// An empty string means "use entry 0 of the matching table"; the HOST, IMGHOST and DOMAIN
    /// setters write these fields.
    /// </summary>
    private static string m_HostURL = string.Empty;
	private static string m_ImageHostURL = string.Empty;
	private static string m_domain = string.Empty;

	public static bool IsFoxSdkSendConversion = false;


	/// <summary>
	/// These are the states of bDone, which is written by both WaitForNetworkConnection and
	/// WaitForDoneProcessEx to decide which of them delivers the result.
	/// </summary>
	public const int BDONE_START = 0;
	public const int BDONE_ERROR = 1;
	public const int BDONE_SUCCESS = 2;

    /// <summary>
    /// This is the number of seconds the download may go without progress before the watchdog
    /// reports a timeout.
    /// </summary>
    protected const float TIMEOUT_INTERVAL = 30;

    protected int m_networkQuestStatus;
    public int NetworkQuestStatus { get { return m_networkQuestStatus; } }

    public bool IsComplete
    {
        // The status starts at 0, so IsComplete is true for every value except 1, including before
        // any request has been made.
        get { return m_networkQuestStatus != 1; }
    }

    /// <summary>
    /// A value below zero means no user id; setSendData then needs a stored guest token or it
    /// builds no form at all.
    /// </summary>
    public static int userId = -1;
    /// <summary>
    /// sKy is reloaded from PlayerPrefs before each encrypt and decrypt, so a key stored
    /// mid-session takes effect on the next call; sIV serves the older RJ256 reply formats and
    /// sIV128 serves the RJ128 paths.
    /// </summary>
    protected string sKy;
    protected string sIV = "YOUR_32_CHARACTER_INIT_VECTOR_00";
    protected string sIV128 = "YOUR_16CHAR_IV00";
    protected string url;
    protected WWW wwwData;
    protected string encryptedPostData;
    /// <summary>
    /// Entries build up across preparePostBinary calls and are all attached by setSendData;
    /// Dictionary.Add throws if the same name is added twice.
    /// </summary>
    protected Dictionary<string, byte[]> encryptedBinaryData = new Dictionary<string, byte[]>();
	protected JSONObject postingJson;

    // for avoiding duplicated set guest token params POST.
    public bool setGuestTokenOnSendData = true;

	/// <summary>
	/// bDone and tmpTime are reset each time WaitForNetworkConnection starts.
	/// </summary>
	protected int bDone;
	protected float tmpTime;
	
	public virtual void Connect()
	{
	}

    public static string HOST
    {
        // An empty override falls back to the first HostURL entry.
        get { return string.IsNullOrEmpty(m_HostURL) ? HostURL[0] : m_HostURL; }
        set { m_HostURL = value; }
    }

	public static string IMGHOST
    {
        get { return string.IsNullOrEmpty(m_ImageHostURL) ? ImageHostURL[0] : m_ImageHostURL; }
		set { m_ImageHostURL = value; }
	}

    public static string MOVHOST
    {
        get { return IMGHOST + "/mov/"; }
    }

    public static string DOMAIN
    {
        // The getter always returns ServerDomain[0]; the setter only stores m_domain, which the
        // getter does not read.
        get { return ServerDomain[0]; }
        set { m_domain = value; }
    }

    /// <summary>
    /// The JSONObject overload prints the object back to text and forwards it, so a subclass can
    /// override whichever form it needs; the base string overload does nothing.
    /// </summary>
    protected virtual void doAction(JSONObject jsonObject) { doAction(jsonObject.print()); }
    protected virtual void doAction(string rawDecryptedData) {}

    private static string m_ServerVersion = "1.0";
    public static string ServerVersion
    {
        get { return m_ServerVersion; }
    }

	/// <summary>
	/// When both arguments are null, this returns early and any earlier encryptedPostData is kept.
	/// A supplied json object receives the fields directly, so the caller's object is changed, and
	/// every list element must be a PostData or the cast throws.
	/// </summary>
	public void preparePostData(ArrayList postDataList, JSONObject json = null)
    {
		if (postDataList == null && json == null) {
			return;
		}

        sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);

        if (json == null)
        {
            postingJson = new JSONObject();
        }
        else
        {
            postingJson = json;
        }

		if (postDataList != null) {
			for (int i = 0; i < postDataList.Count; i++) {
				PostData p = (PostData)postDataList [i];
				postingJson.AddField (p.postKey, p.postData);
			}
		}

        string jsonString = postingJson.print();
        // The whole JSON text is encrypted with RJ128 using the stored key and sIV128; setSendData
        // sends it as the "data" field.
        encryptedPostData = SimpleHash.EncryptRJ128(sKy, sIV128, jsonString);
    }

    public void preparePostBinary(string name, byte[] _bin)
    {
        // Null or empty payloads are skipped, so no empty binary field is added to the form.
        if (_bin == null || _bin.Length <= 0)
        {
            return;
        }
        sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
        encryptedBinaryData.Add(name, SimpleHash.EncryptRJ128(sKy, sIV128, _bin));
    }

    /// <summary>
    /// This returns null when there is no user id and either no stored guest token or
    /// setGuestTokenOnSendData is false; openConnection then issues a request without a form.
    /// </summary>
    private WWWForm setSendData(string encryptedValue)
    {
        WWWForm headers = new WWWForm();

        string guestUserToken = PlayerPrefs.GetString(GUESTUSERTOKEN, null);

        if (userId < 0)
        {
            if (guestUserToken != null && setGuestTokenOnSendData)
            {
                headers.AddField(POSTDATA_GUESTUSERTOKEN, guestUserToken);
            }
            else
            {
                return null;
            }
        }
        else
        {
            // With a known user id, the guest token field is added whether or not a token was
            // stored.
            headers.AddField(POSTDATA_GUESTUSERTOKEN, guestUserToken);
        }

        headers.AddField(POSTDATA_REQUESTFROMUNITY, 1);
        headers.AddField(POSTDATA_VERSION, NetworkNative.getNativeVersionName());
        
		int purase = Native.GetPurchaseType();
		headers.AddField (POSTDATA_PURCHASETYPE, purase);

        // The "data" field is added only when preparePostData produced a non-empty ciphertext.
        if (encryptedValue != null && encryptedValue != string.Empty)
        {
            headers.AddField(POSTDATA_ENCRIPTDATA, encryptedValue);
        }

        if (encryptedBinaryData.Count > 0)
        {
            foreach (var d in encryptedBinaryData)
            {
                headers.AddBinaryData(d.Key, d.Value);
            }
        }

        return headers;
    }

    /// <summary>
    /// The URL must already be set by the subclass; a null form switches WWW from a POST to a plain
    /// GET.
    /// </summary>
    protected virtual void openConnection()
    {
        WWWForm headers = setSendData(encryptedPostData);

        if (headers != null)
        {
            wwwData = new WWW(url, headers);
        }
        else
        {
            wwwData = new WWW(url);
        }
    }

    protected string decryptWWW()
    {
        // A transport error surfaces here as ConnectionException before any decryption is tried.
        if (!string.IsNullOrEmpty(wwwData.error))
        {
            throw new ConnectionException(wwwData.error);
        }

        sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
        
        string jsonText = string.Empty;

        // The checks run from the newest threshold down, so a version matches only its own format.
        // For example, 160 decrypts with RJ128 from Base64 and then gunzips; 120 decrypts with
        // RJ256 and then gunzips; 113 gunzips first and then decrypts with RJ256 without Base64;
        // 100 gunzips and then decrypts Base64 RJ256 text.
        int ver = getVersionName2Int();

        try
        {
            if (ver >= REVISED_CRYPT)
            {
                byte[] encBin = SimpleHash.DecryptRJ128Base64Byte(sKy, sIV128, wwwData.bytes);
                jsonText = SimpleHash.GzDecompress(encBin);
            }
            else if (ver >= REVISED_COMPRESS)
            {
                byte[] encBin = SimpleHash.DecryptRJ256Byte(sKy, sIV, wwwData.bytes);
                jsonText = SimpleHash.GzDecompress(encBin);
            }
            else if (ver >= NO_BASE64_VERSION)
            {
                byte[] bin = SimpleHash.GzDecompressByte(wwwData.bytes);
                jsonText = SimpleHash.DecryptRJ256WithoutBase64(sKy, sIV, bin);
            }
            else
            {
                string b64EnryptedText = SimpleHash.GzDecompress(wwwData.bytes);
                jsonText = SimpleHash.DecryptRJ256(sKy, sIV, b64EnryptedText);
            }
        }
        catch(FormatException ex)
        {
            throw new DecryptException(ex.Message);
        }
        catch(Exception ex)
        {
            throw new DecryptException(ex.Message);
        }

        // A correct decrypt always yields a reply containing the "result" key, so its absence
        // means the key or the format did not match.
        if (!jsonText.Contains(RESULTDATA))
        {
            throw new SystemException("Decryption Failed");
        }

        byte[] checksumData;
        // The hash is taken over the raw received bytes, not the decrypted text, and the digest
        // bytes also come back through checksumData for CheckID.
        string decryptedChecksum = SimpleHash.GetMd5Hash(wwwData.bytes, out checksumData);

        // If the first computed header name is present, its value must equal the reordered MD5; if
        // it is absent, a second header must be present instead, otherwise the reply is rejected.
        if (wwwData.responseHeaders.ContainsKey(GetNormal()))
        {
            string responseChecksum = (string)wwwData.responseHeaders[GetNormal()];
            string transformedChecksum = MD5ToChecksum(decryptedChecksum);

            if (responseChecksum != transformedChecksum)
            {
                throw new ResponseChecksumException();
            }
        }
        else if (!wwwData.responseHeaders.ContainsKey(GetSpecial()))
        {
            throw new ResponseChecksumException();
        }

		// This second header check does not stop the request: a mismatch, or the absence of both
		// headers, is only posted through AsyncManager as CHEAT_USER, and the decrypted text is
		// still returned.
		if (wwwData.responseHeaders.ContainsKey(GetNormal2()))
		{
			string responseID = (string)wwwData.responseHeaders[GetNormal2()];

			if(!CheckID(responseID, checksumData))
            {
				EL_Singleton<AsyncManager>.GetInstance().PostSubData (AsyncManager.PostType.CHEAT_USER, IDTypeA());	
            }
		}
		else if (!wwwData.responseHeaders.ContainsKey(GetSpecial2()))
		{
			EL_Singleton<AsyncManager>.GetInstance().PostSubData (AsyncManager.PostType.CHEAT_USER, IDTypeB());	
		}

        return jsonText;
    }

    protected JSONObject decrypt2JSON(string jsonText)
    {
        JSONObject jsonObject = new JSONObject(jsonText);
        return jsonObject;
    }

    public virtual IEnumerator WaitForNetworkConnection(System.Action<WWW> completed)
    {
		// openConnection must have been called first so that wwwData exists, because the watchdog
		// exits at once when it is null.
		bDone = BDONE_START;
		tmpTime = TIMEOUT_INTERVAL;
		if (DebugManager.IsOnDebug && EL_Singleton<DebugManager>.GetInstance().IsTimeOutExtention) {
			tmpTime = 240f;
		}

		// The watchdog runs on the BattleDataManager instance, so it keeps ticking while this
		// coroutine is suspended on wwwData.
		EL_Singleton<BattleDataManager>.GetInstance().StartCoroutine(WaitForDoneProcessEx(tmpTime, completed));

		yield return wwwData;

        // If the watchdog has already reported a timeout or error, this path stays silent to avoid
        // a second doAction call.
        if (bDone != BDONE_ERROR)
        {
			bDone = BDONE_SUCCESS;

            string decryptedString = decryptWWW();

            JSONObject jsonObject = decrypt2JSON(decryptedString);

			checkCommonParameters(jsonObject);

			// The finally block disposes wwwData even if doAction or the callback throws;
			// completed still receives the live WWW because it runs before disposal.
			try
			{
			    doAction(jsonObject);
				completed(wwwData);
			}
			finally
			{
				disposeWWW();
			}
		}
    }

    protected IEnumerator WaitForDoneProcessEx(float timeout, System.Action<WWW> completed)
    {
		// tm counts seconds without progress, and resetTime is the last progress value seen.
		float tm = 0f;
		float resetTime = 0f;
		
		while(true)
		{
			if (wwwData == null || (wwwData.isDone==true || wwwData.error!=null || bDone == BDONE_SUCCESS)) break;

			// Progress is compared at 0.001 resolution, so 0.4231 and 0.4234 both round to 423 and
			// count as no progress, while a step to 0.425 resets the timer.
			if (Mathf.RoundToInt(wwwData.progress*1000f) != Mathf.RoundToInt(resetTime*1000f))
			{
				tm = 0f;
				resetTime = wwwData.progress;
			}
			else
			{
				// Dividing by timeScale when it is above 1 counts real seconds in a sped-up game;
				// for example, deltaTime 0.04 at timeScale 2 adds 0.02, while a slowed game adds
				// its scaled deltaTime unchanged.
				tm += (Time.deltaTime)/Mathf.Max(Time.timeScale, 1f);
			}
			
			if (tm > timeout)
		    {
				// The success check keeps the timeout report from firing after the main coroutine
				// has already taken the reply.
				if (bDone != BDONE_SUCCESS)
				{
					bDone = BDONE_ERROR;
				
					try
					{
						// We notice the error by forcing to add the 'result' field as the key.
						string s = 
							"{\""+RESULTDATA+"\":" + (-100000) + "}";
						JSONObject jsonObject = new JSONObject(s);
						
						doAction(jsonObject);				
						completed(wwwData);
					}
					finally
					{
						disposeWWW();
					}
				}
			
				// Leaving here stops the error branch below from sending a second report for the
				// same request.
				yield break;
			}

			yield return new WaitForEndOfFrame();
		}

		// The loop ends on completion, success or a WWW error; only the error case reports here,
		// with result -50002, and again only if the main path has not claimed success.
		if (wwwData != null && wwwData.error != null)
		{
			if (bDone != BDONE_SUCCESS)
			{
				bDone = BDONE_ERROR;
				
				try
				{
					// We notice the error by forcing to add the 'result' field as the key.
					string s = 
						"{\""+RESULTDATA+"\":" + (-50002) + "}";
					JSONObject jsonObject = new JSONObject(s);
					
					doAction(jsonObject);
					completed(wwwData);
				}
				finally
				{
					disposeWWW();
				}
			}
		}
	}
	
    public static bool hasNHash()
    {
        string n = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
        // The fallback value comes back only when no key has been stored, so matching it means no
        // key has been saved.
        if (n == DEFAULTNHASH)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// This stores the server version for ServerVersion and then compares only major numbers:
    /// server "2.0" against client "1.9.3" throws, while "1.9" against "1.2" passes. A reply
    /// without "Version" always throws, and System.Version throws on a string it cannot parse.
    /// </summary>
    private void checkCommonParameters(JSONObject jsonObject)
    {
        // Check maintainance flag
		if ((int)jsonObject.GetField(RESULTDATA).n == RESULT_MAINTENANCE)
        {
            throw new MaintenanceException("the server is currently under maintenance");
        }

        // Version Checks
        if (jsonObject.HasField(SERVER_VERSION))
        {       
            m_ServerVersion = jsonObject.GetField(SERVER_VERSION).str;
            Version serverVer = new Version(m_ServerVersion);
            Version nativeVer = new Version(NetworkNative.getNativeVersionName());
            if (serverVer.Major > nativeVer.Major)
            {
                throw new VersionException("Version; server: " + serverVer + ", client: " + nativeVer);
            }
        }
        else
        {
            throw new VersionException("No version specified.");
        } 
    }

    public static string urlEncode(string text)
    {
        return WWW.EscapeURL(text);
    }

    public static string urlDecode(string text)
    {
        return WWW.UnEscapeURL(text);
    }

    public void throwingException(Exception e)
    {
        throw e;
    }

    public WWW getWWW()
    {
        // This returns null after disposeWWW has run.
        return wwwData;
    }

    // function to avoid leak (WWW use Dispose)
    protected void disposeWWW()
    {
        // The null check lets both coroutines call this; any call after the first does nothing.
        if (wwwData != null)
        {
            wwwData.Dispose();
            wwwData = null;
        }
    }

    private static int getVersionName2Int()
    {
        // Removing the dots turns "1.5.5" into 155 and "1.10.0" into 1100; Convert.ToInt32 throws
        // FormatException if anything other than digits remains.
        string vS = NetworkNative.getNativeVersionName();
        string vSRemDot = vS.Replace(".", string.Empty); // remove dot.
        int version = Convert.ToInt32(vSRemDot);
        return version;
    }

    /// <summary>
    /// This needs an MD5 string of at least 32 characters. It splits it into four 8-character
    /// blocks and rebuilds them as block 3, block 2 reversed, block 1, block 4 reversed;
    /// "0123456789abcdef0123456789abcdef" becomes "01234567fedcba9801234567fedcba98".
    /// </summary>
    private string MD5ToChecksum(string md5)
    {
        string ck1 = md5.Substring(0, 8);
        string ck2 = md5.Substring(8, 8);
        string ck3 = md5.Substring(16, 8);
        string ck4 = md5.Substring(24, 8);

        string ck2R = new string(ck2.Reverse().ToArray());
        string ck4R = new string(ck4.Reverse().ToArray());

        string checksum = ck3 + ck2R + ck1 + ck4R;

        return checksum;
    }

    private bool CheckID(string id , byte[] rawBytes)
    {
		// The header value is compared with the Base64 form of the digest bytes produced in
		// decryptWWW.
		string s = ConvertID(rawBytes);

		return s == id;
	}

    private string ConvertID(byte[] rawBytes)
    {
        string s = Convert.ToBase64String(rawBytes);

        // Removing '+', '=' and '/' makes, for example, "ab+c/d==" into "abcd"; the header is
        // expected in that shortened form.
        return s.Replace("+",string.Empty).Replace("=",string.Empty).Replace("/",string.Empty);
    }

    private string GetNormal()
    {
        // This Base64-decodes a fixed string, XORs it with bytes from System.Random seeded with a
        // fixed value after two discarded Next calls, and reads the result as ASCII; the output
        // depends on the runtime's Random sequence for that seed. The other header and id helpers
        // below work the same way.
        string e = "9ONRj0CGgrmCxNfr";
        byte[] b = Convert.FromBase64String(e);
        byte[] k = new byte[b.Length];

        System.Random rand = new System.Random(9425378);

        rand.Next();
        rand.Next();

        rand.NextBytes(k);

        byte[] d = new byte[b.Length];
        for(int i = 0 ; i < b.Length ; i++)
        {
            d[i] = (byte)(b[i] ^ k[i]);
        }

        string s = Encoding.ASCII.GetString(d);

        return s;
    }

    private string GetSpecial()
    {
        string e = "48jMoArvQOZbcNjJ9fBGhYVd";
        byte[] b = Convert.FromBase64String(e);
        byte[] k = new byte[b.Length];

        System.Random rand = new System.Random(893217);

        rand.Next();
        rand.Next();

        rand.NextBytes(k);

        byte[] d = new byte[b.Length];
        for(int i = 0 ; i < b.Length ; i++)
        {
            d[i] = (byte)(b[i] ^ k[i]);
        }


        string s = Encoding.ASCII.GetString(d);

        // Unlike GetNormal, this drops the last two characters of the decoded text, as do
        // GetSpecial2, IDTypeA and IDTypeB.
        return s.Remove(s.Length - 2);
    }
	
	
	
	private string GetNormal2()
	{
		string e = "xczS7oCJxyoa5ug0UE5K8KrH";
		byte[] b = Convert.FromBase64String(e);
		byte[] k = new byte[b.Length];
		
		System.Random rand = new System.Random(3472331);
		
		rand.Next();
		rand.Next();
		
		rand.NextBytes(k);
		
		byte[] d = new byte[b.Length];
		for(int i = 0 ; i < b.Length ; i++)
		{
			d[i] = (byte)(b[i] ^ k[i]);
		}
		
		string s = Encoding.ASCII.GetString(d);
		
		return s;
	}
	
	private string GetSpecial2()
	{
		string e = "oxKIUDZ4hLPdiNwUyDvKejIXI6ZA2lwe";
		byte[] b = Convert.FromBase64String(e);
		byte[] k = new byte[b.Length];
		
		System.Random rand = new System.Random(573267);
		
		rand.Next();
		rand.Next();
		
		rand.NextBytes(k);
		
		byte[] d = new byte[b.Length];
		for(int i = 0 ; i < b.Length ; i++)
		{
			d[i] = (byte)(b[i] ^ k[i]);
		}
		
		
		string s = Encoding.ASCII.GetString(d);
		
		return s.Remove(s.Length - 2);
	}
	
	private string IDTypeA()
	{
		// The returned text is the payload posted with CHEAT_USER when the second header value
		// does not match.
		string e = "8aUeUcfuitvnYpudCa4SYxWZ";
		byte[] b = Convert.FromBase64String(e);
		byte[] k = new byte[b.Length];
		
		System.Random rand = new System.Random(3479832);
		
		rand.Next();
		rand.Next();
		
		rand.NextBytes(k);
		
		byte[] d = new byte[b.Length];
		for(int i = 0 ; i < b.Length ; i++)
		{
			d[i] = (byte)(b[i] ^ k[i]);
		}
		
		string s = Encoding.ASCII.GetString(d);
		
		return s.Remove(s.Length - 2);
	}
	
	private string IDTypeB()
	{
		// The returned text is the payload posted with CHEAT_USER when neither of the second pair
		// of headers is present.
		string e = "NAJ96DptGY7qlksO2ZelZNbn";
		byte[] b = Convert.FromBase64String(e);
		byte[] k = new byte[b.Length];
		
		System.Random rand = new System.Random(9347122);
		
		rand.Next();
		rand.Next();
		
		rand.NextBytes(k);
		
		byte[] d = new byte[b.Length];
		for(int i = 0 ; i < b.Length ; i++)
		{
			d[i] = (byte)(b[i] ^ k[i]);
		}
		
		string s = Encoding.ASCII.GetString(d);
		
		return s.Remove(s.Length - 2);
	}
	
	//
	// Debug Use 
	//
    public static bool IsConnectingServer (URLIndex targetIndex)
    {
		// With no HOST override this compares HostURL[0] with the chosen entry, so PROD reports
		// true by default; the cast index must be below MAX or the lookup throws.
		return HOST == HostURL[ (int) targetIndex] ;
    }

	public static string GetHostInfoName()
	{
		// DOMAIN always returns ServerDomain[0], and IndexOf returns the first match, so PROD and
		// PROD_https sharing a domain both map to index 0; -1 for no match fails the range check
		// and gives an empty string.
		int index = Array.IndexOf(ServerDomain,DOMAIN);
		if(0<=index && index<(int)URLIndex.MAX)
		{
			return ServerInfo[index].ToUpper();
		}
		return string.Empty;
	}

	public static string GetImageHostInfoName()
	{
		// The default image host is ImageHostURL[0], which gives index 0 unless IMGHOST was set to
		// another table entry.
		int index = Array.IndexOf(ImageHostURL, IMGHOST);
		if (0 <= index && index < (int)URLIndex.MAX)
		{
			return ServerInfo[index].ToUpper();
		}
		return string.Empty;
	}
}
