/*
 * Reads the guild master's background image name, portrait image name, name and message from
 * server JSON. Only the name and message pass through Unicode decoding; the two image names are
 * stored exactly as received.
 */
using UnityEngine;


public class GuildMasterData : AbstractData {
    #region 変数
    public const string GUILDMASTERIMAGE_PATH = "guildmaster";

	public string guildBgImg; // 背景画像名
	public string guildMasterImg; // ギルドマスター画像名
	public string guildMasterName; // ギルドマスターの名前
	public string guildMasterMsg; // メッセージ
	#endregion

	#region パブリックメソッド
	public override void json2Data(JSONObject jsonObject) {

		guildBgImg = getJsonStrField(jsonObject, "g_bgImg");
		guildMasterImg = getJsonStrField(jsonObject, "g_img");
		guildMasterName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "g_name"), false);
		guildMasterMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "g_msg"), false);
	}

	public void printData() {
	}
	
	public override bool validateData() {
		return true;
	}
	#endregion
}
