/*
 * Copies a Single3dBattleData's event type, asset names and versions, enemy layer HP list and
 * current event point into LSSingle3dBattleData through its getters, then packs that with
 * ObjectPacker. Parse reverses the path through the matching setters and returns a new
 * Single3dBattleData. The getter and setter lists must stay in step, because a value read in
 * MakeSaveString but not set in Parse is dropped on load. A null source gives an empty string, and
 * a null or empty string gives null.
 */
using LocalPersistence.Serializer.MsgPack;
using MsgPack;
using System.Collections.Generic;
using LocalPersistence.Attributes;

/// <summary>
/// MessagePack向け.
/// データを別クラスに保持.
/// </summary>
public class LSSingle3dBattleData
{
	public Single3dBattleData.EventType eventType;
	/// <summary>
	/// Versions start at 1, names start empty and the HP list starts non-null; MakeSaveString
	/// overwrites all of them from the getters.
	/// </summary>
	public string enemyLayerHpAssetName = string.Empty;
	public int enemyLayerHpAssetVer = 1;
	public string progressBarAssetName = string.Empty;
	public int progressBarAssetVer = 1;
	public List<EnemyLayerHpInfoData> enemyLayerHpInfoList = new List<EnemyLayerHpInfoData>();
	public int currentEventPoint;
}

/// <summary>
/// Cocos移植向けのデータ保持クラス.
/// </summary>
public class LSSingle3dBattleDataManager
{
	/// <summary>
	/// Single3dBattleDataのシリアライズデータをObject型で返す
	/// </summary>
	public static string MakeSaveString(Single3dBattleData single3dBattleData)
	{
		if (single3dBattleData == null)
		{
			return string.Empty;
		}

		LSSingle3dBattleData tmp = new LSSingle3dBattleData();
		tmp.eventType = single3dBattleData.GetSingle3dEventType();
		tmp.enemyLayerHpAssetName = single3dBattleData.GetEnemyLayerHpAssetName();
		tmp.enemyLayerHpAssetVer = single3dBattleData.GetEnemyLayerHpAssetVer();
		tmp.progressBarAssetName = single3dBattleData.GetProgressBarAssetName();
		tmp.progressBarAssetVer = single3dBattleData.GetProgressBarAssetVer();
		// The list is taken by reference, so it is the battle data's own list until packed.
		tmp.enemyLayerHpInfoList = single3dBattleData.GetEnemyLayerHpInfoList();
		tmp.currentEventPoint = single3dBattleData.GetCurrentEventPoint();

		#region temp save

		var packer = new ObjectPacker();
		return packer.PackAndStringizing(tmp);
		#endregion
	}

	/// <summary>
	/// string型データをSingle3dBattleData型データで返す
	/// </summary>
	public static Single3dBattleData Parse(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return null;
		}

		Single3dBattleData single3dBattleData = new Single3dBattleData();

		#region temp save

		var packer = new ObjectPacker();
		var buffer = packer.GetBytes(str);
		// tmp must be non-null, since its fields are passed to the setters unchecked.
		var tmp = packer.Unpack<LSSingle3dBattleData>(buffer);

		#endregion

		single3dBattleData.SetSingle3dEventType(tmp.eventType);
		single3dBattleData.SetEnemyLayerHpAssetName(tmp.enemyLayerHpAssetName);
		single3dBattleData.SetEnemyLayerHpAssetVer(tmp.enemyLayerHpAssetVer);
		single3dBattleData.SetProgressBarAssetName(tmp.progressBarAssetName);
		single3dBattleData.SetProgressBarAssetVer(tmp.progressBarAssetVer);
		single3dBattleData.SetEnemyLayerHpInfoList(tmp.enemyLayerHpInfoList);
		single3dBattleData.SetCurrentEventPoint(tmp.currentEventPoint);

		return single3dBattleData;
	}
}
