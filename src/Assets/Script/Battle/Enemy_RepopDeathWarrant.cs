/*
 * Adds battle behaviour to the enemy class. It builds neutral damage records, either for
 * correction damage or for a number popup alone, and turns pipe-separated script strings into
 * camera shake, sound and background color commands. It swaps a defeated raid enemy for new data
 * in place and prepares the enemy card renderers, including the cutout transition for
 * non-attribute enemies. It also plays enemy voices, checks whether a time bomb can be added, and
 * runs the Death Warrant countdown and execution as coroutines that call back when done. Most
 * methods read the shared param record and pick EnemyCard or LegendEnemyCard by rarity, and the
 * non-attribute effects hang off m_changeAttrIconTrans, which CreateChangeAttributeIcon must set
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
/// <summary>
/// 敵キャラ情報、及び動作用クラス
/// </summary>
public partial class Enemy : Character
{
    /// <summary>
    /// バトル中に取得する用のエネミーの与えるダメージのメソッド
    /// </summary>
    public void AddSpAtkCorrectDamage(int damageValue) {
        // Builds a damage with no attribute (-1), no source card, no animation and no state
        // change, so the value is its only meaningful field when handed to SetupDamage.
        Damage dmg = new Damage();
        dmg.attr = -1;
        dmg.card = null;
        dmg.val = damageValue;
        dmg.effectType = Damage.EffectType.Invalid;
        dmg.canPlayDamageAnimation = false;
        dmg.canMoveDamageState = false;
        SetupDamage(dmg, true, true);
    }

    /// <summary>
    /// ダメージフォントのみを生成する
    /// </summary>
    public void CreateDummyDamageFont(int effectValue) {
        Damage dmg = new Damage();
        dmg.attr = -1;
        dmg.card = null;
        dmg.val = effectValue;
        dmg.effectType = Damage.EffectType.Invalid;
        dmg.canPlayDamageAnimation = false;
        dmg.canMoveDamageState = false;
        // Uses the same neutral record as AddSpAtkCorrectDamage but passes it only to
        // SetupDamageFont, so a number is shown without the damage going through SetupDamage.
        SetupDamageFont(dmg, false);
    }

    #region エネミースクリプト仮処理（本来はエディタから載せる処理）

    /// <summary>
    /// Takes a list of commands joined by '|', each starting with a keyword; a null or empty value
    /// does nothing.
    /// </summary>
    private void OnRecvValueString(string value) {
        if (string.IsNullOrEmpty(value)) {
            return;
        }

        string[] texts = value.Split('|');
        foreach (string text in texts) {
            // Matching is by prefix at index 0, and a text that starts with none of the four
            // keywords is skipped; for example "CAMSHAKE-0.3|SE-3" requests a shake and then plays
            // sound effect 3.
            if (text.IndexOf("CAMSHAKE") == 0) {
                EventFuncCameraShake(text);
            } else if (text.IndexOf("USE") == 0) {
                EventFuncPlayUniqueSE(text);
            } else if (text.IndexOf("SE") == 0) {
                EventFuncPlaySE(text);
            } else if (text.IndexOf("BGCOLOR") == 0) {
                EventFuncBgColor(text);
            }
        }
    }

    /// <summary>
    /// カメラシェイク用メソッド
    /// ※対象コマンド
    /// CAMSHAKE-{横シェイク幅}-{シェイク時間}-{カメラ縦初期補正値}-{カメラ縦シェイク幅}-{カウント}-{倍率}-{減衰{0：緩やか 1：リニア}}
    /// ※区切り文字
    /// -
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncCameraShake(string scriptText) {
        // Fields after the keyword are optional and positional, and each missing trailing field
        // keeps the default set here; a field that is present but not numeric makes float.Parse or
        // int.Parse throw.
        string[] texts = scriptText.Split('-');

        float range = DEFAULT_CAMSHAKE_RANGE;
        if (texts.Length >= 2) {
            range = float.Parse(texts[1]);
        }

        float shakeTime = 0;
        if (texts.Length >= 3) {
            shakeTime = float.Parse(texts[2]);
        }
        // A zero or negative duration, whether given or defaulted, becomes 15, so "CAMSHAKE-0.3"
        // shakes with range 0.3 for 15.
        if (shakeTime <= 0) {
            shakeTime = 15f;
        }

        float camDefaultY = 1;
        if (texts.Length >= 4) {
            camDefaultY = float.Parse(texts[3]);
        }

        float camRangeY = 1;
        if (texts.Length >= 5) {
            camRangeY = float.Parse(texts[4]);
        }

        int shakeCount = 5;
        if (texts.Length >= 6) {
            shakeCount = int.Parse(texts[5]);
        }

        float magnification = 1;
        if (texts.Length >= 7) {
            magnification = float.Parse(texts[6]);
        }

        BattleCameraShaker.EASING easing = BattleCameraShaker.EASING.Linner;
        if (texts.Length >= 8) {
            // The eighth field is read as an integer and cast to the easing enum value.
            easing = (BattleCameraShaker.EASING)int.Parse(texts[7]);
        }

        // The shake is requested only when the quiz manager returns a battle camera controller;
        // otherwise the parsed values are dropped.
        var camComp = EL_Singleton<QuizManager>.GetInstance().GetBattleCameraController();
        if (camComp != null) {
            camComp.RequestShake(range, shakeTime, camDefaultY, camRangeY, shakeCount, magnification, easing);
        }
    }

    /// <summary>
    /// 効果音を鳴らすメソッド
    /// ※対象コマンド
    /// USE-{0,0:D4}-{頭数}-{0:属性}
    /// ※区切り文字
    /// -
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncPlayUniqueSE(string scriptText) {
        // Field 1 holds either one sound number or, when field 2 is a positive number, a
        // comma-separated list indexed by the enemy's attribute.
        var texts = scriptText.Split('-');
        if (texts.Length < 2) {
            return;
        }

        bool isAttributeCut = false;
        if (texts.Length > 2) {
            isAttributeCut = int.Parse(texts[2]) <= 0 ? false : true;
        }

        int seNo = 0;
        if (isAttributeCut) {
            //属性のあるなし	
            if (param.attr != -1) {
                string[] seSplits = texts[1].Split(',');
                // For example "USE-11,12,13-1" with param.attr 2 gives seNo 13, while an attribute
                // of -1 leaves seNo at 0 so nothing plays.
                seNo = int.Parse(seSplits[param.attr]);
            }
        } else {
            seNo = int.Parse(texts[1]);
        }

        // Zero or negative numbers mean no sound.
        if (seNo <= 0) {
            return;
        }

        // The number is zero-padded to four digits, so 13 becomes the resource name RSE_0013.
        var resName = string.Format("RSE_{0,0:D4}", seNo);
        AudioClip clip = null;

        if (clip == null) {
            // The clip comes from the game manager's sound-effect resource holder, and the method
            // returns quietly when the holder is missing or does not contain the name.
            var holder = EL_Singleton<GameManager>.GetInstance().ResourceHolderSe;
            if (holder == null) {
                return;
            }
            if (!holder.IsContains(resName)) {
                return;
            }

            clip = (AudioClip)holder.Load(resName);
        }

        if (clip != null) {
            EL_Singleton<SoundManager>.I.PlaySE(clip, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }

    /// <summary>
    /// 効果音を鳴らすメソッド
    /// ※対象コマンド
    /// SE-{SE_ID}
    /// ※区切り文字
    /// -
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncPlaySE(string scriptText) {
        var texts = scriptText.Split('-');
        if (texts.Length < 2) {
            return;
        }

        // The number is cast to SoundManager.SE and played only when it lies from 0 up to but not
        // including SE.Max; "SE-3" plays effect 3 as long as Max is above 3.
        var se = (SoundManager.SE)int.Parse(texts[1]);
        if ((int)se >= 0 && se < SoundManager.SE.Max) {
            EL_Singleton<SoundManager>.I.PlaySE(se, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }

    /// <summary>
    /// バトル背景の色を変更する
    /// ※対象コマンド
    /// BGCOLOR-{変化時間F}-{変化状態維持F}-{元に戻す時間}-{R}-{G}-{B}
    /// ※区切り文字
    /// -
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncBgColor(string scriptText) {
        var texts = scriptText.Split('-');
        if (texts.Length <= 0) {
            return;
        }

        // The command must carry all six fields after the keyword. The three frame counts become
        // seconds at 30 frames per second, so 15 frames is 0.5 seconds.
        var fadeInTime = float.Parse(texts[1]) * (1f / 30f);
        var holdTime = float.Parse(texts[2]) * (1f / 30f);
        var fadeOutTime = float.Parse(texts[3]) * (1f / 30f);

        var destColor = Color.black;
        // Channels are given from 0 to 255 and scaled to Unity's 0 to 1 range, so 255,128,0
        // becomes about (1, 0.5, 0); alpha stays 1 from Color.black.
        destColor.r = float.Parse(texts[4]) / 255.0f;
        destColor.g = float.Parse(texts[5]) / 255.0f;
        destColor.b = float.Parse(texts[6]) / 255.0f;

        var gm = EL_Singleton<GameManager>.GetInstance();

        // The first tween runs from the game manager's default background multiplier to the target
        // color over the fade-in time and reports each value to OnUpdateSendMulBGColor on this
        // object.
        Hashtable table = iTween.Hash(
            "from", gm.defaultMulBGColor,
            "to", destColor,
            "time", fadeInTime,
            "onupdate", "OnUpdateSendMulBGColor",
            "absoluteapply", true);

        iTween.ValueTo(gameObject, table);

        // The return tween starts at the same moment but is delayed by fade-in plus hold, so it
        // begins when the hold ends. For 15,30,15 frames that is a 1.5 second delay, then a 0.5
        // second fade back to the default.
        table = iTween.Hash(
            "from", destColor,
            "to", gm.defaultMulBGColor,
            "delay", holdTime + fadeInTime,
            "time", fadeOutTime,
            "onupdate", "OnUpdateSendMulBGColor",
            "absoluteapply", true);

        iTween.ValueTo(gameObject, table);
    }

    #endregion

    /// <summary>
    /// 復活する敵のエネミーIDを返す
    /// 復活する敵がいない場合は-1
    /// </summary>
    public int GetRevivalEnemyId() {
        // With no param loaded the enemy reports -1, the same value used for no revival enemy.
        if (param == null) {
            return -1;
        }

        return param.revivalEnemyId;
    }

    /// <summary>
    /// 敵のエネミープレハブを切り替える
    /// </summary>
    public void Repop() {
        // Calls Utils.DeactivateChildren on the card and on the HP gauge root. It turns the gauge
        // background off, puts it back at HP_DEFAULT_SCALE and refreshes the gauge value, then
        // hides the dead-recover buff icon and empties _damageList.
        if (EnemyCard != null) {
            Utils.DeactivateChildren(EnemyCard, true);
        }
        var hpGuageRootObj = GetHpBGObject(true);
        if (hpGuageRootObj != null) {
            SetHpBGActive(false);
            Utils.DeactivateChildren(hpGuageRootObj, true);
            SetHpBGScale(HP_DEFAULT_SCALE);
            UpdateHpGauge();
        }
        SetActiveDeadRecoverBuffIcon(false);

        _damageList.Clear();
    }

    /// <summary>
    /// Replaces this raid enemy with repopEnemyData in place. The old model is torn down, and the
    /// new one is built with the game manager's raid animation event data and the given index.
    /// Damage, effects, data, HP, stun state and buffs are then reset, and the raid UI is refreshed
    /// last.
    /// </summary>
    public void RaidEnemyRepop(EnemyData repopEnemyData, int index) {
        //リピップ前に処理させない
        SetState(State.Idle);

        // The old controller is deactivated before DeleteThis, and both it and m_enemyModel are
        // cleared so nothing later reaches the old model.
        if (RaidEnemyCtrl != null) {
            RaidEnemyCtrl.gameObject.SetActive(false);
            RaidEnemyCtrl.DeleteThis();
            RaidEnemyCtrl = null;
            m_enemyModel = null;
        }

        SetupRaidRepopEnemyModel(repopEnemyData, EL_Singleton<GameManager>.I.GetRaidAnimEvData(), index);

        //描いている情報をリセット
        ClearDamageList();
        DestroyRaidAttackEffect();

        SetEnemyData(repopEnemyData, false);
        Init(Vector3.zero);

        //よみこんだデータではHPが0になっているので再設定
        SetHP(GetMaxHP());
        // If the new data carries the Slowly status, the turn counters restart at 1 and 0 and the
        // status is removed.
        if ((param.status & Status.Slowly) != 0) {
            param.currentTurn = 1;
            param.additionalTurn = 0;
            ResetEnemyStatus(Status.Slowly);
        }
        UpdateDidRaidDeadProduct(false);

        // Clearing the raid death flag lets the repopped enemy count as alive again.
        m_isRaidEnemyDie = false;

        OnFinishStunEndAnimation();

        InitStunParam(repopEnemyData);

        DestroyBuffs();

        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }

        // The raid UI refresh is skipped when no QuizManager singleton is valid or when it has no
        // raid battle UI.
        if (EL_Singleton<QuizManager>.IsValid()) {
            var raidBattleUI = EL_Singleton<QuizManager>.I.GetRaidBattleUI();
            if (raidBattleUI != null) {
                raidBattleUI.RefreshActiveEnemyUI();
            }
        }
    }

    public virtual void SetupHpGuagePosition(Vector3 offset) {
        // Adds the caller's offset to a fixed base position for the HP gauge background;
        // subclasses may override this.
        SetHpBGPosition(new Vector3(-0.06f, -1.4f, -0.31f) + offset);
    }

    public virtual void SetHpGuageScale(Vector3 scale) {
        SetHpBGScale(scale);
    }

    /// <summary>
    /// 体力ゲージを出して、HPゲージのTweenを始める
    /// </summary>
    /// <param name="time">Tween時間</param>
    /// <param name="delay">Tween開始Delay</param>
    public void StartHpGuageTween(float time = 1f, float delay = 1f) {
        // Makes the gauge background active, then tweens its local scale to HP_DEFAULT_SCALE with
        // ease-in-out after delay seconds.
        SetHpBGActive(true);
        iTween.ScaleTo(GetHpBGObject(true), iTween.Hash(
                                                     "scale", HP_DEFAULT_SCALE,
                                                     "islocal", true,
                                                     "delay", delay,
                                                     "time", time,
                                                     "easetype", iTween.EaseType.easeInOutQuad,
                                                     "absoluteapply", true));
    }

    //personalデータの初期化を行うメソッド（キャラ画面で敵情報を削除）
    public void ResetEnemyData() {
        // With param cleared, the null guards in GetRevivalEnemyId, GetSkillData and
        // IsValidTimeBom return -1, null and false.
        param = null;
    }

    public void SetupPosition(Vector3 pos, bool onlyDefault = false) {
        // With onlyDefault true only the remembered default position changes, and the object stays
        // where it is.
        if (!onlyDefault) {
            gameObject.transform.localPosition = pos;
        }
        defaultPos = pos;
    }

    public Vector3 GetDefaultPos() {
        return defaultPos;
    }

    //エネミースキルデータの取得処理
    public EnemySkillData GetSkillData(EnemySkillData.Type skillType, out int skillIndex) {
        // Returns the first skill whose type matches, together with its list index. With no match
        // or no skill list it returns null and skillIndex stays 0, which is also a valid index, so
        // callers must check the return value.
        skillIndex = 0;
        if (param == null || param.skill == null) {
            return null;
        }

        EnemySkillData skillData = null;
        for (int i = 0; i < param.skill.Count; ++i) {
            var skill = param.skill[i];
            if (skill.type != (int)skillType) {
                continue;
            }

            skillData = skill;
            skillIndex = i;
            break;
        }

        return skillData;
    }

    //エネミースキルデータの取得処理
    public EnemySkillData GetSkillData(EnemySkillData.Type skillType) {
        int index;
        // Convenience overload that throws the index away.
        return GetSkillData(skillType, out index);
    }

    // Tweenで敵カード非表示にされているのでそれを止めてからActive操作
    public void SetActiveEnemyCard(bool enable) {
        // TweenがついていたらActive操作する前に止めておく
        var itween = EnemyCard.GetComponent<iTween>();
        // Any iTween on the card is destroyed first so a running tween cannot override the
        // activation change below.
        if(itween != null) {
            UnityEngine.Object.Destroy(itween);
        }

        // レジェンド敵で持つもののidを書いておく
        var legendEnemyChild = new List<string>();
        // Only children named card_forLegend and buffIconRoot survive. Every other child of the
        // card is destroyed before DeactivateChildren runs on the card.
        legendEnemyChild.Add("card_forLegend");
        legendEnemyChild.Add("buffIconRoot");

        DestroyAllChildNotEquale(EnemyCard, legendEnemyChild);

        Utils.DeactivateChildren(EnemyCard, enable);
    }

    /// <summary>
    /// 指定した名前の子供以外を全部消去
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="names"></param>
    public void DestroyAllChildNotEquale(GameObject obj, List<string> names) {
        // Children are collected first and destroyed afterwards, because DestroyImmediate takes
        // them out of the hierarchy at once and would shift the GetChild indices mid-loop. Names
        // are compared exactly, so a list holding only an empty string destroys every child that
        // has a non-empty name.
        var count = obj.transform.childCount;
        var destroyList = new List<GameObject>();
        for(int i = 0; i < count; i++) {
            var child = obj.transform.GetChild(i);
            if(!names.Contains(child.gameObject.name)) {
                destroyList.Add(child.gameObject);
            }
        }

        if(destroyList.Count > 0) {
            var array = destroyList.ToArray();
            for(int i = 0; i < array.Length; ++i) {
                if(array[i] != null) {
                    UnityEngine.Object.DestroyImmediate(array[i]);
                    array[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// エネミーカードのレンダラーの初期化
    /// </summary>
    /// <param name="isResume">コンティニューなのかどうか</param>
    public virtual void SetupEnemyCardRenderers(bool isResume) {
        // Stops tweens on the legend card so they cannot overwrite the material settings made
        // below.
        iTween.Stop(LegendEnemyCard);

        // An attribute of -1 selects the non-attribute card shader; any other value selects the
        // standard one.
        if (param.attr != -1) {
            m_defaultShader = Shader.Find("Custom/CardChara");
        } else {
            m_defaultShader = Shader.Find("Custom/CardCharaNonAttribute");
        }

        GameObject currentCard = null;
        // Below legend rarity the enemy picture goes on EnemyCard at scale 1 and the legend card
        // is hidden. At L and above, EnemyCard gets a black unlit texture and the picture moves to
        // LegendEnemyCard. currentCard records which card carries the picture.
        if (param.rarity < (int)Consts.RARITY.L) {
            EnemyCard.transform.localScale = new Vector3(1, 1, 1);
            m_currentMaterial = EnemyCard.renderer.materials[0];
            m_currentMaterial.mainTexture = param.middleTexture;
            m_currentMaterial.shader = m_defaultShader;
            m_currentMaterial.color = Color.white;
            //レジェンドを消す
            LegendEnemyCard.renderer.enabled = false;
            LegendEnemyCard.SetActive(false);

            currentCard = EnemyCard;
        } else {
            EnemyCard.transform.localScale = new Vector3(
                                                PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN,
                                                PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN,
                                                1);
            EnemyCard.renderer.materials[0].mainTexture = (Texture2D)Resources.Load("Textures/Common/black");
            EnemyCard.renderer.material.shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");

            //LegendCardの準備
            m_currentMaterial = LegendEnemyCard.renderer.material;
            m_currentMaterial.shader = m_defaultShader;
            m_currentMaterial.color = Color.white;
            m_currentMaterial.mainTexture = param.middleTexture;
            //レジェンドカードを表示する
            LegendEnemyCard.renderer.enabled = true;
            LegendEnemyCard.SetActive(true);

            currentCard = LegendEnemyCard;
        }

        // A non-attribute enemy gets an attribute icon on the visible card. On a first battle that
        // is not a resume, the material switches to the cutout shader with cutout power 0, ready
        // for StartChangeNonAttribute to animate it; otherwise the loop effect is created at once.
        if (param.attr == Consts.ATTR_NONE) {
            //ノンエレメントボスならば属性アイコン生成
            CreateChangeAttributeIcon(currentCard.transform, param.attr);
            if (!isResume && EL_Singleton<QuestManager>.I.IsFirstBattle()) {
                m_currentMaterial.shader = Shader.Find("Custom/CardCharaNonAttributeCutout");
                OnUpdateChangeNonAttribute(0f);
            } else {
                CreateNonAttributeLoopEffect();
            }

            //属性変えデータの設定
            m_currentMaterial.SetTexture("_MaskTex", GetElementMaskImage());
            m_currentMaterial.SetTexture("_MaskTex2", (Texture2D)Resources.Load("Textures/Mask/no_attribute_mask"));
            m_currentMaterial.SetColor("_TintColor", Color.black);
        }

        // カード(切り抜きなしの絵がのっているカード)の作成
        if (EnemyCverBase == null) {
            // The cover is made once per enemy: a hidden clone of EnemyCard placed under the same
            // parent. The empty-name list strips every named child from the clone, leaving only
            // the bare card.
            EnemyCverBase = Instantiate(EnemyCard) as GameObject;
            EnemyCverBase.transform.parent = EnemyCard.transform.parent;
            EnemyCverBase.renderer.enabled = false;
            EnemyCverBase.name = "EnemyCardCover";

            // 抜き系の要素を消す
            var names = new List<string>();
            names.Add(string.Empty);
            DestroyAllChildNotEquale(EnemyCverBase, names);
        }
    }

    public void ResetShader() {
        // Runs when the cutout tween in StartChangeNonAttribute finishes, restoring the shader
        // chosen in SetupEnemyCardRenderers.
        m_currentMaterial.shader = m_defaultShader;
    }

    public void StartChangeNonAttribute(System.Action onComplete) {
        // Without an attribute icon there is nothing to animate, so onComplete runs at once.
        // onComplete is called without a null check on every path, so it must not be null.
        if (m_changeAttrIconTrans == null) {
            onComplete();
            return;
        }

        BattleSkillManager bsMgr = EL_Singleton<BattleSkillManager>.I;
        // The effect bundle list is built only when the bundle is not already present.
        if (!bsMgr.HasBundleEffectObject("EF_EN_NonAttribute_mr6mrgfku3")) {
            bsMgr.MakeESBundleResourceList("EF_EN_NonAttribute_mr6mrgfku3");
        }

        var effectObj = bsMgr.SearchAndInstantiate("3D_Enemy_Act");
        if (effectObj != null) {
            AttachEnemySkillAnimationEventListenr(effectObj);

            var effTrans = effectObj.transform;
            effTrans.parent = m_changeAttrIconTrans;
            Utils.InitTransform(effTrans);

            // Each timing is read from the effect object through ABPController, with an ABPUtils
            // default passed in.
            var abpController = effectObj.AddComponent<ABPController>();
            var time = abpController.GetFloat<ABPUtils.NON_ATTR_EFFECT>(effectObj,
                                            ABPUtils.NON_ATTR_EFFECT.NAE_SHADER_TWEEN_TIME,
                                            ABPUtils.DEFAULT_NAE_SHADER_TWEEN_TIME);
            var easeType = abpController.GetString<ABPUtils.NON_ATTR_EFFECT>(effectObj,
                                            ABPUtils.NON_ATTR_EFFECT.NAE_SHADER_TWEEN_EASETYPE,
                                            ABPUtils.DEFAULT_NAE_SHADER_TWEEN_EASETYPE.ToString());
            var totalTime = abpController.GetFloat<ABPUtils.NON_ATTR_EFFECT>(effectObj,
                                            ABPUtils.NON_ATTR_EFFECT.NAE_EFFECT_TOTAL_TIME,
                                            ABPUtils.DEFAULT_NAE_EFFECT_TOTAL_TIME);
            var loopTiming = abpController.GetFloat<ABPUtils.NON_ATTR_EFFECT>(effectObj,
                                            ABPUtils.NON_ATTR_EFFECT.NAE_CREATE_LOOP_EFFECT_TIMING,
                                            ABPUtils.DEFAULT_NAE_CREATE_LOOP_EFFECT_TIMING);

            // Cutout power tweens from 0 to 1 through OnUpdateChangeNonAttribute, and ResetShader
            // then restores the default shader. Separately, the loop effect appears after
            // loopTiming seconds and onComplete fires after totalTime seconds; the three timings
            // are not tied to one another.
            iTween.ValueTo(gameObject, iTween.Hash(
                            "from", (float)0.0, "to", (float)1.0, "time", time, "easetype", easeType,
                            "onupdatetarget", gameObject, "onupdate", "OnUpdateChangeNonAttribute",
                            "absoluteapply", true,
                            "oncompletetarget", gameObject, "oncomplete", "ResetShader"));

            StartCoroutine(Utils.WaitForSecondsCallback(loopTiming, () => CreateNonAttributeLoopEffect()));
            StartCoroutine(Utils.WaitForSecondsCallback(totalTime, () => onComplete()));
        } else {
            onComplete();
        }
    }

    void OnUpdateChangeNonAttribute(float rate) {
        // Writes the tween rate into the material's _CutoutPower; SetupEnemyCardRenderers calls
        // this with 0 to start the transition at zero.
        m_currentMaterial.SetFloat("_CutoutPower", rate);
    }

    void CreateNonAttributeLoopEffect() {
        // Does nothing until an attribute icon exists. The bundle list is rebuilt when either the
        // bundle or the loop resource is missing, and the loop effect is parented to the icon with
        // its transform reset.
        if (m_changeAttrIconTrans != null) {
            BattleSkillManager bsMgr = EL_Singleton<BattleSkillManager>.I;
            if (!bsMgr.HasBundleEffectObject("EF_EN_NonAttribute_mr6mrgfku3")
                || !(bool)bsMgr.SearchBundleResource("3D_Enemy_Loop_Element")) {
                bsMgr.MakeESBundleResourceList("EF_EN_NonAttribute_mr6mrgfku3");
            }

            var effectObj = bsMgr.SearchAndInstantiate("3D_Enemy_Loop_Element");
            if (effectObj != null) {
                AttachEnemySkillAnimationEventListenr(effectObj);

                var effTrans = effectObj.transform;
                effTrans.parent = m_changeAttrIconTrans;
                Utils.InitTransform(effTrans);
            }
        }
    }
    void CreateChangeAttributeIcon(Transform parent, int attr) {
        // Any previous icon is destroyed first, so repeated calls do not stack icons.
        if (m_changeAttrIconTrans != null) {
            Destroy(m_changeAttrIconTrans.gameObject);
        }

        string loadPath = "Prefabs/Battle/EnemyCardAttrIcon/";
        // The prefab variant follows rarity: L uses the _L icon, SS and SS_PLUS use the _SS icon,
        // and every other rarity uses the _S icon.
        switch ((Consts.RARITY)param.rarity) {
            case Consts.RARITY.L:
                loadPath += "EnemyCardAttrIcon_L";
                break;

            case Consts.RARITY.SS:
            case Consts.RARITY.SS_PLUS:
                loadPath += "EnemyCardAttrIcon_SS";
                break;
            default:
                loadPath += "EnemyCardAttrIcon_S";
                break;
        }

        var prefab = Resources.Load(loadPath);
        if (prefab != null) {
            var obj = (GameObject)Instantiate(prefab);
            m_changeAttrIconTrans = obj.transform;

            // The prefab's own local position and scale are saved before reparenting and written
            // back afterwards, so they apply relative to the new parent rather than being
            // recalculated from world space.
            var localPos = m_changeAttrIconTrans.localPosition;
            var localScale = m_changeAttrIconTrans.localScale;

            m_changeAttrIconTrans.parent = parent;
            m_changeAttrIconTrans.localPosition = localPos;
            m_changeAttrIconTrans.localRotation = Quaternion.identity;
            m_changeAttrIconTrans.localScale = localScale;

            var mat = m_changeAttrIconTrans.renderer.material;
            mat.shader = Shader.Find("Custom/CardCharaAdd");
            mat.color = Color.black;

            string iconResourceName;
            // Each attribute index selects a sprite name. ATTR_NONE uses no_attribute, and any
            // unlisted value falls back to the same sprite as ATTR_INDEX_F.
            switch (attr) { // EnemyData.param.attr
                case Consts.ATTR_INDEX_F:      iconResourceName = "genre_Sphere3";   break;
                case Consts.ATTR_INDEX_W:      iconResourceName = "genre_Sphere1";  break;
                case Consts.ATTR_INDEX_T:      iconResourceName = "genre_Sphere2";   break;
                case Consts.ATTR_INDEX_D:      iconResourceName = "genre_Sphere8";   break;
                case Consts.ATTR_INDEX_L:       iconResourceName = "genre_Sphere16";  break;
                case Consts.ATTR_NONE:      iconResourceName = "no_attribute";    break;
                default:                                iconResourceName = "genre_Sphere3";   break;
            }
            exSprite spr = m_changeAttrIconTrans.GetComponent<exSprite>();
            Utils.ReplaceSpriteByName(spr, iconResourceName, false, true);
        }
    }

    #region Speak.

    /// <summary>
    /// 敵のしゃべらせ用メソッド
    /// </summary>
    public void Speak(CardVoiceConsts.Kind kind, bool isAllowDead = false, Int32 index = 0, System.Action onComplete = null) {
        // A dead enemy stays silent unless isAllowDead is set, and onComplete is then not called.
        if (!isAllowDead && IsDead()) {
            return;
        }

        // A CONTINUE request is played as the E_RESURRECTION voice.
        if (kind == CardVoiceConsts.Kind.CONTINUE) {
            kind = CardVoiceConsts.Kind.E_RESURRECTION;
        }

        if (m_voiceController != null) {
            // A non-negative index plays that voice entry and a negative index picks one at
            // random. With no voice controller nothing plays and onComplete is never called.
            if (index >= 0) {
                m_voiceController.Play(kind, SoundManager.VOICE_PRIORITY.ENEMY, index, onComplete);
            } else {
                m_voiceController.PlayRand(kind, SoundManager.VOICE_PRIORITY.ENEMY, onComplete);
            }
        }
    }

    /// <summary>
    /// 敵のしゃべらせ用メソッド ランダム指定
    /// </summary>
    public void SpeakRand(CardVoiceConsts.Kind kind, bool isAllowDead = false, System.Action onComplete = null) {
        // Works like Speak with a negative index, except that CONTINUE is not remapped.
        if (!isAllowDead && IsDead()) {
            return;
        }

        if (m_voiceController != null) {
            m_voiceController.PlayRand(kind, SoundManager.VOICE_PRIORITY.ENEMY, onComplete);
        }
    }

    public void SpeakSkillVoice(CardVoiceConsts.Kind kind, bool isAllowDead = false, Int32 index = 0, System.Action onComplete = null) {
        // The voice plays when the random draw falls below SKILLVOICE_SPEAK_RATIO or when the skip
        // counter has reached 3. Speaking resets the counter to 1 and each skip adds one, so at
        // most two skips can follow a spoken line before the next one is forced. On a skip,
        // onComplete is called directly.
        var rand = UnityEngine.Random.Range(0, kSpecialSkillEffect_M_to_L_BorderValue);
        if (m_skillNonSpeakCounter >= 3
            || rand < SKILLVOICE_SPEAK_RATIO) {

            Speak(kind, isAllowDead, index, onComplete);

            m_skillNonSpeakCounter = 1;
        }
        else {
            ++m_skillNonSpeakCounter;

            if (onComplete != null) {
                onComplete();
            }
        }
    }

    #endregion

    #region DeathWarrant
    /// <summary>
    /// デスワラントのターンを減らした時の演出を行う
    /// onComplete:デスワラントの動作が完了した時のコールバック
    /// </summary>
    public void CountDownDeathWarrant(Buff buff, System.Action onComplete) {
        // Runs the countdown as a coroutine; onComplete fires when the whole sequence has ended.
        StartCoroutine(InvokeDeathWarrantCountDownEffect(buff, onComplete));
    }

    IEnumerator InvokeDeathWarrantCountDownEffect(Buff buff, System.Action onComplete) {
        //targetCardを成る物に設定
        GameObject targetCard = null;
        // Below L the normal card is tinted and at exactly L the legend card; any higher rarity
        // leaves targetCard null, so there is no tint.
        if (param.rarity < (int)Consts.RARITY.L) {
            targetCard = EnemyCard;
        } else if (param.rarity == (int)Consts.RARITY.L) {
            targetCard = LegendEnemyCard;
        }

        //絶対防御とフュリアスモードと非属性は色替えしない
        if (targetCard != null && !IsAbsoluteDefense() && !IsAngryMode() && param.attr != Consts.ATTR_NONE) {
            // The shader is reset to the standard card shader, and the color then dims from white
            // to 60% grey over TIME_DEATHWARRANT_COUNTING_COLOR_TO.
            targetCard.renderer.material.shader = Shader.Find("Custom/CardChara");
            targetCard.renderer.material.color = Color.white;
            iTween.ColorTo(targetCard, iTween.Hash(
                                        "color", new Color(0.6f, 0.6f, 0.6f),
                                        "namedcolorvalue", "_Color",
                                        "time", TIME_DEATHWARRANT_COUNTING_COLOR_TO,
                                        "includechildren", false,
                                        "absoluteapply", true));
        }

        // The hit effect is parented to the enemy at a fixed offset, and the end of this coroutine
        // destroys it.
        var ef = (Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_dmg_DeathWarrant_don_E"))) as GameObject;
        ef.transform.parent = transform;
        ef.transform.localPosition = new Vector3(0.85f, 1.2f, 0);
        ef.transform.localScale = Vector3.one;
        ef.transform.rotation = transform.rotation;

        // The turn text is shown one lower, so turn 3 reads 2, and it pulses to three times its
        // size. Its completion calls OnCompDeathWarrantCount with this buff to scale it back.
        if (buff.turnFontText != null) {
            //TextMeshの文字も変更
            //1秒前のターン数なのでカウントダウン時は-1して表示
            buff.turnFontText.text = (buff.turn - 1).ToString();
            buff.turnFontText.Commit();

            //TextMeshの文字を拡大させる
            iTween.ScaleTo(buff.turnFontText.gameObject, iTween.Hash(
                                                                "loopType", "pingPong",
                                                                "x", 3f,
                                                                "y", 3f,
                                                                "time", TIME_DEATHWARRANT_COUNT_DOWN,
                                                                "islocal", true,
                                                                "easetype", iTween.EaseType.easeOutQuad,
                                                                "oncomplete", "OnCompDeathWarrantCount",
                                                                "oncompletetarget", gameObject,
                                                                "oncompleteparams", buff,
                                                                "absoluteapply", true,
                                                                "absolutecomplete", true));

        }

        BattleSkillManager btlSklMgr = EL_Singleton<BattleSkillManager>.GetInstance();
        if (btlSklMgr != null) {
            // If the loop effect is not in the loaded bundle list, the list is cleared and rebuilt
            // from the Death Warrant bundle and searched again; if it is still missing, nothing is
            // spawned.
            GameObject bundleEff = btlSklMgr.SearchBundleResource("EF_DeathWarrant_3D_Enemy_Loop");
            if (bundleEff == null) {
                btlSklMgr.ClearBundleResourceList();
                btlSklMgr.MakeBundleResourceList("EF_DeathWarrant_zqa5yalkgh", false);
                bundleEff = btlSklMgr.SearchBundleResource("EF_DeathWarrant_3D_Enemy_Loop");
            }
            if (bundleEff != null) {
                GameObject loopEffObj = Instantiate(bundleEff) as GameObject;
                // The effect's notifications are routed to the battle skill manager's object.
                EventNotify notify = loopEffObj.GetComponent<EventNotify>();
                if (notify != null) {
                    notify.AttachNotifyObject(EL_Singleton<BattleSkillManager>.GetInstance().gameObject, false);
                }

                loopEffObj.transform.parent = transform;
                loopEffObj.transform.localPosition = Vector3.zero;
                loopEffObj.transform.localScale = Vector3.one;
                loopEffObj.SetActive(true);
            }
        }

        // The first wait spans the dim phase. The undim back to white then uses the same
        // conditions, checked again at this moment.
        yield return new WaitForSeconds(TIME_DEATHWARRANT_COUNTING_COLOR_TO);

        if (targetCard != null && !IsAbsoluteDefense() && !IsAngryMode() && param.attr != Consts.ATTR_NONE) {
            iTween.ColorTo(targetCard, iTween.Hash(
                                        "color", new Color(1f, 1f, 1f),
                                        "namedcolorvalue", "_Color",
                                        "time", TIME_DEATHWARRANT_COUNTING_COLOR_FROM,
                                        "includechildren", false,
                                        "absoluteapply", true));
        }

        // This wait covers the pulse, the shrink-back and the margin, minus the time already
        // waited. The whole sequence therefore lasts COUNT_DOWN + COMP_COUNT + MERGIN seconds
        // before the effect is destroyed and onComplete runs.
        var waitTime = (TIME_DEATHWARRANT_COUNT_DOWN + TIME_DEATHWARRANT_COMP_COUNT + TIME_DEATHWARRANT_MERGIN)
                        - TIME_DEATHWARRANT_COUNTING_COLOR_TO;
        yield return new WaitForSeconds(waitTime);

        Destroy(ef);

        if (onComplete != null) {
            onComplete();
        }
    }

    /// <summary>
    /// Scales the turn text back to 1 over TIME_DEATHWARRANT_COMP_COUNT; it requires turnFontText
    /// to still be set when the pulse completes.
    /// </summary>
    void OnCompDeathWarrantCount(Buff buff) {
        //元のサイズに戻す
        iTween.ScaleTo(buff.turnFontText.gameObject, iTween.Hash(
                                                            "x", 1f, "y", 1f,
                                                            "time", TIME_DEATHWARRANT_COMP_COUNT,
                                                            "islocal", true,
                                                            "easetype", iTween.EaseType.easeInQuad,
                                                            "absoluteapply", true));

    }

    /// <summary>
    /// デスワラントの処刑の演出を行う
    /// </summary>
    public void ExecDeathWarrant(System.Action onComplete) {
        // Starts the execution coroutine; onComplete fires after HP has been set to 0.
        StartCoroutine(InvokeDeathWarrant(onComplete));
    }

    IEnumerator InvokeDeathWarrant(System.Action onComplete) {
        // While the AI still has an unfinished after-death action, the card is neither dimmed nor
        // shrunk, so the enemy stays visible for that action.
        bool isExistDeathAfterAction = false;
        if (ai != null) {
            if (ai.HasDeathAfterAI() && !ai.IsFinishedDeathAfterAction()) {
                isExistDeathAfterAction = true;
            }
        }

        if (!isExistDeathAfterAction) {
            ChangeDeathWarrantExcecColor();
        }

        BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
        if (battleSkillMgr != null) {
            // The bundle list is always cleared and rebuilt here. The camera effect follows the
            // battle camera, and the enemy effect follows this enemy. The EnemyALL effect stays
            // unparented and reports to the battle skill manager. Any effect that fails to load is
            // skipped.
            battleSkillMgr.ClearBundleResourceList();
            battleSkillMgr.MakeBundleResourceList("EF_DeathWarrant_zqa5yalkgh", false);

            GameObject camEffObj = battleSkillMgr.SearchAndInstantiate("EF_DeathWarrant_3D_Cam_Out");
            if (camEffObj != null) {
                camEffObj.transform.parent =
                    EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
                camEffObj.transform.localPosition = Vector3.zero;
                camEffObj.transform.localScale = Vector3.one;
                camEffObj.SetActive(true);
            }

            GameObject effObjOnEnemy = battleSkillMgr.SearchAndInstantiate("EF_DeathWarrant_3D_Enemy_Out");
            if (effObjOnEnemy != null) {
                effObjOnEnemy.transform.parent = transform;
                effObjOnEnemy.transform.localPosition = Vector3.zero;
                effObjOnEnemy.transform.localScale = Vector3.one;
                effObjOnEnemy.SetActive(true);
            }

            GameObject enemyAllObj = battleSkillMgr.SearchAndInstantiate("EF_DeathWarrant_3D_EnemyALL_Out");
            if (enemyAllObj != null) {
                enemyAllObj.SetActive(true);

                Utils.AttachNotifyObject(enemyAllObj,
                         EL_Singleton<BattleSkillManager>.GetInstance().gameObject, false);
            }
        }
        // After the dim phase the enemy is shrunk to zero scale, unless an after-death action is
        // pending, and any attribute icon is removed.
        yield return new WaitForSeconds(TIME_DEATHWARRANT_EXECUTE_COLOR_TO);

        if (!isExistDeathAfterAction) {
            transform.localScale = Vector3.zero;
        }

        //属性アイコンが出ていれば消す
        if (m_changeAttrIconTrans != null) {
            Destroy(m_changeAttrIconTrans.gameObject);
            m_changeAttrIconTrans = null;
        }

        // Waits out the rest of the execution effect, so HP reaches 0
        // TIME_DEATHWARRANT_EXECUTE_EFFECT seconds after the start.
        var waitTime = TIME_DEATHWARRANT_EXECUTE_EFFECT - TIME_DEATHWARRANT_EXECUTE_COLOR_TO;
        yield return new WaitForSeconds(waitTime);

        param.currentHp = 0;

        // The death-warrant flag is set together with HP 0.
        m_isDeadByDeathWarrant = true;

        //デスワラント系はホストから速度に関わらず一律の時間差で来る
        //そのため、多少挙動を待っておかないと次の敵の演出がおかしくなる
        yield return null;
        // One frame plus half a second pass before onComplete.
        yield return new WaitForSeconds(0.5f);

        if (onComplete != null) {
            onComplete();
        }
    }

    void ChangeDeathWarrantExcecColor() {
        // Uses the same rarity rule as the countdown. This dim also lowers alpha to 0.5 and is
        // applied even under absolute defense, in angry mode or for non-attribute enemies.
        GameObject targetCard = null;
        if (param.rarity < (int)Consts.RARITY.L) {
            targetCard = EnemyCard;
        } else if (param.rarity == (int)Consts.RARITY.L) {
            targetCard = LegendEnemyCard;
        }

        if (targetCard != null) {
            iTween.ColorTo(targetCard, iTween.Hash(
                                        "color", new Color(0.6f, 0.6f, 0.6f, 0.5f),
                                        "namedcolorvalue", "_Color",
                                        "time", TIME_DEATHWARRANT_EXECUTE_COLOR_TO,
                                        "includechildren", false,
                                        "absoluteapply", true));
        }
    }
    #endregion

    /// <summary>
    /// 指定属性にタイムボムがついていないかどうかを見る
    /// </summary>
    public bool IsValidTimeBom(int attrBit) {

        // 死亡していたらfalse
        if (IsDead() == true) {
            return false;
        }

        // attrBit holds one bit per attribute index. An enemy with an attribute needs bit 1 <<
        // param.attr set, so attr 2 needs value 4, while a non-attribute enemy accepts any mask.
        if (param == null) {
            return false;
        }

        // 無属性以外で適用
        if (param.attr != Consts.ATTR_NONE) {
            // 攻撃属性で判定
            if ((attrBit & (1 << param.attr)) == 0) {
                return false;
            }
        }

        // A new time bomb is allowed only while fewer than five are attached; at five or more the
        // check fails.
        var tbuffs = GetBuffs(BuffType.TimeBom);

        // タイムボム上限はいっぱいじゃないか？
        if(tbuffs.Count >= 5) {
            return false;
        }

        return true;
    }

}
