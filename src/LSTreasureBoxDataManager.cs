/*
 * Packs a list of TreasureBoxData into a MsgPack string by wrapping it in LSTreasureBoxData. Parse
 * unpacks the same holder and returns its list.
 */
using System.Collections.Generic;

using UnityEngine;
using MsgPack;

//宝箱データタグ用
public class LSTreasureBoxData
{
	public List<TreasureBoxData> treasureBoxList;
}

//宝箱データ保存
public static class LSTreasureBoxDataManager
{
	public static string MakeSaveString (List<TreasureBoxData> treasureBoxList)
	{
		LSTreasureBoxData data = new LSTreasureBoxData ();
		// The list is placed in the holder as it is, with no per-entry conversion.
		data.treasureBoxList = treasureBoxList;
		
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker ();
		return packer.PackAndStringizing (data);
	}
	
	public static List<TreasureBoxData> Parse (string str)
	{
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker ();
		LSTreasureBoxData treasureData = packer.Unpack <LSTreasureBoxData> (packer.GetBytes (str));	
		return treasureData.treasureBoxList;
	}
}
