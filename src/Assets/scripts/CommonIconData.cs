using UnityEngine;

/// <summary>
/// 参加メンバーのアイコン (リーダーカードと画像)
/// </summary>
public class CommonIconData
{
	public int cardID;
	public int attr;
	public Texture2D image;
}
