/*
 * Sets up the quiz screen's genre panels and routes the results of the special-skill dialogs. The
 * panel methods look up each panel's exSprite components once and cache them by index. They swap
 * sprite names by attribute and quiz type, show or hide extra overlay objects, and start iTween
 * rotations. The Check methods later reapply visibility from stored flags or quiz data. The dialog
 * delegates branch on integer results and rely on sSkillCard, which SSDialogOpen sets and
 * SSDialogClose clears before calling RecoverBackupState.
 */
using System;
using System.Linq;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager> {

    private void SetGenreSphereAndCircleSprite(int index, int attr)
    {
        // スプライトの取得
        if(m_GenreSphereSprite[index] == null) {
            // The lookup result is cached per index, so Find and GetComponent run only on the
            // first call for that panel; the cache arrays must already be sized to the panel
            // count.
            m_GenreSphereSprite[index] = m_genrePanelObj[index].transform.Find("GenreSphere").GetComponent<exSprite>();
        }
        if(m_GenreCircleSprite[index] == null) {
            m_GenreCircleSprite[index] = m_genrePanelObj[index].transform.Find("GenreCircle").GetComponent<exSprite>();
        }

        // 通常の属性
        Utils.ReplaceSpriteByName(m_GenreSphereSprite[index], GetAttrSphereName(attr));
        Utils.ReplaceSpriteByName(m_GenreCircleSprite[index], GetAttrCircleName(attr));

        // The overlay sprites are used only when IsDarkOrLight holds for the attribute. Otherwise
        // both overlays are hidden, so a panel reused for a plain attribute does not keep the
        // previous attribute's overlay.
        if(IsDarkOrLight(attr)) {
            // 追加属性有り
            if(m_GenreSphereSpriteAdditional[index] == null) {
                m_GenreSphereSpriteAdditional[index] = m_genreSphereAdd[index].GetComponent<exSprite>();
            }
            // The activeSelf checks skip SetActive when the object is already in the wanted state.
            if(!m_genreSphereAdd[index].activeSelf) {
                m_genreSphereAdd[index].SetActive(true);
            }
            Utils.ReplaceSpriteByName(m_GenreSphereSpriteAdditional[index], GetAttrSphereAdditionalName(attr));

            if(m_GenreCircleSpriteAdditional[index] == null) {
                m_GenreCircleSpriteAdditional[index] = m_genreCircleAdd[index].GetComponent<exSprite>();
            }
            if(!m_genreCircleAdd[index].activeSelf) {
                m_genreCircleAdd[index].SetActive(true);
            }
            Utils.ReplaceSpriteByName(m_GenreCircleSpriteAdditional[index], GetAttrCircleAdditionalName(attr));

        } else {
            // 追加属性無し
            if(m_genreSphereAdd[index].activeSelf) {
                m_genreSphereAdd[index].SetActive(false);
            }
            if(m_genreCircleAdd[index].activeSelf) {
                m_genreCircleAdd[index].SetActive(false);
            }
        }
    }

    private void SetQuizTypeTextSprite(int index, Quiz.Type _type)
    {
        // スプライトの取得
        if(m_QuizTypeSprite[index] == null) {
            m_QuizTypeSprite[index] = m_genrePanelObj[index].transform.Find("QuizType").GetComponent<exSprite>();
        }
        if(m_GenrePanelSprite[index] == null) {
            m_GenrePanelSprite[index] = m_genrePanelObj[index].GetComponent<exSprite>();
        }
        // The visibility chosen here is stored in m_PreviousActiveOfQuizType so that
        // CheckQuizTypeActive can restore it later.
        bool isActive = false;
        if(IsNewQuizPanelType(_type)) {
            Utils.ReplaceSpriteByName(m_GenrePanelSprite[index], "genre_bg1");
            if(IsNeedQuizTypeSprite(_type)) {
                // The array is indexed by the enum's integer value, so the order of
                // QUIZ_TYPE_FILENAME must match Quiz.Type.
                Utils.ReplaceSpriteByName(m_QuizTypeSprite[index], QUIZ_TYPE_FILENAME[(int)_type]);
                // The label is faded to white over PANEL_SELECT_ACT_INTERVAL each time it is
                // shown.
                iTween.ColorTo(m_QuizTypeSprite[index].gameObject, iTween.Hash("color", Color.white, "time", PANEL_SELECT_ACT_INTERVAL, "absoluteapply", true));
                isActive = true;
            }
        } else {
            Utils.ReplaceSpriteByName(m_GenrePanelSprite[index], "genre_bg0");
        }
        m_QuizTypeSprite[index].gameObject.SetActive(isActive);
        m_PreviousActiveOfQuizType[index] = isActive;
    }

    /// <summary>
    /// Returns true only for new-panel types, and never during a collect-piece event quest.
    /// Example: a new-panel type in that event gets the genre_bg1 background but a hidden type
    /// label.
    /// </summary>
    private bool IsNeedQuizTypeSprite(Quiz.Type _type)
    {
        bool isNeed = false;
        if(IsNewQuizPanelType(_type)) {
            isNeed = true;
        }

        if(IsCollectPieceEventQuest()) {
            isNeed = false;
        }

        return isNeed;
    }

    /// <summary>
    /// Restores each label to its remembered visibility and skips panels whose sprite was never
    /// looked up. m_PreviousActiveOfQuizType must be at least as long as m_QuizTypeSprite.
    /// </summary>
    private void CheckQuizTypeActive()
    {
        if(m_QuizTypeSprite == null) {
            return;
        }
        for(int i = 0; i < m_QuizTypeSprite.Length; i++) {
            if(m_QuizTypeSprite[i] == null) {
                continue;
            }

            m_QuizTypeSprite[i].gameObject.SetActive(m_PreviousActiveOfQuizType[i]);
        }
    }

    /// <summary>
    /// Turns every overlay off first and then back on where the panel's current attribute needs it,
    /// so the result depends only on GetGenreAttr.
    /// </summary>
    private void CheckGenreSphereAndCircleAddActive()
    {
        for(int i = 0; i < m_genrePanelObj.Length; i++) {
            m_genreSphereAdd[i].SetActive(false);
            m_genreCircleAdd[i].SetActive(false);
            if(IsDarkOrLight(GetGenreAttr(i))) {
                m_genreSphereAdd[i].SetActive(true);
                m_genreCircleAdd[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Supporter sprites are only hidden here, never shown. Panels without quiz info or data keep
    /// whatever state they already had.
    /// </summary>
    private void CheckSupporterSpriteActive()
    {
        for(int i = 0; i < m_genrePanelObj.Length; i++) {
            if(quizInfoList[i] == null) {
                continue;
            }
            if(quizInfoList[i].data == null) {
                continue;
            }

            if(quizInfoList[i].data.supporterId <= 0) {
                m_SupporterPanelSprite[i].gameObject.SetActive(false);
                m_SupporterSphereSprite[i].gameObject.SetActive(false);
            }
        }
    }

    private void CheckGenrePanelAnswerRatioActive()
    {
        for(int i = 0; i < m_genrePanelObj.Length; i++) {
            // When accuracy display is disallowed, each rate object is hidden after bounds and
            // null checks; otherwise the analyze icon is set up.
            if(!m_canDisplayQuizAccuracyRate)
            {
                if(m_AccurancyRateObj != null && m_AccurancyRateObj.Length > i && m_AccurancyRateObj[i] != null)
                    m_AccurancyRateObj[i].gameObject.SetActive(false);
                continue;
            }

            QuizGenrePanelAccurancyRate quizGenrePanelAccurancyRate = m_AccurancyRateObj[i].GetComponent<QuizGenrePanelAccurancyRate>();
            if( quizGenrePanelAccurancyRate != null )
            {
                quizGenrePanelAccurancyRate.SetupAnalyzeIcon();
            }
        }
    }

    private void PlayRotationGenreSphere(int index)
    {
        // Rotation is skipped when the override info has ignoreRolling above zero, or when an
        // ex-awake supporter is set. Panels with null data still rotate.
        var questData = quizInfoList[index].data;
        if( questData != null )
        {
            var quizOverrideInfo = QuizOverrideInfoResourceManager.I.GetInfo( questData.quizOverrideInfoID );
            if( quizOverrideInfo != null && quizOverrideInfo.ignoreRolling > 0 )
            {
                return;
            }

            if( questData.exAwakeSupporterId > 0 )
            {
                return;
            }
        }

        // Adds -360 degrees on z over one second with quartic easing. The overlay sphere gets the
        // same tween only while it is active, so the two stay aligned.
        iTween.RotateAdd(m_genrePanelObj[index].transform.Find("GenreSphere").gameObject, iTween.Hash("z", -360f, "time", 1f, "easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
        var genreSphereAdd = m_genreSphereAdd[index];
        if( genreSphereAdd != null && genreSphereAdd.activeSelf)
            iTween.RotateAdd(genreSphereAdd, iTween.Hash("z", -360f, "time", 1f, "easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
    }

    private void PlayLoopRotationGenreCircle(int index)
    {
        // Loops one full turn every six seconds at constant linear speed. The overlay circle is
        // rotated even when inactive, so it is already in step when it is shown.
        iTween.RotateAdd(m_genrePanelObj[index].transform.Find("GenreCircle").gameObject, iTween.Hash("z", -360f, "looptype", iTween.LoopType.loop, "time", 6f, "easetype", iTween.EaseType.linear, "absoluteapply", true));
        iTween.RotateAdd(m_genreCircleAdd[index], iTween.Hash("z", -360f, "looptype", iTween.LoopType.loop, "time", 6f, "easetype", iTween.EaseType.linear, "absoluteapply", true));
    }

    /// <summary>
    /// Result 2 opens the escape dialog, 1 uses the skill, and 0 closes the dialog; other values do
    /// nothing.
    /// </summary>
    private void DelegateClosedSSkillDialog(int _result)
    {
        if(_result == 2) {
            OpenEscapeDialog();

        } else if(_result == 1) {
            if(isSpSkillAvailable) {
                Card.SpSkillParam _spSkillParam = sSkillCard.GetSpSkillParamByCondition();
                int _chargeTurn = _spSkillParam.chargeTurn;
                bool _isChargeComp = sSkillCard.param.isChargeComplete;
                SkillData _spSkillData = sSkillCard.param.spSkillData;
                // A target value of 4 opens target selection, but only when no charge is needed or
                // the charge is complete. SetupSpecialSkill runs on completion, closing the
                // selector reopens this card's dialog, and an error closes everything. In every
                // other case the skill is set up directly.
                if(_spSkillData.target == 4 && (_chargeTurn <= 0 || _isChargeComp)) {
                    Action _onComplete = () => {
                        // The card is captured first because SSDialogClose sets sSkillCard to
                        // null.
                        Card card = sSkillCard;
                        SSDialogClose();
                        card.OpenSSDialog(false);
                    };
                    OpenSelectSkillTargetDialog(SetupSpecialSkill, _onComplete, SSDialogClose);
                } else {
                    SetupSpecialSkill();
                }
                
            } else {
                // When the skill is unavailable, the temporary skill data is reset and the backup
                // state restored, but sSkillCard stays set.
                if(sSkillCard != null && sSkillCard.param != null) {
                    sSkillCard.param.ResetTemporarySpSkillData();
                }
                RecoverBackupState();
            }
        } else if(_result == 0) {
            SSDialogClose();
        }
    }

    /// <summary>
    /// Each wrapper runs the caller's action and then clears m_selectDialog, so that field refers
    /// only to a selector that is still open.
    /// </summary>
    private void OpenSelectSkillTargetDialog(Action _onComplete, Action _onCloseCallback, Action _onErrorAction)
    {
        Action<Card> _onCompleteWrap = (Card obj) =>
        {
            if(_onComplete != null)
            {
                _onComplete();
            }
            m_selectDialog = null;
        };

        Action _onCloseCallbackWrap = () =>
        {
			if(_onCloseCallback != null)
            {
                _onCloseCallback();
            }

            m_selectDialog = null;
        };

        Action _onErrorActionWrap = () =>
        {
            if(_onErrorAction != null)
            {
                _onErrorAction();
            }

            m_selectDialog = null;
        };

        var _deckArray = EL_Singleton<DeckManager>.I.GetCardList();
        // An empty deck takes the error path before any dialog is created.
        if(_deckArray.Count < 1) {
            _onErrorActionWrap();
            return;
        }
        SkillData _skillData = sSkillCard.param.spSkillData;

        int _curCardIndex = EL_Singleton<DeckManager>.I.GetCardIndex(sSkillCard);

        bool[] _isEnableArray = new bool[_deckArray.Count];
        // The eligibility array has one entry per deck card and is filled in place; it starts all
        // false.
        CheckEnableSkillTarget(_skillData, sSkillCard, _deckArray.ToArray(), ref _isEnableArray);


        GameObject _cardSelectDialog = (GameObject)Instantiate(Resources.Load(PATH_PREFAB_CARD_SELECTOR));
        Utils.InitTransform(_cardSelectDialog.transform);
        _cardSelectDialog.transform.parent = this.transform;
        _cardSelectDialog.transform.localPosition = CARD_SELECTOR_LOCAL_POS;
        m_selectDialog = _cardSelectDialog.GetComponent<SkillSingleTargetSelectorDialog>();
        if(m_selectDialog == null) {
            Destroy(_cardSelectDialog);
            _onErrorActionWrap();
            return;
        }

        // The initial target is the casting card if it is eligible, otherwise the first eligible
        // card. Example: if the caster at index 2 is not eligible but index 0 is, the target is
        // index 0. If nothing is eligible, m_skillSingleTarget is left unchanged.
        if(_isEnableArray[_curCardIndex]) {
            SetSkillSingleTarget(_deckArray[_curCardIndex]);
        } else {
            for(int i=0; i<_deckArray.Count; i++) {
                if(_isEnableArray[i]) {
                    _curCardIndex = i;
                    SetSkillSingleTarget(_deckArray[_curCardIndex]);
                    break;
                }
            }
        }

        // SetSkillSingleTarget is passed as the selection callback, so m_skillSingleTarget follows
        // the player's choice in the dialog.
        m_selectDialog.InitWithCardClass(GameString.GetString("SPECIAL_SKILL_SELECT_TARGET"), _deckArray.ToArray(), _isEnableArray, _curCardIndex, SetSkillSingleTarget, _onCompleteWrap, _onCloseCallbackWrap);
        
        m_selectDialog.gameObject.SetActive(true);

        m_selectDialog.Open();
    }

    private void SetSkillSingleTarget(Card _cardData)
    {
        m_skillSingleTarget = _cardData;
    }

    private void CheckEnableSkillTarget(SkillData _skillData, Card _skillCard, Card[] _deckArray, ref bool[] _isEnableArray) {
        if(_deckArray.Length < 1 || _skillData == null || _skillCard == null) {
            return;
        }

        for(int i=0; i<_isEnableArray.Length; i++) {
            _isEnableArray[i] = false;
        }
        // A card passes only if the bit for its attribute is set in the mask. Example: attr 3
        // gives 1<<3 = 8, and with a mask of 10 the result 8 & 10 = 8 is non-zero, so the card
        // passes. Shift binds tighter than &.
        int _attrBit = _skillData.MakeAttributeBit();
        bool _isResurrectSkill = SkillData.IsResurrectSkill(_skillData.type);
        bool _isSkillChargeSkill = SkillData.IsSkillChargeSkill(_skillData.type);

        for(int i=0; i<_isEnableArray.Length; i++) {
            if((1 << _deckArray[i].param.attr & _attrBit) == 0) {
                _isEnableArray[i] = false;
            } else if (_isResurrectSkill && _deckArray[i].IsDead()) {
                _isEnableArray[i] = true;
            } else if (_isSkillChargeSkill) {
                // Charge skills exclude cards that fail the Haste target test, are already
                // charged, or are dead.
                if(!SpecialSkill_Haste.IsSkillTarget(_skillCard, _deckArray[i], _skillData)
                    || _deckArray[i].param.isSkillCharged) {
                    _isEnableArray[i] = false;
                } else {
                    _isEnableArray[i] = !_deckArray[i].IsDead();
                }
            } else {
                _isEnableArray[i] = !_deckArray[i].IsDead();
            }
        }
    }

    private void DelegateClosedSSkillInfoDialog(int _result)
    {
        // Result 2 opens the escape dialog; every other result closes the skill dialog.
        if(_result == 2) {
            OpenEscapeDialog();
            return;
        // 閉じるか、戻る
        }else {
            SSDialogClose();
        }
    }

    private void DelegateClosedChargeSkillDialog(int _result)
    {
        if(_result == 1) {
            // The temporary charge-skill data is prepared before spSkillData is read, so the
            // target check below sees the prepared state.
            sSkillCard.param.PrepareTemporarySpChargeSkillData();
            SkillData _skillData = sSkillCard.param.spSkillData;
            
            // Unlike the special-skill path, target 4 opens selection here without any charge-turn
            // condition.
            if(_skillData.target == 4) {
                Action _onComplete = () => {
                    Card card = sSkillCard;
                    SSDialogClose();
                    card.OpenSSDialog(false);
                };
                
                OpenSelectSkillTargetDialog(SetupChargeSkill, _onComplete, SSDialogClose);
            } else {
                SetupChargeSkill();
            }

        } else if(_result == 0) {
            SSDialogClose();
        }
    }

    private void OpenEscapeDialog()
    {
        // The card is captured because the close delegate calls SSDialogClose, which clears
        // sSkillCard, before using it.
        Card targetCard = sSkillCard;
        string title_ = GameString.GetString("AWAKE_ESCAPE_DIALOG_TITLE");
        string mes_ = GameString.GetString("AWAKE_ESCAPE_DIALOG_MESSAGE");
        Card saverCard = DeckManager.GetInstance().GetEscapeCard();
        Instantiate(Resources.Load("Prefabs/System/AwakeEscapeDialog"));
        DialogInfo info_ = new DialogInfo(1, title_, mes_, false);
        info_.card = saverCard;

        DialogManager.GetInstance().SetDialogInfo(info_);
        DialogManager.GetInstance().SetAutoDestroy(true);
        // Result 1 sends the captured card to SetupSaverArrived; any other result reopens that
        // card's skill dialog.
        DialogManager.GetInstance().SetOnCloseCompleteDelegate((result) => {
            this.SSDialogClose();
            if( result == 1 )
            {
                // スキル実行
                EL_Singleton<DeckManager>.GetInstance().SetupSaverArrived(targetCard);
            } else {
                targetCard.OpenSSDialog( false );
            }

        });
    }

    /// <summary>
    /// Must be called before the close delegates run, since they dereference sSkillCard.
    /// </summary>
    public void SSDialogOpen(Card card) {
        sSkillCard = card;
    }

    /// <summary>
    /// The temporary skill data is reset only when a card and its param exist, but
    /// RecoverBackupState runs on every call.
    /// </summary>
    private void SSDialogClose()
    {
        if(sSkillCard != null) {
            if(sSkillCard.param != null) {
                sSkillCard.param.ResetTemporarySpSkillData();
            }
            sSkillCard = null;
        }
        
        RecoverBackupState();
    }
}
