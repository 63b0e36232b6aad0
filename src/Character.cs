/*
 * Abstract Unity component base for battle characters; subclasses must report death, attribute,
 * current and maximum HP, skill data, and whether a dispel bit flag matches their buffs.
 */
using UnityEngine;

//-------------------------------------------------------------------
// バトルに登場するキャラクター(カード・敵・助っ人・覚醒サポーター)の基底
//-------------------------------------------------------------------
public abstract class Character : MonoBehaviour
{
	public abstract bool IsDead();

	public abstract int GetAttr();

	public abstract int GetHP();

	public abstract int GetMaxHP();

	public abstract SkillData GetSpSkillData();

	//!< 解除(ディスペル)できるバフを持っているか.
	public abstract bool checkDispel(int dispelStatusBitFlag);
}
