/*
 * Builds a modal dialog that lists tag icons with their explanations. Initalize parents and places
 * the dialog and flattens the window to zero height, so it must run before Open. Open stores the
 * close callback and starts the scale-up tween. It then creates one item prefab per tag, stacked
 * downward, and resizes the window border to fit. It also moves the OK button, title and item root
 * to fit the new height. Close shrinks the window and fades the backdrop, and iTween then calls
 * OnCloseComplete, which runs the callback and destroys the dialog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ClearDeckTagIconDialog : MonoBehaviour
{
    // アイテム間のマージン
    private const float DISTANCE_ITEM = 80;

    // タイトル,アイテム,ボタン間のマージン
    private const float MERGIN_TOP_TO_TITLE = 60.0f;
    private const float MERGIN_TITLE_TO_ITEM = 50.0f;
    private const float MERGIN_TITLE_TO_ITEM_ADJUST = 10.0f;
    private const float MERGIN_ITEM_TO_BUTTON = 50;
    private const float MERGIN_BUTTON_TO_BOTTOM = 15;
    
    [SerializeField]
    private GameObject m_windowObj;
    [SerializeField]
    private exSpriteBorder m_windowSprite;
    [SerializeField]
    private GameObject m_okButtonObj;

    [SerializeField]
    private GameObject m_titleObj;
    [SerializeField]
    private SysFontText m_titleText;
    [SerializeField]
    private GameObject m_tagIconItemRoot;

    [SerializeField]
    private GameObject m_fadeObject = null;

    /// <summary>
    /// Set by Open and invoked from OnCloseComplete just before the dialog destroys itself; it may
    /// stay null.
    /// </summary>
    System.Action m_closeCallBack = null;

    // 既定の位置
    public void Initalize(Transform parent, Vector3 _position)
    {
        // The parent is set before localPosition so the position is taken in the new parent's
        // space.
        transform.parent = parent;
        transform.localPosition = _position;
        
        // 開くときの演出用の下準備
        m_windowObj.transform.localScale = new Vector3(1, 0, 1);
    }

    public void Open(List<ClearDeckData.TAG_TYPE> tagList, System.Action closeCallBack)
    {
        // Only the latest callback is kept, so opening twice replaces the first one.
        m_closeCallBack = closeCallBack;
        
        // ウィンドウを開く演出
        iTween.ScaleTo(
            m_windowObj,
            iTween.Hash(
                "y",
                1.0f,
                "islocal",
                true,
                "easetype",
                iTween.EaseType.easeInOutQuad,
                "time",
                0.1f,
                "oncomplete",
                "OnOpenComplete",
                "oncompletetarget",
                gameObject
            )
        );

        //  アイテムボタン配置
        {
            //  アイテムボタンをロードしてくる
            UnityEngine.Object fieldIconGene = Resources.Load("Prefabs/ClearDeck/ClearDeckTagIconItem");
            // The icon prefab is loaded once and handed to every item, and each item makes its own
            // instance from it.
            UnityEngine.Object deckIconGene = Resources.Load("Prefabs/ClearDeck/ClearDeckTagIcon");
            // This counter always equals i here and drives both the row offset and the window
            // height.
            int itemCount = 0;

            int length = tagList.Count;
            for (int i = 0; i < length; ++i)
            {
                GameObject iconButtonObject = Instantiate(fieldIconGene) as GameObject;

                // Rows step down by 80 units: the third tag (itemCount 2) sits at y = -160 under
                // the item root.
                float dist = -DISTANCE_ITEM * itemCount;

                Transform t = iconButtonObject.transform;
                t.parent = m_tagIconItemRoot.transform;
                t.localPosition = new Vector3(47, dist, -5);
                t.localScale = Vector3.one;
                
                ClearDeckTagIconItem detailItemButton = iconButtonObject.GetComponent<ClearDeckTagIconItem>();
                detailItemButton.SetItem(deckIconGene, tagList[i]);
                
                itemCount++;
            }

            // The height grows linearly with the row count; for 3 tags it is 110 + 240 + 50 + 15 =
            // 415, and for an empty list it is 175.
            float totalHeight =
                110f   // ウィンドウのデフォルトサイズ
                + DISTANCE_ITEM * itemCount
                + MERGIN_ITEM_TO_BUTTON
                + MERGIN_BUTTON_TO_BOTTOM;

            // 縦のサイズ再設定
            m_windowSprite.height = totalHeight;
            // The border sprite's new height is only applied once Commit is called after the
            // assignment.
            m_windowSprite.Commit();

            // ボタン、タイトル、選択肢の位置を再設定
            Vector3 buttonPosition = m_okButtonObj.transform.localPosition;
            // The button sits 15 units above the bottom edge; with height 415 that is -207.5 + 15
            // = -192.5.
            buttonPosition.y = -totalHeight / 2 + MERGIN_BUTTON_TO_BOTTOM;
            m_okButtonObj.transform.localPosition = buttonPosition;

            Vector3 titlePosition = m_titleObj.transform.localPosition;
            // The title sits 60 units below the top edge; with height 415 that is 207.5 - 60 =
            // 147.5.
            titlePosition.y = totalHeight / 2 - MERGIN_TOP_TO_TITLE;
            m_titleObj.transform.localPosition = titlePosition;

            // The title's vector is reused, keeping the item root's own x but taking the title's
            // z. The root's y becomes 60 below the title (87.5 in the 415 example), and the rows
            // hang down from there.
            titlePosition.x = m_tagIconItemRoot.transform.localPosition.x;
            titlePosition.y = titlePosition.y - MERGIN_TITLE_TO_ITEM - MERGIN_TITLE_TO_ITEM_ADJUST;
            m_tagIconItemRoot.transform.localPosition = titlePosition;
            
            m_titleText.Text = GameString.GetString("CLEAR_DECK_ICON_DETAIL");
        }
    }

    /// <summary>
    /// Pressing OK only starts the close animation; the object survives until the scale tween
    /// completes.
    /// </summary>
    private void OnOKButtonPressed()
    {
        this.Close();
    }

    private void Close()
    {
        // iTween calls OnCloseComplete by name on this object once the 0.2 s shrink finishes.
        iTween.ScaleTo(
            m_windowObj,
            iTween.Hash(
                "y", 0.0f,
                "islocal", true,
                "time", 0.2f,
                "oncomplete", "OnCloseComplete",
                "oncompletetarget", gameObject,
                "easetype", iTween.EaseType.easeInOutQuad
            )
        );

        // The backdrop fade is optional and runs alongside the shrink, taking alpha to 0 over 0.3
        // s.
        if (m_fadeObject != null)
        {
            iTween.ColorTo(
                m_fadeObject,
                iTween.Hash(
                    "a",
                    0,
                    "time",
                    0.3f,
                    "easetype",
                    iTween.EaseType.easeInOutQuad
                )
            );
        }
    }

    private void OnCloseComplete()
    {
        // The callback runs before Destroy, while the dialog object still exists.
        if (m_closeCallBack != null)
        {
            m_closeCallBack.Invoke();
        }
        
        Destroy(gameObject);
    }
}
