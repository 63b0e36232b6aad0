/*
 * Keeps the button disabled from Awake until Start, then enables it in Start unless
 * IsDisableAutoButtonEnableFunc was set first; that opt-out applies to a single Start only.
 */
using UnityEngine;


/// <summary>
/// exスプライトの2D用ボタンの拡張クラス.
/// 
/// ２D用のボタンのサンプルコンポーネント。
/// こちら、拡張ボータンですが、Button機能はOFFのまま、表示されます.
/// デフォルトがOFFなのでエクステンションする必要はありません.
/// </summary>
public class ExtEX2D_Button : EX2D_Button
{
	private bool m_isDisableAutoButtonEnableFunc;
	
	public bool IsDisableAutoButtonEnableFunc { get{ return m_isDisableAutoButtonEnableFunc; } set{ m_isDisableAutoButtonEnableFunc = value; }}
	
	private void Awake()
	{
		ButtonEnable = false;
	}
	
	public override void Start ()
	{
		base.Start();
		if( false == IsDisableAutoButtonEnableFunc )
		{
			ButtonEnable = true;
		}
		
		IsDisableAutoButtonEnableFunc = false;
	}
}
