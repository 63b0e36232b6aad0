/*
 * Runs the slow skill with a skill camera and a map object. StartAction disables the battle camera
 * until the card's skill camera animation finishes. It builds a CPCMapObject on the bundle's
 * "Root" child and registers it with the quest's MapManager. OnSPAction adds slowness to every
 * living target, including ones already slowed, and records each in the map object. EndAction
 * stops the map object's voice.
 */
using UnityEngine;

public class SupporterBattleSPActionSlowlyCPC : SupporterBattleSPActionSlowly
{
    static readonly string MAP_OBJECT_NAME = "CPCMapObject";
    static readonly string MAP_OBJECT_ROOT = "Root";

    protected override bool IsEnabledSkipButton { get { return false; } }
    protected override bool IsZeroPosition { get { return true; } }

    CPCMapObject m_mapObj;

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
        });

        // CPCマップの生成
        var info = EL_Singleton<GameManager>.I.GetCurrentQuestEventInfo();
        // The quest event's currentUiType is passed through as the supporter index.
        m_mapObj = CreateCPCMapObject(BundleCtrl.transform, info.currentUiType);
        // マップマネージャにリファレンス登録
        if (m_mapObj != null)
        {
            EL_Singleton<QuestManager>.I.MapManager.CPCMapObj = m_mapObj;
        }

        // アニメーションを切らない
        BundleCtrl.IsDontDestroyAnimBundleCtrl = true;
    }

    /// <summary>
    /// Attaches and initialises a CPCMapObject on the "Root" child; it returns null when that child
    /// does not exist.
    /// </summary>
    public static CPCMapObject CreateCPCMapObject(Transform asset, int supporterIndex)
    {
        CPCMapObject ret = null;
        var trans = asset.FindChild(MAP_OBJECT_ROOT);
        if (trans != null)
        {
            ret = trans.gameObject.AddComponent<CPCMapObject>();
            ret.name = MAP_OBJECT_NAME;
            ret.Initialize(supporterIndex);
        }

        return ret;
    }

    protected override void OnSPAction(string[] commands)
    {
        var skillData = Param.skillData;

        foreach (var enemy in Param.targetEnemyList)
        {
            if (enemy.IsDead())
            {
                continue;
            }

            // AddSlowly is applied even to already slowed enemies, unlike the base SetSlowly path,
            // which skips them.
            enemy.AddSlowly(skillData.param);
            enemy.RefreshAttackTurnSpr();
            enemy.PlaySlowlyEffect();

            // マップマネージャにスロウリー登録
            m_mapObj.Register(enemy, skillData.param);
        }

        m_isSPActionEnd = true;
    }

    protected override void EndAction()
    {
        // The map object stays registered with MapManager; only its voice is stopped here.
        m_mapObj.DestroyVoice();
    }
}
