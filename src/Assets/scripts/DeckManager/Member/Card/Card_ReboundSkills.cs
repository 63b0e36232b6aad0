/*
 * Adds nested special-skill classes to the partial Card class: helpers for a quiz-meteor skill,
 * and attack skills whose effects are scripted as SpCommand entries, each pairing an invokeTime in
 * seconds with a delegate. ReboundAttack and ReduceReboundAttack build the same timeline. At 0 s
 * they hide the battle UI, darken the background, swap in the skill camera and spawn effects. Each
 * target then gets a beam, a hit effect and a damage step, staggered by 0.05 s, and at 8 s
 * everything is restored. ReduceReboundAttack also scales damage by living party members and hurts
 * and stuns the party. RecoverAccumulationAttack only redirects accumulation hooks to the card's
 * recover counter.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public partial class Card : Character
{
        /********************************************************************/
        private partial class SpecialSkill_QuizMeteor : SpecialSKill_CmdBase
        {
                // camera animation
                private enum CAMERA_ANIM_TYPE
                {
                        /// <summary>
                        /// Members are cast to int to index CAMERA_ANIM_NAMELIST in
                        /// GetCameraAnimationLength, so their order must match that list entry for
                        /// entry; inserting a value in the middle shifts every later lookup. MAX
                        /// sits after the last real value and equals nine.
                        /// </summary>
                        IN = 0,
                        LOOP01,
                        LOOP02,
                        LOOP03,
                        RANK_UP_02,
                        RANK_UP_03,
                        ATTACK,
                        ATTACK2,
                        ATTACK_LOOP,
                        MAX,
                };

                // MHG control animation
                private enum MHG_CTRL_ANIM_TYPE
                {
                        /// <summary>
                        /// Holds the same members in the same order as CAMERA_ANIM_TYPE, so both
                        /// enums give the same integer for the same step (ATTACK is 6 in both).
                        /// </summary>
                        IN = 0,
                        LOOP01,
                        LOOP02,
                        LOOP03,
                        RANK_UP_02,
                        RANK_UP_03,
                        ATTACK,
                        ATTACK2,
                        ATTACK_LOOP,
                        MAX,
                };

                private enum MHG_CTRL_RANK_TYPE
                {
                        /// <summary>
                        /// Three ranks numbered 0 to 2; MAX equals 3, the count of real ranks.
                        /// </summary>
                        RANK01 = 0,
                        RANK02,
                        RANK03,
                        MAX,
                };

                private enum ComboAnimId
                {
                        /// <summary>
                        /// PlayComboAnim plays the Animation state whose name ends with a member's
                        /// ToString(), so renaming a member changes which clip plays. NONE is -1,
                        /// outside the 0-to-4 range of the real ids.
                        /// </summary>
                        NONE = -1,
                        Loop = 0,
                        CountUp,
                        CountUp2,
                        Finish,
                        Finish2,
                }

                /********************************************************************/
                private void OutBattleUI()
                {
                        // Raises the GUI root by OUT_BATTLEUI_OFFSET_Y above the stored
                        // m_defaultGuiPosition, then hides all field buffs; InBattleUI undoes
                        // both. The offset is added to the stored default rather than to the
                        // current position, so calling this twice does not move the GUI any
                        // further.
                        GameObject guiManager = GameManager.GetInstance().GuiManager;
                        if (guiManager != null) {
                                guiManager.transform.localPosition = new Vector3(m_defaultGuiPosition.x, m_defaultGuiPosition.y + OUT_BATTLEUI_OFFSET_Y, m_defaultGuiPosition.z);
                        }

                        // Buff hiding does not depend on the GUI move: each step is skipped on its
                        // own when its object is null.
                        FieldBuffManager fieldBuffMgr = EL_Singleton<FieldBuffManager>.GetInstance();
                        if (fieldBuffMgr != null) {
                                fieldBuffMgr.SetActiveBuffAll(false);
                        }
                }

                /// <summary>
                /// Puts the GUI root back at exactly m_defaultGuiPosition and shows field buffs
                /// again, so m_defaultGuiPosition must already hold the resting position before
                /// OutBattleUI is first called.
                /// </summary>
                private void InBattleUI()
                {
                        GameObject guiManager = GameManager.GetInstance().GuiManager;
                        if (guiManager != null) {
                                guiManager.transform.localPosition = m_defaultGuiPosition;
                        }

                        FieldBuffManager fieldBuffMgr = EL_Singleton<FieldBuffManager>.GetInstance();
                        if (fieldBuffMgr != null) {
                                fieldBuffMgr.SetActiveBuffAll(true);
                        }
                }

                /// <summary>
                /// Instantiates the main or sub attack effect named by MakeATKAssetName and pins it
                /// onto the matching final target. When either the instance or the target is null,
                /// the instance is not activated, not parented and gets no listener.
                /// </summary>
                private void SetupAttackEffect(bool isSub)
                {
                        BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.I;
                        string assetName = MakeATKAssetName(isSub);

                        var skillInstance = battleSkillMgr.SearchAndInstantiate(assetName);
                        var attackFinalTarget = GetAttackFinalTarget(isSub);
                        if (attackFinalTarget != null && skillInstance != null) {
                                skillInstance.SetActive(true);
                                // Assigning transform.parent keeps the world pose, so the three
                                // local resets that follow are what snap the effect onto the
                                // target's origin, with the target's rotation and unit scale.
                                skillInstance.transform.parent = attackFinalTarget.transform;
                                skillInstance.transform.localPosition = Vector3.zero;
                                skillInstance.transform.localRotation = Quaternion.identity;
                                skillInstance.transform.localScale = Vector3.one;

                                SetupAEVListener(skillInstance);
                        }
                }

                /// <summary>
                /// Lazily creates and caches the combo object, its exSpriteFont and its Animation
                /// in three fields, stopping at the first one that is missing. A field left null is
                /// looked up again on the next call, so a component that appears later is picked up
                /// then. For comboNum 7 the font shows "7" and the CountUp clip plays.
                /// </summary>
                private void UpdateCorrectCountUI(int comboNum)
                {
                        if (m_comboEffectObj == null) {
                                m_comboEffectObj = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate(EF_SS_QUIZMETEOR_COMBO_FONT);
                                if (m_comboEffectObj == null) {
                                        return;
                                }
                        }

                        if(m_comboEffectFont == null) {
                                m_comboEffectFont = m_comboEffectObj.GetComponentInChildren<exSpriteFont>();
                                if(m_comboEffectFont == null) {
                                        return;
                                }
                        }


                        // The text is committed before the Animation lookup, so the number still
                        // updates when no Animation exists and no clip plays.
                        m_comboEffectFont.text = comboNum.ToString();
                        m_comboEffectFont.Commit();

                        if(m_comboEffectAnim == null) {
                                m_comboEffectAnim = m_comboEffectObj.GetComponent<Animation>();
                                if (m_comboEffectAnim == null) {
                                        return;
                                }
                        }

                        // Every count update restarts the CountUp clip through PlayComboAnim,
                        // which first stops whatever clip was playing.
                        PlayComboAnim(ComboAnimId.CountUp);
                }

                /// <summary>
                /// Stops every clip, then plays the first state whose name ends with the id's name.
                /// With id CountUp, a state "x_CountUp" gives index 2 and Substring "CountUp",
                /// which matches. A state "x_CountUp2" gives Substring "CountUp2" and is skipped,
                /// so an IndexOf hit alone is not enough; Finish and Finish2 work the same way.
                /// With no match, the object stays active and stopped, and m_currentComboAnimId
                /// keeps its old value.
                /// </summary>
                private void PlayComboAnim(ComboAnimId id)
                {
                        if(m_comboEffectAnim != null) {
                                m_comboEffectAnim.gameObject.SetActive(true);
                                m_comboEffectAnim.Stop();

                                foreach(AnimationState state in m_comboEffectAnim) {
                                        int index = state.name.IndexOf(id.ToString(), 0);
                                        if (index >= 0 && state.name.Substring(index) == id.ToString()) {
                                                m_comboEffectAnim.Play(state.name);
                                                m_currentComboAnimId = id;
                                                break;
                                        }
                                }
                        }
                }

                /// <summary>
                /// Depth-first walk that returns host and every descendant whose name contains name
                /// as a case-sensitive substring, parents before their children and siblings in
                /// child-index order. For a host "Root" whose child "EF_A" has a child "EF_A_sub",
                /// searching "EF_A" returns EF_A then EF_A_sub. A new list is built at every level,
                /// one per transform visited.
                /// </summary>
                public List<Transform> PartialMatchTransformFind(Transform host, string name)
                {
                        List<Transform> matchingTransforms = new List<Transform>();

                        if (host.name.IndexOf(name) != -1) {
                                matchingTransforms.Add(host);
                        }

                        var childTotalCount = host.childCount;
                        for (int i = 0; i < childTotalCount; i++) {
                                var childTransform = host.GetChild(i);
                                var matchingChilds = PartialMatchTransformFind(childTransform, name);

                                if ((matchingChilds != null) && (matchingChilds.Count > 0)) {
                                        matchingTransforms.AddRange(matchingChilds);
                                }
                        }

                        return matchingTransforms;
                }

                /// <summary>
                /// Returns the length in seconds of the camera-root clip whose state is named
                /// CAMERA_ANIM_NAMELIST[type]. It returns 0 when there is no camera root, no
                /// Animation component or no matching state, so callers cannot tell a missing clip
                /// from one of zero length.
                /// </summary>
                private float GetCameraAnimationLength(CAMERA_ANIM_TYPE type)
                {
                        float retLength = 0.0f;

                        if (m_camRootObj != null) {
                                Animation anim = m_camRootObj.GetComponent<Animation>();
                                if (anim != null) {
                                        foreach (AnimationState animState in anim) {
                                                // Exact name equality; unlike PlayComboAnim there is
                                                // no suffix matching here.
                                                if (animState.name == CAMERA_ANIM_NAMELIST[(int)type]) {
                                                        retLength = animState.clip.length;
                                                        break;
                                                }
                                        }
                                }
                        }

                        return retLength;
                }

                /// <summary>
                /// True only when both the main and the sub final target exist and
                /// mainTarget.Equals(subTarget); if either target is null the result is false. The
                /// two Enemy objects themselves are compared, not a separate attribute value.
                /// </summary>
                private bool IsSameTargetAttribute()
                {
                        bool isSameType = false;

                        Enemy mainTarget = GetAttackFinalTarget(false);
                        Enemy subTarget = GetAttackFinalTarget(true);
                        if (mainTarget != null && subTarget != null) {
                                isSameType = mainTarget.Equals(subTarget);
                        }

                        return isSameType;
                }
        };

        /********************************************************************/
        private class SpecialSkill_ReboundAttack : SpecialSkill_EffectiveAttack
        {
                public SpecialSkill_ReboundAttack(Card card) : base(card)
                {
                }

                /// <summary>
                /// Empties the bundle resource list before registering this skill's bundle, so
                /// entries left over from an earlier skill are not carried over. Only then does it
                /// store the timeline built by CreateCommandList in m_commandList.
                /// </summary>
                protected override void Initialize(Card card)
                {
                        BattleSkillManager.GetInstance().ClearBundleResourceList();
                        BattleSkillManager.GetInstance().MakeBundleResourceList("EF_ReboundAtk_p9cxi5ke", false);

                        this.m_commandList = CreateCommandList(card);
                }

                /// <summary>
                /// Builds the whole timeline at once. The enemy targets, their positions and each
                /// per-target delay are fixed when the list is built, while the body of each
                /// delegate runs only when its command fires. List order is not time order: the 4.6
                /// s enemy effect is added before a 0 s step, so invokeTime alone places each step.
                /// Being virtual, this lets a subclass supply a different list to Initialize.
                /// </summary>
                virtual protected List<SpCommand> CreateCommandList(Card card)
                {
                        BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
                        List<SpCommand> commandList = new List<SpCommand>();

                        //------------------------------------------------------------
                        // 0秒 背景暗転
                        {
                                var c = new SpCommand();
                                c.invokeTime = 0;
                                c.funcAction = delegate {
                                        GameManager gameMgr = GameManager.GetInstance();
                                        // Enemy UI is hidden only in defender or single 3D
                                        // battles; the 8 s step turns it back on under the same
                                        // test, so the two checks must stay in step.
                                        if (gameMgr.IsDefender() || gameMgr.IsSingle3dBattle()) {
                                                QuizManager.GetInstance().SetEnemyUIActivateFlag(false);
                                        }

                                        EscapeBattleUI();
                                        // Fades the background from the game's default multiply
                                        // color to black; the 8 s step brings it back from black
                                        // with ReturnBgColor.
                                        ChangeBgColor(GameManager.GetInstance().defaultMulBGColor, new Color(0, 0, 0), 0.18f, "RemoveBattleMap");
                                };
                                commandList.Add(c);
                        }

                        //------------------------------------------------------------
                        // 0秒 カメラ表示
                        {
                                var c = new SpCommand();
                                c.invokeTime = 0;
                                c.funcAction = delegate {
                                        // Swaps views: the skill camera becomes the external
                                        // camera and the battle camera is switched off. The 8 s
                                        // step re-enables the battle camera and resets the
                                        // external camera, and it does so even when no skill
                                        // camera was found here.
                                        var camObj = battleSkillMgr.SearchAndInstantiate("EF_ReboundAtk_Cam");
                                        if (camObj != null) {
                                                camObj.SetActive(true);
                                                AttachNotifyObject(camObj);
                                                GameManager.GetInstance().BattleCamera.gameObject.SetActive(false);

                                                Camera cam = camObj.GetComponentInChildren<Camera>();
                                                if (cam != null) {
                                                        DeckManager.GetInstance().SetExternalCamera(cam);
                                                }

                                                // Both calls use the Camera found under the skill
                                                // camera object; when there is none, neither the
                                                // post-effect registration nor the culling change
                                                // happens.
                                                if (cam != null) {
                                                        PostEffectController.GetInstance().Register(cam);
                                                        Utils.DisableCullingMaskForSpecialSkillLayer(cam);
                                                }
                                        }
                                };
                                commandList.Add(c);
                        }

                        //------------------------------------------------------------
                        // 0秒 世界演出
                        {
                                var c = new SpCommand();
                                c.invokeTime = 0;
                                c.funcAction = delegate {
                                        var obj = battleSkillMgr.SearchAndInstantiate("EF_ReboundAtk_3D_SkillWorld");
                                        if (obj != null) {
                                                obj.SetActive(true);
                                                AttachNotifyObject(obj);
                                        }
                                };
                                commandList.Add(c);
                        }

                        //------------------------------------------------------------
                        // 4.6秒 敵ダメージ演出
                        {
                                var c = new SpCommand();
                                c.invokeTime = 4.6f;
                                c.funcAction = delegate {
                                        // Spawned at 4.6 s, after the first beam at 4.43 s and
                                        // before the first per-target hit effect at 5.0 s.
                                        var obj = battleSkillMgr.SearchAndInstantiate("EF_ReboundAtk_3D_EnemyALL");
                                        if (obj != null) {
                                                obj.SetActive(true);
                                                AttachNotifyObject(obj);
                                        }
                                };
                                commandList.Add(c);
                        }

                        //------------------------------------------------------------
                        // 0秒 キャラダメージ演出
                        {
                                var c = new SpCommand();
                                c.invokeTime = 0;
                                c.funcAction = delegate {
                                        var obj = battleSkillMgr.SearchAndInstantiate("EF_ReboundAtk_3D_CharaALL");
                                        if (obj != null) {
                                                obj.SetActive(true);
                                                AttachNotifyObject(obj);
                                                // Finds the character card quad under a fixed child
                                                // path inside the effect, then gives its first
                                                // material the card art.
                                                var chara = obj.transform.FindChild("EF_ReboundAtk_3D_CharaALL_offset/EF_ReboundAtk_3D_Chara/Chara");
                                                foreach (Transform child in chara) {
                                                        if (child.name == "chara_card") {
                                                                Renderer r = child.gameObject.GetComponent<Renderer>();
                                                                if (r != null && r.materials != null && r.materials.Length > 0) {
                                                                        // Card art defaults to the card's bigTexture. A
                                                                        // replacement texture takes over only when
                                                                        // IsChangeDefaultCardTexture() is true and the
                                                                        // replacement is non-null, and only then is
                                                                        // ExChangeCardTextureCtrl added. A null final
                                                                        // texture hides the renderer instead of drawing an
                                                                        // empty material.
                                                                        Texture2D cardTexture = card.param.bigTexture;

                                                                        if (IsChangeDefaultCardTexture()) {
                                                                                Texture2D changeCardTexture = GetChangeCardTexture();
                                                                                if (changeCardTexture != null) {
                                                                                        cardTexture = changeCardTexture;
                                                                                        child.gameObject.AddComponent<ExChangeCardTextureCtrl>();
                                                                                }
                                                                        }

                                                                        if (cardTexture == null) {
                                                                                r.enabled = false;
                                                                        } else {
                                                                                r.materials[0].SetTexture("_MainTex", cardTexture);
                                                                        }
                                                                }
                                                        }
                                                }
                                        }
                                };
                                commandList.Add(c);
                        }

                        //------------------------------------------------------------
                        // xx秒 対象エネミー個々への演出とダメージ
                        {

                                // Captured by the damage delegates, which read its paramType when
                                // they fire.
                                SkillData skillData = card.param.spSkillData;

                                List<Enemy> targetList = new List<Enemy>();
                                // For an all-target skill, only enemies that are non-null and not
                                // dead at build time are taken; otherwise the single final target
                                // is used. Enemies that die after this point still have their
                                // commands queued.
                                if (skillData.target == (int)SkillData.Target.All) {
                                        var allEnemy = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
                                        foreach (var e in allEnemy) {
                                                if (e != null && e.IsDead() == false) {
                                                        targetList.Add(e);
                                                }
                                        }
                                } else {
                                        targetList.Add(card.GetFinalTarget(-1, null, null));
                                }

                                // time counts targets as a float, so p is 0.05 s times the
                                // target's index. With three targets the beams fire at 4.43, 4.48
                                // and 4.53 s, the hit effects at 5.0, 5.05 and 5.1 s, and the
                                // damage at 6.4, 6.45 and 6.5 s.
                                float time = 0;
                                for (int i = 0; i < targetList.Count; i++) {
                                        // target and targetPos are declared inside the loop body,
                                        // so each iteration's delegates capture their own copies;
                                        // declaring them outside the loop would make every
                                        // delegate act on the last target.
                                        var target = targetList[i];
                                        float p = 0.05f * time;

                                        // The position is read once at build time, so the beam and
                                        // hit effects land where the enemy stood then, even if it
                                        // moves later.
                                        Vector3 targetPos = target.transform.position;

                                        //------------------------------------------------------------
                                        // 4.43秒 ビーム演出
                                        {
                                                var c = new SpCommand();
                                                c.invokeTime = 4.43f + p;
                                                c.funcAction = delegate {
                                                        var beamObj = battleSkillMgr.SearchAndInstantiate("EF_ReboundAtk_3D_Beam");
                                                        if (beamObj != null) {
                                                                beamObj.transform.position = targetPos;
                                                                beamObj.SetActive(true);
                                                                AttachNotifyObject(beamObj);
                                                        };
                                                };
                                                commandList.Add(c);
                                        }

                                        //------------------------------------------------------------
                                        // 5.0秒 キャラエフェクト
                                        {
                                                var c = new SpCommand();
                                                c.invokeTime = 5.0f + p;
                                                c.funcAction = delegate {
                                                        var hitEffect = battleSkillMgr.SearchAndInstantiate("EF_ReboundAtk_3D_Enemy");
                                                        if (hitEffect != null) {
                                                                hitEffect.transform.position = targetPos;
                                                                hitEffect.SetActive(true);
                                                                AttachNotifyObject(hitEffect);
                                                        }
                                                };
                                                commandList.Add(c);
                                        }

                                        //------------------------------------------------------------
                                        // 6.4秒 ダメージ演出
                                        {
                                                var c = new SpCommand();
                                                c.invokeTime = 6.4f + p;
                                                c.funcAction = delegate {
                                                        // Stuns the caster, passing SSParam2, when
                                                        // CheckNeedReturnWait() holds, which here means
                                                        // SSParam2 is positive. Because this runs inside
                                                        // every target's damage step, the stun is set up
                                                        // once per target.
                                                        if (CheckNeedReturnWait()) {
                                                                _card.SetupBuff(BuffType.Stun, 0, 0, 0, SSParam2, 0, false);
                                                        }

                                                        // 攻撃力UPの計算
                                                        int atkUp = 0;
                                                        float rate = 0;
                                                        _card.GetAttackUpBuff(out rate, out atkUp);
                                                        // SSParam and the awakening bonus are read when the
                                                        // command fires, not when the list is built.
                                                        int param = this.SSParam;
                                                        SkillData awakeAddSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.ReboundAttack);         // 覚醒ボーナス
                                                        // The awakening bonus is added on top, so SSParam
                                                        // 200 with a bonus of 50 gives param 250.
                                                        param += awakeAddSkill.param;

                                                        // [ダメージ計算]
                                                        int skillDamage = 0;
                                                        // Percent skills start from the card's final attack
                                                        // and add the part of the rate above 100 percent.
                                                        // With param 250 the rate grows by (250 - 100) / 100
                                                        // = 1.5, so an attack-up rate of 0.2 becomes 1.7.
                                                        // Value skills use param itself as the damage and
                                                        // leave the rate at the attack-up value.
                                                        if (skillData.paramType == SkillData.PARAM_PERCENT) {
                                                                skillDamage = _card.CalcFinalAdvAttack();
                                                                rate += (param - 100) / 100f;
                                                        } else {
                                                                skillDamage = param;
                                                        }

                                                        // targetCount is reset to 1 before every
                                                        // calculation, however many targets the skill has.
                                                        _card.targetCount = 1;
                                                        // The damage is built with SkillData.Type.Attack and
                                                        // an invalid effect type, then applied to this
                                                        // target with AddSSDamage.
                                                        var cnt = EL_Singleton<EnemyManager>.GetInstance().MakeSpSkillDamageParam(
                                                                _card, target, card.param.attr, skillDamage,
                                                                rate, atkUp, param, 0, SkillData.Type.Attack,
                                                                Enemy.Damage.EffectType.Invalid);
                                                        target.AddSSDamage(cnt, true);
                                                };
                                                commandList.Add(c);
                                        }
                                        ++time;
                                }

                        }

                        //-----------------------------------------------------------
                        // 8秒 終了
                        {
                                var c = new SpCommand();
                                c.invokeTime = 8.0f;
                                c.funcAction = delegate
                                {
                                        // Undoes the 0 s steps in turn: enemy UI, battle UI,
                                        // background color and battle field, then the battle
                                        // camera and the external camera.
                                        GameManager gameMgr = GameManager.GetInstance();
                                        if (gameMgr.IsDefender() || gameMgr.IsSingle3dBattle()) {
                                                QuizManager.GetInstance().SetEnemyUIActivateFlag(true);
                                        }
                                        ReturnBattleUI();
                                        ReturnBgColor(new Color(0, 0, 0), DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME);
                                        EL_Singleton<BattleField>.I.ShowBattleField();

                                        GameManager.GetInstance().BattleCamera.gameObject.SetActive(true);
                                        DeckManager.GetInstance().ResetExternalCamera();
                                };
                                commandList.Add(c);
                        }

                        return commandList;
                }

                /// <summary>
                /// After the base return, a positive SSParam2 plays the ZoomIn sound and stuns the
                /// caster again with the extra arguments -1 and true. It then shakes the card body
                /// 10 units along local x for 0.5 s through iTween.
                /// </summary>
                protected override void OnReturn()
                {
                        base.OnReturn();
                        if (CheckNeedReturnWait()) {
                                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
                                _card.SetupBuff(Card.BuffType.Stun, 0, 0, 0, SSParam2, 0, false, -1, true);

                                iTween.ShakePosition(_card.CardBody.gameObject, iTween.Hash("x", 10f, "time", 0.5f, "islocal", true));
                        }
                }

                /// <summary>
                /// The one condition behind both caster stuns in this class: SSParam2 above zero.
                /// Zero or a negative value means no stun, no sound and no shake.
                /// </summary>
                protected override bool CheckNeedReturnWait()
                {
                        return (0 < SSParam2);
                }

                /// <summary>
                /// A fixed one-second return wait, whatever the skill parameters.
                /// </summary>
                public override float GetReturnWaitTime()
                {
                        return 1.0f;
                }

                /// <summary>
                /// Replaces the base hook with an empty body, so no base action runs when the
                /// return wait ends.
                /// </summary>
                protected override void OnCompleteReturnWait()
                {

                }
        }

        /********************************************************************/
        public class SpecialSkill_RecoverAccumulationAttack : SpecialSkill_AccumulationAttack
        {
                /// <summary>
                /// Reuses the accumulation attack flow and changes only its hooks: the effect
                /// bundle, the source of the accumulated value, and the cleanup after the command
                /// action and after damage is added.
                /// </summary>
                public SpecialSkill_RecoverAccumulationAttack(Card card) : base(card)
                {

                }

                protected override void MakeEffectResourceList()
                {
                        // Without a BattleSkillManager the resource list is left untouched,
                        // neither cleared nor filled.
                        if (m_battleSkillManager == null) {
                                return;
                        }

                        m_battleSkillManager.ClearBundleResourceList();
                        m_battleSkillManager.MakeBundleResourceList("EF_RecoverAccumulationAttack_lsuzvbz4", false);
                }

                /// <summary>
                /// The accumulated amount comes from the card's recover counter.
                /// </summary>
                protected override int GetAccumulatedValue()
                {
                        return _card.GetRecoverAccumulatedValue();
                }

                protected override void OnFinishCommandAction()
                {
                        // Removes the card's recover-accumulation effect once the command action
                        // finishes.
                        _card.DestroyRecoverAccumulatedEffect();
                }

                protected override void OnFinishCommandAddDamage()
                {
                        // The recover counter is cleared at the point after damage is added, not
                        // when the command action finishes.
                        _card.ResetRecoverAccumulatedValue();
                }
        }

        /********************************************************************/
        private partial class SpecialSkill_ReduceReboundAttack : SpecialSKill_CmdBase
        {
                /// <summary>
                /// Times in seconds from the start of the skill. Compared with ReboundAttack, the
                /// hit effect comes later (5.5 s against 5.0 s) and the other times match.
                /// DAMAGE_EFFECT_TIME places the all-enemy effect, while damage itself is applied
                /// at DAMAGE_FONT_TIME.
                /// </summary>
                const float EFFECT_START_TIME = 0;
                const float BEAM_EFFECT_TIME = 4.43f;
                const float DAMAGE_EFFECT_TIME = 4.6f;
                const float DAMAGE_FONT_TIME = 6.4f;
                const float HIT_EFFECT_TIME = 5.5f;
                const float END_TIME = 8.0f;

                public SpecialSkill_ReduceReboundAttack(Card card) : base(card)
                {

                }

                /// <summary>
                /// Appends to the inherited m_commandList rather than returning a list. The
                /// living-character count, the skill parameter with its awakening bonus, and the
                /// target list are taken once here and captured by the delegates, so a party member
                /// dying before 6.4 s does not lower the multiplier.
                /// </summary>
                protected override void CreateCommandList()
                {
                        BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
                        battleSkillMgr.ClearBundleResourceList();
                        battleSkillMgr.MakeBundleResourceList("EF_CH_ReduceReboundAttack_dotmp3fi", false);

                        // m_rootEffectObject holds the bundle's effect object while the skill
                        // runs; the end step sets it back to null.
                        m_rootEffectObject = battleSkillMgr.SearchBundleEffectObject("EF_CH_ReduceReboundAttack_dotmp3fi");

                        int aliveCharaNum = EL_Singleton<DeckManager>.GetInstance().CalcNumAliveCharacter();
                        int baseParam = SSParam;
                        SkillData awakeAddSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.ReduceReboundAttack);         // 覚醒ボーナス
                        // baseParam is SSParam plus the awakening bonus; 100 plus 50 gives the 150
                        // used in the percent example below.
                        baseParam += awakeAddSkill.param;

                        // 背景暗転
                        {
                                SpCommand cmd = new SpCommand();
                                cmd.invokeTime = EFFECT_START_TIME;
                                cmd.funcAction = delegate
                                {
                                        GameManager gameMgr = GameManager.GetInstance();
                                        if (gameMgr.IsDefender() || gameMgr.IsSingle3dBattle()) {
                                                QuizManager.GetInstance().SetEnemyUIActivateFlag(false);
                                        }

                                        // The battle UI leaves over 0.5 s here and returns over
                                        // 0.5 s in the end step.
                                        EscapeBattleUI(0.5f);
                                        ChangeBgColor(GameManager.GetInstance().defaultMulBGColor, new Color(0, 0, 0), 0.18f, "RemoveBattleMap");
                                };
                                m_commandList.Add(cmd);
                        }

                        // カメラ表示
                        {
                                SpCommand cmd = new SpCommand();
                                cmd.invokeTime = EFFECT_START_TIME;
                                cmd.funcAction = delegate
                                {
                                        var camObj = battleSkillMgr.SearchAndInstantiate("EF_ReduceReboundAttack_Cam");
                                        if (camObj != null) {
                                                camObj.SetActive(true);
                                                AttachNotifyObject(camObj);
                                                GameManager.GetInstance().BattleCamera.gameObject.SetActive(false);

                                                Camera cam = camObj.GetComponentInChildren<Camera>();
                                                if (cam != null) {
                                                        DeckManager.GetInstance().SetExternalCamera(cam);
                                                }

                                                if (cam != null) {
                                                        PostEffectController.GetInstance().Register(cam);
                                                        Utils.DisableCullingMaskForSpecialSkillLayer(cam);
                                                }
                                        }
                                };
                                m_commandList.Add(cmd);
                        }

                        // 世界演出
                        {
                                SpCommand cmd = new SpCommand();
                                cmd.invokeTime = EFFECT_START_TIME;
                                cmd.funcAction = delegate
                                {
                                        var obj = battleSkillMgr.SearchAndInstantiate("EF_ReduceReboundAttack_3D_SkillWorld");
                                        if (obj != null) {
                                                obj.SetActive(true);
                                                AttachNotifyObject(obj);
                                        }
                                };
                                m_commandList.Add(cmd);
                        }

                        // 敵ダメージ演出
                        {
                                SpCommand cmd = new SpCommand();
                                cmd.invokeTime = DAMAGE_EFFECT_TIME;
                                cmd.funcAction = delegate
                                {
                                        var obj = battleSkillMgr.SearchAndInstantiate("EF_ReduceReboundAttack_3D_EnemyALL");
                                        if (obj != null) {
                                                obj.SetActive(true);
                                                AttachNotifyObject(obj);
                                        }
                                };
                                m_commandList.Add(cmd);
                        }

                        // キャラダメージ演出
                        {
                                SpCommand cmd = new SpCommand();
                                cmd.invokeTime = EFFECT_START_TIME;
                                cmd.funcAction = delegate
                                {
                                        var obj = battleSkillMgr.SearchAndInstantiate("EF_ReduceReboundAttack_3D_CharaALL");
                                        if (obj != null) {
                                                obj.SetActive(true);
                                                AttachNotifyObject(obj);
                                                var chara = obj.transform.FindChild("EF_ReduceReboundAttack_3D_CharaALL_offset/EF_ReduceReboundAttack_3D_Chara/Chara");
                                                foreach (Transform child in chara) {
                                                        if (child.name == "chara_card") {
                                                                Renderer r = child.gameObject.GetComponent<Renderer>();
                                                                if (r != null && r.materials != null && r.materials.Length > 0) {
                                                                        // The card art is the card's bigTexture; unlike
                                                                        // ReboundAttack there is no replacement texture and
                                                                        // no hiding of the renderer when the texture is
                                                                        // null.
                                                                        r.materials[0].SetTexture("_MainTex", this._card.param.bigTexture);
                                                                }
                                                        }
                                                }
                                        }
                                };
                                m_commandList.Add(cmd);
                        }

                        // 対象エネミー個々への演出とダメージ
                        {
                                SkillData skillData = _card.param.spSkillData;
                                List<Enemy> targetList = new List<Enemy>();
                                // Same selection as ReboundAttack: living enemies at build time
                                // for an all-target skill, otherwise the single final target.
                                if (skillData.target == (int)SkillData.Target.All) {
                                        var allEnemy = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
                                        foreach (var e in allEnemy) {
                                                if (e != null && e.IsDead() == false) {
                                                        targetList.Add(e);
                                                }
                                        }
                                } else {
                                        targetList.Add(this._card.GetFinalTarget(-1, null, null));
                                }
                                float time = 0;
                                for (int i = 0; i < targetList.Count; i++) {
                                        var target = targetList[i];
                                        // p is 0.05 s times the target's index, so with two
                                        // targets the hit effects land at 5.5 and 5.55 s and the
                                        // damage at 6.4 and 6.45 s.
                                        float p = 0.05f * time;
                                        Vector3 targetPos = target.transform.position;

                                        // ビーム演出
                                        {
                                                SpCommand cmd = new SpCommand();
                                                cmd.invokeTime = BEAM_EFFECT_TIME + p;
                                                cmd.funcAction = delegate
                                                {
                                                        var beamObj = battleSkillMgr.SearchAndInstantiate("EF_ReduceReboundAttack_3D_Beam");
                                                        if (beamObj != null) {
                                                                beamObj.transform.position = targetPos;
                                                                beamObj.SetActive(true);
                                                                AttachNotifyObject(beamObj);
                                                        };
                                                };
                                                this.m_commandList.Add(cmd);
                                        }

                                        // キャラエフェクト
                                        {
                                                SpCommand cmd = new SpCommand();
                                                cmd.invokeTime = HIT_EFFECT_TIME + p;
                                                cmd.funcAction = delegate
                                                {
                                                        var hitEffect = battleSkillMgr.SearchAndInstantiate("EF_ReduceReboundAttack_3D_Enemy");
                                                        if (hitEffect != null) {
                                                                hitEffect.transform.position = targetPos;
                                                                hitEffect.SetActive(true);
                                                                AttachNotifyObject(hitEffect);
                                                        }
                                                };
                                                this.m_commandList.Add(cmd);
                                        }

                                        // ダメージ演出
                                        {
                                                SpCommand cmd = new SpCommand();
                                                cmd.invokeTime = DAMAGE_FONT_TIME + p;
                                                // Each target's damage step first runs over the
                                                // whole living party, so with three targets the
                                                // party loop runs three times, at 6.4, 6.45 and 6.5
                                                // s.
                                                cmd.funcAction = delegate
                                                {
                                                        // 全てのキャラへの共通処理
                                                        var cards = EL_Singleton<DeckManager>.GetInstance().GetCardList();
                                                        foreach (var cd in cards) {
                                                                if (cd.IsDead()) {
                                                                        continue;
                                                                }

                                                                // ぴよのスタン付与
                                                                if (CheckNeedReturnWait()) {
                                                                        // The stun uses SSParam3 plus the awakening param3,
                                                                        // gated by CheckNeedReturnWait from the base class,
                                                                        // since this class does not override it.
                                                                        cd.SetupBuff(Card.BuffType.Stun, 0, 0, 0, SSParam3 + awakeAddSkill.param3, 0, false);
                                                                }

                                                                // HP全体に固定ダメージ
                                                                int hpReduceParam = SSParam2 + awakeAddSkill.param2;        // 覚醒ボーナス
                                                                if (hpReduceParam > 0) {
                                                                        // preDamageValue is assigned, not added to, so each
                                                                        // later target's step overwrites the value set by
                                                                        // the one before.
                                                                        cd.param.preDamageValue = cd.CalcHpReduceDamage(1, hpReduceParam);
                                                                }
                                                        }

                                                        // 攻撃力UPの計算
                                                        int atkUp = 0;
                                                        int param = 0;
                                                        float rate = 0;
                                                        _card.GetAttackUpBuff(out rate, out atkUp);
                                                        SkillData data = _card.param.spSkillData;
                                                        // For percent skills, a baseParam of 150 with 4
                                                        // living characters adds 1.5 × 4 = 6.0 to the rate
                                                        // on top of the card's final attack. For value
                                                        // skills, a baseParam of 200 with 3 living
                                                        // characters gives param 600 and adds 1 to the rate.
                                                        // Any other paramType leaves param at 0 and the rate
                                                        // at the attack-up value. Unlike ReboundAttack, the
                                                        // percent branch does not subtract 100.
                                                        if (data.paramType == SkillData.PARAM_PERCENT) {
                                                                param = _card.CalcFinalAdvAttack();
                                                                float applyParam = baseParam / 100f;      // 攻撃倍率計算
                                                                applyParam *= aliveCharaNum;                                    // 人数分を掛ける
                                                                rate += applyParam;
                                                        } else if (data.paramType == SkillData.PARAM_VALUE) {
                                                                param = baseParam;
                                                                param *= aliveCharaNum;                                         // 人数分を掛ける
                                                                rate += 1;
                                                        }

                                                        // targetCount is reset to 1 per calculation, and the
                                                        // damage type comes from skillData.type rather than
                                                        // a fixed Attack type.
                                                        _card.targetCount = 1;
                                                        var damageInfo = EL_Singleton<EnemyManager>.GetInstance().MakeSpSkillDamageParam(
                                                                _card,
                                                                target,
                                                                _card.param.attr,
                                                                param,
                                                                rate,
                                                                atkUp,
                                                                baseParam,
                                                                0,
                                                                (SkillData.Type)skillData.type,
                                                                Enemy.Damage.EffectType.Invalid);
                                                        target.AddSSDamage(damageInfo, true);
                                                };
                                                this.m_commandList.Add(cmd);
                                        }

                                        time += 1;
                                }
                        }

                        //-----------------------------------------------------------
                        // 終了
                        {
                                SpCommand cmd = new SpCommand();
                                cmd.invokeTime = END_TIME;
                                cmd.funcAction = delegate {

                                        // Mirrors the 0 s steps, with the UI returning over 0.5 s
                                        // to match the escape.
                                        GameManager gameMgr = GameManager.GetInstance();
                                        if (gameMgr.IsDefender() || gameMgr.IsSingle3dBattle()) {
                                                QuizManager.GetInstance().SetEnemyUIActivateFlag(true);
                                        }

                                        ReturnBattleUI(0.5f);
                                        ReturnBgColor(new Color(0, 0, 0), DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME);
                                        // Drops the reference fetched when the list was built.
                                        m_rootEffectObject = null;
                                        EL_Singleton<BattleField>.I.ShowBattleField();

                                        GameManager.GetInstance().BattleCamera.gameObject.SetActive(true);
                                        DeckManager.GetInstance().ResetExternalCamera();
                                };
                                m_commandList.Add(cmd);
                        }
                }

                protected override void OnReturn()
                {
                        // After the base return, the party HP reduction is applied once if
                        // SSParam2 plus the awakening param2 is positive. Then each living card is
                        // stunned and shaken, with the ZoomIn sound, whenever CheckNeedReturnWait
                        // holds.
                        base.OnReturn();

                        // HP全体に固定ダメージ
                        SkillData awakeSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.ReduceReboundAttack);         // 覚醒ボーナス
                        int hpReduceParam = SSParam2 + awakeSkill.param2;        // 覚醒ボーナス
                        if (hpReduceParam > 0) {
                                // Passes the same sum that hpReduceParam holds, recomputed inline.
                                DeckManager.GetInstance().PartyHpReduce(1, SSParam2 + awakeSkill.param2, false);
                        }

                        // 全てのキャラへの共通処理
                        var cards = EL_Singleton<DeckManager>.GetInstance().GetCardList();
                        foreach (var cd in cards) {
                                if (cd.IsDead()) {
                                        continue;
                                }

                                // The ZoomIn sound sits inside the card loop, so it plays once per
                                // living card.
                                if (CheckNeedReturnWait()) {
                                        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
                                        cd.SetupBuff(Card.BuffType.Stun, 0, 0, 0, SSParam3 + awakeSkill.param3, 0, false, -1, true);

                                        iTween.ShakePosition(cd.CardBody.gameObject, iTween.Hash("x", 10f, "time", 0.5f, "islocal", true));
                                }

                                // SyncMyInfo(false) for a defender, or SyncMyInfo_Coop2P for co-op
                                // 2P, sits inside the card loop and is called once per living
                                // card.
                                if (GameManager.GetInstance().IsDefender()) {
                                        QuizManager.GetInstance().SyncMyInfo(false);
                                } else if (GameManager.GetInstance().IsCoop2P()) {
                                        QuizManager.GetInstance().SyncMyInfo_Coop2P();
                                }
                        }
                }
        }
}
