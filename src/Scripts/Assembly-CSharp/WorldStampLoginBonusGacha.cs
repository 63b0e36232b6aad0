/*
 * Login bonus popup that offers a jump to the gacha scene. Awake attaches it under the GUI manager
 * at a fixed position and registers it with DialogManager when one exists. Initialize fills the
 * title, body and image, hiding the parts that are absent, stores the gacha info and opens the
 * window with a y-scale pop while disabling swiping for this object. OnPressGacha runs the
 * optional callback, changes scene with the stored info and re-enables the back button.
 * PlayAnimation pops the gacha button in the same way and adds an effect and a sound.
 */
using UnityEngine;

public class WorldStampLoginBonusGacha : MonoBehaviour 
{
	private const float SCALE_Y_ONE = 1f;
	private static readonly Vector3 DEFAULT_POSITION_DIALOG	= new Vector3(0, 0, -450.0f);

	const float ANIMATION_TIME = 0.20f;

	/// <summary>
	/// A y scale of 0 makes the window start flat; it then grows to 1 on y in 0.2 s.
	/// </summary>
	private static readonly Vector3 DEFAULT_SCALE_OPEN = new Vector3(1, 0, 1);

	[SerializeField]
	private GameObject m_Window;

	[SerializeField]
	private SysFontText m_Body;

	[SerializeField]
	private GameObject m_TitleRoot;

	[SerializeField]
	private SysFontText m_Title;

	[SerializeField]
	private Renderer m_ImgRenderer;

	[SerializeField]
	private GameObject m_gachaButton = null;

	private System.Action m_OnPressedOKCallback = null;
	private WorldStampLoginBonusData.LoginBonusGachaInfo m_data;

	public void Initialize(string title, string bodyText, Texture2D imgTexture, WorldStampLoginBonusData.LoginBonusGachaInfo data)
	{
		// A null or empty title hides the whole title root, not just the text.
		if (!string.IsNullOrEmpty(title))
		{
			m_Title.Text = title;
		}
		else
		{
			m_TitleRoot.SetActive(false);
		}
		m_Body.Text = bodyText;

		// Without a texture, the renderer's object is hidden instead of being left with its old
		// texture.
		if (imgTexture != null)
		{
			Utils.SetRendererMainTexture(m_ImgRenderer, imgTexture);
		}
		else
		{
			m_ImgRenderer.gameObject.SetActive(false);
		}
		m_data = data;
		Open();
	}

	public void SetOkBtnCallBack(System.Action callback)
	{
		m_OnPressedOKCallback = callback;
	}

	private void Awake()
	{
		// Awake runs when the popup is instantiated, before Initialize can be called, so it is
		// already attached when its content is filled in.
		gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		gameObject.transform.localPosition = DEFAULT_POSITION_DIALOG;

		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(gameObject);
		}
	}

	private void Open()
	{
		m_Window.transform.localScale = DEFAULT_SCALE_OPEN;
		iTween.ScaleTo( m_Window, iTween.Hash( "y", SCALE_Y_ONE, "islocal", true, "time", ANIMATION_TIME ) );

		var swipeController = EL_Singleton<EX2D_SwipeController>.GetInstance();
		swipeController.SetEnable(false, gameObject);
	}

	private void OnPressGacha()
	{
		// The callback runs before the scene change.
		if(m_OnPressedOKCallback != null)
		{
			m_OnPressedOKCallback();
		}

		EL_Singleton<GameManager>.GetInstance().ChangeSceneToGachaFromLoginBonus(m_data);

		EX2D_GUIController guiController = EL_Singleton<EX2D_GUIController>.GetInstance();
		if( guiController != null )
		{
			guiController.SetEnableBackButton(true);
		}
	}

	public void SetGachaButtonActive(bool flag)
	{
		m_gachaButton.SetActive(flag);
	}

	public void PlayAnimation()
	{
		// Starts the button flat, as Open does with the window; the effect is placed one unit back
		// on the button's local z.
		m_gachaButton.transform.localScale = DEFAULT_SCALE_OPEN;
		iTween.ScaleTo( m_gachaButton, iTween.Hash( "y", SCALE_Y_ONE, "islocal", true, "time", ANIMATION_TIME ) );

		GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quest/StagePopEffect"));
		Transform effectTransform = effect.transform;
		effectTransform.parent = m_gachaButton.transform;
		effectTransform.transform.localPosition = Vector3.back;
		effectTransform.localScale = Vector3.one;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
	}
}
