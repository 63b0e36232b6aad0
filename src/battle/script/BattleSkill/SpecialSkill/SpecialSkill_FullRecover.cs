/*
 * Restores HP, recovers statuses and revives fallen cards, for the whole deck or a single chosen
 * party member. SetupHealLine draws lines only to cards that will be affected. OnAction applies HP
 * recovery with SSParam, status recovery with RecoverStatusBitFlag and resurrection with SSParam3,
 * then stores the time. Action defers to the recover base until that time is stored, then finishes
 * 1.25 seconds later with the OtherSkill sound.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 特殊スキル：HP&状態回復&蘇生
/// </summary>
class SpecialSkill_FullRecover : SpecialSkill_Recover
{
	public const float PLAY_SE016_DELTA_TIME = 1.25f;
	public const int FLAG_HEAL_DEPEND_ATTR = 0;
	public const int FLAG_HEAL_ALL_ATTR = 1;
	
	private float m_fTimeSinceCalledOnAction;
	
	public int RecoverStatusBitFlag
    {
        // Returns 0 for spSkillData.minVersion 162 with SSParam2 15, and SSParam2 in every other
        // case; a negative value makes OnAction skip status recovery.
        get
        {
            // 特定のスキルのみルーレット拡張のため特殊処理
            if (this._card.param.spSkillData.minVersion == 162 && this.SSParam2 == 15)
            {
                return 0; // FLAG_RECOVER_DEPEND_ATTR
            }

            return this.SSParam2;
        }
    }
	
	public bool IsNeedRecoverHp
	{
		get
		{
			return this.SSParam > 0;
		}
	}
	
	public SpecialSkill_FullRecover(Card card) : base(card){}
	
	
	protected override void SetupHealLine()
	{
		SkillData spSkillData = this._card.param.spSkillData;
		int color_attr = this.MakeAttributeBit();
		int setAttr = this.MakeAttributeBit();
		List<Card> list = EL_Singleton<DeckManager>.GetInstance().GetCardList();
		if (SkillData.IsTargetPartyMemberSingle(spSkillData.target))
		{
			QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
			if (quizManager != null)
			{
				list = new List<Card>();
				list.Add(EL_Singleton<QuizManager>.I.GetSkillSingleTarget());
			}
		}
		int spRecovery = this.SSParam;
		if (spRecovery > 0)
		{
			// An SSParam4 of 1, the FLAG_HEAL_ALL_ATTR value, widens the HP mask to 31 (bits 0 to
			// 4), so any attr from 0 to 4 matches; attr 3 gives 8 & 31 = 8.
			if (this.SSParam4 == 1)
			{
				setAttr = 31;
			}
			foreach (Card current in list)
			{
				if (!(current.param == null))
				{
					if (current.param.currentHp > 0)
					{
						if ((1 << current.param.attr & setAttr) != 0)
						{
							this._heals.Add(this.CreateHealLine(current, setAttr, 200f));
						}
					}
				}
			}
		}
		int spRecovery2 = this.SSParam3;
		// Revival lines go only to cards at 0 HP or below, and they use the unwidened attribute
		// mask even when SSParam4 is 1.
		if (spRecovery2 > 0)
		{
			foreach (Card current in list)
			{
				if (!(current.param == null))
				{
					if (current.param.currentHp <= 0)
					{
						if ((1 << current.param.attr & color_attr) != 0)
						{
							this._heals.Add(this.CreateHealLine(current, color_attr, 200f));
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns false until OnAction stores its timestamp; after more than 1.25 real seconds it
	/// starts OtherSkill unless that sound is already playing, and returns true.
	/// </summary>
	protected override bool Action()
	{
		bool flag = false;
		if (this.m_fTimeSinceCalledOnAction <= 0f)
		{
			base.Action();
		}
		else
		{
			float num = Time.realtimeSinceStartup - this.m_fTimeSinceCalledOnAction;
			if (num > PLAY_SE016_DELTA_TIME)
			{
				SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
				if (!instance.IsPlayingSE(SoundManager.SE.OtherSkill))
				{
					instance.PlaySE(SoundManager.SE.OtherSkill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
				}
				flag = true;
			}
		}
		return flag;
	}
	
	protected override void OnAction()
	{
		SkillData spSkillData = this._card.param.spSkillData;
		int num = this.MakeAttributeBit();
		int col = this.MakeAttributeBit();
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
		bool flag = SkillData.IsTargetPartyMemberSingle(spSkillData.target);
		this.EndAction();
		if (this.SSParam4 == 1)
		{
			num = 31;
		}
		if (flag && EL_Singleton<QuizManager>.GetInstance() != null)
		{
			EL_Singleton<DeckManager>.I.Recover(EL_Singleton<QuizManager>.I.GetSkillSingleTarget(), spSkillData.paramType, this.SSParam, num, true);
		}
		else
		{
			EL_Singleton<DeckManager>.GetInstance().RecoverParty(spSkillData.paramType, this.SSParam, num, true);
		}
		if (this._card.healFlash != null)
		{
			this._card.healFlash.transform.parent = this._card.CardCharaBig.gameObject.transform;
			this._card.healFlash.SetActive(true);
		}
		int recoverStatusBitFlag = this.RecoverStatusBitFlag;
		if (recoverStatusBitFlag >= 0)
		{
			if (flag && EL_Singleton<QuizManager>.GetInstance() != null)
			{
				instance.SetupSpecialRecoverStatusDependAttr(num, recoverStatusBitFlag, EL_Singleton<QuizManager>.I.GetSkillSingleTarget());
			}
			else
			{
				instance.SetupSpecialRecoverStatusDependAttr(num, recoverStatusBitFlag);
			}
		}
		GameObject recoverStatusFlash = this._card.recoverStatusFlash;
		if (recoverStatusFlash != null)
		{
			recoverStatusFlash.transform.parent = this._card.CardCharaBig.gameObject.transform;
			recoverStatusFlash.SetActive(true);
		}
		this.m_fTimeSinceCalledOnAction = Time.realtimeSinceStartup;
		// Resurrection takes col, the unwidened attribute mask, instead of num, and uses SSParam3
		// as its amount.
		int spRecovery = this.SSParam3;
		if (flag && EL_Singleton<QuizManager>.GetInstance() != null)
		{
			instance.SingleResurrection(col, spSkillData.paramType, spRecovery, this._card, EL_Singleton<QuizManager>.I.GetSkillSingleTarget());
		}
		else
		{
			instance.Resurrection(col, spSkillData.paramType, spRecovery, this._card);
		}
	}
}
