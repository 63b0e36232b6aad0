/*
 * Draws a countdown bar split into four equal time stages, with three separator markers between
 * them. Initialize must run first: it sets the total time, spawns the separators and shows the
 * starting stage. Each UpdateTime call resizes the bar and, when the time drops into a lower
 * stage, refreshes the separator effects and the bar texture. In the last stage a caveat sprite
 * flashes and from then on follows the bar's width.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeparatorTimeBar : MonoBehaviour
{
	private const int STAGE_COUNT = 4;
	private const int DEFAULT_COUNT_IDX = 3;
	private const int SEPARATOR_COUNT = 3;
	private const float SEPARATOR_OFFSET = 75f;
	/// <summary>
	/// Indexed by stage, so entry 3 is the texture for the fullest quarter and entry 0 for the last
	/// one.
	/// </summary>
	private static readonly string[] TIMEBAR_TEX_NAMELIST = new string[STAGE_COUNT] { "quiz_time5", "quiz_time4", "quiz_time6", "quiz_time2" };

	[SerializeField]
	private Transform m_SeparatorRoot;
	[SerializeField]
	private exSprite m_TimeBarSprite;
	[SerializeField]
	private exSprite m_TimeBarCaveatSprite;
	[SerializeField]
	private SysFontText m_TimeDidit;

	List<TimeSeparator> m_TimeSeparatorList = new List<TimeSeparator>();
	private float m_PerStageTime;
	private int m_CurrentStageIdx;
	private float m_TotalTime;
	private bool m_IsPlayCaveat;

	public void Initialize(float totalTime)
	{
		m_TotalTime = totalTime;
		m_CurrentStageIdx = DEFAULT_COUNT_IDX;

		// Example: 20 seconds gives 5 seconds per stage, so 12 seconds left falls in stage 2.
		m_PerStageTime = totalTime / (float)STAGE_COUNT;

		m_TimeDidit.Text = m_TotalTime.ToString("f2");

		for(int i = 0; i < SEPARATOR_COUNT; i++) {
			GameObject timeSeparator_goPrefab = Instantiate(Resources.Load("Prefabs/Battle/SpQuiz/UI/TimeSeparator")) as GameObject;

			timeSeparator_goPrefab.transform.parent = m_SeparatorRoot;
			// Separators sit at x = 75, 150 and 225, the quarter marks of the 300-wide bar that
			// UpdateTime draws.
			timeSeparator_goPrefab.transform.localPosition = new Vector3(SEPARATOR_OFFSET * (i + 1), 0f, 0f);
			timeSeparator_goPrefab.transform.localScale = Vector3.one;

			TimeSeparator timeSeparator = timeSeparator_goPrefab.GetComponent<TimeSeparator>();
			m_TimeSeparatorList.Add(timeSeparator);
		}

		Refresh();
	}

	public void UpdateTime(float time)
	{
		float barScale = (300f * time) / m_TotalTime;
		m_TimeBarSprite.width = barScale;
		if (m_IsPlayCaveat) {
			m_TimeBarCaveatSprite.width = barScale;
		}

		m_TimeDidit.Text = time.ToString("f2");
		int stageIdx = Mathf.FloorToInt(time / m_PerStageTime);
		// Stages only move down; a larger index, such as 4 when the full time is passed in, leaves
		// the stage as it is.
		if (m_CurrentStageIdx > stageIdx) {
			m_CurrentStageIdx = stageIdx;
			Refresh();

			if (m_CurrentStageIdx == 0) {
				PlayCaveat();
			}
		}
	}

	private void Refresh()
	{
		// Separator stage-1 starts its effect and separator stage stops it; at stage 3 the stop
		// index is past the three separators, and at stage 0 the start index is -1, so both are
		// skipped.
		int effectIdx = m_CurrentStageIdx - 1;
		int clearIdx = m_CurrentStageIdx;

		if (m_TimeSeparatorList.Count > effectIdx && effectIdx >= 0) {
			m_TimeSeparatorList[effectIdx].StartEffect();
		}
		if (m_TimeSeparatorList.Count > clearIdx) {
			m_TimeSeparatorList[clearIdx].StopEffect();
		}

		if (m_TimeBarSprite != null) {
			m_TimeBarSprite.SetSprite(m_TimeBarSprite.atlas, m_TimeBarSprite.atlas.GetIndexByName(TIMEBAR_TEX_NAMELIST[m_CurrentStageIdx]));
			m_TimeBarSprite.Commit();
		}
	}

	private void PlayCaveat()
	{
		m_TimeBarCaveatSprite.gameObject.SetActive(true);
		m_IsPlayCaveat = true;
		// iTween sends a value that ping-pongs from 0 to 1 every 0.2 s to UpdateCaveatColor by
		// name, even when the time scale is zero.
		iTween.ValueTo(m_TimeBarCaveatSprite.gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"time", 0.2f,
			"easetype", iTween.EaseType.easeInQuad,
			"onupdate", "UpdateCaveatColor",
			"onupdatetarget", gameObject,
			"looptype", iTween.LoopType.pingPong,
			"ignoretimescale", true));
	}

	private void UpdateCaveatColor(float alpha)
	{
		if(m_TimeBarCaveatSprite == null) {
			return;
		}
		m_TimeBarCaveatSprite.color = new Color(m_TimeBarCaveatSprite.color.r, m_TimeBarCaveatSprite.color.g, m_TimeBarCaveatSprite.color.b, alpha);
		m_TimeBarCaveatSprite.Commit();
	}

	public int GetCurrentStage()
	{
		return m_CurrentStageIdx + 1;
	}
}
