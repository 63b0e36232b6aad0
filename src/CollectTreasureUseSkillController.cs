using UnityEngine;

/// <summary>
/// トレジャー収集(集めた数でサポータースキルを使う)イベントのクエスト中コントローラ.
/// イベントUIアセットに初動ボタン(CollectTreasureUseSkillButton)を付け, 所持数を表示する.
/// </summary>
public class CollectTreasureUseSkillController : QuestEventControllerBase
{
    private CollectTreasureUseSkillData m_ctusData = null;
    private CollectTreasureUseSkillButton m_button = null;

    /// <summary>
    /// 所持数などのデータ.
    /// </summary>
    public CollectTreasureUseSkillData ctusData
    {
        get { return m_ctusData; }
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Initialize( CollectTreasureUseSkillData data, string assetName, int itemType )
    {
        // The data is stored before the asset lookup, so ctusData is set even when the UI is
        // missing and m_button stays null.
        m_ctusData = data;

        Object uiObj = EL_Singleton<BattleBundleManager>.GetInstance().GetEventUIResource( "uip_", assetName );
        if ( uiObj == null ) {
            return;
        }
        GameObject obj = Instantiate( uiObj ) as GameObject;
        obj.transform.parent = this.transform;
        Utils.InitTransform( obj.transform );

        m_button = obj.AddComponent<CollectTreasureUseSkillButton>();
        m_button.Init( this, itemType );
        // The count is shown immediately, without animation, from the initial value.
        m_button.FixDisplayCountFont( data.currentParam );
    }

    /// <summary>
    /// ビューモード変更(クエスト/バトル).
    /// </summary>
    public override void ChangeViewMode( VIEW_MODE mode )
    {
        if ( m_button != null ) {
            m_button.ChangeViewMode( mode );
            m_button.SetDisplayCount( m_ctusData.currentParam );
            // The button is enabled only in battle with at least one collected item; other modes
            // and a zero count disable it.
            m_button.SetupEnableButton( mode == VIEW_MODE.BATTLE && m_ctusData.currentParam > 0 );
        }
    }
}
