/*
 * Runs the chain slash with a skill camera and slash effects that fly out from the card.
 * StartAction disables the battle camera until the card's skill camera animation finishes. It also
 * takes the bundle's "Hit" and "Slash" children as inactive templates and reads the tuning values
 * once. Effect clones hang under m_root, which EndAction destroys. Each slash moves its clone
 * outward at a fanned angle, then into the target, and on arrival destroys the clone and calls
 * Attack.
 */
using UnityEngine;

public class SupporterBattleSPActionChainSlashCPC : SupporterBattleSPActionChainSlash
{
    static readonly string NAME_HIT = "Hit";
    static readonly string NAME_SLASH = "Slash";

    protected override bool IsEnabledSkipButton { get { return false; } }
    protected override bool IsZeroPosition { get { return true; } }

    /// <summary>
    /// Templates found under the bundle and deactivated; CreateAttackEffect and CreateMoveEffect
    /// clone them per hit.
    /// </summary>
    GameObject m_hitEffectObj;
    GameObject m_shashEffectObj;

    CPCCard m_card;

    /// <summary>
    /// Tuning read in StartAction from ABPController and used by every PlaySlash call.
    /// </summary>
    float m_startAngle;
    float m_intervalAngle;
    float m_popMoveTimeRate;
    float m_toEnemyMoveTimeRate;
    float m_popMoveLength;
    float m_lookAtEnemyTimeRate;

    GameObject m_root;

    protected override void StartAction()
    {
        base.StartAction();

        // Common parent for all effect clones, so destroying it removes any that remain.
        m_root = new GameObject(GetType().Name);

        // バトルカメラを一旦消しておく
        var battleCamera = EL_Singleton<GameManager>.I.BattleCamera;
        battleCamera.gameObject.SetActive(false);

        var ui = EL_Singleton<DeckManager>.I.GetSupporterUI() as ButtonStartingCPC;

        m_card = ui.CurrentCard;
        // When the skill camera animation ends, the battle camera returns and the skill camera is
        // left inactive.
        ui.SkillCamera.PlayAnimation(m_card, () =>
        {
            battleCamera.gameObject.SetActive(true);

            // SkillCameraは演出内で生成・破棄をしているがGCされてしまうため、演出終了で非アクティブにしておく
            ui.SkillCamera.IsActive = false;
        });

        var trans = BundleCtrl.transform.FindChild(NAME_HIT);
        if (trans != null)
        {
            m_hitEffectObj = trans.gameObject;
            m_hitEffectObj.SetActive(false);
        }

        trans = BundleCtrl.transform.FindChild(NAME_SLASH);
        if (trans != null)
        {
            m_shashEffectObj = trans.gameObject;
            m_shashEffectObj.SetActive(false);
        }

        // アニメーションを切らない
        BundleCtrl.IsDontDestroyAnimBundleCtrl = true;

        // The named float values are read once here; later changes on the controller have no
        // effect on this action.
        var ctrlParam = BundleCtrl.gameObject.AddComponent<ABPController>();
        ctrlParam.Initialize();
        m_startAngle = ctrlParam.GetFloat("START_ANGLE", 0.0f);
        m_intervalAngle = ctrlParam.GetFloat("INTERVEL_ANGLE", 50.0f);
        m_popMoveTimeRate = ctrlParam.GetFloat("POP_MOVE_TIME_RATE", 0.5f);
        m_toEnemyMoveTimeRate = ctrlParam.GetFloat("TO_ENEMY_MOVE_TIME_RATE", 0.5f);
        m_popMoveLength = ctrlParam.GetFloat("POP_MOVE_LENGTH", 3.0f);
        m_lookAtEnemyTimeRate = ctrlParam.GetFloat("LOOK_AT_ENEMY_TIME_RATE", 1.0f);
    }

    protected override void EndAction()
    {
        // Tears down m_root together with every effect clone still under it.
        OnDestroy();
    }

    void OnDestroy()
    {
        Utils.SafeDestroy(ref m_root);
    }

    /// <summary>
    /// Relies on m_hitEffectObj and m_root from StartAction; the clone stays inactive like its
    /// template until Attack activates it.
    /// </summary>
    protected override GameObject CreateAttackEffect()
    {
        var effect = Instantiate(m_hitEffectObj) as GameObject;
        effect.transform.parent = m_root.transform;

        return effect;
    }

    protected override GameObject CreateMoveEffect()
    {
        var effect = Instantiate(m_shashEffectObj) as GameObject;
        var trans = effect.transform;
        trans.parent = m_root.transform;

        // Starts the slash clone at the card's animation transform.
        if (m_card != null)
        {
            trans.position = m_card.AnimationTransform.position;
        }

        return effect;
    }

    protected override void PlaySlash(ChainSlashWork work, float moveTime, int slashNo, int slashCount, System.Action onComplete)
    {
        // The move clone is destroyed right before the hit is applied, so it vanishes on contact.
        System.Action onAttack = () =>
        {
            Utils.SafeDestroy(ref work.moveEffect);
            Attack(work, onComplete);
        };

        if (work.moveEffect != null)
        {
            work.moveEffect.SetActive(true);

            // 角度(0〜180度)
            var angle = (slashNo * m_intervalAngle + m_startAngle) % 180;
            // カード座標からZ軸angle度回転
            var rot = Quaternion.AngleAxis(angle, Vector3.forward);

            // スラッシュする方向
            var from = m_card.AnimationTransform.position;
            var dir = rot * Vector3.right;
            // The first leg goes m_popMoveLength units from the card along the rotated right
            // vector.
            var to = from + dir * m_popMoveLength;

            // 初期位置と回転をセット
            var trans = work.moveEffect.transform;
            trans.position = from;
            // The extra 90 degree turn about Y orients the clone along its path.
            trans.localRotation = rot * Quaternion.AngleAxis(90, Vector3.up);

            // 移動
            iTween.MoveTo(work.moveEffect, iTween.Hash(
                "position", to,
                "time", moveTime * m_popMoveTimeRate,
                "easetype", iTween.EaseType.easeOutQuart,
                "absoluteapply", true,
                "absolutecomplete", true,
                "oncomplete", (System.Action)(() =>
                    {
                        // The second leg starts at the pop point and heads for the target's
                        // position at that moment.
                        from = to;
                        to = work.target.transform.position;

                        // 移動
                        var time = moveTime * m_toEnemyMoveTimeRate;
                        // With rate defaults of 0.5, the two legs take half of moveTime each, so
                        // the hit lands after moveTime.
                        iTween.MoveTo(work.moveEffect, iTween.Hash(
                            "position", to,
                            "time", time,
                            "easetype", iTween.EaseType.easeInQuad,
                            "absoluteapply", true,
                            "absolutecomplete", true,
                            "oncomplete", onAttack));
                        // 敵に視線を向ける
                        iTween.RotateAdd(work.moveEffect, iTween.Hash(
                            "y", -90f,
                            "time", time * m_lookAtEnemyTimeRate,
                            "absoluteapply", true));
                    })));
        }
        else
        {
            // Without a move effect, the hit simply lands after moveTime.
            StartCoroutine(Utils.WaitForSecondsCallback(moveTime, onAttack));
        }
    }
}
