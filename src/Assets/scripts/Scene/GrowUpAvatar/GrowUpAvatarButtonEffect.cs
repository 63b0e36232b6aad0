/*
 * Shows the status of one grow-up button through two child objects, COMPLETE and ACTIVE, and
 * spawns a one-shot grow-up effect on request. The effect prefab is held in a static field that
 * every instance shares, so SetGrowUpEffectPrefab must be called before PlayGrowUpEffect can show
 * anything. Awake finds both children. SetStatus and SetActiveAll then switch them, and whichever
 * runs later decides what is visible.
 */
using UnityEngine;

/// <summary>
/// ボタンが持つエフェクト
/// </summary>
public class GrowUpAvatarButtonEffect : MonoBehaviour
{
    //cont
    static private readonly Vector3 GROW_UP_EFFECT_LOCAL_POSISION = new Vector3(0f, 0f, -50f);

    static private readonly string NAME_COMPLETE = "COMPLETE";
    static private readonly string NAME_ACTIVE = "ACTIVE";

    //data
    static private GameObject m_growUpEffectPrefab;

    //child object
    private GameObject m_complete;
    private GameObject m_active;

    //----------------------------------------------------------
    // static function
    //----------------------------------------------------------
    static public void SetGrowUpEffectPrefab(GameObject prefab)
    {
        // Shared by all buttons; while it is null every PlayGrowUpEffect returns 0 without
        // spawning anything.
        m_growUpEffectPrefab = prefab;
    }

    //----------------------------------------------------------
    // unity function
    //----------------------------------------------------------
    void Awake()
    {
        m_complete = gameObject.FindChildWithAll(NAME_COMPLETE);
        m_active = gameObject.FindChildWithAll(NAME_ACTIVE);
    }

    void Update()
    {
        AnimateActiveEffect();
    }

    //----------------------------------------------------------
    // my function
    //----------------------------------------------------------
    /// <summary>
    /// activeの項目をアニメーションさせる
    /// </summary>
    private void AnimateActiveEffect()
    {
        if (m_active == null)
        {
            return;
        }
        if (m_active.activeSelf == false)
        {
            return;
        }
    }

    /// <summary>
    /// ステータスを設定する
    /// </summary>
    /// <param name="status"></param>
    public void SetStatus(AvatarData.GrowthData.Status status)
    {
        //オブジェクトが無いものは除外
        if (m_complete == null
            || m_active == null)
        {
            // If either child is missing nothing changes, so both keep their previous state.
            return;
        }

        // LOCK hides both, ACTIVE shows only ACTIVE, COMPLETE shows only COMPLETE; any other value
        // leaves both as they were.
        switch (status)
        {
            case AvatarData.GrowthData.Status.LOCK:
                m_complete.SetActive(false);
                m_active.SetActive(false);
                break;
            case AvatarData.GrowthData.Status.ACTIVE:
                m_complete.SetActive(false);
                m_active.SetActive(true);
                break;
            case AvatarData.GrowthData.Status.COMPLETE:
                m_complete.SetActive(true);
                m_active.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// すべてのエフェクトをアクティブにする
    /// </summary>
    /// <param name="isActive"></param>
    public void SetActiveAll(bool isActive)
    {
        // Unlike SetStatus there is no null check here, so both children must have been found in
        // Awake.
        m_complete.SetActive(isActive);
        m_active.SetActive(isActive);
    }

    /// <summary>
    /// 成長のエフェクトを生成する
    /// </summary>
    /// <returns></returns>
    public float PlayGrowUpEffect()
    {
        if (m_growUpEffectPrefab == null)
        {
            return 0f;
        }


        // The clone is parented under this button and placed 50 units along negative z.
        GameObject obj = (GameObject)GameObject.Instantiate(m_growUpEffectPrefab);
        obj.transform.parent = transform;
        obj.transform.localPosition = GROW_UP_EFFECT_LOCAL_POSISION;

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha, 5);

        // The returned destroy_time lets the caller wait for the effect; a clone without
        // OneShotEffect still stays in the scene, but 0 is returned.
        OneShotEffect effect = obj.GetComponent<OneShotEffect>();
        if (effect == null)
        {
            return 0f;
        }

        return effect.destroy_time;
    }
}
