/*
 * A modal dialog that shows one reserve card's big texture and name. Awake places it under the GUI
 * manager in front of the screen. Initialize stores the data and callbacks, puts the texture on
 * the renderer and opens the window with a scale tween while swipe input is off. Tapping the card
 * plays its tap voice if it has one. Close or OK stops that voice, calls at most one callback,
 * shrinks the window and destroys the dialog, which turns swipe input back on. OnDestroy frees the
 * card data's big texture, so the dialog owns that texture once Initialize has run.
 */
using UnityEngine;
using System;

public class ReplaceCardTextureInBattleDetailDialog : MonoBehaviour
{
    #region -- Sirialize Variable --
    [SerializeField]
    private Renderer m_cardDetailRenderer;
    [SerializeField]
    private GameObject m_window;
    [SerializeField]
    private SysFontText m_charaName;
    #endregion

    #region -- Private Variable --
    private Action m_ConfirmCallback;
    private Action m_ClosedCallback;
    private ReserveCardData m_currentReserveCardData;

    private bool isConfirm;
    #endregion

    #region -- Private Variable --
    private ReserveCardVoiceController m_voiceCtrl = null;
    #endregion

    #region -- MonoBehaviour Functions --
    private void Awake()
    {
        // Runs in Awake, so the dialog is already placed under the GUI manager at z -501 before
        // Initialize.
        gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
        gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -501f);
    }
    #endregion

    #region -- Public Functions --
    public void Initialize( ReserveCardData reserveCardData, Action closedCallback, Action confirmCallback )
    {
        m_currentReserveCardData = reserveCardData;
        m_cardDetailRenderer.material.mainTexture = m_currentReserveCardData.bigTexture;
        // Clamp stops the texture's edges from sampling the opposite side.
        m_cardDetailRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
        m_ConfirmCallback = confirmCallback;
        m_ClosedCallback = closedCallback;

        m_charaName.Text = m_currentReserveCardData.name;

        Open();
    }
    #endregion
    
    #region -- Private Functions --
    private void Open()
    {
        iTween.ScaleTo(m_window, iTween.Hash("y", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "time", 0.3f));
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
    }
    private void Close()
    {
        if (m_voiceCtrl != null)
        {
            m_voiceCtrl.StopVoice();
        }

        // The confirm callback runs only after OK and only if it was supplied. OK with no confirm
        // callback falls back to the closed callback, and if neither is supplied no callback runs.
        if (isConfirm &&  m_ConfirmCallback != null)
        {
            m_ConfirmCallback();
        }
        else if( m_ClosedCallback != null )
        {
            m_ClosedCallback();
        }

        // iTween calls OnCloseComplete by name on this object when the 0.2 s shrink ends, so that
        // method name must stay in step with this string.
        iTween.ScaleTo(m_window, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", 0.2f, "oncomplete", "OnCloseComplete", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// cloase終了時処理
    /// </summary>
    private void OnCloseComplete()
    {
        // Unity's Destroy is deferred to the end of the frame, so the next line still runs and
        // turns swipe input back on.
        Destroy(gameObject);
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
    }
    #endregion
    
    #region -- Callbacks --

    private void OnCloseButton(EX2D_Button button)
    {
        // isConfirm is set before Close because Close reads it to pick the callback.
        this.isConfirm = false;
        Close();
    }
    private void OnOKPressed( EX2D_Button button )
    {
        this.isConfirm = true;
        Close();
    }


    private void OnCardPressed(EX2D_Button button)
    {
        if (m_currentReserveCardData.IsHaveVoice())
        {
            // The controller is kept in m_voiceCtrl so that Close can stop the voice.
            m_voiceCtrl = EL_Singleton<CardVoiceManager>.GetInstance().GetReserveCardController(m_currentReserveCardData);
            if (m_voiceCtrl != null)
            {
                m_voiceCtrl.Play(ReserveCardVoiceController.VoiceType.VoiceTypeIconTapVoice,
                    SoundManager.VOICE_PRIORITY.PLAYER, 0, null
                    );
            }
        }
    }

    #endregion

    private void OnDestroy()
    {
        // The texture is released only when the dialog goes away, since the material shows it
        // until then.
        if (m_currentReserveCardData.bigTexture != null)
        {
            Utils.DestroyTexture(ref m_currentReserveCardData.bigTexture);
        }
    }

}
