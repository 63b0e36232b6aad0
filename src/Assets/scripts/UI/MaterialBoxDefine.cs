/*
 * Enums for the material box filters and sorts, plus four switch-based converters. Each converter
 * pairs a data value (Category or EvolType) with the position of its button (CategoryButtonIndex
 * or EvolButtonIndex). The two sides have different numbers and a different order, so every
 * conversion must go through these methods rather than a cast. A value that has no case gets a
 * default: All for categories, Roche for evolve types.
 */
using UnityEngine;

public static class MaterialBoxDefine
{
	public enum Category {
		/// <summary>
		/// These values are not contiguous, since they jump to 11, 1000 and 1001, so they can't be
		/// used as array positions.
		/// </summary>
		Invalid							= 0,
		All								= 1,	// 全て
		Exp								= 2,	// 経験値カード
		Evolve							= 3,	// 進化
		Awake							= 4,	// 覚醒
		Mana							= 5,	// 少し硬い合成
		Exawake							= 11,	// EXAWAKE
		Standard						= 1000,
		ExAwakeSupporter				= 1001, // EXAWAKESUPPORT
	}

	public enum EvolType {		// 進化カードのタイプ
		/// <summary>
		/// Owl is 9 here but 6 as a button index, and Events and SameEvolCard also change numbers.
		/// </summary>
		All								= -1,
		Invalid							= 0,
		Roche   						= 1,
		Frau   							= 2,
		Mushroom						= 3,
		Dryad   						= 4,
		Raccoon   						= 5,
		Chameon   						= 6,
		Events							= 7,
		SameEvolCard					= 8,
		Owl   							= 9,
	}

	/// <summary>
	/// The buttons are numbered 0 to 7 with no gaps. Max is the count. Exawake comes before Mana
	/// here, while Category puts Mana first.
	/// </summary>
	public enum CategoryButtonIndex {
		All				= 0,	// 全て
		Exp				= 1,	// 経験値カード
		Evolve			= 2,	// 進化
		Awake			= 3,	// 覚醒
		Exawake			= 4,	// EXAWAKE
		Mana			= 5,	// 少し硬い合成
		Standard		= 6,
		ExAwakeSupporter= 7,	// EXAWAKESUPPORTER

		Max				= 8,
	}

	/// <summary>
	/// The first six entries, Roche to Chameon, also select the rows of
	/// MaterialBoxEvoInfo.evolType, so reordering them changes which ID ranges each type checks.
	/// </summary>
	public enum EvolButtonIndex {
		Roche   						= 0,
		Frau   							= 1,
		Mushroom						= 2,
		Dryad   						= 3,
		Raccoon   						= 4,
		Chameon   						= 5,
		Owl   							= 6,
		Events							= 7,
		SameEvolCard					= 8,

		Max,
	}

	/// <summary>
	/// The button values are tied to Consts, so they always match the attribute index order used
	/// elsewhere.
	/// </summary>
	public enum SortAttrButtonIndex {	// 属性フィルターのボタン (Consts.ATTR_INDEX の並び)
		Fire			= Consts.ATTR_INDEX_F,
		Water			= Consts.ATTR_INDEX_W,
		Tree			= Consts.ATTR_INDEX_T,
	}

	public enum Sort {
		New				= 0,
		Rarity			= 1,
		Count			= 2,
	}

	public static CategoryButtonIndex GetCategoryButtonIndex(Category category)
	{
		// Invalid has no case and falls through to All.
		CategoryButtonIndex ret			= CategoryButtonIndex.All;
		switch (category) {
			case Category.All					: ret = CategoryButtonIndex.All;				break;
			case Category.Exp					: ret = CategoryButtonIndex.Exp;				break;
			case Category.Evolve				: ret = CategoryButtonIndex.Evolve;				break;
			case Category.Awake					: ret = CategoryButtonIndex.Awake;				break;
			case Category.Exawake				: ret = CategoryButtonIndex.Exawake;			break;
			case Category.Mana					: ret = CategoryButtonIndex.Mana;				break;
			case Category.Standard				: ret = CategoryButtonIndex.Standard;			break;
			case Category.ExAwakeSupporter		: ret = CategoryButtonIndex.ExAwakeSupporter;	break;
		}

		return ret;
	}

	/// <summary>
	/// Round trip example: Category.Exawake (11) gives button 4, and button 4 gives
	/// Category.Exawake again.
	/// </summary>
	public static Category GetCategory(CategoryButtonIndex buttonIndex)
	{
		Category ret					= Category.All;
		switch (buttonIndex) {
		case CategoryButtonIndex.All			: ret = Category.All;				break;
		case CategoryButtonIndex.Exp			: ret = Category.Exp;				break;
		case CategoryButtonIndex.Evolve			: ret = Category.Evolve;			break;
		case CategoryButtonIndex.Awake			: ret = Category.Awake;				break;
		case CategoryButtonIndex.Exawake		: ret = Category.Exawake;			break;
		case CategoryButtonIndex.Mana			: ret = Category.Mana;				break;
		case CategoryButtonIndex.Standard		: ret = Category.Standard;			break;
		case CategoryButtonIndex.ExAwakeSupporter: ret = Category.ExAwakeSupporter; break;
		}

		return ret;
	}

	public static EvolButtonIndex GetEvolButtonIndex(EvolType evolType)
	{
		// All and Invalid have no case and fall back to Roche. For example, EvolType.Owl (9) gives
		// button index 6.
		EvolButtonIndex ret				= EvolButtonIndex.Roche;
		switch (evolType) {
			case EvolType.Roche					: ret = EvolButtonIndex.Roche;				break;
			case EvolType.Frau					: ret = EvolButtonIndex.Frau;				break;
			case EvolType.Mushroom				: ret = EvolButtonIndex.Mushroom;			break;
			case EvolType.Dryad					: ret = EvolButtonIndex.Dryad;				break;
			case EvolType.Raccoon				: ret = EvolButtonIndex.Raccoon;			break;
			case EvolType.Chameon				: ret = EvolButtonIndex.Chameon;			break;
			case EvolType.Owl					: ret = EvolButtonIndex.Owl;				break;
			case EvolType.Events				: ret = EvolButtonIndex.Events;				break;
			case EvolType.SameEvolCard			: ret = EvolButtonIndex.SameEvolCard;		break;
		}

		return ret;
	}

	public static EvolType GetEvolType(EvolButtonIndex buttonIndex)
	{
		// Any value outside the nine named buttons, such as Max, falls back to Roche.
		EvolType ret					= EvolType.Roche;
		switch (buttonIndex) {
			case EvolButtonIndex.Roche			: ret = EvolType.Roche;					break;
			case EvolButtonIndex.Frau			: ret = EvolType.Frau;					break;
			case EvolButtonIndex.Mushroom		: ret = EvolType.Mushroom;				break;
			case EvolButtonIndex.Dryad			: ret = EvolType.Dryad;					break;
			case EvolButtonIndex.Raccoon		: ret = EvolType.Raccoon;				break;
			case EvolButtonIndex.Chameon		: ret = EvolType.Chameon;				break;
			case EvolButtonIndex.Owl			: ret = EvolType.Owl;					break;
			case EvolButtonIndex.Events			: ret = EvolType.Events;				break;
			case EvolButtonIndex.SameEvolCard	: ret = EvolType.SameEvolCard;			break;
		}

		return ret;
	}
}
