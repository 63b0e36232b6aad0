/*
 * Shows a dialog describing the first extra-awake skill of one card, parented to the GUI manager
 * and placed beside the card's icon. Setup stores the deck number, edit window and card info,
 * attaches the passed icon, builds one DirectExAwakeDescriptionItem from a Resources prefab and
 * decides whether the unequip button appears. Pressing unequip opens an
 * ExAwakeUnEquipCardSearchDialog fed by GetExAwakeEquippedCards. Its close callback clears the
 * stored reference and the opening flag, and swaps the arrows back. ForceClose, CheckSameInfoClose
 * and the OK handler all end in OnOKButtonPressed, which force-closes that sub-dialog, runs the
 * close callback and destroys this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 強化合成画面：[Extra覚醒カードのスキル効果]
/// ダイアログ共通部分
/// </summary>
public class DirectExAwakeDescriptionDialog : MonoBehaviour
{
    //カードアイコン表示下現状のダイアログ格納場所Yオフセット値の修正：裏画面被り防止用
    private const float  OFFSET_Y             = 240f;    //原初240fだったのを現状に合わせて修正後
    /// <summary>
    /// Local z of the created skill item under m_exAwakeRoot; Setup applies it together with x and
    /// y of 0.
    /// </summary>
    private const float  OFFSET_Z             = -5.0f;

    #region SerializeField

    [SerializeField] private EX2D_Button m_buttonOK;
    [SerializeField] private SysFontText m_title;
    [SerializeField] private GameObject m_exAwakeRoot;
    [SerializeField] private GameObject window;

    [SerializeField] private exSpriteBorder Frame;
    [SerializeField] private Transform coll;

    [SerializeField] private EX2D_Button m_cardIconButton;

    [SerializeField] private GameObject m_unEquipButton;

    [SerializeField] private GameObject m_upArrow;
    [SerializeField] private GameObject m_downArrow;
    #endregion

    #region Private Variable

    /// <summary>
    /// Card shown by the dialog; null until Setup runs, and compared by CheckSameInfoClose.
    /// </summary>
    private SetupInfo m_info;
    /// <summary>
    /// The single skill item instance; Setup destroys the previous one before creating another, so
    /// repeated Setup calls never stack items.
    /// </summary>
    private GameObject m_exAwakeItem;
    /// <summary>
    /// Icon owned by the dialog once passed to Setup; a later Setup destroys it before taking the
    /// new one.
    /// </summary>
    private GameObject m_icon;
    private readonly string DIRECT_EXAWAKE_DESCRIPTION_ITEM_PREFAB_NAME = "Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/DirectExAwakeDescriptionItem";
    /// <summary>
    /// Deck number from Setup, used to query the current deck's cards in GetExAwakeEquippedCards.
    /// </summary>
    private int m_nowDeckNum;
    private readonly string UNEQUIP_CARD_SEARCH_DIALOG_PREFAB_NAME = "Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/ExAwakeUnEquipCardSearchDialog";
    /// <summary>
    /// Live unequip sub-dialog, or null when none is open; the OK, icon, unequip and hide handlers
    /// read it to close it or block actions.
    /// </summary>
    private ExAwakeUnEquipCardSearchDialog m_unEquipCardSearchDialog;
    /// <summary>
    /// Set when OpenUnEquipCardSearchDialog starts and cleared only by the sub-dialog's close
    /// callback, so repeated presses cannot open a second one in between.
    /// </summary>
    private bool m_openUnEquipCardSearchDialog;
    /// <summary>
    /// Edit window from Setup; it supplies the cards being changed in the current edit and is
    /// passed on to the sub-dialog.
    /// </summary>
    private EditDeckWindow m_editDeckWindow;
    #endregion

    #region delegate
    private Action m_onCloseComplete;
    private Action m_onCardIconPress;
    private Action m_onUnEquipCard;
    #endregion

    /// <summary>
    /// 閉じ終わった後空実行
    /// </summary>
    /// <param name="_act"></param>
    public void SetOnCloseCompleteAction(Action _act)
    {
        this.m_onCloseComplete = _act;
    }

    /// <summary>
    /// カードアイコン空押下時のアクションを設定
    /// </summary>
    /// <param name="_act"></param>
    public void SetOnCardIconPressAction(Action _act)
    {
        this.m_onCardIconPress = _act;
    }

    /// <summary>
    /// 装備解除時のアクション
    /// </summary>
    /// <param name="_act"></param>
    public void SetOnUnEquipCardPressAction(Action _act)
    {
        this.m_onUnEquipCard = _act;
    }

    /// <summary>
    /// 装備解除処理の実行
    /// </summary>
    public void ExeUnEquipCardPressAction()
    {
        if (m_onUnEquipCard != null)
        {
            m_onUnEquipCard();
        }
    }

    /// <summary>
    /// Runs on instantiation before Setup, so the dialog is already under the GUI manager at x 0, y
    /// OFFSET_Y, z -200 before any content is built; SetUnderPos can move it later.
    /// </summary>
    private void Awake()
    {
        //親はGUI
        this.gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;

        //初期位置は横の原初値、縦はカードアイコン下あたりのOFFSET（裏画面出っ放し防止）
        this.gameObject.transform.localPosition = new Vector3(0f, OFFSET_Y, -200f);
    }

    /// <summary>
    /// カードデータを使ってAwake中から装備SupportEXAWAKE情報の設定
    /// </summary>
    /// <param name="info"></param>
    /// <param name="icon"></param>
    /// <param name="materiaCardHoldCount"></param>
    /// <param name="materiaCardSelectCount"></param>
    /// <param name="nowDeckNum"></param>
    public bool Setup(SetupInfo info, GameObject icon, int materiaCardHoldCount, int materiaCardSelectCount, int nowDeckNum
        , EditDeckWindow editDeckWindow)
    {
        // These are stored before the null checks below, so even a Setup that returns false keeps
        // the deck number, edit window and icon.
        this.m_editDeckWindow = editDeckWindow;
        this.m_nowDeckNum = nowDeckNum;
        //ダイアログ脇に表示のカードアイコンはここで設定
        if (this.m_icon != null)
        {
            // The previous icon is destroyed, so the dialog only ever holds the latest one.
            GameObject.Destroy(this.m_icon);
        }
        this.m_icon = icon;
        if (this.m_icon != null)
        {
            // The icon is reparented under the card icon button and centred on it; its scale is
            // set later by the layout methods.
            this.m_icon.transform.parent = this.m_cardIconButton.transform;
            this.m_icon.transform.localPosition = Vector3.zero;
        }
        this.m_info = info;
        //スキル持ってないカードの可能性もあるので、一応Info設定後の空チェック
        if (this.m_info == null)
        {
            // False tells the caller nothing was built; title, item and unequip button stay as
            // they were.
            return false;
        }
        this.m_title.Text = GameString.GetString("STATUS_NAME_EX_AWAKE_SKILL");
        //他カード装備時はタイトル文言が違うので、装備情報判定して設定
        if (this.m_info.m_userDeckData.HasExAwakeSupporter())
        {
            // Cards with an extra-awake supporter get the supporter title, replacing the default
            // skill title set just above.
            this.m_title.Text = GameString.GetString("EX_AWAKE_SUPPORTER");
        }
        var awakes = this.m_info.awakeSkills;
        if (awakes == null || awakes.Length <= 0)
        {
            // A card with no awake skills also returns false, after the title has already been
            // changed.
            return false;
        }

        // delete
        if (this.m_exAwakeItem != null)
        {
            GameObject.Destroy(this.m_exAwakeItem);
            this.m_exAwakeItem = null;
        }

        // create
        m_exAwakeItem = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load(DIRECT_EXAWAKE_DESCRIPTION_ITEM_PREFAB_NAME)));
        m_exAwakeItem.transform.parent = this.m_exAwakeRoot.transform;
        m_exAwakeItem.transform.localPosition = new Vector3(0, 0, OFFSET_Z);
        m_exAwakeItem.transform.localScale = Vector3.one;
        // The layout is applied to this item next through SwitchTextSize, before any text is
        // filled in; it moves the icon button and root and resizes the item's text.
        DirectExAwakeDescriptionItem item = m_exAwakeItem.GetComponent<DirectExAwakeDescriptionItem>();
        // setup
        SwitchTextSize(this.m_info, this.m_icon, item);

        // Only the first awake skill is shown. SetItem clears the card name text, so the name must
        // be set after it, as the next line does.
        item.SetItem(awakes[0], true);
        //Extra覚醒カード名設定
        item.SetExAwakeCardNameText(info.m_userDeckData.name);
        //ex覚醒カード装備時はコスト表示付きに
        item.SetCostUnitText();
        // The sign comes from cost >= 0: cost 2 shows "+2", cost 0 shows "+0", cost -3 shows "-3".
        item.SetCostText(awakes[0].cost, awakes[0].cost >= 0);

        //上矢印を設定
        SwitchArrow(false);

        //装備解除するのに必要な条件をチェックして解除ボタン必要か判定
        bool isDislayButton = IsDisplayAnEquipButton(materiaCardHoldCount, materiaCardSelectCount);
        // The arrows were just set with SwitchArrow(false), showing the down arrow and hiding the
        // up arrow; the unequip button appears only when IsDisplayAnEquipButton finds all its
        // conditions met.
        m_unEquipButton.SetActive(isDislayButton);

        return true;
    }

    /// <summary>
    /// 装備対象カードによって、テキスト表示を調整
    /// </summary>
    /// <param name="info"></param>
    /// <param name="icon"></param>
    /// <param name="item"></param>
    private void SwitchTextSize(SetupInfo info, GameObject icon, DirectExAwakeDescriptionItem item)
    {
        // 上部通知がない時
        if (!info.m_userDeckData.HasExAwakeSupporter())
        {
            // テキスト通常サイズ
            this.ResetExAwakeTextSize(info, icon, item);
            return;
        }
        // 上部通知がある時
        this.SetExAwakeSupporterTextSize(info, icon, item);
    }

    /// <summary>
    /// 他カードからのダイアログ表示時はアイコンが違う関係で、そのままだと文字飛び出てしまうので、テキスト縮小する
    /// </summary>
    /// <param name="info"></param>
    /// <param name="icon"></param>
    /// <param name="item"></param>
    private void SetExAwakeSupporterTextSize(SetupInfo info, GameObject icon, DirectExAwakeDescriptionItem item)
    {
        // Supporter layout: the icon button is shrunk to 0.8 at y 45, the root moves to y 53, and
        // the item hides cost and uses smaller text. Each value overwrites one set by
        // ResetExAwakeTextSize, so switching between layouts stays consistent.
        this.m_cardIconButton.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
        var localPos = this.m_cardIconButton.transform.localPosition;
        localPos.y = 45;
        this.m_cardIconButton.transform.localPosition = localPos;

        if (icon != null)
        {
            icon.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
        }
        localPos = this.m_exAwakeRoot.transform.localPosition;
        localPos.y = 53f;
        this.m_exAwakeRoot.transform.localPosition = localPos;

        item.SetExAwakeSupporterTextSize();
    }

    /// <summary>
    /// テキストサイズをカードアイコンなしバージョンに戻す
    /// </summary>
    /// <param name="info"></param>
    /// <param name="icon"></param>
    /// <param name="item"></param>
    private void ResetExAwakeTextSize(SetupInfo info, GameObject icon, DirectExAwakeDescriptionItem item)
    {
        // Default layout: a full-size icon button at y 25 and the root at y 50. Both layouts give
        // the icon 1.2 scale and change only the y of each position.
        this.m_cardIconButton.transform.localScale = new Vector3(1f, 1f, 1.0f);
        var localPos = this.m_cardIconButton.transform.localPosition;
        localPos.y = 25f;
        this.m_cardIconButton.transform.localPosition = localPos;

        if (icon != null)
        {
            icon.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
        }
        localPos = this.m_exAwakeRoot.transform.localPosition;
        localPos.y = 50f;
        m_exAwakeRoot.transform.localPosition = localPos;

        item.ResetExAwakeTextSize();

    }
    /// <summary>
    /// 確定ボタン空押し
    /// </summary>
    private void OnOKButtonPressed()
    {
        // The unequip sub-dialog is closed first so it is not left open once this dialog is
        // destroyed.
        if (this.m_unEquipCardSearchDialog != null)
        {
            this.m_unEquipCardSearchDialog.ForceClose();
        }
        this.Close();
    }

    /// <summary>
    /// 確実に開くために開くだけ
    /// </summary>
    public void Open()
    {
        this.window.SetActive(true);
    }

    /// <summary>
    /// 閉じる為の入り口ちゃんと閉じるメソッド呼ぶ
    /// </summary>
    private void Close()
    {
        OnCloseComplete();
    }

    /// <summary>
    /// ダイアログ削除&&外部処理集的メソッド
    /// </summary>
    private void OnCloseComplete()
    {
        // The callback runs while this object still exists; Unity's Destroy removes it at the end
        // of the current frame.
        if (m_onCloseComplete != null)
        {
            m_onCloseComplete();
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// 指定Infoが今開いてるダイアログの対象カードと同じなら生開ダイアログ閉じる
    /// </summary>
    /// <param name="info"></param>
    /// <returns>対象ダイアログ閉じたかどうか</returns>
    public bool CheckSameInfoClose(SetupInfo info)
    {
        // カード情報比較での処理へ
        if (this.m_info.m_userDeckData.cardId != info.m_userDeckData.cardId
            || this.m_info.m_userDeckData.id != info.m_userDeckData.id) //userCardIDの比較で下ムード修正（同じカード名でex覚醒ダイアログ開いてるような状況で、違う方【カード名同じでid違う】を開くと下ムードのまま操作出来なくなる）１１４カード覚醒時に見つかった瑕疵修正
        {
            // Cards match only when both cardId and id are equal; two copies of one card with
            // different id values count as different, so the open dialog stays and false is
            // returned.
            return false;
        }
        this.OnOKButtonPressed();
        return true;
    }

    /// <summary>
    /// 強制的に閉じる、ダイアログ消去時に外部から呼ばれる
    /// </summary>
    public void ForceClose()
    {
        // Same path as the OK button: the sub-dialog is closed, the close callback runs and the
        // object is destroyed.
        OnOKButtonPressed();
    }

    /// <summary>
    /// 位置を吸着なく真下に移動する
    /// 最適な場所で呼べば良いのだが、呼びタイミングが取れないので、
    /// レスポンシブらずに作る。
    /// </summary>
    public void SetUnderPos()
    {
        // Only y changes to 3, while x and z are kept; the collider moves to a fixed local y of
        // -245 relative to the dialog.
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, 3f, this.transform.localPosition.z );
        this.coll.localPosition = new Vector3( 0f, -245f, 0f );
    }

    /// <summary>
    /// カードアイコン空押ししたと思ったら、各ボタンの空押し判定を行う
    /// 覚醒素材選択部分と同じ繰り回し
    /// </summary>
    private void OnCardIconPress()
    {
        //ex達醒カード解除ダイアログ生で実行中は無効化
        if (m_unEquipCardSearchDialog != null && m_unEquipCardSearchDialog.IsDetaching)
        {
            return;
        }

        //カードアイコンあり押下時は外部高値設定アクションを実行する
        if (this.m_icon != null && m_onCardIconPress != null)
        {
            // The callback runs only when an icon was attached in Setup and an action was
            // registered; otherwise the press is ignored.
            m_onCardIconPress();
        }
    }

    /// <summary>
    /// 装備解除ボタン押下時の検索画面処理呼び出し
    /// </summary>
    private void OnUnEquipPress()
    {
        //リクエスト中はタップできないようにしておく
        EditCardManager cardManager = EL_Singleton<EditCardManager>.GetInstance();
        // Presses are dropped while EditCardManager reports a small image request in progress.
        if(cardManager.GetIsRequestSmallImage())
        {
            return;
        }
        //装備解除画面開いた状態で押されたら、閉じるだけ
        if (m_unEquipCardSearchDialog != null)
        {
            // A second press while the sub-dialog exists closes it instead of opening a new one,
            // so the button acts as a toggle.
            m_unEquipCardSearchDialog.ForceClose();
            return;
        }
        //SetupInfoの状態で、装備解除用のカードを取得
        OpenUnEquipCardSearchDialog(m_info);
    }

    /// <summary>
    /// ダイアログ非表示
    /// </summary>
    public void OnHideWindow()
    {
        //強制状態で残ってしまうと、瑕疵に繋がるので、ダイアログ開けないように強制的に消しておく
        if (this.m_unEquipCardSearchDialog != null)
        {
            // Both objects are only deactivated, not destroyed, so the stored references and the
            // opening flag keep their values.
            this.m_unEquipCardSearchDialog.gameObject.SetActive(false);
        }
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 装備解除用のカード検索画面を開く
    /// </summary>
    /// <param name="setupInfo"></param>
    private void OpenUnEquipCardSearchDialog(SetupInfo setupInfo)
    {
        //開こうとしてる場合は早期リターン
        if (m_openUnEquipCardSearchDialog)
        {
            // The flag stays true from the next lines until the sub-dialog's close callback.
            return;
        }
        // Up to 5 candidate cards are collected; the result is null when the card is not an
        // extra-awake card.
        EditCardInfo[] exAwakeCardInfos = GetExAwakeEquippedCards(setupInfo, 5);
        m_openUnEquipCardSearchDialog = true;
        // An existing instance is reused; otherwise one is created from the prefab.
        this.m_unEquipCardSearchDialog = this.m_unEquipCardSearchDialog ?? ((GameObject)(UnityEngine.Object.Instantiate(Resources.Load(UNEQUIP_CARD_SEARCH_DIALOG_PREFAB_NAME)))).GetComponent<ExAwakeUnEquipCardSearchDialog>();
        // The sub-dialog is placed under this dialog's parent, the GUI manager set in Awake, at z
        // -200, and receives this dialog so it can call back.
        this.m_unEquipCardSearchDialog.Initalize(this.transform.parent, new Vector3(0, 0 , -200.0f), exAwakeCardInfos, setupInfo, this, this.m_editDeckWindow);
        //下矢印を設定
        SwitchArrow(true);
        // On close the reference and flag are cleared and the arrows return to the down-arrow
        // state, letting the next press open the sub-dialog again.
        m_unEquipCardSearchDialog.Open(() => {
            m_unEquipCardSearchDialog = null;
            m_openUnEquipCardSearchDialog = false;
            SwitchArrow(false);
        });
    }

    /// <summary>
    /// 上下矢印表示を切替
    /// </summary>
    /// <param name="isUp"></param>
    private void SwitchArrow(bool isUp)
    {
        // The two arrows are always opposite: true shows up and hides down, false does the
        // reverse.
        m_upArrow.SetActive(isUp);
        m_downArrow.SetActive(!isUp);
    }

    /// <summary>
    /// 装備中のカードを,装備数以内で取得する
    /// </summary>
    /// <param name="setupInfo"></param>
    /// <param name="maxCount"> 0以下の場合は全件取得で返却 </param>
    /// <returns></returns>
    private EditCardInfo[] GetExAwakeEquippedCards(SetupInfo setupInfo, int maxCount = 0)
    {
        // 取得できなければ装備なし
        if (setupInfo == null || !setupInfo.m_userDeckData.isExAwakeCard())
        {
            // Returns null rather than an empty array; IsDisplayAnEquipButton treats both as no
            // candidates.
            return null;
        }

        // 【装備可能なすべて】と【現在デッキに装備されている】カードのIDをそれぞれ取得
        EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
        // Three queries on the same card id follow: all equipped cards with no list filter, those
        // in any deck, and those in deck m_nowDeckNum.
        EditCardInfo[] allEquipCards = manager.GetExAwakeEquippedCards(setupInfo.m_userDeckData.cardId, null);
        //デッキ「外」に置いてしまうと、保持数が空情勢ではカードBOXに置いてしまうが
        //デッキ取得でGetCardInfosで取得時にもボックスをいれているが消して、内側デッキの
        //「GetAllDeckCardInfosAsHashSet」を使用することで、内外に関わらず内部で取得出来るようにした
        // デッキから
        EditCardInfo[] dackEquipCards = manager.GetExAwakeEquippedCards(setupInfo.m_userDeckData.cardId, manager.GetAllDeckCardInfosAsHashSet().ToList());

        //m_nowDeckNum使って各デッキのカードが取れる！ｍ（＿＿）ｍ
        EditCardInfo[] nowDeckEquippedCards = manager.GetExAwakeEquippedCards(setupInfo.m_userDeckData.cardId, manager.GetDeckCardInfosCheckNowCardBoxType(m_nowDeckNum).ToList());
        //差し替えの為の一時的な削除を差し替えが終わるまでやっておく（差し替え終わったら出ても良し。見てもわからんけど…）
        EditCardInfo[] unEquippedCardsInEditting = m_editDeckWindow.GetEditedExceedAwakeSkillEquipCardInfo(nowDeckEquippedCards, setupInfo.m_userDeckData.cardId );

        //装備アクションする予定のカードイメージを先に削除しておく
        allEquipCards = allEquipCards.Except(unEquippedCardsInEditting).ToArray();
        // The edit window reports cards already being changed in the current edit; these are
        // removed from both lists so they are not offered again.
        dackEquipCards = dackEquipCards.Except(unEquippedCardsInEditting).ToArray();

        // 最大字数までしか返さない場合の全取得
        if (maxCount <= 0)
        {
            // A maxCount of 0 or less returns every remaining candidate, without the deck ordering
            // below.
            return allEquipCards;
        }

        // 【装備可能なすべて】と【現在デッキに装備されている】カードを選択してくる（maxCount以下で取得）

        // 基本はコレ
        List<EditCardInfo> returnEquipCards = allEquipCards.Except(dackEquipCards).ToList();

        // 多い時は切ってオｋ
        int overNum;
        // Cards outside any deck come first, and Except also drops duplicates. With maxCount 5,
        // seven such cards are cut to the first 5 and returned, while three leave room for 2 deck
        // cards.
        if (returnEquipCards.Count > maxCount)
        {
            overNum = returnEquipCards.Count - maxCount;
            returnEquipCards.RemoveRange(maxCount, overNum);
        }
        // 基本コレで足りるならこれだけにしておく
        int equippedCount = returnEquipCards.Count;
        if (equippedCount >= maxCount)
        {
            return returnEquipCards.ToArray();
        }

        // デッキをいれて溢れを調整
        List<EditCardInfo> concatEquipCards = dackEquipCards.ToList();
        // 差
        int remainCount  = maxCount - equippedCount;
        // 多ければ、
        if (concatEquipCards.Count > remainCount)
        {
            // 差して
            int listOvernum = concatEquipCards.Count - remainCount;
            // 切る
            concatEquipCards.RemoveRange(remainCount, listOvernum);
        }
        // Deck cards fill only the remaining slots, so the result never exceeds maxCount; with 3
        // outside cards, 4 deck cards and maxCount 5, the first 2 deck cards are appended.
        returnEquipCards.AddRange(concatEquipCards);

        return returnEquipCards.ToArray();
    }

    /// <summary>
    /// 装備解除ボタンを表示するか判定する
    /// </summary>
    /// <param name="materiaCardHoldCount"></param>
    /// <param name="materiaCardSelectCount"></param>
    /// <returns></returns>
    private bool IsDisplayAnEquipButton(int materiaCardHoldCount, int materiaCardSelectCount)
    {
        //まず所持数チェック
        int bufCount = materiaCardHoldCount - materiaCardSelectCount;
        // The button is considered only when the hold count is 0 or less and hold minus select is
        // 0 or less. Hold 0 and select 0 passes; hold 2 and select 2 returns false because hold is
        // positive.
        if (materiaCardHoldCount > 0 || bufCount > 0)
        {
            return false;
        }
        //ex覚醒カード以外はパス
        if (!m_info.m_userDeckData.isExAwakeCard())
        {
            return false;
        }
        //上部通知が表示されてれば、ボタン表示させない
        if (m_info.m_userDeckData.HasExAwakeSupporter())
        {
            return false;
        }
        //装備解除のチェック
        EditCardInfo[] unEquippedCardInfos = GetExAwakeEquippedCards(m_info, 1);
        // One candidate is enough, so only 1 is requested; null or empty hides the button.
        if (unEquippedCardInfos == null || unEquippedCardInfos.Length <= 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 区画指定など杉時の閉じるによって止まってしまうのを防ぐ
    /// </summary>
    public void DisableCloseButton()
    {
        // The OK, unequip and card icon buttons are disabled; the unequip object may lack an
        // EX2D_Button, in which case that step is skipped.
        this.m_buttonOK.ButtonEnable = false;
        var exceedToggle = this.m_unEquipButton.GetComponent<EX2D_Button>();
        if (exceedToggle != null)
        {
            exceedToggle.ButtonEnable = false;
        }
        // The collider moves to y -200, and its BoxCollider and exSprite are stretched to 1500
        // high, with Commit applying the sprite change. Each part is skipped when its component is
        // missing.
        this.coll.localPosition = new Vector3(this.coll.localPosition.x, -200f, this.coll.localPosition.z);
        var boxColl = this.coll.GetComponent<BoxCollider>();
        if (boxColl != null)
        {
            var bufModify = boxColl.size;
            bufModify.y = 1500f;
            boxColl.size = bufModify;
        }
        var bufSprite = this.coll.GetComponent<exSprite>();
        if (bufSprite != null)
        {
            bufSprite.height = 1500f;
            bufSprite.Commit();
        }
        this.m_cardIconButton.ButtonEnable = false;
    }
}
