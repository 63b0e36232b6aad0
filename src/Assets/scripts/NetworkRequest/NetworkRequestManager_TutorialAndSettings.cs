/*
 * Sends tutorial, friend, crystal, purchase-check, continue, parental-password, option-setting,
 * upload and purchase-item requests to the server, and routes each outcome to a callback supplied
 * by the caller. Every request method follows the same steps: it sets its status field to 0,
 * stores the callback in a field, builds an action with its post data and calls request2Server. It
 * then wraps WaitForNetworkConnection in a Task and starts that Task as a coroutine on gameObject.
 * The Task's completion handler acts only on errors. Successful results arrive through the
 * matching recieve method, which calls the stored callback once, clears it and sets the status to
 * 2. Some request kinds share one status field and one callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using IteratorTasks;
public partial class NetworkRequestManager {

    // ================================================================
    // フォロワー、フォローイング数取得
    // ================================================================

    //フォロワー、フォロー中取得　結果の受け取り
    public void recieverequestFollowerFollowingNum(int result, FriendTotalNumData friendTotalNumData) {
        //返信処理があれば呼び出す   
        if (followerFollowingNumDelegate != null) {
            followerFollowingNumDelegate(result, friendTotalNumData);
            // The callback is cleared after it is called, so it runs at most once for each
            // registration, and a later reply reaches no one.
            followerFollowingNumDelegate = null;
        }
        // 2 is the finished state. It is written even when no callback was waiting.
        requestFollowerFollowingNumStatus = 2;
    }

    // ================================================================
    // 友達一覧取得リクエスト（推奨・リクエスト・リクエスト済み）
    // ================================================================
    public void requestFriendFollowData(FriendFollowDelegate _friendFollowDelegate) {
        // Status 0 marks a fresh request. The status and the callback are single slots, so a
        // second call made before the reply arrives replaces the first caller's callback, and the
        // first caller is never called back.
        requestFriendFollowStatus = 0;
        this.friendFollowDelegate = _friendFollowDelegate;

        FriendFollowDataAction action = new FriendFollowDataAction();
        // The request is issued here, before the Task exists. The Task below only waits on this
        // action through WaitForNetworkConnection.
        action.request2Server();

        // OnComplete checks only t.Error. On success this handler does nothing, and the data is
        // delivered through recieveFriendFollowData instead.
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                // ExceptionHandler turns the error into a status code. That code replaces the
                // in-flight status and is also passed to the callback as its result.
                requestFriendFollowStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (friendFollowDelegate != null) {
                    // No data exists on failure, so the callback receives null. Callers must check
                    // the result code before they use the data argument.
                    friendFollowDelegate(requestFriendFollowStatus, null);
                    friendFollowDelegate = null;
                }
            }
        });
        // Status 1 means in flight. It stays at 1 until either the error handler or
        // recieveFriendFollowData overwrites it.
        requestFriendFollowStatus = 1;
        // The Task advances only once it is started here as a coroutine on gameObject.
        gameObject.StartCoroutine(task);
    }
    // 友達一覧リクエスト返信処理
    public void recieveFriendFollowData(int result, FriendFollowData friendFollowData) {
        // Reply path for the friend list. It hands the server result and the FriendFollowData to
        // the stored callback once, then clears the callback.
        if (friendFollowDelegate != null) {
            friendFollowDelegate(result, friendFollowData);
            friendFollowDelegate = null;
        }
        requestFriendFollowStatus = 2;
    }

    // ================================================================
    // 友達申請リクエスト
    // ================================================================
    public void requestFriendMutualFollow(UrlSchemeAnalyzer analyzer, FriendMutualFollowDelegate _friendMutualFollowDelegate) {
        // Sends a mutual-follow request whose parameters come from a URL scheme that has already
        // been parsed into analyzer.
        requestFriendMutualFollowStatus = 0;

        this.friendMutualFollowDelegate = _friendMutualFollowDelegate;

        FriendMutualFollowAction action = new FriendMutualFollowAction();
        ArrayList postData = new ArrayList();
        // The query values for keys a, b and c are read from the analyzer and posted under the
        // same three keys, in that order.
        postData.Add(new PostData("a", analyzer.GetQueryValueByKey("a")));
        postData.Add(new PostData("b", analyzer.GetQueryValueByKey("b")));
        postData.Add(new PostData("c", analyzer.GetQueryValueByKey("c")));
        action.preparePostData( postData );
        action.request2Server();

        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestFriendMutualFollowStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (friendMutualFollowDelegate != null) {
                    // On failure the callback's second argument is 0, not a value from the server.
                    friendMutualFollowDelegate(requestFriendMutualFollowStatus, 0);
                    friendMutualFollowDelegate = null;
                }
            }
        });
        requestFriendMutualFollowStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // 友達申請リクエスト返信処理
    public void recieveFriendMutualFollow(int result, int resultu) {
        // The second argument of the reply is passed to the callback unchanged.
        if (friendMutualFollowDelegate != null) {
            friendMutualFollowDelegate(result, resultu);
            friendMutualFollowDelegate = null;
        }
        requestFriendMutualFollowStatus = 2;
    }


    // ================================================================
    // チュートリアル進行状況保存リクエスト
    // ================================================================
    public void storeFinishedTutorialStep(int step, TutorialStepDelegate _tutorialStepDelegate) {
        // Saves the finished tutorial step on the server. The callback receives only a status
        // code, so success and failure differ only in that code.
        storeFinishedTutorialStepStatus = 0;
        tutorialStepDelegate = _tutorialStepDelegate;

        TutorialStepAction action = new TutorialStepAction();
        ArrayList postData = new ArrayList();
        // The step number is posted under key t.
        postData.Add(new PostData("t", step));
        action.preparePostData(postData);
        action.request2Server();

        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                storeFinishedTutorialStepStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (tutorialStepDelegate != null) {
                    // The failure status from ExceptionHandler is the only argument, matching the
                    // one-argument reply in recieveStoreFinishedTutorialStep.
                    tutorialStepDelegate(storeFinishedTutorialStepStatus);
                    tutorialStepDelegate = null;
                }
            }
        });
        storeFinishedTutorialStepStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // チュートリアル状況保存リクエスト処理
    public void recieveStoreFinishedTutorialStep(int result) {
        // Reports the save result to the tutorial callback, clears it, and marks the save
        // finished.
        if (tutorialStepDelegate != null) {
            tutorialStepDelegate(result);
            tutorialStepDelegate = null;
        }
        storeFinishedTutorialStepStatus = 2;
    }




    // ================================================================
    // チュートリアルカード2枚一覧取得リクエスト
    // ================================================================
    public void requestTutorialChoosingCardList(TutorialChoosingCardDelegate _tutorialChoosingCardDelegate) {
        // Requests the list of tutorial cards to choose from. The cards come back as an ArrayList
        // through recieveTutorialChoosingCard.
        requestTutorialChoosingCardStatus = 0;
        tutorialChoosingCardDelegate = _tutorialChoosingCardDelegate;

        GetTutorialChoosingCardsAction action = new GetTutorialChoosingCardsAction();
        action.request2Server();

        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestTutorialChoosingCardStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (tutorialChoosingCardDelegate != null) {
                    // On failure the callback receives an empty ArrayList, not null, so a caller
                    // that only iterates the list needs no null check.
                    tutorialChoosingCardDelegate(requestTutorialChoosingCardStatus, new ArrayList());
                    tutorialChoosingCardDelegate = null;
                }
            }
        });
        requestTutorialChoosingCardStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // チュートリアルカード2枚一覧リクエスト返信処理
    public void recieveTutorialChoosingCard(int result, ArrayList userCardDataList) {
        // Passes the server's ArrayList of user card data to the callback as it was received.
        if (tutorialChoosingCardDelegate != null) {
            tutorialChoosingCardDelegate(result, userCardDataList);
            tutorialChoosingCardDelegate = null;
        }
        requestTutorialChoosingCardStatus = 2;
    }

	
    // ================================================================
    // チュートリアルBossゲット
    // ================================================================
    public void requestTutorialBossEnemy(TutorialBossEnemyDelegate _tutorialBossEnemyDelegate) {
        // Requests the tutorial boss. The reply carries both a card list and a BattleEnemyData.
        requestTutorialBossEnemyStatus = 0;
        tutorialBossEnemyDelegate = _tutorialBossEnemyDelegate;

        GetTutorialBossCardsAction action = new GetTutorialBossCardsAction();
        action.request2Server();

        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestTutorialBossEnemyStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (tutorialBossEnemyDelegate != null) {
                    // On failure the callback receives an empty card list and a null enemy. Only
                    // the list can be used without a null check.
                    tutorialBossEnemyDelegate(requestTutorialBossEnemyStatus, new ArrayList(), null);
                    tutorialBossEnemyDelegate = null;
                }
            }
        });
        requestTutorialBossEnemyStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // チュートリアルBoss取得リクエスト返信処理
    public void recieveTutorialBossEnemy(int result, ArrayList userCardDataList, BattleEnemyData battleEnemyData) {
        // Forwards the card list and enemy data together, then clears the callback.
        if (tutorialBossEnemyDelegate != null) {
            tutorialBossEnemyDelegate(result, userCardDataList, battleEnemyData);
            tutorialBossEnemyDelegate = null;
        }
        requestTutorialBossEnemyStatus = 2;
    }



    // ========================================================================================
    // Crystal使用通信

    // ================================================================
    // Crystal使用リクエスト
    // ================================================================
    public void requestUsingCrystal(int actionType, UsingCrystalDelegate _usingCrystalDelegate, int useCrystalNum = 0) {
        // Spends crystals for the given actionType. The notification settings and the continue
        // token are also sent with the request.
        usingCrystalDelegateStatus = 0;
        usingCrystalDelegate = _usingCrystalDelegate;

        UsingCrystalAction action = new UsingCrystalAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("actionId", actionType));
        // useCrystalNum defaults to 0, which leaves the crystal field out. For example,
        // useCrystalNum 5 posts actionId, crystal=5 and the three fields below. A value of 0 or
        // less posts only actionId and those three fields.
        if (useCrystalNum > 0) {
            postData.Add(new PostData("crystal", useCrystalNum));
        }
        // The notification settings and the continue token are read from the PlayersStatus
        // singleton when the request is built. They reflect the settings at that moment, not at
        // the time of the reply.
        postData.Add(new PostData("notifGrimore", PlayersStatus.GetInstance().GetConfigStatus_NOTIFGRIMORE()));
        postData.Add(new PostData("notifRecover", PlayersStatus.GetInstance().GetConfigStatus_NOTIFACTIONFULL()));
        // The continue token is posted in its ToString form.
        postData.Add(new PostData("cToken", PlayersStatus.GetInstance().GetContinueToken().ToString()));
        action.preparePostData(postData);
        action.request2Server();

        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                usingCrystalDelegateStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (usingCrystalDelegate != null) {
                    // On failure the callback receives null in place of a UserStatusData, so the
                    // result code must be checked first.
                    usingCrystalDelegate(usingCrystalDelegateStatus, null);
                    usingCrystalDelegate = null;
                }
            }
        });
        usingCrystalDelegateStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // Crystal使用リクエスト返信処理
    public void recieveUsingCrystal(int result, UserStatusData userStatusData) {
        // Hands the reply's UserStatusData to the crystal callback once and marks the request
        // finished.
        if (usingCrystalDelegate != null) {
            usingCrystalDelegate(result, userStatusData);
            usingCrystalDelegate = null;
        }
        usingCrystalDelegateStatus = 2;
    }



    // ========================================================================================
    // 課金（pt）年齢制限による課金チェック

    // ================================================================
    // 年齢制限による課金チェックリクエスト
    // ================================================================
    public void requestCheckPurchase(string productId, int stopperFlag, int isAndroid, CheckPurchaseDelegate _checkPurchaseDelegate) {
        // Asks the server whether a purchase of productId may go ahead under the age limit. The
        // result comes back as AgeLimitData.
        checkPurchaseStatus = 0;
        checkPurchaseDelegate = _checkPurchaseDelegate;

        CheckPurchaseAction action = new CheckPurchaseAction();
        ArrayList postData = new ArrayList();
        // productId, stopperFlag and isAndroid are posted unchanged. isAndroid is an int here, not
        // a bool.
        postData.Add(new PostData("productId", productId));
        postData.Add(new PostData("stopperFlag", stopperFlag));
        postData.Add(new PostData("isAndroid", isAndroid));
        action.preparePostData(postData);
        action.request2Server();

        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                checkPurchaseStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (checkPurchaseDelegate != null) {
                    // On failure the callback receives a null AgeLimitData along with the error
                    // status.
                    checkPurchaseDelegate(checkPurchaseStatus, null);
                    checkPurchaseDelegate = null;
                }
            }
        });
        checkPurchaseStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // 年齢制限による課金チェックリクエスト処理
    public void recieveCheckPurchase(int result, AgeLimitData ageLimitData) {
        // Delivers the AgeLimitData reply to the purchase-check callback.
        if (checkPurchaseDelegate != null) {
            checkPurchaseDelegate(result, ageLimitData);
            checkPurchaseDelegate = null;
        }
        checkPurchaseStatus = 2;
    }




    // ========================================================================================
    // コンテニュー条件チェック

    // ================================================================
    // コンテニュー条件リクエスト
    // ================================================================
    public void requestCheckContinue(CheckContinueDelegate _checkContinueDelegate) {
        // Asks the server whether the player may continue. This method adds no post fields before
        // request2Server.
        checkContinueStatus = 0;
        checkContinueDelegate = _checkContinueDelegate;

        CheckContinueAction action = new CheckContinueAction();
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                checkContinueStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (checkContinueDelegate != null) {
                    // On failure the callback receives a null UserStatusData.
                    checkContinueDelegate(checkContinueStatus, null);
                    checkContinueDelegate = null;
                }
            }
        });
        checkContinueStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // コンテニュー条件リクエスト返信処理
    public void recieveCheckContinue(int result, UserStatusData userStatusData) {
        // Forwards the continue check result and the player status from the reply, then marks the
        // check finished.
        if (checkContinueDelegate != null) {
            checkContinueDelegate(result, userStatusData);
            checkContinueDelegate = null;
        }
        checkContinueStatus = 2;
    }




    // ========================================================================================
    // 親権限PW

    // ================================================================
    // 親権限PW設定リクエスト
    // ================================================================
    public void requestSetParentPassword(string password, string confirmPassword, string newPassword, int parentPassFlag, ParentalPasswordDelegate _parentalPasswordDelegate) {
        // Shares parentalPasswordStatus and parentalPasswordDelegate with
        // requestCheckParentPassword. Only one of the two can be awaited at a time, and both
        // replies come back through recieveParentalPassword.
        parentalPasswordStatus = 0;
        parentalPasswordDelegate = _parentalPasswordDelegate;

        ParentalPasswordAction action = new ParentalPasswordAction();
        // type 0 makes this ParentalPasswordAction a set operation. requestCheckParentPassword
        // uses type 1 on the same action class.
        action.type = 0;
        ArrayList postData = new ArrayList();
        // All three password strings and the flag are posted as given. This method does not
        // compare password with confirmPassword.
        postData.Add(new PostData("password", password));
        postData.Add(new PostData("confirmPassword", confirmPassword));
        postData.Add(new PostData("newPassword", newPassword));
        postData.Add(new PostData("parentPassFlag", parentPassFlag));
        action.preparePostData(postData);
        action.request2Server();

        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                parentalPasswordStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (parentalPasswordDelegate != null) {
                    parentalPasswordDelegate(parentalPasswordStatus, null);
                    parentalPasswordDelegate = null;
                }
            }
        });
        parentalPasswordStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // 親権限PW設定リクエスト返信処理
    public void recieveParentalPassword(int result, UserStatusData userStatusData) {
        // Reply path for both the set and the check password requests. Which of the two was sent
        // is not visible here.
        if (parentalPasswordDelegate != null) {
            parentalPasswordDelegate(result, userStatusData);
            parentalPasswordDelegate = null;
        }
        parentalPasswordStatus = 2;
    }
    // ================================================================
    // 親権限PW確認リクエスト
    // ================================================================
    public void requestCheckParentPassword(string password, ParentalPasswordDelegate _parentalPasswordDelegate) {
        // Resets the same status field and replaces the same callback as requestSetParentPassword.
        // Starting a check while a set request is still pending takes over that request's
        // callback.
        parentalPasswordStatus = 0;
        parentalPasswordDelegate = _parentalPasswordDelegate;

        ParentalPasswordAction action = new ParentalPasswordAction();
        // type 1 makes this a check operation. Only the password itself is posted.
        action.type = 1;
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("password", password));
        action.preparePostData(postData);
        action.request2Server();

        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                parentalPasswordStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (parentalPasswordDelegate != null) {
                    parentalPasswordDelegate(parentalPasswordStatus, null);
                    parentalPasswordDelegate = null;
                }
            }
        });
        parentalPasswordStatus = 1;
        gameObject.StartCoroutine(task);
    }


    /// ////////////////////////////////////////////////////////////////////////////////////////
    /// オプション設定用API用
    /// ////////////////////////////////////////////////////////////////////////////////////////

    // ================================================================
    // パラメータ設定リクエスト
    // ================================================================
    public void requestSetOptionSettings(int stopperFlag, int parentalPasswordFlag, SetOptionSettingsDelegate _setOptionSettingsDelegate) {
        // requestSetOptionSettings, requestSetParentalPassFlag and requestSetStopperFlag all write
        // setOptionSettingsStatus and setOptionSettingsDelegate. All three are answered through
        // recieveSetOptionSettings, so starting one replaces the callback of any other still in
        // flight.
        setOptionSettingsStatus = 0;
        setOptionSettingsDelegate = _setOptionSettingsDelegate;
        
        SetOptionSettingsAction action = new SetOptionSettingsAction();
        ArrayList postData = new ArrayList();
        // Both flags are posted in one request, parentPassFlag first and stopperFlag second.
        postData.Add(new PostData("parentPassFlag", parentalPasswordFlag));
        postData.Add(new PostData("stopperFlag", stopperFlag));
        action.preparePostData(postData);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                setOptionSettingsStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (setOptionSettingsDelegate != null) {
                    setOptionSettingsDelegate(setOptionSettingsStatus);
                    setOptionSettingsDelegate = null;
                }
            }
        });
        setOptionSettingsStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // パラメータ設定リクエスト返信処理
    public void recieveSetOptionSettings(int result) {
        // Calls the option-settings callback with the result only. This is shared by the combined
        // request and the two single-flag requests.
        if (setOptionSettingsDelegate != null) {
            setOptionSettingsDelegate(result);
            setOptionSettingsDelegate = null;
        }
        setOptionSettingsStatus = 2;
    }



    // ================================================================
    // サーバ側オプション設定リクエスト(素材ボックス開閉)
    // ================================================================
    public void requestSetMaterialBoxStatus( int materialBoxFlag, SetServerOptionParamDelegate _setServerOptionParamDelegate ) {
        // Fills in only materialBoxFlag. The other fields keep whatever values the new
        // ServerOptionParam starts with, and each is posted only if it passes the checks in
        // requestSetServerOptionParam.
        ServerOptionParam param = new ServerOptionParam();
        param.materialBoxFlag = materialBoxFlag;
        requestSetServerOptionParam( param, _setServerOptionParamDelegate );
    }
    // ================================================================
    // サーバ側オプション設定リクエスト汎用型
    // ================================================================
    public void requestSetServerOptionParam( ServerOptionParam param, SetServerOptionParamDelegate _setServerOptionParamDelegate ) {
        // Generic server option update. Only the fields of param that hold a usable value are
        // sent.
        setServerOptionParamStatus = 0;
        setServerOptionParamDelegate = _setServerOptionParamDelegate;
        
        SetServerOptionParamAction action = new SetServerOptionParamAction();
        ArrayList postData = new ArrayList();
        // Each int field is posted only when it is zero or more, so a negative value leaves its
        // key out. For example, materialBoxFlag 1 with followBlockFlag -1 posts mtralBoxStatus=1
        // and omits fwblkStatus.
        if(param.materialBoxFlag >= 0) postData.Add(new PostData("mtralBoxStatus", param.materialBoxFlag));
        if(param.followBlockFlag >= 0) postData.Add(new PostData("fwblkStatus", param.followBlockFlag));
        if(param.releaseAllAreaFlag >= 0) postData.Add(new PostData("alAraOpn", param.releaseAllAreaFlag));
		// The genre string is posted only when it is neither null nor empty.
		if (!string.IsNullOrEmpty (param.selectedGenreStr)) {
            postData.Add (new PostData ("choiceQuizGenre", param.selectedGenreStr));
        }
        // This key name comes from a UserStatusData constant rather than a string literal. It
        // still follows the same rule of posting only when the value is zero or more.
        if(param.sameEvolMaterialBoxFlag >= 0) postData.Add(new PostData(UserStatusData.SAME_EVOL_MATERIAL_ALLOCATION, param.sameEvolMaterialBoxFlag));
        // The request is still issued even when every check above failed and the post list is
        // empty.
        action.preparePostData(postData);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                setServerOptionParamStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (setServerOptionParamDelegate != null) {
                    setServerOptionParamDelegate(setServerOptionParamStatus);
                    setServerOptionParamDelegate = null;
                }
            }
        });
        setServerOptionParamStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // サーバ側オプション設定リクエスト返信処理
    public void recieveSetServerOptionParam(int result) {
        // Delivers the server option result to its callback, which has a single slot like the
        // others.
        if (setServerOptionParamDelegate != null) {
            setServerOptionParamDelegate(result);
            setServerOptionParamDelegate = null;
        }
        setServerOptionParamStatus = 2;
    }


    /// ////////////////////////////////////////////////////////////////////////////////////////
    /// 分割用API用
    /// ////////////////////////////////////////////////////////////////////////////////////////

    // ================================================================
    // ペアレンタル設定リクエスト
    // ================================================================
    public void requestSetParentalPassFlag(int parentPassFlag, SetOptionSettingsDelegate _setOptionSettingsDelegate) {
        // Sends only the parental password flag through SetParentalPassFlagAction. It reuses the
        // option-settings status and callback, so its reply arrives through
        // recieveSetOptionSettings.
        setOptionSettingsStatus = 0;
        setOptionSettingsDelegate = _setOptionSettingsDelegate;

        SetParentalPassFlagAction action = new SetParentalPassFlagAction();
        ArrayList postData = new ArrayList();
        postData.Add(new PostData("parentPassFlag", parentPassFlag));
        action.preparePostData(postData);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                setOptionSettingsStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (setOptionSettingsDelegate != null) {
                    // The failure status is delivered through the shared option-settings callback.
                    setOptionSettingsDelegate(setOptionSettingsStatus);
                    setOptionSettingsDelegate = null;
                }
            }
        });
        setOptionSettingsStatus = 1;
        gameObject.StartCoroutine(task);

    }
    // ================================================================
    // ゲーム中断設定リクエスト
    // ================================================================
    public void requestSetStopperFlag(int stopperFlag, SetOptionSettingsDelegate _setOptionSettingsDelegate) {
        // Sends only the stopper flag through SetStopperFlagAction. Like
        // requestSetParentalPassFlag, it shares the option-settings status and callback.
        setOptionSettingsStatus = 0;
        setOptionSettingsDelegate = _setOptionSettingsDelegate;

        SetStopperFlagAction action = new SetStopperFlagAction();
        ArrayList postData = new ArrayList();
        // Only stopperFlag is posted. The combined request posts it together with parentPassFlag.
        postData.Add(new PostData("stopperFlag", stopperFlag));
        action.preparePostData(postData);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                setOptionSettingsStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (setOptionSettingsDelegate != null) {
                    setOptionSettingsDelegate(setOptionSettingsStatus);
                    setOptionSettingsDelegate = null;
                }
            }
        });
        setOptionSettingsStatus = 1;
        gameObject.StartCoroutine(task);
    }

    // ================================================================
	// ユーザデータアップロードリクエスト
    // ================================================================
	public void RequestUploadData( System.Action<int,int> _act, string _data ) {
        // Uploads a data string. The callback is a System.Action<int,int> kept in
        // m_uploadDataAction rather than a named delegate type.
        requestUploadDataStatus = 0;
		m_uploadDataAction = _act;

        UploadDataAction action = new UploadDataAction();
        ArrayList postData = new ArrayList();
		// The whole string is posted under key d as a single field.
		postData.Add(new PostData("d", _data));
        action.preparePostData(postData);
        action.request2Server();

        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestUploadDataStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (m_uploadDataAction != null) {
					// On failure the second argument is -1, because no send ID came back from the
					// server.
					m_uploadDataAction(requestUploadDataStatus,-1);
                    m_uploadDataAction = null;
                }
            }
        });
        requestUploadDataStatus = 1;
        gameObject.StartCoroutine(task);
    }

    // ================================================================
    // アップロードリクエスト応答
    // ================================================================
	public void ReceiveUploadData( int result, int sendID ) {
		// Passes the server result and the sendID assigned by the server to the upload callback
		// once, then clears it.
		if (m_uploadDataAction != null) {
			m_uploadDataAction(result,sendID);
			m_uploadDataAction = null;
		}
		requestUploadDataStatus = 2;
	}

    // ================================================================
    // アイテム購入リクエスト
    // ================================================================
    public void requestListPurchaseItem(ListPurchaseItemDelegate _responceDelegate)
    {
        // Requests the list of purchasable items. The reply is a typed List<PurchaseItemData>, not
        // an ArrayList.
        requestListPurchaseItemStatus = 0;
        listPurchaseItemDelegate = _responceDelegate;
        
        ListPurhcaseItemAction action = new ListPurhcaseItemAction();
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t =>
        {
            if (t.Error != null)
            {
                requestListPurchaseItemStatus = NetworkRequestManager.ExceptionHandler(t.Error);
                if (listPurchaseItemDelegate != null)
                {
                    // On failure the callback receives a null list, unlike the tutorial card
                    // requests, which pass an empty one.
                    listPurchaseItemDelegate( requestListPurchaseItemStatus, null );
                    listPurchaseItemDelegate = null;
                }
            }
        });
        requestListPurchaseItemStatus = 1;
        gameObject.StartCoroutine(task);
    }
    // アイテム購入リクエスト返信処理
    public void recieveListPurchaseItem(int result, List<PurchaseItemData> purchaseItemList )
    {
        // Hands the typed item list from the reply to the callback once, then marks the request
        // finished.
        if (listPurchaseItemDelegate != null)
        {
            listPurchaseItemDelegate(result, purchaseItemList);
            listPurchaseItemDelegate = null;
        }
        requestListPurchaseItemStatus = 2;
    }
}
