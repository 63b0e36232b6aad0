/*
 * Holds the UI asset name and version for a tower dungeon floor, read by json2Data. json2Data
 * passes 0 as the fallback version, and it does not set currentFloor.
 */
using System.Text;

using UnityEngine;

public class TowerDungeonFloorData : AbstractData
{
	private const string ASSET_NAME = "uiAstName";
	private const string ASSET_VER = "uiAstVer";
	
	public int currentFloor;
	public string assetName = string.Empty;
	public int astVer = 1;
	
	public TowerDungeonFloorData() : base ()
	{
	
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		this.assetName = jsonObj.GetString(TowerDungeonFloorData.ASSET_NAME, string.Empty);
		this.astVer = jsonObj.GetInt(TowerDungeonFloorData.ASSET_VER, 0);
	}
	
	public override bool validateData()
	{
		return true;
	}
}
