/*
 * Packs a list of stocked sticker states into a MsgPack string, and turns an already unpacked list
 * of those records back into PanelController stick infos. Each record carries only the new flag,
 * the attribute and the list of panel indexes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LSMulipleQuizStickInfoListData
{
	//ストックされた貼り付けシールの状態
	public bool isNew;
	public int attr;
	public List<int> panelIndexList;
}

public class LSMulipleQuizStickInfoListDataManager
{
	/// <summary>
	/// Reads stickInfoList.Count without a null check, so the list must be non-null. Output records
	/// keep the input order.
	/// </summary>
	public static string MakeSaveString( List<PanelController.MultipleQuizStickInfo> stickInfoList )
	{
		List<LSMulipleQuizStickInfoListData> list = new List<LSMulipleQuizStickInfoListData>();
		
		for( int i=0;i<stickInfoList.Count;i++ )
		{
			PanelController.MultipleQuizStickInfo info = stickInfoList[i];
			LSMulipleQuizStickInfoListData tmp = new LSMulipleQuizStickInfoListData();
			tmp.isNew = info.isNew;
			tmp.attr = info.attr;
			tmp.panelIndexList = info.panelIndexList; 
			list.Add( tmp );
		}
		
		// 出力にmsgpackを使用(4bitずつにばらばらにして返ってくる)
		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		return op.PackAndStringizing( list );
	}

	/// <summary>
	/// Takes the deserialized records rather than a string. A null or empty input yields an empty
	/// list, not null, and items keep their input order.
	/// </summary>
	public static List<PanelController.MultipleQuizStickInfo> ParseMulipleQuizStickInfoList( List<LSMulipleQuizStickInfoListData> lmqsi ){
		List<PanelController.MultipleQuizStickInfo> buf = new List<PanelController.MultipleQuizStickInfo>(); 
		if(lmqsi != null && lmqsi.Count >0){
			for(int i = 0; i < lmqsi.Count; i++){
				PanelController.MultipleQuizStickInfo item = new PanelController.MultipleQuizStickInfo();
				LSMulipleQuizStickInfoListData target = lmqsi[i];
				item.isNew = target.isNew;
				item.attr = target.attr;
				item.panelIndexList = target.panelIndexList;
				buf.Add(item);
			}
		}
		return buf;
	}
}
