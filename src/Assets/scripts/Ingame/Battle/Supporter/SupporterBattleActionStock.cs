/*
 * Applies a skill-stock buff in two phases, once the animation has finished. First it plays the
 * stock-in animation on the targets, waits EFFECT_IN_WAIT_TIME, then gives the same targets the
 * SkillStock buff. If skill.target is 1, every party card that passes ValidTarget is targeted. For
 * a single party-member target, QuizManager's chosen card is targeted. Any other target value
 * skips both phases and only waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * 10008　ストッククエストスキル
 * スキルの重ねがけをするやつ
 */
public class SupporterBattleActionStock : SupporterActionBase
{
    /// <summary>
    /// ストック付与演出開始からストック付与処理までに待機する時間[秒]
    /// </summary>
    private const float EFFECT_IN_WAIT_TIME = 0.8f;

    #region Protected Method

    /// <summary>
    /// Both phases use the same target branching, so the animation and the buff always reach the
    /// same kind of target.
    /// </summary>
    protected override IEnumerator ActionRoutine(float delay, System.Action onEnd)
    {
        yield return new WaitForSeconds(delay);

        // 演出完了待機
        if (this.BundleCtrl != null)
        {
            bool isWait = true;
            this.BundleCtrl.Play(() =>
            {
                isWait = false;
            }
            );
            while (isWait)
            {
                yield return 0;
            }
        }

        SkillData skill = this.Param.skillData;
        //　スキルに指定された属性を作成する
        int targetAttr = skill.MakeAttributeBit();
        int paramType = skill.paramType;            // ストックスキルのタイプ
        int turn = skill.param;                     // バフの残存ターン(param) -1：戦闘終了時
        // For example, turn = -1 gives an endless buff, while turn = 2 lasts two turns.
        bool isEndless = (turn == -1);              // 無限付与判定
        
        if (skill.target == 1)
        {
            DeckManager deck = EL_Singleton<DeckManager>.GetInstance();
            List<Card>  cardList = deck.GetCardList();
            
            for (int ci = 0; ci < cardList.Count; ++ci) {
                // Filters out null or dead cards and cards whose attribute bit is not in the
                // skill's mask.
                if (!ValidTarget(cardList[ci], targetAttr)) { continue; }
                cardList[ci].PlayStockInAnimation();
            }
        }
        else if (SkillData.IsTargetPartyMemberSingle(skill.target) == true)
        {
            // The single target bypasses ValidTarget, so its attribute and HP are not checked
            // here.
            if (EL_Singleton<QuizManager>.GetInstance() != null) {
                EL_Singleton<QuizManager>.I.GetSkillSingleTarget().PlayStockInAnimation();
            }
        }

        // The buff is applied only after this pause, so the stock-in animation plays first.
        yield return new WaitForSeconds(EFFECT_IN_WAIT_TIME);
        
        // The card list is fetched and filtered again. A card that died during the pause is
        // skipped.
        if (skill.target == 1)
        {
            DeckManager deck = EL_Singleton<DeckManager>.GetInstance();
            List<Card>  cardList = deck.GetCardList();
            
            for (int ci = 0; ci < cardList.Count; ++ci) {
                if (!ValidTarget(cardList[ci], targetAttr)) { continue; }
                // A fixed 31 is passed as the buff's attribute field, because attribute filtering
                // has already been done by ValidTarget.
                cardList[ci].SetupBuff(
                        Card.BuffType.SkillStock,   // effType      バフの効果タイプ
                        1,                          // value        スキル倍率=1
                        paramType,                  // paramType    スキルタイプ
                        31,                         // targetAttr   対象ユニットの属性
                        turn,                       // turn         バフが継続する残りターン数。
                        0,                          // param3       敵属性
                        isEndless,                  // isEndless    バフ無限発動フラグ(属性リセット時に消失(トレーニング) = False)
                        -1,                         // position     配置位置
                        true,                       // isOnce       一度だけ(=二重掛け防止)
                        false,                      // isForceAdd   無理矢理追加する(同種が付与されていても必ず追加)
                        0,                          // option       オプション(参照する場合はparam5の定数参照)
                        -1,                         // ownerCardId  バフの付与主(召喚者)のカードID
                        false,                      // shouldServe  給仕(配膳)をするのかどうか
                        false                       // reserveFlag  予約付与かどうか。trueの場合：Card.SetUpReservedBuffで付与
                    );
            }
        }
        else if (SkillData.IsTargetPartyMemberSingle(skill.target) == true)
        {
            if (EL_Singleton<QuizManager>.GetInstance() != null)
            {
                // GetSkillSingleTarget is queried again rather than reusing the card from the
                // first phase.
                EL_Singleton<QuizManager>.I.GetSkillSingleTarget().SetupBuff(
                        Card.BuffType.SkillStock,   // effType      バフの効果タイプ
                        1,                          // value        スキル倍率=1
                        paramType,                  // paramType    スキルタイプ
                        31,                         // targetAttr   対象ユニットの属性
                        turn,                       // turn         バフが継続する残りターン数。
                        0,                          // param3       敵属性
                        isEndless,                  // isEndless    バフ無限発動フラグ(属性リセット時に消失(トレーニング) = False)
                        -1,                         // position     配置位置
                        true,                       // isOnce       一度だけ(=二重掛け防止)
                        false,                      // isForceAdd   無理矢理追加する(同種が付与されていても必ず追加)
                        0,                          // option       オプション(参照する場合はparam5の定数参照)
                        -1,                         // ownerCardId  バフの付与主(召喚者)のカードID
                        false,                      // shouldServe  給仕(配膳)をするのかどうか
                        false                       // reserveFlag  予約付与かどうか。trueの場合：Card.SetUpReservedBuffで付与
                    );
            }
        }
        
        yield return new WaitForSeconds(1.0f);
        
        if (onEnd != null) {
            onEnd();
        }
    }
    
    /// <summary>
    /// The default mask of 31 sets bits 0 to 4. Only callers that omit the argument get it.
    /// </summary>
    private bool ValidTarget(Card card, int targetAttr = 31)
    {
        // The shift binds tighter than the bitwise and. For example, GetAttr of 2 gives bit 4,
        // which passes a mask of 5 but fails a mask of 3.
        if (card == null || card.param == null ||
            card.param.currentHp <= 0 ||
            (1 << card.GetAttr() & targetAttr) == 0) {
            return false;
        }
        return true;
    }
    
    #endregion
}
