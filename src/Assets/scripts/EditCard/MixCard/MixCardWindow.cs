/*
 * Runs the card fusion screen. The leader cell at index 0 of m_cells takes the base card, and the
 * other cells hold material cards packed from the left. OnReceive checks each dropped card against
 * the leader's level, awake, plus, mana-limit and ex-awake state. It shows error, warning or count
 * dialogs as needed and then places the card, while OnRemove undoes a placement and shifts later
 * materials left. Refresh recomputes the cost, experience, awake-chance and plus-limit labels from
 * the cells after every change. OnSubmit confirms rare or precious materials and sends the mix
 * through MixCardScene, and OnCompleteMix reloads the leader and clears the materials, with
 * tutorial steps chained through EditCardTutorialManager at each stage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// カード⇔カードの合成処理時の画面
/// </summary>
public class MixCardWindow : EditCardWindowBase
{
	/// <summary>
	/// Selects what GetManaPlusLimitValueByType returns for a mana-limit item: the leader's current
	/// added value, the amount one material would add, or the room left under the leader's limit
	/// for that mana type.
	/// </summary>
	enum GetManaPlusLimitValueType
	{
		BaseCurrentValue,//ベース：現在加算値
		AbleAddValue,//素材：どのぐらい加算するか
		AbleAddMaxValue,//素材限界加算値まで加算できる値
	}

	#region Serialize variables

	/// <summary>
	/// 合成フィールドのセル
	/// </summary>
	[SerializeField] List<MixCardCell> m_cells;

	/// <summary>
	/// [所持金額] ラベル
	/// </summary>
	[SerializeField] EffectableLabel m_labelMoney;

	/// <summary>
	/// [消費金額] ラベル
	/// </summary>
	[SerializeField] EffectableLabel m_labelMoneyRequire;

	/// <summary>
	/// 獲得経験値 fontスクリプトの通常状態
	/// </summary>
	[SerializeField] exSpriteFont m_fontExp;

	/// <summary>
	/// 次のレベルまでの経験 fontスクリプトの通常状態
	/// </summary>
	[SerializeField] exSpriteFont m_fontMaxReqExp;

	/// <summary>
	/// 覚醒スキル発動確率ラベル
	/// </summary>
	[SerializeField] EffectableLabel m_labelAwakePercentage;

	/// <summary>
	/// 素材フィールド上のカード置き場にかけるカバー
	/// </summary>
	[SerializeField] MaterialFieldCover m_materialFieldCover;

	#endregion
	
	// 有効なスイッチラベル文言
	private List<string> m_SwitchLabelTextList = new List<string>();

	// 現在のスイッチラベル文言の表示インデックス
	private int m_SwitchLabelCurrentIndex = 0;

	/// <summary>
	/// 経験値 alphaTween無効
	/// </summary>
	private bool m_fontExpVisible_buff = true;

	/// <summary>
	/// Set by Initialize and invoked directly by OnBack, so Initialize must run before the back
	/// button can be used.
	/// </summary>
	private System.Action m_onBack;

	/// <summary>
	/// ベース側に表示されているカードのセル
	/// </summary>
	public MixCardCell LeaderCell
	{
		// Index 0 is the leader everywhere in this class. Material loops use Skip(1) or start at
		// 1, and FindEmpty returns this cell first while it is empty.
		get { return m_cells[0]; }
	}

	/// <summary>
	/// ベースカードの未選択状態かどうかを取得する
	/// </summary>
	/// <returns>ベースカードの未選択状態かどうか</returns>
	public bool IsSelectBaseStep()
	{
		// An empty leader means no base has been chosen yet. UpdateCurrentBaseCard and
		// UpdateCurrentMaterialCells return early in that state.
		return LeaderCell.IsEmpty;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="onBack">戻るボタン押下時の処理</param>
	public void Initialize(System.Action onBack)
	{
		m_onBack = onBack;

		SetupCommonUI();

		// 一括進化ボタン
		m_commonUI.SetOnBulkEvolve(OnPressBulkEvolve);

		// Every cell is registered with its own index and a size (large for the leader, small for
		// materials) and then emptied, so the screen always opens with no base and no materials.
		for (int i = 0; i < m_cells.Count; i++)
		{
			var cell = m_cells[i];
			//ベースカードのセルかどうか
			if (cell == LeaderCell)
			{
				cell.Entry(this, MixCardCell.Size.LARGE, i);
			}
			else
			{
				cell.Entry(this, MixCardCell.Size.SMALL, i);
			}
			cell.InitializeAsEmpty();
		}

		// Sorting the inventory cancels any icon moves still running on the cells, just as a
		// manual drag does.
		m_inventory.SetOnPushSortButton (StopTranslation);

		m_inventory.IsOpenMaterialBox (true);

		// Refresh runs first so the material cover and labels show the empty state. The tutorial
		// branch then depends on the simple-card flag, and only the regular branch registers
		// PointInventoryToBase as the next pointer step.
		Refresh();
		if (EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial == true)
		{
			//かんたんかくとうチュートリアル
			EL_Singleton<EditCardTutorialManager>.GetInstance ().TrySimpleMixTutorialDialog ();
		}
		else
		{
			//かくとうチュートリアル
			EL_Singleton<EditCardTutorialManager>.GetInstance().TalkMixSelectBase(PointInventoryToBase);
		}
	}

	/// <summary>
	/// 手動の並び替え操作中
	/// </summary>
	/// <param name="cell"></param>
	public void OnDrag(MixCardCell cell)
	{
		// Any manual drag cancels the running icon moves on all cells, so a left-justify animation
		// cannot fight the drag.
		StopTranslation();
	}

	/// <summary>
	/// マナ上限解放の素材として合成できるかどうか
	/// </summary>
	/// <param name="_info">Info.</param>
	public bool CanMixBreakMana(EditCardInfo _info)
	{
		// Refuses only a mana-limit-break card whose remaining room under the leader
		// (AbleAddMaxValue) is 0 or less. With no leader that value is 0, so such a card is also
		// refused then; every other card passes.
		if (_info.IsBreakManaPlusLimitElement() == true && GetManaPlusLimitValueByType(_info, GetManaPlusLimitValueType.AbleAddMaxValue) <= 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// カードがベースに設定されたとき
	/// </summary>
	/// <param name="cell">MixCardCell.</param>
	/// <param name="info">MixCardCell.</param>
	public bool OnReceive(MixCardCell cell, EditCardInfo info)
	{
		// Stops running icon moves first, because the cell chosen below depends on the current
		// packed layout.
		StopTranslation();

		//マナプラスのベースにできたらベースにする
		if (LeaderCell.IsEmpty && info.nowLv == info.maxLv)
		{
			// With plus status enabled, a card with full plus and full awake only triggers
			// informational dialogs. Nothing in this branch returns false, so the card still
			// continues on to become the base.
			if (EL_Singleton<GameManager>.GetInstance().IsEnablePlusStatus)
			{
				if (info.plusStatus >= info.plusStatusLimit)
				{
					bool bHasAwake = (info.awakeSkills != null) && (info.awakeSkills.Length > 0);
					bool bCanEvo = HasCardExAwakeSkillSlots(info);
					bool isMessageShown = false;

					if (bHasAwake && info.awakeSkillLevel >= info.awakeSkills.Length)
					{
						if (bCanEvo == false)
						{
							MaxLevelAndAwakeAndPlusErrorDialog();
							isMessageShown = true;
						}				

						// isMessageShown keeps the two dialogs from stacking. The leak dialog
						// appears only when the card can still evolve but has no empty ex-awake
						// slot.
						if (HasExAwakeEmptySlot(info) == false && isMessageShown == false)
						{
							// 進化したいが空きが無い
							ShowLeakExAwakeErrorDialog();
						}
					}
				}
			}
			else
			{
				//覚醒状態がなければエラー
				if (info.awakeSkills == null || info.awakeSkills.Length <= 0)
				{
					//ダイアログ応答可能なカードがない
					MaxLevelErrorDialog();
					return false;
				}

				//覚醒状態が満タンでもエラー
				if (info.awakeSkills != null && info.awakeSkillLevel >= info.awakeSkills.Length)
				{
					MaxLevelAndAwakeErrorDialog();
					return false;
				}
			}
		}
		

		// FindEmpty scans from index 0. While no base is set it returns the leader cell; otherwise
		// it returns the leftmost empty material cell, or null when every cell is occupied.
		MixCardCell emptyCell = FindEmpty();
		//空いているセルがないとき
		if (emptyCell == null)
		{
			//マナの素材カードチェック
			if (info.IsMateiralBoxManaElement() == false && info.IsMaterialBoxBreakManaPlusLimitElement() == false)
			{
				return false;
			}

			if (info.IsMateiralBoxManaElement() == true)
			{
				//マナの色一致
				MixCardCell selectedCell = HaveMaterialBoxManaElementCell(info.cardID);
				if (selectedCell == null)
				{
					return false;
				}
			}

			if (info. IsMaterialBoxBreakManaPlusLimitElement() == true)
			{
				MixCardCell selectedCell = HaveMaterialBoxBreakManaPlusLimitElementCell(info.cardID);
				if (selectedCell == null)
				{
					return false;
				}
			}
		}

		//ベースカードのセルの場合
		if (emptyCell == LeaderCell)
		{
			// The card is marked selected and input is blocked while MixCardScene builds its
			// middle image. The leader cell stays empty until OnCompleteLeaderMiddleImage installs
			// the card and unblocks input.
			info.IsSelected = true;

			BlockTouch(true);

			EL_Singleton<MixCardScene>.GetInstance().RequestLeaderMiddleImage(info, OnCompleteLeaderMiddleImage);
		}
		//素材フィールドのセルの場合
		else
		{
			// 最大レベル覚醒状態選択時に覚醒だけ選べない状態の処理
			if (CanMixResetCard(info) == false)
			{
				//メッセージ表示はこの中でやっている
				return false;
			}

			// Waste checks apply only to a max-level base; CheckMaterialCardErrors itself also
			// returns false below max level.
			if (LeaderCell.IsEmpty == false && LeaderCell.CurrentInfo.nowLv >= LeaderCell.CurrentInfo.maxLv)
			{
				//レベルマックス状態のベースにカードをセットしたとき
				if (CheckMaterialCardErrors(info))
				{
					return false;
				}
			}

			// A mana-limit-break card with no room left is refused. For example, a base entry at
			// 10 of 10 gives AbleAddMaxValue 0.
			if (info.IsBreakManaPlusLimitElement() == true && GetManaPlusLimitValueByType(info , GetManaPlusLimitValueType.AbleAddMaxValue) <= 0)
			{
				ShowMaterialBreakManaPlusErroDialog ();
				return false;
			}

			//進化素材エラーチェック
			if (CheckMaterialExAwakeCardError(info))
			{
				return false;
			}

			//マナブレスとマナの特殊アイテム？
			if (info.IsMateiralBoxManaElement() == true || info.IsMaterialBoxBreakManaPlusLimitElement() == true)
			{
				//マナの上限をオーバーしているかのチェックをする
				if (info.IsMateiralBoxManaElement () == true && LeaderCell.CurrentInfo.plusStatus + GetPlusStatusCount () >= LeaderCell.CurrentInfo.plusStatusLimit)
				{
					ShowMaterialBoxManaWarning ("STATUS_NAME_PLUS");
					return false;
				} 
				else if (info.IsMaterialBoxBreakManaPlusLimitElement() == true && GetManaPlusLimitValueByType(info , GetManaPlusLimitValueType.AbleAddMaxValue) <= 0)
				{
					ShowMaterialBreakManaPlusErroDialog ();
					return false;
				} 
				else
				{
					// maxNum caps the count dialog. For a mana item it is the room left under the
					// base's plus limit after all pending plus, with this item's own selectCount
					// added back because GetPlusStatusCount already counts it when its stack is in
					// a cell. For example, limit 99, plus 90 and pending 5 (3 of them from this
					// item) gives 99 − 90 − 5 + 3 = 7.
					int maxNum = 0;

					//maxNumを求める
					if (info.IsMateiralBoxManaElement () == true)
					{
						//プラス限界までに加算できる数
						maxNum = LeaderCell.CurrentInfo.plusStatusLimit - LeaderCell.CurrentInfo.plusStatus - GetPlusStatusCount () + info.selectCount;
					}
					else if(info.IsMaterialBoxBreakManaPlusLimitElement() == true)
					{
						//プラス上限までに加算できる数
						if(LeaderCell.CurrentInfo.manaPlusLimitDataList == null || LeaderCell.CurrentInfo.manaPlusLimitDataList.Count <= 0)
						{
							// With no mana-limit data on the base, room is measured against the
							// item's own manaPlusLimit, minus pending amounts of the same type,
							// plus this item's own count.
							maxNum = info.manaPlusLimitTargetData.manaPlusLimit - GetManaPlusStatusLimitCount (info) +info.selectCount;
						} else {
							// Otherwise the base entry of the same mana type supplies the room:
							// ablePlusManaLimit − currentPlusMana − pending + own count. If no
							// entry matches, or that result is 0 or less, the item-limit formula
							// is used instead.
							for (int i = 0; i < LeaderCell.CurrentInfo.manaPlusLimitDataList.Count; i++) {
								ManaPlusLimitData manaPlusLimitTempData = LeaderCell.CurrentInfo.manaPlusLimitDataList [i];
								if (manaPlusLimitTempData.manaPlusType == info.manaPlusLimitTargetData.manaPlusType) {
									maxNum = manaPlusLimitTempData.ablePlusManaLimit - manaPlusLimitTempData.currentPlusMana - GetManaPlusStatusLimitCount (info) + info.selectCount;
								}
							}

							if (maxNum <= 0) {
								maxNum = info.manaPlusLimitTargetData.manaPlusLimit - GetManaPlusStatusLimitCount (info) + info.selectCount;
							}
						}

						//現在のプラスがマナ上限アイテムの場合は上限到達チェック
						if (maxNum <= 0)
						{
							ShowMaterialBreakManaPlusErroDialog ();
							return false;
						}
					}

					//マナのcallNum＋（プラス限界 - 現在のプラス）＋（プラス限界 - 現在のプラス＋（昇華値*所持数）） - 現在のプラスを比較する
					//マナのselectNumを出してみる
					MaterialBoxManaElementCountDialog dialog = ((GameObject)Instantiate(Resources.Load("Prefabs/EditCard/MaterialBox/MaterialBoxManaElementCountDialog"))).GetComponent <MaterialBoxManaElementCountDialog>();

					// The dialog is parented under this window at unit scale and moved forward on
					// z, so it draws over the cells.
					dialog.transform.parent = this.transform;
					dialog.transform.localPosition = new Vector3 (0, 0, -430);
					dialog.transform.localScale = Vector3.one;

					// On Ok with a positive count, the item's selectCount is replaced (not
					// increased) by the chosen number. The item then goes into its existing stack
					// cell if there is one, or else into emptyCell; emptyCell is null only when
					// the earlier check found such a stack cell. Cancel or a count of zero only
					// refreshes, and the card stays unplaced.
					dialog.Initialize (info ,maxNum ,
						   (MaterialBoxManaElementCountDialog.Result _result ,int _num) => {
						if (_result == MaterialBoxManaElementCountDialog.Result.Ok) {
							//足したマナから素材カードのプラス値を引いて0以下だったらnumCallは0
							if (_num > 0) {
								info.selectCount = _num;
								info.manaElementSelectedCount = _num; // 任意で発生させた残留アイテム情報の消去
								info.IsSelected = true;
								info.IsSettableFavorite = false;

								//素材カードにマナカードがあればそこに足す
								MixCardCell selectedCell = null;
								if( info.IsMateiralBoxManaElement() == true)
								{
									selectedCell = HaveMaterialBoxManaElementCell (info.cardID);
								} else if(info. IsMaterialBoxBreakManaPlusLimitElement() == true)
								{
									selectedCell = HaveMaterialBoxBreakManaPlusLimitElementCell (info.cardID);
								}

								if (selectedCell != null) {
									selectedCell.Initialize (info);
								} else {
									emptyCell.Initialize (info);
								}
								OnFinishMaterialCardSet ();

								//マナをセットした時の警告
								if(info.IsMateiralBoxManaElement() == true && this.GetPlusStatusLeakValue() > 0)
								{
									ShowMaterialBoxManaWarning ("STATUS_NAME_PLUS");
								} else if(info.IsMaterialBoxBreakManaPlusLimitElement() == true && this.GetManaPlusStatusLimitLeakVlue (info) > 0) {
									ShowMaterialBoxManaWarning ("STATUS_NAME_PLUS_LIMIT");
								}
							} else {
								Refresh (); 
							}
						}
					    else {
							Refresh (); 
						}
					});
					return true;
				}
			}

			// Ordinary material-box cards take one from their stack per placement; RemoveCard
			// gives one back when the card is taken out.
			if (info.isMaterialBoxCard == true)
			{
				info.selectCount++;
			}
			info.IsSelected = true;
			info.IsSettableFavorite = false;

			emptyCell.Initialize(info);
			OnFinishMaterialCardSet();

			// 警告
			CheckMaterialCardWarnings(info);
		}

		return true;
	}

	//マナ上限アイテムが昇華上限Valueに達した時のダイアログ
	private void ShowMaterialBreakManaPlusErroDialog()
	{
		string title = GameString.GetString ("STATUS_NAME_PLUS_LIMIT");
		//15007
		string message = GameString.GetString ("CARD_MIX_DIALOG_ERROR_MANA_PLUS_LIMIT");
		ShowDialog (title, message);
	}

	//マナブレスをセットした時の警告
	private void ShowMaterialBoxManaWarning(string text)
	{
		// Wraps a single status key so the shared leak dialog can pick its single-item template.
		HashSet<string> keysSet = new HashSet<string>();
		//9906
		keysSet.Add(text);

		ShowLeakWarningDialog(keysSet);
	}

	private void OnFinishMaterialCardSet()
	{
		// Common final step of every material placement: refresh the labels, play the set sound,
		// drop the swipe hint, and advance the tutorial to pointing at the submit button.
		Refresh();

		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
		m_inventory.DestroySwipeMessage();

		EL_Singleton<EditCardTutorialManager>.GetInstance().TalkMixExecute(TutorialPointSubmitButton);
	}

	/// <summary>
	/// １段階目合成終了
	/// </summary>
	/// <param name="info">Info.</param>
	private void OnCompleteLeaderMiddleImage(EditCardInfo info)
	{
		// Completes the base step started in OnReceive or OnCompleteMix. The card goes in only
		// now, and input is unblocked after the refresh.
		LeaderCell.Initialize(info);
		Refresh();

		BlockTouch(false);

		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
		m_inventory.DestroySwipeMessage();

		// Advances the tutorial to pointing from the inventory to the first material cell.
		EL_Singleton<EditCardTutorialManager>.GetInstance().TalkMixSelectMaterial(PointInventoryToMaterial);
	}

	/// <summary>
	/// 覚醒可能エリアのタップ
	/// </summary>
	public void OnTapAwakeBG()
	{
		// Tapping the awake area toggles between gained experience and experience to max, unless a
		// level reset card is present.
		SwitchVisibleExpAndMaxReqExp();
	}

	/// <summary>
	/// ベースと素材が揃っていて、かつベースは実行可能か
	/// </summary>
	/// <returns>送信実行可能か</returns>
	public bool IsMixable()
	{
		//ベースにセットされていて、素材に１個以上で、お金を払えるだけ持っている
		return !LeaderCell.IsEmpty
		&& m_cells.Skip(1).Where(c => !c.IsEmpty).Count() > 0
		&& EL_Singleton<MixCardScene>.GetInstance().IsPayableCostMoney(CalcCost());
	}

	/// <summary>
	/// ベースカードに最後にセットしたカードがマックスに達しているかを判定する
	/// </summary>
	/// <returns>The mixable leader card.</returns>
	/// <param name="info">Info.</param>
	private bool IsMixableLeaderCard(EditCardInfo info)
	{
		//覚醒状態がマックスかどうか
		if (info.nowLv == info.maxLv && info.plusStatus >= info.plusStatusLimit)
		{
			// A card stops being worth reloading as base only when level and plus are both full
			// and its awake is either absent or complete. Any shortfall returns true.
			if (info.awakeSkills == null || info.awakeSkills.Length <= 0)
			{
				return false;
			}

			if (info.awakeSkills != null && info.awakeSkillLevel >= info.awakeSkills.Length)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// 合成にかかるお金を計算する
	/// </summary>
	/// <returns>The cost.</returns>
	private int CalcCost()
	{
		//ベースにセットされていない
		if (LeaderCell.IsEmpty)
		{
			// No base means no cost, so the money labels show 0 required.
			return 0;
		}

		//素材にセットされているカードの個数
		int materialCount = m_cells.Skip(1).Where(c => !c.IsEmpty).Count();

		// The cost depends on the base card and on how many material cells are occupied. Stack
		// counts inside a cell do not change materialCount.
		return EL_Singleton<MixCardScene>.GetInstance().CalcTotalCost(LeaderCell.CurrentInfo, materialCount);
	}

	/// <summary>
	/// エラーチェック処理
	/// </summary>
	private bool CheckMaterialCardErrors(EditCardInfo info)
	{
		// Returns true when the card must be refused. A base below max level accepts anything
		// here.
		if (LeaderCell.IsEmpty || LeaderCell.CurrentInfo.nowLv < LeaderCell.CurrentInfo.maxLv)
		{
			return false;
		}

		// リセットカードではない
		if (info.resetType != (int)Consts.RESET_TYPE.NONE)
		{
			// Reset cards skip the waste check, because CanMixResetCard has already ruled on them
			// earlier in OnReceive.
			return false;
		}

		// 素材切り捨てチェック 合成できない場合はtrue
		return ShowWhichCardEnableToMix(info);
	}

	/// <summary>
	/// ベースの解放タイプがアイテムの素材の解放できる値うなのか
	/// </summary>
	/// <returns><c>true</c> if this instance can break mana plus limit; otherwise, <c>false</c>.</returns>
	/// <param name="info">Info.</param>
	private bool CheckIsAbleToBreakManaPlusLimit(EditCardInfo info)
	{
		//ベースカードがない
		if (LeaderCell.IsEmpty)
		{
			return false;
		}

		// The material's breed list must be non-empty and include the base's breedNum. Otherwise
		// it cannot raise this base's mana limit, and all value lookups built on this return 0.
		if (info.IsBreakManaPlusLimitElement () == false || info.manaPlusLimitTargetData.breedList == null || info.manaPlusLimitTargetData.breedList.Count <= 0)
		{
			return false;
		}

		if (info.manaPlusLimitTargetData.breedList.Contains (LeaderCell.CurrentInfo.breedNum))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 素材として無駄になるカードであればエラーを表示してtrueを返す
	/// </summary>
	/// <returns>The which card enable to mix.</returns>
	/// <param name="info">Info.</param>
	private bool ShowWhichCardEnableToMix(EditCardInfo info)
	{
		// Returns true to refuse the card. It first works out which gains the max-level base can
		// still take, then allows the card if it brings at least one of them.
		bool bAwakeCard = IsAwakeCard (info);
		bool bPlusUpCard = info.plusStatus > 0;
		bool bInheritExAwakeSkillCard = IsExAwakeCard(info);

		bool isBaseExAwake = IsExAwakeCard(LeaderCell.CurrentInfo);
		bool isMaxAwakeBase = IsMaxAwakeCard(LeaderCell.CurrentInfo);
		bool bIsMaxExAwakeBase = IsMaxExAwakeCard(LeaderCell.CurrentInfo);
		bool bBaseHasExAwakeSlot = HasCardExAwakeSkillSlots(LeaderCell.CurrentInfo);
		bool bIsMaxPlusBase = IsMaxPlusStatusCard(LeaderCell.CurrentInfo);
		bool isShowPlus = (EL_Singleton<GameManager>.GetInstance().IsEnablePlusStatus);
		// An ex-awake base never counts as able to take the slot bonus; otherwise the bonus
		// depends on whether the base has ex-awake slots.
		bool canRecieveSlotActiveBonus = isBaseExAwake ? false : bBaseHasExAwakeSlot;

		// keysSet collects base stats that are already full and are named in the dialog as wasted.
		// typesSet starts with every kind of gain a material could bring and loses each kind the
		// base can no longer take.
		HashSet<string> keysSet = new HashSet<string>
		{
			//13001
			"STATUS_NAME_LEVEL",
		};
		HashSet<string> typesSet = new HashSet<string>
		{
			//18120 同名
			"CARD_TYPE_SAME_CARD_ID",
			//18121 覚醒発動
			"CARD_TYPE_AWAKE_SKILL_OPEN",
			//18128 EX覚醒発動
			"CARD_TYPE_EX_AWAKE_SKILL_OPEN",
			//18129 プラス上限解放
			"CARD_TYPE_PLUS_LIMIT_UP",
		};

		if (isShowPlus == true)
		{
			//18122 プラス
			typesSet.Add("CARD_TYPE_PLUS_UP");
		}

		// A fully awakened base gains nothing from same-name or awake materials, so both kinds are
		// dropped and awake is named as wasted.
		if (isMaxAwakeBase == true)
		{
			//覚醒カードは必要ない
			keysSet.Add("STATUS_NAME_AWAKE_SKILL");
			typesSet.Remove("CARD_TYPE_SAME_CARD_ID");
			typesSet.Remove("CARD_TYPE_AWAKE_SKILL_OPEN");
		}
		
		if (isShowPlus == true )
		{
			//覚醒が最大でプラスがMAXかAWAKEだった場合はEX覚醒も必要ない
			if (bIsMaxPlusBase == true)
			{
				// With plus status enabled and plus full, plus-up materials are useless, so plus
				// is named as wasted.
				keysSet.Add("STATUS_NAME_PLUS");
				typesSet.Remove("CARD_TYPE_PLUS_UP");
			}
		}

		//エボルブウィンドウを開いて試しても全て出来ない時
		//ベースエボカードではあるが、EXスキルスロット確保はできているなら処理をすすめる
		if (canRecieveSlotActiveBonus == false)  
		{
			//エボルブウィンドウを開いて試しても全て出来ない時
			//ベースエボカードではあるが、進化スロットの使用可能数が0であるのなら、EX覚醒発動はないものとしてスキップ
			typesSet.Remove("CARD_TYPE_EX_AWAKE_SKILL_OPEN");
		}
		else
		{
			// The slot bonus is possible in principle, but if every ex-awake slot is already
			// filled the EX-awake kind is dropped as well.
			if (bBaseHasExAwakeSlot == true)
			{
				if (bIsMaxExAwakeBase == true)
				{
					keysSet.Add("STATUS_NAME_EX_AWAKE_SKILL");
					typesSet.Remove("CARD_TYPE_EX_AWAKE_SKILL_OPEN");
				}
			}
		}


		//合成、エボルブしたガや飼育状態でEX進化状態の場合
		//除去
		if (isBaseExAwake == true)
		{
			// An ex-awake base also drops same-name and awake gains, and EX awake is taken off the
			// wasted list.
			keysSet.Remove("STATUS_NAME_EX_AWAKE_SKILL");
			typesSet.Remove("CARD_TYPE_SAME_CARD_ID");
			typesSet.Remove("CARD_TYPE_AWAKE_SKILL_OPEN");
		}

		//情報を取り除いて全部消えたら合成できない
		if (typesSet.Count <= 0)
		{
			// When no kind of gain remains, the card is refused without a dialog.
			return true;
		}

		//追いかけメッセージ
		foreach (string type in typesSet)
		{
			//覚醒
			if (type == "CARD_TYPE_AWAKE_SKILL_OPEN")
			{
				// The first remaining gain that the card actually provides lets it through.
				// CARD_TYPE_SAME_CARD_ID has no test in this loop, so it never allows a card on
				// its own.
				if (bAwakeCard == true)
				{
					return false;
				}
			}
			//プラス
			if (type == "CARD_TYPE_PLUS_UP")
			{
				if (bPlusUpCard == true)
				{
					return false;
				}
			}
			//プラス上限
			if (type == "CARD_TYPE_PLUS_LIMIT_UP")
			{
				// A plus-limit gain counts only if the base still has room for this card's mana
				// type.
				if (GetManaPlusLimitValueByType(info , GetManaPlusLimitValueType.AbleAddMaxValue) > 0)
				{
					return false;
				}
			}
			//EX覚醒
			if (type == "CARD_TYPE_EX_AWAKE_SKILL_OPEN")
			{
				if (bInheritExAwakeSkillCard == true)
				{
					return false;
				}
			}
		}
		// For example, with keys LEVEL and AWAKE and type PLUS_UP left, the dialog fills its
		// template with both names and then lists "・" followed by the plus-up label.
		ShowWasteOfCardErrorDialog(keysSet, typesSet);
		return true;
		
	}

	/// <summary>
	/// Looks up the material's own entry for its target mana type and returns the first match.
	/// Returns null for cards that are not mana-limit-break elements.
	/// </summary>
	private ManaPlusLimitData getCurrentManaPlusLimitData(EditCardInfo info)
	{
		//配合キチンとしていない
		if (info.IsBreakManaPlusLimitElement () == false)
		{
			return null;
		}

		for (int i = 0; i < info.manaPlusLimitDataList.Count; i++) 
		{
			ManaPlusLimitData tempData = info.manaPlusLimitDataList [i];
			if (tempData.manaPlusType == info.manaPlusLimitTargetData.manaPlusType)
			{
				return tempData;
			}
		}

		return null;
	}

	/// <summary>
	/// マナブレスの値をタイプによって取得する
	/// </summary>
	/// <returns>The mana plus limit value by type.</returns>
	/// <param name="info">Info.</param>
	private int GetManaPlusLimitValueByType(EditCardInfo info ,GetManaPlusLimitValueType type)
	{
		//プラス解放アイテムがなければ0件
		if (LeaderCell.IsEmpty != true && LeaderCell.CurrentInfo != null && CheckIsAbleToBreakManaPlusLimit (info) == true) 
		{
			//素材アイテムが加算する場合
			if(type == GetManaPlusLimitValueType.AbleAddValue)
			{
				// For AbleAddValue, a material-box item contributes its chosen count. A card
				// contributes the currentPlusMana of its own matching entry, or 0 if it has none.
				if (info.IsMaterialBoxBreakManaPlusLimitElement () == true)
				{
					//素材のマナ解放アイテムの場合は、素材たちの数を取り出す。
					return info.selectCount;
				} 
				else
				{
					//１個消費のアイテムである場合
					ManaPlusLimitData cTempData = getCurrentManaPlusLimitData(info);
					if (cTempData != null) 
					{
						return cTempData.currentPlusMana;
					}
				}
			} else {
				//ベースか足していき上限を除いたのを足したValue
				ManaPlusLimitData baseCardData = this.GetLimitDataByLeaderCard (info);
				//ベースはマナプラス解放済みではない
				if (baseCardData == null) {
					// The base has no data for this mana type, so nothing has been added yet and
					// the item's full manaPlusLimit is available as room.
					switch (type) {
					case GetManaPlusLimitValueType.BaseCurrentValue:
						//解放値不明…
						return 0;
					case GetManaPlusLimitValueType.AbleAddMaxValue:
						return info.manaPlusLimitTargetData.manaPlusLimit;
					default:
						break;
					}
				} else {
					// Room is the base entry's cap minus what it already holds. For example,
					// ablePlusManaLimit 10 and currentPlusMana 7 gives 3.
					switch (type) {
					case GetManaPlusLimitValueType.BaseCurrentValue:
						return baseCardData.currentPlusMana;
					case GetManaPlusLimitValueType.AbleAddMaxValue:
						return baseCardData.ablePlusManaLimit - baseCardData.currentPlusMana;
					default:
						break;
					}
				}
			}
		}
		// Reached when there is no base, the breed check fails, or AbleAddValue found no matching
		// entry.
		return 0;
	}

	/// <summary>
	/// ベースのマナプラス上限情報を取り出す
	/// </summary>
	/// <returns>The limit data by leader card.</returns>
	/// <param name="info">Info.</param>
	private ManaPlusLimitData GetLimitDataByLeaderCard(EditCardInfo info)
	{
		// Reads LeaderCell.CurrentInfo directly, so callers must already have checked that a base
		// is set.
		ManaPlusLimitData baseCardData = null;

		//リミットしかないのだったら配合先のリストの0する
		if (null == LeaderCell.CurrentInfo.manaPlusLimitDataList || LeaderCell.CurrentInfo.manaPlusLimitDataList.Count <= 0) {
			return baseCardData;
		}

		//種族解放済みのやつから素材カードの情報を取り出す
        for (int i = 0; i < LeaderCell.CurrentInfo.manaPlusLimitDataList.Count; i++)
        {
            // The loop has no break, so the last matching entry wins. getCurrentManaPlusLimitData,
            // by contrast, returns the first match.
            ManaPlusLimitData tempData = LeaderCell.CurrentInfo.manaPlusLimitDataList[i];
            if (tempData.manaPlusType == info.manaPlusLimitTargetData.manaPlusType)
            {
                baseCardData = tempData;
            }
        }

        return baseCardData;
    }

    /// <summary>
    /// 素材カードにセットしようとしたカードの種類が、
    /// カードのスロットから２件セットしてあるやつと一致していたら表示する警告
    /// </summary>
    /// <returns>The material card warnings.</returns>
    /// <param name="info">Info.</param>
    private bool CheckMaterialCardWarnings(EditCardInfo info)
    {
        // Always returns false. A dialog is shown only when at least one message part is built.
        if (LeaderCell.IsEmpty)
        {
            return false;
        }

        HashSet<string> keysSet = new HashSet<string>();

        bool leakAwake = IsLeakAwakeCard(info);
        bool leakPlusStatus = IsLeakPlusStatusCard(info);
        bool leakManaPlus = false;

        if (LeaderCell.IsEmpty != true && LeaderCell.CurrentInfo != null && CheckIsAbleToBreakManaPlusLimit (info) == true) 
        {
            // The overflow is checked only when this card can raise the base's mana limit at all;
            // otherwise leakManaPlus stays false.
            leakManaPlus = GetManaPlusStatusLimitLeakVlue (info) > 0;
        }

        bool leakExAwake = (IsExAwakeCard(info) == false) && HasExAwakeSlot(info);

        if (leakAwake)
        {
            //13001
            keysSet.Add("STATUS_NAME_AWAKE_SKILL");
        }
        if (leakPlusStatus)
        {
            //13002
            keysSet.Add("STATUS_NAME_PLUS");
        }
        if (leakManaPlus)
        {
            //13003
            keysSet.Add("STATUS_NAME_PLUS_LIMIT");
        }
        if (leakExAwake)
        {
            keysSet.Add("STATUS_NAME_EX_AWAKE_SKILL");
        }

        string message = string.Empty;

        //16063
        //16064
        if ((info.IsBreakManaPlusLimitElement () == false && info.manaPlusLimitDataList != null && info.manaPlusLimitDataList.Count > 0)
            || info.plusStatusLimit > LeaderCell.CurrentInfo.plusStatusLimit)
        {
            // This line appears when a non-item card carries mana-limit data, or when its plus
            // limit is higher than the base's.
            message += GameString.GetString("CARD_MIX_DIALOG_MULTI_WARNING_PLUS_LIMIT_MIX") + "\n";
        }
        
        //16090
        if (leakExAwake)
        {
            // A material that is not ex-awake but passes HasExAwakeSlot gets its own message line.
            // Its key is then dropped from the generic leak list so it is not reported twice.
            message += GameString.GetString("CARD_MIX_DIALOG_MULTI_WARNING_INHERIT_EX_AWAKE") + "\n";
            keysSet.Remove("STATUS_NAME_EX_AWAKE_SKILL");
        }

        if (keysSet.Count > 0)
        {
            // One leaked stat uses the singular template; two or more are joined with "、" into the
            // multi template.
            string templateKey = (keysSet.Count <= 1) ? "CARD_MIX_DIALOG_MULTI_WARNING_TEMPLATE_LEAK" : "CARD_MIX_DIALOG_MULTI_WARNING_TEMPLATE_LEAK_MULTI";
            message += string.Format(GameString.GetString(templateKey), string.Join("、", keysSet.Select(key => GameString.GetString(key)).ToArray())) + "\n";
        }

        if(string.IsNullOrEmpty(message) == false)
        {
            //18006
            string title = GameString.GetString("CARD_MIX_DIALOG_TITLE");
            //16020
            message += GameString.GetString("CARD_MIX_DIALOG_MULTI_WARNING");
            ShowDialog(title, message);
        }

        return false;
    }

    /// <summary>
    /// 素材カード進化チェック兼エラー表示
    /// </summary>
    /// <param name="info">Info.</param>
	private bool CheckMaterialExAwakeCardError (EditCardInfo info)
    {
        // Returns true when the material is refused. With no base there is nothing to check.
        if (LeaderCell.IsEmpty)
        {
            return false;
        }

		// 進化済みカードを進化させる状態の防止
		if (IsExAwakeCard (this.LeaderCell.CurrentInfo) && IsAwakeCard(info))
		{
			// An ex-awake base cannot gain from an awake material. The dialog names awake as
			// wasted and lists plus and EX awake as the gains that still work.
			HashSet<string> keysSet = new HashSet<string>
			{
				//13001
				"STATUS_NAME_AWAKE_SKILL",
			};
			HashSet<string> typesSet = new HashSet<string>
			{
				//18122 プラス
				"CARD_TYPE_PLUS_UP",
				//18128 EX覚醒発動
				"CARD_TYPE_EX_AWAKE_SKILL_OPEN",
			};
			ShowWasteOfCardErrorDialog (keysSet, typesSet);
			return true;
		}
		else
		{
			AwakeSkillUtils.CTurnShortError error;
			// Other ex-awake materials already in cells supply the candidate skill list, so
			// conflicts between materials are checked as well as conflicts with the base.
			var mixingError = CheckExAwakeMixError(LeaderCell, info, out error, GetCandidateAwakeList(), true);
			switch (mixingError)
			{
			case ExAwakeMixError.TargetIsExAwake:
				ShowExAwakeNoSlotErrorDialog();
				break;
			case ExAwakeMixError.TargetHasNoSlot:
				ShowExAwakeNoSlotErrorDialog();
				break;
			case ExAwakeMixError.UnMatchSkillType:
				ShowExAwakeSkillTypeNotMatchErrorDialog();
				break;
				//スキルの残りターン数不一致
			case ExAwakeMixError.UnMatchChargeTurnType:
					// A charge-turn mismatch shows its dialog only when the error detail is set.
					// Either way the return below refuses the card.
					if (error != AwakeSkillUtils.CTurnShortError.None)
					{
						ShowChargeShortenExAwakeMismatchErrorDialog(error);
					}					
				break;
			case ExAwakeMixError.ExistsSameUnique:
				ShowExAwakeUniqueSkillErrorDialog();
				break;
			case ExAwakeMixError.ExistsSameUniqueGroup:
				ShowExAwakeUniqueGroupSkillErrorDialog();
				break;
			case ExAwakeMixError.SlotIsFull:
				ShowLeakExAwakeErrorDialog();
				break;
			case ExAwakeMixError.None:
			default:
				break;
			}
			// the errors that ExAwakeMixError marks ok (a material that is no ex-awake among them) let the card be mixed
			return (mixingError != ExAwakeMixError.None && mixingError != ExAwakeMixError.TargetIsEmpty && mixingError != ExAwakeMixError.MaterialIsNotExAwake && mixingError != ExAwakeMixError.SlotIsFull);
		}
	}


    /// <summary>
    /// カードの覚醒がマックスかどうか
    /// </summary>
    /// <param name="info">Info.</param>
    private bool IsMaxAwakeCard(EditCardInfo info)
    {
        // A card with no awake skills counts as fully awakened. For example, 3 skills at level 3
        // is max, while level 2 is not.
        return info.awakeSkills == null || info.awakeSkills.Length <= 0 || !(info.awakeSkillLevel < info.awakeSkills.Length);
    }


    /// <summary>
    /// カードの覚醒が漏れているかどうか
    /// </summary>
    /// <param name="info">Info.</param>
    private bool IsLeakAwakeCard(EditCardInfo info)
    {
        // A leak needs two things: the chance after this card would push past the base's last
        // awake level, and the card itself contributes to awaking.
        if(LeaderCell.IsEmpty || HasCardAwakeSkills(LeaderCell.CurrentInfo) == false)
        {
            return false;
        }
        // 現状の追い出す覚醒条件
        bool leakExists = IsLeakAwakeSkill();
        // 合成したいカードが覚醒するカードかどうか
        return leakExists && IsAwakeCard(info);
    }

    /// <summary>
    /// カードの覚醒の状態によって漏れているかどうかを判定をするチェック
    /// </summary>
    private bool IsLeakAwakeSkill()
    {
        if(LeaderCell.IsEmpty || HasCardAwakeSkills(LeaderCell.CurrentInfo) == false)
        {
            return false;
        }

        // Percent is turned into levels and added to the current level. For example, 3 skills at
        // level 2 with 150% gives 3.5 > 3, a leak; 100% gives exactly 3.0, which is not a leak.
        float awakePercentage = GetAwakePercentage() / 100.0f;
        float awakeSkillLevel = LeaderCell.CurrentInfo.awakeSkillLevel + awakePercentage;

        if(LeaderCell.CurrentInfo.awakeSkills.Length < awakeSkillLevel)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 合成しようとしているカードが覚醒させられるスタック数を持っているかどうかを取得する
    /// </summary>
    /// <returns>The awake percentage.</returns>
    private int GetAwakePercentage()
    {
        if (LeaderCell == null || LeaderCell.IsEmpty || LeaderCell.CurrentInfo.awakeSkills == null)
        {
            return 0;
        }

        int awakeStack = 0;

        // Sums the percent from every occupied material. Same-name and event contributions both
        // count, and 100 equals one awake level.
        foreach (var item in m_cells.Skip(1))
        {
            if(item != null && item.IsEmpty == false)
            {
                awakeStack += GetCardPercentage(LeaderCell.CurrentInfo, item.CurrentInfo);
                awakeStack += GetEventCardPercentage(LeaderCell.CurrentInfo, item.CurrentInfo);
            }
        }
        return awakeStack;
    }

    /// <summary>
    /// 合成しようとしているカードが覚醒させられるスタック数を持っているかどうかを取得する
    /// </summary>
    /// <returns>The awake percentage floor.</returns>
    private int GetAwakePercentageFloor()
    {
        if(LeaderCell == null || LeaderCell.IsEmpty || LeaderCell.CurrentInfo.awakeSkills == null)
        {
            return 0;
        }
        // A present awake reset card shows the level it will undo as a negative chance. For
        // example, level 2 shows −200.
        if(IsIncludeAwakeResetCard() == true)
        {
            // ベースの覚醒上がっている数*-100をリターンする
            return LeaderCell.CurrentInfo.awakeSkillLevel * -100;
        }

        int awakePercentage = GetAwakePercentage();
        int awakeMaxPercentage = GetAwakeMaxPercentage();

        // Clamped to the levels still open. For example, 3 skills at level 1 gives a cap of 200,
        // so 250% is shown as 200.
        return Mathf.Min(awakePercentage, awakeMaxPercentage);
    }

    /// <summary>
    /// カードが持っている覚醒スキルの数をまとめてpercentageの数値に変更する
    /// </summary>
    /// <returns>The max awake percentage floor.</returns>
    private int GetAwakeMaxPercentage()
    {
        return (LeaderCell.CurrentInfo.awakeSkills.Length - LeaderCell.CurrentInfo.awakeSkillLevel) * 100;
    }

    /// <summary>
    /// 教団ガチャ内の進化用カードによって獲得などができる確率
    /// </summary>
    private int GetEventCardPercentage (EditCardInfo baseCardInfo, EditCardInfo subCardInfo)
    {
        // Event chance applies only when the base has a positive evAwakeType and the material has
        // the same type.
        if (baseCardInfo.evAwakeType <= 0)
        {
            return 0;
        }

        if (baseCardInfo.evAwakeType == subCardInfo.evAwakeType)
        {
            return subCardInfo.evAwakeProb;
        }

        return 0;
    }

	/// <summary>
	/// 素材・ベースのカードIDが同名カードであるならば覚醒スキルレベルの値を同名カードであると仮定して値を加算して返す
	/// 違うカードであるならば素材の覚醒確率を返す
	/// </summary>
	private int GetCardPercentage (EditCardInfo baseCardInfo, EditCardInfo subCardInfo)
	{
		// A same-name material adds one level for itself plus its own awake levels. For example, a
		// material at level 1 gives 200; any other card gives its awakeProb.
		if (baseCardInfo.cardID == subCardInfo.cardID)
		{
			return (subCardInfo.awakeSkillLevel + 1) * 100;
		}
		return subCardInfo.awakeProb;
	}

    /// <summary>
    /// 有効な覚醒カードかどうかを判定する
    /// </summary>
    public bool IsAwakeCard(EditCardInfo info)
    {
        // A card counts as an awake material when the base has awake skills and the card matches
        // on any one of four grounds: same name, a positive awake chance, a matching event type,
        // or an awake reset type.
        if(LeaderCell.IsEmpty ||  HasCardAwakeSkills(LeaderCell.CurrentInfo) == false)
        {
            return false;
        }
		if (LeaderCell.CurrentInfo.cardID == info.cardID) {
			return true;
		}
		if (info.awakeProb > 0) {
			return true;
		}
		if (GetEventCardPercentage (LeaderCell.CurrentInfo, info) > 0) {
			return true;
		}
		if (info.resetType == (int)Consts.RESET_TYPE.AWAKE)
		{
			return true;
		}

		return false;
    }

    /// <summary>
    /// 該当のカードが現在覚醒スキルを持っているかどうか
    /// </summary>
    /// <returns><c>true</c>, if card awake skills was hased, <c>false</c> otherwise.</returns>
    /// <param name="info">Info.</param>
    private bool HasCardAwakeSkills(EditCardInfo info)
    {
        return info.awakeSkills != null && info.awakeSkills.Length > 0;
    }

    /// <summary>
    /// EX覚醒が最大に達しているかどうかを判定する
    /// </summary>
    private bool IsMaxExAwakeCard(EditCardInfo info)
    {
        // 進化素材カードではない
        if (info == null)
        {
            // A null card, a card with no ex-awake slots, or a card with every slot filled all
            // count as maxed, so they add no EX-awake gain.
            return true;
        }

        // 進化枠を持っていない
        if(info.exceedAwakeSkillSlotNum <= 0)
        {
            return true;
        }

        // 既に最大の進化枠数を保持している
        if (info.exceedAwakeSkills != null && info.exceedAwakeSkills.Length >= info.exceedAwakeSkillSlotNum)
        {
            return true;
        }

        return false;
    }

    /// <summary>
	/// ベースにセットされたカードと同じカードのデータが更新されたときの処理
    /// </summary>
    public void UpdateCurrentBaseCard(EditCardInfo info)
    {
        if (IsSelectBaseStep ())
        {
            return;
        }
        if (LeaderCell == null)
        {
            return;
        }
        if(LeaderCell.CurrentInfo == null)
        {
            return;
        }
        // Only a refresh for the same card instance (matched by id) reloads the leader; updates
        // for other cards are ignored.
        if(LeaderCell.CurrentInfo.id != info.id)
        {
            return;
        }
        LeaderCell.Initialize(info);
    }

    public void UpdateCurrentMaterialCells(EditCardInfo info)
    {
        if(IsSelectBaseStep())
        {
            return;
        }
        // 素材カードのセル更新
        for (int i = 0; i < m_cells.Count; i++)
        {
            // The loop starts at index 0, so a leader with the same id is also reloaded here.
            var cell = m_cells[i];
            if (cell == null)
            {
                continue;
            }
            if (cell.CurrentInfo == null)
            {
                continue;
            }
            if(cell.CurrentInfo.id != info.id)
            {
                continue;
            }
            cell.Initialize(info);
        }
    }

	/// <summary>
	/// 合成に使ったカードの中に、使い終わった覚醒リセットカードが含まれているかどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is include reset card; otherwise, <c>false</c>.</returns>
	private bool IsIncludeAwakeResetCard()
	{
		foreach (var item in m_cells.Skip(1))
		{
            // Both the race and the reset type must be AWAKE for the card to count as an awake
            // reset card.
            if (item == null || item.CurrentInfo == null || item.CurrentInfo.race != (int)Consts.CARD_RACE.AWAKE)
            {
                continue;
            }
            if (item.CurrentInfo.resetType == (int)Consts.RESET_TYPE.AWAKE)
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// 合成に使ったカードの中に、使い終わったレベルリセットカードが含まれているかどうか
    /// </summary>
    /// <returns><c>true</c> if this instance is include reset card; otherwise, <c>false</c>.</returns>
    private bool IsIncludeLvResetCard()
    {
        foreach (var item in m_cells.Skip(1))
        {
            // A level reset card must be of race EXP and have the LV reset type.
            if(item == null || item.CurrentInfo == null || item.CurrentInfo.race != (int)Consts.CARD_RACE.EXP )
            {
                continue;
            }
            if(item.CurrentInfo.resetType == (int)Consts.RESET_TYPE.LV)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 合成に使ったカードの中に、使い終わったリセットカードが含まれているかどうか
    /// </summary>
    /// <returns><c>true</c> if this instance is include reset card; otherwise, <c>false</c>.</returns>
    private bool IsIncludeResetCard()
    {
        foreach (var item in m_cells.Skip(1))
        {
            if(item == null || item.CurrentInfo == null )
            {
                continue;
            }
            // Any non-NONE reset type counts, regardless of race.
            if(item.CurrentInfo.resetType != (int)Consts.RESET_TYPE.NONE)
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// 最大レベル覚醒状態のカードを選んだ時に、覚醒だけ選べない状態であるか
	/// </summary>
	/// <returns><c>true</c> if this instance can mix reset card the specified info; otherwise, <c>false</c>.</returns>
	/// <param name="info">Info.</param>
	private bool CanMixResetCard(EditCardInfo info)
	{
		// With no base there is nothing to reset against, so every card is allowed.
		if (LeaderCell.IsEmpty || info == null)
		{
			return true;
		}
        // 対象カードは、リセットカードか
		bool isResetCard = !(info.resetType == (int)Consts.RESET_TYPE.NONE);

        // Counts cards already placed, minus the leader, so the incoming card is not included. For
        // example, a base plus one material gives 1.
        int materialCount = GetSelectdCardsInfo().Length - 1;
        // 素材に別のリセットカードが使用されていないか
        bool isIncludeAnotherResetCard = IsIncludeResetCard();
        if (isResetCard == true)
        {
            // A reset card must be the only material; if anything else is already placed it is
            // refused.
            if(materialCount > 0)
            {
                // 使用カード数制限
                ShowResetCardCannotUse();
                return false;
            }
            //リセットする対象を持っていないカード（基本的にNONEのみ）
            if (info.resetType == (int)Consts.RESET_TYPE.LV)
            {
                // A level reset on a base with no experience, or an awake reset on a base at awake
                // level 0, would have nothing to undo.
                if (LeaderCell.CurrentInfo.totalExp == 0)
                {
                    ShowResetCardCannotUseByLv(Consts.CARD_RACE.EXP);
                    return false;
                }
            } else if (info.resetType == (int)Consts.RESET_TYPE.AWAKE)
            {
                if (LeaderCell.CurrentInfo.awakeSkillLevel == 0)
                {
                    ShowResetCardCannotUseByLv(Consts.CARD_RACE.AWAKE);
                    return false;
                }
            }
        }
        else
        {
            if (materialCount > 0)
            {
                // A regular card may not join a material set that already contains a reset card.
                if (isIncludeAnotherResetCard)
                {
                    // リセットカードの混在制限
                    ShowResetCardCannotUse();
                    return false;
                }
            }


        }
		return true;
	}

	/// <summary>
	/// ベースにセットされているカードのデータが更新されたときの処理
	/// </summary>
	/// <param name="info">Info.</param>
	public void UpdateCurrentLeaderCell(EditCardInfo info)
	{
		// Unlike UpdateCurrentBaseCard, this reloads the leader with no id check and no empty
		// check.
		LeaderCell.Initialize(info);
	}

	/// <summary>
	/// 空いているセルを１件探して返す
	/// </summary>
	/// <returns>The empty.</returns>
	private MixCardCell FindEmpty()
	{
		// Because of the scan order, the leader is filled first, then materials from the left.
		foreach (var cell in m_cells)
		{
			if (cell.IsEmpty)
			{
				return cell;
			}
		}
		return null;
	}

	//この画面でのチュートリアルだったら true
	private bool IsNowTutorial()
	{
		//現在は合成でのチュートリアルしかこうではないから、特に条件を加える必要はなく……）
		return true; 
	}

	/// <summary>
	/// 再構築
	/// </summary>
	public void Refresh()
	{
		//カバー
		m_materialFieldCover.gameObject.SetActive(LeaderCell.IsEmpty);
		//ガイド
		m_materialFieldCover.ShowGuides (!IsNowTutorial ());

		//カード合成に同意するラベルか、消費するラベル
		RefreshSubmitBtn(EditCardCommonUI.SubmitType.MIX, IsMixable(), WarehouseScene.Warehouse.DECK, LeaderCell.CurrentInfo);

		// カード一覧リフレッシュ、スクロール関連
		m_inventory.Refresh(false);

		// お金
		EffectableLabel.Effect effect = EffectableLabel.Effect.NONE;
		m_labelMoney.SetText( GetUserMoneyText(), effect);

		// Only the required amount turns to the alert effect when the player cannot afford it; the
		// money held always shows plainly.
		if( HasEnoughMoney() )
		{
			m_labelMoneyRequire.SetText( GetUserMoneyRequiredText(), effect);
		}
		else
		{
			m_labelMoneyRequire.SetText( GetUserMoneyRequiredText(), EffectableLabel.Effect.ALERT);
		}

		// 覚醒確率・プラス上限上昇値の表記切替
		iTween.Stop(m_labelAwakePercentage.m_labelObj);
		// The list is rebuilt on every refresh. Index 0 is shown at once, and the fade loop
		// rotates through the list only when it holds two texts.
		m_SwitchLabelTextList = new List<string>();
		int awakePercentage = GetAwakePercentageFloor();
		int plusLimitUpValue = GetPlusStatusLimitCount();
		// The awake line shows when there is no plus-limit gain or the awake chance is positive,
		// and the plus-limit line shows whenever its value is positive. With neither, only "0"
		// awake is shown.
		if (plusLimitUpValue <= 0 || awakePercentage > 0)
		{
			m_SwitchLabelTextList.Add(string.Format(GameString.GetString("CARD_AWAKE_PERCENTAGE"), awakePercentage.ToString("N0")));
		}
		if (plusLimitUpValue > 0)
		{
			m_SwitchLabelTextList.Add(string.Format(GameString.GetString("CARD_PLUS_LIMIT_UP_VALUE"), plusLimitUpValue.ToString("N0")));
		}
		if (m_SwitchLabelTextList.Count > 0)
		{
			m_labelAwakePercentage.SetText(m_SwitchLabelTextList[0], EffectableLabel.Effect.NONE);
		}
		if (m_SwitchLabelTextList.Count > 1)
		{
			// The coroutine waits one frame and then fades out. The fade-out's completion calls
			// SwitchLabelFaceIn, which shows the text at the current index and fades back in, and
			// its completion fades out again. The cycle stops when SwitchLabelFaceOut finds fewer
			// than two texts.
			m_SwitchLabelCurrentIndex++;
			StartCoroutine("TriggerSwitchLabelText");
		}

		// A level reset card replaces the experience display with its alert, shown in the
		// max-experience font.
		if(IsIncludeLvResetCard())
		{
			m_fontMaxReqExp.gameObject.SetActive(true);
			m_fontExp.gameObject.SetActive(false);
			m_fontMaxReqExp.text = GameString.GetString("CARD_RESET_LV_ALERT"); // カード情報合成カード リセットカードの説明文
		}
		else
		{
			// Otherwise the player's last toggle, kept in m_fontExpVisible_buff, decides which
			// experience text is visible.
			m_fontExp.gameObject.SetActive(m_fontExpVisible_buff);
			m_fontMaxReqExp.gameObject.SetActive(!m_fontExpVisible_buff);

			// 獲得経験値
			m_fontExp.text = GetExpText();

			// 次のレベルまでの経験
			m_fontMaxReqExp.text = GetMaxReqExpText();
		}

		// 送信ボタン
        m_commonUI.SubmitButton.ButtonEnable = true;
	}

	/// <summary>
	/// 素材選択状態をクリア
	/// </summary>
	public void ClearMaterialCells()
	{
		// Stopping at the first empty cell relies on materials staying packed from the left, which
		// DoLeftJustifyAnimation maintains after every removal.
		for (int i = 1, max = m_cells.Count; i < max; i++)
		{
			var cell = m_cells[i];
			var info = cell.CurrentInfo;
			if (info == null)
			{
				// カードが置かれていないセルなら終了。
				break;
			}

			info.IsSelected = false;
            info.IsSettableFavorite = true;
            // The whole selection is undone, including any stack count, and the matching inventory
            // cell is redrawn as unselected.
            info.selectCount = 0;
			cell.InitializeAsEmpty();

			// インベントリ側のカードも選択解除
			var cardCell = m_inventory.SearchCell(info);
			if (cardCell != null)
			{
				cardCell.Initialize(info, false);
			}
		}
	}

	/// <summary>
	/// カードを置いたセルのカードを取り除いたとき
	/// </summary>
	/// <param name="cell">MixCardCell.</param>
	public void OnRemove(MixCardCell cell)
	{
		StopTranslation();

		//カードを取り除く
		RemoveCard (cell);

		//ベースだけ取り除かれた場合は素材も全部取り除かれる
		if (cell == LeaderCell)
		{
			// Removing the base also removes every material, working from right to left. Each
			// material is released and then flown back to the inventory.
			foreach (var materialCell in m_cells.Skip(1).Reverse())
			{
				if (!materialCell.IsEmpty)
				{
					//二重にかけない
					RemoveCard (materialCell);
					//アニメーション
					RemoveTargetAnimation(materialCell);
				}
			}
			// The leader's cached middle image is released while the cell still holds the card,
			// because RemoveTargetAnimation empties the cell afterwards.
			cell.CurrentInfo.ReleaseMiddleTextureCache ();
			//アニメーション
			RemoveTargetAnimation(cell);
		}
		else
		{
			// A removed material leaves a gap, which the justify animation closes by shifting the
			// later cells left.
			cell.CurrentInfo.IsSettableFavorite = true;
			//アニメーション 詰める
			DoLeftJustifyAnimation(cell);
		}

		//再構築・表示更新
		Refresh();

		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
	}

	/// <summary>
	/// カードを取り除く
	/// </summary>
	/// <param name="cell"></param>
	private void RemoveCard(MixCardCell cell)
	{
		// Mana and mana-limit items were set with a chosen count, so their whole count is cleared.
		// Other material-box cards return the single unit taken when they were placed.
		if(cell.CurrentInfo.isMaterialBoxCard == true)
        {
            if (cell.CurrentInfo.IsMateiralBoxManaElement () == true || cell.CurrentInfo.IsMaterialBoxBreakManaPlusLimitElement () == true)
            {
                cell.CurrentInfo.selectCount = 0;
            }
            else
            {
                cell.CurrentInfo.selectCount -= 1;
            }
		}
		cell.CurrentInfo.IsSelected = false;
        cell.CurrentInfo.IsSettableFavorite = true;
	}

	/// <summary>
	/// 取り除いたときアニメーション
	/// </summary>
	/// <param name="removeCell">MixCardCell.</param>
	private void RemoveTargetAnimation(MixCardCell removeCell)
	{
		// The icon flies back only if the card's inventory cell can be found; the cell is emptied
		// either way.
		var targetCardCell = m_inventory.SearchCell(removeCell.CurrentInfo);
		if (targetCardCell != null)
		{
			targetCardCell.Initialize(removeCell.CurrentInfo, false);
			removeCell.IconTranslate(targetCardCell.transform, () => {}, -200);
		}
		
		// 反応表示を見えるように戻す
		if (removeCell.CurrentInfo != null)
		{
			removeCell.CurrentInfo.IsSettableFavorite = true;
		}

		removeCell.InitializeAsEmpty();
	}

	/// <summary>
	/// 取り除いたときのアニメーション
	/// </summary>
	/// <param name="removeCell">MixCardCell.</param>
	void DoLeftJustifyAnimation(MixCardCell removeCell)
	{
		RemoveTargetAnimation(removeCell);

		var index = m_cells.IndexOf(removeCell);
		// Nothing shifts when the removed cell was last, or when the cell to its right is already
		// empty.
		if (index >= m_cells.Count - 1)
		{
			// 右端だったならもう何もせず終了。
			return;
		}

		if (m_cells[index + 1].IsEmpty)
		{
			// 右端のセルが空セルだったならもう何もせず終了。
			return;
		}

		// 取り除いたセルを中心に、それより右側の全てのセルを左へ詰める。
        for (int i = index; ++i < m_cells.Count; )
        {
	        // Each cell takes the card of its right neighbour, and the icon slides over. For
	        // example, with L, A, B, C and A removed, cell 1 takes B, cell 2 takes C, and the last
	        // cell is emptied.
	        MixCardCell left = m_cells[i - 1];
	        MixCardCell right = m_cells[i];

	        left.SetReceivableIconTrans(right.CurrentInfo);

	        if (!right.IsEmpty)
	        {
                right.IconTranslate(left.transform, ()=>{ left.Refresh(); }, -80);
	        }
        }

		// 右端を空セルにしておく
        m_cells.Last().InitializeAsEmpty();
	}

	/// <summary>
	/// 送信ボタンを押した時
	/// </summary>
	override protected void OnSubmit()
	{
		// Input stays blocked from here until a dialog is declined, the mix completes, or a
		// version error arrives.
		StopTranslation();

		//送信可能かどうか検査
		if (!IsMixable())
		{
			return;
		}

		// 入力ブロック
		BlockTouch(true);

		// Cells are packed, so infos holds the leader first and then the materials in order;
		// Skip(1) below looks only at materials.
		var infos = m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo).ToArray();

        bool isPrecious = false;
        bool isAllExAwakeCard = false;
        if(infos != null)
        {
            isPrecious = infos.Skip(1).Any(i => i.IsPrecious);
            // IsMixable has already ensured at least one material, so All is not taken over an
            // empty set.
            isAllExAwakeCard = infos.Skip(1).All(i => i.race == (int)Consts.CARD_RACE.EXAWAKE);
        }

		// 素材状態
		if (getIsMixSozaiRareOver (infos))
		{
			// A rare material is confirmed first. If the player says yes, precious materials get a
			// second confirmation, unless every material is of the EXAWAKE race.
			string title = GameString.GetString ("CARD_MIX_DIALOG_TITLE");
			string message = GameString.GetString("CARD_MIX_DIALOG_WARNING_RARE");
			Instantiate (Resources.Load ("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo (DialogManager.DIALOG_TYPE.YES_NO, title, message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			// A result of 1 is yes. Any other result unblocks input and leaves the cells as they
			// are.
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate ((int result) => { 
				// いいえ
				if (result != 1)
				{
					BlockTouch(false);
				}
                else
                {
                    if(isPrecious && !isAllExAwakeCard)
                    {
                        //確認メッセージ
                        ShowMixConfirmDialogForPrecious(infos);
                    }
                    else
                    {
                        //合成リクエスト
					    EL_Singleton<MixCardScene>.GetInstance().RequestMixData(infos, OnCompleteMix, OnErrorMixByVersion);
                    }
				}
                });
		}
        else if(isPrecious)
        {
            //確認メッセージ
            ShowMixConfirmDialogForPrecious(infos);
        }
        else
        {
            //合成リクエスト
			EL_Singleton<MixCardScene>.GetInstance().RequestMixData(infos, OnCompleteMix, OnErrorMixByVersion);
        }
	}

    /// <summary>
    /// 重要なカードがあったときの確認ダイアログ
    /// </summary>
    /// <param name="infos"></param>
    private void ShowMixConfirmDialogForPrecious(EditCardInfo[] infos)
    {
        //「重要」というレアリティはなく、カードのアイコンにアポストロフィがついているか
        //覚醒スキルのブーストを受けているかどうか
		string title = GameString.GetString ("CARD_MIX_DIALOG_TITLE");
        //15509 合成するカードには「重要」のマークがついているカードが含まれています。
        string message = GameString.GetString("CARD_WARNING_IMPORTANT");
		Instantiate (Resources.Load ("Prefabs/EditCard/Sell/PreciousCardAlertDialog"));
		List<CardCellBase> targetCell = new List<CardCellBase> ();

		for (int i = 0 ; i < m_cells.Count ; i++)
		{
			if (m_cells[i] == LeaderCell) 
			{
				continue;
			}
			// Every material cell is passed along, and GetPreciousCells picks out the ones the
			// dialog highlights.
			targetCell.Add (m_cells[i]);
		}
		CardCellBase[] preciousCells = GetPreciousCells (targetCell);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo (DialogManager.DIALOG_TYPE.YES_NO, title, message ,preciousCells);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate ((int result) => { 
            // いいえ
            if (result != 1)
            {
                BlockTouch(false);
            }
            else
            {
                //合成リクエスト
				EL_Singleton<MixCardScene>.GetInstance().RequestMixData(infos, OnCompleteMix, OnErrorMixByVersion);
            }
            });
    }

	/// <summary>
	/// 素材に特別なカードが入っているか
	/// </summary>
	/// <returns><c>true</c> if this instance is mix sozai rare over the specified infos; otherwise, <c>false</c>.</returns>
	/// <param name="infos">Infos.</param>
	private bool getIsMixSozaiRareOver(EditCardInfo[] infos)
	{
		foreach (var info in infos.Skip(1)) {
			// Only materials are checked; the base itself is never treated as a rare material.
			if (info.rarity >= 3)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 合成通信完了
	/// </summary>
	private void OnCompleteMix()
	{
		//ここでコードをアップデート
		EditCardInfo info = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoByID(m_cells[0].CurrentInfo.id ,m_cells[0].CurrentInfo.cardID);
		// The leader is reloaded from the updated card data, first from the deck and then from the
		// material box. The cell's id and cardID still identify the card after the mix.
		if (info == null) {
			info = EL_Singleton<EditCardManager>.GetInstance ().SearchCardInfoFromMaterialBox (m_cells [0].CurrentInfo.id ,m_cells[0].CurrentInfo.cardID);
		} 

		//レベルがマックスではなくなってしまった場合はベースカードを取り除く
		if (IsMixableLeaderCard (info) == false) {
			// A base with nothing left to gain is taken out of the leader cell.
			m_cells [0].InitializeAsEmpty ();
		}

		foreach (var cell in m_cells.Skip(1))
		{
			// Material middle images are released unless the material has the same cardID as the
			// leader that remains.
			if (cell.CurrentInfo != null && !m_cells [0].IsEmpty && cell.CurrentInfo.cardID != m_cells [0].CurrentInfo.cardID) {
				cell.CurrentInfo.ReleaseMiddleTextureCache ();
			}
			cell.InitializeAsEmpty();
		}

		Refresh();

		BlockTouch(false);

		EL_Singleton<EditCardTutorialManager>.GetInstance().TalkMixDone(TutorialPointBackButton);

		//覚醒度マックスでなければ続けて画像生成
		if (IsMixableLeaderCard (info) == true) {
			info.IsSelected = true;
			BlockTouch(true);
			EL_Singleton<MixCardScene>.GetInstance().RequestLeaderMiddleImage(info, OnCompleteLeaderMiddleImage);
		}
	}

	/// <summary>
	/// 戻るボタンを押した時
	/// </summary>
	override protected void OnBack()
	{
		// Back is ignored while a request is in flight, so the window cannot close before a
		// callback arrives.
		if(NetworkRequestManager.GetInstance().isConnecting())
		{
			return;
		}

		StopTranslation();
		m_inventory.ResetCurrentPage();
		m_onBack();
	}

	/// <summary>
	/// 所有カード一覧をタップしたとき、素材状態から開始状態に戻る処理
	/// </summary>
	private void StopTranslation()
	{
		foreach (var cell in m_cells)
		{
			// Stops the icon moves on every cell, leader included.
			cell.StopTranslation();
		}
	}

	/// <summary>
	/// 獲得経験値テキストの取得
	/// </summary>
	/// <returns>The exp text.</returns>
	string GetExpText()
	{
		var materials = m_cells.Skip(1).Where(c => !c.IsEmpty).Select(c => c.CurrentInfo).ToArray();
		// Experience comes from MixCardScene, based on the base and the occupied materials only;
		// "#,0" adds group separators.
		int exp = EL_Singleton<MixCardScene>.GetInstance().CalcExp(LeaderCell.CurrentInfo, materials);
		return GameString.GetString("CARD_GET_EXP") + exp.ToString("#,0");
	}

	/// <summary>
	/// 最大の経験値 テキストの取得
	/// </summary>
	/// <returns>The max exp text.</returns>
	string GetMaxReqExpText()
	{
		// Shows 0 when no base is set.
		int exp = 0;
		var leader = LeaderCell;
		if (leader != null)
		{
			var info = leader.CurrentInfo;
			if (info != null)
			{
				exp = info.maxReqExp;
			}
		}
		return GameString.GetString("CARD_MAX_EXP") + exp.ToString("N0");
	}

	/// <summary>
	/// ユーザー所持金テキストの取得
	/// </summary>
	/// <returns>The user money.</returns>
	string GetUserMoneyText()
	{
		return EL_Singleton<PlayersStatus>.GetInstance().Money.ToString("#,0");
	}

	/// <summary>
	/// カード合成に必要なお金のテキスト取得
	/// </summary>
	/// <returns>The user money required.</returns>
	string GetUserMoneyRequiredText()
	{
		return GameString.GetString("CARD_VALUE_TOTAL") + CalcCost().ToString("#,0");
	}

	/// <summary>
	/// カード合成に必要なお金を持っているかどうか
	/// </summary>
	/// <returns>The enough money.</returns>
	bool HasEnoughMoney()
	{
		// Drives only the alert on the required-amount label. IsMixable uses MixCardScene's own
		// payability check to enable submitting.
		return (CalcCost() <= EL_Singleton<PlayersStatus>.GetInstance().Money);
	}

	/// <summary>
	/// カードがベースにセットされているかどうか
	/// </summary>
	/// <param name="cardInfo">Card.</param>
	public bool IsBaseCard(EditCardInfo cardInfo)
	{
		//ベース未設定
		if (LeaderCell.IsEmpty)
		{
			return false;
		}
		else
		{
			// Cards are matched by instance id, so another copy of the same card is not the base.
			return LeaderCell.CurrentInfo.id == cardInfo.id;
		}
	}

	public bool IsBaseCard(UserDeckData userDeckData)
	{
		//ベース未設定
		if (LeaderCell.IsEmpty)
		{
			return false;
		}
		else
		{
			return LeaderCell.CurrentInfo.id == userDeckData.id;
		}
	}

	/// <summary>
	/// カードが素材にセットされているかどうか
	/// </summary>
	/// <param name="cardInfo">Card.</param>
	public bool IsMaterialCard(EditCardInfo cardInfo)
	{
		// As a side effect, every material scanned before a match is marked as not settable as
		// favourite.
		for (int i = 1 ; i < m_cells.Count ; i++)
		{
			MixCardCell cell = m_cells [i]; 
			if (cell.CurrentInfo != null)
			{
				//同名カードの場合はここでも行わなければならない
				cell.CurrentInfo.IsSettableFavorite = false;
				if(cell.CurrentInfo.id == cardInfo.id)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool IsMaterialCard(UserDeckData userDeckData)
	{
		for (int i = 1; i < m_cells.Count; i++)
		{
			MixCardCell cell = m_cells [i]; 
			if (cell.CurrentInfo != null)
			{
				//同名カードの場合はここでも行わなければならない
				cell.CurrentInfo.IsSettableFavorite = false;
				if(cell.CurrentInfo.id == userDeckData.id)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// スイッチラベルのテキスト切替処理
	/// </summary>
	/// <returns>The switch label text.</returns>
	IEnumerator TriggerSwitchLabelText()
	{
		// Refresh can start this with fewer than two texts only if the list changes first, in
		// which case it ends at once.
		if (m_SwitchLabelTextList.Count < 2)
		{
			yield break;
		}
		yield return null;

		SwitchLabelFaceOut();
	}

	/// <summary>
	/// スイッチラベルのフェードイン
	/// </summary>
	private void SwitchLabelFaceIn()
	{
		// The index keeps increasing across refreshes and wraps to 0 here, before it is used to
		// read the list.
		if (m_SwitchLabelCurrentIndex >= m_SwitchLabelTextList.Count)
		{
			m_SwitchLabelCurrentIndex = 0;
		}
		m_labelAwakePercentage.SetText (m_SwitchLabelTextList[m_SwitchLabelCurrentIndex], EffectableLabel.Effect.NONE);
		m_SwitchLabelCurrentIndex++;

		iTween.FadeTo (m_labelAwakePercentage.m_labelObj, iTween.Hash(
			"name"			, "CardMixSwitch",
			"from"			, 0f	,
			"to"			, 1f	,
			"time"			, 1.0f	,
			"oncomplete"	, "SwitchLabelFaceOut",
			"oncompletetarget", this.gameObject
		));
	}

	/// <summary>
	/// スイッチラベルのフェードアウト
	/// </summary>
	private void SwitchLabelFaceOut()
	{
		if (m_SwitchLabelTextList.Count < 2)
		{
			return;
		}
		iTween.FadeTo (m_labelAwakePercentage.m_labelObj, iTween.Hash(
			"name"			, "CardMixSwitch",
			"from"			, 1f	,
			"to"			, 0f	,
			"time"			, 1.0f	,
			"oncomplete"	, "SwitchLabelFaceIn",
			"oncompletetarget", this.gameObject
		));
	}

	/// <summary>
	/// 獲得経験値 <-> 次までの経験値テキストの切り替え
	/// </summary>
	private void SwitchVisibleExpAndMaxReqExp()
	{
		// While a level reset card is present, the reset alert stays fixed and the tap does
		// nothing.
		if (IsIncludeLvResetCard())
		{
			return;
		}
		bool visible = m_fontExp.gameObject.activeSelf;
		m_fontExp.gameObject.SetActive(!visible);
		m_fontMaxReqExp.gameObject.SetActive(visible);

		// The chosen side is stored so that the next Refresh keeps it.
		m_fontExpVisible_buff = !visible;
	}

	/// <summary>
	/// カードのプラス値が満タンになっているのか
	/// </summary>
	/// <param name="info">Info.</param>
	private bool IsMaxPlusStatusCard(EditCardInfo info)
	{
		return info.plusStatus >= info.plusStatusLimit;
	}

	/// <summary>
	/// カードの昇華値が漏れているのか
	/// </summary>
	/// <param name="info">Info.</param>
	private bool IsLeakPlusStatusCard(EditCardInfo info)
	{
		//プラスが漏れていそうか
		int leakValue = GetPlusStatusLeakValue();
		// A positive value means pending plus would pass the base's limit; the card is flagged
		// only if it brings plus itself.
		if (leakValue <= 0)
		{
			//漏れそうにない
			return false;
		}

		//もし、プラス値を持っていたら漏れていそう（直前に２重で調べたけど気にしない）
		return info.plusStatus > 0;
	}

	/// <summary>
	/// プラス上限の上昇値が漏れるカードかどうか
	/// </summary>
	/// <returns><c>true</c>, if leak plus limit up card was ised, <c>false</c> otherwise.</returns>
	/// <param name="info">Info.</param>
	private bool IsLeakPlusLimitUpCard(EditCardInfo info)
	{
		int leakValue = GetPlusStatusLimitLeakValue();
		if (leakValue <= 0)
		{
			return false;
		}

		return GetPlusStatusLimitUpValue(LeaderCell.CurrentInfo, info) > 0;
	}

	/// <summary>
	/// プラス無制限の上昇値を取得する
	/// </summary>
	/// <returns>The plus status limit up value.</returns>
	/// <param name="baseCardInfo">Base card info.</param>
	/// <param name="subCardInfo">Sub card info.</param>
	int GetPlusStatusLimitUpValue(EditCardInfo baseCardInfo, EditCardInfo subCardInfo)
	{
		//共通化
		if (subCardInfo.plusLmtType == 0)
		{
			// Type 0 raises the limit on any base; any other type applies only when it matches the
			// base's type.
			return subCardInfo.plusLmtValue;
		}
		//種族
		if (baseCardInfo.plusLmtType == subCardInfo.plusLmtType)
		{
			return subCardInfo.plusLmtValue;
		}
		return 0;
	}

	/// <summary>
	/// 昇華値が漏れている数値を求める
	/// </summary>
	/// <returns>The plus status leak value.</returns>
	int GetPlusStatusLeakValue()
	{
		if (LeaderCell.IsEmpty)
		{
			return 0;
		}

		// Positive when pending plus overflows the cap. For example, plus 95, pending 8 and limit
		// 99 gives 4.
		return LeaderCell.CurrentInfo.plusStatus + GetPlusStatusCount() - LeaderCell.CurrentInfo.plusStatusLimit;
	}

    /// <summary>
    /// マナブレスの値が漏れている数値を求める道具
    /// </summary>
    int GetManaPlusStatusLimitLeakVlue (EditCardInfo info)
    {

        if (LeaderCell.IsEmpty)
        {
            return 0;
        }

		// Overflow of the base's current value plus pending same-type amounts over the item's
		// manaPlusLimit. For example, 8 + 5 − 10 gives 3.
		return GetManaPlusLimitValueByType (info , GetManaPlusLimitValueType.BaseCurrentValue) + GetManaPlusStatusLimitCount (info) - info.manaPlusLimitTargetData.manaPlusLimit;
    }

	/// <summary>
	/// プラス無制限の値が漏れている数値を求める
	/// </summary>
	/// <returns>The plus status limit leak value.</returns>
	int GetPlusStatusLimitLeakValue()
	{
		if (LeaderCell.IsEmpty)
		{
			return 0;
		}

		return LeaderCell.CurrentInfo.plusStatusLimit + GetPlusStatusLimitCount() - LeaderCell.CurrentInfo.plusStatusLimit;
	}

	/// <summary>
	/// プラス値を持っているかどうか
	/// </summary>
	/// <returns>The plus status.</returns>
	bool HasPlusStatus()
	{
		return GetPlusStatusCount() > 0;
	}

	/// <summary>
	/// プラス値の総数
	/// </summary>
	/// <returns>The plus status count.</returns>
	int GetPlusStatusCount()
	{
		// Mana items add their chosen count, other cards add their plusStatus, and mana-limit
		// items add nothing. For example, a mana stack of 3 plus a card with plus 2 gives 5.
		if (LeaderCell == null || LeaderCell.IsEmpty)
		{
			return 0;
		}

		int plusStatusCount = 0;
		foreach (var item in m_cells.Skip(1))
		{
			if (item != null && item.IsEmpty == false)
			{
                //昇華値が１増えるだけの昇華値
                if (item.CurrentInfo.IsMaterialBoxBreakManaPlusLimitElement () == true) {
                    continue;
                }

                if (item.CurrentInfo.IsMateiralBoxManaElement () == true) {
                    plusStatusCount += item.CurrentInfo.selectCount;
                } else {
                    plusStatusCount += item.CurrentInfo.plusStatus;
                }
			}
		}
		return plusStatusCount;
	}

	/// <summary>
	/// プラス最大値変動の総数
	/// </summary>
	/// <returns>The plus status count.</returns>
	int GetManaPlusStatusLimitCount(EditCardInfo info)
	{
		if (LeaderCell == null || LeaderCell.IsEmpty)
		{
			return 0;
		}

        //初めは予選が１件ベースのだから欠けていることはない
        if (info == null || info.IsBreakManaPlusLimitElement () == false || info.manaPlusLimitTargetData == null) 
        {
            return 0;
        }

        int plusStatusCountLimit = 0;
		foreach (var item in m_cells.Skip(1))
		{
			// Only materials of the same mana type as info count. Items add their count, and cards
			// add what they would raise through AbleAddValue.
			if (item != null && item.IsEmpty == false && item.CurrentInfo != null && item.CurrentInfo.manaPlusLimitTargetData != null && item.CurrentInfo.manaPlusLimitTargetData.manaPlusType == info.manaPlusLimitTargetData.manaPlusType)
			{
                if (item.CurrentInfo.IsMaterialBoxBreakManaPlusLimitElement () == true) {
                    plusStatusCountLimit += item.CurrentInfo.selectCount;
                } else {
				    //アイテムではない場合はプラス最大値を強化できる値1件
				    plusStatusCountLimit += GetManaPlusLimitValueByType(item.CurrentInfo, GetManaPlusLimitValueType.AbleAddValue);
                }
			}
		}
		return plusStatusCountLimit;
	}

	/// <summary>
	/// プラス最大値変動の総数
	/// </summary>
	/// <returns>The plus status count.</returns>
	int GetPlusStatusLimitCount()
	{
		if (LeaderCell == null || LeaderCell.IsEmpty)
		{
			return 0;
		}

		int plusStatusCountLimit = 0;
		foreach (var item in m_cells.Skip(1))
		{
			if (item != null && item.IsEmpty == false)
			{
				// Sums each material's plus-limit raise for this base, using the type rule of
				// GetPlusStatusLimitUpValue.
				plusStatusCountLimit += GetPlusStatusLimitUpValue(LeaderCell.CurrentInfo, item.CurrentInfo);
			}
		}
		return plusStatusCountLimit;
	}

	/// <summary>
	/// エラー表示、引数の情報を表示する
	/// </summary>
	/// <param name="keysSet"></param>
	void ShowWasteOfCardErrorDialog(HashSet<string> keysSet, HashSet<string> typesSet)
	{
		//ダイアログ
		string title = GameString.GetString ("CARD_MIX_DIALOG_TITLE");
		// The header names the wasted stats joined by "、", and each still-usable kind of gain
		// follows on its own "・" line.
		string message = string.Format(
			//16057
			GameString.GetString("CARD_MIX_DIALOG_ERROR_TEMPLATE_WASTE_OF_CARD"),
			string.Join("、", keysSet.Select(key => GameString.GetString(key)).ToArray()));
		message += "\n・" + string.Join("\n・", typesSet.Select(key => GameString.GetString(key)).ToArray());
		ShowDialogLarge (title, message);
	}

	/// <summary>
	/// 合成漏れが発生する確認ダイアログ
	/// </summary>
	/// <param name="keysSet"></param>
	void ShowLeakWarningDialog(HashSet<string> keysSet)
	{
		//ダイアログ
		string title = GameString.GetString ("CARD_MIX_DIALOG_TITLE");
		// One key uses the singular template; more use the multi template.
		string templateKey = (keysSet.Count <= 1) ? "CARD_MIX_DIALOG_WARNING_TEMPLATE_LEAK" : "CARD_MIX_DIALOG_WARNING_TEMPLATE_LEAK_MULTI";
		string message = string.Format(
			GameString.GetString(templateKey),
			string.Join("、", keysSet.Select(key => GameString.GetString(key)).ToArray()));
		ShowDialog (title, message);
	}

	/// <summary>
	/// 合成漏れが発生する進化カード
	/// </summary>
	void ShowLeakExAwakeErrorDialog ()
	{
		string title = GameString.GetString ("CARD_MIX_DIALOG_TITLE");
		//16057、15504
		string message = string.Format (
			//18082
			GameString.GetString ("CARD_MIX_DIALOG_ERROR_LEAK_EX_AWAKE"));
		ShowDialog (title, message);

	}

	/// <summary>
	/// 進化カードの進化スロットが空いていない
	/// </summary>
	void ShowExAwakeNoSlotErrorDialog ()
	{
		string title = GameString.GetString ("CARD_MIX_DIALOG_TITLE");
		string message = string.Format (
			//18081
			GameString.GetString ("CARD_MIX_DIALOG_ERROR_EX_AWAKE_NO_SLOT"));
		ShowDialog (title, message);
	}

	/// <summary>
	/// ユニークスキルを持っていて無効
	/// </summary>
	void ShowExAwakeUniqueSkillErrorDialog ()
	{
		string title = GameString.GetString ("CARD_MIX_DIALOG_TITLE");
		string message = string.Format (
			//18090
			GameString.GetString ("CARD_MIX_DIALOG_ERROR_UNIQUE_EX_AWAKE"));
		ShowDialog (title, message);
	}

	/// <summary>
	/// ユニークグループスキルを持っていて無効
	/// </summary>
	void ShowExAwakeUniqueGroupSkillErrorDialog ()
	{
		string title = GameString.GetString ("CARD_MIX_DIALOG_TITLE");
		string message = string.Format (
			//18112
			GameString.GetString ("CARD_MIX_DIALOG_ERROR_UNIQUE_GROUP_AWAKE"));
		ShowDialog (title, message);	
	}

	/// <summary>
	/// 対象以外の進化カードは合成できない
	/// </summary>
	void ShowExAwakeSkillTypeNotMatchErrorDialog ()
	{
		string title = GameString.GetString ("STATUS_NAME_EX_AWAKE_SKILL");
		string message = string.Format (
			//18083
			GameString.GetString ("CARD_MIX_DIALOG_ERROR_EX_AWAKE_OUT_OF_TARGET_SKILL"));
		ShowDialog (title, message);
	}

	/// <summary>
	/// 残りターン数の不一致
	/// </summary>
	/// <param name="error"></param>
	void ShowChargeShortenExAwakeMismatchErrorDialog (AwakeSkillUtils.CTurnShortError error)
	{
		string title = GameString.GetString("STATUS_NAME_EX_AWAKE_SKILL");
		string message = string.Format(
			//18010
			GameString.GetString("CMIX_DLG_ERR_CHARGE_SHORT"));
		ShowDialog(title, message);
	}


	/// <summary>
	/// レベルマックスの素材選びエラーダイアログ
	/// </summary>
	private void MaxLevelErrorDialog()
	{
		//ダイアログ
		string title   = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string message = GameString.GetString("CARD_MIX_DIALOG_WARNING_MAXLV");
		ShowDialog(title, message);
	}

	private void MaxLevelAndPlusStatusErrorDialog()
	{
		//ダイアログ
		string title   = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string message = GameString.GetString("CARD_MIX_DIALOG_WARNING_MAXLV_MAXPLUS");
		ShowDialog(title, message);
	}

	/// <summary>
	/// レベルマックスの素材選びエラーダイアログ
	/// </summary>
	private void MaxLevelAndAwakeErrorDialog()
	{
		//ダイアログ
		string title   = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string message = GameString.GetString("CARD_MIX_DIALOG_WARNING_MAXLV_MAXAWAKE");
		ShowDialog(title, message);
	}

	private void MaxLevelAndAwakeAndPlusErrorDialog()
	{
		//ダイアログ
		string title   = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string message = GameString.GetString("CARD_MIX_DIALOG_WARNING_MAXLV_MAXAWAKE_MAXPLUS");
		ShowDialog(title, message);
	}

    /// <summary>
    /// マナブレスチュートリアル
    /// </summary>
    public void ShowManaPlusMixTutorial()
    {
        Instantiate (Resources.Load ("Prefabs/System/Dialog"));
        string title = GameString.GetString ("CARD_MIX_DIALOG_TITLE");
        string message = GameString.GetString ("CARD_MIX_DIALOG_WARNING_PLUS_LIMIT_MIX");
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo (DialogManager.DIALOG_TYPE.OK, title, message);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        // Input stays blocked until the dialog has closed.
        this.BlockTouch (true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int obj) => {
            this.BlockTouch (false);
        });
    }

	/// <summary>
	/// 混在不可のカードがあるダイアログを表示する
	/// </summary>
	private void ShowResetCardCannotUse()
	{
		string title   = GameString.GetString("CARD_MIX_DIALOG_TITLE");
		string message = GameString.GetString("CARD_MIX_DIALOG_ERROR_RESET_CARD");
		ShowDialog(title, message);
	}

	/// <summary>
	/// 最大レベルを達成しているか
	/// </summary>
	/// <param name="race">Race.</param>
	private void ShowResetCardCannotUseByLv(Consts.CARD_RACE race)
	{
		string title   = GameString.GetString("CARD_MIX_DIALOG_TITLE");

		string message = string.Empty;

		switch (race) {
		//15604 覚醒レベルが「アワケボード」で上昇できないため、合成できません。
		case Consts.CARD_RACE.AWAKE:
			message = GameString.GetString ("CARD_MIX_DIALOG_ERROR_RESET_CARD_NO_AWAKE");			
			break;
		//15605 レベルが「経験値ボード」で上昇できないため、合成できません。
		case Consts.CARD_RACE.NONE:
		case Consts.CARD_RACE.EXP:
			message = GameString.GetString ("CARD_MIX_DIALOG_ERROR_RESET_CARD_NO_EXP");
			break;
		default:
			break;
		}

		ShowDialog(title, message);
	}

	/// <summary>
	/// チュートリアル：カード置き場
	/// </summary>
	void PointInventoryToBase ()
	{
		var baseInfo = EL_Singleton<EditCardManager>.GetInstance().FindMixTutorialBaseInfo ();

		// Expects the tutorial base card to have a visible inventory cell, since the cell is used
		// without a null check.
		var from = m_inventory.SearchCell(baseInfo).gameObject;
		var to = LeaderCell.gameObject;
		EL_Singleton<EditCardTutorialManager>.GetInstance().FingerPointToPoint(from.transform, new Vector3(0, 0, -20f), to.transform, new Vector3(0, 0, -20f));

		m_inventory.CreateSwipeMessage ();
	}

	/// <summary>
	/// チュートリアル：インベントリ
	/// </summary>
	void PointInventoryToMaterial ()
	{
		//ドラッグを止める
		LeaderCell.LockDrag (true);

		// The leader's drag is locked first so the tutorial base cannot be pulled out; the pointer
		// then targets the first material cell.
		var baseInfo = EL_Singleton<EditCardManager>.GetInstance().FindMixTutorialMaterialInfo ();

		var from = m_inventory.SearchCell(baseInfo).transform;
		var to = m_cells[1].transform;
		EL_Singleton<EditCardTutorialManager>.GetInstance().FingerPointToPoint(from.transform, new Vector3(0, 0, -20f), to.transform, new Vector3(0, 0, -20f));

		m_inventory.CreateSwipeMessage ();
	}

	/// <summary>
	/// 合成ボタンに誘導
	/// </summary>
	void TutorialPointSubmitButton()
	{
		//素材フィールド
		m_cells [1].LockDrag (true);
		// Only the submit button stays usable during this step: the material cell and the
		// inventory are locked.
		m_inventory.LockDragCards (true);

		EL_Singleton<EditCardTutorialManager>.GetInstance().FingerPoint(m_commonUI.SubmitButton.transform, new Vector3(0, 0, -30f));
	}
	/// <summary>
	/// 戻るボタンチュートリアル
	/// </summary>
	void TutorialPointBackButton()
	{
		// The tutorial is over, so every drag lock set by the earlier steps is released.
		LeaderCell.LockDrag (false);
		m_cells [1].LockDrag (false);
		m_inventory.LockDragCards (false);

		EL_Singleton<EditCardTutorialManager>.GetInstance().FingerPoint(m_commonUI.BackButton.transform, new Vector3(0, 0, -30f));
	}

	/// <summary>
	/// 非リリース時のカードのコードをマスターから引っ張ってくる関数を取得する
	/// </summary>
	public int[] GetNoReleaseCardIds()
	{
		// Returns null when there are no materials; otherwise it returns the cardID of each
		// occupied material, in cell order.
		if (m_cells.Skip (1).Where (c => !c.IsEmpty).Count () <= 0) {
			return null;
		} else {
			System.Collections.Generic.List<int> result = new System.Collections.Generic.List<int> ();
			//素材からカードコードがあったらあったカード情報を保存しておく
			foreach (var item in m_cells.Skip(1))
			{
				if (item != null && item.IsEmpty == false)
				{
					result.Add(item.CurrentInfo.cardID);
				}
			}
			return result.ToArray();
		}
	}

	/// <summary>
	/// 選択中の素材BOXのカード情報を取得
	/// </summary>
	/// <returns></returns>
	public EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
	{
		System.Collections.Generic.List<EditCardInfo> result = new System.Collections.Generic.List<EditCardInfo> ();
		//素材からカードコードがあったらあったカード情報を保存しておく
		foreach (var item in m_cells.Skip(1))
		{
			// Only occupied cells holding material-box cards are returned, in cell order.
			if (item != null && item.IsEmpty == false && item.CurrentInfo.isMaterialBoxCard == true)
			{
				result.Add(item.CurrentInfo);
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// 選択しているカードのインフォを取得
	/// </summary>
	/// <returns>The selectd cards info.</returns>
	public EditCardInfo[] GetSelectdCardsInfo()
	{
		System.Collections.Generic.List<EditCardInfo> selectdCardsInfo = new System.Collections.Generic.List<EditCardInfo> ();
		// Because the cells are packed, the result is the leader followed by the materials.
		foreach (MixCardCell cell in m_cells)
		{
			if (cell != null && cell.IsEmpty == false) 
			{
				selectdCardsInfo.Add (cell.CurrentInfo);
			}
		}
		return selectdCardsInfo.ToArray ();
	}

	/// <summary>
	/// いづれかの素材セルに同じマナのカードがあればそのセルを、なければnullを返す
	/// </summary>
	/// <returns>The element cell.</returns>
	/// <param name="cardID">Card I.</param>
	private MixCardCell HaveMaterialBoxManaElementCell(int cardID)
	{
		foreach (MixCardCell cell in m_cells.Skip(1))
		{
			// Matches the first material cell holding a mana item with the same cardID, so equal
			// items merge into one stack.
			if (cell != null && cell.IsEmpty == false && cell.CurrentInfo.IsMateiralBoxManaElement() == true && cell.CurrentInfo.cardID == cardID)
			{
				return cell;
			}
		}
		return null;
	}

	/// <summary>
	/// いづれかの素材上限アイテムがセットされているならそのセルを、なければnullを返す
	/// </summary>
	/// <returns>The material box break mana plus limit element cell.</returns>
	/// <param name="cardID">Card I.</param>
	private MixCardCell HaveMaterialBoxBreakManaPlusLimitElementCell(int cardID)
	{
		foreach (MixCardCell cell in m_cells.Skip(1))
		{
			// Same as the mana lookup, but for mana-limit items.
			if (cell != null && cell.IsEmpty == false && cell.CurrentInfo.IsMaterialBoxBreakManaPlusLimitElement() == true && cell.CurrentInfo.cardID == cardID)
			{
				return cell;
			}
		}
		return null;
	}

	/// <summary>
	/// バージョンエラーになったとき
	/// </summary>
	private void OnErrorMixByVersion()
	{
		// Only unblocks input; the cells keep their cards so the player can submit again.
		BlockTouch(false);
	}

	public List<SkillData> GetCandidateAwakeList()
	{
		List<SkillData> candidateSkills = new List<SkillData>();
		// Collects the first awake skill of each ex-awake material. Cards with no skills, or with
		// a null first skill, are skipped.
		for (int i = 1, num = m_cells.Count; i < num; i++)	//素材のみ参照
		{
			if (m_cells[i] == null || m_cells[i].IsEmpty)
			{
				continue;
			}
			//素材自体が進化スキルではなければ考えない
			if (!IsExAwakeCard(m_cells[i].CurrentInfo))
			{
				continue;
			}
			SkillData[] skills = m_cells[i].CurrentInfo.awakeSkills;
			if (skills == null)
			{
				continue;
			}
			if (skills.Length <= 0)
			{
				continue;
			}
			if (skills[0] == null)
			{
				continue;
			}
			candidateSkills.Add(m_cells[i].CurrentInfo.awakeSkills[0]);
		}
		return candidateSkills;
	}

	/// <summary>
	///	一括進化パネルのコールバック
	/// </summary>
	private void OnPressBulkEvolve()
	{
		if (LeaderCell.IsEmpty)
		{
			return;
		}

		// The GUI controller is disabled while the request runs and re-enabled when the callback
		// arrives, whatever the result.
		EL_Singleton<EX2D_GUIController>.I.enable = false;

		EL_Singleton<EditCardManager>.I.RequestBulkEvolveMaterial(LeaderCell.CurrentInfo, (result, data) =>
		{
			EL_Singleton<EX2D_GUIController>.I.enable = true;
			// A result of 0 or less is an error. Retry calls this method again from the start, and
			// cancel moves the game to the FATAL scene.
			if (result <= 0)
			{
				// エラー
				var sm = EL_Singleton<DialogManager>.GetInstance();
				sm.InvokeNetworkErrorDialog(DialogManager.ERROR_TYPE.RETRY_CANCEL, result, (r) => {
					if (r == 1)
					{
						// リトライ
						OnPressBulkEvolve();
					}
					else
					{
						// タイトルへ
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
				}, 0);
			}
			else
			{
				CreateBulkEvolDialog(data);
			}
		});

	}

	private void CreateBulkEvolDialog(CardBulkEvolveRequestMaterialData data)
	{
		EL_Singleton<EditCardManager>.I.CreateBulkEvolDialog(data, EL_Singleton<MixCardScene>.GetInstance().transform, result2 =>
		{
			// Only confirmation (1) starts the evolve request. Input is blocked until its
			// completion callback.
			if (result2 == 1)
			{
				BlockTouch(true);

				// 生成
				EL_Singleton<MixCardScene>.I.RequestBulkEvolve(LeaderCell.CurrentInfo, data, null, () => {
					BlockTouch(false);
				});
			}
		});

	}
}
