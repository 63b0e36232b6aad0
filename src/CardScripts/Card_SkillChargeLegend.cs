/*
 * Tracks a card's special skill charge turns, its "legend mode" state and the effects that show
 * them, and also handles resurrection and debuff rejection. AddSSTurn and ReduceSSTurn keep
 * param.currentSPTurn between 0 and a maximum. That maximum is the advanced skill timing when
 * advanced data exists, otherwise the regular timing. SetSpSkillOk and SetAdvancedSpSkillOk
 * compare the counter with those timings. The advanced check also sets or clears the AdSS active
 * flag and resets health when the skill is not charged. The two effect fields,
 * specialSkillValidEffect and advancedSpecialSkillValidEffect, are replaced by the setup methods
 * and cleared by the Destroy methods. SetResurrection restores HP, reruns both charge checks in
 * resurrection mode and animates the HP bar through iTween callbacks.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public partial class Card : Character
{
	/// <summary>
	/// Adds num charge turns, capped at GetMaxSSTurn. Example: max 10, current 8, num 5 gives
	/// nextValue 13, which is clamped to 10, so addValue is 2. The original-turn count then
	/// receives 2, not 5. Nothing changes without skill data, while an SSSteal buff is present, or
	/// when the counter is already at the maximum.
	/// </summary>
	public void AddSSTurn(int num, bool isOriginalSSTurn = false)
	{
		if (param.spSkillData == null && param.m_advancedSpSkillData == null)
		{
			return;
		}

		if (!param.HasValidSpSkillData())
		{
			return;
		}

		// スキルスチールにかかっていると加算不可
		if(GetBuff(BuffType.SSSteal) != null)
		{
			return;
		}

		XorInt maxSsTurn = GetMaxSSTurn();

		// 最大値に達している場合
		if (param.currentSPTurn >= maxSsTurn)
		{
			return;
		}

		int nextValue = param.currentSPTurn + num;
		int addValue = num;
		// 加算後に最大値を超える場合
		if (nextValue > maxSsTurn)
		{
			// 最大値で丸める
			nextValue = maxSsTurn;
			addValue = maxSsTurn - param.currentSPTurn;
		}

		// UI・リソース反映
		SetCurrentSPTurn(nextValue);
		// The original-turn count only records the amount actually added after clamping.
		if(isOriginalSSTurn)
		{
			AddOriginalSSTurnCount(addValue);
		}
	}

	/// <summary>
	/// Unlike GetNeedTurnForMinSSTurn, this result is not clamped, so it is negative whenever
	/// currentSPTurn exceeds the maximum. It returns 0 when param is null.
	/// </summary>
	public int GetNeedTurnForMaxSSTurn()
	{
		if (param == null)
		{
			return 0;
		}

		return GetMaxSSTurn() - param.currentSPTurn;
	}

	/// <summary>
	/// Uses the regular timing first, unlike the maximum. Example: regular timing 5, advanced
	/// timing 8. With current 3 the result is 2; with current 6 the raw -1 is clamped to 0.
	/// </summary>
	public int GetNeedTurnForMinSSTurn()
	{
		if (param == null)
		{
			return 0;
		}

		int needTurn = GetMinSSTurn() - param.currentSPTurn;

		return (needTurn >= 0) ? needTurn : 0;
	}

	public bool IsFullSpSkillTurn()
	{
		if (param == null)
		{
			return false;
		}

		return param.currentSPTurn >= GetMaxSSTurn();
	}

	/// <summary>
	/// First treats a counter above the maximum as the maximum, then subtracts and floors at 0.
	/// Example: max 10, current 12, num 3 gives 7. The original-turn count is reduced by the full
	/// num, not by the clamped difference. param is used without a null check.
	/// </summary>
	public void ReduceSSTurn(int num, bool isOriginalSSTurn = false)
	{
		XorInt maxSsTurn = GetMaxSSTurn();

		int tmpSPTurn = param.currentSPTurn;
		if (tmpSPTurn > maxSsTurn)
		{
			tmpSPTurn = maxSsTurn;
		}

		tmpSPTurn -= num;
		if (tmpSPTurn < 0)
		{
			tmpSPTurn = 0;
		}

		SetCurrentSPTurn(tmpSPTurn);
		if(isOriginalSSTurn)
		{
			ReduceOriginalSSTurnCount(num);
		}
	}

	public bool IsLegendMode()
	{
		return param.IsAdSSActiveFlag;
	}

	/*!
	 @brief 不死ステータスを考慮したレジェンドモード判定
	 */
	public bool IsLegendModeSafety()
	{
		return param.IsAdvancedStatus;
	}

	/// <summary>
	/// Advanced data takes priority here, so a card holding both skills must reach the advanced
	/// timing to be full. It returns 0 when neither skill is present.
	/// </summary>
	private XorInt GetMaxSSTurn()
	{
		if (param.m_advancedSpSkillData != null)
		{
			// 奥義
			return param.m_advancedSpSkillData.timing;
		}

		if (param.spSkillData != null)
		{
			// 超奥義
			return param.spSkillData.timing;
		}

		return (XorInt)0;
	}

	private XorInt GetMinSSTurn()
	{
		if (param.spSkillData != null)
		{
			// 超奥義ターン数で固定
			// その後奥義を取得した場合貰える可能性がある
			return param.spSkillData.timing;
		}

		if (param.m_advancedSpSkillData != null)
		{
			// 奥義のみ所持している状態なのでここで取得可能
			return param.m_advancedSpSkillData.timing;
		}

		return (XorInt)0;
	}

	/*!
	 @brief 超奥義・奥義発動可能エフェクト生成
	 */
	public void SetSpecialSkillEffect()
	{
		// A false result covers three cases: not charged, an effect already shown, or SSSteal. In
		// each case the charge effect is attempted, and SetupSpecialSkillChargeEffect filters
		// further. SetAdvancedSpSkillOk also updates the AdSS flag and may reset health as a side
		// effect.
		if (! SetSpSkillOk())
		{
			// 超奥義の発動可能エフェクト生成
			SetupSpecialSkillChargeEffect();
		}

		if (! SetAdvancedSpSkillOk())
		{
			// 奥義の発動可能エフェクト生成
			SetupSpecialSkillChargeEffect();
		}
	}

	public void DestroySpSkillChargedEffect()
	{
		// The field is nulled after Destroy so that the Exists checks and the setup guards treat
		// the effect as gone.
		if (null != specialSkillValidEffect)
		{
			GameObject.Destroy(specialSkillValidEffect);
			specialSkillValidEffect = null;
		}
	}

	public void DestroyLegendModeEffect()
	{
		if (null != advancedSpecialSkillValidEffect)
		{
			GameObject.Destroy(advancedSpecialSkillValidEffect);
			advancedSpecialSkillValidEffect = null;
		}
	}

	public bool ExistsSpSkillChargedEffect()
	{
		return (null != specialSkillValidEffect);
	}

	public bool ExistsAdvSpSkillChargedEffect()
	{
		return (null != advancedSpecialSkillValidEffect);
	}

	/*!
	 @brief 超奥義充填確認
	 */
	public bool IsSpSkillCharged(bool isRessurection = false)
	{
		// This check compares against m_baseSpSkillData timing rather than spSkillData and has no
		// side effects. In resurrection mode the HP > 0 requirement is skipped.
		if (null == param || null == param.m_baseSpSkillData)
		{
			return false;
		}

		bool isOk = false;

		if (isRessurection)
		{
			if (param.currentSPTurn >= param.m_baseSpSkillData.timing)
			{
				isOk = true;
			}
		}
		else
		{
			if (param.currentSPTurn >= param.m_baseSpSkillData.timing &&
				param.currentHp > 0)
			{
				isOk = true;
			}
		}

		return isOk;
	}

	/*!
	 @brief 奥義充填確認
	 */
	public bool IsAdvSpSkillCharged(bool isResurrection = false)
	{
		// This is the side-effect-free counterpart to SetAdvancedSpSkillOk. It never touches the
		// AdSS flag or any effects.
		if (null == param || null == param.m_advancedSpSkillData)
		{
			return false;
		}

		bool isOk = false;

		if (isResurrection)
		{
			if (param.currentSPTurn >= param.m_advancedSpSkillData.timing)
			{
				isOk = true;
			}
		}
		else
		{
			if (param.currentSPTurn >= param.m_advancedSpSkillData.timing &&
				param.currentHp > 0)
			{
				isOk = true;
			}
		}

		return isOk;
	}

	/*!
	 @brief レジェンドモード解除（すでにレジェンド状態になっている場合のみ）
	 */
	public void CancelLegendMode()
	{
		// The order matters: the flag is cleared, status and health are reset, and HP is adjusted
		// before the gauge is redrawn, so the gauge shows the adjusted HP.
		if ( ! IsLegendMode() )
		{
			return;
		}

		param.SetAdSSActiveFlag(false);

		ResetAdvancedStatus();
		ResetCardHealth();

		param.AdjustHp();
		UpdateHpGage();
	}

	/*!
	 @brief 超奥義充填確認
	 */
	public bool SetSpSkillOk(bool isResurrection = false)
	{
		// The early false also covers "effect already exists", so callers cannot tell that case
		// from "not charged". The effect is created only when the skill is charged.
		if (null != specialSkillValidEffect ||
			null == param || null == param.spSkillData ||
			GetBuff(BuffType.SSSteal) != null)
		{
			// 既にエフェクトが発動していてレジェンド中
			// 効果時間が尽きていない場合は何もしない
			return false;
		}

		bool isOk = false;

		if (isResurrection)
		{
			// 蘇生時
			if (param.currentSPTurn >= param.spSkillData.timing)
			{
				isOk = true;
			}
		}
		else
		{
			// 通常時
			if (param.currentSPTurn >= param.spSkillData.timing &&
				param.currentHp > 0)
			{
				isOk = true;
			}
		}

		// 充填完了ならエフェクト表示
		if (isOk)
		{
			SetupSpSkillOkEffect();
		}

		return isOk;
	}

	/*!
	 @brief 奥義充填確認
	 */
	public bool SetAdvancedSpSkillOk(bool isResurrection = false)
	{
		// Besides answering, this sets the AdSS active flag when charged. When not charged it
		// clears the flag and resets advanced status, health and the HP gauge. The resurrection
		// path also resets the invoke-effect flag in both outcomes.
		if (null != advancedSpecialSkillValidEffect ||
			null == param || null == param.m_advancedSpSkillData ||
			GetBuff(BuffType.SSSteal) != null)
		{
			// 既にエフェクトが発動していてレジェンド中
			// 効果時間が尽きていない場合は何もしない
			return false;
		}

		bool isOk = false;

		if (isResurrection)
		{
			// 蘇生時はとりあえずレジェンドにする
			if (param.currentSPTurn >= param.m_advancedSpSkillData.timing)
			{
				isOk = true;
				param.SetAdSSActiveFlag(true);
			}
			else
			{
				param.SetAdSSActiveFlag(false);
				ResetAdvancedStatus();
				ResetCardHealth();

				param.AdjustHp();
				UpdateHpGage();
			}
			param.ResetAdSSInvokeEffectFlag();
		}
		else
		{
			// 通常時
			if (param.currentSPTurn >= param.m_advancedSpSkillData.timing &&
				param.currentHp > 0)
			{
				isOk = true;
				param.SetAdSSActiveFlag(true);
			}
			else
			{
				param.SetAdSSActiveFlag(false);
				ResetAdvancedStatus();
				ResetCardHealth();

				param.AdjustHp();
				UpdateHpGage();
			}
		}

		// 充填完了ならエフェクト表示
		if (isOk)
		{
			// The legend effect is spawned here only on resurrection; normal activation gets it
			// through SetupLegendModeEffect.
			if (isResurrection)
			{
				SetupAdvancedSpecialSkillOkEffect();
			}
		}

		return isOk;
	}

	/*
	 * 超奥義が使える事を示すエフェクトを発生させます．
	 */
	public void SetupSpSkillOkEffect()
	{
		if (!param.HasValidSpSkillData())
		{
			return;
		}

		// The render camera is taken from the old effect's first exSprite and applied to every
		// sprite of the replacement, so the new orb draws through the same camera.
		Camera renderCamera = null;
		if (null != specialSkillValidEffect)
		{
			exSprite orb = specialSkillValidEffect.GetComponentInChildren<exSprite>();
			if (null != orb)
			{
				renderCamera = orb.renderCamera;
			}
			GameObject.Destroy(specialSkillValidEffect);
			specialSkillValidEffect = null;
		}

		specialSkillValidEffect = GetDefaultSkillEnableEffect();
		specialSkillValidEffect.transform.parent = CardBody.transform;
		specialSkillValidEffect.transform.localPosition = new Vector3(-28.0f, 30.0f, EFFECT_ROOT_POS);
		specialSkillValidEffect.transform.localScale = Vector3.one;

		if (null != renderCamera)
		{
			exSprite[] efObjs = specialSkillValidEffect.GetComponentsInChildren<exSprite>();
			if (null != efObjs && 0 < efObjs.Length)
			{
				for (int i = 0; i < efObjs.Length; i++)
				{
					efObjs[i].renderCamera = renderCamera;
				}
			}
		}
	}

	private GameObject GetDefaultSkillEnableEffect()
	{
		// Two prefab paths are built: a single-colour one and a multi-colour one. DARK and LIGHT
		// reuse the Thunder single-colour prefab but have their own multi-colour variants. Cards
		// with a sub attribute get the multi-colour prefab, initialised with both attributes.
		string effName = "Prefabs/Battle/Effect/";
		string mcEffName = effName;

		switch(GetAttr())
		{
			case CardParameter.Attr.FIRE:
				effName += "SkillOkFire";
				mcEffName += "SkillOkMultiColorF";
				break;
			case CardParameter.Attr.WATER:
				effName += "SkillOkWater";
				mcEffName += "SkillOkMultiColorW";
				break;
			case CardParameter.Attr.THUNDER:
				effName += "SkillOkThunder";
				mcEffName += "SkillOkMultiColorT";
				break;
			case CardParameter.Attr.DARK:
				effName += "SkillOkThunder";
				mcEffName += "SkillOkMultiColorD";
				break;
			case CardParameter.Attr.LIGHT:
				effName += "SkillOkThunder";
				mcEffName += "SkillOkMultiColorL";
				break;
		}

		GameObject orbEffect = null;
		if(param.HasSubAttribute)
		{
			orbEffect = (GameObject)GameObject.Instantiate(Resources.Load(mcEffName));

			SpSkillOKEffectMultiColor mcOrb = orbEffect.GetComponent<SpSkillOKEffectMultiColor>();
			mcOrb.AttachData(GetAttr(), GetSubAttr());
		}
		else
		{
			orbEffect = (GameObject)GameObject.Instantiate(Resources.Load(effName));
		}

		return orbEffect;
	}

	/*
	 * 超奥義を使い始める際のエフェクトを生成します．
	 */
	public void SetupSpecialSkillChargeEffect()
	{
		// Only a living card gets the charge burst. The burst object is not stored in any field.
		// FlashSphere is started by its string name, so renaming that coroutine breaks this call
		// silently.
		if ((specialSkillValidEffect != null) || 
		    param.spSkillData == null)
		{
			return;
		}

		if (!param.HasValidSpSkillData())
		{
			return;
		}

		// 被蘇生キャラクター
		if (param.currentHp > 0)
		{
			string effName = "Prefabs/Battle/Effect/Charge";
			switch (GetAttr())
			{
			case CardParameter.Attr.FIRE:
				effName += "Fire";
				break;
			case CardParameter.Attr.WATER:
				effName += "Water";
				break;
			case CardParameter.Attr.THUNDER:
				effName += "Thunder";
				break;
			case CardParameter.Attr.DARK:
				effName += "Dark";
				break;
			case CardParameter.Attr.LIGHT:
				effName += "Light";
				break;
			}

			GameObject flashSphere = (GameObject)GameObject.Instantiate(Resources.Load(effName));
			flashSphere.transform.parent        = CardBody.transform;
			flashSphere.transform.localPosition = new Vector3(-28.0f, 28.0f, EFFECT_ROOT_POS);
			flashSphere.transform.localScale    = new Vector3(2, 2, 1);

			StartCoroutine("FlashSphere", 0.5f);
		}
	}

	/*
	 * 奥義が使える事を示すエフェクトを発生させます．
	 */
	public void SetupAdvancedSpecialSkillOkEffect()
	{
		string effName = "Prefabs/Battle/Effect/Legend";
		switch (GetAttr())
		{
		case CardParameter.Attr.FIRE:
			effName += "_Fire";
			break;
		case CardParameter.Attr.WATER:
			effName += "_Water";
			break;
		case CardParameter.Attr.THUNDER:
			effName += "_Thunder";
			break;
		case CardParameter.Attr.DARK:
			effName += "_Dark";
			break;
		case CardParameter.Attr.LIGHT:
			effName += "_Light";
			break;
		}

		// The old legend effect is unregistered from face effects before it is destroyed, and the
		// new one is registered. This keeps register and unregister calls paired across
		// replacements.
		if (null != advancedSpecialSkillValidEffect)
		{
			UnRegisterFaceEffect(advancedSpecialSkillValidEffect);
			GameObject.Destroy(advancedSpecialSkillValidEffect);
			advancedSpecialSkillValidEffect = null;
		}

		advancedSpecialSkillValidEffect = (GameObject)GameObject.Instantiate(Resources.Load(effName));
		advancedSpecialSkillValidEffect.transform.parent        = CardBody.transform;
		advancedSpecialSkillValidEffect.transform.localPosition = new Vector3(0.0f, 10.0f, EFFECT_ROOT_POS);
		advancedSpecialSkillValidEffect.transform.localScale = new Vector3(1, 1, 1);

		RegisterFaceEffect(advancedSpecialSkillValidEffect);
	}

	/*!
	 @brief レジェンド発動エフェクトを再生する
	 */
	public void SetupLegendModeEffect()
	{
		// This requires spSkillData. The fallback prefab is LG_Mode_Fire when no case matches. The
		// steps run in this order: one-shot burst, persistent legend effect, advanced status
		// activation, then a health reset.
		if (null == param.spSkillData)
		{
			return;
		}

		string effName = "LG_Mode_Fire";
		switch (GetAttr())
		{
		case CardParameter.Attr.FIRE:
			effName = "LG_Mode_Fire";
			break;
		case CardParameter.Attr.WATER:
			effName = "LG_Mode_Water";
			break;
		case CardParameter.Attr.THUNDER:
			effName = "LG_Mode_Thunder";
			break;
		case CardParameter.Attr.DARK:
			effName = "LG_Mode_Dark";
			break;
		case CardParameter.Attr.LIGHT:
			effName = "LG_Mode_Light";
			break;
		}

		GameObject flashSphere = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/" + effName));
		flashSphere.transform.parent        = CardBody.transform;
		flashSphere.transform.localPosition = new Vector3(0.0f, 10.0f, EFFECT_ROOT_POS);
		flashSphere.transform.localScale    = new Vector3(1, 1, 1);

		SetupAdvancedSpecialSkillOkEffect();

		// レジェンド化状態に移行
		ActivateAdvancedStatus(true);

		// ゲージとか
		float oldGageRatio = Utils.CalcHpRatioForSpecialSkillWindow(this);

		ResetCardHealth();
		param.AdjustHp();

		float newGageRatio = Utils.CalcHpRatioForSpecialSkillWindow(this);

		NotifyObserverHPRatioChanged(oldGageRatio, newGageRatio);

		UpdateHpGage();

		// レジェンド化ボイス流す
		// 完了時に再生するとコンボボイスかぶるので完了時に流さない
		Speak(CardVoiceConsts.Kind.TO_LEGEND);

		// クエストマネージャにイベント通達
		if (EL_Singleton<QuestManager>.IsValid())
		{
			EventData eventSData = new EventData(EventData.Pattern.CardLegendMode, this);
			EL_Singleton<QuestManager>.I.NotifyObserver(eventSData);
		}
	}

	/*!
	 @brief エフェクトだけ作成する
	 */
	public void CreateLegendEffectOnly()
	{
		// レジェンド状態でない場合は処理しない
		if (!param.IsAdSSActiveFlag || !param.IsAdvancedStatus)
		{
			return;
		}

		string effName = "LG_Mode_Fire";
		switch (GetAttr())
		{
		case CardParameter.Attr.FIRE:
			effName = "LG_Mode_Fire";
			break;
		case CardParameter.Attr.WATER:
			effName = "LG_Mode_Water";
			break;
		case CardParameter.Attr.THUNDER:
			effName = "LG_Mode_Thunder";
			break;
		case CardParameter.Attr.DARK:
			effName = "LG_Mode_Dark";
			break;
		case CardParameter.Attr.LIGHT:
			effName = "LG_Mode_Light";
			break;
		}

		GameObject flashSphere = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/" + effName));
		flashSphere.transform.parent        = CardBody.transform;
		flashSphere.transform.localPosition = new Vector3(0.0f, 10.0f, EFFECT_ROOT_POS);
		flashSphere.transform.localScale    = new Vector3(1, 1, 1);

		SetupAdvancedSpecialSkillOkEffect();

		// レジェンド化ボイス流す
		// 完了時に再生するとコンボボイスかぶるので完了時に流さない
		Speak(CardVoiceConsts.Kind.TO_LEGEND);
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Evolution, 6, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	/*
	 * スプライトを一瞬だけ光らせるコルーチンです．
	 * delay秒後に光り始め，それから0.5秒後に完了します．
	 */
	private IEnumerator FlashSphere(float delay)
	{
		// After the delay, a PanelSweep is spawned at quarter scale at the charge burst position.
		// The coroutine then yields one frame and ends; it does not destroy the spawned object.
		yield return new WaitForSeconds(delay);

		GameObject sphereFlash = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
		sphereFlash.transform.parent = CardBody.transform;
		sphereFlash.transform.localPosition = new Vector3(-28.0f, 28.0f, EFFECT_ROOT_POS);
		sphereFlash.transform.localScale    = new Vector3(0.25f, 0.25f, 1);

		yield return null;
	}

	/*!
	 @brief アイコン表示クリア
	 */
	public void ResetIconEffect()
	{
		// Without an icon this does nothing. Otherwise the icon is rebuilt from a fresh SetupInfo
		// of the current param.
		if (null == m_CharaIcon)
		{
			return;
		}

		SetupInfo info = new SetupInfo(param);
		m_CharaIcon.SetupCardIconParam(info, null);
	}

	public void CheckInverseAttrView()
	{
		if (IsInverseAttr())
		{
			SetInverseAttrView();
		}
		else
		{
			ResetInverseAttrView();
		}
	}

	/*
	 * 被蘇生状態にする．
	 * heal_hp はオーバーヒールになることがある．
	 */
	public void SetResurrection(int heal_hp, bool isImmidiate = false)
	{
		// ResetHpMax runs first so that param.health is the restored maximum before it caps the
		// heal. Example: health 1000 and heal_hp 1500 give currentHp 1000.
		param.ResetHpMax();

		// ゲージとか
		float oldGageRatio = Utils.CalcHpRatioForSpecialSkillWindow(this);
		param.currentHp = Mathf.Min(param.health, Utils.AdjustZeroAndLessToOne(heal_hp));
		float newGageRatio = Utils.CalcHpRatioForSpecialSkillWindow(this);

		NotifyObserverHPRatioChanged(oldGageRatio, newGageRatio);
		
		// Everything below runs only when the resulting HP is positive.
		if (param.currentHp > 0)
		{
			// On the defender side, or while a special skill is in progress, the state is left
			// unchanged.
			if (!EL_Singleton<GameManager>.GetInstance().IsDefender() && state != State.SpecialSkill)
			{
				SetState(State.Resurrection);
			}

			m_CharaIcon.SetCharaColor(Color.white);
			ResetIconEffect();

			CheckInverseAttrView();

			DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
			if (deckMgr != null)
			{
				deckMgr.RegisterRisedCard(this);
			}

			// The resurrection-mode checks can also turn legend mode on or off and spawn the
			// legend effect.
			SetSpSkillOk(true);
			SetAdvancedSpSkillOk(true);

			if (IsFullDamageAccumulatedValue() &&
			    !IsDead() &&
			    !IsCopyActionSkill())
			{
				CreateDamageAccumulatedLoopEffect();
			}

			if (IsFullRecoverAccumulatedValue() &&
			    !IsDead() &&
			    !IsCopyActionSkill())
			{
				CreateRecoverAccumulatedLoopEffect();
			}

			// isImmidiateが立っている場合、HPバーの増加を即座に反映する
			if(isImmidiate)
			{
				OnResurrectionComplete();
			}
			else
			{
				iTween.ValueTo(gameObject, iTween.Hash(
					"from",    0,
					"to",      Utils.AdjustZeroAndLessToOne(heal_hp),
					"time",    1.0f,
					"easetype", iTween.EaseType.linear,
					"onupdate", "OnResurrectionUpdate", 
					"oncomplete", "OnResurrectionComplete",
					"absoluteapply", true,
					"absolutecomplete", true
				));
			}
		}
	}

	/*
	 * 被蘇生状態にする．Updateログだけ呼び出す.
	 * heal_hp はオーバーヒールになることがある．
	 */
	private void OnResurrectionUpdate(float _val)
	{
		CardHP.transform.localScale = new Vector3(_val / param.health, 1, 1);
	}

	private void OnResurrectionComplete()
	{
		// The float casts avoid integer division; for example, 300 out of 1000 gives a bar scale
		// of 0.3.
		CardHP.transform.localScale = new Vector3((float)param.currentHp / (float)param.health, 1, 1);

		if (!EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
			// On the attacker side, a true CheckCurrentState leaves the state as it is. Otherwise
			// the card returns to Idle unless a special skill is running.
			if (CheckCurrentState())
			{
				return;
			}

			if (state != State.SpecialSkill)
			{
				SetState(State.Idle);
			}
		}
	}

	/*!
	@brief スキル使用回数リセット
	*/
	public void ResetSkillUsageCount()
	{
		// Clears the special skill usage count and the copy action counts; a null param is
		// ignored.
		if (null != param)
		{
			param.specialSkillUsageCount = (XorInt)0;
			param.ResetCopyActionCountList();
		}
	}

	public void ForceReversePosition()
	{
		if (null != param)
		{
			// HP ゼロの時は何もしない
			if (param.currentHp == 0)
			{
				return;
			}

			// When isTrg is set, movement is stopped, depth is flattened to 0, and the card object
			// is raised to 40 when Active or 10 otherwise. A card with zero HP is skipped.
			if (isTrg)
			{
				isMoveStart = false;
				isTrg = false;
				
				Vector3 tmpStopLocalPos = transform.localPosition;
				tmpStopLocalPos.z = 0.0f;
				transform.localPosition = tmpStopLocalPos;

				cardObject.transform.localPosition = new Vector3(0,(state == State.Active) ? 40 : 10, 0);
			}
		}
	}

	/// <summary>
	/// AbsoluteGuard takes precedence over StatusGuard. A guard attr of 0 rejects every rejectable
	/// debuff; otherwise the bits are masked. Example: guard attr POISON|STUN rejects Poison but
	/// not Confuse. Debuffs that map to 0 are never rejected, because that check comes before the
	/// zero-attr rule.
	/// </summary>
	private bool RejectDebuff(BuffType debuffType)
	{
		// absolute 優先
		Buff statusGuard = GetBuff(BuffType.StatusGuard);
		Buff absoluteGuard = GetBuff(BuffType.AbsoluteGuard);

		if (null == statusGuard && null == absoluteGuard)
		{
			return false;
		}

		int debuffBit = BuffTypeToBitsForRejectable(debuffType);
		if (0 == debuffBit)
		{
			return false;
		}

		// ここまでで振り分けは終わっているので、ガードの有無はチェック不要
		int guardedBit = 0;
		if (null != absoluteGuard)
		{
			guardedBit = absoluteGuard.attr;
		}
		else if (null != statusGuard)
		{
			guardedBit = statusGuard.attr;
		}

		// 全てはじく場合は強制で弾く
		if (0 == guardedBit)
		{
			return true;
		}

		// 違う場合はガードと一致するかで判断する
		int result = guardedBit & debuffBit;
		return (0 < result);
	}

	/// <summary>
	/// Only bad-status debuffs qualify. The rejection chance comes from the awake skill for those
	/// bits and is rolled through Utils.Roulette.
	/// </summary>
	public bool RejectDebuffByAwake(BuffType debuffType)
	{
		int badStatusBits = BuffTypeToBadStatusBits(debuffType);
		if (0 == badStatusBits)
		{
			return false;
		}

		if (HasAwakeSkillWithAdvAwakeSkill(SkillData.AwakeType.StatusGuard))
		{
			// 弾く確率
			float rejectRatio = GetAwakeSkillStatuGuardRatio(badStatusBits);
			if (Utils.Roulette(rejectRatio))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The bits of all current buffs are ORed together. The result is true if any requested bit is
	/// present, so passing several bits tests for any of them.
	/// </summary>
	public bool IsBadStatus(int badStatusBit)
	{
		if (null == buffs)
		{
			return false;
		}

		int buffStatusBits = 0;
		for(int index = 0; index < buffs.Count; index++)
		{
			buffStatusBits |= BuffTypeToBadStatusBits(buffs[index].type);
		}

		return (0 != (badStatusBit & buffStatusBits));
	}

	/// <summary>
	/// Any other buff type maps to 0, meaning it is not a bad status.
	/// </summary>
	public static int BuffTypeToBadStatusBits(BuffType debuffType)
	{
		switch(debuffType)
		{
			case BuffType.WeakenAttribute:
				return ((int)Constants.BadStatus.WEAKEN);
			case BuffType.Stun:
				return ((int)Constants.BadStatus.STUN);
			case BuffType.SkillStun:
				return ((int)Constants.BadStatus.SKILL_STUN);
			case BuffType.Poison:
				return ((int)Constants.BadStatus.POISON);
			case BuffType.DeathSend:
				return ((int)Constants.BadStatus.DEATH_SEND);
			case BuffType.AnswerSkillStun:
				return ((int)Constants.BadStatus.ANSWER_SKILL_STUN);
			case BuffType.Curse:
				return ((int)Constants.BadStatus.CURSE);
			case BuffType.Zombi:
				return ((int)Constants.BadStatus.ZOMBI);
			case BuffType.Confuse:
				return ((int)Constants.BadStatus.CONFUSE);
			case BuffType.InverseAttr:
				return ((int)Constants.BadStatus.INVERSE_ATTR);
			case BuffType.Fear:
				return ((int)Constants.BadStatus.FEAR);
			case BuffType.FearSkillStun:
				return ((int)Constants.BadStatus.FEAR_SKILL_STUN);
			case BuffType.FearAnswerSkillStun:
				return ((int)Constants.BadStatus.FEAR_ANSWER_SKILL_STUN);
			default:
				break;
		}

		return 0;
	}

	/// <summary>
	/// Curse, FearSkillStun and FearAnswerSkillStun are absent here, so RejectDebuff can never
	/// block them. They still count in IsBadStatus and RejectDebuffByAwake.
	/// </summary>
	public int BuffTypeToBitsForRejectable(BuffType debuffType)
	{
		switch(debuffType)
		{
			case BuffType.WeakenAttribute:
				return ((int)Constants.BadStatus.WEAKEN);
			case BuffType.Stun:
				return ((int)Constants.BadStatus.STUN);
			case BuffType.SkillStun:
				return ((int)Constants.BadStatus.SKILL_STUN);
			case BuffType.Poison:
				return ((int)Constants.BadStatus.POISON);
			case BuffType.DeathSend:
				return ((int)Constants.BadStatus.DEATH_SEND);
			case BuffType.AnswerSkillStun:
				return ((int)Constants.BadStatus.ANSWER_SKILL_STUN);
			case BuffType.Zombi:
				return ((int)Constants.BadStatus.ZOMBI);
			case BuffType.Confuse:
				return ((int)Constants.BadStatus.CONFUSE);
			case BuffType.InverseAttr:
				return ((int)Constants.BadStatus.INVERSE_ATTR);
			case BuffType.Fear:
				return ((int)Constants.BadStatus.FEAR);
			default:
				break;
		}

		return 0;
	}
}
