/*
 * Kill-enemy awake skill that, when fired, plays its effect animation and then places chain
 * protection on the field for param2 turns. The number of completed kill sets does not scale the
 * result. One firing gives the same protection whether the count met the threshold once or several
 * times, and only the remainder is kept.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AwakeSkill_KillEnemyChainProtection : AwakeSkill_KillEnemy {
    public AwakeSkill_KillEnemyChainProtection(Card card, SkillData.AwakeCategory category, int index)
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
            battleSkillMan.MakeBundleResourceList("EF_MarelessReverie_ChainProtection_gcgu4y5z", false);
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

        int unit = Mathf.Max(skillData.param, MIN_UNIT_COUNT);
        int chainProtectingTurnParam = skillData.param2;

        // Example: 5 kills with param 2 leave 1 kill. The two completed sets are used up but grant
        // a single protection.
        m_killCount %= unit;

        FieldBuffManager fbMan = EL_Singleton<FieldBuffManager>.GetInstance();
        // With a param2 of 0 or less nothing is placed on the field, although the kill count has
        // already been reduced above.
        if (fbMan != null && chainProtectingTurnParam > 0)
        {
            GameObject chainProtectStartEffectObj = fbMan.PlaySpSkillEffect("EF_ChainProtection_Start_fjeatumii6");
            if (chainProtectStartEffectObj != null)
            {
                chainProtectStartEffectObj.transform.position = EL_Singleton<QuizManager>.I.GetChainEffectEmitPosition();

                // This wait happens only when the start effect object was actually created.
                yield return new WaitForSeconds(MAKE_PROTECT_EFFECT_TIME);
            }

            bool skipFirstTurn = EL_Singleton<QuizManager>.GetInstance().isAnswered;
            fbMan.SetChainProtectionOnField(chainProtectingTurnParam, skipFirstTurn);

            yield return new WaitForSeconds(PROTECT_EFFECT_TIME);
        }

        m_isProcess = false;
        Utils.SafeDestroy(ref butterflyEffect);
    }

    private const float MAKE_PROTECT_EFFECT_TIME = 1.8f;
    private const float PROTECT_EFFECT_TIME = 0.5f;
}
