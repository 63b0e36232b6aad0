/*
 * Owns a fixed row of PIECE_MAX_NUM piece clones under this object and sequences them with
 * coroutines. Initialize clones the origin and adds a PieceOfWish to each; DisplayPieceObject then
 * places and reveals the first pieceNum pieces left to right with born and keep effects before
 * starting their wait shake. Afterwards PlayPieceCorrectMoveAnim sends the active ones to a goal
 * one after another and reports through OnEnd, or DeactivateUnnecessaryPieceEffect fades them out.
 * Every method taking pieceNum indexes the list from 0, so pieceNum must not exceed PIECE_MAX_NUM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 壷に入れる玉エフェクトのコントローラー
/// </summary>
public class	PieceOfWishEffectController	: MonoBehaviour
{

	/// <summary>
	/// エフェクトリスト
	/// </summary>
	public	enum	EFFECT_TYPE
	{
		BORN,				// 生成
		KEEP,				// 持続
		CORRECT_TRAIL,		// 正解軌道
		INCORRECT,			// 不正解
		WAIT_SHAKE,			// 待機中揺れ
	}

	public	static	readonly string			BORN					=	"born";
	public	static	readonly string			KEEP					=	"keep";
	public	static	readonly string			CORRECT_TRAIL			=	"trail";
	public	static	readonly string			INCORRECT				=	"dead";

	public	static	readonly int			PIECE_MAX_NUM			=	5;

	public	static	readonly float			TRAIL_EFFECT_WAIT_TIME	=	0.3f;	// 軌跡エフェクトの時間

	/// <summary>
	/// Slot i sits at x = -90 + 22*i with y and z fixed, so the five slots run from x -90 to -2.
	/// </summary>
	private	static	readonly Vector3		PIECE_INIT_POS			=	new Vector3(-90.0f, -32.0f, -2.0f);
	private	static	readonly int			PIECE_X_OFFSET			=	22;

	protected	static	readonly float		CORRECT_PIECE_MOVE_TIME		=	0.8f;		// 正解ピースの移動時間
	protected	static	readonly float		CORRECT_PIECE_MOVE_DELAY_TIME	=	0.08f;	// 正解ピースの移動毎の遅延時間
	protected	static	readonly float		INCORRECT_EFFECT_TIME		=	1.4f;		// 不正解時のエフェクト時間

	protected	static	readonly float		DISPLAY_PIECE_START_WAIT_TIME	=	0.2f;	// ピース表示開始の待機時間
	



	protected	List<GameObject>		m_pieceObjList;			// ピースデータ

	/// <summary>
	/// Cached so the reveal loop does not allocate a new wait per piece; 0.1s passes between
	/// reveals.
	/// </summary>
	protected	WaitForSeconds			m_displayPieceDelayWait			=	new WaitForSeconds(0.1f);
	protected	WaitForSeconds			m_correctPieceMoveDelayWait		=	new WaitForSeconds(CORRECT_PIECE_MOVE_DELAY_TIME);


	/// <summary>
	/// 初期設定
	/// </summary>
	public	void	Initialize(GameObject pieceOriginObj)
	{
		// A null origin leaves m_pieceObjList null; only the reveal coroutine checks for that, and
		// the other list methods index it directly.
		if (pieceOriginObj == null)
		{
			return;
		}
	
		m_pieceObjList = new List<GameObject>();

		for (int i = 0; i < PIECE_MAX_NUM; ++i)
		{
			GameObject obj = (GameObject)Instantiate(pieceOriginObj);
			obj.transform.parent = transform;
			Utils.InitTransform(obj.transform);

			// ピース制御コンポーネントを追加
			PieceOfWish piece = obj.AddComponent<PieceOfWish>();
			if (piece != null)
			{
				piece.Initialize();
			}

			m_pieceObjList.Add(obj);
		}
		
	}


	/// <summary>
	/// 指定したピース数分を左から順に表示
	/// </summary>
	public	void	DisplayPieceObject(int pieceNum)
	{
		StartCoroutine(_DisplayPieceObject(pieceNum));
	}


	/// <summary>
	/// 指定したピース数分を左から順に表示
	/// </summary>
	private	IEnumerator		_DisplayPieceObject(int pieceNum)
	{
		if (m_pieceObjList == null || m_pieceObjList.Count == 0)
		{
			yield break;
		}


		// 少し遅延してから表示開始
		yield return new WaitForSeconds(DISPLAY_PIECE_START_WAIT_TIME);


		for (int i = 0; i < pieceNum; ++i)
		{
			GameObject pieceObj = m_pieceObjList[i];
			// A null slot is skipped without the 0.1s delay, so the next piece appears at once.
			if (pieceObj != null)
			{
				// ピースの位置を設定
				pieceObj.transform.localPosition = GetDisplayPiecePos(i);

				// オブジェクトをアクティブにする
				pieceObj.SetActive(true);

				// ピースの出現エフェクトと継続エフェクトを設定
				PieceOfWish piece = pieceObj.GetComponent<PieceOfWish>();
				if (piece != null)
				{
					piece.PlayPieceEffect(EFFECT_TYPE.BORN);
					piece.PlayPieceEffect(EFFECT_TYPE.KEEP);
				}

				// 遅延
				yield return m_displayPieceDelayWait;
			}
		}

		// ピースが表示された後に各ピースへ待機エフェクトを再生
		PlayPieceEffect(EFFECT_TYPE.WAIT_SHAKE, pieceNum);
	}


	/// <summary>
	/// ピースの表示位置を取得
	/// </summary>
	protected	virtual Vector3		GetDisplayPiecePos(int index)
	{
		Vector3 pos = PIECE_INIT_POS;
		int posX = (int)PIECE_INIT_POS.x + (PIECE_X_OFFSET * index);
		pos.x = posX;

		return pos;
	}


	/// <summary>
	/// 指定した数のピースへエフェクトを再生
	/// </summary>
	public	virtual void	PlayPieceEffect(EFFECT_TYPE effectType, int pieceNum)
	{
		for (int i = 0; i < pieceNum; ++i)
		{
			GameObject pieceObj = m_pieceObjList[i];

			if (pieceObj == null)
			{
				continue;
			}

			PieceOfWish piece = pieceObj.GetComponent<PieceOfWish>();
			// Only pieces already activated by the reveal get the effect; hidden ones are left
			// alone.
			if (piece != null && pieceObj.activeSelf)
			{
				piece.PlayPieceEffect(effectType);
			}
		}
	}


	/// <summary>
	/// ピースが正解箱へ移動するアニメーションを再生
	/// </summary>
	public	void	PlayPieceCorrectMoveAnim(Vector3 goalPos, int pieceNum, Action<int> OnEnd)
	{
		StartCoroutine(_PlayPieceCorrectMoveAnim(goalPos, pieceNum, OnEnd));
	}


	/// <summary>
	/// ピースが正解箱へ移動するアニメーションを再生
	/// </summary>
	private	IEnumerator	_PlayPieceCorrectMoveAnim(Vector3 goalPos, int pieceNum, Action<int> OnEnd)
	{
		
		// 出現順にアニメーションを再生
		for (int i = 0; i < pieceNum; ++i)
		{
			GameObject pieceObj = m_pieceObjList[i];
			
			if (pieceObj == null)
			{
				continue;
			}

			PieceOfWish piece = pieceObj.GetComponent<PieceOfWish>();
			// Each active piece starts its own move, then the loop waits 0.08s, so pieces leave in
			// reveal order, slightly staggered.
			if (piece != null && pieceObj.activeSelf)
			{
				// ピースの移動アニメーションを再生
				piece.PlayPieceCorrectMoveAnim(goalPos, CORRECT_PIECE_MOVE_TIME);
				
				// ディレイ
				yield return m_correctPieceMoveDelayWait;
			}
		}
		
		// 最後のアニメーション終了まで待機
		yield return new WaitForSeconds(CORRECT_PIECE_MOVE_TIME + (CORRECT_PIECE_MOVE_DELAY_TIME * (pieceNum - 1)));

		// 終了時に通知
		if (OnEnd != null)
		{
			// Called after the loop plus a further wait of CORRECT_PIECE_MOVE_TIME +
			// 0.08*(pieceNum-1), e.g. 0.8 + 0.16 = 0.96s for 3 pieces; each piece resets itself
			// through its own 0.3s trail callback, apart from this.
			OnEnd(pieceNum);
		}
	}


	/// <summary>
	/// 不正解なピースのエフェクトを非アクティブにする
	/// </summary>
	/// <param name="pieceNum">不正解なピースの数</param>
	public	virtual void	DeactivateUnnecessaryPieceEffect(int pieceNum)
	{
		for (int i = 0; i < pieceNum; ++i)
		{
			GameObject pieceObj = m_pieceObjList[i];
			
			if (pieceObj == null)
			{
				continue;
			}

			// Tweens stop on every non-null piece, hidden ones included, so no shake or move keeps
			// running after a wrong answer.
			iTween.Stop(pieceObj);

			PieceOfWish piece = pieceObj.GetComponent<PieceOfWish>();
			if (piece != null && pieceObj.activeSelf)
			{
				// 持続エフェクトを非アクティブに
				GameObject effect = piece.GetEffectObject(EFFECT_TYPE.KEEP);
				if (effect != null)
				{
					effect.SetActive(false);
				}

				// 非アクティブエフェクト終了までしばし待機し、その後の処理を設定
				piece.SetPieceAlpha(0.0f);
				// The wait runs on this controller, not the piece, and after 1.4s the piece is
				// hidden and its alpha restored to 1.
				StartCoroutine(Utils.WaitForSecondsCallback(INCORRECT_EFFECT_TIME, piece.OnCompEffectAction));
			}
		}
	}


	/// <summary>
	/// 全てのピースを非アクティブにする
	/// </summary>
	public	virtual void		SetInactivateAllPieceObjects()
	{
		// Walks all PIECE_MAX_NUM slots regardless of how many were shown, so it depends on
		// Initialize having filled the list.
		for (int i = 0; i < PIECE_MAX_NUM; ++i)
		{
			GameObject pieceObj = m_pieceObjList[i];

			PieceOfWish piece = pieceObj.GetComponent<PieceOfWish>();
			if (piece != null)
			{
				piece.SetInactivatePieceObjectIncludeChildren();
			}
		}
	}

	

}
