using System;

/// <summary>
/// Immutable after construction, because both properties have private setters.
/// </summary>
public class EventData
{
	public EventData( Pattern _pattern, Object _obj ) 
	{
		pattern = _pattern;
		obj = _obj;
	}
	public Pattern pattern { get; private set; }
	/// <summary>
	/// The payload's type depends on pattern, e.g. a boxed int decrease for ChainReduced or a
	/// not-yet-initialised BattleEntry for OnStartBattle. Receivers cast it accordingly.
	/// </summary>
	public System.Object obj { get; private set; }

    /// <summary>
    /// Members are numbered from 0 in declaration order, so inserting one mid-list renumbers every
    /// later member.
    /// </summary>
    public enum Pattern
    {
        OnCompleteGenreEntry,

        GenreEntry,

        SelectGenrePanel,

        SelectGenrePanelMoved,

        StartAnswer,

        UpdateTime,

        OnAnswered,

        FinishAnswer,

        DeadCard,

        KillEnemy,

        EnemySkill,

        UseSkill,

        FinishSkill,

        AfterFight,

		FinishBattle,

		OverKill,

		FinishSetEnemyData,

        FinishSetRevivalEnemyData,
        
		//アイテム取得
		GetTreasureBox,

		//応援使用
		UseSuppoter,

		//ドロップアイテム取得開始
		StartTreasureBox,

		//ドロップアイテム取得終了
		FinishTreasureBox,

        UpdateControllerUI,

        EnemyReceivedDamage,

        FinishAnswerBeforeCalaBuff,

        CardLegendMode,

        CardHPRatioChanged,

        /// <summary> ダメージを受けた </summary>
        Damaged,

        /// <summary> 攻撃ターン終了(スキル完了前) </summary>
        FinishAnswerAttack,

        /// <summary> バトル開始 (_obj=BattleEntry(まだ初期化されていない))</summary>
        OnStartBattle,

        /// <summary> カードのバフを削除した </summary>
        CardRemoveBuff,

        /// <summary> チェインが減少 (obj = x, int x : 減少量 ) </summary>
        ChainReduced,

        /// <summary> キャラ会話演出パス </summary>
        EventSpecialAction,
    }
}
