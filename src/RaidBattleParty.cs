/*
 * Manages up to four party-member avatars in a raid battle. AddUser spawns a RaidAvatar under this
 * object, using a slot taken from a stack of local IDs, and DelUser returns that slot once the
 * avatar's logout callback runs. Each avatar's position and rotation come from fixed per-slot
 * tables, unless the battle map supplies an avatar root for the member's turn number, matched
 * through the list built by PrepareTransformIndexList. Most other methods find members by ID and
 * forward a request, or apply one call to every avatar. Initialize must run before AddUser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidBattleParty : MonoBehaviour
{
	/// <summary>
	/// Snapshot of one member's state, built fresh by GetMemberList so callers never touch the
	/// RaidAvatar directly.
	/// </summary>
	public class MemberInfo
	{
		public long memberID;
        public long loginTime;
        public bool isLogout;
        public QuizManager.State quizState;
	}	

	public const int DISPLAY_PARTY_MAX = 4;
    public const int INVALID_TRANSFORM_INDEX = -1;

	[SerializeField]
	private GameObject	m_memberRoot;

	//RaidAvatarのリスト　SearchMemberDataByIDの結果と合わせて位置、足元のエフェクトの色を決める
	private List<RaidAvatar>		m_member = new List<RaidAvatar>();
	//モンスター襲来時のポジションに割り当てるリスト
	private Stack<int>	m_localIDStack = new Stack<int>();
    //キャメラポジンションにセットするリスト
    private List<int> m_memberTurnNoList;

	//ポジション
	public static readonly Vector3[] TBL_POSITION = new Vector3[]{
		new Vector3(-1.39f, -0.15f,  -9.43f),
		new Vector3( 1.33f, -0.15f,  -9f),
		new Vector3(-2.97f, 0, -6.49f),
		new Vector3( 2.97f, 0, -6.87f),
	};

	//回転
	public static readonly Vector3[] TBL_ROTATE = new Vector3[]{
		new Vector3(0, 0, 0),
		new Vector3(0, -5, 0),
		new Vector3(0, 10, 0),
		new Vector3(0, -8, 0),
	};

	//足元エフェクトの色（赤、黄、緑、青、紫）
	public static readonly Color[] TBL_COLOR = new Color[]{
		new Color(195/255.0f, 39/255.0f, 39/255.0f),
		new Color(255/255.0f, 215/255.0f,   6/255.0f),
		new Color(  5/255.0f, 185/255.0f,  58/255.0f),
		new Color(  0/255.0f, 108/255.0f, 188/255.0f),
		new Color(188/255.0f,   0/255.0f, 188/255.0f),
	};

    /// <summary>指定したプレイヤーのボスキャラにおける地面上での座標を取得する</summary>
    public Vector3 GetMemberPos(long memberID)
	{
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID){
				return member.GetInitialPosition();
			}
		}

		// An unknown ID returns Vector3.zero, which looks the same as a member standing at the
		// origin.
		return Vector3.zero;
	}

    /// <summary>指定したプレイヤーのボスキャラにおけるオイラー回転量を取得する</summary>
    public Vector3 GetMemberRot(long memberID)
	{
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID){
				var rot = member.GetInitialRotate();
				return rot.eulerAngles;
			}
		}

		return Vector3.zero;
	}

	public int GetMemberLocalID(long memberID)
	{
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID){
				return member.GetLocalID();
			}
		}

		// -1 marks an ID not in the party. Valid local IDs run from 0 to 3.
		return -1;
	}

	public RaidAvatar GetAvatar(long memberID)
	{
		foreach (var member in m_member){
			if (member.GetMemberID() == memberID){
				return member;
			}
		}
		return null;
	}
	public void Initialize()
	{
		// Pushes 0 through 3, so the first avatar added gets local ID 3, the next gets 2, and so
		// on.
		for(int i=0; i<DISPLAY_PARTY_MAX; ++i)
		{
			m_localIDStack.Push(i);
		}
	}

    /// <summary>キャメラ位置配列のペア形成</summary>
    public void PrepareTransformIndexList()
    {
        m_memberTurnNoList = new List<int>();
        {
            // Turn numbers 0 to 4 are listed, and the local player's turn number is removed below,
            // so a turn number's index in this list becomes its avatar-root index. Example: if my
            // turnNo is 1, the list becomes [0,2,3,4] and turnNo 3 maps to root 2. If RaidManager
            // is missing, all five entries stay.
            int size = 5;
            for (int i = 0; i < size; i++)
            {
                m_memberTurnNoList.Add(i);
            }
        }

        RaidManager raidMgr = EL_Singleton<RaidManager>.GetInstance();
        if (raidMgr == null)
        {
            return;
        }

        RaidManager.RaidMemberCtrlData myData = raidMgr.GetMyData();
        if (myData != null)
        {
            if (m_memberTurnNoList.Contains(myData.turnNo))
            {
                m_memberTurnNoList.Remove(myData.turnNo);
            }
        }
    }

    /// <summary>キャメラ位置のs配列とのペア形成</summary>
    private int SearchTransformIndexByTurnNo( int turnNo )
    {
        // Before PrepareTransformIndexList has run, or for the local player's own turn number,
        // this returns -1 and callers keep the table placement.
        if( m_memberTurnNoList == null)
        {
            return INVALID_TRANSFORM_INDEX;
        }

        int listSize = m_memberTurnNoList.Count;
        for( int i = 0; i < listSize; i++ )
        {
            if( m_memberTurnNoList[i] == turnNo )
            {
                return i;
            }
        }       
        return INVALID_TRANSFORM_INDEX;
    }

    /// <summary>プレイヤーのキャラ追加</summary>
    /// <param name="memberID">対象プレイヤーのID</param>
    /// <param name="loginTime">対象プレイヤーのログイン時刻</param>
    /// <param name="_atkAction">対象プレイヤーの動作時に呼び出す処理</param>
    /// <param name="_incorrect">動作処理が失敗した場合に呼び出す処理</param>
    public bool AddUser(long memberID, long loginTime, Action<RaidDamageInfo> _atkAction, Action _incorrect)
	{
		// An ID that is already present counts as success and spawns no second avatar.
		foreach(RaidAvatar member in m_member)
		{
			if (member.GetMemberID() == memberID)
			{
				return true;
			}
		}

		// A full party of four returns false without using up a slot.
		if(m_member.Count >= DISPLAY_PARTY_MAX)
		{
			return false;
		}

		// The local ID indexes TBL_POSITION, TBL_ROTATE and TBL_COLOR and names the container
		// object.
		int newIndex = m_localIDStack.Pop();

		//生成するのに場所わからないと後から消せないよね
		Vector3 pos			 = TBL_POSITION[newIndex];
		Quaternion rotation = Quaternion.Euler(TBL_ROTATE[newIndex]);

        BattleField battleField = EL_Singleton<BattleField>.GetInstance();
        Transform avatorRoot = null;
        if (battleField != null)
        {
            // The map's avatar root replaces the table placement only when the battle field, the
            // member's data and the root all exist.
            RaidManager.RaidMemberCtrlData ctrlData = EL_Singleton<RaidManager>.GetInstance().SearchMemberDataByID(memberID);
            if(ctrlData != null)
            {
                int tnIndex = SearchTransformIndexByTurnNo(ctrlData.turnNo);
                if(tnIndex != INVALID_TRANSFORM_INDEX)
                {
                    avatorRoot = battleField.CurrentRaidMap.GetAvatarRoot(tnIndex);
                    if (avatorRoot != null)
                    {
                        pos = avatorRoot.position;
                        rotation = avatorRoot.rotation;
                    }
                }
            }
        }
        

		UnityEngine.Object avatarModel	= null;

        // avatarModel is always null here, so the model always comes from GameManager's resource
        // holder.
        if (avatarModel == null)
		{
			var gameManager	= EL_Singleton<GameManager>.GetInstance();
			if(gameManager.ResourceHolderAvatarModel != null)
			{
				avatarModel = gameManager.ResourceHolderAvatarModel.Resource;
			}
		}

		RaidAvatar memberInstance = null;
		// Each avatar sits inside its own container under this object. The model instance is a
		// child of the container at unit scale.
		GameObject memberObj = new GameObject("Avatar_" + newIndex);
		memberObj.transform.parent = transform;

		//キャラ生成＆配置
		GameObject avatar = (GameObject)UnityEngine.Object.Instantiate(avatarModel);
		avatar.SetActive(true);
		avatar.transform.parent	= memberObj.transform;
		avatar.transform.localScale = Vector3.one;

        //姿勢はアバター本体に持たせたが座標はメンバー自身に持っていて設定してはならない
        memberInstance = memberObj.AddComponent<RaidAvatar>();
		// The first color follows the local ID. SetupMemberColor can later recolor the avatar by
		// turn number.
		memberInstance.Initialize(avatar, memberID, newIndex, loginTime, pos, rotation, TBL_COLOR[newIndex], _atkAction);

		//MemberInfoリストの更新
		bool ret = true;
		if(ret)
		{
			m_member.Add(memberInstance);
		}

		return true;
	}

	/// <summary>プレイヤーのキャラ削除</summary>
	/// <param name="memberID">対象プレイヤーのID</param>
	public void DelUser(long memberID)
	{
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID)
			{
                // The slot goes back on the stack and the entry leaves m_member only when
                // RequestLogout runs this callback, so until then the member still counts toward
                // the four-member limit.
                member.RequestLogout(()=>{
					m_localIDStack.Push(member.GetLocalID());

					m_member.Remove(member);
                });

				// Only the first avatar with the ID is logged out.
				break;
			}
		}
	}

    /// <summary>プレイヤーキャラに割当てられるTransformを設定する</summary>
    public void SetMemberTransformRoot()
    {
        var battleField = EL_Singleton<BattleField>.GetInstance();
        if(battleField == null)
        {
            return;
        }

        foreach(var member in m_member)
        {
            //生成するのに場所わからないと後から消せないよね
            Vector3 pos = TBL_POSITION[member.GetLocalID()];
            // Each member starts again from its slot's table placement, then takes the map root
            // for its turn number when one is found. Use this to reposition existing avatars, for
            // example after PrepareTransformIndexList.
            Quaternion rotation = Quaternion.Euler(TBL_ROTATE[member.GetLocalID()]);

            var ctrlData = EL_Singleton<RaidManager>.GetInstance().SearchMemberDataByID(member.GetMemberID());
            if (ctrlData != null)
            {
                int tnIndex = SearchTransformIndexByTurnNo(ctrlData.turnNo);
                if (tnIndex != INVALID_TRANSFORM_INDEX)
                {
                    var avatarRoot = battleField.CurrentRaidMap.GetAvatarRoot(tnIndex);
                    if (avatarRoot != null)
                    {
                        pos = avatarRoot.position;
                        rotation = avatarRoot.rotation;
                    }
                }
            }

            member.SetTransform(pos,rotation);
        }
    }

    /// <summary>
    /// プレイヤーキャラに割当てられるTurnNoに従ったており物設定をする
    /// </summary>
    public void SetupMemberColor()
    {
        RaidManager raidMgr = EL_Singleton<RaidManager>.GetInstance();
        if(raidMgr == null)
        {
            return;
        }
        foreach(var member in m_member)
        {
            if(member == null )
            {
                continue;
            }
            var ctrlData = raidMgr.SearchMemberDataByID(member.GetMemberID());
            if(ctrlData == null)
            {
                continue;
            }

            var turnNo = ctrlData.turnNo;            
            // Turn numbers 0 to 4 map to the five colors. Members with no data or an out-of-range
            // turn number keep their current color.
            if (turnNo >= 0 && turnNo < TBL_COLOR.Length)
            {
                member.SetColor(TBL_COLOR[turnNo],turnNo);
            }
        }
    }

	/// <summary>指定したプレイヤーキャラの起動</summary>
	/// <param name="memberID">対象プレイヤーのID</param>
	/// <param name="atkData">攻撃にまつわる引数</param>
	public void SetAttack(long memberID, RaidBattleQueue.CommandDataAttack atkData)
	{
		// There is no break here, so every entry with this ID receives the request, unlike the QTE
		// motion request below, which stops at the first match.
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID){
				member.RequestAttack(atkData);
			}
		}
	}
    /// <summary>QTEスキル使用のためキャラクターに準備を促す</summary>
    public void PrepareAttackMotionForQTE()
    {
        foreach(var member in m_member)
        {
            if(member != null)
            {
                member.PrepareAttackMotion();
            }
        }
    }

    /// <summary>指定したプレイヤーキャラのQTEスキル起動</summary>
    /// <param name="memberID">対象プレイヤーのID</param>
    /// <param name="targetPos">敵の座標</param>
    public void RequestAttackMotionForQTE(long memberID, Vector3 targetPos)
    {
        foreach (var member in m_member)
        {
            if (member.GetMemberID() == memberID)
            {
                member.PlayAttackMotionForQTE( targetPos );
                break;
            }
        }
    }
    /// <summary>QTEスキル使用終了後にキャラクターに準備を解除を促す</summary>
    public void EndAttackMotionForQTE()
    {
        foreach (var member in m_member)
        {
            if (member != null)
            {
                member.EndAttackMotionForQTE();
            }
        }
    }

    /// <summary>QTEスキル使用終了後にキャラクターに準備を解除を促す</summary>
    public void EndAttackMotionForQTEForMember( long memberID )
    {
        foreach (var member in m_member)
        {
            if (member.GetMemberID() == memberID)
            {
                member.EndAttackMotionForQTE();
            }
        }
    }

    /// <summary>指定したプレイヤーキャラの死亡</summary>
    /// <param name="memberID">対象プレイヤーのID</param>
    public void SetDie(long memberID)
	{
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID){
				member.RequestDie();
			}
		}
	}

    /// <summary>指定したプレイヤーキャラの復活</summary>
    /// <param name="memberID">対象プレイヤーのID</param>
    /// <returns>復活処理が成功したかを返す</returns>
    public bool SetContinue(long memberID, Action _complete )
	{
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID)
            {
				member.RequestResurrection(_complete);
				// Returns true as soon as the request is made, not when resurrection finishes.
				// _complete is handed to the avatar for that moment.
				return true;
            }
		}
        
        return false;
	}

    /// <summary>指定したプレイヤーキャラの共闘開始</summary>
    /// <param name="memberID">対象プレイヤーのID</param>
    public void SetCoopStart(long memberID)
	{
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID){
			}
		}
	}

    /// <summary>指定したプレイヤーキャラの共闘終了</summary>
    /// <param name="memberID">対象プレイヤーのID</param>
    public void SetCoopComplete(long memberID)
	{
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID){
			}
		}	
	}

    /// <summary>指定したプレイヤーキャラの蓄積スキル動作</summary>
    /// <param name="memberID">対象プレイヤーのID</param>
    public void SetSpSkill(long memberID, int _leaderAttr)
	{
		foreach(var member in m_member){
			if(member.GetMemberID() == memberID){
				member.RequestSpSkill(_leaderAttr);
			}
		}
	}

    /// <summary>全キャラクターの攻撃が終了したか?</summary>
    public bool IsMemberAttackEnd()
	{
		// An empty party counts as having finished attacking.
		foreach(var member in m_member){
            if(member.IsAtkEnd() == false){
				return false;
			}
		}

		return true;
	}

	/// <summary>コア回復エフェクトの開始通知</summary>
	public void InvokeEffectAura()
	{
		foreach (var member in m_member)
		{
			member.InvokeEffectAura();
		}
	}

	/// <summary>ダメージエフェクト表示</summary>
	/// <param name="delaySec">エフェクトの表示開始待ち時間[s]</param>
	public void ShowDamageEffect(float delaySec)
	{
		List<RaidManager.RaidMemberCtrlData> member = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
		for (int num = 0; num < member.Count; ++num)
		{
			var data = member[num];
			// Walks the manager's member data rather than m_member, skipping null or dead entries.
			// Members whose avatar was never spawned are skipped silently.
			if (data == null || data.isDied)
			{
				continue;
			}

			for (int index = 0; index < m_member.Count; ++index)
			{
				var memberCtrl = m_member[index];
				if (memberCtrl.GetMemberID() == data.memberID)
				{
					memberCtrl.ShowDamageEffect(delaySec);
					break;
				}
			}
		}
	}

	/// <summary>
	/// 全パーティメンバー表示
	/// </summary>
	public void ShowMemberAll()
	{
		foreach (var member in m_member)
		{
			member.Show();
		}
	}

	/// <summary>
	/// 全パーティメンバー非表示
	/// </summary>
	public void HideMemberAll()
	{
		foreach (var member in m_member)
		{
			member.Hide();
		}
    }

    /// <summary>
    /// Builds a new list on every call, so changes to the returned entries do not affect the
    /// avatars.
    /// </summary>
    public List<MemberInfo> GetMemberList()
    {
        List<MemberInfo> list = new List<MemberInfo>();

        foreach (var member in m_member)
        {
            MemberInfo memberInfo = new MemberInfo();
            memberInfo.memberID = member.GetMemberID();
            memberInfo.loginTime = member.GetLoginTime();
            memberInfo.isLogout = member.IsLogout();
            memberInfo.quizState = member.GetQuizState();

            list.Add(memberInfo);
        }

        return list;
    }

    public void DumpMember()
	{
	}

    /// <summary>
    /// メンバーのクイズの状態設定する
    /// </summary>
    public void SetMemberQuizState(long memberId,QuizManager.State state)
    {
        foreach (var member in m_member)
        {
            if (member.GetMemberID() == memberId)
            {
                member.SetQuizState(state);
                break;
            }
        }
    }

    /// <summary>
    /// 全メンバーのクイズの状態が引数のステータスかどうか返す
    /// </summary>
    public bool IsAllMemberQuizState(QuizManager.State state, long myId, bool ignoreMe = true)
    {
        bool isAllState = true;

        QuizManager qm = EL_Singleton<QuizManager>.GetInstance();

        List<MemberInfo> memberList = GetMemberList();

        foreach (var member in memberList)
        {
            // Logged-out members, the caller when ignoreMe is true, and members on QuizManager's
            // reconnect list are excluded from the check.
            if (member.isLogout)
            {
                continue;
            }

            if (ignoreMe && member.memberID == myId)
            {
                continue;
            }

            if (qm.isContainReconnectMemberList(member.memberID))
            {
                continue;
            }

            // One mismatch makes the result false. If every member is excluded, the result is
            // true.
            isAllState &= member.quizState == state;
        }

        return isAllState;
    }

	/// <summary>
	/// 経過時間レートを設定する
	/// </summary>
	public void SetupDeltaTimeRate(float rate)
	{
		foreach (var member in m_member)
		{
			member.SetupDeltaTimeRate(rate);
		}
	}

	/// <summary>
	/// 自分以外のパーティメンバを表示/非表示
	/// </summary>
	public void SetActiveAllAvator(bool isActive)
	{
		// Applies to every non-null avatar in m_member, including any avatar with the caller's own
		// ID.
		foreach (var member in m_member)
		{
			if (member == null)
			{
				continue;
			}
			member.SetActiveAvatorObject(isActive);
		}
	}
}
