/*
 * Runs the quest selection window for a stage. It fills a scrolling quest list and animates it
 * open, then takes the player through choosing a quest, a helper and a deck before asking the
 * server to start the quest. A STATE field gates each step: INIT lasts until the opening finishes,
 * MAIN is for picking a quest, HELPER_SELECT is while the helper list is up, DIALOG is once the
 * deck and Yes/No buttons show, and CONFIRM is while the start request runs. Most steps are
 * chained through iTween oncomplete handlers named by string, so renaming one of those methods
 * breaks the chain without a compile error. On success the server reply is copied into GameManager
 * and PlayersStatus, and the owner's close delegate receives the quest index; closing from the
 * quest list passes -1 instead.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TUTORIAL_ID = Consts.TUTORIAL_ID;

/// <summary>
/// StageManager.
/// </summary>
public class StageManager : EL_Singleton<StageManager>
{
    /// <summary>
    /// How far the back button starts off to the left. Open shifts it by minus this amount, and the
    /// open animations or the deck-scene branch shift it back by plus this amount, so every one of
    /// those places must use the same constant.
    /// </summary>
    public const float BACK_BUTTON_OFFSETX = 500;

    /// <summary>
    /// The TOURNAMEN t_ ope n_ QUES t_ ID.
    /// </summary>
    private const int TOURNAMENT_OPEN_QUEST_ID = 7;

    /// <summary>
    /// The TUTORIA l_ BATTL e_ QUES t_ INDEX.
    /// </summary>
    public const int TUTORIAL_BATTLE_QUEST_INDEX = 0;
    /// <summary>
    /// The TUTORIA l_ EVEN t_ BATTL e_ QUES t_ INDEX.
    /// </summary>
    public const int TUTORIAL_EVENT_BATTLE_QUEST_INDEX = 3;

    /// <summary>
    /// The DEFAUL t_ OVERLA y_ CAMER a_ DEPTH.
    /// </summary>
    private const int DEFAULT_OVERLAY_CAMERA_DEPTH = 2;
    /// <summary>
    /// The TUTORIA l_ OVERLA y_ CAMER a_ DEPTH.
    /// </summary>
    private const int TUTORIAL_OVERLAY_CAMERA_DEPTH = 3;

    /// <summary>
    /// クエスト出力要求でアクションポイントが足りなかった時のエラーリターンコードです
    /// </summary>
    public const int ERROR_SHORTAGE_ACTION = -1;

    /// <summary>
    /// クエスト出力要求でデッキの合計コストが160を越えているコストのエラーリターンコードです
    /// </summary>
    public const int ERROR_DECK_COST_OVER = -2;
    /// <summary>
    /// クエスト出力要求でMPムースが足りなかった時のエラーリターンコードです
    /// </summary>
    public const int ERROR_SHORTAGE_CRYSTAL = -1;
    /// <summary>
    /// Server result for a defender quest with an invalid opponent. OnQuestStepDataComplete shows a
    /// fixed dialog and then passes this code straight to the close delegate instead of returning
    /// to the deck dialog.
    /// </summary>
    public const int ERROR_DEFENDER_INVALID_ENEMY = -121203;
    /// <summary>
    /// Quest出力要求でQuestが条件で出れないエラーリターンコードです
    /// </summary>
    public const int ERROR_LIMIT_QUEST = -4;
    /// <summary>
    /// Quest出力要求でのアイテム不足のエラーリターンコードです
    /// </summary>
    public const int ERROR_SHORTAGE_ITEM = -7;
    /// <summary>
    /// Quest出力要求での軌跡メーターチェックによるTALK再生のエラーリターンコードです。     
    /// </summary>
    public const int ERROR_DECK_CONDITION_AND_PLAY_TALKSTORY = -8;

    /// <summary>
    /// クエスト出力要求でイベントポイントが足りなかった時のエラーリターンコードです
    /// </summary>
    public const int ERROR_SHORTAGE_EVENT_POINT = -9;
    /// <summary>
    /// captureRaidDeckEntryで部屋が満員だったときのエラーリターンコードです
    /// </summary>
    public const int ERROR_MASSIVERAID_FULL_ROOM = -14040104;
    /// <summary>
    /// captureRaidDeckEntryでバトルデータが無いときのエラーリターンコードです
    /// </summary>
    public const int ERROR_MASSIVERAID_BATTLE_DATA_NULL = -14040109;

    /// <summary>
    /// イベントバナーの表示位置
    /// </summary>
    private static readonly Vector3 EVENT_BANNER_POS = new Vector3(0f, 330f, 0f);

    /// <summary>
    /// STATE
    /// </summary>
    public enum STATE : int
    {
        /// <summary>
        /// Starting state until the opening ends. JudgeEnableFacilityEventBannerButton refuses
        /// banner buttons here, while SetActiveQuestListAndHelperList still toggles the quest menu.
        /// </summary>
        INIT = 0,
        /// <summary>
        /// Quest list shown and selectable. QuestSelected only proceeds from this state, and Back
        /// from here closes the whole window.
        /// </summary>
        MAIN,
        /// <summary>
        /// Set as soon as a quest is chosen, before the helper list has finished opening. Back from
        /// here returns to MAIN.
        /// </summary>
        HELPER_SELECT,
        /// <summary>
        /// Deck and Yes/No are shown after a helper is picked. OnPressedYes and OnPressedNo act
        /// only in this state.
        /// </summary>
        DIALOG,
        /// <summary>
        /// A start request or its dialogs are in progress. OnQuestConfirmComplete returns to DIALOG
        /// after a refusal, and facility banner buttons are disabled meanwhile.
        /// </summary>
        CONFIRM
    }

    /// <summary>
    /// Ons the close stage complete delegate.
    /// </summary>
    /// <param name="result">Result.</param>
    public delegate void OnCloseStageCompleteDelegate(int result);

    /// <summary>
    /// The state.
    /// </summary>
    private STATE state = STATE.INIT;

    /// <summary>
    /// The explain.
    /// </summary>
    public GameObject Explain;
    /// <summary>
    /// The quest list.
    /// </summary>
    public GameObject QuestList;
    /// <summary>
    /// The back button.
    /// </summary>
    public GameObject BackButton;

    /// <summary>
    /// The deck.
    /// </summary>
    public DeckSelector Deck;

    /// <summary>
    /// The helper list.
    /// </summary>
    public HelperListManager helperList;

    /// <summary>
    /// The button yes.
    /// </summary>
    public GameObject ButtonYes;
    /// <summary>
    /// The button no.
    /// </summary>
    public GameObject ButtonNo;

    /// <summary>
    /// The touch collision.
    /// </summary>
    public TouchCollision touchCollision;

    /// <summary>
    /// Touch area that forwards card taps to the helper list as OnCardTap. It is off while the
    /// helper list scrolls, is turned on once the deck dialog is shown, and is off again during a
    /// start request.
    /// </summary>
    [SerializeField]
    private TouchCollision m_HelperDetailCollision;

    /// <summary>
    /// Touch area for the quest list. It is active while the quest list is interactive and turned
    /// off whenever the helper list takes over input.
    /// </summary>
    [SerializeField]
    private TouchCollision m_QuestListCollision;

    /// <summary>
    /// The helper title.
    /// </summary>
    public GameObject helperTitleObject;
    /// <summary>
    /// Sprite text for the helper list title. It is set from the HELPER_SELECT_TITLE string and
    /// committed each time the list opens.
    /// </summary>
    public exSpriteFont helperTitle;

    /// <summary>
    /// The quest scroll.
    /// </summary>
    public QuestScroll questScroll;

    /// <summary>
    /// The title text.
    /// </summary>
    public SysFontText titleText;
    /// <summary>
    /// The exlain text.
    /// </summary>
    public SysFontText exlainText;

    /// <summary>
    /// The obj_npc.
    /// </summary>
    public GameObject obj_npc;

    /// <summary>
    /// The finger.
    /// </summary>
    private GameObject finger;

    /// <summary>
    /// チュートリアル:ヘルパー選択のFinger.
    /// </summary>
    private GameObject selectHelperFinger;

    /// <summary>
    /// The m_defence BG.
    /// </summary>
    private GameObject m_defenceBG;
    /// <summary>
    /// Opponent members from the last successful start reply. LoadDefenceMemberIcon builds icon
    /// paths from them, and its completion handler pairs each member with the texture at the same
    /// index.
    /// </summary>
    private List<DefenceQuestMemberData> m_defQuestMemberList;

    /// <summary>
    /// The stage quest list.
    /// </summary>
    public List<GameObject> stageQuestList;

    /// <summary>
    /// The stage quest_pos.
    /// </summary>
    public List<Vector2> stageQuest_pos;

    /// <summary>
    /// The isEnable.
    /// </summary>
    private bool isEnable = false;

    /// <summary>
    /// The current quest index.
    /// </summary>
    private int current_quest_index;
    /// <summary>
    /// The current quest data.
    /// </summary>
    private QuestData current_quest_data;

    /// <summary>
    /// The on close stage complete delegate.
    /// </summary>
    private OnCloseStageCompleteDelegate onCloseStageCompleteDelegate = null;

    /// <summary>
    /// The has helper selected.
    /// </summary>
    private bool isHelperSelected = false;

    /// <summary>
    /// User id of the helper tapped last, or -1 until one is chosen. It is sent with every start
    /// request and used to hide or reposition that helper's card.
    /// </summary>
    private int selectedHelperUserId = -1;

    /// <summary>
    /// The token.
    /// </summary>
    private string token;

    /// <summary>
    /// The overlay camera.
    /// </summary>
    public Camera overlayCamera;
    /// <summary>
    /// The scroll view camera.
    /// </summary>
    public Camera scrollViewCamera;

    /// <summary>
    /// Item panel created the first time a helper is chosen in an area of event type 4 that has
    /// event stage data. Later visits reuse the panel and only reinitialize it.
    /// </summary>
    private LCLItemShort m_LCLItemShort;

    /// <summary>
    /// True while the deck list opened from the deck selector is on screen. OnPressedYes ignores
    /// presses while it is set.
    /// </summary>
    private bool m_isShowingDeckJumpList = false;
    /// <summary>
    /// Deck list screen. Open wires its show, hide and change-button callbacks back into this
    /// class, and toggleDeckList does nothing if the field is unassigned.
    /// </summary>
    public DeckListManager m_deckListManager;

    /// <summary>
    /// 表示中のイベントバナー
    /// </summary>
    private EventTopBannerBase m_eventBanner;

    /// <summary>
    /// カードのステータス表示が可能か
    /// </summary>
    private bool m_IsEnableToViewCharaStatus = true;

    /// <summary>
    /// カードのステータス表示中にする
    /// </summary>
    public void SetViewCharaStatusFlag() {
        // Set while a card's status view is open, so that the card tap callbacks on the deck and
        // the helper list can refuse to open a second view.
        m_IsEnableToViewCharaStatus = false;
    }

    /// <summary>
    /// カードのステータス表示を解除する
    /// </summary>
    public void ResetViewCharaStatusFlag() {
        // Cleared when the status view closes, which lets the next card tap open one again.
        m_IsEnableToViewCharaStatus = true;
    }

    /// <summary>
    /// カードのステータスを表示できるか
    /// </summary>
    public bool IsEnableToViewCharaStatus() {
        return m_IsEnableToViewCharaStatus;
    }

    /// <summary>
    /// Inits the.
    /// </summary>
    protected override void Initialize() {
    }

    /// <summary>
    /// Inits this instance.
    /// </summary>
    public void Init() {
        // Buttons are disabled first, so nothing can be pressed until OnOpenComplete enables them
        // after the opening animation.
        SetEnable(false);
        Open();
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close() {
        // Destroys the parent object, which removes this window together with its sibling objects
        // rather than only this component's object.
        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update() {
    }

    /// <summary>
    /// Open this instance.
    /// </summary>
    private void Open() {

        // Builds the window from the current stage: quest scroll, title, description, NPC picture,
        // starting positions for the animations and the deck callbacks. It then branches on how
        // the window was entered, loads the quest button images and runs the opening animation.
        GameManager gm = GameManager.GetInstance();
        StageData stageData = gm.GetCurrentStageData();

        // The scroll is initialized before Setup, so the quest list and its press callback are
        // attached to a fresh scroll.
        questScroll.Initialize();

        questScroll.Setup(stageData, OnPressedQuestList);
        questScroll.SetQuestListMenuActive(true);
        m_QuestListCollision.gameObject.SetActive(true);

        titleText.Text = stageData.name;
        // Stage text uses @@ as its line break marker, so "Line1@@Line2" is shown as two lines.
        exlainText.Text = stageData.text.Replace("@@", "\n");

        // Only the first texture in the array is used. A null array or a null first entry hides
        // the NPC object entirely.
        Texture2D[] texture = GameManager.I.GetCurrentStageNpcTexture();
        if (texture == null || texture[0] == null) {
            obj_npc.SetActive(false);
        }
        else {
            obj_npc.renderer.material.mainTexture = texture[0];
            // Clamp stops the texture from repeating at the edges of the NPC quad.
            obj_npc.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
        }

        // The explain panel and quest list start collapsed so PlayOpenAnimation and
        // OnExplainComplete can scale them up. The back button starts off-screen to the left.
        QuestList.transform.localScale = new Vector3(1f, 0f, 1f);
        Explain.transform.localScale = Vector3.zero;
        BackButton.transform.localPosition += (Vector3.right * -BACK_BUTTON_OFFSETX);

        // The deck selector stays hidden until a helper is chosen in OnSelectHelperComplete.
        Deck.gameObject.SetActive(false);

        // Before the CARD_OPEN tutorial step the player cannot change decks here.
        if (PlayersStatus.I.TutorialId < TUTORIAL_ID.CARD_OPEN) {
            Deck.lockDeck = true;
        }
        // The deck selector's show-list request goes to showDeckList. The deck list manager
        // reports back through the handlers below, which hide the quest and helper lists while its
        // list is open.
        Deck.setShowDeckListDelegate(showDeckList);
        m_deckListManager.setShowDeckListDelegate(showDeckListDelegate);
        m_deckListManager.setHideDeckListDelegate(hideDeckListDelegate);
        m_deckListManager.setOnClickDeckChangeBtn(onClickDeckChangeBtn);

        // One token is generated each time the window opens. Every start request and retry from
        // this window reuses it.
        token = Utils.GenerateQuestToken();

        // Defender mode hides the quest list and explanation, nudges this window and the deck
        // upward and adds a background. OnOpenComplete later selects quest 0 without player input.
        if (GameManager.I.IsDefender()) {
            QuestList.SetActive(false);
            Explain.SetActive(false);

            transform.localPosition += Vector3.up * 19.5f;
            Deck.transform.localPosition += Vector3.up * 75f;

            m_defenceBG = Instantiate(
                Resources.Load("Prefabs/Event/Defence/DefenceQuestBG")
            ) as GameObject;
            // Parented under this object so the background moves and is destroyed with the window.
            m_defenceBG.transform.parent = transform;
            m_defenceBG.transform.localPosition = new Vector3(0f, 75f, 0f);
            m_defenceBG.transform.localScale = Vector3.one;
        } else if (GameManager.I.getIsFromeDeckScene()) {
            // When returning from the deck scene, the panels appear at full size and the back
            // button is placed on-screen at once, because PlayOpenAnimation skips the animation
            // for this case.
            Explain.gameObject.transform.localScale = Vector3.one;
            QuestList.gameObject.transform.localScale = Vector3.one;

            Vector3 pos = BackButton.transform.localPosition;
            BackButton.transform.localPosition = new Vector3(
                pos.x + StageManager.BACK_BUTTON_OFFSETX, pos.y, pos.z
            );
        } else {
            // Only a normal entry shows the event banner at this point. A deck-scene entry shows
            // it later in OnOpenComplete, and defender mode shows none.
            isShowEventBanner(true);
        }

        // The opening animation waits until the quest button images are applied or their download
        // fails, so buttons do not change their look partway through the animation.
        ReplaceQuestButton(() => {
            PlayOpenAnimation();
        });
    }

    /// <summary>
    /// Downloads custom button images for the current quests, applies them, and then calls
    /// onComplete once in every branch: no images, a failed download, or images applied. Quests
    /// with state 0 are skipped both when collecting names and when walking stageQuestList. The two
    /// lists therefore line up only if stageQuestList holds one entry per quest whose state is not
    /// 0.
    /// </summary>
    public void ReplaceQuestButton(Action onComplete) {

        ArrayList questList = questScroll.CurrentQuestDataList;
        // A set is used so that quests sharing one image name trigger a single download.
        HashSet<string> registHashsetTexuture = new HashSet<string>();

        for(int i = 0, imax = questList.Count; i < imax; i++){

            QuestData qD = (QuestData)questList[i];

            if(qD.state == 0) continue;

            if(!string.IsNullOrEmpty(qD.eventQuestButtonAll)){
                // all img
                registHashsetTexuture.Add(qD.eventQuestButtonAll);
            }
        }

        int dlMaxQuestCnt = registHashsetTexuture.Count;
        if(dlMaxQuestCnt > 0) {
            // Each name is turned into a full path under the event list image header. Results are
            // matched to quests by name below, not by position.
            List<string> filePath = new List<string>(registHashsetTexuture);
            for (int i = 0; i < dlMaxQuestCnt; i++) {
                filePath[i] = PathManager.I.GetImagePath(filePath[i], PathManager.ImageHeader.EVENT_LIST);
            }

            NetworkRequestManager.GetInstance().requestImagesByPath(filePath, delegate(int result, Texture2D[] textureArray) {
                // A failed download keeps the default buttons and still lets the opening continue.
                if (result < 0) {
                    onComplete();
                    return;
                }

                // listPos indexes stageQuestList. It advances for every quest whose state is not
                // 0, even one with no custom image, so positions stay aligned with the buttons.
                int listPos = 0;
                for (int i = 0, imax = questList.Count; i < imax; i++) {
                    QuestData qD = (QuestData)questList[i];

                    if(qD.state == 0) continue;

                    if(!string.IsNullOrEmpty(qD.eventQuestButtonAll)){

                        // Downloaded textures are matched by file name without extension. For
                        // example, a texture named "btn_a.png" matches a quest whose image name is
                        // "btn_a".
                        Texture2D allTexture = Array.Find(textureArray, delegate(Texture2D checkTex) {
                            return Path.GetFileNameWithoutExtension(checkTex.name) == qD.eventQuestButtonAll;
                        });
                        // The image is applied only when it was found and the quest's onlyTalkFlg
                        // is above zero.
                        if(allTexture != null && qD.onlyTalkFlg > 0) {
                            var mScript = stageQuestList[listPos].GetComponent<MemoreisScriptList>();
                            mScript.SetEventButtonImg(allTexture, qD.isShowTitleText);
                        }
                    }
                    listPos++;
                }
                onComplete();
            },0,false);
        }else{
            onComplete();
        }
    }

    /// <summary>
    /// Plaies the open animation.
    /// </summary>
    private void PlayOpenAnimation() {
        // Defender mode only slides the back button in and then finishes through
        // OnStageQuestComplete. A deck-scene return finishes at once. Otherwise the explanation
        // grows first and chains on to OnExplainComplete.
        if (GameManager.I.IsDefender()) {
            iTween.MoveTo(BackButton.gameObject,
                iTween.Hash("x", BackButton.transform.localPosition.x + StageManager.BACK_BUTTON_OFFSETX,
                            "islocal", true,
                            "time", 0.2f,
                            "easetype", iTween.EaseType.easeInOutQuad,
                            "oncomplete", "OnStageQuestComplete",
                            "oncompletetarget", gameObject)
            );
        }
        else if (GameManager.I.getIsFromeDeckScene()) {
            //アニメーション無く完了させる
            OnOpenComplete();
        }
        else {
            iTween.ScaleTo(Explain.gameObject,
                iTween.Hash("scale", Vector3.one,
                            "islocal", true,
                            "time", 0.2f,
                            "easetype", iTween.EaseType.easeInOutQuad,
                            "oncomplete", "OnExplainComplete",
                            "oncompletetarget", gameObject)
            );
        }
    }

    /// <summary>
    /// Raises the explain complete event.
    /// </summary>
    private void OnExplainComplete() {
        // Second step of the normal opening. It unfolds the quest list vertically, and then
        // OnQuestListComplete slides the quest buttons in.
        iTween.ScaleTo(QuestList.gameObject,
            iTween.Hash("y", 1f,
                        "time", 0.2f,
                        "easetype", iTween.EaseType.easeInOutQuad,
                        "oncomplete", "OnQuestListComplete",
                        "oncompletetarget", gameObject)
        );
    }

    /// <summary>
    /// Raises the quest list complete event.
    /// </summary>
    private void OnQuestListComplete() {
        // Each quest button slides to x 0 with a stagger of 0.1 s per index. Only the last button
        // names OnStageQuestComplete; the others pass "dummy". With three buttons the last one
        // starts at 0.2 s and arrives at 0.4 s.
        int count = stageQuestList.Count;
        for (int i = 0; i < count; i++) {
            iTween.MoveTo(stageQuestList[i],
                iTween.Hash("x", 0,
                            "islocal", true,
                            "time", 0.2f,
                            "delay", i * 0.1f,
                            "easetype", iTween.EaseType.linear,
                            "oncomplete", i != (count - 1) ? "dummy" : "OnStageQuestComplete",
                            "oncompletetarget", gameObject)
            );
        }

        // The back button slides in at the same time, by the same offset Open moved it away.
        iTween.MoveTo(BackButton.gameObject,
            iTween.Hash("x", BackButton.transform.localPosition.x + StageManager.BACK_BUTTON_OFFSETX,
                        "islocal", true,
                        "time", 0.2f,
                        "easetype", iTween.EaseType.easeInOutQuad)
        );
    }

    /// <summary>
    /// Raises the pressed quest list event.
    /// </summary>
    /// <param name="result">Result.</param>
    private void OnPressedQuestList(int result) {
        // Passes the pressed result to the area manager and then folds the whole window away.
        AreaManager.I.OnPressedLeveTalkScriptlList(result);
        CloseTalkQuestList();
    }

    /// <summary>
    /// Closes the talk list
    /// </summary>
    private void CloseTalkQuestList() {
        // Scales the parent to zero height, and when that finishes CloseQuestListComp deactivates
        // this object. The parent itself is not destroyed here.
        iTween.ScaleTo(transform.parent.gameObject,
            iTween.Hash("y", 0f,
                        "time", 0.2f,
                        "easetype", iTween.EaseType.easeInOutQuad,
                        "oncompletetarget", gameObject,
                        "oncomplete", "CloseQuestListComp")
        );
    }

    /// <summary>
    /// Forwards to the area manager's talk UI toggle with fixed extra arguments. Does nothing when
    /// no area manager exists.
    /// </summary>
    void TalkUiActive(bool active) {
        if(AreaManager.I != null) {
            AreaManager.I.TalkUiActive(active, -1, true);
        }
    }

    /// <summary>
    /// Closes the quest list.
    /// </summary>
    /// <param name="active">If set to <c>true</c> active.</param>
    private void CloseQuestList(bool active) {
        // Scales this object's height to 1 when active and to 0 otherwise, over 0.2 s. No
        // completion handler is named.
        if (active) {
            iTween.ScaleTo(gameObject,
                iTween.Hash("y", 1f,
                            "time", 0.2f,
                            "easetype", iTween.EaseType.easeInOutQuad,
                            "oncompletetarget", gameObject)
            );
        }
        else {
            iTween.ScaleTo(gameObject,
                iTween.Hash("y", 0f,
                            "time", 0.2f,
                            "easetype", iTween.EaseType.easeInOutQuad,
                            "oncompletetarget", gameObject)
            );
        }
    }

    /// <summary>
    /// Closes the quest list comp.
    /// </summary>
    private void CloseQuestListComp() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Raises the stage quest complete event.
    /// </summary>
    private void OnStageQuestComplete() {
        OnOpenComplete();
    }

    /// <summary>
    /// Raises the open complete event.
    /// </summary>
    private void OnOpenComplete() {
        // Runs once the opening has finished by any route. It enters MAIN, enables the buttons,
        // places tutorial fingers, and for defender or deck-scene entries selects a quest
        // automatically.
        state = STATE.MAIN;
        SetEnable(true);

        GameManager gm = GameManager.GetInstance();
        StageData stageData = gm.GetCurrentStageData();

        if (AreaManager.I != null) {
            // 友情選択チュートリアル
            if (AreaManager.I.isTutorialTrriger(TUTORIAL_ID.HELPER_SELECT) || AreaManager.I.isTutorialTrriger(TUTORIAL_ID.BATTLE_1)) {
                // Any finger from an earlier pass is removed before a new one may be created, so
                // at most one exists at a time.
                Destroy(finger);

                // The finger appears only in stage id 1 and only if there is at least one quest.
                // It is placed by world position far to the left rather than attached to a quest
                // button.
                if (stageQuestList.Count > 0 && stageData.id == 1) {

                    finger = Instantiate(
                        Resources.Load("Prefabs/Tutorial/Finger")
                    ) as GameObject;

                    finger.transform.parent = transform;
                    finger.transform.position = new Vector3(-2000f, 40f, -11);
                }

            } else if (AreaManager.I.isTutorialTrriger(TUTORIAL_ID.EVENT_BOSS_BATTLE)) {
                Destroy(finger);

                // This branch needs stage id 3 and at least four quests, so that index
                // TUTORIAL_EVENT_BATTLE_QUEST_INDEX (3) exists. The finger is parented to that
                // quest button so it moves with it.
                if (stageQuestList.Count > 3 && stageData.id == 3) {

                    finger = Instantiate(
                        Resources.Load("Prefabs/Tutorial/Finger")
                    ) as GameObject;

                    GameObject parent = stageQuestList[TUTORIAL_EVENT_BATTLE_QUEST_INDEX];
                    finger.transform.parent = parent.transform;
                    finger.transform.localPosition = new Vector3(0, 0, -21);
                }
            }
        }

        // Defender mode picks quest 0 without the player choosing.
        if (gm.IsDefender()) {
            //ディフェンスの場合はQuestのドロップダウンを一番最上位のクエストでスキップする
            QuestSelected(0);
        }
        // A deck-scene return reselects the quest index stored in GameManager. If the player is
        // also a defender, QuestSelected has already run for 0, and this second call returns early
        // because the state is no longer MAIN.
        if (gm.getIsFromeDeckScene()) {
            isShowEventBanner(true);
            QuestSelected(gm.getNowQuestIndex());
        }
    }

    /// <summary>
    /// Quests the selected.
    /// </summary>
    /// <param name="_index">Index.</param>
    public void QuestSelected(int _index) {
        // The back button is disabled even when the call is then ignored. OpenHelperList turns it
        // back on once the helper list opens.
        BackButton.GetComponent<EX2D_Button>().ButtonEnable = false;

        // Only acts from MAIN, so repeated taps during the transition are dropped.
        if (state != STATE.MAIN)
            return;

        // The index refers to the quest list for the current difficulty mode. The same index also
        // selects the button in stageQuestList, so the two must be in the same order.
        ArrayList questDataList = GameManager.I.GetQuestDataList(GameManager.I.GetCurrentDifficultyMode());
        current_quest_index = _index;
        current_quest_data = (QuestData)questDataList[current_quest_index];

        // State moves to HELPER_SELECT right away, before any animation, which also blocks further
        // selections.
        state = STATE.HELPER_SELECT;

        // the decide sound.
        SoundManager.I.PlaySE(SoundManager.SE.Decide);

        // The tutorial finger is hidden, not destroyed. OnCloseStageQuestComplete shows it again
        // when the player goes back.
        if (finger != null) {
            finger.SetActive(false);
        }

        OpenDialog();
    }

    /// <summary>
    /// Opens the dialog.
    /// </summary>
    private void OpenDialog() {

        // Disables every quest button so no other quest can be picked during the helper step.
        // HelperSelectToMain and OnCloseDeckComplete enable them again.
        foreach(GameObject obj in (stageQuestList)) {

            EX2D_Button button = obj.GetComponentInChildren<EX2D_Button>();

            if(button != null) {
                button.ButtonEnable = false;
            }
        }

        // Defender mode opens the helper list without moving the quest buttons.
        if (GameManager.I.IsDefender()) {
            OnOpenListComplete();
        }

        // A deck-scene return shifts every quest button 530 units to the right in world space at
        // once, without animating, and then opens the helper list.
        if (GameManager.I.getIsFromeDeckScene()) {
            for (int i = 0; i < stageQuestList.Count; i++) {
                stageQuestList[i].transform.position -= new Vector3(-530f, 0f, 0f);
            }

            OnOpenListComplete();
            return;
        }

        if (questScroll != null) {
            questScroll.SetQuestListMenuActive(false);
        }


        // Quests flagged with qtMemChk show a warning dialog first on devices judged to be low
        // quality. In that case the buttons move from the dialog's callback.
        if(current_quest_data.qtMemChk) {
            //非ハイエンド機の場合は警告を出す
            if(RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default, false)) {
                Utils.ShowLowQualityDialog(() => {
                    MoveStageQuestList();
                });

                return;
            }
        }

        MoveStageQuestList();
    }

    /// <summary>
    /// Slides the chosen quest button left to x -530 and all others right to x 530, each delayed by
    /// 0.1 s times its index. Only the chosen button's tween calls OnOpenListComplete, so the
    /// helper list opens when that button arrives. For index 2 this happens after a 0.2 s delay
    /// plus 0.2 s of travel.
    /// </summary>
    private void MoveStageQuestList() {
        int count = stageQuestList.Count;
        for (int i = 0; i < count; i++) {
            if (i == current_quest_index) {
                iTween.MoveTo(stageQuestList[i],
                    iTween.Hash("x", -530f,
                                "islocal", true,
                                "time", 0.2f,
                                "delay", i * 0.1f,
                                "easetype", iTween.EaseType.linear,
                                "oncomplete", "OnOpenListComplete",
                                "oncompletetarget", gameObject)
                );
            }
            else {
                iTween.MoveTo(stageQuestList[i],
                    iTween.Hash("x", 530f,
                                "islocal", true,
                                "time", 0.2f,
                                "delay", i * 0.1f,
                                "easetype", iTween.EaseType.linear)
                );
            }
        }
    }

    /// <summary>
    /// Raises the open list complete event.
    /// </summary>
    private void OnOpenListComplete() {
        OpenHelperList();
    }

    /// <summary>
    /// Opens the helper list.
    /// </summary>
    private void OpenHelperList() {
        // Resets and fills the helper list, then sets up touch input for it. isHelperSelected is
        // cleared so the next tap on a helper is accepted.
        helperList.Initialize();
        helperList.Setup();
        helperList.transform.localScale = Vector3.one;
        isHelperSelected = false;

        // Only helpers that have not expired are listed.
        HelperData[] helperDataList = GameManager.I.GetHelpersWithoutExpired();
        helperList.SetHelperListData(helperDataList, new HelperListManager.OnHelperPressedDelegate((HelperData helperData) => {

            // The flag makes the handler accept a single tap. A second tap during the closing
            // animation is ignored until DialogToHelperSelect clears the flag.
            if (!isHelperSelected) {

                isHelperSelected = true;

                Destroy(selectHelperFinger);

                selectedHelperUserId = helperData.status.userId;

                // Closes the list around the chosen helper's card. OnHelperCloseComplete is called
                // straight after this call, not when the animation ends.
                helperList.CloseList(0.3f, helperData.status.userId, -210f);

                OnHelperCloseComplete();
            }
        }));

        //友達カードをタップした時のイベントを登録
        helperList.SetCardTapCallBacks(
            () => SetViewCharaStatusFlag(),
            () => ResetViewCharaStatusFlag(),
            () => IsEnableToViewCharaStatus()
        );

        questScroll.SetQuestListMenuActive(false);
        questScroll.SetScrollBarRootActive(false);
        questScroll.RestoreDisplayMainInfo();
        // The quest list touch area is turned off so taps reach only the helper list.
        m_QuestListCollision.gameObject.SetActive(false);

        touchCollision.gameObject.SetActive(true);

        //タッチ用の当たり判定をウィンドウのサイズに合わせる
        var collider = touchCollision.GetComponentInChildren<BoxCollider>();
        // The touch area is widened to the visible width of the UI camera: orthographic size times
        // 2 times the screen aspect ratio. With size 5 on a 1280x720 screen that is 5 * 2 *
        // 1.777..., about 17.8 units.
        if (collider != null) {
            float panelWidth = GameManager.I.UICamera.orthographicSize * 2 * ((float)Screen.width / (float)Screen.height);
            Vector3 size = collider.bounds.size;
            collider.size = new Vector3(panelWidth, size.y, size.z);
        }

        // At or before the HELPER_SELECT tutorial step, the tutorial talk plays first. Touch input
        // is set up only in its callback, after the tutorial has advanced.
        if (PlayersStatus.I.TutorialId <= TUTORIAL_ID.HELPER_SELECT) {
            OpenHelperSelectTutorial(delegate {
                if (selectHelperFinger != null) {
                    Destroy(selectHelperFinger);
                }

                // A fresh finger for the helper tutorial, placed by world position far to the
                // left.
                selectHelperFinger = Instantiate(
                    Resources.Load("Prefabs/Tutorial/Finger")
                ) as GameObject;

                selectHelperFinger.transform.parent = transform;
                selectHelperFinger.transform.position = new Vector3(-2000f, 0f, -11);

                touchCollision.gameObject.SetActive(true);
                // Taps and swipes are sent to the helper list as OnTouch and OnSwipe messages,
                // with a threshold value of 16.
                touchCollision.Initialize(helperList.gameObject, "OnTouch", "OnSwipe", 16f);

                m_HelperDetailCollision.gameObject.SetActive(false);
                m_HelperDetailCollision.Initialize(helperList.gameObject, "OnCardTap", string.Empty, 16f);

                // Returns the overlay camera to its normal depth after the tutorial raised it.
                overlayCamera.depth = DEFAULT_OVERLAY_CAMERA_DEPTH;
            });
        } else if (PlayersStatus.I.TutorialId <= TUTORIAL_ID.HELPER_SELECT) {

            if (selectHelperFinger != null) {
                Destroy(selectHelperFinger);
            }

            selectHelperFinger = Instantiate(
                Resources.Load("Prefabs/Tutorial/Finger")
            ) as GameObject;

            selectHelperFinger.transform.parent = transform;
            selectHelperFinger.transform.position = new Vector3(-2000f, 0f, -11);

            touchCollision.gameObject.SetActive(true);
            touchCollision.Initialize(helperList.gameObject, "OnTouch", "OnSwipe", 16f);

            m_HelperDetailCollision.gameObject.SetActive(false);
            m_HelperDetailCollision.Initialize(helperList.gameObject, "OnCardTap", string.Empty, 16f);

        } else {
            // Normal path: the same touch setup as in the tutorial callback, without the finger or
            // the camera change.
            touchCollision.gameObject.SetActive(true);
            touchCollision.Initialize(helperList.gameObject, "OnTouch", "OnSwipe", 16f);

            m_HelperDetailCollision.gameObject.SetActive(false);
            m_HelperDetailCollision.Initialize(helperList.gameObject, "OnCardTap", string.Empty, 16f);
        }

        helperTitleObject.SetActive(true);

        // The title text is set and then committed, so the new text is applied to the sprite font.
        helperTitle.text = GameString.GetString("HELPER_SELECT_TITLE");
        helperTitle.Commit();

        helperList.OpenList(0.3f);

        // The back button is enabled again here after QuestSelected disabled it, so Back works
        // during helper selection.
        BackButton.GetComponent<EX2D_Button>().ButtonEnable = true;
    }

    /// <summary>
    /// Raises the helper close complete event.
    /// </summary>
    private void OnHelperCloseComplete() {

        // Hands input back from the helper list to the quest list area, hides the helper title,
        // and moves to DIALOG before the deck is set up.
        touchCollision.gameObject.SetActive(false);
        m_QuestListCollision.gameObject.SetActive(true);

        helperTitleObject.SetActive(false);

        state = STATE.DIALOG;

        OnSelectHelperComplete();
    }

    /// <summary>
    /// Raises the select helper complete event.
    /// </summary>
    private void OnSelectHelperComplete() {
        // Prepares the deck dialog: an optional item panel, the deck selector and the Yes/No
        // buttons. The quest button moves back into place once all deck thumbnails have loaded.
        GameManager gm = GameManager.GetInstance();

        var data = gm.GetCurrentStageData();
        var area = gm.GetCurrentAreaData();

        // アシストキャラアイテムのイベントだったら
        if ((data.eveEventStageData != null) && (area != null) && (area.eventAreaType == 4)) {
            // The panel is placed 100 units above the back button and initialized with data for
            // the main deck's leader card.
            if (m_LCLItemShort == null) {
                GameObject obj = Instantiate(
                    Resources.Load("Prefabs/Event/EVE/LCLItemShort")
                ) as GameObject;
                obj.transform.parent = gameObject.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(0.0f, BackButton.transform.localPosition.y + 100.0f, 0.0f);

                m_LCLItemShort = obj.GetComponent<LCLItemShort>();
            }

            m_LCLItemShort.Initialize(GetLCLItemShortData(gm.GetMainDeckNo()));
            m_LCLItemShort.PrepareOpen(true);
        }

        // Deck changes are reported to ChangeDeckCallback so the item panel can follow the new
        // deck.
        Deck.SetChangeDeckCallbackWithNextDeckNo(ChangeDeckCallback);

        m_HelperDetailCollision.gameObject.SetActive(true);

        // Yes/No start with zero width so OnOpenDeckComplete can grow them horizontally.
        ButtonYes.transform.localScale = new Vector3(0f, 1f, 1f);
        ButtonNo.transform.localScale = new Vector3(0f, 1f, 1f);

        // Deck setup waits until all small deck textures are loaded. OnOpenDeckComplete runs once
        // the deck has opened.
        GameManager.I.LoadAllUserDeckSmallTextures(() => {
            Deck.gameObject.SetActive(true);
            Deck.InitDeck(() => OnOpenDeckComplete(), current_quest_data, current_quest_data.getDeckLimiter());
            //デッキ上限枚数を渡すように引数を追加

            //カードをタップした時のイベントを登録
            Deck.SetCardTapCallBacks(
                () => SetViewCharaStatusFlag(),
                () => ResetViewCharaStatusFlag(),
                () => IsEnableToViewCharaStatus()
            );

            ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
            ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = true;

            // The chosen quest button snaps to the y of the first stored slot, so it sits at the
            // top while the deck is shown.
            Vector3 stagePos = stageQuestList[current_quest_index].transform.localPosition;
            stagePos.y = stageQuest_pos[0].y;
            stageQuestList[current_quest_index].transform.localPosition = stagePos;

            if (GameManager.I.getIsFromeDeckScene()) {
                stageQuestList[current_quest_index].transform.localPosition = new Vector3(0, stagePos.y, stagePos.z);
            }
            else {
                // The deck collider stays off while the quest button slides back to x 0.
                // OnOpenDeckComplete turns it on again.
                var DeckCollision = Deck.gameObject.transform.FindChild("DeckCollision").gameObject;
                if (DeckCollision != null)
                    DeckCollision.SetActive(false);

                iTween.MoveTo(stageQuestList[current_quest_index],
                    iTween.Hash("x", 0f,
                                "islocal", true,
                                "time", 0.2f,
                                "easetype", iTween.EaseType.linear)
                );
            }
        });

        // Both entry flags are cleared here, so later returns to this dialog take the normal
        // animated paths.
        GameManager.I.setIsFromeDeckScene(false);
        GameManager.I.setIsEvent(false);
    }

    /// <summary>
    /// Raises the open deck complete event.
    /// </summary>
    private void OnOpenDeckComplete() {
        // A deck-scene return shows Yes/No at full size at once. Otherwise they grow over 0.1 s
        // and the deck collider is enabled again.
        if (GameManager.I.getIsFromeDeckScene()) {
            ButtonYes.transform.localScale = Vector3.one;
            ButtonNo.transform.localScale = Vector3.one;
        }
        else {
            iTween.ScaleTo(ButtonYes,
                iTween.Hash("x", 1,
                            "islocal", true,
                            "time", 0.1f,
                            "easetype", iTween.EaseType.linear)
            );
            iTween.ScaleTo(ButtonNo,
                iTween.Hash("x", 1,
                            "islocal", true,
                            "time", 0.1f,
                            "easetype", iTween.EaseType.linear)
            );

            var DeckCollision = Deck.gameObject.transform.FindChild("DeckCollision").gameObject;
            if (DeckCollision != null)
                DeckCollision.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the dialog.
    /// </summary>
    private void CloseDialog() {
        // Closes the deck, disables Yes/No and hides the chosen helper's card. The quest buttons
        // go back in OnCloseDeckComplete.
        Deck.CloseAnimation(() => {
            OnCloseDeckComplete();
        });

        ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
        ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;

        helperList.HiddenItem(0.2f, selectedHelperUserId);
    }

    /// <summary>
    /// Raises the close deck complete event.
    /// </summary>
    private void OnCloseDeckComplete() {
        Deck.gameObject.SetActive(false);

        // Sends every quest button back to its stored slot. The chosen button moves without delay,
        // the others stagger by 0.1 s per index, and only the last index calls
        // OnCloseStageQuestComplete. stageQuest_pos must hold an entry for every button. Buttons
        // are enabled at once, not after the move.
        int count = stageQuestList.Count;
        for (int i = 0; i < count; i++) {
            iTween.MoveTo(stageQuestList[i],
                iTween.Hash("x", stageQuest_pos[i].x,
                            "y", stageQuest_pos[i].y,
                            "islocal", true,
                            "time", 0.2f,
                            "delay", i != current_quest_index ? i * 0.1f : 0f,
                            "easetype", iTween.EaseType.linear,
                            "oncomplete", i != (count - 1) ? "dummy" : "OnCloseStageQuestComplete",
                            "oncompletetarget", gameObject)
            );

            var button = stageQuestList[i].GetComponentInChildren<EX2D_Button>();

            if (button != null) {
                button.ButtonEnable = true;
            }
        }
    }

    /// <summary>
    /// Raises the close stage quest complete event.
    /// </summary>
    private void OnCloseStageQuestComplete() {
        // Ends any return to the quest list. It shows the tutorial finger hidden in QuestSelected,
        // enters MAIN, and enables the global GUI input that OnBackButton turned off.
        if (finger != null) {
            finger.SetActive(true);
        }

        state = STATE.MAIN;

        EL_Singleton<EX2D_GUIController>.I.enable = true;
    }

    /// <summary>
    /// Raises the pressed yes event.
    /// </summary>
    /// <param name="button">Button.</param>
    public void OnPressedYes(EX2D_Button button) {
        // Ignored unless the state is DIALOG, the deck is not animating and the deck jump list is
        // closed. An open card status view on the deck or the helper list also blocks it.
        if (state != STATE.DIALOG || Deck.isMoving || m_isShowingDeckJumpList)
            return;

        if (Deck.IsOpenCardStatusView || this.helperList.IsCardView())
            return;

        StageQuest stageQuest = null;

        // The button at the chosen index must carry a StageQuest component; without one the press
        // does nothing.
        GameObject obj = stageQuestList[current_quest_index];

        if (obj != null) {
            stageQuest = obj.GetComponent<StageQuest>();
        }

        if (stageQuest == null)
            return;

        // An invalid deck is never sent to the server; the quest button shows its limit text
        // instead.
        if (!Deck.IsValidDeck()) {
            stageQuest.AppealLimitText();
            return;
        }

        // Some quests first show the easy quiz mode notice, unless the player has turned it off.
        // The start then continues from the dialog's callback.
        if (stageQuest.IsOpenDisabledQuizEasyModeDialog() && !PlayersStatus.I.IsEasyQuizModeDisabledDialogNeverAgain) {
            DialogManager.I.OpenQuizEasyModeDisabledDialog(OnCompletePressedYes);
        }
        else {
            OnCompletePressedYes();
        }
    }

    /// <summary>
    /// Stops card status views from opening and turns off helper card taps for the length of the
    /// start request. OnQuestConfirmComplete restores both.
    /// </summary>
    private void OnCompletePressedYes() {
        Deck.SetForceNotToOpenStatusView(true);
        m_HelperDetailCollision.gameObject.SetActive(false);

        QuestConfirm();
    }

    /// <summary>
    /// Raises the pressed no event.
    /// </summary>
    /// <param name="button">Button.</param>
    public void OnPressedNo(EX2D_Button button) {
        // Same guards as Yes except for the deck jump list check.
        if (state != STATE.DIALOG || Deck.isMoving)
            return;
        if (Deck.IsOpenCardStatusView || this.helperList.IsCardView())
            return;

        // The helper list touch area is turned off now; DialogToHelperSelect turns it back on
        // after 0.3 s.
        touchCollision.gameObject.SetActive(false);

        if (GameManager.I.IsDefender()) {
            // In defender mode Yes/No are disabled and the Back handler runs. From DIALOG it
            // returns to helper selection, with global GUI input off until the deck has closed.
            ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
            ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
            OnBackButton(null);
        }
        else {
            if (m_LCLItemShort != null) {
                m_LCLItemShort.Close(null, false);
            }

            DialogToHelperSelect();
        }
    }

    /// <summary>
    /// Ons the back button.
    /// </summary>
    /// <param name="button">Button.</param>
    private void OnBackButton(EX2D_Button button) {
        // Blocked while a card status view is open. Otherwise global GUI input is switched off and
        // the current step is undone by state. Each route turns input back on:
        // OnCloseStageComplete for MAIN, OnCloseStageQuestComplete for HELPER_SELECT, and the deck
        // close callback for DIALOG.
        if (Deck.IsOpenCardStatusView || this.helperList.IsCardView())
            return;

        EL_Singleton<EX2D_GUIController>.I.enable = false;

        if (state == STATE.MAIN) {
            CloseWindow();
        }
        else if (state == STATE.HELPER_SELECT) {
            HelperSelectToMain();
        }
        else if (state == STATE.DIALOG) {
            if (m_LCLItemShort != null) {
                m_LCLItemShort.Close(null, false);
            }

            DialogToHelperSelect();
        }
    }

    /// <summary>
    /// Closes the window.
    /// </summary>
    public void CloseWindow() {
        // Closing resets the current difficulty to the player's own setting and updates the area
        // icons to match. The window then shrinks, and OnCloseStageComplete runs when the 0.3 s
        // scale finishes.
        DifficultyMode difficultyMode = GameManager.I.GetUserDifficultyMode();
        GameManager.I.SetCurrentDifficultyMode(difficultyMode);
        AreaManager areaManager = AreaManager.I;
        if (areaManager != null) {
            areaManager.ReflectSwichModeToAreaIcons(difficultyMode);
        }

        // The banner is hidden before the window shrinks.
        isShowEventBanner(false);

        SetEnable(false);
        iTween.ScaleTo(gameObject,
            iTween.Hash("y", 0, "time", 0.3f,
                        "easetype", iTween.EaseType.easeInOutQuad,
                        "oncomplete", "OnCloseStageComplete")
        );
    }

    /// <summary>
    /// Undoes the helper step. It closes the helper list, gives input back to the quest list and
    /// scroll menu, and returns each quest button to its stored slot. The last tween calls
    /// OnCloseStageQuestComplete, which sets MAIN.
    /// </summary>
    private void HelperSelectToMain() {

        helperList.CloseList(0.3f);

        helperTitleObject.SetActive(false);

        touchCollision.gameObject.SetActive(false);
        m_QuestListCollision.gameObject.SetActive(true);

        questScroll.RestoreDisplayMainInfo();
        questScroll.SetQuestListMenuActive(true);
        questScroll.SetScrollBarRootActive(true);

        int count = stageQuestList.Count;
        for (int i = 0; i < count; i++) {

            // stageQuestList オブジェクトの配置が返信をする前に変更されている場合があるので
            // 常に現在座標を取得して状態をリセットする

            var pos = stageQuestList[i].transform.localPosition;
            // Only y snaps to the stored slot; x is animated below.
            pos.y = stageQuest_pos[i].y;
            stageQuestList[i].transform.localPosition = pos;

            iTween.MoveTo(stageQuestList[i],
                iTween.Hash("x", stageQuest_pos[i].x,
                    "islocal", true,
                    "time", 0.2f,
                    "delay", i != current_quest_index ? i * 0.1f : 0f,
                    "easetype", iTween.EaseType.linear,
                    "oncomplete", i != (count - 1) ? "dummy" : "OnCloseStageQuestComplete",
                    "oncompletetarget", gameObject)
            );

            var button = stageQuestList[i].GetComponentInChildren<EX2D_Button>();

            if (button != null) {
                button.ButtonEnable = true;
            }
        }

        // The helper tutorial finger is removed, since helper selection is being left.
        if (selectHelperFinger != null) {
            Destroy(selectHelperFinger);
        }
    }

    /// <summary>
    /// Dialogs to helpers.
    /// </summary>
    private void DialogToHelperSelect() {

        // Goes from the deck dialog back to helper selection. Buttons stay disabled until the
        // deck's close animation finishes; its callback then hides the deck, enables the buttons,
        // sets HELPER_SELECT and turns global GUI input back on.
        SetEnable(false);

        Deck.CloseAnimation(() => {
            Deck.gameObject.SetActive(false);

            SetEnable(true);

            state = STATE.HELPER_SELECT;

            EL_Singleton<EX2D_GUIController>.I.enable = true;
        });

        // Yes/No are disabled right away so a second press cannot land during the close. They then
        // shrink to zero width.
        ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
        ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;

        iTween.ScaleTo(ButtonYes,
            iTween.Hash("x", 0f,
                        "islocal", true,
                        "time", 0.1f,
                        "easetype", iTween.EaseType.linear)
        );
        iTween.ScaleTo(ButtonNo,
            iTween.Hash("x", 0f,
                        "islocal", true,
                        "time", 0.1f,
                        "easetype", iTween.EaseType.linear)
        );

        // The chosen helper's card is moved back among the others, and the flag is cleared so a
        // new helper can be picked.
        helperList.Reposition(0.2f, this.selectedHelperUserId);
        isHelperSelected = false;

        helperTitleObject.SetActive(true);

        // Helper list touches return after a 0.3 s delay through enableTouchCollision.
        StartCoroutine(enableTouchCollision());

        m_HelperDetailCollision.gameObject.SetActive(false);
        m_QuestListCollision.gameObject.SetActive(false);

        // The chosen quest button slides back to x -530, where MoveStageQuestList placed it during
        // helper selection.
        iTween.MoveTo(stageQuestList[current_quest_index],
            iTween.Hash("x", -530f,
                        "islocal", true,
                        "time", 0.2f,
                        "easetype", iTween.EaseType.linear)
        );

        // During the BATTLE_1 tutorial step the helper finger is created again.
        if (PlayersStatus.I.TutorialId == TUTORIAL_ID.BATTLE_1) {

            if (selectHelperFinger != null) {
                Destroy(selectHelperFinger);
            }

            selectHelperFinger = Instantiate(
                Resources.Load("Prefabs/Tutorial/Finger")
            ) as GameObject;

            selectHelperFinger.transform.parent = transform;
            selectHelperFinger.transform.position = new Vector3(-2000f, 0f, -11f);
        }
    }

    /// <summary>
    /// Waits 0.3 s of scaled game time before turning the helper list touch area back on.
    /// </summary>
    private IEnumerator enableTouchCollision() {
        yield return new WaitForSeconds(0.3f);
        touchCollision.gameObject.SetActive(true);
    }

    /// <summary>
    /// Raises the close stage complete event.
    /// </summary>
    public void OnCloseStageComplete() {
        // Final step of CloseWindow. It restores global GUI input and reports -1 to the owner,
        // meaning no quest was started; with no delegate set, nothing else happens.
        EL_Singleton<EX2D_GUIController>.I.enable = true;

        if (onCloseStageCompleteDelegate != null) {
            onCloseStageCompleteDelegate(-1);
        }
    }

    /// <summary>
    /// Raises the complete event.
    /// </summary>
    private void OnComplete() {
        Destroy(gameObject);
    }

    /// <summary>
    /// Sets the stage complete delegate.
    /// </summary>
    /// <param name="handle">Handle.</param>
    public void SetCloseStageCompleteDelegate(OnCloseStageCompleteDelegate handle) {
        onCloseStageCompleteDelegate = handle;
    }

    /// <summary>
    /// Sets the enable.
    /// </summary>
    /// <param name="_isEnable">If set to <c>true</c> is enable.</param>
    public void SetEnable(bool _isEnable) {
        // Stores the flag and applies it to Back, Yes and No together.
        isEnable = _isEnable;
        BackButton.GetComponent<EX2D_Button>().ButtonEnable = isEnable;

        ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
        ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = isEnable;
    }

    /// <summary>
    /// Determines whether this instance is enable.
    /// </summary>
    /// <returns><c>true</c> if this instance is enable; otherwise, <c>false</c>.</returns>
    public bool IsEnable() {
        return isEnable;
    }

    /// <summary>
    /// クエスト確認
    /// </summary>
    private void OnCardLimitConfirmComplete(int result) {
        //OKの場合はクエスト確認完了の処理へ
        if (result == 0) {
            // Only a result of 0 unlocks the deck dialog again, through OnQuestConfirmComplete.
            OnQuestConfirmComplete();
        }
    }

    /// <summary>
    /// クエスト確認
    /// </summary>
    private void QuestConfirm() {
        // Runs local checks before asking the server to start the quest, in this order: card
        // limit, stamina cap, guild rank or tournament tutorial, device check, then an optional
        // cost-over confirmation. The first failing check shows its dialog, and most of these lead
        // back to OnQuestConfirmComplete, which undoes the locking done here.
        PlayersStatus status = PlayersStatus.I;
        TUTORIAL_ID tutorialId = status.GetTutorialId();

        // Entering CONFIRM and locking the deck and buttons prevents changes while the checks or
        // the request run.
        state = STATE.CONFIRM;
        Deck.lockDeck = true;

        SetEnable(false);

        //詐欺対策
        Game.Error.Code error = Game.Device.Injustice.Check();

        // 所持カード上限チェック
        if (status.IsOverCardLimit) {
            // カード売る
            Utils.OpenCardLimitErrorDialog(OnCardLimitConfirmComplete);
        }
        // AP確認
        else if (current_quest_data.requiredAction > status.MaxStamina) {
            // A quest whose required action points exceed the player's maximum stamina is refused
            // with the rank dialog rather than the stamina dialog.
            Utils.OpenRankErrorDialog(OnQuestConfirmComplete);
        }
		// ギルドランク確認
		else if (
            current_quest_data.requiredRating > status.GuildRank ||
			((current_quest_data.id == TOURNAMENT_OPEN_QUEST_ID) && (tutorialId == TUTORIAL_ID.TOURNAMENT_OPEN))
        ) {
            // Quest TOURNAMENT_OPEN_QUEST_ID is also refused during the TOURNAMENT_OPEN tutorial
            // step, whatever the player's rank.
            Utils.OpenGuildRankErrorDialog(OnQuestConfirmComplete);

			// 詐病防止のためチュートリアルIDを進める。
			if (tutorialId == TUTORIAL_ID.TOURNAMENT_OPEN) {
				PlayersStatus.GetInstance().SetTutorialProgress(TUTORIAL_ID.TOURNAMENT_OPEN, 1, null, false);
			}
        } else if (error != Game.Error.Code.NONE) {
            // A device check failure shows a common error dialog and then moves to the FATAL
            // scene; this window does not unlock.
            DialogManager.I.InvokeCommonErrorDialog(DialogManager.TYPE_OK, (int)error, ret => {
                // シーン遷移
                GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            });
        } else if (Deck != null && Deck.IsDeckCostOver()
            && current_quest_data != null && !string.IsNullOrEmpty(current_quest_data.confirmCostOverQuestEntryText)) {

            // When the deck is over cost and the quest has a confirmation text, the player
            // confirms before RequestQuestStepData runs. Cancelling goes back to
            // OnQuestConfirmComplete.
            Utils.ConfirmCostOverQuestEntry(
                current_quest_data.confirmCostOverQuestEntryText, transform,
                RequestQuestStepData, OnQuestConfirmComplete);
		} else {
            RequestQuestStepData();

		}
	}

	/// <summary>
	/// QuestStepDataをリクエストする。
	/// </summary>
	private void RequestQuestStepData() {
		// Sends the start request with the chosen deck, the helper and this window's token. The
		// retry in OnQuestStepDataComplete passes true as the last argument where this call passes
		// false.
		NetworkRequestManager.GetInstance()
			.requestQuestStepData(
				current_quest_data,
				AbstractNetworkAction.userId,		// ログインユーザー
				Deck.currentDeckNo,					// 選択したデッキ
				GameManager.I.GetHelperVersion(),	// ヘルパーのVersion
				this.selectedHelperUserId,			// 選択したヘルパーのUserId
				token,
				OnQuestStepDataComplete,
				false);
	}

	/// <summary>
	/// Raises the quest step data complete event.
	/// </summary>
	/// <param name="result">Result.</param>
	private void OnQuestStepDataComplete(int resultu, QuestStepResultData resultData) {
		// Dispatches on the server result. Each known error code gets its own dialog. Any other
		// negative code, or missing data, goes to a world-return or retry path. Otherwise the
		// reply is stored and the quest starts.
		if (resultu == ERROR_SHORTAGE_ACTION) {
			// スタミナ不足ダイアログ
			Utils.OpenStaminaErrorDialog(OnStaminaDialogComplete);
		}
		else if (resultu == ERROR_DECK_COST_OVER) {
			// デッキのコストがオーバーしている場合はカードを売りに行くことが出来るOKCANCELダイアログを出す
			SoundManager.I.PlaySE(SoundManager.SE.Cancel);

			// The dialog prefab is created before DialogManager.I is given its text, auto-destroy
			// setting and close handler.
			Instantiate(
				Resources.Load("Prefabs/System/Dialog")
			);

			DialogManager.I.SetDialogInfo(
				(int)DialogManager.ButtonType.kOKCancel, null, GameString.GetString("STAGE_ERROR_DECK_COST")
			);
			DialogManager.I.SetAutoDestroy(true);
			DialogManager.I.SetOnCloseCompleteDelegate((int result) => {
				// Yes leaves for the card screen; any other answer unlocks the deck dialog.
				if (result == DialogManager.RESULT_YES) {
					GameManager.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
				else {
					OnQuestConfirmComplete();
				}
			});
		}
		else if (resultu == ERROR_LIMIT_QUEST) {
			// Questに行く条件が足りていない場合クエストの説明と共に、条件が足りていない旨のダイアログを表示する
			SoundManager.I.PlaySE(SoundManager.SE.Cancel);

			Instantiate(
				Resources.Load("Prefabs/System/Dialog")
			);

			DialogManager.I.SetDialogInfo(
				(int)DialogManager.ButtonType.kOK, null, GameString.GetString("STAGE_ERROR_INVALID_DECK")
			);
			DialogManager.I.SetAutoDestroy(true);
			// The only answer is OK, which unlocks the deck dialog again.
			DialogManager.I.SetOnCloseCompleteDelegate((int result) => {
				OnQuestConfirmComplete();
			});
		}
        else if (resultu == ERROR_DEFENDER_INVALID_ENEMY) {
            // 対戦相手が無効な場合はその旨のダイアログを表示する
            SoundManager.I.PlaySE(SoundManager.SE.Cancel);

            Instantiate(
                Resources.Load("Prefabs/System/Dialog")
            );

            DialogManager.I.SetDialogInfo(
                (int)DialogManager.ButtonType.kOK, null,
                "Invalid Enemy."
            );
            DialogManager.I.SetAutoDestroy(true);
            // Unlike the other errors, the window does not unlock. After the dialog closes, the
            // code is passed to the owner's close delegate.
            DialogManager.I.SetOnCloseCompleteDelegate((int ret) => {
                onCloseStageCompleteDelegate(resultu);
            });
        }
        else if (resultu == ERROR_DECK_CONDITION_AND_PLAY_TALKSTORY) {
            // The talk for a quest that cannot be entered plays in a coroutine. Afterwards the
            // menu mask fades out and the deck dialog unlocks.
            StartCoroutine(
                StartNotEntryQuestTalk(
                    () => {
                        FaderManager.I.FadeOut_MaskingMenu(null);
                        OnQuestConfirmComplete();
                    }
                )
            );
        }
        else if (resultu < 0 || resultData == null) {
			GameManager gm = GameManager.GetInstance();
			// Some error codes send the player back to the World scene; GameManager decides which
			// codes do.
			if (gm.IsNeedAreaEventGoToWorld(resultu)) {
				// Worldシーンへ戻る
				gm.ChangeScene(GameManager.SceneState.WORLD);
			}
			else {
				// エラー表示
				DialogManager.I.InvokeNetworkErrorDialog(
					(int)DialogManager.ButtonType.kOKCancel, resultu, _result => {
						// No unlocks the dialog. Yes retries the same request with the same token,
						// passing true so the request is not error-handled again.
						if (_result == DialogManager.RESULT_NO) {
							OnQuestConfirmComplete();
						}
						else {
							NetworkRequestManager.GetInstance()
								.requestQuestStepData(
									current_quest_data,
									AbstractNetworkAction.userId,		// ログインユーザー
									Deck.currentDeckNo,					// 選択したデッキ
									GameManager.I.GetHelperVersion(),	// ヘルパーのVersion
									this.selectedHelperUserId,			// 選択したヘルパーのUserId
									token,
									OnQuestStepDataComplete,
									true);                          // エラーハンドルを行わせないためにtrueにする
						}
					}
				);
			}
		}
		else {
            // The reply is stored first, because defender mode needs the member list from it to
            // load icons.
            SetUserQuestData(resultData);

            if (GameManager.I.IsDefender()) {
                LoadDefenceMemberIcon();
            } else {
                // Before the quest starts, the cheat pattern and its log are cleared and deck
                // thumbnails other than leader cards are released.
                GameManager.I.cheatPattern = GameManager.CheatPattern.None;
                if (CheatManager.GetInstance() != null) {
                    CheatManager.GetInstance().SendLogListClear();
                }
                GameManager.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
                GameManager.I.SetGotoInGame(true);

                // Player data is saved before the owner is told which quest index starts.
                PlayersStatus.GetInstance().ClearBuffData();
                PlayersStatus.GetInstance().SaveMultiDeckData();
                PlayersStatus.GetInstance().SaveAllPlayerStatus(false);

                if (onCloseStageCompleteDelegate != null) {
                    onCloseStageCompleteDelegate(current_quest_index);
                }
            }
		}
	}

    /// <summary>
    /// Copies the server's start reply into PlayersStatus, GameManager, the supporter downloader
    /// and a retry record. It reads current_quest_data and Deck.currentDeckNo, so both must still
    /// describe the quest being started.
    /// </summary>
    private void SetUserQuestData(QuestStepResultData resultData)
    {
        // クエスト開始時のステータス
        PlayersStatus status = PlayersStatus.GetInstance();
        status.SetUserStatusData(resultData.userStatusData, true);
        // クエスト起動直後に経験値入手モードなどの判定に使用したいのでKindQuestStartより前に移動
        status.SetupLastExpData();

        // KindQuestStartと同様の初期化処理を行う
        status.saversIndex = -1;
        status.quizLog.Clear();
        status.ResetPvnMySaveData();
        // クライアント付け替え処理リトライの状態を解除
        status.ResetContinueToken();

        status.OnStartQuest();

        // ゲームマネージャにデータを送る
        GameManager gm = GameManager.GetInstance();

        gm.ResetQuestIntermediateData();
        // ターゲットカードの情報送信
        gm.SetMainDeckNo(Deck.currentDeckNo);

        // クエストデータ保存
        gm.SetCurrentQuestStepData(resultData.questStepData);

        // デッキコストオーバ仕様CostOverDeckStatusDownType保存
        gm.CostOverDeckStatusDownType = resultData.costOverDeckStatusDownType;

        // The supporter list is rebuilt from the stored step data before downloads are queued from
        // it.
        current_quest_data.ConvertSupporterListFromQuestStepData(gm.GetCurrentQuestStepData());

        // the supporters' battle actions load their bundles now; the battle takes them (GameManager.InvokeBattle)
        SupporterResourceManager supporterResource = EL_Singleton<SupporterResourceManager>.GetInstance();
        // Downloads run in three steps: prepare, add each supporter, then start with no completion
        // callback, so nothing here waits for the bundles.
        supporterResource.PrepareDownloadBundle();
        if (current_quest_data.supporterList != null) {
            current_quest_data.supporterList.ForEach(supporterResource.AddSupporter);
        }
        supporterResource.DownloadBundle(null);

        // ディフェンス・協力プレイ時はヘルパーを設定しない
        if (GameManager.I.IsDefender() || GameManager.I.IsCoop2P()) {
            // Defender and two-player coop quests clear all four helper fields. Other quests set
            // them only when GameManager says a helper is needed; otherwise the earlier values
            // stay.
            gm.currentHelper = null;
            gm.currentHelperJSONObject = null;
            gm.currentHelpUserStatusData = null;
            gm.currentHelpUserStatusJSONObject = null;
        }
        else if (gm.IsNeedHelperQuestMode()) {
            gm.currentHelper = resultData.helperLeaderCard;
            gm.currentHelperJSONObject = resultData.helperLeaderCard.LastUserDeckJSONObject;

            gm.currentHelpUserStatusData = resultData.helpUserStatusData;
            gm.currentHelpUserStatusJSONObject = resultData.helpUserStatusData.LastUserStatusJSONObject;
        }

        //追加効果パネルの抽選結果を保存
        gm.SetSpecialPanelData(resultData.spPanelData);

        //特効パネルの抽選結果を保存
        gm.SetCharSpecialPanelDataList(resultData.charSpPanelDataList);

        //敵特効パネルの抽選結果を保存
        gm.SetEnemySpPanelDataList(resultData.enemySpPanelDataList);

        //キャラ特級サポートの抽選結果を保存
        gm.SetCharSpSupportDataList(resultData.spSupportDataList);

        //復活パネルの抽選結果を保存
        gm.SetRevivalEffectData(resultData.revivalEffectData);

        //敵復活パネルの抽選結果を保存
        gm.SetRevivalEnemyData(resultData.revivalEnemyData);

        //敵リポップパネルの抽選結果を保存
        gm.SetRepopEnemyData(resultData.repopEnemyData);

        //エンドレスバトルデータの抽選結果を保存
        gm.SetEndlessBattleData(resultData.endlessBattleData);

        //新配布クイズの抽選結果を保存
        gm.SetNewQuizPanelData(resultData.nQPanelData);

        // 難易度問題出現パネルの抽選結果を保存
        gm.SetDifficultyPanelData(resultData.dPanelData);

        // ジャンル問題出現パネルの抽選結果を保存
        gm.SetQuizGenrePanelData(resultData.gPanelData);

        // 複数回答クイズ
        gm.SetCurrentMultiAnswerQuizDataList(resultData.multiAnswerQuizDataList);

        //タイムアタッククエストデータの抽選結果を保存
        gm.SetTimeAttackData(resultData.timeAttackData);

        //オーバーキルクエストデータの抽選結果を保存
        gm.SetOverKillQuestData(resultData.overKillData);

        //スコアアタッククエストデータの抽選結果を保存
        gm.SetScoreAttackData(resultData.scoreAttackData);

        //エンドレスバトルクエストデータの抽選結果を保存
        gm.SetEndlessBattleData(resultData.endlessBattleData);

        //かき集めろ！コインスペシャルデータの抽選結果を保存
        gm.SetCollectCoinsScoreData(resultData.collectCoinsScoreData);

        //思いの欠片を集めろ！クエストデータの抽選結果を保存
        gm.SetCollectPieceOfWishQuestData(resultData.collectPieceOfWishQuestData);

        //ゲーム独自ルールデータの抽選結果を保存
        gm.SetIngameRuleData(resultData.ingameRuleData);

        //タワーダンジョン用フロアデータの抽選結果を保存
        gm.SetTowerDungeonFloorData(resultData.towerDungeonFloorData);

        // 思い出を集めろ!クエストデータの抽選結果を保存
        gm.SetCollectVariousPieceQuestData(resultData.collectVariousPieceQuestData);



        //サポートキル報酬があったら保存
        if (current_quest_data.hasSupporterKillReward()) {
            // The kill reward data is built from the quest itself, not from the reply.
            KillRewardQuestData killReward = new KillRewardQuestData();
            killReward.CreateAndSetKillRewardTargetArray(current_quest_data);
            gm.SetKillRewardQuestData(killReward);
        }

        gm.SetExGenrePanelData(resultData.exGenrePaneldata);//EX神化パネル情報データ
        gm.SetCardIdGroupData(resultData.cardIdGroupData);

        // In stage id 10 only currentHelper is cleared, after it was set above.
        if (PlayersStatus.I.currentStageId == 10) {
            // このステージではヘルパーをキャンセルする
            gm.currentHelper = null;
        }

        gm.SetUserDeckDataList(resultData.userDeckDataList);

        // クエストで使うクイズデータを保存
        gm.SetCurrentQuizDataList(resultData.quizDataList);

        //クエスト用SSQuizInfos情報を保存
        gm.SetCurrentSSQuizInfosList(resultData.ssQuizInfosList);

        //クエスト用Link情報を保存
        gm.SetLinkingPanelFinalAttackRatioList(resultData.singleRaidAttackFinalRatio);

        //クエスト用基礎攻撃情報を保存
        gm.SetSingleRaidPercentageAttackBase(resultData.singleRaidPercentageAttackBase);

        //クエスト用クイズオーバーライド情報を保存
        gm.SetQuizOverrideInfoList(resultData.quizOverrideInfoList);

        //クエスト用クイズオーバーライド情報を保存
        gm.SetWholeSingleQteList(resultData.wholeSingleQteList);

        //クエスト用クイズオーバーライド(追加クイズ付き)をセット
        gm.SetQuizOverrideOption(resultData.quizOverrideOption);

        //マッシブレイド用データをセット
        gm.SetMassiveRaidData(resultData.massiveRaidData);



        // 仮フォロー情報保存
        status.isSaverFollow = resultData.isHelperFollow ? 1 : 0;
        // Follow flags are stored as 1 or 0.
        status.isSaverFollower = resultData.isHelperFollower ? 1 : 0;

        // ステージデータ取得
        StageData stageData = gm.GetCurrentStageData();
        //この時点で保存しておかないと保存されない
        status.SetStageId(stageData.id);

        // クエスト名を追加
        current_quest_data.stageTitle = stageData.name;

        // The stage title is added to the quest data before the quest data is stored in
        // GameManager.
        gm.SetCurrentQuestData(current_quest_data);

        // The defender damage total restarts at zero for each started quest.
        gm.defenderTotalDamageNum = 0;

        // Treasurの書き込み
        List<TreasureBoxData> treasureBox = new List<TreasureBoxData>();
        // The reply's treasure list is copied into a typed list by casting each element.
        for (int i = 0; i < resultData.treasureBoxList.Count; i++) {
            treasureBox.Add((TreasureBoxData)resultData.treasureBoxList[i]);
        }
        gm.TreasureBoxDataList = treasureBox;

        // 勝利時SEのオフ設定
        gm.SetTriumphNormalSEOff(resultData.triumphNormalSEOff);
        gm.SetTriumphBossSEOff(resultData.triumphBossSEOff);

        //討伐報告クエストにおける報告フラグを呼び元に渡す
        gm.SubmissionPostFlag = resultData.smPostFlag;

        //ゲストデッキ優先度による影響を受けたデッキの中のカードにかかる演出効果データ
        gm.SetCutInEffectData(resultData.cutInEffectData);

        //先払い情報を保存
        status.questPrepaidData = resultData.questPrepaidData;

        //EX覚醒情報、3Dバトル、バトル中会話のデータをクエストSceneに渡す
        gm.SetUserExAwakeInfo(resultData.userExAwakeInfo);
        gm.SetSingle3dBattleData(resultData.single3dBattleData);
        gm.SetTalkInBattleData(resultData.talkInBattleData);

        // ここに記録される前に何らかのキャンセルをされた場合を考慮してbossTalkDataは常にtrueでリセット その後の処理でその都度連想指定される
        gm.IsPlayAfterBossStartTalk = true;

        // リトライ対応用データ登録
        QuestRetryData retryData = new QuestRetryData();
        // The retry record stores questType 1, the current stage id, the quest index and the stage
        // name.
        retryData.stageId = status.currentStageId;
        retryData.questIndex = current_quest_index;
        retryData.questType = 1;
        retryData.stageName = stageData.name;
        // ヘルパーデータ
        if (gm.IsNeedHelperQuestMode()) {
			retryData.helperId = resultData.helpUserStatusData.userId;
            // helperStatus encodes the two follow flags: 1 when both are true, 2 for follow only,
            // 3 for follower only, and 0 for neither. For example, follow true with follower false
            // gives 2.
            if (resultData.isHelperFollow && resultData.isHelperFollower) {
                retryData.helperStatus = 1;
            }
            else if (resultData.isHelperFollow && !resultData.isHelperFollower) {
                retryData.helperStatus = 2;
            }
            else if (!resultData.isHelperFollow && resultData.isHelperFollower) {
                retryData.helperStatus = 3;
            }
            else {
                retryData.helperStatus = 0;
            }
        }

        retryData.canAgain = resultData.againFlag;
        retryData.parcialLimitType = resultData.retryParcialLimitType;

        gm.SetCurrentQuestRetryData(retryData);

        // The opponent list is kept for LoadDefenceMemberIcon.
        m_defQuestMemberList = resultData.defMember;

        // 未取得問題、未獲得報酬のコマンド中保存分を消しておく(テストプレイや、コマンド中にもう一度クエストに飛んだ場合)
        DataUtils.ResetCoopQuizDataListAndAdditionalReward();
    }

    /// <summary>
    /// encmy相手のカードアイコン画像を読みに行く
    /// </summary>
    private void LoadDefenceMemberIcon() {
        // パス
        List<string> filePath = new List<string>();

        // Builds one icon path per opponent, in list order. The completion handler relies on the
        // textures coming back in that same order.
        foreach (DefenceQuestMemberData memberData in m_defQuestMemberList) {
            filePath.Add(Utils.GetCardIconPath(memberData.imageName));
        }

        // 通信 
        NetworkRequestManager.GetInstance()
            .requestImagesByPath(filePath, OnLoadDefenceMemberIconComplete, 0, false);
    }

    /// <summary>
    /// On failure, Yes retries the whole icon download and No moves to the FATAL scene. On success,
    /// each member is paired with the texture at its own index in texList, and then the same
    /// hand-over as the non-defender success path runs.
    /// </summary>
    private void OnLoadDefenceMemberIconComplete(int result, Texture2D[] texList) {
        if (result < 0) {
            DialogManager.I.InvokeNetworkErrorDialog(
                (int)DialogManager.ButtonType.kOKCancel, result, ret => {
                    if (ret == DialogManager.RESULT_YES) {
                        LoadDefenceMemberIcon();
                    }
                    else {
                        // シーン遷移
                        GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                }
            );
        }
        else {
            // 配列を渡す
            List<CommonIconData> defPlayerData = new List<CommonIconData>();

            for (int i = 0; i < m_defQuestMemberList.Count; i++) {
                CommonIconData data = new CommonIconData();
                data.cardID = m_defQuestMemberList[i].cardID;
                data.attr = m_defQuestMemberList[i].cardAttr;
                data.image = texList[i];
                defPlayerData.Add(data);
            }

            // The icon list is stored before the owner's delegate is told which quest starts.
            GameManager.I.SetDefenceIconList(defPlayerData);

            // 以下切り替え
            GameManager.I.cheatPattern = GameManager.CheatPattern.None;
            if (CheatManager.GetInstance() != null) {
                CheatManager.GetInstance().SendLogListClear();
            }
            GameManager.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();
            GameManager.I.SetGotoInGame(true);

            PlayersStatus.GetInstance().ClearBuffData();
            PlayersStatus.GetInstance().SaveMultiDeckData();
            PlayersStatus.GetInstance().SaveAllPlayerStatus(false);

            if (onCloseStageCompleteDelegate != null) {
                onCloseStageCompleteDelegate(current_quest_index);
            }
        }
    }

    /// <summary>
    /// Raises the stamina dialog complete event.
    /// </summary>
    /// <param name="result">Result.</param>
    private void OnStaminaDialogComplete(int result) {
        // A result of 1 asks the server to spend crystals, with the fixed argument 3. Any other
        // result unlocks the deck dialog.
        if (result == 1) {
            NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
        }
        else {
            OnQuestConfirmComplete();
        }
    }

    /// <summary>
    /// Raises the using crystal complete event.
    /// </summary>
    /// <param name="result">Result.</param>
    private void OnUsingCrystalComplete(int result, UserStatusData userStatusData) {
        // Handles the crystal spend. Too few crystals offers the shop, other errors allow a retry,
        // and success updates the player status and resends the start request once the recovery
        // dialog closes.
        if (result == ERROR_SHORTAGE_CRYSTAL) {
            Instantiate(
                Resources.Load("Prefabs/System/Dialog")
            );

            DialogManager.I.SetDialogInfo(
                (int)DialogManager.ButtonType.kOKCancel, null, GameString.GetString("STAGE_NO_CRYSTAL")
            );
            DialogManager.I.SetAutoDestroy(true);
            DialogManager.I.SetOnCloseCompleteDelegate(OnShopDialogComplete);
        }
        else if (result < 0) {
            DialogManager.I.InvokeNetworkErrorDialog((int)DialogManager.ButtonType.kOKCancel, result, _result => {
                // No unlocks the dialog; Yes repeats the same crystal request.
                if (_result == DialogManager.RESULT_NO) {
                    OnQuestConfirmComplete();
                }
                else {
                    NetworkRequestManager.GetInstance().requestUsingCrystal(3, OnUsingCrystalComplete);
                }
            });
        }
        else {
            // MPが回復している
            PlayersStatus status = PlayersStatus.GetInstance();
            status.SetUserStatusData(userStatusData, true);

            Instantiate(
                Resources.Load("Prefabs/System/Dialog")
            );

            DialogManager.I.SetDialogInfo(
                (int)DialogManager.ButtonType.kOK, null, GameString.GetString("STAGE_HEAL_MP")
            );
            DialogManager.I.SetAutoDestroy(true);
            // The start request is resent with the same token, but only after the player dismisses
            // the recovery message.
            DialogManager.I.SetOnCloseCompleteDelegate(_result => {
                NetworkRequestManager.GetInstance().requestQuestStepData(
                    current_quest_data,
                    AbstractNetworkAction.userId,		// ログインユーザー
                    Deck.currentDeckNo,					// 選択したデッキ
                    GameManager.I.GetHelperVersion(),	// ヘルパーのVersion
                    selectedHelperUserId,				// 選択したヘルパーのUserId
                    this.token,
                    OnQuestStepDataComplete,
                    false);
            });

            SoundManager.I.PlaySE(SoundManager.SE.Recovery);
        }
    }

    /// <summary>
    /// Raises the shop dialog complete event.
    /// </summary>
    /// <param name="result">Result.</param>
    private void OnShopDialogComplete(int result) {
        // A result of 1 hides the scroll camera and the chosen quest button and opens the shop. In
        // every case the deck dialog unlocks at once, not when the shop closes.
        if (result == 1) {
            OnShopOpen();
            Utils.OpenShop(new Vector3(0f, 0f, -450), OnShopClosed);
        }

        OnQuestConfirmComplete();
    }

    /// <summary>
    /// Raises the quest confirm complete event.
    /// </summary>
    private void OnQuestConfirmComplete() {
        // Common exit for a start that did not go ahead. It returns to DIALOG with the deck
        // unlocked, buttons enabled, status views allowed and helper card taps on again.
        state = STATE.DIALOG;
        Deck.lockDeck = false;

        SetEnable(true);
        Deck.SetForceNotToOpenStatusView(false);

        m_HelperDetailCollision.gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens the helper select tutorial.
    /// </summary>
    private void OpenHelperSelectTutorial(Action callback) {
        // GUI input is routed through the overlay camera, which is raised above the others while
        // the tutorial talk runs.
        EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera(overlayCamera);
        overlayCamera.depth = TUTORIAL_OVERLAY_CAMERA_DEPTH;

        // load dialog.
        GameObject objDialog = Instantiate(
            Resources.Load("Prefabs/TalkStory/TalkStory")
        ) as GameObject;

        objDialog.transform.parent = transform;
        // The talk object sits far off-screen and is registered as the dialog parent for the talk
        // manager.
        objDialog.transform.localPosition = new Vector3(-2000f, -2000f, -10);

        TalkStoryManager.GetInstance().SetDialogParent(objDialog.transform);

        //チュートリアルボイスのダウンロード
        List<string> tutorialBgm =
            GameManager.I.getTutorialBgmList(TUTORIAL_ID.HELPER_SELECT, string.Empty);
        // The helper tutorial voices download first. Only then is swipe input reset and the
        // helper_select talk opened.
        SoundManager.I.RequestDownloadVOICE(
            tutorialBgm, SoundManager.VOICE_GROUP.Talk, result => {
                EL_Singleton<EX2D_SwipeController>.GetInstance().ResetEnable();
                TalkStoryManager.GetInstance().Open("helper_select", gameObject, delegate {
                    EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();

                    // When the talk ends, the GUI camera is restored and the tutorial advances to
                    // BATTLE_1. The caller's callback runs only after that progress call
                    // completes.
                    PlayersStatus.GetInstance().SetTutorialProgress(TUTORIAL_ID.BATTLE_1, 0, delegate {
                        callback();
                    }, true);
                });
            });
    }

    /// <summary>
    /// Ons the shop open.
    /// </summary>
    private void OnShopOpen() {
        // Hides the quest button scroll camera and the chosen quest button so they do not show
        // over the shop. OnShopClosed reverses both.
        scrollViewCamera.enabled = false;
        stageQuestList[current_quest_index].SetActive(false);
    }

    /// <summary>
    /// Raises the shop closed event.
    /// </summary>
    private void OnShopClosed() {
        scrollViewCamera.enabled = true;
        stageQuestList[current_quest_index].SetActive(true);
    }

    /// <summary>
    /// Gets the index of the current quest.
    /// </summary>
    /// <returns>The current quest index.</returns>
    public int GetCurrentQuestIndex() {
        return current_quest_index;
    }

    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <returns>The state.</returns>
    public STATE GetState() {
        return state;
    }

    /// <summary>
    /// デッキ画面表示
    /// </summary>
    /// <param name="deckNo"></param>
    public void showDeckList(int deckNo) {
        // The quest screen is recorded as the previous scene before the deck list opens.
        GameManager.GetInstance().setPreviousScene(GameManager.PreviousScene.PreviousSceneQuest);
        toggleDeckList(true, deckNo);
    }

    /// <summary>
    /// デッキ画面非表示
    /// </summary>
    public void hideDeckList() {
        toggleDeckList(false);
    }

    /// <summary>
    /// デッキ変更画面を切替
    /// </summary>
    /// <param name="isDisplay"></param>
    /// <param name="deckNo"></param>
    private void toggleDeckList(bool isDisplay, int deckNo = 0) {
        // Nothing happens when no deck list manager is assigned.
        if (m_deckListManager == null) {
            return;
        }

        if (isDisplay) {
            m_deckListManager.showDeckList(deckNo);
        } else {
            m_deckListManager.NonDisplayDeckList();
        }
    }

    /// <summary>
    /// Called by the deck list manager when its list appears. It blocks Yes and hides the quest and
    /// helper lists beneath it.
    /// </summary>
    public void showDeckListDelegate() {
        m_isShowingDeckJumpList = true;
        QuestList.SetActive(false);
        helperList.EnableDisplay(false);
    }

    /// <summary>
    /// Reverses showDeckListDelegate once the deck list closes.
    /// </summary>
    public void hideDeckListDelegate() {
        QuestList.SetActive(true);
        helperList.EnableDisplay(true);
        m_isShowingDeckJumpList = false;
    }

    /// <summary>
    /// Forwards the deck change button to the deck selector's jump handler.
    /// </summary>
    public void onClickDeckChangeBtn(EX2D_Button btn) {
        Deck.onClickJumpBtn(btn);
    }
    
    /// <summary>
    /// When the deck changes, an existing item panel closes with data for the new deck's leader.
    /// Without a panel nothing happens.
    /// </summary>
    public void ChangeDeckCallback(int toDeckNo){
        if(m_LCLItemShort != null){
            m_LCLItemShort.Close(GetLCLItemShortData(toDeckNo), true);
        }
    }
    
    /// <summary>
    /// The area manager is used as an EVEEventAreaManager. The leader is the card at index 0 of the
    /// chosen deck, and its card id is the key for the item data.
    /// </summary>
    private EVELCLItemData GetLCLItemShortData(int deckIdx){
        // serverに要求を出すと時間がかかるので、キャッシュのみでのリストアップで取得する
        var gm = GameManager.GetInstance();
        var areaMng = AreaManager.GetInstance() as EVEEventAreaManager;

        // 選んだデッキのリーダーidをキーにカードデータを使う
        var deck = gm.GetUserDeck(deckIdx);
        return areaMng.GetSupportEVELCLItemData(deck[0].cardId);
    }
    
    /// <summary>
    /// EventBannerの表示を切り替える.
    /// </summary>
    private void isShowEventBanner(bool isShow){

        // 非表示はチェックせず呼ぶ
        if(!isShow) {
            // Hiding only touches an existing banner; with no banner shown it does nothing.
            if (m_eventBanner != null) {
                m_eventBanner.isShowEventBanner(false, false);
            }
            return;
        }

        GameManager gm = GameManager.GetInstance();

        // アセットバンドルのバナーがある場合はダウンロードする
        if (!string.IsNullOrEmpty(gm.eventBannerAssetName)) {
            // A named asset bundle banner takes priority over the built-in prefabs and is created
            // asynchronously.
            DownloadEventBannerAssetBundle();
            return;
        }

        GameObject eventBannerObj = null;
        // Otherwise a rule banner or a score banner prefab is chosen, checking rule data first.
        // With neither kind of data present, no banner is made.
        if (gm.getEventRuleBannerData() != null) {
            eventBannerObj = Instantiate(Resources.Load("Prefabs/Guild/EventRuleBanner")) as GameObject;
        } else if (gm.getActScoreEventTopWithRewardItemData() != null) {
            eventBannerObj = Instantiate(Resources.Load("Prefabs/Guild/ScoreEventBannerWithRewardItem")) as GameObject;
        }

        if (eventBannerObj == null) return;

        // The banner is parented to this window at EVENT_BANNER_POS, 330 units up.
        eventBannerObj.transform.parent = transform;
        eventBannerObj.transform.localPosition = EVENT_BANNER_POS;
        m_eventBanner = eventBannerObj.GetComponent<EventTopBannerBase>();

        m_eventBanner.isShowEventBanner(true, false);
    }

    /// <summary>
    /// イベントイベント用バナーを非同期で落とす
    /// </summary>
    private void DownloadEventBannerAssetBundle(Action<bool> onCompleted = null) {
        GameManager gm = GameManager.GetInstance();
        List<LoadCommand> load_list = new List<LoadCommand>();

        // The bundle key is "uip_" plus the asset name. OnDownloadEventBannerAssetBundleCompleted
        // rebuilds the same key to find the loaded entry, so both must stay the same.
        string key = "uip_" + gm.eventBannerAssetName;

        load_list.Add(new LoadCommand(key, gm.eventBannerAssetVer, string.Empty));

        ResourceManager.GetInstance()
            .Load(load_list, delegate (Dictionary<string, ResourceHolder> loadedResourceDictionary) {
                // Each completion path of the handler calls back here, so every loaded holder is
                // disposed after the attempt whether or not a banner was created. onCompleted then
                // receives the success flag.
                OnDownloadEventBannerAssetBundleCompleted(loadedResourceDictionary, (success) =>
                {
                    if (loadedResourceDictionary != null)
                    {
                        foreach (var holder in loadedResourceDictionary.Values)
                        {
                            holder.Dispose();
                        }
                        loadedResourceDictionary = null;
                    }
                    if (onCompleted != null) {
                        onCompleted(success);
                    }
                });
            }
        );
    }
    
    void OnDownloadEventBannerAssetBundleCompleted(Dictionary<string, ResourceHolder> loadedResourceList, Action<bool> onCompleted){
        // Null or empty results, a missing key or a failed instantiate each report false without
        // creating a banner.
        if(loadedResourceList == null || loadedResourceList.Count <= 0){
            if (onCompleted != null) {
                onCompleted(false);
            }

            return;
        }
        
        GameManager gm = GameManager.GetInstance();
        string key = "uip_" + gm.eventBannerAssetName;
        
        if(!loadedResourceList.ContainsKey(key)){
            if (onCompleted != null) {
                onCompleted(false);
            }

            return;
        }
        
        ResourceHolder holder = loadedResourceList[key];
        GameObject eventBannerObj = Instantiate(holder.Resource) as GameObject;

        if(eventBannerObj == null) {
            if (onCompleted != null) {
                onCompleted(false);
            }

            return;
        }

        eventBannerObj.transform.parent = transform;
        eventBannerObj.transform.localPosition = EVENT_BANNER_POS;

        // The component added to the bundle object depends on which event data GameManager holds,
        // checked in this order: rule, score, facility, then reverie. Facility and reverie banners
        // also get callbacks that hide or show the quest and helper lists.
        if(gm.getEventRuleBannerData() != null){
            m_eventBanner = eventBannerObj.AddComponent<EventRuleBanner>();
        }else if(gm.getActScoreEventTopWithRewardItemData() != null){
            m_eventBanner = eventBannerObj.AddComponent<ScoreEventBannerWithRewardItem>();  //総力戦にも対応させるためコンポーネントを切り替える
        }else if (gm.GetAreaAwakeFacilityEventData() != null) {
            m_eventBanner = eventBannerObj.AddComponent<FacilityEventBanner>();
            (m_eventBanner as FacilityEventBanner).SetAwakeListShowDelegate(FacilityEventBannerShowAwakeListDelegate);
            (m_eventBanner as FacilityEventBanner).SetFacilityMapShowDelegate(FacilityEventBannerShowFacilityMapDelegate);
            (m_eventBanner as FacilityEventBanner).SetActionJudgeFacilityEventBannerButton(JudgeEnableFacilityEventBannerButton);
        }else if (gm.GetMarelessReverieEventData() != null) {
            m_eventBanner = eventBannerObj.AddComponent<MarelessReverieEventBanner>();
            (m_eventBanner as MarelessReverieEventBanner).SetAwakeListShowDelegate(FacilityEventBannerShowAwakeListDelegate);
        }

        m_eventBanner.isShowEventBanner(true, true);
        if (onCompleted != null) {
            onCompleted(true);
        }
    }

    /// <summary>
    /// 施設イベントバナー覚醒リスト表示
    /// </summary>
    /// <param name="isShow">表示非表示</param>
    private void FacilityEventBannerShowAwakeListDelegate(bool isShow) {
        // Showing the awake list hides the quest and helper lists, and hiding it shows them again.
        SetActiveQuestListAndHelperList(!isShow);

	}

    /// <summary>
    /// 施設イベントバナー施設マップ表示
    /// </summary>
    /// <param name="isShow">表示非表示</param>
    private void FacilityEventBannerShowFacilityMapDelegate(bool isShow) {
        // Same as for the awake list: the facility map and the quest and helper lists are never
        // shown together.
        SetActiveQuestListAndHelperList(!isShow);
    }

    /// <summary>
    /// 施設イベントバナー ルールボタンが押せるか否か取得する
    /// </summary>
    /// <returns>ボタンが押せるか</returns>
    private bool JudgeEnableFacilityEventBannerButton() {
        // Banner buttons work only after the opening has finished and outside CONFIRM, and not
        // while a card status view is open on the deck or the helper list.
        return (state != STATE.INIT && state != STATE.CONFIRM && Deck.IsOpenCardStatusView == false && helperList.IsCardView() == false);
    }

    /// <summary>
    /// クエストリストとヘルパーリストの表示非表示
    /// </summary>
    /// <param name="isActive">表示非表示</param>
    private void SetActiveQuestListAndHelperList(bool isActive) {
		// 表示非表示は引数のものだけ設定する
		// 各条件は呼び出し先を参照のこと
        //クエスト一覧表示オンオフ
        if (questScroll != null) {
			//クエストリストスクロールビューのメニュー表示オンオフ
			if (state == STATE.MAIN || state == STATE.INIT) {
                // The quest list menu is toggled only in MAIN or INIT. Other states keep the menu
                // as the helper and deck steps left it, while the scroll camera is toggled in
                // every state.
                questScroll.SetActiveQuestListMenuOnly(isActive);
            }
            //クエストリストのスクロールビューのカメラ表示オンオフ
            questScroll.SetScrollListCameraActive(isActive);
        }
        //スクロールビューのカメラ表示オンオフ
        if (scrollViewCamera != null) {
            scrollViewCamera.enabled = isActive;
        }
    }

    /// <summary>
    /// クエストに入れない時の会話を再生する
    /// </summary>
    /// <param name="onEnd">終了時の処理</param>
    private IEnumerator StartNotEntryQuestTalk(Action onEnd) {
        // Plays the quest's not-entry talk if it has text. Without talk data or text, it calls
        // onEnd at once and stops.
        NotEntryQuestData talkData = current_quest_data.notEntryQuestData;
        if (talkData == null || string.IsNullOrEmpty(talkData.talkText)) {
            if (onEnd != null) {
                onEnd();
            }
            yield break;
        }

        // 会話中はこの画面を隠す
        Vector3 originScale = gameObject.transform.localScale;
        // The window is hidden by setting its y scale to 0 and hiding the deck and helper list.
        // The original scale is restored after the talk.
        Vector3 hiddenScale = originScale;
        hiddenScale.y = 0f;
        gameObject.transform.localScale = hiddenScale;
        Deck.gameObject.SetActive(false);
        helperList.gameObject.SetActive(false);

        // The talk is owned by the parent object, so it stays visible while this object is
        // flattened.
        yield return StartCoroutine(PlayTalkStory(transform.parent.gameObject,
            talkData.talkImages, talkData.talkSounds, talkData.talkSEs, talkData.talkText));

        gameObject.transform.localScale = originScale;
        Deck.gameObject.SetActive(true);
        helperList.gameObject.SetActive(true);

        if (onEnd != null) {
            onEnd();
        }
    }

    /// <summary>
    /// 画像とサウンドを読み込んでから会話を再生する
    /// </summary>
    private IEnumerator PlayTalkStory(GameObject owner, string images, string sounds, string ses, string script) {
        // Loads the images, then the sounds and SEs, then plays the script, waiting one frame at a
        // time for each callback. An empty script ends at once without loading anything.
        if (string.IsNullOrEmpty(script)) {
            yield break;
        }

        // The BGM index from before the talk is kept so the music can be restored if the talk
        // changed it.
        int lastBgmIndex = SoundManager.I.LastBgmIndex;
        bool isEnd = false;

        TalkStoryUtil.DownloadImages(images, (Texture2D[] textures) => {
            isEnd = true;
        });
        while (!isEnd) {
            yield return null;
        }

        isEnd = false;
        TalkStoryUtil.DownloadSounds(sounds, ses, () => {
            isEnd = true;
        });
        while (!isEnd) {
            yield return null;
        }

        GameObject talkObj = TalkStoryUtil.GenTalkObject(owner);
        // If the talk object could not be created, the talk is skipped, but the BGM check below
        // still runs.
        if (talkObj != null) {
            isEnd = false;
            TalkStoryUtil.StartTalk(owner, script, () => {
                isEnd = true;
            }, true, 0);
            while (!isEnd) {
                yield return null;
            }
        }

        // 会話でBGMが変わっていたら元に戻す
        if (SoundManager.I.LastBgmIndex != lastBgmIndex) {
            // Restores the previous BGM with a zero fade value.
            SoundManager.I.PlayBgm((SoundManager.BGM)lastBgmIndex, 0f, null, 0, false);
        }
    }
}
