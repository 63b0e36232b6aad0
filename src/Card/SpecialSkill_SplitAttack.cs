/*
 * Runs the Split Attack special skill as a list of timed commands, one chain per attribute, main
 * or sub. Each chain loads an effect, picks a main target and damages it, then sends bullets left
 * and right from that slot toward its neighbours. Hit effects and a second damage pass are then
 * applied to those neighbours. Every frame, Update moves the bullets. Animation events can re-aim
 * the effects or hide and show the field, and CommandEnd or OnSoftwareReset destroy everything
 * built under the root effect object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public partial class Card : Character {
	private partial class SpecialSkill_SplitAttack : SpecialSKill_CmdBase {

		/// <summary>
		/// Adds five SpCommands for one WorkData, each scheduled at the matching timelineValues
		/// slot. Later commands read fields that earlier ones fill: the target index, the split
		/// lists and moveDataList. The time slots must therefore keep that order.
		/// </summary>
		private void CreateCommand(WorkData data) {
			var eneMan = EnemyManager.GetInstance();
			var skillMan = BattleSkillManager.GetInstance();

			// エフェクト生成.
			{
				// Loads the attribute's Main or Sub effect and parents it at the origin of the
				// root effect object.
				var cmd = new SpCommand();
				cmd.invokeTime	= data.timelineValues[0];			// 攻撃モーションへ移行.
				cmd.funcAction	= () => {
					string assetName = GetAssetBundleName(data.attr);
					if( data.isMain == true ) {
						assetName += "/Main";
					} else {
						assetName += "/Sub";
					}
					data.effect = skillMan.SearchAndInstantiate(assetName);

					if( data.effect != null ) {
						Transform tf = data.effect.transform;
						tf.parent		= m_rootEffectObject.transform;
						tf.localPosition	= Vector3.zero;
					}
				};
				m_commandList.Add(cmd);
			}

			// ターゲットを決める.
			{
				var cmd = new SpCommand();
				cmd.invokeTime	= data.timelineValues[1];			// 攻撃エフェクト配置タイミング.
				cmd.funcAction	= () => {
					// A target set earlier by an animation event is kept. With no enemy, a middle
					// slot is used instead: 5 enemies give ceil(2.5) − 1 = 2, and 0 enemies give
					// 0.
					if( data.targetEnemy == null ) {
						data.targetEnemy	= _card.GetFinalTarget( data.attr );
						if( data.targetEnemy != null ) {
							data.targetIndex = EnemyManager.I.FindEnemyIndex( data.targetEnemy );
						} else {
							// 敵がいない時は中央の位置にエフェクトを配置して何事もなく処理していく.
							data.targetIndex = Mathf.Max( Mathf.CeilToInt(EnemyManager.I.EnemyNum*0.5f)-1, 0 );
						}
					}

					// The main target takes SSParam damage right away. The split neighbours are
					// worked out from its slot.
					if( data.targetEnemy != null ){
						AddSSDamage( data.targetEnemy, data.attr );
					}
					data.splitTargetEnemyList	= FindEnemyIndexForSplit( data.targetIndex );
					data.splitTargetPosList		= GetSplitTargetPosIndexList( data.targetIndex );
				};
				m_commandList.Add(cmd);
			}

			// 移動開始.
			{
				var cmd = new SpCommand();
				cmd.invokeTime	= data.timelineValues[2];			// 攻撃エフェクト発射位置へ移行.
				cmd.funcAction	= () => {
					if( m_rootEffectObject == null ) {
						return;
					}

					// Positions come from the ENEMY_POS row for the current enemy count. The row
					// index is EnemyNum − 1.
					Vector3 targetPos = eneMan.ENEMY_POS[eneMan.EnemyNum - 1][data.targetIndex];

					for( int i=0; i<data.splitTargetPosList.Count; ++i) {
						Vector3 targetPosSplit = eneMan.ENEMY_POS[eneMan.EnemyNum - 1][data.splitTargetPosList[i]];

						Vector3 fixDir	= targetPosSplit - targetPos;

						// The split point is replaced by a point 1000 units from the local origin
						// along the neighbour direction. The bullet direction below is then aimed
						// from the main slot toward that far point.
						targetPosSplit	= fixDir.normalized *1000.0f;

						MoveData moveData	= new MoveData();

						// 弾用.
						GameObject targetObj	= new GameObject( "move"+i );
						moveData.target			= targetObj.transform;
						moveData.target.parent	= m_rootEffectObject.transform;

						// エフェクト設定.
						moveData.target.localPosition	= targetPos;
						moveData.target.localRotation	= Quaternion.identity;
						moveData.target.localScale		= Vector3.one;

						//-------------------------------------------
						// 弾.
						GameObject bulletObj	= skillMan.SearchAndInstantiate( GetAssetBundleName(data.attr)+"/Bullet" );
						if( bulletObj != null ) {
							bulletObj.SetActive(true);

							Transform bulletTf		= bulletObj.transform;
							bulletTf.parent			= targetObj.transform;
							bulletTf.localPosition	= Vector3.zero;

							// 回転させる.
							Vector3 dirVec 		= (targetPosSplit - targetPos).normalized;
							// The bullet is rotated by the angle between its direction and
							// Vector3.back, about their cross product. A direction equal to
							// Vector3.back gives zero and keeps identity.
							float angle			= Mathf.Acos( Vector3.Dot(dirVec, Vector3.back) ) * Mathf.Rad2Deg;
							if( angle > 0.0f ) {
								Vector3 cross		= Vector3.Cross(dirVec, Vector3.back);
								bulletTf.localRotation	= Quaternion.AngleAxis(angle, cross);
							} else {
								bulletTf.localRotation	= Quaternion.identity;
							}

							moveData.dir	= dirVec;
							moveData.rot	= bulletTf.localRotation;
						}

						// One MoveData is added per split slot, in the same order as
						// splitTargetPosList. The hit step reads moveDataList by that same index.
						data.moveDataList.Add( moveData );
					}
				};
				m_commandList.Add(cmd);
			}

			// ヒットエフェクト.
			{
				var cmd = new SpCommand();
				cmd.invokeTime	= data.timelineValues[3];			// ヒットエフェクト呼び出し.
				cmd.funcAction	= () => {
					// A hit effect is placed at each split slot, turned like its bullet.
					for( int i=0; i<data.splitTargetPosList.Count; ++i) {
						Vector3 targetPos = eneMan.ENEMY_POS[eneMan.EnemyNum - 1][data.splitTargetPosList[i]];

						GameObject hitObj		= skillMan.SearchAndInstantiate( GetAssetBundleName(data.attr) + "/Hit" );
						if( hitObj != null ) {
							hitObj.SetActive(true);
							hitObj.transform.localPosition	= targetPos;
							hitObj.transform.localRotation	= data.moveDataList[i].rot;
						}
					}
				};
				m_commandList.Add(cmd);
			}

			// ダメージ出す.
			{
				var cmd = new SpCommand();
				cmd.invokeTime	= data.timelineValues[4];			// ダメージを出す.
				cmd.funcAction	= () => {
					// The split damage uses SSParam2 and covers only the living neighbours found
					// earlier.
					AddSSDamageEvent( data.splitTargetEnemyList, data.attr, isLast: false, isSplit: true );
				};
				m_commandList.Add(cmd);
			}
		}

		private void CommandEnd() {
			var gameMan = GameManager.I;
			// 戦闘UI表示
			if( gameMan.IsDefender() == true || gameMan.IsSingle3dBattle() == true ) {
				QuizManager.I.SetEnemyUIActivateFlag(true);
			}

			// エフェクト削除.
			if( m_rootEffectObject != null ) {
				UnityEngine.Object.Destroy(m_rootEffectObject);
				m_rootEffectObject = null;
			}

			ReturnBattleUI( 0.5f );
		}

		/// <summary>
		/// Bullets of both chains move every frame after the base update.
		/// </summary>
		public override void Update() {
			base.Update();

			UpdateMoveData( m_mainAttrData );
			UpdateMoveData( m_subAttrData );
		}

		private void UpdateMoveData( WorkData data ) {
			for( int i=0; i<data.moveDataList.Count; ++i) {
				MoveData	moveData	= data.moveDataList[i];
				// Mover objects are children of the root effect, so once it is destroyed their
				// transforms compare equal to null and are skipped.
				if( moveData.target != null ){
					moveData.target.localPosition += moveData.dir * data.splitMoveSpeed * Time.deltaTime;
				}
			}
		}

		/// <summary>
		/// イベント来てるよ.
		/// </summary>
		public override void EventFuncSpAction( string value ) {
			// The value is expected as "key-command". Only the part after the first '-' is
			// compared, and anything after a second '-' is ignored.
			string[] values		= value.Split('-');

			// '-'で切れた場合は配列の要素数が2になり[0]にはキー、[1]に値が格納される.
			if(values.Length > 1) {
				var cmdName	= values[1];

				if( cmdName == SPECIAL_COMMAND_BGHIDE ) {
					BattleField.I.HideBattleField();
				} else if( cmdName == SPECIAL_COMMAND_BGSHOW ) {
					BattleField.I.ShowBattleField();
				} else if( cmdName == SPECIAL_COMMAND_MAIN_POS ) {
					SetMainTargetAndPosition( m_mainAttrData );
				} else if( cmdName == SPECIAL_COMMAND_SUB_POS ) {
					SetMainTargetAndPosition( m_subAttrData );
				}
			}
		}

		/// <summary>
		/// ターゲットとエフェクト座標の設定.
		/// </summary>
		private void SetMainTargetAndPosition( WorkData data ) {
			// Runs only after the effect exists. It re-picks the target for the attribute and
			// moves the effect to that enemy's slot.
			if( data.effect != null ) {
				data.targetEnemy= _card.GetFinalTarget( data.attr );
				data.targetIndex= EnemyManager.I.FindEnemyIndex( data.targetEnemy );
				data.effect.transform.localPosition	= EnemyManager.I.ENEMY_POS[ EnemyManager.I.EnemyNum - 1 ][ data.targetIndex ];
			}
		}


		/// <summary>
		/// 分岐対象ターゲットの位置取得.
		/// </summary>
		private List<Enemy> FindEnemyIndexForSplit(int mainTargetIndex) {
			var eneMan = EnemyManager.I;

			var enemyList	= new List<Enemy>();

			int leftIndex, rightIndex;
			// indexTbl lists enemy indices for this enemy count in slot order, left to right.
			GetSplitPosIndex(out leftIndex, out rightIndex, eneMan.ENEMY_POS_INDEX_TBL[eneMan.EnemyNum - 1], mainTargetIndex);

			// 左.
			if( leftIndex > -1 && leftIndex < eneMan.EnemyNum ) {
				Enemy leftEnemy = eneMan.GetEnemy(leftIndex);
				if( leftEnemy != null && leftEnemy.IsDead() == false ) {
					enemyList.Add( leftEnemy );
				}
			}
			// 右.
			if( rightIndex > -1 && rightIndex < eneMan.EnemyNum ) {
				Enemy rightEnemy = eneMan.GetEnemy(rightIndex);
				if( rightEnemy != null && rightEnemy.IsDead() == false ) {
					enemyList.Add( rightEnemy );
				}
			}

			return enemyList;
		}

		/// <summary>
		/// ターゲットの位置をリストで取得.
		/// </summary>
		private List<int> GetSplitTargetPosIndexList(int mainTargetIndex) {
			var eneMan	= EnemyManager.GetInstance();

			int leftIndex, rightIndex;
			GetSplitPosIndex(out leftIndex, out rightIndex, eneMan.ENEMY_POS_INDEX_TBL[eneMan.EnemyNum - 1], mainTargetIndex);

			// Always returns two entries, left then right, without the filtering above. This is
			// why the move and hit steps make one bullet and one hit effect per side.
			List<int> list	= new List<int>( 2 );
			list.Add(leftIndex);
			list.Add(rightIndex);

			return list;
		}

		/// <summary>
		/// ターゲット位置取得.
		/// </summary>
		private void GetSplitPosIndex(out int leftIndex, out int rightIndex, int[] indexTbl, int mainTargetIndex) {
			var eneMan	= EnemyManager.GetInstance();
			// For example, with table {1,0,2}, main 0 sits at position 1, giving left 1 and right
			// 2. Main 1 is leftmost, giving left = EnemyNum and right 0. Each search skips the end
			// already handled by its check.
			if( mainTargetIndex == indexTbl[0] ) {
				leftIndex	= eneMan.EnemyNum;
			} else {
				int targetIndex	= Array.FindIndex(indexTbl, 1, indexTbl.Length - 1, (it) => { return it == mainTargetIndex; } );
				leftIndex			= indexTbl[ targetIndex - 1 ];
			}

			if( mainTargetIndex == indexTbl[ indexTbl.Length - 1 ] ) {
				rightIndex	= eneMan.EnemyNum + 1;
			} else {
				int targetIndex	= Array.FindIndex( indexTbl, 0, indexTbl.Length - 1, (it) => { return it == mainTargetIndex; } );
				rightIndex			= indexTbl[ targetIndex + 1 ];
			}
		}

		/// <summary>
		/// アセットバンドル名取得.
		/// </summary>
		private string GetAssetBundleName( int attr ) {
			// Each attribute maps to its own bundle folder. Any other attribute returns "ERROR".
			switch( attr ) {
				case (int)Card.Attribute.FIRE:		return "EF_SplitAttack_Fire_77vktiw6";
				case (int)Card.Attribute.WATER:	return "EF_SplitAttack_Water_ff9orvwe";
				case (int)Card.Attribute.THUNDER:	return "EF_SplitAttack_Thunder_oyszsc9q";
				case (int)Card.Attribute.DARK:		return "EF_SplitAttack_Dark_amss9wqr";
				case (int)Card.Attribute.LIGHT:	return "EF_SplitAttack_Light_x653qo8y";
			}
			return "ERROR";
		}


		private void AddSSDamageEvent( List<Enemy> targetList, int attr, bool isLast, bool isSplit ) {
			// Null or empty lists do nothing. Otherwise each enemy gets the same flags.
			if( targetList != null && targetList.Count > 0 ) {
				for( int i=0,iMax=targetList.Count; i<iMax; ++i ) {
					AddSSDamage( targetList[i], attr, isLast, isSplit );
				}
			}
		}

		private void AddSSDamage( Enemy target, int attr, bool isLast=false, bool isSplit=false ) {
			int mulPow	= 0;
			float val	= 0;
			_card.GetAttackUpBuff( out val, out mulPow );

			// Split hits use SSParam2, and the main hit uses SSParam. In percent mode the
			// parameter is added as a fraction of the final attack: 80 adds 0.8 to the buff value.
			// In value mode the parameter itself is the attack.
			int skillParam	= !isSplit ? SSParam : SSParam2;

			// SSのパラメータタイプ毎の計算
			int ssAttack = 0;
			if( _card.param.spSkillData.paramType == SkillData.PARAM_PERCENT ) {	// 割合
				ssAttack	= _card.CalcFinalAdvAttack();
				val	+= ( (float)(skillParam) * 0.01f );
			} else {
				ssAttack	= skillParam;
			}

			SkillData.ContructParam contructParam =
				EnemyManager.I.MakeSpSkillDamageParam( _card, target, attr, ssAttack, val, mulPow,
					skillParam, 0, SkillData.Type.SplitAttack, Enemy.Damage.EffectType.Invalid );

			// isLast is set after construction, because the maker call does not take it.
			contructParam.isLast	= isLast;
			target.AddSSDamage( contructParam, true );
		}


		/// <summary>
		/// The effect root is destroyed before the base reset runs.
		/// </summary>
		public override void OnSoftwareReset() {
			// エフェクト削除.
			if( m_rootEffectObject != null ) {
				UnityEngine.Object.Destroy(m_rootEffectObject);
				m_rootEffectObject = null;
			}

			// リセット.
			base.OnSoftwareReset();
		}

		// メンバクラス.
		private class WorkData {
			/// <summary>
			/// Holds the state of one attribute chain. The five timeline slots follow the order in
			/// CreateCommand, and targetIndex stays −1 until a target is chosen.
			/// </summary>
			public int attr;
			public bool isMain;
			public float[] timelineValues	= new float[] {0f, 0f, 0f, 0f, 0f };
			public float splitMoveSpeed;
			public int targetIndex			= -1;
			public GameObject effect;
			public Enemy targetEnemy;
			public List<Enemy> splitTargetEnemyList;
			public List<int> splitTargetPosList;
			public List<MoveData> moveDataList	= new List<MoveData>();
		}

		/// <summary>
		/// Describes one moving bullet: the transform Update moves, its unit direction, and the
		/// rotation reused by its hit effect.
		/// </summary>
		private class MoveData {
			public Transform target;
			public Vector3 dir;
			public Quaternion rot;
		}
	}
}
