/*
 * Drives one enemy on the defence event map. Initialize uses server times to work out how far
 * along its path the enemy should be, spawns its model, shapes its capsule collider and gets an
 * info window through a callback. Update then runs a state machine: IDLE waits for the next
 * scheduled move and throws shells in the meantime, MOVE walks one path segment, and READY waits
 * at the path end. There it plays an attack once its end time passes; if that time passes earlier,
 * or RequestDie is called, it plays a death clip instead, and either way it then destroys itself.
 * Hits send a battle request for this room and enemy.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キャラクター制御クラス
/// </summary>
public class DefenceCharaCtrl : DefenceHitCollider
{
	public enum ModelType
	{
		Small,
		BigMan,
		Bird,
		Max
	}

	enum State
	{
		IDLE,
		IDLE_ATTACK,
		APPEAR,
		MOVE,
		READY,
		ATTACK,
		DIE,
		END,
		MAX,
	}

	[SerializeField]
	LineRenderer m_line;

	/// <summary>
	/// Seconds of real time one path segment takes at normal speed.
	/// </summary>
	static readonly float MOVE_TIME = 3;

	Vector3 m_lineBasePos;
	Vector3 m_lineTargetPos = Vector3.zero;

	GameObject m_model;
	DefenceEnemy m_enemyModel;
	State m_state;
	DefenceEnemyData.SymbolType m_symbolType;

	bool m_isPlayAnim;
	int m_enemyID;
	long m_roomID;

	DefenceField.PathType m_moveType;
	int m_moveNo;
	double m_attackTime;
	float m_moveTime;
	int m_moveCount;
	float m_timer;
	float m_totalTimer;
	System.DateTime m_startTime;
	System.DateTime m_endTime;
	System.DateTime m_nextTime;
	bool m_isIdleAttack;
	DefenceEnemyShell m_attackShell;
	public Vector3 oldPos = Vector3.zero;

	DefenceEnemyWindow m_infoWindow;

	/// <summary>
	/// Called with this object and an offset; Initialize takes the DefenceEnemyWindow from the
	/// object it returns.
	/// </summary>
	System.Func<GameObject, Vector3, GameObject> m_hitCallBack;

    DefenceField m_field;
    
    // 残り時間から現在の経路番号を求める
    int GetCurrentPathNo(double restMin)
    {
        // The elapsed share of the total time picks the node. With 60 minutes in total, 15
        // remaining and 8 nodes, rate is 0.75 and the result is node 6.
        double a = (m_endTime - m_startTime).TotalMinutes;
        int len = m_field.getPathData(m_moveType, m_moveNo).GetPathCount();
        float rate = (float)(1d - restMin / a);

        return (int)(len * rate);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(int enemyID, long roomID, int nowHP, int maxHP, DefenceEnemyData.SymbolType symbolType, DefenceEnemyData.DifficultType difficultType, DefenceField.PathType moveType, int moveNo, System.DateTime startTime, System.DateTime endTime, DefenceField field, bool isSceneOver, System.Func<GameObject, Vector3, GameObject> cb)
    {
        System.TimeSpan span = endTime - EL_Singleton<DefenceManager>.GetInstance().GetNowTime();
        double min = span.TotalMinutes;
        double totalMinute = (endTime - startTime).TotalMinutes;
        if (isSceneOver)
		{
			m_state = State.IDLE;
        }
		else
		{
			m_state = State.APPEAR;
		}
        m_enemyID = enemyID;
        m_roomID = roomID;
        m_field = field;
        m_symbolType = symbolType;
        m_moveType = moveType;
        m_moveNo = moveNo;
        
        m_attackTime = min;
        // 移動時間設定
        m_moveTime = (float)(totalMinute / field.getPathData(m_moveType, m_moveNo).GetPathCount());

        m_startTime = startTime;
        m_endTime = endTime;

        // 現在地を求める
        m_moveCount = GetCurrentPathNo(min);

        float timer = 0;		// 移動位置設定処理
        // 残り時間から現在地を割り出し、続きから
        gameObject.transform.localPosition = m_field.getPathData(m_moveType, m_moveNo).GetPathTarget(m_moveCount, timer);

        // The next move is due at the start of the following node's time slot. With count 6 and
        // 7.5 minutes per node, that is 45 minutes after the start time.
        m_nextTime = m_startTime.AddMinutes(m_moveCount * m_moveTime);
		m_hitCallBack = cb;
		m_isPlayAnim = true;

		// The array is indexed by ModelType, so its order must match the enum: Small, BigMan,
		// Bird.
		string[] modelList = {
			"ev_enemy00_little",
			"ev_enemy01_bigman",
			"ev_enemy02_bird",
		};
		ModelType type = ModelType.Small;
		// SKY enemies use the bird model, BOSS enemies the big model, and all others the small
		// one.
		if(m_symbolType == DefenceEnemyData.SymbolType.SKY)
		{
			type = ModelType.Bird;
		}
		else if(m_symbolType == DefenceEnemyData.SymbolType.BOSS)
		{
			type = ModelType.BigMan;
		}
        // モデル生成
		m_model = Instantiate(Resources.Load("Models/EventMap/" + modelList[(int)type])) as GameObject;
		m_model.transform.parent = gameObject.transform;
		m_model.transform.localPosition = Vector3.zero;
        m_model.transform.localRotation = Quaternion.identity;

		m_enemyModel = m_model.GetComponent<DefenceEnemy>();

		var collider = GetComponent<CapsuleCollider>();
		switch(type)
		{
		// With height 0, which is below twice the radius, the capsule acts as a sphere. Direction
		// 1 is the Y axis and direction 0 is the X axis.
		case ModelType.Small:
			collider.center = new Vector3(0, 4, 0);
			collider.radius = 4;
			collider.height = 0;
			collider.direction = 1;
			break;
		case ModelType.BigMan:
			collider.center = new Vector3(0, 10, 0);
			collider.radius = 4;
			collider.height = 18;
			collider.direction = 1;
			break;
		case ModelType.Bird:
			collider.center = new Vector3(0, 2, 0);
			collider.radius = 2;
			collider.height = 10;
			collider.direction = 0;
			break;
		}
		m_infoWindow = (DefenceEnemyWindow)m_hitCallBack(gameObject, Vector3.zero).GetComponent(typeof(DefenceEnemyWindow));
		m_infoWindow.setDifficult(difficultType);
		m_infoWindow.setRestTime(min);
		// The float cast prevents integer division, which would give 0 for any HP below the
		// maximum.
		m_infoWindow.setGauge((float)nowHP / maxHP);
	}

	public void UpdateEnemyInfo(int nowHP, int maxHP, double restMin)
	{
        if (m_infoWindow != null)
		{
			m_infoWindow.setRestTime(restMin);
			m_infoWindow.setGauge((float)nowHP / maxHP);
		}
	}

	public void SetWindowDepth(float z)
	{
		// There is no null check, so this works only while the window exists, that is, before
		// DestroyEnemyWindow.
		m_infoWindow.SetDepth(z);
	}

	void Start()
	{
		oldPos = transform.position;
	}

	void Update()
	{
		m_totalTimer += Time.deltaTime;
		// END and MAX have no case, so the enemy does nothing while it waits to be destroyed.
		switch(m_state)
		{
		case State.IDLE:
			UpdateIdle();
			break;
		case State.IDLE_ATTACK:
			UpdateIdleAttack();
			break;
		case State.APPEAR:
			UpdateAppear();
			break;
		case State.MOVE:
			UpdateMove();
			break;
		case State.READY:
			UpdateReady();
			break;
		case State.DIE:
			UpdateDie();
			break;
		case State.ATTACK:
			UpdateAttack();
			break;
		}
		UpdateUI();
		// Recorded after the state update, so the next UpdateMove compares its new position with
		// this frame's position.
		oldPos = transform.position;
	}

	void UpdateIdle()
	{
        // The end-time check comes first, so an enemy whose time runs out before it reaches READY
        // dies instead of moving.
        if (m_endTime.CompareTo(EL_Singleton<DefenceManager>.GetInstance().GetNowTime()) < 0)
		{
			DestroyEnemyWindow();
			m_state = State.DIE;
			m_isPlayAnim = true;
		}
        else if (EL_Singleton<DefenceManager>.GetInstance().GetNowTime().CompareTo(m_nextTime) >= 0) {
			m_state = State.MOVE;
			m_isPlayAnim = true;
			m_timer = 0;

		} else {
			// The pose is set once on entering IDLE, then control passes to IDLE_ATTACK. The time
			// checks above are not made again until a shell lands and the state returns to IDLE.
			if(m_isPlayAnim)
			{
				if(m_symbolType == DefenceEnemyData.SymbolType.SKY)
				{
					// Checking first avoids restarting the walk clip for flying enemies.
					if(!m_model.animation.IsPlaying("walk"))
						m_model.animation.CrossFade("walk");
				}
				else if(m_symbolType == DefenceEnemyData.SymbolType.BOSS)
				{
					m_model.animation.CrossFade("throws");
				}
				else
				{
					m_model.animation.CrossFade("idle");
				}
				m_isPlayAnim = false;
				m_isIdleAttack = false;
				m_state = State.IDLE_ATTACK;
			}
		}
	}

	void UpdateIdleAttack()
	{
		if(m_isIdleAttack == false)
		{
			if(m_symbolType == DefenceEnemyData.SymbolType.BOSS)
			{
				// The boss waits until its throws clip reaches the given time before releasing the
				// shell; the others release it at once.
				CreateEnemyShell(0.26315789473684212f);
			}
			else
			{
				CreateEnemyShell(0);
			}
		}
	}

	/// <summary>
	/// 投擲物を生成
	/// </summary>
	void CreateEnemyShell(float time)
	{
		// With no throws clip the shell fires on the first call. Setting m_isIdleAttack stops
		// UpdateIdleAttack from firing again until the shell lands.
		if(m_enemyModel.animation["throws"] == null || m_enemyModel.animation["throws"].time >= time)
		{
			m_isIdleAttack = true;
        	m_attackShell = ((GameObject)Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceEnemyShell"))).GetComponent<DefenceEnemyShell>();
			m_attackShell.transform.parent = gameObject.transform;
			m_attackShell.transform.position = m_enemyModel.GetRightHand().transform.position;
			m_attackShell.transform.localScale = Vector3.one;

            float len = m_field.getPathData(m_moveType, m_moveNo).GetPathCount();
			// Flight time shrinks as the enemy advances, with a floor of 0.5 s. With 8 nodes it is
			// 0.75 s at node 6, and 0.375 s at node 7, which rises to 0.5 s.
			float shellTime = Mathf.Max(3f * (len - m_moveCount) / len, 0.5f);
			// The integer overload excludes the maximum, so one of attack points 0 to 4 is chosen.
			Vector3 atkPt = m_field.GetAttackPoint((Random.Range(0, 5)));
			// The control point is halfway to the target and raised by up to 10 units, scaled by
			// the remaining path share, plus 0, 1 or 2 at random. The arc flattens near the end of
			// the path.
			Vector3 mid = (atkPt - m_attackShell.transform.position) / 2 + Vector3.up * (10f * ((len - m_moveCount) / len) + Random.Range(0, 3));
			Vector3[] path = {
				m_attackShell.transform.position,
				m_attackShell.transform.position + mid,
				atkPt,
			};
			m_attackShell.Initialize(path, shellTime, () =>
			{
				GameObject effect = Instantiate(Resources.Load("Prefabs/Battle/Effect/AttackThunderOneshot")) as GameObject;
                effect.transform.parent = m_field.transform;
                effect.transform.position = atkPt;
                effect.transform.localScale = new Vector3(0.05f,0.05f,0.05f);
                effect.layer = LayerMask.NameToLayer("MyChara");

				m_isIdleAttack = false;
				// The state is reset only if it is still IDLE_ATTACK, so a shell landing after
				// death or another change leaves that state alone.
				if(m_state == State.IDLE_ATTACK)
				{
					m_state = State.IDLE;
					m_isPlayAnim = true;
				}
			});
		}
	}

	void UpdateAppear()
	{
		string name;
		if(m_symbolType == DefenceEnemyData.SymbolType.BOSS)
		{
			name = "barth";
		}
		else
		{
			name = "damage";
		}
		if(m_isPlayAnim)
		{
			m_model.animation.Play(name);
			m_isPlayAnim = false;
		}
		// The state advances once the clip's time reaches its length.
		if (m_model.animation[name].time >= m_model.animation[name].length)
		{
			m_state = State.IDLE;
			m_isPlayAnim = true;
		}
	}

	void UpdateMove()
	{
		if(m_isPlayAnim)
		{
			if(m_symbolType == DefenceEnemyData.SymbolType.BOSS)
			{
				m_model.animation.CrossFade("walk_writable");
			}
			else
			{
				m_model.animation.CrossFade("walk");
			}
			m_isPlayAnim = false;
		}
        // Progress within the segment is m_timer divided by 3 s. On the last frame it can be 1 or
        // slightly above before the segment closes.
        var pos = m_field.getPathData(m_moveType, m_moveNo).GetPathTarget(m_moveCount, m_timer / MOVE_TIME);
        gameObject.transform.localPosition = pos;
		// 終了
		if (m_timer >= MOVE_TIME)
		{
			m_state = State.IDLE;
			m_isPlayAnim = true;
			m_timer = 0;
			m_moveCount++;
			m_nextTime = m_startTime.AddMinutes(m_moveCount * m_moveTime);
            // Reaching the second-to-last index finishes the path, since the last segment runs
            // from that node.
            if (m_moveCount >= m_field.getPathData(m_moveType, m_moveNo).GetPathCount() - 1)
             {
				m_state = State.READY;
            }
		}
        else
        {
            
            // 移動速度補正
            float time = 1f;
            if ( m_field.getPathData(m_moveType, m_moveNo).getNodeType(m_moveCount) == DefencePathNode.Type.SPEED)
            {
                // A SPEED node's parameter divides the rate. A parameter of 2 gives 0.5, so that
                // segment takes 6 s.
                time = 1f / m_field.getPathData(m_moveType, m_moveNo).getNodeParam(m_moveCount);
            }
            // 移動処理
            m_timer += Time.deltaTime * time ;
        }
		
		if(oldPos != transform.position)
		{
			// The enemy faces its movement direction turned 180 degrees about the up axis. It is
			// skipped when it did not move, since LookRotation needs a non-zero vector.
			transform.rotation = Quaternion.LookRotation(transform.position - oldPos)
 * Quaternion.AngleAxis(180, Vector3.up);
		}
	}

	void UpdateReady()
	{
		if(m_isPlayAnim)
		{
			// Flying paths keep their current clip while waiting.
			if(m_moveType != DefenceField.PathType.SKY)
			{
				m_model.animation.CrossFade("idle");
			}
			m_isPlayAnim = false;
		}
		if (m_endTime.CompareTo(EL_Singleton<DefenceManager>.GetInstance().GetNowTime()) < 0)
		{
			DestroyEnemyWindow();
			m_state = State.ATTACK;
			m_isPlayAnim = true;
		}
	}

	/// <summary>
	/// The attack and death states each play their clip once and destroy the object when it ends.
	/// </summary>
	void UpdateAttack()
	{
		if(m_isPlayAnim)
		{
			m_model.animation.CrossFade("attack");
			m_isPlayAnim = false;
		}
		if (m_model.animation["attack"].time >= m_model.animation["attack"].length)
		{
			m_state = State.END;
			Destroy(gameObject);
		}
	}

	void UpdateDie()
	{
		if(m_isPlayAnim)
		{
			m_model.animation.CrossFade("dead");
			m_isPlayAnim = false;
		}
		if (m_model.animation["dead"].time >= m_model.animation["dead"].length)
		{
			m_state = State.END;
			Destroy(gameObject);
		}
	}

	void UpdateUI()
	{
        if (m_infoWindow != null)
        {
            var span = (m_endTime - EL_Singleton<DefenceManager>.GetInstance().GetNowTime());
            double min = span.TotalMinutes;
            // Clamped so the window never shows negative time after the end time.
            if (min < 0)
            {
                min = 0;
            }
            m_infoWindow.setRestTime(min);
        }
	}

	public void StartLine(Vector3 targetPos)
	{
		m_lineBasePos = gameObject.transform.position;
		m_lineTargetPos = targetPos;
		// Matching the height keeps the drawn line level with the enemy.
		m_lineTargetPos.y = gameObject.transform.position.y;
		m_line.SetPosition(0, m_lineBasePos);
		m_line.SetPosition(1, m_lineTargetPos);
	}

	/// <summary>
	/// アニメ
	/// </summary>
	IEnumerator LoopAnim()
	{
		// A random 0 to 0.99 s delay, then an endless ping-pong bob of 0.5 units every 0.4 s.
		float waitTime = (float)Random.Range(0, 100) / 100f;
		yield return new WaitForSeconds(waitTime);
		iTween.MoveBy(gameObject, iTween.Hash("y", 0.5f, "time", 0.4f, "isLocal", true, "easeType", iTween.EaseType.easeOutQuad, "loopType", iTween.LoopType.pingPong));
	}

    // 相手側からの消滅要請
    public void RequestDie()
    {
        // 複数回やらない
        if (m_state == DefenceCharaCtrl.State.READY
            || m_state == DefenceCharaCtrl.State.DIE
            || m_state == DefenceCharaCtrl.State.END)
        {
            // READY, DIE and END ignore the request, so an enemy waiting at the path end cannot be
            // killed this way, but one in ATTACK still switches to DIE.
            return;
        }

        DestroyEnemyWindow();
        m_state = DefenceCharaCtrl.State.DIE;
        m_isPlayAnim = true;
    }

	public override void OnHit(Vector3 pos)
	{
		// Hits are ignored while the manager is in its CHANGE state.
		if (EL_Singleton<DefenceManager>.GetInstance().GetState() == DefenceManager.State.CHANGE)
		{
			return;
		}

		RequestBattleWindow();
	}

	void CreateEnemyWindow()
	{
		Vector3 offset = new Vector3(0, 2.5f, 0);
		// Asks the callback for a window 2.5 units above the enemy; the returned object is not
		// kept.
		m_hitCallBack(gameObject, offset);
	}

	void DestroyEnemyWindow()
	{
		if (m_infoWindow != null)
		{
			m_infoWindow.RequestDestroy();
			// Nulling the reference makes UpdateUI and UpdateEnemyInfo skip the window afterwards.
			m_infoWindow = null;
		}
		// Disabling the collider stops further hits, and so further battle requests, once the
		// enemy is finishing.
		collider.enabled = false;
	}

	void RequestBattleWindow()
	{
		if (EL_Singleton<DefenceManager>.GetInstance() != null)
		{
			((DefenceMain)EL_Singleton<DefenceManager>.GetInstance().GetSceneObj()).GetUI().SetBottomButtonBlock(true);
			((DefenceMain)EL_Singleton<DefenceManager>.GetInstance().GetSceneObj()).GetUI().SetBackButtonBlock(true);
			// The bottom and back buttons are blocked before the request is sent.
			EL_Singleton<DefenceManager>.GetInstance().RequestBattle(m_roomID, m_enemyID);
		}
	}
}
