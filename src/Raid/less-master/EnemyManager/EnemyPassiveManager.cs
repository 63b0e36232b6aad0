/*
 * Runs enemy passive skills at set battle timings. IsUsePassive rebuilds a bitmask of reserved
 * passive types from what each living enemy reports. If anything was reserved, PassiveRoutine
 * collects every enemy's skills for that timing and sorts them. It shows a notification when the
 * quiz state differs from the last one recorded, then runs the skills one by one as coroutines.
 * UpdateSkill refreshes each enemy's passive skills and resets the recorded quiz state and
 * division counter, so both apply between UpdateSkill calls.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// エネミーパッシブマネージャー
/// </summary>
public class EnemyPassiveManager : EL_Singleton<EnemyPassiveManager>
{
    #region const
    /// <summary>
    /// IsEnabledDivision compares with &lt;=, so division stays enabled through a count of 10.
    /// </summary>
    private const int SameTurnDivisionMax = 10;
    #endregion

    #region enum
    /// <summary>
    /// アクションのタイミング
    /// </summary>
    public enum ActionTiming
    {
        TurnStart,          // ターン開始
        Defence,            // ディフェンス
        AfterFight,         // 戦決後
        TurnEnd,            // ターン終了
        ResumeAttackBefore, // 再戦：攻撃前
        ResumeAttackAfter,  // 再戦：攻撃後
    }

    /// <summary>
    /// パッシブタイプ
    /// </summary>
    public enum PassiveType
    {
        None = 0,
        Division        = 1,
        Predation       = 2,
        PredationRePop  = 3,
        Max,
    }
    #endregion


    /// <summary>
    /// The quiz state at the last notification; after UpdateSkill resets it to Init, the next
    /// routine that sees a different state shows the notification again.
    /// </summary>
    private QuizManager.State m_runQuizState;

    /// <summary>
    /// 分裂した回数
    /// </summary>
    private int m_divisionCount = 0;

    #region param
    /// <summary>
    /// 分裂した回数
    /// </summary>
    public int DivisionCount { get { return m_divisionCount; } set { m_divisionCount = value; } }
    /// <summary>
    /// 分裂が可能な回数か
    /// </summary>
    public bool IsEnabledDivision { get { return m_divisionCount <= SameTurnDivisionMax; } }
    #endregion

    #region ~ current Passive skill ~
    /// <summary>
    /// 現在のパッシブスキル
    /// </summary>
    Enemy.EnemyPassiveSkillBase m_currentPassiveSkill;
    /// <summary>
    /// 現在のパッシブスキルタイプ
    /// </summary>
    public PassiveType CurrentPassiveSkillType { get { return m_currentPassiveSkill == null ? PassiveType.None : m_currentPassiveSkill.Type; } }
    #endregion

    /// <summary>
    /// 予約されているパッシブスキル
    /// </summary>
    ulong m_reservedPassive = 0;

    /// <summary>
    /// バフアイコン表示フラグ
    /// </summary>
    bool m_passivePlayFlag = false;
    /// <summary>
    /// True while PassiveRoutine is running its skills.
    /// </summary>
    public bool PassiveFlag { get { return m_passivePlayFlag; } }


    #region Shader
    [SerializeField] public Shader m_divisionShader;
    #endregion


    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Initialize()
    {
        // The reservation mask holds one bit per PassiveType value: Division sets bit 1 (value 2),
        // Predation bit 2 (value 4), and both together give 6.
        UnReserveAllPassive();
    }

    #region ~ Reservation ~
    /// <summary>
    /// 指定のパッシブが予約されているか
    /// </summary>
    bool IsReservePassive(PassiveType type) { return (m_reservedPassive & (1UL << (int)type)) != 0; }
    /// <summary>
    /// パッシブを予約する
    /// </summary>
    void ReservePassive(PassiveType type) { m_reservedPassive |= (1UL << (int)type); }
    /// <summary>
    /// パッシブの予約を解除する
    /// </summary>
    void UnReservePassive(PassiveType type) { m_reservedPassive &= ~(1UL << (int)type); }
    /// <summary>
    /// 全てのパッシブの予約を解除する
    /// </summary>
    void UnReserveAllPassive() { m_reservedPassive = 0; }
    #endregion

    /// <summary>
    /// パッシブスキルを使用するか
    /// </summary>
    public bool IsUsePassive(ActionTiming actionTiming, bool isResume)
    {
        // フラグクリア
        this.UnReserveAllPassive();

        // The mask is cleared first, so only this call's reports count; dead enemies add no bits.
        EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
        for (int i = 0; i < enemyMgr.EnemyNum; ++i)
        {
            Enemy enemy = enemyMgr.enemys[i];
            if (enemy.IsDead()) continue;

            // パッシブは使用するかどうか
            m_reservedPassive |= enemy.IsUsePassiveSkill(actionTiming, isResume);
        }

        return m_reservedPassive != 0;
    }

    /// <summary>
    /// パッシブスキルを実行する
    /// </summary>
    public IEnumerator PassiveRoutine(ActionTiming actionTiming)
    {
        // Does nothing unless the last IsUsePassive call left bits in the mask.
        if (m_reservedPassive != 0)
        {
            m_passivePlayFlag = true;

            List<Enemy.EnemyPassiveSkillBase> passiveList = new List<Enemy.EnemyPassiveSkillBase>();
            EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
            for (int i = 0; i < enemyMgr.EnemyNum; ++i)
            {
                Enemy enemy = enemyMgr.enemys[i];
                List<Enemy.EnemyPassiveSkillBase> enemyPassiveList = enemy.GetUsePassiveList(actionTiming);
                if (enemyPassiveList != null && enemyPassiveList.Count > 0)
                {
                    passiveList.AddRange(enemyPassiveList);
                }
            }

            if (passiveList.Count > 0)
            {
                // Lower type values run first, then lower enemy indices: a Division from enemy 2
                // runs before a Predation from enemy 0. List.Sort is unstable, so entries with
                // equal keys keep no set order.
                passiveList.Sort((x, y) =>
                {
                    if (x.Type < y.Type) return -1;
                    if (x.Type > y.Type) return 1;
                    if (x.EnemyIndex < y.EnemyIndex) return -1;
                    if (x.EnemyIndex > y.EnemyIndex) return 1;
                    return 0;
                });

                // Set before the wait so CurrentPassiveSkillType reports the first skill during
                // the delay and the notification.
                m_currentPassiveSkill = passiveList[0];
                yield return new WaitForSeconds (1f);
                if (m_runQuizState != QuizManager.I.GetState())
                {
                    m_runQuizState = QuizManager.I.GetState();
                    // パッシブ発動通知
                    yield return StartCoroutine (ShowPassiveSkillNotification());
                }

                // Each skill's coroutine finishes before the next starts; the division counter
                // rises before that skill runs.
                for (int i = 0; i < passiveList.Count; ++i)
                {
                    m_currentPassiveSkill = passiveList[i];

                    // 分裂の場合は分裂回数をカウントする
                    if (m_currentPassiveSkill.Type == EnemyPassiveManager.PassiveType.Division) {m_divisionCount++;}

                    // オーラによる検知
                    DeckManager.I.CheckActionReflection(m_currentPassiveSkill.Parent);

                    yield return StartCoroutine(m_currentPassiveSkill.Run());
                }
            }

            // Clearing both here makes CurrentPassiveSkillType return None and PassiveFlag false
            // once the skills are done.
            m_passivePlayFlag = false;
            m_currentPassiveSkill = null;
        }
    }

    /// <summary>
    /// パッシブスキルが発動することを通知する
    /// </summary>
    IEnumerator ShowPassiveSkillNotification()
    {
        // The window is spawned at a fixed world position, and the coroutine waits the same 1.5
        // seconds as the destroy delay on its text object.
        GameObject nameObject = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PreemptiveAttackWindow"));
        nameObject.transform.position = new Vector3(0, 2200, 0);
        SysFontText name = nameObject.GetComponentInChildren<SysFontText>();
        name.Text = GameString.GetString("ENEMY_PASSIVE_NOTIFICATION");
        UnityEngine.Object.Destroy(name.gameObject, 1.5f);
        yield return new WaitForSeconds(1.5f);
    }

    /// <summary>
    /// エネミーのスキルを更新
    /// </summary>
    public void UpdateSkill(bool isResume)
    {
        EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();

        // On resume, every enemy resumes its passives before any enemy updates them.
        if (isResume)
        {
            for (int i = 0; i < enemyMgr.EnemyNum; ++i)
            {
                Enemy enemy = enemyMgr.enemys[i];
                enemy.ResumePassiveSkill();
            }
        }

        for (int i = 0; i < enemyMgr.EnemyNum; ++i)
        {
            Enemy enemy = enemyMgr.enemys[i];
            enemy.UpdatePassiveSkill();
        }

        m_runQuizState = QuizManager.State.Init;
        m_divisionCount = 0;
    }
}
