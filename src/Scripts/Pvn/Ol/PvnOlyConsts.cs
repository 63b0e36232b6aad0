/*
 * Holds shared constants and small types for the event screens: voice keys passed to the character
 * voice player, medal and area kinds, and the serializable border set for team names.
 */
using System;
public static class PvnOlyConsts
{
	public const int ExecVersion = 1;	// バージョン指定

	public const	bool IsEnable = true;

	public static class VOICE_KEYS
	{
		public static readonly string START = "start";
		public static readonly string TAP_01 = "tap_01";
		public static readonly string TAP_02 = "tap_02";
		public static readonly string TAP_03 = "tap_03";
		public static readonly string ANGRY = "angry";
		public static readonly string MEDAL = "medal";
		public static readonly string HQ_01 = "hq_01";
		public static readonly string HQ_02 = "hq_02";
		public static readonly string HQ_03 = "hq_03";
	}

	public	enum Medal
	{
		Gold,
		Silver,
		Bronze,
		/// <summary>
		/// Max follows the three medals, so its value 3 equals their count.
		/// </summary>
		Max,
	}

	[Serializable]
	public class	TeamNameBorderSetting
	{
		public	exGUIBorder		gold;
		public	exGUIBorder		silver;
		public	exGUIBorder		bronze;
	}

	public	enum VERSION
	{
		AREA_RULE,
		NORMAL_AND_EVENT,
		NORMAL_AND_EVENT_SUB_QUEST,
	}

	public	enum AreaKind
	{
		Normal,
		HQ,
	}

	public enum WorldButtonKind {
		Normal,
		Event,
		HQ,
	}
}
