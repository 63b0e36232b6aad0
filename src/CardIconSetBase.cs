/*
 * Base for card icon views, giving subclasses an optional swipe guide, a sprite setter that skips
 * unknown names, and the deck awake-skill bonus calculation. GetDeckPlusStatus walks the context's
 * deck awake skills and adds up the HP and attack bonus each matching skill grants this card. For
 * skills that scale with matching deck breeds, it uses GetMatchBreedsCount.
 */
using UnityEngine;
using System;

public class CardIconSetBase : MonoBehaviour {
	private GameObject m_swipeGuide;

	public virtual void Initialize(EditCardInfo info, CardRefreshContext context = null) {
	}

	/// <summary>
	/// The guide is created on first enable, parented under the icon, 20 units lower and at Z
	/// offset -20. Later enables only reactivate it, so its position is set only when it is
	/// created.
	/// </summary>
	public void ShowSwipeGuide(bool enable) {
        if (enable) {
			if(m_swipeGuide == null) {
                m_swipeGuide = GameObject.Instantiate(Resources.Load("Prefabs/EditCard/Common/SwipeGuide")) as GameObject;
				m_swipeGuide.transform.parent = transform;
				m_swipeGuide.transform.position = transform.position + new Vector3(0, -20, -20);
			} else {
				m_swipeGuide.SetActive(true);
			}
		} else {
			if(m_swipeGuide != null) {
				m_swipeGuide.SetActive(false);
			}
		}
	}

	/// <summary>
	/// An atlas index of -1 means the name is missing, and the current sprite is kept.
	/// </summary>
	protected void CommitSprite(exSprite sprite, string texName) {
		int texIndex = sprite.atlas.GetIndexByName(texName);
		if(texIndex == -1) {
			return;
		}
		sprite.SetSprite(sprite.atlas, texIndex, false);
		sprite.Commit();
	}

	/// <summary>
	/// Counts the entries of breedArrays that occur in skill.breeds, counting duplicates. Example:
	/// breedArrays {2, 2, 5} with skill.breeds {2} gives 2.
	/// </summary>
	public int GetMatchBreedsCount(int[] breedArrays, SkillData skill) {
		int breedsLength = breedArrays.Length;
		int count = 0;
		for(int i = 0 ; i < breedsLength ; i++) {
			if(Array.IndexOf(skill.breeds, breedArrays[i]) >= 0) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Both outputs start at zero and sum over all skills, so two skills of the same type add
	/// together. context must be non-null. Skill types not listed add nothing, and the combined
	/// types add to both HP and attack.
	/// </summary>
	protected void GetDeckPlusStatus(EditCardInfo info, CardRefreshContext context, out int hpAddition, out int atkAddition) {
		hpAddition = 0;
		atkAddition = 0;

		foreach(SkillData skillInfo in context.DeckAwakeSkills) {
			SkillData.AwakeType awakeType = (SkillData.AwakeType)skillInfo.type;
			switch(awakeType) {
				case SkillData.AwakeType.PartyAttackUp:
                    atkAddition += AwakeSkillUtils.GetPartyAttackUpValue(skillInfo, info.type, info.attack);
					break;
				case SkillData.AwakeType.PartyHealthUp:
                    hpAddition += AwakeSkillUtils.GetPartyHealthUpValue(skillInfo, info.type , info.nowHp);
					break;
				case SkillData.AwakeType.BreedAttackUp:
                    atkAddition += AwakeSkillUtils.GetBreedAttackUpValue(skillInfo, info.breedNum, info.attack);
					break;
				case SkillData.AwakeType.BreedHealthUp:
                    hpAddition += AwakeSkillUtils.GetBreedHealthUpValue(skillInfo, info.breedNum, info.nowHp);
					break;
				case SkillData.AwakeType.SubAttrAttackUp:
				case SkillData.AwakeType.SubAttrAttackUp2:
                    atkAddition += AwakeSkillUtils.GetAttackUpValue(skillInfo, info.Original, info.attack);
					break;
				case SkillData.AwakeType.SubAttrHealthUp:
				case SkillData.AwakeType.SubAttrHealthUp2:
                    hpAddition += AwakeSkillUtils.GetHealthUpValue(skillInfo, info.Original, info.nowHp);
					break;
                case SkillData.AwakeType.BreedHpAtkUp:
                    hpAddition += AwakeSkillUtils.GetBreedHealthUpValue(skillInfo, info.breedNum, info.nowHp);
                    atkAddition += AwakeSkillUtils.GetBreedAttackUpValue(skillInfo, info.breedNum, info.attack);
                    break;
                case SkillData.AwakeType.SingleBreedPowerUp:
                    atkAddition += AwakeSkillUtils.GetSingleBreedPowerUpValue(skillInfo, info.breedNum, info.attack, GetMatchBreedsCount(context.DeckBreedArrays, skillInfo));
                    hpAddition += AwakeSkillUtils.GetSingleBreedPowerUpValue(skillInfo, info.breedNum, info.nowHp, GetMatchBreedsCount(context.DeckBreedArrays, skillInfo));
					break;
                case SkillData.AwakeType.QuizDifficultyAndPartyAtkDown:
                    atkAddition += AwakeSkillUtils.GetPartyAttackUpValue(skillInfo, info.type, info.attack);
                    break;
                case SkillData.AwakeType.SubAttrHpAtkUp2:
                    atkAddition += AwakeSkillUtils.GetAttackUpValue(skillInfo, info.Original, info.attack);
                    hpAddition += AwakeSkillUtils.GetHealthUpValue(skillInfo, info.Original, info.nowHp);
                    break;
            }
		}
	}
}
