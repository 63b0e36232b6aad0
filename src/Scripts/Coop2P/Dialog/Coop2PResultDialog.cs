/*
 * Shows the two-player co-op result panel. Open builds one row per member from the manager's
 * member list, totals their answers into a team accuracy percentage, then grows the scale root's y
 * to 1. Tapping another member's icon requests that user's friend details and, on success, opens a
 * profile screen built from them; the emo UI is hidden while the profile is up and shown again
 * when it closes. Close shrinks the panel, and its completion callback destroys the dialog. The
 * locator lookups return anchor transforms from the member rows by member id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Coop2PResultDialog : MonoBehaviour {

    [SerializeField]public GameObject m_memberRoot;
    [SerializeField]public GameObject m_scaleRoot;
    [SerializeField]private SysFontText m_teamAccuracyRate;
    private List<Coop2PResultItem> m_memberItemList = new List<Coop2PResultItem>();
    /// <summary>
    /// Spacing between rows: the first row sits at zero, the second at (0,-110,0), the third at
    /// (0,-220,0).
    /// </summary>
    private readonly Vector3 memberOffset = new Vector3(0,-110,0);

    private bool m_isShow;
    public bool IsShow { get { return m_isShow; }  }
    private Texture2D m_tempIconTexture;

    public void Open()
    {
        // Set only here in the shown code, so IsShow stays true once the dialog has opened.
        m_isShow = true;

        SetupMember();
        // Only y is animated, over 0.2 seconds. iTween finds the completion method on gameObject
        // by its name string, so renaming OnFinishOpen or OnFinishClose silently drops the
        // callback.
        iTween.ScaleTo(m_scaleRoot,iTween.Hash("y",1f,"time",0.2f,"easetype",iTween.EaseType.easeInOutQuad,
                "oncomplete","OnFinishOpen","oncompletetarget",gameObject));
    }
    public void OnFinishOpen()
    {
    }
    public void Close()
    {
        iTween.ScaleTo(m_scaleRoot,iTween.Hash("y",0f,"time",0.2f,"easetype",iTween.EaseType.easeInOutQuad,
                "oncomplete","OnFinishClose","oncompletetarget",gameObject));
    }
    public void OnFinishClose()
    {
        // Unity defers Destroy to the end of the frame, so the call below still runs.
        Destroy(gameObject);
        Coop2PManager.GetInstance().GetCoop2PUI().SetActiveEmo(false);
    }

    public void CleaerMemberList()
    {
        for(int i=0; i<m_memberItemList.Count; i++)
        {
            Coop2PResultItem item = m_memberItemList[i];
            Destroy(item);
        }

        m_memberItemList.Clear();
    }

    public void SetupMember()
    {
        Coop2PManager mgr = Coop2PManager.GetInstance();
        List<Coop2PMemberData> memberList = mgr.MemberDataList;

        float totalCorrectCnt = 0;
        float totalAnswerCnt = 0;
        Vector3 offset = Vector3.zero;
        foreach(Coop2PMemberData memberData in memberList)
        {
            // The row prefab is loaded and instantiated once per member, under m_memberRoot with
            // unit scale.
            GameObject memberObj = (GameObject)Instantiate(Resources.Load("Prefabs/Coop2P/Battle/Coop2PResultItem"));
            memberObj.transform.parent = m_memberRoot.transform;
            memberObj.transform.localScale = Vector3.one;
            memberObj.transform.localPosition = offset;

            Coop2PResultItem item = memberObj.GetComponent<Coop2PResultItem>();
            item.SetData(memberData,OnPressedMemberIcon);
            m_memberItemList.Add(item);

            offset += memberOffset;


            // A count of -1 marks missing data. Logged-out members and members with missing counts
            // still get a row but are left out of the team totals.
            if( memberData.syncData.totalAnswerCnt != -1 && memberData.syncData.totalCorrectCnt != -1 && memberData.syncData.isLogOut == false)
            {
                totalAnswerCnt += memberData.syncData.totalAnswerCnt;
                totalCorrectCnt += memberData.syncData.totalCorrectCnt;
            }
        }

        int accuracyrat;
        // With no counted answers the rate is shown as 0 rather than dividing by zero.
        if( totalAnswerCnt == 0)
        {
            accuracyrat = 0;
        }
        else
        {
            // The totals are floats, so the division is not integer division: 7 correct of 9 gives
            // 77.78, which rounds to 78.
            accuracyrat = Mathf.RoundToInt(totalCorrectCnt / totalAnswerCnt *100);
        }

        m_teamAccuracyRate.Text = accuracyrat.ToString();
    }

    public void OnPressedFinish()
    {
        Close();
    }


    public void OnPressedMemberIcon(long _userID, Texture2D iconTex)
    {
        // Taps on non-positive ids and on the local player's own icon are ignored.
        if( _userID <= 0 )
        {
            return;
        }

        if( PlayersStatus.GetInstance().UserId == _userID ) // 自分を押した時
        {
            return ;
        }

        // Kept for the asynchronous reply. A second tap before the reply arrives replaces it.
        m_tempIconTexture = iconTex;

        loadUserData(_userID);
    }

    private void loadUserData( long userId ){
        // The id is cast to int without a check, so ids beyond the int range wrap.
        NetworkRequestManager.GetInstance().requestFriendDetail((int)userId ,
                new NetworkRequestManager.FriendDetailDelegate( loadFriendDataComplete ) );
    }


    private void loadFriendDataComplete(
            int result,
            UserData userData,
            UserStatusData userStatusData,
            ArrayList userQuizRecordDataList,
            UserBattleRecordData userBattleRecordData,
            int friendFollowingNum,
            bool isFollowing,
            bool isFollower,
            ArrayList pvnRecordDataList,
            bool messagePossibility,
            bool greetingFlag,
            int bestGenreId,
            UserDeckData leaderCardDetail = null
            ){
        // A negative result is a failure. The yes/no error dialog does nothing on 0 and retries
        // the request with userData.id on any other answer.
        if(result < 0){
            DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result,
                    delegate(int _result){
                        if( _result == 0 ) {
                        }else{
                            loadUserData(userData.id);
                        }
                    }, 0);
            return;
        }

        FriendData friendData = new FriendData();
        friendData.userId = userData.id;
        friendData.level = userStatusData.level;
        friendData.name = userData.name;
        friendData.appealComment = userData.appealComment;
        friendData.greetingFlag = greetingFlag;
        friendData.leaderCardImg = userData.leaderCardImg;
        friendData.leaderCardAttr = userData.leaderCardAttr;
        friendData.leaderCardSubAttr = userData.leaderCardSubAttr;
        friendData.leaderCardRarity = userData.leaderCardRarity;
        // The flash icon type is set only when leader card details came back.
        if(leaderCardDetail != null){
            friendData.leaderCardFlashIconType = (int)leaderCardDetail.flashIconType;
        }
        friendData.isFollowing = isFollowing;
        friendData.isFollower = isFollower;
        friendData.noReadNum = 0;
        friendData.banStatus = userData.status;

        // プロフィール生成
        Instantiate( Resources.Load( "Prefabs/System/Profile" ) );
        // Registered before Open so that legend taps on the profile reach OnTapLegendButton.
        ProfileManager.GetInstance().SetOnLegendActiveCallback(OnTapLegendButton);
        // Messaging is offered only when the server allows it and the local player's FriendMask is
        // off.
        ProfileManager.GetInstance().Open(
                friendData,
                m_tempIconTexture,
                userData,
                userStatusData,
                userQuizRecordDataList,
                userBattleRecordData,
                friendFollowingNum,
                isFollowing,
                isFollower,
                pvnRecordDataList,
                (messagePossibility && !PlayersStatus.GetInstance().FriendMask),
                bestGenreId,
                OnCheer,
                OnFollowOn,
                OnFollowOff,
                OnFollowerOff,
                OnCloseComplete,
                leaderCardDetail);


        // Hidden while the profile is shown; OnCloseComplete turns it back on.
        Coop2PManager.GetInstance().GetCoop2PUI().SetActiveEmo(false);
    }

    /// <summary>
    /// The cheer and follow callbacks ignore their results.
    /// </summary>
    private void OnCheer(int result, int pointTotal)
    {

    }

    private void OnFollowOn(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
    {

    }
    
    private void OnFollowOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
    {

    }
    
    private void OnFollowerOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
    {

    }

    private void OnCloseComplete()
    {
        Coop2PManager.GetInstance().GetCoop2PUI().SetActiveEmo(true);
    }


    /// <summary>
    /// Linear search that returns the first row with a matching id. It returns null when no row
    /// matches, including before SetupMember has run.
    /// </summary>
    public Transform GetShoutLocator(long memberId)
    {
        foreach(Coop2PResultItem item in m_memberItemList)
        {
            if( memberId == item.GetMemberId())
            {
                return item.GetShoutRoot();
            }
        }
        return null;
    }

    public Transform GetStampLocator(long memberId)
    {
        foreach(Coop2PResultItem item in m_memberItemList)
        {
            if( memberId == item.GetMemberId())
            {
                return item.GetStampRoot();
            }
        }
        return null;
    }

    private void OnTapLegendButton(bool _isLegend){
        // Hides the parent object while the legend view is active and shows it again when the flag
        // is false.
        transform.parent.gameObject.SetActive(!_isLegend);
    }
}
