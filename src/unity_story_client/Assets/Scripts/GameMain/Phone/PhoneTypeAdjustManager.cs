/*
 * Answers screen-shape layout questions: UI root offsets, supporter Gatlin UI positions, camera
 * values and the fill-in-blank bars. Position queries start from a base vector and add an upward
 * offset chosen by IsScreenType9_16 and IsScreenTypeIPhoneX, and co-op 2P play takes its own
 * Gatlin positions. As written, the iPhoneX check returns false, and the fill-in-blank, camera and
 * offset methods return their input, zero or false without changing anything. Results therefore
 * depend only on the Android screen type and the co-op flag. The two GUI toggle methods report
 * whether the object they drive is held.
 */
using UnityEngine;


public class PhoneTypeAdjustManager : EL_Singleton<PhoneTypeAdjustManager>
{
    private FillInBlank m_fillInBlank = null;
    private IPhoneXDebug m_iPhoneXDebug = null;

	private static readonly float ADD_FOV_IPHONEX = 10.0f;
	private readonly float ADD_COOP2P_TURN_LIST_Y = 85.0f;
    private readonly float ADD_BATTLE_UI_ANCHOR_Y_IPHONEX = -50f;

    // それぞれのスクリーンタイプごとでUIP_Rootポジションを変更する。
    private readonly float ADD_UIP_Y_FOR_SCREEN_TYPE_9_16 = 24.0f;
    private readonly float ADD_UIP_Y_FOR_SCREEN_TYPE_IPHONEX = 55.0f;

    /// <summary>
    /// Base UI root position that GetUIPDefaultPosition runs through GetUIPPosition.
    /// </summary>
    private readonly Vector3 COMMON_UIP_ROOT_POS = new Vector3(0, 2000, 0);

    // それぞれのスクリーンタイプごとで支援ガトリンのUIP位置を調整する。
    private readonly Vector3 SUPPORTER_GATLIN_UI_POS = new Vector3(-65, 348, -100);
    /// <summary>
    /// The 9:16 variant lifts y by 27 to 375, and the iPhoneX variant below lifts it by 55 to 403;
    /// z stays at -100 in the non-co-op variants.
    /// </summary>
    private readonly Vector3 SUPPORTER_GATLIN_UI_POS_SCREEN_9_16 = new Vector3(-65, 348 + 27, -100);
    private readonly Vector3 SUPPORTER_GATLIN_UI_POS_SCREEN_IPHONEX = new Vector3(-65, 348 + 55, -100);
    private readonly Vector3 SUPPORTER_GATLIN_UI_POS_COOP2P = new Vector3(4f, 355f, -100);
    private readonly Vector3 SUPPORTER_GATLIN_UI_POS_COOP2P_IPHONEX = new Vector3(4f, 355f + 55, -100);

    protected override void Initialize()
	{
	}

    private bool IsScreenType9_16()
    {
        // Returns true only for the Android type named AndroidScreenType_16_9; any other value
        // counts as not 9:16.
        if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
        {
            return true;
        }

        return false;
    }

    private bool IsScreenTypeIPhoneX()
    {
        return false;
    }

    public void InitFillInBlankByScene( GameManager.SceneState targetScene )
	{
	}

    public void SetFillInBlankActive(bool isActive)
    {
    }

    public void SetFillInBlankActiveOnlyTopImage(bool isActive)
    {
    }

    public void SetFillInBlankActiveOnlyBottomImage(bool isActive)
    {
    }

	public bool IsFillInBlankAdjustByScene( GameManager.SceneState targetScene )
	{
		return false;
	}

	public bool IsFillInBlankAdjustZPositionByScene( GameManager.SceneState targetScene ){
		return false;
	}

	public void HideFillInBlankByScene( GameManager.SceneState targetScene )
	{
	}

    public void HideUpperFillInBlankByScene( GameManager.SceneState targetScene )
    {
    }
    
    private void HideUpperFillInBlank( GameManager.SceneState targetScene )
	{
	}

    public float GetUnderFillInBlankHeight()
    {
        return 0;
    }

    public void SetUnderFillInBlankLayer( string layer )
    {
    }

    public void ResetUnderFillInBlankLayer( string layer )
    {
    }

    public void ResetFillInBlankPosToCurrent()
    {
        // 現在のシーンへとFillInBlanckをポジションをリセットする関数。
        InitFillInBlankByScene(GameManager.GetInstance().GetCurrentScene());
    }

    public void SetFillInBlankInFrontZPositionForShout(bool isLow = false, bool isForceLowPosY = false)
    {
    }

    public void SetFillInBlankInFrontZPositionForWorldEffect()
    {
    }

    /// <summary>
    /// Gives back the caller's default unchanged, so the skill camera keeps its own orthographic
    /// size ratio.
    /// </summary>
    public float GetSkillCameraUiFrameOutOrthographicSizeRatio(float defaultValue)
    {
        return defaultValue;
    }

    public void ResetFillInBlankZPosition()
    {
    }

	public void AdjustBattleCameraFov(ref Camera battleCaera, ref Camera mapCamera)
	{
	}

	/// <summary>
	/// Returns 0, so any field-of-view adjustment a caller adds with it has no effect.
	/// </summary>
	public static float GetAdjustFov(){
			return 0.0f;
	}

    public Vector3 GetReverseBattleUiPosVector()
    {
        return Vector3.zero;
    }

    public void ResetFillInBlankImageYPosition()
    {
    }

    public float GetCoop2PTurnListY()
    {
        return 0.0f;
    }

    public Vector3 GetBattleUiAnchorPos()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// The 9:16 check is tested first, so it takes priority if both checks hold; e.g. the base (0,
    /// 2000, 0) on that screen becomes (0, 2024, 0), and on other screens the base is returned
    /// unchanged.
    /// </summary>
    public Vector3 GetUIPPosition(Vector3 basePos)
    {
        if(IsScreenType9_16())
        {
            return basePos + Vector3.up * ADD_UIP_Y_FOR_SCREEN_TYPE_9_16;
        }

        if(IsScreenTypeIPhoneX())
        {
            return basePos + Vector3.up * ADD_UIP_Y_FOR_SCREEN_TYPE_IPHONEX;
        }

        return basePos;
    }

    /// <summary>
    /// UIRootのデフォルトポジションをこの関数から返す関数.
    /// </summary>
    /// <returns></returns>
    public Vector3 GetUIPDefaultPosition()
    {
        return GetUIPPosition(COMMON_UIP_ROOT_POS);
    }

    /// <summary>
    /// Co-op 2P gets (4, 355, -100) on 9:16 and on default screens alike; single play gets (-65,
    /// 375, -100) on 9:16 and (-65, 348, -100) otherwise.
    /// </summary>
    public Vector3 GetUIPPositionForGatlin()
    {
        if(IsScreenType9_16())
        {
            if(GameManager.GetInstance().IsCoop2P())
                return SUPPORTER_GATLIN_UI_POS_COOP2P;
            return SUPPORTER_GATLIN_UI_POS_SCREEN_9_16;
        }

        if(IsScreenTypeIPhoneX())
        {
            if(GameManager.GetInstance().IsCoop2P())
                return SUPPORTER_GATLIN_UI_POS_COOP2P_IPHONEX;
            return SUPPORTER_GATLIN_UI_POS_SCREEN_IPHONEX;
        }

        if(GameManager.GetInstance().IsCoop2P())
            return SUPPORTER_GATLIN_UI_POS_COOP2P;
        return SUPPORTER_GATLIN_UI_POS;
    }

    public Vector3 GetNavigatorPos(Vector3 navigatorLocalPos)
    {
        return navigatorLocalPos;
    }

    public Vector3 GetDieEventAreaFramePos(Vector3 frameLocalPos)
    {
        return frameLocalPos;
    }

    public void CreateIPhoneXDebugFrame()
    {
    }

    /// <summary>
    /// Returns false without drawing anything while no debug frame reference is held; otherwise it
    /// draws the toggle and returns true, so a caller can tell whether the switch was shown.
    /// </summary>
    public bool GUIDebugToggleSwitchIPhoneXSafeAreaImage(Rect rect)
    {
        // すでにCreateしているかの真偽
        if(m_iPhoneXDebug == null)
        {
            return false;
        }

        m_iPhoneXDebug.GUIDebugToggleSwitch(rect);

        return true;
    }

    public bool GUIDebugToggleSwitchFillInBlank(Rect rect)
    {
        // すでにCreateしているかの真偽
        if(m_fillInBlank == null)
        {
            return false;
        }

        // Reads the current active state first so the toggle starts from it, then writes back
        // whatever the user sets.
        var active = m_fillInBlank.gameObject.activeSelf;
        active = GUI.Toggle(rect, active, "iPhoneX FillInBlank");
        m_fillInBlank.gameObject.SetActive(active);
        return true;
    }
}
