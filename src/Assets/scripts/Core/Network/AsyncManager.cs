using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ゲームの進行を止めずにサーバーへ送る付随データ ( エラーログ・KPI など ).
/// 結果は待たない.
/// </summary>
public class AsyncManager : EL_Singleton<AsyncManager>
{
	// 送信データの種類.
	public enum PostType
	{
		CHEAT_USER,
		IMAGE_ERROR,
		AD,
		RAID_RESULT_ERROR,
		ASSETBUNDLE_DOWNLOAD_ERROR,
		TALK_SKIP_KPI,
	}

	private const string URL_SUB_DATA = "/subdata/post";
	private const string POSTDATA_TYPE = "type";
	private const string POSTDATA_DATA = "data";

	// クエリパラメータの区切り ( key:value|key:value ).
	private const char QUERY_PARAM_SEPARATOR = '|';
	private const char QUERY_PARAM_KEY_SEPARATOR = ':';

	protected override void Initialize()
	{
	}

	/// <summary>
	/// 文字列をそのまま送る.
	/// </summary>
	public void PostSubData(PostType type, string data)
	{
		List<PostData> postDataList = new List<PostData>();
		postDataList.Add(new PostData(POSTDATA_TYPE, ((int)type).ToString()));
		postDataList.Add(new PostData(POSTDATA_DATA, data));
		Post(postDataList);
	}

	/// <summary>
	/// key:value|key:value の形の文字列を、それぞれのパラメータとして送る.
	/// </summary>
	public void PostSubDataWithQueryParam(PostType type, string queryParam)
	{
		List<PostData> postDataList = new List<PostData>();
		postDataList.Add(new PostData(POSTDATA_TYPE, ((int)type).ToString()));

		foreach (string param in queryParam.Split(QUERY_PARAM_SEPARATOR))
		{
			int index = param.IndexOf(QUERY_PARAM_KEY_SEPARATOR);
			if (index <= 0)
			{
				continue;
			}
			postDataList.Add(new PostData(param.Substring(0, index), param.Substring(index + 1)));
		}
		Post(postDataList);
	}

	private void Post(List<PostData> postDataList)
	{
		SimpleNetworkAction action = new SimpleNetworkAction();
		action.setURL(URL_SUB_DATA);
		action.preparePostData(postDataList);
		action.doAction();
	}
}
