/*
 * Tracks an In, Moving or Out state for a stage UI and tweens m_moveRoot back to the local
 * position and scale recorded by Initialize. Initialize must run before StartIn, since those
 * recorded values are the tween targets. StartIn sets Moving and the tween's completion callback
 * OnEndIn sets In, while immediate calls jump straight to the end state. SetInfo only uses its
 * data as a null guard before optionally forcing Out.
 */
using UnityEngine;

/// <summary>
/// 決戦イベントのステージUI
/// </summary>
public class DieEventStageUI : MonoBehaviour
{
	/// <summary>
	/// 原点
	/// </summary>
	struct OriginalTrans
	{
		public Vector3 pos;
		public Vector3 scale;

		public void Set(Transform trans)
		{
			pos = trans.localPosition;
			scale = trans.localScale;
		}
	}

	/// <summary>
	/// ステート
	/// </summary>
	public enum State
	{
		None = 0,
		In,
		Moving,
		Out,
	}

	/// <summary>
	/// 現在のステートが移動中か
	/// </summary>
	public bool IsMoving
	{
		get{ return m_state == State.Moving; }
	}

	[SerializeField]
	private float m_inSec = 0.5f;
	[SerializeField]
	private float m_outSec = 0.5f;

	[SerializeField]
	private GameObject m_moveRoot;

	private State m_state;

	private ResizeCamera m_resizeCamera;

	/// <summary>
	/// Filled once by Initialize from m_moveRoot; it is the "home" pose every StartIn returns to.
	/// </summary>
	private OriginalTrans m_orgBgTrans;
	private OriginalTrans m_orgCharaTrans;
	private OriginalTrans m_orgRankingButtonTrans;
	private OriginalTrans m_orgRuleButtonTrans;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		m_orgBgTrans.Set(m_moveRoot.transform);
	}

	/// <summary>
	/// ステージ情報のセット
	/// </summary>
	/// <param name="data">ステージデータ</param>
	/// <param name="isDefaultOut">デフォルトでOutステートにするかどうか</param>
	public void SetInfo(
		DieEventStageData data,
		bool isDefaultOut)
	{
		if(data == null)
			 return;

		if(isDefaultOut)
			StartOut(true);
	}

	void OnDestroy()
	{
	}

	public void StartIn(bool isImmediate=false)
	{
		if(isImmediate)
		{
			StartBgIn(0,0);

			OnEndIn();
		}
		else
		{
			// Only a repeat call while already In is ignored; a call during Moving starts the
			// tweens again.
			if(m_state == State.In)
				return;
			// Only the duration is passed, so with the default m_inSec of 0.5 the move and scale
			// each take 0.15 seconds with no delay.
			StartBgIn(m_inSec * 0.3f);

			m_state = State.Moving;
		}
	}

	void OnEndIn()
	{
		m_state = State.In;
	}

	void StartBgIn(float sec, float delay = 0)
	{
		// OnEndIn is called by name on this gameObject when the move ends; the scale tween has no
		// callback, so the state change rides on the move alone.
		iTween.MoveTo(m_moveRoot,
			iTween.Hash(
				"position",m_orgBgTrans.pos,
				"oncomplete","OnEndIn",
				"oncompletetarget",gameObject,
				"islocal",true,
				"time",sec,
				"delay",delay,
				"easetype", iTween.EaseType.easeOutCubic
				));

		iTween.ScaleTo(m_moveRoot,
			iTween.Hash(
			    		"scale",m_orgBgTrans.scale,
			    	    "isLocal",true,
			    		"time",sec,
			    		"delay",delay,
			    		"easetype", iTween.EaseType.easeOutCubic
			    	));
	}

	public void StartOut(bool isImmediate=false)
	{
		if(isImmediate)
		{
			OnEndOut();
		}
		else
		{
			if(m_state == State.Out)
				return;
			
			m_state = State.Moving;
		}
	}

	void OnEndOut()
	{
		m_state = State.Out;
	}
}
