/*
 * Relays animation events to the cardStatusView_CardNewSS given to SetHost and plays sound effects
 * chosen by the stored attr and SE flag. Each relay forwards only once SetHost has been called.
 */
using UnityEngine;

public class cardStatusView_CardNewSSAnimation : MonoBehaviour {
	private cardStatusView_CardNewSS host;
	/// <summary>
	/// Defaults to 0, so the fire sounds are chosen until SetAttr is called.
	/// </summary>
	private int m_CardAttr = 0;
	/// <summary>
	/// False by default, so PlaySEwhenEnabled stays silent until SetSEFlag(true).
	/// </summary>
	private bool m_isEnabledSE;

	public void SetAttr( int attr )
	{
		m_CardAttr = attr;
	}
	public void SetSEFlag( bool flg )
	{
		m_isEnabledSE = flg;
	}

	public void SetHost(cardStatusView_CardNewSS host)
	{
		this.host = host;
	}

	private void OnCardInFinished()
	{
		if( host != null )
		{
			host.OnCardInFinished();
		}
	}

	private void OnCardToBigFinished()
	{
		if (host != null)
		{
			host.OnCardToBigFinished();
		}
	}

	private void OnCardCloseFinished()
	{
		if (host != null)
		{
			host.OnCardCloseFinished();
		}
	}

	private void OnTurnChangeCloseFinished()
	{
		// Expects host to be a cardStatusView_Card_Legend; the as-cast yields null for any other
		// host type.
		if (host != null)
		{
			(host as cardStatusView_Card_Legend).OnTurnChangeFinished();
		}
	}

	private void PlaySEwhenEnabled( SoundManager.SE se )
	{
		SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
		if( sm == null )
		{
			return;
		}
		
		if( m_isEnabledSE )
		{
			sm.PlaySE( se, -1 );
		}
	}
	/// <summary>
	/// The int argument 1 becomes true and any other value false for OnSwitchBgActive; host must be
	/// a cardStatusView_Card_Legend here too.
	/// </summary>
	private void OnSwitchBg( int flag )
	{
		if( host != null )
		{
			(host as cardStatusView_Card_Legend).OnSwitchBgActive( flag == 1 ? true : false );
		}
	}

	private void PlaySEAttrMarkOn()
	{
		SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
		if( sm == null )
		{
			return;
		}

		// An attr outside 0–2 plays nothing.
		switch (m_CardAttr)
		{
		case 0:
			sm.PlaySE( SoundManager.SE.Atk_F_Sp_Small, -1 );
			break;
		case 1:
			sm.PlaySE( SoundManager.SE.Atk_W, -1 );
			break;
		case 2:
			sm.PlaySE( SoundManager.SE.Atk_T, -1 );
			break;
		}
	}
	private void PlaySECardAppear_F()
	{
		SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
		// Each appear sound checks its own attr, so a clip can fire all three events and only the
		// matching one sounds.
		if( sm == null || m_CardAttr != 0 )
		{
			return;
		}
		sm.PlaySE( SoundManager.SE.Atk_F_Sp_Big, -1 );
	}
	private void PlaySECardAppear_W()
	{
		SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
		if( sm == null || m_CardAttr != 1 )
		{
			return;
		}
		sm.PlaySE( SoundManager.SE.Gacha, 5 );
	}
	private void PlaySECardAppear_T()
	{
		SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
		if( sm == null || m_CardAttr != 2 )
		{
			return;
		}
		sm.PlaySE( SoundManager.SE.GachaThunder, -1 );
	}

	private void PlaySE( SoundManager.SE se )
	{
		SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
		if( sm == null )
		{
			return;
		}
		sm.PlaySE( se, -1 );
	}
	/**
	 * 拡張カードの演出を再生
	 */
	private void PlayExtensionEffect()
	{
		if( host != null )
		{
			host.PlayExtensionEffect();
		}
	}
}
