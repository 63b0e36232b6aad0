/*
 * Parses a stage's release status, a map of named point totals and a presence flag from a server
 * JSON object.
 */
using System.Collections.Generic;

public class DieEventStageData : AbstractData
{
	public static readonly string RELEASE_STATUS = "release";
	public static readonly string POINTS = "points";
	public static readonly string DIETRICH = "d";

	public int        releaseStatus;
	public Dictionary<string, long> pointDict;
	public bool       isD;

    public override void json2Data(JSONObject jsonObject)
	{
		if (jsonObject == null)
        {
			return;
		}
		
		this.releaseStatus = getJsonIntField(jsonObject, RELEASE_STATUS);

		// pointDict is reset to null on every call. It stays null when the points key is absent or
		// its value comes back null, so callers must check it.
		this.pointDict = null;
		if (jsonObject.HasField(POINTS))
		{
			JSONObject pointObj = jsonObject.GetField(POINTS);
			if (pointObj != null)
			{
				this.pointDict = new Dictionary<string, long>();
				// 0: レイド枠
				// 1: エクストラ枠
				// 2: バトロワ枠

                Dictionary<string, string> dict = pointObj.ToDictionary();
                foreach (KeyValuePair<string, string> pair in dict)
                {

                    long n = 0;
                    // A value that does not parse as a long is stored as 0, e.g. "1200" gives 1200
                    // and "abc" gives 0.
                    long.TryParse(pair.Value, out n);
                    this.pointDict.Add(pair.Key, n);

				}
			}
		}
		// isD only changes when the d key exists, and any non-null value under it sets true. An
		// absent key leaves the previous value.
		if (jsonObject.HasField(DIETRICH))
		{
			JSONObject d = jsonObject.GetField(DIETRICH);
			this.isD = (d != null);
		}
	}

    public override bool validateData()
    {
        return true;
    }
}
