using UnityEngine;

/// <summary>
/// 報酬alu群に使用するデータ
/// </summary>
public class ScoreEventResultItemData
{
    // タイプ
    public int type;
    // スコア(小)
    public int prevPoint;
    // スコア(大)
    public int nextPoint;
	// 数
	public int itemCnt;
	//カードデータ
    public CardData cardData;
	// 用紙
    public CardIconBase charaIcon;
	//用紙テクスチャ
    public Texture2D cardTexture;
	//ランキングマーク
    public Texture2D rankTexture;
}
