/*
 * Keeps an on-screen status bar in step with the PlayersStatus singleton. Update calls
 * RefreshParams every frame. The stamina gauge, stamina text and recovery time are redrawn every
 * frame, and the exp gauge only when exp changes. Name, rank, money, crystal, level, the badge and
 * the message icon are rebuilt only while IsRefresh is set. Init loads the recovery titles, sets
 * the menu mode, places a tutorial finger and adds or removes a sweep effect on the menu button.
 */
using UnityEngine;

public class TopMenuManager : EL_Singleton<TopMenuManager> {
	
	[SerializeField]
	private GameObject m_normalMenuRoot;
	
	public SysFontText Name;					/*! user NAME				*/
	public exSpriteFont Money;
	public exSpriteFont Stamina;
	public exSpriteFont StaminaMax;
	public exSpriteFont Crystal;
	public exSpriteFont Level;

	public SysFontText GuildRank;
	public exSpriteFont RecoveryTime;			/*! user StaminaRecoveryTimeDesc		*/
	public bool IsDisplayFullRecoveryTime = false;     /*! フルリカバリー時間を表示するか.*/
	
	public GameObject StaminaGauge;
	public GameObject ExpGauge;
	public string[] RankName;
	
	[SerializeField]
	private GameObject m_messageIcon;
	
	private int exp_bk = 0;
	public GameObject Menu;
	private GameObject obj_badge;

	private bool IsRefresh = false;
	private EX2D_Button menuButton;
	
	private string Recoverytimetitle = string.Empty;
	private string FullRecoverytimetitle = string.Empty;
	
	private GameObject m_finger;

	private bool m_isNormalMenu = true;

	private static readonly Color STAMINA_OVER_COLOR = new Color(0.46f, 1, 0.09f, 1);
	/// <summary>
	/// パラメータを更新状態にする
	/// </summary>
	public void RefreshTopMenu(){
		// Only sets a flag: the text fields and badge are rebuilt on the next RefreshParams, not
		// now.
		IsRefresh = true;
	}
	
	protected override void Initialize()
	{
		// Makes the first RefreshParams fill the text fields; menuButton, cached here, is read by
		// Update every frame.
		IsRefresh = true;
		menuButton = Menu.GetComponent<EX2D_Button>();
	}

	public void Init(bool isNormalMenu)
	{
		// Each title ends in a space so the time string follows it; until Init runs both are empty
		// and RecoveryTime shows the time alone.
		Recoverytimetitle = GameString.GetString("TOP_MENU_HEAL_WAIT_TIME") + " ";
		FullRecoverytimetitle = GameString.GetString("TOP_MENU_FULL_HEAL_WAIT_TIME") + " ";
		resetMenu(isNormalMenu);
		InvokeMenuFinger();

		SweepLineController sweepLineController = Menu.GetComponent<SweepLineController>();
        PlayersStatus pStatus = PlayersStatus.I;
        int complete = pStatus.GetCompleteFriendMove();
        // The sweep effect stays on the menu button only while a friend-move notification is
        // pending and GetCompleteFriendMove returns 0; otherwise any existing one is destroyed.
        // The null check keeps repeated Init calls from adding a second component.
        if (pStatus.needNotificationFriendMoveFlag && complete == 0)
        {
            if (sweepLineController == null)
            {
                Menu.AddComponent<SweepLineController>();
            }
        }
        else
        {
            if (sweepLineController != null)
            {
                GameObject.Destroy(sweepLineController);
            }
        }
	}

	private void resetMenu(bool isNormalMenu)
	{
		m_isNormalMenu = isNormalMenu;
		m_normalMenuRoot.SetActive(m_isNormalMenu);
		RefreshParams();
	}
	
	private void InvokeMenuFinger()
	{
		// Any earlier finger is destroyed first, so repeated calls from Init and ChangeMenuType
		// leave at most one.
		Utils.SafeDestroy(ref m_finger);

		Consts.TUTORIAL_ID finger = PlayersStatus.GetInstance().GetTutorialId();
		// The finger appears only at the FRIEND tutorial step, and not when the next scene is
		// FRIEND_MAIN.
		if(finger == Consts.TUTORIAL_ID.FRIEND &&
			GameManager.GetInstance().GetNextScene() != GameManager.SceneState.FRIEND_MAIN)
		{
			m_finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			m_finger.transform.parent = this.Menu.transform;
			m_finger.transform.localPosition = new Vector3(0f, -15f, -5f);
			m_finger.GetComponent<Finger>().Setup(Finger.TYPE.UP, true);
		}
	}
	
	/// <summary>
	/// RecoveryTimeの表示を切り替える
	/// </summary>
	public void SwitchRecoveryTimeDisplay(){
		IsDisplayFullRecoveryTime = !IsDisplayFullRecoveryTime;
	}

	public void ChangeMenuType(bool isNormalMenu)
	{
		InvokeMenuFinger();
		// The finger is re-checked even when the mode is unchanged; only the root toggle and
		// refresh are skipped.
		if (m_isNormalMenu == isNormalMenu)
		{
			return;
		}

		resetMenu(isNormalMenu);
	}

	void Start ()
	{
		
	}
	
	void Update ()
	{
		RefreshParams();

		bool isConnecting = NetworkRequestManager.GetInstance().isConnecting();
		// Disables the menu button while a network request is in flight and re-enables it on the
		// first frame after.
		menuButton.ButtonEnable = !isConnecting;
	}

	private void RefreshParams()
	{
		PlayersStatus player = PlayersStatus.GetInstance();
		
		if(exp_bk != player.Exp)
		{
			// Rotates by progress through the current level scaled to 138 degrees, e.g. start 100,
			// max 200, exp 150 gives 69 degrees; exp_bk skips the work while exp stays the same.
			ExpGauge.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 138f * (player.Exp - player.NowLevelStartExp)/(player.MaxExp - player.NowLevelStartExp)));
			exp_bk = player.Exp;
		}
		
		if(IsRefresh == true)
		{
			IsRefresh = false;
			
			GuildRank.Text = player.UserRankName;
			
			Name.Text = player.UserName;
			Money.text = player.Money.ToString("#,0");
			Money.Commit();
			Crystal.text = player.Crystal.ToString("#,0");
			Crystal.Commit();
			Level.text = player.Level.ToString();
			Level.Commit();
			
			// Badge表示
			GameObject.Destroy(obj_badge);
			
			// The old badge is destroyed and a new one is made only when presents plus messages is
			// above zero.
			int number = player.PresentNum + player.MessageTotalNum;
			if (number > 0)
			{
				obj_badge = (GameObject)Instantiate(Resources.Load("Prefabs/System/Badge"));
				obj_badge.transform.parent = Menu.transform;
				obj_badge.transform.localPosition = new Vector3(0f, -45f, -1f);
				obj_badge.GetComponent<Badge>().SetNumber(number, 99);
			}
			
			if(player.MessageTotalNum > 0)
			{
				m_messageIcon.SetActive(true);
			}
			else
			{
				m_messageIcon.SetActive(false);
			}
				
		}

		float bar_rate = 0;
		// Fill is StaminaView / MaxStamina capped at 1, e.g. 30 / 60 gives 0.5; with MaxStamina 0
		// the bar stays at zero width.
		if (player.MaxStamina > 0)
		{
			bar_rate = (float)player.StaminaView/(float)player.MaxStamina;
			if (bar_rate > 1.0f)
			{
				bar_rate = 1.0f;				
			}
		}

		Vector3 bar_vec = new Vector3(bar_rate, 1f, 1f);
		StaminaGauge.transform.localScale = bar_vec;	
		
		string str_stamina = player.StaminaView.ToString();
		string str_stamina_max = "/"+player.MaxStamina;
		
		Stamina.text = str_stamina;
		StaminaMax.text = str_stamina_max;
		
		// Moves the current stamina to the max label's x minus that label's rendered width, so
		// "30" sits against "/60" whatever their lengths.
		float w  = StaminaMax.GetComponent<MeshRenderer>().bounds.size.x;		
		float x  = StaminaMax.transform.position.x - w;
		Vector3 vec = Stamina.transform.position;
		Stamina.transform.position = new Vector3(x, vec.y, vec.z);
		Stamina.topColor = Color.white;
		Stamina.botColor = Color.white;
		// Stamina above the maximum is tinted STAMINA_OVER_COLOR; otherwise it stays white.
		if(player.StaminaView > player.MaxStamina)
		{
			Stamina.topColor = STAMINA_OVER_COLOR;
			Stamina.botColor = STAMINA_OVER_COLOR;
		}
		Stamina.Commit();
		StaminaMax.Commit();
		
		// スタミナ回復までの時間
		string strRecovertTime = string.Empty;
		// Empty at or above max; otherwise shows time to full or to the next point, as chosen by
		// SwitchRecoveryTimeDisplay.
		if (player.StaminaView < player.MaxStamina)
		{
			if (IsDisplayFullRecoveryTime) {
				strRecovertTime = FullRecoverytimetitle + TimeUtils.secondsToHMMSS(player.SecondsBeforeFullRecovery);
			} else {
				strRecovertTime = Recoverytimetitle + TimeUtils.secondsToMMSS(player.SecondsBeforeNextRecovery);
			}
		}		
		RecoveryTime.text = strRecovertTime;
		RecoveryTime.Commit();
	}
	
	public void HideTopMenu()
	{
		this.gameObject.SetActive(false);
	}
	
	public void ShowMenu()
	{
		this.gameObject.SetActive(true);
	}
	
	public float GetTopMenuWorldPosY()
	{
		// Returns the world y of this object, or 0 when the object check fails.
		if (this.gameObject != null)
		{
			return this.gameObject.transform.position.y;
		}
		
		return 0;
	}
}
