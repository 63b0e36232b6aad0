/*
 * Converts sketch-map touchable objects into a MsgPack-packed string and back, sorting them by
 * kind into corner, table and member lists. MakeSaveString walks the live objects and keeps each
 * one's ID plus the single identifying value its kind needs, then packs the container. Parse
 * unpacks that container and rebuilds plain KonyTouchableObjectData records in an ArrayList. Parse
 * emits all corners, then all tables, then all members, so the original mixed order of objects is
 * not kept across a save and load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LSKonySketchMapData
{
	/// <summary>
	/// Count of every object passed in, including any whose TYPE matches none of the three lists.
	/// Parse uses it only as the ArrayList's starting capacity, not as a loop bound.
	/// </summary>
	public int allItemLength;
	public List<LSKonySketchMapCornerItem> cornerList;
	public List<LSKonySketchMapTableItem> tableList;
	public List<LSKonySketchMapMemberItem> memberList;
}

public class LSKonySketchMapCornerItem
{
	//base
	public int id;
	//corner独自
	public int objId;	//corner_dataのid
}

public class LSKonySketchMapTableItem
{
	//base
	public int id;
	//table独自
	public int colorId;	//table_dataのid
}

public class LSKonySketchMapMemberItem
{
	//base
	public int id;
	//member独自
	public int cardId;
	public string smallImg;
}



public class LSKonySketchMapDataManager
{
	/// <summary>
	/// A null list gives an empty string, which Parse turns back into null.
	/// </summary>
	public static string MakeSaveString( List<KonySketchMapTouchableObject> objList )
	{
		if( null == objList )
		{
			return string.Empty;
		}
		
		LSKonySketchMapData saveData = new LSKonySketchMapData();
		int length = objList.Count;
		saveData.allItemLength = length;
		saveData.cornerList = new List<LSKonySketchMapCornerItem>();
		saveData.tableList = new List<LSKonySketchMapTableItem>();
		saveData.memberList = new List<LSKonySketchMapMemberItem>();
		
		for( int i=0;i<length;i++ )
		{
			KonySketchMapTouchableObject tmp = objList[i];
			// An object whose TYPE is none of the three cases is skipped and appears in no list.
			switch( tmp.TYPE )
			{
				case KonyEvidenceManager.OBJ_TYPE.CORNER:
				{
					//cornerの詰め替え
					LSKonySketchMapCornerItem item = new LSKonySketchMapCornerItem();
					item.id = tmp.ID;
					item.objId = tmp.CornerData.id;
					saveData.cornerList.Add( item );
				}
				break;
				
				case KonyEvidenceManager.OBJ_TYPE.TABLE:
				{
					//tableの詰め替え
					LSKonySketchMapTableItem item = new LSKonySketchMapTableItem();
					item.id = tmp.ID;
					item.colorId = tmp.TableData.id;
					saveData.tableList.Add( item );
				}
				break;
				
				case KonyEvidenceManager.OBJ_TYPE.MEMBER:
				{
					//cardの詰め替え
					LSKonySketchMapMemberItem item = new LSKonySketchMapMemberItem();
					item.id = tmp.ID;
					item.cardId = tmp.MyData.cardId;
					item.smallImg = tmp.MyData.smallImg;
					saveData.memberList.Add( item );
				}
				break;
			}
		}
		
		// Parse reverses this by passing the string through GetBytes and then Unpack.
		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		return op.PackAndStringizing( saveData );
	}
	
	/// <summary>
	/// Returns null for a null or empty string. Otherwise it returns KonyTouchableObjectData
	/// records, not live objects.
	/// </summary>
	public static System.Collections.ArrayList Parse( string str )
	{
		if( string.IsNullOrEmpty( str ) )
		{
			return null;
		}
		
		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		LSKonySketchMapData saveData = op.Unpack<LSKonySketchMapData>( op.GetBytes( str ) );
		
		int length = saveData.allItemLength;
		System.Collections.ArrayList objList = new System.Collections.ArrayList( length );
		
		for( int i=0;i<saveData.cornerList.Count;i++ )
		{
			KonyTouchableObjectBase.KonyTouchableObjectData item = new KonyTouchableObjectBase.KonyTouchableObjectData();
			LSKonySketchMapCornerItem tmp = saveData.cornerList[i];
			item.m_myId = tmp.id;
			item.m_objType = KonyEvidenceManager.OBJ_TYPE.CORNER;
			// A corner's objId is carried in the cardId slot, and tables below do the same with
			// colorId. Only members restore a real card ID and small image; the other two kinds
			// get an empty image string.
			item.m_objData.cardId = tmp.objId;
			item.m_objData.smallImg = string.Empty;
			objList.Add( item );
		}
		
		for( int i=0;i<saveData.tableList.Count;i++ )
		{
			KonyTouchableObjectBase.KonyTouchableObjectData item = new KonyTouchableObjectBase.KonyTouchableObjectData();
			LSKonySketchMapTableItem tmp = saveData.tableList[i];
			item.m_myId = tmp.id;
			item.m_objType = KonyEvidenceManager.OBJ_TYPE.TABLE;
			item.m_objData.cardId = tmp.colorId;
			item.m_objData.smallImg = string.Empty;
			objList.Add( item );
		}
		
		for( int i=0;i<saveData.memberList.Count;i++ )
		{
			KonyTouchableObjectBase.KonyTouchableObjectData item = new KonyTouchableObjectBase.KonyTouchableObjectData();
			LSKonySketchMapMemberItem tmp = saveData.memberList[i];
			item.m_myId = tmp.id;
			item.m_objType = KonyEvidenceManager.OBJ_TYPE.MEMBER;
			item.m_objData.cardId = tmp.cardId;
			item.m_objData.smallImg = tmp.smallImg;
			objList.Add( item );
		}
		
		return objList;		
	}
}
