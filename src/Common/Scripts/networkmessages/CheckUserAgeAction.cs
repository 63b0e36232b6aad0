/*
 * Calls /user/checkuserage as soon as it is constructed and keeps the outcome in read-only
 * properties instead of forwarding it. A secondary result code overrides the primary one, and only
 * RESULT_ALREADY causes the community and charge flags to be read from AgeLimit.
 */
using UnityEngine;
/// <summary>
/// 成人利用判定APIをコールする
/// </summary>
public class CheckUserAgeAction : AbstractNetworkAction
{
	// リザルトデータ（1=未登録、3=登録済み）
	public const int RESULT_YET = 1;
	public const int RESULT_ALREADY = 3;
	
	/// <summary>
	/// Holds -50000 until doAction sets it.
	/// </summary>
	private int m_Result = -50000;
	private bool m_Community = false;
	private bool m_Charge = false;
	
	public CheckUserAgeAction()
	{
		url = HOST + "/user/checkuserage";
		openConnection();
	}
	
	public int Result
	{
		get{ return m_Result; }
	}
	
	public bool Community
	{
		get { return m_Community; }
	}
	
	public bool Charge
	{
		get { return m_Charge; }
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		m_Result = jsonObject.GetInt( RESULTDATA, RESULT_DATAERROR);
		m_Result = jsonObject.GetInt( SECONDARY_RESULTDATA, m_Result);
		
		if(m_Result == RESULT_ALREADY)
		{
			JSONObject json = jsonObject.GetField("AgeLimit");
			m_Community = json.GetBool("community", false);
			m_Charge = json.GetBool("charge", false);
		}
	}
}
