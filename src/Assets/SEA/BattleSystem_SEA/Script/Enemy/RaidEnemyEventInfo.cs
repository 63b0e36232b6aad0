/*
 * Spawns and plays the visual and sound effects tied to one raid enemy's animation events, driven
 * by a RaidAnimEventData asset. Initialize stores the enemy and the data, picks a renderer,
 * resolves every locator name in the data to a child Transform, and then spawns the effects that
 * always exist and the ones chosen by attribute. The order matters because both spawn steps index
 * m_locatorList by name. Only the attribute effects are kept in m_effList, so ChangeAttr can
 * destroy and rebuild them while the always-present ones stay. Play and PlayElement
 * (RaidEnemyEvent forwards to them by index) spawn one effect at a cached locator and play its
 * sound.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 個別の敵に紐づく可変長データ
/// 敵Prefabに機能系スクリプトをくっつける形
/// </summary>
public class RaidEnemyEventInfo : MonoBehaviour 
{
    #region 見た目用クラス

    /// <summary>
    /// The object of the first SkinnedMeshRenderer found under this transform in Initialize; it
    /// stays null when there is none.
    /// </summary>
    private GameObject m_renderer;
    #region 共通エフェクトデータ
    /// <summary>
    /// 共通エフェクトデータ(属性にかかわらず生成しておくもの)
    /// </summary>
    public class EffectData
    {
        public GameObject effectPrefab;
        public GameObject locator;
    }
    /// <summary>
    /// 共通エフェクトデータ（属性ごとに変えるもの）
    /// </summary>
    public class ElemEffectData
    {
        public GameObject effectPrefab_Fire;
        public GameObject effectPrefab_Water;
        public GameObject effectPrefab_Thunder;
        public GameObject locator;
    }
    #endregion

    //共通エフェクトリスト
    private List<GameObject> m_effList = new List<GameObject>();
  

    /// <summary>
    /// ロケーターリスト
    /// </summary>
    private Dictionary<string,Transform> m_locatorList = new Dictionary<string,Transform>();
    #endregion

    #region プログラム用クラス
    #region イベントデータ
    /// <summary>
    /// イベントデータ
    /// </summary>
    public class EventInfo
    {
        public GameObject effectPrefab;
        public GameObject locator;
        public int sndID = -1;
    }

    /// <summary>
    /// イベントデータ（属性ごとに変えるもの）
    /// </summary>
    public class ElemEventInfo
    {
        public GameObject effectPrefab_Fire;
        public GameObject effectPrefab_Water;
        public GameObject effectPrefab_Thunder;
        public GameObject locator;
        public int sndID = -1;
    }
    #endregion

    /// <summary>
    /// Queried for its current attribute each time PlayElement runs.
    /// </summary>
    private Enemy m_enemy;

    #endregion

    //Inspector用アニメイベントデータ
    private RaidAnimEventData m_eventData;

    #region モデル情報
    /// <summary>
    /// Null before Initialize or when the model has no skinned mesh.
    /// </summary>
    public GameObject GetRenderer()
    {
        return m_renderer;
    }

    /// <summary>
    /// 単体攻撃の待ち時間(秒)
    /// </summary>
    public float GetSingleAttackWait()
    {
        // With no event data there is nothing to wait for, so callers get zero seconds.
        if (m_eventData == null)
        {
            return 0f;
        }
        // Frame counts are converted at 30 frames per second, e.g. singleAtkFrame 45 gives 45 / 30
        // = 1.5 seconds.
        return m_eventData.commonData.singleAtkFrame / 30f;
    }

    /// <summary>
    /// 全体攻撃の待ち時間(秒)
    /// </summary>
    public float GetAllAttackWait()
    {
        if (m_eventData == null)
        {
            return 0f;
        }
        // Same conversion as the single attack, e.g. 60 frames gives 2 seconds.
        return m_eventData.commonData.allAtkFrame / 30f;
    }

    /// <summary>
    /// 複数回攻撃の待ちフレーム
    /// </summary>
    public List<int> GetMultiAttackWait()
    {
        if (m_eventData == null)
        {
            // Callers must handle null here, unlike the float getters which fall back to 0.
            return null;
        }
        // Returns the list held by the event data itself, in frames and not seconds.
        return m_eventData.commonData.multiAtkFrame;
    }

    #endregion

    #region 初期化
    /// <summary>
    /// 初期化1(レイド)
    /// </summary>
    public void Initialize(Enemy _enemy, int _attr, RaidAnimEventData _evData)
    {
        // The event data must be set before the locator and spawn steps below, which all return
        // early when it is null.
        m_enemy = _enemy;
        m_eventData = _evData;

        //モデルを探す
        SkinnedMeshRenderer[] renderers = transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        // Only the first match is kept, so a model with several skinned meshes reports just one.
        if (renderers != null && renderers.Length > 0)
        {
            m_renderer = renderers[0].gameObject;
        }

        //ロケーターを探す
        SearchLocator();

        //共通エフェクト生成
        CreateCommonEffect();

        //共通属性エフェクト生成
        CreateCommonElemEffect(_attr);
    }



    /// <summary>
    /// ロケータを探して設定する
    /// </summary>
    private void SearchLocator()
    {
        // With no data no locators are cached, and every later step that would need them also
        // returns early.
        if (m_eventData == null)
        {
            return;
        }

        //初期生成系
        foreach (RaidAnimEventData.InitEffectData initEffectData in m_eventData.initEffectList)
        {
            // Several entries may share one locator name; it is resolved only once.
            if (!m_locatorList.ContainsKey(initEffectData.locator))
            {
                // Keyed by locator name so spawn code can look up the parent Transform directly.
                m_locatorList.Add(initEffectData.locator, Utils.TransformFind(transform, initEffectData.locator));
            }
        }

        foreach (RaidAnimEventData.InitElementData initElementData in m_eventData.initElementList)
        {
            if (!m_locatorList.ContainsKey(initElementData.locator))
            {
                m_locatorList.Add(initElementData.locator, Utils.TransformFind(transform, initElementData.locator));
            }
        }

        //イベント系
        foreach (RaidAnimEventData.EffectData effect in m_eventData.effectList)
        {
            // Event-time locators are resolved now as well, so Play and PlayElement do not search
            // the hierarchy during animation.
            if (!m_locatorList.ContainsKey(effect.locator))
            {
                m_locatorList.Add(effect.locator, Utils.TransformFind(transform, effect.locator));
            }
        }

        foreach (RaidAnimEventData.ElementData element in m_eventData.elementList)
        {
            if (!m_locatorList.ContainsKey(element.locator))
            {
                m_locatorList.Add(element.locator, Utils.TransformFind(transform, element.locator));
            }
        }
    }


    /// <summary>
    /// 共通エフェクトの生成
    /// </summary>
    private void CreateCommonEffect()
    {
        if (m_eventData == null)
        {
            return;
        }

        // These effects are not added to m_effList, so ChangeAttr leaves them in place.
        foreach (RaidAnimEventData.InitEffectData effect in m_eventData.initEffectList)
        {
            GameObject efObj = Instantiate(Resources.Load(effect.effectPath)) as GameObject;
            // Parenting first and then resetting the local transform puts the effect exactly on
            // the locator at unit scale.
            efObj.transform.parent = m_locatorList[effect.locator];
            efObj.transform.localPosition = Vector3.zero;
            efObj.transform.localRotation = Quaternion.identity;
            efObj.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// 共通属性エフェクトの生成(引数は属性)
    /// </summary>
    private void CreateCommonElemEffect(int _attr)
    {
        if (m_eventData == null)
        {
            return;
        }

        foreach (RaidAnimEventData.InitElementData element in m_eventData.initElementList)
        {
            string effectPrefabStr = null;
            // Only fire, water and thunder have paths; any other attribute leaves the string null,
            // and that entry is skipped below.
            switch (_attr)
            {
                case (int)Consts.ELEMENT.FIRE:  effectPrefabStr = element.effectPathFire; break;
                case (int)Consts.ELEMENT.WATER: effectPrefabStr = element.effectPathWater; break;
                case (int)Consts.ELEMENT.THUNDER: effectPrefabStr = element.effectPathThunder; break;
            }

            if (string.IsNullOrEmpty(effectPrefabStr))
            {
                continue;
            }

            GameObject efObj = Instantiate(Resources.Load(effectPrefabStr)) as GameObject;
            // Relies on SearchLocator having cached this locator name earlier in Initialize.
            efObj.transform.parent = m_locatorList[element.locator];
            Utils.InitTransform(efObj.transform);
            // Tracked so that DestroyCommonElemEffect can remove exactly the attribute effects.
            m_effList.Add(efObj);

        }
    }

    /// <summary>
    /// 共通属性エフェクトの破棄
    /// </summary>
    private void DestroyCommonElemEffect()
    {
        //属性エフェクト破棄
        for (int i = 0; i < m_effList.Count; i++)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old effects may still
            // be visible during the frame in which the new ones are spawned.
            Destroy(m_effList[i]);
        }
        // Emptying the list keeps the next destroy pass from reaching objects that were already
        // removed.
        m_effList.Clear();
    }
    #endregion

    #region 属性変更
    public void ChangeAttr(int _attr)
    {
        // Without data no attribute effects were ever created, so there is nothing to swap.
        if (m_eventData == null)
        {
            return;
        }
        //一旦破棄して
        DestroyCommonElemEffect();
        //生成しなおす
        CreateCommonElemEffect(_attr);
    }
    #endregion

    #region 演出
    /// <summary>
    /// イベント開始
    /// </summary>
    public void Play(int no)
    {
        if (m_eventData == null)
        {
            return;
        }

        // Indexes past the end are ignored, e.g. no = 3 with three entries simply returns.
        if (m_eventData.effectList.Count <= no)
        {
            return;
        }

        RaidAnimEventData.EffectData effect = m_eventData.effectList[no];

        //エフェクト生成
        if (!string.IsNullOrEmpty(effect.effectPath) && !string.IsNullOrEmpty(effect.locator))
        {
            // These one-off effects are not tracked, so ChangeAttr never destroys them.
            GameObject efObj = Instantiate(Resources.Load(effect.effectPath)) as GameObject;
            efObj.transform.parent = m_locatorList[effect.locator];
            efObj.transform.localPosition = Vector3.zero;
            efObj.transform.localRotation = Quaternion.identity;
            efObj.transform.localScale = Vector3.one;
        }
       
        //SE
        if (effect.sndID >= 0)
        {
            // The stored id is cast straight to the SoundManager.SE enum; a negative id means the
            // event has no sound.
            EL_Singleton<SoundManager>.GetInstance().PlaySE((SoundManager.SE)effect.sndID, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }

    /// <summary>
    /// 属性系のイベント開始
    /// </summary>
    public void PlayElement(int no)
    {
        if (m_eventData == null)
        {
            return;
        }

        // Same bounds rule as Play, applied to the element list.
        if (m_eventData.elementList.Count <= no)
        {
            return;
        }

        RaidAnimEventData.ElementData element = m_eventData.elementList[no];

        string effectPrefabStr = string.Empty;
        // Reads the enemy's attribute at play time, not the one passed to Initialize, so later
        // attribute changes are reflected.
        switch (m_enemy.GetAttr())
        {
            case (int)Consts.ELEMENT.FIRE:    effectPrefabStr = element.effectPathFire; break;
            case (int)Consts.ELEMENT.WATER:   effectPrefabStr = element.effectPathWater; break;
            case (int)Consts.ELEMENT.THUNDER: effectPrefabStr = element.effectPathThunder; break;
        }

        //エフェクト生成
        if (!string.IsNullOrEmpty(effectPrefabStr) && !string.IsNullOrEmpty(element.locator))
        {
            GameObject efObj = Instantiate(Resources.Load(effectPrefabStr)) as GameObject;
            efObj.transform.parent = m_locatorList[element.locator];
            efObj.transform.localPosition = Vector3.zero;
            efObj.transform.localRotation = Quaternion.identity;
            efObj.transform.localScale = Vector3.one;
        }

        //SE
        if (element.sndID >= 0)
        {
            // Sound plays even when no effect was spawned, as long as sndID is zero or more.
            EL_Singleton<SoundManager>.GetInstance().PlaySE((SoundManager.SE)element.sndID, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }
    #endregion

   
}
