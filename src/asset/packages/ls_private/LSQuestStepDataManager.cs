/*
 * Turns a quest's step data into a MsgPack-packed string for local saving and rebuilds it from
 * that string. MakeSaveString copies each runtime object into a matching LS-prefixed save type:
 * steps, enemies, division enemies, treasure quizzes, single QTE entries, NPCs and event info. It
 * then packs the whole tree in one call. Parse unpacks the string and walks the same structure in
 * the same order, rebuilding the runtime objects. Paired helpers
 * (ConvertEnemyDataToLS/GetEnemyDataByLS, GambitsToLocalSaveData/ls2GambitData,
 * ConvertSingleQTEDataList/ParseSingleQTEDataList) do each half of the round trip, so a field
 * added on one side needs its partner on the other.
 */
using System.Collections.Generic;
using UnityEngine;
using GambitDict = System.Collections.Generic.Dictionary<int, EnemyData>;
using TreasureQuizDataList = System.Collections.Generic.List<LSTreasureQuizData>;

public class LSQuestStepDataManager
{
	/// <summary>
	/// Returns string.Empty for a null input; Parse treats an empty string as nothing saved and
	/// returns null, so a null step set round-trips as null. Every list the method reads
	/// (questStepList, npcDataList, singleQteList) must be non-null, because only step-level and
	/// enemy-level optional parts are null-checked.
	/// </summary>
	public static string MakeSaveString(QuestStepData stepData)
	{
		if(null == stepData)
			return string.Empty;

		LSQuestStepData saveData = new LSQuestStepData();
		// The step count is stored as itemLength; Parse uses it, together with the actual list
		// length, as its loop bound.
		int stepNum = stepData.questStepList.Count;
		saveData.itemLength = stepNum;
		saveData.dataItemList = new List<LSQuestStepDataItem>();
		for(int index = 0; index < stepNum; index++)
		{
			QuestStep step = (QuestStep)stepData.questStepList[index];
			LSQuestStepDataItem item = new LSQuestStepDataItem();
			item.type = step.type;
			item.val = step.val;
			// Both lists are created for every step, even without battle data, so the saved step
			// holds empty lists rather than nulls.
			item.enemyList = new List<LSEnemyData>();
			item.divisionList = new List<LSDivisionData>();
			
			if(null != step.battleEnemyData)
			{
				//exist battleEnemyData
				int enemyNum = step.battleEnemyData.enemyDataList.Count;
				// enemyNum also serves as the load-side flag: Parse rebuilds battleEnemyData only
				// when this count is non-zero.
				item.enemyNum = enemyNum;
				item.dropEnemyId = step.dropEnemyId;
				item.boxType = step.boxType;
				item.dropType = step.dropType;
				item.dropVal = step.dropVal;
				for(int enemyIndex = 0; enemyIndex < enemyNum; enemyIndex++)
				{
					EnemyData enemy = (EnemyData)step.battleEnemyData.enemyDataList[enemyIndex];
					LSEnemyData localSaveEnemy = ConvertEnemyDataToLS( enemy );
					item.enemyList.Add(localSaveEnemy);
				}
				
				// EnemyBase
				item.enemyBaseList  = new List<LSEnemyData>();
				// enemyBaseList is enumerated without a null check, so any step with battle data
				// must carry a non-null base list.
				foreach(EnemyData enemy in step.battleEnemyData.enemyBaseList)
				{
					LSEnemyData localSaveEnemy = ConvertEnemyDataToLS( enemy );
					item.enemyBaseList.Add(localSaveEnemy);
				}
				
				// Repop ids are written only when the list has entries and the step has battle
				// data; otherwise the saved field stays unset and Parse leaves
				// step.repopEnemyIdList untouched.
				if(null != step.repopEnemyIdList && 0 < step.repopEnemyIdList.Count) {
					item.repopEnemyIdList = new List<int>(step.repopEnemyIdList);
				}
				

				// division
				GambitDict d = step.battleEnemyData.divisionEnemyData;
				// Division enemies are stored as a flat list of (index, enemy) pairs, because the
				// save form holds a list rather than a dictionary; Parse turns each pair back into
				// a dictionary entry keyed by divisionIndex.
				if(null != d)
				{
					foreach(int key in d.Keys)
					{
						EnemyData enemy = null;
						// The key comes from the dictionary's own Keys, so the lookup finds it;
						// only entries whose stored enemy is null are dropped.
						d.TryGetValue(key, out enemy);
						if(null != enemy)
						{
							LSDivisionData divisionData = new LSDivisionData();
							divisionData.enemyData = ConvertEnemyDataToLS(enemy);
							divisionData.divisionIndex = key;
							item.divisionList.Add(divisionData);
						}
					}
					// divisionDeathNum is saved only when the division dictionary exists, so
					// without one it keeps the save type's default value.
					item.divisionDeathNum = step.battleEnemyData.divisionDeathNum;
				}
				
			}
			else
			{
				//not exist battleEnemyData
				item.enemyNum = 0;
			}
			
			// A null or empty quiz list both store hasTresureQuiz as false, and Parse then sets
			// step.treasureQuizDataList to null, so an empty list comes back as null.
			if(null != step.treasureQuizDataList && step.treasureQuizDataList.Count != 0)
			{
				//have TreasureQuizData
				item.hasTresureQuiz = true;
				// The drop box type is saved a second time here; on load this copy is applied
				// after the battle-data boxType and replaces it for quiz steps.
				item.dropBoxType = step.boxType;
				
				item.treasureQuizDataList = new TreasureQuizDataList();
				for(int i = 0; i < step.treasureQuizDataList .Count; i++)
				{
					LSTreasureQuizData treasureQuizData = new LSTreasureQuizData();
					
					treasureQuizData.id = step.treasureQuizDataList [i].id;
					treasureQuizData.type = step.treasureQuizDataList [i].type;
					treasureQuizData.state = (int)step.treasureQuizDataList [i].state;
					treasureQuizData.genreId = step.treasureQuizDataList [i].genreId;
					treasureQuizData.genre = (int)step.treasureQuizDataList [i].genre;
					treasureQuizData.difficulty = step.treasureQuizDataList [i].difficulty;
					treasureQuizData.answerRatio = step.treasureQuizDataList [i].answerRatio;
					treasureQuizData.timelimit = step.treasureQuizDataList [i].timelimit;
					treasureQuizData.attr = step.treasureQuizDataList [i].attr;
					treasureQuizData.isBoostAttr = step.treasureQuizDataList [i].isBoostAttr;
					treasureQuizData.spPanelTypes = step.treasureQuizDataList [i].spPanelTypes;
					treasureQuizData.spPanelRatioTypeDic = step.treasureQuizDataList [i].spPanelRatioTypeDic;
					treasureQuizData.spPanelRatioValueDic = step.treasureQuizDataList [i].spPanelRatioValueDic;
					if(step.treasureQuizDataList[i].text != null) {
						// Newlines are stored as "@@" and turned back by Parse; for example
						// "Line1\nLine2" is saved as "Line1@@Line2". A null text is left unset.
						treasureQuizData.text = step.treasureQuizDataList [i].text.Replace("\n", "@@");
					}
					// Answers are copied slot by slot into the answer array the new
					// LSTreasureQuizData already holds, so that array must exist and be at least
					// as long as the source array.
					for(int j = 0; j < step.treasureQuizDataList[i].answer.Length; j++) {
						treasureQuizData.answer [j] = step.treasureQuizDataList [i].answer [j];
					}
					treasureQuizData.blankPictureImageName = step.treasureQuizDataList [i].blankPictureImgName;
					treasureQuizData.blankPictureMin = step.treasureQuizDataList [i].blankPictureMin;
					treasureQuizData.blankPictureMax = step.treasureQuizDataList [i].blankPictureMax;
					
					item.treasureQuizDataList.Add (treasureQuizData);
				}
			}
			else
			{
				//don't have TreasureQuizData
				item.hasTresureQuiz = false;
			}
				
			saveData.dataItemList.Add(item);
		}

		// The step-level QTE list is converted by the helper below, which reads Count without a
		// null check.
		saveData.singleQteList = ConvertSingleQTEDataList(stepData.singleQteList);

		// NpcData
		List<LSNpcData> localSaveNpcList = new List<LSNpcData>();
		// npcDataList is enumerated without a null check, while Parse accepts a missing list and
		// yields an empty one.
		foreach(NpcData npc in stepData.npcDataList) {
			LSNpcData localSaveNpc = new LSNpcData();
			localSaveNpc.turn				= npc.turn;
			localSaveNpc.atk				= npc.atk;
			localSaveNpc.revivalNum			= npc.revivalNum;
			localSaveNpc.loopTurn			= npc.loopTurn;
			localSaveNpc.assetVer			= npc.assetVer;
			localSaveNpc.cutinTime			= npc.cutinTime;
			localSaveNpc.assetName			= npc.assetName;
			localSaveNpc.skipTurn			= npc.skipTurn;
			localSaveNpc.cutinIndex			= npc.cutinIndex;
			localSaveNpc.timing				= (int)npc.timing;
			localSaveNpc.bfrHpLockPercent	= npc.bfrHpLockPercent;
			localSaveNpc.aftrHpLockPercent	= npc.aftrHpLockPercent;
			localSaveNpc.actionOrder		= npc.actionOrder;
			localSaveNpc.enemyID			= npc.enemyID;
			localSaveNpc.enemySkillID		= npc.enemySkillID;
			localSaveNpc.dramaType			= npc.dramaType;
			localSaveNpc.attr				= npc.attr;
			localSaveNpc.subAttr			= npc.subAttr;
			localSaveNpc.isForceNormalAttack = npc.isForceNormalAttack;
			localSaveNpc.isInAction			= npc.isInAction;
			localSaveNpc.skillData			= LSUserDeckDataManager.ConvertSkillDataToLS(npc.skillData);
			// The saved talk array always has two slots, and source entry i goes into slot i, so a
			// source talkDataArray is expected to hold at most two entries.
			localSaveNpc.talkDatas			= new LSTalkData[2];
			if(null != npc.talkDataArray) {
				for(int i = 0; i < npc.talkDataArray.Length; i++) {
					QuestData.TalkData data = npc.talkDataArray[i];
					// A null talk entry leaves its slot null, which keeps the positions of the
					// remaining entries intact.
					if(null == data) {
						continue;
					}
					LSTalkData talkData=new LSTalkData();
					talkData.index=data.talkId;
					talkData.talkText=data.talkText;
					talkData.talkImg=data.talkImg;
					talkData.talkSE=data.talkSE;
					talkData.talkSound=data.talkSound;
					talkData.uiType=data.uiType;
					localSaveNpc.talkDatas[i]= talkData;
				}
			}
			localSaveNpcList.Add(localSaveNpc);
		}
		saveData.npcDataList = localSaveNpcList;

		// Event info is optional; without it the saved eventInfo stays unset and Parse leaves
		// stepData.eventInfo unassigned.
		if(null != stepData.eventInfo) {
			LSQuestStepEventInfo localSaveEventInfo = new LSQuestStepEventInfo();
			localSaveEventInfo.eveId = stepData.eventInfo.eveId;
			localSaveEventInfo.currentUiType = stepData.eventInfo.currentUiType;
			localSaveEventInfo.eventAreaType = (int)stepData.eventInfo.eventAreaType;
			localSaveEventInfo.eventDungeonPlayType = (int)stepData.eventInfo.eventDungeonPlayType;
			localSaveEventInfo.battleUIAssetName = stepData.eventInfo.battleUIAssetName;
			localSaveEventInfo.battleUIAssetVer = stepData.eventInfo.battleUIAssetVer;
			localSaveEventInfo.itemType = stepData.eventInfo.itemType;
			localSaveEventInfo.rulePageUrl = stepData.eventInfo.rulePageUrl;
			localSaveEventInfo.collectTreasureUseSkillData = stepData.eventInfo.ctusData;
			localSaveEventInfo.synchroRateData = stepData.eventInfo.srdata;
			localSaveEventInfo.turnStartData = stepData.eventInfo.tnStActData;
			localSaveEventInfo.cutInAssetName = stepData.eventInfo.cutInAssetName;
			localSaveEventInfo.cutInAssetVer = stepData.eventInfo.cutInAssetVer;
			if(null != stepData.eventInfo.eventData) {
				// The event payload is packed into its own string nested inside the save data.
				// Parse later unpacks it as a concrete type chosen from eventDungeonPlayType.
				MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
				localSaveEventInfo.eventData = packer.PackAndStringizing( stepData.eventInfo.eventData);
			}
			saveData.eventInfo = localSaveEventInfo;
		}

		MsgPack.ObjectPacker sPacker = new MsgPack.ObjectPacker();
		// The whole LSQuestStepData tree is packed and stringized in one call; Parse reverses this
		// with GetBytes and Unpack.
		return sPacker.PackAndStringizing(saveData);
	}

	/// <summary>
	/// Builds a save copy of one enemy: scalar stats, skills, AI gambits, state list, raid fields
	/// and the optional musou data. GetEnemyDataByLS is its inverse and must read back every field
	/// written here.
	/// </summary>
	public static LSEnemyData ConvertEnemyDataToLS( EnemyData enemy )
	{
		LSEnemyData item = new LSEnemyData();
		item.id = enemy.id;
		item.name = enemy.name;
		item.hp = enemy.hp;
		// Negative current HP and turn counts are clamped to zero before saving; for example
		// currentHp -120 is stored as 0, while hp and turn are stored as they are.
		item.currentHp = Mathf.Max(enemy.currentHp, 0);
		item.turn = enemy.turn;
		item.currentTurn = Mathf.Max(enemy.currentTurn, 0);
		item.attr = enemy.attr;
		item.initAttr = enemy.initAttr;
		item.rarity = enemy.rarity;
		item.attack = enemy.attack;
		item.middleImg = enemy.middleImg;
		item.breedNum = enemy.breedNum;						// 体力管理
		item.breedName = enemy.breedName;						// 体力管理
		item.isStrong = enemy.isStrong;
		item.extraAuraType = (int)enemy.extraAuraType;
		item.target = enemy.target;
		item.status = (int)enemy.status;
		item.additionalTurn = enemy.additionalTurn;
		item.initMaxHp = enemy.initMaxHp;
		item.isProcessAttack = enemy.isProcessAttack;
		item.isForceNormalAttack = enemy.isForceNormalAttack;
		item.lockHpPersent = enemy.lockHpPersent;
		item.skill = new List<LSEnemySkillData>();
		// skillNum is set only together with the skill list; GetEnemyDataByLS loops over skillNum
		// and indexes item.skill with it, so the two must agree.
		if(null != enemy.skill && 0 < enemy.skill.Count) {
			int skillNum = enemy.skill.Count;
			item.skillNum = skillNum;
			for(int i = 0 ; i < skillNum ; i++ ) {
				EnemySkillData skill = enemy.skill[i];
				LSEnemySkillData localSkill = new LSEnemySkillData();
				localSkill.id = skill.id;
				localSkill.name = skill.name;
				localSkill.type = skill.type;
				localSkill.target = skill.target;
				localSkill.targetNum = skill.targetNum;
				localSkill.fire = skill.fire;
				localSkill.water = skill.water;
				localSkill.thunder = skill.thunder;
				localSkill.dark = skill.dark;
				localSkill.light = skill.light;
				localSkill.paramType = skill.paramType;
				localSkill.param1 = skill.param1;
				localSkill.param2 = skill.param2;
				localSkill.param3 = skill.param3;
				localSkill.param4 = skill.param4;
				localSkill.description = skill.description;
				localSkill.astVerId = skill.astVerId;
				localSkill.voiceType = skill.voiceType;
				localSkill.isFinishedSkillApply = skill.isFinishedSkillApply;

				item.skill.Add(localSkill);
			}

		} else {

			item.skillNum = 0;
		}

		// A null AI is saved as null, and GetEnemyDataByLS then leaves the rebuilt enemy's ai at
		// its default.
		if(null != enemy.ai) {
			item.ai = new LSEnemyAIData();
			
			// The base gambits are always written; GambitsToLocalSaveData turns a null array into
			// an empty one.
			item.ai.gambits = GambitsToLocalSaveData(enemy.ai.gambits);

			// Each optional gambit set has a has... flag beside it. The load side checks the flag
			// rather than the array, so flag and array must be written together.
			if(null != enemy.ai.angryGambits) {
				item.ai.hasAngryGambits = true;
				item.ai.angryGambits = GambitsToLocalSaveData(enemy.ai.angryGambits);
				item.ai.toAngryType = enemy.ai.toAngryType;
				item.ai.toAngryValue = enemy.ai.toAngryValue;
				item.ai.angryAttr = enemy.ai.angryAttr;
				item.ai.angryNumFirstTurn = enemy.ai.angryNumFirstTurn;
				item.ai.angryNumTurn = enemy.ai.angryNumTurn;
				item.ai.isAngryMode = enemy.ai.isAngryMode;
				item.ai.isFirstAngryAttacking = enemy.ai.isFirstAngryAttacking;
			} else {
				item.ai.hasAngryGambits = false;
			}
			
			if(null != enemy.ai.counterGambits) {
				item.ai.hasCounterGambits = true;
				item.ai.counterGambits = GambitsToLocalSaveData(enemy.ai.counterGambits);
			} else {
				item.ai.hasCounterGambits = false;
			}
			
			if(null != enemy.ai.firstAngryGambits) {
				item.ai.hasFirstAngryGambits = true;
				item.ai.firstAngryGambits = GambitsToLocalSaveData(enemy.ai.firstAngryGambits);
			} else {
				item.ai.hasFirstAngryGambits = false;
			}
			
			// DeathAfter
			if(null != enemy.ai.deathAfterGambits) {
				item.ai.hasDeathAfterGambits = true;
				item.ai.deathAfterGambits = GambitsToLocalSaveData(enemy.ai.deathAfterGambits);
				item.ai.isDeathAfterActionMode = enemy.ai.isDeathAfterActionMode;
				item.ai.isFinishedDeathAfterAction = enemy.ai.isFinishedDeathAfterAction;
			} else {
				item.ai.hasDeathAfterGambits = false;
			}
			
			
			item.ai.stateGambits = new List<LSEnemyGambit[]>();
			// stateGambits is read without a null check, so an AI with a null state-gambit list
			// would fail here; each entry becomes its own saved gambit array, keeping list order.
			if( enemy.ai.stateGambits.Count > 0 ) {
				for(int index=0, count=enemy.ai.stateGambits.Count; index<count; ++index) {
					item.ai.stateGambits.Add( GambitsToLocalSaveData(enemy.ai.stateGambits[index]) );
				}
			}
			
			item.ai.isMultiActionGambit = enemy.ai.isMultiActionGambit;
			item.ai.isMultiActionAngryGambit = enemy.ai.isMultiActionAngryGambit;
			item.ai.isMultiActionCounterGambit = enemy.ai.isMultiActionCounterGambit;
			item.ai.isMultiActionFirstAngryGambit = enemy.ai.isMultiActionFirstAngryGambit;
			item.ai.isMultiActionDeathAfterGambit = enemy.ai.isMultiActionDeathAfterGambit;
			item.ai.id = enemy.ai.id;
			item.ai.comment = enemy.ai.comment;
		} else {
			item.ai = null;
		}
		item.stateList = new List<LSEnemyStateData>();
		// The state list is always created, even when empty or when the enemy has no state data,
		// which GetEnemyDataByLS relies on when it reads stateList.Count.
		if(null != enemy.enemyStateData && null != enemy.enemyStateData.m_stateList) {
			for( int num=enemy.enemyStateData.m_stateList.Count, index=0; index < num; index++ ) {
				EnemyStateData.StateData stateData = enemy.enemyStateData.m_stateList[index];
				LSEnemyStateData enemyStateData = new LSEnemyStateData();
				enemyStateData.id = stateData.id;
				enemyStateData.priority = stateData.priority;
				enemyStateData.turn = stateData.turn;
				enemyStateData.isRevertFromStun = stateData.isRevertFromStun;
				// State names are encoded with EncodeUTF8ToUnicode before saving; GetEnemyDataByLS
				// decodes them with convertJSONUnicode2UTF8WithoutEncoding.
				enemyStateData.name = AbstractData.EncodeUTF8ToUnicode(stateData.name);
				enemyStateData.isShowTurn = stateData.isShowTurn;
				if(null != stateData.condData) {
					// Conditional
					enemyStateData.condData = new LSEnemyConditionData();
					enemyStateData.condData.type = (int)stateData.condData.type;
					enemyStateData.condData.val = stateData.condData.val;
					enemyStateData.condData.op = (int)stateData.condData.op;
					enemyStateData.condData.maxCnt = stateData.condData.maxCnt;
				}
				if(null != stateData.actData) {
					// Action
					enemyStateData.actData = new LSEnemyActionData();
					enemyStateData.actData.inAnimation = stateData.actData.inAnimation;
					enemyStateData.actData.loopAnimation = stateData.actData.loopAnimation;
					enemyStateData.actData.outAnimation = stateData.actData.outAnimation;
					enemyStateData.actData.cameraType = stateData.actData.cameraType;
					enemyStateData.actData.effectType = stateData.actData.effectType;
				}
				enemyStateData.buffData = new List<LSEnemyBuffData>();
				// buffData is read without a null check, so every state entry must carry a buff
				// list; the saved buff list is always created, even when empty.
				if(0 < stateData.buffData.Count) {
					// Buff
					for( int buffNum=stateData.buffData.Count, buffIndex=0; buffIndex < buffNum; buffIndex++ ) {
						LSEnemyBuffData buffData = new LSEnemyBuffData();
						buffData.type = (int)stateData.buffData[buffIndex].type;
						buffData.val = stateData.buffData[buffIndex].val;
						buffData.effect = stateData.buffData[buffIndex].effect;
						enemyStateData.buffData.Add(buffData);
					}
				}
				item.stateList.Add(enemyStateData);
			}
		}

		item.preemptiveAttack = enemy.preemptiveAttack;
		item.revivalId = enemy.revivalEnemyId;
		item.revivalType = enemy.revivalType;
		item.featureType = enemy.featureType;
		item.endlessBattleOrb = enemy.endlessBattleOrb;

	    // 敵付加情報
	    item.dropExplain = enemy.dropExplain;

		item.voice = enemy.voice;
		
		// 敵個別障壁値
		item.barrierValue = enemy.barrierValue;
		// 敵固有絶対防御
		item.absoluteLayerBlockValue = enemy.absoluteLayerBlockValue;

		item.isEscaped = enemy.isEscaped;
		
		// プレゼントカード付与枚数
		item.increaseGuardAttackCount = enemy.increaseGuardAttackCount;
				
		
		item.raidAtkSec = enemy.raidAtkSec;
		item.raidEnemyType = enemy.raidEnemyType;
		item.raidPenalty = enemy.raidPenalty;
		item.raidToFaintCount = enemy.raidToFaintCount;
		item.raidFaintTime = enemy.raidFaintTime;
		item.raidFaintDamage = enemy.raidFaintDamage;
		item.raidModelName = enemy.raidModelName;
		item.raidAnimDirName = enemy.raidAnimDirName;
		item.raidModelTexList = new List<string>();
		// Texture names are copied into a new list; the source raidModelTexList must be non-null.
		for(int index = 0; index < enemy.raidModelTexList.Count; ++index)
		{
			item.raidModelTexList.Add(enemy.raidModelTexList[index]);
		}
		
		// Musou data stays null when the enemy has none; otherwise its eight counters are copied
		// field by field.
		item.musouEnemyData = null == enemy.musouEnemyData ? null : new LSEnemyPvnMusouData
		{
			avatar = enemy.musouEnemyData.avatar,
			enemyHpBase = enemy.musouEnemyData.enemyHpBase,
			totalDamage = enemy.musouEnemyData.totalDamage,
			prevTurnTotalDamage = enemy.musouEnemyData.prevTurnTotalDamage,
			currentTurnTotalAttackDamage = enemy.musouEnemyData.currentTurnTotalAttackDamage,
			currentTurnTotalSkillDamage = enemy.musouEnemyData.currentTurnTotalSkillDamage,
			pvnMusouRenderCount = enemy.musouEnemyData.pvnMusouRenderCount,
			pvnMusouBlowAwayCount = enemy.musouEnemyData.pvnMusouBlowAwayCount,
		};

		return item;
	}

	/// <summary>
	/// Converts gambits to their save form, storing the enum fields as ints. A null input returns
	/// an empty array rather than null, so each written gambit field holds an array.
	/// </summary>
	static LSEnemyGambit[] GambitsToLocalSaveData(GambitData[] gambits)
	{
		if(null == gambits) {
			return new LSEnemyGambit[0];
		}
		int gambitsCnt = gambits.Length;
		LSEnemyGambit[] ret = new LSEnemyGambit[gambitsCnt];
		for(int i = 0; i < gambitsCnt; ++i) {
			LSEnemyGambit localSaveGambit = new LSEnemyGambit();
			GambitData gambitData = gambits[i];
			localSaveGambit.target					= (int)gambitData.target;
			localSaveGambit.condition				= (int)gambitData.condition;
			localSaveGambit.action					= (int)gambitData.action;
			localSaveGambit.actionInterval			= gambitData.actionInterval;
			localSaveGambit.actionCount				= gambitData.actionCount;
			localSaveGambit.preActionCount			= gambitData.preActionCount;
			localSaveGambit.value					= gambitData.value;
			localSaveGambit.targetNum				= gambitData.targetNum;
			localSaveGambit.skillNo					= gambitData.skillNo;
			localSaveGambit.prioritySpSkillType		= gambitData.prioritySpSkillType;
			localSaveGambit.isPreemptiveAttacking	= gambitData.isPreemptiveAttacking;
			ret[i] = localSaveGambit;
		}
		return ret;
	}


	/// <summary>
	/// Rebuilds QuestStepData from a string made by MakeSaveString. A null or empty string returns
	/// null; anything else is unpacked and converted step by step, then QTE, NPC and event data are
	/// rebuilt in the same order they were saved.
	/// </summary>
	public static QuestStepData Parse(string str)
	{
		if(string.IsNullOrEmpty(str)) return null;
		
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		// The string goes back to bytes through the same packer type that stringized it, then
		// unpacks as LSQuestStepData.
		LSQuestStepData localData = packer.Unpack< LSQuestStepData >(packer.GetBytes(str));

		QuestStepData stepData = new QuestStepData();
		stepData.stepNum = localData.itemLength;
		stepData.questStepList = new System.Collections.ArrayList(stepData.stepNum);

		// The loop stops at the smaller of itemLength and the saved list length; for example
		// itemLength 3 with two saved items yields two steps, while stepNum still reads 3.
		for(int i = 0;i < stepData.stepNum && i < localData.dataItemList.Count;i++)
		{
			LSQuestStepDataItem item=localData.dataItemList[i];

			QuestStep step = new QuestStep();
			step.type = item.type;
			step.val = item.val;
			int enemyNum = item.enemyNum;
			// A zero enemy count is read as "no battle data", so a step saved with an empty enemy
			// list comes back with battleEnemyData null.
			if(enemyNum != 0)
			{
				//exist battleEnemyData
				step.battleEnemyData = new BattleEnemyData();
				step.battleEnemyData.enemyDataList = new System.Collections.ArrayList(enemyNum);
				step.dropEnemyId = item.dropEnemyId;
				step.boxType = item.boxType;
				step.dropType = item.dropType;
				step.dropVal = item.dropVal;
				for(int j = 0;j < enemyNum;j++)
				{
					// The enemy list is indexed up to enemyNum, so the saved list must hold at
					// least that many entries.
					EnemyData enemy = GetEnemyDataByLS(item.enemyList[j]);
					step.battleEnemyData.enemyDataList.Add(enemy);
				}
			}
			else
			{
				//dont exist battleEnemyData
				step.battleEnemyData = null;
			}
			// Base enemies and division enemies are added to the collections of the freshly
			// created BattleEnemyData, and only when battle data was rebuilt.
			if( step.battleEnemyData != null && item.enemyBaseList != null){
				foreach(LSEnemyData data in item.enemyBaseList ){
					EnemyData e = GetEnemyDataByLS(data);
					if(e != null){
						step.battleEnemyData.enemyBaseList.Add(e);
					}
				}
			}
			
			
			// Repop ids are restored whenever a non-empty list was saved, independent of the
			// battle data.
			if(null != item.repopEnemyIdList) {
				enemyNum = item.repopEnemyIdList.Count;
				if(0 < enemyNum) {
					step.repopEnemyIdList = new List<int>(enemyNum);
					step.repopEnemyIdList.AddRange(item.repopEnemyIdList);

				}
			}
						
			
			// division
			if(step.battleEnemyData != null && item.divisionList != null)
			{
				foreach(LSDivisionData divisionData in item.divisionList)
				{
					EnemyData enemy = GetEnemyDataByLS(divisionData.enemyData);
					if(null != enemy)
					{
						// Dictionary.Add throws on a repeated key; a list written by
						// MakeSaveString comes from a dictionary, so each divisionIndex appears
						// once.
						step.battleEnemyData.divisionEnemyData.Add(divisionData.divisionIndex, enemy);
					}
				}
				step.battleEnemyData.divisionDeathNum = item.divisionDeathNum;
			}
			
			if(item.hasTresureQuiz)
			{
				//have TreasureQuizData
				step.boxType = item.dropBoxType;

				step.treasureQuizDataList = new System.Collections.Generic.List< QuizData >();
				// A save holding only the single treasureQuizData field, with no list, is read as
				// a one-element list, so the loop below handles both shapes.
				if(item.treasureQuizData != null) 
				{
					if(item.treasureQuizDataList == null || item.treasureQuizDataList.Count == 0) 
					{
						item.treasureQuizDataList = new TreasureQuizDataList();
						item.treasureQuizDataList.Add(item.treasureQuizData);
					}
				}
				if(item.treasureQuizDataList != null) 
				{
					for(int num = 0; num < item.treasureQuizDataList.Count; num ++)
					{
						QuizData treasureQuizData = new QuizData();
						
						treasureQuizData.id = item.treasureQuizDataList[num].id;
						treasureQuizData.type = item.treasureQuizDataList[num].type;
						treasureQuizData.state = (QuizData.State)item.treasureQuizDataList[num].state;
						treasureQuizData.genreId = item.treasureQuizDataList[num].genreId;
						treasureQuizData.genre = (QuizData.Genre)item.treasureQuizDataList[num].genre;
						treasureQuizData.difficulty = item.treasureQuizDataList[num].difficulty;
						treasureQuizData.answerRatio = item.treasureQuizDataList[num].answerRatio;
						treasureQuizData.timelimit = item.treasureQuizDataList[num].timelimit;
						treasureQuizData.attr = item.treasureQuizDataList[num].attr;
						treasureQuizData.isBoostAttr = item.treasureQuizDataList[num].isBoostAttr;
						treasureQuizData.spPanelTypes = item.treasureQuizDataList[num].spPanelTypes;
						treasureQuizData.spPanelRatioTypeDic = item.treasureQuizDataList[num].spPanelRatioTypeDic;
						treasureQuizData.spPanelRatioValueDic = item.treasureQuizDataList[num].spPanelRatioValueDic;
						// A quiz without a panel-type list falls back to the single spPanelType
						// fields. For example, spPanelType 3 with ratio type 1 and ratio value 50
						// becomes the list [3] and the dictionaries {3:1} and {3:50}; a type of 0
						// gives empty collections.
						if(item.treasureQuizDataList[num].spPanelTypes == null || item.treasureQuizDataList[num].spPanelTypes.Count == 0) 
						{
							if(item.treasureQuizDataList[num].spPanelType != 0) 
							{
								treasureQuizData.spPanelTypes = new List<int>();
								treasureQuizData.spPanelTypes.Add(item.treasureQuizDataList[num].spPanelType);
								treasureQuizData.spPanelRatioTypeDic = new Dictionary<int, int>();
								treasureQuizData.spPanelRatioTypeDic.Add(item.treasureQuizDataList[num].spPanelType, item.treasureQuizDataList[num].spPanelRatioType);
								treasureQuizData.spPanelRatioValueDic = new Dictionary<int, int>();
								treasureQuizData.spPanelRatioValueDic.Add(item.treasureQuizDataList[num].spPanelType, item.treasureQuizDataList[num].spPanelRatioValue);
							}
							else
							{
								treasureQuizData.spPanelTypes = new List<int>();
								treasureQuizData.spPanelRatioTypeDic = new Dictionary<int, int>();
								treasureQuizData.spPanelRatioValueDic = new Dictionary<int, int>();
							}
						}
						// This reverses the save-side newline encoding, turning each "@@" back
						// into "\n".
						treasureQuizData.text = item.treasureQuizDataList[num].text != null ? item.treasureQuizDataList[num].text.Replace("@@", "\n") : null;
						for(int index = 0; index < item.treasureQuizDataList[num].answer.Length; index ++) 
						{
							// Answers are written into QuizData's own answer array, which must
							// already be at least as long as the saved one.
							treasureQuizData.answer[index] = item.treasureQuizDataList[num].answer[index];
						}
						treasureQuizData.blankPictureImgName = item.treasureQuizDataList[num].blankPictureImageName;
						treasureQuizData.blankPictureMin = item.treasureQuizDataList[num].blankPictureMin;
						treasureQuizData.blankPictureMax = item.treasureQuizDataList[num].blankPictureMax;

						step.treasureQuizDataList.Add (treasureQuizData);
					}
				}
			}
			else
			{
				//not exist TreasureQuizData
				step.treasureQuizDataList = null;;
			}
											
			stepData.questStepList.Add(step);
		}

		// Rebuilds the QTE list; a missing saved list yields an empty list, not null.
		stepData.singleQteList = ParseSingleQTEDataList(localData.singleQteList);

		// NpcData
		List<NpcData> npcDataList = new List<NpcData>();
		// A missing NPC list yields an empty npcDataList rather than null.
		if( null != localData.npcDataList) {
			foreach(LSNpcData localNpc in localData.npcDataList) {
				NpcData npcData = new NpcData();
				npcData.turn				= localNpc.turn;
				npcData.atk					= localNpc.atk;
				npcData.revivalNum			= localNpc.revivalNum;
				npcData.loopTurn			= localNpc.loopTurn;
				npcData.assetVer			= localNpc.assetVer;
				npcData.cutinTime			= localNpc.cutinTime;
				npcData.assetName			= localNpc.assetName;
				npcData.skipTurn			= localNpc.skipTurn;
				npcData.cutinIndex			= localNpc.cutinIndex;
				// timing was saved as an int and is cast back to QuizManager.State.
				npcData.timing				= (QuizManager.State)localNpc.timing;
				npcData.bfrHpLockPercent	= localNpc.bfrHpLockPercent;
				npcData.aftrHpLockPercent	= localNpc.aftrHpLockPercent;
				npcData.actionOrder			= localNpc.actionOrder;
				npcData.enemyID				= localNpc.enemyID;
				npcData.enemySkillID		= localNpc.enemySkillID;
				npcData.dramaType			= localNpc.dramaType;
				npcData.attr				= localNpc.attr;
				npcData.subAttr				= localNpc.subAttr;
				npcData.isForceNormalAttack	= localNpc.isForceNormalAttack;
				npcData.isInAction			= localNpc.isInAction;
				npcData.skillData			= LSUserDeckDataManager.ConvertLSSkillDataToSkillData(localNpc.skillData);
				// Talk entries are written by index into the NpcData's existing talkDataArray, so
				// it must already have at least as many slots as the saved array; null saved slots
				// leave the target slot untouched.
				if(null != localNpc.talkDatas) {
					for(int i = 0; i < localNpc.talkDatas.Length; i++) {
						LSTalkData data = localNpc.talkDatas[i];
						if(null == data) {
							continue;
						}
						QuestData.TalkData talkData=new QuestData.TalkData();
						talkData.talkId=data.index;
						talkData.talkText=data.talkText;
						talkData.talkImg=data.talkImg;
						talkData.talkSE=data.talkSE;
						talkData.talkSound=data.talkSound;
						talkData.uiType=data.uiType;
						npcData.talkDataArray[i]=talkData;
					}
				}
				npcDataList.Add(npcData);
			}
		}
		stepData.npcDataList = npcDataList;
		
		// Event info is rebuilt only when it was saved; the numeric area and play types are cast
		// back to their Consts enums.
		if(null != localData.eventInfo) {
			stepData.eventInfo = new QuestStepEventInfo();
			stepData.eventInfo.eveId = localData.eventInfo.eveId;
			stepData.eventInfo.currentUiType = localData.eventInfo.currentUiType;
			stepData.eventInfo.eventAreaType = (Consts.EVENT_AREA_TYPE)localData.eventInfo.eventAreaType;
			stepData.eventInfo.eventDungeonPlayType = (Consts.EVENT_DUNGEON_PLAY_TYPE)localData.eventInfo.eventDungeonPlayType;
			stepData.eventInfo.battleUIAssetName = localData.eventInfo.battleUIAssetName;
			stepData.eventInfo.battleUIAssetVer = localData.eventInfo.battleUIAssetVer;
			stepData.eventInfo.itemType = localData.eventInfo.itemType;
			stepData.eventInfo.rulePageUrl = localData.eventInfo.rulePageUrl;
			stepData.eventInfo.ctusData = localData.eventInfo.collectTreasureUseSkillData;
			stepData.eventInfo.srdata = localData.eventInfo.synchroRateData;
			stepData.eventInfo.tnStActData = localData.eventInfo.turnStartData;
			stepData.eventInfo.cutInAssetName = localData.eventInfo.cutInAssetName;
			stepData.eventInfo.cutInAssetVer = localData.eventInfo.cutInAssetVer;
			if(!string.IsNullOrEmpty(localData.eventInfo.eventData)) {
				System.Type type = null;
				// The nested payload's concrete type depends on the play type: CPC unpacks as
				// EventData_CPC and HAGAN_PANIC as EventData_Hagan4.
				switch((Consts.EVENT_DUNGEON_PLAY_TYPE)localData.eventInfo.eventDungeonPlayType) {
				case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:
					type = typeof(EventData_CPC);
					break;
				case Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC:
					type = typeof(EventData_Hagan4);
					break;
				}
				
				// For any other play type no type is chosen, so eventData stays unset even though
				// a payload string was saved.
				if(null != type) {
					packer = new MsgPack.ObjectPacker();
					stepData.eventInfo.eventData = packer.Unpack(type, packer.GetBytes(localData.eventInfo.eventData)) as AbstractData;
				}
			}
		}
		
		return stepData;
	}

	/// <summary>
	/// Rebuilds a runtime enemy from its save copy, reversing ConvertEnemyDataToLS. item.stateList
	/// and item.raidModelTexList are read without null checks, which holds for data written by
	/// ConvertEnemyDataToLS because it always creates both lists.
	/// </summary>
	public static EnemyData GetEnemyDataByLS(LSEnemyData item)
	{
		EnemyData enemy = new EnemyData();
		enemy.id = item.id;
		enemy.name = item.name;
		enemy.hp = item.hp;
		enemy.currentHp = item.currentHp;
		enemy.turn = item.turn;
		enemy.currentTurn = item.currentTurn;
		enemy.attr = item.attr;
		enemy.attack = item.attack;
		enemy.middleImg = item.middleImg;
		enemy.status = (Enemy.Status)item.status;
		enemy.isStrong = item.isStrong;
		enemy.extraAuraType =(EnemyData.ExtraAuraType)item.extraAuraType;
		enemy.initAttr = item.initAttr;
		enemy.additionalTurn = item.additionalTurn;
		enemy.rarity = item.rarity;
		enemy.target = item.target;
		enemy.initMaxHp = item.initMaxHp;
		enemy.isProcessAttack = item.isProcessAttack;
		enemy.isForceNormalAttack = item.isForceNormalAttack;
		enemy.lockHpPersent = item.lockHpPersent;

		// A missing or non-positive initial max HP falls back to hp; for example initMaxHp 0 with
		// hp 12000 gives initMaxHp 12000.
		if (enemy.initMaxHp <= 0) {
			enemy.initMaxHp = enemy.hp;
		}

		
		enemy.skill = new List<EnemySkillData>();
		int skillNum = item.skillNum;
		// Skills are rebuilt for the saved skillNum, which is 0 when the enemy had no skills, so
		// item.skill is not indexed in that case.
		for(int i = 0; i < skillNum; i++) {
			LSEnemySkillData skillData = item.skill[i];
			EnemySkillData skill = ls2Skill(skillData);
			enemy.skill.Add(skill);
		}
		// Only a saved AI is rebuilt; ls2EnemyAIData returns a new object, which is what the enemy
		// keeps.
		if(null != item.ai) {
			enemy.ai = new EnemyAIData();
			enemy.ai = ls2EnemyAIData(item.ai);
		}
		
		// With an empty saved state list, enemyStateData is not created and keeps its default.
		if (item.stateList.Count > 0) {
			enemy.enemyStateData = new EnemyStateData();
			enemy.enemyStateData.m_stateList = new List<EnemyStateData.StateData>();
			
			for(int num=item.stateList.Count, enemyIndex = 0; enemyIndex<num; enemyIndex++) {
				LSEnemyStateData enemyStateData = item.stateList[enemyIndex];
				EnemyStateData.StateData state = new EnemyStateData.StateData();
				state.id = enemyStateData.id;
				state.priority = enemyStateData.priority;
				state.turn = enemyStateData.turn;
				state.isRevertFromStun = enemyStateData.isRevertFromStun;
				// State names are decoded back from the Unicode-escaped form written by
				// EncodeUTF8ToUnicode on save.
				state.name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(enemyStateData.name, false);
				state.isShowTurn = enemyStateData.isShowTurn;
				if(null != enemyStateData.condData) {
					// Conditional
					state.condData = new EnemyStateData.ConditionData();
					state.condData.type = (EnemyStateData.ConditionData.Type)enemyStateData.condData.type;
					state.condData.val = enemyStateData.condData.val;
					state.condData.op = (EnemyStateData.ConditionData.Operator)enemyStateData.condData.op;
					state.condData.maxCnt = enemyStateData.condData.maxCnt;
				}
				if(null != enemyStateData.actData) {
					// Action
					state.actData = new EnemyStateData.ActionData();
					state.actData.inAnimation = enemyStateData.actData.inAnimation;
					state.actData.loopAnimation = enemyStateData.actData.loopAnimation;
					state.actData.outAnimation = enemyStateData.actData.outAnimation;
					state.actData.cameraType = enemyStateData.actData.cameraType;
					state.actData.effectType = enemyStateData.actData.effectType;
				}
				state.buffData = new List<EnemyStateData.BuffData>();
				// The saved buff list is read without a null check; ConvertEnemyDataToLS always
				// creates it.
				if(0 < enemyStateData.buffData.Count) {
					// Buff
					for(int buffNum=enemyStateData.buffData.Count, buffIndex = 0; buffIndex<buffNum; buffIndex++)
					{
						EnemyStateData.BuffData buffData = new EnemyStateData.BuffData();
						buffData.type = (EnemyStateData.BuffData.Type)enemyStateData.buffData[buffIndex].type;
						buffData.val = enemyStateData.buffData[buffIndex].val;
						buffData.effect = enemyStateData.buffData[buffIndex].effect;
						state.buffData.Add(buffData);
					}
				}
				enemy.enemyStateData.m_stateList.Add(state);
			}
		}
		

		enemy.preemptiveAttack = item.preemptiveAttack;
		enemy.breedNum = item.breedNum;						// 体力管理
		enemy.breedName = item.breedName;						// 体力管理
		enemy.revivalType = item.revivalType;
		enemy.revivalEnemyId = item.revivalId;
		enemy.featureType = item.featureType;
		enemy.endlessBattleOrb = item.endlessBattleOrb;

	    // 敵付加情報
	    enemy.dropExplain = item.dropExplain;

		// The saved present-card count seeds both increaseGuardAttackCount and the simulator copy
		// below it, so both start equal after loading.
		enemy.voice = item.voice;
		
		// 敵個別障壁値
		enemy.barrierValue = item.barrierValue;
		// 敵固有絶対防御
		enemy.absoluteLayerBlockValue = item.absoluteLayerBlockValue;

		enemy.isEscaped = item.isEscaped;
		
		// プレゼントカード付与枚数
		enemy.increaseGuardAttackCount = item.increaseGuardAttackCount;
		// プレゼントカード付与シミュレータ用
		enemy.simulateIncreaseGuardAttackCount = item.increaseGuardAttackCount;
		
		enemy.raidAtkSec = item.raidAtkSec;
		enemy.raidEnemyType = item.raidEnemyType;
		enemy.raidFaintDamage = item.raidFaintDamage;
		enemy.raidFaintTime = item.raidFaintTime;
		enemy.raidToFaintCount = item.raidToFaintCount;
		enemy.raidModelName = item.raidModelName;
		enemy.raidAnimDirName = item.raidAnimDirName;
		enemy.raidPenalty = item.raidPenalty;
		
		// Texture names are appended to the enemy's existing raidModelTexList rather than assigned
		// as a new list.
		for( int regedNum=item.raidModelTexList.Count, regedIndex=0; regedIndex<regedNum; ++regedIndex ) {
			enemy.raidModelTexList.Add(item.raidModelTexList[regedIndex]);
		}

		// Musou data is rebuilt only when it was saved; otherwise it stays null.
		enemy.musouEnemyData = null == item.musouEnemyData ? null : new PvnMusouEnemyData
		{
			avatar = item.musouEnemyData.avatar,
			enemyHpBase = item.musouEnemyData.enemyHpBase,
			totalDamage = item.musouEnemyData.totalDamage,
			prevTurnTotalDamage = item.musouEnemyData.prevTurnTotalDamage,
			currentTurnTotalAttackDamage = item.musouEnemyData.currentTurnTotalAttackDamage,
			currentTurnTotalSkillDamage = item.musouEnemyData.currentTurnTotalSkillDamage,
			pvnMusouRenderCount = item.musouEnemyData.pvnMusouRenderCount,
			pvnMusouBlowAwayCount = item.musouEnemyData.pvnMusouBlowAwayCount,
		};

		return enemy;
	}

	/// <summary>
	/// Copies one saved enemy skill back to runtime form, passing name and description through
	/// convertJSONUnicode2UTF8WithoutEncoding with false; the other fields are copied unchanged.
	/// </summary>
	private static EnemySkillData ls2Skill(LSEnemySkillData lsSkill) {
		EnemySkillData skill = new EnemySkillData();
		skill.id = lsSkill.id;
		skill.name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(lsSkill.name, false);
		skill.type = lsSkill.type;
		skill.target = lsSkill.target;
		skill.targetNum = lsSkill.targetNum;
		skill.fire = lsSkill.fire;
		skill.water = lsSkill.water;
		skill.thunder = lsSkill.thunder;
		skill.dark = lsSkill.dark;
		skill.light = lsSkill.light;
		skill.paramType = lsSkill.paramType;
		skill.param1 = lsSkill.param1;
		skill.param2 = lsSkill.param2;
		skill.param3 = lsSkill.param3;
		skill.param4 = lsSkill.param4;
		skill.description = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(lsSkill.description, false);
		skill.astVerId = lsSkill.astVerId;
		skill.voiceType = lsSkill.voiceType;
		skill.isFinishedSkillApply = lsSkill.isFinishedSkillApply;
		return skill;
	}

	/// <summary>
	/// Rebuilds an enemy AI, using the has... flags to decide which optional gambit sets to
	/// restore. The base gambits and stateGambits are read without checks, so the saved AI must
	/// hold both, as ConvertEnemyDataToLS always writes them.
	/// </summary>
	private static EnemyAIData ls2EnemyAIData(LSEnemyAIData lsAI) {
		EnemyAIData ai = new EnemyAIData();
		ai.gambits = ls2GambitData(lsAI.gambits);
		
		if(lsAI.hasAngryGambits) {
			ai.angryGambits = ls2GambitData(lsAI.angryGambits);
			ai.toAngryType = lsAI.toAngryType;
			ai.toAngryValue = lsAI.toAngryValue;
			ai.angryAttr = lsAI.angryAttr;
			ai.angryNumFirstTurn = lsAI.angryNumFirstTurn;
			ai.angryNumTurn = lsAI.angryNumTurn;
			ai.isAngryMode = lsAI.isAngryMode;
			ai.isFirstAngryAttacking = lsAI.isFirstAngryAttacking;
		} else {
			
			// Without angry gambits the angry settings are reset to fixed defaults: type, value
			// and turn counts 0 and angryAttr -1.
			ai.toAngryType = 0;
			ai.toAngryValue = 0;
			ai.angryAttr = -1;
			ai.angryNumFirstTurn = 0;
			ai.angryNumTurn = 0;
	        
		}
		if(lsAI.hasCounterGambits) {
			ai.counterGambits = ls2GambitData(lsAI.counterGambits);
		}
		
		if(lsAI.hasFirstAngryGambits) {
			ai.firstAngryGambits = ls2GambitData(lsAI.firstAngryGambits);
		}
		
		if(lsAI.hasDeathAfterGambits) {
			ai.deathAfterGambits = ls2GambitData(lsAI.deathAfterGambits);
			ai.isDeathAfterActionMode = lsAI.isDeathAfterActionMode;
			ai.isFinishedDeathAfterAction = lsAI.isFinishedDeathAfterAction;
		}
		
		
		// Each saved state-gambit array is added to the new AI's existing stateGambits list in
		// saved order.
		if( lsAI.stateGambits.Count > 0 ) {
			for(int num= lsAI.stateGambits.Count, index=0; index  <num; ++index) {
				ai.stateGambits.Add( ls2GambitData(lsAI.stateGambits[index]) );
			}
		}
						
		ai.isMultiActionGambit = lsAI.isMultiActionGambit;
		ai.isMultiActionAngryGambit = lsAI.isMultiActionAngryGambit;
		ai.isMultiActionCounterGambit = lsAI.isMultiActionCounterGambit;
		ai.isMultiActionFirstAngryGambit = lsAI.isMultiActionFirstAngryGambit;
		ai.isMultiActionDeathAfterGambit = lsAI.isMultiActionDeathAfterGambit;
		ai.id = lsAI.id;
		ai.comment = lsAI.comment;
		
		return ai;
	}

	/// <summary>
	/// Turns saved gambits back into GambitData, casting the int fields to their enums. lsGambits
	/// must not be null; GambitsToLocalSaveData writes an empty array instead of null.
	/// </summary>
	static GambitData[] ls2GambitData(LSEnemyGambit[] lsGambits) {
		int gambitsCnt = lsGambits.Length;
		GambitData[] gambits = new GambitData[gambitsCnt];
		for(int i = 0; i < gambitsCnt; ++i) {
			GambitData gambitData = new GambitData();
			LSEnemyGambit data = lsGambits[i];
			gambitData.target					 = (GambitData.Target)data.target;
			gambitData.condition				 = (GambitData.Conditions)data.condition;
			gambitData.action					 = (GambitData.Actions)data.action;
			gambitData.actionInterval			 = data.actionInterval;
			gambitData.actionCount				 = data.actionCount;
			gambitData.preActionCount			 = data.preActionCount;
			gambitData.value					 = data.value;
			gambitData.targetNum				 = data.targetNum;
			gambitData.skillNo					 = data.skillNo;
			gambitData.prioritySpSkillType		 = data.prioritySpSkillType;
			gambitData.isPreemptiveAttacking	 = data.isPreemptiveAttacking;
			
			// When the preemptive-attack parameters are active, preActionCount replaces
			// actionCount and the preemptive values are reset; for example preActionCount 2 and
			// actionCount 5 leave actionCount at 2 before the reset.
			if(gambitData.IsEnablePreemptiveAttackParam()) {
				gambitData.actionCount = gambitData.preActionCount;
				gambitData.ResetPreemptiveAttackParam();
			}
			gambits[i] = gambitData;
		}
		return gambits;
	}


	/// <summary>
	/// Converts QTE entries to their save form; the input list must be non-null. Quiz data goes
	/// through LSQuizDataManager, and the otherAssetNames and voiceAssetNames dictionaries must
	/// also be non-null.
	/// </summary>
	public static List<LSSingleQTEData> ConvertSingleQTEDataList(List<SingleQteData> singleQteList)
	{
		List<LSSingleQTEData> lsQteList = new List<LSSingleQTEData>();
		for(int qteIndex = 0; qteIndex < singleQteList.Count; qteIndex++)
		{
			SingleQteData qteData = singleQteList[qteIndex];
			LSSingleQTEData item = new LSSingleQTEData();
			item.flagType = qteData.flagType;
			item.value = qteData.value;
			item.enemyId = qteData.enemyId;
			item.priority = qteData.priority;
			item.attack = qteData.attack;
			item.effectAsset = qteData.effectAsset;
			item.uiAsset = qteData.uiAsset;
			item.assetVer = qteData.assetVer;
			item.counterDamage = qteData.counterDamage;
			item.counterDamageMax = qteData.counterDamageMax;
			item.damageAttr = qteData.damageAttr;
			// Both the single quiz and the quiz list are handed to LSQuizDataManager as they are,
			// whether or not they are set.
			item.quizItem = LSQuizDataManager.ConvertQuizDataToLSQuizData(qteData.quizData);
			item.quizItemList = LSQuizDataManager.ConvertQuizDataListToLSQuizDataList(qteData.quizDataList);
			item.qteNo = qteData.qteNo;
			// The gauge settings are optional; without them the saved gaugeParam stays unset and
			// the load side leaves it unset too.
			if(null !=qteData.gaugeParam)
			{
				LSSingleQTEGaugeData gaugeData = new LSSingleQTEGaugeData();
				gaugeData.initialVelocity = qteData.gaugeParam.initialVelocity;
				gaugeData.acceleration = qteData.gaugeParam.acceleration;
				gaugeData.maxVelocity = qteData.gaugeParam.maxVelocity;
				gaugeData.addValue = qteData.gaugeParam.addValue;
				gaugeData.subValue = qteData.gaugeParam.subValue;
				item.gaugeParam = gaugeData;
			}
			item.otherAssetNames = new List<LSSingleQTEDataOtherAssets>();
			// Each asset dictionary is stored as a list of key/assetName pairs, because the save
			// form holds lists; ParseSingleQTEDataList adds them back into dictionaries.
			foreach(KeyValuePair<string, string> asset in qteData.otherAssetNames)
			{
				item.otherAssetNames.Add(
					new LSSingleQTEDataOtherAssets()
					{
						key = asset.Key,
						assetName = asset.Value
					});
			}
			item.voiceAssetNames =  new List<LSSingleQTEDataOtherAssets>();
			foreach(KeyValuePair<string, string> asset in qteData.voiceAssetNames)
			{
				item.voiceAssetNames.Add(
					new LSSingleQTEDataOtherAssets()
					{
						key = asset.Key,
						assetName = asset.Value
					});
			}

			// A non-null counter-skill list is saved even when empty, but the load side rebuilds
			// it only when it has entries.
			if(null != qteData.counterSkillList)
			{
				item.counterSkillList = new List<LSSkillData>();
				for(int i = 0, ilen = qteData.counterSkillList.Count; i < ilen; ++i)
				{
					item.counterSkillList.Add(LSUserDeckDataManager.ConvertSkillDataToLS(qteData.counterSkillList[i]));
				}
			}
			lsQteList.Add(item);
		}
		return lsQteList;
	}


	/// <summary>
	/// Rebuilds QTE entries from their save form; a null input returns an empty list. Quiz data is
	/// restored through LSQuizDataManager, and the asset pairs are added into each SingleQteData's
	/// existing dictionaries.
	/// </summary>
	public static List<SingleQteData> ParseSingleQTEDataList(List<LSSingleQTEData> lsQteList)
	{
		List<SingleQteData> qteList= new List<SingleQteData>();
		if(null != lsQteList)
		{
			for(int num = 0; num < lsQteList.Count; num++)
			{
				LSSingleQTEData qte=lsQteList[num];

				SingleQteData singleQte=new SingleQteData();
				singleQte.flagType = qte.flagType;
				singleQte.value = qte.value;
				singleQte.enemyId = qte.enemyId;
				singleQte.priority = qte.priority; 
				singleQte.attack = qte.attack;
				singleQte.effectAsset = qte.effectAsset;
				singleQte.uiAsset = qte.uiAsset;
				singleQte.assetVer = qte.assetVer;
				singleQte.counterDamage = qte.counterDamage;
				singleQte.counterDamageMax = qte.counterDamageMax;
				singleQte.damageAttr = qte.damageAttr;
				singleQte.qteNo = qte.qteNo;
				singleQte.quizData = LSQuizDataManager.GetQuizDataByLS(qte.quizItem);
				// The quiz list is converted only when one was saved; otherwise quizDataList keeps
				// its default.
				if(null != qte.quizItemList){
					singleQte.quizDataList = LSQuizDataManager.GetQuizDataListByLS(qte.quizItemList);
				}
				if(null != qte.gaugeParam)
				{
					singleQte.gaugeParam = new SingleQteData.GaugeParam();
					singleQte.gaugeParam.initialVelocity = qte.gaugeParam.initialVelocity;
					singleQte.gaugeParam.acceleration = qte.gaugeParam.acceleration;
					singleQte.gaugeParam.maxVelocity = qte.gaugeParam.maxVelocity;
					singleQte.gaugeParam.addValue = qte.gaugeParam.addValue;
					singleQte.gaugeParam.subValue = qte.gaugeParam.subValue;
				}
				if(null != qte.otherAssetNames)
				{
					for(int i = 0, ilen = qte.otherAssetNames.Count; i < ilen; ++i)
					{
						LSSingleQTEDataOtherAssets asset = qte.otherAssetNames[i];
						// Dictionary.Add throws on a repeated key; lists written by
						// ConvertSingleQTEDataList come from a dictionary, so their keys are
						// unique.
						singleQte.otherAssetNames.Add(asset.key, asset.assetName);
					}
				}
				if(null != qte.voiceAssetNames)
				{
					for(int i = 0, ilen = qte.voiceAssetNames.Count; i < ilen; ++i)
					{
						LSSingleQTEDataOtherAssets asset = qte.voiceAssetNames[i];
						singleQte.voiceAssetNames.Add(asset.key, asset.assetName);
					}
				}
				
				// An empty saved counter-skill list leaves counterSkillList unassigned rather than
				// setting it to an empty list.
				if(null != qte.counterSkillList && 0 < qte.counterSkillList.Count)
				{
					singleQte.counterSkillList = new List<SkillData>();
					for(int i = 0, ilen = qte.counterSkillList.Count; i < ilen; ++i)
					{
						singleQte.counterSkillList.Add(LSUserDeckDataManager.ConvertLSSkillDataToSkillData(qte.counterSkillList[i]));
					}
				}
				qteList.Add(singleQte);
			}
		}
		return qteList;
	}
}
