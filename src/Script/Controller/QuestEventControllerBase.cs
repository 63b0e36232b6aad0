/*
 * Base for quest-screen controllers. ReceiveNotification maps an EventData pattern to one of the
 * protected virtual handlers and calls it with the same data. Every handler here is empty, so a
 * subclass overrides only the events it needs and the rest do nothing. Patterns without a case in
 * the switch reach no handler at all. ChangeViewMode is likewise an empty hook for subclasses.
 */
using UnityEngine;

/// <summary>
/// クエスト画面のイベント用コントローラーの基底クラス.
/// </summary>
public class QuestEventControllerBase : MonoBehaviour
{
	/// <summary>
	/// Signature shared by every handler, which lets the switch pick one and make a single call at
	/// the end.
	/// </summary>
	public delegate void Notify (EventData _data);

	/// <summary>
	/// Passed to ChangeViewMode; NONE is the enum's default value.
	/// </summary>
	public enum VIEW_MODE {
		NONE,
		QUEST,
		BATTLE,
	}

	/// <summary> ダメージのパーセンテージキー. </summary>
	public static readonly string KEY_HP_RATIO_BEFORE = "beforeHpRatio";
	public static readonly string KEY_HP_RATIO_CURRENT = "currentHpRatio";
	/// <summary> バフタイプ. </summary>
	public static readonly string KEY_BUFF_TYPE = "buffType";
	public static readonly string KEY_IS_BOSS = "isBoss";
	/// <summary> ルーム数 </summary>
	public static readonly string KEY_ROUND = "round";
	/// <summary> インデックス </summary>
	public static readonly string KEY_INDEX = "index";
	/// <summary> ダメージ </summary>
	public static readonly string KEY_DAMAGE = "damage";
	/// <summary> 属性 </summary>
	public static readonly string KEY_ATTR = "attr";
	/// <summary> チェインが減った本数. </summary>
	public static readonly string KEY_CHAIN_REDUCE_NUM = "reduceNum";
	/// <summary> カードID. </summary>
	public static readonly string KEY_CPC_CARDID = "cardId";


	// ビューモード変更.
	public virtual void ChangeViewMode(VIEW_MODE mode)
	{
		// 子クラスで実装してください.
	}

	/// <summary>
	/// Not virtual, so a subclass that declares its own Update hides this one rather than
	/// overriding it.
	/// </summary>
	protected void Update()
	{
	}
	
	/// <summary>
	/// 通知受信.
	/// </summary>
	public void ReceiveNotification(EventData data)
	{
		Notify notify = null;
		// Data must be non-null, since its pattern is read first; a pattern without a case leaves
		// notify null and the call below is skipped.
		switch(data.pattern)
		{
			case EventData.Pattern.OnCompleteGenreEntry:
				notify = OnCompleteGenreEntry;
				break;
			case EventData.Pattern.GenreEntry:
				notify = OnGenreEntry;
				break;
			case EventData.Pattern.SelectGenrePanel:
				notify = OnSelectGenrePanel;
				break;
			case EventData.Pattern.SelectGenrePanelMoved:
				notify = OnSelectGenrePanelMoved;
				break;
			case EventData.Pattern.StartAnswer:
				notify = OnStartAnswer;
				break;
			// Several patterns route to handlers with different names, such as UpdateTime to
			// OnUpdateQuizTime, EnemySkill to OnUseEnemySkill and Damaged to OnCardDamaged; match
			// on the case, not the name, when overriding.
			case EventData.Pattern.UpdateTime:
				notify = OnUpdateQuizTime;
				break;
			case EventData.Pattern.FinishAnswer:
				notify = OnFinishAnswer;
				break;
			case EventData.Pattern.OnAnswered:
				notify = OnAnswered;
				break;
			case EventData.Pattern.UseSkill:
				notify = OnUseSkill;
				break;
			case EventData.Pattern.FinishSkill:
				notify = OnFinishSkill;
				break;
			case EventData.Pattern.EnemySkill:
				notify = OnUseEnemySkill;
				break;
			case EventData.Pattern.KillEnemy:
				notify = OnKillEnemy;
				break;
			case EventData.Pattern.DeadCard:
				notify = OnDeadCard;
				break;
			// AfterFight is handled by CheckEnemyKillOrder.
			case EventData.Pattern.AfterFight:
				notify = CheckEnemyKillOrder;
				break;
			case EventData.Pattern.FinishBattle:
				notify = OnFinishBattle;
				break;
			case EventData.Pattern.OverKill:
				notify = OnOverKill;
				break;
			case EventData.Pattern.FinishSetEnemyData:
				notify = OnFinishSetEnemyData;
				break;
			case EventData.Pattern.FinishSetRevivalEnemyData:
				notify = OnFinishSetRevivalEnemyData;
				break;
			case EventData.Pattern.GetTreasureBox:
				notify = OnGetTreasureBox;
				break;
			case EventData.Pattern.UseSuppoter:
				notify = OnUseSuppoter;
				break;
			case EventData.Pattern.StartTreasureBox:
				notify = OnStartTreasureBox;
				break;
			case EventData.Pattern.FinishTreasureBox:
				notify = OnFinishTreasureBox;
				break;
			case EventData.Pattern.UpdateControllerUI:
				notify = OnUpdateControllerUI;
				break;
			case EventData.Pattern.EnemyReceivedDamage:
				notify = OnEnemyReceivedDamage;
				break;
			case EventData.Pattern.FinishAnswerBeforeCalaBuff:
				notify = OnFinishAnswerBeforeCalaBuff;
				break;
			case EventData.Pattern.CardLegendMode:
				notify = OnCardLegendMode;
				break;
			case EventData.Pattern.CardHPRatioChanged:
				notify = OnCardHpRatioChanged;
				break;
			case EventData.Pattern.Damaged:
				notify = OnCardDamaged;
				break;
			case EventData.Pattern.FinishAnswerAttack:
				notify = OnFinishAnswerAttack;
				break;
			case EventData.Pattern.OnStartBattle:
				notify = OnStartBattle;
				break;
			case EventData.Pattern.CardRemoveBuff:
				notify = OnCardRemoveBuff;
				break;
			case EventData.Pattern.ChainReduced:
				notify = OnChainReduced;
				break;
			case EventData.Pattern.EventSpecialAction:
				notify = OnEventSpecialAction;
				break;
		}
		if (notify != null) {
			notify (data);
		}
	}

	//============================================================
	// Notify.
	//============================================================
	// ジャンル選択肢登場完了.
	protected virtual void OnCompleteGenreEntry(EventData data)
	{
	}

	// ジャンル選択肢エントリー.
	protected virtual void OnGenreEntry(EventData data)
	{
	}

	// クイズパネル選択.
	protected virtual void OnSelectGenrePanel(EventData data)
	{
	}

	// クイズパネル移動完了.
	protected virtual void OnSelectGenrePanelMoved(EventData data)
	{
	}

	// クイズ開始.
	protected virtual void OnStartAnswer(EventData data)
	{
	}

	// クイズ時間更新.
	protected virtual void OnUpdateQuizTime(EventData data)
	{
	}

	// 問題回答時.
	protected virtual void OnAnswered(EventData data)
	{
	}

	// クイズ終了.
	protected virtual void OnFinishAnswer(EventData data)
	{
	}

	// スキル発動.
	protected virtual void OnUseSkill(EventData data)
	{
	}

	// スキル発動終了.
	protected virtual void OnFinishSkill(EventData data)
	{
	}

	// 敵スキル発動.
	protected virtual void OnUseEnemySkill(EventData data)
	{
	}

	// エネミー死亡.
	protected virtual void OnKillEnemy(EventData data)
	{
	}

	// カード死亡.
	protected virtual void OnDeadCard(EventData data)
	{
	}

	// 戦闘備え説.
	protected virtual void CheckEnemyKillOrder(EventData data)
	{
	}

	// 戦闘終了.
	protected virtual void OnFinishBattle(EventData data)
	{
	}

	/// <summary>
	/// Called for the OverKill pattern.
	/// </summary>
	protected virtual void OnOverKill(EventData data)
	{
	}

	// エネミーデータ生成終了.
	// （データ全部設定し終わったのではなくて、生成終了）
	protected virtual void OnFinishSetEnemyData(EventData data)
	{
	}

	/// <summary>
	/// Called for the FinishSetRevivalEnemyData pattern, separately from OnFinishSetEnemyData.
	/// </summary>
	protected virtual void OnFinishSetRevivalEnemyData(EventData data)
	{
	}

	// 宝箱取得.
	protected virtual void OnGetTreasureBox(EventData data)
	{
	}

	// サポーターを使用.
	protected virtual void OnUseSuppoter(EventData data)
	{
	}

	// 宝箱ゲット演出開始.
	protected virtual void OnStartTreasureBox(EventData data)
	{
	}

	// 宝箱ゲット演出終了.
	protected virtual void OnFinishTreasureBox(EventData data)
	{
	}

	// コントローラーUI更新.
	protected virtual void OnUpdateControllerUI(EventData data)
	{
	}

	// 敵ダメージ時.
	protected virtual void OnEnemyReceivedDamage(EventData data)
	{
	}

	// 回答確定前に演出をする.
	protected virtual void OnFinishAnswerBeforeCalaBuff(EventData data)
	{
	}

	// カードレジェンド覚醒発動.
	protected virtual void OnCardLegendMode(EventData data)
	{
	}

	// カードの残HPが変わったとき.
	protected virtual void OnCardHpRatioChanged(EventData data)
	{
	}

	// カードがダメージを受けた時.
	protected virtual void OnCardDamaged(EventData data)
	{
	}

	// カード攻撃前.
	protected virtual void OnFinishAnswerAttack(EventData data)
	{
	}

	// 野良戦開始.
	protected virtual void OnStartBattle(EventData data)
	{
	}

	// カードバフ解除.
	protected virtual void OnCardRemoveBuff(EventData data)
	{
	}

	// チェインが減った
	protected virtual void OnChainReduced(EventData data)
	{
	}

	// 特定イベント用処理
	protected virtual void OnEventSpecialAction(EventData data)
	{
	}
}
