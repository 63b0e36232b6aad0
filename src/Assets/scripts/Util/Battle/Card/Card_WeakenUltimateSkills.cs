/*
 * Builds the timed command lists for three of the card's special skills. The time-bomb skill works
 * out its damage figures once in Initialize and queues commands that capture them. Those commands
 * hide the battle UI, switch to a skill camera, show the card model and plant a time-bomb buff and
 * effect on each target. Five seconds later, commands restore the camera and UI. The ultimate
 * skill queues a single start command; the animation events it later receives choose which
 * numbered handler runs. The weaken-attack skill picks its targets in PreCalculate, then queues
 * seven commands between 0 and 6.5 seconds that share the target list, camera object and root
 * effect object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// カード
/// </summary>
public partial class Card : Character
{
	#region 固有スキル

	/// <summary>固有スキル クラス：タイムボム</summary>
	private partial class SpecialSkill_TimeBom: SpecialSkill_EffectiveAttack
	{
		/// <summary>初期化</summary>
		protected override void Initialize (Card card)
		{
			// The manager is fetched once and captured by every delegate below, so all commands
			// look up objects from the same bundle resource list.
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance ();			
			// Only the bundle key is registered (see MakeBundleResourceList below); the other
			// three keys name objects looked up from that bundle when the commands run, so the
			// bundle must be listed before any command fires.
			string bundleKey = "EF_CH_TimeBom_owe7g0bgyr";
			string playerCharaKey = "EF_CH_TimeBom_3D_Chara";
			string enemyEffectKey = "EF_CH_TimeBom_3D_Enemy_In";
			string inCamKey = "EF_CH_TimeBom_3D_Cam_In";

			// 最終的なスキルデータ取得(ここでトレジャーのパラメータもつける)
			SkillData skillData = MakeSpSkillDataByCondition ();		
			// The parameter bonus is added onto the condition-based skill data before any field is
			// read, so turn count, attribute and the damage simulation all use the boosted values.
			SkillData paramUp = card.CalcSpecialSkillParamUp(SkillData.Type.TimeBom);
			skillData.AddParam(paramUp);
			// The bomb lasts at least one turn: param2 of 0 gives 1 turn, param2 of 3 gives 3
			// turns.
			int turn = Mathf.Max(skillData.param2, 1);
			// The attribute value is passed to SetupBuff unchanged.
			int attr = skillData.param3;

			// エフェクト再生時間
			float time = 0f;

			// ダメージ算出
			RaidDamageSimulator simu = new RaidDamageSimulator();
			// These four figures start at zero and are filled by the simulator through ref; the
			// per-enemy delegates capture them, so every target gets the same numbers computed at
			// this moment.
			int baseDamage = 0;
			int fixAdditiveDamage = 0;
			int buffDamageUpRate = 0;
			int buffDamageUpValue = 0;
			// The simulation runs here rather than inside the commands, so later changes to the
			// card during the effect do not change the bomb's damage.
			simu.SimulateTimeBomDamageValue(card, skillData, ref baseDamage, ref fixAdditiveDamage, ref buffDamageUpRate, ref buffDamageUpValue);

			// スキル計算時のユーザーインデックスを取得
			int userIndex = -1;
			// userIndex stays -1 outside defender and co-op 2P battles, and also when no member ID
			// matches this client's own socket ID; the value is handed to SetupBuff as its last
			// argument.
			if (EL_Singleton<GameManager>.I.IsDefender())
			{
				userIndex = EL_Singleton<RaidManager>.I.MemberDataList.FindIndex(it => it.memberID == EL_Singleton<RaidManager>.I.GetWebSocket().GetMyID());
			}
			else if (EL_Singleton<GameManager>.I.IsCoop2P())
			{
				userIndex = EL_Singleton<Coop2PManager>.I.MemberDataList.FindIndex(it => it.memberID == EL_Singleton<Coop2PManager>.I.GetWebSocket().GetMyID());
			}	
	
			// アセットバンドル読み込み
			battleSkillMgr.ClearBundleResourceList();
			// Clearing first leaves only this skill's bundle in the list, so the
			// SearchAndInstantiate calls below resolve against it.
			battleSkillMgr.MakeBundleResourceList(bundleKey, false);

			// ターゲットのEnemy取得
			List<Enemy> targetList = CreateEnemyStatusTargetList ();

			// ☆コマンド作成
			// =================================================================
			// スキル開始
			SpCommand command = null;
			// The start, camera, character and bomb commands all have invoke time 0; only the two
			// closing commands are later.
			command = new SpCommand ();
			command.invokeTime = time;
			// The enemy UI flag is only touched in defender or single 3D battles; the UI-return
			// command at the end re-enables it under the same condition.
			command.funcAction = delegate {		
				GameManager gameMgr = EL_Singleton<GameManager>.I;
				if(gameMgr.IsDefender() || gameMgr.IsSingle3dBattle()){
					EL_Singleton<QuizManager>.GetInstance().SetEnemyUIActivateFlag(false);
				}
				
				EscapeBattleUI();
			};
			m_commandList.Add (command);
			
			// =================================================================
			// カメラInする
			command = new SpCommand ();
			command.invokeTime = time;
			// Declared outside the delegate so the cleanup command at 5 seconds can reach the same
			// instance; it stays null if instantiation fails, which the cleanup checks.
			GameObject camObj = null;
			command.funcAction = delegate {					
				camObj = battleSkillMgr.SearchAndInstantiate (inCamKey);
				if (camObj != null) {
					camObj.SetActive (true);
					AttachNotifyObject(camObj);
					
					string animName = inCamKey;
					// When the quiz manager's backup state is Quiz, the clip named with a "_PS"
					// suffix plays instead of the plain key.
					if(EL_Singleton<QuizManager>.GetInstance().GetBackupState() == QuizManager.State.Quiz)
					{						
						animName = inCamKey+"_PS";
					}
					
					camObj.GetComponent<Animation>().Play (animName);
					
					
					// The battle camera is switched off while the skill camera renders; the
					// cleanup command turns it back on.
					EL_Singleton<GameManager>.GetInstance ().BattleCamera.gameObject.SetActive (false);
					
					Camera cam = camObj.GetComponentInChildren<Camera>();
					if(cam != null)
					{
						// The external camera registered here is released by ResetExternalCamera
						// in the cleanup command.
						EL_Singleton<DeckManager>.I.SetExternalCamera(cam);
						EL_Singleton<PostEffectController>.I.Register(cam);
						Utils.DisableCullingMaskForSpecialSkillLayer(cam);
					}
				}					
			};
			m_commandList.Add (command);
			
			// =================================================================
			// プレイヤーキャラ生成
			command = new SpCommand();
			command.invokeTime = time;
			command.funcAction = delegate {
				GameObject prefab = battleSkillMgr.SearchAndInstantiate(playerCharaKey);
				if(prefab != null) {
					prefab.SetActive(true);
					AttachNotifyObject(prefab);

					// テクスチャ貼り付け
					Transform cardPlane = prefab.transform.FindChild("Chara/chara_card");
					if(cardPlane != null) {
						Renderer planeRenderer = cardPlane.GetComponent<Renderer>();
						if(planeRenderer != null && planeRenderer.materials != null && planeRenderer.materials.Length > 0){
							planeRenderer.materials[0].SetTexture("_MainTex", card.param.bigTexture);
						}
					}
				}
			};
			m_commandList.Add (command);

			// =================================================================
			// 爆弾セット
			for (int i = 0; i < targetList.Count; ++i) {
				// Copying the element into a local declared inside the loop gives each delegate
				// its own enemy; capturing the shared loop counter would make every delegate read
				// its final value.
				Enemy enemy = targetList [i];
				command = new SpCommand ();
				// Bombs are set at time 0, together with the camera and character commands.
				command.invokeTime = 0f;
				command.funcAction = delegate {

					// 爆弾セット
					Enemy.BuffType bomType = Enemy.BuffType.TimeBom;
					// Every target receives the same simulated damage figures, the boosted turn
					// count and the user index found above.
					enemy.SetupBuff(bomType,
					                baseDamage,
					                skillData.paramType,
					                attr,
					                turn,
					                0,
					                fixAdditiveDamage,
					                buffDamageUpRate,
					                buffDamageUpValue,
					                -1,
					                userIndex);

					// カードスキャナ
					enemy.CheckSkillCounter (card, SkillData.Type.TimeBom);

					// 爆弾つけたタイミングでエフェクト再生
					GameObject enemyEffectPrefab = battleSkillMgr.SearchAndInstantiate (enemyEffectKey);
					if (enemyEffectPrefab != null) {
						// 座標を爆弾アイコンの座標と合わせておきます
						Enemy.Buff lastBuff = enemy.GetBuffLast(bomType);
						if(lastBuff != null && lastBuff.icon != null) {
							enemyEffectPrefab.transform.position = lastBuff.icon.transform.position;
							enemyEffectPrefab.SetActive (true);
						}

						// 効果音をタイムスケールに合わせる
						AudioSource audioSource = enemyEffectPrefab.GetComponentInChildren<AudioSource>();
						if(audioSource != null) {
							// The component is added to the object holding the AudioSource, which
							// may be a child of the effect prefab.
							audioSource.gameObject.AddComponent<AudioSourceTimeScalePitch>();
						}
					}
				};
				m_commandList.Add (command);
			}

			// =================================================================
			// 消す処理
			command = new SpCommand ();
			// Time goes from 0 to 5, and both closing commands use 5 seconds.
			time+=5f;
			command.invokeTime = time;
			command.funcAction = delegate {	
				if(camObj != null)
				{
					camObj.SetActive(false);	
				}	
				// The battle camera is re-enabled even when the skill camera was never created.
				EL_Singleton<GameManager>.GetInstance ().BattleCamera.gameObject.SetActive (true);
				EL_Singleton<DeckManager>.I.ResetExternalCamera();			
			};
			m_commandList.Add (command);
			
			// =================================================================
			// UI復帰
			command = new SpCommand ();
			command.invokeTime = time;
			command.funcAction = delegate {	
				GameManager gameMgr = EL_Singleton<GameManager>.I;
				if(gameMgr.IsDefender() || gameMgr.IsSingle3dBattle()){
					EL_Singleton<QuizManager>.GetInstance().SetEnemyUIActivateFlag(true);
				}

				// Runs at the same 5-second mark as the cleanup command and restores the enemy UI
				// flag that the first command cleared.
				ReturnBattleUI ();
				EL_Singleton<BattleField>.GetInstance ().ShowBattleField();
			};
			m_commandList.Add (command);
		}		
	}
	
	/// <summary>
	/// Runs its effect through animation events: CreateCommandList queues one command at time 0
	/// that starts the effect, and EventFuncSpAction carries out each later step by number.
	/// </summary>
	private class SpecialSkill_Ultimate : SpecialSKill_CmdBase
	{		
		#region 定数
		/// <summary>スキル発動タイミング</summary>
		public const float INVOKE_TIME_PREACTION = 0.0f;
		#endregion
		
		/// <summary>
		/// Template ball found under the effect root; EvnetBallAnim clones it once per deck card.
		/// </summary>
		private GameObject m_chargeBallObjBase;
		/// <summary>
		/// Mode effects created in EventLegendMode; EventRemoveUI and EventFinishSkill destroy
		/// them.
		/// </summary>
		private List<GameObject> m_overChargeObjList = new List<GameObject>();
		/// <summary>
		/// Skill camera used to project the locator into screen space for the ball animation.
		/// </summary>
		private Camera m_exCamera;
		
		/// <summary>コンストラクタ</summary>
		public SpecialSkill_Ultimate(Card card)
			:base(card)
		{
		}
		/// <summary>コマンド作成</summary>
		protected override void CreateCommandList ()
		{		
			SpCommand command = null;

			// スキル発動演出前処理
			command = new SpCommand ();
			command.invokeTime = INVOKE_TIME_PREACTION;
			command.funcAction = delegate {
				
				BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance ();
				
				//バンドルキー
				string bundleKey = "EF_CH_WizUltimate_gnwx56hj";
				
				// The bundle must be listed before SearchBundleEffectObject can find the root
				// effect below.
				battleSkillMgr.ClearBundleResourceList ();
				battleSkillMgr.MakeBundleResourceList (bundleKey, false);
				
				// エフェクト再生
				_card.CardCharaBigTex.SetActive(false);
				// Both the object and its renderer are switched off so the big card texture does
				// not show over the effect.
				_card.CardCharaBigTex.renderer.enabled = false;

				// 背景色を暗くする
				ChangeBgColor(EL_Singleton<GameManager>.GetInstance().defaultMulBGColor, 
				              new Color(0.0f,0.0f,0.0f),
				              0.18f,
				              "RemoveBattleMap");

				// The root object holds the skill camera, skill world and ball template, found by
				// child path below.
				m_rootEffectObject = battleSkillMgr.SearchBundleEffectObject (bundleKey);

				//========================================				
				if (m_rootEffectObject == null) {
					// Without an effect object the constant damage is applied at once and the step
					// returns, so the skill still takes effect without any camera swap or
					// animation.
					EventEnemyDamage ();					
					return;
				}
				
				// AEVリスナセット
				SetupAEVListener (m_rootEffectObject);

				// 再生!!
				m_rootEffectObject.SetActive (true);
				// The animation events raised during playback arrive in EventFuncSpAction as
				// strings whose number after '-' selects a handler.
				m_rootEffectObject.animation.Play ();
				
				// カメラを取得
				string rootName = "EF_CH_WizUltimate";
				// Child paths are built from rootName, so the camera is expected at
				// "<root>_offset/<root>_Camera".
				GameObject camObj = m_rootEffectObject.transform.FindChild (rootName+"_offset/"+rootName+"_Camera").gameObject;
				if (camObj != null) {
					camObj.SetActive (true);					
					EL_Singleton<GameManager>.GetInstance ().BattleCamera.gameObject.SetActive (false);
					m_exCamera = camObj.GetComponentInChildren<Camera>();	
					if(m_exCamera!=null){
						EL_Singleton<DeckManager>.I.SetExternalCamera(m_exCamera);
					}
					if(m_exCamera != null){
						EL_Singleton<PostEffectController>.I.Register(m_exCamera);
					}
				}

				// ワールドを取得
				GameObject worldObj = m_rootEffectObject.transform.FindChild (rootName+"_offset/"+rootName+"_3D_SkillWorld").gameObject;
				if (worldObj != null) {
					worldObj.SetActive (true);
				}					
				
				// 元になるボール
				m_chargeBallObjBase = m_rootEffectObject.transform.FindChild (rootName+"_offset/"+rootName+"_2DFace_kirakira").gameObject;					
			};
			m_commandList.Add (command);
		}
		
		/// <summary>エフェクト：各カードに「ラヴ確率一倍モード」エフェクトを付ける</summary>
		private void EventLegendMode()
		{
			// Every deck card gets a mode effect chosen by its attribute.
			List<Card> cardList = EL_Singleton<DeckManager>.GetInstance ().GetCardList();
			foreach(Card card in cardList)
			{
				// Fire is the default, so any attribute not listed below gets the fire effect.
				string augObjKey = "LG_Mode_Fire";
				switch(card.param.attr)
				{
				case (int)Card.Attribute.FIRE:
					augObjKey = "LG_Mode_Fire";	
					break;
				case (int)Card.Attribute.WATER:
					augObjKey = "LG_Mode_Water";	
					break;
				case (int)Card.Attribute.THUNDER:
					augObjKey = "LG_Mode_Thunder";	
					break;
				case (int)Card.Attribute.DARK:
					augObjKey = "LG_Mode_Dark";	
					break;
				case (int)Card.Attribute.LIGHT:
					augObjKey = "LG_Mode_Light";	
					break;
				}
				
				// 同じオブジェクトを削除
				Transform sameObj = card.CardBody.transform.FindChild(augObjKey+"(Clone)");
				// Unity names instantiated objects with a "(Clone)" suffix, so this finds an
				// effect left from an earlier call and removes it to avoid stacking two on one
				// card.
				if(sameObj != null)
				{
					UnityEngine.Object.Destroy(sameObj.gameObject);
				}
				
				// The prefab is loaded from Resources on each call and parented under the card
				// body.
				GameObject augObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Battle/Effect/"+augObjKey));
				augObj.transform.parent = card.CardBody.transform;
				augObj.transform.localPosition = new Vector3(0,10,EFFECT_ROOT_POS);
				augObj.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);	
			
				// Tracked so EventRemoveUI or EventFinishSkill can destroy it.
				m_overChargeObjList.Add(augObj);
				
				card.SetupAdvancedSpecialSkillOkEffect();
			}
		}
		/// <summary>エフェクト：あつまるボール</summary>
		private void EvnetBallAnim()
		{
			// チャージ中に消される場合を懸念して
			if (m_chargeBallObjBase == null) {
				// Each guard returns without spawning balls if its object is missing.
				return;
			}
			
			if(m_rootEffectObject == null){
				return;
			}

			// カメラが回転するのでワールド座標を得る必要あり
			Transform locator = m_rootEffectObject.transform.FindChild("EF_CH_WizUltimate_offset/Locator");
			if(locator == null){
				return;
			}			

			Camera uiCam = EL_Singleton<GameManager>.GetInstance().UICamera;
			// The locator is converted from world space to screen space through the skill camera,
			// then back to world space through the UI camera. The result is where the locator
			// appears on screen, which the balls can fly to.
			Vector3 to = locator.position;
			to = m_exCamera.WorldToScreenPoint(to);
			to = uiCam.ScreenToWorldPoint (to);

			List<Card> cardList = EL_Singleton<DeckManager>.GetInstance ().GetCardList();
			foreach(Card card in cardList)
			{
				GameObject ballObj = (GameObject)Instantiate (m_chargeBallObjBase);
				ballObj.transform.parent = m_rootEffectObject.transform;
				Vector3 from = card.gameObject.transform.position;
				// Each ball starts at its card's position, moved 10 units lower on z.
				ballObj.transform.position = new Vector3(from.x, from.y, from.z - 10f);
				ballObj.SetActive(true);
				
				// 移動
				iTween.MoveTo(ballObj, iTween.Hash("islocal", false, "delay", 0.2f, "position", to, "time", 1.5f, "easetype", iTween.EaseType.easeInOutQuart));
			}
		}
		/// <summary>エフェクト：ラヴ確率UP削除</summary>
		private void EventRemoveUI()
		{
			// UI leaves over 0.5 seconds while the mode effects are destroyed.
			EscapeBattleUI(0.5f);
			
			foreach(GameObject obj in m_overChargeObjList)
			{
				Object.Destroy(obj);
			}
			// Clearing the list lets EventLegendMode fill it again on a later run.
			m_overChargeObjList.Clear ();
		}
		/// <summary>エフェクト：ダメージ固定値スキル付与</summary>
		private void EventEnemyDamage()
		{
			// Enemies with no param or already dead are skipped; each remaining enemy gets
			// LIGHT-attribute constant damage equal to the card's attack cast to int.
			Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().enemys;
			foreach(Enemy enemy in enemys)
			{
				if (enemy.param == null || enemy.IsDead()) {
					continue;
				}

				Enemy.Damage dmg = new Enemy.Damage();
				dmg.attr = (int)Card.Attribute.LIGHT;
				dmg.val = (int)_card.param.attack;
				enemy.AddExternalConstDamage(dmg);
			}
		}
		/// <summary>エフェクト：アビリティ表示削除 && Legendモード表示削除</summary>
		private void EventFinishSkill()
		{
			// レジェンドモード削除
			List<Card> cardList = EL_Singleton<DeckManager>.GetInstance ().GetCardList();
			foreach(Card card in cardList)
			{
				// The mode effect is removed from every deck card through the card's own method.
				card.DestroyLegendModeEffect();
			}
			
			ReturnBattleUI(0.5f);
			
			// 背景色元に戻す
			ReturnBgColor(new Color(0.0f, 0.0f, 0.0f),
			              DEFAULT_RETURN_WAIT_TIME,
			              DEFAULT_RETURN_WAIT_TIME);
			
			
			EL_Singleton<BattleField>.I.ShowBattleField();
			// Battle camera and external camera are restored here because this event ends the
			// effect.
			EL_Singleton<GameManager>.I.BattleCamera.gameObject.SetActive (true);
			EL_Singleton<DeckManager>.I.ResetExternalCamera();
			
			// 前に実行したときの残骸がまだ残っている可能性あり
			foreach(GameObject obj in m_overChargeObjList)
			{
				// Null check is needed because the objects may already have been destroyed by
				// EventRemoveUI or another Destroy.
				if(obj != null){
					Object.Destroy(obj);
				}
			}
			
			// 情報削除
			m_rootEffectObject = null;
		}
		/// <summary>オブジェクト受け渡しリセット</summary>
		public override void OnSoftwareReset ()
		{					
			for(int i=0; i<m_commandList.Count; ++i){
				// Pushing every invoke time to float.MaxValue means pending commands can no longer
				// reach their time and fire after the reset.
				m_commandList[i].invokeTime = float.MaxValue;
			}
			
			if(m_rootEffectObject != null){
				Object.Destroy(m_rootEffectObject);
			}
			
			base.OnSoftwareReset ();
		}
		/// <summary>AEVイベント取得</summary>
		public override void EventFuncSpAction(string value){
			
			if(string.IsNullOrEmpty(value)){
				return;
			}
			
			// The value must contain '-' followed by an integer; for example "X-3" gives 3 and
			// runs EventEnemyDamage. Numbers outside 0 to 4 do nothing, and int.Parse throws on
			// non-numeric text.
			string[] vals = value.Split('-');
			int no = int.Parse(vals[1]);
			
			switch(no)
			{
			case 0:
				EventLegendMode();
				break;
			case 1:
				EvnetBallAnim();
				break;
			case 2:
				EventRemoveUI();
				break;
			case 3:
				EventEnemyDamage();
				break;
			case 4:
				EventFinishSkill();
				break;
			}
		}
		
	}	
	/// <summary>固有スキル クラス：基本デバフ</summary>
	private partial class SpecialSkill_WeakenAttack : SpecialSKill_CmdBase
	{
		#region 定数
		/// <summary>スキル発動タイミング</summary>
		private const float INVOKE_TIME_PREACTION = 0.0f;
		/// <summary>エフェクト開始：敵ラストエフェクト</summary>
		private const float INVOKE_TIME_EFFECT_ENEMYLAST = 5.8f;
		/// <summary>ダメージ</summary>
		private const float INVOKE_TIME_DAMAGE = 3.4f;
		/// <summary>効果処理</summary>
		private const float INVOKE_TIME_BUFF = 6.2f;
		/// <summary>スキル発動演出終了タイミング</summary>
		private const float INVOKE_TIME_END = 6.5f;
		
		/// <summary>カメラ：ターゲットへ移動</summary>
		private const float INVOKE_TIME_CAMERA_TARGET = 1.7f;
		/// <summary>カメラ：元に戻す</summary>
		private const float INVOKE_TIME_CAMERA_DEFAULT = 4.6f;
		
		#endregion
		
		/// <summary>エフェクトカメラオブジェクト</summary>
		private GameObject m_camObj;
		/// <summary>カメラポジション最初</summary>
		private float m_cameraDefaultPosX = 0.0f;
		/// <summary>カメラポジションターゲット</summary>
		private float m_cameraLocatorPosX = 0.0f;
		/// <summary>ターゲットリスト</summary>
		private List<Enemy> m_targetList = new List<Enemy>();

		/// <summary>コンストラクタ</summary>
		public SpecialSkill_WeakenAttack(Card card)
			:base (card)
		{
		}
		/// <summary>アクション前に選出する必要がある場合に呼ばれます</summary>
		protected override void PreCalculate (Card card)
		{
			// Targets are chosen before the commands run, so damage, effects and debuff all act on
			// this same list.
			EnemyManager enemyMgr = EL_Singleton <EnemyManager>.GetInstance ();
			SkillData skillData = card.param.spSkillData;
			
			// A new list on each call keeps targets from an earlier use out of this one.
			m_targetList = new List<Enemy>();
			// With the All target, every living non-null enemy is taken and m_cameraLocatorPosX
			// keeps its previous value (0 at first).
			if(skillData.target == (int)SkillData.Target.All)
			{
				// 全員
				Enemy[] enemys = enemyMgr.GetAllEnemy();
				foreach(Enemy enemy in enemys)
				{
					if (enemy != null && !enemy.IsDead()) {
						// 死んでない為
						m_targetList.Add (enemy);
					}
				}
			}
			else
			{
				// 単体位置調整の為探す
				Enemy target = card.GetFinalTarget ();
				// The single target is added without a death check, and its x position becomes
				// where the camera moves at 1.7 seconds.
				m_targetList.Add (target);
				m_cameraLocatorPosX = target.transform.position.x;
			}
		}
		/// <summary>コマンド作成</summary>
		protected override void CreateCommandList ()
		{
			// アセットバンドル読み込み
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance ();
			// Only clearing happens here; CommandPreAction adds the bundle when it runs at time 0.
			battleSkillMgr.ClearBundleResourceList ();
			
			// ========================================================
			// スキル発動演出前処理
			SpCommand command = new SpCommand ();
			// Commands are added out of time order; by invoke time they run as pre-action 0,
			// camera-to-target 1.7, damage 3.4, camera-back 4.6, enemy-last 5.8, debuff 6.2, end
			// 6.5.
			command.invokeTime = INVOKE_TIME_PREACTION;
			command.funcAction = CommandPreAction;
			m_commandList.Add (command);
			
			// =================================================================
			// 敵ラストエフェクトを生成
			command = new SpCommand ();
			command.invokeTime = INVOKE_TIME_EFFECT_ENEMYLAST;
			command.funcAction = CommandEnemyLastEffect;
			m_commandList.Add (command);
			
			// =================================================================
			// ダメージ
			command = new SpCommand ();
			command.invokeTime = INVOKE_TIME_DAMAGE;
			command.funcAction = CommandDamage;
			m_commandList.Add (command);

			// =================================================================
			// スキル
			command = new SpCommand ();
			command.invokeTime = INVOKE_TIME_BUFF;
			command.funcAction = CommandBuff;
			m_commandList.Add (command);
			
			// =================================================================
			// 演出消す
			command = new SpCommand ();
			command.invokeTime = INVOKE_TIME_END;
			command.funcAction = CommandEnd;
			m_commandList.Add (command);
			
			// =================================================================
			// カメラ移動：ターゲット
			command = new SpCommand ();
			command.invokeTime = INVOKE_TIME_CAMERA_TARGET;
			command.funcAction = CommandCameraMoveTarget;
			m_commandList.Add (command);
			
			// =================================================================
			// カメラ移動：デフォルト位置
			command = new SpCommand ();
			command.invokeTime = INVOKE_TIME_CAMERA_DEFAULT;
			command.funcAction = CommandCameraMoveDefault;
			m_commandList.Add (command);
		}
		/// <summary>スキル発動演出前処理</summary>
		private void CommandPreAction()
		{
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance ();

			//バンドルキー
			string bundleKey = "EF_CH_WeakenAttack_6zmjyj8z";
			
			GameManager gameMgr = EL_Singleton<GameManager>.I;
			if(gameMgr.IsDefender() || gameMgr.IsSingle3dBattle()){
				EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(false);
			}
			
			battleSkillMgr.MakeBundleResourceList (bundleKey, false);
			// The bundle is registered on the line above, so this lookup can find its root object.
			m_rootEffectObject = battleSkillMgr.SearchBundleEffectObject(bundleKey);

			//========================================				
			if (m_rootEffectObject == null) {
				// Returning here leaves m_camObj unset, so both camera moves return early and
				// CommandEnd only restores the enemy UI flag.
				return;
			}
			
			// エフェクトカメラ
			m_camObj = battleSkillMgr.SearchAndInstantiate ("EF_CH_WeakenAttack_cam");
			// Each spawned object gets the listener, so events from its animation can reach this
			// skill.
			SetupAEVListener (m_camObj);
			m_camObj.SetActive (true);
			
			// プレイヤー固定エフェクト生成
			GameObject playerObj = battleSkillMgr.SearchAndInstantiate ("EF_CH_WeakenAttack_CharaALL");
			SetupAEVListener (playerObj);
			playerObj.SetActive (true);
			
			// スキルワールド：エフェクト
			GameObject worldObj = battleSkillMgr.SearchAndInstantiate ("EF_CH_WeakenAttack_SkillWorld");	
			SetupAEVListener (worldObj);
			worldObj.SetActive (true);

			
			// 魔法陣エフェクト：add
			foreach(Enemy target in m_targetList)
			{
				// スキルワールド：エフェクト
				GameObject eneObj = battleSkillMgr.SearchAndInstantiate ("EF_CH_WeakenAttack_Enemy");	
				SetupAEVListener (eneObj);
				// One enemy effect is spawned at each target's position.
				eneObj.transform.position = target.transform.position;
				eneObj.SetActive (true);
			}
			

			// テクスチャ貼る
			Renderer chara = playerObj.transform.FindChild ("EF_CH_WeakenAttack_CharaALL_offset/Chara/chara_card").GetComponent<Renderer> ();
			// The card's big texture goes on material 0 only when the renderer has at least one
			// material.
			if (chara != null && chara.materials != null && chara.materials.Length > 0) {
				chara.materials [0].SetTexture ("_MainTex", _card.param.bigTexture);
			}		

			
			// スキル用カメラセット
			m_cameraDefaultPosX = m_camObj.transform.position.x;
			// The skill camera becomes the external camera and is registered for post effects,
			// with the special-skill layer culled.
			Camera cam = m_camObj.GetComponentInChildren<Camera>();
			if(cam != null)
			{
				EL_Singleton<DeckManager>.I.SetExternalCamera(cam);
				EL_Singleton<PostEffectController>.I.Register(cam);
				Utils.DisableCullingMaskForSpecialSkillLayer(cam);
			}
			cam.depth = -1.0f;	// リザルトで

			// 魔法陣調整
			Transform magicCircle = playerObj.transform.FindChild("EF_CH_WeakenAttack_CharaALL_offset/MagicCircle");
			// Only FIRE, WATER and THUNDER get an extra magic-circle object; any other attribute
			// leaves obj null and nothing is attached.
			if(magicCircle != null)
			{
				GameObject obj = null;
				switch(_card.param.attr)
				{
				case (int)Card.Attribute.FIRE:					
					// 赤
					obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Battle/Effect/MahoujinFire"));
					break;
				case (int)Card.Attribute.WATER:					
					// 緑
					obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Battle/Effect/MahoujinWater"));
					break;
				case (int)Card.Attribute.THUNDER:
					// 青
					obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Battle/Effect/MahoujinThunder"));
					break;
				}
				
				if(obj != null)
				{
					obj.transform.parent = magicCircle;	
					// Scaled to 0.04 with zero local position and rotation so it sits on the
					// MagicCircle child.
					obj.transform.localScale = new Vector3(0.04f,0.04f,0.04f);
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localEulerAngles = Vector3.zero;
				}
			}
			

			// UI非表示
			StarEffectUI ();
		}
		/// <summary>敵ラストエフェクトを生成</summary>
		private void CommandEnemyLastEffect()
		{
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance ();

			foreach(Enemy target in m_targetList)
			{					
				// Targets with HP at or below 0 or already dead get no effect, so enemies killed
				// by the 3.4-second damage are skipped.
				if(target.param.currentHp > 0 && !target.IsDead())
				{				
					// 敵ラストを生成
					GameObject lastObj = GenerateWeakenAttrEffect(_card.param.spSkillData.MakeAttributeBit());
					if(lastObj != null)
					{
						SetupAEVListener(lastObj);
						Vector3 pos = target.transform.position;
						// The effect is shifted a tenth of the target's x toward zero: x of 20
						// becomes 18, x of -10 becomes -9.
						float x = -(target.transform.position.x / 10.0f);
						lastObj.transform.position = new Vector3(pos.x+x, pos.y, pos.z);
						lastObj.SetActive(true);
					}
				}
			}	
		}
		/// <summary>ダメージ</summary>
		private void CommandDamage()
		{
			EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance ();
			SkillData skillData = _card.param.spSkillData;
			
			foreach(Enemy target in m_targetList)
			{
				// ダメージ
				int plusAtk = 0;
				// Attack buff values are fetched fresh for each target inside the loop.
				float plusAtkRate = 0.0f;
				_card.GetAttackUpBuff(out plusAtkRate, out plusAtk);
				
				// タイプ
				SkillData paramUp = _card.CalcSpecialSkillParamUp(SkillData.Type.WeakenAttack);
				// The skill value is the card's SSParam plus the bonus, never below 0.
				int atkPlus = Mathf.Max (SSParam + paramUp.param, 0);
				int finalAtk = 0;
				// For percent skills the card's final attack is used and the rate gains (atkPlus -
				// 100) / 100. For example, 150 adds 0.5 and 80 adds -0.2. Otherwise atkPlus itself
				// is the attack value.
				if (skillData.paramType == SkillData.PARAM_PERCENT) {
					finalAtk = _card.CalcFinalAdvAttack ();
					plusAtkRate += (atkPlus-100)/100f;
				} else {
					finalAtk = atkPlus;
				}
				
				// 技のダメージ
				_card.targetCount = 1;
				// The damage parameters are built with the Attack type and the card's attribute.
				SkillData.ContructParam param = enemyMgr.MakeSpSkillDamageParam (_card,
				                                                                 target,
				                                                                 _card.param.attr,
				                                                                 finalAtk,
				                                                                 plusAtkRate,
				                                                                 plusAtk,
				                                                                 atkPlus,
				                                                                 0,
				                                                                 SkillData.Type.Attack);
				// Damage is added for each target in the list.
				target.AddSSDamage(param, true);
			}
		}
		/// <summary>効果</summary>
		private void CommandBuff()
		{
			SkillData skillData = _card.param.spSkillData;

			// DEFパラメータ
			SkillData paramUp = _card.CalcSpecialSkillParamUp(SkillData.Type.WeakenAttack);
			
			// 全員へ効果を与える
			foreach(Enemy target in m_targetList)
			{
				// Targets with no param or already dead are skipped, so an enemy killed by the
				// damage step gets no debuff.
				if(target.param != null && !target.IsDead())
				{
					// Strength is SSParam3 plus bonus and the turn count is SSParam2 plus bonus,
					// each at least 1: 0 plus 0 gives 1, 2 plus 1 gives 3.
					target.SetupBuff(Enemy.BuffType.AttrWeaken,						                 
					                 Mathf.Max (SSParam3 + paramUp.param3, 1),											// HP割合(攻撃力や与ダメなど)
					                 skillData.paramType,                                                                   // MJのPL化によって神姫でも固有スキルからターン設定に変更できる
					                 skillData.MakeAttributeBit(),                                                          // スキルの属性
					                 Mathf.Max (SSParam2 + paramUp.param2, 1),										        // ターン
					                 0,
					                 0, 0, 0, 0, 0, 0);
				}
			}

			// このタイミングで色を戻す、演出が無いので
			ReturnBgColor(new Color(0.0f,0.0f,0.0f),
			              DEFAULT_RETURN_WAIT_TIME,
			              DEFAULT_RETURN_WAIT_TIME);
		}
		/// <summary>演出消す</summary>
		private void CommandEnd()
		{
			// バトルフィールドを元に戻す
			GameManager gameMgr = EL_Singleton<GameManager>.I;
			// The enemy UI flag is restored before the null check, so it comes back even when the
			// effect never loaded.
			if(gameMgr.IsDefender() || gameMgr.IsSingle3dBattle()){
				EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag(true);
			}
			
			// 既に問題が無くなっていた場合の対応
			if (m_rootEffectObject == null) {
				// m_rootEffectObject is set to null below, so a second call returns here.
				return;
			}
			
			// エフェクトカメラ削除
			Destroy (m_camObj);
			
			// 情報削除
			m_rootEffectObject = null;
			
			// UIも戻す
			ReturnBattleUI(0.5f);
			// Battlefield, battle camera and external camera are restored, undoing
			// CommandPreAction and StarEffectUI.
			EL_Singleton<BattleField>.I.ShowBattleField();
			EL_Singleton<GameManager>.GetInstance ().BattleCamera.gameObject.SetActive (true);
			EL_Singleton<DeckManager>.I.ResetExternalCamera();
		}

		/// <summary>カメラ移動：ターゲットへ移動</summary>
		public void CommandCameraMoveTarget()
		{
			if(m_camObj == null){
				return;
			}
			
			// Only world x is tweened to the target's x over DEFAULT_RETURN_WAIT_TIME; y and z
			// stay as they are.
			iTween.MoveTo(m_camObj, iTween.Hash("time", DEFAULT_RETURN_WAIT_TIME, "x", m_cameraLocatorPosX, "islocal", false, "absoluteapply", true));
		}
		/// <summary>カメラ移動：元にもどす</summary>
		public void CommandCameraMoveDefault()
		{
			if(m_camObj == null){
				return;
			}
			
			// Moves back to the x recorded in CommandPreAction.
			iTween.MoveTo(m_camObj, iTween.Hash("time", DEFAULT_RETURN_WAIT_TIME, "x", m_cameraDefaultPosX, "islocal", false, "absoluteapply", true));
		}

		/// <summary>AEVイベント取得</summary>
		public override void EventFuncSpAction(string value){
			if(string.IsNullOrEmpty(value)){
				return;
			}
			
			string[] vals = value.Split('-');
			int no = int.Parse(vals[1]);
		}
		
		/// <summary>オブジェクト受け渡しリセット</summary>
		public override void OnSoftwareReset ()
		{			
			// Both the root effect and the separately instantiated camera object are destroyed,
			// since one is not found under the other here.
			if(m_rootEffectObject != null){
				Destroy(m_rootEffectObject);
			}	
			if(m_camObj != null)
			{
				Destroy (m_camObj);
			}
			base.OnSoftwareReset ();
		}
		
		/// <summary>スキル発動告知UI</summary>
		private void StarEffectUI()
		{
			// Battle camera off, UI out over 0.5 seconds and background darkened over 0.18
			// seconds; CommandBuff and CommandEnd undo these.
			EL_Singleton<GameManager>.GetInstance ().BattleCamera.gameObject.SetActive (false);
			EscapeBattleUI (0.5f);
			// 背景色を暗くする
			ChangeBgColor(EL_Singleton<GameManager>.GetInstance().defaultMulBGColor, 
			              new Color(0.0f,0.0f,0.0f),
			              0.18f,
			              "RemoveBattleMap");
		}
	}	
	#endregion
}
