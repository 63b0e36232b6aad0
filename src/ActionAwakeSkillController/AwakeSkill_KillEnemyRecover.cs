/*
 * Kill-enemy awake skill that, when fired, plays its effect animation and then recovers by param2
 * once for each full set of param kills, for the attributes in the skill's attribute bit. The
 * target decides whether only the owner card or the whole party is recovered. Each recovery waits
 * half a second before the next one.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AwakeSkill_KillEnemyRecover : AwakeSkill_KillEnemy {
    public AwakeSkill_KillEnemyRecover(Card card, SkillData.AwakeCategory category, int index)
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

        // If the battle skill manager or deck manager is missing, the animation is skipped but the
        // recovery is still applied.
        if (battleSkillMan != null && deckMan != null)
        {
            battleSkillMan.ClearBundleResourceList();
            battleSkillMan.MakeBundleResourceList("EF_MarelessReverie_Recover_atquu9xd", false);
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

        // The attribute bit is built once and reused for every recovery in the loop.
        int attrBit = skillData.MakeAttributeBit();
        
        int unit = Mathf.Max(skillData.param, MIN_UNIT_COUNT);
        // Example: 4 kills with param 3 give 1 recovery and leave 1 kill toward the next firing.
        int recoverCount = m_killCount / unit;
        int recoverParam = skillData.param2;

        m_killCount %= unit;

        for (int i = 0; i < recoverCount; ++i)
        {
            // 効果対象が自分
            if (SkillData.IsTargetOwn(skillData.target))
            {
                DeckManager deckManInstance = EL_Singleton<DeckManager>.GetInstance();
                deckManInstance.Recover(m_ownerCard, skillData.paramType, recoverParam, attrBit, true);
            }
            // 効果対象が自分以外
            else
            {
                DeckManager deckManInstance = EL_Singleton<DeckManager>.GetInstance();
                deckManInstance.RecoverParty(skillData.paramType, recoverParam, attrBit, true);
            }

            yield return new WaitForSeconds(RECOVER_EFFECT_TIME);
        }
        
        m_isProcess = false;

        // The effect object is destroyed only after all recoveries and waits have run, so it stays
        // in the scene the whole time.
        Utils.SafeDestroy(ref butterflyEffect);
    }

    private const float RECOVER_EFFECT_TIME = 0.5f;
}
