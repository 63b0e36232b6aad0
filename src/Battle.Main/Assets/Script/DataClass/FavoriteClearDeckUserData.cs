/*
 * Reads a favorite clear-deck entry from JSON. The base ClearDeckUserData reads its own fields
 * first, then an optional nested quest object is parsed into QuestInfo, and the entry counts as
 * valid only when its id is positive.
 */
using System.Collections.Generic;


// ------------------------------------------------------------------------------
// NOTE: スタートの時、サーバから受けたクリアデッキ(お気にリスト)リストアイテム
//  	 サーバから受けたデータはクリアデッキユーザデータに変わり
//       IndexStructStartupDeck用のデータ<List>は５枚カードを代表する
// ------------------------------------------------------------------------------
public class FavoriteClearDeckUserData : ClearDeckUserData
{
	private const string QUEST_INFO = "questInfo";
	
	/// <summary>
	/// Stays null when the JSON has no questInfo field, so code that reads it must check for null.
	/// </summary>
	public  QuestInfo questInfo;
	
	// エリアを完了した際のクエストの基本情報
	public class QuestInfo : AbstractData
	{
		private const string QUEST_TYPE = "type";
		private const string MODE = "mode";
		private const string TITLE1 = "title1";
		private const string TITLE2 = "title2";
		private const string TITLE3 = "title3";
		
		public int type = 0;
		public int mode = 0;
		public string title1 = string.Empty;
		public string title2 = string.Empty;
		public string title3 = string.Empty;
		
	    // JSONからデータを読み込む
	    public override void json2Data(JSONObject jsonObject)
	    {
			// A missing type or mode field yields 0.
			type 		= jsonObject.GetInt(QUEST_TYPE, 0);
			mode 		= jsonObject.GetInt(MODE, 0);
			// A missing title becomes an empty string before the conversion call.
			title1 = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(TITLE1, string.Empty), false);
            title2 = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(TITLE2, string.Empty), false);
            title3 = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(TITLE3, string.Empty), false);
	    }
	    
	    public override bool validateData()
	    {
	        // Any parsed quest content is accepted as valid.
	        return true;
	    }
	}
	
	
	// JSONからデータを読み込む
	public override void json2Data(JSONObject jsonObject)
	{
		base.json2Data(jsonObject);
		if (jsonObject.HasField(QUEST_INFO))
		{
			questInfo = new QuestInfo();
			JSONObject accessItemJson = jsonObject.GetField(QUEST_INFO);
			questInfo.json2Data(accessItemJson);
		}
	}
	
	public override bool validateData()
    {
		// For example, an id of 0 fails and an id of 1 passes.
		if(0 < id)
        {
            return true;  
        }
        return false;
    }
}
