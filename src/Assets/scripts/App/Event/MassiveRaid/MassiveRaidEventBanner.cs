/*
 * Shows an event-top banner for a raid event, filling it from the event data held by the game
 * manager. It sets the current point text and its offset, loads the top banner image and an
 * optional info-button image, and shows or hides the battle-information child according to a
 * stored banner type. ShowWithAssetBundle looks up its child objects by name and opens at once.
 * ShowWithEventTopData reuses the fields already assigned and opens only after its image request
 * returns. ChangeBanner squashes the banner to zero height; OnCompleteChangeClose then applies the
 * new type and grows it back. The two child buttons open popups and turn guild event quests off,
 * and OnClose turns them back on.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アウトゲームでのイベントトップのバナー.
/// </summary>
public class MassiveRaidEventBanner : EventTopBannerBase
{
    // バナータイプ
    public enum BANNER_TYPE
    {
        NORMAL = 0,	// 通常
		ENEMY,		// 敵発見
		MAX,		// 最大数
    }
    
    [SerializeField]
	private Renderer m_eventBanner;
	[SerializeField]
	private GameObject m_expeditionHistory;
	[SerializeField]
	private GameObject m_battleInformation;
	[SerializeField]
	private Renderer m_battleInfoIcon;
	[SerializeField]
	private SysFontText m_currentPointText;	// 現在の討伐ポイント

	private MassiveRaidEventTopData m_massiveRaidEventTopData = null;
    /// <summary>
    /// MAX means no type has been chosen yet. SetupBannerInformation has no MAX case, so
    /// battle-information visibility stays as it is until SetDefaultBannerType picks NORMAL or
    /// ENEMY.
    /// </summary>
    private BANNER_TYPE m_defaultBannerType = BANNER_TYPE.MAX;		// 初期のバナータイプ

	/// <summary>
	/// Gates the ENEMY case of SetupBannerInformation: battle information is activated only while
	/// this is true.
	/// </summary>
	private bool m_enableBattleInfoButton = false;	// 討伐対戦情報ボタンが有効かどうか

	/// <summary>
	/// 初期のバナータイプを保存する
	/// </summary>
	public void SetDefaultBannerType(BANNER_TYPE type)
	{
		// The type is only stored here; it takes effect the next time a Show path calls
		// SetupBannerInformation.
		m_defaultBannerType = type;
	}
	
	/// <summary>
	/// AssetBundleの更新に伴って、表示する.
	/// </summary>
    protected override void ShowWithAssetBundle()
    {
		MassiveRaidEventTopData eventTopData = GameManager.GetInstance().GetMassiveRaidEventTopData();
		m_massiveRaidEventTopData = eventTopData;
		// Replaces the serialized references with children found by name. A child that is not
		// found becomes null, and SetButtonEnable and SetupBannerInformation then skip it.
		m_expeditionHistory = gameObject.FindChildWithAll("ExpeditionHistory");
		m_battleInformation = gameObject.FindChildWithAll("BattleInformation");
		SetButtonEnable(true);
		
        // 現在のポイント
        GameObject obj = gameObject.FindChildWithAll("CurrentPoint");
		if (obj != null)
		{
			m_currentPointText = obj.GetComponent<SysFontText>();
			m_currentPointText.Text = eventTopData.currentPoint.ToString();
			// The text is placed at the offsets given by the event data, with z fixed at 0.
			m_currentPointText.transform.localPosition = new Vector3(eventTopData.pointPosOffsetX, eventTopData.pointPosOffsetY, 0);
		}
		
        // On this path the flag is set without any info-button image check, so an ENEMY type shows
        // battle information right away.
        m_enableBattleInfoButton = true;
		
		// バナー情報を表示する
		SetupBannerInformation(m_defaultBannerType);

		Open();
    }

    /// <summary>
    /// EventTopDataの更新に伴って、表示する.
    /// </summary>
    protected override void ShowWithEventTopData()
    {
		MassiveRaidEventTopData eventTopData = GameManager.GetInstance().GetMassiveRaidEventTopData();
		m_massiveRaidEventTopData = eventTopData;
		SetButtonEnable(true);
		
		// 現在のポイントに設定
		m_currentPointText.Text = eventTopData.currentPoint.ToString();
		m_currentPointText.transform.localPosition = new Vector3(eventTopData.pointPosOffsetX, eventTopData.pointPosOffsetY, 0);
		
		// バナーの切り替え.(直接変更)
		List<string> pathArray = new List<string>();
		// Index 0 of the request is the top banner. The info-button image becomes index 1 only
		// when its path is non-empty, and the callback depends on this order.
		pathArray.Add(eventTopData.topBannerImgPath);

		// 豆知識ボタンのパスの画像処理
		if (!string.IsNullOrEmpty(eventTopData.infoButtonImgPath) == true)
		{
			pathArray.Add(eventTopData.infoButtonImgPath);
		}
		
		// The banner opens only inside this callback, so nothing is shown until the images have
		// arrived.
		NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, (result, texList) => 
		{
			// A negative result means the request failed, and the banner is hidden instead of
			// opened.
			if (result < 0)
			{
				gameObject.SetActive(false);
				return;
			}

            // すでにクローズされている場合は何もしない
            if (m_isShow == false)
            {
                // The banner was closed before the images arrived, so the event data's resources
                // are released here because no later open will use them.
                if (m_massiveRaidEventTopData != null)
                {
                    m_massiveRaidEventTopData.Release();
                }
                gameObject.SetActive(false);
                return;
            }

			// An empty texture list also hides the banner.
			if (texList.Length > 0)
			{
				//更新した情報を設定する
				m_massiveRaidEventTopData.topBannerTexture = texList[0];
				m_eventBanner.material.mainTexture = m_massiveRaidEventTopData.topBannerTexture;

				// 豆知識ボタン
				if (!string.IsNullOrEmpty(m_massiveRaidEventTopData.infoButtonImgPath) == true && texList.Length > 1)
				{
					// texList[1] is read only when the path was non-empty and a second texture
					// came back, which matches the order built above.
					m_massiveRaidEventTopData.infoButtonTexture = texList[1];
                    Utils.SetRendererMainTexture(m_battleInfoIcon, m_massiveRaidEventTopData.infoButtonTexture);
					m_enableBattleInfoButton = true;
				}
				else
				{
					// ファイルが存在しない場合は表示しないようにする
					m_battleInformation.SetActive(false);
				}
				
				// バナー情報を表示する
				SetupBannerInformation(m_defaultBannerType);
				
				//バナーのプレファブを表示
				Open();
			}
			else
			{
				gameObject.SetActive(false);
			}
		});
    }


    /// @brief クイックのバナーイベントボタンが押されていたときの処理
    private void OnEventBannerButton( EX2D_Button button )
    {
		// 送信中はクエストボタンの操作を行わない.
		if (NetworkRequestManager.GetInstance() != null
		&& NetworkRequestManager.GetInstance().isConnecting() == true)
		{
			return;
		}
		
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		// The notification prefab is instantiated before NotificationManager is used. The rule
		// page address is HOST followed by the event's ruleUrl.
		NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + m_massiveRaidEventTopData.ruleUrl, m_massiveRaidEventTopData.ruleTitle, true);
    }
    
	/// <summary>
	/// 開放.
	/// </summary>
	protected override void Release()
	{
		if (m_massiveRaidEventTopData != null)
		{
			m_massiveRaidEventTopData.Release();
		}
	}
	
	
	/// <summary>
	/// 2D表示の切り替えを行う.
	/// </summary>
	public void ChangeBanner(BANNER_TYPE type)
	{
		// Switching is ignored while the banner is not shown.
		if (!m_isShow)
		{
			return;
		}
		
		// Finishes any running tween on this object first, so a second ChangeBanner during an
		// animation starts from a settled scale. The type reaches OnCompleteChangeClose through
		// oncompleteparams.
		iTween.Complete(gameObject);
		
		// クローズタイム
		iTween.ScaleTo(gameObject,
					   iTween.Hash("y",                       0.0f,
					               "islocal",                 true,
					               "easetype",                iTween.EaseType.easeInOutQuad,
					               "time",                    0.2f,
					               "oncompletetarget",        gameObject,
					               "oncomplete",              "OnCompleteChangeClose",
					               "oncompleteparams",        type
					));
	}
	
	/// <summary>
	/// バナー情報の状態を設定する
	/// </summary>
	/// <param name="type">バナータイプ</param>
	private void SetupBannerInformation(BANNER_TYPE type)
	{
		// The child may be missing when the name lookup failed.
		if (m_battleInformation == null)
		{
			return;
		}
		
		switch(type)
		{
		case MassiveRaidEventBanner.BANNER_TYPE.NORMAL:
			m_battleInformation.SetActive(false);
			break;
			
		case MassiveRaidEventBanner.BANNER_TYPE.ENEMY:
            if (m_enableBattleInfoButton == true)
            {
                m_battleInformation.SetActive(true);
            }
			break;
		}
	}
	
    /// <summary>
    /// バナーの切り替え終了コールバック.
    /// </summary>
    private void OnCompleteChangeClose(BANNER_TYPE type)
    {
    	// バナー情報を表示する
		SetupBannerInformation(type);
		
    	// Sets y to 0 before scaling back to 1 over 0.2 s. Together with the 0.2 s close in
    	// ChangeBanner, a full switch takes 0.4 s.
    	gameObject.transform.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo(gameObject,
					       iTween.Hash("y",                       1.0f,
					                   "islocal",                 true,
					                   "easetype",                iTween.EaseType.easeInOutQuad,
					                   "time",                    0.2f
						));
    }
    
    /// <summary>
    /// 遠征履歴が押された
    /// </summary>
    private void OnPressedExpeditionHistory()
    {
    	// 送信中
		if (NetworkRequestManager.GetInstance() != null
		&& NetworkRequestManager.GetInstance().isConnecting() == true)
		{
			return;
		}
        
        AreaManager areaManager = AreaManager.GetInstance();
        
        // 現在のダンジョン
        string dungeonID = string.Empty;
        DungeonData dungeonData = areaManager.GetCurrentDungeonData();
        if (dungeonData != null)
        {
            dungeonID = dungeonData.id.ToString();
        }

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/MassiveRaid/MassiveRaidBattleLogController"));
		obj.transform.parent = GameManager.GetInstance().GuiManager.transform;
		// Both popups are parented to the GUI manager at the same z offset.
		obj.transform.localPosition = new Vector3(0, 0, -500);		// Zをずらしてカメラに表示されるようにしてます
		obj.transform.localScale = Vector3.one;

		MassiveRaidBattleLogController controller = obj.GetComponent<MassiveRaidBattleLogController>();
        // OnClose is given as the close callback and re-enables the guild event quests that are
        // disabled just below.
        controller.Initialize(dungeonID, OnClose);

        // ダンジョン系のイベントクエストを無効にする
        if (areaManager != null)
        {
            areaManager.EnableGuildEventQuest(false);
        }
    }

	/// <summary>
	/// 出撃情報が押された。
	/// </summary>
	private void OnPressedBattleInformation()
	{
		// 送信中
		if (NetworkRequestManager.GetInstance() != null
			&& NetworkRequestManager.GetInstance().isConnecting() == true)
		{
			return;
		}

		// 現在の部屋
		string massiveRaidhashID = string.Empty;
		MassiveRaidEventInfoData.MassiveRaidRoomListData roomData = GameManager.I.GetCurrentMassiveRaidRoomData();
		if(roomData != null)
		{
			massiveRaidhashID = roomData.epid;
		}

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/MassiveRaid/MassiveRaidUserInfoController"));
		obj.transform.parent = GameManager.GetInstance().GuiManager.transform;
		obj.transform.localPosition = new Vector3(0, 0, -500);		// Zをずらしてカメラに表示させる
		obj.transform.localScale = Vector3.one;

		MassiveRaidUserInfoController controller = obj.GetComponent<MassiveRaidUserInfoController>();
		controller.Initialize(massiveRaidhashID, OnClose);

		// ダンジョン系のイベントクエストを無効にする
        AreaManager areaManager = AreaManager.GetInstance();
        if (areaManager != null)
        {
            areaManager.EnableGuildEventQuest(false);
        }
	}

	/// <summary>
	/// クローズ
	/// </summary>
    private void OnClose()
	{
        // ダンジョン系のイベントクエストを有効にする
        AreaManager areaManager = AreaManager.GetInstance();
        if (areaManager != null)
        {
            areaManager.EnableGuildEventQuest(true);
        }
	}
	
	/// <summary>
	/// ボタン押下フラグ設定
	/// </summary>
	public void SetButtonEnable(bool flag)
	{
		// The same local is reused for both children. Each child is toggled only when it and its
		// button component exist.
		EX2D_Button button = null;
		
		if (m_expeditionHistory != null)
		{
	        button = m_expeditionHistory.GetComponent<EX2D_Button>();
	        if (button != null)
	        {
	            button.ButtonEnable = flag;
	        }
		}
		
		if (m_battleInformation != null)
		{
	        button = m_battleInformation.GetComponent<EX2D_Button>();
	        if (button != null)
	        {
	            button.ButtonEnable = flag;
	        }
        }
	}
}
