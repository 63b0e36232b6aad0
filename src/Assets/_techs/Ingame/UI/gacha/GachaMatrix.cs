/*
 * Turns a pulled card's rarity and attribute into the settings for the gacha animation: start
 * type, temple colour, light flags, whether the board breaks, and two board colour-change values.
 * setup computes and stores all of them, and the get and check methods only read what it stored.
 * Before setup runs, the fields keep their C# defaults: NORMAL, GREEN, GREEN, no lights, no break,
 * and colour changes of 0.
 */
using UnityEngine;

public class GachaMatrix {
	//LEDボードの種類
	public enum BoardType {
			GREEN,
			SILVER,
			GOLD,
			MAX,
	};
	//ガチャ演出の種類
	public enum StartType {
			NORMAL,
			RARE,
	};
	//神殿の種類
	public enum TempleType {
			GREEN,
			PURPLE,
			YELLOW,

			ATTR_FIRE = GREEN,
			ATTR_WATER = PURPLE,
			ATTR_THUNDER = YELLOW,
	};
	//停止タイプ
	private enum Type {
			B,
			BP,
			A,
			AP,
			S,
			SP,
			SS,
			SSP,
			L,
			MAX,
	};
	//演出のフラグタイプ
	private enum GachaLightType {
			KIRA		= (1 << 0),
			LIGHT_A		= (1 << 1),
			LIGHT_B		= (1 << 2),
			LIGHT_L		= (1 << 3),
	};

	//光らすフラグテーブル
	private struct RareMatrix {
			public int lightType;
			public RareMatrix(int _light) {
					lightType = _light;
			}
	};
	/// <summary>
	/// Indexed by the stop type's int value, so its nine entries follow B through L. Each value is
	/// a GachaLightType mask: 1 is KIRA, 3 adds LIGHT_A, 7 adds LIGHT_B, and 15 adds LIGHT_L.
	/// </summary>
	private static readonly RareMatrix[] m_matrix =
	{
			new RareMatrix(1),
			new RareMatrix(1),
			new RareMatrix(3),
			new RareMatrix(3),
			new RareMatrix(7),
			new RareMatrix(7),
			new RareMatrix(7),
			new RareMatrix(7),
			new RareMatrix(15),
	};

	StartType m_startType;
	TempleType m_templeType;
	BoardType m_boardType;
	int m_lightType;
	bool m_isBreak;
	int[] m_colorChange = new int[2];

	public StartType getStartType() { return m_startType; }
	public TempleType getTempleType() { return m_templeType; }
	public BoardType getBoardType() { return m_boardType; }
	public bool checkLightKira() { return (m_lightType & (int)GachaLightType.KIRA) != 0; }
	public bool checkLightL() { return (m_lightType & (int)GachaLightType.LIGHT_L) != 0; }
	public bool checkLightA() { return (m_lightType & (int)GachaLightType.LIGHT_A) != 0; }
	public bool checkLightB() { return (m_lightType & (int)GachaLightType.LIGHT_B) != 0; }
	public bool checkBreak() { return m_isBreak; }
	/// <summary>
	/// Only 0 and 1 are valid indices.
	/// </summary>
	public int getColorChange(int idx) { return m_colorChange[idx]; }

	public void setup(Consts.RARITY rare, int attr) {
			Type mtype = getMatrixType(rare);
			//スタート演出
			m_startType = StartType.NORMAL;
        // The int Range excludes its max, so 0–99 are drawn and a rarity from S_PLUS up gets a 20%
        // chance of the rare start.
        if(rare >= Consts.RARITY.S_PLUS && UnityEngine.Random.Range(0, 100) < 20) {
            m_startType = StartType.RARE;
        }

			//神殿
		switch(attr)
		{
			case 0: m_templeType = TempleType.GREEN; break;
			case 1: m_templeType = TempleType.PURPLE; break;
			// Any attr other than 0 or 1, negatives included, gives a yellow temple.
			default: m_templeType = TempleType.YELLOW; break;
		}

			//光演出
			m_lightType = m_matrix[(int)mtype].lightType;

			//板演出
			m_isBreak = checkBoardBreak(rare);
			m_boardType = BoardType.GREEN;

			//板の色変化
			m_colorChange[0] = m_colorChange[1] = 0;
			// Either rand gives a 0 and a 1 in some order: rand 0 gives [0,1], rand 1 gives [1,0].
			if(mtype == Type.BP) {
					int rand = UnityEngine.Random.Range(0, 2);
					m_colorChange[0] = (rand == 0) ? 0 : 1;
					m_colorChange[1] = (rand == 1) ? 0 : 1;
			} else if(mtype >= Type.A) {
					// From S up, half the time this is [0,2]; otherwise A and above get [1,1]. B
					// keeps [0,0].
					if(mtype >= Type.S && UnityEngine.Random.Range(0, 100) < 50) {
							m_colorChange[0] = 0;
							m_colorChange[1] = 2;
					} else {
							m_colorChange[0] = 1;
							m_colorChange[1] = 1;
					}
			}
	}
	//停止タイプ取得
	private Type getMatrixType(Consts.RARITY rare) {
			// Any rarity not listed falls back to B.
			Type type = Type.B;
			switch(rare)
			{
			  case Consts.RARITY.B:		type = Type.B;	break;
			  case Consts.RARITY.B_PLUS:	type = Type.BP;	break;
			  case Consts.RARITY.A:		type = Type.A;	break;
			  case Consts.RARITY.A_PLUS:	type = Type.AP;	break;
			  case Consts.RARITY.S:		type = Type.S;	break;
			  case Consts.RARITY.S_PLUS:	type = Type.SP;	break;
			  case Consts.RARITY.SS:		type = Type.SS;	break;
			  case Consts.RARITY.SS_PLUS:	type = Type.SSP;	break;
			  case Consts.RARITY.L:		type = Type.L;	break;
			}
			return type;
	}
	//板が割れるかどうか
	private bool checkBoardBreak(Consts.RARITY rare) {
			if(rare >= Consts.RARITY.S) { return true; }
			return false;
	}
}
