/*
 * Wires a rule-page button inside a given object so that a press during genre selection opens the
 * rule page named in the stored rule data inside a notification view.
 */
using System;



public class IngameRuleController : QuestEventControllerBase
{
	private IngameRuleData m_data;

	public IngameRuleController()
	{
	}

	public void SetUp(IngameRuleData data, UnityEngine.GameObject collbackObj)
	{
		this.m_data = data;

		EX2D_Button eX2DButton = collbackObj.GetComponentInChildren<EX2D_Button>();
		if (eX2DButton != null)
		{
			eX2DButton.CallBackClass = collbackObj;
			// The handler is named only by this string, so renaming OnPressedRulePageButton needs
			// this string changed too.
			eX2DButton.MethodToInvoke = "OnPressedRulePageButton";
		}
	}

	private void OnPressedRulePageButton()
	{
		QuizManager instance = EL_Singleton<QuizManager>.GetInstance();
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();

		if (instance == null)
		{
			return;
		}

		if (deckManager == null)
		{
			return;
		}

		// In any state other than genre selection, or when either manager is missing, the press is
		// ignored.
		if (instance.GetState() != QuizManager.State.GenreSelect)
		{
			return;
		}

		var obj = UnityEngine.Resources.Load("Prefabs/System/Notification");
		UnityEngine.Object.Instantiate(obj);

		string url = AbstractNetworkAction.HOST + this.m_data.rulePage;
		EL_Singleton<NotificationManager>.GetInstance().Open(url, this.m_data.ruletitle, true);
	}
}
