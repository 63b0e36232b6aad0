/// <summary>
/// 送信パラメータ(キーと値). 値は文字列にして送る
/// </summary>
public class PostData
{
	public string postKey;
	public string postData;

	public PostData(string key, object data)
	{
		postKey = key;
		postData = System.Convert.ToString(data);
	}
}
