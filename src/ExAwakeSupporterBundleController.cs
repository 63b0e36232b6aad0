/*
 * Plays a two-stage skill presentation from two loaded resources: an optional cut-in prefab, then
 * a skill prefab whose animation sends text events to this object. Setup stores the supporter and
 * both resources, and Play then starts _PlayRoutine. The routine shows the cut-in with one random
 * break pattern over a screen capture, and swaps the battle cameras for the skill bundle's own
 * cameras. It runs the skill animation until it ends or Skip sets m_isSkipInput, then destroys the
 * bundle, restores cameras, field and background colour, fades back from white and calls onEnd.
 * While the skill plays, OnRecvValueString routes each event token to a handler for sound, shake,
 * colour, post effects, blur, damage notices or texture swaps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// EXAwakeSupporter, C_EXスキル演出AssetBundleを制御するクラス
/// </summary>
public class ExAwakeSupporterBundleController : MonoBehaviour
{
    #region field

    //---Private---
    private const float TRANSITION_CAM_SEC = 0.8f;                         // カットインからスキルまでの遷移のカメラ処理時間
    private const float TRANSITION_FADE_SEC = 0.7f;                        // カットインからスキルまでの遷移のフェード処理時間
    private const float UI_CAMERA_TMP_ADJUST_GLOBAL_POS_Y = 300f;

    /// <summary>
    /// アタッチ時にインスペクタから設定
    /// </summary>
    [SerializeField]
    private EX2D_Button m_skipButton;       // スキップボタン
    /// <summary>
    /// Optional. When it is null, the routine skips the closing white fade and calls onEnd as soon
    /// as the battle view is restored.
    /// </summary>
    [SerializeField]
    private ExAwakeSupporterInternalFader m_fader; // フェードアウト

    /// <summary>
    /// 実行時関連
    /// </summary>
    private GameObject m_cutInBundleObject;                                // cutInAssetBundle
    /// <summary>
    /// _PlayRoutine instantiates a new skill bundle only while this is null, and SafeDestroy sets
    /// it back to null at the end. EventFuncBgColor returns early when it is null, and its colour
    /// tweens live on this object.
    /// </summary>
    private GameObject m_skillBundleObject;                                // skillAssetBundle
    /// <summary>
    /// Either resource may be null. In that case _PlayRoutine does not instantiate that stage.
    /// </summary>
    private ResourceHolder m_cutInResource = null;                         // cutIn Resource（Bundleから取得）
    private ResourceHolder m_skillResource = null;                         // skill Resource（Bundleから取得）
    private AnimationBundleController m_cutInAnimCtrl;                     // カットイン 演出制御オブジェクト
    private AnimationBundleController m_skillAnimCtrl;                     // スキル 演出制御オブジェクト
    /// <summary>
    /// Play clears this and Skip sets it. It is polled only in the skill wait loop, so a skip takes
    /// effect on the next frame of that loop.
    /// </summary>
    private bool m_isSkipInput;                                            // Skip入力を受け付けたか
    /// <summary>
    /// Read only in the cut-in end callback, where it decides whether the skip button is
    /// re-enabled.
    /// </summary>
    private bool m_enableSkip;
    private ExAwakeSupporter m_exAwakeSupporter;    // C_EXサポーター
    private GameObject m_captureObject;             // キャプチャした時に作ったオブジェクト
    /// <summary>
    /// Filled by GraphicsUtils.SetPostEffectSetting from the skill bundle. ResetPostEffect removes
    /// each entry from PostEffectController and sets the list to null, so a second call does
    /// nothing.
    /// </summary>
    private List<PostEffectBase> m_entryPostEffectList; // 飛んできたポストエフェクトリスト
    /// <summary>
    /// Renderer.materials returns per-renderer material instances, so MATTEX texture swaps change
    /// only this bundle's renderers. The list is cleared each time a skill bundle is instantiated.
    /// </summary>
    private readonly List<Material> m_materialList = new List<Material>();         // Bundle内Materialリスト（テクスチャの変更に使用）
    /// <summary>
    /// Holds transforms under the skill bundle whose names start with LOCATOR_BLUR. A BLUR event
    /// finds its anchor by matching the prefix plus the name sent in the event.
    /// </summary>
    private List<Transform> m_blurLocatorList = new List<Transform>();     // ブラーロケータリスト
    /// <summary>
    /// Maps an int key to an inactive template effect. GetAfterPlayEffect clones the template on
    /// request, and MakeAfterPlayEffectDict replaces the whole dictionary.
    /// </summary>
    Dictionary<int, GameObject> m_afterPlayEffectDict = new Dictionary<int, GameObject>(); // 演出後再生オーバーライドエフェクト辞書
    #endregion

    #region const variable

    /// <summary>
    /// Name prefixes are tested with IndexOf(...) == 0, so a name must start with the text, not
    /// just contain it.
    /// </summary>
    private static readonly string LOCATOR_BLUR = "locator_blur_";
    private static readonly string BREAK_PATTERN = "BreakScreen";
    private static readonly string BREAK_SCREEN_MATERIAL = "BREAK_SCREEN_MATERIAL";
    /// <summary>
    /// A bundle camera with exactly this object name becomes DeckManager's external UI camera, and
    /// the battle UICamera is turned off while it is in use.
    /// </summary>
    private static readonly string EXTERNAL_UI_CAMERA = "EXTERNAL_UI_CAM";  // ExAwake演出でDeckManagerのカメラを入れ替える対象とする名前
    private static readonly string AFTER_PLAY_EFFECT_LIST = "AFTER_PLAY_EFFECT_LIST";       // 演出後再生オーバーライドエフェクトリストの親オブジェクト
    /// <summary>
    /// A child of the AFTER_PLAY_EFFECT_LIST object whose name starts with this becomes an
    /// after-play effect.
    /// </summary>
    private static readonly string PREFIX_AFTER_PLAY_EFFECT_CHAIN_SLASH = "ChainSlash";     // 必殺攻撃の演出後再生オーバーライドエフェクト

    #endregion
    #region methods

    /// <summary>
    /// Setup：初期化処理
    /// </summary>
    public void Setup(ExAwakeSupporter exAwakeSupporter, ResourceHolder cutInResource, ResourceHolder skillResource)
    {
        // Must run before Play. _PlayRoutine reads both resources, and the damage events forward
        // to the supporter; with a null supporter, DMGOCCUR and MULTIDMGOCCUR do nothing.
        m_exAwakeSupporter = exAwakeSupporter;
        m_cutInResource = cutInResource;
        m_skillResource = skillResource;
    }

    /// <summary>
    /// Skip: スキップ処理を行う
    /// </summary>
    public void Skip()
    {
        // Only sets the flag. The skill wait loop in _PlayRoutine sees it on its next frame and
        // moves on to teardown, even if the animation is mid-way.
        m_isSkipInput = true;
    }

    /// <summary>
    /// Play: 演出制御を行う
    /// </summary>
    /// <param name="delay"></param>
    /// <param name="onEnd"></param>
    public void Play(float delay, System.Action onEnd, bool isEnableSkip = true, System.Action onPost = null )
    {
        // スキップボタンを表示・非表示する
        m_enableSkip = isEnableSkip;
        // The button stays disabled from here until the cut-in's end callback re-enables it, and
        // only when isEnableSkip was true.
        if (m_skipButton != null)
        {
            m_skipButton.ButtonEnable = false;
        }
        // Software reset stays disabled until the skill stage ends, where _PlayRoutine enables it
        // again.
        EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
        m_isSkipInput = false;

        // The coroutine runs on this MonoBehaviour, so destroying or deactivating the object stops
        // it part way. On destruction, OnDestroy puts the battle cameras back.
        StartCoroutine(_PlayRoutine(delay, onEnd, onPost));
    }

    /// <summary>
    /// _PlayRoutine: Playから呼ばれるライン
    /// </summary>
    /// <param name="delay"></param>
    /// <param name="onEnd"></param>
    /// <returns></returns>
    private IEnumerator _PlayRoutine( float delay, System.Action onEnd, System.Action onPost )
    {
        // One flag shared in turn by the skill-end callback and the fade-end callback. Each wait
        // loop sets it true before starting its stage.
        bool isWait = true;
        GameManager gameMgr = GameManager.GetInstance();

        // 演出開始ディレイ
        if (0f < delay)
        {
            // Only a positive delay waits. Zero or a negative value starts the presentation in the
            // same frame.
            yield return new WaitForSeconds(delay);
        }

        // ポーズ中でも再生されるTweenに変更
        TimeScaleController.I.UpdateSetting(false);

        //---カットインの描画開始---//
        if (m_cutInBundleObject == null && m_cutInResource != null)
        {
            // 表示するブレイク・パターンを選択する
            m_cutInBundleObject = (GameObject)Instantiate(m_cutInResource.Resource);
            // Parenting under this object means destroying this controller also takes the cut-in
            // with it.
            m_cutInBundleObject.transform.parent = transform;

            GameObject playPatternObj = null;
            List<Transform> breakPatternList = new List<Transform>();
            // Iterating a Transform visits direct children only, so BreakScreen patterns must sit
            // right under the cut-in root.
            foreach (Transform child in m_cutInBundleObject.transform)
            {
                string objectName = child.name;
                if (objectName.IndexOf(BREAK_PATTERN) == 0)
                {
                    breakPatternList.Add(child);
                }
            }

            int patternNum = breakPatternList.Count;
            if (patternNum > 0)
            {
                // The int overload excludes the upper bound. For example, with 3 patterns it picks
                // 0, 1 or 2; that one is activated and the other two are deactivated.
                int playPattern = Random.Range(0, patternNum);
                for (int i = 0; i < patternNum; ++i)
                {
                    GameObject obj = breakPatternList[i].gameObject;
                    if (i == playPattern)
                    {
                        obj.SetActive(true);
                        playPatternObj = obj;
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                }
            }

            // 選択した演出で再生する
            if (playPatternObj != null)
            {
                // The controller goes on the chosen pattern, so only that pattern animates. With
                // no BreakScreen child, it goes on the whole cut-in instead.
                m_cutInAnimCtrl = playPatternObj.AddComponent<AnimationBundleController>();
            }
            else
            {
                m_cutInAnimCtrl = m_cutInBundleObject.AddComponent<AnimationBundleController>();
            }
            // The cut-in stays inactive while the break-screen materials are prepared and the
            // screen is captured. It is activated just before Play.
            m_cutInAnimCtrl.gameObject.SetActive(false);

            bool isCapture = false;
            var mats = new List<Material>();
            // The true argument includes inactive children, which is needed because the object was
            // just deactivated.
            var meshs = m_cutInAnimCtrl.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            for (int cnt = meshs.Length, i = 0; i < cnt; i++)
            {
                mats.AddRange(meshs[i].materials);
            }

            RenderTexture rTex = null;
            {
                int cnt = mats.Count;
                for (int i = 0; i < cnt; i++)
                {
                    // 割れる画面用マテリアルを検索
                    if (mats[i].name.Contains(BREAK_SCREEN_MATERIAL))
                    {
                        // The first break-screen material triggers the capture, and later matches
                        // reuse the same render texture. For example, with two such materials,
                        // only one CaptureObject is created and both show the same image.
                        if (rTex != null)
                        {
                            mats[i].mainTexture = (Texture)rTex;
                        }
                        else
                        {
                            // 割れる画面の再描画
                            m_captureObject = new GameObject("CaptureObject");
                            Transform trans = m_captureObject.transform;
                            trans.SetParent(transform);
                            Utils.InitTransform(trans);
                            // The capture is built from the battle camera and the UI camera, plus
                            // the field camera only while it is enabled.
                            ScreenCaptureRenderTexture s = m_captureObject.AddComponent<ScreenCaptureRenderTexture>();
                            List<Camera> cams = new List<Camera>();
                            cams.Add(gameMgr.BattleCamera);
                            cams.Add(gameMgr.UICamera);
                            if (gameMgr.FieldCamera.enabled)
                            {
                                cams.Add(gameMgr.FieldCamera);
                            }
                            s.Initialize(cams);
                            rTex = s.Capture(true);
                            mats[i].mainTexture = (Texture)rTex;
                            isCapture = true;
                        }
                        // Every break-screen material gets the screen-aspect tiling, whether or
                        // not it triggered the capture.
                        SetTilingAndOffsetByScreenSize(mats[i]);
                    }
                }
            }
            if (true == isCapture)
            {
                yield return null;                                             // キャプチャ処理が走るので1フレーム待つ
            }

            m_cutInAnimCtrl.gameObject.SetActive(true);
            // This call is not awaited: the routine goes straight on to the skill stage while the
            // cut-in plays. The callback destroys the cut-in and shows the skip button when
            // skipping is allowed.
            m_cutInAnimCtrl.Play(delegate()
            {
                Destroy(m_cutInBundleObject);
                m_cutInAnimCtrl = null;
                m_cutInBundleObject = null;

                // スキップボタンを表示
                if ( m_enableSkip && m_skipButton != null )
                {
                    m_skipButton.ButtonEnable = true;
                }
            }
            );
        }
        //---カットイン表示終了---//

        //---スキルの描画開始---//
        if (m_skillBundleObject == null && m_skillResource != null)
        {
            // ロケーター差し込み
            m_skillBundleObject = (GameObject)Instantiate(m_skillResource.Resource);
            // Parented like the cut-in, so OnDestroy and the end of the routine can remove it
            // through one field.
            m_skillBundleObject.transform.parent = transform;
            // Searches the whole hierarchy, including inactive objects, for blur locators and
            // after-play effect roots.
            Transform[] transList = m_skillBundleObject.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in transList)
            {
                string objectName = t.name;
                // A transform matching the blur prefix is never also checked for the after-play
                // prefix.
                if (objectName.IndexOf(LOCATOR_BLUR) == 0)
                {
                    m_blurLocatorList.Add(t);
                }
                else if (objectName.IndexOf(AFTER_PLAY_EFFECT_LIST) == 0)
                {
                    // Each matching root rebuilds the dictionary, so when several exist only the
                    // last one's entries can be reached.
                    MakeAfterPlayEffectDict(t.gameObject);
                }
            }

            // マテリアル差し替え用に"Skin Mesh Renderer"を格納
            SkinnedMeshRenderer[] skinnedMeshRenderers = m_skillBundleObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            // Cleared so that MATTEX events only ever touch materials of the current skill bundle.
            m_materialList.Clear();
            foreach (SkinnedMeshRenderer smr in skinnedMeshRenderers)
            {
                if (smr != null && smr.materials != null && smr.materials.Length > 0)
                {
                    foreach (Material mat in smr.materials)
                    {
                        if (mat != null)
                        {
                            m_materialList.Add(mat);
                        }
                    }
                }
            }
        }
        // Activated now, with its Animator frozen at speed 0. AnimationBundleController.Play
        // starts it later, once the cameras have been swapped.
        m_skillBundleObject.SetActive(true);
        // アニメーションを一時停止させる
        Animator skillBundleAnimator = m_skillBundleObject.GetComponent<Animator>(); // 再生後破棄のため一時停止のみ
        if (skillBundleAnimator != null)
        {
            skillBundleAnimator.speed = 0;
        }

        yield return null;                                          // 変更したアニメーションスピードが0の状態を反映させるために1フレーム待つ

        // Puts this object, and so both bundles parented to it, at the world origin before their
        // cameras take over.
        transform.position = Vector3.zero;

        //---演出中はカメラを演出内のものに切り替える---//
        Camera exUICamera = null;
        // Includes inactive cameras, so bundle cameras hand over to DeckManager even if they start
        // disabled.
        Camera[] cameraList = m_skillBundleObject.GetComponentsInChildren<Camera>(true);
        if (cameraList != null && cameraList.Length > 0)
        {
            int camCnt = cameraList.Length;
            for (int i = 0; i < camCnt; i++)
            {
                Camera cam = cameraList[i];
                // Matching is by exact object name. Every other camera is passed to
                // SetExternalCamera in hierarchy order.
                if (cam.gameObject.name == EXTERNAL_UI_CAMERA)
                {
                    exUICamera = cam;
                    DeckManager.I.SetExternalUICamera(exUICamera);//丁度良い場所が無かったので、Deck集中しておく
                    //Battle背面に表示されるカメラを非表示（これを表示しているとスキルのユニットがフィールドの上にまで表示されてしまう）
                    gameMgr.UICamera.enabled = false;
                }
                else
                {
                    DeckManager.I.SetExternalCamera(cam);
                }
            }
        }

        // Battle camera, dialog UI camera and field stay hidden until the skill bundle has been
        // destroyed.
        gameMgr.BattleCamera.gameObject.SetActive(false);
        gameMgr.UICameraDialog.gameObject.SetActive(false);
        BattleField.I.HideBattleField();    // 演出中はフィールドを非表示

        //---スキル演出オブジェクトのアニメーション制御オブジェクトを取得する---//
        m_skillAnimCtrl = m_skillBundleObject.AddComponent<AnimationBundleController>();
        // Added to the bundle root after the cameras are in place; the BLUR handler parents its
        // effect objects under it.
        m_skillAnimCtrl.Initialize();

        // When the bundle's UI camera is already registered with PostEffectController, its
        // post-effect camera is destroyed before the bundle's own post-effect settings are
        // applied.
        if (exUICamera != null && EL_Singleton<PostEffectController>.I.IsRegister(exUICamera))
        {
            EL_Singleton<PostEffectController>.I.DestroyPostEffectCamera(exUICamera);
        }

        Utils.AttachNotifyObject(m_skillBundleObject, gameObject, true);       // Sendメッセージを飛ばせるようにオブジェクトを登録
        // The returned entries are remembered so that ResetPostEffect can remove exactly these
        // effects afterwards.
        m_entryPostEffectList = GraphicsUtils.SetPostEffectSetting(m_skillBundleObject);

        // BGColor演出の前に現在のMultiplyの色を保存しておく(状態遷移考慮するとうまく行かない)
        Color beforeMulBGColor = gameMgr.mulBGColor;

        //---演出が指定されていなかった場合は、強制終了する。---//
        if (m_skillAnimCtrl != null)
        {
            isWait = true;
            // The callback only clears isWait. The loop below leaves on that or on a skip,
            // whichever comes first.
            m_skillAnimCtrl.Play(delegate ()
            {
                isWait = false;
            }
            );

            // 演出中に入力があれば終了
            while (isWait && (!m_isSkipInput))
            {
                yield return null;
            }
        }

        // Reached on normal end or on skip. Post effects and software reset are restored before
        // the bundle is destroyed.
        ResetPostEffect();
        EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

        // 演出
        Utils.SafeDestroy(ref m_skillBundleObject);
        ResetPostEffect();

        // Restores the value saved before any BGCOLOR event, overwriting whatever a tween left
        // mid-way.
        gameMgr.mulBGColor = beforeMulBGColor;

        // onPost runs after the bundle is gone but before the battle cameras and field are shown
        // again.
        if (onPost != null)
            onPost();
        //---バトル画面の状態に戻す---//
        gameMgr.BattleCamera.gameObject.SetActive(true);
        gameMgr.UICameraDialog.gameObject.SetActive(true);
        BattleField.I.ShowBattleField();

        //---演出中のカメラをバトル画面のものに戻す---//
        if (DeckManager.IsValid())
        {
            // Runs only while DeckManager is valid, and UICamera is re-enabled only in that case.
            DeckManager.I.ResetExternalCamera();
            DeckManager.I.ResetExternalUICamera();
            //Battle背面に表示されるカメラを表示（演出側の処理で非表示に設定されているため復帰させました）
            gameMgr.UICamera.enabled = true;
        }

        if (m_fader != null)
        {
            // Waits for the 0.5 white fade-in from the fader before the Tween setting is switched
            // back and onEnd is called.
            isWait = true;
            // 白フェードして徐々に通常演出に戻していく
            m_fader.RequestFadeIn(Color.white, 0.5f, delegate ()
            {
                isWait = false;
            }
            );

            while (isWait)
            {
                yield return null;
            }
        }

        // ポーズ中動かないTweenに変更
        TimeScaleController.I.UpdateSetting(true);

        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>
    /// ResetPostEffect: ポストエフェクトをリセットする
    /// </summary>
    private void ResetPostEffect()
    {
        // A null or empty list is left untouched. Otherwise every entry is removed, then the list
        // is dropped.
        if (m_entryPostEffectList != null && 0 < m_entryPostEffectList.Count)
        {
            int cnt = m_entryPostEffectList.Count;
            for (int i = 0; i < cnt; i++)
            {
                EL_Singleton<PostEffectController>.I.RemovePostEffect(m_entryPostEffectList[i]);
            }
            m_entryPostEffectList = null;
        }
    }

    /// <summary>
    /// OnDestroy
    /// </summary>
    private void OnDestroy()
    {
        // Runs even when the routine was cut short. It removes post effects, destroys both bundles
        // and re-enables battle cameras that may have been left off mid-presentation.
        ResetPostEffect();

        GameManager gameMgr = GameManager.GetInstance();

        Utils.SafeDestroy(ref m_cutInBundleObject);
        Utils.SafeDestroy(ref m_skillBundleObject);

        // Each camera is checked separately, because GameManager's cameras may already be gone
        // during teardown.
        if (gameMgr.BattleCamera != null)
        {
            gameMgr.BattleCamera.gameObject.SetActive(true);
        }
        if (gameMgr.UICameraDialog != null)
        {
            gameMgr.UICameraDialog.gameObject.SetActive(true);
        }
        if (gameMgr.UICamera != null)
        {
            gameMgr.UICamera.enabled = true;
        }

        if (DeckManager.IsValid())
        {
            DeckManager.I.ResetExternalCamera();
            DeckManager.I.ResetExternalUICamera();
        }
    }

    /// <summary>
    /// OnPressedSkipUI: スキップボタン入力時
    /// </summary>
    /// <param name="button">押されたボタン</param>
    private void OnPressedSkipUI(EX2D_Button button)
    {
        Skip();
    }

    /// <summary>
    /// MakeAfterPlayEffectDict: 演出後再生オーバーライドエフェクトのInstantiate
    /// </summary>
    /// <param name="afterPlayEffectRoot">演出後再生オーバーライドエフェクトリストの親</param>
    private void MakeAfterPlayEffectDict(GameObject afterPlayEffectRoot)
    {
        // A null root leaves the previous dictionary as it is.
        if (afterPlayEffectRoot == null)
        {
            return;
        }

        // A new dictionary per call; the previous holder object and its clones are not removed
        // here.
        m_afterPlayEffectDict = new Dictionary<int, GameObject>();  // 辞書はMakeの度に初期化する

        // Clones are kept under a separate holder parented to this object, so they outlive the
        // skill bundle, which is destroyed at the end of the routine.
        GameObject effectHolder = new GameObject("ExAwakeSupporterAfterPlayEffectHolder");
        effectHolder.transform.parent = transform;
        Utils.InitTransform(effectHolder.transform);

        Transform effectParnet = afterPlayEffectRoot.transform;
        foreach (Transform child in effectParnet)
        {
            string objectName = child.name;
            // Every ChainSlash child maps to key 67, and the ContainsKey check keeps only the
            // first one found in child order.
            if (objectName.IndexOf(PREFIX_AFTER_PLAY_EFFECT_CHAIN_SLASH) == 0 && !m_afterPlayEffectDict.ContainsKey(67))
            {
                // スキル演出再生終了後に再生するエフェクトを条件に応じて引き当てる為に辞書へ保持しておく
                GameObject instObj = (GameObject)Instantiate(child.gameObject);
                // Stored inactive, so the template never plays by itself; GetAfterPlayEffect hands
                // out active clones.
                instObj.SetActive(false);
                instObj.transform.parent = effectHolder.transform;
                m_afterPlayEffectDict.Add(67, instObj);
            }
        }
    }

    /// <summary>
    /// GetAfterPlayEffect: 引数に一致する演出後再生オーバーライドエフェクトが登録されているかチェック&再生準備されたeffectObjを返す
    /// </summary>
    /// <param name="skillType">攻撃タクティクスのスキルタイプ</param>
    /// <returns>引数に一致する演出後再生オーバーライドエフェクト or null</returns>
    public GameObject GetAfterPlayEffect(int skillType)
    {
        // Returns null when nothing is registered. Only key 67 is ever added, so any other
        // skillType also gives null.
        if (m_afterPlayEffectDict == null || m_afterPlayEffectDict.Count == 0)
        {
            return null;
        }

        GameObject effectObj = null;
        if (m_afterPlayEffectDict.TryGetValue(skillType, out effectObj))
        {
            // Each call returns a new active clone that the caller owns, so the stored template
            // can be reused for later requests.
            GameObject retObj = (GameObject)Instantiate(effectObj);
            retObj.SetActive(true);
            return retObj;
        }

        return null;
    }

    /// <summary>
    /// OnRecvValueString
    /// </summary>
    /// <param name="value"></param>
    private void OnRecvValueString(string value)
    {
        // Null or empty text is ignored. Otherwise every '|'-separated token is handled on its
        // own.
        if (string.IsNullOrEmpty(value))
        {
            return;
        }

        // For example, "SE-12|CAMSHAKE-50-15" yields two tokens, each routed by its leading
        // keyword and then split on '-' by its handler.
        string[] valueList = value.Split('|');
        foreach (string valueText in valueList)
        {
            // Keywords are matched as prefixes, and the first branch that matches wins. A token
            // matching none of them is ignored.
            if (valueText.IndexOf("CAMSHAKE") == 0)
            {
                EventFuncCameraShake(valueText);
            }
            else if (valueText.IndexOf("USE") == 0)
            {
                EventFuncPlayUniqueSE(valueText);
            }
            else if (valueText.IndexOf("SE") == 0)
            {
                // SE and JINGLE tokens go to AEVCommonFunc as whole strings rather than to the
                // local sound handler.
                AEVCommonFunc.PlaySE(valueText);
            }
            else if (valueText.IndexOf("JINGLE") == 0)
            {
                AEVCommonFunc.PlayJingle(valueText);
            }
            else if (valueText.IndexOf("BGCOLOR") == 0)
            {
                // BGCOLOR tokens need the skill bundle to exist, since their tweens are attached
                // to it.
                EventFuncBgColor(valueText);
            }
            else if (valueText.IndexOf("MUTEBGM") == 0)
            {
                EventFuncMuteBGM(valueText);
            }
            else if (valueText.IndexOf("FADEBGM") == 0)
            {
                EventFuncFadeBGM(valueText);
            }
            else if (valueText.IndexOf("POSTEF") == 0)
            {
                EventFuncPostEffect(valueText);
            }
            else if (valueText.IndexOf("BLUR") == 0)
            {
                // BLUR tokens resolve their anchor from m_blurLocatorList, which is filled when
                // the skill bundle is instantiated.
                EventFuncPostEffectBlur(valueText);
            }
            else if (valueText.IndexOf("STOPUSE") == 0)
            {
                EventFuncStopUniqueSE(valueText);
            }
            else if (valueText.IndexOf("DMGOCCUR") == 0)
            {
                EventFuncDamageOccur(valueText);
            }
            else if (valueText.IndexOf("MULTIDMGOCCUR") == 0)
            {
                // DMGOCCUR and MULTIDMGOCCUR are distinct prefixes, so neither branch catches the
                // other's tokens.
                EventFuncMultiDamageOccur(valueText);
            }
            else if (valueText.IndexOf("MATTEX") == 0)
            {
                // MATTEX depends on m_materialList and the skill bundle from the current run.
                EventFuncSetMaterialTexture(valueText);
            }
        }
    }

    /// <summary>
    /// EventFuncCameraShake
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncCameraShake(string scriptText)
    {
        // For example, "CAMSHAKE-50-15" gives amount 0.5 and time 0.5 seconds: 50 / 100 and 15 ×
        // 1/30. Tokens with fewer than three fields are ignored.
        string[] scriptList = scriptText.Split('-');
        if (scriptList.Length < 3)
        {
            return;
        }

        // 移動値
        float amount = (float.Parse(scriptList[1]) / 100f);
        float time = (float.Parse(scriptList[2]) * (1f / 30f));

        // Shakes the battle camera in local space on x and y, with iTween applying the amount
        // directly.
        iTween.ShakePosition(GameManager.GetInstance().BattleCamera.gameObject, iTween.Hash("x", amount, "y", amount, "islocal", true, "time", time, "absoluteapply", true));
    }

    /// <summary>
    /// EventFuncPlaySE
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncPlaySE(string scriptText)
    {
        // Expected form is "PREFIX-id[-channel[-flag]]", and the number of fields selects the
        // branch below.
        string[] scriptList = scriptText.Split('-');
        if (scriptList.Length < 2)
        {
            return;
        }

        // 再生するSEのID
        SoundManager.SE effectId = (SoundManager.SE)int.Parse(scriptList[1]);
        // IDs outside 0 to 181 are dropped before any playback.
        if ((int)effectId < 0 || 182 <= (int)effectId)
        {
            return;
        }

        // With four or more fields: channel 999 keeps the channel at -1, and a positive flag skips
        // playback while the same SE is already playing.
        if (3 < scriptList.Length)
        {
            int playCh = -1;
            int flag = int.Parse(scriptList[2]);
            // Any channel value other than 999 is passed to SoundManager as it is.
            if (flag != 999)
            {
                playCh = flag;
            }

            bool isPlay = true;
            int val = int.Parse(scriptList[3]);
            // A flag of zero or less plays the SE even while it is already sounding.
            if (0 < val && SoundManager.I.IsPlayingSE(effectId))
            {
                isPlay = false;
            }

            if (isPlay)
            {
                SoundManager.I.PlaySE(effectId, playCh, true, false, false, OneShotSE.SE_TYPE.NORMAL);
            }
        }
        else if (scriptList.Length < 3)
        {
            // 重複させず、再生する
            if (!SoundManager.I.IsPlayingSE(effectId))
            {
                // 再生(-1は全Ch対象)
                SoundManager.I.PlaySE(effectId, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
            }
        }
        else
        {
            // 重複させず、再生する
            int playCh = int.Parse(scriptList[2]);
            // With exactly three fields, the given channel is used, and playback is skipped while
            // the SE is already playing.
            if (!SoundManager.I.IsPlayingSE(effectId))
            {
                // 再生
                SoundManager.I.PlaySE(effectId, playCh, false, false, false, OneShotSE.SE_TYPE.NORMAL);
            }
        }
    }

    /// <summary>
    /// EventFuncPlayUniqueSE
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncPlayUniqueSE(string scriptText)
    {
        // Expected form is "USE-id". Only IDs above zero are looked up.
        string[] scriptList = scriptText.Split('-');
        if (scriptList.Length < 2)
        {
            return;
        }

        int id = int.Parse(scriptList[1]);
        // Zero or negative IDs return without playing anything.
        if (id <= 0)
        {
            return;
        }

        // The ID is zero-padded to four digits, so 7 becomes "RSE_0007".
        string filename = string.Format("RSE_{0,0:D4}", id);
        AudioClip clip = null;
        if (clip == null)
        {
            // The clip comes from GameManager's SE resource holder. A missing holder or a name it
            // doesn't contain ends the call silently.
            ResourceHolder holder = GameManager.GetInstance().ResourceHolderSe;
            if (holder == null)
            {
                return;
            }
            if (!holder.IsContains(filename))
            {
                return;
            }
            // The loaded clip is played as a one-shot through SoundManager's AudioClip overload.
            clip = (AudioClip)holder.Load(filename);
        }

        if (clip != null)
        {
            SoundManager.I.PlaySE( clip, false, false, OneShotSE.SE_TYPE.NORMAL);
        }
    }

    /// <summary>
    /// EventFuncBgColor
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncBgColor(string scriptText)
    {
        // Expected form is "BGCOLOR-in-wait-out-r-g-b", with times scaled by 1/30 and colour
        // channels in 0 to 255. For example, "BGCOLOR-15-30-15-255-0-0" fades to red over 0.5 s,
        // holds 1 s, then fades back over 0.5 s starting at 1.5 s.
        string[] scriptList = scriptText.Split('-');
        if (scriptList.Length < 7)
        {
            return;
        }

        // The tweens are hosted on the skill bundle, so without it there is nothing to run them
        // on.
        if ( m_skillBundleObject == null )
        {
            return;
        }

        float fadeInTime = (float.Parse(scriptList[1]) * (1f / 30f));
        float wait = (float.Parse(scriptList[2]) * (1f / 30f));
        float fadeOutTime = (float.Parse(scriptList[3]) * (1f / 30f));

        Color changeColor = Color.black;
        changeColor.r = float.Parse(scriptList[4]) / 255f;
        changeColor.g = float.Parse(scriptList[5]) / 255f;
        changeColor.b = float.Parse(scriptList[6]) / 255f;

        GameManager gameMgr = GameManager.GetInstance();

        // MultiplyColor変更(バトル画面のMultiplyColorをあげる)
        Hashtable ht;
        // The fade always starts from defaultMulBGColor, not from the current colour. Each update
        // writes the colour through OnUpdateSendMulBGColor on this object.
        ht = iTween.Hash(
                "from", gameMgr.defaultMulBGColor,
                "to", changeColor,
                "time", fadeInTime,
                "onupdate", "OnUpdateSendMulBGColor",
                "onupdatetarget", gameObject,
                "absoluteapply", true
                );
        iTween.ValueTo(m_skillBundleObject, ht);


        // MultiplyColor変更(バトル画面のMultiplyColorを戻す)
        bool isFade = (scriptList[2] != "0000");
        if (isFade)
        {
            ht = iTween.Hash(
                    "from", changeColor,
                    "to", gameMgr.defaultMulBGColor,
                    "delay", (wait + fadeInTime),
                    "time", fadeOutTime,
                    "onupdate", "OnUpdateSendMulBGColor",
                    "onupdatetarget", gameObject,
                    "absoluteapply", true
                    );
            iTween.ValueTo(m_skillBundleObject, ht);
        }
    }

    /// <summary>
    /// OnUpdateSendMulBGColor
    /// </summary>
    /// <param name="col"></param>
    private void OnUpdateSendMulBGColor(Color col)
    {
        // Called every iTween update; it writes the tweened colour straight into GameManager.
        GameManager.GetInstance().mulBGColor = col;
    }

    /// <summary>
    /// OnCompleteSendMulBGColor
    /// </summary>
    private void OnCompleteSendMulBGColor()
    {
        // Resets the multiply colour to GameManager's default value.
        GameManager.GetInstance().mulBGColor = GameManager.GetInstance().defaultMulBGColor;
    }

    /// <summary>
    /// EventFuncMuteBGM
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncMuteBGM(string scriptText)
    {
        // Expected form is "MUTEBGM-n". Only n equal to 1 mutes; any other number unmutes.
        string[] text = scriptText.Split('-');
        if (text.Length < 2)
        {
            return;
        }

        int isMute = int.Parse(text[1]);
        bool isBgmMute = isMute == 1;
        if (isBgmMute)
        {
            SoundManager.I.SetMuteBGM();
        }
        else
        {
            SoundManager.I.SetUnMuteBGM();
        }
    }


    /// <summary>
    /// EventFuncFadeBGM
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncFadeBGM(string scriptText)
    {
        string[] text = scriptText.Split('-');
        if (text.Length < 3)
        {
            return;
        }

        // The ratio is clamped to 0 to 1 and applied to the current BGM volume. For example,
        // "FADEBGM-0.5-2" at volume 0.8 fades to 0.4 with a fade value of 2.
        float ratio = Mathf.Clamp01(float.Parse(text[1]));
        float volume = SoundManager.I.GetBGMVolume() * ratio;
        float fadeTIme = float.Parse(text[2]);
        SoundManager.I.ChangeBGMVolumeWithFade(volume, fadeTIme);
    }

    /// <summary>
    /// EventFuncPostEffect
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncPostEffect(string scriptText)
    {
        // Expected form is "POSTEF-type-on". A missing on-flag means off, and a missing type or
        // type NONE changes nothing.
        string[] scriptList = scriptText.Split('-');
        PostEffectController.TYPE type = PostEffectController.TYPE.NONE;
        if (1 < scriptList.Length)
        {
            type = (PostEffectController.TYPE)int.Parse(scriptList[1]);
        }

        bool boolVal = false;
        if (2 < scriptList.Length)
        {
            boolVal = int.Parse(scriptList[2]) == 1;
        }

        if (type == PostEffectController.TYPE.NONE)
        {
            // 変更対象のポストエフェクトがないので帰る
            return;
        }

        // 指定したポストエフェクトをON/OFF
        EL_Singleton<PostEffectController>.I.SetPostEffectActive(type, boolVal);
    }

    /// <summary>
    /// EventFuncPostEffectBlur
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncPostEffectBlur(string scriptText)
    {
        // Expected form is "BLUR-name-revision-useDir-requireFrame-stopFrame-deleteFrame". Tokens
        // with fewer than seven fields are ignored.
        string[] scriptList = scriptText.Split('-');
        if (scriptList.Length < 7)
        {
            return;
        }

        // The name is the locator suffix: "BLUR-a-..." binds to the transform named
        // "locator_blur_a".
        string bindName = scriptList[1];
        float revision = float.Parse(scriptList[2]);
        int useDirPosition = int.Parse(scriptList[3]);
        int requireDirectionFrame = int.Parse(scriptList[4]);
        int autoDeleteStopFrame = int.Parse(scriptList[5]);
        int autoDeleteFrame = int.Parse(scriptList[6]);

        Transform tr = null;
        foreach (Transform t in m_blurLocatorList)
        {
            // Exact name match, and the first locator found wins. With no match, no blur is
            // created.
            if (t.name == LOCATOR_BLUR + bindName)
            {
                tr = t;
                break;
            }
        }

        if (tr != null)
        {
            BlurEffectData data = new BlurEffectData(tr, revision, useDirPosition, requireDirectionFrame, autoDeleteStopFrame, autoDeleteFrame);

            GameObject blurEffect = new GameObject("BlurEffect");
            // Placed under the skill animation controller, which sits on the skill bundle, so the
            // blur object goes away when the bundle is destroyed.
            blurEffect.transform.parent = m_skillAnimCtrl.transform;
            QuizBlurEffect effect = blurEffect.AddComponent<QuizBlurEffect>();
            effect.StartEffect(data);
        }
    }


    /// <summary>
    /// EventFuncStopUniqueSE
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncStopUniqueSE(string scriptText)
    {
        // Expected form is "STOPUSE-id". The ID is formatted with the same RSE_ pattern that USE
        // plays by.
        string[] scriptList = scriptText.Split('-');
        if (scriptList.Length < 2)
        {
            return;
        }

        // Unlike USE, zero and negative IDs are not filtered out here.
        int id = int.Parse(scriptList[1]);
        string filename = string.Format("RSE_{0,0:D4}", id);

        SoundManager.I.StopSE(filename);
    }

    /// <summary>
    /// EventFuncDamageOccur
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncDamageOccur(string scriptText)
    {
        // The token text is not read. Each DMGOCCUR sends one notice to the supporter.
        if ( m_exAwakeSupporter != null )
        {
            m_exAwakeSupporter.NotifyDamageOccur();
        }
    }

    /// <summary>
    /// EventFuncMultiDamageOccur
    /// </summary>
    /// <param name="scriptText"></param>
    private void EventFuncMultiDamageOccur(string scriptText)
    {
        if (m_exAwakeSupporter == null)
        {
            return;
        }

        // Expected form is "MULTIDMGOCCUR-wait-interval". Missing or unparsable fields become 0,
        // because TryParse sets its out value to 0 on failure.
        string[] scriptList = scriptText.Split('-');
        float wait = 0.0f;
        int loadIndex = 1;
        if (loadIndex < scriptList.Length)
        {
            float.TryParse(scriptList[loadIndex], out wait);
        }

        float interval = 0.0f;
        loadIndex = 2;
        if (loadIndex < scriptList.Length)
        {
            float.TryParse(scriptList[loadIndex], out interval);
        }

        // The two values are forwarded as they are, with no 1/30 scaling.
        m_exAwakeSupporter.NotifyMultiDamageOccur(wait, interval);
    }

    /// <summary>
    /// EventFuncSetMaterialTexture: スキルエフェクト専用、演出データ側で送信する任意のテクスチャで、オブジェクト名に合致するマテリアルのテクスチャを変更する機能
    /// </summary>
    private void EventFuncSetMaterialTexture(string scriptText)
    {
        // Expected form is "MATTEX-property-x-bundle-prefix", with '@' standing for '-' inside
        // fields, since '-' separates the fields.
        var data = scriptText.Split('-');
        if (data.Length < 5)
        {
            return;
        }
        // Returns early when no skill bundle materials were collected.
        if (m_materialList == null || m_materialList.Count <= 0)
        {
            return;
        }

        // アセットbundle名取得
        string bundleName = data[3].Replace('@', '-');

        // ABPController取得
        var abpController = GetComponent<ABPController>();
        // ABPController is added and initialized on first use, then reused by later MATTEX events
        // on this object.
        if (abpController == null)
        {
            abpController = gameObject.AddComponent<ABPController>();
            abpController.Initialize();
        }

        // Loads the named Texture2D through ABPController with the skill bundle as context. A null
        // result leaves every material unchanged.
        var texture = abpController.GetObject<Texture2D>(m_skillBundleObject, bundleName);
        if (texture == null)
        {
            return;
        }

        // テクスチャ置き換え命令を受けて自身のMaterialリストを参照して置き換え
        string uniqueName = data[1];
        string objectName = data[4].Replace('@', '-');
        // An empty prefix field, as in "MATTEX-_MainTex-x-abc@01-", retextures every collected
        // material.
        bool allTexturize = (objectName.Length == 0);

        int cnt = m_materialList.Count;
        for (int i = 0; i < cnt; i++)
        {
            var mat = m_materialList[i];
            // Matching uses the start of the material name, so the prefix "body" also hits
            // "body_02".
            if (allTexturize || mat.name.StartsWith(objectName))
            {
                // The first field is the shader property name, for example "_MainTex".
                mat.SetTexture(uniqueName, texture);
            }
        }
    }

    /// <summary>
    /// アスペクト比ぶんをずらして伸ばしたテクスチャイメージを真ん中に撮れるようにスケール調整を行う
    /// </summary>
    private void SetTilingAndOffsetByScreenSize(Material mat)
    {
        Vector2 scale = new Vector2(1f, 1f);
        Vector2 offset = new Vector2(0f, 0f);

        // On a 1920×1080 screen, scale.x is 1080 / 1920 = 0.5625 and offset.x is (1 − 0.5625) / 2
        // = 0.21875, so the material samples the centred horizontal slice of the capture.
        scale.x = (float)Screen.height / (float)Screen.width;   // 横スケールの調整
        offset.x = ((1f - scale.x) / 2f);                       // 拡大にあわせたXをずらす値の調整

        mat.mainTextureScale = scale;
        mat.mainTextureOffset = offset;
    }

    #endregion
}
