/*
 * Puts a charge buff on the caster, or on every living card when the charge target is All, and
 * draws a line from the caster to each target. SetupAction applies the buff silently and creates
 * the lines. Action waits for every line ball to end, destroys them, flashes the caster and starts
 * a coroutine that plays the face effect and, 0.3 seconds later, applies the buff again with its
 * effect shown. The constructor captures the skill id, rarity, attributes and flags, and they are
 * copied into each target whenever the buff is applied.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class SpecialSkill_ChargeSkill : SpecialSkill_Base
{
	private const float EFFECT_WAIT_TIME = 0.3f;
	private const float RETURN_WAIT_TIME = 1.3f;
	
	private SkillData m_skillData;
	
	private int m_chargeSkillId;
	private int m_chargeRarity;
	private int m_chargeAttr = -1;
	private int m_chargeSubAttr = -1;
	private int m_chargeTarget = -1;
	private bool m_isChargeAdSSActiveFlag;
	
	protected List<Ball> _heals = new List<Ball>();
	
	public SpecialSkill_ChargeSkill(Card card, SkillData skillData) : base(card)
	{
		this.m_skillData = skillData;
		
		this.m_chargeSkillId = this.m_skillData.id;
		this.m_chargeRarity = this._card.param.rarity;
		this.m_chargeAttr = this._card.param.attr;
		this.m_chargeTarget = this.m_skillData.chargeTarget;
		// Skill types 67, 81, 82 and 96 take the chain-slash sub-attribute; every other type uses
		// the plain sub-attribute.
		if (this.m_skillData.type == 67 || this.m_skillData.type == 81 || this.m_skillData.type == 82 || this.m_skillData.type == 96)
		{
			this.m_chargeSubAttr = this._card.param.GetSubAttributeForChainSlash();
		}
		else
		{
			this.m_chargeSubAttr = this._card.param.GetSubAttribute();
		}
		this.m_isChargeAdSSActiveFlag = this._card.param.IsAdSSActiveFlag;
		
		// Clearing first leaves the charge bundle as the list's only entry when PlaySkillEffect
		// searches it.
		EL_Singleton<BattleSkillManager>.GetInstance().ClearBundleResourceList();
		EL_Singleton<BattleSkillManager>.GetInstance().MakeBundleResourceList("EF_CH_ChargeSkill_wy4aiijm", false);
		
		//1種類の表情しか存在しないため、アクション前にエフェクトを再生しておくことで表情の挙動を整える
		this.m_isAlreadyPalyThoughEffect = true;
	}
	
	protected override bool IsPlaySpecialSkillVoice
	{
		get
		{
			return false;
		}
	}
	
	protected override void SetupAction()
	{
		this.SetupBuff(false);
		this.SetupHealLine();
	}
	
	/// <summary>
	/// Returns false while any ball in _heals has not ended; then destroys them all, releases the
	/// list, runs the flash and effect coroutine, and returns true. An empty target list passes on
	/// the first call.
	/// </summary>
	protected override bool Action()
	{
		bool flag = true;
		if (this._heals != null)
		{
			foreach (Ball ball in this._heals)
			{
				if (!ball.IsEnd)
				{
					flag = false;
					break;
				}
			}
		}
		if (flag)
		{
			if (this._heals != null)
			{
				foreach (Ball ball in this._heals)
				{
					ball.Cleanup();
					Object.Destroy(ball.gameObject);
				}
				this._heals.Clear();
				this._heals = null;
			}
			this.OnAction();
			this._card.StartCoroutine(this.PlaySkillEffect());
			return true;
		}
		return false;
	}
	
	protected override bool CheckNeedReturnWait()
	{
		return true;
	}
	
	public override float GetReturnWaitTime()
	{
		// The larger of 1.3 and 0.3, so always 1.3 seconds.
		return Mathf.Max(SpecialSkill_ChargeSkill.RETURN_WAIT_TIME, 0.3f);
	}
	
	protected override void PostActionProcess()
	{
		Card card = this._card;
		UserDeckData param = card.param;
		if (param == null)
		{
			return;
		}
		// SSParam5 is read as a post-action type; only values other than None and Invalid reset
		// the deck manager's post-action values.
		Card.PostActionType postActionType = (Card.PostActionType)this.SSParam5;
		if (postActionType == Card.PostActionType.None || postActionType == Card.PostActionType.Invalid)
		{
			return;
		}
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
		instance.ResetSSPostActionValues();
	}
	
	private IEnumerator PlaySkillEffect()
	{
		GameObject effect = EL_Singleton<BattleSkillManager>.GetInstance().SearchSSResourceAndInstantiate("EF_CH_ChargeSkill_2D_Face_In");
		if (effect != null)
		{
			effect.SetActive(true);
			effect.transform.parent = this._card.CardBody.transform;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localRotation = Quaternion.identity;
			effect.transform.localScale = Vector3.one;
			Utils.AttachNotifyObject(effect, this._card.gameObject, false);
		}
		// SetupBuff runs again after this wait with its effect shown, so the call from SetupAction
		// only sets the values without an effect.
		yield return new WaitForSeconds(SpecialSkill_ChargeSkill.EFFECT_WAIT_TIME);
		this.SetupBuff(true);
		yield break;
	}
	
	/// <summary>
	/// Writes the captured charge values into each target and sets a Charge buff lasting
	/// SSChargeTurn; isChargeOwner is true only for the caster, and isChargeResumeDestroy is reset
	/// to false. With any charge target other than All, the caster is the only target.
	/// </summary>
	private void SetupBuff(bool isDispEffect)
	{
		int quizCount = this.SSChargeTurn;
		List<Card> list = new List<Card>();
		SkillData.ChargeTarget chargeTarget = (SkillData.ChargeTarget)this.m_chargeTarget;
		if (chargeTarget == SkillData.ChargeTarget.All)
		{
			list = EL_Singleton<DeckManager>.I.GetAliveCards();
		}
		else
		{
			list.Add(this._card);
		}
		for (int i = 0; i < list.Count; i++)
		{
			bool flag = list[i] == this._card;
			list[i].param.isChargeOwner = flag;
			list[i].param.chargeSkillId = this.m_chargeSkillId;
			list[i].param.chargeRarity = this.m_chargeRarity;
			list[i].param.chargeAttr = this.m_chargeAttr;
			list[i].param.chargeSubAttr = this.m_chargeSubAttr;
			list[i].param.isChargeAdSSActiveFlag = this.m_isChargeAdSSActiveFlag;
			list[i].param.isChargeResumeDestroy = false;
			list[i].param.chargeParam = this.m_spSkillParam;
			Card card = list[i];
			bool flag2 = isDispEffect;
			card.SetupBuff(Card.BuffType.Charge, 0, 0, 0, quizCount, 0, false, -1, flag2, false, 0, -1L, false, false, false);
		}
	}
	
	private void SetupHealLine()
	{
		int color_attr = this.MakeAttributeBit();
		List<Card> list = new List<Card>();
		SkillData.ChargeTarget chargeTarget = (SkillData.ChargeTarget)this.m_chargeTarget;
		if (chargeTarget == SkillData.ChargeTarget.All)
		{
			list = EL_Singleton<DeckManager>.I.GetAliveCards();
		}
		else
		{
			list.Add(this._card);
		}
		for (int i = 0; i < list.Count; i++)
		{
			this._heals.Add(this.CreateHealLine(list[i], color_attr));
		}
	}
	
	private Ball CreateHealLine(Card target, int color_attr)
	{
		Ball ball = (Ball)Object.Instantiate(this._card.ball);
		// The line runs from 200 units above the caster's card object to the target; the ball
		// sprite is scaled to zero so only the line shows, going from white to the kColorList
		// attribute colour and from width 100 down to 50.
		Vector3 from = this._card.cardObject.transform.position + new Vector3(0f, 200f, 0f);
		Vector3 to = target.transform.position;
		Vector3[] points = new Vector3[] { from, to };
		ball.Setup(4, points, SpecialSkill_ChargeSkill.EFFECT_WAIT_TIME, string.Empty, null, null, false, -1);
		ball.ball.transform.localScale = Vector3.zero;
		ball.line.transform.parent = this._card.transform;
		ball.line.gameObject.SetActive(true);
		ball.line.SetColors(new Color(1f, 1f, 1f, 1f), SpecialSkill_Base.kColorList[color_attr]);
		ball.line.SetWidth(100f, 50f);
		return ball;
	}
	
	/// <summary>
	/// Performs the same teardown as the end of Action, and returns at once if the list is already
	/// released.
	/// </summary>
	protected void DeleteBallEffect()
	{
		if (this._heals == null)
		{
			return;
		}
		foreach (Ball ball in this._heals)
		{
			ball.Cleanup();
			Object.Destroy(ball.gameObject);
		}
		this._heals.Clear();
		this._heals = null;
	}
	
	protected bool IsFinishBallEffect()
	{
		if (this._heals == null)
		{
			return true;
		}
		foreach (Ball ball in this._heals)
		{
			if (!ball.IsEnd)
			{
				return false;
			}
		}
		return true;
	}
	
	private void OnAction()
	{
		this.OnApplyParams();
	}
	
	private void OnApplyParams()
	{
		if (this._card.healFlash != null)
		{
			this._card.healFlash.transform.parent = this._card.CardCharaBig.gameObject.transform;
			this._card.healFlash.SetActive(true);
		}
	}
}
