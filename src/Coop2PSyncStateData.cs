/*
 * State sync with a state number, a member id that defaults to -1, and a login flag.
 */
using System;

[Serializable]
public class Coop2PSyncStateData : Coop2PSocketDataBase
{
	public int m_state;
	public long m_memberId = -1L;
	public bool IsLogin{get;set;}
}
