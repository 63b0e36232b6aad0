/*
 * Drives one facility's detail panel for area awakening. Awake looks up child objects by fixed
 * names, caches them and hides the titles and both detail panels; Setup must follow, taking an
 * AreaAwakeFacilityInfoSettingParam to show one title, choose the comp or no-comp panel by the
 * sign of the required points, fill in point texts and awake ball rows, and start the open
 * animation. The facility ID and delegates stored by Setup are what the button callbacks pass on,
 * and voice playback lowers the BGM until the cue completes.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// アクエリアエリア覚醒で使用する施設情報記述用スクリプト.
/// </summary>
public class AreaAwakeFacilityInfo : MonoBehaviour
{
    /// <summary>
    /// BGMを再生時にフェードする時間.
    /// </summary>
    private const float BGM_FADE_TIME = 0.5f;

    /// <summary>
    /// この情報情報の施設ID.
    /// </summary>
    private int m_facilityID;

    /// <summary>
    /// ボイス再生で使用する名前の一覧.
    /// </summary>
    private List<string> m_voiceNameList;

    /// <summary>
    /// 強化委託ボタンを押した際のデリゲート.
    /// </summary>
    private System.Action<int> m_improveButtonDelegate;

    /// <summary>
    /// 覚醒一覧を押した際のデリゲート.
    /// </summary>
    private System.Action<int> m_awakeDetailDelegate;

    /// <summary>
    /// 施設タイトルの情報を持つオブジェクトリスト.
    /// </summary>
    private List<GameObject> m_facilityTitleObjList;

    /// <summary>
    /// 施設の覚醒解放数がある時に使用する情報.
    /// </summary>
    private GameObject m_compObject;

    /// <summary>
    /// 施設の覚醒解放数がない時に使用する情報.
    /// </summary>
    private GameObject m_noCompObject;

    /// <summary>
    /// 解放必要な施設ポイントの情報オブジェクト.
    /// </summary>
    private GameObject m_requiredFacilityPointObj;

    /// <summary>
    /// 現在の施設ポイントの情報オブジェクト.
    /// </summary>
    private GameObject m_currentFacilityPointObj;

    /// <summary>
    ///  覚醒球の解放情報オブジェクト（解放数がある時）.
    /// </summary>
    private GameObject m_awakeBallsCompRoot;

    /// <summary>
    /// 覚醒球の解放情報オブジェクト（解放数がない時）.
    /// </summary>
    private GameObject m_awakeBallsBeforeRoot;

    /// <summary>
    /// 覚醒球の解放情報オブジェクト（解放数がない時、１レベル上の情報）.
    /// </summary>
    private GameObject m_awakeBallsAfterRoot;

    /// <summary>
    /// アニメ管理用.
    /// </summary>
    private Animation m_anim;

    /// <summary>
    ///　ボイスボタン.
    /// </summary>
    private EX2D_Button m_voiceButton;

    /// <summary>
    /// 覚醒一覧ボタン（備考あり）.
    /// </summary>
    private EX2D_Button m_compAwakeListButton;

    /// <summary>
    /// 覚醒一覧ボタン（備考なし）.
    /// </summary>
    private EX2D_Button m_noCompAwakeListButton;

    /// <summary>
    /// 強化ボタン.
    /// </summary>
    private EX2D_Button m_improveButton;

    #region プレハブパス名

    /// <summary>
    /// 施設のタイトルルート.
    /// </summary>
    private readonly string FACILITY_TITLE_ROOT = "FacilityTitle";

    /// <summary>
    /// 施設の備考記述ありの場合のルート.
    /// </summary>
    private readonly string COMP_DETAIL_ROOT = "CompDetailRoot";

    /// <summary>
    /// 施設備考記述ありの場合の、解放覚醒球のルート.
    /// </summary>
    private readonly string COMP_AWAKE_BALL = "AwakeBalls";

    /// <summary>
    /// 施設の備考記述なしの場合のルート.
    /// </summary>
    private readonly string NO_COMP_DETAIL_ROOT = "NoCompDetailRoot";

    /// <summary>
    /// 解放必要な施設ポイント.
    /// </summary>
    private readonly string REQUIRED_FACILITY_POINT = "RequiredFacilityPoint";

    /// <summary>
    /// 現在の施設ポイント.
    /// </summary>
    private readonly string CURRENT_FACILITY_POINT = "CurrentFacilityPoint";

    /// <summary>
    /// 施設備考記述なしの状態で施設レベルが下がる場合に使用する解放覚醒球のルート.
    /// </summary>
    private readonly string AWAKE_BALLS_BEFORE = "AwakeBallsBefore";

    /// <summary>
    /// 施設備考記述なしの状態で施設レベルが変わらない場合に使用する解放覚醒球のルート.
    /// </summary>
    private readonly string AWAKE_BALLS_AFTER = "AwakeBallsAfter";

    /// <summary>
    /// 強化委託ボタン.
    /// </summary>
    private readonly string IMPROVE_BUTTON = "ImproveButton";

    /// <summary>
    /// 施設備考解放覚醒球.
    /// </summary>
    private readonly string AWAKE_BALL = "AwakeBall";

    /// <summary>
    /// ボイスボタン.
    /// </summary>
    private readonly string VOICE_ICON = "VoiceIcon";

    /// <summary>
    /// 備考記述があるパネルの中の覚醒背景.
    /// </summary>
    private readonly string AWAKE_BG = "AwakeBG";

    /// <summary>
    /// 施設のタイトルテクスチャ.
    /// </summary>
    private readonly string TITLE_TEXTURE = "TitleTexture";

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Runs before Setup and caches each child the panel uses by fixed names, hiding the title
    /// entries and both detail roots so nothing shows until Setup picks one; a child that isn't
    /// found leaves its field null, and later uses check for null.
    /// </summary>
    private void Awake()
    {
        Transform findedChild = this.transform.Find(this.FACILITY_TITLE_ROOT);

        if (findedChild != null) {
            // Titles are children named 1, 2, 3 and so on; collection stops at the first missing
            // number, so with children 1, 2 and 4 the list holds only two entries, and entry i
            // serves facility ID i + 1.
            int index = 1;

            if (this.m_facilityTitleObjList != null) {
                this.m_facilityTitleObjList.Clear();
            }

            this.m_facilityTitleObjList = new List<GameObject>();
            Transform checkObj = findedChild.Find(index.ToString());

            while (checkObj != null) {
                this.m_facilityTitleObjList.Add(checkObj.gameObject);

                ++index;

                checkObj.gameObject.SetActive(false);

                checkObj = findedChild.Find(index.ToString());
            }
        }

        Transform compDetailRoot = this.transform.Find(this.COMP_DETAIL_ROOT);

        if (compDetailRoot != null) {
            // Both detail roots hold a child named AwakeBG; searching each root separately gives
            // the comp and no-comp panels their own awake list buttons.
            GameObject tmpCompBallRoot = compDetailRoot.gameObject.FindChildWithAll(this.COMP_AWAKE_BALL, true);

            if (tmpCompBallRoot != null) {
                this.m_awakeBallsCompRoot = tmpCompBallRoot;
            }

            GameObject tmpAwakeList = compDetailRoot.gameObject.FindChildWithAll(this.AWAKE_BG, true);

            if (tmpAwakeList != null) {
                this.m_compAwakeListButton = tmpAwakeList.GetComponent<EX2D_Button>();
            }

            this.m_compObject = compDetailRoot.gameObject;
            this.m_compObject.SetActive(false);
        }

        Transform noCompDetailRoot = this.transform.Find(this.NO_COMP_DETAIL_ROOT);

        if (noCompDetailRoot != null) {
            GameObject tmpRequiredFacilityPoint = noCompDetailRoot.gameObject.FindChildWithAll(this.REQUIRED_FACILITY_POINT, true);

            if (tmpRequiredFacilityPoint != null) {
                this.m_requiredFacilityPointObj = tmpRequiredFacilityPoint;
            }

            GameObject tmpCurrentFacilityPoint = noCompDetailRoot.gameObject.FindChildWithAll(this.CURRENT_FACILITY_POINT, true);

            if (tmpCurrentFacilityPoint != null) {
                this.m_currentFacilityPointObj = tmpCurrentFacilityPoint;
            }

            GameObject tmpAwakeBallBefore = noCompDetailRoot.gameObject.FindChildWithAll(this.AWAKE_BALLS_BEFORE, true);

            if (tmpAwakeBallBefore != null) {
                this.m_awakeBallsBeforeRoot = tmpAwakeBallBefore;
            }

            GameObject tmpAwakeBallAfter = noCompDetailRoot.gameObject.FindChildWithAll(this.AWAKE_BALLS_AFTER, true);

            if (tmpAwakeBallAfter != null) {
                this.m_awakeBallsAfterRoot = tmpAwakeBallAfter;
            }

            GameObject tmpNoCompAwakeListButton = noCompDetailRoot.gameObject.FindChildWithAll(this.AWAKE_BG, true);

            if (tmpNoCompAwakeListButton != null) {
                this.m_noCompAwakeListButton = tmpNoCompAwakeListButton.GetComponent<EX2D_Button>();
            }

            GameObject tmpImproveButton = noCompDetailRoot.gameObject.FindChildWithAll(this.IMPROVE_BUTTON, true);

            if (tmpImproveButton != null) {
                this.m_improveButton = tmpImproveButton.GetComponent<EX2D_Button>();
            }

            this.m_noCompObject = noCompDetailRoot.gameObject;
            this.m_noCompObject.SetActive(false);
        }

        Transform voiceRoot = this.transform.Find(this.VOICE_ICON);

        if (voiceRoot) {
            this.m_voiceButton = voiceRoot.gameObject.GetComponent<EX2D_Button>();

            // 最初は必ずOFF
            voiceRoot.gameObject.SetActive(false);
        }
    }

    #endregion

    #region public 処理

    /// <summary>
    /// Stores the ID, delegates and voice names that the button callbacks later read, then shows
    /// the facility title and one of two detail panels. A negative requiredFacilityPoint selects
    /// the comp panel with a single ball row; zero or more selects the no-comp panel with point
    /// texts, before and after ball rows and an improve button tinted by whether points suffice.
    /// showImmediate skips the Animation and sets the scale to one instead.
    /// </summary>
    public void Setup(AreaAwakeFacilityInfoSettingParam param, bool showImmediate = false)
    {
        this.m_facilityID = param.facilityID;
        this.m_improveButtonDelegate = param.onPressedImprove;
        this.m_awakeDetailDelegate = param.onPressedAwake;
        this.m_voiceNameList = param.voiceNameList;

        this.SetupFacilityTitle(param.facilityID, param.facilityLogoTexture);

        if (this.m_voiceButton != null) {
            // 設定クリップが存在する場合はボイスボタンをアクティブに
            bool voiceEnable = this.m_voiceNameList != null && this.m_voiceNameList.Count > 0;
            this.m_voiceButton.gameObject.SetActive(voiceEnable);
        }

        // The sign of requiredFacilityPoint alone picks the panel: -1 shows the comp panel, while
        // 0 already shows the point panel, with the improve button white whenever current points
        // are 0 or more.
        if (param.requiredFacilityPoint < 0) {
            // 要求施設ポイントが0未満であれば記述コンポーネント
            if (this.m_compObject != null) {
                this.m_compObject.SetActive(true);
            }

            if (this.m_noCompObject != null) {
                this.m_noCompObject.SetActive(false);
            }

            this.SetupAwakeBallComp(param.awakeList, param.currentLevel);
        }
        else {
            // 要求施設ポイントと保持施設ポイントが0以上であれば記述コンポーネント
            if (this.m_compObject != null) {
                this.m_compObject.SetActive(false);
            }

            if (this.m_noCompObject != null) {
                this.m_noCompObject.SetActive(true);
            }

            if (this.m_requiredFacilityPointObj != null) {
                SysFontText sysFontText = this.m_requiredFacilityPointObj.GetComponent<SysFontText>();

                if (sysFontText != null) {
                    sysFontText.Text = param.requiredFacilityPoint.ToString();
                    sysFontText.UpdateText();
                }
            }

            if (this.m_currentFacilityPointObj != null) {
                SysFontText sysFontText = this.m_currentFacilityPointObj.GetComponent<SysFontText>();

                if (sysFontText != null) {
                    sysFontText.Text = param.currentFacilityPoint.ToString();
                    sysFontText.UpdateText();
                }
            }

            this.SetupRequiredFacilityPoint(param.requiredFacilityPoint);
            this.SetupCurrentFacilityPoint(param.currentFacilityPoint);
            this.SetupAwakeBallNoComp(param.awakeList, param.currentLevel);

            // Current below required tints the improve button gray, otherwise white: 80 of 100
            // gives gray, 100 of 100 gives white; only the sprite colour changes, so the button
            // stays pressable unless SetAllButtonsEnable turns it off.
            if (param.currentFacilityPoint < param.requiredFacilityPoint) {
                this.SetImproveButtonColor(Color.gray);
            }
            else {
                this.SetImproveButtonColor(Color.white);
            }
        }

        // アニメーション管理コンポーネントを取得
        if (showImmediate) {
            this.transform.localScale = Vector3.one;
        }
        else {
            // m_anim is assigned only on this path; after an immediate setup IsPlayingAnimation
            // reports on whatever an earlier animated Setup cached, or false if there was none.
            this.m_anim = this.GetComponent<Animation>();

            if (this.m_anim != null) {
                this.m_anim.Play();
            }
        }
    }

    /// <summary>
    /// 施設タイトルを設定する.
    /// </summary>
    /// <param name="facilityID">Facility I.</param>
    /// <param name="logoTexture">Logo texture.</param>
    private void SetupFacilityTitle(int facilityID, Texture2D logoTexture)
    {
        // Returns with every title untouched when facilityID exceeds the title count, e.g. ID 4
        // with three titles; otherwise the entry at facilityID - 1 is shown and any other active
        // entry hidden, so ID 2 with three titles shows entry 1 only.
        if (this.m_facilityTitleObjList == null || this.m_facilityTitleObjList.Count < facilityID) {
            return;
        }

        for (int i = 0; i < this.m_facilityTitleObjList.Count; i++) {
            if (i == facilityID - 1) {
                this.m_facilityTitleObjList[i].SetActive(true);

                // The logo replaces the main texture of the TitleTexture renderer only when a
                // texture is given; a null logo leaves the title's existing texture.
                if (logoTexture != null) {
                    GameObject tmpTextureRoot = this.m_facilityTitleObjList[i].FindChildWithAll(this.TITLE_TEXTURE, true);

                    if (tmpTextureRoot != null) {
                        MeshRenderer renderer = tmpTextureRoot.GetComponent<MeshRenderer>();

                        if (renderer != null) {
                            Utils.SetRendererMainTexture(renderer, logoTexture, false);
                        }
                    }
                }
            }
            else {
                if (this.m_facilityTitleObjList[i].activeInHierarchy) {
                    this.m_facilityTitleObjList[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// 設置球を作成する.
    /// </summary>
    /// <param name="awakeList">Awake list.</param>
    /// <param name="facilityLevel">設置レベル</param>
    private void SetupAwakeBallComp(List<SkillData> awakeList, int facilityLevel)
    {
        if (this.m_awakeBallsCompRoot != null) {
            this.CreateAwakeBalls(this.m_awakeBallsCompRoot.transform, awakeList, facilityLevel);
        }
    }

    /// <summary>
    /// The before row lights balls up to the current level and the after row up to one level
    /// higher, previewing the next level: at level 2 the before row lights balls 1 and 2, the after
    /// row balls 1 to 3.
    /// </summary>
    private void SetupAwakeBallNoComp(List<SkillData> awakeList, int facilityLevel)
    {
        if (this.m_awakeBallsBeforeRoot != null) {
            this.CreateAwakeBalls(this.m_awakeBallsBeforeRoot.transform, awakeList, facilityLevel);
        }

        if (this.m_awakeBallsAfterRoot != null) {
            this.CreateAwakeBalls(this.m_awakeBallsAfterRoot.transform, awakeList, facilityLevel + 1);
        }
    }

    /// <summary>
    /// 覚醒球のオブジェクト生成.
    /// </summary>
    /// <param name="parent">Parent.</param>
    private void CreateAwakeBalls(Transform parent, List<SkillData> awakeList, int facilityLevel)
    {
        if (parent == null) {
            return;
        }

        // Slots are children AwakeBall1, AwakeBall2 and so on; the loop ends at the first missing
        // slot or once awakeList runs out, and slot n shows awakeList[n - 1], lit when
        // facilityLevel is at least n. With five slots, four entries and level 2, balls 1 and 2
        // are lit, 3 and 4 unlit, and slot 5 is left as it was.
        int currentIndex = 1;
        Transform checkTr = parent.transform.Find(this.AWAKE_BALL + currentIndex.ToString());

        while (checkTr != null) {
            if (awakeList.Count < currentIndex) {
                break;
            }
            else {
                CardAwakeBall ball = checkTr.GetComponentInChildren<CardAwakeBall>();

                // A slot without a CardAwakeBall gets one instantiated from Resources and centred
                // at unit scale; on later Setup calls the existing ball is found and reused, so
                // repeated setups don't stack balls.
                if (ball == null) {
                    GameObject objCardAwakeBall = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/CardAwakeBall"));
                    objCardAwakeBall.transform.parent = checkTr;
                    objCardAwakeBall.transform.localScale = Vector3.one;
                    objCardAwakeBall.transform.localPosition = Vector3.zero;
                    ball = objCardAwakeBall.GetComponent<CardAwakeBall>();
                }

                ball.SetBall(awakeList[currentIndex - 1], facilityLevel >= currentIndex);
            }

            currentIndex++;
            checkTr = parent.transform.Find(this.AWAKE_BALL + currentIndex.ToString());
        }
    }

    /// <summary>
    /// 施設解放必要ポイントを作成する.
    /// </summary>
    /// <param name="requiredFacilityPoint">Required facility point.</param>
    private void SetupRequiredFacilityPoint(int requiredFacilityPoint)
    {
        if (this.m_requiredFacilityPointObj == null) {
            return;
        }

        // GetComponentsInChildren also returns a SysFontText on the object itself, and only the
        // first one found is given the number.
        SysFontText[] sysFontTextList = this.m_requiredFacilityPointObj.GetComponentsInChildren<SysFontText>();

        if (sysFontTextList != null && sysFontTextList.Length > 0) {
            SysFontText fontText = sysFontTextList[0];
            fontText.Text = requiredFacilityPoint.ToString();
            fontText.UpdateText();
        }
    }

    /// <summary>
    /// 現在の施設ポイントを生成する.
    /// </summary>
    /// <param name="currentFacilityPoint">Current facility point.</param>
    private void SetupCurrentFacilityPoint(int currentFacilityPoint)
    {
        if (this.m_currentFacilityPointObj == null) {
            return;
        }

        // Same first-found rule as SetupRequiredFacilityPoint, applied to the current point
        // object.
        SysFontText[] sysFontTextList = this.m_currentFacilityPointObj.GetComponentsInChildren<SysFontText>();

        if (sysFontTextList != null && sysFontTextList.Length > 0) {
            SysFontText fontText = sysFontTextList[0];
            fontText.Text = currentFacilityPoint.ToString();
            fontText.UpdateText();
        }
    }

    /// <summary>
    /// すべてのボタンのオンオフ.
    /// </summary>
    /// <param name="isEnable">If set to <c>true</c> is enable.</param>
    public void SetAllButtonsEnable(bool isEnable)
    {
        // Sets ButtonEnable on each of the four buttons that Awake found, whether or not its panel
        // is active; the title and ball objects are unaffected.
        if (this.m_voiceButton != null) {
            this.m_voiceButton.ButtonEnable = isEnable;
        }

        if (this.m_compAwakeListButton != null) {
            this.m_compAwakeListButton.ButtonEnable = isEnable;
        }

        if (this.m_noCompAwakeListButton != null) {
            this.m_noCompAwakeListButton.ButtonEnable = isEnable;
        }

        if (this.m_improveButton != null) {
            this.m_improveButton.ButtonEnable = isEnable;
        }
    }

    /// <summary>
    /// 強化ボタンのカラーを設定する.
    /// </summary>
    /// <param name="color">Color.</param>
    private void SetImproveButtonColor(Color color)
    {
        if (this.m_improveButton != null) {
            // The colour is set on the improve button's exSprite, and Commit is called so the
            // change takes effect.
            exSprite mSpr = this.m_improveButton.GetComponent<exSprite>();

            if (mSpr != null) {
                mSpr.color = color;
                mSpr.Commit();
            }
        }
    }

    #endregion

    #region コールバック系

    /// <summary>
    /// Reports the facility ID stored by the latest Setup to the improve delegate; nothing happens
    /// before Setup or when no delegate was given.
    /// </summary>
    private void OnPressedImproveButton(EX2D_Button button)
    {
        if (this.m_improveButtonDelegate != null) {
            this.m_improveButtonDelegate(this.m_facilityID);
        }
    }

    private void OnPressedVoiceButton(EX2D_Button button)
    {
        if (this.m_voiceNameList != null && this.m_voiceNameList.Count > 0) {
            // One cue is drawn uniformly from the list; Random.Range with int bounds excludes the
            // upper bound, so the index runs from 0 to Count - 1.
            int index = Random.Range(0, this.m_voiceNameList.Count);
            string voiceCueName = this.m_voiceNameList[index];

            // Names are prefixed with voice_, and a cue is only played when it is non-empty and
            // SoundManager reports a length above zero, so unknown cues leave the BGM volume
            // untouched.
            if (!string.IsNullOrEmpty(voiceCueName) && EL_Singleton<SoundManager>.GetInstance().GetVoiceLength("voice_" + voiceCueName) > 0) {
                // ボイス再生
                float voiceVolume = EL_Singleton<SoundManager>.GetInstance().GetVoiceVolume() * 0.25f;
                // BGM is faded to a quarter of the voice volume, capped at the value GetBGMVolume
                // returns so it never gets louder: voice 0.8 and BGM 0.5 give 0.2, while voice 0.8
                // and BGM 0.1 keep 0.1.
                float bgmVolume = EL_Singleton<SoundManager>.GetInstance().GetBGMVolume();
                voiceVolume = Mathf.Min(voiceVolume, bgmVolume);
                EL_Singleton<SoundManager>.GetInstance().ChangeBGMVolumeWithFade(voiceVolume, BGM_FADE_TIME);

                EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + voiceCueName, SoundManager.VOICE_GROUP.Talk, SoundManager.VOICE_PRIORITY.ENEMY, this.OnCompletePlayVoice);
            }
        }
    }

    /// <summary>
    /// Passed to PlayVoice as its completion callback; fades BGM over the same 0.5 seconds to the
    /// value GetBGMVolume returns at that moment.
    /// </summary>
    private void OnCompletePlayVoice()
    {
        float bgmVolume = EL_Singleton<SoundManager>.GetInstance().GetBGMVolume();
        EL_Singleton<SoundManager>.GetInstance().ChangeBGMVolumeWithFade(bgmVolume, BGM_FADE_TIME);
    }

    /// <summary>
    /// Same as the improve callback, but forwards the facility ID to the awake list delegate.
    /// </summary>
    private void OnPressedAwakeDetail(EX2D_Button button)
    {
        if (this.m_awakeDetailDelegate != null) {
            this.m_awakeDetailDelegate(this.m_facilityID);
        }
    }

    /// <summary>
    /// True only while the Animation cached by an animated Setup is playing.
    /// </summary>
    public bool IsPlayingAnimation()
    {
        return this.m_anim != null && this.m_anim.isPlaying;
    }

    #endregion
}

/// <summary>
/// Area awake facility info setting parameter.
/// </summary>
public class AreaAwakeFacilityInfoSettingParam
{
    /// <summary>
    ///  施設ID.
    /// </summary>
    public int facilityID;

    /// <summary>
    /// 必要施設ポイント.
    /// </summary>
    public int requiredFacilityPoint;

    /// <summary>
    /// 現在の施設ポイント.
    /// </summary>
    public int currentFacilityPoint;

    /// <summary>
    /// 施設レベル.
    /// </summary>
    public int currentLevel;

    /// <summary>
    /// 施設ロゴテクスチャ.
    /// </summary>
    public Texture2D facilityLogoTexture;

    /// <summary>
    /// 覚醒情報リスト.
    /// </summary>
    public List<SkillData> awakeList;

    /// <summary>
    /// ボイス再生する名前リスト.
    /// </summary>
    public List<string> voiceNameList;

    /// <summary>
    ///  強制委託ボタン押下時のデリゲート.
    /// </summary>
    public System.Action<int> onPressedImprove;

    /// <summary>
    /// 覚醒一覧ボタン押下時のデリゲート.
    /// </summary>
    public System.Action<int> onPressedAwake;
}
