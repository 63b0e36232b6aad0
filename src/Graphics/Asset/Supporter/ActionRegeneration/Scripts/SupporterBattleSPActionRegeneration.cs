/*
 * Heals each target card once a line drawn toward it finishes. For every target it spawns a Ball
 * prefab, zeroes the ball's scale and colours the line by the skill's attribute. When that ball
 * ends or is gone, it applies special regeneration with the skill's parameters. A shared counter
 * tracks the finished lines, and the action ends once all targets are counted.
 */
using UnityEngine;

public class SupporterBattleSPActionRegeneration : SupporterSPActionBase
{
    const float BALL_MOVE_TIME = 0.3f;

    // ヘルスの発生位置をオーバーライドしたい場合に使用
    protected virtual Transform HealLineStartObject { get { return BundleCtrl.transform; } }

    protected override void OnSPAction(string[] commands)
    {
        var skillData = Param.skillData;

        // 回復色を取る。
        int colorAttr = skillData.MakeAttributeBit();

        // 回復ラインの発生位置
        var transform = HealLineStartObject;
        // A null start object makes the lines start at the world origin.
        var startPos = (transform != null) ? transform.position : Vector3.zero;

        // 回復対象の数分ラインの生成とイベント登録
        int count = Param.targetCardList.Length;
        // Shared by all completion callbacks; the wait below compares it with count, so with no
        // targets the action ends at the first check.
        int endCount = 0;
        for (int i = 0; i < count; ++i)
        {
            Card movingCard = Param.targetCardList[i];
            CreateHealLine(movingCard, colorAttr, startPos, () =>
                {
                    ++endCount;
                });
        }

        // 回復ライン完了の確認
        StartCoroutine(Utils.WaitForUpdateFunction(() => { return endCount >= count; }, () =>
            {
                m_isSPActionEnd = true;
            }));
    }

    void CreateHealLine(Card target, int color_attr, Vector3 startPos, System.Action onComplete)
    {
        // 回復ラインの生成
        var ballObj = Instantiate(Resources.Load("Prefabs/Battle/Effect/Ball")) as GameObject;
        var heal = ballObj.GetComponent<Ball>();
        var getL = new Vector3[] { startPos, target.transform.position };
        heal.Setup(4, getL, BALL_MOVE_TIME, string.Empty, null, null, false, -1);
        // ラインのみ使うので玉の大きさは0に
        heal.ball.transform.localScale = Vector3.zero;
        heal.line.gameObject.SetActive(true);
        heal.line.SetColors(new Color(1f, 1f, 1f, 1f), SpecialSkill_Base.kColorList[color_attr]);
        heal.line.SetWidth(100f, 50f);
        // The ball is destroyed after its move time whether or not it reported IsEnd.
        Destroy(ballObj, BALL_MOVE_TIME);

        var skillData = Param.skillData;
        var deckManager = EL_Singleton<DeckManager>.GetInstance();
        // ラインがターゲットに届いたらカードを回復
        StartCoroutine(Utils.WaitForUpdateFunction(
            () =>
            {
                // A destroyed Ball compares equal to null in Unity, so the heal still fires once
                // the object is gone.
                return (heal != null) ? heal.IsEnd : true;
            },
            () =>
            {
                // Applies the heal using the skill's param, paramType and param2.
                deckManager.SetupSpecialRegeneration(target, skillData.param, skillData.paramType, skillData.param2);
                onComplete();
            }));
    }
}
