/*
 * Shared footer for the card-editing screens. It holds a back button, a submit button whose label
 * and ok/no look follow the current mode, a separate card exchange submit button, and a bulk
 * evolve button created on demand. Screens register callbacks with SetOnBack, SetOnSubmit and
 * SetOnBulkEvolve. The press handlers play a sound where relevant and call the callback if one is
 * set. RefreshSubmitBtn is the main entry: it chooses the label for the SubmitType, decides which
 * submit button is visible, sets its enabled look, and finally adds or removes the bulk evolve
 * button.
 */
using UnityEngine;

/// <summary>
/// 編集中の共通UIクラス
/// </summary>
public class EditCardCommonUI : MonoBehaviour
{
    /// <summary>
    /// 送信ボタンタイプ
    /// </summary>
    public enum SubmitType {
        DECK,           //デッキ
        MIX,            //錬金
        EVOL,           //進化
        SELL,           //売却
        WAREHOUSE,      //ストック倉庫
        MATERIALBOX,    //テイマー素材箱
        EXAWAKE,        //潜在解放
        DECOMPO,        //分解
        EXCHANGE,       //再契約
    }

    [SerializeField] private EX2D_Button m_submitBtn = null;
    [SerializeField] private EX2D_Button m_submitBtnCardExchange = null;
    [SerializeField] private exSprite m_submitLabel = null;
    [SerializeField] private exSpriteFont m_submitTextLabel = null;
    [SerializeField] private EX2D_Button m_btnBack = null;

    /// <summary>
    /// Created lazily by SetupBulkEvolButton and destroyed whenever bulk evolve does not apply, so
    /// it is null while absent.
    /// </summary>
    private GameObject m_bulkEvolveButtonObject = null;
    private System.Action m_onBack;
    private System.Action m_onSubmit;
    private System.Action m_onBulkEvolve;

    /// <summary>
    /// Getter
    /// </summary>
    public EX2D_Button SubmitButton { get { return m_submitBtn; } }
    public EX2D_Button BackButton { get { return m_btnBack; } }

    public void SetOnBack( System.Action onBack ) { m_onBack = onBack; }
    public void SetOnSubmit( System.Action onSubmit ) { m_onSubmit = onSubmit; }
    public void SetOnBulkEvolve( System.Action onAction ) { m_onBulkEvolve = onAction; }

    private void OnPressBack()
    {
        EditCardManager manager = EditCardManager.GetInstance();
        if( manager == null ) return;

        // Back is ignored while the card detail view is shown, and no sound plays.
        if( manager.State == EditCardManager.STATE.CARD_DETAIL_VIEW ) return;

        // The cancel sound plays even when no back callback is registered.
        manager.PlaySound( EditCardManager.SE.CANCEL );

        if( m_onBack != null ) {
            m_onBack();
        }
    }

    private void OnPressSubmit() {
        EditCardManager.GetInstance().PlaySound( EditCardManager.SE.OK );

        if( m_onSubmit != null ) {
            m_onSubmit();
        }
    }

    private void OnPressBulkEvolve( EX2D_Button button ) {
        PlayersStatus playerStatus = PlayersStatus.GetInstance();

        // Ignored unless bulkEvolveStatus is exactly 1 at press time, even if the button exists.
        if( playerStatus.bulkEvolveStatus != 1 )  return;

        if( m_onBulkEvolve != null ) {
            m_onBulkEvolve();
        }
    }

    /// <summary>
    /// リフレッシュ
    /// </summary>
    public void RefreshSubmitBtn( SubmitType type, bool isEnable, WarehouseScene.Warehouse WarehouseType, EditCardInfo info ) {
        string submitLabel = string.Empty;
        string submitTextLabel = string.Empty;
        bool isShowSubmitTextLabel = false;
        bool isCardExchange = false;
        // Every refresh resets the label sprite to the origin with z -1.
        Vector3 submitLabelPos = new Vector3(0, 0, -1);

        EditCardManager manager = EditCardManager.GetInstance();

        // EXAWAKE has no case here, so it takes the sprite branch without a label name being
        // chosen.
        switch( type ) {
            case SubmitType.DECK:         submitLabel = "3_bt_text_deck"; break;
            case SubmitType.MIX:          submitLabel = "3_bt_text_mix"; break;
            case SubmitType.EVOL:         submitLabel = "3_bt_text_evol"; break;
            case SubmitType.SELL:         submitLabel = "3_bt_text_sell"; break;
            case SubmitType.DECOMPO:      submitLabel = "3_bt_text_decomp"; break;
            case SubmitType.WAREHOUSE:
                isShowSubmitTextLabel = true;
                // Warehouse mode shows formatted text instead of a sprite. A DECK warehouse type
                // uses the to-warehouse string, and any other type uses the to-deck string, both
                // filled with the manager's SelectedWarehouseNo.
                if (WarehouseType == WarehouseScene.Warehouse.DECK) {
                    submitTextLabel = string.Format( GameString.GetString( "CARD_WAREHOUSE_TO_WAREHOUSE" ), manager.SelectedWarehouseNo );
                } else {
                    submitTextLabel = string.Format( GameString.GetString( "CARD_WAREHOUSE_TO_DECK" ), manager.SelectedWarehouseNo );
                }
                break;
            case SubmitType.MATERIALBOX: submitLabel = "sozaiko_icon"; break;
            case SubmitType.EXCHANGE:     isCardExchange = true; break;
        }

        m_submitLabel.gameObject.transform.localPosition = submitLabelPos;

        // Exchange mode hides both labels and the normal submit button, shows its own button, and
        // picks the on or off sprite from isEnable.
        if( isCardExchange ) {
            m_submitTextLabel.gameObject.SetActive( false );
            m_submitLabel.gameObject.SetActive( false );
            m_submitBtn.gameObject.SetActive( false );
            m_submitBtnCardExchange.gameObject.SetActive( true );

            exSprite sprite = m_submitBtnCardExchange.GetComponent<exSprite>();
            if( isEnable )
                SetSprite( sprite, "btn_saikeiyaku" );
            else
                SetSprite( sprite, "btn_saikeiyaku_off" );
        } else {

            if( isShowSubmitTextLabel ) {
                m_submitTextLabel.text = submitTextLabel;
            } else {
                SetSprite( m_submitLabel, submitLabel );
            }

            // Exactly one of the text label and the sprite label stays active.
            m_submitTextLabel.gameObject.SetActive( isShowSubmitTextLabel );
            m_submitLabel.gameObject.SetActive( !isShowSubmitTextLabel );
            m_submitBtn.gameObject.SetActive( true );
            m_submitBtnCardExchange.gameObject.SetActive( false );

            exSprite sprite = m_submitBtn.GetComponent<exSprite>();
            if( isEnable )
                SetSprite( sprite, "4_btn_card_ok" );
            else
                SetSprite( sprite, "4_btn_card_no" );
        }
        // Runs for every type, so leaving MIX or EVOL removes the bulk evolve button.
        SetupBulkEvolButton( type, info );
    }

    private void SetSprite( exSprite sprite, string texName ) {
		// Looks up the frame by name in the sprite's current atlas, so the name must exist in that
		// atlas.
		sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName( texName ), false );
		sprite.Commit();

    }

    private void SetupBulkEvolButton( SubmitType type, EditCardInfo info ) {
        if( !EnableBulkEvol( type, info ) ) {
            Utils.SafeDestroy( ref m_bulkEvolveButtonObject );
            return;
        }

        // Created only once; later refreshes keep the existing instance.
        if( m_bulkEvolveButtonObject == null ) {
            // Loaded from Resources and parented while keeping its local transform.
            m_bulkEvolveButtonObject = Instantiate( Resources.Load("Prefabs/EditCard/Evol/BulkEvolveButton") ) as GameObject;
            m_bulkEvolveButtonObject.transform.SetParent( transform, false );

            EX2D_Button button = m_bulkEvolveButtonObject.GetComponentInChildren<EX2D_Button>();
            button.CallBackClass = gameObject;
            // The click is wired by method name to this object, so renaming OnPressBulkEvolve
            // would silently break it.
            button.MethodToInvoke = "OnPressBulkEvolve";
            button.enabled = true;
        }
    }

    private bool EnableBulkEvol( SubmitType type, EditCardInfo info ) {
        PlayersStatus playerStatus = PlayersStatus.GetInstance();

        // Bulk evolve needs status exactly 1, MIX or EVOL mode, non-null info, and
        // info.canBulkEvolve.
        if( playerStatus.bulkEvolveStatus != 1 ) return false;

        switch( type ) {
            case SubmitType.MIX:
            case SubmitType.EVOL:
                break;
            default:
                return false;
        }

        if( info == null ) return false;

        return info.canBulkEvolve;
    }
}
