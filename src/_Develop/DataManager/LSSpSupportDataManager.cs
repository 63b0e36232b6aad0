/*
 * Copies an SpSupportData's group ID and its buff list into LSSpSupportData and packs it with
 * ObjectPacker. Parse unpacks such a string into LSSpSupportData and leaves conversion back to
 * SpSupportData to the caller. A null source gives an empty string, and a null or empty string
 * gives null.
 */
using System;
using System.Collections.Generic;
using MsgPack;
using LocalPersistence.Attributes;
using LocalPersistence.Serializer.MsgPack;

/// <summary>
/// LocalSave用のデータ保持クラス.
/// </summary>
public class LSSpSupportData
{
    public int groupId;
    public int numSpBuff;
    /// <summary>
    /// Holds only the non-null source buffs, so its Count can be below numSpBuff.
    /// </summary>
    public List<LSSpBuffData> spBuffDataList;
}

public class LSSpBuffData
{
    public int type;
    public int ratioValue;
    public int ratioValue2;
    public int ratioType;
    public int turn;
}

/// <summary>
/// temp save.
/// </summary>
public class LSSpSupportDataManager
{
	/// <summary>
	/// SpSupportDataのシリアライズデータをObject型で返す
	/// </summary>
	public static string MakeSaveString(SpSupportData spSupportData)
	{
		if (spSupportData == null)
		{
			return string.Empty;
		}

        var tmp = new LSSpSupportData();
        tmp.groupId = spSupportData.GroupID;
        // The list is created before the null check, so it is empty rather than null when the
        // source has no buff list, and numSpBuff then stays 0.
        tmp.spBuffDataList = new List<LSSpBuffData>();
        var spBuffDataList = spSupportData.SpBuffDataList;
        if(spBuffDataList != null)
        {
            var numSpBuff = spBuffDataList.Count;
            tmp.numSpBuff = numSpBuff;
            for (int index = 0; index < numSpBuff; index++)
            {
                var spBuffData = spBuffDataList[index];
                if(spBuffData == null)
                    continue;
                var tmpB = new LSSpBuffData();
                tmpB.type = spBuffData.Type;
                tmpB.ratioValue = spBuffData.RatioValue;
                tmpB.ratioValue2 = spBuffData.RatioValue2;
                tmpB.ratioType = spBuffData.RatioType;
                tmpB.turn = spBuffData.Turn;
                tmp.spBuffDataList.Add(tmpB);
            }
        }
		#region temp save

		var packer = new ObjectPacker();
		return packer.PackAndStringizing(tmp);
		#endregion
	}

	/// <summary>
	/// string型データをSpSupportData型データで返す
	/// </summary>
	public static LSSpSupportData Parse(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return null;
		}

		#region temp save

		var packer = new ObjectPacker();
		var buffer = packer.GetBytes(str);
        var data = packer.Unpack<LSSpSupportData>(buffer);

		#endregion
		return data;
	}
}
