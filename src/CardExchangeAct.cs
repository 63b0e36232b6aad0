/*
 * Plays a card-reveal animation on this object's model. StartAct stores the result card and end
 * callback, then Setup finds the named child parts, loads floor, wall and circle textures in the
 * card's attribute color, applies the card images, disables the GameManager UI camera, stops all
 * animations, spawns an event camera and a GachaEventUI, and starts the BGM. Update waits in
 * TOUCH_WAIT until the master fader stops, then calls Open, which plays the animations and starts
 * a timer that moves the state to SKIP_OK. Only in SKIP_OK does a button press close the act and
 * invoke the end callback. OnDestroy removes the spawned objects and turns the UI camera back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardExchangeAct : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of the iTween timer started in Open; when it finishes, the state becomes
	/// SKIP_OK and a press can end the act.
	/// </summary>
	private const float SKIP_DELAY_TIME = 1.0f;
	/// <summary>
	/// Assigned to both rarity_delay_time and window_delay_time of the spawned GachaEventUI in
	/// Setup.
	/// </summary>
	private const float GACHA_UI_DELAY_TIME = 7.0f;		// ガチャ演出は7秒後にUI演出を開始する仕様

	// パーツ名
	private const string TOBIRA = "gacha_tobira";
	/// <summary>
	/// Single parts looked up under this transform in SearchObjects; a missing part leaves its
	/// field null.
	/// </summary>
	private const string CARD = "polySurface6";
	private const string CARD_LEGEND = "LegendImage";
	private const string CARD_SILHOETTE = "chara1";
	/// <summary>
	/// Each name is searched separately and missing ones are skipped, so the matching lists can end
	/// up shorter than these arrays.
	/// </summary>
	private static readonly string[] COL_TEMPLE_FLOOR = { "dai1", "dainaka", "daiue" };
	private static readonly string[] COL_TEMPLE_WALL = { "main" };
	private static readonly string[] COL_TEMPLE_CIRCLE = { "mahoujin", "moji_in", "moji1", "line", "pPlane1" };
	/// <summary>
	/// The second name here is the same child that SearchObjects excludes from m_colBoard, so it
	/// gets the board texture on its main material instead of materials[1].
	/// </summary>
	private static readonly string[] COL_BOARD_MAIN_TEX = { "sekiban1:polySurface9", "sekiban:polySurface74" };

	// 属性ごとの色
	private const string RED_COLOR = "_red";
	private const string BLUE_COLOR = "_blue";
	private const string YELLOW_COLOR = "_yellow";

	// リソースパス
	private const string TEMPLE_TEX = "Textures/Gacha/gacha_tex/";
	private const string TEMPLE_FLOOR_TEX = "gachajimencol";
	private const string TEMPLE_WALL_TEX = "gachakabecol";
	private const string TEMPLE_CIRCLE_TEX = "mahoujin_add";
	private const string EVENT_CAMERA_PREFAB = "Prefabs/Camera/EventCamera2D";
	private const string GACHA_EVENT_UI_PREFAB = "Prefabs/Gacha/GachaEventUI";
	private const string BOARD_TEX_SILVER = "Textures/Gacha/sekiban/sekibanFIX_silver";
	private const string BOARD_TEX_GOLD = "Textures/Gacha/sekiban/sekiban_gold";
	private const string BOARD_TEX_GREEN = "Textures/Gacha/sekiban/sekiban_green";
	private const string SILVERRING = "Prefabs/Gacha/silver";
	private const string GOLDRING = "Prefabs/Gacha/gold";

	/// <summary>
	/// The state only moves forward: TOUCH_WAIT to EXEC in Update, EXEC to SKIP_OK when the Open
	/// timer completes, SKIP_OK to CLOSE on a button press.
	/// </summary>
	public enum STATE
	{
		TOUCH_WAIT = 0,
		EXEC = 1,
		SKIP_OK = 2,
		CLOSE = 3,
	}

	// ********************************************************************

	private GameObject					m_charaCard				= null;
	/// <summary>
	/// May stay null; Setup checks it before assigning the card texture, which it does not do for
	/// the card or silhouette.
	/// </summary>
	private GameObject					m_charaCardLegend		= null;
	private GameObject					m_charaSilhouette		= null;
	private GameObject					m_camera				= null;
	private GameObject					m_ui					= null;
	/// <summary>
	/// Created by SetBoardTexture only for SILVER or GOLD and parented to this object; destroyed
	/// explicitly in OnDestroy.
	/// </summary>
	private GameObject					m_silverRing			= null;
	private GameObject					m_goldRing				= null;
	private Transform					m_tobiraTransform		= null;							// ガチャ用の扉
	/// <summary>
	/// These lists are only appended to by SearchObjects and never cleared, so each call of
	/// StartAct adds the found parts again.
	/// </summary>
	private List<GameObject>			m_colTempleFloor		= new List<GameObject>();		// 床
	private List<GameObject>			m_colTempleWall			= new List<GameObject>();		// 壁
	private List<GameObject>			m_colTempleCircle		= new List<GameObject>();		// 魔法陣
	private List<GameObject>			m_colBoardMainTex		= new List<GameObject>();		// 盤（メイン
	/// <summary>
	/// Every child of the board parent except the main-texture child; SetBoardTexture writes to
	/// their second material, so each needs at least two.
	/// </summary>
	private List<GameObject>			m_colBoard				= new List<GameObject>();		// 盤
	private UserCardData				m_resultCardData		= null;
	/// <summary>
	/// Update acts on TOUCH_WAIT from the first frame, so StartAct must run before the master fader
	/// finishes; Open uses the UI that Setup creates.
	/// </summary>
	private STATE						m_state					= STATE.TOUCH_WAIT;
	private GachaEventUI				m_gachaEventUi;
	private System.Action				m_endAction				= null;

    /// <summary>
    /// Maps the integer from the OnBoardColorChange animation event to a board type: 0 gives
    /// SILVER, 1 gives GOLD.
    /// </summary>
    private static readonly GachaMatrix.BoardType[] BOARD_TABLE =
    {
        GachaMatrix.BoardType.SILVER,   //!< とりあえずのダミー
        GachaMatrix.BoardType.GOLD
    };
	
	// ********************************************************************
	// public

    // 演出開始
    public void StartAct(UserCardData resultCardData, Texture2D middleTex, Texture2D bigTex, System.Action onEndAction)
    {
        // Stored before Setup, since Setup reads the attribute from it to choose the temple
        // colors.
        m_resultCardData = resultCardData;
        m_endAction = onEndAction;
        // Setup also starts the BGM and disables the UI camera, so the act is live once this
        // returns.
        Setup(middleTex, bigTex);
    }

	// ********************************************************************
	// private

	// ガチャ用の扉のサイズ補正
	private void ResizeTobira()
	{
		// Multiplies the current scale rather than setting it, so each call compounds, e.g. 1.0
		// becomes 1.2 and a second call 1.44.
		m_tobiraTransform.localScale = m_tobiraTransform.localScale * 1.2f;
	}

	// 演出前に渡しされたカードのレアリティを返す
	private Consts.RARITY GetCardRarity()
	{
		// NONE is returned when no card data has been set; otherwise the stored integer is cast
		// straight to the enum.
		Consts.RARITY result = Consts.RARITY.NONE;
		
		if( m_resultCardData != null ) {
			result = (Consts.RARITY)m_resultCardData.rarity;
		}
		
		return result;
	}

	// 演出前に渡されたカードの属性を返す
	private int GetCardAttr()
	{
		// Default 0 falls into the red branch of Setup.
		int attr_no = 0;	// デフォルト最初の属性
		
		if( m_resultCardData != null ) {
			attr_no = m_resultCardData.attr;
		}
		
		return attr_no;
	}

	// 演出前に渡されたカードの名前を返す
	private string GetCardName()
	{
		// Without card data the UI window is opened with an empty name.
		string name = string.Empty;
		
		if( m_resultCardData != null ) {
			name = m_resultCardData.name;
		}
		
		return name;
	}

	// 各パーツのオブジェクト検索をする
	// !! パーツの名前はハードコーディングしているので、モデルのパーツ名が変更になったら修正が必要
	private void SearchObjects()
	{
		// 扉を検索する
		m_tobiraTransform = this.transform.Find(TOBIRA);

		// カード本体を検索する
		Transform obj = Utils.TransformFind(this.transform, CARD);
		// Setup later uses m_charaCard and m_charaSilhouette without a null check whenever
		// middleTex is non-null.
		if( ( obj != null ) ) {
			m_charaCard = obj.gameObject;
		}
		
		// レジェンド用のカードを検索する
		obj = Utils.TransformFind(this.transform, CARD_LEGEND);
		if( ( obj != null ) ) {
			m_charaCardLegend = obj.gameObject;
		}
		
		// カード本体の半影を検索する
		obj = Utils.TransformFind(this.transform, CARD_SILHOETTE);
		if( ( obj != null ) ) {
			m_charaSilhouette = obj.gameObject;
		}
		
		// 床を検索する
		for( int i = 0; i < COL_TEMPLE_FLOOR.Length; ++i ) {
			obj = Utils.TransformFind(this.transform, COL_TEMPLE_FLOOR[i]);
			if( ( obj != null ) ) {
				m_colTempleFloor.Add(obj.gameObject);
			}
		}
		
		// 壁を検索する
		for( int i = 0; i < COL_TEMPLE_WALL.Length; ++i ) {
			obj = Utils.TransformFind(this.transform, COL_TEMPLE_WALL[i]);
			if( ( obj != null ) ) {
				m_colTempleWall.Add(obj.gameObject);
			}
		}
		
		// 魔法陣を検索する
		for( int i = 0; i < COL_TEMPLE_CIRCLE.Length; ++i ) {
			obj = Utils.TransformFind(this.transform, COL_TEMPLE_CIRCLE[i]);
			if( ( obj != null ) ) {
				m_colTempleCircle.Add(obj.gameObject);
			}
		}
		
		// 盤を検索する
		for( int i = 0; i < COL_BOARD_MAIN_TEX.Length; ++i ) {
			obj = Utils.TransformFind(this.transform, COL_BOARD_MAIN_TEX[i]);
			if( obj != null ) {
				m_colBoardMainTex.Add(obj.gameObject);
			}
		}
		
		// All children of this parent except baseName go into m_colBoard; baseName is handled
		// through m_colBoardMainTex instead.
		string parentName = "sekiban:sekiban";
		string baseName = "sekiban:polySurface74";
		obj = Utils.TransformFind(this.transform, parentName);
		if(obj != null)
		{
			for(int i=0;i<obj.childCount;i++)
			{
				Transform tmpObj = obj.GetChild(i);
				// Skipping here keeps baseName from getting the board texture twice through two
				// different material slots.
				if(tmpObj.name == baseName) continue;
				
				m_colBoard.Add(tmpObj.gameObject);
			}
		}
	}

	// Textureの設定
	private void Setup(Texture2D middleTex, Texture2D bigTex)
	{
		// 各パーツのオブジェクトを検索
		SearchObjects();
		
		// 床、壁、魔法陣のTexture設定
		int attr = GetCardAttr();
		// Attribute 0 picks red, 1 picks blue, and any other value, including negatives and 2 or
		// more, picks yellow.
		string colorStrFloor = string.Empty;
		string colorStrCircle = string.Empty;
		if( attr == 0 ) {		// 赤
			colorStrFloor = RED_COLOR;
			colorStrCircle = RED_COLOR;
		} else if ( attr == 1 ) {		// 青
			colorStrFloor = BLUE_COLOR;
			colorStrCircle = BLUE_COLOR;
		} else {		// 黄色
			colorStrFloor = YELLOW_COLOR;
			colorStrCircle = "_kiiro";	// 何故か黄色だけ表記が異なる
		}
		
		// Resources.Load returns null for a missing asset, which leaves the matching renderers
		// with no texture.
		Texture2D TempleFloorTex = ( Texture2D )Resources.Load( TEMPLE_TEX + TEMPLE_FLOOR_TEX + colorStrFloor );
		Texture2D TempleWallTex = ( Texture2D )Resources.Load( TEMPLE_TEX + TEMPLE_WALL_TEX + colorStrFloor );
		Texture2D TempleCircleTex = ( Texture2D )Resources.Load( TEMPLE_TEX + TEMPLE_CIRCLE_TEX + colorStrCircle );
		
		// 床
		for( int i = 0; i < m_colTempleFloor.Count; ++i ) {
			m_colTempleFloor[i].GetComponent<Renderer>().material.mainTexture = TempleFloorTex;
		}
		// 壁
		for( int i = 0; i < m_colTempleWall.Count; ++i ) {
			// Wall renderers need at least two materials: slot 0 reuses the floor texture and slot
			// 1 takes the wall texture.
			m_colTempleWall[i].GetComponent<Renderer>().materials[0].mainTexture = TempleFloorTex;
			m_colTempleWall[i].GetComponent<Renderer>().materials[1].mainTexture = TempleWallTex;
		}
		// 魔法陣
		for( int i = 0; i < m_colTempleCircle.Count; ++i ) {
			m_colTempleCircle[i].GetComponent<Renderer>().material.mainTexture = TempleCircleTex;
		}

		// 上から降ってくる盤を初期化
		SetBoardTexture( GachaMatrix.BoardType.GREEN );

		// カード本体
		Texture2D charaTexture = middleTex;
		Texture2D charaTextureBig = bigTex;
		// Only middleTex is tested; bigTex goes to the silhouette under the same condition.
		if( charaTexture != null ) {
			m_charaCard.GetComponent<Renderer>().material.mainTexture = charaTexture;
			// wrapMode belongs to the Texture2D itself, so clamping here changes the texture
			// object the caller passed in.
			m_charaCard.GetComponent<Renderer>().material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			m_charaSilhouette.GetComponent<Renderer>().material.mainTexture = charaTextureBig;
			m_charaSilhouette.GetComponent<Renderer>().material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			
			if (m_charaCardLegend != null)
			{
				m_charaCardLegend.GetComponent<Renderer>().material.mainTexture = charaTexture;
			}
		}

		// ガチャを開始するまでの間はメインカメラのUIを無効化
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		// Turned back on in OnDestroy, after the act ends.
		gameManager.UICamera.enabled = false;
		
		// アニメーションを停止させる
		Utils.AnimationPlayAll( this.gameObject, false );
		
		// Prefabから演出用カメラを生成 ( ガチャ用のイベントカメラはGachaScene、ExchangeSceneに存在していないので生成する )
		GameObject camera_prefab = ( GameObject )Resources.Load( EVENT_CAMERA_PREFAB );
		// Instantiated without a parent, so it is not removed along with this object's hierarchy;
		// OnDestroy handles it.
		m_camera = ( GameObject )Instantiate( camera_prefab );
		
		// Prefabから演出用UIを生成
		GameObject ui_prefab = ( GameObject )Resources.Load( GACHA_EVENT_UI_PREFAB );
		m_ui = ( GameObject )Instantiate( ui_prefab );
		// Parented to this object's parent, making the UI a sibling at the same local origin.
		m_ui.transform.parent = this.transform.parent;
		m_ui.transform.localPosition = Vector3.zero;
		
		m_gachaEventUi = m_ui.GetComponent<GachaEventUI>();
		m_gachaEventUi.rarity_delay_time = GACHA_UI_DELAY_TIME;
		m_gachaEventUi.window_delay_time = GACHA_UI_DELAY_TIME;
		
		// ガチャ用BGM再生
		EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Gacha);
		
		// Android用画面のサイズオーバー対策
		if( Utils.getAndroidScreenType() == Utils.AndroidScreenType.WIDE ) {
			// Needs the tobira part to have been found by SearchObjects, since ResizeTobira uses
			// it without a check.
			ResizeTobira();
		}
	}

	// イベントで扉演出の再生
	private void Open()
	{
		// アニメーションを再生する
		Utils.AnimationPlayAll( this.gameObject, true );
		
		// The tween only serves as a timer: after SKIP_DELAY_TIME seconds iTween sends
		// OnSkipDelayComplete to this object, which makes skipping possible.
		iTween.ValueTo(this.gameObject,iTween.Hash( "from" , 0 , "to" , 1 , "time" , SKIP_DELAY_TIME , "onupdate" , "dummy" , "oncomplete" , "OnSkipDelayComplete" ));
		
		string cardName = GetCardName();
		// The window and rarity are opened at once; their display is delayed by the values set in
		// Setup.
		m_gachaEventUi.OpenWindow( cardName );
		m_gachaEventUi.OpenRarity( GetCardRarity() );
		m_gachaEventUi.CloseTouch();
	}

	// 煌きを描画する盤のTextureセット
	private void SetBoardTexture(GachaMatrix.BoardType type)
	{
		Texture2D boardTex;
		
		// Any type other than SILVER or GOLD, such as GREEN from Setup, falls to the last branch
		// with no ring or sound.
		if( type == GachaMatrix.BoardType.SILVER ) {
			
			// 銀
			boardTex = ( Texture2D )Resources.Load(BOARD_TEX_SILVER);
			m_silverRing = (GameObject)Instantiate(Resources.Load(SILVERRING));
			m_silverRing.transform.parent = base.gameObject.transform;
			m_silverRing.transform.localPosition = Vector3.zero;
			
			// Silver and gold play the same effect at pitch 1.1 and 1.2.
			EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.GachaCircle,1.1f);
		} else if(type == GachaMatrix.BoardType.GOLD) {
			
			// 金
			boardTex = ( Texture2D )Resources.Load(BOARD_TEX_GOLD);
			m_goldRing = (GameObject)Instantiate(Resources.Load(GOLDRING));
			m_goldRing.transform.parent = base.gameObject.transform;
			m_goldRing.transform.localPosition = Vector3.zero;
			
			EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.GachaCircle,1.2f);
		} else {
			
			// 飾り
			boardTex = ( Texture2D )Resources.Load(BOARD_TEX_GREEN);
		}
		
		// Both board lists receive the same texture, so every board part switches together.
		for( int i = 0; i < m_colBoardMainTex.Count; ++i ) {
			m_colBoardMainTex[i].GetComponent<Renderer>().material.mainTexture = boardTex;
		}
		
		for( int i = 0; i < m_colBoard.Count; ++i ) {
			m_colBoard[i].GetComponent<Renderer>().materials[1].mainTexture = boardTex;
		}
	}
	
	private void OnSkipDelayComplete()
	{
		// From here a button press can end the act.
		m_state = STATE.SKIP_OK;
	}
	
	private void OnDestroy()
	{
		// Stops all sound effects, including the one from SetBoardTexture.
		SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
		sound.StopAllSE();
		
		// サンプル用に生成した物を削除
		Object.Destroy(m_silverRing);
		// Rings exist only if an animation event chose SILVER or GOLD.
		Object.Destroy(m_goldRing);

		//! Camera以外は親オブジェクトに紐づいているのでDestroyされるが、Cameraだけは呼ばれない事があるので明示的に殺す
		Object.Destroy(m_camera);
		Object.Destroy(m_ui);

		// メインカメラのUIを再表示する
		if(EL_Singleton<GameManager>.GetInstance().UICamera != null)
		{
			// The UI camera is checked first because it may already be gone while objects are
			// destroyed.
			EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;
		}
	}
	
	void Update()
	{
		// Only TOUCH_WAIT does work; the other states just wait for callbacks.
		switch( m_state ) {
			// タッチ待ち
			case STATE.TOUCH_WAIT:
				// The act waits for the master fade to finish so the animation is not played under
				// it.
				if( EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER) == false ) {
					m_state = STATE.EXEC;
					Open();
				}
				break;
			
			// 特に何もしない
			case STATE.EXEC:
				break;
			
			// タッチで演出スキップ可能
			case STATE.SKIP_OK:
				break;
			
			// 閉じる
			case STATE.CLOSE:
				break;
		}
	}
	
	// ********************************************************************
	// コールバック系

	private void OnPressedButton(EX2D_Button button)
	{
		// Presses are ignored except in SKIP_OK; setting CLOSE first keeps a repeated press from
		// running the end callback twice.
		switch( m_state ) {
			case STATE.SKIP_OK:
				{
					m_state = STATE.CLOSE;
					
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1);
					GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
					// Restores the BGM that Setup replaced with the gacha track.
					gameManager.PlayLastAreaBgm();

					if (m_endAction != null)
						m_endAction();
				}
				break;
		}
	}
	
	// アニメーションイベント：ガチャ盤の色替え
	public void OnBoardColorChange(int no)
	{
		// Out-of-range values are ignored, e.g. no = 1 gives GOLD while no = 2 does nothing.
		if(no >= 0 && no < BOARD_TABLE.Length)
		{
            SetBoardTexture( BOARD_TABLE[no] );
		}
	}
}
