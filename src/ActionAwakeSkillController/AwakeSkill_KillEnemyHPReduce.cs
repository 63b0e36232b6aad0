/*
 * Kill-enemy awake skill that, when fired, plays its effect animation and then reduces HP by
 * param2 once for each full set of param kills. The skill's target chooses between reducing the
 * owner card's HP and the party's HP. Each reduction is followed by a half-second wait, so
 * successive hits play out one at a time.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AwakeSkill_KillEnemyHPReduce : AwakeSkill_KillEnemy {
    public AwakeSkill_KillEnemyHPReduce(Card card, SkillData.AwakeCategory category, int index)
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
            battleSkillMan.MakeBundleResourceList("EF_MarelessReverie_HpReduce_k257t0rw", false);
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

        // Clamped to at least 1 so that a param of 0 or less never divides by zero.
        int unit = Mathf.Max(skillData.param, MIN_UNIT_COUNT);
        // Example: 6 kills with param 2 give 3 reductions and leave 0 kills counted.
        int damegeCount = m_killCount / unit;
        int damegeParam = skillData.param2;

        m_killCount %= unit;

        // m_isProcess stays true through every pass, so the executor waits for all reductions and
        // their pauses before starting the next skill.
        for (int i = 0; i < damegeCount; ++i)
        {
            // 効果対象が自分
            if (SkillData.IsTargetOwn(skillData.target))
            {
                DeckManager deckManInstance = EL_Singleton<DeckManager>.GetInstance();
                deckManInstance.HpReduceByCard(m_ownerCard, skillData.paramType, damegeParam, true);
            }
            // 効果対象が自分以外
            else
            {
                DeckManager deckManInstance = EL_Singleton<DeckManager>.GetInstance();
                deckManInstance.PartyHpReduce(skillData.paramType, damegeParam, true);
            }

            // Three reductions therefore take 1.5 seconds after the animation ends.
            yield return new WaitForSeconds(DAMAGE_EFFECT_TIME);
        }
        
        m_isProcess = false;

        Utils.SafeDestroy(ref butterflyEffect);
    }

    private const float DAMAGE_EFFECT_TIME = 0.5f;
}
