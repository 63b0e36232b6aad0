/*
 * Builds a recommended deck of up to five cards from the player's card list, for one attribute or
 * for all, within the user's cost limit. GetCards resets TargetCards, a filtered candidate pool
 * sorted strongest first, and RecommendedDeck, which tracks cost, attribute and recovery counts
 * and bans removed cards. Build passes then relax the rarity, recovery and swap-out rules until
 * five cards fit. The one-attribute path seeds two recovery cards and fills the rest with the
 * strongest cards. The all-attribute path spreads attributes, caps each at three, and steers the
 * fifth card toward a missing attribute. When the deck is short, the card with the worst cost
 * performance is removed, banned, and refilling is retried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RecommendDeckController
{
	#region Constant
	/// <summary>
	/// Number of attributes, also used as the per-attribute cap: a card is skipped once its
	/// attribute already has 3 cards in the deck.
	/// </summary>
	private const int ATTR_NUM = 3;

	/// <summary>1属性デッキに入れる回復カードの数</summary>
	private const int RECOVER_NUM_FOR_ONE_ATTR = 2;
	/// <summary>デッキサイズ</summary>
	private const int DECK_CARD_NUM = 5;
	/// <summary>デッキに入れる最低のカードのレア</summary>
	private const Consts.RARITY MIN_RAITY = Consts.RARITY.A;
	#endregion

	#region Variable
	private readonly TargetCards m_targetCards = new TargetCards();
	private readonly RecommendedDeck m_deck = new RecommendedDeck();
	private readonly StrongCardComparer m_comparer = new StrongCardComparer();
	#endregion

	public RecommendDeckController()
	{
	}



	/// <summary>
	/// The returned array is sorted strongest first and can hold fewer than five cards if the pool
	/// cannot fill the cost budget.
	/// </summary>
	public EditCardInfo[] GetCards(int targetAttr)
	{
		// ユーザーのコスト
		int costMax = EL_Singleton<PlayersStatus>.GetInstance().UserCostMax;

		// 初期化
		m_targetCards.Initialize(costMax);
		// Initialize also clears the deck and its banned list, so nothing carries over from an
		// earlier call.
		m_deck.Initialize(costMax);

		// 全属性か属性指定かでデッキを作成
		if (targetAttr == Consts.ALL_ATTR)
			BuildDeckForAllAttr();
		else
			BuildDeckForOneAttr(targetAttr);

		return m_deck.GetCards(m_comparer);
	}



	/// <summary>
	/// 属性を指定してデッキを作成する
	/// </summary>
	/// <param name="targetAttr">属性</param>
	private void BuildDeckForOneAttr(int targetAttr)
	{
		// 属性であつまったカードからできる限り良いデッキを作成
		m_targetCards.UpdateCards(targetAttr, Consts.RARITY.A, m_comparer);
		BuildDeckForOneAttr(true);

		// リトライ
		if (m_deck.Count < DECK_CARD_NUM)
		{
			// Clear also unbans cards removed in the first pass. The retry drops the rarity floor
			// and disallows swap-outs.
			m_deck.Clear();
			m_targetCards.UpdateCards(targetAttr, Consts.RARITY.NONE, m_comparer);
			BuildDeckForOneAttr(false);
		}
	}



	/// <summary>
	/// Recovery cards are added first, so they claim cost budget before the strongest cards.
	/// </summary>
	private void BuildDeckForOneAttr(bool canRetryWithRemove)
	{
		// 回復カードを追加
		TryAddToDeckRecover(RECOVER_NUM_FOR_ONE_ATTR);

		// 5枚になるまで強いカードを追加
		TryAddToDeckStrong(DECK_CARD_NUM - m_deck.Count);

		// もし5枚を入れなかったら
		if (canRetryWithRemove && m_targetCards.Count >= DECK_CARD_NUM)
		{
			// Each pass bans one card, so the loop ends either when the deck is full or when the
			// deck empties and removal fails.
			while (m_deck.Count < DECK_CARD_NUM)
			{
				// コストパフォーマンスが一番悪いカードを除去して再追加
				if (RemoveWorstCostPerformanceFromDeck())
					TryAddToDeckStrong(DECK_CARD_NUM - m_deck.Count);
				else
					break;
			}
		}
	}



	/// <summary>
	/// 全属性でデッキを作成する
	/// </summary>
	private void BuildDeckForAllAttr()
	{
		// 全属性のカードからできる限り良いデッキを作成
		m_targetCards.UpdateCards(Consts.ALL_ATTR, Consts.RARITY.A, m_comparer);
		// Passes run from strict to loose: rarity A with the recovery rule, then without the
		// recovery rule, then any rarity with it, then no recovery rule and no swaps. The first
		// pass that reaches five cards stops.
		BuildDeckForAllAttr(true, true);

		// 難しい場合リトライ
		if (m_deck.Count >= DECK_CARD_NUM)
			return;


		// 回復の条件を外して再挑戦
		m_deck.Clear();
		BuildDeckForAllAttr(false, true);

		// まだ難しい場合、レアリティの条件も無くして再挑戦
		if (m_deck.Count >= DECK_CARD_NUM)
			return;

		m_targetCards.UpdateCards(Consts.ALL_ATTR, Consts.RARITY.NONE, m_comparer);
		m_deck.Clear();
		BuildDeckForAllAttr(true, true);


		// まだ難しい場合、回復も除去もなしでデッキを作る
		if (m_deck.Count >= DECK_CARD_NUM)
			return;

		m_deck.Clear();
		BuildDeckForAllAttr(false, false);
	}



	/// <summary>
	/// Makes up to five balanced picks and stops at the first failure. If swaps are off or the pool
	/// has fewer than five cards, it tops up with the strongest cards regardless of balance.
	/// Otherwise it swaps out cards and refills with balanced picks.
	/// </summary>
	private void BuildDeckForAllAttr(bool isNeedRecover, bool canRetryWithRemove)
	{
		// 属性のバランスを考えて追加
		for (int i = 0; i < DECK_CARD_NUM; ++i)
			if (TryAddToDeckForAllAttr(isNeedRecover) == false)
				break;

		// もし5枚を入れなかったら
		if (canRetryWithRemove == false || m_targetCards.Count < DECK_CARD_NUM)
		{
			// 強いカードで残りを追加
			TryAddToDeckStrong(DECK_CARD_NUM - m_deck.Count);
		}
		else
		{
			while (m_deck.Count < DECK_CARD_NUM)
			{
				// コストパフォーマンスが一番悪いカードを除去して再追加
				if (RemoveWorstCostPerformanceFromDeck())
				{
					int num = DECK_CARD_NUM - m_deck.Count;
					for (int i = 0; i < num; ++i)
						TryAddToDeckForAllAttr(isNeedRecover);
				}
				else
				{
					break;
				}
			}
		}
	}



	/// <summary>
	/// Draws from the recovery list, which is also kept in strength order.
	/// </summary>
	private int TryAddToDeckRecover(int addNum)
	{
		return TryAddToDeckCommon(
			addNum,
			(targetCards, i) => { return targetCards.GetRecover(i); });
	}



	private int TryAddToDeckStrong(int addNum)
	{
		return TryAddToDeckCommon(
			addNum,
			(targetCards, i) => { return targetCards.Get(i); });
	}



	private int TryAddToDeckCommon(int addNum, Func<TargetCards, int, EditCardInfo> getFunc)
	{
		// The recovery cap of four is enforced only when the pool holds some non-recovery card. If
		// every candidate is a recovery card, the cap is dropped so the deck can still fill.
		bool isNeedChekingRecoverNum = !m_targetCards.IsAllRecover;

		// 強い順に追加
		int addedNum = 0;
		int sortedCardIndex = 0;
		// Walks the sorted list from the top and skips cards that TryAdd rejects. It stops after
		// addNum additions or when Get returns null past the end.
		while (addedNum < addNum)
		{
			// 対象がない -> ループを終了
			EditCardInfo addingCard = getFunc(m_targetCards, sortedCardIndex);
			if (addingCard == null)
				break;

			// 追加
			if (m_deck.TryAdd(addingCard, m_targetCards.IsRecover(addingCard), isNeedChekingRecoverNum))
				++addedNum;

			// 次へ
			++sortedCardIndex;
		}

		return addedNum;
	}



	/// <summary>
	/// できる限り希望を叶えたデッキにカードを追加
	/// </summary>
	/// <param name="isNeedRecover">回復カードを考慮する場合はtrue</param>
	/// <returns>追加できたらtrue</returns>
	private bool TryAddToDeckForAllAttr(bool isNeedRecover)
	{
		// 最後の1枚は属性を指定して加えるかを判定
		int targetAttr = Consts.ALL_ATTR;
		// With four cards in, the fifth is limited to the first attribute that has no card yet. If
		// every attribute is present, any attribute is allowed.
		if (m_deck.Count == (DECK_CARD_NUM - 1))
		{
			for (int attr = 0; attr < ATTR_NUM; ++attr)
			{
				// まだ入れていない属性があるか
				if (m_deck.GetAttrNum(attr) == 0)
				{
					targetAttr = attr;
					break;
				}
			}
		}

		// できる限り強いカードで1枚追加
		for (int i = 0, cnt = m_targetCards.Count; i < cnt; ++i)
		{
			// 対象に合わない -> 次へ
			EditCardInfo card = m_targetCards.Get(i);
			if (Utils.ContainsAttr(targetAttr, card.type) == false)
				continue;

			// 限界に達した属性 -> 次へ
			int currentAttrNum = m_deck.GetAttrNum(card.type);
			bool isRecoverCard = m_targetCards.IsRecover(card);
			if (currentAttrNum >= ATTR_NUM)
				continue;

			// 同属性の2枚目以降で、その属性に回復カードがない -> 次へ
			if (isNeedRecover && (isRecoverCard == false) && (currentAttrNum >= RECOVER_NUM_FOR_ONE_ATTR - 1))
				if (m_deck.GetRecoverAttrNum(card.type) == 0)
					continue;

			// このカードを追加
			if (m_deck.TryAdd(card, isRecoverCard, isNeedRecover))
				return true;
		}

		// No candidate passed every check, so the caller's fill loop stops.
		return false;
	}



	/// <summary>
	/// コストパフォーマンスが一番悪いカードを除去
	/// </summary>
	private bool RemoveWorstCostPerformanceFromDeck()
	{
		if (m_deck.Count == 0)
			return false;

		// 平均コスト
		float averageCost = m_deck.UserCostMax / (float)DECK_CARD_NUM;

		// 一番悪いカードを検索
		EditCardInfo removingTarget = null;
		float removingTargetEvaluation = float.MaxValue;

		for (int i = 0, cnt = m_deck.Count; i < cnt; ++i)
		{
			EditCardInfo card = m_deck.GetCard(i);

			// コストパフォーマンスを計算
			float evaluation = m_comparer.Evaluate(card) / card.cost;

			// 回復カードは除去されにくくする
			if (m_targetCards.IsRecover(card))
				evaluation *= DECK_CARD_NUM;

			// 平均コストより高いカードは除去されやすくする
			if (card.cost > averageCost)
				evaluation /= 2.0f;

			// 評価が低いカードを除去候補にする
			if (evaluation <= removingTargetEvaluation)
			{
				removingTarget = card;
				removingTargetEvaluation = evaluation;
			}
		}

		// 一番悪いカードを除去
		return m_deck.Remove(removingTarget, m_targetCards.IsRecover(removingTarget));
	}






	/// <summary>
	/// 検索対象の集合
	/// </summary>
	private class TargetCards
	{
		private int m_userCostMax;

		/// <summary>
		/// Answer-skill types that make a card count as a recovery card.
		/// </summary>
		private readonly int[] m_recoverTypes = new int[]
		{
			(int)SkillData.Type.Recover,
			(int)SkillData.Type.Regeneration,
			(int)SkillData.Type.FullRecover,
			(int)SkillData.Type.Reraise,
		};

		/// <summary>
		/// 検索対象のカード
		/// </summary>
		private readonly List<EditCardInfo> m_targetCards = new List<EditCardInfo>();
		/// <summary>
		/// 検索対象の回復カード
		/// m_targetCardsと重複
		/// </summary>
		private readonly List<EditCardInfo> m_recoverCards = new List<EditCardInfo>();

		private readonly int[] m_attrNums = new int[ATTR_NUM];


		public int Count
		{
			get { return m_targetCards.Count; }
		}

		public bool IsAllRecover
		{
			// Also true for an empty pool.
			get { return (m_targetCards.Count == m_recoverCards.Count); }
		}

		public int GetAttrNum(int attr)
		{
			return m_attrNums[attr];
		}

		/// <summary>
		/// Out-of-range indexes return null, which ends the add loops.
		/// </summary>
		public EditCardInfo Get(int index)
		{
			if (index < 0 || m_targetCards.Count <= index)
				return null;

			return m_targetCards[index];
		}

		public EditCardInfo GetRecover(int index)
		{
			if (index < 0 || m_recoverCards.Count <= index)
				return null;

			return m_recoverCards[index];
		}

		public bool IsRecover(EditCardInfo card)
		{
			return m_recoverCards.Contains(card);
		}


		public void Initialize(int userCostMax)
		{
			m_userCostMax = userCostMax;
		}

		/// <summary>
		/// Rebuilds the pool from scratch. It skips cards above the cost cap, below minRarity,
		/// outside the attribute, with a race other than NONE, or with one specific card ID. Both
		/// lists use one comparer, so the recovery subset keeps strength order.
		/// </summary>
		public void UpdateCards(int targetAttr, Consts.RARITY minRarity, IComparer<EditCardInfo> comparer)
		{
			m_targetCards.Clear();
			m_recoverCards.Clear();
			for (int i = 0; i < ATTR_NUM; ++i)
				m_attrNums[i] = 0;

			int minRarityNum = (int)minRarity;
			EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
			for (int i = 0, cnt = manager.GetCurrentCardListCount(); i < cnt; ++i)
			{
				EditCardInfo card = manager.GetCardInfo(i);

				// 検索対象外のカード
				if (card.cost > m_userCostMax)
					continue;
				if (card.rarity < minRarityNum)
					continue;
				if (Utils.ContainsAttr(targetAttr, card.type) == false)
					continue;
				// 対象外の種族と特定のカードは排除
				if (card.race != (int)Consts.CARD_RACE.NONE || card.cardID == 3714)
					continue;

				m_targetCards.Add(card);
				if (IsAnswerSkillRecover(card))
					m_recoverCards.Add(card);

				++m_attrNums[card.type];
			}

			// 順番をソート
			m_targetCards.Sort(comparer);
			m_recoverCards.Sort(comparer);
		}

		/// <summary>
		/// True if any answer skill has a type in m_recoverTypes. A null skill list gives false.
		/// </summary>
		private bool IsAnswerSkillRecover(EditCardInfo card)
		{
			// 回復解答スキルの場合
			SkillData[] skillList = card.Original.GetAnswerSkillList();
			if (skillList == null)
				return false;

			for (int i = 0, cnt = skillList.Length; i < cnt; ++i)
			{
				SkillData skill = skillList[i];

				if (Array.IndexOf(m_recoverTypes, skill.type) < 0)
					continue;

				// 回復解答スキルを発見
				return true;
			}

			return false;
		}
	}



	/// <summary>
	/// 推薦デッキ
	/// </summary>
	private class RecommendedDeck
	{
		#region Constant
		/// <summary>デッキに入れる回復カードの最大値</summary>
		private const int RECOVER_CARD_MAX = 4;
		#endregion

		#region Variable
		private int m_userCostMax;
		/// <summary>コスト合計</summary>
		private int m_totalCost;
		/// <summary>デッキに入っている回復カードの数</summary>
		private int m_recoverNum;

		/// <summary>デッキのカード一覧</summary>
		private readonly List<EditCardInfo> m_cards = new List<EditCardInfo>(DECK_CARD_NUM);
		/// <summary>削除されたカード</summary>
		private readonly List<EditCardInfo> m_removedCards = new List<EditCardInfo>();

		/// <summary>属性ごとのカード数</summary>
		private readonly int[] m_attrNums = new int[ATTR_NUM];
		/// <summary>属性ごとの回復カード数</summary>
		private readonly int[] m_recoverAttrNums = new int[ATTR_NUM];
		#endregion

		public int UserCostMax
		{
			get { return m_userCostMax; }
		}

		/// <summary>ある属性に入っているカードの数</summary>
		public int GetAttrNum(int attr)
		{
			return m_attrNums[attr];
		}

		/// <summary>回復カードの数</summary>
		public int RecoverNum
		{
			get { return m_recoverNum; }
		}

		/// <summary>ある属性に入っている回復カードの数</summary>
		public int GetRecoverAttrNum(int attr)
		{
			return m_recoverAttrNums[attr];
		}

		public int Count
		{
			get { return m_cards.Count; }
		}


		public void Initialize(int userCostMax)
		{
			m_userCostMax = userCostMax;
			Clear();
		}

		/// <summary>
		/// 再検索のために、削除されたカードもすべてクリア
		/// </summary>
		public void Clear()
		{
			m_cards.Clear();
			m_totalCost = 0;

			m_removedCards.Clear();
			m_recoverNum = 0;
			for (int i = 0; i < ATTR_NUM; ++i)
			{
				m_attrNums[i] = 0;
				m_recoverAttrNums[i] = 0;
			}
		}

		public EditCardInfo GetCard(int index)
		{
			return m_cards[index];
		}

		/// <summary>
		/// Rejects a card when the recovery cap is hit (only if checking), when the cost would
		/// exceed the cap, or when the card is already in the deck or banned. E.g. a cap of 100
		/// with 85 used rejects a cost-20 card.
		/// </summary>
		public bool TryAdd(EditCardInfo card, bool isRecover, bool isNeedCheckingRecoverNum)
		{
			// 回復カードが多すぎるか
			if (isRecover)
				if (isNeedCheckingRecoverNum && m_recoverNum >= RECOVER_CARD_MAX)
					return false;

			// コストの合計が高すぎるか
			if (m_totalCost + card.cost > m_userCostMax)
				return false;

			// 既に入っているかまたは削除されたカードか
			if (m_cards.Contains(card) || m_removedCards.Contains(card))
				return false;

			// 追加
			m_totalCost += card.cost;
			++m_attrNums[card.type];
			if (isRecover)
			{
				++m_recoverAttrNums[card.type];

				// 回復カードの数を追加
				++m_recoverNum;
			}


			m_cards.Add(card);
			return true;
		}

		/// <summary>
		/// Reverses TryAdd and bans the card. isRecover must match the value used when adding, or
		/// the recovery counters drift.
		/// </summary>
		public bool Remove(EditCardInfo card, bool isRecover)
		{
			if (m_cards.Remove(card) == false)
				return false;

			m_removedCards.Add(card);
			m_totalCost -= card.cost;
			--m_attrNums[card.type];
			if (isRecover)
			{
				--m_recoverAttrNums[card.type];
				--m_recoverNum;
			}

			return true;
		}


		public EditCardInfo[] GetCards(IComparer<EditCardInfo> comparer)
		{
			// Sorts the deck list in place before copying it out.
			m_cards.Sort(comparer);
			return m_cards.ToArray();
		}
	}



	private class StrongCardComparer : IComparer<EditCardInfo>
	{
		#region Constant
		private const float WEIGHT_HP = 1.0f;
		private const float WEIGHT_ATTACK = 1.0f;
		#endregion

		public StrongCardComparer()
		{
		}

		/// <summary>
		/// Sorts by strength descending, then cost ascending, then card ID ascending.
		/// </summary>
		public int Compare(EditCardInfo a, EditCardInfo b)
		{
			// 評価 (降順)
			int result = Evaluate(b).CompareTo(Evaluate(a));
			if (result != 0)
				return result;

			// コスト (昇順)
			result = a.cost.CompareTo(b.cost);
			if (result != 0)
				return result;

			// カードID
			return a.cardID.CompareTo(b.cardID);
		}

		/// <summary>
		/// 強さを評価
		/// </summary>
		public float Evaluate(EditCardInfo card)
		{
			// Both weights are 1, so strength is simply hp plus attack.
			return (
				(card.nowHp * WEIGHT_HP) +
				(card.attack * WEIGHT_ATTACK));
		}
	}
}
