/*
 * Turns a QuestManager's treasure results into a MsgPack string and back, copying each entry's
 * step number and result through plain record classes. MakeSaveString builds the string, and Parse
 * rebuilds TreasureResultData objects in the same order.
 */
using System.Collections;

using UnityEngine;
using MsgPack;
using System.Text;

public class LSTreasureResultData
{
		/// <summary>
		/// Parse loops up to this count, so it must not exceed the length of items.
		/// </summary>
		public int itemLength;
		public LSTreasureResultDataItem [] items;
}

public class LSTreasureResultDataItem
{
		public int stepNum;
		public int result;
}

public class LSTreasureResultDataManager
{
		public LSTreasureResultDataManager ()
		{
		}
		
		public static string MakeSaveString (QuestManager questMgr)
		{
		    LSTreasureResultData data = new LSTreasureResultData();
			MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
			string str;
			// A null manager or empty list packs itemLength 0 with null items, and Parse then
			// returns an empty list.
			if (questMgr == null || questMgr.treasureArrayList.Count == 0)
			{
				str = packer.PackAndStringizing(data);
				return str;
			}
			int len = questMgr.treasureArrayList.Count;
			data.itemLength = len;
			data.items = new LSTreasureResultDataItem[len];
			
			for (int i=0; i<len; i++)
			{
				// The cast throws InvalidCastException if any element is not a TreasureResultData.
				TreasureResultData temp = (TreasureResultData)questMgr.treasureArrayList[i];
				
				LSTreasureResultDataItem item = new LSTreasureResultDataItem();
				item.stepNum = temp.stepNum;
				item.result = temp.result;
				
				data.items[i] = item;
			}
			
			str = packer.PackAndStringizing(data);
			
			return str;
		}
	
		public static ArrayList Parse (string str)
		{			
			MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
			LSTreasureResultData data = packer.Unpack<LSTreasureResultData>(packer.GetBytes(str));
			
			ArrayList retList = new ArrayList();
			
			int len = data.itemLength;
			for (int i=0; i<len; i++)
			{
				TreasureResultData instance = new TreasureResultData(data.items[i].stepNum, data.items[i].result);
				retList.Add(instance);
			}
			
			return retList;
			
		}
}
