/*
 * Builds the row of reward items for the current quiz and plays its slide and stamp animations.
 * Setup reads the reward tiers from the WizQuizManager's quiz data and puts one WizQuizRewardItem
 * under each reward point. InAnimation, StampAnimation and OutAnimation each return only after
 * their motion or clip has finished, so callers can chain them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WizQuizRewardController : MonoBehaviour
{
	public GameObject[] RewardPoints { get { return m_rewardPoints; } }

	private const float SLIDE_TIME = 0.5f;
	private static readonly Vector3 SLIDE_BEGIN_POSITION = new Vector3(30.0f, 0, 0);
	private static readonly Vector3 SLIDE_END_POSITION = new Vector3(-30.0f, 0, 0);

	[SerializeField] private GameObject m_root;
	[SerializeField] private Animation m_stampAnimation;
	[SerializeField] private GameObject[] m_rewardPoints;
	[SerializeField] private EventNotify m_stampAnimationNotify;

	List<WizQuizRewardItem> m_rewardItems = new List<WizQuizRewardItem>();
	
	public void Setup()
	{
		m_stampAnimationNotify.AttachNotifyObject(gameObject, false);

		WizQuizData quizData = EL_Singleton<WizQuizManager>.GetInstance().QuizData;
		WizQuizData.CorrectRewards[] correctRewards = quizData.correctRewards;

		if (correctRewards != null)
		{
			UnityEngine.Object prefab = Resources.Load("Prefabs/LoginQuiz/WizQuizRewardItem");
			for (int i = 0; i < m_rewardPoints.Length; i++)
			{
				GameObject parent = m_rewardPoints[i];
				// Slot i shows the tier that needs i + 1 correct answers, so slot 0 takes the tier
				// with correctCount 1; when no tier matches, Find returns null and the item hides
				// itself.
				WizQuizData.CorrectRewards correctReward = Array.Find(correctRewards, (r) => r.correctCount == i + 1);
				GameObject obj = GameObject.Instantiate(prefab) as GameObject;
				obj.transform.parent = parent.transform;
				obj.transform.localPosition = Vector3.zero;

				WizQuizRewardItem icon = obj.GetComponent<WizQuizRewardItem>();
				icon.Setup(correctReward);

				m_rewardItems.Add(icon);
			}
		}
	}

	void SetItem()
	{
	}

	public IEnumerator InAnimation()
	{
		m_root.transform.localPosition = SLIDE_BEGIN_POSITION;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);

		// Moves m_root from x 30 to the origin in 0.5 seconds; OutAnimation then moves it from the
		// origin to x -30, so the panel comes in from the right and leaves to the left.
		iTween.MoveTo(m_root, iTween.Hash("position", Vector3.zero, "islocal", true, "time", SLIDE_TIME, "easetype", iTween.EaseType.linear));

		yield return new WaitForSeconds(SLIDE_TIME);
	}

	public IEnumerator StampAnimation(int index)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.CatVoice1);
		// The clip name holds the index as two digits, so index 3 plays "stamp03day"; the loop
		// then yields every frame until the clip stops.
		m_stampAnimation.Play("stamp" + index.ToString("00") + "day");
		while (m_stampAnimation.isPlaying)
		{
			yield return null;
		}
	}

	public IEnumerator OutAnimation()
	{
		m_root.transform.localPosition = Vector3.zero;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);

		iTween.MoveTo(m_root, iTween.Hash("position", SLIDE_END_POSITION, "islocal", true, "time", SLIDE_TIME, "easetype", iTween.EaseType.linear));

		yield return new WaitForSeconds(SLIDE_TIME);
	}

	void OnRecvValueString(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return;
		}

		// The value may hold several commands separated by '|'. A command starting with SE is
		// passed whole to PlaySE, one starting with JINGLE goes to PlayJingle, and any other is
		// ignored.
		string[] cmds = value.Split('|');
		foreach (string cmd in cmds)
		{
			// SE再生
			if (cmd.IndexOf("SE") == 0)
			{
				AEVCommonFunc.PlaySE(cmd);
			}
			// ジングル再生
			else if (cmd.IndexOf("JINGLE") == 0)
			{
				AEVCommonFunc.PlayJingle(cmd);
			} 
		}
	}

}
