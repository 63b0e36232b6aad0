/*
 * Drives one row of the serial-code list: SetupInfo stores the row index, its SerialData and two
 * callbacks, fills the title and info texts and empties the code text. The code button handler
 * passes the current code text and the data's inputLen to the first callback. The send handler
 * passes the data's id and the same text to the second. SetCode and SetButtonEnable let the owner
 * update the row afterwards.
 */
using UnityEngine;
using System;

public class SerialCodeList : MonoBehaviour
{
	[SerializeField]
	private SysFontText text_title;	// タイトル

	[SerializeField]
	private SysFontText text_info;	// 説明

	[SerializeField]
	private SysFontText text_code;	// コード

	[SerializeField]
	private EX2D_Button button_code;// コードを押すボタン

	[SerializeField]
	private EX2D_Button button_send;// 送信ボタン

	// コードボタンを押したとき
	private Action<int, string, int> mOnPressedCode; 

	// 送信ボタンを押したとき
	private Action<int, int, string> mOnPressedSend;

	// 識別子
	private int mIndex;

	// シリアルコードデータ
	private SerialData mSerialData;

	void Start () 
	{
	}
	
	// 情報の設定
	public void SetupInfo(int index, SerialData serialData, string title, string info, Action<int, string, int> onPressedCode, Action<int, int, string> onPressedSend)
	{
		mIndex = index;
		mSerialData = serialData;

		text_title.Text = title;
		text_info.Text = info;
		SetCode(string.Empty);

		mOnPressedCode = onPressedCode;
		mOnPressedSend = onPressedSend ;
	}

	// 入力したコードを反映する
	public void SetCode(string code)
	{
		text_code.Text = code;
	}

	// コードボタンを押したとき
	private void OnPressedCode(EX2D_Button button)
	{
		if(mOnPressedCode != null)
		{
			mOnPressedCode(mIndex, text_code.Text, mSerialData.inputLen);
		}
	}

	// 送信ボタンを押したとき
	private void OnPressedSend(EX2D_Button button)
	{
		if(mOnPressedSend != null)
		{
			// どのインデックスのボタンか, CampaignId, コードの名前
			mOnPressedSend(mIndex, mSerialData.id, text_code.Text);
		}
	}

	// ボタンの有効化/無効化
	public void SetButtonEnable(bool isEnable)
	{
		button_code.ButtonEnable = isEnable;
		button_send.ButtonEnable = isEnable;
	}

	// 高さを受け取る
	public float GetHeight()
	{
		// スワイプ時、次の場所を計算するのに使います
		return 160.0f;
	}
}
