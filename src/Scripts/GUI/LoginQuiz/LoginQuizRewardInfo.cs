/*
 * Holds quiz rewards parsed from server JSON. Reward keeps a type set by the subclass constructor,
 * a kind set through SetKind, an amount and display text. Each subclass fills these from its JSON
 * value and formats currency amounts into a localized string. ParseReward reads one reward under a
 * key and takes the first field found among card, crystal, money and friendPoint. ParseRewards
 * adds each of those fields that is present, in that fixed order.
 */
using System.Collections.Generic;

public class LoginQuizRewardInfo 
{
	public class Reward
	{
		/// <summary>
		/// The slot a reward belongs to; the dialog filters by kind in each of its modes.
		/// </summary>
		public enum Kind
		{
			CORRECT,
			COUNT,
			NEXT_COUNT,
			MISS,
			MAX
		}

		/// <summary>
		/// The order matters because LoginQuizDialogItem indexes its icon names by (int)Type.
		/// </summary>
		public enum Type
		{
			Card,
			Crystal,
			Money,
			FriendPoint,
			Max
		}

		private Type _type;
		public Type type
		{
			get
			{
				return _type;
			}
		}

		private Kind _kind;
		public Kind kind
		{
			get
			{
				return _kind;
			}
		}

		/// <summary>
		/// Returns this so construction and kind setting chain in one expression.
		/// </summary>
		public Reward SetKind(Kind k)
		{
			_kind = k;
			return this;
		}

		protected int _num;
		public int num
		{
			get
			{
				return _num;
			}
		}

		protected string _text = string.Empty;
		public string Text
		{
			get
			{
				return _text;
			}
		}

		protected Reward(Type type)
		{
			_type = type;
		}
	}

	public class RewardCard : Reward
	{
		/// <summary>
		/// Filled from the card JSON; the card's name becomes Text.
		/// </summary>
		public CardData _data = new CardData();

		public RewardCard() : base(Type.Card) {}

		public RewardCard(JSONObject src) : this()
		{
			_data.json2CardData(src,false);
			_text = _data.name;
		}
	}

	public class RewardMoney : Reward
	{
		public RewardMoney() : base(Type.Money) {}

		public RewardMoney(int src) : this()
		{
			_num = src;
			_text = string.Format(GameString.GetString("SYS_MONEY_UNION"), _num);
		}
	}


	public class RewardCrystal : Reward
	{
		public RewardCrystal() : base(Type.Crystal) {}

		public RewardCrystal(int src) : this()
		{
			_num = src;
			_text = string.Format(GameString.GetString("SYS_CRYSTAL_UNION"), _num);
		}
	}

	public class RewardFriendPoint : Reward
	{
		public RewardFriendPoint() : base(Type.FriendPoint) {}

		public RewardFriendPoint(int src) : this()
		{
			_num = src;
			_text = string.Format(GameString.GetString("SYS_FP_UNION"), _num);
		}
	}

	//サーバーから来るdata持ってる
	public static readonly string REWARD_CARD = "card";
	public static readonly string REWARD_CRYSTAL = "crystal";
	public static readonly string REWARD_MONEY = "money";
	public static readonly string REWARD_FRIENDPOINT = "friendPoint";

	/// <summary>
	/// Returns null if the key is missing or holds no known field; with both crystal and money
	/// present under the key, only crystal is returned because it is checked first.
	/// </summary>
	public static Reward ParseReward(string key, JSONObject src, Reward.Kind kind) 
	{
		if(!src.HasField (key)) 
			return null;

		var f = src.GetField (key);
		if(f.HasField (REWARD_CARD) ) {
			RewardCard t = new RewardCard(f.GetField(REWARD_CARD));
			return t.SetKind(kind);
		}
		else if (f.HasField(REWARD_CRYSTAL))
		{
			RewardCrystal t = new RewardCrystal(f.GetInt(REWARD_CRYSTAL, 0));
			return t.SetKind(kind);
		}
		else if (f.HasField(REWARD_MONEY))
		{
			RewardMoney t = new RewardMoney(f.GetInt(REWARD_MONEY, 0));
				return t.SetKind(kind);
		}
		else if (f.HasField(REWARD_FRIENDPOINT))
		{
			RewardFriendPoint t = new RewardFriendPoint(f.GetInt(REWARD_FRIENDPOINT, 0));
			return t.SetKind(kind);
		}
		else
			return null;
	}

	/// <summary>
	/// A null source gives an empty list; an object with crystal and money fields gives two
	/// rewards, crystal first, all with the given kind.
	/// </summary>
	public static List<Reward> ParseRewards(JSONObject src, Reward.Kind kind) 
	{
		List<Reward> ret = new List<Reward>();

		if (src != null) 
		{
			if (src.HasField (REWARD_CARD)) 
			{
				RewardCard t = new RewardCard(src.GetField(REWARD_CARD));

				Reward reward = t.SetKind(kind);
				ret.Add(reward);
			}
			if (src.HasField (REWARD_CRYSTAL)) 
			{
				RewardCrystal t = new RewardCrystal(src.GetInt(REWARD_CRYSTAL, 0));

				Reward reward = t.SetKind(kind);
				ret.Add(reward);
			}
			if (src.HasField (REWARD_MONEY)) 
			{
				RewardMoney t = new RewardMoney(src.GetInt(REWARD_MONEY, 0));

				Reward reward = t.SetKind(kind);
				ret.Add(reward);
			}
			if (src.HasField (REWARD_FRIENDPOINT)) 
			{
				RewardFriendPoint t = new RewardFriendPoint(src.GetInt(REWARD_FRIENDPOINT, 0));

				Reward reward = t.SetKind(kind);
				ret.Add(reward);
			}
		}
		return ret;
	}
}
