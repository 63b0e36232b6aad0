/*
 * Dialog comparing the owned pre-evolution card with the target card, each shown with its
 * "now/max" evolution count. Initialize fills the texts and card sprites and flattens the window;
 * Open then stores the close callback and scales the window up. Tapping either card hides the
 * dialog and passes control to the status-view delegate, which gets a callback that shows the
 * dialog again. Close, reached from OK or ×, shrinks the window and fades the backdrop.
 * OnCloseComplete then runs the callback once, releases the map data's card textures and destroys
 * the dialog.
 */
using System;
using UnityEngine;

/// <summary>
/// 進化マップダイアログ.
/// </summary>
public class EvoHaveMapDialog : MonoBehaviour
{
    /// <summary>
    /// OnPressCardIcon always passes true here, plus its own reactivation method as onClose.
    /// </summary>
    public delegate void ShowCardStatusViewDelegate(bool isOpenedEvolMapDialog, UserDeckData data, Action onClose);
    
    [SerializeField]
    private GameObject m_window;

    [SerializeField]  // フレーム.
    private exSpriteBorder m_frame;

    [SerializeField]
    private GameObject m_fadeObject = null;

    [SerializeField]
    private SysFontText m_haveCardText;
    [SerializeField]
    private SysFontText m_aimCardText;

    [SerializeField]  // タイトルバー.
    private GameObject m_tittleBG;
    [SerializeField]  // タイトルテキスト.
    private SysFontText m_headerText;
    [SerializeField]
    private GameObject m_cardIconRoot;
    [SerializeField]
    private DeckCardSprite m_haveDeckCardSprite;
    [SerializeField]
    private exSpriteFont m_haveCardEvolText;
    [SerializeField]
    private DeckCardSprite m_aimDeckCardSprite;
    [SerializeField]
    private exSpriteFont m_aimCardEvolText;

    /// <summary>
    /// Cleared after its single invocation in OnCloseComplete.
    /// </summary>
    private Action m_closeCallBack = null;
    /// <summary>
    /// Held so its card textures can be released once the dialog has finished closing.
    /// </summary>
    private EvolMapData m_evolMapData = null;
    private ShowCardStatusViewDelegate m_showCardStatusViewDelegate = null;

    /// <summary>
    /// Initialize the specified _mapData.
    /// </summary>
    /// <param name="_mapData">Map data.</param>
    public void Initialize(EvolMapData _mapData, UserDeckData _aimCardData, ShowCardStatusViewDelegate _showCardStatusViewDelegate)
    {
        // With null map data nothing is set up, not even the flattened scale, so a later Open
        // would tween from the prefab's own scale.
        if (_mapData == null)
        {
            return;
        }

        m_evolMapData = _mapData;
        m_showCardStatusViewDelegate = _showCardStatusViewDelegate;

        
        // ヘッダ.
        m_headerText.Text = GameString.GetString("CLEAR_DECK_HAVE_BEFORE_EVOL");
        m_haveCardText.Text = GameString.GetString("CLEAR_DECK_HAVE_CARD");
        m_aimCardText.Text = GameString.GetString("CLEAR_DECK_CARD");
        
        // The owned card comes from the map data, while the target card is passed in separately.
        SetupCardIcon(m_evolMapData.haveCardData, _aimCardData);

        //　開く演出用に予めスケーリングしておく.
        m_window.transform.localScale = new Vector3(1, 0, 1);
    }

    /// <summary>
    /// ダイアログ開始.
    /// </summary>
    public void Open(Action closeCallBack)
    {
        m_closeCallBack = closeCallBack;

        // No oncomplete is needed on open; it relies on Initialize having set y scale 0 first.
        iTween.ScaleTo(m_window, 
                       iTween.Hash("y", 1f, 
                                   "islocal", true, 
                                   "easetype", iTween.EaseType.easeInOutQuad,
                                   "time", 0.1f));
    }
    
    /// <summary>
    /// カードアイコンの設定.
    /// </summary>
    private void SetupCardIcon(UserDeckData haveCardData, UserDeckData aimCardData)
    {
        m_haveDeckCardSprite.SetCard(haveCardData, OnPressCardIcon);
        
        // An owned card with evoNow 2 and evoMax 5 shows "2/5".
        string cardEvolText = string.Format("{0}/{1}", haveCardData.evoNow, haveCardData.evoMax);
        m_haveCardEvolText.text = cardEvolText;
        
        m_aimDeckCardSprite.SetCard(aimCardData, OnPressCardIcon);

        string aimCardEvolText = string.Format("{0}/{1}", aimCardData.evoNow, aimCardData.evoMax);
        m_aimCardEvolText.text = aimCardEvolText;

        // The layer is applied after both cards are set, so their generated children are included.
        Utils.SetLayerChildren(m_cardIconRoot, "Dialog");
    }
    
    private void OnPressCardIcon(UserDeckData data)
    {
        // The dialog is deactivated rather than destroyed, so its state and textures stay for the
        // return trip.
        this.gameObject.SetActive(false);
        
        // The delegate is called without a null check, so Initialize must have received one before
        // any card can be tapped.
        m_showCardStatusViewDelegate(true, data, OnCardStatusViewClose);
    }
    
    /// <summary>
    /// カードステータスウインドウを閉じたときに呼ばれる.
    /// </summary>
    private void OnCardStatusViewClose()
    {
        // Restores the dialog hidden in OnPressCardIcon.
        this.gameObject.SetActive(true);
    }
    
    /// <summary>
    ///  OKボタンが押された時最初に呼ばれる.
    /// </summary>
    private void OnOKButtonPressed()
    {
        this.Close();
    }
    
    /// <summary>
    /// ×ボタンを押された時に呼ばれる.
    /// </summary>
    private void OnPressClose()
    {
        this.Close ();
    }
    
    /// <summary>
    /// ダイアログを閉じる.
    /// </summary>
    private void Close()
    {
        // OnCloseComplete runs by name on this object once the 0.2 s shrink completes.
        iTween.ScaleTo(m_window,
                       iTween.Hash("y", 0f,
                                   "islocal", true,
                                   "time", 0.2f,
                                   "oncomplete", "OnCloseComplete",
                                   "oncompletetarget", gameObject,
                                   "easetype", iTween.EaseType.easeInOutQuad));
        
        if (m_fadeObject != null)
        {
            iTween.ColorTo(m_fadeObject,
                           iTween.Hash("a",
                                       0,
                                       "time",
                                       0.3f,
                                       "easetype",
                                       iTween.EaseType.easeInOutQuad));
        }
    }

    private void OnCloseComplete()
    {
        if (m_closeCallBack != null)
        {
            m_closeCallBack.Invoke();
            // Clearing the callback after use means a repeated completion cannot invoke it twice.
            m_closeCallBack = null;
        }
        if (m_evolMapData != null)
        { 
            // Textures are freed only at final close, never when the dialog is merely hidden for
            // the status view.
            m_evolMapData.ReleaseCardTexture();
        }

        Destroy(gameObject);
    }
}
