/*
 * Fetches one page of friend candidates, searched by level, by invite code or by name, and reports
 * the page through the matching NetworkRequestManager callback. request2Server and doAction both
 * branch on requestType, so it must stay unchanged between sending the request and handling its
 * response. Any requestType other than 0 or 2 is treated as a name search.
 */
using UnityEngine;
using System.Collections;

public class ListFollowingCandidateAction : AbstractNetworkAction
{
	#region Constants
	/// <summary>
	/// Sent as numPerPage on every request type.
	/// </summary>
	public const int DATA_PER_PAGE = 10;
	public const int REQUESTTYPE_LEVEL = 0;
	public const int REQUESTTYPE_NAME = 1;
	public const int REQUESTTYPE_INVITE_CODE = 2;
	#endregion Constants
	
	/// <summary>
	/// Sent to the server unchanged as pageNo.
	/// </summary>
	public int pageNo;
	
	/// <summary>
	/// 該当者の取得方式（レベル0/名前1/招待コード2）
	/// </summary>
	public int lvType;
	
	/// <summary>
	/// 該当者が持つ名前
	/// </summary>
	public string name;

	/// <summary>
	///　候補者リストを取得するリクエストの種類.
	/// </summary>
	public int requestType;
	
	public void request2Server()
	{
		if(requestType == REQUESTTYPE_LEVEL) 
		{
			url = DataRequestAction.HOST + "/friend/friendselectlist?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE + "&lvType=" + lvType ;
		}
		else if(requestType == REQUESTTYPE_INVITE_CODE)
		{
			url = DataRequestAction.HOST + "/friend/friendselectlistfrominvitecode?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE + "&lvType=" + lvType ;
		}
		else
		{
			// Unlike the other two URLs, this one carries no lvType.
			url = DataRequestAction.HOST + "/friend/friendselectlistfromname?pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE ;
		}
		
		openConnection();
	}
	
	/// <summary>
	/// レスポンスに対する振る舞い.
	/// </summary>
	/// <param name="jsonObject">レスポンスの情報</param>
	protected override void doAction(JSONObject jsonObject)
	{
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;
		
		// A negative result reaches the callback with its code, max page 0 and an empty list.
		if(resultData < 0)
		{
			if(requestType == REQUESTTYPE_LEVEL) 
			{
				NetworkRequestManager.GetInstance().recieveFriendCandidateByLevelList(resultData , 0, new ArrayList());
			}
			else if(requestType == REQUESTTYPE_INVITE_CODE)
			{
				NetworkRequestManager.GetInstance().recieveFriendCandidateByInviteCodeList(resultData , 0, new ArrayList());
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveFriendCandidateByNameList(resultData , 0, new ArrayList());
			}
			return;
		}
	
		// A missing FriendSelectData is reported as result 1 with max page 0 and an empty list,
		// whatever the server sent; e.g. result 0 without data reaches the callback as 1.
		if(!jsonObject.HasField("FriendSelectData"))
		{
			if(requestType == REQUESTTYPE_LEVEL) 
			{
				NetworkRequestManager.GetInstance().recieveFriendCandidateByLevelList(1 , 0, new ArrayList());
			}
			else if(requestType == REQUESTTYPE_INVITE_CODE)
			{
				NetworkRequestManager.GetInstance().recieveFriendCandidateByInviteCodeList(1 , 0, new ArrayList());
			}
			else
			{
				NetworkRequestManager.GetInstance().recieveFriendCandidateByNameList(1 , 0, new ArrayList());
			}
			return;
		}
	
		// pageMax is read without a check, so it must be present whenever FriendSelectData is.
		int maxPage = (int)jsonObject.GetField("pageMax").n;
		
		ArrayList friendList = jsonObject.GetField("FriendSelectData").list;
		ArrayList friends = new ArrayList();
		
		// If FriendSelectData is not an array, the list is null and an empty list is passed on,
		// still with the server's maxPage.
		if(friendList != null)
		{
			for(int i = 0; i < friendList.Count; i++)
			{
				FriendData friendData = new FriendData();
				friendData.json2Data((JSONObject)friendList[i]);
				friends.Add(friendData);
			}
		}
		if(requestType == REQUESTTYPE_LEVEL)
		{
			NetworkRequestManager.GetInstance().recieveFriendCandidateByLevelList(resultData , maxPage , friends);
		}
		else if(requestType == REQUESTTYPE_INVITE_CODE)
		{
			NetworkRequestManager.GetInstance().recieveFriendCandidateByInviteCodeList(resultData , maxPage , friends);
		}
		else
		{
			NetworkRequestManager.GetInstance().recieveFriendCandidateByNameList(resultData , maxPage , friends);
		}
	}


}
