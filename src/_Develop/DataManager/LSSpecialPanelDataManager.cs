/*
 * Packs a SpecialPanelData into a string with ObjectPacker after SpecialPanelData's own
 * GetConvertedSpecialPanelDataToLS builds the LSSpecialPanelData. Parse unpacks such a string back
 * into LSSpecialPanelData. A null source gives an empty string, and a null or empty string gives
 * null.
 */
using System;
using System.Collections.Generic;
using MsgPack;
using LocalPersistence.Attributes;
using LocalPersistence.Serializer.MsgPack;

/// <summary>
/// LS用 SpecialPanel保存用
/// </summary>
public class LSSpecialPanelData
{
	public int Prob;
	public int GroupId;
	public int probLength;
	/// <summary>
	/// LSSpecialPanelData is also stored in LSSupportBattleActionData.spPanelDataList, so changing
	/// its fields changes that packed shape too.
	/// </summary>
	public List<LSSpPanelProbData> spPanelProbDataList;
}
public class LSSpPanelProbData
{
	public int Prob;
	public int Type;
	public int RatioType;
	public int RatioValue;	
	public List<int> Types;	
	public Dictionary<int, int> RatioTypeDic;
	public Dictionary<int, int> RatioValueDic;
	public Dictionary<int, int> RatioValueSubDic;
	public Dictionary<int, int> RatioValueExtDic;
}
public class LSSpecialPanelDataManager
{
	/// <summary>
	/// SpecialPanelDataのシリアライズデータをObject型で返す
	/// </summary>
	public static string MakeSaveString(SpecialPanelData sPanelData)
	{
		if (sPanelData == null)
		{
			return string.Empty;
		}

		LSSpecialPanelData tmp = new LSSpecialPanelData();

        // Which fields get set depends entirely on GetConvertedSpecialPanelDataToLS.
        tmp = sPanelData.GetConvertedSpecialPanelDataToLS();

		#region temp save

		var packer = new ObjectPacker();
		return packer.PackAndStringizing(tmp);
		#endregion
	}
	
	/// <summary>
	/// string型データをSpecialPanelData型データで返す
	/// </summary>
	public static LSSpecialPanelData Parse(string str)
	{
        if (string.IsNullOrEmpty(str))
        {
            return null;
        }
		#region temp save

		var packer = new ObjectPacker();
		var buffer = packer.GetBytes(str);
		var data = packer.Unpack<LSSpecialPanelData>(buffer);

		#endregion
		return data;
	}
}
