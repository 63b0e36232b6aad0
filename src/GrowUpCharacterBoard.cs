/*
 * Builds a board by adding button and circuit components to children named by node id. UpdateBoard
 * pushes each node's state into them, and Close and Open slide the board off screen and back with
 * iTween. Initialize must run before the other calls, because the button and circuit lists start
 * null. One flag, m_isAnimating, is shared by Close and Open, so only one slide runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrowUpCharacterBoard : MonoBehaviour
{
	private const int MIN_CIRCUIT_INDEX = 1;

	private const int MAX_CIRCUIT_INDEX = 10;

	private const int MIN_BUTTON_INDEX = 1;

	private const int MAX_BUTTON_INDEX = 10;

	private static readonly string NAME_CHARACTOR_SPRITE = "CHARACTOR_BIG_ICON";

	private static readonly string NAME_CIRCUIT_PART = "CIRCUIT_";

	private static readonly string NAME_LINES_PARENT = "CIRCUITS";

	private static readonly string NAME_GROW_UP_BUTTON_PART = "GROW_UP_BUTTON_";

	private static readonly Vector3 ANIMATION_MAX_VALUE = new Vector3(1f, 1f, 1f);

	private static readonly Vector3 ANIMATION_MID_VALUE = new Vector3(1f, 0.01f, 1f);

	private static readonly Vector3 ANIMATION_MIN_VALUE = new Vector3(0f, 0.01f, 1f);

	/// <summary>
	/// These are the local x positions the board slides to or from, 650 units left or right of the
	/// origin.
	/// </summary>
	private static readonly Vector3 BOARD_LEFT_POSITION = new Vector3(-650f, 0f, 0f);

	private static readonly Vector3 BOARD_RIGHT_POSITION = new Vector3(650f, 0f, 0f);

	/// <summary>
	/// The length of each slide in seconds, used for both the tween and the wait that clears
	/// m_isAnimating.
	/// </summary>
	private static readonly float ANIMATION_TIME = 0.2f;

	private static readonly float ANIMATION_SPEED = 10f;

	private exSprite m_charactorSprite;

	private List<GrowUpCharacterBoardButton> m_growUpCharacterButtonList;

	private List<GrowUpCharacterBoardCircuit> m_circuitList;

	/// <summary>
	/// Set when Close or Open starts a slide and cleared when its coroutine ends. While it is set,
	/// both methods return null instead of starting another slide.
	/// </summary>
	private bool m_isAnimating;

	private bool m_isAnimationPartRunning;

	public void Initialize(GrowUpCharacterBoardData boardData, Dictionary<string, GameObject> releaseEffectDictionary)
	{
		RegisterObjects(boardData, releaseEffectDictionary);
	}

	private void RegisterObjects(GrowUpCharacterBoardData boardData, Dictionary<string, GameObject> releaseEffectDictionary)
	{
		List<int> nodeIdList = boardData.GetNodeIdList();
		// Both lists are built only once, so a second Initialize does not add components again.
		if (m_growUpCharacterButtonList == null)
		{
			m_growUpCharacterButtonList = InitializeAndGetGrowUpButtonListInChildren(boardData.nodeList, releaseEffectDictionary);
		}
		if (m_circuitList == null)
		{
			m_circuitList = InitializeAndGetCircuitListInChildren(nodeIdList);
		}
	}

	private List<GrowUpCharacterBoardButton> InitializeAndGetGrowUpButtonListInChildren(List<GrowUpCharacterBoardData.Node> nodeList, Dictionary<string, GameObject> releaseEffectDictionary)
	{
		int count = nodeList.Count;
		List<GrowUpCharacterBoardButton> list = new List<GrowUpCharacterBoardButton>(count);
		for (int i = 0; i < count; i++)
		{
			GrowUpCharacterBoardData.Node node = nodeList[i];
			int id = node.id;
			GameObject gameObject = base.gameObject.FindChildWithAll(NAME_GROW_UP_BUTTON_PART + id);
			// A node whose child is missing is skipped, so this list can be shorter than nodeList.
			if (!(gameObject == null))
			{
				GrowUpCharacterBoardButton growUpCharacterBoardButton = gameObject.AddComponent<GrowUpCharacterBoardButton>();
				GameObject releaseEffect;
				// An effect name with no entry in the dictionary leaves releaseEffect null.
				// PlayGrowUpEffect then spawns nothing and returns 0.
				releaseEffectDictionary.TryGetValue(node.releaseEffectName, out releaseEffect);
				growUpCharacterBoardButton.Initialize(id, releaseEffect);
				list.Add(growUpCharacterBoardButton);
			}
		}
		return list;
	}

	private List<GrowUpCharacterBoardCircuit> InitializeAndGetCircuitListInChildren(List<int> nodeIdList)
	{
		int count = nodeIdList.Count;
		List<GrowUpCharacterBoardCircuit> list = new List<GrowUpCharacterBoardCircuit>(count);
		for (int i = 0; i < count; i++)
		{
			int num = nodeIdList[i];
			GameObject gameObject = base.gameObject.FindChildWithAll(NAME_CIRCUIT_PART + num);
			if (!(gameObject == null))
			{
				GrowUpCharacterBoardCircuit growUpCharacterBoardCircuit = gameObject.AddComponent<GrowUpCharacterBoardCircuit>();
				// The id is set before Initialize. Until then Id stays -1 and matches no node in
				// UpdateBoard.
				growUpCharacterBoardCircuit.SetInfo(num);
				growUpCharacterBoardCircuit.Initialize();
				list.Add(growUpCharacterBoardCircuit);
			}
		}
		return list;
	}

	/// <summary>
	/// Every button gets the same action, called with that button's node id. Called before
	/// Initialize, it does nothing.
	/// </summary>
	public void SetOnPushedGrowUpButtonAction(Action<int> action)
	{
		if (m_growUpCharacterButtonList != null && m_growUpCharacterButtonList.Count != 0)
		{
			int count = m_growUpCharacterButtonList.Count;
			for (int i = 0; i < count; i++)
			{
				m_growUpCharacterButtonList[i].SetPushedDelegate(action);
			}
		}
	}

	/// <summary>
	/// Buttons and circuits are found by node id. Every node must have both registered, because the
	/// results of Find are used without a null check.
	/// </summary>
	public void UpdateBoard(GrowUpCharacterBoardData boardData)
	{
		List<GrowUpCharacterBoardData.Node> nodeList = boardData.nodeList;
		int count = nodeList.Count;
		for (int i = 0; i < count; i++)
		{
			GrowUpCharacterBoardData.Node node = nodeList[i];
			GrowUpCharacterBoardButton growUpCharacterBoardButton = m_growUpCharacterButtonList.Find(delegate(GrowUpCharacterBoardButton button)
			{
				return button.Id == node.id;
			});
			GrowUpCharacterBoardCircuit growUpCharacterBoardCircuit = m_circuitList.Find(delegate(GrowUpCharacterBoardCircuit circuit)
			{
				return circuit.Id == node.id;
			});
			growUpCharacterBoardButton.SetData(node);
			// A circuit's lines are lit only when its node is COMPLETE. LOCK and ACTIVE both turn
			// them off.
			growUpCharacterBoardCircuit.SetActive(node.status == GrowUpCharacterBoardData.Node.Status.COMPLETE);
		}
	}

	/// <summary>
	/// Returns the seconds the caller should wait for the release effect, or 0 if no button has
	/// this id.
	/// </summary>
	public float PlayGrowUpEffect(int buttonId)
	{
		GrowUpCharacterBoardButton growUpCharacterBoardButton = m_growUpCharacterButtonList.Find(delegate(GrowUpCharacterBoardButton b)
		{
			return b.Id == buttonId;
		});
		if (growUpCharacterBoardButton == null)
		{
			return 0f;
		}
		return growUpCharacterBoardButton.PlayGrowUpEffect();
	}

	public void SetButtonEnable(bool enable)
	{
		if (m_growUpCharacterButtonList != null && m_growUpCharacterButtonList.Count != 0)
		{
			int count = m_growUpCharacterButtonList.Count;
			for (int i = 0; i < count; i++)
			{
				m_growUpCharacterButtonList[i].SetEnable(enable);
			}
		}
	}

	public Coroutine Close(int currentCharacterId, int nextCharacterId)
	{
		if (m_isAnimating)
		{
			// A null result means the caller has nothing to yield on and does not wait.
			return null;
		}
		// The slide direction depends on the order of the ids. For example, going from 3 to 5,
		// Close moves to -650 and Open then starts at +650, so both boards travel left. Going from
		// 5 to 3 reverses both.
		Vector3 targetPosition = ((currentCharacterId < nextCharacterId) ? BOARD_LEFT_POSITION : BOARD_RIGHT_POSITION);
		m_isAnimating = true;
		return StartCoroutine(MoveOut(targetPosition));
	}

	private IEnumerator MoveOut(Vector3 targetPosition)
	{
		// Only x and y are tweened, in local space and at linear speed, while z keeps its value.
		// The wait is the same length as the tween, so the flag clears when the move ends.
		iTween.MoveTo(base.gameObject, iTween.Hash("time", ANIMATION_TIME, "x", targetPosition.x, "y", targetPosition.y, "easeType", iTween.EaseType.linear, "loopType", iTween.LoopType.none, "isLocal", true));
		yield return new WaitForSeconds(ANIMATION_TIME);
		m_isAnimating = false;
	}

	public Coroutine Open(int currentCharacterId, int nextCharacterId)
	{
		if (m_isAnimating)
		{
			return null;
		}
		Vector3 startPosition = ((currentCharacterId < nextCharacterId) ? BOARD_RIGHT_POSITION : BOARD_LEFT_POSITION);
		m_isAnimating = true;
		return StartCoroutine(MoveIn(startPosition));
	}

	private IEnumerator MoveIn(Vector3 startPosition)
	{
		// The board jumps to the off-screen side first, so the tween brings it in to the local
		// origin.
		base.transform.localPosition = startPosition;
		iTween.MoveTo(base.gameObject, iTween.Hash("time", ANIMATION_TIME, "x", 0f, "y", 0f, "easeType", iTween.EaseType.linear, "loopType", iTween.LoopType.none, "isLocal", true));
		yield return new WaitForSeconds(ANIMATION_TIME);
		m_isAnimating = false;
	}
}
