/*
 * Spawns attack balls that fly from a fixed point toward enemies and apply damage when they
 * arrive. AttackEffectRoutine spaces out calls to SetupAttackEffect. Each call checks the enemy at
 * the given index, builds a colored ball with CreateBall, gives it a three-point path and
 * registers it with its attack data in m_attackBallDic. OnAttackBallHit, whose name is passed to
 * the ball together with this gameObject, looks up that data, applies the damage through
 * AddDamageEnemy and destroys the ball. The dictionary is the set of balls in flight:
 * IsAttackFinished turns true once it is empty, and Cleanup destroys whatever is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Coop2PMemberAtkEffectCtrl : MonoBehaviour
{
	public Ball m_effectBase;
	/// <summary>
	/// Maps each live ball to the attack it carries; entries are added in SetupAttackEffect and
	/// removed only by RemoveAttack or Cleanup.
	/// </summary>
	private Dictionary<Ball, Coop2PAttackData> m_attackBallDic = new Dictionary<Ball, Coop2PAttackData>();

	/// <summary>
	/// Spawn point of every ball; its x sign may be flipped on each setup and the flip persists, so
	/// the side depends on all earlier flips.
	/// </summary>
	public Vector3 ballPos = new Vector3(4f, -3f, -12f);
	public float finishTime = 0.5f;
	public float ballScale = 0.5f;

	/// <summary>エフェクトの生成間隔</summary>
	[SerializeField]
	private float m_attackDelay		= 3f;
	/// <summary>遅延処理を含めた攻撃時間</summary>
	[SerializeField]
	private float m_TotalAttackTime	= 1f;

	void Awake()
	{
		m_attackBallDic.Clear();
	}

	/// <summary>
	/// 攻撃が終了したかどうかを判定する
	/// </summary>
	/// <returns>終了すればtrue</returns>
	public bool IsAttackFinished()
	{
		return m_attackBallDic.Count <= 0;
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public void Cleanup()
	{
		// Destroying the balls does not change the dictionary during the loop; it is cleared only
		// afterwards.
		foreach(Ball ball in m_attackBallDic.Keys)
		{
			ball.Cleanup();
			Destroy(ball.gameObject);
		}

		m_attackBallDic.Clear();
	}

	/// <summary>
	/// 指定したBall終了処理を行う
	/// </summary>
	/// <param name="target">対象のBall</param>
	public void RemoveAttack(Ball target)
	{
		if (m_attackBallDic.ContainsKey(target)) {
			m_attackBallDic.Remove(target);
		}
		// The ball is destroyed even when it was not registered.
		target.Cleanup();
		Destroy(target.gameObject);
	}

	/// <summary>
	/// 攻撃Ball生成の制御
	/// </summary>
	/// <param name="damages">攻撃対象情報</param>
	/// <returns>コルーチン</returns>
	public IEnumerator AttackEffectRoutine(Coop2PAttackData[] damages)
	{
		// Spreads the balls over m_TotalAttackTime but never waits longer than m_attackDelay, e.g.
		// total 1 with 4 attacks gives min(0.25, 3) = 0.25 s; with an empty array the float
		// division gives infinity, so 3 is chosen and the loop never runs.
		float delayTime = Mathf.Min(m_TotalAttackTime / damages.Length , m_attackDelay);

		// エフェクトBall生成
		foreach(Coop2PAttackData damage in damages)
		{
			SetupAttackEffect(damage);
			// The wait also follows the last ball, so the routine ends one delay after the final
			// spawn.
			yield return new WaitForSeconds(delayTime);
		}
	}

	/// <summary>
	/// 攻撃効果を設定する
	/// </summary>
	/// <param name="data">攻撃情報</param>
	public void SetupAttackEffect(Coop2PAttackData data)
	{
		Enemy target = EL_Singleton<EnemyManager>.GetInstance().GetEnemy(data.index);
		if (target == null || target.param == null)
		{
			// 該当敵が存在しなければ終了
			return;
		}

		// The slot at data.index now holds a different enemy, so no ball is made for it.
		if (data.enemy_id != target.param.id)
		{
			// 敵IDが異なる
			// 取得した敵キャラクターが不正
			return;
		}
		
		// Flips the side with a one-in-two chance; because ballPos is a field, the new sign stays
		// for later calls.
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			ballPos.x *= -1;
		}

		// Ball
		Ball ball = CreateBall(data.attr);
		ball.transform.parent = this.transform;
		ball.transform.position = ballPos;
		ball.ball.transform.localPosition = Vector3.zero;
		ball.ball.transform.localRotation = Quaternion.LookRotation(EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position);
		
		// Ballの移動経路を作る
		Vector3 start = ball.transform.position;
		// Half the vector from the spawn point to the target. With start (4,-3,-12) and target
		// (0,0,0) it is (-2,1.5,6), so the path runs (4,-3,-12) → (2,-1.5,-6)+rand → (0,0,0)+rand.
		Vector3 diff = (target.transform.position - start) / 2;
		// Unit vector at a random angle in the XY plane; adding it to the last two points bends
		// the curve, and the end lands one unit off the target.
		Vector3 rand = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)) * Vector3.up;
		
		Vector3[] points = new Vector3[3] { start, (start + diff + rand), (start + diff * 2 + rand) };
		
		ball.forceParticle = true;
		ball.SetupAttack((int)Ball.Route.BALL, points, finishTime, "OnAttackBallHit",  ball, gameObject, false, data.attr);
		ball.ball.transform.localScale = new Vector3(ballScale, ballScale, 1);
		ball.line.SetWidth(0.55f, 0.55f);

		// The damage is also stored on the ball itself, in addition to the dictionary entry used
		// on hit.
		ball.contructDamage = data.damage;
		ball.damageAttr = data.attr;

		// Ballを追加
		m_attackBallDic.Add(ball, data);
	}

	/// <summary>
	/// 攻撃ダメージ通知(Ballが地点に到着した際に通知されます)
	/// </summary>
	/// <param name="ball">該当Ball</param>
	private void OnAttackBallHit(Ball ball)
	{
		// The ball must still be registered; the dictionary indexer throws for an unknown key.
		Coop2PAttackData data = m_attackBallDic[ball];
		Enemy target = EL_Singleton<EnemyManager>.GetInstance().GetEnemy(data.index);
		// The ball is removed whether or not the enemy still exists.
		if (target == null)
		{
			// 該当敵が存在しなければ終了
			RemoveAttack(ball);
			return;
		}
		
		// ダメージ加算
		AddDamageEnemy(data);
		
		// Ball使用終了
		RemoveAttack(ball);
	}

	/// <summary>
	/// 攻撃エフェクトを作成する
	/// </summary>
	/// <returns>攻撃エフェクトBall</returns>
	private Ball CreateBall(int attr)
	{
		//ロード
		GameObject ball = (GameObject)GameObject.Instantiate(m_effectBase.gameObject);
		ball.transform.parent = this.transform;
		Ball libBall = ball.GetComponent<Ball>();

		// Attributes 0 to 4 pick a line color pair; any other value keeps the prefab's colors but
		// is still stored in displayAttr.
		switch(attr)
		{
		case 0:
			libBall.line.SetColors(Card.LINECOLOR_F_BEGIN, Card.LINECOLOR_F_END);
			break;
		case 1:
			libBall.line.SetColors(Card.LINECOLOR_W_BEGIN, Card.LINECOLOR_W_END);
			break;
		case 2:
			libBall.line.SetColors(Card.LINECOLOR_T_BEGIN, Card.LINECOLOR_T_END);
			break;
		case 3:
			libBall.line.SetColors(Card.LINECOLOR_D_BEGIN, Card.LINECOLOR_D_END);
			break;
		case 4:
			libBall.line.SetColors(Card.LINECOLOR_L_BEGIN, Card.LINECOLOR_L_END);
			break;
		}
		libBall.displayAttr = attr;

		return libBall;
	}

	/// <summary>
	/// ダメージを適用
	/// </summary>
	/// <param name="data">攻撃対象</param>
	private void AddDamageEnemy(Coop2PAttackData data)
	{
		// ダメージ追加
		Enemy.Damage damage = new Enemy.Damage();
		damage.effectType = Enemy.Damage.EffectType.S;
		damage.attr = data.attr;
		damage.card = null;
		damage.val = data.damage;
		damage.isSpecificHitPos = false;
		damage.isRaidSS = false;
		damage.isSpecialSkill = true;
		// The hit is marked as a special skill of the attack's type, with no card and no fixed hit
		// position.
		damage.specialSkillType = data.type;

		// The index must fit both the enemy array and the current enemy count before the array is
		// read.
		if(EL_Singleton<EnemyManager>.GetInstance().enemys.Length <= data.index ||
			EL_Singleton<EnemyManager>.GetInstance().EnemyNum <= data.index)
		{
			//敵配列のインデックスが要素数を超えている場合は以下の処理を行わない
			return;
		}

		Enemy enemy = EL_Singleton<EnemyManager>.GetInstance().enemys[data.index];
		// Hits on missing or already dead enemies are dropped.
		if (enemy == null || enemy.IsDead())
		{
			return;
		}
		enemy.AddExternalConstDamage(damage, false);
	}
}
