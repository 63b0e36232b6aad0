/*
 * Vote window that relies wholly on CharacterVoteWindowBase for parsing its UI.
 */
using UnityEngine;

public class CharacterVoteWindow : CharacterVoteWindowBase
{
	public override bool Parse()
	{
		return base.Parse();
	}
}
