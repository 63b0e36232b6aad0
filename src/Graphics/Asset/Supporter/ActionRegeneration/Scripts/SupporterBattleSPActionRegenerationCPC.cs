/*
 * Runs regeneration with the card's skill camera animation in place of the battle camera. When
 * that animation ends, the battle camera comes back and the cards are hidden. The camera is also
 * reset to its encounter end position, and the battle UI and answer window return. Heal lines
 * start at the bundle's "Root/Effect" child.
 */
using UnityEngine;

public class SupporterBattleSPActionRegenerationCPC : SupporterBattleSPActionRegeneration
{
    protected override bool IsEnabledSkipButton { get { return false; } }
    protected override bool IsZeroPosition { get { return true; } }
    /// <summary>
    /// When "Root/Effect" is missing this yields null, and the base then starts lines at the
    /// origin.
    /// </summary>
    protected override Transform HealLineStartObject { get { return BundleCtrl.transform.FindChild("Root/Effect"); } }

    protected override void StartAction()
    {
        // バトルカメラを一旦消しておく
        var battleCamera = EL_Singleton<GameManager>.I.BattleCamera;
        battleCamera.gameObject.SetActive(false);

        var ui = EL_Singleton<DeckManager>.I.GetSupporterUI() as ButtonStartingCPC;
        ui.SkillCamera.PlayAnimation(ui.CurrentCard, () =>
        {
            battleCamera.gameObject.SetActive(true);

            // SkillCameraは演出内で生成・破棄をしているがGCされてしまうため、演出終了で非アクティブにしておく
            ui.SkillCamera.IsActive = false;

            // カードを仕舞う
            EL_Singleton<DeckManager>.GetInstance().Move(DeckManager.DeckHideType.GenreSelect, 0.0f);

            // 戻す位置
            var posZ = EL_Singleton<EnemyManager>.I.IsExtensionEnemy() ? QuizManager.ENCOUNT_CAMERA_END_POS_Z_EX : QuizManager.ENCOUNT_CAMERA_END_POS_Z;

            // カメラを元に戻す
            var trans = battleCamera.transform;
            trans.localPosition = new Vector3(0.0f, 0.0f, posZ);
            // Position and rotation are both reset so the camera matches the normal battle view.
            trans.localRotation = Quaternion.identity;

            BundleCtrl.ReturnBattleUI(null, 0f);
            EL_Singleton<QuizManager>.I.PlayAnswerWindowToDefault(0f);
        });
    }
}
