/*
 * Makes a board child into a node the player can push. Initialize creates an awake ball and a
 * button child, adds point-info and effect components to named children, and hides every effect
 * state until SetData sets the real status. A push on the button calls back into this object,
 * which passes its id to the action set with SetPushedDelegate.
 */
using System;
using UnityEngine;

public class GrowUpCharacterBoardButton : MonoBehaviour
{
	/// <summary>
	/// The side of the button's square collider in local units, on x and y.
	/// </summary>
	private const float SIZE_BOX_COLLIDER = 50f;

	public int Id
	{
		get
		{
			return m_id;
		}
	}

	private static readonly string AWAKE_PREFAB_PATH = "Prefabs/Card/CardAwakeBall";

	private static readonly string NAME_BUTTON_INFO = "REQUIRED_POINT";

	private static readonly string NAME_BUTTON_EFFECT = "BUTTON_EFFECT";

	/// <summary>
	/// This string is handed to the button as MethodToInvoke and matches the name of
	/// OnPushedGrowUpButton below. Rename both together.
	/// </summary>
	private static readonly string NAME_ON_PUSH_DELEGATE = "OnPushedGrowUpButton";

	private static readonly string NAME_BUTTON_OBJ = "Button";

	private static readonly string NAME_BUTTON_LAYER = "QuizUI";

	private static readonly Vector3 LOCALPOS_AWAKE_BALL = new Vector3(0f, 0f, -30f);

	private int m_id;

	private EX2D_Button m_button;

	private GrowUpCharacterButtonEffect m_effect;

	private GrowUpCharacterButtonPointInfo m_buttonInfo;

	private CardAwakeBall m_awakeBall;

	private Action<int> m_onPushedAction;

	/// <summary>
	/// The prefab is static, so every button shares it and it is loaded only once.
	/// </summary>
	private static GameObject awakeBallPrefab;

	public void Initialize(int id, GameObject releaseEffect)
	{
		m_id = id;
		// The prefab must be loaded before CreateObjects, because CreateAwakeBall returns null
		// without it. With a null ball, SetData throws.
		LoadAwakeBall();
		CreateObjects();
		RegisterObjects(releaseEffect);
		// All state children are hidden until SetData calls SetStatus with a real status.
		SetActiveAllButtonEffect(false);
	}

	private void CreateObjects()
	{
		m_awakeBall = CreateAwakeBall(base.transform);
		m_button = CreateEX2D_Button(base.transform, base.gameObject, NAME_ON_PUSH_DELEGATE);
	}

	private void RegisterObjects(GameObject releaseEffect)
	{
		if (m_buttonInfo == null)
		{
			m_buttonInfo = GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<GrowUpCharacterButtonPointInfo>(base.gameObject, NAME_BUTTON_INFO);
			m_buttonInfo.Initialize();
		}
		if (m_effect == null)
		{
			m_effect = GrowUpAvatarSceneViewer.SafeFindChildWithAllAndAddComponent<GrowUpCharacterButtonEffect>(base.gameObject, NAME_BUTTON_EFFECT);
			m_effect.SetGrowUpEffectPrefab(releaseEffect);
			m_effect.Initialize();
		}
	}

	public void SetPushedDelegate(Action<int> action)
	{
		m_onPushedAction = action;
	}

	private void OnPushedGrowUpButton()
	{
		// With no action set, a push does nothing.
		if (m_onPushedAction != null)
		{
			m_onPushedAction(m_id);
		}
	}

	public void SetEnable(bool flag)
	{
		m_button.ButtonEnable = flag;
	}

	public void SetData(GrowUpCharacterBoardData.Node data)
	{
		SetAwakeBallStatus(data);
		if (m_effect != null)
		{
			m_effect.SetStatus(data.status);
		}
		if (m_buttonInfo != null)
		{
			m_buttonInfo.SetStatus(data.status);
			m_buttonInfo.SetPoint(data.requiredPoint);
		}
	}

	private void SetAwakeBallStatus(GrowUpCharacterBoardData.Node data)
	{
		if (data.iconType == GrowUpCharacterBoardData.Node.IconType.HIDE)
		{
			// A hidden icon turns the ball object off. Otherwise the ball shows the node's skill,
			// marked active only when the node is COMPLETE.
			m_awakeBall.gameObject.SetActive(false);
		}
		else
		{
			m_awakeBall.SetBall(data.growUpNodeData, data.status == GrowUpCharacterBoardData.Node.Status.COMPLETE);
		}
	}

	public float PlayGrowUpEffect()
	{
		if (m_effect == null)
		{
			return 0f;
		}
		return m_effect.PlayGrowUpEffect();
	}

	/// <summary>
	/// The null check covers a named child that was not found.
	/// </summary>
	private void SetActiveAllButtonEffect(bool isActive)
	{
		if (!(m_effect == null))
		{
			m_effect.SetActiveAll(isActive);
		}
	}

	private static void LoadAwakeBall()
	{
		if (!(awakeBallPrefab != null))
		{
			awakeBallPrefab = Resources.Load<GameObject>(AWAKE_PREFAB_PATH);
		}
	}

	private static CardAwakeBall CreateAwakeBall(Transform parent)
	{
		if (awakeBallPrefab == null)
		{
			return null;
		}
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(awakeBallPrefab);
		gameObject.transform.parent = parent;
		// The ball sits at local z -30, in front of the node.
		gameObject.transform.localPosition = LOCALPOS_AWAKE_BALL;
		return gameObject.GetComponent<CardAwakeBall>();
	}

	private static EX2D_Button CreateEX2D_Button(Transform parent, GameObject callBackClass, string methodToInvoke)
	{
		// The new child sits at the node's origin on the named layer. It plays the Decide sound on
		// click and gets a 50 by 50 by 1 collider so it can be hit.
		GameObject gameObject = new GameObject(NAME_BUTTON_OBJ);
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.layer = LayerMask.NameToLayer(NAME_BUTTON_LAYER);
		EX2D_Button eX2D_Button = gameObject.AddComponent<EX2D_Button>();
		eX2D_Button.CallBackClass = callBackClass;
		eX2D_Button.MethodToInvoke = methodToInvoke;
		eX2D_Button.ClickSoundIndex = SoundManager.SE.Decide;
		eX2D_Button.UseClickSound = true;
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.size = new Vector3(SIZE_BOX_COLLIDER, SIZE_BOX_COLLIDER, 1f);
		return eX2D_Button;
	}
}
