/*
 * Converts deck cards between flat JSON objects and UserDeckData, in both directions.
 * GetUserDeckDataByJson reads one card whose keys all carry the card's index as a suffix,
 * including its special, answer, advanced, awake and copy-action skill data.
 * UserDeckDataListToJSON goes the other way. It first gathers pending counter-attack entries from
 * every enemy in the EnemyManager singleton and applies them to each deck card and the helper
 * through UpdateByCounter. It then writes the cards via SetDeckCardToJSon. The deck list and
 * helper come from the GameManager singleton, and the counter step changes those live card objects
 * before they are written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

public partial class PlayersStatus : EL_Singleton<PlayersStatus>
{
	/// <summary>
	/// Builds one card from a flat object whose keys end with the index, so for i = 2 it reads
	/// "ID2", "HEALTH2", "SS_ID2" and so on. Keys read only through .n or .str get no fallback in
	/// this method. Keys first checked with HasField either get an explicit fallback or are
	/// skipped.
	/// </summary>
	private UserDeckData GetUserDeckDataByJson(int i, JSONObject json)
	{
		UserDeckData userDeckData = new UserDeckData();
		// ID may arrive as a JSON number or as a string, and both become a long, so 123 and "123"
		// give the same id.
		JSONObject field = json.GetField("ID" + i);
		if (field.type == JSONObject.Type.NUMBER)
		{
			userDeckData.id = System.Convert.ToInt64(field.n);
		}
		else
		{
			userDeckData.id = System.Convert.ToInt64(field.str);
		}
		// HEALTH and HP fill two separate values: health and currentHp.
		userDeckData.health = (XorInt)(int)json.GetField("HEALTH" + i).n;
		userDeckData.currentHp = (XorInt)(int)json.GetField("HP" + i).n;
		// Without INIT_HPMAX, the initial maximum falls back to the health read just above, so
		// this step must stay after the HEALTH assignment.
		if (json.HasField("INIT_HPMAX" + i))
		{
			userDeckData.m_initHealth = (XorInt)(int)json.GetField("INIT_HPMAX" + i).n;
		}
		else
		{
			userDeckData.m_initHealth = userDeckData.health;
		}
		userDeckData.attack = (XorInt)(int)json.GetField("ATTACK" + i).n;
		userDeckData.attr = (int)json.GetField("ATTR" + i).n;
		userDeckData.currentSPTurn = (XorInt)(int)json.GetField("SP_TURN" + i).n;
		// Unlike its neighbours, SP_USAGE_COUNT goes through JsonToInt with default 0 rather than
		// through .n.
		userDeckData.specialSkillUsageCount = (XorInt)JsonToInt(json.GetField("SP_USAGE_COUNT" + i), 0);
		userDeckData.smallImg = json.GetField("STEX_NAME" + i).str;
		userDeckData.bigImg = json.GetField("BTEX_NAME" + i).str;
		userDeckData.breedName = json.GetString("BREED_NAME" + i, string.Empty);
		userDeckData.breedNum = json.GetInt("BREED_NUM" + i, 0);
		userDeckData.rarity = json.GetInt("RARITY" + i, 0);
		userDeckData.isSkillCharged = json.GetBool("ENABLE_HASTE" + i, false);
		// These two flags are only assigned when their key exists; otherwise the card keeps
		// whatever UserDeckData holds after construction.
		if (json.HasField("IS_ADD_SSACTIVE" + i))
		{
			userDeckData.SetAdSSActiveFlag(json.GetBool("IS_ADD_SSACTIVE" + i, false));
		}
		if (json.HasField("IS_ADVANCED_STATUS" + i))
		{
			userDeckData.m_isAdvancedStatus = json.GetBool("IS_ADVANCED_STATUS" + i, false);
		}
		// SetSubAttribute is called on both paths, with -1 whenever SUB_ATTR is missing.
		if (json.HasField("SUB_ATTR" + i))
		{
			userDeckData.SetSubAttribute(json.GetInt("SUB_ATTR" + i, -1));
		}
		else
		{
			userDeckData.SetSubAttribute(-1);
		}
		userDeckData.cardId = json.GetInt("CARD_ID" + i, 0);
		// Answer skills come in two layouts: a list flagged by HASANSWERSKILLS with each entry
		// parsed by json2Skill, or a flat set of AS_ keys flagged by ANSWERSKILL. If
		// HASANSWERSKILLS exists but is not 1, the flat layout is not checked and no answer skill
		// list is set here.
		if (json.HasField("HASANSWERSKILLS" + i))
		{
			if ((int)json.GetField("HASANSWERSKILLS" + i).n == 1)
			{
				ArrayList list = json.GetField("ANSWERSKILLS" + i).list;
				List<SkillData> list2 = new List<SkillData>();
				foreach (JSONObject item in list)
				{
					SkillData skillData = new SkillData();
					skillData.json2Skill(item);
					list2.Add(skillData);
				}
				userDeckData.SetAnswerSkillList(list2.ToArray());
			}
		}
		else if (json.HasField("ANSWERSKILL" + i) && json.GetField("ANSWERSKILL" + i).n == 1.0)
		{
			SkillData skillData2 = new SkillData();
			skillData2.id = (int)json.GetField("AS_ID" + i).n;
			skillData2.name = json.GetField("AS_NAME" + i).str;
			skillData2.text = json.GetField("AS_TEXT" + i).str;
			skillData2.type = (int)json.GetField("AS_TYPE" + i).n;
			skillData2.comboNum = JsonToInt(json.GetField("AS_COMBONUM" + i), 0);
			skillData2.condition = JsonToInt(json.GetField("AS_CONDITION" + i), 0);
			skillData2.conditionParam = JsonToInt(json.GetField("AS_CONDITION_PARAM" + i), 0);
			skillData2.conditionParam2 = JsonToInt(json.GetField("AS_CONDITION_PARAM2" + i), 0);
			skillData2.conditionParam3 = JsonToInt(json.GetField("AS_CONDITION_PARAM3" + i), 0);
			skillData2.paramType = (int)json.GetField("AS_PARAMTYPE" + i).n;
			skillData2.param = JsonToInt(json.GetField("AS_PARAM" + i), 0);
			skillData2.param2 = JsonToInt(json.GetField("AS_PARAM_2_" + i), 0);
			skillData2.param3 = JsonToInt(json.GetField("AS_PARAM_3_" + i), 0);
			skillData2.param4 = JsonToInt(json.GetField("AS_PARAM_4_" + i), 0);
			skillData2.param5 = JsonToInt(json.GetField("AS_PARAM_5_" + i), 0);
			skillData2.param6 = JsonToInt(json.GetField("AS_PARAM_6_" + i), 0);
			skillData2.param7 = JsonToInt(json.GetField("AS_PARAM_7_" + i), 0);
			skillData2.paramSub = JsonToInt(json.GetField("AS_PARAM_SUB" + i), 0);
			skillData2.paramSub2 = JsonToInt(json.GetField("AS_PARAM_SUB_2_" + i), 0);
			skillData2.paramSub3 = JsonToInt(json.GetField("AS_PARAM_SUB_3_" + i), 0);
			skillData2.paramSub4 = JsonToInt(json.GetField("AS_PARAM_SUB_4_" + i), 0);
			skillData2.paramSub5 = JsonToInt(json.GetField("AS_PARAM_SUB_5_" + i), 0);
			skillData2.paramSub6 = JsonToInt(json.GetField("AS_PARAM_SUB_6_" + i), 0);
			skillData2.paramExt = JsonToInt(json.GetField("AS_PARAM_EXT" + i), 0);
			skillData2.paramExt2 = JsonToInt(json.GetField("AS_PARAM_EXT_2_" + i), 0);
			skillData2.paramExt3 = JsonToInt(json.GetField("AS_PARAM_EXT_3_" + i), 0);
			skillData2.paramExt4 = JsonToInt(json.GetField("AS_PARAM_EXT_4_" + i), 0);
			skillData2.paramExt5 = JsonToInt(json.GetField("AS_PARAM_EXT_5_" + i), 0);
			skillData2.paramExt6 = JsonToInt(json.GetField("AS_PARAM_EXT_6_" + i), 0);
			skillData2.target = (int)json.GetField("AS_TARGET" + i).n;
			skillData2.fire = (int)json.GetField("AS_FIRE" + i).n;
			skillData2.water = (int)json.GetField("AS_WATER" + i).n;
			skillData2.thunder = (int)json.GetField("AS_THUNDER" + i).n;
			skillData2.timing = (XorInt)(int)json.GetField("AS_TIME" + i).n;
			// The breed list is built only when AS_BREEDS is present; otherwise MakeBreedList is
			// not called.
			if (json.HasField("AS_BREEDS" + i))
			{
				skillData2.MakeBreedList(json.GetField("AS_BREEDS" + i).str);
			}
			// ABSORPTION_RATIO carries no AS_ prefix but is still stored on the answer skill.
			skillData2.absorptionRatio = JsonToInt(json.GetField("ABSORPTION_RATIO" + i), 0);
			userDeckData.SetAnswerSkillList(new SkillData[1] { skillData2 });
		}
		// SPECIALSKILL is read directly, so it must exist. Any value other than 1 leaves
		// spSkillData null. Here SS_PARAM is read through .n rather than JsonToInt, and a
		// minVersion is also taken from SS_MINVERSION.
		if ((int)json.GetField("SPECIALSKILL" + i).n == 1)
		{
			userDeckData.spSkillData = new SkillData();
			userDeckData.spSkillData.id = (int)json.GetField("SS_ID" + i).n;
			userDeckData.spSkillData.name = json.GetField("SS_NAME" + i).str;
			userDeckData.spSkillData.text = json.GetField("SS_TEXT" + i).str;
			userDeckData.spSkillData.type = (int)json.GetField("SS_TYPE" + i).n;
			userDeckData.spSkillData.comboNum = JsonToInt(json.GetField("SS_COMBONUM" + i), 0);
			userDeckData.spSkillData.condition = JsonToInt(json.GetField("SS_CONDITION" + i), 0);
			userDeckData.spSkillData.conditionParam = JsonToInt(json.GetField("SS_CONDITION_PARAM" + i), 0);
			userDeckData.spSkillData.conditionParam2 = JsonToInt(json.GetField("SS_CONDITION_PARAM2" + i), 0);
			userDeckData.spSkillData.conditionParam3 = JsonToInt(json.GetField("SS_CONDITION_PARAM3" + i), 0);
			userDeckData.spSkillData.paramType = (int)json.GetField("SS_PARAMTYPE" + i).n;
			userDeckData.spSkillData.param = (int)json.GetField("SS_PARAM" + i).n;
			userDeckData.spSkillData.param2 = JsonToInt(json.GetField("SS_PARAM_2_" + i), 0);
			userDeckData.spSkillData.param3 = JsonToInt(json.GetField("SS_PARAM_3_" + i), 0);
			userDeckData.spSkillData.param4 = JsonToInt(json.GetField("SS_PARAM_4_" + i), 0);
			userDeckData.spSkillData.param5 = JsonToInt(json.GetField("SS_PARAM_5_" + i), 0);
			userDeckData.spSkillData.param6 = JsonToInt(json.GetField("SS_PARAM_6_" + i), 0);
			userDeckData.spSkillData.param7 = JsonToInt(json.GetField("SS_PARAM_7_" + i), 0);
			userDeckData.spSkillData.target = (int)json.GetField("SS_TARGET" + i).n;
			userDeckData.spSkillData.fire = (int)json.GetField("SS_FIRE" + i).n;
			userDeckData.spSkillData.water = (int)json.GetField("SS_WATER" + i).n;
			userDeckData.spSkillData.thunder = (int)json.GetField("SS_THUNDER" + i).n;
			userDeckData.spSkillData.timing = (XorInt)(int)json.GetField("SS_TIME" + i).n;
			if (json.HasField("SS_BREEDS" + i))
			{
				userDeckData.spSkillData.MakeBreedList(json.GetField("SS_BREEDS" + i).str);
			}
			userDeckData.spSkillData.minVersion = json.GetInt("SS_MINVERSION" + i, 0);
			userDeckData.spSkillData.paramSub = JsonToInt(json.GetField("SS_PARAM_SUB" + i), 0);
			userDeckData.spSkillData.paramSub2 = JsonToInt(json.GetField("SS_PARAM_SUB_2_" + i), 0);
			userDeckData.spSkillData.paramSub3 = JsonToInt(json.GetField("SS_PARAM_SUB_3_" + i), 0);
			userDeckData.spSkillData.paramSub4 = JsonToInt(json.GetField("SS_PARAM_SUB_4_" + i), 0);
			userDeckData.spSkillData.paramSub5 = JsonToInt(json.GetField("SS_PARAM_SUB_5_" + i), 0);
			userDeckData.spSkillData.paramSub6 = JsonToInt(json.GetField("SS_PARAM_SUB_6_" + i), 0);
			userDeckData.spSkillData.paramExt = JsonToInt(json.GetField("SS_PARAM_EXT" + i), 0);
			userDeckData.spSkillData.paramExt2 = JsonToInt(json.GetField("SS_PARAM_EXT_2_" + i), 0);
			userDeckData.spSkillData.paramExt3 = JsonToInt(json.GetField("SS_PARAM_EXT_3_" + i), 0);
			userDeckData.spSkillData.paramExt4 = JsonToInt(json.GetField("SS_PARAM_EXT_4_" + i), 0);
			userDeckData.spSkillData.paramExt5 = JsonToInt(json.GetField("SS_PARAM_EXT_5_" + i), 0);
			userDeckData.spSkillData.paramExt6 = JsonToInt(json.GetField("SS_PARAM_EXT_6_" + i), 0);
		}
		else
		{
			userDeckData.spSkillData = null;
		}
		// The advanced special skill is optional as a whole. It uses the same key layout as the
		// special skill but with the AdSS_ prefix, and stays null unless the flag is present and
		// equals 1.
		if (json.HasField("ADVANCEDSPECIALSKILL" + i) && (int)json.GetField("ADVANCEDSPECIALSKILL" + i).n == 1)
		{
			userDeckData.m_advancedSpSkillData = new SkillData();
			userDeckData.m_advancedSpSkillData.id = (int)json.GetField("AdSS_ID" + i).n;
			userDeckData.m_advancedSpSkillData.name = json.GetField("AdSS_NAME" + i).str;
			userDeckData.m_advancedSpSkillData.text = json.GetField("AdSS_TEXT" + i).str;
			userDeckData.m_advancedSpSkillData.type = (int)json.GetField("AdSS_TYPE" + i).n;
			userDeckData.m_advancedSpSkillData.comboNum = JsonToInt(json.GetField("AdSS_COMBONUM" + i), 0);
			userDeckData.m_advancedSpSkillData.condition = JsonToInt(json.GetField("AdSS_CONDITION" + i), 0);
			userDeckData.m_advancedSpSkillData.conditionParam = JsonToInt(json.GetField("AdSS_CONDITION_PARAM" + i), 0);
			userDeckData.m_advancedSpSkillData.conditionParam2 = JsonToInt(json.GetField("AdSS_CONDITION_PARAM2" + i), 0);
			userDeckData.m_advancedSpSkillData.conditionParam3 = JsonToInt(json.GetField("AdSS_CONDITION_PARAM3" + i), 0);
			userDeckData.m_advancedSpSkillData.paramType = (int)json.GetField("AdSS_PARAMTYPE" + i).n;
			userDeckData.m_advancedSpSkillData.param = (int)json.GetField("AdSS_PARAM" + i).n;
			userDeckData.m_advancedSpSkillData.param2 = JsonToInt(json.GetField("AdSS_PARAM_2_" + i), 0);
			userDeckData.m_advancedSpSkillData.param3 = JsonToInt(json.GetField("AdSS_PARAM_3_" + i), 0);
			userDeckData.m_advancedSpSkillData.param4 = JsonToInt(json.GetField("AdSS_PARAM_4_" + i), 0);
			userDeckData.m_advancedSpSkillData.param5 = JsonToInt(json.GetField("AdSS_PARAM_5_" + i), 0);
			userDeckData.m_advancedSpSkillData.param6 = JsonToInt(json.GetField("AdSS_PARAM_6_" + i), 0);
			userDeckData.m_advancedSpSkillData.param7 = JsonToInt(json.GetField("AdSS_PARAM_7_" + i), 0);
			userDeckData.m_advancedSpSkillData.target = (int)json.GetField("AdSS_TARGET" + i).n;
			userDeckData.m_advancedSpSkillData.fire = (int)json.GetField("AdSS_FIRE" + i).n;
			userDeckData.m_advancedSpSkillData.water = (int)json.GetField("AdSS_WATER" + i).n;
			userDeckData.m_advancedSpSkillData.thunder = (int)json.GetField("AdSS_THUNDER" + i).n;
			userDeckData.m_advancedSpSkillData.timing = (XorInt)(int)json.GetField("AdSS_TIME" + i).n;
			if (json.HasField("AdSS_BREEDS" + i))
			{
				userDeckData.m_advancedSpSkillData.MakeBreedList(json.GetField("AdSS_BREEDS" + i).str);
			}
			userDeckData.m_advancedSpSkillData.minVersion = json.GetInt("AdSS_MINVERSION" + i, 0);
			userDeckData.m_advancedSpSkillData.paramSub = JsonToInt(json.GetField("AdSS_PARAM_SUB" + i), 0);
			userDeckData.m_advancedSpSkillData.paramSub2 = JsonToInt(json.GetField("AdSS_PARAM_SUB_2_" + i), 0);
			userDeckData.m_advancedSpSkillData.paramSub3 = JsonToInt(json.GetField("AdSS_PARAM_SUB_3_" + i), 0);
			userDeckData.m_advancedSpSkillData.paramSub4 = JsonToInt(json.GetField("AdSS_PARAM_SUB_4_" + i), 0);
			userDeckData.m_advancedSpSkillData.paramSub5 = JsonToInt(json.GetField("AdSS_PARAM_SUB_5_" + i), 0);
			userDeckData.m_advancedSpSkillData.paramSub6 = JsonToInt(json.GetField("AdSS_PARAM_SUB_6_" + i), 0);
			userDeckData.m_advancedSpSkillData.paramExt = JsonToInt(json.GetField("AdSS_PARAM_EXT" + i), 0);
			userDeckData.m_advancedSpSkillData.paramExt2 = JsonToInt(json.GetField("AdSS_PARAM_EXT_2_" + i), 0);
			userDeckData.m_advancedSpSkillData.paramExt3 = JsonToInt(json.GetField("AdSS_PARAM_EXT_3_" + i), 0);
			userDeckData.m_advancedSpSkillData.paramExt4 = JsonToInt(json.GetField("AdSS_PARAM_EXT_4_" + i), 0);
			userDeckData.m_advancedSpSkillData.paramExt5 = JsonToInt(json.GetField("AdSS_PARAM_EXT_5_" + i), 0);
			userDeckData.m_advancedSpSkillData.paramExt6 = JsonToInt(json.GetField("AdSS_PARAM_EXT_6_" + i), 0);
		}
		else
		{
			userDeckData.m_advancedSpSkillData = null;
		}
		// Each optional skill list is cleared first and filled only when its HAS flag is present
		// and equals 1. A missing flag or any other value therefore yields null.
		userDeckData.SetAdvancedAnswerSkillList(null);
		if (json.HasField("HASADVANCEDANSWERSKILLS" + i) && (int)json.GetField("HASADVANCEDANSWERSKILLS" + i).n == 1)
		{
			ArrayList list3 = json.GetField("ADVANCEDANSWERSKILLS" + i).list;
			List<SkillData> list4 = new List<SkillData>();
			foreach (JSONObject item2 in list3)
			{
				SkillData skillData3 = new SkillData();
				skillData3.json2Skill(item2);
				list4.Add(skillData3);
			}
			userDeckData.SetAdvancedAnswerSkillList(list4.ToArray());
		}
		userDeckData.SetAdvancedStatusSkills(null);
		if (json.HasField("HASADVANCEDSTATUSSKILLS" + i) && (int)json.GetField("HASADVANCEDSTATUSSKILLS" + i).n == 1)
		{
			ArrayList list5 = json.GetField("ADVANCEDSTATUSSKILLS" + i).list;
			List<SkillData> list6 = new List<SkillData>();
			foreach (JSONObject item3 in list5)
			{
				SkillData skillData4 = new SkillData();
				skillData4.json2Skill(item3);
				list6.Add(skillData4);
			}
			userDeckData.SetAdvancedStatusSkills(list6.ToArray());
		}
		userDeckData.AwakeSkills = null;
		if (json.HasField("HASAWAKESKILLS" + i) && (int)json.GetField("HASAWAKESKILLS" + i).n == 1)
		{
			ArrayList list7 = json.GetField("AWAKESKILLS" + i).list;
			List<SkillData> list8 = new List<SkillData>();
			foreach (JSONObject item4 in list7)
			{
				SkillData skillData5 = new SkillData();
				skillData5.json2Skill(item4);
				list8.Add(skillData5);
			}
			userDeckData.AwakeSkills = list8.ToArray();
			// The awake skill level is read only alongside awake skills; without them
			// awakeSkillLevel is left untouched.
			userDeckData.awakeSkillLevel = json.GetInt("AWAKESKILLLEVEL" + i, 0);
		}
		userDeckData.exceedAwakeSkills = null;
		if (json.HasField("HASEXCEEDAWAKESKILLS" + i) && (int)json.GetField("HASEXCEEDAWAKESKILLS" + i).n == 1)
		{
			ArrayList list9 = json.GetField("EXCEEDAWAKESKILLS" + i).list;
			List<SkillData> list10 = new List<SkillData>();
			foreach (JSONObject item5 in list9)
			{
				SkillData skillData6 = new SkillData();
				skillData6.json2Skill(item5);
				list10.Add(skillData6);
			}
			userDeckData.exceedAwakeSkills = list10.ToArray();
		}
		// Copy-action key names are UserDeckData constants plus the index. When the existence flag
		// is not 1, the card's counts are reset instead of parsed.
		string key = UserDeckData.COPYACT_EXIST_COPYACT_LIST + i;
		if (json.HasField(key) && json.GetInt(key, 0) == 1)
		{
			userDeckData.JsonToCopyActionInfoList(json.GetField(UserDeckData.COPYACT_INFO + i));
		}
		else
		{
			userDeckData.ResetCopyActionCountList();
		}
		userDeckData.voice = null;
		// voice stays null unless a VOICE entry exists, in which case it is converted with
		// ToDictionary.
		if (json.HasField("VOICE" + i))
		{
			userDeckData.voice = json.GetField("VOICE" + i).ToDictionary();
		}
		return userDeckData;
	}

	/// <summary>
	/// Produces one object holding USER_DECK_LENGTH, every deck card written at its list index, a
	/// HELPER flag of 1 or 0, and the helper itself at slot 5. is_quest_start_save is passed
	/// straight through to SetDeckCardToJSon.
	/// </summary>
	private JSONObject UserDeckDataListToJSON(bool is_quest_start_save)
	{
		// The list stays null when there is no enemy manager or no enemies, and UpdateByCounter
		// then returns hit points unchanged.
		List<Enemy.CounterAttackParams> list = null;
		EnemyManager instance = EL_Singleton<EnemyManager>.GetInstance();
		// Comparing as UnityEngine.Object uses Unity's overloaded equality, so a destroyed manager
		// also counts as null.
		if ((UnityEngine.Object)instance != (UnityEngine.Object)null && instance.enemys != null && instance.enemys.Length > 0)
		{
			list = new List<Enemy.CounterAttackParams>();
			int num = instance.enemys.Length;
			for (int i = 0; i < num; i++)
			{
				// Each enemy's counter targets are copied into the combined list before
				// CleanCounter is called on that enemy.
				List<Enemy.CounterAttackParams> counterTarges = instance.enemys[i].GetCounterTarges();
				foreach (Enemy.CounterAttackParams item in counterTarges)
				{
					list.Add(item);
				}
				instance.enemys[i].CleanCounter();
			}
		}
		// The counter collection and CleanCounter calls above have already run even when this
		// returns null.
		ArrayList userDeckDataList = EL_Singleton<GameManager>.GetInstance().GetUserDeckDataList();
		if (userDeckDataList == null)
		{
			return null;
		}
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("USER_DECK_LENGTH", userDeckDataList.Count);
		for (int j = 0; j < userDeckDataList.Count; j++)
		{
			UserDeckData userCard = (UserDeckData)userDeckDataList[j];
			// The adjusted hit points are written back onto the live card object, not only into
			// the JSON.
			userCard.currentHp = UpdateByCounter(userCard, list);
			SetDeckCardToJSon(jSONObject, j, userCard, is_quest_start_save);
		}
		UserCardData currentHelper = EL_Singleton<GameManager>.GetInstance().currentHelper;
		if (currentHelper != null)
		{
			jSONObject.AddField("HELPER", 1);
			currentHelper.currentHp = UpdateByCounter(currentHelper, list);
			// The helper always uses index 5, whatever the deck length, so its keys end in 5 (for
			// example "HP5").
			SetDeckCardToJSon(jSONObject, 5, currentHelper, is_quest_start_save);
		}
		else
		{
			jSONObject.AddField("HELPER", 0);
		}
		return jSONObject;
	}

	/// <summary>
	/// Returns the card's hit points after pending counters. Entries match when both the userId and
	/// the id of the counter target's param equal the card's. Non-poison entries subtract their
	/// damage with no lower bound: 500 hit by 120 and 80 gives 300, and 50 hit by 80 gives -30. A
	/// null or empty list returns the current value as is.
	/// </summary>
	private XorInt UpdateByCounter(UserDeckData card, List<Enemy.CounterAttackParams> counterList)
	{
		if (counterList == null)
		{
			return card.currentHp;
		}
		if (counterList.Count <= 0)
		{
			return card.currentHp;
		}
		XorInt num = card.currentHp;
		foreach (Enemy.CounterAttackParams counter in counterList)
		{
			if (card.userId == counter.target.param.userId && card.id == counter.target.param.id)
			{
				// A poison entry leaves the returned hit points alone and sets up a poison buff
				// instead.
				if (counter.type == Enemy.CounterType.Poison)
				{
					Card target = counter.target;
					SkillData spSkillData = target.param.spSkillData;
					int paramType = spSkillData.paramType;
					int param = spSkillData.param;
					int param2 = spSkillData.param3;
					// The buff goes on the counter's target Card, not on the card passed in. It
					// uses paramType, param and param3 from the target's own special skill.
					target.SetupBuff(Card.BuffType.Poison, param, paramType, 31, param2);
				}
				else
				{
					num = (XorInt)((int)num - counter.damage);
				}
			}
		}
		return num;
	}
}
