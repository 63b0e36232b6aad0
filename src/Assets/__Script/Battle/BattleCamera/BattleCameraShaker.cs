/*
 * Produces camera shake values that a caller reads each frame: RotatePosture holds a rotation and
 * MoveVelocity holds a position offset. One of the three Request methods resets the working
 * fields, stores its parameters, builds a point list and selects a mode through RequestFunction.
 * Run must then be called every frame; it dispatches on the inherited GameFunction to the matching
 * Func_ method. Each Func_ method counts frames on a 30 fps base, moves through GameState phases
 * with ForwardState, BackState and FinishFunction, and writes its result.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleCameraShaker : CustomBehaviour {
	public const int SHAKE_POINT_MIN = 2;
	public const int SHAKE_POINT_DEFAULT = 5;
	public const float DEFAULT_BOUND_RANGE = 20.0f;
	/// <summary>
	/// Upper limit, in 30 fps frames, on one full pass over the point list; longer shakes loop the
	/// list instead of slowing down.
	/// </summary>
	public const float MIN_SHAKE_FRAME = 15.0f;

	public enum Function {
		FUNC_NONE,
		FUNC_SHAKE_ROLL,
		FUNC_SHAKE_RANDOMBOUND,
		FUNC_SHAKE_RANDOMROTATE,
	}

	public enum EASING {
		Linner,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	//----------------------
	//	揺れ回し専用変数
	//----------------------
	private float		m_totalFrame;							//!< 現在揺らし終了までのカウント(RandomBound/RandomRotate用)

	private float		m_nowFrame;								//!< 現在のカウントフレーム
	/// <summary>
	/// Frames spent moving between two neighbouring points; RandomBound and RandomRotate take t as
	/// m_nowFrame / m_stepFrame.
	/// </summary>
	private float		m_stepFrame;							//!< 次の座標に遷移する時間
	private float		m_finishFrame;							//!< 終了までにかかるフレーム
	private Vector3		m_shakeAxis;							//!< 振動軸
	private float		m_shakeAngle;							//!< 振動角度
	private int			m_shakeCounter;							//!< 振動量

	//----------------------
	//	ランダムバウンド用変数
	//----------------------
	private List<Vector3> m_shakePointList = new List<Vector3>();//!< ランダム座標バッファ
	private int			m_beginShakePointIndex;					//!< 参照する座標頂点インデックス（開始位置）
	private int			m_endShakePointIndex;					//!< 参照する座標頂点インデックス（終了位置）
	/// <summary>
	/// Point reached when m_totalFrame runs out; phase 2 moves from here back to rest.
	/// </summary>
	private Vector3		m_lastPoint = Vector3.zero;				//!< 停止時の座標

	//----------------------
	//	回し共通変数
	//----------------------
	private float		m_beginExpandRate = 1.0f;				//!< 開始時の座標拡大率
	private float		m_endExpandRate = 1.0f;					//!< 終了時の座標拡大率
	/// <summary>
	/// Scales the points, recomputed from m_totalFrame only when a step ends, so it changes in
	/// steps rather than smoothly.
	/// </summary>
	private float		m_nowExpandRate = 1.0f;					//!< 現在の座標拡大率
	private int			m_ShakePointCount = SHAKE_POINT_DEFAULT;//!< ランダム座標バッファ生成頂点数
	private float		m_AnimSpeed = 1.0f;						//!< アニメーション速度

	EASING	m_Easing;

	Quaternion		m_rotateData;
	Vector3			m_moveData;

	/// <summary>
	/// 現在姿勢を返す
	/// </summary>
	public Quaternion RotatePosture {
		get {
			return m_rotateData;
		}
	}

	/// <summary>
	/// 現在移動量を返す
	/// </summary>
	public Vector3 MoveVelocity {
		get {
			return m_moveData;
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize() {
		ResetParameter();
	}

	/// <summary>
	/// 動作
	/// </summary>
	public void Run() {
		// Other values, including FUNC_NONE, leave both outputs as they are.
		switch((Function)GameFunction) {
			case Function.FUNC_SHAKE_ROLL:
				Func_ShakeRoll();
				break;
			case Function.FUNC_SHAKE_RANDOMBOUND:
				Func_ShakeRandomBound();
				break;
			case Function.FUNC_SHAKE_RANDOMROTATE:
				Func_ShakeRandomRotate();
				break;
		}
	}

	/// <summary>
	/// シェイクロール
	/// </summary>
	private void Func_ShakeRoll() {
		// Scales the per-frame count to a 30 fps base: at 60 fps deltaTime is about 0.0167, giving
		// 0.5, so an m_finishFrame of 10 lasts about 20 real frames.
		float	DeltaRate = Time.deltaTime / 0.033333333f;
		m_nowFrame += 1.0f * DeltaRate;
		float t = Mathf.Clamp(m_nowFrame / m_finishFrame, 0.0f, 1.0f);

		if(m_nowFrame >= m_finishFrame) {
			// Keeps the overshoot so the next phase starts part way in rather than losing the
			// time.
			m_nowFrame -= m_finishFrame;
			t = 1.0f;
		}

		Quaternion	begin = Quaternion.identity;
		Quaternion	end = Quaternion.identity;
		// Phase 1 tilts from rest to +angle, phase 2 swings from +angle to -angle, phase 3 returns
		// to rest; each phase lasts m_finishFrame.
		switch(GameState) {
			case 1:
				if(t >= 1.0f) {
					ForwardState();		// 出発状態に変更
				}
				begin = Quaternion.identity;
				end = Quaternion.AngleAxis(m_shakeAngle, m_shakeAxis);
				break;
			case 2:
				if(t >= 1.0f) {
					// m_shakeCounter counts the swings; while it stays above zero BackState is
					// called instead of ForwardState.
					m_shakeCounter --;
					if(m_shakeCounter > 0) {
						BackState();	// 出発状態に戻す
					}
					else {
						ForwardState();	// 出発状態に変更
					}
				}
				begin = Quaternion.AngleAxis(m_shakeAngle, m_shakeAxis);
				end = Quaternion.AngleAxis(-m_shakeAngle, m_shakeAxis);
				break;
			case 3:
				if(t >= 1.0f) {
					FinishFunction();	// 終了
				}
				begin = Quaternion.AngleAxis(-m_shakeAngle, m_shakeAxis);
				end = Quaternion.identity;
				break;
		}

		// 任意データの取得
		m_rotateData = Quaternion.Slerp(begin, end, t);
	}

	/// <summary>
	/// シェイクロールを初期化する
	/// </summary>
	public void RequestShakeRoll(Vector3 vShakeAxis,float fShakeAngle,float fFinishFrame, int nNumShake){
		// fShakeAngle is in degrees as AngleAxis expects, and fFinishFrame is the length of each
		// phase in 30 fps frames.
		ResetParameter();		// パラメータリセット

		// ランダム座標のブレ生成
		m_shakeAxis = vShakeAxis;
		m_shakeAngle = fShakeAngle;
		m_finishFrame = fFinishFrame;
		m_shakeCounter = nNumShake;

		//----------------
		// 状態の設定
		//----------------
		RequestFunction((int)Function.FUNC_SHAKE_ROLL);
	}

	/// <summary>
	/// シェイクランダムバウンド
	/// </summary>
	private void Func_ShakeRandomBound() {
		float	DeltaRate = Time.deltaTime / 0.033333333f;
		m_nowFrame += m_AnimSpeed * DeltaRate;
		m_totalFrame += m_AnimSpeed * DeltaRate;
		float t = Mathf.Clamp(m_nowFrame / m_stepFrame, 0.0f, 1.0f);
		t = GetEasing(m_Easing, t);

		if(m_nowFrame >= m_stepFrame) {
			m_nowFrame -= m_stepFrame;
			t = 1.0f;
		}

		if(m_totalFrame >= m_finishFrame) {
			// Clamped so the expand rate ends exactly at m_endExpandRate and the phase test below
			// holds.
			m_totalFrame = m_finishFrame;
		}

		// 姿勢の取得
		List<Vector3> l = m_shakePointList;
		Vector3 begin = Vector3.zero;
		Vector3 end = Vector3.zero;

		switch(GameState) {
			case 1:
				begin = l[m_beginShakePointIndex];
				end = l[m_endShakePointIndex];

				// 次の点まで移動したので、内部パラメータの更新
				if(t >= 1.0f) {
					// Both indices advance together and wrap at m_ShakePointCount, so the walk
					// loops over the shuffled points.
					m_beginShakePointIndex ++;
					if(m_beginShakePointIndex >= m_ShakePointCount) {
						m_beginShakePointIndex = 0;
					}
					m_endShakePointIndex ++;
					if(m_endShakePointIndex >= m_ShakePointCount) {
						m_endShakePointIndex = 0;
					}

					// 座標拡大率の更新
					m_nowExpandRate = Mathf.Lerp(m_beginExpandRate, m_endExpandRate, Mathf.Clamp(m_totalFrame / m_finishFrame, 0.0f, 1.0f));
				}

				if(m_totalFrame >= m_finishFrame) {
					// この位置で戻しを開始する
					m_lastPoint = Vector3.Lerp(begin, end, t);
					ForwardState();
				}
				break;
			case 2:
				begin = m_lastPoint;
				// Phase 2 lasts one more step, moving from the stop point back to zero offset.
				end = Vector3.zero;

				// 移動完了
				if(t >= 1.0f) {
					FinishFunction();
				}
				break;
		}

		// 座標拡大率の適用
		begin = begin * m_nowExpandRate;
		end = end * m_nowExpandRate;

		m_moveData = Vector3.Lerp(begin, end, t);
	}

	/// <summary>
	/// シェイクランダムバウンドを開始
	/// </summary>
	public void RequestShakeRandomBound(float shakeRange, float finishFrame, float beginExpandRate, float endExpandRate, int shakePointCount, float animSpeed, EASING easing){
		ResetParameter();		// パラメータリセット

		// 座標移動変化量の初期化
		if(finishFrame <= MIN_SHAKE_FRAME) {
			// Example with 5 points: finishFrame 10 gives a step of 2 frames and one pass;
			// finishFrame 60 gives 15 / 5 = 3, so the points repeat about four times.
			m_stepFrame = finishFrame / shakePointCount;
		} else {
			m_stepFrame = MIN_SHAKE_FRAME / shakePointCount;
		}

		m_finishFrame = finishFrame;
		m_beginExpandRate = beginExpandRate;
		m_endExpandRate = endExpandRate;
		m_nowExpandRate = m_beginExpandRate;
		m_ShakePointCount = shakePointCount;
		m_AnimSpeed = animSpeed;
		m_Easing = easing;
		// A zero or negative range falls back to DEFAULT_BOUND_RANGE.
		shakeRange = ( (shakeRange > 0.0f) ? shakeRange : DEFAULT_BOUND_RANGE );

		// 座標の初期化
		m_beginShakePointIndex = 0;
		m_endShakePointIndex = m_beginShakePointIndex + 1;

		// ランダム座標のブレ生成
		List<Vector3> l = m_shakePointList;
		// Points are spaced evenly on a circle of radius shakeRange in the XY plane from a random
		// start angle; with 4 points and a start of 30 they sit at 30, 120, 210 and 300 degrees.
		float angle = Random.Range(0.0f, 360.0f);
		for(int i = 0;i < m_ShakePointCount;i++)
		{
			float rad = angle * Mathf.Deg2Rad;
			Vector3 pos = Vector3.zero;
			pos.x = Mathf.Cos(rad) * shakeRange;
			pos.z = 0.0f;
			pos.y = Mathf.Sin(rad) * shakeRange;
			l.Add(pos);

			float n = 360.0f / m_ShakePointCount;
			angle += n;
		}

		// ブレを不規則にシャッフル
		ShuffleShakePoint();

		//----------------
		// 状態の設定
		//----------------
		RequestFunction((int)Function.FUNC_SHAKE_RANDOMBOUND);
	}

	private void ShuffleShakePoint()
	{
		List<Vector3> l = m_shakePointList;
		for(int i = 0;i < m_ShakePointCount;i++) {
			// Each slot swaps with a random index over the whole list, so the order changes but
			// the set of points does not.
			int swapIndex = Random.Range(0, m_ShakePointCount);
			Vector3 temp = l[i];
			l[i] = l[swapIndex];
			l[swapIndex] = temp;
		}
	}

	/// <summary>
	/// シェイクランダムローテート
	/// </summary>
	private void Func_ShakeRandomRotate() {
		float	DeltaRate = Time.deltaTime / 0.033333333f;
		m_nowFrame += m_AnimSpeed * DeltaRate;
		m_totalFrame += m_AnimSpeed * DeltaRate;
		float t = Mathf.Clamp(m_nowFrame / m_stepFrame, 0.0f, 1.0f);
		t = GetEasing(m_Easing, t);

		if(m_nowFrame >= m_stepFrame) {
			m_nowFrame -= m_stepFrame;
			t = 1.0f;
		}

		if(m_totalFrame >= m_finishFrame) {
			m_totalFrame = m_finishFrame;
		}

		// 姿勢の取得
		List<Vector3> l = m_shakePointList;
		Vector3	begin = Vector3.zero;
		Vector3	end = Vector3.zero;

		switch(GameState) {
			case 1:
				begin = l[m_beginShakePointIndex];
				end = l[m_endShakePointIndex];

				// 次の点まで移動したので、内部パラメータの更新
				if(t >= 1.0f) {
					m_beginShakePointIndex ++;
					if(m_beginShakePointIndex >= m_ShakePointCount) {
						m_beginShakePointIndex = 0;
					}
					m_endShakePointIndex ++;
					if(m_endShakePointIndex >= m_ShakePointCount) {
						m_endShakePointIndex = 0;
					}

					// 座標拡大率の更新
					m_nowExpandRate = Mathf.Lerp(m_beginExpandRate, m_endExpandRate, Mathf.Clamp(m_totalFrame / m_finishFrame, 0.0f, 1.0f));
				}

				if(m_totalFrame >= m_finishFrame) {
					// この位置で戻しを開始する
					m_lastPoint = Vector3.Lerp(begin, end, t);
					ForwardState();
				}
				break;
			case 2:
				begin = m_lastPoint;
				// Rest here is Vector3.forward, the look direction with no rotation, not zero.
				end = Vector3.forward;

				// 移動完了
				if(t >= 1.0f) {
					FinishFunction();
				}
				break;
		}

		// 座標拡大率の適用
		begin = Vector3.Lerp(Vector3.forward, begin, m_nowExpandRate);
		end = Vector3.Lerp(Vector3.forward, end, m_nowExpandRate);

		Vector3	moveEuler = Vector3.Lerp(begin, end, t);

		// LookRotation turns the blended direction into the camera rotation.
		m_rotateData = Quaternion.LookRotation(moveEuler);
	}

	/// <summary>
	/// シェイクランダムローテートを開始
	/// </summary>
	public void RequestShakeRandomRotate(float xRange, float yRange, float finishFrame, float beginExpandRate, float endExpandRate, int shakePointCount, EASING easing){
		ResetParameter();		// パラメータリセット

		// 座標移動変化量の初期化
		if(finishFrame <= MIN_SHAKE_FRAME) {
			m_stepFrame = finishFrame / shakePointCount;
		} else {
			m_stepFrame = MIN_SHAKE_FRAME / shakePointCount;
		}

		m_finishFrame = finishFrame;
		m_beginExpandRate = beginExpandRate;
		m_endExpandRate = endExpandRate;
		m_nowExpandRate = m_beginExpandRate;
		m_ShakePointCount = shakePointCount;
		m_Easing = easing;

		// 座標の初期化
		m_beginShakePointIndex = 0;
		m_endShakePointIndex = m_beginShakePointIndex + 1;

		// ランダム座標のブレ生成
		const float	HALF_RAD = Mathf.PI * 0.5f;
		// The first point looks straight ahead.
		m_shakePointList.Add(Vector3.forward);

		for(int i = 0;i < m_ShakePointCount - 1;i++) {
			// Both angles fall in 0 to PI, so x spans -xRange to xRange and y spans 0 to yRange; z
			// of 5 keeps the point in front and sets how far the ranges tilt the view.
			float fAngleX = Random.Range(-HALF_RAD, HALF_RAD) + HALF_RAD;
			float fAngleY = Random.Range(-HALF_RAD, HALF_RAD) + HALF_RAD;
			Vector3 pos = new Vector3(Mathf.Cos(fAngleX) * xRange, Mathf.Sin(fAngleY) * yRange, 5.0f);

			m_shakePointList.Add(pos);
		}

		// ブレを不規則にシャッフル
		ShuffleShakePoint();

		//----------------
		// 状態の設定
		//----------------
		RequestFunction((int)Function.FUNC_SHAKE_RANDOMROTATE);
	}

	private void ResetParameter()
	{
		m_rotateData = Quaternion.identity;
		m_moveData = Vector3.zero;

		m_totalFrame = 0.0f;
		m_nowFrame = 0.0f;
		m_finishFrame = 0.0f;
		m_stepFrame = 0.0f;
		m_shakeCounter = 0;
		// Cleared so each Request builds a fresh point list.
		m_shakePointList.Clear();
		m_beginShakePointIndex = 0;

		m_ShakePointCount = SHAKE_POINT_DEFAULT;
		m_AnimSpeed = 1.0f;
	}

	private float GetEasing(EASING easing, float t)
	{
		float result = t;

		switch(easing)
		{
		case EASING.EaseIn:
			result = t * t * t;
			break;
		case EASING.EaseOut:
			// EaseOut is (t-1)^3 + 1: t 0.5 gives 0.875, while EaseIn gives 0.125 and EaseInOut
			// gives 0.5.
			t--;
			result = t * t * t + 1;
			break;
		case EASING.EaseInOut:
			result = t * t * (3.0f - 2.0f * t);
			break;
		}

		return result;
	}
}
