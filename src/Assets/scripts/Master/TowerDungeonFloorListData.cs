/*
 * Parses the floor list screen of the tower dungeon into one TowerDungeonData per floorInfo entry,
 * plus a title, a header text and a dialog message.
 */
using System.Text;
using System.Collections.Generic;

public class TowerDungeonFloorListData : AbstractData
{
    static readonly string KEY_FLOOR_INFO = "floorInfo";
    static readonly string KEY_FLOOR_LIST_DISPLAY_TEXT = "viewDesc";
    static readonly string KEY_FLOOR_LIST_TITLE = "viewTitle";
    static readonly string KEY_FLOOR_DIALOG_MESSEAGE = "dialogMsg";

	public List<TowerDungeonData> towerDungeonFloorList = new List<TowerDungeonData>();
	public string towerDungeonFloorDisplayText = string.Empty; 		//タワーダンジョン フロアリスト上部の説明テキスト
	public string towerDungeonFloorTitle = string.Empty; 	// フロア選択ダイアログ タイトル
	public string dialogText  = string.Empty; // フロア選択ダイアログ 説明テキスト
		
	public TowerDungeonFloorListData()
	{
		
	}

	public override bool validateData ()
	{
		return true;
	}

	public override void json2Data (JSONObject jsonObject)
	{
		this.towerDungeonFloorList = jsonObject.GetDataList<TowerDungeonData>(KEY_FLOOR_INFO);
		// Each text is first converted by convertJSONUnicode2UTF8 and then passed through
		// Utils.ReplaceReturnCodeToLocal, in that order; a missing key is read as an empty string.
		this.towerDungeonFloorTitle = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8(jsonObject.GetString(KEY_FLOOR_LIST_TITLE, string.Empty)));
		this.towerDungeonFloorDisplayText = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8(jsonObject.GetString(KEY_FLOOR_LIST_DISPLAY_TEXT, string.Empty)));
		this.dialogText = Utils.ReplaceReturnCodeToLocal(convertJSONUnicode2UTF8(jsonObject.GetString(KEY_FLOOR_DIALOG_MESSEAGE, string.Empty)));
	}
}
