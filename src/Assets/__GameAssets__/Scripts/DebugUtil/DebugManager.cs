/*
 * Singleton that holds debug switches and test asset references, and drives automatic quest play.
 * Each frame, Update runs FuncAutoNextStep while any auto-play flag is on, opens the DebugMenuTop
 * window on a middle click, and calls ApplyParams. FuncAutoNextStep reads the scene and quiz state
 * from other managers and acts for the player: it picks the genre with the highest attack power,
 * then answers the quiz right or wrong according to the flags. The menu counts as open while root
 * refers to a live component.
 */
using System;
using UnityEngine;

public class DebugManager : EL_Singleton<DebugManager>
{
	/// <summary>
	/// Master switch. FuncAutoNextStep returns at once when this is false, and the static IsOnDebug
	/// reports it.
	/// </summary>
	public bool isOnDebug = true;

	public bool isAutoPlaying;
	public bool isAutoIncorrectPlaying;
	public bool isAutoCorrect;
	public bool isAutoIncorrect;
	public bool isIgnoreCheatCheck;
	public bool isMemoryPrint;

	public bool m_isQuestWait;
	public bool m_isQuizTimeScaleTime;
	public bool m_treasureBoxTest;

	public bool isImmortal;
	public bool isTipsOff;

	public bool isDebugRightBrain;
	public bool isRightBrainMin;
	public bool isRightBrainMax;
	public bool isRightBrainSpan;
	public bool isRightBrainTimeLimit;

	public int rightBrainMin;
	public int rightBrainMax;
	public int rightBrainSpan;
	public int rightBrainTimeLimit;

	public bool isShowHpRate;
	public bool isMassiveRaid;
	public bool isMassiveRaidAvaterCount;
	public int massiveRaidAvaterCount = 10;
	public bool isMassiveRaidHelperAttack;
	public bool isDebugIgnoreRaidTimer;
	public bool isCheckRaidOtherEnemyMotion;
	public bool isFiveEnemy;

	public bool m_isPlayDemoBossEncount;
	// ボスレイドでの演出スキップ確認用
	public bool m_isDispBossEffect;

	public bool isForceBossOnly;
	public bool isIgnoreTitleNotify;

	// main assets

	[SerializeField]
	private UnityEngine.Object m_questMapModelObj;
	[SerializeField]
	private UnityEngine.Object m_dlEffectBundleObj;
	[SerializeField]
	private UnityEngine.Object m_dlCutsceneBundleObj;
	[SerializeField]
	private UnityEngine.Object m_raidBattleMapModelObj;
	[SerializeField]
	private UnityEngine.Object m_raidPortalMapModelObj;
	[SerializeField]
	private UnityEngine.GameObject m_raidCameraData;
	[SerializeField]
	private UnityEngine.Object[] m_enemyModelData;
	[SerializeField]
	private UnityEngine.Object[] m_enemyAnimationData;
	[SerializeField]
	private UnityEngine.Object m_raidAvatarModelData;
	[SerializeField]
	private UnityEngine.Object m_enemyEventText;

	[SerializeField]
	private UnityEngine.Object[] m_raidAIScript;

	[SerializeField]
	private AudioClip[] m_raidSEList;

	[SerializeField]
	private GameObject m_raidAreaBundleEffect;

	// ペットレイド
	[System.Serializable]
	public class PvnOlyDebug
	{
		public UnityEngine.Object worldBundle;
		public UnityEngine.Object openingBundle;
		public UnityEngine.Object dailyBundle;
		public UnityEngine.Object medalGetBundle;
	}
	[SerializeField]
	private PvnOlyDebug m_pvnOlyDebug = new PvnOlyDebug();

	// ギルガメLV投票イベント
	[System.Serializable]
	public class VoteEvDebug
	{
		public UnityEngine.Object mapBundle;
		public UnityEngine.Object resultBundle;
	}
	[System.Serializable]
	public class SupporterDebug
	{
		public UnityEngine.Object battleActionBundle;
	}

	[SerializeField]
	private VoteEvDebug m_voteEvDebug = new VoteEvDebug();

	[System.Serializable]
	public class DietrichDebug
	{
		public UnityEngine.Object openingBundle;
	}

	[System.Serializable]
	public class KonyDebug
	{
		public UnityEngine.Object unlockBundle;
	}

	[System.Serializable]
	public class MacrossResultDebug
	{
		public UnityEngine.Object resultBundle;
	}

	[SerializeField]
	private SupporterDebug m_sptDebug = new SupporterDebug();
	[SerializeField]
	private DietrichDebug m_dieEventDebug = new DietrichDebug();
	[SerializeField]
	private KonyDebug m_konyEventDebug = new KonyDebug();
	[SerializeField]
	private MacrossResultDebug m_macrossResultDebug = new MacrossResultDebug();

	[SerializeField]
	private bool m_forceGetMVP;

	[SerializeField]
	private float m_raidSpAtkStartFrame;

	[SerializeField]
	private bool m_isTimeOutExtention;

	[SerializeField]
	private bool m_isShowDummyAvatars;

	[SerializeField]
	private bool m_isAutoKillAll;

	[SerializeField]
	private bool m_isStgAutoAdv;

	[SerializeField]
	private int m_chargeTurnAdd;

	private bool m_isEnabledQTE;
	public float qteSuccessMin;
	public float qteSuccessMax;

	// AtkEffects
	[System.Serializable]
	public class AtkEffect
	{
		public string ATK_EFFECT_PATH = string.Empty;
		public string ATK_HIT_EFFECT_PATH = string.Empty;
	}

	[SerializeField]
	private AtkEffect m_AtkEffect = new AtkEffect();

	/// <summary>
	/// The DebugMenuTop component added by OpenDebugMenu. Unity's null check reports it as null
	/// again once that component is destroyed, which lets the menu be reopened.
	/// </summary>
	private DebugMenuBase root;

	public bool IsPlayDemoBossEncount
	{
		get
		{
			return m_isPlayDemoBossEncount;
		}
		set
		{
			m_isPlayDemoBossEncount = value;
		}
	}

	public bool IsDispBossEffect
	{
		get
		{
			return m_isDispBossEffect;
		}
		set
		{
			m_isDispBossEffect = value;
		}
	}

	private bool m_isShowCharaParam;
	public bool IsShowCharaParam
	{
		get
		{
			return m_isShowCharaParam;
		}
		set
		{
			m_isShowCharaParam = value;
		}
	}

	/// <summary>
	/// True for full auto-play or auto-correct. The two incorrect flags are not counted, so Update
	/// checks them separately.
	/// </summary>
	public bool IsAutoCorrectMode
	{
		get
		{
			return isAutoPlaying || isAutoCorrect;
		}
	}

	public bool IsDebugRaidAssetBreak
	{
		get;
		set;
	}

	public bool IsTimeOutExtention
	{
		get
		{
			return m_isTimeOutExtention;
		}
		set
		{
			m_isTimeOutExtention = value;
		}
	}

	public bool IsShowDummyAvatars
	{
		get
		{
			return m_isShowDummyAvatars;
		}
		set
		{
			m_isShowDummyAvatars = value;
		}
	}

	public bool IsAutoKillAll
	{
		get
		{
			return m_isAutoKillAll;
		}
		set
		{
			m_isAutoKillAll = value;
		}
	}

	public bool IsStgAutoAdv
	{
		get
		{
			return m_isStgAutoAdv;
		}
		set
		{
			m_isStgAutoAdv = value;
		}
	}

	public int ChargeTurnAdd
	{
		get
		{
			return m_chargeTurnAdd;
		}
		set
		{
			m_chargeTurnAdd = value;
		}
	}

	public bool IsEnabledQTE
	{
		get
		{
			return m_isEnabledQTE;
		}
		set
		{
			m_isEnabledQTE = value;
		}
	}

	public bool isUseFixCameraMode;
	public DebugManager.FixCamera fixCameraMode;
	public enum FixCamera
	{
		Left = 0,
		Right,
		Max
	}

	///////////////////
	// WIZ
	///////////////////
	[SerializeField]
	private bool m_isWizQuizShuffle;

	public bool IsWizQuizShuffle
	{
		get
		{
			return m_isWizQuizShuffle;
		}
		set
		{
			m_isWizQuizShuffle = value;
		}
	}

	///////////////////
	// Answer Time
	///////////////////
	[SerializeField]
	private float m_overwriteAnswerTime = -1;
	/// <summary>
	/// Stored value starts at -1. Only values above 0 count, through IsEnableOverWriteAnswerTime.
	/// </summary>
	public float OverWriteAnswerTime
	{
		get
		{
			return m_overwriteAnswerTime;
		}
		set
		{
			// Example: setting 30 stores 20, and setting -5 stores -1.
			m_overwriteAnswerTime = Mathf.Clamp(value, -1, 20);
		}
	}

	public bool IsEnableOverWriteAnswerTime
	{
		get
		{
			// Needs an auto-correct mode and a positive time, so a stored 0 or -1 gives false even
			// while auto-playing.
			return IsAutoCorrectMode && OverWriteAnswerTime > 0;
		}
	}

	///////////////////
	// Simulate Download Failed
	///////////////////
	public bool isSimulateDownloadFailed;
	// 超覚醒サポーター
	public bool isExAwakeSupporterDownloadFailed;

	// スキップ不可に変更
	private bool m_isDisableSkipAllTalk;
	public bool IsDisableSkipAllTalk
	{
		get
		{
			return m_isDisableSkipAllTalk;
		}
		set
		{
			m_isDisableSkipAllTalk = value;
		}
	}


	protected override void Initialize()
	{

	}

	public static bool IsOnDebug
	{
		get
		{
			// Checks the singleton for null first, so this is false rather than an error when no
			// DebugManager exists.
			return EL_Singleton<DebugManager>.I != null && EL_Singleton<DebugManager>.I.isOnDebug;
		}
	}

	public bool IsMenuOn()
	{
		return root != null;
	}

	/// <summary>
	/// Adds at most one DebugMenuTop. Calls made while one exists do nothing.
	/// </summary>
	public void OpenDebugMenu()
	{
		if (root == null)
		{
			root = gameObject.AddComponent<DebugMenuTop>();
		}
	}

	void Update()
	{
		// Runs every frame while any auto mode is on. FuncAutoNextStep decides for itself whether
		// the current state needs an action.
		if (IsAutoCorrectMode || isAutoIncorrectPlaying || isAutoIncorrect)
		{
			// クエストオートプレイ
			FuncAutoNextStep();
		}

		// Mouse button 2 is the middle button. It only opens the menu when none is open.
		if (root == null && Input.GetMouseButtonDown(2))
		{
			OpenDebugMenu();
		}

		ApplyParams();
	}

	private void ApplyParams()
	{
	}

	/// <summary>
	/// Shown while isMemoryPrint is on; DebugMenuSystem's "Memory Disp" toggle sets that flag.
	/// </summary>
	private void OnGUI()
	{
		// 時間計測
		if (isMemoryPrint)
		{
			// Heap bytes are divided by 1024*1024 with integer division, so whole megabytes are
			// shown; for example, 157,286,400 bytes shows as 150MB. systemMemorySize is already in
			// megabytes.
			GUILayout.Label(
				string.Format("{0}MB / {1}MB"
					, UnityEngine.Profiler.usedHeapSize / (1024 * 1024)
					, SystemInfo.systemMemorySize)
			);
			// Rate from the last frame alone: a deltaTime of 0.0167 shows 59.9 fps.
			GUILayout.Label((1.0f / Time.deltaTime).ToString("0.0") + " fps");
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////

	public void FuncAutoNextStep()
	{
		// Performs at most one auto-play action for the current scene and quiz state. It does
		// nothing unless debug is on and a GameManager exists.
		if (!isOnDebug)
		{
			return;
		}

		if (GameManager.GetInstance() == null)
		{
			return;
		}

		int i = 0;
		// Only the BATTLE scene triggers a call. The QUEST branches test the quest state but call
		// nothing, and the guild and title scenes are passed over.
		switch (GameManager.GetInstance().GetCurrentScene())
		{
			case GameManager.SceneState.QUEST:
				if (GameManager.GetInstance().IsTournament())
				{
					if (QuestManager.GetInstance().state == 10)
					{
					}
				}
				else
				{
					if (QuestManager.GetInstance().state == 4)
					{
						if (!IsAutoCorrectMode)
						{
							break;
						}
					}
				}
				break;
			case GameManager.SceneState.BATTLE:
				// Each quiz state maps to one action: choose a genre, answer the question, or play
				// the special quiz.
				switch (QuizManager.GetInstance().GetState())
				{
				case QuizManager.State.GenreSelect:
					// Waits while an NPC still has a turn action pending.
					if (NpcManager.GetInstance() != null
						&& NpcManager.GetInstance().HasNpcTurnAction())
					{
						break;
					}

					// A raid defender goes on only in single play or when it is the selector; a
					// non-defender always goes on.
					if (GameManager.GetInstance().IsDefender()
						// シングルプレイ
						&& !RaidManager.GetInstance().IsSinglePlay
						// セレクター
						&& !QuizManager.GetInstance().DebugIsRaidSelector())
					{
						break;
					}

					// Genre choice is automated only by the two full auto-play flags, not by
					// isAutoCorrect or isAutoIncorrect alone.
					if (!isAutoPlaying
						&& !isAutoIncorrectPlaying)
					{
						break;
					}

					// Same gate for two-player co-op: only single play, or the player who selects
					// the genre, continues.
					if (GameManager.GetInstance().IsCoop2P()
						// シングルプレイ
						&& !Coop2PManager.GetInstance().IsSinglePlay
						// セレクター
						&& !QuizManager.GetInstance().CheckSelectorMyself_Coop2P())
					{
						break;
					}

					// テストプレイ時の見栄え向上用
					int[] atkAttrs = new int[4];
					// Gets the attribute of each of the four offered genres, then the deck's
					// attack power against each attribute.
					for (i = 0; i < 4; ++i)
					{
						atkAttrs[i] = QuizManager.GetInstance().GetGenreAttr(i);
					}

					int[] pows = new int[4];
					for (i = 0; i < 4; ++i)
					{
						pows[i] = DeckManager.GetInstance().GetAttackPower(atkAttrs[i]);
					}
					// Keeps the first genre with the highest power, so ties go to the lower index.
					// Example: powers {120, 300, 300, 50} give index 1.
					int genreIndex = 0;
					int pow = pows[0];
					for (i = 1; i < 4; ++i)
					{
						if (pow < pows[i])
						{
							genreIndex = i;
							pow = pows[genreIndex];
						}
					}

					// 全ジャンルが0ダメージ時
					if (pow == 0)
					{
						// When all four powers are 0, a random genre is picked. Range(0, 4) yields
						// 0 to 3.
						genreIndex = UnityEngine.Random.Range(0, 4);
					}

					QuizManager.GetInstance().DecideGenre(genreIndex);
					break;
				case QuizManager.State.Quiz:
					// Either incorrect flag makes the question be answered wrong. Otherwise it is
					// answered correctly.
					if (isAutoIncorrectPlaying || isAutoIncorrect)
					{
						EL_Singleton<QuizManager>.GetInstance().InCorrect();
					}
					else
					{
						EL_Singleton<QuizManager>.GetInstance().Correct();
					}
					break;
				case QuizManager.State.SpQuiz:
					// The special quiz is played correctly unless isAutoIncorrectPlaying is set.
					// isAutoIncorrect alone does not change it here.
					EL_Singleton<QuizManager>.GetInstance().Debug_AutoPlaySpQuiz(!isAutoIncorrectPlaying);
					break;
				}
				break;
			case GameManager.SceneState.GUILD_MAIN:
				break;
			case GameManager.SceneState.TITLE_MAIN:
				break;
		}
	}

	/// <summary>
	/// Calls ChangeAttr(_attr, 0f) on the enemy in slot _enemyNo. It acts only when the quiz, enemy
	/// and game managers exist and that slot is non-null.
	/// </summary>
	public void DebugChangeAttr(int _attr, int _enemyNo)
	{
		if (EL_Singleton<QuizManager>.GetInstance() != null
			&& EL_Singleton<EnemyManager>.GetInstance() != null
			&& EL_Singleton<GameManager>.GetInstance() != null
			&& EL_Singleton<EnemyManager>.GetInstance().enemys[_enemyNo] != null)
		{
			EL_Singleton<EnemyManager>.GetInstance().enemys[_enemyNo].ChangeAttr(_attr, 0f);
		}
	}

	private string[] m_fldTexturePathList;

	private string[] m_btlTexturePathList;
}
