/*
 * Declares the nested data holders and enums that QuizManager uses in battle: small records for
 * raid and two-player co-op answers and sync, settings for the enemy-selection view, stick panels
 * and panel effects. It also declares the named battle states and the TimeState answer-speed
 * grades. State groups its members into numeric blocks that start at 0, 100000, 200000, 300000,
 * 400000 and 500000. Within each block, every member after the block start counts up by one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Pairs a parameterless callback with a GameObject.
	/// </summary>
	public class OnRaidSSAnswerCallbackClass
	{
		public Action m_onRaidSSAnswerCallback;

		public GameObject m_targetObject;
	}

	/// <summary>
	/// Per-player record keyed by member ID and player number, holding a time and a pt value.
	/// </summary>
	private class CalcFastData
	{
		public long memberID;

		public int playerNo;

		public float time;

		public int pt;
	}
	/// <summary>
	/// By default isReturnBattleUI is true and backGroundColor is black. The close callback
	/// receives an int and an Enemy array.
	/// </summary>
	public class SelectEnemiesViewParam
	{
		public List<Enemy> selectableEnemyList;
		public int numMaxCanSelect;
		public Action<int, Enemy[]> onCloseSelectEnemiesView;
		public GameObject selectableEnemyEffect;
		public GameObject backGroundEffect;
		public bool isReturnBattleUI = true;
		public Color backGroundColor = Color.black;
		public GameObject analyzeWindowPrefab;
	}
	/// <summary>
	/// Remembers a State value and a flag for a pending die sync request.
	/// </summary>
	private class Coop2PDieSyncCache
	{
		public QuizManager.State prevState;

		public bool isDieSyncReq;
	}
	public class Coop2PAnswerBufferData
	{
		public long memberID;

		public int answerNo;

		public float time;
	}

	private class StickInfo
	{
		public bool isNew;

		public int attr;

		public List<int> panelIndexList;
	}

	private class EffectInfo
	{
		public GameObject obj;

		public int panelIndex;
	}

	public enum BattleState
	{
		IDLE,
		LOGIN,
		LOGOUT,
		ATTACK,
		DIE,
		RESURRECT,
		SS_PANEL_CHANGE,
		DAMAGE,
		/// <summary>
		/// Equals 8, the number of states before it.
		/// </summary>
		MAX
	}

	private enum CONNECT_MODE
	{
		/// <summary>
		/// NONE is -1, so the real modes start at 0.
		/// </summary>
		NONE = -1,
		QUIZ,
		RETIRE,
		MULTIANSWERQUIZ
	}

	public delegate void OnEndRaidTutorialStep();

	private enum ReflectionType
	{
		Default,
		Preemptive
	}

	public enum SINGLE_3D_BATTLE_TYPE
	{
		NONE,
		STICK_PANEL,
		DEFENSE_LINE_BATTLE
	}

	public enum SpPanelActTiming
	{
		/// <summary>
		/// None is -1, which leaves AfterCorrect at 0 and Selected at 1.
		/// </summary>
		None = -1,
		AfterCorrect,
		Selected
	}

	/// <summary>
	/// Members without an explicit value count up from 0, so Init is 0 and TurnStart is 5.
	/// NextTurnEffect shares the value 5.
	/// </summary>
	public enum State
	{
		Init,
		Pre,
		Quiz,
		Correct,
		Incorrect,
		TurnStart,
		GenreSelect,
		AnswerSkill,
		Attack,
		EnemyDamage,
		Defense,
		AfterFight,
		EnemyChangeState,
		EnemyChangeStateWait,
		CameraIn,
		CameraOut,
		Win,
		Wait,
		SpecialSkill,
		Encount,
		SpecialSkillDialog,
		EnemyInfoDialog,
		Menu,
		Shuffle,
		MenuWait,
		GameOver,
		GameOverWait,
		GetQuiz,
		Tutorial,
		Resurrection,
		EnemyTreasure,
		GenreMove,
		GenreEntry,
		TurnEndInit,
		TurnEnd,
		RaidTurnEndWait,
		PrePreemptiveAttack,
		PreemptiveAttack,
		Angry,
		AngryUIAnim,
		StunIn,
		PreFirstGenreEntry,
		PreFirstGenreEntryWait,
		AfterEncountEffect,
		RaidMemberAtkWait,
		RaidAfterAttackSyncEnemyData,
		RaidEnemyDie,
		RaidEnemyDieWait,
		RaidFinishWait,
		RaidFinish,
		RaidWaitCloseRoom,
		RaidCloseRoom,
		RaidWaitMemberAnswer,
		RaidPanelChange,
		RaidPanelChangeWait,
		RaidMemberSkill,
		RaidMemberSkillWait,
		RaidWaitMemberReady,
		RaidClear,
		RaidSyncEnemyInfoInit,
		RaidSyncEnemyInfo,
		RaidTutorial,
		Awake,
		AwakeSkillRecoverHp,
		Reflection,
		RaidWaitMemberReflection,
		RevivalInit,
		RevivalCameraWait,
		RevivalEffectWait,
		RevivalFinish,
		EndlessBattleInit,
		EndlessBattleFinish,
		Passive,
		ProcessBuffs,
		Talk,
		ProcessDeathAfterAIAfterProcessBuffs,
		SpQuizInit,
		SpQuiz,
		SpQuizFinish,
		InitSingleQTE,
		FinishSingleQTE,
		PanelSingleQTEAfter,
		PanelSingleQTEEnemyDead,
		SingleQTECounterAttack,
		NpcSkill,
		RaidEnemyDieSync,
		RaidEnemyResurrect,
		RaidEnemyResurrectSync,
		RaidResurrectionWait,
		FinishProcessBuffs,
		ProcessMemberBuffs,
		ProcessSyncMemberInfoInit,
		ProcessSyncMemberInfo,
		DeathAwake,
		ExAwakeSupporterPanelChangeActionInit,
		ExAwakeSupporterPanelChangeActionWait,
		RewindQuizAnswerIncorrect,
		CountStopAnimation,
		RaidShowAdditionalRewardDropInfoWait,
		TalkInBattle,
		ProcessActionAwakeSkill,
		EnemyPanic,
		SelectEnemiesView,
		/// <summary>
		/// Starts a new block. Coop2PTurnEndWait is 100001 and so on, which keeps these values
		/// apart from the base states.
		/// </summary>
		Coop2PInitDataSync = 100000,
		Coop2PTurnEndWait,
		Coop2PSyncAttackData,
		Coop2PPlayerAtkWait,
		Coop2PMemberAtkWait,
		Coop2PFinishWait,
		Coop2PWaitMemberAnswer,
		Coop2PPanelChange,
		Coop2PPanelChangeWait,
		Coop2PMemberSkill,
		Coop2PMemberSkillWait,
		Coop2PWaitMemberReady,
		Coop2PClear,
		Coop2PSyncEnemyInfoInit,
		Coop2PSyncEnemyInfo,
		Coop2PWaitMemberReflection,
		Coop2PWaitMemberReflectionFinish,
		Coop2PSelectContinueWait,
		Coop2PSyncQuizDataWait,
		Coop2PSyncQuizDataComp,
		Coop2PWaitResurrection,
		Coop2PSyncContinueWait,
		Coop2PSyncPreemptiveWait,
		Coop2PEnemyDieSync,
		Coop2PEnemyDieSyncWait,
		Coop2PAllAttackFinishWait,
		Coop2PHostAtkWait,
		Coop2PAfterMemberAttack,
		/// <summary>
		/// Uses the same scheme from 200000, so PlayBattleSceneEffect is 200001.
		/// </summary>
		PrePlayBattleSceneEffect = 200000,
		PlayBattleSceneEffect,
		PostPlayBattleSceneEffect,
		WaitRechargeEnemyAvatar,
		/// <summary>
		/// Starts at 300000, so SingleRaidNextQuiz is 300001.
		/// </summary>
		SingleRaidStart = 300000,
		SingleRaidNextQuiz,
		SingleRaidNextQuizWait,
		SingleRaidNextQuizWaitWait,
		MassiveRaidHelperAttack = 400000,
		MultipleQuizContinueQuestion = 500000,
		/// <summary>
		/// Max follows the last block and equals 500001, so it is not a count of states.
		/// </summary>
		Max,
		// 別の版の名前
		NextTurnEffect = TurnStart
	}

	/// <summary>
	/// Excellent is 0, Great 1, Good 2, Normal 3 and Max 4. The other names are aliases of these
	/// values, and Enum.ToString on a shared value may return any of its names.
	/// </summary>
	public enum TimeState
	{
		Excellent,
		Great,
		Good,
		Normal,
		Max,
		// 別の版の名前 (速い解答は Excellent、遅い解答は Good)
		Quick = Excellent,
		AutoCorrect = Excellent,
		Slow = Good,
		RYOUGAN = Good,
		/// <summary>
		/// Differs from Normal only in letter case. Both are 3.
		/// </summary>
		NORMAL = Normal,
		/// <summary>
		/// OVER shares the value 1 with Great.
		/// </summary>
		OVER = Great
	}
}
