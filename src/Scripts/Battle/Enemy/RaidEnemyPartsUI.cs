/*
 * Floating UI for one raid enemy part, showing its attribute icon and an HP bar and following the
 * part on screen. Initialize is given the part object; the part then calls RunMain each frame to
 * refresh the gauge and position.
 */
using UnityEngine;

public class RaidEnemyPartsUI : CustomBehaviour
{
    [SerializeField] private GameObject m_attr;
    [SerializeField] exSprite attrFSprite;
    [SerializeField] exSprite attrTSprite;
    [SerializeField] exSprite attrWSprite;
	[SerializeField] exSprite attrDSprite;
	[SerializeField] exSprite attrLSprite;
    [SerializeField] exSprite hpGauge;
    [SerializeField] private Transform m_buffRoot;
    [SerializeField] private Transform m_stateBuffRoot;
    private RaidEnemyPartsObject m_enemyPartsObject;

    private EnemyData m_enemyData;

    public void Initialize(RaidEnemyPartsObject partsObject)
    {
        m_enemyPartsObject = partsObject;
        // Keeps the part's EnemyData, the same object whose currentHp the gauge reads.
        m_enemyData = partsObject.param;
        UpdateHpGauge();
        UpdatePosition();
        SetAttr(m_enemyData.attr);

        EL_Singleton<QuizManager>.I.RegisterRaidPartsUI(this);

        // Put to sleep straight after registering with the QuizManager.
        Sleep();
    }

    public void RunMain()
    {
        UpdateHpGauge();
        UpdatePosition();
    }

    /// <summary>
    /// All five icons are hidden first so that exactly one is shown.
    /// </summary>
    private void SetAttr(int attr)
    {
        attrFSprite.gameObject.SetActive(false);
        attrTSprite.gameObject.SetActive(false);
        attrWSprite.gameObject.SetActive(false);
		attrDSprite.gameObject.SetActive(false);
		attrLSprite.gameObject.SetActive(false);
        switch (attr)
        {
            case (int)Consts.ELEMENT.FIRE: attrFSprite.gameObject.SetActive(true); break;
            case (int)Consts.ELEMENT.THUNDER: attrTSprite.gameObject.SetActive(true); break;
            case (int)Consts.ELEMENT.WATER: attrWSprite.gameObject.SetActive(true); break;
            case (int)Consts.ELEMENT.DARK: attrDSprite.gameObject.SetActive(true); break;
            case (int)Consts.ELEMENT.LIGHT: attrLSprite.gameObject.SetActive(true); break;
            // An attribute with no matching icon falls back to the fire icon.
            default: attrFSprite.gameObject.SetActive(true); break;
        }
    }

    private void UpdateHpGauge()
    {
        if (m_enemyData == null)
        {
            return;
        }

        //死んだらUIを消す
        if (m_enemyPartsObject.IsDead())
        {
            // The gauge is still updated after Sleep, so it ends at the part's final HP.
            Sleep();
        }

        // The bar's width scale is the HP ratio, e.g. 250 / 1000 gives 0.25.
        float val = (float)m_enemyData.currentHp / (float)m_enemyData.hp;
        hpGauge.scale = new Vector2(val, 1f);
        hpGauge.Commit();
    }

    private void UpdatePosition()
    {
        //占有座標にしたいため スクリーン座標変換をする
        Vector3 screenPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(m_enemyPartsObject.transform.position);
        screenPos.z = 0f;
        Vector3 worldPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(screenPos);
        // Places the UI at a fixed depth in front of the UI camera, whatever the part's distance.
        worldPos.z = 370f;
        transform.position = worldPos;
    }

    public Transform GetBuffRoot()
    {
        return m_buffRoot;
    }
}
