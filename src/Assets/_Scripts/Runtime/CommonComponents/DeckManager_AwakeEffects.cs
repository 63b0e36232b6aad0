/*
 * Runs the awake-skill presentation for a battle deck in three phases: legend mode, battle-start
 * awakes and death awakes. SetupLegendMode, SetupBattleStartAwake and SetupDeathAwake each store a
 * completion callback. Each one calls that callback at once if m_effectState is not None.
 * Otherwise it gathers qualifying skills into dictionaries keyed by SkillData and either sets a
 * state for other code to act on or calls the callback. Screen dimming uses one shared fader
 * sprite, m_effectFader, whose iTween fades chain through oncomplete callbacks named as strings on
 * this object. Effect spawners load a bundle through BattleSkillManager, instantiate named
 * children and stagger follow-up spawns with delayed coroutines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class DeckManager : EL_Singleton<DeckManager>
{
	/// <summary>
	/// The end action is stored before the busy check so CallLegendEffectEndAction can fire it on
	/// every path, including rejection. Returns true only when the legend fade actually starts.
	/// </summary>
	public bool SetupLegendMode(Action end = null)
	{
		this.m_legendEffectEndAction = end;
		// Another effect phase is already running, so this one is refused: the caller gets false
		// and its end action right away.
		if (this.m_effectState != DeckManager.EffectState.None)
		{
			this.CallLegendEffectEndAction();
			return false;
		}
		this.m_effectState = DeckManager.EffectState.None;
		this.m_isEnableInvokeEffect = false;
		// This call also clears and rebuilds the candidate and skill collections used by the later
		// legend steps.
		bool flag = this.IsAnyoneBecomeLegendMode();
		if (flag)
		{
			this.m_effectState = DeckManager.EffectState.InvokeLegendMode;
			this.m_effectGeneralValue = 0.1f;
		}
		// True exactly when at least one candidate card was found. With no candidates the state
		// stays None.
		this.m_isEnableInvokeEffect = (this.m_effectState == DeckManager.EffectState.InvokeLegendMode);
		if (this.m_isEnableInvokeEffect)
		{
			// On this path the end action is not called here; the fade chain continues through
			// OnCompleteHalfFadeOut.
			this.InvokeLegendFadeEffect();
		}
		else
		{
			this.CallLegendEffectEndAction();
		}
		return this.m_isEnableInvokeEffect;
	}

	/// <summary>
	/// Clears all five legend collections, including the additional ones that
	/// SetupAwakeLegendEffect fills for LegendDeathWarrant. Then it rescans m_cards. A card counts
	/// as a candidate only if it is alive and its param asks for the effect.
	/// </summary>
	public bool IsAnyoneBecomeLegendMode()
	{
		this.m_candidateLegendModeCardList.Clear();
		this.m_legendEffectSkillDataDic.Clear();
		this.m_legendEffectSkillDataList.Clear();
		this.m_legendEffectAdditionalSkillDataDic.Clear();
		this.m_legendEffectAdditionalSkillDataList.Clear();
		foreach (Card card in this.m_cards)
		{
			if (card.IsDead() || !card.param.IsNeedInvokeAdSSEffect)
			{
				// The request flag is reset on both branches, so each card's request is consumed
				// by a single scan whether or not it qualifies.
				card.param.ResetAdSSInvokeEffectFlag();
			}
			else
			{
				this.m_candidateLegendModeCardList.Add(card);
				List<SkillData> legendBuffAwakeSkills = card.GetLegendBuffAwakeSkills();
				if (legendBuffAwakeSkills.Count > 0)
				{
					foreach (SkillData skillData in legendBuffAwakeSkills)
					{
						// Dictionary.Add throws if the same SkillData instance is returned twice,
						// whether by one card or by two.
						this.m_legendEffectSkillDataDic.Add(skillData, card);
						this.m_legendEffectSkillDataList.Add(skillData);
					}
				}
				card.param.ResetAdSSInvokeEffectFlag();
			}
		}
		// A live flagged card makes this true even when it has no legend buff awake skills, so the
		// fade can run with an empty skill list.
		return this.m_candidateLegendModeCardList.Count > 0;
	}

	/// <summary>
	/// Returns the fader sprite reset to transparent black and placed under the battle UI. The
	/// existing fader object is reused unless isRecreate is true.
	/// </summary>
	private exSprite CreateFadeEffect(bool isRecreate = false, bool letITweenComplete = false)
	{
		exSprite exSprite = null;
		if (this.m_effectFader != null)
		{
			if (letITweenComplete)
			{
				// Runs any iTween on the old fader to its end before the reference may be dropped.
				iTween.Complete(this.m_effectFader);
			}
			if (isRecreate)
			{
				// Only the reference is cleared here, so the next block instantiates a new fader
				// prefab.
				this.m_effectFader = null;
			}
		}
		if (this.m_effectFader == null)
		{
			this.m_effectFader = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_SS_InvokeLegendEffectFilter")) as GameObject);
		}
		exSprite = this.m_effectFader.GetComponent<exSprite>();
		// Alpha 0 makes every fade that follows start from a fully clear screen.
		exSprite.color = new Color(0f, 0f, 0f, 0f);
		exSprite.renderer.enabled = true;
		Transform transform = this.m_effectFader.transform;
		transform.parent = EL_Singleton<GameManager>.I.battleUI.transform;
		transform.localRotation = Quaternion.identity;
		// Local z of 400 under the battle UI, with rotation reset so the filter faces the camera
		// the same way each time.
		transform.localPosition = Vector3.forward * 400f;
		return exSprite;
	}

	/// <summary>
	/// First step of the legend fade chain: alpha goes from 0 to 0.8 in 0.2 seconds, then iTween
	/// calls OnCompleteHalfFadeOut on this object by name. Renaming that method breaks the chain
	/// without a compile error.
	/// </summary>
	public void InvokeLegendFadeEffect()
	{
		exSprite sprite = this.CreateFadeEffect(false, false);
		iTween.FadeTo(sprite.gameObject, iTween.Hash(new object[]
		{
			"delay",
			0f,
			"alpha",
			0.8f,
			"time",
			0.2f,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"OnCompleteHalfFadeOut",
			"absoluteapply",
			true,
			"absolutecomplete",
			true
		}));
	}

	/// <summary>
	/// Plays the evolution sound only if the state is still InvokeLegendMode. It then runs a
	/// further one-second fade targeting 0.8, which holds the dim level.
	/// </summary>
	private void OnCompleteHalfFadeOut()
	{
		exSprite component = this.m_effectFader.GetComponent<exSprite>();
		if (this.m_effectState == DeckManager.EffectState.InvokeLegendMode)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Evolution, 6, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		}
		iTween.FadeTo(component.gameObject, iTween.Hash(new object[]
		{
			"alpha",
			0.8f,
			"time",
			1f,
			"absoluteapply",
			true
		}));
	}

	/// <summary>
	/// Lightens the fader to 0.4 alpha over a time that grows with the number of legend skills. For
	/// example, three skills give 1 + 1×3 = 4 seconds. Does nothing if the fader is gone.
	/// </summary>
	private void ToMoreFade()
	{
		if (this.m_effectFader == null)
		{
			return;
		}
		exSprite component = this.m_effectFader.GetComponent<exSprite>();
		iTween.FadeTo(component.gameObject, iTween.Hash(new object[]
		{
			"alpha",
			0.4f,
			"time",
			1f + 1f * (float)this.m_legendEffectSkillDataList.Count,
			"absoluteapply",
			true
		}));
	}

	/// <summary>
	/// m_isCompleteFadeOut stays false while the fade back to clear runs. It becomes true either
	/// here, when there is no fader, or in OnCompleteHalfFadeIn.
	/// </summary>
	private void OnCompleteKeepHalfFade()
	{
		if (this.m_effectFader == null)
		{
			this.m_isCompleteFadeOut = true;
			return;
		}
		exSprite component = this.m_effectFader.GetComponent<exSprite>();
		this.m_isCompleteFadeOut = false;
		// Fades to alpha 0 in 0.5 seconds, then OnCompleteHalfFadeIn destroys the fader.
		iTween.FadeTo(component.gameObject, iTween.Hash(new object[]
		{
			"alpha",
			0f,
			"time",
			0.5f,
			"absolutecomplete",
			true,
			"oncompletetarget",
			base.gameObject,
			"oncomplete",
			"OnCompleteHalfFadeIn",
			"absoluteapply",
			true
		}));
	}

	/// <summary>
	/// End of the fade chain: the fader object is destroyed and the completion flag is raised.
	/// </summary>
	private void OnCompleteHalfFadeIn()
	{
		if (this.m_effectFader == null)
		{
			return;
		}
		Utils.SafeDestroy(ref this.m_effectFader);
		this.m_isCompleteFadeOut = true;
	}

	/// <summary>
	/// Handles only LegendSpiritRefuge, which gets its evasion setup and no visual. Every other
	/// type is ignored.
	/// </summary>
	public void SetupAwakeLegendEffectWithOutExpression(SkillData awake, Card card)
	{
		SkillData.AwakeType type = (SkillData.AwakeType)awake.type;
		if (type != SkillData.AwakeType.LegendSpiritRefuge)
		{
			return;
		}
		this.SetupEvasionByAwake(awake, card);
	}

	/// <summary>
	/// Applies the gameplay setup for a legend awake type, then plays its visual through
	/// CreateLegendSkillEffect. The school emblem, dragon mode, music and LegendHpReduseAttackUp
	/// types get only the visual. Types not listed return before any effect is created.
	/// </summary>
	public void SetupAwakeLegendEffect(SkillData awake, Card card)
	{
		SkillData.AwakeType type = (SkillData.AwakeType)awake.type;
		switch (type)
		{
		case SkillData.AwakeType.LegendGringlard:
		case SkillData.AwakeType.LegendAcacia:
		case SkillData.AwakeType.LegendIgunima:
		case SkillData.AwakeType.LegendEclair:
		case SkillData.AwakeType.LegendDragonMode:
		case SkillData.AwakeType.LegendMusicRecoverHpAfterBattle:
			break;
		case SkillData.AwakeType.LegendAtkUpRecoverDamageBlock:
			this.SetupRecoverByAwake(awake);
			this.SetupDamageBlockByAwake(awake);
			break;
		case SkillData.AwakeType.LegendAtkUpPassiveDmgUpDmgBlck:
			this.SetupDamageBlockByAwake(awake);
			break;
		case SkillData.AwakeType.LegendDeathWarrant:
			// A death warrant is queued for the second stage (SetupAwakeLegendEffectAdditional)
			// only when its first setup reports success. A repeat of the same SkillData before the
			// next IsAnyoneBecomeLegendMode clear would make Add throw.
			if (this.SetupDeathWarrantByAwake(awake, card))
			{
				this.m_isNeedAdditionalEffect = true;
				this.m_legendEffectAdditionalSkillDataList.Add(awake);
				this.m_legendEffectAdditionalSkillDataDic.Add(awake, card);
			}
			break;
		case SkillData.AwakeType.LegendAttackUpRecover:
			this.SetupRecoverByAwake(awake);
			break;
		case SkillData.AwakeType.LegendDamageBlock:
			this.SetupDamageBlockByAwake(awake);
			break;
		case SkillData.AwakeType.LegendHpReduseAttackUp:
			break;
		case SkillData.AwakeType.LegendDelay:
			this.SetupDelayByAwake(awake);
			break;
		case SkillData.AwakeType.LegendCriticalUp:
			this.SetupCriticalUpByAwake(awake, card);
			break;
		// Unknown types leave without a visual.
		default:
			return;
		}
		this.CreateLegendSkillEffect((SkillData.AwakeType)awake.type, card);
	}

	/// <summary>
	/// LegendDeathWarrant is the only type with a second stage. Others return.
	/// </summary>
	public void SetupAwakeLegendEffectAdditional(SkillData awake, Card card)
	{
		SkillData.AwakeType type = (SkillData.AwakeType)awake.type;
		if (type != SkillData.AwakeType.LegendDeathWarrant)
		{
			return;
		}
		this.SetupDeathWarrantByAwakeAdditional(awake, card);
	}

	/// <summary>
	/// Maps an awake type to a bundle asset name and the spawner that presents it. Types from the
	/// second group are handled in the inner switch, and any type in neither group produces
	/// nothing. The two Dual eye types and the Gae eye type keep the cut-in's own transform. The
	/// single-buff eye types get the fixed position and scale.
	/// </summary>
	private void CreateLegendSkillEffect(SkillData.AwakeType type, Card parent)
	{
		string effectAssetName = string.Empty;
		switch (type)
		{
		case SkillData.AwakeType.LegendGringlard:
			effectAssetName = "EF_SchoolEmblem_Gringlard_9bfc360srn";
			// Gringlard waits 0.4 seconds before the per-card face effects; the other schools wait
			// 0.2.
			this.CreateSchoolEmblemEffect(parent, effectAssetName, 0.4f);
			break;
		case SkillData.AwakeType.LegendAcacia:
			effectAssetName = "EF_SchoolEmblem_Acacia_wdnbq8as6a";
			this.CreateSchoolEmblemEffect(parent, effectAssetName, 0.2f);
			break;
		case SkillData.AwakeType.LegendIgunima:
			effectAssetName = "EF_SchoolEmblem_Igunima_ea0Ibg87kb";
			this.CreateSchoolEmblemEffect(parent, effectAssetName, 0.2f);
			break;
		case SkillData.AwakeType.LegendEclair:
			effectAssetName = "EF_SchoolEmblem_Eclair_dza4nz1qam";
			this.CreateSchoolEmblemEffect(parent, effectAssetName, 0.2f);
			break;
		case SkillData.AwakeType.LegendDragonMode:
			effectAssetName = "EF_ChangeMode_DragonBoost_loxmyjruux";
			this.CreateDragonModeEffect(parent, effectAssetName, 0.7f);
			break;
		case SkillData.AwakeType.LegendMusicRecoverHpAfterBattle:
			effectAssetName = "EF_MusicHznMk_4d7v3lx2an";
			this.CreateMusicRecoverHpAfterBattleEffect(effectAssetName, 0.7f);
			break;
		case SkillData.AwakeType.LegendAtkUpRecoverDamageBlock:
			effectAssetName = "EF_DominationEyes_Dual_c2u92wdk";
			this.CreateCommonEyeEffect(parent, effectAssetName, false);
			break;
		case SkillData.AwakeType.LegendAtkUpPassiveDmgUpDmgBlck:
			effectAssetName = "EF_DominationEyes_Dual_c2u92wdk";
			this.CreateCommonEyeEffect(parent, effectAssetName, false);
			break;
		case SkillData.AwakeType.LegendDeathWarrant:
			effectAssetName = "EF_DominationEyes_Gae_xcnbduyy";
			this.CreateCommonEyeEffect(parent, effectAssetName, false);
			break;
		default:
			switch (type)
			{
			case SkillData.AwakeType.LegendAttackUpRecover:
				effectAssetName = "EF_DominationEyes_AtkUp_Heal_ui50gmykaj";
				this.CreateCommonEyeEffect(parent, effectAssetName, true);
				break;
			case SkillData.AwakeType.LegendDamageBlock:
				effectAssetName = "EF_DominationEyes_DamageBlock_7j9etd0b2k";
				this.CreateCommonEyeEffect(parent, effectAssetName, true);
				break;
			case SkillData.AwakeType.LegendDelay:
				effectAssetName = "EF_DominationEyes_Delay_2ez3bj3abo";
				this.CreateCommonEyeEffect(parent, effectAssetName, true);
				break;
			case SkillData.AwakeType.LegendHpReduseAttackUp:
				effectAssetName = "EF_DominationEyes_HpReduse_ry9d3g79qm";
				this.CreateCommonEyeEffect(parent, effectAssetName, true);
				break;
			case SkillData.AwakeType.LegendCriticalUp:
				effectAssetName = "EF_Excalibur_CriticalUp_ixw5y426";
				this.CreateExcaliburEffect(parent, effectAssetName);
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Spawns the bundle's "Root" object under this manager and destroys it when its
	/// AnimationBundleController finishes playing.
	/// </summary>
	private void CreateExcaliburEffect(Card parent, string effectAssetName)
	{
		BattleSkillManager instance = EL_Singleton<BattleSkillManager>.GetInstance();
		// Each spawner clears and rebuilds the BattleSkillManager resource list before
		// SearchAndInstantiate, so the lookups by child name search this effect's bundle.
		instance.ClearBundleResourceList();
		instance.MakeBundleResourceList(effectAssetName, false);
		GameObject swordEffect = instance.SearchAndInstantiate("Root");
		if (swordEffect != null)
		{
			Transform transform = swordEffect.transform;
			transform.parent = base.gameObject.transform;
			AnimationBundleController animationBundleController = swordEffect.AddComponent<AnimationBundleController>();
			animationBundleController.Play(delegate
			{
				Utils.SafeDestroy(ref swordEffect);
			});
		}
	}

	/// <summary>
	/// Places the eye cut-in under this manager and removes it after 1.6 seconds. It also puts a
	/// face buff effect on the triggering card, 10 units in front of it, with no timed removal
	/// here.
	/// </summary>
	private void CreateCommonEyeEffect(Card parent, string effectAssetName, bool isNeedAdjustPos = true)
	{
		BattleSkillManager instance = EL_Singleton<BattleSkillManager>.GetInstance();
		instance.ClearBundleResourceList();
		instance.MakeBundleResourceList(effectAssetName, false);
		GameObject gameObject = instance.SearchAndInstantiate("EF_3D_Legend_Eye_Cutin");
		if (gameObject != null)
		{
			if (isNeedAdjustPos)
			{
				Transform transform = gameObject.transform;
				transform.parent = base.gameObject.transform;
				// With adjustment, the cut-in is scaled 60×60 with zero depth scale and raised to
				// y 310, z -50 relative to the manager.
				transform.localScale = new Vector3(60f, 60f, 0f);
				transform.localPosition = new Vector3(0f, 310f, -50f);
			}
			else
			{
				Transform transform2 = gameObject.transform;
				transform2.parent = base.gameObject.transform;
			}
			UnityEngine.Object.Destroy(gameObject, 1.6f);
		}
		GameObject gameObject2 = instance.SearchAndInstantiate("EF_2D_Legend_Buff_Face_Act");
		if (gameObject2 != null)
		{
			gameObject2.transform.parent = parent.gameObject.transform;
			gameObject2.transform.localPosition = new Vector3(0f, 0f, -10f);
		}
	}

	/// <summary>
	/// Shows the emblem cut-in at once. After the delay, it attaches a face buff effect to every
	/// card that has a param and is alive at that moment, not only the triggering card.
	/// </summary>
	private void CreateSchoolEmblemEffect(Card parent, string effectAssetName, float delay)
	{
		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		battleSkillMgr.ClearBundleResourceList();
		battleSkillMgr.MakeBundleResourceList(effectAssetName, false);
		battleSkillMgr.SearchAndInstantiate("EF_3D_SchoolEmblem_Cutin");
		base.StartCoroutine(Utils.DelayMethod(delay, delegate
		{
			foreach (Card card in this.m_cards)
			{
				if (card.param != null)
				{
					if (!card.IsDead())
					{
						GameObject gameObject = battleSkillMgr.SearchAndInstantiate("EF_2D_SchoolEmblem_Buff_Face_Act");
						if (gameObject != null)
						{
							gameObject.transform.parent = card.gameObject.transform;
							gameObject.transform.localPosition = new Vector3(0f, 0f, -10f);
						}
					}
				}
			}
		}));
	}

	/// <summary>
	/// Timeline for the parent card only: the cut-in appears at once. At the delay, a trail moves
	/// to 100 units in front of the card over 0.5 seconds. 0.5 seconds later the face effect is
	/// attached. With a delay of 0.7 it lands at 1.2 seconds.
	/// </summary>
	private void CreateDragonModeEffect(Card parent, string effectAssetName, float delay)
	{
		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		battleSkillMgr.ClearBundleResourceList();
		battleSkillMgr.MakeBundleResourceList(effectAssetName, false);
		battleSkillMgr.SearchAndInstantiate("EF_ChangeMode_DragonBoost_Cutin");
		base.StartCoroutine(Utils.DelayMethod(delay, () => {
			if (parent.param != null)
			{
				if (!parent.IsDead())
				{
					GameObject gameObject = battleSkillMgr.SearchAndInstantiate("EF_ChangeMode_DragonBoost_Face_Trail");
					if (gameObject != null)
					{
						Vector3 a = parent.transform.position + new Vector3(0f, 0f, -100f);
						iTween.MoveTo(gameObject, iTween.Hash(new object[]
						{
							"position",
							a,
							"time",
							0.5f,
							"easetype",
							iTween.EaseType.easeInQuad,
							"absoluteapply",
							true
						}));
					}
					// This second delay starts even when the trail failed to instantiate, so the
					// face effect can still appear.
					base.StartCoroutine(Utils.DelayMethod(0.5f, delegate
					{
						GameObject gameObject2 = battleSkillMgr.SearchAndInstantiate("EF_ChangeMode_DragonBoost_Face_Act");
						if (gameObject2 != null)
						{
							gameObject2.transform.parent = parent.gameObject.transform;
							gameObject2.transform.localPosition = new Vector3(0f, 0f, -10f);
						}
					}));
				}
			}
		}));
	}

	/// <summary>
	/// Same trail-then-face timeline as the dragon mode effect, but applied to every card
	/// GetAliveCards returns once the delay ends.
	/// </summary>
	private void CreateMusicRecoverHpAfterBattleEffect(string effectAssetName, float delay)
	{
		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		battleSkillMgr.ClearBundleResourceList();
		battleSkillMgr.MakeBundleResourceList(effectAssetName, false);
		battleSkillMgr.SearchAndInstantiate("EF_MusicHznMk_None_Cutin");
		base.StartCoroutine(Utils.DelayMethod(delay, delegate
		{
			List<Card> aliveCards = this.GetAliveCards();
			if (aliveCards != null)
			{
				for (int i = 0; i < aliveCards.Count; i++)
				{
					Card card = aliveCards[i];
					if (card.param != null)
					{
						GameObject gameObject = battleSkillMgr.SearchAndInstantiate("EF_MusicHznMk_Face_Trail");
						if (gameObject != null)
						{
							Vector3 a = card.transform.position + new Vector3(0f, 0f, -100f);
							iTween.MoveTo(gameObject, iTween.Hash(new object[]
							{
								"position",
								a,
								"time",
								0.5f,
								"easetype",
								iTween.EaseType.easeInQuad
							}));
						}
						// card is declared inside the loop, so each delayed callback attaches its
						// effect to its own card.
						base.StartCoroutine(Utils.DelayMethod(0.5f, delegate
						{
							GameObject gameObject2 = battleSkillMgr.SearchAndInstantiate("EF_MusicHznMk_Face_Act");
							if (gameObject2 != null)
							{
								gameObject2.transform.parent = card.gameObject.transform;
								gameObject2.transform.localPosition = new Vector3(0f, 0f, -10f);
							}
						}));
					}
				}
			}
		}));
	}

	/// <summary>
	/// Collects battle-start awake skills per card and, if any exist, enters InvokeBattleStartAwake
	/// without calling end. With none, end is called at once. If another phase is active, end is
	/// called and nothing is collected.
	/// </summary>
	public void SetupBattleStartAwake(Action end)
	{
		this.m_battleStartAwakeEndAction = end;
		if (this.m_effectState != DeckManager.EffectState.None)
		{
			if (this.m_battleStartAwakeEndAction != null)
			{
				this.m_battleStartAwakeEndAction();
			}
			return;
		}
		this.m_effectState = DeckManager.EffectState.None;
		this.m_battleStartAwakeSkillDataDic.Clear();
		PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
		// The rarely-legend count-up request is cleared before the scan. The check after the loop
		// increments the count only if a request was raised again in between.
		instance.RequestRarelyLegendModeAwakeCountUp(false);
		this.SetCalcRarelyLegendModeAwakeFlag(false);
		foreach (Card card in this.m_cards)
		{
			List<SkillData> battleStartAwakeSkills = card.GetBattleStartAwakeSkills();
			if (battleStartAwakeSkills.Count > 0)
			{
				foreach (SkillData skillData in battleStartAwakeSkills)
				{
					bool flag = true;
					// For types 68 and 70, only the first skill of that type is kept, following
					// m_cards order. Other types may appear several times. The key list is rebuilt
					// for each skill.
					List<SkillData> list = this.m_battleStartAwakeSkillDataDic.Keys.ToList<SkillData>();
					if (list != null)
					{
						for (int i = 0; i < list.Count; i++)
						{
							if (this.InvalidOverlapBattleStartEffect(skillData.type) && skillData.type == list[i].type)
							{
								flag = false;
								break;
							}
						}
					}
					if (flag)
					{
						this.m_battleStartAwakeSkillDataDic.Add(skillData, card);
					}
				}
			}
		}
		// The count is increased only when no type 68 skill was collected, and the request is
		// cleared again so it is used once.
		if (!this.IsContainBattleStartAwakeSkill(68))
		{
			if (instance.IsRequestRarelyLegendModeAwakeCountUp())
			{
				instance.AddRarelyLegendModeAwakeCount();
				instance.RequestRarelyLegendModeAwakeCountUp(false);
			}
		}
		if (this.m_battleStartAwakeSkillDataDic.Count > 0)
		{
			// This flag is set true when the phase begins, along with the state.
			this.m_isFinishedBattleStartAwakeEffect = true;
			this.m_effectState = DeckManager.EffectState.InvokeBattleStartAwake;
		}
		else if (this.m_battleStartAwakeEndAction != null)
		{
			this.m_battleStartAwakeEndAction();
		}
	}

	/// <summary>
	/// True for types 68 and 70, the types allowed only once per battle-start collection.
	/// </summary>
	private bool InvalidOverlapBattleStartEffect(int awakeType)
	{
		bool result = false;
		int num = awakeType;
		if (num == 68 || num == 70)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Linear scan of the collected keys for a matching type. Returns false when the dictionary is
	/// null or empty.
	/// </summary>
	private bool IsContainBattleStartAwakeSkill(int awakeType)
	{
		if (this.m_battleStartAwakeSkillDataDic == null)
		{
			return false;
		}
		bool result = false;
		List<SkillData> list = this.m_battleStartAwakeSkillDataDic.Keys.ToList<SkillData>();
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].type == awakeType)
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Type 68 plays the rarely-legend effect and type 70 plays the gate defenders effect. A null
	/// skill or any other type returns without calling onEnd.
	/// </summary>
	private void CreateBattleStartAwakeSkillEffect(SkillData skilldata, Card card, Action onEnd)
	{
		if (skilldata == null)
		{
			return;
		}
		string effectAssetName = string.Empty;
		int type = skilldata.type;
		if (type != 68)
		{
			if (type == 70)
			{
				effectAssetName = "EF_GateDefenders_0g4hpw5e";
				this.CreateGateDefendersBattleStartEffect(skilldata, effectAssetName, onEnd);
			}
		}
		else
		{
			effectAssetName = "EF_rarelyLegendMode_ng8p0kx3";
			this.CreateRarelyLegendModeEffect(effectAssetName, onEnd);
		}
	}

	/// <summary>
	/// Timeline: "Act" spawns at once. At 0.7 seconds, trails fly to each live card. At 1.2
	/// seconds, "Haste" is attached to each of those cards. At 1.5 seconds, every live card gets SS
	/// turns and then onEnd fires.
	/// </summary>
	private void CreateRarelyLegendModeEffect(string effectAssetName, Action onEnd)
	{
		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		battleSkillMgr.ClearBundleResourceList();
		battleSkillMgr.MakeBundleResourceList(effectAssetName, false);
		battleSkillMgr.SearchAndInstantiate("Act");
		base.StartCoroutine(Utils.DelayMethod(0.7f, () => {
			List<Card> aliveCards = this.GetAliveCards();
			if (aliveCards != null)
			{
				for (int i = 0; i < aliveCards.Count; i++)
				{
					Card card = aliveCards[i];
					if (card.param != null)
					{
						GameObject gameObject = battleSkillMgr.SearchAndInstantiate("Trail");
						if (gameObject != null)
						{
							Vector3 a = card.transform.position + new Vector3(0f, 0f, -100f);
							iTween.MoveTo(gameObject, iTween.Hash(new object[]
							{
								"position",
								a,
								"time",
								0.5f,
								"easetype",
								iTween.EaseType.easeInQuad
							}));
						}
						base.StartCoroutine(Utils.DelayMethod(0.5f, delegate
						{
							GameObject gameObject2 = battleSkillMgr.SearchAndInstantiate("Haste");
							if (gameObject2 != null)
							{
								gameObject2.transform.parent = card.gameObject.transform;
								gameObject2.transform.localPosition = new Vector3(0f, 0f, -10f);
							}
						}));
					}
				}
			}
		}));
		// Both coroutines start at the call, so the 1.5-second step is timed from the start and
		// not after the 0.7-second step.
		base.StartCoroutine(Utils.DelayMethod(1.5f, delegate
		{
			List<Card> aliveCards = this.GetAliveCards();
			if (aliveCards != null)
			{
				for (int i = 0; i < aliveCards.Count; i++)
				{
					Card card = aliveCards[i];
					if (card.param != null)
					{
						// Adds the amount GetNeedTurnForMaxSSTurn reports for this card, then
						// refreshes its special skill effect.
						card.AddSSTurn(card.GetNeedTurnForMaxSSTurn(), true);
						card.SetSpecialSkillEffect();
					}
				}
			}
			if (onEnd != null)
			{
				onEnd();
			}
		}));
	}

	/// <summary>
	/// Unlike CreateBattleStartAwakeSkillEffect, a null skill here still calls onEnd. Timeline: the
	/// fader dims to 0.8 in 0.2 seconds and "Act" spawns. Trails fly at 0.7 seconds. The fader
	/// clears from 1.3 to 1.5 seconds and then calls OnCompleteFadeGateDefenders. The party
	/// power-up and onEnd happen at 1.6 seconds.
	/// </summary>
	private void CreateGateDefendersBattleStartEffect(SkillData data, string effectAssetName, Action onEnd)
	{
		if (data == null)
		{
			if (onEnd != null)
			{
				onEnd();
			}
			return;
		}
		exSprite sprite = this.CreateFadeEffect(false, false);
		iTween.FadeTo(sprite.gameObject, iTween.Hash(new object[]
		{
			"alpha",
			0.8f,
			"time",
			0.2f,
			"absoluteapply",
			true,
			"absolutecomplete",
			true
		}));
		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		battleSkillMgr.ClearBundleResourceList();
		battleSkillMgr.MakeBundleResourceList(effectAssetName, false);
		battleSkillMgr.SearchAndInstantiate("Act");
		base.StartCoroutine(Utils.DelayMethod(0.7f, () => {
			List<Card> aliveCards = this.GetAliveCards();
			if (aliveCards != null)
			{
				for (int i = 0; i < aliveCards.Count; i++)
				{
					Card card = aliveCards[i];
					if (card.param != null)
					{
						GameObject gameObject = battleSkillMgr.SearchAndInstantiate("Trail");
						if (gameObject != null)
						{
							Vector3 a = card.transform.position + new Vector3(0f, 0f, -100f);
							iTween.MoveTo(gameObject, iTween.Hash(new object[]
							{
								"position",
								a,
								"time",
								0.5f,
								"easetype",
								iTween.EaseType.easeInQuad
							}));
						}
					}
				}
			}
		}));
		base.StartCoroutine(Utils.DelayMethod(1.3f, delegate
		{
			iTween.FadeTo(sprite.gameObject, iTween.Hash(new object[]
			{
				"alpha",
				0f,
				"time",
				0.2f,
				"oncompletetarget",
				base.gameObject,
				"oncomplete",
				"OnCompleteFadeGateDefenders",
				"absoluteapply",
				true,
				"absolutecomplete",
				true
			}));
		}));
		base.StartCoroutine(Utils.DelayMethod(1.6f, delegate
		{
			// The skill's param and param2 and the quiz manager's raid HP maximum are passed
			// through with the fixed arguments as they stand.
			this.SetupSpecialPowerUpParty(65535, 2, data.param, data.param2, EL_Singleton<QuizManager>.I.GetRaidPowerUpHpMaxValue(), -1, true, false);
			if (onEnd != null)
			{
				onEnd();
			}
		}));
	}

	/// <summary>
	/// Resets the phase state to None without condition. It then rebuilds the map from each
	/// death-awake skill to its owner's card id, so later checks can find the card again through
	/// GetCardByID. Cards without a param are skipped.
	/// </summary>
	public void InitDeathAwake()
	{
		this.m_effectState = DeckManager.EffectState.None;
		this.m_deathAwakeSkillDataDic.Clear();
		foreach (Card card in this.m_cards)
		{
			List<SkillData> deathAwakeSkills = card.GetDeathAwakeSkills();
			if (!(card.param == null))
			{
				if (deathAwakeSkills.Count > 0)
				{
					foreach (SkillData skillData in deathAwakeSkills)
					{
						// Add throws if one SkillData instance is registered twice.
						this.m_deathAwakeSkillDataDic.Add(skillData, card.param.id);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true and enters InvokeDeathAwake when at least one registered skill's owner is now
	/// dead. Otherwise end is called at once, and also when another phase is active.
	/// </summary>
	public bool SetupDeathAwake(Action end)
	{
		bool result = false;
		this.m_deathAwakeEndAction = end;
		if (this.m_effectState != DeckManager.EffectState.None)
		{
			if (this.m_deathAwakeEndAction != null)
			{
				this.m_deathAwakeEndAction();
			}
			return result;
		}
		if (this.IsInvokeDeathAwake())
		{
			this.m_isFinishedDeathAwakeEffect = true;
			this.m_effectState = DeckManager.EffectState.InvokeDeathAwake;
			result = true;
		}
		else if (this.m_deathAwakeEndAction != null)
		{
			this.m_deathAwakeEndAction();
		}
		return result;
	}

	private bool IsInvokeDeathAwake()
	{
		bool result = false;
		Dictionary<SkillData, long> invokeDeathAwake = this.GetInvokeDeathAwake();
		if (invokeDeathAwake.Count > 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// True if any currently invokable death awake is a resurrection type (70). The loop checks
	/// every entry without stopping at the first match.
	/// </summary>
	public bool IsInvokeResurrectionDeathAwake()
	{
		bool result = false;
		Dictionary<SkillData, long> invokeDeathAwake = this.GetInvokeDeathAwake();
		List<SkillData> list = invokeDeathAwake.Keys.ToList<SkillData>();
		for (int i = 0; i < list.Count; i++)
		{
			if (this.IsResurrectionDeathAwake(list[i].type))
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns a new dictionary on each call, holding only entries whose card is found, has a param
	/// and is dead. Entries whose card id no longer resolves are skipped.
	/// </summary>
	private Dictionary<SkillData, long> GetInvokeDeathAwake()
	{
		Dictionary<SkillData, long> dictionary = new Dictionary<SkillData, long>();
		if (this.m_deathAwakeSkillDataDic == null)
		{
			return dictionary;
		}
		List<SkillData> list = this.m_deathAwakeSkillDataDic.Keys.ToList<SkillData>();
		for (int i = 0; i < list.Count; i++)
		{
			SkillData skillData = list[i];
			long num = this.m_deathAwakeSkillDataDic[skillData];
			Card cardByID = this.GetCardByID(num);
			if (!(cardByID == null) && !(cardByID.param == null))
			{
				if (cardByID.IsDead())
				{
					dictionary.Add(skillData, num);
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Type 70 is the only unique death awake type.
	/// </summary>
	private bool IsUniqueDeathAwake(int awakeType)
	{
		bool result = false;
		int num = awakeType;
		if (num == 70)
		{
			result = true;
		}
		return result;
	}

	private bool IsResurrectionDeathAwake(int awakeType)
	{
		bool result = false;
		int num = awakeType;
		if (num == 70)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Removes every registered death awake of the given type. The keys are copied first because
	/// removing entries while enumerating Keys would throw InvalidOperationException.
	/// </summary>
	private void RemoveAllDeathAwake(int awakeType)
	{
		if (this.m_deathAwakeSkillDataDic == null)
		{
			return;
		}
		List<SkillData> list = this.m_deathAwakeSkillDataDic.Keys.ToList<SkillData>();
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			SkillData skillData = list[i];
			if (skillData.type == awakeType)
			{
				this.m_deathAwakeSkillDataDic.Remove(skillData);
			}
		}
	}

	/// <summary>
	/// Only type 70 has a death effect. A null skill or any other type returns without calling
	/// onEnd.
	/// </summary>
	private void CreateDeathAwakeSkillEffect(SkillData skilldata, Card card, Action onEnd)
	{
		if (skilldata == null)
		{
			return;
		}
		string effectAssetName = string.Empty;
		int type = skilldata.type;
		if (type == 70)
		{
			effectAssetName = "EF_GateDefenders_0g4hpw5e";
			this.CreateGateDefendersDeathEffect(skilldata, effectAssetName, onEnd);
		}
	}
}
