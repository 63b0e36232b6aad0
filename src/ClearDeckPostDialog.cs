/*
 * Shows a dialog that posts the player's current deck to the server with a comment of up to 50
 * characters. Initialize must run first: it clears the comment, fills the header, clear-turn and
 * total-cost labels from GameManager, puts a cloned tag icon under each tag slot, and requests
 * small card images before laying out the deck. The comment is edited through a Keyboard prefab
 * created on demand, which hands its text back through OnEditComp. The Yes button sends the post,
 * and the result dialog either retries the post or closes the window. Close reports a RESULT_TYPE
 * to the caller, then shrinks and destroys the window, and OnDestroy frees the cards' small
 * textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// クリアデッキ投稿ダイアログ.
/// </summary>
public class ClearDeckPostDialog : MonoBehaviour {

    /// <summary>
    /// 結果タイプ.
    /// </summary>
    public enum RESULT_TYPE {
        /// <summary>
        /// CANCEL comes from the No button, FAILD when a failed post is not retried, and SUCCESS
        /// after the success notice is closed.
        /// </summary>
        CANCEL = 0,
        FAILD,
        SUCCESS
    }

    [SerializeField] private GameObject m_window;
    [SerializeField] private exSpriteBorder m_frame;
    [SerializeField] private GameObject m_tittleBG;
    [SerializeField] private SysFontText m_headerText;
    [SerializeField] private DeckHolder m_deckHolder;
    [SerializeField] private GameObject m_textFieldObject;
    [SerializeField] private SysFontText m_showText;
    [SerializeField] private SysFontText m_limitText;
    [SerializeField] private SysFontText m_clearTurnText;
    [SerializeField] private GameObject m_costBG;
    [SerializeField] private SysFontText m_costText;
    [SerializeField] private GameObject[] m_tags;
    [SerializeField] private EX2D_Button m_buttonNo;
    [SerializeField] private EX2D_Button m_buttonYes;
    [SerializeField] private EX2D_Button m_closeButtonInEdit;

    /// <summary>
    /// Position handed to the tag icon detail dialog in OnPressTagIcon.
    /// </summary>
    private readonly Vector3 DEFAULT_POSITION_DETAIL_DIALOG = new Vector3(0f, 0f, -500f);

    /// <summary>
    /// The comment sent to the server. It is also the keyboard's starting text and decides whether
    /// No asks for confirmation.
    /// </summary>
    private string m_userInputText = string.Empty;
    /// <summary>
    /// Set while a keyboard is open so a second press cannot open another one. OnEditComp clears
    /// it.
    /// </summary>
    private bool m_isTextEditing = false;
    /// <summary>
    /// Stays 0 when the comment is empty, so the remaining count shows the full 50.
    /// </summary>
    private int m_userInputTextLength = 0;
    /// <summary>
    /// Kept so the tag detail dialog can rebuild the same tag list later.
    /// </summary>
    private int m_tagInfo = 0;

    /// <summary>
    /// Copy of the deck cards, kept so OnDestroy can free each card's smallTexture.
    /// </summary>
    private List<UserDeckData> m_userDeckDataList;
    
    private Action<RESULT_TYPE> m_onCloseComp;

    public void Initialize(int tagInfo, Action<RESULT_TYPE> onCloseComp)
    {
        m_userInputText = string.Empty;

        m_isTextEditing = false;

        m_onCloseComp = onCloseComp;

        m_tagInfo = tagInfo;
        
        // With the default empty text, this shows the gray placeholder and a remaining count of
        // 50.
        this.UpdateTextField();

        // ヘッダ
        m_headerText.Text = GameString.GetString("CLEAR_DECK_POST");

        var gameManager = EL_Singleton<GameManager>.GetInstance();
        var userDeckDataList = gameManager.GetUserDeckDataList();

        // コスト計算
        int cost = 0;
        List<UserDeckData> cardList = new List<UserDeckData>();
        // Copies each card and sums their costs. For example, cards costing 2, 3 and 5 give a
        // label ending in ":10".
        for (int i = 0; i < userDeckDataList.Count; i++)
        {
            var deckData = (UserDeckData)userDeckDataList[i];
            cardList.Add(deckData);
            cost += deckData.cost;
        }
        this.m_userDeckDataList = cardList;

        var sb = new StringBuilder(GameString.GetString("SYS_CLEAR_TURN"));
        sb.Append(":");
        sb.Append(gameManager.cacheClearTurn);
        m_clearTurnText.Text = sb.ToString();

        // A total of 0 hides the cost background and leaves m_costText unchanged.
        if (cost > 0)
        {
            sb = new StringBuilder(GameString.GetString("CARD_COST"));
            sb.Append(":");
            sb.Append(cost);
            m_costText.Text = sb.ToString();
        }
        else
        {
            if(m_costBG != null) m_costBG.SetActive(false);
        }

        // タグ割り当て.
        var tagItemPrefab = Resources.Load("Prefabs/ClearDeck/ClearDeckTagIcon");
        // Only as many tags as there are slots are shown. With 4 tags and 3 slots, the fourth tag
        // is dropped. A null slot still uses up its index, so that slot's tag is skipped.
        if (m_tags != null && m_tags.Length > 0)
        {
            var list = ClearDeckData.GetTagInfoList(tagInfo);
            var tagsLength = list.Count;
            for (int i = 0; i < tagsLength; i++) 
            {
                if (m_tags.Length <= i)
                {
                    break;
                }

                GameObject baseObj = m_tags[i];

                if (baseObj == null)
                {
                    continue;
                }

                // The icon is cloned under the slot, and the slot is activated only once its icon
                // is set up.
                GameObject copyObj = Instantiate(tagItemPrefab) as GameObject;
                Transform copyTransform = copyObj.transform;
                copyTransform.parent = baseObj.transform;
                copyTransform.InitTransform();

                var tagIconComp = copyObj.GetComponent<ClearDeckTagIcon>();
                tagIconComp.SetupIcon(list[i]);

                baseObj.SetActive(true);
            }
        }

        // The cards are passed as an ArrayList for the image request. The callback ignores its
        // result code, lays out the cards, and then moves every child, including the new cards,
        // onto the "Dialog" layer.
        var smallCards = new ArrayList();
        smallCards.AddRange(userDeckDataList);
        NetworkRequestManager.GetInstance().requestUserDeckImageSmall(smallCards, (int _result_s) =>
        {
            m_deckHolder.SetupCardsOnlyIcon(cardList);

            Utils.SetLayerChildren(gameObject, "Dialog");
        });
    }

    /// <summary>
    /// Buttons the no pressed.
    /// </summary>
    /// <param name="button">Button.</param>
    private void OnPressedButtonNo(EX2D_Button button)
    {
        // 入力部分があるかを調べる.
       if(string.IsNullOrEmpty(m_userInputText))
       {
           // 入力がない時はそのままダイアログを閉じる.
           this.Close (RESULT_TYPE.CANCEL);
       }
       else
       {
           // 入力がある時は確認のダイアログを出す.
           GameObject dialog = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
           // If the player picks anything other than YES, the post dialog stays open with its text
           // kept.
           DialogManager dialogMan = EL_Singleton<DialogManager>.GetInstance();

           dialogMan.SetDialogInfo((int)DialogManager.DIALOG_TYPE.DECISION, null, 
                                   GameString.GetString("CLEAR_DECK_POST_CLOSE_CONFIRM"));

           dialogMan.SetAutoDestroy(true);
           dialogMan.SetOnCloseCompleteDelegate ((int result) => {
               if(result == (int)DialogManager.CHOISE_BOTTON.YES)
               {
                   this.Close (RESULT_TYPE.CANCEL);
               }
           });
       }  
       
    }

    private void OnPressedButtonYes(EX2D_Button button)
    {
        RequestPostData();

    }

    private void OnPressEdit(EX2D_Button button)
    {
        this.OnPressedTextField(null);
    }


    /// <summary>
    /// Presseds the text field.
    /// </summary>
    /// <param name="btn">Button.</param>
    private void OnPressedTextField(EX2D_Button btn)
    {
        // Ignores presses while a keyboard is already open.
        if (m_isTextEditing)
        {
            return;
        }

        m_isTextEditing = true;

        GameObject obj_keyboard = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
        obj_keyboard.transform.parent = gameObject.transform;
        obj_keyboard.transform.localPosition = Vector3.zero;

        Keyboard.OpenInfo open_info = new Keyboard.OpenInfo();
        open_info.default_text = m_userInputText;
        // Matches COMMENT_LENGTH_MAX in UpdateTextField, so the remaining count never goes below
        // zero for text from this keyboard.
        open_info.text_length_max = 50;
        open_info.multiline = true;
        obj_keyboard.GetComponent<Keyboard>().Open(open_info,
                                                   (Keyboard.RESULT result, string text) => {
            // The keyboard is destroyed whatever its RESULT, and the returned text is always
            // applied.
            Destroy(obj_keyboard);
            OnEditComp(text);
        }, null);
    }

    /// <summary>
    /// テキストフィールドを更新する.
    /// </summary>
    private void UpdateTextField(String text = "")
    {
        this.m_userInputText = text;

        // テキストの表示を反映
        if (string.IsNullOrEmpty(m_userInputText))
        {
            m_showText.Text = GameString.GetString("CLEAR_DECK_POST_DEFAULT_TEXT");
            m_showText.FontColor = Color.gray;

            m_userInputTextLength = 0;
        }
        else
        {
            m_showText.Text = m_userInputText;
            m_showText.FontColor = Color.white;
            m_userInputTextLength = m_userInputText.Length;
        }

        // 残り入力可能文字数.
        {
            const int COMMENT_LENGTH_MAX = 50;
            // For example, a 12-character comment leaves 38, which goes into the localized format
            // string.
            int remainLength = COMMENT_LENGTH_MAX - m_userInputTextLength;

            m_limitText.Text = string.Format(
                GameString.GetString("CLEAR_DECK_POST_COMMENT_LENGTH"), remainLength);
        }
    }

    /// <summary>
    /// 投稿データをリクエストする.
    /// </summary>
    private void RequestPostData()
    {
        var gameManager = EL_Singleton<GameManager>.GetInstance();
        var request = new NetworkRequestManager.ClearDeckPostData();
        // The comment may be empty. The deck number comes from GameManager's main deck and the
        // quest ID from the static QuestStepAction.stepId.
        request.comment = m_userInputText;
        request.deckNo = gameManager.GetMainDeckNo();
        request.questId = QuestStepAction.stepId;

        // The reply arrives in OnCompletePostData, and the dialog stays open while it waits.
        NetworkRequestManager.GetInstance().requestClearDeckPostData(request, OnCompletePostData);
    }

    /// <summary>
    /// 投稿データの通信完了時に通知を受ける.
    /// </summary>
    private void OnCompletePostData(int res)
    {
        // A notice dialog is created for both outcomes and configured through the DialogManager
        // singleton.
        GameObject dialog = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
        DialogManager dialogMan = EL_Singleton<DialogManager>.GetInstance();

        // 通信エラー時.
        if (res <= 0)
        {
            // A result of zero or less counts as failure. YES sends the request again with the
            // current comment, and any other choice closes with FAILD.
            dialogMan.SetDialogInfo((int)DialogManager.DIALOG_TYPE.DECISION, null, 
                                    GameString.GetString("CLEAR_DECK_POST_FAILD"));

            dialogMan.SetAutoDestroy(true);
            dialogMan.SetOnCloseCompleteDelegate ((int result) => {
                if(result == (int)DialogManager.CHOISE_BOTTON.YES)
                {
                    RequestPostData();
                }
                else
                {
                    // 失敗で閉じる.
                    Close (RESULT_TYPE.FAILD);
                }
            });
        }
        else
        {
            // 成功した時は成功の通知をして閉じる.
            dialogMan.SetDialogInfo((int)DialogManager.DIALOG_TYPE.OK, null, 
                                    GameString.GetString("CLEAR_DECK_POST_SUCCESS"));

            dialogMan.SetAutoDestroy(true);
            // Whichever button closes the success notice, the window closes with SUCCESS.
            dialogMan.SetOnCloseCompleteDelegate ((int result) => {
                // 成功で閉じる.
                Close (RESULT_TYPE.SUCCESS);
            });
        }
    }

    /// <summary>
    /// エディットの完了時に呼ばれる.
    /// </summary>
    private void OnEditComp(string text)
    {
        // Updates the display and the remaining count before editing is unlocked.
        this.UpdateTextField(text);

        m_isTextEditing = false;
    }

    ///  ダイアログを閉じる.
    private void Close(RESULT_TYPE resultType)
    {
        // The callback runs before the animation, so the caller learns the result while the window
        // is still shrinking.
        if (m_onCloseComp != null)
        {
            m_onCloseComp (resultType);
        }

        // Flattens the window's y scale to 0 over 0.2 seconds. iTween then calls OnCloseComp by
        // its name on this gameObject, so renaming that method stops the window from being
        // destroyed.
        iTween.ScaleTo(gameObject,
                       iTween.Hash("y", 0f,
                                   "time", 0.2f,
                                   "islocal", true,
                                   "easeType", iTween.EaseType.easeInOutQuad,
                                   "oncomplete", "OnCloseComp",
                                   "oncompletetarget", gameObject));
    }
    
    /// <summary>
    /// OnCloseComp
    /// </summary>
    private void OnCloseComp()
    {
        // Destroying the object triggers OnDestroy, which frees the card textures.
        Destroy(gameObject);
    }



    /// <summary>
    /// OnDestroy
    /// </summary>
    private void OnDestroy()
    {
        // The list is null if Initialize never ran.
        if (m_userDeckDataList != null)
        {
            foreach (UserDeckData _userDeckData in m_userDeckDataList)
            {
                if (_userDeckData == null)
                {
                    continue;
                }

                // Frees each card's small texture and skips null entries.
                Utils.DestroyTexture(_userDeckData.smallTexture);
            }
        }
    }
    
    /// <summary>
    /// Opens a separate detail dialog listing the same tags decoded from m_tagInfo. It is parented
    /// to the GUI controller at the fixed position.
    /// </summary>
    private void OnPressTagIcon(EX2D_Button button)
    {
        // Prefab生成
        GameObject obj = Instantiate(Resources.Load("Prefabs/ClearDeck/ClearDeckTagIconDialog")) as GameObject;
        ClearDeckTagIconDialog iconDialog = obj.GetComponent<ClearDeckTagIconDialog>();
        
        iconDialog.Initalize(EL_Singleton<EX2D_GUIController>.I.transform, DEFAULT_POSITION_DETAIL_DIALOG);
        iconDialog.Open(ClearDeckData.GetTagInfoList(m_tagInfo), null);
    }
}
