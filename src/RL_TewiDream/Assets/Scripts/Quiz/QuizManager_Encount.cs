using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// バトル開始の演出、会話、コンボ、スペシャルスキルの発動など
public partial class QuizManager : EL_Singleton<QuizManager>
{
    private const float ENCOUNT_CAMERA_MOVE_TIME = 1.0f;

    private List<YesNoQuizData> m_yesNoQuizList;

    #region エンカウント
    //!< 通常バトルの開始: カメラを寄せてカードを出す.
    private void InitializeDefaultEncount()
    {
        SetState(State.Encount);
        QuestManager questMgr = EL_Singleton<QuestManager>.GetInstance();
        if (questMgr != null && questMgr.HasBattleCamAnim)
        {
            questMgr.MapManager.StartBattleInCameraAnimation(OnEncountCameraMoved);
        }
        else
        {
            PlayEncountCamera();
        }
        EL_Singleton<DeckManager>.GetInstance().CardApear(0.0f);
    }

    //!< バトル開始のカメラ移動.
    private void PlayEncountCamera()
    {
        Camera battleCamera = EL_Singleton<GameManager>.GetInstance().BattleCamera;
        float endPosZ = !EL_Singleton<EnemyManager>.GetInstance().IsExtensionEnemy() ? ENCOUNT_CAMERA_END_POS_Z : ENCOUNT_CAMERA_END_POS_Z_EX;
        iTween.MoveTo(battleCamera.gameObject, iTween.Hash(
            "x", 0f,
            "y", 0f,
            "z", endPosZ,
            "time", ENCOUNT_CAMERA_MOVE_TIME,
            "easetype", iTween.EaseType.easeInOutQuart,
            "oncomplete", "OnEncountCameraMoved",
            "oncompletetarget", gameObject,
            "absoluteapply", true));
    }

    //!< レイドのバトル開始のカメラ.
    private void PlayEncountCameraRaid()
    {
        m_raidCameraController.Play(BTLCAMERA_MOTIONID.BattleStart, false, CameraAnimationCtrl.BlendType.EasingStart, PANEL_SELECT_ACT_INTERVAL, (bool isEnd) => { OnEncountCameraMoved(); });
    }

    //!< バトル開始のカメラ移動が終わった: ターンを始める.
    private void OnEncountCameraMoved()
    {
        if (state != State.Encount)
        {
            return;
        }
        EL_Singleton<EnemyManager>.GetInstance().SetTurnStartHP();
        EL_Singleton<EnemyManager>.GetInstance().ClearTurnUsedSkill();
        SetupTurnStart(false);
    }

    //!< バトル開始の演出を飛ばす(再開時).
    private void SkipEncount(bool isResume)
    {
        Camera battleCamera = EL_Singleton<GameManager>.GetInstance().BattleCamera;
        iTween.Stop(battleCamera.gameObject);
        float endPosZ = !EL_Singleton<EnemyManager>.GetInstance().IsExtensionEnemy() ? ENCOUNT_CAMERA_END_POS_Z : ENCOUNT_CAMERA_END_POS_Z_EX;
        battleCamera.transform.position = new Vector3(0f, 0f, endPosZ);
        battleCamera.transform.rotation = Quaternion.identity;
        if (!isResume)
        {
            OnEncountCameraMoved();
        }
    }

    public CameraController GetBattleCameraController()
    {
        return m_raidCameraController;
    }

    public void SetEnemyUIActivateFlag(bool isActive)
    {
        EL_Singleton<EnemyManager>.GetInstance().SetEnemyUIActivateFlag(isActive);
    }
    #endregion

    #region 会話(チュートリアル)
    //!< 会話用のオブジェクトを作る. 会話が終わったら今の状態の前に戻る.
    private void GenTalkObject(int uiType)
    {
        state_backup = prevState;
        TalkStoryUtil.GenTalkObject(gameObject);
    }

    //!< 会話の音声を取ってきた.
    private void OnDownLoadTalk(int result)
    {
        EL_Singleton<TalkStoryManager>.GetInstance().Open("event_boss_surprise", gameObject, OnClosedTutorial);
    }

    private void OnClosedTutorial()
    {
        RecoverBackupState();
    }
    #endregion

    #region コンボ・スペシャルパネル
    //!< 正解でコンボを伸ばす.
    private void IncrementComboCount(bool isGameOver)
    {
        if (isGameOver)
        {
            return;
        }
        QuestManager qMan = EL_Singleton<QuestManager>.GetInstance();
        qMan.SetComboNum(qMan.comboNum + 1, true);
        qMan.negativeComboNum = 0;
    }

    //!< 正解の演出.
    private void PlayComboEffect()
    {
        Utils.DeactivateChildren(Collect, true);
        Collect.animation.Play();
        if (m_quizController != null)
        {
            m_quizController.PlayCorrectSound(timeState);
        }
    }

    //!< 正解したパネルのスペシャルパネルの効果を順に出す.
    private void SpecialPanelEffectFunc(bool isCorrect)
    {
        if (!isCorrect)
        {
            return;
        }
        List<int> typeList = GetCurrentPanelTypes(true);
        for (int cnt = 0; cnt < typeList.Count; cnt++)
        {
            SPPANELTYPE spPanel = (SPPANELTYPE)typeList[cnt];
            if (GetSpecialPanelActTiming(spPanel) != SpPanelActTiming.AfterCorrect)
            {
                continue;
            }
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "delay", PANEL_SELECT_ACT_INTERVAL + 0.5f * cnt,
                "onstart", "OnStartSpecialPanelEffect",
                "onstartparams", (int)spPanel,
                "onstarttarget", gameObject,
                "absoluteapply", true));
        }
    }

    private void OnStartSpecialPanelEffect(int spPanelType)
    {
        if (spPanelType == (int)SPPANELTYPE.NONE)
        {
            return;
        }
        SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
        if (soundManager != null)
        {
            soundManager.PlayPitch(SoundManager.SE.AnswerSpPanel, 1f);
        }
        int index = Mathf.Max(m_genreSelectNo, 0);
        InvokeSpPanelAnswerEffect((SPPANELTYPE)spPanelType, m_genrePanelObj[index].transform.position);
    }
    #endregion

    #region スペシャルスキル
    //!< スキルを選んだカードのスペシャルスキルを発動する.
    private void SetupSpecialSkill()
    {
        SetState(State.SpecialSkill);
        sSkillCard.SetupSpecialSkill(true);
        // 協力プレイ: 発動したスキルを相方へ送る
        if (gameMan.IsCoop2P())
        {
            Coop2PSkillDelegate(sSkillCard.GetSpecialSkillType());
        }
    }

    //!< チャージが必要なスキルは、カードがまずチャージする.
    private void SetupChargeSkill()
    {
        SetupSpecialSkill();
    }

    //!< Yes/No クイズ(スキル用)の問題.
    public List<YesNoQuizData> GetYesNoQuizList()
    {
        if (m_yesNoQuizList == null)
        {
            m_yesNoQuizList = new List<YesNoQuizData>();
            ArrayList list = gameMan.GetCoopYesNoQuizDataList();
            if (list != null)
            {
                foreach (YesNoQuizData data in list)
                {
                    m_yesNoQuizList.Add(data);
                }
            }
        }
        return m_yesNoQuizList;
    }
    #endregion
}
