/*
 * Converts supporter battle data between the runtime classes and their LS counterparts in both
 * directions, field by field. ConvertSupporterDataToLS and ConvertLSToSupporterData are the entry
 * points. Each builds its battle action through the matching battle-action converter, which in
 * turn converts the condition, the skill data (through LSUserDeckDataManager) and the special
 * panel array. The single-object converters allocate a new target and copy values across, so each
 * pair must be kept in step whenever a field is added to either side.
 */
using System.Collections.Generic;

public static class LSSupporterDataManager
{
	// supporter skill
	public static LSSupportActionCondition ConvertActionConditionToLS(SupportActionCondition tmp)
	{
		// Copies the four condition fields one to one. ConvertLSToActionCondition is the exact
		// inverse, so a field must be added to both methods for a round trip to keep it.
		LSSupportActionCondition target = new LSSupportActionCondition();
		target.percent = tmp.percent;
		target.quizTypes = tmp.quizTypes;
		target.isBossOnly = tmp.isBossOnly;
		target.triggerEnemies = tmp.triggerEnemies;

		return target;
	}

	public static SupportActionCondition ConvertLSToActionCondition(LSSupportActionCondition tmp)
	{
		SupportActionCondition target = new SupportActionCondition();
		target.percent = tmp.percent;
		target.quizTypes = tmp.quizTypes;
		target.isBossOnly = tmp.isBossOnly;
		target.triggerEnemies = tmp.triggerEnemies;

		return target;
	}

	/// <summary>
	/// Nested members go through their own converters: the condition through
	/// ConvertActionConditionToLS, the skill data through LSUserDeckDataManager, and the special
	/// panels through ConvertActionSpPanelDataListToLS, which turns an empty array into null.
	/// </summary>
	public static LSSupportBattleActionData ConvertBattleActionDataToLS(SupportBattleActionData tmp)
	{
		LSSupportBattleActionData target = new LSSupportBattleActionData();
		target.assetName = tmp.assetName;
		target.assetVersion = tmp.assetVersion;
		target.panelImg = tmp.panelImg;
		target.panelBgImg = tmp.panelBgImg;
		target.condition = ConvertActionConditionToLS(tmp.condition);
		target.skillData = LSUserDeckDataManager.ConvertSkillDataToLS(tmp.skillData);
		target.spPanelDataList = ConvertActionSpPanelDataListToLS(tmp.spPanelDataList);
		target.actionInterval = tmp.actionInterval;
		target.assetNameAdditional = tmp.assetNameAdditional;
		target.assetVersionAdditional = tmp.assetVersionAdditional;

		return target;
	}
	/// <summary>
	/// Inverse of ConvertBattleActionDataToLS. The panel array is rebuilt by
	/// GetSupporterSpPanelDataByLS, so an empty panel array that was saved earlier comes back as
	/// null, not as an empty array.
	/// </summary>
	public static SupportBattleActionData ConvertLSToBattleActionData(LSSupportBattleActionData tmp)
	{
		SupportBattleActionData target = new SupportBattleActionData();
		target.assetName = tmp.assetName;
		target.assetVersion = tmp.assetVersion;
		target.panelImg = tmp.panelImg;
		target.panelBgImg = tmp.panelBgImg;
		target.condition = ConvertLSToActionCondition(tmp.condition);
		target.skillData = LSUserDeckDataManager.ConvertLSSkillDataToSkillData(tmp.skillData);
		target.spPanelDataList = GetSupporterSpPanelDataByLS(tmp.spPanelDataList);
		target.actionInterval = tmp.actionInterval;
		target.assetNameAdditional = tmp.assetNameAdditional;
		target.assetVersionAdditional = tmp.assetVersionAdditional;

		return target;
	}

	public static LSSupporterData ConvertSupporterDataToLS(SupporterData tmp)
	{
		LSSupporterData target = new LSSupporterData();
		target.id = tmp.id;
		target.battleAction = ConvertBattleActionDataToLS(tmp.battleAction);
		// The supporter type is stored as its int value and cast back to Supporter.SupporterType
		// in ConvertLSToSupporterData, so changing the numeric values of that type changes the
		// meaning of saved data.
		target.supporterType = (int)tmp.supporterType;
		target.currentSpTurn = tmp.currentSpTurn;
		target.currentQuizTurn = tmp.currentQuizTurn;
		target.isFirstTurnUpdate = tmp.isFirstTurnUpdate;
		// The LS field is spelled buttleTurnCount while the runtime one is battleTurnCount.
		// ConvertLSToSupporterData relies on the same pairing in reverse.
		target.buttleTurnCount = tmp.battleTurnCount;
		target.isRuntimeSupporterSkill = tmp.isRuntimeSupporterSkill;
		target.cardAssetName = tmp.cardAssetName;
		target.cardAssetVer = tmp.cardAssetVer;
		target.naviText1 = tmp.naviText1;
		target.naviText2 = tmp.naviText2;
		target.isHighlight = tmp.isHighlight;
		target.currentSkillLimit = tmp.currentSkillLimit;
		target.maxSkillLimit = tmp.maxSkillLimit;
		target.canUseSkillState = tmp.canUseSkillState;

		return target;
	}

	public static SupporterData ConvertLSToSupporterData(LSSupporterData tmp)
	{
		SupporterData target = new SupporterData();
		target.id = tmp.id;
		target.battleAction = ConvertLSToBattleActionData(tmp.battleAction);
		target.supporterType = (global::Supporter.SupporterType)tmp.supporterType;
		target.currentSpTurn = tmp.currentSpTurn;
		target.currentQuizTurn = tmp.currentQuizTurn;
		target.isFirstTurnUpdate = tmp.isFirstTurnUpdate;
		target.battleTurnCount = tmp.buttleTurnCount;
		target.isRuntimeSupporterSkill = tmp.isRuntimeSupporterSkill;
		target.cardAssetName = tmp.cardAssetName;
		target.cardAssetVer = tmp.cardAssetVer;
		target.naviText1 = tmp.naviText1;
		target.naviText2 = tmp.naviText2;
		target.isHighlight = tmp.isHighlight;
		target.currentSkillLimit = tmp.currentSkillLimit;
		target.maxSkillLimit = tmp.maxSkillLimit;
		target.canUseSkillState = tmp.canUseSkillState;

		return target;
	}

	/// <summary>
	/// Returns null for both a null array and an empty one. Otherwise it returns an array of the
	/// same length, whose slots are filled in order by each element's
	/// GetConvertedSpecialPanelDataToLS.
	/// </summary>
	public static LSSpecialPanelData[] ConvertActionSpPanelDataListToLS(SpecialPanelData[] spPanelData)
	{
		if ((spPanelData == null) || (spPanelData.Length <= 0))
		{
			return null;
		}
		
		LSSpecialPanelData[] spPanelDataList = new LSSpecialPanelData[spPanelData.Length];

		for( int i = 0; i < spPanelData.Length; ++ i )
		{
			SpecialPanelData data = spPanelData[ i ];

			LSSpecialPanelData tmpSpPanelData = new LSSpecialPanelData();
			tmpSpPanelData = data.GetConvertedSpecialPanelDataToLS();

			spPanelDataList[ i ] = tmpSpPanelData;
		}

		return spPanelDataList;
	}

	/// <summary>
	/// Rebuilds runtime panels from saved ones. Like its counterpart, it returns null for a null or
	/// empty input, and otherwise one panel per input slot in the same order.
	/// </summary>
	public static SpecialPanelData[] GetSupporterSpPanelDataByLS(LSSpecialPanelData[] spPanelData)
	{
		if ((spPanelData == null) || (spPanelData.Length <= 0))
		{
			return null;
		}

		SpecialPanelData[] spPanelDataList = new SpecialPanelData[spPanelData.Length];

		for(int i = 0;i<spPanelData.Length;++i)
		{
			LSSpecialPanelData data = spPanelData[i];

			SpecialPanelData tmpSpPanelData = new SpecialPanelData();
			tmpSpPanelData.Prob = data.Prob;
			tmpSpPanelData.GroupId = data.GroupId;
			// The probability list is always created, so a panel whose saved list is null still
			// gets an empty list rather than null.
			tmpSpPanelData.PanelProbDataList = new List<SpPanelProbData>();
			List<LSSpPanelProbData> probDataList = data.spPanelProbDataList;
			if(probDataList != null)
			{
				for (int j = probDataList.Count, k = 0; k < j; k++)
				{
					LSSpPanelProbData probData = probDataList[k];
					// Null entries are skipped, so PanelProbDataList can be shorter than the saved
					// list; for example, three saved entries with one null give two.
					if(probData == null)
					{
						continue;
					}
					
					SpPanelProbData panelProbData = new SpPanelProbData();
					panelProbData.Prob = probData.Prob;
					panelProbData.Types = probData.Types;
					panelProbData.RatioTypeDic = probData.RatioTypeDic;
					panelProbData.RatioValueDic = probData.RatioValueDic;
					// Saved entries can carry either the list-based Types with ratio dictionaries,
					// or a single Type with RatioType and RatioValue. When Types is null or empty,
					// a nonzero single Type becomes a one-element list and dictionaries: Type 3,
					// RatioType 1 and RatioValue 50 give Types [3], RatioTypeDic {3:1} and
					// RatioValueDic {3:50}.
					if((probData.Types == null) || probData.Types.Count == 0)
					{
						if (probData.Type != 0)
						{
							panelProbData.Types = new List<int>();
							panelProbData.Types.Add(probData.Type);
							panelProbData.RatioTypeDic = new Dictionary<int, int>() {{probData.Type, probData.RatioType}};
							panelProbData.RatioValueDic = new Dictionary<int, int>() {{probData.Type, probData.RatioValue}};
						}
						else
						{
							// With Type 0 there is no single type to promote, so the entry gets an
							// empty list and empty dictionaries, never null ones.
							panelProbData.Types = new List<int>();
							panelProbData.RatioTypeDic = new Dictionary<int, int>();
							panelProbData.RatioValueDic = new Dictionary<int, int>();
						}
					}
					tmpSpPanelData.PanelProbDataList.Add(panelProbData);
				}
			}
			spPanelDataList[i] = tmpSpPanelData;
		}
		return spPanelDataList;
	}
}
