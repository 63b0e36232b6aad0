/*
 * Renders one clear-deck entry: user name and level, clear turn count, deck cost, the deck's
 * cards, an optional comment and tag icons. Depending on the view it also shows a favorite toggle
 * or a selection marker. The owning dialog calls one of the two Setup overloads and then sets a
 * favorite delegate or a plain press delegate, and OnPressButton prefers the favorite delegate
 * when both are set. Favorite presses ask the dialog for a FAVORITE_RESULT_TYPE and pick the
 * button sprite from the answer, so the dialog's pending lists decide the icon. Entries without a
 * comment shrink their frame and report a smaller scroll size.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// クリアデッキ用アイテム
/// </summary>
public class ClearDeckItem : MonoBehaviour
{
    /// <summary>
    /// 表示コメント制限文字数
    /// </summary>
    public const int SHOW_COMMENT_LIMIT_LENGTH = 50;

    /// <summary>
    /// お気に入り時の表示タイプ
    /// </summary>
    private enum FAVORITE_BUTTON_TYPE
    {
        /// <summary>
        /// CLOSE hides the favorite button, NONE shows the off sprite and FAVORITE the on sprite;
        /// SetupFavoriteButton forces CLOSE when favorites are disabled for the player.
        /// </summary>
        CLOSE = 0,
        NONE,
        FAVORITE,

    }; // FAVORITE_BUTTON_TYPE

    /// <summary>
    /// コメント表示なしの際のフレームの高さ
    /// </summary>
    private const float NOTHING_COMMENT_FRAME_HEIGHT            = (203f - 25.7f);

    /// <summary>
    /// コメント、選択表示なしの際のフレームの高さ
    /// </summary>
    private const float NOTHING_COMMENT_SELECTEDFRAME_HEIGHT    = (203f - 25.7f);

    /// <summary>
    /// デフォルトのコストカラー
    /// </summary>
    private readonly Color DEFAULT_COST_COLOR                   = new Color(128.0f/1024, 0.0f, 0.0f, 1);

    /// <summary>
    /// 詳細パネルを表示する際のポジション
    /// </summary>
    private readonly Vector3 DEFAULT_POSITION_DETAIL_DIALOG     = new Vector3(0, 0, -500);

    /// <summary>
    /// コメント表示なしの際のフレーム画像の位置
    /// </summary>
    private readonly Vector3 NOTHING_COMMENT_FRAME_POSITION     = new Vector3(-12.0f, 30.7f + 5.3f, 0);

    /// <summary>
    /// コメント表示なしの際のデータのサイズ
    /// </summary>
    private readonly Vector2 NOTHING_COMMENT_ITEM_SIZE          = new Vector3(380, 186.8f);
    
    /// <summary>
    /// コメント表示なしの際のお気に入りページのデータサイズ
    /// </summary>
    private readonly Vector2 NOTHING_COMMENT_ITEM_SIZE_BY_FAVORITE = new Vector3(380, 186.8f + 46.5f);
    
    /// <summary>
    /// 【選択中】のスプライトネーム
    /// </summary>
    private readonly string BUTTON_SELECTING_SPRITE_NAME        = "btn_txt_selecting";

    /// <summary>
    /// お気に入りとして記録するかを選択するボタンのデフォルトスプライトネーム
    /// </summary>
    private readonly string BUTTON_DEFAULT_SELECT_SPRITE_NAME   = "btn_txt_select";

    /// <summary>
    /// ボタン押下時に実行する処理
    /// </summary>
    private OnPressDelegate m_onPressDelegate;

    /// <summary>
    /// お気に入りボタン押下時に実行する処理
    /// </summary>
    private OnPressFavoriteDelegate m_onPressFavoriteDelegate;

    /// <summary>
    /// 枠
    /// </summary>
    [SerializeField]
    private exSpriteBorder m_frameBorder;

    /// <summary>
    /// デッキホルダー
    /// </summary>
    [SerializeField]
    private DeckHolder m_deckHolder;

    /// <summary>
    /// ユーザ名
    /// </summary>
    [SerializeField]
    private SysFontText m_userName;

    /// <summary>
    /// ユーザレベル
    /// </summary>
    [SerializeField]
    private SysFontText m_userLevel;

    /// <summary>
    /// コメント背景
    /// </summary>
    [SerializeField]
    private GameObject m_commentBG;

    /// <summary>
    /// コメント
    /// </summary>
    [SerializeField]
    private SysFontText m_comment;

    /// <summary>
    /// ダンジョン名
    /// </summary>
    [SerializeField]
    private SysFontText m_dugeonName;

    /// <summary>
    /// クエスト名
    /// </summary>
    [SerializeField]
    private SysFontText m_questName;

    /// <summary>
    /// クリアターン数
    /// </summary>
    [SerializeField]
    private SysFontText m_clearTurnText;

    /// <summary>
    /// コスト表記
    /// </summary>
    [SerializeField]
    private EffectableSysfontLabel m_costLabel;

    /// <summary>
    /// タグ表示のルートオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject m_tagsRoot;

    /// <summary>
    /// タグ表示オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject[] m_tags;

    /// <summary>
    /// お気に入りボタン
    /// </summary>
    [SerializeField]
    private GameObject m_favoriteButton;

    /// <summary>
    /// 選択ボタンテキストのスプライト
    /// </summary>
    [SerializeField]
    private exSprite m_selectTextSprite;

    /// <summary>
    /// 選択ボタンチェックのスプライト
    /// </summary>
    [SerializeField]
    private exSprite m_selectCheckSprite;
    
    /// <summary>
    /// Index
    /// </summary>
    private long m_index;

    /// <summary>
    /// タグ情報
    /// </summary>
    private int m_tagInfo;

    /// <summary>
    /// お気に入り要素ならtrue
    /// </summary>
    private bool m_isFavoriteItem;

    /// <summary>
    /// ボタンを押して実行する処理のデリゲートクラス
    /// </summary>
    public delegate void OnPressDelegate(long index);
    /// <summary>
    /// Returns the dialog's result for the pressed id, which OnPressButton maps to a button sprite
    /// or a limit dialog.
    /// </summary>
    public delegate ClearDeckDialog.FAVORITE_RESULT_TYPE OnPressFavoriteDelegate(long index);

    /// <summary>
    /// クリアデッキ画面の種類
    /// </summary>
    public enum VIEW_TYPE
    {
        NONE = 0,
        /// <summary>
        /// Only QUEST_LIST sets the favorite button state during Setup; with the other types the
        /// button stays as the prefab has it.
        /// </summary>
        QUEST_LIST,
        DECK_EDIT,        // カード編集内のデッキ変更から開く場合
        DECK_POST         // デッキ投稿画面から開く場合
    }

    /// <summary>
    /// ボタン押下時の動作を設定します
    /// </summary>
    public void SetOnPressDelgate(OnPressDelegate _del)
    {
        m_onPressDelegate   = _del;
    }

    /// <summary>
    /// Once this delegate is set, OnPressButton never calls the plain press delegate.
    /// </summary>
    public void SetOnPressFavoriteDelgate(OnPressFavoriteDelegate _del)
    {
        m_onPressFavoriteDelegate   = _del;
    }

    /// <summary>
    /// データをもとにアイテムを準備します
    /// </summary>
    public void Setup(ClearDeckUserData _data, DeckSelector.OnUserCardPressedDelegate del, VIEW_TYPE type, bool isContainFavorite = false)
    {
        // データ反映
        m_index = _data.id;
        // The raw tag value is kept so that OnPressTagIcon can list the tags again later.
        m_tagInfo                   = _data.tag;
        m_userName.Text             = _data.userName;
        m_userLevel.Text            = GameString.GetString("SYS_LV") + _data.userLevel.ToString();
        
        StringBuilder sb;
        sb = new StringBuilder(GameString.GetString("SYS_CLEAR_TURN"));
        sb.Append(":");
        sb.Append(_data.clearTurn);
        m_clearTurnText.Text        = sb.ToString();

        // The cost label gets an extra effect only when the deck cost exceeds the player's maximum
        // cost; otherwise 0 is passed as the effect.
        bool isOverCost = (_data.deckCost > PlayersStatus.GetInstance().UserCostMax);
        sb = new StringBuilder(GameString.GetString("CARD_COST"));
        sb.Append(":");
        sb.Append(_data.deckCost);
        m_costLabel.SetText(sb.ToString(), DEFAULT_COST_COLOR, isOverCost ? EffectableLabel.Effect.ST_32R : 0, 1.0f);

        // デッキを反映
        m_deckHolder.SetupCards(_data.deckCardDataList, del);

        // Without a comment the comment background is hidden and the frame and scroll size shrink;
        // with a comment the text is shown and the prefab's sizes stay.
        if (string.IsNullOrEmpty(_data.comment))
        {
            m_commentBG.SetActive(false);
            m_frameBorder.height = NOTHING_COMMENT_FRAME_HEIGHT;
            m_frameBorder.transform.localPosition = NOTHING_COMMENT_FRAME_POSITION;

            // アイテムも調整
            UIScrollListItem i_item = this.gameObject.GetComponent<UIScrollListItem>();
            // m_isFavoriteItem is set by the favorite overload before it calls this method, so
            // favorite entries get 46.5 more height (233.3 instead of 186.8).
            if (m_isFavoriteItem)
            {
                i_item.Size             = NOTHING_COMMENT_ITEM_SIZE_BY_FAVORITE;
            }
            else
            {
                i_item.Size             = NOTHING_COMMENT_ITEM_SIZE;
            }
        }
        else
        {
            m_comment.Text      = _data.comment;
        }

        if (type == VIEW_TYPE.QUEST_LIST)
        {
            // お気に入りのボタンを行列api接続時に有る情報を元に切り替え
            if (isContainFavorite)
            {
                SetupFavoriteButton(FAVORITE_BUTTON_TYPE.FAVORITE);
            }
            else
            {
                SetupFavoriteButton(FAVORITE_BUTTON_TYPE.NONE);
            }
        }

        // タグを反映
        var resObj              = Resources.Load("Prefabs/ClearDeck/ClearDeckTagIcon");
        // Each tag from GetTagInfoList gets an icon under the slot with the same index. Tags
        // beyond the slot count are dropped, a null slot skips its tag, and the tag root is shown
        // only if at least one icon was placed.
        bool isShow             = false;
        if (m_tags != null && 0 < m_tags.Length)
        {
            List<ClearDeckData.TAG_TYPE> taglist    = ClearDeckData.GetTagInfoList(_data.tag);
            int tagCount    = taglist.Count;
            for (int i = 0; i < tagCount; i++)
            {
                // 上限以上のIndexを指定できないように切る
                if (m_tags.Length <= i)
                {
                    break;
                }

                GameObject tag  = m_tags[i];
                if (tag == null)
                {
                    continue;
                }
                
                GameObject item     = Instantiate(resObj) as GameObject;
                Transform trans     = item.transform;
                trans.parent    = tag.transform;
                Utils.InitTransform(trans);

                ClearDeckTagIcon clearDeckTagIcon   = item.GetComponent<ClearDeckTagIcon>();
                clearDeckTagIcon.SetupIcon(taglist[i]);
                
                tag.SetActive(true);
                isShow          = true;
            }
        }
        m_tagsRoot.SetActive(isShow);
    }

    /// <summary>
    /// お気に入りページ用の初期化を行います
    /// </summary>
    public void Setup(int _index, FavoriteClearDeckUserData _data, DeckSelector.OnUserCardPressedDelegate del, VIEW_TYPE type, bool isSelected)
    {
        // This must be set before the shared Setup runs, because that method reads it when sizing
        // an entry without a comment.
        m_isFavoriteItem            = true;

        // isContainFavorite is left at its default of false, so a favorite button is shown as off
        // if type is QUEST_LIST.
        Setup(_data, del, type);

        // データ反映
        this.m_index = _data.id;
        FavoriteClearDeckUserData.QuestInfo quest   = _data.questInfo;
        if (quest != null)
        {
            m_dugeonName.Text       = quest.title1;
            m_questName.Text        = quest.title2;
        }

        // Both sprites are required; the text sprite shows the selecting or default select image,
        // and the check mark is visible only for the selected entry.
        if (m_selectTextSprite != null && m_selectCheckSprite != null)
        {
            string selectSpriteName = BUTTON_DEFAULT_SELECT_SPRITE_NAME;
            m_selectCheckSprite.gameObject.SetActive(false);

            if (isSelected)
            {
                selectSpriteName = BUTTON_SELECTING_SPRITE_NAME;
                m_selectCheckSprite.gameObject.SetActive(true);
            }

            Utils.ReplaceSpriteByName(m_selectTextSprite, selectSpriteName);
        }
    }

    /// <summary>
    /// お気に入りのボタンの切り替え
    /// </summary>
    private void SetupFavoriteButton(FAVORITE_BUTTON_TYPE type)
    {
        if (m_favoriteButton == null)
        {
            return;
        }

        PlayersStatus ps = PlayersStatus.GetInstance();
        // When there is no player status or favorites are disabled, the button is hidden whatever
        // type was requested.
        if (ps == null || ps.clearDeckFavoriteStatus == (int)PlayersStatus.CLEAR_DECK_FAVORITE_STATUS.DISABLE)
        {
            type                    = FAVORITE_BUTTON_TYPE.CLOSE;
        }

        switch (type)
        {
            case FAVORITE_BUTTON_TYPE.CLOSE:
                // ボタン非表示
                m_favoriteButton.SetActive(false);
                break;

            case FAVORITE_BUTTON_TYPE.NONE:
            {
                exSprite favoriteSprite     = m_favoriteButton.GetComponent<exSprite>();
                Utils.ReplaceSpriteByName(favoriteSprite, "btn_favorite_off");
            }
            break;

            case FAVORITE_BUTTON_TYPE.FAVORITE:
            {
                exSprite favoriteSprite     = m_favoriteButton.GetComponent<exSprite>();
                Utils.ReplaceSpriteByName(favoriteSprite, "btn_favorite_on");
            }
            break;
        }
    }

    /// <summary>
    /// ボタン押下時に実行する処理
    /// </summary>
    private void OnPressButton(EX2D_Button button)
    {
        if (m_onPressFavoriteDelegate != null)
        {
            // The dialog's answer decides the icon: SUCCESS shows the on sprite, REMOVE the off
            // sprite, and FAIL_OF_FULL leaves the sprite unchanged and opens a dialog.
            var result      = m_onPressFavoriteDelegate(m_index);
            switch (result)
            {
                case ClearDeckDialog.FAVORITE_RESULT_TYPE.SUCCESS:
                    SetupFavoriteButton(FAVORITE_BUTTON_TYPE.FAVORITE);
                    break;

                case ClearDeckDialog.FAVORITE_RESULT_TYPE.REMOVE:
                    SetupFavoriteButton(FAVORITE_BUTTON_TYPE.NONE);
                    break;

                case ClearDeckDialog.FAVORITE_RESULT_TYPE.FAIL_OF_FULL:
                    // A system OK dialog is created from its prefab and filled with the localized
                    // limit message; it destroys itself, and its close callback does nothing.
                    Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    DialogManager.GetInstance().SetDialogInfo(
                        (int)DialogManager.DIALOG_TYPE.OK,
                        null,
                        String.Format(GameString.GetString("CLEAR_DECK_FAVORITE_LIMIT"), 5)
                        );
                    DialogManager.GetInstance().SetAutoDestroy(true);
                    DialogManager.GetInstance().SetOnCloseCompleteDelegate((int closeResult) =>
                    {

                    }); // SetOnCloseCompleteDelegate
                    break;
                
            }
        }
        else if (m_onPressDelegate != null)
        {
            // This path is used only when no favorite delegate is set, as in deck-edit mode, and
            // passes the entry's id.
            m_onPressDelegate(m_index);
        }
    }

    /// <summary>
    /// タグアイコン押下時に実行する処理
    /// </summary>
    private void OnPressTagIcon(EX2D_Button button)
    {
        GameObject tagIconDialog = Instantiate(Resources.Load("Prefabs/ClearDeck/ClearDeckTagIconDialog")) as GameObject;
        ClearDeckTagIconDialog clearDeckTagIcon = tagIconDialog.GetComponent<ClearDeckTagIconDialog>();
        
        // The tag detail dialog is parented to the GUI controller and placed at z -500, then
        // opened with the tag list rebuilt from m_tagInfo.
        clearDeckTagIcon.Initalize(EX2D_GUIController.I.transform, DEFAULT_POSITION_DETAIL_DIALOG);
        clearDeckTagIcon.Open(ClearDeckData.GetTagInfoList(m_tagInfo), null);
    }
}
