/*
 * Shows an event top banner whose layout depends on the designType of the ActScoreEventTop taken
 * from GameManager. There are two entry paths: ShowWithAssetBundle finds its parts by child name
 * and downloads only the class icon, and ShowWithEventTopData uses the serialized references and
 * downloads the banner and icon together. Both paths end in a download callback that sets the
 * textures, builds digit objects under the total-score area, writes the next-point text, sizes the
 * gauge and calls Open. Design types 2 and 4 use a shop layout with currency, item and gallery
 * parts. Types 8 and 10 hand the work to components added at run time. Release destroys the digit
 * objects that the callbacks created.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Overrides the base hooks ShowWithAssetBundle, ShowWithEventTopData and Release, and uses the
/// inherited m_isShow, Open and AllButtonEnabled.
/// </summary>
public class ScoreEventBanner : EventTopBannerBase
{
	#region

	/// <summary>
	/// 次ポイント数値デフォルト座標
	/// </summary>
	public static readonly Vector3 NEXT_POINT_DEFAULT_POS = new Vector3( 83.0f, -35.0f, -1.0f );
	
	/// <summary>
	/// 設計タイプ(5)(アイドルキャッツ2の現在ポイント数値ボーナス座標)
	/// </summary>
	public static readonly Vector3 CURRENT_POINT_IDOL2_POS = new Vector3( 44.0f, 11.0f, -1.0f );
	
	/// <summary>
	/// 設計タイプ(1)(次ポイント数値座標調整)
	/// </summary>
	public static readonly float NEXT_POINT_POSY_ADJUST = 3.0f;

	/// <summary>
	/// スコアフォント座標調整
	/// </summary>
	public static readonly float SCORE_FONT_POSX_ADJUST = 30.0f;
	/// <summary>
	/// These values are copied into m_scoreFontPosXAdjust and m_scoreFontPosYAdjust only for design
	/// type 1 in ShowWithEventTopData. They shift every digit placed by the download callbacks.
	/// </summary>
	public static readonly float SCORE_FONT_POSY_ADJUST = 2.0f;

	#endregion
	
	#region
	
	/// <summary>
	/// Several of these serialized references are replaced in ShowWithAssetBundle by lookups on
	/// child names, so on that path the lookup result wins.
	/// </summary>
	[SerializeField]
	private Renderer m_scoreEventBanner;
	[SerializeField]
	private Renderer m_scoreEventRankIcon;
	[SerializeField]
	private GameObject m_scoreEventTotalScore;
	[SerializeField]
	private exSpriteFont m_scoreEventNextScore;
	[SerializeField]
	private GameObject m_guage;
	[SerializeField]
	private GameObject m_guageNew;
	[SerializeField]
	private exSpriteBorder m_RankGauge;
	[SerializeField]
	private exSpriteBorder m_RankGaugeNew;
	[SerializeField]
	private BoxCollider m_buttonCollider;
	[SerializeField]
	private GameObject m_itemShopRoot;
	[SerializeField]
	private EX2D_Button m_itemShopButton;
	[SerializeField]
	private Renderer m_itemShopIcon;
	[SerializeField]
	private exSpriteFont m_CurrentPoint;
	[SerializeField]
	private GameObject m_galleryButton;
	[SerializeField]
	private exSpriteFont m_ticketCount;
	[SerializeField]
	private RewardCard m_rewardCard;
	[SerializeField]
	private exSprite m_rewardItem;
	/// <summary>
	/// Not serialized. It is set only in the shop branch of ShowWithAssetBundle, and
	/// RefreshBannerData writes to it later.
	/// </summary>
	private SysFontText m_itemName;

	/// <summary>
	/// The gauge's full width, read before any resize. The shown width is this value times
	/// currentPoint/nextPoint. Example: width 200, current 30 and next 120 give 200 × 0.25 = 50.
	/// </summary>
	private float m_RankGaugeWidth;
	private ActScoreEventTop m_actScoreEventTop;
	/// <summary>
	/// Whichever gauge, old or new, is visible for the current design. The download callbacks
	/// resize this one.
	/// </summary>
	private exSpriteBorder m_targetGuage;
	/// <summary>
	/// Offsets added to each digit's x and y. They are zero unless design type 1 goes through
	/// ShowWithEventTopData.
	/// </summary>
	private float m_scoreFontPosXAdjust;
	private float m_scoreFontPosYAdjust;
	/// <summary>
	/// Holds the direct children of the ItemIcon object, added by SetupItemIconList.
	/// SetItemIconSetActive searches them by name.
	/// </summary>
	private List<GameObject> m_itemIconList = new List<GameObject>();
	/// <summary>
	/// Digit or bonus-font objects created by the download callbacks. Release destroys them.
	/// </summary>
	private List<GameObject> m_PointNumberGameObjectList = new List<GameObject>();

	#endregion

	
	#region Methods

	/// <summary>
	/// True only while the NetworkRequestManager instance exists and reports a request in progress.
	/// Each button handler returns early in that case, so taps do nothing during a request.
	/// </summary>
	private bool IsConnecting
	{
		get { return NetworkRequestManager.GetInstance() != null && NetworkRequestManager.GetInstance().isConnecting(); }
	}

	/// <summary>
	/// 表示更新処理
	/// </summary>
	protected override void ShowWithAssetBundle()
	{
		// Fields found here by child name override the inspector values. On some designs Open is
		// deferred to the icon-download callback.
		m_actScoreEventTop = GameManager.GetInstance().getActScoreEventTop();
		
		GameObject itemShopButtonRoot = GameObjectExtension.FindChildWithAll( gameObject, "shopIcon", false );
		if ( itemShopButtonRoot != null )
		{
			m_itemShopButton = itemShopButtonRoot.GetComponent<EX2D_Button>();
		}

		SetTouchEnable( true );

		gameObject.SetActive( true );
		// A y scale of zero keeps the banner flat. Nothing in this class sets the scale back, so
		// showing it at full height is left to other code.
		gameObject.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );

		m_itemShopRoot = GameObjectExtension.FindChildWithAll( gameObject, "m_itemShopRoot", false );
		
		GameObject IconObject = GameObjectExtension.FindChildWithAll( gameObject, "ScoreEventBannerIcon", false );
		if ( IconObject != null )
		{
			m_scoreEventRankIcon = IconObject.GetComponent<Renderer>();
		}
		
		m_scoreEventTotalScore = GameObjectExtension.FindChildWithAll( gameObject, "ScoreEventBannerTotalPointArea", false );
		
		GameObject scoreEventNextScoreObject = GameObjectExtension.FindChildWithAll( gameObject, "ScoreEventBannerNextPoint", false );
		if ( scoreEventNextScoreObject != null )
		{
			m_scoreEventNextScore = scoreEventNextScoreObject.GetComponent<exSpriteFont>();
		}
		
		m_guage = GameObjectExtension.FindChildWithAll( gameObject, "GaugeBg", false );
		m_guageNew = GameObjectExtension.FindChildWithAll( gameObject, "GaugeBgNew", false );

		GameObject itemNameObject = GameObjectExtension.FindChildWithAll(gameObject, "ItemName", false);
		GameObject itemIconObject = GameObjectExtension.FindChildWithAll(gameObject, "ItemIcon", false);

		// ショップ形式
		if ( m_actScoreEventTop.designType == 2 || m_actScoreEventTop.designType == 4 )
		{
			// Shop layout for design types 2 and 4. SetLayout(true) hides the rank icon, the
			// score, the next score and both gauges, and shows the shop root. Open is called at
			// once because this branch downloads nothing.
			SetLayout(true);
			if (m_itemShopButton != null)
			{
				m_itemShopButton.gameObject.SetActive(true);
			}

			GameObject currentPointObject = GameObjectExtension.FindChildWithAll( gameObject, "CurrentPoint", false );
			if ( currentPointObject != null )
			{
				m_CurrentPoint = currentPointObject.GetComponent<exSpriteFont>();
				m_CurrentPoint.text = m_actScoreEventTop.currentPoint.ToString();
			}
			
			if (itemNameObject != null)
			{
				m_itemName = itemNameObject.GetComponent<SysFontText>();
				m_itemName.Text = m_actScoreEventTop.itemName;
			}
			if (itemIconObject != null)
			{
				SetupItemIconList(itemIconObject);
			}
			// Design type 4 adds the gallery button and the ticket count to the shop layout.
			if (m_actScoreEventTop.designType == 4)
			{
				GameObject galleryRoot = GameObjectExtension.FindChildWithAll(gameObject, "GallaryButton", false);
				if (galleryRoot != null)
				{
					m_galleryButton = galleryRoot;
					m_galleryButton.SetActive(true);
				}
				galleryRoot = GameObjectExtension.FindChildWithAll(gameObject, "TicketCount", false);
				if (galleryRoot != null)
				{
					m_ticketCount = galleryRoot.GetComponent<exSpriteFont>();
					if (m_ticketCount != null)
					{
						// A negative ticketCount hides the counter. Zero still shows "0".
						if (m_actScoreEventTop.ticketCount >= 0)
						{
							m_ticketCount.gameObject.SetActive(true);
							m_ticketCount.text = m_actScoreEventTop.ticketCount.ToString();
						}
						else
						{
							m_ticketCount.gameObject.SetActive(false);
						}
					}
				}
			}
			Open();
		}
		// セットイルミ復刻
		else if(m_actScoreEventTop.designType == 8)
		{
			// Design type 8 adds Reloaded2EventBannerController. ReceivedEventDungeonQuestId and
			// ReceivedBackFromDeckNotification later find it with GetComponent.
			gameObject.AddComponent<Reloaded2EventBannerController>();
			Open();
		}
		// 新バナー挿げ替え形式
		else if (m_actScoreEventTop.designType == 10)
		{
			// Design type 10 passes the whole event record to CollectVariousPieceEventBanner and
			// opens without a download.
			CollectVariousPieceEventBanner banner = gameObject.AddComponent<CollectVariousPieceEventBanner>();
			banner.Initialize(m_actScoreEventTop);
			Open();
		}
		// 通常挿げ替え形式
		else 
		{
			// The score layout used by every other design type: rank icon, digits, next points and
			// gauge.
			SetLayout(false);

			if (m_itemShopButton != null)
			{
				m_itemShopButton.gameObject.SetActive(false);
			}

			if (m_galleryButton != null)
			{
				m_galleryButton.SetActive(false);
			}

			GameObject guageObject = null;

			// Design types 1 and 5 show the new gauge background and size the "GaugeNew" child.
			// All other types use "GaugeBg" and "Gauge".
			if ( m_actScoreEventTop.designType == 1 || m_actScoreEventTop.designType == 5 )
			{
				if ( m_guage != null )
				{
					m_guage.SetActive( false );
				}
				
				if ( m_guageNew != null )
				{
					m_guageNew.SetActive( true );
				}
				
				guageObject = GameObjectExtension.FindChildWithAll( gameObject, "GaugeNew", false );
			}
			else
			{
				if ( m_guage != null )
				{
					m_guage.SetActive( true );
				}
				
				if ( m_guageNew != null )
				{
					m_guageNew.SetActive( false );
				}
				guageObject = GameObjectExtension.FindChildWithAll( gameObject, "Gauge", false );
			}
			
			if ( guageObject != null )
			{
				m_targetGuage = guageObject.GetComponent<exSpriteBorder>();
				if ( m_targetGuage != null )
				{
					// The width is captured before the callback shrinks the gauge, so the ratio is
					// always applied to the full length.
					m_RankGaugeWidth = m_targetGuage.width;
				}
			}
			
			// With a rank icon present, only the class icon is requested and Open waits for the
			// callback. Without one, the banner opens with no digits, next-point text or gauge
			// fill.
			if ( m_scoreEventRankIcon != null )
			{
				string[] imagesStr = new string[]{ m_actScoreEventTop.classIconImgPath };
				NetworkRequestManager.GetInstance().requestImagesByPath( imagesStr, OnImageWithAssetBundleDownloadFinished, 0, false );
			}
			else
			{
				Open();
			}
		}
	}
	
	/// <summary>
	/// Download callback for ShowWithAssetBundle. A negative result hides the banner. If m_isShow
	/// is false, the banner is no longer wanted, so the event data is released and the banner is
	/// hidden.
	/// </summary>
	void OnImageWithAssetBundleDownloadFinished( int result, Texture2D[] textureArray )
	{
		if( result < 0 )
		{
			gameObject.SetActive( false );
			return;
		}

		if( this.m_isShow == false )
		{
			if ( m_actScoreEventTop != null	)
			{
				m_actScoreEventTop.Release();
			}
			gameObject.SetActive( false );
			return;
		}

		// An empty texture array leads to the else branch, which hides the banner instead of
		// opening it.
		if( 0 < textureArray.Length )
		{
			m_actScoreEventTop.classIconTexture = textureArray[0];
			m_scoreEventRankIcon.material.mainTexture = m_actScoreEventTop.classIconTexture;
			
			// Clear only drops the references. The objects themselves are destroyed in Release.
			m_PointNumberGameObjectList.Clear();

			// Design type 5 uses one font object instead of per-digit sprites. The "{0:#,0}"
			// format groups thousands, so 1234567 shows as "1,234,567" in a culture that groups
			// with commas.
			if ( m_actScoreEventTop.designType == 5 ) // スコアタの土台に数字をそのまま張り付けられるフォントを表示します
			{
				GameObject pointNumberGameObject = (GameObject)Instantiate( Resources.Load( "Prefabs/Font/EventScoreBonusFont" ) );
				pointNumberGameObject.transform.parent = m_scoreEventTotalScore.transform;
				pointNumberGameObject.transform.localPosition = Vector3.back;
				pointNumberGameObject.transform.localScale = Vector3.one;
				m_scoreEventTotalScore.transform.localPosition = CURRENT_POINT_IDOL2_POS;
				
				exSpriteFont pointNumberFont = pointNumberGameObject.GetComponent<exSpriteFont>();
				if ( pointNumberFont != null )
				{
					pointNumberFont.text = string.Format( "{0:#,0}", m_actScoreEventTop.currentPoint );
					// Negative tracking pulls the glyphs closer together. Commit applies the text
					// and tracking to the sprite.
					pointNumberFont.tracking = -6;
					pointNumberFont.Commit();
				}
				
				m_PointNumberGameObjectList.Add( pointNumberGameObject );
			}
			else // 通常スコアタ
			{
				// The digit count comes from the decimal string. Each pass then takes the lowest
				// digit with %10 and /10 and places it 17 units further left. Example with zero
				// offsets: 305 gives 5 at x=51, 0 at x=34 and 3 at x=17. A value of 0 gives a
				// single 0 at x=51.
				int pointNumberSize = m_actScoreEventTop.currentPoint.ToString().Length;
				int num = m_actScoreEventTop.currentPoint;
				for ( int i = 0; i < pointNumberSize; i++ )
				{
					int targetNum = num % 10;
					
					GameObject pointNumberGameObject = (GameObject)Instantiate( Resources.Load("Prefabs/Guild/GuildEventNumber") );
					
					exSpriteAnimation pointNumberAnimation = pointNumberGameObject.GetComponent<exSpriteAnimation>();
					pointNumberAnimation.SetFrame( "GuildEventNumber", targetNum );
					
					pointNumberGameObject.transform.parent = m_scoreEventTotalScore.transform;
					float posX = 51.0f + m_scoreFontPosXAdjust - ( i * 17 );
					pointNumberGameObject.transform.localPosition = new Vector3( posX, 16.0f + m_scoreFontPosYAdjust, -1.0f );
					pointNumberGameObject.transform.localScale = new Vector3( 0.23f, 0.23f, 1.0f );
					num = num / 10;
					m_PointNumberGameObjectList.Add( pointNumberGameObject );
				}
			}
			
			// A nextPoint of 0 is treated as the top rank and shows "MAX". Otherwise the text is
			// the remaining points: next 1000 and current 750 give "250".
			string addedPoint = "MAX";
			if ( m_actScoreEventTop.nextPoint != 0 )
			{
				addedPoint = ( m_actScoreEventTop.nextPoint - m_actScoreEventTop.currentPoint ).ToString();
			}
			
			m_scoreEventNextScore.text = addedPoint;
			m_scoreEventNextScore.Commit();
			
			if ( m_targetGuage != null )
			{
				// With no points the gauge is hidden. Otherwise it fills current/next of its full
				// width, or the full width when nextPoint is 0.
				if( m_actScoreEventTop.currentPoint == 0 )
				{
					m_targetGuage.gameObject.SetActive( false );
				}
				else
				{
					m_targetGuage.gameObject.SetActive( true );
					float width = 1.0f;
					if ( m_actScoreEventTop.nextPoint != 0 )
					{
						width = (float)m_actScoreEventTop.currentPoint / (float)m_actScoreEventTop.nextPoint;
					}
					m_targetGuage.width = m_RankGaugeWidth * width;
					m_targetGuage.Commit();
				}
			}

			Open();
		}
		else
		{
			this.gameObject.SetActive( false );
		}
	}
	
	/// <summary>
	/// 表示更新処理
	/// </summary>
	protected override void ShowWithEventTopData()
	{
		// Uses the serialized references, unlike ShowWithAssetBundle. Shop designs go through
		// CreateShopUI, which also downloads images before opening.
		m_actScoreEventTop = GameManager.GetInstance().getActScoreEventTop();
		
		SetTouchEnable( true );

		// ショップ形式
		if ( m_actScoreEventTop.designType == 2 || m_actScoreEventTop.designType == 4 )
		{
			CreateShopUI();
			return;
		}

		SetLayout(false);
		
		Vector3 nextPointVec = NEXT_POINT_DEFAULT_POS;

		m_scoreFontPosXAdjust = 0;
		m_scoreFontPosYAdjust = 0;
		// Only design type 1 gets the raised next-point position, the digit offsets and the new
		// gauge. Every other non-shop type, including 5 here, uses the old gauge.
		switch ( m_actScoreEventTop.designType )
		{
		case 1:
			nextPointVec.y += NEXT_POINT_POSY_ADJUST;
			m_scoreFontPosXAdjust = SCORE_FONT_POSX_ADJUST;
			m_scoreFontPosYAdjust = SCORE_FONT_POSY_ADJUST;
			m_guage.SetActive( false );
			m_guageNew.SetActive( true );
			m_targetGuage = m_RankGaugeNew;
			break;
		default:
			m_guage.SetActive( true );
			m_guageNew.SetActive( false );
			m_targetGuage = m_RankGauge;
			break;
		}
		
		m_scoreEventNextScore.transform.localPosition = nextPointVec;
		
		if ( m_targetGuage != null )
		{
			m_RankGaugeWidth = m_targetGuage.width;
		}
		
		// The order of the request list matters. The banner path is at index 0 and the optional
		// class icon at index 1, and OnImageDownloadFinished reads the textures by those
		// positions.
		List<string> imagesStr = new List<string>();
		imagesStr.Add( m_actScoreEventTop.topBannerImgPath );
		if ( !string.IsNullOrEmpty( m_actScoreEventTop.classIconImgPath ) )
		{
			imagesStr.Add( m_actScoreEventTop.classIconImgPath );
		}
		NetworkRequestManager.GetInstance().requestImagesByPath( imagesStr.ToArray(), OnImageDownloadFinished, 0, false );
	}

	/// <summary>
	/// layout処理
	/// </summary>
	private void SetLayout( bool isShop )
	{
		// The inverse flag makes the score parts and the shop root mutually exclusive.
		EnableBaseParts( !isShop );
		if (m_itemShopRoot != null)
		{
			m_itemShopRoot.SetActive(isShop);
		}
	}

	/// <summary>
	/// ShopUI処理
	/// </summary>
	private void CreateShopUI()
	{
		// Textures are requested in this order: banner, then the shop button (only with a
		// non-empty path and a nonzero shopID), then the gallery button (design type 4 with a
		// name). OnImageDownloadFinished tests the same conditions in the same order to advance
		// its index. If the two sets of tests drift apart, textures go to the wrong parts.
		SetLayout(true);
		List<string> targetImagePath = new List<string>();
		targetImagePath.Add(m_actScoreEventTop.topBannerImgPath);
		if (!string.IsNullOrEmpty(m_actScoreEventTop.shopButtonImgPath) && m_actScoreEventTop.shopID != 0)
		{
			targetImagePath.Add(m_actScoreEventTop.shopButtonImgPath);
		}
		if(m_actScoreEventTop.designType == 4)
		{
			if (!string.IsNullOrEmpty(m_actScoreEventTop.galleryButtonImageName))
			{
				targetImagePath.Add(m_actScoreEventTop.galleryButtonImageName);
			}
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(targetImagePath, OnImageDownloadFinished, 0, false);
	}

	/// <summary>
	/// 画像ダウンロード終了処理
	/// </summary>
	void OnImageDownloadFinished( int result, Texture2D[] textureArray )
	{
		// Shared callback for ShowWithEventTopData and CreateShopUI. The failure and m_isShow
		// handling match the asset-bundle callback.
		if( result < 0 )
		{
			gameObject.SetActive( false );
			return;
		}

		if( this.m_isShow == false )
		{
			if ( m_actScoreEventTop != null	)
			{
				m_actScoreEventTop.Release();
			}
			gameObject.SetActive( false );
			return;
		}

		if (m_actScoreEventTop.designType == 2 || m_actScoreEventTop.designType == 4)
		{
			if (0 < textureArray.Length)
			{
				// index walks the returned textures in request order and moves past each optional
				// texture once it is used.
				int index = 0;
				m_actScoreEventTop.topBannerTexture = textureArray[index];
				index++;
				m_scoreEventBanner.material.mainTexture = m_actScoreEventTop.topBannerTexture;
				m_CurrentPoint.text = m_actScoreEventTop.currentPoint.ToString();

				// The shop icon is shown only when its texture was both requested and returned.
				// Otherwise the icon is hidden.
				if (!string.IsNullOrEmpty(m_actScoreEventTop.shopButtonImgPath) && 1 < textureArray.Length && m_actScoreEventTop.shopID != 0)
				{
					m_itemShopIcon.gameObject.SetActive(true);
					m_actScoreEventTop.itemShopButtonTexture = textureArray[index];
					index++;
					Utils.SetRendererMainTexture(m_itemShopIcon, m_actScoreEventTop.itemShopButtonTexture, true);
				}
				else
				{
					m_itemShopIcon.gameObject.SetActive(false);
				}

				// The gallery button is hidden first and shown again only for design type 4 with
				// an image name, which matches when its texture was added to the request.
				if (m_galleryButton != null)
				{
					m_galleryButton.SetActive(false);
					if (m_actScoreEventTop.designType == 4)
					{
						if (!string.IsNullOrEmpty(m_actScoreEventTop.galleryButtonImageName))
						{
							m_galleryButton.SetActive(true);
							m_actScoreEventTop.galleryButtonImageTexture = textureArray[index];
							index++;
							Utils.SetRendererMainTexture(m_galleryButton.renderer, m_actScoreEventTop.galleryButtonImageTexture, true);
						}
					}
				}
				// The ticket count is hidden first. For design type 4 it is shown again when
				// ticketCount is zero or more.
				if (m_ticketCount != null)
				{
					m_ticketCount.gameObject.SetActive(false);
					if (m_actScoreEventTop.designType == 4)
					{
						if (m_actScoreEventTop.ticketCount >= 0)
						{
							m_ticketCount.gameObject.SetActive(true);
							m_ticketCount.text = m_actScoreEventTop.ticketCount.ToString();
						}
					}
				}

				Open();
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			if ( 0 < textureArray.Length )
			{
				m_actScoreEventTop.topBannerTexture = textureArray[0];
				m_scoreEventBanner.material.mainTexture = m_actScoreEventTop.topBannerTexture;
				
				// The class icon is set only if a second texture came back, which requires a
				// non-empty classIconImgPath in the request.
				if ( 1 < textureArray.Length )
				{
					m_actScoreEventTop.classIconTexture = textureArray[1];
					m_scoreEventRankIcon.material.mainTexture = m_actScoreEventTop.classIconTexture;
				}
				
				// This uses the same per-digit placement as the asset-bundle callback, so
				// m_scoreFontPosXAdjust and m_scoreFontPosYAdjust set in ShowWithEventTopData
				// apply here.
				m_PointNumberGameObjectList.Clear();
				
				int pointNumberSize = m_actScoreEventTop.currentPoint.ToString().Length;
				int num = m_actScoreEventTop.currentPoint;
				for ( int i = 0; i < pointNumberSize; i++ )
				{
					int targetNum = num % 10;
					
					GameObject pointNumberGameObject = (GameObject)Instantiate( Resources.Load("Prefabs/Guild/GuildEventNumber") );
					
					exSpriteAnimation pointNumberAnimation = pointNumberGameObject.GetComponent<exSpriteAnimation>();
					pointNumberAnimation.SetFrame( "GuildEventNumber", targetNum );
					
					pointNumberGameObject.transform.parent = m_scoreEventTotalScore.transform;
					float posX = 51.0f + m_scoreFontPosXAdjust - ( i * 17 );
					pointNumberGameObject.transform.localPosition = new Vector3( posX, 16.0f + m_scoreFontPosYAdjust, -1.0f );
					pointNumberGameObject.transform.localScale = new Vector3( 0.23f, 0.23f, 1.0f );
					num = num / 10;
					m_PointNumberGameObjectList.Add( pointNumberGameObject );
				}
				
				string addedPoint = "MAX";
				if ( m_actScoreEventTop.nextPoint != 0 )
				{
					addedPoint = ( m_actScoreEventTop.nextPoint - m_actScoreEventTop.currentPoint ).ToString();
				}
				
				m_scoreEventNextScore.text = addedPoint;
				m_scoreEventNextScore.Commit();
				
				if( m_actScoreEventTop.currentPoint == 0 )
				{
					m_targetGuage.gameObject.SetActive( false );
				}
				else
				{
					m_targetGuage.gameObject.SetActive( true );
					
					float width = 1.0f;
					if ( m_actScoreEventTop.nextPoint != 0 )
					{
						width = (float)m_actScoreEventTop.currentPoint / (float)m_actScoreEventTop.nextPoint;
					}
					m_targetGuage.width = m_RankGaugeWidth * width;
					m_targetGuage.Commit();
				}

				// Layout changes for specific designs run after the digits and gauge are placed,
				// so the moves apply to the finished parts.
				AdjustUI(textureArray);

				Open();
			}
			else
			{
				gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// 通貨数をリフレッシュ
	/// </summary>
	private void RefreshShopInfo(int currentCurrencyCount)
	{
		// Writes a currency count into the current-point font if that font was found.
		if (m_CurrentPoint != null)
		{
			m_CurrentPoint.text = currentCurrencyCount.ToString();
		}
	}
	
	/// <summary>
	/// ベースパーツのActive状態を変更
	/// </summary>
	/// <param name="flag">Active状態</param>
	private void EnableBaseParts( bool flag )
	{
		// Each part is null-checked because the asset-bundle path may not find a child with the
		// expected name.
		if ( m_scoreEventRankIcon != null )
		{
			m_scoreEventRankIcon.gameObject.SetActive( flag );
		}
	
		if ( m_scoreEventTotalScore != null )
		{
			m_scoreEventTotalScore.gameObject.SetActive( flag );
		}
	
		if ( m_scoreEventNextScore != null )
		{
			m_scoreEventNextScore.gameObject.SetActive( flag );
		}
	
		if ( m_guage != null )
		{
			m_guage.SetActive( flag );
		}
		
		if ( m_guageNew != null )
		{
			m_guageNew.SetActive( flag );
		}
	}

	/// <summary>
	/// 通知処理
	/// </summary>
	private void OnEventBannerButton(EX2D_Button button)
	{
		// Requests made during a connection are ignored. The notification prefab is instantiated
		// before NotificationManager.GetInstance() is used. The rule page is opened from HOST plus
		// ruleUrl, with ruleTitle as its title.
		if ( IsConnecting )
		{
			return;
		}
		Instantiate( Resources.Load( "Prefabs/System/Notification" ) );
		NotificationManager.GetInstance().Open( AbstractNetworkAction.HOST + m_actScoreEventTop.ruleUrl, m_actScoreEventTop.ruleTitle, true );
	}

	/// <summary>
	/// 通貨ストアボタン
	/// </summary>
	private void OnItemShopButton(EX2D_Button button)
	{
		if( IsConnecting )
		{
			return;
		}
		// A shopID of 0 means there is no shop. This is the same test that decides whether the
		// shop-button texture is requested.
		if (m_actScoreEventTop.shopID == 0)
		{
			return;
		}
		// The shop is parented under the GUI manager at z = -500. Guild event quest input is
		// disabled until OnShopClosed turns it back on.
		GameObject shopObject = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Common/EventItemShop"));
		shopObject.transform.parent = GameManager.GetInstance().GuiManager.transform;
		shopObject.transform.localPosition = new Vector3(0.0f, 0.0f, -500.0f);
		shopObject.transform.localScale = Vector3.one;
		EventItemShopController eventItemShopController = shopObject.GetComponent<EventItemShopController>();
		eventItemShopController.Setup(m_actScoreEventTop.shopID, OnShopClosed);
		AreaManager areaManager = AreaManager.GetInstance();
		if (areaManager != null)
		{
			areaManager.EnableGuildEventQuest(false);
		}
	}

	/// <summary>
	/// 通貨ストア終了
	/// </summary>
	private void OnShopClosed(EventShopData shopData)
	{
		// Purchases are reflected in the banner before quest input is turned back on.
		RefreshBannerData(shopData);
		AreaManager areaManager = AreaManager.GetInstance();
		if (areaManager != null)
		{
			areaManager.EnableGuildEventQuest(true);
		}
	}

	/// <summary>
	/// ギャラリーボタン
	/// </summary>
	private void OnGalleryButton(EX2D_Button button)
	{
		if (IsConnecting)
		{
			return;
		}
		GameManager gameManager = GameManager.GetInstance();
		AreaManager areaManager = AreaManager.GetInstance();
		// In the preparation state, the deck-scene flags and the main deck number are stored.
		// Otherwise, the current dungeon index and the talk-quest flag are stored. Either way the
		// scene then changes to the gallery. The next two handlers follow the same pattern and
		// differ only in the target scene.
		if (areaManager.GuildEventQuestState == GuildEventQuest.STATE.PREPARATION)
		{
			gameManager.setIsFromeDeckScene(true);
			gameManager.setIsEvent(true);
			gameManager.setNowSelectedDeckNo(gameManager.GetMainDeckNo());
		}
		else
		{
			gameManager.reOpenEventDungeonIndex = AreaManager.GetInstance().Dungeon_index;
			PlayersStatus.GetInstance().isLastOpenTalkQuest = true;
		}
		gameManager.ChangeScene(GameManager.SceneState.GALLERY);
	}
	
	/// <summary>
	/// アイドルキャッツ2シーン遷移ボタン
	/// </summary>
	private void OnIdolCats2Button(EX2D_Button sender)
	{
		if (IsConnecting)
		{
			return;
		}
		GameManager gameManager = GameManager.GetInstance();
		AreaManager areaManager = AreaManager.GetInstance();
		if (areaManager.GuildEventQuestState == GuildEventQuest.STATE.PREPARATION)
		{
			gameManager.setIsFromeDeckScene(true);
			gameManager.setIsEvent(true);
			gameManager.setNowSelectedDeckNo(gameManager.GetMainDeckNo());
		}
		else
		{
			gameManager.reOpenEventDungeonIndex = AreaManager.GetInstance().Dungeon_index;
			PlayersStatus.GetInstance().isLastOpenTalkQuest = true;
		}
		// Same state handling as OnGalleryButton, but the target is the EVENT_IDOL_CATS2 scene.
		gameManager.ChangeScene(GameManager.SceneState.EVENT_IDOL_CATS2);
	}

	/// <summary>
	/// 新イベント趣旨説明 シーン遷移ボタン.
	/// </summary>
	/// <param name="sender">Sender.</param>
	private void OnPressedEventExpansionSceneButton( EX2D_Button sender )
	{
		if (IsConnecting)
		{
			return;
		}
		GameManager gameManager = GameManager.GetInstance();
		AreaManager areaManager = AreaManager.GetInstance();
		if (areaManager.GuildEventQuestState == GuildEventQuest.STATE.PREPARATION)
		{
			gameManager.setIsFromeDeckScene(true);
			gameManager.setIsEvent(true);
			gameManager.setNowSelectedDeckNo(gameManager.GetMainDeckNo());
		}
		else
		{
			gameManager.reOpenEventDungeonIndex = AreaManager.GetInstance().Dungeon_index;
			PlayersStatus.GetInstance().isLastOpenTalkQuest = true;
		}
		// Same state handling as OnGalleryButton, but the target is the EVENT_EXPANSION_SCENE
		// scene.
		gameManager.ChangeScene(GameManager.SceneState.EVENT_EXPANSION_SCENE);
	}
	
	private void RefreshBannerData(EventShopData shopData)
	{
		// A null result means there is nothing to apply. A ticket count is added only when tickets
		// were actually bought.
		if (shopData == null)
		{
			return;
		}
		if (m_ticketCount != null && shopData.buyGalleyTicketCount > 0)
		{
			m_actScoreEventTop.ticketCount += shopData.buyGalleyTicketCount;
			m_ticketCount.text = m_actScoreEventTop.ticketCount.ToString();
		}

		// m_CurrentPoint can be written twice here, and the event-item count overrides the user
		// points. Example: userPt 120 and eventItemNum 7 leave "7" on screen. Negative values skip
		// a write.
		if (shopData.eventShopPointData.userPt >= 0)
		{
			m_CurrentPoint.text = shopData.eventShopPointData.userPt.ToString();
		}
		
		EventShopEventItemData eventItemData = shopData.eventDedicatedItemData;

		if (eventItemData == null)
		{
			return;
		}

		if (eventItemData.eventItemNum >= 0)
		{
			m_CurrentPoint.text = eventItemData.eventItemNum.ToString();
		}
		if (!string.IsNullOrEmpty(eventItemData.eventItemName))
		{
			m_itemName.Text = eventItemData.eventItemName;
		}
		// A non-negative eventItemType switches the visible item icon through the name lookup in
		// SetItemIconSetActive.
		if (eventItemData.eventItemType >= 0)
		{
			SetItemIconSetActive(eventItemData.eventItemType);
		}
	}

	/// <summary>
	/// タッチイベント停止.
	/// </summary>
	/// <param name="flag">If set to <c>false</c> flag.</param>
	public void SetTouchEnable(bool flag)
	{
		// Forwards to the inherited AllButtonEnabled, which turns every button on or off together.
		AllButtonEnabled(flag);
	}

	/// <summary>
	/// Release this instance.
	/// メモリリーク開放
	/// </summary>
	protected override void Release()
	{
		// Releases the event data and destroys every digit object the callbacks created, then
		// clears the list so a later Release finds nothing left to destroy.
		if (m_actScoreEventTop != null)
		{
			m_actScoreEventTop.Release();
		}
		if (m_PointNumberGameObjectList != null)
		{
			if (m_PointNumberGameObjectList.Count > 0)
			{
				for (int i = 0; i < m_PointNumberGameObjectList.Count; i++)
				{
					GameObject gameObject = m_PointNumberGameObjectList[i];
					if (gameObject != null)
					{
						UnityEngine.Object.Destroy(gameObject);
					}
				}
				m_PointNumberGameObjectList.Clear();
			}
		}
	}

	/// <summary>
	/// セットアップ処理
	/// </summary>
	private void SetupItemIconList(GameObject itemIconRoot)
	{
		// Only the direct children of itemIconRoot are collected. The initial icon then comes from
		// the event's itemType.
		foreach( Transform child in itemIconRoot.transform ) {
			m_itemIconList.Add( child.gameObject );
		}

		SetItemIconSetActive(m_actScoreEventTop.itemType);
	}

	/// <summary>
	/// ステータス反映
	/// </summary>
	private void SetItemIconSetActive(int itemType)
	{
		// Hides every icon, then shows the one named "ItemIcon" followed by itemType. Example:
		// type 3 matches "ItemIcon3". If no name matches, all icons stay hidden.
		for (int i = 0; i < m_itemIconList.Count; i++)
		{
			m_itemIconList[i].gameObject.SetActive(false);
			string iconNumberName = "ItemIcon" + itemType;
			if (m_itemIconList[i].gameObject.name == iconNumberName)
			{
				m_itemIconList[i].gameObject.SetActive(true);
			}
		}
	}

	private void AdjustUI(Texture2D[] textureArray)
	{
		// The int designType is cast to the DESIGN_TYPE enum. Only DESIGN_TYPE_REWARD_IMAGE
		// changes anything, and every other value leaves the layout as it is.
		ActScoreEventTop.DESIGN_TYPE desinType = (ActScoreEventTop.DESIGN_TYPE)m_actScoreEventTop.designType;
		switch (desinType)
		{
			case ActScoreEventTop.DESIGN_TYPE.DESIGN_TYPE_REWARD_IMAGE:
				SetRewardImage();
				AdjustRewardImageUI();
				break;
		}
	}

	private void SetRewardImage()
	{
		// The item sprite starts hidden. Without reward data, the card is hidden as well and
		// nothing is shown.
		m_rewardItem.gameObject.SetActive(false);
		DefenceDamageRankingData.RewardData data = m_actScoreEventTop.rewardData;
		if (data == null)
		{
			m_rewardCard.gameObject.SetActive(false);
			return;
		}

		// A card reward downloads the card's small icon. The card is shown only when the callback
		// gets back exactly as many textures as were requested. A failed download hides the card.
		if (data.isCard())
		{
			m_rewardItem.gameObject.renderer.enabled = false;
			List<string> pathList = new List<string>();
			pathList.Add( Utils.GetCardIconPath( data.cardData.smallImg ) );
			NetworkRequestManager.GetInstance().requestImagesByPath(pathList, delegate(int result, Texture2D[] textureArray) { if ( result < 0 ) { m_rewardCard.gameObject.SetActive(false); return; } else { if ( textureArray != null && textureArray.Length == pathList.Count ) { CardData cardData = m_actScoreEventTop.rewardData.cardData; cardData.smallTexture = textureArray[0]; m_rewardCard.SetCardData(cardData); m_rewardCard.SetFix(); } return; } }, 0, false);
		}
		else
		{
			// A non-card reward shows an atlas sprite named by its reward type. An empty name
			// leaves the item hidden.
			string iconName = Utils.GetPresentIconNameByRewardDispType(data.rewardType);
			if (!string.IsNullOrEmpty(iconName)) 
			{
				m_rewardItem.gameObject.SetActive(true);
				m_rewardItem.gameObject.renderer.enabled = true;
				m_rewardItem.SetSprite(m_rewardItem.atlas, m_rewardItem.atlas.GetIndexByName(iconName), false);
			}
		}
	}

	private void AdjustRewardImageUI()
	{
		// Fixed layout for the reward-image design. It stretches the banner, hides the rank icon
		// and moves the card, the score, the next score and the gauge. Because the digits are
		// children of the total-score area, moving that area moves them too.
		Vector3 scale = m_scoreEventBanner.transform.localScale;
		scale.x = 4.6f;
		scale.y = 1.04f;
		m_scoreEventBanner.transform.localScale = scale;

		m_scoreEventRankIcon.gameObject.SetActive(false);
		Vector3 pos = m_rewardCard.transform.localPosition;
		pos.x = 166;
		pos.y = 3;
		m_rewardCard.transform.localPosition = pos;

		pos = m_scoreEventTotalScore.transform.localPosition;
		pos.x = -6;
		pos.y = 3;
		m_scoreEventTotalScore.transform.localPosition = pos;
		pos = m_scoreEventNextScore.transform.localPosition;
		pos.x = 78;
		pos.y = -30.5f;
		m_scoreEventNextScore.transform.localPosition = pos;

		pos = m_guage.transform.localPosition;
		pos.x = -5;
		pos.y = -2;
		m_guage.transform.localPosition = pos;

		// The button collider's center and size are reset here so the touch area matches the moved
		// layout.
		pos = m_buttonCollider.center;
		pos.x = -38.2f;
		pos.y = 1;
		m_buttonCollider.center = pos;
		scale = m_buttonCollider.size;
		scale.x = 17;
		scale.y = 80;
		m_buttonCollider.size = scale;
	}

	/// <summary>
	/// 検索したDungeonQuestIDを受け取り
	/// </summary>
	public override void ReceivedEventDungeonQuestId(int eventDungeonQuestId)
	{
		// Only design type 8 has the Reloaded2EventBannerController added in ShowWithAssetBundle.
		// For other types, or when the component is missing, the id is ignored.
		EventBannerControllerBase component = null;
		if (m_actScoreEventTop.designType == 8)
		{
			component = this.GetComponent<Reloaded2EventBannerController>();
		}
		if (component == null)
		{
			return;
		}
		component.OnReceivedEventDungeonQuestId(eventDungeonQuestId);
	}

	/// <summary>
	/// デッキからの戻り通知
	/// </summary>
	public override void ReceivedBackFromDeckNotification()
	{
		// Forwarded under the same rule as ReceivedEventDungeonQuestId: only design type 8 with
		// the controller present.
		EventBannerControllerBase component = null;
		if (m_actScoreEventTop.designType == 8)
		{
			component = this.GetComponent<Reloaded2EventBannerController>();
		}
		if (component == null)
		{
			return;
		}
		component.OnReceivedBackFromDeckNotification();
	}

	#endregion
}
