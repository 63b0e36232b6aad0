/*
 * Plays a card's attack special skill as a staged animation and applies its damage, overriding
 * base-class stage methods for four camera styles picked in the constructor. Right and Left mostly
 * defer to the base stages. SSRare zooms the GUI camera, flashes the background and swings the
 * battle camera onto the target before dealing damage in SetupAction. LegendRare replaces the
 * battle view with an instantiated LGND_SS2 zone that has its own camera, and schedules
 * AttackEffectLegend objects that each spawn an effect and then call Attack after a delay. The
 * stages share _counter as the countdown between states, and the zone must exist from
 * UpdateMoveCard until SetupReturnDeck destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialSkill_Attack : SpecialSkill_Base
{
	/// <summary>
	/// Seconds that MoveCardStart loads into _counter for LegendRare; UpdateMoveCard counts it down
	/// and builds the LGND_SS2 zone when it reaches zero.
	/// </summary>
	protected const float LEGEND_ZONE_APPEAR_TIME = 0.4f;
	/// <summary>
	/// Stagger between successive targets in a mass LegendRare attack; PrepareAttackEffectLegend
	/// adds it to each later effect's start delay.
	/// </summary>
	public const float EFFECT_EMISSION_OFFSET_TIME = 0.5f;

	/// <summary>
	/// Chosen in the constructor and read by almost every stage override. Right, Left and SSRare
	/// double as indices 0 to 2 into the three-entry position and rotation arrays, so LegendRare
	/// must be kept away from those lookups.
	/// </summary>
	protected CameraType _cameraType	= CameraType.Right;
    /// <summary>
    /// LGND_SS2 scene used only by LegendRare; it is created in UpdateMoveCard and destroyed in
    /// SetupReturnDeck or OnSoftwareReset.
    /// </summary>
    protected GameObject m_legendSSZone = null;

    /// <summary>
    /// The zone's LGND_SS2_Cam child. SetupMoveLegendSSCameraToTarget looks it up, and the action
    /// and return camera tweens move it later.
    /// </summary>
    protected GameObject m_legendSSCameraObj = null;
    /// <summary>
    /// While this animation is playing, SetupSummon returns early, which holds the sequence in
    /// place.
    /// </summary>
    protected Animation m_legendSSAnim = null;

    /// <summary>
    /// Single target fixed when the legend effects are prepared, so the action camera aims at the
    /// same enemy the effect hits.
    /// </summary>
    protected Enemy m_targetSingle = null;
	/// <summary>
	/// Set once BeginUpdate has spawned the delayed small mahoujin, so the mahoujin is created only
	/// once.
	/// </summary>
	protected bool m_isMahoujinAppeared = false;

	/// <summary>
	/// Cleared by DeactiveAutoMoveCameraToTarget. When false, SetupSummon skips the target camera
	/// moves and LegendRare falls through to base.SetupSummon.
	/// </summary>
	protected bool	m_canMoveCameraToTarget = true;
	protected bool	m_isEnableFlash = true;

	//小さい魔方陣のアニメの再生開始までの時間調整
	protected float m_mahoujinAppearTime = 0.7f;

	/// <summary>
	/// Holds one entry per attacked enemy; PrepareAttackEffectLegend fills it and BeginUpdate ticks
	/// it each frame.
	/// </summary>
	protected List<IAttackEffectLegend> m_effectLegendList = new List<IAttackEffectLegend>();


	/// <summary>
	/// Picks the camera style. Rarity 9 or 10, or an L rarity whose IsAdSSActiveFlag is off, gives
	/// SSRare. An L rarity with the flag on gives LegendRare and, in defender or single 3D battles,
	/// hides the enemy quiz UI until SetupReturnDeck shows it again. Every other card, including
	/// one whose special skill type differs from SkillType, gets Random.Range(0, 2), which returns
	/// 0 or 1, meaning Right or Left.
	/// </summary>
	public SpecialSkill_Attack( Card card ) : base( card )
	{
		bool selectRandom = false;

		GameManager gameMgr = GameManager.I;
		if( card.GetSpecialSkillType() == SkillType ){
			int rarity = card.param.rarity;
			if( rarity == 9 || rarity == 10 || ( Consts.IsLrare( rarity ) && !card.param.IsAdSSActiveFlag ) ){
				_cameraType = CameraType.SSRare;
			}
			else if( Consts.IsLrare( rarity ) ){
				_cameraType = CameraType.LegendRare;
				if( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ){
					//QuizUIを非表示にする
					QuizManager.I.SetEnemyUIActivateFlag( false );
				}
			}
			else {
				selectRandom = true;
			}
		}
		else {
			selectRandom = true;
		}

		if( selectRandom ){
			_cameraType	= (CameraType)( Random.Range( 0, 2 ) );
		}
	}

	/// <summary>
	/// Lets a subclass replace the style chosen by the constructor. Call it before the sequence
	/// starts, because later stages branch on _cameraType.
	/// </summary>
	protected void ForceSetupCameraType( CameraType _type )
	{
		_cameraType	= _type;
	}

	protected void DeactiveAutoMoveCameraToTarget()
	{
		m_canMoveCameraToTarget = false;
	}

	protected void DisableFlash()
	{
		m_isEnableFlash	= false;
	}

	/// <summary>
	/// Subclasses can return another type; this changes both the constructor's rarity-based camera
	/// choice and the param-up lookup in the damage calculation.
	/// </summary>
	protected virtual SkillData.Type SkillType
	{
		get { return SkillData.Type.Attack; }
	}

	protected override void MoveWindowStart()
	{
		MoveWindowStart( true );
	}

    protected override void MoveCardStart()
	{
		// Right, Left and SSRare pass a fixed card destination to the base overload. LegendRare
		// moves nothing and only sets the delay before the legend zone appears.
		switch( _cameraType ){
		case CameraType.Right:
			MoveCardStart( 0.5f, 0.5f, new Vector3( -90, 1860, -100 ) );
			break;
		case CameraType.Left:
			MoveCardStart( 0.5f, 0.5f, new Vector3( 60, 1760, -100 ) );
			break;
		case CameraType.SSRare:
            MoveCardStart(0.5f, 0.5f, new Vector3(-32, 1930, -100));
			break;
		case CameraType.LegendRare:
			_counter = LEGEND_ZONE_APPEAR_TIME;
			break;
		}
	}

	protected override void MoveCameraStart()
	{
		GameManager gameMgr = GameManager.I;
		// LegendRare fades the background multiply colour to black in 0.18s and then calls
		// RemoveBattleMap on the card object, while zooming the GUI camera by m_ssRareOrtho over
		// 0.5s.
		if( _cameraType == CameraType.LegendRare ){
            iTween.ValueTo( _card.gameObject, iTween.Hash( "from", gameMgr.defaultMulBGColor, "to", new Color( 0f, 0f, 0f ), "time", 0.18f,
													   "onupdate", "OnUpdateSendMulBGColor", "oncomplete", "RemoveBattleMap", "oncompletetarget", _card.gameObject ) );

			guiCameraDefaultSize = EX2D_GUIController.GetInstance().GUICamera.orthographicSize;
            iTween.ValueTo( _card.gameObject, iTween.Hash( "from", guiCameraDefaultSize, "to", guiCameraDefaultSize * m_ssRareOrtho, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad,
								 "onupdate", "OnUpdateUICameraRemove" ) );
		}
		else {
			float rotationFinishTime = 1.5f;

			Vector3[]	posList	= new Vector3[3] { new Vector3( 8, 5, -7 ), new Vector3( -7, 3, -7.47f ), new Vector3( 5, -1.8f, -16 ) };
			Vector3[]	rotList	= new Vector3[3] { new Vector3( 30, -50, 0 ), new Vector3( 13.8f, 44.69f, 0 ), new Vector3( 5, 343, 20 ) };
			float[]		encRot	= new float[3] { -28, 50, 346 };
			// With extension enemies the camera positions are pulled further back, while the
			// rotations stay the same.
			if( EnemyManager.I.IsExtensionEnemy() == true ) {
				posList	= new Vector3[3] {
					new Vector3( 10.43f, 6.83f, -9.04f ),
					new Vector3( -10.73f, 4.3f, -11.15f ),
					new Vector3( 6.22f, -1.43f, -19.99f )
				};
			}

            // Defender and single 3D battles shift the Left position further left on x.
            if ( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ){
				posList[1] = new Vector3( -8.87f, 3, -7.47f );
			}

            var easetype = iTween.EaseType.easeInOutExpo;
            iTween.MoveTo( gameMgr.BattleCamera.gameObject,
						   iTween.Hash( "position", posList[(int)_cameraType],
										"time", rotationFinishTime,
										"easetype", easetype ) );

            iTween.RotateTo( gameMgr.BattleCamera.gameObject,
						   iTween.Hash( "rotation", rotList[(int)_cameraType],
										"time", rotationFinishTime,
										"easetype", easetype ) );

			//敵の位置をセット
			EnemyManager.I.RotateEnemy( encRot[(int)_cameraType], 1.5f, easetype );

			//閃光が入る演出 代用
			if( _cameraType == CameraType.SSRare ){
                iTween.ValueTo( _card.gameObject, iTween.Hash( "from", gameMgr.defaultMulBGColor, "to", new Color( 0f, 0f, 0f ), "time", DEFAULT_RETURN_WAIT_TIME,
							"onupdate", "OnUpdateSendMulBGColor" ) );

				guiCameraDefaultSize = EX2D_GUIController.GetInstance().GUICamera.orthographicSize;
				if ( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ){
					m_ssRareOrtho = DEFENDER_CAMERA_OUTHO_SIZE;
				}
				else {
					m_ssRareOrtho = CAMERA_ORTHO_SIZE;
				}
                iTween.ValueTo( _card.gameObject, iTween.Hash( "from", guiCameraDefaultSize, "to", guiCameraDefaultSize * m_ssRareOrtho, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad,
								 "onupdate", "OnUpdateUICameraRemove" ) );
			}
		}
	}

	protected override void UpdateMoveCard()
	{
		// Right and Left use the base card movement; only SSRare and LegendRare count _counter
		// down here.
		if( _cameraType != CameraType.SSRare && _cameraType != CameraType.LegendRare ){
			base.UpdateMoveCard();
			return;
		}

		_counter -= Time.deltaTime;
		// LegendRare replaces the battle view with the LGND_SS2 zone. Resetting _counter to 1.0
		// stops the second block below from also running in the same frame.
		if( _cameraType == CameraType.LegendRare && _counter <= 0f ){
			_counter = 1.0f;
			// カード全体を非表示
			Utils.DeactivateChildren( _card.CardBody.gameObject, false );
			// mahojinを消す
			if( _card.MahoujinEffect != null ){
				GameObject.Destroy( _card.MahoujinEffect.gameObject );
				_card.MahoujinEffect	= null;
			}
			// LegendSSZoneを表示する
			m_legendSSZone = (GameObject)Object.Instantiate( Resources.Load( "Prefabs/Battle/Effect/LGND_SS2" ) );

            // The zone's card quad gets the card's big texture, so the zone shows this character.
            Transform target = m_legendSSZone.transform.Find("chara/chara_card");

            // 顔アイコンを格闘家とかに変える
            target.gameObject.renderer.material.mainTexture = _card.param.bigTexture;
            target.transform.localPosition = new Vector3( -0.71f, -0.3f, 0.00f );
            target.transform.localScale = new Vector3( 0.15f, 0.15f, 0.15f );
            m_legendSSAnim = m_legendSSZone.GetComponent<Animation>();

			// The battle camera is switched off while the zone's own cameras render;
			// SetupReturnDeck switches it back on.
			GameManager.I.BattleCamera.gameObject.SetActive( false );
			
			Camera camera = m_legendSSZone.GetComponentInChildren<Camera>();
			if( camera != null ) {
				PostEffectController.I.Register( camera );
				Utils.DisableCullingMaskForSpecialSkillLayer( camera );
			}
			
			//LegendSSCameraの取得
			Transform legendSSCameraTrans = m_legendSSZone.transform.FindChild( "LGND_SS2_Cam" );
			//LegendSSCameraコンポーネントの取得
			Camera _camera = legendSSCameraTrans.GetComponent<Camera>();

			//カード全体のフェードイン
			_card.InvokeLegendFadeIn(_camera);

			// 攻撃エフェクトと、着弾時の処理の予約
			PrepareAttackEffectLegend();

			SetState( State.Mahoujin );
		}

		// SSRare path: after the countdown the card is hidden and an attribute mahoujin is placed
		// at the SSRare slot of GetMahoujinPos.
		if( _counter <= 0f ){
			_counter = 0.5f; // とりあえず 0.5秒で仕留める
			// カード全体を非表示
			Utils.DeactivateChildren( _card.CardBody.gameObject, false );
			// mahojinを消す
			if( _card.MahoujinEffect != null ){
				GameObject.Destroy( _card.MahoujinEffect.gameObject );
				_card.MahoujinEffect	= null;
			}
			// mahojinを出す
			CreateMahoujinEffect();

			// CreateMahoujinEffect makes nothing for attributes other than fire, water and
			// thunder, so the effect can still be null here.
			if( _card.MahoujinEffect != null ){
				_card.MahoujinEffect.transform.position = GetMahoujinPos();
				_card.MahoujinEffect.transform.rotation = Quaternion.Euler( new Vector3( 75, 0, 0 ) );
				_card.MahoujinEffect.transform.localScale = new Vector3( 0.035f, 0.035f, 0.035f );
			}

			SetState( State.Mahoujin );
		}
	}

	protected override Vector3 GetMahoujinPos()
	{
		// Indexed by camera type; only Right, Left and SSRare have an entry.
		Vector3[] posList = new Vector3[3] { new Vector3( 2, -0.7f, -3.5f), new Vector3( -1.11f, -0.775f, -3.05f ), new Vector3( 4, -2.7f, -13 ) };
		return posList[(int)_cameraType];
	}

	protected override void SetupCharaBigPos()
	{
		// LegendRare shows the character inside the zone, so the big character model is not
		// positioned.
		if( _cameraType == CameraType.LegendRare ){
			return;
		}
		//ここはキャラそれぞれの座標調整
		Vector3[] posList = new Vector3[3] {
            new Vector3(2, 0, -3.5f), new Vector3(0.25f, -1, -2), new Vector3(3.7f, -2.5f, -11.9f)
        };

		_card.CardCharaBig.transform.position = posList[(int)_cameraType];
		_card.CardCharaBig.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );

		// For the flash, iTween.Complete first finishes the card's running tweens, including the
		// fade to black from MoveCameraStart. The add colour then fades from white back to its
		// default.
		if( _cameraType == CameraType.SSRare && m_isEnableFlash ){
			GameManager gameMgr = GameManager.I;
            gameMgr.mulBGColor = gameMgr.defaultMulBGColor;
            iTween.Complete( _card.gameObject );
            iTween.ValueTo( _card.gameObject, iTween.Hash( "from", new Color( 1f, 1f, 1f ), "to", gameMgr.defaultAddBGColor, "time", DEFAULT_RETURN_WAIT_TIME,
									   "onupdate", "OnUpdateSendAddBGColor", "oncomplete", "OnCompleteSendDefaultAddBGColor" ) );
		}
	}

	protected override void SetupSummon()
	{
        // Holds the sequence while the LGND_SS2 animation is still playing; nothing changes until
        // it stops.
        if ( m_legendSSAnim != null && m_legendSSAnim.isPlaying ){
			return;
		}
		// LegendRare sets State.Summon itself instead of calling base. _counter is set here, but
		// SetupMoveLegendSSCameraToTarget then overwrites it with 0.6, and that is the wait
		// UpdateSummon actually counts.
		if( _cameraType == CameraType.LegendRare && m_canMoveCameraToTarget ){
			_card.DisappearCharaSSValidEffect( false );

			SetupCharaBigPos();
			SetState( State.Summon );
			_counter = DEFAULT_RETURN_WAIT_TIME;
			SetupMoveLegendSSCameraToTarget();
			return;
		}

		base.SetupSummon();
		// SSRare runs the base summon first; SetupMoveCameraToTarget then resets _counter to 1.0
		// for UpdateSummon.
		if( _cameraType == CameraType.SSRare && m_canMoveCameraToTarget ){
			SetupMoveCameraToTarget();
		}
	}

	/// <summary>
	/// Moves the battle camera, after a DEFAULT_RETURN_WAIT_TIME delay, to a point facing the
	/// target and rolls it by 10 degrees. Mass attacks (target 3) aim at the leftmost enemy; other
	/// attacks aim at the card's final target. With extension enemies the camera goes to (0.8,
	/// 3.32, -16.02) and looks at (0, 3, 0) rather than at the enemy. If there is no target, the
	/// camera does not rotate.
	/// </summary>
	protected virtual void SetupMoveCameraToTarget()
	{
		( _card.CardCharaBig.GetComponent<BattleCameraRotateXY>() ).enabled = true;
		_counter = 1.0f;

		float cameraPosX = 2.8f;
		float cameraPosZ = -7.02f;
		if( EnemyManager.I.IsExtensionEnemy() == true ) {
			cameraPosX = 0.8f;
			cameraPosZ = -16.02f;
		}

		Vector3 cameraPos	= new Vector3( cameraPosX, 3.32f, cameraPosZ );
		iTween.MoveTo( GameManager.I.BattleCamera.gameObject,
					   iTween.Hash( 
						   "position", cameraPos,
						   "delay", DEFAULT_RETURN_WAIT_TIME,
						   "time", 0.5f,
						   "easetype", iTween.EaseType.easeInOutQuad ) );

		Enemy target = null;
		if( _card.param.spSkillData.target == 3 ) {
			target = EnemyManager.I.GetMostLeftEnemy();
		}
		else {
			target = _card.GetFinalTarget();
		}

		if( target != null ){
            var lookDistance = target.transform.position - cameraPos;
            if (EnemyManager.I.IsExtensionEnemy() == true){
                lookDistance = new Vector3( 0, 3, 0 ) - cameraPos;
            }
            var cameraRot = Quaternion.LookRotation( lookDistance ).eulerAngles;
            cameraRot.z = 10;
            iTween.RotateTo( GameManager.I.BattleCamera.gameObject,
							   iTween.Hash( 
								   "rotation", cameraRot,
								   "delay", DEFAULT_RETURN_WAIT_TIME,
								   "time", 0.5f,
                                   "easetype", iTween.EaseType.easeInOutQuad ) );
		}
	}

	/// <summary>
	/// LegendRare counterpart that moves the zone's LGND_SS2_Cam instead of the battle camera. The
	/// move starts at once and takes 0.6s, and that duration also becomes the summon wait in
	/// _counter. The camera keeps the target's x and y with z set to -8, so a target at (1.5, 0.2,
	/// 3) gives (1.5, 0.2, -8) and a view straight along +z. The camera object is also registered
	/// with DeckManager.
	/// </summary>
	protected void SetupMoveLegendSSCameraToTarget()
	{
		//LGND_SSのカメラを使ってカメラの向きを変更する移動する処理
		( _card.CardCharaBig.GetComponent<BattleCameraRotateXY>() ).enabled = true;

		float cameraMoveTime = 0.6f;
		_counter			 = cameraMoveTime;

		m_legendSSCameraObj	 = m_legendSSZone.transform.Find( "LGND_SS2_Cam" ).gameObject;
		DeckManager.I.SetLegendCamera( m_legendSSCameraObj );

		Enemy target = null;
		if( _card.param.spSkillData.target == 3 ) {
			target = EnemyManager.I.GetMostLeftEnemy();
		}
		else {
			target = _card.GetFinalTarget();
		}

		if( target != null ){
			//カメラ位置変更
			Vector3 cameraPos	= target.transform.position;
			cameraPos.z			= -8f;
			if( EnemyManager.I.IsExtensionEnemy() == true ) {
				cameraPos		= new Vector3( 0, 3, -14 );
			}
            iTween.MoveTo( m_legendSSCameraObj,
						   iTween.Hash( 
							   "position", cameraPos,
							   "delay", 0f,
							   "time", cameraMoveTime,
							   "easetype", iTween.EaseType.easeInOutQuad ) );
			
			//カメラ回転の方向変更
			Vector3 cameraRot	= Quaternion.LookRotation( target.transform.position - cameraPos ).eulerAngles;
			if( EnemyManager.I.IsExtensionEnemy() == true ) {
				cameraRot		= Quaternion.LookRotation( new Vector3( 0, 3, 0 ) - cameraPos ).eulerAngles;
			}
            iTween.RotateTo( m_legendSSCameraObj,
							   iTween.Hash( 
								   "rotation", cameraRot,
								   "delay", 0f,
								   "time", cameraMoveTime,
                                   "easetype", iTween.EaseType.easeInOutQuad ) );
		}
	}

	protected virtual void PrepareAttackEffectLegend()
	{
		PrepareAttackEffectLegend<AttackEffectLegend>();
	}

	/// <summary>
	/// Creates one effect of type T per attacked enemy. In a mass attack, each alive enemy gets an
	/// effect whose start delay grows by 0.5s for every enemy after the first alive one, counting
	/// dead enemies too: for [dead, alive, dead, alive] the delays are 0 and 1.0. Otherwise a
	/// single effect with zero delay aims at the card's final target, which is also stored in
	/// m_targetSingle.
	/// </summary>
	protected void PrepareAttackEffectLegend<T>() where T : IAttackEffectLegend, new()
	{
		EnemyManager enemyManager = EnemyManager.I;

		// 目標がMass攻撃だった場合
		if( _card.param.spSkillData.target == 3 )
		{
			// 最初の一体のエフェクト発動時間と着弾時間を指定
			float	emissionTimer	= 0f;
			// 攻撃対象が見つからなかったらfalse
			bool	isAttacked		= false;

			Enemy[]	enemyList		= enemyManager.enemys;
			GameManager gameMgr		= GameManager.I;
			// Defender and single 3D battles read enemies from GetAllEnemy instead of the enemys
			// array.
			if( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ) {
				enemyList			= enemyManager.GetAllEnemy();
			}

			foreach( Enemy e in enemyList )
			{
				if( !e.IsDead() )
				{
					T au = new T(); // もうちょっと何とかなりそうだけどね
					au.Initialize( this, e, emissionTimer );

					m_effectLegendList.Add( au );

					isAttacked	= true;
				}

				// 1体でも攻撃が飛んでいたら時間をずらす
				if( isAttacked ){
					emissionTimer	+= EFFECT_EMISSION_OFFSET_TIME;
				}
			}
		}
		else // 目標がMass攻撃じゃなかった場合
		{
			m_targetSingle = _card.GetFinalTarget();
			T auMono = new T();
			auMono.Initialize( this, m_targetSingle, 0f );

			m_effectLegendList.Add( auMono );
		}
	}

	/// <summary>
	/// Only LegendRare does extra per-frame work here: each legend effect advances its timers, and
	/// the small mahoujin appears 0.7s into the Mahoujin state.
	/// </summary>
	protected override void BeginUpdate()
	{
		base.BeginUpdate();
		if( _cameraType != CameraType.LegendRare ){
			return;
		}

		foreach( AttackEffectLegend au in m_effectLegendList )
		{
			au.Update();
		}

		if( _cameraType == CameraType.LegendRare && _state == State.Mahoujin && ( m_isMahoujinAppeared == false ) ){
			// 小さい魔方陣が出るのが早いよということでこういう処理に
			if( m_mahoujinAppearTime > 0 ) {
				m_mahoujinAppearTime -= Time.deltaTime;
			}
			else {
				Transform legendSSCameraTrans = m_legendSSZone.transform.FindChild( "LGND_SS2_Cam" );
				Camera camera = legendSSCameraTrans.GetComponent<Camera>();

				// 小さい魔方陣を出して回転させる
				CreateMahoujinEffect();
				// The small mahoujin is rendered by the zone camera and placed at fixed local
				// offsets, and a sound effect plays once as it appears.
				exSprite mahoujinEffect	= _card.MahoujinEffect.GetComponent<exSprite>();
				mahoujinEffect.renderer.enabled	= true;
				mahoujinEffect.renderCamera		= camera;
                _card.MahoujinEffect.transform.localPosition = new Vector3( 0.68f, 5.75f, -9.81f );
				_card.MahoujinEffect.transform.localRotation = Quaternion.Euler( new Vector3( 287, 93, 270 ) );
				_card.MahoujinEffect.transform.localScale = new Vector3( 0.1f, 0.1f, 0.1f );

				// 小さい魔方陣を出す時に音が鳴るらしい
				SoundManager soundMgr	= SoundManager.GetInstance();
				soundMgr.PlaySE( SoundManager.SE.ActionSkill );

				m_isMahoujinAppeared = true;
			}
		}
	}

	/// <summary>
	/// Only fire, water and thunder have a mahoujin prefab; for any other attribute
	/// _card.MahoujinEffect is left unchanged.
	/// </summary>
	protected virtual void CreateMahoujinEffect()
	{
		string prefabName = string.Empty;
		switch( _card.param.attr ){
		case (int)Card.Attribute.FIRE:
            prefabName = "MahoujinFire";
			break;
		case (int)Card.Attribute.WATER:
			prefabName = "MahoujinWater";
			break;
		case (int)Card.Attribute.THUNDER:
			prefabName = "MahoujinThunder";
			break;
		}

		if( !string.IsNullOrEmpty( prefabName ) ){
			_card.MahoujinEffect = (GameObject)Object.Instantiate( Resources.Load( "Prefabs/Battle/Effect/" + prefabName ) );
		}
	}

	/// <summary>
	/// Computes and applies damage for one legend effect hit. Percent skills use the card's final
	/// attack and add (SSParam - 100 + param-up) / 100 to the buff rate, so SSParam 150 with a
	/// param-up of 10 adds 0.6. Value skills use SSParam plus param-up as a fixed attack, for
	/// example 300 + 20 = 320. The element is the first nonzero of fire, water, thunder, dark and
	/// light, or -1 if all are zero.
	/// </summary>
	protected void Attack( Enemy targetEnemy )
	{
        int atkBonus = 0;
		int fixAtk = 0;
		float tsuyosaAtkRate = 0f;
		_card.GetAttackUpBuff( out tsuyosaAtkRate, out atkBonus );

        SkillData skillData = _card.param.spSkillData;
		SkillData skillData2 = _card.CalcSpecialSkillParamUp( SkillType );
		
		if( skillData.paramType == SkillData.PARAM_PERCENT )
		{
			fixAtk = _card.CalcFinalAdvAttack();
			tsuyosaAtkRate += ( SSParam - 100 + skillData2.param ) / 100f;
		}
		else if( skillData.paramType == SkillData.PARAM_VALUE )
		{
			fixAtk = SSParam + skillData2.param;
		}
		
		int attr = -1;
		if( skillData.fire != 0 ){
			attr = (int)Card.Attribute.FIRE;
		}
		else if( skillData.water != 0 ){
			attr = (int)Card.Attribute.WATER;
		}
		else if( skillData.thunder != 0 ){
			attr = (int)Card.Attribute.THUNDER;
		}
		else if( skillData.dark != 0 ) { // 闇
			attr = (int)Card.Attribute.DARK;
		}
		else if( skillData.light != 0 ) { // 光
			attr = (int)Card.Attribute.LIGHT;
		}

        _card.targetCount = 1;
		EnemyManager enemyMgr = EnemyManager.GetInstance();
		// Always a single-target hit, so a mass legend attack lands as one call per effect, spread
		// out over time.
		enemyMgr.SetupSpecialSkillAttackSingle( _card, targetEnemy, attr, fixAtk, tsuyosaAtkRate, atkBonus, SSParam, SSParam2, (SkillData.Type)skillData.type, Enemy.Damage.EffectType.L, false );
	}

	protected override void UpdateSummon()
	{
		// Both special styles count down the _counter that SetupSummon set, and start the action
		// once it drops below zero.
		if( _cameraType != CameraType.SSRare && _cameraType != CameraType.LegendRare ){
			base.UpdateSummon();
			return;
		}
		_counter -= Time.deltaTime;

		if( _cameraType == CameraType.SSRare ){
			if( _counter < 0.0f ){
				SetupAction();
				SetState( State.Attack );
			}
		}
		else if( _cameraType == CameraType.LegendRare && _counter < 0.0f ){
			SetupAction();
			SetState( State.Attack );
		}
	}

	/// <summary>
	/// LegendRare only aims the zone camera here, because its damage comes from the effect objects
	/// calling Attack. The other branch computes damage the same way as Attack and applies it at
	/// once, to all enemies in a mass attack or to the final target otherwise, and then aims the
	/// battle camera.
	/// </summary>
	protected override void SetupAction()
	{
		if( _cameraType == CameraType.LegendRare ){
			float rotationFinishTime = 1.5f;
			SetupLegendRareActionCamera( rotationFinishTime );
		}
		else {
			//SSRare
			int fixAtk = 0;
			float tsuyosaAtkRate = 0f;
			int atkBonus = 0;
			_card.GetAttackUpBuff( out tsuyosaAtkRate, out atkBonus );

            SkillData skillData = _card.param.spSkillData;
			SkillData skillData2 = _card.CalcSpecialSkillParamUp( SkillType );

			if( _card.param.spSkillData.paramType == SkillData.PARAM_PERCENT )
			{
				fixAtk = _card.CalcFinalAdvAttack();
				tsuyosaAtkRate += ( SSParam - 100 + skillData2.param ) / 100f;
			}
			else if( _card.param.spSkillData.paramType == SkillData.PARAM_VALUE )
			{
				fixAtk = SSParam + skillData2.param;
			}

			int attr;
			if( _card.param.spSkillData.fire != 0 ){
				attr = (int)Card.Attribute.FIRE;
			}
			else if( _card.param.spSkillData.water != 0 ){
				attr = (int)Card.Attribute.WATER;
			}
			else if( _card.param.spSkillData.thunder != 0 ){
				attr = (int)Card.Attribute.THUNDER;
			}
			else if( _card.param.spSkillData.dark != 0 ) { // 闇
				attr = (int)Card.Attribute.DARK;
			}
			else if( _card.param.spSkillData.light != 0 ) { // 光
				attr = (int)Card.Attribute.LIGHT;
			}
			else {
				attr = -1;
			}
			
			if( skillData.target == 3 ){
				EnemyManager.GetInstance().SetupSpecialSkillAttackAll( _card, attr, fixAtk, tsuyosaAtkRate, atkBonus, SSParam, SSParam2, (SkillData.Type)skillData.type, null );
            }
            else {
				_card.targetCount = 1;
				EnemyManager.GetInstance().SetupSpecialSkillAttackSingle( _card, _card.GetFinalTarget(), attr, fixAtk, tsuyosaAtkRate, atkBonus, SSParam, SSParam2, (SkillData.Type)skillData.type, null, false );
			}

			//SkillSPRare
			float rotationFinishTime = 1.5f;
			SetupSSRareActionCamera( rotationFinishTime );
		}
	}

	/// <summary>
	/// For SSRare, turns the battle camera toward the rightmost enemy (mass attack) or the final
	/// target and rolls it by 10 degrees, except when extension enemies are present. The wait is
	/// 0.5s per target, so three alive enemies in a mass attack give 1.5s. Any other style simply
	/// waits 1s.
	/// </summary>
	protected void SetupSSRareActionCamera( float rotateFinishTime = 1.5f )
	{
		if( _cameraType == CameraType.SSRare ){
			Enemy target = null;
			int targetNum = 1;
			if( _card.param.spSkillData.target == 3 ) {
				target = EnemyManager.I.GetMostRightEnemy();
				targetNum = EnemyManager.I.GetAliveEnemyNum();
			}
			else {
				target = _card.GetFinalTarget();
			}
			
			if( ( target != null ) && ( !EnemyManager.I.IsExtensionEnemy() ) ) {
				Vector3 cameraRot	= Quaternion.LookRotation( target.transform.position - GameManager.I.BattleCamera.transform.position ).eulerAngles;
				cameraRot.z			= 10;

                iTween.RotateTo( GameManager.I.BattleCamera.gameObject,
							   iTween.Hash( "rotation", cameraRot,
											"time", rotateFinishTime,
											"easetype", iTween.EaseType.easeOutQuad ) );
			}
			
			// 待機時間を設定 ※通常１秒(単体)ですが数が多いので若干短くしています
			_counter	= 0.5f * targetNum;
		}
		else {
			// 通常 = 1秒
			_counter	= 1f;
		}
	}

	/// <summary>
	/// LegendRare version: moves the zone camera linearly over 0.8s to the target's x and y at z -8
	/// and turns it to face the target; single attacks reuse m_targetSingle. The wait is 0.6s per
	/// target, so four alive enemies give 2.4s.
	/// </summary>
	protected void SetupLegendRareActionCamera( float rotateFinishTime = 1.5f )
	{
		if( _cameraType == CameraType.LegendRare ){
			Enemy target = null;
			int targetNum = 1;
			
			if( _card.param.spSkillData.target == 3 ) {
				target = EnemyManager.I.GetMostRightEnemy();
				targetNum = EnemyManager.I.GetAliveEnemyNum();
			}
			else {
				target = m_targetSingle;
			}
			
			if( ( target != null ) && ( !EnemyManager.I.IsExtensionEnemy() ) ) {
				Vector3 cameraPos	= target.transform.position;
				cameraPos.z			= -8;
                
                iTween.MoveTo( m_legendSSCameraObj,
							   iTween.Hash( "position", cameraPos,
											"delay", 0f,
											"time", 0.8f,
											"easetype", iTween.EaseType.linear ) );

				//回転先
                var TargetRota = Quaternion.LookRotation(target.transform.position - cameraPos).eulerAngles;
                iTween.RotateTo( m_legendSSCameraObj,
							   iTween.Hash( "rotation", TargetRota,
											"time", rotateFinishTime,
											"easetype", iTween.EaseType.linear ) );
			}
			
			// 待機時間を設定 ※通常１秒(単体)ですが数が多いので若干短くしています
			_counter	= 0.6f * targetNum;
		}
		else {
			// 通常 = 1秒
			_counter	= 1f;
		}
	}

	/// <summary>
	/// The action ends when EnemyManager reports that the special skill has finished.
	/// </summary>
	protected override bool Action()
	{
		return EnemyManager.GetInstance().IsSSkillfinished();
	}

	protected override void SetupReturn()
	{
		// LegendRare tweens the zone camera back toward the battle camera's position over 1s
		// before the base return runs.
		if( _cameraType == CameraType.LegendRare ){
			iTween.MoveTo( m_legendSSCameraObj, iTween.Hash( "position", GameManager.I.BattleCamera.gameObject.transform.position, "time", 1.0f, "easeType", iTween.EaseType.easeInOutQuad ) );

            var cameraPos = GameManager.I.BattleCamera.transform.position;
			cameraPos.z = 0.0f;
			iTween.RotateTo ( m_legendSSCameraObj, iTween.Hash( "rotation", cameraPos, "time", 1f, "easeType", iTween.EaseType.easeInOutQuad ) );
			_counter = 1.5f;
		}
		base.SetupReturn();
	}

	protected override void SetupReturnDeck()
	{
		// LegendRare restores what the legend path turned off: the quiz UI, the battlefield and
		// the battle camera. The zone and any extension attack effect are destroyed before the
		// deck returns.
		if( _cameraType == CameraType.LegendRare ){
			GameManager gameMgr = GameManager.I;
			if ( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ){
				//QuizUIを表示に戻す
				QuizManager.I.SetEnemyUIActivateFlag( true );
			}
			BattleField.I.ShowBattleField();
			GameManager.GetInstance().BattleCamera.gameObject.SetActive( true );
			Object.Destroy( m_legendSSZone );
			m_legendSSZone = null;
            
			if( EnemyManager.I.m_cardAttackEffectExt != null ) {
				Object.Destroy( EnemyManager.I.m_cardAttackEffectExt );
				EnemyManager.I.m_cardAttackEffectExt	= null;
			}
			
			SetupReturnDeck( false );
		}
		else {
			SetupReturnDeck( true );
		}

		// Reverses the GUI camera zoom started in MoveCameraStart, using the same m_ssRareOrtho
		// factor.
		if( _cameraType == CameraType.SSRare || _cameraType == CameraType.LegendRare ) {
            iTween.ValueTo( _card.gameObject, iTween.Hash( "from", guiCameraDefaultSize * m_ssRareOrtho, "to", guiCameraDefaultSize, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad,
							 "onupdate", "OnUpdateUICameraRemove" ) );
		}
	}

    /// <summary>
    /// True only for the SSRare style.
    /// </summary>
    public override bool IsNeedFixCameraPosition()
	{
		return _cameraType == CameraType.SSRare;
	}

	public override void OnSoftwareReset()
	{
		// Removes a zone that is still alive when a software reset happens.
		if( m_legendSSZone != null ) {
			Object.Destroy( m_legendSSZone );
		}
		base.OnSoftwareReset();
	}

	/// <summary>
	/// Runs one legend hit as a two-step timer machine. Step 1 waits out the start delay and then
	/// spawns the attribute effect on the enemy. Step 2 plays the RaidDie sound 1.2s later, unless
	/// an extension attack effect exists, and calls Attack on the owner 2.33s after the spawn. An
	/// effect with a 0.5s start delay therefore deals damage about 2.83s after it is prepared.
	/// </summary>
	protected class AttackEffectLegend : IAttackEffectLegend
	{
		public const float	ATTACK_WAIT_TIME = 2.33f;
		public const float	HIT_SE_PLAY_TIMER = 2.00f; // キラキラが弾けるくらい
		public const float	ATTACK_SE_PLAY_TIMER = 1.2f; // 可変 ※発動遅延に指定くらい

        SpecialSkill_Attack	_owner;
		protected Enemy		m_targetEnemy;
		float				m_emissionTimer;
		float				m_playHitSeTimer;
		int					m_state;
		float				m_sePlayTimer;
		bool				m_isFinish;

		public AttackEffectLegend()
		{
		}

		public void Initialize( SpecialSkill_Attack owner, Enemy target, float emissionTimer )
		{
			_owner				= owner;

			// enemy
			m_targetEnemy		= target;
			
			// counter
			m_emissionTimer		= emissionTimer;
			m_playHitSeTimer	= emissionTimer + HIT_SE_PLAY_TIMER;
			
			// Every effect starts in the waiting step.
			m_state				= 1;
		}

		public void Update()
		{
			m_playHitSeTimer	-= Time.deltaTime;
			if( m_playHitSeTimer <= 0.0f && m_playHitSeTimer != float.MaxValue )
			{
				m_playHitSeTimer	= float.MaxValue;
			}

			switch( m_state )
			{
			case 1: // 予約とか発動待ちとか
				m_emissionTimer -= Time.deltaTime;
				if( m_emissionTimer > 0.0f ) {
					break;
				}

				// ここに攻撃エフェクトの初期化を書くんだよ
				CreateEffect();
				m_emissionTimer = ATTACK_WAIT_TIME;
				m_sePlayTimer	= ATTACK_SE_PLAY_TIMER;

				++m_state;
				break;

			case 2: // 攻撃開始待ち
				m_sePlayTimer	-= Time.deltaTime;
				if( m_sePlayTimer <= 0.0f && m_sePlayTimer != float.MaxValue ) {
					if( EnemyManager.I.m_cardAttackEffectExt == null ) {
						SoundManager soundMgr	= SoundManager.GetInstance();
						soundMgr.PlaySE( SoundManager.SE.RaidDie );
					}

					m_sePlayTimer	= float.MaxValue;
				}

				m_emissionTimer -= Time.deltaTime;
				if( m_emissionTimer > 0.0f ) {
					break;
				}

                if( _owner != null )
					_owner.Attack( m_targetEnemy );

				// IsFinish becomes true only after damage has been requested from the owner.
				m_isFinish = true;

				++m_state;
				break;
			}
		}

		public bool IsFinish
		{
			get { return m_isFinish; }
		}

		/// <summary>
		/// Dark reuses the fire prefab and light reuses the thunder prefab. The effect is parented
		/// to the target enemy at its origin with unit scale, so it follows the enemy.
		/// </summary>
		public virtual void CreateEffect()
		{
			string prefabPath = "Prefabs/Battle/Effect/";
			switch( _owner._card.GetAttr() )
			{
			case (int)Card.Attribute.FIRE:
				prefabPath += "LGND_SS2_BomOne_Fire2";
				break;
			case (int)Card.Attribute.WATER:
				prefabPath += "LGND_SS2_BomOne_Water2";
				break;
			case (int)Card.Attribute.THUNDER:
				prefabPath += "LGND_SS2_BomOne_Thunder2";
				break;
			case (int)Card.Attribute.DARK:
				prefabPath += "LGND_SS2_BomOne_Fire2";
				break;
            case (int)Card.Attribute.LIGHT:
                prefabPath += "LGND_SS2_BomOne_Thunder2";
                break;
            }
			GameObject obj =(GameObject)Object.Instantiate( Resources.Load( prefabPath ) );
            obj.transform.parent = m_targetEnemy.transform;
			obj.transform.localScale	= new Vector3( 1, 1, 1 );
			obj.transform.localPosition	= new Vector3( 0, 0, 0 );
		}
	}

	/// <summary>
	/// Order matters: Right, Left and SSRare serve as array indices 0, 1 and 2, and the
	/// constructor's random pick relies on Right and Left being 0 and 1.
	/// </summary>
	protected enum CameraType
	{
		Right,
		Left,
		SSRare,			// レア度 CS,DS,SS,SSS×Attack系スキル
		LegendRare,		// レア度 L×Attack系スキル
		Max
	}
	
	/// <summary>
	/// Contract for legend hit objects: call Initialize once with the owner, target and start
	/// delay, then call Update every frame until IsFinish is true.
	/// </summary>
	protected interface IAttackEffectLegend
	{
		void	Initialize( SpecialSkill_Attack owner, Enemy target, float emissionTimer );
		void	Update();
		bool	IsFinish { get; }
		void	CreateEffect();
	}
}
