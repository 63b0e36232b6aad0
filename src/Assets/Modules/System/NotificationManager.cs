/*
 * Shows a web page in a native web view inside a sprite window, and turns messages sent from that
 * page into game actions. Open builds the web view, passes the saved token as a cookie, derives
 * pixel margins from screen ratios and fits the background, button and title to the same area, and
 * disables swiping. Page messages reach OnEvent as '|'-separated strings whose first field picks
 * the action: close, change scene, spawn an area-link prefab, compose a mailto link, open a
 * browser or restore purchases. Close only marks the state. The next Update destroys the web view
 * and this object, re-enables swiping and calls the close delegate once.
 */
using UnityEngine;
using System.Text;

public class NotificationManager : EL_Singleton<NotificationManager> ,IPurchase
{
    /// <summary>
    /// NONE until Open sets OPENED; Close moves OPENED to CLOSE, and Update turns CLOSE into the
    /// terminal CLOSED while tearing down.
    /// </summary>
    public enum STATE
    {
        NONE,
        OPENED,
        CLOSE,
        CLOSED,
    };

    /// <summary>
    /// Positions in the '|'-split "mailForm" message; position 0 holds the action key matched in
    /// OnEvent, and fields from MAX (4) onward are extra body pieces.
    /// </summary>
    private enum MAILFORM_INDEX
    {
        IDENTIFIER=0,   //メールアドレス
        SEND_TO,        //送信先
        SUBJECT,        //件名
        BODY,           //本文
        MAX,
    }

    private STATE state;
    private WebViewObject webViewObject = null;
    [SerializeField]
    private exSpriteBorder obj_BG;
    [SerializeField]
    private GameObject obj_button;
    [SerializeField]
    private GameObject obj_title;
    [SerializeField]
    private exSpriteFont text_title;
    [SerializeField]
    private GameObject obj_questLink;
    /// <summary>
    /// Fractions of the screen size, e.g. margine_rate_l 0.05 on a 1080-pixel-wide screen gives
    /// margine_l 54.
    /// </summary>
    public float margine_rate_l;
	public float margine_rate_t;
	public float margine_rate_r;
	public float margine_rate_b;
	int margine_l = 0;
	int margine_t = 0;
	int margine_r = 0;
	int margine_b = 0;

    /// <summary>
    /// Added to the background size after the world conversion; half of window_offset_h is also
    /// taken off the button and title height.
    /// </summary>
    public int window_offset_w =0;
    public int window_offset_h =0;

    /// <summary>
    /// Called once during teardown with result_message and m_isChangeScene, then cleared.
    /// </summary>
    private System.Action<string, bool> onCloseCompleteDelegate= null;
		
	/// <summary>
	/// Reset at the start of each message, so only the scene-changing cases pass true to the close
	/// delegate.
	/// </summary>
	private bool m_isChangeScene = false;
    private string result_message = string.Empty;

    /// <summary>
    /// Replaces any earlier handler; only the handler set at teardown time is called.
    /// </summary>
    public void SetCloseCompleteDelegate( System.Action<string, bool> handle )
    {
        onCloseCompleteDelegate = handle;
    }
    
    protected override void Initialize()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
        switch( state )
        {
            case STATE.OPENED:
                // 開き終わり待ち..
                break;
            // Close only sets CLOSE, so teardown runs here on a later frame, after the message
            // handler that asked for it has returned. Setting CLOSED first keeps this case from
            // running again.
            case STATE.CLOSE:
                // 閉じる
                state = STATE.CLOSED;
                Destroy(webViewObject.gameObject);
                webViewObject = null;
                Destroy(gameObject);
                // Re-enables swiping, matching the disable done at the end of Open.
                EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
                if( null != onCloseCompleteDelegate )
                {
                    onCloseCompleteDelegate.Invoke( result_message, m_isChangeScene );
                    onCloseCompleteDelegate = null;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>WebViewをWeb ページ開く</summary>
    public void Open(string _url, string _title, bool _useTitleBar=true)
    {
        state = STATE.OPENED;

        webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
        // Every message the page sends is routed to OnEvent.
        webViewObject.Init((msg) =>
        {
            OnEvent( msg );
        }, "", "", "");

        // Gives pages on the network domain the token saved in PlayerPrefs as the "quiztoken"
        // cookie.
        webViewObject.SetCookie(AbstractNetworkAction.DOMAIN, "quiztoken", PlayerPrefs.GetString("token"));

		_url = Utils.AddOSTypeAndVersionToURL(_url);
		
        webViewObject.LoadURL(_url);
        webViewObject.SetVisibility(true);

        // 表示領域の計算
		margine_l = (int)(Screen.width * margine_rate_l);
		margine_t = (int)(Screen.height * margine_rate_t);
		margine_r = (int)(Screen.width * margine_rate_r);
		margine_b = (int)(Screen.height * margine_rate_b);
        webViewObject.SetMargins(margine_l, margine_t, margine_r, margine_b);

        // ウィンドウサイズ設定
        Vector3 lt = new Vector3(margine_l, margine_b, 0.0f );
        Vector3 rb = new Vector3(Screen.width - margine_r, Screen.height - margine_t, 0.0f );
        Vector3 mid = ( lt + rb ) / 2.0f;

        Vector3 lt_world = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(lt);
        Vector3 rb_world = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(rb);
        Vector3 mid_world = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(mid);

        // The background takes the web view area's world size plus the offsets.
        obj_BG.width = rb_world.x - lt_world.x + window_offset_w;
        obj_BG.height = rb_world.y - lt_world.y + window_offset_h;

        // Only y moves to the area's centre; x keeps its set value.
        Vector3 pos = obj_BG.transform.localPosition;
        pos.y = mid_world.y;
        obj_BG.transform.localPosition = pos;

        // ボタン位置設定
        pos = obj_button.transform.localPosition;
        // The close button sits at the background's top-left corner, and the title shares the same
        // top edge.
        pos.y = (obj_BG.height / 2.0f)-window_offset_h/2;
        pos.x = -obj_BG.width / 2.0f;
        obj_button.transform.localPosition = pos;

        pos = obj_title.transform.localPosition;
        pos.y = (obj_BG.height / 2.0f)-window_offset_h/2;
        obj_title.transform.localPosition = pos;
        // Commit applies the new width and height to the border sprite.
        obj_BG.Commit();

        text_title.text = _title;
        text_title.Commit();
        // The layout is computed either way; without a title bar the title object is just hidden.
        if( !_useTitleBar )
        {
            obj_title.SetActive(false);
        }

        // Swiping stays off while the page is shown, keyed to this object.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
    }

    /// <summary>閉じる</summary>
    public void Close()
    {
        // Ignored unless OPENED, so repeated close messages or button presses cannot restart
        // teardown.
        if( state != STATE.OPENED )
            return;

        state = STATE.CLOSE;
    }

    /// <summary> 受け取ったメッセージ </summary>
    private void OnEvent(string msg)
    {
        string message= string.Empty;
        message = msg;

        // str[0] is the action key and the remaining fields are its arguments; an unmatched key
        // does nothing.
        string[] str = message.Split( '|' );

        // 初期化
        m_isChangeScene = false;

        switch( str[0] )
        {
            case "close_window":
                {

                    SoundManager.GetInstance().PlaySE(SoundManager.SE.Cancel);

                    result_message = str[0];

                    // 閉じる
                    Close();
                    break;
                }
			// The gacha and shop cases both load GACHA_MAIN and differ only in GachaOnShop: false
			// here, true for "buy_crystal".
			case "goto_gacha":
			{
				SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide);

				result_message = str[0];

				m_isChangeScene = true;
                //ガチャ画面へ遷移
                
                Close();
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
                EL_Singleton<GameManager>.GetInstance().GachaOnShop = false;


				break;
			}
		case "buy_crystal":
            {
                SoundManager.GetInstance().PlaySE( SoundManager.SE.Decide );
                
                result_message = str[0];

		        m_isChangeScene = true;

          		//ショップ画面へ遷移
           		Close();
         		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);    
        		EL_Singleton<GameManager>.GetInstance().GachaOnShop = true;

				break;
            }
        case "goto_guild":
            {
                SoundManager.GetInstance().PlaySE( SoundManager.SE.Decide );

                result_message = str[0];

                m_isChangeScene = true;
                //ギルド画面へ遷移
                Close();
                EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.GUILD_MAIN );
                break;
            }
		// The event and raid quest cases set no result_message, so the close delegate gets the
		// previously stored message (initially empty) with m_isChangeScene false.
		case "goto_eventquest": 
		{
			SoundManager.GetInstance().PlaySE( SoundManager.SE.Decide );

			GameObject areaLink = Resources.Load("Prefabs/System/NotificationAreaLink") as GameObject;
			GameObject.Instantiate(areaLink, new Vector3(0.0f, 2000.0f, 0.0f), Quaternion.identity);
			NotificationAreaLinkManager.GetInstance().SetInvokeType(NotificationAreaLinkManager.INVOKE.EVENTQUEST);

			Close();
			break;
		}
        case "goto_raidquest":
        {
            SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide);

            GameObject areaLink = Resources.Load("Prefabs/System/NotificationAreaLink") as GameObject;
            GameObject.Instantiate(areaLink, new Vector3(0.0f, 2000.0f, 0.0f), Quaternion.identity);
            NotificationAreaLinkManager.GetInstance().SetInvokeType(NotificationAreaLinkManager.INVOKE.RAID);

            Close();
            break;
        }
        case "goto_friend_follow" :
        {
		    SoundManager.GetInstance().PlaySE( SoundManager.SE.Decide );

		    result_message = str[0];

            m_isChangeScene = true;

	        Close();
            GameManager gm = EL_Singleton<GameManager>.GetInstance();
            // The flag is set on GameManager before ChangeScene is called.
            gm.SetIsChangeSceneFriendMinFromNotification( true );
            gm.ChangeScene(GameManager.SceneState.FRIEND_MAIN);
            break;
		}
		// Fields: str[0] is the recipient, str[1] the subject, str[2] the body; "%0D%0A" becomes
		// SYS_RETURN. The body is three returns, the message, a return and the user agent, then a
		// return and the version label with the app version. The user ID is appended to the
		// subject.
		case "support@mail.example":
		{
			// [0]  send_to
			// [1]  subject
			// [2]  body

			string userID = AbstractNetworkAction.userId.ToString();
			string userAgent = NetworkNative.getDefaultUserAgent();
			string appVersion = NetworkNative.getNativeVersionName();
			string subject		= str[1].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN"));
			string bodyString = getMailParCode( 3 );
			string bodyString2 = getMailParCode( 1 );
 
            bodyString += str[2].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN"));
 			bodyString += bodyString2 + userAgent;
			bodyString += bodyString2 + GameString.GetString( "SYS_APP_VERSION")+ appVersion;

            Application.OpenURL("mailto:" + str[0] + "?subject=" + subject + userID + "&body=" + bodyString);
            break;
		}
		// Needs at least 13 fields. The body is str[12] plus six returns, then str[3] to str[7]
		// each followed by two returns, then str[2], a return and the user agent, then a return
		// and the version.
		case "billing@mail.example":
		{
			string userID = AbstractNetworkAction.userId.ToString();
			string userAgent = NetworkNative.getDefaultUserAgent();
			string appVersion = NetworkNative.getNativeVersionName();
			string str11 = string.Empty;
			string subject = str[1].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN"));

			string bodyString = str[2].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode( 1 ) + userAgent;
			string bodyString2 = GameString.GetString ("SYS_APP_VERSION") + appVersion;

			str11 = str[12].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode( 6 );

			string bodyString3 = str11;
			bodyString3 += str[3].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);
			bodyString3 += str[4].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);
			bodyString3 += str[5].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);
			bodyString3 += str[6].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);
			bodyString3 += str[7].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);

			bodyString = bodyString3 + bodyString;
			bodyString += getMailParCode( 1 );
			bodyString += bodyString2;
			
			Application.OpenURL("mailto:" + str[0] + "?subject=" + subject + userID + "&body=" + bodyString);
			break;
		}
		// Builds the same body as the previous case, but the recipient comes from str[13], so at
		// least 14 fields are needed.
		case "sendmail":
		{
			string userID = AbstractNetworkAction.userId.ToString();
			string userAgent = NetworkNative.getDefaultUserAgent();
			string appVersion = NetworkNative.getNativeVersionName();
			string str11 = string.Empty;
			string subject = str[1].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN"));

			string bodyString = str[2].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode( 1 ) + userAgent;
			string bodyString2 = GameString.GetString("SYS_APP_VERSION") + appVersion;

			str11 =  str[12].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode( 6 );

			string bodyString3 = str[3].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);
			bodyString3 += str[4].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);
			bodyString3 += str[5].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);
			bodyString3 += str[6].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);
			bodyString3 += str[7].Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")) + getMailParCode(2);

			bodyString = str11 + bodyString3 + bodyString;
			bodyString += getMailParCode( 1 );
			bodyString += bodyString2;

			Application.OpenURL("mailto:" + str[13] + "?subject=" + subject + userID + "&body=" + bodyString);
			break;
		}
		case "goto_browser":
		{
		    // With one argument, str[1] opens in the browser; a third field of "Twitter" posts the
		    // SNS_URL_ANDROID text instead, and any other third field does nothing.
		    if (str.Length <= 2)
		    {
                Native.BootBrowser(str[1]);
		    }
		    else if (str[2] == "Twitter")
		    {
		        string url = GameString.GetString("SNS_URL_ANDROID");
		        string twitterReplaySting = string.Empty;
						string organizationTag = string.Empty;
						string postMessage = string.Format("{0}{1}{2}", organizationTag, url, twitterReplaySting);
		        SNS.Twitter.PostMessage(postMessage, SNS.Twitter.FormatType.News);
		    }
		    break;
		}
		case "kakincheck":
		{
			Native.RestorePurchasedItem( true );   
			break;
		}
		case "mailForm":
		{
			string userID = AbstractNetworkAction.userId.ToString();
			string userAgent = NetworkNative.getDefaultUserAgent();
			string appVersion = NetworkNative.getNativeVersionName();

			//送信先メールアドレス
			string mailAddress = str[(int)MAILFORM_INDEX.SEND_TO];

			//件名
			string subject = str[(int)MAILFORM_INDEX.SUBJECT];

			//本文
			StringBuilder bodyString = new StringBuilder(str[(int)MAILFORM_INDEX.BODY]);
			// Fields past BODY are rejoined with '|' so a body containing '|' survives the split,
			// e.g. "mailForm|to|subj|a|b" gives body "a|b".
			for (int i = (int)MAILFORM_INDEX.MAX; i < str.Length; i++)
			{
				bodyString.Append('|');
				bodyString.Append(str[i]);
			}

			// The user ID is appended to the subject before escaping; both subject and body are
			// percent-encoded for the mailto URL.
			subject = System.Uri.EscapeDataString(subject + userID);

			string body = bodyString.Replace("%0D%0A", GameString.GetStringNoTrim("SYS_RETURN")).ToString();
			// The user agent follows the body directly, with no line break between them.
			body += userAgent
                + GameString.GetString("SYS_APP_VERSION") + appVersion;
			body = System.Uri.EscapeDataString(body);

			Application.OpenURL("mailto:" + mailAddress + "?subject=" + subject + "&body=" + body);

			break;
		}
        }
    }

    /// <summary> 閉じる・閉じましたボタンを押下（一個だけだが、念のためEventにしておいた) </summary>
    private void OnPressedClose(EX2D_Button button)
    {
        // Goes through OnEvent so the close button gets the same sound and result message as a
        // page's close_window request.
        OnEvent("close_window");
    }

    /// <summary>
    /// Returns num copies of the SYS_RETURN string; 0 gives an empty string.
    /// </summary>
    string getMailParCode( int num )
    {
		string bodyString = string.Empty;

		for( int i=0;i<num;i++)
		{
            bodyString += GameString.GetStringNoTrim("SYS_RETURN");
		}

		return bodyString;
    }

    #region コールバック

    // 購入成功した時
    public void BuyItemComplete( string itemId )
    {
        // ステータス情報の取得
        PlayersStatus.GetInstance().NetworkRequest_UserStatusData(null);
    }

    // 購入失敗した時
    public void BuyItemError( string errType )
    {

    }

    // 購入開始した時
    public void BuyItemStart( string keyString )
    {

    }

    #endregion

    #region プロパティ

    /// <summary>
    /// True only between Open and a Close request; the CLOSE and CLOSED states report false.
    /// </summary>
    public bool IsOpened() { return state == STATE.OPENED; }

    #endregion
}
