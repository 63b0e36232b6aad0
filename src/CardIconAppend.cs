/*
 * Draws the overlays on a card icon: the rarity icon, the material stamps, a stat label, the
 * mana-plus value, a box-count badge, ex-awake equip balls, the infinite-evolution icon and the
 * awake-evolution effect. SetupOption takes one OptionParam of flags and values and passes each
 * part to its own setter, which shows or hides a scene object and swaps its sprite by name only
 * when the current name differs. Awake caches the exSprite of three stamps, and the awake, exp and
 * ex-awake setters rely on that cache. Blink helpers and the present icon are loaded from
 * Resources on first use, then kept and reused. Ex-awake balls are pooled in a list across calls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// カードアイコンの進化、合成素材等の表示
/// </summary>
public class CardIconAppend : MonoBehaviour {

    /// <summary>
    /// Z position of the rarity icon. The material value is used when OptionParam.isShiftZ_Pos is
    /// set, and the default value is used otherwise.
    /// </summary>
    protected const float RARITY_DEFAULT_Z = -0.1f;
    protected const float RARITY_IN_MATERIAL_Z = -0.35f;

    /// <summary>
    /// Local x spacing between ex-awake equip balls. Ball i sits at x = 16 * i, so the third ball
    /// (i = 2) is at x = 32.
    /// </summary>
    private const float DISTANCE_EXAWAKE_BALL = 16.0f;

    /// <summary>
    /// 表示用のオプション
    /// </summary>
    public class OptionParam {
        /// <summary>
        /// レアリティアイコンの表示
        /// </summary>
        public bool isRarityIconEnabled = false;
        /// <summary>
        /// 覚醒素材スタンプの表示
        /// </summary>
        public bool isAwakeStampEnabled = false;
        /// <summary>
        /// 進化素材スタンプの表示
        /// </summary>
        public bool isEvolStampEnabled = false;
        /// <summary>
        /// マナ素材スタンプの表示
        /// </summary>
        public bool isManaStampEnabled = false;
        /// <summary>
        /// 強化素材スタンプの表示
        /// </summary>
        public bool isExpStampEnabled = false;
        /// <summary>
        /// 装備素材スタンプの表示
        /// </summary>
        public bool isEquipStampEnabled = false;
        /// <summary>
        /// 究極の覚醒素材スタンプの表示
        /// </summary>
        public bool isExAwakeStampEnabled = false;
        /// <summary>
        /// 装備可能なカードかどうか
        /// </summary>
        public bool isEquipable = false;
        /// <summary>
        /// 進化可能なカードかどうか
        /// </summary>
        public bool isEnableEvol = false;
        /// <summary>
        /// お気に入りスタンプの表示
        /// </summary>
        public bool isFavoriteStampEnabled = false;
		
		/// <summary>
		/// New
		/// </summary>
		public bool isNewIconStampEnabled = false;

        /// <summary>
        /// ∞進化アイコンの表示
        /// </summary>
        public bool isInfiniteEvoIconEnabled = false;

        /// <summary>
        /// 覚醒進化済みかどうか
        /// </summary>
        public bool isAwoke = false;
        
        /// <summary>
        /// 通常素材能力値ラベルの表示
        /// </summary>
        public bool isParamLabelEnabled = false;
        /// <summary>
        /// 通常素材能力値ラベルの表示テキスト
        /// </summary>
        public string text = string.Empty;

        /// <summary>
        /// カードの能力値 : HP
        /// </summary>
        public int valueHp = 0;
        /// <summary>
        /// カードの能力値 : 攻撃力
        /// </summary>
        public int valueAtk = 0;
        /// <summary>
        /// カードの能力値 : 召喚コスト
        /// </summary>
        public int valueCost = 0;
        /// <summary>
        /// カードの能力値 : 基本召喚コスト
        /// </summary>
        public int baseCost = 0;

		/// <summary>
		/// マナプラス素材アイテムのマナプラスの表示
		/// </summary>
		public bool isManaPlusEnabled = false;

    	/// <summary>
    	/// マナプラス素材アイテムのマナプラス数
    	/// </summary>
    	public int manaPlus = 0;
    	/// <summary>
    	/// マナプラス素材アイテムのマナプラス上限加算数
    	/// </summary>
    	public int manaPlusLimit = 0;

        /// <summary>
        /// デッキスキル「乱撃の咆哮」の体力加算
        /// </summary>
        public int deckAwakeSkillHpAddition = 0;
        /// <summary>
        /// デッキスキル「乱撃の咆哮」の攻撃力加算
        /// </summary>
        public int deckAwakeSkillAtkAddition = 0;

        /// <summary>
        /// リフレッシュコンテキスト
        /// </summary>
        public CardRefreshContext context = null;

        /// <summary>
        /// ビンの素材個数の表示
        /// </summary>
        public bool isMaterialBoxEnable = false;
        /// <summary>
        /// ビンの素材個数
        /// </summary>
        public int materialBoxCount = 0;
        
        /// <summary>
        /// 素材用のパラメータの表示位置を下にシフトするフラグ
        /// </summary>
        public bool isShiftZ_Pos = false;

        /// <summary>
        /// リセットスタンプの表示
        /// </summary>
        public bool isReset = false;

        /// <summary>
        /// 究極の覚醒装備用のスタンプの表示
        /// </summary>
        public bool isExAwakeEquiped = false;
        /// <summary>
        /// 究知の覚醒装備枠数
        /// </summary>
        public int exAwakeEquipedNum = 0;

        /// <summary>
        /// 能力値計算が完了しているどうか
        /// </summary>
        public bool isCompletePriorCalc = true;

        /// <summary>
        /// サポーター用の究知覚醒スタンプ
        /// </summary>
        public bool isExAwakeSupporter = false;
        public OptionParam() { }
    }
    
    //-------------------------------------------------------------------------
    // UnityEditor上で登録するオブジェクト群
    //-------------------------------------------------------------------------
    // Rarity : exSprite
    [SerializeField] protected exSprite m_Rarity;
    // 覚醒素材スタンプ
    [SerializeField] protected GameObject m_AwakeStamp;
    // 進化素材スタンプ
    [SerializeField] protected GameObject m_EvolStamp;
    // マナスタンプ
    [SerializeField] protected GameObject m_ManaStamp;
    // 強化素材スタンプ
    [SerializeField] protected GameObject m_StrongStamp;
    // 装備スタンプ
    [SerializeField] protected GameObject m_EquipStamp;
    // 究知素材スタンプ
    [SerializeField] protected GameObject m_ExAwakeStamp;
    // お気に入りスタンプ
    [SerializeField] protected GameObject m_FavoriteStamp;
    
    // パラメータの文字列 (コスト)
    [SerializeField] protected exSpriteFont m_paramLabel;
    // New
    [SerializeField] protected GameObject m_NewIcon;
    // マナプラスラベル
    [SerializeField] protected exSpriteFont m_ManaPlus;

    // 素材アイテムのボックスで使用する数量
    [SerializeField] protected Badge m_badge;

    // 究振ボール
    [SerializeField] protected GameObject m_exAwakeEquip;
    /// <summary>
    /// Cloned once for each ball the pool lacks. Each clone is parented under m_exAwakeEquip.
    /// </summary>
    [SerializeField] protected CardExAwakeEquipBall m_exAwakeEquipBallPrefab;

    // ∞進化スプライトルート
    [SerializeField] protected GameObject m_infiniteEvoRoot;
    // ∞進化ラベル
    [SerializeField] protected GameObject m_infiniteEvoLabel;
    // ∞進化アイコン
    [SerializeField] protected GameObject m_infiniteEvoIcon;

    // 覚醒進化エフェクト
    [SerializeField] protected GameObject m_AwakeEvoEffect;
    
    //-------------------------------------------------------------------------
    // 必要な初期化を済ませたCardパーツ
    //-------------------------------------------------------------------------
    protected Transform[] childrenList;
    /// <summary>
    /// Created lazily by SetPresentIcon. SetupOption hides it on every call, and later calls reuse
    /// it.
    /// </summary>
    protected GameObject m_presentIcon;
    /// <summary>
    /// Blinks the present icon and, on request, the param label. It is created lazily by
    /// SetPresentIcon, and SetupOption hides it again.
    /// </summary>
    protected MultiExSpriteBlink m_multiExSpriteBlink;
    /// <summary>
    /// Blinks the mana stamp together with the mana-plus label. switchManaInfo creates it, and
    /// SetupOption hides it before deciding whether to restart it.
    /// </summary>
    protected MultiExSpriteBlink m_multiExSpriteBlinkMana;

    /// <summary>
    /// Cached in Awake. It stays null if the stamp object is unassigned or has no exSprite.
    /// </summary>
    private exSprite m_AwakeStampSprite;
    private exSprite m_ExAwakeStampSprite;
    private exSprite m_StrongStampSprite;
    /// <summary>
    /// Pool of ex-awake balls. It only grows: surplus balls are deactivated, not destroyed, so a
    /// later call can reuse them.
    /// </summary>
    private List<CardExAwakeEquipBall> m_exAwakeBallList = new List<CardExAwakeEquipBall>();
    // パス名
    protected const string PATH_NAME_SPRITE_EXP = "kyouka";
    /// <summary>
    /// Exp stamp sprite used when the reset flag is set. The plain "kyouka" sprite is used
    /// otherwise.
    /// </summary>
    protected const string PATH_NAME_SPRITE_DIS_EXP = "DisKyouka";
    // トレード用 / サポーター用 共通
    protected const string PATH_NAME_SPRITE_AWAKE = "AwakeIcon";
    /// <summary>
    /// Awake stamp sprite used when the reset flag is set, in place of AwakeIcon.
    /// </summary>
    protected const string PATH_NAME_SPRITE_DIS_AWAKE = "DisAwakeIcon";
    // トレード用の究振
    protected const string PATH_NAME_SPRITE_EXAWAKE = "ExAwakeIcon";
    // サポート用の究振
    protected const string PATH_NAME_SPRITE_EXAWAKE_SUPPORTER = "ExAwakeSupporterIcon";

    /// <summary>
    /// 毎度サイズ指定するのがめんどいので、
    /// 差し替え直前に検索する
    /// </summary>
    private void Awake() {
        // Each lookup is guarded, so a prefab without one of these stamps still initialises. The
        // matching cached sprite is simply left null.
        if(m_AwakeStamp != null) {
            m_AwakeStampSprite = m_AwakeStamp.GetComponent<exSprite>();
        }
        if(m_StrongStamp != null) {
            m_StrongStampSprite = m_StrongStamp.GetComponent<exSprite>();
        }
        if(m_ExAwakeStamp != null) {
            m_ExAwakeStampSprite = m_ExAwakeStamp.GetComponent<exSprite>();
        }
    }

    /// <summary>
    /// Order matters here. The badge setter runs after SetParamLabelObject because a visible badge
    /// hides the param label again. SetExAwakeEquipIcon also runs after it, because it starts or
    /// stops the label's BlinkLabel.
    /// </summary>
    public virtual void SetupOption(OptionParam _param, int rarity, int mainAttr) {
        SetRarityIcon(rarity, _param.isRarityIconEnabled, _param.isShiftZ_Pos);
        SetAwakeStamp(_param.isAwakeStampEnabled, _param.isReset);
        SetEvolStamp(_param.isEvolStampEnabled, _param.isEnableEvol);
        SetManaStamp(_param.isManaStampEnabled);
        SetExpStamp(_param.isExpStampEnabled, _param.isReset);
        SetNewIcon(_param.isNewIconStampEnabled);
        SetFavoriteStamp(_param.isFavoriteStampEnabled);
        SetParamLabelObject(_param.isParamLabelEnabled, _param.text, _param.isShiftZ_Pos);
        SetManaPlus(_param.isManaPlusEnabled, _param.manaPlus, _param.manaPlusLimit);
        // The box-count badge is shown only while an EditCardManager instance exists. Otherwise it
        // is hidden whatever isMaterialBoxEnable says.
        SetMaterialBoxCountLabel(EditCardManager.GetInstance() != null && _param.isMaterialBoxEnable, _param.materialBoxCount);
        SetEquipStamp(_param.isEquipStampEnabled);
        SetExAwakeStamp(_param.isExAwakeStampEnabled, _param.isExAwakeSupporter);
        SetExAwakeEquipIcon(_param.isExAwakeEquiped, _param.exAwakeEquipedNum, mainAttr);
        SetInfinteIcon(_param.isInfiniteEvoIconEnabled);
        SetAwakeEvoEffect(_param.isAwoke);

        // Any present-icon blink from an earlier setup is hidden, and the param label's renderer
        // is switched back on. A later SetPresentIcon call restarts the blink.
        if(m_multiExSpriteBlink != null) {
            m_multiExSpriteBlink.gameObject.SetActive(false);
            if(m_paramLabel != null) {
                m_paramLabel.enabled = true;
            }
        }
        if(m_presentIcon != null) {
            m_presentIcon.SetActive(false);
        }

        // Same reset for the mana blink, so the blink only runs when the check below turns it back
        // on.
        if(m_multiExSpriteBlinkMana != null) {
            m_multiExSpriteBlinkMana.gameObject.SetActive(false);
            if(m_ManaPlus != null) {
                m_ManaPlus.enabled = true;
            }
        }
        // The mana blink starts only when a limit bonus exists and the mana stamp was just shown.
        // For example, manaPlusLimit 2 with isManaStampEnabled true restarts it.
        if(_param.manaPlusLimit > 0 && m_ManaStamp.gameObject.activeSelf) {
            this.switchManaInfo();
        }
    }

    //---------------------------------------------------------------
    // 引数の値でオブジェクトの表示状態を切り替える
    //---------------------------------------------------------------
	protected void SetRarityIcon(int rarity, bool enabled, bool z_shift = false) {
		// Z is updated even when the icon is being hidden, so the next time it is shown it is
		// already at the right depth.
		Vector3 localPos = this.m_Rarity.transform.localPosition;
		localPos.z = z_shift ? RARITY_IN_MATERIAL_Z : RARITY_DEFAULT_Z;
		this.m_Rarity.transform.localPosition = localPos;
		this.m_Rarity.gameObject.SetActive(enabled);
		if( enabled == false ) {
			this.m_Rarity.gameObject.SetActive(enabled);
			return;
		} else {
    		// ここで差し替え処理
    		string newName = Utils.GetRareIconName( rarity );
    		// The sprite is swapped by the name that Utils.GetRareIconName derives from the rarity
    		// value.
    		Utils.ReplaceSpriteByName( this.m_Rarity, newName, false, true );
        }
	}

    /// <summary>
    /// Does nothing when no label is assigned. When disabled, it only hides the label, and the text
    /// is left as it was.
    /// </summary>
    protected virtual void SetParamLabelObject(bool enabled, string text, bool pos_shift = false) {
        if(m_paramLabel == null) {
            return;
        }
        m_paramLabel.gameObject.SetActive(enabled);
        if(!enabled) {
            return;
        }
        if (pos_shift) {
            // Moves the label to a fixed spot and keeps its z. A later call without pos_shift does
            // not move it back.
            m_paramLabel.transform.localPosition = new Vector3( -37.0f, -36.0f, this.m_paramLabel.transform.localPosition.z);
        }
        SetTextObject(m_paramLabel, text);
    }

    protected void SetManaPlus(bool enabled, int plus, int plusLimit) {
        // Regular and limit bonuses are shown as one total. For example, plus 3 and limit 2
        // display "+5" in the limit colour.
        int plusSum = plus + plusLimit;
        // A total below 1, such as 0 + 0, hides the label and skips the text update.
        if(!enabled || plusSum < 1) {
            m_ManaPlus.gameObject.SetActive(false);
            return;
        }
        // iTweenアニメ停止
        iTween[] tweens = m_ManaPlus.gameObject.GetComponents<iTween>();
        foreach(iTween tween in tweens) {
            Destroy(tween);
        }
        string valueText = "+" + plusSum.ToString();
        // The shown value is capped. For example, a total of 12000 displays "+9999".
        if(plusSum > 9999) {
            valueText = "+9999";
        }
        SetTextObject(m_ManaPlus, valueText);
        // Any limit bonus switches both gradient colours to Card.MANA_PLUS_LIMIT_VALE. With no
        // limit bonus the label is plain white.
        if(plusLimit > 0) {
            m_ManaPlus.topColor = Card.MANA_PLUS_LIMIT_VALE;
            m_ManaPlus.botColor = Card.MANA_PLUS_LIMIT_VALE;
        } else {
            m_ManaPlus.topColor = Color.white;
            m_ManaPlus.botColor = Color.white;
        }
    }

    public void SetMaterialBoxCountLabel(bool enabled, int count) {
        if(m_badge == null) {
            return;
        }
        // Negative counts are clamped, so -3 shows as 0.
        if(count < 0) {
            count = 0;
        }
        m_badge.gameObject.SetActive(enabled);
        if(!enabled) {
            return;
        }
        m_badge.SetNumber(count, 999);
        // The badge and the param label share the spot, so showing the badge hides the label.
        m_paramLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the text and calls Commit to rebuild the font. The object's active state then follows
    /// this component's own enabled flag, so a disabled CardIconAppend leaves the label hidden.
    /// </summary>
    protected void SetTextObject(exSpriteFont font, string text) {
        font.text = text;
        font.Commit();
        font.gameObject.SetActive(this.enabled);
    }

    //---------------------------------------------------------------
    // 引数の値でオブジェクトの表示状態を切り替える
    //---------------------------------------------------------------
    protected void SetAwakeStamp(bool flag, bool reset = false) {
        this.m_AwakeStamp.SetActive( flag );
        if(flag) {
            if(reset) {
                // With reset, the "Dis" variant is used. The swap happens only when the cached
                // sprite's current name differs, which avoids a redundant replacement on repeated
                // setups.
                if(Utils.GetNameInSprite(m_AwakeStampSprite) != PATH_NAME_SPRITE_DIS_AWAKE) {
                    Utils.ReplaceSpriteByName( m_AwakeStampSprite, PATH_NAME_SPRITE_DIS_AWAKE, false, true);
                }
            }
            else {
                if(Utils.GetNameInSprite(m_AwakeStampSprite) != PATH_NAME_SPRITE_AWAKE) {
                    Utils.ReplaceSpriteByName( m_AwakeStampSprite, PATH_NAME_SPRITE_AWAKE, false, true);
                }
            }
        }
    }

    protected void SetExAwakeStamp(bool flag, bool isExAwakeSupporter) {
        this.m_ExAwakeStamp.SetActive(flag);
        if(flag) {
            // Supporter cards get their own ex-awake sprite, and trade use gets ExAwakeIcon. As
            // with the other stamps, the swap happens only when the name differs.
            if(isExAwakeSupporter) {
                if(Utils.GetNameInSprite(m_ExAwakeStampSprite) != PATH_NAME_SPRITE_EXAWAKE_SUPPORTER) {
                    Utils.ReplaceSpriteByName(m_ExAwakeStampSprite, PATH_NAME_SPRITE_EXAWAKE_SUPPORTER, false, true);
                }
            }
            else {
                if(Utils.GetNameInSprite(m_ExAwakeStampSprite) != PATH_NAME_SPRITE_EXAWAKE) {
                    Utils.ReplaceSpriteByName(m_ExAwakeStampSprite, PATH_NAME_SPRITE_EXAWAKE, false, true);
                }
            }
        }
    }

    /// <summary>
    /// Overload used by HideStatusObject. Unlike the two-argument version, it leaves the rarity
    /// blink untouched.
    /// </summary>
    protected virtual void SetEvolStamp(bool flag) {
        this.m_EvolStamp.SetActive( flag );
    }

    protected virtual void SetEvolStamp(bool flag, bool enableEvol) {
        this.m_EvolStamp.SetActive( flag );

        // レアリティ点滅表示
        if(enableEvol)
        {
            // When evolution is possible, the rarity icon's _ImageTrans05 is enabled before play
            // is called.
            this.m_Rarity.GetComponent<_ImageTrans05>().enabled = true;
            this.m_Rarity.GetComponent<_ImageTrans05>().play();
        }
        else
        {
            // Otherwise it is stopped first and then disabled.
            this.m_Rarity.GetComponent<_ImageTrans05>().stop();
            this.m_Rarity.GetComponent<_ImageTrans05>().enabled = false;
        }
    }

    protected virtual void SetManaStamp( bool flag ) {
        // Each time the stamp is shown, its exSprite tint is reset to white when present.
        this.m_ManaStamp.SetActive( flag );
        if(flag) {
            exSprite ex = this.m_ManaStamp.GetComponent<exSprite>();
            if(ex!=null) {
                ex.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Mirrors SetAwakeStamp, switching between the kyouka and DisKyouka sprites through the sprite
    /// cached in Awake.
    /// </summary>
    protected virtual void SetExpStamp(bool flag, bool reset = false) {
        this.m_StrongStamp.SetActive( flag );
        if(flag) {
            if(reset) {
                if(Utils.GetNameInSprite(m_StrongStampSprite) != PATH_NAME_SPRITE_DIS_EXP) {
                    Utils.ReplaceSpriteByName( m_StrongStampSprite, PATH_NAME_SPRITE_DIS_EXP, false, true);
                }
            }
            else {
                if(Utils.GetNameInSprite(m_StrongStampSprite) != PATH_NAME_SPRITE_EXP) {
                    Utils.ReplaceSpriteByName( m_StrongStampSprite, PATH_NAME_SPRITE_EXP, false, true);
                }
            }
        }
    }

    protected virtual void SetEquipStamp( bool flag ) {
        this.m_EquipStamp.SetActive( flag );
    }

    protected virtual void SetFavoriteStamp( bool flag ) {
        // Skipped when the prefab has no favourite stamp.
        if(m_FavoriteStamp==null) {
            return;
        }
        this.m_FavoriteStamp.SetActive( flag );
    }
    
    protected virtual void SetNewIcon( bool flag ) {
        if(m_NewIcon==null) {
            return;
        }
        m_NewIcon.SetActive( flag );
        if(flag)
        {
            // _ImageTrans03 is enabled before play while the New icon shows, and stopped before
            // being disabled when it hides.
            m_NewIcon.GetComponent<_ImageTrans03>().enabled = true;
            m_NewIcon.GetComponent<_ImageTrans03>().play();
        }
        else
        {
            m_NewIcon.GetComponent<_ImageTrans03>().stop();
            m_NewIcon.GetComponent<_ImageTrans03>().enabled = false;
        }
    }

    protected virtual void SetAwakeEvoEffect( bool flag ) {
        if(m_AwakeEvoEffect==null) {
            return;
        }
        // Hidden or shown only. The particles are restarted by ResetAwokeEffect.
        m_AwakeEvoEffect.SetActive(flag);
    }

    protected virtual void SetInfinteIcon(bool flag) {
        // All three objects must be assigned. If any is missing, the call does nothing.
        if(m_infiniteEvoRoot == null || m_infiniteEvoLabel == null || m_infiniteEvoIcon == null) {
            return;
        }
        m_infiniteEvoRoot.SetActive(flag);
        if(flag) {
            // ラベル点滅表示
            m_infiniteEvoLabel.GetComponent<_ImageTrans07>().enabled = true;
            // The label and the icon each run their own _ImageTrans07, enabled and then played.
            m_infiniteEvoLabel.GetComponent<_ImageTrans07>().play();

            // アイコン点滅表示
            m_infiniteEvoIcon.GetComponent<_ImageTrans07>().enabled = true;
            m_infiniteEvoIcon.GetComponent<_ImageTrans07>().play();
        }
        else if(m_infiniteEvoRoot.activeSelf) {
            // ラベル点滅表示 停止
            m_infiniteEvoLabel.GetComponent<_ImageTrans07>().stop();
            m_infiniteEvoLabel.GetComponent<_ImageTrans07>().enabled = false;

            // アイコン点滅表示 停止
            m_infiniteEvoIcon.GetComponent<_ImageTrans07>().stop();
            m_infiniteEvoIcon.GetComponent<_ImageTrans07>().enabled = false;
        }
    }

    /// <summary>
    /// Does nothing without the ball root. The root follows isSet, and the param label's BlinkLabel
    /// is enabled and eased in on every call. When isSet is false and the label exists, the blink
    /// is stopped and the balls are left as they are.
    /// </summary>
    protected void SetExAwakeEquipIcon(bool isSet, int equipedNum, int mainAttr) {
        if(m_exAwakeEquip == null) {
            return;
        }
        m_exAwakeEquip.SetActive(isSet);
        if(m_paramLabel != null) {
            BlinkLabel label = m_paramLabel.GetComponent<BlinkLabel>();
            if(label != null) {
                label.enabled = true;
                label.playEaseExpo();
            }
            if(!isSet) {
                if(label != null) {
                    label.stop();
                }
                return;
            }
        }
        // Active balls always form a prefix of the pool: the grow branch activates indices 0 to
        // equipedNum-1, and the shrink branch only hides from the tail. This lets the count below
        // stand for "the first N".
        if (m_exAwakeBallList.Count > 0) {
            int activeCount = this.GetActiveExAwakeBallCount();
            // Grow case. For example, with a pool of 2 holding 1 active ball and a need of 3,
            // indices 0 and 1 are refreshed and reactivated, and index 2 is instantiated at x =
            // 32.
            if (activeCount < equipedNum) {
                int count = m_exAwakeBallList.Count;
                for (int i = 0;i < equipedNum;i++) {
                    CardExAwakeEquipBall board;
                    if (i < count) {
                        board = m_exAwakeBallList[i];
                        board.SetBall(mainAttr);
                        board.gameObject.SetActive(true);
                    }
                    else {
                        board = Instantiate(m_exAwakeEquipBallPrefab) as CardExAwakeEquipBall;
                        board.transform.parent = m_exAwakeEquip.transform;
                        float x = DISTANCE_EXAWAKE_BALL * i;
                        board.transform.localPosition = new Vector3(x,0,0);
                        board.transform.localScale = Vector3.one;
                        board.SetBall(mainAttr);
                        m_exAwakeBallList.Add(board);
                    }
                }
            }
            else {
                // Shrink or equal case. For example, with 3 active and a need of 1, index 0 gets
                // SetBall and indices 1 and 2 are deactivated. With a need of 0, every active ball
                // is hidden.
                for (int i = 0;i < activeCount;i++) {
                    CardExAwakeEquipBall board = m_exAwakeBallList[i];
                    if (i < equipedNum) {
                        board.SetBall(mainAttr);
                    }
                    else {
                        board.gameObject.SetActive(false);
                    }
                }
            }
        }
        else {
            // Empty pool: builds equipedNum balls from scratch, each spaced by
            // DISTANCE_EXAWAKE_BALL.
            for (int i = 0;i < equipedNum;i++) {
                CardExAwakeEquipBall board = Instantiate(m_exAwakeEquipBallPrefab) as CardExAwakeEquipBall;
                board.transform.parent = m_exAwakeEquip.transform;
                float x = DISTANCE_EXAWAKE_BALL * i;
                board.transform.localPosition = new Vector3(x,0,0);
                board.transform.localScale = Vector3.one;
                m_exAwakeBallList.Add(board);
                board.SetBall(mainAttr);
            }
        }
    }
    
    /// <summary>
    /// Toggles only the root. The pooled balls and their states are kept.
    /// </summary>
    public void SetExAwakeEquipActive(bool flag) {
        if(m_exAwakeEquip != null) {
            m_exAwakeEquip.SetActive(flag);
        }
    }

    /// <summary>
    /// The flag is passed to the evolution, awake and mana stamps and to the param label. The exp
    /// stamp and the ex-awake balls are always hidden.
    /// </summary>
    public void HideStatusObject( bool flag )
    {
        SetEvolStamp(flag);
        SetAwakeStamp(flag);
        SetManaStamp(flag);
        SetExpStamp(false);
        // Passes null text. With flag true, the label is shown and its text is set to null.
        SetParamLabelObject(flag, null);
        // The -1 attribute is never applied, because isSet false either returns early or hides
        // balls without calling SetBall.
        SetExAwakeEquipIcon(false, 0, -1);
    }

    public void SetLayer(int layer) {
        if( childrenList == null ) {
            // Children, including inactive ones, are collected on the first call only. Objects
            // parented afterwards, such as new balls or blink helpers, are not in the cached list.
            childrenList =  gameObject.GetComponentsInChildren<Transform>(true);
        }
        foreach(Transform child in childrenList) {
			child.gameObject.layer = layer;
		}
    }

    /// <summary>
    /// Counts pooled balls whose own active flag is set. Ancestor activity is ignored.
    /// </summary>
    private int GetActiveExAwakeBallCount() {
        int count = 0;
        if (m_exAwakeBallList.Count == 0) {
            return count;
        }
        for (int i = 0;i < m_exAwakeBallList.Count;i++) {
            if (m_exAwakeBallList[i].gameObject.activeSelf) {
                count++;
            }
        }
        return count;
    }

    // UIカードの色を指定
    public void SetColor(Color color) {
        if(this.m_Rarity != null) {
            m_Rarity.color = color;
			m_Rarity.Commit();
        }
        if(this.m_paramLabel != null) {
			m_paramLabel.topColor = color;
            m_paramLabel.botColor = color;
			m_paramLabel.Commit();
        }
        if(this.m_ManaPlus != null) {
            m_ManaPlus.topColor = color;
            m_ManaPlus.botColor = color;
            m_ManaPlus.Commit();
        }
    }

    public void ShowAwakeEvoEffectOnly(bool isShow) {
        // Deactivates every direct child, including any lazily added blink or present objects.
        // Afterwards only the awake-evolution effect can be turned back on.
        foreach(Transform childTransform in this.transform) {
            childTransform.gameObject.SetActive(false);
        }
        if(isShow) {
            SetAwakeEvoEffect(isShow);
        }
    }

    public void ResetAwokeEffect() {
        // Clear followed by Play restarts the particle system from empty. Nothing happens if the
        // effect has no ParticleSystem.
        ParticleSystem awakeEvoEffect = this.m_AwakeEvoEffect.GetComponent<ParticleSystem>();
        if( awakeEvoEffect ) {
            awakeEvoEffect.Clear();
            awakeEvoEffect.Play();
        }
    }
    
    public void SetPresentIcon(bool isShowParamLabel) {
        // The blink helper is loaded from Resources once, then parented at this object's origin.
        if(m_multiExSpriteBlink == null) {
            GameObject obj = Instantiate( Resources.Load("Prefabs/Card/Common/MultiExSpriteBlink") ) as GameObject;
            m_multiExSpriteBlink = obj.GetComponent<MultiExSpriteBlink>();
            if(m_multiExSpriteBlink == null) {
                return;
            }
            m_multiExSpriteBlink.transform.parent = this.transform;
            m_multiExSpriteBlink.transform.localPosition = Vector3.zero;
        }
        m_multiExSpriteBlink.gameObject.SetActive(true);
        if(m_presentIcon == null) {
            // The present icon is also loaded once, placed at (-25, -25, -0.6) with unit scale,
            // and reused by later calls.
            m_presentIcon = Instantiate( Resources.Load("Prefabs/Card/Common/PresentIcon") ) as GameObject;
            if(m_presentIcon == null) {
                return;
            }
            m_presentIcon.transform.parent = this.transform;
            m_presentIcon.transform.localPosition = new Vector3(-25,-25,-0.6f);
            m_presentIcon.transform.localScale = Vector3.one;
        }

        List<exSpriteBase> exSpriteList = new List<exSpriteBase>();
        if(m_paramLabel != null) {
            // When the param label joins the blink, its own BlinkLabel is disabled and stopped.
            // That leaves MultiExSpriteBlink as the only thing driving it.
            if(isShowParamLabel) {
                BlinkLabel label = m_paramLabel.GetComponent<BlinkLabel>();
                if(label != null) {
                    label.enabled = false;
                    label.stop();
                }
                exSpriteList.Add(m_paramLabel);
            }
        }

        exSprite presentIconSprite = m_presentIcon.GetComponent<exSprite>();
        if(presentIconSprite != null) {
            exSpriteList.Add(presentIconSprite);
        }
        // Setup is called only when at least one sprite was collected. With no present sprite and
        // no label, the helper stays active but is not set up.
        if(exSpriteList.Count > 0) {
            m_multiExSpriteBlink.Setup(exSpriteList, 1.4f, 1.0f);
        }
    }

    protected void switchManaInfo() {
        // Needs both the mana stamp and the mana-plus label. Without the stamp's exSprite there is
        // nothing to blink.
        if(m_ManaStamp == null || m_ManaPlus == null) {
            return;
        }
        exSprite exImage = m_ManaStamp.GetComponent<exSprite>();
        if(exImage == null) {
            return;
        }

        // The mana blink helper is loaded and parented once, separately from the present-icon
        // helper. The two can therefore run side by side.
        if(m_multiExSpriteBlinkMana == null) {
            GameObject obj = Instantiate( Resources.Load("Prefabs/Card/Common/MultiExSpriteBlink") ) as GameObject;
            m_multiExSpriteBlinkMana = obj.GetComponent<MultiExSpriteBlink>();
            if(m_multiExSpriteBlinkMana == null) {
                return;
            }
            m_multiExSpriteBlinkMana.transform.parent = this.transform;
            m_multiExSpriteBlinkMana.transform.localPosition = Vector3.zero;
        }
        m_multiExSpriteBlinkMana.gameObject.SetActive(true);

        List<exSpriteBase> exSpriteList = new List<exSpriteBase>();
        exSpriteList.Add(exImage);
        exSpriteList.Add(m_ManaPlus);

        // The stamp sprite and the mana-plus label are driven together by this one helper.
        m_multiExSpriteBlinkMana.Setup(exSpriteList, 1.0f, 1.0f);
    }
}
