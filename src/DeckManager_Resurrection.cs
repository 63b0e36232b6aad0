/*
 * Manages the party's battle cards: reviving dead cards (all at once, by attribute mask, or a
 * single target), healing them, applying timed buffs such as reraise, reflection and power-up, and
 * answering per-card state queries and UI toggles. Most revival paths pick cards from m_cards by
 * testing (1 << attribute) against a targetAttr bitmask. They work out a flat or percentage
 * amount, spawn the SS_raise effect under the card, and then call OnCompleteResurrectionAll. That
 * finisher shares m_risedCardList with RegisterRisedCard and UnRegisterRisedCard, and it empties
 * the list after it has processed the cards registered there. SetResurrectionAll also rebuilds
 * m_cards from m_defaultDeckCards, makes the saver card the escape card and writes the deck IDs to
 * PlayersStatus.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class DeckManager : EL_Singleton<DeckManager>
{
	/// <summary>
	/// Searches GetCardListAll rather than m_cards, skips cards with no param, and returns the
	/// first card whose param id matches; List.Find returns null when nothing matches.
	/// </summary>
	Card GetCardByID( long id )
	{
		var cardList = GetCardListAll ();
		return cardList.Find (card => {
			return (card.param != null && card.param.id == id);
		});
	}

	/// <summary>
	/// Collects param ids in m_cards order and skips empty slots (null param); SetResurrectionAll
	/// stores the result as status.deckCardID.
	/// </summary>
	List<long> GetDeckCardID()
	{
		List<long> id = new List<long>();
		foreach( var card in m_cards )
		{
			if( card.param != null )
				id.Add( card.param.id );
		}
		return id;
	}

	//カード全ての蘇生
	public void SetResurrectionAll()
	{
		// Runs over every card before any HP is restored, forcing special skills active and
		// clearing both sp-skill-ok flags.
		SetSpecialSkillActive();
		List<Card> cardList = GetCardListAll();

		foreach( var card in cardList )
		{
			// When the escape card and the saver card are the same object, it is treated only as
			// the saver.
			bool    isEscapeCard       = card == m_escapeCard && card != m_saverCard;
			bool    isSaver            = card == m_saverCard;

			if ( null == card.param )
			{
				continue;
			}

			// Max HP is reset first, so the health passed to SetResurrection below is read after
			// the reset, giving a full-HP revive.
			card.param.ResetHpMax();

			if ( isEscapeCard )
				card.SetAttackActive(true, false);

			card.SetResurrection( (int)card.param.health, isSaver );
			card.m_isDied = false;
		}


		//エスケープカードをデフォルトデッキの最後尾に戻す
		if( m_escapeCard != m_saverCard )
		{
			// This must run before m_escapeCard is overwritten below; after that assignment the
			// field refers to the saver card.
			m_escapeCard.gameObject.SetActive( true );
			m_escapeCard.state = Card.State.Idle;
			m_escapeCard.cardObject.transform.localPosition = new Vector3(0,10,0);
		}

		//デッキカード情報を最初の状態に書き換え
		m_cards.Clear();
		// m_cards is replaced with the default deck contents, so cards added to the list during
		// battle are dropped from it.
		m_cards.AddRange( m_defaultDeckCards );

		//エスケープカード設定
		m_escapeCard = m_saverCard;

		//エスケープカード設定
		if( HasEscapeCard )
		{
			// The new escape card (the saver) is hidden, its max HP is reset, and it is removed
			// from m_risedCardList by id, so OnCompleteResurrectionAll below does not process it
			// as a revived card.
			m_escapeCard.gameObject.SetActive( false );
			m_escapeCard.param.ResetHpMax();
			UnRegisterRisedCard( m_escapeCard );
		}

		//ステータスに保存
		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
		// Written after m_cards is rebuilt, so the saved IDs reflect the default deck.
		status.deckCardID   = GetDeckCardID().ToArray();
		// If there is no escape card, the stored escapeCardID keeps its previous value.
		if( null != m_escapeCard && m_escapeCard.param != null )
			status.escapeCardID = m_escapeCard.param.id;
		status.saversIndex  = -1;


		// Only the first supporter has its skill reset.
		if ( m_supporterList != null && m_supporterList.Count > 0 )
		{
			m_supporterList[0].ResetSupporterSkill();
		}


		InitCardObject();
		OnCompleteResurrectionAll();
	}
	//カード全ての蘇生
	public bool Resurrection( int targetAttr, int paramType, int resurrectionValue, Card invokeCard )
	{
		// Returns true if at least one card was revived. The sound and the finisher run once in
		// total, not once per card.
		bool isResurrection = false;

		foreach( var card in m_cards )
		{
			if (null == card.param)
			{
				continue;
			}

			// Living cards are skipped; only cards at zero or negative HP are revived.
			if ( 0 < card.param.currentHp )
			{
				continue;
			}

			// Attribute filter example: a card with attr 2 gives bit 4, so a targetAttr of 5 (bits
			// 1 and 4) includes it and a targetAttr of 3 does not.
			if ( 0 == ( ( 1 << card.GetAttr() ) & targetAttr ) )
			{
				continue;
			}

			int value = resurrectionValue;

			// The SSSteal buff is removed and max HP reset before the revive amount is worked out.
			card.DestroyBuff( Card.BuffType.SSSteal, true );
			card.param.ResetHpMax();

			// paramType 1 makes resurrectionValue a percentage of health: health 1500 with value
			// 30 gives 1500 * 0.3 = 450, truncated to int. Any other paramType uses the value as a
			// flat amount.
			if ( 1 == paramType )
			{
				value = (int)( (int)card.param.health * ( resurrectionValue / 100f ) );
			}

			// The effect is parented to the card, placed at local z = -1 in front of it, and given
			// unit scale and the card's rotation.
			GameObject effectObj =  ( GameObject )GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_raise") );
			effectObj.transform.parent        = card.transform;
			effectObj.transform.localPosition = new Vector3(0f , 0f, -1f);
			effectObj.transform.localScale    = Vector3.one;
			effectObj.transform.rotation      = card.transform.rotation;

			card.PlayHealFlash();
			card.AddRecoverFont(value);
			card.SetResurrection( value, false );

			isResurrection = true;
		}

		if ( isResurrection )
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
			OnCompleteResurrectionAll();
		}

		return isResurrection;
	}
	//カード単体の蘇生
	public bool SingleResurrection( int targetAttr, int paramType, int resurrectionValue, Card invokeCard, Card _targetCard )
	{
		bool isResurrection = false;

		// Returns false without doing anything when either the target or the invoking card is
		// null.
		if ( null == _targetCard || null == invokeCard )
		{
			return isResurrection;
		}

		if ( ( null != _targetCard.param )
		    && ( 0 >= _targetCard.param.currentHp ) )
		{
			// The mask here is tested against param.attr directly, where the party versions use
			// GetAttr().
			if ( 0 != ( ( 1 << _targetCard.param.attr ) & targetAttr ) )
			{
				int value = resurrectionValue;

				_targetCard.DestroyBuff( Card.BuffType.SSSteal, true );
				_targetCard.param.ResetHpMax();

				if ( 1 == paramType )
				{
					value = (int)( (int)_targetCard.param.health * ( resurrectionValue / 100f ) );
				}

				GameObject obj =  ( GameObject )GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_raise") );
				obj.transform.parent        = _targetCard.transform;
				obj.transform.localPosition = new Vector3(0f , 0f, -1f);
				obj.transform.localScale    = Vector3.one;
				obj.transform.rotation      =   _targetCard.transform.rotation;

				_targetCard.PlayHealFlash();
				_targetCard.AddRecoverFont(value);
				_targetCard.SetResurrection( value, false );

				isResurrection = true;
			}
		}

		if ( isResurrection )
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
			OnCompleteResurrectionAll();
		}

		return isResurrection;
	}
	//カード全ての蘇生＆全カードのHP回復
	public int ResurrectionWithRecoverHp( int targetAttr, int paramType, int resurrectionValue, int recoverHpValue, Card invokeCard )
	{
		// Returns the number of cards revived; the sound and the finisher run only when that count
		// is above zero.
		int resurrectionCount = 0;

		// The heal pass runs first and touches only living cards, so cards revived in the second
		// loop are not also healed.
		if ( 0 < recoverHpValue )
		{
			int recoverAttr = 31;

			foreach( var card in m_cards )
			{
				if (null == card.param)
				{
					continue;
				}

				if ( 0 < card.param.currentHp )
				{
					int value = recoverHpValue;

					if ( 1 == paramType )
					{
						value = (int)( (int)card.param.health * ( recoverHpValue / 100f ) );
					}

					card.RecoverHp( value, recoverAttr, true, true );
				}
			}
		}

		foreach( var card in m_cards )
		{
			// The invoking card itself is never revived by this pass.
			if ( card == invokeCard )
			{
				continue;
			}

			if (null == card.param)
			{
				continue;
			}

			if ( 0 < card.param.currentHp )
			{
				continue;
			}

			if ( 0 == ( ( 1 << card.GetAttr() ) & targetAttr ) )
			{
				continue;
			}

			card.DestroyBuff( Card.BuffType.SSSteal, true );
			card.param.ResetHpMax();

			int value = resurrectionValue;

			if ( 1 == paramType )
			{
				value = (int)( (int)card.param.health * ( resurrectionValue / 100f ) );
			}

			GameObject effectObj = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_raise") );
			effectObj.transform.parent        = card.transform;
			effectObj.transform.localPosition = new Vector3(0f , 0f, -1f);
			effectObj.transform.localScale    = Vector3.one;
			effectObj.transform.rotation      = card.transform.rotation;

			card.PlayHealFlash();
			card.AddRecoverFont(value);
			card.SetResurrection( value, false );

			++resurrectionCount;
		}

		if ( 0 < resurrectionCount )
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);

			OnCompleteResurrectionAll();
		}

		return resurrectionCount;
	}
	//レイドの中断
	public void RaidRecoverResurrectionbyTurnProgress()
	{
		// Iterates GetCardList() on the singleton instance, not m_cards, and shows only the effect
		// and flash; the actual HP changes happen in SetRaidRecoverAndResurrectionByOtherContinue
		// below.
		foreach( var card in EL_Singleton<DeckManager>.GetInstance().GetCardList() )
		{
			if (null == card.param)
			{
				continue;
			}

			GameObject effectObj = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_raise") );
			effectObj.transform.parent        = card.transform;
			effectObj.transform.localPosition = new Vector3(0f , 0f, -1f);
			effectObj.transform.localScale    = Vector3.one;
			effectObj.transform.rotation      = card.transform.rotation;

			card.PlayHealFlash();
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);

		if ( null != m_speakCard )
		{
			m_speakCard.Speak(CardVoiceConsts.Kind.CONTINUE, true);
		}

		// Revives or heals every card first, and only then runs the finisher, so the finisher sees
		// the restored HP.
		SetRaidRecoverAndResurrectionByOtherContinue();

		OnCompleteResurrectionAll();
	}
	//カード全ての蘇生＆全カードのHP回復＆全カードのガード付与
	public int ResurrectionAndGuardWithRecoverHp( int targetAttr, int paramType, int resurrectionValue, int recoverHpValue, int guardValue, int guardAttr, int guardTurn )
	{
		int resurrectionCount = 0;
		// The count is captured once and both loops index by it.
		int cardCount = m_cards.Count;

		if ( 0 < recoverHpValue )
		{
			int recoverAttr = 31;

			for (int index=0; index<cardCount; index++)
			{
				Card card = m_cards[index];
				if (null == card.param)
				{
					continue;
				}

				if ( 0 < (int)card.param.currentHp )
				{
					int value = recoverHpValue;

					if ( 1 == paramType )
					{
						// The heal amount uses FloorToInt while the revive amount uses an int
						// cast; for non-negative results the two give the same number.
						value = Mathf.FloorToInt( (int)card.param.health * ( recoverHpValue / 100f ) );
					}

					card.RecoverHp( value, recoverAttr, true, true );
				}
			}
		}

		for (int index=0; index<cardCount; index++)
		{
			Card card = m_cards[index];
			if (null == card.param)
			{
				continue;
			}

			if ( 0 < (int)card.param.currentHp )
			{
				continue;
			}

			if ( 0 == ( ( 1 << card.GetAttr() ) & targetAttr ) )
			{
				continue;
			}

			card.DestroyBuff( Card.BuffType.SSSteal, true );
			card.param.ResetHpMax();

			int value = resurrectionValue;

			if ( 1 == paramType )
			{
				value = (int)( (int)card.param.health * ( resurrectionValue / 100f ) );
			}

			GameObject effectObj =  ( GameObject )GameObject.Instantiate( Resources.Load("Prefabs/Battle/Effect/SS_raise") );
			effectObj.transform.parent        = card.transform;
			effectObj.transform.localPosition = new Vector3(0f , 0f, -1f);
			effectObj.transform.localScale    = Vector3.one;
			effectObj.transform.rotation      = card.transform.rotation;

			card.PlayHealFlash();
			card.AddRecoverFont(value);
			card.SetResurrection( value, false );
			// Only the cards revived in this loop get the Guard buff; cards that were already
			// alive are healed but not guarded here.
			card.SetupBuff( Card.BuffType.Guard, guardValue, 1, guardAttr, guardTurn, 0, false );

			++resurrectionCount;
		}

		if ( 0 < resurrectionCount )
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
			OnCompleteResurrectionAll();
		}

		return resurrectionCount;
	}

	//復活リジェネ
	public void SetupSpecialReraiseParty( int targetAttr, int resurrectValue, int valueType, int turn )
	{
		// A turn of 0 makes the whole call a no-op; every other value, including negatives, goes
		// on.
		if ( 0 == turn )
		{
			return;
		}

		foreach( var card in m_cards )
		{
			// Only living cards in the attribute mask receive the reraise buff.
			if ( 0 >= (int)card.param.currentHp )
			{
				continue;
			}

			if ( 0 == ( ( 1 << card.GetAttr() ) & targetAttr ) )
			{
				continue;
			}

			// targetAttr is passed through as the buff's reraiseAttr.
			SetupSpecialReraise( card, resurrectValue, valueType, targetAttr, turn );
		}
	}
	/// <summary>
	/// Repeats the turn and alive checks, so it can also be called directly for one card. The sound
	/// plays once per buffed card, so a party call plays it once for each qualifying card.
	/// </summary>
	public void SetupSpecialReraise(  Card card, int resurrectValue, int valueType, int reraiseAttr, int turn )
	{
		if ( 0 == turn )
		{
			return;
		}

		if ( 0 >= (int)card.param.currentHp )
		{
			return;
		}

		card.ReraiseEffectOnCardChara();
		card.SetupBuff( Card.BuffType.Reraise, resurrectValue, valueType, reraiseAttr, turn, 0, false );

		// Defenders notify QuizManager for each buffed card.
		if(EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
			EL_Singleton<QuizManager>.GetInstance().SendEffectiveMemberSS();
		}

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
	}
	//反射
	public void SetupSpecialAttackReflectionParty( int targetAttr, int reflectionParam, int paramType, int turn )
	{
		if ( 0 == turn )
		{
			return;
		}

		foreach( var card in m_cards )
		{
			if ( 0 >= (int)card.param.currentHp )
			{
				continue;
			}

			if ( 0 == ( ( 1 << card.GetAttr() ) & targetAttr ) )
			{
				continue;
			}

			SetupSpecialAttackReflection( card, reflectionParam, paramType, targetAttr, turn );

			// The defender notification is made only in this party loop, so a direct call to
			// SetupSpecialAttackReflection sends none.
			if(EL_Singleton<GameManager>.GetInstance().IsDefender())
			{
				EL_Singleton<QuizManager>.GetInstance().SendEffectiveMemberSS();
			}
		}
	}
	//反射
	public void SetupSpecialAttackReflection(  Card card, int reflectionParam, int paramType, int reflectionAttr, int turn )
	{
		if ( 0 == turn )
		{
			return;
		}

		if ( 0 >= (int)card.param.currentHp )
		{
			return;
		}

		//エフェクト発動
		StartCoroutine( card.InvokeSetAttackReflectionEffectOnChara() );
		// The effect coroutine runs on DeckManager, not on the card, and the buff is set up
		// straight away without waiting for it.
		card.SetupBuff( Card.BuffType.AttackReflection, reflectionParam, paramType, reflectionAttr, turn, 0, false );
	}
	//スキル反射
	public void SetupSpecialSkillReflectionParty( int targetAttr, int reflectionParam, int paramType, int turn )
	{
		if ( 0 == turn )
		{
			return;
		}

		foreach( var card in m_cards )
		{
			if ( 0 >= (int)card.param.currentHp )
			{
				continue;
			}

			if ( 0 == ( ( 1 << card.GetAttr() ) & targetAttr ) )
			{
				continue;
			}

			SetupSpecialSkillReflection( card, reflectionParam, paramType, targetAttr, turn );
		}
	}
	//スキル反射
	public void SetupSpecialSkillReflection(  Card card, int reflectionParam, int paramType, int reflectionAttr, int turn )
	{
		if ( 0 == turn )
		{
			return;
		}

		if ( 0 >= (int)card.param.currentHp )
		{
			return;
		}

		//エフェクト発動
		StartCoroutine( card.InvokeSetSkillReflectionEffectOnChara() );
		card.SetupBuff( Card.BuffType.SkillReflection, reflectionParam, paramType, reflectionAttr, turn, 0, false );
	}
	//総合反射
	public void SetupSpecialBothReflectionParty( int targetAttr, int reflectionParam, int paramType, int turn )
	{
		if ( 0 == turn )
		{
			return;
		}

		foreach( var card in m_cards )
		{
			if ( 0 >= (int)card.param.currentHp )
			{
				continue;
			}

			if ( 0 == ( ( 1 << card.GetAttr() ) & targetAttr ) )
			{
				continue;
			}

			SetupSpecialBothReflection( card, reflectionParam, paramType, targetAttr, turn );
		}
	}
	//総合反射
	public void SetupSpecialBothReflection(  Card card, int reflectionParam, int paramType, int reflectionAttr, int turn )
	{
		if ( 0 == turn )
		{
			return;
		}

		if ( 0 >= (int)card.param.currentHp )
		{
			return;
		}

		//エフェクト発動
		StartCoroutine( card.InvokeSetBothReflectionEffectOnChara() );
		// Applies the SkillReflection and AttackReflection buffs with identical parameters.
		card.SetupBuff( Card.BuffType.SkillReflection, reflectionParam, paramType, reflectionAttr, turn, 0, false );
		card.SetupBuff( Card.BuffType.AttackReflection, reflectionParam, paramType, reflectionAttr, turn, 0, false );
	}
	//アクション反射　アクションで反応し攻撃を発動
	public void CheckActionReflection(Enemy enemy)
	{
		// Each living card holding an ActionReflection buff with a nonzero turn counterattacks
		// this enemy, unless the enemy is countering or the card is stunned, charging, dancing or
		// absolute-guarding.
		for ( int index = 0; index < m_cards.Count; index++ )
		{
			Card card = m_cards[index];

			if ( card.IsDead() )
			{
				continue;
			}

			Card.Buff buff = card.GetBuff( Card.BuffType.ActionReflection );
			if ( null == buff || 0 == buff.turn )
			{
				continue;
			}

			if ( enemy.IsCountering()
			    || card.IsStun()
			    || card.IsCharge()
			    || card.IsDancing()
			    || card.IsAbsoluteGuard())
			{
				continue;
			}

			card.AddReflectionAttack(buff, enemy);
			// The attack is queued through ReserveReflection after AddReflectionAttack.
			ReserveReflection(card);
		}
	}

	//パワーアップ設定
	public void SetupSpecialPowerUp( Card card, int paramType, int healthUpParam, int attackUpParam, int max, int attr, int turn, bool isEndless )
	{
		// Turn -1 is allowed through, while every other value of zero or less returns early: 0 and
		// -2 return; 3 and -1 go on.
		if ( turn <= 0 && -1 != turn )
		{
			return;
		}

		if ( card.IsDead() || card.IsAbsoluteGuard() )
		{
			return;
		}

		//エフェクト発動
		StartCoroutine( card.InvokeSetPowerUpEffectOnChara( attackUpParam, healthUpParam ) );

		// The HP ratio is sampled before the buff and again after it, so observers get both
		// values.
		float ratioBefore = Utils.CalcHpRatioForSpecialSkillWindow( card );

		// If SetupBuff returns null, no HP changes are made and observers are not notified.
		var buff = card.SetupBuff( Card.BuffType.PowerUp, healthUpParam, paramType, attr, turn, attackUpParam, isEndless, -1, true, false, max );

		if (null != buff)
		{
			if ( 0 < healthUpParam )
			{
				// A positive healthUpParam is added to current HP as a flat amount; the card's
				// health is then recomputed and HP adjusted before the gauge is redrawn.
				card.param.currentHp += healthUpParam;
			}
			card.ResetCardHealth();
			card.param.AdjustHp();

			card.UpdateHpGage();

			float ratioAfter = Utils.CalcHpRatioForSpecialSkillWindow( card );

			card.NotifyObserverHPRatioChanged( ratioBefore, ratioAfter );
		}
	}
	//パワーアップ設定(全カードに効果一斉発動)
	public void SetupSpecialPowerUpParty( int targetAttr, int paramType, int healthUpParam, int attackUpParam, int max, int turn, bool isEndless, bool isStrictAttr=false )
	{
		if ( turn <= 0 && -1 != turn )
		{
			return;
		}

		foreach( var card in m_cards )
		{
			if ( card.IsDead() || card.IsAbsoluteGuard() )
			{
				continue;
			}

			if ( 0 == ( ( 1 << card.GetAttr() ) & targetAttr ) )
			{
				continue;
			}

			// With isStrictAttr, a card that has a sub-attribute must also have that sub-attribute
			// in the mask. Example: mask bit 2 only, main attr 1, sub attr 3 means the card is
			// excluded.
			if ( true == isStrictAttr
			    && true == card.HasSubAttr()
			    && 0 == ( ( 1 << card.GetSubAttr() ) & targetAttr ) )
			{
				//「属性のみ」フラグが立っていて、サブ属性が対象属性になかったら除外
				continue;
			}

			// On the defender side, max is capped by both raid limits (ATK and HP); since max is
			// reassigned, the cap carries over to later cards.
			if(EL_Singleton<GameManager>.IsValid() &&
			   EL_Singleton<GameManager>.I.IsDefender())
			{
				max = Mathf.Min(max,EL_Singleton<QuizManager>.I.GetRaidPowerUpAtkMaxValue());
				max = Mathf.Min(max,EL_Singleton<QuizManager>.I.GetRaidPowerUpHpMaxValue());
			}

			SetupSpecialPowerUp( card, paramType, healthUpParam, attackUpParam, max, targetAttr, turn, isEndless );
		}
	}

	//レイド途中復活カードを登録 レイド成功 or 撤退した時に復活状態を解除させる
	public void RegisterRisedCard( Card risedCard )
	{
		// Null is ignored; duplicates are not checked.
		if ( null != risedCard )
		{
			m_risedCardList.Add( risedCard );
		}
	}
	//復活状態を解除 レイド結果取得時に呼びます ※除外カード（エスケープカード用）が指定できます
	public void UnRegisterRisedCard( Card exceptCard )
	{
		// Does nothing when the list is null or the given card has no param.
		if ( null == m_risedCardList )
		{
			return;
		}

		if ( null == exceptCard || null == exceptCard.param )
		{
			return;
		}

		int risedCardListCount = m_risedCardList.Count;
		// Walks backwards so that removals do not shift entries not yet visited, and removes the
		// entries whose param id equals the given card's id.
		for ( int i = risedCardListCount - 1; i >= 0; i-- )
		{
			Card risedCard = m_risedCardList[i];
			if ( null == risedCard.param )
			{
				continue;
			}

			if ( risedCard.param.id == exceptCard.param.id )
			{
				m_risedCardList.Remove(risedCard);
			}
		}
	}


	//レイドにて途中復活したカードは「UpHP」を新たに受け取らない
	//一括処理時に「UpHP」を受け取った後に、レイド関連の蘇生カードに「UpHP」を適用させ
	//新規で「UpHP」を受けとったが、レイド関連の蘇生カードは「UpHP」を適用させず
	//元の最大HPとして受け取られる様にします
	public void OnCompleteResurrectionAll()
	{
		// Active cards are those in m_cards that are neither in m_risedCardList nor dead.
		List<Card> activeCardList = new List<Card>();
		foreach( var card in m_cards )
		{
			if ( m_risedCardList.Contains(card) )
			{
				continue;
			}

			if ( card.IsDead() )
			{
				continue;
			}

			activeCardList.Add( card );
		}

		// For each revived card, its max HP is reset and then every active card applies
		// ApplyAdvHpUp with it.
		foreach ( var risedCard in m_risedCardList )
		{
			//UpHP二重付与防止措置
			risedCard.param.ResetHpMax();

			foreach( var card in activeCardList )
			{
				card.ApplyAdvHpUp( risedCard );
			}
		}

		// Marking and HP adjustment run in a second pass, after all the transfers are done.
		foreach ( var risedCard in m_risedCardList )
		{
			//UpHP除外カードである印をつけます
			risedCard.ActivateAdvancedStatus( true );

			//上限を超えて回復していたら強制的に最大HPに工夫する必要あり
			risedCard.param.AdjustHp();
		}

		//パーティ内のスキルダメージ量を調整するために再計算
		foreach( var card in m_cards )
		{
			// Base attack is recalculated for every card, dead ones included.
			card.CalcBaseAttack();
		}

		// Clearing the list means each registered card goes through this processing once.
		m_risedCardList.Clear();
	}


	//ターン経過に依って使用可能状態になったスキル使用回数を解除させる
	public void ResetSkillUsageCountAll()
	{
		foreach( var card in m_cards )
		{
			card.ResetSkillUsageCount();
		}

		// m_escapeCard is reset as well; if it is also in m_cards, it is reset twice.
		if ( m_escapeCard != null )
		{
			m_escapeCard.ResetSkillUsageCount();
		}
	}


	void SetSpecialSkillActive()
	{
		// Covers GetCardListAll, so it reaches cards outside m_cards as well.
		var temp = GetCardListAll();
		foreach (var card in temp)
		{
			//臨時でActiveに
			card.ForceActiveSpecialSkill();

			card.SetSpSkillOk(false);
			card.SetAdvancedSpSkillOk(false);
		}
	}

	public void SetRaidMemberContinue()
	{
	}

	public void SetRaidRecoverAndResurrectionByOtherContinue()
	{
		foreach (var card in m_cards)
		{
			if (null == card.param)
			{
				continue;
			}

			card.PlayHealFlash();

			// Dead cards come back at m_initHealth with the second SetResurrection flag true;
			// living cards are healed by their full health value with both RecoverHp flags false.
			// No finisher runs here.
			if (card.param.IsDead())//蘇生
			{
				int value = (int)card.param.m_initHealth;
				card.AddRecoverFont(value);
				card.SetResurrection( value, true );
			}
			else//回復
			{
				card.RecoverHp((int)card.param.health, 31, false, false);
			}
		}
	}

	//生きているカード
	public List<Card> GetAliveCards()
	{
		List<Card> aliveCards = new List<Card>();

		foreach( var card in m_cards )
		{
			// Alive means HP is at least 1 after the int cast; this differs from GetAliveCard,
			// which uses IsDead().
			if ( 1 <= (int)card.param.currentHp )
				aliveCards.Add(card);
		}

		return aliveCards;
	}


	// ページ内で一番最初に見つかった生存しているカードを返す
	public Card GetAliveCard()
	{
		// Returns the first card in list order that IsDead() rejects, or null when none.
		for( int i = 0, n = m_cards.Count; i < n; ++i )
		{
			if( !m_cards[i].IsDead() )
				return m_cards[i];
		}
		return null;
	}


	// ダイアログが開いた時、カード上のASラベルアニメーションを停止する
	public void DestroyASLabelAnimation()
	{
		foreach( var card in m_cards )
		{
			card.DestroyAsLabelAnimation();
		}
	}


	//戦闘終了時にパラメータを初期化させる
	public void ClearParameter()
	{
		foreach( var card in m_cards )
		{
			card.ClearParameter();
		}
	}


	// ダイアログ終了時に、各カードの画像などをあるべき状態に戻す
	public void ForceReversePosition()
	{
		foreach( var card in m_cards )
		{
			card.ForceReversePosition();
		}
		DestroyTargetLines();
	}


	// スペシャルスキルの発動最中か調べる
	public bool IsSpSKillNowActive()
	{
		foreach( var card in m_cards )
		{
			if ( card.state == Card.State.SpecialSkill )
			{
				return true;
			}
		}
		return false;
	}


	// スペシャルスキルの発動が可能か調べる
	public bool IsReadySpSKill()
	{
		foreach( var card in m_cards )
		{
			if( card.IsSSkillActive() )
			{
				return true;
			}
		}
		return false;
	}


	// 攻撃力の取得
	public int GetAttackPower( int attr )
	{
		// Sums param.attack over GetActiveCardList(attr) for cards with HP above 0 and m_isDied
		// false; returns 0 when none qualify.
		var activeCards = GetActiveCardList( attr );

		int result = 0;
		foreach( var card in activeCards )
		{
			if( ( card.param.currentHp > 0 ) && ( card.m_isDied == false ) )
			{
				UserDeckData param = card.param;
				if( param != null )
				{
					result += param.attack;
				}
			}
		}
		return result;
	}


	public void CreateTargetLines( Card ignore_card )
	{
		foreach( var card in m_cards )
		{
			if( card == ignore_card )
				continue;

			if( card.param.currentHp <= 0 )
				continue;

			// The coroutine is started by name, which lets DestroyTargetLines stop it by the same
			// string.
			card.StartCoroutine( "OnSetupTargetLine" );
		}
	}


	public void DestroyTargetLines()
	{
		foreach( var card in m_cards )
		{
			card.StopCoroutine( "OnSetupTargetLine" );
		}
	}


	public void CreateProvocationTargetLines()
	{
		var enemyManager     = EL_Singleton<EnemyManager>.GetInstance();
		var provocationEnemy = enemyManager.GetProvocationEnemy();
		foreach( var card in m_cards )
		{
			// Every card is retargeted at the provoking enemy first; the coroutine is then stopped
			// before it is restarted, so repeated calls do not stack copies.
			card.ChangeTargetingForcibly( provocationEnemy );

			card.StopCoroutine( "OnSetupProvocationTargetLine" );
			card.StartCoroutine( "OnSetupProvocationTargetLine" );
		}
	}

	public void DestroyProvocationTargetLines()
	{
		foreach( var card in m_cards )
		{
			// The line object is destroyed and the card's reference cleared, then the setup
			// coroutine is stopped.
			var line = card.GetProvocationTargetLine();
			if( line != null )
			{
				MonoBehaviour.Destroy( line );
				card.SetProvocationTargetLine( null );
			}
			card.StopCoroutine( "OnSetupProvocationTargetLine" );
		}
	}

	//全ITweenを停止させます
	public void CompleteAllITween()
	{
		foreach ( var card in m_cards )
		{
			// iTween.Complete finishes each card's tweens.
			iTween.Complete( card.gameObject );
		}
	}

	/// <summary>
	/// Returns true for an empty list.
	/// </summary>
	public bool IsAllIdle()
	{
		foreach ( var card in m_cards )
		{
			if ( card.state != Card.State.Idle )
			{
				return false;
			}
		}

		return true;
	}

	public bool IsAllIdleOrAvtive()
	{
		foreach ( var card in m_cards )
		{
			// Any card in a state other than Idle or Active makes this false.
			if ( card.state != Card.State.Idle
			    && card.state != Card.State.Active )
			{
				return false;
			}
		}

		return true;
	}

	public void SetEnableAllCardButton( bool is_active )
	{
		foreach( var card in m_cards )
		{
			//nullである時はスキップ
			if ( null == card )
			{
				continue;
			}

			if ( null == card.param )
			{
				//空欄 状態でないか
				continue;
			}

			// Only living cards have their button toggled; dead or empty slots keep their previous
			// button state.
			if ( 0 < card.param.currentHp )
			{
				card.CardBody.GetComponent<EX2D_Button>().enabled = is_active;
			}
		}
	}
}
