/*
 * Defines the selectable 2P shouts and, for each, the text and balloon name shown with it. The
 * Type enum numbers shouts in blocks of twelve: five battle tabs from 0, then room shouts from 60,
 * result shouts from 72 and history shouts from 84. ShoutText and ShoutBalloon are parallel tables
 * indexed by a shout's numeric value, so one Type value selects both its string and its balloon
 * name; both tables end at 83. All three tables are static and are filled once when the class is
 * first initialized.
 */
using System;
using System.Text;

[Serializable]
public class Coop2PShoutData : Coop2PSocketDataBase
{
    /// <summary>
    /// Defaults to TYPE_00 (value 0), not NONE, because an enum field that is never set holds 0.
    /// </summary>
    public Type type;

	
	/// <summary>
	/// Several names share one value: BATTLE_SHOUT_TOP, TYPE_00 and BTL_TAB_00 are all 0, and each
	/// *_TOP, *_TAB_00 and *_SH_00 trio shares its block start. A switch can therefore use only one
	/// name per value, and which name Enum.ToString returns for a shared value is not defined.
	/// </summary>
	public enum Type{
		NONE = -1,
		
		BATTLE_SHOUT_TOP = 0,
		TYPE_00 = 0,
		TYPE_01,
		TYPE_02,
		TYPE_03,
		TYPE_04,
		TYPE_05,
		TYPE_06,
		TYPE_07,
		TYPE_08,
		TYPE_09,
		TYPE_10,
		TYPE_11,

		/// <summary>
		/// Tab starts are twelve apart, one per block of twelve shouts, so tab n begins at n × 12;
		/// for example, BTL_TAB_03 is 36.
		/// </summary>
		BTL_TAB_00 = BATTLE_SHOUT_TOP,	// 0
		BTL_TAB_01 = 12,				// 12
		BTL_TAB_02 = 24,				// 24
		BTL_TAB_03 = 36,				// 36
		BTL_TAB_04 = 48,				// 48

		/// <summary>
		/// Only the first member of each battle tab after tab 0 is pinned, and the rest count up
		/// implicitly. So BTL_01_11 is 23 and BTL_02_00 lands on 24, matching BTL_TAB_02. Adding or
		/// removing a member here shifts every later battle value and breaks that match.
		/// </summary>
		BTL_01_00 = BTL_TAB_01,			// 12
		BTL_01_01,
		BTL_01_02,
		BTL_01_03,
		BTL_01_04,
		BTL_01_05,
		BTL_01_06,
		BTL_01_07,
		BTL_01_08,
		BTL_01_09,
		BTL_01_10,
		BTL_01_11,

		BTL_02_00,						// 24
		BTL_02_01,
		BTL_02_02,
		BTL_02_03,
		BTL_02_04,
		BTL_02_05,
		BTL_02_06,
		BTL_02_07,
		BTL_02_08,
		BTL_02_09,
		BTL_02_10,
		BTL_02_11,

		BTL_03_00,						// 36
		BTL_03_01,
		BTL_03_02,
		BTL_03_03,
		BTL_03_04,
		BTL_03_05,
		BTL_03_06,
		BTL_03_07,
		BTL_03_08,
		BTL_03_09,
		BTL_03_10,
		BTL_03_11,

		BTL_04_00,						// 48
		BTL_04_01,
		BTL_04_02,
		BTL_04_03,
		BTL_04_04,
		BTL_04_05,
		BTL_04_06,
		BTL_04_07,
		BTL_04_08,
		BTL_04_09,
		BTL_04_10,
		BTL_04_11,


		/// <summary>
		/// Explicit restart: BTL_04_11 is 48 + 11 = 59, so room shouts begin right after it at 60;
		/// the result (72) and history (84) blocks are pinned the same way.
		/// </summary>
		ROOM_SHOUT_TOP = 60,
		ROOM_TAB_00 = ROOM_SHOUT_TOP,
		ROOM_SH_00 = ROOM_SHOUT_TOP,
		ROOM_SH_01,
		ROOM_SH_02,
		ROOM_SH_03,
		ROOM_SH_04,
		ROOM_SH_05,
		ROOM_SH_06,
		ROOM_SH_07,
		ROOM_SH_08,
		ROOM_SH_09,
		ROOM_SH_10,
		ROOM_SH_11,

		RESULT_SHOUT_TOP = 72,
		RESULT_TAB_00 = RESULT_SHOUT_TOP,
		RESULT_SH_00 = RESULT_SHOUT_TOP,
		RESULT_SH_01,
		RESULT_SH_02,
		RESULT_SH_03,
		RESULT_SH_04,
		RESULT_SH_05,
		RESULT_SH_06,
		RESULT_SH_07,
		RESULT_SH_08,
		RESULT_SH_09,
		RESULT_SH_10,
		RESULT_SH_11,
		
		HISTORY_SHOUT_TOP = 84,
		HISTORY_TAB_00 = HISTORY_SHOUT_TOP,
		HISTORY_SH_00 = HISTORY_SHOUT_TOP,
		HISTORY_SH_01,
		HISTORY_SH_02,
		HISTORY_SH_03,
		HISTORY_SH_04,
		HISTORY_SH_05,
		HISTORY_SH_06,
		HISTORY_SH_07,
		HISTORY_SH_08,
		HISTORY_SH_09,
		HISTORY_SH_10,
		HISTORY_SH_11,
		/// <summary>
		/// MAX follows HISTORY_SH_11 (95) and so equals 96.
		/// </summary>
		MAX
	}
	
	/// <summary>
	/// The three balloon names that ShoutBalloon chooses from. This table must be declared above
	/// ShoutBalloon, because static field initializers run in text order and a later position would
	/// leave it null while ShoutBalloon is built.
	/// </summary>
	private static string[] ShoutBalloonType = {
		"gd_shout_01",
        "gd_shout_02",
        "gd_shout_03",
	};
	
	/// <summary>
	/// Built once during static initialization, so each entry holds the string GameString returned
	/// at that moment. Position equals a Type value: the 84 entries cover values 0 through 83,
	/// block by block in enum order. Entry 48 reuses the key of entry 4, and entries 49 to 59 are
	/// empty.
	/// </summary>
	public static string[] ShoutText = {
		GameString.GetString("EV_COOP2P_SHOUT_00"),		// 	0 
		GameString.GetString("EV_COOP2P_SHOUT_01"),		// 	1 
		GameString.GetString("EV_COOP2P_SHOUT_02"),		// 	2 
		GameString.GetString("EV_COOP2P_SHOUT_03"),		//  3 
		GameString.GetString("EV_COOP2P_SHOUT_04"),		//	4 
		GameString.GetString("EV_COOP2P_SHOUT_05"),		//	5 
		GameString.GetString("EV_COOP2P_SHOUT_06"),		//	6 
		GameString.GetString("EV_COOP2P_SHOUT_07"),		//	7 
		GameString.GetString("EV_COOP2P_SHOUT_08"),		//	8 
		GameString.GetString("EV_COOP2P_SHOUT_09"),		//	9 
		GameString.GetString("EV_COOP2P_SHOUT_10"),		//	10 
		GameString.GetString("EV_COOP2P_SHOUT_11"),		//	11 

		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_00"),	// 	12
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_01"),	// 	13
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_02"),  	// 	14
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_03"),	// 	15
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_04"),	// 	16
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_05"),	// 	17
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_06"),	// 	18
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_07"),	// 	19
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_08"),	// 	20
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_09"), 	// 	21
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_10"), 	// 	22
		GameString.GetString("EV_COOP2P_SHOUT_GREETINGS_11"), 	// 	23

		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_00"),	// 	24
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_01"),	// 	25
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_02"),	// 	26
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_03"),	// 	27
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_04"),	// 	28
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_05"),	// 	29
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_06"),	// 	30
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_07"),	// 	31
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_08"),	// 	32
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_09"),	// 	33
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_10"), // 	34
		GameString.GetString("EV_COOP2P_SHOUT_EMOTION_11"), // 	35

		GameString.GetString("EV_COOP2P_SHOUT_SKILL_00"),	// 	36
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_01"),	// 	37
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_02"),	// 	38
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_03"),	// 	39
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_04"),	// 	40
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_05"),	// 	41
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_06"),	// 	42
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_07"),	// 	43
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_08"),	// 	44
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_09"),	// 	45
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_10"), 	// 	46
		GameString.GetString("EV_COOP2P_SHOUT_SKILL_11"), 	// 	47

		GameString.GetString("EV_COOP2P_SHOUT_04"),			// 	48  
		string.Empty,										// 	49  
		string.Empty,										// 	50  
		string.Empty,										// 	51  
		string.Empty,										// 	52  
		string.Empty,										// 	53  
		string.Empty,										// 	54  
		string.Empty,										// 	55  
		string.Empty,										// 	56  
		string.Empty,										// 	57  
		string.Empty,                  						// 	58  
		string.Empty,								   		// 	59  

		GameString.GetString("EV_COOP2P_ROOM_SHOUT_00"),		// 	60
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_01"),		// 	61
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_02"),		// 	62
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_03"),		// 	63
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_04"),		// 	64
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_05"),		// 	65
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_06"),		// 	66
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_07"),		// 	67
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_08"),		// 	68
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_09"),		// 	69
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_10"),		// 	70
		GameString.GetString("EV_COOP2P_ROOM_SHOUT_11"),		// 	71

		GameString.GetString("EV_COOP2P_RESULT_SHOUT_00"),		// 	72
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_01"),		// 	73 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_02"),		// 	74 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_03"),		// 	75 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_04"),		// 	76 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_05"),		// 	77 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_06"),		// 	78 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_07"),		// 	79 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_08"),		// 	80 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_09"),		// 	81 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_10"), 		// 	82 
		GameString.GetString("EV_COOP2P_RESULT_SHOUT_11"), 		// 	83
	};

	/// <summary>
	/// Uses the same indexing as ShoutText: 84 entries, each naming one of the three balloons. For
	/// example, TYPE_00 (0) uses ShoutBalloonType[2] and TYPE_01 (1) uses ShoutBalloonType[0].
	/// Changing the shout order in the enum means reordering this table and ShoutText together.
	/// </summary>
	public static string[] ShoutBalloon = {
		ShoutBalloonType[2],	// 0
		ShoutBalloonType[0],	// 1
		ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[1],
		ShoutBalloonType[2],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[1],
		ShoutBalloonType[0],

		ShoutBalloonType[2],	// 12
		ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[2],
		ShoutBalloonType[2],
		ShoutBalloonType[2],
		ShoutBalloonType[2],
		ShoutBalloonType[2],	// 23

		ShoutBalloonType[0], 	// 24
		ShoutBalloonType[2],
		ShoutBalloonType[2],
		ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[2],
		ShoutBalloonType[1], 	// 35

        ShoutBalloonType[0],  // 36
        ShoutBalloonType[0],
        ShoutBalloonType[0],
        ShoutBalloonType[0],
        ShoutBalloonType[0],
        ShoutBalloonType[0],
        ShoutBalloonType[0],
        ShoutBalloonType[0],
        ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[2],
		ShoutBalloonType[2], 	// 47

		ShoutBalloonType[0],	// 48
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],	// 59

		ShoutBalloonType[2],	// 60
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[1],
		ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[2],	// 71

		ShoutBalloonType[2],	// 72
		ShoutBalloonType[2],
		ShoutBalloonType[0],
		ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[0],
		ShoutBalloonType[2],
		ShoutBalloonType[1],
		ShoutBalloonType[2],
		ShoutBalloonType[2],
		ShoutBalloonType[2],
		ShoutBalloonType[0]		//83

	};

}
