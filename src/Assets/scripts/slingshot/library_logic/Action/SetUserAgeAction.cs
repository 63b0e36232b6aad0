/*
 * Submits the user's birth year and month to /user/setuserage as soon as the object is
 * constructed. The final code from the reply is exposed through Result.
 */
using System.Collections;

public class SetUserAgeAction : AbstractNetworkAction
{
	public const int RESULT_ERROR_BRANK = -1;
	public const int RESULT_ERROR_INVALID_TYPE = -2;
	public const int RESULT_ERROR_INVALID_VALUE = -3;
	public const int RESULT_SUCCESS = 2;
	public const int RESULT_ALREADY = 3;
	
	/// <summary>
	/// Holds -50000 until doAction runs, so it differs from every listed code while no reply has
	/// arrived.
	/// </summary>
	private int m_Result = -50000;
	
    public SetUserAgeAction(int year,int month)
    {
		ArrayList postData = new ArrayList();
		postData.Add(new PostData("y",year));
		postData.Add(new PostData("m",month));
		preparePostData(postData);
		
		url = AbstractNetworkAction.HOST + "/user/setuserage";
		this.openConnection();
    }
	
	public int Result
	{
		get { return m_Result; }
	}

	protected override void doAction(JSONObject jsonObject)
	{
		m_Result = jsonObject.GetInt(RESULTDATA, RESULT_DATAERROR);
		
		m_Result = jsonObject.GetInt(SECONDARY_RESULTDATA, m_Result);
	}
}
