/*
 * Runs a special skill that strikes enemies and then costs the casting card some of its own HP, as
 * a timed sequence. The constructor picks a random camera variant. That index selects the matching
 * entry in each position, rotation and angle table used for the camera, the card, GetMahoujinPos
 * and the large character. SetupAction spawns a smoke effect on the large character and arms the
 * timer that Action counts down each frame. Action then steps through its states, calling Attack
 * to queue enemy damage and later applying the self-damage, and OnReturn destroys the smoke.
 */
using UnityEngine;

class SpecialSkill_HPReduceAttack : SpecialSkill_Base{
	private enum AttackState {
		None = 0,
		Attack,		//攻撃
		AttackWait,	//攻撃後待ち
		Damage,		//ダメージを与える
		DamageWait,	//ダメージ後待ち
		Finished	//終了
	}
	enum CameraType{
		Normal = 0,	//おまけ演出用
		Front,		//おまけ演出用
		Jump,		//おまけ演出用
		Max
	}
	CameraType _cameraType;

	AttackState attackState;

	float attackCounter = 0.5f;

	private GameObject smoke;
	public SpecialSkill_HPReduceAttack(Card card) : base(card)
	{
		// Random.Range with int arguments excludes the upper bound, so this yields only Normal or
		// Front; the third entry of each table corresponds to Jump.
		_cameraType = (CameraType)Random.Range(0, (int)CameraType.Jump);
	}

	protected override void MoveWindowStart()
	{
		base.MoveWindowStart(true);
	}

	protected override void MoveCardStart()
	{
		// Only Normal and Front move the card; any other camera type leaves the base card movement
		// uncalled.
		switch (_cameraType) {
			case CameraType.Normal:		base.MoveCardStart(0.5f,0.5f, new Vector3(-90,1860,-100));	break;
			case CameraType.Front:		base.MoveCardStart(0.5f,0.5f, new Vector3(60,1760,-100));	break;
		}
	}
	protected override void MoveCameraStart()
	{
		float movetime = 1.5f;

		Vector3[] pos = new Vector3[]{
			new Vector3(8f,5f,-7f),
			new Vector3(-7f,3f,-7.47f),
			new Vector3(8f,5f,-7f),
		};
		Vector3[] rot = new Vector3[]{
			new Vector3(30f,-50f,0f),
			new Vector3(13.8f, 44.69f,0f),
			new Vector3(30f,-50f,0f),
		};
		float[] angleX = new float[]{
			-28f,
			50f,
			36f
		};
		GameManager gm = GameManager.I;
		// Defender and single 3D battles replace only the Front camera position, index 1.
		if (gm.IsDefender() || gm.IsSingle3dBattle())
		{
			pos[1] = new Vector3(-8.87f, 3f, -7.47f);
		}

		// Extension enemies replace the whole position table, which also discards the defender
		// adjustment above; rotations and angles stay the same.
		if (EnemyManager.I.IsExtensionEnemy())
		{
			pos = new Vector3[] {
				new Vector3(10.43f, 6.83f, -9.04f),
				new Vector3(-10.73f, 4.3f, -11.15f),
				new Vector3(10.43f, 6.83f, -9.04f),
			};
		}

		iTween.EaseType easetype = iTween.EaseType.easeInOutExpo;

		iTween.MoveTo(gm.BattleCamera.gameObject, iTween.Hash(
			"position", pos[(int)_cameraType],
			"time", movetime,
			"easetype", easetype));
		iTween.RotateTo(gm.BattleCamera.gameObject, iTween.Hash(
			"rotation", rot[(int)_cameraType],
			"time", movetime,
			"easetype", easetype));

		// Enemies turn with the same 1.5 second duration and easing as the camera move.
		EnemyManager.GetInstance().RotateEnemy(angleX[(int)_cameraType], 1.5f, easetype);
	}

	protected override Vector3 GetMahoujinPos()
	{
		Vector3[] pos = new Vector3[]{
			new Vector3(2f,-0.7f,-3.5f),
			new Vector3(-1.11f,-0.775f,-3.05f),
			new Vector3(2f,-0.7f,-3.5f),
		};

		GameManager gm = GameManager.I;
		if (gm.IsDefender() || gm.IsSingle3dBattle())
		{
			pos[1] = new Vector3(-2.47f, -0.775f, -3.05f);
		}

		return pos[(int) _cameraType];
	}

	protected override void SetupCharaBigPos()
	{
		GameManager gm = GameManager.I;
		Vector3[] pos = new Vector3[]
		{
			new Vector3(2f,0f,-3.5f),
			new Vector3(0.25f,-1f,-2f),
			new Vector3(2f,-0.7f,-3.5f),
		};

		if (gm.IsDefender() || gm.IsSingle3dBattle())
		{
			pos[1] = new Vector3(-1.11f, -0.775f, -3.05f);
		}

		_card.CardCharaBig.transform.position = pos[(int) _cameraType];
		// Copying the battle camera's rotation keeps the large character turned the same way as
		// the camera.
		_card.CardCharaBig.transform.rotation = GameManager.GetInstance().BattleCamera.transform.rotation;
		_card.CardCharaBig.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
	}

	protected override void SetupAction()
	{
		smoke = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_hp_reduce_attack"));
		smoke.transform.parent = _card.CardCharaBig.transform;
		smoke.transform.localRotation = Quaternion.identity;
		smoke.transform.localScale = new Vector3(0.03f,0.03f,1);
		smoke.transform.localPosition = new Vector3(0,0.5f,-0.1f);
		// _counter is a base-class timer, while attackCounter delays the first Action transition
		// by 0.25 seconds.
		_counter = 1.0f;

		attackCounter = 0.25f;

		// ColorFrom starts the smoke's _Color alpha at 0 and fades it to its current value over
		// 0.5 seconds.
		iTween.ColorFrom(smoke,iTween.Hash("alpha",0f,"time",0.5f,"namedcolorvalue","_Color"));
	}

	private void Attack ()
	{
		int finalAdvAttack = 0;
		float damagePercent = 0; //すべての演出で共通に使用する項目は範囲外で準備する
		int damageValue = 0;		//すべての演出で共通に使用する項目は範囲外で準備する
		_card.GetAttackUpBuff(out damagePercent, out damageValue);

		//総攻撃力アップ系を取得
		int paramSp = SSParam;
		SkillData spSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.HPReduceAttack);
		paramSp += spSkill.param;

		//攻撃力取得方法****************************
		//攻撃力の取得方法によって計算を変える
		SkillData skilldata = _card.param.spSkillData;
		// Percent mode scales the card's final attack, and paramSp above 100 adds to
		// damagePercent: paramSp 250 adds 1.5. Value mode uses paramSp itself as the attack. Any
		// other paramType leaves finalAdvAttack at 0.
		if(skilldata.paramType == SkillData.PARAM_PERCENT){	//last		最終攻撃力
			finalAdvAttack = _card.CalcFinalAdvAttack();
			damagePercent		+= (paramSp - 100)/100.0f;
		}else if(skilldata.paramType == SkillData.PARAM_VALUE){	//default	固定値
			finalAdvAttack = paramSp;
		}
		
		int attr = 0;
		//属性追加スキルだった場合
		if(_card.param.spSkillData.fire != 0){
			attr = 0;
		}else if(_card.param.spSkillData.water != 0){
			attr = 1;
		}else if(_card.param.spSkillData.thunder != 0){
			attr = 2;
		}else if(_card.param.spSkillData.dark != 0){
			attr = 3;
		}else if(_card.param.spSkillData.light != 0){
			attr = 4;
		}else{
			attr = -1;
		}
		
		//減算する値があらかじめ参照されている場合、使用する
		_card.param.preDamageValue	= _card.CalcHpReduceDamage(SSParam2,SSParam3);	//SSParam2が、計算方法。SSParam3が、値
		
		EnemyManager em = EnemyManager.GetInstance();
		// Target 3 hits all enemies; every other value narrows the attack to one final target.
		if(skilldata.target == 3){	//全体攻撃
			em.SetupSpecialSkillAttackAll(_card, attr, finalAdvAttack, damagePercent, damageValue, paramSp, SSParam2
				,(SkillData.Type)skilldata.type
				,Enemy.Damage.EffectType.Claw
			);
		}else{
			_card.targetCount = 1;
			Enemy target = _card.GetFinalTarget();
			em.SetupSpecialSkillAttackSingle(_card, target,  attr, finalAdvAttack, damagePercent, damageValue, paramSp, SSParam2
				,(SkillData.Type)skilldata.type
				,Enemy.Damage.EffectType.Claw
			);
		}
	}
	protected override bool Action()
	{
		bool execEvent = false;
		bool finish = false;

		// Once attackCounter reaches zero, each frame advances one state, so transitions with no
		// wait still take one frame each.
		if (attackCounter <= 0f) {
			execEvent = true;
			attackCounter = 0f;
		}else{
			attackCounter -= Time.deltaTime;
		}

		if (execEvent) {
			// Order: None, Attack (queue enemy damage, wait 1.5 s), AttackWait, Damage
			// (self-damage, wait DEFAULT_RETURN_WAIT_TIME), DamageWait, Finished, after which
			// Action returns true.
			switch(attackState){
			case AttackState.None:
				attackState = AttackState.Attack;
				break;
			case AttackState.Attack:
				Attack();
				attackState = AttackState.AttackWait;
				attackCounter = 1.5f;
				break;
			case AttackState.AttackWait:
				attackState = AttackState.Damage;
				break;
			case AttackState.Damage:
				//自分へのダメージ
				attackState = AttackState.DamageWait;
				attackCounter = SpecialSkill_Base.DEFAULT_RETURN_WAIT_TIME;
				SkillData spSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.HPReduceAttack);
				int dmg = 0;
				int tmpParam3 = SSParam3 + spSkill.param3;
				// Mode 1 takes a percentage of health: health 1000 and tmpParam3 30 give 300. Mode
				// 2 uses tmpParam3 directly, and any other mode deals 0.
				if(SSParam2 == 1){
					dmg = (int)((int)_card.param.health * (tmpParam3 / 100.0f));
				}else if(SSParam2 == 2){
					dmg = tmpParam3;
				}
				_card.AddDamage(_card.GetAttr(), dmg, true, false, null,false, false, true,false,true);
				_card.ShowDamageOnCardBody(dmg);
				
				//effect再生
				GameObject blood = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_hp_reduce_attack_blood"));
				blood.transform.parent = _card.CardCharaBig.transform;
				blood.transform.localRotation = Quaternion.identity;
				blood.transform.localScale = new Vector3(1,1,1);
				blood.transform.localPosition = new Vector3(0,0.5f,-0.1f);

				// The smoke fades out while the damage wait runs; OnReturn removes it afterwards.
				iTween.ColorTo(smoke,iTween.Hash("alpha",0f,"time",0.5f,"namedcolorvalue","_Color"));
				break;
			case AttackState.DamageWait:
				attackState = AttackState.Finished;
				break;
			case AttackState.Finished:
				finish = true;
				break;
			}
		}
		return finish;
	}

	protected override void OnReturn()
	{
		Object.Destroy(smoke);
	}
}
