/*
 * Sync notice with a state number and a login flag.
 */
using System;

[Serializable]
public class Coop2PSyncNoticeData : Coop2PSocketDataBase
{
	public int m_state;
	public bool IsLogin{get;set;}
}
