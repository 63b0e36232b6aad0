/*
 * A gacha list button that stores a gacha id and a token through SetInfo. When pressed, it passes
 * both to the handler given there. The dialog callbacks are empty.
 */
using UnityEngine;
using System;

public class GachaList : MonoBehaviour
{
	//***************************************************************************
	// private
	//***************************************************************************
	// 押した時のdelegate
	private Action<Consts.GACHA_ID, string> onPressedDelegate = null;

	// ガチャid
	private Consts.GACHA_ID gacha_id = Consts.GACHA_ID.FRIEND;

	// 確率トークン
	private string m_token = string.Empty;

	
	//***************************************************************************
	// 関数
	//***************************************************************************
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}


	/**
	 * データ設定.
	 */
	public void SetInfo(GachaData data, Action<Consts.GACHA_ID, string> handler)
	{
		// The id is cast straight to GACHA_ID, so any int becomes an enum value whether or not it
		// is defined.
		gacha_id			= (Consts.GACHA_ID)data.id;
		m_token				= data.token;
		onPressedDelegate	= handler;
	}

	/**
	 * ボタン押した時.
	 */
	void OnPressed(EX2D_Button button)
	{
		// Presses before SetInfo do nothing, because the handler is still null.
		if (onPressedDelegate != null) {
			onPressedDelegate(gacha_id, m_token);
		}
	}

	void OnOpenDialog()
	{
	}

	void OnCloseDialog()
	{
	}
}
