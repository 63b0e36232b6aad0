/*
 * Drives one wiring line made of two border sprites, ACTIVE and DISABLE, found by name at Awake.
 * SetActive only shows or hides the ACTIVE border and never touches the DISABLE border. While the
 * ACTIVE border is shown, Update pulses its alpha every frame.
 */
using UnityEngine;

/// <summary>
/// GROW_UP_AVATAR用の配線のクラス
/// </summary>
public class GrowUpAvatarLine : MonoBehaviour
{
    //const
    private const float ANIMATE_SPEED = 0.5f;

    static private readonly string NAME_ACTIVE_OBJECT = "ACTIVE";
    static private readonly string NAME_DISABLE_OBJECT = "DISABLE";

    //data
    private bool m_isActive = false;

    //child
    private exSpriteBorder m_activeBorder;
    private exSpriteBorder m_disableBorder;

    //----------------------------------------------------------
    // unity function
    //----------------------------------------------------------
    void Awake()
    {
        RegisterObjects();
    }

    //----------------------------------------------------------
    // my function
    //----------------------------------------------------------
    /// <summary>
    /// オブジェクトの登録
    /// </summary>
    private void RegisterObjects()
    {
        if (m_activeBorder == null)
        {
            // Both children must exist and carry an exSpriteBorder, as the lookup result is used
            // directly.
            m_activeBorder = gameObject.FindChildWithAll(NAME_ACTIVE_OBJECT).GetComponent<exSpriteBorder>();
        }
        if (m_disableBorder == null)
        {
            m_disableBorder = gameObject.FindChildWithAll(NAME_DISABLE_OBJECT).GetComponent<exSpriteBorder>();
        }
    }

    /// <summary>
    /// アクティブにするボーダーを指定する
    /// </summary>
    /// <param name="isActive"></param>
    public void SetActive(bool isActive)
    {
        if (m_activeBorder == null)
        {
            return;
        }

        m_activeBorder.gameObject.SetActive(isActive);
    }

    // Update is called once per frame
    void Update()
    {
        AnimateActiveBorder();
    }

    /// <summary>
    /// ボーダーのアニメーション
    /// </summary>
    private void AnimateActiveBorder()
    {
        // Hidden borders are skipped, so their alpha keeps the last value set while they were
        // visible.
        if (m_activeBorder.gameObject.activeSelf == false)
        {
            return;
        }

        Color c = m_activeBorder.color;
        // Alpha is |sin(0.5·t)|, which repeats every 2π ≈ 6.28 s: at t = 0 it is 0, at t ≈ 3.14 s
        // it is 1, and at t ≈ 6.28 s it is back to 0.
        c.a = Mathf.Abs(Mathf.Sin(Time.time * ANIMATE_SPEED));

        m_activeBorder.color = c;
    }
}
