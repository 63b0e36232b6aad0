/*
 * Shows a supporter's special skill as a dialog over a ring of 3D cards, lets the player change
 * the chosen card by tapping or swiping sideways, and on OK plays the use animation, tells the
 * quest about it and records the use. SetDialogInfo fetches the shared quest event info and the
 * card UI; ResetDialog then builds the text from the supporter at currentUiType, and Open lays out
 * the cards and starts their staggered open animations before the base dialog appears. OnPressed,
 * OnMoved, OnReleased and Update share m_inputMode, m_move and m_timer to tell a swipe from a tap.
 * ChangeTargetCard writes the new index back into the event info, and Close reads it from there.
 */
using UnityEngine;
using System.Collections;

public class SupporterSkillDialogCPC : SupporterSkillDialog {
    /// <summary>
    /// Records what a press started on: Idle when no press is active, Other when the press hit no
    /// card.
    /// </summary>
    private enum InputMode {
        Idle,
        CurrentCard,
        OtherCard,
        Other,
    }

    // 選択中のカード
    private const float SELECT_SCALE = 1.0f;
    // 非選択中のカード
    private const float STAY_SCALE = 0.8f;
    // カードの切り替え時間
    private const float SCALE_TIME = 0.35f;

    // カードを開くときの遅延時間
    private const float CARD_OPEN_DELAY_STEP = 0.2f;

    // ダイアログを開くときの遅延時間
    private const float OPEN_DIALOG_DELAY = 0.5f;

    /// <summary>
    /// Real seconds waited after every card's open delay has run before focus moves by itself to
    /// the highlighted card.
    /// </summary>
    private const float FORCUS_DELEY = 0.75f;

    /// <summary>
    /// Seconds without horizontal movement after which Update discards the swipe distance; in
    /// CurrentCard mode a tap on another card only counts once the timer has passed this.
    /// </summary>
    private const float TIMER_MAX = 0.5f;

    /// <summary>
    /// Smallest total horizontal movement, in GUI controller position units, for a release to count
    /// as a swipe.
    /// </summary>
    private const float SWIPE_OVER_LENGTH = 25.0f;

    // 閉じたときのコールバック
    private System.Action<int> m_onComplete;

    /// <summary>
    /// Shared quest event info; its currentUiType is the selected card index, and ChangeTargetCard
    /// overwrites it.
    /// </summary>
    private QuestStepEventInfo m_eventInfo;
    /// <summary>
    /// Null when the supporter UI is not a ButtonStartingCPC; Open and Close then skip all card
    /// presentation.
    /// </summary>
    private ButtonStartingCPC m_ui = null;

    /// <summary>
    /// Set once every card's delayed open callback has run; the input handlers ignore all input
    /// until then, so with zero cards it never becomes true.
    /// </summary>
    private bool m_isCardOpenEnd = false;
    /// <summary>
    /// Keeps a card from starting its loop animation when its open animation ends after closing has
    /// begun.
    /// </summary>
    private bool m_isClose = false;

    /// <summary>
    /// The base does not destroy the dialog on close; CloseComplete destroys the game object
    /// itself.
    /// </summary>
    protected override bool IsCloseSelfDestroy { get { return false; } }

    private InputMode m_inputMode;
    /// <summary>
    /// Set by the first accepted press and never cleared; it cancels the delayed automatic focus
    /// change.
    /// </summary>
    private bool m_pushed = false;
    private int m_pressedIndex;
    /// <summary>
    /// Sum of horizontal movement since the press or since Update last reset it.
    /// </summary>
    private float m_move;
    private float m_timer;

    /// <summary>
    /// Only isScaleMode is taken from the given info, to show or hide the OK button; ResetDialog
    /// replaces the title and text with the supporter's skill. This must run before Open, which
    /// relies on m_eventInfo and m_ui.
    /// </summary>
    public override void SetDialogInfo(DialogInfo dialogInfo) {
        m_eventInfo = GameManager.I.GetCurrentQuestEventInfo();

        m_ui = DeckManager.I.GetSupporterUI() as ButtonStartingCPC;
        m_buttonOK.gameObject.SetActive(dialogInfo.isScaleMode);

        m_OnOpenCompleteHandle = OnOpenCompleteDialog;

        ResetDialog();
    }

    /// <summary>
    /// CloseComplete invokes this callback, so it must be set before a close completes.
    /// </summary>
    public override void SetOnCloseCompleteDelegate(System.Action<int> handle) {
        m_onComplete = handle;
        m_OnCloseCompleteHandle = CloseComplete;
    }

    /// <summary>
    /// The title is the skill name and the body is the skill text with "@@" turned into line
    /// breaks.
    /// </summary>
    private void ResetDialog() {
        var supporters = DeckManager.I.GetSupporterList();
        var supporter = supporters[m_eventInfo.currentUiType];

        SkillData tdata = supporter.GetSpSkillData();
        var textTitle = tdata.name;
        var textYokoku = tdata.text;
        // テキスト変換
        if (!string.IsNullOrEmpty(textYokoku)) {
            textYokoku = textYokoku.Replace("@@", "\n");
        }

        if (!supporter.IsSpSkillActive()) {
            // カードのスキル発動タイミング
            int waitTurnNum = (int)tdata.timing - (int)supporter.CurrentSpTurn;
            textYokoku = textYokoku + "\n" + string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_ANSWER_NUM"), waitTurnNum);
        }

        // ダイアログ情報をセット & YES/NO表示
        DialogInfo dialogInfo = new DialogInfo(1, textTitle, textYokoku, false);
        base.SetDialogInfo(dialogInfo);

        ReloadOnDialogText();
    }

    /// <summary>
    /// Highlighted supporter data shows naviText2, otherwise naviText1, and the highlight flag is
    /// passed along.
    /// </summary>
    private void ReloadOnDialogText() {
        // 立ち絵などの設定
        if (m_ui != null && m_ui.OnDialogObj != null) {
            var supporters = DeckManager.I.GetSupporterList();
            var supporter = supporters[m_eventInfo.currentUiType];

            if (supporter.Data != null) {
                m_ui.OnDialogObj.SetText(supporter.Data.isHighlight ? supporter.Data.naviText2 : supporter.Data.naviText1, supporter.Data.isHighlight);
            }
        }
    }

    /// <summary>
    /// When the quest must show a battle talk while the quiz is at genre selection, Open returns
    /// and the dialog stays unopened.
    /// </summary>
    public override void Open() {
        if (QuestManager.IsValid()) {
            if (QuestManager.I.IsNeedShowTalkInBattle()) {
                if (QuizManager.IsValid()) {
                    if (QuizManager.I.GetState() == QuizManager.State.GenreSelect) {
                        return;
                    }
                }
            }
        }

        if (m_ui != null) {
            m_ui.CreateObject();

            int count = m_ui.GetPosTblLength();

            int endCount = 0;
            int focusCardIndex = -1;
            for (int i = 0, imax = m_ui.CardList.Count; i < imax; ++i) {
                var card = m_ui.CardList[i];

                // Slot relative to the selected card, wrapped into 0..count-1: with 5 slots and
                // current 2, card 2 goes to slot 0, card 3 to slot 1, card 1 to slot 4.
                int targetPos = (int)Mathf.Repeat((float)(i - m_eventInfo.currentUiType), count);
                var targetPointPos = m_ui.GetPos(targetPos);

                // Reuses targetPos as the delay step, (slot + 1) mod count: with 5 slots, slot 4
                // opens at once, the selected card in slot 0 after 0.2 s, slot 1 after 0.4 s.
                targetPos = (int)Mathf.Repeat((float)(targetPos + count + 1), count);
                // Each callback counts up; the last of the imax callbacks marks all cards as
                // opened.
                PlayCardOpenAnimation(card, i == m_eventInfo.currentUiType, CARD_OPEN_DELAY_STEP * targetPos, targetPointPos, () => {
                    endCount++;
                    if (endCount >= imax) {
                        m_isCardOpenEnd = true;
                    }
                });

                // If several cards are highlighted, the last one in the list gets focus.
                if (card.Supporter.isHighlight) {
                    focusCardIndex = i;
                }
            }

            m_ui.SkillCamera.IsActive = true;
            m_ui.MagicCircleEffect.IsActive = true;
            m_ui.MagicCircleEffect.PlayAnimation(CPCMagicCircleEffect.Anim.In, false, true, () => {
                // インアニメの最後にループアニメを再生
                m_ui.MagicCircleEffect.PlayAnimation(CPCMagicCircleEffect.Anim.Loop, false, true, null);
            });

            // テキスト情報を更新
            ReloadOnDialogText();

            // The base dialog opens after half a real second, whether or not the card animations
            // have finished.
            StartCoroutine(Utils.WaitForRealSeconds(0.5f, base.Open));

            // The automatic move waits for every card, then FORCUS_DELEY, and is dropped if the
            // player has pressed in the meantime.
            if (focusCardIndex != -1) {
                if (m_eventInfo.currentUiType != focusCardIndex) {
                    // 現在表示中のカードとホライトしたいカードが異なる場合
                    StartCoroutine(Utils.WaitForUpdateFunction(() => {
                        // 全てのカードの演出が終わってから実行
                        return m_isCardOpenEnd;
                    }, () => {
                        StartCoroutine(Utils.WaitForRealSeconds(FORCUS_DELEY, () => {
                            if (!m_pushed) {
                                ChangeTargetCard(focusCardIndex);
                            }
                        }));
                    }));
                }
            }
        } else {
            // 演出なしでダイアログ表示
            base.Open();
        }

    }

    private void OnOpenCompleteDialog() {
        if (m_ui != null) {
            m_ui.OnDialogObj.Show();
        }
    }

    /// <summary>
    /// Places and scales the card at once (duration 0) while it is active, then hides it until the
    /// delay in real seconds has passed. onComplete runs right after the open animation is started,
    /// not when it ends.
    /// </summary>
    private void PlayCardOpenAnimation(CPCCard card, bool isSelect, float delay, Vector3 pos, System.Action onComplete) {
        card.IsActive = true;
        card.MovePosition(pos, 0);
        card.PlayScale((isSelect == true ? SELECT_SCALE : STAY_SCALE), 0);
        card.IsActive = false;
        card.SetUnscaleMode(true);

        StartCoroutine(Utils.WaitForRealSeconds(delay, () => {
            card.IsActive = true;

            // カードを開くアニメ
            card.PlayAnimation(CPCCard.Anim.Open, false, () => {
                if (!m_isClose) {
                    card.PlayAnimation(CPCCard.Anim.Loop, false, null);
                }
            });

            // 対象であれば選択演出を再生する
            if (isSelect) {
                m_ui.SelectEffect.IsActive = true;
                m_ui.SelectEffect.PlaySelectEffect(card, true);
            }

            if (onComplete != null) {
                onComplete();
            }
        }));
    }

    /// <summary>
    /// Only accepted while the dialog is in the READ or CLOSE state.
    /// </summary>
    protected override void OnOKButtonPressed(EX2D_Button button) {
        if (state == STATE.READ || state == STATE.CLOSE) {
            Close((int)ResultType.OK);
        }
    }

    protected override void OnCloseButtonPressed(EX2D_Button button) {
        if (state == STATE.READ || state == STATE.CLOSE) {
            Close((int)ResultType.CANCEL);
        }
    }

    public override void Close(int result) {
        m_isClose = true;

        // Reads the index freshly from the event info, so a card chosen by ChangeTargetCard is the
        // one used.
        QuestStepEventInfo eventInfo = GameManager.I.GetCurrentQuestEventInfo();
        int currentUiType = eventInfo.currentUiType;

        if (m_ui != null) {
            m_ui.SelectEffect.IsActive = false;

            if (result == (int)ResultType.OK) {
                // 閉じるアニメ

                var gameManagerTransform = GameManager.I.transform;
                for (int i = 0, icount = m_ui.CardList.Count; i < icount; ++i) {
                    var card = m_ui.CardList[i];
                    card.SetUnscaleMode(false);

                    // The used card is moved under GameManager's transform and plays In; every
                    // other card plays Close.
                    if (i == currentUiType) {
                        // ゲームマネージャーに親子付けをしとく
                        card.CachedTransform.parent = gameManagerTransform;
                        card.PlayAnimation(CPCCard.Anim.In, true, null);
                    } else {
                        card.PlayAnimation(CPCCard.Anim.Close, true, null);
                    }
                }

                m_ui.OnDialogObj.Hidden(false);

                this.NotifyObserverUseCard(currentUiType);

                // セーブ関係の処理
                this.SaveUseSupporterData(currentUiType);

                m_ui.MagicCircleEffect.PlayAnimation(CPCMagicCircleEffect.Anim.Out, false, false, null);

                // The skill camera is also moved under GameManager before CloseComplete calls
                // DestroyRootObject.
                m_ui.SkillCamera.CachedTransform.parent = gameManagerTransform;

                // The close-complete handle is cleared before base.Close so completion does not go
                // through it; CloseComplete is called directly just after.
                m_OnCloseCompleteHandle = null;

                base.Close(result);
                this.CloseComplete(result);

            } else {
                // 閉じるアニメ
                for (int i = 0, icount = m_ui.CardList.Count; i < icount; ++i) {
                    var card = m_ui.CardList[i];
                    card.PlayAnimation(CPCCard.Anim.Close, true, null);
                }

                m_ui.MagicCircleEffect.PlayAnimation(CPCMagicCircleEffect.Anim.Out, false, true, null);

                m_ui.SkillCamera.PlayAnimation(null, null);

                m_ui.OnDialogObj.Hidden(true);

                base.Close(result);
            }
        } else {
            base.Close(result);
        }
    }

    /// <summary>
    /// Removes the card UI, reports the result to the stored callback and destroys this dialog's
    /// game object.
    /// </summary>
    private void CloseComplete(int result) {
        if (m_ui != null) {
            m_ui.DestroyRootObject();
        }

        m_onComplete(result);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Removes the card UI but does not call m_onComplete.
    /// </summary>
    public override void ForceClose() {
        if (m_ui != null) {
            m_ui.DestroyRootObject();
        }

        base.ForceClose();
    }

    /// <summary>
    /// Turns a GUI-world point into a screen point through the GUI camera, casts a ray from the 3D
    /// UI camera up to its far clip plane with its culling mask, and returns the index of the card
    /// whose BoxCollider was hit, or -1.
    /// </summary>
    private int CheckOnTapCard(Vector3 pos) {
        int cardIndex = -1;

        // 位置補正
        Vector3 screenPos = EL_Singleton<EX2D_GUIController>.I.GUICamera.WorldToScreenPoint(pos);

        var camera = m_ui.SkillCamera.Camera3DUI;
        var ray = camera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, camera.farClipPlane, camera.cullingMask)) {
            var collider = hit.collider as BoxCollider;
            if (collider != null) {
                for (int i = 0, icount = m_ui.CardList.Count; i < icount; ++i) {
                    if (m_ui.CardList[i].Collider == collider) {
                        cardIndex = i;
                        break;
                    }
                }
            }
        }

        return cardIndex;
    }

    /// <summary>
    /// Shrinks the current card and grows the target over SCALE_TIME, moves the select effect,
    /// stores the new index, rebuilds the text and moves every card to its slot relative to the new
    /// selection.
    /// </summary>
    private void ChangeTargetCard(int targetCardIndex) {

        // 現在選択中のスキルを変更する
        m_ui.CardList[m_eventInfo.currentUiType].PlayScale(STAY_SCALE, SCALE_TIME);
        var selectCard = m_ui.CardList[targetCardIndex];
        selectCard.PlayScale(SELECT_SCALE, SCALE_TIME);

        m_ui.SelectEffect.IsActive = true;
        m_ui.SelectEffect.PlaySelectEffect(selectCard, false);

        m_eventInfo.currentUiType = targetCardIndex;

        ResetDialog();

        window.SetActive(true);

        int count = m_ui.GetPosTblLength();

        for (int i = 0, icount = m_ui.CardList.Count; i < icount; ++i) {
            var card = m_ui.CardList[i];

            int targetPos = (int)Mathf.Repeat((float)(i - m_eventInfo.currentUiType), count);
            var targetPointPos = m_ui.GetPos(targetPos);

            card.MovePosition(targetPointPos, SCALE_TIME);
        }
        EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.UI_Move);
    }

    /// <summary>
    /// m_pushed is set before the card count check, so even a press with a single card cancels the
    /// automatic focus change.
    /// </summary>
    private void OnPressed() {
        if (!m_isCardOpenEnd) {
            return;
        }
        m_pushed = true;

        int cardNum = m_ui.CardList.Count;
        if (cardNum <= 1) {
            return;
        }

        m_move = 0.0f;
        m_timer = 0.0f;
        var pos = EL_Singleton<EX2D_GUIController>.I.PressedPos1;
        m_pressedIndex = CheckOnTapCard(pos);
        if (m_pressedIndex == m_eventInfo.currentUiType) {
            // 現在のカード
            m_inputMode = InputMode.CurrentCard;

        } else if (m_pressedIndex == -1) {

            m_inputMode = InputMode.Other;

        } else {
            // それ以外のカード
            m_inputMode = InputMode.OtherCard;

        }
    }

    /// <summary>
    /// Only presses that began on a card gather horizontal movement; each move restarts the idle
    /// timer.
    /// </summary>
    private void OnMoved() {
        if (!m_isCardOpenEnd) {
            return;
        }

        int cardNum = m_ui.CardList.Count;
        if (cardNum <= 1) {
            return;
        }

        switch (m_inputMode) {
            case InputMode.CurrentCard:

                var guiCtrl = EL_Singleton<EX2D_GUIController>.I;
                m_move += guiCtrl.MovedPos1.x - guiCtrl.OldMovedPos1.x;

                m_timer = 0.0f;
                break;

            case InputMode.OtherCard:

                var guiCtrl2 = EL_Singleton<EX2D_GUIController>.I;
                m_move += guiCtrl2.MovedPos1.x - guiCtrl2.OldMovedPos1.x;

                m_timer = 0.0f;
                break;
        }

    }

    /// <summary>
    /// Resolves the press on release and always returns to Idle.
    /// </summary>
    private void OnReleased() {
        if (!m_isCardOpenEnd) {
            return;
        }

        int cardNum = m_ui.CardList.Count;
        if (cardNum <= 1) {
            return;
        }

        var pos = EL_Singleton<EX2D_GUIController>.I.ReleasePos1;
        int reflerCardIndex = CheckOnTapCard(pos);

        switch (m_inputMode) {
            case InputMode.CurrentCard:

                if (Mathf.Abs(m_move) >= SWIPE_OVER_LENGTH) {
                    // A swipe moves one card, right for positive movement and left for negative,
                    // wrapped by the card count: with 3 cards, current 0 and m_move -30,
                    // Repeat(-1, 3) gives 2.
                    int targetCardIndex = (int)Mathf.Repeat((float)(m_eventInfo.currentUiType + (m_move > 0.0f ? 1 : -1)), cardNum);
                    ChangeTargetCard(targetCardIndex);
                } else if (reflerCardIndex != -1 && reflerCardIndex != m_eventInfo.currentUiType) {

                    // A press that started on the current card only switches by tap after being
                    // held still longer than TIMER_MAX.
                    if (m_timer > TIMER_MAX) {
                        ChangeTargetCard(reflerCardIndex);
                    }
                }
                break;

            case InputMode.OtherCard:

                if (Mathf.Abs(m_move) >= SWIPE_OVER_LENGTH) {
                    int targetCardIndex = (int)Mathf.Repeat((float)(m_eventInfo.currentUiType + (m_move > 0.0f ? 1 : -1)), cardNum);
                    ChangeTargetCard(targetCardIndex);
                } else {
                    if (reflerCardIndex != -1 && reflerCardIndex != m_eventInfo.currentUiType) {
                        ChangeTargetCard(reflerCardIndex);
                    }
                }
                break;

            case InputMode.Other:
                break;
        }
        m_inputMode = InputMode.Idle;
    }

    /// <summary>
    /// Counts unscaled time since the last move while a card press is active; after TIMER_MAX the
    /// swipe distance resets, so a drag with long pauses does not add up.
    /// </summary>
    void Update() {
        switch (m_inputMode) {
            case InputMode.CurrentCard:
                m_timer += Time.unscaledDeltaTime;
                if (m_timer >= TIMER_MAX) {
                    m_move = 0;
                }
                break;

            case InputMode.OtherCard:
                m_timer += Time.unscaledDeltaTime;
                if (m_timer >= TIMER_MAX) {
                    m_move = 0;
                }
                break;
        }
    }

    /// <summary>
    /// Sends an EventSpecialAction carrying the card id and index, only while a QuestManager
    /// exists.
    /// </summary>
    private void NotifyObserverUseCard(int no) {
        // クエストマネージャがいないときはスルー
        if (QuestManager.IsValid()) {
            var supporters = DeckManager.I.GetSupporterList();
            var supporter = supporters[no];

            var value = new System.Collections.Hashtable();
            value.Add(QuestEventControllerBase.KEY_CPC_CARDID, supporter.Data.id);
            value.Add(QuestEventControllerBase.KEY_INDEX, no);
            EventData eventData = new EventData(EventData.Pattern.EventSpecialAction, value);
            QuestManager.I.NotifyObserver(eventData);
        }
    }

    /// <summary>
    /// Adds one to the player's use count for the supporter at this index.
    /// </summary>
    private void SaveUseSupporterData(int no) {
        // セーブ関係の処理
        PlayersStatus.I.SupporterCountAdd(no);
    }
}
