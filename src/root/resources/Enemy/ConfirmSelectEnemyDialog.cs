/*
 * Shows the confirmation dialog for selecting an enemy. It has a header, a next-action analysis
 * block with an Analyze3 skill ball, and a bottom confirm message. InstantiateAndInitialize loads
 * the prefab, parents it under the GuiManager, and registers the close callback and auto-destroy
 * flag on DialogManager before calling SetDialogInfo. SetDialogInfo switches the buttons by type
 * and then handles only the SELECT_ENEMY_VIEW pattern. The text helpers hide any label whose
 * string is empty.
 */
using UnityEngine;

public class ConfirmSelectEnemyDialog : DialogBase
{
    private static readonly string DIALOG_PREFAB_PATH = "Prefabs/System/Dialog/ConfirmSelectEnemyDialog";
    private static readonly string EVENT_HAGAN4_ENEMY_DETIAL_NEXT_ACTION = "EVENT_HAGAN4_ENEMY_DETIAL_NEXT_ACTION";
    private static readonly string DISABLE_ANALYZE3_SHOW_TEXT = "DISABLE_ANALYZE3_SHOW_TEXT";

    #region Unity Inspector Property
    [SerializeField] private GameObject m_collider;
    [SerializeField] private GameObject m_buttonYes;
    [SerializeField] private GameObject m_buttonNo;
    [SerializeField] private GameObject m_buttonOK;
    [SerializeField] private GameObject m_headerBG;
    [SerializeField] private SysFontText m_header;
    [SerializeField] private CardAwakeBall m_analyzeInfoAwakeBall; //! 解析(ボール)
    [SerializeField] private SysFontText m_analyzeInfoDetailTitle; //! 解析(詳細表示タイトル)
    [SerializeField] private SysFontText m_analyzeInfoDetailText; //! 解析(詳細表示テキスト)
    [SerializeField] private SysFontText m_analyzeInfoNoAwake; //! 解析(未覚醒テキスト)
    [SerializeField] private SysFontText m_confirmText; //! 確認メッセージ
    #endregion

    /// <summary>
    /// Sets the dialog info.
    /// </summary>
    /// <param name="dialogInfo">Dialog info.</param>
    public override void SetDialogInfo(DialogInfo dialogInfo)
    {
        base.SetDialogInfo(dialogInfo);

        // Buttons are switched before the pattern check, so they are set even when the pattern
        // then destroys the dialog.
        SwitchButtons(dialogInfo.Type);

        DialogInfo.DialogPattern pattern = dialogInfo.Pattern;
        switch (pattern)
        {
        case DialogInfo.DialogPattern.SELECT_ENEMY_VIEW:
            SetDialogInfoForSelectEnemyView(
                dialogInfo.Header,
                dialogInfo.Text,
                dialogInfo.TextBottom,
                dialogInfo.enemy,
                dialogInfo.analyzeState
                );
            break;
        default:
            Object.Destroy(this.gameObject);
            break;
        }
    }

    public void SetDialogInfoForSelectEnemyView(string headerText, string text, string textBottom ,Enemy enemy, DeckManager.DeckAnalyzeState analyzeState)
    {
        InitializeHeader(headerText);
        SetupEnemyAnalyzeInfo(enemy, text, analyzeState);
        SetText(m_confirmText, textBottom);
    }
    
    private void InitializeHeader(string text)
    {
        // The header background is hidden for an empty header or a missing header label; an empty
        // header leaves m_header itself untouched.
        if (string.IsNullOrEmpty(text))
        {
            SetActiveObjecet(m_headerBG, false);
            return;
        }

        if(m_header == null)
        {
            SetActiveObjecet(m_headerBG, false);
            return;
        }


        SetActiveObjecet(m_headerBG, true);
        SetText(m_header, text);
    }
    
    /// <summary>
    /// 敵の解析情報をセットアップ
    /// </summary>
    /// <param name="enemy"></param>
    /// <param name="analyzeState"></param>
    private void SetupEnemyAnalyzeInfo(Enemy enemy, string text, DeckManager.DeckAnalyzeState analyzeState)
    {
        SetAnalyzeInfoAwakeBall();
        SetText(m_analyzeInfoDetailTitle, GameString.GetString(EVENT_HAGAN4_ENEMY_DETIAL_NEXT_ACTION));

        // With next-action analysis, the enemy's next attack is shown and the not-awakened label
        // is hidden. Without it, a disabled-analysis string is shown and the passed text goes into
        // the not-awakened label, which SetText hides when that text is empty.
        if (analyzeState.analyzeNextAction == true)
        {
            SetText(m_analyzeInfoDetailText, enemy.GetNextAttack());
            SetActiveObjecet(m_analyzeInfoNoAwake.gameObject, false);
        }
        else
        {
            SetText(m_analyzeInfoDetailText, GameString.GetString(DISABLE_ANALYZE3_SHOW_TEXT));
            SetText(m_analyzeInfoNoAwake, text);
        }
    }

    /// <summary>
    /// 敵の解析用スキルボールをセットアップ
    /// </summary>
    private void SetAnalyzeInfoAwakeBall()
    {
        if (m_analyzeInfoAwakeBall == null)
        {
            return;
        }

        m_analyzeInfoAwakeBall.SetBall(SkillData.AwakeType.Analyze3, true);
        m_analyzeInfoAwakeBall.gameObject.SetActive(true);
    }


    /// <summary>
    /// A null label is ignored; an empty string hides the label instead of clearing it, and
    /// non-empty text shows it.
    /// </summary>
    private static void SetText(SysFontText obj, string text)
    {
        if (obj == null)
        {
            return;
        }

        if(string.IsNullOrEmpty(text))
        {
            obj.gameObject.SetActive(false);
            return;
        }

        obj.Text = text;
        obj.gameObject.SetActive(true);
    }
    #region Control Functions
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Types other than 1 or 2 leave all three buttons hidden.
    /// </summary>
    private void SwitchButtons(int type)
    {
        SetActiveAllButtons(false);

        switch (type)
        {
            // 【OK】のみ
            case 1:
                SetActiveObjecet(m_buttonOK, true);
                break;
            // 【はい】【名鑑に戻る】の2択
            case 2:
                SetActiveObjecet(m_buttonYes, true);
                SetActiveObjecet(m_buttonNo, true);
                break;
        }
    }

    private void SetActiveAllButtons(bool isActive)
    {
        SetActiveObjecet(m_buttonYes, isActive);
        SetActiveObjecet(m_buttonNo, isActive);
        SetActiveObjecet(m_buttonOK, isActive);
    }
    #endregion

    #region Callback Functions
    /// <summary>
    /// Presses count only in STATE_WAIT or STATE_OPEN; OK and Yes close with 1, and No closes with
    /// 0.
    /// </summary>
    private void OnOKButtonPressed(EX2D_Button button)
    {
        if (state == STATE_WAIT ||
            state == STATE_OPEN)
        {
            Close(1);
        }
    }

    private void OnYesButtonPressed(EX2D_Button button)
    {
        if (state == STATE_WAIT ||
            state == STATE_OPEN)
        {
            Close(1);
        }
    }

    private void OnNoButtonPressed(EX2D_Button button)
    {
        if (state == STATE_WAIT ||
            state == STATE_OPEN)
        {
            Close(0);
        }
    }

    #endregion

    /// <summary>
    /// Instantiates the and initialize.
    /// </summary>
    /// <returns>The and initialize.</returns>
    /// <param name="localPosition">Local position.</param>
    /// <param name="onClosedDelegate">On closed delegate.</param>
    /// <param name="dialogInfo">Dialog info.</param>
    /// <param name="autoDestroy">If set to <c>true</c> auto destroy.</param>
    public static ConfirmSelectEnemyDialog InstantiateAndInitialize(
        Vector3 localPosition,
        System.Action<int> onClosedDelegate,
        DialogInfo dialogInfo,
        bool autoDestroy = true)
    {
        // When the prefab cannot be loaded, the callback receives 2, distinct from the 0 and 1
        // close results, and null is returned.
        GameObject dialogObject = InstantiateDialog();

        if (dialogObject == null)
        {
            if (onClosedDelegate != null)
            {
                onClosedDelegate(2);
            }

            return null;
        }

        dialogObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
        dialogObject.transform.localPosition = localPosition;

        // Registered before SetDialogInfo, which may itself destroy the dialog for an unexpected
        // pattern.
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(onClosedDelegate);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(autoDestroy);

        ConfirmSelectEnemyDialog dialog = dialogObject.GetComponent<ConfirmSelectEnemyDialog>();
        dialog.SetDialogInfo(dialogInfo);

        return dialog;
    }
    
    /// <summary>
    /// Returns null when no prefab exists at the path.
    /// </summary>
    public static GameObject InstantiateDialog()
    {
        GameObject prefab = Resources.Load<GameObject>(DIALOG_PREFAB_PATH);

        if (prefab == null)
        {
            return null;
        }

        return (GameObject)Instantiate(prefab);
    }

    /// <summary>
    /// Null-tolerant, so missing inspector references are skipped silently.
    /// </summary>
    private static void SetActiveObjecet(GameObject obj, bool isActive)
    {
        if (obj == null)
        {
            return;
        }

        obj.SetActive(isActive);
    }
}
