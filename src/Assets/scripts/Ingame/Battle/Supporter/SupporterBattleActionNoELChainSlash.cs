/*
 * Runs a supporter skill that deals repeated damage to every living enemy and then applies an
 * optional follow-up effect. ActionRoutine starts _AttackActionRoutine without waiting for it, so
 * the hits run alongside the bundle animation. It then waits for both the animation callback and
 * m_isFinishAttackProccess before running the heal, enemy-weakening or self-poison coroutine that
 * skillData.param3 selects. Each slash copy the hits create is kept in m_slashEffectList so that
 * OnDestroy can remove it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サポーターアクションスキル：ノーエル鎖切り＋一部追加効果
/// </summary>
public class SupporterBattleActionNoELChainSlash : SupporterActionBase
{
    #region Private Field

    /// <summary>
    /// サポーターデフォルトのアニメーションフレームレート(HowToPlayAssetBundleCtrlの設定相当)
    /// </summary>
    private const float DEFAULT_ANIMATION_FRAME_RATE = 30.0f;

    /// <summary>
    /// 斬撃エフェクトの再生開始フレーム
    /// </summary>
    private const float SLASH_START_FRAME = 136.0f;

    /// <summary>
    /// 斬撃エフェクトの再生終了フレーム
    /// </summary>
    private const float SLASH_END_FRAME = 166.0f;

    /// <summary>
    /// 斬撃エフェクトの最大制限
    /// </summary>
    private const int SLASH_MAX_LIMIT = 30;

    /// <summary>
    /// 時間切れ待機
    /// </summary>
    private const float TIME_SLASH = 1.0f;

    /// <summary>
    /// スラッシュエフェクトの名前
    /// </summary>
    private const string SLASH_EFFECT_NAME = "SPT0070_Rise_slash";

    /// <summary>
    /// 弱体化エフェクトの名前
    /// </summary>
    private const string WEAKEN_EFFECT = "WeakenEffect";


    /// <summary> 攻撃処理が完了したかどうか </summary>
    private bool m_isFinishAttackProccess = false;

    /// <summary> 追加効果タイプ </summary>
    private AdditionalType m_additionalType = AdditionalType.NONE;

    /// <summary> 生成した斬撃エフェクトのリスト </summary>
    private List<GameObject> m_slashEffectList = new List<GameObject>();

    /// <summary>
    /// 追加効果タイプ
    /// </summary>
    private enum AdditionalType
    {
        /// <summary>
        /// Values follow declaration order, so param3 of 0, 1, 2 or 3 selects NONE, HEAL, WEAKENING
        /// or SELF_POISON. The cast does not check the number, and any other value matches no
        /// switch case and skips the follow-up.
        /// </summary>
        NONE,       // 追加効果なし
        HEAL,       // 回復（SkillData.param4に回復量）
        WEAKENING,  // 弱体化（SkillData.param4に攻撃ダウン率, SkillData.param5に効果ターン）
        SELF_POISON,// 自身毒（param4:毒ダメ倍率, param5:効果ターン）
    }


    #endregion


    #region Protected Method

    /// <summary>
    /// Finishes only after three things are done: the animation, the attack coroutine and the
    /// chosen follow-up. onEnd runs after all of them.
    /// </summary>
    protected override IEnumerator ActionRoutine(float delay, System.Action onEnd)
    {
        yield return new WaitForSeconds(delay);

        bool isWait = true;

        // Read before the attack starts, and only used once the attack has finished.
        m_additionalType = (AdditionalType)this.Param.skillData.param3;

        // Not yielded, so the damage hits run in parallel with the animation, starting 4.866667
        // seconds after this call.
        StartCoroutine(_AttackActionRoutine(4.866667f));

        // 演出完了待機
        if (this.BundleCtrl != null)
        {
            // The routine stays here, polling once per frame, until the PlayZeroPosition callback
            // clears the flag.
            isWait = true;
            this.BundleCtrl.PlayZeroPosition(() =>
            {
                isWait = false;
            }, false, true);

            while (isWait)
            {
                yield return 0;
            }
        }

        // 攻撃処理完了待機
        while (m_isFinishAttackProccess == false)
        {
            // The attack coroutine sets this flag only as its last step. Without a BundleCtrl this
            // loop is the only wait, so the follow-up never starts before the last hit and the
            // chain cleanup.
            yield return 0;
        }

        // 追加効果実行
        switch (m_additionalType)
        {
            // Each follow-up is yielded, so its own waits finish before onEnd is called. NONE
            // falls through with no extra delay.
            case AdditionalType.HEAL:
                yield return StartCoroutine(ActionHeal());
                break;

            case AdditionalType.WEAKENING:
                yield return StartCoroutine(ActionWeakening());
                break;

            case AdditionalType.SELF_POISON:
                yield return StartCoroutine(ActionSelfPoison());
                break;
        }

        if (onEnd != null)
        {
            onEnd();
        }
    }


    #endregion


    #region Private Method

    /// <summary>
    /// 攻撃アクション処理
    /// </summary>
    /// <param name="delay">ダメージを与えるタイミングまで待つ時間</param>
    private IEnumerator _AttackActionRoutine(float delay)
    {
        // 必要なsingleton
        QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
        BattleSkillManager battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();
        EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();

        // Reset here so that ActionRoutine's wait loop cannot pass on a value left true by an
        // earlier run of this component.
        m_isFinishAttackProccess = false;

        yield return new WaitForSeconds(delay);

        // チェイン演出
        GameObject obj = EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().continuityCollectNum;

        // When the combo count is still zero, the chain icon is set up without animation. The
        // combo is only added later, on the first hit.
        if (questManager.comboNum <= 0)
        {
            // テクマ欄の表示（必要な場合。常時チェーン発生してて、このレース中の初回のみ）
            EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().SetupChainIconWithoutAnim(); ;
        }
        // Uses the bundle's escapeOrtho when there is a bundle, otherwise 0.48.
        battleSkillManager.SetChainObject(obj, (this.BundleCtrl != null) ? this.BundleCtrl.escapeOrtho : 0.48f);
        battleSkillManager.HideChainIcon();

        // テクマ欄の演出（必要な場合。常時チェーン発生してて、このレース中の初回のみ）
        if (questManager != null && 0 < questManager.comboNum)
        {
            // Shown only when a combo already existed before this skill. On a first chain the
            // count is still zero here, because AddComboNum runs inside the hit loop.
            battleSkillManager.ShowChainIcon();
        }

        int playOrder = this.Param.skillData.param;


        // パラメータ
        int attackCount = this.Param.value;
        // The hit count is clamped to 1 to SLASH_MAX_LIMIT: a value of 0 becomes 1, and 45 becomes
        // 30.
        attackCount = Mathf.Max(attackCount, 1);
        attackCount = Mathf.Min(attackCount, SLASH_MAX_LIMIT);

        // ダメージ計算関連パラメータ
        int cardParam = 0;
        // -1 is passed unchanged both to the damage formula and to AddDamageWithContractDamage.
        int critical = -1;


        // スラッシュエフェクト
        GameObject slashEffect = (this.BundleCtrl != null) ? this.BundleCtrl.gameObject.FindChildWithAll(SLASH_EFFECT_NAME) : null;

        // Each hit waits 1/30 s, and the wait after the loop is TIME_SLASH minus the sum. For
        // example, 10 hits take 10/30 s plus 20/30 s, about 1 s in total. At the 30-hit cap the
        // remainder is 0, so it never goes negative.
        for (int i = 1; i <= attackCount; i++)
        {
            // ダメージ対象となる敵の取得
            List<Enemy> targetEnemyList = new List<Enemy>();
            // The enemy list is rebuilt on every hit, so enemies killed by an earlier hit are not
            // targeted again.
            Enemy[] allEnemys = enemyManager.GetAllEnemy();

            for (int j = 0; j < allEnemys.Length; j++)
            {
                if (allEnemys[j] != null && allEnemys[j].IsDead() == false)
                {
                    targetEnemyList.Add(allEnemys[j]);
                }
            }

            // 一斉ダメージのためそれぞれの敵に攻撃フラグを通知しておく
            for (int j = 0; j < targetEnemyList.Count; j++)
            {
                // These flags stay set across all hits and are cleared together by
                // ClearFlagHittingSkill after the loop.
                targetEnemyList[j].IsHittingSkill = true;
            }

            // テクマ連撃数加算（初回のみ）
            if (i == 1)
            {
                // The whole hit count is added in one call on the first pass, rather than one per
                // hit.
                questManager.AddComboNum(attackCount, true);
            }

            // スラッシュエフェクト
            if (slashEffect != null)
            {
                // ランダムでslash.xを回転
                float randomZ    = Random.Range(-10.0f, 10.0f);
                // The random tilt of -10 to 10 degrees and vertical offset of -1 to 1 are rolled
                // again for every hit.
                float randomPosY = Random.Range(-1.0f, 1.0f);

                // Clones the child found under the bundle. Only the clones are activated and
                // tracked for deletion, never that child itself.
                GameObject obj2 = Instantiate(slashEffect) as GameObject;
                obj2.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, randomZ));

                // A fixed world position: y ranges from 1.53 to 3.53 and z is -2, whatever the
                // enemy positions.
                var v = new Vector3(0.0f, 2.53f + randomPosY, -2.0f);
                obj2.transform.position = v;

                VoteResultEffAudioCtrl armadilloAttackALSEGain = obj2.AddComponent<VoteResultEffAudioCtrl>();
                armadilloAttackALSEGain.AdjustVolume();

                obj2.SetActive(true);

                // エフェクトへの参照を持っておく
                m_slashEffectList.Add(obj2);
            }

            // ダメージ表記ポップアップなど各種表示
            foreach (Enemy enemy in targetEnemyList)
            {
                // The 0.9 to 1.1 random factor is rolled separately for each enemy on each hit, so
                // simultaneous hits can differ.
                int damage = Utils.CalculateSSDamageIgnoreCombo(playOrder, cardParam, critical, enemy.GetAttr(), Random.Range(0.9f, 1.1f), SkillData.Type.Attack);

                enemy.AddDamageWithContractDamage(null, damage, critical, Card.AttackType.All, false, Param.skillData.type);
            }

            // 多段分。1フレームごとにスラッシュを出す
            yield return new WaitForSeconds(1.0f / DEFAULT_ANIMATION_FRAME_RATE);
        }

        // 全体エフェクトの追加表示を待機
        yield return new WaitForSeconds(TIME_SLASH - (attackCount * (1.0f / DEFAULT_ANIMATION_FRAME_RATE)));

        // フラグクリア
        enemyManager.ClearFlagHittingSkill();

        // チェイン演出
        battleSkillManager.ReleaseChainObject();

        // Setting this flag last releases ActionRoutine's wait only after the flags are cleared
        // and the chain object is released.
        m_isFinishAttackProccess = true;
    }

    /// <summary>
    /// 回復アクション処理
    /// </summary>
    private IEnumerator ActionHeal()
    {
        // param4 is passed as the recovery amount. After recovery, the follow-up holds for
        // TIME_SLASH.
        int healValue = this.Param.skillData.param4;

        // 回復処理
        EL_Singleton<DeckManager>.I.RecoverParty(1, healValue, 65535, true);

        yield return new WaitForSeconds(TIME_SLASH);
    }

    /// <summary>
    /// 弱体化アクション処理
    /// </summary>
    private IEnumerator ActionWeakening()
    {
        // 生存している敵を取得
        Enemy[] allEnemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
        // Enemies alive at this point are captured once. The same list receives the effect and,
        // after the wait, the buff.
        List<Enemy> aliveEnemys = new List<Enemy>();
        foreach (Enemy enemy in allEnemys)
        {
            if (enemy != null && enemy.IsDead() == false)
            {
                aliveEnemys.Add(enemy);
            }
        }

        int weakenValue = this.Param.skillData.param4;  // 攻撃ダウン率
        int weakenTurn = this.Param.skillData.param5;   // 効果ターン

        // 弱体化エフェクトを生成
        GameObject weakenEffect = (this.BundleCtrl != null) ? this.BundleCtrl.gameObject.FindChildWithAll(WEAKEN_EFFECT) : null;

        // If the effect child is missing, no visuals are shown, but the wait and the buff still
        // happen.
        if (weakenEffect != null)
        {
            for (int i = 0; i < aliveEnemys.Count; i++)
            {
                Enemy enemy = aliveEnemys[i];
                // The volume component is added before the null check that follows.
                GameObject obj = Instantiate(weakenEffect) as GameObject;

                VoteResultEffAudioCtrl armadilloAttackALSEGain = obj.AddComponent<VoteResultEffAudioCtrl>();
                armadilloAttackALSEGain.AdjustVolume();
                
                if (obj != null)
                {
                    // The clone is parented to the enemy. Its local x is minus the enemy's world x
                    // over 10, so an enemy at x = 3 gets a local x of -0.3.
                    obj.transform.parent = enemy.transform;
                    obj.transform.localPosition = new Vector3(-enemy.transform.position.x / 10.0f, 0.0f, 0.0f);
                    obj.SetActive(true);

                    // OneShot 有効化
                    var oneShot = obj.GetComponent<OneShotEffect>();
                    if (oneShot != null)
                    {
                        oneShot.enabled = true;
                    }
                }
            }
        }

        // Waiting here lets the effect play before the debuff is applied.
        yield return new WaitForSeconds(TIME_SLASH);

        // 弱体化を付与
        for (int i = 0; i < aliveEnemys.Count; i++)
        {
            Enemy enemy = aliveEnemys[i];
            // 攻撃のみに影響する弱体化
            enemy.SetupBuff(
                Enemy.BuffType.AttrWeaken,      // effType（弱体化）
                weakenValue,                    // value（攻撃ダウン率%）
                1,                              // param2
                31,                             // targetType（全属性）
                weakenTurn,                     // turn
                0,                              // param4
                0,                              // param5
                0,                              // param6
                0,                              // param7
                0,                              // param8
                0,                              // param9
                -1,                             // position
                false                           // isKeepOnWave
            );
        }
    }

    /// <summary>
    /// 自身毒アクション処理
    /// 自分のカード(生存しているもの)に毒を付与
    /// </summary>
    private IEnumerator ActionSelfPoison()
    {
        // 生存しているユニットを取得
        List<Card> cards = EL_Singleton<DeckManager>.I.GetAliveCards();

        // param4 and param5 are passed to the card buff as its value and its turn count.
        int poisonValue = this.Param.skillData.param4;    // 毒ダメ倍率
        int poisonTurn = this.Param.skillData.param5;     // 効果ターン

        // 毒エフェクトを生成
        for (int i = 0; i < cards.Count; i++)
        {
            // A poison effect is loaded from Resources and parented to each living card, once per
            // card.
            Card card = cards[i];

            // 演出
            GameObject ef = Instantiate(Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_poison")) as GameObject;
            ef.transform.parent = card.transform;
            // The effect sits at z -25 in the card's local space, with its scale reset to one
            // under the new parent.
            ef.transform.localPosition = new Vector3(0.0f, 0.0f, -25.0f);
            ef.transform.localScale = Vector3.one;
        }

        // SE再生
        EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.Poison);

        // The poison buff is applied only after this wait, so the effect and the sound play first.
        yield return new WaitForSeconds(TIME_SLASH);

        // 毒付与
        for (int i = 0; i < cards.Count; i++)
        {
            Card card = cards[i];
            // The buff goes to the list fetched before the wait. A card is not checked again to
            // see whether it is still alive.
            card.SetupBuff(
                Card.BuffType.Poison,       // effType
                poisonValue,                // value
                2,                          // type (Poison)
                65535,                      // targetType
                poisonTurn,                 // turn
                0,                          // param3
                false,                      // isEndless
                -1,                         // position
                true,                       // isOnce
                false,                      // isForceAdd
                0,                          // option
                -1,                         // ownerCardId
                false,                      // shouldServe
                false                       // reserveFlag
            );
        }

        // An extra half second after the poison, on top of TIME_SLASH, before control returns to
        // ActionRoutine.
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// 斬撃エフェクト削除
    /// </summary>
    private void OnDestroy()
    {
        // Only the tracked clones are destroyed. Entries that are already destroyed compare equal
        // to null in Unity and are skipped.
        if (m_slashEffectList != null && 0 < m_slashEffectList.Count)
        {
            foreach (GameObject obj in m_slashEffectList)
            {
                // キーワード：エフェクト削除
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
        }
    }


    #endregion
}
