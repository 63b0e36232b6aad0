/*
 * A targetable part of a raid enemy that behaves as its own Enemy, with HP, attribute and name
 * taken from RaidEnemyPartsData and a floating HP UI. Damage animations are forwarded to the
 * parent body. When the part's HP runs out it hides its mesh and its sphere collider once.
 */
using UnityEngine;

public class RaidEnemyPartsObject : Enemy
{
    private Enemy m_parentEnemy;
    private RaidEnemyPartsData m_partsData;
    private RaidEnemyPartsUI m_partsUI;
    private SkinnedMeshRenderer m_partsMesh;
    private int m_func;
    private int m_state;


    public void Initialize(Enemy parentEnemy, RaidEnemyPartsData partsData, SkinnedMeshRenderer partsMesh)
    {
        m_partsData = partsData;
        m_parentEnemy = parentEnemy;
        m_partsMesh = partsMesh;

        // When the part has no name of its own it uses the parent's name.
        string name = partsData.partsName;
        if (string.IsNullOrEmpty(name))
        {
            name = parentEnemy.param.name;
        }

        EnemyData data = new EnemyData();
        data.currentHp = partsData.maxHp;
        data.hp = partsData.maxHp;
        // Copies breedNum from the parent; HP and attribute come from the part data.
        data.breedNum = parentEnemy.param.breedNum;
        data.attr = partsData.attr;
        data.name = name;
        param = data;

        // The part's own object acts as its card.
        EnemyCard = gameObject;
        //idleから開始
        SetState(State.Idle);

        //parts用のUI
        GameObject uiObj = Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidEnemyPartsUI")) as GameObject;
        m_partsUI = uiObj.GetComponent<RaidEnemyPartsUI>();
        m_partsUI.Initialize(this);

        //他のパーツと攻撃対象を共有するためにSPアタック用にデータをとっておく
        EL_Singleton<QuizManager>.I.SetupSpSkillDamageCallback(this);

        // Part state starts at STATE_DAMAGE, meaning the part is still alive and can take damage.
        m_state = STATE_DAMAGE;

    }

    /// <summary>
    /// Part-local states, separate from the base Enemy.State.
    /// </summary>
    const int STATE_DAMAGE = 1;
    const int STATE_DEAD = 2;

    protected override void Update()
    {
        base.Update();

        switch (m_state)
        {
            case STATE_DAMAGE:
                if (IsDead())
                {
                    // Only the part's mesh is hidden; the parent body stays visible.
                    m_partsMesh.gameObject.SetActive(false);

                    //body側はコライダーを持っているため
                    SphereCollider sCol = GetComponent<SphereCollider>();
                    if (sCol != null)
                    {
                        sCol.enabled = false;
                    }

                    // Advancing to STATE_DEAD makes this hide step run only once.
                    ++m_state;
                }
                break;
            case STATE_DEAD:
                break;
        }

        if (m_partsUI != null)
        {
            m_partsUI.RunMain();
        }
    }

    /// <summary>
    /// ダメージアニメーションだがbody側も再生する必要があるため、飛ばす
    /// </summary>
    public override void PlayDamageAnimation()
    {
        Enemy parent = m_parentEnemy;

        // The parent decides whether it may enter Damaged, so hits on several parts do not force
        // conflicting state changes on the body.
        if (parent.RaidCheckMoveNextState(Enemy.State.Damaged))
        {
            m_parentEnemy.SetState(State.Damaged);
            m_parentEnemy.PlayDamageAnimation();
        }
    }

    /// <summary>
     /// ダメージアニメーションの更新
     /// </summary>
    protected override void UpdateDamage()
    {
        // The part has no animation of its own, so it returns to Idle immediately.
        SetState(State.Idle);
    }

    public override int PartsID
    {
        get
        {
            return m_partsData.partsID;
        }
    }

    public override bool IsPartsObject
    {
        get
        {
            return true;
        }
    }

    public override Transform RaidBuffRoot
    {
        get
        {
            // Buff icons for this part are placed under its floating UI.
            return m_partsUI.GetBuffRoot();
        }
    }

    public int UniqueID
    {
        get
        {
            // The data's id, which is separate from partsID.
            return m_partsData.id;
        }
    }
}
