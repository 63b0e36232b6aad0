/*
 * Parses the data for a top banner event: reward texts at the event level and a list of per-quest
 * cards, each with titles, a boss card, rewards and an optional treasure. json2Data reads the
 * nested TopBannerEventData object and builds one TopBannerCardData per CardList entry through
 * SetJsonData. getCardStatusDict then regroups those cards by difficulty mode for display.
 */
using System.Collections.Generic;
using System.Collections;

public class TopBannerEventData : AbstractData
{
	public int id;
	public int eventDungeonId;
	public string rewardExplain;
	public string rewardDrop;
	public string rewardAlert;
	public int buttonLayoutType = 0;
	/// <summary>
	/// Holds TopBannerCardData items; it stays null until json2Data finds the TopBannerEventData
	/// field.
	/// </summary>
	public ArrayList cardStatusList;
	
	public TopBannerEventData() : base ()
	{}
	
	public override void json2Data(JSONObject jsonObject)
	{                   
		// Without the wrapper object the method returns at once, and every field keeps its
		// previous value.
		if(!jsonObject.HasField("TopBannerEventData"))
		{
			return;
		}
		
		JSONObject topBannerCard = jsonObject.GetField("TopBannerEventData");
		this.rewardExplain = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(topBannerCard, "rewardExplain"), false);
		this.rewardDrop= convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(topBannerCard, "rewardDrop"), false);
		this.rewardAlert= convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(topBannerCard, "rewardAlert"), false);
		// The layout type is read from the questListCol key and defaults to 0.
		this.buttonLayoutType = topBannerCard.GetInt("questListCol", 0);
		
		this.cardStatusList = new ArrayList();
		ArrayList cardList = topBannerCard.GetField("CardList").list;
		int num = 0;
		foreach(JSONObject json in cardList)
		{
			TopBannerCardData topBannerCardData = new TopBannerCardData();
			topBannerCardData.SetJsonData(json);
			this.cardStatusList.Add(topBannerCardData);
			num++;
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
	
	/// <summary>
	/// Builds a new dictionary on each call and groups the cards by difficultyMode, keeping their
	/// original order within a group. Cards with modes A, B, A give A → [first, third] and B →
	/// [second]. Requires json2Data to have filled cardStatusList first.
	/// </summary>
	public Dictionary<DifficultyMode, ArrayList> getCardStatusDict()
	{
		Dictionary<DifficultyMode, ArrayList> cardStatusDict = new Dictionary<DifficultyMode, ArrayList>();
		foreach(TopBannerCardData topBannerCardData in this.cardStatusList)
		{
			if(!cardStatusDict.ContainsKey(topBannerCardData.difficultyMode))
			{
				ArrayList cardList = new ArrayList();
				cardStatusDict.Add(topBannerCardData.difficultyMode, cardList);
			}
			ArrayList masterData = cardStatusDict[topBannerCardData.difficultyMode];
			masterData.Add(topBannerCardData);
		}
		return cardStatusDict;
	}
    
	/// <summary>
	/// One quest card of the banner. The reward dictionaries are keyed by the reward's position in
	/// the reward array, so their keys line up with the indices of rewardText.
	/// </summary>
	public class TopBannerCardData
	{
		public string cardStatus = string.Empty;
		public string cardExplain = string.Empty;
		public string subTitle = string.Empty;
		public string questTitle = string.Empty;
		public string dropExplain = string.Empty;
		public List<string> rewardText = new List<string>();
		public Dictionary<int, int> crystalList = new Dictionary<int, int>();
		public Dictionary<int, int> moneyList = new Dictionary<int, int>();
		public Dictionary<int, int> friendList = new Dictionary<int, int>();
		public Dictionary<int, int> deckCostList = new Dictionary<int, int>();
		public Dictionary<int, int> boxList = new Dictionary<int, int>();
		public Dictionary<int, int> expList = new Dictionary<int, int>();
		public Dictionary<int, List<CardData>> cardList = new Dictionary<int, List<CardData>>();
		public Dictionary<int, List<int>> cardNumList = new Dictionary<int, List<int>>();
		/// <summary>
		/// Keeps its default value when the card JSON has no mode key.
		/// </summary>
		public DifficultyMode difficultyMode;
		/// <summary>
		/// Set to true as soon as any treasure card, friend point or money amount is found.
		/// </summary>
		public bool treasureFlag;
		public int treasureFriendPoint;
		public int treasureMoney;
		public List<CardData> treasureList = new List<CardData>();
		public CardData bossCardData;
		
		/// <summary>
		/// Meant for a freshly created instance: the lists only grow and the dictionaries use Add,
		/// so parsing twice into one object would run into repeated reward indices.
		/// </summary>
		public void SetJsonData(JSONObject jsonObject)
		{
			this.subTitle = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("subTitle", string.Empty), false);
			this.questTitle = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("questTitle", string.Empty), false);
			if (jsonObject.HasField("mode"))
			{
				this.difficultyMode = (DifficultyMode)jsonObject.GetInt("mode", 0);
			}
			JSONObject boss = jsonObject.GetField("bossCard");
			int num = 0;
			// The boss card is built only when the boss object carries the a key; otherwise
			// bossCardData stays null, while dropExplain is still read from the boss object.
			if (boss.HasField("a"))
			{
				CardData bossCard = new CardData();
				bossCard.json2CardData(boss, false);
				this.bossCardData = bossCard;
			}
			this.dropExplain = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(boss.GetString("dropExplain", string.Empty), false);
			ArrayList rewardList = jsonObject.GetField("reward").list;
			num = 0;
			// num is the reward's index. A reward with crystal at index 0 and money at index 2
			// produces crystalList {0: 1} and moneyList {2: 1}; the value 1 only marks presence.
			foreach(JSONObject reward in rewardList)
			{
				this.rewardText.Add(AbstractData.convertJSONUnicode2UTF8WithoutEncoding(reward.GetString("text", string.Empty), false));
				if(reward.HasField("crystal"))
				{
					this.crystalList.Add(num, 1);
				}
				if(reward.HasField("money"))
				{
					this.moneyList.Add(num, 1);
				}
				if(reward.HasField("friend"))
				{
					this.friendList.Add(num, 1);
				}
				if(reward.HasField("cost"))
				{
					this.deckCostList.Add(num, 1);
				}
				if(reward.HasField("box"))
				{
					this.boxList.Add(num, 1);
				}
				if(reward.HasField("exp"))
				{
					this.expList.Add(num, 1);
				}
				// cardList and cardNumList are parallel arrays: the count for the i-th card is the
				// i-th number, truncated to int. cardNumList therefore needs at least as many
				// entries as cardList.
				if(reward.HasField("cardList"))
				{
					ArrayList cardIdList = reward.GetField("cardList").list;
					ArrayList cardNumberList = reward.GetField("cardNumList").list;
					List<CardData> cardDataList = new List<CardData>();
					List<int> cardNumList = new List<int>();
					int cardNumCount = 0;
					foreach(JSONObject json in cardIdList)
					{
						CardData canvas = new CardData();
						canvas.json2CardData(json, false);
						cardDataList.Add(canvas);
						JSONObject canvasNum = (JSONObject)cardNumberList[cardNumCount];
						cardNumList.Add((int)canvasNum.n);
						cardNumCount++;
					}
					this.cardList.Add(num, cardDataList);
					this.cardNumList.Add(num, cardNumList);
				}
				num++;
			}
			if(jsonObject.HasField("treasure"))
			{
				JSONObject treasure = jsonObject.GetField("treasure");
				if(treasure.HasField("cardList"))
				{
					ArrayList cardList = treasure.GetField("cardList").list;
					// An empty treasure cardList leaves treasureFlag unchanged.
					foreach(JSONObject json in cardList)
					{
						CardData card = new CardData();
						card.json2CardData(json, false);
						this.treasureList.Add(card);
						this.treasureFlag = true;
					}
				}
				if(treasure.HasField("friendPoint"))
				{
					this.treasureFriendPoint = (int)treasure.GetField("friendPoint").n;
					this.treasureFlag = true;
				}
				if(treasure.HasField("moeny"))
				{
					this.treasureMoney = (int)treasure.GetField("moeny").n;
					this.treasureFlag = true;
				}
			}
		}
	}
}
