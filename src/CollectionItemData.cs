/*
 * Parses one collection entry from JSON into its state, texts, id and image file names, and builds
 * load paths from those names. The owner stores the loaded textures on the object, and Release
 * frees them.
 */
using UnityEngine;
using System;

//--------------------------------
// アイテムデータ
//--------------------------------
public class CollectionItemData : AbstractData
{
	// アイテムの状態
	public enum STATE
	{
		/// <summary>
		/// State also ends up as NONE when the JSON has no state key.
		/// </summary>
		NONE = 0,	// 未設定
		NEW	= 1,	// New状態
		GET	= 2,	// 通常状態
	}

	// 状態
	public int state;
	// 詳細テキスト
	public string text;
	// ヒントテキスト
	public string hint;
	// 名前テキスト
	public string name;
	// アイテムID
	public int id;

	// 開いた時のアイテム画像
	public Texture2D imageTexture;

	// 詳細に出す大きい画像
	public Texture2D imageTextureLarge;

	// 開放済み画像ファイル名
	public string imageFileName;
	// 未開放画像ファイル名
	public string imageDisFileName;
	// 詳細の画像用ファイル名
	public string largeImageFileName;

	//--------------------------------
	// 画像パス
	//--------------------------------
	static readonly string PATH_COLLECTION_FORMAT = "event/item/{0}.png";
	/// <summary>
	/// Both formats take a bare file name. Normal and locked images share the item folder, and the
	/// large detail image uses the dialog folder.
	/// </summary>
	static readonly string PATH_COLLECTION_DIALOG_FORMAT = "event/dialog/{0}.png";

	//--------------------------------
	// Key文字
	//--------------------------------
	static readonly string KEY_COLL_ID					= "id";
	static readonly string KEY_COLL_STATE				= "state";
	static readonly string KEY_COLL_IMAGE_PATH			= "itemImg";
	static readonly string KEY_COLL_IMAGE_DIS_PATH		= "itemOffImg";
	static readonly string KEY_COLL_LARGE_IMAGE_PATH	= "largeItemImg";
	static readonly string KEY_COLL_TEXT				= "flavorText";
	static readonly string KEY_COLL_HINT				= "hint";
	static readonly string KEY_COLL_NAME				= "name";

	//--------------------------------
	// validateData
	//--------------------------------
	public override bool validateData()
	{
		// This accepts every item, so CollectionData's per-item check never fails because of an
		// item.
		return true;
	}

	//--------------------------------
	// json2Data
	//--------------------------------
	public override void json2Data( JSONObject jsonObject )
	{
		if( null == jsonObject )
		{
			return;
		}
		text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_COLL_TEXT, string.Empty ), false );
		// In the JSON, "@@" marks a line break. Only text and hint are converted, and name is kept
		// as sent.
		text = text.Replace("@@", "\n");
		hint = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_COLL_HINT, string.Empty ), false );
		hint = hint.Replace("@@", "\n");
		name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_COLL_NAME, string.Empty ), false );
		imageFileName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_COLL_IMAGE_PATH, string.Empty ), false );
		imageDisFileName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_COLL_IMAGE_DIS_PATH, string.Empty ), false );
		largeImageFileName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString( KEY_COLL_LARGE_IMAGE_PATH, string.Empty ), false );
		id = jsonObject.GetInt( KEY_COLL_ID, 0 );
		// State stays an int, so callers compare it against STATE values by casting.
		state = jsonObject.GetInt( KEY_COLL_STATE, 0 );
	}

	public string GetImgPath()
	{
		// An imageFileName of "a" yields "event/item/a.png".
		return string.Format( PATH_COLLECTION_FORMAT, imageFileName );
	}
	public string GetImgDisPath()
	{
		return string.Format( PATH_COLLECTION_FORMAT, imageDisFileName );
	}
	public string GetLargeImgPath()
	{
		// A largeImageFileName of "b" yields "event/dialog/b.png".
		return string.Format( PATH_COLLECTION_DIALOG_FORMAT, largeImageFileName );
	}
	public void Release()
	{
		Utils.DestroyTexture( ref imageTextureLarge );
		Utils.DestroyTexture( ref imageTexture );
		// Both fields are set to null explicitly after destruction, so later reads, or a second
		// Release, see null.
		imageTextureLarge = null;
		imageTexture = null;
	}
}
