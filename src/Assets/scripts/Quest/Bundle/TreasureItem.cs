/*
 * Shows a dropped treasure item and, for card, money and event-treasure types, flies a copy of it
 * into the matching UI counter once the drop animation has finished. SetType stores the type and
 * value and picks the visuals. Start reads that stored type, so SetType has to run before Start
 * for the drop wait to begin. Heal and skill-boost types instead run a timed coroutine that shows
 * a label, an effect and a value. The flight is driven by iTween, and both the tween's completion
 * and OnDestroy end in CommitAndDestroy.
 */
using UnityEngine;
using System.Collections;

public class TreasureItem : MonoBehaviour {
    /// <summary>
    /// Shared by the move, scale and rotation tweens so all three finish together.
    /// </summary>
    const float STOK_ANIMATION_TIME		= 0.6f;
    /// <summary>
    /// Delay before the effect name and effect appear.
    /// </summary>
    const float WAIT_TIME_1             = 0.2f;
    /// <summary>
    /// Further delay before the value appears, so the value shows 0.9 seconds after the coroutine
    /// starts.
    /// </summary>
    const float WAIT_TIME_2             = 0.7f;

    [SerializeField]
    GameObject Coin					= null;
    [SerializeField]
    GameObject Card					= null;
    [SerializeField]
    GameObject HealEffect           = null;
    [SerializeField]
    GameObject SkillBoostEffect     = null;
    [SerializeField]
    GameObject EventTreasure = null;
    [SerializeField]
    GameObject EventTreasureChild = null;
    [SerializeField]
    GameObject Anim					= null;
    [SerializeField]
    GameObject ParticleObj			= null;

    [SerializeField]
    exSpriteFont bookEffectNameText = null;
    [SerializeField]
    GameObject bookEffectNameObj = null;
    [SerializeField]
    exSpriteFont bookEffectVal = null;

    //  アイテムの効果種類
    int type;

    //  アイテムの効果数値
    int val;

    /// <summary>
    /// Only DROP_ANIMATION_END_WAIT does work in Update; after the flight starts, iTween callbacks
    /// drive everything and the state stays at STOK_ANIMATION_MOVE.
    /// </summary>
    public enum STATE {
		NONE								= 0,
		DROP_ANIMATION_END_WAIT,
		STOK_ANIMATION_MOVE,
		STOK_ANIMATION_END_WAIT,
		MAX_NUM,
	}

    public STATE    m_State     = STATE.NONE;

    /// <summary>
    /// Taken from Anim in Start and polled each frame while waiting for the drop to end.
    /// </summary>
    Animation   m_DropAnim      = null;

    /// <summary>
    /// The flying copy spawned from a prefab; this item owns it and removes it in CommitAndDestroy.
    /// </summary>
    GameObject  m_StokObj       = null;

    /// <summary>
    /// CommitAndDestroy is reached from both OnCompleteStok and OnDestroy, so this flag keeps the
    /// card count from being committed twice.
    /// </summary>
    bool m_isCommited = false;

    public void SetType(int _type, int _val = 0)
    {
        type = _type;
        val = _val;

        // Everything is hidden first so that only the pieces chosen by the switch below end up
        // visible; a type outside the five cases leaves the item blank.
        Card.SetActive( false );
        Coin.SetActive( false );
        HealEffect.SetActive( false );
        SkillBoostEffect.SetActive(false);
        ParticleObj.SetActive( false );
        bookEffectNameObj.SetActive( false );
        bookEffectVal.gameObject.SetActive(false);
        EventTreasure.SetActive(false);

        switch( (QuestStep.ENCOUNT_EVENT_TYPE)type )
        {
            case QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_CARD:
            {
                Card.SetActive( true );
                ParticleObj.SetActive( true );
                EventTreasure.SetActive(false);
                break;
            }
            case QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_MONEY:
            {
                Coin.SetActive( true );
                ParticleObj.SetActive( true );
                EventTreasure.SetActive(false);
                break;
            }
            case QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_HEAL:
            {
                // Heal and skill boost skip ParticleObj and reveal their visuals only after the
                // coroutine's delays.
                StartCoroutine( StartHealEffect() );
                break;
            }
            case QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_SKILL_BOOST:
            {
                StartCoroutine(StartSkillBoostEffect());
                break;
            }
            case QuestStep.ENCOUNT_EVENT_TYPE.EVENT_TREASURE:
            {
                BattleBundleManager bbm = EL_Singleton<BattleBundleManager>.GetInstance();
                // Index 1 is the texture for the item lying in the field, and index 0 is used for
                // the flying copy; when a texture is missing, the prefab keeps its own.
                if( bbm.GetEventDropUITexture(1) != null ){
                    EventTreasureChild.renderer.material.mainTexture = bbm.GetEventDropUITexture(1);
                }
                EventTreasure.SetActive(true);
                ParticleObj.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// Heal and skill-boost items stay in NONE, so Update never polls an animation for them.
    /// </summary>
    void Start() {
        //  宝箱アイテムの場合、ドロップアニメーション終了待ち
        if( type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_CARD ||
            type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_MONEY ||
            type == (int)QuestStep.ENCOUNT_EVENT_TYPE.EVENT_TREASURE )
        {
            m_State     = STATE.DROP_ANIMATION_END_WAIT;
        }

        // Without Anim, m_DropAnim stays null.
        if (Anim == null) return;
        m_DropAnim = Anim.GetComponent<Animation>();
    }

	void Update() {
		switch( m_State ) {
		case STATE.NONE:						break;
		case STATE.DROP_ANIMATION_END_WAIT:	OnUpdateState_DROP_ANIMATION_END_WAIT();	break;
		case STATE.STOK_ANIMATION_MOVE:		break;
		case STATE.STOK_ANIMATION_END_WAIT:	break;
		}
	}

	/// <summary>
	/// The state is moved off DROP_ANIMATION_END_WAIT before any early return, so this runs only
	/// once even when DropManager is missing or the type has no flying copy.
	/// </summary>
	void OnUpdateState_DROP_ANIMATION_END_WAIT()
	{
		//  ドロップアニメーション終了待ち
		if( m_DropAnim.isPlaying ) return;
		//  ドロップアニメーション終了

		//  ストックアニメーション指示
		m_State		        = STATE.STOK_ANIMATION_MOVE;

		//  ドロップ管理状態確認
		if(EL_Singleton<DropManager>.IsValid() == false) return;

		//  オブジェ作成
        if( type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_CARD )
        {
            m_StokObj   = Instantiate( Resources.Load( "Prefabs/Battle/Effect/TreasureEffectCard") )as GameObject;
        }
        else if( type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_MONEY )
        {
            m_StokObj   = Instantiate( Resources.Load( "Prefabs/Battle/Effect/TreasureEffectMoney") )as GameObject;
        }
        else if (type == (int)QuestStep.ENCOUNT_EVENT_TYPE.EVENT_TREASURE)
        {
            m_StokObj = Instantiate(Resources.Load("Prefabs/Battle/Effect/TreasureEffectEventTreasure")) as GameObject;

            // Only the first child that has a renderer gets the texture; the loop breaks right
            // after it.
            foreach (Transform childTrans in m_StokObj.transform)
            {
                if (childTrans.renderer == null) continue;

                BattleBundleManager bbm = EL_Singleton<BattleBundleManager>.GetInstance();
                if (bbm.GetEventDropUITexture(0) != null) {
                    childTrans.renderer.material.mainTexture = bbm.GetEventDropUITexture(0);
                }
                break;
            }
        }
        else
        {
            // Only card, money and event treasure have a flying copy, so other types stop here
            // with the state already advanced.
            return;
        }

		GameManager		gm	= EL_Singleton<GameManager>.GetInstance();
		DropManager		dm	= EL_Singleton<DropManager>.GetInstance();

		//ストック対象のexSpriteを設定する
		m_StokObj.GetComponent<exSprite>().renderCamera	= gm.UICamera;
		// Starts at three times size and the scale tween below shrinks it to 1 as it flies.
		m_StokObj.transform.localScale					= new Vector3(3.0f,3.0f,3.0f);

		//座標計算
		Vector2	screenPoint	= gm.BattleCamera.WorldToScreenPoint( transform.position );
		//スクリーン座標をワールド座標へ変換する
		Vector3	worldPoint	= gm.UICamera.ScreenToWorldPoint( screenPoint );
		//表示位置設定
		worldPoint.y		+= 40.0f;
		// Placed 3 units less in z than the card counter, whatever the type.
		worldPoint.z		= dm.card.transform.position.z -3.0f;
		m_StokObj.transform.position					= worldPoint;
		m_StokObj.transform.rotation					= Quaternion.identity;

		//移動処理開始
		Vector3	endPos	= Vector3.zero;
		// Money is the fallback because only card, money and event treasure get this far.
		if (type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_CARD)
			endPos	= dm.card.transform.position;
        else if (type == (int)QuestStep.ENCOUNT_EVENT_TYPE.EVENT_TREASURE)
            endPos = dm.EventPointIcon.transform.position;
        else
			endPos	= dm.money.transform.position;

		// Only x and y are tweened, so the z set above holds for the whole flight.
		iTween.MoveTo( m_StokObj.gameObject, iTween.Hash( "x",endPos.x, "y",endPos.y, "time",STOK_ANIMATION_TIME) );
		iTween.ScaleTo( m_StokObj.gameObject, iTween.Hash( "x",1.0f ,"y",1.0f ,"z",1.0f ,"time",STOK_ANIMATION_TIME) );

		// The value runs linearly from 360 to -360, two full turns in 0.6 seconds; it is attached
		// to this item rather than the copy, so OnRotateUpdate and OnCompleteStok are called here.
		iTween.ValueTo( gameObject, iTween.Hash( "from", 360f, "to", -360f, "time",STOK_ANIMATION_TIME,
				"easetype",iTween.EaseType.linear,"onupdate","OnRotateUpdate",
				"oncomplete", "OnCompleteStok"));

	}

	/// <summary>
	/// 回転更新
	/// </summary>
	/// <param name="rot">Rot.</param>
	void OnRotateUpdate(float rot)
	{
		// The copy may already have been destroyed by CommitAndDestroy.
		if (m_StokObj) m_StokObj.transform.rotation	= Quaternion.Euler( new Vector3( 0, 0, rot ) );
	}

	/// <summary>
	/// ストック処理完了.
	/// </summary>
	void OnCompleteStok()
	{
		//  自分オブジェ消す
		CommitAndDestroy();
	}

    /// <summary>
    /// If the item is destroyed before the flight ends, the card is still committed and the copy
    /// still removed.
    /// </summary>
    public void OnDestroy() {
        //  自分オブジェ消す
        CommitAndDestroy();
    }


  /// <summary>
  ///  コミットの代理
  /// </summary>
  public void CommitAndDestroy(){
    // Only card drops commit a count here; money and event treasure only remove their copy.
    if( type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_CARD && m_isCommited == false )
    {
        DropManager dtm = EL_Singleton<DropManager>.GetInstance();
        dtm.CommitCardCount();
        m_isCommited = true;
    }

    if( m_StokObj != null )
    {
        Destroy( m_StokObj );
        // Cleared so a second call does not destroy it again.
        m_StokObj = null;
    }
  }



    /// <summary>
    /// After 0.2 seconds the recovery label and effect appear; 0.7 seconds later the value appears
    /// in green, together with the recovery sound.
    /// </summary>
    IEnumerator StartHealEffect()
    {
        yield return new WaitForSeconds( WAIT_TIME_1 );

        bookEffectNameText.text = GameString.GetString( "ENEMY_SKILL_Recover" );
        bookEffectNameObj.SetActive( true );

        HealEffect.SetActive( true );

        yield return new WaitForSeconds( WAIT_TIME_2 );

        bookEffectVal.text      = val.ToString();
        bookEffectVal.botColor  = new Color( 0.0f, 1.0f, 0.0f );
        bookEffectVal.gameObject.SetActive( true );

        EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Recovery );
    }

    IEnumerator StartSkillBoostEffect()
    {
        yield return new WaitForSeconds(WAIT_TIME_1);

        bookEffectNameText.text = GameString.GetString("RAID_SS_NAME_SUPPORT_Haste");
        bookEffectNameObj.SetActive(true);

        SkillBoostEffect.SetActive(true);

        yield return new WaitForSeconds(WAIT_TIME_2);

        // Skill boost shows the value with a leading plus sign in red and reuses the recovery
        // sound.
        bookEffectVal.text = "+" + val.ToString();
        bookEffectVal.botColor = new Color(1.0f, 0.0f, 0.0f);
        bookEffectVal.gameObject.SetActive(true);

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
    }
}
