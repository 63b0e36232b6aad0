using System;
using UnityEngine;

/// <summary>
/// アワードUI用ボタン.
/// EX2D_GUIController からのタッチを受け、押下・ドラッグ・スワイプをウィンドウコントローラへ返す。
/// </summary>
public class AwardUIButton : EX2D_Button
{
	private Action<int, Vector3>                  m_onSwiped      = null;	// スワイプ (ID, 移動量)
	private Action<Vector3, Vector3, Vector3>     m_onMoved       = null;	// ドラッグ (現在位置, 開始位置からの差, 前回からの差)
	private Action<int>                           m_onPressed     = null;	// 押下 (ID)
	private int                                   m_id            = 0;

	private bool    m_isForceDisable    = false;
	private bool    m_isTouching        = false;
	private Vector3 m_startTouchedPos   = Vector3.zero;
	private Vector3 m_lastTouchedPos    = Vector3.zero;
	private float   m_touchStartTime    = 0f;
	private float   m_touchTime         = 0f;

	/// <summary>
	/// 最後にタッチされた位置
	/// </summary>
	public Vector3 LastTouchedPos { get { return m_lastTouchedPos; } }

	/// <summary>
	/// 最後のタッチの長さ(秒)
	/// </summary>
	public float TouchTime { get { return m_touchTime; } }

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_onSwiped">スワイプ時</param>
	/// <param name="_onMoved">ドラッグ時</param>
	/// <param name="_onPressed">押下時</param>
	/// <param name="_id">ボタンID</param>
	/// <param name="_isLinkedInBackButton">バックキーに結びつけるか</param>
	public void Initialize( Action<int, Vector3> _onSwiped, Action<Vector3, Vector3, Vector3> _onMoved, Action<int> _onPressed, int _id = 0, bool _isLinkedInBackButton = false )
	{
		m_onSwiped  = _onSwiped;
		m_onMoved   = _onMoved;
		m_onPressed = _onPressed;
		m_id        = _id;
		ButtonID    = _id;

		CallBackClass  = gameObject;
		MethodToInvoke = "OnPressedUIButton";
		IsLinkedInBackButton = _isLinkedInBackButton;
	}

	/// <summary>
	/// 戻るボタンとして初期化
	/// </summary>
	public void InitializeAsBackButton( Action<int> _onPressed, int _id )
	{
		Initialize( null, null, _onPressed, _id, true );
	}

	/// <summary>
	/// タッチ有効
	/// </summary>
	public void EnableTouch()
	{
		if ( m_isForceDisable )
		{
			return;
		}
		ButtonEnable = true;
	}

	/// <summary>
	/// タッチ無効
	/// </summary>
	public void DisableTouch()
	{
		ButtonEnable = false;
		m_isTouching = false;
	}

	/// <summary>
	/// 以後 EnableTouch されても押せなくする
	/// </summary>
	public void SetForceDisableTouch()
	{
		m_isForceDisable = true;
		DisableTouch();
	}

	public override void OnPressed( Vector3 pos )
	{
		base.OnPressed( pos );
		if ( !ButtonEnable )
		{
			return;
		}
		m_isTouching      = true;
		m_startTouchedPos = pos;
		m_lastTouchedPos  = pos;
		m_touchStartTime  = Time.realtimeSinceStartup;
		m_touchTime       = 0f;
	}

	public override void OnMoved( Vector3 pos )
	{
		base.OnMoved( pos );
		if ( !m_isTouching )
		{
			return;
		}
		Vector3 delta    = pos - m_lastTouchedPos;
		m_lastTouchedPos = pos;
		if ( m_onMoved != null )
		{
			m_onMoved( pos, pos - m_startTouchedPos, delta );
		}
	}

	public override void OnReleased( Vector3 pos )
	{
		base.OnReleased( pos );
		if ( !m_isTouching )
		{
			return;
		}
		m_isTouching     = false;
		m_lastTouchedPos = pos;
		m_touchTime      = Time.realtimeSinceStartup - m_touchStartTime;
		Vector3 move     = pos - m_startTouchedPos;
		if ( m_onSwiped != null && move != Vector3.zero )
		{
			m_onSwiped( m_id, move );
		}
	}

	/// <summary>
	/// EX2D_Button からのコールバック
	/// </summary>
	private void OnPressedUIButton( EX2D_Button _button )
	{
		if ( m_onPressed != null )
		{
			m_onPressed( m_id );
		}
	}
}
