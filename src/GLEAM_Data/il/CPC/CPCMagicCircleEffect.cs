/*
 * Plays the In, Loop and Out clips of a magic-circle effect, and switches its parts between scaled
 * and unscaled time. Initialize must run first. It takes the first child Animation, moves the
 * whole hierarchy to the "3DUI" layer, and under "Root_Rotation" collects the rotation components,
 * including inactive ones. It also adds an unscaled-time component to each direct child that has a
 * ParticleSystem. PlayAnimation then applies one time mode to the Animation and to every collected
 * particle and rotation component before starting the clip.
 */
using UnityEngine;

public class CPCMagicCircleEffect : MonoBehaviour {
    public enum Anim {
        In, // Mhj_In
        Loop, // Mhj_Loop
        Out, // Mhj_Out

        Max,
    }

    /// <summary>
    /// Order must match Anim, whose value is used as the index; Max only counts the entries and has
    /// no clip.
    /// </summary>
    private static readonly string[] ANIMATION_NAMES = {
        "SPT0110_CPC_Mhj_In", // 0 Anim.In
        "SPT0110_CPC_Mhj_Loop", // 1 Anim.Loop
        "SPT0110_CPC_Mhj_Out", // 2 Anim.Out
    };

    private Animation m_animation = null;
    private AnimationUnscaledTimeScale m_animationUnscale = null;

    private System.Collections.Generic.List<ParticleSystemUnscaledTimeScale> m_particleUnscaleList = new System.Collections.Generic.List<ParticleSystemUnscaledTimeScale>();
    private System.Collections.Generic.List<Eff_RotateThis> m_rotationObjList = new System.Collections.Generic.List<Eff_RotateThis>();

    public bool IsActive {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public void Initialize() {
        // 初期化
        m_animation = GetComponentInChildren<Animation>();

        // 全てのオブジェクトを3DUIレイヤーにする
        Utils.SetLayerChildren(this.gameObject, "3DUI");

        // Without "Root_Rotation" both lists stay empty, and PlayAnimation changes only the
        // Animation's timing.
        Transform transformRoot = m_animation.transform.FindChild("Root_Rotation");
        if (transformRoot != null) {
            m_rotationObjList.AddRange(transformRoot.GetComponentsInChildren<Eff_RotateThis>(true));

            var childCount = transformRoot.childCount;
            // Only direct children are checked for a ParticleSystem; deeper descendants get no
            // unscaled component.
            for (int i = 0; i < childCount; i++) {
                var childTransform = transformRoot.GetChild(i);
                if (childTransform.GetComponent<ParticleSystem>() != null) {
                    var unscale = childTransform.gameObject.AddComponent<ParticleSystemUnscaledTimeScale>();
                    if (unscale != null) {
                        m_particleUnscaleList.Add(unscale);
                    }
                }
            }
        }
    }

    public void PlayAnimation(Anim animId, bool isCrossFade, bool isUnscaledTime, System.Action onComplete = null) {
        // 時間スケール計算に関するコンポーネントを再設定
        if (isUnscaledTime) {
            // objectがnull、componentがnull
            if (m_animationUnscale == null && (null == m_animation.gameObject.GetComponent<AnimationUnscaledTimeScale>())) {
                m_animationUnscale = m_animation.gameObject.AddComponent<AnimationUnscaledTimeScale>();
            }
        } else {
            // Switching back to scaled time removes only the component that this class added.
            if (m_animationUnscale != null) {
                Destroy(m_animationUnscale);
                m_animationUnscale = null;
            }
        }

        int count;
        // パーティクル
        count = m_particleUnscaleList.Count;
        for (int index = 0; index < count; ++index) {
            ParticleSystemUnscaledTimeScale unscale = m_particleUnscaleList[index];
            unscale.IsUnscaledTime = isUnscaledTime;
        }

        // 回転
        count = m_rotationObjList.Count;
        for (int index = 0; index < count; ++index) {
            Eff_RotateThis rotate = m_rotationObjList[index];
            rotate.isUnscaledTime = isUnscaledTime;
        }

        // The onComplete callback is passed through unchanged, and the clip is chosen by the enum
        // value.
        Utils.PlayAnimation(m_animation, ANIMATION_NAMES, (int)animId, isCrossFade, 0.0f, onComplete);
    }
}
