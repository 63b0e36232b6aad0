/// <summary>
/// Raidルーム閉館データ
/// </summary>
public class RaidCloseRoomData : AbstractData
{

	/// <summary>
	/// IsFinish
	/// </summary>
	public bool isFinish = false;

	/// <summary>
	/// ルーム閉館情報
	/// </summary>
	private readonly string FINISH = "finish";

	/// <summary>
	/// constructor
	/// </summary>
	public RaidCloseRoomData()
	{

	}


	/// <summary>
	/// jsonからdataに変換
	/// </summary>
	/// <param name="jsonObject">JSONオブジェクト</param>
	public override void json2Data(JSONObject jsonObject)
	{
		isFinish = getJsonBoolField(jsonObject, FINISH, false);
	}


	/// <summary>
	/// データの妥当性検証
	/// </summary>
	/// <returns><c>true</c>, if data was validated, valid<c>false</c> otherwise invalid.</returns>
	public override bool validateData()
	{
			return true;
	}



	/// <summary>
	/// デバッグ用にデータを出力するメソッド
	/// </summary>
	public virtual void print()
	{

	}
}
