/*
 * Saves and restores the current tower dungeon floor, along with its UI asset name and version, as
 * a MsgPack string by mapping between TowerDungeonFloorData and the LS class.
 */
using UnityEngine;
using System;
using MsgPack;
using System.Text;

//-----------------------
// タワーダンジョンフロア保存用
//-----------------------
public class LSTowerDungeonFloorData
{
	public int curretFloor;
	public string uiAstName = string.Empty;
	public int uiAstVer = 1;
}

public class LSTowerDungeonFloorDataManager
{
	public static string MakeSaveString(TowerDungeonFloorData tmp)
	{
		// A null record is saved as an empty string, which Parse maps back to null.
		if (tmp == null) {
			return string.Empty;
		}

		// TowerDungeonFloorDataをLS保存用クラスへ変換
		LSTowerDungeonFloorData data = new LSTowerDungeonFloorData();
		// Field names differ between the classes (assetName/uiAstName, astVer/uiAstVer and
		// currentFloor/curretFloor), and Parse uses the same pairs in reverse.
		data.uiAstName = tmp.assetName;
		data.uiAstVer = tmp.astVer;
		data.curretFloor = tmp.currentFloor;

		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		return packer.PackAndStringizing(data);
	}

	public static TowerDungeonFloorData Parse(string str)
	{
		if (String.IsNullOrEmpty(str)) {
			return null;
		}

		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		LSTowerDungeonFloorData dungeonFloorData = packer.Unpack<LSTowerDungeonFloorData>(packer.GetBytes(str));

		// LS保存用クラスをTowerDungeonFloorDataへ変換.
		TowerDungeonFloorData floorData = new TowerDungeonFloorData();
		floorData.assetName = dungeonFloorData.uiAstName;
		floorData.astVer = dungeonFloorData.uiAstVer;
		floorData.currentFloor = dungeonFloorData.curretFloor;
		
		return floorData;
	}
}
