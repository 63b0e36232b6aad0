/*
 * Holds one material slot of an evolution recipe, with its ID, name, attributes and rarity, plus
 * an optional link to an owned card; each status property reads that card and gives false or 0
 * when none is linked.
 */
using UnityEngine; 

public class MaterialCardInfo
{
	public int HasCount;
	public MaterialCardInfo(int id, string name, int attr, int subAttr, int rarity)
	{
		ID = id;
		Name = name;
		Attr = attr;
		SubAttr = subAttr;
		Rarity = rarity;
	}

	public int ID { get; private set; }
	public string Name { get; private set; }
	public int Attr { get; private set; }
	public int SubAttr { get; private set; }
	public int Rarity { get; private set; }
	public bool IsFavorite { get { return Have && RealCardInfo.favorite > 0; }}
	public bool IsNew { get { return Have && RealCardInfo.isNew == 0; }}
	public bool IsInDeck { get { return Have && RealCardInfo.IsInAnyDeck(); }}
	public bool Have { get { return RealCardInfo != null; }}
	/// <summary>
	/// Only an owned card that is neither favorite nor in a deck counts; HasAllMaterial compares
	/// these with the recipe.
	/// </summary>
	public bool IsConsumable { get { return Have && !IsFavorite && !IsInDeck; }}

	public Texture2D SmallTex { set; get; }

	public int plusStatus { get { return Have ? RealCardInfo.plusStatus : 0; }}
	
	public bool IsPrecious
	{
		get { return Have && RealCardInfo.IsPrecious; }
	}
	
	public int manaPlusLimit
	{
		get { return Have ? RealCardInfo.manaPlusLimit : 0; }
	}
	
	public int ResetType
	{
		get { return Have ? RealCardInfo.resetType : 0; }
	}

	/// <summary>
	/// Reference comparison with the linked card; false when either side is null.
	/// </summary>
	public bool IsSame(EditCardInfo info)
	{
		if (RealCardInfo == null || info == null)
		{
			return false;
		}
		return info == RealCardInfo;
	}
	public EditCardInfo RealCardInfo { set; get; }
}
