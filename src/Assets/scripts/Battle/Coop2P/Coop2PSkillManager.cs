/*
 * Plays, on this client, the skills that the other member of a two-player cooperative battle has
 * used. Skills arrive through Enqueue and sit in a list that is read from index 0. PlayMemberSkill
 * clears the finished flag and starts a routine. That routine can show the skill title for one
 * second, then switches on the skill type to a handler that changes the deck, enemies, field buffs
 * or quiz, and at the end sets the finished flag again. Callers poll IsFinish and remove the entry
 * themselves with Dequeue, because the routine never removes it. Panel-change entries use a second
 * list with the same pattern: read the front, and the caller removes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Coop2PSkillManager : MonoBehaviour {
	/// <summary>
	/// Pairs a received skill with the member ID it came from. The time-bomb handler uses that ID
	/// to find the sender's position in the member list.
	/// </summary>
	public class MemberSkill {
		public long memberID;
		public Coop2PSkillDataBase data;
	}

	/// <summary>
	/// spPanelData is null when the entry was built from a plain panel-change payload and set when
	/// it came from a special-panel skill. data is filled in both cases.
	/// </summary>
	public class PanelChangeData {
		public long memberID;
		public Coop2PPanelChangeData data;
		public Coop2PSkillSpecialPanelData spPanelData;
	}

	/// <summary>
	/// One pending action for a judge-group answer ball, plus the choice object it is aimed at.
	/// Entries are queued in ball-creation order and used up one per ball hit.
	/// </summary>
	public class OnCoop2PSSAnswerCallbackClass
	{
		public Action m_onCoop2PSSAnswerCallback;
		public GameObject m_targetObject;
	}

	/// <summary>
	/// Guards SendEffectiveMemberSS so the skill-effected message is sent at most once per played
	/// skill. The routine resets it when it starts.
	/// </summary>
	bool m_isSentEffectiveMemberSS = false;
	/// <summary>
	/// Starts true, so IsFinish reports finished before any skill has played. PlayMemberSkill sets
	/// it false. The end of the routine sets it true again, and so do the game-over exits in the
	/// handlers.
	/// </summary>
	bool m_isMemberSkillEnd = true;
	/// <summary>
	/// Index 0 is the skill being played. Several handlers read m_memberSkill[0] directly instead
	/// of taking the skill as a parameter, so that entry must stay in place until the routine ends.
	/// </summary>
	List<MemberSkill> m_memberSkill = new List<MemberSkill>();
	List<PanelChangeData> m_panelChange = new List<PanelChangeData>();

	/// <summary>
	/// Filled only by the judge-group answer routine and drained by OnAnswerBallHitWithoutDestroy,
	/// one entry per call.
	/// </summary>
	Queue<OnCoop2PSSAnswerCallbackClass> m_callbackQueue = new Queue<OnCoop2PSSAnswerCallbackClass>();

	public bool IsFinish()
	{
		return m_isMemberSkillEnd;
	}


	/// <summary>
	/// Empties both the skill list and the panel-change list. It does not touch the callback queue
	/// or either flag.
	/// </summary>
	public void Initialize()
	{
		m_memberSkill.Clear();
		m_panelChange.Clear();
	}
	/// <summary>
	/// Throws ArgumentOutOfRangeException when the list is empty, so check IsSkillQueueEnmpy first.
	/// </summary>
	public Coop2PSkillDataBase GetCurrentSkill()
	{
		return m_memberSkill[0].data;
	}
	public bool IsSkillQueueEnmpy()
	{
		return m_memberSkill.Count <= 0;
	}
	/// <summary>
	/// Appends to the back. Skills therefore play in arrival order, as long as callers always play
	/// index 0 and dequeue it afterwards.
	/// </summary>
	public void Enqueue(long fromID, Coop2PSkillDataBase skillData)
	{
		MemberSkill newSkill = new MemberSkill();
		newSkill.memberID = fromID;
		newSkill.data = skillData;
		m_memberSkill.Add(newSkill);
	}

	/// <summary>
	/// Removes by position, which need not be the front. The index must be in range or RemoveAt
	/// throws.
	/// </summary>
	public void Dequeue(int index)
	{
		m_memberSkill.RemoveAt(index);
	}

	/// <summary>
	/// Throws ArgumentOutOfRangeException when no panel change is queued.
	/// </summary>
	public PanelChangeData GetCurrentPanelChangeData()
	{
		return m_panelChange[0];
	}
	public bool IsPanelChangeQueueEnmpy()
	{
		return m_panelChange.Count <= 0;
	}
	public void EnqueuePanelChangeData(long fromID, Coop2PPanelChangeData data)
	{
		PanelChangeData newSkill = new PanelChangeData();
		newSkill.memberID = fromID;
		newSkill.data = data;
		newSkill.spPanelData = null;
		m_panelChange.Add(newSkill);
	}

	/// <summary>
	/// Copies the four attributes out of the special-panel data into a plain record, so readers of
	/// data see the same shape whichever overload was used. The special data is also kept.
	/// spPanelData must not be null.
	/// </summary>
	public void EnqueuePanelChangeData(long fromID, Coop2PSkillSpecialPanelData spPanelData)
	{
		Coop2PPanelChangeData data = new Coop2PPanelChangeData();
		data.attr1 = spPanelData.attr1;
		data.attr2 = spPanelData.attr2;
		data.attr3 = spPanelData.attr3;
		data.attr4 = spPanelData.attr4;

		PanelChangeData newSkill = new PanelChangeData();
		newSkill.memberID = fromID;
		newSkill.data = data;
		newSkill.spPanelData = spPanelData;
		m_panelChange.Add(newSkill);
	}

	public void DequeuePanelChangeData(int index)
	{
		m_panelChange.RemoveAt(index);
	}

	/// <summary>
	/// Only the first call after a routine starts sends the notice over the cooperative websocket.
	/// Later calls during the same skill do nothing.
	/// </summary>
	public void SendEffectiveMemberSS()
	{
		if (!m_isSentEffectiveMemberSS)
		{
			m_isSentEffectiveMemberSS = true;
			Coop2PManager.GetInstance().GetWebSocket().SendSkillEffected();
		}
	}

	
	/// <summary>
	/// Pushes this client's current state to both players through QuizManager. The recovery cases
	/// and Kerplunk call it after they change HP.
	/// </summary>
	public void SyncMyInfo()
	{
		//自分・協力メンバーに同期させる
		QuizManager.GetInstance().SyncMyInfo_Coop2P();
	}

	/// <summary>
	/// Gives every handler the target attribute mask the same way, through
	/// SkillData.MakeAttributeBit.
	/// </summary>
	public int GetSkillAttrBit(SkillData skillData)
	{
		return skillData.MakeAttributeBit();
	}

	/// <summary>
	/// The routine reads m_memberSkill[0], so the list must not be empty. IsFinish returns false
	/// until the routine reaches its last line.
	/// </summary>
	public void PlayMemberSkill(bool isShowTitle)
	{
		m_isMemberSkillEnd = false;
		StartCoroutine(Coop2PMemberSkillRoutine(isShowTitle));
	}

	/// <summary>
	/// Maps a raid skill type to a localized title. Fixed types use fixed keys. Support, Attack,
	/// SupportAttack, EnemyStatus and FieldBuff build the key from the inner SkillData type through
	/// the helpers below, so data must be the matching subclass or the cast throws. Any type not
	/// listed gives an empty string.
	/// </summary>
	public string GetCoop2PMemberSSName(Coop2PSkillDataBase skill)
	{
		switch (skill.skillType)
		{
		case RaidSkillData.SkillType.RecoverPercent://回復
		case RaidSkillData.SkillType.RecoverValue://回復
			return GameString.GetString("RAID_SS_NAME_RECOVER");
		case RaidSkillData.SkillType.RecoverStatus://回復&状態異常回復
			return GameString.GetString("RAID_SS_NAME_RECOVERSTATUS");
		case RaidSkillData.SkillType.FullRecover://全回復
			return GameString.GetString("RAID_SS_NAME_FULLRECOVER");
		case RaidSkillData.SkillType.PartyATFiled://ダメージ1回無効
			return GameString.GetString("RAID_SS_NAME_PARTY_DAMAGEBLOCK");
		case RaidSkillData.SkillType.Support://パーティスキル
			return GetCoop2PMemberSSSupportName((Coop2PSkillSupportData)skill);
		case RaidSkillData.SkillType.Attack://敵攻撃
			return GetCoop2PMemberSSAttackName((Coop2PSkillAttackData)skill);
		case RaidSkillData.SkillType.SupportAttack:
			return GetCoop2PMemberSSSupportAttackName((Coop2PSkillSupportAttackData)skill);
		case RaidSkillData.SkillType.EnemyStatus:
			return GetCoop2PMemberSSEnemyStatusName((Coop2PSkillEnemyStatusData)skill);
		case RaidSkillData.SkillType.Answer:
			return GameString.GetString("RAID_SS_NAME_ANSWER");
		case RaidSkillData.SkillType.ExtendASInvokeTime:
			return GameString.GetString("RAID_SS_NAME_EXTEND_AS_INVOKE_TIME");
		case RaidSkillData.SkillType.FieldBuff://場の魔法
			return GetCoop2PMemberSSFieldBuffName((Coop2PSkillFieldBuffData)skill);
		case RaidSkillData.SkillType.TimeBom:
			return GameString.GetString("RAID_SS_NAME_TIMEBOM");
		}

		return string.Empty;
	}

	/// <summary>
	/// ChargeAndDelay uses the enemy-status key prefix even when it arrives as a support skill. For
	/// example, it looks up RAID_SS_NAME_ENEMY_STATUS_ChargeAndDelay, the same key the enemy-status
	/// path builds.
	/// </summary>
	string GetCoop2PMemberSSSupportName(Coop2PSkillSupportData skill)
	{
		SkillData.Type skillType = (SkillData.Type)skill.skillData.type;

		if (skillType == SkillData.Type.ChargeAndDelay)
		{
			return GameString.GetString("RAID_SS_NAME_ENEMY_STATUS_" + skillType);
		}
		else
		{
			return GameString.GetString("RAID_SS_NAME_SUPPORT_" + skillType);
		}
	}

	/// <summary>
	/// The enum value is joined to the prefix by its name, so type Attack looks up
	/// RAID_SS_NAME_ATTACK_Attack. A number that has no enum member would add its digits instead.
	/// </summary>
	string GetCoop2PMemberSSAttackName(Coop2PSkillAttackData skill)
	{
		SkillData.Type skillType = (SkillData.Type)skill.skillData.type;
		return GameString.GetString("RAID_SS_NAME_ATTACK_" + skillType);
	}

	string GetCoop2PMemberSSEnemyStatusName(Coop2PSkillEnemyStatusData skill)
	{
		SkillData.Type skillType = (SkillData.Type)skill.skillData.type;
		return GameString.GetString("RAID_SS_NAME_ENEMY_STATUS_" + skillType);
	}

	string GetCoop2PMemberSSSupportAttackName(Coop2PSkillSupportAttackData skill)
	{
		SkillData.Type skillType = (SkillData.Type)skill.skillData.type;
		return GameString.GetString("RAID_SS_NAME_SUPPORT_ATTACK_" + skillType);
	}

	string GetCoop2PMemberSSFieldBuffName(Coop2PSkillFieldBuffData skill)
	{
		SkillData.Type skillType = (SkillData.Type)skill.skillData.type;
		return GameString.GetString("RAID_SS_NAME_FIELD_BUFF_" + skillType);
	}

	IEnumerator Coop2PMemberSkillRoutine(bool isShowTitle)
	{
		// The front entry is read once here, and handlers re-read index 0 later, so the list must
		// not change while this routine runs. The sent flag is reset just below, so every skill
		// can send its notice once.
		var skill = m_memberSkill[0];
		//member
		m_isSentEffectiveMemberSS = false;
		if(isShowTitle)
		{
			var coop2PUI = Coop2PManager.GetInstance().GetCoop2PUI();
			string spSkillName = GetCoop2PMemberSSName(skill.data);
			
			// A resurrection support skill with param2 above zero also restores HP, so its title
			// is swapped for the combined resurrection-and-recover string.
			if (skill.data.skillType == RaidSkillData.SkillType.Support)
			{
				Coop2PSkillSupportData supportData = (Coop2PSkillSupportData)skill.data;
				if(supportData != null)
				{
					var tmpSkillData = supportData.skillData;
					if(tmpSkillData != null && tmpSkillData.type == (int)SkillData.Type.Resurrection && tmpSkillData.param2 > 0)
					{
						spSkillName = GameString.GetString("RAID_SS_NAME_SUPPORT_ResurrectionAndRecover");
					}
				}
			}
			
			// The title stays open for one second and is closed before any effect is applied.
			coop2PUI.OpenMemberSkill(spSkillName);
			yield return new WaitForSeconds(1.0f);
			coop2PUI.CloseMemberSkill();
		}

		// Every case ends with a wait, so the effect is visible before the finished flag turns
		// true. Instant handlers get a fixed delay here. Coroutine handlers wait inside
		// themselves, and this routine yields on them.
		switch(skill.data.skillType)
		{
		case RaidSkillData.SkillType.RecoverPercent://回復
		case RaidSkillData.SkillType.RecoverValue://回復
			// The three recovery cases apply their change locally, then SyncMyInfo pushes the new
			// party state to both players before the one-second wait.
			Coop2PSSRecover();
			SyncMyInfo();
			yield return new WaitForSeconds(1.0f);
			break;
		case RaidSkillData.SkillType.RecoverStatus:
			Coop2PSSRecoverStatus();
			SyncMyInfo();
			yield return new WaitForSeconds(1.0f);
			break;
		case RaidSkillData.SkillType.FullRecover://全回復
			Coop2PSSFullRecover();
			SyncMyInfo();
			yield return new WaitForSeconds(1.0f);
			break;
		case RaidSkillData.SkillType.ExtendASInvokeTime:
			Coop2PSSExtendASInvokeTime();
			//回答時間延長
			yield return new WaitForSeconds(1.5f);
			break;
		case RaidSkillData.SkillType.PartyATFiled://ダメージ１回無効
			// Yielding the Coroutine returned by StartCoroutine suspends this routine until the
			// nested one finishes, so the nested waits add to this skill's duration.
			yield return Coop2PSSPartyATFiled((Coop2PSkillPartyATFiledData)skill.data);
			break;
		case RaidSkillData.SkillType.Support://パーティスキル
			yield return Coop2PSSSupport((Coop2PSkillSupportData)skill.data);
			break;
		case RaidSkillData.SkillType.FieldBuff://場の魔法
			yield return Coop2PSSFieldBuff((Coop2PSkillFieldBuffData)skill.data);
			break;
		case RaidSkillData.SkillType.Attack://敵攻撃
			yield return Coop2PSSAttack((Coop2PSkillAttackData)skill.data);
			break;
		case RaidSkillData.SkillType.SupportAttack:
			yield return Coop2PSSSupportAttack((Coop2PSkillSupportAttackData)skill.data);
			break;
		case RaidSkillData.SkillType.EnemyStatus:
			yield return Coop2PSSEnemyStatus((Coop2PSkillEnemyStatusData)skill.data);
			break;
		case RaidSkillData.SkillType.Answer://回答
			// After the ball animation routine finishes, the notice is sent through this class's
			// guard, at most once for this skill.
			yield return Coop2PSSAnswer((Coop2PSkillAnswerData)skill.data);
			//member
			SendEffectiveMemberSS();
			break;
		case RaidSkillData.SkillType.TimeBom:
			// Time bomb gets the whole MemberSkill rather than data because it needs the sender's
			// memberID.
			yield return StartCoroutine(Coop2PSSTimeBom(skill));
			break;
		}

		// UpdateBuffFearState is called only while a QuizManager instance is valid.
		if(QuizManager.IsValid())
		{
			QuizManager.GetInstance().UpdateBuffFearState();
		}

		// The normal path always ends here. The game-over exits inside handlers set this flag
		// earlier, but execution still comes back here.
		m_isMemberSkillEnd = true;
	}

	/// <summary>
	/// On game over it only sets the finished flag. The routine still calls SyncMyInfo and waits
	/// one second afterwards, then sets the flag again.
	/// </summary>
	void Coop2PSSRecover()
	{
		if (DeckManager.GetInstance().IsGameOver())
		{
			//スキル回復・カウンターが当たって死亡した場合は何もしない。
			m_isMemberSkillEnd = true;
			return;
		}

		Coop2PSkillRecoverData skillData = (Coop2PSkillRecoverData)m_memberSkill[0].data;
		// RecoverPercent makes the amount a ratio. Any other type makes it an absolute value.
		int valueType = GetSkillParamTypeFromCoop2P(skillData.skillType);
		// Skills aimed at a single party member are dropped, so only party-wide recovery is
		// applied here.
		if (SkillData.IsTargetPartyMemberSingle((int)skillData.targetType))
		{// パーティ回復......
			return;
		}
		DeckManager deckMan = DeckManager.GetInstance();

		deckMan.RecoverParty(valueType, skillData.recoverParam, skillData.recoverAttr, true);
	}

	void Coop2PSSRecoverStatus()
	{
		if (DeckManager.GetInstance().IsGameOver())
		{
			m_isMemberSkillEnd = true;
			return;
		}

		Coop2PSkillRecoverStatusData skillData = (Coop2PSkillRecoverStatusData)m_memberSkill[0].data;

		if (SkillData.IsTargetPartyMemberSingle((int)skillData.targetType))
		{
			return;
		}

		// Unlike Coop2PSSRecover, the ratio or value choice comes from the stored
		// recoverParamType, not from the skill's own type.
		int valueType = GetSkillParamTypeFromCoop2P(skillData.recoverParamType);

		DeckManager deckMan = DeckManager.GetInstance();

		deckMan.RecoverParty(valueType, skillData.recoverParam, skillData.recoverAttr, true);
		// Status ailments named in statusBitFlag are cleared after the HP recovery.
		deckMan.SetupSpecialRecoverStatus(skillData.statusBitFlag);
	}

	void Coop2PSSFullRecover()
	{
		if (DeckManager.GetInstance().IsGameOver())
		{
			m_isMemberSkillEnd = true;
			return;
		}

		Coop2PSkillFullRecoverData skillData = (Coop2PSkillFullRecoverData)m_memberSkill[0].data;


		if (SkillData.IsTargetPartyMemberSingle((int)skillData.targetType))
		{
			return;
		}

		int valueType = GetSkillParamTypeFromCoop2P(skillData.recoverParamType);

		DeckManager deckMan = DeckManager.GetInstance();
		
		int recoverAttr = skillData.recoverAttr;
		// When recoverAttrFlag is 1, the attribute mask becomes 31 for the recovery and the status
		// cure. Resurrection below still uses the original recoverAttr.
		if(skillData.recoverAttrFlag == 1) recoverAttr = 31;
		deckMan.RecoverParty(valueType, skillData.recoverParam, recoverAttr, true);
		deckMan.SetupSpecialRecoverStatusDependAttr(recoverAttr, skillData.statusBitFlag);
		deckMan.Resurrection(skillData.recoverAttr, valueType, skillData.resurrectParam, null);
		
	}

	void Coop2PSSExtendASInvokeTime()
	{
		// The extension seconds and turn count go straight to QuizManager. There is no game-over
		// check on this path.
		Coop2PSkillExtendASInvokeTimeData skillData = (Coop2PSkillExtendASInvokeTimeData)m_memberSkill[0].data;
		float extendTime = skillData.extendTime;
		QuizManager.GetInstance().ExtendAnswerSkillTime(extendTime,skillData.numTurn );
	}


	//敵AT、HP減少
	Coroutine Coop2PSSSupportAttack(Coop2PSkillSupportAttackData skill)
	{
		return StartCoroutine(_Coop2PSSSupportAttack(skill));
	}
	/// <summary>
	/// Each damage entry names an enemy slot and the enemy ID expected there. If the slot is empty
	/// or now holds a different enemy, the entry is skipped, so data that no longer matches this
	/// client's enemies has no effect.
	/// </summary>
	IEnumerator _Coop2PSSSupportAttack(Coop2PSkillSupportAttackData skill)
	{
		SkillData skillData = skill.skillData;
		foreach (var _skillData in skill.damages)
		{
			int enemyIndex = _skillData.index;
			int enemyID = _skillData.enemyId;

			Enemy target = EnemyManager.GetInstance().GetEnemy(enemyIndex);

			if (target == null || target.param == null || target.param.id != enemyID)
			{
				//無ければ何もしない。
				continue;
			}

			switch ((SkillData.Type)skillData.type)
			{
				case SkillData.Type.DelayAttack:
					// An enemy that is already slowed gets no new effect and no new slow, but the
					// delay sound plays either way.
					if (!target.IsAbnormalStatus(Enemy.Status.Slowly))//ディレイ状態では無い
					{
						GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_delay"));
						ef.transform.parent = target.transform;
						ef.transform.localPosition = new Vector3(0, 0, -0.4f);
						target.SetSlowly(skillData.param);
						target.RefreshAttackTurnSpr();
					}
					SoundManager.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_Delay);
					break;

				case SkillData.Type.BreakAttack:
					target.OnAttackDispel(SpecialSkill_Dispel.GetSSAddAwakeDispelBitFlag(skillData.param, null));
					break;

				case SkillData.Type.WeakenAttack:
					// Applies an attribute-weaken buff. param3 is the buff value, param2 the last
					// argument, and the mask comes from MakeAttributeBit.
					target.SetupBuff(Enemy.BuffType.AttrWeaken, skillData.param3, skillData.paramType, skillData.MakeAttributeBit(), skillData.param2);
					break;

				default:
					break;

			}
		}
		// One wait covers all entries, so it is one second regardless of how many enemies were
		// hit.
		yield return new WaitForSeconds(1.0f);
	}

	//ダメージ1回無効
	Coroutine Coop2PSSPartyATFiled(Coop2PSkillPartyATFiledData skill)
	{
		return StartCoroutine(_Coop2PSSPartyATFiled(skill));
	}
	/// <summary>
	/// On game over it sets the finished flag and exits without its own wait. The caller's routine
	/// then ends immediately.
	/// </summary>
	IEnumerator _Coop2PSSPartyATFiled(Coop2PSkillPartyATFiledData skill)
	{
		if (DeckManager.GetInstance().IsGameOver())
		{
			m_isMemberSkillEnd = true;
			yield break;
		}
		SkillData skillData = skill.skillData;
		// A target of 0 sets nothing. Any nonzero target sets the party-wide barrier.
		if (skillData.target != 0)
		{//全体
			
			int targetAttr = skillData.MakeAttributeBit();
			
			int attackValue = skillData.param;
			int valueType = skillData.paramType;
			int attackAttr = skillData.param2;
			int turn = skillData.param3;

			DeckManager.GetInstance().SetupSpecialPartyATFiled(targetAttr, attackValue, valueType, attackAttr, turn);
		}

		yield return new WaitForSeconds(1.0f);
	}
	//1ターン攻撃力・防御力UP
	Coroutine Coop2PSSSupport(Coop2PSkillSupportData skill)
	{
		return StartCoroutine(_Coop2PSSSuport(skill));
	}
	/// <summary>
	/// Three early exits drop the skill on this side: skills that start from the caster, skills
	/// aimed at a single party member, and skills aimed at left and right neighbours. Each exits
	/// without the one-second wait.
	/// </summary>
	IEnumerator _Coop2PSSSuport(Coop2PSkillSupportData skill)
	{
		if (DeckManager.GetInstance().IsGameOver())
		{
			m_isMemberSkillEnd = true;
			yield break;
		}
		if (SkillData.IsSkillTargetOwn(skill.skillData))
		{//自分自身から発動するスキル
			//member
			yield break;
		}
		if (SkillData.IsTargetPartyMemberSingle(skill.skillData.target))
		{//パーティ単体対象のスキル。
			//遺失して発動しない
			yield break;
		}
		if (SkillData.IsTargetPartyMemberLeftRight(skill.skillData.target))
		{//バーティの左右とかを対象とするスキル
			//遺失して発動しない
			yield break;
		}

		SkillData skillData = skill.skillData;
		// Kept for the Resurrection case. The other cases call GetSkillAttrBit or MakeAttributeBit
		// again themselves.
		int tmpAttr = skillData.MakeAttributeBit();

		switch ((SkillData.Type)skillData.type)
		{

		case SkillData.Type.SubAttrAttackBoost:
			{
				int targetAttr = GetSkillAttrBit(skillData);
				int paramType = skillData.paramType;//=Value
				int atkUpValue = skillData.param;//=Value
				int numTurn = skillData.param3;//=Value
				int subAttr = skillData.param2;//=Value
				int addAtkUpValue = skillData.param4;
				
				// targetAttr fills two parameters of this call. param4 is the added boost and
				// param3 the turn count.
				DeckManager.GetInstance().SetupSpecialSubAttrAttackBoost(targetAttr, subAttr, atkUpValue, addAtkUpValue, paramType, targetAttr, numTurn);
				break;
			}
		case SkillData.Type.BreedAttackBoost:
			{
				int targetAttr = GetSkillAttrBit(skillData);
				int paramType = skillData.paramType;//=0(Value)
				int atkUpValue = skillData.param;//=Value
				int numTurn = skillData.param3;//=Value
				int addAtkUpValue = skillData.param2;//=Value
				int[] targetBreeds  = skillData.breeds;

				DeckManager.GetInstance().SetupSpecialBreedAttackBoost(targetAttr, targetBreeds, atkUpValue, addAtkUpValue, paramType, targetAttr, numTurn);
				break;
			}

		case SkillData.Type.SubAttrRecover:
			{
				int targetAttr = GetSkillAttrBit(skillData);
				int paramType = skillData.paramType;
				int recoverParam = skillData.param;
				int subAttr = skillData.param2;
				int recoverParam2 = skillData.param3;
				DeckManager.GetInstance().SubAttrPartyRecover(paramType, recoverParam, recoverParam2, targetAttr, subAttr, true);
				break;
			}
		case SkillData.Type.Regeneration:
			DeckManager.GetInstance().SetupSpecialRegeneration(skillData.MakeAttributeBit(),
																skillData.param,
																skillData.paramType,
																skillData.param2);
			break;
		case SkillData.Type.Haste:
			// Haste, and ChargeAndDelay below, both call OnPostSpSkillHasteByOtherMember
			// afterwards so QuizManager reflects the charge from the other member.
			DeckManager.I.SetupSpecialHaste(null, skillData.param, skillData.MakeAttributeBit(), false);
			OnPostSpSkillHasteByOtherMember();
			break;
		case SkillData.Type.Reflection:
			{
				int targetAttr = GetSkillAttrBit(skillData);
				int reflectionParam = skillData.param;
				int reflectionParamType = skillData.paramType;
				int reflectionBuffTurn = skillData.param2;
				int reflectionType = skillData.param3;

				// Only party-target reflection is applied. A reflectionType of 0, 1 or 2 picks
				// both, attack-only or skill-only reflection. Any other type, or a non-party
				// target, sets nothing.
				if (skillData.target == (int)SkillData.Target.Party)
				{//全員
					if (reflectionType == 0) DeckManager.GetInstance().SetupSpecialBothReflectionParty(targetAttr, reflectionParam, reflectionParamType, reflectionBuffTurn);
					else if (reflectionType == 1) DeckManager.GetInstance().SetupSpecialAttackReflectionParty(targetAttr, reflectionParam, reflectionParamType, reflectionBuffTurn);
					else if (reflectionType == 2) DeckManager.GetInstance().SetupSpecialSkillReflectionParty(targetAttr, reflectionParam, reflectionParamType, reflectionBuffTurn);

				}
				break;
			}
		case SkillData.Type.PowerUp:
			{
				int targetAttr = GetSkillAttrBit(skillData);
				int paramType = skillData.paramType;
				int healthUpParam = skillData.param;
				int attackUpParam = skillData.param2;
				int powerUpTurn = skillData.param3;
				int upMax = skillData.param4;

				// A turn count of -1 marks the power-up as endless.
				bool isEndless = (powerUpTurn == -1);

				DeckManager.GetInstance().SetupSpecialPowerUpParty(targetAttr, paramType, healthUpParam, attackUpParam, upMax, powerUpTurn, isEndless);
				break;
			}
		case SkillData.Type.ChargeAndDelay:
			if(!DeckManager.GetInstance().IsGameOver())
			{
				// The mask is built from fire, water and thunder only. For example, fire 1, water
				// 0 and thunder 1 give 1 | 0 | 4 = 5. param2 goes where the Haste case passes
				// param.
				DeckManager.GetInstance().SetupSpecialHaste(null, skillData.param2, skillData.fire | (skillData.water << 1) | (skillData.thunder << 2), false);
				OnPostSpSkillHasteByOtherMember();
			}
			break;
		case SkillData.Type.StatusGuard:
			DeckManager.GetInstance().SetupStatusGuard(skillData.fire | (skillData.water << 1) | (skillData.thunder << 2), skillData.param, skillData.param2);
			break;

		case SkillData.Type.AttackBoost:
			DeckManager deckMan = DeckManager.GetInstance();
			// A param4 above zero selects the variant that also lowers defence, and param4 is
			// passed as its extra argument.
			if (skillData.param4 > 0)
			{//防御力ダウン付き。
				deckMan.SetupSpecialAttackBoostWithGuardDown(skillData.MakeAttributeBit(), skillData.param, skillData.paramType, skillData.MakeAttributeBit(), skillData.param3, skillData.param4);
			}
			else
			{
				deckMan.SetupSpecialAttackBoost(skillData.MakeAttributeBit(), skillData.param, skillData.paramType, skillData.MakeAttributeBit(), skillData.param3, false);
			}
			break;
		case SkillData.Type.Kerplunk:
			// Every card with params is handled. A dead card has its max HP reset and is revived.
			// A live card is recovered with mask 31. In ratio mode the revive amount uses health
			// read after the reset: for example, param 30 and health 2000 give (int)(2000 × 0.30)
			// = 600.
			foreach (Card card in DeckManager.GetInstance().GetCardList())
			{
				if (card.param == null)
				{
					continue;
				}
				if (card.IsDead())
				{//死んでいたら
					card.param.ResetHpMax();
					int value = skillData.param;
					if (skillData.paramType == (int)SkillData.ParamType.PARAM_TYPE_RATIO)
					{
						value = (int)(card.param.health * (skillData.param / 100f));
					}
					GameObject ef = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_raise"));
					ef.transform.parent = card.transform;
					ef.transform.localPosition = new Vector3(0, 0, -1);
					ef.transform.localScale = Vector3.one;
					// The effect's rotation is copied from the card because parenting alone leaves
					// it turned by the card's party position.
					ef.transform.rotation = card.transform.rotation;//カードのパーティ位置によって回転してしまうので、補正。
					
					card.PlayHealFlash();
					card.AddRecoverFont(value);
					card.SetResurrection(value, false);

					//member
					if(GameManager.GetInstance().IsDefender())
					{
						
						// The defender sends the notice through QuizManager's own
						// SendEffectiveMemberSS, once for each revived card. This class's sent
						// flag is not involved.
						QuizManager.GetInstance().SendEffectiveMemberSS();
					}
				}
				else
				{
					//デッキから回復させる。
					DeckManager.GetInstance().Recover(card, skillData.paramType, skillData.param, 31, true);
				}
			}
			// Resurrection is completed once after the loop, then the new party state is synced to
			// both players.
			DeckManager.GetInstance().OnCompleteResurrectionAll();
			SyncMyInfo();
			break;

		case SkillData.Type.Guard:
			{
				int targetAttr = GetSkillAttrBit(skillData);
				int valueType = skillData.paramType;
				
				int guardValue = 0;
				// A ratio value is clamped to 0–100 and an absolute value is floored at 0. The
				// buff lasts at least one turn. For example, ratio param 150 becomes 100, and
				// param3 of 0 becomes 1 turn.
				if (valueType == (int)SkillData.ParamType.PARAM_TYPE_RATIO) guardValue = Mathf.Clamp(skillData.param, 0, 100);
				else guardValue = Mathf.Max(skillData.param, 0);
				int guardAttr = skillData.param2;
				int buffTurn = Mathf.Max(skillData.param3, 1);
				
				DeckManager.GetInstance().SetupSpecialGuard(targetAttr, guardValue, valueType, guardAttr, buffTurn);
				break;
			}
		case SkillData.Type.Resurrection:
			{
				DeckManager resurrectDeckMan = DeckManager.GetInstance();
				// A positive return value counts as a resurrection. Only then does the defender
				// send the effected notice.
				bool isResurrected = resurrectDeckMan.ResurrectionWithRecoverHp(tmpAttr,
																		skillData.paramType,
																		skillData.param,
																		skillData.param2, null) > 0;
				if (isResurrected
					&& GameManager.GetInstance().IsDefender())
				{
					//member
					QuizManager.GetInstance().SendEffectiveMemberSS();
				}
				break;
			}
		case SkillData.Type.Reraise:
			{
				int targetAttr = GetSkillAttrBit(skillData);
				int valueType = skillData.paramType;

				int resurrectValue = 0;
				// Uses the same clamping as Guard, and the buff lasts at least one turn, taken
				// from param2.
				if (valueType == (int)SkillData.ParamType.PARAM_TYPE_RATIO) resurrectValue = Mathf.Clamp(skillData.param, 0, 100);
				else resurrectValue = Mathf.Max(skillData.param, 0);

				int buffTurn = Mathf.Max(skillData.param2, 1);
				
				DeckManager.GetInstance().SetupSpecialReraiseParty(targetAttr, resurrectValue, valueType, buffTurn);
				break;
			}
			case SkillData.Type.SingleAttrPowerUp:
				{//属性マルチップ付き。
					// Applies two buffs. The first is an endless power-up with turn -1. The second
					// is a ratio attack boost lasting param7 turns. Both pass a trailing true that
					// the plain PowerUp and AttackBoost calls leave out.
					int targetAttr = GetSkillAttrBit(skillData);
					int paramType = skillData.paramType;
					int healthParam = skillData.param;
					int attackParam = skillData.param2;
					int upMax = skillData.param3;
					int damageParam = skillData.param4;
					int damageUpTurn = skillData.param7;

					bool isEndless = true;

					//回復と被ダメ修正
					DeckManager.GetInstance().SetupSpecialPowerUpParty(targetAttr, paramType, healthParam, attackParam, upMax, -1, isEndless, true);

					//与ダメ修正
					DeckManager.GetInstance().SetupSpecialAttackBoost(targetAttr, damageParam, (int)SkillData.ParamType.PARAM_TYPE_RATIO, targetAttr, damageUpTurn, true);
				}
				break;

		case SkillData.Type.Berserk:
			{
				int targetAttr = GetSkillAttrBit(skillData);
				int attackUp = skillData.param;
				int criticalRatio = skillData.param2;
				int hpReduceRatio = skillData.param3;
				int turn = skillData.param4;
				// The first mask is built from the fire, water and thunder bits only.
				// SingleAttrBerserk below passes the MakeAttributeBit mask in both places and adds
				// a trailing true.
				DeckManager.GetInstance().SetupSpecialBerserk(skillData.fire | (skillData.water << 1) | (skillData.thunder << 2),
																attackUp,
																skillData.paramType,//=Value
																targetAttr,
																turn,
																criticalRatio,
																hpReduceRatio);
				break;
			}
			case SkillData.Type.SingleAttrBerserk:
			{//属性マルチップ付き。
				int targetAttr = GetSkillAttrBit(skillData);
				int attackUp = skillData.param;
				int criticalRatio = skillData.param2;
				int hpReduceRatio = skillData.param3;
				int turn = skillData.param4;
				DeckManager.GetInstance().SetupSpecialBerserk(targetAttr,
					attackUp,
					skillData.paramType,//=Value
					targetAttr,
					turn,
					criticalRatio,
					hpReduceRatio, true);
				break;
			}

		}

		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// Lets QuizManager pick up the charge another member's skill just added.
	/// </summary>
	void OnPostSpSkillHasteByOtherMember()
	{
		QuizManager.GetInstance().ReflectMembereSkillCharge();
	}
	//場の魔法
	Coroutine Coop2PSSFieldBuff(Coop2PSkillFieldBuffData skill)
	{
		return StartCoroutine(_Coop2PSSFieldBuff(skill));
	}
	/// <summary>
	/// Switches on the raw type number. Any other number sets nothing but still waits one second.
	/// </summary>
	IEnumerator _Coop2PSSFieldBuff(Coop2PSkillFieldBuffData skill)
	{
		SkillData skillData = skill.skillData;
		switch(skillData.type)
		{
		case 58://chain	Protection
			FieldBuffManager.GetInstance().SetChainProtectionOnField(
				skillData.param, false);
			break;
		case 92://chainEnhance
			FieldBuffManager.GetInstance().SetChainEnhanceOnField(skillData.param, skillData.param2, skillData.param3, skillData.paramType, skillData.MakeAttributeBit());
			break;
		case 68://FLD_Attack_Effect
			// tmpAttr is the index of the first nonzero attribute, in the order fire, water,
			// thunder, dark, light, or -1 when none is set. For example, water 1 and light 1 give
			// 1.
			int tmpAttr = -1;
			if(skillData.fire != 0)
			{
				tmpAttr = 0;
			}
			else if(skillData.water != 0)
			{
				tmpAttr = 1;
			}
			else if(skillData.thunder != 0)
			{
				tmpAttr = 2;
			}
			else if(skillData.dark != 0)
			{
				tmpAttr = 3;
			}
			else if(skillData.light != 0)
			{
				tmpAttr = 4;
			}

			// Damage and awake values come from the cooperative payload fields. The other values
			// come from skillData param3, param5 and param6, and the user card ID is passed
			// through unchanged.
			FieldBuffManager.GetInstance().SetFLDAttackEffectOnField(
				skill.FLDAttackValue,
				skill.FLDAttackUpValue,
				tmpAttr,
				skillData.param3,
				skill.FLDAttackAwakeUpRate,
				skill.FLDAttackAwakeUpValue,
				skillData.param5,
				skillData.param6,
				skill.userCardID);
			break;
		}
		yield return new WaitForSeconds(1.0f);
	}

	Coroutine Coop2PSSAttack(Coop2PSkillAttackData skill)
	{
		return StartCoroutine(_Coop2PSSAttack(skill));
	}
	/// <summary>
	/// Waits one second, then picks one damage effect for all hits. Plain and non-attribute attacks
	/// take it from param, percentage attacks use AttrNone, and both HP-reduce types use Claw. Any
	/// other type keeps L.
	/// </summary>
	IEnumerator _Coop2PSSAttack(Coop2PSkillAttackData skill)
	{
		yield return new WaitForSeconds(1.0f);

		Enemy.Damage.EffectType effectType = Enemy.Damage.EffectType.L;//普通のダメージエフェクトでは無い物
		switch ((SkillData.Type)skill.skillData.type)
		{
		case SkillData.Type.Attack:
		case SkillData.Type.NonAttrAttack:
			effectType = Enemy.GetDamageEffectID(skill.skillData.param);
			break;
		case SkillData.Type.PercentageAttack:
			effectType = Enemy.Damage.EffectType.AttrNone;
			break;
		case SkillData.Type.HPReduceAttack:
			effectType = Enemy.Damage.EffectType.Claw;
			break;
		case SkillData.Type.PartyHPReduceAttack:
			effectType = Enemy.Damage.EffectType.Claw;
			break;
		}

		foreach (var _damage in skill.damages)
		{
			int enemyIndex = _damage.index;
			int enemyID = _damage.enemyId;

			Enemy enemy = EnemyManager.GetInstance().GetEnemy(enemyIndex);

			// Uses the same slot-and-ID match as the support attack. A mismatch skips that hit.
			if (enemy == null || enemy.param == null || enemy.param.id != enemyID)
			{
				//敵がいない時は何もしない。
				continue;
			}

			// The damage value comes already computed in the payload. card is null because no
			// local card dealt it, and the flags mark the hit as special-skill damage.
			Enemy.Damage damage = new Enemy.Damage();
			damage.effectType = effectType;
			damage.attr = _damage.attr;
			damage.card = null;
			damage.val = _damage.damage;
			damage.isRaidSS = true;
			damage.isSpecialSkill = true;
			damage.isSpecificHitPos = false;
			damage.specialSkillType = skill.skillData.type;

			//Member
			enemy.AddExternalConstDamage(damage, false);

		}
		yield return new WaitForSeconds(2.0f);
	}

	Coroutine Coop2PSSEnemyStatus(Coop2PSkillEnemyStatusData skill)
	{
		return StartCoroutine(_Coop2PSSEnemyStatus(skill));
	}
	/// <summary>
	/// Waits one second, resolves the payload's targets to enemies, then applies the effect.
	/// Provocation, Anger and DeckAttributePowerUp do nothing here.
	/// </summary>
	IEnumerator _Coop2PSSEnemyStatus(Coop2PSkillEnemyStatusData skill)
	{
		yield return new WaitForSeconds(1.0f);

		List<Enemy> targets = EnemyManager.GetInstance().GetEnemys(skill.targets);

		SkillData skillData = skill.skillData;
		switch ((SkillData.Type)skillData.type)
		{
		case SkillData.Type.Poison:
			// Poison needs at least one target. The effect and sound come first, and the poison
			// buff, with mask 31, is applied only after another 1.5 seconds.
			if (targets.Count <= 0)
			{
				yield break;
			}

			var efPoison = Resources.Load("Prefabs/Battle/Effect/eff_poizon");
			foreach (Enemy target in targets)
			{
				GameObject ef = (GameObject)GameObject.Instantiate(efPoison);
				ef.transform.parent = target.EnemyCard.transform;
				ef.transform.localScale = Vector3.one;
				ef.transform.localPosition = new Vector3(0, -1.5f, -0.5f);
			}
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Poison);

			yield return new WaitForSeconds(1.5f);

			foreach (Enemy target in targets)
			{
				target.SetupBuff(Enemy.BuffType.Poison, skillData.param, skillData.paramType, 31, skillData.param3);
			}
			yield break;

		case SkillData.Type.Provocation:
		case SkillData.Type.Anger:
		case SkillData.Type.DeckAttributePowerUp:
			yield break;

		case SkillData.Type.Slowly:
			if (targets.Count <= 0)
			{
				yield break;
			}

			var efSlowly = Resources.Load("Prefabs/Battle/Effect/SS_delay");
			foreach (Enemy target in targets)
			{
				if (!target.IsAbnormalStatus(Enemy.Status.Slowly))//ディレイ状態では無い
				{
					GameObject ef = (GameObject)GameObject.Instantiate(efSlowly);
					ef.transform.parent = target.transform;
					ef.transform.localPosition = new Vector3(0, 0, -0.4f);
					target.SetSlowly(skillData.param);
					target.RefreshAttackTurnSpr();
				}
			}
			SoundManager.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_Delay);
			yield break;

		case SkillData.Type.Dispel:
			if (targets.Count <= 0)
			{
				yield break;
			}
			foreach (Enemy target in targets)
			{
				target.OnAttackDispel(skillData.param);
			}
			yield break;

		// The party charge is applied before the target check, so it still happens when no enemy
		// is found. The delay part then works exactly like Slowly.
		case SkillData.Type.ChargeAndDelay:
			if (!DeckManager.GetInstance().IsGameOver())
			{
				DeckManager.GetInstance().SetupSpecialHaste(null, skillData.param2, skillData.fire | (skillData.water << 1) | (skillData.thunder << 2), false);
				OnPostSpSkillHasteByOtherMember();
			}

			if (targets.Count <= 0)
			{
				yield break;
			}
			
			var efSlowly2 = Resources.Load("Prefabs/Battle/Effect/SS_delay");
			foreach (Enemy target in targets)
			{
				if (!target.IsAbnormalStatus(Enemy.Status.Slowly))//ディレイ状態では無い
				{
					GameObject effect = (GameObject)GameObject.Instantiate(efSlowly2);
					effect.transform.parent = target.transform;
					effect.transform.localPosition = new Vector3(0, 0, -0.4f);
					target.SetSlowly(skillData.param);
					target.RefreshAttackTurnSpr();
				}
			}
			SoundManager.GetInstance().PlaySE(SoundManager.SE.SpecialSkill_Delay);
			yield break;
			
		case SkillData.Type.DeathWarrant:
			if (targets.Count <= 0)
			{
				yield break;
			}
			
			foreach (Enemy target in targets)
			{
				target.SetupBuff(Enemy.BuffType.DeathWarrant, 0, skillData.paramType, skillData.MakeAttributeBit(), skillData.param, 0);
			}
			// This case leaves the switch with break rather than yield break, and the routine ends
			// right after either way.
			break;

		}
	}

	/// <summary>
	/// Only RecoverPercent maps to ratio. Every other type maps to absolute value.
	/// </summary>
	public int GetSkillParamTypeFromCoop2P(RaidSkillData.SkillType rSkillType)
	{
		if (rSkillType == RaidSkillData.SkillType.RecoverPercent)
		{
			return (int)SkillData.ParamType.PARAM_TYPE_RATIO;
		}
		else
		{
			return (int)SkillData.ParamType.AbsoluteValue;
		}
	}	

	/*
	時限爆弾
	*/
	IEnumerator Coop2PSSTimeBom(MemberSkill skill)
	{
		Coop2PSkillTimeBomData _skill = (Coop2PSkillTimeBomData)(skill.data); 
		SkillData skillData = _skill.skillData;
		// The bomb lasts at least one turn, so a param2 of 0 or less becomes 1.
		int turn = Mathf.Max(skillData.param2, 1);

		List<Enemy> targets = EnemyManager.GetInstance().GetEnemys(_skill.targets);

		// The sender's position in the cooperative member list, or -1 if absent. It is stored on
		// each bomb buff.
		int userIndex = Coop2PManager.I.MemberDataList.FindIndex(it => it.memberID == skill.memberID);
		for (int i = 0; i < targets.Count; ++i)
		{
			Enemy target = targets[i];
			target.SetupBuff(Enemy.BuffType.TimeBom, _skill.baseDamage, skillData.paramType, skillData.param3, turn, 0, _skill.fixAdditiveDamage, _skill.buffDamageUpRate, _skill.buffDamageUpValue, -1, userIndex);
			
			// The entry effect is placed at the icon of the newest TimeBom buff on the enemy,
			// which SetupBuff just added. It is not activated if the effect, the buff or its icon
			// is missing.
			var effectOnEnemy = BattleSkillManager.GetInstance().SearchAndInstantiate("EF_CH_TimeBom_3D_Enemy_In");
			if(effectOnEnemy != null)
			{
				var buff = target.GetBuffLast(Enemy.BuffType.TimeBom);
				if(buff != null && buff.icon != null)
				{
					effectOnEnemy.transform.position = buff.icon.transform.position;
					effectOnEnemy.SetActive(true);
				}
			}
		}
		
		// The routine holds for five seconds no matter how many enemies were targeted.
		yield return new WaitForSeconds(5);
	}

	/*
	回答
	*/
		const float ANSWER_BALL_SPEED = 0.3f;
		/// <summary>
		/// Chooses the ball animation by the current quiz type. Judge-group quizzes get their own
		/// routine, and every other type gets the four-choice routine.
		/// </summary>
		Coroutine Coop2PSSAnswer(Coop2PSkillAnswerData skill)
		{
			var quizMan = QuizManager.GetInstance();
			var quizType = (Quiz.Type)quizMan.GetCurrentQuizType();
			switch (quizType)
			{
			case Quiz.Type.JudgeGroup:
				// jgが有る時は別モードを呼ぶ
				return StartCoroutine(_Coop2PSSAnswer_JudgeGroup(skill));
			default:
				// それ以外は従来処理
				return StartCoroutine(_Coop2PSSAnswer_Answer4(skill));
			}
		}
		/// <summary>
		/// Returns without effect when there are no targets. Otherwise it flies one ball per
		/// removed index to the matching choice, using indexes adjusted by AjustIndexList. An
		/// adjusted index outside the target list gets no ball, and its slot in the array stays
		/// null.
		/// </summary>
		IEnumerator _Coop2PSSAnswer_Answer4(Coop2PSkillAnswerData skill)
		{
			var quizMan = QuizManager.GetInstance();
			List<GameObject> targets = quizMan.GetSSAnswerTargetList();
			if (targets == null || targets.Count < 1)
			{//無ければ終了
				yield break;
			}

			Vector3 ballPos = GameManager.GetInstance().UICamera.ScreenToWorldPoint(new Vector3(200, 400, 100));

			int[] indextbl = quizMan.AjustIndexList(skill.removeIndexes);
			int SSParam = skill.removeIndexes.Length;

			// One random side, +90 or −90 degrees, is shared by all balls. Each ball's midpoint is
			// pushed up to 150 units along that rotated direction, so the paths bend.
			float direction = UnityEngine.Random.Range(0, 2) == 0 ? 90f : -90f;
			var _ball = new Ball[SSParam];
			var ballPrefab = Resources.Load("Prefabs/Battle/Effect/Ball");
			for (int i = 0; i < _ball.Length; ++i)
			{
				if (targets.Count <= indextbl[i] || indextbl[i] < 0)
				{//もし選択肢～に存在しない場合は飛ばす。
					continue;
				}
				var ballObj = (GameObject)GameObject.Instantiate(ballPrefab);
				_ball[i] = ballObj.GetComponent<Ball>();

				var target = targets[indextbl[i]];
				Vector3 endPos = target.transform.position + new Vector3(-191f, 0f, -10);
				Vector3 div = (endPos - ballPos) / 2f;
				Vector3 twist = Quaternion.AngleAxis(direction, div) * Vector3.forward;
				Vector3[] path = { ballPos, ballPos + div + twist * UnityEngine.Random.Range(0f, 150f), endPos };
				// OnAnswerBallHit is named as the hit handler on the QuizManager object, and the
				// target and skill attribute are handed to the ball.
				_ball[i].Setup(4, path, ANSWER_BALL_SPEED, "OnAnswerBallHit", target, quizMan.gameObject, false, skill.attr);

			}

			yield return new WaitForSeconds(ANSWER_BALL_SPEED);
			//宝玉がたまり切る前にしがち。
			SoundManager.GetInstance().PlaySE(SoundManager.SE.QuizDelete);
		}
		IEnumerator _Coop2PSSAnswer_JudgeGroup(Coop2PSkillAnswerData _skill)
		{
			// Clears leftovers from any earlier skill so hit callbacks line up with this skill's
			// balls.
			m_callbackQueue.Clear();
			
			GameManager gameMan = GameManager.GetInstance();
			var quizMan = QuizManager.GetInstance();
			List<GameObject> targets = quizMan.GetSSAnswerTargetList();
			if (targets == null) { yield break; }
			if (targets.Count <= 0) { yield break; }
			if (gameMan == null) { yield break; }
			
			// BattleCameraに取得元を合わせる
			Vector3 ballPos = gameMan.BattleCamera.WorldToScreenPoint(new Vector3(200, 400, 100));
			ballPos = new Vector3(ballPos.x, ballPos.y, 0);
			ballPos = gameMan.UICamera.ScreenToWorldPoint(ballPos);
			
			int SSParam = _skill.removeIndexes.Length;
			// Three removed indexes remove every choice. Otherwise the count is capped by the
			// number of choices. For example, 2 indexes with 4 choices remove 2, and 3 indexes
			// with 5 choices remove 5. Balls go to the first destroy_num targets in list order.
			bool isAllDelete = (SSParam == 3);
			int destroy_num = isAllDelete ? targets.Count : Mathf.Min(targets.Count, SSParam);
			
			float direction = UnityEngine.Random.Range(0, 2) == 0 ? 90f : -90f;
			// Every callback closure shares this array, and the loop fills it before any ball can
			// hit, so each callback sees the full set of choice numbers.
			int[] indexs = new int[destroy_num];
			
			var _ball = new Ball[destroy_num];
			var ballPrefab = Resources.Load("Prefabs/Battle/Effect/Ball");
			for (int i = 0; i < _ball.Length; ++i)
			{
				var ballObj = (GameObject)GameObject.Instantiate(ballPrefab);
				_ball[i] = ballObj.GetComponent<Ball>();
				
				var target = targets[i];
				Vector3 endPos = target.transform.position + new Vector3(0f, 0f, -10);
				Vector3 div = (endPos - ballPos) / 2f;
				Vector3 twist = Quaternion.AngleAxis(direction, div) * Vector3.forward;
				Vector3[] path = { ballPos, ballPos + div + twist * UnityEngine.Random.Range(0f, 150f), endPos };
				
				indexs[i] = target.GetComponent<JudgeGroupChoiceObject>().choiceNumber;

				var _callback = new OnCoop2PSSAnswerCallbackClass();
				_callback.m_targetObject = target;
				// In the Coop2PWaitMemberAnswer state only the guarded TryInvalid move is used. In
				// any other state the choices are moved directly.
				_callback.m_onCoop2PSSAnswerCallback = () =>
				{
					//coop2pの場合は、安全処理を挟む。
					if(QuizManager.GetInstance().RaidSkillState == QuizManager.State.Coop2PWaitMemberAnswer)
					{
						QuizManager.GetInstance().TryInvalidMoveChoiceObject_JudgeGroup(indexs);
					}
					else
					{
						QuizManager.GetInstance().SetMoveChoiceObjectJudgeGroup(indexs);
					}
				};
				m_callbackQueue.Enqueue(_callback);

				// The balls carry no target and call OnAnswerBallHitWithoutDestroy, which pairs
				// each hit with the next queued callback in order rather than with the ball that
				// hit.
				_ball[i].Setup(4, path, ANSWER_BALL_SPEED, "OnAnswerBallHitWithoutDestroy", null, quizMan.gameObject);
			}
			
			// The chosen choices are soft-locked right away, before any ball lands and triggers
			// the move.
			quizMan.SetSoftLockedBeforeForceMove(indexs);
			
			// 宝玉がたまり切る前にしがち。
			SoundManager.GetInstance().PlaySE(SoundManager.SE.QuizDelete);
		}
		//回答が当たったという演出だけ引っ張ってきたが、SSの時に当たった時の消滅をさせたくないのでコピペ。多分統合出来る。
		public void OnAnswerBallHitWithoutDestroy()
		{
			// Hits that come after the queue is empty do nothing.
			if (m_callbackQueue.Count < 1) { return; }
			var item = m_callbackQueue.Dequeue();
			
			// A death effect is placed at the queued choice without destroying it, stretched to
			// 145 by 20.
			GameObject deathObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/Death"));
			var trans = deathObj.transform;
			trans.position = item.m_targetObject.transform.position;
			trans.localScale = new Vector3(145, 20, 1);
			
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Kill, -1);

			//quizManとの干渉もあるので、ここで呼ぶ。そこまで時間がずれるわけじゃないので、ボールが当たったタイミングでの方が良いって理由が無ければこれで。
			if(item.m_onCoop2PSSAnswerCallback != null)
			{
				// All callbacks from one skill carry the same array, so each hit passes the full
				// set of chosen choices.
				item.m_onCoop2PSSAnswerCallback();
			}
		}

		//スキルで回答が封じられているか
		public bool IsDisabledSelectAnswerBySS()
		{
			// True only while the front skill is an Answer skill. It stays true until the caller
			// dequeues that entry, not just while the skill plays.
			if(m_memberSkill.Count == 0)
			{
				return false;
			}
			var item = m_memberSkill[0];
			if(item.data.skillType == RaidSkillData.SkillType.Answer)
			{
				return true;
			}
			return false;
		}
}
