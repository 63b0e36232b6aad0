/*
 * Kill-enemy awake skill that, when fired, plays its effect animation and then asks the quiz
 * manager to add chains. Each full set of param kills adds one chain entry of size param2, and
 * leftover kills stay counted for the next firing.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AwakeSkill_KillEnemyChainBoost : AwakeSkill_KillEnemy {
    public AwakeSkill_KillEnemyChainBoost(Card card, SkillData.AwakeCategory category, int index)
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
            battleSkillMan.MakeBundleResourceList("EF_MarelessReverie_ChainPlus_vw0ulrm8", false);
            butterflyEffect = battleSkillMan.SearchAndInstantiate("root");

            if (butterflyEffect != null)
            {
                butterflyEffect.transform.parent = deckMan.gameObject.transform;

                AnimationBundleController abc = butterflyEffect.AddComponent<AnimationBundleController>();

                // The coroutine waits until the animation's completion callback sets isEnd before
                // it applies the effect.
                bool isEnd = false;
                abc.Play(() => { isEnd = true; });

                while (!isEnd)
                    yield return null;

            }
        }

        // Clamping to at least 1 keeps the division and modulo from dividing by zero when param is
        // 0 or less.
        int unit = Mathf.Max(skillData.param, MIN_UNIT_COUNT);
        // Example: 7 kills with param 3 give 2 chain additions, and the modulo below leaves 1 kill
        // counted.
        int addChainCount = m_killCount / unit;
        int addChainParam = skillData.param2;

        List<int> addChainList = new List<int>();
        for (int i = 0; i < addChainCount; ++i)
        {
            addChainList.Add(addChainParam);
        }

        m_killCount %= unit;

        QuizManager quizMan = EL_Singleton<QuizManager>.GetInstance();

        quizMan.RequestEffectAddChains(addChainList.ToArray(), m_ownerCard);

        // The wait grows with the number of chains. Two additions wait 1.2 + 2 × 0.5 = 2.2
        // seconds.
        yield return new WaitForSeconds(CHAIN_EFFECT_OTHER_TIME + addChainCount * CHAIN_EFFECT_INTERVAL);

        m_isProcess = false;

        Utils.SafeDestroy(ref butterflyEffect);
    }

    private const float CHAIN_EFFECT_INTERVAL = 0.5f;
    private const float CHAIN_EFFECT_OTHER_TIME = 1.2f;
}
