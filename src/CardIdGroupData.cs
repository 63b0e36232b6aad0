/*
 * Reads a JSON array of groupId and cardIds entries into a dictionary from group ID to the
 * comma-separated ID string, then hands it to DeserializeId for decoding.
 */
using System.Collections.Generic;

/*
 * カードIDグループデータクラス
 * 提供：サーバ
 * 主にガチャで使用
 */
public class CardIdGroupData : IdContainer
{
	// 定数
	private string KEY_GROUP_ID = "groupId";	// グループID
	private string KEY_IDS = "cardIds";		// カードIDリスト、カンマ区切り
	
	// コンストラクタ
	public CardIdGroupData()
	{
	}
	
	// JSONからデータを読み込む
	public override void json2Data(JSONObject jsonObj)
	{
		if(jsonObj == null) return;
		
		Dictionary<int, string> dataDic = new Dictionary<int, string>();
		System.Collections.ArrayList jsonList = jsonObj.list;
		if(jsonList != null && jsonList.Count > 0)
		{
			for(int i=0; i<jsonList.Count; i++)
			{
				int groupId = jsonObj[i].GetInt(KEY_GROUP_ID, 0);
				string caseIDs = jsonObj[i].GetString(KEY_IDS, string.Empty);
				if(string.IsNullOrEmpty(caseIDs)) continue;
				// Entries with an empty ID string are skipped first. Dictionary.Add throws on a
				// repeated groupId, so each group must appear only once.
				dataDic.Add(groupId, caseIDs);
			}
		}
		// デコード作業
		DeserializeId(dataDic);
    }
	
	public override bool validateData()
	{
		return true;
	}
}
