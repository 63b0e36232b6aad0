/*
 * Runs the battle button for a supporter-skill quest event. Initialized reads the current event
 * info, event data and quest supporters, loads the card slot positions, and sets up a fill gauge
 * with a bobbing marker. SetGauge animates the gauge toward a rate; reaching 1 starts
 * _ActiveEffect, which swaps the button image and holds IsReady true during its wait. CreateObject
 * must run after initialization, because it uses the supporter list, the position table and the
 * event data. It spawns one card per supporter plus the camera, select effect, magic circle and
 * result dialog, all under one root that DestroyRootObject and OnDestroy remove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 誰のお願い依存の基本となる機能を提供するクラス
/// </summary>
public class ButtonStartingCPC : ButtonStartingDie
{
	// ゲージオプションが左右するときの間隔
	private const float GAUGE_OPITON_UPDOWN_TIME = 2f;

	// ゲージオプションが左右するときの距離
	private const float GAUGE_OPITON_UPDOWN_LENGTH = 3f;


	// ゲージのスプライト
	protected exSpriteBorder m_gaugeSprite;

	// ゲージオプションのオブジェクト
	private Transform m_gaugeOption;

	/// <summary>
	/// Full width of the gauge sprite, read once at initialization. SetGauge divides the current
	/// width by it to get a rate, and OnUpdateGauge multiplies a rate by it to get a width.
	/// </summary>
	private float m_gaugeWidth;


	/// <summary>
	/// Name of the child under the gauge renderer that holds the marker sprite.
	/// </summary>
	protected static readonly string BUNDLE_GAUGE_OPTION_NAME = "GaugeOption";



	// イベントデータ
	private EventData_CPC m_data;

	// クエストイベント情報
	private QuestStepEventInfo m_eventInfo;

	// 呼び出しの親となるオブジェクトのルート
	private Transform m_rootObj;

	// 誰づすのポジションデータ
	private Vector3[] m_initPosTbl;

	// カードの最大数
	private int m_cardMax;

	// サポーターデータリスト
	private List<SupporterData> m_supporterDataList;

	// CPCカードリスト
	private List<CPCCard> m_cardList;

	// スキル選択の時のカメラ
	private CPCCamera m_camera;

	// スキル選択時のエフェクト
	private CPCCardSelectEffect m_selectEffect;

	// スキル使用時のエフェクト
	private CPCMagicCircleEffect m_magicCircleEffect;

	// スキル結果表示の装飾オブジェクト
	private CPCOnDialogObj m_onDialogObj;


	// ゲージオプションが右向きかどうかのフラグ
	private bool m_isRight;

	// ボタンを有効にするためのエフェクトが起動しているかどうかのフラグ
	private bool m_isActiveEffect;

	// スキルが発動準備が出来たかどうかのフラグ
	private bool m_isReady;


	/// <summary>
	/// 位置オブジェクト名のプレフィックス
	/// </summary>
	protected static readonly string POS_OBJECT_PREFIX = "Card3_";


	/// <summary>
	/// ポジションを得る
	/// </summary>
	/// <returns>位置</returns>
	/// <param name="no">並び順</param>
	public Vector3 GetPos( int no )
	{
		// Returns zero when no position table was loaded. Otherwise it indexes the table directly,
		// so no must lie between 0 and GetPosTblLength() - 1.
		return m_initPosTbl == null ? Vector3.zero : m_initPosTbl[no];
	}

	public int GetPosTblLength()
	{
		// Reports 0 when the position asset could not be instantiated.
		return m_initPosTbl == null ? 0 : m_initPosTbl.Length;
	}

	/// <summary>
	/// カードリスト
	/// </summary>
	public List<CPCCard> CardList
	{
		get { return m_cardList; }
	}

	/// <summary>
	/// 現在のカード
	/// </summary>
	public CPCCard CurrentCard
	{
		get
		{
			// The event's currentUiType is used as an index into the card list. Any value outside
			// the list gives null, and an entry can itself be null where CreateObject failed to
			// create that card.
			if( m_eventInfo != null &&
			    (0 <= m_eventInfo.currentUiType && m_eventInfo.currentUiType < m_cardList.Count) )
			{
				return m_cardList[m_eventInfo.currentUiType];
			}
			return null;
		}
	}

	/// <summary>
	/// スキル選択の時のカメラ
	/// </summary>
	public CPCCamera SkillCamera
	{
		get { return m_camera; }
	}

	/// <summary>
	/// スキル選択の時のエフェクト
	/// </summary>
	public CPCCardSelectEffect SelectEffect
	{
		get { return m_selectEffect; }
	}

	/// <summary>
	/// スキル使用時のエフェクト
	/// </summary>
	public CPCMagicCircleEffect MagicCircleEffect
	{
		get { return m_magicCircleEffect; }
	}

	/// <summary>
	/// スキル結果表示の装飾オブジェクト
	/// </summary>
	public CPCOnDialogObj OnDialogObj
	{
		get { return m_onDialogObj; }
	}

	/// <summary>
	/// スキルが発動準備が出来たかどうか
	/// </summary>
	public bool IsReady
	{
		get { return m_isReady; }
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void Initialized()
	{
		// Each missing piece (event info, CPC event data, quest data) returns before
		// base.Initialized and the gauge setup. m_gaugeSprite then stays null, so SetGauge does
		// nothing.
		m_eventInfo = EL_Singleton<GameManager>.I.GetCurrentQuestEventInfo();
		if( m_eventInfo == null )
		{
			return;
		}
		m_data = m_eventInfo.GetEventData<EventData_CPC>();
		if( m_data == null )
		{
			return;
		}
		QuestData d = EL_Singleton<GameManager>.I.GetCurrentQuestData();
		if( d == null )
		{
			return;
		}

		m_supporterDataList = d.supporterList;
		// One card per supporter; CreateObject loops exactly this many times and reads the
		// position table at the same indices.
		m_cardMax = m_supporterDataList.Count;

		// 位置情報テーブルを取得
		GetInitPosTable();

		base.Initialized();

		// The gauge and marker are only set up when the base class has provided a gauge renderer.
		if( m_gaugeRenderer != null )
		{
			m_gaugeSprite = m_gaugeRenderer.gameObject.GetComponent<exSpriteBorder>();
			// Stores the full width before collapsing it to 0. The gauge starts empty, and width /
			// m_gaugeWidth gives the current rate.
			m_gaugeWidth = m_gaugeSprite.width;
			m_gaugeSprite.width = 0f;

			m_gaugeOption = m_gaugeRenderer.transform.FindChild( BUNDLE_GAUGE_OPTION_NAME );
			var opt = m_gaugeOption.GetComponentInChildren< exSprite >();
			Transform optionSpriteTrans = opt.transform;
			// The marker's resting position is captured once, and every tween update offsets from
			// it rather than from the moving position.
			Vector3 defaultPos = optionSpriteTrans.localPosition;

			// Ping-pongs a 0 to 1 value over 2 seconds each way, so the marker sprite bobs between
			// its rest y and 3 units above it for as long as the object lives.
			iTween.ValueTo( opt.gameObject,
			                iTween.Hash(
				"from", 0f,
				"to", 1f,
				"time", GAUGE_OPITON_UPDOWN_TIME,
				"easetype", iTween.EaseType.easeInOutQuad,
				"looptype", iTween.LoopType.pingPong,
				"onupdate", new System.Action<float>( ( float value ) => 
				{
					Vector3 pos = defaultPos;
					pos.y += value * GAUGE_OPITON_UPDOWN_LENGTH;
					optionSpriteTrans.localPosition = pos;
				} )
			) );

			// Starts with the off image, which also leaves the gauge marker visible.
			SetButtonImage( false );
		}
	}

	/// <summary>
	/// 位置情報を得る
	/// </summary>
	private void GetInitPosTable()
	{
		// The position asset is instantiated only to read its children and is destroyed at the
		// end. If it fails to load, m_initPosTbl stays null.
		GameObject obj = EL_Singleton<BattleBundleManager>.I.SearchAndInstantiateFromResourceHolder(
			ButtonStartingBase.RESOURCE_BATTLE_RESOURCE_PREFIX + m_data.cardPositionAssetName );
		if( obj != null )
		{
			Transform tr = obj.transform;
			List<Transform> trList = new List<Transform>( m_cardMax );
			for( int i = 0; i < tr.childCount; i++ )
			{
				Transform trCh = tr.GetChild( i );
				// Contains, not StartsWith, so any child whose name includes the prefix anywhere
				// is taken.
				if( trCh.name.Contains( POS_OBJECT_PREFIX ) )
				{
					trList.Add( trCh );
				}
			}

			// Slots are ordered by name string, not by number. For example Card3_2, Card3_1 and
			// Card3_10 sort to Card3_1, Card3_10, Card3_2, so table index 1 would be Card3_10.
			trList.Sort( ( left, right ) => { return left.name.CompareTo( right.name ); } );
			
			int len = trList.Count;

			m_initPosTbl = new Vector3[ len ];
			for( int i = 0; i < len; i++ )
			{
				m_initPosTbl[ i ] = trList[ i ].localPosition;
			}

			GameObject.Destroy( obj );
		}
	}

	/// <summary>
	/// アセット生成
	/// バトルバンドルの場合は、spt_で始まるプレビックスをつけて挿入
	/// </summary>
	/// <returns>生成オブジェクト</returns>
	/// <param name="assetName">アセット名</param>
	/// <param name="prefix">アセットのプレフィックス</param>
	/// <param name="isSupporterResourceManager">サポータリソース取得かどうかのフラグ</param>
	private GameObject CreateAsset( string assetName, bool isSupporterResourceManager = false, 
	                               string prefix = RESOURCE_BATTLE_RESOURCE_PREFIX )
	{
		// Supporter assets come from the supporter resource holder and are instantiated directly;
		// all other assets go through the battle bundle manager with the given prefix.
		// CreateObject sets m_rootObj before its first call.
		GameObject ret = null;

		// サポータ用の取得か
		if( isSupporterResourceManager == true )
		{
			ResourceHolder rh = EL_Singleton<SupporterResourceManager>.I.GetBattleActionResHolder( assetName );
			if( rh != null && rh.Resource != null )
			{
				ret = Instantiate( rh.Resource ) as GameObject;
			}
		}
		else
		{
			ret = EL_Singleton<BattleBundleManager>.I.SearchAndInstantiateFromResourceHolder( prefix + assetName );
		}
		
		if( ret == null )
		{
			return null;
		}
		// worldPositionStays false keeps the prefab's local transform relative to the shared root.
		ret.transform.SetParent( m_rootObj, false );

		// Every created asset gets its own audio control component, and its volume is adjusted
		// right away.
		VoteResultEffAudioCtrl ac = ret.AddComponent< VoteResultEffAudioCtrl >();
		if( ac != null )
		{
			ac.AdjustVolume();
		}
		return ret;
	}

	/// <summary>
	/// アイコン画像変更
	/// </summary>
	protected override void SelectActiveEveIcon()
	{
		// Replaces the icon texture with the event data's icon image, and silently does nothing
		// when the data, icon object, renderer or material is missing.
		if( m_data == null )
		{
			return;
		}
		// アイコンオブジェクトを取得
		GameObject obj = base.gameObject.FindChildWithAll( ButtonStartingBase.BUNDLE_ICON_NAME, true );
		if( obj == null )
		{
			return;
		}
		MeshRenderer renderer = obj.GetComponentInChildren< MeshRenderer >();
		if( renderer == null || renderer.material == null )
		{
			return;
		}

		Texture2D tex = EL_Singleton<BattleBundleManager>.I.GetOtherTexture( m_data.iconImgName );
		Utils.SetRendererMainTexture( renderer,
		                             tex,
		                             true );
	}
	
	/// <summary>
	/// Empty override, so requests through this method leave this button unchanged.
	/// </summary>
	public override void ActiveStartingButton( bool isActive )
	{
	}

	/// <summary>
	/// ゲージを変更する
	/// </summary>
	/// <param name="rate">変化値</param>
	public void SetGauge( float rate )
	{
		if( m_gaugeRenderer == null || m_gaugeSprite == null )
		{
			return;
		}

		// Worked example: a width of 60 with a full width of 120 gives prevRate 0.5. A new rate of
		// 0.8 sets m_isRight, and a new rate of 0.3 mirrors the marker.
		float prevRate = (float)m_gaugeSprite.width / m_gaugeWidth;
		float currentRate = rate;
		// 1か0連打したときにオプションの向きが
		//1→0→1と動き続けてるのを防ぐため
		//前回に否定する
		m_isRight = (currentRate >= prevRate);

		if( m_gaugeOption != null )
		{
			m_gaugeOption.localScale = new Vector3( m_isRight == false ? -1 : 1, 1, 1 );
		}

		// The button counts as active only when the rate reaches 1.
		m_isActive = (rate >= 1f); // 暫定

		// ゲージが満タンでないなら止める
		if( m_isActive == false )
		{
			// Below full, the effects and flash stop and the off image returns. StopEffect also
			// clears m_isActiveEffect, so a later full gauge can replay the activation.
			StopEffect();
			StopFlash();
			SetButtonImage( m_isActive );
		}

		// 前後のゲージが同一な場合はアニメーションを行わない
		if( prevRate == currentRate )
		{
			// ゲージ計算
			OnUpdateGauge( currentRate );
			// With no change the gauge is applied at once but OnCompleteGauge still runs. A
			// repeated full rate therefore reaches _ActiveEffect again, where the m_isActiveEffect
			// guard stops a replay.
			OnCompleteGauge();
			return;
		}

		// アニメーションシーケンスを中止
		iTween.StopByName( base.gameObject, "Gauge" );

		// Worked example: from 0.25 to 0.75 with a full width of 200, the sprite grows from 50 to
		// 150 over 0.5 seconds. Naming the tween lets the StopByName above cancel an unfinished
		// one before this starts.
		iTween.ValueTo( base.gameObject,
		                iTween.Hash(
			"name", "Gauge",
			"from", prevRate,
			"to", currentRate,
			"time", 0.5f,
			"onupdate", new System.Action<float >( OnUpdateGauge ),
			"oncomplete", new System.Action( OnCompleteGauge ),
			"absoluteapply", true,
			"absolutecomplete", true
		) );
	}

	/// <summary>
	/// ゲージ変更時
	/// </summary>
	/// <param name="value">値</param>
	private void OnUpdateGauge( float value )
	{
		// The marker rides the gauge's leading edge: its x equals the filled width, and its facing
		// is reapplied each frame.
		float len = m_gaugeWidth * value;
		if( m_gaugeOption != null )
		{
			m_gaugeOption.localPosition = new Vector3( len, 0, 0 );
			m_gaugeOption.localScale = new Vector3( m_isRight == false ? -1 : 1, 1, 1 );
		}
		if( m_gaugeSprite != null )
		{
			m_gaugeSprite.width = len;
		}
	}

	/// <summary>
	/// ゲージの変更が終わった際
	/// </summary>
	private void OnCompleteGauge()
	{
		// Completion always restores the marker's unmirrored scale. The activation effect starts
		// only when the last SetGauge reached full.
		if( m_isActive == true )
		{
			StartCoroutine( _ActiveEffect( 0f ) );
		}

		if( m_gaugeOption != null )
		{
			m_gaugeOption.localScale = new Vector3( 1, 1, 1 );
		}
	}

	/// <summary>
	/// ボタン画像を設定
	/// </summary>
	/// <param name="isActive">有効ならtrue</param>
	private void SetButtonImage( bool isActive )
	{
		// Reads m_data without a null check; every call path only reaches here after Initialized
		// has set m_data and the gauge sprite.
		MeshRenderer mr = m_buttonStartingSprite.renderer as MeshRenderer;
		if( mr == null || mr.material == null )
		{
			return;
		}

		string imgName = isActive == false ? m_data.buttonOffImgName : m_data.buttonOnImgName;

		mr.material.mainTexture = EL_Singleton<BattleBundleManager>.I.GetOtherTexture( imgName );
		mr.material.SetColor( "_MulColor", ButtonStartingBase.COLOR_BUTTON_ACTIVE );
		
		if( m_gaugeOption != null )
		{
			// The gauge marker is hidden while the button shows its on image.
			m_gaugeOption.gameObject.SetActive( !isActive );
		}
	}

	protected override void StopEffect()
	{
		base.StopEffect();
		// Clearing the flag is what lets _ActiveEffect run again after the gauge drops below full.
		m_isActiveEffect = false;
	}

	/// <summary>
	/// 有効化アニメーション
	/// </summary>
	protected override IEnumerator _ActiveEffect( float waitTime )
	{
		// The flag stays set after the coroutine ends, so activation plays only once until
		// StopEffect clears it.
		if( m_isActiveEffect == true )
		{
			yield break;
		}
		
		m_isActiveEffect = true;
		// IsReady is true only during the 0.6 second wait below; the rest of the coroutine runs in
		// one frame and clears it at the end.
		m_isReady = true;

		if( m_buttonStartEffect != null && m_buttonStartEffect.activeInHierarchy == false )
		{
			m_buttonStartEffect.SetActive( true );
		}
		SoundManager sManager = EL_Singleton< SoundManager >.GetInstance();
		if( sManager != null )
		{
			sManager.PlaySE( SoundManager.SE.SpecialSkill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );
		}
		StartFlash( 1f );			
		
		yield return new WaitForSeconds( 0.6f );
		
		// Uses m_isActive as it is now, so a gauge drop during the wait shows the off image.
		SetButtonImage( m_isActive );

		if( m_buttonActiveEffect != null && m_buttonActiveEffect.activeInHierarchy == false )
		{
			m_buttonActiveEffect.SetActive( true );
			if( m_buttonStartEffect != null )
			{
				// Punches the button's scale by 0.18 on x and y and repeats it without end.
				iTween.PunchScale( m_buttonStarting.gameObject,
				                  iTween.Hash(
					"x", 0.18f,
					"y", 0.18f,
					"time", 1.6f, // おおよそのアニメーション時間
					"looptype", iTween.LoopType.loop
				) );
			}
		}

		m_isReady = false;
	}

	/// <summary>
	/// オブジェクト生成
	/// </summary>
	public void CreateObject()
	{
		// The rootObj variable is reused after this line for each created asset; only m_rootObj
		// keeps the shared parent.
		GameObject rootObj = new GameObject( "CPCRoot" );
		m_rootObj = rootObj.transform;

		// カードのGameObject生成
		m_cardList = new List< CPCCard >( m_cardMax );
		for( int i = 0; i < m_cardMax; i++ )
		{
			SupporterData data = m_supporterDataList[ i ];

			rootObj = CreateAsset( data.cardAssetName, true );

			if( rootObj != null )
			{
				CPCCard comp = rootObj.AddComponent< CPCCard >();
				// The card is switched on before Initialize, because GetComponentInChildren skips
				// inactive objects, and is then hidden until it is used.
				comp.IsActive = true;
				// Requires the position table to have at least m_cardMax entries, since slot i is
				// read directly.
				comp.Initialize( m_initPosTbl[ i ], data );
				comp.IsActive = false;
				m_cardList.Add( comp );
			}
			else
			{
				// A null placeholder keeps list indices aligned with supporter order, which
				// CurrentCard relies on.
				m_cardList.Add( null );
			}
		}

		// カメラの生成
		rootObj = CreateAsset( m_data.cameraAssetName );
		if( rootObj != null )
		{
			m_camera = rootObj.AddComponent< CPCCamera >();
			m_camera.Initialize();
			m_camera.IsActive = false;
		}

		// カードセレクトエフェクトの生成
		rootObj = CreateAsset( m_data.selectEffectAssetName );
		if( rootObj != null )
		{
			m_selectEffect = rootObj.AddComponent< CPCCardSelectEffect >();
			m_selectEffect.Initialize();
			m_selectEffect.IsActive = false;
		}

		// 魔法陣生成
		rootObj = CreateAsset( m_data.magicCircleAssetName );
		if( rootObj != null )
		{
			m_magicCircleEffect = rootObj.AddComponent< CPCMagicCircleEffect >();
			m_magicCircleEffect.Initialize();
			m_magicCircleEffect.IsActive = false;
		}

		// スキル結果表示
		rootObj = CreateAsset( m_data.onDialogAssetName, false, RESOURCE_UIP_RESOURCE_PREFIX );
		if( rootObj != null )
		{
			m_onDialogObj = rootObj.AddComponent< CPCOnDialogObj >();
			m_onDialogObj.Initialize();
			m_onDialogObj.IsActive = false;
		}
	}

	/// <summary>
	/// 親にしていたオブジェクトを破棄
	/// </summary>
	public void DestroyRootObject()
	{
		Utils.SafeDestroyGeneric< Transform >( ref m_rootObj );
	}

	/// <summary>
	/// 誰づすのダイアログを開く
	/// </summary>
	protected override void OpenSupporterDialog()
	{
		// When supporter skills are unavailable, a notice dialog opens instead of the skill
		// dialog.
		QuizManager quizMan = EL_Singleton< QuizManager >.GetInstance();
		if( quizMan.IsAvailableSupporterSkill() == false )
		{
			quizMan.OpenSupporterSkillNotAvailableDialog();
			return;
		}
		
		EL_Singleton< QuizManager >.I.OpenSupporterSkillDialog_CPC();
	}

	private void OnDestroy()
	{
		DestroyRootObject();
	}

	/// <summary>
	/// イベント演出カットインを発生
	/// </summary>
	public void PlayEventCutInEffectList()
	{
		// The event's own cut-in is moved under the cut-in camera and its local transform is
		// reset. This needs CreateObject to have created the camera and the asset to have loaded.
		// The common cut-in is left where it was instantiated.
		if( !string.IsNullOrEmpty( m_eventInfo.cutInAssetName ) )
		{
			GameObject asset = PlayCutInEffectWork( ButtonStartingBase.RESOURCE_BATTLE_RESOURCE_PREFIX + m_eventInfo.cutInAssetName );
			Transform tr = asset.transform;
			tr.parent = m_camera.Camera3DUI_2.transform;
			Utils.InitTransform( tr );
		}

		if( !string.IsNullOrEmpty( m_data.cutInCommonAssetName ) )
		{
			PlayCutInEffectWork( ButtonStartingBase.RESOURCE_BATTLE_RESOURCE_PREFIX + m_data.cutInCommonAssetName );
		}
	}

	private GameObject PlayCutInEffectWork( string assetName )
	{
		// Returns null when the asset cannot be found; otherwise returns it, whether or not an
		// Animator was found.
		GameObject asset = EL_Singleton<BattleBundleManager>.I.SearchAndInstantiateFromResourceHolder( assetName );
		if( asset == null )
		{
			return null;
		}
		asset.AddComponent< VoteResultEffAudioCtrl >();
		AnimationBundleController abc = null;
		// Includes inactive children, and only the first Animator found drives the cut-in.
		Animator[] anims = asset.GetComponentsInChildren< Animator >( true );
		if( anims != null && 0 < anims.Length )
		{
			Animator anim = anims[ 0 ];
			abc = anim.gameObject.AddComponent< AnimationBundleController >();
			// When the Animator sits on a child, any audio control already on that child is
			// removed, leaving the one added to the asset root.
			if( anim.gameObject != asset )
			{
				VoteResultEffAudioCtrl vrEffAuc = anim.gameObject.GetComponent< VoteResultEffAudioCtrl >();
				if( vrEffAuc != null )
				{
					Destroy( vrEffAuc );
				}
			}
			
			// Notifications from the cut-in animation are routed to this button's object.
			Utils.AttachNotifyObject( anim.gameObject, base.gameObject, true );
			abc.gameObject.SetActive( true );
			abc.Play( null );
		}
		return asset;
	}
}
