/*
 * Positions and plays the selection particles on a card. Initialize finds the flash and loop
 * children, adds unscaled-time handling to their particles, stops them and moves everything to the
 * 3DUI layer. PlaySelectEffect reparents the effect under the chosen card's animation transform
 * and restarts the loop, and the flash unless only the loop is asked for.
 */
using UnityEngine;

/// <summary>
/// カード選択時の誰づすエフェクト
/// </summary>
public class CPCCardSelectEffect : MonoBehaviour 
{
	private Transform m_cachedTransform;
	public Transform CachedTransform{ get{ return m_cachedTransform; } }

	private Transform m_flashTransform;
	private ParticleSystem m_flashParticle;

	private Transform m_loopTransform;
	private ParticleSystem m_loopParticle;

	/// <summary>
	/// 有効無効の設定
	/// </summary>
	public bool IsActive
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive( value );
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		m_cachedTransform = transform;

		// フラッシュエフェクトを取得、設定
		m_flashTransform = m_cachedTransform.FindChild( "Select_Flash" );
		m_flashParticle = m_flashTransform.GetComponentInChildren< ParticleSystem >();
		if( m_flashParticle != null )
		{
			m_flashParticle.gameObject.AddComponent< ParticleSystemUnscaledTimeScale >();
			m_flashParticle.Stop( true );
		}

		// ループエフェクトを取得、設定
		m_loopTransform = m_cachedTransform.FindChild( "Select_Loop" );
		m_loopParticle = m_loopTransform.GetComponentInChildren< ParticleSystem >();
		if( m_loopParticle != null )
		{
			m_loopParticle.gameObject.AddComponent< ParticleSystemUnscaledTimeScale >();
			m_loopParticle.Stop( true );
		}

		Utils.SetLayerChildren( gameObject, "3DUI" );
	}

	/// <summary>
	/// カード選択エフェクトを再生
	/// </summary>
	/// <param name="card">カード</param>
	/// <param name="isLoopOnly">Loopのみ再生するかどうかのフラグ。Falseならフラッシュエフェクトも再生</param>
	public void PlaySelectEffect( CPCCard card, bool isLoopOnly = false )
	{
		// Reparenting and resetting the local transform makes the effect follow the card's
		// animation. Stopping before Play restarts the particles from the beginning even if they
		// were already playing.
		m_cachedTransform.parent = card.AnimationTransform;
		Utils.InitTransform( m_cachedTransform );

		// Flashも再生
		if( isLoopOnly == false && m_flashTransform != null && m_flashParticle != null )
		{
			m_flashParticle.Stop( true );
			m_flashParticle.Play( true );
		}

		if( m_loopTransform != null && m_loopParticle != null )
		{
			m_loopParticle.Stop( true );
			m_loopParticle.Play( true );
		}
	}
}
