/*
 * Runs a supporter's battle action and, when its skill data asks for one, a party HP effect
 * afterwards. Setup stores the bundle controller and the parameters and registers OnSPAction as
 * the bundle's SP-action callback, so it has to come before Action, or Param stays null. Action
 * starts the virtual ActionRoutine as a coroutine after a delay. When a post-action effect is set,
 * Action wraps onEnd so that PostActionProcess runs after the routine but before the caller's
 * callback. Subclasses override ActionRoutine and reach the shared state through BundleCtrl and
 * Param.
 */
using UnityEngine;
using System.Collections;


public class SupporterActionBase : MonoBehaviour {
	
	private SupporterBundleController m_bundleCtrl = null;
	private SupporterActionParam m_param = null;


	protected SupporterBundleController BundleCtrl {
		get { return m_bundleCtrl; }
	}


	protected SupporterActionParam Param {
		get { return m_param; }
	}


	void Start () {		
	}


	/// <summary>
	/// bundleCtrl must not be null, because its SetSPActionCallback is called with no check.
	/// </summary>
	public void Setup(SupporterBundleController bundleCtrl, SupporterActionParam param) {
		m_bundleCtrl = bundleCtrl;
		m_param	     = param;
		m_bundleCtrl.SetSPActionCallback(OnSPAction);
	}


	public void Action(float delay, System.Action onEnd) {

		// Wrapping happens only when CheckNeedReturnWait finds a usable post-action type in param5
		// and a positive amount in param6. Otherwise onEnd is passed through unchanged.
		if (m_param != null && CheckNeedReturnWait()) {
			System.Action onActionEnd = () => {
				PostActionProcess ();
				if (onEnd != null) { onEnd ();}		
			};
			StartCoroutine(ActionRoutine(delay, onActionEnd));
		} else {
			StartCoroutine(ActionRoutine(delay, onEnd));
		}
	}
	
	
	protected virtual IEnumerator ActionRoutine(float delay, System.Action onEnd) {
		yield return new WaitForSeconds(delay);
		if (onEnd != null) { onEnd(); }
	}


	/// <summary>
	/// Returns false when skill data is missing, when param5 is None or Invalid, or when param6 is
	/// zero or negative. For example, param6 = 0 turns the post effect off.
	/// </summary>
	protected virtual bool CheckNeedReturnWait() {

		if (m_param == null || m_param.skillData == null) { return false; }
		Card.PostActionType postType = (Card.PostActionType)m_param.skillData.param5;
		int value = m_param.skillData.param6;
		if (postType == Card.PostActionType.None || postType == Card.PostActionType.Invalid) { return false; }
		if (value <= 0) { return false; }
		return true;
	}
	
	
	/// <summary>
	/// Checks the same conditions again. The HP reduce cases call PartyHpReduce and the recover
	/// cases call RecoverParty, each passing 2 for the Value variant and 1 for the Percentage
	/// variant. AddChain and any other type do nothing.
	/// </summary>
	protected virtual void PostActionProcess() {

		if (m_param == null || m_param.skillData == null) { return; }
		Card.PostActionType postType = (Card.PostActionType)m_param.skillData.param5;
		int value = m_param.skillData.param6;
		if (postType == Card.PostActionType.None || postType == Card.PostActionType.Invalid) { return; }
		DeckManager deckMng = EL_Singleton<DeckManager>.GetInstance();

		if (value > 0) {
			switch (postType) {
			case Card.PostActionType.HpReducePartyValue:
				deckMng.PartyHpReduce(2, value, false);
				break;
				
			case Card.PostActionType.HpReducePartyPercentage:
				deckMng.PartyHpReduce(1, value, false);
				break;
				
			case Card.PostActionType.HpRecoverPartyValue:
				deckMng.RecoverParty(2, value, 31, true);
				break;
				
			case Card.PostActionType.HpRecoverPartyPercentage:
				deckMng.RecoverParty(1, value, 31, true);
				break;

			case Card.PostActionType.AddChain:
				break;
				
			default:
				break;
			}
		}
	}
	
	
	/// <summary>
	/// Empty by default. Subclasses override it to handle the command arrays that arrive through
	/// the bundle controller's SP-action callback.
	/// </summary>
	protected virtual void OnSPAction(string[] commands) {}

}
