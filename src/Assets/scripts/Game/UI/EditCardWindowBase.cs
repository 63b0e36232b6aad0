/*
 * Serves as the shared base for card-edit windows. It builds the common UI and the inventory,
 * reusing a cached inventory when EditCardManager holds one, shows OK dialogs that dim the screen
 * while open, and decides whether a material card can go into a target card's extra awake slots.
 * CheckExAwakeMixError runs an ordered chain of checks and returns the first error it finds, and
 * CanMixTargetExAwakeCard turns that error into a yes or no. Subclasses override OnBack and
 * OnSubmit, which SetupCommonUI hands to the common UI, so SetupCommonUI must run before
 * m_commonUI or m_inventory is used.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class EditCardWindowBase : MonoBehaviour
{
	protected EditCardCommonUI m_commonUI = null;
	protected EditCardInventory m_inventory = null;

    /// <summary>
    /// The ok and ng marks match CanMixTargetExAwakeCard: ng values make it return false, and ok
    /// values, SlotIsFull and None included, make it return true.
    /// </summary>
    public enum ExAwakeMixError
    {
        None = 0,					// ok
        TargetIsEmpty = 1,			// ok
        TargetIsExAwake = 2,		// ng
        TargetHasNoSlot = 3,		// ng
        MaterialIsNotExAwake = 4,	// ok
        ExistsSameUnique = 5,		// ng
        ExistsSameUniqueGroup = 6,	// ng
        SlotIsFull = 7,				// ok
        UnMatchSkillType = 8,		// ng
        UnMatchChargeTurnType = 9,	// ng
        IsExAwakeSupporter = 10,	// ng
    }

	protected virtual void OnBack()	// パックを操作する前の画面に戻る
	{
	}
	protected virtual void OnSubmit()
	{
	}

	protected void RefreshSubmitBtn(EditCardCommonUI.SubmitType type, bool isEnable, WarehouseScene.Warehouse warehouseType = WarehouseScene.Warehouse.DECK, EditCardInfo info = null)
	{
		m_commonUI.RefreshSubmitBtn(type, isEnable, warehouseType, info);
	}

	protected void SetupCommonUI()
	{
		GameObject commonUiObj = (GameObject)Instantiate( Resources.Load( "Prefabs/EditCard/Common/EditCardCommonUI" ) );
		commonUiObj.transform.parent = this.transform;
		commonUiObj.transform.localPosition = new Vector3(0f, 0f, -10f);
		m_commonUI = commonUiObj.GetComponent<EditCardCommonUI>();
		m_commonUI.SetOnBack(OnBack);
		m_commonUI.SetOnSubmit(OnSubmit);

		// The inventory is set up only after the common UI exists and its callbacks are wired.
		SetupCommonInventory();
	}

	public void BlockTouch(bool enable)
	{
		if ( enable ) {
			// Fades the master fader to a black overlay at 0.2 alpha over 0.1 seconds; releasing
			// fades back to fully transparent.
			FaderManager.GetInstance().FadeOut( FaderManager.TYPE.MASTER, 0.1f, new Color( 0, 0, 0, 0.2f ), null );
		}
		else {
			FaderManager.GetInstance().FadeIn( FaderManager.TYPE.MASTER, 0.1f, new Color( 0, 0, 0, 0 ), null );
		}

	}

	private void SetupCommonInventory()
	{
		bool ReDraw = true;
		GameObject cachedInventory = EditCardManager.GetInstance().GetCachedInventory();
		// When there is no cached inventory, a new one is instantiated and gets a full Initialize;
		// a cached one keeps its state and is only redrawn.
		if ( cachedInventory == null ) {
			cachedInventory = Instantiate( Resources.Load( "Prefabs/EditCard/Common/EditCardInventory" ) ) as GameObject;
			ReDraw = false;
		}

		// Reparenting moves the shared inventory under whichever window opened last.
		cachedInventory.transform.parent = this.transform;
		cachedInventory.transform.localPosition = Vector3.zero;

		m_inventory = cachedInventory.GetComponent<EditCardInventory>();
		if(ReDraw)
		{
			// A reused inventory has its material box closed and is refreshed, so it does not keep
			// the previous window's open state.
			m_inventory.IsOpenMaterialBox(false);
			m_inventory.Refresh(false);
		}
		else
		{
			m_inventory.Initialize();
		}
		// ClampPage runs on both paths, so the page index fits the current contents.
		m_inventory.ClampPage();
	}

	private void SetSprite(exSprite sprite, string texName)
	{
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(texName), false);
		sprite.Commit();
	}

	protected EditCardInfo[] CellToInfo(CardCellBase[] cells)
	{
		return cells.Select(c => c.CurrentInfo).ToArray();
	}

	// ボタンの有効/無効
	public void SubmitButtonEnable(bool _enable)
	{
		m_commonUI.SubmitButton.ButtonEnable = _enable;
	}

	protected bool HasExAwakeSlot(EditCardInfo info)
	{
		// True only when the card has slots and already holds at least one exceed awake skill; a
		// card with empty slots returns false.
		return (info.exceedAwakeSkillSlotNum > 0) && info.exceedAwakeSkills != null && info.exceedAwakeSkills.Length > 0;
	}

	public bool HasCardExAwakeSkillSlots(EditCardInfo info)
	{
		if (info == null) {
			return false;
		}

		// For a race 4 card the check is whether it carries awake skills, not whether it has
		// slots; any other card needs exceedAwakeSkillSlotNum above zero.
		if (IsExAwakeCard(info))
		{
			return info.awakeSkills != null && info.awakeSkills.Length > 0;
		}

		return info.exceedAwakeSkillSlotNum > 0;
	}

	protected bool HasExAwakeEmptySlot(EditCardInfo info)
	{
		if ( ! HasCardExAwakeSkillSlots(info) ) {
			return false;
		}

		// A null exceedAwakeSkills counts as zero filled slots: 3 slots with 2 skills gives true,
		// and 3 with 3 gives false.
		int len = info.exceedAwakeSkills != null ? info.exceedAwakeSkills.Length : 0;
		return len < info.exceedAwakeSkillSlotNum;
	}

	protected bool IsExAwakeCard(EditCardInfo info)
	{
		if ( info == null ) {
			return false;
		}

		return info.race == 4;
	}

	public bool CanMixTargetExAwakeCard( CardCellBase _targetCell, EditCardInfo _material, List<SkillData> candidateSkills, bool considerExAwake = true )
	{
        AwakeSkillUtils.CTurnShortError chargeTurnError;
		ExAwakeMixError error = CheckExAwakeMixError(_targetCell, _material, out chargeTurnError, candidateSkills, considerExAwake);
		// SlotIsFull and None both reach the default branch and count as mixable.
		switch (error) {
		case ExAwakeMixError.TargetIsExAwake :
		case ExAwakeMixError.TargetHasNoSlot :
		case ExAwakeMixError.ExistsSameUnique :
		case ExAwakeMixError.ExistsSameUniqueGroup :
		case ExAwakeMixError.UnMatchSkillType :
		case ExAwakeMixError.UnMatchChargeTurnType:
		case ExAwakeMixError.IsExAwakeSupporter:
			return false;
		case ExAwakeMixError.TargetIsEmpty :
		case ExAwakeMixError.MaterialIsNotExAwake :
			return true;
		default : 
			return true;
		}
	}

	// 追加できない理由
	public ExAwakeMixError CheckExAwakeMixError(CardCellBase _targetCell, EditCardInfo _material, out AwakeSkillUtils.CTurnShortError _chargeTurnError, List<SkillData> candidateSkills, bool considerExAwake = true)
	{
        _chargeTurnError = AwakeSkillUtils.CTurnShortError.None;
		// The supporter check comes before the empty-target check, so a supporter material is
		// rejected even with no target.
		if (_material.HasExAwakeSupporter()) {
			return ExAwakeMixError.IsExAwakeSupporter;
		}

		if ( _targetCell.IsEmpty ) {
			return ExAwakeMixError.TargetIsEmpty;
		}

		// 合成対象がExアウェイクかどうか
		if ( ! IsExAwakeCard(_material) ) {
			return ExAwakeMixError.MaterialIsNotExAwake;
		}

		// ○ 合成元カード ExAwakeかどうか
		if ( IsExAwakeCard(_targetCell.CurrentInfo) ) {
			return ExAwakeMixError.TargetIsExAwake;
		}

		// ○ 合成先カード ExAwake可能かどうか
		if ( ! HasCardExAwakeSkillSlots(_targetCell.CurrentInfo) ) {
			return ExAwakeMixError.TargetHasNoSlot;
		}

		// ○ 合成先カードのSpskillType と合成元のExアウェイクのアタックタイプ or ターゲットタイプ のどちらかが一致するか
		bool isMatchSpSkillTypeAndExAwakeTarget = IsMatchCardSpSkillAndExAwakeTargetSkillType(_material, _targetCell);
		if ( ! isMatchSpSkillTypeAndExAwakeTarget) {
			return ExAwakeMixError.UnMatchSkillType;
		}

		// ○ 合成先カードのSpskillType と合成元のExアウェイクのターンの短縮対象が一致するか
		if ( isMatchSpSkillTypeAndExAwakeTarget && _material.Original.IsContainAwake(SkillData.AwakeType.ChargeTurnShorten) ) {
			if ( ! CanMixChargeTurnShortenExAwake(_targetCell.CurrentInfo, _material, out _chargeTurnError) ) {
				return ExAwakeMixError.UnMatchChargeTurnType;
			}
		}

		// ○ 合成先ユニークとアウェイクの同一ユニークグループスキルをもってるか
		// ○ 同じユニークアウェイクを持っているかどうか
		ExAwakeMixError exAwakeError = ExAwakeMixError.TargetIsEmpty;
		if ( ! CanMixExceedAwakeSkill(_targetCell, _material, candidateSkills, ref exAwakeError, considerExAwake) ) {
			return exAwakeError;
		}

		// ○ 合成先スロットの数はあるか
		if ( IsLeakExAwakeCard(_material, _targetCell, candidateSkills) ) {
			return ExAwakeMixError.SlotIsFull;
		}

		return ExAwakeMixError.None;
	}

	private bool CanMixExceedAwakeSkill( CardCellBase baseCardCell, EditCardInfo tryMixInfo, List<SkillData> candidateSkills, ref ExAwakeMixError error, bool considerExAwake )
	{
		EditCardInfo baseCardCellInfo = baseCardCell.CurrentInfo;
		if ( baseCardCellInfo == null || ! HasCardExAwakeSkillSlots(baseCardCellInfo) ) {
			return false;
		}

		// Only the material's first awake skill is compared against the target's skills.
		if ( tryMixInfo.awakeSkills == null || tryMixInfo.awakeSkills.Length <= 0) {
			return false;
		}

		// 必ずExアウェイクのみ
		if ( ! IsExAwakeCard(tryMixInfo) ) {
			return false;
		}

		List<SkillData> haveAwakeSkillList = new List<SkillData>();
		List<SkillData> haveExAwakeSkillList = new List<SkillData>();
		if ( baseCardCellInfo.awakeSkills != null ) {
			haveAwakeSkillList.AddRange( baseCardCellInfo.awakeSkills );
		}
		if ( baseCardCellInfo.advancedAwakeSkills != null ) {
			haveAwakeSkillList.AddRange( baseCardCellInfo.advancedAwakeSkills );
		}
		if ( baseCardCellInfo.exceedAwakeSkills != null ) {
			// With considerExAwake false, the target's existing exceed skills are ignored, but
			// candidateSkills are always added; candidateSkills must be non-null because AddRange
			// is called on it.
			if ( considerExAwake ) {
				haveExAwakeSkillList.AddRange( baseCardCellInfo.exceedAwakeSkills );
			}
		}

		haveExAwakeSkillList.AddRange( candidateSkills );

		// 合成元情報
		SkillData tryMixInfoSkillData = tryMixInfo.awakeSkills[0];
		return CanMixUniqueExceedAwakeSkill(haveAwakeSkillList, haveExAwakeSkillList, tryMixInfoSkillData, ref error);
	}

	private bool CanMixUniqueExceedAwakeSkill( List<SkillData> havingAwakeSkillList, List<SkillData> havingExAwakeSkillList, SkillData tryMixAwakeSkill, ref ExAwakeMixError error )
	{
		if ( tryMixAwakeSkill == null ) {
			error = ExAwakeMixError.TargetIsEmpty;
			return false;
		}

		// Normal and advanced awake skills are checked only for a shared unique group, never for
		// the same unique skill.
		if ( havingAwakeSkillList != null ) {
			int awakeCount = havingAwakeSkillList.Count;
			for ( int i = 0; i < awakeCount; ++i ) {
				SkillData havingSkill = havingAwakeSkillList[i];
				if ( havingSkill == null ) {
					continue;
				}

				if ( IsSameUniqueGroupSkill(havingSkill, tryMixAwakeSkill) ) {
					error = ExAwakeMixError.ExistsSameUniqueGroup;
					return false;
				}
			}
		}

		if ( havingExAwakeSkillList != null ) {
			int exAwakeCount = havingExAwakeSkillList.Count;
			for ( int i = 0; i < exAwakeCount; ++i ) {
				SkillData havingSkill = havingExAwakeSkillList[i];
				if ( havingSkill == null ) {
					continue;
				}

				// どちらかがユニークな場合のみユニーク判定
				if ( havingSkill.IsUniqueSkill || tryMixAwakeSkill.IsUniqueSkill ) {
					if ( IsSameUniqueSkill(havingSkill, tryMixAwakeSkill) ) {
						error = ExAwakeMixError.ExistsSameUnique;
						return false;
					}
				}
	
				if ( IsSameUniqueGroupSkill(havingSkill, tryMixAwakeSkill) ) {
					error = ExAwakeMixError.ExistsSameUniqueGroup;
					return false;
				}
			}
		}
	
		return true;
	}

	public bool IsMatchCardSpSkillAndExAwakeTargetSkillType( EditCardInfo info, CardCellBase targetCell )
	{
		if ( targetCell.IsEmpty || info == null || ! HasCardExAwakeSkillSlots(info) ) {
			return false;
		}
		if ( ! IsExAwakeCard(info) ) {
			return false;
		}

		// 素材側のアウェイク
		SkillData[] awakeSkills = info.awakeSkills;
		if ( awakeSkills == null ) {
			return false;
		}

		UserCardData originaliInfo = targetCell.CurrentInfo.Original;
		if ( originaliInfo == null ) {
			return false;
		}
		// SPスキル
		bool isFindMatch = false;

		// isFindMatch is never reset, and each break leaves only the inner loop, so one matching
		// awake skill makes the result true regardless of the others.
		for ( int i = 0; i < awakeSkills.Length ; ++ i ) 
		{
			SkillData skill = awakeSkills[i];

			// アウェイク対象のスキル取得
			List<SkillData> targetSkillList = new List<SkillData>();
			switch ( (SkillData.AwakeType)skill.type ) 
			{
			case SkillData.AwakeType.ASParamUp:
				// ASParamUp skills are matched against the target's answer and advanced answer
				// skills; the listed SS and SP types are matched against its SP skills.
				SkillData[] answaerSkillList = originaliInfo.GetAnswerSkillList();
				if ( answaerSkillList != null ) {
					foreach ( var item in answaerSkillList )
						targetSkillList.Add( item );
				}

				SkillData[] advansedAnswerSkillList = originaliInfo.GetAdvancedAnswerSkillList();
				if ( advansedAnswerSkillList != null ) {
					foreach ( var item in advansedAnswerSkillList )
						targetSkillList.Add( item );
				}

				// 対象のアタックタイプと一致するもの
				for ( int j = 0 ; j < targetSkillList.Count; ++ j ) {
					SkillData skillData = targetSkillList[j];

					if ( skill.ContainsSkillType( skillData.type ) )
					{
						isFindMatch = true;
						break;
					}
				}
				break;
			case SkillData.AwakeType.SSParamUp:
			case SkillData.AwakeType.SSTurnShorten:
			case SkillData.AwakeType.SPSupportParamUp:
			case SkillData.AwakeType.ChargeTurnShorten:
			case SkillData.AwakeType.SPSupportParamUp2:
				targetSkillList = originaliInfo.GetSpSkillList();
				
				// 対象のターゲットタイプと一致するもの
				for ( int j = 0 ; j < targetSkillList.Count; ++ j ) {
					SkillData skillData = targetSkillList[j];
					
					if ( skill.ContainsSkillType( skillData.type ) )
					{
						isFindMatch = true;
						break;
					}
				}
				break;
			default :
				// Any awake type not listed counts as a match, so a material with such a skill
				// always passes this check.
				isFindMatch = true;
				break;
			}
		}
		
		return isFindMatch;
	}

	private bool CanMixChargeTurnShortenExAwake( EditCardInfo targetInfo, EditCardInfo materialInfo, out AwakeSkillUtils.CTurnShortError error )
	{
		// error starts as Other; after a failed search it holds whatever the last
		// IsEffectiveChargeShortenAwake call wrote, or Other if the target has no SP skills.
		error = AwakeSkillUtils.CTurnShortError.Other;
		if ( targetInfo == null || materialInfo == null ) {
			return false;
		}

		// 合成対象と素材がどちらもExアウェイクカードであること
		if ( ! IsExAwakeCard(materialInfo) ) {
			return false;
		}

		SkillData[] awakeSkills = materialInfo.awakeSkills;
		if ( awakeSkills == null ) {
			return false;
		}

		// SPスキル
		List<SkillData> targetSkillList = targetInfo.Original.GetSpSkillList();
		for ( int i = 0; i < targetSkillList.Count; ++ i ) {
			SkillData targetSkill = targetSkillList[i];
			for ( int j = 0; j < awakeSkills.Length; ++ j ) {
				SkillData awakeSkill = awakeSkills[j];
				// 合成対象のターンの短縮対象が、イコールのスキルを持ってるか
				if ( AwakeSkillUtils.IsEffectiveChargeShortenAwake(targetSkill, awakeSkill, true, out error) ) {
					error = AwakeSkillUtils.CTurnShortError.None;
					return true;
				}
			}
		}

		return false;
	}

	// ユニークアウェイクで同じターゲットかつ、対象が同じアタック時(アタック時系):OK サポート時(サポート系):OK
	private bool IsSameUniqueSkill( SkillData _baseSkill, SkillData targetSkill )
	{
		// Skills of different types are never the same unique skill.
		if ( _baseSkill.type != targetSkill.type ) {
			return false;
		}

		// スキルタイプごとに確認
		bool isDuplicateOk = SkillData.ContainsExAwakeSkillAllowDuplicateTypeList((SkillData.AwakeType)targetSkill.type);

		// 重複OKの場合、対象のターゲットが一致しているかを確認する
		if ( ! isDuplicateOk ) {
			// If the type does not allow duplicates, equal types already count as the same unique
			// skill.
			return true;	// 判定完了
		}

		// ターゲットが一つでも一致していたら同じユニークと判定する
		bool isSameUniqueTarget = false;
		for ( int i = 0; i < _baseSkill.targetSkillTypes.Length; ++ i ) {
			int targetTypeBase = _baseSkill.targetSkillTypes[i];
			// A value of -1 is skipped on both sides. Example: base targets [2, -1] and material
			// targets [-1, 2] share 2, so the result is true.
			if ( targetTypeBase == -1 ) {
				continue;
			}
			for ( int j = 0; j < targetSkill.targetSkillTypes.Length; ++ j ) {
				int targetTypeMaterial = targetSkill.targetSkillTypes[j];
				if ( targetTypeMaterial == -1 ) {
					continue;
				}

				if ( targetTypeBase == targetTypeMaterial ) {
					isSameUniqueTarget = true;
					break;
				}
			}
			if ( isSameUniqueTarget ) {
				break;	// 判定完了
			}
		}

		return isSameUniqueTarget;
	}

	// 同じユニークグループかどうか
	private bool IsSameUniqueGroupSkill( SkillData _baseSkill, SkillData targetSkill )
	{
		// ユニークグループかどうか
		bool isMaterialUniqueGroup = SkillData.ContainsExAwakeSkillUniqueGroup((SkillData.AwakeType)targetSkill.type);
		bool isBaseUniqueGroup = SkillData.ContainsExAwakeSkillUniqueGroup((SkillData.AwakeType)_baseSkill.type);

		// 合成対象と素材、どちらかがユニークグループじゃないなら、同一ユニークグループではない
		if ( ! isMaterialUniqueGroup || ! isBaseUniqueGroup ) {
			return false;
		}

		return true;
	}
	
	private bool IsLeakExAwakeCard(EditCardInfo info, CardCellBase targetCell, List<SkillData> candidateSkills)
	{
		if ( targetCell.IsEmpty || ! HasCardExAwakeSkillSlots(targetCell.CurrentInfo) ) {
			return false;
		}

		// スロットは空いているかどうか
		bool isFullSlot = IsFullExAwakeSlot(targetCell, candidateSkills);
		// Reports a shortage only when the slots are full and the material is a race 4 card.
		return isFullSlot && IsExAwakeCard(info);
	}

	private bool IsFullExAwakeSlot(CardCellBase targetCell, List<SkillData> candidateSkills)
	{
		// An empty target, or one with no slots, counts as full.
		if ( targetCell.IsEmpty || ! HasCardExAwakeSkillSlots(targetCell.CurrentInfo) ) {
			return true;
		}

		EditCardInfo info = targetCell.CurrentInfo;
		int maxSlotCount = info.exceedAwakeSkillSlotNum;
		int haveCount = info.exceedAwakeSkills != null ? info.exceedAwakeSkills.Length : 0;
		int materialCount = candidateSkills.Count;
		
		// Pending candidates count as filled slots: 3 slots, 1 existing skill and 2 candidates
		// gives 3 >= 3, which is full.
		return haveCount + materialCount >= maxSlotCount;
	}

	// 通常ダイアログ
	protected void ShowDialog(string title, string body)
	{
		// The prefab is instantiated before SetDialogInfo fetches DialogManager.GetInstance().
		Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		SetDialogInfo (title, body);
	}

	// 大ダイアログ
	protected void ShowDialogLarge(string title, string body)
	{
		Instantiate( Resources.Load( "Prefabs/System/DialogL" ) );
		SetDialogInfo (title, body);
	}

	protected void SetDialogInfo(string title, string body)
	{
		DialogManager dialogManager = DialogManager.GetInstance();
		// Without a manager, the method returns before blocking touch, so the screen is never
		// dimmed.
		if ( dialogManager == null ) {
			return;
		}

		BlockTouch(true);

		dialogManager.SetDialogInfo( DialogManager.TYPE_OK, title, body );
		dialogManager.SetAutoDestroy(true);
		// The close callback lifts the block that was set just before the dialog was shown.
		dialogManager.SetOnCloseCompleteDelegate( ( int obj ) => {
			BlockTouch( false );
		} );
	}

	protected CardCellBase[] GetPreciousCells(List<CardCellBase> cells)
	{
		List<CardCellBase> pCells = new List<CardCellBase>();
		foreach (CardCellBase cell in cells) {
			// Empty cells and cells with null info are skipped; the precious cells keep their
			// original order.
			if ( cell.IsEmpty ) {
				continue;
			}

			if ( cell.CurrentInfo == null ) {
				continue;
			}

			if ( cell.CurrentInfo.IsPrecious ) {
				pCells.Add(cell);
			}
		}
		return pCells.ToArray();
	}
}
