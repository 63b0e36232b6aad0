/*
 * Shared base for single-QTE counter attacks. Initialize loads the effect asset, swaps in its
 * camera and zooms the GUI camera, and Run waits for the effect and for subclass actions before
 * restoring the zoom. Action strings received through EventSpAction are split on '-' and passed to
 * the subclass's OnAction; without an effect, Run issues a single all-targets command itself.
 * OnDestroy removes the effect, re-enables the battle camera and releases the chain display.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SingleQTECounterAttackBase : AEVListenerBase
{
    protected static readonly string MAIN_ASSET_KEY = "a";

    protected SingleQteData m_qteData;
    protected GameObject m_effectObj;
    protected Animator m_effectAnimator;
    protected Animation m_effectAnimation;
    /// <summary>
    /// Holds the GUI camera size saved by Initialize; Run restores it on both paths.
    /// </summary>
    private float m_guiCameraDefaultSize;
    private GameObject m_chainObj;

    public virtual void Initialize(SingleQteData qteData)
    {
        m_qteData = qteData;

        CreateMainAsset();

        m_guiCameraDefaultSize = EX2D_GUIController.I.GUICamera.orthographicSize;
        // The saved size must be read before this change, or Run would restore the shrunken value.
        EX2D_GUIController.I.GUICamera.orthographicSize = m_guiCameraDefaultSize * 0.58f;
    }

    /// <summary>
    /// Subclasses must be initialized first, since both paths rely on the asset and the camera size
    /// saved by Initialize.
    /// </summary>
    public virtual System.Collections.IEnumerator Run()
    {
        if (m_effectObj != null) {
            yield return StartCoroutine(WaitEffectAnimation());

            EX2D_GUIController.I.GUICamera.orthographicSize = m_guiCameraDefaultSize;

        } else {
            //エフェクトがないなら指定した関数が自動で呼ばれる
            OnAction(new string[]{ "SPACTION","0" });

            EX2D_GUIController.I.GUICamera.orthographicSize = m_guiCameraDefaultSize;
        }
    }

    /// <summary>
    /// Returns false at the first missing piece: asset name, key, holder list or entry. m_effectObj
    /// then stays null and every later step uses its no-effect path.
    /// </summary>
    protected bool CreateMainAsset()
    {
        if (!m_qteData.otherAssetNames.ContainsKey(MAIN_ASSET_KEY)) {
            return false;
        }

        string key = Utils.MakeSingleQteEffectString(m_qteData.otherAssetNames[MAIN_ASSET_KEY]);

        if (string.IsNullOrEmpty(key)) {
            return false;
        }

        if (BattleSkillManager.I.SkillHolderList == null) {
            return false;
        }

        if (!BattleSkillManager.I.SkillHolderList.ContainsKey(key)) {
            return false;
        }

        m_effectObj = Instantiate(BattleSkillManager.I.SkillHolderList[key].Resource) as GameObject;
        m_effectObj.transform.parent = transform;

        VoteResultEffAudioCtrl audioCtrl = m_effectObj.AddComponent<VoteResultEffAudioCtrl>();

        if (audioCtrl != null) {
            audioCtrl.IsSetupSETimeScalePitch = true;
            audioCtrl.AdjustVolume();
        }

        Utils.AttachNotifyObject(m_effectObj, gameObject, true);

        Camera cam = m_effectObj.GetComponentInChildren<Camera>();

        if (cam != null) {
            // A camera inside the effect is registered with the deck and post-effect systems and
            // has the special-skill layer removed from its culling mask.
            DeckManager.I.SetExternalCamera(cam);

            PostEffectController.I.Register(cam);

            Utils.DisableCullingMaskForSpecialSkillLayer(cam);
        }

        // The battle camera stays off until OnDestroy turns it back on.
        GameManager.I.BattleCamera.gameObject.SetActive(false);

        m_effectAnimator = m_effectObj.GetComponentInChildren<Animator>();
        m_effectAnimation = m_effectObj.GetComponentInChildren<Animation>();

        return true;
    }

    protected void SetupChainObject()
    {
        var battleUI = GameManager.I.battleUI.GetComponent<BattleUI>();

        m_chainObj = battleUI.continuityCollectNum;

        // With no combo yet, the chain icon is prepared without its animation before the shared
        // chain object is handed over and hidden.
        if (QuestManager.I.comboNum <= 0) {
            battleUI.SetupChainIconWithoutAnim();
        }

        BattleSkillManager.I.SetChainObject(m_chainObj,0.58f);
        BattleSkillManager.I.HideChainIcon();
    }

    protected void AddChain(int addChainNum)
    {
        // The combo is checked before adding, so adding from zero leaves the icon hidden.
        if (QuestManager.I.comboNum > 0) {
            BattleSkillManager.I.ShowChainIcon();
        }

        QuestManager.I.AddComboNum(addChainNum, true);
    }

    /// <summary>
    /// With an Animator, waits until layer 0 reaches the Idle state; with only an Animation, waits
    /// until it stops playing. It then waits for the subclass's pending actions.
    /// </summary>
    protected System.Collections.IEnumerator WaitEffectAnimation()
    {
        if (m_effectAnimator != null) {
            while (!m_effectAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
                yield return null;
            }

        } else if (m_effectAnimation != null) {
            while (m_effectAnimation.isPlaying) {
                yield return null;
            }
        }
        //待機
        while (IsPlayingAction) {
            yield return null;
        }
    }

    protected override void EventSpAction(string str)
    {
        // Example: "SPACTION-2-1.5" becomes {"SPACTION","2","1.5"}.
        string[] commands = str.Split('-');

        OnAction(commands);
    }
    
    protected abstract void OnAction(string[] commands);
    protected abstract bool IsPlayingAction {
        get;
    }

    protected override void OnDestroy()
    {
        Utils.SafeDestroy(ref m_effectObj);

        if (GameManager.I.BattleCamera != null) {
            GameManager.I.BattleCamera.gameObject.SetActive(true);
        }

        // The chain object is released only if SetupChainObject ran.
        if (m_chainObj != null) {
            BattleSkillManager.I.ReleaseChainObject();
        }
    }

    /// <summary>
    /// Uses the first clip of Animator layer 0, otherwise the Animation's default clip, and gives 0
    /// when neither exists.
    /// </summary>
    protected float GetAnimationLength()
    {
        if (m_effectAnimator != null) {
            AnimationInfo[] infos = m_effectAnimator.GetCurrentAnimationClipState(0);

            if (infos.Length > 0) {
                return infos[0].clip.length;
            }

        } else if (m_effectAnimation != null && m_effectAnimation.clip != null) {
            return m_effectAnimation.clip.length;
        }

        return 0f;
    }

    protected float GetCurrentAnimationTime()
    {
        if (m_effectAnimator != null) {
            AnimatorStateInfo info = m_effectAnimator.GetCurrentAnimatorStateInfo(0);

            // Converts the normalized state time into seconds using the first clip's length.
            return GetAnimationLength() * info.normalizedTime;

        } else if (m_effectAnimation != null) {
            // Returns the time of the first state whose clip is playing, and 0 when none is.
            foreach (AnimationState state in m_effectAnimation) {
                if (m_effectAnimation.IsPlaying(state.clip.name)) {
                    return state.time;
                }
            }
        }

        return 0f;
    }
}
