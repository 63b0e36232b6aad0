/*
 * Shows a login quiz result dialog with one of three panels: explanation, correct answer or miss.
 * Each shown reward gets an item cloned from a template and placed by its reward kind. A caller
 * first runs one InitializeAs* method, which sets DialogType, then calls Show. Show slides the
 * dialog to its local origin with iTween, and when the tween ends the open callback runs and the
 * OK button is registered as the back button. OnClose unregisters the button, runs the close
 * callback, then either finishes at once or slides the dialog down before the close-complete
 * callback. The callbacks set through SetOnClose and SetOncloseComplete fire once and are then
 * cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginQuizDialog : MonoBehaviour
{
	/// <summary>
	/// Chooses which panel is shown and which icon position table UpdatePositionInfo builds.
	/// </summary>
	public enum Type
	{
		EXPLAIN,
		CORRECT,
		MISS
	}

	[SerializeField] private GameObject m_panelExplain;
	[SerializeField] private SysFontText m_labelBodyExplain;
	[SerializeField] private GameObject m_panelCorrect;
	[SerializeField] private SysFontText m_labelBodyCorrect;
	[SerializeField] private GameObject m_panelMiss;
	[SerializeField] private SysFontText m_labelBodyMiss;

	/// <summary>
	/// Template that InstantiateItem clones for every shown reward; it must carry a
	/// LoginQuizDialogItem component.
	/// </summary>
	[SerializeField] private GameObject originalItem = null;

	LoginQuizDialogItem[] items;
	System.Action m_onOpenComplete;
	System.Action m_onClose;
	System.Action m_onCloseComplete;
	/// <summary>
	/// When true, OnClose skips the slide-out tween and calls OnFinishDialogAnimate(false)
	/// directly.
	/// </summary>
	bool m_isCloseImmediate = false;
	EX2D_Button m_closeButton;


	/// <summary>
	/// Maps a reward kind to a fixed local x,y for its item in the current panel; kinds missing
	/// from the map stay at the panel origin.
	/// </summary>
	Dictionary<LoginQuizRewardInfo.Reward.Kind, Vector2> m_rewardIconPosDict;

	public Type DialogType { get; private set; }

	/// <summary>
	/// Rebuilds the map from DialogType, so it must run after DialogType is set and before any
	/// InstantiateItem call; for example CORRECT puts a correct-kind item at (0,170) and a
	/// count-kind item at (-70,-130).
	/// </summary>
	private void UpdatePositionInfo()
	{
		m_rewardIconPosDict = new Dictionary<LoginQuizRewardInfo.Reward.Kind, Vector2>();
		if (DialogType == Type.EXPLAIN) {
			m_rewardIconPosDict.Add (LoginQuizRewardInfo.Reward.Kind.CORRECT, new Vector2(-70,-110));
		} 		else if (DialogType == Type.CORRECT)	{
			m_rewardIconPosDict.Add (LoginQuizRewardInfo.Reward.Kind.CORRECT, new Vector2(0,170));
			m_rewardIconPosDict.Add (LoginQuizRewardInfo.Reward.Kind.COUNT, new Vector2(-70,-130));
		} 		else if (DialogType == Type.MISS) {
			m_rewardIconPosDict.Add (LoginQuizRewardInfo.Reward.Kind.MISS, new Vector2(0,170));
		}
	}
		
	/// <summary>
	/// Sets all three panels to z -1, in front of the dialog body.
	/// </summary>
	private void Start () 
	{
		Vector3 miniStage = new Vector3(0,0,-1);
		m_panelExplain.transform.localPosition = miniStage;
		m_panelCorrect.transform.localPosition = miniStage;
		m_panelMiss.transform.localPosition = miniStage;
	}

	/// <summary>
	/// Hides all panels so only the one chosen by the caller shows, finds the OK button at
	/// "collider/ButtonOK", and keeps it out of back-button handling until the open tween finishes.
	/// </summary>
	private void Init()
	{
		m_panelExplain.SetActive(false);
		m_panelCorrect.SetActive(false);
		m_panelMiss.SetActive(false);

		m_closeButton = transform.FindChild ("collider/ButtonOK").GetComponent<EX2D_Button>();

		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( m_closeButton );
	}

	public void InitializeAsExplain(LoginQuizRewardInfo.Reward[] rewards)
	{
		Init();

		DialogType = Type.EXPLAIN;

		m_panelExplain.SetActive(true);

		m_labelBodyExplain.Text = GameString.GetString("LOGIN_QUIZ_EXPLAIN");

		UpdatePositionInfo();

		// Only CORRECT-kind rewards pass the filter; card rewards among them get their name shown
		// below the icon.
		foreach (LoginQuizRewardInfo.Reward reward in rewards) 
		{
			if (reward.kind == LoginQuizRewardInfo.Reward.Kind.NEXT_COUNT || reward.kind == LoginQuizRewardInfo.Reward.Kind.MISS || reward.kind == LoginQuizRewardInfo.Reward.Kind.COUNT)
				continue;

			LoginQuizDialogItem tmpItem = InstantiateItem (reward,m_panelExplain);
			if (tmpItem == null)
				continue;

			if(reward.type == LoginQuizRewardInfo.Reward.Type.Card)
			{
				tmpItem.ShowBottomText();
			}
		}
	}

	public void InitializeAsCorrect(int correctTotal, LoginQuizRewardInfo.Reward[] rewards)
	{
		Init();

		DialogType = Type.CORRECT;
		m_panelCorrect.SetActive(true);

		UpdatePositionInfo();

		// Decides the body text: with at least one COUNT reward, correctTotal is formatted into
		// the text.
		bool containCountReward = false;

		foreach (LoginQuizRewardInfo.Reward reward in rewards) 
		{
			// CORRECT rewards are drawn plain at (0,170); COUNT rewards also get the ribbon mark.
			if (reward.kind == LoginQuizRewardInfo.Reward.Kind.MISS || reward.kind == LoginQuizRewardInfo.Reward.Kind.NEXT_COUNT)
				continue;

			LoginQuizDialogItem tmpItem = InstantiateItem (reward,m_panelCorrect);
			if (tmpItem == null)
				continue;

			if (reward.kind == LoginQuizRewardInfo.Reward.Kind.COUNT)
			{
				containCountReward = true;
				tmpItem.ShowCountRewardMark(true);

				if(reward.type == LoginQuizRewardInfo.Reward.Type.Card)
				{
					tmpItem.ShowBottomText();
				}
			}

		}

		if (containCountReward) {

			m_labelBodyCorrect.Text = string.Format(GameString.GetString("LOGIN_QUIZ_CORRECT_WITH_COUNT_REWARD"), correctTotal);

		} else {
			m_labelBodyCorrect.Text = GameString.GetString("LOGIN_QUIZ_CORRECT");
		}

	}

	public void InitializeAsMiss(LoginQuizRewardInfo.Reward[] rewards)
	{
		Init();

		DialogType = Type.MISS;
		m_panelMiss.SetActive(true);

		UpdatePositionInfo();
		foreach (LoginQuizRewardInfo.Reward reward in rewards) 
		{
			// Only MISS-kind rewards pass, so the body label takes the text of the last MISS
			// reward and stays unchanged if there is none.
			if (reward.kind == LoginQuizRewardInfo.Reward.Kind.CORRECT || reward.kind == LoginQuizRewardInfo.Reward.Kind.COUNT || reward.kind == LoginQuizRewardInfo.Reward.Kind.NEXT_COUNT)
				continue;

			LoginQuizDialogItem tmpItem = InstantiateItem (reward,m_panelMiss);
			if (tmpItem == null)
				continue;

			if (reward.kind == LoginQuizRewardInfo.Reward.Kind.MISS)
			{
				m_labelBodyMiss.Text = string.Format(GameString.GetString("LOGIN_QUIZ_MISS"), reward.Text);

				tmpItem.ShowMissRewardMark();
			}
		}
	}

	public void SetOncloseComplete(System.Action action)
	{
		m_onCloseComplete = action;
	}


	public void SetCloseImmediate(bool yes)
	{
		m_isCloseImmediate = yes;
	}

	/// <summary>
	/// Returns null for a null reward so callers skip it; otherwise the clone is parented to the
	/// panel and placed at the mapped position with z -5, or at the origin.
	/// </summary>
	LoginQuizDialogItem InstantiateItem(LoginQuizRewardInfo.Reward rewardData, GameObject panel)
	{
		if (rewardData == null)
			return null;
		
		GameObject obj = Instantiate (originalItem) as GameObject;
		LoginQuizDialogItem item = obj.GetComponent<LoginQuizDialogItem> ();

		item.transform.parent = panel.transform;
		item.transform.localPosition = Vector3.zero;

		if (m_rewardIconPosDict.ContainsKey (rewardData.kind)) 
		{
			Vector2 localPos = m_rewardIconPosDict [rewardData.kind];
			item.transform.localPosition = new Vector3(localPos.x,localPos.y,-5);
		}

		item.Initialize (rewardData);

		return item;
	}
		
	/// <summary>
	/// Order matters: the back button is removed first, the close callback runs and is cleared,
	/// then the dialog finishes closing.
	/// </summary>
	public void OnClose()
	{
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( m_closeButton );

		if( m_onClose != null )
		{
			m_onClose();
		}
		m_onClose = null;

		if( m_isCloseImmediate )
		{
			OnFinishDialogAnimate( false );
		}
		else
		{
			DialogAnimate( false );
		}
	}
		
	public void SetOnClose(System.Action onClose)
	{
		m_onClose = onClose;
	}


	/// <summary>
	/// The stored callback runs from OnFinishDialogAnimate(true) once the slide-in ends.
	/// </summary>
	public void Show(System.Action onCompleteShow)
	{
		m_onOpenComplete = onCompleteShow;
		DialogAnimate( true );
	}


	/// <summary>
	/// Plays the move sound and starts a 0.6 s local MoveTo, to (0,0,0) to show or (0,-1000,0) to
	/// hide; iTween calls OnFinishDialogAnimate by name with show as its argument, so that method
	/// name must not change.
	/// </summary>
	void DialogAnimate(bool show)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);

		Hashtable tweenData = iTween.Hash( "islocal", true, "oncomplete", "OnFinishDialogAnimate", "oncompleteparams", show, "time", 0.6f );

		if( show )
		{
			tweenData.Add( "position", new Vector3( 0.0f, 0.0f, 0.0f ) );
			iTween.MoveTo( this.gameObject, tweenData );
		}
		else
		{
			tweenData.Add( "position", new Vector3( 0.0f, -1000.0f, 0.0f ) );
			iTween.MoveTo( this.gameObject, tweenData );
		}
	}

	/// <summary>
	/// The show branch runs the open callback and then registers the close button for the back key;
	/// the hide branch runs the close-complete callback once and clears it.
	/// </summary>
	void OnFinishDialogAnimate(bool show)
	{
		if( show )
		{
			m_onOpenComplete();
			EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton( m_closeButton );                     
		}
		else
		{
			if( m_onCloseComplete!= null)
			{
				m_onCloseComplete();
			}
			m_onCloseComplete = null;
		}
	}

}
