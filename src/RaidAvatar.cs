using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// レイドバトルの他プレイヤーのキャラ(アバター)
/// 座標はこのオブジェクト、姿勢はアバター本体に持たせる
/// </summary>
public class RaidAvatar : MonoBehaviour
{
    /// <summary>
    /// Drives UpdateAction. QTE is set only by PrepareAttackMotion and is not handled in the loop,
    /// so queued commands wait until EndAttackMotionForQTE.
    /// </summary>
    enum State
    {
        IDLE = 0,
        LOGIN,
        LOGOUT,
        ATTACK,
        DIE,
        RESURRECT,
        SP_SKILL,
        DAMAGE,
        QTE,
    }

    /// <summary>
    /// Queued request from outside, consumed by UpdateAction in arrival order.
    /// </summary>
    class UserCommand
    {
        public enum Type
        {
            Logout = 0,
            Attack,
            Die,
            Resurrect,
            SpSkill,
        }

        public Type m_type;
        public List<RaidDamageInfo> m_damages;
        public int m_leaderAttr;
    }

    private const string ANIM_WAIT = "ch_mo_wait";
    private const string ANIM_ATTACK = "ch_mo_attack";
    private const string ANIM_DAMAGE = "ch_mo_damage";
    private const string ANIM_DEATH = "ch_mo_death";
    private const string ANIM_ESCAPE = "ch_mo_escape2";
    private const string ANIM_REBORN = "ch_mo_reborn";
    private const string ANIM_SPSKILL = "ch_mo_spskill";

    // SS演出時のカメラ位置(アバターの後方上)
    private static readonly Vector3 SS_LOOKAT_OFFSET = new Vector3(0.0f, 1.5f, -3.0f);

    /// <summary>
    /// May be null. All animation, rotation and renderer calls then do nothing.
    /// </summary>
    private GameObject m_avatar;
    private Animation m_animation;
    private GameObject m_footEffect;

    private State m_state = State.IDLE;
    private List<UserCommand> m_commandList = new List<UserCommand>();

    private Action<RaidDamageInfo> m_action;
    private Action m_logoutAction;
    private Action m_resurrectComplete;

    private Vector3 m_initialPosition = Vector3.zero;
    private Quaternion m_initialRotate = Quaternion.identity;

    private long m_memberID;
    private int m_localID;
    private long m_loginTime;
    private QuizManager.State m_quizState;

    private bool m_isAlive;
    private bool m_isAttackEnd = true;
    private bool m_isReqLogout;
    private float m_deltaTimeRate = 1.0f;

    /// <summary>
    /// Starts in LOGIN playing the reborn clip. The update coroutine runs until Logout clears
    /// m_isAlive.
    /// </summary>
    public void Initialize(GameObject avatar, long memberID, int localID, long loginTime, Vector3 pos, Quaternion rot, Color col, Action<RaidDamageInfo> _atkAction)
    {
        m_avatar = avatar;
        m_animation = (m_avatar != null) ? m_avatar.GetComponentInChildren<Animation>() : null;

        m_memberID = memberID;
        m_localID = localID;
        m_loginTime = loginTime;
        m_action = _atkAction;

        m_initialPosition = pos;
        m_initialRotate = rot;
        // Position goes to this object and rotation to the avatar model, so turning never moves
        // the foot effect's anchor.
        SetTransform(pos, rot);

        m_footEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_foot"));
        m_footEffect.transform.parent = transform;
        Utils.InitTransform(m_footEffect.transform);
        SetColor(col, localID);

        m_isAlive = true;
        m_state = State.LOGIN;
        PlayAnimation(ANIM_REBORN);

        //行動処理を行うコルーチン
        StartCoroutine(UpdateAction());
    }

    /// <summary>座標と姿勢の設定</summary>
    public void SetTransform(Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        if (m_avatar != null)
        {
            m_avatar.transform.rotation = rot;
        }
    }

    #region ExternalRequestFunction

    public void RequestLogout(Action _logout)
    {
        // The flag is set right away, so IsLogout is true before the queued logout has actually
        // run.
        m_isReqLogout = true;
        m_logoutAction = _logout;
        AddCommand(UserCommand.Type.Logout);
    }

    public void RequestAttack(RaidBattleQueue.CommandDataAttack atkData)
    {
        UserCommand command = AddCommand(UserCommand.Type.Attack);
        command.m_damages = atkData.damage;
    }

    public void RequestDie()
    {
        AddCommand(UserCommand.Type.Die);
    }

    /// <summary>フレンド救助による復活</summary>
    public void RequestResurrection(Action _complete)
    {
        // Only one callback is held. A second request before the first finishes replaces it.
        m_resurrectComplete = _complete;
        AddCommand(UserCommand.Type.Resurrect);
    }

    /// <summary>蓄積スキル</summary>
    public void RequestSpSkill(int _leaderAttr)
    {
        UserCommand command = AddCommand(UserCommand.Type.SpSkill);
        command.m_leaderAttr = _leaderAttr;
    }

    private UserCommand AddCommand(UserCommand.Type type)
    {
        UserCommand command = new UserCommand();
        command.m_type = type;
        m_commandList.Add(command);
        return command;
    }

    #endregion

    #region QTE

    /// <summary>QTE攻撃のために構える</summary>
    public void PrepareAttackMotion()
    {
        // Only an idle avatar takes the QTE stance. Any other state ignores the call.
        if (m_state != State.IDLE)
        {
            return;
        }
        m_state = State.QTE;
        PlayAnimation(ANIM_WAIT);
    }

    /// <summary>QTEの攻撃モーション(目標へ攻撃を飛ばす)</summary>
    public void PlayAttackMotionForQTE(Vector3 targetPos)
    {
        // m_isAlive goes false only on logout, so this still runs while the avatar is in DIE
        // state.
        if (!m_isAlive)
        {
            return;
        }
        PlayAnimation(ANIM_ATTACK);

        GameObject attackObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidAttackBall"));
        RaidAttackBall attackBall = attackObj.GetComponent<RaidAttackBall>();
        attackBall.Initialize(-1);
        // The ball cleans itself up when it arrives. Hits are not reported through m_action here.
        attackBall.RequestMoveForQTE(null, GetEmitPosition(), targetPos, 0.2f, gameObject, delegate(GameObject obj)
        {
            attackBall.Cleanup();
        }, null);
    }

    /// <summary>QTEの構えを解く</summary>
    public void EndAttackMotionForQTE()
    {
        // Undoes only the stance set by PrepareAttackMotion.
        if (m_state != State.QTE)
        {
            return;
        }
        m_state = State.IDLE;
        PlayAnimation(ANIM_WAIT);
    }

    #endregion

    #region Update Control

    private IEnumerator UpdateAction()
    {
        // Ends when Logout clears m_isAlive. LogoutAction then takes over the destruction.
        while (m_isAlive)
        {
            switch (m_state)
            {
                case State.LOGIN:
                    if (!IsPlaying(ANIM_REBORN))
                    {
                        m_state = State.IDLE;
                    }
                    break;

                case State.IDLE:
                    if (!IsPlaying(ANIM_WAIT))
                    {
                        PlayAnimation(ANIM_WAIT);
                    }
                    // At most one command is taken per frame, and only while IDLE.
                    if (m_commandList.Count > 0)
                    {
                        UserCommand command = m_commandList[0];
                        m_commandList.RemoveAt(0);
                        ActDecision(command);
                    }
                    break;

                case State.ATTACK:
                    if (m_isAttackEnd)
                    {
                        m_state = State.IDLE;
                    }
                    break;

                // Only the first Logout or Resurrect in the queue is taken. Attack, Die and
                // SpSkill commands stay queued and run after a resurrection returns the avatar to
                // IDLE.
                case State.DIE:
                    //ログアウトと復活は死亡中でも受け付ける
                    for (int i = 0; i < m_commandList.Count; i++)
                    {
                        if (m_commandList[i].m_type == UserCommand.Type.Logout || m_commandList[i].m_type == UserCommand.Type.Resurrect)
                        {
                            UserCommand command = m_commandList[i];
                            m_commandList.RemoveAt(i);
                            ActDecision(command);
                            break;
                        }
                    }
                    break;

                case State.RESURRECT:
                case State.SP_SKILL:
                case State.DAMAGE:
                    // These states end once no clip is playing at all, not just the one they
                    // started.
                    if (!IsPlaying())
                    {
                        // Fired once and cleared, so a later resurrection needs a new callback.
                        if (m_state == State.RESURRECT && m_resurrectComplete != null)
                        {
                            m_resurrectComplete.Invoke();
                            m_resurrectComplete = null;
                        }
                        m_state = State.IDLE;
                    }
                    break;
            }

            yield return null;
        }
    }

    private void ActDecision(UserCommand cmd)
    {
        switch (cmd.m_type)
        {
            case UserCommand.Type.Logout:
                Logout();
                break;
            case UserCommand.Type.Attack:
                m_state = State.ATTACK;
                // Cleared before the coroutine starts, or the ATTACK case would return to IDLE on
                // the very next frame.
                m_isAttackEnd = false;
                StartCoroutine(AttackEnemy(cmd.m_damages));
                break;
            case UserCommand.Type.Die:
                m_state = State.DIE;
                CrossFadeAnimation(ANIM_DEATH);
                break;
            case UserCommand.Type.Resurrect:
                m_state = State.RESURRECT;
                CrossFadeAnimation(ANIM_REBORN);
                CreateTimedEffect("Prefabs/Battle/RaidBattle/eff_ch_reborn", transform, 1.5f);
                break;
            case UserCommand.Type.SpSkill:
                m_state = State.SP_SKILL;
                PlayAnimation(ANIM_SPSKILL);
                CreateTimedEffect("Prefabs/Battle/RaidBattle/eff_ch_aura_spskill_body", transform, 2.0f);
                break;
        }
    }

    private void Logout()
    {
        m_state = State.LOGOUT;
        m_isAlive = false;
        // Set so a running AttackEnemy stops waiting and cleans up its effects.
        m_isAttackEnd = true;
        CrossFadeAnimation(ANIM_ESCAPE);
        StartCoroutine(LogoutAction());
    }

    private IEnumerator LogoutAction()
    {
        // If there is no animation, this loop is skipped and the callback and Destroy run inside
        // the Logout call itself.
        while (IsPlaying(ANIM_ESCAPE))
        {
            yield return null;
        }
        if (m_logoutAction != null)
        {
            m_logoutAction.Invoke();
            m_logoutAction = null;
        }
        Destroy(gameObject);
    }

    private IEnumerator AttackEnemy(List<RaidDamageInfo> damages)
    {
        PlayAnimation(ANIM_ATTACK);

        GameObject circle = CreateTimedEffect("Prefabs/Battle/RaidBattle/eff_ch_magiccircle", transform, 0.0f);

        // The first ball leaves 1.0 s after the attack starts.
        yield return new WaitForSeconds(1.0f);

        List<RaidAttackBall> ballList = new List<RaidAttackBall>();
        // A null or empty list launches nothing, and the attack ends right after the 1.0 s wait.
        int maxAtk = (damages != null) ? damages.Count : 0;
        for (int i = 0; i < maxAtk; i++)
        {
            RaidDamageInfo damage = damages[i];

            Enemy targetEnemy = EL_Singleton<EnemyManager>.I.GetRaidEnemyByIndex(damage.enemyID);
            // A missing enemy or enemy controller sends the ball to the world origin.
            Vector3 targetPos = (targetEnemy != null && targetEnemy.RaidEnemyCtrl != null) ? targetEnemy.RaidEnemyCtrl.GetDamagePoint().position : Vector3.zero;

            GameObject attackObj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidAttackBall"));
            RaidAttackBall attackBall = attackObj.GetComponent<RaidAttackBall>();
            attackBall.Initialize(damage.attr);

            // Only the last ball's arrival ends the attack. Every ball still reports its own
            // damage. With 3 entries, balls leave at 1.0, 1.2 and 1.4 s, and the attack ends when
            // the third one lands.
            bool isLast = (i == maxAtk - 1);
            attackBall.RequestMoveEx(null, GetEmitPosition(), targetPos, 0.2f, gameObject, delegate(GameObject obj)
            {
                if (m_action != null)
                {
                    m_action(damage);
                }
                if (isLast)
                {
                    m_isAttackEnd = true;
                }
            }, null, null);
            ballList.Add(attackBall);

            // The spacing between balls does not follow m_deltaTimeRate.
            yield return new WaitForSeconds(0.2f);
        }

        if (maxAtk == 0)
        {
            m_isAttackEnd = true;
        }

        while (!m_isAttackEnd)
        {
            yield return null;
        }

        // The circle was created with a destroy time of 0, so it lives until this point.
        Destroy(circle);
        foreach (RaidAttackBall attackBall in ballList)
        {
            attackBall.Cleanup();
        }
    }

    #endregion

    #region Effect

    /// <summary>コア回復エフェクト</summary>
    public void InvokeEffectAura()
    {
        CreateTimedEffect("Prefabs/Battle/RaidBattle/eff_ch_aura_attack_body", transform, 2.0f);
    }

    public void ShowDamageEffect(float delaySec)
    {
        StartCoroutine(ShowDamageEffectCoroutine(delaySec));
    }

    private IEnumerator ShowDamageEffectCoroutine(float delaySec)
    {
        if (delaySec > 0.0f)
        {
            yield return new WaitForSeconds(delaySec);
        }
        // Checked after the delay, so the state at that moment decides. Damage only interrupts an
        // idle avatar.
        if (m_state != State.IDLE)
        {
            yield break;
        }
        PlayAnimation(ANIM_DAMAGE);
        m_state = State.DAMAGE;
    }

    private GameObject CreateTimedEffect(string path, Transform parent, float destroyTime)
    {
        GameObject effect = (GameObject)Instantiate(Resources.Load(path));
        effect.transform.parent = parent;
        Utils.InitTransform(effect.transform);
        // Zero or negative keeps the effect until the caller destroys it.
        if (destroyTime > 0.0f)
        {
            Destroy(effect, destroyTime);
        }
        return effect;
    }

    /// <summary>足元エフェクトの色(ターン番号の色)</summary>
    public void SetColor(Color color, int turnNo)
    {
        if (m_footEffect == null)
        {
            return;
        }
        // Reading renderer.material gives each renderer its own material copy, so the color change
        // affects only this avatar.
        foreach (Renderer renderer in m_footEffect.GetComponentsInChildren<Renderer>(true))
        {
            renderer.material.color = color;
        }
    }

    #endregion

    #region Display

    public void Show()
    {
        SetRendererEnabled(true);
    }

    public void Hide()
    {
        SetRendererEnabled(false);
    }

    private void SetRendererEnabled(bool isEnable)
    {
        if (m_avatar == null)
        {
            return;
        }
        foreach (Renderer renderer in m_avatar.GetComponentsInChildren<Renderer>(true))
        {
            renderer.enabled = isEnable;
        }
    }

    public void SetActiveAvatorObject(bool isActive)
    {
        if (m_avatar != null)
        {
            m_avatar.SetActive(isActive);
        }
        if (m_footEffect != null)
        {
            m_footEffect.SetActive(isActive);
        }
    }

    /// <summary>SS演出でアバターを映すカメラの位置</summary>
    public Vector3 GetSSLookAtPosition()
    {
        // With a rotation facing +Z and position (2, 0, 5), the camera sits at (2, 1.5, 2): 1.5
        // above and 3 behind.
        return transform.position + GetSSLookAtRotation() * SS_LOOKAT_OFFSET;
    }

    /// <summary>SS演出でアバターを映すカメラの向き</summary>
    public Quaternion GetSSLookAtRotation()
    {
        // Falls back to the initial rotation when there is no avatar model.
        return (m_avatar != null) ? m_avatar.transform.rotation : m_initialRotate;
    }

    private Vector3 GetEmitPosition()
    {
        // With position (2, 0, 5), balls start from (2, 0.8, 5).
        return transform.position + Vector3.up * 0.8f;
    }

    #endregion

    #region Animation

    private void PlayAnimation(string animName)
    {
        if (m_animation == null)
        {
            return;
        }
        m_animation.Play(animName);
        // Each clip gets the current rate when it starts, so clips started after
        // SetupDeltaTimeRate still follow it.
        m_animation[animName].speed = m_deltaTimeRate;
    }

    private void CrossFadeAnimation(string animName)
    {
        if (m_animation == null)
        {
            return;
        }
        m_animation.CrossFade(animName);
        m_animation[animName].speed = m_deltaTimeRate;
    }

    private bool IsPlaying()
    {
        return m_animation != null && m_animation.isPlaying;
    }

    private bool IsPlaying(string animName)
    {
        return m_animation != null && m_animation.IsPlaying(animName);
    }

    /// <summary>経過時間レートを設定する</summary>
    public void SetupDeltaTimeRate(float rate)
    {
        // Stored before the null check, so the rate still applies to clips played later.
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

    #endregion

    public void SetQuizState(QuizManager.State state)
    {
        m_quizState = state;
    }

    public QuizManager.State GetQuizState()
    {
        return m_quizState;
    }

    public long GetMemberID()
    {
        return m_memberID;
    }

    public int GetLocalID()
    {
        return m_localID;
    }

    public long GetLoginTime()
    {
        return m_loginTime;
    }

    public Vector3 GetInitialPosition()
    {
        return m_initialPosition;
    }

    public Quaternion GetInitialRotate()
    {
        return m_initialRotate;
    }

    public bool IsAtkEnd()
    {
        // True in every state except ATTACK, including DIE and LOGOUT.
        return (m_state == State.ATTACK) ? false : true;
    }

    public bool IsLogout()
    {
        // True from the moment logout is requested, before the escape animation has played.
        return m_isReqLogout;
    }
}
