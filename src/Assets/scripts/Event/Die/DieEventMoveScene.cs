/*
 * Runs a one-shot scene object that lets the player open a move dialog and then leaves with a
 * fade-out. Setup stores the headquarters data and end callback, removes the bottom menu and sets
 * WAIT_DOWNLOAD. Until Setup is called, the state stays NONE and Update does nothing. On the next
 * Update it fades in and spawns the dialog. The back button (only in MAIN) and either dialog
 * result go through _End, which fades out, reports BACK and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DieEventMoveScene : EL_Singleton<DieEventMoveScene>
{
	public enum State
	{
		NONE,
		WAIT_DOWNLOAD,
		MAIN,
		MOVING,
		END,
	}

	public enum EndResult
	{
		BACK,
	}

	#region Inspector parameters
	[SerializeField] private GameObject m_MoveDialogRoot = null;
	#endregion

	#region Private parameters
	private State m_state { get; set; }
	private DieEventHQData m_hqData { get; set; }
	private Action<EndResult> m_onEnd { get; set; }

	#endregion

	#region Instance methods
	
	protected override void Initialize ()
	{}

	public void Setup(DieEventHQData hqData, Action<EndResult> onEnd)
	{
		m_hqData = hqData;
		
		EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
		
		m_onEnd = onEnd;
		m_state = State.WAIT_DOWNLOAD;
	}
	#endregion

	#region Callbacks
	private void Update()
	{
		switch (m_state) {
		case State.NONE:
			break;

		// Runs for only one frame: switching to MAIN at once stops the fade-in and dialog creation
		// from repeating. If the dialog cannot be made, the state still becomes MAIN, so back
		// still works.
		case State.WAIT_DOWNLOAD:
			{
				EL_Singleton<FaderManager>.GetInstance ().FadeIn_Master (null);
				_CreateMoveDialog();
				m_state = State.MAIN;
			}
			break;

		case State.MAIN:
			break;

		case State.MOVING:
			break;

		case State.END:
			break;
		}
	}

	private void OnDestroy()
	{}

	private void OnPressedBack()
	{
		if (m_state != State.MAIN) {
			return;
		}
		
		_End (EndResult.BACK);
	}
	#endregion

	#region Privete methods
	private void _CreateMoveDialog()
	{
		if (m_MoveDialogRoot == null) {
			return;
		}

		if (m_hqData == null || m_hqData.teamList == null) {
			return;
		}
		
		GameObject prefab = (GameObject)GameObject.Instantiate (Resources.Load ("Prefabs/Event/Die/DieEventMoveDialog"));
		Transform tr = prefab.transform;
		tr.parent = m_MoveDialogRoot.transform;
		tr.localPosition = Vector3.zero;
		
		DieEventMoveDialog ctrl = prefab.GetComponent<DieEventMoveDialog> ();
		if (ctrl == null) {
			return;
		}

		// The dialog gets its own copy of the team list, so adding or removing entries there
		// leaves m_hqData.teamList unchanged.
		ctrl.Setup (new List<DieEventTeamData>(m_hqData.teamList),
		            false,
		            1,
					m_hqData.teamId,
					null,
		            delegate(DieEventMoveDialog.EndResult endResult) {
			switch (endResult) {
			// Both dialog outcomes end the scene with the same BACK result.
			case DieEventMoveDialog.EndResult.MOVE:
			case DieEventMoveDialog.EndResult.BACK:
				_End (EndResult.BACK);
				break;
			}
		});
	}

	private void _End(EndResult result)
	{
        // Setting END before the fade lets OnPressedBack ignore presses made during the fade-out.
        m_state = State.END;
		EL_Singleton<FaderManager>.GetInstance ().FadeOut_Master (delegate() {
			if (m_onEnd != null) {
				m_onEnd(result);
			}
			// Destroyed only after the callback runs, once the fade-out has finished.
			GameObject.Destroy (this.gameObject);
		});
	}
	#endregion
}
