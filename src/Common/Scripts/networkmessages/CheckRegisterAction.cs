/*
 * Handles the /register/checkregister reply. It first copies optional display flags into the
 * PlayersStatus singleton and gathers the present-box migration fields into a
 * NewPresentStatusData, and only then checks the result code. A negative result reports the
 * secondary code, or the primary one, with -1 and null for everything else. Otherwise the user id
 * goes into the shared static AbstractNetworkAction.userId, any linked account is parsed, a
 * non-empty user name is saved, and all of it reaches
 * NetworkRequestManager.recieveCheckRegistered.
 */
using UnityEngine;

public class CheckRegisterAction : AbstractNetworkAction
{
	public enum TALK_FORMAT_STATUS
	{
		CLOSE = 0,
		OPEN = 1,
	};

	public enum TALK_MEMOREIS
	{
		CLOSE = 0,
		OPEN = 1,
	}

	// 引き継ぎ時の関数となるため、カード進化フラグの取得をした場合はここで取得する
	private const string CARD_EVOL_HINT_FLAG = "evolveHint";
	
	private const string VIEW_NEW_GAME_PLUS = "viewNewGamePlus";
	private const string VIEW_TIPS_FLAG = "viewTips";
	private const string VIEW_TIPS_FADEIN_DELAY = "viewTipsFadeinDelay";
	// パワーアップ画面表示フラグ
	private const string DECK_PLUS_STATUS_FLAG = "deckPlusStatusFlg";
	private const string QUEST_MENU_PLUS_FLAG = "questMenuPlus";
	private const string PVN_CONTINUE_DISABLED = "pvnContinueDisabled";
	private const string USER_NAME = "userName";
	
//	機種変更バージョン
	private const string PRESENT_MOVE_STATUS = "presentMoveStatus";
	private const string RETRY_PRESENT_MOVE_CHECK = "retryPresentMoveCheck";
	/// <summary>
	/// Fallback retry interval for when the reply has no retryPresentMoveCheck;
	/// NewPresentStatusData starts from the same value.
	/// </summary>
	public const int DEFAULT_RETRY_PRESENT_MOVE_INTERVAL = 60;
	private const string PRESENT_MOVE_TEXT  = "presentMovingStr";

    public int stageId;

	public CheckRegisterAction()
	{
	}

	// 紹介機能のAPI有効判定
	public static bool IsEnableInvite()
	{
		// Fixed to true in this code, so the invite check never disables the feature.
		return true;
	}

    // サーフィアルコード入力機能のAPI有効判定
    public static bool IsEnableSerialCode()
    {
        // Fixed to true in this code, like IsEnableInvite.
        return true;
    }

	public void request2Server() {
        url = HOST + "/register/checkregister";
        openConnection();
    }

    protected override void doAction(JSONObject jsonObject) {
		if (jsonObject != null)
		{
			// Each flag block writes to PlayersStatus only when its field is present, so a missing
			// field leaves the earlier value in place. Numeric JSON values are truncated to int by
			// the cast.
			if (jsonObject.HasField(CARD_EVOL_HINT_FLAG))
			{
				// カード進化フラグを取得する
				EL_Singleton<PlayersStatus>.GetInstance().SetCardEvolHintEnabled((int)jsonObject.GetField(CARD_EVOL_HINT_FLAG).n);
			}
		}
		if (jsonObject != null) {
			if (jsonObject.HasField(VIEW_NEW_GAME_PLUS)) {
				EL_Singleton<PlayersStatus>.GetInstance().SetViewNewGamePlusFlag((int)jsonObject.GetField(VIEW_NEW_GAME_PLUS).n);
			}
		}
		
		if (jsonObject != null) {
			if (jsonObject.HasField(VIEW_TIPS_FLAG)) {
				EL_Singleton<PlayersStatus>.GetInstance().SetViewTipsEnabled((int)jsonObject.GetField(VIEW_TIPS_FLAG).n);
			}
		}
		
		if (jsonObject != null) {
			if (jsonObject.HasField(VIEW_TIPS_FADEIN_DELAY)) {
				// The fade-in delay keeps its fractional part as a float, unlike the integer
				// flags.
				EL_Singleton<PlayersStatus>.GetInstance().SetViewTipsFadeinDelay((float)jsonObject.GetField(VIEW_TIPS_FADEIN_DELAY).n);
			}
		}
		
		// パワーアップ画面表示フラグ
		if(jsonObject != null)
		{
			if(jsonObject.HasField(DECK_PLUS_STATUS_FLAG))
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetDeckPlusStatusEnabled((int)jsonObject.GetField(DECK_PLUS_STATUS_FLAG).n);
			}
		}

		if(jsonObject != null)
		{
			if(jsonObject.HasField(QUEST_MENU_PLUS_FLAG))
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetQuestMenuPlusEnabled((int)jsonObject.GetField(QUEST_MENU_PLUS_FLAG).n);
			}
		}
		
		if(jsonObject != null)
		{
			if(jsonObject.HasField(PVN_CONTINUE_DISABLED))
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetPvnContinueDisabled((int)jsonObject.GetField(PVN_CONTINUE_DISABLED).n);
			}
		}

	
//		機種変更関係に作成したデータのパース処理。
		int retryPresentMoveCheck = DEFAULT_RETRY_PRESENT_MOVE_INTERVAL;
		// Migration values start at their defaults (retry 60, status 0, empty texts), and each is
		// replaced only when the reply carries its field.
		if (jsonObject != null) {
			if(jsonObject.HasField(RETRY_PRESENT_MOVE_CHECK)) {
				// GetInt also falls back to 60 if the field cannot be read as an int.
				retryPresentMoveCheck = jsonObject.GetInt(RETRY_PRESENT_MOVE_CHECK, DEFAULT_RETRY_PRESENT_MOVE_INTERVAL);
			}
		}
		
		int presentMoveStatus = 0;
		if (jsonObject != null) {
			if(jsonObject.HasField(PRESENT_MOVE_STATUS)) {
				presentMoveStatus = jsonObject.GetInt(PRESENT_MOVE_STATUS, 0);
			}
		}
		
		string presentMoveText = string.Empty;
		if (jsonObject != null) {
			if(jsonObject.HasField(PRESENT_MOVE_TEXT)) {
				presentMoveText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(PRESENT_MOVE_TEXT, string.Empty), false);
				// Server text marks line breaks with @@, so "A@@B" becomes A, a newline, then B.
				presentMoveText = presentMoveText.Replace("@@","\n");
			}
		}

		string mailAddr = string.Empty;
		if (jsonObject != null) {
			if(jsonObject.HasField("presentMovingSupportMailAddr")) {
				// The address is decoded but, unlike the other mail texts, gets no @@ replacement.
				mailAddr = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("presentMovingSupportMailAddr", string.Empty), false);
			}
		}
		
		string mailSubject = string.Empty;
		if (jsonObject != null) {
			if(jsonObject.HasField("presentMovingSupportMailSubject")) {
				mailSubject = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString("presentMovingSupportMailSubject", string.Empty), false);
				mailSubject = mailSubject.Replace("@@","\n");
			}
		}
		
		string mailBody = string.Empty;
		if (jsonObject != null) {
			if(jsonObject.HasField("presentMovingSupportMailBody")) {
				mailBody = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString("presentMovingSupportMailBody", string.Empty), false);
				mailBody = mailBody.Replace("@@","\n");
			}
		}
		
		string mailLinkTitle = string.Empty;
		if (jsonObject != null) {
			if(jsonObject.HasField("presentMovingSupportMailLinkTitle")) {
				mailLinkTitle = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString("presentMovingSupportMailLinkTitle", string.Empty), false);
				mailLinkTitle = mailLinkTitle.Replace("@@","\n");
			}
		}
		
		NewPresentStatusData newPresentData = new NewPresentStatusData();
		newPresentData.retryMoveCheck = retryPresentMoveCheck;
		newPresentData.moveStatus = presentMoveStatus;
		
		// Data整形
		newPresentData.moveText = presentMoveText;
		
		// 移行メール作成
		newPresentData.mailAddr = mailAddr;
		newPresentData.mailSubject = mailSubject;
		newPresentData.mailBody = mailBody;
		newPresentData.mailLinkTitle = mailLinkTitle;
		
		
		// The result code is read only after the flags and migration data are handled, so those
		// PlayersStatus updates happen even on a negative result. From here on the reply must be
		// non-null and carry the result field.
		int resultNum = (int)jsonObject.GetField(RESULTDATA).n;

        if(resultNum < 0)
        {
			// STOPPERコード違い
			int resultNum2;
			// On failure the secondary code takes the primary's place, and -1 and null stand in
			// for user id, account data, secondary code and migration data.
			if(jsonObject.HasField(SECONDARY_RESULTDATA)){
				resultNum2 = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recieveCheckRegistered(resultNum2, -1, null, -1, null);
			} else {
                NetworkRequestManager.GetInstance().recieveCheckRegistered(resultNum, -1, null, -1, null);
			}
            return;
        }

        int userId = (int)jsonObject.GetField(USERID).n;
        // Stored in a static field, so every network action shares this user id from now on.
        AbstractNetworkAction.userId = userId;

        AdvancedUserData advancedUserData = null;
        // QuizUser wins when both fields are present: only it is parsed, with type 3. GoogleUser
        // gets type 4, and with neither field the account data stays null.
        if (jsonObject.HasField("QuizUser")){
            advancedUserData = new AdvancedUserData();
			advancedUserData.type = 3;
			advancedUserData.json2Data(jsonObject.GetField("QuizUser"));
        } else if (jsonObject.HasField("GoogleUser")) {
            advancedUserData = new AdvancedUserData();
			advancedUserData.type = 4;
			advancedUserData.json2Data(jsonObject.GetField("GoogleUser"));
        }
        
		// On success the secondary code is passed on as well, or -1 when the reply lacks it.
		int secondaryCode = jsonObject.GetInt(SECONDARY_RESULTDATA, -1);
		
		string playerName = AbstractData.convertJSONUnicode2UTF8(jsonObject.GetString(USER_NAME, string.Empty));
		// An empty or missing name leaves the stored UserName unchanged.
		if((playerName != null) && (playerName.Length > 0)) {
			EL_Singleton<PlayersStatus>.GetInstance().UserName = playerName;
		}
        NetworkRequestManager.GetInstance().recieveCheckRegistered(resultNum, userId, advancedUserData, secondaryCode, newPresentData);
    }
}
