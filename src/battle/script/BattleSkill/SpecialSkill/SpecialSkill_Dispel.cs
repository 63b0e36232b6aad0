/*
 * Plays a dispel that strips states from enemies one at a time. Each instance randomly picks the
 * Right or Left camera, and that choice indexes the card position, camera position, camera
 * rotation, enemy rotation and large-image position tables. SetupAction builds the enemy target
 * list, and Action then hits one enemy every 0.5 seconds with a bit flag built from the skill
 * parameter, any charge parameter and the awakening bonus.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 特殊スキル：消散
/// </summary>
class SpecialSkill_Dispel : SpecialSkill_Base
{
	protected enum CameraType
	{
		Right,
		Left,
		SSRare,
		Max
	}
	
	private int enemytargetCount = 0;
	/// <summary>
	/// Range(0, 2) yields 0 or 1, so this initializer picks only Right or Left, never SSRare.
	/// </summary>
	private SpecialSkill_Dispel.CameraType _cameraType = (UnityEngine.Random.Range(0, 2) == 0) ? SpecialSkill_Dispel.CameraType.Right : SpecialSkill_Dispel.CameraType.Left;
	private List<Enemy> _targetList = new List<Enemy>();
	
	public SpecialSkill_Dispel(Card card) : base(card){}
	
	
	protected override void MoveWindowStart()
	{
		base.MoveWindowStart(true);
	}
	
	protected override void MoveCardStart()
	{
		switch (this._cameraType)
		{
		case CameraType.Right:
			base.MoveCardStart(0.5f, 0.5f, new Vector3(-90f, 1860f, -100f));
			break;
		case CameraType.Left:
			base.MoveCardStart(0.5f, 0.5f, new Vector3(60f, 1760f, -100f));
			break;
		case CameraType.SSRare:
			base.MoveCardStart(0.5f, 0.5f, new Vector3(-32f, 1930f, -100f));
			break;
		}
	}
	
	protected override void MoveCameraStart()
	{
		float num = 1.5f;
		
		//スキルを発動するキャラ画像を全部見れるような座標にカメラを配置する
		//カメラの座標
		Vector3[] cameras_pos = new Vector3[] { 
			new Vector3(8f, 5f, -7f), 
			new Vector3(-7f, 3f, -7.47f), 
			new Vector3(5f, -1.8f, -16f)
		};
		//カメラの角度
		Vector3[] cameras_angle = new Vector3[] { 
			new Vector3(30f, -50f, 0f), 
			new Vector3(13.8f, 44.69f, 0f), 
			new Vector3(5f, 343f, 20f) 
		};
		//エネミーの角度
		float[] enemy_angle = new float[]
		{
			-28f,
			50f,
			346f
		};
		// Extension enemies move every camera position farther out while the angles stay the same;
		// all three tables are indexed by camera type 0 to 2.
		if (EL_Singleton<EnemyManager>.I.IsExtensionEnemy())
		{
			//敵とカードの被りを減らすため拡張用
			cameras_pos = new Vector3[]
			{
				new Vector3(10.43f, 6.83f, -9.04f),
				new Vector3(-10.73f, 4.3f, -11.15f),
				new Vector3(6.22f, -1.43f, -19.99f)
			};
		}
		
		iTween.EaseType easeType = iTween.EaseType.easeInOutExpo;
		//カメラを移動
		iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash(new object[]
		{
			"position", cameras_pos[(int)this._cameraType],
			"time", num,
			"easetype", easeType,
			"absoluteapply", true
		}));
		
		//カメラを回転
		iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash(new object[]
		{
			"rotation", cameras_angle[(int)this._cameraType],
			"time", num,
			"easetype", easeType,
			"absoluteapply", true
		}));
		
		//敵を回転
		EL_Singleton<EnemyManager>.GetInstance().RotateEnemy(enemy_angle[(int)this._cameraType], 1.5f, easeType);
	}
	
	protected override Vector3 GetMahoujinPos()
	{
		return new Vector3(0.82f, -0.8f, -10.84f);
	}
	
	protected override void SetupCharaBigPos()
	{
		//revised CardCharaBig's pos.
		Vector3[] cardCharaBigPositions = new Vector3[] { 
			new Vector3(2f, 0f, -3.5f), 
			new Vector3(0.25f, -1f, -2f),
			new Vector3(3.7f, -2.5f, -11.9f)
		};
		this._card.CardCharaBig.transform.position = cardCharaBigPositions[(int)this._cameraType];
		this._card.CardCharaBig.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
	}	
	
	protected override void SetupAction()
	{
		this._targetList = base.CreateEnemyStatusTargetList();
		this._counter = 0.5f;
	}
	
	/// <summary>
	/// Each 0.5-second tick dispels the next enemy; after the last one the wait becomes 2 seconds,
	/// and only then is true returned. For 3 enemies the hits land at 0.5, 1.0 and 1.5 seconds and
	/// the skill finishes at 3.5. An empty list keeps returning false.
	/// </summary>
	protected override bool Action()
	{
		if (this._targetList.Count == 0)
		{
			return false;
		}
		
		this._counter -= Time.deltaTime;
		if (this._counter <= 0f)
		{
			if (this._targetList.Count <= this.enemytargetCount)
			{
				return true;
			}
			Enemy enemy = this._targetList[this.enemytargetCount];
			enemy.OnAttackDispel(SpecialSkill_Dispel.GetDispelBitFlagAddConditionAndAwakeParam(this._card.GetSpSkillData(), this._card), this._card);
			this.enemytargetCount++;
			this._counter = 0.5f;
			if (this._targetList.Count <= this.enemytargetCount)
			{
				this._counter = 2f;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The card move switches straight to the Mahoujin state.
	/// </summary>
	protected override void UpdateMoveCard()
	{
		this.SetState(State.Mahoujin);
	}
	
	/// <summary>
	/// A zero parameter yields int.MaxValue, every bit except the sign bit; otherwise the awakening
	/// param is ORed in, so 5 with awake 2 gives 7.
	/// </summary>
	public static int GetSSAddAwakeDispelBitFlag(int ssParam = 0, SkillData awakeData = null)
	{
		if (ssParam == 0)
		{
			return int.MaxValue;
		}
		if (awakeData == null)
		{
			return ssParam;
		}
		return ssParam | awakeData.param;
	}

	/// <summary>
	/// Uses the condition-based parameter until the charge is complete, then the stored charge
	/// parameter. It ORs in the first additional value computed from the charge parameter and
	/// applies the awakening rule, so a combined 0 still becomes int.MaxValue.
	/// </summary>
	public static int GetDispelBitFlagAddConditionAndAwakeParam(SkillData spSkillData, Card spSkillCard)
	{
		Card.SpSkillParam spSkillParam;
		if (!spSkillCard.param.isChargeComplete)
		{
			spSkillParam = spSkillCard.GetSpSkillParamByCondition();
		}
		else
		{
			spSkillParam = spSkillCard.param.chargeParam;
		}
		int[] array = spSkillCard.CalculateAdditionalSSParamValues(spSkillData, spSkillCard.param.chargeParam);
		int ssParam = spSkillParam.param | array[0];
		return SpecialSkill_Dispel.GetSSAddAwakeDispelBitFlag(ssParam, spSkillCard.CalcSpecialSkillParamUp(SkillData.Type.Dispel));
	}
}
