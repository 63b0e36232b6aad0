/*
 * Places and animates one area icon on a map. Awake finds the info, icon and effect child roots by
 * name. SetInfo then positions the icon from its area data, records that position and scale as the
 * targets for later animation, adds an info panel for non-HQ areas and loads the icon texture. In
 * and Out tween scale and position with iTween and turn the button off while they run; their
 * completion handlers update State, and after In the button is restored. Button presses go to the
 * handler passed to SetInfo, along with the area kind and data.
 */
using UnityEngine;
using System;

public class PvnOlyArea : MonoBehaviour
{
    #region Private Member

    /// <summary>
    /// エリアアイコンZ位置.
    /// </summary>
    public const float AREA_ICON_Z = -50.0f;

    [SerializeField]
	private exSprite sprite_icon = null;
	[SerializeField]
	private exSprite sprite_name = null;

	[SerializeField]
	private EX2D_Button button_icon = null;
	[SerializeField]
	private Renderer icon_renderer = null;
	
	/// エリア引数
	private int	m_index;
	private PvnOlyEvAreaData m_data;

	/// ボタンが押された際に飛ぶデリゲート.
	private Action<PvnOlyConsts.AreaKind, PvnOlyEvAreaData> m_onPressHandle;

	private State m_state = State.None;

	private Transform	m_infoRoot;
	private Transform	m_iconRoot;
	private Transform	m_effectRoot;

	private readonly string[] AREA_SPRITE_NAMES = new string[] {
		"harbor",		// 魔都
		"royal_capital",	// 王都
		"forest",		// 森の都
		"water",		// 水の都
		"thunder",		// 雷の都
		"church",		// 教会の街
		"orlandi",		// オルランディ
		"ayutara",		// アユタラ
	};

	private readonly string AREA_SPRITE_SUFFIX_ON = "_on";
	private readonly string AREA_SPRITE_SUFFIX_OFF = "_off";

	private readonly string HQ_SPRITE_NAME = "raid_on";

	private Vector3 m_orgPos = Vector3.zero;
	private Vector3 m_orgScale = Vector3.one;

	private static readonly string ROOT_INFO_NAME	= "INFO_ROOT";
	private static readonly string ROOT_ICON_NAME	= "ICON_ROOT";
	private static readonly string ROOT_EFFECT_NAME	= "EFFECT_ROOT";

	#endregion

	// ------------------------------------------------------------------------
	// public
	// ------------------------------------------------------------------------

	public PvnOlyConsts.AreaKind Kind { get; private set; }
	public bool IsHQ { get; private set; }
	public bool IsEnable { get; private set; }

	private void Awake() {
		this.Kind = PvnOlyConsts.AreaKind.Normal;
		this.IsHQ = false;
		this.IsEnable = false;
		this.m_infoRoot = gameObject.transform.FindChild(ROOT_INFO_NAME);
		this.m_iconRoot = gameObject.transform.FindChild(ROOT_ICON_NAME);
		this.m_effectRoot = gameObject.transform.FindChild(ROOT_EFFECT_NAME);
	}

	// エリアのスクリプがセットされた
	public void SetInfo(int index, PvnOlyConsts.AreaKind kind, PvnOlyEvAreaData data, Action<PvnOlyConsts.AreaKind, PvnOlyEvAreaData> onPressHandle, Action onEndSetup, bool isHide = false) {
		this.m_state = State.None;
		this.m_index = index;
		this.m_data = data;
		this.m_onPressHandle = onPressHandle;
		this.Kind = kind;
		this.IsHQ = (this.Kind == PvnOlyConsts.AreaKind.HQ);
		// HQ areas are always enabled; other areas are enabled only when data.rule is zero or
		// more.
		this.IsEnable = this.IsHQ || (!this.IsHQ && data.rule >= 0);

		gameObject.transform.localPosition = new Vector3((float)this.m_data.x, (float)this.m_data.y, AREA_ICON_Z);
		// These are recorded before the optional hide below, so In later scales the icon back to
		// its real size rather than to zero.
		this.m_orgPos = base.transform.localPosition;
		this.m_orgScale = base.transform.localScale;

		this.SetupInformation();

		if (isHide) {
			base.transform.localScale = Vector3.zero;
		}

		this.SetButtonEnable(this.IsEnable);

		string[] path = new string[] {
			PvnOlyUtils.GetAreaIconPath(data.iconImage),
		};

		NetworkRequestManager manager = NetworkRequestManager.GetInstance();
		// onEndSetup runs only when the request succeeds and returns at least one texture; a
		// negative result or an empty array skips it.
		manager.requestImagesByPath(path, delegate(int result, Texture2D[] texList) {
			if( result < 0 ) {
				return;
			}
			if (texList.Length > 0) {

				this.icon_renderer.material.mainTexture = texList[0];

				if (onEndSetup != null) {
					onEndSetup();
				}
			}
		}
		);
	}

	/// 情報表示のセットアップ.
	private void SetupInformation() {
		// HQ areas get no info panel, and a missing INFO_ROOT child also skips it.
		if (!this.IsHQ && this.m_infoRoot != null) {
			GameObject objInfo = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/PvnOly/PvnOlyAreaInfo"));
			if (objInfo != null) {
				Transform t = objInfo.transform;
				t.parent = this.m_infoRoot;
				t.localPosition = Vector3.zero;
				PvnOlyAreaInfo component = objInfo.GetComponent<PvnOlyAreaInfo>();
				if (component != null) {
					component.SetInfo(this.m_data);
				}
			}
		}
	}

	/// ボタンが押されたときに飛ぶやつ
	private void OnPressedButton(EX2D_Button button)
	{
		if (this.m_onPressHandle != null) {
			this.m_onPressHandle(this.Kind, this.m_data);
		}
	}

	public void SetButtonEnable(bool isEnable) {
		if (this.button_icon != null) {
			this.button_icon.ButtonEnable = isEnable;
		}
	}

	public void In(float sec, float delay=0) {
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale",m_orgScale,
			"islocal", true,
			"delay", delay,
			"time",sec,
			"easetype",iTween.EaseType.easeOutSine,
			"oncomplete","OnEndIn",
			"oncompletetarget",gameObject));

		// The icon starts 100 units below its original position, so MoveTo lifts it back into
		// place while the scale grows.
		base.transform.localPosition = m_orgPos + Vector3.down * 100.0f;

		iTween.MoveTo(gameObject, iTween.Hash(
			"position", m_orgPos,
			"islocal", true,
			"delay", delay,
			"time",sec,
			"easetype",iTween.EaseType.easeOutBack));

		// The button stays off until OnEndIn restores it from IsEnable.
		this.SetButtonEnable(false);

		this.m_state = State.In;
	}

	private void OnEndIn() {
		this.SetButtonEnable(this.IsEnable);
		this.m_state = State.Main;
	}

	public void Out(float sec, float delay=0) {
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"islocal", true,
			"delay", delay,
			"time",sec,
			"easetype",iTween.EaseType.easeOutBack,
			"oncomplete","OnEndOut",
			"oncompletetarget",gameObject));

		// OnEndOut does not turn the button back on, so after Out it stays off until
		// SetButtonEnable or In is called.
		this.SetButtonEnable(false);

		this.m_state = State.Out;
	}

	private void OnEndOut() {
		this.m_state = State.None;
	}

	/// <summary>
	/// The state is None before SetInfo and after Out finishes, In or Out while a tween runs, and
	/// Main once In completes.
	/// </summary>
	private enum State {
		None,
		In,
		Main,
		Out,
	}
}
