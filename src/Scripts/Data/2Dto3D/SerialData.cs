/*
 * Holds one serial-code entry read from JSON. json2Data overwrites every field on each call, so
 * nothing from an earlier parse survives. validateData accepts any parsed result. ToString joins
 * all fields into one line of labelled values.
 */
using UnityEngine;


/// <summary>
/// シリアルコードのデータクラス
/// </summary>
public class SerialData : AbstractData
{
	//----------------------------------------
	/// シリアルコードの確定情報識別ＩＤ
    public int    id       = 0;
	
	/// シリアルコードの確定情報識別タイトル
    public string title    = string.Empty;
	
	/// シリアルコードの確定情報識別インフォ
    public string info     = string.Empty;

	/// シリアルコードの確定情報鍵桁数
    public int    inputLen = 0;
	
	/// シリアルコードの確定情報付与メッセージ
    public string presentMsg = string.Empty;
	
	/// シリアルコードの確定情報
	public string endDate = string.Empty;
	
	/// カードＩＤ
    public int    cardId = 0;
	
	/// ゲームマネー
    public int    money = 0;
	
	/// クリスタル
    public int    crystal = 0;
	
	/// フレンドポイント
    public int friendPoint = 0;

	// JSON設定
	/// <summary>
	/// JSONデータの変換
	/// </summary>
	/// <param name="jsonObject">JSONデータの変換を行うオブジェクト</param>
    public override void json2Data (JSONObject jsonObject)
    {
        // Integer fields pass 0 as the last argument, the same value the fields start with.
        id        = getJsonIntField ( jsonObject, "id", 0);
        // Each text field goes through the same conversion with false, unlike the integer fields,
        // which are read directly.
        title     = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField ( jsonObject, "title"),false);
        info      = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField ( jsonObject, "info"),false);
        inputLen  = getJsonIntField ( jsonObject, "inputLen", 0);
        presentMsg  = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField ( jsonObject, "presentMsg"),false);
        endDate     = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField ( jsonObject, "endDate"),false);

        // The reward amounts are read the same way as id.
        cardId  = getJsonIntField ( jsonObject, "cardId", 0);
        money   = getJsonIntField ( jsonObject, "money", 0);
        crystal = getJsonIntField ( jsonObject, "crystal", 0);
        friendPoint = getJsonIntField ( jsonObject, "friendPoint", 0);
	}

	/// <summary>
	/// JSONデータの変換チェック
	/// </summary>
	/// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
    public override bool validateData()
    {
		// Always true, so a zero id or an empty title is never rejected here.
		return true;
	}
	
	/// <summary>
	/// コードデータを文字列として返します
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="SerialData"/>.</returns>
	public override string ToString ()
	{
		// Fields appear in declaration order as " name:value" with a leading space, e.g. " id:3
		// title:…"; an empty string leaves nothing after its colon.
		return " id:"+id+" title:"+title+" info:"+info+" inputLen:"+inputLen+
					   " presentMsg:"+presentMsg+" endDate:"+endDate+" cardId:"+cardId+" money:"+money+" crystal:"+crystal+" friendPoint:"+friendPoint;
	}
}
