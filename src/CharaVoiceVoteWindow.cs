/*
 * Vote window whose parsing adds nothing to CharacterVoteWindowBase's own parse.
 */
using UnityEngine;

public class CharaVoiceVoteWindow : CharacterVoteWindowBase
{
    public override bool Parse()
	{
		return base.Parse();
	}
}
