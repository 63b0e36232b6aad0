/*
 * Maps raid portal voice kinds to their string keys. GetKeyFromVoiceKind returns the matching
 * VOICE_KEYS entry, and string.Empty for UNDEF, MAX or any value without a case.
 */
using UnityEngine;

public static class RaidPortalConsts
{
	public enum VoiceKind
	{
		UNDEF = -1,
		TAP,
		ANGRY,
		DEPARTURE,
		PORTAL_ENTRY,
		MAX,
	}

	public static class VOICE_KEYS
	{
		public static readonly string TAP = "tap";
		public static readonly string ANGRY = "angry";
		public static readonly string DEPARTURE = "onDeparture";
		public static readonly string PORTAL_ENTRY = "portal";
	}

	public static string GetKeyFromVoiceKind( VoiceKind kind )
	{
		switch( kind )
		{
		case VoiceKind.TAP:
			return VOICE_KEYS.TAP;
		case VoiceKind.ANGRY:
			return VOICE_KEYS.ANGRY;
		case VoiceKind.DEPARTURE:
			return VOICE_KEYS.DEPARTURE;
		case VoiceKind.PORTAL_ENTRY:
			return VOICE_KEYS.PORTAL_ENTRY;
		}
		return string.Empty;
	}
}
