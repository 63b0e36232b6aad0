/*
 * Extends the event vote window's parsing. After the base Parse succeeds, it stores as
 * EventArtRoot the direct child of RootObject whose name contains UI_DISPLAY_ART_BASE, keeping the
 * last match, and it still returns true when no child matches.
 */
using UnityEngine;

public class ArtVoteWindow : EventVoteWindowBase
{
	protected GameObject m_eventArtRoot;
	readonly string UI_ART_ROOT = "UI_DISPLAY_ART_BASE";

	public GameObject EventArtRoot      { get { return m_eventArtRoot; } }

	/// <summary>
	/// UIWindowのパース
	/// </summary>
	public override bool Parse()
	{
		bool rs = base.Parse();
		if ( rs == false )
		{
			return false;
		}

		foreach ( Transform child in RootObject.transform )
		{
			if ( child.name.Contains( UI_ART_ROOT ) )
			{
				m_eventArtRoot = child.gameObject;
			}
		}

		return true;
	}
}
