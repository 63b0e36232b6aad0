/*
 * Kill-enemy awake skill that, when fired, plays its effect animation and then sets up an attack
 * boost through the deck manager. The boost value is param2 times the number of full kill sets. It
 * lasts param3 turns and covers the attributes in the skill's attribute bit. The skill's target
 * chooses between the overload that takes the owner card and the overload that takes no card.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AwakeSkill_KillEnemyDamageEnhance : AwakeSkill_KillEnemy {
    public AwakeSkill_KillEnemyDamageEnhance(Card card, SkillData.AwakeCategory category, int index)
        : base(card, category, index){}

    protected override IEnumerator _Execute()
    {
        SkillData skillData = GetSkillData();
        if (skillData == null)
            yield break;

        m_isProcess = true;

        BattleSkillManager battleSkillMan = EL_Singleton<BattleSkillManager>.GetInstance();
        DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance();

        GameObject butterflyEffect = null;

        if (battleSkillMan != null && deckMan != null)
        {
            battleSkillMan.ClearBundleResourceList();
            battleSkillMan.MakeBundleResourceList("EF_MarelessReverie_AttackBoost_4rxu1fru", false);
            butterflyEffect = battleSkillMan.SearchAndInstantiate("root");

            if (butterflyEffect != null)
            {
                butterflyEffect.transform.parent = deckMan.gameObject.transform;

                AnimationBundleController abc = butterflyEffect.AddComponent<AnimationBundleController>();

                bool isEnd = false;
                abc.Play(() => { isEnd = true; });

                while (!isEnd)
                    yield return null;

            }
        }

        int attrBit = skillData.MakeAttributeBit();

        // Clamped to at least 1 so that a param of 0 or less never divides by zero.
        int unit = Mathf.Max(skillData.param, MIN_UNIT_COUNT);
        int damageEnhanceCount = m_killCount / unit;
        // All full sets are folded into one boost value. For example, 7 kills with param 3 and
        // param2 10 give a single boost of 20.
        int damageEnhanceValueParam = skillData.param2 * damageEnhanceCount;
        int damageEnhanceTurnParam = skillData.param3;

        // Only the kills beyond the full sets remain counted, so 7 % 3 leaves 1.
        m_killCount %= unit;

        bool skipFirstTurn = EL_Singleton<QuizManager>.GetInstance().isAnswered;

        // 効果対象が自分
        if (SkillData.IsTargetOwn(skillData.target))
        {
            DeckManager deckManInstance = EL_Singleton<DeckManager>.GetInstance();
            deckManInstance.SetupKillEnemyAttackBoost(m_ownerCard, damageEnhanceValueParam, skillData.paramType, attrBit, damageEnhanceTurnParam, skipFirstTurn);
        }
        // 効果対象が自分以外
        else
        {
            DeckManager deckManInstance = EL_Singleton<DeckManager>.GetInstance();
            deckManInstance.SetupKillEnemyAttackBoost(damageEnhanceValueParam, skillData.paramType, attrBit, damageEnhanceTurnParam, skipFirstTurn);
        }

        yield return new WaitForSeconds(ENHANCE_EFFECT_TIME);
        
        m_isProcess = false;

        Utils.SafeDestroy(ref butterflyEffect);
    }

    private const float ENHANCE_EFFECT_TIME = 0.5f;
}
