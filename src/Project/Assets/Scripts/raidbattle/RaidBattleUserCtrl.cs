/*
 * Drives one raid party member's avatar in a raid battle. Outside callers queue requests such as
 * login, logout, attack, die, resurrect and panel change, and the updateAction coroutine started
 * by Initialize takes them one at a time while the avatar is idle. It then steps a small state
 * machine through each action's animation and effects. Attacks spawn one projectile per damage
 * entry and report each hit through the callback given to Initialize, and the last hit ends the
 * attack. Two more coroutines keep the model from freezing after a clip and show the member's name
 * tag, while iTween callbacks drive the alpha fades on login and logout.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RaidBattleUserCtrl : MonoBehaviour {
    
    /// <summary>
    /// Phase of the updateAction state machine. New commands are taken from the queue only in IDLE.
    /// ATTACK, RESURRECT, SS_PANEL_CHANGE and DAMAGE go back to IDLE when their end condition is
    /// met, DIE goes back once the death clip stops, and LOGIN goes back through OnLoginComplete.
    /// </summary>
    enum State{
        IDLE = 0,
        LOGIN,
        LOGOUT,
        ATTACK,
        DIE,
        RESURRECT,
        SS_PANEL_CHANGE,
        DAMAGE,
        MAX
    };
    
    /// <summary>
    /// Animation requests for PlayAnimation, each mapped to a legacy clip on m_model. CONTINUE
    /// plays nothing: it marks a dead avatar so that later IDLE requests leave the death pose in
    /// place.
    /// </summary>
    enum AnimType{
        NONE = 0,
        IDLE,
        ATTACK,
        DAMAGE,
        DIE,
        CONTINUE,
        ESCAPE,
        REBORN,
        ESCAPE2,        //退場用
        SPECIAL_SKILL,  //SS発動用
        LOGIN,          //登場用
        
        MAX
    }
    
    /// <summary>
    /// One queued request. m_atkData is filled only for Attack and m_leaderAttr only for
    /// SS_PanelChange; the other types carry just m_type.
    /// </summary>
    class UserCommand {
        public enum Type{
            Login = 0,
            Logout,
            Attack,
            Die,
            Resurrect,
            CoopStart,
            CoopComplete,
            SS_PanelChange,
            Max
        };
        
        public Type m_type;
        
        //攻撃用
        public class AttackData {
            public List<RaidDamageInfo> damages = new List<RaidDamageInfo>();
            public int skillType = -1;  //-1 = それ以外
        }
        public AttackData m_atkData;

        //SS
        public int m_leaderAttr ;
    }
    
    /// <summary>
    /// Data of the attack now in progress, filled from a command in Attack and read by attackEnemy.
    /// It lives in the single m_atkData field, so one avatar runs one attack at a time.
    /// </summary>
    class AttackData {
        public List<RaidDamageInfo> damage;
        public int skillType = -1;
    }
    
    [SerializeField]
    GameObject m_iconRoot;
    [SerializeField]
    GameObject m_effectRoot;
    [SerializeField]
    GameObject m_model;
    [SerializeField]
    GameObject m_modelShader;
    [SerializeField]
    GameObject m_shadowCastNode;
    GameObject m_shadowObj;
    
    [SerializeField]
    GameObject m_weaponRoot;

    [SerializeField]
    GameObject m_name;
    [SerializeField]
    TextMesh m_nameText;
    [SerializeField]
    GameObject m_nameArrow;
        
    //----------------------
    State m_state;
    AttackData m_atkData = new AttackData();
    
    /// <summary>
    /// Pending requests in arrival order. The Request methods append, and updateAction removes from
    /// the front, except that Logout commands while dead and Attack commands in several states are
    /// pulled out of order.
    /// </summary>
    List<UserCommand> m_commandList = new List<UserCommand>();
    
    /// <summary>
    /// Called with each projectile's RaidDamageInfo when that projectile hits; set by Initialize.
    /// </summary>
    Action<RaidDamageInfo> m_action;
    Action m_incorrect;
    /// <summary>
    /// Invoked once in OnLogoutComplete, just before the object is destroyed, and then cleared.
    /// </summary>
    Action m_logoutAction;
    /// <summary>
    /// Invoked and cleared by updateAction once ResurrectAction sets m_isResurrectEnd.
    /// </summary>
    Action m_resurrectComplete;
    
    Vector3 m_initialPosition = Vector3.zero;
    Quaternion m_initialRotate = Quaternion.identity;
    /// <summary>
    /// Target local height of the name tag in showName. Initialize may raise it to 2.1, and
    /// OnCompleteNameIn puts it back to 1.62, so only the first showing uses the raised height.
    /// </summary>
    float m_nameObjectYPos = 1.62f;

    long m_memberID;
    
    int m_localID;

    long m_loginTime;
    
    /// <summary>
    /// Keeps the updateAction loop running; Logout clears it, which ends command processing for
    /// good.
    /// </summary>
    bool m_isAlive;
    
    /// <summary>
    /// Set by the last projectile's hit callback; both updateAction's ATTACK case and attackEnemy's
    /// cleanup wait on it.
    /// </summary>
    bool m_isAttackEnd;
    
    bool m_isResurrectEnd;
    
    bool m_isPanelChangeEnd;
    /// <summary>
    /// Set as soon as RequestLogout is called, before the logout is played, and never cleared.
    /// </summary>
    bool m_isReqLogout;
    
    AnimType m_curAnim;
    AnimType m_preAnim;
    /// <summary>
    /// When true, CheckAnimationState falls back to the wait clip once no clip is playing;
    /// PlayAnimation sets it only for ATTACK and DAMAGE.
    /// </summary>
    bool  m_isCheckAnimFinished;

    GameObject m_stunCircle;
    GameObject m_stunAura;

    bool m_showingName = false;
	
	SkinnedMeshRenderer m_skinnedMeshRenderer;
	
	void Awake () {
		m_skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		// The multiply colour starts with alpha 0, so the model is invisible until the login fade
		// raises it.
		SetMulColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
	}
    
    /// <summary>
    /// Must be called once after instantiation. It places the avatar, stores its identity and
    /// callbacks, starts the login fade, sets up the name tag and then starts the three coroutines
    /// that run the avatar. _act receives each hit's damage; _incorrect is only stored.
    /// </summary>
    public void Initialize(long memberID, int localID, long time,Vector3 pos, Quaternion quat, Color col,Action<RaidDamageInfo> _act, Action _incorrect){
        m_initialPosition = pos;
        m_initialRotate = quat;
        
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.position = pos;
        transform.rotation = quat;
        
        m_state = State.IDLE;
		
        
        m_memberID = memberID;
        m_localID = localID;
        m_loginTime = time;
        
        m_action = _act;
        m_incorrect = _incorrect;

        m_isAlive = true;
        SetColor(col);

        // 影差し替え
        if (m_shadowCastNode != null) {
            m_shadowObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Shadow"));
            m_shadowObj.transform.parent = m_model.transform;
            m_shadowObj.transform.localPosition = new Vector3(0,0,0);
            m_shadowObj.transform.localRotation = Quaternion.Euler(90f,0,0);
            m_shadowObj.transform.localScale = new Vector3(0.0005f,0.0005f,0.0005f);
        }
        
        Login();
        // The name falls back to an empty string when no RaidManager instance exists.
        m_nameText.text = (EL_Singleton<RaidManager>.GetInstance() != null)? EL_Singleton<RaidManager>.GetInstance().GetMemberName(memberID) : string.Empty;
        m_name.SetActive(false);

        // Only an x of exactly 2.97 or -2.97 moves the tag sideways. For example, pos.x 2.97 with
        // localID 2 puts m_name at x 0.35 and m_nameArrow at x 0.2, and raises the first showing
        // to 2.1. The right side raises from localID 2 and the left side from 3; any other x keeps
        // the tag at x 0 and leaves the arrow unchanged.
        Vector3 arrowPos = new Vector3(0.0f, 1.02f, 0.0f);
        if (pos.x == 2.97f) {
            arrowPos.x = 0.35f;
            Vector3 namePos = m_nameArrow.transform.localPosition;
            namePos.x = 0.2f;
            m_nameArrow.transform.localPosition = namePos;
            if (localID >= 2) {
                this.m_nameObjectYPos = 2.1f;
            }
        } else if (pos.x == -2.97f) {
            arrowPos.x = -0.35f;
            Vector3 namePos = m_nameArrow.transform.localPosition;
            namePos.x = -0.2f;
            m_nameArrow.transform.localPosition = namePos;
            if (localID >= 3) {
                this.m_nameObjectYPos = 2.1f;
            }
        }
        // The tag starts hidden at height 1.02, the same height OnCompleteNameIn lowers it back
        // to.
        m_name.transform.localPosition = arrowPos;
        
        //行動処理を行うコルーチン
        StartCoroutine("updateAction");
        // CheckAnimationState runs for the object's lifetime; showNameCoroutine shows the tag
        // once, 4 seconds after Initialize.
        StartCoroutine("CheckAnimationState");
        StartCoroutine("showNameCoroutine");
    }
    
    /// <summary>
    /// Keeps the shadow on the cast node and gives the name tag the battle camera's forward
    /// direction, so the tag stays parallel to the screen.
    /// </summary>
    void Update () {
        if (m_shadowObj != null) {
            m_shadowObj.transform.position = m_shadowCastNode.transform.position;
        }
        if(m_nameText != null) {
            m_name.transform.forward = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.forward;
        }
    }

    /// <summary>
    /// Turns obj so that its forward axis points from obj toward the battle camera's position.
    /// </summary>
    void SetBB(GameObject obj) {
        Camera BCamera = EL_Singleton<GameManager>.GetInstance().BattleCamera;

        obj.transform.rotation = Quaternion.LookRotation(BCamera.transform.position - obj.transform.position);
    }
    
    IEnumerator showNameCoroutine() {
        yield return new WaitForSeconds(4.0f);
        showName();
    }
    
    public void showName(){
        // A call while the tag is showing is ignored until OnCompleteNameOut clears m_showingName.
        if (m_showingName) {
            return;
        }
        
        m_name.SetActive(true);
        m_showingName = true;
        
        iTween.FadeTo(m_name, iTween.Hash(
            "alpha", 1.0f, 
            "time", 0.2f
        ));
        
        // The move's oncomplete chains into OnCompleteNameIn, which schedules the hide.
        iTween.MoveTo(m_name, iTween.Hash(
            "y", m_nameObjectYPos, "islocal", true, "time", 0.2f,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnCompleteNameIn", "oncompletetarget", this.gameObject)
        );
    }
    
    /// <summary>
    /// Holds the tag for 3 seconds, then fades it out in 0.1 s and lowers it to 1.02 in 0.2 s; the
    /// completion of the move deactivates it.
    /// </summary>
    void OnCompleteNameIn() {
        m_nameObjectYPos = 1.62f;
        
        float delaytime = 3.0f;
        
        iTween.FadeTo(m_name, iTween.Hash(
            "alpha", 0f, 
            "delay", delaytime, 
            "time", 0.1f
        ));
        
        iTween.MoveTo(m_name, iTween.Hash(
            "y", 1.02f, "islocal", true, "time", 0.2f,
            "delay", delaytime,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnCompleteNameOut", "oncompletetarget", this.gameObject)
        );
    }
    
    void OnCompleteNameOut() {
        m_name.SetActive(false);
        m_showingName = false;
    }

    #region ExternalRequestFunction
    //外部からの要求

    /**
        ログインをさせる
    */
    public void RequestLogin(){
        // Login commands are queued, but ActDecision has no action for them; the login animation
        // runs only from Initialize.
        UserCommand command = new UserCommand();
        command.m_type = UserCommand.Type.Login;

        m_commandList.Add(command);
    }

    /**
        ログアウトをさせる
    */
    public void RequestLogout(Action _logout){
        // The flag and callback are set at once, while the Logout itself waits its turn in the
        // queue or is pulled early while dead.
        m_isReqLogout = true;
        m_logoutAction = _logout;
        UserCommand command = new UserCommand();
        command.m_type = UserCommand.Type.Logout;
        
        m_commandList.Add(command);
    }

    /**
        攻撃をさせる
    */
    public void RequestAttack(RaidBattleQueue.CommandDataAttack atkData){
        UserCommand command = new UserCommand();
        command.m_type = UserCommand.Type.Attack;
        command.m_atkData = new UserCommand.AttackData();
        command.m_atkData.skillType = atkData.skillType;
        // damages holds the caller's list itself rather than a copy; attackEnemy later writes hit
        // positions into its entries.
        command.m_atkData.damages = atkData.damage;
        
        m_commandList.Add(command);
    }

    /**
        死亡させる
    */
    public void RequestDie(){
        UserCommand command = new UserCommand();
        command.m_type = UserCommand.Type.Die;
        
        m_commandList.Add(command);
    }

    /**
        フレンド救助による復活
     */
    public void RequestResurrection(Action _complete){
        UserCommand command = new UserCommand();
        command.m_type = UserCommand.Type.Resurrect;
        // The completion callback is stored now and is replaced by any later RequestResurrection
        // made before this one is processed.
        m_resurrectComplete = _complete;

        m_commandList.Add(command);
    }
    
    /**
        協力レイドスタート
     */
    public void RequestCoopStart() {
        // CoopStart and CoopComplete reach no case in ActDecision, so taking them off the queue
        // has no effect.
        UserCommand command = new UserCommand();
        command.m_type = UserCommand.Type.CoopStart;
        
        m_commandList.Add(command);
    }
    
    /**
        協力レイドサクセス
     */
    public void RequestCoopComplete() {
        UserCommand command = new UserCommand();
        command.m_type = UserCommand.Type.CoopComplete;
        
        m_commandList.Add(command);
    }
    
    public void RequestPanelChange(int _attr)
    {
        UserCommand command = new UserCommand();
        command.m_type = UserCommand.Type.SS_PanelChange;
        command.m_leaderAttr = _attr;
        m_commandList.Add(command);
    }

    #endregion


    #region Command Process

    //コマンド処理

    /**
        ログイン
    */
    void Login(){
        // updateAction's switch has no LOGIN case, so this state ends only through
        // OnLoginComplete.
        m_state = State.LOGIN;
        PlayAnimation(AnimType.LOGIN);
        
        float delaytime = m_model.animation["ch_mo_reborn"].length;
        // The MoveTo targets the current z and so does not move the avatar. It acts as a timer
        // that fires OnLoginComplete after one length of the ch_mo_reborn clip.
        iTween.MoveTo(gameObject, iTween.Hash(
            "z", transform.position.z, "islocal", true, "time", delaytime, "easetype", iTween.EaseType.linear,
            "oncomplete", "OnLoginComplete", "oncompletetarget", this.gameObject)
        );
        
        // Fades the model in over the first tenth of that time; for example, a 2 s clip gives a
        // 0.2 s fade from alpha 0 to 1.
        iTween.ValueTo(gameObject, iTween.Hash(
            "time", delaytime*0.1f, "from", 0f, "to", 1f, "easetype", iTween.EaseType.linear,
            "onupdate", "OnUpdateValue", "onupdatetarget", this.gameObject)
        );
    }
    
    void OnLoginComplete() {
        // Back in IDLE, updateAction starts taking queued commands.
        m_state = State.IDLE;
        
        PlayAnimation(AnimType.IDLE);
    }
    
    /**
        ログアウト
    */
    void Logout(){
        m_state = State.LOGOUT;
        
        // Clearing m_isAlive stops updateAction at its next loop check, so no further commands run
        // after a logout.
        m_isAlive = false;
        
        PlayAnimation(AnimType.ESCAPE);
        
        float delaytime = m_model.animation["ch_mo_escape2"].length;
        
        // The fade from alpha 1 to 0 lasts the whole escape clip, and its completion hands off to
        // OnLogoutComplete.
        iTween.ValueTo(gameObject, iTween.Hash(
            "time", delaytime, "from", 1f, "to", 0f, "easetype", iTween.EaseType.linear,
            "onupdate", "OnUpdateValue", "onupdatetarget", this.gameObject, 
            "oncomplete", "OnLogoutComplete", "oncompletetarget", this.gameObject)
        );
        
    }
    
    /// <summary>
    /// Shared iTween update target for both fades: only the alpha of _MultColor changes, and RGB
    /// stays white.
    /// </summary>
    void OnUpdateValue(float value) {
        Color setColor = Color.white;
        setColor.a = value;
        
        SetMulColor(setColor);
    }
    
    void OnLogoutComplete() {
        if (m_logoutAction != null) {
            m_logoutAction.Invoke();
            m_logoutAction = null;
        }
        // The logout callback runs before Destroy, while the object is still valid.
        Destroy(gameObject);
    }
    
    /**
        攻撃
    */
    void Attack(UserCommand.AttackData atkData){
        // Cleared before the coroutine starts, so updateAction stays in ATTACK until the last
        // projectile lands.
        m_isAttackEnd = false;
        if (m_atkData.damage == null)
        {
            m_atkData.damage = new List<RaidDamageInfo>();
        }
        
        m_atkData.damage.Clear();
        m_atkData.damage = atkData.damages;
        m_atkData.skillType = atkData.skillType;

        m_state = State.ATTACK;
        
        StartCoroutine("attackEnemy");
    }

    /**
        死亡
    */
    void Die(){
        // DIE holds until ch_mo_death stops. updateAction then marks the animation CONTINUE and
        // returns to IDLE, so the body keeps its death pose while commands resume.
        PlayAnimation(AnimType.DIE);

        m_state = State.DIE;
    }

    /**
        復活
     */
    void Resurrection()
    {
        PlayAnimation(AnimType.REBORN);
        // Reset before ResurrectAction starts; updateAction waits on it in RESURRECT.
        m_isResurrectEnd = false;

        StartCoroutine("ResurrectAction");

        m_state = State.RESURRECT;
    }
    
    /**
        SSパネル変化
     */
    void PanelChange()
    {
        PlayAnimation(AnimType.SPECIAL_SKILL);
        // Reset before PanelChangeAction starts; updateAction waits on it in SS_PANEL_CHANGE.
        m_isPanelChangeEnd = false;
        StartCoroutine("PanelChangeAction");

        m_state = State.SS_PANEL_CHANGE;
    }

    #endregion


    #region Update Control

    /// <summary>
    /// Main command loop, one step per frame until m_isAlive is false. In IDLE it reasserts the
    /// idle clip and runs the front command; the other states wait for their end condition and then
    /// go back to IDLE.
    /// </summary>
    IEnumerator updateAction(){
        while(m_isAlive){
            switch(m_state){
            case State.IDLE:
                // PlayAnimation returns at once if IDLE is already current, or while the avatar is
                // marked CONTINUE after a death.
                PlayAnimation(AnimType.IDLE);
                
                if(m_commandList.Count > 0){
                    UserCommand command = m_commandList[0];
                    
                    ActDecision(command);
                    
                    // The command is removed only after ActDecision, so it sits at the front while
                    // its action starts.
                    m_commandList.RemoveAt(0);
                }
                break;
            
            case State.ATTACK:
                if(m_isAttackEnd){
                    m_state = State.IDLE;
                }
                break;
            
            case State.DIE:
                bool isLogout = false;
                
                // Once the death clip is over, the animation becomes CONTINUE and the state
                // becomes IDLE, so a queued Resurrect can run next.
                if( !m_model.animation.IsPlaying("ch_mo_death")){
                    PlayAnimation(AnimType.CONTINUE);
                    
                    m_state = State.IDLE;
                }

                //ログアウトさせようとしてたら、先に処理する
                for(int i = 0;i < m_commandList.Count; i++){
                    if(m_commandList[i].m_type == UserCommand.Type.Logout){
                        // Logout switches the state to LOGOUT and clears m_isAlive; the continue
                        // below then skips the attack scan, and the loop ends at its while check.
                        ActDecision(m_commandList[i]);
                        m_commandList.RemoveAt(i);
                        yield return new WaitForEndOfFrame();
                        
                        isLogout = true;
                    }
                }
                
                if(isLogout)continue;
                
                break;
            
            case State.RESURRECT:
                if(m_isResurrectEnd){
                    if(m_resurrectComplete != null)
                    {
                        m_resurrectComplete.Invoke();
                        m_resurrectComplete = null;
                    }

                    m_state = State.IDLE;
                }
                break;

            case State.SS_PANEL_CHANGE:
                if(m_isPanelChangeEnd)
                {
                    m_state = State.IDLE;
                }
                break;

            case State.DAMAGE:
                // Set by ShowDamageEffectCoroutine; the state returns to IDLE when the half-speed
                // damage clip stops.
                if(m_model.animation.IsPlaying("ch_mo_damage") == false)
                {
                    m_state = State.IDLE;
                }
                break;
            default: break;
            }
           

            //攻撃時と復帰中以外は攻撃できる
            //攻撃受けてる時だって攻撃する機会を与えないと
            if(   m_state != State.IDLE 
               && m_state != State.ATTACK 
               && m_state != State.RESURRECT
               )
            {
                // In every other state the first queued Attack starts ahead of older commands. For
                // example, with the queue [Die, Attack] in DAMAGE while the damage clip still
                // plays, the Attack runs first and the state becomes ATTACK.
                for(int i = 0;i < m_commandList.Count; i++){
                    if(m_commandList[i].m_type == UserCommand.Type.Attack){
                        ActDecision(m_commandList[i]);
                        m_commandList.RemoveAt(i);
                        break;
                    }
                }
            }
            
            yield return new WaitForEndOfFrame();
        }

    }

    /// <summary>
    /// Plays one attack. It shows a magic circle, waits 1 s, fires one projectile per damage entry
    /// at the raid enemy or the part that entry names, waits for the last hit and then cleans up.
    /// </summary>
    IEnumerator attackEnemy(){
        PlayAnimation(AnimType.ATTACK);

        // 魔法陣表示
        GameObject circle = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_magiccircle"));
        circle.transform.parent = m_iconRoot.transform;
        
        circle.transform.localPosition = Vector3.zero;
        circle.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        circle.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));
        
        yield return new WaitForSeconds(1.0f);
        
        int maxAtk = m_atkData.damage.Count;
        
        List<RaidAttackBall> ballList = new List<RaidAttackBall>();

        for(int i = 0; i < maxAtk; i++)
        {
            RaidDamageInfo dmgInfo = m_atkData.damage[i];

            GameObject attackObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidAttackBall"));
            RaidAttackBall attackBall = attackObj.GetComponent<RaidAttackBall>();
            
            //攻撃時は待機時間を短めに設定
            float time = 0.2f;
            // Projectiles are spaced 0.2 s apart, or 0.1 s while the first enemy reports a raid
            // stun; the same value is passed to the ball as its flight time.
            if (EL_Singleton<EnemyManager>.GetInstance().enemys[0].IsRaidEnemyStunning())
            {
                time = 0.1f;
            }
            
            //パーツ指定があるか確認
            Enemy targetEnemy = EL_Singleton<EnemyManager>.I.GetRaidEnemy();
            // A partsID above 0 aims at that part; if no part with that ID is found, the main raid
            // enemy stays the target.
            if (dmgInfo.partsID > 0)
            {
                Enemy partsEnemy = targetEnemy.RaidEnemyCtrl.SearchPartsObjectByID(dmgInfo.partsID);
                if (partsEnemy != null)
                {
                    targetEnemy = partsEnemy;
                }
            }

            Vector3 startPos = m_iconRoot.gameObject.transform.position + Vector3.up * 0.8f;
            Vector3 targetPos = targetEnemy.transform.position;
            // The target is shifted by half the start x, so avatars on different sides aim at
            // different points; for example, a start x of 2.97 moves the target by 1.485.
            targetPos.x += (startPos.x/2.0f);
            // The hit position is written back into the caller's damage entry: 2.5 to the right of
            // the target x, a random y between -0.2 and 0.2, and a z of -0.2.
            m_atkData.damage[i].hitPosition = new Vector3(targetPos.x+2.5f, UnityEngine.Random.Range(-0.2f,0.2f),-0.2f);
            m_atkData.damage[i].isSpecificHitPos = true;
            
            // Four control points for the Bezier path: the start, two points at one and two thirds
            // of the way raised by twist, and the target, so the ball arcs.
            Vector3 div = (targetPos - startPos) / 3.0f;
            Vector3 twist = Quaternion.Euler(0.0f, 90.0f + UnityEngine.Random.Range(0.0f, 15.0f), 0.0f) * (Vector3.up * 0.5f);
            Vector3[] path = {
                startPos,
                startPos + div + twist,
                startPos + div * 2.0f + twist,
                targetPos
            };
            
            attackBall.GetLineRender().SetWidth(1.0f, 1.0f);
            
            // An attr of -1 falls back to FIRE.
            int damageAttr = (m_atkData.damage[i].attr != -1) ? m_atkData.damage[i].attr : (int)Utility.COLOR.FIRE;
            // Only the last ball is flagged, so its hit alone ends the attack.
            SetupAttackBall(attackBall, damageAttr, (i == maxAtk - 1), path, time, m_atkData.damage[i]);
            ballList.Add(attackBall);

            //攻撃に指定した技IDを防衛に記録
            if (m_atkData.skillType >= 0)
            {
	            EL_Singleton<EnemyManager>.GetInstance().enemys[0].AddTurnUsedSkill(m_atkData.skillType);
            }

            yield return new WaitForSeconds(time);
        }
        
        // Waits for the last hit; the circle and every ball are cleaned up only after it.
        while(!m_isAttackEnd){
            yield return new WaitForEndOfFrame();
        }
        
        Destroy(circle);
        
        foreach( RaidAttackBall attackObj in ballList){
            attackObj.Cleanup();
        }

        // スタンをチェックする
        if (m_atkData.damage[0].type != (int)RaidDamageInfo.DAMAGE_TYPE.HEAL) {
            EL_Singleton<EnemyManager>.GetInstance().enemys[0].AddStunValue(1);
        }
    }

    /// <summary>
    /// Every ball's hit callback passes its own damage to m_action; the last one also sets
    /// m_isAttackEnd, which releases both updateAction and attackEnemy.
    /// </summary>
    void SetupAttackBall(RaidAttackBall _obj, int attr, bool isLast, Vector3[] path, float time, RaidDamageInfo damage) {
        if (isLast) {
            _obj.Setup(attr, Vector3.one*0.3f, (int)MoveObject.EMITTER_TYPE.BEZIER_CURVE, path, time, this.gameObject, delegate(GameObject obj){
                m_action(damage);
                m_isAttackEnd = true;
            });
        }else{
            _obj.Setup(attr, Vector3.one*0.3f, (int)MoveObject.EMITTER_TYPE.BEZIER_CURVE, path, time,this.gameObject, delegate(GameObject obj){
                m_action(damage);
            });
        }
    }
    
    
    /// <summary>
    /// Marks the current attack as ended after time seconds.
    /// </summary>
    IEnumerator UndispIncorrect(float time){
        yield return new WaitForSeconds(time);
        m_isAttackEnd = true;
    }
    

    /// <summary>
    /// Starts the action for a command taken from the queue; types without a case do nothing.
    /// </summary>
    void ActDecision(UserCommand cmd) {
        switch(cmd.m_type)
        {
            case UserCommand.Type.Login : break;
            
            case UserCommand.Type.Logout : Logout();            break;
            case UserCommand.Type.Attack : Attack(cmd.m_atkData); break;
            case UserCommand.Type.Die : Die();                  break;
            case UserCommand.Type.Resurrect : Resurrection();   break;

            case UserCommand.Type.SS_PanelChange : PanelChange(); break;
        }
    }
    
    /// <summary>
    /// Switches the model to the clip for type. A request for the current type is ignored, and IDLE
    /// is ignored while CONTINUE is current, which keeps a dead body in its death pose until REBORN
    /// or another clip is requested.
    /// </summary>
    void PlayAnimation(AnimType type) {
        if (type == m_curAnim) {
            return;
        }

        Animation rnrAnim = m_model.animation;
        // The damage clip's speed goes back to 1 on every change, so only a DAMAGE request plays
        // it at half speed.
        rnrAnim["ch_mo_damage"].speed = 1.0f;
        m_isCheckAnimFinished = false;

        switch(type)
        {
            case AnimType.IDLE :
                if (m_curAnim == AnimType.CONTINUE) {
                    return;
                }
                rnrAnim.Play("ch_mo_wait");
                break;
            case AnimType.ATTACK :
                rnrAnim.Play("ch_mo_attack");
                //気休めでチェックしている
                //たまに挙動がおかしくなるので、他がおわったら、IDLEへ戻す
                m_isCheckAnimFinished = true;
                break;
            case AnimType.DAMAGE :
                rnrAnim["ch_mo_damage"].speed = 0.5f;
                rnrAnim.Play("ch_mo_damage");
                //気休めでチェックしている
                m_isCheckAnimFinished = true;
                break;
            case AnimType.DIE : 
                rnrAnim.CrossFade("ch_mo_death");
                break;
            case AnimType.CONTINUE : break; //DIE中、特に何もしない
            case AnimType.ESCAPE : 
                rnrAnim.CrossFade("ch_mo_escape2");
                break;
            case AnimType.REBORN :
                rnrAnim.CrossFade("ch_mo_reborn");
                break;
            case AnimType.SPECIAL_SKILL : 
                rnrAnim.Play("ch_mo_spskill");
                break;
            case AnimType.LOGIN :
                // LOGIN shares the reborn clip, whose length also times the login in Login.
                rnrAnim.CrossFade("ch_mo_reborn");
                break;
            default :   //無視 
                break;
        }
        
        m_preAnim = m_curAnim;
        m_curAnim = type;
    }
        
    /// <summary>
    /// Runs every frame for the object's life. When the current clip asked for the check and no
    /// AnimationState is enabled any more, it plays the wait clip, so an attack or damage clip
    /// never leaves the model frozen.
    /// </summary>
    IEnumerator CheckAnimationState(){
        while (true) {
            if (m_isCheckAnimFinished && m_model != null) {
                bool allFinished = true;
                foreach(AnimationState anim in m_model.animation){
                    if(anim.enabled) {
                        allFinished = false;
                        break;
                    }
                }
                if(allFinished){
                    m_model.animation.Play("ch_mo_wait");
                }
            } 
            yield return null;

        }
        
    }
    
    /// <summary>
    /// Shows the reborn effect on the avatar, switches to idle after 1 s, removes the effect 0.5 s
    /// later and then flags the end for updateAction.
    /// </summary>
    IEnumerator ResurrectAction()
    {
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_reborn"));
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        
        yield return new WaitForSeconds(1.0f);
        PlayAnimation(AnimType.IDLE);

        yield return new WaitForSeconds(0.5f);
        Destroy(obj);

        m_isResurrectEnd = true;
    }

    IEnumerator PanelChangeAction()
    {
        GameObject auraObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_aura_spskill_body"));
        GameObject wpnObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_aura_spskill_weapon"));
        
        auraObj.transform.parent = transform;
        wpnObj.transform.parent = m_weaponRoot.transform;
        
        auraObj.transform.localPosition = Vector3.zero;
        wpnObj.transform.localPosition = Vector3.zero;
        
        // Waits until no clip on the model is playing, which covers the special skill clip and any
        // crossfade.
        while(m_model.animation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        Destroy(auraObj);
        Destroy(wpnObj);

        PlayAnimation(AnimType.IDLE);
        m_isPanelChangeEnd = true;
    }
    #endregion


    /// <summary>
    /// The effects are created once and parented to m_effectRoot; later calls only reactivate them,
    /// and HideStunEffect only deactivates them.
    /// </summary>
    public void ShowStunEffect()
    {
        if (m_stunCircle == null) {
            m_stunCircle = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_magiccircle"));
            m_stunCircle.transform.parent = m_effectRoot.transform;
            
            m_stunCircle.transform.localPosition = Vector3.zero;
            m_stunCircle.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            m_stunCircle.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));
        } else {
            m_stunCircle.SetActive(true);
        }        
        if (m_stunAura == null) {
            m_stunAura = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_ch_aura_attack_body"));
            m_stunAura.transform.parent = m_effectRoot.transform;
            m_stunAura.transform.localPosition = Vector3.zero;
            m_stunAura.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            m_stunAura.transform.localRotation = Quaternion.identity;
        } else {
            m_stunAura.SetActive(true);
        }
    }
	
	/// <summary>
	/// Show and Hide toggle only the skinned mesh renderer; the name tag, shadow and effects are
	/// unaffected.
	/// </summary>
	public void Show()
	{
		if( m_skinnedMeshRenderer != null ) {
			m_skinnedMeshRenderer.enabled = true;
		}
	}
	
	public void Hide()
	{
		if( m_skinnedMeshRenderer != null ) {
			m_skinnedMeshRenderer.enabled = false;
		}
	}

    public void HideStunEffect()
    {
        if( m_stunCircle != null ) {
            m_stunCircle.SetActive(false);
        }
        if( m_stunAura != null ) {
            m_stunAura.SetActive(false);
        }
    }
    
    public void ShowDamageEffect(float delaySec) {
        StartCoroutine( ShowDamageEffectCoroutine(delaySec));
    }
    	
	
    /// <summary>
    /// Optionally waits delaySec, may spawn an element hit effect, and then plays the damage clip.
    /// </summary>
    IEnumerator ShowDamageEffectCoroutine(float delaySec) {
        if (delaySec > 0.0f)
        {
            yield return new WaitForSeconds(delaySec);
        }
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        // The hit effect spawns only when the quest's raidApkMinVer is 185 or less. It follows the
        // first enemy's attr, uses fire for any value other than water, fire or thunder, and
        // removes itself after 3 s.
        if (questData.raidApkMinVer <= 185)
        {
            int attr = EL_Singleton<EnemyManager>.GetInstance().enemys[0].param.attr;
            string attackEffectPath = "Prefabs/Battle/RaidBattle/eff_dmg_thunder";
            switch (attr)
            {
                case (int)Utility.COLOR.WATER: attackEffectPath = "Prefabs/Battle/RaidBattle/eff_dmg_water"; break;
                case (int)Utility.COLOR.FIRE: attackEffectPath = "Prefabs/Battle/RaidBattle/eff_dmg_fire"; break;
                case (int)Utility.COLOR.THUNDER: attackEffectPath = "Prefabs/Battle/RaidBattle/eff_dmg_thunder"; break;
                default: attackEffectPath = "Prefabs/Battle/RaidBattle/eff_dmg_fire"; break;
            }
            GameObject damageEffectObj = (GameObject)GameObject.Instantiate(Resources.Load(attackEffectPath));
            damageEffectObj.transform.parent = m_effectRoot.transform;
            Utils.InitTransform(damageEffectObj.transform);
            Destroy(damageEffectObj, 3.0f);
        }
        PlayAnimation(AnimType.DAMAGE);
        // RESURRECT and ATTACK keep their state so that their end flags still return them to IDLE;
        // any other state becomes DAMAGE.
        if (m_state != State.RESURRECT && m_state != State.ATTACK) {
            m_state = State.DAMAGE;
        }
    }
	
	/// <summary>
	/// Debug text with the member ID, the state and each queued command type, one per line.
	/// </summary>
	public string DumpMemberInfo()
	{
		string dumpText = String.Empty;
		
		dumpText += "memberID : " + m_memberID.ToString() + Environment.NewLine;
		dumpText += "state : " + m_state + Environment.NewLine;
		
		for(int i = 0;i < m_commandList.Count; i++) {
			dumpText += "cmd [" + i + "] : " + m_commandList[i].m_type + Environment.NewLine;
		}
		
		return dumpText;
	}

    public void SetColor(Color color) {
        // Sets _SubColor on m_modelShader's renderer material; Initialize passes the colour given
        // by its caller.
        m_modelShader.renderer.material.SetColor("_SubColor", color);
    }
    /// <summary>
    /// Changes only the first material's _MultColor, and does nothing when Awake found no
    /// SkinnedMeshRenderer.
    /// </summary>
    private void SetMulColor(Color color) {
        SkinnedMeshRenderer smr = m_skinnedMeshRenderer;
        if (smr == null)
        {
            return;
        }
        if (smr.materials == null)
        {
            return;
        }
        smr.materials[0].SetColor("_MultColor", color);
    }
	
    public long GetMemberID() {
        return m_memberID;
    }
	
    public int GetLocalID() {
        return m_localID;
    }
	
    public long GetLoginTime() {
        return m_loginTime;
    }
    
    public Vector3 GetInitialPosition() {
        return m_initialPosition;
    }

    public Quaternion GetInitialRotate() {
        return m_initialRotate;
    }
	
    /// <summary>
    /// True in every state except ATTACK, so it also reports true while dead, damaged or logging
    /// in.
    /// </summary>
    public bool IsAtkEnd() { return (m_state == State.ATTACK)? false : true; }
	
    /// <summary>
    /// True from the moment RequestLogout is called, even while the logout command is still queued.
    /// </summary>
    public bool IsLogout() { return m_isReqLogout; }
}
