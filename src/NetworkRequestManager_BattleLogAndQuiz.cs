/*
 * Adds request and receive pairs for a set of server calls: event dungeon talk scripts, top banner
 * data, battle log submission, user status, comment and name updates, extra quiz fetches, stamps,
 * the login quiz, notification registration and follower counts. Most request methods follow one
 * sequence: set a status field to connecting, store the caller's callback in a single shared
 * field, build post data, start the action's request, then wrap its wait in a Task whose
 * continuation reports only errors, and start that task as a coroutine. The matching receive
 * method invokes the stored callback once, clears it and marks the status as write data. Because
 * each callback field holds one caller, a second request made before the first finishes replaces
 * the first caller's callback. Whichever of the error path or the receive method runs first clears
 * the field, so the other finds it null and does not call it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using IteratorTasks;

public partial class NetworkRequestManager {
    #region EVENT_DUNGEON_TALKSCRIPT
    /// <summary>
    /// Sends the user id, the quest's id4StepGen value, five talk script ids and the quest token.
    /// The numeric suffix of each talk key is tied to a fixed talk type: 1 StartQuest, 2 BeforBoss,
    /// 3 FinishQuest, 4 AfterBoss, 5 StartBoss. This is not the order the talks play in, so
    /// reordering these lines would send ids under the wrong keys.
    /// </summary>
    public void requestEventDungeonTalkScript(QuestDataForEventDungeon questData, int userId, string token, EventDungeonTalkScriptDelegate _eventDungeonTalkScriptDelegate) {
        // Marks the request as in flight before anything else runs, so code polling the status
        // sees it as busy straight away.
        requestEventDungeonTalkScriptStatus = STATUS_CONNECTING;
        // Single slot shared with recieveEventDungeonTalkScript: a call made while an earlier one
        // is pending overwrites that caller's callback.
        eventDungeonTalkScriptDelegate = _eventDungeonTalkScriptDelegate;

        EventDungeonTalkScriptAction action = new EventDungeonTalkScriptAction();

        ArrayList addPostData = new ArrayList();

        addPostData.Add(new PostData("i", userId));
        addPostData.Add(new PostData("qdi",                questData.id4StepGen));
        addPostData.Add(new PostData("tallkScriptId1",     questData.GetTalkData(QuestData.TalkType.StartQuest).talkId));
        addPostData.Add(new PostData("tallkScriptId2",     questData.GetTalkData(QuestData.TalkType.BeforBoss).talkId));
        addPostData.Add(new PostData("tallkScriptId3",     questData.GetTalkData(QuestData.TalkType.FinishQuest).talkId));
        addPostData.Add(new PostData("tallkScriptId4",     questData.GetTalkData(QuestData.TalkType.AfterBoss).talkId));
        addPostData.Add(new PostData("tallkScriptId5",     questData.GetTalkData(QuestData.TalkType.StartBoss).talkId));
        addPostData.Add(new PostData("questToken",         token));

        action.preparePostData(addPostData);
        // The request is started here, before the task exists. The task built next only waits on
        // that request and does not start it.
        action.request2Server();

        // Wraps the action's wait routine in a task. Nothing runs until the task is handed to
        // StartCoroutine below.
        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        // This continuation handles only the failure case. A successful response does not reach
        // the caller through here; it arrives through recieveEventDungeonTalkScript.
        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                // Turns the task's exception into a status code. The same code is stored and
                // passed to the caller, so both see the same failure value.
                requestEventDungeonTalkScriptStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(eventDungeonTalkScriptDelegate != null){
                    // Hands the caller an empty list and false instead of null, so it can iterate
                    // the result without a null check.
                    eventDungeonTalkScriptDelegate(requestEventDungeonTalkScriptStatus, new List<TalkScriptData>(), false);
                    // Clearing the field means a later call to recieveEventDungeonTalkScript finds
                    // it null and will not report this request a second time.
                    eventDungeonTalkScriptDelegate = null;
                }
            }
        });

        // Set after the task is built but before the coroutine starts, so any error status the
        // continuation writes later is not overwritten. The status therefore runs connecting, then
        // preparing, then either write data or an error code.
        requestEventDungeonTalkScriptStatus = STATUS_PERPARING;
        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Delivers the server result to the stored callback at most once and then clears it. The
    /// status becomes write data whatever value result holds, so the status alone does not tell
    /// success from failure; callers should check result.
    /// </summary>
    public void recieveEventDungeonTalkScript(int result, List<TalkScriptData> talkScriptList, bool clearPresentFlg) {
        if(eventDungeonTalkScriptDelegate != null){
            eventDungeonTalkScriptDelegate(result, talkScriptList, clearPresentFlg);
            eventDungeonTalkScriptDelegate = null;
        }

        requestEventDungeonTalkScriptStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region TOPBANNER_DATA
    /// <summary>
    /// Posts the user id, the event dungeon quest id under the key topbannerEvId, and the quest
    /// token. It follows the same connecting, preparing and write data sequence as the talk script
    /// request.
    /// </summary>
    public void requestTopBannerEventData(int eventDungeonQuestId, int userId, string token, TopBannerEventDataDelegate _topBannerEventDataDelegate) {
        requestTopBannerEventDataStatus = STATUS_CONNECTING;
        topBannerEventDataDelegate = _topBannerEventDataDelegate;

        TopBannerEventDataAction action = new TopBannerEventDataAction();

        ArrayList addPostData = new ArrayList();
        addPostData.Add(new PostData("i",                  userId));
        addPostData.Add(new PostData("topbannerEvId",      eventDungeonQuestId));
        addPostData.Add(new PostData("questToken",         token));

        action.preparePostData(addPostData);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestTopBannerEventDataStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(topBannerEventDataDelegate != null){
                    // On failure the caller receives a freshly constructed TopBannerEventData
                    // rather than null.
                    topBannerEventDataDelegate(requestTopBannerEventDataStatus, new TopBannerEventData());
                    topBannerEventDataDelegate = null;
                }
            }
        });
        requestTopBannerEventDataStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Invokes and clears topBannerEventDataDelegate, then marks the status as write data
    /// regardless of result.
    /// </summary>
    public void recieveTopBannerEventData(int result, TopBannerEventData topBannerEventData) {
        if(topBannerEventDataDelegate != null){
            topBannerEventDataDelegate(result, topBannerEventData);
            topBannerEventDataDelegate = null;
        }

        requestTopBannerEventDataStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region EVENT_DUNGEON
    /// <summary>
    /// Submits an event dungeon battle log through EventDungeonLogSendAction. It shares
    /// battleLogSendDelegate and requestBattleLogSendStatus with the two battle log methods below,
    /// so only one of the three can have a live callback at a time. Its success result comes back
    /// through recieveBattleLogResult.
    /// </summary>
    public void requestEventDungeonLogSendResult(bool questFinished,
                                   ArrayList quizLogDataList,
                                   string quizResultListStr,
                                   string quizTimeListStr,
                                   int helperUserId,
                                   ArrayList treasureResultDataList,
                                   BattleLogSendDelegate _battleLogSendDelegate, 
                                   SubmissionResultData missionResultData = null,
                                   MissionStatusResultData missionStatusResultData = null,
                                   int coop2pFlag = 0) {
        requestBattleLogSendStatus = STATUS_CONNECTING;
        battleLogSendDelegate = _battleLogSendDelegate;

        EventDungeonLogSendAction action = new EventDungeonLogSendAction();
        // The arguments are positional. The seventh is always null here, the mission data may be
        // null through the defaults, and coop2pFlag is passed through unchanged (0 by default).
        action.preparePostData(questFinished,
                                quizLogDataList,
                                quizResultListStr,
                                quizTimeListStr,
                                helperUserId,
                                treasureResultDataList,
                                null,
                                missionResultData,
                                missionStatusResultData,
                                coop2pFlag);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestBattleLogSendStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(battleLogSendDelegate != null){
                    // Fills all fifteen callback parameters: the status, null for every reward and
                    // data object, an empty ArrayList for the level list, and -1 for
                    // overwriteLimitType, matching the receive method's default for that field.
                    battleLogSendDelegate(requestBattleLogSendStatus, null, null, null, null, null, null, new ArrayList(), null, null, null, null, null, null, -1);
                    battleLogSendDelegate = null;
                }
            }
        });
        requestBattleLogSendStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }
    #endregion

    #region GATE
    /// <summary>
    /// The body is empty, so calling this sends no request and changes no status or callback.
    /// </summary>
    public void requestGateDefenders(int enemy_id) {
    }
    #endregion

    #region USER_STATUS
    /// <summary>
    /// Requests user status data for userId and also sends two notification settings read from
    /// PlayersStatus at the time of the call.
    /// </summary>
    public void requestUserStatus(int userId, UserStatusDelegate _userStatusDelegate) {
        requestUserStatusStatus = STATUS_CONNECTING;

        userStatusDelegate = _userStatusDelegate;

        DataRequestAction action = new DataRequestAction();

        ArrayList o = new ArrayList();
        // The request key is sent with its enum name as the post key and its integer value as the
        // post value, both taken from DataRequestAction.RequestKey.UserStatus.
        o.Add(new PostData(DataRequestAction.RequestKey.UserStatus.ToString(), (int)DataRequestAction.RequestKey.UserStatus));
        o.Add(new PostData("i", userId));
        // These values come from the PlayersStatus singleton each time the method is called, so a
        // settings change is picked up by the next request.
        o.Add(new PostData("notifGrimore", PlayersStatus.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
        o.Add(new PostData("notifRecover", PlayersStatus.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));

        action.preparePostData(o);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestUserStatusStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(userStatusDelegate != null){
                    // Unlike most error paths in this class, this one passes null as the data, so
                    // callers must check for null before reading it.
                    userStatusDelegate(requestUserStatusStatus, null);
                    userStatusDelegate = null;
                }
            }
        });
        requestUserStatusStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Invokes and clears userStatusDelegate, then sets the status to write data.
    /// </summary>
    public void recieveUserStatus(int result, UserStatusData userStatusData) {
        if (userStatusDelegate != null) {
            userStatusDelegate(result, userStatusData);
            userStatusDelegate = null;
        }

        requestUserStatusStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region USER_COMMENT_UPDATE
    /// <summary>
    /// Sends a new profile comment. The callback receives only a status code, with no payload.
    /// </summary>
    public void requestUserCommentUpdate(string comment, UserCommentUpdateDelegate _userCommentUpdateDelegate) {
        requestUserCommentUpdateStatus = STATUS_CONNECTING;

        userCommentUpdateDelegate = _userCommentUpdateDelegate;

        UpdateUserCommentAction action = new UpdateUserCommentAction();
        ArrayList addPostData = new ArrayList();
        // The comment is URL-encoded before it is added, so characters such as '&' or '=' cannot
        // break the form fields.
        addPostData.Add(new PostData("comment", AbstractNetworkAction.urlEncode(comment)));


        action.preparePostData(addPostData);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestUserCommentUpdateStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(userCommentUpdateDelegate != null){
                    // On failure the callback receives only the code produced by ExceptionHandler.
                    userCommentUpdateDelegate(requestUserCommentUpdateStatus);
                    userCommentUpdateDelegate = null;
                }
            }
        });
        requestUserCommentUpdateStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Invokes and clears userCommentUpdateDelegate, then sets the status to write data.
    /// </summary>
    public void recieveUserCommentUpdate(int result) {
        if (userCommentUpdateDelegate != null) {
            userCommentUpdateDelegate(result);
            userCommentUpdateDelegate = null;
        }

        requestUserCommentUpdateStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region USER_NAME_UPDATE
    /// <summary>
    /// Same flow as the comment update, but it sends the display name under the key name.
    /// </summary>
    public void requestUserNameUpdate(string name, UserNameUpdateDelegate _userNameUpdateDelegate) {
        requestUserNameUpdateStatus = STATUS_CONNECTING;

        userNameUpdateDelegate = _userNameUpdateDelegate;

        UpdateUserNameAction action = new UpdateUserNameAction();
        ArrayList addPostData = new ArrayList();
        // URL-encoded for the same reason as the comment: reserved form characters in the name
        // would otherwise corrupt the request.
        addPostData.Add(new PostData("name", AbstractNetworkAction.urlEncode(name)));


        action.preparePostData(addPostData);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestUserNameUpdateStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(userNameUpdateDelegate != null){
                    userNameUpdateDelegate(requestUserNameUpdateStatus);
                    userNameUpdateDelegate = null;
                }
            }
        });
        requestUserNameUpdateStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Invokes and clears userNameUpdateDelegate, then sets the status to write data.
    /// </summary>
    public void recieveUserNameUpdate(int result) {
        if (userNameUpdateDelegate != null) {
            userNameUpdateDelegate(result);
            userNameUpdateDelegate = null;
        }

        requestUserNameUpdateStatus = STATUS_WRITE_DATA;
    }
    #endregion
    
    #region BATTLE_LOG_SEND_DEFENDER
    /// <summary>
    /// Defender variant of the battle log send. It uses the six-argument preparePostData overload
    /// with the helper user id fixed at -1 and passes no mission data. Its result also arrives
    /// through recieveBattleLogResult and the shared battleLogSendDelegate.
    /// </summary>
    public void RequestSendBattleLogDefenderResult(  bool questFinished,
                                     ArrayList quizLogDataList,
                                     string quizResultListStr,
                                     string quizTimeListStr,
                                     ArrayList treasureResultDataList, BattleLogSendDelegate onCompleteSendLog) {
        requestBattleLogSendStatus = STATUS_CONNECTING;

        battleLogSendDelegate = onCompleteSendLog;

        BattleLogSendAction action = new BattleLogSendAction();
        action.preparePostData(questFinished,
                                quizLogDataList,
                                quizResultListStr,
                                quizTimeListStr,
                                -1,
                                treasureResultDataList);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestBattleLogSendStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(battleLogSendDelegate != null){
                    // This failure shape is the same fifteen-argument one used by the other battle
                    // log senders, so a single callback can handle results from all three.
                    battleLogSendDelegate(requestBattleLogSendStatus, null, null, null, null, null, null, new ArrayList(), null, null, null, null, null, null, -1);
                    battleLogSendDelegate = null;
                }
            }
        });
        requestBattleLogSendStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }
    #endregion

    #region BATTLE_LOG_SEND
    /// <summary>
    /// Regular battle log submission. The helper user id and mission data are passed through, and
    /// the trailing flag sent to preparePostData is fixed at 0, unlike the event dungeon variant,
    /// which forwards coop2pFlag.
    /// </summary>
    public void requestBattleLogSendResult(     bool questFinished,
                                                ArrayList quizLogDataList,
                                                string quizResultListStr,
                                                string quizTimeListStr,
                                                int helperUserId,
                                                ArrayList treasureResultDataList, 
                                                BattleLogSendDelegate _battleLogSendDelegate, 
                                                SubmissionResultData missionResultData = null, 
                                                EvDungeonPointData evDungeonPointData = null, 
                                                MissionStatusResultData missionStatusResultData = null) {
        
        // Uses the same status field as the event dungeon and defender senders, so polling this
        // field cannot tell which of the three is running.
        requestBattleLogSendStatus = STATUS_CONNECTING;
        
        battleLogSendDelegate = _battleLogSendDelegate;

        BattleLogSendAction action = new BattleLogSendAction();
        action.preparePostData(questFinished,
                                quizLogDataList,
                                quizResultListStr,
                                quizTimeListStr,
                                helperUserId,
                                treasureResultDataList,
                                null,
                                missionResultData,
                                missionStatusResultData,
                                0);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestBattleLogSendStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(battleLogSendDelegate != null){
                    battleLogSendDelegate(requestBattleLogSendStatus, null, null, null, null, null, null, new ArrayList(), null, null, null, null, null, null, -1);
                    battleLogSendDelegate = null;
                }
            }
        });
        requestBattleLogSendStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// The single receive path for all three battle log senders. It forwards its fifteen values
    /// positionally, so the parameter order here must stay in step with the BattleLogSendDelegate
    /// signature and with the error calls above. Optional values default to null, and
    /// overwriteLimitType defaults to -1.
    /// </summary>
    public void recieveBattleLogResult(int result,
                                       RewardData questRewardData,
                                        RewardData   stageRewardData,
                                        RewardData   worldRewardData,
                                        RewardData   treasureRewardData,
                                        RewardAdData adData,
                                        UserStatusData userStatuasData,
                                        ArrayList levelDataList,
                                        SubmissionReceiveData smRecvData = null,
                                        EvDungeonPointData evDungeonPointData = null,
                                        ActScoreQuestData actScoreQuestData = null,
                                        EventResultData eventResultData = null,
                                        EventPictBookResultData eventPictBookResultData = null,
                                        AdditionalResultUesrStatusData addResultUserStatusData = null,
                                        int overwriteLimitType = -1) {

        if(battleLogSendDelegate != null){
            battleLogSendDelegate(result,
                                    questRewardData,
                                    stageRewardData,
                                    worldRewardData,
                                    treasureRewardData,
                                    adData,
                                    userStatuasData,
                                    levelDataList,
                                    smRecvData,
                                    evDungeonPointData,
                                    actScoreQuestData,
                                    eventResultData,
                                    eventPictBookResultData,
                                    addResultUserStatusData,
                                    overwriteLimitType);
            battleLogSendDelegate = null;
        }

        // Set whether or not a callback was waiting, so the status still moves to write data if
        // the callback was already consumed by an error.
        requestBattleLogSendStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region ADDITIONAL_QUIZ
    /// <summary>
    /// Fetches additional quiz data for questId, sending the quiz log collected so far. On failure
    /// the callback receives an empty ArrayList.
    /// </summary>
    public void requestAdditionalQuiz(int questId, ArrayList quizLogDataList, AdditionalQuizDelegate _additionalQuizDelegate) {
        requestAdditionalQuizStatus = STATUS_CONNECTING;
        additionalQuizDelegate = _additionalQuizDelegate;

        AdditionalQuizAction action = new AdditionalQuizAction();
        action.preparePostData(questId, quizLogDataList);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestAdditionalQuizStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(additionalQuizDelegate != null){
                    additionalQuizDelegate( requestAdditionalQuizStatus, new ArrayList());
                    additionalQuizDelegate = null;
                }
            }
        });
        requestAdditionalQuizStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    public void recieveAdditionalQuiz(int result, ArrayList quizDataList) {
        if(additionalQuizDelegate != null){
            additionalQuizDelegate(result, quizDataList);
            additionalQuizDelegate = null;
        }

        requestAdditionalQuizStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region ADDITIONAL_MULTI_ANSWER_QUIZ
    /// <summary>
    /// Uses the same additionalQuizDelegate and requestAdditionalQuizStatus as
    /// requestAdditionalQuiz. Starting one of the two while the other is pending replaces the
    /// earlier callback, and both share the same status.
    /// </summary>
    public void requestAdditionalMultiAnswerQuiz(int questId, ArrayList quizLogDataList, AdditionalQuizDelegate _additionalMultiAnswerQuizDelegate) {
        requestAdditionalQuizStatus = STATUS_CONNECTING;
        additionalQuizDelegate = _additionalMultiAnswerQuizDelegate;

        AdditionalMultiAnswerQuizAction action = new AdditionalMultiAnswerQuizAction();
        action.preparePostData(questId, quizLogDataList);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestAdditionalQuizStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(additionalQuizDelegate != null){
                    additionalQuizDelegate(requestAdditionalQuizStatus, new ArrayList());
                    additionalQuizDelegate = null;
                }
            }
        });
        requestAdditionalQuizStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Receive path for the multi-answer request. It reads and clears the same field as
    /// recieveAdditionalQuiz, so either receive method will answer whichever request stored the
    /// callback last.
    /// </summary>
    public void receiveAdditionalMultiAnswerQuiz(int result, ArrayList multiAnswerQuizDataList) {
        if(additionalQuizDelegate != null){
            additionalQuizDelegate(result, multiAnswerQuizDataList);
            additionalQuizDelegate = null;
        }

        requestAdditionalQuizStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region GOOD_GENRE_QUIZ
    /// <summary>
    /// Fetches quiz data through GoodGenreQuizQuizAction, following the same pattern as the
    /// additional quiz request but with its own callback and status fields.
    /// </summary>
    public void requestGoodGenreQuiz(int questId, ArrayList quizLogDataList, GoodGenreQuizDelegate _goodGenreQuizDelegate) {
        requestGoodGenreQuizStatus = STATUS_CONNECTING;
        goodGenreQuizDelegate = _goodGenreQuizDelegate;

        GoodGenreQuizQuizAction action = new GoodGenreQuizQuizAction();
        action.preparePostData(questId, quizLogDataList);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestGoodGenreQuizStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(goodGenreQuizDelegate != null){
                    goodGenreQuizDelegate(requestGoodGenreQuizStatus, new ArrayList());
                    goodGenreQuizDelegate = null;
                }
            }
        });
        requestGoodGenreQuizStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Invokes and clears goodGenreQuizDelegate, then sets the status to write data.
    /// </summary>
    public void recieveGoodGenreQuiz(int result, ArrayList quizDataList) {
        if(goodGenreQuizDelegate != null){
            goodGenreQuizDelegate(result, quizDataList);
            goodGenreQuizDelegate = null;
        }

        requestGoodGenreQuizStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region STAMP
    /// <summary>
    /// When isWorld is true, the request carries isWld=1. When it is false, preparePostData is not
    /// called at all, so no extra field is added.
    /// </summary>
    public void requestStampGet(bool isWorld, StampGetDelegate _stampGetDelegate) {
        requestStampGetStatus = STATUS_CONNECTING;
        stampGetDelegate = _stampGetDelegate;

        StampGetAction action = new StampGetAction();
        if (isWorld) {
            ArrayList addPostData = new ArrayList();
            addPostData.Add(new PostData("isWld", 1));
            action.preparePostData(addPostData);
        }
        action.request2Server();
        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestStampGetStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(stampGetDelegate != null){
                    // The failure values are zero for the order, day and go-around counts, empty
                    // lists for both list arguments, and null for the URL list.
                    stampGetDelegate(requestStampGetStatus, 0, 0, new ArrayList(), new ArrayList(), 0, null);
                    stampGetDelegate = null;
                }
            }
        });
        requestStampGetStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Forwards all seven stamp values in the same order as the error call, then clears the
    /// callback and sets the status to write data.
    /// </summary>
    public void recieveStampGet(int result, int stampOrder, int stampDay, ArrayList stampPresentDataList, ArrayList stampItemListDataList, int stampGoAround, List<string> afterStampUrlList) {
        if(stampGetDelegate != null){
            stampGetDelegate(result, stampOrder, stampDay, stampPresentDataList, stampItemListDataList, stampGoAround, afterStampUrlList);
            stampGetDelegate = null;
        }

        requestStampGetStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region LOGINQUIZ
    /// <summary>
    /// Requests login quiz data with no extra post fields. The callback is a plain Action, and on
    /// failure it receives a freshly constructed LoginQuizData.
    /// </summary>
    public void requestLoginQuizData(Action<int, LoginQuizData> act) {
        requestLoginQuizDataStatus = STATUS_CONNECTING;
        onRecieveLoginQuizData = act;

        LoginQuizDataAction action = new LoginQuizDataAction();
        action.request2Server();
        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestLoginQuizDataStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (onRecieveLoginQuizData != null) {
                    onRecieveLoginQuizData(requestLoginQuizDataStatus, new LoginQuizData());
                    onRecieveLoginQuizData = null;
                }
            }   
        });
        requestLoginQuizDataStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Invokes and clears onRecieveLoginQuizData, then sets the status to write data.
    /// </summary>
    public void recieveLoginQuizData(int result, LoginQuizData login_quiz_data) {
        if (onRecieveLoginQuizData != null) {
            onRecieveLoginQuizData(result, login_quiz_data);
            onRecieveLoginQuizData = null;
        }

        requestLoginQuizDataStatus = STATUS_WRITE_DATA;
    }

    /// <summary>
    /// Delegates the download to requestImageData, passing the factory and setter methods below. If
    /// that call returns true, the status becomes preparing and setLoginQuizImage later moves it to
    /// write data. If it returns false, the status is set to write data at once and the callback is
    /// called synchronously with 1.
    /// </summary>
    public void requestLoginQuizTexture(LoginQuizData currentLoginQuizData_, ImageRequestDelegate imageRequestDelegate_) {
        requestLoginQuizImageStatus = STATUS_CONNECTING;

        if (requestImageData(currentLoginQuizData_, new CreateCommonImageRequest(createLoginQuizImageRequest), new SetCommonImage(setLoginQuizImage), imageRequestDelegate_)) {
            requestLoginQuizImageStatus = STATUS_PERPARING;
        } else {
            requestLoginQuizImageStatus = STATUS_WRITE_DATA;
            imageRequestDelegate_(1);
        }
    }

    /// <summary>
    /// Factory passed to requestImageData. It returns null when there is no data object. Otherwise
    /// it builds the path from the "loginquiz" folder and imgName plus ".png", so an imgName of
    /// "q01" gives "q01.png" in that folder, and it starts the request before returning it.
    /// </summary>
    public RequestImageAction createLoginQuizImageRequest(object imgContainingData) {
        if (imgContainingData == null)
            return null;

        RequestImageAction action = new RequestImageAction();
        action.setImagePath("loginquiz", ((LoginQuizData)imgContainingData).imgName + ".png");
        action.request2Server();
        
        return action;
    }

    /// <summary>
    /// Setter passed to requestImageData. It casts the container back to LoginQuizData, which
    /// throws InvalidCastException for any other type, stores the texture on it and completes the
    /// image status.
    /// </summary>
    public void setLoginQuizImage(object imgContainingData, Texture2D texture) {
        ((LoginQuizData)imgContainingData).image = texture;
        requestLoginQuizImageStatus = STATUS_WRITE_DATA;
    }

    #region LOGINQUIZ更新
    /// <summary>
    /// Requests login quiz result data. requestParam is handed directly to request2Server and may
    /// be left null by the default.
    /// </summary>
    public void requestLoginQuizResultData(Action<int, LoginQuizResultData> act, LoginQuizData.ResultRequestParam requestParam = null) {
        requestLoginQuizResultDataStatus = STATUS_CONNECTING;
        onRecieveLoginQuizResultData = act;

        LoginQuizResultDataAction action = new LoginQuizResultDataAction();
        action.request2Server(requestParam);
        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestLoginQuizResultDataStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (onRecieveLoginQuizResultData != null) {
                    onRecieveLoginQuizResultData(requestLoginQuizResultDataStatus, new LoginQuizResultData());
                    onRecieveLoginQuizResultData = null;
                }
            }
        });
        requestLoginQuizResultDataStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Invokes and clears onRecieveLoginQuizResultData, then sets the status to write data.
    /// </summary>
    public void recieveLoginQuizResultData(int result, LoginQuizResultData login_quiz_data) {
        if (onRecieveLoginQuizResultData != null)
        {
            onRecieveLoginQuizResultData(result, login_quiz_data);
            onRecieveLoginQuizResultData = null;
        }

        requestLoginQuizResultDataStatus = STATUS_WRITE_DATA;
    }
    #endregion

    /// <summary>
    /// Requests login quiz rewards. The callback receives a status code, a correct-answer count and
    /// the reward list. On failure the count is 0 and the list is empty.
    /// </summary>
    public void requestLoginQuizReward(Action<int, int, List<LoginQuizRewardData>> _delegate) {
        requestLoginQuizRewardStatus = STATUS_CONNECTING;
        loginQuizRewardDelegate = _delegate;

        LoginQuizRewardAction action = new LoginQuizRewardAction();
        action.request2Server();
        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestLoginQuizRewardStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (loginQuizRewardDelegate != null) {
                    loginQuizRewardDelegate(requestLoginQuizRewardStatus, 0, new List<LoginQuizRewardData>());
                    loginQuizRewardDelegate = null;
                }
            }
        });
        requestLoginQuizRewardStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Invokes and clears loginQuizRewardDelegate with the count and list, then sets the status to
    /// write data.
    /// </summary>
    public void receiveLoginQuizReward(int result, int correctCount, List<LoginQuizRewardData> rewardList) {
        if (loginQuizRewardDelegate != null) {
            loginQuizRewardDelegate(result, correctCount, rewardList);
            loginQuizRewardDelegate = null;
        }

        requestLoginQuizRewardStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region NOTIFICATION_REGISTRATION_REQUEST
    /// <summary>
    /// Sends mainToken, registerId and clientVer as they are. Unlike the name and comment updates,
    /// these values are not URL-encoded first.
    /// </summary>
    public void requestNotificationRegistration(string mainToken, string registerId, string clientVer, NotificationRegistrationDelegate _notificationRegistrationDelegate) {
        requestNotificationRegistrationStatus = STATUS_CONNECTING;

        notificationRegistrationDelegate = _notificationRegistrationDelegate;

        NotificationRegistrationAction action = new NotificationRegistrationAction();
        ArrayList addPostData = new ArrayList();
        addPostData.Add(new PostData("mainToken", mainToken));
        addPostData.Add(new PostData("registerId", registerId));
        addPostData.Add(new PostData("clientVer", clientVer));
        action.preparePostData(addPostData);

        action.request2Server();

        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);
        Task task = loadWwwTask.OnComplete( (Task<WWW> t) => {
            if (t.Error != null) {
                requestNotificationRegistrationStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(notificationRegistrationDelegate != null){
                    notificationRegistrationDelegate(requestNotificationRegistrationStatus);
                    notificationRegistrationDelegate = null;
                }
            }
        });
        requestNotificationRegistrationStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }

    /// <summary>
    /// Invokes and clears notificationRegistrationDelegate, then sets the status to write data.
    /// </summary>
    public void recieveNotificationRegistration(int result) {
        if(notificationRegistrationDelegate != null){
            notificationRegistrationDelegate(result);
            notificationRegistrationDelegate = null;
        }

        requestNotificationRegistrationStatus = STATUS_WRITE_DATA;
    }
    #endregion

    #region FRIEND_TOTAL_NUM
    /// <summary>
    /// Requests follower and following totals with no post fields. On failure the callback receives
    /// the status code and null data.
    /// </summary>
    public void requestFollowerFollowingNum(FollowerFollowingNumDelegate _followerFollowingNumDelegate) {
        requestFollowerFollowingNumStatus = STATUS_CONNECTING;
        followerFollowingNumDelegate = _followerFollowingNumDelegate;

        FriendTotalNumAction action = new FriendTotalNumAction();
        action.request2Server();
        Task<WWW> loadWwwTask = new Task<WWW>(action.WaitForNetworkConnection);

        Task task = loadWwwTask.OnComplete((Task<WWW> t) => {
            if (t.Error != null) {
                requestFollowerFollowingNumStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if(followerFollowingNumDelegate != null){
                    followerFollowingNumDelegate(requestFollowerFollowingNumStatus, null );
                    followerFollowingNumDelegate = null;
                }
            }
            
        });
        // As in the other request methods, the status moves to preparing before the coroutine
        // starts, so an error status written by the continuation is not overwritten.
        requestFollowerFollowingNumStatus = STATUS_PERPARING;

        gameObject.StartCoroutine(task);
    }
    #endregion
}
