/*
 * Fills a raid-area event portal from the RaidAreaDataHolder singleton's event info and places its
 * parts on screen. Setup is the entry point. It hides the whole portal if the data holder, event
 * info or UI camera is missing. Otherwise it writes the remaining-time and point texts, picks
 * between the next reward and the completion image, and loads the banner, ticker, character and SP
 * button textures, sizing each with adjustScale. It then anchors the character to the camera's
 * bottom-right corner and moves three parts vertically through SetPartsPos. Subclasses override
 * Setup and adjust positions after calling the base.
 */
using UnityEngine;

/// <summary>
/// イベントポータルの基底クラス.
/// </summary>
public class EventPortalBase : MonoBehaviour
{
	// ポータルの下部UIをポイントに合わせて調整する際に使用するオフセット値.
	protected const float POINT_ADJUST_POS_Y = 179f;
	protected const float INFO_BUTTON_ADJUST_POS_Y = 115f;

	// 残り時間の親領域GameObject.
	[SerializeField]
	protected GameObject m_LastTimeArea;
	// 残り時間のExFont.
	[SerializeField]
	protected exSpriteFont m_LastTime;
	// ポイント情報の親領域GameObject.
	[SerializeField]
	protected GameObject m_PointInfo;
	// お知らせボタンGameObject.
	[SerializeField]
	protected GameObject m_InfoButton;

	// 立ち絵.
	[SerializeField]
	protected Renderer m_CharacterImage;
	/// <summary>
	/// Moved to the camera's bottom-right corner in Setup; the character image's local offset is
	/// applied under this pivot.
	/// </summary>
	[SerializeField]
	protected Transform m_CharaImagePivot;

	// 現在ポイント.
	[SerializeField]
	protected exSpriteFont m_TotalPoint;
	// 次報酬までのポイント.
	[SerializeField]
	protected exSpriteFont m_nextPoint;
		// 報酬領域GameObject.
		[SerializeField]
		protected GameObject m_rewardGO;
	// 報酬アイコン.
	[SerializeField]
	protected exSprite m_rewardImg;
	// 報酬名称.
	[SerializeField]
	protected exSpriteFont m_rewardText;
	// 次報酬ポイントラベルGameObject.
	[SerializeField]
	protected GameObject m_nextPointLabel;
	// ポイント報酬取得完了GameObject.
	[SerializeField]
	protected GameObject m_CompleteImg;

	// タップボイス.
	[SerializeField]
	protected RaidPortalCharaTapController m_TapVoiceCtrl;

	// SPイベントボタン画像.
	[SerializeField]
	protected Renderer m_SpEventButtonImage;

	// テロップ画像.
	[SerializeField]
	private Renderer m_TickerImage;
	// バナー画像.
	[SerializeField]
	private Renderer m_BannerImage;

	/// <summary>
	/// セットアップ.
	/// </summary>
	/// <param name="baseY">基準となるY座標値.</param>
	public virtual void Setup( float baseY )
	{
		// Each missing dependency below deactivates the whole portal and stops setup, so no part
		// is left half filled.
		RaidAreaDataHolder dataHolder = EL_Singleton<RaidAreaDataHolder>.GetInstance();
		if( dataHolder == null ){
			gameObject.SetActive( false );
			return;
		}

		RaidAreaData.EventInfo eventInfo = EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo;
		if( eventInfo == null ){
			gameObject.SetActive( false );
			return;
		}

        Camera uiCamera = EL_Singleton<GameManager>.GetInstance().UICamera;
        if( uiCamera== null ){
            gameObject.SetActive( false );
            return;
        }

        // カメラに収まる右下座標を計算.
		Vector3 screenPos = uiCamera.ViewportToWorldPoint( new Vector3( 1f, 0f, 0f ) );

		// 残り時間.
		m_LastTime.text = eventInfo.limitMsg;
		m_LastTime.Commit();

		// 現在ポイント.
		m_TotalPoint.text = eventInfo.currentPoint.ToString();
		m_TotalPoint.Commit();
		// 次回のスコア報酬までのポイント.
		m_nextPoint.text = ( eventInfo.totalScore.nextPoint - eventInfo.currentPoint ).ToString();
		m_nextPoint.Commit();

		// 次回ポイント報酬.
		bool isFinishedAllReward = true;
		// A null or empty sprite name for the next reward type is taken to mean every reward is
		// claimed; only a found name clears the flag and fills the icon and name.
		string spriteName = Utils.GetRewardIconSpriteName( eventInfo.totalScore.rewardType );
		if( !string.IsNullOrEmpty( spriteName ) ){
			isFinishedAllReward = false;
			m_rewardImg.SetSprite( m_rewardImg.atlas, m_rewardImg.atlas.GetIndexByName( spriteName ) );
			m_rewardText.text = eventInfo.totalScore.rewardText;
			m_rewardText.Commit();
		}

		// 報酬をすべて取得していたら.
		if( isFinishedAllReward ){
			// With no reward left, the reward area and next-point label are hidden and the
			// completion image is shown instead.
			m_rewardGO.SetActive( false );
			m_nextPointLabel.SetActive( false );
			m_CompleteImg.SetActive( true );
		}

		// バナー.
		m_BannerImage.material.mainTexture = dataHolder.GetBannerImg();
		// Clamp is set on the texture after it is assigned, so edge pixels do not wrap;
		// adjustScale then sizes the quad to that texture.
		m_BannerImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		adjustScale( m_BannerImage );

		// テロップ.
		m_TickerImage.material.mainTexture = dataHolder.GetTickerImg();
		m_TickerImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		adjustScale( m_TickerImage );

		// 立ち絵.
		m_CharacterImage.material.mainTexture = dataHolder.GetCharaImg();
		m_CharacterImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
		adjustScale( m_CharacterImage );

		// 立ち絵回転.
		m_CharaImagePivot.position = screenPos;
		// The viewport point was taken at zero depth, so its z is the camera's; the local z is
		// reset to 0 to keep the pivot in its parent's plane.
		Vector3 pivotLocalPos = m_CharaImagePivot.localPosition;
		pivotLocalPos.z = 0;
		m_CharaImagePivot.localPosition = pivotLocalPos;

		Vector3 localPos = m_CharacterImage.transform.localPosition;
		// Texture width and height are ints, so halving truncates: a 601x800 texture moves the
		// image 300 left and 400 up from its current local position.
		localPos.x -= m_CharacterImage.material.mainTexture.width / 2;
		localPos.y += m_CharacterImage.material.mainTexture.height / 2;
		localPos.z = 0;
		m_CharacterImage.transform.localPosition = localPos;

		// タップボイスデータセットアップ.
		if( m_TapVoiceCtrl != null ){
			// The tap voice controller is optional and only initialized when assigned.
			m_TapVoiceCtrl.Init();
		}

		// SPイベントボタン.
		m_SpEventButtonImage.material.mainTexture = dataHolder.GetSpEventButtonImg();
		// A missing SP event texture hides the button instead of scaling it.
		if( m_SpEventButtonImage.material.mainTexture == null ){
			m_SpEventButtonImage.gameObject.SetActive( false );
		}else{
			m_SpEventButtonImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			adjustScale( m_SpEventButtonImage );
		}

		// パーツ位置を調整.
		SetPartsPos( baseY );
	}

	/// <summary>
	/// 各パーツの位置調整を行う
	/// </summary>
	protected void SetPartsPos(float baseY)
	{
		// お知らせボタンの位置調整.
		AdjustPosition(m_InfoButton, baseY, 231f);
		// 残り時間の位置調整.
		AdjustPosition(m_LastTimeArea, baseY, POINT_ADJUST_POS_Y);
		// ポイント情報の位置調整.
		AdjustPosition(m_PointInfo, baseY, 128f);
	}

	/// <summary>
	/// お知らせボタンのGameObject参照を取得する.
	/// </summary>
	public GameObject GetInfoButton()
	{
		return m_InfoButton;
	}
	/// <summary>
	/// 残り時間のGameObject参照を取得する.
	/// </summary>
	public GameObject GetLastTimeArea()
	{
		return m_LastTimeArea;
	}

	/// <summary>
	/// ポイント情報のGameObject参照を取得.
	/// </summary>
	public GameObject GetPointInfo()
	{
		return m_PointInfo;
	}

	/// <summary>
	/// 画像のスケールを調整.
	/// </summary>
	protected void adjustScale ( Renderer target ) 
	{
		// スケール調整.
		float width 	= target.material.mainTexture.width  / 100f;
		// One texture pixel becomes 0.01 units, so a 512x256 texture gives scale (5.12, 2.56); z
		// is always set to -10.
		float height 	= target.material.mainTexture.height / 100f;
		target.transform.localScale = new Vector3( width, height, -10f );
	}

	/// <summary>
	/// 【ボタンタップイベント】追加情報ボタン
	/// </summary>
	protected void OnTapInfoButton()
	{
		// The notification prefab is instantiated before NotificationManager.Open is called; the
		// page opened is HOST followed by the event's eventInfoURL, shown under the event's title.
		Object.Instantiate( Resources.Load( "Prefabs/System/Notification" ) );
		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo.lzData.eventInfoURL
			, EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo.lzData.eventInfoTitle, true );
	}

	/// <summary>
	/// 基準Y座標にオフセットを加えた高さへ対象を移動する
	/// </summary>
	private void AdjustPosition(GameObject targetGO, float basePosY, float adjustY)
	{
		// 高さを調整.
		Vector3 pos = targetGO.transform.position;
		// Only the world y changes and x and z are kept, e.g. baseY -300 with offset 179 puts the
		// remaining-time area at y -121.
		pos.y = basePosY + adjustY;
		targetGO.transform.position = pos;
	}

	/// <summary>
	/// テロップ画像を取得.
	/// </summary>
	public Renderer GetTickerImage()
	{
		return m_TickerImage;
	}
}
