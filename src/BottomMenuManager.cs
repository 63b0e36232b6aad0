/*
 * Runs the bottom navigation bar, a fixed row of buttons indexed by the ID enum. Each button's
 * on/off sprite, enabled state, badges, event icons and tutorial pointer are rebuilt from
 * PlayersStatus. Init sets the current menu, runs ChangeButtonState, RefreshBottomMenuBadge and
 * RefreshTutorialFinger in that order, then requests event icon images, and the download callbacks
 * show or hide those icons. A press goes through OnMenuPressed, which records PrevMenu and
 * CurrentMenu, asks GameManager for the new scene and repaints the buttons; SelectMenu does the
 * same without a scene change. The Button, ButtonName and m_Buttons arrays share their index order
 * with ID.
 */
using UnityEngine;
using System.Linq;

public class BottomMenuManager : EL_Singleton<BottomMenuManager>
{
    /// <summary>
    /// Values double as indexes into Button, ButtonName, m_Buttons and m_isEnableButtonByTutorial,
    /// so their order must match the order of Button. NONE is no button; it means "point at
    /// nothing".
    /// </summary>
    public enum ID{
        QUEST,
        TOURNAMENT,
        CARD,
        GACHA,
        RAID,
        SHOP,

        NONE,
    }
    /// <summary>
    /// Indexes into Badge, which is allocated with two slots. Only the GACHA slot is ever filled
    /// here.
    /// </summary>
    public enum BADGE_TYPE
    {
        GACHA,
        FRIEND,

        MAX
    }
    /// <summary>
    /// Each entry must carry both an EX2D_Button and an exSprite, which are fetched without null
    /// checks.
    /// </summary>
    public GameObject[] Button;
    /// <summary>
    /// Badge objects are destroyed and created again on every RefreshBottomMenuBadge call.
    /// </summary>
    private GameObject[] Badge;

    /// <summary>
    /// Sprite name stems to which ChangeButtonState appends "_on" or "_off". Entry i must match ID
    /// value i, and there are six entries for six buttons.
    /// </summary>
    string[] ButtonName = new string[] { "btn_quest", "btn_tournament", "btn_card", "btn_gacha", "btn_raid_battle", "btn_shop" };
    
    /// <summary>
    /// At most one tutorial finger exists, because it is destroyed before any new one is created.
    /// </summary>
    GameObject finger;

    /// <summary>
    /// Shown by Update while NetworkRequestManager reports a connection in progress.
    /// </summary>
    [SerializeField]
    private GameObject obj_mask;

	[SerializeField]
	private exSprite m_TournamentBadge;	//!< ギルドボタンバッジ
	[SerializeField]
	private exSprite[] shopBadge;		//!< ショップボタンバッジ
    [SerializeField]
    private exSprite[] gachaEventBadge; //!< ガチャボタンバッジ

	[SerializeField]
	private GameObject m_eventGachaIcon;	//!< ガチャボタンアイコン
	[SerializeField]
	private GameObject m_eventRaidIcon;	//!< レイドボタンアイコン

	/// <summary>
	/// Picks the "_on" sprite in ChangeButtonState, and InvokeFinger never points at this tab.
	/// </summary>
	public ID CurrentMenu {
        get;
        private set;
    }

    /// <summary>
    /// Changed only by OnMenuPressed and SelectMenu, each time just before CurrentMenu is
    /// overwritten.
    /// </summary>
    public ID PrevMenu {
        get;
        private set;
    }

	/// <summary>
	/// EX2D_Button components cached from Button in Initialize, in the same index order.
	/// </summary>
	private EX2D_Button[] m_Buttons;
	/// <summary>
	/// Holds the last value passed to SetButtonEnable for each button. SwitchAllButtonEnable skips
	/// buttons whose flag is false, so a bulk enable cannot unlock a button the tutorial keeps
	/// closed.
	/// </summary>
	private bool[] m_isEnableButtonByTutorial;

	public readonly float IPHONEX_FOOTER_Y_MARGIN = 15.0f;

	/// <summary>
	/// Caches the button components and seeds the tutorial flags. When newUI is 1 or more, it also
	/// pins the bar to the bottom edge of the orthographic UI camera.
	/// </summary>
	protected override void Initialize()
	{
		int _num = Button.Length;
		m_Buttons = new EX2D_Button[_num];
		m_isEnableButtonByTutorial = new bool[ _num ];
		for ( int i = 0 ; i < _num ; ++i )
		{
			// Only SHOP starts as true, because ChangeButtonState never calls SetButtonEnable for
			// SHOP. Without this, SwitchAllButtonEnable would always skip the shop button.
			m_isEnableButtonByTutorial[ i ] = ( i == (int)ID.SHOP );
			m_Buttons[i] = Button[i].GetComponent<EX2D_Button>();
		}

        CurrentMenu = ID.QUEST;

		if (EL_Singleton<PlayersStatus>.GetInstance().newUI >= 1)
		{
			var cam = EL_Singleton<GameManager>.GetInstance().UICamera;
			Vector3 _pos = new Vector3();
            {
                var position = this.transform.localPosition;
                _pos.x = position.x;
            }

				// orthographicSize is half the view height, so its negative is the bottom edge,
				// and 40 lifts the bar above it. For example, a size of 400 gives y = -360.
				_pos.y = -cam.orthographicSize + 40;

				// On Android screen types other than 16:9, the bar goes no lower than -362. For
				// example, a size of 480 gives -440, which is clamped to -362.
				if (Utils.getAndroidScreenType() != Utils.AndroidScreenType.AndroidScreenType_16_9)
				{
					_pos.y = Mathf.Max(-362f, _pos.y);
				}
				
				_pos.z = this.transform.localPosition.z;
			this.transform.localPosition = _pos;
		}
	}

	/// <summary>
	/// Order matters here: ChangeButtonState must run before RefreshBottomMenuBadge, because the
	/// badge code reads the ButtonEnable values it sets for GACHA and TOURNAMENT.
	/// </summary>
	public void Init( ID _CurrentMenu )
	{
		CurrentMenu = _CurrentMenu;

		ChangeButtonState();
		RefreshBottomMenuBadge();
		RefreshTutorialFinger();

        PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

        // ガチャボタンアイコン
        string gachaEventIconImg = playerStatus.gachaEventIconImg;
        // With no image name, the icon is hidden right away. That also clears the stored name and
        // refreshes the badges.
        if (!string.IsNullOrEmpty(gachaEventIconImg))
        {
            // The result arrives in OnFinishDownloadGachaBadge, which shows the texture or falls
            // back to hiding the icon.
            NetworkRequestManager.GetInstance().RequestDownloadGachaBadgeImg(gachaEventIconImg, OnFinishDownloadGachaBadge);
        }
        else
        {
            HideEventGachaIcon();
        }

        // レイドバトルボタンアイコン
        string raidEventIconImg = playerStatus.raidEventIconImg;
        if (!string.IsNullOrEmpty(raidEventIconImg))
        {
            NetworkRequestManager.GetInstance().RequestDownloadRaidBadgeImg(raidEventIconImg, OnFinishDownloadRaidBadge);
        }
        else
        {
            HideEventRaidIcon();
        }

        // レイドバトル通知
        if(GameManager.GetInstance().NeedNotificationRaidMoveFlag)
        {
            // The raid button sweeps while a raid move notification is pending, and the sweep is
            // removed otherwise.
            RaidButtonFlash();
        }
        else
        {
            RaidButtonFlash(false);
        }
    }
    /// <summary>
    /// Adds or removes a SweepLineController on the raid button. It checks for an existing
    /// component first, so repeated calls neither stack a second one nor fail on a missing one.
    /// </summary>
    public void RaidButtonFlash(bool enable = true)
    {
        var raidButton = GetButton(ID.RAID);
        if(raidButton != null)
        {
            var raidFlash = raidButton.GetComponent<SweepLineController>();
            if(enable)
            {
                if(raidFlash == null)
                {
                    raidButton.AddComponent<SweepLineController>();
                }
            }
            else
            {
                if(raidFlash != null)
                {
                    Destroy(raidFlash);
                }
            }
        }
    }
    
    /// <summary>
    /// A null texture or a missing renderer or material counts as failure and hides the icon,
    /// clearing the stored image name.
    /// </summary>
    private void OnFinishDownloadGachaBadge(Texture2D gachaBadgeTex)
    {
        bool isSuccess = SetupEventGachaIcon(gachaBadgeTex);
        if (!isSuccess) { HideEventGachaIcon(); }
    }

    private void OnFinishDownloadRaidBadge(Texture2D raidBadgeTex)
    {
        bool isSuccess = SetupEventRaidIcon(raidBadgeTex);
        if (!isSuccess) { HideEventRaidIcon(); }
    }

    /// <summary>
    /// Returns false and changes nothing if the texture, icon object, renderer or material is
    /// missing. Clamp stops the texture from repeating at its edges, and white material color
    /// leaves the texture untinted.
    /// </summary>
    private bool SetupEventGachaIcon(Texture2D targetTex)
    {
        if (targetTex == null) { return false; }
        if (m_eventGachaIcon == null) { return false; }
        Renderer targetRenderer = m_eventGachaIcon.renderer;
        if (targetRenderer == null) { return false; }
        if (targetRenderer.material == null) { return false; }

        targetTex.wrapMode = TextureWrapMode.Clamp;
        targetRenderer.material.mainTexture = targetTex;
        targetRenderer.material.color = Color.white;

        m_eventGachaIcon.SetActive(true);

        return true;
    }

    /// <summary>
    /// Clears the stored gacha image name before refreshing badges, because RefreshBottomMenuBadge
    /// reads that name to decide where the friend point badge sits and whether numbered gacha
    /// badges show.
    /// </summary>
    private void HideEventGachaIcon()
    {
        PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
        playerStatus.ResetGachaEventIconImg();

        if (m_eventGachaIcon != null)
        {
            m_eventGachaIcon.SetActive(false);
        }
        RefreshBottomMenuBadge();
    }

    private bool SetupEventRaidIcon(Texture2D targetTex)
    {
        if (targetTex == null) { return false; }
        if (m_eventRaidIcon == null) { return false; }
        Renderer targetRenderer = m_eventRaidIcon.renderer;
        if (targetRenderer == null) { return false; }
        if (targetRenderer.material == null) { return false; }

        targetTex.wrapMode = TextureWrapMode.Clamp;
        targetRenderer.material.mainTexture = targetTex;
        targetRenderer.material.color = Color.white;

        m_eventRaidIcon.SetActive(true);

        return true;
    }

    /// <summary>
    /// Unlike the gacha version, this does not refresh badges, because the badge layout reads only
    /// the gacha image name.
    /// </summary>
    private void HideEventRaidIcon()
    {
        PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
        playerStatus.ResetRaidEventIconImg();

        if (m_eventRaidIcon != null)
        {
            m_eventRaidIcon.SetActive(false);
        }
    }

    void Start () {
    }
	
	/// <summary>
	/// Runs every frame, so the mask follows connection state with no explicit calls. It stops
	/// while the bar is inactive.
	/// </summary>
	void Update () 
	{
        bool isOpen = NetworkRequestManager.GetInstance().isConnecting();
        obj_mask.SetActive(isOpen);
	}

    /// <summary>
    /// Repaints buttons and badges but leaves the tutorial finger alone.
    /// </summary>
    public void Refresh()
    {
        ChangeButtonState();
        RefreshBottomMenuBadge();
    }


    /// <summary>
    /// Rebuilds every bottom bar badge: the friend point count badge on gacha, the tournament event
    /// badge, one of the shop badges and one of the gacha event badges.
    /// </summary>
    public void RefreshBottomMenuBadge() 
    {
        if (this.Badge != null)
        {
            for (int i = 0; i < this.Badge.Length; i++)
            {
                Destroy(this.Badge[i]);
                this.Badge[i] = null;
            }
        }

        Badge = new GameObject[2];
        // One badge count per 200 friend points, by integer division. For example, 450 points
        // gives 2, and 199 gives 0, which means no badge.
        int _param_badgeNum = 200;

        int num = EL_Singleton<PlayersStatus>.GetInstance ().FriendPoint / _param_badgeNum;
        bool _isDrawIcon = false;
		// A numbered gacha event sprite is drawn while server time is not past gachaEventStatusEnd
		// and gachaEventStatus is between 1 and the number of gachaEventBadge sprites.
		if ( EL_Singleton<PlayersStatus>.GetInstance().GetServerTimeWithUnixTime() <= EL_Singleton<PlayersStatus>.GetInstance().gachaEventStatusEnd
           && EL_Singleton<PlayersStatus>.GetInstance().gachaEventStatus > 0
           && gachaEventBadge.Length >= EL_Singleton<PlayersStatus>.GetInstance().gachaEventStatus 
           && gachaEventBadge != null
			&& gachaEventBadge.Length > 0 )
		{
			_isDrawIcon = true;
		}

        PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();

        // 画像入りの場合はガチャアイコン表示
        if(!string.IsNullOrEmpty(playerStatus.gachaEventIconImg))
        {
            // A downloaded gacha image also counts as an icon, which moves the count badge aside
            // below.
            _isDrawIcon = true;
        }

        // The count badge appears only on an enabled gacha button, which relies on
        // ChangeButtonState having run first.
        if (num > 0 && Button[(int)ID.GACHA].GetComponent<EX2D_Button>().ButtonEnable)
        {
            this.Badge[(int)BADGE_TYPE.GACHA] = (GameObject)Instantiate(Resources.Load("Prefabs/System/Badge"));
            this.Badge[(int)BADGE_TYPE.GACHA].transform.parent = Button[(int)ID.GACHA].transform;
            // With an icon present, the badge is shrunk to 0.7 and moved to the corner at (22,
            // 23). Otherwise it sits centered above the button at (0, 40).
            if(_isDrawIcon)
            {
                this.Badge[(int)BADGE_TYPE.GACHA].transform.localPosition = new Vector3(22f, 23f, -10f);
                this.Badge[(int)BADGE_TYPE.GACHA].transform.localScale = new Vector3(0.7f, 0.7f, 1);
            }
            else
            {
                this.Badge[(int)BADGE_TYPE.GACHA].transform.localPosition = new Vector3(0f, 40f, -10f);
            }
            this.Badge[(int)BADGE_TYPE.GACHA].GetComponent<Badge>().SetNumber(num, 99);
			if( this.Badge[ (int)BADGE_TYPE.GACHA ].GetComponentInChildren<exSpriteFont>() != null )
			{
	            this.Badge[(int)BADGE_TYPE.GACHA].GetComponentInChildren<exSpriteFont>().Commit();
			}
        }

		bool b_isTournamentEvent = PlayersStatus.GetInstance().isTournamentEvent;
		bool button_enable       = Button[ (int)ID.TOURNAMENT ].GetComponent<EX2D_Button>().ButtonEnable;
		// The tournament badge needs both a tournament event and an enabled tournament button.
		m_TournamentBadge.gameObject.SetActive( b_isTournamentEvent && button_enable );


		if (shopBadge != null && shopBadge.Length > 0)
		{
			int ShopBadgeCount = PlayersStatus.GetInstance().shopStatus;
			// shopStatus is a 1-based choice of exactly one shop badge. For example, 2 enables
			// shopBadge[1] and disables the rest, while 0 or a value above the array length hides
			// them all.
			if (ShopBadgeCount > 0 && ShopBadgeCount <= shopBadge.Length)
			{
				for (int i = 0; i < shopBadge.Length; i++)
				{
					int pCount = ShopBadgeCount - 1;
					if (i == pCount)
					{
						shopBadge[i].enabled = true;
					}
					else
					{
						shopBadge[i].enabled = false;
					}
				}
			}
			else
			{
				for (int i = 0; i < shopBadge.Length; i++)
				{
					shopBadge[i].enabled = false;
				}
			}
		}

		PlayersStatus playerStatus2 = PlayersStatus.GetInstance();
        int gachaBadgeCount = playerStatus2.gachaEventStatus;
        // Uses the same 1-based selection for gachaEventBadge, but only when no downloaded image
        // exists; an image replaces the numbered sprites, which are then all hidden. For example,
        // a status of 3 with four sprites enables index 2.
        if (_isDrawIcon && gachaBadgeCount <= gachaEventBadge.Length && string.IsNullOrEmpty(playerStatus2.gachaEventIconImg))
        {
            for (int i = 0; i < gachaEventBadge.Length; i++)
            {
                int pCount = gachaBadgeCount - 1;
                if (i == pCount)
                {
                    gachaEventBadge[i].enabled = true;
                }
                else
                {
                    gachaEventBadge[i].enabled = false;
                }
            }
        }
        else
        {
            for (int i = 0; i < gachaEventBadge.Length; i++)
            {
                gachaEventBadge[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Maps the current tutorial step to the button the finger should point at. Steps not listed
    /// leave ID.NONE, which means no finger.
    /// </summary>
    void RefreshTutorialFinger()
    {
        Destroy(finger);
        finger = null;

        ID id = ID.NONE;

        Consts.TUTORIAL_ID tutorial_id = PlayersStatus.GetInstance().GetTutorialId();
        int subIndex = PlayersStatus.GetInstance().GetTutorialIdSub();

        switch (tutorial_id)
        {
            case Consts.TUTORIAL_ID.AREA_OPEN:
            case Consts.TUTORIAL_ID.AREA:
            case Consts.TUTORIAL_ID.BATTLE_1:
            case Consts.TUTORIAL_ID.EVENT_BOSS_BATTLE:
            case Consts.TUTORIAL_ID.EVENT_WIZ_CAT:
                {
                    id = ID.QUEST;
                }
                break;

            case Consts.TUTORIAL_ID.CARD_1:
            case Consts.TUTORIAL_ID.CARD_2:
            case Consts.TUTORIAL_ID.CARD_DECK:
            case Consts.TUTORIAL_ID.CARD_POWERUP:
            case Consts.TUTORIAL_ID.CARD_SALE:
            case Consts.TUTORIAL_ID.CARD_EVOL_1:
            case Consts.TUTORIAL_ID.CARD_EVOL_2:
                {
                    id = ID.CARD;
                }
                break;

            case Consts.TUTORIAL_ID.TOURNAMENT:
                {
                    id = ID.TOURNAMENT;
                }
                break;

            case Consts.TUTORIAL_ID.TOURNAMENT_CLEAR:
                {
                    // In TOURNAMENT_CLEAR, sub-step 0 points at tournament and every later
                    // sub-step points at gacha. This matches CheckButtonEnableTournament, which
                    // disables tournament after sub-step 0.
                    if (subIndex == 0)
                    {
                        id = ID.TOURNAMENT; 
                    }
                    else
                    {
                        id = ID.GACHA;
                    }
                }
                break;
        }

        // While the card editor is in SELECT_SCENE, no finger is shown, whatever the tutorial
        // step.
        if (EL_Singleton<EditCardManager>.GetInstance() != null)
        {
            if (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.SELECT_SCENE)
            {
                id = ID.NONE;
            }
        }

        InvokeFinger(id);
    }

    /// <summary>
    /// Always removes the old finger first. No new finger is made for NONE or for the tab already
    /// selected, so pointing at the current menu only clears the finger.
    /// </summary>
    public void InvokeFinger( ID _id )
	{
        Destroy(finger);
        finger = null;

		if (_id == ID.NONE)
			return;


		if (_id == CurrentMenu)
			return;

		finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));

		GameObject gameObject = GetButton(_id);

		finger.transform.parent = gameObject.transform;
		// Parented under the button and set at z -5, so it follows the button and sits in front of
		// it.
		finger.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
	}

	/// <summary>
	/// Paints every button's on or off sprite from CurrentMenu, then sets the tutorial gating for
	/// five buttons. SHOP keeps whatever enabled state it already had.
	/// </summary>
	void ChangeButtonState()
	{
		for ( int i = 0 ; i < Button.Length ; i ++ )
		{
			exSprite sprite = Button[i].GetComponent<exSprite>();
            if (i == (int)CurrentMenu)
            {
				sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName (ButtonName [i]+ "_on"), false );
				sprite.Commit();
            }
            else
            {
				sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName (ButtonName [i]+ "_off"), false );
				sprite.Commit();
            }
        }

        SetButtonEnable(ID.QUEST, CheckButtonEnableQuest());
        SetButtonEnable(ID.TOURNAMENT, CheckButtonEnableTournament());
        SetButtonEnable(ID.CARD, CheckButtonEnableCard());
        SetButtonEnable(ID.GACHA, CheckButtonEnableGacha());
        SetButtonEnable(ID.RAID, CheckButtonEnableRaid());
    }

	public bool CheckButtonEnableQuest()
	{
        // Disabled while the tutorial id's integer value is from 17 to 21, and during FRIEND,
        // TOURNAMENT and TOURNAMENT_CLEAR.
        Consts.TUTORIAL_ID id = PlayersStatus.GetInstance().GetTutorialId();
        if(17 <= (int)id && (int)id <= 21)
        {
            return false;
        }
        if(id == Consts.TUTORIAL_ID.FRIEND)
        {
            return false;
        }

		if ( id == Consts.TUTORIAL_ID.TOURNAMENT ) { return false; }
		if ( id == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR ) { return false; }

        return true;
	}

	public bool CheckButtonEnableTournament()
	{
        Consts.TUTORIAL_ID id = PlayersStatus.GetInstance().GetTutorialId();
        int subIndex = PlayersStatus.GetInstance().GetTutorialIdSub();
        // Every tutorial id with an integer value of 27 or below disables the tournament button.
        if ((int)id <= 27)
        {
            return false;
        }
        if(17 <= (int)id && (int)id <= 21)
        {
            return false;
        }
        if(id == Consts.TUTORIAL_ID.FRIEND)
        {
            return false;
        }
        // TOURNAMENT_CLEAR keeps the button only at sub-step 0, while the finger points at it.
        if(id == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR && subIndex != 0)
        {
            return false;
        }

       return true;
    }

    public bool CheckButtonEnableCard()
    {
        Consts.TUTORIAL_ID id = PlayersStatus.GetInstance().GetTutorialId();
        // Enabled only for tutorial ids above 16, other than FRIEND.
        if ((int)id <= 16)
        {
            return false;
        }
        if(id == Consts.TUTORIAL_ID.FRIEND)
        {
            return false;
        }

        return true;
    }

    public bool CheckButtonEnableGacha()
    {
        Consts.TUTORIAL_ID id = PlayersStatus.GetInstance().GetTutorialId();
        // Enabled only for tutorial ids above 23.
        if((int)id <= 23)
        {
            return false;
        }

        return true;
    }
    public bool CheckButtonEnableRaid()
    {
        // Gated by isDefenceNormal alone, not by the tutorial id.
        if(PlayersStatus.GetInstance().isDefenceNormal == false)
        {
            return false;
        }

        return true;
    }

    void SetButtonEnable(ID id, bool isEnable)
    {
		// Recording the flag lets SwitchAllButtonEnable keep this button locked when disabled. The
		// gray tint is committed so the disabled look shows at once.
		m_isEnableButtonByTutorial[ (int)id ] = isEnable;

        Button[(int)id].GetComponent<EX2D_Button>().ButtonEnable = isEnable;
        Button[(int)id].GetComponent<exSprite>().color = isEnable ? Color.white : Color.gray;
		Button[(int)id].GetComponent<exSprite>().Commit();
    }

	// ボトムボタンの押下
    void OnMenuPressed(EX2D_Button button)
	{
		// カード編集中なら終了させる
		if ( EL_Singleton<EditCardManager>.GetInstance() != null ) 
		{
			// Runs before any scene change so the card editor is back in its usual mode before the
			// destination opens.
			EL_Singleton<EditCardManager>.GetInstance().SetUsually();
		}
		
		// One-shot jump flags and any prize box data are cleared, so navigating from the bar
		// starts from a neutral state.
		GameManager gameMgr = GameManager.GetInstance();
		if( gameMgr.GetIsJumpFromJournalGacha() )
		{
			gameMgr.SetIsJumpFromJournalGacha( false );
		}
		if( gameMgr.GetIsJumpFromLoginBonusGacha() )
		{
			gameMgr.SetIsJumpFromLoginBonusGacha( false );
		}
		if( gameMgr.GetIsJumpFromPrizeBox() )
		{
			gameMgr.SetIsJumpFromPrizeBox( false );
			gameMgr.SetPrizeBoxData( null );
		}
        // Clears deck return data here too, just as SelectMenu does.
        gameMgr.ResetBackFromDeckData();

        // もともと開いていたイベント画面を開きなおす処理で使用する情報をリセットする
        if( GallerySceneManager.IsValid() )
        {
            // The event dungeon reopen index and the talk quest flag are reset only while
            // GallerySceneManager is valid.
            gameMgr.reOpenEventDungeonIndex = -1;
            PlayersStatus.GetInstance().isLastOpenTalkQuest = false;
        }

		GameManager.SceneState scene;
		
		// Matches the pressed GameObject's name exactly. An unmatched name changes neither menu
		// nor scene, but ChangeButtonState still runs.
		switch (button.name)
		{
			case "Quest":
				PrevMenu = CurrentMenu;
				CurrentMenu = ID.QUEST;
				// The quest destination scene is chosen by GameManager rather than fixed here.
				scene = gameMgr.GetQuestButtonScene();
				gameMgr.ChangeScene(scene);
				break;
			case "Tournament":
				PrevMenu = CurrentMenu;
				CurrentMenu = ID.TOURNAMENT;
				gameMgr.ChangeScene(GameManager.SceneState.GUILD_MAIN);
				break;
			case "Card":
				PrevMenu = CurrentMenu;
				CurrentMenu = ID.CARD;
				gameMgr.ChangeScene(GameManager.SceneState.CARD_MAIN);
				break;
			case "Gacha":
				PrevMenu = CurrentMenu;
				CurrentMenu = ID.GACHA;
				// The gacha scene always opens on the EVENT tab from this button.
				gameMgr.SetCurrentGachaTab(GachaMenuNew.GACHATAB.EVENT);
				gameMgr.ChangeScene(GameManager.SceneState.GACHA_MAIN);
				break;
			case "Raid":
				PrevMenu = CurrentMenu;
				CurrentMenu = ID.RAID;
                // コラボ期間終了時、行き先変更のレイドバトルへ誘導。
                if (gameMgr.NeedNotificationRaidMoveFlag)
                {
                    // Software reset stays off while the dialog is open. The OK callback turns it
                    // back on, clears the flag so later presses go straight to raid, and only then
                    // changes scene.
                    EX2D_GUIController.I.DisableSoftwareReset();
                    Utils.ShowSimpleOkDialog(GameString.GetString("RAID_ICON_MOVE_NOTIFICATION"), ()=> {
                        EX2D_GUIController.I.EnableSoftwareReset();
                        gameMgr.NeedNotificationRaidMoveFlag = false;
                        gameMgr.ChangeScene(GameManager.SceneState.RAID_BATTLE);
                    });
                }
                else
                {
                    gameMgr.ChangeScene(GameManager.SceneState.RAID_BATTLE);
                }
				break;
			case "Shop":
				PrevMenu = CurrentMenu;
				CurrentMenu = ID.SHOP;
				gameMgr.ChangeScene(GameManager.SceneState.SHOP_MAIN);
				break;
		}
		// Repaints so the newly selected tab shows its "_on" sprite.
		ChangeButtonState();
	}

	/// <summary>
	/// Updates the selection and repaints for callers that change scene themselves. It neither
	/// changes scene nor refreshes the finger or badges.
	/// </summary>
	public void SelectMenu( ID id )
	{
		// カード編集中なら終了させる
		if ( EL_Singleton<EditCardManager>.GetInstance() != null ) { EL_Singleton<EditCardManager>.GetInstance().SetUsually(); }
		GameManager.GetInstance().ResetBackFromDeckData();

		PrevMenu = CurrentMenu;
		CurrentMenu = id;
		ChangeButtonState();
	}


	/// <summary>
	/// Index is not checked, so callers must not pass NONE; InvokeFinger filters it out first.
	/// </summary>
	GameObject GetButton(ID id)
	{
		return Button[(int)id];
	}

	/// <summary>
	/// Back press order: gacha and prize box may block it or handle it, an area may block it, then
	/// WORLD goes to SOFTWARE_RESET and every other scene goes to WORLD.
	/// </summary>
	void OnBackButton(EX2D_Button button)
	{
		if (GameManager.GetInstance().GetCurrentScene() == GameManager.SceneState.GACHA_MAIN)
		{
			GachaManager gm = GachaManager.GetInstance();
			// A missing gacha manager, or one that refuses presses, swallows the back press.
			if (gm == null || !gm.canPressButton)
				return;
			
			// A pending reload re-enters GACHA_MAIN once and clears the flag, so the next press
			// leaves normally.
			if (gm.GetShouldReloadMenu())
			{
				gm.SetShouldReloadMenu(false);
				GameManager.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
				return;
			}
		}
		if (GameManager.GetInstance().GetCurrentScene() == GameManager.SceneState.PRIZE_BOX)
		{
			PrizeBoxManager pm = PrizeBoxManager.GetInstance();
			if (pm == null || !pm.canPressButton)
				return;
			
			// The prize box returns to its MENU view, then control falls through to the area check
			// and the move to WORLD.
			pm.ChangeScene(PrizeBoxManager.SCENE.MENU, false);
		}
		
		AreaManager am = AreaManager.GetInstance();
		if ( am != null )
		{
			// Inside an area, back does nothing unless both the back button and the return to
			// title are allowed.
			if ( !am.GetBottomMenuBackButtonEnable() || !am.GetIsAllowToTittle() ) 
			{
				return;
			}
		}

		if (GameManager.GetInstance().GetCurrentScene() == GameManager.SceneState.WORLD)
		{
			EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.SOFTWARE_RESET);
			return;
		}
        GameManager.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
    }

	#region	public function
	/// <summary>
	/// Deactivating the object also stops Update, so the network mask is not refreshed while
	/// hidden.
	/// </summary>
	public void HideBottomMenu()
	{
		this.gameObject.SetActive(false);
	}
	public void ShowBottomMenu()
	{
		this.gameObject.SetActive(true);
	}

    public void SetAllButtonEnable()
    {
		SwitchAllButtonEnable( true );
    }
    public void SetAllButtonDisable()
	{
		SwitchAllButtonEnable( false );
	}

    /// <summary>
    /// Sets only EX2D_Button.ButtonEnable, not sprite color. Buttons whose tutorial flag is false
    /// are skipped, so SetAllButtonEnable never unlocks them.
    /// </summary>
    void SwitchAllButtonEnable( bool _enable )
	{
		int _num = m_Buttons.Length;
		for ( int i = 0 ; i < _num ; ++i )
		{
			if ( !m_isEnableButtonByTutorial[ i ] ) { continue; }
			m_Buttons[i].ButtonEnable = _enable;
		}
	}

    #endregion
}
