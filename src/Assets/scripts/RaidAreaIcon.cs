/*
 * Selectable raid-area icon. Initialize stores the category, boss id and click handler, sizes the
 * sprite and collider to the texture, places the shadow and adds a button. It also starts a
 * looping bob animation. The button reaches OnClick by method name; OnClick blocks bosses whose
 * group has isInvalidApkVer set and otherwise passes this icon to the handler. EnableTouch and
 * DisableTouch need Initialize first, because m_Button is created there.
 */
using UnityEngine;


/// <summary>
/// レイドエリアの選択アイコン.
/// </summary>
public class RaidAreaIcon : MonoBehaviour {

	public enum CATEGORY
	{
		NORMAL,
		JOIN_ROOM,
	}

	/// <summary>
	/// クリックアイコン.
	/// </summary>
	/// <param name="icon">選択されたアイコン</param>
	public delegate void OnClickIcon(RaidAreaIcon icon);

	/// <summary>
	/// ボタン.
	/// </summary>
	private EX2D_Button m_Button;

	/// <summary>
	/// クリックアイコンデリゲート.
	/// </summary>
	private OnClickIcon m_OnClickIcon;

	/// <summary>
	/// カテゴリ.
	/// </summary>
	public CATEGORY Category
	{
		get; private set;
	}

	/// <summary>
	/// ボスID.
	/// </summary>
	public int BossId
	{
		get; private set;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="texture">テクスチャ.</param>
	public void Initialize(CATEGORY category, int bossId, Texture2D texture, OnClickIcon onClickIcon = null)
	{
		Category       = category;
		BossId         = bossId;
		m_OnClickIcon  = onClickIcon;

		//-----補正座標...-----
		exSprite sprite = this.GetComponent<exSprite>();
		// With a null texture the sprite keeps its existing material texture and size.
		if(sprite != null && texture != null) {
			sprite.renderer.material.mainTexture = texture;
			sprite.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			sprite.customSize = true;
			sprite.width      = (float)texture.width;
			sprite.height     = (float)texture.height;
			sprite.Commit();
		}
		BoxCollider collider = this.GetComponent<BoxCollider>();
		// The collider takes the sprite's width and height but keeps its own depth, so the touch
		// area matches the visible image.
		if(collider != null && sprite != null) {
			Vector3 size = new Vector3(sprite.width, sprite.height, collider.size.z);
			collider.size = size;
		}
		//----------

		//影も表示位置に合わせて移動しておく
		GameObject shadowObj = this.gameObject.FindChildWithAll("Shadow", true);
		if( shadowObj != null ) {
			// The shadow sits half the sprite height below the centre; for example a height of 120
			// places it at y -60.
			shadowObj.transform.localPosition = new Vector3(0f, ( (-sprite.height) * 0.5f), 0f);
		}

		// ボタン初期化
		InitializeButton();

		// 移動アニメーションの設定
		StartTweenAnimation();
	}

	private void InitializeButton()
	{
		// The button is added at run time and reaches OnClick by the string name, so renaming
		// OnClick stops clicks from arriving.
		m_Button = this.gameObject.AddComponent<EX2D_Button>();
		m_Button.CallBackClass		= this.gameObject;
		m_Button.MethodToInvoke		= "OnClick";
		m_Button.UseClickSound		= true;
		m_Button.ButtonFlashAction	= true;
	}

	/// <summary>
	/// 移動アニメーションのスタート.
	/// </summary>
	private void StartTweenAnimation()
	{
		// ふわふわ動くアニメーション
		iTween.MoveBy(this.gameObject, iTween.Hash(
			"y", 5f,
			"isLocal", true,
			"loopType", iTween.LoopType.pingPong,
			"easeType", iTween.EaseType.easeInOutCubic
		));
	}

	/// <summary>
	/// タッチ許可.
	/// </summary>
	public void EnableTouch() {
		m_Button.ButtonEnable = true;
	}

	/// <summary>
	/// タッチ禁止.
	/// </summary>
	public void DisableTouch() {
		m_Button.ButtonEnable = false;
	}

	/// <summary>
	/// クリック処理.
	/// </summary>
	private void OnClick()
	{
		// A BossId of 0 skips the version check and always reaches the handler.
		if(BossId != 0) {
			RaidAreaData.BossGroup bg = EL_Singleton<RaidAreaDataHolder>.I.GetBossGroupByID(BossId);
			if(bg.isInvalidApkVer) {
				Utils.ShowInvalidVersionDialog( GameString.GetString("RAID_ICON_ERROR_VERSION"), null );
				return;
			}
		}
		// The handler is optional; without one a click does nothing beyond the version check.
		if(m_OnClickIcon != null) {
			m_OnClickIcon(this);
		}
	}
}
