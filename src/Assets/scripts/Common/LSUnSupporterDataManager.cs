/*
 * Converts unsupporter battle data between its runtime types and LS-prefixed counterparts, with
 * one method for each direction at every nesting level. The top-level pair, for UnSupporterData,
 * calls the battle-action converters, which in turn call the condition, skill and special-panel
 * converters. The methods keep no state and can be called in any order. The reverse direction also
 * handles special-panel probability entries that carry a single Type instead of a Types list.
 */
using System;
using System.Collections.Generic;

public static class LSUnSupporterDataManager
{
	/// <summary>
	/// Copies the three condition fields into a new object. tmp is dereferenced without a check, so
	/// it must be non-null.
	/// </summary>
	public static LSUnSupportActionCondition ConvertActionConditionToLS(UnSupportActionCondition tmp)
	{
		LSUnSupportActionCondition lsAction = new LSUnSupportActionCondition();

		lsAction.percent = tmp.percent;
		lsAction.quizTypes = tmp.quizTypes;
		lsAction.isBossOnly = tmp.isBossOnly;

		return lsAction;
	}
	public static UnSupportActionCondition ConvertLSToActionCondition(LSUnSupportActionCondition tmp)
	{
		UnSupportActionCondition action = new UnSupportActionCondition();

		action.percent = tmp.percent;
		action.quizTypes = tmp.quizTypes;
		action.isBossOnly = tmp.isBossOnly;

		return action;
	}
	/// <summary>
	/// Copies the scalar fields and delegates the nested condition, skill data and special-panel
	/// array to their own converters. tmp, tmp.condition and tmp.skillData must be non-null,
	/// because they are dereferenced directly.
	/// </summary>
	public static LSUnSupportBattleActionData ConvertBattleActionDataToLS(UnSupportBattleActionData tmp)
	{
		LSUnSupportBattleActionData lsAction = new LSUnSupportBattleActionData();

		lsAction.assetName = tmp.assetName;
		lsAction.assetVersion = tmp.assetVersion;
		lsAction.panelImg = tmp.panelImg;
		lsAction.panelBgImg = tmp.panelBgImg;
		lsAction.condition = ConvertActionConditionToLS(tmp.condition);
		lsAction.skillData = ConvertUnSupporterSkillDataToLS(tmp.skillData);
		lsAction.enemyActionInterval = tmp.enemyActionInterval;
		lsAction.enemySpPanelDataList = ConvertActionSpPanelDataListToLS(tmp.enemySpPanelDataList);

		return lsAction;
	}
	public static UnSupportBattleActionData ConvertLSToBattleActionData(LSUnSupportBattleActionData tmp)
	{
		UnSupportBattleActionData action = new UnSupportBattleActionData();

		action.assetName = tmp.assetName;
		action.assetVersion = tmp.assetVersion;
		action.panelImg = tmp.panelImg;
		action.panelBgImg = tmp.panelBgImg;
		action.condition = ConvertLSToActionCondition(tmp.condition);
		// The skill text fields are re-encoded on this path only (see
		// GetUnSupporterSkillDataByLS).
		action.skillData = GetUnSupporterSkillDataByLS(tmp.skillData);
		action.enemyActionInterval = tmp.enemyActionInterval;
		action.enemySpPanelDataList = GetUnSupporterSpPanelDataByLS(tmp.enemySpPanelDataList);

		return action;
	}
	/// <summary>
	/// Stores the enum as its int value so the LS object holds a plain number.
	/// ConvertLSToUnSupporterData casts it back.
	/// </summary>
	public static LSUnSupporterData ConvertUnSupporterDataToLS(UnSupporterData tmp)
	{
		LSUnSupporterData data = new LSUnSupporterData();
		data.id = tmp.id;
		data.battleAction = ConvertBattleActionDataToLS(tmp.battleAction);
		data.unSupporterType = (int)tmp.unSupporterType;
		data.currentTurn = tmp.currentTurn;
		data.isDonePanelChange = tmp.isDonePanelChange;
		data.isFirstTurnUpdate = tmp.isFirstTurnUpdate;
		// The LS field is spelled buttleTurnCount. Both directions map it to battleTurnCount, so
		// the two spellings must stay paired when either side is renamed.
		data.buttleTurnCount = tmp.battleTurnCount;

		return data;
	}
	public static UnSupporterData ConvertLSToUnSupporterData(LSUnSupporterData tmp)
	{
		UnSupporterData data = new UnSupporterData();
		data.id = tmp.id;
		data.battleAction = ConvertLSToBattleActionData(tmp.battleAction);
		data.unSupporterType = (UnSupporter.UnSupporterType)tmp.unSupporterType;
		data.currentTurn = tmp.currentTurn;
		data.isDonePanelChange = tmp.isDonePanelChange;
		data.isFirstTurnUpdate = tmp.isFirstTurnUpdate;
		data.battleTurnCount = tmp.buttleTurnCount;

		return data;
	}
	public static LSEnemySkillData ConvertUnSupporterSkillDataToLS(EnemySkillData tmp)
	{
		LSEnemySkillData lsSkill = new LSEnemySkillData();

		lsSkill.id = tmp.id;
		lsSkill.name = tmp.name;
		lsSkill.type = tmp.type;
		lsSkill.target = tmp.target;
		lsSkill.targetNum = tmp.targetNum;
		lsSkill.fire = tmp.fire;
		lsSkill.water = tmp.water;
		lsSkill.thunder = tmp.thunder;
		lsSkill.dark = tmp.dark;
		lsSkill.light = tmp.light;
		lsSkill.paramType = tmp.paramType;
		lsSkill.param1 = tmp.param1;
		lsSkill.param2 = tmp.param2;
		lsSkill.param3 = tmp.param3;
		lsSkill.param4 = tmp.param4;
		lsSkill.description = tmp.description;
		lsSkill.astVerId = tmp.astVerId;
		lsSkill.voiceType = tmp.voiceType;

		return lsSkill;
	}
	/// <summary>
	/// Copies every skill field one to one, except name and description, which pass through
	/// AbstractData.convertJSONUnicode2UTF8WithoutEncoding with false.
	/// ConvertUnSupporterSkillDataToLS copies those two fields unchanged.
	/// </summary>
	public static EnemySkillData GetUnSupporterSkillDataByLS(LSEnemySkillData tmp)
	{
		EnemySkillData skill = new EnemySkillData();

		skill.id = tmp.id;
		skill.name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(tmp.name, false);
		skill.type = tmp.type;
		skill.target = tmp.target;
		skill.targetNum = tmp.targetNum;
		skill.fire = tmp.fire;
		skill.water = tmp.water;
		skill.thunder = tmp.thunder;
		skill.dark = tmp.dark;
		skill.light = tmp.light;
		skill.paramType = tmp.paramType;
		skill.param1 = tmp.param1;
		skill.param2 = tmp.param2;
		skill.param3 = tmp.param3;
		skill.param4 = tmp.param4;
		skill.description = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(tmp.description, false);
		skill.astVerId = tmp.astVerId;
		skill.voiceType = tmp.voiceType;

		return skill;
	}
	/// <summary>
	/// A null or empty input returns null, not an empty array. Otherwise each slot i is filled, so
	/// the result has exactly the input's length. Array elements themselves are dereferenced
	/// without a null check.
	/// </summary>
	public static LSSpecialPanelData[] ConvertActionSpPanelDataListToLS(SpecialPanelData[] sPanelData)
	{
		LSSpecialPanelData[] LsSPanelData = null;

		int sPanelDataLength = sPanelData == null ? 0 : sPanelData.Length;
		if (sPanelDataLength > 0)
		{
			LsSPanelData = new LSSpecialPanelData[sPanelDataLength];

			for (int i = 0; i < sPanelDataLength; i++)
			{
				SpecialPanelData temp = sPanelData[i];

				LSSpecialPanelData lsSPanelData = new LSSpecialPanelData();
				lsSPanelData.Prob = temp.Prob;
				lsSPanelData.GroupId = temp.GroupId;
				// The list is created even when the source list is null, so converted entries
				// always carry a non-null list.
				lsSPanelData.spPanelProbDataList = new List<LSSpPanelProbData>();

				List<SpPanelProbData> spPanelProbDataList = temp.PanelProbDataList;
				if (spPanelProbDataList != null)
				{
					int length = spPanelProbDataList.Count;
					// probLength records the source count before null entries are skipped. For a
					// list [a, null, b], probLength is 3 while spPanelProbDataList holds 2 items.
					lsSPanelData.probLength = length;
					for (int j = 0; j < length; ++j)
					{
						SpPanelProbData tmp = spPanelProbDataList[j];
						if (tmp == null) { continue; }

						LSSpPanelProbData lsTemp = new LSSpPanelProbData();
						lsTemp.Prob = tmp.Prob;
						lsTemp.Types = tmp.Types;
						// These assignments copy references, so the LS entry shares the Types list
						// and ratio dictionaries with the source entry.
						lsTemp.RatioTypeDic = tmp.RatioTypeDic;
						lsTemp.RatioValueDic = tmp.RatioValueDic;
						lsSPanelData.spPanelProbDataList.Add(lsTemp);
					}
				}

				LsSPanelData[i] = lsSPanelData;
			}
		}

		return LsSPanelData;
	}

	/// <summary>
	/// Mirrors ConvertActionSpPanelDataListToLS: null or empty input yields null, null probability
	/// entries are dropped, and the outer array keeps the input length.
	/// </summary>
	public static SpecialPanelData[] GetUnSupporterSpPanelDataByLS(LSSpecialPanelData[] sPanelData)
	{
		SpecialPanelData[] actionSPankl = null;

		int sPanelDataLength = sPanelData == null ? 0 : sPanelData.Length;
		if (sPanelDataLength > 0)
		{
			actionSPankl = new SpecialPanelData[sPanelDataLength];

			for (int i = 0; i < sPanelDataLength; i++)
			{
				LSSpecialPanelData temp = sPanelData[i];

				SpecialPanelData actionPanel = new SpecialPanelData();
				actionPanel.Prob = temp.Prob;
				actionPanel.GroupId = temp.GroupId;
				actionPanel.PanelProbDataList = new List<SpPanelProbData>();

				List<LSSpPanelProbData> LstPanelProbData = temp.spPanelProbDataList;
				if (LstPanelProbData != null)
				{
					int length = LstPanelProbData.Count;
					for (int j = 0; j < length; ++j)
					{
						LSSpPanelProbData tmp = LstPanelProbData[j];
						if (tmp == null) { continue; }

						SpPanelProbData actionPanelProb = new SpPanelProbData();
						actionPanelProb.Prob = tmp.Prob;
						actionPanelProb.Types = tmp.Types;
						actionPanelProb.RatioTypeDic = tmp.RatioTypeDic;
						actionPanelProb.RatioValueDic = tmp.RatioValueDic;

						// Entries with no Types list fall back to the single-value fields. For
						// example, Type=3, RatioType=1, RatioValue=50 becomes Types [3],
						// RatioTypeDic {3:1} and RatioValueDic {3:50}.
						if (tmp.Types == null || tmp.Types.Count == 0)
						{
							if (tmp.Type != 0)
							{
								actionPanelProb.Types = new List<int>();
								actionPanelProb.Types.Add(tmp.Type);
								actionPanelProb.RatioTypeDic = new Dictionary<int, int>();
								actionPanelProb.RatioTypeDic.Add(tmp.Type, tmp.RatioType);
								actionPanelProb.RatioValueDic = new Dictionary<int, int>();
								actionPanelProb.RatioValueDic.Add(tmp.Type, tmp.RatioValue);
							}
							else
							{
								// A Type of 0 gives empty collections, so callers can read Types
								// and both dictionaries without null checks.
								actionPanelProb.Types = new List<int>();
								actionPanelProb.RatioTypeDic = new Dictionary<int, int>();
								actionPanelProb.RatioValueDic = new Dictionary<int, int>();
							}
						}

						actionPanel.PanelProbDataList.Add(actionPanelProb);
					}
				}

				actionSPankl[i] = actionPanel;
			}
		}

		return actionSPankl;
	}
}
