/*
 * Computes a damage enhancement from how many deck cards match this card's attribute (from
 * MakeAttributeBit) and the SSParam2 attribute, capped at five, and passes it to either this card
 * or the whole party. SetupSummon counts the matches, sets the max flag and the effect time, then
 * starts the in-card action. OnYieldAction builds the visual effect, SetupHealLine draws lines to
 * the other matching cards, and OnApplyParams applies the value once. m_IsMaxEffect is set in
 * SetupSummon and read by CreateEffect and OnApplyParams, so SetupSummon has to run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

class SpecialSkill_ASDamageEnhance : SpecialSkill_Recover
{
	/// <summary>
	/// Set after the first apply so later OnApplyParams calls do nothing.
	/// </summary>
	bool			m_isAlreadyAction;
	/// <summary>
	/// True only when the capped match count reaches MAX_VALID_COUNT; picks the effect, its
	/// duration and the flag passed to the setup calls.
	/// </summary>
	bool			m_IsMaxEffect;
	readonly int	MAX_VALID_COUNT		= 5;
	readonly float	EF_SS_ASDAMAGE_ENHANCE_TIME_NORMAL	= 1.2f;
	readonly float	EF_SS_ASDAMAGE_ENHANCE_TIME_MAX		= 1.4f;

	//ステータス上昇による効果量(1個目、2個目、3個目、4個目、5個目)
	readonly float[]	ASDAMAGEENHANCE_EFFECT_VALUE_RATIO = { 0.0f, 0.1f, 0.15f, 0.2f, 0.25f, 1.0f };

	static readonly string	EF_SS_ASDAMAGEENHANCE_EFFECT_NORMAL = "ASStrength_In";
	static readonly string	EF_SS_ASDAMAGEENHANCE_EFFECT_MAX = "ASStrength_In_MAX";
	static readonly string	EF_SS_ASDAMAGEENHANCE_NORMAL_CHARA_IMAGE = "Card";
	static readonly string	EF_SS_ASDAMAGEENHANCE_NORMAL_CHARA_IMAGE_ADD = "Card/CardAdd";
	static readonly string	EF_SS_ASDAMAGEENHANCE_CHARA_IMAGE = "Card/GC_cardMesh";
	static readonly string	EF_SS_ASDAMAGEENHANCE_CHARA_IMAGE_ADD = "CardAdd";
	static readonly string	EF_SS_ASDAMAGEENHANCE_FIRE = "Fire";
	static readonly string	EF_SS_ASDAMAGEENHANCE_WATER = "Water";
	static readonly string	EF_SS_ASDAMAGEENHANCE_THUNDER = "Thunder";
	static readonly string	EF_SS_ASDAMAGEENHANCE_LIGHT = "Light";
	static readonly string	EF_SS_ASDAMAGEENHANCE_DARK = "Dark";
	static readonly string	EF_SS_ASDAMAGEENHANCE_MAIN_ATTR_LOCATOR = "Locator_Main";
	static readonly string	EF_SS_ASDAMAGEENHANCE_SUB_ATTR_LOCATOR = "Locator_Sub";
	GameObject				m_effRoot;
	

    public	SpecialSkill_ASDamageEnhance( Card card )
        : base( card )
    {
	}

	/**
	 * @brief スキルをセットアップする
	 */
	protected override void SetupSummon()
	{
		SetState( State.Summon );
		int attr = MakeAttributeBit();
		// The count is capped so it can never index past the ratio table or pass the max
		// threshold.
		int count = Mathf.Min( DeckManager.GetInstance().GetMatchMainAndSubAttrCount( attr, SSParam2, false ), MAX_VALID_COUNT );
		m_IsMaxEffect = ( count == MAX_VALID_COUNT );
		// The max effect runs for 1.4 seconds instead of 1.2.
		_counter = ( m_IsMaxEffect ) ? EF_SS_ASDAMAGE_ENHANCE_TIME_MAX : EF_SS_ASDAMAGE_ENHANCE_TIME_NORMAL;


		OnYieldActionInCard();
	}



	/**
	 * @brief スキル効果
	 */
	public override IEnumerator OnYieldAction()
	{
		CreateEffect();

		yield return	new WaitForSeconds( 0.1f );
	}




	private void CreateEffect()
	{
		BattleSkillManager BSM = BattleSkillManager.GetInstance();

		if ( BSM != null ) {
			// Both keys are looked up in the bundle loaded just below. The list is cleared first
			// so only that bundle is searched.
			string effKeyName = (!m_IsMaxEffect)? EF_SS_ASDAMAGEENHANCE_EFFECT_NORMAL : EF_SS_ASDAMAGEENHANCE_EFFECT_MAX;
			BSM.ClearBundleResourceList();
			BSM.MakeBundleResourceList( "EF_ASStrength_oap9t224", false );
			m_effRoot = BSM.SearchAndInstantiate( effKeyName );
			int attr = MakeAttributeBit();	// 自身の属性

			if ( m_effRoot != null ) {
				m_effRoot.transform.localScale = Vector3.one;
				m_effRoot.transform.localRotation = Quaternion.identity;
				Texture2D tex = _card.param.bigTexture;

				//MAX時エフェクト
				if ( m_IsMaxEffect ) {
					if ( tex != null ) {
						Utils.SetTexture( m_effRoot, EF_SS_ASDAMAGEENHANCE_CHARA_IMAGE, tex, "_MainTex" ) ;
						Utils.SetTexture( m_effRoot, EF_SS_ASDAMAGEENHANCE_CHARA_IMAGE_ADD, tex, "_MainTex" ) ;
					}

					// All five attribute objects are hidden first, so only the two re-enabled
					// below stay visible.
					SetObjIsActive( EF_SS_ASDAMAGEENHANCE_FIRE, false ) ;
					SetObjIsActive( EF_SS_ASDAMAGEENHANCE_WATER, false ) ;
					SetObjIsActive( EF_SS_ASDAMAGEENHANCE_THUNDER, false ) ;
					SetObjIsActive( EF_SS_ASDAMAGEENHANCE_LIGHT, false ) ;
					SetObjIsActive( EF_SS_ASDAMAGEENHANCE_DARK, false ) ;

        			GameObject objMainAttrLocator = m_effRoot.FindChildWithAll( EF_SS_ASDAMAGEENHANCE_MAIN_ATTR_LOCATOR, true );
					if ( objMainAttrLocator != null ) {
						// The object for the card's own attribute is shown and moved under the
						// main locator.
						SetObjIsActive( Utils.GetAttStringByAttr( attr ), true, objMainAttrLocator );
					}

					GameObject objSubAttrLocator = m_effRoot.FindChildWithAll( EF_SS_ASDAMAGEENHANCE_SUB_ATTR_LOCATOR, true );
					if ( objSubAttrLocator != null ) {
						// The object for the SSParam2 attribute goes under the sub locator. If
						// both attributes are the same, the same object is used, and the sub
						// locator is where it ends up.
						SetObjIsActive( Utils.GetAttStringByAttr( SSParam2 ), true, objSubAttrLocator );
					}
				}
				//Normal
				else {
					if ( tex != null ) {
						Utils.SetTexture( m_effRoot, EF_SS_ASDAMAGEENHANCE_NORMAL_CHARA_IMAGE, tex, "_MainTex" ) ;
						Utils.SetTexture( m_effRoot, EF_SS_ASDAMAGEENHANCE_NORMAL_CHARA_IMAGE_ADD, tex, "_MainTex" ) ;
					}
				}

			}
		}
	}



	/**
	 * @brief 回復ラインをセットアップ
	 */
	protected override void SetupHealLine()
	{
		int attr = MakeAttributeBit(); // 自身の属性

		List<Card> matchAttrCards = DeckManager.GetInstance().GetMatchMainAndSubAttrCards( attr, SSParam2, false );

		if ( matchAttrCards == null || matchAttrCards.Count < 0 ) {
			return;
		}

		foreach ( Card card in matchAttrCards ) {
			//自身を省く
			if ( card == _card ) {
				continue;
			}
			// Each other matching card gets a line, created with the value 200.
			_heals.Add( CreateHealLine( card, attr, 200.0f ) );
		}
	}


	/**
	 * @brief 効果値を反映
	 */
	protected override void OnApplyParams()
	{
		if ( m_isAlreadyAction ) {
			return;
		}


		int attr = MakeAttributeBit(); // 自身の属性
		DeckManager deckMgr = DeckManager.GetInstance();
		// The count is recomputed here rather than taken from SetupSummon, so it reflects the deck
		// when the params are applied.
		int count = Mathf.Min( deckMgr.GetMatchMainAndSubAttrCount( attr, SSParam2, false ), MAX_VALID_COUNT );
		int value = SSParam;
		int paramS = SSParam3;
		SkillData passiveValue = _card.CalcSpecialSkillParamUp( SkillData.Type.ASDamageEnhance );
		value += passiveValue.param;
		paramS += passiveValue.param3;
		// Example: SSParam 100 plus a passive param of 20 with three matches gives floor(120 ×
		// 0.2) = 24. With five matches it gives 120.
		int effectValue = Mathf.FloorToInt( value * ASDAMAGEENHANCE_EFFECT_VALUE_RATIO[count] );

		SkillData data = _card.param.spSkillData;
		// A target of 0 applies the boost to this card only. Any other value applies it to the
		// whole party through DeckManager.
		if ( data.target == 0 ) {	//自身なら
			_card.SetupASDamageEnhance( effectValue, data.paramType, attr, SSParam2, paramS, m_IsMaxEffect );
		} else {
			deckMgr.SetupPartyASDamageEnhance( effectValue, data.paramType, attr, SSParam2, paramS, m_IsMaxEffect );
		}

		m_isAlreadyAction = true;
	}


	/// <summary>
	/// The object is always searched for under m_effRoot, whatever parent is given. Parent is only
	/// used for reparenting when activating.
	/// </summary>
	private void SetObjIsActive( string objName, bool isActive, GameObject parent = null )
	{
        if ( m_effRoot == null )
        {
            return;
        }

		if ( string.IsNullOrEmpty( objName ) ) {
			return;
		}
		GameObject obj = m_effRoot.FindChildWithAll( objName, true ) ;

		if ( obj != null ) {
			obj.SetActive( isActive ) ;

			if ( isActive ) {
				if ( parent != null ) {
					obj.transform.parent = parent.transform ;
				}
				// Zeroing the local position puts an activated object at its locator, or at its
				// current parent's origin when no parent is given.
				obj.transform.localPosition = Vector3.zero ;
			}
		}
	}
}
