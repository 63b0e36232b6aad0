/*
 * Runs the quiz meteor special skill as a timeline of SpCommand entries added to m_commandList,
 * each with an invokeTime based on m_actionTime. CommandCreateSSQuizController builds the quiz and
 * registers OnStart, OnCorrect, OnIncorrect and OnFinish as its callbacks. OnCorrect counts
 * correct answers in m_correctCnt and queues rank-up camera and mahoujin animations at threshold
 * counts. OnFinish turns the final count into m_finalAttackNum meteor volleys that alternate
 * between main and sub attribute, followed by a fade screen, UI restore and cleanup. AddSSDamage
 * reads m_finalAttackNum, so damage depends on OnFinish having run first. Single-target hits pick
 * their enemy through a chain of Check delegates that narrows the candidate list step by step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class Card
{
    private partial class SpecialSkill_QuizMeteor : SpecialSKill_CmdBase
    {
        /// <summary>
        /// OnCorrect queues this after the RANK_UP_03 camera animation length, so the loop starts
        /// once the rank-up animation has played.
        /// </summary>
        void CommandChangeCameraAndMahoujinLoop03()
        {
            ChangeCameraAnimation(CAMERA_ANIM_TYPE.LOOP03);
            ChangeMahoujinAnimation(MHG_CTRL_ANIM_TYPE.LOOP03);
        }

        /// <summary>
        /// OnFinish queues this variant when the quiz ends below GetMaxQuizNum correct answers, and
        /// the Attack2 variant when that count was reached.
        /// </summary>
        void CommandChangeCameraAndMahoujinAttack()
        {
            ChangeCameraAnimation(CAMERA_ANIM_TYPE.ATTACK);
            ChangeMahoujinAnimation(MHG_CTRL_ANIM_TYPE.ATTACK);
        }

        void CommandChangeCameraAndMahoujinAttack2()
        {
            ChangeCameraAnimation(CAMERA_ANIM_TYPE.ATTACK2);
            ChangeMahoujinAnimation(MHG_CTRL_ANIM_TYPE.ATTACK2);
        }

        /// <summary>
        /// Queued after the ATTACK camera animation length, which is also the time the first volley
        /// starts.
        /// </summary>
        void CommandChangeCameraAndMahoujinAttackLoop()
        {
            ChangeCameraAnimation(CAMERA_ANIM_TYPE.ATTACK_LOOP);
            ChangeMahoujinAnimation(MHG_CTRL_ANIM_TYPE.ATTACK_LOOP);
        }

        /// <summary>
        /// These wrappers take no parameters so that each volley can be stored as an SpCommand
        /// action. The bool picks the sub attribute (true) or the main one, and the Last variants
        /// pass isLastAttack through to the damage parameters.
        /// </summary>
        void CommandSetupAttackMain()
        {
            SetupAttackEffect(false);
        }

        void CommandCalcDamageMain()
        {
            CalcDamage(false);
        }

        void CommandCalcDamageMainLast()
        {
            CalcDamage(false, true);
        }   
        
        void CommandSetupAttackSub()
        {
            SetupAttackEffect(true);
        }

        void CommandCalcDamageSub()
        {
            CalcDamage(true);
        }

        void CommandCalcDamageSubLast()
        {
            CalcDamage(true, true);
        }

        /// <summary>
        /// Runs at the same time as CommandEnd, one second after the last volley slot, and clears
        /// the IsHittingSkill flags that CalcDamage sets on each target.
        /// </summary>
        void CommandClearFlagEnemyHittingSkill()
        {
            EnemyManager.GetInstance().ClearFlagHittingSkill();
        }

        /// <summary>
        /// Chooses m_subAttr or m_mainAttr, then either hits every living enemy or one enemy from
        /// GetAttackFinalTarget. In both cases a target is flagged with IsHittingSkill before
        /// AddSSDamage applies the damage. A single target that is null or dead gets no damage.
        /// </summary>
        void CalcDamage(bool isSub, bool isLastAttack = false)
        {
            int attr = m_mainAttr;
            if (isSub)
            {
                attr = m_subAttr;
            }

            if (IsTargetAll())
            {
                // Every living enemy is collected before any damage is applied, so each enemy
                // alive at the start of this hit is damaged exactly once.
                List<Enemy> targets = new List<Enemy>();
                Enemy[] enemyArray = EnemyManager.I.GetAllEnemy();
                for (int i = 0; i < enemyArray.Length; i++)
                {
                    if (enemyArray[i] != null && enemyArray[i].IsDead() == false)
                    {
                        targets.Add(enemyArray[i]);
                    }
                }

                for (int i = 0; i < targets.Count; i++)
                {
                    targets[i].IsHittingSkill = true;
                    AddSSDamage(targets[i], attr, isLastAttack);
                }
            }
            else
            {
                Enemy final_target = GetAttackFinalTarget(isSub);
                if (final_target != null && final_target.IsDead() == false)
                {
                    final_target.IsHittingSkill = true;
                    AddSSDamage(final_target, attr, isLastAttack);
                }
            }
        }

        /// <summary>
        /// Creates the fade screen, keeps its material for OnYieldAction, and then calls
        /// _card.OnYieldActionInCard. If the screen cannot be instantiated, the method returns
        /// before that call.
        /// </summary>
        void CommandCreateFadeScreen()
        {
            m_fadeScreenObj = BattleSkillManager.I.SearchAndInstantiate(EF_SS_QUIZMETEOR_SCREEN);
            if (m_fadeScreenObj == null)
            {
                return;
            }

            m_fadeScreenMat = m_fadeScreenObj.GetComponent<Renderer>().material;

            _card.OnYieldActionInCard();
        }
        /// <summary>
        /// Alpha rises from 0 toward 1 over 0.5 seconds, holds for 0.5 seconds, then falls back
        /// toward 0 over 0.5 seconds before the object is destroyed. At time 0.25, alpha is 0.5 on
        /// the way up and 0.5 on the way down. Each loop exits as soon as time reaches 0.5, so the
        /// last alpha set depends on frame timing. With a null material the timing still runs but
        /// no colour is set.
        /// </summary>
        public override IEnumerator OnYieldAction()
        {
            float time = 0;
            while (time < 0.5f)
            {
                if (m_fadeScreenMat != null)
                {
                    float alpha = time / 0.5f;
                    m_fadeScreenMat.SetColor("_TintColor", new Vector4(0.5f, 0.5f, 0.5f, alpha));
                }
                time += Time.deltaTime;

                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

            time = 0;
            while (time < 0.5f)
            {
                if (m_fadeScreenMat != null)
                {
                    float alpha = (0.5f - time) / 0.5f;
                    m_fadeScreenMat.SetColor("_TintColor", new Vector4(0.5f, 0.5f, 0.5f, alpha));
                }
                time += Time.deltaTime;

                yield return null;
            }

            Utils.SafeDestroy(ref m_fadeScreenObj);
        }

        /// <summary>
        /// Undoes the setup of the effect. It turns the enemy UI back on for defender or single 3D
        /// battles, destroys the effect objects and re-activates the battle camera that
        /// StartEffectUI disabled. It then restores the battle UI, removes the quiz controller,
        /// shows the battle field and fades the BGM back to m_defaultBGMVolume over 0.2 seconds.
        /// </summary>
        void CommandEnd()
        {
            GameManager gameMgr = GameManager.I;
            if (gameMgr.IsDefender() || gameMgr.IsSingle3dBattle())
            {
                QuizManager.I.SetEnemyUIActivateFlag(true);
            }

            Utils.SafeDestroy(ref m_camRootObj);
            Utils.SafeDestroy(ref m_bgRoot);
            Utils.SafeDestroy(ref m_mhjObj);
            Utils.SafeDestroy(ref m_comboEffectObj);
            Utils.SafeDestroy(ref m_correctEffectRoot);

            GameManager.GetInstance().BattleCamera.gameObject.SetActive(true);

            // m_rootEffectObject is only set to null here, not destroyed. Its being non-null is
            // what triggers the background colour return.
            if (m_rootEffectObject != null)
            {
                m_rootEffectObject = null;

                ReturnBgColor(new Color(0f, 0f, 0f), DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME);
            }

            InBattleUI();
            ReturnBattleUI(0.5f);

            if (m_ssQuizController != null)
            {
                m_ssQuizController = null;
            }

            if (m_ssQuizControllerObj != null)
            {
                UnityEngine.Object.Destroy(m_ssQuizControllerObj);
                m_ssQuizControllerObj = null;
            }

            BattleField.I.ShowBattleField();
            DeckManager.I.ResetExternalCamera();

            SoundManager sm = SoundManager.GetInstance();
            sm.ChangeBGMVolumeWithFade(m_defaultBGMVolume, 0.2f);
        }

        /// <summary>
        /// Hides the battle UI, then builds the quiz controller from a Resources prefab. It starts
        /// the controller with the quiz time, the penalty time and an inactive correct-answer
        /// effect root, then registers the four callbacks. If the prefab or its
        /// SSRightBrainQuizController component is missing, no callback is registered.
        /// </summary>
        void CommandCreateSSQuizController()
        {
            ReturnBattleUI(0);  OutBattleUI();

            m_ssQuizControllerObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/SSRightBrainQuizController")) as GameObject;
            if (m_ssQuizControllerObj != null)
            {
                m_ssQuizController = m_ssQuizControllerObj.GetComponent<SSRightBrainQuizController>();
                if (m_ssQuizController != null)
                {
                    int quiz_timer = GetQuizTime();
                    int penalty_time = GetQuizPenaltyTime();

                    m_correctEffectRoot = BattleSkillManager.I.SearchAndInstantiate(EF_SS_QUIZMETEOR_CORRECT_EFFECT);
                    if (m_correctEffectRoot != null)
                    {
                        m_correctEffectRoot.SetActive(false);
                    }

                    m_ssQuizController.Init(quiz_timer, penalty_time, m_correctEffectRoot);
                    m_ssQuizController.SetAction(SSRightBrainQuizController.ActionType.START, OnStart);
                    m_ssQuizController.SetAction(SSRightBrainQuizController.ActionType.CORRECT, OnCorrect);
                    m_ssQuizController.SetAction(SSRightBrainQuizController.ActionType.INCORRECT, OnIncorrect);
                    m_ssQuizController.SetAction(SSRightBrainQuizController.ActionType.FINISH, OnFinish);

                    // The quiz gets a single QuizData entry whose number range is 1 to
                    // SS_RIGHT_BRAIN_NUMBER_MAX, stepped by SS_RIGHT_BRAIN_NUMBER_SPAN.
                    List<QuizData> qdList = new List<QuizData>();
                    QuizData qd = new QuizData();
                    qd.subGenreId = 1;
                    qd.text = GameString.GetString("SPECIAL_SKILL_QUIZ_METEOR_QUIZ_TEXT");
                    qd.min = 1;
                    qd.max = SS_RIGHT_BRAIN_NUMBER_MAX;
                    qd.span = SS_RIGHT_BRAIN_NUMBER_SPAN;

                    qdList.Add(qd);

                    m_ssQuizController.SetQuizData(qdList);
                }
            }
        }

        /// <summary>
        /// The count-stop animation plays only when QuizManager allows the answer time to be
        /// frozen. It uses the first child camera under m_camRootObj, or null when there is no
        /// camera root.
        /// </summary>
        void OnStart()
        {
            QuizManager quizMgr = QuizManager.GetInstance();
            if (quizMgr.FreezableAnswerTime())
            {
                Camera cam = null;
                if (m_camRootObj != null)
                {
                    cam = m_camRootObj.GetComponentInChildren<Camera>();
                }

                quizMgr.PlayEableCountStopAnimation(null, cam, true);
            }
        }

        /// <summary>
        /// The rank checks use equality, so each rank-up pair is queued once, on the answer that
        /// reaches that exact count. Each pair is the rank-up animation at m_actionTime followed by
        /// the loop animation after the rank-up camera animation length.
        /// </summary>
        void OnCorrect()
        {
            m_correctCnt++;
            UpdateCorrectCountUI(m_correctCnt);

            if (m_correctCnt == m_thrsRank02)
            {
                float time = m_actionTime;

                SpCommand com = new SpCommand();
                com.funcAction = CommandChangeCameraAndMahoujinRankUp02;
                com.invokeTime = time;
                m_commandList.Add(com);
                
                com = new SpCommand();
                com.funcAction = CommandChangeCameraAndMahoujinLoop02;
                float addTime = GetCameraAnimationLength(CAMERA_ANIM_TYPE.RANK_UP_02);
                // A zero or negative animation length, for example when the clip is not found,
                // falls back to the fixed RANK_UP_02_CAMERA_ANIM_TIME.
                if (addTime <= 0f)
                {
                    addTime = RANK_UP_02_CAMERA_ANIM_TIME;
                }

                com.invokeTime = time + addTime;
                m_commandList.Add(com);
            }

            if (m_correctCnt == m_thrsRank03)
            {
                float time = m_actionTime;

                SpCommand com = new SpCommand();
                com.funcAction = CommandChangeCameraAndMahoujinRankUp03;
                com.invokeTime = time;
                m_commandList.Add(com);

                com = new SpCommand();
                com.funcAction = CommandChangeCameraAndMahoujinLoop03;
                float addTime = GetCameraAnimationLength(CAMERA_ANIM_TYPE.RANK_UP_03);
                if (addTime <= 0f)
                {
                    addTime = RANK_UP_03_CAMERA_ANIM_TIME;
                }

                com.invokeTime = time + addTime;
                m_commandList.Add(com);
            }

            // Reaching GetMaxQuizNum correct answers ends the quiz early through ForceFinish,
            // instead of waiting for the timer.
            if (m_correctCnt >= GetMaxQuizNum())
            {
                if (m_ssQuizController != null)
                {
                    m_ssQuizController.ForceFinish();
                }
            }
        }

        void OnIncorrect()
        {
        }

        /// <summary>
        /// Builds the whole end sequence from t = m_actionTime and A, the attack camera animation
        /// length. The attack animation and combo animation play at t, the attack loop at t+A, and
        /// volley i at t+A+i*METEOR_ATTACK_SPAN. The fade screen comes at t+A+N*METEOR_ATTACK_SPAN,
        /// the UI escape 0.5 seconds later, and flag clearing and CommandEnd 1 second later.
        /// </summary>
        void OnFinish()
        {
            QuizManager quizMgr = QuizManager.GetInstance();
            // If answer time was frozen by OnStart, its count-stop animation is switched off
            // before the final attack starts.
            if (quizMgr.IsFreezingAnswerTime)
            {
                quizMgr.PlayDisableCountStopAnimation(null, true, false);
            }

            float time = m_actionTime;

            // 最終攻撃
            SpCommand com = new SpCommand();
            com.invokeTime = time;
            if (m_correctCnt >= GetMaxQuizNum())
            {
                com.funcAction = CommandChangeCameraAndMahoujinAttack2;
            }
            else
            {
                com.funcAction = CommandChangeCameraAndMahoujinAttack;
            }
            m_commandList.Add(com);

            com = new SpCommand();
            com.invokeTime = time;
            com.funcAction = delegate
            {
                if (m_correctCnt >= GetMaxQuizNum())
                {
                    PlayComboAnim(ComboAnimId.Finish2);
                }
                else
                {
                    PlayComboAnim(ComboAnimId.Finish);
                }
            };
            m_commandList.Add(com);

            float additionalTime = GetCameraAnimationLength(CAMERA_ANIM_TYPE.ATTACK);
            if (additionalTime <= 0)
            {
                additionalTime = ATTACK_CAMERA_ANIM_TIME;
            }

            com = new SpCommand();
            com.invokeTime = time + additionalTime;
            com.funcAction = CommandChangeCameraAndMahoujinAttackLoop;
            m_commandList.Add(com);

            // A quiz with zero correct answers still produces one volley.
            m_finalAttackNum = m_correctCnt;
            if (m_finalAttackNum <= 0)
            {
                m_finalAttackNum = 1;
            }
            for (int i = 0; i < m_finalAttackNum; ++i)
            {
                // Odd indexes are sub volleys, so N=4 gives main, sub, main, sub. Without a sub
                // attribute, the sub slots fall back to main commands.
                bool isSub = ((i % 2) == 1);

                com = new SpCommand();
                com.invokeTime = time + additionalTime + (i * METEOR_ATTACK_SPAN);
                if (isSub == true && HasSubAttribute() == true)
                {
                    com.funcAction = CommandSetupAttackSub;
                }
                else
                {
                    com.funcAction = CommandSetupAttackMain;
                }
                m_commandList.Add(com);

                com = new SpCommand();
                com.invokeTime = time + additionalTime + (i * METEOR_ATTACK_SPAN);
                // The last two slots are handled apart from the rest. Take N=4 with a sub
                // attribute and IsSameTargetAttribute false: i=2 gives MainLast and i=3 gives
                // SubLast, so each attribute ends with a last hit. If IsSameTargetAttribute is
                // true, i=2 is a plain Main. With no sub attribute, i=2 is Main and i=3 is
                // MainLast. For N=1, i=0 matches only the final branch and gives MainLast.
                if (i != m_finalAttackNum - 1 && i != m_finalAttackNum - 2)
                {
                    if (isSub == true && HasSubAttribute() == true)
                    {
                        com.funcAction = CommandCalcDamageSub;
                    }
                    else
                    {
                        com.funcAction = CommandCalcDamageMain;
                    }
                }
                else if (i == m_finalAttackNum - 2)
                {
                    if (HasSubAttribute() == false)
                    {
                        com.funcAction = CommandCalcDamageMain;
                    }
                    else if (IsSameTargetAttribute() == false)
                    {
                        if (isSub == true)
                        {
                            com.funcAction = CommandCalcDamageSubLast;
                        }
                        else
                        {
                            com.funcAction = CommandCalcDamageMainLast;
                        }
                    }
                    else if (isSub == true)
                    {
                        com.funcAction = CommandCalcDamageSub;
                    }
                    else
                    {
                        com.funcAction = CommandCalcDamageMain;
                    }
                }
                else if (i == m_finalAttackNum - 1)
                {
                    if (isSub == true && HasSubAttribute() == true)
                    {
                        com.funcAction = CommandCalcDamageSubLast;
                    }
                    else
                    {
                        com.funcAction = CommandCalcDamageMainLast;
                    }
                }
                m_commandList.Add(com);
            }

            // ダメージ表示終了直前にフェードスクリーン作る
            com = new SpCommand();
            // The fade screen starts one METEOR_ATTACK_SPAN after the last volley begins.
            com.invokeTime = time + additionalTime + m_finalAttackNum * METEOR_ATTACK_SPAN;
            com.funcAction = CommandCreateFadeScreen;
            m_commandList.Add(com);
     

            // ダメージ表示終了後、UIを戻す
            com = new SpCommand();
            com.invokeTime = time + additionalTime + m_finalAttackNum * METEOR_ATTACK_SPAN + 0.5f;
            com.funcAction = delegate
            {
                EscapeBattleUI(0f);
            };
            m_commandList.Add(com);

            com = new SpCommand();
            com.invokeTime = time + additionalTime + m_finalAttackNum * METEOR_ATTACK_SPAN + 1f;
            com.funcAction = CommandClearFlagEnemyHittingSkill;
            m_commandList.Add(com);

            // 終了処理
            com = new SpCommand();
            com.invokeTime = time + additionalTime + m_finalAttackNum * METEOR_ATTACK_SPAN + 1f;
            com.funcAction = CommandEnd;
            m_commandList.Add(com);

            // m_isQuizState is cleared once the whole end sequence has been queued.
            m_isQuizState = false;
        }

        /// <summary>
        /// The event string is split on '-'. A first token that starts with SPACTION selects an
        /// action by its second token, and only BLUR is handled. Any other event with at least
        /// three tokens shakes the camera root. For "X-50-30" the shake amount is 50/100 = 0.5 and
        /// the time is 30*0.033333335, about 1.0. float.Parse throws on a token that is not a
        /// number. Nothing happens while m_camRootObj is null.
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

            string[] scriptArray = value.Split('-');

            if (scriptArray[0].IndexOf("SPACTION") == 0)
            {
                string spType = scriptArray[1];

                switch (spType)
                {
                    case "BLUR":
                        EventFuncPlayBlurEffect(value);
                        break;
                    default:
                        break;
                }
            }
            // スクリプト：それ以外
            else
            {
                // 文字列の数が不正
                if (scriptArray.Length < 3)
                {
                    return;
                }

                float shakeRate = float.Parse(scriptArray[1]) / 100f;
                float shakeTime = float.Parse(scriptArray[2]) * 0.033333335f;
                iTween.ShakePosition(m_camRootObj, iTween.Hash("x", shakeRate, "y", shakeRate, "islocal", true, "time", shakeTime));
            }
        }

        /// <summary>
        /// Needs at least eight '-' tokens: [2] is the locator name suffix, [3] the delta, [4] the
        /// count and [5]-[7] integer r, g and b values. If no locator named
        /// EF_SS_QUIZMETEOR_LOCATOR_BLUR plus the suffix exists, base_transform stays null and is
        /// still passed to BlurEffectData.
        /// </summary>
        private void EventFuncPlayBlurEffect(string scriptText)
        {
            string[] scriptArray = scriptText.Split('-');
            if (scriptArray.Length < 8)
            {
                return;
            }

            if (m_blurLocatorList == null || m_blurLocatorList.Count <= 0)
            {
                return;
            }

            string locName = scriptArray[2];
            float delta = float.Parse(scriptArray[3]);
            int count = int.Parse(scriptArray[4]);
            int orig_r = int.Parse(scriptArray[5]);
            int orig_g = int.Parse(scriptArray[6]);
            int orig_b = int.Parse(scriptArray[7]);

            Transform base_transform = null;
            foreach (Transform locator in m_blurLocatorList)
            {
                if (locator.name == (EF_SS_QUIZMETEOR_LOCATOR_BLUR + locName))
                {
                    base_transform = locator;
                    break;
                }
            }

            BlurEffectData data = new BlurEffectData(
                base_transform, delta, count, orig_r, orig_g, orig_b);

            // Each blur event creates a new child object under the card, with its own
            // QuizBlurEffect component.
            GameObject obj = new GameObject("BlurEffect");
            obj.transform.parent = _card.gameObject.transform;
            QuizBlurEffect effect = obj.AddComponent<QuizBlurEffect>();
            effect.StartEffect(data);
        }

        /// <summary>
        /// Reset path that destroys every object the skill may hold, including the root effect,
        /// camera root, enemy-all object and quiz controller object, then restores the battle UI
        /// before the base reset.
        /// </summary>
        public override void OnSoftwareReset()
        {
            if (m_ssQuizController != null)
            {
                m_ssQuizController = null;
            }

            Utils.SafeDestroy(ref m_rootEffectObject);
            Utils.SafeDestroy(ref m_camRootObj);
            Utils.SafeDestroy(ref m_enemyAllObj);
            Utils.SafeDestroy(ref m_ssQuizControllerObj);

            Utils.SafeDestroy(ref m_bgRoot);
            Utils.SafeDestroy(ref m_mhjObj);
            Utils.SafeDestroy(ref m_comboEffectObj);
            Utils.SafeDestroy(ref m_correctEffectRoot);

            InBattleUI();

            base.OnSoftwareReset();
        }

        /// <summary>
        /// For PARAM_PERCENT skills, power is the card's final attack and the buff rate is spread
        /// across the volleys. With sp=200, awake param 0, N=4 and a buff of 0.2, addRate =
        /// ((2.0*4)+0.2)/4 = 2.05 per hit. Other skill types use the flat value sp plus the awake
        /// param. OnFinish keeps m_finalAttackNum at 1 or more, which keeps the division away from
        /// zero.
        /// </summary>
        private void AddSSDamage(Enemy target, int attr, bool isLastAttack)
        {
            // param calculation
            int extraAttack = 0;
            float addRate = 0f;
            _card.GetAttackUpBuff(out addRate, out extraAttack);
            SkillData spData = _card.param.spSkillData;
            int sp = SSParam;

            int power = 0;
            if (spData.paramType == SkillData.PARAM_PERCENT)
            {
                power = _card.CalcFinalAdvAttack();

                addRate = (((((float)(sp + m_awakeAddSkill.param) / 100f) * m_finalAttackNum)) + addRate) / (float)m_finalAttackNum;
            }
            else
            {
                power = sp + m_awakeAddSkill.param;
            }

            // targetCount is reset to 1 before every hit, including each enemy of an all-target
            // volley.
            _card.targetCount = 1;
            SkillData.ContructParam p = EnemyManager.I.MakeSpSkillDamageParam(_card, target, attr, power, addRate, extraAttack, sp, 0, (SkillData.Type)spData.type, Enemy.Damage.EffectType.Invalid, false);
            p.isLast = isLastAttack;
            target.AddSSDamage(p, false);
        }

        /// <summary>
        /// When the asset bundle is not broken, hides the battle camera and fades the background to
        /// black with the "RemoveBattleMap" callback. Otherwise it only moves the UI away.
        /// </summary>
        void StartEffectUI(bool isBreakAssetBundle)
        {
            EscapeBattleUI(0.5f);

            if (isBreakAssetBundle == false)
            {
                GameManager.GetInstance().BattleCamera.gameObject.SetActive(false);
                ChangeBgColor(GameManager.GetInstance().defaultMulBGColor, new Color(0f, 0f, 0f), 0.18f, "RemoveBattleMap");
            }
        }

        /// <summary>
        /// 副属性を持っているかどうか
        /// </summary>
        private bool HasSubAttribute()
        {
            // A sub attribute value of -1 means there is none; any other value counts as a sub
            // attribute.
            return m_subAttr == -1 ? false : true;
        }

        /// <summary>
        /// ランクの正解数を取得
        /// </summary>
        private int GetRankThreshold(MHG_CTRL_RANK_TYPE type)
        {
            // With a maximum of 10: RANK01 gives 0, RANK02 gives floor(3.33)=3, RANK03 gives
            // floor(6.67)=6, and any other rank gives 10. With a maximum of 2, RANK02 floors to 0.
            int maxQuizNum = GetMaxQuizNum();

            int ret = maxQuizNum;
            switch (type)
            {
                case Card.SpecialSkill_QuizMeteor.MHG_CTRL_RANK_TYPE.RANK01:
                    ret = 0;
                    break;
                case Card.SpecialSkill_QuizMeteor.MHG_CTRL_RANK_TYPE.RANK02:
                    ret = Mathf.FloorToInt(maxQuizNum * 0.333333343f);
                    break;
                case Card.SpecialSkill_QuizMeteor.MHG_CTRL_RANK_TYPE.RANK03:
                    ret = Mathf.FloorToInt(maxQuizNum * 0.666666687f);
                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// 属性に対するアセットバンドル取得
        /// </summary>
        private string GetAssetBundleName(int attr)
        {
            string assetName = string.Empty;

            // Attributes 0 to 4 each map to their own asset root, and any other value uses the
            // same root as attribute 0.
            switch (attr)
            {
                case 0:
                    assetName = "EF_QuizMeteor_Fire_yfdwldj8";
                    break;
                case 1:
                    assetName = "EF_QuizMeteor_Water_cboc4pj4";
                    break;
                case 2:
                    assetName = "EF_QuizMeteor_Thunder_43a96ckx";
                    break;
                case 3:
                    assetName = "EF_QuizMeteor_Dark_yizvnn9l";
                    break;
                case 4:
                    assetName = "EF_QuizMeteor_Light_q7ztn1k1";
                    break;
                default:
                    assetName = "EF_QuizMeteor_Fire_yfdwldj8";
                    break;
            }

            return assetName;
        }

        /// <summary>
        /// カメラアニメーション変更
        /// </summary>
        private void ChangeCameraAnimation(CAMERA_ANIM_TYPE type)
        {
            // CAMERA_ANIM_NAMELIST is indexed by the enum value, so the enum order must match the
            // list order. Calling Stop first restarts the clip even if it is already playing.
            if (m_camRootObj != null)
            {
                Animation anim = m_camRootObj.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.Stop();
                    anim.Play(CAMERA_ANIM_NAMELIST[(int)type]);
                }
            }
        }

        /// <summary>
        /// 魔法陣コントロールアニメーション変更
        /// </summary>
        private void ChangeMahoujinAnimation(MHG_CTRL_ANIM_TYPE type)
        {
            if (m_mhjAnim != null)
            {
                m_mhjAnim.Stop();
                m_mhjAnim.Play(MHG_CTRL_ANIM_NAMELIST[(int)type]);
            }
        }

        /// <summary>
        /// 魔方陣演出変更
        /// </summary>
        private void ChangeMahoujinRankState(MHG_CTRL_RANK_TYPE type)
        {
            // For the given rank, builds mahoujin parts from the main attribute's assets and, when
            // a sub attribute exists, from the sub attribute's assets under the sub prefix. A rank
            // other than the three listed does nothing.
            if (m_mhjObj == null)
            {
                return;
            }

            BattleSkillManager battleSkillMgr = BattleSkillManager.I;
            if (battleSkillMgr == null)
            {
                return;
            }

            if (type == MHG_CTRL_RANK_TYPE.RANK01)
            {
                // メイン
                string prefix = EF_SS_QUIZMETEOR_MHG_LOC_PREFIX_MAIN + EF_SS_QUIZMETEOR_MHG_LOC_01;
                MakeMahoujinObj(prefix, GetAssetBundleName(m_mainAttr));

                // サブ
                if (HasSubAttribute())
                {
                    prefix = EF_SS_QUIZMETEOR_MHG_LOC_PREFIX_SUB + EF_SS_QUIZMETEOR_MHG_LOC_01;
                    MakeMahoujinObj(prefix, GetAssetBundleName(m_subAttr));
                }
            }
            else if (type == MHG_CTRL_RANK_TYPE.RANK02)
            {
                // メイン
                string prefix = EF_SS_QUIZMETEOR_MHG_LOC_PREFIX_MAIN + EF_SS_QUIZMETEOR_MHG_LOC_02;
                MakeMahoujinObj(prefix, GetAssetBundleName(m_mainAttr));

                // サブ
                if (HasSubAttribute())
                {
                    prefix = EF_SS_QUIZMETEOR_MHG_LOC_PREFIX_SUB + EF_SS_QUIZMETEOR_MHG_LOC_02;
                    MakeMahoujinObj(prefix, GetAssetBundleName(m_subAttr));
                }
            }
            else if (type == MHG_CTRL_RANK_TYPE.RANK03)
            {
                // メイン
                string prefix = EF_SS_QUIZMETEOR_MHG_LOC_PREFIX_MAIN + EF_SS_QUIZMETEOR_MHG_LOC_03;
                MakeMahoujinObj(prefix, GetAssetBundleName(m_mainAttr));

                // サブ
                if (HasSubAttribute())
                {
                    prefix = EF_SS_QUIZMETEOR_MHG_LOC_PREFIX_SUB + EF_SS_QUIZMETEOR_MHG_LOC_03;
                    MakeMahoujinObj(prefix, GetAssetBundleName(m_subAttr));
                }
            }
        }

        /// <summary>
        /// 魔方陣演出要素作成
        /// </summary>
        private void MakeMahoujinObj(string prefix, string assetRootName)
        {
            // Each transform found under m_mhjObj by a partial name match to the prefix gets an
            // instance of "assetRootName/suffix", where the suffix is the part of the name after
            // the prefix's length. For example, prefix "P" and name "Pabc" load assetRootName/abc.
            // Each instance is parented with zero local position and unit scale.
            List<Transform> targetTransformList = PartialMatchTransformFind(m_mhjObj.transform, prefix);

            if (targetTransformList != null && targetTransformList.Count > 0)
            {
                for (int i = 0; i < targetTransformList.Count; ++i)
                {
                    string suffix = targetTransformList[i].name.Substring(prefix.Length);
                    GameObject obj = BattleSkillManager.I.SearchAndInstantiate(assetRootName + "/" + suffix);
                    if (obj != null)
                    {
                        obj.transform.parent = targetTransformList[i];
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localScale = Vector3.one;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the attack asset path as the attribute's asset root followed by "/" and
        /// EF_SS_QUIZMETEOR_ATTACK.
        /// </summary>
        private string MakeATKAssetName(bool isSub)
        {
            int attr = m_mainAttr;
            if (isSub)
            {
                attr = m_subAttr;
            }

            string assetName = GetAssetBundleName(attr);
            return assetName + "/" + EF_SS_QUIZMETEOR_ATTACK;
        }

        /// <summary>
        /// Starts from the manual target. For a copy action skill, sub hits use ManualSubTarget
        /// when it is set. Otherwise, an attribute equal to the card's sub attribute switches to
        /// ManualSubTarget and its isSubTargeting flag. Automatic selection runs when that enemy is
        /// null, marked as a death construct, cannot take damage, or its targeting flag is false.
        /// </summary>
        Enemy GetAttackFinalTarget(bool isSub)
        {
            Enemy enemy = _card.ManualTarget;
            bool isTargeting = !_card.isTargeting;
            if (_card.param != null && _card.param.IsCopyActionSkill())
            {
                if (isSub && _card.ManualSubTarget != null)
                {
                    enemy = _card.ManualSubTarget;
                }
            }
            else
            {
                int attr = isSub ? m_subAttr : m_mainAttr;

                if (attr != -1 &&
                attr == _card.GetSubAttr())
                {
                    enemy = _card.ManualSubTarget;
                    isTargeting = !_card.isSubTargeting;
                }
            }

            if (enemy == null || enemy.IsDeathContruct() || enemy.IsValidDamage() == false || isTargeting)
            {
                enemy = null;

                Enemy[] allEnemies = EnemyManager.GetInstance().GetAllEnemy();
                m_isSubForTarget = isSub;
                List<Enemy> enemys = new List<Enemy>(allEnemies);
                // Each step of the chain narrows the list by reference and returns the next step,
                // or null to stop. The order is alive, then good affinity, then normal affinity,
                // then _card.GetMinTurnList.
                Check func = GetAttackAliveList;
                while (func != null)
                {
                    func = func(ref enemys);
                }

                // Picks at random among the candidates that remain. An empty list falls through to
                // EnemyManager's GetRandomEnemy.
                if (enemys.Count > 0)
                {
                    if (enemys.Count > 1)
                    {
                        return enemys[UnityEngine.Random.Range(0, enemys.Count)];
                    }
                    else
                    {
                        return enemys[0];
                    }
                }

                if (enemy == null)
                {
                    return EnemyManager.GetInstance().GetRandomEnemy();
                }
            }
            return enemy;
        }

        /// <summary>
        /// Keeps enemies that are non-null, alive and able to take damage. A single survivor ends
        /// the chain. Zero or several survivors move on to the affinity step, which then gets the
        /// filtered list.
        /// </summary>
        Check GetAttackAliveList(ref List<Enemy> enemys)
        {
            List<Enemy> aliveList = new List<Enemy>();
            foreach (Enemy item in enemys)
            {
                if (item == null) continue;
                if (item.IsDead()) continue;
                if (!item.IsValidDamage()) continue;
                aliveList.Add(item);
            }

            if (aliveList.Count == 1)
            {
                enemys = aliveList;
                return null;
            }

            enemys = aliveList;
            return GetAttackGoodAISHOUList;
        }

        /// <summary>
        /// m_isSubForTarget, set by GetAttackFinalTarget, picks which attribute indexes
        /// Consts.AISHOU. Enemies with a value of exactly 1.5 count as good, and enemies with
        /// attribute -1 are skipped. With none, the list is left unchanged for the normal step.
        /// With one, the chain ends. With several, the minimum-turn step follows.
        /// </summary>
        Check GetAttackGoodAISHOUList(ref List<Enemy> enemys)
        {
            int attr = m_isSubForTarget ? m_subAttr : m_mainAttr;

            List<Enemy> goodList = new List<Enemy>();
            foreach (Enemy item in enemys)
            {
                if (item == null) continue;
                if (item.IsDead()) continue;
                if (item.param.attr == -1) continue;
                if (Consts.AISHOU[attr, item.param.attr] == 1.5f)
                {
                    goodList.Add(item);
                }
            }

            if (goodList.Count == 0)
            {
                return GetAttackNormalAISHOUList;
            }
            else if (goodList.Count == 1)
            {
                enemys = goodList;
                return null;
            }

            enemys = goodList;
            return _card.GetMinTurnList;
        }

        /// <summary>
        /// Keeps enemies with no attribute or an AISHOU value of exactly 1. With none, the previous
        /// list is kept. The minimum-turn step follows unless exactly one enemy remains.
        /// </summary>
        Check GetAttackNormalAISHOUList(ref List<Enemy> enemys)
        {
            int attr = m_isSubForTarget ? m_subAttr : m_mainAttr;

            List<Enemy> normalList = new List<Enemy>();
            foreach (Enemy item in enemys)
            {
                if (item == null) continue;
                if (item.IsDead()) continue;
                if (item.param.attr == -1 ||
                Consts.AISHOU[attr, item.param.attr] == 1f)
                {
                    normalList.Add(item);
                }
            }

            if (normalList.Count == 1)
            {
                enemys = normalList;
                return null;
            }
            else if (normalList.Count > 1)
            {
                enemys = normalList;
            }

            return _card.GetMinTurnList;
        }

        /// <summary>
        /// Targetが全体選択かどうか
        /// </summary>
        bool IsTargetAll()
        {
            // Compares the special skill's target field with SkillData.Target.All; CalcDamage uses
            // this to choose between hitting every living enemy and a single target.
            return _card.param.spSkillData.target == (int)SkillData.Target.All;
        }
    }
}
