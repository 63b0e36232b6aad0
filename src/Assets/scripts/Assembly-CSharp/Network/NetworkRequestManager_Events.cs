/*
 * Sends event-related requests to the game server and hands each answer to a callback supplied by
 * the caller. These cover contest votes and presents, team moves, support and EVE skills, picture
 * books, the material box, event shops, atlas versions and raid data. Each request method stores
 * its callback in a field, resets a status field to 0, builds a list of PostData and has an action
 * object send it. It then runs the action's WaitForNetworkConnection as a coroutine Task and marks
 * the status 1. The Task's OnComplete handles only failures, and a successful answer goes through
 * the matching public receive method, which calls the stored callback, clears it and sets the
 * status to 2. Each callback lives in a single field, so a second request of the same kind made
 * before the first answers replaces the earlier callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IteratorTasks;
using UnityEngine;

public partial class NetworkRequestManager
{
	/// <summary>
	/// Posts a vote for _data.charaId in _data.rankingId, spending _data.usePoint, with the user id
	/// under key "i". _del fires once: from VoteSendResponce when an answer arrives, or from the
	/// error handler with a fresh, empty VoteResponseData. requestVoteInfoStatus is shared with
	/// SendVoteAcceptPresent, so overlapping calls of the two overwrite each other's status.
	/// </summary>
	public void SendVoteData(int userId, VoteSendData _data, OnVoteComplete _del)
	{
		requestVoteInfoStatus = 0;
		onVoteCompleteDelegate = _del;
		ContestVoteAction contestVoteAction = new ContestVoteAction();
		ArrayList arrayList = new ArrayList();
		AreaData currentAreaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();
		int id = 0;
		if (currentAreaData != null)
		{
			id = VoteUtils.GetContestIdByAreaId(currentAreaData.id);
			if (id == 0)
			{
				id = VoteUtils.GetContestIdByEventAreaType(currentAreaData.eventAreaType);
			}
		}
		arrayList.Add(new PostData("i", userId));
		arrayList.Add(new PostData(ContestVoteAction.CHARA_ID, _data.charaId));
		arrayList.Add(new PostData(ContestVoteAction.RANKING_ID, _data.rankingId));
		arrayList.Add(new PostData(ContestVoteAction.USE_POINT, _data.usePoint));
		contestVoteAction.preparePostData(arrayList);
		contestVoteAction.Request2Server();
		// Only a failed wait is handled here; a successful response reaches the caller through
		// VoteSendResponce instead.
		Task task = new Task<WWW>(contestVoteAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestVoteInfoStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (onVoteCompleteDelegate != null)
				{
					onVoteCompleteDelegate(requestVoteInfoStatus, new VoteResponseData());
					// The callback field is cleared after the call, so a later VoteSendResponce
					// cannot fire the same callback a second time.
					onVoteCompleteDelegate = null;
				}
			}
		});
		// Status is set to 1 before StartCoroutine because Unity runs a started coroutine up to
		// its first yield at once. If the task fails in that first step, the error code it records
		// is not then overwritten by 1.
		requestVoteInfoStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Completes a vote by calling the stored callback at most once, then marks status 2 even when
	/// no callback was waiting.
	/// </summary>
	public void VoteSendResponce(int result, VoteResponseData voteResData)
	{
		if (onVoteCompleteDelegate != null)
		{
			onVoteCompleteDelegate(result, voteResData);
			onVoteCompleteDelegate = null;
		}
		requestVoteInfoStatus = 2;
	}

	/// <summary>
	/// Asks the server to accept the contest present for userId. onComplete receives only a result
	/// code, either from VoteAcceptPresentResponce or from ExceptionHandler when the wait fails.
	/// </summary>
	public void SendVoteAcceptPresent(int userId, OnVoteAcceptPresent onComplete)
	{
		requestVoteInfoStatus = 0;
		onVoteAcceptPresent = onComplete;
		ContestAcceptPresentAction contestAcceptPresentAction = new ContestAcceptPresentAction();
		ArrayList arrayList = new ArrayList();
		AreaData currentAreaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();
		int id = 0;
		if (currentAreaData != null)
		{
			// Here the contest id comes from the event area type alone, and with no current area
			// the request is sent with contestId 0.
			id = VoteUtils.GetContestIdByEventAreaType(currentAreaData.eventAreaType);
		}
		arrayList.Add(new PostData("i", userId));
		arrayList.Add(new PostData("contestId", id));
		contestAcceptPresentAction.preparePostData(arrayList);
		contestAcceptPresentAction.Request2Server();
		Task task = new Task<WWW>(contestAcceptPresentAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestVoteInfoStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (onVoteAcceptPresent != null)
				{
					onVoteAcceptPresent(requestVoteInfoStatus);
					onVoteAcceptPresent = null;
				}
			}
		});
		requestVoteInfoStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void VoteAcceptPresentResponce(int result)
	{
		if (onVoteAcceptPresent != null)
		{
			onVoteAcceptPresent(result);
			onVoteAcceptPresent = null;
		}
		requestVoteInfoStatus = 2;
	}

	/// <summary>
	/// Moves the player to targetTeamId. On error the delegate gets the error code and a null
	/// AreaData, so callers must check the code before using the area. Status is shared with
	/// RequestDieEventGetHQ.
	/// </summary>
	public void RequestDieEventMoveTeam(int targetTeamId, DieEventMoveTeamDelegate _delegate)
	{
		requestDieEventStatus = 0;
		dieEventMoveTeamDelegate = _delegate;
		DieEventMoveTeamAction dieEventMoveTeamAction = new DieEventMoveTeamAction();
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData(DieEventMoveTeamAction.POSTDATA_TEAM_ID, targetTeamId));
		dieEventMoveTeamAction.preparePostData(arrayList);
		dieEventMoveTeamAction.Request2Server();
		Task task = new Task<WWW>(dieEventMoveTeamAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestDieEventStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (dieEventMoveTeamDelegate != null)
				{
					dieEventMoveTeamDelegate(requestDieEventStatus, null);
					dieEventMoveTeamDelegate = null;
				}
			}
		});
		requestDieEventStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Like every receive method here, this sets status 2 whether or not a callback was pending, so
	/// an answer arriving after the callback was already used still marks completion.
	/// </summary>
	public void ReceiveDieEventMoveTeam(int result, AreaData area)
	{
		if (dieEventMoveTeamDelegate != null)
		{
			dieEventMoveTeamDelegate(result, area);
			dieEventMoveTeamDelegate = null;
		}
		requestDieEventStatus = 2;
	}

	/// <summary>
	/// Takes no post data, so the action is sent as it is. The delegate gets null data when the
	/// wait fails.
	/// </summary>
	public void RequestDieEventGetHQ(DieEventHQDelegate _delegate)
	{
		requestDieEventStatus = 0;
		dieEventHQDelegate = _delegate;
		DieEventGetHQAction dieEventGetHQAction = new DieEventGetHQAction();
		dieEventGetHQAction.Request2Server();
		Task task = new Task<WWW>(dieEventGetHQAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestDieEventStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (dieEventHQDelegate != null)
				{
					dieEventHQDelegate(requestDieEventStatus, null);
					dieEventHQDelegate = null;
				}
			}
		});
		requestDieEventStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void ReceiveDieEventGetHQ(int result, DieEventHQData data)
	{
		if (dieEventHQDelegate != null)
		{
			dieEventHQDelegate(result, data);
			dieEventHQDelegate = null;
		}
		requestDieEventStatus = 2;
	}

	/// <summary>
	/// Sets support skill skillId for evid. The delegate carries only a result code, so success and
	/// error differ only by its value.
	/// </summary>
	public void RequestSetSupportSkill(int userId, int evid, int skillId, SetSupportSkillDelegate _delegate)
	{
		requestSetSupportSkillStatus = 0;
		setSupportSkillDelegate = _delegate;
		SetSupportSkillAction setSupportSkillAction = new SetSupportSkillAction();
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData(SetSupportSkillAction.EVENT_DUNGEON_ID, evid));
		arrayList.Add(new PostData(SetSupportSkillAction.SUPPORT_SKILL_ID, skillId));
		arrayList.Add(new PostData("i", userId));
		setSupportSkillAction.preparePostData(arrayList);
		setSupportSkillAction.Request2Server();
		Task task = new Task<WWW>(setSupportSkillAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestSetSupportSkillStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (setSupportSkillDelegate != null)
				{
					setSupportSkillDelegate(requestSetSupportSkillStatus);
					setSupportSkillDelegate = null;
				}
			}
		});
		requestSetSupportSkillStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void ReceiveSetSupportSkill(int result)
	{
		if (setSupportSkillDelegate != null)
		{
			setSupportSkillDelegate(result);
			setSupportSkillDelegate = null;
		}
		requestSetSupportSkillStatus = 2;
	}

	/// <summary>
	/// Fetches the EVE list for userID. requestEVEEventStatus is also driven by RequestSetEVESkill,
	/// so it reflects whichever of the two ran last.
	/// </summary>
	public void RequestEVEInfoList(int userID, GetEVEInfoListDelegate _delegate)
	{
		requestEVEEventStatus = 0;
		getEVEInfoListDelegate = _delegate;
		EVEGetListInfoAction eVEGetListInfoAction = new EVEGetListInfoAction();
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("i", userID));
		eVEGetListInfoAction.preparePostData(arrayList);
		eVEGetListInfoAction.Request2Server();
		Task task = new Task<WWW>(eVEGetListInfoAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestEVEEventStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (getEVEInfoListDelegate != null)
				{
					getEVEInfoListDelegate(requestEVEEventStatus, null);
					getEVEInfoListDelegate = null;
				}
			}
		});
		requestEVEEventStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void ReceiveEVEInfoList(int result, EVEListData data)
	{
		if (getEVEInfoListDelegate != null)
		{
			getEVEInfoListDelegate(result, data);
			getEVEInfoListDelegate = null;
		}
		requestEVEEventStatus = 2;
	}

	/// <summary>
	/// Sets skill SkillID on eveID. The answer handed over by ReceiveSetEVESkill is a list of item
	/// data, and it is null on error.
	/// </summary>
	public void RequestSetEVESkill(int userID, int eveID, int SkillID, SetEVESkillDelegate _delegate)
	{
		requestEVEEventStatus = 0;
		setEVESkillDelegate = _delegate;
		EVESetSkillAction eVESetSkillAction = new EVESetSkillAction();
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData(EVESetSkillAction.EVE_ID, eveID));
		arrayList.Add(new PostData(EVESetSkillAction.EVE_SKILL_ID, SkillID));
		arrayList.Add(new PostData("i", userID));
		eVESetSkillAction.preparePostData(arrayList);
		eVESetSkillAction.Request2Server();
		Task task = new Task<WWW>(eVESetSkillAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestEVEEventStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (setEVESkillDelegate != null)
				{
					setEVESkillDelegate(requestEVEEventStatus, null);
					setEVESkillDelegate = null;
				}
			}
		});
		requestEVEEventStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void ReceiveSetEVESkill(int result, List<EVELCLItemData> eveLCLItemData)
	{
		if (setEVESkillDelegate != null)
		{
			setEVESkillDelegate(result, eveLCLItemData);
			setEVESkillDelegate = null;
		}
		requestEVEEventStatus = 2;
	}

	/// <summary>
	/// Fetches picture book data for event area _evAreaId. On error the delegate gets null book
	/// data and an empty banner path.
	/// </summary>
	public void requestAreaEventPictBook(int _evAreaId, GetAreaEventPictBookDelegate _delegate)
	{
		requestAreaEventPictBookSatus = 0;
		areaEventPictBookDelegate = _delegate;
		AreaEventPictBookAction areaEventPictBookAction = new AreaEventPictBookAction();
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("areaId", _evAreaId));
		areaEventPictBookAction.preparePostData(arrayList);
		areaEventPictBookAction.Request2Server();
		Task task = new Task<WWW>(areaEventPictBookAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestAreaEventPictBookSatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (areaEventPictBookDelegate != null)
				{
					areaEventPictBookDelegate(requestAreaEventPictBookSatus, null, string.Empty);
					areaEventPictBookDelegate = null;
				}
			}
		});
		requestAreaEventPictBookSatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void receiveAreaEventPictBook(int result, EventPictBookData pBookData, string bannerPath)
	{
		if (areaEventPictBookDelegate != null)
		{
			areaEventPictBookDelegate(result, pBookData, bannerPath);
			areaEventPictBookDelegate = null;
		}
		requestAreaEventPictBookSatus = 2;
	}

	/// <summary>
	/// Sends a session request with no callback and no status field. Its OnComplete is empty, so
	/// the caller sees neither success nor failure.
	/// </summary>
	public void SendSessionRequest()
	{
		SessionRequestAction sessionRequestAction = new SessionRequestAction();
		sessionRequestAction.Request2Server();
		Task task = new Task<WWW>(sessionRequestAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
		});
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// cardIdList must hold boxed long values, since each entry is unboxed with a (long) cast and
	/// any other type throws InvalidCastException. The success delegate waits in a field for
	/// recieveMaterialBoxPutIn, while the error delegate is given both to the action and to the
	/// local error handler.
	/// </summary>
	public void requestMaterialBoxPutIn(int userId, int hash, ArrayList cardIdList, MaterialBoxPutInDelegate _materialBoxPutInDelegate, MaterialBoxPutInErrorDelegate _materialBoxPutInErrorDelegate)
	{
		requestMaterialBoxPutInStatus = 0;
		materialBoxPutInDelegate = _materialBoxPutInDelegate;
		string empty = string.Empty;
		// Joins the ids with commas: for [5, 12] the loop builds "5,12," and the Substring below
		// drops the trailing comma to give "5,12".
		for (int i = 0; i < cardIdList.Count; i++)
		{
			long num = (long)cardIdList[i];
			empty = empty + num + ",";
		}
		// Needs at least one id, because with an empty list the string is empty and Substring gets
		// length -1, which throws ArgumentOutOfRangeException.
		empty = empty.Substring(0, empty.Length - 1);
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("userCardId", empty));
		MaterialBoxPutInAction materialBoxPutInAction = new MaterialBoxPutInAction();
		materialBoxPutInAction.materialBoxPutInErrorDelegate = _materialBoxPutInErrorDelegate;
		materialBoxPutInAction.preparePostData(arrayList);
		materialBoxPutInAction.request2Server();
		Task task = new Task<WWW>(materialBoxPutInAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestMaterialBoxPutInStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (_materialBoxPutInErrorDelegate != null)
				{
					_materialBoxPutInErrorDelegate(requestMaterialBoxPutInStatus);
					_materialBoxPutInErrorDelegate = null;
				}
			}
		});
		requestMaterialBoxPutInStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Success path for the put-in request. The delegate takes no arguments, so it only signals
	/// completion.
	/// </summary>
	public void recieveMaterialBoxPutIn()
	{
		if (materialBoxPutInDelegate != null)
		{
			materialBoxPutInDelegate();
			materialBoxPutInDelegate = null;
		}
		requestMaterialBoxPutInStatus = 2;
	}

	/// <summary>
	/// Checks base card cardID through MaterialBoxCheckEvolveDecompoAction and tracks progress in
	/// requestCommonStatus.
	/// </summary>
	public void requestCheckEvolveDecompo(long cardID, CheckEvolveDecompoDelegate _checkEvolveDecompoDelegate)
	{
		requestCommonStatus = 0;
		checkEvolveDecompoDelegate = _checkEvolveDecompoDelegate;
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("baseusercardid", cardID));
		MaterialBoxCheckEvolveDecompoAction materialBoxCheckEvolveDecompoAction = new MaterialBoxCheckEvolveDecompoAction();
		materialBoxCheckEvolveDecompoAction.preparePostData(arrayList);
		materialBoxCheckEvolveDecompoAction.request2Server();
		Task task = new Task<WWW>(materialBoxCheckEvolveDecompoAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestCommonStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				// Unlike the other requests, a failure is routed through
				// recieveCheckEvolveDecompo. The delegate gets the error code with null data, and
				// requestCommonStatus then ends at 2 rather than holding the code.
				recieveCheckEvolveDecompo(requestCommonStatus, null);
			}
		});
		requestCommonStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void recieveCheckEvolveDecompo(int result, DecompoMaterialCardData data)
	{
		if (checkEvolveDecompoDelegate != null)
		{
			checkEvolveDecompoDelegate(result, data);
			checkEvolveDecompoDelegate = null;
		}
		requestCommonStatus = 2;
	}

	/// <summary>
	/// Coroutine that downloads every path and fills textures keyed by file name without extension,
	/// so "ui/banner_01.png" becomes "banner_01". A null or empty list ends at once and leaves
	/// textures untouched. Keys already present are overwritten, and when two paths share a file
	/// name the later texture is kept.
	/// </summary>
	public IEnumerator DownloadTexture(List<string> paths, Dictionary<string, Texture2D> textures)
	{
		if (paths == null || paths.Count <= 0)
		{
			yield break;
		}
		bool isComplete = false;
		// The callback only runs with an array whose length matches paths, so ret[i] always lines
		// up with paths[i].
		RequestDownloadTexture(paths, delegate(Texture2D[] ret)
		{
			for (int i = 0; i < paths.Count; i++)
			{
				string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(paths[i]);
				textures[fileNameWithoutExtension] = ret[i];
			}
			isComplete = true;
		});
		// Yields one frame per step until the callback sets isComplete. While downloads keep
		// failing, RequestDownloadTexture keeps retrying and this loop keeps waiting.
		while (!isComplete)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Wraps requestImagesByPath in a retry loop. A null array, or one whose length differs from
	/// paths, opens a network error dialog, and the dialog's callback starts the whole download
	/// again with the same paths. onComplete is only called with a full, matching array, and there
	/// is no retry limit.
	/// </summary>
	private void RequestDownloadTexture(List<string> paths, Action<Texture2D[]> onComplete)
	{
		requestImagesByPath(paths, delegate(int result, Texture2D[] textureArray)
		{
			if (textureArray == null || textureArray.Length != paths.Count)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, delegate(int _result)
				{
					RequestDownloadTexture(paths, onComplete);
				});
			}
			else
			{
				onComplete(textureArray);
			}
		});
	}

	/// <summary>
	/// Loads event shop shopID. On error the delegate receives null for both the shop data and the
	/// item list.
	/// </summary>
	public void requestEventShopInfo(int shopID, GetShopInfoDelegate getEventItemShopListDelegate)
	{
		requestEventShopInfoStatus = 0;
		m_GetEventItemShopListDelegate = getEventItemShopListDelegate;
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("id", shopID));
		EventItemShopAction eventItemShopAction = new EventItemShopAction();
		eventItemShopAction.preparePostData(arrayList);
		eventItemShopAction.request2Server();
		Task task = new Task<WWW>(eventItemShopAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestEventShopInfoStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (m_GetEventItemShopListDelegate != null)
				{
					m_GetEventItemShopListDelegate(requestEventShopInfoStatus, null, null);
					m_GetEventItemShopListDelegate = null;
				}
			}
		});
		requestEventShopInfoStatus = 1;
		gameObject.StartCoroutine(task);
	}

	/// <summary>
	/// Passes the shop data and item list through unchanged, and the delegate is cleared so it
	/// fires once.
	/// </summary>
	public void recieveEventItemShopList(int result, EventShopData shopData, List<EventItemShopData> itemList)
	{
		if (m_GetEventItemShopListDelegate != null)
		{
			m_GetEventItemShopListDelegate(result, shopData, itemList);
			m_GetEventItemShopListDelegate = null;
		}
		requestEventShopInfoStatus = 2;
	}

	/// <summary>
	/// Buys purchasedCount of item itemID in shop shopID, sending the client's current points and
	/// owned count along with the request.
	/// </summary>
	public void requestPurchaseEventItem(int shopID, int itemID, int purchasedCount, int currentPoint, int userHasCount, PurchasedEventItemDelegate purchasedEventItemDelegate)
	{
		requestPurchasedEventItemStatus = 0;
		m_PurchasedEventItemDelegate = purchasedEventItemDelegate;
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("id", shopID));
		arrayList.Add(new PostData("pid", itemID));
		arrayList.Add(new PostData("num", purchasedCount));
		arrayList.Add(new PostData("nowPt", currentPoint));
		arrayList.Add(new PostData("nowPt", currentPoint));
		arrayList.Add(new PostData("usrHasCnt", userHasCount));
		// Milliseconds elapsed from the Unix epoch to DateTime.Now, which is local time, truncated
		// to a ulong and sent as a decimal string.
		ulong num = (ulong)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
		arrayList.Add(new PostData("tms", num.ToString()));
		PurchaseEventItemAction purchaseEventItemAction = new PurchaseEventItemAction();
		purchaseEventItemAction.preparePostData(arrayList);
		purchaseEventItemAction.request2Server();
		Task task = new Task<WWW>(purchaseEventItemAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestPurchasedEventItemStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (m_PurchasedEventItemDelegate != null)
				{
					m_PurchasedEventItemDelegate(requestPurchasedEventItemStatus, null);
					m_PurchasedEventItemDelegate = null;
				}
			}
		});
		requestPurchasedEventItemStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void recievePurchasedEventItem(int result, PurchaseEventItemData data)
	{
		if (m_PurchasedEventItemDelegate != null)
		{
			m_PurchasedEventItemDelegate(result, data);
			m_PurchasedEventItemDelegate = null;
		}
		requestPurchasedEventItemStatus = 2;
	}

	/// <summary>
	/// Requests atlas version data with no post data. The delegate gets a list from
	/// recieveAtlasVersionData, or null on error.
	/// </summary>
	public void requestAtlasVersionData(AtlasVersionDataDelegate _atlasVersionDataDelegate)
	{
		requestAtlasVersionDataStatus = 0;
		m_atlasVersionDataDelegate = _atlasVersionDataDelegate;
		AtlasVersionDataAction atlasVersionDataAction = new AtlasVersionDataAction();
		atlasVersionDataAction.Request2Server();
		Task task = new Task<WWW>(atlasVersionDataAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestAtlasVersionDataStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (m_atlasVersionDataDelegate != null)
				{
					m_atlasVersionDataDelegate(requestAtlasVersionDataStatus, null);
					m_atlasVersionDataDelegate = null;
				}
			}
		});
		requestAtlasVersionDataStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void recieveAtlasVersionData(int result, List<AtlasVersionData> atlasVersionDataList)
	{
		if (m_atlasVersionDataDelegate != null)
		{
			m_atlasVersionDataDelegate(result, atlasVersionDataList);
			m_atlasVersionDataDelegate = null;
		}
		requestAtlasVersionDataStatus = 2;
	}

	/// <summary>
	/// epId is sent as a string. The delegate receives the battle info list, or null on error.
	/// </summary>
	public void requestMassiveRaidBattleInfoList(string epId, GetMassiveRaidBattleInfoDelegate getMassiveRaidBattleInfoDelegate)
	{
		requestMassiveRaidBattleInfoStatus = 0;
		m_getMassiveRaidBattleInfoDelegate = getMassiveRaidBattleInfoDelegate;
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("epId", epId));
		MassiveRaidBattleInfoAction massiveRaidBattleInfoAction = new MassiveRaidBattleInfoAction();
		massiveRaidBattleInfoAction.preparePostData(arrayList);
		massiveRaidBattleInfoAction.request2Server();
		Task task = new Task<WWW>(massiveRaidBattleInfoAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestMassiveRaidBattleInfoStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (m_getMassiveRaidBattleInfoDelegate != null)
				{
					m_getMassiveRaidBattleInfoDelegate(requestMassiveRaidBattleInfoStatus, null);
					m_getMassiveRaidBattleInfoDelegate = null;
				}
			}
		});
		requestMassiveRaidBattleInfoStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void recieveMassiveRaidBattleInfoList(int result, List<MassiveRaidBattleInfoData> infoList)
	{
		if (m_getMassiveRaidBattleInfoDelegate != null)
		{
			m_getMassiveRaidBattleInfoDelegate(result, infoList);
			m_getMassiveRaidBattleInfoDelegate = null;
		}
		requestMassiveRaidBattleInfoStatus = 2;
	}

	/// <summary>
	/// Requests reinforcement for stId. The delegate carries only a result code.
	/// </summary>
	public void requestMassiveRaidReinforcement(int stId, MassiveRaidReinforcementDelegate massiveRaidReinforcementDelegate)
	{
		requestMassiveRaidReinforcementStatus = 0;
		m_massiveRaidReinforcementDelegate = massiveRaidReinforcementDelegate;
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("stId", stId));
		MassiveRaidReinforcementAction massiveRaidReinforcementAction = new MassiveRaidReinforcementAction();
		massiveRaidReinforcementAction.preparePostData(arrayList);
		massiveRaidReinforcementAction.request2Server();
		Task task = new Task<WWW>(massiveRaidReinforcementAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestMassiveRaidReinforcementStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (m_massiveRaidReinforcementDelegate != null)
				{
					m_massiveRaidReinforcementDelegate(requestMassiveRaidReinforcementStatus);
					m_massiveRaidReinforcementDelegate = null;
				}
			}
		});
		requestMassiveRaidReinforcementStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void recieveMassiveRaidReinforcement(int result)
	{
		if (m_massiveRaidReinforcementDelegate != null)
		{
			m_massiveRaidReinforcementDelegate(result);
			m_massiveRaidReinforcementDelegate = null;
		}
		requestMassiveRaidReinforcementStatus = 2;
	}

	/// <summary>
	/// Fetches raid history for evId. The delegate gets a null list on error.
	/// </summary>
	public void requestMassiveRaidHistory(int evId, MassiveRaidHistoryDelegate massiveRaidHistoryDelegate)
	{
		requestMassiveRaidHistoryStatus = 0;
		m_massiveRaidHistoryDelegate = massiveRaidHistoryDelegate;
		ArrayList arrayList = new ArrayList();
		arrayList.Add(new PostData("evId", evId));
		MassiveRaidHistoryAction massiveRaidHistoryAction = new MassiveRaidHistoryAction();
		massiveRaidHistoryAction.preparePostData(arrayList);
		massiveRaidHistoryAction.request2Server();
		Task task = new Task<WWW>(massiveRaidHistoryAction.WaitForNetworkConnection).OnComplete(delegate(Task<WWW> t)
		{
			if (t.Error != null)
			{
				requestMassiveRaidHistoryStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				if (m_massiveRaidHistoryDelegate != null)
				{
					m_massiveRaidHistoryDelegate(requestMassiveRaidHistoryStatus, null);
					m_massiveRaidHistoryDelegate = null;
				}
			}
		});
		requestMassiveRaidHistoryStatus = 1;
		gameObject.StartCoroutine(task);
	}

	public void recieveMassiveRaidHistory(int result, List<MassiveRaidHistoryData> historyList)
	{
		if (m_massiveRaidHistoryDelegate != null)
		{
			m_massiveRaidHistoryDelegate(result, historyList);
			m_massiveRaidHistoryDelegate = null;
		}
		requestMassiveRaidHistoryStatus = 2;
	}
}
