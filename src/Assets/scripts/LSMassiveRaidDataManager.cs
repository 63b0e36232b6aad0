/*
 * Copies the eight raid fields of a MassiveRaidData into a flat record and packs it to a string
 * with MsgPack, and unpacks such a string back into a new MassiveRaidData. Neither method checks
 * its argument for null, and Parse does not check for an empty string.
 */
using UnityEngine;

public class LSMassiveRaidData
{
	public int helpPlayerNum;//助けたプレイヤー数
	public int lastBossHp;//ロード前のボスHP
	public int currentBossHp;//ロード後のボスHP
	public string battleStartAssetName;//バトル開始演出アセットの名称
	public int assetVersion;//アセットバージョン
	public string escapeVictoryAssetName;//トドメを刺した場合の演出アセットの名称
	public int escapeVictoryAssetVer;//トドメを刺した場合の演出アセットのバージョン
	public int escapeVictoryJingleId;//トドメを刺した場合の演出ジングルID
}

public class  LSMassiveRaidDataManager
{
	/// <summary>
	/// The fields copied here must match the list in Parse; a field added on only one side is lost
	/// on the round trip.
	/// </summary>
	public static string MakeSaveString( MassiveRaidData data ){
		
		LSMassiveRaidData saveData = new LSMassiveRaidData();
		
		saveData.helpPlayerNum = data.helpPlayerNum;
		saveData.lastBossHp = data.lastBossHp;
		saveData.currentBossHp = data.currentBossHp;
		saveData.battleStartAssetName = data.battleStartAssetName;
		saveData.assetVersion = data.assetVersion;
		saveData.escapeVictoryAssetName = data.escapeVictoryAssetName;
		saveData.escapeVictoryAssetVer = data.escapeVictoryAssetVer;
		saveData.escapeVictoryJingleId = data.escapeVictoryJingleId;
		
		MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
		return op.PackAndStringizing( saveData );
	}
	
	public static MassiveRaidData Parse( string str )
	{
		MsgPack.ObjectPacker op 	= new MsgPack.ObjectPacker();
		// The bytes are unpacked as MassiveRaidData itself rather than LSMassiveRaidData, then
		// copied field by field into the fresh instance that is returned.
		MassiveRaidData saveData 	= op.Unpack<MassiveRaidData>( op.GetBytes( str ) );
		
		MassiveRaidData newSaveData = new MassiveRaidData();
		
		newSaveData.helpPlayerNum = saveData.helpPlayerNum;
		newSaveData.lastBossHp = saveData.lastBossHp;
		newSaveData.currentBossHp = saveData.currentBossHp;
		newSaveData.battleStartAssetName = saveData.battleStartAssetName;
		newSaveData.assetVersion = saveData.assetVersion;
		newSaveData.escapeVictoryAssetName = saveData.escapeVictoryAssetName;
		newSaveData.escapeVictoryAssetVer = saveData.escapeVictoryAssetVer;
		newSaveData.escapeVictoryJingleId = saveData.escapeVictoryJingleId;
		
		return newSaveData;
	}
}
