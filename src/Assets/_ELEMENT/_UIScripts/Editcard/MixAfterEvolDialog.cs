/*
 * Shows the evolution dialog for one card, with its material cards and the money it costs.
 * Initialize stores the base card and calls Refresh, which sets the buttons and body text. Refresh
 * may first show a notice for infinite-evolution cards, then runs a loading chain: build the
 * material list, download its small images, then download the base card's middle image, then fill
 * the cells. The fields m_baseInfoBuff, m_materialInfos and m_usableMaterialCardInfo carry state
 * between these callbacks. Pressing Evolve and confirming calls MixCardScene.RequestEvolve, and
 * every exit goes through Close, which passes 0 or 1 to the caller's callback.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class MixAfterEvolDialog : MonoBehaviour {

    /// <summary>
    /// Cast to int for the onClose callback, so NO is passed as 0 and YES as 1.
    /// </summary>
    private enum CLOSE_TYPE {
        NO,
        YES,
    }

    [SerializeField]
    private EvolCardCell m_baseCell;

    [SerializeField]
    private EvolMaterialCell[] m_materialCells;

    [SerializeField]
    private GameObject m_window;

    [SerializeField]
    private GameObject m_evolWindow;

    [SerializeField]
    private EffectableLabel m_labelMoney;
    [SerializeField]
    private EffectableLabel m_labelMoneyRequire;

    [SerializeField]
    private MaterialFieldCover m_materialFieldCover;

    [SerializeField]
    private GameObject m_buttonOK;

    [SerializeField]
    private GameObject m_buttonEvol;

    [SerializeField]
    private GameObject m_buttonClose;

    [SerializeField]
    private SysFontText bodyText;

    [SerializeField]
    private exSpriteFont m_titleText;

    [SerializeField]
    private exSprite m_submitLabel;

    /// <summary>
    /// Kept in the same order as the image path list, so texture i from the download belongs to
    /// material i.
    /// </summary>
    private MaterialCardInfo[] m_materialInfos = new MaterialCardInfo[]{};
    /// <summary>
    /// Owned cards matched to the material slots. They are marked as selected, reset when the
    /// dialog closes with NO, and sent to RequestEvolve.
    /// </summary>
    private EditCardInfo[] m_usableMaterialCardInfo = new EditCardInfo[]{};
    private EditCardInfo m_baseInfoBuff;
    private string m_resultBigImagePathBuff;
    private string m_resultMiddleImagePathBuff;
    /// <summary>
    /// Stays false until OnCompleteDownloadMaterial runs, and is set false again in RequestEvol and
    /// Close, so presses during loading or closing are ignored.
    /// </summary>
    private bool m_enableButton;
    private System.Action< int > m_onClose;

    public void Initialize( EditCardInfo info, System.Action< int > onClose ) {
        // Re-enabled only in Close, so it stays disabled for as long as the dialog is open.
        EL_Singleton< EX2D_GUIController >.I.DisableSoftwareReset();
        m_onClose = onClose;
        m_baseInfoBuff = info;

        m_evolWindow.SetActive(false);
        Refresh();
    }

    private void Refresh() {
        // The button set depends on IsEvolable. When the card can't evolve, the text defaults to
        // the no-card warning and is replaced only if money falls short: evolMoney 5000 with Money
        // 3000 shows the no-money warning.
        bool isEvolable = m_baseInfoBuff.IsEvolable(true);
        string bodyString = string.Empty;
        if(isEvolable)
        {
            m_buttonOK.SetActive(false);
            m_buttonClose.SetActive(true);
            m_buttonEvol.SetActive(true);
            bodyString = GameString.GetString("CARD_EVOL_DIALOG_CAN_EVO");
            SetSprite(m_submitLabel, "3_bt_text_evol");
            m_submitLabel.gameObject.transform.localPosition = new Vector3(0,0,-1);
        }
        else
        {
            m_buttonOK.SetActive(true);
            m_buttonClose.SetActive(true);
            m_buttonEvol.SetActive(false);
            bodyString = GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOCARD");
            if(m_baseInfoBuff.evolMoney > EL_Singleton<PlayersStatus>.GetInstance().Money)
            {
                bodyString = GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOMONEY");
            }
        }
        bodyText.Text = bodyString;
        m_titleText.text = GameString.GetString("CARD_EVOL_DIALOG_TITLE");

        // For infinite-evolution cards, loading waits until the notice dialog closes; the dialog's
        // result is ignored.
        if(CheckShowInfititeEvo())
        {
            InfiniteEvoDialog((int result) =>
            {
                RequestMaterialCardInfoAndBaseMiddleImage(m_baseInfoBuff);
            });
        }
        else
        {
            RequestMaterialCardInfoAndBaseMiddleImage(m_baseInfoBuff);
        }
    }

    private bool CheckShowInfititeEvo()
    {
        return m_baseInfoBuff.isInfiniteEvoCard();
    }

    public void RequestMaterialCardInfoAndBaseMiddleImage( EditCardInfo baseCardInfo ) {
        m_baseInfoBuff = baseCardInfo;
        List< string > path_list = new List< string >();
        m_materialInfos = new MaterialCardInfo[0];
        // Only ids above zero are counted, and the loop reads the first materialCount entries of
        // each parallel array. For example, evolSozai {101, 205, 0, 0} gives 2, so indexes 0 and 1
        // are read.
        int materialCount = baseCardInfo.evolSozai.Where( id => id > 0 ).Count();

        var usableMaterialCardInfoBuff = new List<EditCardInfo>();
        var materialInfosBuff = new List<MaterialCardInfo>();
        for( int i = 0; i < materialCount; i++ ) {
            int card_id = baseCardInfo.evolSozai[i];
            string imageId = baseCardInfo.evolSozaiName[i];

            MaterialCardInfo info = new MaterialCardInfo( card_id, imageId, baseCardInfo.evolSozaiAttr[i], baseCardInfo.evolSozaiSubAttr[i], baseCardInfo.evolSozaiRarity[i] );
            path_list.Add( Cards.GetImagePath( imageId ) );
            materialInfosBuff.Add( info );

            // Looks up an owned card for this material id, with the base card's id also passed in.
            EditCardInfo realInfo = EL_Singleton< EditCardManager >.GetInstance().FindInfoByCardIDForEvol( card_id, baseCardInfo.id);

            if( realInfo != null ) {
                // If the found card is in a deck or marked favorite, a material-box copy is used
                // when one exists; otherwise the found card is kept.
                if(realInfo.IsInAnyDeck() || realInfo.favorite > 0) {
                    EditCardInfo materialBoxCard = EL_Singleton< EditCardManager >.GetInstance().FindInfoByCardIDFromMaterialBox( card_id );
                    if(materialBoxCard != null) {
                        realInfo = materialBoxCard;
                    }
                }
            }
            // An unowned material is still shown, since it was added to materialInfosBuff above,
            // but it is left out of the usable list. That list can therefore be shorter than
            // m_materialInfos.
            if(realInfo == null) continue;
            if(realInfo.isMaterialBoxCard) {
                // Incremented once for each slot that resolves to this material-box card.
                realInfo.selectCount += 1;
                EditCardInfo cardInfo = null;
                // The matching entry is looked up in whichever listing the manager is not showing:
                // the material box when IsMaterialBox is false, otherwise by id. That entry is
                // then flagged as selected too.
                if(!EL_Singleton< EditCardManager >.GetInstance().IsMaterialBox()) {
                    cardInfo = EL_Singleton< EditCardManager >.GetInstance().SearchCardInfoFromMaterialBox( 0, card_id );
                } else {
                    cardInfo = EL_Singleton< EditCardManager >.GetInstance().SearchCardInfoByID(0, card_id );
                }
                if(cardInfo != null) {
                    cardInfo.IsSelected = true;
                }
            }
            realInfo.IsSelected = true;
            realInfo.IsSettableFavorite = false;
            info.RealCardInfo = realInfo;
            info.HasCount = EL_Singleton<EditCardManager>.GetInstance().GetCardCount(realInfo);
            usableMaterialCardInfoBuff.Add( realInfo );
        }

        m_materialInfos = materialInfosBuff.ToArray();
        m_usableMaterialCardInfo = usableMaterialCardInfoBuff.ToArray();

        // OnFinishRequestMaterialCardInfo receives the textures in path_list order.
        NetworkRequestManager.GetInstance().requestImagesByPath( path_list, new NetworkRequestManager.RecievedAllTextures( OnFinishRequestMaterialCardInfo ) );
    }


    private void OnFinishRequestMaterialCardInfo( int result, Texture2D[] textures ) {

        // A result below 1 is a failure. In the error dialog, answer 0 switches to the FATAL scene
        // and any other answer rebuilds the materials and requests the images again.
        if(result < 1)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
            {
                if (_result == 0)
                {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
                else
                {
                    RequestMaterialCardInfoAndBaseMiddleImage(m_baseInfoBuff);
                }
            },0);
            return;
        }

        // Texture i is written to material i; this depends on the download keeping the order of
        // path_list.
        for( int i = 0; i < textures.Length; i++ ) {
            Texture2D tex = textures[ i ];
            m_materialInfos[ i ].SmallTex = tex;
        }

        // The middle image is requested only after the small images arrive; its completion fills
        // the cells.
        EL_Singleton< EditCardManager >.GetInstance().RequestImageMiddle(new EditCardInfo[]{m_baseInfoBuff}, OnCompleteRequestMaterial);
    }

    private void OnCompleteRequestMaterial()
    {
        OnCompleteDownloadMaterial(m_baseInfoBuff, m_materialInfos);
    }

    // ミドル画像取得に成功
    private void OnCompleteDownloadMaterial( EditCardInfo baseInfo, MaterialCardInfo[] materialInfos ) {
        // The base cell is cleared before it is filled again, so a rerun of the chain doesn't
        // build on old content.
        if( !m_baseCell.IsEmpty ) {
            m_baseCell.InitializeAsEmpty();
        }
        m_baseCell.Initialize( baseInfo );

        // Cells past the material count are emptied. With 5 cells and 2 materials, cells 2 to 4
        // are empty.
        for( int i = 0; i < m_materialCells.Length; i++ ) {
            if( i >= materialInfos.Length ) {
                m_materialCells[ i ].InitializeAsEmpty();
            } else {

                m_materialCells[ i ].Initialize( materialInfos[ i ] );
            }
        }

        m_enableButton = true;
        m_evolWindow.SetActive(true);
        Utils.SetLayerChildren(base.gameObject, "Dialog");
        m_evolWindow.transform.localScale = new Vector3(0.9f, 0.9f, 1);
        m_labelMoney.SetText(GetMoneyText(), EffectableLabel.Effect.NONE);
        // Shown in red when the cost exceeds the player's money.
        m_labelMoneyRequire.SetText(GetMoneyRequireText(), IsPayableEvolMoneyCost(m_baseCell.CurrentInfo) ? EffectableLabel.Effect.NONE : EffectableLabel.Effect.RED);

        // If any usable material has exceed-awake skills, the dialog is switched to OK only and a
        // refusal popup is shown. OnRefuseEvol is called when that popup closes and does nothing.
        if( HasExAwakeInMaterialSlot( m_usableMaterialCardInfo ) ) {
            RefuseDialog(RefuseReason.MATERIAL_HAS_EXAWAKE, OnRefuseEvol);
            return;
        }
    }

    private void RequestEvol( EditCardInfo baseInfo ) {
        m_enableButton = false;
        m_baseInfoBuff = baseInfo;
        int number = -1;

        // On completion the dialog closes with YES, so the selection flags on the materials are
        // not reset.
        EL_Singleton< MixCardScene >.I.RequestEvolve( baseInfo, m_usableMaterialCardInfo, number, null, () => {
            Close(CLOSE_TYPE.YES, true);
        } );
    }

    /// <summary>
    /// Clears selectCount and IsSelected on every card in the usable list; a null list is skipped.
    /// </summary>
    private void ResetUsableMaterialSelectCount()
    {
        if(m_usableMaterialCardInfo != null)
        {
            foreach(var eachInfo in m_usableMaterialCardInfo)
            {
                eachInfo.selectCount = 0;
                eachInfo.IsSelected = false;
            }
        }
    }

    private string GetMoneyText() {
        // The "#,0" format adds group separators, so 1234567 becomes "1,234,567" under a culture
        // that groups with commas.
        return EL_Singleton< PlayersStatus >.GetInstance().Money.ToString( "#,0" );
    }

    private string GetMoneyRequireText() {
        return string.Format( "{0}{1}", GameString.GetString( "CARD_VALUE_TOTAL" ), GetEvolCost().ToString( "#,0" ) );
    }

    /// <summary>
    /// Returns 0 while the base cell is empty, so an empty cell counts as free.
    /// </summary>
    public int GetEvolCost() {
        if( m_baseCell.IsEmpty ) {
            return 0;
        }
        return m_baseCell.CurrentInfo.evolMoney;
    }

    /// <summary>
    /// A null card counts as payable; otherwise the cost must not exceed the player's money.
    /// </summary>
    private bool IsPayableEvolMoneyCost( EditCardInfo info ) {
        if( info == null ) {
            return true;
        }

        return GetEvolCost() <= EL_Singleton<PlayersStatus>.GetInstance().Money;
    }

    private bool IsBaseCard( EditCardInfo cardInfo ) {
        return m_baseCell.CurrentInfo.id == cardInfo.id;
    }

    private bool HasExAwakeInMaterialSlot( EditCardInfo[] materials ) {
        for( int i = 0; i < materials.Length; i++ ) {
            if( HasExAwakeSlot( materials[ i ] ) ) return true;
        }

        return false;
    }

    private bool HasExAwakeSlot( EditCardInfo info ) {
        // True only when the slot count is positive and the skills array is non-null and
        // non-empty.
        return info.exceedAwakeSkillSlotNum > 0 && info.exceedAwakeSkills != null && 0 < info.exceedAwakeSkills.Length;
    }

    private void SetSprite( exSprite sprite, string texName )
    {
        // Looks up the sprite by name in the sprite's current atlas; Commit applies the change.
        sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(texName), false);
        sprite.Commit();
    }

    #region Button Control

    private void OnPressedOK(EX2D_Button button)
    {
        if(!m_enableButton) return;
        Close(CLOSE_TYPE.NO, true);
    }

    private void OnPressedEvol(EX2D_Button button)
    {
        if(!m_enableButton) return;

        // RequestEvol runs only on an OK result, using whatever card is in the base cell at that
        // moment.
        ConfirmDialog((r) => {
            if(r==DialogManager.RESULT_OK) {
                RequestEvol(m_baseCell.CurrentInfo);
            }
        });
    }

    private void OnPressedClose(EX2D_Button button)
    {
        if(!m_enableButton) return;
        // OK and Close both end with NO, which resets the material selection; they differ only in
        // the isForce flag.
        Close( CLOSE_TYPE.NO, false );
    }

    #endregion

    #region Refuse
    /// <summary>
    /// Leaves OK as the only visible button and always sets the exceed-awake warning as the body
    /// text.
    /// </summary>
    private void ChangeButtonToCantEvol()
    {
        m_buttonOK.SetActive(true);
        m_buttonClose.SetActive(false);
        m_buttonEvol.SetActive(false);
        bodyText.Text = GameString.GetString("CARD_EVOL_DIALOG_WARNING_MATERIAL_HAS_EXAWAKE");
    }

    /// <summary>
    /// Shows a separate popup whose text is chosen by reason. onOK runs whenever the popup finishes
    /// closing, whatever its result.
    /// </summary>
    private void RefuseDialog( RefuseReason reason, System.Action onOK ) {

        ChangeButtonToCantEvol();

        string bodyString = string.Empty;
        switch( reason ) {
            case RefuseReason.NO_CARD:
                bodyString = GameString.GetString( "CARD_EVOL_DIALOG_WARNING_NOCARD" );
                break;
            case RefuseReason.NO_MONEY:
                bodyString = GameString.GetString( "CARD_EVOL_DIALOG_WARNING_NOMONEY" );
                break;
            case RefuseReason.NOT_MAX_LEVEL:
                bodyString = GameString.GetString( "CARD_EVOL_DIALOG_WARNING_MAXLV" );
                break;
            case RefuseReason.MATERIAL_HAS_EXAWAKE:
                bodyString = GameString.GetString( "CARD_EVOL_DIALOG_WARNING_MATERIAL_HAS_EXAWAKE" );
                break;
        }
        string titleString = GameString.GetString("CARD_EVOL_DIALOG_TITLE");
        // The prefab is instantiated first and then configured through the DialogManager
        // singleton; the popup destroys itself once closed.
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, titleString, bodyString);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int r)
        {
            onOK();
        });
    }

    private void OnRefuseEvol() {
    }

    #endregion

    /// <summary>
    /// Shows an OK notice and hands onClose directly to the popup's close-complete callback.
    /// </summary>
    private void InfiniteEvoDialog(System.Action<int> onClose)
    {
        string titleString = GameString.GetString("CARD_EVOL_DIALOG_WARNING_INFINITE_EVOL_TITLE");
        string bodyString = GameString.GetString("CARD_EVOL_DIALOG_WARNING_INFINITE_EVOL_BODY");
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, titleString, bodyString);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onClose);
    }

    /// <summary>
    /// Yes/no confirmation; the button result is passed to onCloseComplete.
    /// </summary>
    private void ConfirmDialog( System.Action<int> onCloseComplete) {
        string titleString = GameString.GetString("CARD_EVOL_DIALOG_TITLE");
        string bodyString = GameString.GetString("CARD_EVOL_DIALOG_BODY");
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, titleString, bodyString);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onCloseComplete);
    }

    #region Open Close

    private void Open() {
        // Scales the dialog's y to 1 over 0.2 seconds.
        iTween.ScaleTo( base.gameObject, iTween.Hash( "y", 1.0f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad ) );
    }

    /// <summary>
    /// Resets the selection only for NO, blocks further presses and re-enables software reset.
    /// After the 0.2 second shrink, it calls m_onClose once, nulls it, and destroys the dialog.
    /// </summary>
    private void Close( CLOSE_TYPE result, bool isForce = false ) {
        if(result == CLOSE_TYPE.NO)
        {
            ResetUsableMaterialSelectCount();
        }

        m_enableButton = false;
        EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

        iTween.ScaleTo( base.gameObject, iTween.Hash( "y", 0f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", new Action(() => {

            if( m_onClose != null ) {
                m_onClose( (int)result );
                m_onClose = null;
            }

            Destroy( base.gameObject );
        } ) ) );
    }

    #endregion


    /// <summary>
    /// Chooses which warning text RefuseDialog shows.
    /// </summary>
    private enum RefuseReason {
        NO_CARD,
        NO_MONEY,
        NOT_MAX_LEVEL,
        MATERIAL_HAS_EXAWAKE,
    }
}
