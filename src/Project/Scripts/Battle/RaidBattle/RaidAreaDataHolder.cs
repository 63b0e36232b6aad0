/*
 * Holds the raid area screen's shared state as a singleton: the user's status, the area and talk
 * data, the boss and quest info for the current selection, room and lobby member data, and texture
 * references taken from GameManager. Callers fill it through the Set methods, with user status and
 * area data set before SetTextureDate. Later screens read it back through lookups that scan
 * RaidAreaData.bossGroupList or RaidBossInfo.groups by id and return null or -1 when nothing
 * matches. SelectBossId and SelectEnemyId link these lookups: GetSelectBossGroup and
 * GetSelectQuestData resolve them, and HasEnoughMP depends on the result. OnDestroy destroys every
 * texture the holder still references.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidAreaDataHolder : EL_Singleton<RaidAreaDataHolder> {

    //========================================
    //Technical
    //========================================

    private Texture2D[] m_AreaIconList = new Texture2D[] { };
    /// <summary>
    /// Starts as an empty array rather than null, so a banner lookup made before SetTextureDate
    /// simply finds nothing and returns null.
    /// </summary>
    private Texture2D[] m_AreaFilterBossBannerImgList = new Texture2D[]{};
    private Texture2D m_CharaImg;
    private Texture2D m_SmallCharaImg;
    private Texture2D m_BannerImg;
    private Texture2D m_TickerImg;
    private Texture2D m_SpEventButtonImg;

    public bool IsAndSearch;

    //========================================
    //Function
    //========================================

    protected override void Initialize()
    {

    }

    public bool IsRestart { get; set; }
    public bool IsRematch { get; set; }

    //========================================
    //ユーザーデータ管理
    //========================================

    public UserStatusData UserStatusData { get; private set;}
    public void SetUserStatusData( UserStatusData	_data)
    {
        this.UserStatusData = _data;
    }
    /// <summary>
    /// Compares against UserStatusData.userId, so SetUserStatusData must have run first;
    /// SetRoomMemberDataList calls this once per member.
    /// </summary>
    public bool IsMe(int userId)
    {
        return (this.UserStatusData.userId == userId);
    }
    /// <summary>
    /// Both the maximum and the current action value must reach the selected quest's
    /// requiredAction. For example, requiredAction 30 with actionMax 50 and action 20 gives false.
    /// When no quest is selected the result is also false.
    /// </summary>
    public bool HasEnoughMP()
    {
        QuestData questData = EL_Singleton<RaidAreaDataHolder>.I.GetSelectQuestData();
        if (questData == null) return false;

        if (this.UserStatusData.actionMax < questData.requiredAction ||
            this.UserStatusData.action < questData.requiredAction )
        {
            return false;
        }

        return true;
    }

    //========================================
    //エリアデータ管理
    //========================================

    public RaidAreaData RaidAreaData { get; private set; }
    public RaidTalkData RaidTalkData { get; private set; }

    public void SetRaidAreaData(RaidAreaData raidAreaData)
    {
        this.RaidAreaData = raidAreaData;
    }

    public void SetRaidTalkData(RaidTalkData talkData)
    {
        this.RaidTalkData = talkData;
    }

    //========================================
    //テクスチャデータ管理
    //========================================

    public void SetTextureDate()
    {
        // When GameManager is absent nothing is assigned and the earlier textures stay.
        var gameManager = GameManager.GetInstance();
        if (gameManager != null)
        {
            this.m_AreaIconList = gameManager.RaidAreaIconTex;
            this.m_AreaFilterBossBannerImgList = gameManager.RaidBossBannerTex;

            // RaidNPCTex needs at least two entries: index 0 becomes the full character image and
            // index 1 the small one. With fewer entries both fields keep their previous values.
            if (gameManager.RaidNPCTex != null &&
                gameManager.RaidNPCTex.Length > 1)
            {
                this.m_CharaImg = gameManager.RaidNPCTex[0];
                this.m_SmallCharaImg = gameManager.RaidNPCTex[1];
            }

            this.m_BannerImg = gameManager.RaidBannerTex;
            this.m_TickerImg = gameManager.RaidTickerTex;
            
            // The special-event button texture is taken only when RaidAreaData is already set and
            // its eventInfo has a non-zero spEventType, so SetRaidAreaData must run before this
            // method, as InitializeRaidBattle does.
            if (RaidAreaData != null && RaidAreaData.eventInfo != null && RaidAreaData.eventInfo.spEventType != 0)
            {
                this.m_SpEventButtonImg = gameManager.RaidSpEventButtonTex;
            }
        }
    }

    public Texture2D GetAreaIcon(string name)
    {
        // The caller passes the name without its extension: "area01" matches a texture named
        // "area01.png". The first match in array order wins, and null means no texture carries
        // that name.
        string iconName = name + ".png";
        foreach (Texture2D tex in m_AreaIconList)
        {
            if (tex.name == iconName)
            {
                return tex;
            }
        }
        return null;
    }

    public Texture2D GetAreaFilterBossBannerImg(string name)
    {
        // Uses the same ".png" suffix rule and first-match scan as GetAreaIcon, but over the boss
        // banner array.
        string bossBaneer = name + ".png";
        foreach (Texture2D tex in m_AreaFilterBossBannerImgList)
        {
            if (tex.name == bossBaneer)
            {
                return tex;
            }
        }
        return null;
    }

    public Texture2D GetSmallCharaImg()
    {
        return this.m_SmallCharaImg;
    }

    public Texture2D GetCharaImg()
    {
        return this.m_CharaImg;
    }

    public Texture2D GetBannerImg()
    {
        return this.m_BannerImg;
    }

    public Texture2D GetTickerImg()
    {
        return this.m_TickerImg;
    }

    public Texture2D GetSpEventButtonImg()
    {
        return this.m_SpEventButtonImg;
    }

    //========================================
    //クエスト選択データ
    //========================================

    public RaidBossInfo RaidBossInfo { get; private set; }
    public void SetRaidBossInfo(RaidBossInfo bossInfo)
    {
        this.RaidBossInfo = bossInfo;
    }

    /// <summary>
    /// Walks every group's quest list in order and returns the first quest with that id, or null.
    /// RaidBossInfo must already be set through SetRaidBossInfo or SetDataFromDeckJump.
    /// </summary>
    public QuestData GetQuestDataFromId(int questId)
    {
        foreach (RaidBossInfo.BossGroup group in this.RaidBossInfo.groups)
        {
            foreach (QuestData data in group.quests)
            {
                if (data.id == questId)
                {
                    return data;
                }
            }
        }
        
        return null;
    }
    public bool IsEnableBattleSpeedMode()
    {
        // Only the first boss group's enableSpeedMode flag is consulted. The result is false when
        // RaidBossInfo is unset or that first entry is null.
        bool enableSpeedMode = false;
        if (this.RaidBossInfo != null)
        {
            var group = this.RaidBossInfo.groups[0];
            if (group != null)
            {
                enableSpeedMode = group.enableSpeedMode;
            }
        }
        return enableSpeedMode;
    }

    public int SelectBossId { get; set; }
    /// <summary>
    /// The lookups below compare this value with QuestData.id and SimpleQuestData.id, so it carries
    /// a quest id.
    /// </summary>
    public int SelectEnemyId { get; set; }

    //--------------------------------------------------------
    // deck jump時に設定することがあるもの
    //--------------------------------------------------------
    public int SelectDeckNo
    {
        // Backed by m_SelectDeckNo, which starts at -1 and is set back to -1 by
        // ResetQuestCacheData.
        get { return m_SelectDeckNo; }
        set { m_SelectDeckNo = value; }
    }

    public bool IsPlayFriend
    {
        get { return m_IsPlayFriend; }
        set { m_IsPlayFriend = value; }
    }

    public bool IsTutorial { get; set; }

    public bool IsRoomMaker
    {
        get { return m_isRoomMaker; }
        set { m_isRoomMaker = value; }
    }

    public string InputPassCode { get; set; }

    //--------------------------------------------------------------
    // ロビーで必要になるデータ
    //--------------------------------------------------------------
    public RaidRoomListData RoomListData { get; set; }

    /// <summary>
    /// Assigned only through SetSelectRoomInfo, which also copies the room's boss and enemy ids
    /// into the selection.
    /// </summary>
    public RaidRoomListData.RoomListInfo SelectRoomInfo { get; private set; }

    //--------------------------------------------------------------
    // ロビーで必要になるRoomId
    //--------------------------------------------------------------
    public RaidRoomData RoomData { get; set; }
    
    //--------------------------------------------------------------
    // ロビーで必要になるメンバー情報
    //--------------------------------------------------------------
    public List<RaidRoomInfoData.RoomMemberData> MemberList { get; private set; }

    public int MemberCount
    {
        // MemberList is set only by SetRoomMemberDataList, so this count reflects the last list
        // passed there.
        get { return MemberList.Count; }
    }

    public PlayersStatus.RaidSaveData RaidSaveData { get; set; }

    /// <summary>
    /// Clears only the selection-related data. SelectBossId, RaidAreaData, RoomListData and
    /// MemberList keep their values.
    /// </summary>
    public void ResetQuestCacheData()
    {
        this.RaidBossInfo = null;
        this.RoomData = null;
        this.SelectRoomInfo = null;
        this.SelectEnemyId = 0;
        this.SelectDeckNo = -1;
    }

    /// <summary>
    /// Because this is a struct, UpdateInfo changes only the instance it is called on; calling it
    /// on a copy, such as one returned from a property, leaves the stored value unchanged.
    /// </summary>
    public struct FilterInfo
    {
        public int tagBit;
        public int levelIdx;
        public int bossId;
        public int difficultyIdx;
        public int preDifficultIdx;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FilterInfo(int _tagBit, int _levelIdx, int _bossId, int _difficultyIdx, int _preDifficultIdx)
        {
            this.tagBit = _tagBit;
            this.levelIdx = _levelIdx;
            this.bossId = _bossId;
            this.difficultyIdx = _difficultyIdx;
            this.preDifficultIdx = _preDifficultIdx;
        }

        /// <summary>
        /// FilterInfoの更新処理
        /// </summary>
        public void UpdateInfo(int _tagBit, int _levelIdx, int _bossId, int _difficultyIdx, int _preDifficultIdx)
        {
            this.tagBit = _tagBit;
            this.levelIdx = _levelIdx;
            this.bossId = _bossId;
            this.difficultyIdx = _difficultyIdx;
            this.preDifficultIdx = _preDifficultIdx;
        }
    }

    public string GetTipsString()
    {
        // An empty string comes back when the tip list is null or empty, or when the randomly
        // picked entry is null or empty; no second pick is made.
        if (this.RaidAreaData.tipsStr == null  || this.RaidAreaData.tipsStr.Count <= 0)
           return string.Empty;

        System.Random random = new System.Random();
        // The upper bound of Next is exclusive: with three tips the index is 0, 1 or 2. A new
        // System.Random is created on every call.
        int dataIdx = random.Next(0, this.RaidAreaData.tipsStr.Count);

        if (this.RaidAreaData.tipsStr[dataIdx] != null &&
            !string.IsNullOrEmpty(this.RaidAreaData.tipsStr[dataIdx]))
            return this.RaidAreaData.tipsStr[dataIdx];

        return string.Empty;
    }
    
    public void SetSelectRoomInfo(RaidRoomListData.RoomListInfo roomListInfo)
    {
        // Passing null clears the selected room but leaves SelectBossId and SelectEnemyId as they
        // were.
        this.SelectRoomInfo = roomListInfo;

        if (roomListInfo != null)
        {
            this.SelectBossId = roomListInfo.bossId;
            this.SelectEnemyId = roomListInfo.enemyId;
        }
    }

    //ありえないときにはNULLで返すこと
    //この関数は単に、データとして持ってる中からヒットするものを探すだけ
    public List<RaidAreaData.BossGroup> GetBossGroup()
    {
        return this.RaidAreaData.bossGroupList;
    }
    
    //ありえないときにはNULLで返すこと
    //この関数は単に、データとして持ってる中からヒットするものを探すだけ
    public RaidAreaData.BossGroup GetBossGroupByID(int id)
    {
        // Searches the full bossGroupList, including groups flagged isInvalidApkVer, and returns
        // the first group whose id matches.
        foreach(RaidAreaData.BossGroup group in this.RaidAreaData.bossGroupList)
        {
            if (group.id == id)
                return group;
        }
        return null;
    }

    //そのぶら下回状況次第でリストは空になる
    public List<RaidAreaData.BossGroup> GetValidBossGroup()
    {
        // Returns a new list each call, holding the groups in their original order minus those
        // flagged isInvalidApkVer. The list may be empty.
        List<RaidAreaData.BossGroup> retList = new List<RaidAreaData.BossGroup>();

        foreach (var bossGroup in this.RaidAreaData.bossGroupList)
        {
            if (bossGroup.isInvalidApkVer)
                continue;

            retList.Add(bossGroup);
        }

        return retList;
    }

    public List<RaidRoomListData.RoomListInfo> GetValidRoomListInfo(RaidRoomListData roomListData)
    {
        List<RaidRoomListData.RoomListInfo> retList = new List<RaidRoomListData.RoomListInfo>();

        if (roomListData == null)
        {
            return retList;
        }
        if (roomListData.roomList == null || roomListData.roomList.Count <= 0)
        {
            return retList;
        }

        // A room is kept when its bossId resolves through GetBossGroupByID. Because that lookup
        // ignores isInvalidApkVer, rooms of flagged groups still pass.
        foreach (var roomListInfo in roomListData.roomList)
        {
            if (GetBossGroupByID(roomListInfo.bossId) == null)
                continue;

            retList.Add(roomListInfo);
        }

        return retList;
    }

    //ありえないときにはNULLで返すこと
    //この関数は単に、データとして持ってる中からヒットするものを探すだけ
    public RaidAreaData.BossGroup.SimpleQuestData GetSimpleQuestDataByBossIDAndEnemyID(int bossID, int enemyID)
    {
            // Null comes back when the boss group is unknown, when its simpleQuestList is null or
            // empty, or when no entry's id equals enemyID.
            RaidAreaData.BossGroup bossGroup = GetBossGroupByID(bossID);
            if (bossGroup == null) return null;
            
            List<RaidAreaData.BossGroup.SimpleQuestData> simpleQuestDataList = bossGroup.simpleQuestList;
            
            if (simpleQuestDataList == null || simpleQuestDataList.Count <= 0) return null;

            foreach(RaidAreaData.BossGroup.SimpleQuestData simpleQuestData in simpleQuestDataList)
            {
                if (simpleQuestData.id == enemyID)
                {
                    return simpleQuestData;
                }
            }
            
        return null;
    }

    // ありえないときにはNULLで返すこと
    // この関数は単に、データとして持ってる中からヒットするものを探すだけ
    public RaidAreaData.BossGroup.SimpleQuestData GetSimpleQuestDataByQuestID(RaidAreaData.BossGroup bossGroup, int questID)
    {
        // Unlike the lookup above, this method does not check bossGroup or its simpleQuestList for
        // null; callers pass a group already resolved.
        List<RaidAreaData.BossGroup.SimpleQuestData> simpleQuestDataList = bossGroup.simpleQuestList;

        foreach (RaidAreaData.BossGroup.SimpleQuestData simpleQuestData in simpleQuestDataList)
        {
            if (simpleQuestData.id == questID)
            {
                return simpleQuestData;
            }
        }

        return null;
    }

    public RaidAreaData.BossGroup GetSelectBossGroup()
    {
        // Gives the same result as GetBossGroupByID(SelectBossId), searching RaidAreaData rather
        // than RaidBossInfo.
        foreach(RaidAreaData.BossGroup group in this.RaidAreaData.bossGroupList)
        {
            if (group.id == this.SelectBossId)
                return group;
        }
        return null;
    }

    public QuestData GetSelectQuestData()
    {
        // RaidAreaDataHolder で持っているクエストの情報
        if (RaidBossInfo == null)
        {
            return null;
        }
        
        // Resolves SelectEnemyId against RaidBossInfo.groups, so the result depends on
        // SetRaidBossInfo. GetSelectBossGroup reads RaidAreaData instead.
        List<RaidBossInfo.BossGroup> groups = this.RaidBossInfo.groups;
        foreach (RaidBossInfo.BossGroup group in groups)
        {
            List<QuestData> quests = group.quests;
            foreach (QuestData data in quests)
            {
                if (data.id == SelectEnemyId)
                {
                    return data;
                }
            }
        }

        return null;
    }

    public int GetBossIdFromQuestId(int questId)
    {
        // Walks each group's simpleQuestList and returns the id of the first group that lists
        // questId, or -1 when no group does.
        List<RaidAreaData.BossGroup> groups = RaidAreaData.bossGroupList;
        for (int i = 0; i < groups.Count; ++i)
        {
            RaidAreaData.BossGroup group = groups[i];
            for (int j = 0; j < group.simpleQuestList.Count; ++j)
            {
                RaidAreaData.BossGroup.SimpleQuestData quest = group.simpleQuestList[j]; 
                if (quest.id == questId)
                {
                    return group.id;
                }
            }
        }

        return -1;
    }
    
    public bool IsLeader()
    {
        if (MemberList == null || MemberList.Count <= 0)
        {
            return false;
        }

        // The leader check needs a live RaidManager with a web socket; without one the result is
        // false.
        if (!EL_Singleton<RaidManager>.IsValid())
        {
            return false;
        }
        
        RaidWebSocket webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if (webSocket == null)
        {
            return false;
        }

        // The leader is the member with the smallest loginTime. With login times 300, 100 and 200
        // the second member leads. Because the comparison is strict, a tie keeps the member who
        // appears earlier in the list. The result is true when that member's memberID equals the
        // socket's own id.
        RaidRoomInfoData.RoomMemberData leaderData = MemberList[0];
        foreach (RaidRoomInfoData.RoomMemberData memberData in MemberList)
        {
            if (leaderData.loginTime > memberData.loginTime)
            {
                leaderData = memberData;
            }
        }

        return leaderData.memberID == webSocket.GetMyID();
    }

    public bool IsRoomMakerOrLeader()
    {
        return IsRoomMaker || IsLeader();
    }

    public void SetRoomMemberDataList(List<RaidRoomInfoData.RoomMemberData> list)
    {
        // Each room member is converted into a RaidManager control record. IsMe fills the isMe
        // flag, and the per-battle fields turnNo and isLogout start at 0 and false.
        List<RaidManager.RaidMemberCtrlData> memberList = new List<RaidManager.RaidMemberCtrlData>();
        foreach (RaidRoomInfoData.RoomMemberData memberData in list)
        {
            RaidManager.RaidMemberCtrlData ctrlData = new RaidManager.RaidMemberCtrlData();
            ctrlData.memberID = memberData.memberID;
            ctrlData.loginTime = memberData.loginTime;
            ctrlData.userID = memberData.userID;
            ctrlData.level = memberData.level;
            ctrlData.name = memberData.name;
            ctrlData.apealComment = memberData.apealComment;
            ctrlData.playerNo = memberData.playerNo;
            ctrlData.isMe = IsMe(memberData.userID);
            ctrlData.isReadyToBattle = memberData.isReadyToBattle;
            ctrlData.totalDamage = memberData.totalDamage;
            ctrlData.totalQuiz = memberData.totalQuiz;
            ctrlData.correctCount = memberData.correctCount;
            ctrlData.cardAtk = memberData.cardAtk;
            ctrlData.cardHP = memberData.cardHP;
            ctrlData.cardId = memberData.cardId;
            ctrlData.cardAttr = memberData.cardAttr;
            ctrlData.cardSubAttr = memberData.cardSubAttr;
            ctrlData.cardRarity = memberData.cardRarity;
            ctrlData.cardName = memberData.cardName;
            ctrlData.cardFlashIconType = memberData.cardFlashIconType;
            ctrlData.stampData = memberData.stampData;
            ctrlData.turnNo = 0;
            ctrlData.isLogout = false;
            memberList.Add(ctrlData);
        }
        // RaidManager receives its list and runs UpdateUserInfo before MemberList is replaced, so
        // during that call MemberList still holds the previous members. MemberList then stores the
        // same list instance the caller passed in.
        EL_Singleton<RaidManager>.I.MemberDataList = memberList;
        EL_Singleton<RaidManager>.I.UpdateUserInfo();

        MemberList = list;
    }
    
    public void SetDataFromDeckJump () {
        
        // Restores the selection state kept in GameManager and does nothing when GameManager is
        // absent.
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        if (gameManager != null) {
            IsRoomMaker = gameManager.GetIsRoomMaker();
            IsPlayFriend = gameManager.GetIsPlayFriend();
            
            SelectBossId = gameManager.GetSelectBossID();
            SelectEnemyId = gameManager.GetSelectEnemyID();
            RaidBossInfo = gameManager.GetRaidBossInfo();
            RoomListData = gameManager.GetRaidRoomListData();
            RoomData = gameManager.GetRaidAreaRoomDataDeckJump();
            // SetSelectRoomInfo runs last. When the restored room info is non-null, its bossId and
            // enemyId overwrite the ids restored just above.
            SetSelectRoomInfo(gameManager.GetSelectRoomListInfo());
        }
    }
    
    /// <summary>
    /// -1 is the initial deck number and the value ResetQuestCacheData restores; the two flags
    /// below start as true.
    /// </summary>
    private int m_SelectDeckNo = -1;
    private bool m_IsPlayFriend = true;
    private bool m_isRoomMaker = true;


    void OnDestroy()
    {
        // Each texture array and image field is destroyed through Utils.DestroyTexture and then
        // set to null, so the holder keeps no references to destroyed textures.
        if (m_AreaIconList != null)
        {
            foreach (Texture2D tex in m_AreaIconList)
            {
                Utils.DestroyTexture(tex);
            }
            m_AreaIconList = null;
            
        }

        if (m_AreaFilterBossBannerImgList != null)
        {
            foreach (Texture2D tex in m_AreaFilterBossBannerImgList)
            {
                Utils.DestroyTexture(tex);
            }
            m_AreaFilterBossBannerImgList = null;
        }
        
        if (m_CharaImg != null)
        {
            Utils.DestroyTexture(m_CharaImg);
            m_CharaImg = null;
        }
        if (m_SmallCharaImg != null)
        {
            Utils.DestroyTexture(m_SmallCharaImg);
            m_SmallCharaImg = null;
        }
        
        if (m_BannerImg != null)
        {
            Utils.DestroyTexture(m_BannerImg);
            m_BannerImg = null;
        }
        
        if (m_TickerImg != null)
        {
            Utils.DestroyTexture(m_TickerImg);
            m_TickerImg = null;
        }
        
        if (m_SpEventButtonImg != null)
        {
            Utils.DestroyTexture(m_SpEventButtonImg);
            m_SpEventButtonImg = null;
        }
    }
}
