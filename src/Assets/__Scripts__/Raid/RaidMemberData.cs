/*
 * Tracks up to four raid members by ID and login time, giving each a local slot number from a
 * stack that DelMember refills for reuse. Initialize must run before AddMember, or the stack is
 * empty and Pop throws.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class RaidMemberData : MonoBehaviour
{
	private readonly int MEMBER_MAX = 4;

	private Stack<int> m_localIDStack = new Stack<int>();
	private List<MemberData> m_memberManager = new List<MemberData>();

	public List<MemberData> GetMemberList(){ return m_memberManager; }

	public void Initialize()
	{
		// Pushes 0 through 3, so slots are handed out in the order 3, 2, 1, 0.
		for( int i = 0; i < MEMBER_MAX; i++ )
		{
			m_localIDStack.Push( i );
		}
	}

	/// <summary>
	/// メンバー追加
	/// </summary>
	/// <returns>すでにメンバーが存在していた場合 true 追加できなかった場合 false 追加できた場合 true</returns>
	public bool AddMember( long _id , long _time )
	{
		// An ID already present counts as success and takes no second slot.
		foreach( MemberData m_memberData in m_memberManager )
		{
			if( m_memberData.memberID == _id )
			{
				return true;
			}
		}

		if( MEMBER_MAX <= m_memberManager.Count )
		{
			return false;
		}

		MemberData memberData = new MemberData();
		memberData.memberID = _id;
		memberData.loginTime = _time;
		memberData.localID = m_localIDStack.Pop();
		m_memberManager.Add( memberData );

		return true;
	}

	/// <summary>
	/// メンバー削除
	/// </summary>
	/// <param name="_id"></param>
	public void DelMember( long _id )
	{
		foreach( MemberData m_memberData in m_memberManager )
		{
			if( m_memberData.memberID == _id )
			{
				// The slot goes back to the stack for the next AddMember; the break matters
				// because continuing the foreach after Remove would throw.
				m_localIDStack.Push( m_memberData.localID );
				m_memberManager.Remove( m_memberData );
				break;
			}
		}
	}

	public class MemberData
	{
		public long memberID;
		public long loginTime;
		public int localID;
	}
}
