using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// レイドバトルの3Dキャラクター(ボス)の基底
/// モデル・アニメーション・ロケーター・エフェクトを扱う
/// </summary>
public class RaidBaseCharacter : MonoBehaviour
{
    /// <summary>
    /// The default clip name is this prefix plus the AnimationType name. For example, Death becomes
    /// "DFAnim_Death".
    /// </summary>
    public const string ANIMATION_NAME_PREFIX = "DFAnim_";
    public const float DEFAULT_BLEND_TIME = 0.3f;

    public const string LOCATOR_STATUS = "locator_status";
    public const string LOCATOR_DAMAGE = "locator_damage";
    public const string LOCATOR_SKILL = "locator_skill";
    public const string LOCATOR_SYSTEM_EFFECT = "locator_system_effect";
    /// <summary>
    /// An index is appended to this prefix. Index 2 looks up the node "locator_qte_target_2".
    /// </summary>
    public const string LOCATOR_QTE_TARGET_PREFIX = "locator_qte_target_";

    /// <summary>
    /// This is the first '-'-separated field of a unique-effect script. A script that starts with
    /// any other field is ignored.
    /// </summary>
    private const string UNIQUE_EFFECT_COMMAND = "UEFF";
    private const string CIRCLE_SHADOW_PATH = "Prefabs/Battle/RaidBattle/eff_enemy_shadow";

    // 死亡モーション(DeathLoopなし)の終了とみなす再生率
    protected const float REDUCE_SPEED_RATE_H = 0.9f;
    protected static readonly Vector3 INITIAL_POSITION = Vector3.zero;

#region Enum

    /// <summary>アニメーションの種類(クリップ名は ANIMATION_NAME_PREFIX + 種類名)</summary>
    public enum AnimationType
    {
        Idle = 0,
        Attack,
        AttackAll,
        Skill,
        MultiAttack,
        Damage,
        Death,
        DeathLoop,
        Appear,
        Angry,
        StunIn,
        StunLoop,
        StunOut,
        Resurrection,
        Repop,
    }

    /// <summary>スキルの種類(EnemySkillData.Type の値)</summary>
    public enum SkillKind
    {
        // 待機モーション変更(スキル表にない値)
        CHANGE_STANDBY = -1,
        MULTIATTCK = (int)EnemySkillData.Type.MultipleAttack,
    }

#endregion

    /// <summary>ループ再生中のユニークエフェクト</summary>
    private class LoopEffectData
    {
        public string effectName;
        public string scriptText;
        public GameObject effectObject;
    }

    protected GameObject m_model = null;
    protected Animation m_animation = null;
    protected int m_attr = 0;
    protected Dictionary<string, GameObject> m_baseEffectList = new Dictionary<string, GameObject>();
    protected bool m_isNotShowStunEffect = false;
    protected Transform m_locatorStatus = null;
    protected string m_nowAnimationName = string.Empty;
    protected GameObject m_shadowObj = null;
    protected SkinnedMeshRenderer[] m_skinMeshRendererList = null;

    private CameraController m_cameraController = null;
    private Texture2D[] m_modelTexList = null;
    private string m_backupModelTextureName = string.Empty;
    private string m_idleAnimationName = string.Empty;
    private float m_deltaTimeRate = 1.0f;
    private Transform m_locatorDamage = null;
    private Transform m_locatorSkill = null;
    private Transform m_locatorSystemEffect = null;
    /// <summary>
    /// Maps a node name to the first Transform found with that name. A later node with the same
    /// name cannot be reached by name.
    /// </summary>
    private Dictionary<string, Transform> m_transformCache = new Dictionary<string, Transform>();
    private Dictionary<AnimationType, string> m_exAnimNameList = new Dictionary<AnimationType, string>();
    /// <summary>
    /// Maps a quiz type to a locator name. GetDamagePoint uses it while that quiz type is current.
    /// </summary>
    private Dictionary<int, string> m_damageLocatorSpecificQuiz = new Dictionary<int, string>();
    private List<LoopEffectData> m_loopEffectList = new List<LoopEffectData>();
    /// <summary>
    /// Names are kept in activation order, each only once. They are written out by
    /// MakeActiveObjectNameForSave.
    /// </summary>
    private List<string> m_activeObjectNameList = new List<string>();

    public string NowIdleAnimationName
    {
        get { return GetAnimationName(AnimationType.Idle); }
    }

    public string BackupModelTextureName
    {
        get { return m_backupModelTextureName; }
    }

    /// <summary>再生中のアニメーションの再生率(0～1)</summary>
    public float NormalizedNowAnimationLength
    {
        get
        {
            // Returns 1, read as finished, when there is no model or nothing has been played yet.
            // Callers waiting for the end therefore never stall.
            if (m_animation == null || string.IsNullOrEmpty(m_nowAnimationName))
            {
                return 1.0f;
            }
            return m_animation[m_nowAnimationName].normalizedTime;
        }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
        for (int i = 0; i < m_loopEffectList.Count; ++i)
        {
            if (m_loopEffectList[i].effectObject != null)
            {
                Destroy(m_loopEffectList[i].effectObject);
            }
        }
        m_loopEffectList.Clear();
        m_transformCache.Clear();
    }

    protected virtual void LateUpdate()
    {
        DecidePosition();
        DecidePosture();
    }

    /// <summary>モデルとアニメーションの初期化</summary>
    public void Initialize(Transform parentTrans, GameObject modelMesh, GameObject animMesh, Texture2D[] texList, int attr, CameraController cameraController)
    {
        // Attribute, camera and textures are stored even when modelMesh is null. In that case no
        // Animation, caches or shadow exist, and the animation and locator methods return early or
        // fall back.
        m_attr = attr;
        m_cameraController = cameraController;
        m_modelTexList = texList;

        SetupFirstTransform(parentTrans);

        m_model = modelMesh;
        if (m_model == null)
        {
            return;
        }
        m_model.transform.parent = this.transform;
        Utils.InitTransform(m_model.transform);

        // アニメーションはモデルに移して再生する
        m_animation = m_model.GetComponent<Animation>();
        if (m_animation == null)
        {
            m_animation = m_model.AddComponent<Animation>();
        }
        if (animMesh != null)
        {
            // Clips are copied onto the model's Animation under their state names. animMesh is
            // destroyed afterwards, so the caller must not use it again.
            Animation srcAnimation = animMesh.GetComponent<Animation>();
            if (srcAnimation != null)
            {
                foreach (AnimationState state in srcAnimation)
                {
                    m_animation.AddClip(state.clip, state.name);
                }
            }
            Destroy(animMesh);
        }

        // Inactive renderers are included so that texture swaps also reach parts hidden at this
        // point.
        m_skinMeshRendererList = m_model.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        // This must run before PlayAnimation and any locator lookup. It also fills
        // m_baseEffectList, which EventFuncUniqueEffect reads.
        CacheTransformNode();

        if (m_modelTexList != null && m_modelTexList.Length > 0 && m_modelTexList[0] != null)
        {
            m_backupModelTextureName = m_modelTexList[0].name;
        }

        CreateCircleShadow();

        // Resolved through GetAnimationName, so an idle override set earlier is honoured.
        PlayAnimation(AnimationType.Idle);
    }

    /// <summary>モデル以下のノードを名前で保持する(非表示のノードは生成元のエフェクト)</summary>
    private void CacheTransformNode()
    {
        m_transformCache.Clear();
        m_baseEffectList.Clear();

        Transform[] nodes = m_model.GetComponentsInChildren<Transform>(true);
        foreach (Transform node in nodes)
        {
            if (node == m_model.transform)
            {
                continue;
            }
            // When names repeat, the first node found is kept.
            if (!m_transformCache.ContainsKey(node.name))
            {
                m_transformCache.Add(node.name, node);
            }
            // Only nodes that are inactive themselves (activeSelf) become effect sources. An
            // active node under an inactive parent does not.
            if (!node.gameObject.activeSelf && !m_baseEffectList.ContainsKey(node.name))
            {
                m_baseEffectList.Add(node.name, node.gameObject);
            }

            switch (node.name)
            {
                case LOCATOR_STATUS:
                    m_locatorStatus = node;
                    break;
                case LOCATOR_DAMAGE:
                    m_locatorDamage = node;
                    break;
                case LOCATOR_SKILL:
                    m_locatorSkill = node;
                    break;
                case LOCATOR_SYSTEM_EFFECT:
                    m_locatorSystemEffect = node;
                    break;
            }

            // Called for every node except the model root, after the built-in locators have been
            // assigned.
            OnReceiveCachedTransformNode(node);
        }
    }

    /// <summary>localPositionを初期化する</summary>
    protected virtual void SetupFirstTransform(Transform parentTrans)
    {
        transform.parent = parentTrans;
        transform.localPosition = INITIAL_POSITION;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>ノードをキャッシュしたときの通知</summary>
    protected virtual void OnReceiveCachedTransformNode(Transform targetTrans)
    {
    }

    /// <summary>足元の丸影を作る</summary>
    protected virtual void CreateCircleShadow()
    {
        // Keeps a single shadow even when called again.
        if (m_shadowObj != null)
        {
            return;
        }
        // A missing prefab leaves no shadow. GetRaidShadowTrans then returns this transform.
        UnityEngine.Object shadow = Resources.Load(CIRCLE_SHADOW_PATH);
        if (shadow == null)
        {
            return;
        }
        m_shadowObj = (GameObject)Instantiate(shadow);
        m_shadowObj.transform.parent = this.transform;
        Utils.InitTransform(m_shadowObj.transform);
    }

    /// <summary>毎フレームの位置の決定</summary>
    protected virtual void DecidePosition()
    {
    }

    /// <summary>毎フレームの姿勢の決定</summary>
    protected virtual void DecidePosture()
    {
    }

    /// <summary>属性変更</summary>
    public virtual void ChangeAttr(int _attr)
    {
        m_attr = _attr;
    }

    public void DeleteThis()
    {
        if (m_model != null)
        {
            Destroy(m_model);
            m_model = null;
        }
        Destroy(gameObject);
    }

#region Locator

    public Transform SearchTransformByName(string targetName)
    {
        Transform trans = null;
        if (string.IsNullOrEmpty(targetName))
        {
            return null;
        }
        // Unknown names return null.
        m_transformCache.TryGetValue(targetName, out trans);
        return trans;
    }

    public SkinnedMeshRenderer SearchSkinnedMeshRenderer(string targetName)
    {
        if (m_skinMeshRendererList == null)
        {
            return null;
        }
        foreach (SkinnedMeshRenderer renderer in m_skinMeshRendererList)
        {
            if (renderer.name == targetName)
            {
                return renderer;
            }
        }
        return null;
    }

    /// <summary>ダメージエフェクトの位置(特定のクイズは登録されたロケーター)</summary>
    public Transform GetDamagePoint()
    {
        // Priority is the locator registered for the current quiz type, then locator_damage, then
        // this transform. A registered name that is missing from the model falls through to the
        // next option.
        string locatorName = null;
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
        if (quizManager != null && m_damageLocatorSpecificQuiz.TryGetValue(quizManager.GetCurrentQuizType(), out locatorName))
        {
            Transform specific = SearchTransformByName(locatorName);
            if (specific != null)
            {
                return specific;
            }
        }
        return m_locatorDamage != null ? m_locatorDamage : this.transform;
    }

    public Transform GetRaidSkillTrans()
    {
        return m_locatorSkill != null ? m_locatorSkill : this.transform;
    }

    public Transform GetSystemEffectTrans()
    {
        // Unlike the other getters, this returns null when the model has no locator_system_effect.
        return m_locatorSystemEffect;
    }

    public Transform GetRaidShadowTrans()
    {
        return m_shadowObj != null ? m_shadowObj.transform : this.transform;
    }

    /// <summary>QTEの攻撃目標のロケーター</summary>
    public Transform GetQTETargetLocatorPosition(int index)
    {
        Transform trans = SearchTransformByName(LOCATOR_QTE_TARGET_PREFIX + index);
        return trans != null ? trans : GetDamagePoint();
    }

    public void SetDamageBallTargetPositionSpecificQuizType(int quizType, string locatorName)
    {
        // Replaces any earlier name for the same quiz type.
        m_damageLocatorSpecificQuiz[quizType] = locatorName;
    }

    public void ResetDamageBallTargetPositionSpecificQuizType()
    {
        m_damageLocatorSpecificQuiz.Clear();
    }

    public Dictionary<int, string> MakeReconnectDataDamageBallTargetPositionSpecificQuizType()
    {
        // Returns a copy, so later registrations do not change data already handed out for
        // reconnect.
        return new Dictionary<int, string>(m_damageLocatorSpecificQuiz);
    }

#endregion

#region Animation

    public string GetAnimationName(AnimationType type)
    {
        // Lookup order is the idle override, then a registered external clip name, then the prefix
        // plus the enum name.
        if (type == AnimationType.Idle && !string.IsNullOrEmpty(m_idleAnimationName))
        {
            return m_idleAnimationName;
        }
        string exAnimName = null;
        if (m_exAnimNameList.TryGetValue(type, out exAnimName))
        {
            return exAnimName;
        }
        return ANIMATION_NAME_PREFIX + type.ToString();
    }

    public bool HasAnimation(AnimationType type)
    {
        return HasAnimation(GetAnimationName(type));
    }

    public bool HasAnimation(string animName)
    {
        if (m_animation == null || string.IsNullOrEmpty(animName))
        {
            return false;
        }
        foreach (AnimationState state in m_animation)
        {
            if (state.name == animName)
            {
                return true;
            }
        }
        return false;
    }

    public void PlayAnimation(AnimationType type)
    {
        PlayAnimation(GetAnimationName(type));
    }

    public void PlayAnimation(string animName)
    {
        if (m_animation == null || string.IsNullOrEmpty(animName))
        {
            return;
        }
        // Unknown clip names are ignored and leave m_nowAnimationName unchanged.
        AnimationState playState = m_animation[animName];
        if (playState == null)
        {
            return;
        }
        m_animation.Play(animName);
        // Speed is set after Play so that the current rate applies to this state.
        playState.speed = m_deltaTimeRate;
        m_nowAnimationName = animName;
    }

    public void CrossFade(AnimationType type, float fadeTime)
    {
        CrossFade(GetAnimationName(type), fadeTime);
    }

    public void CrossFade(string animName, float fadeTime)
    {
        if (m_animation == null || string.IsNullOrEmpty(animName))
        {
            return;
        }
        AnimationState fadeState = m_animation[animName];
        if (fadeState == null)
        {
            return;
        }
        m_animation.CrossFade(animName, fadeTime);
        fadeState.speed = m_deltaTimeRate;
        m_nowAnimationName = animName;
    }

    public bool IsPlaying()
    {
        return m_animation != null && m_animation.isPlaying;
    }

    public bool IsPlaying(AnimationType type)
    {
        return IsPlayingAnimation(GetAnimationName(type));
    }

    public bool IsPlayingAnimation(string animName)
    {
        return m_animation != null && m_animation.IsPlaying(animName);
    }

    /// <summary>ダメージモーションに切り替えてよいか(待機中・ダメージ中・停止中のみ)</summary>
    public bool CanDamageAnimationByCurrentAnimationName()
    {
        // When nothing is playing, any motion may switch to damage.
        if (!IsPlaying())
        {
            return true;
        }
        return m_nowAnimationName == GetAnimationName(AnimationType.Idle) ||
               m_nowAnimationName == GetAnimationName(AnimationType.Damage);
    }

    /// <summary>ダメージモーションの更新 終わったら待機に戻してtrue</summary>
    public bool UpdateDamage()
    {
        // Returns false while the damage clip plays. Once it stops, the motion returns to idle
        // only if damage was the last clip started. It also returns true when another clip is
        // current.
        if (IsPlaying(AnimationType.Damage))
        {
            return false;
        }
        if (m_nowAnimationName == GetAnimationName(AnimationType.Damage))
        {
            CrossFade(AnimationType.Idle, DEFAULT_BLEND_TIME);
        }
        return true;
    }

    /// <summary>経過時間レート(アニメーション速度)を設定する</summary>
    public void SetupDeltaTimeRate(float rate)
    {
        // The rate is stored so that clips started later by PlayAnimation or CrossFade get the
        // same speed.
        m_deltaTimeRate = rate;
        if (m_animation == null)
        {
            return;
        }
        foreach (AnimationState state in m_animation)
        {
            state.speed = rate;
        }
    }

    protected void SetIdleAnimationName(string animName)
    {
        m_idleAnimationName = animName;
    }

    protected virtual void ResetIdleAnimationName()
    {
        m_idleAnimationName = string.Empty;
    }

    public void PlayCameraAnimation(string motionName, bool isImmediate, CameraAnimationCtrl.BlendType blendType, float easeTime)
    {
        if (m_cameraController == null)
        {
            return;
        }
        m_cameraController.Play(motionName, isImmediate, blendType, easeTime, null);
    }

    //外部から特定のモーションにクリップ名を登録。
    protected void RegisterExternalAnimationName(AnimationType targetType, string exAnimName)
    {
        // Overwrites an earlier entry for the same type. It takes precedence over the default name
        // but not over an idle override.
        m_exAnimNameList[targetType] = exAnimName;
    }

    // データ保存のために、アニメーション名リストの作成
    public string MakeExternalAnimationNameList()
    {
        // Format is "type,clipIndex" joined by '|'. For example, Skill on clip 5 and Death on clip
        // 2 give "3,5|6,2". Indexes follow the Animation's clip order, so restoring needs the same
        // clips in the same order. Names with no clip are skipped.
        if (m_exAnimNameList.Count <= 0) return string.Empty;

        List<string> exAnimList = new List<string>();
        foreach (AnimationType key in m_exAnimNameList.Keys)
        {
            int animIndex = SearchAnimationIndexByName(m_exAnimNameList[key]);
            if (animIndex >= 0)
            {
                exAnimList.Add(string.Format("{0},{1}", (int)key, animIndex));
            }
        }
        return string.Join("|", exAnimList.ToArray());
    }

    // 保存されていたアニメーションリストの適用
    public void ApplyExternalAnimationNameList(string exAnimNameList)
    {
        // int.Parse throws on a non-numeric field. Entries with fewer than two fields, and indexes
        // past the last clip, are skipped.
        if (string.IsNullOrEmpty(exAnimNameList)) return;

        foreach (string str in exAnimNameList.Split('|'))
        {
            string[] splitStr = str.Split(',');
            if (splitStr.Length >= 2)
            {
                AnimationType type = (AnimationType)int.Parse(splitStr[0]);
                string animName = SearchAnimationNameByIndex(int.Parse(splitStr[1]));
                if (!string.IsNullOrEmpty(animName))
                {
                    RegisterExternalAnimationName(type, animName);
                }
            }
        }
    }

    private int SearchAnimationIndexByName(string targetName)
    {
        if (m_animation == null) return -1;

        int num = 0;
        foreach (AnimationState state in m_animation)
        {
            if (state.name == targetName)
            {
                return num;
            }
            num++;
        }
        return -1;
    }

    private string SearchAnimationNameByIndex(int targetIndex)
    {
        if (m_animation == null) return string.Empty;

        int num = 0;
        foreach (AnimationState state in m_animation)
        {
            if (num == targetIndex)
            {
                return state.name;
            }
            num++;
        }
        return string.Empty;
    }

#endregion

#region ModelTexture / ActiveObject

    /// <summary>モデルのテクスチャを名前で切り替える</summary>
    public void ChangeModelTextureByName(string texName)
    {
        if (m_modelTexList == null || m_skinMeshRendererList == null)
        {
            return;
        }
        // The first texture with a matching name wins. An unknown name changes nothing, including
        // the backup name.
        foreach (Texture2D tex in m_modelTexList)
        {
            if (tex == null || tex.name != texName)
            {
                continue;
            }
            foreach (SkinnedMeshRenderer renderer in m_skinMeshRendererList)
            {
                // Renderer.material gives each renderer its own material instance, so materials
                // shared elsewhere are not changed.
                renderer.material.mainTexture = tex;
            }
            m_backupModelTextureName = texName;
            return;
        }
    }

    /// <summary>モデル以下のオブジェクトを名前(カンマ区切り)でアクティブにする</summary>
    public void ActivateObjects(string objectNameList)
    {
        if (string.IsNullOrEmpty(objectNameList))
        {
            return;
        }
        // Names that are not found are skipped and not recorded.
        foreach (string objectName in objectNameList.Split(','))
        {
            Transform trans = SearchTransformByName(objectName);
            if (trans == null)
            {
                continue;
            }
            trans.gameObject.SetActive(true);
            if (!m_activeObjectNameList.Contains(objectName))
            {
                m_activeObjectNameList.Add(objectName);
            }
        }
    }

    public string MakeActiveObjectNameForSave()
    {
        // Uses the same comma format ActivateObjects accepts, so the string can be passed back to
        // restore the state.
        return string.Join(",", m_activeObjectNameList.ToArray());
    }

#endregion

#region UniqueEffect

    /// <summary>
    /// ユニークエフェクトの生成
    /// "UEFF-エフェクト名-ロケーター名-追従-ループ-0-外部から消すまでループ"
    /// </summary>
    protected void EventFuncUniqueEffect(string scriptText)
    {
        // Fields are 0 command, 1 effect name, 2 locator, 3 follow, 4 loop, 6 loop until deleted.
        // "1" means on; any other value means off.
        string[] param = scriptText.Split('-');
        if (param.Length < 7 || param[0] != UNIQUE_EFFECT_COMMAND)
        {
            return;
        }
        string effectName = param[1];
        // An unknown locator falls back to this transform.
        Transform locator = SearchTransformByName(param[2]);
        bool isLink = param[3] == "1";
        bool isLoop = param[4] == "1";
        bool isLoopExternally = param[6] == "1";

        GameObject prefab = null;
        // Inactive nodes in the model take priority over same-named assets in GameManager's extra
        // asset list.
        if (!m_baseEffectList.TryGetValue(effectName, out prefab))
        {
            ResourceHolder resource = null;
            Dictionary<string, ResourceHolder> extraAssetDict = EL_Singleton<GameManager>.GetInstance().ResourceHolderExtraAssetDict;
            if (extraAssetDict != null && extraAssetDict.TryGetValue(effectName, out resource) && resource != null)
            {
                prefab = resource.Resource as GameObject;
            }
        }
        if (prefab == null)
        {
            return;
        }

        GameObject effect = (GameObject)Instantiate(prefab);
        // The source may be an inactive node, and the clone keeps that state.
        effect.SetActive(true);
        Transform effTrans = effect.transform;
        Transform baseTrans = locator != null ? locator : this.transform;
        // Linked effects follow the locator. Others are placed at its pose once and then move only
        // with this object.
        if (isLink)
        {
            effTrans.parent = baseTrans;
            Utils.InitTransform(effTrans);
        }
        else
        {
            effTrans.parent = this.transform;
            effTrans.position = baseTrans.position;
            effTrans.rotation = baseTrans.rotation;
        }

        // Only looping effects are tracked here for deletion and saving.
        if (isLoop || isLoopExternally)
        {
            LoopEffectData data = new LoopEffectData();
            data.effectName = effectName;
            // The whole script is kept so that RestoreLoopEffect can recreate the effect.
            data.scriptText = scriptText;
            data.effectObject = effect;
            m_loopEffectList.Add(data);
        }
    }

    public GameObject SearchLoopEffect(string effectName, bool isPartialMatch)
    {
        foreach (LoopEffectData data in m_loopEffectList)
        {
            if (IsMatchEffectName(data.effectName, effectName, isPartialMatch))
            {
                return data.effectObject;
            }
        }
        return null;
    }

    /// <summary>ループエフェクトを消す(isDeleteAll=falseなら最初の1つ)</summary>
    protected void DeleteLoopEffect(string effectName, bool isPartialMatch, bool isDeleteAll = true)
    {
        for (int i = 0; i < m_loopEffectList.Count; ++i)
        {
            LoopEffectData data = m_loopEffectList[i];
            if (!IsMatchEffectName(data.effectName, effectName, isPartialMatch))
            {
                continue;
            }
            if (data.effectObject != null)
            {
                Destroy(data.effectObject);
            }
            // Steps back after RemoveAt so the element shifted into slot i is checked too.
            m_loopEffectList.RemoveAt(i);
            --i;
            if (!isDeleteAll)
            {
                return;
            }
        }
    }

    private bool IsMatchEffectName(string effectName, string targetName, bool isPartialMatch)
    {
        // A partial match is a substring test on the stored name.
        return isPartialMatch ? effectName.Contains(targetName) : effectName == targetName;
    }

    public string MakeLoopEffectNameForSave()
    {
        List<string> scriptList = new List<string>();
        foreach (LoopEffectData data in m_loopEffectList)
        {
            scriptList.Add(data.scriptText);
        }
        // Scripts are joined by '|' and use '-' internally, so they split back cleanly unless a
        // name contains '|'.
        return string.Join("|", scriptList.ToArray());
    }

    public void RestoreLoopEffect(string loopEffectNameList)
    {
        if (string.IsNullOrEmpty(loopEffectNameList))
        {
            return;
        }
        foreach (string scriptText in loopEffectNameList.Split('|'))
        {
            // Each script goes through EventFuncUniqueEffect again and is appended to the loop
            // list. Restoring onto a list that already holds them gives duplicates.
            EventFuncUniqueEffect(scriptText);
        }
    }

#endregion
}
