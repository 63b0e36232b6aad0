/*
 * Runs a chain-slash special action that first computes every hit and then plays the hits back
 * over time. StartAction hands the battle UI's chain icon to BattleSkillManager and releases it
 * when the bundle animation ends. OnSPAction picks the attack attribute and the timing, then
 * starts PlayChainSlash, which waits for each target's pending damage to settle. It then calls the
 * enemy damage methods once per hit and stores each result in a ChainSlashWork, and rolls back
 * damage lists, contract damage and barrier values. Finally it fires PlaySlash for each hit and
 * sets m_isSPActionEnd once every slash has reported back.
 */
using System.Collections;
using UnityEngine;

public class SupporterBattleSPActionChainSlash : SupporterSPActionBase
{
    /// <summary>
    /// One precomputed hit: the chosen target, the damage object (null when the target was dead),
    /// the combo increment, effect clones, and the barrier points the hit consumed in the
    /// simulation.
    /// </summary>
    protected class ChainSlashWork
    {
        public Enemy target;
        public Enemy.Damage damage;
        public int chain;
        public GameObject attackEffect;
        public GameObject moveEffect;
        public int absoluteLayerBlockDamageNum;
    }

    protected override void StartAction()
    {
        var battleUI = EL_Singleton<GameManager>.GetInstance().GetBattleUI();
        var chainIcon = battleUI.continuityCollectNum;

        // 連鎖数が０の場合チェインアイコン自体を隠す
        if (EL_Singleton<QuestManager>.I.comboNum <= 0)
        {
            battleUI.SetupChainIconWithoutAnim();
        }

        var skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
        var orthoCamera = BundleCtrl.escapeOrtho;
        // The chain icon and the bundle's orthographic camera go to BattleSkillManager and are
        // hidden; AddChain shows the icon again while hits land.
        skillManager.SetChainObject(chainIcon, orthoCamera);
        skillManager.HideChainIcon();

        // エフェクトの終了タイミングで連鎖アイコンを戻す
        BundleCtrl.SetAnimatorEndCallback(() => EL_Singleton<BattleSkillManager>.I.ReleaseChainObject());
    }

    protected override void OnSPAction(string[] commands)
    {
        var skillData = Param.skillData;

        // 攻撃する属性( -1 は属性なし)
        int attr_id = -1;
        // The first positive attribute in the order fire, water, thunder, dark, light decides,
        // giving ids 0 to 4; for example water 0 and thunder 5 gives 2.
        if (0 < skillData.fire)
        {
            attr_id = 0;
        }
        else if (0 < skillData.water)
        {
            attr_id = 1;
        }
        else if (0 < skillData.thunder)
        {
            attr_id = 2;
        }
        else if (0 < skillData.dark)
        {
            attr_id = 3;
        }
        else if (0 < skillData.light)
        {
            attr_id = 4;
        }
        float time = 0;
        // commands[0] is not read here: index 1 is the total time over which slashes start and
        // index 2 is each slash's move time; a missing or unparsable entry leaves 0.
        int commandCount = 1;
        if (commandCount < commands.Length)
        {
            float.TryParse(commands[commandCount], out time);
        }

        float moveTime = 0;
        commandCount++;
        if (commandCount < commands.Length)
        {
            float.TryParse(commands[commandCount], out moveTime);
        }

        // With no explicit time, the rest of the current animation minus moveTime is used. For
        // example, length 3, current 1 and moveTime 0.5 give 1.5, so the last slash's move ends
        // near the animation's end.
        if (time <= 0)
        {
            time = BundleCtrl.GetAnimationLength() - BundleCtrl.GetCurrentAnimationTime() - moveTime;
        }

        StartCoroutine(PlayChainSlash(skillData.param, attr_id, skillData.param2, skillData.param3, time, moveTime, () =>
        {
            m_isSPActionEnd = true;
        }));
    }

    IEnumerator PlayChainSlash(int damage, int attr, int attackNum, int chainNum, float time, float moveTime, System.Action onComplete)
    {
        var handCard = EL_Singleton<DeckManager>.I.GetAliveCard();
        var targetEnemyList = Param.targetEnemyList;
        var targetListLen = targetEnemyList.Length;
        var oldContractDamages = new int[targetListLen];

        // The chain count is spread over the hits with the fraction carried. For chainNum 5 and
        // attackNum 2, the per-hit value is 2.5: the first hit adds 2 (carry 0.5), the second adds
        // 2 + 1 = 3 (carry 0), for a total of 5.
        var chainPerAttackNum = chainNum / (float)attackNum;
        var chainFraction = 0f;

        for (var i = 0; i < targetListLen; i++)
        {
            var e = targetEnemyList[i];
            // ダメージリストが空になるまで待つ
            while (e.IsExistDamageListCount)
            {
                yield return null;
            }
            // Contract damage is saved only after pending damage has drained, so the restore loop
            // below returns exactly to this baseline.
            oldContractDamages[i] = e.contractDamage;
        }

        var workList = new System.Collections.Generic.List<ChainSlashWork>();
        var absoluteLayerBlockValueMap = new System.Collections.Generic.Dictionary<Enemy, int>();

        // When GetFinalTarget yields null, the previous target is reused, starting with the first
        // listed enemy.
        var prevSalchTarget = targetEnemyList[0];
        for (var i = 0; i < attackNum; ++i)
        {
            // 攻撃の対象を探す
            var salchTarget = handCard.GetFinalTarget(-1, null, targetEnemyList) ?? prevSalchTarget;
            prevSalchTarget = salchTarget;
            // The barrier is recorded only on the first encounter, that is before any simulated
            // hit on that enemy, so it is the value to restore.
            if (salchTarget.AbsoluteLayerBlockValue > 0 && !absoluteLayerBlockValueMap.ContainsKey(salchTarget))
            {
                absoluteLayerBlockValueMap.Add(salchTarget, salchTarget.AbsoluteLayerBlockValue);
            }
            salchTarget.IsHittingSkill = true;

            // ダメージを登録する
            Enemy.Damage damageObj = null;

            // The barrier is read before the damage call so the difference afterwards is this
            // hit's consumption.
            var beforeAbsoluteLayerBlockValueNum = salchTarget.AbsoluteLayerBlockValue;

            // 死んでる敵には入らない
            if (!salchTarget.IsDeathContruct())
            {
                if (attr == -1)
                {
                    // 攻撃属性が無い場合だけ「SS無し属性」の防御を適用する
                    damageObj = salchTarget.AddSSNonAttrAttackDamage(null, damage, attr, Card.AttackType.Single, true);
                }
                else
                {
                    // These calls only serve to build the damage object and measure barrier loss;
                    // their side effects on lists, contract damage and barrier are undone below,
                    // and Attack applies the stored object later.
                    damageObj = salchTarget.AddDamageWithContractDamage(null, damage, attr, Card.AttackType.Single, true, -1, false, 0, 0, false, false);
                }
            }

            // 連鎖数の計算
            chainFraction += chainPerAttackNum % 1;
            // The integer part plus any whole unit carried in the fraction; the modulo keeps the
            // carry below 1.
            var addChainNum = (int)chainPerAttackNum + (int)chainFraction;
            chainFraction %= 1;

            var work = new ChainSlashWork();
            work.target = salchTarget;
            work.damage = damageObj;
            work.chain = addChainNum;
            work.attackEffect = CreateAttackEffect();
            work.moveEffect = CreateMoveEffect();
            // For example, a barrier going from 3 to 1 stores 2, which Attack subtracts when the
            // hit is played.
            work.absoluteLayerBlockDamageNum = beforeAbsoluteLayerBlockValueNum - salchTarget.AbsoluteLayerBlockValue;

            workList.Add(work);
        }

        // Rolls every target back to its pre-simulation state so nothing takes effect until the
        // slashes play.
        for (var i = 0; i < targetListLen; i++)
        {
            var e = targetEnemyList[i];
            e.ClearDamageList();
            e.contractDamage = oldContractDamages[i];

            if (absoluteLayerBlockValueMap.ContainsKey(e))
            {
                var temp = absoluteLayerBlockValueMap[e];
                // Both the previous and current barrier are set to the pre-skill value recorded on
                // first encounter.
                e.PreAbsoluteLayerBlockValue = e.AbsoluteLayerBlockValue = temp;
            }
        }

        // Slashes start evenly across time: attackNum 4 and time 1.5 give 0.5 seconds apart. With
        // one attack no wait is built, and none is needed because no yield follows the last slash.
        var waitForSeconds = (attackNum <= 1) ? null : new WaitForSeconds(time / (attackNum - 1));

        // 順番にスラッシュする
        var finish = 0;
        for (var i = 0; i < attackNum; ++i)
        {
            // Each slash's callback increments finish; the loop below waits until all attackNum
            // callbacks have run.
            this.PlaySlash(workList[i], moveTime, i, attackNum, () => finish++);
            if (i + 1 < attackNum)
            {
                yield return waitForSeconds;
            }
        }

        // 全ての攻撃モーションが終わるまで待機
        while (finish < attackNum)
        {
            yield return null;
        }

        EL_Singleton<EnemyManager>.I.ClearFlagHittingSkill();

        onComplete();
    }

    // 各エフェクトの生成
    protected virtual GameObject CreateAttackEffect() { return null; }
    /// <summary>
    /// The base effects are null, and Attack skips a null attack effect; subclasses return clones.
    /// </summary>
    protected virtual GameObject CreateMoveEffect() { return null; }

    /// <summary>
    /// Default playback waits moveTime and then applies the precomputed hit.
    /// </summary>
    protected virtual void PlaySlash(ChainSlashWork work, float moveTime, int slashNo, int slashCount, System.Action onComplete)
    {
        StartCoroutine(Utils.WaitForSecondsCallback(moveTime, () => Attack(work, onComplete)));
    }

    /// <summary>
    /// Replays a stored hit: it removes the simulated barrier loss, applies the stored damage, adds
    /// the combo, and shows the hit effect at the target.
    /// </summary>
    protected void Attack(ChainSlashWork work, System.Action onComplete)
    {
        if (work.damage != null)
        {
            // 攻撃前に消費するバリア耐久値を反映する
            work.target.AbsoluteLayerBlockValue -= work.absoluteLayerBlockDamageNum;
            // 攻撃
            work.target.AddExternalConstDamage(work.damage, true);
        }

        // chain
        AddChain(work.chain);

        // エフェクト
        if (work.attackEffect != null)
        {
            work.attackEffect.SetActive(true);
            work.attackEffect.transform.position = work.target.transform.position;
        }

        if (null != onComplete)
        {
            onComplete();
        }
    }

    // 連鎖
    protected void AddChain(int addChainNum)
    {
        // コンボ数が０でない場合
        if (0 < EL_Singleton<QuestManager>.I.comboNum)
        {
            // The icon is shown only when the combo was already above zero before this addition.
            EL_Singleton<BattleSkillManager>.I.ShowChainIcon();
        }

        // The chain count computed for this hit; it may be 0 when the per-hit share is below 1.
        EL_Singleton<QuestManager>.I.AddComboNum(addChainNum, true);
    }
}
