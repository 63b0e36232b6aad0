using System.Collections;
using IteratorTasks;
using UnityEngine;

public partial class NetworkRequestManager {
    public bool isConnecting() {
        return IsRequestingNewPresentBoxAction() || registerUserStatus == 1 || checkRegisteredStatus == 1 || newGamePlusStatus == 1 || requestBattleStatus == 1 || requestImageStatus == 1 || requestTipsImageStatus == 1 || requestNoErrorImageStatus == 1 || createQuizAccountStatus == 1 || authQuizAccountStatus == 1 || requestNewHashStatus == 1 || requestTutorialChoosingCardStatus == 1 || requestTutorialBossEnemyStatus == 1 || requestWorldDataStatus == 1 || requestAreaDataListStatus == 1 || requestStageDataListStatus == 1 || requestQuestDataListStatus == 1 || requestDefenderQuestDataStatus == 1 || requestAreaAwakeFacilityDataStatus == 1 || requestImproveAreaAwakeFacilityDataStatus == 1 || requestUserDeckDataListStatus == 1 || requestUserMultiDeckDataListStatus == 1 || requestUserDeckImageSmallStatus == 1 || requestUserDeckImageBigStatus == 1 || requestUserDeckChangeStatus == 1 || requestGachaDataListStatus == 1 || requestGachaExeStatus == 1 || requestPresentDataListStatus == 1 || requestPresentAcceptDataListStatus == 1 || requestQuestStepDataStatus == 1 || requestCardSellStatus == 1 || requestCardWarehouseStatus == 1 || requestCardWarehouseDrawStatus == 1 || requestCardCompoStatus == 1 || requestCardEvolveStatus == 1 || requestCardEvolveHintStatus == 1 || requestUserCardDataListStatus == 1 || requestUserWarehouseStatusStatus == 1 || requestUserWarehouseCardDataListStatus == 1 || requestMaterialBoxListStatus == 1 || setServerOptionParamStatus == 1 || requestReserveCardListStatus == 1 || requestSetReserveCardStatus == 1 || requestUserCardImageStatus == 1 || requestCardNewTagUpdateStatus == 1 || requestPictBookCardListStatus == 1 || requestPictBookRewardStatus == 1 || requestNewPictBookCardListStatus == 1 || requestMissionListStatus == 1 || requestMissionGetRewardStatus == 1 || requestUserCardSmallImageStatus == 1 || requestUserCardMiddleImageStatus == 1 || requestUserCardBigImageStatus == 1 || requestUserCardMiddleImage2Status == 1 || requestBattleLogSendStatus == 1 || requestEnemyImageStatus == 1 || requestAreaTextureListStatus == 1 || requestDungeonTextureListStatus == 1 || requestDungeonTextureListForCheckerStatus == 1 || requestAddFollowUserStatus == 1 || requestDeleteFollowUserStatus == 1 || requestDeleteFollowerUserStatus == 1 || requestListFollowingStatus == 1 || requestListFollowerStatus == 1 || requestFriendDetailStatus == 1 || requestFriendCandidateByLevelStatus == 1 || requestFriendCandidateByNameStatus == 1 || requestSendGreetingStatus == 1 || requestListMessageSendFriendStatus == 1 || requestSendMessageStatus == 1 || requestListMessageStatus == 1 || requestListMessageUserStatus == 1 || requestGuildInfoStatus == 1 || requestGuildMasterImageStatus == 1 || requestPvnGetQuestStatus == 1 || requestPvnMatchUserStatus == 1 || requestPvnStepStatus == 1 || requestPvnLogSendStatus == 1 || requestListEventDungeonStatus == 1 || requestEventDungeonStepStatus == 1 || requestEventDungeonTalkScriptStatus == 1 || requestTopBannerEventDataStatus == 1 || requestEventDungeonPrologTalkScriptStatus == 1 || requestUserStatusStatus == 1 || requestUserCommentUpdateStatus == 1 || requestUserNameUpdateStatus == 1 || requestStampGetStatus == 1 || requestLoginQuizDataStatus == 1 || requestLoginQuizImageStatus == 1 || requestLoginQuizResultDataStatus == 1 || requestLoginQuizRewardStatus == 1 || requestNotificationRegistrationStatus == 1 || requestAdditionalQuizStatus == 1 || requestFollowerFollowingNumStatus == 1 || storeFinishedTutorialStepStatus == 1 || usingCrystalDelegateStatus == 1 || checkPurchaseStatus == 1 || checkContinueStatus == 1 || parentalPasswordStatus == 1 || changeQuizAccountStatus == 1 || requestListPurchaseItemStatus == 1 || requestSendSerialListStatus == 1 || requestSendInputSerialStatus == 1 || setPasswordGoogleAccountStatus == 1 || googleAuthForIosStatus == 1 || requestPvnEventRankingStatus == 1 || requestPvnEventHistoryStatus == 1 || requestListEventStatus == 1 || requestListMemoirsStatus == 1 || requestListMemoirsTalkDataStatus == 1 || requestListTalkQuestDataStatus == 1 || requestRaidPortalStatus == 1 || requestRaidPortalAgainStatus == 1 || requestRaidCheckerStatus == 1 || requestRaidRoomListStatus == 1 || requestRaidCreateRoomStatus == 1 || requestRaidJoinRoomStatus == 1 || requestRaidLockRoomStatus == 1 || requestRaidStepStatus == 1 || requestRaidRoomInfoStatus == 1 || requestRaidTalkStatus == 1 || requestRaidSaveLoadStatus == 1 || requestRaidRankingStatus == 1 || m_requestRaidValidatePublicRoomStatus == 1 || requestUploadDataStatus == 1 || getNewGamePlusStatus == 1 || requestTipsDownloadStatus == 1 || requestVoteInfoStatus == 1 || requestDieEventStatus == 1 || requestEVEEventStatus == 1 || requestSetSupportSkillStatus == 1 || requestClearDeckByQuestStatus == 1 || requestFavoriteClearDeckStatus == 1 || requestClearDeckPostStatus == 1 || requestClearDeckPostFavoriteStatus == 1 || requestAreaEventPictBookSatus == 1 || requestDownloadGachaBadgeStatus == 1 || requestDownloadRaidBadgeStatus == 1 || requestCardDecompoStatus == 1 || requestCardDecompoDstStatus == 1 || requestCardDetachExAwakeStatus == 1 || requestRaidBossInfoStatus == 1 || requestAddWarehouseStatus == 1 || requestUpdateJoinRoomStatus == 1 || requestEventShopInfoStatus == 1 || requestPurchasedEventItemStatus == 1 || requestMassiveRaidBattleInfoStatus == 1 || requestMassiveRaidReinforcementStatus == 1 || requestMassiveRaidHistoryStatus == 1 || requestRaidShoutNewInfoStatus == 1 || requestPrizeBoxStatus == 1 || requestOpenPrizeBoxStatus == 1 || requestResetPrizeBoxStatus == 1 || requestGeneratePrizeBoxPointStatus == 1 || requestUpdatePurchaseLockStateStatus == 1 || requestPurchaseLockStateStatus == 1 || requestEditDeckExAwakeEquipStatus == 1 || requestEditDeckExAwakeSupporterEquipStatus == 1 || requestCardExchangeStateStatus == 1 || requestCardExchangeListStatus == 1 || requestCardExchangeExecStatus == 1 || requestCardExchangeTargetStatus == 1 || requestCommonStatus == 1 || IsConnectEvDefence() || IsConnectCoop2P() || m_ActionList.Count > 0;
    }

    public void Task(Task task) {
        gameObject.StartCoroutine(task);
    }

    public static NetworkRequestManager GetInstance() {
        if (manager == null) {
            manager = new NetworkRequestManager();
            gameObject = EL_Singleton<BattleDataManager>.GetInstance();
        }
        return manager;
    }

    public void registerUser(string name, bool agreement, bool above18, int birthYear, int birthMonth, string inviteCode,
        bool hasKtB, int chosenCardId, UserFromAttributeData userFromAttributeData, RegisterUserDelegate _registerUserDelegate) {
        registerUserStatus = 0;
        registerUserDelegate = _registerUserDelegate;
        CreateUserAction action = new CreateUserAction();
        action.name = AbstractNetworkAction.urlEncode(name);
        action.agreement = agreement;
        action.above18 = above18;
        action.birthYear = birthYear;
        action.birthMonth = birthMonth;
        action.inviteCode = AbstractNetworkAction.urlEncode(inviteCode);
        action.hasKtB = hasKtB;
        action.chosenCardId = chosenCardId;
        action.userFromAttributeData = userFromAttributeData;
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                registerUserStatus = ExceptionHandler(t.Error);
                if (registerUserDelegate != null) {
                    registerUserDelegate(registerUserStatus);
                    registerUserDelegate = null;
                }
            }
        });
        registerUserStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveRegisterUser(int status) {
        if (registerUserDelegate != null) {
            registerUserDelegate(status);
            registerUserDelegate = null;
        }
        registerUserStatus = 2;
    }

    public void newGamePlus(string name, bool agreement, bool above18, int birthYear, int birthMonth, string inviteCode,
        bool hasKtB, int chosenCardId, UserFromAttributeData userFromAttributeData, NewGamePlusDelegate _newGamePlusDelegate) {
        newGamePlusStatus = 0;
        newGamePlusDelegate = _newGamePlusDelegate;
        NewGamePlusAction action = new NewGamePlusAction();
        action.name = AbstractNetworkAction.urlEncode(name);
        action.agreement = agreement;
        action.above18 = above18;
        action.birthYear = birthYear;
        action.birthMonth = birthMonth;
        action.inviteCode = AbstractNetworkAction.urlEncode(inviteCode);
        action.hasKtB = hasKtB;
        action.chosenCardId = chosenCardId;
        action.userFromAttributeData = userFromAttributeData;
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                newGamePlusStatus = ExceptionHandler(t.Error);
                if (newGamePlusDelegate != null) {
                    newGamePlusDelegate(newGamePlusStatus);
                    newGamePlusDelegate = null;
                }
            }
        });
        newGamePlusStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveNewGamePlus(int status) {
        if (newGamePlusDelegate != null) {
            newGamePlusDelegate(status);
            newGamePlusDelegate = null;
        }
        newGamePlusStatus = 2;
    }

    public void checkRegister(CheckRegisteredDelegate _checkRegisteredDelegate) {
        checkRegisteredStatus = 0;
        checkRegisteredDelegate = _checkRegisteredDelegate;
        CheckRegisterAction action = new CheckRegisterAction();
        int rt = (int) Native.checkRootedDevice();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("rtcheck", rt));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                checkRegisteredStatus = ExceptionHandler(t.Error);
                if (checkRegisteredDelegate != null) {
                    checkRegisteredDelegate(checkRegisteredStatus, -1, null, -1, null);
                    checkRegisteredDelegate = null;
                }
            }
        });
        checkRegisteredStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveCheckRegistered(int status, int userId, AdvancedUserData advancedUserData, int resultu = -1, NewPresentStatusData presentStatusData = null) {
        if (checkRegisteredDelegate != null) {
            checkRegisteredDelegate(status, userId, advancedUserData, resultu, presentStatusData);
            checkRegisteredDelegate = null;
        }
        checkRegisteredStatus = 2;
        if (EL_Singleton<PlayersStatus>.GetInstance().IsViewTipsEnabled()) {
            GetInstance().RequestDownloadTips();
        }
    }

    public void createQuizAccount(string email, string password, string confirmPassword, int secretQuestionType, string secretQuestionAnswer, CreateQuizAccountDelegate _createQuizAccountDelegate) {
        createQuizAccountStatus = 0;
        createQuizAccountDelegate = _createQuizAccountDelegate;
        QuizAccountCreateAction action = new QuizAccountCreateAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("email", email));
        postDataList.Add(new PostData("password", password));
        postDataList.Add(new PostData("confirmPassword", confirmPassword));
        postDataList.Add(new PostData("secretQuestionType", secretQuestionType));
        postDataList.Add(new PostData("secretQuestionAnswer", AbstractNetworkAction.urlEncode(secretQuestionAnswer)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                createQuizAccountStatus = ExceptionHandler(t.Error);
                if (createQuizAccountDelegate != null) {
                    createQuizAccountDelegate(createQuizAccountStatus);
                    createQuizAccountDelegate = null;
                }
            }
        });
        createQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveCreateQuizAccount(int status) {
        if (createQuizAccountDelegate != null) {
            createQuizAccountDelegate(status);
            createQuizAccountDelegate = null;
        }
        createQuizAccountStatus = 2;
    }

    public void authQuizAccount(string email, string password, AuthQuizAccountDelegate _authQuizAccountDelegate) {
        authQuizAccountStatus = 0;
        authQuizAccountDelegate = _authQuizAccountDelegate;
        QuizAccountAuthAction action = new QuizAccountAuthAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("email", email));
        postDataList.Add(new PostData("password", password));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                authQuizAccountStatus = ExceptionHandler(t.Error);
                if (authQuizAccountDelegate != null) {
                    authQuizAccountDelegate(authQuizAccountStatus, null);
                    authQuizAccountDelegate = null;
                }
            }
        });
        authQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveAuthQuizAccount(int status, AdvancedUserData advancedUserData) {
        if (authQuizAccountDelegate != null) {
            authQuizAccountDelegate(status, advancedUserData);
            authQuizAccountDelegate = null;
        }
        authQuizAccountStatus = 2;
    }

    public void changeQuizAccountPassword(string currentPassword, string newPassword, string newPasswordConfirm, ChangeQuizAccountPasswordDelegate _changeQuizAccountPasswordDelegate) {
        changeQuizAccountStatus = 0;
        changeQuizAccountPasswordDelegate = _changeQuizAccountPasswordDelegate;
        ChangeQuizAccountPasswordAction action = new ChangeQuizAccountPasswordAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("currentPassword", AbstractNetworkAction.urlEncode(currentPassword)));
        postDataList.Add(new PostData("newPassword", AbstractNetworkAction.urlEncode(newPassword)));
        postDataList.Add(new PostData("newPasswordConfirm", AbstractNetworkAction.urlEncode(newPasswordConfirm)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                changeQuizAccountStatus = ExceptionHandler(t.Error);
                if (changeQuizAccountPasswordDelegate != null) {
                    changeQuizAccountPasswordDelegate(changeQuizAccountStatus);
                    changeQuizAccountPasswordDelegate = null;
                }
            }
        });
        changeQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveChangeQuizAccount(int result) {
        if (changeQuizAccountPasswordDelegate != null) {
            changeQuizAccountPasswordDelegate(result);
            changeQuizAccountPasswordDelegate = null;
        }
        changeQuizAccountStatus = 2;
    }

    public void changeQuizAccountQuestion(int secretQuestionType, string secretQuestionAnswer, ChangeQuizAccountPasswordDelegate _changeQuizAccountPasswordDelegate) {
        changeQuizAccountStatus = 0;
        changeQuizAccountPasswordDelegate = _changeQuizAccountPasswordDelegate;
        ChangeQuizAccountQuestionAction action = new ChangeQuizAccountQuestionAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("secretQuestionType", secretQuestionType));
        postDataList.Add(new PostData("secretQuestionAnswer", AbstractNetworkAction.urlEncode(secretQuestionAnswer)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                changeQuizAccountStatus = ExceptionHandler(t.Error);
                if (changeQuizAccountPasswordDelegate != null) {
                    changeQuizAccountPasswordDelegate(changeQuizAccountStatus);
                    changeQuizAccountPasswordDelegate = null;
                }
            }
        });
        changeQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void createGoogleAccount(string account, string accountKey, CreateQuizAccountDelegate _createQuizAccountDelegate) {
        createQuizAccountStatus = 0;
        createQuizAccountDelegate = _createQuizAccountDelegate;
        GoogleAccountCreateAction action = new GoogleAccountCreateAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("account", account));
        postDataList.Add(new PostData("accountKey", accountKey));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                createQuizAccountStatus = ExceptionHandler(t.Error);
                if (createQuizAccountDelegate != null) {
                    createQuizAccountDelegate(createQuizAccountStatus);
                    createQuizAccountDelegate = null;
                }
            }
        });
        createQuizAccountStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void authGoogleAccount(string account, string accountKey, string uniqueId, AuthQuizAccountDelegate _authQuizAccountDelegate) {
        authQuizAccountStatus = 0;
        authQuizAccountDelegate = _authQuizAccountDelegate;
        GoogleAccountAuthAction action = new GoogleAccountAuthAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("account", account));
        postDataList.Add(new PostData("accountKey", accountKey));
        postDataList.Add(new PostData("uniqueId", uniqueId));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                authQuizAccountStatus = ExceptionHandler(t.Error);
                if (authQuizAccountDelegate != null) {
                    authQuizAccountDelegate(authQuizAccountStatus, null);
                    authQuizAccountDelegate = null;
                }
            }
        });
        gameObject.StartCoroutine(task);
        authQuizAccountStatus = 1;
    }

    public void setPasswordGoogleAccount(string CurrentPaswword, string Password, string Password2, SetPasswordGoogleAccountDelegate _setPasswordGoogleAccountDelegate) {
        setPasswordGoogleAccountStatus = 0;
        setPasswordGoogleAccountDelegate = _setPasswordGoogleAccountDelegate;
        GoogleAccountSetPasswordAction action = new GoogleAccountSetPasswordAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("currentPassword", AbstractNetworkAction.urlEncode(CurrentPaswword)));
        postDataList.Add(new PostData("newPassword", AbstractNetworkAction.urlEncode(Password)));
        postDataList.Add(new PostData("newPasswordConfirm", AbstractNetworkAction.urlEncode(Password2)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                setPasswordGoogleAccountStatus = ExceptionHandler(t.Error);
                if (setPasswordGoogleAccountDelegate != null) {
                    setPasswordGoogleAccountDelegate(setPasswordGoogleAccountStatus);
                    setPasswordGoogleAccountDelegate = null;
                }
            }
        });
        gameObject.StartCoroutine(task);
        setPasswordGoogleAccountStatus = 1;
    }

    public void receiveSetPasswordGoogleAccount(int result) {
        if (setPasswordGoogleAccountDelegate != null) {
            setPasswordGoogleAccountDelegate(result);
            setPasswordGoogleAccountDelegate = null;
        }
        setPasswordGoogleAccountStatus = 2;
    }

    public void googleAuthForIos(string account, string password, string uniqueId, GoogleAuthForIosDelegate _googleAuthForIosDelegate) {
        googleAuthForIosStatus = 0;
        googleAuthForIosDelegate = _googleAuthForIosDelegate;
        GoogleAuthForIosAction action = new GoogleAuthForIosAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("account", AbstractNetworkAction.urlEncode(account)));
        postDataList.Add(new PostData("password", AbstractNetworkAction.urlEncode(password)));
        postDataList.Add(new PostData("uniqueId", AbstractNetworkAction.urlEncode(uniqueId)));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                googleAuthForIosStatus = ExceptionHandler(t.Error);
                if (googleAuthForIosDelegate != null) {
                    googleAuthForIosDelegate(googleAuthForIosStatus, null);
                    googleAuthForIosDelegate = null;
                }
            }
        });
        gameObject.StartCoroutine(task);
        googleAuthForIosStatus = 1;
    }

    public void receiveGoogleAuthForIosDelegate(int result, AdvancedUserData advancedUserData) {
        if (googleAuthForIosDelegate != null) {
            googleAuthForIosDelegate(result, advancedUserData);
            googleAuthForIosDelegate = null;
        }
        googleAuthForIosStatus = 2;
    }

    public void requestNewNHash(int userId, NewNHashDelegate _newNHashDelegate) {
        requestNewHashStatus = 0;
        newNHashDelegate = _newNHashDelegate;
        NewNHashAction action = new NewNHashAction();
        ArrayList postDataList = new ArrayList();
        postDataList.Add(new PostData("i", userId));
        action.preparePostData(postDataList, null);
        action.request2Server();
        Task task = new Task<WWW>(action.WaitForNetworkConnection).OnComplete(t => {
            if (t.Error != null) {
                requestNewHashStatus = ExceptionHandler(t.Error);
                if (newNHashDelegate != null) {
                    newNHashDelegate(requestNewHashStatus);
                    newNHashDelegate = null;
                }
            }
        });
        requestNewHashStatus = 1;
        gameObject.StartCoroutine(task);
    }

    public void recieveNewNHash(int status) {
        if (newNHashDelegate != null) {
            newNHashDelegate(status);
            newNHashDelegate = null;
        }
        requestNewHashStatus = 2;
    }

    public void requestEnemyImage(ArrayList battleEnemyDataList, ImageRequestDelegate imageRequestDelegate) {
        requestEnemyImageStatus = 0;
        EL_Singleton<BattleDataManager>.GetInstance().setBattleEnemyData(battleEnemyDataList, new RecieveImage(recieveEnemyImage), imageRequestDelegate);
        requestEnemyImageStatus = 1;
    }

    public void recieveEnemyImage(int result, int imageSizeType) {
        requestEnemyImageStatus = 2;
    }
}
