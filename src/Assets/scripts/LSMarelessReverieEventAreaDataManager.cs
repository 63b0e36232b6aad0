/*
 * Maps the one button image name between MarelessReverieEventAreaData and its serializable LS
 * form, where the field has a different name.
 */
using UnityEngine;

public class LSMarelessReverieEventAreaData
{
	/// <summary>
	/// This starts as an empty string, not null, until a conversion assigns it.
	/// </summary>
	public string facilityButtonImage = string.Empty;
}

public static class LSMarelessReverieEventAreaDataManager
{
	public static LSMarelessReverieEventAreaData ConvertEventAreaDataToLS( MarelessReverieEventAreaData data )
	{
		LSMarelessReverieEventAreaData lsData = new LSMarelessReverieEventAreaData();
		// A null data throws here, and a null name replaces the empty default with null.
		lsData.facilityButtonImage = data.facilityButtonImageName;
		return lsData;
	}

	public static MarelessReverieEventAreaData ConvertLSToEventAreaData( LSMarelessReverieEventAreaData lsData )
	{
		MarelessReverieEventAreaData data = new MarelessReverieEventAreaData();
		data.facilityButtonImageName = lsData.facilityButtonImage;
		return data;
	}
}
