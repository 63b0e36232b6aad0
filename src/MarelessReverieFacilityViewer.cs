/*
 * Drives the facility screen: finds child objects by name, makes a second board for swap
 * animations, and passes model values to the footer controllers and boards. SetInfo must come
 * before Initialize, since Initialize reads the model to set up the weapon icons, boards and memo.
 * The two boards alternate: m_isActiveSubBoard says which one is showing, SwapBoard fills the
 * hidden one and animates between them, and the flag flips when the animation ends. Weapon icons
 * are moved with iTween coroutines, and memo textures arrive through a callback registered with
 * the model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarelessReverieFacilityViewer : MonoBehaviour
{
    private static readonly Vector3 LOCAL_POS_RETURN_BUTTON = new Vector3(-180.0f, 300.0f, -10.0f);

    private static readonly string NAME_COMMENT_TEXT_OBJECT = "COMMENT_TEXT";
    private static readonly string NAME_RULE_BUTTON = "RULE_BUTTON";
    private static readonly string NAME_SHOP_BUTTON = "SHOP_BUTTON";
    private static readonly string NAME_POINT_TEXT = "TOTAL_POINT_TEXT";
    private static readonly string NAME_FOOTER_OBJECT = "FOOTER";
    private static readonly string NAME_BOARD_OBJECT = "AVATAR_BOARD";
    private static readonly string SUB_BOARD_NAME = "AVATAR_SUB_BOARD";
    private static readonly string NAME_MEMO = "MEMO";
    private static readonly string WEAPON_PREFIX = "WEAPON_ICON_";
    /// <summary>
    /// Hidden and shown local positions of a weapon icon; a swap moves icons between x = 550 and x
    /// = 170 at the same y.
    /// </summary>
    private static readonly Vector3 WEAPON_ICON_DEFAULTPOSITION = new Vector3(550.0f,129.0f,0.0f);
    private static readonly Vector3 WWEPON_ICON_SHOW_POSITION = new Vector3(170.0f, 129.0f, 0.0f);

    private MarelessReverieFacilityModel m_facilityModel;
    private exSprite m_commentTextImage;
    private GrowUpCharacterBoard m_mainBoard;
    private GrowUpCharacterBoard m_subBoard;
    private EX2D_Button m_ruleButton;
    private EX2D_Button m_mainBoardShopButton;
    private EX2D_Button m_subBoardShopButton;
    private List<exSpriteFont> m_scorePoint;
    private Renderer m_memoRenderer;
    private Dictionary<int,GameObject> m_weaponList;
    private GrowUpCharacterBigIconController m_bigIconController;
    private GrowUpCharacterChangeButtonController m_changeButtonController;
    /// <summary>
    /// False means the main board is the one showing; SwapAnimation flips it after each swap.
    /// </summary>
    private bool m_isActiveSubBoard;
    private int m_animationButtonId;
    private Action m_onCompleteGrowUpAnimation;

    /// <summary>
    /// Must be called before Initialize, which reads the model.
    /// </summary>
    public void SetInfo(MarelessReverieFacilityModel sceneModel)
    {
        m_facilityModel = sceneModel;
    }

    /// <summary>
    /// Order matters: the objects must be registered before the parts are initialized, and the memo
    /// renderer must be found before a texture is applied.
    /// </summary>
    public void Initialize()
    {
        AlignReturnButtonPosition();
        RegisterObjects();
        InitializePartsObjects();
        SetUpMemoTexture();
    }

    /// <summary>戻るボタンの位置調整</summary>
    private void AlignReturnButtonPosition()
    {
        EL_Singleton<EventExpansionSceneManager>.GetInstance().SetReturnButtonLocalPosition(LOCAL_POS_RETURN_BUTTON);
    }

    /// <summary>
    /// viewRootからオブジェクトの参照を持ってくる
    /// </summary>
    private void RegisterObjects()
    {
        // Each lookup runs only while its field is still null, so a repeated Initialize does not
        // search again or add another component.
        if (m_mainBoard == null)
        {
            GetBoardAndCreateSubBoard(out m_mainBoard, out m_subBoard);
        }

        // フッタ
        if (m_bigIconController == null)
        {
            m_bigIconController = SafeFindChildWithAllAndAddComponent<GrowUpCharacterBigIconController>(gameObject,
                NAME_FOOTER_OBJECT);
        }

        // フッタ
        if (m_changeButtonController == null)
        {
            m_changeButtonController = SafeFindChildWithAllAndAddComponent<GrowUpCharacterChangeButtonController>(
                gameObject, NAME_FOOTER_OBJECT);
        }

        // ルールボタン
        if (m_ruleButton == null)
        {
            m_ruleButton = SafeFindChildWithAllAndGetComponent<EX2D_Button>(gameObject, NAME_RULE_BUTTON);
        }

        // メインボードのショップボタン
        if (m_mainBoardShopButton == null)
        {
            // Both shop buttons are searched under the boards, so this requires
            // GetBoardAndCreateSubBoard to have found the main board.
            m_mainBoardShopButton =
                SafeFindChildWithAllAndGetComponent<EX2D_Button>(m_mainBoard.gameObject, NAME_SHOP_BUTTON);
        }

        // サブボードのショップボタン
        if (m_subBoardShopButton == null)
        {
            m_subBoardShopButton =
                SafeFindChildWithAllAndGetComponent<EX2D_Button>(m_subBoard.gameObject, NAME_SHOP_BUTTON);
        }

        // ゾビ掘りメモ
        if (m_memoRenderer == null)
        {
            m_memoRenderer = SafeFindChildWithAllAndGetComponent<Renderer>(gameObject, NAME_MEMO);
        }

        if (m_scorePoint == null)
        {
            m_scorePoint = new List<exSpriteFont>();
            // Collects every score text named TOTAL_POINT_TEXT; by default GetComponentsInChildren
            // skips inactive children, so texts under inactive objects are not updated by
            // SetScore.
            exSpriteFont[] sprites = GetComponentsInChildren<exSpriteFont>();
            if (sprites != null && sprites.Length > 0)
            {
                int spritesCount = sprites.Length;
                for (int i = 0; i < spritesCount; i++)
                {
                    if (NAME_POINT_TEXT.Equals(sprites[i].name))
                    {
                        m_scorePoint.Add(sprites[i]);
                    }
                }
            }
        }
		
        if (m_weaponList == null)
        {
			int characterCount = m_facilityModel.GetCharacterCount();
            m_weaponList = new Dictionary<int, GameObject>();
            // Icons are named WEAPON_ICON_1 up to the character count and stored under that
            // 1-based number; icon 1 stays where the scene places it, and the others move to the
            // hidden position. Each icon that is found is activated.
            for( int i = 1; i <= characterCount; ++i)
            {
                GameObject weapon = GameObjectExtension.FindChildWithAll(gameObject, WEAPON_PREFIX + i);
                if(weapon == null)
                {
                    continue;
                }
                if(i != 1)
                {
                    weapon.transform.localPosition = WEAPON_ICON_DEFAULTPOSITION;
                }
                weapon.SetActive(true);
                m_weaponList.Add(i,weapon);
            }
        }
    }

    //boardを取得してコピーサブを生成する
    private void GetBoardAndCreateSubBoard(out GrowUpCharacterBoard mainBoard, out GrowUpCharacterBoard subBoard)
    {
        mainBoard = null;
        subBoard = null;

        // ボード
        GameObject mainBoardObject = GameObjectExtension.FindChildWithAll(gameObject, NAME_BOARD_OBJECT);
        if (mainBoardObject == null)
        {
            return;
        }
        
        // The board component is added before cloning, so Instantiate copies it and GetComponent
        // on the clone finds the sub board's own instance.
        mainBoard = mainBoardObject.AddComponent<GrowUpCharacterBoard>();

        // 入れ替えアニメーション用のサブボード
        GameObject subBoardObject = (GameObject)Instantiate(mainBoardObject);
        subBoard = subBoardObject.GetComponent<GrowUpCharacterBoard>();
        subBoardObject.transform.parent = mainBoard.transform.parent;
        // The copy shares the main board's parent and sits 650 units to its right, e.g. a main
        // board at (0, 0, 0) gives a sub board at (650, 0, 0).
        subBoardObject.transform.localPosition = mainBoard.transform.localPosition + Vector3.right * 650.0f;
        subBoardObject.name = SUB_BOARD_NAME;
    }

    /// <summary>
    /// 部品のオブジェクトの初期化
    /// </summary>
    private void InitializePartsObjects()
    {
        var characterIdList = m_facilityModel.CreateCharacterIdList();
        // Both boards start with the selected character's board data, so either one can be shown
        // first.
        GrowUpCharacterBoardData boardData = m_facilityModel.GetBoardData(m_facilityModel.GetCurrentCharacterId());
        m_bigIconController.Initialize(characterIdList);
        m_changeButtonController.Initialize(characterIdList);
        var releaseEffectDictionary = m_facilityModel.GetReleaseEffectDictionary();
        m_mainBoard.Initialize(boardData, releaseEffectDictionary);
        m_subBoard.Initialize(boardData, releaseEffectDictionary);
        m_subBoard.transform.localScale = Vector3.one; // 初期値は1だがわかりやすく。
    }

    private void SetUpMemoTexture()
    {
        // The callback is registered first so a download finishing later updates the memo, and any
        // texture already downloaded is applied at once.
        m_facilityModel.SetOnChangedMemoTexture(SetMemoTexture);
        Texture2D texture = m_facilityModel.GetMemoTexture(m_facilityModel.GetCurrentCharacterId());
        SetMemoTexture(texture);
    }

    /// <summary>
    /// 画面の更新(ボードを入れ替える時以外は呼ばれない)
    /// </summary>
    public void UpdateView()
    {
        // Refreshes the selection, the active change buttons and the score; the boards are updated
        // separately through UpdateBoard or SwapBoard.
        var characterIdList = m_facilityModel.CreateCharacterIdList();
        var characterActiveIdList = m_facilityModel.CreateActiveCharacterIdList();
        int currentCharacterId = m_facilityModel.GetCurrentCharacterId();
        m_bigIconController.ChangeSelectCharacter(currentCharacterId);
        m_changeButtonController.SetActiveCharacters(characterActiveIdList);
        m_changeButtonController.ChangeSelectCharacter(currentCharacterId);
        SetScore(m_facilityModel.GetCurrentPoint());
    }

    /// <summary>
    /// ゾビ掘り完了演出の再生
    /// </summary>
    public void PlayCompleteEffect()
    {
        // プレハブがないなら終了
        GameObject prefab = m_facilityModel.GetCompleteEffectPrefab();
        if (prefab == null)
        {
            return;
        }

        // The instance is placed at the viewer's local origin and no reference is kept, so this
        // viewer never removes it.
        GameObject instance = (GameObject)Instantiate(prefab);

        instance.transform.parent = transform;
        instance.transform.localPosition = Vector3.zero;
    }

    public void SetMemoTexture(Texture2D texture)
    {
        // The texture is assigned even when null, but the memo object is only activated for a
        // non-null texture and is never deactivated here.
        Utils.SetRendererMainTexture(m_memoRenderer, texture);

        if (texture == null)
        {
            return;
        }

        m_memoRenderer.gameObject.SetActive( true );
    }

    /// <summary>
    /// 強化/戻るボタンの強制非アクティブ
    /// </summary>
    public void SetEnableAllButtons(bool enable)
    {
        // Both boards and both shop buttons are toggled, whichever board is showing.
        m_changeButtonController.SetButtonEnable(enable);
        m_ruleButton.ButtonEnable = enable;
        m_mainBoardShopButton.ButtonEnable = enable;
        m_subBoardShopButton.ButtonEnable = enable;
        m_mainBoard.SetButtonEnable(enable);
        m_subBoard.SetButtonEnable(enable);
    }

    // **static関数**
    public static T SafeFindChildWithAllAndGetComponent<T>(GameObject obj, string key) where T : Component
    {
        GameObject goalObject = GameObjectExtension.FindChildWithAll(obj, key);
        if (goalObject == null)
        {
            return null;
        }
        return goalObject.GetComponent<T>();
    }

    /// <summary>
    /// Adds a new component on every call, which is why RegisterObjects calls it only while the
    /// field is null.
    /// </summary>
    public static T SafeFindChildWithAllAndAddComponent<T>(GameObject obj, string key) where T : Component
    {
        GameObject goalObject = GameObjectExtension.FindChildWithAll(obj, key);
        if (goalObject == null)
        {
            return null;
        }
        return goalObject.AddComponent<T>();
    }

    // **setter**
    public void SetOnPushedCharacterChangeButton(Action<int> action)
    {
        m_changeButtonController.SetOnPushedAction(action);
    }

    public void SetOnPushedGrowUpButton(Action<int> action)
    {
        // Set on both boards because either one can be the active board after a swap.
        m_mainBoard.SetOnPushedGrowUpButtonAction(action);
        m_subBoard.SetOnPushedGrowUpButtonAction(action);
    }

    /// <summary>武器のアニメーションを再生</summary>
    public Coroutine ChangeWeapon(int currentId,int nextId)
    {
        List<Coroutine> waitList = new List<Coroutine>();
        GameObject currentWeapon;
        // Lookups use the 1-based icon numbers from RegisterObjects, so the ids passed in must
        // match those numbers.
        m_weaponList.TryGetValue(currentId,out currentWeapon);

        GameObject nextWeapon;
        m_weaponList.TryGetValue(nextId, out nextWeapon);


        return StartCoroutine(_ChangeWeapon(currentWeapon, nextWeapon));
    }

    /// <summary>武器のアニメーション(コルーチン)</summary>
    private IEnumerator _ChangeWeapon(GameObject currentWeapon, GameObject nextWeapon)
    {
        // Timeline: the next icon snaps to the hidden position, the current icon slides there over
        // 0.1 s, the next icon then moves in to x = 170 starting 0.42 s in, and the coroutine ends
        // after another 0.1 s, about 0.52 s in all.
        float moveTime = 0.1f;
        
        nextWeapon.transform.localPosition = WEAPON_ICON_DEFAULTPOSITION;
        iTween.MoveTo (
            currentWeapon,
            iTween.Hash (
                "time", moveTime,
                "x", WEAPON_ICON_DEFAULTPOSITION.x,
                "y", WEAPON_ICON_DEFAULTPOSITION.y,
                "easeType", iTween.EaseType.linear,
                "loopType", iTween.LoopType.none,
                "isLocal", true));
        
        yield return new WaitForSeconds(0.42f);

        iTween.MoveTo(
            nextWeapon,
            iTween.Hash(
                "time", moveTime,
                "x", WWEPON_ICON_SHOW_POSITION.x,
                "y", WWEPON_ICON_SHOW_POSITION.y,
                "easeType", iTween.EaseType.linear,
                "loopType", iTween.LoopType.none,
                "isLocal", true));

        // Waits for the last move to finish so that a caller yielding on the returned Coroutine
        // resumes once the icon is in place.
        yield return new WaitForSeconds(moveTime);
    }

    #region ボードのアクティブ関係

    private GrowUpCharacterBoard GetActiveBoard()
    {
        if (m_isActiveSubBoard)
        {
            return m_subBoard;
        }

        return m_mainBoard;
    }

    /// <summary>
    /// Returns the board that is not showing, the one SwapBoard fills before animating.
    /// </summary>
    private GrowUpCharacterBoard GetInActiveBoard()
    {
        if (!m_isActiveSubBoard)
        {
            return m_subBoard;
        }

        return m_mainBoard;
    }

    #endregion

    #region ボードの更新

    public void UpdateBoard(GrowUpCharacterBoardData boardData)
    {
        GrowUpCharacterBoard activeBoard = GetActiveBoard();
        // Updates only the board that is showing; the hidden one gets fresh data on the next
        // SwapBoard.
        activeBoard.UpdateBoard(boardData);
    }

    /// <summary>
    /// アクティブボードとインアクティブボードの入れ替え
    /// </summary>
    /// <param name="boardData">表示するキャラクターのDictionary</param>
    /// <param name="currentCharacterId">入れ替え前のキャラクターID</param>
    /// <param name="nextCharacterId">入れ替え後のキャラクターID</param>
    public Coroutine SwapBoard(GrowUpCharacterBoardData boardData, int currentCharacterId, int nextCharacterId)
    {
        GrowUpCharacterBoard inActiveBoard = GetInActiveBoard();
        // The hidden board is filled before the animation starts, so it already shows the new
        // character when it opens.
        inActiveBoard.UpdateBoard(boardData);
        return StartCoroutine(SwapAnimation(currentCharacterId, nextCharacterId));
    }

    #endregion

    #region ボードの入れ替えアニメーション

    private IEnumerator SwapAnimation(int currentCharacterId, int nextCharacterId)
    {
        // The showing board closes fully before the hidden one opens; each step is yielded in
        // turn.
        yield return GetActiveBoard().Close(currentCharacterId, nextCharacterId);
        yield return GetInActiveBoard().Open(currentCharacterId, nextCharacterId);
        // The flag flips only after both steps finish, so GetActiveBoard still returns the old
        // board while the swap is running.
        m_isActiveSubBoard = !m_isActiveSubBoard;
    }

    #endregion

    #region ボードの成長演出

    /// <summary>
    /// 演出再生
    /// </summary>
    /// <param name="buttonId">成長段階</param>
    /// <param name="onComplete">演出完了時のコールバック</param>
    public void PlayGrowUpAnimation(int buttonId, Action onComplete)
    {
        StartCoroutine(GrowUpAnimationCoroutine(buttonId, onComplete));
    }

    private IEnumerator GrowUpAnimationCoroutine(int buttonId, Action onComplete)
    {
        // Waits for the number of seconds returned by PlayGrowUpEffect before running the
        // completion callback.
        yield return new WaitForSeconds(GetActiveBoard().PlayGrowUpEffect(buttonId));
        onComplete.SafeInvoke();
    }

    #endregion

    #region 温泉ゾビ掘りポイントの更新

    public void SetScore(int score)
    {
        if (m_scorePoint == null || m_scorePoint.Count == 0)
        {
            return;
        }
        
        int count = m_scorePoint.Count;
        for( int i = 0; i < count; i++)
        {
            // The "#,0" format adds the current culture's group separators and shows at least one
            // digit, e.g. 1234567 becomes "1,234,567" under an English culture and 0 becomes "0".
            m_scorePoint[i].text = string.Format("{0:#,0}", score);
        }
    }

    #endregion
}
