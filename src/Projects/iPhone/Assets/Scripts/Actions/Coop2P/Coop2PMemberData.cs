/// <summary>
/// Holds one member's state in a two-player room: status, card, turn order, sync flags, answers,
/// per-card user info and attack data. ContainsDeckAttr checks the cards in userInfo against a bit
/// mask of attributes. The nested types group the status, card and sync fields, and their starting
/// values mark data not yet received, such as hpRatio 1, subAttribute -1 and answer counts -1.
/// </summary>
public class Coop2PMemberData
{
	/// <summary>会員ID</summary>
	public long memberID;
	/// <summary>ユーザーステータス情報</summary>
	public StatusData status = new StatusData();
	/// <summary>カード情報</summary>
	public CardData card = new CardData();
	/// <summary>ログイン時間</summary>
	public long loginTime;
	/// <summary>ターン順序</summary>
	public int turn;

	public bool isSync;
	public SyncStateData syncData = new SyncStateData();

	public Coop2PAnswerData answerData = new Coop2PAnswerData();
	public Coop2PUserInfoData userInfo = new Coop2PUserInfoData();
	public Coop2PMemberAttackData memberAtkData;

	/// <summary>
	/// Six slots, each null until assigned.
	/// </summary>
	public RaidShoutNewElementData[] stampData = new RaidShoutNewElementData[6];

	public int isDeadAttr = 0;
	public bool isFinishedReceiveReflectionDamage;


	public bool ContainsDeckAttr(int targetAttrBit)
	{
		Coop2PUserCardInfoData[] cards = userInfo.Cards;
		for (int i=0; i<cards.Length; i++)
		{
			// Each card sets bit 1 << cardAttr, so cards with attributes 0 and 2 give bits 1 and
			// 4. A mask of 5 matches and a mask of 2 does not, and an empty card array returns
			// false.
			if(((1 << cards[i].cardAttr) & targetAttrBit) != 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ステータスデータ
	/// </summary>
	public class StatusData
	{
		public long userID;
		public int level;
		public string name;
		public string comment;
		public int resurrectionCount;
		public float hpRatio = 1f;
	}
	/// <summary>
	/// カードデータ
	/// </summary>
	public class CardData
	{
		public int cardID;
		public int attack;
		public int hp;
		public int attribute;
		public int subAttribute = -1;
		public int rare;
		public string iconName;
		public int flashIconType;
	}

	public class SyncStateData
	{
		public bool isLogOut;
		public Coop2PManager.State state = Coop2PManager.State.Portal;
		public int totalAnswerCnt = -1;
		public int totalCorrectCnt = -1;
		public bool isTurnEnd = false;
		public bool isDied = false;
		public bool readyToQuest;
		public bool finishQuest;
		public bool readyToBattle;
		public bool finishBattle;
	}

}
