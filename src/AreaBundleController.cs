/*
 * Caches the named parts of an area's object hierarchy and uses them to fit the area background to
 * the UI camera and drive it. Awake finds the animation root, background, effect root, config root
 * and two map locators by fixed child names. isVerticalMapSetting both checks that the locators
 * and UI camera exist and refreshes the camera's top-left and bottom-right world corners, which
 * the scaling, swipe-bound and clamping code read. AdjustVerticalMapScale rescales and shifts the
 * background, and AdjustVerticalSwipe then derives vertical swipe limits from the resulting
 * locator positions and hands them to the swipe controller. Other members restart the opening
 * animation, toggle effects by stage progress and pass a default background position to the area
 * manager.
 */
using UnityEngine;

/// <summary>
/// エリア全体のGameObject階層を取得して、ゲーム全体側から参照できる
/// 値、オブジェクトを掴んで置くクラス
/// </summary>
public class AreaBundleController : MonoBehaviour {

	public void AdjustVerticalMapScale(SwipeType swipeType)
	{
		if (isVerticalMapSetting() == false)
		{
			return;
		}
		
		// Ratio of the camera's left edge to the top-left locator's world x. For example, a camera
		// edge at -3.2 and a locator at -2.0 give 1.6, so the background grows until the locator
		// reaches the screen edge.
		float scrollMapScale = m_WorldPosLT.x / this.m_locatorLT.transform.position.x;
		
		Vector3 scale = m_bgObject.transform.localScale;
		Vector3 position = m_bgObject.transform.localPosition;
		
		// Records the anchor locator's world y before scaling, so the shift that scaling causes
		// can be measured and undone afterwards.
		float ymove = 0;
		if (swipeType == SwipeType.SwipeTypeTopToBottom)
		{
			ymove = m_locatorLT.transform.position.y;
			
		}
		else if(swipeType == SwipeType.SwipeTypeBottomToTop)
		{
			ymove = m_locatorRB.transform.position.y;
			
		}
		
		// Only x and y are scaled; z keeps its original scale.
		m_bgObject.transform.localScale = new Vector3(scale.x * scrollMapScale, scale.y * scrollMapScale, scale.z);
		
		// Scale調整後のLocator位置からスムーズに始められるように調整
		float diffySt = 0;
		if (swipeType == SwipeType.SwipeTypeTopToBottom)
		{
			// After scaling, the locator has moved by this amount. For example, top-left at y 2.0
			// before and 2.5 after gives 0.5, which is subtracted from the background's local y.
			diffySt = m_locatorLT.transform.position.y - ymove;
		}
		else if(swipeType == SwipeType.SwipeTypeBottomToTop)
		{
			diffySt = m_locatorRB.transform.position.y - ymove;
		}
		// Kept so callers can read the shift through DiffHeight.
		m_diffHeight = diffySt;
		
		// Scale比例Position移動
		m_bgObject.transform.localPosition = new Vector3(position.x * scrollMapScale, position.y - diffySt, position.z);

		//スケールを調整したらInitialBGPositionを更新
		this.m_InitialBGPosition = m_bgObject.transform.localPosition;
	}

	//Scale調整後のスワイプ領域を計算
	//SwipeControllerにはSetSwipeInfoしか提供していないのでTopToBottom以外には未対応
	public void AdjustVerticalSwipe(SwipeType swipeType)
	{
		// Returns early without locators or a UI camera; a successful check also refreshes
		// m_WorldPosLT and m_WorldPosRB used below.
		if (isVerticalMapSetting() == false)
		{
			return;
		}
		// The parent object is the one being swiped, so the limits are offsets around its current
		// local y.
		Vector3 swipeTargetPos = this.gameObject.transform.parent.gameObject.transform.localPosition;
		// How far the bottom-right locator lies below the camera's bottom edge, never negative.
		// For example, a camera bottom at -5 and a locator at -7 give 2, so with the parent at y 0
		// the upper limit is 2.
		float diffy = Mathf.Max( (m_WorldPosRB.y - m_locatorRB.transform.position.y), 0);
		m_PosMax = new Vector2(0, diffy + swipeTargetPos.y);
		
		// Mirror of the above for the top edge: how far the top-left locator rises above the
		// camera top gives the distance the parent may move down.
		float diffy2 = Mathf.Max( (m_locatorLT.transform.position.y - m_WorldPosLT.y), 0);
		m_PosMin = new Vector2(0, -diffy2 + swipeTargetPos.y);
		
		// The hard limits are set equal to the soft bounds, so no extra range beyond them is
		// passed in.
		EX2D_SwipeController.SwipeInfo swipeInfo = new EX2D_SwipeController.SwipeInfo();
		swipeInfo.target = this.gameObject.transform.parent.gameObject;
		swipeInfo.pos_max = m_PosMax;
		swipeInfo.pos_max_limit = m_PosMax;
		swipeInfo.pos_min = m_PosMin;
		swipeInfo.pos_min_limit = m_PosMin;
		// Swiping is restricted to the Y axis.
		swipeInfo.type = EX2D_SwipeController.SwipeInfo.TYPE.Y;
		
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeInfo);
	}

	/// <summary>
	/// 矢印の状態の更新
	/// </summary>
	public void SetArrowActive(GameObject BG, GameObject arrow_top, GameObject arrow_bottom)
	{
		// Each arrow is hidden once the background sits at that bound, within CompFloat's
		// tolerance, and shown otherwise.
		arrow_top.SetActive(!CompFloat( BG.transform.localPosition.y, m_PosMax.y));
		arrow_bottom.SetActive(!CompFloat( BG.transform.localPosition.y, m_PosMin.y));
	}

	/// <summary>
	/// float誤差を鑑みて、浮動小数点数の比較。
	/// </summary>
	private bool CompFloat(float a, float b)
	{
		// Absolute tolerance of 0.00001, independent of the values' size.
		if (Mathf.Abs(a-b) < 0.00001f)
		{
			return true;
		}
		return false;
	}

	public bool isVerticalMapSetting()
	{
		// Without both locators no vertical adjustment is made, and the cached world corners are
		// left unchanged.
		if (m_locatorLT == null || m_locatorRB == null)
		{
			// 現状調整を行わない仕様としている
			return false;
		}
		
		if (EL_Singleton<GameManager>.GetInstance().UICamera == null)
		{
			return false;
		}
		
		// スクロール下限・スクロール上限位置取得
		Camera uiCamera = EL_Singleton<GameManager>.GetInstance().UICamera;
		// Viewport (0,1) is the top-left and (1,0) the bottom-right corner, taken at the near clip
		// plane.
		m_WorldPosLT = uiCamera.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, uiCamera.nearClipPlane));
		m_WorldPosRB = uiCamera.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, uiCamera.nearClipPlane));
		return true;
	}

	public Vector3 ClampBackgroundRect(Vector3 position, bool isHorizontal)
	{
		// Starts from zero, so any axis that is not clamped below comes back as 0, including z.
		Vector3 res = Vector3.zero;
		
		if (isHorizontal)
		{
			// Horizontal clamping uses a fixed ±240 range regardless of camera or locators.
			res.x = Mathf.Clamp(position.x, -240f, 240f);
		}
		else// isVertical
		{
			// With a locator missing, y stays 0.
			if (this.m_locatorRB == null || this.m_locatorLT == null)
			{
				// LocatorがNull => マップ画像のScale調整をしない仕様の場合
			}	
			else
			{
				Vector3 swipeTargetPos = this.gameObject.transform.parent.gameObject.transform.localPosition;
				
				float ymax=0;
				// Same bounds as AdjustVerticalSwipe, but from the last cached world corners and
				// without writing m_PosMax or m_PosMin.
				float diffy = Mathf.Max( (m_WorldPosRB.y - m_locatorRB.transform.position.y), 0);
				ymax = diffy + swipeTargetPos.y;
				
				float ymin=0;
				float diffy2 = Mathf.Max( (m_locatorLT.transform.position.y - m_WorldPosLT.y), 0);
				ymin = -diffy2 + swipeTargetPos.y;		

				res.y = Mathf.Clamp(position.y, ymin, ymax);
			}
		}
		
		return res;
	}

	/// <summary>
	/// 演出オブジェクトにアニメーションコンポーネントが
	/// あると判定してよければtrueを返す
	/// </summary>
	public bool HasOpeningAnim { get { return m_openingAnim != null; } }
	public Animation OpeningAnim { get { return m_openingAnim; } }

	/// <summary>
	/// エリア背景に設定された演出開始位置を返す
	/// </summary>
	public Vector3 InitialBGPosition { get { return m_InitialBGPosition; } }

	/// <summary>
	/// エリアの背景オブジェクトを返す
	/// </summary>
	public GameObject BgObject { get { return m_bgObject; } }

	/// <summary>
	/// Scale調整時に生じた縦方向の差を返す
	/// </summary>
	public float DiffHeight { get { return m_diffHeight; } }

	private Animation m_openingAnim;
	private GameObject m_animRoot;
	private GameObject m_bgObject;
	private GameObject m_effectRoot;
	private GameObject m_configRoot;
	private GameObject m_locatorLT;
	private GameObject m_locatorRB;

	private const string KEY_NAME_ANIMATION_ROOT = "ANIM_ROOT";
	private const string KEY_NAME_BG = "BG";
	private const string KEY_NAME_EFFECT_ROOT = "EFFECT_ROOT";
	private const string KEY_NAME_CONFIG_ROOT = "CONFIG_ROOT";
	private const string KEY_NAME_MAP_LOCATOR_LT = "MAP_LOCATOR_LT";
	private const string KEY_NAME_MAP_LOCATOR_RB = "MAP_LOCATOR_RB";
	private const string KEY_NAME_CONFIG_DEFAULT_BG_POS = "DEFAULT_CAM_POS";

	void Awake()
	{
		Transform transform = this.transform;

		// Passing true includes inactive descendants, and the list also contains this object's own
		// transform. If two objects share a key name, the one visited last is kept.
		foreach (Transform children in transform.GetComponentsInChildren<Transform>(true))
		{
			string name = children.gameObject.name;
			if (name == KEY_NAME_ANIMATION_ROOT)
			{
				m_animRoot = children.gameObject;

				// May be null when the root has no Animation component, which makes HasOpeningAnim
				// false and PlayOpeningAnim do nothing.
				m_openingAnim = m_animRoot.GetComponent<Animation>();
			}
			else if (name == KEY_NAME_BG)
			{
				m_bgObject = children.gameObject;

				// The background's local position at load becomes the initial position until
				// AdjustVerticalMapScale replaces it.
				m_InitialBGPosition = m_bgObject.transform.localPosition; 
			}
			else if (name == KEY_NAME_EFFECT_ROOT)
			{
				m_effectRoot = children.gameObject;
			}
			else if (name == KEY_NAME_CONFIG_ROOT)
			{
				m_configRoot = children.gameObject;
			}
			else if (name == KEY_NAME_MAP_LOCATOR_LT)
			{
				m_locatorLT = children.gameObject;
			}
			else if (name == KEY_NAME_MAP_LOCATOR_RB)
			{
				m_locatorRB = children.gameObject;
			}
		}
		
		{
			// A new audio component is added to this object on every Awake, and its volume is
			// adjusted right away.
			VoteResultEffAudioCtrl ctrl = this.gameObject.AddComponent<VoteResultEffAudioCtrl>();
			if(ctrl != null)
				ctrl.AdjustVolume();
		}
	}

	/// <summary>
	/// 演出アニメーションを再生する
	/// データ側で設定されたアニメが設定されていない場合は
	/// 何も行わずにreturn
	/// </summary>
	public void PlayOpeningAnim()
	{
		if (m_openingAnim != null)
		{
			// Stopping first makes Play restart from the beginning even if the animation is
			// already running.
			m_openingAnim.Stop();
			m_openingAnim.Play();
		}
	}

	/// <summary>
	/// 背景座標を移動させる
	/// </summary>
	public void SetBgLocalPos(Vector2 pos)
	{
		if (m_bgObject != null)
		{
			m_bgObject.transform.localPosition = pos;
		}
	}
	/// <summary>
	/// エフェクトの表示を切り替える
	/// </summary>
	public void SetEffectActive(bool isEnable)
	{
		if (m_effectRoot != null)
		{
			m_effectRoot.SetActive(isEnable);
		}
	}

	/// <summary>
	/// Shows or hides each direct child of the effect root by comparing the number range in its
	/// name with the lowest and highest open stage indices.
	/// </summary>
	public void SetEffectActiveByProgress()
	{
		AreaManager am = EL_Singleton<AreaManager>.GetInstance();
		if (am == null)
		{
			return;
		}
		
		if (m_effectRoot == null)
		{
			return;
		}
		int min = am.GetMinOpendStageIndex();
		int max = am.GetMaxOpendStageIndex();
		for (int i = 0, childCount = m_effectRoot.transform.childCount; i < childCount; i++)
		{
			Transform child = m_effectRoot.transform.GetChild(i);
			if (child == null)
			{
				continue;
			}
			
			// Only children named with the PROG_EFF_ prefix are touched; all other children keep
			// their current active state.
			if (!child.gameObject.name.StartsWith("PROG_EFF_"))
			{
				continue;
			}
			
			// For example, "PROG_EFF_3-7" gives {"3","7"}, which is active only when 3 <= min and
			// 7 >= max. "PROG_EFF_3" gives {"3"}, which is active when 3 <= min. Any parts after
			// the second are ignored, and int.Parse throws on a part that is not a number.
			string[] numberArray = child.gameObject.name.Replace("PROG_EFF_", string.Empty).Split('-');
			bool isActive = false;
			if (numberArray.Length >1)
			{
				isActive = int.Parse(numberArray[0]) <= min && int.Parse(numberArray[1]) >= max;
			}
			else
			{
				isActive = int.Parse(numberArray[0]) <= min;
			}
			child.gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Passes the local position of each config child named DEFAULT_CAM_POS to the area manager, in
	/// child order.
	/// </summary>
	public void SetInitBGPosition()
	{
		AreaManager am = EL_Singleton<AreaManager>.GetInstance();
		if (am == null)
		{
			return;
		}
		
		if (this.m_configRoot == null)
		{
			return;
		}
		
		for (int i = 0, childCount = this.m_configRoot.transform.childCount; i < childCount; i++)
		{
			Transform child = this.m_configRoot.transform.GetChild(i);
			if (child == null)
			{
				continue;
			}
			
			if (child.gameObject.name == KEY_NAME_CONFIG_DEFAULT_BG_POS)
			{
				am.SetBGLocalPosition(child.localPosition);
			}
		}
	}
	
	/// <summary>
	/// Filled by isVerticalMapSetting; they stay zero until it succeeds.
	/// </summary>
	private Vector3 m_WorldPosLT = Vector3.zero;
	private Vector3 m_WorldPosRB = Vector3.zero;
	
	/// <summary>
	/// Assigning a Vector3 to a Vector2 drops z; both limits are written by AdjustVerticalSwipe and
	/// read by SetArrowActive.
	/// </summary>
	private Vector2 m_PosMax = Vector3.zero;
	private Vector2 m_PosMin = Vector3.zero;

	private Vector3 m_InitialBGPosition = Vector3.zero;
	private float m_diffHeight;
	
	/// <summary>
	/// Chooses which locator anchors the scale compensation in AdjustVerticalMapScale.
	/// </summary>
	public enum SwipeType
	{
		SwipeTypeTopToBottom,
		SwipeTypeBottomToTop,
	};
}
