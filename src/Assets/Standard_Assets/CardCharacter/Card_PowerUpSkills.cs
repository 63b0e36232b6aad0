/*
 * Three special skills of a card. A blur-effect skill reads dash-separated script events. A
 * power-up skill plays a visual, then hands its buff parameters to DeckManager once. A quiz attack
 * builds a timed list of commands in m_commandList. It always starts with a preparation command.
 * It then either schedules the finishing camera, jump effects, damage and teardown at fixed
 * offsets right away, or only schedules a quiz controller whose finish callback appends the same
 * sequence later. QuizManager.SSQuizRemainTime links the two paths: it is set from the quiz or
 * from half the time limit, and IsEffectMax reads it to choose the finishing camera and the end
 * delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public partial class Card : Character
{
    private partial class SpecialSkill_PanelBomber : SpecialSKill_CmdBase
    {
        /// <summary>
        /// Splits the event string on '-' and acts only when the first token starts with "SPACTION"
        /// and the second starts with "BLUR". The full string, not the split tokens, is handed on,
        /// so the blur handler splits it again and uses the same indexes. It returns quietly on an
        /// empty string or when m_camera3DUI is null.
        /// </summary>
        public override void EventFuncSpAction(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            if (m_camera3DUI == null)
            {
                return;
            }

            string[] execCommands = value.Split('-');
            if (execCommands == null || execCommands.Length < 1)
            {
                return;
            }

            // 操作命令.
            if (execCommands[0].IndexOf("SPACTION") == 0 && execCommands.Length > 1)
            {
                string actionCommand = execCommands[1];
                if (actionCommand.IndexOf("BLUR") == 0)
                {
                    EventFuncPlayBlurEffect(value);
                }
            }
        }

        /// <summary>
        /// Needs at least 8 dash-separated tokens: tokens 3 to 7 become size, opacity, startX,
        /// startY and endX, and token 2 is never read. For example "SPACTION-BLUR-x-1.5-80-0-0-100"
        /// gives size 1.5, opacity 80, a start at (0,0) and endX 100. The new "BlurEffect" object
        /// is parented under m_blurLocatorRoot before QuizBlurEffect starts.
        /// </summary>
        private void EventFuncPlayBlurEffect(string scriptText)
        {
            string[] split = scriptText.Split('-');
            if (split.Length < 8)
            {
                return;
            }

            if (m_blurLocatorRoot == null)
            {
                return;
            }

            // float.Parse and int.Parse throw on a token that is not a number, and nothing in this
            // method catches it; float.Parse also follows the current culture's decimal separator.
            float size = float.Parse(split[3]);
            int opacity = int.Parse(split[4]);
            int startX = int.Parse(split[5]);
            int startY = int.Parse(split[6]);
            int endX = int.Parse(split[7]);
            BlurEffectData data = new BlurEffectData(m_locatorRoot.transform, size, opacity, startX, startY, endX);
            GameObject effect = new GameObject("BlurEffect");
            effect.transform.parent = m_blurLocatorRoot.transform;
            QuizBlurEffect script = effect.AddComponent<QuizBlurEffect>();
            script.StartEffect(data);
        }

        /// <summary>
        /// Routes the enemy UI flag to QuizManager in defender or single 3D battles, and to
        /// EnemyManager in every other mode.
        /// </summary>
        private void ActiveHPBar(bool b)
        {
            if (m_gameManager.IsDefender() || m_gameManager.IsSingle3dBattle())
            {
                m_quizManager.SetEnemyUIActivateFlag(b);
            }
            else
            {
                EnemyManager.GetInstance().SetEnemyUIActivateFlag(b);
            }
        }

        /// <summary>
        /// ResetObject runs before the base reset.
        /// </summary>
        public override void OnSoftwareReset()
        {
            ResetObject();

            base.OnSoftwareReset();
        }
    }

    /// <summary>
    /// Reuses the recover skill's summon and heal-line phases with its own timings, and turns its
    /// parameters into a power-up on the card or on the party through DeckManager.
    /// </summary>
    private class SpecialSkill_PowerUp : SpecialSkill_Recover
    {
        #region 定数
        public const float ON_HP_EFFECT_SUBMIT_POS = 39.2f;

        #endregion

        #region メンバ変数
        /// <summary>
        /// Guards OnApplyParams so the buff is handed to DeckManager at most once per skill
        /// instance.
        /// </summary>
        private bool m_alreadyAction = false;

        // 必要なリソースバンドルの名前リスト
        private List<string> m_bundleNameList = new List<string>();
        /// <summary>
        /// The card's special skill data, read in the constructor; its target field picks self (0)
        /// or party (1), and its type chooses the asset bundles.
        /// </summary>
        private SkillData m_skillData = null;
        #endregion

        #region メソッド
        public SpecialSkill_PowerUp(Card card) : base(card)
        {
            m_skillData = card.param.spSkillData;

            m_bundleNameList.AddRange(SkillData.GetSpSkillAssetBundleNameList(m_skillData.type));
        }

        /// <summary>
        /// Calls the card's yield action after the base summon setup, then sets _counter to 1.3,
        /// after the base call so this value is the one left in place.
        /// </summary>
        protected override void SetupSummon()
        {
            base.SetupSummon();

            _card.OnYieldActionInCard();

            _counter = 1.3f;
        }

        /// <summary>
        /// Target 0 is self only, so the base heal line is skipped and _counter stays at 0.5; for
        /// other targets the base runs after _counter is set and may change it.
        /// </summary>
        protected override void SetupHealLine()
        {
            _counter = 0.5f;

            if (m_skillData.target == 0)
            {
                // 自分だけにかかる.
            }
            else
            {
                // パーティ全体.
                base.SetupHealLine();
            }
        }

        /// <summary>
        /// 対象にSBSを行うアクション.
        /// </summary>
        public override IEnumerator OnYieldAction()
        {
            // Spawns the power-up effect at the origin of the card's large character, scaled 1 and
            // matching its rotation, then waits 1.25 s. Party targets then get the attack sound,
            // and a final 0.05 s wait follows. The two waits add up to 1.3 s, the value
            // SetupSummon puts in _counter. It stops early if the skill manager or the effect
            // instance is missing.
            var battleSkillMgr = BattleSkillManager.GetInstance();
            if (battleSkillMgr == null)
            {
                yield break;
            }

            var ef = battleSkillMgr.SearchSSResourceAndInstantiate("EF_PowerUp_3D_Chara_7fgt2yewiu");
            {
                if (ef == null)
                {
                    yield break;
                }

                ef.transform.parent = _card.CardCharaBig.transform;
                ef.transform.localPosition = new Vector3(0f, 0f, 0f);

                ef.transform.localScale = Vector3.one;

                ef.transform.rotation = _card.CardCharaBig.transform.rotation;
                // Both sounds are skipped while the same SE is already playing, so overlapping
                // triggers do not stack it.
                if (!SoundManager.GetInstance().IsPlayingSE(SoundManager.SE.Gacha10Len_Energy))
                {
                    SoundManager.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Energy, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
                }
            }

            yield return new WaitForSeconds(1.25f);

            // パーティ・ターゲット指定の場合.
            if (m_skillData.target != 0
                && !SoundManager.GetInstance().IsPlayingSE(SoundManager.SE.Em_Atk_F))
            {
                SoundManager.GetInstance().PlaySE(SoundManager.SE.Em_Atk_F, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
            }
            yield return new WaitForSeconds(0.05f);
        }
        /// <summary>
        /// Maps SSParam to SSParam4 onto amount, time, count and turn. A count of -1 turns off turn
        /// calculation: SSParam3 = -1 gives enableTurnCalc false, and SSParam3 = 3 gives true.
        /// Target 0 buffs the card and target 1 buffs the party. Any other target applies nothing
        /// but still sets m_alreadyAction, so later calls return at once.
        /// </summary>
        protected override void OnApplyParams()
        {
            if (m_alreadyAction)
            {
                return;
            }

            var deckManager = DeckManager.GetInstance();
            var attr = MakeAttributeBit();
            var paramType = m_skillData.paramType;
            var healUp = SSParam;
            var healUpTime = SSParam2;
            var healUpCnt = SSParam3;  // SBSで回復行う回数
            var healUpTurn = SSParam4;
            var enableTurnCalc = ((healUpCnt == -1) ? false : true);

            if (m_skillData.target == 0)
            {
                deckManager.SetupSpecialPowerUp(_card, paramType, healUp, healUpTime, healUpTurn, attr, healUpCnt, enableTurnCalc);
            }
            else if (m_skillData.target == 1)
            {
                // The party call takes attr first and adds a trailing false, so its argument order
                // differs from the self call above.
                deckManager.SetupSpecialPowerUpParty(attr, paramType, healUp, healUpTime, healUpTurn, healUpCnt, enableTurnCalc, false);
            }

            m_alreadyAction = true;
        }
        #endregion
    }

    private partial class SpecialSkill_QuizAttack : SpecialSKill_CmdBase
    {
        private const float INVOKE_TIME_PREACTION = 0.0f;                   // 演出開始.
        /// <summary>
        /// Measured from the start of the skill, the quiz path switches the camera at 1.33 s and
        /// the no-quiz path at 0.9 s.
        /// </summary>
        private const float INVOKE_TIME_QUIZ_CHANGE_CAMERA = INVOKE_TIME_PREACTION + 1.33f;   // クイズ前のカメラ演出.
        private const float INVOKE_TIME_NOQUIZ_CHANGE_CAMERA = INVOKE_TIME_PREACTION + 0.9f; // クイズなしのときのカメラ演出
        private const float FINISH_MAINDAMAGE_TIME_DELAY = 2.1f;            // 演出終了後、メイン属性のジャンプ攻撃が終了して、SBSが発動されるまでの時間.
        private const float FINISH_SUBDAMAGE_TIME_DELAY = 3.0f;            // ↑サブ属性のジャンプ(クイズ全問正解1でSBSパターンならメイン属性と同じタイミング)
        private const float END_TIME_DELAY = 5.0f;          // 演出終了から攻撃命令終了するまでの時間.
        private const float END_TIME_MAXDELAY = 5.8f;       // 演出終了からの遅延終了設定（最低評価時、カメラ引きタイミングが変更によるインターバル調整用）

        private const float OUT_BATTLEUI_OFFSET_Y = -2000.0f;   // バトル画面の外にアウトするときのoffsetY.

        private GameObject m_camRootObj = null;
        private GameObject m_enemyAllObj = null;
        private bool m_isSubForTarget = false;
        /// <summary>
        /// Set by the quiz branch of CreateCommandList and cleared at the end of OnFinish; while it
        /// is true, Action() returns false.
        /// </summary>
        private bool m_isQuizState = false;
        private GameObject m_ssQuizControllerObj = null;
        private SSQuizController m_ssQuizController = null;
        /// <summary>
        /// Counts correct answers; it is passed to SetupCorrectEffect before it is incremented, so
        /// the first correct answer uses index 0.
        /// </summary>
        private int m_correctCnt = 0;
        private Vector3 m_defaultGuiPosition;
        /// <summary>
        /// Captured in CommandPreAction before the BGM is lowered, and restored with a fade in
        /// CommandEnd.
        /// </summary>
        private float m_defaultBGMVolume;
        private ReadOnlyCollection<string> CAMERA_ANIM_NAMELIST = Array.AsReadOnly(new string[] { "EF_CH_QuizAttack_Cam_In", "EF_CH_QuizAttack_Cam_Loop", "EF_CH_QuizAttack_Cam_Out1", "EF_CH_QuizAttack_Cam_Out2" });
        /// <summary>
        /// Index 1, the finish clip, is played on every correct-answer animation when the jump
        /// attack starts.
        /// </summary>
        private ReadOnlyCollection<string> ATK_S_ANIM_NAMELIST = Array.AsReadOnly(new string[] { "EF_CH_QuizAttack_ATK_S_Loop", "EF_CH_QuizAttack_ATK_S_Finish" });
        private ReadOnlyCollection<string> LOCATOR_LIST = Array.AsReadOnly(new string[] { EF_SS_QUIZATTACK_LOC_00, EF_SS_QUIZATTACK_LOC_01, EF_SS_QUIZATTACK_LOC_02, EF_SS_QUIZATTACK_LOC_03, EF_SS_QUIZATTACK_LOC_04, EF_SS_QUIZATTACK_LOC_05, EF_SS_QUIZATTACK_LOC_06, EF_SS_QUIZATTACK_LOC_07 });
        /// <summary>
        /// Correct-answer animations that CommandAttackEffectFinish stops and restarts on the
        /// finish clip.
        /// </summary>
        private List<Animation> m_correctEffAnimList = new List<Animation>();
        /// <summary>
        /// -1 means no attribute; while m_subAttr stays -1, HasSubAttribute is false and only one
        /// damage command is scheduled.
        /// </summary>
        private int m_mainAttr = -1;
        private int m_subAttr = -1;

        // 精錬の追加効果
        private SkillData m_awakeAddSkill = null;

        // コマンドの中身をメソッド化（RemoveListenerが出来ないので）
        private static SpSkillDelegateAction cng;
        /// <summary>
        /// Cached static delegates, built on the first ?? and reused by every later instance. Their
        /// lambdas only call the EnemyManager singleton, so sharing one delegate across instances
        /// does not change what it does.
        /// </summary>
        private static SpSkillDelegateAction cnh;

        public SpecialSkill_QuizAttack(Card card) : base(card) { }

        // 定数
        private static readonly string EF_SS_QUIZATTACK_CAMERA_ROOT = "EF_CH_QuizAttack_Cam_Root";
        private static readonly string EF_SS_QUIZATTACK_3D_ENEMYALL = "EF_CH_QuizAttack_3D_EnemyAll";
        private static readonly string EF_SS_QUIZATTACK_LOC_00 = "locator00";
        private static readonly string EF_SS_QUIZATTACK_LOC_01 = "locator01";
        private static readonly string EF_SS_QUIZATTACK_LOC_02 = "locator02";
        private static readonly string EF_SS_QUIZATTACK_LOC_03 = "locator03";
        private static readonly string EF_SS_QUIZATTACK_LOC_04 = "locator04";
        private static readonly string EF_SS_QUIZATTACK_LOC_05 = "locator05";
        private static readonly string EF_SS_QUIZATTACK_LOC_06 = "locator06";
        private static readonly string EF_SS_QUIZATTACK_LOC_07 = "locator07";
        private static readonly string QUIZATTACK_ATK_S = "ATK_S";
        private static readonly string QUIZATTACK_ATK_L1 = "ATK_L1";
        private static readonly string QUIZATTACK_ATK_L2 = "ATK_L2";
        private static readonly string QUIZATTACK_ATK_L_MAIN = "main";
        private static readonly string QUIZATTACK_ATK_L_SUB = "sub";

        // 問題数
        private int GetQuizNum()
        {
            // Each quiz getter adds the refine bonus's matching param to the skill's own; for
            // example a param2 of 5 with a bonus param2 of 2 gives 7 questions, and a null bonus
            // adds 0.
            return (_card.param.spSkillData.param2 + ((m_awakeAddSkill == null) ? 0 : m_awakeAddSkill.param2));
        }

        // 制限時間
        private int GetQuizTime()
        {
            return (_card.param.spSkillData.param3 + ((m_awakeAddSkill == null) ? 0 : m_awakeAddSkill.param3));
        }

        // 不正解時のペナルティ
        private int GetQuizPenaltyTime()
        {
            return (_card.param.spSkillData.param4 + ((m_awakeAddSkill == null) ? 0 : m_awakeAddSkill.param4));
        }

        // SBSの最高評価
        private int GetQuizEvaluateNum()
        {
            return (_card.param.spSkillData.param7 + ((m_awakeAddSkill == null) ? 0 : m_awakeAddSkill.param7));
        }

        /// <summary>
        /// Clears any remaining time left by an earlier quiz, loads the refine bonus used by the
        /// getters and by AddSSDamage, records the main and chain-slash sub attributes, and saves
        /// the GUI manager's position when it exists.
        /// </summary>
        protected override void PreCalculate(Card card)
        {
            QuizManager.GetInstance().SSQuizRemainTime = 0.0f;

            m_awakeAddSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.QuizAttack);

            m_mainAttr = card.param.attr;
            m_subAttr = card.param.GetSubAttributeForChainSlash();

            // 位置保存
            GameObject guiManagerObj = GameManager.GetInstance().GuiManager;
            if (null != guiManagerObj)
            {
                m_defaultGuiPosition = guiManagerObj.transform.localPosition;
            }
        }

        /// <summary>
        /// The preparation command at time 0 is always added. Defender, co-op 2P or too few
        /// questions take the no-quiz path, which schedules everything now. Otherwise only the loop
        /// camera and the quiz controller are scheduled, at 1.33 s, and OnFinish appends the rest
        /// once the quiz ends.
        /// </summary>
        protected override void CreateCommandList()
        {
            BattleSkillManager battleSkillMgr = BattleSkillManager.GetInstance();
            battleSkillMgr.ClearBundleResourceList();

            GameManager gameManager = GameManager.GetInstance();
            
            // 準備.
            SpCommand spCommand = new SpCommand();
            spCommand.invokeTime = 0.0f;
            spCommand.funcAction = CommandPreAction;
            m_commandList.Add(spCommand);
            // クイズなし
            if (gameManager.IsDefender() || gameManager.IsCoop2P() || IsErrorData())
            {
                // クイズがなかった場合もクイズ全問正解時の時間経過を参照できるようにnoQuizの場合、半分にしておく
                QuizManager.GetInstance().SSQuizRemainTime = GetQuizTime() / 2f;

                // ステータスを事前付与.
                ApplyCondition();

                // カメラをFinishにする
                spCommand = new SpCommand();
                spCommand.invokeTime = INVOKE_TIME_NOQUIZ_CHANGE_CAMERA;
                spCommand.funcAction = CommandChangeCameraFinish;
                m_commandList.Add(spCommand);

                // ジャンプ関係の演出開始
                spCommand = new SpCommand();
                spCommand.invokeTime = INVOKE_TIME_NOQUIZ_CHANGE_CAMERA;
                spCommand.funcAction = CommandAttackEffectFinish;
                m_commandList.Add(spCommand);

                int max = 1;
                // サブ属性があるときはMainの後SubのDamage演出を設定
                if (HasSubAttribute()) { max = 2; }
                for (int i = 0; i < max; i++)
                {
                    spCommand = new SpCommand();
                    spCommand.invokeTime = GetInvokeTimeDamageFinish(INVOKE_TIME_NOQUIZ_CHANGE_CAMERA, (i == 1));
                    // A fresh local per iteration gives each lambda its own value; capturing i
                    // would make every lambda see the shared loop variable's final value, 2.
                    bool isSub = (i == 1); // ムーブ付属性のための使い走りローカル変数
                    spCommand.funcAction = () => { CalcDamage(isSub); };
                    m_commandList.Add(spCommand);
                }

                // 仕掛中のスキルフラグを解除.
                spCommand = new SpCommand();
                spCommand.invokeTime = GetInvokeTimeDamageFinish(INVOKE_TIME_NOQUIZ_CHANGE_CAMERA, true);
                // Uses the sub-damage offset even without a sub attribute, so the hitting flags
                // clear at 0.9 + 3.0 = 3.9 s, after main damage at 2.9 s.
                spCommand.funcAction = cng ?? (cng = () => { EnemyManager.GetInstance().ClearFlagHittingSkill(); });
                m_commandList.Add(spCommand);

                // Command終了のCommand.
                spCommand = new SpCommand();
                // Ends at 0.9 + 5.0 = 5.9 s, or at 0.9 + 5.8 = 6.7 s when IsEffectMax is true;
                // IsEffectMax is evaluated now, against the half-time value set above.
                spCommand.invokeTime = GetInvokeTimeEnd(INVOKE_TIME_NOQUIZ_CHANGE_CAMERA);
                spCommand.funcAction = CommandEnd;
                m_commandList.Add(spCommand);
            }
            else
            {
                m_isQuizState = true;
                // カメラをLoopにする
                spCommand = new SpCommand();
                spCommand.invokeTime = INVOKE_TIME_QUIZ_CHANGE_CAMERA;
                spCommand.funcAction = CommandChangeCameraLoop;
                m_commandList.Add(spCommand);

                spCommand = new SpCommand();
                spCommand.invokeTime = INVOKE_TIME_QUIZ_CHANGE_CAMERA;
                spCommand.funcAction = CommandCreateSSQuizController;
                m_commandList.Add(spCommand);
            }
        }

        /// <summary>
        /// True when the card, its params or its special skill data is missing, or when the
        /// question pool is empty or smaller than GetQuizNum. GetQuizNum reads the same chain, so
        /// it is only reached after the null checks pass.
        /// </summary>
        bool IsErrorData()
        {
            bool ret = false;
            if (_card == null || _card.param == null || _card.param.spSkillData == null)
            {
                ret = true;
            }
            else
            {
                int questionCount = QuizManager.GetInstance().GetSSQuizInfosListCount();
                if (questionCount == 0 || questionCount < GetQuizNum())
                {
                    ret = true;
                }
            }

            return ret;
        }


        // 外部から呼ばれる関数
        protected override bool Action()
        {
            // A false result from the base is passed on, and a running quiz also forces false
            // until OnFinish clears m_isQuizState.
            if (false == base.Action()) { return false; }
            if (m_isQuizState) { return false; }

            return true;
        }

        /// <summary>
        /// With offset 0.9 this gives 2.9 s for main damage and 3.9 s for sub damage.
        /// </summary>
        float GetInvokeTimeDamageFinish(float offsetTime, bool isSub)
        {
            float addingTimeFromOrigin = isSub ? FINISH_SUBDAMAGE_TIME_DELAY : FINISH_MAINDAMAGE_TIME_DELAY;
            return offsetTime + addingTimeFromOrigin;
        }

        /// <summary>
        /// Adds 5.0 s, or 5.8 s at the highest evaluation, to the given offset.
        /// </summary>
        float GetInvokeTimeEnd(float offsetTime)
        {
            float addingTimeFromOrigin = END_TIME_DELAY;
            if (IsEffectMax()) { addingTimeFromOrigin = END_TIME_MAXDELAY; }

            return offsetTime + addingTimeFromOrigin;
        }

        /// <summary>
        /// Hides the enemy UI in defender and single 3D battles, then rebuilds the bundle resource
        /// list from the shared quiz effect bundle, the main attribute bundle and the sub attribute
        /// bundle when present. If the shared effect root is found, it spawns the camera rig and
        /// the enemy stage; otherwise isBreakAssetBundle stays true and StartEffectUI leaves the
        /// battle camera and background alone. Finally it lowers the BGM.
        /// </summary>
        private void CommandPreAction()
        {
            BattleSkillManager battleSkillMgr = BattleSkillManager.GetInstance();
            GameManager gameManager = GameManager.I;
            // 防衛戦では、属性を減らす.
            if (gameManager.IsDefender() || gameManager.IsSingle3dBattle())
            {
                QuizManager.I.SetEnemyUIActivateFlag(false);
            }

            // 属性ごとのバンドル名の取得.
            string maintAssetBundleName = GetAssetBundleName(m_mainAttr);

            // 差し替えリソースでレイアウトを更新
            battleSkillMgr.ClearBundleResourceList();

            // エフェクト予約
            if (!string.IsNullOrEmpty("EF_CH_QuizAttack_eln2ebwqqt"))
            {
                // エフェクトバンドルも読み込む.
                battleSkillMgr.MakeBundleResourceList("EF_CH_QuizAttack_eln2ebwqqt", false);
            }
            // 属性エフェクト
            if (!string.IsNullOrEmpty(maintAssetBundleName))
            {
                battleSkillMgr.MakeBundleResourceList(maintAssetBundleName, true);
            }

            if (HasSubAttribute())
            {
                string subAssetBundleName = GetAssetBundleName(m_subAttr);
                battleSkillMgr.MakeBundleResourceList(subAssetBundleName, true);
            }

            // バンドルを展開したかチェックする
            m_rootEffectObject = battleSkillMgr.SearchBundleEffectObject("EF_CH_QuizAttack_eln2ebwqqt");

            // バンドルを展開したか確認用のフラグ
            bool isBreakAssetBundle = false;

            if (null != m_rootEffectObject)
            {
                // カメラエフェクト.
                m_camRootObj = battleSkillMgr.SearchAndInstantiate(EF_SS_QUIZATTACK_CAMERA_ROOT);
                if (null != m_camRootObj)
                {
                    SetupAEVListener(m_camRootObj);

                    // まずはInカットを設定
                    m_camRootObj.SetActive(true);
                    // The rig starts on its in-cut camera; CommandChangeCameraLoop and
                    // CommandChangeCameraFinish switch it later.
                    ChangeCameraAnimation(CAMERA_ANIM_TYPE.START);

                    Camera camera = m_camRootObj.GetComponentInChildren<Camera>();
                    if (camera != null)
                    {
                        // DeckManagerにカメラ情報を保管する.
                        DeckManager.I.SetExternalCamera(camera);
                        PostEffectController.I.Register(camera);
                        Utils.DisableCullingMaskForSpecialSkillLayer(camera);
                    }
                    camera.depth = -1.0f;
                }

                m_enemyAllObj = battleSkillMgr.SearchAndInstantiate(EF_SS_QUIZATTACK_3D_ENEMYALL);
                if (null != m_enemyAllObj)
                {
                    SetupAEVListener(m_enemyAllObj);

                    m_enemyAllObj.SetActive(true);

                    // カード絵を設定.
                    for (int idx = 1; idx < 4; idx++)
                    {
                        var texture = _card.param.bigTexture;

                        var chara = m_enemyAllObj.transform.FindChild("Chara/chara_card0" + idx.ToString());
                        if (chara == null) continue;
                        var renderer = chara.GetComponent<Renderer>();
                        if (renderer == null) continue;
                        if (renderer.materials == null) continue;
                        if (renderer.materials.Length == 0) continue;
                        renderer.materials[0].SetTexture("_MainTex", texture);
                    }
                }
            }
            else
            {
                isBreakAssetBundle = true;
            }

            // 背景色前準備
            StartEffectUI(isBreakAssetBundle);

            // BGMのボリュームを下げておく
            SoundManager soundManager = SoundManager.GetInstance();
            m_defaultBGMVolume = soundManager.GetBGMVolume();
            // The BGM drops to 20% over 0.2 s, for example from 1.0 to 0.2.
            soundManager.ChangeBGMVolumeWithFade(m_defaultBGMVolume * 0.2f, 0.2f);
        }

        private void CommandChangeCameraLoop()
        {
            ChangeCameraAnimation(CAMERA_ANIM_TYPE.LOOP);
        }

        /// <summary>
        /// The highest evaluation gets FINISH2, and every other result gets FINISH1.
        /// </summary>
        private void CommandChangeCameraFinish()
        {
            if (IsEffectMax())
            {
                ChangeCameraAnimation(CAMERA_ANIM_TYPE.FINISH2);
            }
            else
            {
                ChangeCameraAnimation(CAMERA_ANIM_TYPE.FINISH1);
            }
        }

        /// <summary>
        /// Spawns two jump-attack objects under the finish locator, first the one named with false
        /// with its "sub" child hidden, then the one named with true with its "main" child hidden.
        /// Each is reset to local origin, identity rotation and scale 1, and listens for animation
        /// events. Every correct-answer animation is then switched to its finish clip.
        /// </summary>
        private void CommandAttackEffectFinish()
        {
            BattleSkillManager battleSkillMgr = BattleSkillManager.I;
            GameObject targetLocObj = GetFinishLocatorObj();    // 敵の配置

            // まずはサブで生成.
            string assetNameL = MakeATKAssetNameL(false);
            GameObject attackObject = battleSkillMgr.SearchAndInstantiate(assetNameL);
            if (null != targetLocObj && null != attackObject)
            {
                attackObject.SetActive(true);
                attackObject.transform.parent = targetLocObj.transform;
                attackObject.transform.localPosition = Vector3.zero;
                attackObject.transform.localRotation = Quaternion.identity;
                attackObject.transform.localScale = Vector3.one;
                SetupAEVListener(attackObject);

                Transform subAttrEffect = attackObject.transform.FindChild(QUIZATTACK_ATK_L_SUB);
                if (subAttrEffect != null)
                {
                    subAttrEffect.gameObject.SetActive(false);
                }
            }

            // 次にメインで生成.
            assetNameL = MakeATKAssetNameL(true);
            attackObject = battleSkillMgr.SearchAndInstantiate(assetNameL);
            if (null != targetLocObj && null != attackObject)
            {
                attackObject.SetActive(true);
                attackObject.transform.parent = targetLocObj.transform;
                attackObject.transform.localPosition = Vector3.zero;
                attackObject.transform.localRotation = Quaternion.identity;
                attackObject.transform.localScale = Vector3.one;
                SetupAEVListener(attackObject);

                Transform mainAttrEffect = attackObject.transform.FindChild(QUIZATTACK_ATK_L_MAIN);
                if (mainAttrEffect != null)
                {
                    mainAttrEffect.gameObject.SetActive(false);
                }
            }

            // 次に正解数の演出を再生
            for (int i = 0; i < m_correctEffAnimList.Count; i++)
            {
                Animation eff = m_correctEffAnimList[i];
                eff.Stop();
                eff.Play(ATK_S_ANIM_NAMELIST[1]);
            }
        }

        /// <summary>
        /// Uses the sub attribute when isSub is true. For all-target skills it damages every living
        /// enemy; otherwise it damages the final target chosen for that attribute. Each hit enemy
        /// is flagged IsHittingSkill until the later clear-flag command runs.
        /// </summary>
        void CalcDamage(bool isSub)
        {
            int attr = m_mainAttr;
            if (isSub)
            {
                attr = m_subAttr;
            }
            if (IsTargetAll())
            {
                // Living enemies are gathered first, so the target set is fixed before any
                // AddSSDamage call runs.
                List<Enemy> fixDataTargets = new List<Enemy>();
                Enemy[] enemys = EnemyManager.I.GetAllEnemy();
                for (int i = 0; i < enemys.Length; i++)
                {
                    if (enemys[i] != null && !enemys[i].IsDead()) { fixDataTargets.Add(enemys[i]); }
                }
                for (int i = 0; i < fixDataTargets.Count; i++)
                {
                    fixDataTargets[i].IsHittingSkill = true;
                    AddSSDamage(fixDataTargets[i], attr);
                }
            }
            else
            {
                Enemy target = GetAttackFinalTarget(isSub);
                if (target != null && !target.IsDead())
                {
                    target.IsHittingSkill = true;
                    AddSSDamage(target, attr);
                }
            }
        }

        /// <summary>
        /// Undoes CommandPreAction and CommandCreateSSQuizController. It restores the enemy UI,
        /// destroys the camera rig and stage, re-enables the battle camera, returns the background
        /// when the effect root existed, brings the battle UI back over 0.5 s, destroys the quiz
        /// controller, shows the battlefield, drops the external camera and fades the BGM back to
        /// its saved volume.
        /// </summary>
        private void CommandEnd()
        {
            GameManager gameManager = GameManager.I;
            if (gameManager.IsDefender() || gameManager.IsSingle3dBattle())
            {
                QuizManager.I.SetEnemyUIActivateFlag(true);
            }

            if (null != m_camRootObj)
            {
                GameObject.Destroy(m_camRootObj);
                m_camRootObj = null;
            }

            if (null != m_enemyAllObj)
            {
                GameObject.Destroy(m_enemyAllObj);
                m_enemyAllObj = null;
            }

            GameManager.GetInstance().BattleCamera.gameObject.SetActive(true);

            // エフェクト終了.
            if (null != m_rootEffectObject)
            {
                // 3Dエフェクト終了.
                m_rootEffectObject = null;

                ReturnBgColor(new Color(0f, 0f, 0f), DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME);
            }

            InBattleUI();

            // 戻す.
            ReturnBattleUI(0.5f);

            if (null != m_ssQuizController)
            {
                m_ssQuizController = null;
            }

            if (null != m_ssQuizControllerObj)
            {
                GameObject.Destroy(m_ssQuizControllerObj);
                m_ssQuizControllerObj = null;
            }

            BattleField.I.ShowBattleField();

            // DeckManagerのカメラ情報を削除.
            DeckManager.I.ResetExternalCamera();

            // BGMのボリュームを元に戻す
            SoundManager soundManager = SoundManager.GetInstance();
            soundManager.ChangeBGMVolumeWithFade(m_defaultBGMVolume, 0.2f);
        }

        /// <summary>
        /// Snaps the battle UI back and moves it out, then instantiates the quiz controller prefab.
        /// The controller is initialised with time, penalty and evaluation count, given delays and
        /// callbacks, and handed GetQuizNum questions; the question count reaches it only through
        /// the question list.
        /// </summary>
        private void CommandCreateSSQuizController()
        {
            ReturnBattleUI(0.0f);
            OutBattleUI();

            m_ssQuizControllerObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/SSQuizController"));
            if (null != m_ssQuizControllerObj)
            {
                m_ssQuizController = m_ssQuizControllerObj.GetComponent<SSQuizController>();
                if (null != m_ssQuizController)
                {
                    int time = GetQuizTime();
                    int num = GetQuizNum();
                    int evaluateNum = GetQuizEvaluateNum();
                    int pnalty = GetQuizPenaltyTime();
                    m_ssQuizController.Init(time, pnalty, evaluateNum);
                    // 成功時の間を調整
                    m_ssQuizController.SetOnCorrectDelay(0.5f);

                    m_ssQuizController.SetAction(SSQuizController.ActionType.START, OnStart);
                    m_ssQuizController.SetAction(SSQuizController.ActionType.CORRECT, OnCorrect);
                    m_ssQuizController.SetAction(SSQuizController.ActionType.INCORRECT, OnIncorrect);
                    m_ssQuizController.SetAction(SSQuizController.ActionType.FINISH, OnFinish);

                    m_ssQuizController.SetQuizData(QuizManager.GetInstance().GetSSQuizInfosList(num));
                }
            }
        }

        /// <summary>
        /// Only when QuizManager allows freezing the answer time does it play the count-stop
        /// animation, using the rig camera, or null when there is no rig.
        /// </summary>
        void OnStart()
        {
            QuizManager qm = QuizManager.GetInstance();
            if (qm.FreezableAnswerTime())
            {
                Camera quizCam3D = null;
                if (m_camRootObj != null)
                {
                    quizCam3D = m_camRootObj.GetComponentInChildren<Camera>();
                }
                qm.PlayEableCountStopAnimation(null, quizCam3D, true);
            }
        }

        /// <summary>
        /// Passes the count before incrementing, so effects are indexed 0, 1, 2 and so on.
        /// </summary>
        void OnCorrect()
        {
            SetupCorrectEffect(m_correctCnt);
            m_correctCnt++;
        }

        void OnIncorrect()
        {
            // 特に何もしない
        }

        /// <summary>
        /// Ends the answer-time freeze if active, moves the UI and records the quiz's remaining
        /// time. It then appends the finishing commands at m_actionTime, so they begin at once. For
        /// example, at m_actionTime 12.4 main damage lands at 14.5, sub damage and the flag clear
        /// at 15.4, and the end at 17.4, or at 18.2 for the highest evaluation. m_isQuizState is
        /// cleared last.
        /// </summary>
        void OnFinish()
        {
            QuizManager qm = QuizManager.GetInstance();
            if (qm.IsFreezingAnswerTime)
            {
                qm.PlayDisableCountStopAnimation(null, true);
            }

            EscapeBattleUI(0.0f);

            // クイズを抜けたので、残り時間を記録しておく
            if (m_ssQuizController != null)
            {
                // When there is no controller, the 0 set in PreCalculate stays, and IsEffectMax
                // evaluates against that.
                qm.SSQuizRemainTime = m_ssQuizController.GetTime();
            }

            // ステータスを事前付与.
            ApplyCondition();

            // 攻撃開始時間は、即時演出なので スターターでもある
            float startTime = m_actionTime;

            // カメラをFinishにする
            SpCommand spCommand = new SpCommand();
            spCommand.invokeTime = startTime;
            spCommand.funcAction = CommandChangeCameraFinish;
            m_commandList.Add(spCommand);

            // ジャンプ関係の演出開始
            spCommand = new SpCommand();
            spCommand.invokeTime = startTime;
            spCommand.funcAction = CommandAttackEffectFinish;
            m_commandList.Add(spCommand);

            int max = 1;
            // サブ属性があるときはMainの後SubのDamage演出を設定
            if (HasSubAttribute()) { max = 2; }

            for (int i = 0; i < max; i++)
            {
                spCommand = new SpCommand();
                spCommand.invokeTime = GetInvokeTimeDamageFinish(startTime, (i == 1));
                bool isSub = (i == 1); // ムーブ付属性のための使い走りローカル変数
                spCommand.funcAction = () => { CalcDamage(isSub); };
                m_commandList.Add(spCommand);
            }

            // 仕掛中のスキルフラグを解除.
            spCommand = new SpCommand();
            spCommand.invokeTime = GetInvokeTimeDamageFinish(startTime, true);
            spCommand.funcAction = cnh ?? (cnh = () => { EnemyManager.GetInstance().ClearFlagHittingSkill(); });
            m_commandList.Add(spCommand);

            // Command終了のCommand.
            spCommand = new SpCommand();
            spCommand.invokeTime = GetInvokeTimeEnd(startTime);
            spCommand.funcAction = CommandEnd;
            m_commandList.Add(spCommand);

            m_isQuizState = false;
        }

        /// <summary> "SPACTION-SHAKE_NUM-DURATION" </summary>
        public override void EventFuncSpAction(String value)
        {
            // Expects "SPACTION-SHAKE_NUM-DURATION" but never checks the first token; fewer than 3
            // tokens, an empty string or a missing camera rig does nothing. For example
            // "SPACTION-50-15" shakes the rig locally by 0.5 on x and y for 15 / 30 = 0.5 s. A
            // non-number throws from float.Parse.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            if (m_camRootObj == null)
            {
                return;
            }

            string[] execCommands = value.Split('-');
            if (execCommands.Length < 3)
            {
                return;
            }

            float shakeSize = float.Parse(execCommands[1]) / 100.0f;
            float duration = float.Parse(execCommands[2]) / 30.0f;//scriptファイルは30fps換算で保存しているので

            iTween.ShakePosition(m_camRootObj,
                iTween.Hash("x", shakeSize,
                "y", shakeSize,
                "islocal", true,
                "time", duration
                )
            );
            return;
        }

        /// <summary>
        /// Unlike CommandEnd, this also destroys m_rootEffectObject, then clears the rig, stage and
        /// quiz controller before the base reset.
        /// </summary>
        public override void OnSoftwareReset()
        {
            if (null != m_rootEffectObject)
            {
                GameObject.Destroy(m_rootEffectObject);
                m_rootEffectObject = null;
            }

            if (null != m_camRootObj)
            {
                GameObject.Destroy(m_camRootObj);
                m_camRootObj = null;
            }

            if (null != m_enemyAllObj)
            {
                GameObject.Destroy(m_enemyAllObj);
                m_enemyAllObj = null;
            }

            if (null != m_ssQuizController)
            {
                m_ssQuizController = null;
            }

            if (null != m_ssQuizControllerObj)
            {
                GameObject.Destroy(m_ssQuizControllerObj);
                m_ssQuizControllerObj = null;
            }

            base.OnSoftwareReset();
        }

        /// <summary>
        /// Reads the card's attack-up buff as bonus and hit count. Percent-type skills use the
        /// card's final attack as power and add SSParam% and the refine bonus's % to the bonus. For
        /// example SSParam 150, bonus param 20 and a buff of 0.1 give a bonus of 1.5 + 0.2 + 0.1 =
        /// 1.8. Other types use SSParam plus the refine bonus's param as flat power, with the buff
        /// bonus unchanged.
        /// </summary>
        void AddSSDamage(Enemy target, int attr)
        {
            // 斬り付けの手数.
            int numAttacks = 0;
            float bonus = 0.0f;
            _card.GetAttackUpBuff(out bonus, out numAttacks);

            // ダメージ情報.
            SkillData spSkillData = _card.param.spSkillData;
            int skillParam = SSParam;
            int power = 0;
            int awakeParam = (m_awakeAddSkill == null) ? 0 : m_awakeAddSkill.param;

            // パラメータタイプを確認して、ダメージを計算方法が異なる.
            if (spSkillData.paramType == SkillData.PARAM_PERCENT)
            {
                //攻撃力依存
                power = _card.CalcFinalAdvAttack();

                // ATK UP と 精錬の攻撃力アップを加算
                bonus = (skillParam / 100.0f) + (awakeParam / 100.0f) + bonus;
            }
            else
            {
                power = skillParam + awakeParam;
            }

            // 敵人数PlayerStatusの場合は1体になる.
            _card.targetCount = 1;
            // ダメージを計算.
            SkillData.ContructParam ssInfo = EnemyManager.I.MakeSpSkillDamageParam(   // 3D制御による計算に.
                _card,
                target,
                attr,
                power,
                bonus,
                numAttacks,
                SSParam,
                0,  // n/a
                (SkillData.Type)(spSkillData.type),
                Enemy.Damage.EffectType.Invalid);

            // クイズアタックのSSは、スキル発動中ターンを進行させないように予約ダメージとして分けて処理する
            target.AddSSDamage(ssInfo, false);
        }

        /// <summary>
        /// The UI always starts moving out over 0.5 s; the battle camera is hidden and the
        /// background fades to black over 0.18 s only when the effect bundle was expanded.
        /// </summary>
        void StartEffectUI(bool isBreakAssetBundle)
        {
            // 次のアタックまでにUIを戻す
            EscapeBattleUI(0.5f);
            if (isBreakAssetBundle == false)
            {
                GameManager.GetInstance().BattleCamera.gameObject.SetActive(false);
                ChangeBgColor(GameManager.GetInstance().defaultMulBGColor, new Color(0f, 0f, 0f), 0.18f, "RemoveBattleMap");
            }
        }

        bool HasSubAttribute()
        {
            return !(m_subAttr == -1);
        }

        /// <summary>
        /// Builds a temporary SkillData holding the refine-adjusted time and evaluation count, so
        /// the card grades the remaining time against those values rather than its raw params. The
        /// highest evaluation is one past the evaluation count: with an evaluation count of 3, a
        /// grade of 4 counts as max.
        /// </summary>
        bool IsEffectMax()
        {
            bool ret = false;
            QuizManager qm = QuizManager.GetInstance();
            float remain = qm.SSQuizRemainTime;
            SkillData quiztSkillData = new SkillData();
            quiztSkillData.param3 = GetQuizTime();
            quiztSkillData.param7 = GetQuizEvaluateNum();
            int respondEvaluateNum = _card.GetSSQuizAnswerTimeEvaluateNum(remain, quiztSkillData);
            if (respondEvaluateNum == (GetQuizEvaluateNum() + 1)) { ret = true; }
            return ret;
        }
    }
}
