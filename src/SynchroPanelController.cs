using UnityEngine;

/// <summary>
/// シンクロ率パネルイベントのクエスト中コントローラー.
/// 右脳クイズの正解でシンクロ率が上がり、シンクロ率(%)の分だけ攻撃力が上がる.
/// </summary>
public class SynchroPanelController : QuestEventControllerBase
{
	// シンクロ率の上限(サーバーの指定が無い時)
	private const int DEFAULT_MAX_POINT = 100;

	// シンクロ率の情報(中断復帰用にも現在値を書き戻す)
	private SynchroRateDate m_data;

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize( SynchroRateDate data, string battleUIAssetName, bool isResume )
	{
		m_data = data;
	}

	/// <summary>
	/// シンクロ率を上げる.
	/// </summary>
	public void AddSynchroPoint( int plusPoint )
	{
		// A maxPoint of 0 or less means no server limit. For example, current 95 plus 10 with
		// maxPt 0 gives 100.
		int maxPoint = ( m_data.maxPoint > 0 ) ? m_data.maxPoint : DEFAULT_MAX_POINT;
		// The clamp also stops a negative plusPoint from going below 0. The value is written back
		// into m_data.
		m_data.currentPoint = Mathf.Clamp( m_data.currentPoint + plusPoint, 0, maxPoint );
	}

	/// <summary>
	/// 現在のシンクロ率.
	/// </summary>
	public int GetCurrentSynchroPoint()
	{
		return m_data.currentPoint;
	}

	/// <summary>
	/// シンクロ率による攻撃力アップ(%).
	/// </summary>
	public float GetAttPercentageUp()
	{
		// One point equals one percent, so 30 points returns 30f.
		return (float)m_data.currentPoint;
	}
}
