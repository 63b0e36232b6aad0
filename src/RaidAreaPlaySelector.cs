/*
 * Shows a play-style dialog that scales open vertically and closes the same way, passing friend
 * and public presses to callbacks given in Open. Close disables all three buttons and runs the
 * close callback only after the shrink tween completes. A callback passed to Close replaces the
 * one given to Open.
 */
using UnityEngine;
using System;

/// <summary>
/// レイドエリアプレイスタイルを選ぶダイアログ表示クラス
/// </summary>
public class RaidAreaPlaySelector : MonoBehaviour,RaidAreaUIInterface
{
	/// <summary>フレンドで遊ぶボタン</summary>
	[SerializeField]	private EX2D_Button m_FriendButton;
	/// <summary>みんなで遊ぶボタン</summary>
	[SerializeField]	private EX2D_Button m_PublicButton;
	/// <summary>戻るボタン</summary>
	[SerializeField]	private EX2D_Button m_CloseButton;

	/// <summary>
	/// Scaled on y only. Awake sets it to 0 so the dialog starts collapsed before Open grows it.
	/// </summary>
	[SerializeField]	private GameObject m_Root;

	private Action m_OnClickFriend = null;
	private Action m_OnClickPublic = null;
	private Action m_OnClose = null;

	private void Awake()
	{
		Vector3 scale = m_Root.transform.localScale;
		scale.y = 0;
		m_Root.transform.localScale = scale;
	}

	/// <summary>
	/// Open stores the callbacks and grows m_Root to y 1 over 0.3 s after a 0.1 s delay. It does
	/// not change the buttons' enabled state, so after a Close only OnEnableTouch turns them back
	/// on.
	/// </summary>
	public void Open(Action onClickFriend = null, Action onClickPublic = null, Action onClose = null)
	{
		m_OnClickFriend = onClickFriend;
		m_OnClickPublic = onClickPublic;
		m_OnClose = onClose;
		iTween.ScaleTo(m_Root,iTween.Hash
		               (
			"y",1f,
			"time",0.3f,
			"delay",0.1f,
			"islocal",true,
			"easetype",iTween.EaseType.easeInOutBack
			));
	}
	
	/// <summary>
	/// フレンドで遊ぶを押した時
	/// </summary>
	private void OnClickFriendButton()
	{
		if( m_OnClickFriend != null )
		{
			m_OnClickFriend();
		}
	}

	/// <summary>
	/// みんなで遊ぶを押した時
	/// </summary>
	private void OnClickPublicButton()
	{
		if( m_OnClickPublic != null )
		{
			m_OnClickPublic();
		}
	}

	/// <summary>
	/// とじるを押した時
	/// </summary>
	private void OnClickCloseButton()
	{
		// Calls Close with no argument, so the onClose callback given to Open is the one that
		// runs.
		Close();
	}


	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close(Action onCompleted=null)
	{
		OnDisableTouch();
		if( onCompleted != null )
		{
			m_OnClose = onCompleted;
		}
		// iTween calls OnCompleteCloseAnim by name on this gameObject when the shrink ends, and
		// that method runs the stored close callback.
		iTween.ScaleTo(m_Root,iTween.Hash
		               (
			"y",0f,
			"time",0.3f,
			"delay",0.1f,
			"islocal",true,
			"easetype",iTween.EaseType.easeInOutBack,
			"oncompletetarget",this.gameObject,
			"oncomplete","OnCompleteCloseAnim"
			));
	}

	/// <summary>
	/// 閉じるアニメーションが終了した時に呼ぶ
	/// </summary>
	private void OnCompleteCloseAnim()
	{
		if( m_OnClose != null )
		{
			m_OnClose();
		}
	}

	/// <summary>
	/// 状態変更時
	/// </summary>
	/// <param name="currentType">Current type.</param>
	/// <param name="prevType">Previous type.</param>
	public void OnChangeAreaState(Type currentType, Type prevType)
	{
		//ここでは特に何もしなかった
	}

	/// <summary>
	/// タッチイベント開始
	/// </summary>
	public void OnEnableTouch()
	{
		m_FriendButton.ButtonEnable = true;
		m_PublicButton.ButtonEnable = true;
		m_CloseButton.ButtonEnable = true;
	}

	/// <summary>
	/// タッチイベント停止
	/// </summary>
	public void OnDisableTouch()
	{
		m_FriendButton.ButtonEnable = false;
		m_PublicButton.ButtonEnable = false;
		m_CloseButton.ButtonEnable = false;
	}
}
