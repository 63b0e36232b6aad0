/*
 * The partial Card class here holds three special-skill behaviours. GrowAttack narrows its targets
 * through a chain of Check methods: each one filters the enemy list passed by ref and returns the
 * next Check to run, or null once one enemy is left. The chain goes from alive enemies, to
 * strongly favourable affinity, to neutral affinity, and then to the card's GetMinTurnList.
 * MultipleQuiz plays a card-texture effect, waits, runs OnAction, and applies its buff once.
 * PanelBomber loads its effects and builds an attribute-per-hit list in PreCalculate, then
 * CreateCommandList schedules timed commands, with one damage command for each listed attribute;
 * m_existNullObj lets the visual commands skip when effect objects are missing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// カードクラス
/// </summary>
public partial class Card : Character
{
    private partial class SpecialSkill_GrowAttack : SpecialSKill_CmdBase
    {
        private enum CAMERA_ANIM_TYPE
        {
            START = 0,
            LOOP,
            FINISH1,
            FINISH2,
            MAX,
        }

        /// <summary>
        /// First link of the target chain. It drops null enemies, dead ones and those whose
        /// IsValidDamage is false, and writes the result back through enemys. If exactly one enemy
        /// is left it returns null to end the chain; otherwise, including when none are left, it
        /// hands the filtered list to the affinity step. Example: three enemies with one dead
        /// leaves two, so GetAttackGoodAISHOUList runs next.
        /// </summary>
        private Card.Check GetAttackAliveList(ref List<Enemy> enemys)
        {
            List<Enemy> aliveList = new List<Enemy>();

            foreach (var enemy in enemys)
            {
                if (enemy == null)
                {
                    continue;
                }

                if (enemy.IsDead())
                {
                    continue;
                }

                if (!enemy.IsValidDamage())
                {
                    continue;
                }

                aliveList.Add(enemy);
            }

            if (aliveList.Count == 1)
            {
                enemys = aliveList;
                return null;
            }
            else
            {
                enemys = aliveList;
                return GetAttackGoodAISHOUList;
            }
        }

        /// <summary>
        /// Keeps enemies whose Consts.AISHOU entry, indexed by [attacking attribute, enemy
        /// attribute], is exactly 1.5. The attacking attribute is the sub attribute when
        /// m_isSubForTarget is set and the main one otherwise. If none qualify, the neutral step
        /// runs on the unchanged list. If one qualifies, the chain ends with that enemy. If several
        /// qualify, they go on to _card.GetMinTurnList.
        /// </summary>
        private Card.Check GetAttackGoodAISHOUList(ref List<Enemy> enemys)
        {
            int attackAttr = m_isSubForTarget ? m_subAttr : m_mainAttr;
            List<Enemy> goodAISHOULsit = new List<Enemy>();

            foreach (var enemy in enemys)
            {
                if (enemy == null)
                {
                    continue;
                }

                if (enemy.IsDead())
                {
                    continue;
                }

                // An attribute of -1 is not used as a table index here, so such enemies never
                // count as favourable; the neutral step treats them as neutral.
                if (enemy.param.attr == -1)
                {
                    continue;
                }

                float aishou = Consts.AISHOU[attackAttr, enemy.param.attr];

                if (aishou == 1.5f)
                {
                    goodAISHOULsit.Add(enemy);
                }
            }

            // enemys is not overwritten in this case, so the neutral step still sees the full
            // alive list.
            if (goodAISHOULsit.Count == 0)
            {
                return GetAttackNormalAISHOUList;
            }
            else if (goodAISHOULsit.Count == 1)
            {
                enemys = goodAISHOULsit;
                return null;
            }
            else
            {
                enemys = goodAISHOULsit;
                return _card.GetMinTurnList;
            }
        }

        /// <summary>
        /// Keeps enemies with no attribute (-1) or with an affinity of exactly 1.0. One match ends
        /// the chain. Several matches replace the list. With no match the list is left as it came
        /// in. In both of the last two cases the choice passes to _card.GetMinTurnList. Example:
        /// alive enemies A (1.0), B (0.5) and C (-1) leave A and C for the turn-based choice.
        /// </summary>
        private Card.Check GetAttackNormalAISHOUList(ref List<Enemy> enemys)
        {
            int attackAttr = m_isSubForTarget ? m_subAttr : m_mainAttr;

            List<Enemy> normalAISHOUList = new List<Enemy>();
            foreach (var enemy in enemys)
            {
                if (enemy == null)
                {
                    continue;
                }

                if (enemy.IsDead())
                {
                    continue;
                }

                if (enemy.param.attr == -1)
                {
                    normalAISHOUList.Add(enemy);
                    continue;
                }

                float aishou = Consts.AISHOU[attackAttr, enemy.param.attr];

                if (aishou == 1f)
                {
                    normalAISHOUList.Add(enemy);
                }
            }

            if (normalAISHOUList.Count == 1)
            {
                enemys = normalAISHOUList;
                return null;
            }
            else if (normalAISHOUList.Count > 1)
            {
                enemys = normalAISHOUList;
            }

            return _card.GetMinTurnList;
        }

        /// <summary>
        /// True when the card's special-skill target setting equals SkillData.Target.All.
        /// </summary>
        private bool IsTargetAll()
        {
            return _card.param.spSkillData.target == (int)SkillData.Target.All;
        }
    }

    /// <summary>
    /// 強者復引きスキル
    /// </summary>
    public class SpecialSkill_MultipleQuiz : SpecialSkill_Recover
    {
        /// <summary>
        /// Child paths inside the spawned "In" effect whose renderers receive the card's big
        /// texture.
        /// </summary>
        private const string EFFECT_CARD_OBJECT_NAME = "Root/Card";
        private const string EFFECT_CARD_OBJECT_NAME_ADD = "Root/Card/CardAdd";

        /// <summary>
        /// Seconds OnYieldAction waits after spawning the effect before it calls OnAction.
        /// </summary>
        private const float WAIT_EFFECT_TIME = 1.25f;

        /// <summary>
        /// Guards OnApplyParams so the buff is set up at most once per skill instance.
        /// </summary>
        private bool m_alreadyAction = false;
        private SkillData m_skillData = null;

        public SpecialSkill_MultipleQuiz(Card card) : base(card)
        {
            m_skillData = card.param.spSkillData;
        }

        /// <summary>
        /// Enters the Summon state, plays the ActionSkill sound, starts the card's own yield action
        /// and sets _counter to 1.7.
        /// </summary>
        protected override void SetupSummon()
        {
            // 呼び出しフェーズ開始
            SetState(State.Summon);

            EL_Singleton<SoundManager>.GetInstance().PlaySE
                (SoundManager.SE.ActionSkill);

            _card.OnYieldActionInCard();

            _counter = 1.7f;
        }

        /// <summary>
        /// Adds one heal line from this card, using the attribute bit from MakeAttributeBit and
        /// 200.0f as its value argument.
        /// </summary>
        protected override void SetupHealLine()
        {
            int basisHealAttr = MakeAttributeBit();
            _heals.Add(CreateHealLine(_card, basisHealAttr, 200.0f));
        }

        /// <summary>
        /// Coroutine order: it stops if there is no BattleSkillManager, registers the effect
        /// resources, spawns and prepares the "In" effect, waits WAIT_EFFECT_TIME, calls OnAction,
        /// and then waits a further 0.05 seconds.
        /// </summary>
        public override IEnumerator OnYieldAction()
        {
            BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();

            if (battleSkillMgr == null)
                yield break;

            //無限ループを抜ける時にエフェクトが残っていることがあるので
            //リソースを入れておき、リセット時に終了させる。
            _card.MakeMultipleQuizEffectResourceList();

            // カードを「覚醒強引き」から/仕掛け/へ差し替え
            GameObject ef = battleSkillMgr.SearchAndInstantiate("In");
            // If the effect cannot be found, the visuals are skipped but the waits and OnAction
            // still run.
            if (ef != null)
            {
                // The spawned effect's transform is reset to the origin, unit scale and no
                // rotation before it is attached.
                ef.transform.localPosition = Vector3.zero;
                ef.transform.localScale = Vector3.one;
                ef.transform.localRotation = Quaternion.identity;

                // ソートオーダー調整
                Utils.AttachNotifyObject(ef, battleSkillMgr.gameObject, false);

                // カードのテクスチャを差し替えるエフェクト
				Texture2D targetTexture = _card.param.bigTexture;
				// Without a big texture the effect keeps whatever texture it already has.
				if (targetTexture != null)
				{
					SetCardTexture(ef, EFFECT_CARD_OBJECT_NAME, targetTexture);
					SetCardTexture(ef, EFFECT_CARD_OBJECT_NAME_ADD, targetTexture);
				}
			}

            yield return new WaitForSeconds(WAIT_EFFECT_TIME);

            OnAction();

            yield return new WaitForSeconds(0.05f);
        }

        /// <summary>
        /// SSParam supplies the multiplier, SSParam2 the veil value and SSParam3 the base
        /// attribute, while paramType is passed as the target type. The buff is set up only when
        /// the skill targets All. For any other target nothing is applied, yet m_alreadyAction is
        /// still set, so a later call also does nothing.
        /// </summary>
        protected override void OnApplyParams()
        {
            if (m_alreadyAction)
                return;

            int attr = MakeAttributeBit();

            // 対象タイプの確認
            int targetType = m_skillData.paramType;
            int multipleValue = SSParam;
            int basisAttr = SSParam3;
            int veilValue = SSParam2;
            

            if (m_skillData.target == (int)SkillData.Target.All)
            {
                _card.SetupBuff(BuffType.MultipleQuiz, multipleValue, targetType, attr,
                                veilValue, basisAttr, false, -1, true);
            }

            m_alreadyAction = true;
        }

        // テクスチャ差し替え
        private void SetCardTexture(GameObject root, string objectName, Texture2D tex)
        {
            // Looks up the child by path under root and sets _MainTex on the first material of its
            // Renderer. A missing child, a missing renderer or an empty material array leaves the
            // effect unchanged.
            Transform trans = root.transform.Find(objectName);
            if (trans != null)
            {
                GameObject obj = trans.gameObject;

                Renderer renderer = obj.GetComponent<Renderer>();
                if (renderer != null && renderer.materials != null && renderer.materials.Length > 0)
                {
                    renderer.materials[0].SetTexture("_MainTex", tex);
                }
            }
        }
    }

    private partial class SpecialSkill_PanelBomber : SpecialSKill_CmdBase
    {
        private const float ANIM_FRAMERATE = 30.0f;
        private const float ROOT01_FRAME = 75.0f;
        private const float ROOT02_FRAME = 180.0f;
        /// <summary>
        /// Caps the number of shot slots, and therefore the hits GetAttrAndSetElements can list.
        /// </summary>
        private const int ATTACKNUM_MAX = 12;
        /// <summary>
        /// Seconds between consecutive damage hits; it is also the fade time passed to
        /// ReturnBgColor.
        /// </summary>
        private const float ATTACK_RATE = 0.10f;

        //EFFECT TIME
        private const float INVOKE_TIME_PREACTION = 0.0f;
        /// <summary>
        /// Timeline in seconds from skill start: panels reset at about 0.67, spheres fly off at
        /// about 1.83, the UI leaves at about 2.37, the camera switches at 2.5, the 3D effect ends
        /// at 8.5, and damage begins at 9.0.
        /// </summary>
        private const float GENREPANEL_DISABLE_TIME = 0.6666667f;
        private const float SPHERE_TWEEN_START_TIME = 1.8333334f;
        private const float BATTLEUI_ESCAPE_TIME = 2.3666666f;
        private const float CAMERA_CHANGE_TIME = 2.5f;
        private const float EXP_END_TIME = 6.0f;
        private const float EFFECT_FINISH_TIME = 8.5f;
        private const float DAMAGE_ADD_TIME = 9.0f;
        /// <summary>
        /// Extra wait after the last hit before hitting flags are cleared; COMMAND_BUFFER_TIME
        /// offsets the first hit and the final CommandEnd.
        /// </summary>
        private const float AFTER_WINDOW_RETURN_WAIT = 0.75f;
        private const float COMMAND_BUFFER_TIME = 0.25f;

        //ROOT NAME
        private static readonly string FIRST_EFFECT_PARENT_NAME = "01_Root";
        private static readonly string SECOND_EFFECT_PARENT_NAME = "02_Root";
        private static readonly string THERD_EFFECT_PARENT_NAME = "03_Root";
        private static readonly string PANEL_SPHERE_NAME = "Panel_Sphere";
        private static readonly string LOCATOR_ROOT_NAME = "BlurLocator";
        private static readonly string BLUR_ROOT_NAME = "locator_blur_01";

        private static readonly string SHOT_ROOT_NAME = "02_Shot";
        private static readonly string SHOT_ELEMENT_ROOT_NAME = "02_Shot_Element";
        private static readonly string CAMERA3D_PATH = "Cam_Move/Cam_Noise/Camera";
        /// <summary>
        /// One suffix per quiz panel index 0 to 3, matching the first dimension of
        /// m_panelSphereArray.
        /// </summary>
        private static readonly string[] PANEL_SPHERE_ADDNAME = { "_TL", "_TR", "_BL", "_BR" };
        /// <summary>
        /// Sphere names in attribute-index order 0 to 4, so a column of m_panelSphereArray is an
        /// attribute index; SHOT_ELEMENT_NAME below uses the same order.
        /// </summary>
        private static readonly string[] PANEL_SPHERE_ENTITYNAME = { "Sphere_FIR", "Sphere_WAT", "Sphere_THD", "Sphere_DRK", "Sphere_LGT" };
        private static readonly string[] SHOT_ELEMENT_NAME = { "02_Shot_FIR", "02_Shot_WAT", "02_Shot_THD", "02_Shot_DRK", "02_Shot_LGT", };


        private int m_atkParam = 0; // スキル攻撃力
        /// <summary>
        /// Starts at 9.75 and grows by ATTACK_RATE for each hit in CreateCommandList.
        /// </summary>
        private float m_windowReturnTime = AFTER_WINDOW_RETURN_WAIT + DAMAGE_ADD_TIME;
        private float m_skillFinishTime = DAMAGE_ADD_TIME;
        /// <summary>
        /// Index into m_attrList for the next CalcDamage call; CommandPreAction resets it to 0.
        /// </summary>
        private int m_calcDamageCount = 0;
        /// <summary>
        /// Row of m_execIndexArray used to order attributes; set in PreCalculate.
        /// </summary>
        private int m_mainAttr = -1;
        /// <summary>
        /// One attribute index per hit, in hit order; its count sets the number of damage commands.
        /// </summary>
        private List<int> m_attrList = new List<int>();
        private SkillData m_awakeAddSkill = null;

        private QuizManager m_quizManager = null;
        private GameManager m_gameManager = null;
        private BattleSkillManager m_battleSkillManager = null;


        private GameObject m_firstEffectParent = null;
        private GameObject m_secondEffectParent = null;
        private GameObject m_therdEffectParent = null;
        /// <summary>
        /// Set when the effect bundle or any of the three roots is missing. Visual commands then
        /// return early, while panel and damage handling still runs.
        /// </summary>
        private bool m_existNullObj = false;

        private Camera m_camera3DUI = null;
        private GameObject m_panelSphere = null;
        private GameObject m_panelExtinction = null;

        private GameObject m_locatorRoot = null;
        private GameObject m_blurLocatorRoot = null;

        /// <summary>
        /// Per panel: sphere parent, its five attribute spheres, and the SimpleITween that moves
        /// the parent.
        /// </summary>
        private GameObject[] m_panelSphereParents = new GameObject[4];
        private GameObject[,] m_panelSphereArray = new GameObject[4, 5];
        private GameObject[] m_shotObjArray = new GameObject[ATTACKNUM_MAX];
        private GameObject[] m_shotElementArray = new GameObject[5];
        private SimpleITween[] m_panelSphereTween = new SimpleITween[4];

        /// <summary>
        /// Rows are indexed by main attribute; each row gives the order in which attribute indices
        /// are tested, which fixes the hit order. Example: for main attribute 1 (WAT), the order is
        /// 1, 2, 0, 4, 3.
        /// </summary>
        private readonly int[,] m_execIndexArray =
        {
            { 0, 1, 2, 4, 3 },	//FIR
	        { 1, 2, 0, 4, 3 },	//WAT
	        { 2, 0, 1, 4, 3 },	//THD
	        { 4, 3, 0, 1, 2 },	//DRK
	        { 3, 4, 0, 1, 2 },	//LGT
        };

        /// <summary>
        /// Background colour restored by ReturnBgColor when the 3D effect finishes: grey at 100 of
        /// 255 per channel.
        /// </summary>
        private readonly Color m_DarkGray = new Color(100.0f / 255.0f, 100.0f / 255.0f, 100.0f / 255.0f);
        /// <summary>
        /// World target for the sphere tweens, before the battle UI anchor offset is added.
        /// </summary>
        private readonly Vector3 m_panelSphereDestPos = new Vector3(0.0f, 1775.0f, 250.0f);

        public SpecialSkill_PanelBomber(Card card) : base(card) { }

        protected override void MoveWindowStart()
        {
            MoveWindowStart(false);
        }

        /// <summary>
        /// Resolves the managers, picks the main attribute and sums the attack parameter. It then
        /// loads the effect bundle and instantiates the three effect roots. If the bundle root is
        /// missing, only the attribute list is built. If any root is missing, the method returns
        /// with m_attrList still empty, so CreateCommandList schedules no damage commands.
        /// </summary>
        protected override void PreCalculate(Card card)
        {
            m_quizManager = EL_Singleton<QuizManager>.GetInstance();
            m_gameManager = EL_Singleton<GameManager>.GetInstance();
            m_battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();

            m_battleSkillManager.ClearBundleResourceList();

            //コピーアクションスキルの場合は裏属性も設定に考慮
            if (_card.param.IsCopyActionSkill())
            {
                //反転状態とサブ属性を見てメインにするかを切り替える
                if (_card.IsInverseAttr() == false || _card.param.BasisSubAttr == -1)
                {
                    // Base attribute is used when the card is not inverted or has no sub attribute
                    // (-1).
                    m_mainAttr = _card.param.BasisAttr;
                }
                else
                {
                    m_mainAttr = _card.param.BasisSubAttr;
                }
            }
            else
            {
                // Skills that are not copy action skills take the card's current attribute.
                m_mainAttr = _card.GetAttr();
            }

            m_awakeAddSkill = _card.CalcSpecialSkillParamUp(
                                       SkillData.Type.PanelBomber);
            // Example: SSParam 150 plus an awakening bonus of 20 gives m_atkParam 170.
            m_atkParam = SSParam + m_awakeAddSkill.param;

            string path = "EF_PanelExplosion_trbzsta0";
            if (!String.IsNullOrEmpty(path))
            {
                // Registers the bundle in the list cleared above before it is searched, so the
                // search can find it.
                m_battleSkillManager.MakeBundleResourceList(path, false);
            }

            m_rootEffectObject = m_battleSkillManager.SearchBundleEffectObject(path);
            if (m_rootEffectObject == null)
            {
                m_existNullObj = true;
                ExceptionalGetAttrAndSetElements();
                return;
            }

            m_firstEffectParent = m_battleSkillManager.SearchAndInstantiate(FIRST_EFFECT_PARENT_NAME);
            m_secondEffectParent = m_battleSkillManager.SearchAndInstantiate(SECOND_EFFECT_PARENT_NAME);
            m_therdEffectParent = m_battleSkillManager.SearchAndInstantiate(THERD_EFFECT_PARENT_NAME);

            if (!ObjNullCheck())
            {
                return;
            }

            // Roots start hidden: the first is shown in CommandPreAction, the second in
            // CommandStart3DEffectUI, and the third in CommandFinish3DEffectUI.
            m_firstEffectParent.SetActive(false);
            m_secondEffectParent.SetActive(false);
            m_therdEffectParent.SetActive(false);

            // The same battle UI anchor offset is added to the sphere tween destination in
            // SettingPanelSphereTween.
            m_firstEffectParent.transform.localPosition += EL_Singleton<PhoneTypeAdjustManager>
                .GetInstance().GetBattleUiAnchorPos();

            m_panelSphere = m_firstEffectParent.transform.Find(PANEL_SPHERE_NAME).gameObject;

            // The effect's 3D camera is handed to DeckManager and PostEffectController and loses
            // its special-skill layer culling.
            m_camera3DUI = m_secondEffectParent.transform.Find(CAMERA3D_PATH).GetComponent<Camera>();

            if (m_camera3DUI != null)
            {
                EL_Singleton<DeckManager>.GetInstance().SetExternalCamera(m_camera3DUI);
                EL_Singleton<PostEffectController>.GetInstance().Register(m_camera3DUI);
                
                //カメラの特殊スキル用レイヤーのカリングモードを無効化
                Utils.DisableCullingMaskForSpecialSkillLayer(m_camera3DUI);
            }

            GetAttrAndSetElements();

            SettingPanelSphereTween();
        }

        private bool ObjNullCheck()
        {
            bool existFlag = (m_rootEffectObject != null) &&
                             (m_firstEffectParent != null) &&
                             (m_secondEffectParent != null) &&
                             (m_therdEffectParent != null);

            m_existNullObj = !existFlag;

            return existFlag;
        }

        /// <summary>
        /// Looks up the five shot element templates and twelve shot slots under the second root,
        /// and the four sphere parents and twenty spheres under Panel_Sphere, adding a SimpleITween
        /// to each parent. It then chooses which spheres to show, clones one element per hit, and
        /// records each hit's attribute in m_attrList.
        /// </summary>
        private void GetAttrAndSetElements()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < m_shotElementArray.Length; i++)
            {
                // Clearing Length reuses one builder for every path.
                sb.Length = 0;
                sb.Append(SHOT_ELEMENT_ROOT_NAME);
                sb.Append("/");
                sb.Append(SHOT_ELEMENT_NAME[i]);
                m_shotElementArray[i] = m_secondEffectParent.transform.Find(sb.ToString()).gameObject;
            }

            for (int i = 0; i < m_shotObjArray.Length; i++)
            {
                sb.Length = 0;
                sb.Append(SHOT_ROOT_NAME);
                sb.Append("/Shot_");
                // Zero-pads the slot number: i = 0 gives "Shot_01" and i = 11 gives "Shot_12".
                sb.Append(string.Format("{0:00}", (i + 1)));
                m_shotObjArray[i] = m_secondEffectParent.transform.Find(sb.ToString()).gameObject;
            }

            GameObject generateObj = null;

            for (int i = 0; i < m_panelSphereArray.GetLength(0); i++)
            {
                sb.Length = 0;
                sb.Append(PANEL_SPHERE_NAME);
                sb.Append(PANEL_SPHERE_ADDNAME[i]);

                m_panelSphereParents[i] = m_panelSphere.transform.Find(sb.ToString()).gameObject;
                m_panelSphereParents[i].AddComponent<SimpleITween>();
                m_panelSphereTween[i] = m_panelSphereParents[i].GetComponent<SimpleITween>();

                sb.Append("/");
                for (int j = 0; j < m_panelSphereArray.GetLength(1); j++)
                {
                    // The builder holds e.g. "Panel_Sphere_TL/" and the entity name is appended,
                    // then removed again so the next name starts from the same prefix.
                    sb.Append(PANEL_SPHERE_ENTITYNAME[j]);
                    m_panelSphereArray[i, j] = m_panelSphere.transform.Find(sb.ToString()).gameObject;
                    sb.Remove(sb.Length - PANEL_SPHERE_ENTITYNAME[j].Length,
                              PANEL_SPHERE_ENTITYNAME[j].Length);
                }
            }

            List<GameObject> execObjLists = new List<GameObject>();

            // Defender and coop 2P battles use a fixed pattern without reading quiz panels:
            // spheres 0 to 2 on every panel, and six hits cycling attributes 0, 1, 2, 0, 1, 2.
            if (m_gameManager.IsDefender() || m_gameManager.IsCoop2P())
            {
                for (int i = 0; i < m_panelSphereArray.GetLength(0); i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        m_panelSphereArray[i, j].SetActive(true);
                    }
                }
                for (int i = 0; i < 6; i++)
                {
                    int index = i % 3;
                    generateObj = UnityEngine.Object.Instantiate(m_shotElementArray[index]) as GameObject;
                    execObjLists.Add(generateObj);
                    m_attrList.Add(index);
                }
                for (int i = 0; i < execObjLists.Count; i++)
                {
                    if (m_shotObjArray != null)
                    {
                        execObjLists[i].transform.parent = m_shotObjArray[i].transform;
                        execObjLists[i].transform.localPosition = Vector3.zero;
                    }
                }
                return;
            }

            // For each panel, attributes are tested in the main attribute's order. A match in the
            // panel's quiz attribute bits shows that sphere and adds one hit, unless the panel is
            // abnormal. Example: main FIR with panel 0 holding FIR and WAT bits adds hits 0 then
            // 1.
            for (int i = 0; i < m_panelSphereArray.GetLength(0); i++)
            {
                for (int j = 0; j < m_panelSphereArray.GetLength(1); j++)
                {
                    int attrIndex = this.m_execIndexArray[this.m_mainAttr, j];
                    int attrBit = Utils.ConvertAttrIndexToBit(attrIndex);

                    //角パネル球表示パネルが威力圏外に出て落ちそうになっている時の表示
                    if (m_panelSphereArray[i, j] != null)
                    {
                        int hitAttr = m_quizManager.quizInfoList[i].data.attr;
                        if (Utils.IsContainAttrBit(hitAttr, attrBit))
                        {
                            //クイズ威力圏外かどうかチェック
                            if (m_quizManager.CheckGenrePanelAbnormal(i))
                                continue;

                            m_panelSphereArray[i, attrIndex].SetActive(true);
                            // After twelve hits, further matches still light spheres but add no
                            // hit or clone.
                            if (execObjLists.Count < m_shotObjArray.Length)
                            {
                                generateObj = UnityEngine.Object.Instantiate(m_shotElementArray[attrIndex]) as GameObject;
                                execObjLists.Add(generateObj);
                                m_attrList.Add(attrIndex);
                            }
                        }
                    }
                }
            }

            // Clone i goes under slot i at its origin; there are at most twelve clones, matching
            // the slot count.
            for (int i = 0; i < execObjLists.Count; i++)
            {
                if (m_shotObjArray != null)
                {
                    execObjLists[i].transform.parent = m_shotObjArray[i].transform;
                    execObjLists[i].transform.localPosition = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Builds the same attribute list as GetAttrAndSetElements when no effect objects exist.
        /// </summary>
        private void ExceptionalGetAttrAndSetElements()
        {
            if (m_gameManager.IsDefender() || m_gameManager.IsCoop2P())
            {
                for (int i = 0; i < 6; i++)
                {
                    int index = i % 3;
                    m_attrList.Add(index);
                }
                return;
            }

            for (int i = 0; i < m_panelSphereArray.GetLength(0); i++)
            {
                for (int j = 0; j < m_panelSphereArray.GetLength(1); j++)
                {
                    int attrIndex = this.m_execIndexArray[this.m_mainAttr, j];
                    int attrBit = Utils.ConvertAttrIndexToBit(attrIndex);

                    //角パネル球表示パネルが威力圏外に出て落ちそうになっている時の表示
                    int hitAttr = m_quizManager.quizInfoList[i].data.attr;
                    if (Utils.IsContainAttrBit(hitAttr, attrBit))
                    {
                        //クイズ威力圏外かどうかチェック
                        if (m_quizManager.CheckGenrePanelAbnormal(i))
                            continue;

                        // With i at most 3 and j at most 4, i + j never exceeds 7, so this check
                        // excludes nothing and the list can reach 20 entries.
                        if (i + j < m_shotObjArray.Length)
                        {
                            m_attrList.Add(attrIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets each tween to move its sphere parent in world space to the offset destination over
        /// about 0.33 seconds with cubic ease-in and no loop. Autoplay is off so
        /// StartPanelSphereTween controls the start.
        /// </summary>
        private void SettingPanelSphereTween()
        {
            for (int i = 0; i < m_panelSphereTween.Length; i++)
            {
                if (m_panelSphereTween[i] != null)
                {
                    m_panelSphereTween[i].target = m_panelSphereParents[i];
                    m_panelSphereTween[i].volume = m_panelSphereDestPos + EL_Singleton<PhoneTypeAdjustManager>.
                                                                          GetInstance().GetBattleUiAnchorPos();
                    m_panelSphereTween[i].type = SimpleITween.TYPE.MOVE_TO;
                    m_panelSphereTween[i].isX = true;
                    m_panelSphereTween[i].isY = true;
                    m_panelSphereTween[i].isZ = true;
                    m_panelSphereTween[i].isLocal = false;
                    m_panelSphereTween[i].time = 0.33333334f;
                    m_panelSphereTween[i].speed = 1.0f;
                    m_panelSphereTween[i].delay = 0.0f;
                    m_panelSphereTween[i].easeType = iTween.EaseType.easeInCubic;
                    m_panelSphereTween[i].loopType = iTween.LoopType.none;
                    m_panelSphereTween[i].isAutoPlay = false;
                }
            }
        }

        /// <summary>
        /// Queues the fixed-time commands, then one damage command per m_attrList entry at 9.0 +
        /// 0.1 × i + 0.25. The flag clear and the end follow. Example: three hits fire at 9.25,
        /// 9.35 and 9.45, flags clear at 10.05 and the end runs at 10.30.
        /// </summary>
        protected override void CreateCommandList()
        {
            SpCommand cmd = new SpCommand();

            cmd.invokeTime = INVOKE_TIME_PREACTION;                       //演出開始
            cmd.funcAction = CommandPreAction;
            m_commandList.Add(cmd);

            cmd = new SpCommand();
            cmd.invokeTime = GENREPANEL_DISABLE_TIME;                     //クイズパネル表示無効
            cmd.funcAction = CommandGanrePanelDisable;
            m_commandList.Add(cmd);

            cmd = new SpCommand();
            cmd.invokeTime = SPHERE_TWEEN_START_TIME;                     //球体演出開始
            cmd.funcAction = StartPanelSphereTween;
            m_commandList.Add(cmd);

            cmd = new SpCommand();
            cmd.invokeTime = BATTLEUI_ESCAPE_TIME;                        //簡易バトルUI画面外へ待機
            cmd.funcAction = CommandBattleUIEscape;
            m_commandList.Add(cmd);

            cmd = new SpCommand();
            cmd.invokeTime = CAMERA_CHANGE_TIME;                          //エフェクト用のカメラに切り替え
            cmd.funcAction = CommandStart3DEffectUI;
            m_commandList.Add(cmd);

            cmd = new SpCommand();
            cmd.invokeTime = EFFECT_FINISH_TIME;                          //カメラ切り替え
            cmd.funcAction = CommandFinish3DEffectUI;
            m_commandList.Add(cmd);

            cmd = new SpCommand();
            cmd.invokeTime = DAMAGE_ADD_TIME;                             //エフェクト終了
            cmd.funcAction = PreDamegeReturnUI;
            m_commandList.Add(cmd);

            for (int i = 0; i < m_attrList.Count; i++)
            {
                // isLast is declared inside the loop, so each lambda captures its own value and
                // only the final hit passes true.
                bool isLast = (i == m_attrList.Count - 1);
                cmd = new SpCommand();
                cmd.invokeTime = DAMAGE_ADD_TIME + ((ATTACK_RATE * i)) + COMMAND_BUFFER_TIME;
                cmd.funcAction = () => { CalcDamage(isLast); };
                m_commandList.Add(cmd);
                m_windowReturnTime += ATTACK_RATE;
            }

            cmd = new SpCommand();
            cmd.invokeTime = m_windowReturnTime;//ウインドウ交換待機
            cmd.funcAction = CommandClearFlagHittingSkill;
            m_commandList.Add(cmd);

            m_skillFinishTime = m_windowReturnTime + COMMAND_BUFFER_TIME;
            cmd = new SpCommand();
            cmd.invokeTime = m_skillFinishTime;//ウインドウ交換待機
            cmd.funcAction = CommandEnd;
            m_commandList.Add(cmd);
        }

        /// <summary>
        /// Removes every quiz genre panel that is not abnormal, even without effect objects. If
        /// objects exist, it shows the first root with the card texture and sets up the blur. The
        /// locator is moved out of the second root so it outlives that root's destruction;
        /// ResetObject destroys it separately.
        /// </summary>
        private void CommandPreAction()
        {
            // Makes the first CalcDamage use m_attrList[0].
            m_calcDamageCount = 0;
            for (int i = 0; i < m_quizManager.quizInfoList.Length; i++) 
            {
                if (m_quizManager.CheckGenrePanelAbnormal(i))
                    continue;

                m_quizManager.PanelBomberGenrePanelRemove(i);
            }

            if (m_existNullObj)
                return;

            m_firstEffectParent.SetActive(true);

            GameObject cardRes = m_firstEffectParent.transform.Find("01_Card").gameObject;
            Utils.SetTexture(cardRes, "Card", _card.param.bigTexture, "_MainTex");

            m_locatorRoot = m_secondEffectParent.transform.Find(LOCATOR_ROOT_NAME).gameObject;
            m_blurLocatorRoot = m_locatorRoot.transform.Find(BLUR_ROOT_NAME).gameObject;

            m_locatorRoot.transform.parent = m_secondEffectParent.transform.parent;

            SetupAEVListener(m_secondEffectParent);
            Utils.AttachNotifyObject(m_secondEffectParent, _card.gameObject, false);

            BlurSetting();

            // Enemy UI is turned off only in defender and single 3D battles.
            if (m_gameManager.IsDefender() || m_gameManager.IsSingle3dBattle())
            {
                EL_Singleton<QuizManager>.GetInstance().SetEnemyUIActivateFlag(false);
            }
        }

        /// <summary>
        /// Uses the first PostEffectSetting under the locator, inactive children included. For each
        /// entry it clones the material so the shared asset is not changed, sets its _Mask vector
        /// when the shader has one, and adds the resulting post effect to the controller.
        /// </summary>
        private void BlurSetting()
        {
            if (m_existNullObj)
                return;

            if (m_locatorRoot != null)
            {
                PostEffectSetting[] settings = m_locatorRoot.GetComponentsInChildren<PostEffectSetting>(true);

                if (settings != null && settings.Length > 0)
                {
                    PostEffectSetting postEffectSetting = settings[0];

                    for (int i = 0; i < postEffectSetting.Datas.Length; i++)
                    {
                        PostEffectSetting.Data data = postEffectSetting.Datas[i];

                        Material material = null;
                        //マテリアルがあれば複製
                        if (data.material != null)
                        {
                            material = (Material)UnityEngine.Object.Instantiate(data.material);
                            Vector4 v = PostEffectController.GetMaterialMaskVector(data.maskType);

                            if (material.HasProperty("_Mask"))
                            {
                                material.SetVector("_Mask", v);
                            }
                        }

                        PostEffectBase post = PostEffectController.CreateEffect(data.type, material);
                        post.Enabled = data.enabled;
                        EL_Singleton<PostEffectController>.I.AddPostEffect(post);
                    }
                }
            }
        }

        private void CommandGanrePanelDisable()
        {
            if (m_existNullObj)
                return;

            m_quizManager.SetGenrePanelInitPos();
        }

        private void StartPanelSphereTween()
        {
            if (m_existNullObj)
                return;

            // All four tweens exist whenever m_existNullObj is false, because
            // GetAttrAndSetElements filled them.
            for (int i = 0; i < m_panelSphereTween.Length; i++)
            {
                m_panelSphereTween[i].Play();
            }
        }


        private void CommandBattleUIEscape()
        {
            // Stick info and effects are cleared even when the effect objects are missing.
            m_quizManager.PanelBomberClearStickInfoAndEffect();

            if (m_existNullObj)
                return;

            EscapeBattleUI(0.0f);
            EL_Singleton<BattleField>.GetInstance().HideBattleField();
            m_quizManager.AnswerWindowEscape();
            EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.OffScreen);
        }

        /// <summary>
        /// Swaps to the effect camera: the battle camera is turned off, the first root is
        /// destroyed, the second root is shown at camera depth -1, and HP bars are hidden.
        /// </summary>
        private void CommandStart3DEffectUI()
        {
            if (m_existNullObj)
                return;

            m_gameManager.BattleCamera.gameObject.SetActive(false);
            Utils.SafeDestroy(ref m_firstEffectParent);
            m_secondEffectParent.SetActive(true);
            m_camera3DUI.depth = -1.0f;
            ActiveHPBar(false);
        }

        /// <summary>
        /// Reverses the switch: the battle camera comes back on, the second root is destroyed and
        /// the third shown, the battle field and HP bars return, and the deck's external camera is
        /// reset.
        /// </summary>
        private void CommandFinish3DEffectUI()
        {
            if (m_existNullObj)
                return;

            m_gameManager.BattleCamera.gameObject.SetActive(true);
            Utils.SafeDestroy(ref m_secondEffectParent);
            m_therdEffectParent.SetActive(true);
            EL_Singleton<BattleField>.GetInstance().ShowBattleField();
            ReturnBgColor(m_DarkGray, ATTACK_RATE);
            ActiveHPBar(true);
            EL_Singleton<DeckManager>.GetInstance().ResetExternalCamera();
            EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.OffQuizUI);
        }

        private void PreDamegeReturnUI()
        {
            if (m_existNullObj)
            {
                return;
            }

            // The battle UI comes back over 0.5 seconds, before the first hit at 9.25.
            ReturnBattleUI(0.5f);
            EL_Singleton<DeckManager>.I.ResetExternalCamera();
        }

        /// <summary>
        /// Each call uses the attribute at m_calcDamageCount; the clamp keeps surplus calls on the
        /// last entry. It damages every living enemy with that attribute, then plays the damage
        /// sound if any enemy is still alive or this is the first hit.
        /// </summary>
        private void CalcDamage(bool isLast)
        {
            m_calcDamageCount = Mathf.Clamp(m_calcDamageCount, 0, m_attrList.Count - 1);
            int attr = m_attrList[m_calcDamageCount];

            int count = 0;
            List<Enemy> aliveList = new List<Enemy>();
            Enemy[] allEnemy = EL_Singleton<EnemyManager>.I.GetAllEnemy();

            for (int i = 0; i < allEnemy.Length; i++)
            {
                if (allEnemy[i] == null)
                {
                    continue;
                }

                if (!allEnemy[i].IsDead())
                {
                    aliveList.Add(allEnemy[i]);
                }
                else
                {
                    count++;
                }
            }

            // Only dead enemies are counted, so a null slot prevents this case. When every enemy
            // is dead, m_actionTime moves forward by ten times m_skillFinishTime (103 for a 10.3
            // finish) and hitting flags are cleared.
            if (count == allEnemy.Length)
            {
                m_actionTime += (m_skillFinishTime * 10.0f);
                EL_Singleton<EnemyManager>.GetInstance().ClearFlagHittingSkill();
            }

            for (int i = 0; i < aliveList.Count; i++)
            {
                aliveList[i].IsHittingSkill = true;
                AddSSDamage(aliveList[i], attr, isLast);
            }

            bool existFlag = false;
            // Stops at the first living enemy; if none is found, existFlag ends false.
            for (int i = 0; i < allEnemy.Length; i++)
            {
                if (allEnemy[i] != null && !allEnemy[i].IsDead())
                {
                    existFlag = true;
                    break;
                }
                else
                {
                    existFlag = false;
                }
            }

            if (existFlag || m_calcDamageCount == 0)
            {
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Damage);
            }

            m_calcDamageCount++;
        }

        /// <summary>
        /// The base value is the card's final attack when paramType is percent, and m_atkParam
        /// otherwise. The attack-up buff is split evenly across all hits. Example: m_atkParam 170,
        /// buff 0.6 and three hits give 0.2 per hit, so attackUp is 1.7 + 0.2 = 1.9.
        /// </summary>
        private void AddSSDamage(Enemy target, int attr, bool isLast)
        {
            int buffMag = 0;
            float attackUp = 0.0f;
            float execUpValue = 0.0f;

            _card.GetAttackUpBuff(out execUpValue, out buffMag);

            int selfIncreaseValue = 0;
            if (_card.param.spSkillData.paramType == SkillData.PARAM_PERCENT)
            {
                selfIncreaseValue = _card.CalcFinalAdvAttack();
            }
            else
            {
                selfIncreaseValue = m_atkParam;
            }

            _card.targetCount = 1;

            execUpValue = execUpValue / m_attrList.Count;
            attackUp = (m_atkParam * 0.01f) + execUpValue;
            
            var param = EL_Singleton<EnemyManager>.I.MakeSpSkillDamageParam(_card, target, attr, selfIncreaseValue, attackUp,
                                                                buffMag, 0, 0, SkillData.Type.PanelBomber, Enemy.Damage.EffectType.Invalid,
                                                                isLast);

            target.AddSSDamage(param, true);
        }

        /// <summary>
        /// Runs after the last hit plus AFTER_WINDOW_RETURN_WAIT.
        /// </summary>
        private void CommandClearFlagHittingSkill()
        {
            EL_Singleton<EnemyManager>.GetInstance().ClearFlagHittingSkill();
        }

        private void CommandEnd()
        {
            ResetObject();
        }

        /// <summary>
        /// Drops the bundle root reference and destroys any remaining roots and the detached
        /// locator.
        /// </summary>
        private void ResetObject()
        {
            if (m_rootEffectObject != null)
            {
                m_rootEffectObject = null;
            }

            Utils.SafeDestroy(ref m_firstEffectParent);
            Utils.SafeDestroy(ref m_secondEffectParent);
            Utils.SafeDestroy(ref m_therdEffectParent);
            Utils.SafeDestroy(ref m_locatorRoot);
        }
    }
}
