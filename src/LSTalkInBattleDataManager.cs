/*
 * Saves and restores in-battle talk data as a MsgPack string. MakeSaveString copies a
 * TalkInBattleData into the LS class tree through the MakeSave helpers, then packs it. The tree
 * runs from the root data to its info entries, and from each entry to its contents and conditions.
 * Parse unpacks that tree, sets the asset name and version, and hands the info array to
 * TalkInBattleData.ConvertToInfoData for the reverse mapping.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MsgPack;
using System.Text;

/// <summary>
/// Root of the packed tree. Parse reads assetName and assetVer back into uiAssetName and
/// uiAssetVer.
/// </summary>
public class LSTalkInBattleData
{
		public LSTalkInBattleInfoData [] infoList;
		public string assetName;
		public int assetVer;
		
		public LSTalkInBattleData()
		{
		}
}

public class LSTalkInBattleInfoData
{
		public int id;
		public int[] ignoreIds;
		public bool isRead;
		public string spFlg;
		public float delay;
		public LSTalkInBattleContentsData [] contentsList;
		/// <summary>
		/// The main condition is a single entry, saved as null when the source has none. Sub
		/// conditions are an array in source order.
		/// </summary>
		public LSTalkInBattleConditionData mainConditionData;
		public LSTalkInBattleConditionData [] subConditionList;
		
		public LSTalkInBattleInfoData()
		{
		}
}

public class LSTalkInBattleConditionData
{
		public int type;
		public string value;
		
		public LSTalkInBattleConditionData()
		{
		}
}

public class LSTalkInBattleContentsData
{
		public string text;
		public string voiceFileName;
		public string infoImgFileName;
		public string infoImgFilePath;
		public string infoText;
		public string infoTitle;
		public string imgFileName;
		public string imgFilePath;
		
		public LSTalkInBattleContentsData()
		{
		}
}

public class LSTalkInBattleDataManager
{
		public LSTalkInBattleDataManager ()
		{
		}

		public static string MakeSaveString(TalkInBattleData talkInBattleData)
		{
			// A null input yields an empty string, which Parse maps back to null, so a missing
			// record survives a round trip.
			if (talkInBattleData == null) {
				return string.Empty;
			}

			LSTalkInBattleData data = new LSTalkInBattleData();
			data.infoList = MakeSaveInfoData (talkInBattleData.InfoList);
			data.assetName = talkInBattleData.uiAssetName;
			data.assetVer = talkInBattleData.uiAssetVer;
			
			MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
			return packer.PackAndStringizing(data);
		}

		public static LSTalkInBattleInfoData[] MakeSaveInfoData(List<TalkInBattleInfoData> infoList)
		{
				// A null list stays null rather than becoming an empty array. Otherwise the result
				// has one entry per source entry, in order.
				if (infoList == null) {
						return null;
				}
				
				LSTalkInBattleInfoData[] ret = new LSTalkInBattleInfoData[infoList.Count];
				for (int i = 0; i < infoList.Count; i++) {
						TalkInBattleInfoData data = infoList[i];
						LSTalkInBattleInfoData infoData = new LSTalkInBattleInfoData();
						infoData.id = data.id;
						infoData.ignoreIds = data.ignoreIds;
						infoData.isRead = data.isRead;
						infoData.spFlg = data.spFlg;
						infoData.delay = data.delay;
						infoData.contentsList = MakeSaveContentsData (data.ContentsList);
						infoData.mainConditionData = MakeSaveConditionData(data.mainConditionData);
						infoData.subConditionList = MakeSaveConditionDataList (data.SubConditionList);		
						ret [i] = infoData;
				}
				
				return ret;
		}
		
		public static LSTalkInBattleConditionData[] MakeSaveConditionDataList(List<TalkInBattleConditionData> conditionList)
		{
				if (conditionList == null) {
						return null;
				}

				LSTalkInBattleConditionData [] ret = new LSTalkInBattleConditionData[conditionList.Count];
				for (int i = 0; i < conditionList.Count; i++) {
						TalkInBattleConditionData data = conditionList [i];
						
						LSTalkInBattleConditionData condition = MakeSaveConditionData(data);
						// A null source condition leaves its slot null, so the array keeps the
						// source's length and index positions.
						if (condition != null)
						{
							ret [i] = condition;
						}
				}
				
				return ret;
		}
		
		public static LSTalkInBattleConditionData MakeSaveConditionData(TalkInBattleConditionData condition)
		{
				if (condition == null) {
						return null;
				}
				
				LSTalkInBattleConditionData data = new LSTalkInBattleConditionData();
				data.type = condition.type;
				data.value = condition.value;
				return data;
		}
		
		public static LSTalkInBattleContentsData[] MakeSaveContentsData(List<TalkInBattleContentsData> contentsList)
		{
				if (contentsList == null) {
						return null;
				}
				
				LSTalkInBattleContentsData [] ret = new LSTalkInBattleContentsData[contentsList.Count];
				for (int i = 0; i < contentsList.Count; i++) {
						TalkInBattleContentsData data = contentsList[i];
						LSTalkInBattleContentsData contentsData = new LSTalkInBattleContentsData();
						contentsData.text = data.text;
						contentsData.imgFileName = data.imgFileName;
						contentsData.imgFilePath = data.imgFilePath;
						contentsData.infoImgFileName = data.infoImgFileName;
						contentsData.infoImgFilePath = data.infoImgFilePath;
						contentsData.infoText = data.infoText;
						contentsData.infoTitle = data.infoTitle;
						contentsData.voiceFileName = data.voiceFileName;
						
						ret [i] = contentsData;
				}
				
				return ret;
		}

		public static TalkInBattleData Parse(string str)
		{
			// Null or empty input returns null, matching what MakeSaveString writes for a null
			// record.
			if (String.IsNullOrEmpty(str)) {
				return null;
			}

			TalkInBattleData data = new TalkInBattleData();
			MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
			byte[] buffer = packer.GetBytes(str);
			LSTalkInBattleData enemySkillData = packer.Unpack<LSTalkInBattleData>(buffer);

			data.uiAssetName = enemySkillData.assetName;
			data.uiAssetVer = enemySkillData.assetVer;
			// The info entries are converted by TalkInBattleData itself; Parse only assigns the
			// asset name and version directly.
			data.ConvertToInfoData(enemySkillData.infoList);

			return data;
		}

}
