/*
 * Implements three of the card's special skills. Chain Slash builds its special-skill damage
 * parameters, asset paths and a camera shake, and picks a target: either the player's valid manual
 * choice or one found by a chain of filter steps. Chain Slash All does its setup in PreCalculate.
 * There it resolves the card's attribute and boosted parameters, loads the effect bundles,
 * collects the living enemies, and derives a chain bonus and an animation size from their count.
 * CreateCommandList then schedules timed commands that hide the battlefield, play the slash,
 * damage every target, add the chain and restore everything. Charge and Delay overrides the base
 * skill's card, camera, magic-circle and big-character placement.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#region SpecialSkill

// チェインスラッシュ
public partial class Card : Character
{
    private partial class SpecialSkill_ChainSlash : SpecialSkill_EffectiveAttack
    {
        // 敵選択後に呼ぶ
        private SkillData.ContructParam CalcContractParam(
            SkillData skillData, Enemy target, bool isSub = false
        )
        {
            // 攻撃力計算
            int attrFrom = 0;
            float attackUp = 0.0f;
            // The buff lookup fills both the multiplier and its source. In the percent branch
            // below, the multiplier is rebuilt from the skill parameters.
            _card.GetAttackUpBuff(out attackUp, out attrFrom);

            // LastedForOneTurnのダメージ計算を参考
            var attack = SSParam;
            var calcedAttack = 0;
            var levelAwake = _card.CalcSpecialSkillParamUp(SkillData.Type.ChainSlash);
            int param1AwakePlus = levelAwake.param;
            // Percent skills take the card's final advanced attack as the base and fold the skill
            // power into the multiplier. For example, with SSParam 200, SSParam2 2, an awake bonus
            // of 10 and a buff of 0.5, the result is (200/100*2 + 0.1 + 0.5)/2 = 2.3.
            if (skillData.paramType == SkillData.PARAM_PERCENT) {
                // 回復量の場合はアドバンス補正UP後の回復量
                calcedAttack = _card.CalcFinalAdvAttack();
                attackUp = (attack / 100.0f * SSParam2 + (param1AwakePlus / 100.0f) + attackUp) / SSParam2;
            } else {
                // Flat skills add the awake bonus straight to the attack value, e.g. 500 + 10 =
                // 510, and keep the buff multiplier as it is.
                calcedAttack = attack + param1AwakePlus;
            }
            // The sub-hit uses the skill's second attribute, so the same target can be hit with a
            // different affinity.
            int atkAtt = isSub ? m_subAttr : m_mainAttr;
            return EnemyManager.GetInstance().MakeSpSkillDamageParam(
                _card,
                target,
                atkAtt,
                calcedAttack,
                attackUp,
                attrFrom,
                SSParam,
                SSParam2,
                (SkillData.Type)skillData.type,
                Enemy.Damage.EffectType.Invalid,
                false
            );
        }

        #region compile
        /// <summary>
        /// Each helper appends a fixed child name to the bundle root, e.g. "Root" becomes
        /// "Root/ATK_S".
        /// </summary>
        private string MakeATKAssetNameS(string rootAssetName)
        {
            return rootAssetName + "/ATK_S";
        }

        private string MakeATKAssetNameL(string rootAssetName)
        {
            return rootAssetName + "/ATK_L";
        }

        private string MakeDMGAssetNameS(string rootAssetName)
        {
            return rootAssetName + "/DMG_S";
        }

        private string MakeDMGAssetNameL(string rootAssetName)
        {
            return rootAssetName + "/DMG_L";
        }
        #endregion

        #region ProcCameraShake
        /// <summary>
        /// Without a camera object nothing shakes. The angle's sign is ignored, so a slash at -30
        /// degrees shakes the same as one at 30.
        /// </summary>
        private void ProcCameraShake(GameObject camObj, float slashRotate)
        {
            if (camObj == null)
            {
                return;
            }

            // 切り裂く向きが横とか縦とかで、揺れを調整する
            float x = 0.5f * Mathf.Sin(Mathf.Abs(slashRotate) * Mathf.Deg2Rad);
            float y = 0.5f * Mathf.Cos(Mathf.Abs(slashRotate) * Mathf.Deg2Rad);
            iTween.ShakePosition(camObj, iTween.Hash(new object[] { "x", x, "y", y, "islocal", true, "time", 0.2f }));
        }
        #endregion

        #region Target
        /// <summary>
        /// Keeps the manual target only if it came from active targeting, is not dying and can take
        /// damage. Otherwise it runs the filter chain and falls back to a random enemy.
        /// </summary>
        private Enemy GetSlashFinalTarget(bool isSub = false)
        {
            var enemy = _card.ManualTarget;
            // fromSelect is true when the card was not actively targeting, so a stale ManualTarget
            // is not trusted.
            var fromSelect = !_card.isTargeting;

            // サポートカードの場合はサブ対象を採用
            if (null != _card.param && _card.param.IsCopyActionSkill())
            {
                // Copy-action cards switch to the sub target only for the sub-hit and only if one
                // exists. They keep the main targeting flag.
                if (isSub && null != _card.ManualSubTarget) {
                    enemy = _card.ManualSubTarget;
                }
            } else {
                int checkAtt = isSub ? m_subAttr : m_mainAttr;
                int sub_attr = _card.GetSubAttr();

                // For other cards, the sub target and its own targeting flag apply only when the
                // attribute being used is set (not -1) and matches the card's sub attribute.
                if (checkAtt != -1 && checkAtt == sub_attr) {
                    enemy = _card.ManualSubTarget;
                    fromSelect = !_card.isSubTargeting;
                }
            }

            var isSetTarget = !(null == enemy || enemy.IsDeathContruct() || !enemy.IsValidDamage() || fromSelect);

            // 秒切りが設定されていないか、戦闘後に死亡した場合もランダム
            if (!isSetTarget)
            {
                enemy = null;

                Enemy[] enemys = EnemyManager.GetInstance().GetAllEnemy();
                // The Check delegate only passes the list, so the filter steps read this field to
                // know which attribute to rate affinity with.
                m_isSubForTarget = isSub;
                var list = new List<Enemy>(enemys);

                // 秒切り対象を選出
                Check cbProc = GetSlashAliveList;
                while (cbProc != null)
                {
                    cbProc = cbProc(ref list);
                }

                if (list.Count > 0)
                {
                    // UnityEngine.Random.Range with ints excludes the upper bound, so every list
                    // index can be picked.
                    if (list.Count > 1)
                    {
                        // 複数いたらランダムで選出
                        return list[UnityEngine.Random.Range(0, list.Count)];
                    }
                    return list[0];
                }

                // enemy was cleared above, so this is reached whenever the chain left an empty
                // list, and a random enemy is drawn instead.
                if (null == enemy)
                {
                    // 生き残りでもいなければランダムで選出する
                    return EnemyManager.GetInstance().GetRandomEnemy();
                }
            }
            return enemy;
        }
        #endregion

        #region Process
        /// <summary>
        /// Keeps non-null enemies that are alive and can take damage. Exactly one survivor ends the
        /// chain. Any other count, zero included, goes on to the affinity step with the filtered
        /// list.
        /// </summary>
        private Check GetSlashAliveList(ref List<Enemy> enemys)
        {
            var aliveTargetEnemys = new List<Enemy>();
            Enemy em;
            foreach (var e in enemys)
            {
                em = e;
                if (em == null)
                {
                    continue;
                }
                if (em.IsDead())
                {
                    continue;
                }
                if (!em.IsValidDamage())
                {
                    continue;
                }
                aliveTargetEnemys.Add(em);
            }

            // 死亡してない対象が一体の場合はとどめ
            if (aliveTargetEnemys.Count == 1)
            {
                enemys = aliveTargetEnemys;
                return null;
            }
            enemys = aliveTargetEnemys;
            return GetSlashGoodAISHOUList;
        }

        private Check GetSlashGoodAISHOUList(ref List<Enemy> enemys)
        {
            // Consts.AISHOU is indexed by attacker attribute then defender attribute. Here 1.5
            // counts as the strong matchup.
            int attackAisho = m_isSubForTarget ? m_subAttr : m_mainAttr;
            var victims = new List<Enemy>();
            Enemy em;
            foreach (var e in enemys)
            {
                em = e;
                if (em == null)
                {
                    continue;
                }
                if (em.IsDead())
                {
                    continue;
                }

                // Enemies with no attribute (-1) are left for the neutral step and never count as
                // strong matchups.
                if (em.param.attr == -1)
                {
                    continue;
                }
                if (Consts.AISHOU[attackAisho, em.param.attr] == 1.5f)
                {
                    victims.Add(em);
                }
            }

            // 相性が良い対象がいない場合は等倍の属性に攻撃
            if (victims.Count == 0)
            {
                return GetSlashNormalAISHOUList;
            }
            if (victims.Count == 1)
            {
                enemys = victims;
                return null;
            }
            enemys = victims;
            return _card.GetMinTurnList;
        }

        /// <summary>
        /// Counts enemies with no attribute, or with a 1.0 multiplier, as neutral. One match ends
        /// the chain. If none match, the incoming list is kept and is still passed to
        /// GetMinTurnList.
        /// </summary>
        private Check GetSlashNormalAISHOUList(ref List<Enemy> enemys)
        {
            int attackAisho = m_isSubForTarget ? m_subAttr : m_mainAttr;
            var victims = new List<Enemy>();
            
            foreach (var em in enemys)
            {
                if (em == null)
                {
                    continue;
                }
                if (em.IsDead())
                {
                    continue;
                }

                if (em.param.attr == -1 || Consts.AISHOU[attackAisho, em.param.attr] == 1.0f)
                {
                    victims.Add(em);
                }
            }

            if (victims.Count == 1)
            {
                enemys = victims;
                return null;
            }
            else if (victims.Count > 1)
            {
                enemys = victims;
            }
            return _card.GetMinTurnList;
        }
        #endregion

        #region Helper
        /// <summary>
        /// Uses only the first and last array entries, so a single-element array returns that
        /// entry's position. The array must not be empty.
        /// </summary>
        private static Vector3 GetTargetPosition(Enemy[] targets)
        { // 全敵味方の中心位置を取得
            return Vector3.Lerp(targets[0].transform.position, targets[targets.Length - 1].transform.position, 0.5f);
        }
        #endregion
    }
}

/// チェインスラッシュ(敵全体にダメージ)
public partial class Card : Character
{
    /// <summary>
    /// Hits every living enemy once, then adds chains whose count grows with the number of enemies
    /// hit.
    /// </summary>
    private class SpecialSkill_ChainSlashAll : SpecialSKill_CmdBase
    {
        /// <summary>
        /// A chain bonus up to 6 uses the small slash and animation. Up to 20 it uses the medium
        /// slash, and above that the 21_x slash. Any bonus over 6 switches the launch animation to
        /// MEDIUM.
        /// </summary>
        private const int THRESHOLD_CHAIN_MAX_S = 6;
        private const int THRESHOLD_CHAIN_MAX_M = 20;

        private const float INVOKE_TIME_START = 0.0f;
        private const float INVOKE_MAIN_START = 2.5f;

        /// <summary>
        /// The M timings trail the S ones by 2.0, matching the longer medium launch animation.
        /// Damage and the chain effect share a timestamp.
        /// </summary>
        private const float INVOKE_TIME_DAMAGE_S = 3.0f;
        private const float INVOKE_TIME_CHAIN_EFFECT_S = 3.0f;
        private const float INVOKE_TIME_CHAIN_ADD_S = 4.4f;
        private const float INVOKE_TIME_LEAST_COMMAND_END_S = 4.5f;

        private const float INVOKE_TIME_DAMAGE_M = 5.0f;
        private const float INVOKE_TIME_CHAIN_EFFECT_M = 5.0f;
        private const float INVOKE_TIME_CHAIN_ADD_M = 6.4f;
        private const float INVOKE_TIME_LEAST_COMMAND_END_M = 6.5f;

        /// <summary>
        /// Only SMALL and MEDIUM index the two-entry lists below, so MAX must never be used as an
        /// index.
        /// </summary>
        enum ANIM_TYPE {
            SMALL = 0,
            MEDIUM,
            MAX,
        }

        private static readonly string EF_SS_CHAINSLASHALL_COMMON_ACT = "EF_CH_ChainSlashAll_Act";
        private static readonly string PATH_CHAINSLASHALL_COMMON_CHARA = "chara_card";
        private static readonly string EF_SS_CHAINSLASHALL_COMMON_CHAINEFFECT = "EF_CH_ChainSlashAll_ChainEff";
        private static readonly string EF_SS_CHAINSLASHALL_MAIN_ATK = "Atk";
        private static readonly string EF_SS_CHAINSLASHALL_MAIN_SLASH_1_6 = "Slash_1_6";
        private static readonly string EF_SS_CHAINSLASHALL_MAIN_SLASH_7_20 = "Slash_7_20";
        private static readonly string EF_SS_CHAINSLASHALL_MAIN_SLASH_21_x = "Slash_21_x";

        // メンバ
        private ANIM_TYPE m_animationType;
        private GameObject m_actObj;
        private GameObject m_chainEffectObj;
        private GameObject m_mainEffectObject;
        private GameObject m_atkObj;
        private GameObject m_slashObj;
        private GameObject m_chainObj;
        
        /// <summary>
        /// Every list here has one entry per size and is indexed by (int)m_animationType.
        /// </summary>
        private ReadOnlyCollection<string> ACT_ANIM_NAMELIST = Array.AsReadOnly(new string[] {
            "ChainSlashAll_S",
            "ChainSlashAll_M",
        });
        
        private ReadOnlyCollection<string> ATK_ANIM_NAMELIST = Array.AsReadOnly(new string[] {
            "ChainSlashAll_Atk_S",
            "ChainSlashAll_Atk_M",
        });

        private ReadOnlyCollection<float> DAMAGE_TIMING_LIST = Array.AsReadOnly(new float[] {
            INVOKE_TIME_DAMAGE_S,
            INVOKE_TIME_DAMAGE_M,
        });

        private ReadOnlyCollection<float> EFFECT_TIMING_LIST = Array.AsReadOnly(new float[] {
            INVOKE_TIME_CHAIN_EFFECT_S,
            INVOKE_TIME_CHAIN_EFFECT_M,
        });

        private ReadOnlyCollection<float> ADD_TIMING_LIST = Array.AsReadOnly(new float[] {
            INVOKE_TIME_CHAIN_ADD_S,
            INVOKE_TIME_CHAIN_ADD_M,
        });

        private ReadOnlyCollection<float> LEAST_COMMANDEND_TIMING_LIST = Array.AsReadOnly(new float[] {
            INVOKE_TIME_LEAST_COMMAND_END_S,
            INVOKE_TIME_LEAST_COMMAND_END_M,
        });

        /// <summary>
        /// Stays -1 until PreCalculate finds a nonzero attribute in the card's skill data.
        /// </summary>
        private int m_mainAttr = -1;
        private int m_multPowParam;
        /// <summary>
        /// This is the leading factor of the chain formula. Nothing in this class changes it from
        /// 1.
        /// </summary>
        private int m_multBaseParam = 1;
        /// <summary>
        /// Filled with living enemies in PreCalculate and damaged in ApplyDamage.
        /// </summary>
        private List<Enemy> m_targetList = new List<Enemy>();
        private int m_atkParam = 0;
        private string m_mainAssetName = string.Empty;
        private SkillData m_awakeAddSkill;
        /// <summary>
        /// Time of the closing command: the launch clip length, but never less than the size's
        /// minimum end time.
        /// </summary>
        private float m_animationTime = 0.0f;
        private int m_addChainCount = 0;

        public SpecialSkill_ChainSlashAll(Card card) : base(card)
        {
        }

        /// <summary>
        /// The order matters: the chain count needs the target list, the animation size needs the
        /// chain count, and the end time needs the instantiated, playing launch object.
        /// </summary>
        protected override void PreCalculate(Card card)
        {
            var bsm = BattleSkillManager.GetInstance();
            bsm.ClearBundleResourceList();

            // 事前計算
            m_awakeAddSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.ChainSlashAll);

            // 該当カードの属性を見てどの引数をメインで使うか判定
            m_mainAttr = -1;
            var cardSkill = card.param.spSkillData;
            // The first nonzero element wins, in the order fire 0, water 1, thunder 2, dark 3,
            // light 4. With none set the attribute stays -1, and the asset lookup falls back to
            // fire.
            if (cardSkill.fire != 0) {
                m_mainAttr = 0;
            } else if (cardSkill.water != 0) {
                m_mainAttr = 1;
            } else if (cardSkill.thunder != 0) {
                m_mainAttr = 2;
            } else if (cardSkill.dark != 0) {
                m_mainAttr = 3;
            } else if (cardSkill.light != 0) {
                m_mainAttr = 4;
            }

            // 攻撃計算を事前に取得
            m_atkParam = SSParam + m_awakeAddSkill.param;
            m_multPowParam = SSParam2 + m_awakeAddSkill.param2;
            m_mainAssetName = GetAssetBundleNameByAttr(m_mainAttr);

            // 起動アセットのロード開始
            if (!string.IsNullOrEmpty("EF_CH_ChainSlashAll_htx1d26t30")) {
                bsm.MakeBundleResourceList("EF_CH_ChainSlashAll_htx1d26t30", false);
            }

            if (!string.IsNullOrEmpty(m_mainAssetName)) {
                bsm.MakeBundleResourceList(m_mainAssetName, true);
            }

            // 対象リスト取得
            var enemys = EnemyManager.GetInstance().GetAllEnemy();
            for (int i = 0; i < enemys.Length; i++)
            {
                if (enemys[i] != null && !enemys[i].IsDead())
                {
                    m_targetList.Add(enemys[i]);
                }
            }
            
            // チェイン数を計算
            m_addChainCount = CalcChainNum(m_targetList.Count);

            // 起動アセットが大きいのでサイズによってアニメーションを変える
            m_animationType = m_addChainCount > THRESHOLD_CHAIN_MAX_S ? ANIM_TYPE.MEDIUM : ANIM_TYPE.SMALL;

            m_rootEffectObject = bsm.SearchBundleEffectObject("EF_CH_ChainSlashAll_htx1d26t30");
            if (null != m_rootEffectObject)
            {
                m_actObj = bsm.SearchAndInstantiate(EF_SS_CHAINSLASHALL_COMMON_ACT);
                if (null != m_actObj)
                {
                    SetupAEVListener(m_actObj);
                    m_actObj.SetActive(true);
                }
            }

            m_mainEffectObject = bsm.SearchBundleEffectObject(m_mainAssetName);
            if (null != m_mainEffectObject)
            {
                m_atkObj = bsm.SearchAndInstantiate(m_mainAssetName + "/" + EF_SS_CHAINSLASHALL_MAIN_ATK);
                if (null != m_atkObj)
                {
                    SetupAEVListener(m_atkObj);
                    m_atkObj.SetActive(true);
                }
            }

            InitAnimation(m_animationType);

            if (null != m_actObj)
            {
                // 事前計算時点のanimationTimeを取得
                Animator animator = m_actObj.GetComponent<Animator>();
                if (null != animator)
                {
                    // Updating by zero applies the Play from InitAnimation. If the requested clip
                    // is still being transitioned into, its length is read from the next state
                    // instead.
                    animator.Update(0.0f);
                    AnimatorStateInfo current = animator.GetCurrentAnimatorStateInfo(0);
                    if (current.nameHash != Animator.StringToHash(ACT_ANIM_NAMELIST[(int)m_animationType]))
                    {
                        current = animator.GetNextAnimatorStateInfo(0);
                    }
                    // For example, a 4.0 small clip yields max(4.0, 4.5) = 4.5.
                    m_animationTime = Math.Max(current.length, LEAST_COMMANDEND_TIMING_LIST[(int)m_animationType]);
                    // Both objects are hidden after measuring and reactivated in CommandStart.
                    m_actObj.SetActive(false);
                }
            }

            if (null != m_atkObj)
            {
                m_atkObj.SetActive(false);
            }
        }

        /// <summary>
        /// Schedules start at 0 and the main slash at 2.5. Damage, chain effect and chain add
        /// follow at the size's timings, and the end comes at the measured animation time.
        /// </summary>
        protected override void CreateCommandList()
        {
            {
                SpCommand cmd = new SpCommand();
                cmd.invokeTime = INVOKE_TIME_START;
                cmd.funcAction = CommandStart;
                m_commandList.Add(cmd);
            }
            {
                SpCommand cmd = new SpCommand();
                cmd.invokeTime = INVOKE_MAIN_START;
                cmd.funcAction = MainEffect;
                m_commandList.Add(cmd);
            }

            {
                SpCommand cmd = new SpCommand();
                cmd.invokeTime = DAMAGE_TIMING_LIST[(int)m_animationType];
                cmd.funcAction = ApplyDamage;
                m_commandList.Add(cmd);
            }
            {
                SpCommand cmd = new SpCommand();
                cmd.invokeTime = EFFECT_TIMING_LIST[(int)m_animationType];
                cmd.funcAction = ChainEffect;
                m_commandList.Add(cmd);
            }
            {
                SpCommand cmd = new SpCommand();
                cmd.invokeTime = ADD_TIMING_LIST[(int)m_animationType];
                cmd.funcAction = ChainProcess;
                m_commandList.Add(cmd);
            }

            // m_abnormalStateList内のバフ消化タイミングを調整するために、アニメーションの尺で後処理を呼ぶ
            {
                SpCommand cmd = new SpCommand();
                cmd.invokeTime = m_animationTime;
                cmd.funcAction = CommandEnd;
                m_commandList.Add(cmd);
            }
        }

        private void CommandStart()
        {
            var questManager = QuestManager.GetInstance();
            var bsm = BattleSkillManager.GetInstance();
            // If either bundle root is missing, nothing is shown. CommandEnd only bails out when
            // both are missing.
            if (null == m_rootEffectObject || null == m_mainEffectObject)
            {
                return;
            }
            
            if (null != m_actObj)
            {
                m_actObj.SetActive(true);

                // The launch object's own camera becomes the external camera, and its depth of -1
                // sets its draw order.
                Camera cam = m_actObj.GetComponentInChildren<Camera>();
                if (null != cam)
                {
                    DeckManager.GetInstance().SetExternalCamera(cam);
                    PostEffectController.GetInstance().Register(cam);
                    Utils.DisableCullingMaskForSpecialSkillLayer(cam);
                    cam.depth = -1.0f;
                }

                // The first material of the character mesh gets the card's big texture, so the
                // cut-in shows this card.
                GameObject bone = m_actObj.FindChildWithAll(PATH_CHAINSLASHALL_COMMON_CHARA, true);
                if (null != bone)
                {
                    Renderer render = bone.GetComponent<Renderer>();
                    if (render != null && render.materials != null && render.materials.Length > 0)
                    {
                        Material material = render.materials[0];

                        //認証演出用にテクスチャを置換
                        material.SetTexture("_MainTex", _card.param.bigTexture);
                    }
                }
            }
            
            if (null != m_atkObj)
            {
                m_atkObj.SetActive(true);
                var source = m_atkObj.GetComponentInChildren<AudioSource>();
                if (null != source)
                {
                    source.gameObject.AddComponent<AudioSourceTimeScalePitch>();
                }
            }

            // Replays the chosen clips from the start now that the objects are active again.
            InitAnimation(m_animationType);

            {
                GameManager gameManager = GameManager.GetInstance();
                // 守り呪文の場合は敵と味方を反転
                if (gameManager.IsDefender() || gameManager.IsSingle3dBattle())
                {
                    var quizMgr = QuizManager.GetInstance();
                    quizMgr.SetEnemyUIActivateFlag(false);
                }

                // 既存のチェインマーク取っておく
                BattleUI battleUI = gameManager.battleUI.GetComponent<BattleUI>();
                // The chain counter object is kept so ChainEffect can spawn at its position. With
                // no combo yet, the icon is set up without animation.
                m_chainObj = battleUI.continuityCollectNum;
                if (questManager.comboNum <= 0)
                {
                    //カンストしたら引き戻せないので
                    battleUI.SetupChainIconWithoutAnim();
                }
                
                bsm.SetChainObject(m_chainObj, m_ssRareOrtho);
                bsm.HideChainIcon();
            }

            // Field buffs, the battlefield, the battle camera and the UI are hidden while the
            // background fades to black over 0.18.
            FieldBuffManager.GetInstance().SetActiveBuffAll(false);

            BattleField.I.HideBattleField();
            
            GameManager.GetInstance().BattleCamera.gameObject.SetActive(false);
            EscapeBattleUI(0.5f);

            ChangeBgColor(GameManager.GetInstance().defaultMulBGColor, new Color(0.0f, 0.0f, 0.0f), 0.18f, "RemoveBattleMap");
        }

        private void MainEffect()
        {
            var bsm = BattleSkillManager.GetInstance();

            // For example, a bonus of 5 picks Slash_1_6, 7 picks Slash_7_20 and 21 picks
            // Slash_21_x.
            var assetName = GetSlashAssetName(m_addChainCount);

            if (null != m_mainEffectObject)
            {
                m_slashObj = bsm.SearchAndInstantiate(m_mainAssetName + "/" + assetName);
                if (null != m_slashObj)
                {
                    m_slashObj.SetActive(true);
                    SetupAEVListener(m_slashObj);
                    var source = m_slashObj.GetComponentInChildren<AudioSource>();
                    if (null != source)
                    {
                        source.gameObject.AddComponent<AudioSourceTimeScalePitch>();
                    }
                }
            }
        }

        /// <summary>
        /// Every collected target takes one hit with the card's main attribute, and each hit is
        /// flagged as last.
        /// </summary>
        private void ApplyDamage()
        {
            for (int i = 0; i < m_targetList.Count; i++)
            {
                AddSSDamage(m_targetList[i], m_mainAttr, true);
            }
        }

        /// <summary>
        /// Spawns at the chain counter saved in CommandStart.
        /// </summary>
        private void ChainEffect()
        {
            var bsm = BattleSkillManager.GetInstance();
            m_chainEffectObj = bsm.SearchAndInstantiate(EF_SS_CHAINSLASHALL_COMMON_CHAINEFFECT);
            if (null != m_chainEffectObj)
            {
                m_chainEffectObj.transform.position = m_chainObj.transform.position;
                m_chainEffectObj.SetActive(true);
                SetupAEVListener(m_chainEffectObj);
                var source = m_chainEffectObj.GetComponentInChildren<AudioSource>();
                if (null != source)
                {
                    source.gameObject.AddComponent<AudioSourceTimeScalePitch>();
                }
            }
        }

        private void ChainProcess()
        {
            var questManager = QuestManager.GetInstance();
            var bsm = BattleSkillManager.GetInstance();
            // The precomputed bonus is added, and the icon hidden in CommandStart returns only
            // when the combo is positive.
            questManager.AddComboNum(m_addChainCount, true);
            if (questManager.comboNum > 0)
            {
                bsm.ShowChainIcon();
            }
        }

        private void CommandEnd()
        {
            // The restore steps run when at least one of the bundle roots was found.
            if (m_rootEffectObject == null && m_mainEffectObject == null)
            {
                return;
            }

            {
                GameManager gameManager = GameManager.GetInstance();
                // 守り呪文の場合は敵と味方を反転
                if (gameManager.IsDefender() || gameManager.IsSingle3dBattle())
                {
                    var quizMgr = QuizManager.GetInstance();
                    quizMgr.SetEnemyUIActivateFlag(true);
                }
            }

            GameManager.GetInstance().BattleCamera.gameObject.SetActive(true);
            ReturnBgColor(new Color(0.0f, 0.0f, 0.0f), 0.0f, DEFAULT_RETURN_WAIT_TIME);
            ReturnBattleUI(0.5f);

            ResetObject();
        }

        /// <summary>
        /// Maps attribute indices 0–4 to their bundles. Any other value, including -1, uses the
        /// fire bundle.
        /// </summary>
        private string GetAssetBundleNameByAttr(int attr)
        {
            string assetName = string.Empty;
            switch (attr)
            {
                case 0:
                    assetName = "EF_CH_ChainSlashAll_Fire_iwqrk1cuhl";
                    break;
                case 1:
                    assetName = "EF_CH_ChainSlashAll_Water_8ndfgc29z6";
                    break;
                case 2:
                    assetName = "EF_CH_ChainSlashAll_Thunder_iq79m17wba";
                    break;
                case 3:
                    assetName = "EF_CH_ChainSlashAll_Dark_e0as6dv12h";
                    break;
                case 4:
                    assetName = "EF_CH_ChainSlashAll_Light_5h7nvpafc7";
                    break;
                default:
                    // 属性付与無い場合キャンセル演出はあるが本来はありえない
                    assetName = "EF_CH_ChainSlashAll_Fire_iwqrk1cuhl";
                    break;
            }

            return assetName;
        }

        private string GetSlashAssetName(int chain)
        {
            if (chain <= THRESHOLD_CHAIN_MAX_S)
            {
                return EF_SS_CHAINSLASHALL_MAIN_SLASH_1_6;
            }
            else if (chain <= THRESHOLD_CHAIN_MAX_M)
            {
                return EF_SS_CHAINSLASHALL_MAIN_SLASH_7_20;
            }
            return EF_SS_CHAINSLASHALL_MAIN_SLASH_21_x;
        }

        /// <summary>
        /// A geometric series with base m_multBaseParam and ratio m_multPowParam over n terms,
        /// truncated to int. With ratio 3 and n 4 it gives (81-1)/2 = 40. With ratio 1 it gives
        /// base*n. With ratio 0 and n of at least 1 it gives 1.
        /// </summary>
        private int CalcChainNum(int n)
        {
            // チェイン増加公式
            // chain_add = (param1 + param1comp) * ((param2 + param2comp) ^ n - 1) / ((param2 + param2comp) - 1) ※乗算
            if (m_multPowParam > 1)
            {
                return (int)(m_multBaseParam * (Mathf.Pow(m_multPowParam, n) - 1) / (m_multPowParam - 1));
            }
            else if (m_multPowParam < 1)
            {
                return (int)(m_multBaseParam * (1 - Mathf.Pow(m_multPowParam, n)) / (1 - m_multPowParam));
            }
            return m_multBaseParam * n;
        }

        /// <summary>
        /// Each Animator is updated by zero, then jumps to the clip for the given size. A missing
        /// object or Animator is skipped.
        /// </summary>
        private void InitAnimation(ANIM_TYPE anim_type)
        {
            if (null != m_actObj)
            {
                Animator animator = m_actObj.GetComponent<Animator>();
                if (null != animator)
                {
                    animator.Update(0.0f);
                    animator.Play(ACT_ANIM_NAMELIST[(int)anim_type]);
                }
            }

            if (null != m_atkObj)
            {
                Animator animator = m_atkObj.GetComponent<Animator>();
                if (null != animator)
                {
                    animator.Update(0.0f);
                    animator.Play(ATK_ANIM_NAMELIST[(int)anim_type]);
                }
            }
        }

        /// <summary>
        /// A null or empty list deals no damage.
        /// </summary>
        private void AddSSDamageEvent(
            List<Enemy> targetList,
            int attr,
            bool isLast)
        {
            if (null != targetList && targetList.Count > 0)
            {
                for (int i = 0; i < targetList.Count; i++)
                {
                    AddSSDamage(targetList[i], attr, isLast);
                }
            }
        }

        /// <summary>
        /// Percent skills use the final advanced attack and add m_atkParam/100 to the multiplier,
        /// e.g. 150 adds 1.5. Flat skills use m_atkParam directly. The second skill parameter is
        /// passed as 0.
        /// </summary>
        private void AddSSDamage(Enemy target, int attr, bool isLast)
        {
            // 攻撃力計算
            int atkFrom = 0;
            float atkUp = 0.0f;
            _card.GetAttackUpBuff(out atkUp, out atkFrom);

            int atkParam = 0;
            if (_card.param.spSkillData.paramType == SkillData.PARAM_PERCENT)
            {
                // 回復量の場合はアドバンス補正UP後の回復量
                atkParam = _card.CalcFinalAdvAttack();
                atkUp += m_atkParam * 0.01f;
            }
            else
            {
                atkParam = m_atkParam;
            }

            var param = EnemyManager.GetInstance().MakeSpSkillDamageParam(
                _card,
                target,
                attr,
                atkParam,
                atkUp,
                atkFrom,
                SSParam,
                0,
                SkillData.Type.ChainSlashAll,
                Enemy.Damage.EffectType.Invalid,
                false
            );
            // isLast is set on the built parameters before the enemy receives them.
            param.isLast = isLast;

            target.AddSSDamage(param, true);
        }

        /// <summary>
        /// Releases the chain object and restores buffs, camera and battlefield. Bundle roots are
        /// only dereferenced, while instantiated objects are destroyed.
        /// </summary>
        private void ResetObject()
        {
            var bsm = BattleSkillManager.GetInstance();
            bsm.ReleaseChainObject();
            
            FieldBuffManager.GetInstance().SetActiveBuffAll(true);

            DeckManager.GetInstance().ResetExternalCamera();
            
            BattleField.GetInstance().ShowBattleField();
            
            if (m_rootEffectObject != null)
            {
                m_rootEffectObject = null;
            }

            Utils.SafeDestroy(ref m_actObj);
            Utils.SafeDestroy(ref m_chainEffectObj);

            if (m_mainEffectObject != null)
            {
                m_mainEffectObject = null;
            }

            Utils.SafeDestroy(ref m_atkObj);
            Utils.SafeDestroy(ref m_slashObj);
        }

        public override void OnSoftwareReset()
        {
            // References are still held only if CommandEnd's cleanup has not run, so an
            // interrupted skill is cleaned up here before the base reset.
            if (m_rootEffectObject != null || m_mainEffectObject != null)
            {
                ResetObject();
            }
            base.OnSoftwareReset();
        }
    }
}

// 増援呪文
public partial class Card : Character
{
    /// チャージ&ディレイの演出・発仁変更した物(ディレイキャンセル演出を使用している);
    private partial class SpecialSkill_ChargeAndDelay : SpecialSkill_Base
    {
        // メンバ
        private bool m_isAlreadyAction = false;
        /// <summary>
        /// Enemies this skill acts on, open to subclasses.
        /// </summary>
        protected List<Enemy> _targetList = new List<Enemy>();

        public SpecialSkill_ChargeAndDelay(Card card) : base(card)
        {
        }

        /// SetupCameraPostEffect用のリソース名称
        private UnityEngine.Object[] m_CacheCameraEffects = new UnityEngine.Object[] { 
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Cam/EF_DelayHaste_3D_Cam"),
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Cam/EF_DelayHaste_3D_Cam_WorldModel"),
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Cam/EF_DelayHaste_3D_Cam_Flash"),
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Cam/EF_DelayHaste_3D_Cam_OtherParts"),
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Cam/EF_DelayHaste_3D_Cam_Enargy"),
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Cam/EF_DelayHaste_3D_Cam_Haste")
        };
        /// SetupCameraPostEffect用のリソース名称(エネルギー部分)
        private UnityEngine.Object[] m_CacheEnergyEffects = new UnityEngine.Object[] { 
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Enemy_Left"),
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Enemy_Center"),
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Enemy_Right"),
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Enemy_Center"),
            Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Enemy_Center")
        };
        /// チェイン条件のエフェクト
        private UnityEngine.Object m_CacheChainEffect = Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Enemy");
        /// ディレイ時のエフェクト
        private UnityEngine.Object m_CacheDelayEffect = Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_3D_Enemy_Delay");
       
      
        #region OverrideFunctions
        protected override void MoveWindowStart()
        {
            MoveWindowStart(true);
        }

        protected override void MoveCardStart()
        {
            // The 0.75 counter starts this phase ahead of its default timing.
            base.MoveCardStart(0.5f, 0.5f, new UnityEngine.Vector3(-90f, 1860f, -100f));
            _counter = 0.75f;   // 前倒し
        }

        protected override void MoveCameraStart()
        {
            // The camera moves and turns over 1.5 with easeInOutExpo. When extension enemies are
            // present it pulls back further to fit them.
            var time = 1.5f;
            var easetype = iTween.EaseType.easeInOutExpo;
            var movePos = new Vector3(1.8f, 1.18f, -15.3f);
            if (EnemyManager.I.IsExtensionEnemy())
            {//OneMore
                movePos = new Vector3(2.25f, 1.93f, -18.52f);
            }

            iTween.MoveTo(GameManager.GetInstance().BattleCamera.gameObject,
                iTween.Hash(new object[] { "position", movePos, "time", time, "easetype", easetype }));
            iTween.RotateTo(GameManager.GetInstance().BattleCamera.gameObject,
                iTween.Hash(new object[] { "rotation", new Vector3(13f, 352f, 0f), "time", time, "easetype", easetype }));
            
            // Enemies rotate back to 0 over the same time and easing as the camera.
            EnemyManager.GetInstance().RotateEnemy(0f, 1.5f, easetype);
        }

        protected override Vector3 GetMahoujinPos()
        {
            return new Vector3(0.82f, -0.80f, -10.84f);
        }

        protected override void SetupCharaBigPos()
        {
            // The big character is placed near the magic circle, copies the battle camera's
            // rotation and is scaled to 1.5.
            _card.CardCharaBig.transform.position = new Vector3(0.4308f, -1.004f, -9.0793f); 
            _card.CardCharaBig.transform.rotation = GameManager.GetInstance().BattleCamera.transform.rotation;
            _card.CardCharaBig.transform.localScale = new UnityEngine.Vector3(1.5f, 1.5f, 1.5f);
        }
        #endregion OverrideFunctions
    }
    #endregion SpecialSkill
}
