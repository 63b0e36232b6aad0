/*
 * Decides whether a card's special skill can fire right now, opens the info, status and charge
 * dialogs tied to special skills, and moves battle UI around a skill and wraps up after it.
 * IsSpSkillAvailable checks the skill by type against enemy, deck and card state.
 * CallChargeSSDialog combines that result with IsSpSkillAvailableByStateBackupAndSkillType to pick
 * one of four dialogs. Each dialog opener copies state into state_backup and switches to
 * State.SpecialSkillDialog before spawning the dialog prefab. sSkillCard is shared: the info and
 * charge-execute dialogs set it, and FinishSSkill reads it before starting a finishing coroutine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Returns whether the skill is usable, dispatched on skill_type. The isSpSkillAvailable
	/// argument is a prior result. Only Dispel and unlisted types read it. Every other case
	/// overwrites it, so passing false there changes nothing.
	/// </summary>
	private bool IsSpSkillAvailable(Card sSkillCard, SkillData spSkillData, SkillData.Type skill_type, bool isSpSkillAvailable = true){
		switch(skill_type){
		case SkillData.Type.Slowly:
			isSpSkillAvailable = EL_Singleton<EnemyManager>.GetInstance ().IsValidSlowly ();
			// The per-target check only narrows a true global result. It runs when target equals 2
			// and the player picked an enemy by hand, so a false global result stands as it is.
			if(isSpSkillAvailable && spSkillData.target == 2 && sSkillCard.HasManualTarget()){//ターゲットしたエネミーが足止め不可能?
				isSpSkillAvailable = sSkillCard.IsValidSlowlyTargetingEnemy ();
			}
			break;
		case SkillData.Type.Resurrection:
			if(EL_Singleton<GameManager>.GetInstance().IsDefender()){
				// Defender mode also accepts raid members, coop 2P mode also accepts partner
				// members, and any other mode checks only the card's own side. The PowerUp and
				// Reraise cases below use the same three-way split.
				isSpSkillAvailable = sSkillCard.IsValidResurrection () || sSkillCard.IsValidResurrectionRaidMember ();
			}else if(EL_Singleton<GameManager>.GetInstance().IsCoop2P()){
				isSpSkillAvailable = sSkillCard.IsValidResurrection () || sSkillCard.IsValidResurrectionCoop2PMember();
			}else{
				isSpSkillAvailable = sSkillCard.IsValidResurrection ();
			}
			break;
		case SkillData.Type.PowerUp:
		case SkillData.Type.SingleAttrPowerUp:
			if (EL_Singleton<GameManager>.GetInstance().IsDefender ()) {
				isSpSkillAvailable = sSkillCard.IsValidSkillToDeck () || sSkillCard.IsValidSkillToRaidMember();
			} else if (EL_Singleton<GameManager>.GetInstance().IsCoop2P ()) {
				isSpSkillAvailable = sSkillCard.IsValidSkillToDeck () || sSkillCard.IsValidSkillToCoop2PMember ();
			} else {
				isSpSkillAvailable = sSkillCard.IsValidSkillToDeck ();
			}
			break;
		case SkillData.Type.ChargeAndDelay:
			{
				isSpSkillAvailable = EL_Singleton<EnemyManager>.GetInstance ().IsValidSlowly ();
				if( isSpSkillAvailable && spSkillData.target == 2 && sSkillCard.HasManualTarget() ) { //ターゲットしたエネミーが足止め不可能?
					isSpSkillAvailable = sSkillCard.IsValidSlowlyTargetingEnemy();
				}
				// When no enemy can be slowed, the skill is still allowed if at least one deck
				// card has a skill that is neither active nor charged.
				if (!isSpSkillAvailable) {
					//クールタイム進行していないカード
					bool charge_target_is_not_own = sSkillCard.param.spSkillData.param3 != 1;
					bool is_accepted_incomplete_cool_down_card = false;
					foreach (Card card in EL_Singleton<DeckManager>.GetInstance().GetCardList()) {
						//クールカードで自己充填は対象外
						if (charge_target_is_not_own && sSkillCard == card) {
							continue;
						}
						// Rarity 11 cards are judged by IsAdsSkillActive and others by
						// IsSSkillActive. For example, a card with the flag false and
						// isSkillCharged false gives !(false || false) = true, so the loop stops
						// early.
						if(card.param.rarity == 11){
                            is_accepted_incomplete_cool_down_card |= !(card.IsAdsSkillActive() || card.param.isSkillCharged);
						}
						else {
                            is_accepted_incomplete_cool_down_card |= !(card.IsSSkillActive() || card.param.isSkillCharged);
						}
						if (is_accepted_incomplete_cool_down_card) {//1枚でも完了していないカードがあれば実行できる
							break;
						}
					}
					// On this path isSpSkillAvailable is false, so the OR makes the result equal
					// to the scan result.
					isSpSkillAvailable |= is_accepted_incomplete_cool_down_card;
				}
			}
			break;
		case SkillData.Type.Dispel:
			if (isSpSkillAvailable) {
				// This only narrows a true incoming value. The bit flag built from the skill and
				// the card decides whether any enemy can be dispelled.
				isSpSkillAvailable = EL_Singleton<EnemyManager>.GetInstance().IsValidDispel (SpecialSkill_Dispel.GetDispelBitFlagAddConditionAndAwakeParam(spSkillData,sSkillCard));
			}
			break;
		case SkillData.Type.Reraise:
			if(EL_Singleton<GameManager>.GetInstance().IsDefender()){
				isSpSkillAvailable = sSkillCard.IsValidReraise () || sSkillCard.IsValidReraiseRaidMember ();
			}else if(EL_Singleton<GameManager>.GetInstance().IsCoop2P()){
				isSpSkillAvailable = sSkillCard.IsValidReraise () || sSkillCard.IsValidReraiseCoop2PMember();
			}else{
				isSpSkillAvailable = sSkillCard.IsValidReraise ();
			}
			break;
		case SkillData.Type.Berserk:
			{
				// Left/right targeting needs a valid neighbour (false selects the non-attribute
				// check). Any other target is always usable.
				if (SkillData.IsTargetPartyMemberLeftRight(sSkillCard.param.spSkillData.target)) {
					isSpSkillAvailable = sSkillCard.IsValidSkillToLeftRight(sSkillCard, false);
				}else{
					isSpSkillAvailable = true;
				}
				break;
			}
		case SkillData.Type.Haste:
			{
				// Haste has no enemy check, so availability is only the scan result. An empty
				// target list yields false.
				bool is_accepted_incomplete_cool_down_card = false;
				List<Card> target_list;
				if (SkillData.IsTargetPartyMemberLeftRight(sSkillCard.param.spSkillData.target))
				{
					target_list = EL_Singleton<DeckManager>.GetInstance().GetCardListLeftRight(sSkillCard);
				}
				else
				{
					target_list = EL_Singleton<DeckManager>.GetInstance().GetCardList();
				}
				foreach(Card card in target_list){
					//クールタイム進行していないカード
					if(sSkillCard.param.spSkillData.param3 != 1 && sSkillCard == card){
						continue;
					}
					// Dead cards are skipped only in left/right mode. In whole-deck mode a dead
					// card can still count as incomplete.
					if (SkillData.IsTargetPartyMemberLeftRight(sSkillCard.param.spSkillData.target) && card.IsDead())
					{
						continue;
					}
					if(card.param.rarity == 11){
                        is_accepted_incomplete_cool_down_card |= !(card.IsAdsSkillActive() || card.param.isSkillCharged);
					}
					else {
                        is_accepted_incomplete_cool_down_card |= !(card.IsSSkillActive() || card.param.isSkillCharged);
					}
					if (is_accepted_incomplete_cool_down_card) {//1枚でも完了していないカードがあれば実行できる
						break;
					}
				}
				// Unlike ChargeAndDelay, the result is assigned, not OR-ed, so an incoming true is
				// discarded.
				isSpSkillAvailable = is_accepted_incomplete_cool_down_card;
				break;
			}
		case SkillData.Type.DeathWarrant:
			// Same narrowing pattern as Slowly: a manually targeted single enemy (target 2) must
			// itself accept the death warrant.
			isSpSkillAvailable = EL_Singleton<EnemyManager>.GetInstance().IsValidDeathWarrant(spSkillData);
			if(isSpSkillAvailable && spSkillData.target == 2 && sSkillCard.HasManualTarget()){//ターゲットしたエネミーが死の宣告不可能?
				isSpSkillAvailable = sSkillCard.IsValidDeathWarrantTargetingEnemy(spSkillData);
			}
			break;
		case SkillData.Type.TimeBom:
			// Same pattern for the time bomb, with a global check first and then the manually
			// picked enemy.
			isSpSkillAvailable = EL_Singleton<EnemyManager>.GetInstance().IsValidTimeBom(spSkillData);
			if(isSpSkillAvailable && spSkillData.target == 2 && sSkillCard.HasManualTarget()){//ターゲットしたエネミーが時限爆弾不可能?
				isSpSkillAvailable = sSkillCard.IsValidTimeBomTargetingEnemy(spSkillData);
			}
			break;
		case SkillData.Type.SingleAttrBerserk:
			if (SkillData.IsTargetPartyMemberLeftRight(sSkillCard.param.spSkillData.target))
			{
				isSpSkillAvailable = sSkillCard.IsValidSkillToLeftRight(sSkillCard, true);
			}
			else if (spSkillData.target == 1)
			{
				// For target 1, the skill needs at least one deck card matching the skill's
				// attribute bits. With no DeckManager the count stays 0 and the skill is
				// unavailable.
				int count = 0;
				if (EL_Singleton<DeckManager>.IsValid())
				{
					count = EL_Singleton<DeckManager>.GetInstance().GetSingleAttrCardCount(spSkillData.MakeAttributeBit());
				}
				isSpSkillAvailable = (count > 0);
			}
			else
			{
				// Every other target value is treated as usable without any check.
				isSpSkillAvailable = true;
			}
			break;
		default:
			break;
		}
		return isSpSkillAvailable;
	}

	#region SSKILL
	/// <summary>
	/// Shows a card's special skill text with the answers remaining. It sets sSkillCard and saves
	/// the current state before switching to the dialog state.
	/// </summary>
	public void CallSSInfoDialog(Card card, int rarity = 1, bool playSE = true){
		bool set_se_flg = false;
		sSkillCard = card;
		state_backup = state;
		SetState(State.SpecialSkillDialog);
		GameObject dialog = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = DialogPosition;
		EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate (DelegateClosedSSkillInfoDialog);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		// The null test comes first, so HasValidSpSkillData is never reached for a missing skill.
		if(card.param.spSkillData == null || false == card.param.HasValidSpSkillData())
		{
			set_se_flg = true;
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_NONE"), GameString.GetString("CARD_NONE_SPSKILL"), card, m_showCardHp);
		}
		else
		{
			// Remaining count is timing minus currentSPTurn. For example, timing 5 and
			// currentSPTurn 3 shows 2.
			int turn = (int)(card.param.spSkillData.timing) - (int)(card.param.currentSPTurn);
			int turn2 = 0;
			if(rarity == 11)//3枚目
			{
				// Only the rarity 11 path reads the advanced skill, using the same currentSPTurn.
				turn2 = (int)(card.param.m_advancedSpSkillData.timing) - (int)(card.param.currentSPTurn);
			}
			if(rarity < 11)//2枚以下
			{
				set_se_flg = true;
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, sSkillCard.param.spSkillData.name, sSkillCard.param.spSkillData.text + "\n" + string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_ANSWER_NUM"), turn), false, true, card, m_showCardHp);
			}
			else//3枚目
			{
				set_se_flg = true;
				// turn_sum marks which skills are ready: 1 when the first count is 0 and 2 when
				// the second is 0. For example, turn 0 and turn2 3 give 1, and both at 0 give 3.
				int turn1_check = turn != 0 ? 0 : 1;
				int turn2_check = turn2 != 0 ? 0 : 2;
				int turn_sum = turn1_check + turn2_check;
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, sSkillCard.param.spSkillData.name, sSkillCard.param.spSkillData.text + "\n" + string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_ANSWER_NUM"), turn), sSkillCard.param.m_advancedSpSkillData.text + "\n" + string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_ANSWER_NUM"), turn2), turn_sum, card, m_showCardHp);
			}
		}
		// Every branch above sets set_se_flg, so in practice playSE alone decides the sound.
		if(set_se_flg)
		{
			if(playSE)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
			}
		}
	}
	/// <summary>
	/// Shows a supporter's skill and its remaining count. It returns before touching state when the
	/// supporter has no skill.
	/// </summary>
	public void CallSupporterSkillDialog(Supporter supporter){
		SkillData skillData = supporter.GetSpSkillData ();
		if (skillData == null) {
			return;
		}
		DialogManager manager = EL_Singleton<DialogManager> .GetInstance ();
		int turn = (int)(skillData.timing) - (int)(supporter.CurrentSpTurn);
		state_backup = state;
		SetState(State.SpecialSkillDialog);
		GameObject dialog = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = DialogPosition;
		// This close callback puts state back to the value saved before the dialog opened.
		EL_Singleton<DialogManager> .GetInstance ().SetOnCloseCompleteDelegate ((int _result) => {
			state = state_backup;
		});
		manager.SetAutoDestroy(true);
		// No card is passed and the HP display flag is false, so the dialog shows only text.
		manager.SetDialogInfo(DialogManager.TYPE_OK, skillData.name, skillData.text + "\n" + string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_ANSWER_NUM"), turn), false, false, null, false);
	}
	/// <summary>
	/// Shows addString in an untitled dialog. The supporter's skill acts only as a gate here, and
	/// closing runs the enemy-info close handler.
	/// </summary>
	public void CallUsageSupporterSkillDialog(Supporter supporter, string addString)
	{
		SkillData skillData = supporter.GetSpSkillData ();
		if (skillData == null) {
			return;
		}

		DialogManager manager = EL_Singleton<DialogManager>.GetInstance ();
		state_backup = state;
		SetState(State.SpecialSkillDialog);
		GameObject dialog = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = DialogPosition;
		EL_Singleton<DialogManager> .GetInstance ().SetOnCloseCompleteDelegate (DelegateClosedEnemyInfoDialog);
		manager.SetAutoDestroy(true);
		DialogInfo   turn_dialog_info 	= new DialogInfo(1, string.Empty, addString, false );
		manager.SetDialogInfo(turn_dialog_info);
	}

	// ダイアログ表示の共通処理 
	private void CallSSDialog(Card card, string title, string body, int type = 1, bool playSE = true) {
		// Shared by the Call...SSDialog wrappers below. The state is saved here, so wrappers must
		// not switch state themselves before calling it.
		state_backup = state;
		SetState(State.SpecialSkillDialog);
		var dialog = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = DialogPosition;
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(DelegateClosedSSkillInfoDialog);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(type, title, body, card, m_showCardHp);
		if (playSE) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
		}
	}
	public void CallStunSSDialog(Card card, int turn, bool playSE = true){
		var title = GameString.GetString("BATTLE_STUN_TITLE");
		// turn fills the {0} placeholder of the localized body.
		var body = string.Format(GameString.GetString("BATTLE_SKILL_STUN_TITLE"), turn); //{0}ターンの間、敵は怯えて行動できない
		CallSSDialog(card, title, body, 1, playSE);
	}
	public void CallSpSupportSSDialog(Card card, int turn, bool playSE = true){
		var title = GameString.GetString("BATTLE_SPSUPPORT_TITLE");
		var body = string.Format(GameString.GetString("BATTLE_SPSUPPORT_BODY"), turn);//{0}ターンの間、味方はゲスト召喚を行います
		CallSSDialog(card, title, body, 1, playSE);
	}
	public void CallAbsoluteGuardSSDialog(Card card, int turn, bool playSE = true){
		var title = GameString.GetString("BATTLE_ABSOLUTEGUARD_TITLE");
		var body = string.Format(GameString.GetString("BATTLE_ABSOLUTEGUARD_BODY"), turn);//{0}ターンの間、味方は攻撃を受けません
		CallSSDialog(card, title, body, 1, playSE);
	}
	public void CallActionReflectionSSDialog(Card card, int turn, bool playSE = true){
		var title = GameString.GetString("BATTLE_ACTIONREFLECTION_TITLE");
		var body = string.Format(GameString.GetString("BATTLE_ACTIONREFLECTION_BODY"), turn);//{0}ターンの間、行動カードを反射します
		CallSSDialog(card, title, body, 1, playSE);
	}
	public void CallFearStunSSDialog(Card card, bool playSE = true){
		var title = GameString.GetString ("BATTLE_STUN_TITLE");
		//ターンの間、敵は恐怖で行動できない, %s="怯え"
		var body = string.Format (GameString.GetString ("BATTLE_SKILL_FEAR_STUN_TITLE") ?? "{0}",
		                          GameString.GetString ("ENEMY_SKILL_Fear") ?? string.Empty);
		// With the ?? fallbacks above, a missing format string leaves only the fear label as the
		// body. If both strings are missing, the body is empty instead of passing null to
		// string.Format.
		CallSSDialog (card, title, body, 1, playSE);
	}
	public void CallStealSSDialog(Card card, bool playSE = true){
		var title = GameString.GetString("BATTLE_SSSTEAL_TITLE");//カード奪い返し
		var body = GameString.GetString("BATTLE_SSSTEAL_BODY");//奪われたカードを取り返した!
		CallSSDialog(card, title, body, 1, playSE);
		// This must run after CallSSDialog, which creates the dialog that is then flagged as a
		// steal dialog.
		Dialog dialog = EL_Singleton<DialogManager>.GetInstance ().GetDialog () as Dialog;
		dialog.SetSSSteal ();
	}
	public void CallFreezeAnswerTimeDialog(Card card, bool playSE = true){
		var title = GameString.GetString("BATTLE_FREEZE_ANSWERTIME_TITLE");//封印：デバフ【縛魔】
		var body = GameString.GetString("BATTLE_FREEZE_ANSWERTIME_BODY");//一部のスキル以外の回答時間が延びません。
		CallSSDialog(card, title, body, 1, playSE);
	}
	public void CallChargeSSDialog(Card card, int turn, bool playSE = true)
	{
		// ゲージ充填済みフラグ
		if (card.IsPlayChargeComplete) {
			// An already completed charge exits before any state change, so no dialog or sound
			// follows.
			return;
		}

		this.state_backup	=	this.state;
		this.SetState(State.SpecialSkillDialog);

		//  スキルデータ取得
		SkillData    skill_data		=	EL_Singleton<DeckManager>.GetInstance().SearchSkillData( null, card.param.chargeSkillId, -1 );
		bool		is_defender		=	EL_Singleton<GameManager>.GetInstance().IsDefender();
		bool		is_coop_2p		=	EL_Singleton<GameManager>.GetInstance().IsCoop2P();
		bool		is_turn_zero	=	( turn <= 0 );
		// Outside defender and coop 2P modes this is true, so the other-player branch below cannot
		// match.
		bool		is_my_self		=	CheckSelectorMySelfDefenderAndCoop2();
		bool		is_other_player	=	false;
		if( card != null && card.GetSpSkillData() != null && skill_data != null ) {
			is_other_player		=	SkillData.CanUseRaidOtherPlayerTurn( skill_data );
		}

		bool is_active = false;
		if ((card != null) && (card.GetSpSkillData () != null) && (skill_data != null)) {
			SkillData.Type skillType = (SkillData.Type)skill_data.type;
			// is_active starts false and flows through both checks in order. The second check
			// receives the first's result, which matters for Dispel and unlisted types that keep
			// their input.
			is_active = this.IsSpSkillAvailableByStateBackupAndSkillType (skill_data, skillType, is_active);
			is_active = this.IsSpSkillAvailable (card, skill_data, skillType, is_active);
		}
		bool is_invalid_condition_special_skill_answer = false;
		// Type 4 skills opened during Quiz state carry an extra flag into the not-active dialog
		// when IsValidSpecialSkillAnswer fails.
		if ((state_backup == State.Quiz)
		   && (skill_data != null)
		   && (skill_data.type == 4)
		   && (IsValidSpecialSkillAnswer() == false)) {
			is_invalid_condition_special_skill_answer = true;
		}

		//  ダイアログ作成
		GameObject			dialog_object	=	(GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		dialog_object.transform.parent				=	EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog_object.transform.localPosition		=	DialogPosition;
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

		SkillData			copy_skill_data		=	null;
		string				skill_name			=	skill_data.name;
		// Copy-action cards show the copied skill's name as the title. The copied data is also
		// passed to the not-active dialog.
		if( card.IsCopyActionSkill() ) {
			copy_skill_data	=	card.GetSpSkillData();
			skill_name	=	copy_skill_data.name;
		}

		DialogManager		dialog_manager		=	EL_Singleton<DialogManager>.GetInstance();
		string				dialog_body_text	=	string.Empty;
		string				dialog_title_text	=	GameString.GetString( "BATTLE_CHARGE_TITLE" );
		int					dialog_type			=	1;
		bool				is_active_ss_mode	=	false;
		// Branch order matters. Remaining turns give a countdown. A finished charge in defender or
		// coop mode, owned by another selector and not usable on others' turns, gives a completion
		// notice. An unusable skill gives the not-active dialog. Otherwise the execute dialog
		// opens.
		if( is_turn_zero == false ) {
			//  スキル発動ダイアログ (ターン数に応じてメッセージ変更表示)
			dialog_manager.SetOnCloseCompleteDelegate( DelegateClosedSSkillInfoDialog );
			dialog_body_text	=	string.Format( GameString.GetString( "BATTLE_SKILL_CHARGE_TITLE" ), turn );
		}
		else if( is_turn_zero == true && ( is_defender == true || is_coop_2p == true ) && is_my_self == false && is_other_player == false ) {
			//  スキル発動ダイアログ (他プレイヤーのスキル発動表示)
			dialog_manager.SetOnCloseCompleteDelegate( DelegateClosedSSkillInfoDialog );
			dialog_body_text	=	GameString.GetString( "BATTLE_SKILL_CHARGE_COMPLETE" );
		}
		else if( is_turn_zero == true && is_active == false ) {
			//  スキル発動ダイアログ (カード情報表示)
			dialog_manager.SetOnCloseCompleteDelegate( DelegateClosedSSkillInfoDialog );
			// This returns early, so this path neither hides the raid wait dialog nor plays the
			// sound.
			OpenSkillNotActiveDialog( card, copy_skill_data, (SkillData.Type)skill_data.type, card.param.rarity, skill_data, is_invalid_condition_special_skill_answer );
			return;
		}
		else {
			// スキル発動ダイアログ (チャージスキル実行)
			dialog_manager.SetOnCloseCompleteDelegate( DelegateClosedChargeSkillDialog );
			// sSkillCard is set only on the execute path, where closing runs the charge-skill
			// handler instead of the info handler.
			sSkillCard			 =	card;
		    dialog_title_text	=	skill_name;
			dialog_body_text 	=	skill_data.text;
		    dialog_body_text	+=	"\n\n"+GameString.GetString( "BATTLE_SKILL_CHARGE_COMPLETE_EXEC" );
		    dialog_type			=	2;
		    is_active_ss_mode	=	true;
		}

		if( EL_Singleton<GameManager>.GetInstance().IsDefender() ) {
			// In defender mode the raid turn list's wait dialog is hidden so the charge dialog is
			// not covered.
			m_raidBattleTurnList.ShowWaitDialog( false );
		}
		dialog_manager.SetDialogInfo( dialog_type, dialog_title_text, dialog_body_text, card, m_showCardHp );
		if( is_active_ss_mode ) {
			Dialog    dialog    =    ( dialog_manager.GetDialog() as Dialog );
			if( dialog != null ) {
				// Only the execute dialog, whose body holds the skill text plus a prompt, gets the
				// smaller fixed text size.
				dialog.SetTextSize( 19 );
			}
		}
		if( playSE ) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
		}
	}

	public void CallMultipleQuizSSDialog(Card card, int turn, bool playSE = true){
		var title = GameString.GetString("BATTLE_MULTIPLEQUIZ_TITLE");//強化：早駆剣
		var body = string.Format(GameString.GetString("BATTLE_MULTIPLEQUIZ_BODY"), turn);//敵の攻撃が{0}どおり集中する
		CallSSDialog(card, title, body, 1, playSE);
	}
	public void CallCountStopSSDialog(Card card, int turn, bool playSE = true){
		var title = GameString.GetString("BATTLE_COUNTSTOP_TITLE");//強化：背水
		var body = string.Format(GameString.GetString("BATTLE_COUNTSTOP_BODY"), turn);//敵の攻撃が集中しなくなる
		CallSSDialog(card, title, body, 1, playSE);
	}
	public void CallPanelBomberSSDialog(Card card, bool playSE = true){
		var title = GameString.GetString("BATTLE_NO_EXPLOSION_PANEL_TITLE");//パネルボーナス消滅
		var body = GameString.GetString("BATTLE_NO_EXPLOSION_PANEL_BODY");//爆裂で消滅しなくなる。
		CallSSDialog(card, title, body, 1, playSE);
	}

	/// <summary>
	/// Starts true. Defender mode asks CheckSelectorMyself. Coop 2P is checked afterwards, so if
	/// both modes report true, the coop result wins.
	/// </summary>
	private bool CheckSelectorMySelfDefenderAndCoop2()
	{
		bool is_my_self = true;
		if( EL_Singleton<GameManager>.GetInstance().IsDefender() ) {
			is_my_self = CheckSelectorMyself();
		}
		if( EL_Singleton<GameManager>.GetInstance().IsCoop2P() ) {
			is_my_self = CheckSelectorMyself_Coop2P();
		}

		return is_my_self;
	}

	public void CallConfuseSSDialog(Card card, int turn, bool playSE = true){
		var title = GameString.GetString("BATTLE_CONFUSE_TITLE");//混乱
		var body = string.Format(GameString.GetString("BATTLE_SKILL_CONFUSE_TITLE"), turn);//{0}ターンの間、敵の妨害グレードアップ
		CallSSDialog(card, title, body, 1, playSE);
	}

	public void CallInvalidConditionSSDialog(Card card, bool isAdvSpSkill)
	{
		// Picks the advanced or normal skill whose activation condition failed.
		SkillData skill = (isAdvSpSkill) ? card.param.m_advancedSpSkillData : card.param.spSkillData;
		bool is_same_copy_SPSkill_already_used = false;
		if (card.IsCopyActionSkill())
		{
			// Copy-action cards describe the last executed special skill when one exists.
			SkillData	target_skill_data	=	EL_Singleton<DeckManager>.GetInstance().SearchLastExecSpSkillData(null);
			if( target_skill_data != null ) {
				skill	=	target_skill_data;
			}
			var plstatus = EL_Singleton<PlayersStatus>.GetInstance();
			// When the copy-spec switch is on and the same skill type was already copied this
			// turn, the same-copy message replaces the condition text.
			if (plstatus.GetIsChangeSkillCopySpecification() && card.IsCopySameSkillTypeAtTheSameTurn())
			{
				is_same_copy_SPSkill_already_used = true;
			}
		}
		string body = GetInvalidConditionDescription(skill);
		if (is_same_copy_SPSkill_already_used) {
			body = GameString.GetString("SPECIAL_SKILL_DISABLE_SAME_COPYACTION");
		}

		// No description means no dialog and no state change. An example is a condition outside
		// the four handled types.
		if (string.IsNullOrEmpty(body)) {
			return;
		}

		state_backup = state;
		SetState(State.SpecialSkillDialog);

		GameObject dialog = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		dialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		dialog.transform.localPosition = DialogPosition;
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(DelegateClosedSSkillInfoDialog);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, (skill == null)? card.param.spSkillData.name: skill.name, body, false, true, card, m_showCardHp);
	}

	string GetInvalidConditionDescription(SkillData skill)
	{
		string body = null;
		// Only HP upper, HP lower, usage count and leader conditions produce text. Every other
		// condition returns null.
		switch ((SkillData.Condition)skill.condition)
		{
			case SkillData.Condition.HPUpper:
				body = string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_HPUPPER"), skill.conditionParam);
				break;
			case SkillData.Condition.HPLower:
				body = string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_HPLOWER"), skill.conditionParam);
				break;
			case SkillData.Condition.UsageCount:
				body = string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_USAGE_COUNT"), skill.conditionParam);
				break;
			case SkillData.Condition.IsLeader:
				body = GameString.GetString("SPECIAL_SKILL_DISABLE_LEADER");
				break;
			default:
				break;
		}
		return body;
	}
	#endregion

	public void HideWindowForNPCSkill()
	{
		// Moves the deck off screen and slides the answer window down to local y -700 over 0.5
		// seconds.
		EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.OffScreen);
		iTween.MoveTo(AnswerWindow.gameObject, iTween.Hash("y", -700f, "islocal", true, "time", 0.5f,	"absoluteapply", true));
	}
	public void ShowWindowFromNPCSkill()
	{
		// Reverses HideWindowForNPCSkill by collecting the deck and returning the answer window to
		// local y -450.
		EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Collect_QuestionOut);
		iTween.MoveTo(AnswerWindow.gameObject, iTween.Hash("y", -450f, "islocal", true, "time", 0.5f, "absoluteapply", true));
	}
	public void MoveWindowForSpecialSkill(bool is_attack)
	{
		// On attack the deck drops to -300 and the answer window to -800 whatever the saved state.
		// The target panel plays Out only when the skill started from Quiz state.
		if(is_attack){
			if(state_backup == State.Quiz)
			{
				GameObject target_panel = GetTargetUIPanel();
				target_panel.animation.Play("Out");
			}
			iTween.MoveTo(EL_Singleton<DeckManager>.GetInstance().gameObject, iTween.Hash("y", -300f, "islocal", true, "time", 0.5f, "absoluteapply", true));
			//必殺技の演出をしている最中に「答える」のボタンが押せないように下に移動
			iTween.MoveTo(AnswerWindow.gameObject, iTween.Hash("y", -800f, "islocal", true, "time", 0.5f,	"absoluteapply", true));
		}else{
			// Without an attack, nothing moves unless the skill started from Quiz state. In that
			// case the deck eases back to y 0.
			if(state_backup == State.Quiz)
			{
				GameObject target_panel = GetTargetUIPanel();
				target_panel.animation.Play("Out");
				iTween.MoveTo(EL_Singleton<DeckManager>.GetInstance().gameObject, iTween.Hash("y", 0f, "islocal", true, "time", PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION, "easetype", iTween.EaseType.easeInOutQuad, "absoluteapply", true));
			}
		}
	}
	/// <summary>
	/// Same as MoveWindowForSpecialSkill, except the deck is never moved.
	/// </summary>
	public void MoveQuizWindowForSpecialSkill(bool is_attack)
	{
		if(is_attack){
			if(state_backup == State.Quiz)
			{
				GameObject target_panel = GetTargetUIPanel();
				target_panel.animation.Play("Out");
			}
			iTween.MoveTo(AnswerWindow.gameObject, iTween.Hash("y", -800f, "islocal", true, "time", 0.5f,	"absoluteapply", true));
		}else{
			if(state_backup == State.Quiz)
			{
				GameObject target_panel = GetTargetUIPanel();
				target_panel.animation.Play("Out");
			}
		}
	}

	public void FinishSSkill(bool isNeedFixCameraPosition, SkillData.Type spSkillType, bool isThrough, bool isChargeSkill = false, bool isFastSkill = false)
	{
		if(sSkillCard != null)
		{
			// The inverse-attribute view is refreshed before either finishing coroutine starts.
			sSkillCard.CheckInverseAttrView();
		}

		// Defender and single 3D battles take the raid coroutine, which also receives the skill
		// type, charge and through flags. The other path uses only the camera and fast flags.
		if (gameMan.IsDefender() || gameMan.IsSingle3dBattle()) {
			StartCoroutine (_RaidFinishSSkill(isNeedFixCameraPosition, spSkillType, isChargeSkill, isThrough, isFastSkill));
		} else {
			StartCoroutine (_FinishSSkill (isNeedFixCameraPosition, isFastSkill));
		}
	}

	private void OnCompleteSSkillPostProcess(bool isFastSkill){
		AppearCamAttachObj(false);
		EL_Singleton<EnemyManager>.GetInstance().SetActiveTimeBomBuff(true);
		// Morale enhancement is not refreshed while an enemy panic action runs.
		if (!IsEnemyPanicActionRunning()){
			EL_Singleton<DeckManager>.GetInstance ().UpdateMoraleEnhance ();
		}
		UpdateBuffFearState ();
		// After a fast skill, legend mode is activated only when the current question has a
		// non-default correct state. With no question, or a default state, legend mode is set up
		// with null.
		if (isFastSkill) {
			if (this.m_question == null) {
				EL_Singleton<DeckManager>.I.SetupLegendMode (null);
				return;
			}
			Quiz.CorrectState correctState = this.m_question.GetCorrectState ();
			if (correctState != default(Quiz.CorrectState)) {
				EL_Singleton<DeckManager>.I.ActivateLegendModeByOtherProc ();
			} else {
				EL_Singleton<DeckManager>.I.SetupLegendMode (null);
			}
		}
	}
}
