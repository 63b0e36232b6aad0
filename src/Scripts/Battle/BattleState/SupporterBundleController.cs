/*
 * Plays a supporter's battle cut-in: it finds the bundle's Animator and effect roots, runs the
 * animation and then restores the battle view. Awake locates the first Animator and the two effect
 * root children, and may move the bundle aside to x = 2000 when the camera transition applies.
 * Play runs a white fade, moves the UI camera onto the bundle and shows a skip button.
 * PlayZeroPosition instead zooms the GUI camera in to push the UI off screen. Both coroutines wait
 * on the animation or a skip, spawn copies of the effect roots, undo the camera changes and then
 * call onEnd. During playback, OnRecvValueString turns '|'-separated command strings into sound,
 * camera-shake, background-colour, extra-asset and callback actions.
 */
using System;
using System.Collections;
using UnityEngine;

public class SupporterBundleController : MonoBehaviour
{
    /// <summary>
    /// Durations in seconds: the camera value drives both iTween rotations in _PlayRoutine, and the
    /// fade value drives the FaderManager fade-out and fade-in.
    /// </summary>
    private const float TRANSITION_CAM_SEC = 0.8f;
    private const float TRANSITION_FADE_SEC = 0.7f;
    /// <summary>
    /// During the transition the bundle is placed at world x = 2000 and the UI camera at (2000,
    /// 2000); the 300 adjustment is applied in Awake and cancelled again for assets added by
    /// EventFuncAddAssetPlay.
    /// </summary>
    private const float UI_CAMERA_TMP_ADJUST_GLOBAL_POS_Y = 300f;
    private const float UI_CAMERA_TMP_GLOBAL_POS_X = 2000f;
    private const float UI_CAMERA_TMP_GLOBAL_POS_Y = 2000f;
    /// <summary>
    /// Exact child names that Awake looks for; only the first match of each is kept as a template
    /// for the effect copies spawned after the animation.
    /// </summary>
    private const string EFFECT_ROOT_OBJECT_NAME = "EFFECT_ROOT";
    private const string CAMERA_EFFECT_ROOT_OBJECT_NAME = "CAMERA_EFFECT_ROOT";

    private Animator m_animator;
    private AnimationBundleController m_animBundleCtrl;
    /// <summary>
    /// When true, both coroutines leave the AnimationBundleController object alive after playback;
    /// otherwise they destroy it.
    /// </summary>
    private bool m_isDontDestroyAnimBundleCtrl;
    private GameObject m_effectObject;
    private GameObject m_camEffectObject;
    /// <summary>
    /// m_isSkipInput is set by Skip and only ends the animation wait loops, while m_enableSkip only
    /// decides whether _CreateSkipUI builds a button. Both Play entry points reset the input flag.
    /// </summary>
    private bool m_isSkipInput;
    private bool m_enableSkip;
    private GameObject m_skipUI;
    /// <summary>
    /// Set by Awake when it moves the bundle up by 300; EventFuncAddAssetPlay reads it to place
    /// added assets 300 lower, which cancels that shift.
    /// </summary>
    private bool m_isAdjustBundleGlobalPos;
    /// <summary>
    /// Multiplier for the GUI camera's orthographic size while the UI is escaped; at 0.48 a size of
    /// 1.0 tweens down to 0.48, narrowing the view so that the screen-edge UI falls outside it.
    /// </summary>
    private float m_escapeOrtho = 0.48f;
    /// <summary>
    /// Captured by EscapeBattleUI just before it zooms, and used by ReturnBattleUI as the size to
    /// return to. It therefore only holds a meaningful value after an escape.
    /// </summary>
    private float guiCameraDefaultSize;

    // エフェクト再生用
    private GameObject effectInstance;

    // カメラエフェクト再生用
    private GameObject camEffectInstance;

    // アニメーションのY座標を0にする判定フラグ
    private bool m_positionZeroFlag;

    // UIをカメラで移動させるアニメーション判定フラグ
    private bool m_isEscapeUI;

    /// <summary>
    /// Key passed to SupporterResourceManager when an ADDASSET command arrives; it must be set
    /// before that command fires, or the lookup uses null.
    /// </summary>
    private string m_additionalAssetName;

    /// <summary>
    /// m_onSPAction receives the whole '-' split of a SPACTION command, command word included.
    /// m_onCompleteAnimator runs once the animation finishes or is skipped, before any effect copy
    /// is created.
    /// </summary>
    private Action<string[]> m_onSPAction;
    private Action m_onCompleteAnimator;

    /// <summary>
    /// UIカメラのエスケープを無効にするフラグ.
    /// </summary>
    private bool m_isDisableEscapeUICameraMove;

    /// <summary>
    /// スーパースキルの移動アクションにMoveWindowForSpecialSkillではなく、全消し&デッキオンリーかを判定.
    /// </summary>
    private bool m_isUseHideMoveAllBattleUI;

    public bool IsDontDestroyAnimBundleCtrl
    {
        get { return m_isDontDestroyAnimBundleCtrl; }
        set { m_isDontDestroyAnimBundleCtrl = value; }
    }

    /// <summary>
    /// Exposes the zoom multiplier that EscapeBattleUI and ReturnBattleUI use; it has no setter.
    /// </summary>
    public float escapeOrtho
    {
        get { return m_escapeOrtho; }
    }

    public void SetAdditionalAssetName(string assetName)
    {
        m_additionalAssetName = assetName;
    }

    public void SetSPActionCallback(Action<string[]> onSPAction)
    {
        m_onSPAction = onSPAction;
    }

    public void SetAnimatorEndCallback(Action onComplete)
    {
        m_onCompleteAnimator = onComplete;
    }

    /// <summary>
    /// Setting this is one-way. After it, EscapeBattleUI only invokes its callback, m_isEscapeUI
    /// stays false, and ReturnBattleUI therefore returns at once as well.
    /// </summary>
    public void DisableEscapeUICameraMove()
    {
        m_isDisableEscapeUICameraMove = true;
    }

    public void UseHideMoveAllBattleUI()
    {
        m_isUseHideMoveAllBattleUI = true;
    }

    /// <summary>
    /// Setup must finish here before Play is called, because the coroutines rely on
    /// m_animBundleCtrl and the effect templates. An Animator already assigned through SetAnimator
    /// is kept as it is.
    /// </summary>
    void Awake()
    {
        if (m_animator == null)
        {
            // Passing true includes inactive children, and only the first Animator found is used.
            Animator[] animators = GetComponentsInChildren<Animator>(true);
            if (animators != null && animators.Length > 0)
            {
                SetAnimator(animators[0]);
            }
        }

        // The search also includes inactive objects. Each effect root gets a
        // VoteResultEffAudioCtrl flagged as battle voice, so copies instantiated later carry that
        // component too.
        Transform[] children = GetComponentsInChildren<Transform>(true);
        foreach (Transform child in children)
        {
            if (m_effectObject == null && child.gameObject.name == EFFECT_ROOT_OBJECT_NAME)
            {
                m_effectObject= child.gameObject;

                // エフェクトに対する音量ボリュームの適用
                VoteResultEffAudioCtrl voiceController = m_effectObject.AddComponent<VoteResultEffAudioCtrl>();

                // バトルボイスかどうかを判定するフラグをセットする
                voiceController.AsBattleVoice = true;
            }

            if (m_camEffectObject == null && child.gameObject.name == CAMERA_EFFECT_ROOT_OBJECT_NAME)
            {
                m_camEffectObject = child.gameObject;

                // カメラエフェクトに対する音量ボリュームの適用
                VoteResultEffAudioCtrl voiceController = m_camEffectObject.AddComponent<VoteResultEffAudioCtrl>();

                // バトルボイスかどうかを判定するフラグをセットする
                voiceController.AsBattleVoice = true;
            }

            // The loop stops early once both roots are found, so any later duplicates with the
            // same names are ignored.
            if (m_effectObject != null && m_camEffectObject != null) break;
        }

        // エフェクトがない場合は自身に音量ボリュームを適用する
        if (m_effectObject == null && m_camEffectObject == null)
        {
            // When neither root exists, the volume control is attached to the bundle itself and
            // AdjustVolume is called right away instead of setting the battle-voice flag.
            VoteResultEffAudioCtrl vrec = gameObject.AddComponent<VoteResultEffAudioCtrl>();
            if (vrec != null)
            {
                vrec.AdjustVolume();
            }
        }

        // For the camera-transition case the bundle is moved to world (2000, 0, 0). If that gives
        // a local y below -2000, for example -2100, it is raised to -1800 and the adjustment flag
        // is set.
        if (IsChangeCameraPosForAnim())
        {
            gameObject.transform.position = new Vector3(UI_CAMERA_TMP_GLOBAL_POS_X, 0f, 0f);
            if (gameObject.transform.localPosition.y < -UI_CAMERA_TMP_GLOBAL_POS_Y)
            {
                // 下にずれている場合は調整分だけ上にずらす
                var translate = gameObject.transform.localPosition;
                gameObject.transform.localPosition = new Vector3(translate.x, translate.y + UI_CAMERA_TMP_ADJUST_GLOBAL_POS_Y, translate.z);
                m_isAdjustBundleGlobalPos = true;
            }
        }
    }

    // Animator をセット、場合によっては AnimationBundleController をアタッチし、
    // Animator/AnimationBundleController は非表示にする
    // 　※小隊の演出アセットでは、Animator にイベントの発火オブジェクトを設定してないので、それに対応するメソッド
    public void SetAnimator(Animator animator)
    {
        if (animator == null) return;
        m_animator = animator;
        m_animBundleCtrl = m_animator.gameObject.GetComponent<AnimationBundleController>();
        if (m_animBundleCtrl == null)
        {
            m_animBundleCtrl = m_animator.gameObject.AddComponent<AnimationBundleController>();
        }
        m_animBundleCtrl.gameObject.SetActive(false);
        Utils.AttachNotifyObject(m_animator.gameObject, gameObject, true);
    }

    /// <summary>
    /// Starts the camera-transition coroutine. onEnd runs just before the bundle destroys itself.
    /// </summary>
    public void Play(Action onEnd, bool enableSkip = true)
    {
        m_enableSkip   = enableSkip;
        m_isSkipInput  = false;
        StartCoroutine(_PlayRoutine(onEnd));
    }

    /// <summary>
    /// Starts the UI-zoom variant. With isAutoDestroy false the caller owns the bundle's lifetime
    /// after onEnd.
    /// </summary>
    public void PlayZeroPosition(Action onEnd, bool enableSkip, bool isAutoDestroy = true)
    {
        m_enableSkip = enableSkip;
        m_isSkipInput = false;
        StartCoroutine(_PlayRoutineZeroPosition(onEnd, isAutoDestroy));
    }

    /// <summary>
    /// Only ends the wait for the animation's end callback. The cleanup that follows still runs in
    /// full, including the fade back.
    /// </summary>
    public void Skip()
    {
        m_isSkipInput = true;
    }

    public void SetPositionZeroFlag(bool flag)
    {
        m_positionZeroFlag = flag;
    }

    /// <summary>
    /// The coroutine checks IsChangeCameraPosForAnim separately at each stage. When it is false,
    /// the steps are just: show and play the animation, invoke callbacks, destroy the controller
    /// and the bundle.
    /// </summary>
    private IEnumerator _PlayRoutine(Action onEnd)
    {
        bool  isWait   = true;
        GameManager gameMng = GameManager.I;
        // These are recorded before any change so that the end of the routine can put back the UI
        // camera position and the battle camera's local rotation.
        Vector3 uiCamOrgPos = gameMng.UICamera.transform.position;
        Quaternion battleCamOrgRot = gameMng.BattleCamera.gameObject.transform.localRotation;

        // With this flag the bundle is pinned at world origin with local z = -60. A recursive
        // render-queue override is added only when a deck exists and it has an ExAwakeSupporter.
        if (m_positionZeroFlag == true)
        {
            // 座標設定
            base.transform.position = Vector3.zero;

            // Z座標の設定
            Vector3 localPos = base.transform.localPosition;
            localPos.z = -60.0f;
            base.transform.localPosition = localPos;

            // Deckが生成されていて覚醒サポーターがいる場合はレンダーキューを上書きする
            if (DeckManager.IsValid())
            {
                ExAwakeSupporter exAwakeSpt = DeckManager.I.GetExAwakeSupporter();
                if (exAwakeSpt != null)
                {
                    // レンダーキューの設定
                    var queue = base.gameObject.AddComponent<OverrideRenderQueue>();
                    queue.RenderQueue = 3006;
                    queue.IsRecursive = true;
                }
            }
        }

        // カメラを変化させて演出アセットを表示する場合は以下の処理を行う
        if (IsChangeCameraPosForAnim())
        {
            // カメラが届く前に効果音を発生させる
            SoundManager.I.PlaySE(SoundManager.SE.SpecialSkill);

            // 簡易Fadeの実行
            isWait = true;
            // The white fade-out and the camera tilt start together. iTween.RotateBy multiplies
            // its amounts by 360, so x = -0.125 turns the camera about -45 degrees over 0.8 s.
            FaderManager.I.FadeOut(FaderManager.TYPE.MASTER, TRANSITION_FADE_SEC, Color.white, () =>
            {
                isWait = false;
            });

            // 必要なカメラの移動
            iTween.RotateBy(gameMng.BattleCamera.gameObject, iTween.Hash("x", -0.125f, "islocal", true, "time", TRANSITION_CAM_SEC, "easetype", iTween.EaseType.easeOutQuart));

            // Fade終了待ち
            while (isWait)
            {
                // Only the 0.7 s fade is awaited, not the 0.8 s rotation, and the battle camera is
                // switched off right after.
                yield return 0;
            }

            // カメラ設定を解除する
            gameMng.BattleCamera.gameObject.SetActive(false);
            // Software reset is disabled here and enabled again in the restore step, so the two
            // must stay paired on every path through the routine.
            gameMng.UICameraDialog.gameObject.SetActive(false);
            EX2D_GUIController.I.DisableSoftwareReset();

            // 座標移動
            gameMng.UICamera.transform.position = new Vector3(UI_CAMERA_TMP_GLOBAL_POS_X, UI_CAMERA_TMP_GLOBAL_POS_Y, uiCamOrgPos.z);
            // The skip button is placed relative to the UI camera, so it is created only after the
            // camera has moved to its temporary position.
            _CreateSkipUI(gameMng.UICamera);
        }

        // The animation object was kept inactive by SetAnimator until now. The loop waits for the
        // Play callback or for Skip, whichever comes first.
        if (m_animBundleCtrl != null)
        {
            m_animBundleCtrl.gameObject.SetActive(true);
            isWait = true;
            m_animBundleCtrl.Play(() =>
            {
                isWait = false;
            });
            while (isWait && m_isSkipInput == false)
            {
                yield return 0;
            }
        }

        // Called even when no AnimationBundleController exists, so callers can always rely on it
        // firing once per playback.
        if (m_onCompleteAnimator != null)
        {
            m_onCompleteAnimator();
        }

        if (IsChangeCameraPosForAnim())
        {
            if (m_effectObject != null)
            {
                // The effect copies are parented to the battle field or battle camera when those
                // exist; otherwise they become children of this bundle and are destroyed with it
                // at the end of the routine.
                effectInstance = Instantiate(m_effectObject) as GameObject;
                if(BattleField.I != null)
                {
                    effectInstance.transform.parent = BattleField.I.gameObject.transform;
                }
                else
                {
                    effectInstance.transform.parent = transform;
                }
                
                effectInstance.transform.localPosition = Vector3.zero;
            }

            if (m_camEffectObject != null)
            {
                camEffectInstance = Instantiate(m_camEffectObject) as GameObject;
                if(GameManager.I.BattleCamera != null)
                {
                    camEffectInstance.transform.parent = GameManager.I.BattleCamera.gameObject.transform;
                }
                else
                {
                    camEffectInstance.transform.parent = transform;
                }
                
                camEffectInstance.transform.localPosition = Vector3.zero;
            }
        }

        // The AnimationBundleController object is destroyed on both skipped and completed runs,
        // unless IsDontDestroyAnimBundleCtrl was set.
        if (m_animBundleCtrl != null && IsDontDestroyAnimBundleCtrl == false)
        {
            Destroy(m_animBundleCtrl.gameObject);
        }

        // This also calls TimeScaleController.UpdateSetting(true) when no skip button was created.
        _DestroySkipUI();

        // カメラ設定を戻す
        if (IsChangeCameraPosForAnim())
        {
            // The cameras come back before the effect copies are activated, so the effects first
            // show with the restored view under the fading-in white.
            gameMng.BattleCamera.gameObject.SetActive(true);
            gameMng.UICameraDialog.gameObject.SetActive(true);

            EX2D_GUIController.I.EnableSoftwareReset();

            // 座標と角度を戻す
            gameMng.UICamera.transform.localPosition = uiCamOrgPos;

            // エフェクトもあったら足して追加
            if (effectInstance != null)
            {
                effectInstance.SetActive(true);
            }
            // カメラエフェクトもあったら足して追加
            if (camEffectInstance != null)
            {
                camEffectInstance.SetActive(true);
            }

            // 簡易Fadeの実行
            isWait = true;
            // The fade-in runs while the battle camera tweens back to the rotation saved at the
            // start. Again only the fade is awaited.
            FaderManager.I.FadeIn(FaderManager.TYPE.MASTER, TRANSITION_FADE_SEC, Color.white, () =>
            {
                isWait = false;
            });

            // 必要なカメラの移動
            iTween.RotateTo(gameMng.BattleCamera.gameObject, iTween.Hash("rotation", battleCamOrgRot.eulerAngles, "islocal", true, "time", TRANSITION_CAM_SEC, "easetype", iTween.EaseType.easeOutQuart));

            // Fade終了待ち
            while (isWait)
            {
                yield return 0;
            }
        }

        if (onEnd != null)
        {
            onEnd();
        }
        // Destroying the bundle also removes any effect copy that fell back to being its child.
        Destroy(gameObject);
    }

    /// <summary>
    /// Unlike _PlayRoutine, this variant never checks IsChangeCameraPosForAnim and never shows a
    /// skip button; the UI is hidden by zooming the GUI camera instead of moving the UI camera.
    /// </summary>
    private IEnumerator _PlayRoutineZeroPosition(Action onEnd, bool isAutoDestroy)
    {
        bool isWait = true;

        GameManager gameMgr = GameManager.I;
        QuizManager quizMgr = QuizManager.I;

        // GameManager の子とする.
        base.transform.parent = gameMgr.transform;

        // 座標設定
        base.transform.position = Vector3.zero;

        // 演出のカメラがあったら、デッキに外部カメラとして設定する.
        var cameraList = base.gameObject.GetComponentsInChildren<Camera>(true);
        // Only the first Camera under the bundle, inactive ones included, is passed to the deck.
        // It is reset after playback only if DeckManager.IsValid().
        if (cameraList != null && cameraList.Length > 0)
        {
            var exCamera = cameraList[0];
            if (exCamera != null)
            {
                DeckManager.I.SetExternalCamera(exCamera);
            }
        }

        // 上からスライドで全消しアニメーション再生.
        isWait = true;
        // The quiz UI is hidden one of two ways, and the matching return call further down uses
        // the same flag, so the chosen pair always match.
        if (m_isUseHideMoveAllBattleUI)
        {
            quizMgr.HideMoveAllUiInBattle(true, 0.3f, 0f, DeckManager.DeckHideType.OffScreen);
        }
        else
        {
            quizMgr.MoveWindowForSpecialSkill(true);
        }
        // The coroutine waits for the 0.5 s GUI zoom before disabling the cameras. If escape is
        // disabled, the callback fires at once and the wait ends on its first check.
        EscapeBattleUI(() =>
        {
            isWait = false;
        });
        while (isWait == true)
        {
            yield return 0;
        }

        // カメラ設定
        gameMgr.BattleCamera.gameObject.SetActive(false);
        // Here the battle camera and the dialog camera are turned off only for the span of the
        // animation.
        gameMgr.UICameraDialog.gameObject.SetActive(false);
        EX2D_GUIController.I.DisableSoftwareReset();

        // アニメーション再生処理.
        if (m_animBundleCtrl != null)
        {
            m_animBundleCtrl.gameObject.SetActive(true);
            isWait = true;
            m_animBundleCtrl.Play(() =>
            {
                isWait = false;
            });
            // As in _PlayRoutine, Skip only ends this wait; effects and UI restoration still
            // follow.
            while (isWait == true && m_isSkipInput == false)
            {
                yield return 0;
            }
        }

        // アニメーション完了直後のイベント通知
        if (m_onCompleteAnimator != null)
        {
            m_onCompleteAnimator();
        }

        // エフェクトの再生
        if (m_effectObject != null)
        {
            effectInstance = Instantiate(m_effectObject) as GameObject;
            if (BattleField.I != null)
            {
                effectInstance.transform.parent = BattleField.I.gameObject.transform;
            }
            else
            {
                effectInstance.transform.parent = transform;
            }

            effectInstance.transform.localPosition = Vector3.zero;
        }

        // エフェクトの再生
        if (m_camEffectObject != null)
        {
            camEffectInstance = Instantiate(m_camEffectObject) as GameObject;
            if (GameManager.I.BattleCamera != null)
            {
                camEffectInstance.transform.parent = GameManager.I.BattleCamera.gameObject.transform;
            }
            else
            {
                camEffectInstance.transform.parent = transform;
            }

            camEffectInstance.transform.localPosition = Vector3.zero;
        }

        // ゲームオブジェクトの破棄
        if (m_animBundleCtrl != null && IsDontDestroyAnimBundleCtrl == false)
        {
            Destroy(m_animBundleCtrl.gameObject);
        }

        // カメラ設定を戻す
        gameMgr.BattleCamera.gameObject.SetActive(true);
        gameMgr.UICameraDialog.gameObject.SetActive(true);
        EX2D_GUIController.I.EnableSoftwareReset();
        // The external camera set at the start is cleared only when the deck manager is still
        // valid.
        if (DeckManager.IsValid())
        {
            DeckManager.I.ResetExternalCamera();
        }

        // エフェクトもあったら足して追加
        if (effectInstance != null)
        {
            effectInstance.SetActive(true);
        }
        // カメラエフェクトもあったら足して追加
        if (camEffectInstance != null)
        {
            camEffectInstance.SetActive(true);
        }

        // 上からスライドで全出しアニメーション再生.
        isWait = true;
        // The UI is shown again with the call that matches the hide step, then the coroutine waits
        // for ReturnBattleUI's callback before calling onEnd.
        if (m_isUseHideMoveAllBattleUI)
        {
            quizMgr.HideMoveAllUiInBattle(false, 0.3f, 0f, DeckManager.DeckHideType.OffScreen);
        }
        else
        {
            quizMgr.ReturnDeckByFinishSupporterAction();
        }
        ReturnBattleUI(() =>
        {
            isWait = false;
        });
        while (isWait == true)
        {
            yield return 0;
        }

        // コールバック.
        if (onEnd != null)
        {
            onEnd();
        }

        // 自分を破棄.
        if (isAutoDestroy)
        {
            // Effect copies that fell back to being children of this bundle go with it here. With
            // auto-destroy off they stay as long as the bundle does.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Returns without doing anything when skipping is disabled, so neither the button nor the
    /// time-scale change happens in that case.
    /// </summary>
    private void _CreateSkipUI(Camera targetCamera)
    {
        if (m_enableSkip == false)
        {
            return;
        }
        // The button is placed at a fixed offset from the camera's world position: 180 right, 376
        // up and 100 forward.
        Vector3 diffPos  = new Vector3(180f , 376f, 100f);
        m_skipUI = Instantiate(Resources.Load("Prefabs/Battle/Supporter/SkipButton")) as GameObject;
        Transform skipTransform   = m_skipUI.transform;
        Transform cameraTransform = targetCamera.transform;
        skipTransform.parent  = gameObject.transform;
        skipTransform.position  = cameraTransform.position + diffPos;

        EX2D_Button button = m_skipUI.GetComponent<EX2D_Button>();
        if (button != null)
        {
            button.CallBackClass  = gameObject;
            // The button calls back by method name on this object, so renaming _OnPressedSkipUI
            // would break the skip.
            button.MethodToInvoke = "_OnPressedSkipUI";
        }

        // Time-scale handling is switched off while the button exists. _DestroySkipUI switches it
        // back on.
        TimeScaleController.I.UpdateSetting(false);
    }

    private void _DestroySkipUI()
    {
        if (m_skipUI != null)
        {
            Destroy(m_skipUI);
            m_skipUI = null;
        }

        TimeScaleController.I.UpdateSetting(true);
    }

    private void _OnPressedSkipUI(EX2D_Button button)
    {
        Skip();
    }

    /// <summary>
    /// Decides whether the camera-transition path runs. It returns false when there is no
    /// GameManager or current step, for the KILL_REWARD area type, and for the CPC, HAGAN_PANIC and
    /// GATLIN play types.
    /// </summary>
    private bool IsChangeCameraPosForAnim()
    {
        // イベントの種類によってはカメラ移動演出を使わない
        GameManager instance = GameManager.I;
        if (instance == null) return false;

        QuestStepData questStepData = instance.GetCurrentQuestStepData();
        if (questStepData == null) return false;
        if (questStepData.eventInfo != null)
        {
            switch (questStepData.eventInfo.eventAreaType)
            {
                case Consts.EVENT_AREA_TYPE.KILL_REWARD:
                    return false;
            }

            switch (questStepData.eventInfo.eventDungeonPlayType)
            {
                case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:
                case Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC:
                case Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN:
                    return false;
            }
        }
        // A step without eventInfo, or with any other area and play type, takes the transition
        // path.
        return true;
    }

    // UIをカメラ移動で画面外に移動させる
    public void EscapeBattleUI(Action onEnd)
    {
        // UIのカメラの移動を無効にしている場合.
        if (m_isDisableEscapeUICameraMove == true)
        {
            // 呼出し指定がある場合にはそのコールバックを呼ぶ.
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        // Setting this flag is what later allows ReturnBattleUI to undo the zoom; without it
        // ReturnBattleUI returns immediately.
        m_isEscapeUI = true;

        // The current size is read right before zooming, so calling this twice without a return in
        // between would record the already shrunk size.
        guiCameraDefaultSize = EX2D_GUIController.I.GUICamera.orthographicSize;

        // The onupdate target is looked up by name by iTween on this GameObject, so
        // OnUpdateUICameraRemove must keep its name and float parameter.
        iTween.ValueTo(gameObject, iTween.Hash("from", guiCameraDefaultSize, "to", guiCameraDefaultSize * m_escapeOrtho, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad, "onupdate", "OnUpdateUICameraRemove", "oncomplete", onEnd, "absoluteapply", true, "absolutecomplete", true));
    }

    // UIを戻す
    public void ReturnBattleUI(Action onEnd, float time = 0.5f)
    {
        // UIをカメラ移動で画面外に移動していない場合
        if (m_isEscapeUI == false)
        {
            // 戻す場合にスキップされるため
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        m_isEscapeUI = false;

        // A positive time tweens back with ease-out. Zero or less snaps the size back straight
        // away.
        if (time > 0.0f)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", guiCameraDefaultSize * m_escapeOrtho, "to", guiCameraDefaultSize, "time", time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateUICameraRemove", "oncomplete", onEnd, "absoluteapply", true, "absolutecomplete", true));
        }
        else
        {
            OnUpdateUICameraRemove(guiCameraDefaultSize);
        }
    }

    /// <summary>
    /// Tweens the background multiply colour between the two colours, then calls RemoveBattleMap by
    /// name on this object when it completes.
    /// </summary>
    protected void ChangeBgColor(Color fromColor, Color toColor, float finishTime)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", fromColor, "to", toColor, "time", finishTime, "onupdate", "OnUpdateSendMulBGColor", "oncomplete", "RemoveBattleMap", "oncompletetarget", gameObject, "absoluteapply", true, "absolutecomplete", true));
    }

    /// <summary>
    /// Waits finishTime seconds, then tweens from fromColor back to GameManager.defaultMulBGColor
    /// over delayTime seconds.
    /// </summary>
    protected void ReturnBgColor(Color fromColor, float finishTime, float delayTime)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", fromColor, "to", GameManager.I.defaultMulBGColor, "delay", finishTime, "time", delayTime, "onupdate", "OnUpdateSendMulBGColor", "absoluteapply", true));
    }

    /// <summary>
    /// These private methods receive per-frame values from iTween's onupdate and oncomplete by
    /// method name, and must keep their names and parameter types.
    /// </summary>
    private void OnUpdateUICameraRemove(float cameraSize)
    {
        EX2D_GUIController.I.GUICamera.orthographicSize = cameraSize;
    }

    private void OnUpdateSendMulBGColor(Color col)
    {
        GameManager.I.mulBGColor = col;
    }

    private void RemoveBattleMap()
    {
        BattleField.I.HideBattleField();
    }

    /// <summary>
    /// Takes one event string holding several commands separated by '|'. Each command is chosen by
    /// its prefix and passed in full to its handler, and empty input does nothing.
    /// </summary>
    private void OnRecvValueString(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }

        string[] scriptTextArray = value.Split('|');

        foreach (string scriptText in scriptTextArray)
        {
            // For example "SE-12|CAMSHAKE-50-30" plays sound 12, then shakes the battle camera by
            // 0.5 for about 1.0 s. Commands with unknown prefixes are ignored.
            if (0 == scriptText.IndexOf("CAMSHAKE"))
            {
                EventFuncCameraShake(scriptText);
            }
            else if (0 == scriptText.IndexOf("USE"))
            {
                EventFuncPlayUniqueSE(scriptText);
            }
            else if (0 == scriptText.IndexOf("SE"))
            {
                EventFuncPlaySE(scriptText);
            }
            else if (0 == scriptText.IndexOf("BGCOLOR"))
            {
                EventFuncBgColor(scriptText);
            }
            else if (0 == scriptText.IndexOf("ADDASSET"))
            {
                EventFuncAddAssetPlay(scriptText);
            }
            else if (0 == scriptText.IndexOf("SPACTION"))
            {
                EventSpAction(scriptText);
            }
        }
    }

    /// <summary>
    /// Expects "CAMSHAKE-amount-duration". Fewer parts do nothing, and fields that are not numbers
    /// make float.Parse throw.
    /// </summary>
    private void EventFuncCameraShake(string scriptText)
    {
        string[] scriptTextArray = scriptText.Split('-');
        if (scriptTextArray.Length < 3)
        {
            return;
        }

        // The amount is divided by 100 and the duration scaled by about 1/30, so "CAMSHAKE-50-30"
        // gives a local x/y shake of 0.5 over roughly 1.0 s.
        float quake = (float.Parse(scriptTextArray[1]) / 100f);
        float time = (float.Parse(scriptTextArray[2]) * 0.033333335f);

        iTween.ShakePosition(GameManager.I.BattleCamera.gameObject, iTween.Hash("x", quake, "y", quake, "islocal", true, "time", time, "absoluteapply", true));
    }

    /// <summary>
    /// Expects "USE-n" with n above zero. The clip name is zero-padded to four digits, so n = 7
    /// looks up "RSE_0007" in the SE resource holder.
    /// </summary>
    private void EventFuncPlayUniqueSE(string scriptText)
    {
        string[] scriptTextArray = scriptText.Split('-');
        if (scriptTextArray.Length < 2)
        {
            return;
        }

        int num = int.Parse(scriptTextArray[1]);
        if (num <= 0)
        {
            return;
        }

        string name = string.Format("RSE_{0,0:D4}", num);

        AudioClip soundObject = null;
        if (soundObject == null)
        {
            ResourceHolder resourceHolder = GameManager.I.ResourceHolderSe;
            if (resourceHolder == null)
            {
                return;
            }

            // A missing holder or an unknown name ends silently without playing anything.
            if (!resourceHolder.IsContains(name))
            {
                return;
            }

            soundObject = (AudioClip)resourceHolder.Load(name);
        }

        if (soundObject != null)
        {
            SoundManager.I.PlaySE(soundObject);
        }
    }

    /// <summary>
    /// Plays an enum sound from "SE-id[-loop[-flag]]". Ids outside 0 through 181 are dropped, and
    /// non-numeric fields make int.Parse throw.
    /// </summary>
    private void EventFuncPlaySE(string scriptText)
    {
        string[] scriptTextArray = scriptText.Split('-');
        if (scriptTextArray.Length < 2)
        {
            return;
        }

        SoundManager.SE se = (SoundManager.SE)int.Parse(scriptTextArray[1]);

        if ((int)se < 0 || 182 <= (int)se)
        {
            return;
        }
        
        // With four or more parts, a loop value of 999 leaves loopFlag at -1, and any other value
        // is passed through as is. If the fourth value is above 0 and the sound is already
        // playing, nothing is played.
        if (scriptTextArray.Length > 3)
        {
            int loopFlag = -1;
            int loopFlagVal = int.Parse(scriptTextArray[2]);
            if (loopFlagVal != 999)
            {
                loopFlag = loopFlagVal;
            }

            bool dontPlay = true;
            int isDontPlayingPlaySE = int.Parse(scriptTextArray[3]);
            // For example "SE-5-999-1" while sound 5 is playing plays nothing, while "SE-5-2-0"
            // always plays it with loop value 2 and the third argument true.
            if(isDontPlayingPlaySE > 0 && SoundManager.I.IsPlayingSE(se))
            {
                dontPlay = false;
            }

            if(dontPlay == true)
            {
                SoundManager.I.PlaySE(se, loopFlag, true);
            }
        }
        else if (scriptTextArray.Length < 3)
        {
            // The two- and three-part forms only play when the same sound is not already playing;
            // the three-part form also passes its loop value.
            if (!SoundManager.I.IsPlayingSE(se))
            {
                SoundManager.I.PlaySE(se);
            }
        }
        else
        {
            int loopFlag = int.Parse(scriptTextArray[2]);

            if (!SoundManager.I.IsPlayingSE(se))
            {
                SoundManager.I.PlaySE(se, loopFlag);
            }
        }
    }

    /// <summary>
    /// Expects "BGCOLOR-in-wait-out-r-g-b" with at least seven parts. The three times are scaled by
    /// about 1/30 and the colour parts divided by 255.
    /// </summary>
    private void EventFuncBgColor(string scriptText)
    {
        string[] scriptTextArray = scriptText.Split('-');
        if (scriptTextArray.Length < 7)
        {
            return;
        }

        float time = (float.Parse(scriptTextArray[1]) * 0.033333335f);
        float wait = (float.Parse(scriptTextArray[2]) * 0.033333335f);
        float revertTime = (float.Parse(scriptTextArray[3]) * 0.033333335f);

        // Starting from Color.black keeps alpha at 1, since only r, g and b are overwritten.
        Color targetColor = Color.black;
        targetColor.r = (float.Parse(scriptTextArray[4]) / 255f);
        targetColor.g = (float.Parse(scriptTextArray[5]) / 255f);
        targetColor.b = (float.Parse(scriptTextArray[6]) / 255f);

        GameManager instanceGM = GameManager.I;
        Hashtable hash = iTween.Hash("from", instanceGM.defaultMulBGColor, "to", targetColor, "time", time, "onupdate", "OnUpdateSendMulBGColor", "absoluteapply", true);
        iTween.ValueTo(gameObject, hash);

        // The return tween is delayed by wait plus time. With "BGCOLOR-15-30-15-255-0-0" the
        // colour goes to red over 0.5 s, holds 1.0 s, then returns to the default over 0.5 s.
        hash = iTween.Hash("from", targetColor, "to", instanceGM.defaultMulBGColor, "delay", wait + time, "time", revertTime, "onupdate", "OnUpdateSendMulBGColor", "absoluteapply", true);
        iTween.ValueTo(gameObject, hash);
    }

    private void EventFuncAddAssetPlay(string scriptText)
    {
        // Only the bare word "ADDASSET" is accepted; any suffix makes the command a no-op.
        if (scriptText != "ADDASSET")
        {
            return;
        }

        // The asset comes from the holder registered under m_additionalAssetName. A missing holder
        // or resource ends without spawning anything.
        ResourceHolder holder = SupporterResourceManager.I.GetBattleActionResHolder(m_additionalAssetName);
        if (holder == null)
        {
            return;
        }

        UnityEngine.Object resource = holder.Resource;
        if (resource == null)
        {
            return;
        }

        GameObject content = (GameObject)Instantiate(resource);
        Transform transformContent = content.transform;

        // エフェクトに対する音量ボリュームの適用
        VoteResultEffAudioCtrl voiceController = content.AddComponent<VoteResultEffAudioCtrl>();

        // バトルボイスかどうかを判定するフラグをセットする
        voiceController.AsBattleVoice = true;

        transformContent.parent = gameObject.transform;
        transformContent.localPosition  = Vector3.zero;
        // The extra asset sits at the bundle's origin, or 300 lower when Awake raised the bundle,
        // which keeps it at the unshifted height.
        if (m_isAdjustBundleGlobalPos)
        {
            transformContent.localPosition  = new Vector3(0, -UI_CAMERA_TMP_ADJUST_GLOBAL_POS_Y, 0);
        }
        transformContent.localScale     = Vector3.one;
    }

    private void EventSpAction(string str)
    {
        if (m_onSPAction != null)
        {
            // The callback gets every '-' field, with "SPACTION" at index 0; nothing is split or
            // parsed when no callback is set.
            string[] scriptTextArray = str.Split('-');
            m_onSPAction(scriptTextArray);
        }
    }

    /// <summary>
    /// Both queries pass the Animator found in Awake or given to SetAnimator straight to Utils.
    /// </summary>
    public float GetAnimationLength()
    {
        return Utils.GetAnimationLength(m_animator);
    }

    public float GetCurrentAnimationTime()
    {
        return Utils.GetCurrentAnimationTime(m_animator);
    }
}
