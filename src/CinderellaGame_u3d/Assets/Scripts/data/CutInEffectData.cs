/*
 * Holds one cut-in effect record read from JSON: where it plays, which event it belongs to, and
 * the asset with its version. Place and event are stored as raw ints, so IsEventType compares
 * against the enum's int value.
 */
using UnityEngine;
using ExtensionsModule;

//--------------------------------------------------
/// <summary>
/// カットイン演出データ
/// </summary>
//--------------------------------------------------
public class CutInEffectData : AbstractData
{
	// 演出場所
	public enum CutInPlace
	{
		None			= 0,
		GenreSelect		= 1,
		Max,
	}

	// イベント内容
	public enum EventType
	{
		None			= 0,
		Area11_OverDrive = 1,
		Max,
	}

	// 演出場所
	public int cutInPlace;

	// イベントタイプ
	public int eventType;

	// アセット
	public string assetName;

	// アセットのバージョン
	public int assetVer;

	//--------------------------------------------------
	/// <summary>
	/// Json2Data
	/// </summary>
	//--------------------------------------------------
	public override void json2Data(JSONObject jsonObj)
	{
		// Absent place or event keys give 0, which is None in both enums, and a missing asset
		// version defaults to 1.
		cutInPlace = jsonObj.GetInt("t", 0);
		eventType = jsonObj.GetInt("e", 0);
		assetName = jsonObj.GetString("ast", string.Empty);
		assetVer = jsonObj.GetInt("astVer", 1);
	}

	//--------------------------------------------------
	/// <summary>
	/// Validate
	/// </summary>
	//--------------------------------------------------
	public override bool validateData()
	{
		return true;
	}

	//--------------------------------------------------
	/// <summary>
	/// 指定したイベントタイプか判別
	/// </summary>
	//--------------------------------------------------
	public bool IsEventType(EventType type)
	{
		return eventType == (int)type;
	}
}
