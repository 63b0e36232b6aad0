/// <summary>
/// 援護キャラ(覚醒サポーター)へクエストのイベントを届けるコントローラー.
/// 援護キャラはイベントの内容でスキルの発動条件を満たしていく.
/// </summary>
public class ExAwakeSupporterQuestEventController : QuestEventControllerBase
{
	/// <summary>
	/// Stays null until SetExAwakeSupporter is called. While it is null, every override below drops
	/// its event.
	/// </summary>
	private ExAwakeSupporter m_exAwakeSupporter = null;

	/// <summary>
	/// イベントを届ける援護キャラを設定する.
	/// </summary>
	public void SetExAwakeSupporter( ExAwakeSupporter exAwakeSupporter )
	{
		// Passing null stops delivery without unregistering the controller.
		m_exAwakeSupporter = exAwakeSupporter;
	}

	// 問題回答時.
	protected override void OnAnswered( EventData data )
	{
		if( m_exAwakeSupporter != null )
		{
			m_exAwakeSupporter.OnAnswered( data );
		}
	}

	// スキル発動.
	protected override void OnUseSkill( EventData data )
	{
		if( m_exAwakeSupporter != null )
		{
			m_exAwakeSupporter.OnUseSkill( data );
		}
	}

	// スキル発動終了.
	protected override void OnFinishSkill( EventData data )
	{
		if( m_exAwakeSupporter != null )
		{
			m_exAwakeSupporter.OnFinishSkill( data );
		}
	}

	// カードレジェンド覚醒発動.
	protected override void OnCardLegendMode( EventData data )
	{
		if( m_exAwakeSupporter != null )
		{
			m_exAwakeSupporter.OnCardLegendMode( data );
		}
	}

	// カードの残HPが変わったとき.
	protected override void OnCardHpRatioChanged( EventData data )
	{
		if( m_exAwakeSupporter != null )
		{
			m_exAwakeSupporter.OnCardHpRatioChanged( data );
		}
	}

	// カードがダメージを受けた時.
	protected override void OnCardDamaged( EventData data )
	{
		if( m_exAwakeSupporter != null )
		{
			m_exAwakeSupporter.OnCardDamaged( data );
		}
	}

	// チェインが減った.
	protected override void OnChainReduced( EventData data )
	{
		if( m_exAwakeSupporter != null )
		{
			m_exAwakeSupporter.OnChainReduced( data );
		}
	}
}
