/*
 * Plays a card's special skill as a state machine that advances once per Update call until IsEnd
 * reports Finish. The constructor fixes the skill's seven parameter values, through type and
 * charge turn, taking them from condition-based data or from charge-complete data, and it may
 * already switch to ConditionEffect. Update then walks Init, MoveCard, Mahoujin, Summon, Attack,
 * Return and ReturnDeck, and optionally PostAction and ReturnWait. The single _counter serves as a
 * countdown in seconds that the setup steps refill. Subclasses supply SetupAction and Action and
 * may override the virtual hooks. The ConditionEffect, ThroughEffect, ProvocationEffect and
 * PostActionEffect states do nothing in Update and are left when one of the coroutine methods here
 * sets a new state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public abstract class SpecialSkill_Base
{
    /// <summary>
    /// Shared 0.3 second duration used for the card's scale and spin tweens, the camera tween, the
    /// return tweens, the summon countdown and the default ReturnWait length.
    /// </summary>
    public const float DEFAULT_RETURN_WAIT_TIME = 0.30f;
    /// <summary>
    /// Base size passed to the phone-type adjustment in the constructor to produce m_ssRareOrtho.
    /// </summary>
    public const float CAMERA_ORTHO_SIZE = 0.48f;
    public const float DEFENDER_CAMERA_OUTHO_SIZE = 0.58f;
    public const int ADJUST_VALUE_0 = 0;
    public const int ADJUST_PERCENT_0 = 0;
    public const int ADJUST_PERCENT_100 = 100;
    public const int ADJUST_TURN_1 = 1;


    //--------FIELD----------
    protected enum State
    {
        Init,
        MoveCard,
        Mahoujin,
        Summon,
        Attack,
        AttackBoost,
        Return,
        ReturnDeck,
        PostAction,
        ReturnWait,
        Finish,
        Dummy,
        ConditionEffect, // 状態連動にヒットしたときの演出
        ThroughEffect, // スペシャルスキル貫通したときの演出
        ProvocationEffect, // 挑発エネミーがいる場合の演出
        PostActionEffect, // 後処理でチェインを追加したときの演出
    }
    /// <summary>
    /// Current phase read by Update. SetState only assigns it, so whoever enters a timed phase must
    /// also refill _counter.
    /// </summary>
    protected State _state;
    protected readonly Card _card;
    /// <summary>
    /// Countdown in seconds, decremented by Time.deltaTime in most phases. Attack, Return and
    /// PostAction do not refill it themselves, so a value already at or below zero from the
    /// previous phase makes them pass on the first frame they are allowed to count.
    /// </summary>
    protected float _counter;
    /// <summary>
    /// Local position captured in Init just before the card flies off; SetupReturnDeck tweens the
    /// card back to it.
    /// </summary>
    protected Vector3 _posBackup2 = Vector3.zero;
    /// <summary>
    /// Overwritten in the constructor with the phone-adjusted value derived from CAMERA_ORTHO_SIZE.
    /// </summary>
    protected float m_ssRareOrtho = CAMERA_ORTHO_SIZE; // SS時のUI枠外れGUICamera
    protected float guiCameraDefaultSize;

    /// <summary>
    /// Parameter set last given to SetSSParam. For a charge-complete card without chargeParam, this
    /// is a freshly created empty SpSkillParam.
    /// </summary>
    protected Card.SpSkillParam m_spSkillParam = null; // スペシャルスキルパラメータ
    /// <summary>
    /// Each of the seven values is the base parameter plus the matching extra from
    /// CalculateAdditionalSSParamValues. They are written only by SetSSParam and read through the
    /// SSParam properties.
    /// </summary>
    private int m_ssParam;  // setにより適用された固定値
    private int m_ssParam2; // setにより適用された固定値
    private int m_ssParam3; // setにより適用された固定値
    private int m_ssParam4; // setにより適用された固定値
    private int m_ssParam5; // setにより適用された固定値
    private int m_ssParam6; // setにより適用された固定値
    private int m_ssParam7; // setにより適用された固定値
    private int m_throughType; // SS貫通タイプ
    private int m_chargeTurn;
    /// <summary>
    /// Becomes true once PreCalcPostActionValue has handed its values to DeckManager, so later
    /// Attack frames skip the work.
    /// </summary>
    private bool m_isCalculatedPostActionValue;
    /// <summary>
    /// Set when the through effect has played or has been found unnecessary; Init checks it so that
    /// it stops branching into the through handling.
    /// </summary>
    protected bool m_isAlreadyPalyThoughEffect;
    /// <summary>
    /// Set by ProvocationActEffectProc so that IsNeedDisplayProvocationEffect returns false when
    /// Init runs again.
    /// </summary>
    protected bool m_isAlreadyPlayProvocationEffect; // 挑発エネミーの演出を再生済みかどうか

    // SSで作成されたカウンター用の特殊なBuffICON
    List<GameObject> skillCounterOffObjList = new List<GameObject>();
    /// <summary>
    /// Living enemies gathered in InitStateEffectActionByThroughType. The list stays empty when the
    /// card's through type is zero, which makes IsNeedThroughEffectAction false at finish time as
    /// well. skillCounterOffObjList above holds the icon copies made by RequestThroughEffectIn
    /// until CleanUpCopyBuffIcon destroys them.
    /// </summary>
    List<Enemy> targetEnemyList = new List<Enemy>();

    // カメラを動かすか動かさないか
    bool m_isEnableMoveBattleCamera = true;

    //--------PROTECTED----------
    protected SpecialSkill_Base(Card card)
    {
        // Setting _card and the Init state comes first because the parameter switch below reads
        // the card and may overwrite the state with ConditionEffect.
        this._card = card;
        this.SetState(State.Init);
        
        // A card whose charge is complete takes its values from chargeParam; every other card goes
        // through the condition-based selection.
        if (card.param == null || !card.param.isChargeComplete)
        	SwitchSpecialSkillParamByCondition();
        else
        	SwitchSpecialSkillParamByConditionByCharge();
        
        // Both flags start false so the provocation and through effects can each play once for
        // this skill instance.
        m_isAlreadyPalyThoughEffect = false;
        m_isAlreadyPlayProvocationEffect = false;
        
        m_ssRareOrtho = EL_Singleton<PhoneTypeAdjustManager>.GetInstance().GetSkillCameraUiFrameOutOrthographicSizeRatio(CAMERA_ORTHO_SIZE);
    }

    /// <summary>
    /// Public table of 32 colours; valid indices are 0 to 31.
    /// </summary>
    public static readonly Color[] kColorList = new Color[]
    {
        Color.green, Color.red, Color.blue, Color.white, new Color(1f, 1f, 0f, 1f), Color.white, Color.white, Color.white,
        new Color(1f, 0f, 0.85f, 1f), Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white,
        new Color(1f, 1f, 0.68f, 1f), Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white,
        Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white,
    };

    /// <summary>
    /// Plain assignment with no enter or exit actions.
    /// </summary>
    protected void SetState(State state)
    {
        this._state = state;
    }

    /// <summary>
    /// Called once, when the Summon countdown ends, just before the state becomes Attack.
    /// </summary>
    protected abstract void SetupAction();
    /// <summary>
    /// Called every frame in Attack. Returning true marks the attack as done and lets the
    /// post-action precalculation and the return countdown run.
    /// </summary>
    protected abstract bool Action();

    /// <summary>
    /// Called from the constructor. Any override of IsRuningCopyActionPreEffect therefore runs
    /// before the derived constructor's body and must not rely on fields set there.
    /// </summary>
    protected void SwitchSpecialSkillParamByCondition()
    {
        var param = _card.param;
        var sd = param.spSkillData;
        // The parameter set comes from the card's condition lookup. The switch below only decides
        // whether to play a condition effect; it does not change which values are used.
        Card.SpSkillParam sp = _card.GetSpSkillParamByCondition();

        // 以下で発動条件に対する分岐も行う
        switch ((SkillData.Condition)sd.condition)
        {
            // For example, with conditionParam 5 and a current combo of 7 the condition holds and
            // an effect is requested. With a combo of 4 the switch is left without any effect.
            case SkillData.Condition.UseChain: // 状態連動(連鎖数以上)
                int chainCount = sd.conditionParam;
                bool activateByUseChain = (EL_Singleton<QuestManager>.GetInstance().comboNum >= chainCount);
                // Checked after the combo test, so a copy pre-effect suppresses the condition
                // effect whatever the combo.
                if (IsRuningCopyActionPreEffect)
                    break;
                if (! activateByUseChain)
                    break;
                
                // The state moves to ConditionEffect only if the quiz side reports that the effect
                // actually played. Update then idles until ConditionEffectProc sets Init again two
                // seconds later.
                bool useChainEffectPlayed = QuizManager.I.RequestEffectUseChain(chainCount, _card);
                if (useChainEffectPlayed)
                {
                    SetState(State.ConditionEffect);
                    _card.InvokeConditionEffect(this);
                }
            break;

            // Unlike UseChain, no threshold is checked here; the effect is requested whenever this
            // is not a copy pre-effect.
            case SkillData.Condition.AddChain: // 状態連動(問題に正解したとき)
                int addChainCount = sd.conditionParam;
                if (IsRuningCopyActionPreEffect)
                    break;
                bool addChainEffectPlayed = QuizManager.I.RequestEffectAddChain(addChainCount, _card);
                if (addChainEffectPlayed)
                {
                    SetState(State.ConditionEffect);
                    _card.InvokeConditionEffect(this);
                }
            break;
        }
        
        // Runs in every branch, including conditions not listed in the switch.
        SetSSParam(sd, sp);
    }
    
	// チャージ完了状態のカード用
	protected void SwitchSpecialSkillParamByConditionByCharge()
	{
		// A missing chargeParam yields an empty parameter set, so the values then come only from
		// the calculated extras.
		var chargeParam = _card.param.chargeParam ?? new Card.SpSkillParam();
		SetSSParam(_card.param.spSkillData, chargeParam);
	}
	
    // ssparamの適用パラメータを決定
	void SetSSParam(SkillData spSkillData, Card.SpSkillParam spSkillParam)
	{
        // The code reads indices 0 to 6, so the returned array must hold at least seven entries.
        // For example, a param of 100 with an extra of 20 gives SSParam 120.
        int[] pluses = _card.CalculateAdditionalSSParamValues(spSkillData, spSkillParam);

        m_ssParam = spSkillParam.param + pluses[0];
        m_ssParam2 = spSkillParam.param2 + pluses[1];
        m_ssParam3 = spSkillParam.param3 + pluses[2];
        m_ssParam4 = spSkillParam.param4 + pluses[3];
        m_ssParam5 = spSkillParam.param5 + pluses[4];
        m_ssParam6 = spSkillParam.param6 + pluses[5];
        m_ssParam7 = spSkillParam.param7 + pluses[6];
        m_throughType = spSkillParam.throughType;
        // Writes the through type back into the card's shared SkillData, not only into this
        // instance.
        spSkillData.resultThroughType = m_throughType;
        m_chargeTurn = spSkillParam.chargeTurn;

        // Stored last, after all derived values are in place.
        m_spSkillParam = spSkillParam;
	}
	
	/// <summary>
	/// Returns a separate SkillData built by a JSON round trip, so the card's own spSkillData keeps
	/// its unmodified parameters while the copy carries this instance's resolved values.
	/// </summary>
	public SkillData MakeSpSkillDataByCondition()
	{
		var json = _card.param.spSkillData.ToJson();
		var ss = new SkillData();
		ss.json2Skill(json);
		
		ss.param = this.SSParam;
		ss.param2 = this.SSParam2;
		ss.param3 = this.SSParam3;
		ss.param4 = this.SSParam4;
		ss.param5 = this.SSParam5;
		ss.param6 = this.SSParam6;
		ss.param7 = this.SSParam7;
		ss.throughType = this.SSThroughType;
		ss.chargeTurn = this.SSChargeTurn;
		
		return ss;
	}

    /// <summary>
    /// These properties expose the resolved values read by the post-action logic (SSParam5 as the
    /// type, SSParam6 as the amount) and copied by MakeSpSkillDataByCondition.
    /// </summary>
    public int SSParam
    {
        get
        {
            return this.m_ssParam;
        }
    }

    public int SSParam2
    {
        get
        {
            return this.m_ssParam2;
        }
    }

    public int SSParam3
    {
        get
        {
            return this.m_ssParam3;
        }
    }
    
    /// <summary>
    /// SSパラメーター4
    /// </summary>
    public int SSParam4
    {
        get
        {
            return m_ssParam4;
        }
    }

    public int SSParam5
    {
        get
        {
            return m_ssParam5;
        }
    }

    public int SSParam6
    {
        get
        {
            return m_ssParam6;
        }
    }

    public int SSParam7
    {
        get
        {
            return m_ssParam7;
        }
    }

    public int SSThroughType
    {
        get
        {
            return m_throughType;
        }
    }

    public int SSChargeTurn
    {
        get
        {
            return m_chargeTurn;
        }
    }

    //--------Move-----------
    protected virtual void MoveCardStart() { this.MoveCardStart(0f, SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, new Vector3(0f, 2120f, 0f)); }
    /// <summary>
    /// The card moves to endPos in absolute coordinates over `time` seconds after `delay`. _counter
    /// is set to delay plus time so that UpdateMoveCard waits for the move to end.
    /// </summary>
    protected virtual void MoveCardStart(float delay, float time, Vector3 endPos)
    {
        iTween.MoveTo(_card.cardObject.gameObject, iTween.Hash("position", endPos, "delay", delay, "time", time, "easetype", iTween.EaseType.easeInOutQuad, "absoluteapply", true));
        // Scale and spin always last DEFAULT_RETURN_WAIT_TIME rather than `time`. With a longer
        // `time`, the card finishes shrinking to a quarter size and turning once before it
        // arrives.
        iTween.ScaleTo(_card.cardObject.gameObject, iTween.Hash("scale", new Vector3(0.25f, 0.25f, 0.25f), "delay", delay, "time", SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, "easetype", iTween.EaseType.linear, "absoluteapply", true));
        iTween.RotateAdd(_card.cardObject.gameObject, iTween.Hash("z", 360.0f, "delay", delay, "time", SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, "easetype", iTween.EaseType.linear, "absoluteapply", true));
        this._counter = delay + time;
    }

    /// <summary>
    /// Counts down the move. When the move ends, it either goes straight to summon or places an
    /// attribute-coloured Mahoujin effect and waits half a second in the Mahoujin state.
    /// </summary>
    protected virtual void UpdateMoveCard()
    {   
        this._counter -= Time.deltaTime;
        if ((this._counter <= 0f))
        {
            // カードのUI下地をOff
            this._counter = 0.5f;
            //スロットUIをOff
            Utils.DeactivateChildren(_card.CardBody.gameObject, false);
            // 魔方陣
            if (_card.MahoujinEffect != null)
            {
                // A Mahoujin left on the card from earlier is destroyed before any new one is
                // made, so at most one stays attached.
                MonoBehaviour.Destroy(_card.MahoujinEffect.gameObject);
                _card.MahoujinEffect = null;
            }
            // キャラクター画像が無い場合は魔方陣を出さずに召喚へ進む
            if (_card.CardCharaBigTex.renderer.material.mainTexture == null)
            {
                this.SetupSummon();
                return;
            }
            // Only attributes 0, 1 and 2 have a prefab; any other value summons at once.
            switch (_card.param.attr)
            {
                case 0: // 火
                    this._card.MahoujinEffect = MonoBehaviour.Instantiate((GameObject)Resources.Load("Prefabs/Battle/Effect/MahoujinFire")) as GameObject;
                    break;
                case 1: // 水
                    this._card.MahoujinEffect = MonoBehaviour.Instantiate((GameObject)Resources.Load("Prefabs/Battle/Effect/MahoujinWater")) as GameObject;
                    break;
                case 2: // 雷
                    this._card.MahoujinEffect = MonoBehaviour.Instantiate((GameObject)Resources.Load("Prefabs/Battle/Effect/MahoujinThunder")) as GameObject;
                    break;
                default: // 魔方陣が無い属性は魔方陣を出さずに召喚へ進む
                    this.SetupSummon();
                    return;
            }
            // Position comes from the overridable GetMahoujinPos. The 90 degree X rotation lays
            // the effect flat.
            _card.MahoujinEffect.transform.position = this.GetMahoujinPos();
            _card.MahoujinEffect.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
            _card.MahoujinEffect.transform.localScale = new Vector3(0.035f, 0.035f, 0.035f);

            this.SetState(State.Mahoujin);
        }
    }

    // カメラ移動
    protected virtual void MoveCameraStart()
    {
    	// Turned off through SetEnableMoveBattleCamera, in which case the battle camera stays
    	// where it is.
    	if (! m_isEnableMoveBattleCamera)
    		return;
    		
        iTween.RotateTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash("x", 60, "islocal", true, "time", SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, "absoluteapply", true));
        iTween.MoveTo(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash("position", new Vector3(0f, 8f, -15.3f), "islocal", true, "time", SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, "absoluteapply", true));
    }
        
    // UIWINDOW演出
    protected virtual void MoveWindowStart(){  MoveWindowStart(false); }
    protected void MoveWindowStart(bool is_attack)
    {
        // When the card texture has been swapped, the quiz window is not moved for the skill.
        if (IsChangeDefaultCardTexture())
        {
            return;
        }
		QuizManager.GetInstance().MoveWindowForSpecialSkill (is_attack);
    }

    // --------WAIT-----------
    protected virtual Vector3 GetMahoujinPos()
    {
        // Default Mahoujin position; subclasses override it to place the effect elsewhere.
        return new Vector3(0f, -0.7f, -8f);
    }

    // --------ACTION---------
    protected virtual void SetupCharaBigPos()
    {
    }

    protected virtual void SetupSummon()
    {
        // Plays the "in2" appearance, lets subclasses place the big character, then waits
        // DEFAULT_RETURN_WAIT_TIME before the attack.
        String animName = "in2";
        this._card.AppearCharaSSkill(animName);

        SetupCharaBigPos();
        this.SetState(State.Summon);
        this._counter = SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME;
    }
    
    protected virtual void UpdateSummon()
    {
        this._counter -= Time.deltaTime;
        if ((this._counter <= 0f))
        {
            // SetupAction runs before the state changes, so a subclass can still inspect or change
            // _counter for the Attack phase.
            this.SetupAction();
            this.SetState(State.Attack);
        }
    }

    protected virtual void SetupReturn()
    {
        // Only switches state; the countdown continues from whatever _counter holds after Attack.
        this.SetState(State.Return);
    }

    protected virtual void UpdateReturn()
    {
        // Once _counter is at or below zero, the card starts back to the deck.
        this._counter -= Time.deltaTime;
        if ((this._counter <= 0f))
        {
            this.SetupReturnDeck();
        }
    }

    protected virtual void SetupReturnDeck() { this.SetupReturnDeck(true); }
    /// <summary>
    /// Restores the card's UI layers and tweens the card back to _posBackup2 at full scale, then
    /// waits one DEFAULT_RETURN_WAIT_TIME in ReturnDeck.
    /// </summary>
    protected void SetupReturnDeck(bool is_anime)
    {
        // Passing false skips the character's "out" animation but keeps the rest of the return.
        if (is_anime == true)
        {
            _card.CardCharaBig.animation.Play("out");
        }

        //スロットテクスチャのUI下地On
        Utils.DeactivateChildren(_card.CardBody.gameObject, true);
        // 顔アイコン上のアイコンエフェクトOff
        _card.ResetIconEffect();
        //キャラクターの下地UIをOff
        Utils.DeactivateChildren(_card.CardChara, true);

        iTween.MoveTo(_card.cardObject.gameObject, iTween.Hash("position", this._posBackup2, "islocal", true, "time", SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, "absoluteapply", true, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ScaleTo(_card.cardObject.gameObject, iTween.Hash("scale", Vector3.one, "time", SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME, "absoluteapply", true, "easetype", iTween.EaseType.linear));
        
        // This is the wait counted in the ReturnDeck case of Update.
        this._counter = SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME;
        
        this.SetState(State.ReturnDeck);
    }

    //-----
    public virtual void Update()
    {
        // BeginUpdate and EndUpdate bracket every frame, including frames spent in the idle effect
        // states.
        BeginUpdate();
        switch (this._state)
        {
            case State.Init:
            {
                // プロボケエフェクトがあれば再生
                if (IsNeedDisplayProvocationEffect())
                {
                    // Provocation takes priority over the through effect and the card move. Update
                    // stays idle until ProvocationActEffectProc sets Init again.
                    EnemyManager em = EnemyManager.GetInstance();
                    em.InstantiateProvocationActEffect();
                    SetState(State.ProvocationEffect);
                    _card.InvokeProvocationActEffect(this);
                    return;
                }
                
                // 貫通エフェクトがあれば再生
                // 貫通エフェクト再生後に<UI枠外れ><カード移動>を行う
                if (_card.GetSpSkillThroughType() != 0 && ! m_isAlreadyPalyThoughEffect) {
					// Returns without moving the card. On a later Init frame, the move proceeds
					// once m_isAlreadyPalyThoughEffect is set, either directly when no enemy holds
					// a counter buff or after ThroughEffectINProc.
					this.InitStateEffectActionByThroughType();
					return;
				}
                // Captured here, after the effect checks and just before the move tween, so the
                // return goes back to the card's deck slot.
                _posBackup2 = new Vector3(_card.cardObject.transform.localPosition.x , _card.cardObject.transform.localPosition.y , _card.cardObject.transform.localPosition.z );
                
                if (IsPlaySpecialSkillVoice) {
					_card.PlaySpecialSkillVoice();
				}
                this.MoveWindowStart();
                this.MoveCardStart();    // カード移動
                this.MoveCameraStart();  // カメラ移動              
                // Voice, window, card tween and camera are all started on the same frame; MoveCard
                // then waits for the card tween.
                this.SetState(State.MoveCard);
                break;
            }

            case State.MoveCard:
            {
                this.UpdateMoveCard();
                break;
            }

            case State.Mahoujin:
            {
                // Counts down the half second set in UpdateMoveCard.
                this._counter -= Time.deltaTime;
                if ((this._counter <= 0f))
                {
                    this.SetupSummon();
                }
                break;
            }

            case State.Summon:
            {
                this.UpdateSummon();
                break;
            }

            case State.Attack:
            {
                if (this.Action())
                {
                    // Runs every frame after Action returns true, but its own flag limits the
                    // DeckManager work to one pass.
                    this.PreCalcPostActionValue();
                    // Counts down whatever _counter holds, so an Action that does not refill it
                    // ends the attack on its first finished frame.
                    this._counter -= Time.deltaTime;
                    if ((this._counter <= 0f))
                    {
                        this.SetupReturn();
                    }
                }
                break;
            }
            case State.Return:
            {
                this.UpdateReturn();
                break;
            }
            case State.ReturnDeck:
            {
                this._counter -= Time.deltaTime;
                if ((this._counter <= 0f))
                {
                    // Cleanup and OnReturn run once the return tween's time has elapsed.
                    this.Cleanup();
                    this.OnReturn();
                    // When no post action is configured, the skill finishes or starts the
                    // through-out effect straight away and skips PostAction and ReturnWait.
                    bool needReturnWait = this.CheckNeedReturnWait();
                    if (needReturnWait)
                    {
                        this.SetState(State.PostAction);
                    }
                    else
                    {
                        FinishStateEffectActionByThroughType();
                    }
                }
                break;
            }
            case State.PostAction:
            {
                this._counter -= Time.deltaTime;
                // Strictly below zero, so a _counter of exactly zero left by ReturnDeck costs one
                // more frame.
                if (this._counter < 0f)
                {
                    // Cleanup is called a second time here on the post-action path.
                    Cleanup();
                    this.PostActionProcess();
                    
                    // PostActionProcess may switch to PostActionEffect. In that case ReturnWait is
                    // reached later through PostActionEffectProc without _counter being refilled,
                    // so ReturnWait then ends on its first frame.
                    if (_state != State.PostActionEffect)
                    {
                    this.SetState(State.ReturnWait);
                    this._counter = this.GetReturnWaitTime();
					}
                }
                break;
            }

            case State.ReturnWait:
                {
                    this._counter -= Time.deltaTime;
                    if (this._counter < 0f)
                    {
                        // OnCompleteReturnWait runs before the finish logic.
                        this.OnCompleteReturnWait();
                        FinishStateEffectActionByThroughType();
                    }   
                    break;
                }
            case State.Finish:
                {
                    break;
                }
            // The four effect states deliberately do nothing here; they are left when the matching
            // coroutine sets a new state.
            case State.PostActionEffect:
                {
                    break;
                }
            case State.ConditionEffect:
                {
                    break;
                }
            case State.ThroughEffect:
                {
                    break;
                }
            case State.ProvocationEffect:
                {
                    break;
                }
        }
        EndUpdate();
    }

    /// <summary>
    /// True only in the Finish state, which the finish logic or ThroughEffectOUTProc sets.
    /// </summary>
    public bool IsEnd()
    {
        return this._state == State.Finish;
    }

    /// <summary>
    /// Hook for subclasses; it is called both when ReturnDeck ends and again when PostAction ends.
    /// </summary>
    protected virtual void Cleanup()
    {
    }

    protected virtual void OnReturn()
    {
    }

    protected virtual void OnCompleteReturnWait()
    {
    }

    protected virtual void BeginUpdate()
    {
    }

    protected virtual void EndUpdate()
    {
    }

    /// <summary>
    /// SS終了時にカメラをコールバックで戻す関連の処理
    /// </summary>
    /// <returns>true:必要</returns>
    public virtual bool IsNeedFixCameraPosition()
    {
        // The base skill reports that no camera fix-up is needed when it ends.
        return false;
    }

    /// <summary>
    /// Length of the ReturnWait phase. Subclasses can override it to lengthen or shorten the pause
    /// after the post action.
    /// </summary>
    public virtual float GetReturnWaitTime()
    {
        return DEFAULT_RETURN_WAIT_TIME;
    }

    // スペシャルスキル発動前にPostActionの値を計算しておき、PostActionの分岐に使用できるようにする。
    private int CalcPostActionValue(UserDeckData deckData, int baseParam)
    {
        // Returns the base amount unchanged unless the skill's condition is DefeatEnemyCount.
        int val = baseParam;
        var skillData = deckData.spSkillData;
        
        if (skillData.condition == (int)SkillData.Condition.DefeatEnemyCount) // 固定状態連動
        {
        	// The amount scales with the kills from the last special skill. For example, a base of
        	// 5 with 3 kills gives 15, and 0 kills gives 0, which later causes the post action to
        	// be skipped.
        	int num = _card.GetLastKillCountBySS();
			val *= num;
			// A negative product is clamped to 0.
			if (val < 0)
				val = 0;
        }

        return val;
    }

    private void PreCalcPostActionValue()
    {
        // The flag is set only on the successful path. Returns for missing data or a zero amount
        // leave it unset, so these steps repeat on later Attack frames.
        if (m_isCalculatedPostActionValue)
            return;

        var deckManager = DeckManager.GetInstance();
        // Previous values are cleared before any check, so a skill without a post action still
        // leaves DeckManager with no pending values.
        deckManager.ResetSSPostActionValues();
        
        var thisCard = _card;
        var deckData = thisCard.param;
        if (deckData == null)
            return;

        // SSParam5 holds the post-action type and SSParam6 its base amount.
        var postActionType = (Card.PostActionType)this.SSParam5;
        var postActionValue = this.CalcPostActionValue(deckData, this.SSParam6);

        // Nothing is precalculated when the type is 0 or Invalid, or when the amount after kill
        // scaling is zero or less.
        if ((postActionType == 0) || postActionType == Card.PostActionType.Invalid || (postActionValue <= 0))
            return;

        // For party-wide HP recovery or reduction, a null card is passed so the calculation is not
        // tied to this card.
        if (postActionType == Card.PostActionType.HpRecoverPartyPercentage ||
            postActionType == Card.PostActionType.HpRecoverPartyValue ||
            postActionType == Card.PostActionType.HpReducePartyPercentage ||
            postActionType == Card.PostActionType.HpReducePartyValue)
        {
            thisCard = null; // カード作用側が自分をターゲットにしない
        }

        deckManager.CalcSSPostActionValues(postActionType, postActionValue, thisCard);
        m_isCalculatedPostActionValue = true;
    }

    protected virtual bool CheckNeedReturnWait()
    {
        // Decides whether the PostAction and ReturnWait phases are needed.
        var deckData = _card.param;
        if (deckData == null)
            return false;
        
        var postActionType = (Card.PostActionType)this.SSParam5;
        // Uses the raw SSParam6 rather than the kill-scaled amount. A DefeatEnemyCount skill with
        // 0 kills still takes the wait path, although PostActionProcess then applies nothing.
        var postActionValue = this.SSParam6;
        
        if ((postActionType == 0) || postActionType == Card.PostActionType.Invalid )
            return false;

        if (postActionValue <= 0)
            return false;

        return true;
    }
    
    protected virtual void PostActionProcess()
    {
        // Applies the configured post action using the kill-scaled amount, then clears
        // DeckManager's precalculated values.
        var thisCard = _card;
        var deckData = thisCard.param;
        if (deckData == null)
            return;

        var postActionType = (Card.PostActionType)this.SSParam5;
        var postActionValue = this.CalcPostActionValue(deckData, this.SSParam6);
        
        if ((postActionType == 0) || postActionType == Card.PostActionType.Invalid)
            return;

        var deckManager = DeckManager.GetInstance();
        
        // In the switch, Value types pass mode 2 and Percentage types pass mode 1 to the
        // DeckManager HP calls.
        if (postActionValue > 0)
        {
            switch (postActionType)
            {
                case Card.PostActionType.HpReduceOwnValue:
                    {
                        deckManager.HpReduceByCard(thisCard, 2, postActionValue, false);
                        break;
                    }

                case Card.PostActionType.HpReduceOwnPercentage:
                    {
                        deckManager.HpReduceByCard(thisCard, 1, postActionValue, false);
                        break;
                    }

                case Card.PostActionType.HpReducePartyValue:
                    {
                        deckManager.PartyHpReduce(2, postActionValue, false);
                        break;
                    }

                case Card.PostActionType.HpReducePartyPercentage:
                    {
                        deckManager.PartyHpReduce(1, postActionValue, false);
                        break;
                    }

                // The two own-recovery cases call the card directly, while the party cases go
                // through DeckManager.
                case Card.PostActionType.HpRecoverOwnValue:
                    {
                        thisCard.RecoverHp(postActionValue, Consts.CARD_ATTR_BIT_FWTDL, true, true);
                        break;
                    }

                case Card.PostActionType.HpRecoverOwnPercentage:
                    {
                        // The percentage is taken of deckData.health and truncated to an int. For
                        // example, health 2000 and value 15 recover 300.
                        thisCard.RecoverHp((int)((deckData.health * (postActionValue / 100f))), Consts.CARD_ATTR_BIT_FWTDL, true, true);
                        break;
                    }

                case Card.PostActionType.HpRecoverPartyValue:
                    {
                        deckManager.RecoverParty(2, postActionValue, Consts.CARD_ATTR_BIT_FWTDL, true);
                        break;
                    }

                case Card.PostActionType.HpRecoverPartyPercentage:
                {
                    deckManager.RecoverParty(1, postActionValue, Consts.CARD_ATTR_BIT_FWTDL, true);
                    break;
                }
                
                // Adds chain instead of changing HP. If the effect actually plays, the state
                // becomes PostActionEffect and the usual ReturnWait setup in Update is skipped.
                case Card.PostActionType.AddChain:
                    {
                        QuizManager canvasManager = QuizManager.GetInstance();
                        if (canvasManager != null)
                        {
                            bool addChainEffectPlayed = canvasManager.RequestEffectAddChain(postActionValue, _card);
                            if (addChainEffectPlayed)
                            {
                                SetState(State.PostActionEffect);
                                _card.InvokePostActionEffect(this);
                            }
                        }
                        
                        break;
                    }
            }
        }
        
        // Reached on every path past the type check, including amounts of zero or less.
        deckManager.ResetSSPostActionValues();
    }
    
    /// <summary>
    /// The bit comes from the card's own skill data, not from this instance's resolved parameters.
    /// </summary>
    public int MakeAttributeBit()
    {
        return _card.param.spSkillData.MakeAttributeBit();
    }

    public IEnumerator PostActionEffectProc()
    {
        // Waits two seconds for the post-action effect, then resumes at ReturnWait.
        yield return new WaitForSeconds(2f);
        SetState(State.ReturnWait);
    }

    public IEnumerator ConditionEffectProc()
    {
        yield return new WaitForSeconds(2f);
        // Returning to Init restarts the sequence, so the provocation and through checks run
        // before the card moves.
        SetState(State.Init);
    }

    public IEnumerator ThroughEffectINProc()
    {
        RequestThroughEffectIn();
        // The flag is set only after the 0.8 second wait, but InitStateEffectActionByThroughType
        // has usually set it already.
        yield return new WaitForSeconds(0.8f);
        m_isAlreadyPalyThoughEffect = true;
        SetState(State.Init);
    }

    public IEnumerator ThroughEffectOUTProc()
    {
        RequestThroughEffectOut();
        // After the exit effect's 0.1 second head start, the skill ends.
        yield return new WaitForSeconds(0.1f);
        SetState(State.Finish);
    }

    /// <summary>
    /// Ends the skill. When an enemy holds a counter buff and the through type is SkillCounter, it
    /// goes through the through-out effect first.
    /// </summary>
    public void FinishStateEffectActionByThroughType()
    {
        // With no counter-buffed target, copied buff icons are cleaned up through the card and the
        // skill finishes at once.
        if (! IsNeedThroughEffectAction())
        {
            _card.InvokeCleanUpThroughEffectBuffIcon(this);
            
            this.SetState(State.Finish);
            return;
        }
        
        int throughType = _card.GetSpSkillThroughType();
        switch (throughType)
        {
        case (int)SkillData.ThroughType.None:
        default:
            // カウンターボーナスなどはBuffIcon削除を行わない
            this.SetState(State.Finish);
            break;
            
        // ThroughEffect stays idle until ThroughEffectOUTProc sets Finish.
        case (int)SkillData.ThroughType.SkillCounter:
            _card.InvokeThroughEffectOUT(this);
            this.SetState(State.ThroughEffect); 
            break;
        }
    }

    // 生存している敵を取得
    private List<Enemy> GetTargetEnemy()
    {
        // Null entries and dead enemies are left out.
        EnemyManager enemyManager = EnemyManager.GetInstance();
        List<Enemy> resultList = new List<Enemy>();
        Enemy[] enemies = enemyManager.GetAllEnemy();
        foreach (Enemy enemy in enemies)
        {
            if (enemy != null && !enemy.IsDead())
            {
                resultList.Add(enemy);
            }
        }
        return resultList;
    }
    
    private void InitStateEffectActionByThroughType()
	{
		// Refreshes the target list each time Init reaches the through check.
		this.targetEnemyList.Clear();
		this.targetEnemyList = this.GetTargetEnemy();

		// When no target holds a counter buff, the effect is marked done so that Init goes on to
		// the card move next frame.
		if (!this.IsNeedThroughEffectAction())
		{
			this.m_isAlreadyPalyThoughEffect = true;
			return;
		}

        // The bundle list is cleared only for skill types that are not download-effect types; the
        // through effect's bundle is then added.
        if (!SkillData.IsSpSkillDownloadEffect((SkillData.Type)_card.param.spSkillData.type))
        {
            // バンドルリストクリア
            BattleSkillManager.GetInstance().ClearBundleResourceList();
        }
        // Counter貫通エフェクトを送る
        BattleSkillManager.GetInstance().MakeBundleResourceList("EF_CH_ThroughSkillCounter_short_jjyd4q38zh", false);

		// Only SkillCounter starts the entry effect, which puts Update into ThroughEffect until
		// ThroughEffectINProc returns it to Init.
		int throughType = _card.GetSpSkillThroughType();
		switch (throughType)
		{
			case (int)SkillData.ThroughType.SkillCounter:
				{
                    if (!m_isAlreadyPalyThoughEffect)
                    {
                        this.SetState(State.ThroughEffect);
                        this.m_isAlreadyPalyThoughEffect = true;
                        _card.InvokeThroughEffectIN(this);
                    }
					break;
				}
		}
	}

    /// <summary>
    /// True when any target has a counter buff of type SkillCounter or SkillCounterToAi.
    /// </summary>
    private bool IsNeedThroughEffectAction()
    {
        foreach( var enemy in targetEnemyList )
        {
            var couter = enemy.GetEnemyCouterBuff();
            if( couter != null )
            {
                switch( couter.type )
                {
                    case Enemy.BuffType.SkillCounter:
                    case Enemy.BuffType.SkillCounterToAi:
                        return true;
                    default:
                        break;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Hides each counter-buffed enemy's real buff icons and puts an "off" icon copy in the same
    /// place, then plays the through entry effect in front of the battle camera.
    /// </summary>
    private void RequestThroughEffectIn()
    {
        foreach (var enemy in targetEnemyList)
        {
            var counter = enemy.GetEnemyCouterBuff();
            // The icon swap is skipped for skill types where IsNeedCounterIconColorChange returns
            // false; the entry effect still plays.
            if (counter != null && IsNeedCounterIconColorChange())
            {
                switch(counter.type)
                {
                    case Enemy.BuffType.SkillCounter:
                    case Enemy.BuffType.SkillCounterToAi:
                    enemy.SetActiveBuffIcon(false);// OFF
                    if (enemy.GetBuffIconRoot().parent.transform != null)
                    {
                        var bufftrans = counter.icon.transform;
                        // The copy takes the real icon's position, rotation and scale and is
                        // parented beside the icon root. It is recorded in skillCounterOffObjList
                        // so that CleanUpCopyBuffIcon can destroy it.
                        var skillIconObj = (GameObject)MonoBehaviour.Instantiate((UnityEngine.GameObject)Resources.Load("Prefabs/Battle/Effect/CounterSkillIcon"));
                        skillIconObj.transform.position = bufftrans.position;
                        skillIconObj.transform.rotation = bufftrans.rotation;
                        skillIconObj.transform.localScale = bufftrans.localScale;
                        skillIconObj.transform.parent = enemy.GetBuffIconRoot().parent.transform;
                        skillCounterOffObjList.Add(skillIconObj);
                        skillIconObj.SetActive(true);
                        exSprite iconsp = skillIconObj.GetComponent<exSprite>();
                        if (iconsp != null)
                        {
                            iconsp.color = UnityEngine.Color.white;
                            Utils.ReplaceSpriteByName(iconsp, "ico_counter_skill_off");
                        }
                    }
                    break;
                }
            }
        }
        // SSカウンター貫通演出の表示依頼
        GameObject cinObj = BattleSkillManager.GetInstance().SearchAndInstantiate("EF_CH_ThroughSkillCounter_3D_Enemy_In");
        // The notify object is attached only if the effect was found and instantiated.
        if (cinObj != null)
        {
            SetTransSkillCounterThroughEffect(cinObj);
            Utils.AttachNotifyObject(cinObj, BattleSkillManager.GetInstance().gameObject);//完了通知
        }
    }
    private void RequestThroughEffectOut()
    {
        // Shows the real buff icons again and destroys the copies before the exit effect plays.
        this.SetVisibleEnemyBuffIconRoot();
        this.CleanUpCopyBuffIcon();
        
        // SSカウンター貫通演出の表示依頼
        BattleSkillManager bsm = BattleSkillManager.GetInstance();
        // The bundle list is rebuilt here with only the through effect's bundle before the exit
        // effect is looked up.
        bsm.ClearBundleResourceList();
        bsm.MakeBundleResourceList("EF_CH_ThroughSkillCounter_short_jjyd4q38zh", false);
        GameObject couObj = BattleSkillManager.GetInstance().SearchAndInstantiate("EF_CH_ThroughSkillCounter_3D_Enemy_Out");
        if (couObj != null)
        {
            SetTransSkillCounterThroughEffect(couObj);
            Utils.AttachNotifyObject(couObj, bsm.gameObject);//完了通知
        }
    }
    /// <summary>
    /// Does nothing if there is no battle camera, leaving the object where it was instantiated.
    /// </summary>
    public void SetTransSkillCounterThroughEffect(GameObject obj)
    {
        // エフェクトの置き方を調整します。
        UnityEngine.Camera cam = GameManager.GetInstance().BattleCamera;
        if (cam != null)
        {
            Transform objTransform = obj.transform;
            // Parents the effect to the camera and places it 9.5 units ahead and 2.6 units up in
            // camera space, facing the same way as the camera, so it follows any later camera
            // move.
            objTransform.parent = cam.transform;
            objTransform.localPosition = new Vector3(0f, 2.6f, 9.5f);
            objTransform.localScale = Vector3.one;
            objTransform.rotation = cam.transform.rotation;
        }
    }

    /// <summary>
    /// Destroys every recorded copy. Entries already destroyed are skipped by the null check.
    /// </summary>
    public void CleanUpCopyBuffIcon()
    {
        //cleanup 
        if (skillCounterOffObjList == null || skillCounterOffObjList.Count < 1)
            return;            
        foreach (var val in skillCounterOffObjList)
        {
            if (val != null)
            {
                GameObject.Destroy(val);
            }
        }
    }
    /// <summary>
    /// Turns the buff icons back on for every enemy in the target list, whether or not it held a
    /// counter buff.
    /// </summary>
    public void SetVisibleEnemyBuffIconRoot()
    {
        foreach (var enemy in targetEnemyList)
        {
            enemy.SetActiveBuffIcon(true);
        }
    }
    /// <summary>
    /// False for DeathWarrant and TimeBom skill types. True for every other type, and also when the
    /// card, its param or its skill data is missing.
    /// </summary>
    private bool IsNeedCounterIconColorChange()
    {
        // 最初はランダム攻撃貫通カウンターを殺す＆死を纏う＆時限爆弾以外は、true。
        Card card = this._card;
        if (card == null) return true;
        UserDeckData udd = card.param;
        if (udd == null) return true;
        SkillData sd = udd.spSkillData;
        if (sd == null) return true;
        
        var ret = true;
        switch ((SkillData.Type)sd.type)
        {
        case SkillData.Type.DeathWarrant:
        case SkillData.Type.TimeBom:
            ret = false;
            break;
        }

        return ret;
    }
    
    // End sp skill action and return wait.
    protected virtual void OnYieldActionInCard()
    {
		// The coroutine runs on the card's MonoBehaviour; with no card, nothing starts.
		if (_card != null)
		_card.StartCoroutine(OnYieldAction());
    }
	/// <summary>
	/// The default yields once with a zero-second wait; subclasses override it for work that spans
	/// frames.
	/// </summary>
	public virtual IEnumerator OnYieldAction()
	{
		yield return new WaitForSeconds(0f);
	}

    /// <summary>
    /// When an override returns true, the constructor suppresses the UseChain and AddChain
    /// condition effects.
    /// </summary>
    protected virtual bool IsRuningCopyActionPreEffect
    {
        get
        {
            return false;
        }
    }

    // EnemyStatus ADD-DEC target list
    public List<int> GetEnemyStatusTargetList()
    {
        // Converts the targets into enemy indices. The result is empty when the target list is
        // null or the EnemyManager singleton is not valid.
        var resultList = new List<int>();
        var enemyList = CreateEnemyStatusTargetList();
        if (enemyList != null && EL_Singleton<EnemyManager>.IsValid())
        {
            foreach (Enemy enemy in enemyList)
            {
                int index = EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(enemy);
                resultList.Add(index);
            }
        }
        return resultList;
    }
    protected List<Enemy> CreateEnemyStatusTargetList()
    {
        EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();
        // Target choice comes from EnemyManager, which receives both the card and this skill
        // instance.
        return enemyManager.GetSSEnemyTargetList(_card, this);
    }

    /// <summary>
    /// True in the four states where Update waits for a coroutine.
    /// </summary>
    protected bool IsWaitEffectState()
    {
        if (_state == State.ConditionEffect ||
            _state == State.ThroughEffect ||
            _state == State.ProvocationEffect ||
            _state == State.PostActionEffect)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// When an override returns false, Init skips the special skill voice.
    /// </summary>
    protected virtual bool IsPlaySpecialSkillVoice
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// アニメーションイベント経由のスキル
    /// </summary>
    public virtual void EventFuncSpAction(string value)
    {
    }

	/// <summary>
	/// Destroys every OneShotEffect in the scene, then re-enables the battle camera and resets the
	/// external camera, checking each singleton first.
	/// </summary>
	public virtual void OnSoftwareReset()
	{
		// エフェクトタグの 3Dエレメントだけど OneShotEffect のスクリプトを持ってるエフェクトを全部消去する
		OneShotEffect[] effects = OneShotEffect.FindObjectsOfType<OneShotEffect>();
		for (int i=0;i<effects.Length;++i) {
			if (effects[i] != null) {
				GameObject.Destroy(effects[i].gameObject);// 演出を止める
			}
		}

		if (EL_Singleton<GameManager>.IsValid()) {
			if( GameManager.I.BattleCamera != null ) {
				GameManager.I.BattleCamera.gameObject.SetActive( true ); // カメラを出す
			}
		}
		if (EL_Singleton<DeckManager>.IsValid()) {
			DeckManager.I.ResetExternalCamera(); // カメラを定位置に戻す
		}
	}

    /// <summary>
    /// The provocation effect plays at most once per instance, and only for a single-enemy skill
    /// that is not charging while a provocation enemy exists.
    /// </summary>
    private bool IsNeedDisplayProvocationEffect()
    {
        if (m_isAlreadyPlayProvocationEffect)
        {
            return false;
        }
        EnemyManager enemyManager = EnemyManager.GetInstance();
        if (!enemyManager.IsExistProvocationEnemy())
        {
            return false;
        }
        
        // A charging skill never shows the provocation effect.
        if (_card.IsSpecialSkillCharge())
        {
            // チャージ中はプロボケを無効化する。
            return false;
        }
        
        if ( ! IsSpSkillTargetSingleEnemy()) 
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only the One target type counts as single-enemy.
    /// </summary>
    private bool IsSpSkillTargetSingleEnemy()
    {
        if ((SkillData.Target)_card.param.spSkillData.target == SkillData.Target.One)
        {
            return true;
        }
        return false;
    }

    public IEnumerator ProvocationActEffectProc()
    {
        // After 0.4 seconds the flag is set and Init runs again, this time skipping the
        // provocation branch.
        yield return new WaitForSeconds(0.4f);
        m_isAlreadyPlayProvocationEffect = true;
        SetState(State.Init);
    }

    protected bool IsChangeDefaultCardTexture()
    {
        if (_card == null)
        {
            return false;
        }

        // A missing card counts as an unchanged texture.
        return _card.isChangeCardTexture;
    }
    
    /// <summary>
    /// Returns the cut-in character's main texture, or null when the manager, the object or its
    /// Renderer is missing or the texture is not a Texture2D.
    /// </summary>
    protected Texture2D GetChangeCardTexture()
    {
        NpcManager npcManager = EL_Singleton<NpcManager>.GetInstance();
        if (npcManager != null && npcManager.CutinCharaGameObject != null)
        {
            Renderer rend = npcManager.CutinCharaGameObject.GetComponent<Renderer>();
            if (rend != null)
            {
                return rend.material.mainTexture as Texture2D;
            }
        }
        return  null;
    }

    // スペシャルスキル対象側から取り出し
    public List<Card> GetSkillTargetForParty()
    {
        List<Card> resultList = new List<Card>();
        // Target types not listed below give an empty list.
        switch( (SkillData.Target)_card.param.spSkillData.target )
        {
            case SkillData.Target.Own:
                {
                    resultList.Add(_card);
                    break;
                }
            case SkillData.Target.PartyMemberSingle:
                {
                    // ランダムターゲットされた味方単体を取得
                    if (QuizManager.IsValid())
                    {
                        // Adds whatever single ally the quiz side has chosen; nothing is added
                        // when QuizManager is not valid.
                        resultList.Add(QuizManager.GetInstance().GetSkillSingleTarget());
                    }
                    break;
                }
            case SkillData.Target.PartyMemberLeftRight:
                {
                    // 自分・左・右
                    List<Card> cardList = DeckManager.GetInstance().GetCardListLeftRight(_card);
                    if (cardList != null)
                    {
                        resultList.AddRange(cardList);
                    }
                    break;
                }
            // Both Party and AllEnemyAndParty return the full deck card list.
            case SkillData.Target.Party:
            case SkillData.Target.AllEnemyAndParty:
                {
                    List<Card> cardList = DeckManager.GetInstance().GetCardList();
                    if (cardList != null)
                    {
                        resultList.AddRange(cardList);
                    }
                    break;
                }
        }
        return resultList;
    }
    
    /// <summary>
    /// Only affects later calls to MoveCameraStart; a camera tween that has already started is not
    /// stopped.
    /// </summary>
    public void SetEnableMoveBattleCamera(bool isEnabled)
    {
    	m_isEnableMoveBattleCamera = isEnabled;
    }
};
