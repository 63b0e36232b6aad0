using UnityEngine;

/// <summary>
/// バトル結果の後に出す追加のダイアログ (battleLogSend の "addDlgInfo")
/// </summary>
public class AddResultDialogData : AbstractData
{
	public enum DialogType
	{
		NORMAL = 0,				// 通常のダイアログ
		GET_EVENT_REWARD,		// イベント報酬の獲得
		VALENTINE,				// コレクションアイテムの獲得
	}

	public DialogType type = DialogType.NORMAL;
	public string title = string.Empty;
	public string message = string.Empty;
	public string subMessage = string.Empty;
	public string iconImageName = string.Empty;
	public Texture2D iconTexture;

	public override void json2Data(JSONObject jsonObject)
	{
		type = (DialogType)getJsonIntField(jsonObject, "type", 0);
		title = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
		message = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "msg"), true);
		subMessage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "subMsg"), true);
		iconImageName = getJsonStrField(jsonObject, "iconImg");
	}

	public bool IsExistAddDialogMessage()
	{
		return !string.IsNullOrEmpty(message);
	}

	public void Release()
	{
		if (iconTexture != null)
		{
			Object.Destroy(iconTexture);
			iconTexture = null;
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
