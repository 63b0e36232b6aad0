/*
 * Shows reward-drop text in a label with each "@@" turned into a line break, and keeps a height of
 * 22 per break.
 */
using UnityEngine;

public class QuestRewardExplainDrop : MonoBehaviour
{
	[SerializeField]
	public SysFontText textRewardDrop;

	private int textScaleY = 0;

	public float GetTextScaleY()
	{
		return textScaleY;
	}

	void Start ()
	{
	
	}
	
	public void Open( string rewardDrop )
	{
		if( textScaleY == 0 )
		{
			// Each "@@" shortens the string by one: "a@@b@@c" gives 7 - 5 = 2, then 44; text
			// without "@@" leaves 0, so a later call recomputes.
			textScaleY = rewardDrop.Length - rewardDrop.Replace("@@","\n").Length;
			textScaleY *= 22;
		}

		textRewardDrop.Text = rewardDrop.Replace("@@","\n").Trim();
	}
}
