/*
 * Maps the event area's facility map button image between UHGEventAreaData and its LS holder in
 * both directions; no packing happens here.
 */
using UnityEngine;
using MsgPack;

//---------------------------------------
// イベントマップ状態確認用
//---------------------------------------
public class LSUHGEventAreaData
{
	/// <summary>
	/// Starts as an empty string on a new instance, and both converters overwrite it with the
	/// source value.
	/// </summary>
	public string facilityMapButtonImage = string.Empty;
}

//---------------------------------------
// イベントマップ状態確認用
//---------------------------------------
public static class LSUHGEventAreaDataManager
{
	// event area data
	public static LSUHGEventAreaData ConvertEventAreaDataToLS(UHGEventAreaData tmp)
	{
		LSUHGEventAreaData retDic = new LSUHGEventAreaData();
		retDic.facilityMapButtonImage = tmp.facilityMapButtonImage;

		return retDic;
	}

	public static UHGEventAreaData ConvertLSToEventAreaData(LSUHGEventAreaData tmp)
	{
		UHGEventAreaData retDic = new UHGEventAreaData();
		retDic.facilityMapButtonImage = tmp.facilityMapButtonImage;

		return retDic;
	}
}
