/*
 * Converts event evidence and area records to and from their serializable LS counterparts by
 * copying each field by hand. The area converters copy the scalar fields, then rebuild the
 * testimony and evidence arrays by passing each element through the matching evidence converter.
 * The two directions mirror each other, so a field added to a data type must be copied in both
 * directions or it is lost on a round trip.
 */
using UnityEngine;

public static class LSKonyEventDataManager
{
	//シリアライズ用データにコンバート
	public static LSKonyEventEvidenceData ConvertKonyEventEvidenceDataToLS( KonyEventEvidenceData tmp )
	{
		// Every field is assigned one by one, so no field is copied unless it is listed here. A
		// null tmp throws at the first read.
		LSKonyEventEvidenceData tmp1 = new LSKonyEventEvidenceData();
		tmp1.cardId = tmp.cardId;
		tmp1.cardTitle = tmp.cardTitle;
		tmp1.detailText = tmp.detailText;
		tmp1.howToGetText = tmp.howToGetText;
		tmp1.isCollect = tmp.isCollect;
		tmp1.cardName = tmp.cardName;
		tmp1.smallImg = tmp.smallImg;
		tmp1.mainAttr = tmp.mainAttr;
		tmp1.subAttr = tmp.subAttr;
		tmp1.rarity = tmp.rarity;
		return tmp1;
	}
	
	//シリアライズ用データからコンバート
	public static KonyEventEvidenceData ConvertLSToKonyEventEvidenceData( LSKonyEventEvidenceData tmp )
	{
		KonyEventEvidenceData tmp1 = new KonyEventEvidenceData();
		tmp1.cardId = tmp.cardId;
		tmp1.cardTitle = tmp.cardTitle;
		tmp1.detailText = tmp.detailText;
		tmp1.howToGetText = tmp.howToGetText;
		tmp1.isCollect = tmp.isCollect;
		tmp1.cardName = tmp.cardName;
		tmp1.smallImg = tmp.smallImg;
		tmp1.mainAttr = tmp.mainAttr;
		tmp1.subAttr = tmp.subAttr;
		tmp1.rarity = tmp.rarity;
		return tmp1;
	}
	
	/// <summary>
	/// The result gets new arrays filled with new evidence objects, so it never shares an array
	/// instance with tmp.
	/// </summary>
	public static LSKonyEventAreaData ConvertKonyEventAreaDataToLS( KonyEventAreaData tmp )
	{
		LSKonyEventAreaData tmp1 = new LSKonyEventAreaData();
		tmp1.eventAreaType = tmp.eventAreaType;
		tmp1.unlockAssetName = tmp.unlockAssetName;
		tmp1.unlockAssetVer = tmp.unlockAssetVer;
		tmp1.loadingAsset = tmp.loadingAsset;
		tmp1.loadingAssetVer = tmp.loadingAssetVer;
		
		// A null source array leaves the target's array unassigned, and an empty one gives a new
		// zero-length array. A null element throws inside the evidence converter.
		if( null != tmp.testimonyArray )
		{
			tmp1.testimonyArray = new LSKonyEventEvidenceData[tmp.testimonyArray.Length];
			for( int i=0;i<tmp.testimonyArray.Length;i++ )
			{
				tmp1.testimonyArray[i] = LSKonyEventDataManager.ConvertKonyEventEvidenceDataToLS( tmp.testimonyArray[i] );
			}
		}
		if( null != tmp.evidenceArray )
		{
			tmp1.evidenceArray = new LSKonyEventEvidenceData[tmp.evidenceArray.Length];
			for( int i=0;i<tmp.evidenceArray.Length;i++ )
			{
				tmp1.evidenceArray[i] = LSKonyEventDataManager.ConvertKonyEventEvidenceDataToLS( tmp.evidenceArray[i] );
			}
		}
		return tmp1;
	}

	/// <summary>
	/// This mirrors ConvertKonyEventAreaDataToLS, and both must copy the same fields and arrays.
	/// </summary>
	public static KonyEventAreaData ConvertLSToKonyEventAreaData( LSKonyEventAreaData tmp )
	{
		KonyEventAreaData tmp1 = new KonyEventAreaData();
		tmp1.eventAreaType = tmp.eventAreaType;
		tmp1.unlockAssetName = tmp.unlockAssetName;
		tmp1.unlockAssetVer = tmp.unlockAssetVer;
		tmp1.loadingAsset = tmp.loadingAsset;
		tmp1.loadingAssetVer = tmp.loadingAssetVer;
		
		if( null != tmp.testimonyArray )
		{
			tmp1.testimonyArray = new KonyEventEvidenceData[tmp.testimonyArray.Length];
			for( int i=0;i<tmp.testimonyArray.Length;i++ )
			{
				tmp1.testimonyArray[i] = LSKonyEventDataManager.ConvertLSToKonyEventEvidenceData( tmp.testimonyArray[i] );
			}
		}
		if( null != tmp.evidenceArray )
		{
			tmp1.evidenceArray = new KonyEventEvidenceData[tmp.evidenceArray.Length];
			for( int i=0;i<tmp.evidenceArray.Length;i++ )
			{
				tmp1.evidenceArray[i] = LSKonyEventDataManager.ConvertLSToKonyEventEvidenceData( tmp.evidenceArray[i] );
			}
		}
		return tmp1;
	}
}
