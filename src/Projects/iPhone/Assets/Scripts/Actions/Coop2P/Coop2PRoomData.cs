/*
 * Reads a room response into the database id, room id, node server host, two ports, a suffix kept
 * in m_mask, the member id, a login time and a pass, and builds a websocket URL from them.
 * json2Data has to run before GetNodeServerURL, or the URL is built from empty fields.
 */
using System;

public class Coop2PRoomData : AbstractData
{
	private const string RESPONSEDATA_COOP2P_DBID = "edn";
	private const string RESPONSEDATA_COOP2P_ROOMID = "ri";
	private const string RESPONSEDATA_COOP2P_HOST = "nsh";
	private const string RESPONSEDATA_COOP2P_PORT1 = "nspm";
	private const string RESPONSEDATA_COOP2P_PORT2 = "nsps";
	private const string RESPONSEDATA_COOP2P_SUBNETMASK = "nspf";
	
	private const string RESPONSEDATA_COOP2P_MEMBERID = "mi";
	private const string RESPONSEDATA_COOP2P_RAPTIME = "ert";
	private const string RESPONSEDATA_COOP2P_PASS = "pass";

	/// <summary>
	/// Private, yet readable and writable through MemberID, while json2Data overwrites it.
	/// </summary>
	private long m_memberID;
	public int m_dbID;
	public int m_roomID;
	public string m_host;
	public string m_port1;
	public string m_port2;
	public string m_mask;
	public long m_loginTime;
	public string m_pass;

	public Coop2PRoomData()
	{
	}

	public long MemberID
	{
		get
		{
			return m_memberID;
		}
		set
		{
			m_memberID = value;
		}
	}

	public override void json2Data(JSONObject jsonObject)
	{
		base.json2Data (jsonObject);
		
		m_dbID = jsonObject.GetInt(RESPONSEDATA_COOP2P_DBID, 0);
		// The room id may arrive as a string or a number; the string form goes through int.Parse.
		if (jsonObject.GetField(RESPONSEDATA_COOP2P_ROOMID).type == JSONObject.Type.STRING)
		{
			m_roomID = int.Parse(getJsonStrField(jsonObject, RESPONSEDATA_COOP2P_ROOMID));
		}
		else
		{
			m_roomID = getJsonIntField(jsonObject, RESPONSEDATA_COOP2P_ROOMID, 0);
		}
		m_host = jsonObject.GetString(RESPONSEDATA_COOP2P_HOST, string.Empty);
		m_port1 = jsonObject.GetString(RESPONSEDATA_COOP2P_PORT1, string.Empty);
		m_port2 = jsonObject.GetString(RESPONSEDATA_COOP2P_PORT2, string.Empty);
		m_mask = jsonObject.GetString(RESPONSEDATA_COOP2P_SUBNETMASK, string.Empty);
		m_memberID = jsonObject.GetLong(RESPONSEDATA_COOP2P_MEMBERID, 0);
		m_loginTime = jsonObject.GetLong(RESPONSEDATA_COOP2P_RAPTIME, 0);
		m_pass = jsonObject.GetString(RESPONSEDATA_COOP2P_PASS, string.Empty);
	}

	public string GetNodeServerURL(bool isFirstConnect)
	{
		string url = "ws://" + m_host;
		if (isFirstConnect)
		{
			url += ":" + m_port1 + m_mask;
		}
		else
		{
			url += ":" + m_port2 + m_mask;
		}
		return url;
	}

	/// <summary>
	/// Accepts every parsed room; no field is checked.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
