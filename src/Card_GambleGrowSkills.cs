/*
 * Defines two nested skill behaviours of Card. The first applies a GambleCritical buff once per
 * activation and can collect living deck cards whose attribute bit is set in the skill's attribute
 * mask. The second builds a timed command list for a multi-hit special attack. A pre-action loads
 * effect bundles and spawns a dedicated camera and enemy stage, then small hits alternate between
 * the card's main and sub attribute, one or two finish hits follow, and an end command tears the
 * stage down and restores the battle view. Hit count and per-hit power both grow with the card's
 * growAttackCount, and reaching the grow cap switches to longer finish timings and the second
 * finish asset and camera animation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;


public partial class Card : Character
{
    #region 自動行動
    public partial class SpecialSkill_GambleCritical : SpecialSkill_Recover
    {
        #region function
        /// <summary>
        /// Runs at most once per instance, because m_alreadyAction is set at the end and later
        /// calls return at once. The buff is only set up when the skill's target field is 0; with
        /// any other target the flag is still set and nothing is applied.
        /// </summary>
        protected override void OnApplyParams()
        {
            if (m_alreadyAction)
            {
                return;
            }

            // rate, num and id come from SSParam, SSParam2 and SSParam3 and are passed to
            // SetupBuff in the order rate, paramType, attribute, num, id.
            int attribute = MakeAttributeBit();
            int paramType = m_skillData.paramType;
            int rate = SSParam;
            int id = SSParam3;
            int num = SSParam2;

            if (m_skillData.target == 0)
            {
                // 攻撃側と同じ属性を対象にする.
                _card.SetupBuff(
                    Card.BuffType.GambleCritical,
                    rate,
                    paramType,
                    attribute,
                    num,
                    id,
                    false,
                    -1,
                    true,
                    false
                    );
            }

            m_alreadyAction = true;
        }
        
        /// <summary>
        /// Looks the object up by path under root and swaps _MainTex on its first material. A
        /// missing object, renderer or material leaves everything unchanged.
        /// </summary>
        private void SetCardTextureByObjectName(GameObject root, string objectName, Texture2D tex)
        {
            Transform objTransform = root.transform.Find(objectName);
            if (objTransform != null)
            {
                GameObject obj = objTransform.gameObject;
                Renderer renderer = obj.GetComponent<Renderer>();
                if (renderer != null && renderer.materials != null && renderer.materials.Length > 0)
                {
                    renderer.materials[0].SetTexture("_MainTex", tex);
                }
            }
        }

        /// <summary>
        /// Appends each deck card that is non-null, has param, has HP above 0 and has its attribute
        /// bit set in the MakeAttributeBit mask. Entries already in m_availabilityCardsList are
        /// kept, so each call adds to them.
        /// </summary>
        protected void GetAvailabilityCards()
        {
            int attribute = MakeAttributeBit();
            List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
            foreach (var card in cardList)
            {
                if (card == null)
                {
                    continue;
                }
                if (card.param == null)
                {
                    continue;
                }
                if (card.param.currentHp <= 0)
                {
                    continue;
                }
                // For example, attr 2 tests bit 1 << 2 = 4, and the card is kept only if that bit
                // is set in attribute.
                if (((1 << card.param.attr) & attribute) == 0)
                {
                    continue;
                }

                m_availabilityCardsList.Add(card);
            }
        }
        #endregion
    }
    #endregion

    #region 必殺技
    private partial class SpecialSkill_GrowAttack : SpecialSKill_CmdBase
    {
        #region const
        static readonly string EF_SS_GROWATTACK_CAMERA_ROOT = "EF_CH_GrowAttack_Cam_Root";
        static readonly string EF_SS_GROWATTACK_3D_ENEMYALL = "EF_CH_GrowAttack_3D_EnemyAll";
        static readonly string EF_SS_GROWATTACK_LOC_00 = "locator00";
        static readonly string EF_SS_GROWATTACK_LOC_01 = "locator01";
        static readonly string EF_SS_GROWATTACK_LOC_02 = "locator02";
        static readonly string EF_SS_GROWATTACK_LOC_03 = "locator03";
        static readonly string EF_SS_GROWATTACK_LOC_04 = "locator04";
        static readonly string EF_SS_GROWATTACK_LOC_05 = "locator05";
        static readonly string EF_SS_GROWATTACK_LOC_06 = "locator06";
        static readonly string EF_SS_GROWATTACK_LOC_07 = "locator07";
        static readonly string GROWATTACK_ATK_S = "ATK_S";
        static readonly string GROWATTACK_ATK_L1 = "ATK_L1";
        static readonly string GROWATTACK_ATK_L2 = "ATK_L2";
        static readonly string GROWATTACK_ATK_L_MAIN = "main";
        static readonly string GROWATTACK_ATK_L_SUB = "sub";
        /// <summary>
        /// ChangeCameraAnimation indexes this list by the integer value of CAMERA_ANIM_TYPE, so
        /// each name's position has to match the enum value used to play it.
        /// </summary>
        readonly ReadOnlyCollection<string> CAMERA_ANIM_NAMELIST = Array.AsReadOnly(new string[]
        {
            "EF_CH_GrowAttack_Cam_In",
            "EF_CH_GrowAttack_Cam_Loop",
            "EF_CH_GrowAttack_Cam_Out1",
            "EF_CH_GrowAttack_Cam_Out2",
        });
        /// <summary>
        /// Eight per-hit locator names. GetLocatorObj wraps hit indices past the end back to the
        /// start, so hit 8 reuses locator00.
        /// </summary>
        readonly ReadOnlyCollection<string> LOCATOR_LIST = Array.AsReadOnly(new string[]
        {
            EF_SS_GROWATTACK_LOC_00,
            EF_SS_GROWATTACK_LOC_01,
            EF_SS_GROWATTACK_LOC_02,
            EF_SS_GROWATTACK_LOC_03,
            EF_SS_GROWATTACK_LOC_04,
            EF_SS_GROWATTACK_LOC_05,
            EF_SS_GROWATTACK_LOC_06,
            EF_SS_GROWATTACK_LOC_07,
        });

        /// <summary>
        /// All times are seconds from the start of the command list. Small hits are spaced from
        /// INVOKE_TIME_CHANGE_CAMERA, and the finish damage and end times are offsets from the
        /// finish effect time.
        /// </summary>
        const float INVOKE_TIME_PREACTION = 0.0f;
        const float INVOKE_TIME_CHANGE_CAMERA = 1.3f;
        const float INVOKE_TIME_NOSUBATTACK_CHANGE_CAMERA = 1.0f;
        /// <summary>
        /// Lower bound for every hit count, so a count of 1 is the smallest any getter returns.
        /// </summary>
        const int ATTACK_COUNT_MIN = 1;
        const float ATTACK_TIME_INTERVAL = 0.3f;
        const float DAMAGE_TIME_INTERVAL = 0.56f;
        const float FINISH_ATTACK_CAMERA_TIME_DELAY = 1.0f;
        const float FINISH_DAMAGE_TIME_DELAY = 1.1f;
        const float FINISH_DAMAGE_TIME_MAXDELAY = 2.8f;
        const float END_TIME_DELAY = 3.3f;
        const float END_TIME_MAXDELAY = 5.0f;
        #endregion

        #region member
        /// <summary>
        /// Both objects are created in CommandPreAction and destroyed in CommandEnd or
        /// OnSoftwareReset. While they are null, camera animation and locator lookups do nothing.
        /// </summary>
        GameObject m_camRootObj = null;
        GameObject m_enemyAllObj = null;
        /// <summary>
        /// -1 means no attribute. HasSubAttribute tests m_subAttr against it, and
        /// GetFinishLocatorObj tests m_mainAttr.
        /// </summary>
        int m_mainAttr = -1;
        int m_subAttr = -1;
        /// <summary>
        /// Set by GetAttackFinalTarget to the attribute being searched, just before the alive-check
        /// chain runs.
        /// </summary>
        bool m_isSubForTarget = false;
        /// <summary>
        /// Cached by IsSameTargetAttribute during the first finish hit. The second finish hit then
        /// strikes the enemy already chosen for the sub attribute instead of rolling a new one.
        /// </summary>
        Enemy m_finishMainTarget = null;
        Enemy m_finishSubTarget = null;
        /// <summary>
        /// Supplies the additive param bonuses read by every count and value getter below. It is
        /// set in PreCalculate, so those getters depend on PreCalculate having run first.
        /// </summary>
        SkillData m_awakeAddSkill = null;
        #endregion

        #region function
        public SpecialSkill_GrowAttack(Card card) : base(card)
        { }

        /// <summary>
        /// Captures the awake bonus and both attributes before the command list is built. A card
        /// with no sub attribute is expected to yield -1 for m_subAttr.
        /// </summary>
        protected override void PreCalculate(Card card)
        {
            m_awakeAddSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.GrowAttack);

            m_mainAttr = card.param.attr;
            m_subAttr = card.param.GetSubAttributeForChainSlash();
        }

        /// <summary>
        /// Builds the whole timeline up front. Example with 3 small hits below the grow cap:
        /// pre-action at 0.0, loop camera at 1.3, effects at 1.3/1.6/1.9, damage at 1.86/2.16/2.46,
        /// then finish camera and finish effect at 3.2. Finish damage and the flag reset follow at
        /// 4.3, and the end command runs at 6.5.
        /// </summary>
        protected override void CreateCommandList()
        {
            BattleSkillManager bsMgr = EL_Singleton<BattleSkillManager>.GetInstance();
            bsMgr.ClearBundleResourceList();
            // The count of small hits before the finish. With a sub attribute it already covers
            // both attributes' hits, minus the two finish hits.
            int attackCount = GetGrewAttackNumWithoutFinish();

            SpCommand command = new SpCommand();
            command.invokeTime = INVOKE_TIME_PREACTION;
            command.funcAction = CommandPreAction;
            m_commandList.Add(command);

            // カメラ変更（ループ）
            if (attackCount > 0)
            {
                command = new SpCommand();
                command.invokeTime = INVOKE_TIME_CHANGE_CAMERA;
                command.funcAction = CommandChangeCameraLoop;
                m_commandList.Add(command);
            }
            else
            {
                // With no small hits the camera goes straight to the finish animation at 1.0 s,
                // which is also when GetInvokeTimeAttackEffectFinish places the finish effect.
                command = new SpCommand();
                command.invokeTime = INVOKE_TIME_NOSUBATTACK_CHANGE_CAMERA;
                command.funcAction = CommandChangeCameraFinish;
                m_commandList.Add(command);
            }
            
            // 回数毎にエフェクト生成＆ダメージ
            int effCnt = 0;
            // effCnt and dmgCnt are shared by every closure in the loop and advance once per
            // executed command. The nth command of each kind to run therefore gets index n,
            // whereas the loop variable i is not captured.
            int dmgCnt = 0;
            for (int i = 0; i < attackCount; i++)
            {
                // エフェクト
                command = new SpCommand();
                command.invokeTime = GetInvokeTimeAttackEffect(i);
                command.funcAction = () =>
                {
                    CalcAttackEffect(effCnt);
                    effCnt++;
                };
                m_commandList.Add(command);

                // ダメージ
                command = new SpCommand();
                command.invokeTime = GetInvokeTimeDamage(i);
                command.funcAction = () =>
                {
                    CalcDamage(dmgCnt, false);
                    dmgCnt++;
                };
                m_commandList.Add(command);
            }

            if (attackCount > 0)
            {
                // カメラ変更（Finish）
                command = new SpCommand();
                // Scheduled at the same moment as the finish effect, and only when small hits
                // exist, since otherwise the finish camera was already queued at 1.0 s.
                command.invokeTime = GetInvokeTimeCameraFinish();
                command.funcAction = CommandChangeCameraFinish;
                m_commandList.Add(command);
            }

            // Finishエフェクト
            command = new SpCommand();
            command.invokeTime = GetInvokeTimeAttackEffectFinish();
            command.funcAction = CommandAttackEffectFinish;
            m_commandList.Add(command);

            // Finishダメージ
            int finishAttackCount = 1;
            // A sub attribute adds a second finish hit. Both hits share one invoke time, and
            // finishCnt gives the first to run index 0 (main) and the second index 1 (sub).
            if (HasSubAttribute())
            {
                finishAttackCount = 2;
            }
            int finishCnt = 0;
            for (int i = 0; i < finishAttackCount; i++)
            {
                command = new SpCommand();
                command.invokeTime = GetInvokeTimeDamageFinish();
                command.funcAction = () =>
                {
                    CalcDamage(finishCnt, true);
                    finishCnt++;
                };
                m_commandList.Add(command);
            }

            // ダメージフラグ初期化
            command = new SpCommand();
            // Added after the finish damage commands with the same invoke time, so clearing
            // IsHittingSkill on enemies is queued behind the finish hits.
            command.invokeTime = GetInvokeTimeDamageFinish();
            command.funcAction = () =>
            {
                EL_Singleton<EnemyManager>.GetInstance().ClearFlagHittingSkill();
            };
            m_commandList.Add(command);

            // ERASE
            command = new SpCommand();
            command.invokeTime = GetInvokeTimeEnd();
            command.funcAction = CommandEnd;
            m_commandList.Add(command);
        }

        /// <summary>
        /// Effects start at 1.3 s and are spaced 0.3 s apart: hit 0 at 1.3 s, hit 2 at 1.9 s.
        /// </summary>
        private float GetInvokeTimeAttackEffect(int attackCnt)
        {
            return INVOKE_TIME_CHANGE_CAMERA + ATTACK_TIME_INTERVAL * attackCnt;
        }

        /// <summary>
        /// Damage lands 0.56 s after its effect; hit 0 lands at 1.3 + 0.56 = 1.86 s.
        /// </summary>
        private float GetInvokeTimeDamage(int attackCnt)
        {
            return GetInvokeTimeAttackEffect(attackCnt) + DAMAGE_TIME_INTERVAL;
        }

        /// <summary>
        /// With 3 small hits: GetInvokeTimeAttackEffect(3) = 1.3 + 0.9 = 2.2, plus 1.0 gives 3.2 s,
        /// one slot after the last hit's effect. With no small hits it is 1.0 s.
        /// </summary>
        private float GetInvokeTimeAttackEffectFinish()
        {
            float invokeTime = 0.0f;
            if (GetGrewAttackNumWithoutFinish() > 0)
            {
                invokeTime = GetInvokeTimeAttackEffect(GetGrewAttackNumWithoutFinish()) + FINISH_ATTACK_CAMERA_TIME_DELAY;
            }
            else
            {
                invokeTime = INVOKE_TIME_NOSUBATTACK_CHANGE_CAMERA;
            }

            return invokeTime;
        }

        /// <summary>
        /// Same formula as the finish effect time when small hits exist, which is the only case in
        /// which it is scheduled.
        /// </summary>
        private float GetInvokeTimeCameraFinish()
        {
            return GetInvokeTimeAttackEffect(GetGrewAttackNumWithoutFinish()) + FINISH_ATTACK_CAMERA_TIME_DELAY;
        }

        /// <summary>
        /// Finish effect time plus 1.1 s, or plus 2.8 s at the grow cap. With 3 small hits that
        /// gives 4.3 s or 6.0 s.
        /// </summary>
        private float GetInvokeTimeDamageFinish()
        {
            float waitTime = FINISH_DAMAGE_TIME_DELAY ;
            if (IsGrowMax())
            {
                waitTime = FINISH_DAMAGE_TIME_MAXDELAY;
            }

            return GetInvokeTimeAttackEffectFinish() + waitTime;
        }

        /// <summary>
        /// Finish effect time plus 3.3 s, or plus 5.0 s at the grow cap. With no small hits that
        /// gives 4.3 s or 6.0 s.
        /// </summary>
        private float GetInvokeTimeEnd()
        {
            float waitTime = END_TIME_DELAY;
            if (IsGrowMax())
            {
                waitTime = END_TIME_MAXDELAY;
            }

            return GetInvokeTimeAttackEffectFinish() + waitTime;
        }

        private void CommandPreAction()
        {
            BattleSkillManager bsMgr = EL_Singleton<BattleSkillManager>.GetInstance();
            
            GameManager gMng = EL_Singleton<GameManager>.I;
            // The enemy UI is hidden under the same condition that CommandEnd uses to show it
            // again.
            if (gMng.IsDefender() || gMng.IsSingle3dBattle())
            {
                EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(false);
            }
            
            string bundleName_main = GetAssetBundleName(m_mainAttr);
            // Cleared again so the resource list holds only the bundles registered just below.
            bsMgr.ClearBundleResourceList();
            // カメラ演出はピース属性に関係なく共通
            if (string.IsNullOrEmpty("EF_CH_GrowAttack_ffddq4dl") == false)
            {
                bsMgr.MakeBundleResourceList("EF_CH_GrowAttack_ffddq4dl", false);
            }
            if (string.IsNullOrEmpty(bundleName_main) == false)
            {
                bsMgr.MakeBundleResourceList(bundleName_main, true);
            }
            if (HasSubAttribute())
            {
                string bundleName_sub = GetAssetBundleName(m_subAttr);
                bsMgr.MakeBundleResourceList(bundleName_sub, true);
            }
            // The camera, enemy stage and UI change happen only when the common effect object is
            // found. CommandEnd checks the same field before restoring the background and the
            // battle UI.
            m_rootEffectObject = bsMgr.SearchBundleEffectObject("EF_CH_GrowAttack_ffddq4dl");
            if (m_rootEffectObject != null)
            {
                // 専用カメラ
                m_camRootObj = bsMgr.SearchAndInstantiate(EF_SS_GROWATTACK_CAMERA_ROOT);
                if (m_camRootObj != null)
                {
                    SetupAEVListener(m_camRootObj);
                    m_camRootObj.SetActive(true);
                    ChangeCameraAnimation(CAMERA_ANIM_TYPE.START);

                    // The first camera under the camera root becomes the external camera, gets
                    // post effects, and has the special-skill layer taken out of its culling mask.
                    Camera camera = m_camRootObj.GetComponentInChildren<Camera>();
                    if (camera != null)
                    {
                        EL_Singleton<DeckManager>.I.SetExternalCamera(camera);

                        EL_Singleton<PostEffectController>.I.Register(camera);
                        Utils.DisableCullingMaskForSpecialSkillLayer(camera);

                        // In Unity a lower depth renders earlier, so this camera draws before
                        // cameras with a higher depth.
                        camera.depth = -1.0f;
                    }
                }
                
                // エネミー
                m_enemyAllObj = bsMgr.SearchAndInstantiate(EF_SS_GROWATTACK_3D_ENEMYALL);
                if (m_enemyAllObj != null)
                {
                    SetupAEVListener(m_enemyAllObj);
                    m_enemyAllObj.SetActive(true);

                    // カードテクスチャ
                    Transform objTransform = m_enemyAllObj.transform.FindChild("Chara/chara_card");
                    if ( objTransform != null ) 
                    {
                        Renderer renderer = objTransform.GetComponent<Renderer>();
                        if ( renderer != null && renderer.materials != null && renderer.materials.Length > 0 )
                        {
                            renderer.materials[0].SetTexture("_MainTex", _card.param.bigTexture);
                        }
                    }
                }

                StartEffectUI();
            }
        }

        private void CommandChangeCameraLoop()
        {
            ChangeCameraAnimation(CAMERA_ANIM_TYPE.LOOP);
        }

        /// <summary>
        /// With a sub attribute, odd hit indices use it: hits 0, 2, 4 are main and hits 1, 3, 5 are
        /// sub. All-target skills place the effect under the Enemy2 group. Single-target skills
        /// place it under the stage child named like the chosen enemy, and skip the hit when no
        /// living target is found.
        /// </summary>
        private void CalcAttackEffect(int attackCnt)
        {
            bool isSub = false;
            if (HasSubAttribute() && ((attackCnt % 2) == 1))
            {
                isSub = true;
            }

            if (IsTargetAll())
            {
                SetupEffectS("Enemy2", attackCnt, isSub);
            }
            else
            {
                Enemy enemy = GetAttackFinalTarget(isSub);
                if(enemy != null && !enemy.IsDead())
                {
                    SetupEffectS(enemy.name, attackCnt, isSub);
                }
            }
        }

        /// <summary>
        /// Parents the instantiated small-hit asset to the hit's locator and resets its local
        /// transform so it sits exactly on the locator. If either the locator or the asset is
        /// missing, nothing is shown.
        /// </summary>
        private void SetupEffectS(string name, int attackCnt, bool isSub)
        {
            BattleSkillManager bsMgr = EL_Singleton<BattleSkillManager>.I;

            GameObject locatorObj = GetLocatorObj(name, attackCnt);
            string assetName = MakeATKAssetNameS(isSub);
            GameObject attackEffectObj = bsMgr.SearchAndInstantiate(assetName);
            if (locatorObj != null && attackEffectObj != null)
            {
                attackEffectObj.SetActive(true);
                attackEffectObj.transform.parent = locatorObj.transform;
                attackEffectObj.transform.localPosition = Vector3.zero;
                attackEffectObj.transform.localRotation = Quaternion.identity;
                attackEffectObj.transform.localScale = Vector3.one;
                SetupAEVListener(attackEffectObj);

                // Adds AudioSourceTimeScalePitch to the first AudioSource found under the effect.
                AudioSource audioSource = attackEffectObj.GetComponentInChildren<AudioSource>();
                if (audioSource != null)
                {
                    audioSource.gameObject.AddComponent<AudioSourceTimeScalePitch>();
                }
            }
        }

        /// <summary>
        /// The grow cap selects FINISH2 and otherwise FINISH1, matching the ATK_L2 or ATK_L1 asset
        /// chosen by MakeATKAssetNameL.
        /// </summary>
        private void CommandChangeCameraFinish()
        {
            if (IsGrowMax())
            {
                ChangeCameraAnimation(CAMERA_ANIM_TYPE.FINISH2);
            }
            else
            {
                ChangeCameraAnimation(CAMERA_ANIM_TYPE.FINISH1);
            }
        }

        /// <summary>
        /// Spawns two copies of the large finish asset on the Enemy2 locator. The main copy hides
        /// its sub child and the sub copy hides its main child. Without a sub attribute both names
        /// resolve to the main attribute's asset, so the pair together shows both parts of that one
        /// asset. Only the main copy gets AudioSourceTimeScalePitch.
        /// </summary>
        private void CommandAttackEffectFinish()
        {
            BattleSkillManager bsMgr = EL_Singleton<BattleSkillManager>.I;

            GameObject locatorObj = GetFinishLocatorObj();

            // サブがあったら指定の方を非表示
            string name_main = MakeATKAssetNameL(false);
            string name_sub = MakeATKAssetNameL(true);

            // メイン作成
            GameObject attackEffectObj = bsMgr.SearchAndInstantiate(name_main);
            if (locatorObj != null && attackEffectObj != null)
            {
                attackEffectObj.SetActive(true);
                attackEffectObj.transform.parent = locatorObj.transform;
                attackEffectObj.transform.localPosition = Vector3.zero;
                attackEffectObj.transform.localRotation = Quaternion.identity;
                attackEffectObj.transform.localScale = Vector3.one;
                SetupAEVListener(attackEffectObj);

                Transform subTransform = attackEffectObj.transform.FindChild(GROWATTACK_ATK_L_SUB);
                if (subTransform != null)
                {
                    subTransform.gameObject.SetActive(false);
                }

                AudioSource audioSource = attackEffectObj.GetComponentInChildren<AudioSource>();
                if (audioSource != null)
                {
                    audioSource.gameObject.AddComponent<AudioSourceTimeScalePitch>();
                }
            }

            // サブ作成
            attackEffectObj = bsMgr.SearchAndInstantiate(name_sub);
            if (locatorObj != null && attackEffectObj != null)
            {
                attackEffectObj.SetActive(true);
                attackEffectObj.transform.parent = locatorObj.transform;
                attackEffectObj.transform.localPosition = Vector3.zero;
                attackEffectObj.transform.localRotation = Quaternion.identity;
                attackEffectObj.transform.localScale = Vector3.one;
                SetupAEVListener(attackEffectObj);

                Transform mainTransform = attackEffectObj.transform.FindChild(GROWATTACK_ATK_L_MAIN);
                if (mainTransform != null)
                {
                    mainTransform.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Picks the attribute for hit attackCnt in the same way as CalcAttackEffect and decides
        /// whether the hit is flagged isLast. It then damages every living enemy for all-target
        /// skills, or one chosen enemy otherwise.
        /// </summary>
        private void CalcDamage(int attackCnt, bool isFinish)
        {
            int attr = m_mainAttr;
            bool isSub = false;
            if (HasSubAttribute() && ((attackCnt % 2) == 1))
            {
                isSub = true;
            }
            if (isSub)
            {
                attr = m_subAttr;
            }
            bool isLast = false;
            // Only finish hits can be last. Without a sub attribute the single finish hit (index
            // 0) is last. With one, the sub finish hit (index 1) is last, and the main finish hit
            // is also last when the skill has one target and main and sub resolve to different
            // enemies, so each enemy gets its own last hit.
            if (isFinish)
            {
                if (HasSubAttribute() == false || (attackCnt % 2) == 1)
                {
                    isLast = true;
                }
                else if (IsTargetAll() == false && (attackCnt % 2) == 0 && IsSameTargetAttribute() == false)
                {
                    // 単体対象時でattrが異なる場合は最後の攻撃を見る
                    isLast = true;
                }
            }
            
            if (IsTargetAll())
            {
                // Living enemies are gathered first, then each is marked IsHittingSkill and
                // damaged with the same attribute and isLast flag.
                List<Enemy> enemyList = new List<Enemy>();
                Enemy[] enemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
                for (int i = 0; i < enemys.Length; ++i)
                {
                    if( enemys[i] == null ) 
                    {
                        continue;
                    }
                    if( enemys[i].IsDead() == false ) 
                    {
                        enemyList.Add(enemys[i]);
                    }
                }

                for (int i = 0; i < enemyList.Count; ++i)
                {
                    enemyList[i].IsHittingSkill = true;
                    AddSSDamage(enemyList[i], attr, isLast);
                }
            }
            else
            {
                Enemy enemy = null;
                // Finish hits with a sub attribute reuse the cached targets. Any other hit, or a
                // cached target that is null or dead, triggers a fresh lookup, which may pick a
                // random enemy.
                if (isFinish && HasSubAttribute())
                {
                    enemy = isSub ? m_finishSubTarget : m_finishMainTarget;
                }
                if (enemy == null || enemy.IsDead())
                {
                    enemy = GetAttackFinalTarget(isSub);
                }
                if (enemy != null && !enemy.IsDead())
                {
                    enemy.IsHittingSkill = true;
                    AddSSDamage(enemy, attr, isLast);
                }
            }
        }

        private bool IsSameTargetAttribute()
        {
            bool sameTarget = false;

            // Resolves and stores targets for both attributes, and returns false when either is
            // null. Because GetAttackFinalTarget can choose at random, storing the pair fixes that
            // choice for both finish hits.
            m_finishMainTarget = GetAttackFinalTarget(false);
            m_finishSubTarget = GetAttackFinalTarget(true);
            Enemy main = m_finishMainTarget;
            Enemy sub = m_finishSubTarget;
            if (main != null && sub != null)
            {
                sameTarget = main.Equals(sub);
            }
            return sameTarget;
        }

        /// <summary>
        /// Undoes CommandPreAction and StartEffectUI: it shows the enemy UI again, destroys the
        /// camera and stage objects, re-enables the battle camera and hands the external camera
        /// back.
        /// </summary>
        private void CommandEnd()
        {
            GameManager gMng = EL_Singleton<GameManager>.I;
            if (gMng.IsDefender() || gMng.IsSingle3dBattle())
            {
                EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(true);
            }
            
            if (m_camRootObj != null)
            {
                UnityEngine.Object.Destroy(m_camRootObj);
                m_camRootObj = null;
            }
            if (m_enemyAllObj != null)
            {
                UnityEngine.Object.Destroy(m_enemyAllObj);
                m_enemyAllObj = null;
            }

            {
                EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive(true);
            }

            // Background colour and battle UI are restored only if the pre-action found the root
            // effect, which is the same condition under which StartEffectUI ran.
            if (m_rootEffectObject != null)
            {
                m_rootEffectObject = null;
                ReturnBgColor(new Color(0.0f, 0.0f, 0.0f), 0.3f, 0.3f);
                ReturnBattleUI(0.5f);
            }

            EL_Singleton<BattleField>.I.ShowBattleField();
            EL_Singleton<DeckManager>.I.ResetExternalCamera();
        }

        /// <summary>
        /// Handles animation-event strings of the form type-size-frames. For example, "2-50-15"
        /// shakes the camera root by 0.5 on local x and y for 15 / 30 = 0.5 s. The type part is not
        /// read, strings with fewer than three parts are ignored, and nothing happens before the
        /// camera root exists.
        /// </summary>
        public override void EventFuncSpAction(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            if (m_camRootObj == null)
            {
                return;
            }

            // SPAction で指定した値
            // 0 : タイプ 1 : 揺れの大きさ 2 : 揺らす長さ(アニメフレーム数)
            string[] values = value.Split(new char[] { '-' });
            if (values.Length < 3)
            {
                return;
            }

            float shakeValue = float.Parse(values[1]) / 100.0f; // カメラで扱う大きさに最大値 1.0f に正規化しておく
            float shakeTime = float.Parse(values[2]) * (1.0f / 30.0f); // カメラで扱う時間(秒)に変換しておく
            iTween.ShakePosition(
                m_camRootObj, 
                iTween.Hash("x", shakeValue, "y", shakeValue, "islocal", true, "time", shakeTime));
        }

        /// <summary>
        /// Destroys the root effect and both spawned objects before the base reset, so an
        /// interrupted skill leaves none of its stage behind.
        /// </summary>
        public override void OnSoftwareReset() 
        {
            if (m_rootEffectObject != null)
            {
                UnityEngine.Object.Destroy(m_rootEffectObject);
                m_rootEffectObject = null;
            }
            if (m_camRootObj != null)
            {
                UnityEngine.Object.Destroy(m_camRootObj);
                m_camRootObj = null;
            }
            if (m_enemyAllObj != null)
            {
                UnityEngine.Object.Destroy(m_enemyAllObj);
                m_enemyAllObj = null;
            }

            base.OnSoftwareReset();
        }

        /// <summary>
        /// For percent-type skills the card's final attack is the base and the per-hit value
        /// becomes a multiplier. With 30 per hit, 4 hits and a buff rate of 0.2,
        /// bidirectionalProfRate = 0.30 + 0.2 / 4 = 0.35. For other types the per-hit value is used
        /// directly as the attack. GetGrewAttackNum returns at least 1, so the division is defined.
        /// </summary>
        private void AddSSDamage(Enemy target, int attr, bool isLast)
        {
            int growAttackCount = GetGrewAttackNum(false);
            // 熟練度上昇値.
            int proficiencyBonus = 0;
            // 熟練度上昇の双方向化.
            float bidirectionalProfRate = 0.0f;
            _card.GetAttackUpBuff(out bidirectionalProfRate, out proficiencyBonus);

            SkillData spSkillData = _card.param.spSkillData;

            int grewAttackValuePerHit = GetGrewAttackValuePerHit(false);

            int attackValue = 0;
            if ( spSkillData.paramType == SkillData.PARAM_PERCENT )
            {
                // 回数分ブレークした時の平均値が基礎攻撃力になる.
                attackValue = _card.CalcFinalAdvAttack();

                // 一回の攻撃は係数で主計算.
                bidirectionalProfRate = ((float)(grewAttackValuePerHit) / 100.0f) + (bidirectionalProfRate / (float)(growAttackCount));
            }
            else
            {
                attackValue = grewAttackValuePerHit;
            }
            // targetCount is set to 1 before each hit's damage parameters are built.
            _card.targetCount = 1;
            SkillData.ContructParam dmg = EL_Singleton<EnemyManager>.GetInstance().MakeSpSkillDamageParam(_card, target, attr, attackValue, bidirectionalProfRate, proficiencyBonus, grewAttackValuePerHit, 0, (SkillData.Type)spSkillData.type, Enemy.Damage.EffectType.Invalid, false);
            dmg.isLast = isLast;
            target.AddSSDamage(dmg, true);
        }

        /// <summary>
        /// Hides the battle camera, moves the battle UI away over 0.5 s and fades the background to
        /// black over 0.18 s, passing "RemoveBattleMap" to ChangeBgColor.
        /// </summary>
        private void StartEffectUI()
        {
            EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive(false);

            EscapeBattleUI(0.5f);

            ChangeBgColor(
                EL_Singleton<GameManager>.GetInstance().defaultMulBGColor,
                new Color(0.0f, 0.0f, 0.0f),
                0.18f,
                "RemoveBattleMap");
        }
        #endregion

        #region PRIVATE
        private bool HasSubAttribute()
        {
            return (m_subAttr == -1) ? false : true;
        }

        /// <summary>
        /// Subtracts the finish hits from the total. With a base count of 4 and a sub attribute
        /// this gives 4 * 2 - 2 = 6 small hits; without one it gives 4 - 1 = 3. A total of 1
        /// without a sub attribute yields 0, which selects the direct finish camera.
        /// </summary>
        private int GetGrewAttackNumWithoutFinish()
        {
            int num = 1;
            if (HasSubAttribute())
            {
                num = 2;
            }

            return GetGrewAttackNum(HasSubAttribute()) - num;
        }

        /// <summary>
        /// Interpolates linearly from the base count to the max count by grow progress. With base
        /// 2, max 6, cap 4 and 2 grows: coef 0.5, 2 + floor(4 * 0.5) = 4, and 8 when the sub
        /// attribute is included. The result is floored at 1 before any doubling.
        /// </summary>
        private int GetGrewAttackNum(bool isContainSub)
        {
            int currentGrew = GetGrewCount();
            int maxCount = GetMaxGrewCount();
            int baseNum = GetBaseAttackNum();
            int maxNum = GetMaxAttackNum();

            float coef = 0.0f;
            if (maxCount > 0)
            {
                coef = ((float)currentGrew / (float)maxCount);
            }
            int total = baseNum + Mathf.FloorToInt((maxNum - baseNum) * coef);
            if (total < ATTACK_COUNT_MIN)
            {
                total = ATTACK_COUNT_MIN;
            }
            if (isContainSub && HasSubAttribute())
            {
                total *= 2;
            }

            return total;
        }

        /// <summary>
        /// Uses integer division, so a total value of 121 over 4 hits gives 30 per hit and drops
        /// the remainder.
        /// </summary>
        private int GetGrewAttackValuePerHit(bool isContainSub)
        {
            int attackNum = GetGrewAttackNum(isContainSub);
            if (attackNum == 0)
            {
                attackNum = 1;
            }
            return GetGrewAttackValue(isContainSub) / attackNum;
        }

        /// <summary>
        /// A non-negative coefficient compounds upward: with 10, base 100 and 2 grows, 1.1^2 * 100
        /// gives 121. A negative one shrinks toward the cap: with -20 the factor is 1.2, the cap is
        /// 4 and tempNum = 100 / 2.0736 ≈ 48.2. After 2 grows this gives floor(100 - (1.44 * 48.2 -
        /// 48.2)) = 78, and at the cap 48.
        /// </summary>
        private int GetGrewAttackValue(bool isContainSub)
        {
            int generalcoef = GetOneGrowAttackCoef();
            float coef = 0.0f;
            int baseValue = GetBaseAttackValue();
            int maxGrowCount = GetMaxGrewCount();
            int currentGrowCount = GetGrewCount();
            float pow = 0.0f;

            int total = 0;
            if (generalcoef < 0)
            {
                coef = Math.Abs((generalcoef - 100) / 100.0f);
                float tempPow = Mathf.Pow(coef, maxGrowCount);
                if (tempPow == 0.0f)
                {
                    tempPow = 1.0f;
                }
                float tempNum = baseValue / tempPow;
                pow = Mathf.Pow(coef, currentGrowCount);
                float temp = (pow * tempNum) - tempNum;
                total = Mathf.FloorToInt(baseValue - temp);
            }
            else
            {
                coef = (generalcoef + 100) / 100.0f;
                pow = Mathf.Pow(coef, currentGrowCount);
                total = Mathf.FloorToInt(pow * baseValue);
            }

            if (isContainSub)
            {
                total *= 2;
            }

            if (total < 0)
            {
                total = 0;
            }

            return total;
        }

        /// <summary>
        /// growAttackCount 3 gives 2 grows. The value is clamped to GetMaxGrewCount, so counts past
        /// the cap behave exactly like the cap.
        /// </summary>
        private int GetGrewCount()
        {
            // 最初の一回があるのでその分マイナス
            int growCount = _card.param.growAttackCount - 1;
            int max = GetMaxGrewCount();
            if (growCount > max)
            {
                growCount = max;
            }
            return growCount;
        }

        /// <summary>
        /// Skill param plus awake bonus, raised to 1 when it is 1 or less.
        /// </summary>
        private int GetBaseAttackNum()
        {
            int num = SSParam3 + m_awakeAddSkill.param3;

            // 最低値保障
            return (num <= ATTACK_COUNT_MIN) ? ATTACK_COUNT_MIN : num;
        }

        private int GetMaxAttackNum()
        {
            int num = SSParam4 + m_awakeAddSkill.param4;

            // 最低値保障
            return (num <= ATTACK_COUNT_MIN) ? ATTACK_COUNT_MIN : num;
        }

        /// <summary>
        /// Skill param plus awake bonus; any value below 1 becomes 0, which makes every hit's value
        /// 0.
        /// </summary>
        private int GetBaseAttackValue()
        {
            int coef = SSParam + m_awakeAddSkill.param;

            // 最低値保障
            return (coef >= 1) ? coef : 0;
        }

        /// <summary>
        /// The signed growth coefficient, whose sign selects the formula branch in
        /// GetGrewAttackValue.
        /// </summary>
        private int GetOneGrowAttackCoef()
        {
            return SSParam2 + m_awakeAddSkill.param2;
        }

        /// <summary>
        /// Floored at 1, which keeps the grow-progress ratio and the cap comparisons defined.
        /// </summary>
        private int GetMaxGrewCount()
        {
            int maxCount = SSParam7 + m_awakeAddSkill.param7;

            // 最低値保障
            return (maxCount >= 1) ? maxCount : 1;
        }

        /// <summary>
        /// Since GetGrewCount clamps at the cap, this is true exactly when the clamped count has
        /// reached the cap.
        /// </summary>
        private bool IsGrowMax()
        {
            return (GetGrewCount() >= GetMaxGrewCount());
        }

        /// <summary>
        /// Attributes 0 to 4 each map to their own attack bundle. Any other value, -1 included,
        /// falls back to the bundle used for attribute 0.
        /// </summary>
        private string GetAssetBundleName(int attr)
        {
            string bundleName = string.Empty;

            switch (attr)
            {
                case 0:  bundleName = "EF_CH_GrowAttack_Attack_Fire_4bs4ml3i"; break;    // 4bs4ml3i
                case 1:  bundleName = "EF_CH_GrowAttack_Attack_Water_zuo9c2b4"; break;   // zuo9c2b4
                case 2:  bundleName = "EF_CH_GrowAttack_Attack_Thunder_r3sfuhlz"; break; // r3sfuhlz
                case 3:  bundleName = "EF_CH_GrowAttack_Attack_Dark_sjlenpd0"; break;    // sjlenpd0
                case 4:  bundleName = "EF_CH_GrowAttack_Attack_Light_igqlh07d"; break;   // igqlh07d
                default: bundleName = "EF_CH_GrowAttack_Attack_Fire_4bs4ml3i"; break;    // 4bs4ml3i
            }

            return bundleName;
        }


        /// <summary>
        /// Looks up targetName/locatorNN under the stage object. Indices past the list wrap by
        /// recursion, so 10 becomes 2 and resolves to locator02. The result is null when the stage
        /// object or the path is missing.
        /// </summary>
        private GameObject GetLocatorObj(string targetName, int cnt)
        {
            GameObject gameObj = null;
            if (m_enemyAllObj != null)
            {
                if (cnt < LOCATOR_LIST.Count)
                {
                    Transform locatorTransform = m_enemyAllObj.transform.FindChild(targetName + "/" + LOCATOR_LIST[cnt]);
                    if (locatorTransform != null)
                    {
                        gameObj = locatorTransform.gameObject;
                    }
                }
                else
                {
                    cnt -= LOCATOR_LIST.Count;
                    return GetLocatorObj(targetName ,cnt);
                }
            }

            return gameObj;
        }

        /// <summary>
        /// The finish always sits on the centre Enemy2 group, whatever the target. It returns null
        /// when there is no main attribute or no stage object.
        /// </summary>
        private GameObject GetFinishLocatorObj()
        {
            GameObject gameObj = null;
            if (m_mainAttr != -1)
            {
                if (m_enemyAllObj != null)
                {
                    // 生成物が生成物なので中央固定（最後の一発としか扱われないため）
                    Transform locatorTransform = m_enemyAllObj.transform.FindChild("Enemy2");
                    if (locatorTransform != null)
                    {
                        gameObj = locatorTransform.gameObject;
                    }
                }
            }

            return gameObj;
        }

        /// <summary>
        /// Does nothing while the camera root or its Animation component is missing.
        /// </summary>
        private void ChangeCameraAnimation(CAMERA_ANIM_TYPE type)
        {
            if (m_camRootObj != null)
            {
                Animation anim = m_camRootObj.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.Play(CAMERA_ANIM_NAMELIST[(int)type]);
                }
            }
        }

        /// <summary>
        /// Returns "bundle/ATK_S". isSub reads m_subAttr without checking it, and CalcAttackEffect
        /// only passes true when a sub attribute exists.
        /// </summary>
        private string MakeATKAssetNameS(bool isSub)
        {
            int attr = m_mainAttr;
            if (isSub)
            {
                attr = m_subAttr;
            }

            string bundleName = GetAssetBundleName(attr);
            return bundleName + "/" + GROWATTACK_ATK_S;
        }

        /// <summary>
        /// Returns "bundle/ATK_L1", or "bundle/ATK_L2" at the grow cap. isSub only changes the
        /// bundle when a sub attribute exists.
        /// </summary>
        private string MakeATKAssetNameL(bool isSub)
        {
            int attr = m_mainAttr;
            if (HasSubAttribute())
            {
                if (isSub)
                {
                    attr = m_subAttr;
                }
            }

            string bundleName = GetAssetBundleName(attr);
            string assetName = GROWATTACK_ATK_L1;
            if (IsGrowMax())
            {
                assetName = GROWATTACK_ATK_L2;
            }

            return bundleName + "/" + assetName;
        }
        
        /// <summary>
        /// Starts from the manual target. For copy-action skills a sub hit switches to the manual
        /// sub target when one is set. Otherwise, a hit whose attribute equals the card's sub
        /// attribute uses the manual sub target and its targeting flag. An unusable or unflagged
        /// choice falls through to an automatic pick.
        /// </summary>
        private Enemy GetAttackFinalTarget(bool isSub)
        {
            Enemy specifiedEnemy = _card.ManualTarget;
            bool specifiedEnemyIsNull = !_card.isTargeting;
            if (_card.param != null && _card.param.IsCopyActionSkill())
            {
                if (isSub && _card.ManualSubTarget != null)
                {
                    specifiedEnemy = _card.ManualSubTarget;
                }
            }
            else
            {
                int chainCheckAttr = isSub ? m_subAttr : m_mainAttr;
                if (chainCheckAttr != -1)
                {
                    if (chainCheckAttr == _card.GetSubAttr())
                    {
                        specifiedEnemy = _card.ManualSubTarget;
                        specifiedEnemyIsNull = !_card.isSubTargeting;
                    }
                }
            }
            if (specifiedEnemy == null || specifiedEnemy.IsDeathContruct() || !specifiedEnemy.IsValidDamage() || specifiedEnemyIsNull)
            {
                specifiedEnemy = null;

                // 生存対象を検索する場合.
                Enemy[] enemyList = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
                m_isSubForTarget = isSub;

                List<Enemy> aliveEnemyList = new List<Enemy>(enemyList);
                // Each check takes the list by ref and returns the next check to run, so the chain
                // ends when one returns null.
                Check checkMethod = GetAttackAliveList;
                while (checkMethod != null)
                {
                    checkMethod = checkMethod(ref aliveEnemyList);
                }

                // With several candidates left one is chosen at random, and with none,
                // EnemyManager supplies a random enemy.
                if (aliveEnemyList.Count > 0) 
                {
                    if (aliveEnemyList.Count > 1)
                    {
                        return aliveEnemyList[UnityEngine.Random.Range(0, aliveEnemyList.Count)];
                    }
                    else
                    {
                        return aliveEnemyList[0];
                    }
                }
                else
                {
                    if (specifiedEnemy == null)
                    {
                        // ランダム対象を取る
                        return EL_Singleton<EnemyManager>.GetInstance().GetRandomEnemy();
                    }
                }
            }

            return specifiedEnemy;
        }
        #endregion
    }
    #endregion
}
