/*
 * Shows the treasure-collection event banner and fills in the player's current point count from
 * the event data that GameManager holds. Both show paths first fetch that data. The asset-bundle
 * path finds two named child font objects, shows the one that matches the design type and hides
 * the other. The event-top-data path downloads the banner texture first, then applies the texture
 * and the point text inside the download callback before opening. The cached data is also used by
 * the rule-button handler, which opens the rule page, and by Release.
 */
using System;
using UnityEngine;

/// <summary>
/// トレジャー収集イベントバナークラス.
/// </summary>
public class CollectTreasureEventBanner : EventTopBannerBase
{
	/// <summary>
	/// イベントアイコン
	/// </summary>
	[SerializeField]
	private Renderer m_eventBanner;

	/// <summary>
	/// 現在のイベントプレイポイント量
	/// </summary>
	[SerializeField]
	private exSpriteFont m_valueFont;

	/// <summary>
	/// 現在のイベントプレイポイント量
	/// </summary>
	[SerializeField]
	private SysFontText m_valueSysFont;
    
    /// <summary>
    /// CollectTreasureEventのデータ
    /// </summary>
    private CollectTreasureEventTop m_collectTreasureEventTop;
    
    /// <summary>
    /// アセットバンドルのトップバナー初期化
    /// </summary>
    protected override void ShowWithAssetBundle()
    {
        // The cached data is read again later by OnEventBannerButton and released in Release.
        m_collectTreasureEventTop = EL_Singleton<GameManager>.GetInstance().GetCollectTreasureEventTop();
        
        // トレジャースコア(ポイント)数を設置
        GameObject pointRule1 = gameObject.FindChildWithAll ("CollectTreasureEventValueFont", true);
        if (pointRule1 != null) 
        {
            // Only the NORMAL design shows the sprite-font value. For any other design this child
            // is hidden; for example, TANABATA hides it and shows the system-font child below
            // instead.
            if(m_collectTreasureEventTop.designType == ActScoreEventTop.DESIGN_TYPE.DESIGN_TYPE_NORMAL)
            {
                m_valueFont = pointRule1.GetComponent< exSpriteFont >();
                m_valueFont.text = m_collectTreasureEventTop.currentValue.ToString();
            }
            else
            {
                pointRule1.SetActive(false);
            }
        }
		// This lookup is separate from the first one. For a design type that is neither NORMAL nor
		// TANABATA, both value children end up hidden.
		GameObject pointRule2 = gameObject.FindChildWithAll ("CollectTreasureEventValueSysFont", true);
		if (pointRule2 != null) 
		{
			if(m_collectTreasureEventTop.designType == ActScoreEventTop.DESIGN_TYPE.DESIGN_TYPE_TANABATA)
			{
				m_valueSysFont = pointRule2.GetComponent< SysFontText >();
				m_valueSysFont.Text = m_collectTreasureEventTop.currentValue.ToString();
			}
			else
			{
				pointRule2.SetActive(false);
			}
		}

        // Opened only after both value children have been set or hidden.
        this.Open();
    }

    /// <summary>
    /// EventTopDataのトップバナー初期化
    /// </summary>
    protected override void ShowWithEventTopData()
    {
        // Fetched again here because this path does not go through ShowWithAssetBundle.
        m_collectTreasureEventTop = EL_Singleton<GameManager>.GetInstance().GetCollectTreasureEventTop();

        // サーバから最新テクスチャを取ってくる
        string[] pathArray = new string[1];

        // テクスチャパス
        pathArray[0] = m_collectTreasureEventTop.topBannerImgPath;
        
        // Only one path is requested, so on success texList[0] is the banner image. Everything
        // below runs later, when the download callback fires.
        NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, (result, texList) =>
        {
            // A negative result is treated as a failed download: the banner is hidden and never
            // opened.
            if (result < 0)
            {
                // 画像なし
                this.gameObject.SetActive(false);
                return;
            }
            
            // The show flag is checked inside the callback because it can change while the request
            // is pending. If it is off, the event data is released before the banner is hidden.
            if (!m_isShow)
            {
                if(m_collectTreasureEventTop != null)
                {
                    m_collectTreasureEventTop.Release();
                }
                
                // 表示フラグが落ちている
                this.gameObject.SetActive(false);
                return;
            }
            
            // 画像あり
            if (texList.Length > 0)
            {   
                // テクスチャ
                m_collectTreasureEventTop.topBannerTexture = texList[0];
                // トップバナーのテクスチャ
                    m_eventBanner.material.mainTexture = m_collectTreasureEventTop.topBannerTexture;
                    // 現在のイベントプレイポイント量
                    switch (m_collectTreasureEventTop.designType)
                    {
					// Uses the serialized font fields rather than looking up children by name. A
					// design type not listed here leaves both fonts as they were.
					case ActScoreEventTop.DESIGN_TYPE.DESIGN_TYPE_NORMAL:
                            m_valueFont.text = m_collectTreasureEventTop.currentValue.ToString();
                            m_valueFont.gameObject.SetActive(true);
							m_valueSysFont.gameObject.SetActive(false);
                            break;
					case ActScoreEventTop.DESIGN_TYPE.DESIGN_TYPE_TANABATA:
                            m_valueSysFont.Text = m_collectTreasureEventTop.currentValue.ToString();
                            m_valueSysFont.gameObject.SetActive(true);
							m_valueFont.gameObject.SetActive(false);
                            break;
                    }
                
                // OPEN
                this.Open();
            }
            else
            {
                // A successful result with no textures also hides the banner.
                this.gameObject.SetActive(false);
            }
        }, 0, false);
    }
    
    /// <summary>
    /// イベントショートバナーボタン押下コールバック
    /// </summary>
    ///  <param name="button">バナーボタン</param>
    private void OnEventBannerButton(EX2D_Button button)
    {
        // Taps are ignored while a network request is in progress. If there is no manager
        // instance, the tap goes ahead.
        if (NetworkRequestManager.GetInstance() != null && NetworkRequestManager.GetInstance().isConnecting())
        {
            return;
        }
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
        // The rule URL is relative and is joined to HOST before the notification page opens it.
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_collectTreasureEventTop.ruleUrl, m_collectTreasureEventTop.ruleTitle, true);
    }
    
    /// <summary>
    /// Releases the event data cached by either show path, if one was fetched.
    /// </summary>
    protected override void Release(){
        if(m_collectTreasureEventTop != null){
            m_collectTreasureEventTop.Release();
        }
    }
}
